namespace Selvivik.Data.Service_12C {
    /// <summary>
    /// Event arguments produced when getScorecardDetails completes.
    /// Unpacks ScorecardSettings plus nodes, perspectives and view documents.
    /// Exposes accessors for consumer code and handles lazy exception propagation.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class getScorecardDetailsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        /// <summary>
        /// Stores unpacked results to provide typed Result accessor for downstream callers.
        /// </summary>
        internal getScorecardDetailsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Typed accessor for the primary ScorecardSettings returned by the web service.
        /// Marshals any SOAP exception back to the async caller during Result access.
        /// </summary>
        public ScorecardSettings Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ScorecardSettings)(this.results[0]));
            }
        }
        
        /// <summary>
        /// Typed accessor for Perspective array returned alongside settings.
        /// Marshals any SOAP exception back to the async caller during array access.
        /// </summary>
        public Perspective[] perspectives {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Perspective[])(this.results[1]));
            }
        }
        
        /// <summary>
        /// Typed accessor for StrategyNode array returned with scorecard details.
        /// Marshals any SOAP exception back to the async caller during array access.
        /// </summary>
        public StrategyNode[] strategyNodes {
            get {
                this.RaiseExceptionIfNecessary();
                return ((StrategyNode[])(this.results[2]));
            }
        }
        
        /// <summary>
        /// Typed accessor for InitiativeNode array associated with the scorecard.
        /// Marshals any SOAP exception back to the async caller during array access.
        /// </summary>
        public InitiativeNode[] initiativeNodes {
            get {
                this.RaiseExceptionIfNecessary();
                return ((InitiativeNode[])(this.results[3]));
            }
        }
        
        /// <summary>
        /// Typed accessor for cause-and-effect linkages returned from service.
        /// Marshals any SOAP exception back to the async caller during array access.
        /// </summary>
        public CauseAndEffectLinkage[] causeEffectLinkages {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CauseAndEffectLinkage[])(this.results[4]));
            }
        }
        
        /// <summary>
        /// Typed accessor for scorecard view documents returned by the service.
        /// Marshals any SOAP exception back to the async caller during array access.
        /// </summary>
        public ScorecardView[] viewDocuments {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ScorecardView[])(this.results[5]));
            }
        }
    }
}
