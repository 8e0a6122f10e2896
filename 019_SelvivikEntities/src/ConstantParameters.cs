namespace Selvivik.Entities
{
    /// <summary>
    /// Values the settings hold that the code compares against.
    /// </summary>
    public static class ConstantParameters
    {
        /// <summary>The SeleniumBrowserType setting for Internet Explorer (the Browser member's name).</summary>
        public const string INTERNET_EXPLORER = nameof(Selvivik.Common.Browser.IE);
    }
}
