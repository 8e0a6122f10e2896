namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// The names under which the target step keeps, in its step's parameters, the ETL connections
    /// read for each side of a comparison.
    /// </summary>
    public static class ContextConstantNames
    {
        public const string Source_etl_connections = "Source_etl_connections";
        public const string Target_etl_connections = "Target_etl_connections";
    }
}
