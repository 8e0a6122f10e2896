/*
 * Shows the pages of a BI model in a dialog that belongs to the application's main window and can
 * be dragged. BindViewModel must run before the window is shown. It builds a PageBrowserViewModel.
 * With no parameter it takes a root URL token from Cookie_Container; with a performance model or
 * run it loads that model's pages and collapses the extra controls. It then subscribes to
 * RequestClose. CloseWindow turns a boolean close request into the dialog result, disposes the
 * view model's content control and closes the window.
 */
using System;
using System.Windows;
using Selvivik.Entities;
using Selvivik.TestPlans.BIPerformance.ViewModel;
using System.Windows.Input;
using Selvivik.CommonControls.Model.Performance;

namespace Selvivik.TestPlans.BIPerformance.Views
{
    /// <summary>
    /// Interaction logic for PageBrowser.xaml
    /// </summary>
    public partial class PageBrowser: Window
    {
        /// <summary>
        /// Set by BindViewModel and null until then.
        /// </summary>
        public PageBrowserViewModel ViewModel;
        /// <summary>
        /// Makes Dispose run its cleanup only once.
        /// </summary>
        private bool disposed;

        public PageBrowser()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // Lets the window be dragged by pressing the left button anywhere on it.
            this.MouseDown += OnMouseDown;

        }

        /// <summary>
        /// tp becomes the test plan id. A non-null param of any other type leaves the URL token and
        /// page collection unset and keeps the controls visible.
        /// </summary>
        public void BindViewModel(BIModel model, object param,int tp)
        {
            this.ViewModel = new PageBrowserViewModel();
            this.ViewModel.Test_Plan_Id = tp;
            if (param == null)
            {
                 this.ViewModel.urlToken= Cookie_Container.GetRootToken(model);
            }
            else if (param != null)
            {
                if (param is PerformanceModel || param is PerformanceRunModel)
                {
                    // HideControls works on ViewModel, so the view model has to be created before
                    // this call.
                    HideControls(param);
                }
            }
            this.ViewModel.BIModel = model;
            this.ViewModel.RequestClose += this.CloseWindow;

            DataContext = this.ViewModel;
        }

        /// <summary>
        /// Loads the pages of the given model and hides the controls that are not needed for it
        /// </summary>
        /// <param name="model">Here model is the performance model or the performance run model</param>
        public void HideControls(object model)
        {
            // Does nothing before BindViewModel. A run model is browsed through the performance
            // model it holds.
            if (this.ViewModel != null)
            {
                if (model is PerformanceModel)
                {
                    this.ViewModel.pageCollection = new PerformanceModelCollection((PerformanceModel)model);
                }
                else if (model is PerformanceRunModel)
                {
                    PerformanceRunModel run_Model = (PerformanceRunModel)model;
                    this.ViewModel.pageCollection = new PerformanceModelCollection(run_Model.Model);
                }
                this.ViewModel.ControlsVisibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Method to move the window using left click
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be held down, so other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// Controls the close of the page browser window
        /// </summary>
        public void CloseWindow(object source, EventArgs args)
        {
            // Only a boolean source closes the window. Setting DialogResult throws if the window
            // was not opened with ShowDialog, so that exception is swallowed and the window still
            // closes.
            if (source is bool)
            {
                try
                {
                    this.DialogResult = (bool)source;
                }
                catch { }

                this.Dispose();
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
            if (!disposed)
            {
                if (disposing)
                {
                    // A window that was never bound has no view model and skips this step.
                    if (this.ViewModel != null)
                        this.ViewModel.ContentControl.Dispose();
                }
                disposed = true;
            }
        }
    }
}
