/*
 * Re-runs a benchmark for one dashboard once the BI server session for that dashboard's BI type
 * has been checked, and stores a single dashboard record. The two async handlers follow the same
 * steps. They show the busy indicator, accept only a DashboardModel that has a BIModel, and call
 * CheckBISession on the service context that matches the software type. OBIEE users then get
 * cookies. After that, the prompt handler resets the prompt status fields and runs the benchmark
 * directly, while the selector handler sends its work to the thread pool. Both handlers clear the
 * busy indicator in finally, and any exception is shown in an alert and logged.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Common.Behaviors;
using System.Windows;
using Selvivik.TestPlans.Data;
using Selvivik.Common;
using Selvivik.Common.Logging;
using BusinessObjects.DSWS.Session;
using System.Windows.Threading;
using System.Web.UI.MobileControls;
using System.Threading.Tasks;
using System.Web;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel :  SchedulerViewModelBase, IDisposable
    {
        /// <summary>
        /// Does nothing but toggle the busy indicator when item is null or is not a DashboardModel.
        /// </summary>
        async private void StopBenchmarkCompareDashboard(Object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                if (item != null && item is DashboardModel)
                {
                    DashboardModel model = (DashboardModel)item;
                    if (model.BIModel != null)
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                        // Starts as true, so a software type with no branch below skips the
                        // session check and goes straight on to the benchmark.
                        bool connect = true;
                        if (model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            connect = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            connect = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            connect = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            connect = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                        {
                            connect = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            connect = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
                        }
                        // If the session check returns false, no model field is changed and no
                        // message is shown here; only the finally block runs.
                        if (connect)
                        {
                            // Only OBIEE needs per-user cookies, and they are created with
                            // Settings.TimeOut before any benchmark field changes.
                            if (model.BIModel != null && model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                await Cookie_Container.CreateUsersCookie(new List<BIModel>() { model.BIModel }, Settings.TimeOut);
                            }
                            Is_BusyModel.SetBusyIndicator(true, "Updating ...");
                            model.Prompt_benchmark_status = EStatus.Running;
                            model.final_status = EStatus.None;
                            model.Prompt_BenchmarkResult = "Waiting....";
                            // This message is overwritten with an empty string three lines below,
                            // before the run starts.
                            model.Prompt_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            model.Settings = Settings;
                            model.IsDirty = true;
                            model.Prompt_BenchmarkUpdate = string.Empty;
                            // Only_Dashboard is checked first, so it wins when both flags are set;
                            // with neither flag set the type is Default.
                            if (Settings.Only_Dashboard)
                            {
                                model.DashboardBenchmarkType = DashBoardRunTypes.OnlyDashboard;
                            }
                            else if (Settings.Only_Prompts)
                            {
                                model.DashboardBenchmarkType = DashBoardRunTypes.OnlyPrompts;
                            }
                            else
                            {
                                model.DashboardBenchmarkType = DashBoardRunTypes.Default;
                            }
                            // Called synchronously on the current thread, and
                            // ReloadBenchmarkFinalStatus reads the model only after this call
                            // returns.
                            model.DashboardPrompts_Benchmark();
                            ReloadBenchmarkFinalStatus(model);
                        }
                    }
                    else
                    {
                        // Reached when the item is a DashboardModel but has no BIModel; the alert
                        // asks for a BI user, and nothing is run.
                        RadWindow.Alert(new DialogParameters() { Content = "Please select BIUser..", Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, "User can not be empty.. PLease select user..");
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows ex.ToString(), so the alert includes the exception type and stack trace,
                // not just the message.
                RadWindow.Alert(new DialogParameters() { Content = ex.ToString(), Header = "Alert", Owner = Application.Current.MainWindow });
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Chooses insert or update from the model's Id. An Id of 0 saves a new record and marks
        /// IsSaved. A positive Id updates the record only when IsDirty is set. A negative Id, or a
        /// clean record that is already stored, is left untouched. Exceptions are logged and not
        /// rethrown, so callers cannot tell that the write failed.
        /// </summary>
        private void CreateSingleDashboard(DashboardModel model)
        {
            try
            {
                if (model.Id == 0)
                {
                    DBHelper.SaveDashboard(TestPlan, BIModel, model);
                    // Set only after SaveDashboard returns without throwing, so a failed insert
                    // leaves IsSaved unchanged.
                    model.IsSaved = true;
                    // The log write goes through ApplicationDispatcher instead of being written
                    // inline.
                    Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { Logger4Net.Write(LogLevel.Info, model.PageName + " saved."); });
                }
                else if (model.IsDirty && model.Id > 0)
                {
                    DBHelper.UpdateDashboard(TestPlan, BIModel, model);
                    Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { Logger4Net.Write(LogLevel.Info, model.PageName + " updated."); });
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Uses the same gating as the prompt handler: type check, BIModel check, session check per
        /// software type and OBIEE cookies. Afterwards it resets only the selector fields and does
        /// not set DashboardBenchmarkType, final_status or the prompt status.
        /// </summary>
        async private void StopBenchmarkSelectors(Object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                if (item != null && item is DashboardModel)
                {
                    DashboardModel model = (DashboardModel)item;
                    if (model.BIModel != null)
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                        bool connect = true;
                        if (model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            connect = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            connect = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            connect = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            connect = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                        {
                            connect = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
                        }
                        else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            connect = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
                        }
                        if (connect)
                        {
                            if (model.BIModel != null && model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                await Cookie_Container.CreateUsersCookie(new List<BIModel>() { model.BIModel }, Settings.TimeOut);
                            }
                            Is_BusyModel.SetBusyIndicator(true, "Updating ...");
                            model.Selectors_benchmarkResult = "Waiting....";
                            // Like the prompt handler, the message is replaced by an empty string
                            // before the run begins.
                            model.Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            model.IsDirty = true;
                            model.Settings = Settings;
                            model.Selectors_benchmarkUpdate = string.Empty;
                            // Cleared so the selector benchmark does not start from client state
                            // left by an earlier run.
                            model.ClientStateXML = string.Empty;
                            // Task.Run keeps the selector benchmark off the UI thread. Because it
                            // is awaited, the busy indicator stays on until it finishes, and its
                            // exceptions reach the catch below.
                            await System.Threading.Tasks.Task.Run(() => { CreateSelectorsBenchmark(model); });

                        }
                    }
                    else
                    {
                        RadWindow.Alert(new DialogParameters() { Content = "Please select BIUser..", Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, "User can not be empty.. PLease select user..");
                    }
                }
            }
            catch (Exception ex)
            {
                RadWindow.Alert(new DialogParameters() { Content = ex.ToString(), Header = "Alert", Owner = Application.Current.MainWindow });
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on every path, including the early exits for a wrong item type and a failed
                // session check, so the indicator never stays on.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

    }
}
