/*
 * Static predicate and getter pairs for KeyVal entries, each Is...Key method matching one key name
 * and its Get...Value partner returning that entry's Value unchanged as object, a shape suited to
 * filtering a key list and then projecting the matched values.
 */
using Selvivik.Common.Helper;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        private static bool IsTableauContentUrlKey(KeyVal k)
        {
            // Upper-casing the key first makes the match ignore case, so "tableau_content_url"
            // also matches; a null Key fails on the ToUpper call rather than returning false.
            return k.Key.ToUpper() == "TABLEAU_CONTENT_URL";
        }

        private static object GetTableauContentUrlValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsProjectIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PROJECT_ID";
        }

        private static object GetProjectIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsWorkbookIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "WORKBOOK_ID";
        }

        private static object GetWorkbookIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsTabUserIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "TAB_USER_ID";
        }

        private static object GetTabUserIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsViewIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "VIEW_ID";
        }

        private static object GetViewIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsSiteIdKey(KeyVal k)
        {
            // The expected name has no underscore, so "Site_Id" does not match.
            return k.Key.ToUpper() == "SITEID";
        }

        private static object GetSiteIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsSapItemCuidKey(KeyVal k)
        {
            // No ToUpper here, so only the exact upper-case spelling matches and "sap_item_cuid"
            // is rejected.
            return k.Key == "SAP_ITEM_CUID";
        }

        private static object GetSapItemCuidValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsModelTypeKey(KeyVal k)
        {
            return k.Key.ToUpper() == "MODEL_TYPE";
        }

        private static object GetModelTypeValue(KeyVal k)
        {
            return k.Value;
        }
    }
}
