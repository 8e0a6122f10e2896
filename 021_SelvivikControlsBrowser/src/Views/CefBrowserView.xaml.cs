/*
 * Hosts a CefSharp WPF Chromium browser inside a user control. It wires request, display,
 * accessibility, download and render-process handlers into the browser, and copies System.Net
 * cookies into the browser's cookie store before navigation. The URL constructor creates a
 * CefBrowserViewModel as the DataContext, and LoadWebUrl, Navigate, GetSource and Dispose later
 * cast it back. Scripts run through two polling loops: ExecuteJavascript sleeps 5 s between tries,
 * while ExecuteJavaScript awaits 500 ms. Both wrap "return" scripts in a function and retry until
 * they get a non-null result or time out. The capture button uses that polling to drive a
 * page-side capture flow and minimizes the hosting RadWindow.
 */
using CefSharp;
using CefSharp.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Dynamic;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Input;

using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;

using Selvivik.Controls.Browser.ViewModels;
using Selvivik.Controls.Browser.Views;
using Telerik.Windows.Controls;
using System.Linq;
using Selvivik.Common;
using Cookie = System.Net.Cookie;

namespace Selvivik.Controls.Browser.Views
{
    /// <summary>
    /// Interaction logic for CefBrowserView.xaml
    /// </summary>
    public partial class CefBrowserView : UserControl, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Serializes calls to ExecuteJavascript(string) so that only one of its polling loops runs
        /// at a time per instance.
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// Timeout in seconds for ExecuteJavascript(string), compared as browserTimeout * 1000
        /// against a stopwatch, so the default of 30 gives 30000 ms. ExecuteJavaScript(string, int)
        /// takes a parameter of the same name that shadows this field.
        /// </summary>
        protected int browserTimeout = 30;

        private List<Cookie> _browserCookies;

        /// <summary>
        /// The getter creates an empty list when the field is null, so it never returns null.
        /// Assigning null and then reading therefore yields a fresh empty list. The setter skips
        /// the assignment when it is given the same reference.
        /// </summary>
        public List<Cookie> BrowserCookies
        {
            get
            {
                if (_browserCookies == null)
                {
                    _browserCookies = new List<Cookie>();
                }
                return _browserCookies;
            }
            set
            {
               if(value!=_browserCookies)
                {
                    _browserCookies = value;
                }
            }
        }

        private string _url_re;

        /// <summary>
        /// Holds the cookie URL given to the constructor; Navigate falls back to it when called
        /// with a null or empty URL.
        /// </summary>
        public string URL_REQ
        {
            get { return _url_re; }
            set
            {
                _url_re = value;               
            }
        }

        /// <summary>
        /// Configures the browser handlers only. No view model, cookies or browser event hookups
        /// are set here, so LoadWebUrl and Dispose need a CefBrowserViewModel assigned to
        /// DataContext by the caller.
        /// </summary>
        public CefBrowserView()
        {
            InitializeComponent();

            LoadBrowserSettings();
        }

        public CefBrowserView(string url, string cookieUrl, string instanceId,List<Cookie> cookies=null)
            
