/*
 * Handles the Run History tab of the cross-environment plan view model. Picking the tab loads the
 * plan's past runs off the UI thread and then runs the selection handler. Confirming a run's
 * removal deletes it from the database and from the list on screen. The plan's prepared test cases
 * are saved from here as well.
 */
#region 
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;
using DiffPlex.Wpf.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using ComboBox = System.Windows.Controls.ComboBox;
using Control = System.Windows.Controls.Control;
using TextBox = System.Windows.Controls.TextBox;
using Telerik.Windows.Controls;
#endregion

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        private async void OnRunHistoryTabSelected(object obj)
        {
            if (SelectedProgressItem.Tag == "Run History")
            {
                // LoadRunHistory runs on a pool thread and passes its results to the dispatcher,
                // so the UI stays responsive; the selection handler starts only after that task
                // ends.
                await Task.Run(() => LoadRunHistory());
                await OnRunHistorySelectionChanged(obj);
            }
        }

        private void RebindRules()
        {
            BindRules();
            Catalog_Views_Runs = Catalog_Views_Runs;
            Catalog_Views_Runs = Catalog_Views_Runs;
        }

        private void OnRemoveRunDialogClosed(object s, WindowClosedEventArgs args)
        {
            // DialogResult is a nullable bool, so only an explicit true removes the run; false or
            // null leaves it in place.
            if (args.DialogResult == true)
            {
                DBHelper.RemoveSelectedTestPlanRun(SelectedRunHistory, TestPlan.BIModel);
                // The log line reads SelectedRunHistory, so it is written before the run leaves
                // the collection.
                Logger4Net.Write(LogLevel.Debug, SelectedRunHistory.TP_Name + " " + SelectedRunHistory.Time + " removed.");
                RunHistoryCollection.Remove(SelectedRunHistory);
            }
        }
    
        private async void RunAllrules()
        {
            await RunAction();
        }

        Task SaveAllPreRuns()
        {
            // A copy of the list is saved with rebenchmark false, so changed test cases are
            // updated without being captured again.
            return SaveDashboardCollection(PreRunCollection.ToList(), false);
        }
}
}
