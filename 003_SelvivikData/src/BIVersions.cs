namespace Selvivik.Data
{
    /// <summary>
    /// BI server versions as the usage-tracking queries receive them (an int): 11g keeps the query
    /// text in QUERY_BLOB, read in slices.
    /// </summary>
    public static class BIVersions
    {
        public const int OBIE11G = 1;
    }
}
