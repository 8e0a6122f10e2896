/*
 * Static predicate and selector pairs over KeyVal entries, one pair per key name: each Is…Key
 * method upper-cases the entry's Key and compares it with a fixed upper-case name, and the
 * matching Get…Value returns that entry's Value unchanged as object. The methods keep no state, so
 * they can be applied in any order.
 */
using System;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using Microsoft.PowerBI.Api.Models;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        private static bool IsReportPathKey(KeyVal k)
        {
            // Upper-casing first makes the match case-insensitive, so "reportPath" and
            // "ReportPath" both equal "REPORTPATH"; Key must be non-null.
            return k.Key.ToUpper() == "REPORTPATH";
        }

        private static object GetReportPathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsUiObjectKey(KeyVal k)
        {
            // The dot is part of the name, so "ui.object" matches but "ui_object" does not.
            return k.Key.ToString().ToUpper() == "UI.OBJECT";
        }

        private static object GetUiObjectValue(KeyVal k)
        {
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
            // Only the whole key matches: "project_id_2" upper-cases to "PROJECT_ID_2" and fails.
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
    }
}
