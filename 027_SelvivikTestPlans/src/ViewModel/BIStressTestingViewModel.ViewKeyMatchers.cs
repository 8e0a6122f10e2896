/*
 * Five pairs of static helpers each recognise one KeyVal entry by its key name and return its
 * Value unchanged as an object. Each predicate tests only the key, and its paired getter does no
 * checking of its own.
 */
using System;
using System.Windows;

using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Lib;
using Selvivik.Data;
using Selvivik.Entities;
using Microsoft.Win32;
using Microsoft.CSharp.RuntimeBinder;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {






        private static bool IsViewIdKey(KeyVal k)
        {
            // Upper-casing first makes this match case-insensitive, so "view_id" and "View_Id"
            // both match; a null Key throws here.
            return k.Key.ToUpper() == "VIEW_ID";
        }

        private static object GetViewIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsSiteIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "SITEID";
        }

        private static object GetSiteIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsSapItemCuidKey(KeyVal k)
        {
            // Unlike the other predicates, this comparison is exact and case-sensitive, so
            // "sap_item_cuid" does not match.
            return k.Key == "SAP_ITEM_CUID";
        }

        private static object GetSapItemCuidValue(KeyVal k)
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

        private static bool IsPageNameKey(KeyVal k)
        {
            // After upper-casing, "PageName" and "pagename" both match.
            return k.Key.ToUpper() == "PAGENAME";
        }

        private static object GetPageNameValue(KeyVal k)
        {
            return k.Value;
        }
    }
}
