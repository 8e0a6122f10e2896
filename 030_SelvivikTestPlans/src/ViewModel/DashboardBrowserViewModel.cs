/*
 * Drives an embedded WPF WebBrowser that opens a BI dashboard for the selected connection and lets
 * the user capture dashboards into a list. Setting BIModel resolves it against the user collection
 * and calls Navigate. Navigate builds a URL for the BI software type, writes cookies from the
 * model into the WinINet store for the connection type, and sends the credential parameters as
 * post data. Browser events feed back: Navigated copies the address into Url, and LoadCompleted
 * re-enables the controls and, after an OBIEE capture, turns the loaded URL into a DashboardModel.
 * The add and close commands raise RequestClose with a boolean sender.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// View model behind the dashboard browser window; it owns the WebBrowser instance, so the view
    /// shows ContentControl rather than creating its own browser.
    /// </summary>
    public class DashboardBrowserViewModel : ViewModelBase
    {
        #region Delegates

        /// <summary>
        /// Raised by Close; the sender is a boxed bool (true from AddCommand, false from
        /// CloseCommand), so a handler must read sender, not the event args, to learn which button
        /// closed the window.
        /// </summary>
        public event EventHandler RequestClose;

        #endregion Delegates
        /// <summary>
        /// Created at field initialisation so the constructor can attach LoadCompleted and
        /// Navigated before any navigation happens.
        /// </summary>
        private WebBrowser _contentControl = new WebBrowser();
        private string _url;
        private DelegateCommand<string> _closeCommand;
        private DelegateCommand<string> _captureCommand;
        private DelegateCommand<string> _goCommand;
        private DelegateCommand<string> _addCommand;
        private DelegateCommand<object> _deleteCommand;
        private BIModel _bIModel;
        private string _navigateUrl;
        private Visibility _controlsVisibility;
        private DashboardModelCollection _dashboardCollection = new DashboardModelCollection();
        private bool _ControlsEnabled;
        private BIModelCollection _userCollection;
        /// <summary>
        /// Query marker appended to the OBIEE base address in Navigate; the page parameters are
        /// then added after it with '&amp;'.
        /// </summary>
        public string urlToken = "?Dashboard";
        /// <summary>
        /// Set by CaptureAction for OBIEE and read once by ContentControl_LoadCompleted, which
        /// parses the next loaded page's URL and then clears the flag.
        /// </summary>
        private bool isCaptured = false;
        private IsBusyModel _Is_busyModel;

        public string Url
        {
            // Null is turned into an empty string, so bindings and string concatenation in
            // Navigate never see null.
            get
            {
                if (string.IsNullOrEmpty(_url))
                {
                    _url = string.Empty;
                }
                return _url;
            }
            set
            {
                _url = value;
                OnPropertyChanged(() => Url);
            }
        }

        /// <summary>
        /// WinINet function used to write cookies into the store that the WebBrowser control reads,
        /// so the dashboard request carries the model's session cookies.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Name = "FullTrust")]
        [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.InheritanceDemand, Name = "FullTrust")]

        static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

        /// <summary>
        /// Each command is created on first access and cached, so bindings get the same instance on
        /// every read.
        /// </summary>
        public DelegateCommand<string> CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand<string>(CloseAction);
                }
                return _closeCommand;
            }
        }

        public DelegateCommand<string> CaptureCommand
        {
            get
            {
                if (_captureCommand == null)
                {
                    _captureCommand = new DelegateCommand<string>(CaptureAction);
                }
                return _captureCommand;
            }
        }

        public DelegateCommand<string> GoCommand
        {
            get
            {
                if (_goCommand == null)
                {
                    _goCommand = new DelegateCommand<string>(GoAction);
                }
                return _goCommand;
            }
        }

        private void GoAction(string obj)
        {
            try
            {
                // Navigates to whatever address is typed in Url; an address that is not an
                // absolute URI throws in the Uri constructor and is only logged.
                ContentControl.Navigate(new Uri(Url));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        public DelegateCommand<string> AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    _addCommand = new DelegateCommand<string>(AddAction);
                }
                return _addCommand;
            }
        }

        public DelegateCommand<object> DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new DelegateCommand<object>(DeleteUrlAction);
                }
                return _deleteCommand;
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

        public DashboardModelCollection DashboardCollection
        {
            get
            {
                return _dashboardCollection;
            }

            set
            {
                _dashboardCollection = value;
                OnPropertyChanged(() => DashboardCollection);
            }
        }

        public BIModel BIModel
        {
            get
            {
                return _bIModel;
            }
            set
            {
                _bIModel = value;
                if (UserCollection != null)
                {
                    // Replaces the assigned model with the matching entry from UserCollection,
                    // matched on ActualUserName, UserName and Bi_namespace; if none matches, the
                    // backing field becomes null and the Navigate call below throws and only logs.
                    _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName
                    && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                }
                OnPropertyChanged(() => BIModel);
                // Every assignment triggers a fresh navigation, so setting BIModel is what loads a
                // dashboard.
                Navigate();
            }
        }

        public string NavigateUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_navigateUrl))
                {
                    _navigateUrl = string.Empty;
                }
                return _navigateUrl;
            }
            set
            {
                _navigateUrl = value;
                OnPropertyChanged(() => NavigateUrl);
            }
        }

        public Visibility ControlsVisibility
        {
            get
            {
                return _controlsVisibility;
            }

            set
            {
                _controlsVisibility = value;
                OnPropertyChanged(() => ControlsVisibility);
            }
        }

        public bool ControlsEnabled
        {
            get
            {
                return _ControlsEnabled;
            }

            set
            {
                _ControlsEnabled = value;
                OnPropertyChanged(() => ControlsEnabled);
            }
        }

        public BIModelCollection UserCollection
        {
            get
            {
                try
                {
                    // Uses the Mapping of the current BIModel; because the BIModel setter writes
                    // the backing field first, this reads the newly assigned model.
                    return TreeModelData.Instance.GetUserCollection(BIModel.Mapping);
                }
                catch
                {
                    // Reached when BIModel is null or the lookup throws; falls back to the
                    // collection for an empty mapping.
                    return TreeModelData.Instance.GetUserCollection("");
                }
            }
        }

        public IsBusyModel Is_BusyModel
        {
            get
            {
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

        public DashboardBrowserViewModel()
        {
            try
            {
                ControlsEnabled = false;
                // LoadCompleted drives the capture step and re-enables controls; Navigated keeps
                // Url in step with the browser's address.
                ContentControl.LoadCompleted += new LoadCompletedEventHandler(ContentControl_LoadCompleted);
                ContentControl.Navigated += new NavigatedEventHandler(ContentControl_Navigated);
                // ServicePointManager settings apply to the whole process, not just this browser;
                // certificate validation accepts a server only when there are no SSL policy
                // errors.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                int maxServicePointIdleTime = 100;
                // int.TryParse overwrites the out variable with 0 when parsing fails, so an
                // unparsable setting gives 0 rather than the 100 above.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                // The setting is read as seconds and converted to milliseconds, for example 100
                // becomes 100000.
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void ContentControl_Navigated(object sender, NavigationEventArgs e)
        {
            // Keeps Url equal to the address the browser actually reached, including redirects, so
            // GoCommand and the address box show the real page.
            Url = e.Uri.OriginalString;
        }

        private void ContentControl_LoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
                    // Only the load that follows an OBIEE capture is parsed; the flag is cleared
                    // so later page loads are not added again.
                    if (isCaptured)
                    {
                        ControlsEnabled = false;
                        // The browser's final address carries the PortalPath and Page query values
                        // that AddToDashboardCollection looks up.
                        KeyValCollection keyVals = HttpWebUtility.ParseUrl(ContentControl.Source.OriginalString.ToString(), true);
                        AddToDashboardCollection(keyVals);
                        isCaptured = false;
                    }
                    // Controls are re-enabled after every completed load, whether or not a capture
                    // happened.
                    ControlsEnabled = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        public void Navigate()
        {
            try
            {
                // Controls stay disabled until ContentControl_LoadCompleted runs for this
                // navigation.
                ControlsEnabled = false;
                bool hideScriptError = false;
                // A missing or unparsable value leaves hideScriptError false, so script error
                // dialogs stay on by default.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["HideScriptErrors"].ToString(), out hideScriptError);
                if (hideScriptError)
                {
                    HideScriptErrors(ContentControl, true);
                }
                string navigateFirstString = string.Empty;
                string navigateSecondString = string.Empty;
                // Only the first dashboard in the collection is used to build the target page.
                DashboardModel model = DashboardCollection.FirstOrDefault();
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    if (BIModel.IsSeleniumConnection && BIModel.UseCustomCredentials)
                    {
                        if (BIModel.IsImpersonate)
                        {
                            // In the custom credential Selenium path no NQUser or NQPassword is
                            // sent; only the impersonation target, if any, goes into the post
                            // data.
                            navigateFirstString = navigateFirstString + "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                        }
                    }
                    else
                    {
                        if (!BIModel.IsImpersonate && !BIModel.IsActAs) //ActualAdmin (user = actual user manager user)
                        {
                            // The three branches differ only in whether Impersonate is added;
                            // IsImpersonate is tested before IsActAs, so when both are set the
                            // Impersonate form wins.
                            navigateFirstString = "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());
                        }
                        else if (BIModel.IsImpersonate) //Actual and Impersonate OBIEE and (user <> actual user manager user)
                        {
                            navigateFirstString = "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim()) + "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                        }
                        else if (BIModel.IsActAs)   //Proxy -- takes proxy value and ActualUser is from manager
                        {
                            navigateFirstString = "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());
                        }
                    }

                    if (model != null)
                    {
                        // Removes one trailing slash, undoing the slash that
                        // AddToDashboardCollection appends, for example
                        // "/shared/Sales/_portal/Overview/" becomes
                        // "/shared/Sales/_portal/Overview".
                        string rootFolder = model.PagePath.EndsWith("/") ? model.PagePath.Substring(0, model.PagePath.Length - 1) : model.PagePath;
                        navigateSecondString = navigateSecondString + "&PortalPath=" + Uri.EscapeDataString(rootFolder)
                                                + "&Page=" + Uri.EscapeDataString(model.PageName)
                                                + "&Action=Navigate&" + model.Parameters;
                    }
                    if (BIModel.IsSeleniumConnection && BIModel.UseCustomCredentials)
                    {
                        Url = BIModel.Additional_url.Split('?').FirstOrDefault() + urlToken;
                    }
                    else
                    {
                        Url = BIModel.Url.Split('?').FirstOrDefault() + urlToken;
                    }
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    // The src value differs by whether the address contains "mstrweb"; both forms
                    // start with '?', so the block below appends them without an extra '&'.
                    if (BIModel.Url.ToLower().Contains("mstrweb"))
                    { 
                        navigateSecondString = "?server=" + BIModel.Bi_namespace + "&project="+WebUtility.HtmlEncode(BIModel.Project_Id) +"&port=" + BIModel.Port.ToString() + "&documentID=" + model.sap_Report_CUID + "&evt=2048001&src=mstrWeb.2048001&showOptionsPage=false";
                    }
                    else
                        navigateSecondString = "?server=" + BIModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(BIModel.Project_Id) + "&port=" + BIModel.Port.ToString() + "&documentID=" + model.sap_Report_CUID + "&evt=2048001&src=Main.aspx.2048001&showOptionsPage=false";

                    // Passes the model's existing session id so the browser reuses that session.
                    navigateSecondString = navigateSecondString + "&usrSmgr=" + BIModel.SessionId;


                    // Prompt answers are sent only when the dashboard has parameters; the
                    // parameter text is appended as stored, without escaping.
                    if (model.Parameters != null && !string.IsNullOrEmpty(model.Parameters.ToString()))
                    {
                        navigateSecondString = navigateSecondString + "&promptAnswerMode=1&promptsAnswerXML=" + model.Parameters;
                    }
                    if (BIModel.IsSeleniumConnection && BIModel.UseCustomCredentials)
                    {
                        Url = BIModel.Additional_url;
                    }
                    else
                    {
                        Url = BIModel.Url;
                    }
                }

                // Joins the base address and the page part: text starting with '&' is appended
                // directly, MicroStrategy text (starting with '?') is appended directly, and any
                // other text gets a leading '&'. For other software types Url keeps its previous
                // value and only an '&' is added, which the trim below then removes.
                if (!navigateSecondString.Trim().StartsWith("&"))
                {
                    if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        Url = Url + navigateSecondString;
                    else
                        Url = Url + "&" + navigateSecondString;
                }
                else
                    Url = Url + navigateSecondString;
                try
                {
                    // Trims leading and trailing '&', for example an OBIEE address ending in
                    // "&Action=Navigate&" when Parameters is empty loses the final '&'; the
                    // credential text loses its leading '&' so it parses as a form body.
                    Url = Url.Trim('&');
                    navigateFirstString = navigateFirstString.Trim('&');
                }
                catch { }
                // Browser cookies are cleared before the new ones are written, so cookies from a
                // previous connection do not mix with this one.
                Cookie_Container.ClearWebBrowserCookies();
                // Upper-cased list of cookie names to leave out; the test below is a substring
                // check, so a setting "JSESSIONID" also skips a cookie named "SESSION".
                string skipDuplicates = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();
                // The credential parameters travel as UTF-8 post data rather than in the address
                // bar.
                byte[] paramBytes = Encoding.UTF8.GetBytes(navigateFirstString);

                string headers = ConfigSharedData.Instance.ConfigSettings["AdditionalHeadersForBrowserEmulation"].ToString();
                if (BIModel.BI_Conn_Type == BIConnectionType.API_WITH_Cookie)
                {
                    // Builds the SiteMinder cookies on the model first; the loop then writes
                    // cookies held for Additional_url under BIModel.Url.
                    Cookie_Container.CreateSiteMinderCookie(BIModel, true);
                    foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
                    {
                        if (!skipDuplicates.Contains(cookie.Name.ToUpper().ToString().Trim()))
                        {
                            // Adding an expires attribute makes WinINet store a persistent cookie,
                            // which the browser control then sends with the request.
                            InternetSetCookie(BIModel.Url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                        }
                    }
                }
                else if (BIModel.BI_Conn_Type == BIConnectionType.BasicAuthentication)
                {
                    Cookie_Container.CreateBrowserBasedCookie(BIModel);
                    if (BIModel.Additional_cookie != null && BIModel.Additional_cookie.Count > 0)
                    {
                        // When a distinct Additional_url exists (compared ignoring case and
                        // spaces), cookies are written for both addresses, each under its own URL;
                        // otherwise only for BIModel.Url.
                        if (!string.IsNullOrEmpty(BIModel.Additional_url) && (BIModel.Url.Trim().ToLower() != BIModel.Additional_url.Trim().ToLower()))
                        {
                            foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
                            {
                                if (!skipDuplicates.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                {
                                    InternetSetCookie(BIModel.Additional_url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }
                            foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                            {
                                if (!skipDuplicates.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                {
                                    InternetSetCookie(BIModel.Url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }
                        }
                        else
                        {
                            foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                            {
                                if (!skipDuplicates.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                {
                                    InternetSetCookie(BIModel.Url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }
                        }
                    }
                }
                else if (BIModel.BI_Conn_Type == BIConnectionType.Selenium || BIModel.BI_Conn_Type == BIConnectionType.SELENIUM_WEB_EMULATION)
                {
                    double Timer = 0;
                    // Establishes or checks the Selenium session so Additional_cookie is filled
                    // before the cookies are written; the timer value it returns is not used here.
                    Cookie_Container.CheckSeleniumConnection(BIModel, ref Timer, true, false);
                    if (BIModel.Additional_cookie != null && BIModel.Additional_cookie.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(BIModel.Additional_url) && (BIModel.Url.Trim().ToLower() != BIModel.Additional_url.Trim().ToLower()))
                        {
                            foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
                            {
                                if (!skipDuplicates.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                {
                                    InternetSetCookie(BIModel.Additional_url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }
                            foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                            {
                                if (!skipDuplicates.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                {
                                    InternetSetCookie(BIModel.Url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }
                        }
                        else
                        {
                            foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                            {
                                if (!skipDuplicates.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                {
                                    InternetSetCookie(BIModel.Url, null, cookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }
                        }
                    }
                }
                // Sends the request with the post data and the extra headers from configuration; a
                // non-empty post body makes the browser send a POST.
                ContentControl.Navigate(Url, "", paramBytes, headers);


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }




        /// <summary>
        /// Builds the same OBIEE credential and page parameter text that Navigate builds inline,
        /// with the same branch order and trailing slash removal.
        /// </summary>
        private string GetOBIEEParameters(DashboardModel model)
        {
            string OBIEEParam = string.Empty;
            if (BIModel.IsSeleniumConnection && BIModel.UseCustomCredentials)
            {
                if (BIModel.IsImpersonate)
                {
                    OBIEEParam = OBIEEParam + "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                }
            }
            else
            {
                if (!BIModel.IsImpersonate && !BIModel.IsActAs) //ActualAdmin (user = actual user manager user)
                {
                    OBIEEParam = "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());
                }
                else if (BIModel.IsImpersonate) //Actual and Impersonate OBIEE and (user <> actual user manager user)
                {
                    OBIEEParam = "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim()) + "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                }
                else if (BIModel.IsActAs)   //Proxy -- takes proxy value and ActualUser is from manager
                {
                    OBIEEParam = "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());
                }
            }
            if (model != null)
            {
                string rootFolder = model.PagePath.EndsWith("/") ? model.PagePath.Substring(0, model.PagePath.Length - 1) : model.PagePath;
                OBIEEParam = OBIEEParam + "&PortalPath=" + Uri.EscapeDataString(rootFolder)
                                        + "&Page=" + Uri.EscapeDataString(model.PageName)
                                        + "&Action=Navigate&" + model.Parameters;
            }
            return OBIEEParam;
        }

        /// <summary>
        /// Builds a Tableau path of the form "views/&lt;segment 2&gt;/&lt;segment
        /// 4&gt;?:refresh=yes&amp;&lt;decoded parameters&gt;" from the dashboard's PagePath, after
        /// making sure the model has a live Tableau session.
        /// </summary>
        private string GetTableauParameters(DashboardModel model)
        {
            string Tableauparam = string.Empty;


            // A dead session is reset on the model (session id, cookies, web session) and replaced
            // with a newly created one.
            if (!TableauServiceContext.Instance.IsSessionAlive(BIModel))
            {
                BIModel.SessionId = string.Empty;
                BIModel.Cookie = null;
                BIModel.Additional_cookie = null;
                BIModel.wSession = null;


                BIModel.SessionId = TableauServiceContext.Instance.CreateSessionIdwithSite(BIModel);
            }


            if (!string.IsNullOrEmpty(model.PagePath))
            {
                // Segments are counted from 0, so "a/b/c/d/e" gives "c/e"; a path with a leading
                // slash has an empty segment 0.
                string[] url = model.PagePath.Split(new string[] { "/" }, StringSplitOptions.None);
                string server_namespace = model.BIModel.Bi_namespace;
                string dashboard_mostparameter = string.Empty;

                // Only segments 2 and 4 are kept; a path with fewer than three segments leaves the
                // text empty and no refresh flag is added.
                for (int count = 0; count < url.Length; count++)
                {
                    if (count == 2)
                        dashboard_mostparameter = url[count];

                    if (count == 4)
                        dashboard_mostparameter = dashboard_mostparameter + "/" + url[count];

                }

                if (!string.IsNullOrEmpty(dashboard_mostparameter))
                    dashboard_mostparameter = dashboard_mostparameter + "?:refresh=yes";

                string parameter_string = model.Parameters;

                if (!string.IsNullOrEmpty(parameter_string))
                {
                    // Stored parameters are URL-decoded before being appended, for example
                    // "Region%3DWest" becomes "Region=West".
                    dashboard_mostparameter = dashboard_mostparameter + "&" + HttpUtility.UrlDecode(parameter_string);
                }


                string dashboardPDF_FileName = ".pdf";

                string downloadedPdfFileName;

                string directoryPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Dashboard");

                downloadedPdfFileName = Guid.NewGuid().ToString() + dashboardPDF_FileName;
                string pdfFilePath = System.IO.Path.Combine(directoryPath, downloadedPdfFileName);

                var uri = new Uri(BIModel.Url);
                if (BIModel.IsSeleniumConnection && BIModel.UseCustomCredentials)
                {
                    uri = new Uri(BIModel.Additional_url);
                }

                string ServerPath = uri.Scheme + Uri.SchemeDelimiter + uri.Host + ":" + uri.Port;

                // Tableauparam is still empty here, so the result is "views/" followed by the path
                // and parameters.
                Tableauparam = "views/" + dashboard_mostparameter + Tableauparam;
            }

            // One trailing '&' is removed so the returned text does not end in an empty parameter.
            if (Tableauparam.EndsWith("&"))
                Tableauparam = Tableauparam.Substring(0, Tableauparam.Length - 1);

            return Tableauparam;
        }

        public void HideScriptErrors(WebBrowser webBrowser, bool hide)
        {
            // The WPF WebBrowser has no public setting for script errors, so its private ActiveX
            // field is read by reflection; if the field name is not found the call does nothing.
            FieldInfo fieldInfo = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fieldInfo == null)
                return;

            object objInvokEObj = fieldInfo.GetValue(webBrowser);
            // The ActiveX object exists only after the control is loaded, so the call is repeated
            // from the Loaded event.
            if (objInvokEObj == null)    /* at the time document is not ready */
            {
                webBrowser.Loaded += delegate(object o, RoutedEventArgs s)
                {
                    HideScriptErrors(webBrowser, hide);
                };
                return;
            }

            // Sets the ActiveX Silent property, which stops script error dialogs when hide is
            // true.
            objInvokEObj.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objInvokEObj, new object[] { hide });
        }

        private void CaptureAction(object item)
        {
            try
            {
                object obj;
                // Chooses by ModelVersion, not by BI_Type; for OBIEE the result comes later
                // through LoadCompleted, for other versions GetPURL returns the URL directly.
                if (BIModel.ModelVersion == BIModelVersion.OBIEE)
                {
                    obj = ContentControl.InvokeScript("SetHint");
                    isCaptured = true;
                }
                else
                {
                    // The page script returns the URL to capture; a null result is logged at info
                    // level and nothing is added.
                    obj = ContentControl.InvokeScript("GetPURL");
                    if (obj != null)
                    {
                        KeyValCollection keyVals = HttpWebUtility.ParseUrl(obj.ToString(), true);
                        AddToDashboardCollection(keyVals);
                    }
                    else
                    {
                        Logger4Net.Write(LogLevel.Info, "Captured results are empty.");
                    }
                }
            }
            catch (COMException ex)
            {
                // DISP_E_UNKNOWNNAME means the loaded page has no script function with the
                // requested name; the alert is shown on the UI thread. Other COM errors are
                // ignored without logging.
                if (ex.Message.Contains("DISP_E_UNKNOWNNAME"))
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.WriteException(ex);
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV040"),
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV040").ToString());
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // Raised even after a failure so bindings re-read the collection.
            OnPropertyChanged(() => DashboardCollection);
        }

        public string ExtartDashboardClientState()
        {
            string clientstate = string.Empty;
            try
            {
                clientstate = BIServiceContext.Instance.ExtractClientStateXML(ContentControl);
                // The XML declaration is added only when extraction returned non-blank text; on an
                // exception an empty string is returned.
                if (!string.IsNullOrEmpty(clientstate.Trim()))
                    clientstate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine + clientstate;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return clientstate;
        }


        public void AddToDashboardCollection(KeyValCollection kvCollection)
        {
            try
            {
                string portal = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                // The PortalPath key is matched ignoring case and spaces; the configured portal
                // folder name is replaced with "_portal" and a trailing slash added, for example
                // portal "dashboards" and "/shared/Sales/dashboards/Overview" give
                // "/shared/Sales/_portal/Overview/". A missing PortalPath makes Replace throw,
                // which shows the alert below.
                string folder = kvCollection.Where(k => k.Key.Trim().ToLower() == "portalpath").Select(k => k.Value).FirstOrDefault().Replace("/" + portal + "/", "/_portal/") + "/";
                string page = kvCollection.Where(k => k.Key.Trim().ToLower() == "page").Select(k => k.Value).FirstOrDefault();
                if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // For Tableau the trailing forward slash and then any trailing backslashes are
                    // removed, so the added slash does not remain.
                    var lastfolder = folder.TrimEnd('/');
                    folder = lastfolder.TrimEnd('\\');
                }
                DashboardModel dashBoardModel = new DashboardModel()
                {
                    PageName = page,
                    PagePath = folder,
                    BIModel = this.BIModel,
                    Parameters = kvCollection.DashboardParameters
                };
                // No duplicate check is made, so capturing the same page twice adds two entries.
                DashboardCollection.Add(dashBoardModel);
            }
            catch (Exception ex)
            {
                // Capture can run from a browser event, so the alert is dispatched to the UI
                // thread.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV266"),
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                });
            }
        }

        private void AddAction(object item)
        {
            // The add button only closes the window with a true result; the captured dashboards
            // are already in DashboardCollection.
            Close(true);
        }

        private void DeleteUrlAction(object item)
        {
            try
            {
                if (item != null)
                {
                    // The command parameter must be a DashboardModel; any other type throws on the
                    // cast and is only logged.
                    DashboardCollection.Remove((DashboardModel)item);
                    OnPropertyChanged(() => DashboardCollection);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void CloseAction(object item)
        {
            Close(false);
        }

        private void Close(bool flag)
        {
            var handler = this.RequestClose;
            // The handler is copied first so a listener removed between the null check and the
            // call cannot cause a null reference.
            if (handler != null)
                handler(flag, EventArgs.Empty);
        }
    }
}
