/*
 * Turns the raw capture result held in responseData into values stored on captureModel for either
 * the source or the target side of a comparison. The nested "responseData" payload is first turned
 * into a key/value dictionary, then filters, result-set data, result-set errors, workbook
 * parameters and marks are looked up in it by key names. These key names are built from worksheet
 * or report names and the lower-cased result set. Filters are merged by name, and filters and data
 * are serialized and UTF-8 encoded. The readMarks, readFilters, readParameters and readData flags
 * decide which pieces overwrite the model. Exceptions are logged through Logger4Net instead of
 * being rethrown.
 */
#region# using required modules
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Constants;
using Selvivik.CommonControls.Controls;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Utils;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Selvivik.TestPlans.BIDataCompare.Views;
using Selvivik.TestPlans.Utils;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit;
using Microsoft.PowerBI.Api;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Rest;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web;
using Newtonsoft.Json;
using Renci.SshNet;
using Rules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BusinessObjects.DSWS.Session;
using Selvivik.CommonControls.Utils;
using ZXing.OneD;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Media.Media3D;
using System.Windows.Controls.Primitives;
using Snowflake.Data.Client;
using System.Data;
using System.Net.Http;
using System.ComponentModel.Composition;
using System.Windows.Interop;
using Selvivik.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Selvivik.Common.Messaging;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Constants;
using Telerik.Windows.Controls.Charting;
using System.Runtime.InteropServices;
#endregion

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {



        private void CaptureReport()
        {
            try
            {
                // The duration starts as the login duration, if one is present, and the capture
                // window is added to it. For example, a 5 second login with a capture from
                // 10:00:00 to 10:00:12 gives 17 seconds.
                TimeSpan ts = new TimeSpan();
                dynamic startTimer = null;
                dynamic endTimer = null;
                if (responseData.ContainsKey("LoginDuration"))
                {
                    dynamic sessionTimer = responseData["LoginDuration"];
                    ts = (TimeSpan)sessionTimer;
                }

                if (responseData.ContainsKey("CaptureStartTimer"))
                {
                    dynamic originalStartTimeTask = responseData["CaptureStartTimer"];
                    startTimer = (DateTime)originalStartTimeTask;
                }

                if (responseData.ContainsKey("CaptureEndTimer"))
                {
                    dynamic endTimeTask = responseData["CaptureEndTimer"];
                    endTimer = (DateTime)endTimeTask;
                }


                // Both timers are dynamic, so the subtraction is resolved at run time as DateTime
                // minus DateTime, which yields a TimeSpan.
                if (startTimer != null && endTimer != null)
                {
                    var timeDuration = endTimer - startTimer;
                    if (timeDuration != null)
                    {
                        ts += timeDuration;
                    }
                }


                // A top-level error replaces any earlier message text, while errors for the result
                // set further down are appended to it.
                if (responseData.ContainsKey("Error"))
                {
                    captureModel.Message = responseData["Error"].ToString();
                }

                Dictionary<string, dynamic> reportJson = new Dictionary<string, dynamic>();
                // For IE the payload is first parsed as JSON text, and if that fails it is read as
                // a key/value collection. If both fail, reportJson stays empty, so no key lookup
                // below finds anything and the stored pieces stay null or empty.
                if (browserType == Common.Browser.IE)
                {
                    try
                    {
                        reportJson = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(responseData["responseData"].ToString());
                    }
                    catch
                    {
                        try
                        {
                            ICollection<KeyValuePair<string, dynamic>> pairs = responseData["responseData"] as ICollection<KeyValuePair<string, dynamic>>;
                            reportJson = pairs.ToDictionary(e => e.Key, e => e.Value);
                        }
                        catch
                        {

                        }
                    }
                }
                else
                {
                    // Other browsers hand over a key/value collection directly. If the cast gives
                    // null, ToDictionary throws and the outer catch logs it, so nothing is stored
                    // on the model.
                    ICollection<KeyValuePair<string, dynamic>> pairs = responseData["responseData"] as ICollection<KeyValuePair<string, dynamic>>;
                    reportJson = pairs.ToDictionary(e => e.Key, e => e.Value);

                }

                string sourceName = captureModel.Source_Path.Split('/').Last();
                // The lower-cased result set becomes part of the data and error key names built
                // further down.
                string resultSet = captureModel.Data_ResultSet.ToString().ToLower();

                byte[] marksData = null;
                byte[] filtersData = null;
                byte[] dataData = null;
                List<TableauParameter> parameters = new List<TableauParameter>();

                string targetName = string.Empty;
                if (category.ToLower() == "target")
                {
                    targetName = captureModel.Target_Path.Split('/').Last();
                }

                try
                {
                    // Data and error keys use the target name when the category is "target",
                    // compared without regard to case; otherwise they use the source name.
                    string reportName = captureModel.Source_Name;
                    if (category.Equals("target", StringComparison.InvariantCultureIgnoreCase))
                    {
                        reportName = captureModel.Target_Name;
                    }

                    List<TableauFilter> sheetsFilters = new List<TableauFilter>();

                    // A BIDATADOC source reads every key containing "_Filters" except
                    // "Default_Filters", whatever sheet it belongs to.
                    if (captureModel.Source_ModelType == BIModelType.BIDATADOC)
                    {
                        List<TableauFilter> filters = new List<TableauFilter>();
                        foreach (KeyValuePair<string, dynamic> ele in reportJson.Where(f => !f.Key.Equals("Default_Filters", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            if (ele.Key.Contains("_Filters"))
                            {
                                var val = ele.Value;
                                // With IE the value is JSON text, so it is parsed and
                                // re-serialized through JToken before FilterValueConverter
                                // deserializes it into filters.
                                if (captureModel.BICONN_ID_ONE.SelectedBrowser == Common.Browser.IE)
                                {
                                    JToken ret = JToken.Parse(val);
                                    val = ret.ToString();
                                }
                                List<TableauFilter> sheetFilterList = JsonConvert.DeserializeObject<List<TableauFilter>>(val, new Selvivik.CommonControls.Converter.FilterValueConverter());
                                foreach (var filter in sheetFilterList)
                                {
                                    // The first filter seen with a given name wins. If two sheets
                                    // both expose "Region", only the first one's filter is kept.
                                    if (sheetsFilters.Where(f => f.Name == filter.Name).Count() == 0)
                                    {
                                        sheetsFilters.Add(filter);
                                    }
                                }
                            }

                        }

                    }
                    else
                    {
                        string worksheetsList = string.Empty;
                        bool worksheetFilteringAtCapture = false;
                        // This config setting picks where sheet names come from: the worksheets
                        // the user selected, or the source name alone. If the value does not parse
                        // as a bool, the flag stays false.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["GetAllFiltersForWorksheetOnCapture"].ToString(), out worksheetFilteringAtCapture);
                        if (worksheetFilteringAtCapture)
                        {
                            try
                            {
                                var worksheetsList_n = new ObservableCollection<VizObject>();
                                // WorksheetsList is read through the application dispatcher. The
                                // selected names are joined with commas, and any failure here
                                // leaves worksheetsList empty, so no sheet filters are collected.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    worksheetsList_n = this.WorksheetsList;
                                });
                                worksheetsList = string.Join(",", worksheetsList_n.Where(s => s.Selected).Select(s => s.Name));
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            worksheetsList = this.DataCompare_Model.Source_Name;
                        }

                        // Empty entries are dropped, and each name is URL-decoded before the key
                        // is formed, so "Sales%20Map" looks up "Sales Map_Filters".
                        string[] worksheetOrSheetList = worksheetsList.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string ws in worksheetOrSheetList)
                        {
                            if (reportJson.ContainsKey($"{System.Web.HttpUtility.UrlDecode(ws)}_Filters"))
                            {
                                var val = reportJson[$"{System.Web.HttpUtility.UrlDecode(ws)}_Filters"];
                                if (val != null)
                                {
                                    try
                                    {
                                        // Unlike the IE check in the BIDATADOC branch, this one
                                        // reads the browser from DataCompare_Model rather than
                                        // captureModel.
                                        if (this.DataCompare_Model.BICONN_ID_ONE.SelectedBrowser == Common.Browser.IE)
                                        {
                                            JToken ret = JToken.Parse(val);
                                            val = ret.ToString();
                                        }

                                        List<TableauFilter> sheetFilterList = JsonConvert.DeserializeObject<List<TableauFilter>>(val, new Selvivik.CommonControls.Converter.FilterValueConverter());
                                        foreach (var filter in sheetFilterList)
                                        {
                                            if (sheetsFilters.Where(f => f.Name == filter.Name).Count() == 0)
                                            {
                                                sheetsFilters.Add(filter);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A bad filter value on one sheet is only logged, and the
                                        // remaining sheets are still processed.
                                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                    }

                                }
                            }
                        }
                    }



                    string sheetsFiltersString = JsonConvert.SerializeObject(sheetsFilters);
                    // An empty filter list serializes to "[]". It is turned into an empty string
                    // so that filtersData becomes a zero-length array instead of the bytes of
                    // "[]".
                    if (sheetsFiltersString.Trim() == "[]")
                    {
                        sheetsFiltersString = string.Empty;
                    }

                    filtersData = System.Text.Encoding.UTF8.GetBytes(sheetsFiltersString);
					
                    // The key combines the decoded report name and the result set. A report
                    // "Sales" with result set "summary" is looked up as "Sales_summary_Data".
                    if (reportJson.ContainsKey($"{System.Web.HttpUtility.UrlDecode(reportName)}_{resultSet}_Data"))
                    {
                        var resData = reportJson[$"{System.Web.HttpUtility.UrlDecode(reportName)}_{resultSet}_Data"];
                        if (resData != null)
                        {
                            try
                            {
                                string data = JsonConvert.SerializeObject(resData);
                                // As with filters, an empty data array is stored as zero bytes
                                // rather than "[]".
                                if (data.Trim() == "[]")
                                {
                                    data = string.Empty;
                                }
                                dataData = System.Text.Encoding.UTF8.GetBytes(data);
                            }
                            catch (Exception ex)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            }
                        }
                    }

                    if (reportJson.ContainsKey($"{System.Web.HttpUtility.UrlDecode(reportName)}_{resultSet}_Error"))
                    {
                        var resData = reportJson[$"{System.Web.HttpUtility.UrlDecode(reportName)}_{resultSet}_Error"];
                        // A non-empty error text for this result set is appended to the message
                        // and marks the capture as failed.
                        if (resData != null && !string.IsNullOrEmpty(resData.ToString()))
                        {
                            captureModel.Message += resData.ToString();
                            captureModel.Status = EStatus.Fail;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Failures in the filter, data and error extraction are only logged here, so
                    // parameters and marks are still read below.
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }

                // Parameters replace the empty default list only when the value is non-empty.
                // Otherwise an empty list is stored when readParameters is set.
                if (reportJson.ContainsKey("Workbook_Parameters"))
                {
                    var val = reportJson["Workbook_Parameters"];
                    if (val != null && !string.IsNullOrEmpty(val.ToString()))
                    {
                        if (browserType == Common.Browser.IE)
                        {
                            JToken ret = JToken.Parse(val);
                            val = ret.ToString();
                        }
                        // Unlike filters, parameters are deserialized without
                        // FilterValueConverter.
                        parameters = JsonConvert.DeserializeObject<List<TableauParameter>>(val);
                    }
                }

                // Marks are kept as the UTF-8 bytes of their string form, re-serialized through
                // JToken first for IE. Because the value is dynamic, GetBytes is bound at run time
                // to the string overload.
                if (reportJson.ContainsKey("Marks"))
                {
                    var resData = reportJson["Marks"];
                    if (resData != null && !string.IsNullOrEmpty(resData.ToString()))
                    {
                        if (browserType == Common.Browser.IE)
                        {
                            JToken ret = JToken.Parse(resData);
                            resData = ret.ToString();
                        }

                        marksData = System.Text.Encoding.UTF8.GetBytes(resData);
                    }
                }

                // "Source" is matched without regard to case. Each flag controls whether its piece
                // overwrites the model, so with a flag off the model keeps its previous value even
                // if something was captured.
                if (category.Equals("Source", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (readMarks)
                    {
                        captureModel.SourceMarksData = marksData;
                    }
                    if (readFilters)
                    {
                        captureModel.SourceFiltersData = filtersData;
                    }
                    if (readParameters)
                    {
                        captureModel.SourceParametersCollection = parameters;
                    }
                    if (readData)
                    {
                        captureModel.Source_Data = dataData;
                    }
                }
                else if (category.Equals("target", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (readMarks)
                    {
                        captureModel.TargetMarksData = marksData;
                    }
                    if (readFilters)
                    {
                        captureModel.TargetFiltersData = filtersData;
                    }
                    if (readParameters)
                    {
                        captureModel.TargetParametersCollection = parameters;
                    }
                    if (readData)
                    {
                        captureModel.Target_Data = dataData;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure outside the inner handlers, such as a missing "responseData" key or
                // a null Source_Path, ends the capture with only a log entry.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
