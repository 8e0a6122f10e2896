using Selvivik.Common.Events;

namespace Selvivik.Lib
{
    public partial class SchedulerViewModelBase
    {
        /// <summary>
        /// A browser of the plan's browser pool was opened or closed (args.Action, args.Message is
        /// its id); here it does nothing.
        /// </summary>
        protected virtual void HandleCustomMessageCallBack(object sender, CustomDelegateArgs args)
        {
        }
    }
}
