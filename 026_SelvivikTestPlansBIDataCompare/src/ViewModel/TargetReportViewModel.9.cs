namespace Selvivik.TestPlans.BIDataCompare.ViewModel;

using System;
using System.Security;
using System.Windows;
using System.Windows.Input;

using Selvivik.Common.Helper;
using Selvivik.Entities;
using Selvivik.Common.Data;
using Snowflake.Data.Client;
using Selvivik.Common;

public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
{
        /// <summary>
        /// Matches only the key "UI.OBJECT", compared after ToUpper, so "ui.object" or "Ui.Object"
        /// also match. ToUpper uses the current culture, so on a Turkish locale a lower-case "i"
        /// becomes a dotted capital and the key no longer matches. A null Key throws.
        /// </summary>
        private static bool IsUiObjectKey(KeyVal k)
            {
                return k.Key.ToString().ToUpper()=="UI.OBJECT";
            }

        /// <summary>
        /// Returns the raw Value without conversion, so callers get whatever object was stored,
        /// null included. The other Select helpers do the same.
        /// </summary>
        private static object SelectUiObjectValue(KeyVal k)
            {
                return k.Value;
            }
        /// <summary>
        /// Same case-insensitive match as the UI object key, on "PAGEPATH" with no separator.
        /// </summary>
        private static bool IsPagePathKey(KeyVal k)
            {
                return k.Key.ToUpper()=="PAGEPATH";
            }
        
        private static object SelectPagePathValue(KeyVal k)
            {
                return k.Value;
            }
        /// <summary>
        /// The key must be written with underscores exactly as shown. "TableauContentUrl" without
        /// underscores does not match.
        /// </summary>
        private static bool IsTableauContentUrlKey(KeyVal k)
            {
                return k.Key.ToUpper()=="TABLEAU_CONTENT_URL";
            }
        
        private static object SelectTableauContentUrlValue(KeyVal k)
            {
                return k.Value;
            }
        private static bool IsProjectIdKey(KeyVal k)
            {
                return k.Key.ToUpper()=="PROJECT_ID";
            }
        
        private static object SelectProjectIdValue(KeyVal k)
            {
                return k.Value;
            }
        private static bool IsWorkbookIdKey(KeyVal k)
            {
                return k.Key.ToUpper()=="WORKBOOK_ID";
            }
        
        private static object SelectWorkbookIdValue(KeyVal k)
            {
                return k.Value;
            }
        private static bool IsTabUserIdKey(KeyVal k)
            {
                return k.Key.ToUpper()=="TAB_USER_ID";
            }
        
        private static object SelectTabUserIdValue(KeyVal k)
            {
                return k.Value;
            }
        private static bool IsViewIdKey(KeyVal k)
            {
                return k.Key.ToUpper()=="VIEW_ID";
            }
        
        private static object SelectViewIdValue(KeyVal k)
            {
                return k.Value;
            }
        /// <summary>
        /// Unlike the other ID keys, this one has no underscore: "SITEID" matches but "SITE_ID"
        /// does not.
        /// </summary>
        private static bool IsSiteIdKey(KeyVal k)
            {
                return k.Key.ToUpper()=="SITEID";
            }
        
        private static object SelectSiteIdValue(KeyVal k)
            {
                return k.Value;
            }
}
