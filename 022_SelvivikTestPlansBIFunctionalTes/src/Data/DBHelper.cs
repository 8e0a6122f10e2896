/*
 * Stores functional test cases and their run history in a repository database through named stored
 * procedures, and rebuilds the in-memory models from what those procedures return. Saving writes
 * the test case as type-tagged JSON. It then writes the byte payload of each job through
 * DBManager's data store, keyed by task id and job id, and finally replaces the worksheet column
 * and rule rows of every Get task. Loading reads the same three sources and matches the stored
 * items back to jobs by id. A run builds a chain of ids, each read back from an output parameter:
 * a plan run id, a test case run id, a task run id and a job run id. Later inserts pass these on,
 * so they must be called in that order. Save and update log failures and rethrow them; the other
 * methods log failures and return whatever they have built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Globalization;

using Newtonsoft.Json;
using Selvivik.Data;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Model;
using Selvivik.Common.Configuration;
using System.Text;
using System.Threading.Tasks;
using Selvivik.Entities;
using System.Data.Common;
using Selvivik.ArchitectedInterfaces;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System.IO;
using Selvivik.Common;
using Selvivik.CommonControls.RunHistory;


namespace Selvivik.TestPlans.BIFunctionalTestPlan.Data
{
    /// <summary>
    /// All members are static and the class keeps no fields. The shared state it touches is the
    /// DBManager database registry and the TreeModelData and GlobalSharedData singletons, so
    /// results depend on which repository and login those currently hold.
    /// </summary>
    public class DBHelper
    {
        #region TestCase
        /// <summary>
        /// Inserts a new test case row, then writes its job payloads and worksheet rules. The order
        /// matters: the insert's output parameter gives tcModel its Id, and Save_Worksheet_Rules
        /// keys its rows by that Id. Any exception is logged and rethrown so the caller sees a
        /// failed save. Failures on single worksheet rule rows, and in the delete of old rules, are
        /// swallowed further down and do not reach this catch.
        /// </summary>
        public static void SaveTestCase(TestPlan testPlan, BIModel bIModel, FunctionalTestCaseModel tcModel)
        {
            try
            {
                // Every method in this class repeats this preamble. It applies the culture
                // settings, registers the repository with DBManager, and then looks the database
                // up by the repository's Display_name, so that name is the key tying the two calls
                // together.
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_FUNCTIONAL_TESTCASE"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_CONN_ID", bIModel.Id);
                    cmd.SetParameter("V_CONN_USER", bIModel.ActualUserName);

                    // TypeNameHandling.Auto makes Json.NET write a $type entry wherever an
                    // object's runtime type differs from its declared type. This is what lets the
                    // load side rebuild concrete task models that LoadTestCases then casts by
                    // task.Type. AllowNonPublicDefaultConstructor lets it build types whose
                    // parameterless constructor is not public.
                    var jsonTypeSetting = new JsonSerializerSettings
                    {
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                        TypeNameHandling = TypeNameHandling.Auto
                    };

                    string tcJson = JsonConvert.SerializeObject(tcModel, jsonTypeSetting);
                    cmd.SetParameter("V_TCJSON", tcJson);
                    // The diagram XML and the description also go in their own parameters.
                    // LoadTestCases reads them back from their own columns, which take precedence
                    // over any value held in the JSON.
                    cmd.SetParameter("V_DIAGRAMXML", tcModel.DiagramDesingerXml);
                    cmd.SetParameter("V_DESCRIPTION", tcModel.Description);

                    cmd.ExecuteNonQuery();
                    // The new id comes back in the V_TC_ID output parameter. If it returns DBNull,
                    // ToString gives an empty string and int.Parse throws a FormatException, which
                    // the catch below logs and rethrows before any job data is written.
                    tcModel.Id = int.Parse(cmd.GetParameterValue("V_TC_ID").ToString());
                    DB.Close(cmd);
                }

                // save job data
                SaveJobData(tcModel);
                // This runs after the insert because every worksheet rule row carries tcModel.Id.
                // Inside it, failures are logged per job and do not abort the save.
                Save_Worksheet_Rules(tcModel, testPlan.Id, bIModel);

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw;
            }
        }
        /// <summary>
        /// Deletes every worksheet column and rule row stored for one task of one test case in one
        /// plan. It is the first half of the replace done by Save_Worksheet_Rules. Any exception is
        /// logged and swallowed, so the caller goes on to insert the new rows either way.
        /// </summary>
        private static void Delete_Worksheet_Rules(FunctionalTestCaseModel tcModel, int testPlan_Id, BIModel bIModel, string TASKID)
        {
            try
            {

                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];

                JsonConvert.SerializeObject(tcModel);
                using (DbCommand cmd = DB.CreateProcedure(db, "DELETE_WORKSHEET_JOB_COL_DATA"))
                {
                    cmd.SetParameter("V_TASK_ID", TASKID);
                    cmd.SetParameter("V_TC_ID", tcModel.Id);
                    cmd.SetParameter("V_TESTPLAN_ID", testPlan_Id);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }

            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }
        /// <summary>
        /// Only Get tasks have worksheet rule rows. For each one, the stored rows are deleted and
        /// then one row is inserted per selected DataJob, so a repeated save replaces the rows
        /// instead of adding to them. For example, a Get task with three worksheet jobs of which
        /// two are selected ends up with exactly two rows. The unselected job keeps no row at all.
        /// </summary>
        private static void Save_Worksheet_Rules(FunctionalTestCaseModel tcModel, int testPlan_Id, BIModel bIModel)
        {
            foreach (IFunctionalTask task in tcModel.SelectedTasksCollection)
            {
                switch (task.Type)
                {
                    case FunctionalTaskType.Get:

                        GetTaskModel gokTask = (GetTaskModel)task;

                        // The preamble runs again for each Get task. A test case with no Get tasks
                        // therefore never touches the database in this method.
                        ConfigurationHelper.SetCultureSettings();

                        DBManager.AddDatabase(bIModel.Repository);
                        Database db = DBManager.Databases[bIModel.Repository.Display_name];

                        // The delete must come before the inserts. Without it, every save would
                        // add a second copy of each job's rules.
                        Delete_Worksheet_Rules(tcModel, testPlan_Id, bIModel, task.Id);

                        // Unselected jobs get no row. When loading, LoadTestCases finds no match
                        // for them and leaves their column and rule properties as the test case
                        // JSON had them.
                        foreach (DataJob job in gokTask.WorksheetTaskcollection.Where(j => j.IsSelected))
                        {
                            // The try wraps a single job, so one failing insert is logged and the
                            // remaining selected jobs of this task are still written.
                            try
                            {
                                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_WORKSHEET_JOB_COL_DATA"))
                                {
                                    cmd.SetParameter("V_JOB_ID", job.Id);
                                    cmd.SetParameter("V_TASK_ID", task.Id);
                                    cmd.SetParameter("V_TC_ID", tcModel.Id);
                                    cmd.SetParameter("V_TESTPLAN_ID", testPlan_Id);
                                    // The three column strings are stored as given. LoadTestCases
                                    // copies them back from the COLUMNS_MAIN, COLUMNS_OLD and
                                    // COLUMNS columns of the first matching row.
                                    cmd.SetParameter("V_COLUMNS_MAIN", job.Columns_Main);
                                    cmd.SetParameter("V_COLUMNS_OLD", job.Columns_old);
                                    cmd.SetParameter("V_COLUMNS", job.Columns);

                                    var jsonTypeSetting = new JsonSerializerSettings
                                    {
                                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                                        TypeNameHandling = TypeNameHandling.Auto
                                    };
                                    // The column mapping and the rule collection are stored as
                                    // JSON with type names. On load they are deserialized into
                                    // MappingColumnCollection and DataRulesModelCollection through
                                    // the same type binder used for the test case.
                                    string cmJson = JsonConvert.SerializeObject(job.ColumnMapping_Col, jsonTypeSetting);
                                    cmd.SetParameter("V_COLUMNMAPPING_COL", cmJson);

                                    string ruleJson = JsonConvert.SerializeObject(job.Rule_Collection, jsonTypeSetting);
                                    cmd.SetParameter("V_RULE_COLLECTION", ruleJson);
                                    cmd.ExecuteNonQuery();
                                    DB.Close(cmd);
                                }
                            }
                            catch (Exception e)
                            {
                                Logger4Net.WriteException(e);
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Writes the byte payload of each job through DBManager.SaveDataStoreItem, keyed by the
        /// owning task's id and the job's id. LoadJobData later reads payloads back by task id only
        /// and pairs them with jobs by job id. Which jobs are written depends on the task type, so
        /// each case below must stay in step with the matching case in LoadTestCases. Tasks of any
        /// other type store nothing.
        /// </summary>
        private static void SaveJobData(FunctionalTestCaseModel tcModel)
        {
            foreach (IFunctionalTask task in tcModel.SelectedTasksCollection )
            {

                switch (task.Type)
                {
                    case FunctionalTaskType.LoadVizWorksheets:
                        OpenTaskModel openTask = (OpenTaskModel)task;

                        // Only selected subtasks are stored, through a ToList snapshot of the
                        // filter, while every set job is stored whatever its selection.
                        foreach (JobBase job in openTask.SubTaskCollection.Where(j => j.IsSelected).ToList())
                        {
                            DBManager.SaveDataStoreItem(openTask.Id, job.Id, job.Data, job.Type);
                        }

                        foreach (JobBase job in openTask.SetJobsCollection)
                        {
                            DBManager.SaveDataStoreItem(openTask.Id, job.Id, job.Data, job.Type);
                        }

                        break;
                    case FunctionalTaskType.Get:
                        // Get tasks store three groups: selected subtasks, all set jobs, and all
                        // worksheet jobs.
                        GetTaskModel gokTask = (GetTaskModel)task;

                        foreach (JobBase job in gokTask.SubTaskCollection.Where(j => j.IsSelected).ToList())
                        {
                            DBManager.SaveDataStoreItem(gokTask.Id, job.Id, job.Data, job.Type);
                        }

                        foreach (JobBase job in gokTask.SetJobsCollection)
                        {
                            DBManager.SaveDataStoreItem(gokTask.Id, job.Id, job.Data, job.Type);
                        }
                        // Worksheet jobs are stored whether or not they are selected, unlike their
                        // rule rows. Their payload is the UTF-8 encoding of Source_Model_Xml
                        // rather than job.Data, and LoadTestCases decodes it with UTF8.GetString.
                        // A null Source_Model_Xml makes GetBytes throw an ArgumentNullException,
                        // which ends the whole save through the caller's catch.
                        foreach (JobBase job in gokTask.WorksheetTaskcollection)
                        {
                            byte[] sourcemodelxml = Encoding.UTF8.GetBytes((job as DataJob).Source_Model_Xml);
                            DBManager.SaveDataStoreItem(gokTask.Id, job.Id, sourcemodelxml, job.Type);

                        }

                        break;
                    // Switch tasks store only their selected subtasks. They have no set jobs or
                    // worksheet jobs to store.
                    case FunctionalTaskType.Switch:
                        SwitchTaskModel switchTask = (SwitchTaskModel)task;

                        foreach (JobBase job in switchTask.SubTaskCollection.Where(j => j.IsSelected).ToList())
                        {
                            DBManager.SaveDataStoreItem(switchTask.Id, job.Id, job.Data, job.Type);
                        }

                        break;
                }
            }
        }
        /// <summary>
        /// Parses an XML string into a DataSet and returns its first table. The result is never
        /// null. It is an empty new DataTable when the input holds no table or parsing fails. For
        /// example, a null string makes the StringReader constructor throw an
        /// ArgumentNullException, which the empty catch swallows, so an empty table is returned.
        /// </summary>
        public static DataTable ConvertXMLToDatatable(string xmlstring)
        {

            DataSet datas = new DataSet();
            DataTable tableinfo = new DataTable();
            try
            {


                ConfigurationHelper.SetCultureSettings();
                System.IO.StringReader xmlSR = new System.IO.StringReader(xmlstring);
                datas.ReadXml(xmlSR);
            }
            catch (Exception) { }


            // Any exception is swallowed above, so this check is what decides between the parsed
            // table and the empty fallback.
            if (datas.Tables.Count > 0)
            {
                tableinfo = datas.Tables[0];
            }
            return tableinfo;

        }
        /// <summary>
        /// Serializes a DataTable to an XML string. DataTable.WriteXml refuses to write a table
        /// without a TableName, so a generated Table_ name with a new GUID is assigned first. That
        /// name change stays on the caller's table. A null table throws at the TableName check,
        /// which is outside the try. Write failures return an empty string.
        /// </summary>
        public static string ConvertDatatableToXML(DataTable dt)
        {
            if (string.IsNullOrEmpty(dt.TableName))
            {
                dt.TableName = "Table_" + Guid.NewGuid().ToString();

            }

            string xml = string.Empty;
            StreamReader sr;

            try
            {
                MemoryStream str = new MemoryStream();
                // The second argument is writeHierarchy, so child tables related to this one are
                // written as well.
                dt.WriteXml(str, true);
                // The stream position sits at the end after writing. Without seeking back to the
                // start, ReadToEnd would return an empty string.
                str.Seek(0, SeekOrigin.Begin);
                sr = new StreamReader(str);
                xml = sr.ReadToEnd();
            }
            catch (Exception)
            {
                xml = "";
            }
            return xml;

        }
        /// <summary>
        /// Updates an existing test case identified by tcModel.Id, then rewrites its job payloads
        /// and replaces its worksheet rules the same way SaveTestCase does. No id is read back, so
        /// tcModel.Id must already hold the stored id. Exceptions are logged and rethrown.
        /// </summary>
        public static void UpdateTestCase(TestPlan testPlan, BIModel bIModel, FunctionalTestCaseModel tcModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "UPDATE_FUNCTIONAL_TESTCASE"))
                {
                    cmd.SetParameter("V_TC_ID", tcModel.Id);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_CONN_ID", bIModel.Id);
                    // The user goes in V_USER_NAME here, while the insert procedure takes it as
                    // V_CONN_USER. The parameter names must match each procedure's own signature.
                    cmd.SetParameter("V_USER_NAME", bIModel.ActualUserName);

                    var jsonTypeSetting = new JsonSerializerSettings
                    {
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                        TypeNameHandling = TypeNameHandling.Auto
                    };

                    string tcJson = JsonConvert.SerializeObject(tcModel, jsonTypeSetting);
                    cmd.SetParameter("V_TCJSON", tcJson);
                    cmd.SetParameter("V_DIAGRAMXML", tcModel.DiagramDesingerXml);
                    cmd.SetParameter("V_DESCRIPTION", tcModel.Description);

                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }

                // save job data
                SaveJobData(tcModel);
                // The delete-then-insert inside this call replaces the rules, so worksheet jobs
                // deselected since the last save lose their rule rows.
                Save_Worksheet_Rules(tcModel, testPlan.Id, bIModel);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes the test case row and then the stored job payloads of each of its tasks. Unlike
        /// save and update, failures are only logged and not rethrown. If the delete procedure
        /// throws, DeleteJobData is skipped and the payloads stay in the data store.
        /// </summary>
        public static void DeleteTestCases(BIModel bIModel, FunctionalTestCaseModel tcModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(bIModel.Repository);
                Database db = DBManager.Databases[bIModel.Repository.Display_name];

                JsonConvert.SerializeObject(tcModel);

                using (DbCommand cmd = DB.CreateProcedure(db, "DELETE_FUNCTIONAL_TESTCASE"))
                {
                    // Only the id is passed. The connection and user are used solely to pick the
                    // database.
                    cmd.SetParameter("V_TC_ID", tcModel.Id);

                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }

                // Delete job data
                DeleteJobData(tcModel);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Removes all data store items whose parent is one task's id. This is the same key
        /// SaveJobData used when writing them.
        /// </summary>
        private static void DeleteJobData(FunctionalTestCaseModel tcModel)
        {
            foreach (IFunctionalTask task in tcModel.SelectedTasksCollection)
            {
                // The try wraps each task, so a failure on one task is logged and the remaining
                // tasks are still cleared.
                try
                {
                    DBManager.DeleteDataStoreItems(task.Id);

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }
        /// <summary>
        /// Loads every test case of a plan. For each row it deserializes the JSON, resolves which
        /// BI user the test case runs as, and restores job payloads and worksheet rules from two
        /// further queries per task. Finally it sorts the result by name and puts the first
        /// workbook test case at the front. Null inputs or any failure give an empty or partial
        /// collection rather than an exception.
        /// </summary>
        public static FunctionalTestCaseModelCollection LoadTestCases(BIModel model, TestPlan testPlan)
        {
            FunctionalTestCaseModelCollection tcCollection = new FunctionalTestCaseModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                // With either argument null, an error is logged and an empty collection is
                // returned before any database work.
                if (testPlan == null || model == null)
                {
                    Logger4Net.Write(LogLevel.Error, "Input parameters for LoadDashboards can not be null.");
                    return tcCollection;
                }

                // The test case rows come from the repository currently selected in TreeModelData,
                // while the job payloads and rules below are read from model.Repository.
                DBManager.AddDatabase(TreeModelData.Instance.SelectedRepository);
                Database db = DBManager.Databases[TreeModelData.Instance.SelectedRepository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "GET_FUNCTIONAL_TESTCASES"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);

                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            FunctionalTestCaseModel functionalTCModel = new FunctionalTestCaseModel();
                            var json = row["TESTCASE_JSON"].ToString();
                            // Each doubled single quote in the stored text is turned back into one
                            // before parsing. For example, it''s becomes it's.
                            json = json.Replace("''", "'");
                            // The binder resolves the $type names written on save back to concrete
                            // types, so the task casts by task.Type further down succeed.
                            functionalTCModel = JsonConvert.DeserializeObject<FunctionalTestCaseModel>(json, new JsonSerializerSettings
                            {
                                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                                TypeNameHandling = TypeNameHandling.Auto,
                                SerializationBinder = new HistoryModel.TestCaseTypeBinder()
                            });
                            // The row's TC_ID is what identifies the test case from here on. It
                            // overwrites any Id the JSON held, and the rule lookup below uses it.
                            functionalTCModel.Id = int.Parse(row["TC_ID"].ToString());
                            var id= int.Parse(row["BI_CONN_ID"].ToString());
                            // When the test case was saved under a different connection than the
                            // plan's current one, the user is looked up among the users mapped to
                            // the plan's connection instead.
                            if(id!= testPlan.BIModel.Id)
                            {
                                var userCollection = TreeModelData.Instance.GetUserCollection(testPlan.BIModel.Mapping);
                                var biuser = row["BI_USER_NAME"].ToString();
                                try
                                {
                                    // The first choice is the user with the same ActualUserName as
                                    // the one stored in BI_USER_NAME.
                                    if (userCollection != null)
                                        functionalTCModel.BIConnection = userCollection.Where(u => u.ActualUserName == biuser).FirstOrDefault();
                                    // If no user matches the stored name, this falls back to the
                                    // user matching both names of the plan's own BIModel. The
                                    // result can still be null when neither matches.
                                    if (functionalTCModel.BIConnection == null && userCollection != null)
                                        functionalTCModel.BIConnection = userCollection.Where(u => u.ActualUserName == testPlan.BIModel.ActualUserName && u.UserName == testPlan.BIModel.UserName).FirstOrDefault();
                                }
                                catch
                                {
                                    // This is the same fallback for when the lookup throws. It
                                    // runs without a null check on the user collection.
                                    functionalTCModel.BIConnection = userCollection.Where(u => u.ActualUserName == testPlan.BIModel.ActualUserName && u.UserName == testPlan.BIModel.UserName).FirstOrDefault();

                                }

                            }
                            else
                            {
                                // Same connection: the connection is fetched by its id, with the
                                // plan's BIModel as the fallback. The user matching both of its
                                // names becomes BIConnection.
                                var biModel = TreeModelData.Instance.GetBIConnection(id);
                                if (biModel == null)
                                {
                                    biModel = testPlan.BIModel;
                                }
                                var userCollection = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                                if (userCollection != null)
                                    functionalTCModel.BIConnection = userCollection.Where(u => u.ActualUserName == biModel.ActualUserName && u.UserName == biModel.UserName).FirstOrDefault();
                            }

                            // These columns override the DiagramDesingerXml and Description held
                            // in the JSON.
                            functionalTCModel.DiagramDesingerXml = row["DIAGRAM_XML"].ToString();
                            functionalTCModel.Description = row["DESCRIPTION"].ToString();

                            foreach (IFunctionalTask task in functionalTCModel.SelectedTasksCollection)
                            {
                                // Both queries run once per task. A test case with n tasks costs
                                // 2n extra round trips.
                                List<KeyVal> jobs = LoadJobData(task.Id, model);
                                DataTable dt_RL = LoadWorksheetRules(task.Id, testPlan.Id, functionalTCModel.Id, model);
                                // When a task has no stored payloads, nothing below runs for it.
                                // Its IsNewTask and job data then stay as the JSON left them, and
                                // its worksheet rules are not applied either.
                                if (jobs != null && jobs.Count > 0)
                                {
                                    switch (task.Type)
                                    {
                                        case Selvivik.ArchitectedInterfaces.FunctionalTaskType.Unknown:
                                            break;
                                        case Selvivik.ArchitectedInterfaces.FunctionalTaskType.LoadVizWorksheets:
                                            OpenTaskModel openTask = (OpenTaskModel)task;
                                            // IsNewTask is cleared only for tasks whose payloads
                                            // were found.
                                            openTask.IsNewTask = false;


                                            foreach (JobBase job in openTask.SubTaskCollection)
                                            {
                                                // Each job takes the payload whose key equals its
                                                // id. With no match, or a value that is not a byte
                                                // array, Data becomes null.
                                                job.Data = jobs.Where(k => k.Key == job.Id).Select(k => k.Value).FirstOrDefault() as byte[];
                                                // ParentTask is set on load for every job in these
                                                // collections, not only for those with a payload.
                                                job.ParentTask = openTask;
                                            }
                                            foreach (JobBase setJob in openTask.SetJobsCollection)
                                            {
                                                setJob.Data = jobs.Where(k => k.Key == setJob.Id).Select(k => k.Value).FirstOrDefault() as byte[];
                                                setJob.ParentTask = openTask;
                                            }
                                            break;
                                        case Selvivik.ArchitectedInterfaces.FunctionalTaskType.Get:
                                            GetTaskModel gokTask = (GetTaskModel)task;
                                            gokTask.IsNewTask = false;
                                            foreach (JobBase job in gokTask.SubTaskCollection)
                                            {
                                                job.Data = jobs.Where(k => k.Key == job.Id).Select(k => k.Value).FirstOrDefault() as byte[];
                                                job.ParentTask = gokTask;
                                            }
                                            foreach (JobBase setJob in gokTask.SetJobsCollection)
                                            {
                                                setJob.Data = jobs.Where(k => k.Key == setJob.Id).Select(k => k.Value).FirstOrDefault() as byte[];
                                                setJob.ParentTask = gokTask;
                                            }
                                            // Worksheet jobs take their columns, mappings and
                                            // rules from the rule rows, and their Source_Model_Xml
                                            // from the data store payload.
                                            foreach (JobBase job in gokTask.WorksheetTaskcollection)
                                            {
                                                if (dt_RL != null)
                                                {
                                                    if (dt_RL != null && dt_RL.Rows.Count > 0)
                                                    {
                                                        // Only the first row matching both the task id and
                                                        // the job id is used. With no match, the job keeps
                                                        // the values from the JSON.
                                                        DataRow[] row_RL = dt_RL.Select("TASK_ID='" + task.Id + "' AND JOB_ID='" + job.Id + "'");
                                                        if (row_RL.Count() > 0)
                                                        {
                                                            (job as DataJob).Columns = row_RL[0]["COLUMNS"].ToString();
                                                            (job as DataJob).Columns_Main = row_RL[0]["COLUMNS_MAIN"].ToString();
                                                            (job as DataJob).Columns_old = row_RL[0]["COLUMNS_OLD"].ToString();
                                                            // The same quote un-doubling as for the test case
                                                            // JSON is applied before parsing the mapping and the
                                                            // rule collection.
                                                            string cmj = row_RL[0]["COLUMNMAPPING_COL"].ToString();
                                                            cmj = cmj.Replace("''", "'");
                                                            (job as DataJob).ColumnMapping_Col = JsonConvert.DeserializeObject<MappingColumnCollection>(cmj, new JsonSerializerSettings
                                                            {
                                                                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                                                                TypeNameHandling = TypeNameHandling.Auto,
                                                                SerializationBinder = new HistoryModel.TestCaseTypeBinder()
                                                            });
                                                            string rlj = row_RL[0]["RULE_COLLECTION"].ToString();
                                                            rlj = rlj.Replace("''", "'");
                                                            (job as DataJob).Rule_Collection = JsonConvert.DeserializeObject<DataRulesModelCollection>(rlj, new JsonSerializerSettings
                                                            {
                                                                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                                                                TypeNameHandling = TypeNameHandling.Auto,
                                                                SerializationBinder = new HistoryModel.TestCaseTypeBinder()
                                                            });

                                                        }


                                                    }
                                                }
                                                // This payload is the UTF-8 text that SaveJobData
                                                // wrote from Source_Model_Xml. A job without a
                                                // payload keeps its value from the JSON.
                                                byte[] jobData = jobs.Where(k => k.Key == job.Id).Select(k => k.Value).FirstOrDefault() as byte[];
                                                if (jobData != null)
                                                {

                                                    // A failure while decoding or assigning is
                                                    // swallowed, and Source_Model_Xml keeps its earlier
                                                    // value.
                                                    try
                                                    {
                                                        (job as DataJob).Source_Model_Xml = Encoding.UTF8.GetString(jobData);

                                                    }
                                                    catch { }
                                                }

                                                job.ParentTask = gokTask;
                                            }

                                            break;
                                        // Switch tasks restore only SubTaskCollection, which
                                        // matches the jobs SaveJobData wrote for them.
                                        case Selvivik.ArchitectedInterfaces.FunctionalTaskType.Switch:
                                            SwitchTaskModel switchTask = (SwitchTaskModel)task;
                                            switchTask.IsNewTask = false;
                                            foreach(JobBase job in switchTask.SubTaskCollection)
                                            {
                                                job.Data = jobs.Where(k => k.Key == job.Id).Select(k => k.Value).FirstOrDefault() as byte[];
                                                job.ParentTask = switchTask;
                                            }

                                            break;
                                    }
                                }

                            }

                            // The model is added even when no job data or connection user was
                            // found.
                            tcCollection.Add(functionalTCModel);
                        }
                    }

                    DB.Close(cmd);
                }
                // The list is rebuilt sorted by Name using the default string comparer, which is
                // culture-sensitive.
                tcCollection =new FunctionalTestCaseModelCollection(tcCollection.OrderBy(o => o.Name).ToList());

                if (tcCollection != null && tcCollection.Count > 0)
                {
                     // The first workbook test case is moved to the front. For example, sorted
                     // names A, B, C with B as the workbook case give index 1, so Move(1, 0)
                     // yields B, A, C. When none is a workbook case, IndexOf(null) returns -1, and
                     // an index of 0 needs no move, so both are skipped.
                     var del_index = tcCollection.IndexOf(tcCollection.Where(X => X.IsWorkbookTestCase).FirstOrDefault());
                    if (del_index > 0)
                        tcCollection.Move(del_index, 0);
                }

            }
            catch (Exception ex)
            {
                // After a failure the collection is returned as built so far, possibly unsorted.
                Logger4Net.WriteException(ex);
            }

            return tcCollection;
        }
        /// <summary>
        /// Returns the worksheet column and rule rows for one task of a test case in a plan. On
        /// failure it returns an empty DataTable with no rows, which LoadTestCases skips through
        /// its Rows.Count check.
        /// </summary>
        private static DataTable LoadWorksheetRules(string tASK_id, int TP_ID, int TC_ID, BIModel model)
        {
            DataTable dt = new DataTable();
            try
            {

                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_WORKSHEET_JOB_COL_DATA"))
                {
                    cmd.SetParameter("V_TASK_ID", tASK_id);
                    cmd.SetParameter("V_TC_ID", TC_ID);
                    cmd.SetParameter("V_TP_ID", TP_ID);
                   
                  dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return dt;
        }

        /// <summary>
        /// Returns the data store items whose parent is the given task id, as ID and DATA pairs.
        /// Rows whose DATA is DBNull are left out, so jobs without a payload find no key. A
        /// failure, including a DATA value that cannot be cast to byte[], is logged and the pairs
        /// collected so far are returned.
        /// </summary>
        public static List<KeyVal> LoadJobData(string taskId, BIModel model)
        {
            List<KeyVal> jobs = new List<KeyVal>();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "GET_DATA_STORE_ITEMS"))
                {
                    cmd.SetParameter("V_PARENT_ID", taskId);

                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            string name = row["ID"].ToString();

                            object dataVal = row["DATA"];
                            if(dataVal != System.DBNull.Value)
                            {
                                // The data val can be non null and still empty,
                                // In such cases the Value would be set to empty bytes
                                KeyVal keyVal = new KeyVal
                                {
                                    Key = name,
                                    Value = (byte[])dataVal,
                                };
                                jobs.Add(keyVal);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return jobs;
        }
        #endregion

        #region RunHistory
        /// <summary>
        /// Inserts a new plan run row and returns its id. The method contains no await, so it runs
        /// to completion on the calling thread and the returned task is already finished. Any
        /// failure is logged and gives 0, so a result of 0 means no run row id was obtained.
        /// </summary>
        public static async Task<int> CreateTestPlanRun(BIModel model, TestPlan testPlan)
        {
            int runId = 0;
            ConfigurationHelper.SetCultureSettings();

            string user = string.Empty;
            // On a server the scheduled user is recorded, otherwise the logged-in user.
            if (GlobalSharedData.Instance.IsServer)
            {
                user = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                user = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }

            try
            {
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.UserName);
                    // The model type comes from the plan's own BIModel, while the connection id
                    // and user come from the model argument.
                    cmd.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    cmd.SetParameter("V_SETTINGS", testPlan.Settings);
                    // The run starts with all counters at zero and status Waiting.
                    // UpdateTestPlanRun overwrites them with the real counts and status.
                    cmd.SetParameter("V_TOTAL_TC", 0);
                    cmd.SetParameter("V_SUCCESS_TC", 0);
                    cmd.SetParameter("V_FAILED_TC", 0);
                    cmd.SetParameter("V_ERROR_TC", 0);
                    cmd.SetParameter("V_TIMEOUT_TC", 0);
                    cmd.SetParameter("V_STATUS", (int)RunStatus.Waiting);
                    cmd.SetParameter("V_RUN_USER", user);
                    // The server flag is sent as the character Y or N.
                    cmd.SetParameter("V_IS_SERVER_RUN", (GlobalSharedData.Instance.IsServer) ? 'Y' : 'N');
                    // runId is still 0 here. It is passed as the value of V_TP_RUN_ID, which is
                    // then read back after execution.
                    cmd.SetParameter("V_TP_RUN_ID", runId);

                    cmd.ExecuteNonQuery();
                    runId = int.Parse(cmd.GetParameterValue("V_TP_RUN_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return runId;
        }
        /// <summary>
        /// Inserts one test case run row and sets runResult.Id from V_TC_RUN_ID.
        /// Insert_Task_Run_Details, Insert_Job_Run_Details and Insert_Data_Rule_Run_Details pass
        /// that id on, so this must run before them. Failures are logged, and runResult.Id then
        /// keeps its previous value.
        /// </summary>
        public static void Create_TC_Run(FunctionalTestCaseRunModel runResult, BIModel model, TestPlan testPlan)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_FT_TESTCASE_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.ActualUserName);
                    cmd.SetParameter("V_RUNSTATUS", (int)runResult.Status);
                    // Missing start or end times are filled with the current local time and
                    // written back to runResult, so the caller's model changes too.
                    if(!runResult.StartTime.HasValue)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (!runResult.EndTime.HasValue)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    // The times are formatted with the invariant culture and a fixed pattern, so
                    // the text does not depend on the culture set above. It is then passed through
                    // ParseRequestDate before being sent.
                    cmd.SetParameter("V_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_MESSAGE", runResult.RunLog);
                    cmd.SetParameter("V_TC_ID", runResult.BenchmarkTestCase.Id);
                    cmd.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    cmd.SetParameter("V_TC_RUN_ID", runResult.Id);

                    cmd.ExecuteNonQuery();

                    runResult.Id = int.Parse(cmd.GetParameterValue("V_TC_RUN_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Recomputes the plan run's counters and overall status from the given test case results,
        /// writes them, then records a Run audit entry. Failures are logged along with the stack
        /// trace and not rethrown.
        /// </summary>
        public static void UpdateTestPlanRun(BIModel model, TestPlan testPlan, FunctionalTestCaseRunModelCollection results, int runId)
        {
            string user = string.Empty;
            if (GlobalSharedData.Instance.IsServer)
            {
                user = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                user = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }

            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "UPDATE_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_RUNID", runId);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.UserName);
                    cmd.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    cmd.SetParameter("V_SETTINGS", testPlan.Settings);

                    var total_count = results.Count;
                    // Completed counts as passed, alongside Passed.
                    var passed_count = results.Where(r => r.Status == RunStatus.Passed || r.Status == RunStatus.Completed).Count();
                    var failed_count = results.Where(r => r.Status == RunStatus.Failed).Count();
                    var inprogress_count = results.Where(r => r.Status == RunStatus.InProgress).Count();
                    var error_count = results.Where(r => r.Status == RunStatus.Error).Count();
                    var timedout_count = results.Where(r => r.Status == RunStatus.TimedOut).Count();
                    RunStatus status = RunStatus.Undefined;
                    // The run passes only when every result passed. An empty collection also
                    // counts as passed, since 0 equals 0.
                    if (total_count == passed_count)
                    {
                        status = RunStatus.Passed;
                    }
                    else
                    {
                        var stop_count = results.Where(r => r.Status == RunStatus.Aborted).Count();
                        var pending_count = results.Where(r => r.Status == RunStatus.Waiting).Count();
                        // Precedence: any error, then any failure, then anything still in
                        // progress. For example, 5 results with 3 passed, 1 failed and 1 error
                        // give Error. 4 results with 2 passed, 1 in progress and 1 aborted give
                        // InProgress.
                        if (error_count > 0)
                        {
                            status = RunStatus.Error;
                        }
                        else if (failed_count > 0 && error_count == 0)
                        {
                            status = RunStatus.Failed;
                        }
                        else if (failed_count == 0 && error_count == 0 && inprogress_count > 0)
                        {
                            status = RunStatus.InProgress;
                        }
                        else if (stop_count == total_count)
                        {
                            status = RunStatus.Aborted;
                        }
                        else if (pending_count == total_count)
                        {
                            status = RunStatus.Waiting;
                        }
                    }

                    cmd.SetParameter("V_TOTAL_TC", total_count);
                    cmd.SetParameter("V_SUCCESS_TC", passed_count);
                    cmd.SetParameter("V_FAILED_TC", failed_count);
                    cmd.SetParameter("V_ERROR_TC", error_count);
                    cmd.SetParameter("V_TIMEOUT_TC", timedout_count);
                    cmd.SetParameter("V_STATUS", (int)status);
                    cmd.SetParameter("V_RUN_USER", user);
                    cmd.SetParameter("V_IS_SERVER_RUN", (GlobalSharedData.Instance.IsServer) ? 'Y' : 'N');
                    // The ALM status and message are cleared and the ALM run id is reset to the
                    // string 0 on every update.
                    cmd.SetParameter("V_ALM_STATUS", string.Empty);
                    cmd.SetParameter("V_ALM_MESSAGE", string.Empty);
                    cmd.SetParameter("V_ALM_RUN_ID", "0");

                    cmd.ExecuteNonQuery();

                    DB.Close(cmd);

                    // The audit entry is written only after the update has executed, using the
                    // logged-in user's id. If it fails, the failure is logged like any other.
                    DBManager.Insert_Audit_Information(model.Repository, TreeModelData.Instance.LoginCredentials.UserId, EVENT_TYPE.Run, testPlan.Id, null);

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
            }
        }

        /// <summary>
        /// Updates an existing test case run, identified by runResult.Id: status, end time, message
        /// and a fresh JSON snapshot of the test case. The start time is not updated. A missing end
        /// time is set to now on runResult.
        /// </summary>
        public static void Update_TC_Run(FunctionalTestCaseRunModel runResult, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "UPDATE_FT_TESTCASE_RUN"))
                {
                    cmd.SetParameter("V_BI_USER", model.ActualUserName);
                    cmd.SetParameter("V_RUNSTATUS", (int)runResult.Status);
                    if (!runResult.EndTime.HasValue)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_MESSAGE", runResult.RunLog);
                    var jsontypesetting = new JsonSerializerSettings
                    {
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                        TypeNameHandling = TypeNameHandling.Auto
                    };
                    // This snapshot is what LoadRunTestCases deserializes into BenchmarkTestCase.
                    // The tasks and jobs shown in history are the ones serialized here.
                    cmd.SetParameter("V_TCJSON", JsonConvert.SerializeObject(runResult.BenchmarkTestCase, jsontypesetting));
                    cmd.SetParameter("V_TC_RUN_ID", runResult.Id);

                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Inserts one task run row and sets Task.Run_Id from the V_TASK_RUN_ID output.
        /// Insert_Job_Run_Details and Insert_Data_Rule_Run_Details pass that id, so this must run
        /// before them. Failures are logged and leave Run_Id unchanged.
        /// </summary>
        public static void Insert_Task_Run_Details(FunctionalTestCaseRunModel runResult, BIModel model, IFunctionalTask Task)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_FT_TASK_RUN_DETAILS"))
                {
                    cmd.SetParameter("V_TASK_ID", Task.Id);
                    cmd.SetParameter("V_TC_ID", runResult.BenchmarkTestCase.Id);
                    cmd.SetParameter("V_TC_RUN_ID", runResult.Id);
                    cmd.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    cmd.SetParameter("V_TP_ID", runResult.TestplanId);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.ActualUserName);
                    cmd.SetParameter("V_RUNSTATUS", (int)Task.Status);
                    if (!Task.StartTime.HasValue)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (!Task.EndTime.HasValue)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_START_TIME", TreeModelData.Instance.ParseRequestDate(Task.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_END_TIME", TreeModelData.Instance.ParseRequestDate(Task.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_MESSAGE", Task.Message);
                    cmd.SetParameter("V_TASK_RUN_ID", Task.Run_Id);

                    cmd.ExecuteNonQuery();

                    // Later job and rule inserts for this task read this id.
                    Task.Run_Id = int.Parse(cmd.GetParameterValue("V_TASK_RUN_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Inserts one job run row holding the benchmark bytes (job.Data) next to the bytes
        /// captured during the run (job.RunData), then sets job.Run_Id from the V_JOB_RUN_ID
        /// output. A value that is not a byte array is sent as null because of the as casts.
        /// </summary>
        public static void Insert_Job_Run_Details(FunctionalTestCaseRunModel runResult, BIModel model, IFunctionalTask Task, JobBase job)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_FT_JOB_RUN_DETAILS"))
                {
                    cmd.SetParameter("V_JOB_ID", job.Id);
                    cmd.SetParameter("V_TASK_ID", Task.Id);
                    cmd.SetParameter("V_TASK_RUN_ID", Task.Run_Id);
                    cmd.SetParameter("V_TC_RUN_ID", runResult.Id);
                    cmd.SetParameter("V_TP_ID", runResult.TestplanId);
                    cmd.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.ActualUserName);

                    cmd.SetParameter("V_BM_DATA", job.Data as byte[]);

                    cmd.SetParameter("V_RUN_DATA", job.RunData as byte[]);
                    cmd.SetParameter("V_RUNSTATUS", (int)job.Status);
                    // Missing job times are set to the current local time on the job itself.
                    if (!job.StartTime.HasValue)
                    {
                        job.StartTime = DateTime.Now;
                    }
                    if (!job.EndTime.HasValue)
                    {
                        job.EndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_START_TIME", TreeModelData.Instance.ParseRequestDate(job.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_END_TIME", TreeModelData.Instance.ParseRequestDate(job.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_MESSAGE", job.Message);
                    cmd.SetParameter("V_JOB_RUN_ID", job.Run_Id);

                    cmd.ExecuteNonQuery();

                    // Insert_Data_Rule_Run_Details stores this id as the rule row's job run id,
                    // and Load_TC_Run_JobData later filters rule history by it.
                    job.Run_Id = int.Parse(cmd.GetParameterValue("V_JOB_RUN_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Inserts one rule validation result linked to the job run, task run, test case run and
        /// plan run, then sets VALIDATION.Run_Id from the output parameter. The rule data table is
        /// stored as JSON and read back as a DataTable by Load_TC_Run_JobData.
        /// </summary>
        internal static void Insert_Data_Rule_Run_Details(FunctionalTestCaseRunModel SelectedRunModel, BIModel model, IFunctionalTask Task, JobBase job, DataValidationResults VALIDATION)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_FT_DATA_RULERUN_DETAILS"))
                {
                    cmd.SetParameter("V_RULE_ID", VALIDATION.Id);
                    cmd.SetParameter("V_JOB_RUN_ID", job.Run_Id);
                    cmd.SetParameter("V_TASK_RUN_ID", Task.Run_Id);
                    cmd.SetParameter("V_TC_ID", SelectedRunModel.BenchmarkTestCase.Id);
                    cmd.SetParameter("V_TC_RUN_ID", SelectedRunModel.Id);
                    cmd.SetParameter("V_TESTPLAN_ID", SelectedRunModel.TestplanId);
                    cmd.SetParameter("V_TP_RUN_ID", SelectedRunModel.TestplanRunId);

                    cmd.SetParameter("V_RULE_NAME", VALIDATION.RULE_NAME);
                    cmd.SetParameter("V_RULE_DESC", VALIDATION.RULE_DESC);


                    var jsontypesetting = new JsonSerializerSettings
                    {
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                        TypeNameHandling = TypeNameHandling.Auto
                    };
                    // RULEDATA is serialized with type names. Load_TC_Run_JobData deserializes it
                    // straight into a DataTable.
                    string ruleJson = JsonConvert.SerializeObject(VALIDATION.RULEDATA, jsontypesetting);
                    cmd.SetParameter("V_RULE_DATA", ruleJson);
                    cmd.SetParameter("V_COLUMN_NAME", VALIDATION.COLUMN_NAME);
                    cmd.SetParameter("V_TOTAL_COUNT", VALIDATION.TOTAL_COUNT);
                    cmd.SetParameter("V_FAILED_COUNT", VALIDATION.FAILED_COUNT);
                    cmd.SetParameter("V_TOTAL_QUERY", VALIDATION.TOTAL_COUNT_QUERY);
                    cmd.SetParameter("V_TOTAL_COUNT_QUERY", VALIDATION.TOTAL_COUNT_QUERY);
                    cmd.SetParameter("V_FAILED_COUNT_QUERY", VALIDATION.FAILED_COUNT_QUERY);
                    // PercentageFailed and RUNDURATION are turned into text with the current
                    // culture. The load side parses the percentage with double.Parse, also in the
                    // current culture, so both rely on SetCultureSettings giving the same culture.
                    cmd.SetParameter("V_PERCENTAGE_FAILED", VALIDATION.PercentageFailed.ToString());
                    cmd.SetParameter("V_ERR_RESULTS", VALIDATION.ErrResults);
                    cmd.SetParameter("V_STATUS", VALIDATION.STATUS);
                    if (!Task.StartTime.HasValue)
                    {
                        VALIDATION.STARTTIME = DateTime.Now;
                    }
                    if (!Task.EndTime.HasValue)
                    {
                        VALIDATION.ENDTIME = DateTime.Now;
                    }
                    cmd.SetParameter("V_START_TIME", TreeModelData.Instance.ParseRequestDate(VALIDATION.STARTTIME.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_END_TIME", TreeModelData.Instance.ParseRequestDate(VALIDATION.ENDTIME.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    

                    cmd.SetParameter("V_MESSAGE", VALIDATION.MESSAGE);
                    cmd.SetParameter("V_RUN_DURATION", VALIDATION.RUNDURATION.ToString());
                    cmd.SetParameter("V_RULE_RUN_ID", VALIDATION.Id);

                    cmd.ExecuteNonQuery();

                    // The row's id comes back in V_RULE_RUN_ID and replaces VALIDATION.Run_Id.
                    VALIDATION.Run_Id = int.Parse(cmd.GetParameterValue("V_RULE_RUN_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Loads the test case runs of one plan run. For each it deserializes the test case
        /// snapshot, reads its times, and loads job and rule data per task. The result is sorted by
        /// name with a workbook test case moved to the front, and stored on runHistory.Collection.
        /// A bad row is logged and skipped without losing the others.
        /// </summary>
        public static FunctionalTestCaseRunModelCollection LoadRunTestCases(BIModel model, FunctionalHistoryModel runHistory)
        {
            FunctionalTestCaseRunModelCollection runTCResultCollection = new FunctionalTestCaseRunModelCollection();

            try
            {
                ConfigurationHelper.SetCultureSettings();

                // Missing inputs or an empty repository user name log a fatal message and return
                // an empty collection. On this path runHistory.Collection is left unchanged.
                if (model == null || runHistory == null || model.Repository == null || string.IsNullOrEmpty(model.Repository.UserName))
                {
                    Logger4Net.Write(LogLevel.Fatal, "Input parameters can not be null or empty - LoadRunTestCases");
                    return new FunctionalTestCaseRunModelCollection();
                }

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "GET_FUNCTIONAL_TC_RUN"))
                {
                    cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    cmd.SetParameter("V_TP_ID", runHistory.TP_Id);

                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            try
                            {
                                FunctionalTestCaseRunModel runTCResult = new FunctionalTestCaseRunModel();

                                runTCResult.Id = int.Parse(row["TC_RUN_ID"].ToString());
                                runTCResult.TestplanRunId = runHistory.Id;
                                runTCResult.TestplanId = runHistory.TP_Id;
                                // The TP_RUN_ID from the row overwrites the value assigned from
                                // runHistory two lines above.
                                runTCResult.TestplanRunId = int.Parse(row["TP_RUN_ID"].ToString());
                                runTCResult.Status = (RunStatus)(int.Parse(row["STATUS"].ToString()));
                                runTCResult.RunUser = runHistory.RunUser;
                                runTCResult.RunLog = row["MESSAGE"].ToString();

                                var json = row["TESTCASE_JSON"].ToString();
                                // The same quote un-doubling as in LoadTestCases is applied before
                                // deserializing the snapshot.
                                json = json.Replace("''", "'");
                                runTCResult.BenchmarkTestCase = JsonConvert.DeserializeObject<FunctionalTestCaseModel>(json, new JsonSerializerSettings
                                {
                                    ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                                    TypeNameHandling = TypeNameHandling.Auto,
                                    SerializationBinder = new HistoryModel.TestCaseTypeBinder()

                                });

                                // The times are set only when the column is not DBNull, so runs
                                // still in progress can have no end time.
                                object objVal = row["START_TIME"];
                                if(objVal != System.DBNull.Value)
                                {
                                    runTCResult.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objVal));
                                }

                                objVal = row["END_TIME"];
                                if (objVal != System.DBNull.Value)
                                {
                                    runTCResult.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objVal));
                                    // RunDuration is in seconds and is set only when both times
                                    // exist. For example, a start of 10:00:00 and an end of
                                    // 10:01:30 give 90.
                                    if (runTCResult.StartTime.HasValue)
                                    {
                                        if (runTCResult.EndTime.HasValue)
                                            runTCResult.RunDuration = (runTCResult.EndTime.Value - runTCResult.StartTime.Value).TotalSeconds;
                                    }

                                }

                                if (runTCResult.BenchmarkTestCase != null)
                                {

                                    // The try wraps each task, so one task's failed load is logged
                                    // and the other tasks still get their data.
                                    foreach (IFunctionalTask task in (runTCResult.BenchmarkTestCase as FunctionalTestCaseModel).SelectedTasksCollection)
                                    {
                                        try
                                        {
                                            Load_TC_Run_JobData(task, runTCResult, model);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                    }
                                }

                                runTCResultCollection.Add(runTCResult);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                        }
                    }
                }
                // The collection is rebuilt sorted by Name, like the test case list.
                runTCResultCollection = new FunctionalTestCaseRunModelCollection(runTCResultCollection.OrderBy(o => o.Name).ToList());

                // With more than one result, the first workbook test case is moved to index 0.
                if (runTCResultCollection != null && runTCResultCollection.Count > 1)
                {
                    if (runTCResultCollection.Where(X => (X.BenchmarkTestCase as FunctionalTestCaseModel).IsWorkbookTestCase).Count() > 0)
                    {
                       try
                        {
                            var del_index = runTCResultCollection.IndexOf(runTCResultCollection.Where(X => (X.BenchmarkTestCase as FunctionalTestCaseModel).IsWorkbookTestCase).FirstOrDefault());
                            runTCResultCollection.Move(del_index, 0);
                        }
                        catch(Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // This runs after the catch, so the plan run holds whatever was collected even when
            // loading stopped early.
            runHistory.Collection = runTCResultCollection;

            return runTCResultCollection;
        }

        /// <summary>
        /// Fills job payloads for one task of a test case run, then, for Get tasks, rebuilds the
        /// rule run history of its selected worksheet jobs. The two phases have separate catches,
        /// so the rule phase runs even when the job phase failed. Task here comes from the
        /// BenchmarkTestCase deserialized by LoadRunTestCases, so its Run_Id is whatever that JSON
        /// held.
        /// </summary>
        public static void Load_TC_Run_JobData(IFunctionalTask Task, FunctionalTestCaseRunModel runModel, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "GET_FT_TC_RUN_JOBDATA"))
                {
                    cmd.SetParameter("V_TASK_ID", Task.Id);
                    cmd.SetParameter("V_TASK_RUN_ID", Task.Run_Id);
                    cmd.SetParameter("V_TC_RUN_ID", runModel.Id);
                    cmd.SetParameter("V_TP_RUN_ID", runModel.TestplanRunId);

                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            string JobId = row["JOB_ID"].ToString();

                            // The task is looked up again by id in the run's test case. Since
                            // LoadRunTestCases takes Task from that same collection, this normally
                            // finds the same object.
                            IFunctionalTask iTask = (runModel.BenchmarkTestCase as FunctionalTestCaseModel).
                                SelectedTasksCollection.Where(p => p.Id.Equals(Task.Id)).FirstOrDefault();

                            // Only Switch and Get tasks take run data. Rows belonging to other
                            // task types are read and ignored.
                            switch (iTask.Type)
                            {
                                case FunctionalTaskType.Switch:
                                    SwitchTaskModel switchTask = (SwitchTaskModel)iTask;
                                    JobBase switchJob = switchTask.SubTaskCollection.Where(p => p.Id.Equals(JobId)).FirstOrDefault();
                                    if (switchJob != null)
                                    {
                                        object bmDataVal = row["BM_DATA"];
                                        // A DBNull column leaves the job's current value. A
                                        // non-byte value becomes null because of the as cast.
                                        if (bmDataVal != System.DBNull.Value)
                                        {
                                            switchJob.Data = bmDataVal as byte[];
                                        }
                                        object runDataVal = row["RUN_DATA"];
                                        if (runDataVal != System.DBNull.Value)
                                        {
                                            switchJob.RunData = runDataVal as byte[];
                                        }
                                    }
                                    break;
                                case FunctionalTaskType.Get:
                                    GetTaskModel worksheetTask = (GetTaskModel)iTask;
                                    // For Get tasks the row is matched only against
                                    // SubTaskCollection, not against the worksheet jobs.
                                    JobBase worksheetJob = worksheetTask.SubTaskCollection.Where(p => p.Id.Equals(JobId)).FirstOrDefault();
                                    if (worksheetJob != null)
                                    {
                                        object bmDataVal = row["BM_DATA"];
                                        if (bmDataVal != System.DBNull.Value)
                                        {
                                            worksheetJob.Data = bmDataVal as byte[];
                                        }

                                        object runDataVal = row["RUN_DATA"];
                                        if (runDataVal != System.DBNull.Value)
                                        {
                                            worksheetJob.RunData = runDataVal as byte[];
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

            // Rule run history exists only for Get tasks.
            if (Task.Type.Equals(FunctionalTaskType.Get))
            {
                try
                {
                    ConfigurationHelper.SetCultureSettings();
                    DBManager.AddDatabase(model.Repository);
                    Database db = DBManager.Databases[model.Repository.Display_name];
                    using (DbCommand cmd = DB.CreateProcedure(db, "GET_FT_RULERUN_DATA"))
                    {
                        cmd.SetParameter("V_TASK_RUN_ID", Task.Run_Id);
                        cmd.SetParameter("V_TC_RUN_ID", runModel.Id);
                        cmd.SetParameter("V_TP_RUN_ID", runModel.TestplanRunId);
                        cmd.SetParameter("V_TESTPLAN_ID", runModel.TestplanId);
                        DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];

                        if (dt != null)
                        {
                            // Only selected worksheet jobs are filled. This is the same selection
                            // Save_Worksheet_Rules used when writing their rules.
                            foreach (DataJob worksheetJob in (Task as GetTaskModel).WorksheetTaskcollection.Where(p=>p.IsSelected))
                            {
                                // Rows are matched on the job's Run_Id, the same value
                                // Insert_Data_Rule_Run_Details stored as V_JOB_RUN_ID. A numeric
                                // comparison needs no quotes in the filter.
                                DataRow[] dr = dt.Select("JOB_RUN_ID=" + ((JobBase)worksheetJob).Run_Id);
                                // A fresh collection is created on each call, so repeated loads do
                                // not duplicate entries. A job with no matching rows gets an empty
                                // history.
                                worksheetJob.RulesRunHistory = new ObservableCollection<DataValidationResults>();
                                foreach (DataRow row in dr)
                                {
                                  
                                    DataValidationResults VALIDATION = new DataValidationResults();
                                    VALIDATION.RULE_ID = int.Parse(row["RULE_ID"].ToString());
                                    VALIDATION.Run_Id = int.Parse(row["RULE_RUN_ID"].ToString());
                                    VALIDATION.RULE_NAME = row["RULE_NAME"].ToString();
                                    VALIDATION.RULE_DESC = row["RULE_DESC"].ToString();
                                    VALIDATION.RULE_DESC = row["RULE_DESC"].ToString();
                                    VALIDATION.COLUMN_NAME = row["COLUMN_NAME"].ToString();
                                    VALIDATION.STATUS = row["STATUS"].ToString();
                                    VALIDATION.MESSAGE = row["MESSAGE"].ToString();
                                    VALIDATION.TOTAL_COUNT = int.Parse(row["TOTAL_COUNT"].ToString());
                                    VALIDATION.FAILED_COUNT = int.Parse(row["FAILED_COUNT"].ToString());
                                    VALIDATION.TOTAL_QUERY = row["TOTAL_QUERY"].ToString();
                                    VALIDATION.TOTAL_COUNT_QUERY = row["TOTAL_COUNT_QUERY"].ToString();
                                    VALIDATION.FAILED_COUNT_QUERY = row["FAILED_COUNT_QUERY"].ToString();
                                    VALIDATION.PercentageFailed = (row["PERCENTAGE_FAILED"] != null) ? double.Parse(row["PERCENTAGE_FAILED"].ToString()) : 0;
                                    var json = row["RULE_DATA"].ToString();
                                    // The same quote un-doubling is applied, then the JSON is
                                    // parsed straight into a DataTable without the type binder.
                                    json = json.Replace("''", "'");
                                    VALIDATION.RULEDATA = JsonConvert.DeserializeObject<DataTable>(json, new JsonSerializerSettings
                                    {
                                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                                        TypeNameHandling = TypeNameHandling.Auto,

                                    });

                                    object objVal = row["START_TIME"];
                                    if (objVal != DBNull.Value)
                                    {
                                        // START_TIME and END_TIME are read only when present,
                                        // through the same ParseRequestDate path as the run times.
                                        VALIDATION.STARTTIME = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objVal));
                                    }

                                    objVal = row["END_TIME"];
                                    if (objVal != DBNull.Value)
                                    {
                                        VALIDATION.ENDTIME = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objVal));
                                        VALIDATION.RUNDURATION = (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds;
                                    }
                                    worksheetJob.RulesRunHistory.Add(VALIDATION);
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
        }

        /// <summary>
        /// Loads one history entry per run of the plan, with counters, status and user. Any failure
        /// is logged and returns the entries read so far.
        /// </summary>
        public static FunctionalHistoryModelCollection LoadRunHistory(TestPlan testPlan, BIModel model)
        {
            FunctionalHistoryModelCollection runHistoryCol = new FunctionalHistoryModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);

                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            FunctionalHistoryModel runHistory = new FunctionalHistoryModel();

                            runHistory.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            runHistory.TP_Id = int.Parse(row["TP_ID"].ToString());
                            runHistory.TP_Name = row["TP_NAME"].ToString();
                            // TP_RUNTIME is converted to a string before being handed to
                            // ParseRequestDate, unlike the other times, which go through
                            // Convert.ToDateTime.
                            runHistory.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToString(row["TP_RUNTIME"]));
                            runHistory.RunType = int.Parse(row["TP_TYPE"].ToString());
                            runHistory.Total = int.Parse(row["TOTAL_TC"].ToString());
                            runHistory.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            // The FAILED_TC counter is shown as Warning. The other counters map to
                            // properties of the same meaning.
                            runHistory.Warning = int.Parse(row["FAILED_TC"].ToString());
                            runHistory.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            runHistory.Error = int.Parse(row["ERROR_TC"].ToString());
                            runHistory.Status = (RunStatus)(int.Parse(row["STATUS"].ToString()));
                            runHistory.RunUser = (row["RUN_USER"].ToString());

                            runHistoryCol.Add(runHistory);
                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return runHistoryCol;
        }
        /// <summary>
        /// Deletes one plan run. V_ID holds the run id, and the condition string Selected tells the
        /// shared procedure to delete that run only.
        /// </summary>
        public static void RemoveSelectedTestPlanRun(FunctionalHistoryModel selectedRun, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "DELETE_FT_TESTPLAN_RUNS"))
                {
                    cmd.SetParameter("V_ID", selectedRun.Id);
                    cmd.SetParameter("V_CONDITIONSTRING", "Selected");

                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Deletes every run of a plan through the same procedure. Here V_ID holds the plan id, and
        /// the condition string ALL widens the delete to all of the plan's runs.
        /// </summary>
        public static void RemoveAllTestPlanRuns(TestPlan testPlan, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(db, "DELETE_FT_TESTPLAN_RUNS"))
                {
                    cmd.SetParameter("V_ID", testPlan.Id);
                    cmd.SetParameter("V_CONDITIONSTRING", "ALL");

                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        #endregion
    }
}
