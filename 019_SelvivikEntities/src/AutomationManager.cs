/*
 * Drives a leased Selenium browser through a table of Command, Target and Value rows and collects
 * what the rows produce into a shared dictionary. A constructor leases a driver from
 * SeleniumDriverPoolManager and, if that driver is no longer alive, replaces it once.
 * Execute_Script then reads an XML script into a DataTable, and Begin_Execution walks its rows
 * through the rowEnumerator cursor. Each row is dispatched on its upper-cased command name to
 * navigation, waits, clicks, typing, frame switching, script execution, cookie reading,
 * screenshots or PDF capture. Results, errors and the run duration land in ResponseData, status
 * messages go to the optional callback, and the wait handle is set when the row loop ends so a
 * waiting thread can read the results. Loss of the browser window becomes NoSuchWindowException
 * and ends the run; Dispose or the finalizer returns the driver to the pool, while QuitDriver
 * closes only drivers that were not pooled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Support.UI;
using System.Data;
using OpenQA.Selenium.Support.Events;
using System.Diagnostics;
using OpenQA.Selenium.Interactions;
using System.Threading;
using System.Net;
using System.Web;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls;
using System.Windows;
using Selvivik.Common.GlobalExtensions;

namespace Selvivik.Entities
{
    /// <summary>
    /// Holds one leased driver wrapper, poolingObject, for its whole lifetime and exposes that
    /// wrapper's Resource to the base class through EventDriver, which every command handler
    /// drives.
    /// </summary>
    public class AutomationManager : BaseAutomantionManager, IDisposable
    {
        #region Private/Protected Members
        /// <summary>
        /// True when the driver belongs to a pool. In that case QuitDriver leaves the browser
        /// running, and a fatal WebDriver error in Begin_Execution removes the wrapper from the
        /// pool. The first constructor copies its usePooling argument here; the BrowserProperties
        /// constructors set it to true.
        /// </summary>
        private bool pooling;
        /// <summary>
        /// The pool wrapper leased at construction. Its Resource is the live IWebDriver, and
        /// ReleasePoolingObject hands the wrapper back to SeleniumDriverPoolManager.
        /// </summary>
        private DriverPooledObject poolingObject;
        /// <summary>
        /// Set at the end of Begin_Execution and OnNavigatedToDashboardPage so that a thread
        /// blocked on it knows ResponseData is filled. The constructor that takes a
        /// DriverPooledObject leaves it unset, and setWaitHandle supplies it afterwards.
        /// </summary>
        private AutoResetEvent _waitHandle;
        /// <summary>
        /// Optional sink for status text and, for RUNSCRIPTANDPOST, for the whole ResponseData.
        /// Every use below checks it for null first, so passing null simply turns the messages off.
        /// </summary>
        private Selvivik.Common.DelegateFactory.PostMessageDelegate CallBackDelegate;

        private AutoResetEvent _navigationCompletedHandle;
        /// <summary>
        /// Started when a constructor finishes, stopped in GetLoginErrors and reset in Dispose.
        /// </summary>
        private Stopwatch stopwatch = null;
        private IWebDriver webDriver;
        private bool usePooling;

        /// <summary>
        /// Cursor over the script rows, shared by Execute, Execute_Script, MoveNext,
        /// Begin_Execution, OnNavigatedToDashboardPage and GetLoginErrors. Whichever method last
        /// assigns it decides which rows the next MoveNext returns.
        /// </summary>
        protected IEnumerator<DataRow> rowEnumerator;

        /// <summary>
        /// Results of runs, keyed by the Value column of the rows that produce them, plus the fixed
        /// keys Error, VerifyError, RunDuration and responseData1, responseData2 and so on. The
        /// dictionary persists across runs on the same instance, so earlier keys stay unless a
        /// command removes or overwrites them.
        /// </summary>
        private Dictionary<string, object> _responseData = new Dictionary<string, object>();

        /// <summary>
        /// The setter replaces the dictionary object itself; commands that run afterwards write
        /// into the new one.
        /// </summary>
        public Dictionary<string, object> ResponseData
        {
            get { return this._responseData; }
            set { this._responseData = value; }
        }
        /// <summary>
        /// Written only by IsLoginSuccess: it holds that method's last result, or false when the
        /// check threw.
        /// </summary>
        public bool LoginSucessFull { get; private set; }
        #endregion

        #region constructors

        /// <summary>
        /// Leases a driver keyed by poolKey when usePooling is true; otherwise it asks the pool
        /// manager for an unkeyed object. A null wrapper or a null Resource throws
        /// ArgumentNullException with a message for each path. A dead driver is removed and one
        /// replacement is requested; if that replacement is also missing or dead, the constructor
        /// throws with Object Inactive.
        /// </summary>
        public AutomationManager(string poolKey, Common.Browser browserType, int seleniumtimeout, bool usePooling, AutoResetEvent waitHandle, string con_name, bool is_obiee = false, Selvivik.Common.DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Constructor Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            // Times only the driver acquisition, for the trace line written after the fields are
            // set.
            Stopwatch s = new Stopwatch();
            s.Start();


            if (browserType == Common.Browser.IE && !is_obiee) { browserType = Common.Browser.IE; }

            if (usePooling)
            {
                poolingObject = SeleniumDriverPoolManager.Instance.GetPoolObject(poolKey, browserType, con_name);

            }
            else
            {
                poolingObject = SeleniumDriverPoolManager.Instance.GetObject(browserType, con_name);
            }

            // Both failures throw before any field is assigned; the message only tells the pooled
            // path from the unpooled one.
            if (poolingObject == null || poolingObject.Resource == null)
            {
                throw usePooling ? new ArgumentNullException("Pool Exhausted") : new ArgumentNullException("Null Driver Returned.");
            }
            else if (!poolingObject.isDriverAlive())
            {
                // A failure while removing or re-leasing is logged and not rethrown. The check
                // below then decides the outcome: poolingObject may still hold the dead wrapper or
                // may be null, and either case throws.
                try
                {
                    SeleniumDriverPoolManager.Instance.RemoveFromPool(poolingObject);
                    if (usePooling)
                    {
                        poolingObject = SeleniumDriverPoolManager.Instance.GetPoolObject(poolKey, browserType, con_name);
                    }
                    else
                    {
                        poolingObject = SeleniumDriverPoolManager.Instance.GetObject(browserType, con_name);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }


                // A replacement counts only if it is non-null, has a Resource and reports its
                // driver alive, which is the same test the first lease failed.
                if (poolingObject == null || poolingObject.Resource == null || !poolingObject.isDriverAlive())
                    throw new ArgumentNullException("Object Inactive");
            }

            // From here the instance owns the lease, and EventDriver is the driver that every
            // command method uses.
            this.pooling = usePooling;
            this._waitHandle = waitHandle;
            this.CallBackDelegate = CallBackDelegate;
            this.EventDriver = poolingObject.Resource;


            s.Stop();
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "time taken to get browser instance : " + s.Elapsed.TotalSeconds);

            // This stopwatch spans the life of the instance, unlike the local one above, which
            // measured only the lease.
            this.stopwatch = new Stopwatch();
            this.stopwatch.Start();

            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Constructor Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }
        // The OBIEE callers name the fourth argument debug and the seventh isOBIPSelenium; they stand
        // where usePooling and is_obiee stand above.
        public AutomationManager(string poolKey, Common.Browser browserType, int seleniumtimeout, bool debug, AutoResetEvent waitHandle, string con_name, bool isOBIPSelenium)
            : this(poolKey, browserType, seleniumtimeout, debug, waitHandle, con_name, isOBIPSelenium, null) { }
        /// <summary>
        /// Always pooled. With useSinglePool the pool manager resolves the driver from the whole
        /// BrowserProperties; otherwise the lease is keyed by BrowserHandleId, browser type and
        /// connection name, as in the first constructor.
        /// </summary>
        public AutomationManager(BrowserProperties properties, AutoResetEvent waitHandle, Selvivik.Common.DelegateFactory.PostMessageDelegate logCallBack = null, bool useSinglePool = true)
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Constructor Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            // Setting the field here also makes the message chosen below Pool Exhausted.
            usePooling = true;
            if (properties.BrowserType == Common.Browser.IE) { properties.BrowserType = Common.Browser.IE; }
            if (useSinglePool)
            { poolingObject = SeleniumDriverPoolManager.Instance.GetSingleInstanceDriverPoolObject(properties); }
            else { poolingObject = SeleniumDriverPoolManager.Instance.GetPoolObject(properties.BrowserHandleId, properties.BrowserType, properties.Con_Name); }

            if (poolingObject == null || poolingObject.Resource == null)
            {
                throw usePooling ? new ArgumentNullException("Pool Exhausted") : new ArgumentNullException("Null Driver Returned.");
            }
            else if (!poolingObject.isDriverAlive())
            {
                // Same single retry as the first constructor, re-leasing through whichever pool
                // path was used for the first lease.
                try
                {
                    SeleniumDriverPoolManager.Instance.RemoveFromPool(poolingObject);
                    if (useSinglePool)
                    { poolingObject = SeleniumDriverPoolManager.Instance.GetSingleInstanceDriverPoolObject(properties); }
                    else { poolingObject = SeleniumDriverPoolManager.Instance.GetPoolObject(properties.BrowserHandleId, properties.BrowserType, properties.Con_Name); }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }


                if (poolingObject == null || poolingObject.Resource == null || !poolingObject.isDriverAlive())
                    throw new ArgumentNullException("Object Inactive");
            }

            this.pooling = usePooling;
            this._waitHandle = waitHandle;
            // The callback parameter is named logCallBack here, but it feeds the same status and
            // data messages as in the first constructor.
            this.CallBackDelegate = logCallBack;
            this.EventDriver = poolingObject.Resource;
            this.stopwatch = new Stopwatch();
            this.stopwatch.Start();

            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Constructor Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }
        /// <summary>
        /// Adopts a wrapper the caller already holds or, when driverObject is null, leases one
        /// keyed by BrowserHandleId. The wait handle stays unset until setWaitHandle is called, and
        /// Begin_Execution calls Set on it at the end of every run, so setWaitHandle must come
        /// before a run.
        /// </summary>
        public AutomationManager(BrowserProperties properties, DriverPooledObject driverObject, Selvivik.Common.DelegateFactory.PostMessageDelegate logCallBack = null)
        {
            poolingObject = driverObject;

            if (properties.BrowserType == Common.Browser.IE)
            {
                properties.BrowserType = Common.Browser.IE;
            }
            // Only the null case falls back to the pool. A non-null wrapper is used as given, even
            // with a null Resource, and is then rejected by the check below.
            if (poolingObject == null)
            {
                poolingObject = SeleniumDriverPoolManager.Instance.GetPoolObject(properties.BrowserHandleId, properties.BrowserType, properties.Con_Name);
            }

            if (poolingObject == null || poolingObject.Resource == null)
            {
                throw usePooling ? new ArgumentNullException("Pool Exhausted") : new ArgumentNullException("Null Driver Returned.");
            }
            else if (!poolingObject.isDriverAlive())
            {
                try
                {
                    // The replacement comes from the keyed pool even when the dead wrapper was
                    // passed in by the caller.
                    SeleniumDriverPoolManager.Instance.RemoveFromPool(poolingObject);
                    poolingObject = SeleniumDriverPoolManager.Instance.GetPoolObject(properties.BrowserHandleId, properties.BrowserType, properties.Con_Name);

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }


                if (poolingObject == null || poolingObject.Resource == null || !poolingObject.isDriverAlive())
                    throw new ArgumentNullException("Object Inactive");
            }

            // Marked pooled, so QuitDriver leaves this browser running and fatal errors remove it
            // from the pool instead.
            this.pooling = true;
            this.CallBackDelegate = logCallBack;
            this.EventDriver = poolingObject.Resource;
            this.stopwatch = new Stopwatch();
            this.stopwatch.Start();

            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Constructor Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }
        #endregion constructors

        /// <summary>
        /// Returns the wrapper leased at construction; this instance still releases that wrapper on
        /// Dispose.
        /// </summary>
        public DriverPooledObject getPooledObject(AutoResetEvent waitHandle)
        {

            return poolingObject;

        }
        /// <summary>
        /// Replaces the handle that Begin_Execution and OnNavigatedToDashboardPage signal; call it
        /// before a run when the instance was built without one.
        /// </summary>
        public void setWaitHandle(AutoResetEvent waitHandle)
        {

            this._waitHandle = waitHandle;

        }
        /// <summary>
        /// Wrapper to execute script using browserSingleInstnace.
        /// </summary>
        /// <param name="seleniumScriptFilePath"></param>
        /// <param name="usePooling"></param>
        public void Execute(string seleniumScriptFilePath, bool usePooling = true)
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Method Entry:{0} . scriptFile = {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, seleniumScriptFilePath));
            try
            {
                // HtmlTableParser turns the table markup into a DataTable whose rows are read by
                // their Command and Target columns below.
                string scriptContent = File.ReadAllText(seleniumScriptFilePath.ToString());
                DataTable dataTable = HtmlTableParser.ParseTable(scriptContent);

                // Execute only opens the script: the remaining rows are left in this cursor,
                // positioned on the row handled here.
                this.rowEnumerator = dataTable.AsEnumerable().GetEnumerator();
                DataRow currentRow = null;

                // On an empty table MoveNext returns false and quits a non-pooled driver.
                // currentRow then stays null, the pageOpenCommands lookup below throws, and the
                // bare catch rethrows it.
                if (this.MoveNext())
                {
                    // skipping step if it is status type
                    currentRow = this.rowEnumerator.Current;
                    if (currentRow["Command"].ToString().Equals("Status", StringComparison.InvariantCultureIgnoreCase) ||
                        currentRow["Target"].ToString().Equals("Status", StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.MoveNext();
                    }
                    currentRow = this.rowEnumerator.Current;
                }

                // pageOpenCommands comes from the base class and is matched against the
                // upper-cased command name; any other first command leaves the browser where it
                // is.
                if (pageOpenCommands.Contains(currentRow["Command"].ToString().ToUpper()))
                {
                    this.GoToUrl(currentRow["Target"].ToString());
                }
            }
            catch
            {
                throw;
            }
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }
        /// <summary>
        /// Wrapper to execute script using browserSingleInstnace
        /// </summary>
        /// <param name="xmlScript"></param>
        public void Execute_Script(string xmlScript)
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            try
            {
                // Begin_Execution adds RunDuration only when the key is absent, so removing the
                // old value lets this run record a fresh duration.
                this.ResponseData.Remove("RunDuration");
                DataSet ds = new DataSet();
                DataTable dataTable = new DataTable();
                System.IO.StringReader stringReader = new System.IO.StringReader(xmlScript);
                // ReadXml infers tables from the XML, and the first inferred table must have
                // Command, Target and Value columns, because Begin_Execution reads all three from
                // every row.
                ds.ReadXml(stringReader);
                dataTable = ds.Tables[0];
                this.rowEnumerator = dataTable.AsEnumerable().GetEnumerator();
                // Runs synchronously on the caller's thread; the whole script has finished or
                // failed before this returns.
                this.Begin_Execution(EventDriver);
            }
            catch (Exception exception)
            {
                // Errors are logged and passed to the caller, including the NoSuchWindowException
                // that Begin_Execution rethrows before its row loop.
                Logger4Net.WriteException(exception);
                throw;
            }

            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }

        #region Public methods
        /// <summary>
        /// Return screenshot of the current page
        /// </summary>
        /// <returns></returns>
        public byte[] GetSnapshot()
        {
            byte[] retsnap = null;
            try
            {
                // Captures only the current viewport of EventDriver. Any failure, such as a closed
                // window or a driver without screenshot support, is logged and yields null.
                Screenshot screenshot = ((ITakesScreenshot)(this.EventDriver)).GetScreenshot();
                retsnap = screenshot.AsByteArray;
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }

            return retsnap;
        }
        #endregion

        #region Private Members

        private void UnSubscribeNavigatedEvent()
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Method Entry:{0} .", System.Reflection.MethodInfo.GetCurrentMethod().Name));
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Method Exit:{0} .", System.Reflection.MethodInfo.GetCurrentMethod().Name));
        }

        private void SubscribeNavigatedEvent()
        {

            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Method Entry:{0} .", System.Reflection.MethodInfo.GetCurrentMethod().Name));

            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Method Exit:{0} .", System.Reflection.MethodInfo.GetCurrentMethod().Name));
        }
        /// <summary>
        /// Navigates EventDriver, and only loss of the window becomes an exception.
        /// NoSuchWindowException passes through; an InvalidOperationException becomes
        /// NoSuchWindowException when even reading the URL fails; every other error is logged, so
        /// the script goes on to its next row.
        /// </summary>
        private void GoToUrl(string url)
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Method Entry:{0} . url={1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, url));
            try
            {
                this.EventDriver.Navigate().GoToUrl(url);
            }
            catch (NoSuchWindowException)
            {
                throw;
            }
            catch (System.InvalidOperationException ex)
            {
                try
                {
                    // This is the window-loss probe used throughout the class. If reading Url also
                    // throws InvalidOperationException, the window is treated as gone. If Url can
                    // be read, the throw below is caught by this inner try's general catch, so the
                    // original message is only logged.
                    string url2 = this.EventDriver.Url;
                    throw new Exception(ex.Message);
                }
                catch (System.InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Advances the shared cursor and reports whether a row is available. Without a cursor it
        /// returns false and quits nothing; when it reaches the end, it calls QuitDriver, which
        /// closes only non-pooled drivers.
        /// </summary>
        bool MoveNext()
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Method Entry:{0} .", System.Reflection.MethodInfo.GetCurrentMethod().Name));
            if (this.rowEnumerator == null)
            {
                return false;
            }

            bool eol = this.rowEnumerator.MoveNext();

            if (!eol)
            {
                this.QuitDriver();
            }

            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Method Exit:{0} . eol = {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, eol.ToString()));
            return eol;
        }

        /// <summary>
        /// A pooled driver stays open and goes back to the pool through Dispose; only an instance
        /// whose pooling flag is false passes the call on to the base class.
        /// </summary>
        public override void QuitDriver()
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Method Entry:{0} .", System.Reflection.MethodInfo.GetCurrentMethod().Name));
            if (!this.pooling)
            { base.QuitDriver(); }
           
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Method Exit:{0} .", System.Reflection.MethodInfo.GetCurrentMethod().Name));
        }

        private void eventDriver_Navigated(object sender, WebDriverNavigationEventArgs e)
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Event Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            try
            {
                // Waits for the page reported by the navigation event to become ready; any failure
                // is logged and not rethrown.
                this.WaitForPageReady(e.Driver);
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }

            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Event Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Runs every remaining row of rowEnumerator against driver. It first looks in the browser
        /// console for a load error that names the server from the uri query parameter; then each
        /// row is decoded, dispatched by upper-cased command name and timed. The loop ends after
        /// the last row, on a failed VERIFYVALUE, on window loss, on any InvalidOperationException
        /// that reaches the row catch, or on an unreachable driver. After that, RunDuration is
        /// stored and the wait handle is set.
        /// </summary>
        private void Begin_Execution(IWebDriver driver)
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            // Wall-clock start of the run, used for RunDuration after the loop.
            DateTime startTime = DateTime.Now;
            Stopwatch commandStartTimer = null;
            // A comma separates alternatives in the Target column, whether locators or titles;
            // each handler tries them in order.
            string[] dlm_comma = { ",", };

            try
            {
                #region login failure code
                ILogs consoleLogs;
                ReadOnlyCollection<LogEntry> readOnlyCollection;
                LogEntry logEntry;
                Uri uri = new Uri(driver.Url);
                string server = HttpUtility.ParseQueryString(uri.Query).Get("uri");
                consoleLogs = driver.Manage().Logs;
                if (consoleLogs != null)
                {
                    // Most failures while reading the browser log land in the catches below and
                    // skip only this error check; a null server or log collection skips it without
                    // an exception.
                    readOnlyCollection = consoleLogs.GetLog(LogType.Browser);
                    if (server != null && readOnlyCollection != null)
                    {
                        logEntry = readOnlyCollection.Where(m => m.Message.Contains(server.Replace('|', '&'))).FirstOrDefault();
                        if (logEntry != null)
                        {
                            // The text after the last hyphen is kept as the reason. An existing
                            // Error entry gets the reason appended on a new line instead of being
                            // replaced.
                            string[] splitMessage = logEntry.Message.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                            if (ResponseData.ContainsKey("Error"))
                                ResponseData["Error"] = ResponseData["Error"].ToString() + Environment.NewLine + string.Format("Error Occured while loading vizualisation. {0}", splitMessage[splitMessage.Length - 1]);
                            else
                                ResponseData.Add("Error", string.Format("Error Occured while loading vizualisation. {0}", splitMessage[splitMessage.Length - 1]));
                        }
                    }
                }
                #endregion login failure code
            }
            catch (NoSuchWindowException noSuchWindow)
            {
                // Window loss before any row runs shows the alert text for the message code named
                // in the call on the UI dispatcher and is then rethrown. The row loop, RunDuration
                // and the wait-handle Set below are therefore skipped for this run.
                Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new System.Windows.Controls.TextBlock { MaxWidth = 350.0, TextWrapping = System.Windows.TextWrapping.Wrap, Text = Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1069").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
                throw noSuchWindow;


            }
            catch (InvalidOperationException ex)
            {

                // Same probe as in GoToUrl. Here a confirmed window loss shows the alert and
                // throws NoSuchWindowException out of the method, while a readable URL only logs
                // the message and the rows still run.
                try
                {
                    string url = driver.Url;
                    throw new Exception(ex.Message);
                }
                catch (InvalidOperationException)
                {
                    Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new System.Windows.Controls.TextBlock { MaxWidth = 350.0, TextWrapping = System.Windows.TextWrapping.Wrap, Text = Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1069").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    throw new NoSuchWindowException();
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }

            }
            catch (Exception ex)
            {
                // Other errors before the loop are logged at trace level, and the rows still run.
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, ex.Message);
            }
            dlm_comma = new string[] { ",", };

            // Each pass handles one row; a false result from MoveNext ends the run and, for a
            // non-pooled driver, quits the browser.
            while (this.MoveNext())
            {
                // Only the command is trimmed. Target and Value keep their spaces, and individual
                // handlers trim where they need to.
                string command = rowEnumerator.Current["Command"].ToString().Trim();
                string target = rowEnumerator.Current["Target"].ToString();
                string value = rowEnumerator.Current["Value"].ToString();
                try
                {
                    #region check_and_decrypt
                    // One stopwatch serves every row: it is started here and stopped and reset
                    // after the dispatch, which gives a trace line per command.
                    if (commandStartTimer == null)
                    {
                        commandStartTimer = new Stopwatch();
                    }
                    commandStartTimer.Start();

                    // Every non-empty Value is first tried as ciphertext with the configured
                    // SecurityKey. A non-empty result replaces it, while failures and empty
                    // results leave the plain text, so a script may mix encrypted and clear
                    // values.
                    if (!string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            string decrypt = Common.Security.SecurityCryptography.Crypt(value, Common.ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                            if (!string.IsNullOrEmpty(decrypt)) value = decrypt;
                        }
                        catch
                        {

                        }
                    }
                    #endregion

                    // Commands are compared after upper-casing, so their case does not matter. A
                    // name that matches no branch does nothing, apart from the WAIT check after
                    // the chain.
                    if ((command.ToUpper()).Equals("ASSERTTITLE") || (command.ToUpper()).Equals("VERIFYTITLE"))
                    {
                        // Returns Value, set to 3000 when it was empty, so for title checks a
                        // row's Value is the timeout in milliseconds.
                        value = ProcessCommand_AssertOrVerify_Title(driver, dlm_comma, target, value);
                    }
                    else if (command.ToUpper().Equals("GETREPORTPAGEPDF"))
                    {
                        try
                        {
                            // Chrome only: the DevTools Page.printToPDF command prints page 2 with
                            // zero margins, and the base64 data field is decoded and stored under
                            // Value. On another driver chromeDriver is null, and the empty catch
                            // swallows the resulting exception; it does the same when Value is
                            // already a key, since Add throws on a duplicate key.
                            ChromeDriver chromeDriver = driver as ChromeDriver;
                            var Parameters = new Dictionary<string, object>
                            {
                            { "marginTop", 0},
                            { "marginBottom", 0},
                            { "marginLeft", 0},
                            { "marginRight", 0},
                            { "pageRanges", "2" }
                            };
                            var result = chromeDriver.ExecuteChromeCommandWithResult("Page.printToPDF", Parameters) as Dictionary<string, object>;
                            var pdfByte = Convert.FromBase64String(result["data"] as string);
                            ResponseData.Add(value, pdfByte);
                        }
                        catch (Exception)//Chrome beta version may not support this type of action
                        {
                        }
                    }
                    else if (command.ToUpper().Equals("CONTAINSTITLE"))
                    {
                        // CONTAINSTITLE goes through the same title check, so it behaves exactly
                        // like ASSERTTITLE and VERIFYTITLE.
                        value = ProcessCommand_AssertOrVerify_Title(driver, dlm_comma, target, value);
                    }
                    else if (command.ToUpper().Equals("STARTTIMER"))
                    {
                        // STARTTIMER and STOPTIMER do the same thing: they store DateTime.Now
                        // under Value and replace any earlier entry. Example: STARTTIMER t1 and
                        // later STOPTIMER t2 leave two timestamps whose difference is the elapsed
                        // time; reusing one name keeps only the later time.
                        if (value.Trim() != string.Empty)
                        {
                            if (this.ResponseData.ContainsKey(value))
                                this.ResponseData.Remove(value);
                            if (!string.IsNullOrEmpty(value))
                                this.ResponseData.Add(value, DateTime.Now);
                        }
                    }
                    else if (command.ToUpper().Equals("STOPTIMER"))
                    {
                        if (value.Trim() != string.Empty)
                        {
                            if (this.ResponseData.ContainsKey(value))
                                this.ResponseData.Remove(value);
                            if (!string.IsNullOrEmpty(value))
                                this.ResponseData.Add(value, DateTime.Now);
                        }
                    }
                    else if (command.ToUpper().Equals("VERIFYVALUE"))
                    {
                        try
                        {
                            // Runs Target as a script and compares the lower-cased result with
                            // Value as written, so only a lower-case Value can match. A match
                            // moves straight to the next row; a null or different result records
                            // VerifyError and ends the whole loop.
                            object result = driver.Scripts().ExecuteScript(target.Trim());
                            if (result != null && result.ToString().ToLower() == value)
                            {
                                continue;
                            }
                            else
                            {
                                this.ResponseData.Add("VerifyError", target + " value verification failed.");
                                break;
                            }
                        }
                        catch (NoSuchWindowException nswex)
                        {
                            throw nswex;
                        }
                        catch (InvalidOperationException invalidopex)
                        {

                            try
                            {
                                string url = driver.Url;
                                throw new Exception(invalidopex.Message);
                            }
                            catch (InvalidOperationException)
                            {
                                throw new NoSuchWindowException();
                            }
                            catch (Exception exception)
                            {
                                Logger4Net.WriteException(exception);
                            }

                        }
                        catch (Exception ex)
                        {
                            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, "Exception while checking value");
                            Logger4Net.WriteException(ex);
                        }
                    }
                    else if (pageOpenCommands.Contains(command.ToUpper()))
                    {

                        // GoToUrl logs navigation errors and throws only on window loss, so a
                        // failed page load does not stop the script.
                        this.GoToUrl(target);
                    }
                    else if (command.ToUpper().Equals("MINIMIZE"))
                    {
                        driver.Manage().Window.Minimize();
                    }
                    else if (command.ToUpper().Equals("MAXIMIZE"))
                    {
                        driver.Manage().Window.Maximize();
                    }
                    else if (command.ToUpper().Equals("WAITFORPAGETOLOAD"))
                    {
                        // The status message carries the current URL, including its query string.
                        // WAITFORPAGETOLOAD waits here and once more after the chain, because its
                        // name contains WAIT.
                        if (this.CallBackDelegate != null)
                            this.CallBackDelegate(new Common.Events.CustomDelegateArgs { Type = Common.Events.CustomEventArgType.Status, Message = "Waiting for page load " + driver.Url });
                        this.WaitForPageReady(driver);
                    }
                    else if (command.ToUpper().Equals("BROWSERLOGINWINDOW"))
                    {
                        ProcessBrowserLoginCommand(driver, target, value);
                    }
                    else if (command.ToUpper().Equals("SENDKEYS") || command.ToUpper().Equals("SEND KEYS"))
                    {
                        ProcessSendKeysCommand(driver, value);
                    }
                    else if (command.ToUpper().Equals("OPENDOWNLOADS"))
                    {
                        ProcessOpenDownloadsCommand(driver);
                    }
                    else if (selectCommands.Contains(command.ToUpper()))
                    {
                        // Target may list alternatives, for example id=country,name=country. Each
                        // locator is tried in turn until ProcessSelectCommand reports success, and
                        // a locator that throws is logged before the next one is tried.
                        // SELECTANDWAIT waits for the page after every attempt that returns
                        // without an exception.
                        string[] selectLocators = target.Split(dlm_comma, StringSplitOptions.RemoveEmptyEntries);
                        bool successFul = false;
                        for (int i = 0; i < selectLocators.Length; i++)
                        {
                            if (successFul) break;
                            try
                            {
                                successFul = ProcessSelectCommand(driver, selectLocators[i], value);
                                if (command.Equals("SELECTANDWAIT", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    WaitForPageReady(driver);
                                }
                            }
                            catch (NoSuchWindowException nswex)
                            {
                                throw nswex;
                            }
                            catch (InvalidOperationException invalidopex)
                            {

                                try
                                {
                                    string url = driver.Url;
                                    throw new Exception(invalidopex.Message);
                                }
                                catch (InvalidOperationException)
                                {
                                    throw new NoSuchWindowException();
                                }
                                catch (Exception exception)
                                {
                                    Logger4Net.WriteException(exception);
                                }

                            }
                            catch (Exception exception)
                            {
                                Logger4Net.WriteException(exception);
                            }
                        }
                    }
                    else if (command.ToUpper().Equals("SELECTFRAME") || command.ToUpper().Equals("SELECTFRAME"))
                    {
                        // Each comma-separated part is cut at '=' and its first piece decides the
                        // frame. index=2 switches to frame number 2; any other part, such as
                        // content, is HTML-decoded and passed to SwitchTo().Frame as a frame name
                        // or id. The first switch that succeeds stops the search.
                        try
                        {
                            string[] selectFrameSplit = target.Split(dlm_comma, StringSplitOptions.RemoveEmptyEntries);
                            bool frameswitch = false;
                            for (int i = 0; i < selectFrameSplit.Length; i++)
                            {
                                if (frameswitch) break;
                                string[] split = selectFrameSplit[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                                if (split.Length > 0)
                                {
                                    string locator_slct = split[0];
                                    string locator_Decode_slct = HttpUtility.HtmlDecode(locator_slct);
                                    try
                                    {
                                        if (locator_Decode_slct.ToUpper() == "INDEX")
                                        {
                                            // A non-numeric index makes int.Parse throw, and a
                                            // bare index leaves split[1] out of range. Both are
                                            // logged by the general catch below, and the next
                                            // alternative is tried.
                                            driver.SwitchTo().Frame(int.Parse(split[1]));
                                        }
                                        else
                                        {
                                            driver.SwitchTo().Frame(locator_Decode_slct);
                                        }
                                        frameswitch = true;
                                    }
                                    catch (NoSuchWindowException nswex)
                                    {
                                        throw nswex;
                                    }
                                    catch (InvalidOperationException invalidopex)
                                    {

                                        try
                                        {
                                            string url = driver.Url;
                                            throw new Exception(invalidopex.Message);
                                        }
                                        catch (InvalidOperationException)
                                        {
                                            throw new NoSuchWindowException();
                                        }
                                        catch (Exception exception)
                                        {
                                            Logger4Net.WriteException(exception);
                                        }

                                    }
                                    catch (Exception exception)
                                    {
                                        Logger4Net.WriteException(exception);
                                    }
                                }
                            }

                        }
                        catch (NoSuchWindowException nswex)
                        {
                            throw nswex;
                        }
                        catch (InvalidOperationException invalidopex)
                        {

                            try
                            {
                                string url = driver.Url;
                                throw new Exception(invalidopex.Message);
                            }
                            catch (InvalidOperationException)
                            {
                                throw new NoSuchWindowException();
                            }
                            catch (Exception exception)
                            {
                                Logger4Net.WriteException(exception);
                            }

                        }
                        catch (Exception exception)
                        {
                            Logger4Net.WriteException(exception);
                        }
                    }
                    else if (command.ToUpper().Equals("WAITFORELEMENTPRESENT"))
                    {
                        // Value is the wait timeout in milliseconds, 3000 when empty, and the
                        // possibly defaulted string returned replaces Value.
                        value = ProcessWaitForElementCommand(driver, dlm_comma, command, target, value);
                    }
                    else if (clickCommands.Contains(command.ToUpper()))
                    {
                        // Same alternative-locator loop as the select commands, stopping at the
                        // first locator that ProcessClickCommand reports as clicked.
                        string[] clickLocators = target.Split(dlm_comma, StringSplitOptions.RemoveEmptyEntries);
                        bool successFul = false;
                        for (int i = 0; i < clickLocators.Length; i++)
                        {
                            if (successFul) break;
                            try
                            {
                                successFul = ProcessClickCommand(driver, clickLocators[i]);
                            }
                            catch (NoSuchWindowException nswex)
                            {
                                throw nswex;
                            }
                            catch (InvalidOperationException invalidopex)
                            {

                                try
                                {
                                    string url = driver.Url;
                                    throw new Exception(invalidopex.Message);
                                }
                                catch (InvalidOperationException)
                                {
                                    throw new NoSuchWindowException();
                                }
                                catch (Exception exception)
                                {
                                    Logger4Net.WriteException(exception);
                                }

                            }
                            catch (Exception exception)
                            {
                                Logger4Net.WriteException(exception);
                            }
                        }
                    }
                    else if (command.ToUpper().Equals("ALERTSENDKEYS"))
                    {
                        ProcessAlertSendKeysCommand(driver, value);
                    }
                    else if (command.ToUpper().Equals("ALERTCREDENTIALS"))
                    {
                        ProcessAlertCredentialsCommand(driver, value);
                    }
                    else if (command.ToUpper().Equals("PAUSE"))
                    {
                        ProcessPauseCommand(driver, value);
                    }
                    else if (command.ToUpper().Equals("SWITCHTOCONTENT"))
                    {
                        ProcessSwitchToContentCommand(driver);
                    }
                    else if (command.ToUpper().Equals("ACCEPTCHANGES"))
                    {
                        ProcessAcceptChangesCommand(driver);
                    }
                    else if (command.ToUpper().Equals("CANCELALERT"))
                    {
                        ProcessCancelAlert(driver);
                    }
                    else if (command.ToUpper().Equals("SWITCHTOACTIVEELEMENT"))
                    {
                        ProcessSwitchToActiveElementCommand(driver);
                    }
                    else if (command.ToUpper().Equals("SWITCHTOALERT"))
                    {
                        ProcessSwitchToAlertCommand(driver);
                    }
                    else if (command.ToUpper().Equals("RUNSCRIPTANDWAIT"))
                    {
                        ProcessWaitScript(driver, target);
                    }
                    else if (command.ToUpper().Equals("RUNSCRIPT"))
                    {
                        try
                        {
                            // Value does two jobs: it is posted as a status message before the
                            // script runs, and it is the key under which the script's return value
                            // is stored. With an empty Value the script still runs and its result
                            // is discarded; script errors are only logged.
                            if (this.CallBackDelegate != null && !string.IsNullOrEmpty(value))
                            {
                                this.CallBackDelegate(new Common.Events.CustomDelegateArgs { Type = Common.Events.CustomEventArgType.Status, Message = value });
                            }

                            Object responseValue = driver.Scripts().ExecuteScript(target.Trim());
                            if (value.Trim() != string.Empty)
                            {
                                if (this.ResponseData.ContainsKey(value))
                                    this.ResponseData.Remove(value);
                                if (!string.IsNullOrEmpty(value))
                                    this.ResponseData.Add(value, responseValue);
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger4Net.WriteException(exception);
                        }
                    }
                    else if (command.ToUpper().Equals("RUNSCRIPTANDPOST"))
                    {
                        try
                        {
                            if (this.CallBackDelegate != null && !string.IsNullOrEmpty(value))
                            {
                                this.CallBackDelegate(new Common.Events.CustomDelegateArgs { Type = Common.Events.CustomEventArgType.Status, Message = value });
                            }
                            // Runs exactly like RUNSCRIPT, then posts a Data callback named after
                            // Value that carries the whole ResponseData, not just this result.
                            Object responseValue = driver.Scripts().ExecuteScript(target.Trim());
                            if (value.Trim() != string.Empty)
                            {
                                if (this.ResponseData.ContainsKey(value))
                                    this.ResponseData.Remove(value);
                                if (!string.IsNullOrEmpty(value))
                                    this.ResponseData.Add(value, responseValue);

                                if (this.CallBackDelegate != null && !string.IsNullOrEmpty(value))
                                {
                                    this.CallBackDelegate(new Common.Events.CustomDelegateArgs { Type = Common.Events.CustomEventArgType.Data, Name = value, Data = this.ResponseData });
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger4Net.WriteException(exception);
                        }
                    }
                    else if (command.ToUpper().Equals("VERIFYTEXTPRESENT"))
                    {
                        // Searches the raw page source for Target with InvariantCultureIgnoreCase,
                        // so text inside markup or scripts also counts. The boolean replaces any
                        // earlier entry under Value.
                        bool test = driver.PageSource.CaseInsensitiveContains(target, StringComparison.InvariantCultureIgnoreCase);
                        if (this.ResponseData.ContainsKey(value))
                            this.ResponseData.Remove(value);
                        this.ResponseData.Add(value, test);
                    }
                    else if (command.ToUpper().Equals("READCOOKIES"))
                    {
                        // GetSessionCookies navigates back to the current URL before it returns,
                        // so the page is reloaded before the next row runs.
                        List<System.Net.Cookie> cookies = GetSessionCookies();
                        if (value.Trim() != string.Empty)
                        {
                            if (this.ResponseData.ContainsKey(value))
                                this.ResponseData.Remove(value);
                            if (!string.IsNullOrEmpty(value))
                                this.ResponseData.Add(value, cookies);
                        }

                    }
                    else if (command.ToUpper().Equals("TYPE"))
                    {

                        // Types Value into the first element found among the comma-separated
                        // locators in Target.
                        ProcessTypeCommand(driver, dlm_comma, target, value);

                    }
                    else if (command.ToUpper().Equals("GETIMAGE"))
                    {
                        //This is an additional wait health in case dynamic conent does not gets loaded on page.
                        Thread.Sleep(TimeSpan.FromMilliseconds(3000));
                        // After the fixed 3 s pause, the ready wait runs, and then the viewport
                        // screenshot is stored under Value. GetScreenshotBinary may add its own
                        // retries, and when every attempt fails, a null is stored under the key.
                        this.WaitForPageReady(driver);
                        if (this.CallBackDelegate != null && !string.IsNullOrEmpty(value))
                        {
                            this.CallBackDelegate(new Common.Events.CustomDelegateArgs { Type = Common.Events.CustomEventArgType.Status, Message = value });
                        }
                        Byte[] img = GetScreenshotBinary(driver);
                        if (value.Trim() != string.Empty)
                        {
                            if (this.ResponseData.ContainsKey(value))
                                this.ResponseData.Remove(value);
                            if (!string.IsNullOrEmpty(value))
                                this.ResponseData.Add(value, img);
                        }
                    }

                    // Any command whose name contains WAIT gets a ready wait after its handler;
                    // RUNSCRIPTANDWAIT, SELECTANDWAIT, WAITFORELEMENTPRESENT and WAITFORPAGETOLOAD
                    // all pass through here.
                    if (command.ToUpper().Contains("WAIT"))
                    {
                        this.WaitForPageReady(driver);
                    }
                }

                catch (NoSuchWindowException)
                {
                    // Window loss during a row shows the alert only when the host is not a server,
                    // then ends the loop; RunDuration and the wait handle are still handled after
                    // the loop.
                    if (!Common.GlobalSharedData.Instance.IsServer)
                        Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new System.Windows.Controls.TextBlock { MaxWidth = 350.0, TextWrapping = System.Windows.TextWrapping.Wrap, Text = Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1069").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        });

                    break;
                }
                catch (InvalidOperationException ex)
                {

                    // Any InvalidOperationException that reaches here ends the loop. A confirmed
                    // window loss shows the alert first; otherwise the probe exception is logged.
                    // Both paths break.
                    try
                    {
                        string url = driver.Url;
                        throw new Exception(ex.Message);
                    }
                    catch (InvalidOperationException)
                    {
                        if (!Common.GlobalSharedData.Instance.IsServer)
                            Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new System.Windows.Controls.TextBlock { MaxWidth = 350.0, TextWrapping = System.Windows.TextWrapping.Wrap, Text = Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1069").ToString() },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                            });
                        break;
                    }
                    catch (Exception exception)
                    {
                        Logger4Net.WriteException(exception);
                    }
                    break;

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    // Only an exception whose exact type is WebDriverException, not a subclass, or
                    // whose message says chrome not reachable is fatal. In that case a pooled
                    // wrapper is removed from the pool and the loop stops; other errors move on to
                    // the next row.
                    if (ex.GetType() == typeof(WebDriverException) || ex.Message.Contains("chrome not reachable"))
                    {
                        if (this.pooling)
                        {
                            SeleniumDriverPoolManager.Instance.RemoveFromPool(poolingObject);
                        }
                        break;
                    }

                }
                // Reached only when the row neither continued nor broke out, so this trace line
                // covers rows that completed and errors that were handled.
                commandStartTimer.Stop();
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Time taken to run {0} : {1} ", command + "=>" + target, commandStartTimer.Elapsed.ToString()));
                commandStartTimer.Reset();
            }
            // Added only if absent; Execute_Script clears the key first, so each run started
            // through it records its own duration.
            if (!this.ResponseData.ContainsKey("RunDuration"))
                this.ResponseData.Add("RunDuration", DateTime.Now - startTime);
            // Wakes the thread that is waiting for results, both after a break and after the last
            // row.
            this._waitHandle.Set();
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Dismisses the open alert. When no alert is open, the driver's exception is logged and
        /// the run goes on; window loss is rethrown as in the other handlers.
        /// </summary>
        private static void ProcessCancelAlert(IWebDriver driver)
        {
            try
            {
                driver.SwitchTo().Alert().Dismiss();
            }
            catch (NoSuchWindowException nswex)
            {
                throw nswex;
            }
            catch (InvalidOperationException invalidopex)
            {

                try
                {
                    string url = driver.Url;
                    throw new Exception(invalidopex.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }

            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// Waits up to Value milliseconds, 3000 when empty, for an element from Target to exist and
        /// then to be visible. It tries the comma-separated alternatives in order until one
        /// succeeds. Each of the two waits gets the full timeout, so a single alternative can take
        /// twice Value; an alternative that times out is logged and the next one is tried.
        /// </summary>
        private string ProcessWaitForElementCommand(IWebDriver driver, string[] dlm_comma, string currentCommand, string targetElement, string targetValue)
        {
            try
            {
                if (string.IsNullOrEmpty(targetValue))
                {
                    targetValue = "3000";
                }
                // A non-numeric Value throws FormatException here; the outer general catch logs
                // it, nothing is waited for, and the string is returned unchanged.
                double timeOut = double.Parse(targetValue.ToString());

                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromMilliseconds(timeOut));
                wait.Timeout = TimeSpan.FromMilliseconds(timeOut);
                string[] waitelement = targetElement.Split(dlm_comma, StringSplitOptions.RemoveEmptyEntries);

                bool completed = false;
                for (int i = 0; i < waitelement.Length; i++)
                {
                    if (completed) break;
                    string[] split = null;
                    // Example: css=a[href=x] splits into css, a[href and x. The loop below rejoins
                    // every piece after the first with '=' to rebuild a[href=x], and the strategy
                    // name css goes to GetLocator.
                    split = waitelement[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);

                    if (split.Length > 0)
                    {
                        string locator = string.Empty;
                        for (int j = 1; j < split.Length; j++)
                        {
                            locator += split[j] + "=";
                        }
                        // Rejoining leaves one trailing '=', which this strips.
                        if (locator.EndsWith("="))
                        {
                            locator = locator.Substring(0, locator.Length - 1);
                        }
                        // The locator is HTML-decoded before use, so &amp; in the script text
                        // becomes &.
                        string locator_Decode = HttpUtility.HtmlDecode(locator);
                        try
                        {
                            // The status message names the command and the raw alternative being
                            // waited on.
                            if (this.CallBackDelegate != null)
                                this.CallBackDelegate(new Common.Events.CustomDelegateArgs { Type = Common.Events.CustomEventArgType.Status, Message = currentCommand + " " + waitelement[i] });
                            // GetLocator maps the strategy name to a function that builds a By
                            // from the locator text. Both waits rebuild that By, and each wait
                            // throws on timeout into the general catch below.
                            wait.Until(ExpectedConditions.ElementExists(GetLocator(split[0])(locator_Decode)));
                            wait.Until(ExpectedConditions.ElementIsVisible(GetLocator(split[0])(locator_Decode)));
                            completed = true;
                        }
                        catch (NoSuchWindowException nswex)
                        {
                            throw nswex;
                        }
                        catch (InvalidOperationException invalidopex)
                        {

                            try
                            {
                                string url = driver.Url;
                                throw new Exception(invalidopex.Message);
                            }
                            catch (InvalidOperationException)
                            {
                                throw new NoSuchWindowException();
                            }
                            catch (Exception exception)
                            {
                                Logger4Net.WriteException(exception);
                            }

                        }
                        catch (Exception exception)
                        {
                            Logger4Net.WriteException(exception);
                        }
                    }
                }
            }
            catch (NoSuchWindowException nswex)
            {
                throw nswex;
            }
            catch (InvalidOperationException invalidopex)
            {

                try
                {
                    string url = driver.Url;
                    throw new Exception(invalidopex.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }

            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }

            return targetValue;
        }

        /// <summary>
        /// Sleeps for Value milliseconds, 3000 when empty, and blocks the calling thread. A
        /// non-numeric Value is logged and the pause is skipped; the value actually used is
        /// returned.
        /// </summary>
        private static string Pause(IWebDriver driver, string targetValue)
        {
            try
            {
                if (string.IsNullOrEmpty(targetValue))
                {
                    targetValue = "3000";
                }
                double timeOut = double.Parse(targetValue.ToString());
                Thread.Sleep(TimeSpan.FromMilliseconds(timeOut));
            }
            catch (NoSuchWindowException nswex)
            {
                throw nswex;
            }
            catch (InvalidOperationException invalidopex)
            {

                try
                {
                    string url = driver.Url;
                    throw new Exception(invalidopex.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }

            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }

            return targetValue;
        }

        private static void SwitchToContent(IWebDriver driver)
        {
            try
            {
                // Leaves any frame entered with SELECTFRAME and returns to the top-level document.
                driver.SwitchTo().DefaultContent();
            }
            catch (NoSuchWindowException nswex)
            {
                throw nswex;
            }
            catch (InvalidOperationException invalidopex)
            {

                try
                {
                    string url = driver.Url;
                    throw new Exception(invalidopex.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }

            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        private static void AlertSendKeys(IWebDriver driver, string targetValue)
        {
            try
            {
                // Types Value into the open prompt. The tokens {TAB} and {ENTER}, compared
                // case-insensitively after trimming, become the matching keys; any other text is
                // sent as written, spaces included.
                if (targetValue.Trim().ToUpper() != "{TAB}" && targetValue.Trim().ToUpper() != "{ENTER}")
                {
                    driver.SwitchTo().Alert().SendKeys(targetValue);
                }
                else if (targetValue.Trim().ToUpper() == "{TAB}")
                {
                    driver.SwitchTo().Alert().SendKeys(Keys.Tab);
                }
                else if (targetValue.Trim().ToUpper() == "{ENTER}")
                {
                    driver.SwitchTo().Alert().SendKeys(Keys.Enter);
                }
            }
            catch (NoSuchWindowException nswex)
            {
                throw nswex;
            }
            catch (InvalidOperationException invalidopex)
            {

                try
                {
                    string url = driver.Url;
                    throw new Exception(invalidopex.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }

            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        private static void AlertCredentials(IWebDriver driver, string targetValue)
        {
            try
            {
                string[] values = targetValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                int arrayNum = values.Length;
            }
            catch (NoSuchWindowException nswex)
            {
                throw nswex;
            }
            catch (InvalidOperationException invalidopex)
            {

                try
                {
                    string url = driver.Url;
                    throw new Exception(invalidopex.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }

            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// Clears the first element found among the comma-separated locators in Target and fills it
        /// with the trimmed Value. Locators that find nothing are passed over; if none matches,
        /// nothing is typed and nothing is reported.
        /// </summary>
        private void ProcessTypeCommand(IWebDriver driver, String[] dlm_comma, string targetElement, string targetValue)
        {
            try
            {
                string[] typeLocators = targetElement.Split(dlm_comma, StringSplitOptions.RemoveEmptyEntries);
                bool completed = false;
                for (int i = 0; i < typeLocators.Length; i++)
                {
                    if (completed) break;
                    string[] split = null;
                    split = typeLocators[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);

                    if (split.Length > 0)
                    {
                        string locator = string.Empty;
                        for (int j = 1; j < split.Length; j++)
                        {
                            locator += split[j] + "=";
                        }
                        if (locator.EndsWith("="))
                        {
                            locator = locator.Substring(0, locator.Length - 1);
                        }
                        // Same strategy=locator parsing and HTML decoding as in
                        // ProcessWaitForElementCommand.
                        string locator_Decode = HttpUtility.HtmlDecode(locator);
                        try
                        {
                            // FindElements returns an empty list instead of throwing, so a missing
                            // element simply moves on to the next alternative. The element is then
                            // looked up again for each of the two actions.
                            bool isExists = (driver.FindElements(GetLocator(split[0])(locator_Decode)).Count > 0);
                            if (isExists)
                            {
                                driver.FindElement(GetLocator(split[0])(locator_Decode)).Clear();
                                driver.FindElement(GetLocator(split[0])(locator_Decode)).SendKeys(targetValue.Trim());
                                // The break leaves the alternatives loop as soon as one element
                                // has been filled.
                                break;
                            }

                        }
                        catch (NoSuchWindowException nswex)
                        {
                            throw nswex;
                        }
                        catch (InvalidOperationException invalidopex)
                        {

                            try
                            {
                                string url = driver.Url;
                                throw new Exception(invalidopex.Message);
                            }
                            catch (InvalidOperationException)
                            {
                                throw new NoSuchWindowException();
                            }
                            catch (Exception exception)
                            {
                                Logger4Net.WriteException(exception);
                            }

                        }
                        catch (Exception exception)
                        {
                            Logger4Net.WriteException(exception);
                        }
                    }
                }
            }
            catch (NoSuchWindowException nswex)
            {
                throw nswex;
            }
            catch (InvalidOperationException invalidopex)
            {

                try
                {
                    string url = driver.Url;
                    throw new Exception(invalidopex.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }

            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// Waits up to Value milliseconds, 3000 when empty, for the page title to contain the
        /// strings listed in Target, taken in order, and stops at the first match. A timeout or
        /// other failure is logged with its own message, and an unmatched check writes Title
        /// Verification failed to the log. Returns the timeout string.
        /// </summary>
        private String ProcessCommand_AssertOrVerify_Title(IWebDriver driver, string[] dlm_comma, string targetElement, string targetValue)
        {
            if (string.IsNullOrEmpty(targetValue))
            {
                targetValue = "3000";
            }
            // This parse sits outside the try, so a non-numeric Value throws FormatException to
            // Begin_Execution, which logs it and continues with the next row.
            double timeOut = double.Parse(targetValue.ToString());

            WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromMilliseconds(timeOut));
            wait.Timeout = TimeSpan.FromMilliseconds(timeOut);
            string[] asserttitle = targetElement.Split(dlm_comma, StringSplitOptions.RemoveEmptyEntries);

            bool completed = false;
            try
            {
                for (int i = 0; i < asserttitle.Length; i++)
                {
                    // Until throws WebDriverTimeoutException when no matching title appears in
                    // time, and the general catch below logs it.
                    wait.Until(ExpectedConditions.TitleContains(asserttitle[i]));
                    if (driver.Title.ToUpper().Contains(asserttitle[i].ToUpper()))
                    {
                        completed = true;
                        break;
                    }
                    else
                    {
                        if (this.ResponseData.ContainsKey("Error"))
                            ResponseData["Error"] += " Title Verification failed. " + targetElement;
                        else
                            this.ResponseData.Add("Error", " Title Verification failed. " + targetElement);
                    }
                }
            }
            catch (NoSuchWindowException nswex)
            {
                throw nswex;
            }
            catch (InvalidOperationException invalidopex)
            {

                try
                {
                    string url = driver.Url;
                    throw new Exception(invalidopex.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }

            }
            catch (Exception exception)
            {
                Logger4Net.Write(Common.Logging.LogLevel.Error, "Exception while checking page title");
                Logger4Net.WriteException(exception);

            }
            if (!completed)
            {
                Logger4Net.Write(Common.Logging.LogLevel.Error, "Title Verification failed. " + targetElement);
            }
            return targetValue;
        }

        /// <summary>
        /// Finishes a dashboard load. It waits for the page, records a console load error that
        /// names the server from the uri query parameter, runs the '|'-separated scripts in the
        /// current row's Value, stores RunDuration, saves a screenshot file and signals the wait
        /// handle. It reads rowEnumerator.Current, so the cursor must already sit on a row.
        /// </summary>
        private void OnNavigatedToDashboardPage(IWebDriver driver)
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            DateTime startTime = DateTime.Now;
            WaitForPageReady(driver);
            try
            {
                #region login failure code
                Uri uri = new Uri(driver.Url);
                string server = HttpUtility.ParseQueryString(uri.Query).Get("uri");
                ILogs consoleLogs = driver.Manage().Logs;
                if (consoleLogs != null)
                {
                    ReadOnlyCollection<LogEntry> readOnlyCollection = consoleLogs.GetLog(LogType.Browser);
                    // A URL without a uri parameter leaves server null, so Replace throws; the
                    // catch below logs that at trace level, and the scripts still run.
                    var logEntry = readOnlyCollection.Where(m => m.Message.Contains(server.Replace('|', '&'))).FirstOrDefault();
                    if (logEntry != null)
                    {
                        var splitMessage = logEntry.Message.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                        // Add throws when an Error entry already exists; the same catch then logs
                        // the exception, and the existing entry stays as it was.
                        _responseData.Add("Error", string.Format("Error Occured while loading vizualisation. {0}", splitMessage[splitMessage.Length - 1]));
                    }
                }
                #endregion login failure code
            }
            catch (Exception e) { Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, e.Message); }
            string value = rowEnumerator.Current["Value"].ToString();
            if (!string.IsNullOrEmpty(value))
            {
                // Example: Value a()|/ws x|b() stores the result of a() as responseData1, hands
                // /ws x to ProcessWaitScript and stores the result of b() as responseData2. The
                // counter counts only the scripts that run here, and empty pieces are skipped.
                string[] values = value.Split('|');
                int counter = 1;
                foreach (string script in values)
                {
                    if (script.StartsWith("/ws"))
                    {
                        ProcessWaitScript(driver, script);
                        continue;
                    }
                    else if (!string.IsNullOrEmpty(script))
                    {
                        var response = driver.Scripts().ExecuteScript(script.Trim());

                        ResponseData.Add("responseData" + counter, response);
                        counter++;
                    }
                }
            }
            // RunDuration must be absent here, since Add throws on an existing key and nothing
            // catches it before the screenshot and the Set below.
            ResponseData.Add("RunDuration", (DateTime.Now - startTime));
            this.SaveScreenShotAsFile(driver);
            this._waitHandle.Set();
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Event Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Reads all cookies of the current site and converts them to System.Net.Cookie, using
        /// localhost when the domain is empty. When the page is a local file, it first navigates to
        /// the text after the last uri= in the URL so that the cookies come from that server.
        /// Afterwards it navigates back to the saved URL, which also reloads a page that was not a
        /// file.
        /// </summary>
        public List<System.Net.Cookie> GetSessionCookies()
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            var driver = this.EventDriver;
            string url = driver.Url;
            if (url.StartsWith("file"))
            {
                string[] split = url.Split(new string[] { "uri=" }, StringSplitOptions.RemoveEmptyEntries);
                string server = split.LastOrDefault();
                driver.Navigate().GoToUrl(server);
            }
            List<System.Net.Cookie> cookiesaa = new List<System.Net.Cookie>();
            foreach (OpenQA.Selenium.Cookie cookie in driver.Manage().Cookies.AllCookies)
            {
                OpenQA.Selenium.Internal.ReturnedCookie c = cookie as OpenQA.Selenium.Internal.ReturnedCookie;
                System.Net.Cookie cc = new System.Net.Cookie();
                cc.Name = c.Name;
                cc.Value = c.Value;
                cc.Secure = c.Secure;
                cc.Domain = string.IsNullOrEmpty(c.Domain) ? "localhost" : c.Domain;               
                cc.Path = c.Path;
                cookiesaa.Add(cc);
            }

            driver.Navigate().GoToUrl(url);
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            return cookiesaa;
        }

        /// <summary>
        /// Builds a login error message from the first browser console entry that mentions the
        /// current host, keeping the text after its last hyphen, and returns an empty string when
        /// no entry matches. When reading the logs fails, it falls back to listing the failure
        /// texts in talbeauLoginFailureText. It also stops the instance stopwatch and replaces the
        /// cursor with an empty one, so a later MoveNext returns false and the remaining script
        /// rows never run.
        /// </summary>
        private string GetLoginErrors()
        {
            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            var driver = this.EventDriver;
            StringBuilder responseData = new StringBuilder("");
            try
            {
                var manage = driver.Manage();
                var consoleLogs = manage.Logs;
                if (consoleLogs != null)
                {
                    var readOnlyCollection = consoleLogs.GetLog(LogType.Browser);
                    // Only the host part of the URL is matched, so console entries for any path or
                    // port on that host count.
                    string server = new System.Uri(driver.Url).Host;
                    var logEntry = readOnlyCollection.Where(m => m.Message.Contains(server)).FirstOrDefault();
                    if (logEntry != null)
                    {
                        var splitMessage = logEntry.Message.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                        responseData.AppendLine(string.Format("Error Occured during login. {0}", splitMessage[splitMessage.Length - 1]));
                        Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method : " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Login Failed.");
                    }
                }
            }
            catch (Exception) { responseData.AppendLine("Login Failed with one of the following reasons : " + string.Join(Environment.NewLine, talbeauLoginFailureText)); }
            stopwatch.Stop();
            rowEnumerator = new DataTable().AsEnumerable().GetEnumerator();// It earlier has script value.
            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            return responseData.ToString();
        }

        /// <summary>
        /// Decides whether login worked and stores the answer in LoginSucessFull. An empty
        /// checkElement counts as success; one containing '=' is treated as a locator and handed to
        /// ProcessWaitElement; anything else is text that must appear in the page's visible text.
        /// Any exception counts as failure.
        /// </summary>
        public bool IsLoginSuccess(string checkElement)
        {
            IWebDriver _eventDriver = this.EventDriver;
            Logger4Net.Write(Common.Logging.LogLevel.Trace, "Method Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            bool value = true;
            try
            {
                if (string.IsNullOrEmpty(checkElement))
                {
                    value = true;
                }
                else if (checkElement.Contains("="))
                {
                    value = ProcessWaitElement(_eventDriver, checkElement);
                }
                else
                {
                    int timeOut = 0;
                    // The timeout comes in seconds from SeleniumBrowserTimeOut. An unparsable
                    // setting leaves 0, so the polling loop and the text wait below finish almost
                    // at once.
                    int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeOut);
                    // The polling loop and the text wait share this timeout. The XPath below
                    // matches every element, so FindElement returns the first one in document
                    // order, the root element, whose Text is the whole visible page text; that one
                    // element is re-read on each poll.
                    WebDriverWait wait = new WebDriverWait(_eventDriver, TimeSpan.FromSeconds(timeOut));
                    wait.Timeout = TimeSpan.FromSeconds(timeOut);
                    //Get the visible part of the page
                    var search_text = _eventDriver.FindElement(By.XPath("//*[contains(.,.)]"));
                    // Polls every 500 ms while the page is blank or still shows "Signing". This
                    // loop stops once the configured timeout has passed.
                    Stopwatch signingTimer = Stopwatch.StartNew();
                    while ((string.IsNullOrEmpty(search_text.Text) || search_text.Text.Contains("Signing")) && signingTimer.Elapsed < wait.Timeout)
                    {
                        Thread.Sleep(500);
                    }
                    //Wait for the text present in the page in responsive time, else pick the text immediately
                    if (string.IsNullOrEmpty(search_text.Text) || search_text.Text.Contains("Signing"))
                    {
                        try
                        {
                            // A second wait, up to the full timeout, for checkElement itself; a
                            // timeout is logged, and the final Contains below still decides.
                            // Example: with 30 in the setting, the method can take about 60 s
                            // before it answers.
                            wait.Until(ExpectedConditions.TextToBePresentInElement(search_text, checkElement));
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }

                    }
                    // Case-sensitive substring test on the whole visible text.
                    value = search_text.Text.Contains(checkElement);
                }
                this.LoginSucessFull = value;
            }
            catch (Exception error)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(error);
                value = false;
                this.LoginSucessFull = false;
            }
            Logger4Net.Write(Common.Logging.LogLevel.Trace, "Method Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            return value;
        }

        #region Released Pooling
        /// <summary>
        /// Release current Active Driver to Pool
        /// </summary>
        internal void ReleasePoolingObject()
        {
            // Hands the leased wrapper back to the pool manager. Errors there are logged, so
            // neither Dispose nor the finalizer throws from this step.
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            try
            {
                if (poolingObject != null)
                {
                    SeleniumDriverPoolManager.Instance.ReleasePoolObject(poolingObject);
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Event :{0} '{1}' release to pool", System.Reflection.MethodInfo.GetCurrentMethod().Name, poolingObject.Key));
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }

            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }
        #endregion Released Pooling

        /// <summary>
        /// Writes the current viewport as a JPEG with a new GUID name under TEMP/ScreenShots in the
        /// application directory, creating the folder when it is missing, and posts the file path
        /// as a status message. Window loss is logged and rethrown; other failures, such as disk
        /// errors, are swallowed.
        /// </summary>
        private void SaveScreenShotAsFile(IWebDriver driver)
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            try
            {
                string directory = Path.Combine(Common.Configuration.ConfigurationHelper.AppDirectory, "TEMP", "ScreenShots");
                string file = Path.Combine(directory, Guid.NewGuid().ToString() + ".Jpeg");

                if (!System.IO.File.Exists(file) && !Directory.Exists(directory))
                    System.IO.Directory.CreateDirectory(directory);

                ((ITakesScreenshot)(driver)).GetScreenshot().SaveAsFile(file, ScreenshotImageFormat.Jpeg);
                if (this.CallBackDelegate != null)
                {
                    this.CallBackDelegate(new Common.Events.CustomDelegateArgs { Type = Common.Events.CustomEventArgType.Status, Message = "Captured screenshot saved at " + file });
                }
            }
            catch (NoSuchWindowException nswex)
            {
                Logger4Net.WriteException(nswex);
                throw nswex;
            }
            catch (InvalidOperationException invalidopex)
            {
                Logger4Net.WriteException(invalidopex);
                try
                {
                    string url = driver.Url;
                    throw new Exception(invalidopex.Message);
                }
                catch (InvalidOperationException)
                {
                    throw new NoSuchWindowException();
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }

            }
            catch (Exception)
            {
            }
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Returns the viewport screenshot bytes, or null when the driver is null or every attempt
        /// fails. After a first failure it retries SnapshotRetryCount times, 3 s apart; example: a
        /// count of 2 allows two more attempts and up to 6 s of sleep. An unparsable count means no
        /// retries.
        /// </summary>
        private Byte[] GetScreenshotBinary(IWebDriver driver)
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            Byte[] bytes = null;
            try
            {
                // Reading WindowHandles asks the browser for its windows, so a dead session throws
                // here and goes into the retry path before any screenshot is taken.
                if (driver != null && driver.WindowHandles != null)
                {
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Start Capturing Screenshot"));
                    Screenshot screenshot = ((ITakesScreenshot)(driver)).GetScreenshot();
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("End Capturing Screenshot"));
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Start Reading Screenshot to bytes"));
                    bytes = screenshot.AsByteArray;
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("End Reading Screenshot to bytes"));
                    if (this.CallBackDelegate != null)
                    {
                        this.CallBackDelegate(new Common.Events.CustomDelegateArgs { Type = Common.Events.CustomEventArgType.Status, Message = "Captured screenshot" });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(Common.Logging.LogLevel.Error, "unable to capture screenshot");
                #region retryTimes
                int retryTimes = 0;
                // Reads the retry count fresh from configuration on each failure, so a change to
                // the setting applies to the next capture.
                int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["SnapshotRetryCount"], out retryTimes);
                for (int i = 0; i < retryTimes; i++)
                {
                    Thread.Sleep(3000);
                    Logger4Net.Write(Common.Logging.LogLevel.Error, "Retrying again");
                    try
                    {
                        if (driver != null && driver.WindowHandles != null)
                        {
                            bytes = ((ITakesScreenshot)(driver)).GetScreenshot().AsByteArray;
                            if (this.CallBackDelegate != null)
                            {
                                this.CallBackDelegate(new Common.Events.CustomDelegateArgs { Type = Common.Events.CustomEventArgType.Status, Message = "Captured screenshot on retry" });
                            }
                            // The first non-null capture ends the retries; a retry that throws is
                            // logged, and the loop sleeps again.
                            if (bytes != null)
                                break;
                        }
                    }
                    catch (Exception exp)
                    {
                        Logger4Net.Write(Common.Logging.LogLevel.Error, "Failed again on Retry");
                        Logger4Net.WriteException(exp);
                    }
                }
                #endregion retryTimes
            }
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            return bytes;
        }
        /// <summary>
        /// Stitches a full-page image out of viewport screenshots. The page is cut into
        /// viewport-sized tiles row by row, the window is scrolled from tile to tile, and each tile
        /// is copied into one bitmap. Failures are logged and return null, or return the bitmap as
        /// far as it was drawn when the failure came after the bitmap was created.
        /// </summary>
        public System.Drawing.Bitmap GetEntereScreenshot(IWebDriver _driver)
        {
            System.Drawing.Bitmap bitmap = null;
            try
            {
                //Total page size
                long totalWidth = (long)((IJavaScriptExecutor)_driver).ExecuteScript("return document.body.offsetWidth");
                // ExecuteScript returns integral JavaScript numbers as long; a fractional result
                // fails this cast and ends in the catch.
                long totalHeight = (long)((IJavaScriptExecutor)_driver).ExecuteScript("return  document.body.parentNode.scrollHeight");

                int totalWidthInt = (int)totalWidth;
                int totalHeightInt = (int)totalHeight;

                //Visisble content in page
                long viewportWidth = (long)((IJavaScriptExecutor)_driver).ExecuteScript("return document.body.clientWidth");
                long viewportHeight = (long)((IJavaScriptExecutor)_driver).ExecuteScript("return window.innerHeight");


                int viewportWidthInt = (int)viewportWidth;
                int viewportHeightInt = (int)viewportHeight;

                var rectangles = new List<System.Drawing.Rectangle>();
                // Loop until the totalHeight is reached
                for (int y = 0; y < totalHeightInt; y += viewportHeightInt)
                {
                    // Example: a page of 1000 by 2500 with a viewport of 800 by 1000 gives rows at
                    // y 0, 1000 and 2000 with heights 1000, 1000 and 500. Each row has tiles at x
                    // 0 and 800 with widths 800 and 200, six tiles in all.
                    int newHeight = viewportHeightInt;
                    if (y + viewportHeightInt > totalHeightInt)
                    {
                        newHeight = totalHeightInt - y;
                    }
                    // Loop until the totalWidth is reached
                    for (int x = 0; x < totalWidthInt; x += viewportWidthInt)
                    {
                        int newWidth = viewportWidthInt;
                        // Adjust the Width if it is the last screen
                        if (x + viewportWidthInt > totalWidthInt)
                        {
                            newWidth = totalWidthInt - x;
                        }

                        var currRectangle = new System.Drawing.Rectangle(x, y, newWidth, newHeight);
                        rectangles.Add(currRectangle);
                    }
                }
                // Build the image
                bitmap = new System.Drawing.Bitmap(totalWidthInt, totalHeightInt);

                // Empty marks the first tile, which is captured without scrolling.
                System.Drawing.Rectangle previous = System.Drawing.Rectangle.Empty;

                foreach (var rectangle in rectangles)
                {
                    // Scroll if we are not on the last views.
                    if (previous != System.Drawing.Rectangle.Empty)
                    {
                        // Scrolling by the change in the right and bottom edges keeps the
                        // viewport's bottom-right corner on the tile's corner where the page
                        // allows. In the example, the second tile scrolls by (200, 0) and the
                        // third by (-200, 1000).
                        int xDiff = rectangle.Right - previous.Right;
                        int yDiff = rectangle.Bottom - previous.Bottom;
                        // Scroll
                        ((IJavaScriptExecutor)_driver).ExecuteScript(String.Format("window.scrollBy({0}, {1})", xDiff, yDiff));
                        // Gives the page 200 ms to repaint after scrolling, before the screenshot
                        // is taken.
                        System.Threading.Thread.Sleep(200);
                    }

                    // Take screenshot
                    var screenshot = ((ITakesScreenshot)_driver).GetScreenshot();

                    // Build an Image out of the ScreenContent
                    System.Drawing.Image screenshotImage;
                    using (var memStream = new System.IO.MemoryStream(screenshot.AsByteArray))
                    {
                        // The image is decoded while the stream is open; the screenshot bytes are
                        // then drawn from this image.
                        screenshotImage = System.Drawing.Image.FromStream(memStream);
                    }

                    // Calculate source rectangle
                    var sourceRectangle = new System.Drawing.Rectangle(viewportWidthInt - rectangle.Width, viewportHeightInt - rectangle.Height, rectangle.Width, rectangle.Height);

                    // Copy the image
                    using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        // The tile is cut from the bottom-right of the viewport image. For the
                        // 200-wide tile, the source starts at x 600 of the 800-wide shot, the part
                        // that shows page x 800 to 1000 after the scroll right by 200.
                        graphics.DrawImage(screenshotImage, rectangle, sourceRectangle, System.Drawing.GraphicsUnit.Pixel);
                    }

                    // set previous
                    previous = rectangle;
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }

            return bitmap;
        }

        private void eventDriver_Navigating(object sender, WebDriverNavigationEventArgs e)
        {
            // Only the part of the target URL before '?' is logged, so query strings stay out of
            // the trace log.
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, string.Format("Event : {0}. Navigating to {1}  ", System.Reflection.MethodInfo.GetCurrentMethod().Name, e.Url.Split('?')[0]));
        }
        #region IDisposable Implementation
        /// <summary>
        /// Resets the stopwatch and returns the driver to the pool, logging any failure, then
        /// forces a garbage collection and suppresses the finalizer. The browser is not quit here;
        /// that is left to QuitDriver.
        /// </summary>
        public void Dispose()
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            try
            {
                if (this.stopwatch != null)
                {
                    this.stopwatch.Reset();
                    GC.SuppressFinalize(this.stopwatch);
                }
                // Releasing puts the driver back into the pool; this instance keeps its reference
                // to the wrapper afterwards.
                this.ReleasePoolingObject();
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            GC.Collect();
            GC.SuppressFinalize(this);
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }

        ~AutomationManager()
        {
            // Runs only when Dispose was never called, since Dispose suppresses finalization. It
            // then releases the pooled wrapper from the finalizer thread through Dispose.
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Entry: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            this.Dispose();
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Method Exit: " + System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }
        #endregion

        #endregion

    }
}
