using System;

namespace Selvivik.Common.Events
{
    public partial class EventsHandler
    {
        /// <summary>A data-compare test case moved to another of its steps (Id: the test case, Tag: the step).</summary>
        public static event EventHandler<CommonEventArgs> OnDCStepChanged;

        public static void RaiseOnDCStepChanged(object sender, CommonEventArgs eventArgs)
        {
            if (OnDCStepChanged != null)
                OnDCStepChanged(sender, eventArgs);
        }
    }
}
