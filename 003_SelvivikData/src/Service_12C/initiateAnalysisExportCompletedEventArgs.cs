namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event args produced when initiateAnalysisExport completes.
    /// Unpacks AnalysisExportResult from the results array for callers.
    /// Exposes typed Result and ensures SOAP exceptions surface on access.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class initiateAnalysisExportCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal initiateAnalysisExportCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the AnalysisExportResult returned by SOAP initiateAnalysisExport.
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
