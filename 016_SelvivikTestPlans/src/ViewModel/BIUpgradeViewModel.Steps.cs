using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The plan's three steps, Ids 1 to 3: its properties (the start view), the report pairs
        /// and their run (the run view) and the run history. Back is hidden on the first step and
        /// Next on the last. The parameter editor's OK is heard here.
        /// </summary>
        public BIUpgradeViewModel()
        {
            AddStep(1, "Properties", new StartView());
            AddStep(2, "Run", new RunView());
            AddStep(3, "Run History", new RunHistoryView());
            SelectedProgressItem = TestPlanSteps.FirstOrDefault();
            ReportsCollection = new UpgradeCompareModelCollection();
            timer = new Timer(1000);
            Selvivik.Common.Events.EventsHandler.OnParametersSave += EventsHandler_OnParametersSave;
        }

        private void AddStep(int id, string tag, UserControl control)
        {
            TestPlanSteps.Add(new ProgressBarItem
            {
                Id = id,
                Tab_id = id - 1,
                IsEnabled = true,
                IsSelected = id == 1,
                Tag = tag,
                Text = tag,
                Command = TestPlanCommand,
                Control = control,
                Back = id == 1 ? Visibility.Collapsed : Visibility.Visible,
                Next = id == 3 ? Visibility.Collapsed : Visibility.Visible,
                Progress = id * 33
            });
        }

        /// <summary>
        /// The BI connections to choose from: the children of the first root of the connection
        /// tree; empty when the tree is empty.
        /// </summary>
        public BIModelCollection BICollection
        {
            get
            {
                if (Selvivik.Data.TreeModelData.Instance.Collection.Count > 0)
                    return new BIModelCollection(Selvivik.Data.TreeModelData.Instance.Collection.FirstOrDefault().Children.ToList());
                return new BIModelCollection();
            }
        }

        /// <summary>
        /// Shows the step with the given tag. Leaving the properties of a new plan saves it
        /// first, and stays there when the save fails; the run step reads a saved plan's report
        /// pairs when none are shown, the run history step the plan's runs.
        /// </summary>
        private async void TestPlanStepAction(string tag)
        {
            ProgressBarItem step = TestPlanSteps.FirstOrDefault(s => s.Tag == tag);
            if (step == null || step == SelectedProgressItem)
                return;
            if (SelectedProgressItem != null && SelectedProgressItem.Id == 1 && (TestPlan == null || TestPlan.Id <= 0) && !Savecommand())
                return;
            foreach (ProgressBarItem item in TestPlanSteps)
                item.IsSelected = item == step;
            SelectedProgressItem = step;
            if (step.Id == 2 && TestPlan != null && TestPlan.Id > 0 && ReportsCollection.Count == 0)
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");
                await CreateCompareModelForViews();
                Is_BusyModel.SetBusyIndicator(false);
            }
            else if (step.Id == 3 && TestPlan != null && TestPlan.Id > 0)
            {
                NavigateToConfigurationTab();
            }
        }

        /// <summary>
        /// Back and Next: the step before or after the one shown.
        /// </summary>
        private void NavigationAction(string direction)
        {
            if (SelectedProgressItem == null)
                return;
            int id = direction == "Back" ? SelectedProgressItem.Id - 1 : SelectedProgressItem.Id + 1;
            ProgressBarItem step = TestPlanSteps.FirstOrDefault(s => s.Id == id);
            if (step != null)
                TestPlanStepAction(step.Tag);
        }
    }
}
