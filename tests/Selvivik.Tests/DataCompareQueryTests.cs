/*
 * Runs each compare scenario against a scratch PostgreSQL database. Execute sets up the main or
 * work tables with raw SQL. Workschema turns the scratch connection string into the workschema
 * model that the work-table, upload and row-reading helpers connect with. The PostgreSQL compare
 * generator builds queries over the tables by name, and Count runs each query and returns how many
 * rows it gives. Columns builds the usual mapping, in which the first column is the join key and
 * both columns are mapped. Each test works inside its own ScratchDatabase using block.
 */
using Npgsql;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// The data-compare plan run's comparison on a PostgreSQL work schema, as the run does it: the
    /// work tables made from the test case's built queries over the two sides' main tables, the
    /// queries the PostgreSQL generator builds over them (the data-compare model cannot load on
    /// Mono, so the generator takes the work tables by name) and the rows they find there.
    /// </summary>
    public class DataCompareQueryTests
    {
        /// <summary>
        /// The steps share one set of tables and must stay in this order. The first duplicate check
        /// sees only unique keys, a later insert adds a repeated key, and the last step empties and
        /// rebuilds the target side.
        /// </summary>
        [PostgresFact]
        public void PlanRun_ComparesOnPostgresWorkTables_OnlyInSource_OnlyInTarget_Differing_Matched_AndAnEmptySide()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                var workschema = Workschema(db);
                // The main tables as the run loads the two sides' data (Report A, and Report B's query).
                Execute(db, "CREATE TABLE T_1_2_SRC_M (\"ID\" text, \"NAME\" text); INSERT INTO T_1_2_SRC_M VALUES ('1','a'), ('2','b'), ('3','c');"
                    + "CREATE TABLE T_1_2_TRG_M (\"KEY\" text, \"LABEL\" text); INSERT INTO T_1_2_TRG_M VALUES ('1','a '), ('2','x'), ('4','d');"
                    + "CREATE TABLE T_1_2_TRG (stale text)");
                // A stale T_1_2_TRG with a different column already exists. The later counts pair
                // rows on the KEY and LABEL columns, so MakeWorkTable has to replace an existing
                // table of the same name.
                WorkTableCompare.MakeWorkTable(workschema, "T_1_2_SRC", "SELECT \"ID\", \"NAME\" FROM T_1_2_SRC_M", 2, 1);
                WorkTableCompare.MakeWorkTable(workschema, "T_1_2_TRG", "SELECT \"KEY\", \"LABEL\" FROM T_1_2_TRG_M", 2, 1);
                var source = Columns("ID", "NAME");
                var target = Columns("KEY", "LABEL");
                // The cast throws InvalidCastException if the factory gives any other generator
                // type for PostgreSql.
                var generator = (PostgresCompareQueryGenerator)new DataCompareQueryFactory().GetCompareQueryGenerator(workschema.DBType_Connection);

                Queries duplicates = generator.GenerateDuplicateQueries("T_1_2_SRC", "T_1_2_TRG", source, target);
                // The source keys are 1, 2 and 3 and the target keys are 1, 2 and 4, so neither
                // side has a repeated key and the sum is 0.
                Assert.Equal(0, Count(workschema, duplicates.DuplicateQuerySource) + Count(workschema, duplicates.DuplicateQueryTarget));

                // Paired by the key column: 3 only in the source, 4 only in the target, 2 differs,
                // and 1 matches once the trailing space is trimmed.
                Queries queries = generator.GenerateQueries("T_1_2_SRC", "T_1_2_TRG", source, target, false);
                Assert.Equal(1, Count(workschema, queries.OnlyAQuery));
                Assert.Equal(1, Count(workschema, queries.OnlyBQuery));
                // Only key 2 is in the difference count, because its values 'b' and 'x' differ.
                Assert.Equal(1, Count(workschema, queries.DifferenceQuery));
                Assert.Equal(1, Count(workschema, queries.MatchedQuery));

                // A repeated key in the target is found as a duplicate.
                Execute(db, "INSERT INTO T_1_2_TRG VALUES ('4','d')");
                // The duplicate queries are built again here, after the target work table gained a
                // second row with key 4.
                duplicates = generator.GenerateDuplicateQueries("T_1_2_SRC", "T_1_2_TRG", source, target);
                Assert.Equal(0, Count(workschema, duplicates.DuplicateQuerySource));
                // Two copies of key 4 give a count of 1, so the target duplicate query yields one
                // row per repeated key, not one per copy.
                Assert.Equal(1, Count(workschema, duplicates.DuplicateQueryTarget));

                // The next run's Report B returns no rows: its work table is made again, empty, and
                // every source row is only in the source.
                Execute(db, "DELETE FROM T_1_2_TRG_M");
                // The target work table is remade from its now-empty main table, which also drops
                // the extra duplicate row added above.
                WorkTableCompare.MakeWorkTable(workschema, "T_1_2_TRG", "SELECT \"KEY\", \"LABEL\" FROM T_1_2_TRG_M", 2, 1);
                // The queries built earlier are reused unchanged. They name the tables, so running
                // them again reads the new contents, and all three source keys (1, 2, 3) come back
                // as only in the source.
                Assert.Equal(3, Count(workschema, queries.OnlyAQuery));
                Assert.Equal(0, Count(workschema, queries.OnlyBQuery) + Count(workschema, queries.MatchedQuery));
            }
        }

        /// <summary>
        /// Source keys are 1, 1, 2 and target keys are 1, 1, 3. Two matched rows mean the two '1'
        /// rows are paired one to one, where a plain join would give 2 × 2 = 4. Key 2 is only in A
        /// and key 3 is only in B.
        /// </summary>
        [PostgresFact]
        public void PlanRun_WithDuplicateKeysAndOnlyKeyColumns_PairsTheRepeatedRows()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                var workschema = Workschema(db);
                Execute(db, "CREATE TABLE T_1_3_SRC (\"ID\" text); INSERT INTO T_1_3_SRC VALUES ('1'), ('1'), ('2');"
                    + "CREATE TABLE T_1_3_TRG (\"KEY\" text); INSERT INTO T_1_3_TRG VALUES ('1'), ('1'), ('3');");
                // There is no non-key column here, so nothing can differ, and the difference count
                // has to be 0.
                var source = new MappingColumnCollection { new MappingColumn { Column_Name = "ID", DataType = "STRING", Is_Join = true, Is_Mapped = true } };
                var target = new MappingColumnCollection { new MappingColumn { Column_Name = "KEY", DataType = "STRING", Is_Join = true, Is_Mapped = true } };
                Queries queries = new PostgresCompareQueryGenerator().GenerateQueries("T_1_3_SRC", "T_1_3_TRG", source, target, true);
                Assert.Equal(2, Count(workschema, queries.MatchedQuery));
                Assert.Equal(0, Count(workschema, queries.DifferenceQuery));
                Assert.Equal(1, Count(workschema, queries.OnlyAQuery));
                Assert.Equal(1, Count(workschema, queries.OnlyBQuery));
            }
        }

        [PostgresFact]
        public void PlanRun_SkipsAnUnmappedFirstColumn()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                var workschema = Workschema(db);
                Execute(db, "CREATE TABLE T_1_4_SRC (\"ID\" text, \"NAME\" text); INSERT INTO T_1_4_SRC VALUES ('1','a'), ('2','b');"
                    + "CREATE TABLE T_1_4_TRG (\"KEY\" text, \"LABEL\" text); INSERT INTO T_1_4_TRG VALUES ('1','a'), ('2','x');");
                var source = Columns("ID", "NAME");
                var target = Columns("KEY", "LABEL");
                // NOTE and REMARK are neither join nor mapped columns, and the tables do not have
                // them. If the generator put them in its queries, the queries would fail, so the
                // counts show they are skipped. The counts are key 2 differing and key 1 matching.
                source.Insert(0, new MappingColumn { Column_Name = "NOTE", DataType = "STRING" });
                target.Insert(0, new MappingColumn { Column_Name = "REMARK", DataType = "STRING" });
                Queries queries = new PostgresCompareQueryGenerator().GenerateQueries("T_1_4_SRC", "T_1_4_TRG", source, target, false);
                Assert.Equal(1, Count(workschema, queries.DifferenceQuery));
                Assert.Equal(1, Count(workschema, queries.MatchedQuery));
            }
        }

        [PostgresFact]
        public void MainTable_UploadsADateTimeWithItsTimeAndAnEmptyNumberAsNull()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                var workschema = Workschema(db);
                Execute(db, "CREATE TABLE T_1_2_SRC_M (\"ID\" text, \"SOLD\" timestamp, \"QTY\" integer)");
                var data = new System.Data.DataTable();
                data.Columns.Add("ID", typeof(string));
                data.Columns.Add("SOLD", typeof(System.DateTime));
                data.Columns.Add("QTY", typeof(int));
                // One row holds a date with a time of 14:30 and DBNull for the integer column. The
                // read-back checks that the time survives the upload and that the empty number
                // stays NULL.
                data.Rows.Add("1", new System.DateTime(2024, 3, 5, 14, 30, 0), System.DBNull.Value);
                Selvivik.Data.DBManager.BulkUploadData(workschema, data, "T_1_2_SRC_M", 2, 1, new System.Collections.Generic.Dictionary<string, string>());
                var row = WorkTableCompare.Rows(workschema, "SELECT \"SOLD\", \"QTY\" FROM T_1_2_SRC_M").Rows[0];
                Assert.Equal(new System.DateTime(2024, 3, 5, 14, 30, 0), row[0]);
                Assert.Equal(System.DBNull.Value, row[1]);
            }
        }

        [PostgresFact]
        public void ExplainPlan_RunsADataChangingStatementOnce()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                Execute(db, "CREATE TABLE T_RUNS (\"N\" integer); INSERT INTO T_RUNS VALUES (0)");
                // N starts at 0 and is read back as 1, so the UPDATE took effect exactly once: it
                // was neither skipped nor run twice.
                new Selvivik.Data.Postgresql().ExecuteExplainPlan(db.ConnectionString, "UPDATE T_RUNS SET \"N\" = \"N\" + 1", 1);
                Assert.Equal(1, WorkTableCompare.Rows(Workschema(db), "SELECT \"N\" FROM T_RUNS").Rows[0][0]);
            }
        }

        /// <summary>
        /// The order matters: the key column comes first and the value column second, and
        /// PlanRun_SkipsAnUnmappedFirstColumn inserts an extra column before both.
        /// </summary>
        private static MappingColumnCollection Columns(string key, string value)
        {
            var columns = new MappingColumnCollection();
            columns.Add(new MappingColumn { Column_Name = key, DataType = "STRING", Is_Join = true, Is_Mapped = true });
            columns.Add(new MappingColumn { Column_Name = value, DataType = "STRING", Is_Mapped = true });
            return columns;
        }

        /// <summary>
        /// The workschema name is taken from the scratch database name. A null password becomes an
        /// empty string.
        /// </summary>
        private static WorkschemaModel Workschema(RepositorySchemaTests.ScratchDatabase db)
        {
            SettingsFileTests.LoadSettings();
            var server = new NpgsqlConnectionStringBuilder(db.ConnectionString);
            return new WorkschemaModel { Name = "Workschema_" + server.Database, DBType_Connection = SupportedDBType_Connection.PostgreSql,
                Host = server.Host, Port = server.Port, Database = server.Database, UserName = server.Username, Password = server.Password ?? "" };
        }

        /// <summary>
        /// Runs SQL straight through Npgsql, outside the workschema. Several statements joined by
        /// semicolons run as one command.
        /// </summary>
        private static void Execute(RepositorySchemaTests.ScratchDatabase db, string sql)
        {
            using (var conn = new NpgsqlConnection(db.ConnectionString))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        private static int Count(WorkschemaModel workschema, string query)
        {
            return WorkTableCompare.Rows(workschema, query).Rows.Count;
        }
    }
}
