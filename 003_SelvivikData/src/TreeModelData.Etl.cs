using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using Selvivik.Common.Data;
using Selvivik.Common.Data.Schema;
using Selvivik.Entities;

namespace Selvivik.Data
{
    /// <summary>
    /// The ETL validator test cases a data-compare plan has read, kept by the id of the test case
    /// they belong to, with the work schemas they run on.
    /// </summary>
    public partial class TreeModelData
    {
        private readonly Dictionary<int, List<ETLTestCaseModel>> _etlTestCaseCache = new Dictionary<int, List<ETLTestCaseModel>>();

        public void SetEtlTestCaseCache(int id, IEnumerable<ETLTestCaseModel> testCases)
        {
            lock (_etlTestCaseCache)
            {
                _etlTestCaseCache[id] = testCases.ToList();
            }
        }

        public List<ETLTestCaseModel> GetEtlTestCaseDataFromCacheById(int id)
        {
            lock (_etlTestCaseCache)
            {
                return _etlTestCaseCache.TryGetValue(id, out List<ETLTestCaseModel> testCases) ? testCases.ToList() : new List<ETLTestCaseModel>();
            }
        }

        public ObservableCollection<ETLTestCaseModel> GetEtlTestCasesByTestPlanId(int id)
        {
            return new ObservableCollection<ETLTestCaseModel>(GetEtlTestCaseDataFromCacheById(id));
        }

        /// <summary>
        /// The database connections whose ids are given (the work schemas of ETL test cases).
        /// </summary>
        public List<DBModel> GetWorkschemaDataListById(List<string> ids)
        {
            return DB_Collection.Where(d => ids.Contains(d.Id.ToString())).ToList();
        }
    
        /// <summary>
        /// The columns of every table of the database connection with the given id.
        /// </summary>
        public List<Column> GetColumnsModel(string repositoryId)
        {
            List<Column> columns = new List<Column>();
            DBModel model = DB_Collection.FirstOrDefault(d => d.Id.ToString() == repositoryId);
            if (model == null)
            {
                return columns;
            }
            DBManager.AddDatabase(model, true);
            Database db = DBManager.Databases[model.Display_name];
            using (DbConnection connection = DB.GetFactory(db.ConnectionStringBuilder).CreateConnection())
            {
                connection.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                connection.Open();
                foreach (DataRow row in connection.GetSchema("Columns").Rows)
                {
                    columns.Add(new Column { RepositoryId = repositoryId, TableName = row["TABLE_NAME"].ToString(), ColumnName = row["COLUMN_NAME"].ToString(), DataType = row["DATA_TYPE"].ToString() });
                }
            }
            return columns;
        }
    }
}
