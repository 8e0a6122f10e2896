using Selvivik.Entities;

namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// Tests on the main screen's tabs: the "Home" tab (recent plans) stays open for the whole
    /// session, every other tab holds a plan or a page opened on one.
    /// </summary>
    public static class UtilityMethods
    {
        public static bool IsOpenRecentTab(TabModel tab)
        {
            return tab != null && tab.Header == "Home";
        }

        public static bool IsTestPlanTab(TabModel tab)
        {
            return tab != null && !IsOpenRecentTab(tab);
        }
    }
}
