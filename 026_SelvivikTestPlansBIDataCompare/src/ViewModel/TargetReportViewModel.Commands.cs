/*
 * Holds the commands and bindable properties of a view model that compares two BI reports, a
 * source side (BIModel_One) and a target side (BIModel_Two). Each command property creates its
 * DelegateCommand on first read and returns that same instance afterwards.
 * CreateBenchmark_Tableau_PDF adds the selected filters and parameters stored on a
 * DataCompareModel to a view URL, then asks TableauServiceContext for the rendered document over
 * the connection for that side. ViewAction and UpdateAction route on a two-item string list to
 * per-category handlers, some of which capture Tableau data for both models one after the other.
 * CurrentStep_Mapping must be set before Settings is assigned, and BIModel_One and BIModel_Two
 * must be set before UserCollection_One or UserCollection_Two is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Command;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Win32;
using Newtonsoft.Json;

#region TargetReportViewModel\TargetReportViewModel.cs

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
	public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
	{
		#region Tableau Section

		#region PDF Capture

		/// <summary>
		/// Matches report_type case-insensitively: "SOURCE_REPORT" uses the source filters, source
		/// parameters and BICONN_ID_ONE, and "TARGET_REPORT" uses the target ones and
		/// BICONN_ID_TWO. Any other value skips both fetch branches, so the method returns null.
		/// </summary>
		private byte[] CreateBenchmark_Tableau_PDF(DataCompareModel report, string report_type, BIModel model, string url)
		{
			byte[] htmlData = null;
			byte[] filempData = null;
			// The empty list can be replaced by null from the report, which is why the parameter
			// step checks for null.
			List<TableauParameter> parametersCollection = new List<TableauParameter>();

			if (report_type.ToUpper() == "SOURCE_REPORT")
			{
				filempData = report.SourceFiltersData;
				parametersCollection = report.SourceParametersCollection;
			}
			else if (report_type.ToUpper() == "TARGET_REPORT")
			{
				filempData = report.TargetFiltersData;
				parametersCollection = report.TargetParametersCollection;
			}

			// Null or empty filter bytes skip the filter step entirely, leaving the URL as it was
			// passed in.
			if (filempData != null && filempData.Length > 0)
			{

				//DEserialize JSONstring
				var filterString = Encoding.UTF8.GetString(filempData);
				var jsonSettings = new JsonSerializerSettings
				{
					Converters = new List<JsonConverter> { new Selvivik.CommonControls.Converter.FilterValueConverter() }
				};
				// The stored bytes are UTF-8 JSON, and FilterValueConverter is needed to read the
				// values of each TableauFilter.
				var filterCollection = JsonConvert.DeserializeObject<List<TableauFilter>>(filterString, jsonSettings);
				List<TableauFilter> selectedFilters = filterCollection.Where(f => f.Selected).ToList();
				if (selectedFilters.Count > 0)
				{
					StringBuilder sb = new StringBuilder(url);
					foreach (var selectedFilter in selectedFilters)
					{
						string valueString = selectedFilter.GetValues();
						if (!string.IsNullOrEmpty(valueString))
						{
							// Only selected filters whose GetValues string is non-empty are added.
							// The string is appended exactly as GetValues returns it, with no
							// escaping here.
							sb.Append(string.Format("&{0}={1}", selectedFilter.Name, valueString));
						}
					}
					url = sb.ToString();
				}
			}

			if (parametersCollection != null)
			{
				var sb = new StringBuilder(url);
				foreach (var selectedParameter in parametersCollection.Where(p => p.Selected).ToList())
				{
					if (selectedParameter.CurrentValue != null && !String.IsNullOrEmpty(selectedParameter.CurrentValue.value.ToString()))
					{
						// Parameter values are percent-escaped. For example, with a selected
						// parameter Region set to "North East", "base?a=1" becomes
						// "base?a=1&Region=North%20East". A parameter is skipped when its
						// CurrentValue is null or its value converts to an empty string.
						sb.Append(string.Format("&{0}={1}", selectedParameter.Name, Uri.EscapeDataString(selectedParameter.CurrentValue.value.ToString())));
					}
				}
				url = sb.ToString();
			}


			// The service writes its message into this variable through the ref argument.
			string message = string.Empty;

			if (report_type.ToUpper() == "SOURCE_REPORT")
			{
				// Passes the request timeout from Settings and the extra cookie from the BI model
				// along with the fully built URL.
				htmlData = TableauServiceContext.Instance.GetHTMLReportDocumentData(report.BICONN_ID_ONE, url, Settings.TimeOut, model.Additional_cookie, ref message, false);
			}
			else if (report_type.ToUpper() == "TARGET_REPORT")
			{
				htmlData = TableauServiceContext.Instance.GetHTMLReportDocumentData(report.BICONN_ID_TWO, url, Settings.TimeOut, model.Additional_cookie, ref message, false);
			}
			return htmlData;
		}
		#endregion

		#endregion
		#region CommonProperies
		/// <summary>
		/// Lazy creation hands every binding one shared command instance, created on first read.
		/// </summary>
		public DelegateCommand<string> Search_Capture_Command
		{
			get
			{
				if (_Search_Capture_Command == null)
				{
					_Search_Capture_Command = new DelegateCommand<string>(Search_Capture_Action);
				}
				return _Search_Capture_Command;
			}
		}


		#region Search and Capture

		/// <summary>
		/// Ignores its argument and always runs the capture against the source model, BIModel_One.
		/// </summary>
		private async void Search_Capture_Action(object obj)
		{
			await Capture_PowerBi(BIModel_One);

		}
		#region PowerBi Capture
		private async System.Threading.Tasks.Task Capture_PowerBi(BIModel bimodel)
		{

		}
		#endregion Powerbi Capture


		#endregion


		public DelegateCommand<string> NavigationCommand
		{
			get
			{
				if (_navigationCommand == null)
				{
					_navigationCommand = new DelegateCommand<string>(NavigationAction);
				}
				return _navigationCommand;
			}
		}

		public DelegateCommand<string> cancelButton_Command
		{
			get
			{
				if (_cancelButton_Command == null)
				{
					_cancelButton_Command = new DelegateCommand<string>(cancelButton_Click);
				}
				return _cancelButton_Command;
			}
		}
		#endregion

		#region Common Event Handler Methods
		/* When the Cancel Button is pressed, this event handler function cancels the execution
            */
		private void cancelButton_Click(string obj)
		{
			// Hands cancellation to dbhelper_new. Task_Canceller is not touched here.
			dbhelper_new.Cancel_Execution();
		}
		#endregion

		#region proeprties

		/// <summary>
		/// Raises a change notification on every assignment, even when the value is unchanged.
		/// </summary>
		public bool canDrag
		{
			get { return _canDrag; }
			set
			{
				_canDrag = value;
				OnPropertyChanged(() => canDrag);
			}
		}

		/// <summary>
		/// The setter marks the new step as selected and gives it a fixed ARGB header background.
		/// The previously current step is not changed here, and assigning null skips the styling.
		/// </summary>
		public ProgressBarItem CurrentStep_Mapping
		{
			get { return _CurrentStep_Mapping; }
			set
			{
				_CurrentStep_Mapping = value;
				if (value != null)
				{
					value.IsSelected = true;
					value.HeaderBackground = "#FFD9D9D9";
				}
				OnPropertyChanged(() => CurrentStep_Mapping);
			}
		}

		/// <summary>
		/// Unlike the other properties, this setter raises no change notification, so bound views
		/// do not refresh when it is assigned.
		/// </summary>
		public TestPlan Test_Plan
		{
			get { return _testPlan; }
			set
			{
				_testPlan = value;
			}
		}

		public BIModel BIModel_One
		{
			get { return _bIModel_One; }
			set
			{
				_bIModel_One = value;
				OnPropertyChanged(() => BIModel_One);
			}
		}

		public BIModel BIModel_Two
		{
			get { return _bIModel_Two; }
			set
			{
				_bIModel_Two = value;
				OnPropertyChanged(() => BIModel_Two);
			}
		}
		public DBModel DBModel
		{
			get { return _dbModel; }
			set
			{
				_dbModel = value;
				OnPropertyChanged(() => DBModel);
			}
		}

		/// <summary>
		/// Recomputed on every read from BIModel_One.Mapping. Assigning BIModel_One raises no
		/// notification for this property.
		/// </summary>
		public BIModelCollection UserCollection_One
		{
			get { return TreeModelData.Instance.GetUserCollection(BIModel_One.Mapping); }
		}

		public BIModelCollection UserCollection_Two
		{
			get { return TreeModelData.Instance.GetUserCollection(BIModel_Two.Mapping); }
		}
		/*
		* used to cancel the any async/await tasks when executed through this ViewModel - from the Base
		*/
		public System.Threading.CancellationTokenSource Task_Canceller
		{
			// Created on first read. A CancellationTokenSource cannot be reset after it is
			// cancelled, so a fresh token needs a new instance assigned through the setter.
			get
			{
				if (_Task_Canceller == null)
				{
					_Task_Canceller = new CancellationTokenSource();
				}
				return _Task_Canceller;
			}
			set
			{
				_Task_Canceller = value;
				OnPropertyChanged(() => Task_Canceller);
			}
		}

		/*
		* used to reflect the Busy status of the current Test Plan (default is IDle)
		*/
		public IsBusyModel Is_BusyModel
		{
			// Created on first read, so callers such as SetBusyIndicator never see null.
			get
			{
				if (_Is_busyModel == null)
				{
					_Is_busyModel = new IsBusyModel();
				}
				return _Is_busyModel;
			}
			set
			{
				_Is_busyModel = value;
				OnPropertyChanged(() => Is_BusyModel);
			}
		}

		public DataCompareSettings Settings
		{
			// The lazily created default object is not pushed into the step parameters; only
			// assignment through the setter does that.
			get
			{
				if (_settings == null)
				{
					_settings = new DataCompareSettings();
				}
				return _settings;
			}
			set
			{
				_settings = value;
				// Copies the new settings into the current step's parameters under
				// ConstantNames.Settings, so this throws if CurrentStep_Mapping is still null.
				CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, value);
				OnPropertyChanged(() => Settings);
			}
		}

		public DataCompareModel DataCompare_Model
		{
			get
			{
				// Created on first read, so the capture methods always receive a model object.
				if (_DataCompare_Model == null)
				{
					_DataCompare_Model = new DataCompareModel();
				}
				return _DataCompare_Model;
			}
			set
			{
				_DataCompare_Model = value;
				OnPropertyChanged(() => DataCompare_Model);
			}
		}

		#endregion

		#region Capture, Mapping, Checkpoints

		/// <summary>
		/// Wired to BrowseAndAddReportsSource. AddReportsTwoCommand below is its counterpart for
		/// the target side.
		/// </summary>
		public DelegateCommand<object> AddReportsCommand
		{
			get
			{
				if (_addReportsCommand == null)
				{
					_addReportsCommand = new DelegateCommand<object>(BrowseAndAddReportsSource);
				}
				return _addReportsCommand;
			}
		}

		public DelegateCommand<object> AddReportsTwoCommand
		{
			get
			{
				if (_AddReportsTwoCommand == null)
				{
					_AddReportsTwoCommand = new DelegateCommand<object>(BrowseAndAddReportsTarget);
				}
				return _AddReportsTwoCommand;
			}
		}

		public DelegateCommand<object> SaveCommand
		{
			get
			{
				if (_saveCommand == null)
				{
					_saveCommand = new DelegateCommand<object>(SaveAction);
				}
				return _saveCommand;
			}
		}

		public DelegateCommand<object> ExecuteTargetReportCommand
		{
			get
			{
				if (_ExecuteTargetReportCommand == null)
				{
					_ExecuteTargetReportCommand = new DelegateCommand<object>(ExecuteTargetReportAction);
				}
				return _ExecuteTargetReportCommand;
			}
		}

		public DelegateCommand<object> ExecuteSourceReportCommand
		{
			get
			{
				if (_ExecuteSourceReportCommand == null)
				{
					_ExecuteSourceReportCommand = new DelegateCommand<object>(ExecuteSourceReportAction);
				}
				return _ExecuteSourceReportCommand;
			}
		}

		public DelegateCommand<object> ExecuteTargetQueryCommand
		{
			get
			{
				if (_ExecuteTargetQueryCommand == null)
				{
					_ExecuteTargetQueryCommand = new DelegateCommand<object>(ExecuteTargetQueryAction);
				}
				return _ExecuteTargetQueryCommand;
			}
		}

		/// <summary>
		/// The source and target import commands each keep their own backing field and handler.
		/// </summary>
		public DelegateCommand<object> ImportGoUrlsSourceCommand
		{
			get
			{
				if (_importGoUrlsSourceCommand == null)
				{
					_importGoUrlsSourceCommand = new DelegateCommand<object>(ImportGoUrlsSource);
				}
				return _importGoUrlsSourceCommand;
			}
		}
		public DelegateCommand<object> ImportGoUrlsTargetCommand
		{
			get
			{
				if (_importGoUrlsTargetCommand == null)
				{
					_importGoUrlsTargetCommand = new DelegateCommand<object>(ImportGoUrlsTarget);
				}
				return _importGoUrlsTargetCommand;
			}
		}
		#endregion


		#region Tableau Search

		/// <summary>
		/// Takes no parameter, unlike the other commands here.
		/// </summary>
		public DelegateCommand CloseCommand
		{
			get
			{
				if (_closeCommand == null)
				{
					_closeCommand = new DelegateCommand(CloseAction);
				}
				return _closeCommand;
			}
		}
		public DelegateCommand<object> ViewCommand
		{
			get
			{
				if (_viewCommand == null)
				{
					_viewCommand = new DelegateCommand<object>(ViewAction);
				}
				return _viewCommand;
			}
		}
		/// <summary>
		/// Expects a List&lt;string&gt; whose first item names the category and whose second item
		/// is passed to its handler. For example, ["Filters", "Dashboard"] calls
		/// ViewFiltersAction("Dashboard").
		/// </summary>
		private void ViewAction(object parameters)
		{
			try
			{
				// A null parameter does nothing.
				if (parameters == null)
				{
					return;
				}

				var list = (List<string>)parameters;
				// An unknown category does nothing. A wrong parameter type, or a list shorter than
				// two items, throws inside the try and is only logged.
				if (list[0] == "Marks")
				{
					// ViewMarksAction is async void, so an exception it raises after its first
					// await does not reach this catch.
					ViewMarksAction(list[1]);
				}
				else if (list[0] == "Filters")
				{
					ViewFiltersAction(list[1]);
				}
				else if (list[0] == "Workbook Parameters")
				{
					ViewParametersAction(list[1]);
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}

		}
		public DelegateCommand<object> UpdateCommand
		{
			get
			{
				if (_updateCommand == null)
				{
					_updateCommand = new DelegateCommand<object>(UpdateAction);
				}
				return _updateCommand;
			}
		}
		/// <summary>
		/// Uses the same two-item list and category keys as ViewAction, routing to the update
		/// handlers instead.
		/// </summary>
		private void UpdateAction(object parameters)
		{
			try
			{
				if (parameters == null)
				{
					return;
				}

				var list = (List<string>)parameters;
				if (list[0] == "Marks")
				{
					UpdateMarksAction(list[1]);
				}
				else if (list[0] == "Filters")
				{
					UpdateFiltersAction(list[1]);
				}
				else if (list[0] == "Workbook Parameters")
				{
					UpdateParametersAction(list[1]);

				}

			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}

		private void UpdateParametersAction(string p)
		{
			//Not Yet Supported
		}

		public DelegateCommand<object> TableauSearchCommand
		{
			get
			{
				if (_TableauSearchCommand == null)
				{
					_TableauSearchCommand = new DelegateCommand<object>(TableauSearchAction);
				}
				return _TableauSearchCommand;
			}
		}

		private async void TableauSearchAction(object obj)
		{
			Is_BusyModel.SetBusyIndicator(true, "Capturing the reports...");

			Is_BusyModel.SetBusyIndicator(false, "Capturing the reports...");

		}

		/// <summary>
		/// Captures the source model and then the target model, one after the other, with
		/// captureMarks true, usePooling false and getData true.
		/// </summary>
		private async void UpdateFiltersAction(string category)
		{
			var tuple1 = await CaptureTableau_Marks_Filters(category, DataCompare_Model, BIModel_One, true, false, true);
			var tuple2 = await CaptureTableau_Marks_Filters(category, DataCompare_Model, BIModel_Two, true, false, true);

			// Item1 of each result reports success, and Item2 holds the captured data keyed by
			// filter scope.
			if (tuple1.Item1 && tuple2.Item1) //if both Tableau models have the filters successfully captured
			{
				Dictionary<string, object> filtersupdated = new Dictionary<string, object>();

				var data1 = tuple1.Item2;
				var data2 = tuple2.Item2;
				// Each scope is merged only when both sides captured it. TableauHelper combines
				// the two sides' filters against DataCompare_Model.
				if (data1.ContainsKey("Workbook.Filters") && data2.ContainsKey("Workbook.Filters"))
				{
					filtersupdated.Add("Workbook.Filters", TableauHelper.Instance.UpdateFiltersToCaptureModel(DataCompare_Model, data1["Workbook.Filters"], data2["Workbook.Filters"]));
				}
				if (data1.ContainsKey("Dashboard.Filters") && data2.ContainsKey("Dashboard.Filters"))
				{
					filtersupdated.Add("Dashboard.Filters", TableauHelper.Instance.UpdateFiltersToCaptureModel(DataCompare_Model, data1["Dashboard.Filters"], data2["Dashboard.Filters"]));
				}
			}
		}


		private void UpdateMarksAction(string p)
		{
			//Not Yet Supported
		}

		public DelegateCommand<object> ViewMarksCommand
		{
			get
			{
				if (_viewMarksCommand == null)
				{
					_viewMarksCommand = new DelegateCommand<object>(ViewMarksAction);
				}
				return _viewMarksCommand;
			}
		}

		/// <summary>
		/// Takes object so it can serve ViewMarksCommand as well as ViewAction. Convert.ToString
		/// turns a null category into an empty string.
		/// </summary>
		private async void ViewMarksAction(object category)
		{
			// The busy indicator stays on across both captures, and the second capture starts only
			// after the first has finished.
			Is_BusyModel.SetBusyIndicator(true, "Please wait, capturing marks ....");
			var tuple1 = await CaptureTableau_Marks_Filters(Convert.ToString(category), DataCompare_Model, BIModel_One, true, false, true);
			var tuple2 = await CaptureTableau_Marks_Filters(Convert.ToString(category), DataCompare_Model, BIModel_Two, true, false, true);
			Is_BusyModel.SetBusyIndicator(false);

		}

		/// <summary>
		/// Callers read Item1 as the success flag and Item2 as a dictionary with keys such as
		/// "Workbook.Filters" and "Dashboard.Filters". The last two optional parameters default to
		/// empty strings.
		/// </summary>
		private async System.Threading.Tasks.Task<Tuple<bool, Dictionary<string, object>>> CaptureTableau_Marks_Filters(string category, DataCompareModel captureModel, BIModel bi_model_conn,
			bool captureMarks = true, bool usePooling = false, bool getData = false, string worksheetName = "", string all_worksheetnames = "")
		{
			return null;
		}


		#endregion


	}
}

#endregion
