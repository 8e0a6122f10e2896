using System;
using System.Collections;

namespace Selvivik.Common.Logging
{
    /// <summary>
    /// The program's log: one line per call in the day's file of the log folder (LogWriter).
    /// </summary>
    public static partial class Logger4Net
    {
        /// <summary>Lines below this level are not written.</summary>
        public static LogLevel Threshold { get; set; } = LogLevel.Trace;

        public static bool IsEnabled(LogLevel level)
        {
            return level >= Threshold;
        }

        public static void Write(LogLevel level, string message)
        {
            if (IsEnabled(level))
                LogWriter.Write(level.ToString().ToUpperInvariant().PadRight(7) + message);
        }

        /// <summary>A line naming the type that writes it.</summary>
        public static void Write(Type source, LogLevel level, string message)
        {
            Write(level, (source != null ? source.Name + ": " : string.Empty) + message);
        }

        public static void WriteLine(LogLevel level, string message)
        {
            Write(level, message);
        }

        public static void WriteException(Exception ex)
        {
            if (ex != null)
                Write(LogLevel.Error, Logger.FormatException(ex));
        }

        public static void WriteException(LogLevel level, Exception ex)
        {
            if (ex != null)
                Write(level, Logger.FormatException(ex));
        }

        public static void WriteError(Exception ex)
        {
            WriteException(ex);
        }

        public static void WriteDebug(string message)
        {
            Write(LogLevel.Debug, message);
        }

        public static void WriteDebug(string message, LogLevel level)
        {
            Write(level, message);
        }

        public static void WriteDebugInfo(LogLevel level, string message)
        {
            Write(level, message);
        }

        public static void WriteInfoMessage(string message)
        {
            Write(LogLevel.Info, message);
        }

        /// <summary>
        /// Writes the message and, when given, the exception; the flag and the table carry what
        /// a screen shows and are not logged.
        /// </summary>
        public static void WriteMessage(LogLevel level, string message, Exception ex, bool isDialogSuppressed, Hashtable details)
        {
            Write(level, message);
            WriteException(ex);
        }
    }
}
