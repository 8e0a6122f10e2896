/*
 * Static helpers that test whether a KeyVal pair carries a given setting and read its value,
 * pairing each key test with a getter. Each test upper-cases Key and compares it with an
 * upper-case literal, so letter case never affects a match. The getters return Value as object,
 * without conversion.
 */
using Selvivik.Common.Helper;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// "sidType" and "SidType" both upper-case to "SIDTYPE" and match, but padded or
        /// differently spelled keys don't, and a null Key throws.
        /// </summary>
        private static bool IsSidTypeKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToString().ToUpper() == "SIDTYPE";
        }
        /// <summary>
        /// Every getter skips the key check, so call it only on a pair its predicate accepted.
        /// </summary>
        private static object GetSidTypeValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        private static object GetReportTypeValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        private static bool IsReportPathKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == "REPORTPATH";
        }
        private static object GetReportPathValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        private static bool IsUiObjectKey(Selvivik.Common.Helper.KeyVal k)
        {
            // The dot is part of the literal, so "ui.object" matches but "UI_OBJECT" does not.
            return k.Key.ToString().ToUpper() == "UI.OBJECT";
        }
        private static object GetUiObjectValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        private static bool IsPagePathKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == "PAGEPATH";
        }
        private static object GetPagePathValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        private static bool IsTableauContentUrlKey(Selvivik.Common.Helper.KeyVal k)
        {
            // Underscores must be present: "tableau_content_url" matches, while
            // "TableauContentUrl" does not.
            return k.Key.ToUpper() == "TABLEAU_CONTENT_URL";
        }
        private static object GetTableauContentUrlValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        private static bool IsProjectIdKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == "PROJECT_ID";
        }
        private static object GetProjectIdValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
    }
}
