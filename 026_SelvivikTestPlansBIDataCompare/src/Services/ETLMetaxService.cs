using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Reads the metadata tables of an ETL Validator repository (test suites, test cases,
    /// components, test-data folders) over a database connection. The callers write their queries
    /// against the tables under the "selvivik_metax." prefix; a repository whose tables stand
    /// under another prefix (Constants.MetaXtable_prefix, "metax.") is read with that prefix.
    /// </summary>
    public class ETLMetaxService
    {
        private const string QueryPrefix = "selvivik_metax.";
        private static readonly ETLMetaxService _instance = new ETLMetaxService();

        public static ETLMetaxService Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The repository's test suites (RepositoryId) and their companies (CompanyId), or null
        /// when the connection is no database.
        /// </summary>
        public DataTable GetETLProjects(object connection, string prefix)
        {
            return GetEtlDataTable(connection, "select distinct testsuite_id as RepositoryId, company_id as CompanyId from selvivik_metax.dg_testsuite", null, prefix);
        }

        /// <summary>
        /// Runs a metadata query on the repository connection; null when the connection is no
        /// database or the query fails (the error is logged).
        /// </summary>
        public DataTable GetEtlDataTable(object connection, string query, object biConnection, string prefix)
        {
            var dbConnection = connection as DBModel;
            if (dbConnection == null || string.IsNullOrEmpty(query))
            {
                return null;
            }
            try
            {
                DBManager.AddDatabase(dbConnection, true);
                Database database = DBManager.Databases[dbConnection.Display_name];
                string sql = string.IsNullOrEmpty(prefix) ? query : query.Replace(QueryPrefix, prefix);
                DataSet result = DB.CreateDataSet(database, sql, "Results");
                return result != null && result.Tables.Count > 0 ? result.Tables[0] : null;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Whether every test case of the repository's test-suite tree runs on a work schema of
        /// the plan: false when one names a work-schema connection the plan's list lacks.
        /// </summary>
        public bool MapETLTestSuiteToWorkSchema(ObservableCollection<IETLTestCaseModel> testSuites, List<DBModel> workschemas)
        {
            var ids = new HashSet<int>(workschemas.Where(w => w != null).Select(w => w.Id));
            var pending = new Stack<IETLTestCaseModel>(testSuites);
            while (pending.Count > 0)
            {
                var item = pending.Pop() as ETLTestCaseModel;
                if (item == null)
                {
                    continue;
                }
                if (item.WorkschemaConnectionId > 0 && !ids.Contains(item.WorkschemaConnectionId))
                {
                    return false;
                }
                foreach (var child in item.Children)
                {
                    pending.Push(child);
                }
            }
            return true;
        }
    }
}
