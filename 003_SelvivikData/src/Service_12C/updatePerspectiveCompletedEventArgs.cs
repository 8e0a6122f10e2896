namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event args produced when asynchronously updating a Perspective.
    /// Contains the returned Perspective object for callers.
    /// Unpacks results[0] into a typed Perspective property for convenience.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class updatePerspectiveCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Perspective accessor for downstream callers.
        /// </summary>
        internal updatePerspectiveCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the Perspective returned by the web service.
        /// Marshals any SOAP exception back to the async caller during Perspective access.
        /// </summary>
        public Perspective perspective {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Perspective)(this.results[0]));
            }
        }
    }
}
