/*
 * Keeps one process-wide manager that maps string keys to SeleniumDriverPool instances and builds
 * the browser drivers those pools hand out. A caller gets a driver through GetPoolObject or
 * GetSingleInstanceDriverPoolObject. On first use of a key, that call creates a pool whose factory
 * comes from CreateDriverInstance and whose discard callback is Dispose(DriverPooledObject). The
 * caller later gives the driver back through ReleasePoolObject or RemoveFromPool, which find its
 * pool by the Key stamped on it at checkout. All dictionary access happens under lock(pools), and
 * several public methods nest another locking method inside that lock. Every browser setting is
 * read from ConfigSharedData at the moment a driver is built.
 */
namespace Selvivik.Entities
{
    using System;
    using System.Configuration;
    using System.Collections.Generic;
    using System.IO;
    using Selvivik.Common;
    using Selvivik.Common.Configuration;
    using Selvivik.Common.Logging;
    using OpenQA.Selenium;
    using OpenQA.Selenium.Chrome;
    using OpenQA.Selenium.Firefox;
    using OpenQA.Selenium.IE;
    using System.Linq;
    using System.Diagnostics;
    using LogLevel = Selvivik.Common.Logging.LogLevel;

    public class SeleniumDriverPoolManager
    {

        /// <summary>
        /// Pool key to pool; the dictionary object itself is also the monitor that every method in
        /// this class locks on.
        /// </summary>
        private Dictionary<string, SeleniumDriverPool> pools;

        /// <summary>
        /// Static lock that guards only the lazy creation of the singleton in Instance.
        /// </summary>
        private static readonly object resourceLock = new object();

        /// <summary>
        /// Random id written to the debug log in the constructor, so separate manager instances can
        /// be told apart in the log.
        /// </summary>
        private Guid _instanceId;

        private static SeleniumDriverPoolManager _instance;

        /// <summary>
        /// Cached width for Browser_Width_R; 0 means not yet read from the resolution setting.
        /// </summary>
        private int _browser_Widthr;

        /// <summary>
        /// Cached height for Browser_Height_R; 0 means not yet read from the resolution setting.
        /// </summary>
        private int _browser_Heightr;
        /// <summary>
        /// Starts at 10 but is always overwritten by the constructor.
        /// </summary>
        private int _maximumPoolSize = 10;

        /// <summary>
        /// Initializes a new instance of the <see cref="SeleniumDriverPoolManager"/> class.
        /// </summary>
        private SeleniumDriverPoolManager()
        {
            int pool_size = 0;
            // TryParse leaves 0 for a non-numeric value, and that 0 is then swapped for 10 below:
            // "abc" gives 10, "4" gives 4. A negative number is kept as it is.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaximumPoolSize"].ToString(),out pool_size);
            if (pool_size==0)
            {
                pool_size = 10; //default number
            }
            MaximumPoolSize = pool_size;
            pools = new Dictionary<string, SeleniumDriverPool>();
            _instanceId = Guid.NewGuid();
            Logger4Net.Write(LogLevel.Debug, "Instance create for SeleniumDriverPoolManager" +
            " instance id : " + _instanceId.ToString());          
        }

