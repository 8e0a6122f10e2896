namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when getFavorites completes.
    /// Returns an array of FavoriteItem objects to the caller.
    /// Exposes Result and raises exceptions captured from the async call.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class getFavoritesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal getFavoritesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the FavoriteItem[] returned by the web service.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public FavoriteItem[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((FavoriteItem[])(this.results[0]));
            }
        }
    }
}
