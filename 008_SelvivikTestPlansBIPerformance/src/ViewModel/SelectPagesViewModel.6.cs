using Selvivik.Lib;
using Selvivik.Entities;
using System;
using System.Dynamic;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Matching ignores case because the key is upper-cased first, so "pageName" and "PAGENAME"
        /// both match; every Is...Key method below follows this rule. Key must not be null, or
        /// ToUpper throws.
        /// </summary>
        private static bool IsPageNameKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == "PAGENAME";
        }


        /// <summary>
        /// Returns the value as it is stored, with no conversion, as does every Get...Value method
        /// below.
        /// </summary>
        private static object GetPageNameValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }


        private static bool IsRunFormatKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == "RUNFORMAT";
        }


        private static object GetRunFormatValue(Selvivik.Common.Helper.KeyVal k)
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


        /// <summary>
        /// Only the full key, prefix included, matches, so a bare "CONTENT_URL" key does not.
        /// </summary>
        private static bool IsContentUrlKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == "TABLEAU_CONTENT_URL";
        }


        private static object GetContentUrlValue(Selvivik.Common.Helper.KeyVal k)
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


        private static bool IsWorkbookIdKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == "WORKBOOK_ID";
        }


        private static object GetWorkbookIdValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }


        /// <summary>
        /// This key also carries a prefix, so "USER_ID" alone does not match.
        /// </summary>
        private static bool IsUserIdKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == "TAB_USER_ID";
        }


        private static object GetUserIdValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }


        private static bool IsViewIdKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == "VIEW_ID";
        }


        private static object GetViewIdValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
    }
}
