using System;

namespace Selvivik.Common.Logging
{
    public static partial class Logger4Net
    {
        /// <summary>
        /// An exception with a line saying what was being done when it was thrown.
        /// </summary>
        public static void WriteException(Exception ex, string message)
        {
            if (ex != null)
                Write(LogLevel.Error, message + Environment.NewLine + Logger.FormatException(ex));
        }
    }
}
