/*
 * Static helpers that read Selvivik.Common.Helper.KeyVal pairs: one tests a key, two return the
 * pair's value.
 */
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
        private static bool IsPageNameKey(Selvivik.Common.Helper.KeyVal k)
        {
            // Upper-casing first makes "PageName" and "pagename" both match.
            return k.Key.ToUpper() == "PAGENAME";
        }


        private static object GetPageNameValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }


        /// <summary>
        /// Returns the stored value unchanged, just like GetPageNameValue.
        /// </summary>
        private static object GetPagePathValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }


    }
}
