/*
 * A window owned by the application's main window that hosts a ReportsBrowserViewModel. A caller
 * picks a BindViewModel overload. Each overload creates the view model, sets its BIModel, calls
 * Navigate, subscribes CloseWindow to RequestClose and makes the view model the DataContext. Given
 * null, the second overload first sets a root token. Given an UpgradeCompareModel or
 * UpgradeRunModel, it wraps the model in a collection and collapses the view model's controls. A
 * bool raised through RequestClose sets DialogResult, disposes the content control and closes the
 * window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using Selvivik.CommonControls.Model.Upgrade;

namespace Selvivik.TestPlans.Views
{
    public partial class ReportsBrowser : Window
    {
        public ReportsBrowserViewModel ViewModel;
        private bool disposed;

        public ReportsBrowser()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        public void BindViewModel(BIModel model)
        {
            ViewModel = new ReportsBrowserViewModel();
            ViewModel.BIModel = model;           
            ViewModel.Navigate();
            ViewModel.RequestClose += CloseWindow;
            DataContext = ViewModel;
        }
        public void BindViewModel(BIModel model, object param)
        {
            ViewModel = new ReportsBrowserViewModel();
            if(param == null)
            {
                // The token is set before Navigate runs below, so navigation can use it. Other
                // parameter types that are neither null nor upgrade models change nothing.
                ViewModel.urlToken = Cookie_Container.GetRootToken(model);
            }
            else if(param != null)
            {
                if(param is UpgradeCompareModel || param is UpgradeRunModel)
                {
                    // HideControls acts only when ViewModel exists. Here it always does, because
                    // the view model was created just above.
                    HideControls(param);
                }
            }            
            ViewModel.BIModel = model;
            ViewModel.Navigate();
            ViewModel.RequestClose += CloseWindow;
            DataContext = ViewModel;
        }
        public void HideControls(object model)
        {
            if(ViewModel !=  null)
            {
                if(model is UpgradeCompareModel)
                {
                    ViewModel.UpgradeCompareModelCollection = new UpgradeCompareModelCollection((UpgradeCompareModel)model);
                    
                }
                else if(model is UpgradeRunModel)
                {
                    var uprunmodel = (UpgradeRunModel)model;
                    // For a run model, the collection wraps the compare model held in its Model
                    // property.
                    ViewModel.UpgradeCompareModelCollection = new UpgradeCompareModelCollection(uprunmodel.Model);
                }
                ViewModel.ControlsVisibility = Visibility.Collapsed;
            }
        }
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// Close the window and pass context to be used by caller
        /// </summary>
        /// <param name="source">Context to be used by caller</param>
        /// <param name="args"></param>
        public void CloseWindow(object source, EventArgs args)
        {
            // A source that is not a bool is ignored and the window stays open. In WPF, setting
            // DialogResult is only valid for a window shown with ShowDialog.
            if (source is bool)
            {
                DialogResult = (bool)source;
                Dispose();
                Close();
            }
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes later calls return early, so the content control is disposed
            // at most once.
            if (disposed) return;
            if (disposing && ViewModel != null)
            {
                ViewModel.ContentControl.Dispose();
            }
            disposed = true;
        }
        #endregion
    }
}
