/*
 * Run history user control whose DataContext is a RunHistoryViewModel created by
 * InitializeViewSource; SetCurrentStep passes the progress step into it. The theme of both charts
 * is reset as soon as the XAML is loaded. Each time the run details grid loads data, all its
 * columns become visible again. Unless the test plan's BI software is OBIEE, the columns headed
 * "Run Type" and "Metrics" are then hidden.
 */
using Selvivik.Entities;
using Selvivik.TestPlans.BIPerformance.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.BIPerformance.Views
{
    /// <summary>
    /// Interaction logic for RunHistory.xaml
    /// </summary>
    public partial class RunHistory : UserControl, IView
    {
        public RunHistory()
        {
            InitializeComponent();
            chart.ResetTheme();
            charte.ResetTheme();
        }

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
            RunHistoryViewModel vm = new RunHistoryViewModel();
            this.DataSource = vm;
        }


        /// <summary>
        /// The cast expects DataSource to be the RunHistoryViewModel set by InitializeViewSource.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (this.DataSource != null)
            {
                RunHistoryViewModel vm = (RunHistoryViewModel)this.DataSource;
                vm.CurrentStep = currentStep;
            }
        }        

        /// <summary>
        /// Runs on every data load and rebuilds column visibility from scratch. If the plan's
        /// software later becomes OBIEE, the two hidden columns show again.
        /// </summary>
        private void grid_RunDetails_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {
            // Expects DataContext to be null or a RunHistoryViewModel.
            RunHistoryViewModel vm = (RunHistoryViewModel)this.DataContext;
            if (vm != null)
            {
                RadGridView grid = (RadGridView)sender;
                foreach (GridViewDataColumn column in grid.Columns)
                {
                    column.IsVisible = true;
                }
            }
            // Once a view model exists, its Test_Plan, that plan's BIModel and the BI_Type must
            // all be set.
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
                                    // Headers are trimmed before they are compared, so " Metrics "
                                    // also matches. A column whose header throws here is left as
                                    // it is because of the empty catch.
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
    }
}
