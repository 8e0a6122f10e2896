/*
 * Static key tests and value getters over KeyVal pairs pick out report, page and portal settings,
 * with each getter returning Value as object. The tests normalise keys differently: some only
 * upper-case, others trim and lower-case, so only the latter tolerate surrounding spaces.
 */
using System;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Controls.Browser;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Microsoft.Practices.Prism.Commands;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Linq.Expressions;
using Telerik.Windows.Data;
namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
	public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
	{
		/// <summary>
		/// Upper-casing makes the match case-insensitive, but there is no trimming, so "
		/// ReportPath" fails; a null Key throws.
		/// </summary>
		private static bool IsReportPathKey(KeyVal k)
		{
			return k.Key.ToUpper() == "REPORTPATH";
		}

		private static object ReportPathValue(KeyVal k)
		{
			return k.Value;
		}

		private static object RunFormatValue(KeyVal k)
		{
			return k.Value;
		}

		/// <summary>
		/// Key passes through ToString before upper-casing, so "ui.Object" matches.
		/// </summary>
		private static bool IsUiObjectKey(KeyVal k)
		{
			return k.Key.ToString().ToUpper() == "UI.OBJECT";
		}

		private static object UiObjectValue(KeyVal k)
		{
			return k.Value;
		}

		private static bool IsSecondRunFormatKey(KeyVal k)
		{
			return k.Key.ToUpper() == "RUNFORMAT";
		}

		private static object SecondRunFormatValue(KeyVal k)
		{
			return k.Value;
		}

		private static bool IsPortalPathKey(KeyVal k)
		{
			// Trimming first lets " PortalPath " match.
			return k.Key.Trim().ToLower() == "portalpath";
		}

		private static object PortalPathValue(KeyVal k)
		{
			return k.Value;
		}

		private static bool IsPageKey(KeyVal k)
		{
			return k.Key.Trim().ToLower() == "page";
		}

		private static object PageValue(KeyVal k)
		{
			return k.Value;
		}

		/// <summary>
		/// Like the report path test, this does no trimming.
		/// </summary>
		private static bool IsPagePathKey(KeyVal k)
		{
			return k.Key.ToUpper() == "PAGEPATH";
		}

		private static object PagePathValue(KeyVal k)
		{
			return k.Value;
		}
	}
}