        {
            // Must come before LoadBrowserSettings, because that method assigns handlers to the
            // browser element created from the XAML.
            InitializeComponent();

            LoadBrowserSettings();
            // An empty or null id is replaced by a GUID with its dashes removed, giving 32 hex
            // characters.
            if (string.IsNullOrEmpty(instanceId))
            {
                instanceId = Guid.NewGuid().ToString().Replace("-", string.Empty);
            }
            CefBrowserViewModel cefViewModel = new CefBrowserViewModel(url, instanceId, cookies);
            this.DataContext = cefViewModel;

            BrowserCookies = cookies;
            URL_REQ = cookieUrl;


            // SetBrowserCookies contains no await, so it runs to its end before the constructor
            // continues. Cookies are pushed only when a cookie URL is supplied.
            if (!string.IsNullOrEmpty(cookieUrl))
            {
                SetBrowserCookies(cookieUrl, cookies);
            }

            // When the browser finishes initializing, this handler gives it focus and sets
            // IsResourceInitialized.
            browser.IsBrowserInitializedChanged += BrowserIsBrowserInitializedChanged;

            browser.TitleChanged += browser_TitleChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when there are subscribers.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        private string _title;
        /// <summary>
        /// Fed by browser_TitleChanged and raises PropertyChanged on every set, even when the value
        /// is unchanged.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// A null NewValue throws in ToString; the exception is caught and logged, and Title keeps
        /// its previous value.
        /// </summary>
        private void browser_TitleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                Title = e.NewValue.ToString();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Throws if DataContext is null or not a CefBrowserViewModel. The address must be set
        /// before GoCommand runs, because the command navigates to whatever EditableWebAddress
        /// holds.
        /// </summary>
        public void LoadWebUrl(string webaddress)
        {
            CefBrowserViewModel viewModel = (CefBrowserViewModel)this.DataContext;
            viewModel.EditableWebAddress = webaddress;
            viewModel.GoCommand.Execute();
        }

        public void GetDownloadFile()
        {

        }

        /// <summary>
        /// Evaluate JavaScript.
        /// </summary>
        /// <param name="script">Script to evaluate.</param>
        /// <returns>Task.Result: If successful then the tived value for the script will be returned.</returns>
        public async Task<object> ExecuteJavascript(string script)
        {
            // Nothing is awaited inside the lock; the awaits live in dispatched lambdas. The whole
            // loop, sleeps included, therefore runs on the calling thread, and the caller gets a
            // task that has already finished.
            lock (lockObject)
            {
                object result = null;
                try
                {
                    // A script beginning with "return" (trimmed, any case) counts as done only
                    // once a non-null result arrives. Any other script counts as done after the
                    // first pass. For example, "Return 1" waits for a value, while "alert(1)"
                    // exits after one iteration.
                    bool iscondition(object _result, string _script)
                    {
                        bool status = false;
                        if (_script.Trim().ToLower().StartsWith("return"))
                        {
                            if (_result != null)
                                status = true;
                            else
                                status = false;
                        }
                        else
                            status = true;
                        return status;

                    }
                    Action actionWrapper1 = null;
                    Action actionWrapper2 = null;

                    // Queues a focus request before the first evaluation; SetFocusToBrowserControl
                    // queues a second dispatch of its own.
                    ApplicationDispatcher.Instance.Dispatch(async () =>
                    {
                        if (browser != null)
                            SetFocusToBrowserControl();
                    });

               

                    string modifiedScript = script;
                    // A bare return is not valid at the top level of an evaluated script, so
                    // "return document.title" becomes "(function(){ return document.title } )();".
                    if (script.Trim().ToLower().StartsWith("return"))
                        modifiedScript = "(function(){ " + script + " } )();";

                    Stopwatch wsTimer = new Stopwatch();
                    wsTimer.Start();
                    do
                    {
                        // The timeout is checked only at the start of each pass. A pass that
                        // starts just before 30 s still sleeps 5 s, so the call can take about 35
                        // s, and a "return" script that timed out yields null.
                        if (wsTimer.ElapsedMilliseconds > (browserTimeout * 1000))
                        {
                            wsTimer.Stop();
                            break;
                        }

                        // Both branches dispatch the same evaluation of modifiedScript. This check
                        // is case-sensitive and untrimmed, unlike the wrap check above, but either
                        // branch evaluates the same text.
                        if (script.StartsWith("return"))
                        {
                            actionWrapper1 = async () =>
                            {
                                try
                                {
                                    await browser.EvaluateScriptAsync(modifiedScript).ContinueWith
                                 (x =>
                                  {
                                      // Writes the captured local that the loop condition reads
                                      // after each sleep. Only a successful, non-null response
                                      // overwrites it.
                                      JavascriptResponse response = x.Result;

                                      if (response.Success && response.Result != null)
                                      {
                                          result = response.Result;
                                      }
                                  });
                                }
                                catch
                                {

                                }
                            };

                            ApplicationDispatcher.Instance.Dispatch(actionWrapper1);

                        }
                        else
                        {
                            actionWrapper2 = async () =>
                            {
                                try
                                {
                                    await browser.EvaluateScriptAsync(modifiedScript).ContinueWith(x =>
                                    {
                                        JavascriptResponse response = x.Result;
                                        if (response.Success && response.Result != null)
                                        {
                                            result = response.Result;
                                        }
                                    });
                                }
                                catch
                                {

                                }
                            };
                            ApplicationDispatcher.Instance.Dispatch(actionWrapper2);

                        }
                        // The 5 s sleep gives the dispatched evaluation time to complete before
                        // the loop condition is checked.
                        Thread.Sleep(TimeSpan.FromMilliseconds(5000));
                    } while (!iscondition(result, script));

                  // Logs the script and the elapsed seconds; this runs whether the loop ended by
                  // success or by timeout.
                  Logger4Net.Write(LogLevel.Trace,String.Format("Cef Script Ex3cute : {0} duration : {1}", script, wsTimer.Elapsed.TotalSeconds));
                    wsTimer.Reset();
                    return result;
                }
                catch (Exception ex)
                {
                    // Any exception is logged, and whatever result was captured so far, possibly
                    // null, is returned.
                    Logger4Net.WriteException(ex);

                    return result;
                }
            }

        }
         

        /// <summary>
        /// Focus is applied through a further dispatch, and only while the browser element exists.
        /// </summary>
        private void SetFocusToBrowserControl()
        {
            ApplicationDispatcher.Instance.Dispatch(() =>
             {
                 if (browser != null)
                     browser.Focus();
             });

        }

        private bool _isResourceInitialized;

        /// <summary>
        /// Becomes true once the browser reports it is initialized; nothing in this class sets it
        /// back to false.
        /// </summary>
        public bool IsResourceInitialized
        {
            get
            {
                return _isResourceInitialized;
            }

            private set
            {
                _isResourceInitialized = value;
            }
        }

        /// <summary>
        /// Acts only on the change to initialized: it gives the CEF host keyboard focus, then
        /// records the state.
        /// </summary>
        private void BrowserIsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (browser.IsBrowserInitialized)
            {
                browser.GetBrowserHost().SetFocus(true);
                IsResourceInitialized = browser.IsBrowserInitialized;
            }

        }

