using System;
using System.Data;
using System.Net;
using System.Threading;
using OpenQA.Selenium;
using Selvivik.Common;
using Selvivik.Common.Logging;
using LogLevel = Selvivik.Common.Logging.LogLevel;

namespace Selvivik.Entities
{
    public partial class Cookie_Container
    {
        /// <summary>
        /// Signs the user in through a browser: starts the connection's browser, runs the
        /// connection's recorded sign-in steps (Selenium_Scripts) in it, and returns the session's
        /// cookies. Selenium_BTime receives the browser's start time in seconds. The browser is
        /// closed afterwards; a failure is logged and gives null.
        /// </summary>
        public static CookieContainer GetSeleniumCookie(BIModel bIModel, ref double Selenium_BTime, bool is_connection_check = false, bool isstressrun = false)
        {
            IWebDriver driver = null;
            try
            {
                CreateSeleniumDriver(ref driver, ref Selenium_BTime, bIModel.Name, bIModel.SelectedBrowser, isstressrun);
                if (driver == null)
                    return null;
                int timeout = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"], out timeout);
                BrowserProperties properties = new BrowserProperties(Guid.NewGuid().ToString(), bIModel.SelectedBrowser, timeout, bIModel.Name);
                DataSet steps = new DataSet();
                steps.Tables.Add(bIModel.Selenium_Scripts.Copy());

                AutomationManager automation = new AutomationManager(properties, new DriverPooledObject(driver));
                automation.setWaitHandle(new AutoResetEvent(false));
                automation.Execute_Script(steps.GetXml());

                CookieContainer container = new CookieContainer();
                foreach (System.Net.Cookie cookie in automation.GetSessionCookies())
                    container.Add(cookie);
                Logger4Net.Write(LogLevel.Debug, $"Browser sign-in gave {container.Count} cookies for - Connection: {bIModel.Name}{(is_connection_check ? " (connection check)" : string.Empty)}");
                return container;
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
                return null;
            }
            finally
            {
                DisposeDriver(driver);
            }
        }
    }
}
