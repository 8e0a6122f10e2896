namespace Selvivik.Data.BIP_PublicReportService
{
    using System.Diagnostics;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class getDeliveryServiceDefinitionInSessionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal getDeliveryServiceDefinitionInSessionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public DeliveryServiceDefinition Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((DeliveryServiceDefinition)(this.results[0]));
            }
        }
    }
}
