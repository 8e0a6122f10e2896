namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event args produced when asynchronously updating a strategy node.
    /// Contains the StrategyNode returned by the SOAP call for callers.
    /// Unpacks results array and exposes a typed Result accessor.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class updateStrategyNodeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal updateStrategyNodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the StrategyNode returned by SOAP updateStrategyNode operation.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public StrategyNode Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((StrategyNode)(this.results[0]));
            }
        }
    }
}
