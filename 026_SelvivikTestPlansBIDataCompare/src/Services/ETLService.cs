using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// The data-compare plan's client of an ETL Validator repository: the work-schema connections
    /// a comparison side maps to and the repository's test suites, read through the core's
    /// EtlValidatorClientDataManager.
    /// </summary>
    public class ETLService
    {
        private static readonly ETLService _instance = new ETLService();
        private readonly EtlValidatorClientDataManager _client = new EtlValidatorClientDataManager();
        private readonly ConcurrentDictionary<int, Tuple<bool, string, string>> _connections = new ConcurrentDictionary<int, Tuple<bool, string, string>>();

        public static ETLService Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The work-schema connections of an ETL repository connection, read once per connection
        /// until the sessions are read again: Item1 tells whether they were read, Item2 holds them
        /// as the XML of a MappingModel list (CONN_ID, CONN_NAME), Item3 the error.
        /// </summary>
        public Tuple<bool, string, string> GetConnectionDBButch(DBModel connection)
        {
            var etlConnection = connection as ETLDBModel;
            if (etlConnection == null)
            {
                return new Tuple<bool, string, string>(false, null, "The connection is not an ETL Validator repository.");
            }
            return _connections.GetOrAdd(etlConnection.Id, id =>
            {
                try
                {
                    DataTable schemas = _client.GetWorkschemas(etlConnection);
                    var mappings = new List<MappingModel>();
                    if (schemas != null)
                    {
                        mappings.AddRange(schemas.AsEnumerable().Select(r => new MappingModel { Key = Convert.ToString(r["CONN_ID"]), Value = Convert.ToString(r["CONN_NAME"]) }));
                    }
                    return new Tuple<bool, string, string>(true, XmlHelper.Serialize(mappings), null);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    return new Tuple<bool, string, string>(false, null, ex.Message);
                }
            });
        }

        /// <summary>
        /// Starts a new session with the repositories: the connections read before are read again
        /// on their next use.
        /// </summary>
        public void GetEtlSessionsAndMappings()
        {
            _connections.Clear();
        }

        /// <summary>
        /// The test suites, folders and test cases of an ETL repository connection as a tree; a
        /// connection that is no ETL repository has none (null).
        /// </summary>
        public ObservableCollection<IETLTestCaseModel> LoadEtlTestSuite(object connection)
        {
            var etlConnection = connection as ETLDBModel;
            if (etlConnection == null)
            {
                return null;
            }
            return _client.LoadETLTestCaseTreeCollection(etlConnection).GetAwaiter().GetResult();
        }
    }
}
