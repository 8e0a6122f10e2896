/*
 * Starts a Selenium browser session for a connection and hands the driver back through a ref
 * parameter, together with the start-up time in seconds. CreateSeleniumDriver chooses Internet
 * Explorer, a Chrome-family setup or Firefox, and any Browser value without its own branch falls
 * through to Firefox. It builds the options from shared configuration settings and from driver
 * folders next to the running program. Firefox is handed to GetFirefoxDriver, which retries failed
 * launches up to a configured trial count. The Chrome-family branches can give each connection
 * name its own user-data directory, made unique per call during stress runs.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Threading;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Selvivik.Common.Configuration;
using Logger = Selvivik.Common.Logging.Logger4Net;

using Selvivik.Common;
using OpenQA.Selenium;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.IE;
using Microsoft.Practices.Prism;
using Selvivik;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Management;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Selvivik.Entities
{
    public partial class Cookie_Container
    {
        /// <summary>
        /// These are static, so one copy is shared by every Cookie_Container instance and every
        /// thread; each starts as an empty string.
        /// </summary>
        public static string default_profile_dir = string.Empty;
        public static string site_profile_path_s = string.Empty;
        public static string site_profile_path = string.Empty;
        public static string default_path = string.Empty;



        /// <summary>
        /// Builds the driver for browser_type, writes it to driver, and stores in Selenium_BTime
        /// the seconds from entry until the driver exists. con_name names the per-connection
        /// profile folder in the Chrome-family branches, and because it is a value parameter,
        /// appending to it never changes the caller's string. An exception from building an IE or
        /// Chrome-family driver reaches the caller. Firefox failures are caught and logged inside
        /// GetFirefoxDriver.
        /// </summary>
        private static void CreateSeleniumDriver(ref OpenQA.Selenium.IWebDriver driver, ref double Selenium_BTime, string con_name, Browser browser_type = Browser.Chromium, bool isstressrun = false)
        {
            DateTime? starttime = DateTime.Now;
            DateTime? endtime = DateTime.Now;
            int driversTimeout = 0;
            // A missing or non-numeric setting leaves the timeout at 0 seconds, and that value is
            // still passed as the command timeout to the driver constructors below.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out driversTimeout);
            FirefoxProfile firefoxProfile = null;
            // IPHONE is remapped to Chromium before any branch is chosen, so it launches with the
            // Chromium binary, profile and argument settings.
            browser_type =browser_type == Browser.IPHONE ? Browser.Chromium:browser_type; 
            if (browser_type == Browser.IE)
            {
                // Names the folder that holds the IE driver executable, next to the running
                // program.
                string iedriverpath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "IEDriverServer");
                InternetExplorerOptions profile = new InternetExplorerOptions();
                // Skipping the Protected Mode and zoom checks lets the session start even when the
                // IE security zones or the zoom level differ from what the IE driver otherwise
                // insists on.
                profile.IntroduceInstabilityByIgnoringProtectedModeSettings = true;
                profile.IgnoreZoomLevel = true;
                Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Loading IE Driver Profile");
                driver = new OpenQA.Selenium.IE.InternetExplorerDriver(iedriverpath, profile, TimeSpan.FromSeconds(driversTimeout));
                Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Loaded IE Driver Profile");
            }
            else
            {
                if (browser_type == Browser.Chrome)
                {
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Loading Chrome Driver Profile");
                    // Names the folder that holds the chromedriver executable; it is passed to
                    // CreateDefaultService below.
                    string driverspath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "ChromeDriverServer");
                    var profile = new ChromeOptions();
                    bool disableExitenionAutomation = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumUseAutomationExtension"].ToString(), out disableExitenionAutomation);
                    string arguments = ConfigSharedData.Instance.ConfigSettings["SeleniumChromeDriverArguments"].ToString();
                    bool useDefaultProfile = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumChromeUseDefaultProfile"].ToString(), out useDefaultProfile);
                    // Unless the default profile is requested, Chrome gets its own user-data
                    // directory: the configured folder under the program directory, then con_name.
                    // For example, the folder Profiles and con_name conn1 give <program
                    // dir>\Profiles\conn1. In a stress run a new GUID is appended to conn1, so
                    // every call starts from an empty new profile.
                    if (!useDefaultProfile)
                    {
                        var profile_path = ConfigSharedData.Instance.ConfigSettings["SeleniumChromeProfileDirectory"].ToString();
                        profile_path = Path.Combine(ConfigurationHelper.ExecutingDirectory, profile_path);
                        if (isstressrun)
                        {
                            con_name += Guid.NewGuid().ToString();
                        }
                        profile_path = Path.Combine(@profile_path, con_name);
                        profile.AddArgument("user-data-dir=" + profile_path);
                    }
                    // Each comma-separated item becomes one argument, and RemoveEmptyEntries drops
                    // blanks so that stray commas add no empty switch. For example,
                    // "--no-sandbox,,--disable-gpu," yields exactly two arguments.
                    profile.AddArguments(arguments.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries));
                    var chromeDriverService = OpenQA.Selenium.Chrome.ChromeDriverService.CreateDefaultService(driverspath);
                    chromeDriverService.HideCommandPromptWindow = true;
                    // Any exception while setting logging preferences is swallowed; the options
                    // then keep whatever preferences were set before the failure, and driver
                    // creation goes ahead.
                    try
                    {
                        profile.SetLoggingPreference(LogType.Client, OpenQA.Selenium.LogLevel.All);
                        profile.SetLoggingPreference(LogType.Server, OpenQA.Selenium.LogLevel.All);
                        profile.SetLoggingPreference(LogType.Browser, OpenQA.Selenium.LogLevel.All);
                        profile.SetLoggingPreference(LogType.Driver, OpenQA.Selenium.LogLevel.All);
                        profile.SetLoggingPreference(LogType.Profiler, OpenQA.Selenium.LogLevel.All);
                    }
                    catch
                    {

                    }
                    // The first attempt uses the Chrome that chromedriver finds by default. If it
                    // throws, the catch tries once more with an explicit binary, and a failure of
                    // that second attempt leaves this method as an exception.
                    try
                    {
                        driver = new OpenQA.Selenium.Chrome.ChromeDriver(chromeDriverService,profile, TimeSpan.FromSeconds(driversTimeout));
                    }catch(Exception)
                    {
                        string chrome_path = string.Empty;
                        // The browser folder comes from SeleniumChromiumBrowserPath. An empty
                        // value, or any exception while reading it, falls back to a chromium
                        // folder beside the program, and chrome.exe inside that folder becomes the
                        // binary.
                        try
                        {
                            string _chrome_path = ConfigSharedData.Instance.ConfigSettings["SeleniumChromiumBrowserPath"].ToString();
                            if (string.IsNullOrEmpty(_chrome_path))
                            {
                                chrome_path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium");
                            }
                            else { chrome_path = _chrome_path; }
                        }
                        catch
                        {
                            chrome_path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium");
                        }
                        // The same options and service are reused, so the user-data directory and
                        // the arguments from the first attempt still apply to the retry.
                        profile.BinaryLocation =  System.IO.Path.Combine(chrome_path,"chrome.exe");
                        driver = new OpenQA.Selenium.Chrome.ChromeDriver(chromeDriverService, profile, TimeSpan.FromSeconds(driversTimeout));
                    }
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Loaded Chrome Driver Profile");

                }
                else if( browser_type== Browser.Chromium)
                {
                    // This branch sets the Chromium binary before its only attempt. A launch
                    // failure here is not retried with another binary.
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Loading Chrome Driver Profile");
                    string driverspath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "ChromeDriverServer");
                    var profile = new ChromeOptions();
                    bool disableExitenionAutomation = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumUseAutomationExtension"].ToString(), out disableExitenionAutomation);
                    
                    string chrome_path = string.Empty;
                    try
                    {
                        string _chrome_path = ConfigSharedData.Instance.ConfigSettings["SeleniumChromiumBrowserPath"].ToString();
                        if (string.IsNullOrEmpty(_chrome_path))
                        {
                            chrome_path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium");
                        }
                        else { chrome_path = _chrome_path; }

                    }
                    catch
                    {
                        chrome_path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium");
                    }
                    profile.BinaryLocation = System.IO.Path.Combine(chrome_path, "chrome.exe");
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Loading chromium Profile path");
                    string arguments = ConfigSharedData.Instance.ConfigSettings["SeleniumChromeDriverArguments"].ToString();
                    bool useDefaultProfile = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumChromeUseDefaultProfile"].ToString(), out useDefaultProfile);
                    if (!useDefaultProfile)
                    {
                        var profile_path = ConfigSharedData.Instance.ConfigSettings["SeleniumChromeProfileDirectory"].ToString();
                        profile_path = Path.Combine(ConfigurationHelper.ExecutingDirectory, profile_path);
                        if (isstressrun)
                        {
                            con_name += Guid.NewGuid().ToString();
                        }
                        profile_path = Path.Combine(@profile_path, con_name);
                        profile.AddArgument("user-data-dir=" + profile_path);
                    }
                    profile.AddArguments(arguments.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries));
                    var chromeDriverService = OpenQA.Selenium.Chrome.ChromeDriverService.CreateDefaultService(driverspath);
                    chromeDriverService.HideCommandPromptWindow = true;
                    try
                    {
                        profile.SetLoggingPreference(LogType.Client, OpenQA.Selenium.LogLevel.All);
                        profile.SetLoggingPreference(LogType.Server, OpenQA.Selenium.LogLevel.All);
                        profile.SetLoggingPreference(LogType.Browser, OpenQA.Selenium.LogLevel.All);
                        profile.SetLoggingPreference(LogType.Driver, OpenQA.Selenium.LogLevel.All);
                        profile.SetLoggingPreference(LogType.Profiler, OpenQA.Selenium.LogLevel.All);
                    }
                    catch
                    {

                    }
                    // The constructor has no fallback here, so any exception it throws goes
                    // straight to the caller.
                    driver = new OpenQA.Selenium.Chrome.ChromeDriver(chromeDriverService, profile, TimeSpan.FromSeconds(driversTimeout));
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Loaded Chrome Driver Profile with chromium");



                }

                else if (browser_type == Browser.ChromiumHeadless)
                {
                    // Headless Chromium repeats the Chromium setup with two differences: the
                    // profile folder setting is not joined with the program directory, and the
                    // headless argument list is appended to the common one.
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Loading Chrome Driver Profile");
                    string driverspath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "ChromeDriverServer");
                    var profile = new ChromeOptions();
                    bool disableExitenionAutomation = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumUseAutomationExtension"].ToString(), out disableExitenionAutomation);

                    string chrome_path = string.Empty;
                    try
                    {
                        string _chrome_path = ConfigSharedData.Instance.ConfigSettings["SeleniumChromiumBrowserPath"].ToString();
                        if (string.IsNullOrEmpty(_chrome_path))
                        {
                            chrome_path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium");
                        }
                        else { chrome_path = _chrome_path; }

                    }
                    catch
                    {
                        chrome_path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium");
                    }
                    profile.BinaryLocation = System.IO.Path.Combine(chrome_path, "chrome.exe");

                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Loading chromium Profile path");
                    string arguments = ConfigSharedData.Instance.ConfigSettings["SeleniumChromeDriverArguments"].ToString();
                    bool useDefaultProfile = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumChromeUseDefaultProfile"].ToString(), out useDefaultProfile);
                    if (!useDefaultProfile)
                    {
                        // A relative folder setting stays relative here, because it is not
                        // combined with ConfigurationHelper.ExecutingDirectory as in the other two
                        // branches.
                        var profile_path = ConfigSharedData.Instance.ConfigSettings["SeleniumChromeProfileDirectory"].ToString();
                        if (isstressrun)
                        {
                            con_name += Guid.NewGuid().ToString();
                        }
                        profile_path = Path.Combine(@profile_path, con_name);
                        profile.AddArgument("user-data-dir=" + profile_path);
                    }

                    var arguments1 = ConfigSharedData.Instance.ConfigSettings["SeleniumHeadlessChromeDriverArguments"].ToString();
                    // Joining the two lists with a comma before splitting lets either one be
                    // empty. Base "--a" with headless "" gives "--a,", which splits to just --a.
                    // Base "" with headless "--headless" gives ",--headless", which splits to just
                    // --headless.
                    arguments = arguments + ","+arguments1;
                    profile.AddArguments(arguments.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries));
                    
                    var chromeDriverService = OpenQA.Selenium.Chrome.ChromeDriverService.CreateDefaultService(driverspath);
                    chromeDriverService.HideCommandPromptWindow = true;
                    try
                    {
                        profile.SetLoggingPreference(LogType.Client, OpenQA.Selenium.LogLevel.All);
                        profile.SetLoggingPreference(LogType.Server, OpenQA.Selenium.LogLevel.All);
                        profile.SetLoggingPreference(LogType.Browser, OpenQA.Selenium.LogLevel.All);
                        profile.SetLoggingPreference(LogType.Driver, OpenQA.Selenium.LogLevel.All);
                        profile.SetLoggingPreference(LogType.Profiler, OpenQA.Selenium.LogLevel.All);
                    }
                    catch
                    {

                    }
                    driver = new OpenQA.Selenium.Chrome.ChromeDriver(chromeDriverService, profile, TimeSpan.FromSeconds(driversTimeout));
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Loaded Chrome Driver Profile with chromium");



                }







                else if (browser_type == Browser.IPHONE)
                {
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Loading Headless Driver Profile");
                    // CreateDefaultService is called without a path, so Selenium's default lookup
                    // finds chromedriver rather than the ChromeDriverServer folder. No timeout,
                    // profile or arguments are passed to this driver.
                    var chromeDriverService = OpenQA.Selenium.Chrome.ChromeDriverService.CreateDefaultService();
                    chromeDriverService.HideCommandPromptWindow = true;
                    var chromeOptions = new ChromeOptions();
                    bool disableExitenionAutomation = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumUseAutomationExtension"].ToString(), out disableExitenionAutomation);
                    var ChromeDriver = new OpenQA.Selenium.Chrome.ChromeDriver(chromeDriverService, chromeOptions);
                    driver = ChromeDriver;
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Loaded Headless Driver Profile");
                }
                else
                {
                    // The returned profile is used only to pick the timing log message below.
                    firefoxProfile = GetFirefoxDriver(ref driver, driversTimeout);
                }
            }
            endtime = DateTime.Now;
            // Elapsed time is kept as fractional seconds, so a launch taking two and a half
            // seconds stores 2.5.
            Selenium_BTime = (endtime.Value - starttime.Value).TotalSeconds;
            try
            {
                // Both branches write the same message apart from spacing. A logging exception is
                // swallowed, so it cannot fail a driver that has already started.
                if (firefoxProfile != null)
                {
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Time taken to open Selenium driver  : Time in seconds =" + Selenium_BTime);
                }
                else
                {
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Time taken to open Selenium driver : Time in seconds =" + Selenium_BTime);
                }
            }
            catch{ }
        }
        /// <summary>
        /// Launches Firefox through geckodriver, sets driver on success, and returns the last
        /// FirefoxProfile built. AutoTrialCount n sets the attempt budget: one first attempt plus
        /// up to n - 1 retries, stopping at the first success. For example, n = 3 allows three
        /// attempts, while 0, 1 or an unparsable value allows only the first. Every exception is
        /// logged and swallowed, so after total failure driver keeps its incoming value and the
        /// caller receives no error.
        /// </summary>
        private static FirefoxProfile GetFirefoxDriver(ref OpenQA.Selenium.IWebDriver driver, int timeout)
        {
            int i = 0;
            int n = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["AutoTrialCount"], out n);
            // err holds the outcome of the latest attempt, and each further retry runs only while
            // it is true.
            bool err = false;
            FirefoxProfile firefoxProfile = null;
            try
            {
                string prfile_path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "FirefoxProfile");
                bool useDefaultProfile = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumDefaultFirefoxProfile"].ToString(), out useDefaultProfile);
                // Only the first attempt follows SeleniumDefaultFirefoxProfile. True gives a new
                // anonymous profile; otherwise the FirefoxProfile folder beside the program is
                // loaded as the profile's source.
                if (useDefaultProfile)
                {
                    firefoxProfile = new FirefoxProfile();
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Default Firefox Profile");
                }
                else
                {
                    firefoxProfile = new FirefoxProfile(prfile_path);
                    Logger.Write(Selvivik.Common.Logging.LogLevel.Debug, "Custom Firefox Profile");
                }
                Random rnd = new Random();
                firefoxProfile.Clean();
                int port_from = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFireFoxPortFrom"].ToString(), out port_from);
                int port_to = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFireFoxPortTo"].ToString(), out port_to);
                bool binaryChange = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFirefoxChangeWebPortPreference"].ToString(), out binaryChange);
                // Only a value that parses as true sets dom.ipc.plugins.enabled to false. Any
                // other value leaves Firefox's own default.
                if (binaryChange)
                {
                    firefoxProfile.SetPreference("dom.ipc.plugins.enabled", false);
                }


                ///// get from config
                string browser_type = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                // The headless choice comes from the SeleniumBrowserType setting, not from the
                // browser type given to CreateSeleniumDriver. Enum.Parse is case-sensitive here,
                // so a value that is not an exact Browser name throws and counts as a failed
                // attempt.
                Browser browser = (Browser)Enum.Parse(typeof(Browser), browser_type);
                string arguments = ConfigSharedData.Instance.ConfigSettings["SeleniumFirefoxHeadlessArguments"].ToString();
                FirefoxOptions fopt = new FirefoxOptions();
                if (browser == Browser.Headless)
                {
                    fopt.AddArguments(arguments.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries));
                }
                fopt.Profile = firefoxProfile;
                // Names the folder searched for the geckodriver executable.
                string geconpath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "GeckoDriverServer");
                var service = FirefoxDriverService.CreateDefaultService(geconpath);
                service.HideCommandPromptWindow = true;
                // The timeout sets how long commands to geckodriver may take. An exception here
                // lands in the catch and starts the retry loop.
                driver = new FirefoxDriver(service, fopt, TimeSpan.FromSeconds(timeout));
                int SeleniumFireFoxDriverSleepTime = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFireFoxDriverSleepTime"].ToString(), out SeleniumFireFoxDriverSleepTime);
                // Waits the configured number of seconds after the first attempt succeeds; 0 or an
                // unparsable value means no wait. The retries below never pause.
                Thread.Sleep(TimeSpan.FromSeconds(SeleniumFireFoxDriverSleepTime));
            }
            catch (Exception ex1)
            {

                Logger.WriteException(ex1);
                Logger.Write(Selvivik.Common.Logging.LogLevel.Error, "Selenium Connection driver errors");
                err = true;
            }
            if (err == true)
            {
                // The loop runs n - 1 times. Once an attempt succeeds, err stays false and the
                // remaining passes do nothing. For example, with n = 4 and success on the first
                // retry there are two launches and two idle passes.
                for (int j = 0; j < n - 1; j++)
                {
                    i = i + 1;
                    if (err == true)
                    {
                        err = false;
                        try
                        {
                            // Every retry uses a new default profile whatever
                            // SeleniumDefaultFirefoxProfile says, and reads the other settings
                            // again just as the first attempt did.
                            firefoxProfile = new FirefoxProfile();
                            Random rnd = new Random();
                            firefoxProfile.Clean();
                            int port_from = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFireFoxPortFrom"].ToString(), out port_from);
                            int port_to = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFireFoxPortTo"].ToString(), out port_to);
                            bool binaryChange = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFirefoxChangeWebPortPreference"].ToString(), out binaryChange);
                            if (binaryChange)
                            {
                                firefoxProfile.SetPreference("dom.ipc.plugins.enabled", false);
                            }


                            ///// get from config
                            string arguments = ConfigSharedData.Instance.ConfigSettings["SeleniumFirefoxHeadlessArguments"].ToString();
                            FirefoxOptions fopt = new FirefoxOptions();
                            string browser_type = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                            Browser browser = (Browser)Enum.Parse(typeof(Browser), browser_type);
                            if (browser == Browser.Headless)
                            {
                                fopt.AddArguments(arguments.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries));
                            }
                            fopt.Profile = firefoxProfile;
                            string geconpath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "GeckoDriverServer");
                            var service = FirefoxDriverService.CreateDefaultService(geconpath);
                            service.HideCommandPromptWindow = true;
                            driver = new FirefoxDriver(service, fopt, TimeSpan.FromSeconds(timeout));
                        }
                        catch (Exception ex1)
                        {

                            Logger.WriteException(ex1);
                            Logger.Write(Selvivik.Common.Logging.LogLevel.Error, "Selenium Connection driver errors");
                            err = true;
                        }
                    }

                }
            }
            // The profile from the last attempt that reached it is returned whether or not its
            // driver started. It is null only when no attempt got as far as creating its profile.
            return firefoxProfile;
        }


        /// <summary>
        /// Implements the ICertificatePolicy hook used with ServicePointManager.CertificatePolicy;
        /// a new instance holds no state.
        /// </summary>
        public class AcceptAllCertificatePolicy : System.Net.ICertificatePolicy
        {
            public AcceptAllCertificatePolicy()
            {
            }

            /// <summary>
            /// certificateProblem is the validation error code the framework supplies. Only zero,
            /// meaning no problem was reported, returns true; every nonzero code rejects the
            /// certificate.
            /// </summary>
            public bool CheckValidationResult(ServicePoint srvPoint, System.Security.Cryptography.X509Certificates.X509Certificate certificate, WebRequest request, int certificateProblem)
            {
                return certificateProblem == 0;
            }
        }

    }

}
