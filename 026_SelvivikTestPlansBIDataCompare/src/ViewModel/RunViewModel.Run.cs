using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.Data;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>
    /// The run of the plan's test cases: the Run screen's action, the run of each queued test
    /// case, the saves of the run and the helpers the test-case run calls.
    /// </summary>
    public partial class RunViewModel
    {
        private Selvivik.Common.Command.DelegateCommand<string> _runCommand;
        private Selvivik.Common.Command.DelegateCommand<object> _navigateCommand;

        /// <summary>
        /// Run and Stop on the Run screen.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<string> RunCommand
        {
            get { return _runCommand ?? (_runCommand = new Selvivik.Common.Command.DelegateCommand<string>(Member_Run)); }
        }

        /// <summary>
        /// Back (to the reports) and Next (to the run history) on the Run screen.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> NavigateCommand
        {
            get { return _navigateCommand ?? (_navigateCommand = new Selvivik.Common.Command.DelegateCommand<object>(Member_Navigate)); }
        }

        private async Task RunAction(string obj)
        {
            if (obj != null && obj.ToUpper() == "STOP")
            {
                Task_Canceller?.Cancel();
                return;
            }
            await Run();
        }

        /// <summary>
        /// Runs the queued test cases of the run (as many at once as the settings' parallel
        /// reports), then stores the run's counts and status under its run id.
        /// </summary>
        private async Task SaveRunData(int currentRunId)
        {
            List<DataCompareRunModel> queued = DataCompareModelRun_Collection.Where(r => r.RunStatus == EStatus.Queued).ToList();
            int parallel = Settings.ParallelReports <= 0 ? 1 : Settings.ParallelReports;
            for (int i = 0; i < queued.Count && !VerifyCancellationToken(); i += parallel)
            {
                await Task.WhenAll(queued.Skip(i).Take(parallel).Select(r => Member_RunBIProcessSingle(r)));
            }
            timer?.Stop();
            Test_Plan.Settings = Settings.ToString();
            await Task.Run(() => DBHelper.UpdateTestPlanRun(Test_Plan.BIModel ?? BIModel_One, Test_Plan, DataCompareModelRun_Collection.ToList(), currentRunId));
        }

        private Task Member_RunBIProcessSingle(DataCompareRunModel run_item)
        {
            return RunTestCase(run_item);
        }

        private bool VerifyCancellationToken()
        {
            return Task_Canceller != null && Task_Canceller.IsCancellationRequested;
        }

        private void OnTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            int runId = DataCompareModelRun_Collection.Select(r => r.TestplanRunId).FirstOrDefault();
            if (runId > 0)
            {
                DBHelper.UpdateTestPlanRun(Test_Plan.BIModel ?? BIModel_One, Test_Plan, DataCompareModelRun_Collection.ToList(), runId);
            }
        }

        private void EventsHandler_OnStopTestRun(object sender, CommonEventArgs e)
        {
            if (e.Plan is TestPlan plan && plan.Id == Test_Plan.Id)
            {
                Task_Canceller?.Cancel();
            }
        }

        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            if (e.Data is TestPlan plan && plan.Id == Test_Plan.Id && plan.Name == Test_Plan.Name)
            {
                Task_Canceller?.Cancel();
                DisposeViewModel();
            }
        }

        private void LoadSavedTestCases()
        {
            DataCompareModel_Collection = DBHelper.LoadPages(Test_Plan, BIModel_One);
        }

        /// <summary>The program's tree data, whose browsers the run's browser list shows.</summary>
        public TreeModelData TreeData => TreeModelData.Instance;

        private void ReInitialize_BrowserCollection()
        {
            TreeModelData.Instance.ReInitialize_BrowserCollection();
        }

        private void PublishLog(LogLevel level, string message)
        {
            Logger4Net.Write(level, message);
        }

        private DataTable Format_Run_Data(DataCompareRunModelCollection collection)
        {
            return RunHistoryViewModel.Format_Run_Data(collection);
        }

        private void CreateAndSendNotificationData(DataCompareRunModelCollection collection, int currentRunId)
        {
            try
            {
                TreeModelData.Instance.SendNotificationEmail(Format_Run_Data(collection), Test_Plan, Notify, currentRunId);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The plan's subscribers, read again for every mail.
        /// </summary>
        public string Notify
        {
            get
            {
                return string.Join(";", TreeModelData.Instance.GetNotificaitons(Test_Plan).Select(n => n.EMAIL_ADDRESS));
            }
        }

        private static List<BIModel> GetDistinctBIUsers_One(List<DataCompareModel> models)
        {
            return models.Where(m => m.BICONN_ID_ONE != null).GroupBy(m => m.BICONN_ID_ONE.Id).Select(g => g.First().BICONN_ID_ONE).ToList();
        }

        private static List<BIModel> GetDistinctBIUsers_Two(List<DataCompareModel> models)
        {
            return models.Where(m => m.BICONN_ID_TWO != null).GroupBy(m => m.BICONN_ID_TWO.Id).Select(g => g.First().BICONN_ID_TWO).ToList();
        }

        private static List<DBModel> GetDistinctDBUsers_Two(List<DataCompareModel> models)
        {
            return models.Where(m => m.DBCONN_ID_TWO != null).GroupBy(m => ((Repository)m.DBCONN_ID_TWO).Id).Select(g => g.First().DBCONN_ID_TWO).ToList();
        }

        /// <summary>
        /// A report side's data: the report is exported from its connection in the test case's
        /// format. The list holds the data (a table for the DATA format, else the file's bytes),
        /// and a second entry with the message when the export fails.
        /// </summary>
        private async Task<List<object>> RunReport(DataCompareModel report, string report_type)
        {
            List<object> result = new List<object>();
            bool isSource = report_type.ToUpper() == "SOURCE_REPORT";
            bool isData = report.DefaultFormat.ToUpper().Equals("DATA");
            try
            {
                byte[] data = await Task.Run(() => SideData.Export(report, isSource, Settings.TimeOut));
                int rows = Settings.ReportRowsCount;
                if (rows <= 0)
                {
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rows);
                }
                result.Add(isData ? (object)ByteDataHelper.ReadToDataTable(data, rows, true) : data);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                report.Message = ex.Message;
                result.Add(null);
                result.Add(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// The target query of a test case, run on its target database.
        /// </summary>
        private DataTable RunQuery(DataCompareModel model, string query_type)
        {
            DataSet ds = DBHelper.ExecuteTargetQuery(model.DBCONN_ID_TWO, model.Target_Query, model.Target_Table_Name);
            return ds != null && ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }

        /// <summary>
        /// Runs the ETL test cases of a same-database compare; false (and an error) when one fails.
        /// </summary>
        private bool RunEtlTestCase(DataCompareRunModel run_model)
        {
            try
            {
                foreach (ETLTestCaseModel etl_model in run_model.Model.EtlTestCaseCollection)
                {
                    etl_model.Run().Wait();
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                run_model.RunStatus = EStatus.Error;
                run_model.Message += ex.Message;
                return false;
            }
        }

        /// <summary>
        /// True when either side has duplicate rows by the generated duplicate queries.
        /// </summary>
        private bool GetDuplicateCount(DataCompareRunModel run_model, Queries dupQueries)
        {
            return CountRows(run_model, dupQueries.DuplicateQuerySource) > 0 || CountRows(run_model, dupQueries.DuplicateQueryTarget) > 0;
        }

        private int CountRows(DataCompareRunModel run_model, string sql)
        {
            return WorkTableCompare.Rows(TreeModelData.Instance.CurrentWorkschema, sql).Rows.Count;
        }

        /// <summary>
        /// Runs the generated compare queries on the work schema: rows only in the source, only in
        /// the target, differing and matching, each with its count and (up to the row limit) its rows.
        /// </summary>
        private void ExecuteRunQueries(DataCompareRunModel run_model, int max_rows_report, WorkschemaModel workschemaData)
        {
            DataTable onlySrc = WorkTableCompare.Rows(workschemaData, run_model.Model.Only_In_Src_Query);
            DataTable onlyTgt = WorkTableCompare.Rows(workschemaData, run_model.Model.Only_In_Target_Query);
            DataTable diff = WorkTableCompare.Rows(workschemaData, run_model.Model.Data_Diff_Query);
            DataTable matched = WorkTableCompare.Rows(workschemaData, run_model.Model.Matched_Data_Query);
            run_model.ONLY_IN_SRC_Count = onlySrc.Rows.Count;
            run_model.ONLY_IN_SRC_STATUS = onlySrc.Rows.Count > 0 ? EStatus.Fail : EStatus.Pass;
            run_model.ONLY_IN_SRC_Data = ToXml(onlySrc, max_rows_report);
            run_model.ONLY_IN_TGT_Count = onlyTgt.Rows.Count;
            run_model.ONLY_IN_TGT_STATUS = onlyTgt.Rows.Count > 0 ? EStatus.Fail : EStatus.Pass;
            run_model.ONLY_IN_TGT_Data = ToXml(onlyTgt, max_rows_report);
            run_model.KEY_DATA_DIFF_Count = diff.Rows.Count;
            run_model.KEY_DATA_DIFF_STATUS = diff.Rows.Count > 0 ? EStatus.Fail : EStatus.Pass;
            run_model.KEY_DATA_DIFF_Data = ToXml(diff, max_rows_report);
            run_model.MATCHED_VAL_Count = matched.Rows.Count;
            run_model.MATCHED_VAL_STATUS = EStatus.Pass;
            run_model.MATCHED_VAL_Data = ToXml(matched, max_rows_report);
        }

        private static string ToXml(DataTable table, int max_rows)
        {
            DataTable part = table.Clone();
            part.TableName = "Table";
            foreach (DataRow row in table.Rows.Cast<DataRow>().Take(max_rows > 0 ? max_rows : table.Rows.Count))
            {
                part.ImportRow(row);
            }
            using (var writer = new System.IO.StringWriter())
            {
                part.WriteXml(writer, XmlWriteMode.WriteSchema);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Stores one data rule's result of a rule validation in the work schema's rule-run table
        /// and returns its id.
        /// </summary>
        private int SaveRuleRun(WorkschemaModel workschema, int tpRunId, int tcId, string ruleId, string ruleDesc, string ruleName, string columnName,
            string message, string ruleData, string columnId, double runDuration, DateTime startTime, int failedCount, int totalCount, string status)
        {
            try
            {
                DBManager.AddDatabase(workschema);
                var database = DBManager.Databases[workschema.Display_name];
                using (var connection = Selvivik.Common.Data.DB.CreateConnection(database))
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "INSERT INTO T_DATA_RULES_RUN (TP_RUN_ID, TC_ID, RULE_ID, RULE_DESC, RULE_NAME, COLUMN_NAME, COLUMN_ID, MESSAGE, RULE_DATA, RUN_DURATION, START_TIME, FAILED_COUNT, TOTAL_COUNT, STATUS) " +
                        "VALUES (@TP_RUN_ID, @TC_ID, @RULE_ID, @RULE_DESC, @RULE_NAME, @COLUMN_NAME, @COLUMN_ID, @MESSAGE, @RULE_DATA, @RUN_DURATION, @START_TIME, @FAILED_COUNT, @TOTAL_COUNT, @STATUS)";
                    object[] values = { tpRunId, tcId, ruleId, ruleDesc, ruleName, columnName, columnId, message, ruleData, runDuration, startTime, failedCount, totalCount, status };
                    string[] names = { "TP_RUN_ID", "TC_ID", "RULE_ID", "RULE_DESC", "RULE_NAME", "COLUMN_NAME", "COLUMN_ID", "MESSAGE", "RULE_DATA", "RUN_DURATION", "START_TIME", "FAILED_COUNT", "TOTAL_COUNT", "STATUS" };
                    for (int i = 0; i < names.Length; i++)
                    {
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = "@" + names[i];
                        parameter.Value = values[i] ?? DBNull.Value;
                        command.Parameters.Add(parameter);
                    }
                    if (connection.State != ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return 0;
            }
        }

        /// <summary>
        /// A browser of the run closed: the browser selections start again.
        /// </summary>
        public void BrowserPoolCallbackMessage(CustomDelegateArgs args)
        {
            if (args == null || args.Type != CustomEventArgType.BrowserClosedArg)
            {
                return;
            }
            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(ReInitialize_BrowserCollection);
        }
    }
}
