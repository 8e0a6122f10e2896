/*
 * Reads a test plan's run history from a BI model's repository database into chart models, and
 * writes one sample of run user activity back to that repository. Both methods set culture
 * settings and register the model's repository with DBManager, then look it up by its display
 * name. Each then runs a stored procedure and closes the command. Exceptions are logged and not
 * rethrown, so callers get an empty or partial collection, or no inserted row, instead of an
 * error.
 */
using System;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using System.Data;
using Selvivik.Common.Logging;
using System.Linq;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.PowerBI;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Returns one ChartModel per row the procedure yields for the plan's id; the collection is
        /// created up front, so an error returns it empty or partly filled, not null.
        /// </summary>
        public static ChartModelCollection LoadRunHistoryChartData(TestPlan testPlan, BIModel model)
        {
            ChartModelCollection result = new ChartModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Registration has to come first, because the lookup on the next line indexes
                // Databases by the repository's Display_name.
                DBManager.AddDatabase(model.Repository);
                Database repositoryDB = DBManager.Databases[model.Repository.Display_name];

                using (var cmd = DB.CreateProcedure(repositoryDB, "GET_REPORTS_CHARTS_DATA"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    // Only the first table is read; if the data set has no tables, indexing throws
                    // and the outer catch logs it, returning an empty collection.
                    var dataRow = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dataRow != null)
                    {
                        foreach (DataRow row in dataRow.Rows)
                        {
                            // A row whose required column fails to convert, such as a non-numeric
                            // TP_RUN_ID, is skipped silently and the remaining rows still load.
                            try
                            {
                                ChartModel model1 = new ChartModel();
                                model1.Id = Convert.ToInt32(row["TP_RUN_ID"].ToString());
                                // The integer is cast straight to PBIEStatus, and a cast does not
                                // check the value, so a number outside the enum is kept as it is.
                                model1.RunStatus = (PBIEStatus)Convert.ToInt32(row["RUN_STATUS"].ToString());
                                model1.ReportXML_RunStatus = (PBIEStatus)Convert.ToInt32(row["REPORTXML_RUNSTATUS"].ToString());
                                model1.LogQuery_RunStatus = (PBIEStatus)Convert.ToInt32(row["LOGQUERY_RUNSTATUS"].ToString());
                                model1.Time = Selvivik.Data.TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                                model1.Count = Convert.ToInt32(row["STATUS_COUNT"].ToString());

                                // Each optional column has its own fallback: a missing FORMAT
                                // gives "PDF", and IGNORE_DATA_DIFF gives false when the text is
                                // not "True" or "False", so "1" also yields false.
                                try { model1.SelectedFormat = Convert.ToString(row["FORMAT"].ToString()); }
                                catch { model1.SelectedFormat = "PDF"; }

                                try { model1.IgnoreDataDifferences = Convert.ToBoolean(row["IGNORE_DATA_DIFF"].ToString()); }
                                catch { model1.IgnoreDataDifferences = false; }

                                // Enum.Parse accepts a member name or numeric text; anything else
                                // falls back to PowerBI.
                                try { model1.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), row["MODEL_TYPE"].ToString()); }
                                catch { model1.ModelType = BIModelType.PowerBI; }

                                try
                                {
                                    // BIModel needs a user whose ActualUserName equals BI_USER and
                                    // whose UserName equals the connection's UserName, otherwise
                                    // it is null; an unknown connection leaves both properties
                                    // unset.
                                    var id = int.Parse(row["BI_CONN_ID"].ToString());
                                    var user = row["BI_USER"].ToString();
                                    var connection = Selvivik.Data.TreeModelData.Instance.GetBIConnection(id);
                                    if (connection != null)
                                    {
                                        model1.UserCollection = Selvivik.Data.TreeModelData.Instance.GetUserCollection(connection.Mapping);
                                        model1.BIModel = model1.UserCollection.Where(u => u.ActualUserName == user && u.UserName == connection.UserName).FirstOrDefault();
                                    }
                                }
                                catch { }

                                // DisplayName comes from the description of final_runStatus; if
                                // that lookup throws, it stays unset.
                                try { model1.DisplayName = EnumHelper.GetEnumDescription(model1.final_runStatus); }
                                catch { }

                                result.Add(model1);

                            }
                            catch
                            {
                            }

                        }
                    }
                    // Reached only when reading succeeds; after an exception, disposal is left to
                    // the using block.
                    DB.Close(cmd);
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }

            return result;
        }

        public static void SaveTPRunUsers(LineChartModel chartModel, PBIRunDetails stressRunDetails, BIModel bIModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database repositoryDB = DBManager.Databases[bIModel.Repository.Display_name];
                using (var cmd = DB.CreateProcedure(repositoryDB, "INSERT_T_TESTPLAN_RUN_USERS"))
                {
                    cmd.SetParameter("V_TESTPLAN_ID", stressRunDetails.TestPlanId);
                    cmd.SetParameter("V_TESTPLAN_RUNID", stressRunDetails.TestPlanRunId);
                    cmd.SetParameter("V_START_TIME", stressRunDetails.StartTime);
                    // End time is start plus TimeStamp seconds: a start of 10:00:00 and TimeStamp
                    // 30 give 10:00:30, with TIME_DIFF 30.
                    cmd.SetParameter("V_END_TIME", stressRunDetails.StartTime.AddSeconds(chartModel.TimeStamp));
                    cmd.SetParameter("V_TIME_DIFF", chartModel.TimeStamp);
                    cmd.SetParameter("V_USER_COUNT", chartModel.ActiveThreads);
                    cmd.SetParameter("V_AVGRESP_TIME", stressRunDetails.AvgRunTime);
                    cmd.SetParameter("V_RUN_ID", stressRunDetails.RunId);
                    cmd.SetParameter("V_RESPONSE_COUNT", (double)chartModel.Response_Count);
                    // V_ID is always sent as 0.
                    cmd.SetParameter("V_ID", 0);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception exception)
            {
                // Because the error is only logged, the caller cannot tell whether the row was
                // written.
                Logger4Net.WriteException(exception);
            }
        }
    }
}
