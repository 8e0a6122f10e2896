using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Data;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.TestPlans.Helpers;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model;
using Selvivik.TestPlans.Data;
using System.Windows;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Runs the current wizard step, saves the plan settings, and moves to the next page unless
        /// a check stops it. IsNext tells SaveReportsCollection not to show its own message boxes
        /// while the wizard is running.
        /// </summary>
        public async Task Next()
        {
            IsNext = true;
            try
            {
                // Cleared on every step so a benchmark flag set earlier does not carry into this
                // run.
                ScheduleConfiguration.Is_Benchmark = false;
                if (SelectedProgressItem.Id == 1)
                {
                    if (!Validate())
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                            ApplicationDispatcher.Instance.Dispatch(() => ShowValidationMessage());
                        return;
                    }

                    // Client only: if the plan has any group with a positive Id, the groups view
                    // is shown and the wizard stays on this step. Both branches behave the same
                    // whether or not the -3 child exists.
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        //Showing groups to work
                        TestPlan test_plan = TreeModelData.Instance.TestPlanCollection.Where(p => p.Id == -2).FirstOrDefault();
                        TestPlan primary_group = test_plan.Children.Where(p => p.Id == -3).FirstOrDefault();

                        if (primary_group == null)
                        {
                            TestPlan selected_group = test_plan.Children.Where(p => p.Id > 0).FirstOrDefault();
                            if (selected_group != null)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => ShowTestPlanGroups(test_plan));
                                return;
                            }
                        }
                        else
                        {
                            TestPlan selected_group = test_plan.Children.Where(p => p.Id > 0).FirstOrDefault();
                            if (selected_group != null)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => ShowTestPlanGroups(test_plan));
                                return;
                            }
                        }
                    }

                    // A plan with Id 0 or below has no saved test cases yet, so loading is
                    // skipped.
                    if (TestPlan.Id > 0)
                        await LoadReportsCollection();
                }

                else if (SelectedProgressItem.Id == 2)
                {
                    // On the server no dialog is shown, exit stays false and saving always goes
                    // ahead. On the client the confirm result is read right after Dispatch, so
                    // this relies on Dispatch running the delegate before it returns.
                    bool exit = false;

                    if (!GlobalSharedData.Instance.IsServer)
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            exit = !RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                        });

                    if (exit)
                    {
                        // IsNext is reset here because this early return skips the reset at the
                        // end of the method.
                        IsNext = false;
                        return;
                    }

                    await SaveReportsCollection(PhyQuery_ModelCollection.ToList());
                }
                else if (SelectedProgressItem.Id == 3)
                {
                    await LoadRunHistory();
                }

                //save details before opening history view
                await SaveTestPlanSettings();

                //need to save for all tabs in a test plan
                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                    await SaveTestPlanGroups();

                if (SelectedProgressItem.Id == 2)
                {
                    if (PhyQuery_ModelCollection.Count == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                            ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show("No reports in plan to save", "Report Validation", MessageBoxButton.OK, MessageBoxImage.Warning));
                    }
                    else
                    {
                        // If no model was saved, the wizard stays on this step and turns off
                        // navigation instead of moving on.
                        if (PhyQuery_ModelCollection.Where(p => p.IsSaved).Count() == 0)
                        {
                            if (!GlobalSharedData.Instance.IsServer)
                                ApplicationDispatcher.Instance.Dispatch(() => RadWindowConfirmation.ShowDialog(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString(), null));
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                            Is_BusyModel.SetBusyIndicator(false);
                            IsNext = false;
                            Can_navigate = false;
                            return;
                        }

                        // A page change happens only when at least one report is marked as saved.
                        ApplicationDispatcher.Instance.Dispatch(() => TraversPages());
                    }
                }
                else
                {
                    ApplicationDispatcher.Instance.Dispatch(() => TraversPages());
                }
                IsNext = false;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Saves new test cases (TestCaseId 0) and updates existing ones (TestCaseId &gt; 0) in
        /// parallel; a model with a negative TestCaseId is skipped. A failure on one model is
        /// logged and the rest still run, so TestPlan.Has_UnsavedData is cleared even when some
        /// saves failed.
        /// </summary>
        public async Task SaveReportsCollection(List<PhysicalQueryModel> collection)
        {
            if (GlobalSharedData.Instance.IsServer && !GlobalSharedData.Instance.IsBenchmark) return;
            //Save mode flag
            bool save_status = false;
            bool update_status = false;

            // Number of parallel runs allowed is specified in the config file. If it is
            // not specified, it will default to 1
            int parallelRequests = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out parallelRequests);
            ParallelOptions parallelOptions = new ParallelOptions() { MaxDegreeOfParallelism = parallelRequests == 0 ? 1 : parallelRequests };

            // Parallel.ForEach blocks the calling thread until every model is processed, so the
            // code after it runs only once all saves and updates have finished.
            Parallel.ForEach(collection, parallelOptions, model =>
            {
                try
                {
                    if (model.TestCaseId == 0)
                    {
                        DBHelper.SaveReports(TestPlan, BIModel, model);
                        model.IsSaved = true;
                        // Several workers may set these flags at once; each only ever goes from
                        // false to true, so the final value is the same whichever write lands
                        // last.
                        save_status = true;
                        ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.Write(LogLevel.Debug, model.ReportPath + " saved."));

                    }
                    else if (model.TestCaseId > 0)
                    {
                        DBHelper.UpdateReports(TestPlan, BIModel, model);
                        model.IsDirty = false;
                        update_status = true;
                        ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.Write(LogLevel.Debug, model.ReportPath + " updated."));

                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            });
            // Inside the wizard's Next step the message boxes are suppressed; they appear only
            // when this is called outside Next, and a save message wins over an update message.
            if (!IsNext)
            {
                if (save_status)
                {
                    ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show("Reports saved in plan", "test plan validation", MessageBoxButton.OK, MessageBoxImage.Information));
                }
                else if (update_status)
                {
                    ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show("Reports updated in plan", "test plan validation", MessageBoxButton.OK, MessageBoxImage.Information));
                }
            }
            TestPlan.Has_UnsavedData = false;
            OnPropertyChanged(() => PhyQuery_ModelCollection);
        }


        public async Task SaveTestPlanSettings()
        {
            if (GlobalSharedData.Instance.IsServer) return;

            try
            {
                TestPlan.BIModel = BIModel;
                TestPlan.Settings = Settings.ToString();
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Replaces the collection with the test cases loaded from the database, then adds back
        /// in-memory models that were already validated. A model that is both validated and saved
        /// can therefore appear twice.
        /// </summary>
        public async Task LoadReportsCollection()
        {
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Loading test case details.");

                Is_BusyModel.ChangeMessage("Loading test case details.. Please wait...");
                PhysicalQueryModelCollection collection = DBHelper.LoadReports(TestPlan, BIModel);
                // Fix for loading ScatterLogic and Custom Validations default values from the CommonControl
                var validTestCaseCollection = from PhyQuery_Model in PhyQuery_ModelCollection
                                              where PhyQuery_Model.IsTestCaseValidated == true
                                              select PhyQuery_Model;
                foreach (var testCaseModelClass in validTestCaseCollection.ToList())
                {
                    collection.Add(testCaseModelClass);
                }
                //  Reset the property call to show Reports after loading the test cases ---only after selecting the existing test plan
                PhyQuery_ModelCollection = collection;
                // The notification is raised before the assignment is repeated on line 230, so the
                // view refreshes even if the property setter does not notify when the same
                // instance is assigned again.
                OnPropertyChanged(() => PhyQuery_ModelCollection);
                ScheduleConfiguration.Is_Benchmark = false;
                PhyQuery_ModelCollection = collection;
                IsDirty = false;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// An async void entry point for the UI, so callers cannot await it and its errors are
        /// never rethrown; every exception is caught and logged here.
        /// </summary>
        public async void SaveGroups()
        {
            Is_BusyModel.SetBusyIndicator(true, "Saving ...");
            try
            {
                await SaveTestPlanSettings();
                // The group save runs on a worker thread so the busy indicator stays responsive
                // while it works.
                await Task.Run(() => DBHelper.SaveGroups(TreeModelData.Instance.TestPlanCollection));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
