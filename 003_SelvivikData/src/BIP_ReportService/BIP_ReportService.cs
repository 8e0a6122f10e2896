namespace Selvivik.Data.BIP_ReportService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void createReportCompletedEventHandler(object sender, createReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void createReportInSessionCompletedEventHandler(object sender, createReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void downloadReportDataChunkCompletedEventHandler(object sender, downloadReportDataChunkCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void downloadReportDataChunkInSessionCompletedEventHandler(object sender, downloadReportDataChunkInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getListOfSubjectAreaCompletedEventHandler(object sender, getListOfSubjectAreaCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getListOfSubjectAreaInSessionCompletedEventHandler(object sender, getListOfSubjectAreaInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getMobileAppDefinitionCompletedEventHandler(object sender, getMobileAppDefinitionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getMobileAppDefinitionInSessionCompletedEventHandler(object sender, getMobileAppDefinitionInSessionCompletedEventArgs e);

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
    public delegate void getTemplateAvailableLocalesCompletedEventHandler(object sender, getTemplateAvailableLocalesCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getTemplateAvailableLocalesInSessionCompletedEventHandler(object sender, getTemplateAvailableLocalesInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getTemplateAvailableXLIFFsCompletedEventHandler(object sender, getTemplateAvailableXLIFFsCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getTemplateAvailableXLIFFsInSessionCompletedEventHandler(object sender, getTemplateAvailableXLIFFsInSessionCompletedEventArgs e);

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
    public delegate void removeObjectFromCacheCompletedEventHandler(object sender, removeObjectFromCacheCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void removeObjectFromCacheInSessionCompletedEventHandler(object sender, removeObjectFromCacheInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void removeTemplateForReportCompletedEventHandler(object sender, removeTemplateForReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void removeTemplateForReportInSessionCompletedEventHandler(object sender, removeTemplateForReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void runDataModelCompletedEventHandler(object sender, runDataModelCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void runDataModelInSessionCompletedEventHandler(object sender, runDataModelInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void runReportCompletedEventHandler(object sender, runReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void runReportInSessionCompletedEventHandler(object sender, runReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void updateMobileAppDefinitionCompletedEventHandler(object sender, updateMobileAppDefinitionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void updateMobileAppDefinitionInSessionCompletedEventHandler(object sender, updateMobileAppDefinitionInSessionCompletedEventArgs e);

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
    public delegate void uploadReportDataChunkCompletedEventHandler(object sender, uploadReportDataChunkCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadReportDataChunkInSessionCompletedEventHandler(object sender, uploadReportDataChunkInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadTemplateForReportCompletedEventHandler(object sender, uploadTemplateForReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadTemplateForReportInSessionCompletedEventHandler(object sender, uploadTemplateForReportInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadXLIFFForReportCompletedEventHandler(object sender, uploadXLIFFForReportCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void uploadXLIFFForReportInSessionCompletedEventHandler(object sender, uploadXLIFFForReportInSessionCompletedEventArgs e);
}
