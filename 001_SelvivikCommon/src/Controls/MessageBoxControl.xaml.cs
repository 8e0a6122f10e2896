/*
 * A message dialog window that shows the given text, can be dragged by holding the left mouse
 * button anywhere on it, and closes with a true dialog result when its button is clicked. The
 * owner is either the application's main window or a window the caller passes in.
 */
using System.Windows;
using System.Windows.Input;

namespace Selvivik.Common.Controls
{
    /// <summary>
    /// Interaction logic for MessageBoxControl.xaml
    /// </summary>
    public partial class MessageBoxControl : Window
    {
        public MessageBoxControl()
        {
            InitializeComponent();
            // Owning the dialog ties it to the main window so it stays above it and is minimized
            // with it.
            this.Owner = Application.Current.MainWindow;
            MouseDown += new MouseButtonEventHandler(OnMouseDown);
        }

        public MessageBoxControl(string message)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;

            txtMessage.Text = message;
            MouseDown += new MouseButtonEventHandler(OnMouseDown);
        }

        /// <summary>
        /// Use this overload when the dialog should belong to a window other than the application's
        /// main window.
        /// </summary>
        public MessageBoxControl(Window window, string message)
        {
            InitializeComponent();// this is called firstly
            MouseDown += new MouseButtonEventHandler(OnMouseDown);
            this.Owner = window;
            txtMessage.Text = message;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove works only while the left button is held down, which is why the event
                // is filtered to the left button first.
                DragMove();
            }
        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            // A caller that opened the dialog with ShowDialog receives true as the result.
            this.DialogResult = true;
            this.Close();
        }
    }
}
