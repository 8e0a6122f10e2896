namespace Selvivik.Data.Service_12C
{
    public partial class AccessControlToken
    {
        /// <remarks/>
        public int permissionMask { get; set; }
    }
}
