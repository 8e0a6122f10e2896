    /*
     * Defines a SOAP-over-HTTP client proxy that exposes one completion event per remote
     * operation, grouped around file transfer, Hadoop and JDBC checks, WSDL and XML handling,
     * mail, logs, and test plan control. SoapHttpClientProtocol supplies the HTTP transport and
     * SOAP message serialization. Because the class is partial, code in other parts of the class
     * can raise these events, while outside code can only add or remove handlers.
     */
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    public partial class ExecuteService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        /// <summary>
        /// As a field-like event, this stays null until a handler is added, so any code raising it
        /// has to check for null first.
        /// </summary>
        public event GetHDFSFilesCompletedEventHandler GetHDFSFilesCompleted;
        
        public event GetSFTPDataCompletedEventHandler GetSFTPDataCompleted;
        
        public event ConnectToHadoopCompletedEventHandler ConnectToHadoopCompleted;
        
        public event GetSFTPFilesCompletedEventHandler GetSFTPFilesCompleted;
        
        public event getWSDLResponseCompletedEventHandler getWSDLResponseCompleted;
        
        public event sendTestMailCompletedEventHandler sendTestMailCompleted;
        
        public event captureMetaDataCompletedEventHandler captureMetaDataCompleted;
        
        public event GetLatestLogCompletedEventHandler GetLatestLogCompleted;
        
        public event getResponseXMLCompletedEventHandler getResponseXMLCompleted;
        
        public event refreshUserListCompletedEventHandler refreshUserListCompleted;
        
        public event CreateSOAPTableCompletedEventHandler CreateSOAPTableCompleted;
        
        public event validateWSDLCompletedEventHandler validateWSDLCompleted;
        
        /// <summary>
        /// Subscribed handlers run once per raise, in the order they were added; adding the same
        /// delegate twice makes it run twice, and removing it once drops only one copy.
        /// </summary>
        public event RunTestPlanCompletedEventHandler RunTestPlanCompleted;
        
        public event StopTestCaseCompletedEventHandler StopTestCaseCompleted;
        
        public event ReStartCompletedEventHandler ReStartCompleted;
        
        public event UploadFileCompletedEventHandler UploadFileCompleted;
        
        public event AddReplayJobCompletedEventHandler AddReplayJobCompleted;
        
        public event TestCsvFileCompletedEventHandler TestCsvFileCompleted;
        
        public event StopExecutionCompletedEventHandler StopExecutionCompleted;
        
        public event ExecuteComponentCompletedEventHandler ExecuteComponentCompleted;
        
        public event GetTimeZoneCompletedEventHandler GetTimeZoneCompleted;
        
        public event TestBiJdbcClassCompletedEventHandler TestBiJdbcClassCompleted;
        
        public event TestWebserviceCompletedEventHandler TestWebserviceCompleted;
        
        public event AddTableCompletedEventHandler AddTableCompleted;
        
        public event TestJdbcUrlCompletedEventHandler TestJdbcUrlCompleted;
        
        public event GetVersionCompletedEventHandler GetVersionCompleted;
        
        public event SaveXmlMappingCompletedEventHandler SaveXmlMappingCompleted;
        
        public event LoadLookUpDataCompletedEventHandler LoadLookUpDataCompleted;
        
        public event TestRepositoryCompletedEventHandler TestRepositoryCompleted;
        
        /// <summary>
        /// These are instance events, so handlers attached to one proxy instance are not notified
        /// by another instance.
        /// </summary>
        public event DeleteTriggerCompletedEventHandler DeleteTriggerCompleted;
    }
