/*
 * Loads the test-case runs of one subject-area plan run from the repository in two phases.
 * LoadSubjectAreaRunTestCases first reads one summary row per test-case run, derives each run's
 * overall status from its two stored status codes, and stores the list on runHistory.Collection.
 * LoadSubjectAreaRunTestCasesData then walks that same collection in parallel, fetching each run's
 * stored blobs (queries, messages, result XML) with a second procedure call. ConvertXMLToDatatable
 * turns the stored result XML into a table. Both loaders log failures and return without throwing,
 * so the caller has to inspect the collection to see what loaded.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System;
using EStatus = Selvivik.CommonControls.Model.SubjectArea.EStatus;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.RunHistory
{
    /// <summary>
    /// The test case runs of one subject area plan run, read from the repository procedures the subject area plan reads them with.
    /// </summary>
    public partial class HistoryModel
    {
        /// <summary>
        /// Builds a fresh SubjectAreaRunItemCollection and replaces runHistory.Collection with it
        /// only after every row has been read, then loads the blob data for those items. A failure
        /// while reading any row leaves the previous collection in place and skips the blob
        /// loading.
        /// </summary>
        public void LoadSubjectAreaRunTestCases(BIModel model, SubjectAreaHistoryItem runHistory)
        {
            SubjectAreaRunItemCollection runResults = new SubjectAreaRunItemCollection();
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                // The repository is registered first so that the lookup by its display name on the
                // next line can find it.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_SUBJECTAREA_TC_RUNS"))
                {
                    cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                    // Only the first table of the procedure's result is used.
                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];

                    if (dt != null)
                    {
                        var tempView = dt.DefaultView;
                        // ToTable copies the rows in the view's sort order, so the items are added
                        // to the collection in ascending TC_RUN_ID order.
                        tempView.Sort = "TC_RUN_ID ASC";
                        dt = tempView.ToTable();
                        foreach (DataRow r in dt.Rows)
                        {
                            SubjectAreaRunItem testResult = new SubjectAreaRunItem();
                            testResult.tpRunId = runHistory.Id;
                            // int.Parse throws on an empty or non-numeric value, and that abandons
                            // the whole load through the outer catch.
                            testResult.TcRunId = int.Parse(r["TC_RUN_ID"].ToString());
                            testResult.SubjectArea_Name = r["SUBJECT_AREA"].ToString();
                            testResult.RunUser = runHistory.RunUser;
                            testResult.BI_Model = TreeModelData.Instance.GetBIConnection(int.Parse(r["BI_CONN_ID"].ToString()));
                            var rStart = r["START_TIME"];
                            if (rStart != DBNull.Value)
                            {
                                testResult.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(rStart));
                            }
                            var endTime = r["END_TIME"];
                            if (endTime != DBNull.Value)
                            {
                                testResult.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(endTime));
                            }
                            // Enum.Parse accepts either a member name or its numeric text, and it
                            // throws on any other text.
                            testResult.Test_Type = (SubjectAreaType)Enum.Parse(typeof(SubjectAreaType), r["SA_TEST_TYPE"].ToString());
                            // The cast does not check that the number is a defined member. An
                            // undefined code turns into its digits as text, matches none of the
                            // names compared below, and so ends as Fail.
                            testResult.PhysicalQuery_Run_Status = ((EStatus)int.Parse(r["PHYSICAL_QUERY_STATUS"].ToString())).ToString();
                            testResult.QueryResult_Run_Status = ((EStatus)int.Parse(r["RESULT_DATA_STATUS"].ToString())).ToString();
                            // Pass is the starting value. Error on either side wins; for example,
                            // Pass and Error give Error. A physical Warning with a passing result
                            // stays Pass. Any other case where either side is neither PASSED_TC
                            // nor Pass becomes Fail; for example, Pass and Warning give Fail, and
                            // Warning and Warning also give Fail.
                            testResult.Run_Status = EStatus.Pass;
                            if (testResult.PhysicalQuery_Run_Status == EStatus.Error.ToString() ||
                                testResult.QueryResult_Run_Status == EStatus.Error.ToString())
                            {
                                testResult.Run_Status = EStatus.Error;
                            }
                            else if (testResult.PhysicalQuery_Run_Status == EStatus.Warning.ToString() &&
                                (testResult.QueryResult_Run_Status == EStatus.PASSED_TC.ToString() || testResult.QueryResult_Run_Status == EStatus.Pass.ToString()))
                            {
                                testResult.Run_Status = EStatus.Pass;
                            }
                            else if ((testResult.PhysicalQuery_Run_Status != EStatus.PASSED_TC.ToString()
                                && testResult.PhysicalQuery_Run_Status != EStatus.Pass.ToString()) ||
                                (testResult.QueryResult_Run_Status != EStatus.PASSED_TC.ToString() && testResult.QueryResult_Run_Status != EStatus.Pass.ToString()))
                            {
                                testResult.Run_Status = EStatus.Fail;
                            }

                            runResults.Add(testResult);
                        }
                    }
                    DB.Close(cmd);
                }
                // The collection must be set before the next call, because that method iterates
                // runHistory.Collection rather than a parameter.
                runHistory.Collection = runResults;

                LoadSubjectAreaRunTestCasesData(model, runHistory);

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller gets no exception.
                Logger4Net.WriteException(ex);
            }


        }

        /// <summary>
        /// Fills in each item's stored text and result table by calling GET_BYTEA_DATA once per
        /// test-case run. Each item's DataLoadStatus moves from Running to Pass as its data
        /// arrives.
        /// </summary>
        private static void LoadSubjectAreaRunTestCasesData(BIModel model, SubjectAreaHistoryItem runHistory)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                ParallelOptions paralleloptions = new ParallelOptions();
                // Up to 50 procedure calls run at once, and each one creates and closes its own
                // command.
                paralleloptions.MaxDegreeOfParallelism = 50;
                Parallel.ForEach(runHistory.Collection, paralleloptions,
                      (runModel, loopstate) =>
                      {
                          // Culture settings apply per thread, so they are set again on each
                          // worker thread before any data is decoded.
                          Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                          runModel.DataLoadStatus = EStatus.Running;
                          using (DbCommand cmd = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                          {
                              cmd.SetParameter("V_TESTPLAN_TYPE", "subjectarea");
                              cmd.SetParameter("V_TYPE", "runhistory");
                              cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                              cmd.SetParameter("V_TC_ID", runModel.TcRunId);
                              cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                              DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];

                              // Only the first returned row is read. When no row comes back, the
                              // item's fields are left unchanged, but the item is still marked
                              // Pass below.
                              if (dt != null && dt.Rows.Count > 0)
                              {
                                  DataRow r = dt.Rows[0];
                                  var rLogical_Query = r["LOGICAL_QUERY"];
                                  if (rLogical_Query != DBNull.Value)
                                  {
                                      // These blobs are decoded as UTF-8, while DISPOSITION below
                                      // is decoded as UTF-16.
                                      runModel.Logical_Query = Encoding.UTF8.GetString((byte[])rLogical_Query);
                                  }
                                  var rPhysical_Query = r["PHYSICAL_QUERY"];
                                  if (rPhysical_Query != DBNull.Value)
                                  {
                                      runModel.Physical_Query = Encoding.UTF8.GetString((byte[])rPhysical_Query);
                                  }
                                  var rRun_Result = r["RESULT_DATA"];
                                  if (rRun_Result != DBNull.Value)
                                  {
                                      // Result XML that cannot be read becomes an empty table
                                      // instead of an error.
                                      runModel.Run_Result = ConvertXMLToDatatable(Encoding.UTF8.GetString((byte[])rRun_Result));
                                  }
                                  var rMessage = r["MESSAGE"];
                                  if (rMessage != DBNull.Value)
                                  {
                                      runModel.Message = Encoding.UTF8.GetString((byte[])rMessage);
                                  }
                                  var rTestDetails = r["SA_TEST_DETAILS"];
                                  if(rTestDetails != DBNull.Value)
                                  {
                                      runModel.Test_details = Encoding.UTF8.GetString((byte[])rTestDetails);
                                  }
                                  // A missing DISPOSITION column, or a value that is not a byte
                                  // array, is ignored, so the rest of the item is kept.
                                  try
                                  {
                                      var rDisposition = r["DISPOSITION"];
                                      if (rDisposition != DBNull.Value)
                                      {
                                          runModel.Disposition = Encoding.Unicode.GetString((byte[])rDisposition);
                                      }
                                  }
                                  catch
                                  {
                                  }
                              }
                              DB.Close(cmd);
                          }
                          // This point is reached only when the iteration did not throw.
                          runModel.DataLoadStatus = EStatus.Pass;
                      });

                int count = 0;

                // Polls every five seconds until no item is Running or None. ToList takes a
                // snapshot of the collection for each count.
                count = runHistory.Collection.ToList().Where(r => r.DataLoadStatus == EStatus.Running || r.DataLoadStatus == EStatus.None).Count();

                while (count > 0)
                {
                    Thread.Sleep(5000);
                    count = runHistory.Collection.ToList().Where(r => r.DataLoadStatus == EStatus.Running || r.DataLoadStatus == EStatus.None).Count();
                }

            }
            catch (Exception ex)
            {
                // An exception from any iteration surfaces here from Parallel.ForEach after the
                // loop ends, and it is logged; the polling step is skipped.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Parses the XML into a DataSet and returns its first table. Empty or unreadable XML makes
        /// ReadXml throw, and that exception is swallowed, so the method returns an empty DataTable
        /// rather than null.
        /// </summary>
        public static DataTable ConvertXMLToDatatable(string xmlstring)
        {
            DataSet dataSet = new DataSet();
            DataTable dt = new DataTable();
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                StringReader xmlReader = new StringReader(xmlstring);
                dataSet.ReadXml(xmlReader);
            }
            catch (Exception)
            {

            }
            if (dataSet.Tables.Count > 0)
            {
                dt = dataSet.Tables[0];
            }
            return dt;
        }
    }
}
