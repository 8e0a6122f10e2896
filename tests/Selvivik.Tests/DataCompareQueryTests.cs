using System.Linq;
using Npgsql;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// The data-compare run's comparison: the queries the PostgreSQL generator builds over the
    /// two work tables, run on a PostgreSQL server as the test run step runs them.
    /// </summary>
    public class DataCompareQueryTests
    {
        [PostgresFact]
        public void PostgresQueries_SortRowsIntoOnlyInSource_OnlyInTarget_Differing_AndMatched()
        {
            using (var db = new RepositorySchemaTests.ScratchDatabase())
            {
                Execute(db, "CREATE TABLE t_src (\"ID\" text, \"NAME\" text); INSERT INTO t_src VALUES ('1','a'), ('2','b'), ('3','c');"
                    + "CREATE TABLE t_trg (\"KEY\" text, \"LABEL\" text); INSERT INTO t_trg VALUES ('1','a '), ('2','x'), ('4','d')");
                var source = Columns("ID", "NAME");
                var target = Columns("KEY", "LABEL");
                var generator = (PostgresCompareQueryGenerator)new DataCompareQueryFactory().GetCompareQueryGenerator(SupportedDBType_Connection.PostgreSql);

                Queries duplicates = generator.GenerateDuplicateQueries("t_src", "t_trg", source, target);
                Assert.Equal(0, Count(db, duplicates.DuplicateQuerySource) + Count(db, duplicates.DuplicateQueryTarget));

                // Paired by the key column: 3 only in the source, 4 only in the target, 2 differs,
                // and 1 matches once the trailing space is trimmed.
                Queries queries = generator.GenerateQueries("t_src", "t_trg", source, target, false);
                Assert.Equal(1, Count(db, queries.OnlyAQuery));
                Assert.Equal(1, Count(db, queries.OnlyBQuery));
                Assert.Equal(1, Count(db, queries.DifferenceQuery));
                Assert.Equal(1, Count(db, queries.MatchedQuery));

                // A repeated key in the target is found as a duplicate.
                Execute(db, "INSERT INTO t_trg VALUES ('4','d')");
                duplicates = generator.GenerateDuplicateQueries("t_src", "t_trg", source, target);
                Assert.Equal(0, Count(db, duplicates.DuplicateQuerySource));
                Assert.Equal(1, Count(db, duplicates.DuplicateQueryTarget));
            }
        }

        private static MappingColumnCollection Columns(string key, string value)
        {
            var columns = new MappingColumnCollection();
            columns.Add(new MappingColumn { Column_Name = key, DataType = "STRING", Is_Join = true, Is_Mapped = true });
            columns.Add(new MappingColumn { Column_Name = value, DataType = "STRING", Is_Mapped = true });
            return columns;
        }

        private static void Execute(RepositorySchemaTests.ScratchDatabase db, string sql)
        {
            using (var conn = new NpgsqlConnection(db.ConnectionString))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        private static int Count(RepositorySchemaTests.ScratchDatabase db, string query)
        {
            using (var conn = new NpgsqlConnection(db.ConnectionString))
            using (var cmd = new NpgsqlCommand("SELECT count(*) FROM (" + query + ") q", conn))
            {
                conn.Open();
                return System.Convert.ToInt32(cmd.ExecuteScalar());
            }
        }
    }
}
