/*
 * Compares a workbook's worksheet or view names between a stored benchmark and a fresh run.
 * Benchmark downloads the list, either through browser automation for worksheets or through the
 * server's views query for views, and stores it as UTF-8 JSON bytes in Data. Run downloads the
 * list again into RunData, and RunRules then compares the names of the two lists through three
 * list rules that set MetaDataRules, Status and RunLog. Status is written in turn by the download
 * methods, the rule evaluation and Run's finally block, so the last writer wins. Benchmark must
 * have filled Data before Run's comparison means anything.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Provides functionality  for Tableau metadata
    /// </summary>
    public class MetaDataJob : Functional.JobBase
    {
        #region Properties
        /// <summary>
        /// Holds the rules built by the last rule evaluation. The getter never returns null: a null
        /// field, including one set through the setter, is replaced with an empty collection on
        /// read.
        /// </summary>
        private ObservableCollection<IRule> _metaDataRules;

        /// <summary>
        /// Gets or sets the metadata rules.
        /// </summary>
        /// <value>
        /// The metadata rules.
        /// </value>
        public ObservableCollection<IRule> MetaDataRules
        {
            get
            {
                if (_metaDataRules == null)
                {
                    _metaDataRules = new ObservableCollection<IRule>();
                }

                return _metaDataRules;
            }

            set
            {
                _metaDataRules = value;
                OnPropertyChanged(() => MetaDataRules);
            }
        }

        /// <summary>
        ///     Gets or sets the testcase.
        /// </summary>
        /// <value>
        ///     The testcase.
        /// </value>
        [JsonIgnore]
        public ITestCaseModel Testcase { get; set; }

        /// <summary>
        /// UTF-8 JSON of the list found by the last Run. Zero length means either an empty list
        /// (the "[]" case) or a failed run; Run's finally block treats both as Error.
        /// </summary>
        private byte[] _runData;

        /// <summary>
        ///     Gets or sets the data.
        /// </summary>
        /// <value>
        ///     The data.
        /// </value>
        public byte[] RunData
        {
            get
            {
                return _runData;
            }

            set
            {
                _runData = value;
                OnPropertyChanged(() => RunData);
            }
        }

        private ObservableCollection<object> _sourceCollection;

        /// <summary>
        /// Gets or sets the source collection.
        /// </summary>
        /// <value>
        /// The source collection.
        /// </value>
        [JsonIgnore]
        public ObservableCollection<object> SourceCollection
        {
            get
            {
                // Created on first read, so binding code can always add to or enumerate this
                // collection.
                if (_sourceCollection == null)
                {
                    _sourceCollection = new ObservableCollection<object>();
                }

                return _sourceCollection;
            }

            set
            {
                _sourceCollection = value;
                OnPropertyChanged(() => SourceCollection);
            }
        }

        /// <summary>
        ///     Gets Content Type
        /// </summary>
        public override DataStoreType ContentType
        {
            get
            {
                // Any type not named in the switch keeps this Database default. For example,
                // DataOption.Data maps to Data, while SwitchTab and Parameters map to Image.
                var contentType = DataStoreType.Database;

                switch (Type)
                {
                    case DataOption.Worksheets:
                    case DataOption.Views:
                    case DataOption.Metrics:
                    case DataOption.Metadata:
                    case DataOption.MetadataPulse:
                    case DataOption.DataSources:
                        contentType = DataStoreType.Database;
                        break;

                    case DataOption.SwitchTab:
                        contentType = DataStoreType.Image;
                        break;
                    case DataOption.Data:
                        contentType = DataStoreType.Data;
                        break;
                    case DataOption.Parameters:
                        contentType = DataStoreType.Image;
                        break;
                }

                return contentType;
            }
        }

        private string _parameters;

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        public string Parameters
        {
            get
            {
                // Null is normalised to string.Empty, so readers of this property never see null.
                if (string.IsNullOrEmpty(_parameters))
                {
                    _parameters = string.Empty;
                }

                return _parameters;
            }

            set
            {
                _parameters = value;
                OnPropertyChanged(() => Parameters);
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MetaDataJob"/> class.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        public MetaDataJob(Guid jobId)
        {
            // The Guid's string form becomes the job Id, so each job is identified by the Guid it
            // was created with.
            Id = jobId.ToString();
        }

        /// <summary>
        /// Handles the PropertyChanged event of the MetaDataJob control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void MetaDataJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Data")
            {
                try
                {
                    if (Type == DataOption.Worksheets)
                    {
                        string s = Encoding.UTF8.GetString(Data);
                        List<VizObject> worksheets = JsonConvert.DeserializeObject<List<VizObject>>(s);
                        SourceCollection = new ObservableCollection<object>(worksheets);
                    }
                    else if (Type == DataOption.Views)
                    {
                        string s = System.Text.Encoding.UTF8.GetString(Data);
                        List<BIModel> views = JsonConvert.DeserializeObject<List<BIModel>>(s);
                        SourceCollection = new ObservableCollection<object>(views);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        ///     Downloads the worksheets or views and stores them as the benchmark data.
        /// </summary>
        /// <param name="testcase">The testcase.</param>
        /// <returns></returns>
        public override async Task Benchmark(ITestCaseModel testcase)
        {
            // Clearing RunLog matters because DownloadWorkSheets chooses between Passed and Error
            // by whether RunLog is still empty.
            RunLog = string.Empty;
            // On success Status is left to whatever the download method set. For worksheets,
            // Status stays Running if the browser returned null.
            Status = RunStatus.Running;
            try
            {
                switch (Type)
                {
                    case DataOption.Worksheets:
                        {
                            List<VizObject> worksheets = await DownloadWorkSheets(testcase);
                            string json = JsonConvert.SerializeObject(worksheets);
                            // An empty list is stored as zero bytes instead of "[]". Benchmark
                            // data of zero length therefore means "nothing captured", and later
                            // comparisons read it as an empty list.
                            if (json.Trim() == "[]")
                            {
                                json = string.Empty;
                            }

                            Data = Encoding.UTF8.GetBytes(json);
                            break;
                        }

                    // Same as the worksheet case, but the list comes from the server's views query
                    // rather than from browser steps.
                    case DataOption.Views:
                        {
                            List<BIModel> views = await DownloadViews(testcase);
                            string json = JsonConvert.SerializeObject(views);
                            if (json.Trim() == "[]")
                            {
                                json = string.Empty;
                            }

                            Data = Encoding.UTF8.GetBytes(json);
                            break;
                        }

                }

            }
            catch (Exception exp)
            {
                // On failure the benchmark becomes zero bytes, which rule evaluation reads as an
                // empty list. The log is the type name joined directly to the message, for example
                // "Views" + "Timeout" gives "ViewsTimeout".
                Status = RunStatus.Error;
                Data = new byte[0];
                RunLog = Type.ToString() + exp.Message;
            }
        }

        /// <summary>
        ///     Downloads the worksheets or views as run data and evaluates the list rules.
        /// </summary>
        /// <param name="testcase">The testcase.</param>
        /// <returns></returns>
        public override async Task Run(ITestCaseModel testcase)
        {
            try
            {
                // This is reset for the same reason as in Benchmark: worksheet status depends on
                // RunLog being empty before the download.
                RunLog = string.Empty;
                // For other types RunData is not touched here and RunRules does nothing, so the
                // outcome depends only on the previous RunData in the finally block.
                switch (Type)
                {
                    case DataOption.Worksheets:
                        {
                            List<VizObject> worksheets = await DownloadWorkSheets(testcase);
                            string json = JsonConvert.SerializeObject(worksheets);
                            if (json.Trim() == "[]")
                            {
                                json = string.Empty;
                            }

                            RunData = Encoding.UTF8.GetBytes(json);
                        }

                        break;
                    case DataOption.Views:
                        {
                            List<BIModel> views = await DownloadViews(testcase);
                            string json = JsonConvert.SerializeObject(views);
                            if (json.Trim() == "[]")
                            {
                                json = string.Empty;
                            }

                            RunData = Encoding.UTF8.GetBytes(json);
                        }
                        break;
                }

                // RunRules reads both the stored benchmark (Data) and the fresh RunData. A
                // benchmark stored as zero bytes is read as an empty list.
                RunRules();
            }

            catch (Exception ex)
            {
                // This zero-length value guarantees the finally block below reports Error.
                RunData = new byte[0];
                RunLog = ex.Message;
            }
            finally
            {
                // The finally block runs after both success and exception, so EndTime and the
                // empty-data check apply to every run.
                EndTime = DateTime.Now;
                // This check overrides whatever the rules decided. Example: a run that finds no
                // worksheets serializes to "[]", which is stored as zero bytes, so the job ends as
                // Error with "No worksheets Run Data available" even though the rules may have
                // passed.
                if (RunData == null || RunData.Length == 0)
                {
                    Status = RunStatus.Error;
                    if (Type == DataOption.Views)
                        RunLog += "No Views Run Data available";
                    else if (Type == DataOption.Worksheets)
                        RunLog += "No worksheets Run Data available";
                }
            }

        }

        public override async Task Set(ITestCaseModel testCase)
        {

        }


        /// <summary>
        /// Downloads the worksheets or views of the job's type.
        /// </summary>
        /// <param name="testcase">The testcase.</param>
        /// <returns></returns>
        public async Task<object> GetData(ITestCaseModel testcase)
        {
            string outstring = string.Empty;
            // Each download sets IsVerified back to true once it finishes, except a views download
            // whose session check fails.
            IsVerified = false;

            switch (Type)
            {
                case DataOption.Worksheets:
                    {
                        var worksheets = await DownloadWorkSheets(testcase);
                        return worksheets;
                    }

                case DataOption.Views:
                    {
                        var views = await DownloadViews(testcase);
                        return views;
                    }
            }

            // Types other than Worksheets and Views return this empty string instead of a list, so
            // callers must check the runtime type of the result.
            return outstring;
        }

        private async Task<List<VizObject>> DownloadWorkSheets(ITestCaseModel testcase)
        {
            // Stays empty when the browser call returns null, has no "WorkSheetsList" key or holds
            // JSON that cannot be parsed.
            List<VizObject> worksheet_offline = new List<VizObject>();
            FunctionalTestCaseModel fmodel = testcase as FunctionalTestCaseModel;
            int time = 0;
            // A missing or non-numeric setting leaves the timeout at 0. A missing key still throws
            // before TryParse runs.
            int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out time);

            BrowserProperties prop = new BrowserProperties(fmodel.UniqueKey, fmodel.BIConnection.SelectedBrowser, time, fmodel.BIConnection.Mapping);
            TableauDataService servores = new TableauDataService();
            // The connection is cloned so that changing tableau_content_url below does not alter
            // the test case's shared connection.
            BIModel m = (BIModel)fmodel.BIConnection.Clone();
            TableauObject t = (TableauObject)fmodel.BiObject;
            // When the job belongs to a parent task, the parent's object path is used instead of
            // this test case's object path.
            if (ParentTask != null)
            {
                m.tableau_content_url = ParentTask.BiObject.Path;
            }
            else
            {
                m.tableau_content_url = t.Path;
            }

            // Only Workbook2x objects ask the step template for an embed URL.
            bool needEmbedUrl = t.Type == BIModelType.Workbook2x ? true : false;

            // The template rows are copied into a fresh command table by value (ItemArray) because
            // a DataRow cannot belong to two tables.
            var steps = TableauTemplateService.GetViz_Worksheets_StepsTemplate(needEmbedUrl, 0);
            var seleniumsteps = servores.SeleniumCommandsSchemaStructure;
            foreach (var row in steps)
            {
                seleniumsteps.Rows.Add(row.ItemArray);
            }

            object val = null;
            // The in-process WPF browser is used only on a client. A Headless choice uses the
            // headless browser, and every other browser goes through the asynchronous Selenium
            // runner.
            if (!Common.GlobalSharedData.Instance.IsServer && fmodel.BIConnection.SelectedBrowser == Selvivik.Common.Browser.CefSharp)
            {
                val = servores.ExecuteUsing_Cefsharp_WPFBrowser(m, prop, seleniumsteps);

            }
            else if (fmodel.BIConnection.SelectedBrowser == Selvivik.Common.Browser.Headless)
            {
                val = servores.ExecuteUsing_Cefsharp_HeadlessBrowser(m, seleniumsteps, fmodel.UniqueKey);
            }
            else
            {
                val =await servores.ExecuteSeleniumStepsAsync(m, prop, seleniumsteps);

            }

            if (val != null)
            {
                // The browser result is read as a dictionary of named outputs; only the
                // "WorkSheetsList" and "Error" keys are used here.
                var vdata = val as Dictionary<string, object>;
                if (vdata.ContainsKey("WorkSheetsList"))
                {
                    try
                    {
                        // The value is JSON text for a list of worksheets. A parse failure is
                        // swallowed and leaves the list empty.
                        var viewslist = Newtonsoft.Json.JsonConvert.DeserializeObject<List<VizObject>>(vdata["WorkSheetsList"].ToString());

                        if (viewslist != null)
                            worksheet_offline.AddRange(viewslist);

                    }
                    catch
                    {
                    }
                }


                // A reported error overwrites RunLog, which makes the check below choose Error.
                if (vdata.ContainsKey("Error"))
                {
                    RunLog = vdata["Error"].ToString();
                    Status = RunStatus.Error;
                }
                // Passed only when nothing has written to RunLog since Benchmark or Run cleared
                // it.
                if (string.IsNullOrEmpty(RunLog))
                {
                    Status = RunStatus.Passed;
                }
                else
                {
                    Status = RunStatus.Error;
                }
            }

            // This is set even when the browser returned nothing, so it records that a download
            // was attempted rather than that it found data.
            IsVerified = true;

            return worksheet_offline;
        }



        private async Task<List<BIModel>> DownloadViews(ITestCaseModel testcase)
        {
            List<BIModel> views = new List<BIModel>();
            FunctionalTestCaseModel fmodel = testcase as FunctionalTestCaseModel;
            // The cookie is copied explicitly onto the clone so the session check and the views
            // query use the same extra cookie as the original connection.
            var m = (BIModel)fmodel.BIConnection.Clone();

            m.Additional_cookie = fmodel.BIConnection.Additional_cookie;

            TableauObject t = (TableauObject)fmodel.BiObject;
            m.tableau_content_url = t.Path;
            // The cloned connection is checked as a one-item list before querying. On failure an
            // empty list is returned with Status and IsVerified unchanged.
            var isSuccess = await BIOperationsManager.Instance.CheckConnectionSession(fmodel.BIConnection.BI_Type.softwareType, new List<BIModel>()
      {
        m
      }, 0);
            if (!isSuccess)
                return views;

            // Views are fetched by the object's site and workbook identifiers. tableau_content_url
            // on the clone supplies the content path.
            views = TableauServiceContext.Instance.GetWorkbookViews(m, t.SiteId, t.WorkBookId);

            IsVerified = true;
            // Passed here only means the download worked; in Run, the rule evaluation afterwards
            // can replace it with Failed.
            Status = RunStatus.Passed;

            return views;
        }

        /// <summary>
        /// Only Worksheets and Views have rules; any other type leaves MetaDataRules and Status as
        /// they were.
        /// </summary>
        private void RunRules()
        {
            switch (Type)
            {
                case DataOption.Worksheets:
                    RunWorkSheetsRules();
                    break;
                case DataOption.Views:
                    RunViewsRules();
                    break;
            }
        }
        private void RunWorkSheetsRules()
        {
            try
            {
                List<VizObject> dataA = new List<VizObject>();
                string sr = Encoding.UTF8.GetString(Data);
                // A zero-length benchmark gives an empty string, which deserializes to null, so
                // the ?? turns it into an empty list and every run name then counts as new.
                dataA = JsonConvert.DeserializeObject<List<VizObject>>(sr) ?? new List<VizObject>();

                string s = System.Text.Encoding.UTF8.GetString(RunData);
                // There is no ?? here: zero-length RunData gives null, the Select below throws,
                // and the catch logs it, leaving Run's finally block to mark the job Error.
                List<VizObject> runData = JsonConvert.DeserializeObject<List<VizObject>>(s);

                // Only names are compared. Except and Intersect below treat these lists as sets,
                // so duplicate names count once.
                var run = runData.Select(p => { return p.Name; }).ToList();
                var bench = dataA.Select(p => { return p.Name; }).ToList();

                ObservableCollection<IRule> rl = new ObservableCollection<IRule>();
                // A fresh set of three rules is built on every run. Random.Next(1, 999) yields 1
                // to 998, so two rules can share a name.
                rl.Add(new ListRuleModel { Name = string.Format("ListRule_{0}", new Random().Next(1, 999)), Condition = ListRuleCondition.ExcludesOnly });
                rl.Add(new ListRuleModel { Name = string.Format("ListRule_{0}", new Random().Next(1, 999)), Condition = ListRuleCondition.IncludeOnly });
                rl.Add(new ListRuleModel { Name = string.Format("ListRule_{0}", new Random().Next(1, 999)), Condition = ListRuleCondition.Overlap });

                // Replacing the whole collection raises a property change; the second notification
                // after the loop announces the filled-in results.
                MetaDataRules = rl;
                foreach (ListRuleModel p in MetaDataRules)
                {
                    // Each rule starts as Passed; only a non-empty difference marks it Failed.
                    p.RunStatus = RunStatus.Passed;
                    if (p.Condition == ListRuleCondition.ExcludesOnly)
                    {
                        // Names found in the run but not in the benchmark. Example: benchmark {A,
                        // B} and run {B, C} give {C}, so this rule fails.
                        var listItem_NotInB = run.Except(bench).ToList();
                        p.RuleResult = new ObservableCollection<string>(listItem_NotInB);
                        if (listItem_NotInB != null && listItem_NotInB.Count() > 0)
                        {
                            p.RunStatus = RunStatus.Failed;
                        }

                    }
                    else if (p.Condition == ListRuleCondition.IncludeOnly)
                    {
                        // Names in the benchmark that the run no longer has. With the same example
                        // this gives {A}, so this rule also fails.
                        var listItem_NotInA = bench.Except(run).ToList();
                        p.RuleResult = new ObservableCollection<string>(listItem_NotInA);
                        if (listItem_NotInA != null && listItem_NotInA.Count() > 0)
                        {
                            p.RunStatus = RunStatus.Failed;
                        }
                    }
                    else if (p.Condition == ListRuleCondition.Overlap)
                    {

                        // The shared names, {B} in the example. This rule records the overlap and
                        // never fails.
                        var listItem_Intersecting = bench.Intersect(run).ToList();
                        p.RuleResult = new ObservableCollection<string>(listItem_Intersecting);
                    }

                }

                OnPropertyChanged(() => MetaDataRules);

                // Since only the two difference rules can fail, the job is Failed exactly when
                // names were added or removed in either direction.
                if (MetaDataRules.Where(p => !((ListRuleModel)p).RunStatus.Equals(RunStatus.Passed)).Count() > 0)
                {

                    Status = RunStatus.Failed;
                    // The message is appended, so any text already written by the download remains
                    // in front of it.
                    RunLog += "Difference in Worksheets list.";
                    if (MetaDataRules.Where(p => !(p as ListRuleModel).RunStatus.Equals(RunStatus.Passed) || !(p as ListRuleModel).RunStatus.Equals(RunStatus.Warning)).Count() > 0)
                    {

                        Assertion_Message = MetaDataRules.Where(p => !(p as ListRuleModel).RunStatus.Equals(RunStatus.Passed) || !(p as ListRuleModel).RunStatus.Equals(RunStatus.Warning)).Count() + " out of " + MetaDataRules.Count() + "  Assertion(s) Failed";
                    }
                }
                else
                {
                    Status = RunStatus.Passed;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Follows the same three-rule comparison as the worksheet rules, applied to view names.
        /// </summary>
        private void RunViewsRules()
        {
            try
            {
                string s = Encoding.UTF8.GetString(RunData);

                // Here A is the run and B the benchmark. As with worksheets, only the benchmark is
                // guarded against null, so empty RunData throws and is logged by the catch.
                List<BIModel> viewsA = JsonConvert.DeserializeObject<List<BIModel>>(s);
                List<BIModel> viewsB = new List<BIModel>();
                string sr = Encoding.UTF8.GetString(Data);
                viewsB = JsonConvert.DeserializeObject<List<BIModel>>(sr) ?? new List<BIModel>();

                var runData = viewsA.Select(v => v.Name).ToList();
                var data = viewsB.Select(v => v.Name).ToList();

                ObservableCollection<IRule> rl = new ObservableCollection<IRule>();
                rl.Add(new ListRuleModel { Name = string.Format("ListRule_{0}", new Random().Next(1, 999)), Condition = ListRuleCondition.ExcludesOnly });
                rl.Add(new ListRuleModel { Name = string.Format("ListRule_{0}", new Random().Next(1, 999)), Condition = ListRuleCondition.IncludeOnly });
                rl.Add(new ListRuleModel { Name = string.Format("ListRule_{0}", new Random().Next(1, 999)), Condition = ListRuleCondition.Overlap });

                MetaDataRules = rl;
                foreach (ListRuleModel p in MetaDataRules)
                {
                    p.RunStatus = RunStatus.Passed;
                    if (p.Condition == ListRuleCondition.ExcludesOnly)
                    {
                        var listItem_NotInB = runData.Except(data).ToList();
                        p.RuleResult = new ObservableCollection<string>(listItem_NotInB);
                        if (listItem_NotInB != null && listItem_NotInB.Count() > 0)
                        {
                            p.RunStatus = RunStatus.Failed;
                        }

                    }
                    else if (p.Condition == ListRuleCondition.IncludeOnly)
                    {

                        var listItem_NotInA = data.Except(runData).ToList();
                        p.RuleResult = new ObservableCollection<string>(listItem_NotInA);
                        if (listItem_NotInA != null && listItem_NotInA.Count() > 0)
                        {
                            p.RunStatus = RunStatus.Failed;
                        }
                    }
                    else if (p.Condition == ListRuleCondition.Overlap)
                    {

                        var listItem_Intersecting = data.Intersect(runData).ToList();
                        p.RuleResult = new ObservableCollection<string>(listItem_Intersecting);
                    }

                }

                OnPropertyChanged(() => MetaDataRules);

                if (MetaDataRules.Where(p => !((ListRuleModel)p).RunStatus.Equals(RunStatus.Passed)).Count() > 0)
                {
                    if (MetaDataRules.Count > 0)
                    {
                        if (MetaDataRules.Where(p => !(p as ListRuleModel).RunStatus.Equals(RunStatus.Passed) || !(p as ListRuleModel).RunStatus.Equals(RunStatus.Warning)).Count() > 0)
                        {
                            Assertion_Message = MetaDataRules.Where(p => !(p as ListRuleModel).RunStatus.Equals(RunStatus.Passed) || !(p as ListRuleModel).RunStatus.Equals(RunStatus.Warning)).Count() + " out of " + MetaDataRules.Count() + "  Assertion(s) Failed";
                        }
                    }
                    // Status is set after Assertion_Message, which is the reverse of the worksheet
                    // order; the resulting values are the same.
                    Status = RunStatus.Failed;
                    RunLog += "Difference in Views list.";
                }
                else
                {
                    Status = RunStatus.Passed;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void DownloadSwitchTabSnapshot(ITestCaseModel testcase)
        {
            var fmodel = testcase as FunctionalTestCaseModel;
            Browser selectedBrowser;
            string env_Browser = Common.ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
            selectedBrowser = (Browser)Enum.Parse(typeof(Browser), env_Browser);
            int time = 0;

            int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out time);
            BrowserProperties prop = new BrowserProperties(fmodel.UniqueKey, selectedBrowser, time, fmodel.BIConnection.Mapping);
            TableauDataService servores = new TableauDataService();
            var seleniumsteps = servores.SeleniumCommandsSchemaStructure;
            seleniumsteps.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
            seleniumsteps.Rows.Add("runScript", "return window.SwitchTab(" + JsonConvert.SerializeObject(Name) + ");", string.Empty);
            seleniumsteps.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
            seleniumsteps.Rows.Add("runScript", "window.HideMargins();", string.Empty);
            seleniumsteps.Rows.Add("getimage", string.Empty, Name);
            seleniumsteps.Rows.Add("runScript", "window.ShowMargins();", string.Empty);

            var vizData = servores.ExecuteSeleniumSteps(fmodel.BIConnection, prop, seleniumsteps);

            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                var vdata = vizData as Dictionary<string, object>;
                if (vdata.ContainsKey(HttpUtility.UrlDecode(Name)))
                {
                    var image = vdata[HttpUtility.UrlDecode(Name)];
                    if (image != null)
                    {
                        Data = (byte[])image;
                    }
                }
            });
        }
    }
}
