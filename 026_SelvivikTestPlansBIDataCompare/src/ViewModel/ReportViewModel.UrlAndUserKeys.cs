/*
 * Static predicates and selectors over KeyVal pairs: two test a pair's key against a fixed name
 * regardless of case, and four return the pair's Value as object.
 */
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using System;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {

        private static object SelectUiObjectValue(KeyVal k)
        {
            return k.Value;
        }

        private static object SelectPagePathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsContentUrlKey(KeyVal k)
        {
            // Upper-casing the key makes the match case-insensitive, so "tableau_content_url" also
            // matches; a null Key throws.
            return k.Key.ToUpper() == "TABLEAU_CONTENT_URL";
        }

        private static object SelectContentUrlValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsUserIdKey(KeyVal k)
        {
            // Same case-insensitive rule as the content URL check, so "Tab_User_Id" matches.
            return k.Key.ToUpper() == "TAB_USER_ID";
        }

        private static object SelectUserIdValue(KeyVal k)
        {
            return k.Value;
        }

    }
}
