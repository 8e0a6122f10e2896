using System;
using System.IO;
using System.Net;
using System.Text;
using Selvivik.Common;
using Selvivik.Common.Logging;

namespace Selvivik.Entities
{
    public partial class Cookie_Container
    {
        /// <summary>
        /// Signs the user in at the SiteMinder agent that guards the server: the user's name and
        /// password are posted to the home address in SiteMinder's form fields, and the session
        /// cookies the agent sets end in the user's Additional_cookie. With signedIn true the
        /// cookies the user holds are kept while they are younger than the
        /// CookieSessionRefreshInterval setting (seconds). A failure is logged and leaves the
        /// user's cookies as they were. Returns the user's Additional_cookie.
        /// </summary>
        public static CookieContainer CreateSiteMinderCookie(BIModel user, bool signedIn = true)
        {
            if (signedIn && user.Additional_cookie != null && user.Additional_cookie.Count > 0)
            {
                int refreshInterval = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out refreshInterval);
                if (user.AddtionalSSOSession_CreatedTime.AddSeconds(refreshInterval) > DateTime.Now)
                    return user.Additional_cookie;
            }
            try
            {
                string url = GetRootUrl(user, true);
                SiteMinder_Cookie.LoadSession(url, user.UserName, user.Password);
                byte[] body = Encoding.UTF8.GetBytes(SiteMinder_Cookie.createPramString(user.UserName, user.Password));

                CookieContainer container = new CookieContainer();
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.CookieContainer = container;
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"];
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (WebResponse response = request.GetResponse())
                {
                }
                user.Additional_cookie = container;
                user.AddtionalSSOSession_CreatedTime = DateTime.Now;
                Logger4Net.Write(LogLevel.Debug, $"SiteMinder session made for - Connection: {user.Name} - User: {user.ActualUserName}");
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            return user.Additional_cookie;
        }
    }
}
