namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when getScorecardViewDimensions completes.
    /// Returns ScorecardDimensionReferencesScorecardDimensionReference[] for chosen view.
    /// Exposes Result to the caller and exposes exceptions lazily when used.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    public class getScorecardViewDimensionsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal getScorecardViewDimensionsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the ScorecardDimensionReferencesScorecardDimensionReference[] returned by the web service.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public ScorecardDimensionReferencesScorecardDimensionReference[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ScorecardDimensionReferencesScorecardDimensionReference[])(this.results[0]));
            }
        }
    }
}
