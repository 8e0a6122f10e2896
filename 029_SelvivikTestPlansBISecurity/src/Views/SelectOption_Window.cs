using System.Windows;

namespace Selvivik.TestPlans.SelectiveDataCompare.View
{
    /// <summary>
    /// The dialog window that shows a data table of the security plan; owned by the main window
    /// when there is one, so it stays in front of it and opens on its screen.
    /// </summary>
    public class SelectOption_Window : Window
    {
        public SelectOption_Window()
        {
            ShowInTaskbar = false;
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsLoaded)
            {
                Owner = Application.Current.MainWindow;
            }
        }
    }
}
