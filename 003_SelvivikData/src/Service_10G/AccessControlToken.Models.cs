namespace Selvivik.Data.Service_10G
{
    public partial class AccessControlToken
    {
        /// <remarks/>
        public int permissionMask { get; set; }
    }
}
