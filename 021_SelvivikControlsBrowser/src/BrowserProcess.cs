/*
 * Runs a table of scripted commands against a browser view borrowed from a shared pool, and
 * collects what the page returns. The constructor gets a CefBrowserView from
 * BrowserObjectPoolManager, takes its ChromiumWebBrowser, turns capture on or off, and reads the
 * script timeout from configuration. Execute_Script points rowEnumerator at the rows of a
 * DataTable and starts Begin_Execution. Begin_Execution reads the Command, Target and Value
 * columns of each row and opens pages, records timers, runs JavaScript with retries, takes
 * screenshots or exports PDFs. Results are stored in ResponseData under the row's Value. When the
 * loop ends it sets the AutoResetEvent given to the constructor, and ReleasePoolingObject or
 * Dispose hands the view back to the pool.
 */
using CefSharp;
using CefSharp.DevTools.Page;
using CefSharp.Enums;
using CefSharp.Wpf;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Controls.Browser.Misc;
using Selvivik.Controls.Browser.ViewModels;
using Selvivik.Controls.Browser.Views;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;

namespace Selvivik.Controls.Browser
{
    /// <summary>
    /// One instance drives one pooled view. The row cursor, ResponseData and wait handle are
    /// per-instance state that the command loop changes while it runs in the background.
    /// </summary>
    public class BrowserProcess : IDisposable
    {
        /// <summary>
        /// Set inside the constructor's dispatched action from the pooled view's browser. Nearly
        /// every method dereferences it, so it must be assigned before they run.
        /// </summary>
        private ChromiumWebBrowser _webbrowser;

        /// <summary>
        /// Mirrors the browser's IsBrowserInitialized flag. The constructor and both initialization
        /// handlers refresh it. Nothing in this class checks it before using the browser.
        /// </summary>
        private bool canUseBrowser;

        public ChromiumWebBrowser Webbrowser
        {
            get
            {
                return this._webbrowser;
            }
            set
            {
                this._webbrowser = value;
            }
        }

        public bool CanUseBrowser
        {
            get
            {
                return this.canUseBrowser;
            }
            set
            {
                this.canUseBrowser = value;
            }
        }

        /// <summary>
        /// When false, InitializeViz rows still wait one second but skip polling for the JavaScript
        /// context.
        /// </summary>
        public bool useV8Check
        {
            get;
            set;
        } = true;


        /// <summary>
        /// Shared cursor over the current script rows. Execute_Script replaces it and MoveNext
        /// advances it, so starting a new run resets where the running loop reads from.
        /// </summary>
        protected IEnumerator<DataRow> rowEnumerator;

        /// <summary>
        /// Receives the constructor's usePooling value, which has already been forced to true by
        /// then.
        /// </summary>
        private bool pooling;

        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetTopWindow(IntPtr hWnd);

        /// <summary>
        /// Timeout in seconds. The retry loops multiply it by 1000 and compare it with a stopwatch.
        /// The constructor overwrites the default of 30 with the configured value.
        /// </summary>
        protected int browserTimeout = 30;

        /// <summary>
        /// The pool entry whose Resource is the CefBrowserView this instance drives. Null only when
        /// the parameterless constructor is used.
        /// </summary>
        public BrowserPoolObject poolingObject;

        /// <summary>
        /// Signalled once Begin_Execution has walked every row or stopped early. Callers block on
        /// it because Execute_Script returns before the rows finish.
        /// </summary>
        private AutoResetEvent _waitHandle;

        /// <summary>
        /// Optional. RUNSCRIPTANDPOST rows post through it only when it is non-null and the row has
        /// a Value.
        /// </summary>
        private PostMessageDelegate CallBackDelegate;

        /// <summary>
        /// Completed by the loading handler. RunContinuationsAsynchronously means code awaiting it
        /// does not run inside the handler's TrySetResult call.
        /// </summary>
        private TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        private AutoResetEvent _navigationCompletedHandle;

        /// <summary>
        /// Begin_Execution declares a local with the same name, so row timings there never touch
        /// this field.
        /// </summary>
        private Stopwatch stopwatch;

        /// <summary>
        /// Filled only by the console message handler, one formatted line per message.
        /// </summary>
        private List<string> _responseLog;

        private AutoResetEvent _pageLoadhandle;

        /// <summary>
        /// Output of a run, keyed by each row's Value. The constructor replaces it with a fresh
        /// dictionary, and values are overwritten per key rather than appended.
        /// </summary>
        private Dictionary<string, object> _responseData = new Dictionary<string, object>();

