namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when GenerateKPIDrillTo completes.
    /// Holds ScorecardGenerateDrillToStatus value returned by the service.
    /// Exposes Result and surfaces any SOAP exceptions when accessed by callers.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class generateKPIDrillToCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal generateKPIDrillToCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the ScorecardGenerateDrillToStatus returned by the web service.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public ScorecardGenerateDrillToStatus Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ScorecardGenerateDrillToStatus)(this.results[0]));
            }
        }
    }
}
