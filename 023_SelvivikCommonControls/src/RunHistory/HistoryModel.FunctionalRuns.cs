/*
 * Loads stored test-plan run history from a repository database through stored procedures and
 * fills in-memory models for display. For data-compare plans, a static method fetches each test
 * case's stored bytes in parallel and decodes them into text and data fields. For functional
 * plans, LoadFunctionalRunHistory lists the runs of a plan, and LoadFunctionalRunTestCases loads
 * one run's test cases. It deserializes each case's JSON through a binder that limits which types
 * may be created, then calls Load_TC_Run_JobData for each selected task to attach job data and,
 * for workbook tasks, rule results. Each method registers the repository with DBManager, looks it
 * up by display name, and logs exceptions instead of throwing.
 */
using System.Linq;
using System.Text;
using Selvivik.Common.Data;
using Selvivik.Data;
using Selvivik.Entities;
using System.Data;
using System.Data.Common;
using Selvivik.CommonControls.Model.Functional;
using System.Collections.ObjectModel;
using Selvivik.CommonControls.Model;
using System.Threading.Tasks;
using System.Threading;
using Selvivik.Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using Selvivik.Common.Configuration;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.Report;
using EStatus = Selvivik.Entities.EStatus;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.CommonControls.RunHistory
{
    public partial class HistoryModel
    {
        static object sysobj = new object();


        #region DataCompare Test Plan Run
        /// <summary>
        /// Synchronous version of LoadDCTPRunTestCasesData
        /// </summary>
        private static void LoadDCTPRunTestCasesData(BIModel model, DataCompareHistoryModel runHistory, DataCompareRunModelCollection runHistoryCollection)
        {
            // Exceptions, including those rethrown by Parallel.ForEach as an AggregateException,
            // are logged and swallowed, so the caller keeps whatever models were already filled.
            try
            {
                // The lookup on the next line is keyed by the repository's display name, so the
                // repository is added first.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                var options = new

                ParallelOptions();
                // Up to 50 loop bodies run at once, each creating its own command against the
                // shared Database instance.
                options.MaxDegreeOfParallelism = 50;
                int ir = 0;
                Parallel.ForEach(runHistoryCollection, options, (runModel, loopstate) =>
                {
                    // Culture settings are applied inside the body because it runs on worker
                    // threads, not only on the calling thread.
                    ConfigurationHelper.SetCultureSettings();
                    ir++;
                    // The status moves to Running here and to Pass after the procedure call; the
                    // wait loop after the ForEach counts models still in Running or None.
                    runModel.Model.DataLoadStatus = EStatus.Running;

                    // The procedure is keyed by plan type, history type, plan id, test case id and
                    // plan run id, so it targets the stored data of one test case in one run.
                    using (DbCommand cmd = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                    {
                        cmd.SetParameter("V_TESTPLAN_TYPE", "datacompare");
                        cmd.SetParameter("V_TYPE", "runhistory");
                        cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                        cmd.SetParameter("V_TC_ID", runModel.Model.TestCaseId);
                        cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                        // Only the first table of the cached data set is used.
                        DataTable result = DB.CreateCachedDataSet(cmd, "Result").Tables[0];

                        // Only the first row is read and any further rows are ignored; with no
                        // rows every field keeps its earlier value, yet the status still becomes
                        // Pass below.
                        if (result != null && result.Rows.Count > 0)
                        {
                            DataRow row = result.Rows[0];
                            object objValue = row["MESSAGE"];
                            if (objValue != DBNull.Value)
                            {
                                // MESSAGE is stored as UTF-8 bytes and decoded to text; a DBNull
                                // leaves the message unchanged.
                                runModel.Message = Encoding.UTF8.GetString((byte[])objValue);
                            }

                            objValue = row["SOURCE_DATA"];
                            if (objValue != DBNull.Value)
                            {
                                // Source and target data are kept as raw bytes, without decoding.
                                runModel.Model.Source_Data = (byte[])objValue;
                            }

                            objValue = row["TARGET_DATA"];
                            if (objValue != DBNull.Value)
                            {
                                runModel.Model.Target_Data = (byte[])objValue;
                            }

                            // These columns are tested through ToString: DBNull gives an empty
                            // string and is skipped, while a byte array gives its type name
                            // "System.Byte[]", which is non-empty, so the cast and UTF-8 decode
                            // run.
                            if (!string.IsNullOrEmpty(row["SOURCE_PARAMETERS"].ToString()))
                            {
                                runModel.Model.Source_Parameters = Encoding.UTF8.GetString((byte[])row["SOURCE_PARAMETERS"]);
                            }

                            if (!string.IsNullOrEmpty(row["TARGET_PARAMETERS"].ToString()))
                            {
                                runModel.Model.Target_Parameters = Encoding.UTF8.GetString((byte[])row["TARGET_PARAMETERS"]);
                            }

                            if (!string.IsNullOrEmpty(row["TARGET_QUERY"].ToString()))
                            {
                                runModel.Model.Target_Query = Encoding.UTF8.GetString((byte[])row["TARGET_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(row["ONLY_IN_SRC_QUERY"].ToString()))
                            {
                                runModel.Model.Only_In_Src_Query = Encoding.UTF8.GetString((byte[])row["ONLY_IN_SRC_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(row["ONLY_IN_TARGET_QUERY"].ToString()))
                            {
                                runModel.Model.Only_In_Target_Query = Encoding.UTF8.GetString((byte[])row["ONLY_IN_TARGET_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(row["DATA_DIFF_QUERY"].ToString()))
                            {
                                runModel.Model.Data_Diff_Query = Encoding.UTF8.GetString((byte[])row["DATA_DIFF_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(row["MATCHED_DATA_QUERY"].ToString()))
                            {
                                runModel.Model.Matched_Data_Query = Encoding.UTF8.GetString((byte[])row["MATCHED_DATA_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(row["DUPLICATE_SOURCE_QUERY"].ToString()))
                            {
                                runModel.Model.DuplicateQuerySource = Encoding.UTF8.GetString((byte[])row["DUPLICATE_SOURCE_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(row["DUPLICATE_TARGET_QUERY"].ToString()))
                            {
                                runModel.Model.DuplicateQueryTarget = Encoding.UTF8.GetString((byte[])row["DUPLICATE_TARGET_QUERY"]);
                            }

                            // Description and Disposition are decoded as UTF-16
                            // (Encoding.Unicode), unlike the UTF-8 fields above. Each sits in its
                            // own empty catch, so a missing column or a non-byte value leaves the
                            // field unchanged and the row still completes.
                            try
                            {
                                objValue = row["DESCRIPTION"];
                                if (objValue != DBNull.Value)
                                {
                                    runModel.Model.Description = Encoding.Unicode.GetString((byte[])objValue);
                                }
                            }
                            catch { }

                            try
                            {
                                objValue = row["DISPOSITION"];
                                if (objValue != DBNull.Value)
                                {
                                    runModel.Disposition = Encoding.Unicode.GetString((byte[])objValue);
                                }
                            }
                            catch { }
                        }
                        // The command is closed through DB.Close before the using block disposes
                        // it.
                        DB.Close(cmd);
                    }
                    // Pass is set whether or not the procedure returned a row.
                    runModel.Model.DataLoadStatus = EStatus.Pass;
                });
                // After the ForEach returns, the collection is re-counted from a list snapshot
                // every five seconds, and the method returns only once no model is in Running or
                // None.
                var count = 0;
                count = runHistoryCollection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Running || r.Model.DataLoadStatus == EStatus.None).Count();
                while (count > 0)
                {
                    System.Threading.Thread.Sleep(5000);
                    count = runHistoryCollection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Running || r.Model.DataLoadStatus == EStatus.None).Count();
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion


        #region Functional Test Plan Run
        /// <summary>
        /// Reads the runs of one test plan through GET_T_TESTPLAN_RUN and maps each row to a
        /// FunctionalHistoryModel. If an exception occurs, it is logged and the runs mapped so far
        /// are returned, so the result can be partial or empty but is never null.
        /// </summary>
        public FunctionalHistoryModelCollection LoadFunctionalRunHistory(TestPlan testPlan, BIModel model)
        {
            var runHistory = new FunctionalHistoryModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable result = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (result != null)
                    {
                        foreach (DataRow row in result.Rows)
                        {
                            var run = new FunctionalHistoryModel();

                            // Numeric columns go through ToString and int.Parse, so a DBNull
                            // becomes an empty string and throws FormatException; that ends the
                            // loop, and only the rows before it are returned.
                            run.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            run.TP_Id = int.Parse(row["TP_ID"].ToString());
                            run.TP_Name = row["TP_NAME"].ToString();
                            // The run time is passed to ParseRequestDate as a string rather than
                            // as a DateTime.
                            run.Time = TreeModelData.Instance.ParseRequestDate(System.Convert.ToString(row["TP_RUNTIME"]));
                            run.RunType = int.Parse(row["TP_TYPE"].ToString());
                            run.Total = int.Parse(row["TOTAL_TC"].ToString());
                            run.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            // The Warning count is taken from the FAILED_TC column.
                            run.Warning = int.Parse(row["FAILED_TC"].ToString());
                            run.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            run.Error = int.Parse(row["ERROR_TC"].ToString());
                            // STATUS is cast straight to RunStatus, so an integer with no matching
                            // member is kept as an unnamed enum value rather than rejected.
                            run.Status = (RunStatus)int.Parse(row["STATUS"].ToString());
                            run.RunUser = row["RUN_USER"].ToString();
                            runHistory.Add(run);
                        }
                    }
                    DB.Close(cmd);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return runHistory;
        }

        /// <summary>
        /// Loads the test cases of one plan run through GET_FUNCTIONAL_TC_RUN and assigns them to
        /// runHistory.Collection. On invalid input it returns early and leaves Collection
        /// untouched; after any other exception Collection is still assigned whatever was
        /// collected, possibly an empty collection.
        /// </summary>
        public void LoadFunctionalRunTestCases(BIModel model, FunctionalHistoryModel runHistory)
        {
            var runCollection = new FunctionalTestCaseRunModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Rejects a null model, null run, null repository, or a repository with an empty
                // user name, logging the error instead of throwing.
                if (model == null || runHistory == null || model.Repository == null || (string.IsNullOrEmpty(model.Repository.UserName)))
                {
                    Logger4Net.Write(LogLevel.Error, "Input parameters can not be null or empty - LoadRunTestCases");
                    return;
                }

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_FUNCTIONAL_TC_RUN"))
                {
                    cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                    DataTable result = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (result != null)
                    {
                        foreach (DataRow row in result.Rows)
                        {
                            // Each row is mapped inside its own try, so a row with bad data is
                            // logged and skipped while the other rows still load.
                            try
                            {
                                FunctionalTestCaseRunModel runModel = new FunctionalTestCaseRunModel();
                                runModel.Id = int.Parse(row["TC_RUN_ID"].ToString());
                                runModel.TestplanRunId = runHistory.Id;
                                runModel.TestplanId = runHistory.TP_Id;
                                runModel.TestplanRunId = int.Parse(row["TP_RUN_ID"].ToString());
                                runModel.Status = (RunStatus)int.Parse(row["STATUS"].ToString());
                                // The run user is copied from the plan run, not read from the
                                // test-case row.
                                runModel.RunUser = runHistory.RunUser;
                                runModel.RunLog = row["MESSAGE"].ToString();
                                var jsonString = row["TESTCASE_JSON"].ToString();
                                // Doubled single quotes in the stored JSON are collapsed before
                                // parsing; for example "it''s" becomes "it's".
                                jsonString = jsonString.Replace("''", "'");
                                // TypeNameHandling.Auto lets "$type" entries in the JSON pick
                                // concrete types, and TestCaseTypeBinder limits which ones may be
                                // created. A refused type throws JsonSerializationException, and
                                // the catch below skips that row.
                                runModel.BenchmarkTestCase = Newtonsoft.Json.JsonConvert.DeserializeObject<FunctionalTestCaseModel>(jsonString, new JsonSerializerSettings() { ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor, TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new TestCaseTypeBinder() });
                                object objValue = row["START_TIME"];
                                if (objValue != DBNull.Value)
                                {
                                    runModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objValue));
                                }

                                objValue = row["END_TIME"];
                                if (objValue != DBNull.Value)
                                {
                                    runModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objValue));
                                    // RunDuration is set only when both times are present and is
                                    // measured in seconds; for example, a start of 10:00:00 and an
                                    // end of 10:01:30 give 90.
                                    if (runModel.StartTime.HasValue)
                                    {
                                        if (runModel.EndTime.HasValue)
                                        {
                                            runModel.RunDuration = (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds;
                                        }

                                    }
                                }
                                // Job data is loaded for each selected task, with a separate catch
                                // per task, so one failing task is logged without dropping the
                                // test case.
                                if (runModel.BenchmarkTestCase != null)
                                {
                                    foreach (var task in (runModel.BenchmarkTestCase as FunctionalTestCaseModel).SelectedTasksCollection)
                                    {
                                        try
                                        {
                                            Load_TC_Run_JobData(task, runModel, model);//Load the Task Run data
                                        }
                                        catch (Exception exa)
                                        {
                                            Logger4Net.WriteException(exa);
                                        }
                                    }
                                }
                                runCollection.Add(runModel);
                            }
                            catch (Exception ex2)
                            {
                                Logger4Net.WriteException(ex2);
                            }
                        }
                    }
                }
                // Sorts the cases by Name into a new collection, which replaces the one filled
                // above.
                runCollection = new FunctionalTestCaseRunModelCollection(runCollection.ToList().OrderBy(o => o.Name).ToList());
                // When there are at least two cases, the first workbook test case in name order is
                // moved to the top, and the others keep their order; for example, [A, B(workbook),
                // C] becomes [B, A, C].
                if (runCollection != null && runCollection.Count > 1)
                {
                    if (runCollection.Where(X => (X.BenchmarkTestCase as FunctionalTestCaseModel).IsWorkbookTestCase).Count() > 0)
                    {
                        try
                        {
                            var index = runCollection.IndexOf(runCollection.Where(X => (X.BenchmarkTestCase as FunctionalTestCaseModel).IsWorkbookTestCase).FirstOrDefault());
                            runCollection.Move(index, 0);
                        }
                        catch (Exception exa)
                        {
                            Logger4Net.WriteException(exa);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            runHistory.Collection = runCollection;
        }

        /// <summary>
        /// Fills stored run data into one task of a test case run, in two parts with separate
        /// catches, so a failure in the first part does not stop the second. The first part
        /// attaches benchmark and run bytes to matching sub-tasks. The second part, for workbook
        /// tasks only, rebuilds each selected worksheet job's rule results.
        /// </summary>
        public static void Load_TC_Run_JobData(IFunctionalTask Task, FunctionalTestCaseRunModel runModel, BIModel model)
        {
            #region Load the Source and Target Refresh Bytea Data
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_FT_TC_RUN_JOBDATA"))
                {
                    cmd.SetParameter("V_TASK_ID", Task.Id);
                    cmd.SetParameter("V_TASK_RUN_ID", Task.Run_Id);
                    cmd.SetParameter("V_TC_RUN_ID", runModel.Id);
                    cmd.SetParameter("V_TP_RUN_ID", runModel.TestplanRunId);
                    DataTable result = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (result != null)
                    {
                        foreach (DataRow row in result.Rows)
                        {
                            // Each result row names a job, which is matched to a sub-task by Id.
                            string JobId = row["JOB_ID"].ToString();
                            // The task is looked up again by Id in runModel's benchmark test case
                            // on every row, so the data is written to the instance that runModel
                            // holds.
                            var task = (runModel.BenchmarkTestCase as FunctionalTestCaseModel).SelectedTasksCollection.Where(p => p.Id.Equals(Task.Id)).FirstOrDefault();
                            // Table tasks are treated as SwitchTaskModel and workbook tasks as
                            // GetTaskModel; a row for any other task type changes nothing.
                            switch (task.Type)
                            {
                                case FunctionalTaskType.TableTask:
                                    var subTasks = (task as SwitchTaskModel).SubTaskCollection;
                                    var subTask = subTasks.Where(p => p.Id.Equals(JobId)).FirstOrDefault();
                                    if (subTask != null)
                                    {
                                        // BM_DATA fills the benchmark Data and RUN_DATA fills
                                        // RunData; a DBNull in either leaves the existing bytes in
                                        // place.
                                        object objValue = row["BM_DATA"];
                                        if (objValue != DBNull.Value)
                                        {
                                            subTask.Data = (byte[])objValue;
                                        }

                                        objValue = row["RUN_DATA"];
                                        if (objValue != DBNull.Value)
                                        {
                                            subTask.RunData = (byte[])objValue;
                                        }

                                    }
                                    break;

                                case FunctionalTaskType.WorkBookTask:
                                    var subTasks1 = (task as GetTaskModel).SubTaskCollection;
                                    var subTask1 = subTasks1.Where(p => p.Id.Equals(JobId)).FirstOrDefault();
                                    if (subTask1 != null)
                                    {
                                        object objValue = row["BM_DATA"];
                                        if (objValue != DBNull.Value)
                                        {
                                            subTask1.Data = (byte[])objValue;
                                        }
                                        objValue = row["RUN_DATA"];
                                        if (objValue != DBNull.Value)
                                        {
                                            subTask1.RunData = (byte[])objValue;
                                        }
                                    }
                                    break;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            #endregion

            #region Load Power BI Rules Run History

            // Rule results are loaded only for workbook tasks.
            if (Task.Type.Equals(FunctionalTaskType.WorkBookTask))
            {
                try
                {
                    ConfigurationHelper.SetCultureSettings();
                    DBManager.AddDatabase(model.Repository);
                    Database database = DBManager.Databases[model.Repository.Display_name];
                    using (DbCommand cmd = DB.CreateProcedure(database, "GET_FT_RULERUN_DATA"))
                    {
                        cmd.SetParameter("V_TASK_RUN_ID", Task.Run_Id);
                        cmd.SetParameter("V_TC_RUN_ID", runModel.Id);
                        cmd.SetParameter("V_TP_RUN_ID", runModel.TestplanRunId);
                        cmd.SetParameter("V_TESTPLAN_ID", runModel.TestplanId);
                        DataTable result = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                        if (result != null)
                        {
                            // Only selected worksheet jobs are processed, and each gets a new
                            // RulesRunHistory, so earlier results are replaced, by an empty
                            // collection when no rows match.
                            foreach (DataJob subTask1 in (Task as GetTaskModel).WorksheetTaskcollection.Where(p => p.IsSelected))
                            {
                                // DataTable.Select filters with an expression string; for example,
                                // a Run_Id of 42 gives "JOB_RUN_ID=42", which picks the rows whose
                                // JOB_RUN_ID equals 42.
                                var rows = result.Select("JOB_RUN_ID=" + subTask1.Run_Id);
                                subTask1.RulesRunHistory = new ObservableCollection<DataValidationResults>();
                                foreach (DataRow row in rows)
                                {
                                    var rule = new DataValidationResults();
                                    /// Rule Name;
                                    rule.RULE_ID = int.Parse(row["RULE_ID"].ToString());
                                    rule.Run_Id = int.Parse(row["RULE_RUN_ID"].ToString());
                                    rule.RULE_NAME = row["RULE_NAME"].ToString();
                                    rule.RULE_DESC = row["RULE_DESC"].ToString();
                                    rule.RULE_DESC = row["RULE_DESC"].ToString();
                                    rule.COLUMN_NAME = row["COLUMN_NAME"].ToString();
                                    rule.STATUS = row["STATUS"].ToString();
                                    rule.MESSAGE = row["MESSAGE"].ToString();
                                    // Counts are parsed with int.Parse, so a DBNull throws and the
                                    // catch below ends the rule loading for this task.
                                    rule.TOTAL_COUNT = int.Parse(row["TOTAL_COUNT"].ToString());
                                    rule.FAILED_COUNT = int.Parse(row["FAILED_COUNT"].ToString());
                                    rule.TOTAL_QUERY = row["TOTAL_QUERY"].ToString();
                                    rule.TOTAL_COUNT_QUERY = row["TOTAL_COUNT_QUERY"].ToString();
                                    rule.FAILED_COUNT_QUERY = row["FAILED_COUNT_QUERY"].ToString();
                                    // A null PERCENTAGE_FAILED becomes 0 instead of failing the
                                    // parse.
                                    rule.PercentageFailed = row["PERCENTAGE_FAILED"] != DBNull.Value ? double.Parse(row["PERCENTAGE_FAILED"].ToString()) : 0;
                                    var jsonString = row["RULE_DATA"].ToString();
                                    jsonString = jsonString.Replace("''", "'");
                                    // Rule data goes through the same quote collapsing and is
                                    // deserialized into a DataTable without TestCaseTypeBinder.
                                    rule.RULEDATA = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(jsonString, new JsonSerializerSettings() { ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor, TypeNameHandling = TypeNameHandling.Auto });
                                    object objValue = row["START_TIME"];
                                    if (objValue != DBNull.Value)
                                    {
                                        rule.STARTTIME = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objValue));
                                    }

                                    objValue = row["END_TIME"];
                                    if (objValue != DBNull.Value)
                                    {
                                        rule.ENDTIME = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objValue));
                                        // The duration is computed only when END_TIME is present
                                        // and is measured in seconds.
                                        rule.RUNDURATION = (rule.ENDTIME - rule.STARTTIME).TotalSeconds;
                                    }

                                    subTask1.RulesRunHistory.Add(rule);
                                }
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }

            #endregion
        }

        /// <summary>
        /// Limits the types Json.NET may create from "$type" names in test-case JSON. The base
        /// binder first resolves the name to a Type, then IsKnownType checks it, and any type that
        /// fails the check throws JsonSerializationException, which aborts the deserialization.
        /// </summary>
        public sealed class TestCaseTypeBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = base.BindToType(assemblyName, typeName);
                if (!IsKnownType(type))
                {
                    throw new JsonSerializationException("Type not permitted: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Checks a type recursively, so arrays and generics are allowed only when every type
            /// inside them is allowed too.
            /// </summary>
            private static bool IsKnownType(Type type)
            {
                // An array is judged by its element type; for example, string[] passes because
                // string does.
                if (type.IsArray)
                {
                    return IsKnownType(type.GetElementType());
                }
                // For a closed generic type, the definition and each type argument must pass. For
                // example, List<T> with T in a Selvivik namespace passes, because List<> is in
                // System.Collections.Generic. Nullable<int> passes because its definition matches
                // typeof(Nullable<>) below and int is primitive.
                if (type.IsGenericType && !type.IsGenericTypeDefinition)
                {
                    return IsKnownType(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsKnownType);
                }
                // A type in the global namespace has a null Namespace, which is treated as an
                // empty string and so fails the namespace tests.
                string ns = type.Namespace ?? string.Empty;
                // The namespace test is a prefix match, so any namespace that begins with
                // "Selvivik" is allowed. Outside those namespaces, only primitives, string,
                // object, DateTime, decimal, Guid, TimeSpan and the two collection namespaces are
                // allowed.
                return ns.StartsWith("Selvivik") || type.IsPrimitive || type == typeof(string) || type == typeof(object) || type == typeof(DateTime) || type == typeof(decimal)
                    || type == typeof(Guid) || type == typeof(TimeSpan) || type == typeof(Nullable<>)
                    || ns == "System.Collections.Generic" || ns == "System.Collections.ObjectModel";
            }
        }
        #endregion
    }
}
