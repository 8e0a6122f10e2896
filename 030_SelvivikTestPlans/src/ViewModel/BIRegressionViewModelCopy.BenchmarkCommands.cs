/*
 * Runs dashboard benchmarks, either for a whole list of DashboardModel items or for a single item
 * passed in by a command. Each path first creates login cookies when the BI type's softwareType is
 * 0. It then copies the shared Settings onto the model, picks a benchmark type from the
 * Only_Dashboard and Only_Prompts flags, and calls model.Benchmark with the configured timeout
 * inside Task.Run. Is_BusyModel is switched on at the start of each command, and the single-item
 * handlers switch it off in a finally block.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Telerik.Windows.Controls;
using System.Threading.Tasks;
using System.Windows;

using Selvivik.Common.Logging;


namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModelCopy : SchedulerViewModelBase
    {
        /// <summary>
        /// BenchMarkDashboardUsingBenchmarkCommand_Execute
        /// </summary>
        /// <param name="Models"></param>
        public async Task BenchMarkDashboardUsingBenchmarkCommand_Execute(List<DashboardModel> Models)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Counts benchmarked models; it is read only by the loop exit check below.
                int Count = 0;
                // Resets every model's access status and result text before any work starts, so
                // all items show as waiting while cookies are prepared.
                Models.ForEach(f => { f.Access = EStatus.Unknown; f.BenchmarkResult = "Waiting ..."; });
                List<BIModel> BIUsers = GetDistinctBIUsers(Models);
                Is_BusyModel.SetBusyIndicator(true, string.Format("Verifying cookie details..."));
                Logger4Net.Write(LogLevel.Info, string.Format("Verifying cookie details..."));
                // Cookie creation is awaited before any benchmark starts; for any other
                // softwareType value this step is skipped.
                if (BIModel.BI_Type.softwareType == 0)
                {
                    await Cookie_Container.CreateUsersCookie(BIUsers, Settings.TimeOut);
                }
                TableauServiceContext ctlua = TableauServiceContext.Instance;
                // All models are benchmarked one after another on a single background task, not in
                // parallel, and the await returns once the last model finishes.
                await Task.Run(() =>
                {
                    Models.ForEach(model =>
                        {
                            while (true)
                            {
                                model.Settings = Settings;
                                // Only_Dashboard takes precedence over Only_Prompts: with both
                                // true the type is DashboardObject, and with neither set it falls
                                // back to All.
                                if (Settings.Only_Dashboard)
                                {
                                    model.DashboardBenchmarkType = DashBoardRunTypes.DashboardObject;

                                }
                                else if (Settings.Only_Prompts)
                                {
                                    model.DashboardBenchmarkType = DashBoardRunTypes.Prompts;
                                }
                                else
                                {
                                    model.DashboardBenchmarkType = DashBoardRunTypes.All;
                                }
                                model.Benchmark(Settings.TimeOut);

                                // Raised after each model rather than once at the end.
                                OnPropertyChanged(() => DashboardCollection);
                                Count = Count + 1;
                                // Count is at least 1 after the increment, so this check always
                                // breaks and each model goes through the loop body exactly once.
                                if (Count >= 0)
                                {
                                    break;
                                }
                            }
                        });
                });
            }
            catch (System.Exception e)
            {
                throw (e);
            }

        }
        /// <summary>
        /// BenchMarkCommand_Execute
        /// </summary>
        /// <param name="item"></param>
        public async void BenchMarkCommand_Execute(object item)
        {
            try

            {
                Is_BusyModel.SetBusyIndicator(true);
                DashboardModel model = item as DashboardModel;
                // Only this model's own BI user gets a cookie, wrapped in a one-item list to fit
                // the list-based call; a null BIModel skips this step.
                if (model.BIModel != null && model.BIModel.BI_Type.softwareType == 0)
                {
                    List<BIModel> bIModels = new List<BIModel>();
                    bIModels.Add(model.BIModel);
                    await Cookie_Container.CreateUsersCookie(bIModels, Settings.TimeOut);
                }
                ConfigurationHelper.SetCultureSettings();
                // The result text acts as a mode switch: "Create" runs a new benchmark, and any
                // other value writes out the stored benchmark data and opens it.
                if (model.BenchmarkResult == "Create")
                {
                    Is_BusyModel.ChangeMessage("Started benchmark for :" + model.Name);

                    Logger4Net.Write(LogLevel.Info, string.Format("Started benchmark for : {0}..", model.Name));
                    await Task.Run(() =>
                    {
                        // Called again inside the lambda, which runs on a thread-pool thread
                        // rather than the thread that made the earlier call.
                        ConfigurationHelper.SetCultureSettings();
                        model.Settings = Settings;
                        if (Settings.Only_Dashboard)
                        {
                            model.DashboardBenchmarkType = DashBoardRunTypes.DashboardObject;
                        }
                        else if (Settings.Only_Prompts)
                        {
                            model.DashboardBenchmarkType = DashBoardRunTypes.Prompts;
                        }
                        else
                        {
                            model.DashboardBenchmarkType = DashBoardRunTypes.All;
                        }
                        model.Benchmark(Settings.TimeOut);
                        OnPropertyChanged(() => DashboardCollection);
                    });
                }
                else
                {
                    Is_BusyModel.ChangeMessage("Loading benchmark data...");
                    Logger4Net.Write(LogLevel.Info, string.Format("Loading benchmark data for : {0}..", model.Name));
                    // Null or empty benchmark data leads to nothing beyond the busy message and
                    // the log entry.
                    if (model.BenchmarkData != null && model.BenchmarkData.Length > 0)
                    {
                        bool result = model.CreateBenchmarkFile();
                        if (result)
                        {
                            // Opens the file written to BenchmarkLocation in a separate process.
                            Process.Start(model.BenchmarkLocation);
                        }
                        else
                        {
                            // A false return from CreateBenchmarkFile is shown to the user in a
                            // dialog and also written to the log under the same message code.
                            Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033"), Header = "Alert", Owner = Application.Current.MainWindow });
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString());
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged here, and the user sees no dialog, unlike in
                // UpdateBenchMarkCommand_Execute.
                Logger4Net.WriteException(e);
            }
            finally
            {
                // Runs on every exit, including the non-Create branch and thrown exceptions, so
                // the indicator is cleared after this handler.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        /// <summary>
        /// UpdateBenchMarkCommand_Execute
        /// </summary>
        /// <param name="item"></param>
        public async void UpdateBenchMarkCommand_Execute(object item)
        {
            // Set before the try; the finally below clears it on every exit, including when item
            // is null or not a DashboardModel.
            Is_BusyModel.SetBusyIndicator(true, string.Format("Updating benchmark.."));
            try
            {
                if (item != null && item is DashboardModel)
                {
                    DashboardModel model = (DashboardModel)item;

                    if (model.BIModel != null)
                    {
                        // Same reset as the batch run, so this row shows as waiting during cookie
                        // creation and benchmarking.
                        model.Access = EStatus.Unknown;
                        model.BenchmarkResult = "Waiting ...";
                        if (model.BIModel != null && model.BIModel.BI_Type.softwareType == 0)
                        {
                            List<BIModel> bIModels = new List<BIModel>();
                            bIModels.Add(model.BIModel);
                            await Cookie_Container.CreateUsersCookie(bIModels, Settings.TimeOut);
                        }

                        model.Settings = Settings;
                        // Clears the previous update text before the new run.
                        model.BenchmarkUpdate = string.Empty;
                        if (Settings.Only_Dashboard)
                        {
                            model.DashboardBenchmarkType = DashBoardRunTypes.DashboardObject;

                        }
                        else if (Settings.Only_Prompts)
                        {
                            model.DashboardBenchmarkType = DashBoardRunTypes.Prompts;
                        }
                        else
                        {
                            model.DashboardBenchmarkType = DashBoardRunTypes.All;
                        }

                        // Only the Benchmark call runs in the background; the reset, cookie
                        // creation and model setup above finish first.
                        await Task.Run(() =>
                        {
                            model.Benchmark(Settings.TimeOut);
                        });


                    }
                    else
                    {
                        // Without a BI user no benchmark is attempted; the user is asked to pick
                        // one, and the case is logged as an error.
                        Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = "Please select BIUser..", Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, "User can not be empty.. PLease select user..");
                    }
                }
            }
            catch (Exception e)
            {
                // The full exception text, stack trace included, is shown to the user and also
                // logged.
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = e.ToString(), Header = "Alert", Owner = Application.Current.MainWindow });
                Logger4Net.WriteException(e);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        /// <summary>
        /// Dashboards the run.
        /// </summary>
        /// <param name="run_item">The run item.</param>
        public async void DashboardRunCommand_Execute(DashboardsRunModel run_item)
        {

                // Passes the run item to DashboardRun and awaits it; this async void handler adds
                // no error handling of its own, so an exception from DashboardRun is rethrown on
                // the caller's synchronization context.
                await DashboardRun(run_item);

        }
    }
}
