/*
 * Turns a worksheet-data download into a CSV payload with a pass, warning or error status, and
 * builds the ordered browser script steps that produce that download. GetSeleniumStepsForRun emits
 * rows that initialise the embedded view, apply the selected parameters, filters and marks, and
 * finally fetch the worksheet data. ProcessReportData later takes the bytes in RunModel.Data,
 * re-reads them as a table capped at a row limit, and rewrites them as quoted CSV. Both methods
 * read switches from ConfigSharedData.Instance.ConfigSettings and Settings. They share the row
 * limit CompareRowsCount, though only ProcessReportData falls back to MaxRowsCount when that limit
 * is zero or negative.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        private void ProcessReportData(RunModel model)
        {
            // The row cap comes from CompareRowsCount, or from the MaxRowsCount setting when the
            // first is zero or negative; if MaxRowsCount does not parse, TryParse leaves the cap
            // at 0.
            int rows_count = Settings.CompareRowsCount;
            if(rows_count <=0)
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rows_count);
            if (model.Data != null && model.Data.Length > 0)
            {
                // Status is set to Pass before conversion, so a conversion that throws leaves Pass
                // in place, with the exception only logged.
                model.Status = EStatus.Pass;

                var tempPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                // A new GUID name gives each run its own file, so the existence check below
                // normally passes.
                var sourceCSVFile = Path.Combine(tempPath, Guid.NewGuid().ToString() + ".csv");
                if (!File.Exists(sourceCSVFile))
                {
                    if (!Directory.Exists(tempPath))
                    {
                        Directory.CreateDirectory(tempPath);
                    }
                    try
                    {
                        using (var fs = new FileStream(sourceCSVFile, FileMode.Create, FileAccess.Write))
                        {
                            fs.Write(model.Data, 0, model.Data.Length);
                            fs.Close();
                        }
                        // Data is reloaded from the written file, so if a later step throws, Data
                        // keeps these raw bytes rather than the rewritten CSV.
                        model.Data = System.IO.File.ReadAllBytes(sourceCSVFile);
                        var dt = ByteDataHelper.ReadToDataTable(model.Data, rows_count, true, false, ".csv");
                        var sb = new StringBuilder("");

                        // Each header is wrapped in double quotes and inner quotes are doubled, so
                        // a column named a"b becomes "a""b".
                        IEnumerable<string> columnNames = dt.Columns.Cast<DataColumn>()
                                          .Select(column => $"\"{column.ColumnName.ToString().Replace("\"", "\"\"")}\"");
                        bool Replacecommaincsv = true;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out Replacecommaincsv);
                        // Commas are replaced only when the setting parses as true; a missing or
                        // unparsable value makes TryParse yield false.
                        if (Replacecommaincsv)
                        {
                            columnNames = columnNames.Select(r=> r.Replace(',', '_'));
                        }
                        // With no columns the builder stays empty, so Data becomes zero bytes and
                        // falls into the empty-data branch below.
                        if (columnNames.Count() > 0)
                        {
                            sb.AppendLine(string.Join(",", columnNames));
                            var i = 0;
                            foreach (DataRow row in dt.Rows)
                            {
                                IEnumerable<string> fields = row.ItemArray.Select(field => $"\"{field.ToString().Replace("\"", "\"\"")}\"");
                                sb.AppendLine(string.Join(",", fields));
                                i++;
                                // With a cap of 100, the header plus at most 100 quoted rows are
                                // written, even if the table holds more.
                                if (i >= rows_count)
                                    break;
                            }
                        }
                        model.Data = Encoding.UTF8.GetBytes(sb.ToString());
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            }
            // Runs whether or not conversion happened, so null input, empty input or an empty
            // rewritten CSV all replace the Pass status.
            if (model.Data == null ||  model.Data.Count() <= 0)
            {
                bool emptyDataAsWarning = false;
                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out emptyDataAsWarning);
                if (emptyDataAsWarning)
                {
                    model.Status = EStatus.Warning;
                    // The message is appended on a new line after any existing error text, keeping
                    // earlier messages.
                    model.Error = model.Error + Environment.NewLine + String.Format("Empty Data returned for : {0} ", model.Name);
                  
                }
                else
                {
                    model.Status = EStatus.Error;
                    model.Error = model.Error + Environment.NewLine + String.Format("Empty Data returned for : {0} ", model.Name);
                }
                return;
            }
        }
        /// <summary>
        /// Returns a table with the schema of Selvivik_Scripts and no rows, since DataTable.Clone
        /// copies structure only. Rows are filled in execution order, each with a command, a script
        /// or text, and a third value that is an expected result, a status text or empty.
        /// </summary>
        private DataTable GetSeleniumStepsForRun(TableauInitializationParameters initParams)
        {
            var table = this.Model.ConnectionOneModel.Selenium_Scripts.Clone();

            // Only the last path segment is kept: "site/book/Sheet1" gives "Sheet1".
            string dashboard = this.Model.ReportPath.Split('/').Last();
            var replaceSpecialCharactersInWorksheetName = false;
            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out replaceSpecialCharactersInWorksheetName);
            if (replaceSpecialCharactersInWorksheetName)
            {
                // Decoding runs after the split, so an encoded slash inside a name, such as
                // "Sales%2FRegion", is not cut and becomes "Sales/Region".
                dashboard = dashboard.Replace("%2F", "/").Replace("%5C", @"\");
            }
            dashboard = SeleniumDriverPool.Modify_names(dashboard);
            // The first steps check the page title, wait for DOM readiness, pass the
            // initialisation JSON, then wait for load and interactivity before any other step.
            table.Rows.Add("assertTitle", "Selvivik Embed", string.Empty);
            table.Rows.Add("runScriptAndWait", "return window.IsDOMReady;", "true");
            // JavaScriptStringEncode escapes the JSON so it can sit inside a single-quoted script
            // literal.
            table.Rows.Add("runScript", "window.Initialize_Vizualization('" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(initParams)) + "');", string.Empty);
            table.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
            table.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
            if (this.Model.RefreshReportData)
            {
                table.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            }
            if (Settings.CompareParameters)
            {
                table.Rows.Add("runScript", " window.Get_WorkbookParameters()", string.Empty);
                table.Rows.Add("runScriptAndWait", "return window.parametersCaptured;", string.Empty);
            }

            if (Settings.CompareFilters)
            {
                table.Rows.Add("runScript", " window.Viz_GetFilters('" + System.Web.HttpUtility.JavaScriptStringEncode(dashboard) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(this.Model.Dashboard) + "');", "Downloading Filters for Worksheet.");
                table.Rows.Add("runScriptAndWait", "return window.FiltersCaptured;", string.Empty);
            }

            #region SelectParameters
            if (this.Model.ParametersCollection != null && this.Model.ParametersCollection.Count > 0)
            {
 

                List<TableauParameter> selectedParameters = this.Model.ParametersCollection.Where(p => p.Selected && !p.IsSystemParam).ToList();
                //Apply parameters
                if (selectedParameters.Count > 0)
                {
                    // Parameters are applied in Order_Number order, skipping system parameters.
                    foreach (var parameter in selectedParameters.OrderBy(p => p.Order_Number))
                    {
                        // The flag is reset before each change so the following wait cannot pass
                        // on the previous parameter's true value.
                        table.Rows.Add("runScript", "window.ParametersChanged=false;", string.Empty);
                        table.Rows.Add("runScript", "window.ChangeParameterValues('" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(parameter)) + "');", "Applying Parameter : " + parameter.Name);
                        table.Rows.Add("runScriptAndWait", "return window.ParametersChanged;", string.Empty);
                    }
                }
            }
            #endregion SelectParameters

            #region SelectFilters

            if (this.Model.FiltersData != null && this.Model.FiltersData.Length > 0)
            {
                string filters = Encoding.UTF8.GetString(this.Model.FiltersData);
               
                ObservableCollection<TableauFilter> Filters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(filters,
                    new FilterValueConverter());
                List<TableauFilter> selectedFilters = Filters.Where(f => f.Selected).ToList();

                // Each selected filter is narrowed to its selected values before it is serialised
                // into the apply call.
                foreach (TableauFilter filter in selectedFilters)
                    filter.FilterValues = new ObservableCollection<IFilterValue>(filter.FilterValues.Where(f => f.Selected).ToList());

                //Apply Filters
                if (selectedFilters.Count > 0)
                {
                    // State is not changed inside this loop, so every filter is sent with REPLACE.
                    string state = "REPLACE";

                    foreach (var filter in selectedFilters.OrderBy(p => p.Order_Number))
                    {
                        filter.StatusMessage = string.Empty;
                        table.Rows.Add("runScript", "window.Viz_ApplyFilters('"+System.Web.HttpUtility.JavaScriptStringEncode(dashboard)+"','"+System.Web.HttpUtility.JavaScriptStringEncode(this.Model.Dashboard)+"','" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(filter)) + "','" + state + "');", "Applying Filter : " + filter.Name);
                        table.Rows.Add("runScriptAndWait", "return window.FiltersApplied;", string.Empty);
                    }
                }
            }
            // This step is added whether or not any filters were applied.
            table.Rows.Add("runScript", "window.ResumeVizLayoutAutomaticUpdates();", string.Empty);
            #endregion SelectFilters

            #region SelectMarks

            if (this.Model.MarksData != null && this.Model.MarksData.Length > 0)
            {
                string marks = Encoding.UTF8.GetString(this.Model.MarksData);
                List<TableauMark> marksCollection = JsonConvert.DeserializeObject<List<TableauMark>>(marks,
                    new MarkValueConverter());

                marksCollection = marksCollection.Where(m => m.Selected).ToList();

                if (marksCollection.Count > 0)
                {
                    string state = "REPLACE";
                    foreach (var mark in marksCollection.OrderBy(p => p.Order_Number))
                    {
                        table.Rows.Add("runScript", "window.Viz_ApplyMarks('" + System.Web.HttpUtility.JavaScriptStringEncode(dashboard) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(this.Model.Dashboard) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(mark)) + "','" + state + "');", "Selecting mark : " + mark.Name);
                        table.Rows.Add("runScriptAndWait", "return window.MarksApplied;", string.Empty);
                        // Only the first mark replaces the selection; later marks add to it, so
                        // three marks send REPLACE, ADD, ADD.
                        state = "ADD";
                    }
                }
            }

            #endregion MarksFilters


            // Both is requested as summary, and the run parameters can override the choice;
            // fulldata is checked first, so it wins when both words are present.
            string data_ReturnType = this.Model.Data_ResultSet == ResultDataType.Both ? ResultDataType.Summary.ToString().ToLower() : this.Model.Data_ResultSet.ToString().ToLower();

            if (this.Model.Parameters.Contains("fulldata"))
            {
                data_ReturnType = ResultDataType.Raw.ToString().ToLower();
            }
            else if (this.Model.Parameters.Contains("summarydata"))
            {
                data_ReturnType = ResultDataType.Summary.ToString().ToLower();
            }
            #region GetWorksheetData
            // The maxRows option uses CompareRowsCount directly, without the MaxRowsCount fallback
            // used by ProcessReportData.
            var data_options = new TableauDataOptions() { maxRows = Settings.CompareRowsCount };
            data_options.includeAllColumns = false;
            table.Rows.Add("runScript", "window.Viz_GetWorkSheetData('" + System.Web.HttpUtility.JavaScriptStringEncode(dashboard) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(this.Model.Dashboard) + "','" + data_ReturnType + "','" + JsonConvert.SerializeObject(data_options) + "');", "Downloading data for Worksheet.");
            table.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
            
            // The last two steps collect the page log and then the response data, which the third
            // value labels as responseData.
            table.Rows.Add("runScript", "return window.GetCompleteLog();", string.Empty);
            table.Rows.Add("runScript", "return window.responseData;", "responseData");
            #endregion GetWorksheetData
            return table;
        }

    }
}