        /// <summary>
        /// Called by the V8 wait loops once more than 50 checks have failed. Any exception from
        /// opening DevTools is swallowed, so repeated calls do no harm.
        /// </summary>
        public void opendevtools()
        {
            try
            {
                this.Webbrowser.ShowDevTools(null, 0, 0);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each call multiplies the hosting RadWindow's height and width by 0.999, so repeated
        /// calls compound. For example, a window 800 wide becomes 799.2. Focus is returned to the
        /// browser view afterwards, even when no RadWindow parent exists.
        /// </summary>
        public void resizebrowser()
        {
            try
            {
                CefBrowserView _browserControl = this.GetPoolingResource();
                // The window change is queued through ApplicationDispatcher because RadWindow and
                // the view are WPF objects.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    RadWindow radWindow = _browserControl.ParentOfType<RadWindow>();
                    bool flag = radWindow != null;
                    if (flag)
                    {
                        radWindow.Height = radWindow.Height * 99.9 / 100.0;
                        radWindow.Width = radWindow.Width * 99.9 / 100.0;
                    }
                    this.SetFocusToBrowserControl();
                }));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Any exception from closing DevTools is swallowed.
        /// </summary>
        public void closedevtools()
        {
            try
            {
                this.Webbrowser.CloseDevTools();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Callers read the results here after the wait handle is set. Replacing the dictionary
        /// from outside while rows run would split results between two dictionaries.
        /// </summary>
        public Dictionary<string, object> ResponseData
        {
            get
            {
                return this._responseData;
            }
            set
            {
                this._responseData = value;
            }
        }

        /// <summary>
        /// Leaves poolingObject and Webbrowser null. Methods that dereference Webbrowser need the
        /// other constructor.
        /// </summary>
        public BrowserProcess()
        {
        }

        /// <summary>
        /// Borrows a pooled browser view, wires it, and reads the timeout. browserCookies,
        /// cookieUrl and navigationUrl go only to the pool manager, and isCapture selects
        /// EnableCapture or DisableCapture on the view.
        /// </summary>
        public BrowserProcess(string navigationUrl, string cookieUrl, List<System.Net.Cookie> browserCookies, string browserPoolKey, bool isCapture, AutoResetEvent waitHandle, bool usePooling = true, PostMessageDelegate callBack = null)
        {
            Logger4Net.Write(LogLevel.Debug, "Constructor Entry: " + MethodInfo.GetCurrentMethod().Name);
            // The parameter is reassigned before use, so pooling is on for every instance and a
            // failed lookup below always throws the "Pool Exhausted" message.
            usePooling = true;
            // The pool lookup runs through the dispatcher. The null check that follows reads
            // poolingObject, so it relies on this action having already run.
            ApplicationDispatcher.Instance.Dispatch(new Action(async () =>
            {
                this.poolingObject = BrowserObjectPoolManager.Instance.GetSingleInstanceDriverPoolObject(browserPoolKey, navigationUrl, cookieUrl, browserCookies);
            }));
            // Throws when the pool gives no entry or an entry without a view. No handlers have
            // been attached at that point.
            bool flag = this.poolingObject == null || this.poolingObject.Resource == null;
            if (flag)
            {
                throw usePooling ? new ArgumentNullException("Pool Exhausted") : new ArgumentNullException("Null Driver Returned.");
            }
            this.pooling = usePooling;
            this._waitHandle = waitHandle;
            this.CallBackDelegate = callBack;
            this._responseData = new Dictionary<string, object>();
            this._responseLog = new List<string>();
            // Takes the browser from the pooled view on the dispatcher and records whether it is
            // already initialized. The event wiring below dereferences Webbrowser, so it depends
            // on this assignment having happened.
            ApplicationDispatcher.Instance.Dispatch(new Action(async () =>
            {
                CefBrowserView browserControl = this.poolingObject.Resource;
                this.Webbrowser = browserControl.browser;
                this.canUseBrowser = this.Webbrowser.IsBrowserInitialized;
                if (isCapture)
                {
                    browserControl.EnableCapture();
                }
                else
                {
                    browserControl.DisableCapture();
                }
            }));
            this.stopwatch = new Stopwatch();
            // Removing before adding keeps exactly one subscription to the initialization event
            // from this instance, even if the handler had been attached before.
            this.Webbrowser.IsBrowserInitializedChanged -= this.Webbrowser_IsBrowserInitializedChanged;
            this.Webbrowser.IsBrowserInitializedChanged += this.Webbrowser_IsBrowserInitializedChanged;
            // Subscribed without a prior removal. The handler removes itself the first time
            // loading stops.
            this.Webbrowser.LoadingStateChanged += this.Webbrowser_LoadingStateChanged;
            this._waitHandle = waitHandle;
            int num = 0;
            // A missing or non-numeric setting leaves num at 0. The retry loops then stop after
            // about one pass instead of 30 seconds.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out num);
            this.browserTimeout = num;
            Logger4Net.Write(LogLevel.Debug, "Constructor Exit: " + MethodInfo.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Once the browser reports it is initialized but has no address yet, it loads the
        /// EditableWebAddress from the pooled view's CefBrowserViewModel. This gives a fresh
        /// browser its starting page. CanUseBrowser is refreshed on every change, including when
        /// initialization flips back to false.
        /// </summary>
        private void Webbrowser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool flag = this.Webbrowser.IsBrowserInitialized && string.IsNullOrEmpty(this.Webbrowser.Address);
            if (flag)
            {
                CefBrowserView resource = this.poolingObject.Resource;
                CefBrowserViewModel cefBrowserViewModel = resource.DataContext as CefBrowserViewModel;
                resource.LoadWebUrl(cefBrowserViewModel.EditableWebAddress);
            }
            this.CanUseBrowser = this.Webbrowser.IsBrowserInitialized;
        }

        /// <summary>
        /// Reads ContextCreated from the browser's RenderProcessMessageHandler. If the handler is
        /// null or of another type, the cast or property read throws, the exception is logged and
        /// false is returned, so callers simply keep polling.
        /// </summary>
        public bool IsV8ContextAvailable()
        {
            bool contextCreated = false;
            try
            {
                RenderProcessMessageHandler renderProcessMessageHandler = (RenderProcessMessageHandler)this.Webbrowser.RenderProcessMessageHandler;
                contextCreated = renderProcessMessageHandler.ContextCreated;
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return contextCreated;
        }

        /// <summary>
        /// Writes each console message both to _responseLog and to the debug log in the same
        /// "LogLevel, Line, Source, Message" format. No subscription is made in the constructor.
        /// </summary>
        private void Webbrowser_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            this._responseLog.Add(string.Format("LogLevel : {0} ,Line : {1},Source : {2},Message : {3}", new object[]
            {
                e.Level,
                e.Line,
                e.Source,
                e.Message
            }));
            Logger4Net.Write(LogLevel.Debug, string.Format("LogLevel : {0} ,Line : {1},Source : {2},Message : {3}", new object[]
            {
                e.Level,
                e.Line,
                e.Source,
                e.Message
            }));
        }

        /// <summary>
        /// Reacts only when loading has finished. It unsubscribes so later page loads do not
        /// re-enter, and completes the task source; TrySetResult also tolerates a second
        /// completion.
        /// </summary>
        private void Webbrowser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs args)
        {
            bool flag = !args.IsLoading;
            if (flag)
            {
                this.Webbrowser.LoadingStateChanged -= this.Webbrowser_LoadingStateChanged;
                this._taskCompletionSource.TrySetResult(true);
            }
        }

        /// <summary>
        /// Asks the pooled view to navigate to an empty address. It does nothing when there is no
        /// pool entry.
        /// </summary>
        public void Execute_URL()
        {
            CefBrowserView cefBrowserView = null;
            if (this.poolingObject != null)
            {
                cefBrowserView = this.poolingObject.Resource;
                string address = string.Empty;
                cefBrowserView.Navigate(address);
            }
        }

        /// <summary>
        /// Drops any RunDuration entry from the previous run, points the cursor at the table's
        /// rows, and starts the command loop. Because Begin_Execution is async void, this returns
        /// at the loop's first await. Exceptions after that point never reach this catch, so
        /// completion is known only through the wait handle.
        /// </summary>
        public void Execute_Script(DataTable dataScripts)
        {
            Logger4Net.Write(LogLevel.Debug, "Method Entry: " + MethodInfo.GetCurrentMethod().Name);
            try
            {
                this.ResponseData.Remove("RunDuration");
                this.rowEnumerator = dataScripts.AsEnumerable().GetEnumerator();
                this.Begin_Execution(this.Webbrowser);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw;
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodInfo.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Runs one script and returns its value, or null. Scripts starting with "return" are
        /// evaluated and retried until they yield a non-null result. Other scripts are fired once.
        /// Both stop early on timeout or disposal. Exceptions are logged and the current result is
        /// returned.
        /// </summary>
        public async Task<object> ExecuteJavaScript(string script)
        {
            object result = null;
            try
            {
                // Decides when the retry loop may stop. A "return" script needs a non-null result,
                // while any other script counts as done after one pass.
                Func<object, string, bool> scriptCondition = delegate (object _result, string _script)
                {
                    bool result2 = false;
                    bool flag3 = _script.Trim().ToLower().StartsWith("return");
                    if (flag3)
                    {
                        bool flag4 = _result != null;
                        if (flag4)
                        {
                            result2 = true;
                        }
                        else
                        {
                            result2 = false;
                        }
                    }
                    else
                    {
                        result2 = true;
                    }
                    return result2;
                };
                // Queued on the dispatcher so a browser that is not yet initialized gets keyboard
                // focus before scripts run.
                ApplicationDispatcher.Instance.Dispatch(new Action(this.FocusBrowserIfNotInitialized));
                string script2 = script;
                // A bare "return" statement is not valid at top level, so it is wrapped in an
                // immediately invoked function. For example, "return document.title" becomes
                // "(function(){ return document.title } )();".
                bool flag = script.Trim().ToLower().StartsWith("return");
                if (flag)
                {
                    script2 = "(function(){ " + script + " } )();";
                }
                // Scripts that mention InitializeViz get a 200 ms head start before the first
                // attempt.
                bool flag2 = script.Trim().Contains("InitializeViz");
                if (flag2)
                {
                    await Task.Delay(200);
                }
                Stopwatch scriptWatch = new Stopwatch();
                scriptWatch.Start();
                // Each pass checks the elapsed time first. With browserTimeout 30 and a configured
                // sleep of 500 ms, a "return" script that keeps yielding null is tried about 60
                // times before giving up.
                while (true)
                {
                    bool flag5 = scriptWatch.ElapsedMilliseconds > this.browserTimeout * 1000;
                    if (flag5)
                    {
                        scriptWatch.Stop();
                        break;
                    }
                    bool flag6 = this.Webbrowser.IsDisposed;
                    if (flag6)
                    {
                        break;
                    }
                    // This test is case-sensitive and skips trimming, unlike the wrapping test
                    // above. Only text starting exactly with lowercase "return" is evaluated for a
                    // value, and anything else goes through ExecuteScriptAsync, which returns
                    // nothing.
                    bool flag3 = script.StartsWith("return");
                    if (flag3)
                    {
                        IFrame mainFrame = this.Webbrowser.GetMainFrame();
                        // Evaluated in the main frame. result is set only when evaluation succeeds
                        // with a non-null value, so a failed or empty evaluation leaves it null
                        // and the loop tries again. If the evaluation task faults, x.Result throws
                        // out of the await into the outer catch.
                        await mainFrame.EvaluateScriptAsync(script2, "about:blank", 1, null, false).ContinueWith(delegate (Task<JavascriptResponse> x)
                        {
                            JavascriptResponse response = x.Result;
                            bool flag7 = response.Success && response.Result != null;
                            if (flag7)
                            {
                                result = response.Result;
                            }
                        });
                    }
                    else
                    {
                        // Fire-and-forget execution. No value comes back, and scriptCondition
                        // treats such scripts as finished after this pass.
                        this.Webbrowser.ExecuteScriptAsync(script2);
                    }
                    // The pause between attempts comes from the SleepTimeWhileExcectingJS setting,
                    // in milliseconds. Thread.Sleep blocks whichever thread is running this method
                    // for that long.
                    string sleepTimeWhileExcectingJS = ConfigSharedData.Instance.ConfigSettings["SleepTimeWhileExcectingJS"].ToString();
                    int sleepTime = Convert.ToInt32(sleepTimeWhileExcectingJS);
                    Thread.Sleep(TimeSpan.FromMilliseconds(sleepTime));
                    bool conditionExecuted = scriptCondition(result, script);
                    if (conditionExecuted)
                    {
                        break;
                    }
                }
                Logger4Net.Write(LogLevel.Debug, string.Format("Cef Script Execute : {0} duration : {1}", script, scriptWatch.Elapsed.TotalSeconds));
                scriptWatch.Reset();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return result;
        }

        /// <summary>
        /// Focuses the pooled view. Callers reach it through the dispatcher because it touches a
        /// WPF element.
        /// </summary>
        private void SetFocusToBrowserControl()
        {
            if (this.poolingObject != null)
            {
                CefBrowserView resource = this.poolingObject.Resource;
                resource.Focus();
            }
        }

        /// <summary>
        /// Same rule as the lambda inside ExecuteJavaScript: true for scripts that do not start
        /// with "return" after trimming and lowercasing, and for "return" scripts only when the
        /// result is non-null.
        /// </summary>
        private bool scriptCondition(object _result, string _script)
        {
            bool result = false;
            bool flag = _script.Trim().ToLower().StartsWith("return");
            if (flag)
            {
                bool flag2 = _result != null;
                if (flag2)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Compares the script result with the expected text without regard to case. A null or
        /// empty value on either side never matches. For example, a result of "True" matches an
        /// expected "true".
        /// </summary>
        private bool CheckWaitCondition(object actualValue, string expectedValue)
        {
            bool result = false;
            bool flag = actualValue != null && !string.IsNullOrEmpty(actualValue.ToString()) && !string.IsNullOrEmpty(expectedValue);
            if (flag)
            {
                result = actualValue.ToString().ToLower().Equals(expectedValue.ToLower());
            }
            return result;
        }

        /// <summary>
        /// Advances the shared cursor and reports whether a row is available. It returns false when
        /// no script has been loaded, which makes Begin_Execution end immediately.
        /// </summary>
        private bool MoveNext()
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodInfo.GetCurrentMethod().Name));
            bool flag = this.rowEnumerator == null;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                bool flag2 = this.rowEnumerator.MoveNext();
                Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0} . eol = {1}", MethodInfo.GetCurrentMethod().Name, flag2.ToString()));
                result = flag2;
            }
            return result;
        }

        /// <summary>
        /// Processes rows in order, one command per row, and catches and logs failures per row so
        /// one bad row does not stop the rest. Only a failed VERIFYVALUE ends the loop early. In
        /// every case the wait handle is set at the end.
        /// </summary>
        private async void Begin_Execution(IWebBrowser browser)
        {
            Stopwatch stopwatch = null;
            Logger4Net.Write(LogLevel.Debug, "Method Entry: " + MethodInfo.GetCurrentMethod().Name);
            stopwatch = null;
            while (this.MoveNext())
            {
                try
                {
                    // Each row must have Command, Target and Value columns. The command is trimmed
                    // and uppercased before matching, while Target and Value keep their case.
                    string COMMAND = this.rowEnumerator.Current["Command"].ToString().Trim().ToUpper();
                    string targetElement = this.rowEnumerator.Current["Target"].ToString();
                    string targetValue = this.rowEnumerator.Current["Value"].ToString();
                    // The stopwatch is created once and reset after each row, so every logged time
                    // covers a single row.
                    bool flag3 = stopwatch == null;
                    if (flag3)
                    {
                        stopwatch = new Stopwatch();
                    }
                    stopwatch.Start();
                    // The Value is passed through SecurityCryptography.Crypt with the configured
                    // SecurityKey. The returned text replaces it only when non-empty, and if Crypt
                    // throws, the raw Value is kept.
                    bool flag4 = !string.IsNullOrEmpty(targetValue) && !string.IsNullOrEmpty(targetValue);
                    if (flag4)
                    {
                        try
                        {
                            string value = SecurityCryptography.Crypt(targetValue, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                            bool flag5 = !string.IsNullOrEmpty(value);
                            if (flag5)
                            {
                                targetValue = value;
                            }
                        }
                        catch
                        {
                        }
                    }
                    try
                    {
                        // A Target mentioning InitializeViz waits one second. Then, when
                        // useV8Check is on, it polls once a second for the JavaScript context
                        // before the command itself runs.
                        if (targetElement.Contains("InitializeViz"))
                        {
                            Logger4Net.Write(LogLevel.Debug, targetElement + " : waiting for V8Context.");
                            await Task.Delay(1000);
                            bool flag5 = this.useV8Check;
                            if (flag5)
                            {
                                int times = 0;
                                // The counter runs from 0. The loop gives up once it passes 100,
                                // so there are at most 101 one-second sleeps. From the 52nd failed
                                // check on, DevTools is opened on every pass.
                                while (!this.IsV8ContextAvailable())
                                {
                                    bool flag6 = times > 100;
                                    if (flag6)
                                    {
                                        break;
                                    }
                                    bool flag7 = times > 50;
                                    if (flag7)
                                    {
                                        this.opendevtools();
                                    }
                                    Logger4Net.Write(LogLevel.Debug, targetElement + " : waiting for V8Context.");
                                    times++;
                                    Thread.Sleep(1000);
                                }
                            }
                        }
                        // OPEN, OPENWINDOW and OPENWINDOWANDWAIT rows navigate by setting the
                        // Address to the Target. The context wait then runs inside the dispatched
                        // action.
                        bool flag8 = this.pageOpenCommands.Contains(COMMAND.ToUpper());
                        if (flag8)
                        {
                            ApplicationDispatcher.Instance.Dispatch(new Action(async () =>
                            {
                                this.Webbrowser.Address = targetElement;
                                // Waits up to 500 ms for the browser to report it is initialized,
                                // then continues whether or not it did.
                                SpinWait.SpinUntil(() => this.Webbrowser.IsBrowserInitialized, 500);
                                int times = 0;
                                while (!this.IsV8ContextAvailable())
                                {
                                    if (times > 100)
                                    {
                                        break;
                                    }
                                    if (times > 50)
                                    {
                                        this.opendevtools();
                                    }
                                    Logger4Net.Write(LogLevel.Debug, " : waiting for V8Context.");
                                    times++;
                                    Thread.Sleep(1000);
                                }
                                Logger4Net.Write(LogLevel.Debug, targetElement + " : waiting for V8Context.");
                            }));
                        }
                        else
                        {
                            // STARTTIMER and STOPTIMER both store the current time under the row's
                            // Value, replacing any earlier entry. A pair of rows with different
                            // Values therefore leaves two timestamps for the caller to subtract.
                            bool flag9 = COMMAND.ToUpper().Equals("STARTTIMER");
                            if (flag9)
                            {
                                bool flag10 = targetValue.Trim() == string.Empty;
                                if (!flag10)
                                {
                                    bool flag11 = this.ResponseData.ContainsKey(targetValue);
                                    if (flag11)
                                    {
                                        this.ResponseData.Remove(targetValue);
                                    }
                                    bool flag12 = string.IsNullOrEmpty(targetValue);
                                    if (!flag12)
                                    {
                                        this.ResponseData.Add(targetValue, DateTime.Now);
                                    }
                                }
                            }
                            else
                            {
                                bool flag13 = COMMAND.ToUpper().Equals("STOPTIMER");
                                if (flag13)
                                {
                                    bool flag14 = targetValue.Trim() == string.Empty;
                                    if (!flag14)
                                    {
                                        bool flag15 = this.ResponseData.ContainsKey(targetValue);
                                        if (flag15)
                                        {
                                            this.ResponseData.Remove(targetValue);
                                        }
                                        bool flag16 = string.IsNullOrEmpty(targetValue);
                                        if (!flag16)
                                        {
                                            this.ResponseData.Add(targetValue, DateTime.Now);
                                        }
                                    }
                                }
                                else
                                {
                                    // VERIFYVALUE lowercases the script result but not the
                                    // expected Value. A result of "Ready" therefore matches a
                                    // Value of "ready" but not "Ready". Any result that does not
                                    // match the expected Value ends the whole run.
                                    bool flag17 = COMMAND.ToUpper().Equals("VERIFYVALUE");
                                    if (flag17)
                                    {
                                        try
                                        {
                                            object verify = await this.ExecuteJavaScript(targetElement.Trim());
                                            bool flag18 = verify == null || !(verify.ToString().ToLower() == targetValue);
                                            if (flag18)
                                            {
                                                // Records the failed Target under VerifyError, then
                                                // breaks out of the row loop, skipping every later
                                                // row.
                                                this.ResponseData.Add("VerifyError", targetElement + " value verification failed.");
                                                break;
                                            }
                                            // A passed verification goes straight to the next row,
                                            // skipping this row's timing log and the stopwatch
                                            // reset, so its time is added into the next row's
                                            // measurement.
                                            continue;
                                        }
                                        catch (InvalidOperationException ex2)
                                        {
                                            string iopex = this.Webbrowser.Address;
                                            throw new Exception(ex2.Message);
                                        }
                                        catch (Exception ex3)
                                        {
                                            Logger4Net.Write(LogLevel.Error, "Exception while checking value");
                                            Logger4Net.WriteException(ex3);
                                        }
                                    }
                                    else
                                    {
                                        // RUNSCRIPTANDWAIT with a Value reruns the Target script
                                        // until its result matches the Value, without regard to
                                        // case, or until browserTimeout seconds pass or the
                                        // browser is disposed. Without a Value it runs once.
                                        bool flag19 = COMMAND.ToUpper().Equals("RUNSCRIPTANDWAIT");
                                        if (flag19)
                                        {
                                            bool flag20 = !string.IsNullOrEmpty(targetValue);
                                            if (flag20)
                                            {
                                                Func<object, string, bool> CheckWaitCondition = new Func<object, string, bool>(this.CheckWaitCondition);
                                                object value2 = null;
                                                Stopwatch codeTimer = new Stopwatch();
                                                codeTimer.Start();
                                                while (!this.Webbrowser.IsDisposed)
                                                {
                                                    // Each ExecuteJavaScript call can itself take up to
                                                    // the full timeout, so the total wait can exceed
                                                    // browserTimeout.
                                                    bool flag21 = codeTimer.ElapsedMilliseconds > (long)this.browserTimeout * 1000L;
                                                    if (flag21)
                                                    {
                                                        codeTimer.Stop();
                                                        codeTimer.Reset();
                                                        break;
                                                    }
                                                    value2 = await this.ExecuteJavaScript(targetElement);
                                                    bool flag22 = CheckWaitCondition(value2, targetValue);
                                                    if (flag22)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                await this.ExecuteJavaScript(targetElement);
                                            }
                                        }
                                        else
                                        {
                                            // RUNSCRIPT stores the script's result under the row's
                                            // Value, replacing any earlier entry. A blank Value
                                            // discards the result.
                                            bool flag23 = COMMAND.ToUpper().Equals("RUNSCRIPT");
                                            if (flag23)
                                            {
                                                try
                                                {
                                                    object result = await this.ExecuteJavaScript(targetElement.Trim());
                                                    bool flag24 = targetValue.Trim() != string.Empty;
                                                    if (flag24)
                                                    {
                                                        bool flag25 = this.ResponseData.ContainsKey(targetValue);
                                                        if (flag25)
                                                        {
                                                            this.ResponseData.Remove(targetValue);
                                                        }
                                                        bool flag26 = !string.IsNullOrEmpty(targetValue);
                                                        if (flag26)
                                                        {
                                                            this.ResponseData.Add(targetValue, result);
                                                        }
                                                    }
                                                }
                                                catch (Exception ex4)
                                                {
                                                    Logger4Net.WriteException(ex4);
                                                }
                                            }
                                            else
                                            {
                                                // RUNSCRIPTANDPOST posts a LIVEPREVIEW message
                                                // naming the Value before running the script. After
                                                // storing the result, it posts a REPORTPAGE message
                                                // that carries the whole ResponseData dictionary,
                                                // not just this result.
                                                bool flag27 = COMMAND.ToUpper().Equals("RUNSCRIPTANDPOST");
                                                if (flag27)
                                                {
                                                    try
                                                    {
                                                        bool flag28 = this.CallBackDelegate != null && !string.IsNullOrEmpty(targetValue);
                                                        if (flag28)
                                                        {
                                                            this.CallBackDelegate(new CustomDelegateArgs
                                                            {
                                                                Type = CustomEventArgType.LIVEPREVIEW,
                                                                Message = targetValue
                                                            });
                                                        }
                                                        object result2 = await this.ExecuteJavaScript(targetElement.Trim());
                                                        bool flag29 = targetValue.Trim() != string.Empty;
                                                        if (flag29)
                                                        {
                                                            bool flag30 = this.ResponseData.ContainsKey(targetValue);
                                                            if (flag30)
                                                            {
                                                                this.ResponseData.Remove(targetValue);
                                                            }
                                                            bool flag31 = !string.IsNullOrEmpty(targetValue);
                                                            if (flag31)
                                                            {
                                                                this.ResponseData.Add(targetValue, result2);
                                                            }
                                                            bool flag32 = this.CallBackDelegate != null && !string.IsNullOrEmpty(targetValue);
                                                            if (flag32)
                                                            {
                                                                this.CallBackDelegate(new CustomDelegateArgs
                                                                {
                                                                    Type = CustomEventArgType.REPORTPAGE,
                                                                    Name = targetValue,
                                                                    Data = this.ResponseData
                                                                });
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex5)
                                                    {
                                                        Logger4Net.WriteException(ex5);
                                                    }
                                                }
                                                else
                                                {
                                                    // GETIMAGE stores screenshot bytes under the Value.
                                                    // The bytes are those of a placeholder image when
                                                    // the capture fails.
                                                    bool flag33 = COMMAND.ToUpper().Equals("GETIMAGE");
                                                    if (flag33)
                                                    {
                                                        byte[] ScreenShot = await this.GetScreenshotBinary();
                                                        bool flag34 = targetValue.Trim() != string.Empty;
                                                        if (flag34)
                                                        {
                                                            bool flag35 = this.ResponseData.ContainsKey(targetValue);
                                                            if (flag35)
                                                            {
                                                                this.ResponseData.Remove(targetValue);
                                                            }
                                                            bool flag36 = !string.IsNullOrEmpty(targetValue);
                                                            if (flag36)
                                                            {
                                                                this.ResponseData.Add(targetValue, ScreenShot);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // GETREPORTPAGEPDF prints the page to a temporary
                                                        // PDF, keeps every page from the second one on, and
                                                        // stores the bytes under the Value.
                                                        bool flag37 = COMMAND.ToUpper().Equals("GETREPORTPAGEPDF");
                                                        if (flag37)
                                                        {
                                                            try
                                                            {
                                                                await this.SaveScreenshot();
                                                                string ReportName = targetValue.Trim();
                                                                string folderPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP", "ScreenShots");
                                                                bool flag38 = !Directory.Exists(folderPath);
                                                                if (flag38)
                                                                {
                                                                    Directory.CreateDirectory(folderPath);
                                                                }
                                                                // The Value is used as a format string, so a "{0}"
                                                                // in it is replaced with a new GUID. For example,
                                                                // "Sales_{0}" gives "Sales_<guid>.pdf", while a
                                                                // plain "Sales" gives "Sales.pdf".
                                                                string PDFPath = Path.Combine(folderPath, string.Format(ReportName + ".pdf", Guid.NewGuid().ToString()));
                                                                // Landscape with no margins, headers, footers or
                                                                // backgrounds. Awaiting the continuation means
                                                                // ResponseData is filled before the row finishes.
                                                                await this.Webbrowser.PrintToPdfAsync(PDFPath, new PdfPrintSettings
                                                                {
                                                                    MarginType = CefPdfPrintMarginType.None,
                                                                    MarginBottom = 0.0,
                                                                    MarginTop = 0.0,
                                                                    MarginLeft = 0.0,
                                                                    MarginRight = 0.0,
                                                                    HeaderFooterEnabled = false,
                                                                    BackgroundsEnabled = false,
                                                                    Landscape = true
                                                                }).ContinueWith(delegate (Task<bool> exit)
                                                                {
                                                                    try
                                                                    {
                                                                        // After a print that reports success, this waits
                                                                        // with no delay until the file can be opened
                                                                        // exclusively and is non-empty. A failed print does
                                                                        // not wait: the read below throws and is logged.
                                                                        do
                                                                        {
                                                                        }
                                                                        while (exit.Result && !this.IsFileReady(PDFPath));
                                                                        byte[] byteArrray2 = File.ReadAllBytes(PDFPath);
                                                                        PdfReader reader1 = new PdfReader(byteArrray2);
                                                                        using (MemoryStream memoryStream = new MemoryStream())
                                                                        {
                                                                            using (Document document = new Document())
                                                                            {
                                                                                using (PdfCopy copy = new PdfCopy(document, memoryStream))
                                                                                {
                                                                                    document.Open();
                                                                                    // The loop starts at page 2, so the first printed
                                                                                    // page is left out of the stored PDF.
                                                                                    for (int i = 2; i <= reader1.NumberOfPages; i++)
                                                                                    {
                                                                                        copy.AddPage(copy.GetImportedPage(reader1, i));
                                                                                    }
                                                                                    document.Close();
                                                                                }
                                                                            }
                                                                            byteArrray2 = memoryStream.ToArray();
                                                                            // Uses Add, not replace, so a Value already in
                                                                            // ResponseData makes this throw. The pdfException
                                                                            // catch logs it, and the temporary file is then left
                                                                            // on disk.
                                                                            this.ResponseData.Add(targetValue, byteArrray2);
                                                                        }
                                                                        try
                                                                        {
                                                                            // Deleting the temporary PDF is best effort, and a
                                                                            // failure is ignored.
                                                                            File.Delete(PDFPath);
                                                                        }
                                                                        catch
                                                                        {
                                                                        }
                                                                    }
                                                                    catch (Exception pdfException)
                                                                    {
                                                                        Logger4Net.WriteException(pdfException);
                                                                    }
                                                                });
                                                            }
                                                            catch (InvalidOperationException ex6)
                                                            {
                                                                string iopex2 = this.Webbrowser.Address;
                                                                throw new Exception(ex6.Message);
                                                            }
                                                            catch (Exception ex7)
                                                            {
                                                                Logger4Net.Write(LogLevel.Error, "Exception while checking value");
                                                                Logger4Net.WriteException(ex7);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex1)
                    {
                        Logger4Net.WriteException(ex1);
                    }
                    // Logs the Target as "Command" together with the Value. After the decryption
                    // step above, that Value may be the converted text.
                    Logger4Net.Write(LogLevel.Debug, string.Format("Command :{0}, Value:{1}", targetElement, targetValue));
                    stopwatch.Stop();
                    Logger4Net.Write(LogLevel.Debug, string.Format("Time taken to run {0} : {1} ", COMMAND + "=>" + targetElement, stopwatch.Elapsed.ToString()));
                    stopwatch.Reset();
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

            }
            // Set even when the loop ends early through a break, so a waiting caller is always
            // released once the loop exits.
            this._waitHandle.Set();
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodInfo.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Enlarges the browser to the primary screen size, waits ten seconds, maximizes the
        /// hosting RadWindow, and captures a screen-sized viewport through DevTools. It then
        /// minimizes the window and restores the browser size. If the capture fails, the bytes of
        /// Images/unavailable-image.jpg are returned.
        /// </summary>
        private async Task<byte[]> GetScreenshotBinary()
        {
            double height = 0.0;
            double width = 0.0;
            byte[] screenShot = null;
            IBrowser browser = this.Webbrowser.GetBrowser();
            using (CefSharp.DevTools.DevToolsClient devToolsClient = browser.GetDevToolsClient())
            {
                // The original size is saved before enlarging, on the dispatcher, so the restore
                // below can put it back.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    height = this.Webbrowser.Height;
                    width = this.Webbrowser.Width;
                    this.Webbrowser.Height = SystemParameters.PrimaryScreenHeight;
                    this.Webbrowser.Width = SystemParameters.PrimaryScreenWidth;
                }));
                // Invalidating the view requests a repaint at the new size. The fixed 10 second
                // delay then gives the page time to lay out before capture.
                IBrowserHost host = browser.GetHost();
                host.Invalidate(PaintElementType.View);
                await Task.Delay(10000);
                try
                {
                    CefBrowserView _browserControl = this.GetPoolingResource();
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        RadWindow radWindow = _browserControl.ParentOfType<RadWindow>();
                        bool flag = radWindow != null;
                        if (flag)
                        {
                            radWindow.Owner = Application.Current.MainWindow;
                            radWindow.WindowState = WindowState.Maximized;
                        }
                    }));
                    // The viewport matches the primary screen in pixels at scale 1.0, regardless
                    // of the browser's restored size.
                    Viewport viewport = new Viewport
                    {
                        Width = Convert.ToInt64(SystemParameters.PrimaryScreenWidth),
                        Height = Convert.ToInt64(SystemParameters.PrimaryScreenHeight),
                        Scale = 1.0
                    };
                    CaptureScreenshotResponse screenshot = await devToolsClient.Page.CaptureScreenshotAsync(null, null, viewport, null, null, null);
                    // After capture the window is minimized and focus returns to the browser view.
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        RadWindow radWindow = _browserControl.ParentOfType<RadWindow>();
                        bool flag = radWindow != null;
                        if (flag)
                        {
                            radWindow.Owner = Application.Current.MainWindow;
                            radWindow.WindowState = WindowState.Minimized;
                        }
                        this.SetFocusToBrowserControl();
                    }));
                    screenShot = screenshot.Data;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            // Restores the saved size outside the DevTools block, so it runs whether or not the
            // capture succeeded.
            ApplicationDispatcher.Instance.Dispatch(new Action(() =>
            {
                this.Webbrowser.Height = height;
                this.Webbrowser.Width = width;
            }));
            // A null result means the capture threw or returned no data, and the placeholder file
            // must exist under the executing directory.
            bool flag2 = screenShot == null;
            if (flag2)
            {
                string path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "Images", "unavailable-image.jpg");
                screenShot = File.ReadAllBytes(path);
            }
            return screenShot;
        }

        /// <summary>
        /// Encodes a single frame as PNG. GetBuffer returns the stream's internal array, whose
        /// length can exceed the number of PNG bytes written.
        /// </summary>
        public byte[] ImageToBytes(InteropBitmap imgSource)
        {
            MemoryStream memoryStream = new MemoryStream();
            PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(imgSource));
            pngBitmapEncoder.Save(memoryStream);
            return memoryStream.GetBuffer();
        }

        /// <summary>
        /// Requests a repaint and makes sure the TEMP/ScreenShots folder exists. The generated
        /// CEF_&lt;guid&gt;.png path serves only in the existence check, and no image is written
        /// here. Errors are ignored.
        /// </summary>
        private async Task SaveScreenshot()
        {
            try
            {
                IBrowser browser = this.Webbrowser.GetBrowser();
                IBrowserHost host = browser.GetHost();
                host.Invalidate(PaintElementType.View);
                string directoryPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP", "ScreenShots");
                string path = Path.Combine(directoryPath, string.Format("CEF_{0}.png", Guid.NewGuid().ToString()));
                bool flag = !File.Exists(path) && !Directory.Exists(directoryPath);
                if (flag)
                {
                    Directory.CreateDirectory(directoryPath);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies the browser's initialization state into CanUseBrowser and logs it.
        /// </summary>
        private void _webbrowser_BrowserInitialized(object sender, EventArgs e)
        {
            Logger4Net.Write(LogLevel.Debug, "chromiumbrowser_BrowserInitialized");
            this.CanUseBrowser = this._webbrowser.IsBrowserInitialized;
            Logger4Net.Write(LogLevel.Debug, string.Format("IsBrowserInitialized : {0}", this._webbrowser.IsBrowserInitialized.ToString()));
        }

        /// <summary>
        /// Converts the given cookies and sets each one for the scheme and authority of the url. It
        /// then logs the cookies CEF reports for that origin. A null cookie list yields an empty
        /// list, so nothing is set.
        /// </summary>
        private async Task SetBrowserCookies(RequestContext currentBrowserContext, string url, List<System.Net.Cookie> cookies)
        {
            List<global::CefSharp.Cookie> Cefcookies = new List<global::CefSharp.Cookie>();
            bool flag = cookies != null;
            if (flag)
            {
                Cefcookies = this.TransformCookie(cookies);
            }
            CefSharp.ICookieManager cookieManager = currentBrowserContext.GetCookieManager(null);
            Uri uri = new Uri(url);
            string uriString = uri.GetLeftPart(UriPartial.Authority).ToString();
            bool flag2 = Cefcookies != null && !string.IsNullOrEmpty(url);
            if (flag2)
            {
                using (List<global::CefSharp.Cookie>.Enumerator enumerator = Cefcookies.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        global::CefSharp.Cookie cookie = enumerator.Current;
                        // Each cookie's success or failure is only logged. A failed cookie does
                        // not stop the rest.
                        bool result = cookieManager.SetCookie(uriString, cookie, null);
                        bool flag3 = result;
                        if (flag3)
                        {
                            Logger4Net.Write(LogLevel.Debug, "Able to apply cookie for Cefsharp");
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Debug, "Unable to apply cookie for Cefsharp");
                        }
                    }
                }
                // The listing runs in a continuation that is not awaited, so this method can
                // finish before the log lines appear. Errors while listing are ignored.
                cookieManager.VisitUrlCookiesAsync(uriString, false).ContinueWith(delegate (Task<List<global::CefSharp.Cookie>> previous)
                {
                    try
                    {
                        List<global::CefSharp.Cookie> result3 = previous.Result;
                        foreach (global::CefSharp.Cookie cookie3 in result3)
                        {
                            Logger4Net.Write(LogLevel.Info, string.Format("Cookie exists for CefSharp: Name {0} - created: {1} ", cookie3.Name, cookie3.Creation));
                        }
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Copies name, value, domain, path, HttpOnly and Secure, sets SameSite to NoRestriction,
        /// and ignores each source cookie's own expiry. Every cookie expires CookieExpiryAddHours
        /// after conversion. With a setting of 8, a cookie converted at 09:00 expires at 17:00.
        /// </summary>
        private List<global::CefSharp.Cookie> TransformCookie(List<System.Net.Cookie> cookies)
        {
            string v = ConfigSharedData.Instance.ConfigSettings["CookieExpiryAddHours"].ToString();
            double num = Convert.ToDouble(v);
            List<global::CefSharp.Cookie> list = new List<global::CefSharp.Cookie>();
            foreach (System.Net.Cookie cookie in cookies)
            {
                list.Add(new global::CefSharp.Cookie
                {
                    Name = cookie.Name,
                    Value = cookie.Value,
                    Domain = cookie.Domain,
                    Path = cookie.Path,
                    HttpOnly = cookie.HttpOnly,
                    Expires = new DateTime?(DateTime.Now.AddHours(num)),
                    Secure = cookie.Secure,
                    SameSite = CookieSameSite.NoRestriction
                });
            }
            return list;
        }

        /// <summary>
        /// Waits on the bitmap task through Result, saves the bitmap to a new CEF_&lt;guid&gt;.png
        /// file in TEMP/ScreenShots, and disposes it. A faulted task or a failed save is logged.
        /// </summary>
        private void DisplayBitmap(Task<System.Drawing.Bitmap> task)
        {
            try
            {
                string directoryPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP", "ScreenShots");
                string text = Path.Combine(directoryPath, string.Format("CEF_{0}.png", Guid.NewGuid().ToString()));
                // The folder is created only when it is missing. A new GUID name makes the file
                // check false in practice.
                bool flag = !File.Exists(text) && !Directory.Exists(directoryPath);
                if (flag)
                {
                    Directory.CreateDirectory(directoryPath);
                }
                Logger4Net.Write(LogLevel.Debug, string.Format("Screenshot ready. Saving to {0}", text));
                System.Drawing.Bitmap result = task.Result;
                result.Save(text);
                result.Dispose();
                Logger4Net.Write(LogLevel.Debug, "Screenshot saved...");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns the pool entry and waits one second before clearing the pool for the entry's
        /// key. Dispose releases but does not clear. Failures are logged, not thrown.
        /// </summary>
        public void ReleasePoolingObject()
        {
            Logger4Net.Write(LogLevel.Debug, "Method Entry: " + MethodInfo.GetCurrentMethod().Name);
            try
            {
                if (this.poolingObject != null)
                {
                    BrowserObjectPoolManager.Instance.ReleasePoolObject(this.poolingObject);
                    Thread.Sleep(TimeSpan.FromMilliseconds(1000.0));
                    BrowserObjectPoolManager.Instance.ClearPool(this.poolingObject.Key);
                    Logger4Net.Write(LogLevel.Debug, string.Format("Event :{0} '{1}' release to pool", MethodInfo.GetCurrentMethod().Name, this.poolingObject.Key));
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodInfo.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Detaches the three browser handlers and returns the pool entry to the pool. Removing a
        /// handler that was never added, as with ConsoleMessage here, does nothing. poolingObject
        /// is not cleared, so calling ReleasePoolingObject afterwards releases the same entry
        /// again.
        /// </summary>
        public void Dispose()
        {
            if (this.Webbrowser != null)
            {
                this.Webbrowser.IsBrowserInitializedChanged -= this.Webbrowser_IsBrowserInitializedChanged;
                this.Webbrowser.LoadingStateChanged -= this.Webbrowser_LoadingStateChanged;
                this.Webbrowser.ConsoleMessage -= this.Webbrowser_ConsoleMessage;
            }
            if (this.poolingObject != null)
            {
                BrowserObjectPoolManager.Instance.ReleasePoolObject(this.poolingObject);
            }
            // Forces a full garbage collection on every dispose. The SuppressFinalize call that
            // follows has no effect here, since this class declares no finalizer.
            GC.Collect();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the pooled view, or null when there is no pool entry.
        /// </summary>
        public CefBrowserView GetPoolingResource()
        {
            CefBrowserView cefBrowserView = null;
            if (this.poolingObject != null)
            {
                cefBrowserView = this.poolingObject.Resource;
            }
            return cefBrowserView;
        }

        /// <summary>
        /// Begin_Execution compares the trimmed, uppercased command against these names exactly.
        /// </summary>
        private string[] pageOpenCommands = new string[]
        {
            "OPEN",
            "OPENWINDOW",
            "OPENWINDOWANDWAIT"
        };

        private string[] clickCommands = new string[]
        {
            "CLICK",
            "CLICKANDWAIT",
            "CLICK AT",
            "CLICKAT"
        };

        private string[] selectCommands = new string[]
        {
            "SELECT",
            "SELECTANDWAIT"
        };

        private string[] browserLoginCommands = new string[]
        {
            "BROWSERLOGINWINDOW"
        };

        private string[] talbeauLoginFailureText = new string[]
        {
            "Your account or password is incorrect. Please try again or click Forgot password",
            "Both email and password must be specified",
            "Unable to Sign In.",
            "This site is suspended."
        };

        /// <summary>
        /// True only when the file can be opened with no sharing allowed and already holds at least
        /// one byte. A missing file, a lock held by another process or any other error gives false.
        /// The PDF step spins on this until the printer has released its file.
        /// </summary>
        public bool IsFileReady(string filename)
        {
            bool result;
            try
            {
                using (FileStream fileStream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    result = (fileStream.Length > 0L);
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Focuses the view only while the browser is not yet initialized. It contains no await and
        /// runs to completion when called.
        /// </summary>
        private async void FocusBrowserIfNotInitialized()
        {
            bool flag = !this.Webbrowser.IsBrowserInitialized;
            if (flag)
            {
                this.SetFocusToBrowserControl();
            }
        }
    }
}
