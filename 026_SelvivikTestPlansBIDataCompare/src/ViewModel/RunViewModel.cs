/*
 * Runs the execution step of a BI data compare test plan inside a step-based wizard. On load it
 * subscribes to shared events, creates the auto-save timer, reads the test plan and the BI and
 * database connections from the current step's parameters, and loads the saved test cases.
 * Navigation, close and description-save all persist the plan through SaveTestPlanData, and most
 * paths show a busy indicator that a finally block clears. Run items are processed with
 * Parallel.ForEach, limited by the ParallelReports setting and the shared Task_Canceller token.
 * DisposeViewModel removes the handlers that initialization added and stops the timer.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Lib;
using Microsoft.PowerBI.Api.Models;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Data;
using System.IO;
using Telerik.Windows.Controls;
using Selvivik.Common.Data;
using Microsoft.PowerBI.Api;
using System.Dynamic;
using System.Collections.Concurrent;
using Selvivik.TestPlans.BIDataCompare.Data;
using System.Windows.Threading;
using System.ComponentModel.Design;
using System.Windows.Controls;
using Path = System.IO.Path;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {

        private TestPlan _testPlan = new TestPlan();
        private BIModel _bIModel_One = new BIModel();
        private BIModel _bIModel_Two = new BIModel();
        private DBModel _dbModel = new DBModel();

        private bool _isRunEnable = true;
        private string alm_status = "";
        private string alm_message = "";
        private string alm_run_Id = "";
        private DBHelper_New dbhleper_new = new DBHelper_New();

        public RunViewModel()
        {
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, so every failure is caught and
        /// logged inside. Each call adds the three event handlers again, and DisposeViewModel
        /// removes them only once.
        /// </summary>
        public async void Member_Initialize()
        {
            try
            {
                EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
                EventsHandler.OnDescriptionSave += EventsHandler_OnDescriptionSave; ;
                EventsHandler.OnStopTestRun += EventsHandler_OnStopTestRun; ;
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                int autoSaveTimer = 0;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["RunDataSaveTimer"], out autoSaveTimer);
                // A missing or non-numeric "RunDataSaveTimer" leaves autoSaveTimer at 0, and
                // System.Timers.Timer rejects an interval of 0, so the interval and the save are
                // set only for a positive value.
                timer = new System.Timers.Timer();
                if (autoSaveTimer > 0)
                {
                    timer.Interval = autoSaveTimer * 1000;
                    timer.Elapsed += OnTimer_Elapsed;
                }
                // If the step or its parameters are null, nothing is loaded, but the finally block
                // still clears the busy indicator.
                if (CurrentStep != null && CurrentStep.Parameters != null)
                {
                    // The "as" casts give null on a type mismatch, and a null Test_Plan throws at
                    // the LoadSettings call below; that exception is caught and logged.
                    Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                    BIModel_One = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One) as BIModel;
                    BIModel_Two = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_Two) as BIModel;
                    DBModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedDBConnection) as DBModel;
                    // Settings are restored from the plan's serialized string, and Member_Navigate
                    // writes them back with Settings.ToString() before saving.
                    Settings.LoadSettings(Test_Plan.Settings.ToString());
                    // On a client the test cases load on a thread-pool task. On the server the
                    // same steps run inline on the calling thread.
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        await Task.Run(() =>
                        {
                            Member_LoadTestcase();
                        });
                    }
                    else
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");
                        DataCompareModel_Collection = new DataCompareModelCollection();
                        LoadSavedTestCases();
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel_Collection, this.DataCompareModel_Collection);
                    }
                    if (Test_Plan.Compare_Type == DataCompareTypes.ReportToETL)
                    {
                        var etl_result = CurrentStep.Parameters.GetParameterValue(ConstantNames.ETLWorkschemaCollection);
                        if (etl_result != null)
                        {
                            var etl_workschemas = (List<DBModel>)etl_result;
                        }
                    }
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        // Only a client raises the menu change, tagged "Run", for this plan.
                        EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Run", Data = Test_Plan });
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });

            }
        }

        public void OnViewModelLoaded()
        {
            Member_Initialize();
        }

        /// <summary>
        /// The task is not awaited, so this returns before the test cases have finished loading.
        /// </summary>
        public void RefreshModelLoaded()
        {
            Task.Run(() => Member_LoadTestcase());
        }

        /// <summary>
        /// The null check on timer covers a dispose that happens before Member_Initialize has
        /// created the timer.
        /// </summary>
        public void DisposeViewModel()
        {
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            EventsHandler.OnDescriptionSave -= EventsHandler_OnDescriptionSave;
            EventsHandler.OnStopTestRun -= EventsHandler_OnStopTestRun;
            timer?.Stop();
        }

        public async void Member_Run(string obj)
        {
            await RunAction(obj);
        }

        public async void Member_Navigate(object item)
        {
            // On a client, navigation is refused while a busy indicator is showing. The alert text
            // comes from the shared error message collection, and nothing is saved. On the server,
            // navigation goes ahead.
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                if (item != null)
                {
                    // The current settings are serialized into the plan before the plan is stored
                    // in the step parameters, so the stored plan and the later save carry them.
                    Test_Plan.Settings = (Settings.ToString());
                    this.CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                    // "Back" targets "ADD REPORTS" with IsBack true and resets the browser
                    // collection. "Next" targets "Run History" with IsBack false. Any other value
                    // keeps the current NavigateToName but still saves and publishes.
                    if (item.ToString().Equals("Back"))
                    {
                        this.CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, true);
                        this.CurrentStep.NavigateToName = "ADD REPORTS";
                        ReInitialize_BrowserCollection();
                    }
                    else if (item.ToString().Equals("Next"))
                    {
                        this.CurrentStep.NavigateToName = "Run History";
                        this.CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, false);
                    }
                }
                // The save finishes before the step is handed to the application event aggregator.
                await Task.Run(() => SaveTestPlanData());
                EventAggManager.Publish(this.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);

            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        public async void Member_Close()
        {
            try
            {
                // On the server, closing returns without saving.
                if (GlobalSharedData.Instance.IsServer)
                {
                    return;
                }
                Logger4Net.Write(LogLevel.Info, "Save test plan details on save action.");
                Is_BusyModel.SetBusyIndicator(true, "Saving test plan details on save action.. Please wait...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                await SaveTestPlanData();
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);

            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// There is no busy indicator here. The save notification goes out only after
        /// SaveTestPlanData completes, and a failure is logged both as an exception and as an error
        /// message.
        /// </summary>
        public async void Member_DescriptionSave(object tag)
        {
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                {
                    return;
                }
                await SaveTestPlanData();
                EventsHandler.RaiseOnNotifySave(this, new CommonEventArgs() { Tag = this.Notify, Plan = Test_Plan });
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                Logger4Net.Write(LogLevel.Error, e.Message.ToString());
            }
        }

        /// <summary>
        /// This runs on a worker thread when called from Member_Initialize or RefreshModelLoaded.
        /// The collection is replaced with a new empty one before LoadSavedTestCases fills it, and
        /// is then stored in the step parameters.
        /// </summary>
        private void Member_LoadTestcase()
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");
            DataCompareModel_Collection = new DataCompareModelCollection();
            LoadSavedTestCases();
            CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel_Collection, DataCompareModel_Collection);
        }

        private int Member_CreateTestPlan()
        {
            // The run record is built from the first BI model, the plan and a list snapshot of the
            // current run items, and the returned id is passed back.
            var id = Selvivik.TestPlans.BIDataCompare.Data.DBHelper.CreateTestPlanRun(this.BIModel_One, this.Test_Plan, DataCompareModelRun_Collection.ToList());
            return id;
        }

        private void RunProcessParallel()
        {
         
                var datacompare_run_collection = this.DataCompareModelRun_Collection;
                ParallelOptions options = new ParallelOptions();
                // A ParallelReports value of 0 is mapped to 1, because ParallelOptions rejects 0.
                // For example, a value of 4 lets up to four items run their loop bodies at once.
                options.MaxDegreeOfParallelism = this.Settings.ParallelReports == 0 ? 1 : this.Settings.ParallelReports;
                // Cancelling Task_Canceller stops new items from being scheduled, and
                // Parallel.ForEach then throws OperationCanceledException to this method's caller.
                options.CancellationToken = Task_Canceller.Token;
                Parallel.ForEach(datacompare_run_collection, options, (run_item, loopstate) =>
                {
                    // The returned value is discarded, so each loop body ends as soon as the call
                    // returns, and the parallel limit bounds only how many calls are started
                    // together.
                    _ = Member_RunBIProcessSingle(run_item);
                });
        }

        /// <summary>
        /// Only events for this plan's Id are handled. If a tag is present and Is_description is
        /// false, the trimmed tag text becomes the Disposition of the run item with the matching
        /// Id, is stored through UpdateTestCaseRun, and a change notification is raised.
        /// </summary>
        public async void EventsHandler_OnDescriptionSave(object sender, CommonEventArgs e)
        {
            try
            {
                if (((TestPlan)e.Plan).Id == Test_Plan.Id)
                {
                    int model_id = e.Id;
                    if (e.Tag != null && e.Is_description == false)
                    {
                        // If no run item has model_id, FirstOrDefault returns null and the
                        // assignment below throws; the exception is caught and logged. A Plan that
                        // is not a TestPlan fails the cast above in the same way.
                        var dataCompareRunModel = DataCompareModelRun_Collection.Where(r => r.Id == model_id).FirstOrDefault();
                        dataCompareRunModel.Disposition = e.Tag.ToString().Trim();
                        Selvivik.TestPlans.BIDataCompare.Data.DBHelper.UpdateTestCaseRun(dataCompareRunModel, Test_Plan);
                        OnPropertyChanged(() => DataCompareModelRun_Collection);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
