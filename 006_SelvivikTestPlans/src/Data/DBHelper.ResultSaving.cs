/*
 * Saves one stress-test run result by calling the INSERT_STRESS_TC_RUN stored procedure on the BI
 * model's repository database. It collects plan, test-case, connection, user and page details,
 * then sets one block of numbered parameters for each eRun value, such as V_AVG_TIME_RUN1 and
 * V_AVG_TIME_RUN2, from matching entries in runResult.RunCollection. After the procedure runs, the
 * test-case run id it returns is written back into runResult.RunId. Any exception is logged and
 * swallowed, so callers must check RunId or the logs to tell whether the insert happened.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;
using eGroup = Selvivik.CommonControls.Model.PowerBI.eGroup;
using RunInformation = Selvivik.CommonControls.Model.PowerBI.RunInformation;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        #region InsertRunHistory

        /// <summary>
        /// Prepares the values for the stress test case run insert and saves the run result to the repository.
        /// </summary>
        public static void SaveResultToRunHistory(PBITestRunResult runResult, BIModel model, TestPlan testPlan, int runId)
        {
            try
            {
                // Runs before any number is formatted or parsed, so the Convert and ToString calls
                // below use whatever culture settings it applies.
                ConfigurationHelper.SetCultureSettings();

                // The database must be registered first, because the next line looks it up by the
                // repository's Display_name.
                DBManager.AddDatabase(model.Repository);
                Database DB = DBManager.Databases[model.Repository.Display_name];

                int iTestcaseID = runResult.DashboardModel.TestCaseId;

                // Holds every eRun value. The loop below only uses its count, so there is one
                // numbered parameter block per enum member.
                IEnumerable<eRun> runIndexes = ((eRun[])Enum.GetValues(typeof(eRun))).OfType<eRun>();

                Logger4Net.Write(LogLevel.Verbose, "Started Inserting Run Related Data........................");

                using (DbCommand cmd = DB.CreateProcedure("INSERT_STRESS_TC_RUN"))
                {
                    var testPlanName = testPlan.Name == null ? "" : testPlan.Name.Trim();
                    var userName = model.UserName == null ? "" : model.UserName.Trim();
                    string pageLocation = string.Empty;
                    if (runResult.DashboardModel.Parent != null)
                    {
                        // Collapses doubled single quotes in the parent page name into one; for
                        // example, "Sales''Q1" becomes "Sales'Q1".
                        pageLocation = runResult.DashboardModel.Parent.Name == null ? "" : runResult.DashboardModel.Parent.Name.Trim().Replace("''", "\'");
                    }
                    string pageName = string.Empty;
                    pageName = runResult.DashboardModel.Name == null ? "" : runResult.DashboardModel.Name.Trim();

                    byte[] FiltersClickedValue = null;

                    // Number of distinct run rounds recorded for the test case.
                    int iteration = runResult.RunCollection.Select((RunInformation r) =>
                    {
                        // Counting distinct RunIndex values means entries with RunIndex 0, 0 and 1
                        // give an iteration of 2, regardless of how many entries each round has.
                        return r.RunIndex;
                    }).Distinct().Count();

                    // Basic parameters - test plan, test case, run, connection, user and page.
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    Logger4Net.Write(LogLevel.Verbose, "\nTestPlan Id :" + testPlan.Id);

                    cmd.SetParameter("V_TC_ID", iTestcaseID);
                    Logger4Net.Write(LogLevel.Verbose, "\nTestCase Id :" + iTestcaseID);

                    cmd.SetParameter("V_TP_NAME", testPlanName);
                    Logger4Net.Write(LogLevel.Verbose, "\nTestPlan Name :" + testPlanName);

                    cmd.SetParameter("V_TP_RUN_ID", runId);
                    Logger4Net.Write(LogLevel.Verbose, "\nRun Id :" + runId);

                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    Logger4Net.Write(LogLevel.Verbose, "\nConnection Id :" + model.Id);

                    cmd.SetParameter("V_BI_USER", userName);
                    Logger4Net.Write(LogLevel.Verbose, "\nUser Name :" + userName);

                    cmd.SetParameter("V_PAGE_PATH", pageLocation);
                    Logger4Net.Write(LogLevel.Verbose, "\nDashBoard Page Path :" + pageLocation);

                    cmd.SetParameter("V_PAGE", pageName);
                    Logger4Net.Write(LogLevel.Verbose, "\nPage Name :" + pageName);

                    cmd.SetParameter("V_MODEL_TYPE", (int)runResult.DashboardModel.ModelType);
                    Logger4Net.Write(LogLevel.Verbose, "\nDashBoard Page Type :" + runResult.DashboardModel.ModelType);

                    FiltersClickedValue = runResult.DashboardModel.BenchmarkFiltersData;

                    // The filter bytes are passed as they are, and DBNull is sent when there are
                    // none. The UTF-8 decoding is only for the log text.
                    if (FiltersClickedValue != null)
                    {
                        cmd.SetParameter("V_PARAMETERS", FiltersClickedValue);
                        Logger4Net.Write(LogLevel.Verbose, "\nParameters :" + Encoding.UTF8.GetString(FiltersClickedValue));
                    }
                    else
                    {
                        cmd.SetParameter("V_PARAMETERS", System.DBNull.Value);
                        Logger4Net.Write(LogLevel.Verbose, "\nParameters :" + DBNull.Value);
                    }

                    cmd.SetParameter("V_NOOFRUNS", iteration);
                    Logger4Net.Write(LogLevel.Verbose, "\nNo Of Runs :" + iteration);

                    // The loop position is cast to eRun, so position 0 reads the entries for the
                    // eRun value 0. Parameter names use position + 1, so the first run fills the
                    // parameters ending in 1.
                    for (int iterationIndex = 0; iterationIndex < runIndexes.Count(); iterationIndex++)
                    {
                        eRun runIndex = (eRun)iterationIndex;

                        // Status is computed over the whole DashboardModelCollection, not per run,
                        // so every run gets the same value. It is Pass only when every model is
                        // Success, and an empty collection (0 == 0) also gives Pass.
                        int totalReportCount = runResult.DashboardModelCollection.Count;
                        int completedReportCount = runResult.DashboardModelCollection.Where(a => a.RunStatus == Selvivik.ArchitectedInterfaces.RunStatus.Success).Count();

                        cmd.SetParameter("V_RUNSTATUS" + (iterationIndex + 1).ToString(), totalReportCount == completedReportCount ? (int)PBIEStatus.Pass : (int)PBIEStatus.Fail);
                        Logger4Net.Write(LogLevel.Verbose, "\nNo Of Runs :" + (totalReportCount == completedReportCount ? PBIEStatus.Pass : PBIEStatus.Fail).ToString());

                        double averageTime = 0;
                        double totalTime = 0;
                        double minTime = 0;
                        double maxTime = 0;
                        double totalContentPageCount = 0;

                        // Response Time related parameterssetting
                        averageTime = runResult.RunCollection.Where(a => a.GroupType == eGroup.AverageRuntime && a.RunIndex == runIndex).Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToDouble(runResult.RunCollection.Where(a => a.GroupType == eGroup.AverageRuntime && a.RunIndex == runIndex).Select(a => a.Value).FirstOrDefault());
                        totalTime = Convert.ToDouble(runResult.RunCollection.Where(a => a.GroupType == eGroup.TotalTimeInMs && a.RunIndex == runIndex).Select(a => a.Value).FirstOrDefault());
                        minTime = Convert.ToDouble(runResult.RunCollection.Where(a => a.GroupType == eGroup.MinimumRuntime && a.RunIndex == runIndex).Select(a => a.Value).FirstOrDefault());
                        maxTime = Convert.ToDouble(runResult.RunCollection.Where(a => a.GroupType == eGroup.MaximumRuntime && a.RunIndex == runIndex).Select(a => a.Value).FirstOrDefault());
                        totalContentPageCount = Convert.ToDouble(runResult.RunCollection.Where(a => a.GroupType == eGroup.ContentPageCount && a.RunIndex == runIndex).Select(a => a.Value).FirstOrDefault());

                        int iLoginFailures = 0;
                        // Unlike the time values, a bad login-failure value is turned into 0 here
                        // instead of aborting the save. For example, "3.5" or "abc" makes
                        // Convert.ToInt32 throw, and the catch sets 0.
                        try
                        {
                            iLoginFailures = runResult.RunCollection.Where(a => a.GroupType == eGroup.LoginTimeOuts && a.RunIndex == runIndex).Select(a => a.Value).FirstOrDefault() == null ? 0 : Convert.ToInt32(runResult.RunCollection.Where(a => a.GroupType == eGroup.LoginTimeOuts && a.RunIndex == runIndex).Select(a => a.Value).FirstOrDefault());
                        }
                        catch
                        {
                            iLoginFailures = 0;
                        }

                        cmd.SetParameter("V_LOGIN_FAILURES_RUN" + (iterationIndex + 1).ToString(), iLoginFailures);
                        Logger4Net.Write(LogLevel.Verbose, "\nLogin Failures -Run" + (iterationIndex + 1).ToString() + " :" + iLoginFailures);

                        // The times are sent as strings, so their decimal format follows the
                        // culture applied at the start of the method.
                        cmd.SetParameter("V_AVG_TIME_RUN" + (iterationIndex + 1).ToString(), averageTime.ToString());
                        Logger4Net.Write(LogLevel.Verbose, "\nAverage RunTime -Run" + (iterationIndex + 1).ToString() + " :" + averageTime);

                        cmd.SetParameter("V_TOTAL_TIMEOUT" + (iterationIndex + 1).ToString(), totalTime.ToString());
                        Logger4Net.Write(LogLevel.Verbose, "\nTotal Time -Run" + (iterationIndex + 1).ToString() + " :" + totalTime);

                        cmd.SetParameter("V_MIN_TIME_RUN" + (iterationIndex + 1).ToString(), minTime.ToString());
                        Logger4Net.Write(LogLevel.Verbose, "\nMinimum RunTime -Run" + (iterationIndex + 1).ToString() + " :" + minTime);

                        cmd.SetParameter("V_MAX_TIME_RUN" + (iterationIndex + 1).ToString(), maxTime.ToString());
                        Logger4Net.Write(LogLevel.Verbose, "\nMaximum RunTime -Run" + (iterationIndex + 1).ToString() + " :" + maxTime);

                        cmd.SetParameter("V_TOTAL_RUN" + (iterationIndex + 1).ToString(), totalContentPageCount.ToString());
                        Logger4Net.Write(LogLevel.Verbose, "\nTotal Runs -Run" + (iterationIndex + 1).ToString() + " :" + totalContentPageCount);

                        #region Message Related Parameter

                        string messageRun = "V_MESSAGE" + (iterationIndex + 1).ToString();

                        int size = 0;
                        // Reads the declared size of the message parameter for this run. The size
                        // stays 0 when the command has no such parameter yet, and then no
                        // truncation happens. When several parameter names contain the text, the
                        // last match wins.
                        foreach (DbParameter param in cmd.Parameters)
                        {
                            if (param.ParameterName.ToUpper().Contains(messageRun.ToUpper()))
                            {
                                size = param.Size;
                            }
                        }

                        string messages = runResult.RunCollection.Where(a => a.GroupType == eGroup.Message && a.RunIndex == runIndex).Select(a => a.Value).FirstOrDefault();
                        // Text at or over the parameter size is cut to size - 2 characters. For
                        // example, a size of 4000 and a 4500-character message give 3998
                        // characters, and a message exactly 4000 long is also cut.
                        if (size > 0 && !string.IsNullOrEmpty(messages) && messages.Length >= size)
                        {
                            messages = messages.Substring(0, size - 2);
                        }

                        var messagestr = messages == null ? "" : messages.Trim();
                        cmd.SetParameter(messageRun, messagestr);
                        Logger4Net.Write(LogLevel.Verbose, "\nMessages :" + Convert.ToString(messagestr));

                        #endregion Message Related Parameter

                        #region Bytes Per Second

                        // Bytes per second is always sent as 0.
                        double byteSec = 0;
                        cmd.SetParameter("V_BYTE_SEC" + (iterationIndex + 1).ToString(), byteSec);
                        Logger4Net.Write(LogLevel.Verbose, "\nBytes Per Second -Run" + (iterationIndex + 1).ToString() + " :" + byteSec);

                        #endregion Bytes Per Second

                        #region HTTPRESPONSE CODE

                        string responseCodeRun = "V_WEBRESPONSECODES" + (iterationIndex + 1).ToString();

                        int size1 = 0;
                        // Same size lookup as for messages, applied to this run's web response
                        // code parameter.
                        foreach (DbParameter param in cmd.Parameters)
                        {
                            if (param.ParameterName.ToUpper().Contains(responseCodeRun.ToUpper()))
                            {
                                size1 = param.Size;
                            }
                        }

                        string responsecodes = runResult.RunCollection.Where(a => a.GroupType == eGroup.WebResponseCodes && a.RunIndex == runIndex).Select(a => a.Value).FirstOrDefault();
                        // Response codes follow the same size - 2 truncation rule as messages.
                        if (size1 > 0 && !string.IsNullOrEmpty(responsecodes) && responsecodes.Length >= size1)
                        {
                            responsecodes = responsecodes.Substring(0, size1 - 2);
                        }

                        var responsecodesstr = responsecodes == null ? "" : responsecodes.Trim();
                        cmd.SetParameter(responseCodeRun, responsecodesstr);
                        Logger4Net.Write(LogLevel.Verbose, "\nResponseCodes :" + Convert.ToString(responsecodesstr));

                        #endregion HTTPRESPONSE CODE
                    }

                    SetDeprecatedParameters(cmd);

                    // The current RunId is sent in, and after execution the value the procedure
                    // leaves in the same parameter is read back as the new run id.
                    cmd.SetParameter("V_TC_RUN_ID", runResult.RunId);
                    Logger4Net.Write(LogLevel.Verbose, "\nTestCase RunId : " + runResult.RunId);

                    cmd.SetParameter("V_ID", 0);

                    if (!string.IsNullOrEmpty(runResult.Disposition))
                    {
                        // Disposition and description are sent as UTF-16 bytes from
                        // Encoding.Unicode, not UTF-8 like the filter log. An empty or null string
                        // sends null.
                        cmd.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    }
                    else
                    {
                        cmd.SetParameter("V_DISPOSITION", null);
                    }

                    if (!string.IsNullOrEmpty(runResult.DashboardModel.Description))
                    {
                        cmd.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(runResult.DashboardModel.Description));
                    }
                    else
                    {
                        cmd.SetParameter("V_DESCRIPTION", null);
                    }

                    cmd.ExecuteNonQuery();

                    // Read back the run id returned by the procedure
                    runResult.RunId = int.Parse(cmd.GetParameterValue("V_TC_RUN_ID").ToString());
                    Logger4Net.Write(LogLevel.Verbose, "\nTestCase RunId Returned : " + runResult.RunId);

                    Logger4Net.Write(LogLevel.Verbose, "\nRun Data Inserted Successfully.........");

                    // Closes through the shared DB helper before the using block disposes the
                    // command. An exception earlier in the block skips this call and leaves only
                    // the disposal.
                    Selvivik.Common.Data.DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                // The exception is logged with its stack trace and not rethrown, so the caller
                // gets no signal that the insert failed.
                Logger4Net.WriteException(e);
                Logger4Net.Write(LogLevel.Error, e.StackTrace);
            }
        }

        #endregion InsertRunHistory
    }
}
