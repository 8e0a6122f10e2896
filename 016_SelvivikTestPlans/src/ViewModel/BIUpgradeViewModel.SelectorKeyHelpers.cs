/*
 * Static helpers pick a KeyVal's value by its key, clear the Is_Selected flag on view and column
 * selectors, or test a column selector for null. Each key test uppercases Key and compares it with
 * a fixed uppercase literal, so matching ignores case but not spelling or separators. Their
 * signatures fit predicate, projection and action delegates, and the numbered variants have
 * identical bodies. No state is kept between calls.
 */
using Selvivik.CommonControls.Model;
using Selvivik.Common.Helper;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Key must not be null, or ToUpper throws; "reportType" becomes "REPORTTYPE" and matches,
        /// while "Report_Type" does not.
        /// </summary>
        private static bool IsReportTypeKey(KeyVal k)
        {
            return k.Key.ToUpper() == "REPORTTYPE";
        }

        /// <summary>
        /// Returns Value as object without conversion.
        /// </summary>
        private static object SelectReportTypeValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsDashboardPathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "DASHBOARDPATH";
        }

        private static object SelectDashboardPathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsDashboardPageKey(KeyVal k)
        {
            return k.Key.ToUpper() == "DASHBOARDPAGE";
        }

        private static object SelectDashboardPageValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsReportNameKey(KeyVal k)
        {
            return k.Key.ToUpper() == "REPORTNAME";
        }

        private static object SelectReportNameValue(KeyVal k)
        {
            return k.Value;
        }


        /// <summary>
        /// Only clears the flag; nothing here sets it back.
        /// </summary>
        private static void ResetViewSelection1(ViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void ResetColumnSelection1(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void ResetColumnSelection2(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void ResetColumnSelection3(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        /// <summary>
        /// Lets null entries be filtered out before a reset reads Is_Selected, which would throw on
        /// null.
        /// </summary>
        private static bool IsColumnSelectorPresent1(ColumnViewSelector x)
        {
            return x != null;
        }

        private static void ResetViewSelection2(ViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void ResetColumnSelection4(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static bool IsPortalPathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PORTALPATH";
        }

        private static object SelectPortalPathValue(KeyVal k)
        {
            return k.Value;
        }

        /// <summary>
        /// Needs the whole key to be "PAGE"; "DashboardPage" fails because this is equality, not
        /// containment.
        /// </summary>
        private static bool IsPageKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGE";
        }

        private static object SelectPageValue(KeyVal k)
        {
            return k.Value;
        }

        private static void ResetViewSelection3(ViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void ResetColumnSelection5(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void ResetColumnSelection6(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void ResetColumnSelection7(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static bool IsColumnSelectorPresent2(ColumnViewSelector x)
        {
            return x != null;
        }

        private static void ResetViewSelection4(ViewSelector d)
        {
            d.Is_Selected = false;
        }

        private static void ResetColumnSelection8(ColumnViewSelector d)
        {
            d.Is_Selected = false;
        }

        /// <summary>
        /// Key is converted with ToString before uppercasing, so a key of "iDocId" matches.
        /// </summary>
        private static bool IsDocIdKey(KeyVal k)
        {
            return k.Key.ToString().ToUpper() == "IDOCID";
        }

        /// <summary>
        /// Like the other selectors, returns the raw Value of the matched entry.
        /// </summary>
        private static object SelectDocIdValue(KeyVal k)
        {
            return k.Value;
        }
    }
}
