namespace Selvivik.Data.Service_12C
{
    public partial class SAColumn
    {
        /// <remarks/>
        public bool aggregatable { get; set; }
    }
}
