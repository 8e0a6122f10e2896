/*
 * Static helper pairs test a Selvivik.Common.Helper.KeyVal entry for one fixed key name and return
 * its value. They cover report path, UI object, page path, Tableau content URL, project, workbook
 * and Tableau user id. Each test upper-cases the key and compares it to an upper-case literal, so
 * letter case is ignored, and each getter returns the stored value unchanged as object.
 */
using System;
using Selvivik.Common;
using Selvivik.Common.Data;

using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Documents.Spreadsheet.Model;
using System.Windows;
using Selvivik.CommonControls;
using Telerik.Windows.Data;
using System.Resources;
using Microsoft.PowerBI.Api.Models;
using System.IO.MemoryMappedFiles;
using System.Dynamic;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Matches "ReportPath", "reportpath" or any other casing; a null Key throws instead of
        /// returning false.
        /// </summary>
        private static Boolean IsReportPathKey(Selvivik.Common.Helper.KeyVal k)
        {
            // ToUpper follows the current culture's casing rules, so the literal must stay fully
            // upper-case to match.
            return k.Key.ToUpper() == ("REPORTPATH");
        }
        private static object GetReportPathValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        private static Boolean IsUiObjectKey(Selvivik.Common.Helper.KeyVal k)
        {
            // Passing the key through ToString before upper-casing gives the same comparison as
            // the other tests, so "ui.Object" matches.
            return k.Key.ToString()
                .ToUpper() == ("UI.OBJECT");
        }
        /// <summary>
        /// Does no key check of its own, so it pairs with IsUiObjectKey.
        /// </summary>
        private static object GetUiObjectValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        private static Boolean IsPagePathKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == ("PAGEPATH");
        }
        private static object GetPagePathValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        /// <summary>
        /// Underscores are compared exactly, so "Tableau-Content-Url" does not match.
        /// </summary>
        private static Boolean IsTableauContentUrlKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == ("TABLEAU_CONTENT_URL");
        }
        private static object GetTableauContentUrlValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        private static Boolean IsProjectIdKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == ("PROJECT_ID");
        }
        private static object GetProjectIdValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        private static Boolean IsWorkbookIdKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == ("WORKBOOK_ID");
        }
        private static object GetWorkbookIdValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
        /// <summary>
        /// The literal is TAB_USER_ID, so a key named TABLEAU_USER_ID does not match.
        /// </summary>
        private static Boolean IsTableauUserIdKey(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Key.ToUpper() == ("TAB_USER_ID");
        }
        private static object GetTableauUserIdValue(Selvivik.Common.Helper.KeyVal k)
        {
            return k.Value;
        }
    }
}
