/*
 * Fetches the full data of one BI worksheet by running scripted browser steps, turns the returned
 * JSON into a DataTable, and stores that JSON as bytes in Data (Benchmark) or RunData (Run). Both
 * entry points share GetData, which writes any failure to RunLog and returns null, so the caller
 * sets Failed and an empty byte array. RunRules is independent of the fetch: it runs each rule's
 * queries against the current workschema and replaces RulesRunHistory with a new collection.
 * GetData needs Testcase to be a FunctionalTestCaseModel whose BiObject is a TableauObject;
 * otherwise a null dereference lands in its catch and is reported as a failure.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Job that reads the full data of one worksheet (Name) into Source_DataTable and checks it
    /// with the data rules of Rule_Collection, run against the work table Source_Table_Name in
    /// the current workschema; each rule's result goes to RulesRunHistory.
    /// </summary>
    public class DataJob : Functional.JobBase
    {
        /// <summary>
        /// Created on first read by the getter, so RulesRunHistory is never null; that first
        /// creation raises no change notification.
        /// </summary>
        private ObservableCollection<DataValidationResults> _rulesRunHistory;
        private DataRulesModelCollection _rule_Collection;

        /// <summary>
        /// Id is the guid's string form, and the job type is always Data.
        /// </summary>
        public DataJob(Guid jobId)
        {
            Id = jobId.ToString();
            Type = DataOption.Data;
        }

        [JsonIgnore]
        public ITestCaseModel Testcase { get; set; }

        public ResultDataType DataRequestType { get; set; }

        public byte[] RunData { get; set; }

        public string Columns { get; set; }

        public string Columns_Main { get; set; }

        public string Columns_old { get; set; }

        public MappingColumnCollection ColumnMapping_Col { get; set; }

        public string Source_Model_Xml { get; set; } = string.Empty;

        public string Source_Query_Builder { get; set; }

        public string Source_Table_Name { get; set; }

        [JsonIgnore]
        public DataTable Source_DataTable { get; set; }

        public DataRulesModelCollection Rule_Collection
        {
            get { return _rule_Collection; }
            set
            {
                _rule_Collection = value;
                OnPropertyChanged(() => Rule_Collection);
            }
        }

        [JsonIgnore]
        public ObservableCollection<DataValidationResults> RulesRunHistory
        {
            get { return _rulesRunHistory ?? (_rulesRunHistory = new ObservableCollection<DataValidationResults>()); }
            set
            {
                _rulesRunHistory = value;
                OnPropertyChanged(() => RulesRunHistory);
            }
        }

        public override DataStoreType ContentType { get { return DataStoreType.TestCase; } }

        /// <summary>
        /// Reads the worksheet data into Source_DataTable and keeps it as JSON in Data.
        /// </summary>
        public override async Task Benchmark(ITestCaseModel testCase)
        {
            RunLog = string.Empty;
            StartTime = DateTime.Now;
            Status = RunStatus.Running;
            string json = await GetData(testCase);
            // A null result gives an empty byte array and status Failed, so Data is not null after
            // Benchmark.
            Data = json == null ? new byte[0] : Encoding.UTF8.GetBytes(json);
            Status = json == null ? RunStatus.Failed : RunStatus.Success;
            EndTime = DateTime.Now;
        }

        /// <summary>
        /// Reads the worksheet data into Source_DataTable and keeps it as JSON in RunData.
        /// </summary>
        public override async Task Run(ITestCaseModel testCase)
        {
            RunLog = string.Empty;
            StartTime = DateTime.Now;
            Status = RunStatus.Running;
            string json = await GetData(testCase);
            RunData = json == null ? new byte[0] : Encoding.UTF8.GetBytes(json);
            Status = json == null ? RunStatus.Failed : RunStatus.Success;
            EndTime = DateTime.Now;
        }

        /// <summary>
        /// Nothing is prepared for this job type; a completed task is returned.
        /// </summary>
        public override Task Set(ITestCaseModel testCase)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Runs every rule of Rule_Collection in the current workschema: the rule's query (its
        /// first 100 rows kept as RULEDATA) and its total and failed count queries. A rule that
        /// throws is recorded with status ERROR and the exception text.
        /// </summary>
        public void RunRules()
        {
            // The workschema is read once, so every rule in this run uses the same one.
            WorkschemaModel workschemaData = TreeModelData.Instance.CurrentWorkschema;
            // Results are gathered here and assigned once at the end, so earlier results are
            // replaced rather than appended to.
            ObservableCollection<DataValidationResults> stc = new ObservableCollection<DataValidationResults>();
            if (Rule_Collection != null)
            {
                foreach (DataRulesModel rule in Rule_Collection)
                {
                    DataValidationResults dv_res = new DataValidationResults();
                    dv_res.STARTTIME = DateTime.Now;
                    dv_res.COLUMN_NAME = rule.COLUMN_NAME;
                    dv_res.RULE_DESC = rule.RULE_DESC;
                    dv_res.RULE_ID = rule.RULE_ID;
                    dv_res.RULE_NAME = rule.RULE_NAME;
                    dv_res.COLUMN_ID = rule.COLUMN_ID.ToString();
                    dv_res.FAILED_COUNT_QUERY = rule.CNT_QUERY;
                    dv_res.TOTAL_COUNT_QUERY = rule.TOTAL_QUERY;
                    try
                    {
                        // The rule's query is wrapped as a subquery and cut off with ROWNUM, so at
                        // most 100 rows are kept for display.
                        dv_res.RULEDATA = ExecuteQuery(workschemaData, "select * from (" + dv_res.RULE_DESC + ") where ROWNUM<=100").Tables[0];
                        // Only the first cell of the first row is parsed; an empty result or a
                        // non-integer value throws and is recorded as ERROR.
                        dv_res.TOTAL_COUNT = int.Parse(ExecuteQuery(workschemaData, dv_res.TOTAL_COUNT_QUERY).Tables[0].Rows[0][0].ToString());
                        dv_res.FAILED_COUNT = int.Parse(ExecuteQuery(workschemaData, dv_res.FAILED_COUNT_QUERY).Tables[0].Rows[0][0].ToString());
                        dv_res.STATUS = dv_res.FAILED_COUNT > 0 ? "FAILURE" : "SUCCESS";
                        // Integer division happens before the cast. For example, 7 failed out of
                        // 30 gives 700/30 = 23, stored as 23.0 rather than 23.33. A total of zero
                        // gives 0.
                        dv_res.PercentageFailed = dv_res.TOTAL_COUNT > 0 ? (double)(dv_res.FAILED_COUNT * 100 / dv_res.TOTAL_COUNT) : 0;
                        dv_res.MESSAGE = "Execution Completed Successfully";
                    }
                    catch (Exception exception)
                    {
                        // Fields set before the throw are kept. For example, RULEDATA stays filled
                        // when only a count query fails.
                        Logger4Net.WriteException(exception);
                        dv_res.STATUS = "ERROR";
                        dv_res.MESSAGE = exception.Message;
                    }
                    dv_res.ENDTIME = DateTime.Now;
                    // Duration is rounded to whole seconds; for example, 2.6 s becomes 3.
                    dv_res.RUNDURATION = Math.Round((dv_res.ENDTIME - dv_res.STARTTIME).TotalSeconds, 0);
                    stc.Add(dv_res);
                }
            }
            RulesRunHistory = stc;
        }

        private static DataSet ExecuteQuery(WorkschemaModel workschema, string sql)
        {
            // The workschema is added before each query, and the database is then looked up by its
            // Display_name.
            DBManager.AddDatabase(workschema, true);
            return DB.CreateDataSet(DBManager.Databases[workschema.Display_name], sql, "Table");
        }

        /// <summary>
        /// Reads the full data of the worksheet Name from the dashboard into Source_DataTable and
        /// names its work table Source_Table_Name. Returns the data as JSON, or null when the read
        /// fails; the reason is in RunLog.
        /// </summary>
        public async Task<string> GetData(ITestCaseModel testCase)
        {
            // A null argument keeps the Testcase set by an earlier call.
            if (testCase != null)
            {
                Testcase = testCase;
            }
            try
            {
                // Reset first, so IsVerified is true only once a fetch has fully succeeded.
                IsVerified = false;
                FunctionalTestCaseModel testCaseModel = Testcase as FunctionalTestCaseModel;
                TableauDataService tdbService = new TableauDataService();
                BIModel biModel = (BIModel)testCaseModel.BIConnection.Clone();
                // The fetch targets this BI object's path as the content url on the connection
                // object used for the steps.
                biModel.tableau_content_url = (testCaseModel.BiObject as TableauObject).Path;
                DataTable steps = tdbService.GetWorksheet_Data_VizSteps(biModel, Name, false, "fulldata");
                int timeout = 0;
                // If the setting does not parse as an integer, the timeout stays 0.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeout);
                BrowserProperties browserProperties = new BrowserProperties(testCaseModel.UniqueKey, testCaseModel.BIConnection.SelectedBrowser, timeout, testCaseModel.BIConnection.Mapping);
                // The browser steps run on a pool thread. A result that is not a string-to-object
                // dictionary becomes null and is handled as no data.
                var result = await Task.Run(() => tdbService.ExecuteSeleniumSteps(biModel, browserProperties, steps)) as Dictionary<string, object>;
                // The result key is the URL-decoded worksheet name plus "_fulldata". For example,
                // "Sales%20Map" becomes "Sales Map_fulldata".
                string key = HttpUtility.UrlDecode(Name) + "_fulldata";
                if (result == null || !result.ContainsKey(key))
                {
                    RunLog = "No data was returned for " + Name + ".";
                    return null;
                }
                string json = "[]";
                // Only the last entry's value is kept as the JSON; with no entries the JSON stays
                // "[]".
                foreach (KeyValuePair<string, object> entry in (IEnumerable<KeyValuePair<string, object>>)result[key])
                {
                    json = JsonConvert.SerializeObject(entry.Value, Formatting.None);
                }
                // If the JSON deserializes to null, an empty table is used instead.
                Source_DataTable = JsonConvert.DeserializeObject<DataTable>(json) ?? new DataTable();
                if (string.IsNullOrEmpty(Source_Table_Name))
                {
                    // The name is set only when it is empty, so later runs keep it. For example,
                    // Id 42 and Name "Sales Map" give "T_42_Sales_Map".
                    Source_Table_Name = string.Format("T_{0}_{1}", testCaseModel.Id, Name.Replace(" ", "_"));
                }
                IsVerified = true;
                return json;
            }
            catch (Exception ex)
            {
                // The exception is logged, and its message becomes the run log shown for this
                // failed fetch.
                Logger4Net.WriteException(ex);
                RunLog = ex.Message;
                return null;
            }
        }
    }
}
