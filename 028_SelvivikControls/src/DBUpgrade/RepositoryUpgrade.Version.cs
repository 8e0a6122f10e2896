using System;
using System.Linq;
using System.Data.Common;
using System.Threading.Tasks;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Product;
using Selvivik.Controls.Views;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.Controls.DBUpgrade
{
    public static partial class RepositoryUpgrade
    {
        /// <summary>
        /// The window the script runners write their progress to; held in a nested class, so the
        /// scripts can run where the window's type cannot be loaded (no WPF).
        /// </summary>
        static logwindow obj { get { return LogWindowHolder.Window; } set { LogWindowHolder.Window = value; } }

        static class LogWindowHolder
        {
            internal static logwindow Window;
        }

        /// <summary>True when the repository has no version row yet, so the scripts create it.</summary>
        static bool _isNewRun;

        /// <summary>
        /// Brings the repository to the program's version before anyone signs in: a repository
        /// whose T_VERSION_MAP already holds ProductDet.Version is left alone; one without the
        /// table is created, and an older one upgraded, by its engine's scripts, with the progress
        /// in the given window. False when the repository cannot be reached or, after the
        /// scripts, still does not carry the program's version.
        /// </summary>
        public static async Task<bool> CheckRepositoryVersion(Repository repository, logwindow window)
        {
            obj = window;
            return await Task.Run(() =>
            {
                Database db;
                try
                {
                    DBManager.AddDatabase(repository);
                    db = DBManager.Databases[repository.Display_name];
                    DB.CreateConnection(db).Close();
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    return false;
                }
                String version = ReadVersion(db);
                if (version == ProductDet.Version)
                    return true;
                _isNewRun = version == null;
                ApplicationDispatcher.Instance.Dispatch(() => obj.Show());
                switch (repository.DBType)
                {
                    case SupportedDBType.PostgreSql:
                        foreach (String failure in PostgreSQL_Repository_Scripts(db, _isNewRun))
                            obj.Log("Error : " + failure);
                        break;
                    case SupportedDBType.Oracle:
                        Oracle_Repository_Scripts(repository);
                        break;
                    case SupportedDBType.SqlServer:
                    case SupportedDBType.AzureSynapse:
                        // Upgrade runs on its own task and reports through the window; the version
                        // row it writes is read at the next check.
                        _ = Upgrade(repository, _isNewRun);
                        return true;
                    default:
                        // The other engines ship their repository ready-made and have no scripts.
                        return true;
                }
                return ReadVersion(db) == ProductDet.Version;
            });
        }

        /// <summary>
        /// Tests a repository before it is stored: a renamed entry must not take the name of
        /// another stored one, and its database must answer. On failure the reason is in
        /// repository.ErrorMessage.
        /// </summary>
        public static bool TestRepository(Repository repository, RepositoryCollection repositories, bool isRenamed)
        {
            if (isRenamed && repositories != null && repositories.Any(r => r.Name.Trim().ToUpper() == repository.Name.Trim().ToUpper()))
            {
                repository.ErrorMessage = "Repository name already exists.";
                return false;
            }
            String message = "";
            bool connected = Test_DBConnectionWindow(repository, ref message);
            repository.ErrorMessage = message;
            return connected;
        }

        /// <summary>
        /// Opens a connection to the given database; false, with the reason in message, when it
        /// cannot be reached.
        /// </summary>
        public static bool Test_DBConnectionWindow(Repository connection, ref String message)
        {
            try
            {
                DBManager.AddDatabase(connection);
                DB.CreateConnection(DBManager.Databases[connection.Display_name]).Close();
                return true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                message = ex.Message;
                return false;
            }
        }

        /// <summary>The program version the repository carries, or null when it has no version row.</summary>
        private static String ReadVersion(Database db)
        {
            try
            {
                object version = DB.ExecuteScalar(db, "Select APP_VERSION from T_VERSION_MAP");
                return version == null || version == DBNull.Value ? null : version.ToString();
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Info, "No version row in the repository: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Registers the repository's database with DBManager again, so the statements that follow
        /// open their connections with its connection string.
        /// </summary>
        static void GetConnectionObject(Repository repository)
        {
            DBManager.AddDatabase(repository);
        }

        /// <summary>
        /// Compiles the owner's invalid procedures and functions once every script has run, so
        /// that those created before the objects they use become valid.
        /// </summary>
        static void CompileOracleProcedures(Repository repository)
        {
            using (DbConnection connection = DB.CreateConnection(DBManager.Databases[repository.Display_name]))
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "BEGIN DBMS_UTILITY.COMPILE_SCHEMA(schema => :owner, compile_all => FALSE); END;";
                AddOwnerParameter(command, repository.UserName.ToUpper());
                command.ExecuteNonQuery();
            }
        }
    }
}
