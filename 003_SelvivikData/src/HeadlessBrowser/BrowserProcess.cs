using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using OpenQA.Selenium;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using static Selvivik.Common.DelegateFactory;

namespace Selvivik.Controls.HeadlessBrowser
{
    /// <summary>
    /// A headless Chromium browser driven through Selenium: it takes a driver from the pool kept
    /// under the caller's key, opens the page (after setting the given cookies on their site), runs
    /// a Command/Target/Value step table and signals the wait handle when the steps are done.
    /// </summary>
    public partial class BrowserProcess : IDisposable
    {
        private readonly AutomationManager automation;

        public AutoResetEvent _waitHandle
        {
            set { this.automation.setWaitHandle(value); }
        }

        public Dictionary<string, object> ResponseData
        {
            get { return this.automation.ResponseData; }
        }

        public BrowserProcess(string navigationUrl, string browserPoolKey, AutoResetEvent waitHandle, bool usePooling)
            : this(navigationUrl, string.Empty, null, browserPoolKey, waitHandle, usePooling, null)
        {
        }

        public BrowserProcess(string navigationUrl, string cookieUrl, List<System.Net.Cookie> browserCookies, string browserPoolKey, AutoResetEvent waitHandle, bool usePooling, PostMessageDelegate callBack)
        {
            int timeout = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeout);
            this.automation = new AutomationManager(browserPoolKey, Selvivik.Common.Browser.ChromiumHeadless, timeout, usePooling, waitHandle, string.Empty, false, callBack);
            IWebDriver driver = this.automation.getPooledObject(waitHandle).Resource;
            if (browserCookies != null && browserCookies.Count > 0 && !string.IsNullOrEmpty(cookieUrl))
            {
                // A browser sets cookies only for the site it shows, so the cookie site is opened first.
                driver.Navigate().GoToUrl(cookieUrl);
                foreach (System.Net.Cookie cookie in browserCookies)
                {
                    driver.Manage().Cookies.AddCookie(new OpenQA.Selenium.Cookie(cookie.Name, cookie.Value, string.IsNullOrEmpty(cookie.Domain) ? null : cookie.Domain, string.IsNullOrEmpty(cookie.Path) ? "/" : cookie.Path, cookie.Expires == DateTime.MinValue ? (DateTime?)null : cookie.Expires));
                }
            }
            if (!string.IsNullOrEmpty(navigationUrl))
            {
                driver.Navigate().GoToUrl(navigationUrl);
            }
        }

        /// <summary>
        /// Runs the step table (Command, Target, Value); the wait handle is signalled once all steps ran.
        /// </summary>
        public void Execute_Script(DataTable dataScripts, string connectionType)
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Headless browser run, connection type " + connectionType);
            DataSet ds = new DataSet();
            ds.Tables.Add(dataScripts.Copy());
            using (StringWriter sw = new StringWriter())
            {
                ds.WriteXml(sw, XmlWriteMode.WriteSchema);
                this.automation.Execute_Script(sw.ToString());
            }
        }

        /// <summary>
        /// The current page as a PNG image, or null when the browser cannot take one.
        /// </summary>
        public byte[] GetSnapshot()
        {
            return this.automation.GetSnapshot();
        }

        /// <summary>
        /// Hands the driver back to its pool for the next run.
        /// </summary>
        public void ReleasePoolingObject()
        {
            this.automation.ReleasePoolingObject();
        }

        public void Dispose()
        {
            // A sign-in browser (BrowserProcess.SignIn.cs) drives no automation.
            if (this.automation != null)
                this.automation.Dispose();
        }
    }
}
