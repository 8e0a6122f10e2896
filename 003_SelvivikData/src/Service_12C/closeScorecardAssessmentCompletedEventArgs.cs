namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when CloseScorecardAssessment completes.
    /// Carries the ScorecardCloseStatus outcome returned by service call.
    /// Exposes Result and ensures exceptions surface to the async consumer.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class closeScorecardAssessmentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal closeScorecardAssessmentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the ScorecardCloseStatus returned by the web service.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public ScorecardCloseStatus Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ScorecardCloseStatus)(this.results[0]));
            }
        }
    }
}
