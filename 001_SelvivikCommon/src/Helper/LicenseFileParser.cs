using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Selvivik.Common.Logging;

namespace Selvivik.Common.Helper
{
    /// <summary>
    /// Parses a specially formatted License File to find specific content.
    /// <para />
    /// File Format:
    /// 1. Offset of random bytes.
    /// 2. 2 bytes containing the length of the record
    /// 3. Data in ASCII characters.
    /// </summary>
    public class LicenseFileParser
    {
        #region members

        FileStream _fileStream;

        public System.IO.BinaryReader BinaryReader
        {
            get
            {
                return _binaryReader;
            }
            set
            {
                _binaryReader = value;
            }
        }

        public string FileName
        {
            get
            {
                if (string.IsNullOrEmpty(_fileName))
                {
                    _fileName = string.Empty;
                }
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }

        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
            set
            {
                _isOpen = value;
            }
        }

        public bool IsEndOfFile
        {
            get
            {
                return _isEndOfFile;
            }
            set
            {
                _isEndOfFile = value;
            }
        }

        /// <summary>
        /// Reader over the license data.
        /// </summary>
        BinaryReader _binaryReader;
        private string _fileName;
        private bool _isOpen;
        private bool _isEndOfFile;

        byte[] _currentRecordBytes;
        byte[] _nextRecordBytes;
        /// <summary>
        /// This must equal the positionOffset used when the file was written, or the length bytes
        /// are read from the wrong place.
        /// </summary>
        int _positionOffSet = 100;

        public int PositionOffSet
        {
            get
            {
                return _positionOffSet;
            }
            set
            {
                _positionOffSet = value;
            }
        }

        public byte[] CurrentRecordBytes
        {
            get
            {
                return _currentRecordBytes;
            }
            set
            {
                _currentRecordBytes = value;
            }
        }

        public byte[] NextRecordBytes
        {
            get
            {
                return _nextRecordBytes;
            }
            set
            {
                _nextRecordBytes = value;
            }
        }

        #endregion

        #region constructors

        public LicenseFileParser()
        {

        }
        /// <summary>
        /// default method
        /// </summary>
        /// <param name="file"></param>
        public LicenseFileParser(string file)
        {
            FileName = file;
            // Opening happens in the constructor, so a bad extension or a missing file throws
            // here.
            Open();
        }

        /// <summary>
        /// override method
        /// </summary>
        /// <param name="data"></param>
        public LicenseFileParser(byte[] data)
        {
            // This path leaves IsOpen false and FileName empty, so read-failure messages name no
            // file.
            MemoryStream ms = new MemoryStream(data);
            _binaryReader = new BinaryReader(ms);
        }

        #endregion

        /// <summary>
        ///     Examine the file extension and open the correct reader.
        /// </summary>
        private void Open()
        {
            if (IsOpen)
            {
                throw new System.InvalidOperationException(
                    "The file has already been opened.");
            }

            // Only .bin and .lic are accepted, in any letter case, and both are opened the same
            // way. An empty FileName has no extension and ends up in the NotSupportedException.
            switch (System.IO.Path.GetExtension(FileName).ToLower())
            {
                case ".bin":
                    // FileMode.Open throws if the file does not exist.
                    _fileStream = new FileStream(FileName, FileMode.Open);
                    _binaryReader = new BinaryReader(_fileStream);
                    break;
                case ".lic":
                    _fileStream = new FileStream(FileName, FileMode.Open);
                    _binaryReader = new BinaryReader(_fileStream);
                    break;
                default:
                    throw new NotSupportedException(
                        "Unsupported File Extension:  " +
                        System.IO.Path.GetExtension(FileName));
            }

            this.IsOpen = true;
        }

