using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestSuites.ViewModel
{
    /// <summary>
    /// Step of the test suite wizard that lists the suite's tests.
    /// </summary>
    public class MetadataTestsViewModel : SchedulerViewModelBase, IViewModel
    {
        private ProgressBarItem _currentStep;

        /// <summary>
        /// The wizard step this view shows; the host sets it with the run's shared parameters.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set { _currentStep = value; OnPropertyChanged(() => CurrentStep); }
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
        }

        public void DisposeViewModel()
        {
            base.Dispose();
        }
    }
}
