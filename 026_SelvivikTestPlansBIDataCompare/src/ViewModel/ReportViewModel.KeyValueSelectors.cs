/*
 * Holds static key tests and value selectors for KeyVal pairs. Each Is…Key method checks a pair's
 * Key against one fixed name. Each Select…Value method returns the pair's Value as an object.
 */
using BusinessObjects.DSWS.Session;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using System;
using System.Data.SqlTypes;
using System.Windows;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
	public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
	{

		/// <summary>
		/// Returns Value as-is, with no conversion, as every selector here does.
		/// </summary>
		private static object SelectProjectIdValue(KeyVal k)
		{
			return k.Value;
		}

		private static object SelectWorkbookIdValue(KeyVal k)
		{
			return k.Value;
		}

		private static bool IsTabUserIdKey(KeyVal k)
		{
			// Key is upper-cased before the compare, so "tab_user_id" and "Tab_User_Id" both
			// match; a null Key throws rather than returning false.
			return k.Key.ToUpper() == "TAB_USER_ID";
		}

		private static object SelectTabUserIdValue(KeyVal k)
		{
			return k.Value;
		}

		private static bool IsViewIdKey(KeyVal k)
		{
			return k.Key.ToUpper() == "VIEW_ID";
		}

		private static object SelectViewIdValue(KeyVal k)
		{
			return k.Value;
		}

		private static bool IsSiteIdKey(KeyVal k)
		{
			return k.Key.ToUpper() == "SITEID";
		}

		private static object SelectSiteIdValue(KeyVal k)
		{
			return k.Value;
		}

		private static bool IsSapItemCuidKey(KeyVal k)
		{
			// Unlike the other key tests, this compare is case-sensitive, so "sap_item_cuid" does
			// not match.
			return k.Key == "SAP_ITEM_CUID";
		}

		private static object SelectSapItemCuidValue(KeyVal k)
		{
			return k.Value;
		}

		private static bool IsModelTypeKey(KeyVal k)
		{
			return k.Key.ToUpper() == "MODEL_TYPE";
		}

		private static object SelectModelTypeValue(KeyVal k)
		{
			return k.Value;
		}

        private static bool IsPageNameKey(KeyVal k)
        {
            // The constant has no underscore, so a key "PAGE_NAME" does not match.
            return k.Key.ToUpper() == "PAGENAME";
        }

        private static object SelectPageNameValue(KeyVal k)
        {
            return k.Value;
        }

        private static object SelectRunFormatValue(KeyVal k)
        {
            return k.Value;
        }
    }
}
