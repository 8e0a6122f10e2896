using System;

namespace Selvivik.Common.Events
{
    public partial class EventsHandler
    {
        /// <summary>
        /// A plan screen (run, run history, statistics) offered to the host as a tab: Data holds the
        /// control, Tag tells which screen it is, Plan the test plan.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnExpandedBITabModelViewModels;

        /// <summary>
        /// Asks the host to select the tab named by Tag.
        /// </summary>
        public static event EventHandler<CommonEventArgs> OnChangeTabControlSelectedItem;

        public static void RaiseOnExpandedBITabModelViewModels(object sender, CommonEventArgs eventArgs)
        {
            if (OnExpandedBITabModelViewModels != null)
                OnExpandedBITabModelViewModels(sender, eventArgs);
        }

        public static void RaiseOnChangeTabControlSelectedItem(object sender, CommonEventArgs eventArgs)
        {
            if (OnChangeTabControlSelectedItem != null)
                OnChangeTabControlSelectedItem(sender, eventArgs);
        }
    }
}
