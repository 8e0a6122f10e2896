/*
 * Starts the test plan's execution, unless the view model is already busy. A request that arrives
 * while busy is refused: the message for code 0xBIV271 is shown in an alert owned by the main
 * window and also written to the log as an error, both on the UI thread. Otherwise the busy
 * indicator is set and the run is started on a thread-pool thread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Selvivik.Common;
using Selvivik.Lib;
using Selvivik.Entities;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Data;
using Selvivik.Common.Asynchronous;
using Selvivik.Common.Behaviors;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        #region Task
        /// <summary>
        /// Task Execute method.
        /// This is where task execution is started.
        /// </summary>
        async void Execute(object obj)
        {
            // Refuses the request instead of queuing it, so only one operation holds the busy
            // indicator at a time.
            if (Is_BusyModel.IsBusy)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV271").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV271").ToString());
                });
                return;
            }

            Is_BusyModel.SetBusyIndicator(true, "Loading ...");

            // ExecuteAsync is called inside Task.Run, so the UI thread is not blocked while the
            // run starts.
            await Task.Run(() => { TestPlan.Instance.ExecuteAsync(); });
        }
        #endregion
    }
}
