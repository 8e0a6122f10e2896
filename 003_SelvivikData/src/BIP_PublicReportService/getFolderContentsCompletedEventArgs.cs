namespace Selvivik.Data.BIP_PublicReportService
{
    using System.Diagnostics;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class getFolderContentsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal getFolderContentsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public CatalogContents Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((CatalogContents)(this.results[0]));
            }
        }
    }
}
