namespace Selvivik.Data
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Xml;
    using Selvivik.Common;
    using Selvivik.Common.Helper;
    using Selvivik.Common.Logging;
    using Selvivik.Entities;

    public partial class TableauServiceContext
    {
        /// <summary>
        /// True when the server still accepts the session token (GET sessions/current answers
        /// without an error); any failure, or no token, counts as a lost session.
        /// </summary>
        public bool IsSessionAlive(BIModel model)
        {
            if (string.IsNullOrEmpty(model.SessionId) || string.IsNullOrEmpty(model.SAP_Rest_Url))
                return false;
            try
            {
                string content = TableauRestCall(model, "sessions/current", "GET");
                return !string.IsNullOrEmpty(content) && !content.ToUpper().Contains("<ERROR");
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Debug, "Tableau session not alive: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Signs the session token out (POST auth/signout); a failure is only logged, the caller
        /// clears the session either way.
        /// </summary>
        public void Logoff(BIModel model)
        {
            if (string.IsNullOrEmpty(model.SessionId) || string.IsNullOrEmpty(model.SAP_Rest_Url))
                return;
            try
            {
                TableauRestCall(model, "auth/signout", "POST");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The id of the site's user with this name (users?filter=name:eq:...), or an empty text
        /// when the site has no such user.
        /// </summary>
        public string GetUserId(BIModel model, string userName, int timeout)
        {
            string content = TableauRestCall(model, "sites/" + model.SiteId + "/users?filter=name:eq:" + Uri.EscapeDataString(userName), "GET", timeout);
            XmlDocument document = new XmlDocument();
            document.LoadXml(content);
            foreach (XmlElement user in document.GetElementsByTagName("user"))
            {
                if (string.Equals(user.GetAttribute("name"), userName, StringComparison.OrdinalIgnoreCase))
                    return user.GetAttribute("id");
            }
            return string.Empty;
        }

        /// <summary>
        /// totalAvailable of a REST answer's pagination element; 0 when the answer has none.
        /// </summary>
        public int ParseTableauPagination(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            XmlElement pagination = document.GetElementsByTagName("pagination").OfType<XmlElement>().FirstOrDefault();
            int total = 0;
            if (pagination != null)
                int.TryParse(pagination.GetAttribute("totalAvailable"), out total);
            return total;
        }

        /// <summary>
        /// One call to the REST API below the sign-in address (SAP_Rest_Url up to "auth") with the
        /// session token; the answer's text. timeout in seconds, CommonTimeOut when 0.
        /// </summary>
        private string TableauRestCall(BIModel model, string relativeUrl, string method, int timeout = 0)
        {
            string url = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() + relativeUrl;
            if (timeout == 0)
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
            string userAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            WebHeaderCollection headerCollection = new WebHeaderCollection();
            headerCollection.Add("X-Tableau-auth", model.SessionId);
            using (var response = (HttpWebResponse)HttpWebUtility.RaiseHttpRequest(url, method, "*/*", timeout, userAgent, headerCollection, model.Additional_cookie, string.Empty))
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
