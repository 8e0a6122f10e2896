/*
 * Turns sheet results taken from a response dictionary into byte buffers on this partial
 * ReportRunModel. ReadSheetDataFromResponse serializes the data entry, keyed by the URL-decoded
 * model name and the lowercased result set, into TargetData and appends any error entry to
 * Message. ReadSheet_MetaDataResponse deserializes the filters entry, keeps the first filter for
 * each name and stores the result in TargetFiltersData. The private ProcessReportData rewrites
 * TargetData as quoted CSV capped at a row count, using a temporary file that it deletes
 * afterwards. All three methods read Model, and two read Settings, so both must be set first.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Holds JSON text after ReadSheetDataFromResponse and quoted CSV after ProcessReportData;
        /// an empty "[]" result is stored as zero bytes.
        /// </summary>
        public byte[] TargetData { get; set; }

        public byte[] TargetFiltersData { get; set; }

        public ReportModel Model { get; set; }

        public ReportSettings Settings { get; set; }

        private void ProcessReportData()
        {
            // Report models and empty or missing data are left unchanged.
            if (Model.ModelType == BIModelType.Report || TargetData == null || TargetData.Length <= 0)
            {
                return;
            }
            int compareRowsCount = Settings.CompareRowsCount;
            // A non-positive setting falls back to MaxRowsCount from config; if that value does
            // not parse, the cap becomes 0, and the row loop below still writes one row before
            // breaking.
            if (compareRowsCount <= 0)
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out compareRowsCount);
            }
            string text = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
            // The GUID file name keeps concurrent runs from sharing a file, so the File.Exists
            // check normally passes.
            string text2 = Path.Combine(text, Guid.NewGuid().ToString() + ".csv");
            if (!File.Exists(text2))
            {
                if (!Directory.Exists(text))
                {
                    Directory.CreateDirectory(text);
                }
                try
                {
                    using (FileStream fileStream = new FileStream(text2, FileMode.Create, FileAccess.Write))
                    {
                        fileStream.Write(TargetData, 0, TargetData.Length);
                        fileStream.Close();
                    }
                    TargetData = File.ReadAllBytes(text2);
                    // Parses the written bytes as .csv into a table, passing the row cap.
                    DataTable dataTable = ByteDataHelper.ReadToDataTable(TargetData, compareRowsCount, true, false, ".csv");
                    StringBuilder stringBuilder = new StringBuilder("");
                    // Wraps each header in double quotes and doubles any inner quotes, so a column
                    // named Say "hi" becomes "Say ""hi""".
                    IEnumerable<string> enumerable = from column in dataTable.Columns.Cast<DataColumn>()
                                                     select "\"" + column.ColumnName.ToString().Replace("\"", "\"\"") + "\"";
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out var result);
                    if (result)
                    {
                        // Only headers have their commas replaced with underscores; data cells
                        // keep their commas.
                        enumerable = enumerable.Select((string r) => r.Replace(',', '_'));
                    }
                    // If the table has no columns, nothing is appended and TargetData becomes zero
                    // bytes.
                    if (enumerable.Count() > 0)
                    {
                        stringBuilder.AppendLine(string.Join(",", enumerable));
                        int num = 0;
                        foreach (DataRow row in dataTable.Rows)
                        {
                            IEnumerable<string> enumerable2 = from field in row.ItemArray
                                                              select "\"" + field.ToString().Replace("\"", "\"\"") + "\"";
                            stringBuilder.AppendLine(string.Join(",", enumerable2));
                            num++;
                            // Stops at the cap; with a cap of 100 and 250 rows, the output holds
                            // the header plus 100 data rows.
                            if (num >= compareRowsCount)
                            {
                                break;
                            }
                        }
                    }
                    TargetData = Encoding.UTF8.GetBytes(stringBuilder.ToString());
                }
                catch (Exception ex)
                {
                    // After a failure, TargetData keeps whatever value it had reached, either the
                    // original bytes or the bytes read back from the file.
                    Logger4Net.WriteException(ex);
                }
            }
            // Removes the temporary file whether the conversion succeeded or not.
            if (File.Exists(text2))
            {
                File.Delete(text2);
            }
        }

        public void ReadSheetDataFromResponse(Dictionary<string, object> responseData)
        {
            // Builds the key suffix; for example, model name "Sales%20Sheet" with result set
            // Summary gives the key "Sales Sheet_summary_Data".
            string text = Model.Data_ResultSet.ToString().ToLower();
            try
            {
                if (responseData.ContainsKey($"{HttpUtility.UrlDecode(Model.Name)}_{text}_Data"))
                {
                    object obj = responseData[$"{HttpUtility.UrlDecode(Model.Name)}_{text}_Data"];
                    if (obj != null)
                    {
                        try
                        {
                            string text2 = JsonConvert.SerializeObject(obj);
                            // An empty JSON array becomes an empty string, so TargetData ends up
                            // with zero bytes.
                            if (text2.Trim() == "[]")
                            {
                                text2 = string.Empty;
                            }
                            TargetData = Encoding.UTF8.GetBytes(text2);
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                }
                // The error entry is checked even when no data entry was found.
                if (!responseData.ContainsKey($"{HttpUtility.UrlDecode(Model.Name)}_{text}_Error"))
                {
                    return;
                }
                object obj2 = responseData[$"{HttpUtility.UrlDecode(Model.Name)}_{text}_Error"];
                if (!string.IsNullOrEmpty(obj2.ToString()))
                {
                    ReportRunModel reportRunModel = this;
                    // Appends the error text directly, with no separator between successive
                    // errors.
                    reportRunModel.Message = reportRunModel.Message + obj2.ToString();
                }
            }
            catch (Exception ex2)
            {
                Logger4Net.WriteException(ex2);
            }
        }

        public void ReadSheet_MetaDataResponse(Dictionary<string, object> responseData)
        {
            // Runs only when filter comparison is enabled and the response has a "<decoded
            // name>_Filters" entry.
            if (!Settings.CompareAppliedfilters || !responseData.ContainsKey($"{HttpUtility.UrlDecode(Model.Name)}_Filters"))
            {
                return;
            }
            object obj = responseData[$"{HttpUtility.UrlDecode(Model.Name)}_Filters"];
            if (obj == null)
            {
                return;
            }
            try
            {
                // For the headless browser, the value is parsed as JSON and re-rendered through
                // JToken before it is deserialized.
                if (Model.BIModel.SelectedBrowser == Browser.Headless)
                {
                    JToken jToken = JToken.Parse(obj.ToString());
                    obj = jToken.ToString();
                }
                List<TableauFilter> list = JsonConvert.DeserializeObject<List<TableauFilter>>(obj.ToString(), new FilterValueConverter());
                List<TableauFilter> list2 = new List<TableauFilter>();
                foreach (TableauFilter filter in list)
                {
                    // Keeps the first filter for each name in the original order; later filters
                    // with the same name are dropped.
                    if (list2.Where((TableauFilter f) => f.Name == filter.Name).Count() == 0)
                    {
                        list2.Add(filter);
                    }
                }
                string text = JsonConvert.SerializeObject(list2);
                // An empty filter list is stored as zero bytes, as with the sheet data.
                if (text.Trim() == "[]")
                {
                    text = string.Empty;
                }
                TargetFiltersData = Encoding.UTF8.GetBytes(text);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
