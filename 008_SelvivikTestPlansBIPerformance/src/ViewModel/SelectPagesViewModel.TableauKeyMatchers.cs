/*
 * Static predicate and selector pairs over KeyVal entries: each predicate tests whether an entry's
 * Key names one field, and its partner returns that entry's Value unchanged as object.
 */
using System;
using Selvivik.Lib;
using Selvivik.Entities;
using Selvivik.Common.Helper;
using System.Windows.Input;
using Newtonsoft.Json;
using System.Security;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.Commands;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// The Key is upper-cased before comparing, so "tableau_content_url" also matches; a null
        /// Key throws NullReferenceException here and in the other upper-casing predicates.
        /// </summary>
        private static bool IsContentUrlKey(KeyVal k)
        {
            return k.Key.ToUpper() == "TABLEAU_CONTENT_URL";
        }

        private static object GetContentUrlValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsProjectIdKey(KeyVal k)
        {
            // ToUpper uses the current culture, so under a Turkish culture a lowercase
            // "project_id" becomes "PROJECT_İD" and does not match.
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

        private static bool IsUserIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "TAB_USER_ID";
        }

        private static object GetUserIdValue(KeyVal k)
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

        /// <summary>
        /// Expects "SITEID" with no underscore, so "SITE_ID" does not match.
        /// </summary>
        private static bool IsSiteIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "SITEID";
        }

        private static object GetSiteIdValue(KeyVal k)
        {
            return k.Value;
        }

        /// <summary>
        /// Unlike the others, compares without upper-casing, so only the exact "SAP_ITEM_CUID"
        /// matches and "sap_item_cuid" does not.
        /// </summary>
        private static bool IsItemCuidKey(KeyVal k)
        {
            return k.Key == "SAP_ITEM_CUID";
        }

        private static object GetItemCuidValue(KeyVal k)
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
