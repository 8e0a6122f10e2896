/*
 * Handles the save action for selected pages: when not running as the server, a thread-pool task
 * logs the action and turns on the busy indicator and busy cursor. Once that task ends or throws,
 * both are turned off again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {

        /// <summary>
        /// Because this is async void, callers cannot await it or see its exceptions, so the
        /// try/catch here is the only place they are handled.
        /// </summary>
        private async void SavePages(object obj)
        {
            try
            {
                // On the server nothing runs inside the try, so only the reset in the finally
                // block takes effect.
                if (!GlobalSharedData.Instance.IsServer)
                    await Task.Run(() =>
                    {
                        Logger4Net.Write(LogLevel.Debug, "Save selected pages on save action.");
                        Is_BusyModel.SetBusyIndicator(true, "Saving pages on save action.. Please wait...");
                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = true });
                    });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // This runs on every path, after a failure too, so the busy state set inside the
                // task is cleared once the task finishes.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
            }
        }
    }
}
