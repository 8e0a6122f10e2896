/*
 * Hosts a report browser view model in a window owned by the application's main window.
 * BindViewModel creates the view model, records the test plan id and subscribes to the view
 * model's RequestClose event. With no parameter and Tableau software, it fetches a root token for
 * the URL; with a DataCompareModel parameter, it fills the comparison collection and collapses the
 * controls. When the view model asks to close with a Boolean result, the window sets DialogResult,
 * disposes the view model's content control and closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Selvivik.CommonControls.Model.DataCompare;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    public partial class ReportsBrowser : Window
    {
        public ReportsBrowserViewModel ViewModel;

        private bool disposed;
        public ReportsBrowser()
        {
            this.InitializeComponent();
            Owner = System.Windows.Application.Current.MainWindow;

        }
        /// <summary>
        /// Call this before the window is shown. DataContext is assigned last, so the bindings only
        /// see the view model once it is fully set up.
        /// </summary>
        public void BindViewModel(BIModel model, object param, int tp)    //tp = Test Plan id
        {
            ViewModel = new ReportsBrowserViewModel();
            ViewModel.Test_Plan_Id = tp;
            if (param == null)
            {
                if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // The token is only fetched when no parameter is passed and the BI software is
                    // Tableau. For any other software the token stays unset.
                    ViewModel.urlToken = Entities.Cookie_Container.GetRootToken(model);
                }
            }
            else if (param != null)
            {
                if (param is DataCompareModel)
                {
                    // HideControls works only because ViewModel was created above. Any non-null
                    // parameter that is not a DataCompareModel leaves the controls visible.
                    HideControls(param);
                }
            }
            ViewModel.BIModel = model;
            ViewModel.RequestClose += CloseWindow;

            this.DataContext = ViewModel;
        }

        public void HideControls(object model)
        {
            if (ViewModel != null)
            {
                if (model is DataCompareModel)
                {
                    ViewModel.Collection = new DataCompareModelCollection((DataCompareModel)model);

                }
                ViewModel.ControlsVisibility = Visibility.Collapsed;

            }
        }
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
        public void CloseWindow(Object source, EventArgs args)
        {
            // Only a Boolean source closes the window. Any other object passed with RequestClose
            // is ignored.
            if (source is Boolean)
            {
                try
                {
                    // WPF throws if DialogResult is set on a window not opened with ShowDialog.
                    // Swallowing that exception lets dispose and close still run.
                    DialogResult = (Boolean)source;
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
            // The disposed flag makes repeated Dispose calls do nothing.
            if (disposed)
                return;
            if (disposing)
            {
                if (ViewModel != null)
                    ViewModel.ContentControl.Dispose();
            }
            disposed = true;
        }


    }
}
