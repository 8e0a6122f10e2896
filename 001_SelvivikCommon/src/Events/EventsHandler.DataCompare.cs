using System;

namespace Selvivik.Common.Events
{
    public partial class EventsHandler
    {
        /// <summary>A save of data-compare test cases ended: the busy indicator of the page (Data, or null for all) goes off.</summary>
        public static event EventHandler<CommonEventArgs> OnBusyIndicatorOnOff;

        /// <summary>Test cases were saved: the pager shows the page of the test case (Data).</summary>
        public static event EventHandler<CommonEventArgs> OnShowRelevantPageinPager;

        public static void RaiseBusyIndicatorOnOff(object sender, CommonEventArgs eventArgs)
        {
            if (OnBusyIndicatorOnOff != null)
                OnBusyIndicatorOnOff(sender, eventArgs);
        }

        public static void RaiseShowRelevantPageinPager(object sender, CommonEventArgs eventArgs)
        {
            if (OnShowRelevantPageinPager != null)
                OnShowRelevantPageinPager(sender, eventArgs);
        }

        /// <summary>A data-compare test case moved to another of its steps (Id: the test case, Tag: the step).</summary>
        public static event EventHandler<CommonEventArgs> OnDCStepChanged;

        public static void RaiseOnDCStepChanged(object sender, CommonEventArgs eventArgs)
        {
            if (OnDCStepChanged != null)
                OnDCStepChanged(sender, eventArgs);
        }
    }
}
