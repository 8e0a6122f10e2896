/*
 * Builds the Selenium step table that drives a browser through a Tableau worksheet for either the
 * source or the target side of a data comparison, and handles browser commands and browser-closed
 * events. GetSeleniumStepsForRun picks that side's settings, copies in the viz launch steps, then
 * appends script steps for parameters, filters, marks and finally the data download. Each change
 * is a pair of steps: a runScript that clears a window flag and runs the change, then a
 * runScriptAndWait that returns that flag. When the browser pool reports that a browser closed,
 * browser selections are reset on the application dispatcher.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
	public partial class RunTestCaseViewModel : SchedulerViewModelBase, IViewModel
	{
		private TestPlan _testPlan = new TestPlan();

		private BIModel _bIModel_One = new BIModel();

		private BIModel _bIModel_Two = new BIModel();

		private DBModel _dbModel = new DBModel();

		private bool _isRunEnable = true;

		private DBHelper_New dbhleper_new = new DBHelper_New();

		public RunTestCaseViewModel()
		{
		}

		/// <summary>
		/// reportType "SOURCE_REPORT" selects the source settings and any other value selects the
		/// target. The returned table has Selenium_Scripts' columns, and each row holds a command,
		/// a script and a third value that is either a status message or a wait or result label.
		/// </summary>
		private DataTable GetSeleniumStepsForRun(BIModel model, string reportType, string sheetParams)
		{
			bool result = false;
			DataTable dataTable = model.Selenium_Scripts.Clone();
			// The worksheet name is the last '/' segment of the path, so "site/views/Sales" gives
			// "Sales".
			string text = ((!(reportType == "SOURCE_REPORT")) ? DataCompare_Model.Target_Path.Split('/').Last() : DataCompare_Model.Source_Path.Split('/').Last());
			List<TableauParameter> list = ((!(reportType == "SOURCE_REPORT")) ? DataCompare_Model.TargetParametersCollection : DataCompare_Model.SourceParametersCollection);
			byte[] bArr = ((!(reportType == "SOURCE_REPORT")) ? DataCompare_Model.TargetFiltersData : DataCompare_Model.SourceFiltersData);
			byte[] bArr2 = ((!(reportType == "SOURCE_REPORT")) ? DataCompare_Model.TargetMarksData : DataCompare_Model.SourceMarksData);
			string target_SAP_REPORT_CUID = ((!(reportType == "SOURCE_REPORT")) ? DataCompare_Model.Target_SAP_REPORT_CUID : DataCompare_Model.Source_SAP_REPORT_CUID);
			int result2;
			// Holds whichever side's CUID was chosen. A non-numeric value becomes "0", so "123"
			// stays "123" and "AbC" becomes "0".
			bool result3 = int.TryParse(target_SAP_REPORT_CUID, out result2);
			target_SAP_REPORT_CUID = (result3 ? target_SAP_REPORT_CUID : "0");
			string text2 = ((!(reportType == "SOURCE_REPORT")) ? DataCompare_Model.Target_Parameters : DataCompare_Model.Source_Parameters);
			bool flag = ((!(reportType == "SOURCE_REPORT")) ? DataCompare_Model.RefreshTargetReportData : DataCompare_Model.RefreshSourceReportData);
			// A row limit of zero or less falls back to the MaxRowsCount setting. If that does not
			// parse, TryParse leaves the limit at 0.
			int result4 = Settings.DisplayRowsCount;
			if (result4 <= 0)
			{
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out result4);
			}

			// If the setting does not parse, the flag stays false. When it is true, "A%2FB"
			// becomes "A/B".
			bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out result);
			if (result)
			{
				text = text.Replace("%2F", "/").Replace("%5C", "\\");
			}

			text = SeleniumDriverPool.Modify_names(text);
			TableauDataService tableauDataService = new TableauDataService();
			TableauJSApiManager tableauJSApiManager = new TableauJSApiManager();
			string text3 = tableauDataService.ConstructDashboardUrl(model) + sheetParams.TrimStart('&');
			TableauInitializationParameters parameters = new TableauInitializationParameters(text3)
			{
				WorksheetName = SeleniumDriverPool.Modify_names(text),
				MaxRows = result4,
				DataSetType = DataCompare_Model.Data_ResultSet.ToString(),
				RefreshData = flag
			};
			parameters.WorksheetName = SeleniumDriverPool.Modify_names(text);
			List<DataRow> vizLaunch_Steps = TableauTemplateService.GetVizLaunch_Steps(parameters);
			// Launch rows are copied by ItemArray, so the manager's columns must line up with
			// Selenium_Scripts.
			tableauJSApiManager.AddApiParameters(new ApiParameters(text3, "", 1000, false), vizLaunch_Steps.ToArray(), true);
			foreach (DataRow row in tableauJSApiManager.dataTable.Select().ToList())
			{
				dataTable.Rows.Add(row.ItemArray);
			}

			// Layout updates stay paused while parameters and filters are applied, and are resumed
			// after the filter block.
			dataTable.Rows.Add("runScript", "window.PauseVizLayoutAutomaticUpdates();", string.Empty);
			if (list != null && list.Count > 0)
			{
				// Only selected, non-system parameters are used, applied in Order_Number order,
				// with three rows each.
				List<TableauParameter> list2 = list.Where((TableauParameter p) => p.Selected && !p.IsSystemParam).ToList();
				if (list2.Count > 0)
				{
					foreach (TableauParameter item in list2.OrderBy((TableauParameter p) => p.Order_Number))
					{
						dataTable.Rows.Add("runScript", "window.ParametersChanged=false;", string.Empty);
						// The parameter is serialized to JSON and JS-string-encoded so that it can
						// sit inside the single-quoted argument.
						dataTable.Rows.Add("runScript", "window.ChangeParameterValues('" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(item)) + "');", "Applying Parameter : " + item.Name);
						dataTable.Rows.Add("runScriptAndWait", "return window.ParametersChanged;", string.Empty);
					}
				}
			}

			if (bArr != null && bArr.Length > 0)
			{
				// Filters are stored as UTF-8 JSON bytes, and FilterValueConverter is needed to
				// build the IFilterValue items. A null or empty array adds no filter steps.
				string @string = Encoding.UTF8.GetString(bArr);
				ObservableCollection<TableauFilter> observableCollection = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(@string, new FilterValueConverter());
				List<TableauFilter> list3 = observableCollection.Where((TableauFilter f) => f.Selected).ToList();
				foreach (TableauFilter item2 in list3)
				{
					// Each selected filter is narrowed to its selected values before it is
					// serialized.
					item2.FilterValues = new ObservableCollection<IFilterValue>(item2.FilterValues.Where((IFilterValue f) => f.Selected).ToList());
				}

				if (list3.Count > 0)
				{
					// Every filter is sent with "REPLACE".
					object newValue = "REPLACE";
					foreach (TableauFilter item3 in list3.OrderBy((TableauFilter p) => p.Order_Number))
					{
						item3.StatusMessage = string.Empty;
						dataTable.Rows.Add("runScript", "window.FiltersApplied = false;", string.Empty);
						dataTable.Rows.Add("runScript", "window.Viz_ApplyFilters('" + System.Web.HttpUtility.JavaScriptStringEncode(text) + "','" + target_SAP_REPORT_CUID + "','" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(item3)) + "','" + newValue + "');", "Applying Filter : " + item3.Name);
						dataTable.Rows.Add("runScriptAndWait", "return window.FiltersApplied;", string.Empty);
					}
				}
			}

			dataTable.Rows.Add("runScript", "window.ResumeVizLayoutAutomaticUpdates();", string.Empty);
			if (bArr2 != null && bArr2.Length > 0)
			{
				string string2 = Encoding.UTF8.GetString(bArr2);
				List<TableauMark> list4 = JsonConvert.DeserializeObject<List<TableauMark>>(string2, new MarkValueConverter());
				list4 = list4.Where((TableauMark m) => m.Selected).ToList();
				if (list4.Count > 0)
				{
					dataTable.Rows.Add("runScript", "window.PauseVizLayoutAutomaticUpdates();", string.Empty);
					// The first mark replaces the selection and later marks are added to it: with
					// marks A, B and C, A is sent with REPLACE and B and C with ADD.
					object newValue2 = "REPLACE";
					foreach (TableauMark item4 in list4.OrderBy((TableauMark p) => p.Order_Number))
					{
						dataTable.Rows.Add("runScript", "window.MarksApplied = false;", string.Empty);
						dataTable.Rows.Add("runScript", "window.Viz_ApplyMarks('" + System.Web.HttpUtility.JavaScriptStringEncode(text) + "','" + target_SAP_REPORT_CUID + "','" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(item4)) + "','" + newValue2 + "');", "Selecting mark : " + item4.Name);
						dataTable.Rows.Add("runScriptAndWait", "return window.MarksApplied;", string.Empty);
						newValue2 = "ADD";
					}

					dataTable.Rows.Add("runScript", "window.ResumeVizLayoutAutomaticUpdates();", string.Empty);
				}
			}

			// The data type defaults to Data_ResultSet in lower case. It is overridden if the
			// parameter string contains "fulldata" or "summarydata"; "fulldata" is checked first,
			// so a string containing both gives full data. The match is case-sensitive.
			string text4 = DataCompare_Model.Data_ResultSet.ToString().ToLower();
			if (text2.Contains("fulldata"))
			{
				text4 = ResultDataType.FullData.ToString().ToLower();
			}
			else if (text2.Contains("summarydata"))
			{
				text4 = ResultDataType.SummaryData.ToString().ToLower();
			}

			TableauDataOptions tableauDataOptions = new TableauDataOptions
			{
				maxRows = result4,
				includeAllColumns = false
			};
			dataTable.Rows.Add("runScript", "window.Viz_GetWorkSheetData('" + System.Web.HttpUtility.JavaScriptStringEncode(text) + "','" + target_SAP_REPORT_CUID + "','" + text4 + "','" + JsonConvert.SerializeObject(tableauDataOptions) + "');", "Downloading data for Worksheet.");
			// Waits until window.dataLoaded returns, with "true" in the third column. The log is
			// then read, and the response data is returned under the "responseData" label.
			dataTable.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
			dataTable.Rows.Add("runScript", "return window.GetCompleteLog();", string.Empty);
			dataTable.Rows.Add("runScript", "return window.responseData;", "responseData");
			return dataTable;
		}

		public DelegateCommand<object> Show_Target_BrowserCommand
		{
			get
			{
				// The command is created on first access and then reused.
				if (_Show_Target_BrowserCommand == null)
				{
					_Show_Target_BrowserCommand = new DelegateCommand<object>(Show_Target_BrowserAction);
				}

				return _Show_Target_BrowserCommand;
			}
		}

		public DelegateCommand<object> Show_Source_BrowserCommand
		{
			get
			{
				if (_Show_Source_BrowserCommand == null)
				{
					_Show_Source_BrowserCommand = new DelegateCommand<object>(Show_Source_BrowserAction);
				}

				return _Show_Source_BrowserCommand;
			}
		}

		public void BrowserPoolCallbackMessage(CustomDelegateArgs args)
		{
			// A null argument or any event other than a browser-closed event is ignored.
			if (args == null || args.Type != CustomEventArgType.BrowserClosedArg)
			{
				return;
			}

			// The reset is marshalled through the application dispatcher, and any exception it
			// throws is logged rather than passed on to the caller.
			ApplicationDispatcher.Instance.Dispatch(delegate
			{
				try
				{
					ReInitialize_BrowserCollection();
				}
				catch (Exception obj)
				{
					Logger4Net.WriteException(obj);
				}
			});
		}

		public List<string> Browser_List
		{
			get
			{
				// A getter reads an empty list the first time instead of null. The setter raises
				// the property-changed notification.
				return _browser_list ?? (_browser_list = new List<string>());
			}
			set
			{
				_browser_list = value;
				OnPropertyChanged(() => Browser_List);
			}
		}

		private void ReInitialize_BrowserCollection()
		{
			try
			{
				// Iterates a ToList snapshot of the collection and deselects each entry.
				// Browser_List is then replaced through its setter, so bound views are notified.
				base.TreeData.BrowserCollection.ToList().ForEach(delegate(ValueSelectionPair<object> s)
				{
					s.IsSelected = false;
				});
				Browser_List = new List<string>();
			}
			catch (Exception obj)
			{
				Logger4Net.WriteException(obj);
			}
		}
	}
}
