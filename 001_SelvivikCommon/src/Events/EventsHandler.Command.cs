using System;

namespace Selvivik.Common.Events
{
    public partial class EventsHandler
    {
        /// <summary>A screen asks for a window's command (the window type in Id), e.g. saving edited parameters.</summary>
        public static event EventHandler<CommonEventArgs> OnCommandEvent;

        public static void RaiseCommandEvent(int windowType, CommonEventArgs eventArgs)
        {
            if (OnCommandEvent != null)
                OnCommandEvent(windowType, eventArgs);
        }
    }
}
