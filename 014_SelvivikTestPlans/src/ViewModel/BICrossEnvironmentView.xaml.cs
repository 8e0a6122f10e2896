/*
 * Runs the catalog-view checks of BI reports for one test case run. It compares each view's
 * benchmark rows (testcase_run_id 0) with the rows of the current run, and it evaluates the
 * selected rules of each view. Comparison and rule queries are built as SQL strings and executed
 * through ExecuteQuery against the repository and workschema selected in TreeModelData; the BI
 * software type in BIConnectionOne picks the key columns and data types. RunCatalogView_ListNormal
 * handles one view at a time. Report_Views_Execution processes the views of a run in parallel,
 * saves the rule runs per view, and for Qlik also does the comparison inline before saving the
 * regression results. Results are written back onto the shared view objects, the run model and the
 * Catalog_Views_Runs collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using DiffPlex;
using Selvivik.Common.Logging;
using Selvivik.Common.Behaviors;
using DiffPlex.DiffBuilder;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Data.Odbc;
using Selvivik.Common;
using Selvivik.ArchitectedInterfaces;
using Selvivik.TestPlans.BIDataCompare;
using Selvivik.TestPlans.Data;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;


namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        
        /// <summary>
        /// Setting the selected run raises the change notification and then calls BindRules on
        /// every assignment, including a null or unchanged value, since no equality check guards
        /// the setter.
        /// </summary>
        public EnvRunModel Selected_Run_tc
        {
            get { return _Selected_Run_tc; }
            set
            {
                _Selected_Run_tc = value;
                OnPropertyChanged(() => Selected_Run_tc);
                BindRules();
            }
        }
        
        /// <summary>
        /// Unlike Selected_Run_tc, this setter only raises the notification and triggers no rule
        /// binding.
        /// </summary>
        public EnvRunModel Selected_Run_tc_RH
        {
            get
            {
                return _Selected_Run_tc_RH;
            }
            set
            {
                _Selected_Run_tc_RH = value;
                OnPropertyChanged(() => Selected_Run_tc_RH);
            }
        }

       
        /// <summary>
        /// The collection is created on first read, so readers never get null unless a caller
        /// assigns null through the setter; the lazy creation itself raises no change notification.
        /// </summary>
        public Catalog_View_Collection View_List
        {
            get
            {
                if (_view_List == null)
                {
                    _view_List = new Catalog_View_Collection();
                }

                return _view_List;
            }
            set
            {
                _view_List = value;
                OnPropertyChanged(() => View_List);
            }
        }
        public Catalog_View Selected_Catalog_view
        {
            get { return _Selected_Catalog_view; }
            set
            {
                _Selected_Catalog_view = value;
                OnPropertyChanged(() => Selected_Catalog_view);
            }
        }

        public string Status_Text_RunHistory
        {
            get { return _Status_Text_RunHistory; }
            set
            {
                _Status_Text_RunHistory = value;
                OnPropertyChanged(() => Status_Text_RunHistory);
            }
        }

        public string Status_Text
        {
            get { return _Status_Text; }
            set
            {
                _Status_Text = value;
                OnPropertyChanged(() => Status_Text);
            }
        }

        /// <summary>
        /// Compares the benchmark rows of one view (testcase_run_id 0 for the test case) with the
        /// rows of the current run, then sets ve's Regression_Status and Status from the comparison
        /// counts; results are written onto ve and runModel.Message and nothing is returned.
        /// </summary>
        private void RunCatalogView_ListNormal(EnvRunModel runModel, Catalog_View ve)
        {
            // Both statuses are marked InProgress and the busy indicator is shown before the BI
            // type check, so for software other than Qlik or Tableau the method returns with them
            // still InProgress.
            ve.Regression_Status = RunStatus.InProgress;
            ve.Status = RunStatus.InProgress;
            Is_BusyModel.SetBusyIndicator(true, " Running ...");
            if (BIConnectionOne.BI_Type.softwareType != BISoftware.QLIK && BIConnectionOne.BI_Type.softwareType != BISoftware.TABLEAU)
            {
                return;
            }
            // Any exception that escapes the inner steps lands in the final catch, which marks the
            // view Failed.
            try
            {

                // Every query in this method runs against the repository and workschema currently
                // selected in TreeModelData.
                Repository srcRepo = TreeModelData.Instance.SelectedRepository;
                WorkschemaModel srcProject = TreeModelData.Instance.CurrentWorkschema;
                MappingColumnCollection MappingColumns = new MappingColumnCollection();
                MappingColumnCollection MappingColumns_New = new MappingColumnCollection();
                string tempDPTableName = string.Empty;
                string datasetName = string.Empty;
                Dictionary<string, string> DataTypesA = new Dictionary<string, string>();
                Dictionary<string, string> DataTypesB = new Dictionary<string, string>();
                // Builds the column list for the comparison. Identifier columns are matched
                // case-insensitively and always added as numeric join keys, even when the settings
                // leave them unmapped; other columns are added only when mapped, keeping their
                // mapped and joined flags from the settings.
                foreach (RunSettings rs in ve.View_Column_Settings)
                {
                    MappingColumn mc = new MappingColumn();
                    mc.Column_Name = rs.Column_Name;
                    if(mc.Column_Name.ToLower() == "testcase_id" ||
                       mc.Column_Name.ToLower() == "tc_id" ||
                       mc.Column_Name.ToLower() == "testcase_run_id")
                    {
                        mc.Is_Mapped = false;
                        mc.Is_Join = true;
                        mc.DataType = "NUMBER";
                        MappingColumns.Add(mc);
                    }
                    else if(rs.Is_Mapped == true)
                    {
                        // Tableau columns become XML only for the listed view and column-name
                        // pairs; the third test needs both substrings in one name. Every other
                        // mapped Tableau column is compared as STRING.
                        if(BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            if(mc.Column_Name.Contains("source_exclude_sheetname") && ve.ViewName == "tblu_action_details")
                            {
                                mc.DataType = "XML";
                            }
                            else if(mc.Column_Name.Contains("column_name") && ve.ViewName == "tblu_dashboard_details")
                            {
                                mc.DataType = "XML";
                            }
                            else if(mc.Column_Name.Contains("source_exclude_sheetname") && mc.Column_Name.Contains("column_name"))
                            {
                                mc.DataType = "XML";
                            }
                            else
                            {
                                mc.DataType = "STRING";
                            }
                        }
                        else
                        {
                            // For Qlik the check is case-sensitive: a column named order_json
                            // becomes JSON, while ORDER_JSON stays STRING.
                            if(mc.Column_Name.Contains("_json"))
                            {
                                mc.DataType = "JSON"; 
                            }
                            else
                            {
                                mc.DataType = "STRING";
                            }
                        }
                        
                        mc.Is_Mapped = rs.Is_Mapped;
                        mc.Is_Join = rs.Is_Joined;
                        MappingColumns.Add(mc);
                    }
                }

                Queries query_CS = new Queries();
                // Tableau views key the test case by tc_id, Qlik views by testcase_id; both use
                // testcase_run_id. Example on Qlik with Id 7 and tc_run_id 42: the benchmark reads
                // rows with testcase_id =7 and testcase_run_id =0, and the result reads rows with
                // testcase_run_id =42.
                if (BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    ve.Benchmark_Query = "(select * from " + ve.ViewName + " where " + " tc_id =" + runModel.Id + " and testcase_run_id =0)";
                    ve.Result_Query = "(select * from " + ve.ViewName + " where " + " testcase_run_id =" + runModel.tc_run_id + ")";
                }
                else
                {
                    ve.Benchmark_Query = "(select * from " + ve.ViewName + " where " + " testcase_id =" + runModel.Id + " and testcase_run_id =0)";
                    ve.Result_Query = "(select * from " + ve.ViewName + " where " + " testcase_run_id =" + runModel.tc_run_id + ")";
                }

                // The A and B fragments alias the same view twice, so one column list is passed
                // for both sides. Only Oracle and PostgreSql fill the three difference queries;
                // for any other DB type they keep whatever ve already held.
                if (srcProject.DBType_Connection == SupportedDBType_Connection.Oracle)
                {
                    if (BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        string A = "from " + ve.ViewName + " A where " + " tc_id =" + runModel.Id + " and testcase_run_id =0)";
                        string B = "from " + ve.ViewName + " B where " + " testcase_run_id =" + runModel.tc_run_id + ")";
                        query_CS = GenerateOracleQueries(A, B, MappingColumns, MappingColumns);
                    }
                    else
                    {
                        string A = "from " + ve.ViewName + " A where " + " testcase_id =" + runModel.Id + " and testcase_run_id =0)";
                        string B = "from " + ve.ViewName + " B where " + " testcase_run_id =" + runModel.tc_run_id + ")";
                        query_CS = GenerateOracleQueries(A, B, MappingColumns, MappingColumns);
                    }

                    ve.Only_In_Src_Query = query_CS.OnlyAQuery;
                    ve.Only_In_Target_Query = query_CS.OnlyBQuery;
                    ve.Data_Diff_Query = query_CS.DifferenceQuery;
                }
                else if(srcProject.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                {
                    if (BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        string A = "from " + ve.ViewName + " A where " + " tc_id =" + runModel.Id + " and testcase_run_id =0)";
                        string B = "from " + ve.ViewName + " B where " + " testcase_run_id =" + runModel.tc_run_id + ")";
                        query_CS = GeneratePostgresQueries(A, B, MappingColumns, MappingColumns);
                    }
                    else
                    {
                        string A = "from " + ve.ViewName + " A where " + " testcase_id =" + runModel.Id + " and testcase_run_id =0)";
                        string B = "from " + ve.ViewName + " B where " + " testcase_run_id =" + runModel.tc_run_id + ")";
                        query_CS = GeneratePostgresQueries(A, B, MappingColumns, MappingColumns);
                    }

                    ve.Only_In_Src_Query = query_CS.OnlyAQuery;
                    ve.Only_In_Target_Query = query_CS.OnlyBQuery;
                    ve.Data_Diff_Query = query_CS.DifferenceQuery;
                }

                #region Execution 

                // DT_Diff stays an empty table named Differences and is assigned to
                // Result_Datatable as it is.
                DataTable DT_Diff = new DataTable();
                DT_Diff.TableName = "Differences";
                int median = 0;
                bool queryFailed = false;
                // The loop runs the five queries in a fixed order, one per value of i; i = 6
                // matches no branch.
                for (int i = 1; i <= 6; i++)
                {
                    
                    if (i == 1)
                    {
                        try
                        {
                            // Steps 1 to 3 run only when their flag on ve is set. When a flag is
                            // off, the matching count is not assigned here, so it keeps the value
                            // ve already had and still takes part in the verdict below.
                            if (ve.OnlyinBenchmark)
                            {
                                // If ExecuteQuery yields no table, indexing Tables[0] throws and
                                // this step's catch treats it as a failed query.
                                ve.only_In_Src_Data = ExecuteQuery(srcRepo, ve.Only_In_Src_Query).Tables[0];
                                ve.Only_In_Src_Cnt = ve.only_In_Src_Data.Rows.Count;
                            }
                            
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.Write(LogLevel.Error, "only in Source Query execution Failed. " + ve.Only_In_Src_Query + "=>" + ex.Message);
                            // A failure in any of the three difference queries sets queryFailed,
                            // which fails the view even when every count is zero.
                            queryFailed = true;
                        }
                    }
                    if (i == 2)
                    {
                        try
                        {
                            if (ve.OnlyinRun)
                            {
                                ve.only_In_Tgt_Data = ExecuteQuery(srcRepo, ve.Only_In_Target_Query).Tables[0];
                                ve.Only_In_Target_Cnt = ve.only_In_Tgt_Data.Rows.Count;
                            }
                            
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.Write(LogLevel.Error, "only in Target Query execution Failed. " + ve.Only_In_Target_Query + "=>" + ex.Message);
                            queryFailed = true;
                        }
                    }
                    if (i == 3)
                    {
                        try
                        {
                            if (ve.JoinBased_Differences)
                            {
                                ve.diff_Data = ExecuteQuery(srcRepo, ve.Data_Diff_Query).Tables[0];
                                ve.Data_Diff_Cnt = ve.diff_Data.Rows.Count;
                            }
                            
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.Write(LogLevel.Error, "Diff Query execution Failed. " + ve.Data_Diff_Query + "=>" + ex.Message);
                            queryFailed = true;
                        }
                    }
                    
                    // The benchmark and result queries only fill the data and counts shown for the
                    // view; their failures are logged but do not set queryFailed, so they cannot
                    // change the verdict.
                    if (i == 4)
                    {
                        try
                        {
                            ve.Benchmark_Data = ExecuteQuery(srcRepo, ve.Benchmark_Query).Tables[0];
                            ve.Benchmark_Cnt = ve.Benchmark_Data.Rows.Count;
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.Write(LogLevel.Error, "Benchmark Query execution Failed. " + ve.Benchmark_Query + "=>" + ex.Message);

                        }

                    }
                    
                    if (i == 5)
                    {
                        try
                        {
                            ve.Result_Data = ExecuteQuery(srcRepo, ve.Result_Query).Tables[0];
                            ve.Result_Cnt = ve.Result_Data.Rows.Count;
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.Write(LogLevel.Error, "Result Query execution Failed. " + ve.Result_Query + "=>" + ex.Message);
                        }

                    }
                    
                    median++;
                }
                #endregion
                // Example: Only_In_Src_Cnt 2, Only_In_Target_Cnt 0 and Data_Diff_Cnt 1 give Failed
                // and a Result_Data_Count of 3; all zeros with no failed query give Passed.
                if (queryFailed || ve.Data_Diff_Cnt > 0 || ve.Only_In_Target_Cnt > 0 || ve.Only_In_Src_Cnt > 0)
                {
                    ve.Regression_Status = RunStatus.Failed;
                }
                else
                {
                    ve.Regression_Status = RunStatus.Passed;
                }
                ve.Result_Datatable = DT_Diff;
                ve.Result_Data_Count = ve.Data_Diff_Cnt + ve.Only_In_Target_Cnt + ve.Only_In_Src_Cnt;
                
                // Status mirrors Regression_Status. Each failed view appends its name to
                // runModel.Message, and a null Message concatenates as empty; two failed views v1
                // and v2 add "v1 Failed. v2 Failed. " after any earlier text.
                if(ve.Regression_Status == RunStatus.Failed)
                {
                    ve.Status = RunStatus.Failed;
                    if (ve.Regression_Status == RunStatus.Failed)
                    {
                        runModel.Message = runModel.Message + ve.ViewName + " Failed. ";
                    }
                }
                else
                {
                   ve.Status = RunStatus.Passed;
                }


            }
            catch (Exception e)
            {
                // Any unexpected error is logged and not rethrown; both statuses become Failed, so
                // callers learn of it only through the statuses.
                Logger4Net.WriteException(e);
                ve.Regression_Status = RunStatus.Failed;
                ve.Status = RunStatus.Failed;
            }
        }

        /// <summary>
        /// Runs the selected rules of every view in runModel and, for Qlik, the benchmark
        /// comparison as well, then saves the regression results. RunId is stored on each rule run
        /// as tp_Run_Id, and Parallel.ForEach blocks until every started view finishes, so the save
        /// below sees all view results.
        /// </summary>
        private async Task Report_Views_Execution(int RunId, EnvRunModel runModel)
        {

            bool Status = true;


            try
            {
                Logger4Net.Write(LogLevel.Info, "Report Id:" + runModel.Id + "=>" + runModel.Path);
                // At most five views are processed at once. When Task_Canceller is cancelled,
                // Parallel.ForEach throws OperationCanceledException, which the catch at the end
                // passes on, so the save is skipped.
                var options = new ParallelOptions()
                {
                    MaxDegreeOfParallelism = 5,
                    CancellationToken = Task_Canceller.Token
                };

                #region diff parallel
                var viewCommands = runModel.View_List;
                Parallel.ForEach(viewCommands, options, (ve, loopstate) =>
                {
                    // VerifyCancellationToken is also polled at the start of each view; Break
                    // keeps views later in the list from starting, while views already running
                    // still finish.
                    if (VerifyCancellationToken())
                    {
                        loopstate.Break();
                        return;
                    }
                    Is_BusyModel.SetBusyIndicator(true, " Running ...");
                    VisualRule_RunCollection visrun = new VisualRule_RunCollection();
                    // RuleStatus starts as Passed, and only a failing rule sets it to Failed; a
                    // rule that throws leaves it unchanged.
                    ve.RuleStatus = RunStatus.Passed;
                    // Only selected rules run. Their runs are collected in the local visrun, so no
                    // list is shared between views processed in parallel.
                    foreach (var rule in ve.CatalogRules.Where(r => r.IsSelected).ToList())
                    {
                        try
                        {
                            VisualRule_Run rulerun = new VisualRule_Run();
                            rulerun.Rule_Id = rule.RuleId;
                            rulerun.Rule_Name = rule.RuleName;
                            rulerun.Rule_Desc = rule.RuleDesc;
                            rulerun.Column_Name = rule.Column_Name;
                            rulerun.View_Name = ve.ViewName;
                            rulerun.Report_Name = runModel.Path_Name;
                            rulerun.View_Id = ve.ViewId;
                            rulerun.Run_Status = EStatus.Scheduled;
                            rulerun.tp_Run_Id = RunId;
                            rulerun.Total_Count = 0;
                            rulerun.Good_Records_Count = 0;
                            rulerun.Bad_Records_Count = 0;
                            rulerun.Query = rule.RuleQuery;
                            rulerun.RunViewName = rule.RunViewName;
                            rulerun.tc_run_Id = runModel.tc_run_id;
                            rulerun.tc_Id = runModel.Id;
                            // Placeholders are replaced in order: [VIEWNAME] with the rule's
                            // RunViewName, then @tc_id and @testcase_id with runModel.Id and
                            // @testcase_run_id with tc_run_id. Example: "select count(*) from
                            // [VIEWNAME] where testcase_run_id=@testcase_run_id" with RunViewName
                            // v_sales and run 42 becomes "select count(*) from v_sales where
                            // testcase_run_id=42".
                            rulerun.Query = rule.RuleQuery.Replace("[VIEWNAME]", rulerun.RunViewName);
                            rulerun.TotalQuery = rule.TotalQuery.Replace("[VIEWNAME]", rulerun.RunViewName);
                            rulerun.ResultData = new DataTable();
                            DataTable TotalTable = new DataTable("TOTALDATA");
                            rulerun.TotalQuery = rulerun.TotalQuery.Replace("@tc_id", runModel.Id.ToString());
                            rulerun.TotalQuery = rulerun.TotalQuery.Replace("@testcase_run_id", runModel.tc_run_id.ToString());
                            rulerun.TotalQuery = rulerun.TotalQuery.Replace("@testcase_id", runModel.Id.ToString());
                            // The first cell of the first row returned by the total query is read
                            // as the rule's total count; with no table or no row, the total stays
                            // 0.
                            DataSet TotalResult = ExecuteQuery(TreeModelData.Instance.SelectedRepository, rulerun.TotalQuery);
                            if (TotalResult != null && TotalResult.Tables.Count > 0)
                            {
                                TotalTable = TotalResult.Tables[0];
                            }
                            rulerun.Query = rulerun.Query.Replace("@tc_id", runModel.Id.ToString());
                            rulerun.Query = rulerun.Query.Replace("@testcase_run_id", runModel.tc_run_id.ToString());
                            rulerun.Query = rulerun.Query.Replace("@testcase_id", runModel.Id.ToString());
                            DataSet Finalresult = ExecuteQuery(TreeModelData.Instance.SelectedRepository, rulerun.Query);
                            DataTable clone = new DataTable();
                            DataSet xmldata = new DataSet();
                            int maxrecords = 0;
                            // MaxRowsCount caps how many rule rows are kept. If the setting is not
                            // a valid integer, maxrecords stays 0 and Take(0) keeps no rows, so
                            // every count taken from ResultData below is 0.
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxrecords);
                            string xmlString = string.Empty;
                            if (Finalresult != null && Finalresult.Tables.Count > 0)
                            {
                                // Clone copies only the schema; rows are imported one by one up to
                                // the cap. The table is renamed TABLE before GetXml serializes it,
                                // and that same table becomes ResultData. Without a result table,
                                // ResultData stays the empty table created above and xmlString
                                // stays empty.
                                clone = Finalresult.Tables[0].Clone();
                                clone.TableName = "TABLE";
                                foreach (DataRow dr in Finalresult.Tables[0].Rows.Cast<DataRow>().Take(maxrecords).ToList())
                                {
                                    clone.ImportRow(dr);
                                }
                                clone = TreeModelData.Instance.GetNullFilledDataTableForXML(clone);
                                xmldata.Tables.Add(clone);

                                xmlString = xmldata.GetXml();
                                rulerun.ResultData = xmldata.Tables[0];
                                rulerun.Records_Data = xmlString;
                            }
                            // With bad_dataflag the rule query returns the bad rows, so bad equals
                            // the kept rows and good equals the total minus bad. Example: total
                            // 1000, 300 rows returned and a cap of 100 give bad 100, good 900 and
                            // Fail.
                            if (rule.bad_dataflag)
                            {
                                if (TotalTable.Rows.Count > 0) { rulerun.Total_Count = Convert.ToInt32(TotalTable.Rows[0][0]); }
                                rulerun.Bad_Records_Count = rulerun.ResultData.Rows.Count;
                                rulerun.Good_Records_Count = rulerun.Total_Count - rulerun.Bad_Records_Count;
                                if (rulerun.Bad_Records_Count > 0)
                                {
                                    ve.RuleStatus = RunStatus.Failed;
                                    rulerun.Run_Status = EStatus.Fail;
                                }
                                else
                                {
                                    rulerun.Run_Status = EStatus.Success;
                                }
                                rulerun.Bad_Records_Data = xmlString;
                            }
                            else
                            {
                                if (TotalTable.Rows.Count > 0) { rulerun.Total_Count = Convert.ToInt32(TotalTable.Rows[0][0]); }
                                rulerun.Good_Records_Count = rulerun.ResultData.Rows.Count;
                                rulerun.Bad_Records_Count = rulerun.Total_Count - rulerun.Good_Records_Count;
                                rulerun.Good_Records_Data = xmlString;
                                if (rulerun.Bad_Records_Count > 0)
                                {
                                    ve.RuleStatus = RunStatus.Failed;
                                    rulerun.Run_Status = EStatus.Fail;
                                }
                                else
                                {
                                    rulerun.Run_Status = EStatus.Success;
                                }
                            }
                            // The run joins the local list for saving and is also added to the
                            // shared Catalog_Views_Runs through ApplicationDispatcher rather than
                            // directly from the worker thread.
                            visrun.Add(rulerun);
                            ApplicationDispatcher.Instance.Dispatch(() => Catalog_Views_Runs.Add(rulerun));
                        }
                        catch (Exception e)
                        {
                            Logger4Net.WriteException(e);

                        }
                    }
                    // Rule runs are saved per view as soon as that view's rules finish, before any
                    // comparison for the view.
                    ve.Catalog_Views_Runs = visrun;
                    SaveRuleRuns(ve.Catalog_Views_Runs.ToList());

                    // For non-Qlik software no comparison runs here, and final_Run_Status is only
                    // ever set to Fail in this branch, never to Success.
                    if (BIConnectionOne.BI_Type.softwareType != BISoftware.QLIK)
                    {
                        // A failed rule fails the test case; with none, its comparison decides.
                        if (ve.Catalog_Views_Runs.Where(p => p.Run_Status == EStatus.Fail).Count() > 0)
                        {
                            runModel.final_Run_Status = EStatus.Fail;
                        }
                    }
                    else
                    {
                        // For Qlik, the comparison runs inside the same parallel body, after the
                        // rules. It follows RunCatalogView_ListNormal but keys only on testcase_id
                        // and testcase_run_id, compares every mapped column as STRING and always
                        // filters by testcase_id.
                        try
                        {
                            Repository srcRepo = TreeModelData.Instance.SelectedRepository;
                            WorkschemaModel srcProject = TreeModelData.Instance.CurrentWorkschema;
                            MappingColumnCollection MappingColumns = new MappingColumnCollection();
                            MappingColumnCollection MappingColumns_New = new MappingColumnCollection();
                            string tempDPTableName = string.Empty;
                            string datasetName = string.Empty;
                            Dictionary<string, string> DataTypesA = new Dictionary<string, string>();
                            Dictionary<string, string> DataTypesB = new Dictionary<string, string>();
                            foreach (RunSettings rs in ve.View_Column_Settings)
                            {
                                MappingColumn mc = new MappingColumn();
                                mc.Column_Name = rs.Column_Name;
                                if (mc.Column_Name.ToLower() == "testcase_id" ||
                                   mc.Column_Name.ToLower() == "testcase_run_id")
                                {
                                    mc.Is_Mapped = false;
                                    mc.Is_Join = true;
                                    mc.DataType = "NUMBER";
                                    MappingColumns.Add(mc);
                                }
                                else if (rs.Is_Mapped == true)
                                {
                                    mc.DataType = "STRING";
                                    mc.Is_Mapped = rs.Is_Mapped;
                                    mc.Is_Join = rs.Is_Joined;
                                    MappingColumns.Add(mc);
                                }
                            }

                            Queries query_CS = new Queries();
                            ve.Benchmark_Query = "(select * from " + ve.ViewName + " where " + " testcase_id =" + runModel.Id + " and testcase_run_id =0)";
                            ve.Result_Query = "(select * from " + ve.ViewName + " where " + " testcase_run_id =" + runModel.tc_run_id + ")";
                            // The Oracle branch builds nothing, so on Oracle the three difference
                            // queries keep whatever ve already held; only PostgreSql regenerates
                            // them.
                            if (srcProject.DBType_Connection == SupportedDBType_Connection.Oracle)
                            {

                            }
                            else if (srcProject.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                string A = "from " + ve.ViewName + " A where " + " testcase_id =" + runModel.Id + " and testcase_run_id =0)";
                                string B = "from " + ve.ViewName + " B where " + " testcase_run_id =" + runModel.tc_run_id + ")";
                                query_CS = GeneratePostgresQueries(A, B, MappingColumns, MappingColumns);

                                ve.Only_In_Src_Query = query_CS.OnlyAQuery;
                                ve.Only_In_Target_Query = query_CS.OnlyBQuery;
                                ve.Data_Diff_Query = query_CS.DifferenceQuery;
                            }

                            DataTable DT = new DataTable();
                            DT.TableName = "Differences";
                            bool queryFailed = false;
                            #region Execution 
                            try
                            {
                                // As in the sequential method, each difference query runs only
                                // when its flag is set, and a count that is not assigned keeps its
                                // earlier value.
                                if (ve.OnlyinBenchmark)
                                {
                                    ve.only_In_Src_Data = ExecuteQuery(srcRepo, ve.Only_In_Src_Query).Tables[0];
                                    ve.Only_In_Src_Cnt = ve.only_In_Src_Data.Rows.Count;
                                }

                            }
                            catch (Exception ex)
                            {
                                Logger4Net.Write(LogLevel.Error, "only in Source Query execution Failed. " + ve.Only_In_Src_Query + "=>" + ex.Message);
                                queryFailed = true;
                            }
                            try
                            {
                                if (ve.OnlyinRun)
                                {
                                    ve.only_In_Tgt_Data = ExecuteQuery(srcRepo, ve.Only_In_Target_Query).Tables[0];
                                    ve.Only_In_Target_Cnt = ve.only_In_Tgt_Data.Rows.Count;
                                }

                            }
                            catch (Exception ex)
                            {
                                Logger4Net.Write(LogLevel.Error, "only in Target Query execution Failed. " + ve.Only_In_Target_Query + "=>" + ex.Message);
                                queryFailed = true;
                            }

                            try
                            {
                                if (ve.JoinBased_Differences)
                                {
                                    ve.diff_Data = ExecuteQuery(srcRepo, ve.Data_Diff_Query).Tables[0];
                                    ve.Data_Diff_Cnt = ve.diff_Data.Rows.Count;
                                }

                            }
                            catch (Exception ex)
                            {
                                Logger4Net.Write(LogLevel.Error, "Diff Query execution Failed. " + ve.Data_Diff_Query + "=>" + ex.Message);
                                queryFailed = true;
                            }
                            // Here the verdict is taken before the benchmark and result queries
                            // run; their failures are only logged and cannot change it.
                            if (queryFailed || ve.Data_Diff_Cnt > 0 || ve.Only_In_Target_Cnt > 0 || ve.Only_In_Src_Cnt > 0)
                            {
                                ve.Regression_Status = RunStatus.Failed;
                            }
                            else
                            {
                                ve.Regression_Status = RunStatus.Passed;
                            }
                            ve.Result_Datatable = DT;
                            ve.Result_Data_Count = ve.Data_Diff_Cnt + ve.Only_In_Target_Cnt + ve.Only_In_Src_Cnt;

                            try
                            {
                                ve.Benchmark_Data = ExecuteQuery(srcRepo, ve.Benchmark_Query).Tables[0];
                                ve.Benchmark_Cnt = ve.Benchmark_Data.Rows.Count;
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.Write(LogLevel.Error, "Benchmark Query execution Failed. " + ve.Benchmark_Query + "=>" + ex.Message);

                            }

                            try
                            {
                                ve.Result_Data = ExecuteQuery(srcRepo, ve.Result_Query).Tables[0];
                                ve.Result_Cnt = ve.Result_Data.Rows.Count;
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.Write(LogLevel.Error, "Result Query execution Failed. " + ve.Result_Query + "=>" + ex.Message);
                            }
                            #endregion
                            // Status copies the verdict, and each failed view appends its name to
                            // runModel.Message as in RunCatalogView_ListNormal.
                            if (ve.Regression_Status == RunStatus.Failed)
                            {
                                ve.Status = RunStatus.Failed;
                                if (ve.Regression_Status == RunStatus.Failed)
                                {
                                    runModel.Message = runModel.Message + ve.ViewName + " Failed. ";
                                }
                            }
                            else
                            {
                                ve.Status = RunStatus.Passed;
                            }
                        }
                        catch (Exception e)
                        {
                            // Any error in the Qlik comparison is logged and fails this view,
                            // while the other views keep running.
                            Logger4Net.WriteException(e);
                            ve.Regression_Status = RunStatus.Failed;
                            ve.Status = RunStatus.Failed;
                        }
                    }
                });
                #endregion

                #region qlik additional
                // For Qlik the final status comes from view Status alone: Success when no view
                // failed, else Fail. Rule failures set only RuleStatus, so they do not count here.
                // Example: three views with one Failed give Fail.
                if (BIConnectionOne.BI_Type.softwareType == BISoftware.QLIK)
                {
                    var kk = runModel.View_List;
                    if (kk.Where(p => p.Status.Equals(RunStatus.Failed)).Count() == 0)
                    {
                        runModel.final_Run_Status = EStatus.Success;
                    }
                    else
                    {
                        runModel.final_Run_Status = EStatus.Fail;
                    }
                }
                #endregion

                // Results are saved once per report after all views finish; this line is not
                // reached when the run is cancelled.
                DBHelper.Save_View_Regression_Results(runModel, BIConnectionOne, TestPlan);
                Logger4Net.Write(LogLevel.Info, "Exit Report Id:" + runModel.Id + "=>" + runModel.Path);

            }
            catch (OperationCanceledException Op)
            {
                // Only cancellation is caught, and it is rethrown to the caller; any other
                // exception from the parallel loop propagates uncaught.
                throw Op;
            }

        }

        /// <summary>
        /// Builds a CREATE TABLE ... AS statement from Query; for example, table t1 with query
        /// "select 1" gives "CREATE TABLE t1 AS (select 1)". DropTable runs before CreateTable,
        /// both given that same statement and the current workschema. Only cancellation is caught
        /// and rethrown; other errors reach the caller.
        /// </summary>
        private void Create_Temp_Table(string Query, string table_name)
        {
            try
            {
                string temp_Query = "CREATE TABLE " + table_name + " AS (" + Query + ")";
                DataCompareLib.Instance.DropTable(temp_Query, TreeModelData.Instance.CurrentWorkschema, 0, 0);
                DataCompareLib.Instance.CreateTable(temp_Query, TreeModelData.Instance.CurrentWorkschema, 0, 0);
            }
            catch (OperationCanceledException Op)
            {
                throw Op;
            }
        }
    }
}
