/*
 * Lists the child nodes of a database tree node by reading schema metadata over one ADO.NET
 * connection. For most providers the metadata comes from GetSchema; the first Snowflake attempt
 * uses a SnowFlake helper instead. A schema node yields one table node per row of the "Tables"
 * result, optionally narrowed to a single table name. A table node yields one attribute node per
 * row of the "Columns" result. Each lookup is tried up to three times with looser restrictions,
 * moving on only while the result is null or empty. The connection is opened once, shared by every
 * attempt, and closed in the finally block.
 */
using Selvivik.Common.Data;
using System;
using System.Linq;
using Selvivik.Entities;
using System.Collections.Generic;
using Selvivik.Common.Logging;
using System.Data;
using System.Data.Common;

namespace Selvivik.Data
{
    public partial class TreeModelData : SelvivikViewModelBase
    {

        /// <summary>
        /// Returns table children for a Schema model and column children for a Table model; any
        /// other ModelType returns an empty list after opening and closing a connection. When
        /// src_tble_name is non-empty, only tables with exactly that name are returned for a
        /// schema. Failures are logged, not thrown, so callers get an empty or partly filled list
        /// and cannot tell that from a schema with no tables.
        /// </summary>
        public List<DBModel> GetDBModelChildren(DBModel model, string src_tble_name = "")
        {   
            // Created before the try so the return at the end always has a list, even when an
            // early step throws.
            List<DBModel> list = new List<DBModel>();
            // Declared outside the try so the finally block can close it; it stays null if the
            // failure happens before CreateConnection.
            DbConnection connection = null;
            try
            {
                // Registers the model's database with DBManager before the lookup on the next
                // line. That lookup uses Display_name as the key, so it only works if AddDatabase
                // stores the entry under that name.
                DBManager.AddDatabase(model, true);
                Database db = DBManager.Databases[model.Display_name];
                // The factory is chosen from the stored connection string builder, so the same
                // code produces a connection of the right provider type for each supported
                // database.
                DbProviderFactory factory = DB.GetFactory(db.ConnectionStringBuilder);
                connection = factory.CreateConnection();
                connection.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                // Every GetSchema call below reuses this open connection; it must stay open until
                // the finally block.
                connection.Open();

                // Schema branch: find the tables owned by this schema, turn each row into a Table
                // node, and hang them under the model.
                if (model.ModelType == BIModelType.Schema)
                {
                    // Owner names are upper-cased first because many catalogs store unquoted
                    // identifiers in upper case; a null Owner_Name throws here and ends in the
                    // outer catch with an empty list.
                    string ownerName = model.Owner_Name.ToUpper().Trim();
                    // Left null so that, in the restriction arrays below, the table-name slot
                    // means "any table".
                    string tableName = null;
                    // Starts as an empty table, not null, so the Rows.Count checks below are safe
                    // when the first attempt matches no provider branch or Snowflake returns no
                    // tables.
                    DataTable dt = new DataTable();
                    // First attempt: restrict by the upper-cased owner name. Each provider expects
                    // its restriction values in its own positional order, and a null entry means
                    // no filter on that position.
                    try
                    {
                        if (model.DBType_Connection == SupportedDBType_Connection.Oracle ||  model.DBType_Connection == SupportedDBType_Connection.Embedded_DataBase)
                        {
                            string[] restrictions = { model.Database, ownerName, tableName, null};
                            dt = connection.GetSchema("Tables", restrictions);
                        }
                        else if (model.DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            // For SqlServer only the first restriction position is filled, with
                            // the owner name.
                            string[] restrictions = { ownerName };
                            dt = connection.GetSchema("Tables", restrictions);
                        }
                        else if (model.DBType_Connection == SupportedDBType_Connection.DB2)
                        {
                            string[] restrictions = { ownerName, null, tableName };
                            dt = connection.GetSchema("Tables", restrictions);
                        }
                        else if (model.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {
                            string[] restrictions = { model.Database, ownerName, tableName, null };
                            dt = connection.GetSchema("Tables", restrictions);
                        }
                        else if (model.DBType_Connection == SupportedDBType_Connection.REDSHIFT)
                        {
                            string[] restrictions = { model.Database, ownerName, tableName, null };
                            dt = connection.GetSchema("Tables", restrictions);
                        }
                        else if (model.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                        {
                            // For Snowflake the first attempt uses the SnowFlake helper, which
                            // receives the connection string and database name rather than the
                            // open connection.
                            SnowFlake snowFlake = new SnowFlake();
                            DataSet ds = snowFlake.GetTablesList(connection.ConnectionString, model.Database);
                            // If the helper returns no tables, dt stays the empty table, which
                            // sends control into the fallbacks.
                            if (ds.Tables.Count > 0)
                                dt = ds.Tables[0];
                        }

                    }
                    catch (Exception e)
                    {
                        // The exception is logged and swallowed so the next, looser attempt still
                        // runs.
                        Logger4Net.WriteException(e);
                    }
                    
                            

                    //For Scheams in lower case
                    try
                    {
                        // Second attempt, used only when the first gave nothing. Example: a schema
                        // displayed as "Sales" is first tried as "SALES"; if no rows come back, it
                        // is retried here as "sales".
                        if (dt == null || dt.Rows.Count == 0) 
                        {
                            ownerName = ownerName.ToLower();
                            if (model.DBType_Connection == SupportedDBType_Connection.Oracle || model.DBType_Connection == SupportedDBType_Connection.Embedded_DataBase)
                            {
                                // For Oracle and Embedded_DataBase this attempt sets the owner
                                // slot to null, so it is filtered by database alone instead of by
                                // the lower-cased name.
                                string[] restrictions = { model.Database, null, tableName, null };
                                dt = connection.GetSchema("Tables", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                string[] restrictions = { ownerName };
                                dt = connection.GetSchema("Tables", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.DB2)
                            {
                                string[] restrictions = { ownerName, null, tableName };
                                dt = connection.GetSchema("Tables", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                string[] restrictions = { model.Database, ownerName, tableName, null };
                                dt = connection.GetSchema("Tables", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.REDSHIFT)
                            {
                                string[] restrictions = { model.Database, ownerName, tableName, null };
                                dt = connection.GetSchema("Tables", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                            {
                                // Snowflake now goes through GetSchema on the open connection with
                                // the lower-cased owner as its only restriction, unlike the helper
                                // call in the first attempt.
                                string[] restrictions = { ownerName };
                                dt = connection.GetSchema("Tables", restrictions);
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }
                    
                    
                    //Without schema restriction
                    try
                    {
                        // Third attempt, again only if still empty. Most providers drop every
                        // restriction and ask for all tables the connection can see, so the list
                        // can include tables from other schemas.
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            ownerName = ownerName.ToLower();
                            if (model.DBType_Connection == SupportedDBType_Connection.Oracle || model.DBType_Connection == SupportedDBType_Connection.Embedded_DataBase)
                            {
                                dt = connection.GetSchema("Tables");
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                dt = connection.GetSchema("Tables");
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.DB2)
                            {
                                dt = connection.GetSchema("Tables");
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                dt = connection.GetSchema("Tables");
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.REDSHIFT)
                            {
                                dt = connection.GetSchema("Tables");
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                            {
                                // Snowflake keeps the lower-cased owner restriction even in this
                                // last attempt.
                                string[] restrictions = { ownerName };
                                dt = connection.GetSchema("Tables", restrictions);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }

                    // With specific table_name 
                    if (!string.IsNullOrEmpty(src_tble_name))
                    {
                        // Pre-sized to one element; each supported provider branch below replaces
                        // it with the result of Select.
                        DataRow[] dataRows = new DataRow[1];

                        if (model.DBType_Connection == SupportedDBType_Connection.Oracle || model.DBType_Connection == SupportedDBType_Connection.PostgreSql || model.DBType_Connection == SupportedDBType_Connection.Embedded_DataBase)
                        {
                            // DataTable.Select takes a filter expression in which string literals
                            // are single-quoted, so quotes in the name are doubled to keep the
                            // literal intact. For example, O'Brien becomes 'O''Brien'.
                            dataRows = dt.Select("TABLE_NAME = '" + src_tble_name.Replace("'", "''") + "'");
                        }
                        if (model.DBType_Connection == SupportedDBType_Connection.DB2 || model.DBType_Connection == SupportedDBType_Connection.REDSHIFT)
                        {
                            dataRows = dt.Select("TABLE_NAME = '" + src_tble_name.Replace("'", "''") + "'");
                        }
                        if (model.DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            // The SqlServer "Tables" result is read through a NAME column, while
                            // the other providers use TABLE_NAME.
                            dataRows = dt.Select("NAME = '" + src_tble_name.Replace("'", "''") + "'");
                        }
                        if (model.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                        {
                            dataRows = dt.Select("TABLE_NAME = '" + src_tble_name.Replace("'", "''") + "'");
                        }
                        // Usually a single row; several rows can match when a looser attempt
                        // returned the same table name from different owners.
                        foreach (DataRow row in dataRows)
                        {

                            // Each child starts as a clone of the schema model, then has its name,
                            // icon, parent, owner, repository and type overwritten below.
                            DBModel newModel = model.Clone();
                            // The parent is flagged as having children only once at least one row
                            // has been turned into a node.
                            model.HasChildren = true;
                            if (model.DBType_Connection == SupportedDBType_Connection.Oracle || model.DBType_Connection == SupportedDBType_Connection.PostgreSql || model.DBType_Connection == SupportedDBType_Connection.Embedded_DataBase)
                            {
                                newModel.Name = row["TABLE_NAME"].ToString();
                            }
                            if (model.DBType_Connection == SupportedDBType_Connection.DB2 || model.DBType_Connection == SupportedDBType_Connection.REDSHIFT)
                            {
                                newModel.Name = row["TABLE_NAME"].ToString();
                            }
                            if (model.DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                newModel.Name = row["NAME"].ToString();
                            }
                            if (model.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                            {
                                newModel.Name = row["TABLE_NAME"].ToString();
                            }

                            // Pack URI of the table icon resource used for every table node.
                            newModel.Image = "/Selvivik.Controls;component/Resources/Icons/table.gif";
                            newModel.Parent = model;
                            newModel.Owner_Name = model.Owner_Name;
                            // The repository comes from this view model's current selection, not
                            // from the parent model.
                            newModel.Repository = this.SelectedRepository;
                            newModel.ModelType = BIModelType.Table;
                            // Table nodes are marked expandable so a later call with a Table model
                            // can load their columns.
                            newModel.HasChildren = true;
                            list.Add(newModel);
                        }  //End of Loop for (DataRow row in dataRows)
                    }  //End of if condition
                    else
                    {
                        // Without a name filter, every row of the final attempt becomes a table
                        // node, built the same way as in the filtered branch above.
                        foreach (DataRow row in dt.Rows)
                        {
                            DBModel newModel = model.Clone();
                            model.HasChildren = true;
                            if (model.DBType_Connection == SupportedDBType_Connection.Embedded_DataBase || model.DBType_Connection == SupportedDBType_Connection.Oracle || model.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                newModel.Name = row["TABLE_NAME"].ToString();
                            }
                            if (model.DBType_Connection == SupportedDBType_Connection.DB2 || model.DBType_Connection == SupportedDBType_Connection.REDSHIFT)
                            {
                                newModel.Name = row["TABLE_NAME"].ToString();
                            }
                            if (model.DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                newModel.Name = row["NAME"].ToString();
                            }
                            if (model.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                            {
                                newModel.Name = row["TABLE_NAME"].ToString();
                            }
                            newModel.Image = "/Selvivik.Controls;component/Resources/Icons/table.gif";
                            newModel.Parent = model;
                            newModel.Owner_Name = model.Owner_Name;
                            newModel.Repository = this.SelectedRepository;
                            newModel.ModelType = BIModelType.Table;
                            newModel.HasChildren = true;
                            list.Add(newModel);
                        }
                    }//End of else condition
                }//End of if (model.ModelType == BIModelType.Schema)
                else if (model.ModelType == BIModelType.Table)
                {
                    // Table branch: the owner and table name are upper-cased and trimmed first.
                    // For example, " orders " becomes "ORDERS".
                    string ownerName = model.Owner_Name.ToUpper().Trim();
                    string tableName = model.Name.ToUpper().Trim();
                    // Set before any lookup, so the table node reports children even when no
                    // columns are found.
                    model.HasChildren = true;
                    DataTable dt = new DataTable();
                    try
                    {
                        // First column lookup uses the upper-cased owner and table name in each
                        // provider's restriction order.
                        if (model.DBType_Connection == SupportedDBType_Connection.Oracle || model.DBType_Connection ==SupportedDBType_Connection.Embedded_DataBase)
                        {
                            string[] restrictions = { ownerName, null, tableName,null };
                            dt = connection.GetSchema("Columns", restrictions);
                        }
                        else if (model.DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            string[] restrictions = { ownerName, tableName };
                            dt = connection.GetSchema("Columns", restrictions);
                        }
                        else if (model.DBType_Connection == SupportedDBType_Connection.DB2)
                        {
                            string[] restrictions = { ownerName, null, tableName };
                            dt = connection.GetSchema("Columns", restrictions);
                        }
                        else if (model.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {
                            // PostgreSql and REDSHIFT ignore the owner and match only the
                            // lower-cased table name, starting from the lower-case form that those
                            // catalogs store by default.
                            string[] restrictions = { null, null, tableName.ToLower() };
                            dt = connection.GetSchema("Columns", restrictions);
                        }
                        else if (model.DBType_Connection == SupportedDBType_Connection.REDSHIFT)
                        {
                            string[] restrictions = { null, null, tableName.ToLower() };
                            dt = connection.GetSchema("Columns", restrictions);
                        }
                        else if (model.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                        {
                            SnowFlake snowFlake = new SnowFlake();
                            // The Snowflake helper is given only the table name; the owner is not
                            // passed.
                            DataSet ds = snowFlake.GetColumns(connection.ConnectionString, tableName);
                            if (ds.Tables.Count > 0)
                                dt = ds.Tables[0];
                        }

                    }
                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }
                    
                            

                    //To get value for lower case name(Table)
                    try
                    {
                        // Second column lookup, only when nothing came back: the table name is
                        // lower-cased while the owner stays upper case.
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            // This reassignment is kept, so the TABLE_NAME parameter stored on
                            // each column later holds the lower-cased name if either fallback ran.
                            tableName = tableName.ToLower();
                            if (model.DBType_Connection == SupportedDBType_Connection.Oracle || model.DBType_Connection == SupportedDBType_Connection.Embedded_DataBase)
                            {
                                string[] restrictions = { ownerName, null, tableName, null };
                                dt = connection.GetSchema("Columns", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                string[] restrictions = { ownerName, tableName };
                                dt = connection.GetSchema("Columns", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.DB2)
                            {
                                string[] restrictions = { ownerName, null, tableName };
                                dt = connection.GetSchema("Columns", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                string[] restrictions = { null, null, tableName };
                                dt = connection.GetSchema("Columns", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.REDSHIFT)
                            {
                                string[] restrictions = { null,null, tableName };
                                dt = connection.GetSchema("Columns", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                            {
                                string[] restrictions = { ownerName, tableName };
                                dt = connection.GetSchema("Columns", restrictions);
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }
                    

                    //To get value for lower case name(Table)
                    try
                    {
                        // Third lookup keeps the lower-cased table name and, for every provider,
                        // drops the owner restriction. It can therefore return columns of
                        // same-named tables in other schemas.
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            tableName = tableName.ToLower();
                            if (model.DBType_Connection == SupportedDBType_Connection.Oracle || model.DBType_Connection == SupportedDBType_Connection.Embedded_DataBase)
                            {
                                string[] restrictions = { null, null, tableName, null };
                                dt = connection.GetSchema("Columns", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.SqlServer)
                            {
                                string[] restrictions = { null, tableName };
                                dt = connection.GetSchema("Columns", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.DB2)
                            {
                                string[] restrictions = { null, null, tableName };
                                dt = connection.GetSchema("Columns", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                string[] restrictions = { null, null, tableName };
                                dt = connection.GetSchema("Columns", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.REDSHIFT)
                            {
                                string[] restrictions = { null, null, tableName };
                                dt = connection.GetSchema("Columns", restrictions);
                            }
                            else if (model.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                            {
                                string[] restrictions = { null, tableName };
                                dt = connection.GetSchema("Columns", restrictions);
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }
                    
                        
                    // If the last attempt left dt null, this throws and the outer catch returns
                    // the list as collected so far; here it would be empty.
                    foreach (DataRow row in dt.Rows)
                    {
                        // Columns are new models rather than clones of the table, so only the
                        // properties set below are filled in.
                        DBModel newModel = new DBModel();
                        if (model.DBType_Connection == SupportedDBType_Connection.Oracle ||model.DBType_Connection == SupportedDBType_Connection.PostgreSql || model.DBType_Connection == SupportedDBType_Connection.Embedded_DataBase)
                        {
                            newModel.Name = row["COLUMN_NAME"].ToString();
                            // DB2 and REDSHIFT rows set only Name, so their Data_type, and the
                            // DATA_TYPE parameter below, keep the model's default value.
                            newModel.Data_type = row["DATA_TYPE"].ToString();
                        }
                        if (model.DBType_Connection == SupportedDBType_Connection.DB2 || model.DBType_Connection == SupportedDBType_Connection.REDSHIFT)
                        {
                            newModel.Name = row["COLUMN_NAME"].ToString();
                        }
                        if (model.DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            // SqlServer column names are wrapped in double quotes. For example,
                            // the column Order Id becomes "Order Id", so the name can be used as a
                            // quoted identifier.
                            newModel.Name = "\"" + row["NAME"].ToString() + "\"";
                            newModel.Data_type = row["DATATYPE"].ToString();
                            // Only the SqlServer branch fills Data_lenghth from the LENGTH column.
                            newModel.Data_lenghth = row["LENGTH"].ToString();
                        }
                        if (model.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                        {
                            newModel.Name = row["COLUMN_NAME"].ToString();
                            newModel.Data_type = row["DATA_TYPE"].ToString();
                        }
                        if (model.DBType_Connection == SupportedDBType_Connection.Oracle || model.DBType_Connection == SupportedDBType_Connection.Embedded_DataBase)
                        {
                            newModel.Name = row["COLUMN_NAME"].ToString();
                        }

                        // These parameters copy onto each column the table and owner context used
                        // in the query, since column models are not clones of the table.
                        newModel.AddUpdateParameter("TABLE_NAME", tableName);
                        newModel.AddUpdateParameter("DATA_TYPE", newModel.Data_type);
                        newModel.AddUpdateParameter("DATA_LENGTH", newModel.Data_lenghth);
                        // OWNER is the upper-cased and trimmed owner name, whichever attempt
                        // produced the rows.
                        newModel.AddUpdateParameter("OWNER", ownerName);
                        newModel.ModelType = BIModelType.Attribute;
                        newModel.Parent = model;
                        newModel.Repository = this.SelectedRepository;
                        // Columns are leaf nodes in the tree.
                        newModel.HasChildren = false;

                        list.Add(newModel);
                    }
                }///End of else if condition
            }
            catch (Exception e)
            {
                // Catches connection, registration and row-reading failures; they are logged and
                // the method still returns the list.
                Logger4Net.WriteException(e);
            }
            finally
            {
                // Runs on success and on failure, so the connection opened above is always passed
                // to DB.Close, including when it is still null.
                DB.Close(connection);
            }
            // Holds the schema's table nodes, the table's column nodes, or nothing when no rows
            // were found or an early step failed.
            return list;
        }
    }

}
