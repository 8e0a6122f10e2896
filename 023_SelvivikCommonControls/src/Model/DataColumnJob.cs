using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Job that reads the columns (name, data type, table) of the parent task's worksheets from
    /// the open dashboard. The baseline list is kept in Data and the latest capture in RunData,
    /// both as JSON; the metadata rules the user builds on the columns are kept with the job.
    /// </summary>
    public class DataColumnJob : Functional.JobBase
    {
        private ObservableCollection<IRule> _metaDataRules;

        public DataColumnJob(Guid jobId)
        {
            Id = jobId.ToString();
            Type = DataOption.DataColumnJob;
        }

        [JsonIgnore]
        public ITestCaseModel Testcase { get; set; }

        /// <summary>The kind of data (summary or underlying) whose columns are read.</summary>
        public ResultDataType DataRequestType { get; set; }

        /// <summary>
        /// When set, the columns are read for the worksheets chosen in the parent task's data
        /// assertion; otherwise for every worksheet of the parent task's view.
        /// </summary>
        public bool Use_DataAssertion_WorksheetColumns { get; set; }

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

        public override DataStoreType ContentType { get { return DataStoreType.meta; } }

        /// <summary>
        /// Captures the columns into Data as the baseline.
        /// </summary>
        public override async Task Benchmark(ITestCaseModel testCase)
        {
            RunLog = string.Empty;
            StartTime = DateTime.Now;
            Status = RunStatus.Running;
            List<TableauDataColumn> columns = await GetData(testCase, false);
            Data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(columns));
            Status = columns.Count > 0 ? RunStatus.Success : RunStatus.NoData;
            EndTime = DateTime.Now;
        }

        /// <summary>
        /// Captures the columns into RunData and compares them, by table and name, with the
        /// baseline in Data. Missing and new columns are listed in RunLog.
        /// </summary>
        public override async Task Run(ITestCaseModel testCase)
        {
            StartTime = DateTime.Now;
            Status = RunStatus.Running;
            List<TableauDataColumn> columns = await GetData(testCase, true);
            List<TableauDataColumn> baseline = Data == null || Data.Length == 0 ? new List<TableauDataColumn>()
                : JsonConvert.DeserializeObject<List<TableauDataColumn>>(Encoding.UTF8.GetString(Data));
            Func<TableauDataColumn, string> key = c => c.TableName + "." + c.Name;
            List<string> missing = baseline.Select(key).Except(columns.Select(key)).ToList();
            List<string> added = columns.Select(key).Except(baseline.Select(key)).ToList();
            if (missing.Count > 0)
            {
                RunLog += Environment.NewLine + "Missing columns: " + string.Join(", ", missing);
            }
            if (added.Count > 0)
            {
                RunLog += Environment.NewLine + "New columns: " + string.Join(", ", added);
            }
            Status = missing.Count == 0 && added.Count == 0 ? RunStatus.Passed : RunStatus.DifferencesFound;
            EndTime = DateTime.Now;
        }

        /// <summary>
        /// Columns are only read, never set on the dashboard.
        /// </summary>
        public override Task Set(ITestCaseModel testCase)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Reads the columns of each worksheet from the open dashboard. A worksheet that reports
        /// an error adds its message to RunLog and no columns. With isRun the capture is also kept
        /// in RunData.
        /// </summary>
        public async Task<List<TableauDataColumn>> GetData(ITestCaseModel testCase, bool isRun)
        {
            if (testCase != null)
            {
                Testcase = testCase;
            }
            RunLog = string.Empty;
            List<TableauDataColumn> columns = new List<TableauDataColumn>();
            try
            {
                TableauDataService tdbService = new TableauDataService();
                foreach (string worksheet in GetWorksheetNames())
                {
                    DataTable steps = tdbService.SeleniumCommandsSchemaStructure;
                    foreach (DataRow row in tdbService.GetWorkSheetColumns(worksheet, 0, DataRequestType.ToString()))
                    {
                        steps.Rows.Add(row.ItemArray);
                    }
                    var result = await Task.Run(() => Execute(tdbService, steps)) as Dictionary<string, object>;
                    if (result == null)
                    {
                        RunLog += Environment.NewLine + worksheet + ": no columns were returned.";
                    }
                    else if (result.ContainsKey("ErrorLog") && !string.IsNullOrEmpty(Convert.ToString(result["ErrorLog"])))
                    {
                        RunLog += Environment.NewLine + worksheet + ": " + result["ErrorLog"];
                    }
                    else if (result.ContainsKey(worksheet) && !string.IsNullOrEmpty(Convert.ToString(result[worksheet])))
                    {
                        columns.AddRange(JsonConvert.DeserializeObject<List<TableauDataColumn>>(Convert.ToString(result[worksheet])));
                    }
                }
                IsVerified = true;
            }
            catch (Exception ex)
            {
                IsVerified = false;
                Logger4Net.WriteException(ex);
                RunLog += Environment.NewLine + ex.Message;
                Status = RunStatus.Error;
            }
            if (isRun)
            {
                RunData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(columns));
            }
            return columns;
        }

        private IEnumerable<string> GetWorksheetNames()
        {
            GetTaskModel getTask = ParentTask as GetTaskModel;
            if (getTask != null && Use_DataAssertion_WorksheetColumns)
            {
                return getTask.WorksheetTaskcollection.Where(j => j.IsSelected && j.Type == DataOption.Data).Select(j => j.Name).ToList();
            }
            if (getTask != null)
            {
                return getTask.WorksheetsCollection.Select(w => w.Name).ToList();
            }
            SwitchTaskModel switchTask = ParentTask as SwitchTaskModel;
            return switchTask == null ? new List<string>() : switchTask.WorksheetsCollection.Select(w => w.Name).ToList();
        }

        /// <summary>
        /// Runs the steps in the browser the test case's connection selects.
        /// </summary>
        private object Execute(TableauDataService tdbService, DataTable steps)
        {
            FunctionalTestCaseModel testCaseModel = Testcase as FunctionalTestCaseModel;
            int timeout = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeout);
            BrowserProperties browserProperties = new BrowserProperties(testCaseModel.UniqueKey, testCaseModel.BIConnection.SelectedBrowser, timeout, testCaseModel.BIConnection.Mapping);
            if (!GlobalSharedData.Instance.IsServer && testCaseModel.BIConnection.SelectedBrowser == Browser.CefSharp)
            {
                return tdbService.ExecuteUsing_Cefsharp_WPFBrowser(testCaseModel.BIConnection, browserProperties, steps);
            }
            return tdbService.ExecuteSeleniumSteps(testCaseModel.BIConnection, browserProperties, steps);
        }
    }
}
