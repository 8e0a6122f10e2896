/*
 * Run step user control backed by a RunViewModel, which InitializeViewSource creates and sets as
 * its DataContext. SetCurrentStep passes the progress step into that view model. Each data load of
 * the run details grid first shows every column and then hides "Run Type" and "Metrics" unless the
 * test plan uses OBIEE. The data form handler keeps only the Name, EmailAddress and
 * Notification_Type fields, with readable labels.
 */
using Selvivik.Entities;
using Selvivik.TestPlans.BIPerformance.ViewModel;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.BIPerformance.Views
{
    /// <summary>
    /// Interaction logic for RunView.xaml
    /// </summary>
    public partial class RunView : UserControl, IView
    {
        public RunView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads null unless DataContext holds an IViewModel.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            RunViewModel vm = new RunViewModel();
            this.DataSource = vm;
        }

        /// <summary>
        /// Relies on DataSource being the RunViewModel from InitializeViewSource; a different view
        /// model makes the cast throw.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (this.DataSource != null)
            {
                RunViewModel vm = (RunViewModel)this.DataSource;
                vm.CurrentStep = currentStep;
            }
        }

        /// <summary>
        /// All columns are made visible first, so hiding depends only on the current plan and not
        /// on what a previous load hid.
        /// </summary>
        private void grid_RunDetails_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {
            // A DataContext that is neither null nor a RunViewModel makes this cast throw.
            RunViewModel vm = (RunViewModel)this.DataContext;
            if (vm != null)
            {
                RadGridView grid = (RadGridView)sender;
                foreach (GridViewDataColumn column in grid.Columns)
                {
                    column.IsVisible = true;
                }
            }
            // Reading softwareType needs Test_Plan, BIModel and BI_Type to be non-null whenever
            // the view model is set.
            if (vm != null)
                if (vm.Test_Plan.BIModel.BI_Type.softwareType != Selvivik.Entities.BISoftware.OBIEE)
                {
                    RadGridView grd = (RadGridView)sender;
                    {
                        if (grd != null)
                        {
                            foreach (GridViewDataColumn column in grd.Columns)
                            {
                                try
                                {
                                    // The header text is trimmed and compared case-sensitively, so
                                    // "Run Type" matches but "run type" does not. A failure while
                                    // reading one header skips only that column.
                                    if (column.Header.ToString().Trim() == "Run Type" || column.Header.ToString().Trim() == "Metrics")
                                    {
                                        column.IsVisible = false;
                                    }
                                }
                                catch { }
                            }
                        }

                    }

                }
        }

        private void myRadDataForm_AutoGeneratingField(object sender, Telerik.Windows.Controls.Data.DataForm.AutoGeneratingFieldEventArgs e)
        {
            // The comparison uses the exact label text. For example, "EmailAddress" is shown as
            // "Email Address", and a field labelled "Id" is collapsed by the default branch.
            switch (e.DataField.Label.ToString())
            {
                case "Name":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Name", "Name");
                    break;
                case "EmailAddress":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("EmailAddress", "Email Address");
                    break;
                case "Notification_Type":
                    e.DataField.Label = ((string)e.DataField.Label).Replace("Notification_Type", "Notification Type");
                    break;
                default:
                    e.DataField.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }
    }
}
