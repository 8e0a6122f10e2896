using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.View
{
    /// <summary>
    /// Tells the user why an import or other step could not go on, in an alert over the main
    /// window, shown on the UI thread.
    /// </summary>
    public static class ExceptionWindow
    {
        public static void OpenMessageWindow(string message)
        {
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = message },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            });
        }
    }
}
