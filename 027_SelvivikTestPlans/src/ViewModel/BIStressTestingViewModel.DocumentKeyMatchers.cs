/*
 * Pairs of static helpers pick entries out of KeyVal lists by key name: each Is... test
 * upper-cases the entry's Key and compares it with one fixed upper-case name, and the matching
 * Get... returns that entry's Value as a plain object. A caller can test an entry with one method
 * of a pair and then read it with the other; none of the helpers keep state.
 */
using System;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Xml.Serialization;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.ViewModel;
using Selvivik.Data;
using System.Windows.Input;
using Telerik.Windows.Data;
using System.Web;
namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Upper-casing before the compare makes "iDocId", "IDOCID" and "idocid" all match; a null
        /// Key throws instead of returning false.
        /// </summary>
        private static bool IsDocIdKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToString().ToUpper().ToString() == "IDOCID";
        }

        private static object GetDocIdValue(Selvivik.Common.Helper.KeyVal k)
        {
            // The value comes back with no conversion or null check, so callers cast it
            // themselves.
            return k.Value;
        }

        private static bool IsSidTypeKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToString().ToUpper().ToString() == "SIDTYPE";
        }

        private static object GetSidTypeValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }

        private static bool IsReportTypeKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == "REPORTTYPE";
        }

        private static object GetReportTypeValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }

        private static bool IsReportPathKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == "REPORTPATH";
        }

        private static object GetReportPathValue(Selvivik.Common.Helper.KeyVal k)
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

        private static bool IsUiObjectKey(Selvivik.Common.Helper.KeyVal k)
        {
            // The dot is part of the name, so only the whole key "UI.OBJECT" in any letter case
            // matches, not "UI" or "OBJECT" alone.
            return k.Key.ToString().ToUpper().ToString() == "UI.OBJECT";
        }

        private static object GetUiObjectValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }

        private static bool IsRunFormatEntry(Selvivik.Common.Helper.KeyVal k)
        {
            // Compares against the same "RUNFORMAT" name as IsRunFormatKey, so both tests accept
            // the same entries.
            return k.Key.ToUpper() == "RUNFORMAT";
        }

        private static object GetRunFormatEntryValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
    }
}
