/*
 * Hosts a WPF WebView2 control for a view, feeding it a supplied list of cookies and offering an
 * editable address bar and commands to navigate, click a capture button in the page and open
 * developer tools. Assigning WebBrowser hooks core initialization. Once the core is ready, a
 * catch-all request filter sends each request to a handler that either writes matching cookies
 * into the Cookie header or pushes every cookie into the browser's cookie store, depending on the
 * "UseHeadersInEdge" setting. InitializeAsync dereferences WebBrowser, so the control must be
 * assigned first. After every navigation the cookies are written to the store again and the
 * address text is refreshed.
 */
using Selvivik.Common;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Selvivik.Controls.EdgeBrowser.ViewModels
{
    public class EdgeBrowserControlViewModel_New : ViewModelBase, IViewModel
    {
        private int _testPlan_id;
        /// <summary>
        /// Cleared by GoAction and set again at the end of each run of the request handler.
        /// </summary>
        bool canUseBrowser;
        #region IViewModel implementation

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

        public int Test_Plan_Id
        {
            get
            {
                return _testPlan_id;
            }
            set
            {
                _testPlan_id = value;

            }
        }

        /// <summary>
        /// Unlike Addressbar_Visibility, this property raises no change notification, so bindings
        /// won't see updates.
        /// </summary>
        public bool CanUseBrowser
        {
            get { return canUseBrowser; }
            set { canUseBrowser = value; }
        }

        private Visibility _Addressbar_Visibility;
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

        private Microsoft.Web.WebView2.Wpf.WebView2 _webBrowser;
        public WebView2 WebBrowser
        {
            get
            {
                return _webBrowser;
            }
            set
            {
                _webBrowser = value;
                // A subscription is added on every non-null assignment. The handler detaches
                // itself after its first run.
                if(_webBrowser!=null)
                    _webBrowser.CoreWebView2InitializationCompleted += _webBrowser_CoreWebView2InitializationCompleted;
                
                this.OnPropertyChanged(() => WebBrowser);
            }
        }

        private List<Cookie> browserCookies;
        public List<Cookie> BrowserCookies
        {
            get {
                // The list is created lazily so this getter never returns null. The request
                // handler reads the field directly and so still checks it for null itself.
                if (browserCookies == null)
                    browserCookies = new List<Cookie>();
                return browserCookies; }
            set
            {
                browserCookies = value;
            }
        }

        private string _webAddress;
        private string _editableWebAddress;
        private string url;
        private string instanceId;
        private List<Cookie> cookies;

        /// <summary>
        /// The same caller-owned list is stored in both cookies and browserCookies. Changes the
        /// handler makes to its Cookie objects, such as Expires, are therefore visible to the
        /// caller.
        /// </summary>
        public EdgeBrowserControlViewModel_New(string url, string instanceId, List<Cookie> cookies)
        {
            this.url = url;
            this.instanceId = instanceId;
            this.cookies = cookies;
            this.browserCookies = cookies;
        }

        public EdgeBrowserControlViewModel_New(string url, string instanceId, List<Cookie> cookies, Visibility address_visi, int tp)
        {
            this.url = url;
            this.instanceId = instanceId;
            this.cookies = cookies;
            this.browserCookies = cookies;
            // Goes through the property, so the bound address bar gets a change notification.
            this.Addressbar_Visibility = address_visi;
            this.Test_Plan_Id = tp;
        }

        public async System.Threading.Tasks.Task InitializeAsync(string vizUrl)
        {
            string env = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
            string guid = Guid.NewGuid().ToString();
            string fileName = Path.Combine(env, guid + ".csv");

            // The environment's user data folder sits under the system temp path, so every
            // instance initialized here shares that profile.
            var environment = await CoreWebView2Environment.CreateAsync(null, Path.Combine(System.IO.Path.GetTempPath(), "MarkdownMonster_Browser"), null);
            // The core must exist before Source is set. During this await the
            // initialization-completed handler hooked in the WebBrowser setter registers the
            // request filter.
            await WebBrowser.EnsureCoreWebView2Async(environment);
            WebBrowser.NavigationCompleted += webBrowser_NavigationCompleted;

            Logger4Net.Write(LogLevel.Info, "Setting WebView Source : " + vizUrl);
            this.WebBrowser.Source = new Uri(vizUrl);

        }

        /// <summary>
        /// Does nothing until the core has been created.
        /// </summary>
        public void Navigate(string uri)
        {
            if (WebBrowser != null && WebBrowser.CoreWebView2 != null)
                WebBrowser.CoreWebView2.Navigate(uri);
        }

        void webBrowser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // ApplyCookies contains no await, so although its task isn't awaited it runs to
            // completion before the address is updated.
            ApplyCookies();

            if (e.IsSuccess)
            {
                // Only successful navigations update the editable text. WebAddress is left
                // unchanged.
                this.EditableWebAddress = WebBrowser.Source.ToString();
            }
        }


        private void _webBrowser_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            WebBrowser.CoreWebView2InitializationCompleted -= _webBrowser_CoreWebView2InitializationCompleted;


            WebView2 ab = new WebView2();

            // The pattern "*" with context All matches every request of every resource type, so
            // each one reaches CoreWebView2_WebResourceRequested.
            WebBrowser.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
            WebBrowser.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;
        }

        private void CoreWebView2_WebResourceResponseReceived(object sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
                       string contenttype = e.Response.StatusCode.ToString();
        }

        private void CoreWebView2_WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            Logger4Net.Write(LogLevel.Debug, "I am applying cokies in web resource");
            bool ss = false;

            // The setting is re-read on every request. A value that doesn't parse as a boolean
            // leaves ss false and selects the cookie-store branch.
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseHeadersInEdge"].ToString(), out ss);
            if (ss)
            {
                string sb = string.Empty;
                Uri requestUri;
                // A request URI that isn't absolute gets no Cookie header.
                if (this.browserCookies != null && Uri.TryCreate(e.Request.Uri, UriKind.Absolute, out requestUri))
                {
                    foreach (Cookie cookie in this.browserCookies)
                    {
                        if (!CookieMatchesUri(cookie, requestUri))
                            continue;

                        // For example, matching cookies a=1 and b=2 give "a=1;b=2;", with a
                        // trailing semicolon.
                        sb += cookie.Name + "=" + cookie.Value + ";";
                    }
                    if (sb.Length > 0)
                    {
                        // SetHeader replaces any Cookie header the request already carried.
                        e.Request.Headers.SetHeader("Cookie", sb);

                        string headstring = e.Request.Headers.GetHeader("Cookie");
                    }
                }
            }
            else
            {
                if (this.browserCookies != null)
                {
                    var sb = ConfigSharedData.Instance.ConfigSettings["CookieExpiryAddHours"].ToString();
                    double td = Convert.ToDouble(sb);

                    foreach (var cookie in this.browserCookies)
                    {
                        // This sets Expires on the caller's own Cookie objects rather than on
                        // copies.
                        cookie.Expires = System.DateTime.Now.AddHours(td);
                        CoreWebView2Cookie cpook = WebBrowser.CoreWebView2.CookieManager.CreateCookieWithSystemNetCookie(cookie);
                        // SameSite None lets the cookies be sent on cross-site requests.
                        cpook.SameSite = CoreWebView2CookieSameSiteKind.None;
                        WebBrowser.CoreWebView2.CookieManager.AddOrUpdateCookie(cpook);

                    }
                }
            }
            CanUseBrowser = true;

        }

        /// <summary>
        /// Matches the way browsers do. A cookie with no domain falls back to the host of the
        /// constructor's url, and fails to match if that url doesn't parse. A leading dot is
        /// trimmed, so ".example.com" matches "example.com" and "app.example.com". Because the
        /// check uses "." + domain, it does not match "badexample.com". Secure cookies need https.
        /// The path test is a plain prefix, so "/api" matches both "/api/x" and "/apix", while an
        /// empty path or "/" matches every path.
        /// </summary>
        private bool CookieMatchesUri(Cookie cookie, Uri uri)
        {
            string domain = cookie.Domain;
            if (string.IsNullOrEmpty(domain))
            {
                Uri baseUri;
                if (!Uri.TryCreate(this.url, UriKind.Absolute, out baseUri))
                    return false;
                domain = baseUri.Host;
            }
            domain = domain.TrimStart('.');
            string host = uri.Host;
            if (!string.Equals(host, domain, StringComparison.OrdinalIgnoreCase)
                && !host.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase))
                return false;
            if (cookie.Secure && !string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
                return false;
            string path = cookie.Path;
            if (!string.IsNullOrEmpty(path) && path != "/" && !uri.AbsolutePath.StartsWith(path, StringComparison.Ordinal))
                return false;
            return true;
        }

        /// <summary>
        /// Copies only Domain, Path, Name, Secure and Value into a new Cookie. The caller's objects
        /// keep their own Expires, unlike in the request handler's store branch.
        /// </summary>
        private async Task ApplyCookies()
        {
            Logger4Net.Write(LogLevel.Debug, "I am applying cokies in apply cookies");
            var sb = ConfigSharedData.Instance.ConfigSettings["CookieExpiryAddHours"].ToString();
            double td = Convert.ToDouble(sb);
            foreach (var cookie in this.browserCookies)
            {
                Cookie cook = new Cookie
                {
                    Domain = cookie.Domain,
                    Path = cookie.Path,
                    Name = cookie.Name,
                    Secure = cookie.Secure,
                    Value = cookie.Value
                };


                cook.Expires = System.DateTime.Now.AddHours(td);

                CoreWebView2Cookie cpook = WebBrowser.CoreWebView2.CookieManager.CreateCookieWithSystemNetCookie(cook);

                cpook.SameSite = CoreWebView2CookieSameSiteKind.None;

                WebBrowser.CoreWebView2.CookieManager.AddOrUpdateCookie(cpook);
            }


        }

        public string WebAddress
        {
            get { return _webAddress; }
            // Sets both the shown and the editable address and notifies both, so the address bar
            // shows the new value.
            set
            {
                _webAddress = value;
                _editableWebAddress = value;
                this.OnPropertyChanged(() => this.EditableWebAddress);
                this.OnPropertyChanged(() => this.WebAddress);
            }
        }

        public string EditableWebAddress
        {
            get { return this._editableWebAddress; }
            // Changes only the editable copy. WebAddress takes the typed text only when GoAction
            // runs.
            set
            {
                this._editableWebAddress = value;
                this.OnPropertyChanged(() => this.EditableWebAddress);
            }
        }

        private DelegateCommand _goCommand;
        public DelegateCommand GoCommand
        {
            get
            {
                if (_goCommand == null)
                    _goCommand = new DelegateCommand(GoAction);
                return _goCommand;
            }
        }

        public void GoAction()
        {
            try
            {
                // Written through the field, so no change notification is raised.
                canUseBrowser = false;
                // The typed text is handed to CoreWebView2.Navigate unchanged.
                this.Navigate(this.EditableWebAddress);
                _webAddress = EditableWebAddress;
                // Moves keyboard focus off the address bar after navigating.
                Keyboard.ClearFocus();

            }
            catch (Exception ex)
            {

            }
        }

        private DelegateCommand _captureCommand;
        public DelegateCommand CaptureCommand
        {
            get
            {
                if (_captureCommand == null)
                    _captureCommand = new DelegateCommand(CaptureAction);
                return _captureCommand;
            }
        }
        public async void CaptureAction()
        {

            try
            {
               

                // Runs a jQuery-style selector in the page, so it relies on the loaded page
                // defining $ and an element with id captureMarks.
                if (WebBrowser != null && WebBrowser.CoreWebView2 != null)
                    await WebBrowser.CoreWebView2.ExecuteScriptAsync("$(\"#captureMarks\").click()");
            }
            catch(Exception ex)
            {

            }
            
           
        }

        private DelegateCommand _openDevToolsCommand;
        public DelegateCommand OpenDevToolsCommand
        {
            get
            {
                if (_openDevToolsCommand == null)
                    _openDevToolsCommand = new DelegateCommand(OpenDevToolsAction);
                return _openDevToolsCommand;
            }
        }
        public void OpenDevToolsAction()
        {
            try
            {
                // Does nothing until the core has been created.
                if (WebBrowser != null && WebBrowser.CoreWebView2 != null)
                    this.WebBrowser.CoreWebView2.OpenDevToolsWindow();

            }
            catch (Exception ex)
            {


            }
        }

        public async void NavigateTo(string url)
        {
            // When InitializeAsync has already created the core, this completes without creating a
            // new one. Otherwise the default environment is used rather than the shared temp
            // profile.
            await WebBrowser.EnsureCoreWebView2Async();
            Logger4Net.Write(LogLevel.Info, "Setting WebView Source : " + url);
            // new Uri throws for a relative or malformed string. Since this method is async void,
            // the exception isn't caught here.
            this.WebBrowser.Source = new Uri(url);
        }
    }
}
