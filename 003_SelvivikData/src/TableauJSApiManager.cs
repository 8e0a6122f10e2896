/*
 * Builds an XML command list for a visualiser page that sits beside the running assembly. Each
 * build call first resets a file URI to Visualiser.html and a new Command/Target/Value table.
 * AddApiParameters adds query parameters from ApiParameters to that URI and stores it as an "open"
 * row, while GetJsApiSteps stores the bare URI. Both then copy the caller's script rows and turn
 * the table into XML through a DataSet. If any step throws, the method returns an empty string.
 * The dataTable field keeps the last table built until Dispose releases it on the application
 * dispatcher.
 */
using Selvivik.Common.Behaviors;
using System;
using System.Data;
using System.IO;
using System.Text;

namespace Selvivik.Data
{
    /// <summary>
    /// This class helps building API URI string, which is used to prepare data from Tableau Visualisation.
    /// </summary>
    public class TableauJSApiManager : IDisposable
    {
        public DataTable dataTable;
        private StringBuilder urlBuilder;

        /// <summary>
        /// This function takes the API Parameters and API scripts and create an API to open the visualisation URI and get the respone in Two dimensional DataTable
        /// </summary>
        /// <param name="apiParams"> API Parameters passed by caller. </param>
        /// <param name="apiscripts"> API Scripts passed by caller. </param>
        /// <param name="includeOpenCmd"> include Open command or not. </param>
        /// <returns></returns>
        public string AddApiParameters(ApiParameters apiParams, DataRow[] apiscripts, bool includeOpenCmd = true)
        {
            string uriString = string.Empty;
            try
            {

                // Must run before anything else: it replaces urlBuilder and dataTable, so rows and
                // parameters from an earlier call never carry over.
                initialiseDataTableSchema();

                if (includeOpenCmd)
                {
                    // "uri" must come first, because AppendParams adds the "?" only for it and
                    // drops other names while the builder still ends in "?".
                    AppendParams("uri", apiParams.DashboardPath);
                    AppendParams("sheet", apiParams.SheetName);
                    // A part with a null or empty value is left out. For example, with SheetName
                    // "", MaxRows 1000 and IncludeAllColumns false, the query becomes
                    // "?uri=path&maxrows=1000&allColumns=False".
                    AppendParams("maxrows", apiParams.MaxRows.ToString());
                    AppendParams("allColumns", apiParams.IncludeAllColumns.ToString());
                    // GetTypeString returns an empty string for values it does not list, such as
                    // None, so then no type part is added.
                    AppendParams("type", GetTypeString(apiParams.DataSetToReturn));
                    AppendParams("format", apiParams.DataFormat);
                    AppendParams("capture", apiParams.WaitForCapture);
                    // The three values fill the Command, Target and Value columns; the open step
                    // has an empty Value.
                    dataTable.Rows.Add(new object[] { "open", urlBuilder.ToString(), string.Empty });
                }

                if (apiscripts != null)
                {
                    foreach (DataRow dRow in apiscripts)
                    {
                        // The source row's values are copied in order into a new row. A source row
                        // with more than three values makes Rows.Add throw, and the method then
                        // returns an empty string.
                        dataTable.Rows.Add(dRow.ItemArray);
                    }
                }

                DataSet ds = new DataSet();
                ds.Tables.Add(dataTable);
                StringWriter sw = new StringWriter();
                // The XML text from WriteXml, not a URI, is what the caller gets back.
                ds.WriteXml(sw);
                uriString = sw.ToString();
            }
            catch
            {
            }
            return uriString;
        }

        public string GetJsApiSteps(DataRow[] apiscripts, bool includeOpenCmd = true)
        {
            string uriString = string.Empty;
            try
            {

                initialiseDataTableSchema();

                if (includeOpenCmd)
                {
                    // No AppendParams call runs here, so Target is the bare file URI with no query
                    // string.
                    dataTable.Rows.Add(new object[] { "open", urlBuilder.ToString(), string.Empty });
                }

                if (apiscripts != null)
                {
                    foreach (DataRow dRow in apiscripts)
                    {
                        dataTable.Rows.Add(dRow.ItemArray);
                    }
                }

                DataSet ds = new DataSet();
                ds.Tables.Add(dataTable);
                StringWriter sw = new StringWriter();
                ds.WriteXml(sw);
                uriString = sw.ToString();
            }
            catch
            {
            }
            return uriString;
        }

        private string GetTypeString(ResponseData type)
        {
            string typeString = string.Empty;

            switch (type)
            {
                case ResponseData.summary:
                    typeString = "summary";
                    break;
                case ResponseData.fulldata:
                    typeString = "fulldata";
                    break;
                case ResponseData.marks:
                    typeString = "marks";
                    break;
                case ResponseData.sheetslist:
                    typeString = "sheets";
                    break;
                case ResponseData.sheetswithdata:
                    typeString = "sheetsdata";
                    break;
            }
            return typeString;
        }

        private void initialiseDataTableSchema()
        {
            // Visualiser.html is expected under an Selvivik.TableauVisualiser folder beside the
            // running assembly.
            var appContextWithData = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Selvivik.TableauVisualiser", "Visualiser.html");
            // AbsoluteUri turns the local path into a file URI and escapes characters such as
            // spaces.
            urlBuilder = new StringBuilder(new Uri(appContextWithData).AbsoluteUri);

            dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("Command"));
            dataTable.Columns.Add(new DataColumn("Target"));
            dataTable.Columns.Add(new DataColumn("Value"));
        }

        private void AppendParams(string name, string value)
        {
            if (name == "uri")
            {
                if (!urlBuilder.ToString().EndsWith("?"))
                    urlBuilder.Append("?");

                urlBuilder.Append(String.Format("{0}={1}", name, value));
            }
            else if (!urlBuilder.ToString().EndsWith("?") && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
            {
                // Names and values are added as given, with no URL escaping.
                urlBuilder.Append(String.Format("&{0}={1}", name, value));
            }
        }

        public void Dispose()
        {
            // Runs through the application dispatcher; dataTable is null if neither build method
            // has run, and there is then nothing to dispose.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                if (dataTable != null)
                    dataTable.Dispose();
                GC.Collect();
                GC.SuppressFinalize(this);
             });
        }
    }
}
