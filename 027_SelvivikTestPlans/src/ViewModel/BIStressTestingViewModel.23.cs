using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Runtime.Serialization.Json;
using Selvivik.Common.Logging;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Charting;
using System.Windows.Controls;
using System.Diagnostics;
using System.ComponentModel.DataAnnotations;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Model;

using BusinessObjects.DSWS.Session;
using System.Threading.Tasks;
using Selvivik.TestPlans.Data;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : Selvivik.Lib.SchedulerViewModelBase
    {

        /// <summary>
        /// If a database save is flagged as in progress, this waits 10 seconds before reading
        /// results.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                if (dataSaving == true)
                {
                    System.Threading.Thread.Sleep(10000);
                }
                LineChartCollection.SuspendNotifications();

                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                StressRunResultCollection dataFromMemory = null;
              
              // Aggregation takes the same lock as SaveRefreshData, so both read resultsCollection
              // under this lock.
              lock (this)
              {
              dataFromMemory = AggregateResults(this.resultsCollection);
              }
              
                if (dataFromMemory != null)
                {
                    LineChartModel lastStressModel = RefreshAggregateData(dataFromMemory);
                    //save users data
                    if (lastStressModel != null)
                        DBHelper.SaveTPRunUsers(lastStressModel, StressModel.StressRun_Details, BIModel);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                Logger4Net.Write(LogLevel.Error, e.StackTrace);
            }
        }

        /// <summary>
        /// Runs the save on a thread-pool thread. Any exception clears dataSaving, so RefreshData
        /// stops waiting on it.
        /// </summary>
        private async void RefreshData1()
        {
            try
            {

                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                await System.Threading.Tasks.Task.Run(() => SaveRefreshData().Wait());
            }
            catch (Exception e)
            {
                dataSaving = false;
                Logger4Net.WriteException(e);
                Logger4Net.Write(LogLevel.Error, e.StackTrace);
            }

        }

        private async System.Threading.Tasks.Task SaveRefreshData()
        {
            // When the run is no longer flagged as running, the timer is stopped and nothing is
            // saved.
            if (TestPlansData.Instance.IsStressRunning == false)
            {
                StopTimer();
                return;
            }
            // While this flag is true, RefreshData delays its aggregation.
            dataSaving = true;

            StressRunResultCollection dataFromMemory = null;
            lock (this)
            {
                dataFromMemory = AggregateResults(this.resultsCollection);
            }
            if (dataFromMemory != null)
            {
                LineChartModel lastStressModel = RefreshAggregateData(dataFromMemory);
                if (lastStressModel != null)
                {
                    //save users data
                    DBHelper.SaveTPRunUsers(lastStressModel, StressModel.StressRun_Details, BIModel);

                    //save results in database
                    SaveRunToDatabase(dataFromMemory);
                }
                dataSaving = false;
            }
        }

        /// <summary>
        /// Replaces the test plan's group mapping: existing rows are deleted first, then the
        /// current selection is written. An empty selection leaves the plan with no groups. Server
        /// mode never changes the mapping.
        /// </summary>
        public async System.Threading.Tasks.Task SaveTestPlanGroups()
        {
            if (GlobalSharedData.Instance.IsServer)
                return;

            try
            {

                DBManager.DeleteTPGroupMapping(TestPlan);
                var selectedGroups = GroupsCollection.Where(g => g.IsSelected).ToList();
                DBManager.SaveTPGroupMapping(TestPlan, selectedGroups);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// async void wrapper for the selection command. OnRunHistorySelectionChanged catches its
        /// own exceptions.
        /// </summary>
        private async void OnSelectedItemChanged(Object obj)
        {
            await OnRunHistorySelectionChanged(obj);
        }

        private async System.Threading.Tasks.Task OnRunHistorySelectionChanged(Object param)
        {

            try
            {
                if (param != null && param is StressTestRunHistory)
                {
                    Logger4Net.Write(LogLevel.Info, "Loading run history chart details for selected run.");

                    StressTestRunHistory model = (StressTestRunHistory)param;

                    // Only persisted runs (Id above 0) are loaded, and only when no other load is
                    // still in progress, so chart loads do not overlap.
                    if (model != null && model.Id > 0 && !Is_BusyModel.IsStillLoadingData)
                        await OnSelectedRunHistory(model);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
