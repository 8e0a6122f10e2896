/*
 * Checks the login-side stored procedures on a PostgreSQL repository built by the first-start
 * scripts: the trial row, registration data, login users and passwords, groups, and group
 * deletion. Each test opens a ScratchDatabase and applies the scripts. Most tests then run
 * NewRepository, which also loads settings and registers the repository with DBManager, so that
 * the Database can be found under the repository's display name. Calls go through DBManager,
 * through DB.CreateProcedure with the parameters the program sets, or through
 * RepositoryReadBackTests.Repo. Encrypted values use the SecurityKey setting, so settings must be
 * loaded before any Crypt call here.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Npgsql;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Security;
using Selvivik.Controls.DBUpgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// The login's own repository calls on a repository the program's first start creates. The
    /// trial and registration calls are made as TrialValidator and RegManager make them (the
    /// trial validator cannot load on Mono).
    /// </summary>
    public class LoginRepositoryTests
    {
        [PostgresFact]
        public void NewRepository_BeginsTheTrial_AndIsRegistered()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                Repository repository = NewRepository(db);
                // NewRepository has just registered the repository, so it can be looked up here by
                // its display name.
                Database database = DBManager.Databases[repository.Display_name];
                // The same key encrypts the values written here and decrypts them on read-back;
                // NewRepository loaded the settings that hold it.
                string key = ConfigSharedData.Instance.ConfigSettings["SecurityKey"];
                // The start is kept so the expected strings can be rebuilt. Writing and reading
                // both use DateTime.ToString in the same process, so the round trip compares equal
                // text.
                DateTime start = DateTime.Now;

                // TrialValidator.CreateTrailEntry: the start and end encrypted.
                int id;
                using (DbCommand command = DB.CreateProcedure(database, "INSERT_TRAIL"))
                {
                    command.SetParameter("V_NAME", repository.DBType.ToString());
                    command.SetParameter("V_START_TIME", SecurityCryptography.Crypt(start.ToString(), key, true));
                    // The end is fifteen days after the start, matching the V_PERIOD value sent
                    // below.
                    command.SetParameter("V_END_TIME", SecurityCryptography.Crypt(start.AddDays(15).ToString(), key, true));
                    command.SetParameter("V_PERIOD", 15);
                    command.SetParameter("V_HASLICKEY", 0);
                    // V_ID is sent as zero and read back after execution as the new trial row's
                    // id.
                    command.SetParameter("V_ID", 0);
                    command.ExecuteNonQuery();
                    // The output is parsed through its text, so the check does not depend on the
                    // numeric type the provider returns.
                    id = int.Parse(command.GetParameterValue("V_ID").ToString());
                    DB.Close(command);
                }
                // ReadTrial uses Single, so this also requires exactly one trial row in the
                // repository.
                DataRow trial = ReadTrial(database);
                Assert.Equal(id, int.Parse(trial["ID"].ToString()));
                // START_TIME and END_TIME hold ciphertext; decrypting each with the key must give
                // back exactly the string that was encrypted.
                Assert.Equal(start.ToString(), SecurityCryptography.Crypt(trial["START_TIME"].ToString(), key, false));
                Assert.Equal(start.AddDays(15).ToString(), SecurityCryptography.Crypt(trial["END_TIME"].ToString(), key, false));
                // HASLICKEY is compared as text, so the check holds whatever numeric type the
                // column has.
                Assert.Equal("0", trial["HASLICKEY"].ToString());

                // TrialValidator.UpdateTrialStatus, once a licence file is stored.
                using (DbCommand command = DB.CreateProcedure(database, "UPDATE_TRIALSTATUS_DATA"))
                {
                    command.SetParameter("V_ID", id);
                    // The flag is set to 1 for this trial id, and the re-read below must show the
                    // change.
                    command.SetParameter("V_HASLICKEY", 1);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
                Assert.Equal("1", ReadTrial(database)["HASLICKEY"].ToString());

                // No registration and no licence file until they are stored (RegManager.InsertRegData).
                Assert.False(RegManager.CheckRegData(repository));
                Assert.False(RegManager.CheckRegFileData(repository));
                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_REGR_DATA"))
                {
                    cmd.SetParameter("V_UTD_FNAME", "Ada");
                    cmd.SetParameter("V_UTD_LNAME", "Lovelace");
                    cmd.SetParameter("V_UTD_CNAME", "Engines");
                    cmd.SetParameter("V_UTD_EMAIL", "ada@example.com");
                    cmd.SetParameter("V_UTD_CNUM", "+44-1");
                    // V_UTD_ID is sent as zero, like the other insert ids in this file.
                    cmd.SetParameter("V_UTD_ID", 0);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
                Assert.True(RegManager.CheckRegData(repository));
                // Storing registration data turns CheckRegData true but leaves CheckRegFileData
                // false, so the two checks answer independently.
                Assert.False(RegManager.CheckRegFileData(repository));
            }
        }

        [PostgresFact]
        public void FirstUser_LogsInWithItsPassword_AndAWrongOneIsRefused()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                Repository repository = NewRepository(db);
                Database database = DBManager.Databases[repository.Display_name];

                // The first-start scripts create one admin user; GetLoginUser must return exactly
                // one row for its name and password, and that row is marked as admin.
                DataRow admin = DBManager.GetLoginUser(repository, "Admin", "admin").Rows.Cast<DataRow>().Single();
                Assert.Equal("Y", admin["V_IS_ADMIN"]);
                // Swapping the case of both name and password, or giving an empty password,
                // returns no rows, so at least one of the two is compared case-sensitively.
                Assert.Empty(DBManager.GetLoginUser(repository, "admin", "Admin").Rows);
                Assert.Empty(DBManager.GetLoginUser(repository, "admin", "").Rows);
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_USER_GROUPS"))
                {
                    // GET_USER_GROUPS takes both the user's id and name; the admin belongs to
                    // exactly one group, Administrator.
                    cmd.SetParameter("V_USER_ID", Convert.ToInt32(admin["V_USER_ID"]));
                    cmd.SetParameter("V_USER_NAME", "Admin");
                    Assert.Equal("Administrator", DB.CreateCachedDataSet(cmd, "Result").Tables[0].Rows.Cast<DataRow>().Single()["V_GROUP_NAME"]);
                }

                // A user saved as the user screen saves it (DBManager.SaveLoginUsers), and one whose
                // stored password is not under the settings' key.
                foreach (var user in new[] { new[] { "tester", SecurityCryptography.Crypt("s3cret", ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true) },
                                             new[] { "other", SecurityCryptography.Crypt("s3cret", "another key", true) } })
                    using (DbCommand command = DB.CreateProcedure(database, "INSERT_LOGIN_USERS"))
                    {
                        command.SetParameter("V_USER_NAME", user[0]);
                        // The password column receives ciphertext, not plain text; GetLoginUser is
                        // then asked with the plain password.
                        command.SetParameter("V_PASSWORD", user[1]);
                        command.SetParameter("V_IS_ADMIN", 'N');
                        command.SetParameter("V_IS_LOCKED", 'N');
                        command.SetParameter("V_FULL_NAME", user[0]);
                        command.SetParameter("V_MAIL_ADDRESS", "");
                        command.SetParameter("V_IS_LDAP", 'N');
                        command.SetParameter("V_LDAP_ID", 0);
                        command.SetParameter("V_IS_REPORTING_USER", 'N');
                        // V_USER_ID is an output sent as zero; the new ids are not needed here
                        // because the users are looked up by name.
                        command.SetParameter("V_USER_ID", 0);
                        command.ExecuteNonQuery();
                        DB.Close(command);
                    }
                // Login succeeds only for the user whose stored password decrypts under the
                // settings' key, and only with the right password. The row encrypted under another
                // key is not matched, even with the right plain text.
                Assert.Single(DBManager.GetLoginUser(repository, "tester", "s3cret").Rows);
                Assert.Empty(DBManager.GetLoginUser(repository, "tester", "admin").Rows);
                Assert.Empty(DBManager.GetLoginUser(repository, "other", "s3cret").Rows);
            }
        }

        /// <summary>Manage Users' Delete, as AccountSettingsViewModel.DeleteUser makes it.</summary>
        [PostgresFact]
        public void DeletedUser_IsNoLongerListed_AndIsRefusedAtLogin()
        {
            // Source file whose CreateProcedure calls supply the parameter names that Repo sends.
            const string f = "003_SelvivikData/src/DBManager.UsersAndGroups.cs";
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                // Repo applies the repository scripts itself, so this test needs neither
                // NewRepository nor settings.
                var r = new RepositoryReadBackTests.Repo(db.ConnectionString);
                // Save returns the V_USER_ID output and fails the test unless it is positive.
                int user = r.Save(f, "INSERT_LOGIN_USERS", "V_USER_ID", "V_USER_NAME", "tester", "V_PASSWORD", "x", "V_USER_ID", 0);
                // The user is removed in two calls: its group mappings first, then the user
                // mapping itself.
                r.Write(f, "DELETE_USER_GROUP_MAPPING", "V_USER_ID", user);
                r.Write(f, "DELETE_USER_MAPPING", "V_USER_ID", user);
                // Only the scripts' own admin user remains listed; Single would fail if the tester
                // row were still there.
                Assert.Equal("admin", r.Single("GET_LOGIN_USERS")["USER_NAME"]);
                // GET_LOGIN_USER finds no row for the deleted name, which is the lookup a login
                // attempt depends on.
                Assert.Empty(r.Rows("GET_LOGIN_USER", "V_USER_NAME", "tester").Rows);
            }
        }

        /// <summary>Manage Groups offers Delete (AccountSettingsViewModel.DeleteGroup) for every group but Administrator.</summary>
        [PostgresFact]
        public void ListedGroups_AllButAdministratorCanBeDeleted()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                Repository repository = NewRepository(db);
                // SaveGroups adds a second group beside the Administrator group that the scripts
                // create.
                DBManager.SaveGroups(repository, new AccessGroupsModel { GroupName = "Testers" });
                var groups = DBManager.GetAllGroups(repository);
                // Each group is rendered as its name plus CanErase and then sorted, so the check
                // does not depend on the order GetAllGroups returns; only Administrator has
                // CanErase false.
                Assert.Equal(new[] { "Administrator False", "Testers True" }, groups.Select(g => g.GroupName + " " + g.CanErase).OrderBy(g => g));
                // The only erasable group is deleted, which must leave Administrator alone.
                DBManager.DeleteGroup(repository, groups.Single(g => g.CanErase));
                Assert.Equal("Administrator", DBManager.GetAllGroups(repository).Single().GroupName);
            }
        }

        /// <summary>
        /// A group deleted on Manage Groups no longer gives its former member the group (GET_USER_GROUPS,
        /// as DBManager.GetUserGroups reads it) nor the BI connections shared with it (GET_BI_CONNECTION_IDS,
        /// as DBManager.GetBIConnectionsIds reads it), even for the group's id still held by a session.
        /// </summary>
        [PostgresFact]
        public void DeletedGroup_NoLongerGivesItsMemberTheGroupOrItsConnections()
        {
            const string f = "003_SelvivikData/src/DBManager.UsersAndGroups.cs";
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                var r = new RepositoryReadBackTests.Repo(db.ConnectionString);
                Repository repository = NewRepository(db);
                var group = new AccessGroupsModel { GroupName = "Testers" };
                // group.GroupId is read after SaveGroups and passed to both mappings below, and
                // the read-backs must return that same id.
                DBManager.SaveGroups(repository, group);
                int user = r.Save(f, "INSERT_LOGIN_USERS", "V_USER_ID", "V_USER_NAME", "tester", "V_PASSWORD", "x", "V_USER_ID", 0);
                // The user is mapped to the group by both id and name.
                r.Write(f, "INSERT_USER_GROUP_MAPPING", "V_USERNAME", "tester", "V_USER_ID", user, "V_GROUP_ID", group.GroupId, "V_GROUP_NAME", "Testers");
                int connection = r.Save("003_SelvivikData/src/DBManager.UploadsAndConnections.cs", "INSERT_BICONNECTIONS", "V_ID", "V_NAME", "Sales", "V_MAPPING", "Sales", "V_ID", 0);
                // The connection is shared with the group through its name and mapping text, not
                // its id.
                r.Write("003_SelvivikData/src/DBManager.RulesAndModels.cs", "INSERT_CONN_GROUP_MAPPING", "V_CONNECTION_NAME", "Sales", "V_CONNECTION_MAPPING", "Sales", "V_GROUP_ID", group.GroupId, "V_GROUP_NAME", "Testers");
                Assert.Equal(group.GroupId, r.Single("GET_USER_GROUPS", "V_USER_ID", user, "V_USER_NAME", "tester")["V_GROUP_ID"]);
                // V_GROUP_IDS is a comma-separated list; here it holds the group's id and 0.
                Assert.Equal(connection, r.Single("GET_BI_CONNECTION_IDS", "V_GROUP_IDS", group.GroupId + ",0")["ID"]);

                DBManager.DeleteGroup(repository, group);
                // Both reads still pass the deleted group's id, as a session holding it would, and
                // must find nothing.
                Assert.Empty(r.Rows("GET_USER_GROUPS", "V_USER_ID", user, "V_USER_NAME", "tester").Rows);
                Assert.Empty(r.Rows("GET_BI_CONNECTION_IDS", "V_GROUP_IDS", group.GroupId + ",0").Rows);
            }
        }

        /// <summary>
        /// The repository scripts applied as the first start applies them to an empty database.
        /// </summary>
        private static Repository NewRepository(RepositorySchemaTests.ScratchDatabase db)
        {
            // The scripts return a list of failures; any entry fails the test, with all failures
            // joined into the message.
            var failed = RepositoryUpgrade.PostgreSQL_Repository_Scripts(new PostgresDatabase("repository", db.ConnectionString, 60, 600, 1000), true);
            Assert.True(failed.Count == 0, string.Join("\n", failed));
            // Loads the settings, including SecurityKey, before the tests read them.
            SettingsFileTests.LoadSettings();
            // The connection string is parsed so the Repository entity gets the same host, port,
            // database and user; a missing password becomes an empty string.
            var server = new NpgsqlConnectionStringBuilder(db.ConnectionString);
            var repository = new Repository { Name = "login", DBType = SupportedDBType.PostgreSql, Host = server.Host, Port = server.Port, Database = server.Database, UserName = server.Username, Password = server.Password ?? "" };
            // After AddDatabase, the tests look the repository up in DBManager.Databases by its
            // display name.
            DBManager.AddDatabase(repository);
            return repository;
        }

        /// <summary>The trial row as TrialValidator.LoadTrialDetails reads it.</summary>
        private static DataRow ReadTrial(Database database)
        {
            // Single fails unless the repository holds exactly one trial row.
            using (DbCommand command = DB.CreateProcedure(database, "GET_T_TRAIL"))
                return DB.CreateCachedDataSet(command, "Result").Tables[0].Rows.Cast<DataRow>().Single();
        }
    }
}
