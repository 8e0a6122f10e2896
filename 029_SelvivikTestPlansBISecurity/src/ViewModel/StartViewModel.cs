using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.BISecurity.ViewModel
{
    /// <summary>
    /// View model of the start step: shows the plan the step carries in its parameters. Save and
    /// Next are asked of the plan's host view model, which validates and saves the plan; Next then
    /// goes on to the accounts.
    /// </summary>
    public class StartViewModel : SchedulerViewModelBase, IViewModel
    {
        public TestPlan TestPlan
        {
            get { return Test_Plan; }
        }

        private DelegateCommand _saveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(() => RaiseStartMenuSelection("Save"));
                }
                return _saveCommand;
            }
        }

        private DelegateCommand<string> _navigationCommand;
        public DelegateCommand<string> NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    _navigationCommand = new DelegateCommand<string>(RaiseStartMenuSelection);
                }
                return _navigationCommand;
            }
        }

        public void OnViewModelLoaded()
        {
            LoadTestPlan();
        }

        public void RefreshModelLoaded()
        {
            LoadTestPlan();
        }

        public void DisposeViewModel()
        {
            Dispose();
        }

        private void LoadTestPlan()
        {
            if (CurrentStep != null && CurrentStep.Parameters != null)
            {
                Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                OnPropertyChanged(() => TestPlan);
            }
        }

        private void RaiseStartMenuSelection(string item)
        {
            EventsHandler.RaiseOnStartMenuSelectionChanged(this, new CommonEventArgs() { Tag = item, Data = TestPlan });
        }
    }
}
