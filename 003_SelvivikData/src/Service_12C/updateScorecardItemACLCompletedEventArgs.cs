namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when updating ACLs for a scorecard-related item.
    /// Carries UpdatedScorecardACLItem[] outcome from the async service operation.
    /// Exposes Result and raises captured exceptions during consumer access.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class updateScorecardItemACLCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal updateScorecardItemACLCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the UpdatedScorecardACLItem[] returned by the web service.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public UpdatedScorecardACLItem[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UpdatedScorecardACLItem[])(this.results[0]));
            }
        }
    }
}
