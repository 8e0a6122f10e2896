using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.DataForm;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.Views
{
    public partial class BIRegressionView : UserControl
    {
        public BIRegressionView()
        {
            this.InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Copies whatever the log text box holds at click time to the clipboard.
            Clipboard.SetText(this.txtLogUi.Text);
        }

        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            string label;
            // The label is read as text. Only the three labels below keep their field visible; any
            // other label falls through to the collapse at the end.
            if ((label = e.DataField.Label.ToString()) != null)
            {
                switch (label)
                {
                    case "Name":
                        // The text stays "Name"; returning here is what keeps this field visible.
                        e.DataField.Label = ((string)e.DataField.Label).Replace("Name", "Name");
                        return;
                    case "EmailAddress":
                        // For example, "EmailAddress" becomes "Email Address".
                        e.DataField.Label = ((string)e.DataField.Label).Replace("EmailAddress", "Email Address");
                        return;
                    case "Notification_Type":
                        e.DataField.Label = ((string)e.DataField.Label).Replace("Notification_Type", "Notification Type");
                        return;
                    default:
                        // Leaves the switch so the field is collapsed below.
                        break;
                }
            }
            // Reached for every generated field except Name, EmailAddress and Notification_Type.
            e.DataField.Visibility = Visibility.Collapsed;
        }
    }
}

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for DashboardBrowser.xaml
    /// </summary>
    public partial class DashboardBrowser : Window
    {
        /// <summary>
        /// Property binding.
        /// </summary>
        public DashboardBrowserViewModel ViewModel;
        /// <summary>
        /// Set once Dispose(bool) runs, so the view model's content control is disposed at most
        /// once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// initialize DahboardBrowser.
        /// </summary>
        public DashboardBrowser()
        {
            this.InitializeComponent();
            // Owning the main window keeps this window above it.
            this.Owner = System.Windows.Application.Current.MainWindow;
            // A left mouse press on the window starts a drag through OnMouseDown.
            this.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.OnMouseDown);
        }

        /// <summary>
        /// Bind ViewModel.
        /// </summary>
        /// <param name="model">BIModel.</param>
        /// <param name="param">parameter.</param>
        public void BindViewModel(BIModel model, object param)
        {
            // Each call replaces the view model, so it must run before HideControls can do
            // anything.
            this.ViewModel = new DashboardBrowserViewModel();
            if (param == null)
            {
                // With no parameter, the view model gets a root token for the model and the
                // dashboard collection is left untouched.
                this.ViewModel.urlToken = Cookie_Container.GetRootToken(model);
            }
            else if (param != null)
            {
                // A parameter of any other type is ignored: no token is fetched and the controls
                // stay visible.
                if (param is DashboardModel || param is DashboardsRunModel)
                {
                    // ViewModel was assigned above, so the null check in HideControls passes.
                    this.HideControls(param);
                }
            }
            this.ViewModel.BIModel = model;
            // Lets the view model close this window by raising RequestClose with a bool sender.
            this.ViewModel.RequestClose += new EventHandler(this.CloseWindow);
            // Set last, after the token or collection and the BI model are in place.
            this.DataContext = this.ViewModel;
        }

        /// <summary>
        /// To hide controls.
        /// </summary>
        /// <param name="model">model.</param>
        public void HideControls(object model)
        {
            // Called before BindViewModel, this does nothing.
            if (this.ViewModel != null)
            {
                if (model is DashboardModel)
                {
                    this.ViewModel.DashboardCollection = new DashboardModelCollection((DashboardModel)model);
                }
                else if (model is DashboardsRunModel)
                {
                    var dashboardrun = (DashboardsRunModel)model;
                    // A run model supplies its dashboard through its Model property.
                    this.ViewModel.DashboardCollection = new DashboardModelCollection(dashboardrun.Model);
                }
                // Hidden for both dashboard and run models.
                this.ViewModel.ControlsVisibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Close Window.
        /// </summary>
        /// <param name="source">object.</param>
        /// <param name="args">EventArgs.</param>
        public void CloseWindow(object source, EventArgs args)
        {
            // Only a bool sender closes the window; any other sender is ignored.
            if (source is bool)
            {
                this.DialogResult = (bool?)source;
                // The content control is disposed before Close.
                this.Dispose();
                this.Close();
            }
        }

        /// <summary>
        /// Release all resources used by this <see cref="DashboardBrowser"/> class.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.ViewModel != null)
                {
                    // Only the disposing path releases the view model's content control.
                    this.ViewModel.ContentControl.Dispose();
                }
            }

            // Marked even when disposing is false, so later calls return at once.
            this.disposed = true;
        }
    }
}

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for ResultsView.xaml.
    /// </summary>
    public partial class ResultsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResultsView"/> class.
        /// </summary>
        public ResultsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Event for auto generating each field.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">AutoGeneratingFieldEventArgs.</param>
        private void myRadDataForm_AutoGeneratingField(object sender, AutoGeneratingFieldEventArgs e)
        {
            string label;
            // Uses the same label mapping as BIRegressionView: three fields kept, all others
            // collapsed.
            if ((label = e.DataField.Label.ToString()) != null)
            {
                switch (label)
                {
                    case "Name":
                        e.DataField.Label = ((string)e.DataField.Label).Replace("Name", "Name");
                        return;
                    case "EmailAddress":
                        e.DataField.Label = ((string)e.DataField.Label).Replace("EmailAddress", "Email Address");
                        return;
                    case "Notification_Type":
                        e.DataField.Label = ((string)e.DataField.Label).Replace("Notification_Type", "Notification Type");
                        return;
                    default:
                        break;
                }
            }
            e.DataField.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Details shows, under the run result chosen, its message and the buttons that open its
        /// result and its benchmark; unchecked, they are hidden again.
        /// </summary>
        private void radToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // Details then show only under the selected row.
            this.grid_Details.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
        }

        private void radToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.grid_Details.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;
        }

        private void grid_Details_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {
        }
    }
}

namespace Selvivik.TestPlans.Views
{
    public partial class RunHistoryView : UserControl
    {
        public RunHistoryView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The run chosen in the history has its test cases read.
        /// </summary>
        private void grid_Details_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Using as means a DataContext of another type is skipped quietly.
            var viewmodel = this.DataContext as BIRegressionViewModel;
            if (viewmodel != null)
            {
                // The selected item may be null when the selection is cleared.
                viewmodel.OnRunHistorySelectionChanged(((RadGridView)sender).SelectedItem);
            }
        }

        private void grid_Details_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {
            // A null DataContext gives null here and skips both steps below.
            var viewmodel = (BIRegressionViewModel)this.DataContext;
            if (viewmodel != null)
            {
                var grid = (RadGridView)sender;
                // Every column is made visible first, so columns hidden for an earlier OBIEE plan
                // come back for other software types.
                foreach (GridViewDataColumn item in grid.Columns)
                {
                    item.IsVisible = true;
                }
            }

            // Reads the BI type through the test plan's BI model.
            if (viewmodel != null && viewmodel.TestPlan.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                var grid = (RadGridView)sender;
                if (grid != null)
                {
                    foreach (GridViewDataColumn item in grid.Columns)
                    {
                        // A column whose Header is null throws on ToString here and is skipped, so
                        // it stays visible.
                        try
                        {
                            // Headers are compared after trimming, so " Prompts Result " also
                            // matches.
                            if (item.Header.ToString().Trim() == "Prompts Result" ||
                                item.Header.ToString().Trim() == "Prompts Benchmark" ||
                                item.Header.ToString().Trim() == "Prompt Differences")
                            {
                                item.IsVisible = false;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
    }
}
