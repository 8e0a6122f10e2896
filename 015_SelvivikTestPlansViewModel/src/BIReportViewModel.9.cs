using Selvivik.CommonControls.Model.Report;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using Selvivik.Lib;
using System;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Matching upper-cases the key first, so "pageName" and "PAGENAME" both match. A null Key
        /// throws NullReferenceException. Every Is*Key helper below follows the same rule.
        /// </summary>
        private static bool IsPageNameKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGENAME";
        }

        /// <summary>
        /// Value is returned as stored, uncast. Each Get*Value helper leaves any conversion to the
        /// caller.
        /// </summary>
        private static object GetPageNameValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsRunFormatKey(KeyVal k)
        {
            return k.Key.ToUpper() == "RUNFORMAT";
        }

        private static object GetRunFormatValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsDashboardPathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "DASHBOARDPATH";
        }

        private static object GetDashboardPathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsDashboardPageKey(KeyVal k)
        {
            return k.Key.ToUpper() == "DASHBOARDPAGE";
        }

        private static object GetDashboardPageValue(KeyVal k)
        {
            return k.Value;
        }

        private bool IsSameActualUser(BIModel u)
        {
            // A null u throws.
            return u.ActualUserName == BIModel.ActualUserName;
        }

        private bool IsDefaultFormat(string f)
        {
            // Equals on string is ordinal and case-sensitive. A null f throws, while a null
            // DefaultFormat just gives false.
            return f.Equals(Settings.DefaultFormat);
        }

        private static bool IsPagePathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGEPATH";
        }

        private static object GetPagePathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsTableauContentUrlKey(KeyVal k)
        {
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
    }

}
