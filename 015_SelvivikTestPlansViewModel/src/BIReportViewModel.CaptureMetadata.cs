/*
 * Merges one capture run's response back into a report test case. Update_ResultCaptureMetadata
 * first works out the duration to exclude from login and capture timings, then turns the nested
 * "responseData" entry into a flat dictionary and passes it, with the step's capture options, to
 * ViewObject.Read_MetaData. DataDocs models then gather filters, from "_Filters" keys for pdf or
 * from each sheet otherwise, into one name-deduplicated JSON blob on the test case. Other models
 * read sheet data and metadata directly, optionally limited to worksheets selected in
 * ReportControl.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Collections.ObjectModel;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using System.Text;
using System.Linq;
using Selvivik.Lib;
using System.Web.UI;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Common;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Newtonsoft.Json;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.Model.Shapes;
using Selvivik.CommonControls.Converter;
using System.Windows.Documents;
using DiffPlex.Wpf.Controls;
using DiffPlex.Wpf;
using Telerik.Windows.Controls.Docking;
using System.Web;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
		public void Update_ResultCaptureMetadata(BIExecutionStep step, DateTime? captureStartTimer , DateTime? captureEndTimer  , System.TimeSpan? loginDuration, Dictionary<string, object> responseData, Selvivik.CommonControls.Model.Report.ReportModel reportTestCase)
		{


			// Starts at zero, so a response without "LoginDuration" adds nothing to the excluded
			// time.
			System.TimeSpan loginDurationLocal = new System.TimeSpan();

			if (responseData.ContainsKey("LoginDuration")) {

				loginDurationLocal = (TimeSpan)responseData["LoginDuration"];
			}
			
			// The workbook bytes are looked up under the URL-decoded report name; a value that is
			// not a byte array is swallowed by the catch and leaves BenchmarkData as it was.
			if (reportTestCase.ModelType == BIModelType.DataDocs && responseData.ContainsKey(HttpUtility.UrlDecode(reportTestCase.Name))) {

				object workbookTmp = responseData[HttpUtility.UrlDecode(reportTestCase.Name)];
				if (workbookTmp != null) {
					
					try{
					  reportTestCase.BenchmarkData = (byte[])workbookTmp;
					}catch(Exception ex)
					{



					}
				

				}


			}
			if (responseData.ContainsKey("CaptureStartTimer")) {
			
				// Timings found in the response replace the captureStartTimer and captureEndTimer
				// arguments.
				captureStartTimer = (DateTime)responseData["CaptureStartTimer"];
			
			}
			if (responseData.ContainsKey("CaptureEndTimer")) {
			
				captureEndTimer = (DateTime)responseData["CaptureEndTimer"];
			
			}


			// Example: login 2s, capture from 10:00:00 to 10:00:05 gives 2s + 5s = 7s stored as
			// the duration to exclude; if either timer is null only the login time is stored.
			if (captureEndTimer != null && captureStartTimer != null)
			{
				var captureTableauDurationToExclude = captureEndTimer.Value - captureStartTimer.Value;
				if (captureTableauDurationToExclude != null)
				{
					loginDurationLocal += captureTableauDurationToExclude;
				}
            }


			reportTestCase.tableauDurationToExclude = loginDurationLocal;
			// Stays empty when the response has no "responseData" entry, so Read_MetaData and the
			// sheet readers then receive an empty dictionary.
			Dictionary<string, object> responseInfo = new Dictionary<string, object>();
			if (responseData.ContainsKey("responseData")) {
			
				if(reportTestCase.BIModel.SelectedBrowser== Selvivik.Common.Browser.APIBrowser )
				{

					// The API browser value is tried first as JSON text, then as a key/value
					// collection; if both fail responseInfo stays empty.
					try{
						
						responseInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseData["responseData"].ToString());
					}catch{

						try{
							ICollection<KeyValuePair<string, object>> responseInfoCollection = responseData["responseData"] as ICollection<KeyValuePair<string, object>>;
							responseInfo = responseInfoCollection.ToDictionary(e => e.Key, e => e.Value);
						}catch(Exception ex)
						{



						}
						
					}
					
				}else{
					// Other browsers must supply a key/value collection here; any other type makes
					// the cast yield null and ToDictionary throw.
					ICollection<KeyValuePair<string, object>> responseInfoCollection = responseData["responseData"] as ICollection<KeyValuePair<string, object>>;
					responseInfo = responseInfoCollection.ToDictionary(e => e.Key, e => e.Value);
				}
					
			}

			ViewObject.Read_MetaData(
					reportTestCase,
					step.Browser,
					step.CaptureMarks,
					step.CaptureFilters,
					responseInfo,
					step.CaptureParameters,
					step.UpdateDefaultsOption);

            if (reportTestCase.ModelType == BIModelType.DataDocs)
            {
				List<TableauFilter> filterCollections = new List<TableauFilter>();

				// Pdf output takes filters from every key containing "_Filters" except
				// "Default_Filters"; the exclusion ignores case but the Contains match does not.
				if (reportTestCase.SelectedFormat.Equals("pdf", StringComparison.InvariantCultureIgnoreCase))
				{
					foreach (KeyValuePair<string, object> response in (from f in responseInfo where f.Key.Equals("Default_Filters", StringComparison.InvariantCultureIgnoreCase) == false select f))
					{
						if (response.Key.Contains("_Filters"))
						{
							dynamic filtersTmp = response.Value;
							if (reportTestCase.BIModel.SelectedBrowser == Selvivik.Common.Browser.APIBrowser)
							{
								// API browser values are JSON text that is parsed and
								// re-serialized before being deserialized into filters.
								Newtonsoft.Json.Linq.JToken temp = Newtonsoft.Json.Linq.JToken.Parse(filtersTmp);
								filtersTmp = temp.ToString();
							}

							List<TableauFilter> filters = JsonConvert.DeserializeObject<List<TableauFilter>>(filtersTmp, new FilterValueConverter());
							foreach (TableauFilter filter in filters)
							{
								// The first filter seen with a given name wins; later ones with
								// the same name, from other keys or sheets, are dropped.
								if (filterCollections.Where(f => f.Name == filter.Name).Count() == 0)
								{
									filterCollections.Add(filter);
								}
							}
						}
					}
				}
				else
				{
					for (int i = 0; i < reportTestCase.SheetModelCollection.Count; i++)
					{
						var sheetReport = reportTestCase.SheetModelCollection[i];
						// Sheet data is read only when the step asks for it, but sheet metadata
						// and filters are always read.
						if (step.RetrieveData)
						{
							sheetReport.ReadSheetDataFromResponse(responseInfo);
						}
						sheetReport.ReadSheet_MetaDataResponse(responseInfo);
						if (sheetReport.FiltersData != null && sheetReport.FiltersData.Length > 0)
						{
							string filterJSON = Encoding.UTF8.GetString(sheetReport.FiltersData);
							var filters = JsonConvert.DeserializeObject<List<TableauFilter>>(filterJSON, new FilterValueConverter());
							foreach (TableauFilter filter in filters)
							{
								if (filterCollections.Where(f => f.Name == filter.Name).Count() == 0)
								{
									filterCollections.Add(filter);
								}
							}
						}
						if (!reportTestCase.SelectedFormat.Equals("pdf", StringComparison.InvariantCultureIgnoreCase))
						{
							// Example: while processing the third of five sheets the message is
							// "(3 / 5)".
							reportTestCase.ProgressMessage = string.Format("({0} / {1})", i + 1, reportTestCase.SheetModelCollection.Count);
						}
					}
				}

				string json = JsonConvert.SerializeObject(filterCollections);
				// An empty filter list serializes to "[]" and is stored as zero bytes instead.
				if (json.Trim() == "[]")
				{
					json = string.Empty;
				}
				reportTestCase.FiltersData = Encoding.UTF8.GetBytes(json);



			} else {

				if (step.RetrieveData) {

					reportTestCase.ReadSheetDataFromResponse (responseInfo);

				}
				bool getAllFilters = false;
				// A value that does not parse as a boolean leaves getAllFilters false, so the
				// plain metadata read below is used.
				bool.TryParse(ConfigSharedData.Instance.ConfigSettings["GetAllFiltersForWorksheetOnCapture"].ToString(), out getAllFilters);
				if (getAllFilters)
				{
					try
					{
						ObservableCollection<VizObject> WorksheetsList = new ObservableCollection<VizObject>();
						// The worksheet list is filled inside the application dispatcher, then the
						// selected names are joined with commas, e.g. "Sales,Profit".
						ApplicationDispatcher.Instance.Dispatch(delegate
						{
							foreach (var item in ReportControl.GetWorksheet())
							{
								WorksheetsList.Add(new VizObject(item));
							}
						});

						var temp = string.Join(",", WorksheetsList.Where(s => s.Selected).Select(s => s.Name));

						// Any exception in this block is caught, so the metadata read is skipped
						// without notice.
						reportTestCase.ReadSheet_MetaDataResponse(responseInfo, temp);
					}
					catch (Exception ex) { }
				}
				else
				{
					reportTestCase.ReadSheet_MetaDataResponse(responseInfo);
				}

		  }

        }
	}
}
