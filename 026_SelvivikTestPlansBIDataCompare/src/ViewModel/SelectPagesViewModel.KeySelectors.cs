/*
 * Pairs a predicate with a value getter for each of seven key names, so code in this partial class
 * can find a KeyVal by name and read its Value. Each predicate upper-cases the key and compares it
 * with a fixed upper-case name, so matching ignores case. Each getter returns Value unchanged as
 * an object.
 */
using log4net;
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.CommonControls;
using Selvivik.Common.Helper;
using System.Windows.Threading;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// A key of "SidType" or "sidtype" becomes "SIDTYPE" and matches; a null k or null Key
        /// throws NullReferenceException instead of returning false.
        /// </summary>
        private static bool IsSidTypeKey(KeyVal k)
        {
            return k.Key.ToString().ToUpper() == "SIDTYPE";
        }

        /// <summary>
        /// Returns Value whatever the key is, so only pairing it with IsSidTypeKey limits it to the
        /// SIDTYPE entry.
        /// </summary>
        private static object GetSidTypeValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsReportTypeKey(KeyVal k)
        {
            return k.Key.ToUpper() == "REPORTTYPE";
        }

        private static object GetReportTypeValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsReportPathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "REPORTPATH";
        }

        private static object GetReportPathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsUiObjectKey(KeyVal k)
        {
            // The dot is part of the name, so only "ui.object" in some casing matches.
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
            return k.Key.ToUpper() == "PROJECT_ID";
        }

        private static object GetProjectIdValue(KeyVal k)
        {
            return k.Value;
        }
    }

}
