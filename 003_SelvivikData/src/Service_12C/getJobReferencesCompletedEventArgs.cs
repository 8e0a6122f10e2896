namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when getJobReferences completes.
    /// Contains an array of job references returned by the SOAP call.
    /// Exposes Result and raises captured exceptions at consumption time.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class getJobReferencesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal getJobReferencesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the uint[] returned by the web service.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public uint[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((uint[])(this.results[0]));
            }
        }
    }
}
