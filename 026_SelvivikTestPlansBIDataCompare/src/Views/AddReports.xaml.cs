/*
 * Code-behind for a WPF user control whose DataContext is a SelectPagesViewModel, created by
 * InitializeViewSource and read back through DataSource or a cast. Callers pass in the current
 * step and the chosen data source. The code-behind adds grid handlers: a header check box that
 * selects or clears every grid_TPS row, a double-click that opens a saved test case, and step
 * clicks that publish the open test case's step-change request. It also has a loading hook that
 * shows the "Bookmark Name" column only for Power BI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Entities;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Selvivik.CommonControls.Model.DataCompare;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.Views
{
    /// <summary>
    /// Interaction logic for AddReports.xaml
    /// </summary>
    public partial class AddReports : UserControl, IView
    {
        public AddReports()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        public IViewModel DataSource
        {
            // Yields null whenever DataContext is missing or doesn't implement IViewModel, so
            // callers see no view model rather than a wrong type.
            get
            {
                if (DataContext != null && DataContext is IViewModel)
                {
                    return (IViewModel)DataContext;
                }
                return null;
            }

            set
            {
                DataContext = value;
            }
        }

        /// <summary>
        /// Replaces whatever DataContext was set with a fresh SelectPagesViewModel; SetCurrentStep
        /// and the event handlers cast DataContext to this type, so this runs before them.
        /// </summary>
        public void InitializeViewSource()
        {
            SelectPagesViewModel selectPagesDs = new SelectPagesViewModel();
            DataSource = selectPagesDs;
        }

        /// <summary>
        /// Passes the step to the view model; nothing happens while no DataSource is set.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if(DataSource != null)
            {
                if(DataSource != null)
                {
                    SelectPagesViewModel selectPages = (SelectPagesViewModel)DataSource;
                    selectPages.CurrentStep = currentStep;
                   
                }
            }
        }

        /// <summary>
        /// Sets IsSelected on every row of grid_TPS to the box's current state: checked selects all
        /// rows, unchecked clears all. Each row is cast to DataCompareModel.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SelectPagesViewModel vm = (SelectPagesViewModel)this.DataContext;
            var grid = grid_TPS;
            IEnumerable<DataCompareModel> data = grid.Items.Cast<DataCompareModel>();
            if (vm != null)
            {
                if (((CheckBox)sender).IsChecked.Value)
                {
                    foreach (DataCompareModel item in data)
                    {
                        item.IsSelected = true;

                    }
                }
                else
                {
                    foreach (DataCompareModel item in data)
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// A saved test case's row, double-clicked, opens the test case on its first step.
        /// </summary>
        private void grid_TPS_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Rows with a TestCaseId of 0 or less are ignored, so a double-click on a test case
            // that has no id does nothing.
            if (DataContext is SelectPagesViewModel vm && grid_TPS.SelectedItem is DataCompareModel model && model.TestCaseId > 0)
                vm.OpenMapping(model.TestCaseId);
        }

        /// <summary>
        /// A step of the open test case, clicked in its step bar, is shown as the steps' own
        /// navigation shows it: by its name, through the step-change request.
        /// </summary>
        private void Step_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is SelectPagesViewModel vm && vm.CurrentStep_Mapping != null && ((FrameworkElement)sender).DataContext is ProgressBarItem step)
            {
                // Both values are set before publishing so that subscribers handling the request
                // read the clicked step's name and a cleared reopen flag.
                vm.CurrentStep_Mapping.Is_ReopenTc = false;
                vm.CurrentStep_Mapping.NavigateToName = step.Text;
                Selvivik.Common.Events.EventAggManager.Publish(vm.CurrentStep_Mapping, Selvivik.Common.Events.ApplicationEventAggregator.Instance.EventAggregator);
            }
        }

        /// <summary>
        /// Runs as the details grid loads, hiding or showing the bookmark column from the test
        /// plan's BI software type.
        /// </summary>
        private void grid_Details_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {
            SelectPagesViewModel vm = (SelectPagesViewModel)this.DataContext;
            if (vm != null)
            {
                RadGridView grid = (RadGridView)sender;
                foreach (GridViewDataColumn column in grid.Columns)
                {
                    // The header is compared after trimming, so " Bookmark Name " also matches; a
                    // renamed header leaves the column's visibility untouched.
                    if (column.Header.ToString().Trim() == "Bookmark Name")
                    {
                        if (vm.TestPlan_Details.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                        {
                            column.IsVisible = true;
                        }
                        else
                        {
                            column.IsVisible = false;
                        }
                    }
                }
            }
        }
    }
}
