using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Selvivik.Common.Helper;
using Selvivik.Common.Security;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// The licence gate of the login reads a licence through LicenseFileParser and decrypts each
    /// field with the SecurityKey setting: company, e-mail, type, start date, end date, users.
    /// </summary>
    public class LicenceFileTests
    {
        const string Key = "licence-test-key";

        // 100 filler bytes before every record, then a big-endian length that counts itself.
        static byte[] LicenceData(IEnumerable<string> fields)
        {
            var stream = new MemoryStream();
            var random = new Random(7);
            foreach (string field in fields)
            {
                var filler = new byte[100];
                random.NextBytes(filler);
                stream.Write(filler, 0, filler.Length);
                byte[] data = Encoding.ASCII.GetBytes(field);
                int length = data.Length + 2;
                stream.WriteByte((byte)(length >> 8));
                stream.WriteByte((byte)length);
                stream.Write(data, 0, data.Length);
            }
            return stream.ToArray();
        }

        static List<string> Read(byte[] data, string key)
        {
            var parser = new LicenseFileParser(data);
            List<string> fields = parser.Process();
            parser.Dispose();
            return fields.Select(f => SecurityCryptography.Crypt(f, key, false)).ToList();
        }

        static readonly string[] Fields = { "Company", "admin@example.com", "Standard", "01/01/2020", "12/31/2020", "5" };

        [Fact]
        public void MissingOrWrongLicenceFile_IsRefused()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic");
            Assert.Throws<FileNotFoundException>(() => new LicenseFileParser(missing));
            Assert.Throws<NotSupportedException>(() => new LicenseFileParser("licence.txt"));
        }

        [Fact]
        public void LicenceFields_AreReadBackWithTheKey()
        {
            byte[] data = LicenceData(Fields.Select(f => SecurityCryptography.Crypt(f, Key, true)));

            List<string> fields = Read(data, Key);

            Assert.Equal(Fields, fields);
        }

        [Fact]
        public void MalformedLicence_IsRefused()
        {
            // Fields not encrypted with the key, or not encrypted at all, do not decrypt.
            Assert.Throws<CryptographicException>(() => Read(LicenceData(Fields.Select(f => SecurityCryptography.Crypt(f, "other key", true))), Key));
            Assert.Throws<CryptographicException>(() => Read(LicenceData(Fields), Key));

            // A cut file loses its last record, so the six fields the gate reads are not all there.
            byte[] whole = LicenceData(Fields.Select(f => SecurityCryptography.Crypt(f, Key, true)));
            byte[] cut = whole.Take(whole.Length - 10).ToArray();
            List<string> fields = new LicenseFileParser(cut).Process();
            Assert.Equal(Fields.Length - 1, fields.Count);

            // Random bytes give no licence.
            var noise = new byte[400];
            new Random(3).NextBytes(noise);
            Assert.ThrowsAny<Exception>(() => Read(noise, Key)[5]);
        }
    }
}
