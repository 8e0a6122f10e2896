/*
 * Derives pass, warning or error status for a report and for its worksheet children, builds the
 * child list of worksheet reports, and normalises CSV benchmark bytes. PopulateSheets asks
 * TableauServiceContext for the sheet list. If that throws, it runs browser automation steps
 * instead and reads the worksheet names from the JSON it returns. Either way, it adds one child
 * ReportModel per sheet and output kind to SheetModelCollection. EvaluateCsvData then rolls the
 * children's Access values up into the parent, and LoadWorksheetList copies child names into
 * Properties.WorksheetsList. ProcessReportData works on a given model, rebuilding its CSV and
 * setting its status, with empty data handled as in EvaluateCsvData.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.IO.Compression;
using System.Data;
using Selvivik.Common;
using yaml = Selvivik.Entities;
using entities = Selvivik.Entities;
using System.Collections.Generic;
using Selvivik.Entities;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Data;
using Selvivik.Entities.Interfaces;
using Selvivik.Common.Data;
using Selvivik.Data.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using Telerik.Windows.Controls;
using ModelEntities = Selvivik.Entities;
using System.Windows;
using static Selvivik.Common.DelegateFactory;
using System.Diagnostics;
using System.Windows.Resources;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportModel : SelvivikViewModelBase, ITableauEntity, IDisposable
    {
        /// <summary>
        /// Sets Access, BenchmarkResult and BenchmarkUpdate on this report. A dashboard takes its
        /// status from its child sheets, while any other type takes it from whether BenchmarkData
        /// holds bytes.
        /// </summary>
        public void EvaluateCsvData()
        {
            bool EmptyDataAsWarning = false;
            // bool.TryParse writes false when the setting does not parse, so a missing or
            // malformed value makes empty data an Error rather than a Warning.
            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out EmptyDataAsWarning);
            if (this.ModelType == BIModelType.Tableau_Dashboard)
            {
                EStatus Status = EStatus.Pass;
                // A dashboard with no children keeps its current Access and Message, because
                // nothing below runs.
                if (SheetModelCollection.Count > 0)
                {
                    int PassCount = SheetModelCollection.Where(s => s.Access == EStatus.Pass).Count();
                    int ErrorCount = SheetModelCollection.Where(s => s.Access == EStatus.Error).Count();
                    int FailCount = SheetModelCollection.Where(s => s.Access == EStatus.Fail).Count();
                    int WarningCount = SheetModelCollection.Where(s => s.Access == EStatus.Warning).Count();
                    // Pass is given only when every child passed; the counts below are used only
                    // when at least one did not.
                    if (SheetModelCollection.Count == PassCount)
                    {
                        BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        Access = EStatus.Pass;
                    }
                    else
                    {
                        // Precedence is Error, then Fail, then Warning. For example, children
                        // Pass, Fail and Warning give ErrorCount 0 and FailCount 1, so the parent
                        // is Fail. Adding one Error child makes the parent Error. If no child is
                        // Error, Fail or Warning, Status keeps its initial Pass.
                        if (ErrorCount == 0 && FailCount > 0)
                        {
                            Status = EStatus.Fail;
                        }
                        else if (ErrorCount > 0)
                        {
                            Status = EStatus.Error;
                        }
                        else if (ErrorCount == 0 && FailCount == 0 && WarningCount > 0)
                        {
                            Status = EStatus.Warning;
                        }

                        Access = Status;
                        BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                    }
                    // Child messages are appended to the parent's existing Message, not assigned,
                    // so a second call adds them again.
                    foreach (ReportModel child in this.SheetModelCollection)
                    {
                        this.Message += child.Message;
                    }
                }
            }
            else
            {
                if (BenchmarkData == null || BenchmarkData.Length <= 0)
                {
                    // When Message already carries the 0xBIV229 text, the report is marked Error
                    // whatever the EmptyDataAsWarning setting says. Only other empty-data cases
                    // consult the setting.
                    if (!Message.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString()))
                    {
                        if (EmptyDataAsWarning == true)
                        {
                            Logger4Net.Write(LogLevel.Debug, string.Format("Empty Data returned for : {0} ", Name));
                            BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            Access = EStatus.Warning;
                            Message = Message + Environment.NewLine + string.Format("Empty Data returned for : {0} ", Name);
                            // Returning here skips the Pass assignment at the end, so empty data
                            // never counts as a pass.
                            return;
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Info, string.Format("Empty Data returned for : {0} ", Name));
                            BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString(); ;
                            BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            Access = EStatus.Error;
                            Message = Message + Environment.NewLine + string.Format("Empty Data returned for : {0} ", Name);
                            return;
                        }
                    }
                    else
                    {
                        Logger4Net.Write(LogLevel.Info, string.Format("Empty Data returned for : {0} ", Name));
                        BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString(); ;
                        BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        Access = EStatus.Error;
                        Message = Message + Environment.NewLine + string.Format("Empty Data returned for : {0} ", Name);
                        return;
                    }
                }
                else
                {
                    Logger4Net.Write(LogLevel.Debug, string.Format("CSV Data Retrieved for {0}", Name));
                    Access = EStatus.Pass;
                }
            }
        }

        /// <summary>
        /// Fills SheetModelCollection with one child per worksheet of the dashboard described by
        /// model. Calling it again has no effect while the collection is non-empty.
        /// </summary>
        public void PopulateSheets(BIModel model)
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();
            if (this.SheetModelCollection.Count > 0)
                return;
            List<BIModel> modelCollection = new List<BIModel>();
            //HTTP END POST CALL IF CLOUD API ELSE INTEGRATED SELENIUM WAY
            try
            {
                // The service receives a clone carrying this report's type and name, so the
                // caller's model is not changed on this path. The fallback in the catch block does
                // rewrite model.tableau_content_url.
                BIModel cloneObj = (BIModel)model.Clone();
                cloneObj.ModelType = ModelType;
                cloneObj.Name = Name;
                List<BIModel> SheetsList = TableauServiceContext.Instance.RetrieveWorkSheets(cloneObj);

                // Sheets are sorted by name so children are added in a stable order, and only
                // entries typed Tableau_Worksheet become children.
                SheetsList = SheetsList.OrderBy(r => r.Name).ToList();
                foreach (BIModel tableauModels in SheetsList.Where(r => r.ModelType == BIModelType.Tableau_Worksheet))
                {
                    BIModel worksheet = new BIModel();
                    worksheet = CreateWorksheetObject(model, tableauModels.Name);
                    modelCollection.Add(worksheet);
                }
            }
            catch
            {
                TableauDataService service = new TableauDataService();
                int MaxRows = Settings.CompareRowsCount;
                // A non-positive CompareRowsCount falls back to the MaxRowsCount setting. If that
                // also fails to parse, TryParse leaves MaxRows at 0.
                if (MaxRows <= 0)
                {
                    int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out MaxRows);
                }

                // Adding 8, the length of "/sheets/", moves the index past that marker. For
                // example, ".../sheets/Dash/Sales/x" gives "Dash/Sales/x". That has three
                // segments, so the last one is cut and the URL ends in "/sheets/Dash/Sales".
                int index = model.tableau_content_url.IndexOf("/sheets/") + 8;
                string SheetNames = model.tableau_content_url.Substring(index, model.tableau_content_url.Length - index);
                if (SheetNames.Split(new char[] { '/' }).Length == 3)
                {
                    model.tableau_content_url = model.tableau_content_url.Substring(0, model.tableau_content_url.LastIndexOf('/'));
                }


                // The last URL segment, "Sales" in the example above, becomes sheetName. With
                // empty Parameters, the string starts with '&', and the TrimStart below removes
                // it. The URL then ends with "sheetName=Sales&maxrows=500&:refresh=no" when
                // MaxRows is 500 and RefreshReportData is false.
                string parameterStr = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}", Parameters, model.tableau_content_url.Split(new char[] { '/' }).Last(), MaxRows, RefreshReportData == true ? "yes" : "no");
                var parameters = service.GenerateApiParams(model, parameterStr);
                string url = service.ConstructDashboardUrl(model) + parameterStr.TrimStart(new char[] { '&' });

                service.apiManager = new TableauJSApiManager();
                // The step table is built in execution order: launch steps copied from the api
                // manager's table first, then the worksheet-listing steps appended after them.
                List<DataRow> commands = TableauTemplateService.GetLaunch_StepsTemplate((List<TableauFilter>)null);



                service.apiManager.AddApiParameters(new ApiParameters(url, "", 1000, false, ResponseData.Steps), commands.ToArray(), true);
                DataTable dt = service.SeleniumCommandsSchemaStructure;
                foreach (DataRow dr in service.apiManager.dataTable.Select())
                {
                    dt.Rows.Add(dr.ItemArray);
                }

                // True only for Tableau_2020_4_Dashboard, which selects that variant of the
                // worksheet-listing steps.
                bool isTableau_2020_4_WaySheets = model.ModelType != BIModelType.Tableau_2020_4_Dashboard ? false : true;
                List<DataRow> worksheetsCommands = TableauTemplateService.GetViz_Worksheets_StepsTemplate(isTableau_2020_4_WaySheets, 0);


                foreach (DataRow dr in worksheetsCommands)
                {
                    dt.Rows.Add(dr.ItemArray);
                }

                Dictionary<string, Object> keyValuePairs = new Dictionary<string, Object>();
                Object JsonString = null;
                if (model.SelectedBrowser == Common.Browser.CefSharp)
                {
                    BIModel.GetCookiesList();
                    var formUrl = service.apiManager.dataTable.Rows[0][1].ToString();
                    string finalUrl = string.Empty;
                    finalUrl = BIModel.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    if (!finalUrl.EndsWith("/"))
                    {
                        finalUrl += "/";
                    }
                    if (string.IsNullOrEmpty(BIModel.Bi_namespace.Trim()))
                    {
                        finalUrl += "projects";
                    }
                    else
                    {
                        string projectName = BIModel.Bi_namespace_display;
                        if (projectName.ToUpper().Trim() == "DEFAULT") projectName = string.Empty;
                        if (!string.IsNullOrEmpty(projectName))
                        {
                            finalUrl += "site/" + projectName + "/projects";
                        }
                        else
                        {
                            finalUrl += "projects";
                        }
                    }

                    // The run name joins TestPlan.Id, TestCaseId and Name with underscores and
                    // appends a new GUID with no separator. For example, it becomes "7_12_Sales"
                    // followed directly by the GUID, so every run gets a distinct name.
                    JsonString = service.ExecuteUsing_Cefsharp_HeadlessBrowser(model, dt, string.Format("{0}_{1}_{2}" + Guid.NewGuid().ToString(), TestPlan.Id, TestCaseId, Name));
                }
                else
                {
                    // Every browser other than CefSharp runs the same step table through Selenium.
                    JsonString = service.ExecuteSeleniumSteps(model, dt, true);
                }

                var SheetInfo = new List<VizObject>();
                var CustomViewInfo = new List<VizObject>();

                if (JsonString != null)
                {
                    // The automation result is read as a dictionary keyed by result name. Only the
                    // "WorkSheetsList" entry feeds the children created below.
                    keyValuePairs = JsonString as Dictionary<string, Object>;
                    if (keyValuePairs.ContainsKey("WorkSheetsList"))
                    {
                        try
                        {
                            // A JSON value that fails to deserialize is ignored, leaving SheetInfo
                            // empty, so no children come from this path.
                            var SheetInfoStr = Newtonsoft.Json.JsonConvert.DeserializeObject<List<VizObject>>(keyValuePairs["WorkSheetsList"].ToString());
                            if (SheetInfoStr != null)
                            {
                                SheetInfo.AddRange(SheetInfoStr);
                            }
                        }
                        catch
                        {

                        }
                    }
                    if (keyValuePairs.ContainsKey("CustomViewsList"))
                    {
                        try
                        {
                            var CustomInfoStr = Newtonsoft.Json.JsonConvert.DeserializeObject<List<VizObject>>(keyValuePairs["CustomViewsList"].ToString());
                            if (CustomInfoStr != null)
                            {
                                CustomViewInfo.AddRange(CustomInfoStr);
                            }
                        }
                        catch
                        {

                        }
                    }
                }

                foreach (VizObject sheet in SheetInfo)
                {
                    BIModel worksheet = new BIModel();
                    worksheet = CreateWorksheetObject(model, sheet.Name);
                    modelCollection.Add(worksheet);
                }
            }
            // Each sheet found by either path gets a Data child, an Image child or both, depending
            // on Data_ResultSet. With Both, three sheets yield six children.
            foreach (var item in modelCollection)
            {
                if (Data_ResultSet == ResultDataType.Data || Data_ResultSet == ResultDataType.Both)
                {
                    // The check on ReportPath, Name and output kind stops a sheet from being added
                    // twice for the same kind. Every child gets SelectedFormat "DATA", including
                    // Image children.
                    if (this.SheetModelCollection.Where(r => r.ReportPath == item.tableau_content_url && r.Name == item.Name && r.Data_ResultSet == ResultDataType.Data).FirstOrDefault() == null)
                    {
                        var reportModelObj = CreateTableauSheetObject(item);
                        reportModelObj.BIModel = BIModel;
                        reportModelObj.Data_ResultSet = ResultDataType.Data;
                        reportModelObj.Parameters = Parameters;
                        reportModelObj.SelectedFormat = "DATA";
                        this.SheetModelCollection.Add(reportModelObj);
                    }
                }
                if (Data_ResultSet == ResultDataType.Image || Data_ResultSet == ResultDataType.Both)
                {
                    if (this.SheetModelCollection.Where(r => r.ReportPath == item.tableau_content_url && r.Name == item.Name && r.Data_ResultSet == ResultDataType.Image).FirstOrDefault() == null)
                    {
                        var reportModelObj = CreateTableauSheetObject(item);
                        reportModelObj.BIModel = BIModel;
                        reportModelObj.Data_ResultSet = ResultDataType.Image;
                        reportModelObj.Parameters = Parameters;
                        reportModelObj.SelectedFormat = "DATA";
                        this.SheetModelCollection.Add(reportModelObj);
                    }
                }
                // The change notification is raised once per sheet, so bound views refresh as
                // children are added.
                OnPropertyChanged(() => this.SheetModelCollection);
            }
            timer.Stop();
            // The elapsed time is logged in seconds, at Trace level.
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Trace, "Populate sheets Duration : " + timer.Elapsed.TotalSeconds);
            timer.Reset();
        }


        /// <summary>
        /// Adds worksheet names to Properties.WorksheetsList without duplicates, comparing names
        /// case-insensitively. For example, an existing "Sales" blocks a child named "SALES". Model
        /// types other than the two handled here leave the list unchanged.
        /// </summary>
        public void LoadWorksheetList(Selvivik.Entities.BIModelCollection collection = null)
        {

            // For a dashboard, names come from the already-populated child collection, so
            // PopulateSheets has to run first for anything to be added.
            if (ModelType == BIModelType.Tableau_Dashboard && SheetModelCollection.Count > 0)
            {
                for (int i = 0; i < SheetModelCollection.Count; i++)
                {
                    if (this.Properties.WorksheetsList.Where(w => w.Name.Equals(SheetModelCollection[i].Name, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                    {
                        this.Properties.WorksheetsList.Add(new yaml.VizObject { Name = SheetModelCollection[i].Name });
                    }

                }
            }
            else if (ModelType == BIModelType.Tableau_Worksheet)
            {
                // A worksheet report takes its names from the supplied collection when that
                // collection has entries, and otherwise registers only its own Name.
                if (collection != null && collection.Count > 0)
                {
                    for (int i = 0; i < collection.Count; i++)
                    {
                        if (this.Properties.WorksheetsList.Where(w => w.Name.Equals(collection[i].Name, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                        {
                            this.Properties.WorksheetsList.Add(new yaml.VizObject { Name = collection[i].Name });
                        }
                    }
                }
                else
                {
                    if (this.Properties.WorksheetsList.Where(w => w.Name.Equals(this.Name, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                    {
                        this.Properties.WorksheetsList.Add(new yaml.VizObject { Name = this.Name });
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites model.BenchmarkData as quoted CSV capped at MaxRows rows and sets model's
        /// status. MaxRows comes from this instance's Settings, not from model.
        /// </summary>
        public void ProcessReportData(ReportModel model)
        {
            int MaxRows = this.Settings.CompareRowsCount;
            if (MaxRows <= 0)
            {
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out MaxRows);
            }
            // Model is marked Pass before parsing. A later parse failure is only logged and keeps
            // Pass, while a rebuild that yields no bytes is overridden by the empty-data branch
            // below.
            if (model.BenchmarkData != null && model.BenchmarkData.Length > 0)
            {
                model.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                model.BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                model.Access = EStatus.Pass;
                string tempPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                // Each call uses a fresh GUID file name under AppDirectory\TEMP, so concurrent
                // calls do not share a file. The directory is created on first use.
                string filePath = Path.Combine(tempPath, Guid.NewGuid().ToString() + ".csv");
                if (!File.Exists(filePath))
                {
                    if (!Directory.Exists(tempPath))
                    {
                        Directory.CreateDirectory(tempPath);
                    }
                    try
                    {
                        using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                        {
                            fs.Write(model.BenchmarkData, 0, model.BenchmarkData.Length);
                            fs.Close();
                        }
                        model.BenchmarkData = File.ReadAllBytes(filePath);
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                        // The bytes are parsed as CSV into a DataTable, with MaxRows passed as the
                        // row limit.
                        DataTable dt = ByteDataHelper.ReadToDataTable(model.BenchmarkData, MaxRows, true, false, ".csv");
                        var sb = new StringBuilder("");
                        // Each header is wrapped in double quotes, with embedded quotes doubled,
                        // so a name such as Net "Q1" becomes "Net ""Q1""". Commas inside quotes
                        // stay valid CSV.
                        var headerValues = dt.Columns.Cast<DataColumn>().Select(column => "\"" + column.ColumnName.ToString().Replace("\"", "\"\"") + "\"");
                        bool IsReplacecommaincsv = true;
                        // The initial true does not act as a default: when the setting does not
                        // parse, TryParse writes false and header commas are kept. When it is
                        // true, a header such as "Sales, Net" becomes "Sales_ Net". Data fields
                        // are never altered this way.
                        bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out IsReplacecommaincsv);
                        if (IsReplacecommaincsv) { headerValues = headerValues.Select(r => r.Replace(',', '_')); }
                        // A table with no columns leaves the builder empty, so BenchmarkData
                        // becomes zero bytes. The empty-data branch then turns the Pass set above
                        // into Warning or Error.
                        if (headerValues.Count() > 0)
                        {
                            sb.AppendLine(string.Join(",", headerValues));
                            int rowCount = 0;
                            foreach (DataRow row in dt.Rows)
                            {
                                IEnumerable<string> fields = row.ItemArray.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                                sb.AppendLine(string.Join(",", fields));
                                rowCount++;
                                // The loop stops once MaxRows rows are written. For example, 250
                                // rows with MaxRows 100 write 100 rows, and RowsLoaded becomes
                                // 100.
                                if (rowCount >= MaxRows)
                                {
                                    break;
                                }
                            }
                            model.Properties.RowsLoaded = rowCount;
                        }

                        // The rebuilt CSV replaces the original bytes as UTF-8 text.
                        model.BenchmarkData = Encoding.UTF8.GetBytes(sb.ToString());
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }

            }
            // This runs both for input that arrived empty and for a rebuild that produced nothing.
            // Unlike EvaluateCsvData, it does not look for the 0xBIV229 message.
            if (model.BenchmarkData == null || model.BenchmarkData.Count() <= 0)
            {
                bool EmptyDataAsWarning = false;
                bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out EmptyDataAsWarning);
                // The setting chooses Warning or Error. The message line is appended to
                // model.Message, so earlier text is kept.
                if (EmptyDataAsWarning == true)
                {
                    Logger4Net.Write(LogLevel.Trace, string.Format("Empty Data returned for : {0} ", model.Name));
                    model.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                    model.BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                    model.Access = EStatus.Warning;
                    model.Message = model.Message + Environment.NewLine + string.Format("Empty Data returned for : {0} ", model.Name);
                }
                else
                {
                    Logger4Net.Write(LogLevel.Info, string.Format("Empty Data returned for : {0} ", model.Name));
                    model.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                    model.BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                    model.Access = EStatus.Error;
                    model.Message = model.Message + Environment.NewLine + string.Format("Empty Data returned for : {0} ", model.Name);
                }

            }
        }
    }
}
