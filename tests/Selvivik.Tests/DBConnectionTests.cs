using System;
using Npgsql;
using Selvivik.Controls.DBUpgrade;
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
            string message = string.Empty;

            // Validate is checked first, so an invalid model reports its own ErrorMessage rather
            // than a connection failure.
            Assert.True(connection.Validate(), connection.ErrorMessage);
            Assert.True(RepositoryUpgrade.Test_DBConnectionWindow(connection, ref message), message);

            connection.Database = "no_such_database";
            // The failed test must name the database in its message, not just report failure.
            Assert.False(RepositoryUpgrade.Test_DBConnectionWindow(connection, ref message));
            Assert.Contains("no_such_database", message);
        }

        [PostgresFact]
        public void PostgreSqlDialect_ReadsTheServerTime()
        {
            var database = new Selvivik.Common.Data.PostgresDatabase("now", RepositorySchemaTests.ServerSetting, 60, 600, 1000);
            // Five minutes either way allows for clock drift between the server and the test host.
            Assert.InRange(database.GetCurrentDate(), DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5));
        }
    }
}
