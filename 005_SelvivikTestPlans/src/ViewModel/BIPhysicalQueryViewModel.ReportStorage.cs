/*
 * Saves and loads the physical-query test cases of a test plan. SaveReportsCollection writes each
 * model through DBHelper in parallel, records what happened, shows a message and refreshes the
 * bound collection. SaveTestPlanSettings copies the BI model and settings onto the plan and raises
 * the save event. LoadReportsCollection reads the stored cases, adds the validated models already
 * in memory and replaces the bound collection. Both save methods do nothing on a server instance;
 * for SaveReportsCollection this holds only outside benchmark mode.
 */
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Data;
using System.Threading.Tasks;
using Selvivik.Common;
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
        /// Saves new test cases (TestCaseId 0) and updates existing ones (TestCaseId &gt; 0) in
        /// parallel; a model with a negative TestCaseId is skipped. A failure on one model is
        /// logged and the rest still run; TestPlan.Has_UnsavedData is cleared only when every
        /// save or update succeeded.
        /// </summary>
        public async Task SaveReportsCollection(List<PhysicalQueryModel> collection)
        {
            if (GlobalSharedData.Instance.IsServer && !GlobalSharedData.Instance.IsBenchmark) return;
            //Save mode flag
            bool save_status = false;
            // These flags are shared by all parallel workers and are only ever set to true, so one
            // success or failure anywhere is enough to set them.
            bool update_status = false;
            bool failed_status = false;

            // Number of parallel runs allowed is specified in the config file. If it is
            // not specified, it will default to 1
            int parallelRequests = 0;
            // A non-numeric setting leaves 0, which the next line turns into 1. A setting of "4"
            // lets four models be processed at once.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out parallelRequests);
            ParallelOptions parallelOptions = new ParallelOptions() { MaxDegreeOfParallelism = parallelRequests == 0 ? 1 : parallelRequests };

            // Parallel.ForEach blocks until every model is done, so the flags below are final when
            // they are read.
            Parallel.ForEach(collection, parallelOptions, model =>
            {
                try
                {
                    if (model.TestCaseId == 0)
                    {
                        DBHelper.SaveReports(TestPlan, BIModel, model);
                        model.IsSaved = true;
                        save_status = true;
                        // Logging is sent through the dispatcher rather than written straight from
                        // the worker thread.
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
                    failed_status = true;
                    Logger4Net.WriteException(ex);
                }
            });
            // When both kinds of write succeeded, only the "saved" message is shown.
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
            if (!failed_status)
                TestPlan.Has_UnsavedData = false;
            // Raising this lets bindings show the IsSaved and IsDirty changes made by the workers.
            OnPropertyChanged(() => PhyQuery_ModelCollection);
        }


        /// <summary>
        /// Stores the current BI model and the text form of Settings on TestPlan, then raises the
        /// save event. Any exception is logged and not rethrown.
        /// </summary>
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
                // ToList takes the validated models from the current collection before it is
                // replaced below.
                foreach (var testCaseModelClass in validTestCaseCollection.ToList())
                {
                    collection.Add(testCaseModelClass);
                }
                //  Reset the property call to show Reports after loading the test cases ---only after selecting the existing test plan
                PhyQuery_ModelCollection = collection;
                OnPropertyChanged(() => PhyQuery_ModelCollection);
                // A collection loaded from storage turns off benchmark mode on the schedule model.
                Schedule_Model.Is_Benchmark = false;
                PhyQuery_ModelCollection = collection;
                IsDirty = false;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs even when loading throws, so the busy indicator is always cleared.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
