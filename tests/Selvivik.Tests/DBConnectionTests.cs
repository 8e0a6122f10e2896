/*
 * Runs the DB connection screen's checks against the PostgreSQL server in the test settings. A
 * model built from that server passes Validate and Test_DBConnectionWindow, then fails with a
 * message naming a database that does not exist. A saved vault password is checked by decrypting
 * its stored column with the SecurityKey setting, and PostgresDatabase must report a server time
 * close to local time.
 */
using System;
using Npgsql;
using Selvivik.Common;
using Selvivik.Common.Security;
using Selvivik.Controls.DBUpgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// The DB connection screen's Test (and Save, which tests first): the connection as the screen
    /// holds it, checked and opened by RepositoryUpgrade.Test_DBConnectionWindow.
    /// </summary>
    public class DBConnectionTests
    {
        [PostgresFact]
        public void Test_OpensAPostgreSqlConnection_AndSaysWhyAnotherCannotBeOpened()
        {
            SettingsFileTests.LoadSettings();
            var server = new NpgsqlConnectionStringBuilder(RepositorySchemaTests.ServerSetting);
            var connection = new DBModel
            {
                Name = "PostgreSql_Test",
                DBType_Connection = SupportedDBType_Connection.PostgreSql,
                Host = server.Host,
                Port = server.Port,
                Database = server.Database,
                UserName = server.Username,
                Password = "password",
            };
            // Passed by ref and filled by Test_DBConnectionWindow. It is shown as the assertion
            // message when the check fails.
            string message = string.Empty;

            Assert.True(connection.Validate(), connection.ErrorMessage);
            Assert.True(RepositoryUpgrade.Test_DBConnectionWindow(connection, ref message), message);

            // The same model is reused with only the database changed, so the failure comes from
            // the database name alone.
            connection.Database = "no_such_database";
            Assert.False(RepositoryUpgrade.Test_DBConnectionWindow(connection, ref message));
            // The message must name the database it could not open.
            Assert.Contains("no_such_database", message);
        }

        /// <summary>A DB connection's vault password is stored encrypted under the security key, as its password.</summary>
        [PostgresFact]
        public void SavedConnection_VaultPasswordIsStoredEncrypted()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                var r = new RepositoryReadBackTests.Repo(db.ConnectionString);
                SettingsFileTests.LoadSettings();
                var server = new NpgsqlConnectionStringBuilder(db.ConnectionString);
                // Points DBManager at the scratch database, with a null password read as empty.
                var repository = new Repository { Name = server.Database, DBType = SupportedDBType.PostgreSql, Host = server.Host, Port = server.Port, Database = server.Database, UserName = server.Username, Password = server.Password ?? "" };
                DBManager.SaveDBDetails(repository, new DBModel { Name = "Sales", DBType_Connection = SupportedDBType_Connection.PostgreSql, Password = "p", UsePassword_Vault = true, Vault_Password = "v4ult" });
                string stored = r.Single("GET_DB_CONNECTIONS", "V_GROUP_IDS", "0")["VAULT_PASSWORD"].ToString();
                // Crypt, given false and the SecurityKey setting that LoadSettings made available,
                // must turn the stored value back into the saved vault password.
                Assert.Equal("v4ult", SecurityCryptography.Crypt(stored, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false));
            }
        }

        [PostgresFact]
        public void PostgreSqlDialect_ReadsTheServerTime()
        {
            var database = new Selvivik.Common.Data.PostgresDatabase("now", RepositorySchemaTests.ServerSetting, 60, 600, 1000);
            // A window of five minutes either way allows for clock skew between server and test
            // host. At 12:00 local time, any value from 11:55 to 12:05 passes.
            Assert.InRange(database.GetCurrentDate(), DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5));
        }
    }
}
