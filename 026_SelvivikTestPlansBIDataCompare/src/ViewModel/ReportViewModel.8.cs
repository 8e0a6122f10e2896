using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using System;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Predicate/selector pairs for picking report settings out of KeyVal lists. Keys are
        /// compared by upper-casing with ToUpper, which follows the current culture, so a key such
        /// as "ui.object" or "Pageपथ" may compare differently under some cultures.
        /// </summary>
        private static bool IsUiObjectKey(KeyVal k)
        {
            // Unlike the other predicates, this one calls ToString on Key first; a null Key throws
            // here just as in the others.
            return k.Key.ToString().ToUpper() == "UI.OBJECT";
        }

        /// <summary>
        /// Selectors return Value as object, so callers must cast to the type they expect.
        /// </summary>
        private static object SelectUiObjectValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsPagePathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGEPATH";
        }

        private static object SelectPagePathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsContentUrlKey(KeyVal k)
        {
            return k.Key.ToUpper() == "TABLEAU_CONTENT_URL";
        }

        private static object SelectContentUrlValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsProjectIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PROJECT_ID";
        }

        private static object SelectProjectIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsWorkbookIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "WORKBOOK_ID";
        }

        private static object SelectWorkbookIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsUserIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "TAB_USER_ID";
        }

        private static object SelectUserIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsViewIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "VIEW_ID";
        }

        private static object SelectViewIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsSiteIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "SITEID";
        }

        private static object SelectSiteIdValue(KeyVal k)
        {
            return k.Value;
        }
    }
}
