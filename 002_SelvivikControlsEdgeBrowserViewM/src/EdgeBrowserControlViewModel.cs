/*
 * Hosts a WPF WebView2 browser, loads a caller-supplied list of System.Net cookies into it, and
 * exposes address-bar, navigation, capture and dev-tools commands. The constructor stores the
 * cookie list. The view then assigns WebBrowser, which subscribes to core initialization.
 * InitializeAsync creates the core and sets Source. Once the core is ready, a wildcard request
 * filter routes requests through CoreWebView2_WebResourceRequested, which writes cookies either
 * into the Cookie header or into the browser's cookie store, depending on ApplyCookiesInHeaders.
 * WebBrowser must be assigned before InitializeAsync or NavigateTo, because both dereference it
 * and the filter is installed only through the handler attached by the setter.
 */
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Entities;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.Linq.Expressions;
using static System.Net.Mime.MediaTypeNames;
using System.Runtime.InteropServices;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Newtonsoft.Json;

namespace Selvivik.Controls.EdgeBrowser.ViewModels
{
    public class EdgeBrowserControlViewModel : ViewModelBase, IViewModel
    {
        /// <summary>
        /// Set to true by the request handler and reset to false by GoAction; in the shown code it
        /// is otherwise only exposed through CanUseBrowser.
        /// </summary>
        bool canUseBrowser = false;
        private bool _applyCookiesInHeaders;
        private WebView2 _webBrowser;
        private int _testPlan_id;
        private Visibility _Addressbar_Visibility;
        /// <summary>
        /// Holds the same list instance as cookies, so changes made through one field, such as the
        /// expiry rewrite in the request handler, are seen through the other and by the caller.
        /// </summary>
        private List<Cookie> browserCookies;
        private bool in_cookies;
        private string _webAddress;
        private string _editableWebAddress;
        private string url;
        private string instanceId;
        private List<System.Net.Cookie> cookies;
        private DelegateCommand _goCommand;
        private DelegateCommand _captureCommand;
        private DelegateCommand _openDevToolsCommand;

        /// <summary>
        /// Leaves browserCookies null, Test_Plan_Id at 0 and Addressbar_Visibility at its default,
        /// which is Visible.
        /// </summary>
        public EdgeBrowserControlViewModel() : base()
        {

        }
        public bool CanUseBrowser
        {
            get { return canUseBrowser; }
            set { canUseBrowser = value; }
        }

