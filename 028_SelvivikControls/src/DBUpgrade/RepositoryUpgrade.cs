/*
 * Runs the Oracle SQL script files found under Scripts/Oracle in the application folder against a
 * repository's database. It first snapshots the owner's sequences and tables into DataSets, then
 * reads each file line by line, buffering statement text and flushing the buffer whenever a
 * section-marker comment arrives. Each flushed statement is routed by its leading keywords and by
 * the _isNewRun flag. A new run creates objects and reloads a fixed set of lookup tables, while an
 * upgrade run refreshes only T_VERSION_MAP, builds a T_-prefixed table copy for
 * PROC_ALTER_TABLES_SCRIPT and skips sequences already in the snapshot. Afterwards it compiles
 * procedures, reports completion on the UI dispatcher and closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Product;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;

namespace Selvivik.Controls.DBUpgrade
{
    public static partial class RepositoryUpgrade
    {
        /// <summary>
        /// Files are processed in the order Directory.GetFiles returns them, which is not
        /// guaranteed to be sorted by name. Failures of single statements are caught one by one and
        /// do not stop later statements. Only exceptions raised outside those handlers, such as a
        /// missing script folder or a malformed data block, end the run early, and the finally
        /// block still closes the connection.
        /// </summary>
        static void Oracle_Repository_Scripts(Repository repository)
        {
            // Culture settings are applied before any SQL text is built or parsed. connection1 is
            // only created here, not opened; the command objects below carry it into
            // DB.CreateDataSet.
            ConfigurationHelper.SetCultureSettings();
            // The Database entry is keyed by the repository's display name, and the later lookups
            // in this method use the same key.
            Database db = DBManager.Databases[repository.Display_name];
            DbProviderFactory factory = DB.GetFactory(db.ConnectionStringBuilder);
            DbConnection connection1 = factory.CreateConnection();
            connection1.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
            String error;
            String FirstLine = "";
            String lastTableINserted = "";
            // Both snapshots start as empty DataSets, so a failed query still leaves an object
            // whose Tables collection can be checked.
            DataSet connVersions = new DataSet();
            DataSet ds = new DataSet();
            try
            {
                DbCommand selectCmd = null;
                selectCmd = factory.CreateCommand();
                selectCmd.Connection = connection1;
                // Sequences owned by the repository user; the upgrade path uses this list to skip
                // CREATE SEQUENCE statements for sequences that already exist.
                selectCmd.CommandText = "Select * from ALL_SEQUENCES WHERE SEQUENCE_OWNER=:owner";
                // The owner is upper-cased because Oracle stores unquoted identifiers in upper
                // case, so a mixed-case login name would match no rows otherwise.
                AddOwnerParameter(selectCmd, repository.UserName.ToUpper());
                selectCmd.CommandTimeout = db.CommandTimeout;
                connVersions = DB.CreateDataSet(selectCmd, "ALL_SEQUENCES");
            }
            catch (Exception ex)
            {
                // On failure the snapshot is replaced by an empty DataSet and the error is logged;
                // the upgrade path sees Tables.Count of zero and queries again when it first needs
                // the list.
                connVersions = new DataSet();
                Logger4Net.WriteException(ex);
            }
            try
            {
                DbCommand selectCmd = null;
                selectCmd = factory.CreateCommand();
                selectCmd.Connection = connection1;
                // Tables owned by the same user, stored under the table name ALLTABLES; the
                // upgrade path uses it to decide whether a T_ table copy is dropped.
                selectCmd.CommandText = "Select * from ALL_TABLES WHERE OWNER=:owner";
                AddOwnerParameter(selectCmd, repository.UserName.ToUpper());
                selectCmd.CommandTimeout = db.CommandTimeout;
                ds = DB.CreateDataSet(selectCmd, "ALLTABLES");
            }
            catch (Exception ex)
            {
                // As with the sequence snapshot, an empty DataSet here makes the upgrade path
                // re-query before reading ALLTABLES.
                ds = new DataSet();
                Logger4Net.WriteException(ex);
            }

            try
            {
                try
                {
                    StreamReader reader = null;
                    // Every file in the folder is treated as a script, whatever its extension, and
                    // the folder must exist or the outer catch reports the error and no file runs.
                    String[] scripts = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", "Oracle"));
                    for (int k = 0; k < scripts.Length; k++)
                    {
                        // Per-file state is reset below: the statement buffer, FirstLine, the last
                        // data table name and passwrd keep their values only between statements of
                        // the same file.
                        reader = new StreamReader(scripts[k].ToString());
                        String Script = "";

                        String line = reader.ReadLine();
                        FirstLine = "";
                        lastTableINserted = "";
                        String passwrd = "";

                        // Each pass handles one line: a marker line flushes the buffered
                        // statement, any other line is appended to it. The buffer is flushed only
                        // at marker lines, so text after a file's last marker is discarded when
                        // the next file resets it.
                        while (line != null)
                        {
                            // When the connection string is empty, GetConnectionObject is called
                            // for the repository; its return value is not used here.
                            if (connection1.ConnectionString == "")
                            {
                                GetConnectionObject(repository);
                            }
                            // A marker is recognised after trimming spaces and dashes from both
                            // ends, so "-- DDL for Table GROUPS" becomes "DDL for Table GROUPS"
                            // and matches. A line made only of dashes trims to an empty string,
                            // matches no marker and is dropped below as a comment line.
                            if (line.Trim().Trim('-').Trim().StartsWith("DDL") || line.Trim().Trim('-').Trim().StartsWith("Constraints") || line.Trim().Trim('-').Trim().StartsWith("DATA FOR TABLE") || line.Trim().Trim('-').Trim().StartsWith("END DATA FOR TABLE"))
                            {

                                // An empty buffer, such as two markers in a row, goes straight to
                                // the reset at the end of this branch.
                                if (!(Script.Trim() == ""))
                                {
                                    error = "";
                                    Script = Script.Trim();
                                    // The semicolon is removed before the slash is checked, so a
                                    // PL/SQL block ending "END;" then "/" loses only the slash and
                                    // keeps the END; it needs, while "CREATE TABLE ... ;" loses
                                    // its trailing semicolon.
                                    if (Script.EndsWith(";"))
                                        Script = Script.Remove(Script.Length - 1);
                                    if (Script.EndsWith("/"))
                                        Script = Script.Remove(Script.Length - 1);
                                    // ALTER statements and unique-index creation are dropped. The
                                    // continue skips the ReadLine at the end of the loop, so the
                                    // same marker line is examined again with an empty buffer,
                                    // takes the reset path and then moves on.
                                    if (Script.ToLower().StartsWith("alter"))
                                    {
                                        Script = "";
                                        continue;
                                    }
                                    else if (Script.ToLower().StartsWith("create unique index"))
                                    {
                                        Script = "";
                                        continue;
                                    }
                                    else if (Script.ToLower().StartsWith("rem inserting"))
                                    {
                                        if (Script.ToLower().Contains("insert "))
                                        {
                                            int index1 = Script.ToLower().IndexOf("insert ");
                                            Script = Script.Substring(index1);
                                            // The name is read between the 11 characters of
                                            // "insert into" and the first parenthesis: for "insert
                                            // into T_GROUPS (ID,NAME) values (...)" the
                                            // parenthesis is at index 21, Substring(11, 10) gives
                                            // " T_GROUPS " and trimming leaves T_GROUPS.
                                            lastTableINserted = Script.Trim().Substring(11, Script.IndexOf('(') - 11).Trim();

                                            // On a new run only the listed tables are reloaded.
                                            // The checks use StartsWith, so a name such as
                                            // T_LOOKUP_X also counts as T_LOOKUP.
                                            if (_isNewRun)
                                            {
                                                if (!lastTableINserted.StartsWith("T_BI_CONNECTIONS") && !lastTableINserted.StartsWith("T_GROUPS") && !lastTableINserted.StartsWith("T_VERSION_MAP") && !lastTableINserted.StartsWith("T_LOGIN_USERS") && !lastTableINserted.StartsWith("T_MAPPING_CONNECTION_GROUPS") && !lastTableINserted.StartsWith("T_MAPPING_USERGROUPS") && !lastTableINserted.StartsWith("T_ACCESS_LEVELS") && !lastTableINserted.StartsWith("T_STATUS_MESSAGE")
                                                    && !lastTableINserted.StartsWith("T_FORMATS") && !lastTableINserted.StartsWith("T_MAPPING_DATATYPES") && !lastTableINserted.StartsWith("T_KEYWORDS") && !lastTableINserted.StartsWith("T_LOOKUP")
                                                    && !lastTableINserted.StartsWith("T_DATATYPE_MAPPING") && !lastTableINserted.StartsWith("T_DATATYPE_OPERATORS") && !lastTableINserted.StartsWith("T_DM_OPERATORS"))
                                                    continue;
                                                // All existing rows are deleted first so the reload
                                                // replaces the table contents. A failed delete is
                                                // caught, and the inserts below still run.
                                                String deleteLOOKUP = "Delete from " + lastTableINserted;
                                                db = DBManager.Databases[repository.Display_name];
                                                try
                                                {
                                                    int recordAffected = DB.ExecuteNonQuery(db, deleteLOOKUP.Trim());
                                                    if (recordAffected == 1)
                                                    {
                                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                                        {
                                                        });
                                                    }
                                                }
                                                catch (Exception ex9)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                    });
                                                }
                                                int type_value = 0;
                                                if (type_value == 0)
                                                {
                                                    // Only the first statement's column list is kept and
                                                    // the file's values are replaced. For example,
                                                    // "insert into T_VERSION_MAP (A,B,C,D) values (...)"
                                                    // becomes "insert into T_VERSION_MAP
                                                    // (A,B,C,D)values('v',(null),'v','v')", with v being
                                                    // ProductDet.Version, and exactly one row is
                                                    // inserted.
                                                    if (lastTableINserted.StartsWith("T_VERSION_MAP"))
                                                    {
                                                        // Statements were joined with "\n " when buffered,
                                                        // so splitting on ";\n" separates consecutive
                                                        // INSERTs; the final one already lost its semicolon
                                                        // during trimming.
                                                        String[] appended_script1 = Script.Split(new String[] { ";\n" }, StringSplitOptions.None);
                                                        String[] columns1 = appended_script1[0].Split(')');
                                                        String Script1 = columns1[0] + ")values('" + ProductDet.Version + "',(null),'" + ProductDet.Version + "','" + ProductDet.Version + "')";
                                                        db = DBManager.Databases[repository.Display_name];
                                                        try
                                                        {
                                                            int recordAffected = DB.ExecuteNonQuery(db, Script1);
                                                            if (recordAffected == 1)
                                                            {
                                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                                {
                                                                });
                                                            }
                                                        }
                                                        catch (Exception ex9)
                                                        {
                                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                                            {
                                                            });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Other tables get every INSERT of the block
                                                        // executed, each piece trimmed to remove the leading
                                                        // space left by the join.
                                                        Database dbs = DBManager.Databases[repository.Display_name];
                                                        String[] str1 = Script.Split(new String[] { ";\n" }, StringSplitOptions.None);
                                                        int par_count = 0;
                                                        // The degree of parallelism comes from the
                                                        // ParallelScriptInsertCount setting. "4" allows four
                                                        // concurrent inserts, while an unparsable value or
                                                        // "0" leaves par_count at 0 and falls back to 1.
                                                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelScriptInsertCount"].ToString(), out par_count);
                                                        ParallelOptions po = new ParallelOptions();
                                                        po.MaxDegreeOfParallelism = par_count == 0 ? 1 : par_count;
                                                        // The inserts run concurrently, so their order is
                                                        // not preserved and each failure is caught
                                                        // separately without stopping the others.
                                                        // Parallel.ForEach returns only after every
                                                        // statement has finished, so the next block never
                                                        // overlaps this one.
                                                        Parallel.ForEach(str1, po, (my_script, state) =>
                                                        {
                                                            try
                                                            {
                                                                int recordAffected = DB.ExecuteNonQuery(dbs, my_script.Trim());
                                                            }
                                                            catch (Exception ex9)
                                                            {
                                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                                {
                                                                });
                                                            }
                                                        });
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // On an upgrade run only T_VERSION_MAP data is
                                                // applied. Other data blocks are dropped through the
                                                // same re-read of the marker line as above.
                                                if (!lastTableINserted.StartsWith("T_VERSION_MAP"))
                                                    continue;
                                                // The same delete-then-insert as the new-run path,
                                                // so after both succeed the table holds just the
                                                // single version row built below.
                                                String deleteLOOKUP = "Delete from " + lastTableINserted;
                                                db = DBManager.Databases[repository.Display_name];
                                                try
                                                {
                                                    int recordAffected = DB.ExecuteNonQuery(db, deleteLOOKUP.Trim());
                                                    if (recordAffected == 1)
                                                    {
                                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                                        {
                                                        });
                                                    }
                                                }
                                                catch (Exception ex9)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                    });
                                                }
                                                int type_value = 0;
                                                if (type_value == 0)
                                                {
                                                    if (lastTableINserted.StartsWith("T_VERSION_MAP"))
                                                    {
                                                        String[] appended_script1 = Script.Split(new String[] { ";\n" }, StringSplitOptions.None);
                                                        String[] columns1 = appended_script1[0].Split(')');
                                                        String Script1 = columns1[0] + ")values('" + ProductDet.Version + "',(null),'" + ProductDet.Version + "','" + ProductDet.Version + "')";
                                                        db = DBManager.Databases[repository.Display_name];
                                                        try
                                                        {
                                                            int recordAffected = DB.ExecuteNonQuery(db, Script1);
                                                            if (recordAffected == 1)
                                                            {
                                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                                {
                                                                });
                                                            }
                                                        }
                                                        catch (Exception ex9)
                                                        {
                                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                                            {
                                                            });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Database dbs = DBManager.Databases[repository.Display_name];
                                                        String[] str1 = Script.Split(new String[] { ";\n" }, StringSplitOptions.None);
                                                        int par_count = 0;
                                                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelScriptInsertCount"].ToString(), out par_count);
                                                        ParallelOptions po = new ParallelOptions();
                                                        po.MaxDegreeOfParallelism = par_count == 0 ? 1 : par_count;
                                                        Parallel.ForEach(str1, po, (my_script, state) =>
                                                        {
                                                            try
                                                            {
                                                                int recordAffected = DB.ExecuteNonQuery(dbs, my_script.Trim());
                                                            }
                                                            catch (Exception ex9)
                                                            {
                                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                                {
                                                                });
                                                            }
                                                        });
                                                    }
                                                }
                                            }
                                        }
                                        // Every data block leaves an empty buffer here, so none of
                                        // the statement branches below execute anything for it.
                                        Script = "";
                                    }
                                    // On a new run, DDL is executed by kind: tables, sequences,
                                    // indexes, procedures and functions, then any other non-INSERT
                                    // statement.
                                    if (Script.Trim() != "" && _isNewRun)
                                    {
                                        if (Script.Trim().ToUpper().StartsWith("CREATE TABLE"))
                                        {
                                            String str = Script.Split('"')[1];
                                            db = DBManager.Databases[repository.Display_name];
                                            try
                                            {
                                                // Errors are caught per statement, so a table that
                                                // cannot be created does not stop the rest of the
                                                // file.
                                                int result = DB.ExecuteNonQuery(db, Script.Trim());
                                                if (result == -1)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                    });
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                });
                                            }
                                        }
                                        else if (Script.Trim().ToUpper().StartsWith("CREATE SEQUENCE"))
                                        {
                                            String seqname = Script.Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries)[2];
                                            seqname = seqname.Replace('"', ' ').Replace('/', ' ').Trim();
                                            db = DBManager.Databases[repository.Display_name];
                                            try
                                            {
                                                // On a new run the sequence is created without
                                                // consulting the sequence snapshot.
                                                int result = DB.ExecuteNonQuery(db, Script.Trim());
                                                if (result == -1)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                    });
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                });
                                            }
                                        }
                                        else if (Script.Trim().ToUpper().StartsWith("CREATE INDEX"))
                                        {
                                            String seqname = Script.Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries)[2];
                                            seqname = seqname.Replace('"', ' ').Replace('/', ' ').Trim();
                                            db = DBManager.Databases[repository.Display_name];
                                            try
                                            {
                                                // The row count is ignored for indexes; only a
                                                // thrown error reaches the catch.
                                                DB.ExecuteNonQuery(db, Script.Trim());

                                            }
                                            catch (Exception ex)
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                });
                                            }
                                        }
                                        else if (Script.Trim().ToUpper().StartsWith("CREATE OR REPLACE PROCEDURE"))
                                        {
                                            // connection1 is replaced by a fresh connection for
                                            // each procedure. The later reopen and the finally
                                            // block act on whichever object it holds last.
                                            factory = DB.GetFactory(db.ConnectionStringBuilder);
                                            connection1 = factory.CreateConnection();
                                            connection1.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                                            DbCommand cmd7 = null;
                                            cmd7 = factory.CreateCommand();
                                            cmd7.Connection = connection1;
                                            cmd7.CommandText = Script.Trim();
                                            connection1.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                                            // The connection is opened explicitly because this
                                            // command is passed to DB.ExecuteProcedure directly,
                                            // unlike the ExecuteNonQuery calls, which take the
                                            // Database entry.
                                            if (connection1.State == ConnectionState.Closed)
                                                connection1.Open();
                                            try
                                            {
                                                // The command text is the whole CREATE OR REPLACE
                                                // block, with its final END; still present because
                                                // only the trailing slash was stripped.
                                                int result = DB.ExecuteProcedure(cmd7);
                                                if (result == 0)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                    });
                                                }
                                            }
                                            catch (Exception Ex5)
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                });
                                            }
                                            Script = Script.Trim();
                                        }
                                        else if (Script.Trim().ToUpper().StartsWith("CREATE OR REPLACE FUNCTION"))
                                        {
                                            // Functions follow the same path as procedures, again
                                            // replacing connection1 with a new connection.
                                            factory = DB.GetFactory(db.ConnectionStringBuilder);
                                            connection1 = factory.CreateConnection();
                                            connection1.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                                            DbCommand cmd7 = null;
                                            cmd7 = factory.CreateCommand();
                                            cmd7.Connection = connection1;
                                            cmd7.CommandText = Script.Trim();
                                            connection1.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                                            if (connection1.State == ConnectionState.Closed)
                                                connection1.Open();
                                            try
                                            {
                                                int result = DB.ExecuteProcedure(cmd7);
                                                if (result == 0)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                    });
                                                }
                                            }
                                            catch (Exception Ex5)
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                });
                                            }
                                            Script = Script.Trim();
                                        }
                                        else if (!Script.ToLower().StartsWith("insert into"))
                                        {
                                            // Triggers in a file whose name ends with
                                            // SEQUENCES.sql are skipped; everything else runs. The
                                            // condition fails only when both parts hold.
                                            if (!scripts[k].EndsWith("SEQUENCES.sql") || !Script.Trim().ToUpper().StartsWith("CREATE OR REPLACE TRIGGER"))
                                            {
                                                db = DBManager.Databases[repository.Display_name];
                                                try
                                                {
                                                    int result = DB.ExecuteNonQuery(db, Script.Trim());
                                                    if (result == 0)
                                                    {
                                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                                        {
                                                        });
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    if (error == "")
                                    {
                                        int type_value = 0;
                                        // The upgrade run does not execute CREATE TABLE directly.
                                        // It creates a T_-prefixed copy, runs
                                        // PROC_ALTER_TABLES_SCRIPT for the original name and then
                                        // drops the copy when it appears in the table snapshot.
                                        if (!_isNewRun)
                                        {
                                            if (Script.Trim().ToUpper().StartsWith("CREATE TABLE"))
                                            {
                                                try
                                                {
                                                    // The first quoted identifier is taken as the table
                                                    // name. For CREATE TABLE "GROUPS" ("ID" NUMBER,
                                                    // CONSTRAINT "GROUPS_PK" ...) str is GROUPS and the
                                                    // upper-cased text becomes CREATE TABLE "T_GROUPS".
                                                    // The match only works when the name was upper case,
                                                    // because the text is upper-cased before Replace.
                                                    String str = Script.Split('"')[1];
                                                    Script = Script.Trim().ToUpper().Replace("\"" + str + "\"", "\"T_" + str + "\"");

                                                    // The first quoted piece containing _PK or _IDX,
                                                    // such as GROUPS_PK, is taken as the constraint or
                                                    // index name so it can be prefixed too and not clash
                                                    // with the original table's name.
                                                    for (int i1 = 0; i1 < Script.Split('"').Length; i1++)
                                                    {
                                                        if (Script.Split('"')[i1].Contains("_PK") || Script.Split('"')[i1].Contains("_IDX"))
                                                        {
                                                            passwrd = Script.Split('"')[i1];
                                                            break;
                                                        }
                                                    }
                                                    // passwrd is reset only when a new file starts, so
                                                    // when no _PK or _IDX name is found, the name found
                                                    // for an earlier table in the same file is used.
                                                    Script = Script.Replace("\"" + passwrd + "\"", "\"T_" + passwrd + "\"");
                                                    try
                                                    {
                                                        // A failure to create the copy is logged on the UI
                                                        // dispatcher, and the procedure call still follows.
                                                        DB.ExecuteNonQuery(db, Script.Trim());
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                                        {
                                                            Logger4Net.Write(LogLevel.Error, ex.Message);
                                                        });
                                                    }
                                                    String str1 = str;
                                                    String connname = db.Name;
                                                    // The procedure receives the original table name and
                                                    // the database entry's name, both upper-cased, and
                                                    // returns its result in par_out.
                                                    string procName = "PROC_ALTER_TABLES_SCRIPT";
                                                    DbCommand selectCmd1 = DB.CreateProcedure(db, procName);
                                                    selectCmd1.SetParameter("par_Table_Name", str1.ToUpper());
                                                    selectCmd1.SetParameter("par_DataBase", connname.ToUpper());
                                                    selectCmd1.ExecuteNonQuery();
                                                    // If the table snapshot failed earlier, it is
                                                    // reloaded here. That happens after the copy was
                                                    // created, so the reloaded list includes the copy.
                                                    if (ds.Tables.Count <= 0)
                                                    {
                                                        DbCommand selectCmd2 = null;
                                                        selectCmd2 = factory.CreateCommand();
                                                        selectCmd2.Connection = connection1;
                                                        selectCmd2.CommandText = "Select * from ALL_TABLES WHERE OWNER=:owner";
                                                        AddOwnerParameter(selectCmd2, repository.UserName.ToUpper());
                                                        selectCmd2.CommandTimeout = db.CommandTimeout;
                                                        ds = DB.CreateDataSet(selectCmd2, "ALLTABLES");
                                                    }
                                                    // A par_out that is null or not numeric throws. The
                                                    // outer catch then skips the drop below, and
                                                    // type_value stays 0.
                                                    type_value = int.Parse(selectCmd1.GetParameterValue("par_out").ToString());
                                                    String tname = "T_" + str;
                                                    // The snapshot was normally taken before the run, so
                                                    // the copy is listed only if it already existed then
                                                    // or the list was just reloaded. Tables in the
                                                    // tablespace named by YAMLConstants.SYSTEM are never
                                                    // dropped.
                                                    var vals = ds.Tables["ALLTABLES"].AsEnumerable().Where(x => x.Field<String>("table_name").Equals(tname) && x.Field<String>("TABLESPACE_NAME") != YAMLConstants.SYSTEM);
                                                    if (vals.Count() > 0)
                                                    {
                                                        try
                                                        {
                                                            // A failed drop is written to the debug log only and
                                                            // does not affect the following statements.
                                                            String Script1 = "DROP TABLE T_" + str;
                                                            try
                                                            {
                                                                DB.ExecuteNonQuery(db, Script1.Trim());
                                                            }
                                                            catch (Exception ex9)
                                                            {
                                                                Logger4Net.Write(LogLevel.Debug, ex9.Message);
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                    });
                                                }
                                            }
                                            else if (!Script.ToLower().StartsWith("insert into"))
                                            {
                                                try
                                                {
                                                    db = DBManager.Databases[repository.Display_name];
                                                    if (Script.Trim().ToUpper().StartsWith("CREATE SEQUENCE"))
                                                    {
                                                        // When the sequence snapshot failed at the start, it
                                                        // is queried again before the first lookup.
                                                        if (connVersions.Tables.Count <= 0)
                                                        {
                                                            DbCommand selectCmd1 = null;
                                                            selectCmd1 = factory.CreateCommand();
                                                            selectCmd1.Connection = connection1;
                                                            selectCmd1.CommandText = "Select * from ALL_SEQUENCES WHERE SEQUENCE_OWNER=:owner";
                                                            AddOwnerParameter(selectCmd1, repository.UserName.ToUpper());
                                                            selectCmd1.CommandTimeout = db.CommandTimeout;
                                                            connVersions = DB.CreateDataSet(selectCmd1, "ALL_SEQUENCES");
                                                        }
                                                        // The name is the third space-separated token and
                                                        // keeps any quotes, unlike the new-run branch.
                                                        // "CREATE SEQUENCE SEQ_A START WITH 1" yields SEQ_A,
                                                        // but a quoted "SEQ_A" never equals a SEQUENCE_NAME
                                                        // value, so that sequence is treated as missing.
                                                        var seqname = Script.Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries)[2];
                                                        var vals1 = connVersions.Tables["ALL_SEQUENCES"].AsEnumerable().Where(x => x.Field<String>("SEQUENCE_NAME").Equals(seqname));
                                                        // The statement runs only when no row of the
                                                        // snapshot has this exact name.
                                                        if (vals1.Count() <= 0)
                                                        {
                                                            try
                                                            {
                                                                if (Script.Trim() != "")
                                                                {
                                                                    int result = DB.ExecuteNonQuery(db, Script.Trim());
                                                                    if (result == -1)
                                                                    {
                                                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                                                        {
                                                                        });
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception ex0)
                                                            {
                                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                                {
                                                                });
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Non-sequence statements such as views, triggers,
                                                        // procedures or indexes run again on every upgrade;
                                                        // failures are caught per statement.
                                                        try
                                                        {
                                                            if (Script.Trim() != "")
                                                            {
                                                                int result = DB.ExecuteNonQuery(db, Script.Trim());
                                                                if (result == 0)
                                                                {
                                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                                    {
                                                                    });
                                                                }
                                                            }
                                                        }
                                                        catch (Exception Ex5)
                                                        {
                                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                                            {
                                                            });
                                                        }
                                                    }
                                                    type_value = 0;
                                                }
                                                catch (Exception ex)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                    });
                                                }
                                            }
                                        }
                                        // The value 1 or 2 comes only from
                                        // PROC_ALTER_TABLES_SCRIPT; every other statement leaves
                                        // type_value at 0 and dispatches nothing.
                                        if (type_value == 1)
                                        {
                                            System.Action dum = () => { };
                                            ApplicationDispatcher.Instance.Dispatch(dum);
                                        }
                                        else if (type_value == 2)
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                            });
                                        }
                                    }
                                    else
                                    {
                                        System.Action err_action = () =>
                                        {
                                        };
                                        ApplicationDispatcher.Instance.Dispatch(err_action);
                                    }
                                }
                                // The buffer is cleared after every marker, whether or not a
                                // statement was executed.
                                Script = "";
                            }
                            else
                            {
                                // Blank lines and lines starting with -- are never buffered, so a
                                // comment inside a statement is dropped rather than sent to
                                // Oracle.
                                if (!(line.Trim() == "") && !line.Trim().StartsWith("--"))
                                {
                                    if (Script.Trim() == "")
                                    {
                                        FirstLine = line;
                                    }
                                    // Lines are joined with "\n ", which is what the ";\n" splits
                                    // of data blocks rely on to separate statements.
                                    Script = Script + "\n " + line;
                                }
                            }
                            // The continue statements above bypass this read, which is why they
                            // re-examine the current marker line.
                            line = reader.ReadLine();
                        }

                        reader.Close();
                    }
                    try
                    {
                        // Procedures are compiled once, after every script file has run.
                        RepositoryUpgrade.CompileOracleProcedures(repository);
                    }
                    catch (Exception ex)
                    {
                        // A compile failure is reported on the UI thread with a confirmation, an
                        // alert whose text ends with the exception message, and matching log
                        // entries.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV053").ToString());
                            Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV053").ToString());
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV055") + ex.Message,
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV055").ToString() + ex.Message);
                            Logger4Net.Write(LogLevel.Debug, ex.Message);
                        });
                    }

                    // connection1 is reopened with a command attached but no command text; only a
                    // failure to open is logged.
                    try
                    {
                        connection1.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                        DbCommand commmand = factory.CreateCommand();
                        commmand.Connection = connection1;
                        connection1.Open();
                    }
                    catch (Exception ex)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            Logger4Net.Write(LogLevel.Debug, ex.Message);
                        });
                    }

                    // The completion alert is shown whenever the file loop finishes, even when
                    // individual statements failed, because those failures were caught inside the
                    // loop.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV056"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV056").ToString());
                    });
                }
                catch (Exception ex)
                {
                    // Exceptions that escape the per-statement handlers, such as a missing folder
                    // or a data block without a parenthesis, end the run; their message is shown
                    // in an alert and logged.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.Write(LogLevel.Debug, ex.Message);
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = ex.Message,
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV056").ToString());
                    });
                }
            }
            finally
            {
                // Closes the connection object connection1 refers to at this point, which may be
                // one created for a procedure or function.
                DB.Close(connection1);
            }
        }

        /// <summary>
        /// Adds the owner bind value used by the ALL_SEQUENCES and ALL_TABLES queries, whose SQL
        /// refers to it as :owner.
        /// </summary>
        private static void AddOwnerParameter(DbCommand command, String owner)
        {
            // CreateParameter gives a parameter of the command's own provider type, so the helper
            // works with whatever factory created the command.
            DbParameter parameter = command.CreateParameter();
            // The name carries no colon; the colon appears only in the SQL text of the queries
            // above.
            parameter.ParameterName = "owner";
            parameter.Value = owner;
            command.Parameters.Add(parameter);
        }
    }
}
