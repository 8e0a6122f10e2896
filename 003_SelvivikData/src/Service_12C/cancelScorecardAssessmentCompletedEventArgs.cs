namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when CancelScorecardAssessment completes.
    /// Holds the returned ScorecardCancelationStatus value.
    /// Exposes Result to consumers of async invocation to read service outcome.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class cancelScorecardAssessmentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal cancelScorecardAssessmentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the ScorecardCancelationStatus returned by the web service.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public ScorecardCancelationStatus Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ScorecardCancelationStatus)(this.results[0]));
            }
        }
    }
}
