using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using EStatus = Selvivik.CommonControls.Model.Upgrade.EStatus;
using PageParameters = Selvivik.CommonControls.Views.PageParameters;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Async void, so callers cannot await it; completion is signalled only through
        /// AddReportsFinished, and every exception is caught and logged here.
        /// </summary>
        public async void AddReports(BIModel model)
        {
            try
            {
                UpgradeCompareModelCollection collection;
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                ConfigurationHelper.SetCultureSettings();
                collection = await System.Threading.Tasks.Task.Run(() => AddReportsToCollection(model));
                if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                {
                    // Benchmarking runs only for Tableau connections and must finish before Verify
                    // so verification sees the benchmark results.
                    if (BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        await BenchmarkModels(collection.ToList());
                    }
                    await Verify(collection.ToList(), false);
                    int count = 0;
                    // Only Fail and Error count toward the summary; other statuses are treated as
                    // passed.
                    count = collection.ToList().Where(r => r.Status == EStatus.Fail || r.Status == EStatus.Error).Count();
                    await System.Threading.Tasks.Task.Run(() => ShowVerifySummary(count));
                }
                // In server mode there is no user to review the list, so reports are saved
                // directly instead of being shown.
                if (GlobalSharedData.Instance.IsServer)
                {
                    SaveReportsCollection(collection.ToList());
                }
                else
                {
                    await System.Threading.Tasks.Task.Run(() => ShowReportsAsync(collection));
                }
                // Set even when auto verify ran, since loaded reports are not yet part of the
                // saved plan.
                TestPlan.Has_UnsavedData = true;
            }
            catch (OperationCanceledException ex)
            {
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Dispatched to the UI thread because the await continuations may not run there.
                ApplicationDispatcher.Instance.Dispatch(AddReportsFinished);
            }
        }

        /// <summary>
        /// Awaitable variant that only loads; no benchmark, verify or save happens here.
        /// </summary>
        public async System.Threading.Tasks.Task<UpgradeCompareModelCollection> LoadReports(BIModel model)
        {
            // Starts empty so a failed or cancelled load returns an empty collection, never null.
            UpgradeCompareModelCollection collection = new UpgradeCompareModelCollection();
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                ConfigurationHelper.SetCultureSettings();
                collection = await System.Threading.Tasks.Task.Run(() => AddReportsToCollection(model));
                TestPlan.Has_UnsavedData = true;
            }
            catch (OperationCanceledException ex)
            {
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs before the return, so LoadReportsFinished fires even when the collection is
                // empty.
                ApplicationDispatcher.Instance.Dispatch(LoadReportsFinished);
            }
            return collection;
        }

    }
}
