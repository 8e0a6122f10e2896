/*
 * Builds and runs the SQL behind a Power BI test-case comparison run and reloads stored results
 * into run models. GeneratePostgresDuplicateQueries turns paired source and target column mappings
 * into two GROUP BY ... HAVING queries. GetDuplicateCount runs those queries through ExceuteQuery
 * against the server repository, and GetDuplicateCountSQLIte runs them through ExceuteSQLLIteQuery
 * against a SQLite file for the test plan and test case; each reduces the two results to one
 * duplicate flag. ExecuteSQLiteQuery and CreateTable use the same database split, and the two Load
 * methods fill run models from stored procedures. Database errors are logged and turned into empty
 * or default results, so callers get no exceptions.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Forms;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel :SelvivikViewModelBase
    {
        /// <summary>
        /// Builds one duplicate-detection query per side, grouping by the join columns so each key
        /// value that occurs more than once comes back as a single row with its count. Both Queries
        /// properties are always set, either to SQL or to empty strings, so callers can Trim them
        /// without a null check.
        /// </summary>
        public Queries GeneratePostgresDuplicateQueries(PBITestCaseBaseRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            Queries queries = new Queries();

            // The *1 builders collect every mapped or join column, while the *2 and *_1 builders
            // collect only join columns. The final queries use the join-only lists whenever those
            // lists are non-empty.
            StringBuilder srcScolmns1 = new StringBuilder("");
            StringBuilder tgtScolmns1 = new StringBuilder("");
            StringBuilder srcScolmns2 = new StringBuilder("");
            StringBuilder tgtScolmns2 = new StringBuilder("");
            StringBuilder srcGroupby = new StringBuilder("");
            StringBuilder tgtGroupby = new StringBuilder("");
            StringBuilder srcGroupby_1 = new StringBuilder("");
            StringBuilder tgtGroupby_1 = new StringBuilder("");



            // These four strings are overwritten on every loop pass. They hold the column
            // expression for the current position, used in both the select list and the GROUP BY.
            string srcString = "";
            string tgtString = "";
            string srcgroupString = "";
            string tgtgrpupString = "";

            // Source and target columns are paired by position. The target collection must have at
            // least as many entries as the source one, or ElementAt throws
            // ArgumentOutOfRangeException.
            for (int cntr = 0; cntr < sourceMappingCollection.Count; cntr++)
            {
                var src = sourceMappingCollection.ElementAt(cntr);
                // Columns that are neither mapped nor join are left out of every list.
                if (src.Is_Mapped || src.Is_Join)
                {
                    // Any type other than DOUBLE, NUMBER, OBJECT or DATETIME is wrapped in TRIM,
                    // so 'AB ' and 'AB' land in the same group. For example, a VARCHAR column CODE
                    // becomes TRIM(A."CODE"), while a NUMBER column ID stays A."ID".
                    if (sourceMappingCollection.ElementAt(cntr).DataType != "DOUBLE" && sourceMappingCollection.ElementAt(cntr).DataType != "NUMBER"
                            && sourceMappingCollection.ElementAt(cntr).DataType != "OBJECT" && sourceMappingCollection.ElementAt(cntr).DataType != "DATETIME")
                    {
                        srcString = "TRIM(A.\"" + sourceMappingCollection.ElementAt(cntr).Column_Name + "\")";
                        srcgroupString = "TRIM(A.\"" + sourceMappingCollection.ElementAt(cntr).Column_Name + "\")";
                    }
                    else
                    {
                        srcString = "A.\"" + sourceMappingCollection.ElementAt(cntr).Column_Name + "\"";
                        srcgroupString = "A.\"" + sourceMappingCollection.ElementAt(cntr).Column_Name + "\"";
                    }


                    // The target side is judged by its own DataType. A pair can therefore be
                    // trimmed on one side and used as-is on the other.
                    if (targetMappingCollection.ElementAt(cntr).DataType != "DOUBLE" && targetMappingCollection.ElementAt(cntr).DataType != "NUMBER"
                            && targetMappingCollection.ElementAt(cntr).DataType != "OBJECT" && targetMappingCollection.ElementAt(cntr).DataType != "DATETIME")
                    {
                        tgtString = "TRIM(B.\"" + targetMappingCollection.ElementAt(cntr).Column_Name + "\")";
                        tgtgrpupString = "TRIM(B.\"" + targetMappingCollection.ElementAt(cntr).Column_Name + "\")";
                    }
                    else
                    {
                        tgtgrpupString = "B.\"" + targetMappingCollection.ElementAt(cntr).Column_Name + "\"";
                        tgtString = "B.\"" + targetMappingCollection.ElementAt(cntr).Column_Name + "\"";
                    }

                    // The comma is placed by loop index, not by whether an earlier column was
                    // appended. The lists therefore follow the source collection's order.
                    if (cntr != 0)
                    {
                        srcScolmns1.Append(",");
                        tgtScolmns1.Append(",");
                        srcGroupby.Append(",");
                        tgtGroupby.Append(",");
                    }

                    // Each alias repeats the bare column name, so the result columns are named
                    // like the table's columns rather than after the TRIM expression.
                    srcScolmns1.Append(srcString + " as \"" + sourceMappingCollection.ElementAt(cntr).Column_Name + "\"");
                    tgtScolmns1.Append(tgtString + " as \"" + targetMappingCollection.ElementAt(cntr).Column_Name + "\"");
                    srcGroupby.Append(srcgroupString);
                    tgtGroupby.Append(tgtgrpupString);
                    // For the join-only lists, an empty builder marks the first entry, which is
                    // written without a leading comma.
                    if (src.Is_Join)
                    {
                        if (string.IsNullOrEmpty(srcScolmns2.ToString()))
                        {
                            srcScolmns2.Append(srcString + " as \"" + sourceMappingCollection.ElementAt(cntr).Column_Name + "\"");
                            srcGroupby_1.Append(srcString);
                        }
                        else
                        {
                            srcScolmns2.Append("," + srcString + " as \"" + sourceMappingCollection.ElementAt(cntr).Column_Name + "\"");
                            srcGroupby_1.Append("," + srcString);
                        }
                        if (string.IsNullOrEmpty(tgtScolmns2.ToString()))
                        {
                            tgtScolmns2.Append(tgtString + " as \"" + targetMappingCollection.ElementAt(cntr).Column_Name + "\"");
                            tgtGroupby_1.Append(tgtString);
                        }
                        else
                        {
                            tgtScolmns2.Append("," + tgtString + " as \"" + targetMappingCollection.ElementAt(cntr).Column_Name + "\"");
                            tgtGroupby_1.Append("," + tgtString);
                        }
                    }
                }
            }

            // With no join column there is no key to group on. Both queries become empty strings,
            // and the duplicate-count methods skip empty queries.
            if (sourceMappingCollection.Where(x => x.Is_Join).Count() > 0)
            {
                // Example: join column ID (NUMBER) on source table S gives: Select A."ID" as "ID",
                // COUNT(*) cnt from S A GROUP BY A."ID" HAVING count(*)>1. The table name is
                // inserted exactly as stored on the model.
                var srcQuery = "Select " + ((string.IsNullOrEmpty(srcScolmns2.ToString())) ? srcScolmns1 : srcScolmns2) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + ((string.IsNullOrEmpty(srcGroupby_1.ToString())) ? srcGroupby : srcGroupby_1) + " HAVING count(*)>1";
                var tgtQuery = "Select " + ((string.IsNullOrEmpty(tgtScolmns2.ToString())) ? tgtScolmns1 : tgtScolmns2) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + ((string.IsNullOrEmpty(tgtGroupby_1.ToString())) ? tgtGroupby : tgtGroupby_1) + " HAVING count(*)>1";

                queries.DuplicateQuerySource = srcQuery;
                queries.DuplicateQueryTarget = tgtQuery;
            }
            else
            {
                queries.DuplicateQuerySource = "";
                queries.DuplicateQueryTarget = "";
            }

            return queries;
        }
        /// <summary>
        /// Runs a query against the SQLite file for this test plan and test case. It reports the
        /// full result row count through rows_count and returns the first MaxRowsCount rows as
        /// DataSet XML. On any failure it returns an empty string and leaves rows_count unchanged.
        /// </summary>
        private string ExecuteSQLiteQuery(string query, int req_row_count, ref int rows_count, int tc_id, int tp_id)
        {
            string xmlResult = string.Empty;
            int cnt = 0;
            // If the MaxRowsCount setting is not an integer, cnt stays 0 and Take(0) later copies
            // no rows into the XML, though rows_count still reflects the real total.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out cnt);

            DataSet resultSet = new DataSet();

                try
                {
                    // There is one database file per test plan and test case. For example, tp_id 3
                    // and tc_id 17 give Database\SelvivikSQLLite3_17.db under the app directory.
                    // New=False means the file is expected to exist already.
                    string dbfilePath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db").ToString();
                    // The same path and connection-string pattern is rebuilt in CreateTable and
                    // ExceuteSQLLIteQuery. All three must change together, or they will point at
                    // different files.
                    string SqlliteDbsource = "Data Source=" + dbfilePath.ToString() + ";Version=3;New=False;Compress=True;";
                    using (System.Data.SQLite.SQLiteConnection newConnection = new System.Data.SQLite.SQLiteConnection(SqlliteDbsource))
                    {
                        using (System.Data.SQLite.SQLiteCommand cmd = newConnection.CreateCommand())
                        {
                            newConnection.Open();
                            cmd.CommandText = query;

                            using (System.Data.SQLite.SQLiteDataAdapter adap = new System.Data.SQLite.SQLiteDataAdapter(cmd))
                            {
                                 // Fill adds the query's result as a table. A statement that
                                 // returns no result set can leave the DataSet with no tables,
                                 // which the checks below handle.
                                 adap.Fill(resultSet);

                                adap.Dispose();
                                try
                                {
                                    newConnection.Close();
                                }
                                catch
                                {
                                }
                            }

                        }
                    }
            }
            catch (Exception ex)
            {
                // Errors are only logged. Execution continues with whatever resultSet holds,
                // usually no tables, which yields an empty string.
                Logger4Net.WriteException(ex);
            }
            if (resultSet.Tables.Count > 0)
            {
                // This is the count before the MaxRowsCount cap, so callers can tell how many rows
                // were left out of the XML.
                rows_count = resultSet.Tables[0].Rows.Count;
            }

            DataSet xmlResultSet = new DataSet();
            var newDataTable = new DataTable();

            if (resultSet.Tables.Count > 0)
            {
                // Clone copies the column schema without rows. Renaming the table to TABLE fixes
                // the element name each row gets in the XML.
                newDataTable = resultSet.Tables[0].Clone();
                newDataTable.TableName = "TABLE";

                // Example: 5000 result rows with MaxRowsCount 1000 gives rows_count 5000 and an
                // XML string holding 1000 rows.
                foreach (var row in resultSet.Tables[0].Rows.Cast<DataRow>().Take(cnt).ToList())
                {
                    newDataTable.ImportRow(row);
                }

                // The table passed through TreeModelData replaces the local one, and that returned
                // table is the one serialized.
                newDataTable = TreeModelData.Instance.GetNullFilledDataTableForXML(newDataTable);
                xmlResultSet.Tables.Add(newDataTable);

                // GetXml writes the data without an inline schema, unlike ConvertDatatableToXML,
                // which embeds one.
                xmlResult = xmlResultSet.GetXml();
            }
            return xmlResult;
        }
        /// <summary>
        /// Runs a DDL statement against the given repository and returns true only when the
        /// statement is judged to have succeeded. Any exception returns false after logging both
        /// the exception and the statement text.
        /// </summary>
        private static bool CreateTable(string srctable_ddl, Repository repository, int tc_id, int tp_id)
        {
            bool isCreated = false;
            try
            {
                // Only SQL Server, Oracle and PostgreSQL repositories go through DBManager. Every
                // other DBType is sent to the SQLite file for this test plan and test case.
                if (repository.DBType == SupportedDBType.SqlServer || repository.DBType == SupportedDBType.Oracle || repository.DBType == SupportedDBType.PostgreSql)
                {
                    // The repository is registered first and then looked up by Display_name. The
                    // lookup relies on that name being the key AddDatabase uses.
                    DBManager.AddDatabase(repository);
                    Database database = DBManager.Databases[repository.Display_name];
                    int id = DB.ExecuteNonQuery(database, srctable_ddl);
                    // On the server path a DDL statement reports -1 rows; a failure inside
                    // ExecuteNonQuery is logged there and returns 0, which leaves isCreated false.
                    if (id == -1)
                    {
                        isCreated = true;
                    }
                }
                else
                {
                    string dbfilePath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db").ToString();
                    string SqlliteDbsource = "Data Source=" + dbfilePath.ToString() + ";Version=3;New=False;Compress=True;";
                    using (System.Data.SQLite.SQLiteConnection cnn = new System.Data.SQLite.SQLiteConnection(SqlliteDbsource))
                    {
                        using (System.Data.SQLite.SQLiteCommand cmd = cnn.CreateCommand())
                        {
                            cnn.Open();
                            cmd.CommandText = srctable_ddl;
                            // On the SQLite path success means only that ExecuteNonQuery returned
                            // without throwing. Its affected-row count is not checked.
                            cmd.ExecuteNonQuery();

                            isCreated = true;

                            try
                            {
                                cnn.Close();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // The DDL is logged alongside the exception so the failing statement can be found
                // in the log.
                Logger4Net.Write(LogLevel.Error, "Unable to create table" + srctable_ddl);
                isCreated = false;
            }

            return isCreated;
        }
        /// <summary>
        /// Serializes a DataTable, including its schema, to an XML string. It returns an empty
        /// string if writing fails.
        /// </summary>
        public static string ConvertDatatableToXML(DataTable dt)
        {
            // DataTable.WriteXml refuses a table with no name. A unique name is therefore
            // assigned, and this changes the caller's table as well.
            if (string.IsNullOrEmpty(dt.TableName))
                dt.TableName = "Table_" + Guid.NewGuid().ToString();
            string strResult = string.Empty;

            try
            {
                var memStream = new System.IO.MemoryStream();
                // WriteSchema embeds the XSD ahead of the data, so column types can be restored
                // when the XML is read back.
                dt.WriteXml(memStream, XmlWriteMode.WriteSchema);
                // The stream must be rewound after writing, or ReadToEnd starts at the end and
                // returns nothing.
                memStream.Seek(0, System.IO.SeekOrigin.Begin);
                var reader = new System.IO.StreamReader(memStream);
                strResult = reader.ReadToEnd();
            }
            catch (Exception)
            {
                strResult = "";
            }
            return strResult;
        }
        /// <summary>
        /// Runs SQL against the SQLite file for the given test plan and test case and returns the
        /// raw DataSet. On failure the DataSet normally has no tables, because errors are logged
        /// rather than thrown.
        /// </summary>
        public static DataSet ExceuteSQLLIteQuery(PBITestCaseBaseRunModel runModel, string sql, int tc_id, int tp_id)
        {
            DataSet resultSet = new DataSet();

            try
            {
                // Culture settings are applied before the query so that parsing and formatting
                // during Fill follow the configured culture.
                ConfigurationHelper.SetCultureSettings();
                string dbfilePath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db").ToString();
                string SqlliteDbsource = "Data Source=" + dbfilePath.ToString() + ";Version=3;New=False;Compress=True;";
                using (System.Data.SQLite.SQLiteConnection newConnection = new System.Data.SQLite.SQLiteConnection(SqlliteDbsource))
                {
                    using (System.Data.SQLite.SQLiteCommand cmd = newConnection.CreateCommand())
                    {
                        newConnection.Open();
                        cmd.CommandText = sql;

                        using (System.Data.SQLite.SQLiteDataAdapter adap = new System.Data.SQLite.SQLiteDataAdapter(cmd))
                        {
                            adap.Fill(resultSet);


                            adap.Dispose();
                            try
                            {
                                newConnection.Close();
                            }
                            catch
                            {
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // Callers see a failed query only as an empty result. GetDuplicateCountSQLIte
                // treats it as finding no duplicates.
                Logger4Net.WriteException(ex);
            }

            return resultSet;
        }
        /// <summary>
        /// Reports whether either side's duplicate query returns at least one row when run against
        /// the SQLite file. It is true if source, target or both have duplicates.
        /// </summary>
        private bool GetDuplicateCountSQLIte(PBITestCaseBaseRunModel run_model, Queries dupQueries, int tc_id, int tp_id)
        {
            int sourceCnt = 0;
            int targetCnt = 0;
            // Trim requires a non-null query. GeneratePostgresDuplicateQueries always sets both
            // properties, using an empty string when there is no join column, and empty queries
            // are skipped here.
            if (!string.IsNullOrEmpty(dupQueries.DuplicateQuerySource.Trim()))
            {
                DataSet source_result_set = ExceuteSQLLIteQuery(run_model, dupQueries.DuplicateQuerySource, tc_id, tp_id);
                if (source_result_set.Tables.Count > 0 && source_result_set.Tables[0].Rows.Count > 0)
                {
                    // This counts duplicate key groups, not duplicate rows. If key 5 appears three
                    // times and key 9 twice, the HAVING query returns two rows, so sourceCnt is 2.
                    sourceCnt = source_result_set.Tables[0].Rows.Count;
                }
            }

            if (!string.IsNullOrEmpty(dupQueries.DuplicateQueryTarget.Trim()))
            {
                DataSet target_result_set = ExceuteSQLLIteQuery(run_model, dupQueries.DuplicateQueryTarget, tc_id, tp_id);
                if (target_result_set.Tables.Count > 0 && target_result_set.Tables[0].Rows.Count > 0)
                {
                    targetCnt = target_result_set.Tables[0].Rows.Count;
                }
            }


            // Only zero versus non-zero matters here. The group counts themselves are not
            // returned.
            if (sourceCnt > 0 || targetCnt > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Runs SQL against the repository of the run model's BI model, registering it with
        /// DBManager first. It returns an empty DataSet if anything fails.
        /// </summary>
        public static DataSet ExceuteQuery(TestPlan testPlan, PBITestCaseBaseRunModel runModel, string sql)
        {
            DataSet resultSet = new DataSet();

            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(runModel.Model.BIModel.Repository);
                Database database = DBManager.Databases[runModel.Model.BIModel.Repository.Display_name];
                // The result table is named Table. Callers read it by index, so the name does not
                // matter to them.
                resultSet = DB.CreateDataSet(database, sql, "Table");

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return resultSet;
        }
        /// <summary>
        /// Same decision as GetDuplicateCountSQLIte, but both queries run on the server repository
        /// through ExceuteQuery, which is passed this instance's Test_Plan rather than one taken
        /// from run_model.
        /// </summary>
        private bool GetDuplicateCount(PBITestCaseBaseRunModel run_model, Queries dupQueries)
        {
            int sourceCnt = 0;
            int targetCnt = 0;
            if (!string.IsNullOrEmpty(dupQueries.DuplicateQuerySource.Trim()))
            {
                // A failed query gives an empty DataSet. That side then counts as 0 and cannot
                // make the result true.
                DataSet source_result_set = ExceuteQuery(Test_Plan, run_model, dupQueries.DuplicateQuerySource);
                if (source_result_set.Tables.Count > 0 && source_result_set.Tables[0].Rows.Count > 0)
                {
                    sourceCnt = source_result_set.Tables[0].Rows.Count;
                }
            }

            if (!string.IsNullOrEmpty(dupQueries.DuplicateQueryTarget.Trim()))
            {
                DataSet target_result_set = ExceuteQuery(Test_Plan, run_model, dupQueries.DuplicateQueryTarget);
                if (target_result_set.Tables.Count > 0 && target_result_set.Tables[0].Rows.Count > 0)
                {
                    targetCnt = target_result_set.Tables[0].Rows.Count;
                }
            }


            if (sourceCnt > 0 || targetCnt > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        #region POWER BI

        /// <summary>
        /// Fills the passed run model in place with counts and result data returned by a stored
        /// procedure for its run id and test case id, and returns that same instance. On invalid
        /// input or any error, the model comes back with whatever had been set so far.
        /// </summary>
        public static PBITestCaseBaseRunModel LoadRunTestCases_Json(BIModel model, PBITestCaseBaseRunModel runModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // A repository with no UserName counts as invalid input. The model is returned
                // untouched with only a warning logged.
                if (model == null || runModel == null ||
                   model.Repository == null || string.IsNullOrEmpty(model.Repository.UserName))
                {
                    Logger4Net.Write(LogLevel.Warn, "Input parameters can not be null or empty - LoadRunTestCases");
                    return runModel;
                }

                // The procedure runs against the current work schema from TreeModelData, not
                // against model.Repository, which is only checked for validity above.
                DBManager.AddDatabase(TreeModelData.Instance.CurrentWorkschema);
                Database database = DBManager.Databases[TreeModelData.Instance.CurrentWorkschema.Display_name];

                using (var cmd = DB.CreateProcedure(database, "GET_POWERBI_DATA_ITEMS_RUN_VISUAL"))
                {
                    cmd.SetParameter("V_RUN_ID", runModel.Tc_RunId);
                    cmd.SetParameter("V_ID", runModel.Model.Test_CaseId);

                    // Tables[0] throws if the procedure returns no result set. The outer catch
                    // logs that, and the model is returned unchanged.
                    DataTable runInfoTable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];

                    if (runInfoTable != null)
                    {
                        // Every returned row writes into the same model, so with several rows the
                        // last row's parsable values win.
                        foreach (DataRow dr in runInfoTable.Rows)
                        {
                            // Each count is parsed in its own try block. A NULL or non-numeric
                            // value leaves that count at its previous value without affecting the
                            // other fields.
                            try
                            {
                                runModel.ONLY_IN_SRC_Count = int.Parse(dr["ONLY_IN_SRC_CNT"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                runModel.ONLY_IN_TGT_Count = int.Parse(dr["ONLY_IN_TGT_CNT"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                runModel.KEY_DATA_DIFF_Count = int.Parse(dr["DATA_DIFF_CNT"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                runModel.MATCHED_VAL_Count = int.Parse(dr["MATCHED_DATA_CNT"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                runModel.DUPLICATE_SOURCE_CNT = int.Parse(dr["DUPLICATE_SOURCE_CNT"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                runModel.DUPLICATE_TARGET_CNT = int.Parse(dr["DUPLICATE_TARGET_CNT"].ToString());
                            }
                            catch
                            {
                            }
                            // The DataRow indexer throws for a column the result set lacks. That
                            // ends the whole load through the outer catch, keeping only the fields
                            // already set.
                            string ONLY_IN_SRC_DATA = dr["ONLY_SRC_DATA"].ToString();

                            // An empty value, including a DB NULL, which ToString turns into an
                            // empty string, keeps the model's existing data rather than clearing
                            // it.
                            if (!string.IsNullOrEmpty(ONLY_IN_SRC_DATA))
                            {
                                runModel.ONLY_IN_SRC_Data = ONLY_IN_SRC_DATA;
                            }
                            string ONLY_IN_TGT_DATA = dr["ONLY_TGT_DATA"].ToString();
                            if (!string.IsNullOrEmpty(ONLY_IN_TGT_DATA))
                            {
                                runModel.ONLY_IN_TGT_Data = ONLY_IN_TGT_DATA;
                            }
                            string MATCHED_DATA = dr["MATCHED_DATA"].ToString();
                            if (!string.IsNullOrEmpty(MATCHED_DATA))
                            {
                                runModel.MATCHED_VAL_Data = MATCHED_DATA;
                            }
                            string DIFF_DATA = dr["DIFF_DATA"].ToString();
                            if (!string.IsNullOrEmpty(DIFF_DATA))
                            {
                                runModel.KEY_DATA_DIFF_Data = DIFF_DATA;
                            }
                            string DUPLICATE_SOURCE_DATA = dr["DUP_SRC_DATA"].ToString();
                            if (!string.IsNullOrEmpty(DUPLICATE_SOURCE_DATA))
                            {
                                runModel.DUPLICATE_SOURCE_DATA = DUPLICATE_SOURCE_DATA;
                            }
                            string DUPLICATE_TARGET_DATA = dr["DUP_TGT_DATA"].ToString();
                            if (!string.IsNullOrEmpty(DUPLICATE_TARGET_DATA))
                            {
                                runModel.DUPLICATE_TARGET_DATA = DUPLICATE_TARGET_DATA;
                            }
                        }
                    }
                    // The command is closed explicitly inside the using block, after all rows have
                    // been read.
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return runModel;
        }
        /// <summary>
        /// Reads one stored test-case run, selected by run id and test plan id, into a new run
        /// model. A fresh default model is returned when the input is invalid, and a partly filled
        /// one when loading fails part way.
        /// </summary>
        public static PBITestCaseBaseRunModel LoadRunTestCases_RELOAD(BIModel model, PBITestCaseBaseRunModel runHistory)
        {
            // The new model is created before validation, so the early return hands back an empty
            // model rather than null.
            PBITestCaseBaseRunModel runModel = new PBITestCaseBaseRunModel();

            try
            {
                ConfigurationHelper.SetCultureSettings();
                if (model == null || runHistory == null ||
                    model.Repository == null || string.IsNullOrEmpty(model.Repository.UserName))
                {
                    Logger4Net.Write(LogLevel.Warn, "Input parameters can not be null or empty - LoadRunTestCases");
                    return runModel;
                }

            
                // Unlike LoadRunTestCases_Json, this reads from the BI model's own repository.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (var cmd = DB.CreateProcedure(database, "GET_T_POWERBI_RUN_TESTCASE"))
                {
                    cmd.SetParameter("V_TC_RUN_ID", runHistory.TcRunId);

                    cmd.SetParameter("V_TP_ID", runHistory.Test_Plan.Id);

                    DataTable runInfoTable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];

                    if (runInfoTable != null)
                    {
                        foreach (DataRow dr in runInfoTable.Rows)
                        {
                            // These three columns are parsed without a local try. A NULL or
                            // non-numeric value jumps to the outer catch, and the remaining
                            // columns and rows are skipped.
                            runModel.TcRunId = int.Parse(dr["TC_RUN_ID"].ToString());
                            runModel.TestplanRunId = int.Parse(dr["TP_RUN_ID"].ToString());
                            runModel.RunStatus = (RunStatus)int.Parse(dr["RUN_STATUS"].ToString());

                            object sourceData = dr["RESULT_DATA"];
                            if (sourceData != DBNull.Value)
                            {
                                runModel.TargetData = (byte[])sourceData;
                                // The raw bytes are kept, and a string copy is decoded with the
                                // platform default encoding. The query columns further down are
                                // decoded as UTF-8 instead.
                                runModel.targetdataString = Encoding.Default.GetString((byte[])sourceData);
                            }

                            object startTime = dr["START_TIME"];
                            if (startTime != DBNull.Value)
                            {
                                runModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(startTime));
                            }

                            object endTime = dr["END_TIME"];
                            if (endTime != DBNull.Value)
                            {
                                runModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(endTime));
                            }

                            object message = dr["MESSAGE"];
                            // A database NULL arrives as DBNull, never as null. Its ToString gives
                            // an empty string, so Message is empty rather than null.
                            runModel.Message = (message == null) ? string.Empty : message.ToString();

                            object benchmarkStartTime = dr["BENCHMARK_STARTTIME"];
                            if (benchmarkStartTime != DBNull.Value)
                            {
                                runModel.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(benchmarkStartTime));
                            }

                            object benchmarkEndTime = dr["BENCHMARK_ENDTIME"];
                            if (benchmarkEndTime != DBNull.Value)
                            {
                                runModel.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(benchmarkEndTime));
                            }

                            object benchmarkData = dr["BENCHMARK_DATA"];
                            if (benchmarkData != DBNull.Value)
                            {
                                runModel.BenchmarkData = (byte[])benchmarkData;
                                // Any stored benchmark bytes set BenchmarkResult to a fixed
                                // message taken from the shared message collection. The text does
                                // not depend on the benchmark data itself.
                                runModel.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            }

                            // DIFFERENCES holds an integer cast straight to RunStatus. As with the
                            // columns above, a bad value aborts the rest of the load.
                            runModel.Differences = (RunStatus)int.Parse(dr["DIFFERENCES"].ToString());
                            try
                            {
                                // Enum.Parse accepts either a member name or its numeric text.
                                // Anything else, including NULL, falls back to BIModelType.ALL.
                                runModel.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), dr["MODEL_TYPE"].ToString());
                            }
                            catch
                            {
                                runModel.ModelType = BIModelType.ALL;
                            }
                            try
                            {
                                // bool.Parse accepts only "True" or "False", in any letter case. A
                                // value such as 1, or a NULL, falls back to false.
                                runModel.IgnoreDataDifferences = bool.Parse(dr["IGNORE_DATA_DIFF"].ToString());
                            }
                            catch
                            {
                                runModel.IgnoreDataDifferences = false;
                            }

                            try
                            {
                                // Each status is parsed separately. An unparsable value leaves
                                // that status at the new model's default.
                                runModel.ONLY_IN_SRC_STATUS = (RunStatus)int.Parse(dr["ONLY_IN_SRC_STATUS"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                runModel.ONLY_IN_TGT_STATUS = (RunStatus)int.Parse(dr["ONLY_IN_TGT_STATUS"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                runModel.KEY_DATA_DIFF_STATUS = (RunStatus)int.Parse(dr["DATA_DIFF_STATUS"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                runModel.MATCHED_VAL_STATUS = (RunStatus)int.Parse(dr["MATCHED_DATA_STATUS"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                runModel.DUPLICATE_SOURCE_STATUS = (RunStatus)int.Parse(dr["DUPLICATE_SOURCE_STATUS"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                runModel.DUPLICATE_TARGET_STATUS = (RunStatus)int.Parse(dr["DUPLICATE_TARGET_STATUS"].ToString());
                            }
                            catch
                            {
                            }
                            try
                            {
                                runModel.ONLY_IN_SRC_Count = int.Parse(dr["ONLY_IN_SRC_CNT"].ToString());
                            }
                            catch
                            {

                            }
                            try
                            {
                                runModel.ONLY_IN_TGT_Count = int.Parse(dr["ONLY_IN_TGT_CNT"].ToString());
                            }
                            catch
                            {

                            }
                            try
                            {
                                runModel.KEY_DATA_DIFF_Count =int.Parse(dr["DATA_DIFF_CNT"].ToString());
                            }
                            catch
                            {

                            }
                            try
                            {
                                runModel.MATCHED_VAL_Count= int.Parse(dr["MATCHED_DATA_CNT"].ToString());
                            }
                            catch
                            {

                            }
                            try
                            {
                                runModel.DUPLICATE_SOURCE_CNT = int.Parse(dr["DUPLICATE_SOURCE_CNT"].ToString());
                            }
                            catch
                            {

                            }
                            try
                            {
                                runModel.DUPLICATE_TARGET_CNT = int.Parse(dr["DUPLICATE_TARGET_CNT"].ToString());
                            }
                            catch
                            {

                            }

                            // The data column names here differ from those read by
                            // LoadRunTestCases_Json (ONLY_IN_SRC_DATA versus ONLY_SRC_DATA,
                            // DATA_DIFF_DATA versus DIFF_DATA, DUPLICATE_SOURCE_DATA versus
                            // DUP_SRC_DATA). Each loader must match its own procedure.
                            string ONLY_IN_SRC_DATA = dr["ONLY_IN_SRC_DATA"].ToString();

                            if (!string.IsNullOrEmpty(ONLY_IN_SRC_DATA))
                            {
                                runModel.ONLY_IN_SRC_Data = ONLY_IN_SRC_DATA;
                            }
                            string ONLY_IN_TGT_DATA = dr["ONLY_IN_TGT_DATA"].ToString();
                            if (!string.IsNullOrEmpty(ONLY_IN_TGT_DATA))
                            {
                                runModel.ONLY_IN_TGT_Data = ONLY_IN_TGT_DATA;
                            }
                            string MATCHED_DATA = dr["MATCHED_DATA"].ToString();
                            if (!string.IsNullOrEmpty(MATCHED_DATA))
                            {
                                runModel.MATCHED_VAL_Data = MATCHED_DATA;
                            }
                            string DIFF_DATA = dr["DATA_DIFF_DATA"].ToString();
                            if (!string.IsNullOrEmpty(DIFF_DATA))
                            {
                                runModel.KEY_DATA_DIFF_Data = DIFF_DATA;
                            }
                            string DUPLICATE_SOURCE_DATA = dr["DUPLICATE_SOURCE_DATA"].ToString();
                            if (!string.IsNullOrEmpty(DUPLICATE_SOURCE_DATA))
                            {
                                runModel.DUPLICATE_SOURCE_DATA = DUPLICATE_SOURCE_DATA;
                            }
                            string DUPLICATE_TARGET_DATA = dr["DUPLICATE_TARGET_DATA"].ToString();
                            if (!string.IsNullOrEmpty(DUPLICATE_TARGET_DATA))
                            {
                                runModel.DUPLICATE_TARGET_DATA = DUPLICATE_TARGET_DATA;
                            }


                            // The ToString test skips NULL columns, since DBNull gives an empty
                            // string. A non-NULL value must be a byte array, or the cast throws
                            // and the outer catch ends the load.
                            if (!string.IsNullOrEmpty(dr["ONLY_IN_SRC_QUERY"].ToString()))
                            {
                                runModel.Only_In_Src_Query = System.Text.Encoding.UTF8.GetString((byte[])dr["ONLY_IN_SRC_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(dr["ONLY_IN_TARGET_QUERY"].ToString()))
                            {
                                runModel.Only_In_Target_Query = System.Text.Encoding.UTF8.GetString((byte[])dr["ONLY_IN_TARGET_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(dr["DATA_DIFF_QUERY"].ToString()))
                            {
                                runModel.Data_Diff_Query = System.Text.Encoding.UTF8.GetString((byte[])dr["DATA_DIFF_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(dr["MATCHED_DATA_QUERY"].ToString()))
                            {
                                runModel.Matched_Data_Query = System.Text.Encoding.UTF8.GetString((byte[])dr["MATCHED_DATA_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(dr["DUPLICATE_SOURCE_QUERY"].ToString()))
                            {
                                runModel.DuplicateQuerySource = System.Text.Encoding.UTF8.GetString((byte[])dr["DUPLICATE_SOURCE_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(dr["DUPLICATE_TARGET_QUERY"].ToString()))
                            {
                                runModel.DuplicateQueryTarget = System.Text.Encoding.UTF8.GetString((byte[])dr["DUPLICATE_TARGET_QUERY"]);
                            }
                            // Table names are copied only when present, so an empty column leaves
                            // the model's default name in place.
                            if (!string.IsNullOrEmpty(dr["SOURCE_TABLE_NAME"].ToString()))
                            {
                                runModel.Source_Table_Name = dr["SOURCE_TABLE_NAME"].ToString();
                            }
                            if (!string.IsNullOrEmpty(dr["TARGET_TABLE_NAME"].ToString()))
                            {
                                runModel.Target_Table_Name = dr["TARGET_TABLE_NAME"].ToString();
                            }

                            try
                            {
                                // Checking Columns.Contains lets a result set without FILTERS_DATA
                                // still load, and the DBNull check leaves TargetFiltersData unset
                                // for NULL.
                                if (dr.Table.Columns.Contains("FILTERS_DATA") && dr["FILTERS_DATA"] != DBNull.Value)
                                    runModel.TargetFiltersData = (byte[])dr["FILTERS_DATA"];
                            }
                            catch (Exception ex)
                            {
                                // This failure is logged locally, so a bad filters value does not
                                // stop later rows from loading.
                                Logger4Net.WriteException(ex);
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
            // A database error is logged in the catch above, so whatever was filled before it is
            // still returned.
            return runModel;
        }
        #endregion
    }
}
