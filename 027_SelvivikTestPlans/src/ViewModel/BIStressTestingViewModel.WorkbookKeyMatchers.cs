/*
 * Static helpers that recognise a KeyVal entry by its key name and return its value, one pair for
 * each setting: portal path, page, page path, Tableau content URL, project id, workbook id and
 * user id. Each matcher casts Key to string and compares it case-insensitively against a fixed
 * name. Each getter returns Value as an untyped object with no check or conversion, so the matcher
 * alone decides which entry is read.
 */
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Lower-cases and trims, so " PortalPath " matches; a null or non-string key makes the
        /// cast yield null and the call throws.
        /// </summary>
        private static bool IsPortalPathKey(KeyVal k)
        {
            return ((k.Key as string).ToLower().Trim() == "portalpath");
        }

        private static object GetPortalPathValue(KeyVal k)
        {
            return k.Value;
        }

        /// <summary>
        /// Trims and lower-cases like IsPortalPathKey, so " Page" also matches.
        /// </summary>
        private static bool IsPageKey(KeyVal k)
        {
            return ((k.Key as string).ToLower().Trim() == "page");
        }

        private static object GetPageValue(KeyVal k)
        {
            return k.Value;
        }

        /// <summary>
        /// Upper-cases without trimming, so "pagepath" matches but "PagePath " does not; each
        /// matcher below follows this rule.
        /// </summary>
        private static bool IsPagePathKey(KeyVal k)
        {
            return ((k.Key as string).ToUpper() == "PAGEPATH");
        }

        private static object GetPagePathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsTableauContentUrlKey(KeyVal k)
        {
            return ((k.Key as string).ToUpper() == "TABLEAU_CONTENT_URL");
        }

        private static object GetTableauContentUrlValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsProjectIdKey(KeyVal k)
        {
            return ((k.Key as string).ToUpper() == "PROJECT_ID");
        }

        private static object GetProjectIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsWorkbookIdKey(KeyVal k)
        {
            return ((k.Key as string).ToUpper() == "WORKBOOK_ID");
        }

        private static object GetWorkbookIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsTabUserIdKey(KeyVal k)
        {
            return ((k.Key as string).ToUpper() == "TAB_USER_ID");
        }

        /// <summary>
        /// Returns Value as stored, which may be null, like every getter here.
        /// </summary>
        private static object GetTabUserIdValue(KeyVal k)
        {
            return k.Value;
        }
    }
}
