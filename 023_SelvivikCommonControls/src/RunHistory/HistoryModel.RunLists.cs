/*
 * Reads the list of runs of one test plan for each of several plan kinds. Each method calls
 * GET_T_TESTPLAN_RUN with the plan id and maps every row of the first table into that kind's
 * history item and collection. All of them fill the same fields from the same columns: run and
 * plan ids, name, run time, type, test case counts, status and run user, with the status cast to
 * the EStatus each kind uses. Some also read the ALM columns with fallbacks, the upgrade and
 * catalog lists also load SETTINGS and sort newest first, and the data compare list passes the run
 * time as a string. Every method but the catalog one logs exceptions and returns what it has
 * collected so far; the catalog one lets them reach the caller.
 */
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Model.Security;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Selvivik.CommonControls.RunHistory
{
    /// <summary>
    /// The run lists of the plan kinds whose screens live in their own modules, read here from the
    /// same repository procedures so the shared run history screens can show them.
    /// </summary>
    public partial class HistoryModel
    {
        /// <summary>
        /// Dashboard runs keep the order the procedure returns them in, unlike the upgrade and
        /// catalog lists, which sort by TP_RUNTIME.
        /// </summary>
        public DashboardRunHistoryCollection LoadDashboardRunHistory(TestPlan testPlan, BIModel model)
        {
            DashboardRunHistoryCollection runHistoryCollection = new DashboardRunHistoryCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                // The procedure takes only the plan id, and each row it returns becomes one run
                // item; every list in this file reads it the same way.
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable runTable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    // A null first table gives an empty collection.
                    if (runTable != null)
                    {
                        foreach (DataRow row in runTable.Rows)
                        {
                            DashboardRunHistory runHistory = new DashboardRunHistory();

                            // An id is parsed from its ToString, so a DBNull id gives an empty
                            // string and a FormatException that ends the list at this row.
                            runHistory.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            runHistory.TP_Id = int.Parse(row["TP_ID"].ToString());
                            runHistory.TP_Name = row["TP_NAME"].ToString();
                            // Convert.ToDateTime throws on DBNull, so a row without TP_RUNTIME
                            // ends the loop through the outer catch, and the runs read before it
                            // are still returned.
                            runHistory.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                            runHistory.RunType = int.Parse(row["TP_TYPE"].ToString());
                            // The counts are copied as given; nothing here checks that Success,
                            // Warning, TimedOut and Error add up to Total.
                            runHistory.Total = int.Parse(row["TOTAL_TC"].ToString());
                            runHistory.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            // The FAILED_TC count is stored in Warning, and every list in this
                            // file uses this same mapping.
                            runHistory.Warning = int.Parse(row["FAILED_TC"].ToString());
                            runHistory.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            runHistory.Error = int.Parse(row["ERROR_TC"].ToString());
                            // The status integer is cast to Selvivik.Entities.EStatus without a
                            // range check.
                            runHistory.Status = (Selvivik.Entities.EStatus)int.Parse(row["STATUS"].ToString());
                            runHistory.RunUser = row["RUN_USER"].ToString();
                            // Each ALM column has its own try so that a result table without it
                            // still yields the run. A missing column throws ArgumentException,
                            // which gives an empty ALM_Status and ALM_Message and an ALM_Run_Id of
                            // "0".
                            try
                            {
                                runHistory.ALM_Status = Convert.ToString(row["ALM_Status"].ToString());
                            }
                            catch
                            {
                                runHistory.ALM_Status = String.Empty;
                            }

                            try
                            {
                                runHistory.ALM_Message = Convert.ToString(row["ALM_Message"].ToString());
                            }
                            catch
                            {
                                runHistory.ALM_Message = String.Empty;
                            }

                            try
                            {
                                // A DBNull ALM_Run_Id never reaches the catch, because its
                                // ToString is empty, so such a run gets "" here rather than "0".
                                runHistory.ALM_Run_Id = Convert.ToString(row["ALM_Run_Id"].ToString());
                            }
                            catch
                            {
                                runHistory.ALM_Run_Id = "0";
                            }

                            runHistoryCollection.Add(runHistory);
                        }
                    }

                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
            // Returned even after an exception, holding the runs read before it.
            return runHistoryCollection;

        }

        /// <summary>
        /// Upgrade runs come back newest first, each with its SETTINGS loaded into Settings and
        /// with the same ALM fallbacks as the dashboard list.
        /// </summary>
        public UpgradeRunHistoryCollection LoadUpgradeRunHistory(TestPlan testPlan, BIModel model)
        {
            UpgradeRunHistoryCollection upgradeTPRuns = new UpgradeRunHistoryCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable datatable = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    // The empty check matters because CopyToDataTable throws
                    // InvalidOperationException on a sequence without rows.
                    if (datatable != null && datatable.Rows.Count > 0)
                    {
                        // Sorted newest first: runs at 09:00, 11:00 and 10:00 come out 11:00,
                        // 10:00, 09:00. Field<DateTime> throws on a DBNull TP_RUNTIME, which ends
                        // the load through the outer catch with nothing added.
                        datatable = datatable.AsEnumerable().OrderByDescending(r => r.Field<DateTime>("TP_RUNTIME")).CopyToDataTable();
                        foreach (DataRow row in datatable.Rows)
                        {
                            UpgradeRunHistoryModel testPlanRun = new UpgradeRunHistoryModel();
                            testPlanRun.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            testPlanRun.TP_Id = int.Parse(row["TP_ID"].ToString());
                            testPlanRun.TP_Name = row["TP_NAME"].ToString();
                            testPlanRun.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                            testPlanRun.RunType = int.Parse(row["TP_TYPE"].ToString());
                            testPlanRun.Total = int.Parse(row["TOTAL_TC"].ToString());
                            testPlanRun.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            testPlanRun.Warning = int.Parse(row["FAILED_TC"].ToString());
                            testPlanRun.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            testPlanRun.Error = int.Parse(row["ERROR_TC"].ToString());
                            // Cast to the upgrade model's own EStatus, not the Selvivik.Entities
                            // one that the dashboard list uses.
                            testPlanRun.Status = (Selvivik.CommonControls.Model.Upgrade.EStatus)int.Parse(row["STATUS"].ToString());
                            testPlanRun.RunUser = row["RUN_USER"].ToString();
                            try
                            {
                                testPlanRun.ALM_Status = Convert.ToString((row["ALM_Status"].ToString()));
                            }
                            catch
                            {
                                testPlanRun.ALM_Status = string.Empty;
                            }
                            try
                            {
                                testPlanRun.ALM_Message = Convert.ToString(row["ALM_Message"].ToString());
                            }
                            catch
                            {
                                testPlanRun.ALM_Message = string.Empty;
                            }
                            try
                            {
                                testPlanRun.ALM_Run_ID = Convert.ToString(row["ALM_Run_Id"].ToString());
                            }
                            catch
                            {
                                testPlanRun.ALM_Run_ID = "0";
                            }
                            try
                            {
                                // Any failure, from a missing SETTINGS column or from LoadSettings
                                // itself, is swallowed and leaves Settings as it was, so the run
                                // is still added.
                                testPlanRun.Settings.LoadSettings(Convert.ToString(row["SETTINGS"].ToString()));
                            }
                            catch { }
                            upgradeTPRuns.Add(testPlanRun);
                        }
                    }
                    DB.Close(command);
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
            // Empty when the table is null or has no rows, or when anything before the loop threw.
            return upgradeTPRuns;
        }

        /// <summary>
        /// Catalog runs are read like the upgrade ones, newest first with Settings loaded, but
        /// without an outer try. A failing lookup, procedure call, parse or sort reaches the
        /// caller, and no collection is returned.
        /// </summary>
        public EnvRunHistoryCollection LoadCatalogRunHistory(TestPlan testPlan, BIModel model)
        {
            var envRunHistoryCollection = new EnvRunHistoryCollection();
            DBManager.AddDatabase(model.Repository);

            ConfigurationHelper.SetCultureSettings();
            var db = DBManager.Databases[model.Repository.Display_name];
            using (var command = DB.CreateProcedure(db, "GET_T_TESTPLAN_RUN"))
            {
                command.SetParameter("V_TP_ID", testPlan.Id);
                var dtRuns = DB.CreateCachedDataSet(command, "Result").Tables[0];

                // As in the upgrade list, the empty check keeps CopyToDataTable from throwing on
                // no rows, and a DBNull TP_RUNTIME makes Field<DateTime> throw.
                if (dtRuns != null && dtRuns.Rows.Count > 0)
                {
                    dtRuns = dtRuns.AsEnumerable().OrderByDescending(r => r.Field<DateTime>("TP_RUNTIME")).CopyToDataTable<DataRow>();
                    foreach (DataRow dr in dtRuns.Rows)
                    {
                        var envRunHistory = new EnvRunHistory();

                        envRunHistory.Id = int.Parse(dr["TP_RUN_ID"].ToString());
                        envRunHistory.TP_Id = int.Parse(dr["TP_ID"].ToString());
                        envRunHistory.TP_Name = dr["TP_NAME"].ToString();
                        envRunHistory.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(dr["TP_RUNTIME"]));
                        envRunHistory.RunType = int.Parse(dr["TP_TYPE"].ToString());
                        envRunHistory.Total = int.Parse(dr["TOTAL_TC"].ToString());
                        envRunHistory.Success = int.Parse(dr["SUCCESS_TC"].ToString());
                        envRunHistory.Warning = int.Parse(dr["FAILED_TC"].ToString());
                        envRunHistory.TimedOut = int.Parse(dr["TIMEOUT_TC"].ToString());
                        envRunHistory.Error = int.Parse(dr["ERROR_TC"].ToString());
                        // Unlike the upgrade list, the status here is cast to
                        // Selvivik.Entities.EStatus.
                        envRunHistory.Status = (Selvivik.Entities.EStatus)int.Parse(dr["STATUS"].ToString());
                        envRunHistory.RunUser = dr["RUN_USER"].ToString();

                        try
                        {
                            // The ALM fallbacks match the other lists: empty strings and "0" when
                            // a column is missing, and "" when a value is DBNull.
                            envRunHistory.ALM_Status = Convert.ToString(dr["ALM_Status"].ToString());
                        }
                        catch
                        {
                            envRunHistory.ALM_Status = string.Empty;
                        }
                        try
                        {
                            envRunHistory.ALM_Message = Convert.ToString(dr["ALM_Message"].ToString());
                        }
                        catch
                        {
                            envRunHistory.ALM_Message = string.Empty;
                        }
                        try
                        {
                            envRunHistory.ALM_Run_ID = Convert.ToString(dr["ALM_Run_Id"].ToString());
                        }
                        catch
                        {
                            envRunHistory.ALM_Run_ID = "0";
                        }
                        try
                        {
                            envRunHistory.Settings.LoadSettings((Convert.ToString(dr["SETTINGS"].ToString())));
                        }
                        catch
                        {
                        }

                        envRunHistoryCollection.Add(envRunHistory);
                    }
                }

                // Reached only when nothing above threw, since this method has no catch.
                DB.Close(command);
            }
            return envRunHistoryCollection;
        }

        /// <summary>
        /// Each item's Id and TP_Id are what LoadPhyQueryRunTestCases later passes as V_TP_RUN_ID
        /// and V_TP_ID to load that run's test cases. Rows keep the procedure's order.
        /// </summary>
        public PhysicalQueryHistoryModelCollection LoadPhyQueryRunHistory(TestPlan testPlan, BIModel model)
        {
            PhysicalQueryHistoryModelCollection collection = new PhysicalQueryHistoryModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                using (var command = DB.CreateProcedure(dbase, "GET_T_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);

                    DataSet dataSet = DB.CreateCachedDataSet(command, "Result");
                    DataTable dtresult = dataSet.Tables[0];

                    if (dtresult != null)
                    {
                        foreach (DataRow row in dtresult.Rows)
                        {
                            PhysicalQueryHistoryModel tmpModel = new PhysicalQueryHistoryModel();
                            tmpModel.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            tmpModel.TP_Id = int.Parse(row["TP_ID"].ToString());
                            tmpModel.TP_Name = row["TP_NAME"].ToString();
                            tmpModel.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                            tmpModel.RunType = int.Parse(row["TP_TYPE"].ToString());
                            tmpModel.Total = int.Parse(row["TOTAL_TC"].ToString());
                            tmpModel.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            tmpModel.Warning = int.Parse(row["FAILED_TC"].ToString());
                            tmpModel.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            tmpModel.Error = int.Parse(row["ERROR_TC"].ToString());
                            // Cast to the physical query model's EStatus, the same enum the test
                            // case runs of LoadPhyQueryRunTestCases use.
                            tmpModel.Status = (Selvivik.CommonControls.Model.PhysicalQuery.EStatus)int.Parse(row["STATUS"].ToString());
                            tmpModel.RunUser = row["RUN_USER"].ToString();

                            // The three ALM fields use the dashboard list's fallbacks, each in its
                            // own one-line try.
                            try { tmpModel.ALM_Status = Convert.ToString(row["ALM_Status"].ToString()); } catch { tmpModel.ALM_Status = string.Empty; }
                            try { tmpModel.ALM_Message = Convert.ToString(row["ALM_Message"].ToString()); } catch { tmpModel.ALM_Message = string.Empty; }
                            try { tmpModel.ALM_Run_Id = Convert.ToString(row["ALM_Run_Id"].ToString()); } catch { tmpModel.ALM_Run_Id = "0"; }

                            collection.Add(tmpModel);
                        }
                    }

                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            // Returned even after an exception, holding the runs read before it.
            return collection;
        }

        /// <summary>
        /// Subject area runs keep the procedure's order, read the ALM columns with the usual
        /// fallbacks and load no SETTINGS.
        /// </summary>
        public SubjectAreaHistoryItemCollection LoadSubjectAreaRunHistory(TestPlan testPlan, BIModel model)
        {
            SubjectAreaHistoryItemCollection runHistories = new SubjectAreaHistoryItemCollection();
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    // A null first table gives an empty collection.
                    if (dt != null)
                    {
                        foreach (DataRow r in dt.Rows)
                        {
                            SubjectAreaHistoryItem run = new SubjectAreaHistoryItem();
                            run.Id = int.Parse(r["TP_RUN_ID"].ToString());
                            run.TP_Id = int.Parse(r["TP_ID"].ToString());
                            run.TP_Name = r["TP_NAME"].ToString();
                            run.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(r["TP_RUNTIME"]));
                            run.RunType = int.Parse(r["TP_TYPE"].ToString());
                            run.Total = int.Parse(r["TOTAL_TC"].ToString());
                            run.Success = int.Parse(r["SUCCESS_TC"].ToString());
                            run.Warning = int.Parse(r["FAILED_TC"].ToString());
                            run.TimedOut = int.Parse(r["TIMEOUT_TC"].ToString());
                            run.Error = int.Parse(r["ERROR_TC"].ToString());
                            // Cast to the subject area model's EStatus without a range check.
                            run.Status = (Selvivik.CommonControls.Model.SubjectArea.EStatus)int.Parse(r["STATUS"].ToString());
                            run.RunUser = r["RUN_USER"].ToString();
                            // A missing ALM column falls back to an empty string or "0", as in the
                            // other lists.
                            try
                            {
                                run.ALM_Status = Convert.ToString(r["ALM_Status"].ToString());
                            }
                            catch
                            {
                                run.ALM_Status = string.Empty;
                            }
                            try
                            {
                                run.ALM_Message = Convert.ToString(r["ALM_Message"].ToString());
                            }
                            catch
                            {
                                run.ALM_Message = string.Empty;
                            }
                            try
                            {
                                run.ALM_Run_Id = Convert.ToString(r["ALM_Run_Id"].ToString());
                            }
                            catch
                            {
                                run.ALM_Run_Id = "0";
                            }
                            runHistories.Add(run);
                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return runHistories;
        }

        /// <summary>
        /// Performance runs read only the columns every list shares, so a table without ALM or
        /// SETTINGS columns still loads fully; rows keep the procedure's order.
        /// </summary>
        public PerformanceHistoryModelCollection LoadPerformanceRunHistory(TestPlan testPlan, BIModel model)
        {
            PerformanceHistoryModelCollection col = new PerformanceHistoryModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataSet ds = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dt = ds.Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow r in dt.Rows)
                        {
                            PerformanceHistoryModel model2 = new PerformanceHistoryModel();
                            model2.Id = int.Parse(r["TP_RUN_ID"].ToString());
                            model2.TP_Id = int.Parse(r["TP_ID"].ToString());
                            model2.TP_Name = r["TP_NAME"].ToString();
                            // As in the dashboard list, a DBNull TP_RUNTIME throws here and ends
                            // the loop, leaving the runs read so far in col.
                            model2.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(r["TP_RUNTIME"]));
                            model2.RunType = int.Parse(r["TP_TYPE"].ToString());
                            model2.Total = int.Parse(r["TOTAL_TC"].ToString());
                            model2.Success = int.Parse(r["SUCCESS_TC"].ToString());
                            model2.Warning = int.Parse(r["FAILED_TC"].ToString());
                            model2.TimedOut = int.Parse(r["TIMEOUT_TC"].ToString());
                            model2.Error = int.Parse(r["ERROR_TC"].ToString());
                            // Cast to Selvivik.Entities.EStatus without a range check.
                            model2.Status = (Selvivik.Entities.EStatus)(int.Parse(r["STATUS"].ToString()));
                            model2.RunUser = r["RUN_USER"].ToString();
                            col.Add(model2);
                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return col;
        }

        /// <summary>
        /// Load run history
        /// </summary>
        /// <param name="testPlan">Test plan</param>
        /// <param name="model">BI moddel</param>
        /// <returns>Security run history</returns>
        public SecurityRunHistoryCollection LoadSecurityRunHistory(TestPlan testPlan, BIModel model)
        {
            // Built like the dashboard list, with the same ALM fallbacks, but the status is cast
            // to the security model's EStatus; rows keep the procedure's order.
            SecurityRunHistoryCollection items = new SecurityRunHistoryCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand dbCommand = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
                {
                    dbCommand.SetParameter("V_TP_ID", testPlan.Id);
                    var dataSet = DB.CreateCachedDataSet(dbCommand, "Result");

                    DataTable dt = dataSet.Tables[0];
                    // A null first table gives an empty collection.
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            var item = new SecurityRunHistory();
                            item.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            item.TP_Id = int.Parse(row["TP_ID"].ToString());
                            item.TP_Name = row["TP_NAME"].ToString();
                            item.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                            item.RunType = int.Parse(row["TP_TYPE"].ToString());
                            item.Total = int.Parse(row["TOTAL_TC"].ToString());
                            item.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            item.Warning = int.Parse(row["FAILED_TC"].ToString());
                            item.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            item.Error = int.Parse(row["ERROR_TC"].ToString());
                            item.Status = (Selvivik.CommonControls.Model.Security.EStatus)int.Parse(row["STATUS"].ToString());
                            item.RunUser = row["RUN_USER"].ToString();
                            try
                            {
                                item.ALM_Status = Convert.ToString(row["ALM_Status"].ToString());
                            }
                            catch
                            {
                                item.ALM_Status = string.Empty;
                            }
                            try
                            {
                                item.ALM_Message = Convert.ToString(row["ALM_Message"].ToString());
                            }
                            catch
                            {
                                item.ALM_Message = string.Empty;
                            }
                            try
                            {
                                item.ALM_Run_Id = Convert.ToString(row["ALM_Run_Id"].ToString());
                            }
                            catch
                            {
                                item.ALM_Run_Id = "0";
                            }
                            items.Add(item);
                        }
                    }
                    DB.Close(dbCommand);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // Returned even after an exception, holding the runs read before it.
            return items;
        }

        /// <summary>
        /// Data compare runs read no ALM or SETTINGS columns and keep the procedure's order.
        /// </summary>
        public DataCompareHistoryModelCollection LoadDataCompareRunHistory(TestPlan testPlan, BIModel model)
        {
            DataCompareHistoryModelCollection res = new DataCompareHistoryModelCollection();

            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database sourceDB = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(sourceDB, "GET_T_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    DataSet tp_ds = DB.CreateCachedDataSet(command, "Result");
                    DataTable dt = tp_ds.Tables[0];

                    if (dt != null)
                    {
                        DataCompareHistoryModel dcm;
                        foreach (DataRow dr in dt.Rows)
                        {
                            dcm = new DataCompareHistoryModel();
                            dcm.Id = int.Parse(dr["TP_RUN_ID"].ToString());
                            dcm.TP_Id = int.Parse(dr["TP_ID"].ToString());
                            dcm.TP_Name = dr["TP_NAME"].ToString();
                            // TP_RUNTIME is passed as text here. Convert.ToString turns DBNull
                            // into an empty string instead of throwing, so the outcome then
                            // depends on the ParseRequestDate overload that takes a string.
                            dcm.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToString(dr["TP_RUNTIME"]));
                            dcm.RunType = int.Parse(dr["TP_TYPE"].ToString());
                            dcm.Total = int.Parse(dr["TOTAL_TC"].ToString());
                            dcm.Success = int.Parse(dr["SUCCESS_TC"].ToString());
                            dcm.Warning = int.Parse(dr["FAILED_TC"].ToString());
                            dcm.TimedOut = int.Parse(dr["TIMEOUT_TC"].ToString());
                            dcm.Error = int.Parse(dr["ERROR_TC"].ToString());
                            // Cast to Selvivik.Entities.EStatus without a range check.
                            dcm.Status = (Selvivik.Entities.EStatus)int.Parse(dr["STATUS"].ToString());
                            dcm.RunUser = dr["RUN_USER"].ToString();
                            res.Add(dcm);
                        }
                    }
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            // Returned even after an exception, holding the runs read before it.
            return res;
        }
    }
}
