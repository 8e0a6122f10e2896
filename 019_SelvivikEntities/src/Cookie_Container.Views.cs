namespace Selvivik.Entities
{
    public partial class Cookie_Container
    {
        /// <summary>
        /// The query part of the user's home address ("?Dashboard" or "?BIEEHome", with the
        /// sign-in values an OBIEE 10g server takes), which the browser windows put after the
        /// connection's address; empty when the home address has no query.
        /// </summary>
        public static string GetRootToken(BIModel userdata)
        {
            string rootUrl = GetRootUrl(userdata);
            int query = rootUrl.IndexOf('?');
            return query < 0 ? string.Empty : rootUrl.Substring(query);
        }
    }
}
