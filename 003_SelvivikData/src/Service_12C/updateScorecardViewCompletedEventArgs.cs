namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when UpdateScorecardView completes.
    /// Carries the updated ScorecardView object back to the caller.
    /// Exposes a typed accessor for the returned ScorecardView for consumers.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class updateScorecardViewCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed ScorecardView accessor for downstream callers.
        /// </summary>
        internal updateScorecardViewCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the ScorecardView returned by the web service.
        /// Marshals any SOAP exception back to the async caller during ScorecardView access.
        /// </summary>
        public ScorecardView scorecardView {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ScorecardView)(this.results[0]));
            }
        }
    }
}
