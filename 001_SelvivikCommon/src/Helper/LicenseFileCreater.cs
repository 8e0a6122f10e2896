using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Selvivik.Common.Helper
{
    /// <summary>
    /// Creates a specially formatted License File.
    /// <para />
    /// File Format:
    /// 1. Offset of random bytes.
    /// 2. 2 bytes containing the length of the record
    /// 3. Data in ASCII characters.
    /// </summary>
    public class LicenseFileCreater
    {
        #region members
        /// <summary>
        /// Specially arranged of Character bytes with Random bytes.
        /// </summary>
        List<byte> _charByteData = new List<byte>();

        public List<byte> CharByteData
        {
            get
            {
                return _charByteData;
            }
            set
            {
                _charByteData = value;
            }
        }
        #endregion

        /// <summary>
        /// Builds the filler pool: code points 0 to 4999 in random order, skipping control
        /// characters, each stored as two bytes in machine byte order, so the pool is just under
        /// 10,000 bytes and differs on each new instance.
        /// </summary>
        public LicenseFileCreater()
        {
            List<int> lint = new List<int>();
            for (int i = 0; i < 5000; i++)
            {
                lint.Add(i);
            }
            // Every element gets a fresh Guid as its sort key, so each instance gets a different
            // order.
            lint = Shuffle(lint).ToList();

            char c;
            foreach (int pointer in lint)
            {
                //Random Character\Byte order
                c = Convert.ToChar(pointer);

                if (!Char.IsControl(c))
                {
                    //Character takes 2 bytes.
                    CharByteData.AddRange(BitConverter.GetBytes(c));
                }
            }
        }

        /// <summary>
        /// Creates a License file
        /// </summary>
        /// <param name="file">license file name</param>
        /// <param name="data">data to be written</param>
        /// <param name="positionOffset">number of random bytes before each record</param>
        public void CreateFile(string file, List<string> data, int positionOffset)
        {
            // Each record takes the next slice of the pool as filler, so no two records are
            // preceded by the same bytes.
            int bytePointer = 0;

            List<byte> buffer = new List<byte>();
            // Each record is filler, a 2-byte big-endian length, then the ASCII bytes. The length
            // counts its own two bytes: "abc" is written as 0x00 0x05 then "abc". Non-ASCII
            // characters are written as '?', and an item must stay within 32765 bytes to fit the
            // short.
            foreach (string item in data)
            {
                //This is just used to throw them off
                buffer.AddRange(CharByteData.Skip(bytePointer).Take(positionOffset).ToArray());
                //This just tells me the length of the string.
                byte[] stringData = Encoding.ASCII.GetBytes(item);
                //Needs to be converted to Big Endian.
                buffer.AddRange(BitConverter.GetBytes((short)(stringData.Length + 2)).AsEnumerable().Reverse().ToArray());
                //string
                buffer.AddRange(stringData);

                //This is just used to throw them off
                bytePointer = bytePointer + positionOffset;
            }

            // FileMode.Create overwrites an existing file. An empty data list gives an empty file.
            using (FileStream fileStream = new FileStream(file, FileMode.Create))
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                {
                    binaryWriter.Write(buffer.ToArray());
                }
            }
        }

        /// <summary>
        /// Shuffles the given IEnumerable data using Guid.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IEnumerable<T> Shuffle<T>(IEnumerable<T> source)
        {
            // OrderBy takes each element's key once, so every element gets exactly one random
            // Guid.
            return source.OrderBy(x =>
                Guid.NewGuid());
        }
    }
}
