/*
 * Window that gathers log lines and shows them through a binding to LogText. The window is its own
 * DataContext and raises PropertyChanged whenever LogText is set. Log appends each message on the
 * dispatcher, and the text box scrolls to the end after every change.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for logwindow.xaml
    /// </summary>
    public partial class logwindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        public string LogText
        {
            get
            {
                return _logText;
            }
            set
            {
                _logText = value;
                OnPropertyChanged("LogText");
            }
        }
        private string _logText = string.Empty;
        public logwindow()
        {
            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // this window from the start.
            this.DataContext = this;            
            InitializeComponent();
            // Owned by the main window.
            Owner = Application.Current.MainWindow;
                        
        }
        #region Form Events
        private void WindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
        public void Log(string Message)
        {
            // Marshals through ApplicationDispatcher so callers on other threads can log; each
            // call copies the whole text, appends the message and a newline, and raises one change
            // notification.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                StringBuilder slog = new StringBuilder(LogText);
                slog.AppendLine(Message);
                LogText = slog.ToString();
            });
        }
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the newest line in view as text arrives.
            logtxtbox.ScrollToEnd();
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
    }
}
