/*
 * Encrypts or decrypts a stored secret by looking up the SecurityKey setting on each call and
 * passing the direction flag to SecurityCryptography.Crypt.
 */
namespace Selvivik.Common.Security
{
    /// <summary>Encrypts and decrypts stored secrets with the configured SecurityKey.</summary>
    public static class EncryptionManager
    {
        public static string Encrypt(string text)
        {
            return SecurityCryptography.Crypt(text, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
        }

        public static string Decrypt(string text)
        {
            return SecurityCryptography.Crypt(text, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
        }
    }
}
