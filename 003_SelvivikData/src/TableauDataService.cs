/*
 * Builds and runs browser automation scripts that sign a pooled browser in to a Tableau server and
 * drive an embedded visualization through functions the page exposes on window. Every script is a
 * table with three columns, Command, Target and Value, with one step per row. The template methods
 * assemble these rows. GenerateApiParams, Generate_InitializationParams and ConstructDashboardUrl
 * work out the view address and the load parameters. The execute methods write the rows as DataSet
 * XML, or pass the table itself, to an AutomationManager, a CefSharp process or an Edge process,
 * block on an AutoResetEvent that the runner signals, and return the runner's ResponseData
 * dictionary. Failures come back as a dictionary with a single "Error" entry, or as null, and are
 * not thrown.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser;
using Selvivik.Controls.Browser.Misc;
using Selvivik.Controls.Browser.Views;
using Selvivik.Controls.EdgeBrowser;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Controls.HeadlessBrowser;
using Selvivik.Controls.HeadlessBrowser.Pooling;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Selvivik.Data
{
    public partial class TableauDataService : IDisposable
    {
        /// <summary>
        /// The body is empty, so this constructor keeps none of its arguments.
        /// </summary>
        public TableauDataService(BIModel tableauConnection, string browserPoolHandles, int browserWidth = 0, int browserHeight = 0)
        {
        }

        /// <summary>
        /// Parameterless constructor with an empty body. Every method shown works from its own
        /// arguments and from shared singletons such as ConfigSharedData, not from instance fields.
        /// </summary>
        public TableauDataService()
        {
        }

        #region Selenium scripts

        /// <summary>
        /// Each read builds a new, empty step table with the columns Command, Target and Value in
        /// that order. Positional calls such as Rows.Add(command, target, value) line up with those
        /// columns. Because every get makes its own table, a caller can fill and return it without
        /// touching any other caller's steps.
        /// </summary>
        public DataTable SeleniumCommandsSchemaStructure
        {
            get
            {
                // The initializer only fixes the three untyped columns; the table itself is
                // discarded once Clone has copied its schema.
                DataTable seleniumCommands = new DataTable()
                {
                    Columns =
                {
                    new DataColumn("Command"),
                    new DataColumn("Target"),
                    new DataColumn("Value")
                }
                };

                // Clone copies the columns but no rows. The returned table belongs to no DataSet,
                // so the execute methods can later attach it to a new DataSet for XML output.
                return seleniumCommands.Clone();
            }
        }

        /// <summary>
        /// Turns any text into a single-quoted JavaScript string literal for the runScript targets.
        /// JsonConvert.ToString escapes the chosen quote character and control characters, so a
        /// sheet named O'Brien becomes 'O\'Brien' and cannot end the literal early. A null value
        /// becomes ''.
        /// </summary>
        internal static string ToScriptString(string value)
        {
            return JsonConvert.ToString(value ?? string.Empty, '\'');
        }

        /// <summary>
        /// Builds the steps that fetch one worksheet's data. It calls window.Viz_GetWorkSheetData
        /// with the sheet name, a story-point index, the data mode and an optional options JSON. It
        /// then waits until window.dataLoaded is true, reads the page log, and posts
        /// window.responseData under the key responseData. The sheet name is first passed through
        /// SeleniumDriverPool.Modify_names.
        /// </summary>
        public DataTable GetWorksheet_Data_VizSteps(BIModel biModel, string workSheetName, bool includeVizLoad, string dataMode, TableauDataOptions options = null)
        {
            var steps = new List<DataRow>();
            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;
            string storyPointIndex = "0";
            int pointIndex = 0;
            // The text parsed here is always the literal "0", so parsing succeeds and the index
            // sent to the page is fixed at "0".
            bool parsed = int.TryParse(storyPointIndex, out pointIndex);
            storyPointIndex = parsed ? storyPointIndex : "0";

            workSheetName = SeleniumDriverPool.Modify_names(workSheetName);
            // With options present, the object is serialized to JSON and that JSON text is quoted
            // again by ToScriptString, so the page receives a JSON string as its fourth argument.
            // Without options that argument is the empty literal ''.
            if (options != null)
            {
                seleniumCommands.Rows.Add("runScript", $"window.Viz_GetWorkSheetData({ToScriptString(workSheetName)},{ToScriptString(storyPointIndex)},{ToScriptString(dataMode)},{ToScriptString(JsonConvert.SerializeObject(options))});", "Downloading data for Worksheet.");
            }
            else
            {
                seleniumCommands.Rows.Add("runScript", $"window.Viz_GetWorkSheetData({ToScriptString(workSheetName)},{ToScriptString(storyPointIndex)},{ToScriptString(dataMode)},'');", "Downloading data for Worksheet.");
            }

            // These three rows depend on their order. runScriptAndWait blocks until dataLoaded
            // reads back as "true", and only after that are the log and the response read. The
            // response therefore reflects the call made in the first row.
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            seleniumCommands.Rows.Add("runScript", "return window.GetCompleteLog();", string.Empty);
            seleniumCommands.Rows.Add("runscriptandpost", "return window.responseData;", "responseData");
            return seleniumCommands;
        }

        /// <summary>
        /// Builds steps that wait for marks and/or filters to be chosen in the page and then read
        /// them from sessionStorage. With both flags the steps wait on window.UserActivityCompleted
        /// and read Marks and Filters. With one flag they wait on that flag's own variable,
        /// MarksSelected or FiltersCaptured. With neither flag only the three reset steps are
        /// returned.
        /// </summary>
        public DataTable PrepareSeleniumSteps(bool marks, bool filters)
        {
            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;

            string tempFilepath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Selvivik.TableauVisualiser", "Visualiser.html");
            StringBuilder resultUrl = new StringBuilder(new Uri(tempFilepath).AbsoluteUri);

            // Both storage clears and the reset of UserActivityCompleted come before any wait, so
            // the waits and reads below see only values set after these steps ran.
            seleniumCommands.Rows.Add("runScript", "window.sessionStorage.clear();", string.Empty);
            seleniumCommands.Rows.Add("runScript", "sessionStorage.clear();", string.Empty);
            seleniumCommands.Rows.Add("runScript", "window.UserActivityCompleted = false;", string.Empty);

            if (marks && filters)
            {
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.UserActivityCompleted;", string.Empty);
                seleniumCommands.Rows.Add("runScript", "return window.sessionStorage.Marks;", "Marks");
                seleniumCommands.Rows.Add("runScript", "return window.sessionStorage.Filters;", "Filters");
            }
            else
            {
                if (marks)
                {
                    seleniumCommands.Rows.Add("runScriptAndWait", "return window.MarksSelected;", string.Empty);
                    // In the marks-only case the whole sessionStorage object is also returned,
                    // under the key SessionStorage, before Marks is read on its own.
                    seleniumCommands.Rows.Add("runScript", "return window.sessionStorage;", "SessionStorage");
                    seleniumCommands.Rows.Add("runScript", "return window.sessionStorage.Marks;", "Marks");
                }
                if (filters)
                {
                    seleniumCommands.Rows.Add("runScriptAndWait", "return window.FiltersCaptured;", string.Empty);
                    seleniumCommands.Rows.Add("runScript", "return window.sessionStorage.Filters;", "Filters");
                }
            }

            return seleniumCommands;
        }

        /// <summary>
        /// Signs a browser from the pool described by browserProperties in to the server and
        /// returns the runner's ResponseData with the session cookies added under "Cookies". The
        /// sign-in URL is opened first. The connection's login scripts run only when the
        /// workgroup_session_id cookie is still missing, followed by a 500 ms pause and another
        /// cookie check. The AutomationManager is disposed when the using block ends.
        /// </summary>
        public object SSO_Login(BIModel biModel, BrowserProperties browserProperties, bool usePooling)
        {
            object transferResult = null;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
            try
            {
                AutomationManager manager = null;
                // The loop repeats only while manager is still null, which happens only when the
                // AutomationManager constructor throws. An InvalidOperationException with the
                // exact message "Pool exhausted" is swallowed and construction is tried again at
                // once, with no delay. Any other exception is logged, becomes an Error result and
                // ends the loop. A pool-exhausted error raised later in the body ends the loop
                // too, because manager is already set, and the result is then null.
                while (manager == null)
                {
                    try
                    {
                        AutoResetEvent waitHandle = new AutoResetEvent(false);
                        int browserTimeout = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                        using (manager = new AutomationManager(browserProperties, waitHandle, null, true))
                        {
                            bool isLoggedIn = IsTableauLoggedIn(manager);
                            Logger4Net.Write(LogLevel.Debug, "Invoking BrowseSigninUrl on pool " + browserProperties.BrowserHandleId);
                            BrowseSigninUrl(biModel, manager, waitHandle);
                            isLoggedIn = IsTableauLoggedIn(manager);
                            if (!isLoggedIn)
                            {
                                Logger4Net.Write(LogLevel.Debug, "Invoking ExecuteConnectionSeleniumScripts on pool " + browserProperties.BrowserHandleId);
                                // FormatLoginScript fills the credential and site placeholders
                                // before these steps run. The 500 ms sleep comes before the cookie
                                // is checked again.
                                ExecuteConnectionSeleniumScripts(biModel, manager, waitHandle);
                                Thread.Sleep(500);
                                isLoggedIn = IsTableauLoggedIn(manager);
                            }

                            // ResponseData is the dictionary the manager filled while running
                            // scripts, and "Cookies" is added to it in place. Add throws when that
                            // key already exists, and the catch turns that into an Error result.
                            Dictionary<string, object> returnObject = manager.ResponseData;
                            List<Cookie> cookies = manager.GetSessionCookies();
                            returnObject.Add("Cookies", cookies);
                            transferResult = returnObject;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);
                            transferResult = new Dictionary<string, object> {
                                { "Error", ex.Message }
                            };
                            break;
                        }
                    };
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0}", MethodBase.GetCurrentMethod().Name));
            return transferResult;
        }

        /// <summary>
        /// Same sign-in sequence as the overload above, but on a manager the caller already holds.
        /// This overload neither creates nor disposes it, so the manager's lifetime stays with the
        /// caller. A null manager falls back to the pooled overload.
        /// </summary>
        public object SSO_Login(BIModel biModel, BrowserProperties browserProperties, bool usePooling, AutomationManager manager)
        {
            if (manager == null)
                return SSO_Login(biModel, browserProperties, usePooling);
            object transferResult = null;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
            try
            {
                // The loop body runs exactly once. The break in the catch leaves it early. A
                // pool-exhausted InvalidOperationException just ends the single pass, leaving the
                // result null.
                for (bool attempted = false; !attempted; attempted = true)
                {
                    try
                    {
                        AutoResetEvent waitHandle = new AutoResetEvent(false);
                        int browserTimeout = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);

                      bool  isLoggedIn = IsTableauLoggedIn(manager);
                            Logger4Net.Write(LogLevel.Info, "Invoking BrowseSigninUrl on pool " + browserProperties.BrowserHandleId);
                            BrowseSigninUrl(biModel, manager, waitHandle);
                            isLoggedIn = IsTableauLoggedIn(manager);
                            if (!isLoggedIn)
                            {
                                Logger4Net.Write(LogLevel.Debug, "Invoking ExecuteConnectionSeleniumScripts on pool " + browserProperties.BrowserHandleId);
                                ExecuteConnectionSeleniumScripts(biModel, manager, waitHandle);
                                Thread.Sleep(500);
                                isLoggedIn = IsTableauLoggedIn(manager);
                            }

                            Dictionary<string, object> returnObject = manager.ResponseData;
                            List<Cookie> cookies = manager.GetSessionCookies();
                            returnObject.Add("Cookies", cookies);
                            transferResult = returnObject;
                        
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);
                            transferResult = new Dictionary<string, object> {
                                { "Error", ex.Message }
                            };
                            break;
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0}", MethodBase.GetCurrentMethod().Name));
            return transferResult;
        }
        /// <summary>
        /// Opens a pooled browser, loads the view through the page's InitializeViz and reads the
        /// sheet list into the response. Story points call Get_StoryPointWorksheets with the story
        /// name taken from biModel.Tag. Other views call Get_WorkbookSheetsList and
        /// Get_CustomViews, which fill the WorkSheetsList and CustomViewsList entries. Failures
        /// leave the result null; this method returns no Error entry.
        /// </summary>
        public object GetWorkSheetsFromViz(BIModel biModel, BrowserProperties seleniumBrowserProperties)
        {
            object transferResult = null;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} ", MethodBase.GetCurrentMethod().Name));
            try
            {
                AutomationManager manager = null;
                while (manager == null)
                {
                    try
                    {
                        AutoResetEvent waitHandle = new AutoResetEvent(false);
                        int browserTimeout = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                        using (manager = new AutomationManager(seleniumBrowserProperties, waitHandle, null, true))
                        {

                            ConstructDashboardUrl(biModel);
                            // Example: a browser of height 800 and width 1200 gives
                            // "size=800,1200". GenerateApiParams has no case for size, so the pair
                            // goes straight after the "?" of the view address, giving
                            // "<view>?size=800,1200".
                            string sheetParameters = $"size={seleniumBrowserProperties.Height},{seleniumBrowserProperties.Width}";
                            ApiParameters apiParameters = this.GenerateApiParams(biModel, sheetParameters);
                            /*   
                              *  Step - 1 -> Load Visualization and verify
                              *  Step - 2 -> Get Workbook / StoryPoint Name
                              *  Step - 3 -> Get all the worksheets from the Visualization.
                            */
                            DataTable vizAutomationSteps = biModel.Selenium_Scripts.Clone();
                            // Cloning the connection's script table copies only its columns, so
                            // these steps start empty but match the login script schema. The load
                            // sequence waits for vizLoadComplete, checks isVizInteractive and
                            // waits for dataLoaded. It then clears sessionStorage, so the
                            // Worksheets value read afterwards comes from this run.
                            vizAutomationSteps.Rows.Add("runScript", "window.InitializeViz();", "Initialising Visualization.");
                            vizAutomationSteps.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
                            vizAutomationSteps.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
                            vizAutomationSteps.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
                            vizAutomationSteps.Rows.Add("runScript", "window.sessionStorage.clear();", string.Empty);
                            vizAutomationSteps.Rows.Add("runScript", "sessionStorage.clear();", string.Empty);
                            // The type string is compared exactly, so only the lower-case
                            // "storypoint" takes the story-point branch; every other value uses
                            // the workbook branch.
                            if (biModel.Type == "storypoint")
                            {
                                vizAutomationSteps.Rows.Add("runScript", "window.Get_StoryPointWorksheets(" + ToScriptString(biModel.Tag?.ToString()) + ");", "Reading Worksheets List.");
                                vizAutomationSteps.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
                                vizAutomationSteps.Rows.Add("runScript", "return sessionStorage.Worksheets;", "WorkSheetsList");
                            }
                            else
                            {
                                vizAutomationSteps.Rows.Add("runScript", "window.Get_WorkbookSheetsList('');", "Reading Worksheets List.");
                                vizAutomationSteps.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
                                vizAutomationSteps.Rows.Add("runScript", "return sessionStorage.Worksheets;", "WorkSheetsList");

                                vizAutomationSteps.Rows.Add("runScript", "window.Get_CustomViews();", "Reading Custom Views");
                                vizAutomationSteps.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
                                vizAutomationSteps.Rows.Add("runScript", "return sessionStorage.CustomViews;", "CustomViewsList");
                            }

                            TableauJSApiManager jsAPIManager = new TableauJSApiManager();
                            string jsalert = jsAPIManager.AddApiParameters(apiParameters, vizAutomationSteps.Select(), true);
                            // AddApiParameters returns the script text that is both saved and
                            // executed. Reset clears any earlier signal so that WaitOne below
                            // waits for the manager to signal the end of this run.
                            waitHandle.Reset();
                            Save_RunScript(jsalert);

                            
                            manager.Execute_Script(jsalert);
                                waitHandle.WaitOne();

                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);
                            break;
                        }
                    }
                }
                transferResult = (Dictionary<string, object>)manager.ResponseData;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0} .", MethodBase.GetCurrentMethod().Name));
            return transferResult;
        }

        /// <summary>
        /// Like GetWorkSheetsFromViz, but it builds its own manager from the connection's id, user,
        /// browser, timeout setting, pooling flag and mapping, and signs in first. The view is
        /// loaded only when the session cookie is present afterwards. Otherwise the response comes
        /// back without sheet lists. Errors other than a pool-exhausted constructor failure become
        /// an Error dictionary.
        /// </summary>
        public object GetSheetsFromViz(BIModel biModel, int timeOut, bool usePooling)
        {
            object transferResult = null;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
            try
            {
                AutomationManager manager = null;
                while (manager == null)
                {
                    try
                    {
                        AutoResetEvent waitHandle = new AutoResetEvent(false);
                        int browserTimeout = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);

                        // The stopwatch times only the constructor call that obtains the browser
                        // instance. That time is logged in seconds and not returned.
                        Stopwatch stopwatch = new Stopwatch();
                        stopwatch.Start();

                        // The pool key is "<Id>_<ActualUserName>", the same string that
                        // ExecuteSeleniumSteps clears when a driver goes stale.
                        using (manager = new AutomationManager($"{biModel.Id}_{biModel.ActualUserName}", biModel.SelectedBrowser, browserTimeout, usePooling, waitHandle, biModel.Mapping))
                        {
                            // Make a call to BrowseSigninUrl with login Urls and Check if the login cookie is present
                            stopwatch.Stop();
                            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "time taken to get browser instance : " + stopwatch.Elapsed.TotalSeconds);
                            BrowseSigninUrl(biModel, manager, waitHandle);
                            // BrowseSigninUrl has already blocked until its page open finished, so
                            // the cookie read here reflects that navigation.
                            bool isLoggedIn = IsTableauLoggedIn(manager);

                            // If the login cookie is not present then run login scripts in the Login Url
                            if (!isLoggedIn)
                            {
                                ExecuteConnectionSeleniumScripts(biModel, manager, waitHandle);
                                Thread.Sleep(500);
                                isLoggedIn = IsTableauLoggedIn(manager);
                            }

                            if (isLoggedIn)
                            {
                                // Once the login cookie is present then load the visualization and execute scripts
                                string dashBoardUrl = ConstructDashboardUrl(biModel);
                                DataTable vizAutomationSteps = biModel.Selenium_Scripts.Clone();
                                // These load steps match GetWorkSheetsFromViz, except that only
                                // window.sessionStorage.clear() runs before the sheet list is
                                // read.
                                vizAutomationSteps.Rows.Add("runScript", "window.InitializeViz();", "Initialising Visualization.");
                                vizAutomationSteps.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
                                vizAutomationSteps.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
                                vizAutomationSteps.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
                                vizAutomationSteps.Rows.Add("runScript", "window.sessionStorage.clear();", string.Empty);
                                if (biModel.Type == "storypoint")
                                {
                                    vizAutomationSteps.Rows.Add("runScript", "window.Get_StoryPointWorksheets(" + ToScriptString(biModel.Tag?.ToString()) + ");", "Reading Worksheets List.");
                                    vizAutomationSteps.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
                                    vizAutomationSteps.Rows.Add("runScript", "return sessionStorage.Worksheets;", "WorkSheetsList");
                                }
                                else
                                {
                                    vizAutomationSteps.Rows.Add("runScript", "window.Get_WorkbookSheetsList('');", "Reading Worksheets List.");
                                    vizAutomationSteps.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
                                    vizAutomationSteps.Rows.Add("runScript", "return sessionStorage.Worksheets;", "WorkSheetsList");

                                    vizAutomationSteps.Rows.Add("runScript", "window.Get_CustomViews();", "Reading Custom Views");
                                    vizAutomationSteps.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
                                    vizAutomationSteps.Rows.Add("runScript", "return sessionStorage.CustomViews;", "CustomViewsList");
                                }

                                TableauJSApiManager jsAPIManager = new TableauJSApiManager();
                                // The API parameters are built directly from the view address,
                                // with fixed remaining arguments and ResponseData.None, so no
                                // sheet-parameter string is parsed for this call.
                                string jsalert = jsAPIManager.AddApiParameters(new ApiParameters(dashBoardUrl, "", 1000, false, ResponseData.None), vizAutomationSteps.Select(), true);
                                waitHandle.Reset();
                                Save_RunScript(jsalert);
                                manager.Execute_Script(jsalert);

                                waitHandle.WaitOne();
                            }
                            // The response is read inside the using block whether or not the view
                            // was loaded. When sign-in failed it holds only what the sign-in steps
                            // produced.
                            transferResult = (Dictionary<string, object>)manager.ResponseData;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);
                            transferResult = new Dictionary<string, object> {
                                { "Error", ex.Message }
                                };
                            break;
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0}", MethodBase.GetCurrentMethod().Name));
            return transferResult;
        }

        /// <summary>
        /// Reports whether the browser holds a usable workgroup_session_id cookie. After trimming,
        /// the value must not be the text null or two double quotes, and it must not be empty once
        /// surrounding double quotes are removed. Example: "abc" in quotes passes, while "" in
        /// quotes, null, or a missing cookie gives false. Any exception while reading cookies is
        /// logged and treated as not signed in.
        /// </summary>
        public bool IsTableauLoggedIn(AutomationManager manager)
        {
            bool returnValue = false;
            try
            {
                List<Cookie> cookies = manager.GetSessionCookies();

                // Only the first cookie with this exact, case-sensitive name is considered.
                Cookie cookieTableau = cookies.Where(x => x.Name == "workgroup_session_id").FirstOrDefault();
                if (cookieTableau != null && !cookieTableau.Value.Trim().Equals("null") && !cookieTableau.Value.Trim().Equals(@"""""") && !String.IsNullOrEmpty(cookieTableau.Value.Trim(new char[] { '"' })))
                {
                    returnValue = true;
                }
                // This condition is the exact complement of the first, so it sets false only in
                // the cases the first one rejected and never overturns a true result.
                if (cookieTableau == null || (cookieTableau != null && cookieTableau.Value.Trim().Equals("null")) || (cookieTableau != null && cookieTableau.Value.Trim().Equals(@"""""")) || (cookieTableau != null && String.IsNullOrEmpty(cookieTableau.Value.Trim(new char[] { '"' }))))
                {
                    returnValue = false;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Opens a manager for the given browser properties and scans every cookie for a
        /// workgroup_session_id whose value is not empty after double quotes are trimmed. Unlike
        /// the other overload, a value consisting of the text null counts as signed in here. Any
        /// failure that escapes the retry logic is logged, and the method returns false.
        /// </summary>
        public bool IsTableauLoggedIn(BIModel biModel, BrowserProperties seleniumBrowserProperties)
        {
            bool returnValue = false;
            try
            {
                AutoResetEvent waitHandle = new AutoResetEvent(false);
                int browserTimeout = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                AutomationManager manager = null;
                bool retried = false;
                while (manager == null)
                {
                    try
                    {
                        using (manager = new AutomationManager(seleniumBrowserProperties, waitHandle, null, true))
                        {
                            List<Cookie> cookies = manager.GetSessionCookies();
                            foreach (var cookie in cookies)
                            {
                                if (cookie.Name == "workgroup_session_id")
                                {
                                    if (!String.IsNullOrEmpty(cookie.Value.Trim(new char[] { '"' })))
                                    {
                                        returnValue = true;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // if there is any exception clear pool and try again once.
                        SeleniumDriverPoolManager.Instance.ClearPool(seleniumBrowserProperties.BrowserHandleId);
                        // Each failure clears the pool for the handle. The first failure sets
                        // retried and loops again. The second failure breaks out, so at most two
                        // constructions are tried. The retry happens only when the constructor
                        // itself threw; otherwise manager is already set and the loop ends.
                        if (retried)
                        {
                            break;
                        }
                        retried = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return returnValue;
        }

        /// <summary>
        /// Returns whether the view is loaded and interactive by delegating to IsVizLoaded. The
        /// unconditional break makes the loop body run once, so nothing is retried. Exceptions are
        /// logged and give false.
        /// </summary>
        public bool IsTableau_VizualisationLoaded(BIModel biModel, BrowserProperties seleniumBrowserProperties)
        {
            bool returnValue = false;
            try
            {
                AutoResetEvent waitHandle = new AutoResetEvent(false);
                int browserTimeout = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                AutomationManager manager = null;
                while (manager == null)
                {
                    try
                    {
                        returnValue = this.IsVizLoaded(manager, seleniumBrowserProperties);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        returnValue = false;
                    }
                    break;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Checks, in one script run, that the page title is "Selvivik Embed" and that
        /// vizLoadComplete and isVizInteractive are true. The result is true only when all three
        /// read back as "true" in any letter case. The manager argument is replaced by a new
        /// AutomationManager built from the browser properties, and that manager is disposed before
        /// returning. A missing TitleEquals key makes the indexer throw to the caller.
        /// </summary>
        private bool IsVizLoaded(AutomationManager manager, BrowserProperties seleniumBrowserProperties)
        {
            bool vizLoaded = false;
            AutoResetEvent waitHandle = new AutoResetEvent(false);
            using (manager = new AutomationManager(seleniumBrowserProperties, waitHandle, null, true))
            {
                DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;
                // Each runScript row stores its return value in the response under the name given
                // in the Value column, which is how TitleEquals, IsLoaded and IsInteractive are
                // looked up below.
                seleniumCommands.Rows.Add("runScript", "return (document.title == 'Selvivik Embed')", "TitleEquals");
                seleniumCommands.Rows.Add("runScript", "return window.vizLoadComplete;", "IsLoaded");
                seleniumCommands.Rows.Add("runScript", "return window.isVizInteractive;", "IsInteractive");
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
                seleniumCommands.Rows.Add("runScript", "return window.activeSheet.getName();", "CurrentView");
                string scriptsToExecute = string.Empty;
                using (StringWriter stream = new StringWriter())
                {
                    // The table is joined to a new DataSet and written as XML, the script format
                    // Execute_Script receives here. A DataTable can belong to only one DataSet, so
                    // each call needs the new table that SeleniumCommandsSchemaStructure supplies.
                    new DataSet { Tables = { seleniumCommands } }.WriteXml(stream);
                    scriptsToExecute = stream.ToString();
                }
                // Reset clears any leftover signal so that WaitOne waits for this script to
                // finish.
                waitHandle.Reset();
                Save_RunScript(scriptsToExecute);
                manager.Execute_Script(scriptsToExecute);
                waitHandle.WaitOne();
                var responseData = manager.ResponseData;

                if (responseData["TitleEquals"].ToString().ToLower() == "true")
                {
                    // TryGetValue sets the out value to null when the key is absent, so the null
                    // checks below treat a missing entry as not loaded.
                    object vizLoadStatus = string.Empty;
                    responseData.TryGetValue("IsLoaded", out vizLoadStatus);
                    if (vizLoadStatus != null && vizLoadStatus.ToString().ToLower() == "true")
                    {
                        object vizInteract = string.Empty;
                        responseData.TryGetValue("IsInteractive", out vizInteract);
                        if (vizInteract != null && vizInteract.ToString().ToLower() == "true")
                        {
                            vizLoaded = true;
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Warn, "Vizualisation Load failed");
                        }
                    }
                }
                else
                {
                    Logger4Net.Write(LogLevel.Warn, "Browser title assert failed.");
                }
            }
            return vizLoaded;
        }


        /// <summary>
        /// Returns the active sheet's name from window.activeSheet.getName(). It returns an empty
        /// string when the view is not loaded, when the entry is missing, or when an error occurs
        /// other than a pool-exhausted constructor failure. The load check runs first through
        /// IsVizLoaded, which opens a second manager for the same browser properties while this one
        /// is still held.
        /// </summary>
        public string GetCurrentViewName(BIModel biModel, BrowserProperties seleniumBrowserProperties)
        {
            string viewName = string.Empty;
            try
            {
                AutoResetEvent waitHandle = new AutoResetEvent(false);
                int browserTimeout = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                AutomationManager manager = null;
                while (manager == null)
                {
                    try
                    {
                        using (manager = new AutomationManager(seleniumBrowserProperties, waitHandle, null, true))
                        {
                            bool vizLoaded = IsVizLoaded(manager, seleniumBrowserProperties);
                            if (vizLoaded)
                            {
                                DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;
                                seleniumCommands.Rows.Add("runScript", "return window.activeSheet.getName();", "CurrentView");
                                string scriptsToExecute = string.Empty;
                                using (StringWriter stream = new StringWriter())
                                {
                                    new DataSet { Tables = { seleniumCommands } }.WriteXml(stream);
                                    scriptsToExecute = stream.ToString();
                                }
                                // The name is read in a second script run, after the load check
                                // has finished, on the manager this method opened.
                                waitHandle.Reset();
                                Save_RunScript(scriptsToExecute);
                                manager.Execute_Script(scriptsToExecute);
                                waitHandle.WaitOne();
                                object currentViewName = string.Empty;
                                // The cast expects ResponseData to be a Dictionary<string,
                                // object>. CurrentView holds whatever the page returned, converted
                                // with ToString.
                                Dictionary<string, object> responseData = (Dictionary<string, object>)manager.ResponseData;
                                responseData.TryGetValue("CurrentView", out currentViewName);
                                if (currentViewName != null)
                                {
                                    viewName = currentViewName.ToString();
                                }
                            }
                            else
                            {
                                Logger4Net.Write(LogLevel.Error, "Vizualisation Not Loaded.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return viewName;
        }

        /// <summary>
        /// Loads a view with sheet parameters and optional extra steps, then returns the manager's
        /// response with a LoginDuration entry. With pooling, the browser signs in first: sign-in
        /// URL, then login scripts if the session cookie is missing. Without pooling, sign-in is
        /// assumed, and the login rows are put in front of the view script so one run does both. A
        /// callback, when given, hears about sign-in and about the view load.
        /// </summary>
        public object GetSheetDataFromViz(BIModel biModel, string sheetParameters, DataTable vizAutomationSteps, bool usePooling, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            object transferResult = null;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} . parameters={1}", MethodBase.GetCurrentMethod().Name, sheetParameters));
            try
            {
                AutoResetEvent waitHandle = new AutoResetEvent(false);
                int browserTimeout = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                AutomationManager manager = null;
                while (manager == null)
                {
                    try
                    {
                        Stopwatch stopWatch = new Stopwatch();
                        stopWatch.Start();
                        // Passing CallBackDelegate to the manager lets it report progress while
                        // scripts run. The false argument sits before it, in the same position as
                        // in ExecuteSeleniumSteps.
                        using (manager = new AutomationManager($"{biModel.Id}_{biModel.ActualUserName}", biModel.SelectedBrowser, browserTimeout, usePooling, waitHandle, biModel.Mapping, false, CallBackDelegate))
                        {
                            bool isLoggedIn;
                            if (usePooling)
                            {
                            // Make a call to BrowseSigninUrl with login Urls and Check if the login cookie is present
                            BrowseSigninUrl(biModel, manager, waitHandle);
                                isLoggedIn = IsTableauLoggedIn(manager);

                                // If the login cookie is not present then run login scripts in the Login Url
                                if (!isLoggedIn)
                                {
                                    if (CallBackDelegate != null)
                                        CallBackDelegate(new CustomDelegateArgs { Type = CustomEventArgType.Events, Message = "Signing in to " + biModel.Url });
                                    ExecuteConnectionSeleniumScripts(biModel, manager, waitHandle);
                                    isLoggedIn = IsTableauLoggedIn(manager);
                                }
                            }
                            else
                            {
                                isLoggedIn = true;
                            }

                            stopWatch.Stop();
                            if (isLoggedIn)
                            {
                                ApiParameters apiParameters = this.GenerateApiParams(biModel, sheetParameters);
                                // A null step table is allowed and is passed on as null rows.
                                DataRow[] vizAutomationRows = vizAutomationSteps != null ? vizAutomationSteps.Select() : null;
                                TableauJSApiManager jsAPIManager = new TableauJSApiManager();
                                string jsalert = jsAPIManager.AddApiParameters(apiParameters, vizAutomationRows, true);
                                // The script is saved before any login rows are merged in, so the
                                // saved file holds only the view steps.
                                Save_RunScript(jsalert);
                                
                                if (!usePooling)
                                {
                                    // Without pooling, the login and view steps run as one script.
                                    // The view XML is parsed back into a DataSet, and its first
                                    // table's rows are merged after the login rows; Merge appends
                                    // them because these tables have no primary key. The combined
                                    // table, named "script", is then written back out as the new
                                    // jsalert.
                                    DataTable loginScript = FormatLoginScript(biModel);
                                    DataSet vizScriptDataset = new DataSet();
                                    DataTable dataTable = new DataTable();
                                    using (StringReader stream = new StringReader(jsalert))
                                    {
                                        vizScriptDataset.ReadXml(stream);
                                    }

                                    // Tables[0] expects the parsed XML to contain at least one
                                    // table. If it has none, the index throws and the catch
                                    // returns an Error result.
                                    loginScript.Merge(vizScriptDataset.Tables[0]);
                                    using (StringWriter stream = new StringWriter())
                                    {
                                        vizScriptDataset = new DataSet();
                                        vizScriptDataset.Tables.Add(loginScript);
                                        vizScriptDataset.WriteXml(stream);
                                        jsalert = stream.ToString();
                                    }
                                }
                                waitHandle.Reset();

                                // The callback is told which sheet parameters are being loaded
                                // just before the script starts, after any login merge is done.
                                if (CallBackDelegate != null)
                                    CallBackDelegate(new CustomDelegateArgs { Type = CustomEventArgType.Events, Message = "Loading Vizualisation " + sheetParameters });

                                manager.Execute_Script(jsalert);
                                waitHandle.WaitOne();
                            }
                            // stopWatch is never null here, so LoginDuration is always added. It
                            // covers construction, sign-in and script preparation up to the Stop
                            // call before the view loads. Add throws when the key already exists,
                            // which produces an Error result.
                            if (stopWatch != null)
                            ((Dictionary<string, object>)manager.ResponseData).Add("LoginDuration", stopWatch.Elapsed);

                            transferResult = (Dictionary<string, object>)manager.ResponseData;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);

                            transferResult = new Dictionary<string, object> {
                                { "Error", ex.Message }
                                };
                            break;
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0} .", MethodBase.GetCurrentMethod().Name));
            return transferResult;
        }

        /// <summary>
        /// Same flow as GetSheetDataFromViz, but it takes the browser from the single shared pool
        /// selected by browserProperties (useSinglePool: true) and passes the callback to the
        /// manager. With usePooling false, sign-in is assumed and the login rows are merged in
        /// front of the view steps.
        /// </summary>
        public object ExecuteSeleniumScripts_SingleInstance(BIModel biModel,BrowserProperties browserProperties, string sheetParameters, DataTable vizAutomationSteps, bool usePooling = true, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            object transferResult = null;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} . parameters={1}", MethodBase.GetCurrentMethod().Name, sheetParameters));
            try
            {
                AutoResetEvent waitHandle = new AutoResetEvent(false);
                int browserTimeout = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                AutomationManager manager = null;
                while (manager == null)
                {
                    try
                    {
                        Stopwatch stopWatch = new Stopwatch();
                        stopWatch.Start();
                        using (manager = new AutomationManager(browserProperties, waitHandle, CallBackDelegate, useSinglePool: true))
                        {
                            bool isLoggedIn;
                            if (usePooling)
                            {
                                // Make a call to BrowseSigninUrl with login Urls and Check if the login cookie is present
                                BrowseSigninUrl(biModel, manager, waitHandle);
                                isLoggedIn = IsTableauLoggedIn(manager);

                                // If the login cookie is not present then run login scripts in the Login Url
                                if (!isLoggedIn)
                                {
                                    if (CallBackDelegate != null)
                                        CallBackDelegate(new CustomDelegateArgs { Type = CustomEventArgType.Events, Message = "Signing in to " + biModel.Url });
                                    ExecuteConnectionSeleniumScripts(biModel, manager, waitHandle, CallBackDelegate);
                                    isLoggedIn = IsTableauLoggedIn(manager);
                                    // The stopwatch is stopped only when login scripts had to run.
                                    // When the first cookie check passes, it is still running when
                                    // LoginDuration is read below, so that figure then also covers
                                    // the view load.
                                    stopWatch.Stop();
                                }
                            }
                            else
                            {
                                isLoggedIn = true;
                            }

                            if (isLoggedIn)
                            {
                                ApiParameters apiParameters = this.GenerateApiParams(biModel, sheetParameters);
                                DataRow[] vizAutomationRows = vizAutomationSteps != null ? vizAutomationSteps.Select() : null;
                                TableauJSApiManager jsAPIManager = new TableauJSApiManager();
                                string jsalert = jsAPIManager.AddApiParameters(apiParameters, vizAutomationRows, true);
                                Save_RunScript(jsalert);

                                if (!usePooling)
                                {
                                    DataTable loginScript = FormatLoginScript(biModel);
                                    DataSet vizScriptDataset = new DataSet();
                                    DataTable dataTable = new DataTable();
                                    using (StringReader stream = new StringReader(jsalert))
                                    {
                                        vizScriptDataset.ReadXml(stream);
                                    }

                                    loginScript.Merge(vizScriptDataset.Tables[0]);
                                    using (StringWriter stream = new StringWriter())
                                    {
                                        vizScriptDataset = new DataSet();
                                        vizScriptDataset.Tables.Add(loginScript);
                                        vizScriptDataset.WriteXml(stream);
                                        jsalert = stream.ToString();
                                    }
                                }
                                waitHandle.Reset();

                                if (CallBackDelegate != null)
                                    CallBackDelegate(new CustomDelegateArgs { Type = CustomEventArgType.Events, Message = "Loading Vizualisation " + sheetParameters });

                                manager.Execute_Script(jsalert);
                                waitHandle.WaitOne();
                            }
                            if (stopWatch != null)
                                ((Dictionary<string, object>)manager.ResponseData).Add("LoginDuration", stopWatch.Elapsed);

                            // The dictionary returned is the manager's own ResponseData object,
                            // including the LoginDuration entry added just above.
                            transferResult = (Dictionary<string, object>)manager.ResponseData;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);

                            transferResult = new Dictionary<string, object> {
                                { "Error", ex.Message }
                                };
                            break;
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0} .", MethodBase.GetCurrentMethod().Name));
            return transferResult;
        }

        /// <summary>
        /// Writes each script to a new file, named with a GUID and ending in .xml, in a TEMP folder
        /// under the application directory, and creates the folder when it is missing. The text
        /// must be well-formed XML. LoadXml failures and IO errors are only logged. The method is
        /// async void with no await, so it runs to completion before the caller continues.
        /// </summary>
        static async void Save_RunScript(string apiData)
        {
            bool save = true;
            if (save)
            {
                try
                {
                    string filePath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");

                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }
                    XmlDocument xmlDoc = new XmlDocument();
                    // Loading through XmlDocument checks that the text is XML before anything is
                    // written; text that is not XML never creates a file.
                    xmlDoc.LoadXml(apiData);
                    // A new GUID per call gives every saved script its own file name, so no
                    // earlier file is overwritten.
                    string xmlPath = Path.Combine(filePath, System.Guid.NewGuid().ToString() + ".xml");
                    xmlDoc.Save(xmlPath);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        public object GetSheet_Filters()
        {
            object transferResult = null;

            return transferResult;
        }

        /// <summary>
        /// Opens the connection's entry page and waits for the run to finish. Without a content
        /// URL, the step is a plain open of Additional_url, or of Url when that is empty, with
        /// "/signin" replaced by "/" (for example ".../signin" becomes ".../"). With a content URL,
        /// the first step row that TableauJSApiManager builds for the view parameters is used
        /// instead. urlParameters defaults to "", which GenerateApiParams turns into the bare view
        /// address.
        /// </summary>
        private void BrowseSigninUrl(BIModel biModel, AutomationManager manager, AutoResetEvent waitHandle, string urlParameters = "")
        {
            DataSet dataSet = new DataSet();
            DataTable vizAutomationSteps = biModel.Selenium_Scripts.Clone();
            var url = string.IsNullOrEmpty(biModel.Additional_url) ? biModel.Url : biModel.Additional_url;
            if (string.IsNullOrEmpty(biModel.tableau_content_url))
            {
                vizAutomationSteps.Rows.Add("open", url.Replace("/signin", "/"), "");
            }
            else
            {
                ApiParameters apiParameters = this.GenerateApiParams(biModel, urlParameters);
                TableauJSApiManager jsAPIManager = new TableauJSApiManager();
                jsAPIManager.AddApiParameters(apiParameters, null, true);
                // Only row 0 of the generated table is used. Its second column is logged, and the
                // whole row is copied by value through ItemArray, because a DataRow cannot belong
                // to two tables.
                string jsalert = jsAPIManager.dataTable.Rows[0][1].ToString();
                Logger4Net.Write(LogLevel.Debug, "BrowseSigninUrl : " + jsalert);
                vizAutomationSteps.Rows.Add(jsAPIManager.dataTable.Rows[0].ItemArray);
            }
            // This DataSet holds only the single open step, so the XML written below contains one
            // row.
            dataSet.Tables.Add(vizAutomationSteps);
            using (StringWriter stream = new StringWriter())
            {
                dataSet.WriteXml(stream);
                manager.Execute_Script(stream.ToString());
            }
            // WaitOne blocks until the manager sets the event for this run.
            waitHandle.WaitOne();
        }

        /// <summary>
        /// Runs the connection's login steps as one XML script, after FormatLoginScript has filled
        /// the credential and site placeholders, and blocks until the manager signals completion.
        /// The event is reset before execution, so a signal left from earlier cannot end the wait
        /// early.
        /// </summary>
        private void ExecuteConnectionSeleniumScripts(BIModel biModel, AutomationManager manager, AutoResetEvent waitHandle, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            DataTable formattedScriptsTable = FormatLoginScript(biModel);

            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(formattedScriptsTable);

            using (StringWriter stream = new StringWriter())
            {
                dataSet.WriteXml(stream);
                waitHandle.Reset();
                manager.Execute_Script(stream.ToString());
            }
            waitHandle.WaitOne();
        }

        /// <summary>
        /// Produces the login step table, named "script", with placeholders replaced. The
        /// connection's own scripts are copied together with their rows. When that copy has no rows
        /// or columns, the scripts of the first tree node's child with the same Id are used
        /// instead. A leading Status or SystemGenerated row is dropped, placeholders are resolved
        /// row by row, and the first remaining row's Target becomes an absolute login URL. Any
        /// exception is rethrown to the caller.
        /// </summary>
        private DataTable FormatLoginScript(BIModel biModel)
        {
            DataTable formattedScriptsTable = null;
            try
            {
                // Copy, unlike Clone, brings the rows as well, so the replacements below change
                // only this copy and leave biModel.Selenium_Scripts as it was.
                formattedScriptsTable = biModel.Selenium_Scripts.Copy();

                if (formattedScriptsTable.Rows.Count == 0 || formattedScriptsTable.Columns.Count == 0)
                {
                    // FirstOrDefault on an empty tree collection returns null, and reading
                    // Children then throws; the rethrow below passes that exception to the caller.
                    var list = TreeModelData.Instance.Collection.FirstOrDefault().Children;
                    var newConnectionModel = list.Where(c => c.Id == biModel.Id).FirstOrDefault();
                    if (newConnectionModel != null)
                    {
                        formattedScriptsTable = newConnectionModel.Selenium_Scripts.Copy();
                    }
                }

                // The table name "script" becomes the element name of each row when the table is
                // written as XML.
                formattedScriptsTable.TableName = "script";

                // Only the first row is checked for a Status command or a SystemGenerated target,
                // ignoring case. After that row is removed, row points at the new first row, which
                // is the one later turned into the login URL. An empty table makes Rows[0] throw.
                DataRow row = formattedScriptsTable.Rows[0];
                if (row["Command"].ToString().Equals("Status", StringComparison.InvariantCultureIgnoreCase) || row["Target"].ToString().Equals("SystemGenerated", StringComparison.InvariantCultureIgnoreCase))
                {
                    formattedScriptsTable.Rows.Remove(row);
                    formattedScriptsTable.AcceptChanges();
                    row = formattedScriptsTable.Rows[0];
                }

                foreach (DataRow command in formattedScriptsTable.Rows)
                {
                    // A placeholder must be the whole Value, ignoring case and surrounding spaces;
                    // text such as "user {USERNAME}" stays as it is. Example: " {password} "
                    // becomes biModel.Password, or biModel.SSO_Password when the credential type
                    // is Custom.
                    var commandStatement = command["Value"].ToString();
                    // Only the Custom branch differs: it fills {USERNAME} and {PASSWORD} from the
                    // SSO_ fields, while Prompt, Current and any other type use UserName and
                    // Password. In every branch {LOGINUSERNAME}, {LOGINPASSWORD} and {LOGINEMAIL}
                    // come from the shared login credentials, and {CMS} from Bi_namespace.
                    if (biModel.SSO_credential_type == BICustomSSOCredentials.Prompt)
                    {
                        //use prompt username password
                        if (commandStatement.ToUpper().Trim() == "{USERNAME}")
                        {
                            command["Value"] = biModel.UserName;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{PASSWORD}")
                        {
                            command["Value"] = biModel.Password;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{LOGINUSERNAME}")
                        {
                            command["Value"] = TreeModelData.Instance.LoginCredentials.LoginUserName;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{LOGINPASSWORD}")
                        {
                            command["Value"] = TreeModelData.Instance.LoginCredentials.LoginPassword;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{CMS}")
                        {
                            command["Value"] = biModel.Bi_namespace;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{LOGINEMAIL}")
                        {
                            command["Value"] = TreeModelData.Instance.LoginCredentials.MailAddress;
                        }
                    }
                    else if (biModel.SSO_credential_type == BICustomSSOCredentials.Custom)
                    {
                        //use given username password
                        if (commandStatement.ToUpper().Trim() == "{USERNAME}")
                        {
                            command["Value"] = biModel.SSO_UserName;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{PASSWORD}")
                        {
                            command["Value"] = biModel.SSO_Password;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{LOGINUSERNAME}")
                        {
                            command["Value"] = TreeModelData.Instance.LoginCredentials.LoginUserName;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{LOGINPASSWORD}")
                        {
                            command["Value"] = TreeModelData.Instance.LoginCredentials.LoginPassword;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{CMS}")
                        {
                            command["Value"] = biModel.Bi_namespace;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{LOGINEMAIL}")
                        {
                            command["Value"] = TreeModelData.Instance.LoginCredentials.MailAddress;
                        }
                    }
                    else if (biModel.SSO_credential_type == BICustomSSOCredentials.Current)
                    {
                        //Use current credentials
                        if (commandStatement.ToUpper().Trim() == "{USERNAME}")
                        {
                            command["Value"] = biModel.UserName;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{PASSWORD}")
                        {
                            command["Value"] = biModel.Password;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{LOGINUSERNAME}")
                        {
                            command["Value"] = TreeModelData.Instance.LoginCredentials.LoginUserName;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{LOGINPASSWORD}")
                        {
                            command["Value"] = TreeModelData.Instance.LoginCredentials.LoginPassword;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{CMS}")
                        {
                            command["Value"] = biModel.Bi_namespace;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{LOGINEMAIL}")
                        {
                            command["Value"] = TreeModelData.Instance.LoginCredentials.MailAddress;
                        }
                    }
                    else
                    {
                        if (commandStatement.ToUpper().Trim() == "{USERNAME}")
                        {
                            command["Value"] = biModel.UserName;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{PASSWORD}")
                        {
                            command["Value"] = biModel.Password;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{LOGINUSERNAME}")
                        {
                            command["Value"] = TreeModelData.Instance.LoginCredentials.LoginUserName;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{LOGINPASSWORD}")
                        {
                            command["Value"] = TreeModelData.Instance.LoginCredentials.LoginPassword;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{CMS}")
                        {
                            command["Value"] = biModel.Bi_namespace;
                        }
                        else if (commandStatement.ToUpper().Trim() == "{LOGINEMAIL}")
                        {
                            command["Value"] = TreeModelData.Instance.LoginCredentials.MailAddress;
                        }
                    }
                    // The combined forms are tested against the original text whatever the
                    // credential type. Both the colon and the comma form give UserName, a comma,
                    // then Password, so "{username}:{password}" and "{username},{password}"
                    // produce the same value.
                    if (commandStatement.ToUpper().Trim() == "{USERNAME}:{PASSWORD}")
                    {
                        command["Value"] = biModel.UserName + "," + biModel.Password;
                    }
                    if (commandStatement.ToUpper().Trim() == "{USERNAME},{PASSWORD}")
                    {
                        command["Value"] = biModel.UserName + "," + biModel.Password;
                    }

                    // The {SITENAME} token in Target is replaced by a site path. The text before
                    // the token comes first, then "/site/<first name in Bi_namespace_display>/"
                    // unless that name is empty or DEFAULT, then the text after the token with its
                    // leading slash removed. Example: "A{SITENAME}/B" with site "Sales,East" gives
                    // "A/site/Sales/B"; with DEFAULT it gives "A/B".
                    if (command["Target"].ToString().ToUpper().Contains("{SITENAME}"))
                    {
                        string[] stringSeparators = new string[] { "{SITENAME}" };
                        // RemoveEmptyEntries drops empty pieces, so a Target that starts with the
                        // token yields the text after the token as strList[0]. Only the first two
                        // pieces are used.
                        var strList = command["Target"].ToString().Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                        if (strList.Length > 0)
                        {
                            string sitename = strList[0];
                            string sheetName = string.Empty;
                            string wkname = string.Empty;
                            try
                            {
                                // The try around Split catches a null display value. wkname then
                                // stays empty and no site segment is added.
                                wkname = biModel.Bi_namespace_display.Split(',').FirstOrDefault();
                            }
                            catch
                            {

                            }

                            if (string.IsNullOrEmpty(wkname)) wkname = string.Empty;

                            if (wkname.ToUpper().Trim() == "DEFAULT")
                            {
                                wkname = string.Empty;
                            }

                            if (!string.IsNullOrEmpty(wkname) && wkname.ToUpper().Trim() != "DEFAULT")
                            {
                                // TrimEnd before adding and the closing slash after keep exactly
                                // one slash at each join, e.g. "A/" becomes "A/site/Sales/".
                                sitename = sitename.TrimEnd('/') + "/site/" + wkname + "/";
                            }
                            // When text follows the token, the closing slash is trimmed again and
                            // a single slash joins the two parts, so "A/site/Sales/" and "/B" make
                            // "A/site/Sales/B".
                            if (strList.Length > 1)
                            {
                                sitename = sitename.TrimEnd('/') + "/" + strList[1].TrimStart('/');
                            }
                            command["Target"] = sitename;
                        }
                    }
                }
                formattedScriptsTable.AcceptChanges();

                // The first remaining row is taken to carry the login page address.
                // CheckTableauLoginUrl makes a relative path absolute, and passing the result
                // through Uri normalizes it and throws on an invalid address. Because this change
                // comes after AcceptChanges, that row is left marked Modified.
                string cheecklogin = this.CheckTableauLoginUrl(biModel, row["Target"].ToString());

                row["Target"] = new Uri(cheecklogin).ToString();
            }
            catch (Exception)
            {
                throw;
            }
            return formattedScriptsTable;
        }

        /// <summary>
        /// Returns an absolute login URL. A target starting with "http" is only normalized through
        /// Uri. Anything else is appended to the scheme and authority of Additional_url, or of Url
        /// when Additional_url is blank, so "auth/login" and "/auth/login" both become
        /// "&lt;scheme&gt;://&lt;host&gt;/auth/login". Building the final Uri throws
        /// UriFormatException when the result is not a valid URI.
        /// </summary>
        private string CheckTableauLoginUrl(BIModel biModel, string loginUrl)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0}", MethodBase.GetCurrentMethod().Name));
            var url = loginUrl;
            if (loginUrl.StartsWith("http"))
            {
                url = new Uri(loginUrl).ToString();
            }
            else
            {
                var baseurl = biModel.Additional_url.Trim();
                if (string.IsNullOrEmpty(biModel.Additional_url.Trim()))
                {
                    baseurl = biModel.Url;
                }

                url = new Uri(baseurl).GetLeftPart(UriPartial.Authority).ToString();
                if (loginUrl.StartsWith("/") || loginUrl.StartsWith("\\"))
                {
                    url += loginUrl;
                }
                else
                {
                    url = url + "/" + loginUrl;
                }

                var temp = new Uri(url); // To check if the url is valid.
            }

            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0}. LoginUrl={1}", MethodBase.GetCurrentMethod().Name, loginUrl));
            return url;
        }

        /// <summary>
        /// Turns an &amp;-separated list of key=value pairs into ApiParameters for the page. The
        /// keys sheetName or sheet, maxrows, includeallcolumns, resultset, valueformat and capture
        /// set fields, while :refresh and any unknown pair are appended to the view address from
        /// ConstructDashboardUrl. Example: base "V?" with
        /// "sheet=Sales&amp;maxrows=50&amp;:refresh=yes&amp;Region=West" gives SheetName Sales,
        /// MaxRows 50 and DashboardPath "V?&amp;:refresh=yes|Region=West".
        /// </summary>
        public ApiParameters GenerateApiParams(BIModel biModel, string sheetParameters)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
            var dashBoardUrl = this.ConstructDashboardUrl(biModel);
            // Empty pieces from doubled or trailing "&" are dropped, so "a=1&&" has the same
            // effect as "a=1". A null string throws here.
            var parameters = sheetParameters.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);

            var apiParams = new ApiParameters();
            foreach (var parameter in parameters)
            {
                // Splitting on "=" with empty entries removed means "maxrows=" yields one piece
                // and keeps the default. "=5" makes "5" the key, so that pair goes to the address.
                // A bare "=" yields no pieces, so keyValue[0] throws. A value that contains "=" is
                // cut at that sign, because only keyValue[1] is read.
                var keyValue = parameter.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                if (keyValue[0].Equals("sheetName", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A key given without a value sets an empty sheet name rather than leaving the
                    // field untouched.
                    apiParams.SheetName = keyValue.Length > 1 ? keyValue[1] : string.Empty;
                }
                else if (keyValue[0].Equals("sheet", StringComparison.InvariantCultureIgnoreCase))
                {
                    apiParams.SheetName = keyValue.Length > 1 ? keyValue[1] : string.Empty;
                }
                else if (keyValue[0].Equals("maxrows", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A missing or non-numeric maxrows gives 0, because TryParse leaves 0 when it
                    // fails.
                    int maxrows = 0;
                    if (keyValue.Length > 1)
                    {
                        int.TryParse(keyValue[1], out maxrows);
                    }
                    apiParams.MaxRows = maxrows;
                }
                else if (keyValue[0].Equals("includeallcolumns", StringComparison.InvariantCultureIgnoreCase))
                {
                    bool allcols = false;
                    if (keyValue.Length > 1)
                    {
                        bool.TryParse(keyValue[1], out allcols);
                    }
                    apiParams.IncludeAllColumns = allcols;
                }
                else if (keyValue[0].Equals("resultset", StringComparison.InvariantCultureIgnoreCase))
                {
                    // resultset defaults to summary and is replaced by the parsed name when a
                    // value is given. Enum.TryParse ignores case, but for an unknown name it sets
                    // resultSet to the enum's zero value instead of keeping summary.
                    apiParams.DataSetToReturn = ResponseData.summary;
                    if (keyValue.Length > 1 && !string.IsNullOrEmpty(keyValue[1].Trim()))
                    {
                        var resultSet = ResponseData.summary;
                        Enum.TryParse<ResponseData>(keyValue[1].ToLower(), true, out resultSet);
                        apiParams.DataSetToReturn = resultSet;
                    }
                }
                else if (keyValue[0].Equals("valueformat", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (keyValue.Length > 1 && !string.IsNullOrEmpty(keyValue[1].Trim()))
                    {
                        // valueformat and capture are stored as raw text; an empty or blank value
                        // leaves the field as ApiParameters set it.
                        apiParams.DataFormat = keyValue[1];
                    }
                }
                else if (keyValue[0].Equals("capture", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (keyValue.Length > 1 && !string.IsNullOrEmpty(keyValue[1].Trim()))
                    {
                        apiParams.WaitForCapture = keyValue[1];
                    }
                }
                else if (keyValue[0].Equals(":refresh", StringComparison.InvariantCultureIgnoreCase))
                {
                    // :refresh is always joined with "&", even right after the "?" that ends the
                    // base address, which gives "V?&:refresh=yes".
                    dashBoardUrl += "&" + parameter;
                }
                else
                {
                    // Other pairs are joined with "|", except a pair placed directly after "?".
                    // Example: "V?" then "a=1" and "b=2" gives "V?a=1|b=2".
                    if (dashBoardUrl.EndsWith("?"))
                    {
                        dashBoardUrl += parameter;
                    }
                    else
                    {
                        dashBoardUrl += "|" + parameter;
                    }
                }
            }
            // When nothing was appended, the trailing "?" added by ConstructDashboardUrl is
            // removed, so a list with only known keys yields the bare view address.
            if (dashBoardUrl.EndsWith("?"))
            {
                dashBoardUrl = dashBoardUrl.Substring(0, dashBoardUrl.Length - 1);
            }
            apiParams.DashboardPath = dashBoardUrl;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0} . params={1}", MethodBase.GetCurrentMethod().Name, apiParams));
            return apiParams;
        }

        /// <summary>
        /// Parses the same kind of list into TableauInitializationParameters, which the capture and
        /// template methods serialize for window.Initialize_Vizualization. Unlike
        /// GenerateApiParams, only sheetName (not sheet) sets the worksheet, the result set is
        /// stored as the enum name in text, and capture is parsed as a boolean. size or :size sets
        /// VizSize from its value in lower case, or from the TableauResolution setting when no
        /// value is given.
        /// </summary>
        public TableauInitializationParameters Generate_InitializationParams(BIModel biModel, string sheetParameters)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
            var dashBoardUrl = this.ConstructDashboardUrl(biModel);
            var parameters = sheetParameters.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);

            // The constructor receives the address before any pairs are appended; VisualizationUri
            // is set again at the end so the appended :refresh and unknown pairs are included.
            var initParams = new TableauInitializationParameters(dashBoardUrl);
            foreach (var parameter in parameters)
            {
                var keyValue = parameter.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);

                // Here a "sheet=" pair is not recognized and falls through to the address like any
                // unknown pair.
                if (keyValue[0].Equals("sheetName", StringComparison.InvariantCultureIgnoreCase))
                {
                    initParams.WorksheetName = keyValue.Length > 1 ? keyValue[1] : string.Empty;
                }
                else if (keyValue[0].Equals("maxrows", StringComparison.InvariantCultureIgnoreCase))
                {
                    int maxrows = 0;
                    if (keyValue.Length > 1)
                    {
                        int.TryParse(keyValue[1], out maxrows);
                    }
                    initParams.MaxRows = maxrows;
                }
                else if (keyValue[0].Equals("includeallcolumns", StringComparison.InvariantCultureIgnoreCase))
                {
                    bool allcols = false;
                    if (keyValue.Length > 1)
                    {
                        bool.TryParse(keyValue[1], out allcols);
                    }
                    initParams.AllColumns = allcols;
                }
                else if (keyValue[0].Equals("resultset", StringComparison.InvariantCultureIgnoreCase))
                {
                    initParams.DataSetType = "summary";
                    if (keyValue.Length > 1 && !string.IsNullOrEmpty(keyValue[1].Trim()))
                    {
                        var resultSet = ResponseData.summary;
                        Enum.TryParse<ResponseData>(keyValue[1].ToLower(), true, out resultSet);
                        initParams.DataSetType = resultSet.ToString();
                    }
                }
                else if (keyValue[0].Equals("valueformat", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (keyValue.Length > 1 && !string.IsNullOrEmpty(keyValue[1].Trim()))
                    {
                        initParams.Format = keyValue[1];
                    }
                }
                else if (keyValue[0].Equals("capture", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (keyValue.Length > 1 && !string.IsNullOrEmpty(keyValue[1].Trim()))
                    {
                        // A capture value that is not a boolean leaves AllowCapture false, because
                        // TryParse outputs false when it fails.
                        bool allowcapture = false;
                        bool.TryParse(keyValue[1], out allowcapture);
                        initParams.AllowCapture = allowcapture;
                    }
                }
                else if (keyValue[0].Equals(":refresh", StringComparison.InvariantCultureIgnoreCase))
                {
                    dashBoardUrl += "&" + parameter;
                }
                else if (keyValue[0].Equals(":size", StringComparison.InvariantCultureIgnoreCase) || keyValue[0].Equals("size", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The configured resolution is read before the value check, so a bare "size"
                    // key still sets VizSize. A missing TableauResolution setting makes this read
                    // throw.
                    string resolution = ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();
                    if (keyValue.Length > 1)
                    {
                        resolution = keyValue[1].ToLower();
                    }
                    initParams.VizSize = resolution;
                }
                else
                {
                    if (dashBoardUrl.EndsWith("?"))
                    {
                        dashBoardUrl += parameter;
                    }
                    else
                    {
                        dashBoardUrl += "|" + parameter;
                    }
                }
            }
            if (dashBoardUrl.EndsWith("?"))
            {
                dashBoardUrl = dashBoardUrl.Substring(0, dashBoardUrl.Length - 1);
            }
            initParams.VisualizationUri = dashBoardUrl;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0} . params={1}", MethodBase.GetCurrentMethod().Name, initParams));
            return initParams;
        }

        /// <summary>
        /// Builds the view address the page loads: server root, an optional "t/&lt;site&gt;/"
        /// segment, "views/", then the content path. The result always ends in "?" so callers can
        /// append parameters. The root is the part of SAP_Rest_Url before the first "api", or, for
        /// a Selenium connection with custom credentials, the scheme and authority of
        /// Additional_url followed by "/".
        /// </summary>
        public string ConstructDashboardUrl(BIModel model)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
            // Split drops empty pieces, so [0] is the first non-empty piece. Example:
            // "<root>/api/3" gives "<root>/", and the root is then used as a prefix with its slash
            // already in place.
            var tempURL = model.SAP_Rest_Url.Split(new string[] { "api" }, StringSplitOptions.RemoveEmptyEntries)[0];

            if (model.IsSeleniumConnection && model.UseCustomCredentials)
            {
                Uri uri = new Uri(model.Additional_url);
                tempURL = uri.GetLeftPart(UriPartial.Authority) + "/";
            }
            else
            {
                tempURL = model.SAP_Rest_Url.Split(new string[] { "api" }, StringSplitOptions.RemoveEmptyEntries)[0];
            }

            // Everything up to and including the first "//" of tableau_content_url is dropped, and
            // "/sheets/" becomes "/". For example "x//Book/sheets/Overview" becomes
            // "Book/Overview". Without "//", IndexOf returns -1 and only the first character is
            // dropped.
            var contentURL = model.tableau_content_url.Substring(model.tableau_content_url.IndexOf("//") + 2, model.tableau_content_url.Length - (model.tableau_content_url.IndexOf("//") + 2)).Replace("/sheets/", "/");
            // remove worksheet name for storypoint views
            if (model.Type == "storypoint")
            {
                // A path without any "/" makes LastIndexOf return -1, and Substring then throws.
                contentURL = contentURL.Substring(0, contentURL.LastIndexOf("/"));
            }

            string vizPath = string.Empty;
            string site = model.Bi_namespace_display;
            // A site display name of DEFAULT in any letter case, or an empty one, selects the
            // address without a site segment. A null display name throws at ToUpper.
            if (site.ToUpper().Trim() == "DEFAULT") site = string.Empty;
            if (!string.IsNullOrEmpty(site))
            {
                // Example: root "<root>/", site "Sales" and content "Book/Overview" give
                // "<root>/t/Sales/views/Book/Overview", and the "?" is added below.
                vizPath = string.Format("{0}t/{1}/views/{2}", tempURL, model.Bi_namespace_display, contentURL);
            }
            else
            {
                vizPath = string.Format("{0}views/{1}", tempURL, contentURL);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} . URL {1}", MethodBase.GetCurrentMethod().Name, vizPath));

            if (!vizPath.EndsWith("?"))
            {
                vizPath += "?";
            }
            return vizPath;
        }

        /// <summary>
        /// Builds the full capture run for the InitializeViz page entry. It loads and times the
        /// view, captures the default filters under "&lt;sheet&gt;_Filters" and backs them up, then
        /// applies filters and marks in Order_Number order with layout updates paused. After that
        /// it times the wait for the capture dialog, checks that its result is "true", optionally
        /// reads parameters, posts responseData, reads the log and minimizes. Each filter's
        /// StatusMessage is cleared on the caller's own objects.
        /// </summary>
        public DataTable PrepareSeleniumStepsForCapture(string sheetName, string storyPointIndex, List<TableauMark> marks, List<TableauFilter> filters, bool getfilters, bool getParameters = false)
        {
            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;

            bool _replaceCharactersInWkName = false;
            // When ReplaceCharactersInWorksheetName is true, %2F and %5C in the sheet name are
            // turned back into / and \ before the name is quoted into scripts.
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out _replaceCharactersInWkName);
            if (_replaceCharactersInWkName)
            {
                sheetName = sheetName.Replace("%2F", "/").Replace("%5C", "\\");
            }

            var seleniumBrowserType = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
            // Enum.Parse throws when the SeleniumBrowserType setting is not a Browser member name,
            // and that exception leaves this method.
            Browser browserType = (Browser)Enum.Parse(typeof(Browser), seleniumBrowserType);

            // assertTitle makes the run check that the page title is "Selvivik Embed" before any
            // page function is called.
            seleniumCommands.Rows.Add("assertTitle", "Selvivik Embed", string.Empty);
            seleniumCommands.Rows.Add("StartTimer", "", "VizLoadStartTimer");
            seleniumCommands.Rows.Add("runScript", "window.InitializeViz();", string.Empty);

            // For EdgeHeadless, InitializeViz runs a second time and StopCapturing is called once
            // the view is interactive; other browser types make a single call.
            if (browserType == Browser.EdgeHeadless)
            {
                seleniumCommands.Rows.Add("runScript", "window.InitializeViz();", string.Empty);
            }
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
            seleniumCommands.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
            if (browserType == Browser.EdgeHeadless)
            {
                seleniumCommands.Rows.Add("runScript", "window.StopCapturing();", string.Empty);
            }
            seleniumCommands.Rows.Add("StopTimer", "", "VizLoadEndTimer");
            seleniumCommands.Rows.Add("StartTimer", "", "DefaultFiltersLoadStartTimer");
            // The default filter steps come from GetVizFilters_StepsTemplate without a load
            // prefix. ImportRow copies each row into this table because those rows already belong
            // to the template's own table.
            var captureDefaults = GetVizFilters_StepsTemplate(false, sheetName, storyPointIndex, $"{sheetName}_Filters");
            foreach (var row in captureDefaults)
            {
                seleniumCommands.ImportRow(row);
            }
            // The backup runs right after the default filters are captured, before any caller
            // filter is applied.
            seleniumCommands.Rows.Add("runScript", "window.BackupFiltersList();", string.Empty);
            seleniumCommands.Rows.Add("StopTimer", "", "DefaultFiltersLoadEndTimer");
            object categoryFiltersJoinType = "REPLACE";
            // Every filter is applied with join type REPLACE. window.FiltersApplied is set to
            // false before each call, so the wait that follows blocks until that particular filter
            // reports done.
            if (filters != null && filters.Count > 0)
            {
                seleniumCommands.Rows.Add("runScript", $"window.PauseVizLayoutAutomaticUpdates();", string.Empty);
                foreach (var filterObject in filters.OrderBy(p => p.Order_Number))
                {
                    filterObject.StatusMessage = string.Empty;
                    seleniumCommands.Rows.Add("runScript", $"window.FiltersApplied=false;", string.Empty);
                    // The filter object is serialized to JSON and then quoted by ToScriptString,
                    // so it reaches Viz_ApplyFilters as a JSON string. The Value column holds a
                    // progress message with the filter's name.
                    seleniumCommands.Rows.Add("runScript", $"window.Viz_ApplyFilters({ToScriptString(sheetName)},{ToScriptString(storyPointIndex)}," + ToScriptString(JsonConvert.SerializeObject(filterObject)) + ",'" + categoryFiltersJoinType + "');",
                        "Applying Filter : " + $"{((PageObject)filterObject).Name}");
                    seleniumCommands.Rows.Add("runScriptAndWait", "return window.FiltersApplied;", string.Empty);
                }
                seleniumCommands.Rows.Add("runScript", $"window.ResumeVizLayoutAutomaticUpdates();", string.Empty);
            }
            if (marks != null && marks.Count > 0)
            {
                // The first mark uses REPLACE and every later one ADD, so three marks give
                // REPLACE, ADD, ADD. window.MarksApplied is reset before each call, in the same
                // way as for filters.
                object categoryMarksJoinType = "REPLACE";
                seleniumCommands.Rows.Add("runScript", $"window.PauseVizLayoutAutomaticUpdates();", string.Empty);
                foreach (var markObj in marks.OrderBy(p => p.Order_Number))
                {
                    seleniumCommands.Rows.Add("runScript", $"window.MarksApplied=false;", string.Empty);
                    seleniumCommands.Rows.Add("runScript", $"window.Viz_ApplyMarks({ToScriptString(sheetName)},{ToScriptString(storyPointIndex)}," + ToScriptString(JsonConvert.SerializeObject(markObj)) + ",'" + categoryMarksJoinType + "');",
                        "Selecting mark : " + $"{markObj.Name}");
                    seleniumCommands.Rows.Add("runScriptAndWait", "return window.MarksApplied;", string.Empty);
                    categoryMarksJoinType = "ADD";
                }
                seleniumCommands.Rows.Add("runScript", $"window.ResumeVizLayoutAutomaticUpdates();", string.Empty);
            }
            // The capture timer spans the wait until UserActivityCompleted reads "true". The
            // dialog result is both stored as CaptureDialogResult and checked against "true".
            seleniumCommands.Rows.Add("StartTimer", "", "CaptureStartTimer");
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.UserActivityCompleted;", "true");
            seleniumCommands.Rows.Add("StopTimer", "", "CaptureEndTimer");
            seleniumCommands.Rows.Add("runScript", "return window.GetCaptureDialogResult();", "CaptureDialogResult");
            seleniumCommands.Rows.Add("VerifyValue", "return window.GetCaptureDialogResult();", "true");
            if (getParameters)
            {
                // The parameter rows are added by value through ItemArray, because they belong to
                // the template's table.
                var paramsSteps = GetVizParameters_StepsTemplate(false);
                foreach (var row in paramsSteps)
                    seleniumCommands.Rows.Add(row.ItemArray);
            }
            // The response is posted before the log is read here. PrepareStepsForCapture reads
            // them in the opposite order.
            seleniumCommands.Rows.Add("runscriptandpost", "return window.responseData;", "responseData");
            seleniumCommands.Rows.Add("runScript", "return window.GetCompleteLog();", string.Empty);
            seleniumCommands.Rows.Add("minimize", "", "");
            return seleniumCommands;
        }

        /// <summary>
        /// Capture run for the Initialize_Vizualization page entry. It waits for IsDOMReady, passes
        /// the serialized initParams, waits for load and interactivity, and resizes the browser. It
        /// then applies filters and then marks inside one Pause/Resume pair, waits for the capture
        /// dialog and checks its result. With readFinalResponse false, the log read and the
        /// responseData post are left out. The minimize step is always last.
        /// </summary>
        public DataTable PrepareStepsForCapture(string sheetName, string storyPointIndex, TableauInitializationParameters initParams, List<TableauMark> marks, List<TableauFilter> filters, bool getfilters, bool getParameters = false, bool readFinalResponse = true, List<string> sheetsForDefaultFilters = null)
        {
            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;
            bool _replaceCharactersInWkName = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out _replaceCharactersInWkName);
            if (_replaceCharactersInWkName)
            {
                sheetName = sheetName.Replace("%2F", "/").Replace("%5C", "\\");
            }

            var seleniumBrowserType = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
            Browser browserType = (Browser)Enum.Parse(typeof(Browser), seleniumBrowserType);

            seleniumCommands.Rows.Add("assertTitle", "Selvivik Embed", string.Empty);
            seleniumCommands.Rows.Add("StartTimer", "", "VizLoadStartTimer");
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.IsDOMReady;", "true");
            // initParams is serialized to JSON and quoted, so Initialize_Vizualization receives it
            // as a single string argument.
            seleniumCommands.Rows.Add("runScript", $"window.Initialize_Vizualization(" + ToScriptString(JsonConvert.SerializeObject(initParams)) + ");", string.Empty);
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
            seleniumCommands.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
            seleniumCommands.Rows.Add("StopTimer", "", "VizLoadEndTimer");
            seleniumCommands.Rows.Add("RESIZEBROWSER", "", string.Empty);

            bool marksSelected = false;

            // Apply filters
            DataTable filtersTable = this.SeleniumCommandsSchemaStructure;
            // Filter and mark steps are collected in separate tables so they can be inserted
            // together after the Pause step.
            DataTable marksTable = this.SeleniumCommandsSchemaStructure;
            object categoryFiltersJoinType = "REPLACE";
            if (filters != null && filters.Count > 0)
            {
                // marksSelected is also set by filters, so it means that at least one filter or
                // mark is present.
                marksSelected = true;
                foreach (var filterObject in filters.OrderBy(p => p.Order_Number))
                {
                    filterObject.StatusMessage = string.Empty;
                    filtersTable.Rows.Add("runScript", $"window.Viz_ApplyFilters({ToScriptString(sheetName)},{ToScriptString(storyPointIndex)}," + ToScriptString(JsonConvert.SerializeObject(filterObject)) + ",'" + categoryFiltersJoinType + "');",
                         "Applying Filter : " + $"{((PageObject)filterObject).Name}");
                    filtersTable.Rows.Add("runScriptAndWait", "return window.FiltersApplied;", string.Empty);
                }
            }

            // Apply marks
            if (marks != null && marks.Count > 0)
            {
                object categoryMarksJoinType = "REPLACE";
                marksSelected = true;
                foreach (var markObj in marks.OrderBy(p => p.Order_Number))
                {
                    marksTable.Rows.Add("runScript", $"window.Viz_ApplyMarks({ToScriptString(sheetName)},{ToScriptString(storyPointIndex)}," + ToScriptString(JsonConvert.SerializeObject(markObj)) + ",'" + categoryMarksJoinType + "');",
                        "Selecting mark : " + $"{markObj.Name}");
                    marksTable.Rows.Add("runScriptAndWait", "return window.MarksApplied;", string.Empty);
                    categoryMarksJoinType = "ADD";
                }
            }

            // If marks or filters are applied then merge marks and filters and Pause/resume visualization auto updates to avoid unnecessary updates and refreshes.
            if (marksSelected)
            {
                seleniumCommands.Rows.Add("runScript", $"window.PauseVizLayoutAutomaticUpdates();", string.Empty);
                // Merge appends rows because these tables have no primary key, so the order is
                // Pause, all filters, all marks, then Resume.
                seleniumCommands.Merge(filtersTable);
                seleniumCommands.Merge(marksTable);
                seleniumCommands.Rows.Add("runScript", $"window.ResumeVizLayoutAutomaticUpdates();", string.Empty);
            }

            seleniumCommands.Rows.Add("StartTimer", "", "CaptureStartTimer");
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.UserActivityCompleted;", "true");
            seleniumCommands.Rows.Add("StopTimer", "", "CaptureEndTimer");
            seleniumCommands.Rows.Add("runScript", "return window.GetCaptureDialogResult();", "CaptureDialogResult");
            seleniumCommands.Rows.Add("verifyValue", "return window.GetCaptureDialogResult();", "true");
            if (getParameters)
            {
                seleniumCommands.Rows.Add("runScript", $" window.Get_WorkbookParameters();", string.Empty);
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.parametersCaptured;", string.Empty);
            }
            // The log is read before responseData is posted, and both rows come before minimize.
            if (readFinalResponse)
            {
                seleniumCommands.Rows.Add("runScript", "return window.GetCompleteLog();", string.Empty);
                seleniumCommands.Rows.Add("runscriptandpost", "return window.responseData;", "responseData");
            }
            seleniumCommands.Rows.Add("minimize", "", "");
            return seleniumCommands;
        }

        /// <summary>
        /// Returns steps that read one worksheet's columns. They clear ErrorMessage, check
        /// interactivity, call Viz_GetWorkSheetsColumns, wait for dataLoaded and read the log.
        /// Finally they return responseData under a key equal to the worksheet name and
        /// ErrorMessage under ErrorLog. The integer story-point index is written inside single
        /// quotes, so 2 becomes '2'. dataMode is lower-cased and must not be null.
        /// </summary>
        public List<DataRow> GetWorkSheetColumns(string workSheetName, int storyPointIndex, string dataMode)
        {
            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;

            var commandsList = new List<DataRow>();
            seleniumCommands.Rows.Add("runScript", "window.ErrorMessage='';", string.Empty);
            seleniumCommands.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
            seleniumCommands.Rows.Add("runScript", $"window.Viz_GetWorkSheetsColumns({ToScriptString(workSheetName)},'{storyPointIndex}',{ToScriptString(dataMode.ToLower())});", string.Empty);

            seleniumCommands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
            seleniumCommands.Rows.Add("runScript", "return window.GetCompleteLog();", string.Empty);
            seleniumCommands.Rows.Add("runScript", "return window.responseData;", workSheetName);
            seleniumCommands.Rows.Add("runScript", "return window.ErrorMessage;", "ErrorLog");

            // The returned rows stay attached to their table. A caller that copies them into
            // another table must use ImportRow or ItemArray.
            commandsList = seleniumCommands.AsEnumerable().ToList();
            return commandsList;
        }

        /// <summary>
        /// Filter-reading steps for the InitializeViz page. An optional load comes first. One call
        /// then clears ErrorMessage, FiltersCaptured and sessionStorage, and Viz_GetFilters is
        /// called for the sheet. The steps wait until FiltersCaptured is "true", read
        /// sessionStorage.Filters under variableName and read ErrorMessage under ErrorLog.
        /// </summary>
        public List<DataRow> GetVizFilters_StepsTemplate(bool includeVizLoad, string worksheetName, string storyPointIndex, string variableName = "Filters")
        {
            bool _replaceCharactersInWkName = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out _replaceCharactersInWkName);
            if (_replaceCharactersInWkName)
            {
                worksheetName = worksheetName.Replace("%2F", "/").Replace("%5C", "\\");
            }

            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;

            var commandsList = new List<DataRow>();
            if (includeVizLoad)
            {
                seleniumCommands.Rows.Add("assertTitle", "Selvivik Embed", string.Empty);
                seleniumCommands.Rows.Add("runScript", "window.InitializeViz();", string.Empty);
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
                seleniumCommands.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            }
            // The reset comes before Viz_GetFilters, so the wait on FiltersCaptured cannot end on
            // a flag left over from an earlier run.
            seleniumCommands.Rows.Add("runScript", "(function(){ window.ErrorMessage='';  window.FiltersCaptured = false; window.sessionStorage.clear(); } )();", "Clearing Values.");
            seleniumCommands.Rows.Add("runScript", $"window.Viz_GetFilters({ToScriptString(worksheetName)},{ToScriptString(storyPointIndex)});", string.Empty);
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.FiltersCaptured;", "true");
            // variableName picks the response key; PrepareSeleniumStepsForCapture passes
            // "<sheet>_Filters" so the default filters get their own key.
            seleniumCommands.Rows.Add("runScript", "return window.sessionStorage.Filters;", variableName);
            seleniumCommands.Rows.Add("runScript", "return window.ErrorMessage;", "ErrorLog");
            commandsList = seleniumCommands.AsEnumerable().ToList();

            return commandsList;
        }

        /// <summary>
        /// Filter-reading steps for the Initialize_Vizualization page. The load prefix is added
        /// only when includeVizLoad is true and initParams is not null. It also records IsLoaded
        /// and IsInteractive, stops VizLoadEndTimer and, when RefreshData is set, waits for
        /// dataLoaded. The result comes from window.responseData rather than from sessionStorage.
        /// </summary>
        public List<DataRow> GetVizFilters_StepsTemplate(bool includeVizLoad, string worksheetName, string storyPointIndex, TableauInitializationParameters initParams)
        {
            bool _replaceCharactersInWkName = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out _replaceCharactersInWkName);
            if (_replaceCharactersInWkName)
            {
                worksheetName = worksheetName.Replace("%2F", "/").Replace("%5C", "\\");
            }

            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;

            var commandsList = new List<DataRow>();
            if (includeVizLoad && initParams != null)
            {
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.IsDOMReady;", "true");
                seleniumCommands.Rows.Add("runScript", $"window.Initialize_Vizualization(" + ToScriptString(JsonConvert.SerializeObject(initParams)) + ");", string.Empty);
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
                seleniumCommands.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
                seleniumCommands.Rows.Add("runScript", "return window.vizLoadComplete;", "IsLoaded");
                seleniumCommands.Rows.Add("runScript", "return window.isVizInteractive;", "IsInteractive");
                seleniumCommands.Rows.Add("StopTimer", "", "VizLoadEndTimer");
                // Waiting for dataLoaded happens only when RefreshData is set. Otherwise the
                // filter call follows the interactivity check directly.
                if (initParams.RefreshData)
                {
                    seleniumCommands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
                }
            }
            seleniumCommands.Rows.Add("runScript", $"window.Viz_GetFilters({ToScriptString(worksheetName)},{ToScriptString(storyPointIndex)});", string.Empty);
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.FiltersCaptured;", "true");
            seleniumCommands.Rows.Add("runScript", "return window.GetCompleteLog();", string.Empty);
            seleniumCommands.Rows.Add("runScript", "return window.responseData;", "responseData");

            commandsList = seleniumCommands.AsEnumerable().ToList();

            return commandsList;
        }

        /// <summary>
        /// Mark-reading steps for the InitializeViz page: an optional load, then Viz_GetMarks for
        /// the sheet and a wait on window.MarksSelected. These rows read no value back.
        /// </summary>
        public List<DataRow> GetVizMarks_StepsTemplate(bool includeVizLoad, string worksheetName, string storyPointIndex)
        {
            bool _replaceCharactersInWkName = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out _replaceCharactersInWkName);
            if (_replaceCharactersInWkName)
            {
                worksheetName = worksheetName.Replace("%2F", "/").Replace("%5C", "\\");
            }

            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;

            var commandsList = new List<DataRow>();
            if (includeVizLoad)
            {
                seleniumCommands.Rows.Add("assertTitle", "Selvivik Embed", string.Empty);
                seleniumCommands.Rows.Add("runScript", "window.InitializeViz();", string.Empty);
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
                seleniumCommands.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            }
            seleniumCommands.Rows.Add("runScript", $"window.Viz_GetMarks({ToScriptString(worksheetName)},{ToScriptString(storyPointIndex)});", string.Empty);
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.MarksSelected;", string.Empty);

            commandsList = seleniumCommands.AsEnumerable().ToList();

            return commandsList;
        }

        /// <summary>
        /// Mark-reading steps for the Initialize_Vizualization page, with the same optional load
        /// prefix as the matching filters overload, ending with reads of the log and of
        /// responseData.
        /// </summary>
        public List<DataRow> GetVizMarks_StepsTemplate(bool includeVizLoad, string worksheetName, string storyPointIndex, TableauInitializationParameters initParams, bool readResponse = true)
        {
            bool _replaceCharactersInWkName = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out _replaceCharactersInWkName);
            if (_replaceCharactersInWkName)
            {
                worksheetName = worksheetName.Replace("%2F", "/").Replace("%5C", "\\");
            }
            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;

            var commandsList = new List<DataRow>();
            if (includeVizLoad && initParams != null)
            {
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.IsDOMReady;", "true");
                seleniumCommands.Rows.Add("runScript", $"window.Initialize_Vizualization(" + ToScriptString(JsonConvert.SerializeObject(initParams)) + ");", string.Empty);
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
                seleniumCommands.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
                seleniumCommands.Rows.Add("runScript", "return window.vizLoadComplete;", "IsLoaded");
                seleniumCommands.Rows.Add("runScript", "return window.isVizInteractive;", "IsInteractive");
                seleniumCommands.Rows.Add("StopTimer", "", "VizLoadEndTimer");
                if (initParams.RefreshData)
                {
                    seleniumCommands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
                }
            }
            seleniumCommands.Rows.Add("runScript", $"window.Viz_GetMarks({ToScriptString(worksheetName)},{ToScriptString(storyPointIndex)});", string.Empty);
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.MarksSelected;", string.Empty);
            seleniumCommands.Rows.Add("runScript", "return window.GetCompleteLog();", string.Empty);
            seleniumCommands.Rows.Add("runScript", "return window.responseData;", "responseData");

            commandsList = seleniumCommands.AsEnumerable().ToList();
            return commandsList;
        }

        /// <summary>
        /// Parameter-reading steps: an optional load through InitializeViz with a browser resize,
        /// then Get_WorkbookParameters and a wait on parametersCaptured.
        /// PrepareSeleniumStepsForCapture calls this with includeVizLoad false.
        /// </summary>
        public List<DataRow> GetVizParameters_StepsTemplate(bool includeVizLoad)
        {

            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;

            var commandsList = new List<DataRow>();
            if (includeVizLoad)
            {
                seleniumCommands.Rows.Add("assertTitle", "Selvivik Embed", string.Empty);
                seleniumCommands.Rows.Add("runScript", "window.InitializeViz();", string.Empty);
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
                seleniumCommands.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
                seleniumCommands.Rows.Add("RESIZEBROWSER", "", string.Empty);
            }
            seleniumCommands.Rows.Add("runScript", $" window.Get_WorkbookParameters();", string.Empty);
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.parametersCaptured;", string.Empty);


            commandsList = seleniumCommands.AsEnumerable().ToList();

            return commandsList;
        }

        /// <summary>
        /// Parameter-reading steps for the Initialize_Vizualization page. The load prefix follows
        /// the same rules as the filters overload. The browser is resized whether or not the prefix
        /// is added, and the log and responseData are read at the end.
        /// </summary>
        public List<DataRow> GetVizParameters_StepsTemplate(bool includeVizLoad, TableauInitializationParameters initParams)
        {
            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;

            var commandsList = new List<DataRow>();
            if (includeVizLoad && initParams != null)
            {
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.IsDOMReady;", "true");
                seleniumCommands.Rows.Add("runScript", $"window.Initialize_Vizualization(" + ToScriptString(JsonConvert.SerializeObject(initParams)) + ");", string.Empty);
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
                seleniumCommands.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
                seleniumCommands.Rows.Add("runScript", "return window.vizLoadComplete;", "IsLoaded");
                seleniumCommands.Rows.Add("runScript", "return window.isVizInteractive;", "IsInteractive");
                seleniumCommands.Rows.Add("StopTimer", "", "VizLoadEndTimer");
                if (initParams.RefreshData)
                {
                    seleniumCommands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
                }
            }
            seleniumCommands.Rows.Add("RESIZEBROWSER", "", string.Empty);
            seleniumCommands.Rows.Add("runScript", $" window.Get_WorkbookParameters();", string.Empty);
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.parametersCaptured;", string.Empty);
            seleniumCommands.Rows.Add("runScript", "return window.GetCompleteLog();", string.Empty);
            seleniumCommands.Rows.Add("runScript", "return window.responseData;", "responseData");
            commandsList = seleniumCommands.AsEnumerable().ToList();
            
            return commandsList;
        }

        /// <summary>
        /// Returns only the two steps that call Get_WorkbookParameters and wait for
        /// parametersCaptured, with no load or read steps.
        /// </summary>
        public List<DataRow> GetVizSetParameter_StepTemplate(bool includeVizLoad)
        {

            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;
            var commandsList = new List<DataRow>();
            seleniumCommands.Rows.Add("runScript", $" window.Get_WorkbookParameters();", string.Empty);
            seleniumCommands.Rows.Add("runScriptAndWait", "return window.parametersCaptured;", string.Empty);
            commandsList = seleniumCommands.AsEnumerable().ToList();

            return commandsList;
        }

        /// <summary>
        /// Runs a prepared step table on a manager keyed by connection id and user. Sign-in always
        /// comes first: the sign-in URL, then the login scripts if the session cookie is missing.
        /// The steps run only when the cookie is present afterwards. The response gets a
        /// LoginDuration entry covering sign-in only. An error other than a stale driver gives an
        /// Error dictionary.
        /// </summary>
        public object ExecuteSeleniumSteps(BIModel biModel, DataTable executionSteps, bool usePooling, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            object transferResult = null;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
            try
            {
                AutomationManager manager = null;
                while (manager == null)
                {
                    try
                    {
                        AutoResetEvent waitHandle = new AutoResetEvent(false);
                        int browserTimeout = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                        Stopwatch stopwatch = null;
                        DataSet dataSet;
                        using (manager = new AutomationManager($"{biModel.Id}_{biModel.ActualUserName}", biModel.SelectedBrowser, browserTimeout, usePooling, waitHandle, biModel.Mapping, false, CallBackDelegate))
                        {
                            stopwatch = new Stopwatch();
                            stopwatch.Start();
                            // Make a call to BrowseSigninUrl with login Urls and Check if the login cookie is present
                            BrowseSigninUrl(biModel, manager, waitHandle);
                            bool isLoggedIn = IsTableauLoggedIn(manager);

                            dataSet = new DataSet();
                            // If the login cookie is not present then run login scripts in the Login Url
                            if (!isLoggedIn)
                            {
                                ExecuteConnectionSeleniumScripts(biModel, manager, waitHandle);
                                isLoggedIn = IsTableauLoggedIn(manager);
                            }
                            stopwatch.Stop();
                            // Tables.Add attaches executionSteps to this DataSet. A table that
                            // already belongs to another DataSet makes Add throw, so each call
                            // needs a table that is not in any DataSet. The steps are attached
                            // even when sign-in failed, but they are written and run only when
                            // isLoggedIn is true.
                            dataSet.Tables.Add(executionSteps);
                            if (isLoggedIn)
                            {
                                using (StringWriter stream = new StringWriter())
                                {
                                    dataSet.WriteXml(stream);
                                    Save_RunScript(stream.ToString());
                                    waitHandle.Reset();

                                    manager.Execute_Script(stream.ToString());
                                }
                                waitHandle.WaitOne();
                            }

                            // The stopwatch stopped before the steps ran, so LoginDuration
                            // measures sign-in only. Add throws when the manager already stored
                            // that key.
                            if (stopwatch != null)
                            {
                                ((Dictionary<string, object>)manager.ResponseData).Add("LoginDuration", stopwatch.Elapsed);
                                stopwatch = null;
                            }
                            transferResult = (Dictionary<string, object>)manager.ResponseData;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);
                            // "Driver went stale" clears the pool for the same key without
                            // breaking. The loop repeats only when the constructor threw;
                            // otherwise it ends, and transferResult keeps its value.
                            if (ex.Message == "Driver went stale")
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool($"{biModel.Id}_{biModel.ActualUserName}");
                            }
                            else
                            {
                                transferResult = new Dictionary<string, object> {
                                    { "Error", ex.Message }
                                    };
                                break;
                            }
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0}", MethodBase.GetCurrentMethod().Name));
            return transferResult;
        }

        /// <summary>
        /// Runs a step table on the single shared pool named by browserProperties, with no sign-in,
        /// and returns the response. The callback goes to the manager. With the default null table,
        /// Tables.Add throws and an Error dictionary is returned. A stale driver clears the pool
        /// for BrowserHandleId.
        /// </summary>
        public object ExecuteSeleniumSteps(BIModel connectionModel, BrowserProperties browserProperties, DataTable executionSteps = null, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            object transferResult = null;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
            try
            {
                AutomationManager manager = null;
                while (manager == null)
                {
                    try
                    {
                        AutoResetEvent waitHandle = new AutoResetEvent(false);
                        int browserTimeout = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                        using (manager = new AutomationManager(browserProperties, waitHandle, CallBackDelegate, useSinglePool: true))
                        {
                            DataSet dataSet = new DataSet();
                            dataSet.Tables.Add(executionSteps);
                            using (StringWriter stream = new StringWriter())
                            {
                                dataSet.WriteXml(stream);
                                waitHandle.Reset();
                                manager.Execute_Script(stream.ToString());
                            }
                            waitHandle.WaitOne();
                            transferResult = (Dictionary<string, object>)manager.ResponseData;
                        }

                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);

                            if (ex.Message == "Driver went stale")
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(browserProperties.BrowserHandleId);
                            }
                            else
                            {
                                transferResult = new Dictionary<string, object> {
                                    { "Error", ex.Message }
                                    };
                                break;
                            }
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0}", MethodBase.GetCurrentMethod().Name));
            return transferResult;
        }

        /// <summary>
        /// Runs steps in one pass on a manager that the caller supplies and keeps ownership of; a
        /// null manager falls back to the pooled overload. A stale-driver error clears the pool for
        /// BrowserHandleId, but the single pass then ends, and the result is null.
        /// </summary>
        public object ExecuteSeleniumSteps(BIModel connectionModel, BrowserProperties browserProperties, AutomationManager manager, DataTable executionSteps = null, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            if (manager == null)
                return ExecuteSeleniumSteps(connectionModel, browserProperties, executionSteps, CallBackDelegate);
            object transferResult = null;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
            try
            {
                for (bool attempted = false; !attempted; attempted = true)
                {
                    try
                    {
                        AutoResetEvent waitHandle = new AutoResetEvent(false);
                        int browserTimeout = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                      {
                            DataSet dataSet = new DataSet();
                            dataSet.Tables.Add(executionSteps);
                            using (StringWriter stream = new StringWriter())
                            {
                                dataSet.WriteXml(stream);
                                waitHandle.Reset();
                                manager.Execute_Script(stream.ToString());
                            }
                            waitHandle.WaitOne();
                            transferResult = (Dictionary<string, object>)manager.ResponseData;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);

                            if (ex.Message == "Driver went stale")
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(browserProperties.BrowserHandleId);
                            }
                            else
                            {
                                transferResult = new Dictionary<string, object> {
                                    { "Error", ex.Message }
                                    };
                                break;
                            }
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0}", MethodBase.GetCurrentMethod().Name));
            return transferResult;
        }

        /// <summary>
        /// Same as the single-pool ExecuteSeleniumSteps, except that the callback is not passed to
        /// the manager. There is no await, so the whole run, including WaitOne, executes on the
        /// calling thread, and the task returned is already complete.
        /// </summary>
        public async Task<object> ExecuteSeleniumStepsAsync(BIModel connectionModel, BrowserProperties browserProperties, DataTable executionSteps = null, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            object transferResult = null;
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
            try
            {
                AutomationManager manager = null;
                while (manager == null)
                {
                    try
                    {
                        AutoResetEvent waitHandle = new AutoResetEvent(false);
                        int browserTimeout = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);
                        using (manager = new AutomationManager(browserProperties, waitHandle, null, useSinglePool: true))
                        {
                            DataSet dataSet = new DataSet();
                            dataSet.Tables.Add(executionSteps);
                            using (StringWriter stream = new StringWriter())
                            {
                                dataSet.WriteXml(stream);
                                waitHandle.Reset();
                                manager.Execute_Script(stream.ToString());
                            }
                            waitHandle.WaitOne();
                            transferResult = (Dictionary<string, object>)manager.ResponseData;
                        }

                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);

                            if (ex.Message == "Driver went stale")
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(browserProperties.BrowserHandleId);
                            }
                            else
                            {
                                transferResult = new Dictionary<string, object> {
                                    { "Error", ex.Message }
                                    };
                                break;
                            }
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0}", MethodBase.GetCurrentMethod().Name));
            return transferResult;
        }

        /// <summary>
        /// Runs a step table in a CefSharp headless browser process from pool poolId. The browser
        /// is seeded with the connection's saved cookies instead of signing in. The view address
        /// comes from ConstructDashboardUrl through TableauJSApiManager, and the start page is the
        /// projects page derived from the connection URL. Without cookies on the connection or its
        /// first child, an Error dictionary is returned before any browser starts.
        /// </summary>
        public object ExecuteUsing_Cefsharp_HeadlessBrowser(BIModel connModel, DataTable scriptsTable, string poolId, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            object response = new Dictionary<string, object>();
            var waitHandle = new AutoResetEvent(false);
            try
            {
                List<Cookie> cookielist = connModel.GetCookiesList();

                // The first child's cookies are used only when the connection has none of its own
                // and has at least one child.
                if (cookielist.Count == 0 && connModel.Children.Count > 0)
                {
                    cookielist = connModel.Children.First().GetCookiesList();
                }

                if (cookielist == null || (cookielist != null && cookielist.Count() == 0))
                {
                    Logger4Net.Write(LogLevel.Error, "Unable to login. Login Cookies not found.");
                    response = new Dictionary<string, object> {
                            { "Error", "Unable to login. Login Cookies not found." }
                            };
                    return response;
                }

                string dashBoardUrl = this.ConstructDashboardUrl(connModel);
                TableauJSApiManager jsAPIManager = new TableauJSApiManager();
                jsAPIManager.AddApiParameters(new ApiParameters(dashBoardUrl, "", 1000, false, ResponseData.None), null, true);
                // Only row 0, column 1 (the Target) of the table that AddApiParameters builds is
                // used, and it is passed as the browser process's first argument.
                var jsalert = jsAPIManager.dataTable.Rows[0][1].ToString();
                
                string siteName = string.Empty;
                // siteName is the connection URL up to the first "signin", ending with a slash,
                // followed by "projects" or "site/<site>/projects". Example: "<server>/#/signin"
                // with site Sales gives "<server>/#/site/Sales/projects". An empty Bi_namespace or
                // a DEFAULT display name gives "<server>/#/projects".
                siteName = connModel.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                if (!siteName.EndsWith("/")) siteName += "/";
                if (string.IsNullOrEmpty(connModel.Bi_namespace.Trim()))
                {
                    siteName += "projects";
                }
                else
                {
                    string wkname = connModel.Bi_namespace_display;
                    if (wkname.ToUpper().Trim() == "DEFAULT") wkname = string.Empty;
                    if (!string.IsNullOrEmpty(wkname))
                    {
                        siteName += "site/" + connModel.Bi_namespace_display.Trim() + "/projects";
                    }
                    else
                    {
                        siteName += "projects";
                    }
                }

                Selvivik.Controls.HeadlessBrowser.BrowserProcess _headlessBrowser = null;
                while (_headlessBrowser == null)
                {
                    try
                    {
                        using (_headlessBrowser = new Selvivik.Controls.HeadlessBrowser.BrowserProcess(jsalert, siteName, cookielist, poolId, waitHandle, true, CallBackDelegate))
                        {
                            try
                            {
                                using (StringWriter stream = new StringWriter())
                                {
                                    new DataSet { Tables = { scriptsTable } }.WriteXml(stream);
                                    // Here the table joins a temporary DataSet for saving, so it
                                    // must not already belong to another DataSet. Any error while
                                    // saving is only logged, and the run goes ahead.
                                    Save_RunScript(stream.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            // Execute_Script receives the table itself, not XML text. WaitOne then
                            // blocks until the process sets the event it was given.
                            _headlessBrowser.Execute_Script(scriptsTable, "");
                            waitHandle.WaitOne();
                            response = (Dictionary<string, object>)_headlessBrowser.ResponseData;
                            _headlessBrowser.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every exception passes this test except an InvalidOperationException
                        // with the message "Pool exhausted", which is retried silently. The inner
                        // "Pool exhausted" branch therefore matches only other exception types
                        // with that message. Like the stale-driver branch, it clears the pool
                        // without breaking, and the loop repeats only when the constructor had not
                        // returned.
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);
                            if (ex.Message == "Driver went stale")
                            {
                                Selvivik.Controls.HeadlessBrowser.Pooling.BrowserObjectPoolManager.Instance.ClearPool(poolId);
                            }
                            else if (ex.Message == "Pool exhausted")
                            {
                                Selvivik.Controls.HeadlessBrowser.Pooling.BrowserObjectPoolManager.Instance.ClearPool(poolId);
                            }
                            else
                            {
                                response = new Dictionary<string, object> {
                        { "Error", ex.Message }
                        };
                                break;
                            }
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                waitHandle.Set();
            }
            return response;
        }

        /// <summary>
        /// Runs a step table in a CefSharp WPF browser from the pool of the given handle, using
        /// saved cookies and the projects start page in the same way as the headless variant.
        /// Before running, it polls until the browser is usable and a V8 context exists, opening
        /// developer tools when the context is slow, and it closes them afterwards.
        /// </summary>
        public object ExecuteUsing_Cefsharp_WPFBrowser(BIModel connModel, BrowserProperties browserProperties, DataTable scriptsTable)
        {
            object response = new Dictionary<string, object>();
            var waitHandle = new AutoResetEvent(false);
            try
            {
                List<Cookie> cookielist = connModel.GetCookiesList();

                if (cookielist.Count == 0 && connModel.Children.Count > 0)
                {
                    cookielist = connModel.Children.First().GetCookiesList();
                }

                if (cookielist == null || (cookielist != null && cookielist.Count() == 0))
                {
                    Logger4Net.Write(LogLevel.Error, "Unable to login. Login Cookies not found.");
                    response = new Dictionary<string, object> {
                            { "Error", "Unable to login. Login Cookies not found." }
                            };
                    return response;
                }

                string dashBoardUrl = this.ConstructDashboardUrl(connModel);
                TableauJSApiManager jsAPIManager = new TableauJSApiManager();
                jsAPIManager.AddApiParameters(new ApiParameters(dashBoardUrl, "", 1000, false, ResponseData.None), null, true);
                var jsalert = jsAPIManager.dataTable.Rows[0][1].ToString();

                string siteName = string.Empty;
                siteName = connModel.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                if (!siteName.EndsWith("/")) siteName += "/";
                if (string.IsNullOrEmpty(connModel.Bi_namespace.Trim()))
                {
                    siteName += "projects";
                }
                else
                {
                    string wkname = connModel.Bi_namespace_display;
                    if (wkname.ToUpper().Trim() == "DEFAULT") wkname = string.Empty;
                    if (!string.IsNullOrEmpty(wkname))
                    {
                        siteName += "site/" + connModel.Bi_namespace_display.Trim() + "/projects";
                    }
                    else
                    {
                        siteName += "projects";
                    }
                }
                Selvivik.Controls.Browser.BrowserProcess _wpfBrowser = null;

                while (_wpfBrowser == null)
                {
                    try
                    {
                        // The false argument here takes the position that the capture flag fills
                        // in the overload below.
                        using (_wpfBrowser = new Selvivik.Controls.Browser.BrowserProcess(jsalert, siteName, cookielist, browserProperties.BrowserHandleId, false, waitHandle, true))
                        {
                            int count = 0;

                            try
                            {
                                // Each wait loop sleeps 2 s per try and stops once count passes
                                // 100, which is 101 sleeps or about 202 s. Running out of time is
                                // not treated as an error, and the script runs anyway.
                                while (!_wpfBrowser.CanUseBrowser)
                                {
                                    if (count > 100)
                                    {
                                        break;
                                    }
                                    Logger4Net.Write(LogLevel.Debug, " waiting for cef to initialize.");
                                    count++;
                                    Thread.Sleep(2000);
                                }
                                count = 0;

                                while (!_wpfBrowser.IsV8ContextAvailable())
                                {
                                    if (count > 100)
                                    {
                                        break;
                                    }
                                    // From the 52nd try on (count above 50), developer tools are
                                    // opened on every pass until the context appears or the wait
                                    // ends.
                                    if (count > 50)
                                    {
                                        _wpfBrowser.opendevtools();
                                    }
                                    Logger4Net.Write(LogLevel.Debug, " waiting for V8Context.");
                                    count++;
                                    Thread.Sleep(2000);
                                }

                                using (StringWriter stream = new StringWriter())
                                {
                                    new DataSet { Tables = { scriptsTable } }.WriteXml(stream);
                                    Save_RunScript(stream.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            // Errors raised while waiting or saving are caught above, so execution
                            // is always attempted once the browser has been constructed.
                            _wpfBrowser.Execute_Script(scriptsTable);
                            waitHandle.WaitOne();
                            response = (Dictionary<string, object>)_wpfBrowser.ResponseData;
                            _wpfBrowser.closedevtools();
                            _wpfBrowser.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);
                            if (ex.Message == "Driver went stale")
                            {
                                Selvivik.Controls.HeadlessBrowser.Pooling.BrowserObjectPoolManager.Instance.ClearPool(browserProperties.BrowserHandleId);
                            }
                            else if (ex.Message == "Pool exhausted")
                            {
                                Selvivik.Controls.HeadlessBrowser.Pooling.BrowserObjectPoolManager.Instance.ClearPool(browserProperties.BrowserHandleId);
                            }
                            else
                            {
                                response = new Dictionary<string, object> {
                                { "Error", ex.Message }
                                };
                                break;
                            }
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                waitHandle.Set();
            }
            return response;
        }

        /// <summary>
        /// Loads the view with sheet parameters appended and passes the capture flag to the browser
        /// process. With a callback, the pooled browser view is handed to it through the
        /// application dispatcher, and the method then waits for the browser and its V8 context.
        /// Without a callback, nothing is awaited before the script runs. Stale-driver and pool
        /// errors clear the Browser.Misc pool for the handle.
        /// </summary>
        public object ExecuteUsing_Cefsharp_WPFBrowser(BIModel connModel, BrowserProperties browserProperties, DataTable scriptsTable, string sheetParameters, bool isCapture, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            object response = new Dictionary<string, object>();
            var waitHandle = new AutoResetEvent(false);
            try
            {
                List<Cookie> cookielist = connModel.GetCookiesList();

                if (cookielist.Count == 0 && connModel.Children.Count > 0)
                {
                    cookielist = connModel.Children.First().GetCookiesList();
                }

                if (cookielist == null || (cookielist != null && cookielist.Count() == 0))
                {
                    Logger4Net.Write(LogLevel.Error, "Unable to login. Login Cookies not found.");
                    response = new Dictionary<string, object> {
                            { "Error", "Unable to login. Login Cookies not found." }
                            };
                    return response;
                }


                // sheetParameters is appended after the "?" from ConstructDashboardUrl with its
                // leading "&" removed, so "&:refresh=yes" gives "<view>?:refresh=yes". A null
                // sheetParameters throws here; the outer handler catches it, and the initial empty
                // dictionary is returned.
                string dashBoardUrl = this.ConstructDashboardUrl(connModel) + sheetParameters.TrimStart('&');
                TableauJSApiManager jsAPIManager = new TableauJSApiManager();
                jsAPIManager.AddApiParameters(new ApiParameters(dashBoardUrl, "", 1000, false, ResponseData.None), null, true);
                var jsalert = jsAPIManager.dataTable.Rows[0][1].ToString();
                var siteName = string.Empty;
                siteName = connModel.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                if (!siteName.EndsWith("/")) siteName += "/";
                if (string.IsNullOrEmpty(connModel.Bi_namespace.Trim()))
                {
                    siteName += "projects";
                }
                else
                {
                    string wkname = connModel.Bi_namespace_display;
                    if (wkname.ToUpper().Trim() == "DEFAULT")
                        wkname = string.Empty;

                    if (!string.IsNullOrEmpty(wkname))
                    {
                        siteName += "site/" + connModel.Bi_namespace_display.Trim() + "/projects";
                    }
                    else
                    {
                        siteName += "projects";
                    }
                }

                Selvivik.Controls.Browser.BrowserProcess _wpfBrowser = null;
                while (_wpfBrowser == null)
                {
                    try
                    {
                        using (_wpfBrowser = new Selvivik.Controls.Browser.BrowserProcess(jsalert, siteName, cookielist, browserProperties.BrowserHandleId, isCapture, waitHandle, true))
                        {
                            if (CallBackDelegate != null)
                            {
                                // The queued callback receives the process's CefBrowserView as
                                // Data, with type Browser and name "Browser".
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    Logger4Net.Write(LogLevel.Debug, ":::cef::::: CallBack Invoke " + dashBoardUrl);
                                    CefBrowserView browerView = _wpfBrowser.GetPoolingResource();
                                    CallBackDelegate(new CustomDelegateArgs { Type = CustomEventArgType.Browser, Name = "Browser", Data = browerView });
                                    return;
                                });
                                int count = 0;
                                // These waits use the same limits as the other WPF overload: 2 s
                                // per try, ending after count passes 100.
                                while (!_wpfBrowser.CanUseBrowser)
                                {
                                    if (count > 100)
                                    {
                                        break;
                                    }
                                    Logger4Net.Write(LogLevel.Debug, "waiting for cef to initialize.");
                                    count++;
                                    Thread.Sleep(2000);
                                }
                                count = 0;

                                while (!_wpfBrowser.IsV8ContextAvailable())
                                {
                                    if (count > 100)
                                    {
                                        break;
                                    }
                                    Logger4Net.Write(LogLevel.Debug, " waiting for V8Context.");
                                    count++;
                                    Thread.Sleep(2000);
                                }
                            }
                            try
                            {
                                using (StringWriter stream = new StringWriter())
                                {
                                    new DataSet { Tables = { scriptsTable } }.WriteXml(stream);
                                    Save_RunScript(stream.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            _wpfBrowser.Execute_Script(scriptsTable);
                            waitHandle.WaitOne();
                            response = (Dictionary<string, object>)_wpfBrowser.ResponseData;
                            _wpfBrowser.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);
                            if (ex.Message == "Driver went stale")
                            {
                                Selvivik.Controls.Browser.Misc.BrowserObjectPoolManager.Instance.ClearPool(browserProperties.BrowserHandleId);
                            }
                            else if (ex.Message == "Pool exhausted")
                            {
                                Selvivik.Controls.Browser.Misc.BrowserObjectPoolManager.Instance.ClearPool(browserProperties.BrowserHandleId);
                            }
                            else
                            {
                                response = new Dictionary<string, object> {
                                { "Error", ex.Message }
                                };
                                break;
                            }
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                waitHandle.Set();
            }
            return response;
        }

        /// <summary>
        /// Runs a step table in an Edge browser process from pool poolId, seeded with the
        /// connection's cookies, with the view address built as in the CefSharp variants. Unlike
        /// those, an empty cookie list does not stop the run. The response gets a LoginDuration
        /// entry measured from before the first construction attempt until the browser is usable.
        /// The optional browserControl is passed to the process.
        /// </summary>
        public object ExecuteUsing_EdgeBrowser(BIModel connModel, DataTable scriptsTable, string sheetParameters, string poolId, bool isCapture, EdgeBrowserControl browserControl = null, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            object response = new Dictionary<string, object>();
            var waitHandle = new AutoResetEvent(false);
            try
            {
                List<Cookie> cookielist = connModel.GetCookiesList();

                // As in the WPF overload, the sheet parameters are appended after the "?" with
                // leading "&" characters removed.
                string dashBoardUrl = this.ConstructDashboardUrl(connModel)+sheetParameters.TrimStart('&');
                TableauJSApiManager jsAPIManager = new TableauJSApiManager();
                jsAPIManager.AddApiParameters(new ApiParameters(dashBoardUrl, "", 1000, false, ResponseData.None), null, true);
                var jsalert = jsAPIManager.dataTable.Rows[0][1].ToString();
                var siteName = string.Empty;
                siteName = connModel.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                if (!siteName.EndsWith("/")) siteName += "/";
                if (string.IsNullOrEmpty(connModel.Bi_namespace.Trim()))
                {
                    siteName += "projects";
                }
                else
                {
                    string wkname = connModel.Bi_namespace_display;
                    if (wkname.ToUpper().Trim() == "DEFAULT")
                        wkname = string.Empty;

                    if (!string.IsNullOrEmpty(wkname))
                    {
                        siteName += "site/" + connModel.Bi_namespace_display.Trim() + "/projects";
                    }
                    else
                    {
                        siteName += "projects";
                    }
                }

                EdgeBrowserProcess _edgeBrowser = null;
                // The stopwatch starts before the loop, so retried construction attempts after a
                // pool-exhausted error count toward LoginDuration.
                var stopWatch = new Stopwatch();
                stopWatch.Start();
                while (_edgeBrowser == null)
                {
                    try
                    {
                        using (_edgeBrowser = new EdgeBrowserProcess(jsalert, siteName, cookielist, poolId, waitHandle, true, isCapture, false, browserControl, CallBackDelegate))
                        {
                            try
                            {
                                using (StringWriter stream = new StringWriter())
                                {
                                    new DataSet { Tables = { scriptsTable } }.WriteXml(stream);
                                    Save_RunScript(stream.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            if (CallBackDelegate != null)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    Logger4Net.Write(LogLevel.Debug, ":::::::: CallBack Invoke " + dashBoardUrl);
                                    // The callback receives the process's EdgeBrowserControl as
                                    // Data, with type Browser and name "Browser", through the
                                    // application dispatcher.
                                    EdgeBrowserControl browerCntrl = _edgeBrowser.GetBrowserResource();
                                    CallBackDelegate(new CustomDelegateArgs { Type = CustomEventArgType.Browser, Name = "Browser", Data = browerCntrl });
                                    return;
                                });
                            }

                            // Short sleeps, so the wait adds little to the LoginDuration measured below.
                            int count = 0;
                            // The loop stops once count passes 2000, which is 2001 sleeps of 100
                            // ms or about 200 s. The script then runs regardless.
                            while (!_edgeBrowser.CanUseBrowser)
                            {
                                if (count > 2000)
                                {
                                    break;
                                }
                                Logger4Net.Write(LogLevel.Debug, "waiting for edge to initialize.");
                                count++;
                                Thread.Sleep(100);
                            }

                            stopWatch.Stop();
                            _edgeBrowser.Execute_Script(scriptsTable);
                            waitHandle.WaitOne();
                            // stopWatch is never null here, so LoginDuration is always added. Add
                            // throws when the process has already stored that key.
                            if (stopWatch != null)
                                ((Dictionary<string, object>)_edgeBrowser.ResponseData).Add("LoginDuration", stopWatch.Elapsed);
                            response = (Dictionary<string, object>)_edgeBrowser.ResponseData;
                            _edgeBrowser.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(InvalidOperationException) || ex.Message != "Pool exhausted")
                        {
                            Logger4Net.WriteException(ex);
                            // Both the stale-driver branch and the pool-exhausted branch clear the
                            // pool through the HeadlessBrowser pool manager, keyed by poolId.
                            if (ex.Message == "Driver went stale")
                            {
                                Selvivik.Controls.HeadlessBrowser.Pooling.BrowserObjectPoolManager.Instance.ClearPool(poolId);
                            }
                            else if (ex.Message == "Pool exhausted")
                            {
                                Selvivik.Controls.HeadlessBrowser.Pooling.BrowserObjectPoolManager.Instance.ClearPool(poolId);
                            }
                            else
                            {
                                response = new Dictionary<string, object> {
                                    { "Error", ex.Message }
                                    };
                                break;
                            }
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                waitHandle.Set();
            }
            return response;
        }

        /// <summary>
        /// Launch steps for the Initialize_Vizualization page. They start VizLoadStartTimer, wait
        /// for IsDOMReady, pass the serialized parameters, wait for load and interactivity, stop
        /// the timer and resize the browser. They also wait for dataLoaded when RefreshData is set.
        /// With null parameters an empty list is returned, and the StartTimer row added to the
        /// table is never returned.
        /// </summary>
        public List<DataRow> GetVizLaunch_Steps(TableauInitializationParameters initParameters)
        {
            DataTable seleniumCommands = this.SeleniumCommandsSchemaStructure;

            List<DataRow> commandsList = new List<DataRow>();
            seleniumCommands.Rows.Add("StartTimer", "", "VizLoadStartTimer");
            if (initParameters != null)
            {
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.IsDOMReady;", "true");
                seleniumCommands.Rows.Add("runScript", "window.Initialize_Vizualization(" + ToScriptString(JsonConvert.SerializeObject(initParameters)) + ");", string.Empty);
                seleniumCommands.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
                seleniumCommands.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
                seleniumCommands.Rows.Add("StopTimer", "", "VizLoadEndTimer");
                seleniumCommands.Rows.Add("RESIZEBROWSER", "", string.Empty);
                // The dataLoaded wait comes after the resize, so it is the last launch step when
                // RefreshData is set.
                if (initParameters.RefreshData)
                {
                    seleniumCommands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
                }
                commandsList = seleniumCommands.AsEnumerable().ToList();
            }
            return commandsList;
        }

        /// <summary>
        /// Explicit IDisposable implementation, reachable only through an IDisposable reference or
        /// a using block. It forces a full garbage collection and suppresses finalization, and it
        /// disposes no fields.
        /// </summary>
        void IDisposable.Dispose()
        {
            GC.Collect();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
