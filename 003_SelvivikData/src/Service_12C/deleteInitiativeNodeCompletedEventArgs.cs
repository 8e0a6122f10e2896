namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event args produced when asynchronously deleting an initiative node.
    /// Contains the node identifier returned by the SOAP call for callers.
    /// Unpacks results array and exposes a typed nodeID accessor.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class deleteInitiativeNodeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed nodeID accessor for downstream callers.
        /// </summary>
        internal deleteInitiativeNodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the node identifier returned by the web service.
        /// Marshals any SOAP exception back to the async caller during nodeID access.
        /// </summary>
        public string nodeID {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}
