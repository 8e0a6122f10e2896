using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {

        /// <summary>
        /// Fetches the target report of every test case in the list, one after the other, as the
        /// source report step fetches its target: an ETL target through the benchmark query, any
        /// other through the target BI connection. The run can be cancelled through Task_Canceller;
        /// each test case shows its own running flag meanwhile.
        /// </summary>
        private async void ExecuteTargetReportAction(List<DataCompareModel> reportModels)
        {
            if (reportModels == null || reportModels.Count == 0)
                return;
            ApplicationDispatcher.Instance.Dispatch(new Action(() =>
            {
                Is_BusyModel.SetBusyIndicator(true, "Running Query ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            }));
            var shown = DataCompare_Model;
            foreach (var item in reportModels)
            {
                if (Task_Canceller.IsCancellationRequested)
                    break;
                try
                {
                    item.RunningIndicator = BusyIndicator_Parallel = true;
                    DataCompare_Model = item;
                    if (item.Target_ModelType == BIModelType.ETL)
                    {
                        await ApplicationDispatcher.Instance.DispatchAsync(() => BenchmarkQuery());
                    }
                    else if (item.BICONN_ID_TWO != null)
                    {
                        await Task.Factory.StartNew(() => AddDataToControlReportTwo(item.BICONN_ID_TWO));
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    item.RunningIndicator = BusyIndicator_Parallel = false;
                }
            }
            if (shown != null)
                DataCompare_Model = shown;
        }
    }
}
