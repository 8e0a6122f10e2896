/*
 * Fills a security run history in two passes against the repository database of the given model.
 * The public method reads one row per test case run into run items, each carrying a security
 * model, and resolves the stored connection ids and user names through TreeModelData. It then
 * stores that collection on the run history and calls the private loader, which fetches each
 * item's stored blobs in parallel and marks each item's load status STARTED and then ENDED. Errors
 * are logged rather than thrown, so the caller gets no exception and the history may be only
 * partly filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using Selvivik.Common.Data;
using Selvivik.CommonControls.Model.Security;
using EStatus = Selvivik.CommonControls.Model.Security.EStatus;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using System.Threading.Tasks;

namespace Selvivik.CommonControls.RunHistory
{
    /// <summary>
    /// The test case runs of one security plan run with their stored results, read from that
    /// plan's repository procedures so the shared run history screens can show them.
    /// </summary>
    public partial class HistoryModel
    {
        /// <summary>
        /// Load run testcases
        /// </summary>
        /// <param name="model">BI model</param>
        /// <param name="runHistory">Security run history</param>
        public void LoadSecurityRunTestCases(BIModel model, SecurityRunHistory runHistory)
        {
            // Built locally and assigned to the history only after every row is read, so a failure
            // while reading leaves the history's previous collection in place.
            SecurityModelRunCollection collection = new SecurityModelRunCollection();
            try
            {
                // Applied on the calling thread before any values from the rows are parsed.
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand dbCommand = DB.CreateProcedure(database, "GET_SECURITY_TC_RUNS"))
                {
                    dbCommand.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    dbCommand.SetParameter("V_TP_ID", runHistory.TP_Id);
                    var dataSet = DB.CreateCachedDataSet(dbCommand, "Result");
                    DataTable dt = dataSet.Tables[0];
                    if (dt != null)
                    {
                        // The DataView copy orders the items ascending by TC_RUN_ID, as that
                        // column's type compares it, whatever order the procedure returns.
                        dt = new DataView(dt) { Sort = "TC_RUN_ID ASC" }.ToTable();
                        foreach (DataRow row in dt.Rows)
                        {
                            SecurityModelRun item = new SecurityModelRun();
                            item.tpRunId = runHistory.Id;
                            item.TcRunId = int.Parse(row["TC_RUN_ID"].ToString());
                            item.tpRunId = int.Parse(row["TP_RUN_ID"].ToString());
                            // RUN_STATUS, STATUS, ACCESS and DIFFERENCES are integers cast
                            // straight to EStatus; a null in any of these or in an id column turns
                            // into an empty string that int.Parse rejects, which ends the whole
                            // load through the outer catch.
                            item.RunStatus = (EStatus)int.Parse(row["RUN_STATUS"].ToString());
                            item.Status = (EStatus)int.Parse(row["STATUS"].ToString());
                            // The run user comes from the history passed in, not from the row.
                            item.RunUser = runHistory.RunUser;

                            // Start and end times stay unset when the column is null; otherwise
                            // they pass through TreeModelData's ParseRequestDate.
                            object startTime = row["START_TIME"];
                            if (startTime != DBNull.Value)
                            {
                                item.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(startTime));
                            }

                            object endTime = row["END_TIME"];
                            if (endTime != DBNull.Value)
                            {
                                item.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(endTime));
                            }

                            object message = row["MESSAGE"];
                            // A database null gives an empty message, since DBNull converts to an
                            // empty string.
                            item.Message = message == null ? string.Empty : message.ToString();

                            // model_Item takes the test case side of the row (TC_ID, BI_CONN_ID,
                            // BI_USER_NAME, account and benchmark columns), while item takes the
                            // run side (RUN_BI_CONN_ID, RUN_BI_USER).
                            SecurityModel model_Item = new SecurityModel();
                            model_Item.Tc_Id = int.Parse(row["TC_ID"].ToString());
                            int bi_connId = 0;
                            bi_connId = int.Parse(row["BI_CONN_ID"].ToString());
                            string user_name = row["BI_USER_NAME"].ToString();
                            // For a known connection, the mapping's user list is loaded and the
                            // entry is picked whose ActualUserName equals the row's user and whose
                            // UserName equals the connection's user; with no match BIModel is
                            // null, and with an unknown connection both fields stay unset.
                            BIModel bIModel = TreeModelData.Instance.GetBIConnection(bi_connId);
                            if (bIModel != null)
                            {
                                model_Item.UserCollection = TreeModelData.Instance.GetUserCollection(bIModel.Mapping);
                                model_Item.BIModel = model_Item.UserCollection.Where(u => (u.ActualUserName == user_name && u.UserName == bIModel.UserName)).FirstOrDefault();
                            }

                            model_Item.Account_Name = row["ACCOUNT_NAME"].ToString();
                            model_Item.Account_ID = row["ACCOUNT_ID"].ToString();
                            model_Item.Account_CUID = row["ACCOUNT_CUID"].ToString();
                            string account_Type = row["ACCOUNT_TYPE"].ToString();
                            // ACCOUNT_TYPE is compared with the OBIEEAccountType names after
                            // upper-casing both, so "roles" matches Roles; CatalogGroups is shown
                            // as "Groups", and any other value leaves Account_type unset.
                            if (account_Type.ToUpper() == OBIEEAccountType.Users.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Users", "Users", OBIEEAccountType.Users.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.CatalogGroups.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Groups", "Groups", OBIEEAccountType.CatalogGroups.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.Roles.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Roles", "Roles", OBIEEAccountType.Roles.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.Privileges.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Privileges", "Privileges", OBIEEAccountType.Privileges.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.Projects.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("Projects", "Projects", OBIEEAccountType.Projects.ToString(), string.Empty, string.Empty);
                            }
                            else if (account_Type.ToUpper() == OBIEEAccountType.DataSources.ToString().ToUpper())
                            {
                                model_Item.Account_type = new OBIEEAccounts("DataSources", "DataSources", OBIEEAccountType.DataSources.ToString(), string.Empty, string.Empty);
                            }

                            // Benchmark times follow the same rule as the run times: unset when
                            // null, parsed otherwise.
                            object benchmarkStartTime = row["BENCHMARK_STARTTIME"];
                            if (benchmarkStartTime != DBNull.Value)
                            {
                                model_Item.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(benchmarkStartTime));
                            }
                            object benchmarkEndTime = row["BENCHMARK_ENDTIME"];
                            if (benchmarkEndTime != DBNull.Value)
                            {
                                model_Item.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(benchmarkEndTime));
                            }

                            model_Item.Access = (EStatus)int.Parse(row["ACCESS"].ToString());

                            item.Differences = (EStatus)int.Parse(row["DIFFERENCES"].ToString());
                            // CSV compare results are cleared rather than read from the row.
                            item.CsvCompareResults = null;
                            item.SecurityModel_Item = model_Item;

                            // The run's own connection and user are resolved the same way as the
                            // test case's above, but onto the run item.
                            int s_bi_connId = 0;
                            s_bi_connId = int.Parse(row["RUN_BI_CONN_ID"].ToString());
                            string rs_user_name = row["RUN_BI_USER"].ToString();
                            BIModel rs_bIModel = TreeModelData.Instance.GetBIConnection(s_bi_connId);
                            if (rs_bIModel != null)
                            {
                                item.UserCollection = TreeModelData.Instance.GetUserCollection(rs_bIModel.Mapping);
                                item.BIModel = item.UserCollection.Where(u => (u.ActualUserName == rs_user_name && u.UserName == rs_bIModel.UserName)).FirstOrDefault();
                            }

                            collection.Add(item);
                        }
                    }
                    DB.Close(dbCommand);
                }
                // The collection must be on the history before the second pass, because the loader
                // iterates runHistory.Collection rather than a parameter.
                runHistory.Collection = collection;
                LoadSecurityRunTestCasesData(model, runHistory);
            }
            catch (Exception exception)
            {
                // Only first-pass errors land here, since the data loader catches its own; they
                // are logged and the method returns normally.
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// Load run testcases data
        /// </summary>
        /// <param name="model">BI model</param>
        /// <param name="runHistory">Security run history</param>
        private static void LoadSecurityRunTestCasesData(BIModel model, SecurityRunHistory runHistory)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                ParallelOptions po = new ParallelOptions();
                // Up to 50 items are fetched at once, each with its own command against the one
                // Database object captured by the loop.
                po.MaxDegreeOfParallelism = 50;
                Parallel.ForEach(runHistory.Collection, po, (runModel, loopstate) =>

                    {
                        // Called again inside the body because Parallel.ForEach may run iterations
                        // on threads other than the caller's.
                        ConfigurationHelper.SetCultureSettings();

                        // STARTED is set before the query and ENDED after it; if the body throws,
                        // the item stays STARTED and Parallel.ForEach rethrows once running
                        // iterations finish, so control reaches the outer catch and skips the wait
                        // loop.
                        runModel.SecurityModel_Item.DataLoadStatus = EStatus.STARTED;
                        using (DbCommand dbCommand = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                        {
                            // The blob row is selected by plan type "security", kind "runhistory",
                            // plan id, test case id and plan run id.
                            dbCommand.SetParameter("V_TESTPLAN_TYPE", "security");
                            dbCommand.SetParameter("V_TYPE", "runhistory");
                            dbCommand.SetParameter("V_TP_ID", runHistory.TP_Id);
                            dbCommand.SetParameter("V_TC_ID", runModel.SecurityModel_Item.Tc_Id);
                            dbCommand.SetParameter("V_TP_RUN_ID", runHistory.Id);
                            var dataSet = DB.CreateCachedDataSet(dbCommand, "Result");
                            DataTable dt = dataSet.Tables[0];

                            // Only the first row is used; with no row the item keeps its earlier
                            // data but is still marked ENDED.
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                DataRow row = dt.Rows[0];
                                object resultData = row["RESULT_DATA"];
                                if (resultData != DBNull.Value)
                                {
                                    // Result and benchmark blobs are stored as raw byte arrays; a
                                    // null column leaves the field unchanged.
                                    runModel.TargetData = (byte[])resultData;
                                }
                                object benchmarkData = row["BENCHMARK_DATA"];
                                if (benchmarkData != DBNull.Value)
                                {
                                    runModel.SecurityModel_Item.BenchmarkData = (byte[])benchmarkData;
                                    // The benchmark result text is set from the shared message
                                    // collection only when benchmark data exists.
                                    runModel.SecurityModel_Item.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                }
                                // Description and disposition are decoded as UTF-16
                                // (Encoding.Unicode); if a cast or lookup fails, that field keeps
                                // its previous value and the other field is still read.
                                try
                                {
                                    object desc = row["DESCRIPTION"];
                                    if (desc != DBNull.Value)
                                    {
                                        runModel.SecurityModel_Item.Description = Encoding.Unicode.GetString((byte[])desc);
                                    }
                                }
                                catch
                                {

                                }
                                try
                                {
                                    object disposition = row["DISPOSITION"];
                                    if (disposition != DBNull.Value)
                                    {
                                        runModel.Disposition = Encoding.Unicode.GetString((byte[])disposition);
                                    }
                                }
                                catch
                                {

                                }
                            }
                            DB.Close(dbCommand);
                        }
                        // Reached only when the body finishes without throwing.
                        runModel.SecurityModel_Item.DataLoadStatus = EStatus.ENDED;
                    });


                int count = 0;
                // ToList snapshots the collection, then the items still STARTED or None are
                // counted.
                count = runHistory.Collection.ToList().Where(r => (r.SecurityModel_Item.DataLoadStatus == EStatus.STARTED || r.SecurityModel_Item.DataLoadStatus == EStatus.None)).Count();
                // Polls every five seconds until no item is STARTED or None, blocking the calling
                // thread meanwhile.
                while (count > 0)
                {
                    // Wait for 5 seconds and check if data has been loaded for all rows.
                    System.Threading.Thread.Sleep(5000);
                    count = runHistory.Collection.ToList().Where(r => (r.SecurityModel_Item.DataLoadStatus == EStatus.STARTED || r.SecurityModel_Item.DataLoadStatus == EStatus.None)).Count();
                }
            }
            catch (Exception ex)
            {
                // Errors from iterations arrive wrapped by Parallel.ForEach and are logged; items
                // already loaded keep their data.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
