/*
 * Wraps a native zip library in .NET types: ZipOutputStream writes an archive and ZipFile opens
 * one for reading. Writing runs in this order: construct the stream, call PutNextEntry, call Write
 * any number of times, then CloseEntry or the next PutNextEntry, and finally Close. Each of these
 * steps works on the handle held in m_zipHandle. Before each native write, managed byte arrays are
 * copied into a reusable unmanaged buffer. For reading, GetInputStream moves the native position
 * to the entry and wraps the entry in a ZipDeflateStream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BusinessObjects.Enterprise.ZipLib
{
    #region ZipOutputStream

    public class ZipOutputStream : Stream
    {
        /// <summary>
        /// Handle returned by zipOpen; it is reset to zero on close, and both close helpers check
        /// for that.
        /// </summary>
        private IntPtr m_zipHandle;
        /// <summary>
        /// Unmanaged scratch buffer shared by all Write calls; it only grows and is freed in
        /// InternalClose.
        /// </summary>
        private IntPtr m_CurrentBuffer;
        private int m_CurrentBufferSize;
        private bool m_closed;
        private bool m_subFileOpened;
        /// <summary>
        /// Starts at -1 and is passed unchanged to zipOpenNewFileInZip, so a new value applies only
        /// to entries opened later.
        /// </summary>
        private int m_level;

        public ZipOutputStream(string fileName)
        {
            m_level = -1;
            m_CurrentBuffer = IntPtr.Zero;
            m_CurrentBufferSize = 0;
            // The ANSI copy of the name is freed as soon as zipOpen returns.
            IntPtr nativeName = Marshal.StringToHGlobalAnsi(fileName);
            m_zipHandle = NativeZip.zipOpen(nativeName, 0);
            Marshal.FreeHGlobal(nativeName);
            if (m_zipHandle == IntPtr.Zero)
            {
                throw new ZipException(fileName, ZipException.Reason.rUnableToOpenZipFile);
            }
        }

        /// <summary>
        /// Length, Position and Seek report zero and do nothing, because the stream is write-only
        /// and forward-only.
        /// </summary>
        public override long Length
        {
            get { return 0L; }
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override long Position
        {
            get { return 0L; }
            set { }
        }

        public int Level
        {
            get { return m_level; }
            set { m_level = value; }
        }

        public override void Flush()
        {
        }

        public override long Seek(long pos, SeekOrigin origin)
        {
            return 0L;
        }

        public override void SetLength(long len)
        {
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // The buffer grows only when count exceeds its size: writes of 4096 then 100 bytes
            // reuse the 4096-byte block, and a later write of 8192 frees it and allocates 8192.
            if (count > m_CurrentBufferSize)
            {
                if (m_CurrentBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(m_CurrentBuffer);
                }
                m_CurrentBufferSize = count;
                try
                {
                    m_CurrentBuffer = Marshal.AllocHGlobal(count);
                }
                catch (OutOfMemoryException)
                {
                    // A failed allocation leaves the pointer at zero, so the check below throws
                    // rOutOfMemory.
                    m_CurrentBuffer = IntPtr.Zero;
                }
            }
            if (m_CurrentBuffer == IntPtr.Zero)
            {
                throw new ZipException(null, ZipException.Reason.rOutOfMemory);
            }
            Marshal.Copy(buffer, offset, m_CurrentBuffer, count);
            // Bytes go to whichever entry PutNextEntry last opened.
            NativeZip.zipWriteInFileInZip(m_zipHandle, m_CurrentBuffer, (uint)count);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return 0;
        }

        public override void Close()
        {
            // Close and Dispose(true) both reach InternalClose, which m_closed guards, so calling
            // either one again is harmless.
            InternalClose();
            GC.SuppressFinalize(this);
        }

        protected override void Dispose(bool bDispose)
        {
            if (bDispose)
            {
                InternalClose();
                GC.SuppressFinalize(this);
            }
        }

        public void PutNextEntry(ZipEntry nextEntry)
        {
            // Closes any entry that is still open, so callers may skip CloseEntry between entries.
            InternalSubClose();
            string entryName = nextEntry.getEntryName();
            IntPtr nativeName = Marshal.StringToHGlobalAnsi(entryName);
            try
            {
                // A nonzero return from the native call means the entry could not be added.
                if (NativeZip.zipOpenNewFileInZip(m_zipHandle, nativeName, IntPtr.Zero, IntPtr.Zero, 0u, IntPtr.Zero, 0u, IntPtr.Zero, 8, m_level) != 0)
                {
                    throw new ZipException(entryName, ZipException.Reason.rUnableToAddEntry);
                }
                m_subFileOpened = true;
            }
            finally
            {
                // The name is freed whether or not the open succeeded.
                Marshal.FreeHGlobal(nativeName);
            }
        }

        public void CloseEntry()
        {
            InternalSubClose();
        }

        private void InternalClose()
        {
            if (!m_closed && m_zipHandle != IntPtr.Zero)
            {
                if (m_CurrentBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(m_CurrentBuffer);
                    m_CurrentBuffer = IntPtr.Zero;
                    m_CurrentBufferSize = 0;
                }
                // The open entry is finished before the archive itself is closed.
                InternalSubClose();
                NativeZip.zipClose(m_zipHandle, IntPtr.Zero);
                m_zipHandle = IntPtr.Zero;
            }
            // Marked closed even if the handle was already zero.
            m_closed = true;
        }

        private void InternalSubClose()
        {
            if (m_subFileOpened && m_zipHandle != IntPtr.Zero)
            {
                NativeZip.zipCloseFileInZip(m_zipHandle);
                m_subFileOpened = false;
            }
        }
    }

    #endregion ZipOutputStream

    #region ZipFile

    public class ZipFile : IDisposable
    {
        private IntPtr unZipHandle;

        public ZipFile(string fileName)
        {
            IntPtr nativeName = Marshal.StringToHGlobalAnsi(fileName);
            unZipHandle = NativeZip.unzOpen(nativeName);
            Marshal.FreeHGlobal(nativeName);
            if (unZipHandle == IntPtr.Zero)
            {
                // Any failure from unzOpen is reported as a missing file.
                throw new FileNotFoundException(fileName + " not found");
            }
        }

        public virtual void Dispose()
        {
            if (unZipHandle != IntPtr.Zero)
            {
                NativeZip.unzClose(unZipHandle);
            }
            unZipHandle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        public Stream GetInputStream(ZipEntry entry)
        {
            // Moves the native cursor to this entry before the stream over it is created.
            entry.moveZipToPos();
            return new ZipDeflateStream(entry);
        }
    }

    #endregion ZipFile
}
