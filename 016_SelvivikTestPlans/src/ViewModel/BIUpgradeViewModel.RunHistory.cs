using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data.Helper;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The report runs of the chosen past run that the results filter lets through.
        /// </summary>
        public UpgradeRunModelCollection History_collection
        {
            get
            {
                if (_history_collection == null)
                    _history_collection = new UpgradeRunModelCollection();
                return _history_collection;
            }
            set
            {
                _history_collection = value;
                OnPropertyChanged(() => History_collection);
            }
        }

        /// <summary>Shows the first connection's (pre-upgrade) result of the report run given.</summary>
        public Selvivik.Common.Command.DelegateCommand<object> ViewResultsFileCommandPre
        {
            get { return _viewResultsFileCommandPre ?? (_viewResultsFileCommandPre = new Selvivik.Common.Command.DelegateCommand<object>(p => ViewResults(p as UpgradeRunModel, true))); }
        }

        /// <summary>Shows the second connection's (post-upgrade) result of the report run given.</summary>
        public Selvivik.Common.Command.DelegateCommand<object> ViewResultsFileCommandPro
        {
            get { return _viewResultsFileCommandPro ?? (_viewResultsFileCommandPro = new Selvivik.Common.Command.DelegateCommand<object>(p => ViewResults(p as UpgradeRunModel, false))); }
        }

        /// <summary>
        /// Shows one side's result of a past report run: the rows of a DATA result in the results
        /// window, the file of another format (written when the run was read) in its program; an
        /// alert when that side has none.
        /// </summary>
        private void ViewResults(UpgradeRunModel run, bool pre)
        {
            if (run == null)
                return;
            try
            {
                RunModel result = pre ? run.PreRunModel : run.PostRunModel;
                if (result != null && result.Data != null && result.Data.Length > 0)
                {
                    if (string.Equals(run.Model.SelectedFormat, "DATA", StringComparison.OrdinalIgnoreCase))
                    {
                        int rows;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rows);
                        ViewResultsPopUp popup = new ViewResultsPopUp { Title = pre ? "Pre-Upgrade Data" : "Post-Upgrade Data" };
                        popup.dgDifferences.ItemsSource = ByteDataHelper.ReadToDataTable(result.Data, rows, true, false, ".csv").DefaultView;
                        popup.ShowDialog();
                        return;
                    }
                    if (string.IsNullOrEmpty(result.FileName))
                        run.SetFileNames();
                    if (File.Exists(result.FileName))
                    {
                        Process.Start(result.FileName);
                        return;
                    }
                }
                RadWindow.Alert(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265"));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Reads the report runs of one past run from the repository of the first connection into
        /// the run's Collection.
        /// </summary>
        private async Task LoadRunHistoryUpgrade(UpgradeRunHistoryModel runHistory)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            Is_BusyModel.IsStillLoadingData = true;
            try
            {
                await Task.Run(() => DBHelper.LoadRunTestCases(BIConnectionOne, runHistory));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.IsStillLoadingData = false;
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Shows the chosen run's report runs of one status ("All" shows every one; the name is
        /// compared ignoring case). Nothing is shown without a filter or a chosen run.
        /// </summary>
        private async Task ResultsSelectionAction(object param)
        {
            try
            {
                if (param == null || SelectedRunHistory == null || SelectedRunHistory.Collection == null)
                {
                    History_collection = new UpgradeRunModelCollection();
                    return;
                }
                string filter = param.ToString();
                History_collection = filter.ToUpper() == "ALL"
                    ? new UpgradeRunModelCollection(SelectedRunHistory.Collection)
                    : new UpgradeRunModelCollection(SelectedRunHistory.Collection.Where(r => r.Status.ToString().ToUpper() == filter.ToUpper()));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            await Task.CompletedTask;
        }
    }
}
