using System;
using System.Windows;
using System.Windows.Input;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using Selvivik.Lib;
using Selvivik.CommonControls.Model.PhysicalQuery;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for ReportsBrowser.xaml
    /// </summary>

    public partial class ReportsBrowser : System.Windows.Window
    {
        public ReportsBrowserViewModel ViewModel;
        bool disposed = false;
        public ReportsBrowser()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;

        }

        /// <summary>
        /// Navigates straight away; setting BIModel has already navigated once.
        /// </summary>
        public void BindViewModel(BIModel model)
        {
            ViewModel = new ReportsBrowserViewModel();
            ViewModel.BIModel = model;
            ViewModel.Navigate();
            ViewModel.RequestClose += CloseWindow;
            DataContext = ViewModel;
        }

        /// <summary>
        /// A null param takes a root token from the model; a PhysicalQueryModel or
        /// PhysicalQueryRunModel instead fills the grid with that query and hides the URL and
        /// capture controls. Any other param type changes nothing. Setting BIModel navigates the
        /// browser, after the plan id, token and query it reads are set.
        /// </summary>
        public void BindViewModel(BIModel model,object param,int tp)
        {
            ViewModel = new ReportsBrowserViewModel();
            ViewModel.Test_Plan_Id = tp;
            if (param == null)
            {
                ViewModel.urlToken = Cookie_Container.GetRootToken(model);
            }
            else
            {
                if (param != null)
                {
                    if(param is PhysicalQueryModel)
                    {
                        // Must run after ViewModel is created above, since HideControls does
                        // nothing while ViewModel is null.
                        HideControls(param);
                    }
                    else if(param is PhysicalQueryRunModel)
                    {
                        HideControls(param);
                    }
                }
            }
            
            
            ViewModel.BIModel = model;
            ViewModel.RequestClose += CloseWindow;
            DataContext = ViewModel;
        }

        public void HideControls(Object model)
        {
            if (ViewModel != null)
            {
                if (model is PhysicalQueryModel)
                {
                    ViewModel.PhyQueryModelCollection = new PhysicalQueryModelCollection((PhysicalQueryModel)model);
                }
                else if (model is PhysicalQueryRunModel)
                {
                    PhysicalQueryRunModel pqrm = (PhysicalQueryRunModel)model;
                    // A run shows the query captured before it ran, not the run itself.
                    ViewModel.PhyQueryModelCollection = new PhysicalQueryModelCollection(pqrm.PreRunModel);
                }

                ViewModel.ControlsVisibility = Visibility.Collapsed;
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        public void CloseWindow(object source, EventArgs args)
        {
            // Only a bool source closes the window; any other source is ignored.
            if (source is bool)
            {
                try
                {
                    // Setting DialogResult throws when the window was not shown as a dialog; the
                    // close still goes ahead.
                    DialogResult = (bool)source;
                } catch
                {

                }
                // Disposes before Close so the view model's content control is released even if
                // closing is cancelled.
                Dispose();
                Close();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            // Guards against a second dispose, for example when CloseWindow is raised twice.
            if (disposed)
                return;

            if (disposing)
            {
                if (ViewModel != null)
                {
                    // Clean up the managed resources 
                    ViewModel.ContentControl.Dispose();
                }
            }
            disposed = true;
        }

        
    }
}
