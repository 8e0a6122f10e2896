/*
 * Turns one browser capture response into byte and list values on captureModel, stored either on
 * its source fields or on its target fields. The raw response dictionary is first normalised into
 * a flat key/value map, parsed from JSON or copied, depending on the browser. Keys are then looked
 * up in that map to build filters, result data, query errors, workbook parameters and marks. Only
 * the parts whose read flags are set are finally stored, and only for the side named by category.
 * Any exception that is not caught locally ends up in the outermost catch, which logs it, and then
 * nothing is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Data;
using System.IO.Compression;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;
using Selvivik.CommonControls.Converter;
using Newtonsoft.Json;
using System.Text;
using System.Web;
using System.Collections.ObjectModel;
using Selvivik.Common.Logging;
using Selvivik.Common.Data;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Newtonsoft.Json.Linq;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
	public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
	{
		
            /// <summary>
            /// The category value "Source" or "target", compared without regard to case, decides
            /// which worksheet path, name and model fields are used; any other value still parses
            /// the response but stores nothing.
            /// </summary>
            private void updateModel(Dictionary<string, object> responseData, bool readMarks, bool readData, bool readFilters, bool readParameters, string category)
            {
                try
                {
                    // Adds the login duration to the capture end time minus its start time, but
                    // the span is added only when both timers are present. A value with the wrong
                    // type makes the cast throw into the outer catch.
                    TimeSpan elapsedTime = new TimeSpan();
                    Object start = null;
                    Object end = null;
                    if (responseData.ContainsKey("LoginDuration"))
                    {
                        var loginDurationObject = responseData["LoginDuration"];
                        elapsedTime = (TimeSpan)loginDurationObject; 
                    }
                    if (responseData.ContainsKey("CaptureStartTimer"))
                    {
                        var start_object = responseData["CaptureStartTimer"];
                        start = (DateTime)start_object;

                    }
                    if (responseData.ContainsKey("CaptureEndTimer"))
                    {
                        var end_object = responseData["CaptureEndTimer"];
                        end = (DateTime)end_object;
                    }


                    if (start != null && end != null)
                    {
                        var tm = ((DateTime)end).Subtract((DateTime)start);
                        elapsedTime = elapsedTime.Add(tm);

                    }
                    if (responseData.ContainsKey("Error"))
                    {
                        // Replaces any earlier Message; the per-query errors found below are
                        // appended after this text.
                        captureModel.Message = responseData["Error"].ToString();
                    }

                    var dictionary = new Dictionary<string, object>();
                    // For Firefox the payload is read as JSON text first, and then as a key/value
                    // collection. If both attempts fail the map stays empty, so every later lookup
                    // misses.
                    if (browser_type == Browser.Firefox)
                    {
                        try
                        {
                            dictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseData["responseData"].ToString());
                        }
                        catch
                        {
                            try
                            {
                                var response = responseData["responseData"] as ICollection<KeyValuePair<string, object>>;
                                dictionary = response.ToDictionary(e => e.Key, e => e.Value);
                            }
                            catch
                            {
                            }

                        }
                    }
                    else
                    {
                        // If the payload is not a key/value collection, the as-cast yields null
                        // and ToDictionary throws into the outer catch. Duplicate keys would also
                        // throw there.
                        var response = responseData["responseData"] as ICollection<KeyValuePair<string, object>>;
                        dictionary = response.ToDictionary(e => e.Key, e => e.Value);
                    }


                    // Takes the last path segment as the worksheet name, for example
                    // "views/Book/Sheet1" gives "Sheet1".
                    var wrkshtToUse = captureModel.Source_Path.Split('/').Last();
                    // Lower-cased so that data and error keys match, for example
                    // "Orders_summary_Data".
                    var resultSetType = captureModel.Data_ResultSet.ToString().ToLower();
                    // These stay null unless a matching key yields content, so a requested part
                    // with no data is stored as null.
                    byte[] MarksResult = null;
                    byte[] FiltersResult = null;
                    byte[] DataResult = null;
                    // Starts as an empty list so that, when no parameters key is present, an empty
                    // collection is stored rather than null.
                    var ParametersCollection = new List<TableauParameter>();
                    if (category.ToLower() == "target")
                    {
                        wrkshtToUse = captureModel.Target_Path.Split('/').Last();
                    }
                    #region UpdateFiltersOfSourceTarget
                    try
                    {
                        string sourceTargetName = captureModel.Source_Name;
                        if (category.Equals("target", StringComparison.InvariantCultureIgnoreCase))
                        {
                            sourceTargetName = captureModel.Target_Name;
                        }
                        var filters = new List<TableauFilter>();
                        // Power BI responses are scanned across all keys instead of by worksheet
                        // name.
                        if (captureModel.Source_ModelType == BIModelType.PowerBI)
                        {
                            // Every key containing "_Filters" (case-sensitive) counts, except
                            // "Default_Filters", which is skipped in any casing.
                            foreach (var keyValue in dictionary.Where(f => !f.Key.Equals("Default_Filters", StringComparison.InvariantCultureIgnoreCase)))
                            {
                                if (keyValue.Key.Contains("_Filters"))
                                {
                                    object filterStr = keyValue.Value;
                                    // Firefox hands back JSON text, so it is parsed and written
                                    // out again before it is deserialised.
                                    if (DataCompareViewModel.DataCompare_Model.BICONN_ID_ONE.SelectedBrowser == Browser.Firefox)
                                    {
                                        filterStr = (JToken.Parse(filterStr as string)).ToString();
                                    }
                                    List<TableauFilter> sheetFilters = JsonConvert.DeserializeObject<List<TableauFilter>>(filterStr as string, new FilterValueConverter());
                                    foreach (var filter in sheetFilters)
                                    {
                                        // Filters are deduplicated by Name, and the first sheet
                                        // that reports a name wins.
                                        if (filters.Where(f => f.Name == filter.Name).Count() == 0)
                                        {
                                            filters.Add(filter);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            string SheetNamesForFilter = string.Empty;
                            bool GetAllFilters = false;
                            // If the setting does not parse as a boolean, GetAllFilters stays
                            // false and only the current worksheet is used.
                            bool.TryParse((ConfigSharedData.Instance.ConfigSettings["GetAllFiltersForWorksheetOnCapture"]).ToString(), out GetAllFilters);
                            if (GetAllFilters)
                            {
                                try
                                {
                                    ObservableCollection<VizObject> WorksheetsList_n = new ObservableCollection<VizObject>();
                                    // The worksheet collection is read through the application
                                    // dispatcher, taking the target list unless category is
                                    // "Source".
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        WorksheetsList_n = captureModel.TargetWorkSheetsCollection;
                                        if (category.Equals("Source", StringComparison.InvariantCultureIgnoreCase))
                                            WorksheetsList_n = captureModel.SourceWorkSheetsCollection;
                                    });
                                    // Only worksheets marked Selected contribute, joined with
                                    // commas, for example "Sheet1,Sheet2".
                                    SheetNamesForFilter = string.Join(",", WorksheetsList_n.Where(s => s.Selected).Select(ws => ws.Name));
                                }
                                catch
                                {

                                } 
                            }
                            else
                            {
                                SheetNamesForFilter = wrkshtToUse;
                            }
                            // Empty entries are dropped, so an empty name string gives no lookups
                            // at all.
                            var worksheets = SheetNamesForFilter.Split(new string[] { ",", }, System.StringSplitOptions.RemoveEmptyEntries);
                            foreach (var wrkshtname in worksheets)
                            {
                                // Worksheet names may arrive URL-encoded: "Sales%20View" is looked
                                // up as "Sales View_Filters".
                                if (dictionary.ContainsKey(string.Format("{0}_Filters", HttpUtility.UrlDecode(wrkshtname))))
                                {
                                    var filterStr = dictionary[string.Format("{0}_Filters", HttpUtility.UrlDecode(wrkshtname))];
                                    if (filterStr != null)
                                    {
                                        try
                                        {
                                            if (captureModel.BICONN_ID_ONE.SelectedBrowser == Browser.Firefox)
                                            {
                                                filterStr = (JToken.Parse(filterStr as string)).ToString();
                                            }
                                            List<TableauFilter> sheetFilters = JsonConvert.DeserializeObject<List<TableauFilter>>(filterStr as string, new FilterValueConverter());
                                            foreach (var filter in sheetFilters)
                                            {
                                                if (filters.Where(f => f.Name == filter.Name).Count() == 0)
                                                {
                                                    filters.Add(filter);
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            Logger4Net.WriteException(e);
                                        }

                                    }

                                }
                            }
                        }

                        // An empty filter list serialises to "[]" and is turned into an empty
                        // string, so the stored array has zero length rather than being null.
                        var tabFilSer = JsonConvert.SerializeObject(filters);
                        if (tabFilSer.Trim() == "[]")
                        {
                            tabFilSer = string.Empty;
                        }
                        FiltersResult = Encoding.UTF8.GetBytes(tabFilSer);
                        #endregion UpdateFiltersOfSourceTarget

                        #region UpdateDataOfSourceTarget
                        // The data key combines the decoded source or target name with the
                        // result-set type, for example "Orders_summary_Data".
                        if (readData &&  dictionary.ContainsKey(string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(sourceTargetName), resultSetType)))
                        {
                            object Data_Test = dictionary[string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(sourceTargetName), resultSetType)];
                            if (Data_Test != null)
                            {
                                try
                                {
                                    // Whatever object was found is written back to JSON text; "[]"
                                    // becomes an empty byte array, in the same way as empty
                                    // filters.
                                    string Data_Result = JsonConvert.SerializeObject(Data_Test);
                                    if (Data_Result.Trim() == "[]")
                                    {
                                        Data_Result = string.Empty;
                                    }
                                    DataResult = Encoding.UTF8.GetBytes(Data_Result);

                                }
                                catch (Exception e)
                                {
                                    Logger4Net.WriteException(e);
                                }
                            }
                        }
                        #endregion UpdateDataOfSourceTarget
                       
                        #region UpdateErrorofSourceTarget
                        // A non-empty query error is appended to Message and sets the status to
                        // the SQL exception state, while the data already read is kept.
                        if (dictionary.ContainsKey(string.Format("{0}_{1}_Error", HttpUtility.UrlDecode(sourceTargetName), resultSetType)))
                        {
                            var _ = dictionary[string.Format("{0}_{1}_Error", HttpUtility.UrlDecode(sourceTargetName), resultSetType)];
                            if (!string.IsNullOrEmpty(_.ToString()))
                            {
                                this.captureModel.Message = this.captureModel.Message + _;
                                this.captureModel.Status = EStatus.Error_QueryData_Sql_Exception;
                            }
                        }
                        #endregion UpdateErrorofSourceTarget
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    #region UpdateParametersOfSourceTarget
                    // Parameter parsing sits outside the inner try, so malformed JSON here throws
                    // into the outer catch and skips all storage below.
                    if (dictionary.ContainsKey("Workbook_Parameters") && readParameters)
                    {
                        var _ = dictionary["Workbook_Parameters"];
                        if (_ != null && !string.IsNullOrEmpty(_.ToString()))
                        {
                            if (browser_type == Browser.Firefox)
                            {
                                _ = (JToken.Parse(_ as string)).ToString();
                            }
                            // JSON text holding null deserialises to null, which would then be
                            // stored in place of the empty list.
                            ParametersCollection = JsonConvert.DeserializeObject<List<TableauParameter>>(_ as string) as List<TableauParameter>;
                        }
                    }
                    #endregion UpdateParametersOfSourceTarget
                    #region UpdateMarksOfSOurceTarget
                    if (dictionary.ContainsKey("Marks") && readMarks)
                    {
                        var _ = dictionary["Marks"];
                        if (_ != null && !string.IsNullOrEmpty(_.ToString()))
                        {
                            if (browser_type == Browser.Firefox)
                            {
                                _ = (JToken.Parse(_ as string)).ToString();
                            }
                            // Marks are kept as the raw JSON text encoded in UTF-8. A value that
                            // is not a string makes the cast throw into the outer catch.
                            MarksResult = Encoding.UTF8.GetBytes(((string)_));
                        }
                    }
                    #endregion UpdateMarksOfSourceTarget
                    #region UpdateMarksFiltersParametersOfSourceTarget
                    // Each field is written only when its read flag is set, so a call reading only
                    // marks leaves the stored data, filters and parameters untouched.
                    if (category.Equals("Source", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (readMarks)
                        { 
                            // When marks were requested but none were found, this writes null and
                            // clears any earlier marks.
                            captureModel.SourceMarksData = MarksResult;
                        }
                        if (readFilters)
                        {
                            captureModel.SourceFiltersData = FiltersResult;
                        }
                        if (readParameters)
                        {
                            captureModel.SourceParametersCollection = ParametersCollection;
                        }
                        if (readData)
                        {
                            // A requested data part that was not found, or failed to serialise,
                            // overwrites earlier data with null.
                            captureModel.Source_Data = DataResult;
                        }
                    }
                    else if (category.Equals("target", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (readMarks)
                        {
                            // As on the source side, a missing marks value is stored as null.
                            captureModel.TargetMarksData = MarksResult;
                        }
                        if (readFilters)
                        {
                            captureModel.TargetFiltersData = FiltersResult;
                        }
                        if (readParameters)
                        {
                            captureModel.TargetParametersCollection = ParametersCollection;
                        }
                        if (readData)
                        {
                            captureModel.Target_Data = DataResult;
                        }
                    }
                    #endregion UpdateMarksFiltersParametersOfSourceTarget
                }
                catch (Exception ex)
                {
                    // Reaching this point means none of the source or target fields were assigned
                    // during this call, although Message may already have changed.
                    Logger4Net.WriteException(ex);
                }
            }
		
	}
}
