namespace Selvivik.Data.BIP_PublicReportService {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="PublicReportServiceSoapBinding", Namespace="http://xmlns.oracle.com/oxp/service/PublicReportService")]
    public partial class PublicReportServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback logoutOperationCompleted;
        
        private System.Threading.SendOrPostCallback impersonateOperationCompleted;
        
        private System.Threading.SendOrPostCallback getReportParametersOperationCompleted;
        
        private System.Threading.SendOrPostCallback createReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback validateLoginOperationCompleted;

        private System.Threading.SendOrPostCallback loginOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSecurityModelOperationCompleted;
        
        private System.Threading.SendOrPostCallback getBIPHTTPSessionIntervalOperationCompleted;
        
        private System.Threading.SendOrPostCallback runReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback runReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getReportDefinitionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getReportDefinitionInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getReportParametersInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTemplateParametersOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTemplateParametersInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getFolderContentsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getFolderContentsInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getDeliveryServiceDefinitionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getDeliveryServiceDefinitionInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback deliveryServiceOperationCompleted;
        
        private System.Threading.SendOrPostCallback deliveryServiceInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback scheduleReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback scheduleReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback hasReportAccessOperationCompleted;
        
        private System.Threading.SendOrPostCallback hasReportAccessInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback isReportExistOperationCompleted;
        
        private System.Threading.SendOrPostCallback isReportExistInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback isFolderExistOperationCompleted;
        
        private System.Threading.SendOrPostCallback isFolderExistInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getScheduledReportStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback getScheduledReportStatusInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getListOfScheduledReportsStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback getListOfScheduledReportsStatusInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getScheduledReportInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback getScheduledReportInfoInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getScheduledReportHistoryInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback getScheduledReportHistoryInfoInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback suspendScheduledReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback suspendScheduledReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback resumeScheduledReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback resumeScheduledReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteScheduledReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteScheduledReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteScheduledReportHistoryOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteScheduledReportHistoryInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback createReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateReportDefinitionOperationCompleted;
        
        private System.Threading.SendOrPostCallback removeObjectFromCacheOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateReportDefinitionInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback removeObjectFromCacheInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback createReportFolderOperationCompleted;
        
        private System.Threading.SendOrPostCallback createReportFolderInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadTemplateForReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadTemplateForReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback removeTemplateForReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback removeTemplateForReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadReportDataChunkOperationCompleted;
        
        private System.Threading.SendOrPostCallback downloadReportDataChunkOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteFolderOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteFolderInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTemplateOperationCompleted;
        
        private System.Threading.SendOrPostCallback getReportSampleDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback getReportSampleDataInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getXDOSchemaOperationCompleted;
        
        private System.Threading.SendOrPostCallback getXDOSchemaInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTemplateInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback createReportWithDataModelOperationCompleted;
        
        private System.Threading.SendOrPostCallback createReportWithDataModelInSessionOperationCompleted;        
        
        private System.Threading.SendOrPostCallback updateTemplateForReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateTemplateForReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadXLIFFForReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateXLIFFForReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateXLIFFForReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadXLIFFForReportInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadReportObjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadReportObjectInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback downloadReportObjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback downloadReportObjectInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getObjectSecurityXMLOperationCompleted;

        /// <remarks/>
        public PublicReportServiceService(string _url) {
            this.Url = _url + "/services/PublicReportService";
        }
        
        /// <remarks/>
        public event logoutCompletedEventHandler logoutCompleted;
        
        /// <remarks/>
        public event impersonateCompletedEventHandler impersonateCompleted;
        
        /// <remarks/>
        public event getReportParametersCompletedEventHandler getReportParametersCompleted;
        
        /// <remarks/>
        public event createReportCompletedEventHandler createReportCompleted;
        
        /// <remarks/>
        public event deleteReportCompletedEventHandler deleteReportCompleted;
        
        /// <remarks/>
        public event validateLoginCompletedEventHandler validateLoginCompleted;

        /// <remarks/>
        public event loginCompletedEventHandler loginCompleted;
        
        /// <remarks/>
        public event getSecurityModelCompletedEventHandler getSecurityModelCompleted;
        
        /// <remarks/>
        public event getBIPHTTPSessionIntervalCompletedEventHandler getBIPHTTPSessionIntervalCompleted;
        
        /// <remarks/>
        public event runReportCompletedEventHandler runReportCompleted;
        
        /// <remarks/>
        public event runReportInSessionCompletedEventHandler runReportInSessionCompleted;
        
        /// <remarks/>
        public event getReportDefinitionCompletedEventHandler getReportDefinitionCompleted;
        
        /// <remarks/>
        public event getReportDefinitionInSessionCompletedEventHandler getReportDefinitionInSessionCompleted;
        
        /// <remarks/>
        public event getReportParametersInSessionCompletedEventHandler getReportParametersInSessionCompleted;
        
        /// <remarks/>
        public event getTemplateParametersCompletedEventHandler getTemplateParametersCompleted;
        
        /// <remarks/>
        public event getTemplateParametersInSessionCompletedEventHandler getTemplateParametersInSessionCompleted;
        
        /// <remarks/>
        public event getFolderContentsCompletedEventHandler getFolderContentsCompleted;
        
        /// <remarks/>
        public event getFolderContentsInSessionCompletedEventHandler getFolderContentsInSessionCompleted;
    }
}
