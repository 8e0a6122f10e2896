/*
 * Event handlers that record run history, save run settings and start runs of this plan. Unlike
 * the selected-tab check used elsewhere, three of these handlers look up the tab whose plan equals
 * the event's plan. They act only when that plan has this view model's Id and the tab's plan has
 * the same name. Their database writes and the run itself go to pool threads, and any exception is
 * logged and not rethrown. The click handlers only await the matching save or run method.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        private async void OnRunCreationEvent(CommonEventArgs e)
        {
            try
            {
                TestPlan tp = (TestPlan)e.Plan;
                // The tab is found by comparing each tab's plan with the event's plan using ==,
                // not by which tab is selected; with no match the handler does nothing.
                TabModel t = TreeModelData.Instance.TabsData.Where<TabModel>((Func<TabModel, bool>)(r => (TestPlan)r.TestPlan == tp)).FirstOrDefault<TabModel>();
                // e.Id is passed as the run's id, together with the name of the run profile in the
                // plan's request.
                if (tp.Id == this.TestPlan.Id && t != null && t.TestPlan.Name == this.TestPlan.Name)
                    await Task.Run((Action)(() => DBHelper.AddRunHistory(this.BIModel, this.TestPlan, new int?(e.Id), this.TestPlan.Request.TestPlanRequest.RunProfile.Name)));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private async void OnRunUpdateEvent(CommonEventArgs e)
        {
            try
            {
                TestPlan tp = (TestPlan)e.Plan;
                TabModel t = TreeModelData.Instance.TabsData.Where<TabModel>((Func<TabModel, bool>)(r => (TestPlan)r.TestPlan == tp)).FirstOrDefault<TabModel>();
                if (tp.Id == this.TestPlan.Id && t != null && t.TestPlan.Name == this.TestPlan.Name)
                    await Task.Run((Action)(() => DBHelper.UpdateRunHistory(this.BIModel, this.TestPlan, new int?(e.Id), this.TestPlan.Request.TestPlanRequest.RunProfile.Name)));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private async void OnSaveRunSettings()
        {
            // OnSolutionCreation runs on a pool thread and SaveRunSettings waits for it; the true
            // result is not used.
            await Task.Run<bool>((Func<Task<bool>>)(async () =>
           {
               this.OnSolutionCreation();
               return true;
           }));
            await this.SaveRunSettings();
            // Test plan groups are saved only when the selected progress step has Id 1 and this
            // instance is not a server.
            if (this.SelectedProgressItem.Id != 1)
                return;
            if (GlobalSharedData.Instance.IsServer)
                return;
            await this.SaveTestPlanGroups();
        }

        /// <summary>
        /// An async void wrapper, so the event can await SaveDashboardData.
        /// </summary>
        private async void OnCloneConfClickEvent(object sender, EventArgs e)
        {
            await this.SaveDashboardData();
        }

        /// <summary>
        /// An async void wrapper, so the click can await RunAction.
        /// </summary>
        private async void OnRunNowBIClickCommand(object sender, EventArgs e)
        {
            await this.RunAction();
        }

        private async void HandleRunEvent(CommonEventArgs e)
        {
            try
            {
                TestPlan tp = (TestPlan)e.Plan;
                // The tab is matched the same way as in OnRunCreationEvent.
                TabModel t = TreeModelData.Instance.TabsData.Where<TabModel>((Func<TabModel, bool>)(r => (TestPlan)r.TestPlan == tp)).FirstOrDefault<TabModel>();
                // RunHandlerTestPlan is started on a pool thread and awaited, so its exceptions
                // reach the catch below.
                if (tp.Id == this.TestPlan.Id && t != null && t.TestPlan.Name == this.TestPlan.Name)
                    await Task.Run((Action)(() => this.RunHandlerTestPlan()));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
