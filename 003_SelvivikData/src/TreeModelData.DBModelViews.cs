/*
 * Builds child nodes for a lazily expanded database tree and the root folder that holds the
 * connections. A Database_Connection node expands into one child per view, or per table in the
 * SQLite-file variant. A Table_Connection node expands into one Column_Connection leaf per column.
 * Each lookup goes through GetSchema up to three times, dropping case or restrictions each time,
 * and picks restriction positions and result column names per SupportedDBType_Connection. Errors
 * are logged, not thrown, so callers always get a list that may be empty or partial.
 * LoadDBConnectionTree wraps DB_Collection in one DBMainFolder node and wires each connection's
 * image, parent, repository and context menu.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace Selvivik.Data
{
    public partial class TreeModelData : SelvivikViewModelBase
    {
        /// <summary>
        /// Returns the children of a tree node, read live from the node's own database through
        /// ADO.NET schema collections. A Database_Connection node yields one Table_Connection child
        /// per view. A Table_Connection node yields one Column_Connection leaf per column. Any
        /// other ModelType yields an empty list. The connection is opened once, shared by every
        /// GetSchema attempt, and closed in the finally block.
        /// </summary>
        public List<DBModel> GetDBModelChildrenViews(DBModel model)
        {
            // Created before the try so that every exit path, including the outer catch, returns
            // this list, with whatever was added before a failure.
            List<DBModel> cModelChildren = new List<DBModel>();

            // Declared outside the try so the finally block can reach it even when setup fails
            // before CreateConnection.
            DbConnection con = null;
            try
            {
                // The model is registered with DBManager before the lookup on the next line, which
                // reads the entry under the repository's Display_name. A failure in either call is
                // caught by the outer catch, and the method then returns an empty list.
                DBManager.AddDatabase(model, true);
                Database db = DBManager.Databases[((Repository)model).Display_name];
                // The provider factory comes from the stored connection string builder, so the
                // concrete connection type, and with it the schema collections and their
                // restriction order, depends on that configuration.
                DbProviderFactory factory = DB.GetFactory(db.ConnectionStringBuilder);
                con = factory.CreateConnection();
                con.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                // An open failure skips both branches and ends in the outer catch, so the caller
                // sees an empty list rather than an exception.
                con.Open();

                // View listing: up to three GetSchema("Views") calls. Each later one runs only if
                // the previous one gave no rows or threw.
                if (model.ModelType == BIModelType.Database_Connection)
                {
                    // Owner_Name is uppercased and trimmed for the first attempt. A repository
                    // node has no owner (none is entered for it), which restricts nothing.
                    string owner = (((Repository)model).Owner_Name ?? string.Empty).ToUpper().Trim();
                    // A null entry in a restriction array means "no restriction" for that
                    // position, so views of any name match.
                    string tableFilter = null;

                    // Starts as an empty table rather than null. A DBType_Connection with no
                    // branch below therefore ends with zero rows and produces no children.
                    DataTable SSG_Schema = new DataTable();

                    try
                    {
                        // Oracle puts the repository's Database value in the first restriction
                        // position and ignores owner. This attempt and the second one send the
                        // same array.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                        {
                            string[] restrictions = new string[4]
                            {
                            ((Repository)model).Database,
                            null,
                            tableFilter,
                            null
                            };
                            // Restriction arrays are positional, so each provider branch places
                            // owner, Database and tableFilter where that provider expects them.
                            SSG_Schema = con.GetSchema("Views", restrictions);

                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            // SqlServer sends a one-element array, so only the first restriction
                            // position is constrained, and it gets the owner value.
                            string[] restrictions = new string[1]
                            {
                               owner
                            };

                            SSG_Schema = con.GetSchema("Views", restrictions);
                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                        {
                            // My_SQL sends three positions: owner first, nothing second,
                            // tableFilter third.
                            string[] restrictions = new string[3]
                            {
                             owner,
                             null,
                             tableFilter
                            };
                            SSG_Schema = con.GetSchema("Views", restrictions);

                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {
                            // PostgreSql sends Database, owner, tableFilter and an empty fourth
                            // position.
                            string[] restrictions = new string[4]
                            {
                            ((Repository)model).Database,
                            owner,
                            tableFilter,
                            null
                            };
                            SSG_Schema = con.GetSchema("Views", restrictions);
                            // Keeps only rows whose table_schema is exactly "public".
                            // CopyToDataTable throws on an empty sequence. The catch then leaves
                            // SSG_Schema holding the unfiltered table from the line above, and the
                            // emptiness checks below test that table.
                            SSG_Schema = SSG_Schema.AsEnumerable().Where(r => r.Field<string>("table_schema") == "public").CopyToDataTable();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logging swallows the error so the next attempt can still run. SSG_Schema
                        // keeps whatever was last assigned to it.
                        Logger4Net.WriteException(ex);
                    }
                    try
                    {
                        // Second attempt, entered only when the first gave nothing. It repeats the
                        // same restrictions with the owner lowercased, for example "SALES" becomes
                        // "sales".
                        if (SSG_Schema == null || SSG_Schema.Rows.Count == 0)
                        {
                            //Convet to low first
                            owner = owner.ToLower();

                            // Oracle's array does not include owner, so this retry sends exactly
                            // what the first attempt sent.
                            if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                            {
                                string[] restrictions = new string[4]
                                {
                            ((Repository)model).Database,
                            null,
                            tableFilter,
                            null
                                };
                                SSG_Schema = con.GetSchema("Views", restrictions);
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                // Same one-position array as before, now with the lowercase owner.
                                string[] restrictions = new string[1]
                                {
                               owner
                                };
                                SSG_Schema = con.GetSchema("Views", restrictions);
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                            {
                                // Same three-position array, now with the lowercase owner.
                                string[] restrictions = new string[3]
                                {
                             owner,
                             null,
                             tableFilter
                                };
                                SSG_Schema = con.GetSchema("Views", restrictions);
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                // Same four-position array with the lowercase owner.
                                string[] restrictions = new string[4]
                                {
                            ((Repository)model).Database,
                            owner,
                            tableFilter,
                            null
                                };
                                SSG_Schema = con.GetSchema("Views", restrictions);
                                // The public-schema filter is applied again, with the same
                                // behavior on an empty result as in the first attempt.
                                SSG_Schema = SSG_Schema.AsEnumerable().Where(r => r.Field<string>("table_schema") == "public").CopyToDataTable();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    try
                    {
                        // Third attempt: if two restricted calls still gave nothing, the whole
                        // Views collection is requested with no restrictions at all.
                        if (SSG_Schema == null || SSG_Schema.Rows.Count == 0)
                        {
                            owner = owner.ToLower();

                            if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                            {
                                // Unrestricted call. Every view the connection can see is
                                // returned, whatever its owner.
                                SSG_Schema = con.GetSchema("Views");
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                SSG_Schema = con.GetSchema("Views");
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                            {
                                SSG_Schema = con.GetSchema("Views");
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                SSG_Schema = con.GetSchema("Views");
                                // Even unrestricted, PostgreSql results are cut down to the public
                                // schema.
                                SSG_Schema = SSG_Schema.AsEnumerable().Where(r => r.Field<string>("table_schema") == "public").CopyToDataTable();
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Advanced_Server)
                            {
                                // Advanced_Server has no branch in the first two attempts, so its
                                // table is always still empty here. This unrestricted call is the
                                // only view query it ever makes.
                                SSG_Schema = con.GetSchema("Views");
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    // One child per returned row. If every attempt failed, SSG_Schema is still a
                    // table with zero rows and the loop adds nothing.
                    foreach (DataRow row in SSG_Schema.Rows)
                    {
                        // The child starts as a Clone of the parent node. The lines below
                        // overwrite the properties that must differ for a view node.
                        DBModel cModel = (DBModel)model.Clone();

                        // Set inside the loop, so the parent is marked as having children only
                        // when at least one view row exists.
                        model.HasChildren = true;

                        // Oracle and PostgreSql rows carry the view name in TABLE_NAME. For a
                        // DBType_Connection matched by none of these checks, the clone keeps the
                        // parent's Name.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle || ((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {
                            ((Repository)cModel).Name = row["TABLE_NAME"].ToString();
                        }

                        // My_SQL and Advanced_Server also read TABLE_NAME.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL
                            || ((Repository)model).DBType_Connection == SupportedDBType_Connection.Advanced_Server)
                        {
                            ((Repository)cModel).Name = row["TABLE_NAME"].ToString();
                        }
                        // SqlServer rows are read from a NAME column instead.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            ((Repository)cModel).Name = row["NAME"].ToString();
                        }
                        // Views get the table icon and, two lines down, the Table_Connection type,
                        // so expanding one later runs the column branch of this same method.
                        cModel.Image = "/Selvivik.Controls;component/Resources/Icons/table.gif";
                        cModel.Parent = model;
                        ((Repository)cModel).Owner_Name = ((Repository)model).Owner_Name;
                        // The child points at SelectedRepository, not at the parent's Repository
                        // value.
                        cModel.Repository = SelectedRepository;
                        cModel.ModelType = BIModelType.Table_Connection;
                        // Marked expandable before any columns are known, so the tree offers an
                        // expander that may open onto an empty list.
                        cModel.HasChildren = true;


                        // Children are returned in the order the provider returned the rows.
                        cModelChildren.Add(cModel);
                    }
                }

                // Column listing for a view node. This is a separate if, not an else, but a node
                // has one ModelType, so only one branch runs.
                if (model.ModelType == BIModelType.Table_Connection)
                {
                    // Unlike the view branch, owner stays uppercase in all three column attempts.
                    // Only the table name changes case.
                    string owner = (((Repository)model).Owner_Name ?? string.Empty).ToUpper().Trim();
                    // A null Name throws on ToUpper. The outer catch logs it and an empty list is
                    // returned.
                    string tableFilter = ((Repository)model).Name.ToUpper().Trim();

                    // The view node is marked as having children before the query runs, regardless
                    // of how many columns are found.
                    model.HasChildren = true;
                    DataTable ssg_getcolumns = new DataTable();
                    try
                    {
                        // First attempt uses the uppercased name, for example "Orders" becomes
                        // "ORDERS". Oracle gets owner in the first position and the name in the
                        // third.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                        {
                            string[] restrictions = new string[4]
                            {
                            owner,
                            null,
                            tableFilter,
                            null
                            };
                            ssg_getcolumns = con.GetSchema("Columns", restrictions);

                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            // SqlServer gets a two-position array, owner then table name.
                            string[] restrictions = new string[2]
                            {
                             owner,
                             tableFilter
                            };
                            ssg_getcolumns = con.GetSchema("Columns", restrictions);

                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                        {
                            // My_SQL gets owner, an empty position, then the table name.
                            string[] restrictions = new string[3]
                            {
                             owner,
                             null,
                             tableFilter
                            };
                            ssg_getcolumns = con.GetSchema("Columns", restrictions);

                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {
                            // PostgreSql ignores owner and always sends the name lowercased, for
                            // example "ORDERS" becomes "orders", in all three attempts.
                            string[] restrictions = new string[3]
                            {
                             null,
                             null,
                             tableFilter.ToLower()
                            };
                            ssg_getcolumns = con.GetSchema("Columns", restrictions);

                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Advanced_Server)
                        {
                            // Advanced_Server is handled exactly like PostgreSql: lowercase name,
                            // no owner.
                            string[] restrictions = new string[3]
                            {
                             null,
                             null,
                             tableFilter.ToLower()
                            };
                            ssg_getcolumns = con.GetSchema("Columns", restrictions);

                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    try
                    {
                        // Second attempt, only on an empty result. The table name is lowercased
                        // and the uppercase owner is kept.
                        if (ssg_getcolumns == null || ssg_getcolumns.Rows.Count == 0)
                        {
                            // tableFilter itself is reassigned, so the lowercase form also reaches
                            // the TABLE_NAME parameter written for each column below.
                            tableFilter = tableFilter.ToLower();
                            if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                            {
                                string[] restrictions = new string[4]
                                {
                            owner,
                            null,
                            tableFilter,
                            null
                                };
                                // Oracle repeats the owner, empty, name, empty layout with the
                                // lowercase name.
                                ssg_getcolumns = con.GetSchema("Columns", restrictions);
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                string[] restrictions = new string[2]
                                {
                             owner,
                             tableFilter
                                };
                                ssg_getcolumns = con.GetSchema("Columns", restrictions);

                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                            {
                                string[] restrictions = new string[3]
                                {
                             owner,
                             null,
                             tableFilter
                                };
                                ssg_getcolumns = con.GetSchema("Columns", restrictions);

                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                // For PostgreSql this is the same request as the first attempt,
                                // because its name was already lowercase.
                                string[] restrictions = new string[3]
                                {
                             null,
                             null,
                             tableFilter.ToLower()
                                };
                                ssg_getcolumns = con.GetSchema("Columns", restrictions);

                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Advanced_Server)
                            {
                                string[] restrictions = new string[3]
                                {
                             null,
                             null,
                             tableFilter.ToLower()
                                };
                                ssg_getcolumns = con.GetSchema("Columns", restrictions);

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    try
                    {
                        // Third attempt drops the owner restriction and keeps only the lowercase
                        // table name, so same-named objects under other owners can match.
                        if (ssg_getcolumns == null || ssg_getcolumns.Rows.Count == 0)
                        {
                            // Already lowercase after the second attempt. This keeps the value
                            // lowercase in any case.
                            tableFilter = tableFilter.ToLower();
                            if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                            {
                                // Oracle with the owner position left empty.
                                string[] restrictions = new string[4]
                                {
                            null,
                            null,
                            tableFilter,
                            null
                                };
                                ssg_getcolumns = con.GetSchema("Columns", restrictions);
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                // SqlServer with an empty owner position and the name second.
                                string[] restrictions = new string[2]
                                {
                             null,
                             tableFilter
                                };
                                ssg_getcolumns = con.GetSchema("Columns", restrictions);

                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                            {
                                // My_SQL with only the third position set.
                                string[] restrictions = new string[3]
                                {
                             null,
                             null,
                             tableFilter
                                };
                                ssg_getcolumns = con.GetSchema("Columns", restrictions);

                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                string[] restrictions = new string[3]
                                {
                             null,
                             null,
                             tableFilter.ToLower()
                                };
                                ssg_getcolumns = con.GetSchema("Columns", restrictions);

                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Advanced_Server)
                            {
                                string[] restrictions = new string[3]
                                {
                             null,
                             null,
                             tableFilter.ToLower()
                                };
                                ssg_getcolumns = con.GetSchema("Columns", restrictions);

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    // One leaf per column row. If all three attempts failed, this loops zero
                    // times.
                    foreach (DataRow row in ssg_getcolumns.Rows)
                    {
                        // Column nodes are fresh DBModel objects, not clones. They carry only what
                        // is set below, plus whatever DBModel's constructor supplies.
                        DBModel cModel = new DBModel();

                        // Oracle and PostgreSql take the column name from COLUMN_NAME and the type
                        // from DATATYPE or DATA_TYPE.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle || ((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {

                            ((Repository)cModel).Name = (string)row["COLUMN_NAME"].ToString();

                            // The DataRow indexer throws when a column name is absent, so the
                            // catch falls back to DATA_TYPE. If that column is also missing, the
                            // exception leaves the loop, and the outer catch returns the columns
                            // added so far.
                            try
                            {
                                ((Repository)cModel).Data_type = (string)row["DATATYPE"].ToString();
                            }
                            catch
                            {
                                ((Repository)cModel).Data_type = (string)row["DATA_TYPE"].ToString();
                            }
                        }

                        // My_SQL and Advanced_Server set only the name, so Data_type stays at the
                        // new DBModel's value.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL
                            || ((Repository)model).DBType_Connection == SupportedDBType_Connection.Advanced_Server)
                        {
                            ((Repository)cModel).Name = (string)row["COLUMN_NAME"].ToString();
                        }
                        // SqlServer is the only type that also fills Data_lenghth, from the LENGTH
                        // column.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            ((Repository)cModel).Name = (string)row["NAME"].ToString();
                            ((Repository)cModel).Data_type = (string)row["DATATYPE"].ToString();
                            ((Repository)cModel).Data_lenghth = (string)row["LENGTH"].ToString();
                        }
                        // Oracle already got this Name above. The assignment repeats the same
                        // value.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                        {
                            ((Repository)cModel).Name = (string)row["COLUMN_NAME"].ToString();
                        }

                        // The recorded table name is tableFilter in whatever case the last attempt
                        // used: "ORDERS" if the first attempt found rows, "orders" if a retry ran.
                        cModel.AddUpdateParameter("TABLE_NAME", tableFilter);
                        cModel.AddUpdateParameter("DATA_TYPE", ((Repository)cModel).Data_type);
                        // For every type except SqlServer this passes the length as the new
                        // DBModel left it.
                        cModel.AddUpdateParameter("DATA_LENGTH", ((Repository)cModel).Data_lenghth);
                        // The owner parameter is always the uppercased, trimmed Owner_Name, never
                        // the lowercase form.
                        cModel.AddUpdateParameter("OWNER", owner);

                        // Leaf node: Column_Connection with HasChildren false, so the tree offers
                        // no further expansion.
                        cModel.ModelType = BIModelType.Column_Connection;
                        cModel.Parent = model;
                        cModel.Repository = SelectedRepository;
                        cModel.HasChildren = false;


                        cModelChildren.Add(cModel);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure not caught by an inner handler lands here. That includes
                // connection setup, a null Name, and a row missing its name column. The partially
                // filled list is still returned.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on every path. con is still null if the failure came before
                // CreateConnection, and it is passed to DB.Close as is.
                DB.Close(con);
            }

            return cModelChildren;
        }


        /// <summary>
        /// Same two-level expansion as GetDBModelChildrenViews, but read from a local SQLite file
        /// chosen by tp_id and tc_id. Database nodes expand to tables from the "Tables" schema
        /// collection instead of views. The restriction layouts still follow the node's
        /// DBType_Connection, even though every query goes to the SQLite connection.
        /// </summary>
        public List<DBModel> GetDBModelChildren(DBModel model, Int32 tp_id, Int32 tc_id)
        {
            // As in the view method, this list is returned on every path, partial or empty on
            // error.
            List<DBModel> cModelChildren = new List<DBModel>();
            SQLiteConnection conn = null;
            try
            {
                // The file name is built from both ids, for example tp_id 3 and tc_id 12 give
                // Database\SelvivikSQLLite3_12.db under the application directory.
                string SqliteDbFile = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db").ToString();

                // Builds the connection string from the file path and stores it on the model, so
                // the node records which file its children came from.
                string ConnectionString = "Data Source=" + SqliteDbFile.ToString() + ";Version=3;New=False;Compress=True;";

                ((Repository)model).ConnectionString = ConnectionString;

                ((Repository)model).ConnectionString = ConnectionString;
                // This connection is disposed in the finally block below on every path.
                conn = new SQLiteConnection(ConnectionString);
                // Open failures are logged by the outer catch, and the method returns an empty
                // list.
                conn.Open();

                // Table listing for a database node, with the same three-attempt retry pattern as
                // the view method.
                if (model.ModelType == BIModelType.Database_Connection)
                {
                    // Owner_Name is not null-coalesced here. A null owner throws on ToUpper, and
                    // the outer catch returns an empty list.
                    string owner = ((Repository)model).Owner_Name.ToUpper().Trim();
                    string tableFilter = null;

                    // An empty default table, so an unhandled DBType_Connection, such as
                    // Advanced_Server in this method, yields no children.
                    DataTable SSG_Schema = new DataTable();

                    try
                    {
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                        {
                            string[] restrictions = new string[4]
                            {
                            ((Repository)model).Database,
                            null,
                            tableFilter,
                            null
                            };
                            // Requests the "Tables" collection from the SQLite connection, with
                            // Oracle's positional layout.
                            SSG_Schema = conn.GetSchema("Tables", restrictions);

                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            string[] restrictions = new string[1]
                            {
                               owner
                            };

                            // One-position array holding owner.
                            SSG_Schema = conn.GetSchema("Tables", restrictions);
                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                        {
                            string[] restrictions = new string[3]
                            {
                             owner,
                             null,
                             tableFilter
                            };
                            // Three positions: owner, empty, tableFilter.
                            SSG_Schema = conn.GetSchema("Tables", restrictions);

                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {
                            // PostgreSql gets no restrictions and, unlike the view method, no
                            // public-schema filter.
                            SSG_Schema = conn.GetSchema("Tables");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    try
                    {
                        // Second attempt: lowercase owner and the same layouts, run only when the
                        // first gave no rows.
                        if (SSG_Schema == null || SSG_Schema.Rows.Count == 0)
                        {
                            //Convet to low first
                            owner = owner.ToLower();

                            if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                            {
                                string[] restrictions = new string[4]
                                {
                            ((Repository)model).Database,
                            null,
                            tableFilter,
                            null
                                };
                                SSG_Schema = conn.GetSchema("Tables", restrictions);
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                string[] restrictions = new string[1]
                                {
                               owner
                                };
                                SSG_Schema = conn.GetSchema("Tables", restrictions);
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                            {
                                string[] restrictions = new string[3]
                                {
                             owner,
                             null,
                             tableFilter
                                };
                                SSG_Schema = conn.GetSchema("Tables", restrictions);
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                // Same unrestricted call for PostgreSql as in the first attempt.
                                SSG_Schema = conn.GetSchema("Tables");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    try
                    {
                        // Third attempt: an unrestricted "Tables" request for each of the four
                        // handled types.
                        if (SSG_Schema == null || SSG_Schema.Rows.Count == 0)
                        {
                            owner = owner.ToLower();

                            if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                            {
                                SSG_Schema = conn.GetSchema("Tables");
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                SSG_Schema = conn.GetSchema("Tables");
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                            {
                                SSG_Schema = conn.GetSchema("Tables");
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                SSG_Schema = conn.GetSchema("Tables");
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    // One Table_Connection child per row, cloned from the database node.
                    foreach (DataRow row in SSG_Schema.Rows)
                    {
                        DBModel cModel = (DBModel)model.Clone();

                        // Set only when at least one row is returned.
                        model.HasChildren = true;

                        // Only Oracle, My_SQL and SqlServer assign a name. A PostgreSql child
                        // keeps the Name it cloned from the parent.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                        {
                            ((Repository)cModel).Name = row["TABLE_NAME"].ToString();
                        }

                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                        {
                            ((Repository)cModel).Name = row["TABLE_NAME"].ToString();
                        }
                        // SqlServer reads NAME rather than TABLE_NAME.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            ((Repository)cModel).Name = row["NAME"].ToString();
                        }
                        // Table icon and type, so expanding the child runs the column branch
                        // below.
                        cModel.Image = "/Selvivik.Controls;component/Resources/Icons/table.gif";
                        cModel.Parent = model;
                        ((Repository)cModel).Owner_Name = ((Repository)model).Owner_Name;
                        cModel.Repository = SelectedRepository;
                        cModel.ModelType = BIModelType.Table_Connection;
                        // Marked expandable before its columns are read.
                        cModel.HasChildren = true;


                        cModelChildren.Add(cModel);
                    }
                }

                // Column listing for a table node in the SQLite file.
                if (model.ModelType == BIModelType.Table_Connection)
                {
                    // Throws on a null Owner_Name, and the outer catch then returns an empty list.
                    string owner = ((Repository)model).Owner_Name.ToUpper().Trim();
                    // Upper-cased first, for example "Orders" becomes "ORDERS". Later attempts
                    // lowercase it.
                    string tableFilter = ((Repository)model).Name.ToUpper().Trim();

                    // Marked as having children before the query, whatever the result.
                    model.HasChildren = true;
                    DataTable ssg_getcolumns = new DataTable();
                    try
                    {
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                        {
                            string[] restrictions = new string[4]
                            {
                            owner,
                            null,
                            tableFilter,
                            null
                            };
                            // Oracle layout: owner, empty, name, empty.
                            ssg_getcolumns = conn.GetSchema("Columns", restrictions);

                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            string[] restrictions = new string[2]
                            {
                             owner,
                             tableFilter
                            };
                            // SqlServer layout: owner, then name.
                            ssg_getcolumns = conn.GetSchema("Columns", restrictions);

                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                        {
                            string[] restrictions = new string[3]
                            {
                             owner,
                             null,
                             tableFilter
                            };
                            // My_SQL layout: owner, empty, name.
                            ssg_getcolumns = conn.GetSchema("Columns", restrictions);

                        }
                        else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {
                            // Unlike the view method, PostgreSql's first attempt here sends the
                            // uppercase name. Lowercase is only tried from the second attempt on.
                            string[] restrictions = new string[3]
                            {
                             null,
                             null,
                             tableFilter
                            };
                            ssg_getcolumns = conn.GetSchema("Columns", restrictions);

                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    try
                    {
                        // Second attempt on an empty result: lowercase name, same uppercase owner.
                        if (ssg_getcolumns == null || ssg_getcolumns.Rows.Count == 0)
                        {
                            // Reassigned, so the lowercase name is also what TABLE_NAME records
                            // later.
                            tableFilter = tableFilter.ToLower();
                            if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                            {
                                string[] restrictions = new string[4]
                                {
                            owner,
                            null,
                            tableFilter,
                            null
                                };
                                ssg_getcolumns = conn.GetSchema("Columns", restrictions);
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                string[] restrictions = new string[2]
                                {
                             owner,
                             tableFilter
                                };
                                ssg_getcolumns = conn.GetSchema("Columns", restrictions);

                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                            {
                                string[] restrictions = new string[3]
                                {
                             owner,
                             null,
                             tableFilter
                                };
                                ssg_getcolumns = conn.GetSchema("Columns", restrictions);

                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                // PostgreSql now sends the lowercase name with no owner.
                                string[] restrictions = new string[3]
                                {
                             null,
                             null,
                             tableFilter.ToLower()
                                };
                                ssg_getcolumns = conn.GetSchema("Columns", restrictions);

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    try
                    {
                        // Third attempt: owner positions emptied, lowercase name kept.
                        if (ssg_getcolumns == null || ssg_getcolumns.Rows.Count == 0)
                        {
                            tableFilter = tableFilter.ToLower();
                            if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle)
                            {
                                // Oracle with only the table name position set.
                                string[] restrictions = new string[4]
                                {
                            null,
                            null,
                            tableFilter,
                            null
                                };
                                ssg_getcolumns = conn.GetSchema("Columns", restrictions);
                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                // SqlServer with an empty owner position.
                                string[] restrictions = new string[2]
                                {
                             null,
                             tableFilter
                                };
                                ssg_getcolumns = conn.GetSchema("Columns", restrictions);

                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                            {
                                string[] restrictions = new string[3]
                                {
                             null,
                             null,
                             tableFilter
                                };
                                ssg_getcolumns = conn.GetSchema("Columns", restrictions);

                            }
                            else if (((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                string[] restrictions = new string[3]
                                {
                             null,
                             null,
                             tableFilter.ToLower()
                                };
                                ssg_getcolumns = conn.GetSchema("Columns", restrictions);

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    // One leaf per column row. There are none if every attempt failed.
                    foreach (DataRow row in ssg_getcolumns.Rows)
                    {
                        // A fresh node, not a clone of the table.
                        DBModel cModel = new DBModel();

                        // COLUMN_NAME plus a type from DATATYPE, falling back to DATA_TYPE.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.Oracle || ((Repository)model).DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {

                            ((Repository)cModel).Name = (string)row["COLUMN_NAME"].ToString();

                            // A missing DATATYPE column throws from the indexer and is retried
                            // with DATA_TYPE. If both are missing, the loop ends in the outer
                            // catch.
                            try
                            {
                                ((Repository)cModel).Data_type = (string)row["DATATYPE"].ToString();
                            }
                            catch
                            {
                                ((Repository)cModel).Data_type = (string)row["DATA_TYPE"].ToString();
                            }
                        }

                        // My_SQL sets only the name.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.My_SQL)
                        {
                            ((Repository)cModel).Name = (string)row["COLUMN_NAME"].ToString();
                        }
                        // SqlServer reads NAME, DATATYPE and LENGTH.
                        if (((Repository)model).DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            ((Repository)cModel).Name = (string)row["NAME"].ToString();
                            ((Repository)cModel).Data_type = (string)row["DATATYPE"].ToString();
                            ((Repository)cModel).Data_lenghth = (string)row["LENGTH"].ToString();
                        }
                        // The recorded table name follows tableFilter's case after the retries, as
                        // in the view method.
                        cModel.AddUpdateParameter("TABLE_NAME", tableFilter);
                        cModel.AddUpdateParameter("DATA_TYPE", ((Repository)cModel).Data_type);
                        cModel.AddUpdateParameter("DATA_LENGTH", ((Repository)cModel).Data_lenghth);
                        // The recorded owner is the uppercased form.
                        cModel.AddUpdateParameter("OWNER", owner);

                        // Leaf node with no further expansion.
                        cModel.ModelType = BIModelType.Column_Connection;
                        cModel.Parent = model;
                        cModel.Repository = SelectedRepository;
                        cModel.HasChildren = false;


                        cModelChildren.Add(cModel);
                    }
                }

            }
            catch (Exception ex)
            {
                // Logs the error and falls through, returning whatever children were added.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // conn is still null if building the path or constructing the connection threw,
                // hence the check before Dispose.
                if (conn != null)
                {
                    conn.Dispose();
                }
            }
            return cModelChildren;
        }

        /// <summary>
        /// Rebuilds DB_Collection as a single root folder node whose children are the known
        /// connections. Each connection gets its image, parent, repository and context menu. If
        /// DB_Collection was already wrapped by an earlier call, the existing folder's children are
        /// unwrapped and reused, so folders never nest.
        /// </summary>
        private void LoadDBConnectionTree(Repository repository)
        {
            string image = "/Selvivik.Controls;component/Resources/Icons/Folder.png";

            // The root node's display name begins with a space. Its ModelType is DBMainFolder,
            // which the check below relies on when this method runs again.
            DBConnections = new DBModel()
            {
                Name = " DB Connections",
                ModelType = BIModelType.DBMainFolder,
                Repository = repository,
                Image = image,
            };

            // With an empty DB_Collection no Children are assigned, and the root keeps whatever
            // DBModel provides by default.
            if (DB_Collection.Count > 0)
            {
                // Worked case: a first call with connections A and B takes the else branch, and
                // DB_Collection becomes [folder(A, B)]. A second call then finds a DBMainFolder at
                // index 0 and reuses A and B instead of nesting the old folder.
                if (DB_Collection[0].ModelType == BIModelType.DBMainFolder)
                {
                    DBConnections.Children = new DBModelCollection(DB_Collection[0].Children.ToList<DBModel>());
                }
                else
                {
                    // Here DB_Collection is taken as a flat list of connection nodes and copied
                    // into a new collection.
                    DBConnections.Children = new DBModelCollection(DB_Collection.ToList<DBModel>());
                }
            }

            // The root's context menu is built after its Children are set.
            DBConnections.ContextMenuCollection = GetDBMenuItems(DBConnections);

            // With a null repository the connection nodes are not touched, and each keeps its
            // previous Image, Parent, Repository and menu.
            if (repository != null)
            {
                // The logged count is taken from BIConnections.Children, together with the
                // repository's Name.
                Logger4Net.Write(LogLevel.Debug, string.Format("Available BI connections({0}) for repository - {1}", BIConnections.Children.Count, repository.Name));
                // Each connection is re-parented to the new root so the tree's parent links match
                // the new folder object.
                foreach (DBModel connection in DBConnections.Children)
                {
                    connection.Image = "/Selvivik.Controls;component/Resources/Icons/database.png";
                    connection.Parent = DBConnections;
                    connection.Repository = repository;
                    // Menus are built per node after Parent and Repository are set on it.
                    connection.ContextMenuCollection = GetDBMenuItems(connection);
                }
            }

            // DB_Collection now holds the root folder built here, which is the shape the
            // DBMainFolder check expects on the next call.
            DB_Collection = new DBModelCollection(DBConnections);
        }
    }
}
