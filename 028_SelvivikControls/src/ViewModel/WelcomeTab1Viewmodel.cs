using Selvivik.Common.Events;
using Selvivik.Controls.Transitions;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// The Home page: the "create" shortcuts (Plans_Data) and the recent test plans, each opened
    /// in a work-area tab of the main screen.
    /// </summary>
    public class WelcomeTab1Viewmodel : SelvivikViewModelBase, IViewModel
    {
        ProgressBarItem _currentStep_Mapping;

        public WelcomeTab1Viewmodel()
        {
            Shortcuts = new Plans_Data();
        }

        public ProgressBarItem CurrentStep_Mapping
        {
            get { return _currentStep_Mapping; }
            set
            {
                _currentStep_Mapping = value;
                OnPropertyChanged(() => CurrentStep_Mapping);
            }
        }

        public Plans_Data Shortcuts { get; private set; }

        Selvivik.Common.Command.DelegateCommand<object> _openPlanCommand;

        public Selvivik.Common.Command.DelegateCommand<object> OpenPlanCommand
        {
            get { return _openPlanCommand ?? (_openPlanCommand = new Selvivik.Common.Command.DelegateCommand<object>(plan => AddToControl(plan, false, null))); }
        }

        public TreeModelData TreeData
        {
            get { return TreeModelData.Instance; }
        }

        /// <summary>Opens the plan (or rule) in a new tab of the main screen.</summary>
        public void AddToControl(object item, bool is_tree, object ts_viewmodel)
        {
            EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Plan = item });
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
            OnPropertyChanged(() => TreeData);
        }

        public void DisposeViewModel()
        {
        }
    }
}
