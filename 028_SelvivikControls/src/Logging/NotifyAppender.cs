using System;
using System.ComponentModel;
using System.Text;

namespace Selvivik.Common.Logging
{
    /// <summary>
    /// Collects the log lines written while it lives into Notification, raising a change for each,
    /// so a bound view shows the log as it grows.
    /// </summary>
    public class NotifyAppender : INotifyPropertyChanged
    {
        private readonly StringBuilder lines = new StringBuilder();

        public event PropertyChangedEventHandler PropertyChanged;

        public NotifyAppender()
        {
            LogWriter.LineWritten += Append;
        }

        /// <summary>The lines written so far, one a line.</summary>
        public string Notification
        {
            get
            {
                lock (lines)
                    return lines.ToString();
            }
        }

        private void Append(string text)
        {
            lock (lines)
                lines.AppendLine(text);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Notification"));
        }
    }
}
