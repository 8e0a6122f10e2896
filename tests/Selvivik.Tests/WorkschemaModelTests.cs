/*
 * Checks how WorkschemaModel.GetInstance turns a Repository into a workschema model for Oracle and
 * PostgreSQL, and what Clone keeps. Both GetInstance tests also assert that the caller's
 * Repository is left as it was, which shows the model works on its own copy. The Clone test checks
 * that connection details carry over while Children start empty and Parent is a separate object.
 */
using Selvivik.Entities;
using Xunit;

namespace Selvivik.Tests
{
    public class WorkschemaModelTests
    {
        /// <summary>
        /// Database "ORCL" and UserName "SELVI" differ on purpose, so the assertions can tell which
        /// one the model's repository ends up using.
        /// </summary>
        private static Repository Repo(SupportedDBType type)
        {
            return new Repository { Id = 4, Name = "REPO", DBType = type, UserName = "SELVI", Password = "p", Host = "db", Port = 1521, Database = "ORCL", ConnectionString = "cs" };
        }

        [Fact]
        public void FromOracleRepository_WorksInTheUsersSchema_WithoutChangingTheRepository()
        {
            Repository repository = Repo(SupportedDBType.Oracle);
            WorkschemaModel model = WorkschemaModel.GetInstance(repository);

            Assert.Equal(SupportedDBType_Connection.Oracle, model.DBType_Connection);
            Assert.True(model.IsWorkschemaConnection);
            Assert.Equal(BIModelType.Database, model.ModelType);
            Assert.Equal(4, model.Id);
            Assert.Equal("cs", model.ConnectionString);
            // For Oracle the model's database becomes the user name, so "ORCL" is replaced by
            // "SELVI".
            Assert.Equal("SELVI", model.Repository.Database);
            Assert.Equal("SELVI", model.Repository.DatabaseName);
            // The input still says "ORCL", so the rewrite happened on a copy, not on the caller's
            // object.
            Assert.Equal("ORCL", repository.Database);
        }

        [Fact]
        public void FromPostgreSqlRepository_KeepsItsDatabase_AndTakesANewNameOnRequest()
        {
            Repository repository = Repo(SupportedDBType.PostgreSql);
            WorkschemaModel model = WorkschemaModel.GetInstance(repository, changeName: true);

            Assert.Equal(SupportedDBType_Connection.PostgreSql, model.DBType_Connection);
            // Unlike Oracle, PostgreSQL keeps the repository's own database.
            Assert.Equal("ORCL", model.Repository.Database);
            Assert.StartsWith("Workschema_", model.Name);
            Assert.Equal("REPO", repository.Name);
        }
    
        [Fact]
        public void Clone_KeepsTheConnection_WithoutTheTreeBelowIt()
        {
            WorkschemaModel model = WorkschemaModel.GetInstance(Repo(SupportedDBType.Oracle));
            model.Children.Add(new DBModel { Name = "TABLE1", ModelType = BIModelType.Table });
            model.Parent = new DBModel { Name = "ROOT" };

            WorkschemaModel clone = model.Clone();

            Assert.Equal("db", clone.Host);
            Assert.Equal(SupportedDBType_Connection.Oracle, clone.DBType_Connection);
            Assert.Equal("SELVI", clone.Repository.Database);
            // An empty clone next to a one-child original shows the Children list is not shared
            // between the two.
            Assert.Empty(clone.Children);
            Assert.Single(model.Children);
            Assert.Equal("ROOT", clone.Parent.Name);
            // Parent keeps the same name but is a different object in the clone.
            Assert.NotSame(model.Parent, clone.Parent);
        }
    }
}
