    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ExecutePortBinding", Namespace="http://WebSErvice/")]
    public partial class ExecuteService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SetParamValueOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetParamValueOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAlljObsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllTriggersOperationCompleted;
        
        private System.Threading.SendOrPostCallback getResponseOperationCompleted;
        
        private System.Threading.SendOrPostCallback RunTestPlanByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback RunTestCaseByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemoveTriggerOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTestCaseStatusByRunIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTestCaseStatusByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback RunTestCaseByNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback RunTestCaseByIdAlmOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTestPlanStatusByNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback RunTestPlanByIdAlmOperationCompleted;
        
        private System.Threading.SendOrPostCallback RunTestPlanByNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTestPlanStatusByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTestPlanStatusByRunIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback ExecuteQueryOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSchemasListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDatabasesListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetXlsSheetsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetXmlFilesOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddTableForQCTCOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSynonymsListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCsvdataOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetViewsListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTablesListOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestCsvOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestFolderOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetServerDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddViewOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReadFileContentOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddTableCsvOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetColumnsOperationCompleted;
        
        private System.Threading.SendOrPostCallback ExecuteCSVQueryOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestSFTPOperationCompleted;
        
        private System.Threading.SendOrPostCallback SyncSFTPtoFFOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetColumnsListOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestStelsXmlOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetHDFSDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetHDFSFilesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSFTPDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConnectToHadoopOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSFTPFilesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getWSDLResponseOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendTestMailOperationCompleted;
        
        private System.Threading.SendOrPostCallback captureMetaDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetLatestLogOperationCompleted;
        
        private System.Threading.SendOrPostCallback getResponseXMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback refreshUserListOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateSOAPTableOperationCompleted;
        
        private System.Threading.SendOrPostCallback validateWSDLOperationCompleted;
        
        private System.Threading.SendOrPostCallback RunTestPlanOperationCompleted;
        
        private System.Threading.SendOrPostCallback StopTestCaseOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReStartOperationCompleted;
        
        private System.Threading.SendOrPostCallback UploadFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddReplayJobOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestCsvFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback StopExecutionOperationCompleted;
        
        private System.Threading.SendOrPostCallback ExecuteComponentOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTimeZoneOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestBiJdbcClassOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestWebserviceOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddTableOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestJdbcUrlOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetVersionOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveXmlMappingOperationCompleted;
        
        private System.Threading.SendOrPostCallback LoadLookUpDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestRepositoryOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteTriggerOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddJobOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddTriggerOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetColumnDataTypesOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveConnectionDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetColumnsWithDataTypesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSourceandTargetCountOperationCompleted;
        
        private System.Threading.SendOrPostCallback InserMetaDataForQueryColumnsOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReverifyXmlTestCasesOperationCompleted;
        
        private System.Threading.SendOrPostCallback RunTestPlanImmediatelyOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetColumnsFromQueryOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckFolderPermissionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestHadoopConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateExpressionOperationCompleted;
        
        private System.Threading.SendOrPostCallback GenerateXmlTestCasesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ModifyFileWatchersListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRowCountFromCSVOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddTableWsConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback VerifyQueriesForDPTCOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetExecutionPlanPresentEpRunIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteOldAndAddTableOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddTableForCheckSumOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTestCaseStatusByNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteOldAndAddTableWsConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteOldAndAddTableCsvOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestGenericConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestDirectoryAccessPermissionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSOAPResponseXmlPathOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateApplicationPropertiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getServerFilesListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFilesInDirectoryOperationCompleted;
        
        private System.Threading.SendOrPostCallback ExecuteStelsXmlQueryOperationCompleted;
        
        private System.Threading.SendOrPostCallback testHDFSConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestCSVConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getResponseforRequestOperationCompleted;
        
        private System.Threading.SendOrPostCallback getWSDLOperationsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetStelsXmlSampleDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestStelsConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestFolderAvailabilityAndAccessOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetStelsSoapSampleDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveServerFilesListOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddImmediateTriggerOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddOneTimeTriggerOperationCompleted;
        
        private System.Threading.SendOrPostCallback StopExecutionPlanOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTestCaseStatusRunByTestPlanRunIdOperationCompleted;
        
        /// <remarks/>
        public ExecuteService(string wsdlUrl) {
            setSecurity();
            this.Url = wsdlUrl;
            this.Timeout = 86400000;
        }
        
        private void setSecurity() {
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            };
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            int timeout = 100;
            System.Net.ServicePointManager.MaxServicePointIdleTime = timeout * 1000;
            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
        }
        
        /// <remarks/>
        public event SetParamValueCompletedEventHandler SetParamValueCompleted;
        
        /// <remarks/>
        public event GetParamValueCompletedEventHandler GetParamValueCompleted;
        
        /// <remarks/>
        public event GetAlljObsCompletedEventHandler GetAlljObsCompleted;
        
        /// <remarks/>
        public event GetAllTriggersCompletedEventHandler GetAllTriggersCompleted;
        
        /// <remarks/>
        public event getResponseCompletedEventHandler getResponseCompleted;
        
        /// <remarks/>
        public event RunTestPlanByIdCompletedEventHandler RunTestPlanByIdCompleted;
        
        /// <remarks/>
        public event RunTestCaseByIdCompletedEventHandler RunTestCaseByIdCompleted;
        
        /// <remarks/>
        public event RemoveTriggerCompletedEventHandler RemoveTriggerCompleted;
        
        /// <remarks/>
        public event GetTestCaseStatusByRunIdCompletedEventHandler GetTestCaseStatusByRunIdCompleted;
        
        /// <remarks/>
        public event GetTestCaseStatusByIdCompletedEventHandler GetTestCaseStatusByIdCompleted;
        
        /// <remarks/>
        public event RunTestCaseByNameCompletedEventHandler RunTestCaseByNameCompleted;
        
        /// <remarks/>
        public event RunTestCaseByIdAlmCompletedEventHandler RunTestCaseByIdAlmCompleted;
    }
