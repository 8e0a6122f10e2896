/*
 * Compresses and decompresses files and streams with Deflate and GZip, empties directories, and
 * extracts zip archives with SharpZipLib. Each file pair opens the source, creates or overwrites
 * the destination, and copies through a compression stream in one pass. The stream overloads of
 * Decompress feed GZip data through Pump, a fixed-buffer copy loop. Zip extraction checks each
 * target path with IsInsideDirectory and skips entries whose resolved path falls outside the
 * chosen directory.
 */
using System;
using System.IO;
using System.IO.Compression;
using Selvivik.Common.Logging;

namespace Selvivik.Common.Helper
{
    public class FileHelper
    {
        public static void Deflate(string sourceFileName, string destinationFileName)
        {
            using (var ifs = new FileStream(sourceFileName, FileMode.Open))
            {
                using (var ofs = File.Create(destinationFileName))
                {
                    // The compression stream must be disposed before the file stream so that its
                    // final block is written while the file is still open.
                    using (var ds = new DeflateStream(ofs, CompressionMode.Compress))
                        ifs.CopyTo(ds);
                }
            }
        }

        public static void EmptyDirectory(string folderName)
        {
            // Errors propagate by default.
            EmptyDirectory(folderName, false);
        }

        /// <summary>
        /// Deletes the files first, then every subdirectory recursively, and leaves folderName
        /// itself in place. With ignoreErrors true, a failure on one item is skipped and the rest
        /// are still tried. With false, the first failure is rethrown and stops the work.
        /// </summary>
        public static void EmptyDirectory(string folderName, bool ignoreErrors)
        {
            try
            {
                foreach (var file in Directory.EnumerateFiles(folderName))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        if (!ignoreErrors)
                            throw;
                    }
                }

                foreach (var subDir in Directory.EnumerateDirectories(folderName))
                {
                    try
                    {
                        Directory.Delete(subDir, true);
                    }
                    catch (Exception ex)
                    {
                        if (!ignoreErrors)
                            throw;
                    }
                }
            }
            catch (Exception ex)
            {
                if (!ignoreErrors)
                    throw;
            }
        }

        public static void Gzip(string sourceFileName, string destinationFileName)
        {
            using (var ifs = new FileStream(sourceFileName, FileMode.Open))
            {
                using (var ofs = File.Create(destinationFileName))
                {
                    using (var ds = new GZipStream(ofs, CompressionMode.Compress))
                        ifs.CopyTo(ds);
                }
            }
        }

        public static void UnDeflate(string sourceFileName, string destinationFileName)
        {
            using (var ifs = new FileStream(sourceFileName, FileMode.Open))
            {
                using (var ofs = File.Create(destinationFileName))
                {
                    using (var ds = new DeflateStream(ifs, CompressionMode.Decompress))
                        ds.CopyTo(ofs);
                }
            }
        }

        public static void UnGzip(string sourceFileName, string destinationFileName)
        {
            using (var ifs = new FileStream(sourceFileName, FileMode.Open))
            {
                using (var ofs = File.Create(destinationFileName))
                {
                    using (var ds = new GZipStream(ifs, CompressionMode.Decompress))
                        ds.CopyTo(ofs);
                }
            }
        }

        public static MemoryStream Decompress(Stream source)
        {
            MemoryStream dest = new MemoryStream();
            // GZipStream disposes the source stream along with itself, so the caller cannot use
            // the source after this call.
            using (var ds = new GZipStream(source, CompressionMode.Decompress))
                Pump(ds, dest);

            // Rewinds so the caller reads the decompressed bytes from the start.
            dest.Position = 0;
            return dest;
        }

        public static void Decompress(Stream source, Stream destination)
        {
            // The source is closed on return, while destination stays open and positioned after
            // the written data.
            using (var ds = new GZipStream(source, CompressionMode.Decompress))
                Pump(ds, destination);
        }

        private static void Pump(Stream input, Stream output)
        {
            var bytes = new byte[4096];
            int n;
            // Read returns 0 only at end of stream; a short read writes only its n bytes.
            while ((n = input.Read(bytes, 0, bytes.Length)) != 0)
            {
                output.Write(bytes, 0, n);
            }
        }

        // function to unzip zip and store at the given directory
        public static async System.Threading.Tasks.Task<string> UnzipfileToDirectory(string zipFilePath, string unzipDirectory)
        {
            // Marked async but runs synchronously to completion. Returns the file-name part of the
            // last entry read. That part is empty when the entry is a directory or when the
            // archive cannot be opened. Every error is logged instead of thrown.
            string _fileName = "";
            try
            {
                ICSharpCode.SharpZipLib.Zip.ZipInputStream zipInputStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(zipFilePath));
                ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;


                FileStream fileStreamInOut = null;
                while ((theEntry = zipInputStream.GetNextEntry()) != null)
                {
                    string directoryName = "new";
                    try
                    {
                        // Entry names can contain folders; docs/a.txt gives docs, which is created
                        // under unzipDirectory when it is missing.
                        directoryName = Path.GetDirectoryName(theEntry.Name);
                        // Create a path that is relative to the unzip directory itself.
                        if (IsInsideDirectory(unzipDirectory, unzipDirectory + "\\" + directoryName) && !Directory.Exists(unzipDirectory + "\\" + directoryName))
                        {
                            Directory.CreateDirectory(unzipDirectory + "\\" + directoryName);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    _fileName = Path.GetFileName(theEntry.Name);
                    // create file

                    try
                    {
                        string filePath = unzipDirectory + "\\" + directoryName + "\\" + _fileName;
                        // Directory entries have an empty file name and are skipped. A name such
                        // as ..\x.txt resolves outside unzipDirectory and is skipped too.
                        if (_fileName != string.Empty && IsInsideDirectory(unzipDirectory, filePath))
                        {
                            fileStreamInOut = File.Create(filePath);

                            int size = 2048 * 10;
                            byte[] data = new byte[2048 * 10];

                            while (true)
                            {
                                // Read returns only the current entry's data and 0 at its end, so
                                // each loop copies exactly one entry.
                                size = zipInputStream.Read(data, 0, data.Length);

                                if (size > 0)
                                {
                                    fileStreamInOut.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            fileStreamInOut.Close();
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                if (fileStreamInOut != null)
                {
                    fileStreamInOut.Close();
                }
                zipInputStream.Close();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return _fileName;
        }

        /// <summary>
        /// Compares fully resolved paths, so .. segments are accounted for. With base C:\out,
        /// C:\out\docs passes and C:\x.txt fails. C:\out itself passes the second test, because
        /// adding a backslash makes it equal to the base.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            string basePath = Path.GetFullPath(baseDirectory + "\\");
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)
                || string.Equals(fullPath + "\\", basePath, StringComparison.OrdinalIgnoreCase);
        }

    }
}
