namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when getJobInstance completes.
    /// Holds a JobInstance object returned by the SOAP operation.
    /// Exposes Result and surfaces SOAP exceptions lazily when read.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class getJobInstanceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal getJobInstanceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the JobInstance returned by the web service.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public JobInstance Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((JobInstance)(this.results[0]));
            }
        }
    }
}
