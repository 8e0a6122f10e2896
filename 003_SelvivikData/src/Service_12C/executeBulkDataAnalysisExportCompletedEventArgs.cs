namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when executeBulkDataAnalysisExport completes.
    /// Unpacks BulkDataExportResult returned for callers initiating bulk exports.
    /// Provides typed Result accessor and surfaces SOAP exceptions lazily.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class executeBulkDataAnalysisExportCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal executeBulkDataAnalysisExportCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the BulkDataExportResult returned by SOAP executeBulkDataAnalysisExport.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public BulkDataExportResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((BulkDataExportResult)(this.results[0]));
            }
        }
    }
}
