/*
 * Checks SecurityCryptography.Crypt, whose third argument chooses encrypting (true) or decrypting
 * (false, also used when it is left out). A round trip with the same key must give back the text.
 * A wrong key, an altered cipher or text that was never encrypted must throw
 * CryptographicException.
 */
using System.Security.Cryptography;
using Selvivik.Common.Security;
using Xunit;

namespace Selvivik.Tests
{
    public class SecurityCryptographyTests
    {
        [Fact]
        public void Crypt_RoundTripsWithTheSameKey_AndHidesTheText()
        {
            string cipher = SecurityCryptography.Crypt("s3cret pässword", "key-1", true);

            Assert.DoesNotContain("s3cret", cipher);
            // Encrypting the same text twice must give different ciphers, so a cipher does not
            // reveal equal passwords.
            Assert.NotEqual(cipher, SecurityCryptography.Crypt("s3cret pässword", "key-1", true));
            Assert.Equal("s3cret pässword", SecurityCryptography.Crypt(cipher, "key-1", false));
            Assert.Equal("s3cret pässword", SecurityCryptography.Crypt(cipher, "key-1"));
        }

        [Fact]
        public void Crypt_RefusesAWrongKeyAlteredOrPlainText()
        {
            string cipher = SecurityCryptography.Crypt("s3cret", "key-1", true);
            char last = cipher[cipher.Length - 3];
            // Replaces the character three places from the end with 'A', or with 'B' if it already
            // was 'A', so the altered cipher keeps its length but always differs in that one
            // place.
            string altered = cipher.Substring(0, cipher.Length - 3) + (last == 'A' ? 'B' : 'A') + cipher.Substring(cipher.Length - 2);

            Assert.Throws<CryptographicException>(() => SecurityCryptography.Crypt(cipher, "key-2", false));
            Assert.Throws<CryptographicException>(() => SecurityCryptography.Crypt(altered, "key-1", false));
            Assert.Throws<CryptographicException>(() => SecurityCryptography.Crypt("not encrypted", "key-1", false));
        }

        [Fact]
        public void Crypt_LeavesEmptyTextAsItIs()
        {
            // Empty text stays empty when encrypting, and null stays null when decrypting, with no
            // exception.
            Assert.Equal("", SecurityCryptography.Crypt("", "key-1", true));
            Assert.Null(SecurityCryptography.Crypt(null, "key-1", false));
        }
    }
}
