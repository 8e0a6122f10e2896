using Selvivik.Common.Events;

namespace Selvivik.Entities
{
    public partial class TestPlan
    {
        /// <summary>
        /// Tells the application that work on this plan is busy or done (e.IsBusy).
        /// </summary>
        public void RaiseOnBusyCursorChanged(CommonEventArgs e)
        {
            EventsHandler.RaiseOnBusyCursorChanged(this, e);
        }
    }
}
