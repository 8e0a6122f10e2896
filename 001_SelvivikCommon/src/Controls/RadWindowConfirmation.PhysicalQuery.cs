using System.Windows;

namespace Selvivik.Common.Controls
{
    public partial class RadWindowConfirmation
    {
        /// <summary>
        /// Shows the message in a box owned by the main window and returns the button pressed.
        /// </summary>
        public static MessageBoxResult Show(string message, MessageBoxButton buttons, MessageBoxImage icon)
        {
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                return MessageBox.Show(Application.Current.MainWindow, message, string.Empty, buttons, icon);
            }
            return MessageBox.Show(message, string.Empty, buttons, icon);
        }
    }
}
