/*
 * View model for a WPF WebView2 browser that loads a list of System.Net cookies into the browser's
 * cookie store and navigates it. Assigning WebBrowser hooks core initialization. When the core is
 * ready, every outgoing web request triggers a rewrite of all cookies into the cookie manager and
 * sets CanUseBrowser. GoCommand runs GoAction, which applies the cookies and then navigates to the
 * typed address; NavigationCompleted copies the loaded address back into the address box.
 * WebBrowser must be assigned before InitializeAsync, NavigateTo, SetBrowserCookies or
 * TransformCookie, and its CoreWebView2 exists only after EnsureCoreWebView2Async completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using System.Windows.Input;

using Microsoft.Web.WebView2.Wpf;

using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Configuration;
using System.Windows;

using System.Security.Policy;

using Microsoft.Web.WebView2.Core;

using System.Threading.Tasks;

using System.Windows.Media.Effects;
using System.Net;
using System.Diagnostics;
using System.IO;


namespace Selvivik.Controls.EdgeBrowser.ViewModels
{
    public class EdgeBrowserControlViewModelCookieCheck : ViewModelBase, IViewModel
    {
        public EdgeBrowserControlViewModelCookieCheck()
        {
         
        }
        private int _testPlan_id;
        public int Test_Plan_Id
        {
            get { return _testPlan_id; }
            set { _testPlan_id = value; }
        }
        private bool canUseBrowser = false;
        public bool CanUseBrowser
        {
            get { return canUseBrowser; }
            set { canUseBrowser = value; }
        }
        /// <summary>
        /// Both constructors store the same list instance in cookies and browserCookies, so changes
        /// made to the cookie objects through BrowserCookies are also seen through the cookies
        /// field and by the caller who passed the list in.
        /// </summary>
        public EdgeBrowserControlViewModelCookieCheck(string url, string instanceId, System.Collections.Generic.List<System.Net.Cookie> cookies)
        {
            this.url = url;
            this.instanceId = instanceId;
            this.cookies = cookies;
            this.browserCookies = cookies;
        }
        /// <summary>
        /// Addressbar_Visibility is set through its property here, so a change notification is
        /// raised. Test_Plan_Id is only stored.
        /// </summary>
        public EdgeBrowserControlViewModelCookieCheck(string url, string instanceId, System.Collections.Generic.List<System.Net.Cookie> cookies, System.Windows.Visibility address_visi, int tp)
        {
            this.url = url;
            this.instanceId = instanceId;
            this.cookies = cookies;
            this.browserCookies = cookies;
            this.Addressbar_Visibility = address_visi;
            this.Test_Plan_Id = tp;
        }

        public void DisposeViewModel()
        {
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
        }

        private System.Windows.Visibility _Addressbar_Visibility;
        public System.Windows.Visibility Addressbar_Visibility
        {
            get
            {
                return _Addressbar_Visibility;
            }
            set
            {
                _Addressbar_Visibility = value;
                OnPropertyChanged(() => Addressbar_Visibility);
            }
        }

        private WebView2 _webBrowser;
        public WebView2 WebBrowser
        {
            get
            {
                return _webBrowser;
            }
            // Each non-null assignment subscribes the initialization handler. That handler
            // unsubscribes itself when it runs, so it does its setup once per subscription.
            set
            {
                _webBrowser = value;
                if (_webBrowser != null)
                {
                    _webBrowser.CoreWebView2InitializationCompleted += _webBrowser_CoreWebView2InitializationCompleted;
                }
                OnPropertyChanged(() => WebBrowser);
            }
        }

        /// <summary>
        /// The environment passes null for the browser folder, which selects the installed runtime.
        /// Its user data folder sits under the user's temp directory, so cookies and cache persist
        /// there between runs. CoreWebView2 is null until EnsureCoreWebView2Async finishes, so
        /// DOMContentLoaded can only be hooked after that await. Source is set last so that the
        /// handlers are already attached when the first page loads.
        /// </summary>
        public async Task InitializeAsync(string vizUrl)
        {
            string tempPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
            string filename = Path.Combine(tempPath, Guid.NewGuid() + ".csv");
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null,
                Path.Combine(Path.GetTempPath(), "MarkdownMonster_Browser"));

            await WebBrowser.EnsureCoreWebView2Async(environment);
            WebBrowser.NavigationCompleted += webBrowser_NavigationCompleted;
            WebBrowser.CoreWebView2InitializationCompleted += _webBrowser_CoreWebView2InitializationCompleted;

            WebBrowser.CoreWebView2.DOMContentLoaded += CoreWebView2_DOMContentLoaded;
            WebBrowser.Source = new Uri(vizUrl);
        }

        private void _webBrowser_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            MessageBox.Show(_webBrowser.Source.AbsoluteUri);
        }

        private void CoreWebView2_SourceChanged(object sender, CoreWebView2SourceChangedEventArgs e)
        {
            string test = string.Empty;
            test = test;

        }

        private void _webBrowser_ContentLoading(object sender, CoreWebView2ContentLoadingEventArgs e)
        {
            string test = string.Empty;
            test = test;
        }

        private void CoreWebView2_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
        {
            string test = string.Empty;
            test = test;
        }

        /// <summary>
        /// Handles the NavigationCompleted event to show the address of the
        /// successfully loaded page.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments that describe the event.</param>
        private void webBrowser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Only successful navigations update the address box, and they write the final address
            // after any redirects. A failed load leaves the text as the user typed it. WebAddress
            // is not changed here.
            if (e.IsSuccess)
            {
                this.EditableWebAddress = this.WebBrowser.Source.ToString();
            }

        }

        private List<System.Net.Cookie> browserCookies;
        public List<System.Net.Cookie> BrowserCookies
        {
            get
            {
                // Creating the list on first read means the cookie loops never meet null, even
                // after the parameterless constructor or when null was passed in.
                if(browserCookies == null)
                {
                    browserCookies = new List<System.Net.Cookie>();
                }

                return browserCookies;
            }
            set
            {
                browserCookies = value;
            }
        }
        /// <summary>
        /// Applies the browser cookies and navigates to the given url.
        /// </summary>
        public void Navigate(string uri)
        {
            // The method does nothing if the control or its core is not ready yet, so a Go before
            // initialization has no effect.
            if (_webBrowser != null)
            {
                if (_webBrowser.CoreWebView2 != null)
                {
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "I am applying cokies in navigate");
                    foreach (System.Net.Cookie cookie in BrowserCookies)
                    {
                       // Only name, value, domain and path come from the source cookie. The
                       // source's own expiry is ignored and replaced with five hours from the
                       // current local time.
                       Microsoft.Web.WebView2.Core.CoreWebView2Cookie workingCookie = WebBrowser.CoreWebView2.CookieManager.CreateCookie(cookie.Name, cookie.Value, cookie.Domain, cookie.Path);
                        workingCookie.IsHttpOnly = cookie.HttpOnly;
                        workingCookie.IsSecure = cookie.Secure;
                        workingCookie.Expires = DateTime.Now.AddHours(5);
                        // AddOrUpdateCookie replaces an existing cookie that has the same name,
                        // domain and path, so repeated Go actions overwrite cookies rather than
                        // duplicate them.
                        WebBrowser.CoreWebView2.CookieManager.AddOrUpdateCookie(workingCookie);
                    }

                    // The cookies are written before navigating so that the first request of the
                    // new page already carries them.
                    _webBrowser.CoreWebView2.Navigate(uri);
                    
                }
             
            }
           
        }
        private void _webBrowser_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            _webBrowser.CoreWebView2InitializationCompleted -= _webBrowser_CoreWebView2InitializationCompleted;
            WebView2 webBrowser = new WebView2();
            // The "*" pattern with the All context makes WebResourceRequested fire for every
            // request of every resource type, including scripts, images and XHR.
            _webBrowser.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
            _webBrowser.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;
            _webBrowser.CoreWebView2.WebResourceResponseReceived += CoreWebView2_WebResourceResponseReceived;

        }

        private void CoreWebView2_WebResourceResponseReceived(object sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
            string responseStatusCode = e.Response.StatusCode.ToString();
        }

        /// <summary>
        /// This runs once per web request and re-adds the whole cookie list each time, so a page
        /// with 40 resources writes every cookie 40 times.
        /// </summary>
        private void CoreWebView2_WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "I am applying cokies in web resource");
            // Read through the BrowserCookies property, which creates the list when it is missing.
            foreach (System.Net.Cookie cookie in BrowserCookies)
            {
                // This changes Expires on the shared System.Net.Cookie object itself, so the list
                // given to the constructor sees the new expiry.
                cookie.Expires = DateTime.Now.AddHours(5);
                Microsoft.Web.WebView2.Core.CoreWebView2Cookie workingCookie = this._webBrowser.CoreWebView2.CookieManager.CreateCookieWithSystemNetCookie(cookie);
                // Setting SameSite to None allows these cookies to be sent on cross-site requests
                // as well, such as embedded frames.
                workingCookie.SameSite = CoreWebView2CookieSameSiteKind.None;
                _webBrowser.CoreWebView2.CookieManager.AddOrUpdateCookie(workingCookie);
            }
            // The property setter raises no change notification, so bindings do not see this flag
            // flip.
            CanUseBrowser = true;
        }
        /// <summary>
        /// Each cookie is copied before its expiry is changed, so the shared list is left
        /// untouched. HttpOnly is not copied and stays false. The stored cookies are then read back
        /// for url and filtered through a CookieContainer.
        /// </summary>
        private async Task ApplyCookies()
        {
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "I am applying cokies in apply cookies");
            foreach (System.Net.Cookie cookie in browserCookies)
            {
                System.Net.Cookie newcookie = new System.Net.Cookie()
                {
                    Domain = cookie.Domain,
                    Path = cookie.Path,
                    Name = cookie.Name,
                    Secure = cookie.Secure,
                    Value = cookie.Value
                };

                newcookie.Expires = DateTime.Now.AddHours(5);

                Microsoft.Web.WebView2.Core.CoreWebView2Cookie workingCookie = _webBrowser.CoreWebView2.CookieManager.CreateCookieWithSystemNetCookie(newcookie);
                workingCookie.SameSite = CoreWebView2CookieSameSiteKind.None;
                _webBrowser.CoreWebView2.CookieManager.AddOrUpdateCookie(workingCookie);
            }

            // new Uri(url) throws if the url passed to the constructor is not an absolute address.
            List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie> reqCookiesNew = await WebBrowser.CoreWebView2.CookieManager.GetCookiesAsync(new Uri(url).ToString());

            System.Net.CookieContainer cookie_container = ConvertCookiesToContainer(reqCookiesNew);

            // To get all cookies from a similar website relative to the URL
            foreach (System.Net.Cookie cookie in cookie_container.GetCookies(new Uri(url)))
            {
                var test = cookie.Name;

            }

        }


        /// <summary>
        /// Only domain, path, name, value and the secure flag are carried over, so expiry and
        /// HttpOnly are lost. CookieContainer.Add throws if a cookie has an empty domain.
        /// </summary>
        public static CookieContainer ConvertCookiesToContainer(IEnumerable<CoreWebView2Cookie> webView2Cookies)
        {
            var cookieContainer = new CookieContainer();
            foreach (var webView2Cookie in webView2Cookies)
            {
                cookieContainer.Add(new Cookie()
                {
                    Domain = webView2Cookie.Domain,
                    Path = webView2Cookie.Path,
                    Name = webView2Cookie.Name,
                    Secure = webView2Cookie.IsSecure,
                    Value = webView2Cookie.Value
                });
            }

            return cookieContainer;
        }

        private string _webAddress;
        /// <summary>
        /// The navigation url displayed on the toolbar
        /// </summary>
        public string WebAddress
        {
            get { return _webAddress; }
            set
            {
                _webAddress = value;
                // The editable text is written through its field, and both notifications are
                // raised, so setting WebAddress also resets the address box to the same value.
                _editableWebAddress = value;
                OnPropertyChanged(() => EditableWebAddress);
                OnPropertyChanged(() => WebAddress);
            }
        }
        private string _editableWebAddress;
        /// <summary>
        /// Url displayed in the editable address box
        /// </summary>
        public string EditableWebAddress
        {
            get { return _editableWebAddress; }
            set
            {
                _editableWebAddress = value;
                OnPropertyChanged(() => EditableWebAddress);
            }
        }

        private Selvivik.Common.Command.DelegateCommand _goCommand;
        /// <summary>
        /// The command is created on first access and the same instance is returned afterwards, so
        /// bindings keep a single command object.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand GoCommand
        {
            get
            {
                if (_goCommand == null)
                {
                    _goCommand = new Selvivik.Common.Command.DelegateCommand(GoAction);
                }
                return _goCommand;
            }
        }

        string url;
        string instanceId;
        System.Collections.Generic.List<System.Net.Cookie> cookies;
        public void GoAction()
        {
            try
            {
                // The field is cleared directly, with no notification. The next web request sets
                // it back to true through WebResourceRequested.
                canUseBrowser = false;
                Navigate(EditableWebAddress);
                // The committed address is written to the field only, so no WebAddress change is
                // raised and EditableWebAddress keeps its current text.
                _webAddress = EditableWebAddress;
                // Clearing keyboard focus takes focus out of the address box after Go.
                System.Windows.Input.Keyboard.ClearFocus();
            }
            catch (Exception e)
            {

            }

        }

        #region Navigation

        [System.Diagnostics.DebuggerStepThrough]
        public async void NavigateTo(string url)
        {
            await WebBrowser.EnsureCoreWebView2Async(null);
            WebBrowser.Source = new Uri(url);
        }
        /// <summary>
        /// A null cookie list leaves convertedCookies empty, so no cookies are added.
        /// WebBrowser.CoreWebView2 must already exist, or reading CookieManager fails.
        /// </summary>
        private async Task SetBrowserCookies(string url, List<System.Net.Cookie> cookies)
        {
            List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie> convertedCookies = new List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie>();
            if (cookies != null)
            {
                convertedCookies = TransformCookie(cookies);
            }
            Microsoft.Web.WebView2.Core.CoreWebView2CookieManager cookieManager = WebBrowser.CoreWebView2.CookieManager;

            if (convertedCookies != null)
            {
                foreach (Microsoft.Web.WebView2.Core.CoreWebView2Cookie webviewCookie in convertedCookies)
                {
                    Uri correctUri = new Uri(url);
                    var strr = correctUri.GetLeftPart(UriPartial.Authority).ToString();
                    cookieManager.AddOrUpdateCookie(webviewCookie);
                }
            }

        }
        /// <summary>
        /// Only name, value, domain and path are copied into each WebView2 cookie. The other
        /// settings, such as expiry and the secure and HttpOnly flags, keep the cookie manager's
        /// defaults.
        /// </summary>
        private List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie> TransformCookie(List<System.Net.Cookie> cookies)
        {

            List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie> convertedCookies = new List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie>();
            Microsoft.Web.WebView2.Core.CoreWebView2CookieManager coreWebView2CookieManager = WebBrowser.CoreWebView2.CookieManager;
            foreach (System.Net.Cookie cookie in cookies)
            {
                convertedCookies.Add(coreWebView2CookieManager.CreateCookie(cookie.Name, cookie.Value, cookie.Domain, cookie.Path));
            }

            return convertedCookies;

        }
        #endregion
    }
}
