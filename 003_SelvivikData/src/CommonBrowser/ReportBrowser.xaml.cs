/*
 * Hosts a report browser window owned by the application's main window and bound to a
 * ReportBrowserViewModel. The view model's RequestClose event routes to CloseWindow, which sets
 * the dialog result, disposes the view model's content and closes the window.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Common.Helper;

namespace Selvivik.Data.CommonBrowser
{
    /// <summary>
    /// Interaction logic for ReportBrowser.xaml
    /// </summary>
    public partial class ReportBrowser : Window
    {
        public ReportBrowserViewModel ViewModel;

        public ReportBrowser()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;

        }
        private bool disposed;

        public void BindViewModel(BIModel model, object param)
        {

            ViewModel = new ReportBrowserViewModel();
            // A null param throws here, before the event is wired.
            ViewModel.Url = param.ToString();
            ViewModel.BIModel = model;
            ViewModel.RequestClose += CloseWindow;
            this.DataContext = ViewModel;
        }

        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                this.DragMove();
        }

        public void CloseWindow(object source, EventArgs args)
        {
            // Only a bool source closes the window; any other source is ignored.
            if (source is bool)
            {
                // Setting DialogResult throws when the window was not opened with ShowDialog. The
                // empty catch lets disposal and Close still run.
                try { DialogResult = (bool)source; } catch { }
                Dispose();
                this.Close();
            }

        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls do nothing.
            if (disposed)
                return;
            if (disposing)
            {
                //For getting rid of managed resources
                if (ViewModel != null)
                    ViewModel.ContentControl.Dispose();
            }

            disposed = true;
        }
    }
}
