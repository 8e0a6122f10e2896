using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Selvivik.Common.Logging
{
    /// <summary>
    /// Appends lines to the day's log file in Logger.LogPath. Until the start sets that folder,
    /// lines go to the trace listeners instead.
    /// </summary>
    public static class LogWriter
    {
        private static readonly object sync = new object();

        /// <summary>Raised with each line written, for a view that shows the log as it grows.</summary>
        public static event Action<string> LineWritten;

        public static string CurrentFile
        {
            get
            {
                return string.IsNullOrEmpty(Logger.LogPath) ? null
                    : Path.Combine(Logger.LogPath, "Selvivik_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            }
        }

        /// <summary>Writes one line stamped with the time and thread.</summary>
        public static void Write(string message)
        {
            WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, message));
        }

        /// <summary>Writes the text as it is, as one line.</summary>
        public static void WriteLine(string text)
        {
            LineWritten?.Invoke(text);
            string file = CurrentFile;
            if (file == null)
            {
                Trace.WriteLine(text);
                return;
            }
            try
            {
                lock (sync)
                {
                    Directory.CreateDirectory(Logger.LogPath);
                    File.AppendAllText(file, text + Environment.NewLine);
                }
            }
            catch (IOException)
            {
                Trace.WriteLine(text);
            }
            catch (UnauthorizedAccessException)
            {
                Trace.WriteLine(text);
            }
        }
    }
}
