/*
 * Static predicate and selector pairs over KeyVal entries: each Is...Key method tests whether an
 * entry's Key equals one fixed name, and its matching Get...Value method returns that entry's
 * Value as an object. The methods keep no state, so they can be called in any order.
 */
using Selvivik.Data;
using System;
using System.Windows;
using System.Windows.Input;
using Selvivik.Lib;
using Selvivik.Entities;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.ChartView;
using Selvivik.Common.Helper;
using System.Xml.XPath;
using Selvivik.Common.Data;
using System.Windows.Media.Animation;
using BusinessObjects.DSWS.Session;
using Newtonsoft.Json;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        #region static methods
        private static bool IsWorkbookIdKey(KeyVal k)
        {
            // Upper-casing the key before comparing makes the match ignore case, so "workbook_id"
            // and "Workbook_Id" both match; a null Key throws a NullReferenceException here.
            return k.Key.ToUpper() == "WORKBOOK_ID";
        }
        private static object GetWorkbookIdValue(KeyVal k)
        {
            // The value is returned unchanged and untyped, leaving any conversion to the caller.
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
            // Unlike the four other key tests, this compares the key exactly as written, so
            // "sap_item_cuid" does not match.
            return k.Key == "SAP_ITEM_CUID";
        }
        private static object GetSapItemCuidValue(KeyVal k)
        {
            return k.Value;
        }
        #endregion
    }
}
