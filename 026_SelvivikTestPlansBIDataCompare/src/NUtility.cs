using System.IO;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Reads a written memory stream back as bytes.
    /// </summary>
    public static class NUtility
    {
        /// <summary>
        /// All the bytes of the stream, wherever its position stands.
        /// </summary>
        public static byte[] ReadToEnd(MemoryStream stream)
        {
            return stream.ToArray();
        }
    }
}
