/*
 * Runs the rule plan's repository calls against a scratch PostgreSQL database. Each test first
 * builds the repository schema and loads the settings, then stores a data model through DBManager.
 * The id that SaveDataModel writes back onto the model links the steps: the rule test passes it as
 * V_RULE_MODEL. The insert procedure returns the rule's id in its V_RULE_ID parameter, and that id
 * keys the update and the read. Query text and model XML travel as UTF-16 bytes and are decoded
 * the same way on the way back.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Npgsql;
using Selvivik.Common.Data;
using Selvivik.Controls.DBUpgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// The rule plan's repository calls: the data model the model editor stores through DBManager,
    /// and a rule on it as the rule module's DBHelper saves, updates and reads it (its RuleItem
    /// cannot load on Mono, so the procedures get the parameters DBHelper passes).
    /// </summary>
    public class RuleRepositoryTests
    {
        /// <summary>
        /// The model editor's OK stores the model through DBManager; the rule's Start step lists
        /// the stored models through GET_ALL_/GET_METADATA_MODEL, which read their id, name, tables
        /// and XML.
        /// </summary>
        [PostgresFact]
        public void DataModel_IsStoredUpdatedAndReadBack()
        {
            // The scratch database is disposed when the using block ends, after every assertion
            // has run.
            using (var scratch = new RepositorySchemaTests.ScratchDatabase())
            {
                var repository = ScratchRepository(scratch);
                var model = StoreModel(repository);
                // The model was saved with "v_sales,v_region", so reading "v_sales" back shows
                // that the update reached the row rather than the insert's value.
                model.Model_Tables = "v_sales";
                DBManager.UpdateDataModel(repository, model);

                // The command runs on the database entry DBManager holds under the repository's
                // display name.
                using (var cmd = DB.CreateProcedure(DBManager.Databases[repository.Display_name], "GET_METADATA_MODEL"))
                {
                    cmd.SetParameter("V_ID", model.Id);
                    // Single fails the test unless exactly one row comes back for the id.
                    DataRow row = DB.CreateCachedDataSet(cmd, "Result").Tables[0].Rows.Cast<DataRow>().Single();
                    // Both sides are compared as strings, so the check does not rest on the
                    // numeric type the provider returns for the column.
                    Assert.Equal(model.Id.ToString(), row["MODEL_ID"].ToString());
                    Assert.Equal("Sales", row["MODEL_NAME"]);
                    Assert.Equal("v_sales", row["MODEL_TABLES"]);
                    // The MODEL column comes back as bytes, and decoding them as UTF-16 gives the
                    // XML only if it was stored in that encoding.
                    Assert.Equal(model.Model_XML, Encoding.Unicode.GetString((byte[])row["MODEL"]));
                    DB.Close(cmd);
                }
            }
        }

        [PostgresFact]
        public void Rule_OnAStoredDataModel_IsSavedUpdatedAndReadBack()
        {
            using (var scratch = new RepositorySchemaTests.ScratchDatabase())
            {
                var repository = ScratchRepository(scratch);
                var model = StoreModel(repository);
                var db = DBManager.Databases[repository.Display_name];
                int ruleId;
                using (var cmd = DB.CreateProcedure(db, "INSERT_METADATA_RULES"))
                {
                    // A rule id of 0 goes in for a new rule, and the procedure writes the id it
                    // assigns back into V_RULE_ID.
                    SetRule(cmd, 0, model.Id, "select * from v_sales");
                    cmd.ExecuteNonQuery();
                    // The output value is parsed from its string form, whatever numeric type it
                    // carries.
                    ruleId = int.Parse(cmd.GetParameterValue("V_RULE_ID").ToString());
                    DB.Close(cmd);
                }
                Assert.True(ruleId > 0);
                using (var cmd = DB.CreateProcedure(db, "UPDATE_METADATA_RULES"))
                {
                    // The update keeps the id and model but narrows the query, so the read below
                    // can tell the updated text from the inserted one.
                    SetRule(cmd, ruleId, model.Id, "select * from v_sales where amount < 0");
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
                using (var cmd = DB.CreateProcedure(db, "GET_METADATA_RULES"))
                {
                    cmd.SetParameter("V_RULE_ID", ruleId);
                    DataRow row = DB.CreateCachedDataSet(cmd, "Result").Tables[0].Rows.Cast<DataRow>().Single();
                    Assert.Equal(model.Id.ToString(), row["RULE_MODEL"].ToString());
                    Assert.Equal("select * from v_sales where amount < 0", Encoding.Unicode.GetString((byte[])row["RULE_QUERY"]));
                    // The 'Y' char passed as V_IS_ACTIVE must read back as the string "Y".
                    Assert.Equal("Y", row["IS_ACTIVE"].ToString());
                    // The failure type is stored as its enum name, so parsing it back must give
                    // the value SetRule sent.
                    Assert.Equal(RuleFailureType.HasData, (RuleFailureType)Enum.Parse(typeof(RuleFailureType), row["RULE_FAILURE_TYPE"].ToString()));
                    DB.Close(cmd);
                }
            }
        }

        private static Repository ScratchRepository(RepositorySchemaTests.ScratchDatabase scratch)
        {
            // Builds the repository schema on the scratch database before any procedure is called.
            RepositoryUpgrade.PostgreSQL_Repository_Scripts(new PostgresDatabase("repository", scratch.ConnectionString, 60, 600, 1000), true);
            // Loads the settings into ConfigSharedData before DBManager is used, as the program's
            // start does.
            SettingsFileTests.LoadSettings();
            var server = new NpgsqlConnectionStringBuilder(scratch.ConnectionString);
            // The repository is rebuilt from the scratch connection string's parts, and a missing
            // password becomes an empty string rather than null.
            return new Repository { Name = "rules", DBType = SupportedDBType.PostgreSql, Host = server.Host, Port = server.Port, Database = server.Database, UserName = server.Username, Password = server.Password ?? "" };
        }

        /// <summary>A new model as the model editor's OK stores it: it takes the id the repository gives.</summary>
        private static RuleDataModel StoreModel(Repository repository)
        {
            var model = new RuleDataModel { Model_Name = "Sales", Model_Tables = "v_sales,v_region", Model_XML = "<DataModel><Entity Name=\"v_sales\" /></DataModel>" };
            DBManager.SaveDataModel(repository, model);
            // A positive id shows that SaveDataModel set the id on the object it was given.
            Assert.True(model.Id > 0);
            return model;
        }

        /// <summary>The parameters DBHelper.SaveRules and UpdateRules pass for a new rule's values.</summary>
        private static void SetRule(System.Data.Common.DbCommand cmd, int ruleId, int modelId, string query)
        {
            // The same parameter set serves the insert and the update, and only ruleId and query
            // differ between them.
            cmd.SetParameter("V_RULE_ID", ruleId);
            cmd.SetParameter("V_RULE_GUID", string.Empty);
            cmd.SetParameter("V_RULE_NAME", "Negative sales");
            cmd.SetParameter("V_DESCRIPTION", "No sale is negative");
            cmd.SetParameter("V_IS_ACTIVE", 'Y');
            cmd.SetParameter("V_IS_CUSTOM", 'N');
            cmd.SetParameter("V_NON_COMPLAINT_EX", null);
            cmd.SetParameter("V_COMPLAINT_EX", null);
            cmd.SetParameter("V_ESTIMATED_FIX_TIME", 0);
            cmd.SetParameter("V_CREATED_DATE", DateTime.Now);
            cmd.SetParameter("V_UPDATED_DATE", DateTime.Now);
            cmd.SetParameter("V_RULE_TYPE", RuleType.StyleCheck.ToString());
            cmd.SetParameter("V_RULE_SEVERITY", RuleSeverity.Minor.ToString());
            cmd.SetParameter("V_RULE_TAG", null);
            // The query goes in as UTF-16 bytes, matching how GET_METADATA_RULES's RULE_QUERY is
            // decoded in the rule test.
            cmd.SetParameter("V_RULE_QUERY", Encoding.Unicode.GetBytes(query));
            cmd.SetParameter("V_RULE_MODEL", modelId);
            cmd.SetParameter("V_RULE_BI_TOOL", BISoftware.OBIEE.ToString());
            cmd.SetParameter("V_RULE_BI_OBJ_TYPE", BIModelType.TableauWorkbook.ToString());
            cmd.SetParameter("V_CREATED_BY", null);
            cmd.SetParameter("V_UPDATED_BY", null);
            cmd.SetParameter("V_RULE_FAILURE_TYPE", RuleFailureType.HasData.ToString());
        }
    }
}
