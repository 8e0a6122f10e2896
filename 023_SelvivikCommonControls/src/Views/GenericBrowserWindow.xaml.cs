/*
 * Shows a GenericBrowserViewModel in a window owned by the application's main window. After
 * constructing the window, a caller must call BindViewModel: it builds the view model and prepares
 * it from the optional parameter. It then subscribes CloseWindow to the view model's RequestClose
 * event and only then makes the view model the DataContext. Closing goes through CloseWindow,
 * which sets the dialog result, disposes the view model's content control through the Dispose pair
 * and closes the window.
 */
using System.Windows;
using System.Windows.Input;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Report;
using System.Collections.ObjectModel;
using System;
namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for GenericBrowserWindow.xaml
    /// </summary>
    public partial class GenericBrowserWindow : Window
    {
        /// <summary>
        /// Null until BindViewModel runs; HideControls and Dispose check for that.
        /// </summary>
        public GenericBrowserViewModel ViewModel;
        private bool disposed;

        public GenericBrowserWindow()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
        }

        public void BindViewModel(BIModel model, object param)
        {
            this.ViewModel = new GenericBrowserViewModel();
            // With no parameter, only a Tableau BI model gets a root token from Cookie_Container.
            // A report or report run parameter instead fills the view model's collection and
            // collapses its controls, and any other parameter leaves the view model unchanged.
            if (param == null)
            {
                if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    this.ViewModel.urlToken = Cookie_Container.GetRootToken(model);
                }
            }
            else
            {
                if (param != null)
                {
                    if (param is ReportModel || param is ReportRunModel)
                    {
                        HideControls(param);
                    }
                }
            }
            this.ViewModel.BIModel = model;
            this.ViewModel.RequestClose += this.CloseWindow;
            this.DataContext = this.ViewModel;
        }

        public void HideControls(object model)
        {
            if (this.ViewModel != null)
            {
                if(model is ReportModel)
                {
                    ReportModel rModel = (ReportModel)model;
                    this.ViewModel.Collection = new ReportModelCollection(rModel);
                } else if(model is ReportRunModel)
                {
                    ReportRunModel runModel = (ReportRunModel)model;
                    this.ViewModel.Collection = new ReportModelCollection(runModel.Model);
                }
                // Controls are collapsed even when the argument is neither report type, in which
                // case the collection is left as it was.
                this.ViewModel.ControlsVisibility = Visibility.Collapsed;
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)

        {
            if (e.ChangedButton == MouseButton.Left)

                this.DragMove();

        }

        public void CloseWindow(object source, EventArgs args)

        {

            // Only a boolean source closes the window; a request from any other source is ignored.
            if (source is bool)
            {
                try
                {
                    // WPF throws when DialogResult is set on a window not shown with ShowDialog;
                    // the empty catch lets the window still dispose and close in that case.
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
            // Makes repeated calls harmless, so the content control is disposed only once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                if (ViewModel != null)
                {
                    ViewModel.ContentControl.Dispose();
                }
            }
            this.disposed = true;
        }
    }
}
