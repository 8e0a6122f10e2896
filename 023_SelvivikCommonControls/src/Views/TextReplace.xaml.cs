/*
 * Lets a dialog hosted in a Telerik RadWindow report OK or Close. Each button finds the enclosing
 * window, sets its DialogResult to true or false, sets its Owner to the application's main window
 * and closes it.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    public partial class TextReplace : UserControl
    {
        public TextReplace()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the window without setting DialogResult; the click handlers do not call it.
        /// </summary>
        private void Close()
        {
            RadWindow modalWindow = ParentOfTypeExtensions.ParentOfType<RadWindow>(this);
            if (modalWindow != null)
            {
                modalWindow.Owner = Application.Current.MainWindow;
                modalWindow.Close();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            RadWindow modalWindow = ParentOfTypeExtensions.ParentOfType<RadWindow>(this);
            if (modalWindow != null)
            {
                // DialogResult is set before Close, so the result is already stored when the
                // window closes.
                modalWindow.DialogResult = true;
                modalWindow.Owner = Application.Current.MainWindow;
                modalWindow.Close();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            RadWindow modalWindow = ParentOfTypeExtensions.ParentOfType<RadWindow>(this);
            if (modalWindow != null)
            {
                modalWindow.DialogResult = false;
                modalWindow.Owner = Application.Current.MainWindow;
                modalWindow.Close();
            }
        }
    }
}
