/*
 * Static helpers that pick out KeyVal entries by key name and read their values, in predicate and
 * accessor pairs. Each Is...Key test matches one fixed upper-case name, and its Get...Value
 * returns that entry's Value unchanged as object. The pairs share no state, so they can be called
 * in any order.
 */
using System;
using System.Windows;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        private static bool IsPageKey(KeyVal k)
        {
            // Upper-casing the key first makes "page", "Page" and "PAGE" all match; a null Key
            // throws instead of returning false.
            return k.Key.ToUpper() == "PAGE";
        }

        private static object GetPageValue(KeyVal k)
        {
            // Returns Value whatever the key is, so the matching Is...Key test must pass first to
            // read the intended entry.
            return k.Value;
        }

        private static bool IsPagePathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGEPATH";
        }

        private static object GetPagePathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsPageNameKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGENAME";
        }

        private static object GetPageNameValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsContentUrlKey(KeyVal k)
        {
            // Only letter case is ignored; underscores must appear exactly as written.
            return k.Key.ToUpper() == "TABLEAU_CONTENT_URL";
        }

        private static object GetContentUrlValue(KeyVal k)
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

        private static bool IsUserIdKey(KeyVal k)
        {
            // A plain USER_ID key does not match here.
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
    }
}
