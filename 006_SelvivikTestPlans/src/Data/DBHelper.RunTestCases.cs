/*
 * Reads and deletes Power BI test plan run records in the repository database named by a model's
 * Repository, and turns the stored rows into run models. Each database method first registers the
 * repository with DBManager and applies culture settings, then runs a stored procedure through the
 * DB helpers. LoadRunTestCases turns flat run rows, sorted by TC_RUN_ID, into a tree under a
 * synthetic root, stores it on the run history and hands it on to LoadRunTestCasesData. The
 * private helpers set error flags from JSON blobs and map web response rows to WebResponseModel
 * objects, falling back to defaults field by field. Exceptions are logged through Logger4Net
 * rather than rethrown, except for database errors in GetWebResponseDetails, which reach its
 * caller.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Selvivik.TestPlans.Data;
using Selvivik.Data;
using Selvivik.Common.Configuration;
using System.Data;
using System.Data.Common;
using Newtonsoft.Json;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Helper;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {

        /// <summary>
        /// Sets HasVisualValidationErrors when any visual in either the benchmark or the target
        /// list has Error status. It only ever sets the flag to true and never clears it. If
        /// deserialization fails, the exception is logged and the flag keeps whatever value it had.
        /// </summary>
        private static void Get_Visual_Validation_Status(PBITestCaseBaseRunModel runModel)
        {
            // Both lists start empty, so a null or zero-length blob counts as a list with no
            // errors rather than as a failure.
            ObservableCollection<VisualValidation> benchmarkVisuals = new ObservableCollection<VisualValidation>();
            ObservableCollection<VisualValidation> targetVisuals = new ObservableCollection<VisualValidation>();
            try
            {
                
                if(runModel.TargetVisualListData!=null&&runModel.TargetVisualListData.Length>0)
                {
                    // The blob holds UTF-8 JSON for a list of VisualValidation. A blob holding
                    // JSON null makes the list null, so the count below throws and the exception
                    // is logged.
                    string targetVisualString = Encoding.UTF8.GetString(runModel.TargetVisualListData);
                    targetVisuals = JsonConvert.DeserializeObject<ObservableCollection<VisualValidation>>(targetVisualString);
                }


                if (runModel.BenchmarkVisualListData != null && runModel.BenchmarkVisualListData.Length > 0)
                {
                    string benchmarkVisualString = Encoding.UTF8.GetString(runModel.BenchmarkVisualListData);
                    benchmarkVisuals = JsonConvert.DeserializeObject<ObservableCollection<VisualValidation>>(benchmarkVisualString);
                }

                // Either side alone is enough. For example, 0 benchmark errors and 2 target errors
                // still sets the flag.
                int benchVisualErrorCount = benchmarkVisuals.Where(f =>f.Status == Entities.RunStatus.Error).Count();
                int targetVisualErrorCount = targetVisuals.Where(f => f.Status == Entities.RunStatus.Error).Count();
                if (benchVisualErrorCount > 0 || targetVisualErrorCount > 0)
                {
                    runModel.HasVisualValidationErrors = true;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Applies the same rule as the visual check to filters: any filter with Error status in
        /// the benchmark or the target list sets HasFiltersErrors, and nothing here resets it.
        /// </summary>
        private static void Get_Filters_Status(PBITestCaseBaseRunModel runModel)
        {
            ObservableCollection<PowerBIFilter> benchmarkFilters = new ObservableCollection<PowerBIFilter>();
            ObservableCollection<PowerBIFilter> targetFilters = new ObservableCollection<PowerBIFilter>();
            try
            {

                if (runModel.TargetFiltersData != null && runModel.TargetFiltersData.Length > 0)
                {
                    string targetFilterString = Encoding.UTF8.GetString(runModel.TargetFiltersData);
                    // Filter JSON is read with PowerBIFilterValueConverter attached, so both sides
                    // are deserialized the same way.
                    targetFilters = JsonConvert.DeserializeObject<ObservableCollection<PowerBIFilter>>(targetFilterString, new PowerBIFilterValueConverter());
                    
                }


                if (runModel.BenchmarkFiltersData != null && runModel.BenchmarkFiltersData.Length > 0)
                {
                    string benchmarkFilterString = Encoding.UTF8.GetString(runModel.BenchmarkFiltersData);
                    benchmarkFilters = JsonConvert.DeserializeObject<ObservableCollection<PowerBIFilter>>(benchmarkFilterString, new PowerBIFilterValueConverter());
                }


                // The counts are only reached when both blobs deserialized. A failure on either
                // blob skips straight to the log.
                int benchFilterErrorCount = benchmarkFilters.Where(f => f.Status == Entities.RunStatus.Error).Count();
                int targetFilterErrorCount = targetFilters.Where(f => f.Status == Entities.RunStatus.Error).Count();
                if (benchFilterErrorCount > 0 || targetFilterErrorCount > 0)
                {
                    runModel.HasFiltersErrors = true;
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Deletes the run identified by the history entry's Id by passing the condition string
        /// "One" to the shared delete procedure. Failures are logged and not rethrown, so the
        /// caller cannot tell whether the delete happened.
        /// </summary>
        public static void RemoveSelectedTestPlanRun(PBITestCaseRunHistory selectedRun, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                ReportRunModelCollection testPlanRuns = new ReportRunModelCollection();

                // The lookup on the next line is keyed by Display_name and relies on the
                // repository having been registered by this call.
                Selvivik.Data.DBManager.AddDatabase(model.Repository);
                Common.Data.Database reportsDatabase = Selvivik.Data.DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(reportsDatabase, "DELETE_POWERBI_TESTPLAN_RUNS"))
                {
                    command.SetParameter("V_ID", selectedRun.Id);
                    command.SetParameter("V_CONDITIONSTRING", "One");
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Uses the same delete procedure as RemoveSelectedTestPlanRun, but with "ALL" and the test
        /// plan's Id. V_ID therefore carries a run id or a plan id depending on the condition
        /// string.
        /// </summary>
        public static void RemoveAllTestPlanRuns(TestPlan testPlan, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                ReportRunModelCollection testPlanRuns = new ReportRunModelCollection();

                Selvivik.Data.DBManager.AddDatabase(model.Repository);
                Common.Data.Database reportsDatabase = Selvivik.Data.DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(reportsDatabase, "DELETE_POWERBI_TESTPLAN_RUNS"))
                {
                    command.SetParameter("V_ID", testPlan.Id);
                    command.SetParameter("V_CONDITIONSTRING", "ALL");
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Loads the test case runs of one test plan run and builds a tree of them. REPORTS rows
        /// and rows without a parent run hang under an "All Reports" root, and other rows are added
        /// under the run whose TcRunId equals their Parent_RunId. Both the full tree and a reduced
        /// tree are stored on runHistory before the detail data is loaded.
        /// </summary>
        public static void LoadRunTestCases(BIModel model, PBITestCaseRunHistory runHistory)
        {
            PBITestCaseRunModelCollection testPlanRuns = new PBITestCaseRunModelCollection();

            try
            {
                ConfigurationHelper.SetCultureSettings();
                Selvivik.Data.DBManager.AddDatabase(model.Repository);
                Common.Data.Database reportsDatabase = Selvivik.Data.DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(reportsDatabase, "GET_POWERBIREPORTS_TC_RUNS"))
                {

                    // The procedure is filtered by both the plan run id and the plan id taken from
                    // the history entry.
                    command.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    command.SetParameter("V_TP_ID", runHistory.TP_Id);

                    DataTable data = DB.CreateCachedDataSet(command, "Result").Tables[0];

                    if (data != null)
                    {
                        System.Data.DataView dataView = data.DefaultView;
                        // A child is only attached if its parent run is already in the tree when
                        // the child's row is read. Sorting ascending by TC_RUN_ID meets that when
                        // parent runs have lower run ids. A row whose parent has not been added
                        // yet is dropped without a log entry.
                        dataView.Sort = "TC_RUN_ID";
                        DataTable sortedTable = dataView.ToTable();
                        // Index 0 of testPlanRuns is this root for the rest of the method. Its
                        // StartTime is the history's Time.
                        testPlanRuns = new PBITestCaseRunModelCollection(new PBITestCaseBaseRunModel { Name = "All Reports", ModelType = BIModelType.Root, StartTime = runHistory.Time });
                        foreach (DataRow row in sortedTable.Rows)
                        {
                            PBITestCaseBaseRunModel runModel = GetReportRunModel(row);
                            if (runModel != null)
                            {
                                // Every run model inherits the user of the plan run from the
                                // history entry.
                                runModel.RunUser = runHistory.RunUser;
                                if (runModel.ModelType == BIModelType.Reports || runModel.Parent_RunId == 0)
                                {
                                    // REPORTS rows, and rows without a parent run (a report run),
                                    // start a new branch directly under the root. Each one is
                                    // wrapped in its own collection.
                                    testPlanRuns[0].Children.Add(new PBITestCaseRunModelCollection(runModel));
                                }
                                else
                                {
                                    // Searches the root's branches, using Children as the child
                                    // selector, for the run whose TcRunId matches this row's
                                    // Parent_RunId. The first match is used, and a row with no
                                    // match is skipped.
                                    var childRunModels = testPlanRuns[0].Children.FindItem(p => p.Children) 
                                        .Where(r => r.TcRunId == runModel.Parent_RunId);
                                    var parentRunModel = childRunModels.FirstOrDefault();
                                    if (parentRunModel != null)
                                    {
                                        // Only POWERBI_REPORT, QUERY, page and VISUAL rows get a
                                        // back-reference to their parent. Rows of other types are
                                        // still added to the parent's Children, but Parent and
                                        // Parent_Name stay unset.
                                        switch (runModel.ModelType)
                                        {
                                            case BIModelType.Report:
                                            case BIModelType.QUERY:
                                            case BIModelType.ReportPage:
                                            case BIModelType.Visual:
                                                runModel.Parent_Name = parentRunModel.Name;
                                                runModel.Parent = parentRunModel;
                                                break;                                               
                                            default:
                                                break;
                                        }
                                        
                                        // The row becomes a child of the matched run whatever its
                                        // type. Only the back-reference above depends on the type.
                                        parentRunModel.Children.Add(runModel);
                                    }
                                }
                            }
                        }
                    }
                    DB.Close(command);
                }

                runHistory.Collection = new PBITestCaseRunModelCollection();

                // Collection receives the built tree, with the "All Reports" root at index 0.
                runHistory.Collection = new PBITestCaseRunModelCollection(testPlanRuns);

                runHistory.Tree_collection = new PBITestCaseRunModelCollection();
                // If the query returned no table, testPlanRuns is still empty and indexing it
                // throws here. The exception is logged, and LoadRunTestCasesData is not called.
                runHistory.Tree_collection.Add(new PBITestCaseBaseRunModel { Name = testPlanRuns[0].Name, ModelType = BIModelType.Root, Model = testPlanRuns[0].Model });
                // The reduced tree has a fresh root that copies Name and Model from the full root.
                // Its children are only the runs of type Report or FABRIC_ITEM found under the
                // full root.
                runHistory.Tree_collection[0].Children = new PBITestCaseRunModelCollection(runHistory.Collection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Report) || p.ModelType.Equals(BIModelType.FABRIC_ITEM)));


                // Runs last, so it sees the finished tree through runHistory.Collection.
                LoadRunTestCasesData(model, runHistory, runHistory.Collection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }      

        /// <summary>
        /// Maps each web response row for one test case run to a WebResponseModel. Database errors
        /// are not caught here and propagate. Each row is built inside its own try, so one bad row
        /// is logged and skipped while the rest are still returned.
        /// </summary>
        private static WebResponseModelCollection GetWebResponseDetails(int testPlanId, int testPlanRunId, int testCaseId, int run, BIModel model)
        {
            Selvivik.Data.DBManager.AddDatabase(model.Repository);
            ConfigurationHelper.SetCultureSettings();
            Common.Data.Database reportsDatabase = Selvivik.Data.DBManager.Databases[model.Repository.Display_name];
            WebResponseModelCollection details = new WebResponseModelCollection();
            DataTable data = new DataTable();

            using (DbCommand command = DB.CreateProcedure(reportsDatabase, "GET_T_WEB_RESPONSE_DETAILS"))
            {
                command.SetParameter("V_TESTPLANID", testPlanId);
                command.SetParameter("V_TESTCASEID", testCaseId);
                command.SetParameter("V_TESTPLANRUNID", testPlanRunId);
                command.SetParameter("V_RUNID", run);
                // Only the first table of the cached result set is read.
                data = DB.CreateCachedDataSet(command, "Result").Tables[0];
            }


            foreach (DataRow row in data.Rows)
            {
                try
                {
                    WebResponseModel response = new WebResponseModel();
                    // DBNull becomes 0 for numbers and an empty string for text. Any other
                    // unconvertible value throws, and the whole row is skipped.
                    response.Id = Convert.ToInt32(row["ID"] == DBNull.Value ? 0 : row["ID"]);
                    response.RequestType = Convert.ToString(row["REQUESTTYPE"] == DBNull.Value ? "" : row["REQUESTTYPE"]);                    
                    response.PageName = Convert.ToString(row["PAGENAME"] == DBNull.Value ? "" : row["PAGENAME"]);
                    response.StatusCode = Convert.ToString(row["STATUSCODE"] == DBNull.Value ? "" : row["STATUSCODE"]);
                    response.ContentLength = Convert.ToInt64(row["CONTENTLENGTH"] == DBNull.Value ? 0 : row["CONTENTLENGTH"]);
                    response.Ignore_time = Convert.ToDouble(row["IGNORETIME"] == DBNull.Value ? 0 : row["IGNORETIME"]);                    
                    response.TotalTime = Convert.ToDouble(row["TOTALTIME"] == DBNull.Value ? 0 : row["TOTALTIME"]);    
                    response.UserCount = Convert.ToInt32(row["USERCOUNT"] == DBNull.Value ? 0 : row["USERCOUNT"]);
                    response.TotalRunTime = Convert.ToDouble(row["RUNTIME"] == DBNull.Value ? 0 : row["RUNTIME"]);
                    response.PageId = Convert.ToInt32(row["PAGEID"] == DBNull.Value ? 0 : row["PAGEID"]);      
                    response.User = Convert.ToString(row["USERNAME"] == DBNull.Value ? "" : row["USERNAME"]);
                    try
                    {
                        // A run id that is DBNull, or that fails to convert, becomes 1 instead of
                        // rejecting the row.
                        response.CurrentRunId = Convert.ToInt32(row["RUNID"] == DBNull.Value ? 1 : row["RUNID"]);
                    }
                    catch { response.CurrentRunId = 1; }
                    try
                    {
                        // A DBNull value turns into an empty string, int.Parse fails, and the
                        // catch picks TableauView. For example, model type 0 with PageId 5 becomes
                        // TableauView, while 0 with PageId 0 is cast as 0. Other numbers are cast
                        // to BIModelType unchecked.
                        int model_type = int.Parse(row["PAGE_MODEL_TYPE"].ToString());
                        if (model_type == 0 && response.PageId != 0) //Handling case for backward compatibility where pages will have 0
                        {
                            response.Model_type = BIModelType.TableauView;
                        }
                        else
                        {
                            response.Model_type = (BIModelType)model_type;
                        }
                    }
                    catch { response.Model_type = BIModelType.TableauView; }

                    try
                    {
                        // A value of 0, or one that cannot be parsed, means POWER_BI. Any other
                        // number is cast to BISoftware unchecked.
                        int bi_soft_type = int.Parse(row["BI_SOFT_TYPE"].ToString());
                        if (bi_soft_type == 0)
                        {
                            response.Bi_soft_type = BISoftware.POWER_BI;
                        }
                        else
                        {
                            response.Bi_soft_type = (BISoftware)bi_soft_type;
                        }
                    }
                    catch { response.Bi_soft_type = BISoftware.POWER_BI; }

                    // DataRow indexing returns DBNull rather than null, so this check passes for a
                    // missing time. Convert.ToDateTime then throws, and the empty catch leaves
                    // StartTime unset. The same holds for the two times below.
                    if (row["STARTTIME"] != null)
                    {
                        try
                        {
                            response.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["STARTTIME"]));
                        }
                        catch
                        {
                        }
                    }
                    if (row["ENDTIME"] != null)
                    {
                        try
                        {
                            response.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["ENDTIME"]));
                        }
                        catch
                        {
                        }
                    }
                    if (row["RUNSTARTTIME"] != null)
                    {
                        try
                        {
                            response.RunStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["RUNSTARTTIME"]));
                        }
                        catch
                        {
                        }
                    }
                    try
                    {
                        // PARAMETERS is decoded as UTF-16 with Encoding.Unicode. DBNull gives an
                        // empty string and is skipped, and a value that is not a byte array throws
                        // on the cast and is ignored.
                        if (!string.IsNullOrEmpty(row["PARAMETERS"].ToString()))
                            response.Parameters = System.Text.Encoding.Unicode.GetString((byte[])row["PARAMETERS"]);
                    }
                    catch { }

                    try
                    {
                        // An empty FORMAT leaves Format unset. "Html" is only assigned when
                        // reading the column throws.
                        if (!string.IsNullOrEmpty(row["FORMAT"].ToString()))
                            response.Format = row["FORMAT"].ToString();
                    }
                    catch
                    { response.Format = "Html"; }

                    try
                    {
                        response.RP_Message = Convert.ToString(row["STATUS_MESSAGE"] == DBNull.Value ? "" : row["STATUS_MESSAGE"]);
                    }
                    catch { }
                    // A row reaches the list only after every unguarded conversion above has
                    // succeeded.
                    details.Add(response);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            // The list can be empty when the procedure returns no rows or when every row failed.
            return details;
        }
    }

}
