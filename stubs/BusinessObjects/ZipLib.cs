// Stand-in for the SAP BusinessObjects SDK's ZipLib: the types the program's ZipOutputStream and
// ZipFile source builds on. The native zip library is not here: opening an archive fails (a zero
// handle, which the callers turn into their own ZipException or FileNotFoundException).
using System;
using System.IO;

namespace BusinessObjects.Enterprise.ZipLib
{
    public class ZipException : IOException
    {
        public enum Reason { rUnableToOpenZipFile, rUnableToAddEntry, rOutOfMemory }
        public ZipException(string name, Reason reason) : base(reason + (name == null ? "" : ": " + name)) { Why = reason; }
        public Reason Why { get; }
    }

    public class ZipEntry
    {
        private readonly string name;
        public ZipEntry(string name) { this.name = name; }
        public string getEntryName() => name;
        public void moveZipToPos() => throw new ZipException(name, ZipException.Reason.rUnableToOpenZipFile);
    }

    public class ZipDeflateStream : MemoryStream
    {
        public ZipDeflateStream(ZipEntry entry) => throw new ZipException(entry.getEntryName(), ZipException.Reason.rUnableToOpenZipFile);
    }

    public static class NativeZip
    {
        public static IntPtr zipOpen(IntPtr fileName, int append) => IntPtr.Zero;
        public static IntPtr unzOpen(IntPtr fileName) => IntPtr.Zero;
        public static int zipOpenNewFileInZip(IntPtr file, IntPtr name, IntPtr zipfi, IntPtr extraLocal, uint sizeExtraLocal,
            IntPtr extraGlobal, uint sizeExtraGlobal, IntPtr comment, int method, int level) => -1;
        public static int zipWriteInFileInZip(IntPtr file, IntPtr buf, uint len) => -1;
        public static int zipCloseFileInZip(IntPtr file) => -1;
        public static int zipClose(IntPtr file, IntPtr comment) => -1;
        public static int unzClose(IntPtr file) => -1;
    }
}
