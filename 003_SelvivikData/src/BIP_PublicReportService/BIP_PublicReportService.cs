namespace Selvivik.Data.BIP_PublicReportService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getFolderContentsCompletedEventHandler(object sender, getFolderContentsCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getFolderContentsInSessionCompletedEventHandler(object sender, getFolderContentsInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getListOfScheduledReportsStatusCompletedEventHandler(object sender, getListOfScheduledReportsStatusCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getListOfScheduledReportsStatusInSessionCompletedEventHandler(object sender, getListOfScheduledReportsStatusInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getObjectSecurityXMLCompletedEventHandler(object sender, getObjectSecurityXMLCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getReportDefinitionCompletedEventHandler(object sender, getReportDefinitionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getReportDefinitionInSessionCompletedEventHandler(object sender, getReportDefinitionInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getReportParametersCompletedEventHandler(object sender, getReportParametersCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getReportParametersInSessionCompletedEventHandler(object sender, getReportParametersInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getReportSampleDataCompletedEventHandler(object sender, getReportSampleDataCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getReportSampleDataInSessionCompletedEventHandler(object sender, getReportSampleDataInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getScheduledReportHistoryInfoCompletedEventHandler(object sender, getScheduledReportHistoryInfoCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getScheduledReportHistoryInfoInSessionCompletedEventHandler(object sender, getScheduledReportHistoryInfoInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getScheduledReportInfoCompletedEventHandler(object sender, getScheduledReportInfoCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getScheduledReportInfoInSessionCompletedEventHandler(object sender, getScheduledReportInfoInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getScheduledReportStatusCompletedEventHandler(object sender, getScheduledReportStatusCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getScheduledReportStatusInSessionCompletedEventHandler(object sender, getScheduledReportStatusInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getSecurityModelCompletedEventHandler(object sender, getSecurityModelCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getTemplateCompletedEventHandler(object sender, getTemplateCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getTemplateInSessionCompletedEventHandler(object sender, getTemplateInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getTemplateParametersCompletedEventHandler(object sender, getTemplateParametersCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getTemplateParametersInSessionCompletedEventHandler(object sender, getTemplateParametersInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getXDOSchemaCompletedEventHandler(object sender, getXDOSchemaCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getXDOSchemaInSessionCompletedEventHandler(object sender, getXDOSchemaInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void hasReportAccessCompletedEventHandler(object sender, hasReportAccessCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void hasReportAccessInSessionCompletedEventHandler(object sender, hasReportAccessInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void impersonateCompletedEventHandler(object sender, impersonateCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void isFolderExistCompletedEventHandler(object sender, isFolderExistCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void isFolderExistInSessionCompletedEventHandler(object sender, isFolderExistInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void isReportExistCompletedEventHandler(object sender, isReportExistCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void isReportExistInSessionCompletedEventHandler(object sender, isReportExistInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void loginCompletedEventHandler(object sender, loginCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void logoutCompletedEventHandler(object sender, logoutCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void removeObjectFromCacheCompletedEventHandler(object sender, removeObjectFromCacheCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void removeObjectFromCacheInSessionCompletedEventHandler(object sender, removeObjectFromCacheInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void removeTemplateForReportCompletedEventHandler(object sender, removeTemplateForReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void removeTemplateForReportInSessionCompletedEventHandler(object sender, removeTemplateForReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void resumeScheduledReportCompletedEventHandler(object sender, resumeScheduledReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void resumeScheduledReportInSessionCompletedEventHandler(object sender, resumeScheduledReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void runReportCompletedEventHandler(object sender, runReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void runReportInSessionCompletedEventHandler(object sender, runReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void scheduleReportCompletedEventHandler(object sender, scheduleReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void scheduleReportInSessionCompletedEventHandler(object sender, scheduleReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void suspendScheduledReportCompletedEventHandler(object sender, suspendScheduledReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void suspendScheduledReportInSessionCompletedEventHandler(object sender, suspendScheduledReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void updateReportDefinitionCompletedEventHandler(object sender, updateReportDefinitionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void updateReportDefinitionInSessionCompletedEventHandler(object sender, updateReportDefinitionInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void updateTemplateForReportCompletedEventHandler(object sender, updateTemplateForReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void updateTemplateForReportInSessionCompletedEventHandler(object sender, updateTemplateForReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void updateXLIFFForReportCompletedEventHandler(object sender, updateXLIFFForReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void updateXLIFFForReportInSessionCompletedEventHandler(object sender, updateXLIFFForReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadReportCompletedEventHandler(object sender, uploadReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadReportDataChunkCompletedEventHandler(object sender, uploadReportDataChunkCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadReportInSessionCompletedEventHandler(object sender, uploadReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadReportObjectCompletedEventHandler(object sender, uploadReportObjectCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadReportObjectInSessionCompletedEventHandler(object sender, uploadReportObjectInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadTemplateForReportCompletedEventHandler(object sender, uploadTemplateForReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadTemplateForReportInSessionCompletedEventHandler(object sender, uploadTemplateForReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadXLIFFForReportCompletedEventHandler(object sender, uploadXLIFFForReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadXLIFFForReportInSessionCompletedEventHandler(object sender, uploadXLIFFForReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void validateLoginCompletedEventHandler(object sender, validateLoginCompletedEventArgs e);
}
