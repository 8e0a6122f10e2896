/*
 * Hosts a BI browser view in a dialog owned by the application's main window. A caller runs
 * BindViewModel with a BIModel, which builds a BIBrowserViewModel, starts its navigation and makes
 * it the DataContext. The view model later raises RequestClose to end the dialog through
 * CloseWindow. When the window closes, the view model's cookies are captured, and Dispose releases
 * the view model's ContentControl once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for BIBrowser.xaml
    /// </summary>
    public partial class BIBrowser : Window,IDisposable
    {
        public BIBrowserViewModel ViewModel;

        bool disposed;
       


        public BIBrowser()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.Closing += new System.ComponentModel.CancelEventHandler(BIBrowser_Closing);
        }

        private void BIBrowser_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The type test alone already rules out null, so cookies are only captured once
            // BindViewModel has set the DataContext.
            if(DataContext!=null && DataContext is BIBrowserViewModel)
            {
                BIBrowserViewModel viewModel = (BIBrowserViewModel)DataContext;
                viewModel.CaptureCookies();
            }
        }

        public void BindViewModel(BIModel model)
        {
            
            ViewModel = new BIBrowserViewModel();
            ViewModel.BIModel = model;
            ViewModel.Navigate();
            ViewModel.RequestClose += new EventHandler(CloseWindow);
            DataContext = ViewModel;

        }

        public void CloseWindow(Object source, EventArgs args)
        {
            // Only a bool sender closes the window, and it becomes the DialogResult. Setting
            // DialogResult throws when the window was not opened with ShowDialog; the empty catch
            // absorbs that so Dispose and Close still run.
            if (source is bool)
            {
                try
                {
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
