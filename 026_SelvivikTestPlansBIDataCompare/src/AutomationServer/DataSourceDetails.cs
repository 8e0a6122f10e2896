using System;
using Selvivik.Common.Logging;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Stand-in for the automation server's data-source service, which returns a connection's
    /// report data or a query's result. The server is not part of this program: each call fails as
    /// an unreachable server does, logs it and gives no details, which its callers treat as no data.
    /// </summary>
    public class DataSourceDetails
    {
        public string functionType { get; set; }
        public string reportData { get; set; }
        public string xmlData { get; set; }
        public string Target_Workbook_id { get; set; }
        public string Target_View_id { get; set; }

        public static DataSourceDetails GetData(string query, int connectionId, int kind)
        {
            return Unreachable();
        }

        public static DataSourceDetails ExecuteQuery(string targetRequired, string query, int connectionId)
        {
            return Unreachable();
        }

        private static DataSourceDetails Unreachable()
        {
            Logger4Net.WriteException(new InvalidOperationException("The automation server is not reachable."));
            return null;
        }
    }
}
