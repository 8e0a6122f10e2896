/*
 * Loads the stored results of one data-compare run into the models of a run collection, working on
 * many test cases in parallel. For each run model it calls the GET_BYTEA_DATA procedure, keyed by
 * test plan, test case and run ids. It decodes the returned byte columns into text, or keeps them
 * as raw bytes, and moves the model's load status from Running to Completed. After the parallel
 * loop it polls the collection every five seconds until no model is Running or NotStarted, and it
 * logs and swallows any exception.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;

namespace Selvivik.TestPlans.BIDataCompare.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Fills each entry of runHistoryCollection in place: model supplies only the repository,
        /// and runHistory supplies the test plan id and run id shared by every procedure call.
        /// </summary>
        static void LoadRunTestCasesData(BIModel model, DataCompareHistoryModel runHistory, DataCompareRunModelCollection runHistoryCollection)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                // The lookup uses the repository's Display_name, so it depends on AddDatabase
                // registering the database under that key.
                Database database = DBManager.Databases[model.Repository.Display_name];
                // Allows at most 50 iterations at once, so up to 50 procedure calls can be open
                // against the database together.
                ParallelOptions parallelOptions = new ParallelOptions()
                {
                    MaxDegreeOfParallelism = 50
                };
                int count = 0;
                Parallel.ForEach(runHistoryCollection, parallelOptions, (DataCompareRunModel runModel, ParallelLoopState loopstate) =>
                {
                    // Called inside the body so the culture is set on whichever pool thread runs
                    // this iteration, before any text is decoded.
                    ConfigurationHelper.SetCultureSettings();
                    count += 1;
                    // Marked Running before the query starts; the wait loop after Parallel.ForEach
                    // treats this state as unfinished.
                    runModel.Model.DataLoadStatus = EStatus.Running;
                    using (DbCommand cmd = Selvivik.Common.Data.DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                    {
                        cmd.SetParameter("V_TESTPLAN_TYPE", "datacompare");
                        cmd.SetParameter("V_TYPE", "runhistory");
                        cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                        cmd.SetParameter("V_TC_ID", runModel.Model.TestCaseId);
                        cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                        // Only the first table and its first row are read; an empty result leaves
                        // the model's fields untouched but still marks it Completed.
                        DataSet dataSet = Selvivik.Common.Data.DB.CreateCachedDataSet(cmd, "Result");
                        DataTable resultTable = dataSet.Tables[0];
                        if (resultTable != null && resultTable.Rows.Count > 0)
                        {
                            DataRow resultRow = resultTable.Rows[0];
                            object value = resultRow["MESSAGE"];
                            if (value != DBNull.Value)
                            {
                                // A DBNull column is skipped rather than cleared, so the property
                                // keeps whatever value it had before.
                                runModel.Message = System.Text.Encoding.UTF8.GetString((byte[])value);
                            }
                            value = resultRow["SOURCE_DATA"];
                            if (value != DBNull.Value)
                            {
                                // The source and target data are stored as raw byte arrays without
                                // decoding.
                                runModel.Model.Source_Data = (byte[])value;
                            }
                            value = resultRow["TARGET_DATA"];
                            if (value != DBNull.Value)
                            {
                                runModel.Model.Target_Data = (byte[])value;
                            }

                            // These columns are tested through ToString: DBNull gives an empty
                            // string and is skipped, while a byte array gives its type name
                            // "System.Byte[]", which is non-empty, so any non-null value is
                            // decoded as UTF-8.
                            if (!string.IsNullOrEmpty(resultRow["SOURCE_PARAMETERS"].ToString()))
                            {
                                runModel.Model.Source_Parameters = System.Text.Encoding.UTF8.GetString((byte[])resultRow["SOURCE_PARAMETERS"]);
                            }
                            if (!string.IsNullOrEmpty(resultRow["TARGET_PARAMETERS"].ToString()))
                            {
                                runModel.Model.Target_Parameters = System.Text.Encoding.UTF8.GetString((byte[])resultRow["TARGET_PARAMETERS"]);
                            }
                            if (!string.IsNullOrEmpty(resultRow["TARGET_QUERY"].ToString()))
                            {
                                runModel.Model.Target_Query = System.Text.Encoding.UTF8.GetString((byte[])resultRow["TARGET_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(resultRow["ONLY_IN_SRC_QUERY"].ToString()))
                            {
                                runModel.Model.Only_In_Src_Query = System.Text.Encoding.UTF8.GetString((byte[])resultRow["ONLY_IN_SRC_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(resultRow["ONLY_IN_TARGET_QUERY"].ToString()))
                            {
                                runModel.Model.Only_In_Target_Query = System.Text.Encoding.UTF8.GetString((byte[])resultRow["ONLY_IN_TARGET_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(resultRow["DATA_DIFF_QUERY"].ToString()))
                            {
                                runModel.Model.Data_Diff_Query = System.Text.Encoding.UTF8.GetString((byte[])resultRow["DATA_DIFF_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(resultRow["MATCHED_DATA_QUERY"].ToString()))
                            {
                                runModel.Model.Matched_Data_Query = System.Text.Encoding.UTF8.GetString((byte[])resultRow["MATCHED_DATA_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(resultRow["DUPLICATE_SOURCE_QUERY"].ToString()))
                            {
                                runModel.Model.DuplicateQuerySource = System.Text.Encoding.UTF8.GetString((byte[])resultRow["DUPLICATE_SOURCE_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(resultRow["DUPLICATE_TARGET_QUERY"].ToString()))
                            {
                                runModel.Model.DuplicateQueryTarget = System.Text.Encoding.UTF8.GetString((byte[])resultRow["DUPLICATE_TARGET_QUERY"]);
                            }
                            // DESCRIPTION and DISPOSITION are decoded as UTF-16
                            // (Encoding.Unicode), unlike the UTF-8 columns. Each sits in its own
                            // try, so a column missing from the table or a value that is not a
                            // byte array is ignored and leaves the property unchanged.
                            try
                            {
                                value = resultRow["DESCRIPTION"];
                                if (value != DBNull.Value)
                                {
                                    runModel.Model.Description = System.Text.Encoding.Unicode.GetString((byte[])value);
                                }
                            }
                            catch { }
                            try
                            {
                                value = resultRow["DISPOSITION"];
                                if (value != DBNull.Value)
                                {
                                    runModel.Disposition = System.Text.Encoding.Unicode.GetString((byte[])value);
                                }
                            }
                            catch { }
                            // Both coordinate columns share one try, so if reading
                            // SOURCE_CORDINATES throws, TARGET_CORDINATES is not read either.
                            try
                            {
                                value = resultRow["SOURCE_CORDINATES"];
                                if (value != DBNull.Value)
                                {
                                    runModel.Model.Source_Coordinates = System.Text.Encoding.UTF8.GetString((byte[])resultRow["SOURCE_CORDINATES"]);
                                }
                                value = resultRow["TARGET_CORDINATES"];
                                if (value != DBNull.Value)
                                {
                                    runModel.Model.Target_Coordinates = System.Text.Encoding.UTF8.GetString((byte[])resultRow["TARGET_CORDINATES"]);
                                }
                            }
                            catch { }

                        }
                        Selvivik.Common.Data.DB.Close(cmd);
                    }
                    // Reached only if the body did not throw; an exception leaves this model in
                    // Running.
                    runModel.Model.DataLoadStatus = EStatus.Completed;
                });
                int counter = 0;

                // Counts over a ToList snapshot, checking only the load status of each model.
                counter = runHistoryCollection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Running || r.Model.DataLoadStatus == EStatus.NotStarted).Count();
                // Waits in 5000 ms steps and exits only once no model is Running or NotStarted, so
                // any model still in one of those states keeps this method blocked.
                while (counter > 0)
                {
                    System.Threading.Thread.Sleep(5000);
                    counter = runHistoryCollection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Running || r.Model.DataLoadStatus == EStatus.NotStarted).Count();
                }
            }
            catch (Exception ex)
            {
                // Parallel.ForEach wraps body exceptions in an AggregateException, which lands
                // here. The caller gets no error signal, and any models that had not finished keep
                // their Running status.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
