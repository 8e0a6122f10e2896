/*
 * Code-behind for a control that shows a test plan's run history in a Telerik grid whose columns
 * are built at runtime from the data. On Loaded it takes the DataContext as the stress-testing
 * view model, listens to its PropertyChanged and runs the refresh command. Unloaded stops
 * listening. When the selected run changes, the view passes it to the view model's change command.
 * When RunHistoryData becomes non-null, the grid is rebuilt with column groups, three fixed
 * columns, one column per run entry and a parameters column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model.Stress;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.Charting;
using Selvivik.CommonControls;
using Selvivik.Controls;

namespace Selvivik.TestPlans.Views
{
    public partial class RunHistoryView : UserControl
    {
        /// <summary>
        /// Kept so Unloaded unsubscribes from the same instance Loaded subscribed to.
        /// </summary>
        private Selvivik.TestPlans.ViewModel.BIStressTestingViewModel _viewModel;

        public RunHistoryView()
        {
            InitializeComponent();
            Loaded += RunHistoryView_Loaded;
            Unloaded += RunHistoryView_Unloaded;
        }

        /// <summary>
        /// Each time the screen shows, the plan's runs are read again (the latest one chosen), and
        /// the screen follows the chosen run and its results while it shows.
        /// </summary>
        private void RunHistoryView_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = DataContext as Selvivik.TestPlans.ViewModel.BIStressTestingViewModel;
            if (_viewModel == null)
                return;
            // Removing before adding keeps a single handler when Loaded fires again after an
            // unload or a re-parent.
            _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            _viewModel.RefreshRunHistoryCommand.Execute(null);
        }

        private void RunHistoryView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        /// <summary>
        /// A run chosen loads its charts and results; results loaded fill the results grid.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedRunHistory")
            {
                // The newly selected run goes to the view model's command, which loads its charts
                // and results.
                _viewModel.SelectedRunHistoryChangeCommand.Execute(_viewModel.SelectedRunHistory);
            }
            else if (e.PropertyName == "RunHistoryData" && _viewModel.RunHistoryData != null)
            {
                // The name "RunHistoryView" is set so the name check in the grid builder passes.
                BIStressTestingViewModel_OnDataChange(_viewModel, new CommonEventArgs { Data = _viewModel.RunHistoryData, Name = "RunHistoryView" });
            }
        }

        private void BIStressTestingViewModel_OnDataChange(object sender, CommonEventArgs e)
        {
            if (e.Data is StressRunResultCollection && e.Name == "RunHistoryView")
            {
                StressRunResultCollection stressRunResults = (StressRunResultCollection)e.Data;
                if (!stressRunResults.Any())
                {
                    // An empty collection only unbinds the rows; columns from the previous build
                    // stay in place.
                    gridViewRunHistory.ItemsSource = null;
                    return;
                }

                // Assuming that RunCollection has same number of run information for all stressRunResults
                int maxCount = stressRunResults.Max(x => x.RunCollection.Count);
                // This picks the first result whose RunCollection is longest; for counts 3, 5, 5
                // it takes the first 5-entry one, and its entries set every dynamic header and
                // index.
                RunInformationCollection runInformationCollection = stressRunResults.Where(c => c.RunCollection.Count == maxCount)
                .Select(s => s.RunCollection).FirstOrDefault();

                // Clear existing columns
                gridViewRunHistory.ColumnGroups.Clear();
                gridViewRunHistory.Columns.Clear();

                // Create Header Groups
                List<string> groupList = runInformationCollection.Select(g => g.GroupName).Distinct().ToList();
                foreach (String Group in groupList)
                {
                    // The group Name drops spaces, so "Page Load" becomes "PageLoad", matching the
                    // ColumnGroupName computed for each data column below.
                    gridViewRunHistory.ColumnGroups.Add(new GridViewColumnGroup { Name = Group.Replace(" ", ""), Header = Group });
                }

                gridViewRunHistory.Columns.Add(new GridViewDataColumn { Header = "Id", DataMemberBinding = new Binding("DashboardModel.Id") });
                // Headers here come from message codes looked up in the shared message collection,
                // not from literal text.
                gridViewRunHistory.Columns.Add(new GridViewDataColumn { Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV238").ToString(), DataMemberBinding = new Binding("DashboardModel.PagePath") });
                gridViewRunHistory.Columns.Add(new GridViewDataColumn { Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV239").ToString(), DataMemberBinding = new Binding("DashboardModel.PageName") });


                for (int i = 0; i < runInformationCollection.Count; i++)
                {
                    string groupName = runInformationCollection[i].GroupName.Replace(" ", "");
                    // Cells bind by position, so entry i of each row's RunCollection appears under
                    // the header taken from entry i of the chosen run.
                    gridViewRunHistory.Columns.Add(new GridViewDataColumn { Header = runInformationCollection[i].Key, ColumnGroupName = groupName, DataMemberBinding = new Binding(string.Format("RunCollection[{0}].Value", i)) });
                }
                gridViewRunHistory.Columns.Add(new GridViewDataColumn { Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV240").ToString(), DataMemberBinding = new Binding("DashboardModel.Parameters"), MinWidth = 150, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });

                // Rows are bound only after all columns exist, so the grid lays out against the
                // new column set.
                gridViewRunHistory.ItemsSource = stressRunResults;
            }

            // Null data with a "false" tag clears the rows whatever the event name is.
            if (e.Data == null && e.Tag.ToString() == "false")
            {
                gridViewRunHistory.ItemsSource = null;
            }

        }
    }
}
