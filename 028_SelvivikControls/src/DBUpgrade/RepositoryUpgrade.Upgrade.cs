/*
 * Runs SQL Server script files from the application's Scripts\SQLSERVER folder against the
 * repository's database, either building a new repository or upgrading an existing one depending
 * on the flag passed in. All the work happens on a background task that is started and not
 * awaited, so the returned task completes before any script has run. Each file is read line by
 * line, and the lines are collected into one statement until a header line closes it. The closed
 * statement is then discarded, run as reference-data inserts, run directly, or compared through a
 * temporary table, depending on its leading keyword and the run mode. Errors from individual
 * statements are logged and reported through ApplicationDispatcher and obj.Log, and processing
 * moves on. When every file is done, a message looked up by code is shown as an alert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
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
        /// Upgrade repository/create repository if not do. Used for upgrading.
        /// </summary>
        public static async Task Upgrade(Repository repository, bool _isNewRun)
        {
            // The task is discarded rather than awaited, and the method has no await of its own,
            // so a caller awaiting Upgrade resumes right away while the scripts keep running on a
            // worker thread.
            _ = Task.Factory.StartNew(() =>
            {
                ConfigurationHelper.SetCultureSettings();
                // The repository's display name is the key into DBManager.Databases, and every
                // later lookup in this method uses the same key; a name with no entry fails here,
                // before the try blocks.
                Database db = DBManager.Databases[repository.Display_name];
                DbProviderFactory factory = DB.GetFactory(db.ConnectionStringBuilder);
                DbConnection connection = factory.CreateConnection();
                connection.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                try
                {
                    // A failed open is only logged and shown as an alert; script processing still
                    // goes ahead, because the statements below run through DB.ExecuteNonQuery with
                    // a Database object rather than through this connection.
                    connection.Open();
                }
                catch (Exception ex)
                {
                    // The alert runs through ApplicationDispatcher rather than on this worker
                    // thread, because the code here is not on the UI thread.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, ex.Message);
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = ex.Message,
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    });
                }
                try
                {
                    StreamReader sr = null;
                    // If the Scripts\SQLSERVER folder is missing, Directory.GetFiles throws, and
                    // the outer catch at the end shows the exception message instead of the
                    // completion alert.
                    string[] filespath = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", "SQLSERVER"));
                    for (int pathindex = 0; pathindex < filespath.Length; pathindex++)
                    {
                        // stmt, FirstLine and string_value are reset for each file, so a statement
                        // never spans two files.
                        sr = new System.IO.StreamReader(filespath[pathindex].ToString());
                        string stmt = "";
                        string line = sr.ReadLine();
                        string FirstLine = "";
                        string string_value = "";
                        // A statement runs only when a later header line is reached, so any text
                        // collected after a file's last header line is dropped when the file ends.
                        while (line != null)
                        {
                            if (connection.ConnectionString == "")
                            {
                                GetConnectionObject(repository);
                            }
                            // Header lines close the current statement. A line counts as a header
                            // when, after surrounding spaces and dashes are trimmed, it starts
                            // with DDL, Constraints, DATA FOR TABLE or END DATA FOR TABLE; for
                            // example "-- DDL for Table X" becomes "DDL for Table X".
                            if (!line.Trim().Trim('-').Trim().StartsWith("DDL") &&
                                !line.Trim().Trim('-').Trim().StartsWith("Constraints") &&
                                !line.Trim().Trim('-').Trim().StartsWith("DATA FOR TABLE") &&
                                !line.Trim().Trim('-').Trim().StartsWith("END DATA FOR TABLE"))
                            {
                                // Blank lines and SQL line comments are never added to a
                                // statement.
                                if (line.Trim() != "" && !line.Trim().StartsWith("--"))
                                {
                                    if (stmt.Trim() == "")
                                    {
                                        // FirstLine keeps the first line of the statement being
                                        // collected, and the success messages below quote it.
                                        FirstLine = line;
                                    }
                                    // Lines are joined with a newline and a space. The insert
                                    // splitting below depends on this: a line that ends in ';'
                                    // followed by the next line gives the ";\n" separator.
                                    stmt = stmt + "\n " + line;
                                }
                            }
                            else
                            {
                                // Reached on a header line. A non-empty collected statement is
                                // handled here; for an empty one, the code only falls through to
                                // the reset at the end of the loop.
                                if (stmt.Trim() != "")
                                {
                                    stmt = stmt.Trim();
                                    // A trailing ';' and then a trailing '/' are removed, so
                                    // "CREATE TABLE X (...);" is passed on as "CREATE TABLE X
                                    // (...)".
                                    if (stmt.EndsWith(";")) stmt = stmt.Remove(stmt.Length - 1);
                                    if (stmt.EndsWith("/")) stmt = stmt.Remove(stmt.Length - 1);
                                    // ALTER and CREATE UNIQUE INDEX statements are discarded in
                                    // both modes. After stmt is cleared, continue goes back to the
                                    // loop with the same header line still current; stmt is now
                                    // empty, so that pass only resets stmt and reads the next
                                    // line.
                                    if (stmt.ToLower().StartsWith("alter"))
                                    {
                                        stmt = "";
                                        continue;
                                    }
                                    if (stmt.ToLower().StartsWith("create unique index"))
                                    {
                                        stmt = "";
                                        continue;
                                    }
                                    // A block that starts with a "REM INSERTING" line holds the
                                    // insert statements for one table's reference data.
                                    if (stmt.ToLower().StartsWith("rem inserting"))
                                    {
                                        if (stmt.ToLower().Contains("insert "))
                                        {
                                            // Everything before the first "insert " is cut off, so
                                            // stmt now begins at the first insert statement of the
                                            // block.
                                            int index = stmt.ToLower().IndexOf("insert ");
                                            stmt = stmt.Substring(index);
                                            // The table name is the text between the 11-character
                                            // "insert into" prefix and the first '('. For example,
                                            // "Insert into T_GROUPS (ID,NAME) values (...)" gives
                                            // Substring(11, 21 - 11) = " T_GROUPS ", which trims
                                            // to "T_GROUPS".
                                            string_value = stmt.Trim().Substring(11, stmt.IndexOf('(') - 11).Trim();
                                            // Only tables whose name starts with one of these
                                            // prefixes are reloaded. For any other table, continue
                                            // re-reads the same header line while stmt still
                                            // begins with its insert text; the later branches skip
                                            // statements that start with "insert into", so such a
                                            // block is cleared without being run.
                                            if (!string_value.StartsWith("T_BI_CONNECTIONS") && !string_value.StartsWith("T_GROUPS") && !string_value.StartsWith("T_VERSION_MAP") && !string_value.StartsWith("T_LOGIN_USERS")
                                                && !string_value.StartsWith("T_MAPPING_CONNECTION_GROUPS") && !string_value.StartsWith("T_MAPPING_USERGROUPS") && !string_value.StartsWith("T_ACCESS_LEVELS") && !string_value.StartsWith("T_STATUS_MESSAGE")
                                                && !string_value.StartsWith("T_FORMATS") && !string_value.StartsWith("T_MAPPING_DATATYPES") && !string_value.StartsWith("T_KEYWORDS") && !string_value.StartsWith("T_LOOKUP")
                                                && !string_value.StartsWith("T_DATATYPE_MAPPING") && !string_value.StartsWith("T_DATATYPE_OPERATORS") && !string_value.StartsWith("T_DM_OPERATORS")) continue;

                                            // The table is emptied before it is reloaded, so
                                            // running the upgrade again does not add the script
                                            // rows a second time. A failed delete is logged, and
                                            // the inserts still go ahead.
                                            string V_query = "Delete from " + string_value;

                                            Database databasesss = DBManager.Databases[repository.Display_name];
                                            try
                                            {
                                                _ = DB.ExecuteNonQuery(databasesss, V_query.Trim());
                                            }
                                            catch (Exception ex)
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                                                    obj.Log("Error : " + ex.Message);
                                                });
                                            }

                                            // The version table does not get the script's rows.
                                            // Instead, one row built from ProductDet.Version is
                                            // inserted.
                                            if (string_value.StartsWith("T_VERSION_MAP"))
                                            {
                                                string[] lines = stmt.Split(new string[] { ";\n" }, StringSplitOptions.None);
                                                // Splitting the first insert on ')' and keeping the
                                                // part before the first ')' leaves "insert into
                                                // T_VERSION_MAP (col list". The version values are
                                                // then appended after a closing ')'.
                                                string[] Attributeline = lines[0].Split(')');
                                                // The row is the product version, a null, and the
                                                // product version twice more. For example, version
                                                // 5.2 gives ...)values('5.2',(null),'5.2','5.2').
                                                string final_string = Attributeline[0] + ")values('" + ProductDet.Version + "',(null),'" + ProductDet.Version + "','" + ProductDet.Version + "')";
                                                Database DatabaseVersion = DBManager.Databases[repository.Display_name];
                                                try
                                                {
                                                    _ = DB.ExecuteNonQuery(DatabaseVersion, final_string);
                                                }
                                                catch (Exception ex)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                                                        obj.Log("Error : " + ex.Message);
                                                    });
                                                }
                                            }
                                            else
                                            {
                                                Database DatabaseLookup = DBManager.Databases[repository.Display_name];
                                                // Each element is one insert statement. The final
                                                // statement has no ";\n" after it because the
                                                // trailing ';' was removed when the statement was
                                                // closed.
                                                string[] lines = stmt.Split(new string[] { ";\n" }, StringSplitOptions.None);
                                                // ParallelScriptInsertCount sets how many inserts
                                                // may run at once. A missing number or one that does
                                                // not parse leaves 0, and 0 is turned into 1 on the
                                                // next line. For example, a setting of "4" allows
                                                // four inserts to run at once, and "abc" runs them
                                                // one at a time.
                                                int parallelInsertCount = 0; int.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelScriptInsertCount"].ToString(), out parallelInsertCount);
                                                ParallelOptions parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = parallelInsertCount == 0 ? 1 : parallelInsertCount };
                                                // The inserts of one table run concurrently with no
                                                // defined order. Each failure is logged on its own,
                                                // and the remaining inserts continue.
                                                Parallel.ForEach(lines, parallelOptions, (ins_statement, loopstate) =>
                                                {
                                                    try
                                                    {
                                                        // The $#$REPOSITORY$#$ placeholder in script text is
                                                        // replaced with the repository's display name before
                                                        // the statement runs.
                                                        ins_statement = ins_statement.Replace("$#$REPOSITORY$#$", repository.Display_name);
                                                        _ = DB.ExecuteNonQuery(DatabaseLookup, ins_statement);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                                        {
                                                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                                                            obj.Log("Error : " + ex.Message);
                                                        });
                                                    }
                                                });
                                            }
                                        }
                                        // stmt is cleared after every REM INSERTING block,
                                        // including one with no insert in it, so none of the later
                                        // branches run for that block.
                                        stmt = "";
                                    }
                                    string error = "";
                                    // New-run mode: definitions are created directly. Statements
                                    // that start with "insert into" are never run by this branch.
                                    if (stmt.Trim() != "" && _isNewRun)
                                    {
                                        if (stmt.Trim().ToUpper().StartsWith("CREATE TABLE"))
                                        {
                                            Database database = DBManager.Databases[repository.Display_name];
                                            try
                                            {
                                                // ADO.NET returns -1 for statements that affect no
                                                // rows, such as CREATE TABLE, so only -1 is logged
                                                // as a success; any other count is not reported.
                                                int val = DB.ExecuteNonQuery(database, stmt.Trim());
                                                if (val == -1)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                        obj.Log("Info : " + FirstLine + "' statement executed successfully");
                                                    });
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                                                    obj.Log("Error : " + ex.Message);
                                                });
                                            }
                                        }
                                        else if (stmt.Trim().ToUpper().StartsWith("CREATE PROCEDURE"))
                                        {
                                            // Procedure text is sent as a command on a freshly
                                            // built connection from the same connection string.
                                            // The connection variable is reassigned here, so the
                                            // open call after all files are processed uses this
                                            // newest connection.
                                            factory = DB.GetFactory(db.ConnectionStringBuilder);
                                            connection = factory.CreateConnection();
                                            connection.ConnectionString = db.ConnectionStringBuilder.ConnectionString;

                                            DbCommand command1 = factory.CreateCommand();
                                            command1.Connection = connection;
                                            // GO is a batch separator for client tools, not SQL,
                                            // so it is removed. Only the mixed-case form is
                                            // removed when it appears; otherwise the upper-case
                                            // form is removed. Either way, every occurrence of
                                            // that text is removed, including any inside other
                                            // words.
                                            if (stmt.Contains("Go"))
                                            {
                                                stmt = stmt.Replace("Go", "");
                                            }
                                            else if (stmt.Contains("GO"))
                                            {
                                                stmt = stmt.Replace("GO", "");
                                            }
                                            command1.CommandText = stmt.Trim();
                                            connection.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                                            // The freshly created connection is closed, so it is
                                            // opened here before DB.ExecuteProcedure runs the
                                            // command.
                                            if (connection.State == ConnectionState.Closed)
                                            {
                                                connection.Open();
                                            }
                                            try
                                            {
                                                // Only a result of 0 is logged as a success. Other
                                                // results are neither reported nor treated as
                                                // errors.
                                                int r = DB.ExecuteProcedure(command1);
                                                if (r == 0)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                        obj.Log("Info : " + FirstLine + "' statement executed successfully");
                                                    });
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                                                    obj.Log("Error : " + ex.Message);
                                                });
                                            }
                                            stmt = stmt.Trim();
                                        }
                                        else if (!stmt.ToLower().StartsWith("insert into"))
                                        {
                                            // The only statements skipped here are CREATE OR
                                            // REPLACE TRIGGER statements in a file whose name ends
                                            // in SEQUENCES.sql. Every other remaining statement is
                                            // run as it is.
                                            if (!(filespath[pathindex].EndsWith("SEQUENCES.sql")) || (!stmt.Trim().ToUpper().StartsWith("CREATE OR REPLACE TRIGGER")))
                                            {
                                                Database database = DBManager.Databases[repository.Display_name];
                                                try
                                                {
                                                    DB.ExecuteNonQuery(database, stmt.Trim());
                                                }
                                                catch (Exception ex)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                                                        obj.Log("Error : " + ex.Message);
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    if (error == "")
                                    {
                                        int failed_table_count = 0;

                                        // Upgrade mode: an existing table is not recreated. A
                                        // temporary copy of its definition is created, and
                                        // PROC_ALTER_TABLES_SCRIPT compares the two. Other
                                        // definitions are run again.
                                        if (!_isNewRun)
                                        {
                                            if (stmt.Trim().ToUpper().StartsWith("CREATE TABLE"))
                                            {
                                                try
                                                {
                                                    // Bracketed names are assumed. For example, "CREATE
                                                    // TABLE [dbo].[T_USERS](...)" splits on '.' to
                                                    // "[T_USERS](...)"; the text after '[' is
                                                    // "T_USERS](...)", and the text before ']' is
                                                    // "T_USERS". A statement without '.' or '[' throws
                                                    // here and is only logged by the outer catch.
                                                    string[] schemaline = stmt.Split('.');
                                                    string tablenameandgarbage = schemaline[1].Split('[')[1];
                                                    string[] word = tablenameandgarbage.Split(']');
                                                    string_value = word[0];
                                                    // Every "[T_USERS]" in the statement becomes
                                                    // "[TEMP_T_USERS]", so the CREATE builds the
                                                    // temporary table instead of touching the existing
                                                    // one.
                                                    stmt = stmt.Trim().Replace("[" + string_value + "]", "[TEMP_" + string_value + "]");

                                                    try
                                                    {
                                                        _ = DB.ExecuteNonQuery(db, stmt.Trim());
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                                        {
                                                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                                                            obj.Log("Error : " + ex.Message);
                                                        });
                                                    }

                                                    string tempTable = string_value;
                                                    string database = repository.Database.ToString();
                                                    string TempSchemaProc = "PROC_ALTER_TABLES_SCRIPT";
                                                    // The stored procedure receives the plain table name
                                                    // and the repository's database name, both in upper
                                                    // case. It returns a status through @par_out, and
                                                    // only the values 1 and 2 are reported further down.
                                                    DbCommand command1 = DB.CreateProcedure(db, TempSchemaProc);
                                                    command1.SetParameter("@par_Table_Name", tempTable.ToUpper());
                                                    command1.SetParameter("@par_DataBase", database.ToUpper());
                                                    command1.SetParameter("@par_out", SqlDbType.VarChar);
                                                    _ = command1.ExecuteNonQuery();

                                                    // int.Parse throws on a null or non-numeric output.
                                                    // The outer catch then logs the error, and the DROP
                                                    // of the temporary table below does not run for that
                                                    // table.
                                                    failed_table_count = int.Parse(command1.GetParameterValue("@par_out").ToString());


                                                    try
                                                    {
                                                        // The temporary table is dropped after the
                                                        // comparison, so the next upgrade run can create it
                                                        // again.
                                                        string V_query_stns = "DROP TABLE TEMP_" + string_value;
                                                        try
                                                        {
                                                            _ = DB.ExecuteNonQuery(db, V_query_stns.Trim());
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                                            {
                                                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                                                                obj.Log("Error : " + ex.Message);
                                                            });
                                                        }
                                                    }
                                                    catch { }
                                                }
                                                catch (Exception ex)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                                                        obj.Log("Error : " + ex.Message);
                                                    });
                                                }
                                            }
                                            else if (!stmt.ToLower().StartsWith("insert into"))
                                            {
                                                try
                                                {
                                                    // Views, procedures and other non-insert definitions
                                                    // are run again in upgrade mode, with GO removed in
                                                    // the same way as in the new-run branch.
                                                    Database database = DBManager.Databases[repository.Display_name];
                                                    try
                                                    {
                                                        if (stmt.Contains("Go"))
                                                        {
                                                            stmt = stmt.Replace("Go", "");
                                                        }
                                                        else if (stmt.Contains("GO"))
                                                        {
                                                            stmt = stmt.Replace("GO", "");
                                                        }
                                                        DB.ExecuteNonQuery(database, stmt.Trim());
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                                        {
                                                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                                                            obj.Log("Error : " + ex.Message);
                                                        });
                                                    }
                                                    // A re-run definition is never counted as an altered
                                                    // table, so the success messages below do not fire
                                                    // for it.
                                                    failed_table_count = 0;
                                                }
                                                catch (Exception ex)
                                                {
                                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                                    {
                                                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                                                        obj.Log("Error : " + ex.Message);
                                                    });
                                                }
                                            }
                                        }
                                        // The success line is logged only for status 1 or 2 from
                                        // PROC_ALTER_TABLES_SCRIPT. In new-run mode, and for a
                                        // status of 0, the count stays 0 and nothing is written
                                        // here.
                                        if (failed_table_count == 1)
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Trace, FirstLine + "' statement executed successfully");
                                                obj.Log("Info : " + FirstLine + "' statement executed successfully");
                                            });
                                        }
                                        else if (failed_table_count == 2)
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Trace, FirstLine + "' statement executed successfully");
                                                obj.Log("Info : " + FirstLine + "' statement executed successfully");
                                            });
                                        }
                                    }
                                    else
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, error);
                                            obj.Log("Error : " + error);
                                        });
                                    }
                                }
                                // Every header line ends the current statement, whether or not
                                // anything ran.
                                stmt = "";
                            }
                            line = sr.ReadLine();
                        }
                        // Each file's reader is closed before the next file is opened.
                        sr.Close();
                    }
                    // This opens the connection variable as it stands after all files, which is
                    // the latest connection built for a procedure if any was run. A failure is
                    // only logged.
                    try
                    {
                        connection.Open();
                    }
                    catch (Exception ex)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                            obj.Log("Error : " + ex.Message);
                        });
                    }
                    // The completion alert is shown after every file has been processed, including
                    // when individual statements failed. Its text comes from the message
                    // collection by code, and the same text is written at Debug level.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV056"),
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV056").ToString());
                    });
                    return;
                }
                catch (Exception ex)
                {
                    // Reached when listing or reading the script files fails, or when an error
                    // escapes the per-statement handlers. The exception message replaces the
                    // completion alert, and any files not yet processed are skipped.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, ex.Message);
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = ex.Message,
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    });
                    return;
                }
            });
        }
    }
}
