namespace Selvivik.Data.BIP_PublicReportService {
    
    
    public partial class PublicReportServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event downloadReportObjectCompletedEventHandler downloadReportObjectCompleted;
        
        /// <remarks/>
        public event downloadReportObjectInSessionCompletedEventHandler downloadReportObjectInSessionCompleted;
        
        /// <remarks/>
        public event getObjectSecurityXMLCompletedEventHandler getObjectSecurityXMLCompleted;
        
        /// <remarks/>
        public event updateXLIFFForReportCompletedEventHandler updateXLIFFForReportCompleted;
        
        /// <remarks/>
        public event updateXLIFFForReportInSessionCompletedEventHandler updateXLIFFForReportInSessionCompleted;
        
        /// <remarks/>
        public event uploadReportObjectCompletedEventHandler uploadReportObjectCompleted;
        
        /// <remarks/>
        public event uploadReportObjectInSessionCompletedEventHandler uploadReportObjectInSessionCompleted;
        
        /// <remarks/>
        public event uploadXLIFFForReportInSessionCompletedEventHandler uploadXLIFFForReportInSessionCompleted;
        
        /// <remarks/>
        public event createReportWithDataModelInSessionCompletedEventHandler createReportWithDataModelInSessionCompleted;
        
        /// <remarks/>
        public event updateTemplateForReportCompletedEventHandler updateTemplateForReportCompleted;
        
        /// <remarks/>
        public event updateTemplateForReportInSessionCompletedEventHandler updateTemplateForReportInSessionCompleted;
        
        /// <remarks/>
        public event uploadXLIFFForReportCompletedEventHandler uploadXLIFFForReportCompleted;
    }
}
