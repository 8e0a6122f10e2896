namespace Selvivik.Data.Service_12C
{
    public partial class Account
    {
        /// <remarks/>
        public string displayName { get; set; }
    }
}
