using Selvivik.TestPlans.Views;
using Selvivik.Common;
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;

using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;

using System.Threading;
using System.Threading.Tasks;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Benchmarks only the models selected when the call starts. Run/Stop buttons, the busy
        /// indicator and the timer are always restored in finally, including the early return when
        /// nothing is selected. Being async void, every exception must be caught here or it would
        /// reach the dispatcher.
        /// </summary>
        private async void BenchmarkSelectedModels()
        {
            var selectedModels = this.ReportModelCollection.Where(r => r.IsSelected).ToList();
            try
            {
                this.IsStopEnable = true;
                this.IsRunEnable = false;
                Task_Canceller = new CancellationTokenSource();
                // With no selection nothing is benchmarked; the alert is shown and logged only
                // outside server mode, and finally still re-enables Run.
                if (selectedModels.Count == 0)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Fatal, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString());
                    }

                    return;
                }

                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                DisplayLogPanel = true;
                this.bm_timer.Start();
                // Runs on the snapshot taken before the try, so models selected or deselected
                // while the benchmark runs do not change what is benchmarked or saved.
                await this.BenchmarkSelectedModels(selectedModels.ToList(), false);
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                Logger4Net.Write(LogLevel.Info, "Completed benchmark for all Reports");
      
                // The configured pause is applied twice, once per pass, and only when at least one
                // selected model has Is_Runtest_Requested set. A setting of 5 therefore blocks for
                // 10 seconds in total; a missing or non-numeric setting leaves waitTime at 0 and
                // skips the pause.
                for (int i = 0; i < 2; i++)
                {
                    List<ReportModel> selModels = selectedModels.ToList();
                    if (selModels.Where(x => x.Is_Runtest_Requested == true).Count() >= 1)
                    {
                        int waitTime = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["StressAfterRunWaitTime"], out waitTime);
                        // Thread.Sleep blocks the calling thread, which after the await above is
                        // normally the UI thread, so the window does not repaint during the wait
                        // and the "Saving ..." text stays as shown.
                        Thread.Sleep(waitTime * 1000);
                    }
                }
                // The timer is stopped here and again in finally so it also stops when the
                // benchmark throws or is cancelled.
                this.bm_timer.Stop();
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                Logger4Net.Write(LogLevel.Info, "Saving benchmarked Reports");
                // Server mode saves inline on the current thread; otherwise the save runs on the
                // thread pool so the UI stays responsive while the busy indicator is shown.
                if (GlobalSharedData.Instance.IsServer)
                    this.SaveReportsCollection(selectedModels.ToList());
                else
                    await Task.Run(() => SaveReportsCollection(selectedModels.ToList()));
                Logger4Net.Write(LogLevel.Info, "Saved benchmarked Reports");
            }
            catch (OperationCanceledException ex)
            {
                // Only models still INPROGRESS are marked ABORTED on cancellation; models that
                // already finished keep their state.
                selectedModels.Where(m => m.State == ExecutableState.INPROGRESS).ToList().ForEach(m => m.UpdateState(ExecutableState.ABORTED));
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", this.TestPlan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
            finally
            {
                this.IsStopEnable = false;
                this.IsRunEnable = true;
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                });
                Is_BusyModel.SetBusyIndicator(false);
                this.bm_timer.Stop();
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                });

            }
        }

    }

}
