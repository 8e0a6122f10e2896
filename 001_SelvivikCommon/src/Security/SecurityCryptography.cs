using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Selvivik.Common.Security
{
    /// <summary>
    /// Encrypts and decrypts stored secrets with a key text (the configured SecurityKey):
    /// AES-256-CBC under a key drawn from the key text by PBKDF2 with a random salt, and an
    /// HMAC-SHA256 over salt, IV and cipher text, so that a wrong key or altered text is refused.
    /// The result is Base64 of salt | IV | cipher text | MAC.
    /// </summary>
    public static class SecurityCryptography
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int MacSize = 32;
        private const int Iterations = 10000;

        /// <summary>
        /// encrypt true: returns the cipher text of text; false: returns the plain text of a
        /// cipher text made with the same key. An empty text is returned as it is.
        /// </summary>
        public static string Crypt(string text, string key, bool encrypt = false)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("No security key is configured.", "key");
            return encrypt ? Encrypt(text, key) : Decrypt(text, key);
        }

        private static string Encrypt(string text, string key)
        {
            byte[] salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            byte[] aesKey, macKey;
            DeriveKeys(key, salt, out aesKey, out macKey);
            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher;
                using (var encryptor = aes.CreateEncryptor())
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                using (var output = new MemoryStream())
                {
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);
                    output.Write(cipher, 0, cipher.Length);
                    byte[] body = output.ToArray();
                    byte[] mac;
                    using (var hmac = new HMACSHA256(macKey))
                        mac = hmac.ComputeHash(body);
                    output.Write(mac, 0, mac.Length);
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        private static string Decrypt(string text, string key)
        {
            byte[] data;
            try
            {
                data = Convert.FromBase64String(text);
            }
            catch (FormatException ex)
            {
                throw new CryptographicException("The text is not an encrypted value.", ex);
            }
            if (data.Length < SaltSize + IvSize + 16 + MacSize)
                throw new CryptographicException("The text is not an encrypted value.");
            byte[] salt = new byte[SaltSize];
            Buffer.BlockCopy(data, 0, salt, 0, SaltSize);
            byte[] aesKey, macKey;
            DeriveKeys(key, salt, out aesKey, out macKey);
            int bodyLength = data.Length - MacSize;
            byte[] mac;
            using (var hmac = new HMACSHA256(macKey))
                mac = hmac.ComputeHash(data, 0, bodyLength);
            int diff = 0;
            for (int i = 0; i < MacSize; i++)
                diff |= mac[i] ^ data[bodyLength + i];
            if (diff != 0)
                throw new CryptographicException("The key does not match the encrypted value.");
            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                byte[] iv = new byte[IvSize];
                Buffer.BlockCopy(data, SaltSize, iv, 0, IvSize);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, SaltSize + IvSize, bodyLength - SaltSize - IvSize);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static void DeriveKeys(string key, byte[] salt, out byte[] aesKey, out byte[] macKey)
        {
            using (var kdf = new Rfc2898DeriveBytes(key, salt, Iterations))
            {
                aesKey = kdf.GetBytes(32);
                macKey = kdf.GetBytes(32);
            }
        }
    }
}
