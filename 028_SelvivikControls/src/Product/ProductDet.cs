namespace Selvivik.Common.Product
{
    /// <summary>
    /// The program's own details, as the repository keeps them in T_VERSION_MAP.
    /// </summary>
    public static class ProductDet
    {
        /// <summary>The version of the program's assembly, e.g. "1.0.0.0".</summary>
        public static string Version
        {
            get { return typeof(ProductDet).Assembly.GetName().Version.ToString(); }
        }
    }
}
