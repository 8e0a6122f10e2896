/*
 * Small helpers for finding a key/value entry named PAGENAME, reading its value, and matching a
 * model against the current actual user name.
 */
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
        private static bool IsPageNameKey(KeyVal k)
        {
            // Upper-casing the key makes the match ignore case, so "pageName" also counts.
            return k.Key.ToUpper() == "PAGENAME";
        }

        private static object GetPageNameValue(KeyVal k)
        {
            return k.Value;
        }







        /// <summary>
        /// The user name is compared with == on both sides, so the case must match exactly.
        /// </summary>
        private bool IsSameActualUser(BIModel u)
        {
            return u.ActualUserName == BIModel.ActualUserName;
        }









    }

}