        /// <summary>
        /// This method reuses the name of UIElement.Focus but returns nothing. It calls the
        /// callback registered by SetTabbedBrowserIndex with the stored tab index, and does nothing
        /// if no callback was registered.
        /// </summary>
        public void Focus() 
        {
            if (SetToFocus_Delegate != null)
            {
                SetToFocus_Delegate(tabbedBrowserIndex);
            }
        }

        /// <summary>
        /// Both constructors call this right after InitializeComponent. It creates a new request
        /// context per control, so the cookies set by SetBrowserCookies go to this control's own
        /// cookie manager.
        /// </summary>
        private void LoadBrowserSettings()
        {
            //create request handler object and set to browser control 
            var requestHandler = new RequestHandler();

            browser.RequestHandler = requestHandler;

            browser.RequestContext = new RequestContext(new RequestContextSettings
            {              
                PersistSessionCookies = true
            });

            // WcfEnabled is a process-wide static setting, so every control instance sets it
            // again.
            CefSharpSettings.WcfEnabled = true;

            browser.JavascriptObjectRepository.ObjectBoundInJavascript += (sender, e) =>
            {
                var name = e.ObjectName;
                    Logger4Net.Write(LogLevel.Trace, $"Object {name} was bound successfully.");
            };


            browser.DisplayHandler = new DisplayStateHandler();

            //Set accessibility handler for browser
            browser.AccessibilityHandler = new AccessibilityHandler();

            //Hook up download handler for firing BeforeDownload and OnDownloadUpdated events
            var downloadHandler = new DownloadHandler();
            // Both download events are routed to UpdateDownloadAction, each with its own action
            // name.
            downloadHandler.OnBeforeDownloadFired += OnBeforeDownloadFired;
            downloadHandler.OnDownloadUpdatedFired += OnDownloadUpdatedFired;

            browser.DownloadHandler = downloadHandler;

            //Browser javascript messaging
            browser.RenderProcessMessageHandler = new RenderProcessMessageHandler();




            // Custom error page
            browser.LoadError += (sender2, args) =>
            {
                // Don't display an error for downloaded files.
                if (args.ErrorCode == CefErrorCode.Aborted)
                    return;

                // A mailto link that CEF cannot handle is skipped, so no error page replaces the
                // current page.
                if (args.ErrorCode == CefErrorCode.UnknownUrlScheme && args.Frame.Url.StartsWith("mailto"))
                    return;

                //Display a load error message
                var errorHtml = string.Format("<html><body bgcolor=\"white\"><h2>Failed to load URL {0} with error {1} ({2}).</h2></body></html>",
                    WebUtility.HtmlEncode(args.FailedUrl), WebUtility.HtmlEncode(args.ErrorText), args.ErrorCode);
                // The failed URL and error text are HTML-encoded before they are put into the
                // page. The error page is loaded into the frame that failed, not necessarily the
                // main frame.
                args.Frame.LoadHtml(errorHtml, true);
            };

            //Add a handler for messages received from javascript in the browser
            browser.JavascriptMessageReceived += OnBrowserJavascriptMessageReceived;

        }

