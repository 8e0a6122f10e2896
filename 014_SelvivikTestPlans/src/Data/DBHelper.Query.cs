using System.Data;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Runs a query on the repository and returns its first result table, or null when the
        /// query returns none.
        /// </summary>
        public static DataTable ExecuteQuery(Repository repository, string query)
        {
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
            DBManager.AddDatabase(repository);
            Selvivik.Common.Data.Database db = DBManager.Databases[repository.Display_name];
            DataSet dataset = Selvivik.Common.Data.DB.CreateDataSet(db, query, "Table");
            return (dataset != null && dataset.Tables.Count > 0) ? dataset.Tables[0] : null;
        }
    }
}
