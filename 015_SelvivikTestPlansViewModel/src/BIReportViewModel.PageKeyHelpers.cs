/*
 * Static predicates that match a KeyVal's key name against fixed names, ignoring case, plus
 * accessors that return its Value as is. They share no state and can be called in any order.
 */
using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using Microsoft.CSharp.RuntimeBinder;
using System.IO.Compression;
using System.Web;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Lib;



namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {



        private static bool IsUiObjectKey(Selvivik.Common.Helper.KeyVal k)
        {
            // The key is not trimmed, so " ui.object" with a leading space does not match.
            return k.Key.ToString().ToUpper() == "UI.OBJECT";
        }

        private static object GetUiObjectValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }



        private static bool IsPortalPathKey(Selvivik.Common.Helper.KeyVal k)
        {
            // Trimmed before comparing, so " PortalPath " matches.
            return k.Key.Trim().ToLower() == "portalpath";
        }


        private static bool IsPageKey(Selvivik.Common.Helper.KeyVal k)
        {
            // Matches the exact name "page" only, so "pagepath" is not caught here.
            return k.Key.Trim().ToLower() == "page";
        }






        private static bool IsPagePathKey(Selvivik.Common.Helper.KeyVal k)
        {
            // Unlike IsPageKey, the key is not trimmed, so "PagePath " fails.
            return k.Key.ToUpper() == "PAGEPATH";
        }

        private static object GetPagePathValue(Selvivik.Common.Helper.KeyVal k)
        {
            // Returned as an untyped object without conversion.
            return k.Value;
        }
    }

}
