namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when completeAnalysisExport completes.
    /// Unpacks AnalysisExportResult returned for callers awaiting finalization.
    /// Provides typed Result accessor and surfaces SOAP exceptions lazily.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class completeAnalysisExportCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal completeAnalysisExportCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the AnalysisExportResult returned by SOAP completeAnalysisExport.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public AnalysisExportResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((AnalysisExportResult)(this.results[0]));
            }
        }
    }
}
