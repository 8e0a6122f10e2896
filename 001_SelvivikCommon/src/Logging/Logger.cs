using System;

namespace Selvivik.Common.Logging
{
    /// <summary>
    /// The log folder the start sets, and the trace/error writes of the data layer.
    /// </summary>
    public class Logger
    {
        private static readonly Logger instance = new Logger();

        public static Logger Instance { get { return instance; } }

        /// <summary>Folder of the log files; empty until the start reads the settings.</summary>
        public static string LogPath { get; set; }

        public static void Write(LogLevel level, string message)
        {
            Logger4Net.Write(level, message);
        }

        public static void WriteTrace(string message)
        {
            Logger4Net.Write(LogLevel.Trace, message);
        }

        public static void WriteError(string message)
        {
            Logger4Net.Write(LogLevel.Error, message);
        }

        public static void WriteException(Exception ex)
        {
            Logger4Net.WriteException(ex);
        }

        public void ErrorLog(string message)
        {
            Logger4Net.Write(LogLevel.Error, message);
        }

        /// <summary>The exception with its inner exceptions and stack, one per paragraph.</summary>
        public static string FormatException(Exception ex)
        {
            return FormatException(ex, null);
        }

        public static string FormatException(Exception ex, string context)
        {
            var text = new System.Text.StringBuilder();
            if (!string.IsNullOrEmpty(context))
                text.AppendLine(context);
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                text.AppendLine(e.GetType().FullName + ": " + e.Message);
                if (e.StackTrace != null)
                    text.AppendLine(e.StackTrace);
            }
            return text.ToString().TrimEnd();
        }
    }
}
