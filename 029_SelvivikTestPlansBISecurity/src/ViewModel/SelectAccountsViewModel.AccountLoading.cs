/*
 * Loads, benchmarks and initializes the account-selection view model for a BI security test plan.
 * InitilizeViewModel subscribes to plan events, reads the plan, BI user and settings from the
 * current step's parameters, loads saved test cases for an existing plan, and builds the benchmark
 * save timer. LoadTestPlanAccountsInBackground checks the BI session through the service context
 * for the selected BI software, marks the given models as waiting, then gathers items on a worker
 * thread. GenerateSaveExecute benchmarks the selected accounts and then saves them, running the
 * timer during the benchmark. The busy indicator and the busy-cursor event are set together so
 * both show the same state for the plan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Security;
using EStatus = Selvivik.CommonControls.Model.Security.EStatus;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.BISecurity.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class SelectAccountsViewModel : SchedulerViewModelBase, IViewModel
    {
        public async Task LoadTestPlanAccountsInBackground(List<SecurityModel> Models)
        {
            ConfigurationHelper.SetCultureSettings();
            Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            var bSessionExists = true;
            List<BIModel> biModelList = GetDistinctBIUsers(Models);
            // Any software type not listed here leaves bSessionExists true, so loading goes ahead
            // without a session check.
            switch (BIModel.BI_Type.softwareType)
            {
                case BISoftware.OBIEE:
                    bSessionExists = await BIServiceContext.Instance.CheckBISession(biModelList);
                    break;
                case BISoftware.BUSINESS_OBJECTS:
                    bSessionExists = await SAPBOServiceContext.Instance.CheckBISession(biModelList);
                    break;
                case BISoftware.COGNOS:
                    bSessionExists = await CognosServiceContext.Instance.CheckBISession(biModelList);
                    break;
                case BISoftware.TABLEAU:
                    bSessionExists = await TableauServiceContext.Instance.CheckBISession(biModelList, false);
                    break;
                case BISoftware.BI_PUBLISHER:
                    bSessionExists = await Selvivik.Data.BIPublisherServiceContext.Instance.CheckBISession(biModelList);
                    break;
                case BISoftware.MICROSTRATEGY:
                    bSessionExists = await Selvivik.Data.MicroStrategyServiceContext.Instance.CheckBISession(biModelList);
                    break;
            }
            // When the session check reports false, the method returns before any model is
            // changed.
            if (!bSessionExists)
                return;

            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                // Only OBIEE builds per-user cookies, after its session is confirmed, using the
                // configured Settings.TimeOut.
                await Selvivik.Entities.Cookie_Container.CreateUsersCookie(biModelList, Settings.TimeOut, false);
            }
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });

            var Count = 0;
            // Each model passed in is marked selected and dirty, and its benchmark result reads
            // "Waiting ..." until new results arrive.
            Models.ForEach(f => { f.Access = EStatus.SELECTED; f.IsDirty = true; f.BenchmarkResult = "Waiting ..."; f.BenchmarkResult = "Waiting ..."; });

            var selectedModels = Accounts_Model_Collection.Where(b => b.IsSelected).ToList();

            // The account types come from the selected entries of Accounts_Model_Collection, not
            // from Models.
            var DISTINCT_ACCOUNT_TYPES_IN_SELECTED_ACCOUNTS = selectedModels.Select(r => r.Account_type.Account_Type).Distinct().ToList();

            var AllITEMcollection = new OBIEEAccountsCollection();
            foreach (OBIEEAccountType a_type in DISTINCT_ACCOUNT_TYPES_IN_SELECTED_ACCOUNTS)
            {
                // For each type, the models passed in with that type are added to a collection
                // created fresh inside the loop, on a worker thread.
                OBIEEAccountsCollection ITEMcollection = new OBIEEAccountsCollection();
                await Task.Run(() =>
                {
                    Models.Where(x => x.Account_type.Account_Type == a_type)
                          .ToList()
                          .ForEach(b => { ITEMcollection.Add(b.Account_type); });

                });
            }

            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            // Awaiting the worker keeps the returned Task incomplete until GetItemsfromAccounts
            // finishes.
            await Task.Run(() => { GetItemsfromAccounts(); });
        }

        #region Methods

        /// <summary>
        /// Saved test cases are reloaded only when the event's plan Id matches this view model's
        /// plan; because the handler is async void, exceptions, including a failed TestPlan cast,
        /// are caught and logged here instead of reaching the raiser.
        /// </summary>
        public async void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            try
            {
                if (((TestPlan) e.Plan).Id == Test_Plan.Id)
                    await Task.Run(() => LoadSavedTestCases());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Triggers Plan Execution and BM Timer
        /// </summary>
        async public void GenerateSaveExecute()
        {
            // The selection is copied before the run, so later changes to IsSelected do not affect
            // this run.
            var selectedModels = Accounts_Model_Collection
                .Where(b => b.IsSelected)
                .ToList();

            try
            {
                IsStopEnable = true;

                // A new token source replaces the previous one even when the selection turns out
                // to be empty.
                Task_Canceller = new CancellationTokenSource();

                if (selectedModels.Count == 0)
                {
                    // The message is shown only when not running as server, and is dispatched to
                    // the UI thread.
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                            MessageBox.Show("No RequestsI selected"));
                    }

                    return;
                }

                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });

                bm_timer?.Start();

                try
                {
                    await BenchmarkSelectedModels(selectedModels.ToList(), false);

                    // The timer stops as soon as benchmarking completes, before the save starts.
                    bm_timer?.Stop();
                    Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });

                    await Task.Run(() => SaveTestCases(selectedModels.ToList()));
                }
                catch (OperationCanceledException ex)
                {
                    (Accounts_Model_Collection.ToList()).ForEach(f => { f.IsDirty = true;  });
                    // On cancellation, every account in the collection, not only the selected
                    // ones, is flagged dirty, and the save step is skipped.
                    Logger4Net.Write(LogLevel.Warn, $"{Test_Plan.Name} Test Plan Execution Aborted");
                    Logger4Net.WriteException(ex);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    // The outer finally below repeats this reset and also raises the busy-cursor
                    // event with IsBusy false and refreshes the collection binding.
                    IsStopEnable = false;
                    bm_timer?.Stop();
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                IsStopEnable = false;
                // Raises a property change for Accounts_Model_Collection so bound views pick up
                // the updated results.
                OnPropertyChanged(() => Accounts_Model_Collection);
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });

                bm_timer?.Stop();

            }
        }

        #endregion

        #region Abstract Members

        override async protected void InitilizeViewModel()
        {
            try
            {
                // The handlers are added each time this method runs.
                EventsHandler.OnDescriptionSave += EventsHandler_OnDescriptionSave;
                EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;
                EventsHandler.OnRemoveTestCase += EventsHandler_OnRemoveTestCase;
                EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;

                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });

                // Without step parameters nothing is loaded, but the handlers stay subscribed and
                // the finally block still clears the busy state.
                if (CurrentStep != null && CurrentStep.Parameters != null)
                {
                   Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as Selvivik.Entities.TestPlan;
                    // If the stored plan is missing or not a TestPlan, this line throws, and the
                    // outer catch logs the error.
                    Test_Plan.Settings = CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings)?.ToString();
                    BIModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;
                    try
                    {
                        // A stored settings string is loaded into Settings; otherwise the current
                        // Settings object is stored in the parameters.
                        if (CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings) != null)
                        {
                            Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                        }
                        else
                        {
                            CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    Task_Canceller = new CancellationTokenSource();

                    BIModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;
                    // Saved test cases are loaded only for a plan that already has an Id and an
                    // empty collection, and the new collection is then stored in the step
                    // parameters under Accounts_Collection.
                    if (Test_Plan.Id > 0 && Accounts_Model_Collection.Count <= 0)
                    {
                        Accounts_Model_Collection = new SecurityModelCollection();
                        LoadSavedTestCases();
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.Accounts_Collection, Accounts_Model_Collection);
                    }
                   
                    int BMDataSaveTimer = 0;
                    // The setting is in seconds; a missing or non-numeric value leaves
                    // BMDataSaveTimer at 0.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["BenchmarkDataSaveTimer"], out BMDataSaveTimer);
                    bm_timer = new System.Timers.Timer();
                    if (BMDataSaveTimer > 0)
                    {
                        // For example, a value of "30" gives an interval of 30000 ms; at 0 or
                        // below no Elapsed handler is attached, so starting the timer triggers no
                        // save.
                        bm_timer.Interval = BMDataSaveTimer * 1000;
                        bm_timer.Elapsed += OnBMTimer_Elapsed;
                    }
                 }
                
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        #endregion
    }
}
