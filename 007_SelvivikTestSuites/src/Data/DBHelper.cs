/*
 * Static helpers that move test-suite records (suite objects, metadata snapshots, run headers,
 * per-object run results and rule failures) between the entity classes and stored procedures in
 * the repository database of a BIModel. Every database method first registers the repository with
 * DBManager and then looks up the Database by the repository's Display_name, so registration
 * always precedes the lookup. Writers bind entity fields to V_-prefixed parameters and, for
 * inserts, copy the generated id from an output parameter back onto the entity; they log and
 * swallow exceptions. Readers map each result row to an entity, some resolving the row's BI
 * connection, and most list readers re-sort before returning, while two XML helpers turn a
 * DataTable into a string and back.
 */
using System;
using System.Linq;
using System.Text;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System.Data;
using System.Data.Common;

namespace Selvivik.TestSuites.Data
{
    /// <summary>
    /// Holds no state of its own: every method is static and reaches the database through
    /// DBManager's shared Databases registry, and each method registers the repository itself, so
    /// callers need no instance and no particular first call.
    /// </summary>
    public class DBHelper
    {
        /// <summary>
        /// Inserts one suite object under TestSuite.Id through INSERT_TESTSUITE_OBJECTS and writes
        /// the id returned in the V_OBJ_ID output parameter back into model.ts_obj_Id, so the same
        /// instance can then be passed to UpdateTestSuiteObjects or DropTestSuiteObjects. Any
        /// failure, including a null argument, raises inside the try and is only logged, so the
        /// caller sees no error beyond an unchanged id.
        /// </summary>
        public static void SaveTestSuiteObjects(TestPlan TestSuite, BIModel bIModel, TestSuiteObjects model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // The Database used below is read from DBManager.Databases by the repository's
                // Display_name right after this call, which is why every method in the class keeps
                // these two steps in this order.
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];


                using (var result = DB.CreateProcedure(database, "INSERT_TESTSUITE_OBJECTS"))
                {
                    // The suite id comes from the TestSuite argument; every other value comes from
                    // model.
                    result.SetParameter("V_TS_ID", TestSuite.Id);

                    // V_OBJ_ID is both sent and read back: the entity's current id goes in, and
                    // after execution the procedure's value replaces it.
                    result.SetParameter("V_OBJ_ID", model.ts_obj_Id);
                    result.SetParameter("V_OBJ_REF", model.Obj_ref);
                    result.SetParameter("V_NAME", model.Name);
                    result.SetParameter("V_ACTIVE_FLAG", model.Active_flag);
                    // The enum is stored by member name, the form the loaders turn back with
                    // Enum.Parse; renaming an enum member would make rows written earlier fail to
                    // parse on load.
                    result.SetParameter("V_OBJ_TYPE", model.Object_Type.ToString());

                    // The dates and owners are sent exactly as held on the entity; none of the
                    // writers in this class fills them in.
                    result.SetParameter("V_CREATED_DATE", model.CreatedDate);
                    result.SetParameter("V_UPDATED_DATE", model.ModifiedDate);
                    result.SetParameter("V_CREATED_BY", model.Owner_Created);
                    result.SetParameter("V_UPDATED_BY", model.Owner_updated);
                    result.ExecuteNonQuery();
                    // The output value goes through ToString and int.Parse; if the procedure
                    // leaves it DBNull the text is empty, int.Parse throws FormatException, the
                    // catch logs it and ts_obj_Id keeps the value it was sent with.
                    model.ts_obj_Id = int.Parse((result.GetParameterValue("V_OBJ_ID")).ToString());
                    // Closes through DB inside the using block; the command is still disposed when
                    // the block ends if an exception skips this line.
                    DB.Close(result);
                }


            }
            catch (Exception ex)
            {

                // Exceptions end here, so a failed insert is visible only in the log.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Sends the same parameter set as SaveTestSuiteObjects to UPDATE_TESTSUITE_OBJECTS, with
        /// model.ts_obj_Id identifying the existing row; nothing is read back, so the entity is
        /// left exactly as passed in. Errors are logged and swallowed.
        /// </summary>
        public static void UpdateTestSuiteObjects(TestPlan TestSuite, BIModel bIModel, TestSuiteObjects model)
        {

            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];


                using (var result = DB.CreateProcedure(database, "UPDATE_TESTSUITE_OBJECTS"))
                {
                    result.SetParameter("V_TS_ID", TestSuite.Id);

                    result.SetParameter("V_OBJ_ID", model.ts_obj_Id);
                    result.SetParameter("V_OBJ_REF", model.Obj_ref);
                    result.SetParameter("V_NAME", model.Name);
                    result.SetParameter("V_ACTIVE_FLAG", model.Active_flag);
                    result.SetParameter("V_OBJ_TYPE", model.Object_Type.ToString());

                    result.SetParameter("V_CREATED_DATE", model.CreatedDate);
                    result.SetParameter("V_UPDATED_DATE", model.ModifiedDate);
                    result.SetParameter("V_CREATED_BY", model.Owner_Created);
                    result.SetParameter("V_UPDATED_BY", model.Owner_updated);
                    result.ExecuteNonQuery();
                    DB.Close(result);
                }


            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Deletes by object id alone through DELETE_TESTSUITE_OBJECTS; no suite id is sent, so id
        /// must be the ts_obj_Id assigned by SaveTestSuiteObjects. Errors are logged and swallowed.
        /// </summary>
        public static void DropTestSuiteObjects(int id, BIModel model)
        {


            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (var result = DB.CreateProcedure(database, "DELETE_TESTSUITE_OBJECTS"))
                {
                    result.SetParameter("V_OBJ_ID", id);
                    result.ExecuteNonQuery();
                    DB.Close(result);
                }

            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }


        }