        /// <summary>
        /// Reads the next record from the data.
        /// </summary>
        /// <returns>byte[] for a new record</returns>
        public byte[] GetRecordBytes()
        {
            //Can't get record if we are at end of file.
            if (IsEndOfFile)
            {
                throw new System.InvalidOperationException(
                    "The end of the file has been reached.");
            }

            //NOTE: This is used to throw of the file searchers.
            BinaryReader.ReadBytes(PositionOffSet);

            // At the end of the stream ReadBytes returns fewer bytes rather than throwing. The
            // filler skip above behaves the same way.
            byte[] lenBytes = BinaryReader.ReadBytes(2);

            //There is not enough bytes to generate the next possible record.
            //Only logical because we will never make a 1 byte record.
            if (lenBytes.Length < 2)
            {
                // NextRecordBytes is left unchanged here, so the record read last is returned
                // again. Process relies on this to hand out the final record.
                _isEndOfFile = true;
            }
            else
            {
                //Convert our 2 byte
                //Reset ushort
                ushort nextRecordSize = 0;
                // Big-endian decode: 0x00 0x05 gives 5, which is two length bytes plus three data
                // bytes.
                nextRecordSize |= lenBytes[0];
                nextRecordSize <<= 8;
                nextRecordSize |= lenBytes[1];


                NextRecordBytes = new byte[nextRecordSize];
                //copy our length info into the byte array.
                lenBytes.CopyTo(NextRecordBytes, 0);

                // The two length bytes are already in place, so only the remaining size minus two
                // bytes is read after them.
                int readCount = BinaryReader.Read(NextRecordBytes, 2,
                    nextRecordSize - 2);

                if (readCount != nextRecordSize - 2)
                {
                    throw new Exception("An attempt to read " +
                        (nextRecordSize - 2) + " bytes failed.  Only " +
                        readCount + " bytes were read from " + FileName);
                }
            }

            return NextRecordBytes;
        }

        /// <summary>
        /// Gets the previous data content, And reads content for the next iteration.
        /// </summary>
        /// <returns>previous data content</returns>
        private byte[] GetCurrentRecordBytes()
        {
            // Reading runs one record ahead. The first call returns null and the last call returns
            // the record held over when the end was found.
            CurrentRecordBytes = NextRecordBytes;
            //Load next
            NextRecordBytes = GetRecordBytes();
            return CurrentRecordBytes;
        }

        /// <summary>
        /// This method processes the byte array for readable content
        /// </summary>
        /// <returns></returns>
        public List<string> Process()
        {
            List<string> lStr = new List<string>();

            // A record that fails to read is logged and skipped, and the loop keeps going until
            // the end flag is set.
            while (!IsEndOfFile)
            {
                try
                {
                    byte[] rawByte = GetCurrentRecordBytes();

                    if (rawByte != null && rawByte.Length > 0)
                    {
                        //The first 2 bytes hold the record length.
                        byte[] bytes = rawByte.Skip(2).ToArray();
                        string val = GetString(bytes, 0, bytes.Length);
                        lStr.Add(val);
                    }
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }

            return lStr;
        }

        /// <summary>
        /// Builds a string from the bytes, stopping at the first \0 char.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="start">start index</param>
        /// <param name="length">max end index</param>
        /// <returns></returns>
        public string GetString(byte[] data, int start, int length)
        {
            StringBuilder sb = new StringBuilder("");
            // ushort.MaxValue means "read to the end of data". Otherwise reading stops after
            // length bytes or at the first zero byte, whichever comes first.
            if (length == ushort.MaxValue)
            {
                length = (data.Length - start);
            }

            for (int i = 0; i < length; i++)
            {
                //Unicode null "\0"
                if (data[start + i] == 0)
                {
                    break;
                }

                // Each byte becomes the char with the same code, 0 to 255, with no encoding
                // applied.
                sb.Append(Convert.ToChar(data[start + i]));
            }

            return sb.ToString();
        }

        public void Dispose()
        {
            if (_binaryReader != null)
            {
                // Closing the reader also closes the stream it wraps, whether that is a file or a
                // memory stream.
                _binaryReader.Close();
                _binaryReader.Dispose();
            }
        }
    }
}
