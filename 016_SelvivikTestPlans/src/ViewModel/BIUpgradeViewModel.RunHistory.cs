using System;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;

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

        /// <summary>Shows the first connection's (pre-upgrade) result of the report run given, as the run history screen does.</summary>
        public Selvivik.Common.Command.DelegateCommand<object> ViewResultsFileCommandPre
        {
            get { return _viewResultsFileCommandPre ?? (_viewResultsFileCommandPre = new Selvivik.CommonControls.ViewModel.RunHistoryViewModel().ViewResultsFileCommandPre); }
        }

        /// <summary>Shows the second connection's (post-upgrade) result of the report run given, as the run history screen does.</summary>
        public Selvivik.Common.Command.DelegateCommand<object> ViewResultsFileCommandPro
        {
            get { return _viewResultsFileCommandPro ?? (_viewResultsFileCommandPro = new Selvivik.CommonControls.ViewModel.RunHistoryViewModel().ViewResultsFileCommandPro); }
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
