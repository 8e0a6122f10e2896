using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Common.Behaviors;
using Selvivik.Lib;
using Selvivik.Entities;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        private string _message;

        /// <summary>
        /// Checks the plan's properties and saves the plan (a new one is added, else updated, and
        /// either stands in the test-plan tree) and its sharing groups.
        /// False, with the reasons shown, when a check fails or the save throws.
        /// </summary>
        public bool Savecommand()
        {
            StringBuilder builder = new StringBuilder();
            if (TestPlan == null || string.IsNullOrEmpty(TestPlan.Name) || string.IsNullOrEmpty(TestPlan.Name.Trim()))
            {
                builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV197").ToString());
            }
            if (BIConnectionOne == null)
            {
                builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV003").ToString());
            }
            if (!GlobalSharedData.Instance.IsServer && (GroupsCollection == null || !GroupsCollection.Any(g => g.IsSelected)))
            {
                builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV137").ToString());
            }
            if (builder.Length > 0)
            {
                _message = builder.ToString();
                if (!GlobalSharedData.Instance.IsServer)
                {
                    ApplicationDispatcher.Instance.Dispatch(AddUserAction);
                }
                Can_navigate = false;
                return false;
            }
            try
            {
                TestPlan.BIModel = BIConnectionOne;
                TestPlan.BIModelTwo = BIConnectionTwoR;
                TestPlan.Settings = Settings.ToString();
                TestPlanActionDetails details = new TestPlanActionDetails { TestPlan = TestPlan };
                if (TestPlan.IsNew || TestPlan.Id <= 0)
                {
                    TestPlanManager.SaveToDataBase(TestPlan);
                    TestPlan.IsNew = false;
                    details.TPAction = TestPlanAction.Add;
                }
                else
                {
                    TestPlanManager.UpdateToDatabase(TestPlan);
                    details.TPAction = TestPlanAction.Update;
                }
                // The main screen puts the saved plan in the test-plan tree (it writes no plan that
                // comes with its action).
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs { Data = details });
                // The plan's sharing groups are stored with it (it has no awaits, so it is done here).
                SaveTestPlanGroups().Wait();
                Can_navigate = true;
                return true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Selects the groups the plan is shared with (all of them for a plan with none stored).
        /// </summary>
        private void SetGroupsSelection()
        {
            if (GlobalSharedData.Instance.IsServer)
                return;

            GroupsCollection = new AccessGroupsModelCollection(TreeModelData.Instance.LoginCredentials.AccessGroups.ToList());
            AccessGroupsModelCollection grouplist = new AccessGroupsModelCollection();
            if (TestPlan != null && TestPlan.Id != 0)
            {
                if (TestPlan.BIModel == null) TestPlan.BIModel = new BIModel();
                TestPlan.BIModel.Repository = TreeModelData.Instance.SelectedRepository;
                grouplist = DBManager.GetTestPlanGroups(TestPlan);
            }
            foreach (AccessGroupsModel model in GroupsCollection)
            {
                model.IsSelected = grouplist.Count == 0 || grouplist.Any(g => g.GroupId == model.GroupId);
            }
            OnPropertyChanged(() => GroupsCollection);
        }

        private void SavecommandNormal()
        {
            Savecommand();
        }

        /// <summary>
        /// Writes the catalog settings into the plan and raises the plan's save.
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
    }
}
