/*
 * Handles the wizard-step actions for choosing accounts in a BI security test plan: back and next
 * navigation, saving the plan, loading accounts, benchmarking accounts and showing a table in a
 * dialog. The next action loads accounts off the UI thread and checks that accounts exist and some
 * are selected. It then stores them and the plan in the current step's parameters and publishes
 * the step on the application event aggregator. Saving writes the test cases first and then the
 * plan, choosing insert or update by whether the plan appears in the tree model. Long operations
 * raise the busy indicator and busy-cursor event, and their finally blocks clear both even after
 * errors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using Selvivik.Common.Logging;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.CommonControls.Model.Security;
using EStatus = Selvivik.CommonControls.Model.Security.EStatus;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.BISecurity.Data;
using Selvivik.Data;
using Selvivik.TestPlans.BISecurity.ViewModel;
using System.Windows.Controls;
using Selvivik.Common;
using System.Threading.Tasks;
using Selvivik.TestPlans.SelectiveDataCompare.View;
using System.Linq.Expressions;

namespace Selvivik.TestPlans.BISecurity.ViewModel
{
    public partial class SelectAccountsViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Handles a step command whose parameter text picks the action: "Back" targets the "Start"
        /// step, "Next" validates and targets "Run", and null or any other value only republishes
        /// the current step unchanged. Being async void, it returns to the caller at the first
        /// await, and exceptions are logged in the catch rather than propagated.
        /// </summary>
        private async void ExecuteActionOnStep(object item)
        {
            // On a client, an action started while the busy model is already busy is refused with
            // an alert. On the server this check is skipped and the action proceeds.
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                var okButton = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273");
                var errorOwner = Application.Current.MainWindow;
                string error_00 = okButton.ToString();
                RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = error_00 }, Header = "Alert", Owner = errorOwner });
                return;
            }
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                TestPlan testPlan = Test_Plan;
                CommonEventArgs commonEventArgs = new CommonEventArgs();
                commonEventArgs.Data = Test_Plan;
                commonEventArgs.IsBusy = true;
                // The finally block raises the matching IsBusy false event on every path,
                // including the early returns below.
                EventsHandler.RaiseOnBusyCursorChanged(testPlan, commonEventArgs);

                if (item == null)
                {

                }
                else if (item.ToString().Equals("Back"))
                {
                    CurrentStep.NavigateToName = "Start";
                }
                else if (item.ToString().Equals("Next"))
                {
                    // Accounts load on a thread-pool thread so the UI stays responsive.
                    // LoadAccounts clears the busy indicator in its own finally, so the indicator
                    // is already off before the checks below run.
                    await Task.Run(() => LoadAccounts());
                    // With no accounts loaded, a client shows the alert and stops. On the server
                    // this branch does not return, so navigation continues to "Run" with the empty
                    // collection.
                    if (Accounts_Model_Collection.Count == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock()
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                                Is_BusyModel.SetBusyIndicator(false);
                            });
                            commonEventArgs = new CommonEventArgs();
                            commonEventArgs.Data = Test_Plan;
                            commonEventArgs.IsBusy = false;
                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, commonEventArgs);
                            return;
                        }
                    }
                    else if (Accounts_Model_Collection.Where(s => s.IsSelected == true).Count() == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock()
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                            Is_BusyModel.SetBusyIndicator(false);
                            commonEventArgs = new CommonEventArgs();
                            commonEventArgs.Data = Test_Plan;
                            commonEventArgs.IsBusy = false;
                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, commonEventArgs);
                        }
                        return;
                    }

                    // The target and parameters are set before the publish below, so subscribers
                    // see "Run" together with the account collection and a plan whose Settings
                    // text was just refreshed from the Settings object.
                    CurrentStep.NavigateToName = "Run";
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Accounts_Collection, Accounts_Model_Collection);
                    Test_Plan.Settings = Settings.ToString();
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                }
                // Publishing the step on the shared aggregator is what carries out navigation.
                // Every path that reaches this line publishes, including Back and null items.
                EventAggManager.Publish(CurrentStep, Selvivik.Common.Events.ApplicationEventAggregator.Instance.EventAggregator);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                var testPlan = Test_Plan;
                var commonEventArgs = new CommonEventArgs();
                commonEventArgs.Data = Test_Plan;
                commonEventArgs.IsBusy = false;
                EventsHandler.RaiseOnBusyCursorChanged(testPlan, commonEventArgs);
            }
        }

        /// <summary>
        /// Marked async but contains no await, so it runs synchronously to completion on the
        /// calling thread; ForExecute runs it on a thread-pool thread.
        /// </summary>
        private async Task Save()
        {
            // IsSaved is cleared first and set only after a database call returns. It stays false
            // when Test_Plan is null, when running on the server, or when saving throws.
            CurrentStep.IsSaved = false;
            if (Test_Plan != null && !GlobalSharedData.Instance.IsServer)
            {
                Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");
                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                Test_Plan.Settings = Settings.ToString();
                Logger4Net.Write(LogLevel.Debug, "Saving test plan Data.");
                Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");
                var args = new TestPlanActionDetails { TPAction = TestPlanAction.Save, TestPlan = Test_Plan };
                // The plan is found in the tree's top-level collection by id, then looked up among
                // that entry's children by the same id. No matching child means the plan is new
                // and is added; otherwise it is updated. The save event is raised before the
                // database write in both branches.
                var tptest = TreeModelData.Instance.TestPlanCollection.Where(p => p.TestPlanId == Test_Plan.TestPlanId).FirstOrDefault();
                var testplanid = tptest.Children.Where(s => s.TestPlanId == Test_Plan.TestPlanId).FirstOrDefault();
                if (testplanid == null)
                {
                    args.TPAction = TestPlanAction.Add;
                    EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs { Data = args });
                    TestPlanManager.SaveToDataBase(Test_Plan);
                }
                else
                {
                    args.TPAction = TestPlanAction.Update;
                    EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs { Data = args });
                    TestPlanManager.UpdateToDatabase(Test_Plan);
                }
                CurrentStep.IsSaved = true;
                Is_BusyModel.ChangeMessage("Saved test plan data..");
            }
        }

        /// <summary>
        /// Replaces Accounts_Model_Collection with the accounts loaded for the current plan and BI
        /// model. If loading throws, the exception is logged and the previous collection stays, so
        /// the caller's count checks then run against the old data.
        /// </summary>
        private async Task LoadAccounts()
        {
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Loading test case details.");
                Is_BusyModel.ChangeMessage("Loading test case details.. Please wait...");
                SecurityModelCollection collection = DBHelper.LoadAccounts(Test_Plan, BIModel);
                Accounts_Model_Collection = collection;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Clears the busy state started by the caller, not by this method.
                Is_BusyModel.SetBusyIndicator(false);
                var testPlan = Test_Plan;
                var commonEventArgs = new CommonEventArgs();
                commonEventArgs.Data = Test_Plan;
                commonEventArgs.IsBusy = false;
                EventsHandler.RaiseOnBusyCursorChanged(testPlan, commonEventArgs);
            }
        }
        /// <summary>
        /// Client-only save command. It awaits each step, so the plan save starts only after the
        /// test cases finish.
        /// </summary>
        private async void ForExecute()
        {
            try
            {
                if (!GlobalSharedData.Instance.IsServer)
                {

                    Logger4Net.Write(LogLevel.Debug, "Save selected subject areas on save action.");
                    Is_BusyModel.SetBusyIndicator(true, "Saving subject areas on save action.. Please wait...");
                    TestPlan testPlan = Test_Plan;
                    CommonEventArgs commonEventArgs = new CommonEventArgs();
                    commonEventArgs.Data = Test_Plan;
                    commonEventArgs.IsBusy = true;

                    EventsHandler.RaiseOnBusyCursorChanged(testPlan, commonEventArgs);
                    // ToList copies the current items into a new list, so the background work
                    // enumerates a fixed set even if the bound collection is replaced meanwhile.
                    await Task.Run(() => SaveTestCases(Accounts_Model_Collection.ToList()));
                    await Task.Run(() => Save());
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                var testPlan = Test_Plan;
                var commonEventArgs = new CommonEventArgs();
                commonEventArgs.Data = Test_Plan;
                commonEventArgs.IsBusy = false;
                EventsHandler.RaiseOnBusyCursorChanged(testPlan, commonEventArgs);
            }
        }

        /// <summary>
        /// Benchmarks every account in the list in parallel when not running as server, or when in
        /// benchmark mode. Each model records its own outcome: Access goes to Running, then to
        /// Success or Fail with the exception message.
        /// </summary>
        private async Task SaveResults(List<SecurityModel> collection)
        {
            try
            {
                if (GlobalSharedData.Instance.IsServer == false || GlobalSharedData.Instance.IsBenchmark) 
                {

                    int numOfParallelTasks = 0;
                    // An unparsable or zero setting leaves 0, which maps to 1, so accounts run one
                    // at a time. A value of "4" allows up to four at once, and "-1" removes the
                    // limit as ParallelOptions defines.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out numOfParallelTasks);
                    ParallelOptions parallelOptions = new ParallelOptions
                    {
                        MaxDegreeOfParallelism = numOfParallelTasks == 0 ? 1 : numOfParallelTasks
                    };
                    Parallel.ForEach(collection, parallelOptions, (model) =>
                    {

                        // The dirty, status and benchmark text fields are set before any work, so
                        // bound views show the account as in progress.
                        model.IsDirty = true;
                        model.BIModel = BIModel;
                        model.BenchmarkResult = "Creating....";
                        model.BenchmarkUpdate = string.Empty;

                        model.Access = EStatus.Running;
                        string accountID = string.Empty;

                        try
                        {
                            // Loads the service's accounts of this model's type and takes the
                            // first whose type text and name both match. When none matches, the
                            // model's stored Account_ID is used instead. The service is called
                            // once per account, so N accounts issue N loads.
                            var a_type = model.Account_type.Account_Type;
                            var dataCollection = BIServiceContext.Instance.LoadAccountsData(BIModel, Settings.TimeOut, a_type, "");
                            var ITEMcollection = dataCollection.Where(r => r.Account_Type.ToString() == model.Account_type.Account_Type.ToString() && r.Account_Name == model.Account_Name).FirstOrDefault();
                            if (ITEMcollection != null)
                            {
                                accountID = ITEMcollection.Account_id;
                            }
                            else
                            {
                                accountID = model.Account_ID;
                            }
                            model.Benchmark(accountID);
                            model.BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            model.IsDirty = true;
                            model.Access = EStatus.Success;
                        }
                        catch (Exception exc)
                        {
                            model.Access = EStatus.Fail;
                            model.Message = exc.Message;
                            Logger4Net.WriteException(exc);
                        }
                        finally
                        {
                            // The busy indicator is turned off on the UI thread after each
                            // account, so it can drop before the whole loop ends.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                Is_BusyModel.SetBusyIndicator(false);
                            });
                        }

                    });
                    // Runs only after Parallel.ForEach has returned with all accounts processed.
                    // It clears the unsaved flag and raises a change notification so bound views
                    // refresh the statuses.
                    Test_Plan.Has_UnsavedData = false;
                    OnPropertyChanged(() => Accounts_Model_Collection);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Builds and shows a modal window through the UI dispatcher. The table is rendered by a
        /// SwitchingHeader_TreeView, which also receives showTitle, inside a collapsed "Filter
        /// Panel" expander.
        /// </summary>
        private static void ShowData(DataTable table, string title, Boolean showTitle)
        {
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                SelectOption_Window window = new SelectOption_Window();
                window.Title = title;
                window.ResizeMode = ResizeMode.CanResizeWithGrip;
                window.Width = 1000;
                window.Height = 500;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                SwitchingHeader_TreeView search_Tables = new SwitchingHeader_TreeView(table, showTitle);
                Core.RestrictedContentControl con1 = new Core.RestrictedContentControl();

                StackPanel sp1 = new StackPanel();
                sp1.Children.Add(search_Tables);

                Expander exp1 = new Expander();
                exp1.Name = "expFilterPanel";
                exp1.Header = "Filter Panel";
                exp1.ExpandDirection = ExpandDirection.Down;
                exp1.IsExpanded = false;
                exp1.Content = sp1;

                con1.Content = exp1;

                window.Content = con1;
                // ShowDialog blocks the dispatched callback until the user closes the window.
                window.ShowDialog();

            });
        }

    }
}
