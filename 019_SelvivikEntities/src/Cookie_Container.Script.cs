using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using OpenQA.Selenium;
using Selvivik.Common;
using Selvivik.Common.Logging;
using LogLevel = Selvivik.Common.Logging.LogLevel;

namespace Selvivik.Entities
{
    /// <summary>
    /// The cookie scripts of a browser sign-in: the user's session cookies written as script
    /// statements that set them again in a browser at the user's address, kept per user with the
    /// date they were taken, and run in a Selenium browser (or Internet Explorer) to inject them.
    /// </summary>
    public partial class Cookie_Container
    {
        /// <summary>
        /// The cookie script kept for the user when it was taken on the given date; empty when
        /// none is kept or it is from another date.
        /// </summary>
        public static string GetUserCookieFromConfig(string userName, DateTime cookieDate)
        {
            KeyValuePair<DateTime, string> kept;
            if (string.IsNullOrEmpty(userName) || !ConfigSharedData.Instance.UserCookieScripts.TryGetValue(userName, out kept))
                return string.Empty;
            return kept.Key == cookieDate ? kept.Value : string.Empty;
        }

        /// <summary>
        /// Takes the user's cookie script afresh: signs the user in first when the session is not
        /// signed in (or has no cookies), writes the session's cookies as script, keeps it for the
        /// user with today's date (Cookie_Date) and sets the user's IEScriptText. Empty when the
        /// user has no cookies.
        /// </summary>
        public static string RefreshUserCookieScript(BIModel user, bool signedIn)
        {
            int timeout = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"], out timeout);
            if (!signedIn || user.Cookie == null)
                user.Cookie = GetUserCookie(user, timeout);
            string url = GetRootUrl(user, true);
            if (user.Cookie == null || string.IsNullOrEmpty(url))
                return string.Empty;

            StringBuilder script = new StringBuilder();
            foreach (System.Net.Cookie cookie in user.Cookie.GetCookies(new Uri(url)))
                script.AppendLine($"document.cookie = \"{cookie.Name}={cookie.Value.Replace("\\", "\\\\").Replace("\"", "\\\"")}; path={(string.IsNullOrEmpty(cookie.Path) ? "/" : cookie.Path)}\";");
            if (script.Length == 0)
                return string.Empty;

            user.Cookie_Date = DateTime.Today;
            ConfigSharedData.Instance.UserCookieScripts[user.UserName ?? string.Empty] = new KeyValuePair<DateTime, string>(user.Cookie_Date, script.ToString());
            user.IEScriptText = url + Environment.NewLine + script;
            return script.ToString();
        }

        /// <summary>
        /// Runs the cookie script in the user's browser at the user's address and keeps the
        /// cookies the browser then holds as the user's InjectedCookies; a failure is logged and
        /// leaves InjectedCookies null.
        /// </summary>
        public static void ExecuteSeleniumScript(BIModel user, string script)
        {
            IWebDriver driver = null;
            user.InjectedCookies = null;
            try
            {
                double browserTime = 0;
                CreateSeleniumDriver(ref driver, ref browserTime, user.Name, user.SelectedBrowser);
                if (driver == null)
                    return;
                driver.Navigate().GoToUrl(GetRootUrl(user, true));
                ((IJavaScriptExecutor)driver).ExecuteScript(script);

                CookieContainer container = new CookieContainer();
                foreach (OpenQA.Selenium.Cookie cookie in driver.Manage().Cookies.AllCookies)
                    container.Add(new System.Net.Cookie(cookie.Name, cookie.Value, cookie.Path ?? "/", cookie.Domain));
                user.InjectedCookies = container;
                Logger4Net.Write(LogLevel.Debug, $"Injected {container.Count} cookies for - Connection: {user.Name} - User: {user.ActualUserName}");
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            finally
            {
                DisposeDriver(driver);
            }
        }

        /// <summary>
        /// Runs an IEScriptText (the address on its first line, the cookie script after it) in
        /// Internet Explorer, the page given timeout seconds to load; false when it cannot be run.
        /// </summary>
        public static bool InjectIECookie(string ieScriptText, int timeout)
        {
            if (string.IsNullOrEmpty(ieScriptText))
                return false;
            string[] parts = ieScriptText.Split(new[] { Environment.NewLine }, 2, StringSplitOptions.None);
            if (parts.Length < 2 || string.IsNullOrWhiteSpace(parts[1]))
                return false;
            IWebDriver driver = null;
            try
            {
                double browserTime = 0;
                CreateSeleniumDriver(ref driver, ref browserTime, "IE", Browser.IE);
                if (driver == null)
                    return false;
                if (timeout > 0)
                    driver.Manage().Timeouts().PageLoad = TimeSpan.FromSeconds(timeout);
                driver.Navigate().GoToUrl(parts[0]);
                ((IJavaScriptExecutor)driver).ExecuteScript(parts[1]);
                return true;
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
                return false;
            }
            finally
            {
                DisposeDriver(driver);
            }
        }

        /// <summary>
        /// The cookies a request to the user's address carries, each name once: where a name
        /// stands more than once, the cookie of the longest (most specific) path is kept, as the
        /// request would send it first. The cookies as they are when the user has no address.
        /// </summary>
        public static CookieContainer CheckDuplicateCookiesWithReqObj(CookieContainer cookie, BIModel userdata)
        {
            string url = GetRootUrl(userdata, true);
            if (cookie == null || string.IsNullOrEmpty(url))
                return cookie;
            CookieContainer container = new CookieContainer();
            foreach (var sameName in cookie.GetCookies(new Uri(url)).Cast<System.Net.Cookie>().GroupBy(c => c.Name))
                container.Add(sameName.OrderByDescending(c => (c.Path ?? string.Empty).Length).First());
            return container;
        }
    }
}
