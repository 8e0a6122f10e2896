using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Product;

namespace Selvivik.Controls.DBUpgrade
{
    public static partial class RepositoryUpgrade
    {
        /// <summary>
        /// Runs every SQL file under Scripts\PostgreSQL, in file-name order, against the repository
        /// database, cut into statements at the same headers as the other engines' scripts. The
        /// scripts create only what is missing and replace the functions, so an upgrade runs the
        /// same statements; the data blocks reload their tables on a new run only, and
        /// T_VERSION_MAP always gets the product version. Returns the statements that failed.
        /// </summary>
        public static List<String> PostgreSQL_Repository_Scripts(Database db, bool isNewRun)
        {
            List<String> failed = new List<String>();
            String[] scripts = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", "PostgreSQL"), "*.sql").OrderBy(f => f, StringComparer.Ordinal).ToArray();
            using (DbConnection connection = DB.CreateConnection(db))
            {
                foreach (String file in scripts)
                {
                    String Script = "";
                    foreach (String line in File.ReadLines(file))
                    {
                        String header = line.Trim().Trim('-').Trim();
                        if (!header.StartsWith("DDL") && !header.StartsWith("Constraints") && !header.StartsWith("DATA FOR TABLE") && !header.StartsWith("END DATA FOR TABLE"))
                        {
                            if (line.Trim() != "" && !line.Trim().StartsWith("--"))
                                Script = Script + "\n " + line;
                            continue;
                        }
                        Script = Script.Trim().TrimEnd(';');
                        if (Script.ToLower().StartsWith("rem inserting") && Script.ToLower().Contains("insert "))
                        {
                            Script = Script.Substring(Script.ToLower().IndexOf("insert "));
                            String table = Script.Substring(11, Script.IndexOf('(') - 11).Trim();
                            if (table.ToUpper() == "T_VERSION_MAP")
                            {
                                RunStatement(connection, "Delete from " + table, null, failed);
                                RunStatement(connection, Script.Split(')')[0] + ") values (@version, null, @version, @version)", ProductDet.Version, failed);
                            }
                            else if (isNewRun)
                            {
                                RunStatement(connection, "Delete from " + table, null, failed);
                                foreach (String insert in Script.Split(new String[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries))
                                    RunStatement(connection, insert, null, failed);
                            }
                        }
                        else if (Script != "")
                            RunStatement(connection, Script, null, failed);
                        Script = "";
                    }
                }
            }
            return failed;
        }

        /// <summary>
        /// Runs one statement, with the product version as @version where given; a failure is
        /// logged and added to the failed list, and the run goes on.
        /// </summary>
        private static void RunStatement(DbConnection connection, String statement, String version, List<String> failed)
        {
            try
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = statement;
                    if (version != null)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = "version";
                        parameter.Value = version;
                        command.Parameters.Add(parameter);
                    }
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Repository script failed: " + ex.Message + Environment.NewLine + statement);
                failed.Add(ex.Message + " in: " + statement.Trim().Split('\n')[0]);
            }
        }
    }
}
