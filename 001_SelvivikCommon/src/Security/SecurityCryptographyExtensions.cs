namespace Selvivik.Common.Security
{
    /// <summary>
    /// Kept apart from SecurityCryptography so that its two-argument Crypt(text, key) calls still
    /// decrypt.
    /// </summary>
    public static class SecurityCryptographyExtensions
    {
        /// <summary>
        /// The cipher text of text under key, as stored for a password.
        /// </summary>
        public static string Crypt(this string text, string key)
        {
            return SecurityCryptography.Crypt(text, key, true);
        }
    }
}
