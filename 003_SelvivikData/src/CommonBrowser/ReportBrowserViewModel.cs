/*
 * View model for a window that shows a report page in an embedded WPF WebBrowser for the currently
 * selected BIModel. Assigning BIModel resolves it against the user collection for its mapping and
 * then calls Navigate. Navigate sets script-error suppression and clears cookies. For the
 * supported software types it then writes the model's cookies into the WinINet cookie store
 * through InternetSetCookie, and finally posts the session id to Url. The constructor wires the
 * browser's events and sets process-wide ServicePointManager options. Close requests go out
 * through RequestClose.
 */
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using mshtml;
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.Data.CommonBrowser
{
    public partial class ReportBrowserViewModel : SelvivikViewModelBase
    {
        #region Public Events

        #region  event

        /// <summary>
        /// Raised by Close with the boxed flag as the sender rather than this view model, so
        /// subscribers must read the bool from the sender argument.
        /// </summary>
        public event EventHandler RequestClose;
        #endregion  event

        #endregion Public Events

        #region Public Properties

        public string Url
        {
            get
            {
                // An empty or null backing value is replaced with String.Empty, so the getter
                // never returns null.
                return String.IsNullOrEmpty(_url) ? _url = String.Empty : _url;
            }
            set
            {
                _url = value;
                OnPropertyChanged(() => Url);
            }
        }

        public DelegateCommand<String> CloseCommand
        {
            get
            {
                // Created lazily on first access and reused afterwards, so bindings always see the
                // same command instance.
                return _closeCommand ?? (_closeCommand = new DelegateCommand<string>(CloseAction));
            }
        }

        public WebBrowser ContentControl
        {
            get
            {
                return _contentControl;
            }
            set
            {
                _contentControl = value;
                OnPropertyChanged(() => ContentControl);
            }
        }

        /// <summary>
        /// Created with the view model, and the constructor attaches its event handlers to this
        /// instance; a control assigned later through the setter does not receive them.
        /// </summary>
        private WebBrowser _contentControl = new WebBrowser();

        public BIModel BIModel
        {
            get
            {
                return _bIModel;
            }
            set
            {
                // Stored before the lookup because UserCollection reads BIModel.Mapping, so the
                // new value's mapping selects the collection.
                _bIModel = value;

                if (UserCollection != null)
                {
                    // Swaps the incoming object for the collection entry whose ActualUserName,
                    // UserName and Bi_namespace all match; with no match FirstOrDefault leaves
                    // null here, and Navigate then fails on BIModel and logs the exception.
                    _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                }
                OnPropertyChanged(() => BIModel);
                // Every assignment, including one to the same model, triggers a new navigation
                // with fresh cookies.
                Navigate();
            }

        }

        
        public BIModelCollection UserCollection
        {
            // Computed on every read from BIModel.Mapping, so it requires BIModel to be non-null;
            // a null value passed to the BIModel setter throws here.
            get { return TreeModelData.Instance.GetUserCollection(BIModel.Mapping); }
        }

        public string NavigateUrl
        {
            get
            {
                return String.IsNullOrEmpty(_navigateUrl) ? _navigateUrl = String.Empty : _navigateUrl;
            }
            set
            {
                _navigateUrl = value;
                OnPropertyChanged(() => NavigateUrl);
            }
        }


        public IsBusyModel Is_BusyModel
        {
            get
            {
                // Lazily created so bindings never read a null busy model.
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }
        #endregion Public Properties

        #region Public Constructors

        public ReportBrowserViewModel()
        {
            try
            {
                // The handlers are attached before the ServicePointManager block so that a failure
                // there still leaves the browser events wired.
                ContentControl.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(ContentControl_LoadCompleted);
                ContentControl.Unloaded += new RoutedEventHandler(ContentControl_Unloaded);
                ContentControl.Navigating += new System.Windows.Navigation.NavigatingCancelEventHandler(ContentControl_Navigating);


                #region service point settings
                // These ServicePointManager settings are static, so they apply to every HTTP
                // connection in the process, not only to this browser.
                System.Net.ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;

                ServicePointManager.ServerCertificateValidationCallback =
                new RemoteCertificateValidationCallback(
               (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) =>
               {
                   // Accepts a server certificate only when the SSL policy check reported no
                   // errors at all.
                   return sslPolicyErrors == SslPolicyErrors.None;
               });              

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                                SecurityProtocolType.Tls11 |
                                                SecurityProtocolType.Tls12;

                int maxServicePointIdle = 100;
                // int.TryParse writes 0 to its out argument when parsing fails, so the default of
                // 100 only survives a successful parse; the setting is in seconds.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdle);

                // Converts seconds to milliseconds, for example a setting of 30 gives 30000.
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdle * 1000;
                #endregion service point settings
            }
            catch (Exception e)
            {
                // Any exception ends the block at the failing step, so settings after it keep
                // their previous values.
                Logger4Net.WriteException(e);
            }
        }

        private void ContentControl_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            var nav = e.Uri;
        }

        private void ContentControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void ContentControl_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
        }

        private void iEvent_onclick(IHTMLEventObj pEvtObj)
        {
        }

        #endregion Public Constructors

        #region Private Methods

        private void CloseAction(object item)
        {
            Close(false);
        }

        private void Close(bool flag)
        {
            // Copying the delegate to a local keeps it from becoming null between the check and
            // the call if a subscriber detaches meanwhile.
            var handler = RequestClose;
            if (handler != null)
            {
                handler(flag, EventArgs.Empty);
            }
        }
        #endregion Private Methods

        #region private variables

        private string _url;

        private DelegateCommand<String> _closeCommand;

        private BIModel _bIModel;

        private BIModelCollection _userCollection;

        private string _navigateUrl;

        private IsBusyModel _Is_busyModel;
        #endregion private variables

        public void HideScriptErrors(WebBrowser webBrowser, bool hide)
        {
            if (webBrowser != null)
            {
                // Reads the WPF WebBrowser's private field that holds the underlying ActiveX
                // browser object; if the field is not found, nothing is changed.
                System.Reflection.FieldInfo fiBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (fiBrowser == null)
                    return;

                object objBrowser = fiBrowser.GetValue(webBrowser);
                if (objBrowser == null)
                {
                    // The ActiveX object does not exist yet, so the call is retried when the
                    // control raises Loaded.
                    webBrowser.Loaded += (o, s) => HideScriptErrors(webBrowser, hide);
                    return;
                }
                // Sets the ActiveX browser's Silent property through late binding; true suppresses
                // script error dialogs.
                objBrowser.GetType().InvokeMember(
                    "Silent",
                     System.Reflection.BindingFlags.SetProperty,
                     null,
                     objBrowser,
                    new object[] { hide }
                    );
            }
        }

        /// <summary>
        /// Writes a cookie into the WinINet store that the IE-based WebBrowser reads; with a null
        /// cookie name the data string carries the name=value pair itself.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
        static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

        private void Window_Unload(object sender, System.Windows.Forms.HtmlElementEventArgs e)
        {
        }

        private void UnloadWebBrowser(WebBrowser webBrowser, bool hide)
        {
        }

        public void Navigate()
        {
            try
            {
                bool hideScriptErrorsFlag = false;
                // A missing or unparsable setting leaves the flag false, so script errors stay
                // visible.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["HideScriptErrors"].ToString(), out hideScriptErrorsFlag);
                if (hideScriptErrorsFlag)
                {
                    HideScriptErrors(ContentControl, true);
                }

                // Runs before any cookies are written, so cookies from a previous model are not
                // mixed with the new ones.
                Cookie_Container.ClearWebBrowserCookies();


                // Uppercased and trimmed so the comparisons below are case-insensitive; Contains
                // is a substring test on the whole setting, so a setting of "ABC,XYZ" also skips a
                // cookie named "AB".
                string skipDuplicateCookies = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();
                string CAM_ID = string.Empty;
                CAM_ID = ("CAM_ID=" + BIModel.SessionId);
                // The UTF-8 bytes become the POST body of the final navigation, so the page is
                // requested with the session id in the form data.
                byte[] postDataBytes = System.Text.Encoding.UTF8.GetBytes(CAM_ID);
                string headers = ConfigSharedData.Instance.ConfigSettings["AdditionalHeadersForBrowserEmulation"].ToString();

                // Cookies are only prepared for these three software types; any other type is
                // navigated to without cookies being written.
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE || BIModel.BI_Type.softwareType == BISoftware.COGNOS || BIModel.BI_Type.softwareType == BISoftware.QLIK)
                {
                    if (BIModel.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        // Unlike the two branches below, this one reads Additional_cookie and
                        // Additional_url without null or count checks.
                        Cookie_Container.CreateSiteMinderCookie(BIModel, true);

                        foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
                        {
                            if (!skipDuplicateCookies.Contains(cookie.Name.ToUpper().ToString().Trim()))
                            {
                                // The cookies are read for Additional_url but registered under
                                // BIModel.Url; the added expires attribute makes WinINet keep them
                                // as persistent cookies rather than session cookies.
                                InternetSetCookie(BIModel.Url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                            }
                        }
                    }
                    else if (BIModel.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Cookie_Container.CreateBrowserBasedCookie(BIModel);
                        if (BIModel.Additional_cookie != null && BIModel.Additional_cookie.Count > 0)
                        {
                            // The two URLs are compared trimmed and lowercased; only when
                            // Additional_url is set and differs are cookies copied for both
                            // addresses, each under its own URL.
                            if (!String.IsNullOrEmpty(BIModel.Additional_url) && BIModel.Url.Trim().ToLower() != BIModel.Additional_url.Trim().ToLower())
                            {
                                foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
                                {
                                    if (!skipDuplicateCookies.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                    {
                                        InternetSetCookie(BIModel.Additional_url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                    }
                                }
                                foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                                {
                                    if (!skipDuplicateCookies.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                    {
                                        InternetSetCookie(BIModel.Url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                    }
                                }
                            }
                            else
                            {
                                // Same URL, or no additional URL, so only the cookies that match
                                // BIModel.Url are written.
                                foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                                {
                                    if (!skipDuplicateCookies.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                    {
                                        InternetSetCookie(BIModel.Url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                    }
                                }
                            }
                        }
                    }
                    else if (BIModel.BI_Conn_Type == BIConnectionType.Selenium_SSO || BIModel.BI_Conn_Type == BIConnectionType.Selenium)
                    {
                        double cookieDuration = 0d;
                        // Passes the duration by reference so CheckSeleniumConnection can write
                        // it; the cookie writes below follow the same two-URL rule as the Browser
                        // branch.
                        Cookie_Container.CheckSeleniumConnection(BIModel, ref cookieDuration, true);
                        if (BIModel.Additional_cookie != null && BIModel.Additional_cookie.Count > 0)
                        {
                            if (!String.IsNullOrEmpty(BIModel.Additional_url) && BIModel.Url.Trim().ToLower() != BIModel.Additional_url.Trim().ToLower())
                            {
                                foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
                                {
                                    if (!skipDuplicateCookies.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                    {
                                        InternetSetCookie(BIModel.Additional_url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                    }
                                }
                                foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                                {
                                    if (!skipDuplicateCookies.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                    {
                                        InternetSetCookie(BIModel.Url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                    }
                                }
                            }
                            else
                            {
                                foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                                {
                                    if (!skipDuplicateCookies.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                    {
                                        InternetSetCookie(BIModel.Url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                    }
                                }
                            }
                        }
                    }
                }

                // Navigates to the view model's Url, which is set separately from BIModel.Url used
                // for the cookies, sending the CAM_ID bytes as POST data and the configured extra
                // headers.
                ContentControl.Navigate(Url, "", postDataBytes, headers);
            }
            catch (Exception e)
            {
                // Any exception in the cookie setup or navigation is logged and swallowed, so the
                // browser may stay on its previous page.
                Logger4Net.WriteException(e);
            }

        }
    }
}
