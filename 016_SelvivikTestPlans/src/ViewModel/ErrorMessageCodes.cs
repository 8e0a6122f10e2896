namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// Message codes the upgrade plan names (their texts are in the program's alert messages).
    /// </summary>
    public static class ErrorMessageCodes
    {
        /// <summary>The trial is over and no licence key is loaded.</summary>
        public const string TDX0008W_LICENSE_KEY_EXPIRED = "TDX0008W";
    }
}
