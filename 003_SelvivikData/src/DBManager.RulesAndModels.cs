/*
 * Stores and reads repository metadata: connection-to-group mappings, test plan run counts and
 * jobs, rule data models, rule views and rules. Each method first registers the target repository
 * with AddDatabase, then looks up its Database in Databases by Display_name and runs a named
 * stored procedure through DB with V_-prefixed parameters. Text payloads such as model XML and
 * query SQL travel as UTF-16 byte arrays, encoded with Encoding.Unicode on save and decoded the
 * same way on load. Loaders fill their collections from the first table of a cached data set. All
 * loaders except GetConnectionGroups log errors through Logger4Net and return what they built so
 * far, while the mapping, data model save and delete methods let exceptions reach the caller.
 * LoadAllRules calls GetAllDataModel so that each rule can carry its data model.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Management.Instrumentation;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;

using Selvivik.Entities;

namespace Selvivik.Data {
    #region Public member

    /// <summary>
    /// Abstract static class that drives all Abstract Database Access object.
    /// </summary>
    public static partial class DBManager {

        #region Public methods

        /// <summary>
        /// Inserts one group mapping row per entry in model, each through its own
        /// INSERT_CONN_GROUP_MAPPING call tagged with the connection's Name and Mapping. An empty
        /// list runs no procedure but still registers the repository. No transaction is opened here
        /// and nothing is caught, so an exception on the third of five entries ends the loop after
        /// the first two calls have already run.
        /// </summary>
        public static void SaveConnetionMappings(BIModel biModel, List<AccessGroupsModel> model) {

            // Registers the repository so that the Databases lookup by Display_name on the next
            // line can find it; every method in this file keeps this order.
            AddDatabase(biModel.Repository);

            var db = Databases[biModel.Repository.Display_name];
            foreach (var mapping in model) {
                // The using block disposes the command even when ExecuteNonQuery throws; DB.Close
                // below is reached only when the call succeeds.
                using (var command = DB.CreateProcedure(db, "INSERT_CONN_GROUP_MAPPING")) {
                    command.SetParameter("V_CONNECTION_NAME", biModel.Name);
                    command.SetParameter("V_CONNECTION_MAPPING", biModel.Mapping);
                    command.SetParameter("V_GROUP_ID", mapping.GroupId);
                    command.SetParameter("V_GROUP_NAME", mapping.GroupName);

                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            }
        }

        /// <summary>
        /// Removes the group mappings of one connection with a single DELETE_CONN_GROUP_MAPPING
        /// call; exceptions are not caught here.
        /// </summary>
        public static void DeleteConnetionMappings(BIModel BIModel)
        {
            AddDatabase(BIModel.Repository);

            var db = Databases[BIModel.Repository.Display_name];
                using (var command = DB.CreateProcedure(db, "DELETE_CONN_GROUP_MAPPING")) {
                    // V_CONNECTION_NAME is bound to BIModel.Mapping: the mapping rows keep the name
                    // the connection had when first saved, which is its Mapping, and a rename does
                    // not change them.
                    command.SetParameter("V_CONNECTION_NAME", BIModel.Mapping);
                    command.SetParameter("V_CONNECTION_MAPPING", BIModel.Mapping);

                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            }

        /// <summary>
        /// Returns the groups mapped to a connection, looked up by its Name and Mapping. Nothing is
        /// caught here, so any database or parsing error reaches the caller.
        /// </summary>
        public static AccessGroupsModelCollection GetConnectionGroups(BIModel BIModel) {
            var collection = new AccessGroupsModelCollection();

            AddDatabase(BIModel.Repository);

            var db = Databases[BIModel.Repository.Display_name];
            using (var command = DB.CreateProcedure(db, "GET_CONNECTION_GROUPS")) {
                command.SetParameter("V_CONNECTION_NAME", BIModel.Name);
                command.SetParameter("V_CONNECTION_MAPPING", BIModel.Mapping);

                // Reads the procedure's results into a data set whose table is named Result, and
                // only its first table is used.
                var dataSet = DB.CreateCachedDataSet(command, "Result");
                var dataTable = dataSet.Tables[0];
                if (dataTable != null) {

                    foreach (DataRow dataRow in dataTable.Rows) {
                        // GROUP_ID goes through ToString and int.Parse, so a DBNull value, which
                        // gives an empty string, or non-numeric text throws and fails the whole
                        // call instead of skipping the row.
                        var mapping = new AccessGroupsModel() {
                            GroupId = int.Parse(dataRow["GROUP_ID"].ToString()),
                            GroupName = dataRow["GROUP_NAME"].ToString()
                        };

                        collection.Add(mapping);
                    }
                }
            }

            // The collection is empty when the procedure returns no rows.
            return collection;
        }

        /// <summary>
        /// Returns the number of T_TESTPLAN_RUN rows for the test plan's Id, or 0 when the scalar
        /// comes back null or anything throws. Failures are only logged, so a 0 can mean either no
        /// runs or an error.
        /// </summary>
        public static int GetTestPlanRunCount(TestPlan testPlan, BIModel model)
       
        {
            var count = 0;
            try
            {
                AddDatabase(model.Repository);
                var db = Databases[model.Repository.Display_name];
                using (var command = DB.CreateProcedure(db, "GET_T_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    // The count comes from this ExecuteScalar query, with the Id joined into the
                    // SQL text; for Id 7 the text is SELECT COUNT(*) FROM T_TESTPLAN_RUN WHERE
                    // TP_ID = 7;.
                    var countval = DB.ExecuteScalar(db, "SELECT COUNT(*) FROM T_TESTPLAN_RUN WHERE TP_ID = " + testPlan.Id + ";");
                    if (countval != null)
                    {
                        // Going through ToString then int.Parse accepts whatever numeric type the
                        // provider returns for COUNT(*); a long 3 becomes "3" and then 3.
                        count = int.Parse(countval.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return count;
        }

        /// <summary>
        /// Removes the testPlan Job from the Database
        /// </summary>
        /// <param name="testPlan">TestPlan instance</param>
        /// <param name="job">Job to be removed</param>
        public static void RemoveTestPlanJob(TestPlan testPlan, String job) {
            // testPlan is dereferenced before the try, so a null testPlan throws to the caller
            // instead of being logged.
            var model = testPlan.BIModel;
            try {
                Database db;
               
                    // Both branches run the same DELETE_TP_JOBS call and differ only in which
                    // repository receives it.
                    if (model != null) {
                        AddDatabase(testPlan.BIModel.Repository);

                        db = Databases[testPlan.BIModel.Repository.Display_name];
                        using (var command = DB.CreateProcedure(db, "DELETE_TP_JOBS")) {
                            command.SetParameter("V_JOB_NAME", job);
                            command.ExecuteNonQuery();
                            DB.Close(command);
                        }
                    } else {
                        // With no BIModel on the test plan, the job is deleted from whichever
                        // repository TreeModelData currently has selected.
                        AddDatabase(TreeModelData.Instance.SelectedRepository);

                        db = Databases[TreeModelData.Instance.SelectedRepository.Display_name];
                        using (var command = DB.CreateProcedure(db, "DELETE_TP_JOBS")) {
                            command.SetParameter("V_JOB_NAME", job);
                            command.ExecuteNonQuery();
                            DB.Close(command);
                        }
                    }

                
            } catch (Exception ex) {
                // Any failure, including a missing selected repository, is logged and swallowed,
                // so the caller cannot tell whether the job was removed.
                Logger4Net.WriteException(ex);
            }
        }

        #endregion

        #region Rule Data Model operations

        /// <summary>
        /// Saves the new data model into the Database.
        /// </summary>
        /// <param name="model">Instane of the new model</param>
        public static void SaveDataModel(Repository repository,RuleDataModel model) {
            // Nothing in this method is caught, so a failed insert reaches the caller and the
            // model keeps its old Id.
            AddDatabase(repository);
            var db = Databases[repository.Display_name];
            using (var command = DB.CreateProcedure(db, "INSERT_METADATA_MODEL")) {
                command.SetParameter("V_ID", model.Id);
                // Null or empty XML is stored as a database null. Any other text becomes UTF-16
                // little-endian bytes, two per character, so "AB" becomes 41 00 42 00, which
                // GetDataModel decodes back with the same encoding.
                if (!string.IsNullOrEmpty(model.Model_XML)) {
                    command.SetParameter("V_XML", Encoding.Unicode.GetBytes(model.Model_XML));
                } else {
                    command.SetParameter("V_XML", null);
                }
                // Missing dates are filled in on the model object itself, so the caller sees the
                // timestamps that were sent; dates that are already set are kept.
                if (!model.CreatedDate.HasValue)
                {
                    model.CreatedDate=DateTime.Now;
                }
                if (!model.ModifiedDate.HasValue) {
                    model.ModifiedDate = DateTime.Now;
                }
                command.SetParameter("V_NAME", model.Model_Name);
                command.SetParameter("V_TABLES", model.Model_Tables);
                command.SetParameter("V_CREATED_DATE", model.CreatedDate);
                command.SetParameter("V_UPDATED_DATE", model.ModifiedDate);
                command.SetParameter("V_CREATED_BY", model.Owner_Created);
                command.SetParameter("V_UPDATED_BY", model.Owner_Created);

                command.ExecuteNonQuery();
                // The Id is read back from V_ID after execution, so the procedure's value replaces
                // the one sent in. int.Parse throws if that value is not numeric text, and the
                // exception reaches the caller.
                model.Id = int.Parse(command.GetParameterValue("V_ID").ToString());
                DB.Close(command);
            }
        }

        /// <summary>
        /// Updates the data Model into repository DB.
        /// </summary>
        /// <param name="model">Model that need to be updated.</param>
        public static void UpdateDataModel(Repository repository,RuleDataModel model) {
            // Sends the same fields as SaveDataModel to UPDATE_METADATA_MODEL, keyed by model.Id,
            // and lets exceptions reach the caller.
            AddDatabase(repository);
            var db = Databases[repository.Display_name];
            using (var command = DB.CreateProcedure(db, "UPDATE_METADATA_MODEL")) {
                command.SetParameter("V_ID", model.Id);
                if (!string.IsNullOrEmpty(model.Model_XML)) {
                    command.SetParameter("V_XML", Encoding.Unicode.GetBytes(model.Model_XML));
                } else {
                    command.SetParameter("V_XML", null);
                }
                if (!model.CreatedDate.HasValue) {
                    model.CreatedDate = DateTime.Now;
                }
                // An existing ModifiedDate is sent as it stands; this method fills it only when it
                // has no value and does not refresh it.
                if (!model.ModifiedDate.HasValue) {
                    model.ModifiedDate = DateTime.Now;
                }
                command.SetParameter("V_NAME", model.Model_Name);
                command.SetParameter("V_TABLES", model.Model_Tables);
                command.SetParameter("V_CREATED_DATE", model.CreatedDate);
                command.SetParameter("V_UPDATED_DATE", model.ModifiedDate);
                command.SetParameter("V_CREATED_BY", model.Owner_Created);
                // V_UPDATED_BY takes Owner_updated, so the model's last updater reaches the
                // database through this update.
                command.SetParameter("V_UPDATED_BY", model.Owner_updated);

                // No parameter is read back here, so model.Id is left as it was.
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }

        /// <summary>
        /// Deletes the data model from Repository
        /// </summary>
        /// <param name="modelid">Unique ID of the Model</param>
        public static void DeleteDataModel(Repository repository, int modelid) {
            // Deletes one data model by its integer id; like the other delete methods below, it
            // has no catch.
            AddDatabase(repository);
            var db = Databases[repository.Display_name];
            using (var command = DB.CreateProcedure(db, "DELETE_METADATA_MODEL")) {
                command.SetParameter("V_ID", modelid);
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }


        /// <summary>
        /// Deletes the test suite from Repository
        /// </summary>
        /// <param name="modelid">Unique ID of the test suite</param>
        public static void DeleteTestSuite(Repository repository, int modelid)
        {
            // The id is bound as V_TS_ID, the name DELETE_TESTSUITE expects, rather than the V_ID
            // used for models.
            AddDatabase(repository);
            var db = Databases[repository.Display_name];
            using (var command = DB.CreateProcedure(db, "DELETE_TESTSUITE"))
            {
                command.SetParameter("V_TS_ID", modelid);
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }

        /// <summary>
        /// Rule views are keyed by a string GUID, the same VIEW_GUID that LoadRulesViews reads into
        /// Rule_GUID.
        /// </summary>
        public static void DeleteRuleView(Repository repository, string modelid) {
            AddDatabase(repository);
            var db = Databases[repository.Display_name];
            using (var command = DB.CreateProcedure(db, "DELETE_METADATA_VIEWS")) {
                command.SetParameter("V_GUID", modelid);
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }

        /// <summary>
        /// Takes the integer rule id and passes it under the parameter name V_GUID of
        /// DELETE_METADATA_RULES.
        /// </summary>
        public static void DeleteDataRule(Repository repository, int modelid) {
            AddDatabase(repository);
            var db = Databases[repository.Display_name];
            using (var command = DB.CreateProcedure(db, "DELETE_METADATA_RULES")) {
                command.SetParameter("V_GUID", modelid);
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }

        /// <summary>
        /// Returns the instance of the RuleDataModel instance from the repository
        /// </summary>
        /// <param name="modelid">Unique ID of the model</param>
        /// <returns>RuleDataModel instance</returns>
        public static RuleDataModel GetDataModel(Repository repository, int modelid) {
            // Starting from an empty model means an id with no row, or a failure, still returns a
            // non-null object with default fields.
            RuleDataModel dataModel = new RuleDataModel();
            try {
                // Applies the configured culture settings before any row values are converted.
                ConfigurationHelper.SetCultureSettings();
                AddDatabase(repository);
                var db = Databases[repository.Display_name];
                using (var command = DB.CreateProcedure(db, "GET_METADATA_MODEL")) {
                    command.SetParameter("V_ID", modelid);

                    var dataSet = DB.CreateCachedDataSet(command, "Result");

                    var dataTable = dataSet.Tables[0];
                    if (dataTable != null) {
                        // Each row replaces dataModel, so if several rows come back the last one
                        // wins; with no rows the empty model created above is returned.
                        foreach (DataRow dataRow in dataTable.Rows) {
                            dataModel = new RuleDataModel();
                            dataModel.Id = int.Parse(dataRow["MODEL_ID"].ToString());
                            
                            // A DBNull MODEL column gives an empty string and is skipped. A byte
                            // array's ToString is its type name and is never empty, so stored XML
                            // is always decoded.
                            if (!string.IsNullOrEmpty(dataRow["MODEL"].ToString())) {
                                dataModel.Model_XML = Encoding.Unicode.GetString((byte[])dataRow["MODEL"]); 
                            }

                            var created = dataRow["CREATED_DATE"];
                            if (created != DBNull.Value) {
                                // Dates are set only when the column is not DBNull; otherwise
                                // CreatedDate and ModifiedDate stay without a value.
                                dataModel.CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(created));
                            }

                            var modified = dataRow["UPDATED_DATE"];
                            if (modified != DBNull.Value) {
                                dataModel.ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(modified));
                            }
                            dataModel.Model_Name = dataRow["MODEL_NAME"].ToString();
                            dataModel.Model_Tables = dataRow["MODEL_TABLES"].ToString();
                            dataModel.Owner_Created = dataRow["CREATED_BY"].ToString();
                            dataModel.Owner_updated = dataRow["UPDATED_BY"].ToString();
                        }
                    }
                    DB.Close(command);
                }
            } catch (Exception exception) {
                // Errors are logged and whatever model was built is returned; if a row failed
                // partway, that model is only partly filled.
                Logger4Net.WriteException(exception);
            }
            return dataModel;
        }

        /// <summary>
        /// Returns all the Data model from the repository
        /// </summary>
        /// <returns>List of RuleDataModel instances</returns>
        public static RuleDataModelCollection GetAllDataModel(Repository repository) {
            // The only catch surrounds the whole read, so one bad row, such as a non-numeric
            // MODEL_ID, ends the loop and only the models added before it are returned.
            RuleDataModelCollection instance = new RuleDataModelCollection();
            try {
                ConfigurationHelper.SetCultureSettings();
                AddDatabase(repository);
                var db = Databases[repository.Display_name];
                using (var command = DB.CreateProcedure(db, "GET_ALL_METADATA_MODELS")) {

                    var dataSet = DB.CreateCachedDataSet(command, "Result");

                    var dataTable = dataSet.Tables[0];
                    if (dataTable != null) {
                        foreach (DataRow dataRow in dataTable.Rows) {
                            var dataModel = new RuleDataModel();
                            dataModel.Id = int.Parse(dataRow["MODEL_ID"].ToString());

                            if (!string.IsNullOrEmpty(dataRow["MODEL"].ToString())) {
                                dataModel.Model_XML = Encoding.Unicode.GetString((byte[])dataRow["MODEL"]);
                            }

                            var created = dataRow["CREATED_DATE"];
                            if (created != DBNull.Value) {
                                dataModel.CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(created));
                            }

                            var modified = dataRow["UPDATED_DATE"];
                            if (modified != DBNull.Value) {
                                dataModel.ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(modified));
                            }
                            dataModel.Model_Name = dataRow["MODEL_NAME"].ToString();
                            dataModel.Model_Tables = dataRow["MODEL_TABLES"].ToString();
                            dataModel.Owner_Created = dataRow["CREATED_BY"].ToString();
                            dataModel.Owner_updated = dataRow["UPDATED_BY"].ToString();
                            // Rows are added in the order the procedure returns them; unlike the
                            // rule loaders, this collection is not sorted.
                            instance.Add(dataModel);

                        }
                    }
                    DB.Close(command);
                }
            } catch (Exception exception) {
                Logger4Net.WriteException(exception);
            }
            return instance;
        }
        #endregion

        #region Rules with views

        /// <summary>
        /// Save the rule view model into database 
        /// </summary>
        /// <param name="ruleItem">Rule view to be saved</param>
        /// <param name="repository">Repository holding the views</param>
        public static void SaveRules(RuleItem ruleItem, Repository repository) {
            // On success IsNew becomes false. Any exception is logged and IsNew is set back to
            // true, so callers learn the outcome from IsNew rather than from an exception.
            try {
                ConfigurationHelper.SetCultureSettings();
                AddDatabase(repository);
                var db = Databases[repository.Display_name];
                using (var command = DB.CreateProcedure(db, "INSERT_METADATA_VIEWS")) {
                    command.SetParameter("V_VIEW_GUID", ruleItem.Rule_GUID);
                    command.SetParameter("V_VIEW_NAME", ruleItem.Name);
                    // Missing dates are written back to the rule item, so the caller holds the
                    // values that were saved.
                    if (!ruleItem.Rule_CreatedDate.HasValue) {
                        ruleItem.Rule_CreatedDate = DateTime.Now;
                    }
                    if (!ruleItem.Rule_ModifiedDate.HasValue) {
                        ruleItem.Rule_ModifiedDate = DateTime.Now;
                    }
                    command.SetParameter("V_CREATED_DATE", ruleItem.Rule_CreatedDate);
                    command.SetParameter("V_UPDATED_DATE", ruleItem.Rule_ModifiedDate);
                    // The query is stored as UTF-16 bytes, or null when empty, matching how
                    // LoadRulesViews decodes QUERY_SQL.
                    if (!string.IsNullOrEmpty(ruleItem.Rule_Query)) {
                        command.SetParameter("V_QUERY_SQL", Encoding.Unicode.GetBytes(ruleItem.Rule_Query));
                    } else {
                        command.SetParameter("V_QUERY_SQL", null);
                    }
                    command.SetParameter("V_BI_TOOL", ruleItem.Rule_bitool);
                    command.SetParameter("V_BASE_XMLPATH", ruleItem.Rule_XMLBasePath);
                    // Rule_XML is passed as plain text, unlike the query, which is sent as bytes.
                    command.SetParameter("V_SAMPLE_CONTENT", ruleItem.Rule_XML);
                    command.SetParameter("V_CREATED_BY", ruleItem.Owner_Created);
                    command.SetParameter("V_UPDATED_BY", ruleItem.Owner_updated);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                   
                    // Reached only after ExecuteNonQuery and Close return without throwing.
                    ruleItem.IsNew = false;
                }
            } catch (Exception ex) {
                Logger4Net.WriteException(ex);
                ruleItem.IsNew = true;
            }
        }

        /// <summary>
        /// Sends the same parameters as SaveRules to UPDATE_METADATA_VIEWS, keyed by Rule_GUID.
        /// Errors are logged and swallowed, and IsNew is left untouched.
        /// </summary>
        public static void UpdateRules(RuleItem ruleItem, Repository repository) {
            try {
                ConfigurationHelper.SetCultureSettings();
                AddDatabase(repository);
                var db = Databases[repository.Display_name];
                using (var command = DB.CreateProcedure(db, "UPDATE_METADATA_VIEWS")) {
                    command.SetParameter("V_VIEW_GUID", ruleItem.Rule_GUID);
                    command.SetParameter("V_VIEW_NAME", ruleItem.Name);
                    if (!ruleItem.Rule_CreatedDate.HasValue) {
                        ruleItem.Rule_CreatedDate = DateTime.Now;
                    }
                    if (!ruleItem.Rule_ModifiedDate.HasValue) {
                        ruleItem.Rule_ModifiedDate = DateTime.Now;
                    }
                    command.SetParameter("V_CREATED_DATE", ruleItem.Rule_CreatedDate);
                    command.SetParameter("V_UPDATED_DATE", ruleItem.Rule_ModifiedDate);
                    if (!string.IsNullOrEmpty(ruleItem.Rule_Query)) {
                        command.SetParameter("V_QUERY_SQL", Encoding.Unicode.GetBytes(ruleItem.Rule_Query));
                    } else {
                        command.SetParameter("V_QUERY_SQL", null);
                    }
                    command.SetParameter("V_BI_TOOL", ruleItem.Rule_bitool);
                    command.SetParameter("V_BASE_XMLPATH", ruleItem.Rule_XMLBasePath);
                    command.SetParameter("V_SAMPLE_CONTENT", ruleItem.Rule_XML);
                    command.SetParameter("V_CREATED_BY", ruleItem.Owner_Created);
                    command.SetParameter("V_UPDATED_BY", ruleItem.Owner_updated);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            } catch (Exception ex) {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Loads every rule view in the repository and returns them sorted by name; errors are
        /// logged and the views read so far are still returned.
        /// </summary>
        public static RuleItemCollection LoadRulesViews(Repository repository) {
            RuleItemCollection list = new RuleItemCollection();
            try {
                ConfigurationHelper.SetCultureSettings();
               
                AddDatabase(repository);
                var db = Databases[repository.Display_name];
                using (var command = DB.CreateProcedure(db, "GET_METADATA_VIEWS")) {

                    var dataSet = DB.CreateCachedDataSet(command, "Result");

                    var dataTable = dataSet.Tables[0];
                    if (dataTable != null) {
                        foreach (DataRow dataRow in dataTable.Rows) {
                            var rule = new RuleItem();
                            rule.Rule_GUID = dataRow["VIEW_GUID"].ToString();
                            rule.Name = dataRow["VIEW_NAME"].ToString();

                            var created = dataRow["CREATED_DATE"];
                            if (created != DBNull.Value) {
                                rule.Rule_CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(created));
                            }

                            var modified = dataRow["UPDATED_DATE"];
                            if (modified != DBNull.Value) {
                                rule.Rule_ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(modified));
                            }

                            // QUERY_SQL is compared with DBNull before the byte[] cast; a non-null
                            // value of another type would throw and end the load at that row.
                            var querysql = dataRow["QUERY_SQL"];
                            if (querysql != DBNull.Value) {
                                rule.Rule_Query = Encoding.Unicode.GetString((byte[])querysql);
                            } 
                            rule.Rule_XMLBasePath = dataRow["BASE_XML_PATH"].ToString();
                            rule.Rule_XML = dataRow["SAMPLE_CONTENT"].ToString();
                            rule.Rule_bitool = dataRow["BI_TOOL"].ToString();
                            rule.Owner_Created = dataRow["CREATED_BY"].ToString();
                            rule.Owner_updated = dataRow["UPDATED_BY"].ToString();
                            list.Add(rule);
                        }
                    }
                    DB.Close(command);
                }
            } catch (Exception exception) {
                Logger4Net.WriteException(exception);
            }
            // The sort runs after the catch, so even a partly loaded list comes back ordered by
            // Name. OrderBy is stable, so views with equal names keep their database order.
            list = new RuleItemCollection(list.OrderBy(r => r.Name));
            return list;
        }

        /// <summary>
        /// Loads all the rules from the Database
        /// </summary>
        /// <returns>List of RuleItem instances</returns>
        public static RuleItemCollection LoadAllRules(Repository repository) {
            // Builds every rule with its data model attached, skipping rows that fail to convert,
            // and returns the rules sorted by name.
            RuleItemCollection instance = new RuleItemCollection();
            try {
                ConfigurationHelper.SetCultureSettings();
                // All data models are loaded first from the same repository, so each rule is
                // matched in memory instead of with a query per row. GetAllDataModel logs its own
                // errors, so a failed load leaves affected rules with a null Rule_DataModel.
                var models = GetAllDataModel(repository);
                AddDatabase(repository);
                var db = Databases[repository.Display_name];
                using (var command = DB.CreateProcedure(db, "GET_ALL_METADATA_RULES")) {

                    var dataSet = DB.CreateCachedDataSet(command, "Result");

                    var dataTable = dataSet.Tables[0];
                    if (dataTable != null) {
                        foreach (DataRow dataRow in dataTable.Rows) {
                            var rule = new RuleItem();
                            // This per-row try logs a bad row and moves on to the next; the outer
                            // catch only handles failures around the whole read.
                            try {
                            rule.Id = int.Parse(dataRow["RULE_ID"].ToString());
                            rule.Rule_GUID = dataRow["RULE_GUID"].ToString();
                            rule.Name = dataRow["RULE_NAME"].ToString();
                            rule.Description = dataRow["DESCRIPTION"].ToString();
                            // Only the exact text Y counts as true; y, N, the empty string a
                            // DBNull gives, or any other value all give false.
                            rule.Rule_Is_Active = dataRow["IS_ACTIVE"].ToString()=="Y"?true:false;
                            rule.Rule_Is_Custom= dataRow["IS_CUSTOM"].ToString() == "Y" ? true : false;

                            var noncomplaint = dataRow["NON_COMPLAINT_EX"];
                            // The compliant and non-compliant examples are decoded from UTF-16
                            // bytes only when the column is not DBNull.
                            if (noncomplaint != DBNull.Value) {
                                rule.Rule_NonCompliant = Encoding.Unicode.GetString((byte[])noncomplaint);
                            }
                            var complaint = dataRow["COMPLAINT_EX"];

                            if (complaint != DBNull.Value) {
                                rule.Rule_Compliant = Encoding.Unicode.GetString((byte[])complaint);
                            }

                            var created = dataRow["CREATED_DATE"];
                            if (created != DBNull.Value) {
                                rule.Rule_CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(created));
                            }

                            var modified = dataRow["UPDATED_DATE"];
                            if (modified != DBNull.Value) {
                                rule.Rule_ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(modified));
                            }
                            rule.Rule_type = dataRow["RULE_TYPE"].ToString();

                            // Enum.Parse throws on a value that is not a RuleFailureType name or
                            // number, which skips only that rule; the error is logged and the
                            // other rules still load.
                            rule.Rule_FailureType = (RuleFailureType)Enum.Parse(typeof(RuleFailureType), dataRow["RULE_FAILURE_TYPE"].ToString());
                            rule.Rule_severity = dataRow["RULE_SEVERITY"].ToString();
                            rule.Tag = dataRow["RULE_TAG"].ToString();
                            var querysql = dataRow["RULE_QUERY"];
                            if (querysql != DBNull.Value) {
                                rule.Rule_Query = Encoding.Unicode.GetString((byte[])querysql);
                            }
                            try {
                                // The model Id and RULE_MODEL are compared as text, so model 12
                                // matches "12". FirstOrDefault gives null when nothing matches,
                                // and the empty catch keeps a lookup failure from dropping the
                                // rule.
                                rule.Rule_DataModel = models.Where(r => r.Id.ToString() == dataRow["RULE_MODEL"].ToString()).FirstOrDefault();
                            } catch (Exception) { }
                            rule.Rule_bitool = dataRow["RULE_BI_TOOL"].ToString();
                            rule.Rule_OBJ_TYPE = dataRow["RULE_BI_OBJ_TYPE"].ToString();
                            rule.Owner_Created = dataRow["CREATED_BY"].ToString();
                            rule.Owner_updated = dataRow["UPDATED_BY"].ToString();
                            // A rule is added only after every field above has been set without an
                            // exception.
                            instance.Add(rule);
                            } catch (Exception exception) {
                                Logger4Net.WriteException(exception);
                            }
                        }
                    }
                    DB.Close(command);
                }
            } catch (Exception exception) {
                Logger4Net.WriteException(exception);
            }
            // Sorted after the catch, so a partial result is also ordered by Name, with rules of
            // equal name in the order they were read.
            instance = new RuleItemCollection(instance.OrderBy(r => r.Name));
            return instance;

        }
        #endregion

    }
    #endregion
}