        public bool ApplyCookiesInHeaders
        {
            get { return _applyCookiesInHeaders; }
            set { _applyCookiesInHeaders = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="url"></param>
        /// <param name="instanceId"></param>
        /// <param name="cookies"></param>
        /// <param name="applyCookiesInHeaders"></param>
        public EdgeBrowserControlViewModel(string url, string instanceId, List<Cookie> cookies, bool applyCookiesInHeaders)
        {
            this.url = url;
            this.instanceId = instanceId;
            this.cookies = cookies;
            this.browserCookies = cookies;
            ApplyCookiesInHeaders = applyCookiesInHeaders;

        }
        /// <summary>
        /// The tp argument becomes the plan id passed with every URL-changed event from
        /// webBrowser_NavigationCompleted.
        /// </summary>
        public EdgeBrowserControlViewModel(string url, string instanceId, List<Cookie> cookies,Visibility address_visi,int tp, bool applyCookiesInHeaders)
        {
            this.url = url;
            this.instanceId = instanceId;
            this.cookies = cookies;
            this.browserCookies = cookies;
            Addressbar_Visibility =address_visi;
            Test_Plan_Id = tp;
            ApplyCookiesInHeaders = applyCookiesInHeaders;
        }
        /// <summary>
        /// Called when Dispose Control
        /// </summary>
        public void DisposeViewModel()
        {
        }

        #region IViewModel Members

        /// <summary>
        /// Called when ViewModel is loaded
        /// </summary>
        public void OnViewModelLoaded()
        {
        }

        /// <summary>
        /// Refresh Mode is loaded
        /// </summary>
        public void RefreshModelLoaded()
        {
            // Do nothing
        }

        #endregion
        /// <summary>
        /// Web Browser for showing Website
        /// </summary>
        public WebView2 WebBrowser
        {
            get { return _webBrowser; }
            set
            {
                _webBrowser = value;
                if (_webBrowser != null)
                {
                    // The handler unsubscribes itself, so the request filter and handlers are
                    // installed once per control.
                    _webBrowser.CoreWebView2InitializationCompleted += _webBrowser_CoreWebView2InitializationCompleted;
                }

                this.OnPropertyChanged(() => WebBrowser);
            }
        }

        public int Test_Plan_Id
        {
            get { return _testPlan_id; }
            set { _testPlan_id = value; }
        }
        public Visibility Addressbar_Visibility
        {
            get
            {
                return _Addressbar_Visibility;
            }
            set
            {
                _Addressbar_Visibility = value;
                this.OnPropertyChanged(() => Addressbar_Visibility);
            }
        }

        /// <summary>
        /// Initialize Web Browser
        /// </summary>
        public async Task InitializeAsync(string vizUrl)
        {
            string userFolder = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
            string downloadPath = Path.Combine(userFolder, Guid.NewGuid() + ".csv");

            
                // A null browser folder selects the installed runtime, and the fixed user data
                // folder under the temp path keeps profile data such as cookies across instances
                // and runs.
                CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, Path.Combine(Path.GetTempPath(), "MarkdownMonster_Browser"));               
                // Initializing the core raises CoreWebView2InitializationCompleted, which installs
                // the request filter and handlers before Source is set below.
                await WebBrowser.EnsureCoreWebView2Async(environment);

            // Subscribed on every call, so calling InitializeAsync twice makes each completed
            // navigation run the handler twice.
            WebBrowser.NavigationCompleted += webBrowser_NavigationCompleted;

            Logger4Net.Write(LogLevel.Info, "Setting WebView Source : " + vizUrl);
            WebBrowser.Source = new Uri(vizUrl);
        }

        private void CoreWebView2_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
        {

        }

        private void webBrowser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Failed navigations leave the address unchanged; only EditableWebAddress is updated
            // here, so WebAddress keeps its previous value.
            if (e.IsSuccess)
            {
                EditableWebAddress = WebBrowser.Source.ToString();
                // The pickers of the plan this browser was opened for read the new address.
                Selvivik.Common.Events.EventsHandler.RaiseOnNavigate_URLChanged(Test_Plan_Id, new Selvivik.Common.Events.CommonEventArgs { Tag = EditableWebAddress });
            }
         }

        /// <summary>
        /// Cookies of sessions
        /// </summary>
        public List<Cookie> BrowserCookies
        {
            // Reading this property replaces a null field with an empty list, and the request
            // handler's null checks then find a list; until the property is read, they skip the
            // cookie code.
            get
            {
                if (browserCookies == null)
                {
                    browserCookies = new List<Cookie>();
                }

                return browserCookies;
            }
            set
            {
                browserCookies = value;
            }
        }

        /// <summary>
        /// Navigates to the specified URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public void Navigate(string uri)
        {
            // Navigation does nothing before the core exists, so commands issued before
            // initialization are dropped without notice.
            if (_webBrowser != null && _webBrowser.CoreWebView2 != null)
            {
                _webBrowser.CoreWebView2.Navigate(uri);
            }
        }


        /// <summary>
        /// Mange cookies for initialization of Webbrowser Completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _webBrowser_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            _webBrowser.CoreWebView2InitializationCompleted -= _webBrowser_CoreWebView2InitializationCompleted;
            // The "*" pattern with context All makes every request of every resource type, such as
            // documents, scripts and images, raise WebResourceRequested, so the handler below runs
            // many times per page.
            _webBrowser.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
            _webBrowser.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;

            _webBrowser.CoreWebView2.WebResourceResponseReceived += CoreWebView2_WebResourceResponseReceived;
        }

        private void CoreWebView2_WebResourceResponseReceived(object sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
            var response = e.Response;
            var statusCode = response.StatusCode;
        }

