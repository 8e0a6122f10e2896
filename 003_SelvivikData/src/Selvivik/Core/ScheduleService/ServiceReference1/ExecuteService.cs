    public partial class ExecuteService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// This event, like every other one declared here, is field-like: its backing delegate
        /// starts null, each += appends a handler, and when raised the handlers run in the order
        /// they were added.
        /// </summary>
        public event GetTestPlanStatusByNameCompletedEventHandler GetTestPlanStatusByNameCompleted;
        
        public event RunTestPlanByIdAlmCompletedEventHandler RunTestPlanByIdAlmCompleted;
        
        public event RunTestPlanByNameCompletedEventHandler RunTestPlanByNameCompleted;

        public event GetTestPlanStatusByIdCompletedEventHandler GetTestPlanStatusByIdCompleted;
        
        public event GetTestPlanStatusByRunIdCompletedEventHandler GetTestPlanStatusByRunIdCompleted;
        
        /// <summary>
        /// Only code inside this class can invoke or reset the event; outside code can just add or
        /// remove handlers, so a subscriber cannot fire it.
        /// </summary>
        public event ExecuteQueryCompletedEventHandler ExecuteQueryCompleted;
        
        public event GetSchemasListCompletedEventHandler GetSchemasListCompleted;
        
        public event GetDatabasesListCompletedEventHandler GetDatabasesListCompleted;
        
        public event GetXlsSheetsCompletedEventHandler GetXlsSheetsCompleted;
        
        public event GetXmlFilesCompletedEventHandler GetXmlFilesCompleted;
        
        public event TestConnectionCompletedEventHandler TestConnectionCompleted;
        
        public event AddTableForQCTCCompletedEventHandler AddTableForQCTCCompleted;
        
        public event GetSynonymsListCompletedEventHandler GetSynonymsListCompleted;
        
        /// <summary>
        /// An exception thrown by one handler stops the handlers added after it from running, since
        /// a multicast delegate invokes them in sequence.
        /// </summary>
        public event GetCsvdataCompletedEventHandler GetCsvdataCompleted;
        
        public event GetViewsListCompletedEventHandler GetViewsListCompleted;
        
        public event GetTablesListCompletedEventHandler GetTablesListCompleted;
        
        public event TestCsvCompletedEventHandler TestCsvCompleted;
        
        public event TestFolderCompletedEventHandler TestFolderCompleted;
        
        public event GetServerDetailsCompletedEventHandler GetServerDetailsCompleted;
        
        public event AddViewCompletedEventHandler AddViewCompleted;
        
        /// <summary>
        /// A subscribed handler keeps its target object reachable for as long as this client is
        /// alive, until it is removed with -=.
        /// </summary>
        public event ReadFileContentCompletedEventHandler ReadFileContentCompleted;

        public event AddTableCsvCompletedEventHandler AddTableCsvCompleted;
        
        public event GetColumnsCompletedEventHandler GetColumnsCompleted;
        
        public event ExecuteCSVQueryCompletedEventHandler ExecuteCSVQueryCompleted;
        
        public event TestSFTPCompletedEventHandler TestSFTPCompleted;
        
        public event SyncSFTPtoFFCompletedEventHandler SyncSFTPtoFFCompleted;
        
        public event GetColumnsListCompletedEventHandler GetColumnsListCompleted;
        
        public event TestStelsXmlCompletedEventHandler TestStelsXmlCompleted;
        
        /// <summary>
        /// Removing a handler that was never added leaves the invocation list unchanged and throws
        /// nothing.
        /// </summary>
        public event GetHDFSDataCompletedEventHandler GetHDFSDataCompleted;
    }
