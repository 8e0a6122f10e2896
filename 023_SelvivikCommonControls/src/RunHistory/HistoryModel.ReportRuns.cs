/*
 * Builds report test case runs from repository rows and attaches their stored result bytes.
 * GetReportRunModel maps one row into a ReportRunModel with a new ReportModel and returns null
 * rather than throwing, so callers must skip null entries. LoadReportRunTestCasesData then calls
 * GET_T_REPORT_RUN_TESTCASE for one run after another, sheet runs included; a failing run is
 * logged without stopping the rest.
 */
using Selvivik.CommonControls.Model.Report;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;

namespace Selvivik.CommonControls.RunHistory
{
    public partial class HistoryModel
    {
        /// <summary>
        /// Builds one report test case run from a GET_REPORTS_TC_RUNS row; null when the row cannot be read.
        /// </summary>
        private static ReportRunModel GetReportRunModel(DataRow row)
        {
            try
            {
                ReportRunModel runModel = new ReportRunModel();
                runModel.Model = new ReportModel();
                // Any id or status that can't be parsed throws into the catch below, which logs it
                // and drops the whole row by returning null.
                runModel.TcRunId = int.Parse(row["TC_RUN_ID"].ToString());
                runModel.Model.TestCaseId = int.Parse(row["TC_ID"].ToString());
                runModel.TestplanRunId = int.Parse(row["TP_RUN_ID"].ToString());
                runModel.RunStatus = (EStatus)int.Parse(row["RUN_STATUS"].ToString());
                // final_runStatus starts out equal to RunStatus.
                runModel.final_runStatus = runModel.RunStatus;
                // PARENT_RUN_ID is optional in two ways: the result table may lack the column, or
                // the value may be DBNull. Either way, Parent_RunId keeps its default.
                if (row.Table.Columns.Contains("PARENT_RUN_ID") && row["PARENT_RUN_ID"] != DBNull.Value)
                    runModel.Parent_RunId = int.Parse(row["PARENT_RUN_ID"].ToString());
                if (row["START_TIME"] != DBNull.Value)
                    runModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["START_TIME"]));
                if (row["END_TIME"] != DBNull.Value)
                    runModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["END_TIME"]));
                runModel.Message = row["MESSAGE"].ToString();
                runModel.Model.ReportPath = row["REPORT_PATH"].ToString();
                runModel.Model.Name = row["REPORT_NAME"].ToString();
                if (row["MODEL_TYPE"] != DBNull.Value)
                    runModel.Model.ModelType = (BIModelType)int.Parse(row["MODEL_TYPE"].ToString());
                // With no connection for BI_CONN_ID, UserCollection and BIModel stay unset.
                // Otherwise BIModel is the first user whose ActualUserName equals BI_USER and
                // whose UserName equals the connection's, or null when none does.
                var conn = TreeModelData.Instance.GetBIConnection(int.Parse(row["BI_CONN_ID"].ToString()));
                if (conn != null)
                {
                    string user = row["BI_USER"].ToString();
                    runModel.Model.UserCollection = TreeModelData.Instance.GetUserCollection(conn.Mapping);
                    runModel.Model.BIModel = runModel.Model.UserCollection.Where(u => u.ActualUserName == user && u.UserName == conn.UserName).FirstOrDefault();
                }
                // Its format is one of its connection's reports' (of its model type), so it is set once the connection is.
                runModel.Model.SelectedFormat = row["FORMAT"].ToString();
                return runModel;
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                return null;
            }
        }

        /// <summary>
        /// Loads the stored result and benchmark data of every report case of one plan run, sheets included.
        /// </summary>
        private static void LoadReportRunTestCasesData(BIModel model, ReportRunHistory runHistory, ReportRunModelCollection runHistoryCollection)
        {
            // These two steps sit outside the per-run try, so a failure here reaches the caller.
            DBManager.AddDatabase(model.Repository);
            Database database = DBManager.Databases[model.Repository.Display_name];
            // The list holds the top-level runs followed by every run in their
            // SheetsModelRunCollection, fixed by ToList before the loop. For example, two report
            // runs with three sheets between them give five procedure calls.
            foreach (ReportRunModel runModel in runHistoryCollection.Concat(runHistoryCollection.SelectMany(r => r.SheetsModelRunCollection)).ToList())
            {
                try
                {
                    ConfigurationHelper.SetCultureSettings();
                    using (DbCommand command = DB.CreateProcedure(database, "GET_T_REPORT_RUN_TESTCASE"))
                    {
                        command.SetParameter("V_TC_RUN_ID", runModel.TcRunId);
                        command.SetParameter("V_TP_ID", runHistory.TP_Id);
                        DataTable table = DB.CreateCachedDataSet(command, "Result").Tables[0];
                        // No table or no row leaves this run's data at its defaults.
                        if (table != null && table.Rows.Count > 0)
                        {
                            DataRow row = table.Rows[0];
                            if (row["RESULT_DATA"] != DBNull.Value)
                            {
                                runModel.TargetData = (byte[])row["RESULT_DATA"];
                                // targetdataString decodes the same bytes with Encoding.Default,
                                // the system's default encoding, so the text can differ between
                                // machines.
                                runModel.targetdataString = System.Text.Encoding.Default.GetString(runModel.TargetData);
                            }
                            if (row["REPORTXML_RS_DATA"] != DBNull.Value)
                                runModel.ReportXML_TargetData = (byte[])row["REPORTXML_RS_DATA"];
                            if (row["LOGQUERY_RS_DATA"] != DBNull.Value)
                                runModel.LogQuery_TargetData = (byte[])row["LOGQUERY_RS_DATA"];
                            if (row["BENCHMARK_DATA"] != DBNull.Value)
                                runModel.Model.BenchmarkData = (byte[])row["BENCHMARK_DATA"];
                        }
                        DB.Close(command);
                    }
                }
                catch (Exception e)
                {
                    // Logged per run, so the remaining runs still load.
                    Logger4Net.WriteException(e);
                }
            }
        }
    }
}
