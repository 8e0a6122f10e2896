namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event args produced when asynchronously updating an initiative node.
    /// Contains the InitiativeNode returned by the SOAP call for callers.
    /// Unpacks results array and exposes a typed Result accessor.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class updateInitiativeNodeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal updateInitiativeNodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the InitiativeNode returned by SOAP updateInitiativeNode operation.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public InitiativeNode Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((InitiativeNode)(this.results[0]));
            }
        }
    }
}
