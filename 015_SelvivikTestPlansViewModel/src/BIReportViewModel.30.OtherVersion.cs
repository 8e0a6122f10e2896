using System;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Report;

using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using System.Data.SQLite;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        public async void PopulateModelCollection()
        {
            // On a server instance a busy state does not block the reload; only client instances
            // get the alert and stop.
            if ((Is_BusyModel.IsBusy) && (!GlobalSharedData.Instance.IsServer))
            {
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    RadWindow.Alert(NewBenchmarkStudio.Properties.Resources.progressMsgBusy);
                });
                return;
            }
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                ReportModelCollection _collection = new ReportModelCollection();
                // Runs the fetch on a pool thread so the UI thread stays free. Only the first BI
                // model of the test plan is used; if that collection is empty the indexer throws,
                // and the catch below logs it.
                _collection = await Task.Run(() => AddReportsToCollection(TestPlan.BIModelCollection[0]).Result);
                // When the server returns fewer reports than are already listed, the current list
                // is kept and the user is asked to rerun setup instead.
                if (ReportModelCollection.Count > _collection.Count)
                {
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        RadWindow.Alert(NewBenchmarkStudio.Properties.Resources.rerun_to_setup);
                    });
                    return;
                }
                ReportModelCollection.Clear();
                ReportModelCollection = _collection;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
            }
            finally
            {
                // Runs on every exit, including the rerun-alert return, so the busy indicator is
                // always cleared.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }    
    }
}
