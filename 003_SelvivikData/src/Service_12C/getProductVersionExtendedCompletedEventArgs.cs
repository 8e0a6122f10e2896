namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when getProductVersionExtended completes.
    /// Unpacks VersionResult returned by the SOAP operation for callers.
    /// Provides typed Result accessor and surfaces SOAP exceptions lazily.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class getProductVersionExtendedCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal getProductVersionExtendedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the VersionResult returned by the web service.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public VersionResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((VersionResult)(this.results[0]));
            }
        }
    }
}