        /// <summary>
        /// Reads the object rows of one suite through GET_TESTSUITE_OBJECTS and returns them
        /// ordered by ts_obj_Id. Null inputs give an empty collection after an error log entry;
        /// past that check there is no try block, so a failed cast, a connection error or an
        /// unparsable column value reaches the caller instead of being logged as the writers do.
        /// </summary>
        public static TestSuiteObjectsCollection LoadTestSuiteObjects(TestSuite testPlan, BIModel model)
        {
            ConfigurationHelper.SetCultureSettings();


            TestSuiteObjectsCollection quires = new TestSuiteObjectsCollection();

            // A null suite, model or repository is logged and answered with the empty collection
            // created above, so this path never returns null.
            if (testPlan == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return quires;
            }

            DBManager.AddDatabase(model.Repository);
            Database database = DBManager.Databases[model.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(database, "GET_TESTSUITE_OBJECTS"))
            {

                // The parameter is declared as TestSuite but cast to TestPlan for its Id; an
                // argument that is not a TestPlan at run time throws InvalidCastException here.
                cmd.SetParameter("V_TS_ID", ((TestPlan)testPlan).Id);

                // Only the first table of the returned DataSet is used, and each of its rows
                // becomes one entity.
                DataTable dtQueries = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dtQueries != null)
                {
                    foreach (DataRow row in dtQueries.Rows)
                    {
                        TestSuiteObjects testSuiteobj = new TestSuiteObjects();
                        testSuiteobj.ts_Id = int.Parse(row["TS_ID"].ToString());
                        testSuiteobj.ts_obj_Id = int.Parse(row["TS_OBJ_ID"].ToString());
                        testSuiteobj.Obj_ref = row["OBJ_REF"].ToString();
                        testSuiteobj.Name = row["OBJ_NAME"].ToString();
                        // bool.Parse accepts only the words True or False, in any letter case and
                        // with surrounding whitespace, so ACTIVE_FLAG must come back in that text
                        // form; a value such as 1 throws FormatException and ends the whole load.
                        testSuiteobj.Active_flag = bool.Parse(row["ACTIVE_FLAG"].ToString());
                        // Reverses the ToString used on save; Enum.Parse here is case-sensitive,
                        // so stored names must match the enum members exactly, although a numeric
                        // string would also be accepted.
                        testSuiteobj.Object_Type = (BIModelType)Enum.Parse(typeof(BIModelType), row["OBJ_TYPE"].ToString());
                        // A null CREATED_DATE is skipped, leaving the entity's own default; a
                        // non-null value is converted to DateTime and passed through
                        // ParseRequestDate before it is assigned.
                        var objType = row["CREATED_DATE"];
                        if (objType != DBNull.Value)
                        {
                            testSuiteobj.CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objType));

                        }
                        var modDate = row["UPDATED_DATE"];
                        if (modDate != DBNull.Value)
                        {
                            testSuiteobj.ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(modDate));

                        }
                        // ToString on a DBNull cell gives an empty string, so a missing owner
                        // becomes empty text rather than null.
                        testSuiteobj.Owner_Created = row["CREATED_BY"].ToString();
                        testSuiteobj.Owner_updated = row["UPDATED_BY"].ToString();
                        quires.Add(testSuiteobj);

                    }


                }
                DB.Close(cmd);
            }

            //Sorting in ascending order of TS_OBJ_ID
            quires = new TestSuiteObjectsCollection(quires.OrderBy(r => r.ts_obj_Id));


            // Returns the sorted copy built just above; OrderBy is stable, so rows sharing a
            // ts_obj_Id keep the procedure's order, and ids 7, 3, 5 come back as 3, 5, 7.
            return quires;
        }
        /// <summary>
        /// Reads the metadata snapshot rows of a suite through GET_TESTSUITE_METADATA, one
        /// TestSuiteMetadata per row, and returns them sorted by ts_obj_Id. Like the other entity
        /// loaders it logs and returns an empty collection for null inputs but lets database and
        /// parsing exceptions reach the caller.
        /// </summary>
        public static TestSuiteMetadataCollection LoadTestSuiteMetadata(TestSuite testPlan, BIModel model)
        {
            ConfigurationHelper.SetCultureSettings();


            TestSuiteMetadataCollection quires = new TestSuiteMetadataCollection();

            if (testPlan == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return quires;
            }

            DBManager.AddDatabase(model.Repository);
            Database database = DBManager.Databases[model.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(database, "GET_TESTSUITE_METADATA"))
            {

                cmd.SetParameter("V_TS_ID", ((TestPlan)testPlan).Id);

                DataTable dtQueries = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dtQueries != null)
                {
                    foreach (DataRow row in dtQueries.Rows)
                    {
                        TestSuiteMetadata testSuiteMetadata = new TestSuiteMetadata();
                        testSuiteMetadata.ts_Id = int.Parse(row["TS_ID"].ToString());
                        testSuiteMetadata.ts_obj_Id = int.Parse(row["TS_OBJ_ID"].ToString());
                        // All four id columns go through int.Parse, so a null in any of them turns
                        // into empty text and throws FormatException, aborting the whole load
                        // rather than skipping the row.
                        testSuiteMetadata.ts_run_id = int.Parse(row["TS_RUN_ID"].ToString());
                        testSuiteMetadata.metadata_obj_Id = int.Parse(row["METADATA_OBJ_ID"].ToString());
                        testSuiteMetadata.Obj_ref = row["OBJ_REF"].ToString();
                        testSuiteMetadata.obj_Name = row["OBJ_NAME"].ToString();
                        testSuiteMetadata.obj_Path = row["OBJ_PATH"].ToString();
                        testSuiteMetadata.Rule_type = row["RULE_TYPE"].ToString();
                        testSuiteMetadata.Rule_bitool = row["RULE_BI_TOOL"].ToString();
                        testSuiteMetadata.OBJ_Revision = row["REVISION"].ToString();
                        // CONTENT is copied as text into Content_XML; SaveTestSuiteMetadata and
                        // UpdateTestSuiteMetadata write it back through V_CONTENT.
                        testSuiteMetadata.Content_XML = row["CONTENT"].ToString();
                        testSuiteMetadata.Object_Type = (BIModelType)Enum.Parse(typeof(BIModelType), row["OBJ_TYPE"].ToString());
                        // Convert.ToInt32 on a string rejects empty text just as int.Parse does,
                        // so a null count also ends the load with FormatException.
                        testSuiteMetadata.ViewCount = Convert.ToInt32(row["VIEW_COUNT"].ToString());
                        testSuiteMetadata.DSCount = Convert.ToInt32(row["DATASOURCE_COUNT"].ToString());
                        testSuiteMetadata.ColumnCount = Convert.ToInt32(row["COLUMN_COUNT"].ToString());
                        var objType = row["CREATED_DATE"];
                        if (objType != DBNull.Value)
                        {
                            testSuiteMetadata.CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objType));

                        }
                        var modDate = row["UPDATED_DATE"];
                        if (modDate != DBNull.Value)
                        {
                            testSuiteMetadata.ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(modDate));

                        }
                        testSuiteMetadata.Owner_Created = row["CREATED_BY"].ToString();
                        testSuiteMetadata.Owner_updated = row["UPDATED_BY"].ToString();
                        quires.Add(testSuiteMetadata);

                    }


                }
                DB.Close(cmd);
            }

            //Sorting in ascending order of TS_OBJ_ID
            quires = new TestSuiteMetadataCollection(quires.OrderBy(r => r.ts_obj_Id));


            return quires;
        }

        /// <summary>
        /// Function for Converting Datatable to XML
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string ConvertDatatableToXML(DataTable dt)
        {

            // WriteXml throws when TableName is empty, so an unnamed table gets a generated name
            // first; this renames the caller's table, and that name becomes the element name of
            // each row in the output. A null dt throws here, before the try, and reaches the
            // caller.
            if (string.IsNullOrEmpty(dt.TableName))
            {
                dt.TableName = "Table_" + Guid.NewGuid().ToString();
            }
            // Remains empty unless both the write and the read-back succeed.
            string result = string.Empty;

            try
            {
                System.IO.MemoryStream str = new System.IO.MemoryStream();
                // Only the data is written, without a schema, so ConvertXMLToDatatable reads
                // every column back as text.
                dt.WriteXml(str, true);
                // Writing leaves the stream positioned at its end; rewinding lets the reader
                // return the whole document instead of an empty string.
                str.Seek(0, System.IO.SeekOrigin.Begin);
                // The reader turns the bytes back into text, using UTF-8 when no byte order mark
                // is present.
                System.IO.StreamReader sr = new System.IO.StreamReader(str);
                result = sr.ReadToEnd();

            }
            catch (Exception)
            {

                // Any serialization error is discarded without a log entry and reported only as an
                // empty string.
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Method to execute query and
        /// returns the dataset for given query
        /// </summary>
        /// <param name="db_model"></param>
        /// <param name="query"></param>
        /// <param name="table_name"></param>
        public static DataSet ExecuteTargetQuery(Repository db_model,
      string query, string table_name)
        {
            // Starts as an empty DataSet so that a failure anywhere below still returns a non-null
            // result without tables.
            DataSet ds = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(db_model, true);
                Database database = DBManager.Databases[db_model.Display_name];
                // Runs the query text as given rather than a stored procedure: DB.GetFactory
                // receives the repository's connection string builder, and the factory it returns
                // creates the connection and the command, so the SQL has to suit that provider.
                DbProviderFactory factory = DB.GetFactory(database.ConnectionStringBuilder);
                DbConnection connection = factory.CreateConnection();
                // The connection string and the command timeout both come from the registered
                // Database, so this ad hoc query uses the same settings as the procedure calls.
                connection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
                var cmd = factory.CreateCommand();
                cmd.Connection = connection;
                cmd.CommandText = query;
                cmd.CommandTimeout = database.CommandTimeout;
                // The empty DataSet is replaced only if this call returns; on an exception the
                // caller gets the empty one.
                ds = DB.CreateDataSet(cmd, table_name);

            }
            catch (Exception ex)
            {

                try
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    // Besides logging, the error text is shown in a Telerik RadWindow alert owned
                    // by the main window; Dispatcher.Invoke runs that on the WPF UI thread, so
                    // this method can be called from a background thread. If there is no running
                    // WPF application or main window, the resulting exception is dropped by the
                    // empty catch, and because the log call sits in the same try, a failing log
                    // call also suppresses the alert.
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters(){
                        Content = ex.Message,
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    })));
                }
                catch { }
            }

            return ds;
        }

        /// <summary>
        /// Rewrites an existing metadata row through UPDATE_TS_METADATA_OBJECTS, keyed by
        /// m_obj.metadata_obj_Id; the suite id is taken from m_obj.ts_Id and the BI connection id
        /// from bIModel.Id, so the row is tied to the connection passed in. Nothing is read back
        /// and errors are logged and swallowed.
        /// </summary>
        public static void UpdateTestSuiteMetadata(TestSuite testSuite, BIModel bIModel, TestSuiteMetadata m_obj)
        {

            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];


                using (var result = DB.CreateProcedure(database, "UPDATE_TS_METADATA_OBJECTS"))
                {
                    result.SetParameter("V_METADATA_OBJ_ID", m_obj.metadata_obj_Id);
                    result.SetParameter("V_TS_ID", m_obj.ts_Id);
                    result.SetParameter("V_TS_RUN_ID", m_obj.ts_run_id);
                    result.SetParameter("V_TS_OBJ_ID", m_obj.ts_obj_Id);
                    result.SetParameter("V_OBJ_NAME", m_obj.obj_Name);
                    result.SetParameter("V_OBJ_PATH", m_obj.obj_Path);
                    result.SetParameter("V_OBJ_REF", m_obj.Obj_ref);
                    result.SetParameter("V_OBJ_TYPE", m_obj.Object_Type.ToString());
                    // Rule_type, Rule_bitool, OBJ_Revision and Content_XML are already strings, so
                    // ToString passes them on unchanged; each must be non-null, because ToString
                    // on a null one throws, the catch logs it, and the row is left as it was.
                    result.SetParameter("V_RULE_TYPE", m_obj.Rule_type.ToString());
                    result.SetParameter("V_RULE_BI_TOOL", m_obj.Rule_bitool.ToString());
                    result.SetParameter("V_BI_CONN_ID", bIModel.Id);
                    result.SetParameter("V_REVISION", m_obj.OBJ_Revision.ToString());
                    result.SetParameter("V_CONTENT", m_obj.Content_XML.ToString());
                    result.SetParameter("V_VIEW_COUNT", m_obj.ViewCount);
                    result.SetParameter("V_DATASOURCE_COUNT", m_obj.DSCount);
                    result.SetParameter("V_COLUMN_COUNT", m_obj.ColumnCount);
                    result.SetParameter("V_CREATED_DATE", m_obj.CreatedDate);
                    result.SetParameter("V_UPDATED_DATE", m_obj.ModifiedDate);
                    result.SetParameter("V_CREATED_BY", m_obj.Owner_Created);
                    result.SetParameter("V_UPDATED_BY", m_obj.Owner_updated);
                    result.ExecuteNonQuery();
                    DB.Close(result);
                }


            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Inserts a metadata row with the same twenty parameters as UpdateTestSuiteMetadata and
        /// then copies the V_METADATA_OBJ_ID output into m_obj.metadata_obj_Id, so a later
        /// UpdateTestSuiteMetadata call on the same instance targets the new row.
        /// </summary>
        public static void SaveTestSuiteMetadata(TestSuite testSuite, BIModel bIModel, TestSuiteMetadata m_obj)
        {

            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];


                using (var result = DB.CreateProcedure(database, "INSERT_TS_METADATA_OBJECTS"))
                {
                    result.SetParameter("V_METADATA_OBJ_ID", m_obj.metadata_obj_Id);
                    result.SetParameter("V_TS_ID", m_obj.ts_Id);
                    result.SetParameter("V_TS_RUN_ID", m_obj.ts_run_id);
                    result.SetParameter("V_TS_OBJ_ID", m_obj.ts_obj_Id);
                    result.SetParameter("V_OBJ_NAME", m_obj.obj_Name);
                    result.SetParameter("V_OBJ_PATH", m_obj.obj_Path);
                    result.SetParameter("V_OBJ_REF", m_obj.Obj_ref);
                    result.SetParameter("V_OBJ_TYPE", m_obj.Object_Type.ToString());
                    result.SetParameter("V_RULE_TYPE", m_obj.Rule_type.ToString());
                    result.SetParameter("V_RULE_BI_TOOL", m_obj.Rule_bitool.ToString());
                    result.SetParameter("V_BI_CONN_ID", bIModel.Id);
                    result.SetParameter("V_REVISION", m_obj.OBJ_Revision.ToString());
                    result.SetParameter("V_CONTENT", m_obj.Content_XML.ToString());
                    result.SetParameter("V_VIEW_COUNT", m_obj.ViewCount);
                    result.SetParameter("V_DATASOURCE_COUNT", m_obj.DSCount);
                    result.SetParameter("V_COLUMN_COUNT", m_obj.ColumnCount);
                    result.SetParameter("V_CREATED_DATE", m_obj.CreatedDate);
                    result.SetParameter("V_UPDATED_DATE", m_obj.ModifiedDate);
                    result.SetParameter("V_CREATED_BY", m_obj.Owner_Created);
                    result.SetParameter("V_UPDATED_BY", m_obj.Owner_updated);
                    result.ExecuteNonQuery();
                    // If the output cannot be parsed, the catch logs the error and metadata_obj_Id
                    // keeps the value that was sent.
                    m_obj.metadata_obj_Id = int.Parse((result.GetParameterValue("V_METADATA_OBJ_ID")).ToString());
                    DB.Close(result);
                }


            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }
        }



        /// <summary>
        /// Function for Converting XML to Datatable
        /// </summary>
        /// <param name="xmlstring"></param>
        /// <returns></returns>
        public static DataTable ConvertXMLToDatatable(string xmlstring)
        {
            // The fallback is a new DataTable with no columns, returned when the XML is null,
            // malformed or yields no table.
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                System.IO.StringReader str = new System.IO.StringReader(xmlstring);
                // DTD declarations are ignored and no resolver is set, so the reader never fetches
                // external entities or documents while parsing.
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Ignore, XmlResolver = null };
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(str, settings))
                {
                    // ReadXml infers tables from the element structure; a document produced by
                    // ConvertDatatableToXML yields one table named after the original TableName.
                    ds.ReadXml(reader);
                }
            }
            catch (Exception)
            {
            }

            // Parse errors were swallowed without logging; only the first inferred table is
            // returned and any others in the document are dropped.
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Reads a run summary of the suite through GET_TESTSUITE_LASTRUN_DETAILS. A new
        /// TestSuiteRun is built for each row and replaces the previous one, so with several rows
        /// only the last read survives, and with none the empty instance created first is returned.
        /// Database and parsing exceptions are not caught here.
        /// </summary>
        public static TestSuiteRun LoadTestSuiteLastRunDetails(TestSuite testSuite, BIModel model)
        {
            ConfigurationHelper.SetCultureSettings();


            TestSuiteRun quires = new TestSuiteRun();

            if (testSuite == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return quires;
            }

            DBManager.AddDatabase(model.Repository);
            Database database = DBManager.Databases[model.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(database, "GET_TESTSUITE_LASTRUN_DETAILS"))
            {

                cmd.SetParameter("V_TS_ID", ((TestPlan)testSuite).Id);

                DataTable dtQueries = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dtQueries != null)
                {
                    foreach (DataRow row in dtQueries.Rows)
                    {
                        quires = new TestSuiteRun();
                        quires.TestSuite_Id = int.Parse(row["TS_ID"].ToString());
                        quires.ts_run_id = int.Parse(row["TS_RUN_ID"].ToString());
                        // The column names WORKBOOKS, NEW_VIEWS, DATASOURCES and NEW_COLUMNS
                        // mirror the parameter names written by SaveTestSuiteRun and
                        // UpdateTestSuiteRun, so these three methods change together.
                        quires.New_WorkbookCount = int.Parse(row["WORKBOOKS"].ToString());
                        quires.New_ViewCount = int.Parse(row["NEW_VIEWS"].ToString());
                        quires.New_DSCount = int.Parse(row["DATASOURCES"].ToString());
                        quires.New_ColumnCount = int.Parse(row["NEW_COLUMNS"].ToString());

                        int BI_CONN_ID = int.Parse(row["BI_CONN_ID"].ToString());
                        BIModel userModel = null;
                        // Resolves the row's BI connection: first by id through TreeModelData,
                        // falling back to the suite's own BIModel when that gives null. The chosen
                        // model's Mapping then selects a user collection, and the entry with the
                        // same ActualUserName and UserName is attached; if the collection is null
                        // the run's BIModel stays unset, and if no entry matches FirstOrDefault
                        // sets it to null.
                        userModel = TreeModelData.Instance.GetBIConnection(BI_CONN_ID);
                        if (userModel == null)
                        {
                            // This fallback casts to TestPlan again; if that BIModel is also null,
                            // reading Mapping below throws NullReferenceException, which reaches
                            // the caller.
                            userModel = ((TestPlan)testSuite).BIModel;
                        }
                        BIModelCollection models = TreeModelData.Instance.GetUserCollection(userModel.Mapping);

                        if (models != null)
                        {
                            quires.BIModel = models.Where(u => u.ActualUserName == userModel.ActualUserName && u.UserName == userModel.UserName).FirstOrDefault();
                        }

                        var objType = row["CREATED_DATE"];
                        if (objType != DBNull.Value)
                        {
                            quires.CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objType));

                        }
                        var modDate = row["UPDATED_DATE"];
                        if (modDate != DBNull.Value)
                        {
                            quires.ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(modDate));

                        }
                        quires.Owner_Created = row["CREATED_BY"].ToString();
                        quires.Owner_updated = row["UPDATED_BY"].ToString();
                    }


                }
                DB.Close(cmd);
            }


            return quires;
        }


        /// <summary>
        /// Asks GET_TS_TESTS_RUNID for the value returned in V_TP_RUN_ID for one suite, run and
        /// object. Any failure, such as a null TS_object or an unparsable output, is logged and 0
        /// is returned. Unlike the other database methods here it does not call SetCultureSettings
        /// first.
        /// </summary>
        public static int GetTPRUNID(BIModel bIModel, TestSuiteRunHistory tprunhistory)
        {
            int Returnvalue = 0;
            try
            {

                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];


                using (var result = DB.CreateProcedure(database, "GET_TS_TESTS_RUNID"))
                {
                    result.SetParameter("V_TS_ID", tprunhistory.TestSuite_Id);
                    result.SetParameter("V_TS_RUN_ID", tprunhistory.ts_run_id);
                    result.SetParameter("V_TS_OBJ_ID", tprunhistory.TS_object.ts_obj_Id);
                    // ExecuteNonQuery is enough because the wanted value arrives in an output
                    // parameter rather than a result set.
                    result.ExecuteNonQuery();
                    Returnvalue = int.Parse((result.GetParameterValue("V_TP_RUN_ID")).ToString());

                    DB.Close(result);
                }


            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }

            return Returnvalue;
        }

        /// <summary>
        /// Reads all plan-run rows for tp_id through GET_T_TESTPLAN_RUN and uses only the one whose
        /// TP_RUN_ID equals tp_run_id to fill Status and a summary Message. If no row matches, or
        /// an exception is logged, a fresh TestSuiteRunHistory without those values is returned; if
        /// several rows match, the last one read wins.
        /// </summary>
        public static TestSuiteRunHistory LoadRunHistory(BIModel model, int tp_run_id, int tp_id)
        {
            TestSuiteRunHistory testPlanrunhistory = new TestSuiteRunHistory();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (var cmd = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", tp_id);
                    DataTable dtbaseObjects = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dtbaseObjects != null)
                    {
                        foreach (DataRow row in dtbaseObjects.Rows)
                        {
                            // Every row's TP_RUN_ID is parsed, even for rows that are not wanted,
                            // so one unparsable id anywhere in the table sends the whole read into
                            // the catch.
                            int tp_run_idrecieved = int.Parse(row["TP_RUN_ID"].ToString());

                            if (tp_run_idrecieved == tp_run_id)
                            {
                                // STATUS holds the integer value of TestSuiteStatus; an integer
                                // with no named member still casts without error.
                                testPlanrunhistory.Status = (TestSuiteStatus)int.Parse(row["STATUS"].ToString());
                                var total_tc = int.Parse(row["TOTAL_TC"].ToString());
                                var success_tc = int.Parse(row["SUCCESS_TC"].ToString());
                                var failed_tc = int.Parse(row["FAILED_TC"].ToString());
                                var timeout_tc = int.Parse(row["TIMEOUT_TC"].ToString());
                                var error_tc = int.Parse(row["ERROR_TC"].ToString());
                                // Failures are the sum of failed, timed-out and errored cases.
                                // Example: TOTAL_TC 10, SUCCESS_TC 7, FAILED_TC 1, TIMEOUT_TC 1,
                                // ERROR_TC 1 gives 3 and the message 3- Failures from 10 items.
                                var failures_tc = timeout_tc + error_tc + failed_tc;
                                // Success is judged only by SUCCESS_TC equalling TOTAL_TC, not by
                                // the failure sum, so 10 of 10 gives the success text whatever the
                                // other counters hold, and so does 0 of 0.
                                if (total_tc == success_tc)
                                {
                                    testPlanrunhistory.Message = "Run Completed Successfully";
                                }
                                else
                                {
                                    testPlanrunhistory.Message = failures_tc + "- Failures from " + total_tc + " items";
                                }
                            }
                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }
            return testPlanrunhistory;
        }


        /// <summary>
        /// Records the outcome of one object in one suite run through UPDATE_TS_TESTS_RUN, keyed by
        /// the same three values GetTPRUNID sends (suite id, run id and the object's ts_obj_Id)
        /// plus tp_run_id. Errors are logged and swallowed.
        /// </summary>
        public static void UpdateTestRun(BIModel bIModel, TestSuiteRunHistory r_history, int tp_run_id)
        {

            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];
                using (var result = DB.CreateProcedure(database, "UPDATE_TS_TESTS_RUN"))
                {
                    result.SetParameter("V_TS_ID", r_history.TestSuite_Id);
                    result.SetParameter("V_TS_RUN_ID", r_history.ts_run_id);
                    result.SetParameter("V_TS_OBJ_ID", r_history.TS_object.ts_obj_Id);
                    result.SetParameter("V_TP_RUN_ID", tp_run_id);
                    // Status is read from the object inside the history entry, not from the entry
                    // itself, and sent as its integer value, the same form the loaders in this
                    // class cast back from STATUS columns.
                    result.SetParameter("V_STATUS", (int)r_history.TS_object.Status);
                    result.SetParameter("V_MESSAGE", r_history.Message);
                    result.ExecuteNonQuery();
                }


            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Creates a run header through INSERT_TESTSUITE_RUN and writes the V_TS_RUN_ID output back
        /// into m_obj.ts_run_id. The other run-scoped writers in this class each send a ts_run_id
        /// from their own entity, and this is where a new run's id first becomes known.
        /// </summary>
        public static void SaveTestSuiteRun(TestSuite testSuite, BIModel bIModel, TestSuiteRun m_obj)
        {

            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];


                using (var result = DB.CreateProcedure(database, "INSERT_TESTSUITE_RUN"))
                {
                    result.SetParameter("V_TS_ID", m_obj.TestSuite_Id);
                    result.SetParameter("V_TS_RUN_ID", m_obj.ts_run_id);
                    // m_obj.BIModel must be set: a null BIModel throws on Id, the catch logs it,
                    // and no run is inserted.
                    result.SetParameter("V_BI_CONN_ID", m_obj.BIModel.Id);
                    result.SetParameter("V_WORKBOOKS", m_obj.New_WorkbookCount);
                    result.SetParameter("V_NEW_VIEWS", m_obj.New_ViewCount);
                    result.SetParameter("V_DATASOURCES", m_obj.New_DSCount);
                    result.SetParameter("V_NEW_COLUMNS", m_obj.New_ColumnCount);
                    result.SetParameter("V_CREATED_DATE", m_obj.CreatedDate);
                    result.SetParameter("V_UPDATED_DATE", m_obj.ModifiedDate);
                    result.SetParameter("V_CREATED_BY", m_obj.Owner_Created);
                    result.SetParameter("V_UPDATED_BY", m_obj.Owner_updated);
                    result.ExecuteNonQuery();
                    m_obj.ts_run_id = int.Parse((result.GetParameterValue("V_TS_RUN_ID")).ToString());
                    DB.Close(result);
                }


            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Sends the same parameters as SaveTestSuiteRun to UPDATE_TESTSUITE_RUN with the existing
        /// ts_run_id as key; nothing is read back, and errors are logged and swallowed.
        /// </summary>
        public static void UpdateTestSuiteRun(TestSuite testSuite, BIModel bIModel, TestSuiteRun m_obj)
        {

            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];


                using (var result = DB.CreateProcedure(database, "UPDATE_TESTSUITE_RUN"))
                {
                    result.SetParameter("V_TS_ID", m_obj.TestSuite_Id);
                    result.SetParameter("V_TS_RUN_ID", m_obj.ts_run_id);
                    result.SetParameter("V_BI_CONN_ID", m_obj.BIModel.Id);
                    result.SetParameter("V_WORKBOOKS", m_obj.New_WorkbookCount);
                    result.SetParameter("V_NEW_VIEWS", m_obj.New_ViewCount);
                    result.SetParameter("V_DATASOURCES", m_obj.New_DSCount);
                    result.SetParameter("V_NEW_COLUMNS", m_obj.New_ColumnCount);
                    result.SetParameter("V_CREATED_DATE", m_obj.CreatedDate);
                    result.SetParameter("V_UPDATED_DATE", m_obj.ModifiedDate);
                    result.SetParameter("V_CREATED_BY", m_obj.Owner_Created);
                    result.SetParameter("V_UPDATED_BY", m_obj.Owner_updated);
                    result.ExecuteNonQuery();
                    DB.Close(result);
                }


            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Inserts one rule failure through INSERT_RULE_FAILURES and copies the V_FAILURE_ID output
        /// into m_obj.Failure_id. The failure XML travels as bytes, encoded here with
        /// Encoding.Unicode, and both failure loaders decode the FAILURE_XML column with the same
        /// encoding, so the encoding must change in all four places together.
        /// </summary>
        public static void SaveRuleFailures(TestSuite testSuite, BIModel bIModel, RuleFailures m_obj)
        {

            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];


                using (var result = DB.CreateProcedure(database, "INSERT_RULE_FAILURES"))
                {
                    result.SetParameter("V_FAILURE_ID", m_obj.Failure_id);
                    result.SetParameter("V_TS_ID", m_obj.TestSuite_Id);
                    result.SetParameter("V_TS_RUN_ID", m_obj.ts_run_id);
                    result.SetParameter("V_BI_CONN_ID", m_obj.BIModel.Id);
                    result.SetParameter("V_TS_OBJ_ID", m_obj.ts_obj_id);
                    result.SetParameter("V_RULE_ID", m_obj.Rule_Id);
                    // Encoding.Unicode.GetBytes gives little-endian UTF-16 without a byte order
                    // mark, two bytes per character here, so the text <a/> becomes 8 bytes. A null
                    // or empty FailureXML is passed to SetParameter as null instead.
                    if (!string.IsNullOrEmpty(m_obj.FailureXML))
                    {
                        byte[] bytes = Encoding.Unicode.GetBytes(m_obj.FailureXML);
                        result.SetParameter("V_FAILURE_XML", bytes);

                    }
                    else
                    {
                        result.SetParameter("V_FAILURE_XML", null);
                    }

                    result.SetParameter("V_MESSAGE", m_obj.Message);
                    // Status goes out as its integer value, matching the int.Parse and cast used
                    // when failures are loaded.
                    result.SetParameter("V_STATUS", (int)m_obj.Status);
                    result.SetParameter("V_CREATED_DATE", m_obj.CreatedDate);
                    result.SetParameter("V_UPDATED_DATE", m_obj.ModifiedDate);
                    result.SetParameter("V_CREATED_BY", m_obj.Owner_Created);
                    result.SetParameter("V_UPDATED_BY", m_obj.Owner_updated);
                    result.ExecuteNonQuery();
                    m_obj.Failure_id = int.Parse((result.GetParameterValue("V_FAILURE_ID")).ToString());
                    DB.Close(result);
                }


            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Updates the failure row keyed by m_obj.Failure_id with the same fields and XML encoding
        /// as SaveRuleFailures; the id is not read back, and errors are logged and swallowed.
        /// </summary>
        public static void UpdateRuleFailures(TestSuite testSuite, BIModel bIModel, RuleFailures m_obj)
        {

            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];


                using (var result = DB.CreateProcedure(database, "UPDATE_RULE_FAILURES"))
                {
                    result.SetParameter("V_FAILURE_ID", m_obj.Failure_id);
                    result.SetParameter("V_TS_ID", m_obj.TestSuite_Id);
                    result.SetParameter("V_TS_RUN_ID", m_obj.ts_run_id);
                    result.SetParameter("V_BI_CONN_ID", m_obj.BIModel.Id);
                    result.SetParameter("V_RULE_ID", m_obj.Rule_Id);
                    result.SetParameter("V_TS_OBJ_ID", m_obj.ts_obj_id);
                    if (!string.IsNullOrEmpty(m_obj.FailureXML))
                    {
                        byte[] bytes = Encoding.Unicode.GetBytes(m_obj.FailureXML);
                        result.SetParameter("V_FAILURE_XML", bytes);

                    }
                    else
                    {
                        result.SetParameter("V_FAILURE_XML", null);
                    }

                    result.SetParameter("V_MESSAGE", m_obj.Message);
                    result.SetParameter("V_STATUS", (int)m_obj.Status);
                    result.SetParameter("V_CREATED_DATE", m_obj.CreatedDate);
                    result.SetParameter("V_UPDATED_DATE", m_obj.ModifiedDate);
                    result.SetParameter("V_CREATED_BY", m_obj.Owner_Created);
                    result.SetParameter("V_UPDATED_BY", m_obj.Owner_updated);
                    result.ExecuteNonQuery();
                    DB.Close(result);
                }


            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Loads rule failures through GET_RULE_FAILURES keyed only by the suite id and returns
        /// them in the order the procedure gives, without sorting. It reads the message from
        /// MESSAGE, whereas LoadTestSuiteRuleFailures reads FAILURE_MESSAGE from its own procedure.
        /// </summary>
        public static RuleFailuresCollection LoadRuleFailures(TestSuite testSuite, BIModel model)
        {
            ConfigurationHelper.SetCultureSettings();


            RuleFailuresCollection quires = new RuleFailuresCollection();

            if (testSuite == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return quires;
            }

            DBManager.AddDatabase(model.Repository);
            Database database = DBManager.Databases[model.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(database, "GET_RULE_FAILURES"))
            {

                cmd.SetParameter("V_TS_ID", ((TestPlan)testSuite).Id);

                DataTable dtQueries = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dtQueries != null)
                {
                    foreach (DataRow row in dtQueries.Rows)
                    {
                        RuleFailures testSuitefailures = new RuleFailures();
                        testSuitefailures.TestSuite_Id = int.Parse(row["TS_ID"].ToString());
                        testSuitefailures.Failure_id = int.Parse(row["FAILURE_ID"].ToString());
                        testSuitefailures.ts_run_id = int.Parse(row["TS_RUN_ID"].ToString());
                        testSuitefailures.ts_obj_id = int.Parse(row["TS_OBJ_ID"].ToString());
                        // RULE_ID is kept as text, while the other ids are parsed as integers.
                        testSuitefailures.Rule_Id = row["RULE_ID"].ToString();
                        testSuitefailures.Status = (TestSuiteStatus)int.Parse(row["STATUS"].ToString());
                        int BI_CONN_ID = int.Parse(row["BI_CONN_ID"].ToString());
                        BIModel userModel = null;
                        userModel = TreeModelData.Instance.GetBIConnection(BI_CONN_ID);
                        if (userModel == null)
                        {
                            userModel = ((TestPlan)testSuite).BIModel;
                        }
                        BIModelCollection models = TreeModelData.Instance.GetUserCollection(userModel.Mapping);

                        if (models != null)
                        {
                            testSuitefailures.BIModel = models.Where(u => u.ActualUserName == userModel.ActualUserName && u.UserName == userModel.UserName).FirstOrDefault();
                        }

                        var objType = row["CREATED_DATE"];
                        if (objType != DBNull.Value)
                        {
                            testSuitefailures.CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objType));

                        }
                        var modDate = row["UPDATED_DATE"];
                        if (modDate != DBNull.Value)
                        {
                            testSuitefailures.ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(modDate));

                        }
                        var dxml = row["FAILURE_XML"];
                        if (dxml != DBNull.Value)
                        {
                            // The cell is cast straight to byte[], so FAILURE_XML must come back
                            // as binary, otherwise InvalidCastException ends the load; it is
                            // decoded with Encoding.Unicode, the encoding the two failure writers
                            // use.
                            testSuitefailures.FailureXML = Encoding.Unicode.GetString((byte[])dxml);

                        }
                        testSuitefailures.Message = row["MESSAGE"].ToString();
                        testSuitefailures.Owner_Created = row["CREATED_BY"].ToString();
                        testSuitefailures.Owner_updated = row["UPDATED_BY"].ToString();
                        quires.Add(testSuitefailures);

                    }


                }
                DB.Close(cmd);
            }


            return quires;
        }


        /// <summary>
        /// Returns the column rows for one object of one run and revision from
        /// GET_TESTSUITE_OBJECTS_COLUMNS as the raw first result table, without mapping them to
        /// entities. Unlike the entity loaders, it and the other two workbook loaders catch and log
        /// database errors and then return an empty table with no columns.
        /// </summary>
        public static DataTable LoadWorkbookColumns(TestSuite testPlan, BIModel model, TestSuiteMetadata m_obj)
        {
            ConfigurationHelper.SetCultureSettings();

            DataTable dptColumns = new DataTable();

            if (testPlan == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return dptColumns;
            }
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (var cmd = DB.CreateProcedure(database, "GET_TESTSUITE_OBJECTS_COLUMNS"))
                {

                    cmd.SetParameter("V_TS_ID", ((TestPlan)testPlan).Id);
                    cmd.SetParameter("V_TS_OBJ_ID", m_obj.ts_obj_Id);
                    cmd.SetParameter("V_TS_RUN_ID", m_obj.ts_run_id);
                    // The revision is sent as text, the same form in which the metadata loaders
                    // fill OBJ_Revision, so a TestSuiteMetadata from those loaders can be passed
                    // in as it is.
                    cmd.SetParameter("V_REVISION", m_obj.OBJ_Revision.ToString());

                    dptColumns = DB.CreateCachedDataSet(cmd, "Result").Tables[0];


                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }

            return dptColumns;
        }
        /// <summary>
        /// Same pattern as LoadWorkbookColumns, calling GET_TESTSUITE_OBJECTS_DATASOURCES with the
        /// suite id, object id, run id and revision and returning the first result table unchanged.
        /// </summary>
        public static DataTable LoadWorkbookDataSources(TestSuite testPlan, BIModel model, TestSuiteMetadata m_obj)
        {
            ConfigurationHelper.SetCultureSettings();

            DataTable dptDataSources = new DataTable();

            if (testPlan == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return dptDataSources;
            }
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (var cmd = DB.CreateProcedure(database, "GET_TESTSUITE_OBJECTS_DATASOURCES"))
                {

                    cmd.SetParameter("V_TS_ID", ((TestPlan)testPlan).Id);
                    cmd.SetParameter("V_TS_OBJ_ID", m_obj.ts_obj_Id);
                    cmd.SetParameter("V_TS_RUN_ID", m_obj.ts_run_id);
                    cmd.SetParameter("V_REVISION", m_obj.OBJ_Revision.ToString());

                    dptDataSources = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }

            return dptDataSources;
        }

        /// <summary>
        /// Same pattern as the other two workbook loaders with GET_TESTSUITE_OBJECTS_VIEWS, but the
        /// table is filtered before it is returned so that rows flagged as hidden are left out.
        /// </summary>
        public static DataTable LoadWorkbookViews(TestSuite testPlan, BIModel model, TestSuiteMetadata m_obj)
        {
            ConfigurationHelper.SetCultureSettings();

            DataTable dptViews = new DataTable();

            if (testPlan == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return dptViews;
            }
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (var cmd = DB.CreateProcedure(database, "GET_TESTSUITE_OBJECTS_VIEWS"))
                {

                    cmd.SetParameter("V_TS_ID", ((TestPlan)testPlan).Id);
                    cmd.SetParameter("V_TS_OBJ_ID", m_obj.ts_obj_Id);
                    cmd.SetParameter("V_TS_RUN_ID", m_obj.ts_run_id);
                    cmd.SetParameter("V_REVISION", m_obj.OBJ_Revision.ToString());

                    dptViews = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }

            // Keeps rows whose window_hidden value is not exactly the lowercase text true, so a
            // null cell, True or any other text counts as visible; Field<string> needs the column
            // to exist and hold strings. On the empty failure table no row is inspected, so the
            // missing column is never looked up.
            var visibleRows = dptViews.AsEnumerable()
                     .Where(r => r.Field<string>("window_hidden") != "true");
            // CopyToDataTable throws on an empty sequence, so when all rows are hidden or there
            // were none, Clone returns an empty table that keeps the original columns. Example:
            // rows with window_hidden true, false and null give a two-row table.
            return visibleRows.Any() ? visibleRows.CopyToDataTable() : dptViews.Clone();
        }




        /// <summary>
        /// Lists the run headers of a suite through GET_TESTSUITE_RUNS, resolving each row's BI
        /// connection the same way as LoadTestSuiteLastRunDetails, and returns them with the newest
        /// CreatedDate first.
        /// </summary>
        public static TestSuiteRunCollection LoadTestSuiteRuns(TestSuite testSuite, BIModel model)
        {
            ConfigurationHelper.SetCultureSettings();


            TestSuiteRunCollection runs = new TestSuiteRunCollection();

            if (testSuite == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return runs;
            }

            DBManager.AddDatabase(model.Repository);
            Database database = DBManager.Databases[model.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(database, "GET_TESTSUITE_RUNS"))
            {

                cmd.SetParameter("V_TS_ID", ((TestPlan)testSuite).Id);

                DataTable dtQueries = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dtQueries != null)
                {
                    foreach (DataRow row in dtQueries.Rows)
                    {
                        TestSuiteRun testSruns = new TestSuiteRun();
                        testSruns.TestSuite_Id = int.Parse(row["TS_ID"].ToString());
                        // The count columns that LoadTestSuiteLastRunDetails reads are not read
                        // here, so these entities carry only ids, connection, dates and owners.
                        testSruns.ts_run_id = int.Parse(row["TS_RUN_ID"].ToString());
                        var bi_conn_id = int.Parse(row["BI_CONN_ID"].ToString());
                        BIModel userModel = null;
                        userModel = TreeModelData.Instance.GetBIConnection(bi_conn_id);
                        if (userModel == null)
                        {
                            userModel = ((TestPlan)testSuite).BIModel;
                        }
                        BIModelCollection models = TreeModelData.Instance.GetUserCollection(userModel.Mapping);

                        if (models != null)
                        {
                            testSruns.BIModel = models.Where(u => u.ActualUserName == userModel.ActualUserName && u.UserName == userModel.UserName).FirstOrDefault();
                        }

                        // A run whose CREATED_DATE is null keeps the entity's default date and is
                        // sorted by that value.
                        var objType = row["CREATED_DATE"];
                        if (objType != DBNull.Value)
                        {
                            testSruns.CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objType));

                        }
                        var modDate = row["UPDATED_DATE"];
                        if (modDate != DBNull.Value)
                        {
                            testSruns.ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(modDate));

                        }
                        testSruns.Owner_Created = row["CREATED_BY"].ToString();
                        testSruns.Owner_updated = row["UPDATED_BY"].ToString();
                        runs.Add(testSruns);

                    }


                }
                DB.Close(cmd);
            }

            //Latest runs first
            return new TestSuiteRunCollection(runs.OrderByDescending(r => r.CreatedDate));
        }



        /// <summary>
        /// Loads the metadata rows of one run through GET_TESTSUITE_RUNDETAILS, keyed only by
        /// r_run.ts_run_id, sorted by ts_obj_Id. The mapping matches LoadTestSuiteMetadata except
        /// that CONTENT is not read, so Content_XML stays at the entity's default.
        /// </summary>
        public static TestSuiteMetadataCollection LoadTestSuiteRunDetails(TestSuite testPlan, BIModel model, TestSuiteRun r_run)
        {
            ConfigurationHelper.SetCultureSettings();


            TestSuiteMetadataCollection quires = new TestSuiteMetadataCollection();

            if (testPlan == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return quires;
            }

            DBManager.AddDatabase(model.Repository);
            Database database = DBManager.Databases[model.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(database, "GET_TESTSUITE_RUNDETAILS"))
            {

                // r_run is not part of the null check above, so it must be non-null; a null r_run
                // throws NullReferenceException to the caller.
                cmd.SetParameter("V_TS_RUN_ID", r_run.ts_run_id);

                DataTable dtQueries = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dtQueries != null)
                {
                    foreach (DataRow row in dtQueries.Rows)
                    {
                        TestSuiteMetadata testSuiteMetadata = new TestSuiteMetadata();
                        testSuiteMetadata.ts_Id = int.Parse(row["TS_ID"].ToString());
                        testSuiteMetadata.ts_obj_Id = int.Parse(row["TS_OBJ_ID"].ToString());
                        testSuiteMetadata.ts_run_id = int.Parse(row["TS_RUN_ID"].ToString());
                        testSuiteMetadata.metadata_obj_Id = int.Parse(row["METADATA_OBJ_ID"].ToString());
                        testSuiteMetadata.Obj_ref = row["OBJ_REF"].ToString();
                        testSuiteMetadata.obj_Name = row["OBJ_NAME"].ToString();
                        testSuiteMetadata.obj_Path = row["OBJ_PATH"].ToString();
                        testSuiteMetadata.Rule_type = row["RULE_TYPE"].ToString();
                        testSuiteMetadata.Rule_bitool = row["RULE_BI_TOOL"].ToString();
                        testSuiteMetadata.OBJ_Revision = row["REVISION"].ToString();
                        testSuiteMetadata.Object_Type = (BIModelType)Enum.Parse(typeof(BIModelType), row["OBJ_TYPE"].ToString());
                        testSuiteMetadata.ViewCount = Convert.ToInt32(row["VIEW_COUNT"].ToString());
                        testSuiteMetadata.ColumnCount = Convert.ToInt32(row["COLUMN_COUNT"].ToString());
                        testSuiteMetadata.DSCount = Convert.ToInt32(row["DATASOURCE_COUNT"].ToString());
                        var objType = row["CREATED_DATE"];
                        if (objType != DBNull.Value)
                        {
                            testSuiteMetadata.CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objType));

                        }
                        var modDate = row["UPDATED_DATE"];
                        if (modDate != DBNull.Value)
                        {
                            testSuiteMetadata.ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(modDate));

                        }
                        testSuiteMetadata.Owner_Created = row["CREATED_BY"].ToString();
                        testSuiteMetadata.Owner_updated = row["UPDATED_BY"].ToString();
                        quires.Add(testSuiteMetadata);

                    }


                }
                DB.Close(cmd);
            }

            //Sorting in ascending order of TS_OBJ_ID
            quires = new TestSuiteMetadataCollection(quires.OrderBy(r => r.ts_obj_Id));


            return quires;
        }

        /// <summary>
        /// Loads metadata rows for a suite through GET_TESTSUITE_RUNHISTORY, keyed by suite id,
        /// with the same mapping as LoadTestSuiteRunDetails (CONTENT not read) and the same
        /// ascending ts_obj_Id order; rows from different runs that share an object id stay in
        /// procedure order because OrderBy is stable.
        /// </summary>
        public static TestSuiteMetadataCollection LoadTestSuiteRunHistory(TestSuite testPlan, BIModel model)
        {
            ConfigurationHelper.SetCultureSettings();


            TestSuiteMetadataCollection quires = new TestSuiteMetadataCollection();

            if (testPlan == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return quires;
            }

            DBManager.AddDatabase(model.Repository);
            Database database = DBManager.Databases[model.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(database, "GET_TESTSUITE_RUNHISTORY"))
            {

                cmd.SetParameter("V_TS_ID", ((TestPlan)testPlan).Id);

                DataTable dtQueries = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dtQueries != null)
                {
                    foreach (DataRow row in dtQueries.Rows)
                    {
                        TestSuiteMetadata testSuiteMetadata = new TestSuiteMetadata();
                        testSuiteMetadata.ts_Id = int.Parse(row["TS_ID"].ToString());
                        testSuiteMetadata.ts_obj_Id = int.Parse(row["TS_OBJ_ID"].ToString());
                        testSuiteMetadata.ts_run_id = int.Parse(row["TS_RUN_ID"].ToString());
                        testSuiteMetadata.metadata_obj_Id = int.Parse(row["METADATA_OBJ_ID"].ToString());
                        testSuiteMetadata.Obj_ref = row["OBJ_REF"].ToString();
                        testSuiteMetadata.obj_Name = row["OBJ_NAME"].ToString();
                        testSuiteMetadata.obj_Path = row["OBJ_PATH"].ToString();
                        testSuiteMetadata.Rule_type = row["RULE_TYPE"].ToString();
                        testSuiteMetadata.Rule_bitool = row["RULE_BI_TOOL"].ToString();
                        testSuiteMetadata.OBJ_Revision = row["REVISION"].ToString();
                        testSuiteMetadata.Object_Type = (BIModelType)Enum.Parse(typeof(BIModelType), row["OBJ_TYPE"].ToString());
                        testSuiteMetadata.ViewCount = Convert.ToInt32(row["VIEW_COUNT"].ToString());
                        testSuiteMetadata.ColumnCount = Convert.ToInt32(row["COLUMN_COUNT"].ToString());
                        testSuiteMetadata.DSCount = Convert.ToInt32(row["DATASOURCE_COUNT"].ToString());
                        var objType = row["CREATED_DATE"];
                        if (objType != DBNull.Value)
                        {
                            testSuiteMetadata.CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objType));

                        }
                        var modDate = row["UPDATED_DATE"];
                        if (modDate != DBNull.Value)
                        {
                            testSuiteMetadata.ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(modDate));

                        }
                        testSuiteMetadata.Owner_Created = row["CREATED_BY"].ToString();
                        testSuiteMetadata.Owner_updated = row["UPDATED_BY"].ToString();
                        quires.Add(testSuiteMetadata);

                    }


                }
                DB.Close(cmd);
            }

            //Sorting in ascending order of TS_OBJ_ID
            quires = new TestSuiteMetadataCollection(quires.OrderBy(r => r.ts_obj_Id));


            return quires;
        }
        /// <summary>
        /// Loads the rule failures of one run through GET_TESTSUITE_RULEFAILURES, keyed by
        /// r_run.ts_run_id, and returns them ordered by ts_run_id; when every row carries the same
        /// run id, the stable sort leaves the procedure's order unchanged.
        /// </summary>
        public static RuleFailuresCollection LoadTestSuiteRuleFailures(TestSuite testSuite, BIModel model, TestSuiteRun r_run)
        {
            ConfigurationHelper.SetCultureSettings();


            RuleFailuresCollection quires = new RuleFailuresCollection();

            if (testSuite == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return quires;
            }

            DBManager.AddDatabase(model.Repository);
            Database database = DBManager.Databases[model.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(database, "GET_TESTSUITE_RULEFAILURES"))
            {

                cmd.SetParameter("V_TS_RUN_ID", r_run.ts_run_id);

                DataTable dtQueries = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dtQueries != null)
                {
                    foreach (DataRow row in dtQueries.Rows)
                    {
                        RuleFailures ruleFailures = new RuleFailures();
                        ruleFailures.TestSuite_Id = int.Parse(row["TS_ID"].ToString());
                        ruleFailures.ts_run_id = int.Parse(row["TS_RUN_ID"].ToString());
                        ruleFailures.Rule_Id = row["RULE_ID"].ToString();
                        ruleFailures.ts_obj_id = int.Parse(row["TS_OBJ_ID"].ToString());

                        int BI_CONN_ID = int.Parse(row["BI_CONN_ID"].ToString());
                        BIModel userModel = null;
                        userModel = TreeModelData.Instance.GetBIConnection(BI_CONN_ID);
                        if (userModel == null)
                        {
                            userModel = ((TestPlan)testSuite).BIModel;
                        }
                        BIModelCollection models = TreeModelData.Instance.GetUserCollection(userModel.Mapping);

                        if (models != null)
                        {
                            ruleFailures.BIModel = models.Where(u => u.ActualUserName == userModel.ActualUserName && u.UserName == userModel.UserName).FirstOrDefault();
                        }
                        ruleFailures.Failure_id = int.Parse(row["FAILURE_ID"].ToString());
                        var dxml = row["FAILURE_XML"];
                        if (dxml != DBNull.Value)
                        {
                            ruleFailures.FailureXML = Encoding.Unicode.GetString((byte[])dxml);

                        }
                        // The message comes from FAILURE_MESSAGE here but from MESSAGE in
                        // LoadRuleFailures, so each loader follows the result shape of its own
                        // procedure.
                        ruleFailures.Message = row["FAILURE_MESSAGE"].ToString();
                        ruleFailures.Status = (TestSuiteStatus)int.Parse(row["STATUS"].ToString());
                        var objType = row["CREATED_DATE"];
                        if (objType != DBNull.Value)
                        {
                            ruleFailures.CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(objType));
                        }
                        var modDate = row["UPDATED_DATE"];
                        if (modDate != DBNull.Value)
                        {
                            ruleFailures.ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(modDate));
                        }
                        ruleFailures.Owner_Created = row["CREATED_BY"].ToString();
                        ruleFailures.Owner_updated = row["UPDATED_BY"].ToString();

                        quires.Add(ruleFailures);
                    }
                }
                DB.Close(cmd);
            }

            //Sorting in ascending order of TS_RUN_ID
            quires = new RuleFailuresCollection(quires.OrderBy(r => r.ts_run_id));


            return quires;
        }

        /// <summary>
        /// Builds one history entry per row of GET_TESTSUITE_TESTS_RUNS for the given run, linking
        /// each to the matching object in testSuite.Ts_Tests_collection and setting that object's
        /// Status from the row. The collection must be loaded beforehand; rows whose object is not
        /// in it get a new TestSuiteObjects that carries only the status. Results are sorted by
        /// ts_run_id.
        /// </summary>
        public static TestSuiteRunHistoryCollection LoadTestSuiteTestsRuns(TestSuite testSuite, BIModel model, TestSuiteRun r_run)
        {
            ConfigurationHelper.SetCultureSettings();


            TestSuiteRunHistoryCollection quires = new TestSuiteRunHistoryCollection();

            if (testSuite == null || model == null || model.Repository == null)
            {
                Logger4Net.Write(LogLevel.Error, "Input parameters for LoadPages can not be null.");
                return quires;
            }

            DBManager.AddDatabase(model.Repository);
            Database database = DBManager.Databases[model.Repository.Display_name];

            using (var cmd = DB.CreateProcedure(database, "GET_TESTSUITE_TESTS_RUNS"))
            {

                cmd.SetParameter("V_TS_RUN_ID", r_run.ts_run_id);

                DataTable dtQueries = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dtQueries != null)
                {
                    foreach (DataRow row in dtQueries.Rows)
                    {
                        TestSuiteRunHistory quiresRunHistory = new TestSuiteRunHistory();
                        quiresRunHistory.TestSuite_Id = int.Parse(row["TS_ID"].ToString());
                        quiresRunHistory.ts_run_id = int.Parse(row["TS_RUN_ID"].ToString());
                        quiresRunHistory.TS_object = new TestSuiteObjects();
                        quiresRunHistory.Message = row["TS_RUN_MESSAGE"].ToString();
                        var ts_obj_id = int.Parse(row["TS_OBJ_ID"].ToString());
                        // Matching is by ts_obj_Id; FirstOrDefault takes the first object with
                        // that id and yields null when none has it, which keeps the placeholder
                        // created above.
                        var queryResult = testSuite.Ts_Tests_collection.Where(r => r.ts_obj_Id == ts_obj_id).FirstOrDefault();
                        if (queryResult != null)
                        {
                            quiresRunHistory.TS_object = queryResult;
                        }
                        // When an object was found, this writes to the instance held in
                        // testSuite.Ts_Tests_collection, not a copy, so the suite's own object
                        // shows the status; if several rows point at the same object, all their
                        // entries share it and show the status of the last row read.
                        quiresRunHistory.TS_object.Status = (TestSuiteStatus)int.Parse(row["STATUS"].ToString());

                        quires.Add(quiresRunHistory);
                    }
                }
                DB.Close(cmd);
            }

            //Sorting in ascending order of TS_RUN_ID
            quires = new TestSuiteRunHistoryCollection(quires.OrderBy(r => r.ts_run_id));


            return quires;
        }








    }
}
