using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Called once the run view and its bindings are loaded: reads the plan and its settings
        /// from the current step and loads the test cases.
        /// </summary>
        public void OnViewModelLoaded()
        {
            // The Stop button and the plan's tab closing are heard through the application events,
            // once per view model.
            Selvivik.Common.Events.EventsHandler.OnStopTestRun -= EventsHandler_OnStopTestRun;
            Selvivik.Common.Events.EventsHandler.OnStopTestRun += EventsHandler_OnStopTestRun;
            Selvivik.Common.Events.EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            Selvivik.Common.Events.EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
            ExecuteLoaded(null);
        }
    }
}
