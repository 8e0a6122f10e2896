using System;
using System.IO;
using System.Net;
using System.Threading;
using Selvivik.Common;
using Selvivik.Common.Logging;

namespace Selvivik.Entities
{
    /// <summary>
    /// The sign-in checks of a BI user's session: the user's home address, whether a session's
    /// cookies still open it signed in, and the cookie clean-up the connection's settings ask for.
    /// </summary>
    public partial class Cookie_Container
    {
        /// <summary>
        /// The user's home address; with onlyurl false it carries the sign-in values an OBIEE 10g
        /// server takes in the address.
        /// </summary>
        public static string GetRootUrl(BIModel userdata, bool onlyurl = false)
        {
            return userdata.GetRootUrl(userdata, onlyurl);
        }

        /// <summary>
        /// The cookies with the duplicates the server would refuse left out (see the
        /// IncludeDuplicateCookieCheckWebService and SkipDuplicateCookie settings).
        /// </summary>
        public static CookieContainer DuplicateCookieChecker(CookieContainer cookie, BIModel userdata)
        {
            return userdata.DuplicateCookieChecker(cookie, userdata);
        }

        /// <summary>
        /// The user's session cookies, made when the user has none yet.
        /// </summary>
        public static CookieContainer GetUserCookie(BIModel userdata, int timeout)
        {
            double seleniumBrowserTime = 0;
            return GetUserCookie(userdata, timeout, ref seleniumBrowserTime);
        }

        /// <summary>
        /// True when the address, opened with the cookies, answers with a signed-in page: one that
        /// holds the LoginText setting's text. Any failure of the request counts as not signed in.
        /// </summary>
        public static bool VerifyUserLogin(string url, CookieContainer cookieContainer, int timeout)
        {
            if (string.IsNullOrEmpty(url) || cookieContainer == null)
                return false;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.CookieContainer = cookieContainer;
                if (timeout > 0)
                    request.Timeout = timeout * 1000;
                request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"];
                string page;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    page = reader.ReadToEnd();
                }
                string loginText = ConfigSharedData.Instance.ConfigSettings["LoginText"];
                return !string.IsNullOrEmpty(loginText) && page.ToLower().Contains(loginText.ToLower());
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
                return false;
            }
        }

        /// <summary>
        /// Checks the sign-in up to loginTrialCount times, waiting the LoginTime setting (seconds)
        /// after each failed check; true as soon as one check finds the user signed in.
        /// </summary>
        public static bool VerifyLogin(string url, CookieContainer cookieContainer, int timeout, int loginTrialCount)
        {
            int loginTime = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["LoginTime"], out loginTime);
            for (int i = 0; i < loginTrialCount; i++)
            {
                if (VerifyUserLogin(url, cookieContainer, timeout))
                    return true;
                Logger4Net.Write(LogLevel.Info, string.Format("Sign-in check {0} of {1} failed for {2}", i + 1, loginTrialCount, url));
                Thread.Sleep(loginTime * 1000);
            }
            return false;
        }
    }
}
