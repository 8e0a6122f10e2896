#pragma warning disable 1591

namespace Selvivik.Data.BIP_PublicReportService {
    using System.Web.Services;
    using System.ComponentModel;
    
    
    /// <remarks/>
    public partial class PublicReportServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event deleteScheduledReportHistoryCompletedEventHandler deleteScheduledReportHistoryCompleted;
        
        /// <remarks/>
        public event deleteScheduledReportHistoryInSessionCompletedEventHandler deleteScheduledReportHistoryInSessionCompleted;
        
        /// <remarks/>
        public event createReportInSessionCompletedEventHandler createReportInSessionCompleted;
        
        /// <remarks/>
        public event updateReportDefinitionCompletedEventHandler updateReportDefinitionCompleted;
        
        /// <remarks/>
        public event removeObjectFromCacheCompletedEventHandler removeObjectFromCacheCompleted;
        
        /// <remarks/>
        public event updateReportDefinitionInSessionCompletedEventHandler updateReportDefinitionInSessionCompleted;
        
        /// <remarks/>
        public event removeObjectFromCacheInSessionCompletedEventHandler removeObjectFromCacheInSessionCompleted;
        
        /// <remarks/>
        public event createReportFolderCompletedEventHandler createReportFolderCompleted;
        
        /// <remarks/>
        public event createReportFolderInSessionCompletedEventHandler createReportFolderInSessionCompleted;
        
        /// <remarks/>
        public event uploadTemplateForReportCompletedEventHandler uploadTemplateForReportCompleted;
        
        /// <remarks/>
        public event uploadTemplateForReportInSessionCompletedEventHandler uploadTemplateForReportInSessionCompleted;
        
        /// <remarks/>
        public event removeTemplateForReportCompletedEventHandler removeTemplateForReportCompleted;
        
        /// <remarks/>
        public event removeTemplateForReportInSessionCompletedEventHandler removeTemplateForReportInSessionCompleted;
        
        /// <remarks/>
        public event uploadReportDataChunkCompletedEventHandler uploadReportDataChunkCompleted;
        
        /// <remarks/>
        public event downloadReportDataChunkCompletedEventHandler downloadReportDataChunkCompleted;
        
        /// <remarks/>
        public event uploadReportCompletedEventHandler uploadReportCompleted;
        
        /// <remarks/>
        public event uploadReportInSessionCompletedEventHandler uploadReportInSessionCompleted;
        
        /// <remarks/>
        public event deleteReportInSessionCompletedEventHandler deleteReportInSessionCompleted;
        
        /// <remarks/>
        public event deleteFolderCompletedEventHandler deleteFolderCompleted;
        
        /// <remarks/>
        public event deleteFolderInSessionCompletedEventHandler deleteFolderInSessionCompleted;
        
        /// <remarks/>
        public event getTemplateCompletedEventHandler getTemplateCompleted;
        
        /// <remarks/>
        public event getReportSampleDataCompletedEventHandler getReportSampleDataCompleted;
        
        /// <remarks/>
        public event getReportSampleDataInSessionCompletedEventHandler getReportSampleDataInSessionCompleted;
        
        /// <remarks/>
        public event getXDOSchemaCompletedEventHandler getXDOSchemaCompleted;
        
        /// <remarks/>
        public event getXDOSchemaInSessionCompletedEventHandler getXDOSchemaInSessionCompleted;
        
        /// <remarks/>
        public event getTemplateInSessionCompletedEventHandler getTemplateInSessionCompleted;
        
        /// <remarks/>
        public event createReportWithDataModelCompletedEventHandler createReportWithDataModelCompleted;
    }
}

#pragma warning restore 1591
