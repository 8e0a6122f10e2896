namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when CauseAndEffectLinkage updates finish.
    /// Contains failures array and echoes updated linkages array from service.
    /// Provides typed accessors for callers to inspect results and failures.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class updateCauseAndEffectLinkagesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result and causeEffectLinkages accessors for callers.
        /// </summary>
        internal updateCauseAndEffectLinkagesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for failures array returned by the update call.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public CauseAndEffectLinkagesUpdateFailure[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CauseAndEffectLinkagesUpdateFailure[])(this.results[0]));
            }
        }
        
        /// <summary>
        /// Typed accessor for updated CauseAndEffectLinkage array returned by the call.
        /// Exceptions are raised lazily before consumer reads the array.
        /// </summary>
        public CauseAndEffectLinkage[] causeEffectLinkages {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CauseAndEffectLinkage[])(this.results[1]));
            }
        }
    }
}