        /// <summary>
        /// Manage cookies when request is about to be sent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CoreWebView2_WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            bool bResult = false;
            bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["UseHeadersInEdge"].ToString(), out bResult);
            // Header mode builds the Cookie header per request; otherwise the cookies are only
            // placed into the browser's cookie store.
            if(ApplyCookiesInHeaders)
             {
                string strCookie= string.Empty;
                if (browserCookies != null)
                {
                
                    foreach (Cookie cookie in browserCookies)
                    {
                        if (!CookieMatchesRequest(cookie, e.Request.Uri))
                        {
                            continue;
                        }
                        strCookie = strCookie + cookie.Name + "=" + cookie.Value + ";";
                    }
                    if (!string.IsNullOrEmpty(strCookie))
                    {
                        // SetHeader replaces any Cookie header the browser had already built for
                        // this request.
                        e.Request.Headers.SetHeader("Cookie", strCookie);
                    }
                }
                // The parameterless overload contains no await, so it runs to completion here, and
                // any exception it throws is stored in the returned task instead of surfacing in
                // this handler.
                ApplyCookies();
            }
        else{
                // The hours value is parsed with the current culture; a non-numeric setting throws
                // a FormatException. With "2", each cookie is set to expire two hours after this
                // request, so every request moves the expiry forward.
                var expiryAddHours = Common.ConfigSharedData.Instance.ConfigSettings["CookieExpiryAddHours"].ToString();
                double addHours = Convert.ToDouble(expiryAddHours);

                if (browserCookies != null)
                {
                    foreach (Cookie cookie in browserCookies)
                    {
                        // Writes into the caller's Cookie objects, because the list is shared
                        // rather than copied.
                        cookie.Expires = DateTime.Now.AddHours(addHours);
                        var cook = _webBrowser.CoreWebView2.CookieManager.CreateCookieWithSystemNetCookie(cookie);
                        // SameSite None lets the browser send these cookies on cross-site requests
                        // too.
                        cook.SameSite = CoreWebView2CookieSameSiteKind.None;
                        _webBrowser.CoreWebView2.CookieManager.AddOrUpdateCookie(cook);
                    }
                }
            }
            // Set after each handled request, whichever branch ran.
            CanUseBrowser = true;
            in_cookies = true;


        }

        /// <summary>
        /// Checks whether the cookie domain covers the host of the request
        /// </summary>
        /// <param name="cookie"></param>
        /// <param name="requestUri"></param>
        /// <returns></returns>
        private static bool CookieMatchesRequest(Cookie cookie, string requestUri)
        {
            Uri uri;
            if (cookie == null || string.IsNullOrEmpty(cookie.Domain) || !Uri.TryCreate(requestUri, UriKind.Absolute, out uri))
            {
                return false;
            }
            string host = uri.Host;
            string domain = cookie.Domain.TrimStart('.');
            return host.Equals(domain, StringComparison.OrdinalIgnoreCase)
                || host.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Replace cookies
        /// </summary>
        /// <param name="e"></param>
        private void ApplyCookies(CoreWebView2WebResourceRequestedEventArgs e)
        {
            foreach (Cookie cookie in browserCookies)
            {
                if (!CookieMatchesRequest(cookie, e.Request.Uri))
                {
                    continue;
                }
                e.Request.Headers.SetHeader(cookie.Name, cookie.Value);

                var cook = _webBrowser.CoreWebView2.CookieManager.CreateCookie(cookie.Name, cookie.Value, cookie.Domain, cookie.Path);
                cook.IsHttpOnly = true;
                cook.IsSecure = true;

                _webBrowser.CoreWebView2.CookieManager.AddOrUpdateCookie(cook);
            }
        }
        /// <summary>
        /// Copies each cookie before setting its expiry, so, unlike the non-header branch, the
        /// caller's Cookie objects keep their own Expires. No domain filter is applied here: every
        /// cookie in the list is stored.
        /// </summary>
        private async Task ApplyCookies()
        {
            var expiryAddHours = Common.ConfigSharedData.Instance.ConfigSettings["CookieExpiryAddHours"].ToString();
            double addHours = Convert.ToDouble(expiryAddHours);
            Logger4Net.Write(LogLevel.Info, "applying cokies in apply cookies");
            foreach (Cookie cookie in browserCookies)
            {
                Cookie csCookie = new Cookie()
                {
                    Domain = cookie.Domain,
                    Path = cookie.Path,
                    Name=cookie.Name,
                    Secure=cookie.Secure,
                    Value=cookie.Value

                };
                // DateTime.Now is local time, taken once per cookie.
                csCookie.Expires = DateTime.Now.AddHours(addHours);
                var cook = WebBrowser.CoreWebView2.CookieManager.CreateCookieWithSystemNetCookie(csCookie);
                cook.SameSite = CoreWebView2CookieSameSiteKind.None;

                WebBrowser.CoreWebView2.CookieManager.AddOrUpdateCookie(cook);
            }
        }

        /// <summary>
        /// Web Page Address
        /// </summary>
        public string WebAddress
        {
            get
            {
                return _webAddress;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }

                _webAddress = value;
                _editableWebAddress = value;

                this.OnPropertyChanged(() => EditableWebAddress);
                this.OnPropertyChanged(() => WebAddress);
            }
        }
        /// <summary>
        /// Editable Web Address
        /// </summary>
        public string EditableWebAddress
        {
            get
            {
                return _editableWebAddress;
            }
            set
            {
                _editableWebAddress = value;
                this.OnPropertyChanged(() => EditableWebAddress);
            }
        }
        /// <summary>
        /// Go url of web browser Button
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
        /// <summary>
        /// Go url of web browser visualization
        /// </summary>
        public void GoAction()
        {
            try
            {
                canUseBrowser = false;
                Navigate(EditableWebAddress);

                // The field is written directly, so no change notification is raised for
                // WebAddress.
                _webAddress = EditableWebAddress;

                System.Windows.Input.Keyboard.ClearFocus();

            }
            catch (Exception ex)
            {
                // Do nothing
            }
        }
        /// <summary>
        /// Capture application state
        /// </summary>
        public DelegateCommand CaptureCommand
        {
            get
            {
                if (_captureCommand == null)
                {
                    _captureCommand = new DelegateCommand(CaptureAction);
                }

                return _captureCommand;
            }
        }

        /// <summary>
        /// async void with the result ignored. The script only has an effect if the page defines
        /// the $ function and an element with id captureMarks.
        /// </summary>
        public async void CaptureAction()
        {
            try
            {
                if (WebBrowser != null && WebBrowser.CoreWebView2 != null)
                {
                    try
                    {
                        await WebBrowser.CoreWebView2.ExecuteScriptAsync("$(\"#captureMarks\").click()");
                    }
                    catch (Exception)
                    {
                        //Do nithing
                    }
                }
            }
            catch (Exception ex)
            {
                // Do nothing
            }
        }
        /// <summary>
        /// Dev tools command of web browser
        /// </summary>
        public DelegateCommand OpenDevToolsCommand
        {
            get
            {
                if (_openDevToolsCommand == null)
                {
                    _openDevToolsCommand = new DelegateCommand(OpenDevToolsAction);
                }

                return _openDevToolsCommand;
            }
        }
        /// <summary>
        /// Dev tools command of web browser 
        /// </summary>
        public void OpenDevToolsAction()
        {
            try
            {
                // Dev tools open only after the core exists; before that the command does nothing.
                if (WebBrowser != null && WebBrowser.CoreWebView2 != null) WebBrowser.CoreWebView2.OpenDevToolsWindow();
            }
            catch (Exception ex)
            {
                // Do nothing
            }
        }

        /// <summary>
        ///  method to navigate
        /// </summary>
        /// <param name="url"></param>
        public async void NavigateTo(string url)
        {
            await WebBrowser.EnsureCoreWebView2Async(null);

            Logger4Net.Write(LogLevel.Info, "Setting WebView Source : " + url);
            WebBrowser.Source = new Uri(url);
        }

        /// <summary>
        /// Set Browser cookies
        /// </summary>
        /// <param name="url"></param>
        /// <param name="cookies"></param>
        /// <returns></returns>
        private async Task SetBrowserCookies(string url, List<Cookie> cookies)
        {
           

            List<CoreWebView2Cookie> coreWebView2Cookies = new List<CoreWebView2Cookie>();
            if(cookies != null)
            {
                coreWebView2Cookies = TransformCookie(cookies);
            }

            CoreWebView2CookieManager cookieManager = WebBrowser.CoreWebView2.CookieManager;

            if (coreWebView2Cookies != null)
            {
                foreach (var cookie in coreWebView2Cookies)
                {
                    Uri cookieUri = new Uri(url);
                    string domain = cookieUri.GetLeftPart(UriPartial.Authority); //  Specify the domain for which cookie is valid

                    cookieManager.AddOrUpdateCookie(cookie);
                }
            }
        }
        /// <summary>
        /// Copies only name, value, domain and path into browser cookies; attributes such as
        /// Expires and Secure on the source cookie are not carried over. Requires an initialized
        /// core for its cookie manager.
        /// </summary>
        private List<CoreWebView2Cookie> TransformCookie(List<Cookie> cookies)
        {
            List<CoreWebView2Cookie> coreWebView2Cookies = new List<CoreWebView2Cookie>();
            var cookieManager = WebBrowser.CoreWebView2.CookieManager;
            foreach (var cookie in cookies)
            {
                coreWebView2Cookies.Add(cookieManager.CreateCookie(cookie.Name, cookie.Value, cookie.Domain, cookie.Path));
            }
            return coreWebView2Cookies;
        }


    }
}
