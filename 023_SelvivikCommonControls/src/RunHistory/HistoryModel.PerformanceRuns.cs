/*
 * Loads the stored history of one performance test-plan run from the repository database into a
 * PerformanceHistoryModel. LoadPerformanceRunTestCases reads the test-case run rows, appends the
 * rows that LoadRunTestCasesLogin returns, sorts them by test case id and stores them in
 * runHistory.Collection. It then calls LoadPerformanceRunTestCasesData, which fills each run's
 * large binary columns through parallel procedure calls. All three methods register the repository
 * with DBManager and look it up by Display_name. They log failures instead of throwing, so a
 * caller sees only a partly filled or unchanged history.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Newtonsoft.Json;
using WebResponseModelCollection = Selvivik.CommonControls.Model.Performance.WebResponseModelCollection;
namespace Selvivik.CommonControls.RunHistory
{
    public partial class HistoryModel
    {
        /// <summary>
        /// Builds runHistory.Collection for one test-plan run and then loads each run's binary
        /// data. Any exception that escapes the per-column guards is logged and ends the method, so
        /// runHistory.Collection may keep its previous value.
        /// </summary>
        public void LoadPerformanceRunTestCases(BIModel model, PerformanceHistoryModel runHistory)
        {
            try
            {
                // Display_name must be present because it is the key used to find the registered
                // database just below.
                if (model is null || runHistory is null || model.Repository is null || string.IsNullOrEmpty(model.Repository.Display_name))
                {
                    Logger4Net.Write(LogLevel.Error, "Input parameters can not be null or empty - LoadRunTestCases");
                    return;
                }
                PerformanceRunModelCollection runMods = new PerformanceRunModelCollection();
                // Registers the repository so that the Databases lookup by Display_name on the
                // next line can find it.
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_T_TESTCASE_RUN"))
                {
                    cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                    var dataTable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dataTable != null)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            PerformanceRunModel runModel = new PerformanceRunModel();
                            runModel.TestplanRunId = runHistory.Id;
                            // These int.Parse calls have no local guard, so a non-numeric value
                            // here reaches the outer catch and abandons the whole load, not just
                            // this row.
                            runModel.Id = int.Parse(dataRow["TC_RUN_ID"].ToString());
                            runModel.TestCaseId = int.Parse(dataRow["TC_ID"].ToString());
                            // Overwrites the TestplanRunId set from runHistory with the row's own
                            // TP_RUN_ID value.
                            runModel.TestplanRunId = int.Parse(dataRow["TP_RUN_ID"].ToString());
                            runModel.RunUser = runHistory.RunUser;
                            // The integer is cast straight to EStatus, and a C# enum cast does not
                            // check that the value is a defined member.
                            runModel.RunStatus = (EStatus)int.Parse(dataRow["RUNSTATUS"].ToString());

                            // A START_TIME that cannot be converted is swallowed, leaving
                            // StartTime unset, and RunDuration is then skipped below.
                            try
                            {
                                var value = dataRow["START_TIME"];
                                if (value != DBNull.Value)
                                {
                                    runModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(value));
                                }
                            }
                            catch
                            {
                            }
                            try
                            {
                                var value = dataRow["END_TIME"];
                                if (value != DBNull.Value)
                                {
                                    runModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(value));
                                    if (runModel.StartTime.HasValue && runModel.EndTime.HasValue)
                                    {
                                        // Duration in seconds from the parsed times, e.g. a start
                                        // of 10:00:00 and an end of 10:01:30 give 90.
                                        runModel.RunDuration = (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds;
                                    }
                                }
                            }
                            catch
                            {
                            }
                            var message = dataRow["MESSAGE"];
                            // DataRow returns DBNull rather than null for empty columns, and
                            // DBNull.ToString() yields an empty string, so a missing message still
                            // ends up empty.
                            runModel.Message = message == null ? string.Empty : message.ToString();
                            // The PDF_FILES column is what fills Tabbootstrapsession.
                            var tableauBootstrap = dataRow["PDF_FILES"];
                            runModel.Tabbootstrapsession = tableauBootstrap == null ? string.Empty : tableauBootstrap.ToString();
                            PerformanceModel model1 = new PerformanceModel();
                            model1.Is_New = false;
                            // RUN_TYPE decides how LoadPerformanceRunTestCasesData later converts
                            // this run's PROMPT_RS_DATA bytes, with PDFData taking the DataTable
                            // path.
                            model1.BITab_runtype = (BITableauRunType)int.Parse(dataRow["RUN_TYPE"].ToString());
                            string user = dataRow["BI_USER"].ToString();
                            int conn = int.Parse(dataRow["BI_CONN_ID"].ToString());
                            model1.TestCaseId = runModel.TestCaseId;
                            try
                            {
                                // Picks the sign-on user for the recorded BI connection. It first
                                // looks for a match on both the row's user and the connection's
                                // user name, then on the row's user in both fields, and finally
                                // takes the first user in the collection.
                                var intelModel = TreeModelData.Instance.GetBIConnection(conn);
                                if (intelModel != null)
                                {
                                    var signonCol = TreeModelData.Instance.GetUserCollection(intelModel.Mapping);
                                    model1.BIModel = signonCol.Where(u => u.ActualUserName == user && u.UserName == intelModel.UserName).FirstOrDefault();
                                    if (model1.BIModel == null)
                                    {
                                        model1.BIModel = signonCol.Where(u => u.ActualUserName == user && u.UserName == user).FirstOrDefault();
                                    }
                                    if (model1.BIModel == null && signonCol != null)
                                    {
                                        model1.BIModel = signonCol.FirstOrDefault();
                                    }
                                }
                                else
                                {
                                    // When the connection id is not found, every known connection
                                    // is searched, and the first one holding a user whose actual
                                    // name equals the row's user and whose user name equals that
                                    // connection's user name wins.
                                    foreach (var item in TreeModelData.Instance.BIConnections.Children)
                                    {
                                        var signonCol = TreeModelData.Instance.GetUserCollection(item.Mapping);
                                        if (signonCol.Where(u => u.ActualUserName == user && u.UserName == item.UserName).Count() > 0)
                                        {
                                            model1.BIModel = signonCol.Where(u => u.ActualUserName == user && u.UserName == item.UserName).FirstOrDefault();
                                            break;
                                        }
                                    }
                                }

                            }
                            catch (Exception exp)
                            {
                                // A failed user lookup is only logged, so the run is still added
                                // with BIModel left null.
                                Logger4Net.WriteException(exp);
                            }
                            model1.PagePath = dataRow["PAGE_PATH"].ToString();
                            if (string.IsNullOrEmpty(model1.PagePath) == false)
                            {
                                // Collapses doubled single quotes back to one, e.g. a stored
                                // "Sales''s report" becomes "Sales's report".
                                model1.PagePath = model1.PagePath.Replace("''", "'");
                            }
                            model1.PageName = dataRow["PAGE_NAME"].ToString();
                            try
                            {
                                // An unparsable or empty PAGE_MODEL_TYPE falls back to
                                // BIModelType.None instead of failing the row.
                                model1.Model_type = (BIModelType)int.Parse(dataRow["PAGE_MODEL_TYPE"].ToString());
                            }
                            catch
                            {
                                model1.Model_type = BIModelType.None;
                            }

                            // FORMAT, SLA_TIME and SAP_REPORT_CUID are each guarded on their own.
                            // A missing column or bad number only leaves that property at its
                            // default.
                            try
                            {
                                model1.SelectedFormat = dataRow["FORMAT"].ToString();
                            }
                            catch { }
                            try
                            {
                                model1.SLA_Time = double.Parse(dataRow["SLA_TIME"].ToString());
                            }
                            catch { }
                            try
                            {
                                model1.SAP_REPORT_CUID = dataRow["SAP_REPORT_CUID"].ToString();
                            }
                            catch { }
                            runModel.Model = model1;

                            runMods.Add(runModel);
                        }

                    }
                    // Closes the command inside the using block, after every row has been read.
                    DB.Close(cmd);
                }
                // Login rows come from a second procedure and are merged into the same list before
                // sorting.
                var tempRunModels = LoadRunTestCasesLogin(model, runHistory);
                foreach (var pr in tempRunModels)
                {
                    runMods.Add(pr);
                }
                // OrderBy is a stable sort, so when a main row and a login row share a TestCaseId
                // the main row, which was added first, stays ahead.
                runHistory.Collection = new PerformanceRunModelCollection(runMods.OrderBy(r => r.TestCaseId));
                // Must run after the collection is assigned, because it iterates
                // runHistory.Collection to fill each run's data.
                LoadPerformanceRunTestCasesData(model, runHistory);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// Fills Description, Disposition, Parameters, MetricsData, ResultData and MetaData for
        /// every run in runHistory.Collection. It makes one GET_BYTEA_DATA call per test case, with
        /// up to 50 of them running at once. Each run's DataLoadStatus is set to Running and then
        /// to Pass, and the method blocks until no run is left in Running or None.
        /// </summary>
        private static void LoadPerformanceRunTestCasesData(BIModel model, PerformanceHistoryModel runHistory)
        {
            ParallelOptions po;
            int rcount;            
            try
            {               
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                po = new ParallelOptions();
                // Caps the loop at 50 concurrent database calls against the same Database
                // instance.
                po.MaxDegreeOfParallelism = 50;
                int i = 0;
                Parallel.ForEach(runHistory.Collection, po, (runModel, loopstate) =>
                {                    
                    // Culture settings are applied inside the body, so each iteration sets them on
                    // whichever pool thread executes it.
                    ConfigurationHelper.SetCultureSettings();
                    i++;
                    i = i;
                    // Marks the run as Running before its query. The wait loop after
                    // Parallel.ForEach counts on this status.
                    runModel.Model.DataLoadStatus = EStatus.Running;
                    using (DbCommand cmd = DB.CreateProcedure(db, "GET_BYTEA_DATA"))
                    {
                        cmd.SetParameter("V_TESTPLAN_TYPE", "performance");
                        cmd.SetParameter("V_TYPE", "runhistory");
                        cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                        cmd.SetParameter("V_TC_ID", runModel.TestCaseId);
                        cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                        var dataTable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                        // Only the first returned row is used, and when no row comes back the run
                        // keeps its existing values and is still marked Pass.
                        if (dataTable != null && dataTable.Rows.Count > 0)
                        {
                            var dataRow = dataTable.Rows[0];
       
                            try
                            {
                                var data = dataRow["DESCRIPTION"];
                                if (data != DBNull.Value)
                                {
                                    // The binary columns hold UTF-16 text, which is why
                                    // Encoding.Unicode decodes them. A decode or cast failure
                                    // leaves the property unchanged.
                                    runModel.Model.Description = System.Text.Encoding.Unicode.GetString((byte[])data);
                                }
                            }
                            catch
                            {
                            }
                            try
                            {
                                var data = dataRow["DISPOSITION"];
                                if (data != DBNull.Value)
                                {
                                    runModel.Disposition = System.Text.Encoding.Unicode.GetString((byte[])data);
                                }
                            }
                            catch
                            {
                            }
                            try
                            {
                                // DBNull.ToString() is empty, so a null PAGE_PARAMETER skips the
                                // decode.
                                if (string.IsNullOrEmpty(dataRow["PAGE_PARAMETER"].ToString()) == false)
                                {
                                    runModel.Model.Parameters = System.Text.Encoding.Unicode.GetString((byte[])dataRow["PAGE_PARAMETER"]);
                                }
                            }
                            catch
                            {
                            }
                            var prompt = dataRow["PROMPT_RS_DATA"];
                            if (prompt != DBNull.Value)
                            {
                                // The raw bytes are stored first, so if the conversion below
                                // fails, MetricsData keeps the original bytes.
                                runModel.MetricsData = (byte[])prompt;
                                if (runModel.MetricsData != null && runModel.MetricsData.Length > 0)
                                {
                                    if (runModel.Model.BITab_runtype == BITableauRunType.PDFData)
                                    {
                                        var ret = new DataTable();
                                        var metricsoffset = 0;
                                        try
                                        {
                                            // For PDFData runs the bytes are read from offset 0 as
                                            // a DataTable and re-encoded as UTF-16 JSON of that
                                            // table.
                                            ret = ByteDataHelper.ReadToDataTable(runModel.MetricsData, metricsoffset, true);
                                            var val = JsonConvert.SerializeObject(ret);
                                            runModel.MetricsData = System.Text.Encoding.Unicode.GetBytes(val);
                                            
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                    }
                                    else
                                    {
                                        // Other run types hold UTF-16 XML of a
                                        // WebResponseModelCollection, which is re-encoded as
                                        // UTF-16 JSON. If conversion fails, the raw bytes are
                                        // kept.
                                        try
                                        {
                                            var retDataTableString = System.Text.Encoding.Unicode.GetString(runModel.MetricsData);
                                            var retModel = XmlHelper.Deserialize<WebResponseModelCollection>(retDataTableString);
                                            var serModel = JsonConvert.SerializeObject(retModel);
                                            runModel.MetricsData = System.Text.Encoding.Unicode.GetBytes(serModel);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                    }
                                }                                
                            }
                            // When METRICS_DATA is present it replaces whatever PROMPT_RS_DATA
                            // produced. For example, a row with both columns ends with the
                            // METRICS_DATA text as UTF-16 bytes.
                            var metrics = dataRow["METRICS_DATA"];
                            if (metrics != DBNull.Value)
                            {
                                runModel.MetricsData = System.Text.Encoding.Unicode.GetBytes(metrics.ToString());
                            }
                            var result = dataRow["RESULTDATA"];
                            if (result != DBNull.Value)
                            {
                                runModel.ResultData = (byte[])result;
                            }
                            // META_DATA is expected to be a JSON array of TestCaseMetaData. There
                            // is no local guard, so a parse failure here stops this iteration
                            // before the run is marked Pass.
                            var metaData = TypeHelper.ToString(dataRow["META_DATA"]);
                            if (string.IsNullOrEmpty(metaData) == false)
                            {
                                var tgMetaData = JsonConvert.DeserializeObject<ObservableCollection<TestCaseMetaData>>(metaData);
                                runModel.MetaData = tgMetaData;
                            }
                        }
                        DB.Close(cmd);
                    }
                    // Set after the using block, so a run is marked Pass whether or not a row was
                    // found.
                    runModel.Model.DataLoadStatus = EStatus.Pass;

                });
                rcount = 0;
                // Counts runs still in Running or None, working on a ToList snapshot of the
                // collection.
                rcount = runHistory.Collection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Running || r.Model.DataLoadStatus == EStatus.None).Count();
                while (rcount > 0)
                {
                    // Re-checks every five seconds until every run has left Running and None.
                    System.Threading.Thread.Sleep(5000);
                    rcount = runHistory.Collection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Running || r.Model.DataLoadStatus == EStatus.None).Count();
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// Reads the rows from GET_T_TESTCASE_RUN_LOGIN into a new collection and returns it.
        /// Invalid input gives an empty collection, and an exception returns the rows built before
        /// it happened. It differs from the main reader in several ways. It reads RESULTDATA and
        /// DISPOSITION here, skips RUN_TYPE, PDF_FILES and RunUser, and has no third user fallback.
        /// It also does not collapse doubled quotes in PAGE_PATH.
        /// </summary>
        public PerformanceRunModelCollection LoadRunTestCasesLogin(BIModel model, PerformanceHistoryModel runHistory)
        {
            var runMods = new PerformanceRunModelCollection();
            try
            {
                if (model is null || runHistory is null || model.Repository is null || string.IsNullOrEmpty(model.Repository.Display_name))
                {
                    Logger4Net.Write(LogLevel.Error, "Input parameters can not be null or empty - LoadRunTestCases");
                    return runMods;
                }
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_T_TESTCASE_RUN_LOGIN"))
                {
                  
                    cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                    var dataTable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dataTable != null)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            PerformanceRunModel runModel = new PerformanceRunModel();
                            runModel.TestplanRunId = runHistory.Id;
                            runModel.Id = int.Parse(dataRow["TC_RUN_ID"].ToString());
                            runModel.TestCaseId = int.Parse(dataRow["TC_ID"].ToString());
                            // As in the main reader, the row's TP_RUN_ID replaces the id taken
                            // from runHistory.
                            runModel.TestplanRunId = int.Parse(dataRow["TP_RUN_ID"].ToString());
                            runModel.RunStatus = (EStatus)int.Parse(dataRow["RUNSTATUS"].ToString());
                            var result = dataRow["RESULTDATA"];
                            if (result != DBNull.Value)
                            {
                                runModel.ResultData = (byte[])result;
                            }
                            // The date conversions here have no local try, so a bad START_TIME or
                            // END_TIME ends the whole read, returning only the rows added so far.
                            var value = dataRow["START_TIME"];
                            if (value != DBNull.Value)
                            {
                                runModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(value));
                            }
                            value = dataRow["END_TIME"];
                            if (value != DBNull.Value)
                            {
                                runModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(value));
                                if (runModel.StartTime.HasValue && runModel.EndTime.HasValue)
                                {
                                    runModel.RunDuration = (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds;
                                }
                            }
                            var message = dataRow["MESSAGE"];
                            runModel.Message = message == null ? string.Empty : message.ToString();
                            PerformanceModel model1 = new PerformanceModel();
                            string user = dataRow["BI_USER"].ToString();
                            int conn = int.Parse(dataRow["BI_CONN_ID"].ToString());
                            model1.TestCaseId = runModel.TestCaseId;
                            try
                            {
                                // Same user lookup as the main reader, but without the final
                                // fallback to the first user in the collection.
                                var intelModel = TreeModelData.Instance.GetBIConnection(conn);
                                if (intelModel != null)
                                {
                                    var signonCol = TreeModelData.Instance.GetUserCollection(intelModel.Mapping);
                                    model1.BIModel = signonCol.Where(u => u.ActualUserName == user && u.UserName == intelModel.UserName).FirstOrDefault();
                                    if (model1.BIModel == null)
                                    {
                                        model1.BIModel = signonCol.Where(u => u.ActualUserName == user && u.UserName == user).FirstOrDefault();
                                    }
                                }
                                else
                                {
                                    foreach (var item in TreeModelData.Instance.BIConnections.Children)
                                    {
                                        var signonCol = TreeModelData.Instance.GetUserCollection(item.Mapping);
                                        if (signonCol.Where(u => u.ActualUserName == user && u.UserName == item.UserName).Count() > 0)
                                        {
                                            model1.BIModel = signonCol.Where(u => u.ActualUserName == user && u.UserName == item.UserName).FirstOrDefault();
                                            break;
                                        }
                                    }
                                }

                            }
                            catch (Exception exp)
                            {
                                Logger4Net.WriteException(exp);
                            }


                            model1.PagePath = dataRow["PAGE_PATH"].ToString();
                            model1.PageName = dataRow["PAGE_NAME"].ToString();
                            try
                            {
                                model1.Model_type = (BIModelType)int.Parse(dataRow["PAGE_MODEL_TYPE"].ToString());
                            }
                            catch
                            {
                                model1.Model_type = BIModelType.None;
                            }
                            // FORMAT is read without a guard here, so a missing column ends the
                            // read through the outer catch.
                            model1.SelectedFormat = dataRow["FORMAT"].ToString();
                            try
                            {
                                model1.SLA_Time = double.Parse(dataRow["SLA_TIME"].ToString());
                            }
                            catch { }
                            try
                            {
                                model1.SAP_REPORT_CUID = dataRow["SAP_REPORT_CUID"].ToString();
                            }
                            catch { }
                            try
                            {
                                // Disposition is decoded from UTF-16 here, because these runs may
                                // never get it from GET_BYTEA_DATA, and a failure leaves it unset.
                                var data = dataRow["DISPOSITION"];
                                if (data != DBNull.Value)
                                {
                                    runModel.Disposition = System.Text.Encoding.Unicode.GetString((byte[])data);
                                }
                            }
                            catch
                            {
                            }

                            runModel.Model = model1;
                            runMods.Add(runModel);
                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            // Returned even after a logged exception, so callers always get a collection, possibly
            // partial or empty.
            return runMods;
        }
    }
}
