/*
 * Turns the browser's capture response into data on a test case. Inside a dispatched action, the
 * nested payload is first turned into a flat dictionary. Workbook parameters from that dictionary
 * are then deserialized into the test case's parameter collection. Filter lists from every filter
 * key are merged into one list with no repeated names and stored as UTF-8 JSON bytes. For the
 * Baker browser the payload and its values arrive as JSON text and are parsed; for other browsers
 * they arrive as key/value collections.
 */
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Lib;
using Selvivik.Entities;
using Microsoft.Practices.Prism;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows;
using System.Text;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Reads the partial capture response from the browser
        /// Data in the dictionary is retrved as follows. 
        /// 0. Calculates Login Duration by calucating diff between capturing start and end time.
        /// 1. Parameters in a tabular format.
        /// 2. Filter data.
        /// </summary>
        /// <param name="responseData">Dictionary which needs to be converted in proper json format</param>
        private static void ReadCaptureResponse(PerformanceModel testCase, Boolean captureMarks, Boolean captureFilters, Dictionary<string, Object> responseData, bool captureParameters) 
        {
            // All reading of the response and every assignment to the test case happen inside the
            // action handed to ApplicationDispatcher.Instance.Dispatch.
            ApplicationDispatcher.Instance.Dispatch(() => {
                TimeSpan LoginDurationTimetaken = new TimeSpan();
                dynamic captureStartTime = null;
                dynamic captureEndTime = null;
                LoginDurationTimetaken = ( responseData.ContainsKey("LoginDuration")) ? (TimeSpan)responseData["LoginDuration"] : LoginDurationTimetaken;
                captureStartTime = (responseData.ContainsKey("CaptureStartTimer")) ? (DateTime)responseData["CaptureStartTimer"] : captureStartTime;
                captureEndTime = (responseData.ContainsKey("CaptureEndTimer")) ? (DateTime)responseData["CaptureEndTimer"] : captureEndTime;
                if ((captureStartTime != null && captureEndTime != null))
                {
                    if (LoginDurationTimetaken != null)
                    {
                        var time = captureEndTime - captureStartTime;
                        if (time != null)
                            LoginDurationTimetaken = LoginDurationTimetaken + time;
                    }
                }

                // Stays empty when the response has no "responseData" entry, so the parameter and
                // filter steps find nothing and FiltersData, if captured, becomes a zero-length
                // byte array.
                Dictionary<String, Object> dataFormatted = new Dictionary<string, object>();

                if (responseData.ContainsKey("responseData"))
                {
                    if(testCase.BIModel.SelectedBrowser == Browser.Baker)
                    {
                        // Baker returns the payload as JSON text; if parsing fails it is read as a
                        // key/value collection instead, and if that also fails the exception is
                        // swallowed and dataFormatted stays empty.
                        try
                        {
                            dataFormatted = JsonConvert.DeserializeObject<Dictionary<string, Object>>(responseData["responseData"].ToString());
                        }
                        catch { 
                            try { 
                                var actualData = responseData["responseData"] as ICollection<KeyValuePair<String, Object>>;
                                dataFormatted = actualData.ToDictionary<KeyValuePair<String, Object>, String, Object>(e => e.Key, e => e.Value);
                            } catch { 
                            }
                        }
                    }
                    else {
                        // Other browsers hand over a collection of key/value pairs, which is
                        // copied into a dictionary by key.
                        var data = responseData["responseData"] as ICollection<KeyValuePair<String, Object>>;
                        dataFormatted = data.ToDictionary<KeyValuePair<String, Object>, String, Object>(e => e.Key, e => e.Value);
                    }
                }

                // Parameters are replaced only when requested and the entry holds non-empty text;
                // otherwise ParametersCollection keeps its earlier value.
                if (captureParameters && dataFormatted.ContainsKey("Workbook_Parameters"))
                {
                    dynamic param = dataFormatted["Workbook_Parameters"];
                    if (param != null && !string.IsNullOrEmpty(param.ToString()))
                    {
                        if(testCase.BIModel.SelectedBrowser == Browser.Baker)
                        {
                            // For Baker the value is JSON text, which JToken.Parse and ToString
                            // reformat before it is deserialized into the parameter list.
                            param = Newtonsoft.Json.Linq.JToken.Parse(param).ToString();
                        }
                        testCase.ParametersCollection = JsonConvert.DeserializeObject<List<TableauParameter>>(param);
                    }
                }

                List<TableauFilter> filtersList = new List<TableauFilter>();

                // Every key containing "_Filters" (a case-sensitive match) is read, except
                // "Default_Filters", which is skipped in any letter case.
                foreach (KeyValuePair<string, Object> entry in dataFormatted.Where(f => !f.Key.Equals("Default_Filters", StringComparison.InvariantCultureIgnoreCase)))
                {
                    if (entry.Key.Contains("_Filters"))
                    {
                        dynamic filters = entry.Value;
                        if (testCase.BIModel.SelectedBrowser == Browser.Baker)
                        {
                            filters = Newtonsoft.Json.Linq.JToken.Parse(filters).ToString();
                        }
                        // Each filter key's value is deserialized into a list of TableauFilter,
                        // with FilterValueConverter passed to the serializer for this call.
                        List<TableauFilter> filterCollection = JsonConvert.DeserializeObject<List<TableauFilter>>(filters, new FilterValueConverter());
                        foreach (var filter in filterCollection)
                        {
                            // Filters are merged by Name and the first one met is kept: if
                            // "A_Filters" yields Region and "B_Filters" yields Region and Year,
                            // the list ends with one Region and one Year.
                            if (filtersList.Where(f => f.Name == filter.Name).Count() == 0)
                            {
                                filtersList.Add(filter);
                            }
                        }
                    }
                }

                // An empty list serializes to "[]", which is turned into an empty string so
                // FiltersData gets zero bytes rather than the text "[]".
                var filterData = JsonConvert.SerializeObject(filtersList);
                if(filterData.Trim() == "[]")
                    filterData = string.Empty;
                // Filters are parsed even when captureFilters is false, but they are only written
                // to FiltersData when it is true.
                if (captureFilters)
                    testCase.FiltersData = System.Text.Encoding.UTF8.GetBytes(filterData);
            });
        }
    }
}