        /// <summary>
        /// Gets the SeleniumDriverPoolManager.
        /// </summary>
        public static SeleniumDriverPoolManager Instance
        {
            get
            {
                // The null check and the construction run under one lock, so two threads calling
                // Instance for the first time cannot both build a manager.
                lock (resourceLock)
                {
                    if (null == _instance)
                    {
                        _instance = new SeleniumDriverPoolManager();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Gets or sets MaximumPoolSize.
        /// </summary>
        [ConfigurationProperty("MaximumPoolSize", DefaultValue = 10)]
        public int MaximumPoolSize
        {
            get
            {
                return _maximumPoolSize;
            }
            // The value is read only when a pool is first created in GetPoolObject, so changing it
            // later does not resize pools that already exist.
            set
            {
                _maximumPoolSize = value;
            }
        }

        /// <summary>
        /// Gets the IE EdgeDriverPath.
        /// </summary>
        [ConfigurationProperty("IEDriverPath")]
        internal string IEDriverPath
        {
            get
            {
                string driverPath = string.Empty;

                // If the executing directory cannot be resolved, the exception is swallowed and
                // the property returns an empty string.
                try
                {
                    driverPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "IEDriverServer");
                }
                catch
                { }

                return driverPath;
            }
        }

        [ConfigurationProperty("FireFoxDriverPath")]
        internal string FireFoxDriverPath
        {
            get
            {
                string driverPath = string.Empty;

                try
                {
                    driverPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "IEDriverServer");
                }
                catch
                { }

                return driverPath;
            }
        }

        [ConfigurationProperty("ChromeDriverPath")]
        internal string ChromeDriverPath
        {
            get
            {
                string driverPath = string.Empty;

                try
                {
                    // Used as the driver service folder by the Chrome, Chromium and headless
                    // Chromium builders; GetHeadlessDriver uses the default service location
                    // instead.
                    driverPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "ChromeDriverServer");
                }
                catch
                { }

                return driverPath;
            }
        }

        /// <summary>
        /// Checks out a driver from a pool of capacity 1 keyed by properties.BrowserHandleId, so
        /// each handle id gets at most one browser. The lookup, creation and checkout all run
        /// inside lock(pools).
        /// </summary>
        internal DriverPooledObject GetSingleInstanceDriverPoolObject(BrowserProperties properties)
        {
            DriverPooledObject result = null;
            lock (pools)
            {
                // The factory is built on every call but is used only when the key has no pool
                // yet. Building it still parses the resolution setting whenever the width or
                // height is 0.
                var createInstance = CreateDriverInstance(properties.BrowserType, properties.Con_Name, properties.Width, properties.Height);
                if (!pools.TryGetValue(properties.BrowserHandleId, out SeleniumDriverPool myPool))
                {
                    try
                    {
                        // The callback sends each driver the pool discards to
                        // Dispose(DriverPooledObject) below, which closes and quits the browser.
                        myPool = new SeleniumDriverPool(1, createInstance, (d) => Dispose(d));
                        pools.Add(properties.BrowserHandleId,myPool);
                    }
                    catch
                    {
                        throw;
                    }
                }

                try
                {
                    result = myPool.GetObject();
                    // The key is stamped on the wrapper so ReleasePoolObject and RemoveFromPool
                    // can find this pool later.
                    result.Key = properties.BrowserHandleId;

                    bool driverAlive = result.isDriverAlive();
                    if (!driverAlive)
                    {
                        // A dead driver here clears and removes the whole pool, so the next call
                        // for this handle id builds a fresh pool and browser. ClearPool locks
                        // pools again on the same thread, which the reentrant monitor allows.
                        Instance.ClearPool(properties.BrowserHandleId);
                        throw new InvalidOperationException("Driver went stale");
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    throw;
                }
                finally
                {
                    // Runs in finally, so pool counts are logged after both a successful and a
                    // failed checkout.
                    Logger4Net.Write(LogLevel.Debug, string.Format("Pool '{0}' Diagnostics: \n MaxPoolSize {1} , \n PoolSize {2} , \n Available {3} ,\n InUse {4} ",
                            properties.BrowserHandleId,
                            MaximumPoolSize,
                            myPool.PoolSize,
                            myPool.AvaialbleCount,
                            myPool.InUseCount));

                }
            }

            return result;
        }



        /// <summary>
        /// GetPoolObject.
        /// </summary>
        /// <param name="key">.</param>
        /// <returns>DriverPooledObject.</returns>
        public virtual DriverPooledObject GetPoolObject(string key, Browser browser,string con_name)
        {
            // The factory is built outside the lock and used only if the key has no pool yet; a
            // pool that already exists keeps the factory it was created with.
            var createInstance = CreateDriverInstance(browser, con_name);
            // The read and the add run under one lock, so no thread reads while another adds,
            // and two threads cannot add the same key, which would make Dictionary.Add throw.
            SeleniumDriverPool myPool;
            lock (pools)
            {
                if (!pools.TryGetValue(key, out myPool))
                {
                    // Capacity is fixed at this moment from MaximumPoolSize.
                    myPool = new SeleniumDriverPool(MaximumPoolSize, createInstance, (d) => Dispose(d));
                    pools.Add(key, myPool);
                }
            }

            DriverPooledObject result = null;
            try
            {
                // The checkout runs outside the dictionary lock. If GetObject returns null, the
                // next line throws and the exception is logged and rethrown, so this method never
                // returns null.
                result = myPool.GetObject();
                result.Key = key;

                bool driverAlive = result.isDriverAlive();
                if (!driverAlive)
                {
                    // Unlike GetSingleInstanceDriverPoolObject, only this one stale driver is
                    // handed back through ReleaseResource; the pool and its other drivers stay in
                    // place.
                    myPool.ReleaseResource(result);
                    throw new InvalidOperationException("Driver went stale");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw;
            }
            finally
            {
                // Runs in finally, so the diagnostics are logged on success and on failure.
                Logger4Net.Write(LogLevel.Debug, string.Format("Pool '{0}' Diagnostics: \n MaxPoolSize {1} , \n PoolSize {2} , \n Available {3} ,\n InUse {4} ",
                        key,
                        MaximumPoolSize,
                        myPool.PoolSize,
                        myPool.AvaialbleCount,
                        myPool.InUseCount));

            }

            return result;
        }

        /// <summary>
        /// ReleasePoolObject.
        /// </summary>
        /// <param name="poolObject">.</param>
        public void ReleasePoolObject(DriverPooledObject poolObject)
        {
            try
            {
                lock (pools)
                {
                    // A wrapper whose Key was never set makes TryGetValue throw
                    // ArgumentNullException. A key with no pool returns silently and does nothing.
                    if (pools.TryGetValue(poolObject.Key, out SeleniumDriverPool myPool))
                    {
                        if (myPool != null)
                        {
                            myPool.ReleaseToPool(poolObject);
                            // After the wrapper is handed back with ReleaseToPool, its own Dispose
                            // runs, which calls Quit on the driver it holds.
                            poolObject.Dispose();
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// This function removes driver pooled object from the pool
        /// </summary>
        /// <param name="poolObject"></param>
        public void RemoveFromPool(DriverPooledObject poolObject)
        {
            try
            {
                lock (pools)
                {
                    if (pools.TryGetValue(poolObject.Key, out SeleniumDriverPool myPool))
                    {
                        if (myPool != null)
                        {
                            // The wrapper goes to the pool's ReleaseResource and is not disposed
                            // here. A key with no pool does nothing.
                            myPool.ReleaseResource(poolObject);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="driverObject">.</param>
        public void Dispose(DriverPooledObject driverObject)
        {

            // The discard callback every pool receives. Each step is wrapped in a catch, so a
            // failure anywhere ends the teardown quietly and nothing is thrown back to the pool.
            // The order is: close the current window, wait, Quit, Dispose, then kill WerFault
            // processes.
            if (driverObject != null)
            {
                try
                {
                    if (driverObject.Resource != null)
                    {
                        IWebDriver driver = driverObject.Resource as IWebDriver;
                        if (driver != null)
                        {
                            try
                            {
                                try
                                {
                                    // CurrentWindowHandle throws when the window is already gone.
                                    // This inner catch lets the Quit below still run in that case.
                                    if (!string.IsNullOrEmpty(driver.CurrentWindowHandle))
                                    {
                                        driver.SwitchTo().Window(driver.CurrentWindowHandle);
                                        driver.Close();
                                    }
                                }
                                catch{ }
                                
                                // Blocks the calling thread for 2000 ms for each driver torn down,
                                // before Quit.
                                System.Threading.Thread.Sleep(2000);
                                driver.Quit();
                                driver.Dispose();

                                try
                                {
                                    // Kills every process named WerFault on the machine, not only
                                    // ones tied to this driver, and ignores any failure.
                                    Process[] proceses = Process.GetProcessesByName("WerFault");
                                    foreach (Process proc in proceses)
                                    {
                                        proc.Kill();
                                    }
                                }
                                catch { }
                            }
                            catch { }

                        }
                    }
                }
                catch { }
            }
        }


        /// <summary>
        /// Returns a factory; no browser starts until the pool invokes it. A width or height of 0
        /// is taken from the comma-separated resolution setting, using its first entry for width
        /// and its last for height. For example "1920,1080" gives 1920 x 1080, and a single value
        /// "1366" gives 1366 for both. A non-numeric entry makes Convert.ToInt32 throw here, before
        /// any pool is created.
        /// </summary>
        internal Func<DriverPooledObject> CreateDriverInstance(Browser browser,string con_name,
            int browserWidth = 0, int browserHeight = 0)
        {
            string chromeResolution = ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();
            if (browserWidth == 0)
            {
                var rsArgsW = chromeResolution.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                browserWidth = Convert.ToInt32(rsArgsW.FirstOrDefault());
            }
            if (browserHeight == 0)
            {
                var rsArgsH = chromeResolution.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                browserHeight = Convert.ToInt32(rsArgsH.LastOrDefault());
            }

            Func<DriverPooledObject> createInstance = null;
            // Each lambda captures con_name and the resolved size at this moment. Firefox and
            // HeadlessFireFox share one builder, and that builder chooses headless mode from the
            // SeleniumBrowserType setting rather than from this argument. Any value not listed
            // falls to headless Chromium.
            switch (browser)
            {
                case Browser.IE:
                    createInstance = () => GetIEDriver(con_name, browserWidth, browserHeight);
                    break;
                case Browser.Firefox:
                case Browser.HeadlessFireFox:
                    createInstance = () => GetFireFoxDriver(con_name, browserWidth, browserHeight);
                    break;
                case Browser.Chrome:
                    createInstance = () => GetChromeDriver(con_name, browserWidth, browserHeight);
                    break;
                case Browser.Chromium:
                    {
                        bool UseHeadlessChromiumForFTP = true;
                        // bool.TryParse sets the out value to false when parsing fails, so the
                        // initial true is overwritten. A missing or non-boolean setting therefore
                        // selects the windowed Chromium builder. The setting is read when the
                        // factory is built, not when it runs.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseHeadlessChromiumForFTP"].ToString(), out UseHeadlessChromiumForFTP);
                        if(UseHeadlessChromiumForFTP) createInstance = () => GetHeadlessChromiumDriver(con_name, browserWidth, browserHeight);
                        else createInstance = () => GetChromiumDriver(con_name, browserWidth, browserHeight);
                        break;
                    }
                case Browser.ChromiumExtended:
                    createInstance = () => GetChromiumDriver(con_name, browserWidth, browserHeight);
                    break;
                case Browser.ChromiumHeadless:
                    createInstance = () => GetHeadlessChromiumDriver(con_name, browserWidth, browserHeight);
                    break;
                default:
                    createInstance = () => GetHeadlessChromiumDriver(con_name, browserWidth, browserHeight);
                    break;
            }

            return createInstance;
        }


        public int Browser_Width_R
        {
            get
            {
                // The width is read lazily and cached. Because 0 means unset, assigning 0 makes
                // the next get reread the setting: "1920,1080" gives 1920. CreateDriverInstance
                // parses the setting itself and does not use this property.
                if (_browser_Widthr == 0)
                {
                    string chromeResolution = ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();
                    var rsArgsW = chromeResolution.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    _browser_Widthr = Convert.ToInt32(rsArgsW.FirstOrDefault());
                }
                return _browser_Widthr;
            }
            set
            {
                _browser_Widthr = value;
            }

        }

        public int Browser_Height_R
        {
            get
            {
                // Same lazy pattern as the width, but it takes the last entry: "1920,1080" gives
                // 1080.
                if (_browser_Heightr == 0)
                {
                    string chromeResolution = ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();
                    var rsArgsH = chromeResolution.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    _browser_Heightr = Convert.ToInt32(rsArgsH.LastOrDefault());
                }
                return _browser_Heightr;
            }
            set
            {
                _browser_Heightr = value;
            }
        }


        /// <summary>
        /// GetChromeDriver.
        /// </summary>
        /// <returns>DriverPooledObject.</returns>
        internal DriverPooledObject GetChromeDriver(string con_name,int browserWidth,int browserHeight)
        {
            // Builds a windowed Chrome driver. The steps are: choose a profile, set the download
            // directory, add the configured arguments, start ChromeDriver with the command
            // timeout, resize if a size was given, then apply the implicit wait.
            Logger4Net.Write(LogLevel.Verbose, "Method Entry : " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            IWebDriver _browser;

            var options = new ChromeOptions();
            var useExtension = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumUseAutomationExtension"].ToString(), out useExtension);
            var chromeArgs = ConfigSharedData.Instance.ConfigSettings["SeleniumChromeDriverArguments"].ToString();

            bool defProfile = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumChromeUseDefaultProfile"].ToString(), out defProfile);
            if (!defProfile)
            {

                var profileDir = ConfigSharedData.Instance.ConfigSettings["SeleniumChromeProfileDirectory"].ToString();
                // Each con_name gets its own profile folder under the configured directory, for
                // example <profileDir>\conA. So two pools with different connection names do not
                // share cookies or a session.
                var useProfile = Path.Combine(profileDir, con_name);
                options.AddArgument("user-data-dir=" + useProfile);
            }

            SetChromeDownloadDirectory(options);

            // The setting is a comma-separated list of switches, and empty entries are dropped, so
            // "a,,b" adds two arguments.
            options.AddArguments(chromeArgs.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
            bool changeDownloadDirectory = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumChangeDownloadDirectory"].ToString(), out changeDownloadDirectory);

            // Sets the same download.default_directory preference and path that
            // SetChromeDownloadDirectory set above, under the same flag.
            if (!changeDownloadDirectory)
            {
                var assemblyPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP", "ScreenShots");
                options.AddUserProfilePreference("download.default_directory", assemblyPath);
            }

            options.SetLoggingPreference(LogType.Browser, OpenQA.Selenium.LogLevel.Severe);
            var service = ChromeDriverService.CreateDefaultService(ChromeDriverPath);
            service.HideCommandPromptWindow = true;
            //Convert to Seconds
            int driverTimeOut = 0;
            // The value is read as seconds; an unparsable value leaves 0, which becomes a zero
            // TimeSpan command timeout.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out driverTimeOut);
            var driver = new ChromeDriver(service, options, TimeSpan.FromSeconds(driverTimeOut));
            // The window is resized only when both values are positive; otherwise the browser
            // keeps its default size.
            if (browserWidth > 0 && browserHeight > 0)
            {
                driver.Manage().Window.Size = new System.Drawing.Size(browserWidth, browserHeight);
            }
            _browser = driver;
            sw.Stop();

            // The stopwatch stops before SetDriverTimeouts runs, so the logged time covers only
            // the driver start and the resize.
            Logger4Net.Write(LogLevel.Verbose, string.Format("Time Taken to create selenium driver for - Chrome: {0} second's", sw.Elapsed.TotalSeconds));
            Logger4Net.Write(LogLevel.Verbose, string.Format("Method Exit : {0}", System.Reflection.MethodBase.GetCurrentMethod().Name));

            SetDriverTimeouts(_browser);

            return new DriverPooledObject(_browser);
        }

        /// <summary>
        /// GetChromiumDriver.
        /// </summary>
        /// <returns>DriverPooledObject.</returns>
        internal DriverPooledObject GetChromiumDriver(string con_name, int browserWidth, int browserHeight, string handleId = "")
        {
            Logger4Net.Write(LogLevel.Verbose, "Method Entry : " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            IWebDriver _browser;
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            var options = new ChromeOptions();
            var useExtension = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumUseAutomationExtension"].ToString(), out useExtension);
            var chromeArgs = ConfigSharedData.Instance.ConfigSettings["SeleniumChromeDriverArguments"].ToString();

            bool defProfile = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumChromeUseDefaultProfile"].ToString(), out defProfile);
            if (!defProfile)
            {

                var profileDir = ConfigSharedData.Instance.ConfigSettings["SeleniumChromeProfileDirectory"].ToString();
                var useProfile = Path.Combine(profileDir, con_name);
                options.AddArgument("user-data-dir=" + useProfile);
            }

            options.AddArguments(chromeArgs.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
            SetChromeDownloadDirectory(options);

            options.SetLoggingPreference(LogType.Browser, OpenQA.Selenium.LogLevel.Severe);

            string browserPath = string.Empty;
            try
            {
                // An empty setting, or any exception while reading it, falls back to a "chromium"
                // folder under the executing directory.
                var pathv = ConfigSharedData.Instance.ConfigSettings["SeleniumChromiumBrowserPath"].ToString();
                if (string.IsNullOrEmpty(pathv))
                {
                    browserPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium");
                }
                else
                {
                    browserPath = pathv;
                }
            }
            catch
            {
                browserPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium");
            }

            // The browser binary must be named chrome.exe inside the chosen folder.
            options.BinaryLocation = Path.Combine(browserPath, "chrome.exe");

            var service = ChromeDriverService.CreateDefaultService(ChromeDriverPath);
            service.HideCommandPromptWindow = true;
            //Convert to Seconds
            int driverTimeOut = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out driverTimeOut);

            var driver = new ChromeDriver(service, options, TimeSpan.FromSeconds(driverTimeOut));
            if (browserWidth > 0 && browserHeight > 0)
            {
                driver.Manage().Window.Size = new System.Drawing.Size(browserWidth, browserHeight);
            }
            _browser = driver;

            sw.Stop();

            Logger4Net.Write(LogLevel.Verbose, string.Format("Time Taken to create selenium driver for - Chrome: {0} second's", sw.Elapsed.TotalSeconds));
            Logger4Net.Write(LogLevel.Verbose, string.Format("Method Exit : {0}", System.Reflection.MethodBase.GetCurrentMethod().Name));

            SetDriverTimeouts(_browser);

            return new DriverPooledObject(_browser);
        }

        /// <summary>
        /// Builds a Chromium driver with the same profile, download and binary rules as
        /// GetChromiumDriver, plus a second list of headless arguments.
        /// </summary>
        internal DriverPooledObject GetHeadlessChromiumDriver(string con_name, int browserWidth, int browserHeight)
        {
            Logger4Net.Write(LogLevel.Verbose, "Method Entry : " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            IWebDriver _browser;

            var options = new ChromeOptions();
            var chromeArgs = ConfigSharedData.Instance.ConfigSettings["SeleniumChromeDriverArguments"].ToString();

            bool defProfile = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumChromeUseDefaultProfile"].ToString(), out defProfile);
            if (!defProfile)
            {

                var profileDir = ConfigSharedData.Instance.ConfigSettings["SeleniumChromeProfileDirectory"].ToString();
                var useProfile = Path.Combine(profileDir, con_name);
                options.AddArgument("user-data-dir=" + useProfile);
            }

            SetChromeDownloadDirectory(options);

            var chromeHeadlessArgs = ConfigSharedData.Instance.ConfigSettings["SeleniumHeadlessChromeDriverArguments"].ToString();
            // The two lists are joined with a comma and then split with empty entries removed. For
            // example "a,b" plus "c" gives a, b, c, and an empty list on either side adds nothing.
            chromeArgs = chromeArgs + "," + chromeHeadlessArgs;
            options.AddArguments(chromeArgs.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));

            string browserPath = string.Empty;
            try
            {
                var pathv = ConfigSharedData.Instance.ConfigSettings["SeleniumChromiumBrowserPath"].ToString();
                if (string.IsNullOrEmpty(pathv))
                {
                    browserPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium");
                }
                else
                {
                    browserPath = pathv;
                }
            }
            catch
            {
                browserPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "chromium");
            }

            options.BinaryLocation = Path.Combine(browserPath, "chrome.exe");

            var service = ChromeDriverService.CreateDefaultService(ChromeDriverPath);
            service.HideCommandPromptWindow = true;
            options.SetLoggingPreference(LogType.Browser, OpenQA.Selenium.LogLevel.Severe);

            //Convert to Seconds
            int driverTimeOut = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out driverTimeOut);
            var driver = new ChromeDriver(service, options, TimeSpan.FromSeconds(driverTimeOut));
            if (browserWidth > 0 && browserHeight > 0)
            {
                driver.Manage().Window.Size = new System.Drawing.Size(browserWidth, browserHeight);
            }
            _browser = driver;

            sw.Stop();

            Logger4Net.Write(LogLevel.Verbose, string.Format("Time Taken to create selenium driver for - Chrome: {0} second's", sw.Elapsed.TotalSeconds));
            Logger4Net.Write(LogLevel.Verbose, string.Format("Method Exit : {0}", System.Reflection.MethodBase.GetCurrentMethod().Name));

            SetDriverTimeouts(_browser);

            return new DriverPooledObject(_browser);
        }


        /// <summary>
        /// GetIEDriver.
        /// </summary>
        /// <param name="browserWidth">.</param>
        /// <param name="browserHeight">.</param>
        /// <returns>DriverPooledObject.</returns>
        internal DriverPooledObject GetIEDriver(string con_name, int browserWidth = 0, int browserHeight = 0)
        {
            Logger4Net.Write(LogLevel.Verbose, "Method Entry : " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            IWebDriver _browser;

            var options = new InternetExplorerOptions();
            // Tells the IE driver to skip its protected mode and zoom level checks, which it
            // otherwise enforces when starting.
            options.IntroduceInstabilityByIgnoringProtectedModeSettings = true;
            options.IgnoreZoomLevel = true;
            //Convert to Seconds
            int driverTimeOut = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out driverTimeOut);

            options.SetLoggingPreference(LogType.Browser, OpenQA.Selenium.LogLevel.Severe);

            // The driver service is looked for in IEDriverPath, and the configured seconds are
            // used as the command timeout.
            _browser = new InternetExplorerDriver(IEDriverPath, options, TimeSpan.FromSeconds(driverTimeOut));

            sw.Stop();

            Logger4Net.Write(LogLevel.Verbose, string.Format("Time Taken to create selenium driver for - Internet Explorer: {0} second's", sw.Elapsed.TotalSeconds));
            Logger4Net.Write(LogLevel.Verbose, string.Format("Method Exit : {0}", System.Reflection.MethodBase.GetCurrentMethod().Name));

            SetDriverTimeouts(_browser);

            return new DriverPooledObject(_browser);
        }

        /// <summary>
        /// GetFireFoxDriver.
        /// </summary>
        /// <param name="browserWidth">.</param>
        /// <param name="browserHeight">.</param>
        /// <returns>DriverPooledObject.</returns>
        internal DriverPooledObject GetFireFoxDriver(string con_name, int browserWidth = 0, int browserHeight = 0)
        {
            // Builds a Firefox driver through GetFirefoxDriver, which sets _browser by reference
            // and may make several attempts.
            IWebDriver _browser = null;
            try
            {
                var sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                //Convert to Seconds
                int driverTimeOut = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out driverTimeOut);
                var launchedProfile = GetFirefoxDriver(ref _browser, driverTimeOut);

                sw.Stop();

                // A non-null profile leads to SetDriverTimeouts; a null profile only logs the
                // elapsed time.
                if (launchedProfile != null)
                {
                    SetDriverTimeouts(_browser);
                }
                else
                {
                    Logger4Net.Write(LogLevel.Verbose, "Time taken to open Selenium driver : Time in seconds " + sw.Elapsed.TotalSeconds);
                }
            }
            catch
            {
                throw;
            }

            // When no attempt produced a driver, _browser is null here and the wrapper holds null.
            // In that case isDriverAlive reports false through its catch.
            return new DriverPooledObject(_browser);
        }
        /// <summary>
        /// Makes one attempt with either the default or the custom profile. If it throws, up to
        /// AutoTrialCount - 1 further attempts follow, each with a fresh default profile. For
        /// example AutoTrialCount 3 gives at most 3 attempts in total, and 0 or 1 gives none beyond
        /// the first. After a success, executeTrail stays false and the remaining loop iterations
        /// do nothing.
        /// </summary>
        private static FirefoxProfile GetFirefoxDriver(ref IWebDriver driver, int timeout, int browserWidth = 0, int browserHeight = 0)
        {
            int errorCounter = 0;
            int trialcount = 0;

            int.TryParse(ConfigSharedData.Instance.ConfigSettings["AutoTrialCount"], out trialcount);
            bool executeTrail = false;
            FirefoxProfile result = null;
            try
            {
                // The custom profile is loaded from a FirefoxProfile folder under the executing
                // directory, used only when the default-profile flag is false or unparsable.
                var profileDirectory = Path.Combine(ConfigurationHelper.ExecutingDirectory, "FirefoxProfile");
                //Get Default FireFox
                var defaultProfile = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumDefaultFirefoxProfile"].ToString(), out defaultProfile);
                if (defaultProfile)
                {
                    result = new FirefoxProfile(); //default no profile
                    Logger4Net.Write(LogLevel.Debug, "Default Firefox Profile");
                }
                else
                {
                    result = new FirefoxProfile(profileDirectory);
                    Logger4Net.Write(LogLevel.Debug, "Custom Firefox Profile");
                }
                var rand = new Random();
                result.Clean();
                int rangeLow = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFireFoxPortFrom"].ToString(), out rangeLow);
                int rangeHigh = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFireFoxPortTo"].ToString(), out rangeHigh);
                bool changeWebPortPreference = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFirefoxChangeWebPortPreference"].ToString(), out changeWebPortPreference);
                // When the flag is set, the profile turns off the dom.ipc.plugins.enabled
                // preference.
                if (changeWebPortPreference)
                {
                    result.SetPreference("dom.ipc.plugins.enabled", false);
                }
                var headlessArg = ConfigSharedData.Instance.ConfigSettings["SeleniumFirefoxHeadlessArguments"].ToString();

                FirefoxOptions _options = new FirefoxOptions();
                var browserType_FF = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                // Enum.Parse throws on a name that is not a Browser member. The catch then starts
                // the retries, and each retry parses the same setting again.
                Browser browserType = (Browser)Enum.Parse(typeof(Browser), browserType_FF);
                if (browserType == Browser.HeadlessFireFox)
                {
                    _options.AddArguments(headlessArg.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                }

                _options.SetLoggingPreference(LogType.Browser, OpenQA.Selenium.LogLevel.Severe);
                _options.Profile = result;
                var driverPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "GeckoDriverServer");
                var service = FirefoxDriverService.CreateDefaultService(driverPath);
                service.HideCommandPromptWindow = true;
                driver = new FirefoxDriver(service, _options,
                    TimeSpan.FromSeconds(timeout));

                int renderSleepTime = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFireFoxDriverSleepTime"].ToString(), out renderSleepTime);
                // Waits the configured number of seconds after the driver starts; an unparsable
                // value gives no wait.
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(renderSleepTime));

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Selenium Connection driver errors");
                executeTrail = true;
            }
            if (executeTrail)
            {
                for (int trailindex = 0; trailindex < trialcount - 1; trailindex++)
                {
                    errorCounter++;
                    if (executeTrail)
                    {
                        executeTrail = false;

                        try
                        {
                            // Retries always use a new default profile, never the custom profile
                            // folder.
                            result = new FirefoxProfile();
                            var rand = new Random();
                            result.Clean();

                            int rangeLow = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFireFoxPortFrom"].ToString(), out rangeLow);
                            int rangeHigh = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFireFoxPortTo"].ToString(), out rangeHigh);
                            bool changeWebPortPreference = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumFirefoxChangeWebPortPreference"].ToString(), out changeWebPortPreference);
                            if (changeWebPortPreference)
                            {
                                result.SetPreference("dom.ipc.plugins.enabled", false);
                            }
                            var headlessArg = ConfigSharedData.Instance.ConfigSettings["SeleniumFirefoxHeadlessArguments"].ToString();

                            FirefoxOptions _options = new FirefoxOptions();
                            var browserType_FF = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                            Browser browserType = (Browser)Enum.Parse(typeof(Browser), browserType_FF);
                            if (browserType == Browser.HeadlessFireFox)
                            {
                                _options.AddArguments(headlessArg.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                            }

                            _options.SetLoggingPreference(LogType.Browser, OpenQA.Selenium.LogLevel.Severe);
                            _options.Profile = result;
                            var driverPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "GeckoDriverServer");
                            var service = FirefoxDriverService.CreateDefaultService(driverPath);
                            service.HideCommandPromptWindow = true;
                            driver = new FirefoxDriver(service, _options,
                            TimeSpan.FromSeconds(timeout));

                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                            Logger4Net.Write(LogLevel.Error, "Selenium Connection driver errors");
                            executeTrail = true;
                        }

                    }//executeTrail

                }
            }

            // The profile is assigned before the driver is started, so a non-null return does not
            // by itself mean that driver was set.
            return result;

        }

        /// <summary>
        /// GetHeadlessDriver.
        /// </summary>
        /// <returns>DriverPooledObject.</returns>
        internal DriverPooledObject GetHeadlessDriver()
        {
            // Builds a plain Chrome driver with the default service location and only a logging
            // preference: no profile, arguments, binary path or size. The command timeout and
            // implicit wait come from the same settings as the other builders.
            Logger4Net.Write(LogLevel.Verbose, "Method Entry : " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            IWebDriver _browser;

            var service = ChromeDriverService.CreateDefaultService();
            service.HideCommandPromptWindow = true;

            var options = new ChromeOptions();
            options.SetLoggingPreference(LogType.Browser, OpenQA.Selenium.LogLevel.Severe);
            //Convert to Seconds
            int driverTimeOut = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out driverTimeOut);
            _browser = new ChromeDriver(service, options,
                  TimeSpan.FromSeconds(driverTimeOut));

            sw.Stop();

            Logger4Net.Write(LogLevel.Verbose, string.Format("Time Taken to create selenium driver for - PhantomJs: {0} second's", sw.Elapsed.TotalSeconds));
            Logger4Net.Write(LogLevel.Verbose, string.Format("Method Exit : {0}", System.Reflection.MethodBase.GetCurrentMethod().Name));

            SetDriverTimeouts(_browser);

            return new DriverPooledObject(_browser);
        }


        private void SetChromeDownloadDirectory(ChromeOptions browserOptions)
        {
            bool changeDownloadDirectory = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumChangeDownloadDirectory"].ToString(), out changeDownloadDirectory);

            // A false, missing or unparsable flag sends downloads to AppDirectory\TEMP\ScreenShots
            // and turns off the download prompt. A true flag leaves Chrome's download settings
            // untouched.
            if (!changeDownloadDirectory)
            {
                var assemblyPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP", "ScreenShots");
                browserOptions.AddUserProfilePreference("download.default_directory", assemblyPath);
                browserOptions.AddUserProfilePreference("download.prompt_for_download", "false");
            }
        }
        /// <summary>
        /// SetDriverTimeouts.
        /// </summary>
        /// <param name="driver">.</param>
        private void SetDriverTimeouts(IWebDriver driver)
        {

            int driverTimeOut = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out driverTimeOut);
            bool implecitWait = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumImplicitWait"].ToString(), out implecitWait);
            int implecitWaitTimeOut = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumImplicitWaitTimeout"].ToString(), out implecitWaitTimeOut);

            // The implicit wait is set only when the flag parses as true. Its length is the
            // timeout setting in seconds, or 0 if that is unparsable.
            if (implecitWait)
            {
                driver.Manage().Timeouts().ImplicitWait = TimeSpan.FromSeconds(implecitWaitTimeOut);
            }
        }


        /// <summary>
        /// MaximizeBrowser.
        /// </summary>
        /// <param name="driver">.</param>
        private void MaximizeBrowser(IWebDriver driver)
        {
            // A true flag maximizes the window and anything else minimizes it; failures from
            // either call are ignored.
            bool windowMaximized = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumChromeWindowMaximized"].ToString(), out windowMaximized);

            if (windowMaximized)
            {
                try
                {
                    driver.Manage().Window.Maximize();
                }
                catch { }
            }
            else
            {
                try
                {
                    driver.Manage().Window.Minimize();
                }
                catch { }
            }
        }

        public void ClearPool(string poolKey)
        {
            // Disposes the pool before removing its key; an unknown key does nothing.
            // DisposeAllPools and GetSingleInstanceDriverPoolObject call this while already
            // holding lock(pools).
            lock (pools)
            {
                if (pools.TryGetValue(poolKey, out SeleniumDriverPool myPool))
                {
                    Logger4Net.Write(LogLevel.Debug, "Clearing pool " + poolKey);
                    myPool.Dispose();
                    pools.Remove(poolKey);
                }
            }
        }
        /// <summary>
        /// Checks out a driver (creating the pool and a browser if needed) and returns it after the check;
        /// GetPoolObject throws rather than returning null when the driver is stale.
        /// </summary>
        public bool IsDriverPoolAlive(string poolKey,Browser browserType,string con_name)
        {
            bool alive = false;
            lock (pools)
            {
                // When the key has no pool, this call creates one and starts a browser, so the
                // check itself can launch a driver. The lock taken inside GetPoolObject is
                // reentrant on this thread.
                DriverPooledObject pool = GetPoolObject(poolKey, browserType,con_name);
                if (pool != null)
                {
                    // The driver is probed a second time here, and then returned with
                    // ReleaseToPool without being disposed, unlike ReleasePoolObject.
                    alive = pool.isDriverAlive();
                    if (pools.TryGetValue(poolKey, out SeleniumDriverPool myPool))
                    {
                        myPool.ReleaseToPool(pool);
                    }
                }
                else
                {
                    Logger4Net.Write(LogLevel.Debug, "IsDriverPoolAlive() poolObject is null " + poolKey);
                }
            }
            return alive;
        }
        public bool HaslivePool(string poolKey)
        {
            bool alive = false;
            lock (pools)
            {
                // True means only that a dictionary entry exists; no driver in it is probed or
                // counted.
                pools.TryGetValue(poolKey, out SeleniumDriverPool myPool);
                if (myPool != null)
                {
                    alive = true;
                    Logger4Net.Write(LogLevel.Debug, "HaslivePool() pool has browsers " + poolKey);
                }
                else
                {
                    Logger4Net.Write(LogLevel.Debug, "HaslivePool() pool is null " + poolKey);
                }
            }
            return alive;
        }
        public string GetSingleInstancePoolHandle(string browserHandle)
        {
            // Returns an empty string when the key has no pool or the pool hands out no driver.
            string handleID = string.Empty;
            lock (pools)
            {
                // The driver is checked out to read its window handle and then returned to the pool.
                if (pools.TryGetValue(browserHandle, out SeleniumDriverPool myPool))
                {
                    var drivePoolObject = myPool.GetObject();
                    if (drivePoolObject != null)
                    {
                        // The check is made on the wrapped driver, not on the pooled object itself.
                        if (drivePoolObject.Resource is IWebDriver)
                        {
                            var drpooledobj = drivePoolObject.Resource;
                            // If reading the handle throws, the exception leaves the method before
                            // ReleaseToPool runs.
                            handleID = drpooledobj.CurrentWindowHandle;
                        }
                        myPool.ReleaseToPool(drivePoolObject);
                    }
                }
            }
            return handleID;
        }


        public void DisposeAllPools()
        {
            try
            {
                lock (pools)
                {
                    // The keys are copied with ToList because ClearPool removes entries, and
                    // removing during enumeration of Keys would throw.
                    foreach (var poolKey in pools.Keys.ToList())
                    {
                        ClearPool(poolKey);
                    }
                    pools.Clear();
                }
            }catch(Exception ex)
            {
                // Errors are only logged. An exception from one ClearPool ends the loop, so the
                // pools after it are neither disposed nor cleared.
                Logger4Net.Write(LogLevel.Error, ex.Message);
            }
        }

        /// <summary>
        /// Builds one driver directly, outside any pool and without the pool discard callback, so
        /// the caller must dispose it. A failure while building is logged and gives null.
        /// </summary>
        internal DriverPooledObject GetObject(Browser browserType,string con_name)
        {
            DriverPooledObject pool = null;
            try
            {
                var createInstance = CreateDriverInstance(browserType, con_name);
                pool = createInstance();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return pool;
        }
    }
}
