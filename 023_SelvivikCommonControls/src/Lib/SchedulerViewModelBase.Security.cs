using Selvivik.Common.Events;

namespace Selvivik.Lib
{
    public partial class SchedulerViewModelBase
    {
        /// <summary>
        /// The step's own start-up, run by the view model once its view is loaded; here it does
        /// nothing.
        /// </summary>
        protected virtual void InitilizeViewModel()
        {
        }

        /// <summary>
        /// A benchmark row of the plan was edited (its description); here it does nothing.
        /// </summary>
        protected virtual void OnUpdateBenchmark(CommonEventArgs args)
        {
        }
    }
}