        private void downloadHandler_OnBeforeDownloadFired(object sender, DownloadItem e)
        {
            try
            {
                if (e != null)
                {
                    var path = e.FullPath;
                    var filename = e.SuggestedFileName;
                    var downloadfilepath = path + filename;
                }

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Selects the whole text when the text box gets keyboard focus.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">args</param>
        private void OnTextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The cast throws if the handler is attached to anything other than a TextBox.
            var textBox = (TextBox)sender;

            //Select the all the text
            textBox.SelectAll();
        }

        /// <summary>
        /// Selecting on mouse capture as well means a click into the box selects all its text, not
        /// only tabbing into it.
        /// </summary>
        private void OnTextBoxGotMouseCapture(object sender, MouseEventArgs e)
        {
            var textBox = (TextBox)sender;

            //Select the all the text
            textBox.SelectAll();
        }

        /// <summary>
        /// Handle messages sent from javascript.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">avents args</param>
        private void OnBrowserJavascriptMessageReceived(object sender, JavascriptMessageReceivedEventArgs e)
        {
            //In this case the message sent from javascript was complex so was automatically 
            //deserialized into a ExpandoObject
            if (typeof(ExpandoObject).IsAssignableFrom(e.Message.GetType()))
            {
                // Complex messages, which arrive as ExpandoObject, are ignored.
                return;
            }

            //In this case the message sent from javascript was a simple int so we can just cast it
            //and execute our test method
            if (e.Message is int)
            {
                // An int message is echoed back to the frame that sent it; for example, a message
                // of 7 runs "PostMessageIntTestCallback(7)".
                e.Frame.ExecuteJavaScriptAsync("PostMessageIntTestCallback(" + ((int)e.Message) + ")");
            }

        }

        private void OnBeforeDownloadFired(object sender, DownloadItem e)
        {
            UpdateDownloadAction("OnBeforeDownload", e);
        }

        private void OnDownloadUpdatedFired(object sender, DownloadItem e)
        {
            UpdateDownloadAction("OnDownloadUpdated", e);
        }

        private void UpdateDownloadAction(string downloadAction, DownloadItem downloadItem)
        {
            this.Dispatcher.InvokeAsync(
                    () =>
                    {
                    });
        }

        // The region object is used to detect whether the cursor point is on
        // a draggable window area.
        private System.Drawing.Region region;

        // Make the main window draggable.
        private void OnBrowserMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Get browser cursor position
            var point = e.GetPosition(browser);
            // Check result
            if (this.region.IsVisible((float)point.X, (float)point.Y))
            {
                // Get parent window and perform drag
                Window window = Window.GetWindow(this);
                // DragMove needs the left mouse button to be down, which holds inside this
                // handler. Marking the event handled keeps the press from reaching the browser.
                window.DragMove();
                // Mark event as handled
                e.Handled = true;
            }
        }

