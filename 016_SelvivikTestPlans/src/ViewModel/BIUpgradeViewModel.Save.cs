using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The reasons the last save was refused, shown by ShowAlertMessage.
        /// </summary>
        private string _message;

        /// <summary>
        /// Saves the given report pairs with the plan: a pair not yet saved (TestCaseId 0) is
        /// inserted, a saved one updated. A pair that fails is logged and the rest still saved.
        /// </summary>
        public Task SaveReportsCollection(List<UpgradeCompareModel> collection)
        {
            return Task.Run(() =>
            {
                if (GlobalSharedData.Instance.IsServer && !GlobalSharedData.Instance.IsBenchmark) return;
                foreach (UpgradeCompareModel model in collection)
                {
                    try
                    {
                        if (model.TestCaseId == 0)
                        {
                            DBHelper.SaveReports(TestPlan, model);
                        }
                        else
                        {
                            DBHelper.UpdateReports(TestPlan, model);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            });
        }

        /// <summary>
        /// Writes the upgrade settings into the plan and raises the plan's save.
        /// </summary>
        public async Task SaveTestPlanSettings()
        {
            if (GlobalSharedData.Instance.IsServer) return;

            try
            {
                TestPlan.Settings = Settings.ToString();
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Replaces the plan's group mappings with the groups selected now (none when none is).
        /// </summary>
        private async Task SaveTestPlanGroups()
        {
            if (!GlobalSharedData.Instance.IsServer)
            {
                try
                {
                    DBManager.DeleteTPGroupMapping(this.TestPlan);
                    var selectedGroups = this.GroupsCollection.Where(g => g.IsSelected).ToList();
                    DBManager.SaveTPGroupMapping(this.TestPlan, selectedGroups);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Loads the plan's saved report pairs from the repository of the first connection and
        /// shows them.
        /// </summary>
        public async Task LoadReportsCollection()
        {
            try
            {
                UpgradeCompareModelCollection collection = await Task.Run(() => DBHelper.LoadSavedReports(TestPlan, BIConnectionOne));
                ReportsCollection = collection;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Checks the plan's name and its two connections and saves the plan with both as its
        /// connections (added when new, so a later save updates it; else updated); the test-plan
        /// tree hears of it. False, with the reasons shown, when a check fails or the save throws.
        /// </summary>
        public bool Savecommand()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (TestPlan == null || string.IsNullOrWhiteSpace(TestPlan.Name))
            {
                builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV197").ToString());
            }
            if (BIConnectionOne == null || BIConnectionTwo == null)
            {
                builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV003").ToString());
            }
            if (builder.Length > 0)
            {
                _message = builder.ToString();
                Logger4Net.Write(LogLevel.Error, _message);
                if (!GlobalSharedData.Instance.IsServer)
                {
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(ShowAlertMessage);
                }
                Can_navigate = false;
                return false;
            }
            try
            {
                TestPlan.BIModel = BIConnectionOne;
                TestPlan.BIModelTwo = BIConnectionTwo;
                TestPlan.Settings = Settings.ToString();
                TestPlanAction action = TestPlan.IsNew || TestPlan.Id <= 0 ? TestPlanAction.Add : TestPlanAction.Update;
                if (action == TestPlanAction.Add)
                {
                    TestPlanManager.SaveToDataBase(TestPlan);
                    TestPlan.IsNew = false;
                }
                else
                {
                    TestPlanManager.UpdateToDatabase(TestPlan);
                }
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs { Data = new TestPlanActionDetails { TPAction = action, TestPlan = TestPlan } });
                Can_navigate = true;
                return true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return false;
            }
        }
    }
}
