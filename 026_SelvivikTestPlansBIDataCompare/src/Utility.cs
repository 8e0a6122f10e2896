using System;
using System.IO;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Turns report data held as bytes or Base64 text into what the document viewers read.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// A readable stream over the bytes, positioned at the start.
        /// </summary>
        public static Stream ByteArrayToStream(byte[] data)
        {
            return new MemoryStream(data ?? new byte[0]);
        }

        /// <summary>
        /// The bytes that Base64 text stands for.
        /// </summary>
        public static byte[] Base64StringtoByteArray(string data)
        {
            return Convert.FromBase64String(data);
        }
    }
}
