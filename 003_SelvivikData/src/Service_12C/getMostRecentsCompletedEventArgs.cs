namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when getMostRecents completes.
    /// Returns an array of MRUItem objects to the caller.
    /// Exposes Result and raises exceptions captured from the async call.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class getMostRecentsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal getMostRecentsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the MRUItem[] returned by the web service.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public MRUItem[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MRUItem[])(this.results[0]));
            }
        }
    }
}