        /// <summary>
        /// The teardown is queued through the dispatcher: the view model is disposed first, then
        /// the browser. GC.SuppressFinalize runs inside that queued action.
        /// </summary>
        public void Dispose()
        {
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                CefBrowserViewModel viewModel = (CefBrowserViewModel)this.DataContext;
                viewModel.Dispose();
                browser.Dispose();
                GC.Collect();

                GC.SuppressFinalize(this);
            });
        }

        /// <summary>
        /// Converts the cookies and stores each one under the scheme and authority of the given
        /// URL. A null list leaves t_cookies empty rather than null, so the loop below just does
        /// nothing.
        /// </summary>
        private async Task SetBrowserCookies(string url, List<Cookie> cookies)
        {
            List<CefSharp.Cookie> t_cookies = new List<CefSharp.Cookie>();
            if (cookies != null)
            {
                t_cookies = TransformCookie(cookies);
            }

            var cookieManager = browser.RequestContext.GetCookieManager(null);

            if (t_cookies != null)
            {
                // Throws UriFormatException for relative or malformed URLs. Navigate passes
                // whatever URL it resolved, including URL_REQ.
                var uri = new Uri(url);
                var urlApp = uri.GetLeftPart(UriPartial.Authority).ToString();
                foreach (var cookie in t_cookies)
                {
                    // Each cookie is set one by one; the boolean result of each call is not
                    // checked.
                    var transactionStatus = cookieManager.SetCookie(urlApp, cookie);
                }
               

                  cookieManager.VisitUrlCookiesAsync(urlApp, false).ContinueWith(previous =>
                  {
                      if (previous.Status == TaskStatus.RanToCompletion)
                      {
                          var res = previous.Result;
                      }
                  });

            }
        }

        /// <summary>
        /// Every cookie's original expiry is replaced by now plus the configured
        /// "CookieExpiryAddHours" value. For example, 8 means eight hours from this call. SameSite
        /// is forced to NoRestriction on every cookie.
        /// </summary>
        private List<CefSharp.Cookie> TransformCookie(List<Cookie> cookies)
        {
            List<CefSharp.Cookie> t_cookies = new List<CefSharp.Cookie>();

            string cookieExpiryTime = (ConfigSharedData.Instance.ConfigSettings["CookieExpiryAddHours"]).ToString();
            double cookieExpiry = Convert.ToDouble(cookieExpiryTime);
            foreach (var ck in cookies)
            {
                t_cookies.Add(new CefSharp.Cookie()
                {
                    Name = ck.Name,
                    Value = ck.Value,
                    Domain = ck.Domain,
                    Path = ck.Path,
                    HttpOnly = ck.HttpOnly,
                    Expires = DateTime.Now.AddHours(cookieExpiry),
                    Secure = ck.Secure,
                    SameSite = CefSharp.Enums.CookieSameSite.NoRestriction
                });

            }
            return t_cookies;
        }

        private void ShowDevToolsClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // This checks the WPF element's IsInitialized, not IsBrowserInitialized. Any
                // exception from opening DevTools is swallowed.
                if (browser.IsInitialized)
                {
                    browser.ShowDevTools();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Set together with SetToFocus_Delegate by SetTabbedBrowserIndex and read by Focus.
        /// </summary>
        private int tabbedBrowserIndex;
        private Action<int> SetToFocus_Delegate;

        public void SetTabbedBrowserIndex(Action<int> SetToFocus, int index)
        {
            tabbedBrowserIndex = index;
            SetToFocus_Delegate = SetToFocus;

            Logger4Net.Write(LogLevel.Trace, "Tab Index set to " + tabbedBrowserIndex);
        }

        public void EnableCapture()
        {
            // Shows the capture button whose click handler, captureButton_Click, starts the page
            // capture flow.
            captureButton.Visibility = Visibility.Visible;
        }

        public void DisableCapture()
        {
            captureButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The window's Owner is reset to the main window before it is closed; the capture button
        /// is then hidden whether or not a window was found.
        /// </summary>
        public void Close()
        {
            RadWindow radWin = this.ParentOfType<RadWindow>();
            if (radWin != null)
            {
                radWin.Owner = Application.Current.MainWindow;
                radWin.Close();
            }

            captureButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sets the header of the parent RadWindow and then closes that window as well.
        /// </summary>
        private void SetWindowTitle(string title)
        {
            RadWindow radWin = this.ParentOfType<RadWindow>();
            if (radWin != null)
            {
                radWin.Header = title;
                radWin.Owner = Application.Current.MainWindow;
                radWin.Close();
            }
        }

        /// <summary>
        /// Minimizes the parent window, then tells the page the capture was cancelled. It clears
        /// sessionStorage.CaptureDailogResult and then sets window.UserActivityCompleted, in that
        /// order. Failures are logged.
        /// </summary>
        public  async Task CancelClick()
        {
            RadWindow radWin = this.ParentOfType<RadWindow>();
            if (radWin != null)
            {
                radWin.Owner = Application.Current.MainWindow;
                radWin.WindowState = WindowState.Minimized;
            }

            try
            {
                if (this.browser != null && this.browser.WebBrowser!=null)
                {
                    await this.browser.WebBrowser.EvaluateScriptAsync("sessionStorage.CaptureDailogResult = false;");
                    await this.browser.WebBrowser.EvaluateScriptAsync("window.UserActivityCompleted = true;");

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }


           
        }

        /// <summary>
        /// As an async void handler, it catches and logs its own exceptions so none escape the
        /// event.
        /// </summary>
        private async void captureButton_Click(object sender, RoutedEventArgs e) 
        {
            Logger4Net.Write(LogLevel.Trace, "Method Entry: " + MethodBase.GetCurrentMethod().Name);

            RadWindow radWin = this.ParentOfType<RadWindow>();
            if (radWin != null)
            {
                radWin.Owner = Application.Current.MainWindow;
                radWin.WindowState = WindowState.Minimized;
            }

            try
            {
                if (browser != null && browser.WebBrowser != null)
                {
                    // Queues a click on the page's #captureMarks element, then polls below until
                    // the page reports that capture is complete.
                    ApplicationDispatcher.Instance.Dispatch(new Action(ClickCaptureMarks));

                    Func<object, string, bool> iscondition = new Func<object, string, bool>(CheckWaitCondition);
                    object getStatus = null;

                    int timeout_temp = 30;
                    Stopwatch wsTimer = new Stopwatch();
                    wsTimer.Start();
                    do
                    {
                        // The outer loop has its own 30 s limit. Each inner call can also run up
                        // to 30 s, so in the worst case the total exceeds 30 s.
                        if (wsTimer.ElapsedMilliseconds > (timeout_temp * 1000))
                        {
                            wsTimer.Stop();
                            wsTimer.Reset();
                            break;
                        }

                        // ExecuteJavaScript returns as soon as it gets a non-null value. For
                        // example, if the page returns false, CheckWaitCondition compares "false"
                        // with "true", fails, and the loop polls again.
                        getStatus = await ExecuteJavaScript("return window.isCaptureCompleted();", timeout_temp);
                    } while (!iscondition(getStatus, "true"));

                    // This runs after success or after a timeout, because the timeout only breaks
                    // out of the loop.
                    await this.browser.WebBrowser.EvaluateScriptAsync("$(\"#capturecomplete\").click()");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            Logger4Net.Write(LogLevel.Trace, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
        }

        private async void ClickCaptureMarks()
        {
            await browser.WebBrowser.EvaluateScriptAsync("$(\"#captureMarks\").click()");
        }

        /// <summary>
        /// Calls the tab-focus callback only while the CEF browser is still uninitialized.
        /// </summary>
        private void FocusUninitializedBrowser()
        {
            if (!browser.WebBrowser.IsBrowserInitialized)
            {
                Focus();
            }
        }



        /// <summary>
        /// Evaluate JavaScript.
        /// </summary>
        /// <param name="script">Script to evaluate.</param>
        /// <returns>Task.Result: If successful then the tived value for the script will be returned.</returns>
        public async Task<object> ExecuteJavaScript(string script, int browserTimeout)
        {
            object result = null;
            try
            {
                // Uses the same completion rule as the local function in
                // ExecuteJavascript(string): a "return" script needs a non-null result, and any
                // other script finishes after one pass.
                Func<object, string, bool> iscondition = new Func<object, string, bool>(scriptCondition);

                ApplicationDispatcher.Instance.Dispatch(new Action(FocusUninitializedBrowser));

                string modifiedScript = script;
                if (script.Trim().ToLower().StartsWith("return"))
                    modifiedScript = "(function(){ " + script + " } )();";

                Stopwatch wsTimer = new Stopwatch();
                wsTimer.Start();
                do
                {
                    // Uses the browserTimeout parameter, not the field. With 30, about sixty 500
                    // ms passes fit before the loop gives up.
                    if (wsTimer.ElapsedMilliseconds > (browserTimeout * 1000))
                    {
                        wsTimer.Stop();
                        break;
                    }

                    // A "return" script is evaluated in the main frame and awaited. Any other
                    // script is executed without waiting for it, and the condition then ends the
                    // loop after a single pass.
                    if (script.StartsWith("return"))
                    {
                        IFrame frame = browser.WebBrowser.GetMainFrame();
                        await frame.EvaluateScriptAsync(modifiedScript).ContinueWith(x =>
                        {
                            JavascriptResponse response = x.Result;
                            if (response.Success && response.Result != null)
                            {
                                result = response.Result;
                            }
                        });
                    }
                    else
                    {
                        browser.WebBrowser.ExecuteScriptAsync(modifiedScript);
                    }
                    // Even a one-pass script waits 500 ms before this method returns.
                    await Task.Delay(TimeSpan.FromMilliseconds(500));
                } while (!iscondition(result, script));

                // Logs the script and elapsed seconds whether the loop ended by success or by
                // timeout.
                Logger4Net.Write(LogLevel.Trace, String.Format("Cef Script Execute : {0} duration : {1}", script, wsTimer.Elapsed.TotalSeconds));
                wsTimer.Reset();
                return result;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return result;
            }
        }

        private bool scriptCondition(object _result, string _script)
        {
            bool status = false;
            if (_script.Trim().ToLower().StartsWith("return"))
            {
                if (_result != null)
                    status = true;
                else
                    status = false;
            }
            else
                status = true;
            return status;

        }

        /// <summary>
        /// Compares the value's ToString case-insensitively, so a JavaScript true, which arrives as
        /// bool True, matches "true". A null or empty value or expected string gives false.
        /// </summary>
        private bool CheckWaitCondition(object actualValue, string expectedValue)
        {
            bool result = false;
            if (actualValue != null && (!string.IsNullOrEmpty(actualValue.ToString())) && (!string.IsNullOrEmpty(expectedValue)))
                result = (actualValue.ToString().ToLower().Equals(expectedValue.ToLower()));

            return result;
        }

        public void SetZoomLevel(double zoomPercentage)
        {
            // The value is passed to the browser unchanged.
            browser.SetZoomLevel(zoomPercentage);
        }

        /// <summary>
        /// The try only covers queueing the action. A null or empty url falls back to URL_REQ
        /// before queueing.
        /// </summary>
        public void Navigate(string url)
        {
            Action toExecute = null;
            try
            {
                if (string.IsNullOrEmpty(url))
                    url = URL_REQ;

                ApplicationDispatcher.Instance.Dispatch(
                  toExecute = () =>
                  {
                      CefBrowserViewModel viewModel = (CefBrowserViewModel)this.DataContext;
                      if (viewModel != null)
                      {
                          viewModel.WebAddress = url;
                          // Re-applies the stored cookies for the navigated URL after the address
                          // is set; the returned task is not awaited.
                          SetBrowserCookies(url, BrowserCookies);
                      }
                    });
            }
            catch (Exception ex)
            {

            }

        }


        /// <summary>
        /// Returns the view model browser's current address, or an empty string if DataContext is
        /// not a CefBrowserViewModel or reading it throws.
        /// </summary>
        public string GetSource()
        {
            string address = string.Empty;
            try
            {
                CefBrowserViewModel viewModel = this.DataContext as CefBrowserViewModel;
                if (viewModel != null)
                {
                    address = viewModel.WebBrowser.Address;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return address;
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            // F12 opens DevTools through the same handler as the button, passing null event
            // arguments.
            if (e.Key == Key.F12)
            {
                ShowDevToolsClick(sender, null);
            }

        }

     
    }
}
