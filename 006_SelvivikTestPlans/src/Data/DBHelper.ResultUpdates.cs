/*
 * Saves the outcome of one stress test-case run by filling the parameters of the
 * UPDATE_STRESS_TC_RUN stored procedure and executing it once. UpdateResultToRunHistory registers
 * the model's repository with DBManager and looks it up again by display name. It then sets header
 * values taken from the test plan, the BI model and the dashboard model. For each eRun value it
 * pulls per-run statistics out of RunCollection by group type and run index and sets parameters
 * numbered from 1. Each value set is also written to the debug log, and any exception is logged
 * and swallowed, so the caller never sees a failure.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using eGroup = Selvivik.CommonControls.Model.PowerBI.eGroup;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Security;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.ArchitectedInterfaces;
using System.Text;
using System.Diagnostics;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Callers pass runId for the plan-level run and tc_runid for the test-case run; they land
        /// in V_TP_RUN_ID and V_TC_RUN_ID respectively.
        /// </summary>
        public static void UpdateResultToRunHistory(PBITestRunResult runResult, BIModel model, TestPlan testPlan, int runId, int tc_runid)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                // The lookup by Display_name expects AddDatabase on the previous line to have
                // registered the repository under that same key.
                Common.Data.Database database = DBManager.Databases[model.Repository.Display_name];
                int testCaseId = runResult.DashboardModel.TestCaseId;
                // Only the count of these values is used; the loop casts each index 0..n-1 back to
                // eRun, so it relies on eRun's values being 0, 1, 2 and so on without gaps.
                var values = Enum.GetValues(typeof(eRun)).OfType<eRun>();
                Logger4Net.Write(LogLevel.Debug, "Started Updating Run Related Data........................");

                using (DbCommand dbcomm = DB.CreateProcedure(database, "UPDATE_STRESS_TC_RUN"))
                {
                    String testPlanName = testPlan.Name == null ? "" : testPlan.Name.Trim();
                    String userName = model.UserName == null ? "" : model.UserName.Trim();
                    string pageName = string.Empty;
                    if (runResult.DashboardModel.Parent != null)
                    {
                        // Pairs of single quotes are collapsed, so a stored name like "Q1''s
                        // Sales" is sent as "Q1's Sales".
                        pageName = runResult.DashboardModel.Parent.Name == null ? "" : runResult.DashboardModel.Parent.Name.Trim().Replace("''", "'");
                    }
                    string modelName = string.Empty;
                    modelName = runResult.DashboardModel.Name == null ? "" : runResult.DashboardModel.Name.Trim();

                    byte[] parameters = null;
                    parameters = runResult.DashboardModel.BenchmarkFiltersData;
                    // Counts distinct run indexes rather than entries, so three statistic rows for
                    // run A and two for run B give 2.
                    int runs = runResult.RunCollection.Select(r => r.RunIndex).Distinct().Count();


                    dbcomm.SetParameter("V_TC_RUN_ID", tc_runid);
                    Logger4Net.Write(LogLevel.Debug, "\nTestCase  Run Id :" + tc_runid);
                    dbcomm.SetParameter("V_TP_ID", testPlan.Id);
                    Logger4Net.Write(LogLevel.Debug, "\nTestPlan Id :" + testPlan.Id);
                    dbcomm.SetParameter("V_TC_ID", testCaseId);
                    Logger4Net.Write(LogLevel.Debug, "\nTestCase Id :" + testCaseId);
                    dbcomm.SetParameter("V_TP_NAME", testPlanName);
                    Logger4Net.Write(LogLevel.Debug, "\nTestPlan Name :" + testPlanName);
                    dbcomm.SetParameter("V_TP_RUN_ID", runId);
                    Logger4Net.Write(LogLevel.Debug, "\nRun Id :" + runId);
                    dbcomm.SetParameter("V_BI_CONN_ID", model.Id);
                    Logger4Net.Write(LogLevel.Debug, "\nConnection Id :" + model.Id);
                    dbcomm.SetParameter("V_BI_USER", userName);
                    Logger4Net.Write(LogLevel.Debug, "\nUser Name :" + userName);
                    dbcomm.SetParameter("V_PAGE_PATH", pageName);
                    Logger4Net.Write(LogLevel.Debug, "\nDashBoard Page Path :" + pageName);
                    dbcomm.SetParameter("V_PAGE", modelName);
                    Logger4Net.Write(LogLevel.Debug, "\nPage Name :" + modelName);
                    dbcomm.SetParameter("V_MODEL_TYPE", (int)runResult.DashboardModel.ModelType);
                    Logger4Net.Write(LogLevel.Debug, "\nDashBoard Page Type :" + runResult.DashboardModel.ModelType);
                    // The filter bytes go to the procedure as they are; they are decoded as UTF-8
                    // only to make the log line readable, and a missing array is sent as DBNull.
                    if (parameters != null)
                    {
                        dbcomm.SetParameter("V_PARAMETERS", parameters);
                        Logger4Net.Write(LogLevel.Debug, "\nParameters :" + Encoding.UTF8.GetString(parameters));
                    }
                    else
                    {
                        dbcomm.SetParameter("V_PARAMETERS", DBNull.Value);
                        Logger4Net.Write(LogLevel.Debug, "\nParameters :" + DBNull.Value.ToString());
                    }
                    dbcomm.SetParameter("V_NOOFRUNS", runs);
                    Logger4Net.Write(LogLevel.Debug, "\nNo Of Runs :" + runs);
                    // Each pass fills the parameters for one run, with the suffix i + 1, so i = 0
                    // sets V_RUNSTATUS1, V_AVG_TIME_RUN1 and the rest.
                    for (int i = 0; i < values.Count(); i++)
                    {
                        eRun r = (eRun)i;

                        // The status does not depend on the run index, so every V_RUNSTATUSn gets
                        // the same value: Success only when every dashboard model succeeded, and
                        // an empty collection also gives Success because 0 equals 0.
                        int rc = runResult.DashboardModelCollection.Count;
                        int successCount = runResult.DashboardModelCollection.Where(a => a.RunStatus == RunStatus.Success).Count();
                        dbcomm.SetParameter("V_RUNSTATUS" + (i + 1).ToString(), rc == successCount ? (int)ArchitectedInterfaces.RunStatus.Success : (int)ArchitectedInterfaces.RunStatus.Failed);
                        Logger4Net.Write(LogLevel.Debug, "\nNo Of Runs :" + (rc == successCount ? PBIEStatus.Success : PBIEStatus.Fail).ToString());

                        double avgRuntime = 0.0;
                        double timeout = 0.0;
                        double mintime = 0.0;
                        double maxTime = 0.0;
                        double totalRuns = 0.0;


                        avgRuntime = (runResult.RunCollection.Where(a => a.GroupType == eGroup.AverageRuntime && a.RunIndex == r).Select(a => a.Value).FirstOrDefault() == null ? 0.0 : Convert.ToDouble(runResult.RunCollection.Where(a => a.GroupType == eGroup.AverageRuntime && a.RunIndex == r).Select(a => a.Value).FirstOrDefault()));
                        timeout = runResult.RunCollection.Where(a => a.GroupType == eGroup.TotalTimeouts && a.RunIndex == r).Select(a => a.Value).FirstOrDefault() == null ? 0.0 : Convert.ToDouble(runResult.RunCollection.Where(a => a.GroupType == eGroup.TotalTimeouts && a.RunIndex == r).Select(a => a.Value).FirstOrDefault());
                        mintime = runResult.RunCollection.Where(a => a.GroupType == eGroup.MinimumRuntime && a.RunIndex == r).Select(a => a.Value).FirstOrDefault() == null ? 0.0 : Convert.ToDouble(runResult.RunCollection.Where(a => a.GroupType == eGroup.MinimumRuntime && a.RunIndex == r).Select(a => a.Value).FirstOrDefault());
                        maxTime = runResult.RunCollection.Where(a => a.GroupType == eGroup.MaximumRuntime && a.RunIndex == r).Select(a => a.Value).FirstOrDefault() == null ? 0.0 : Convert.ToDouble(runResult.RunCollection.Where(a => a.GroupType == eGroup.MaximumRuntime && a.RunIndex == r).Select(a => a.Value).FirstOrDefault());
                        totalRuns = runResult.RunCollection.Where(a => a.GroupType == eGroup.TotalRuns && a.RunIndex == r).Select(a => a.Value).FirstOrDefault() == null ? 0.0 : Convert.ToDouble(runResult.RunCollection.Where(a => a.GroupType == eGroup.TotalRuns && a.RunIndex == r).Select(a => a.Value).FirstOrDefault());


                        // Unlike the runtime statistics, a login-failure value that is not a valid
                        // integer is caught here and becomes 0, so it cannot stop the update.
                        int loginFailures = 0;
                        try
                        {
                            loginFailures = runResult.RunCollection.Where(a => a.GroupType == eGroup.LoginTimeOuts && a.RunIndex == r).Select(a => a.Value).FirstOrDefault() != null ? Convert.ToInt32(runResult.RunCollection.Where(a => a.GroupType == eGroup.LoginTimeOuts && a.RunIndex == r).Select(a => a.Value).FirstOrDefault()) : 0;
                        }
                        catch
                        {
                            loginFailures = 0;
                        }

                        dbcomm.SetParameter("V_LOGIN_FAILURES_RUN" + (i + 1).ToString(), loginFailures);
                        Logger4Net.Write(LogLevel.Debug, "\nLogin Failures -Run" + (i + 1).ToString() + " :" + loginFailures);
                        // The runtime figures are sent as culture-formatted strings, while login
                        // failures go as an int and bytes per second as a double.
                        dbcomm.SetParameter("V_AVG_TIME_RUN" + (i + 1).ToString(), avgRuntime.ToString());
                        Logger4Net.Write(LogLevel.Debug, "\nAverage RunTime -Run" + (i + 1).ToString() + " :" + avgRuntime);
                        dbcomm.SetParameter("V_TOTAL_TIMEOUT" + (i + 1).ToString(), timeout.ToString());
                        Logger4Net.Write(LogLevel.Debug, "\nTotal Time -Run" + (i + 1).ToString() + " :" + timeout);
                        dbcomm.SetParameter("V_MIN_TIME_RUN" + (i + 1).ToString(), mintime.ToString());
                        Logger4Net.Write(LogLevel.Debug, "\nMinimum RunTime -Run" + (i + 1).ToString() + " :" + mintime);
                        dbcomm.SetParameter("V_MAX_TIME_RUN" + (i + 1).ToString(), maxTime.ToString());
                        Logger4Net.Write(LogLevel.Debug, "\nMaximum RunTime -Run" + (i + 1).ToString() + " :" + maxTime);
                        dbcomm.SetParameter("V_TOTAL_RUN" + (i + 1).ToString(), totalRuns.ToString());
                        Logger4Net.Write(LogLevel.Debug, "\nTotal Runs -Run" + (i + 1).ToString() + " :" + totalRuns);

                        String messageParam = "V_MESSAGE" + (i + 1).ToString();
                        String responseCodeParam = "V_WEBRESPONSECODES" + (i + 1).ToString();

                        // A size of 0 is kept when no matching parameter is found or its Size is
                        // unset, and then the text below is not shortened.
                        int messageSizeParam = 0;
                        int responseCodeSizeParam = 0;
                        // The match is case-insensitive and uses Contains rather than equality, so
                        // any parameter whose name includes the target name passes its size on,
                        // and the last such parameter wins.
                        foreach (DbParameter dbParam in dbcomm.Parameters)
                        {
                            if (dbParam.ParameterName.ToUpper().Contains(messageParam.ToUpper()))
                            {
                                messageSizeParam = dbParam.Size;
                            }

                            if (dbParam.ParameterName.ToUpper().Contains(responseCodeParam.ToUpper()))
                            {
                                responseCodeSizeParam = dbParam.Size;
                            }
                        }

                        var messages = runResult.RunCollection.Where(a => a.GroupType == eGroup.Message && a.RunIndex == r).Select(a => a.Value).FirstOrDefault();
                        // When the text is at least as long as the parameter size it is cut to
                        // size minus two characters, so with a size of 4000 a 4000-character
                        // message becomes 3998 characters, before Trim removes outer whitespace.
                        if (messageSizeParam > 0 && !string.IsNullOrEmpty(messages) && messages.Length >= messageSizeParam)
                        {
                            messages = messages.Substring(0, messageSizeParam - 2);
                        }
                        String messagesparam = messages == null ? "" : messages.Trim();
                        dbcomm.SetParameter(messageParam, messagesparam);
                        Logger4Net.Write(LogLevel.Debug, "\nMessages :" + Convert.ToString(messagesparam));

                        // Bytes per second is not measured here; every run gets 0.0.
                        double bytesPerSecond = 0.0;
                        dbcomm.SetParameter("V_BYTE_SEC" + (i + 1).ToString(), bytesPerSecond);
                        Logger4Net.Write(LogLevel.Debug, "\nBytes Per Second -Run" + (i + 1).ToString() + " :" + bytesPerSecond);

                        // Web response codes follow the same rule as messages: the first value for
                        // the run, cut to the declared size minus two when needed, then trimmed,
                        // with null sent as an empty string.
                        var responceCodes = runResult.RunCollection.Where(a => a.GroupType == eGroup.WebResponseCodes && a.RunIndex == r).Select(a => a.Value).FirstOrDefault();
                        if (responseCodeSizeParam > 0 && !string.IsNullOrEmpty(responceCodes) && responceCodes.Length >= responseCodeSizeParam)
                        {
                            responceCodes = responceCodes.Substring(0, responseCodeSizeParam - 2);
                        }
                        String responceCodesParam = responceCodes == null ? "" : responceCodes.Trim();
                        dbcomm.SetParameter(responseCodeParam, responceCodesParam);
                        Logger4Net.Write(LogLevel.Debug, "\nResponseCodes :" + Convert.ToString(responceCodesParam));
                    }
                    // Called after the per-run loop and before the procedure runs, so every
                    // parameter it sets is included in this single execution.
                    SetDeprecatedParameters(dbcomm);
                    // Disposition and description are stored as UTF-16 bytes from
                    // Encoding.Unicode, and a null or empty string is sent as null instead.
                    if(!string.IsNullOrEmpty(runResult.Disposition))
                    {
                        dbcomm.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    }
                    else
                    {
                        dbcomm.SetParameter("V_DISPOSITION", null);
                    }
                    if (!string.IsNullOrEmpty(runResult.DashboardModel.Description))
                    {
                        dbcomm.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(runResult.DashboardModel.Description));
                    }
                    else
                    {
                        dbcomm.SetParameter("V_DESCRIPTION", null);
                    }
                    // The procedure runs once for the whole test case, carrying every run's values
                    // together.
                    dbcomm.ExecuteNonQuery();
                    Logger4Net.Write(LogLevel.Debug, "\nRun Data Updated Successfully.........");
                    // If ExecuteNonQuery throws, this Close is skipped, but the using block still
                    // disposes the command.
                    DB.Close(dbcomm);
                }
            }
            catch (Exception e)
            {
               // The error is logged and not rethrown, so the caller cannot tell that the run
               // history was left unchanged.
               Logger4Net.WriteException(e);
                Logger4Net.Write(LogLevel.Info, e.StackTrace);
            }
        }

       
    }
}
