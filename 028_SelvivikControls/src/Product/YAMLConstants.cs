namespace Selvivik.Common.Product
{
    /// <summary>
    /// Fixed names the repository code compares against.
    /// </summary>
    public static class YAMLConstants
    {
        /// <summary>Oracle's system tablespace, whose tables the repository upgrade never drops.</summary>
        public const string SYSTEM = "SYSTEM";
    }
}
