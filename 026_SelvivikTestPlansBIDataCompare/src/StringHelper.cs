using System.Text;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Converts report text to bytes and back, as UTF-8.
    /// </summary>
    public static class StringHelper
    {
        public static byte[] ToByteArray(string text)
        {
            return Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        public static string UTF8ByteArrayToString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }
    }
}
