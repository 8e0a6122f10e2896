/*
 * Shows a BI browser view in a window owned by the application's main window, with debug log
 * entries on construction and on binding. BindViewModel wraps a BIModel in a new
 * BIBrowserViewModel, starts navigation, subscribes CloseWindow to RequestClose and sets the
 * DataContext. Closing captures the view model's cookies, and Dispose releases its ContentControl
 * at most once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for BIBrowserServer.xaml
    /// </summary>
    public partial class BIBrowserServer : Window
    {
        public BIBrowserViewModel ViewModel;

        bool disposed;
        


        public BIBrowserServer()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.Closing += new System.ComponentModel.CancelEventHandler(BIBrowserServer_Closing);
            Logger4Net.Write(LogLevel.Debug, "Constructing BI Browser");
        }

        private void BIBrowserServer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(DataContext!=null && DataContext is BIBrowserViewModel)
            {
                BIBrowserViewModel viewModel = (BIBrowserViewModel)DataContext;
                viewModel.CaptureCookies();
            }
        }

        public void BindViewModel(BIModel model)
        {
            Logger4Net.Write(LogLevel.Debug, "Binding BI Browser");
            ViewModel = new BIBrowserViewModel();
            ViewModel.BIModel = model;
            ViewModel.Navigate();
            ViewModel.RequestClose += new EventHandler(CloseWindow);
            DataContext = ViewModel;
         
        }

        public void CloseWindow(Object source, EventArgs args)
        {
            // Any sender other than a bool is ignored, which leaves the window open.
            if (source is bool)
            {
                try
                {
                    // Assigning DialogResult throws if the window was not shown modally; the empty
                    // catch keeps that from stopping Dispose and Close.
                    DialogResult = (bool)source;
                }
                catch { }

                Dispose();
                Close();
            }
        }

        #region Dispose Functionality

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True for manual disposal</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls do nothing, such as a second call after CloseWindow
            // has already disposed the window.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.ViewModel != null)
                {
                    ViewModel.ContentControl.Dispose();
                }

            }
          
            disposed = true;
        }
        #endregion
    }
}
