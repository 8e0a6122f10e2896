namespace Selvivik.Data.BIP_Service {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void assignRolesToUserCompletedEventHandler(object sender, assignRolesToUserCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void checkObjectPermissionsCompletedEventHandler(object sender, checkObjectPermissionsCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void checkObjectPermissionsInSessionCompletedEventHandler(object sender, checkObjectPermissionsInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void copyObjectCompletedEventHandler(object sender, copyObjectCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void copyObjectInSessionCompletedEventHandler(object sender, copyObjectInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void createFolderCompletedEventHandler(object sender, createFolderCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void createFolderInSessionCompletedEventHandler(object sender, createFolderInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void createObjectCompletedEventHandler(object sender, createObjectCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void createObjectInSessionCompletedEventHandler(object sender, createObjectInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void createRoleCompletedEventHandler(object sender, createRoleCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void createUserCompletedEventHandler(object sender, createUserCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void deleteObjectCompletedEventHandler(object sender, deleteObjectCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void deleteObjectInSessionCompletedEventHandler(object sender, deleteObjectInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void deleteRoleCompletedEventHandler(object sender, deleteRoleCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void deleteUserCompletedEventHandler(object sender, deleteUserCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void downloadObjectCompletedEventHandler(object sender, downloadObjectCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void downloadObjectInSessionCompletedEventHandler(object sender, downloadObjectInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void downloadXLIFFCompletedEventHandler(object sender, downloadXLIFFCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void downloadXLIFFInSessionCompletedEventHandler(object sender, downloadXLIFFInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getBIPHTTPSessionIntervalCompletedEventHandler(object sender, getBIPHTTPSessionIntervalCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getFolderContentsCompletedEventHandler(object sender, getFolderContentsCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getFolderContentsInSessionCompletedEventHandler(object sender, getFolderContentsInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getMobileAppStorePathCompletedEventHandler(object sender, getMobileAppStorePathCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getMobileAppStorePathInSessionCompletedEventHandler(object sender, getMobileAppStorePathInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getObjectCompletedEventHandler(object sender, getObjectCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getObjectInSessionCompletedEventHandler(object sender, getObjectInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getObjectInfoCompletedEventHandler(object sender, getObjectInfoCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getObjectInfoInSessionCompletedEventHandler(object sender, getObjectInfoInSessionCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getObjectSecurityXMLCompletedEventHandler(object sender, getObjectSecurityXMLCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void getSecurityModelCompletedEventHandler(object sender, getSecurityModelCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void impersonateCompletedEventHandler(object sender, impersonateCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void isAdminCompletedEventHandler(object sender, isAdminCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void isDataModelDeveloperCompletedEventHandler(object sender, isDataModelDeveloperCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void isExcelAnalyzerCompletedEventHandler(object sender, isExcelAnalyzerCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void isOnlineAnalyzerCompletedEventHandler(object sender, isOnlineAnalyzerCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public delegate void isReportDeveloperCompletedEventHandler(object sender, isReportDeveloperCompletedEventArgs e);
}
