/*
 * Loads the per-test-case results of one stress plan run from a repository database and attaches
 * them, sorted by test case id, to the run history object. LoadStressRunTestCases runs one stored
 * procedure that returns a row per test case. For each numbered run in a row it turns the suffixed
 * columns into RunInformation entries tagged with a GroupId. For every run it also calls
 * GetStressWebResponseDetails, which runs a second procedure and maps its rows into
 * WebResponseModel objects. Both methods register the repository with DBManager before looking its
 * database up by display name, and the outer method logs errors instead of throwing them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Data.Common;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System;
using EStatus = Selvivik.CommonControls.Model.Stress.EStatus;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.RunHistory
{
    /// <summary>
    /// The test case runs of one stress plan run, read from the repository procedures the stress plan reads them with.
    /// </summary>
    public partial class HistoryModel
    {
        /// <summary>
        /// Builds a new StressRunsCollection for runHistory from the GET_T_STRESS_TC_RUN rows,
        /// using runHistory.Id and runHistory.TP_Id as the procedure keys. Any exception that
        /// escapes the inner guards is logged by the outer catch, and the assignment at the end is
        /// skipped. The caller's runHistory then keeps whatever collection it already had; it does
        /// not get a partial one.
        /// </summary>
        public void LoadStressRunTestCases(BIModel model, StressTestRunHistory runHistory)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                StressRunResultCollection lDashboardRunResultCollection = new StressRunResultCollection();
                // The repository must be added before the lookup below, which finds the database
                // by model.Repository.Display_name, the same repository object passed here.
                DBManager.AddDatabase(model.Repository);

                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = db.CreateProcedure("GET_T_STRESS_TC_RUN"))
                {
                    command.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    command.SetParameter("V_TP_ID", runHistory.TP_Id);

                    // Tables[0] is read with no check on the table count, so a dataset with no
                    // tables throws here and ends the whole load through the outer catch.
                    var result = db.CreateCachedDataSet(command, "Result");
                    var table = result.Tables[0];
                    if (table != null)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            // BI_CONN_ID, TC_ID and NOOFRUNS are parsed without guards, so a
                            // DBNull or non-numeric value in any of them aborts the load for every
                            // row, not just this one.
                            BIModel lConn = TreeModelData.Instance.GetBIConnection(int.Parse(row["BI_CONN_ID"].ToString()));
                            StressModel model1 = new StressModel()
                            {
                                PagePath = row["PAGE_PATH"].ToString(),
                                PageName = row["PAGE"].ToString(),
                                BIModel = lConn,
                                Id = int.Parse(row["TC_ID"].ToString()),
                                Is_New = false
                            };
                            if (!string.IsNullOrEmpty(model1.PagePath))
                            {
                                // Collapses doubled single quotes in the stored path, so
                                // "O''Brien" becomes "O'Brien".
                                model1.PagePath = model1.PagePath.Replace("''", "'");
                            }
                            try
                            {
                                // A DBNull PAGE_MODEL_TYPE turns into an empty string, and
                                // int.Parse throws on it, so the catch sets WebI. A stored 0 also
                                // maps to WebI when TC_ID is non-zero. With TC_ID 0 it is cast to
                                // BIModelType value 0, and any other number is cast as it is.
                                int modeltype = int.Parse(row["PAGE_MODEL_TYPE"].ToString());
                                if (modeltype == 0 && model1.Id != 0)
                                {
                                    model1.Model_type = BIModelType.WebI;
                                }
                                else
                                {
                                    model1.Model_type = (BIModelType)modeltype;
                                }
                            }
                            catch
                            {
                                model1.Model_type = BIModelType.WebI;
                            }
                            // The PARAMETER column holds UTF-16 bytes decoded with
                            // Encoding.Unicode. DBNull turns into an empty string and is skipped,
                            // while a byte array's ToString is never empty, so the decode runs.
                            // Unlike DESCRIPTION, a failed cast here is not caught locally.
                            if (!string.IsNullOrEmpty(row["PARAMETER"].ToString()))
                            {
                                model1.Parameters = Encoding.Unicode.GetString((byte[])row["PARAMETER"]);
                            }
                            try
                            {
                                // Description is optional: DBNull leaves it unset, and any decode
                                // or cast error is swallowed, also leaving it unset.
                                object data = row["DESCRIPTION"];
                                if (data != DBNull.Value)
                                {
                                    model1.Description = Encoding.Unicode.GetString((byte[])data);
                                }
                            }
                            catch
                            {
                            }

                            // Each result pairs the test case id, parsed again from TC_ID, with
                            // the StressModel built above. Its RunCollection is filled after the
                            // run loop.
                            StressRunResult run_result = new StressRunResult() { TcId = int.Parse(row["TC_ID"].ToString()), DashboardModel = model1 };
                            RunInformationCollection runInfoCollection = new RunInformationCollection();

                            // Run columns are numbered from 1 while i starts at 0, so NOOFRUNS 3
                            // reads columns with suffixes 1, 2 and 3. Each pass adds exactly ten
                            // entries, with GroupIds 1 to 5 and 7 to 11. A missing suffixed column
                            // makes the DataRow indexer throw, and the whole load stops, except
                            // for LOGIN_FAILURES_RUN, which has its own guard.
                            for (int i = 0; i < Convert.ToInt32(row["NOOFRUNS"]); i++)
                            {
                                // The zero-based index is cast to eRun, and its ToString becomes
                                // the Key. An index with no named member gives a Key that is just
                                // the number as text.
                                var runIndex = (eRun)i;

                                //avg time in run
                                string avgTimeRun = row["AVG_TIME_RUN" + (i + 1).ToString()].ToString();

                                // Empty or DBNull values are stored as "0", so every numeric group
                                // has an entry for every run and the grid has no gaps.
                                if (!string.IsNullOrEmpty(avgTimeRun))
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 1, GroupType = eGroup.AverageRuntime, GroupName = "Average Runtime in Sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = avgTimeRun });
                                }
                                else
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 1, GroupType = eGroup.AverageRuntime, GroupName = "Average Runtime in Sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }

                                //SLA Failures -  Time out count
                                string totalTimeOut = row["TOTAL_TIMEOUT" + (i + 1).ToString()].ToString();

                                if (!string.IsNullOrEmpty(totalTimeOut))
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 7, GroupType = eGroup.TotalTimeouts, GroupName = "SLA Failures", RunIndex = runIndex, Key = runIndex.ToString(), Value = totalTimeOut });
                                }
                                else
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 7, GroupType = eGroup.TotalTimeouts, GroupName = "SLA Failures", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }

                                //minimum
                                string minTime = row["MIN_TIME_RUN" + (i + 1).ToString()].ToString();

                                if (!string.IsNullOrEmpty(minTime))
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 3, GroupType = eGroup.MinimumRuntime, GroupName = "Minimun Runtime in sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = minTime });
                                }
                                else
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 3, GroupType = eGroup.MinimumRuntime, GroupName = "Minimun Runtime in sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }

                                //maximum
                                string maxtime = row["MAX_TIME_RUN" + (i + 1).ToString()].ToString();

                                if (!string.IsNullOrEmpty(maxtime))
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 4, GroupType = eGroup.MaximumRuntime, GroupName = "Maximun Runtime in sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = maxtime });
                                }
                                else
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 4, GroupType = eGroup.MaximumRuntime, GroupName = "Maximun Runtime in sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }

                                //runtime count
                                string runCount = row["TOTAL_RUN" + (i + 1).ToString()].ToString();

                                if (!string.IsNullOrEmpty(runCount))
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 5, GroupType = eGroup.RunCount, GroupName = "RunCount", RunIndex = runIndex, Key = runIndex.ToString(), Value = runCount });
                                }
                                else
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 5, GroupType = eGroup.RunCount, GroupName = "RunCount", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }

                                string message = row["MESSAGE" + (i + 1).ToString()].ToString();

                                // Unlike the numeric groups, a missing message is stored as an
                                // empty string rather than "0".
                                if (!string.IsNullOrEmpty(message))
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 9, GroupType = eGroup.Message, GroupName = "Message", RunIndex = runIndex, Key = runIndex.ToString(), Value = message });
                                }
                                else
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 9, GroupType = eGroup.Message, GroupName = "Message", RunIndex = runIndex, Key = runIndex.ToString(), Value = string.Empty });
                                }

                                // This column alone is read inside a try, so a missing
                                // LOGIN_FAILURES_RUN column or any read error still records "0"
                                // instead of aborting the load.
                                try
                                {
                                    string lFailures = row["LOGIN_FAILURES_RUN" + (i + 1).ToString()].ToString();

                                    if (!string.IsNullOrEmpty(lFailures))
                                    {
                                        runInfoCollection.Add(new RunInformation() { GroupId = 8, GroupType = eGroup.LoginTimeOuts, GroupName = "Login Failures", RunIndex = runIndex, Key = runIndex.ToString(), Value = lFailures });
                                    }
                                    else
                                    {
                                        runInfoCollection.Add(new RunInformation() { GroupId = 8, GroupType = eGroup.LoginTimeOuts, GroupName = "Login Failures", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                    }
                                }
                                catch
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 8, GroupType = eGroup.LoginTimeOuts, GroupName = "Login Failures", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }
                                //dashboard messages from web response

                                WebResponseModelCollection webResponse = GetStressWebResponseDetails(runHistory.TP_Id, runHistory.Id, model1.Id, i + 1, model);
                                // Web response details are fetched with one database call per test
                                // case per run, using the 1-based run number. They are stored in
                                // Tag rather than Value. An empty collection takes the place of
                                // null or no rows, so consumers can always cast and enumerate Tag.
                                if (webResponse != null && webResponse.Count > 0)
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 11, GroupType = eGroup.WebResponseDetails, GroupName = "Web Response details", RunIndex = runIndex, Key = runIndex.ToString(), Tag = webResponse });
                                }
                                else
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 11, GroupType = eGroup.WebResponseDetails, GroupName = "Web Response details", RunIndex = runIndex, Key = runIndex.ToString(), Tag = new WebResponseModelCollection() });
                                }

                                // Column names here use an underscore before the run number
                                // (BYTE_SEC_1, WEBRESPONSE_CODE_1), unlike the AVG_TIME_RUN1 style
                                // above.
                                string byteSecs = row["BYTE_SEC_" + (i + 1).ToString()].ToString();
                                if (!string.IsNullOrEmpty(byteSecs))
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 2, GroupType = eGroup.BytesPerSec, GroupName = "KB per sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = byteSecs });
                                }
                                else
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 2, GroupType = eGroup.BytesPerSec, GroupName = "KB per sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }
                                string webResponseCodes = row["WEBRESPONSE_CODE_" + (i + 1).ToString()].ToString();
                                // An empty response code list is stored as an empty string, not
                                // "0".
                                if (!string.IsNullOrEmpty(webResponseCodes))
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 10, GroupType = eGroup.WebResponseCodes, GroupName = "Web Response Codes", RunIndex = runIndex, Key = runIndex.ToString(), Value = webResponseCodes });
                                }
                                else
                                {
                                    runInfoCollection.Add(new RunInformation() { GroupId = 10, GroupType = eGroup.WebResponseCodes, GroupName = "Web Response Codes", RunIndex = runIndex, Key = runIndex.ToString(), Value = string.Empty });
                                }
                            }
                            // OrderBy is stable, so entries with the same GroupId and name keep
                            // their run order. With two runs, the result runs GroupId 1 run 0,
                            // GroupId 1 run 1, GroupId 2 run 0, and so on.
                            run_result.RunCollection = new RunInformationCollection(runInfoCollection.OrderBy(r => r.GroupId).ThenBy(r => r.GroupName));
                            try
                            {
                                // Disposition is optional, just like Description: DBNull or a
                                // decode error leaves it unset.
                                object lDisposition = row["DISPOSITION"];
                                if (lDisposition != DBNull.Value)
                                {
                                    run_result.Disposition = Encoding.Unicode.GetString((byte[])lDisposition);
                                }
                            }
                            catch
                            {
                            }
                            lDashboardRunResultCollection.Add(run_result);

                        }
                    }
                    // This is reached only when every row has been processed without an exception.
                    // An exception skips it, and only the using block disposes the command.
                    DB.Close(command);
                }
                // Results are sorted by the StressModel Id, which is the TC_ID, and they replace
                // the run history's previous collection.
                runHistory.StressRunsCollection = new StressRunResultCollection(lDashboardRunResultCollection.OrderBy(r => r.DashboardModel.Id));



            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }


        }

        /// <summary>
        /// Returns the web response rows for one test plan, plan run, test case and 1-based run
        /// number. The result may be empty but is never null. Exceptions from registration, lookup
        /// or the procedure call propagate to the caller. Per-row errors are logged here, and the
        /// row is dropped.
        /// </summary>
        static WebResponseModelCollection GetStressWebResponseDetails(int testPlanId, int testPlanRunId, int testCaseId, int run, BIModel model)
        {
            DBManager.AddDatabase(model.Repository);

            ConfigurationHelper.SetCultureSettings();

            Database db = DBManager.Databases[model.Repository.Display_name];
            DataTable dataTable = new DataTable();

            using (DbCommand command = db.CreateProcedure("GET_T_WEB_RESPONSE_DETAILS"))
            {
                command.SetParameter("V_TESTPLANID", testPlanId);
                command.SetParameter("V_TESTCASEID", testCaseId);
                command.SetParameter("V_TESTPLANRUNID", testPlanRunId);
                command.SetParameter("V_RUNID", run);
                // The table is taken from the cached dataset inside the using block. The rows are
                // mapped afterwards, once the command has been disposed.
                dataTable = db.CreateCachedDataSet(command, "Result").Tables[0];
            }
            WebResponseModelCollection responseCollection = new WebResponseModelCollection();
            foreach (DataRow row in dataTable.Rows)
            {
                WebResponseModel wRespon;
                // Each row has its own guard, so an unguarded conversion that fails, such as a
                // non-numeric ID, logs the exception and drops only that row.
                try
                {
                    wRespon = new WebResponseModel();
                    // DBNull values become 0 for numeric fields and "" for strings, so a sparse
                    // row still produces a model.
                    wRespon.Id = Convert.ToInt32(row["ID"] == DBNull.Value ? 0 : row["ID"]);
                    wRespon.RequestType = Convert.ToString(row["REQUESTTYPE"] == DBNull.Value ? "" : row["REQUESTTYPE"]);
                    wRespon.PageName = Convert.ToString(row["PAGENAME"] == DBNull.Value ? "" : row["PAGENAME"]);
                    wRespon.StatusCode = Convert.ToString(row["STATUSCODE"] == DBNull.Value ? "" : row["STATUSCODE"]);
                    wRespon.ContentLength = Convert.ToInt64(row["CONTENTLENGTH"] == DBNull.Value ? 0 : row["CONTENTLENGTH"]);
                    wRespon.Ignore_time = Convert.ToDouble(row["IGNORETIME"] == DBNull.Value ? 0 : row["IGNORETIME"]);
                    wRespon.TotalTime = Convert.ToDouble(row["TOTALTIME"] == DBNull.Value ? 0 : row["TOTALTIME"]);
                    wRespon.UserCount = Convert.ToInt32(row["USERCOUNT"] == DBNull.Value ? 0 : row["USERCOUNT"]);
                    wRespon.TotalRunTime = Convert.ToDouble(row["RUNTIME"] == DBNull.Value ? 0 : row["RUNTIME"]);
                    wRespon.PageId = Convert.ToInt32(row["PAGEID"] == DBNull.Value ? 0 : row["PAGEID"]);
                    wRespon.User = Convert.ToString(row["USERNAME"] == DBNull.Value ? "" : row["USERNAME"]);
                    try
                    {
                        // A missing run id defaults to 1. A value that cannot be converted also
                        // falls back to 1 instead of dropping the row.
                        wRespon.CurrentRunId = Convert.ToInt32(row["RUNID"] == DBNull.Value ? (object)1 : row["RUNID"]);
                    }
                    catch
                    {
                        wRespon.CurrentRunId = 1;
                    }
                    try
                    {
                        // Same mapping as for test cases, but here the 0 case depends on PageId
                        // rather than the test case Id: 0 with a non-zero PageId, or an unparsable
                        // value, gives WebI.
                        int modeltype = int.Parse(row["PAGE_MODEL_TYPE"].ToString());
                        if (modeltype == 0 && wRespon.PageId != 0)
                        {
                            wRespon.Model_type = BIModelType.WebI;
                        }
                        else
                        {
                            wRespon.Model_type = (BIModelType)modeltype;
                        }
                    }
                    catch
                    {
                        wRespon.Model_type = BIModelType.WebI;
                    }
                    try
                    {
                        // Both 0 and an unparsable value (DBNull included) map to BISoftware.None.
                        // Any other number is cast directly.
                        int soft_type = int.Parse(row["BI_SOFT_TYPE"].ToString());
                        if (soft_type == 0)
                        {
                            wRespon.Bi_soft_type = BISoftware.None;
                        }
                        else
                        {
                            wRespon.Bi_soft_type = (BISoftware)soft_type;
                        }
                    }
                    catch
                    {
                        wRespon.Bi_soft_type = BISoftware.None;
                    }
                    // When STARTTIME is DBNull, Convert.ToDateTime throws and the empty catch
                    // absorbs it, so StartTime keeps its default. The same holds for ENDTIME and
                    // RUNSTARTTIME below. Parsed values go through ParseRequestDate before they
                    // are stored.
                    if (row["STARTTIME"] != null)
                    {
                        try
                        {
                            wRespon.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["STARTTIME"]));
                        }
                        catch
                        {
                        }
                    }
                    if (row["ENDTIME"] != null)
                    {
                        try
                        {
                            wRespon.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["ENDTIME"]));
                        }
                        catch
                        {
                        }
                    }
                    if (row["RUNSTARTTIME"] != null)
                    {
                        try
                        {
                            wRespon.RunStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["RUNSTARTTIME"]));
                        }
                        catch
                        {
                        }
                    }
                    try
                    {
                        // PARAMETERS is decoded from UTF-16 bytes just like the test case
                        // PARAMETER column. Any failure leaves Parameters unset, and the row is
                        // still kept.
                        if (!string.IsNullOrEmpty(row["PARAMETERS"].ToString()))
                        {
                            wRespon.Parameters = Encoding.Unicode.GetString((byte[])row["PARAMETERS"]);
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        // An empty or DBNull FORMAT leaves Format unset. Only an exception while
                        // reading the column, such as a missing FORMAT column, sets it to "Html".
                        if (!string.IsNullOrEmpty(row["FORMAT"].ToString()))
                        {
                            wRespon.Format = row["FORMAT"].ToString();
                        }
                    }
                    catch
                    {
                        wRespon.Format = "Html";
                    }
                    responseCollection.Add(wRespon);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            return responseCollection;
        }
    }
}
