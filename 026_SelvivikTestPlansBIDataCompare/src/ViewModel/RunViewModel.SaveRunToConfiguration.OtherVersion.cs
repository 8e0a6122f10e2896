/*
 * Closes a finished run and saves the test plan. It turns on the busy indicator, raises a
 * busy-cursor event and copies Settings into the plan. A worker task then stamps EndTime on the
 * run record, through a FileConfiguration when that is the configured store and otherwise through
 * a CommonDataService. Next the timer is stopped, and a second worker task writes the plan's
 * settings and planned schedule, for file configurations only. A failure is logged and, off the
 * server, shown in an alert, and the finally block always clears the busy state.
 */
using Selvivik.CommonControls;
using Selvivik.CommonControls.Dashboard.Run;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Configuration.Base;
using Selvivik.Common.Converters;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// The two Task.Run blocks are awaited in turn, so the run record for currentRunId is
        /// updated before the timer stops and before the plan is written.
        /// </summary>
        private async Task SaveRunToConfigurationAsync(int currentRunId)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                TestPlan plan = Test_Plan;

                var busyArgs = new CommonEventArgs { Data = Test_Plan, IsBusy = true };
                EventsHandler.RaiseOnBusyCursorChanged(plan, busyArgs);

                // Settings is written into the plan on the calling thread, before either
                // background block reads Test_Plan.
                Test_Plan.Settings = Settings.ToString();

                await Task.Run(() =>
                {
                    TestPlan testPlan = Test_Plan;
                    // If dashboardInterface or its configurationInterface is null, the run record
                    // is not touched and nothing is logged.
                    IConfiguration configuration = dashboardInterface?.configurationInterface;

                    if(configuration != null)
                    {
                        if(configuration is FileConfiguration fileConfig)
                        {
                            // On the file branch, a run that cannot be found is skipped without a
                            // log entry, unlike the database branch.
                            TestRun testRun = fileConfig.LoadTestRunById(currentRunId);
                            if (testRun != null)
                            {
                                testRun.EndTime = DateTime.Now;
                                fileConfig.Save(testRun);
                            }
                        }
                        else
                        {
                            // The service gets a cloned connection configuration and is disposed
                            // by the using block once the update has been made.
                            using (CommonDataService dataService = new CommonDataService(ConfigurationHelper.CloneConnectionConfiguration()))
                            {
                                // The filter is built as text from the id: currentRunId 42 gives
                                // Id='42', and only the first matching record is used.
                                TestRun testRun = dataService.GetEntityBy<TestRun>(String.Format("Id='{0}'", currentRunId)).FirstOrDefault();

                                if (testRun != null)
                                {
                                    testRun.EndTime = DateTime.Now;
                                    dataService.SetBusyIndicator(true);
                                    dataService.Update(testRun);
                                }
                                else
                                    Logger4Net.WriteMessage(LogLevel.Error, string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV025")), null, true, new Hashtable() { { "exv", null }, { "isDialogSuppressed", true } });
                            }

                        }
                    }
                });

                Logger4Net.Write(LogLevel.Info, String.Format("{0} updated. runId:{1}", Test_Plan.Name, currentRunId));

                // If anything above throws, control jumps to the catch block, so the timer is
                // stopped only after the run update has finished.
                timer.Stop();

                await Task.Run(() =>
                {
                    // This block reads configurationBase, not configurationInterface, and writes
                    // the plan only when it is a FileConfiguration and the plan can be loaded by
                    // its Id.
                    ConfigurationBase configBase = dashboardInterface.configurationBase;
                    ConfigurationCollection collection = new SaveUtils();
                    collection.Add(Test_Plan, TestCaseOrder);
                    String testPlanId = Test_Plan.Id;
                    if (configBase is FileConfiguration cFile)
                    {
                        TestPlan loadedTestPlan = cFile.LoadTestPlanById(testPlanId);
                        if (loadedTestPlan != null)
                        {
                            loadedTestPlan.Settings = Settings.ToString();
                            // SavePlannedSchedule returns the modified date, which goes on the
                            // in-memory plan; the loaded copy, carrying the new Settings, is what
                            // Update writes.
                            Test_Plan.ModifiedDate = cFile.SavePlannedSchedule(Test_Plan);
                            cFile.Update(loadedTestPlan);
                        }
                    }
                });

                Logger4Net.Write(LogLevel.Info, String.Format("[dashboard] Final Save {0} runId : {1}", Test_Plan.Name, currentRunId));
            }
            catch (Exception ex)
            {
                // On a server instance no dialog is shown, and the error is only logged.
                if (!GlobalSharedData.Instance.IsServer)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                }
                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Both busy signals raised at the start are cleared here, on success or failure.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }
    }
}
