/*
 * Declares, on a partial class derived from SoapHttpClientProtocol, one public event for each
 * report-service operation, so callers can attach handlers for that operation's completion.
 * Operations come in pairs, a plain form and an InSession form, and each form has its own event
 * and its own handler delegate type. The events are field-like, so each keeps its subscriber list
 * inside the class itself, and that list stays null until the first handler is attached.
 */
namespace Selvivik.Data.BIP_PublicReportService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class PublicReportServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Attaching a handler here does not attach it to
        /// getDeliveryServiceDefinitionInSessionCompleted, because paired events are separate
        /// members; a caller that uses both forms must subscribe to each one.
        /// </summary>
        public event getDeliveryServiceDefinitionCompletedEventHandler getDeliveryServiceDefinitionCompleted;
        
        public event getDeliveryServiceDefinitionInSessionCompletedEventHandler getDeliveryServiceDefinitionInSessionCompleted;
        
        public event deliveryServiceCompletedEventHandler deliveryServiceCompleted;
        
        public event deliveryServiceInSessionCompletedEventHandler deliveryServiceInSessionCompleted;
        
        public event scheduleReportCompletedEventHandler scheduleReportCompleted;
        
        public event scheduleReportInSessionCompletedEventHandler scheduleReportInSessionCompleted;
        
        public event hasReportAccessCompletedEventHandler hasReportAccessCompleted;
        
        public event hasReportAccessInSessionCompletedEventHandler hasReportAccessInSessionCompleted;
        
        public event isReportExistCompletedEventHandler isReportExistCompleted;
        
        public event isReportExistInSessionCompletedEventHandler isReportExistInSessionCompleted;
        
        public event isFolderExistCompletedEventHandler isFolderExistCompleted;
        
        public event isFolderExistInSessionCompletedEventHandler isFolderExistInSessionCompleted;
        
        /// <summary>
        /// All parts of a partial class merge into one type, so these event names must not clash
        /// with any member declared in the other parts of PublicReportServiceService.
        /// </summary>
        public event getScheduledReportStatusCompletedEventHandler getScheduledReportStatusCompleted;
        
        public event getScheduledReportStatusInSessionCompletedEventHandler getScheduledReportStatusInSessionCompleted;
        
        public event getListOfScheduledReportsStatusCompletedEventHandler getListOfScheduledReportsStatusCompleted;
        
        public event getListOfScheduledReportsStatusInSessionCompletedEventHandler getListOfScheduledReportsStatusInSessionCompleted;
        
        public event getScheduledReportInfoCompletedEventHandler getScheduledReportInfoCompleted;
        
        public event getScheduledReportInfoInSessionCompletedEventHandler getScheduledReportInfoInSessionCompleted;
        
        public event getScheduledReportHistoryInfoCompletedEventHandler getScheduledReportHistoryInfoCompleted;
        
        public event getScheduledReportHistoryInfoInSessionCompletedEventHandler getScheduledReportHistoryInfoInSessionCompleted;
        
        public event suspendScheduledReportCompletedEventHandler suspendScheduledReportCompleted;
        
        public event suspendScheduledReportInSessionCompletedEventHandler suspendScheduledReportInSessionCompleted;
        
        public event resumeScheduledReportCompletedEventHandler resumeScheduledReportCompleted;
        
        public event resumeScheduledReportInSessionCompletedEventHandler resumeScheduledReportInSessionCompleted;
        
        /// <summary>
        /// Like every event here, the delete events are public, so any code holding a client
        /// instance can add or remove handlers; removing a handler that was never added leaves the
        /// list unchanged.
        /// </summary>
        public event deleteScheduledReportCompletedEventHandler deleteScheduledReportCompleted;
        
        public event deleteScheduledReportInSessionCompletedEventHandler deleteScheduledReportInSessionCompleted;
    }
}
