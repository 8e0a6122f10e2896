/*
 * Backs one browser tab built on CefSharp: it holds the loaded address, the text of the address
 * box, the last console and status messages, and the result of script calls. The view model
 * subscribes to its own PropertyChanged in the constructor. When WebAddress changes, the address
 * box is synced; when the view assigns WebBrowser, the handler attaches console, status,
 * load-error, frame-load and loading-state handlers. Those handlers move focus to the control on
 * its UI thread and mark the browser usable once loading stops. The lazily created commands call
 * the Go, Home and script actions, which report errors through EvaluateJavaScriptResult, and
 * helpers at the end convert System.Net cookies to CefSharp cookies and set them on the browser's
 * cookie manager.
 */
using CefSharp;
using CefSharp.Enums;
using CefSharp.Wpf;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace Selvivik.Controls.Browser.ViewModels
{
    public class CefBrowserViewModel : Telerik.Windows.Controls.ViewModelBase, IViewModel
    {
        private string _browserInstanceId;
        private IWebBrowser _webBrowser;
        private bool _canUseBrowser;
        private string _webAddress;
        private string _editableWebAddress;
        private string _consoleMessage;
        private string _statusMessage;
        private object _evaluateJavaScriptResult;

        private DelegateCommand _goCommand;
        private DelegateCommand _homeCommand;
        private DelegateCommand<string> _executeJavaScriptCommand;
        private DelegateCommand<string> _evaluateJavaScriptCommand;

        public CefBrowserViewModel(string address, string instanceId, List<System.Net.Cookie> cookies)
        {
            // WebAddress is set before the PropertyChanged subscription below, so the sync handler
            // does not run yet and EditableWebAddress has to be copied by hand.
            WebAddress = address;            
            EditableWebAddress = WebAddress;
            _browserInstanceId = instanceId;
            PropertyChanged += OnPropertyChanged;
        }        

        public string BrowserInstanceId
        {
            get { return _browserInstanceId; }
            private set { _browserInstanceId = value; }
        }

        /// <summary>
        /// The change notification raised here is what makes OnPropertyChanged attach the browser
        /// event handlers; each assignment of a non-null browser adds another set of them, even for
        /// the same instance.
        /// </summary>
        public IWebBrowser WebBrowser
        {
            get { return _webBrowser; }
            set
            {
                _webBrowser = value;
                
                OnPropertyChanged(() => WebBrowser);
            }
        }

        /// <summary>
        /// False from construction, and again from the start of each GoAction, until a
        /// LoadingStateChanged event reports that loading has stopped; it has no setter and raises
        /// no notification.
        /// </summary>
        public bool CanUseBrowser
        {
            get { return _canUseBrowser; }
        }

        public string WebAddress
        {
            get { return _webAddress; }
            set
            {
                _webAddress = value;
                OnPropertyChanged(() => WebAddress);
            }
        }

        public string EditableWebAddress
        {
            get { return _editableWebAddress; }
            set
            {
                _editableWebAddress = value;
                OnPropertyChanged(() => EditableWebAddress);                
            }
        }        

        public string ConsoleMessage
        {
            get { return _consoleMessage; }
            set 
            { 
                _consoleMessage = value;
                OnPropertyChanged(() => ConsoleMessage);
            }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set 
            { 
                _statusMessage = value;
                OnPropertyChanged(() => StatusMessage);
            }
        }

        public object EvaluateJavaScriptResult
        {
            get { return _evaluateJavaScriptResult; }
            set
            {
                _evaluateJavaScriptResult = value;
                OnPropertyChanged(() => EvaluateJavaScriptResult);
            }
        }

        #region IViewModel Members

        public void DisposeViewModel()
        {
        }

        public void OnViewModelLoaded()
        {
        }
        
        public void RefreshModelLoaded()
        {
        }

        #endregion

        async  private  void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "WebAddress":
                    // Keeps the address box in step with the loaded address, so assigning
                    // WebAddress overwrites any text the user typed.
                    EditableWebAddress = WebAddress;
                    break;
                case "WebBrowser":
                    if (WebBrowser != null)
                    {
                        WebBrowser.ConsoleMessage += OnWebBrowserConsoleMessage;
                        WebBrowser.StatusMessage += OnWebBrowserStatusMessage;
                        WebBrowser.LoadError += OnWebBrowserLoadError;
                        // CefSharp raises these events off the UI thread, so focusing the control
                        // is queued on its Dispatcher with BeginInvoke; the type and IsDisposed
                        // checks skip senders that are not a live WPF ChromiumWebBrowser.
                        WebBrowser.FrameLoadEnd += (s, args) =>
                        {                            
                            if (s is ChromiumWebBrowser browser && !browser.IsDisposed)
                            {                                
                                var dispatcher = browser.Dispatcher;
                                dispatcher?.BeginInvoke((Action)(() =>
                                {
                                    browser.Focus();
                                }));
                            }
                        };
                        WebBrowser.LoadingStateChanged += (s, args) =>
                        {
                            //Wait for the Page to finish loading
                            if (!args.IsLoading)
                            {
                                // This is the only place that sets the flag to true.
                                _canUseBrowser = true;
                                if (s is ChromiumWebBrowser browser && !browser.IsDisposed)
                                {
                                    var dispatcher = browser.Dispatcher;                                    
                                    dispatcher?.BeginInvoke((Action)(() =>
                                    {
                                        browser.Focus();
                                    }));
                                }
                            }                           
                        };
                    }
                    break;
                default:
                    break;
            }
        }

        private void OnWebBrowserLoadError(object sender, LoadErrorEventArgs args)
        {
            //Don't display an error for downloaded files or a failed sub-frame.
            if (args.ErrorCode == CefErrorCode.Aborted || !args.Frame.IsMain)
            {
                return;
            }

            //Display a load error message.
            var errorHtml = "<html><body><h2>Failed to load URL " + System.Net.WebUtility.HtmlEncode(args.FailedUrl) +
                            " with error " + System.Net.WebUtility.HtmlEncode(args.ErrorText) + " (" + args.ErrorCode +
                            ").</h2></body></html>";

            // The failed URL is passed as the page address so the error page stands in for it;
            // both texts are HTML-encoded so characters such as < show as text rather than markup,
            // and the error code prints as its enum name.
            _webBrowser.LoadHtml(errorHtml, args.FailedUrl);
        }

        private void OnWebBrowserConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            // Only the latest console or status message is kept, because each event overwrites the
            // previous one.
            this.ConsoleMessage = e.Message;
        }

        private void OnWebBrowserStatusMessage(object sender, StatusMessageEventArgs e)
        {
            this.StatusMessage = e.Value;
        }
        
        #region Commands

        /// <summary>
        /// Each command is created on first read and the same instance is returned afterwards, so
        /// there is one command object per view model.
        /// </summary>
        public DelegateCommand GoCommand
        {
            get
            {
                if (_goCommand == null)
                {
                    _goCommand = new DelegateCommand(GoAction);
                }

                return _goCommand;
            }            
        }

        public DelegateCommand HomeCommand
        {
            get
            {
                if (_homeCommand == null)
                {
                    _homeCommand = new DelegateCommand(HomeAction);
                }

                return _homeCommand;
            }
        }        

        public DelegateCommand<string> ExecuteJavaScriptCommand
        {
            get 
            {
                if(_executeJavaScriptCommand == null)
                {
                    _executeJavaScriptCommand = new DelegateCommand<string>(ExecuteJavaScriptAction);
                }

                return _executeJavaScriptCommand;
            }
        }

        public DelegateCommand<string> EvaluateJavaScriptCommand
        {
            get
            {
                if (_evaluateJavaScriptCommand == null)
                {
                    _evaluateJavaScriptCommand = new DelegateCommand<string>(EvaluateJavaScriptAction);
                }

                return _evaluateJavaScriptCommand;
            }
        }


        #endregion        
              
        public void GoAction()
        {
            try
            {
                // The flag is cleared before Load so CanUseBrowser reads false until this
                // navigation finishes loading; if WebBrowser is still null, the exception message
                // ends up in EvaluateJavaScriptResult.
                _canUseBrowser = false;
                WebBrowser.Load(EditableWebAddress);                
                // Writing the field skips the WebAddress setter, so no notification is raised and
                // the sync handler does not rewrite EditableWebAddress.
                _webAddress = EditableWebAddress;

                System.Windows.Input.Keyboard.ClearFocus();
            }
            catch(Exception error)
            {
                this.EvaluateJavaScriptResult = error.Message;
            }
        }

        private void HomeAction()
        {            
            // The chained assignment sets WebAddress first, whose handler copies it to
            // EditableWebAddress, and then assigns the same value again; no Load call is made
            // here.
            this.EditableWebAddress = this.WebAddress = "https://www.selvivik.com/";
        }

        public async void EvaluateJavaScriptAction(string script)
        {
            try
            {
                var response =  await WebBrowser.EvaluateScriptAsync(script);
                // When the script evaluates to a JavaScript function, the returned callback is
                // invoked with the script text as its argument, and its response replaces the
                // first one.
                if (response.Success == true && response.Result is IJavascriptCallback)
                {
                    response  = await ((IJavascriptCallback)response.Result).ExecuteAsync(script);
                }
                // A successful null result is shown as the string null and a failure shows the
                // response message, so 1+1 yields 2 while a failing script yields its message.
                EvaluateJavaScriptResult = response.Success ? (response.Result ?? "null") : response.Message;
            }
            catch (Exception error)
            {
                this.EvaluateJavaScriptResult = error.Message;
            }
        }
        public async Task<object> ExecuteJavascript(string script)
        {
            dynamic result = null;
            try
            {
                // If the evaluation task faults, reading x.Result throws inside the continuation,
                // which faults the awaited task; that exception, like one from a null WebBrowser,
                // is logged and the method returns null.
                await WebBrowser.EvaluateScriptAsync(script).ContinueWith(x =>
                {
                    var response = x.Result;
                    // A failed or null result leaves result at null, so callers cannot tell an
                    // error from a script that returned nothing.
                    if (response.Success && response.Result != null)
                    {
                        result = response.Result;
                    }
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return result;
        }

        private async void UpdatePageTitle()
        {
            bool res = true;
        }

        public void ExecuteJavaScriptAction(string script)
        {
            try
            {                
                // The script is queued without waiting for a result, so only exceptions thrown
                // synchronously by the call reach the catch.
                WebBrowser.ExecuteScriptAsync(script);
            }
            catch (Exception error)
            {
                this.EvaluateJavaScriptResult = error.Message;
            }
        }

        private async Task SetBrowserCookies(string url, List<System.Net.Cookie> cookies)
        {
            List<Cookie> cefCookies = new List<Cookie>();

            // A null cookie list is treated as empty.
            if (cookies != null)
            {
                cefCookies = TransformCookie(cookies);
            }

            var cookieManager = this.WebBrowser.RequestContext.GetCookieManager(null);

            if (cefCookies != null)
            {
                foreach (var cookie in cefCookies)
                {
                    Uri uri = new Uri(url);
                    // GetLeftPart(Authority) keeps the scheme, host and port and drops the path
                    // and query, so each cookie is set against the origin of url rather than the
                    // full address.
                    string primaryDomain = uri.GetLeftPart(UriPartial.Authority).ToString();
                    bool result = cookieManager.SetCookie(primaryDomain, cookie, null);
                    if (result)
                    {
                        // The cookies for that origin are then visited asynchronously without
                        // being awaited; the continuation reads them only when the visit ran to
                        // completion.
                        cookieManager.VisitUrlCookiesAsync(primaryDomain, false).ContinueWith(previous =>
                        {                           
                            if (previous.Status == TaskStatus.RanToCompletion)
                            {
                                var visitedCookies = previous.Result;
                            }
                        });
                    }
                }
            }
        }
        

        private List<Cookie> TransformCookie(List<System.Net.Cookie> cookies)
        {
            List<Cookie> cefCookies = new List<Cookie>();
            string expHours = ConfigSharedData.Instance.ConfigSettings["CookieExpiryAddHours"].ToString();
            double expHoursDouble = Convert.ToDouble(expHours);

            foreach (var cookie in cookies)
            {
                // Every cookie gets the same expiry, now plus the configured hours in local time,
                // replacing the source cookie's own expiry, and SameSite is set to NoRestriction;
                // with a setting of 2 at 10:00, all cookies expire at 12:00.
                cefCookies.Add(new CefSharp.Cookie
                {
                    Name = cookie.Name,
                    Value = cookie.Value,
                    Domain = cookie.Domain,
                    Path = cookie.Path,
                    HttpOnly = cookie.HttpOnly,
                    Secure = cookie.Secure,
                    Expires = DateTime.Now.AddHours(expHoursDouble),
                    SameSite = CookieSameSite.NoRestriction
                });
            }

            return cefCookies;
        }
    }
}
