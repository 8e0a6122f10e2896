/*
 * Each entry in Reads saves one row through a repository procedure and reads it back through the
 * matching list procedure. It checks that the row is returned for the user (or BI user) that saved
 * it and not for another. Lists hands the entry names to an xUnit theory, and each case runs
 * against its own ScratchDatabase. The vault test saves through DBManager and compares the raw
 * stored column with what DBManager reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Npgsql;
using Selvivik.Data;
using Selvivik.Entities;
using Xunit;
using Repo = Selvivik.Tests.RepositoryReadBackTests.Repo;

namespace Selvivik.Tests
{
    /// <summary>
    /// The lists that Admin options, the Security page and a BI connection's catalog load: a row
    /// written as its data method writes it is read back, with the values the program passes, for
    /// the user (or BI user) that wrote it and not for another.
    /// </summary>
    public class AdminListsReadBackTests
    {
        /// <summary>
        /// The source file passed to Save for the ALM and LDAP connection procedures.
        /// </summary>
        private const string Connections = "003_SelvivikData/src/DBManager.ExternalConnections.cs";

        /// <summary>
        /// This is a property, so Reads is read only when xUnit enumerates it. A static field
        /// initialised here would run before the later Reads initialiser, in textual order, and
        /// would capture null.
        /// </summary>
        public static IEnumerable<object[]> Lists => Reads.Keys.Select(k => new object[] { k });

        [PostgresTheory]
        [MemberData(nameof(Lists))]
        public void SavedRow_IsListedForTheUserThatSavedIt(string list)
        {
            // The case name selects the action, and the action gets a Repo on this case's scratch
            // database.
            using (var db = new RepositorySchemaTests.ScratchDatabase())
                Reads[list](new Repo(db.ConnectionString));
        }

        /// <summary>A password-vault connection's API key is stored encrypted, as the passwords beside it, and comes back as saved.</summary>
        [PostgresFact]
        public void VaultConnection_ApiKeyIsStoredEncrypted_AndComesBack()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                var r = new Repo(db.ConnectionString);
                SettingsFileTests.LoadSettings();
                var server = new NpgsqlConnectionStringBuilder(db.ConnectionString);
                // Built from the scratch database's connection string so that DBManager writes
                // where r reads. The builder's Password can be null when the string has none,
                // hence the empty-string fallback.
                var repository = new Repository { Name = server.Database, DBType = SupportedDBType.PostgreSql, Host = server.Host, Port = server.Port, Database = server.Database, UserName = server.Username, Password = server.Password ?? "" };
                DBManager.SaveSSOConnection(repository, new Selvivik.Data.SSOConnectionModel { Name = "Conjur", conjur_auth_apikey = "k3y" });
                // The raw column must differ from the plain key.
                Assert.NotEqual("k3y", r.Single("GET_SSO_CONNECTIONS")["CONJUR_AUTH_APIKEY"]);
                // Reading through DBManager must give back the plain key, so the read undoes what
                // the save stored.
                Assert.Equal("k3y", DBManager.GetSSOConnections(repository).Single().conjur_auth_apikey);
            }
        }

        private static readonly Dictionary<string, Action<Repo>> Reads = new Dictionary<string, Action<Repo>>
        {
            ["PowerBISecurityModel"] = r =>
            {
                // Saved as user 5. Listing as user 5 returns this id, and listing as user 6
                // returns no rows. Roles and user list go in as the bytes of "[]".
                int id = r.Save("003_SelvivikData/src/DBManager.SuitesAndTemplates.cs", "INSERT_SECURITY_POWERBI", "V_ID", "V_MODELNAME", "Sales", "V_DESCRIPTION", "", "V_CREATED_BY", 5, "V_ROLES", B("[]"), "V_USERLIST", B("[]"));
                Assert.Equal(id, r.Single("GET_POWERBI_SECURITY_MODELS", "V_USER_ID", 5)["ID"]);
                Assert.Empty(r.Rows("GET_POWERBI_SECURITY_MODELS", "V_USER_ID", 6).Rows);
            },
            ["AlmConnection"] = r =>
            {
                int id = r.Save(Connections, "INSERT_ALM_CONNECTIONS", "V_ID", "V_ID", 0, "V_HOST", "alm", "V_PROTOCOL", "http", "V_PORTNUMBER", 8080, "V_USERNAME", "u", "V_PASSWORD", "p",
                    "V_DOMAIN", "D", "V_PROJECT", "P", "V_NAME", "ALM", "V_CREATED_BY", 5, "V_UPDATED_BY", 5);
                // The ALM connection was created by user 5, so user 6 sees none.
                Assert.Equal(id, r.Single("GET_ALM_CONNECTIONS", "V_USER_ID", 5)["ID"]);
                Assert.Empty(r.Rows("GET_ALM_CONNECTIONS", "V_USER_ID", 6).Rows);
            },
            ["LdapConnection"] = r =>
            {
                int id = r.Save(Connections, "INSERT_LDAP_CONNECTIONS", "V_ID", "V_ID", 0, "V_HOST", "ldap", "V_PORTNUMBER", 389, "V_AUTHTYPE", 0, "V_USERNAME", "u", "V_PASSWORD", "p",
                    "V_BASEDN", "dc=x", "V_USERDN", "cn=u", "V_NAME", "LDAP", "V_CREATED_BY", 1, "V_UPDATED_BY", 1);
                // The LDAP connection is created by user 1 and listed for user 1 first.
                Assert.Equal(id, r.Single("GET_LDAP_CONNECTIONS", "V_USER_ID", 1)["ID"]);
                // An LDAP user's login (DBManager.ValidateLoginCredentials) finds the connection it was given.
                int user = r.Save("003_SelvivikData/src/DBManager.UsersAndGroups.cs", "INSERT_LOGIN_USERS", "V_USER_ID", "V_USER_NAME", "dir", "V_IS_LDAP", 'Y', "V_LDAP_ID", id, "V_USER_ID", 0);
                // The new login user's own id is passed as V_USER_ID, and the connection comes
                // back through the V_LDAP_ID saved on that user. An id one higher lists nothing.
                Assert.Equal(id, r.Single("GET_LDAP_CONNECTIONS", "V_USER_ID", user)["ID"]);
                Assert.Empty(r.Rows("GET_LDAP_CONNECTIONS", "V_USER_ID", user + 1).Rows);
            },
            ["BICatalog"] = r =>
            {
                // The catalog is keyed by BI connection 3 and BI user "bi". The same connection
                // asked for as "other" must return no rows.
                int id = r.Save("003_SelvivikData/src/DBManager.CatalogsAndPlans.cs", "insert_bi_catalog", "V_CATALOG_ID", "V_BI_CONN_ID", 3, "V_CATALOG_ID", 0, "V_BI_CATALOG_PRJ1", B("Sales"), "V_BI_CONN_USER", "bi");
                Assert.Equal(id, r.Single("GET_BI_CATALOG_ID", "V_BI_CONN_ID", 3, "V_BI_USER", "bi")["CATALOG_ID"]);
                Assert.Empty(r.Rows("GET_BI_CATALOG_ID", "V_BI_CONN_ID", 3, "V_BI_USER", "other").Rows);
            },
        };

        /// <summary>
        /// Encoding.Unicode is little-endian UTF-16, two bytes per character here, so "[]" becomes
        /// 4 bytes.
        /// </summary>
        private static byte[] B(string text) => Encoding.Unicode.GetBytes(text);
    }
}
