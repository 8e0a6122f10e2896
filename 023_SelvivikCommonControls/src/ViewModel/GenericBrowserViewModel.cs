/*
 * Drives an embedded WPF WebBrowser that signs in to a BI server, opens a report or landing page,
 * and lets the user capture the page being viewed as a ReportModel entry. Assigning BIModel
 * resolves it against the user collection and calls Navigate. Navigate builds a post body with the
 * parameter builder for the connection's software type, builds Url from the connection URL and the
 * first entry of Collection, writes cookies into the WinINet store, then posts to the browser.
 * CaptureAction and the LoadCompleted handler share the isCaptured flag, so a capture can wait
 * until the page it started has loaded. AddAction and CloseAction raise RequestClose with true or
 * false as the sender.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Data;
using Selvivik.Entities;
using Microsoft.Win32;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    public class GenericBrowserViewModel : ViewModelBase
    {

        #region [Report Navigetor Ui Methods Implementation  ]
        #region Pulic Events
        /// <summary>
        /// Raised only by Close. The sender is a boxed bool: true when AddAction closes, false when
        /// CloseAction closes. The event args are always EventArgs.Empty.
        /// </summary>
        public event EventHandler RequestClose;

        #endregion


        #region Public Properties
       

        #region [Url]
        private string _url;
       
        /// <summary>
        /// The getter turns a null backing value into an empty string and stores it, so Navigate
        /// can concatenate and Trim the value without null checks. The setter raises change
        /// notification on every assignment. Navigate rebuilds this value on each call, while
        /// GoUrlAction navigates to it as it stands.
        /// </summary>
        public string Url
        {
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
        #endregion

        #region [NavigateUrl]
        private string _navigateUrl;

        /// <summary>
        /// Uses the same null-to-empty normalisation as Url.
        /// </summary>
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
        #endregion

        #region [ControlsVisibility]

        /// <summary>
        /// The constructor never assigns this, so it starts as Visibility.Visible, the enum's zero
        /// value.
        /// </summary>
        private Visibility _controlsVisibility;

        public Visibility ControlsVisibility
        {
            get { return _controlsVisibility; }
            set
            {
                _controlsVisibility = value;
                OnPropertyChanged(() => ControlsVisibility);
            }
        }

        #endregion

        #region    [ContentControl]
        /// <summary>
        /// Created at field initialisation so the constructor can attach its LoadCompleted handler.
        /// A browser assigned later through the setter does not get that handler.
        /// </summary>
        private WebBrowser _contentControl = new WebBrowser();

        /// <summary>
        /// Gets/sets content control.
        /// </summary>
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

        #endregion
        #region [BIModel]
        private BIModel _bIModel;

        /// <summary>
        /// Assigning this property loads a page, so Collection should hold the report to open
        /// before BIModel is set. The stored value is replaced by the UserCollection entry whose
        /// ActualUserName, UserName and Bi_namespace all match the assigned model; FirstOrDefault
        /// leaves the property null when none matches. UserCollection reads BIModel.Mapping, which
        /// at that point is the value just assigned.
        /// </summary>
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
                    _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                OnPropertyChanged(() => BIModel);

                this.Navigate();
            }
        }
        #endregion

        #region [UserCollection]
        /// <summary>
        /// Gets user list based on the selected connection from navigator
        /// </summary>
        public BIModelCollection UserCollection
        {
            // Recomputed on every read from the current BIModel's Mapping, so BIModel must be set
            // before this is read.
            get
            {
                return Data.TreeModelData.Instance.GetUserCollection(BIModel.Mapping);
            }
        }
        #endregion

        #region [Collection]
        /// <summary>
        /// Reports captured from the browser or preloaded by the caller. Navigate opens only the
        /// first entry, AddToReportsCollection appends entries, and DeleteUrlAction removes them.
        /// </summary>
        private ReportModelCollection _collection = new ReportModelCollection();
        public ReportModelCollection Collection
        {
            get { return _collection; }
            set
            {
                _collection = value;
                OnPropertyChanged(() => Collection);
            }
        }
        #endregion

        #region [Is_BusyModel]
        private IsBusyModel _Is_busyModel;
        /// <summary>
        /// Created lazily on first read, so bindings never see null.
        /// </summary>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                    _Is_busyModel = new IsBusyModel();
                return _Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }
        #endregion

        #region [ControlsEnabled]

        private bool _ControlsEnabled;
        /// <summary>
        /// Starts false and is set true at the end of every LoadCompleted. Capture processing sets
        /// it false while the loaded URL is parsed.
        /// </summary>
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

        #endregion
        #endregion

        /// <summary>
        /// Set by CaptureAction after it invokes the page's SetHint script. The next LoadCompleted
        /// consumes the flag and resets it, so only one load is captured per request.
        /// </summary>
        private bool isCaptured = false;
        /// <summary>
        /// All ServicePointManager settings are static and process-wide. They affect every
        /// HttpWebRequest in the process, not only this browser. Any exception, including a missing
        /// configuration key, is logged. Settings applied before the failing line stay in effect.
        /// </summary>
        public GenericBrowserViewModel()
        {
            try
            {

                ControlsEnabled = false;
                ContentControl.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(ContentControl_LoadCompleted);


                // With this off, request bodies are sent immediately instead of after a
                // 100-Continue reply from the server.
                ServicePointManager.Expect100Continue = false;
                // Caps concurrent connections per host at 48.
                ServicePointManager.DefaultConnectionLimit = 48;

                // Accepts a server certificate only when the chain reports no SSL policy errors.
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

                // Lets the operating system choose the TLS version.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int bisdk_conn_maxcount = 100;
                // TryParse overwrites the default of 100 with 0 when the setting is not an
                // integer, so an unparsable value gives an idle time of 0 ms. A setting of "30"
                // gives 30 * 1000 = 30000 ms.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out bisdk_conn_maxcount);
                ServicePointManager.MaxServicePointIdleTime = bisdk_conn_maxcount * 1000;


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Runs after every completed navigation. When a capture is pending, it parses the loaded
        /// Source URL into key/value pairs and appends a report built from them. Controls are
        /// re-enabled afterwards whether or not a capture ran.
        /// </summary>
        void ContentControl_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            try
            {
                if (isCaptured)
                {
                    ControlsEnabled = false;
                    KeyValCollection kvCollection = HttpWebUtility.ParseUrl(ContentControl.Source.OriginalString.ToString(), true);
                    AddToReportsCollection(kvCollection);
                    isCaptured = false;
                }
                ControlsEnabled = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #region [DLL Import Block]

        /// <summary>
        /// WinINet cookie store shared by the IE-based WPF WebBrowser. Navigate calls this with a
        /// null cookie name and the full cookie string as data, for cookies from the connection's
        /// Additional_cookie container.
        /// </summary>
        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
        private static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

        /// <summary>
        /// Reads the WPF WebBrowser's private _axIWebBrowser2 field by reflection to reach the
        /// underlying ActiveX browser, then sets its Silent property through late binding. Silent
        /// suppresses script error dialogs. The method returns without effect when the field does
        /// not exist on the running framework.
        /// </summary>
        public void HideScriptErrors(System.Windows.Controls.WebBrowser webBrowser, bool hide)
        {
            if (webBrowser != null)
            {
                FieldInfo fi = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
                if (fi == null)
                {
                    return;
                }

                // The ActiveX object exists only once the control is loaded. Until then this
                // subscribes to Loaded and retries from there, and each such call attaches one
                // more Loaded handler.
                var browser = fi.GetValue(webBrowser);
                if (browser == null)
                {
                    // if not ready try again after loaded
                    webBrowser.Loaded += (o, s) => HideScriptErrors(webBrowser, hide);
                    return;
                }
                browser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, browser,
                    new object[] { hide });

            }
        }

        #endregion
        #region [Functional Methods]
        /// <summary>
        /// Builds and loads the page for the current BIModel in a fixed order: post body, then Url,
        /// then joining the parameter string, then trimming, then cookies, then the request. The
        /// cookie steps must run before ContentControl.Navigate so the browser sends them with the
        /// first request. Any exception is logged and the browser stays on its previous page.
        /// </summary>
        public void Navigate()
        {
            try
            {
                bool hideScript = false;
                // TryParse leaves hideScript false when the setting is not "true" or "false".
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["HideScriptErrors"].ToString(), out hideScript);

                if (hideScript)
                {
                    HideScriptErrors(ContentControl, true);
                }
                // Null when Collection is empty. In that case the branches below build a landing
                // URL for the server instead of a report URL.
                ReportModel selectedReport = Collection.FirstOrDefault();
                string postData = string.Empty;
                string keyValUrl = string.Empty;
                // Chooses the post-body builder by the connection's software type. A type matched
                // by none of these branches leaves postData empty.
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE || BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    postData = GetOBIEEParameters(selectedReport);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    postData = GetSAPParameters(selectedReport);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    postData = GetCognosParameters(selectedReport);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    postData = GetTableauParameters(selectedReport);

                }
                else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    postData = GetMicroStrategyParameters(selectedReport);
                }
                string additionalUrlParameters = string.Empty;
                // The branch is chosen from the report's own BIModel type, while URLs and
                // credentials still come from this view model's BIModel. Wherever the condition
                // '!IsSeleniumConnection || !UseCustomCredentials' appears, Additional_url is used
                // only when both flags are true; otherwise Url is used.
                if (selectedReport != null)
                {
                    if (selectedReport.BIModel.BI_Type.softwareType == BISoftware.OBIEE || selectedReport.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        // Drops one trailing slash, so "/shared/Sales/" becomes "/shared/Sales"
                        // before it is encoded into the Path parameter.
                        string reportPath = selectedReport.ReportPath.EndsWith("/") ? selectedReport.ReportPath.Substring(0, selectedReport.ReportPath.Length - 1) : selectedReport.ReportPath;
                        if (selectedReport.ModelType != BIModelType.OBIEEXML)
                        {
                            // Parameters starts with '&' here so it can be appended after the base
                            // URL's query. The base URL is cut at its first '?' and urlToken is
                            // appended: a URL ending in "saw.dll?Dashboard" becomes one ending in
                            // "saw.dll?Answers".
                            additionalUrlParameters = "&Path=" + HttpUtility.UrlEncode(reportPath) + "&Action=Navigate&" + selectedReport.Parameters;
                            if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                            {
                                Url = BIModel.Url.Split('?').FirstOrDefault() + urlToken;
                            }
                            else
                            {
                                Url = BIModel.Additional_url.Split('?').FirstOrDefault() + urlToken;
                            }
                        }
                        else
                        {
                            string reportPath1 = string.Empty;
                            if (selectedReport.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                // For the OBIEEXML model type, leading slashes are removed so the
                                // path can follow "/xmlpserver/" directly.
                                reportPath1 = reportPath.Trim().TrimStart('/');
                            }
                            else
                            {
                                string tempReportPath = reportPath.Trim().TrimStart('/');
                                string tempReportPath1 = tempReportPath.Substring(reportPath.Trim().TrimStart('/').IndexOf('/'));
                                reportPath1 = tempReportPath1.TrimEnd('/');
                            }
                            // additionalUrlParameters is still empty at this point, so the result
                            // is '&' followed by the report's Parameters.
                            additionalUrlParameters = additionalUrlParameters + "&" + selectedReport.Parameters;
                            Uri urlpartsforxmlp = new Uri(BIModel.Url);
                            if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                            {
                                urlpartsforxmlp = new Uri(BIModel.Url);
                            }
                            else
                            {
                                urlpartsforxmlp = new Uri(BIModel.Additional_url);
                            }

                            if (!string.IsNullOrEmpty(reportPath1) && reportPath1.StartsWith("/"))
                            {
                                reportPath1 = reportPath1.Trim('/');
                            }
                            // Keeps only scheme, host and non-default port from the connection
                            // URL. Example: path "Sales/Rep.xdo" gives
                            // "/xmlpserver/Sales/Rep.xdo?_xpf=&_xpt=0&_xmode=2&_xdo=Sales%2FRep.xdo",
                            // because EscapeDataString also escapes the slash.
                            Url = urlpartsforxmlp.GetLeftPart(UriPartial.Authority) + "/xmlpserver/" + reportPath1.TrimStart('/') + "?_xpf=&_xpt=0&_xmode=2&_xdo=" + Uri.EscapeDataString(reportPath1);
                        }
                        // keyValUrl is empty before this, so it now equals the parameters. One
                        // trailing '&' is removed, which happens when the report's Parameters
                        // string is empty.
                        keyValUrl = keyValUrl + additionalUrlParameters;
                        if (keyValUrl.Trim().EndsWith("&"))
                        {
                            keyValUrl = keyValUrl.Substring(0, keyValUrl.Length - 1);
                        }

                    }
                    else if (selectedReport.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        // The report's stored Parameters are passed through as they are, prefixed
                        // with '&'.
                        additionalUrlParameters = additionalUrlParameters + "&" + selectedReport.Parameters;
                        keyValUrl = keyValUrl + additionalUrlParameters;
                        if (keyValUrl.Trim().EndsWith("&"))
                        {
                            keyValUrl = keyValUrl.Substring(0, keyValUrl.Length - 1);
                        }
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        {
                            // Keeps the text before the first "BOE" or "InfoViewApp" marker, so
                            // "server:8080/BOE/BI" becomes "server:8080/". The check below tests
                            // BIModel.Url for the marker even when Additional_url was the one
                            // split.
                            Url = BIModel.Url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }
                        else
                        {
                            Url = BIModel.Additional_url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }
                        if (BIModel.Url.ToUpper().Contains("INFOVIEWAPP"))
                        {
                            Url = Url + "OpenDocument/opendoc/openDocument.jsp";
                        }
                        else if (BIModel.Url.ToUpper().Contains("BOE"))
                        {
                            Url = Url + "BOE/OpenDocument/opendoc/openDocument.jsp";
                        }

                    }
                    else if (selectedReport.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        // The report name is the part of ReportPath before the first "--". Prompt
                        // XML is fetched from the server with the report's timeout, and the prompt
                        // values are then formatted as URL parameters only when the XML is
                        // non-empty.
                        string reportName = selectedReport.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];

                        string promptXml = Data.CognosServiceContext.Instance.GetReportPrompts(selectedReport.BIModel, reportName, "PDF", selectedReport.sap_Report_CUID, selectedReport.Settings.TimeOut);
                        if (!string.IsNullOrEmpty(promptXml))
                        {
                            additionalUrlParameters = additionalUrlParameters + "&" + Data.CognosServiceContext.Instance.ExtractPromptsFORURL(selectedReport.Parameters, promptXml);
                        }
                        keyValUrl = keyValUrl + additionalUrlParameters;
                        if (keyValUrl.Trim().EndsWith("&"))
                        {
                            keyValUrl = keyValUrl.Substring(0, keyValUrl.Length - 1);
                        }
                        // Cognos always uses the connection's Url, without the Additional_url
                        // alternative.
                        Url = BIModel.Url;
                    }
                    else if (selectedReport.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // In this branch the trailing '&' is trimmed before appending, so a
                        // trailing '&' from Parameters stays until the final Trim of Url below.
                        additionalUrlParameters = additionalUrlParameters + "&" + selectedReport.Parameters;
                        if (keyValUrl.Trim().EndsWith("&"))
                        {
                            keyValUrl = keyValUrl.Substring(0, keyValUrl.Length - 1);
                        }
                        keyValUrl = keyValUrl + additionalUrlParameters;
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        {
                            // Keeps the text before the first "signin", so a URL ending in
                            // "/#/signin" keeps everything up to "/#/".
                            Url = BIModel.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }
                        else
                        {
                            Url = BIModel.Additional_url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }

                    }
                    else if (selectedReport.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // additionalUrlParameters stays empty for this type, so keyValUrl stays
                        // empty and all report data travels in postData.
                        if (keyValUrl.Trim().EndsWith("&"))
                        {
                            keyValUrl = keyValUrl.Substring(0, keyValUrl.Length - 1);
                        }
                        keyValUrl = keyValUrl + additionalUrlParameters;
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        {
                            Url = BIModel.Url;
                        }
                        else
                        {
                            Url = BIModel.Additional_url;
                        }
                    }
                }
                else
                {
                    // With no report selected, each type opens its server's entry page.
                    if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        {
                            Url = BIModel.Url.Split('?').FirstOrDefault() + urlToken;
                        }
                        else
                        {
                            Url = BIModel.Additional_url.Split('?').FirstOrDefault() + urlToken;
                        }
                    }
                    else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {


                        Uri urlparts = new Uri(BIModel.Url);
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        {
                            urlparts = new Uri(BIModel.Url);
                        }
                        else
                        {
                            urlparts = new Uri(BIModel.Additional_url);
                        }
                        string tableauNamespace = BIModel.Bi_namespace_display;

                        // A namespace named DEFAULT (any case, trimmed) means the default site and
                        // gets no site segment.
                        if (tableauNamespace.ToUpper().Trim() == "DEFAULT")
                        {
                            tableauNamespace = string.Empty; // url change
                        }
                        string url = urlparts.Scheme + Uri.SchemeDelimiter + urlparts.Host + ":" + urlparts.Port;
                        if (string.IsNullOrEmpty(tableauNamespace)) // url change
                        {
                            tableauNamespace = "/#";
                        }
                        else
                        {
                            tableauNamespace = "/#/site/" + tableauNamespace;
                        }

                        Url = url + tableauNamespace;



                    }
                    else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS || BIModel.BI_Type.softwareType == BISoftware.COGNOS || BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        {
                            Url = BIModel.Url;
                        }
                        else
                        {
                            Url = BIModel.Additional_url;
                        }
                    }

                }
                // Joins keyValUrl to Url. A '&' is inserted unless keyValUrl already starts with
                // one or the type is MICROSTRATEGY. An empty keyValUrl leaves a lone trailing '&',
                // which the Trim below removes.
                if (!(keyValUrl.Trim().StartsWith("&")))
                {
                    if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    { Url = Url + keyValUrl; }
                    else
                        Url = Url + "&" + keyValUrl;
                }
                else
                {
                    Url = Url + keyValUrl;
                }

                try
                {
                    // Strips '&' from both ends, so "x?Answers&" becomes "x?Answers" and a
                    // builder's leading "&NQUser=..." becomes "NQUser=...".
                    Url = Url.Trim(new char[] { '&' });
                    postData = postData.Trim(new char[] { '&' });
                }
                catch
                {

                }
                // Runs before any InternetSetCookie call below, so the cookies written afterwards
                // are not affected by it.
                Cookie_Container.ClearWebBrowserCookies();
                string htmlCleanedpostData = postData;

                // Sent as the request body of the browser navigation, encoded as UTF-8.
                var postDataBytes = System.Text.Encoding.UTF8.GetBytes(htmlCleanedpostData);
                // Passed unchanged as the extra request headers string.
                string additionalHeaders = ConfigSharedData.Instance.ConfigSettings["AdditionalHeadersForBrowserEmulation"].ToString();
                // Cookie names are matched as substrings of this uppercased setting. With a
                // setting of "JSESSIONID,SMSESSION", the cookies SMSESSION and SESSION are both
                // skipped, because each appears inside the setting text.
                string skipCookies = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();
                // Cookies are handed to the browser only for these three types. The other types
                // carry their session in the URL or post data.
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE || BIModel.BI_Type.softwareType == BISoftware.TABLEAU || BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    // In the SiteMinder case, cookies read for Additional_url are written into the
                    // store under BIModel.Url.
                    if (BIModel.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        Cookie_Container.CreateSiteMinderCookie(BIModel, true);
                        CookieCollection cookieCollection = BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url));
                        foreach (Cookie xcookie in cookieCollection)
                        {
                            // Appending an expires attribute makes WinINet store the cookie as
                            // persistent rather than session-only.
                            if (!skipCookies.Contains(xcookie.Name.ToUpper().ToString().Trim()))
                            { InternetSetCookie(BIModel.Url, null, xcookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT"); }
                        }
                    }
                    else if (BIModel.BI_Conn_Type == BIConnectionType.BrowserOIDC)
                    {
                        // When Additional_url is set and differs from Url (case-insensitive,
                        // trimmed), cookies are installed separately for each URL under that URL.
                        // Otherwise only Url's cookies are installed. Nothing is written when the
                        // container is null or empty.
                        Cookie_Container.CreateBrowserBasedCookie(BIModel);
                        if (BIModel.Additional_cookie != null && BIModel.Additional_cookie.Count > 0)
                        {

                            if (!string.IsNullOrEmpty(BIModel.Additional_url) && BIModel.Url.Trim().ToLower() != BIModel.Additional_url.Trim().ToLower())
                            {
                                CookieCollection cookieCollection1 = BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url));
                                foreach (Cookie xcookie in cookieCollection1)
                                {
                                    if (!skipCookies.Contains(xcookie.Name.ToUpper().ToString().Trim()))
                                    { InternetSetCookie(BIModel.Additional_url, null, xcookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT"); }
                                }
                                CookieCollection cookieCollection2 = BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url));
                                foreach (Cookie xcookie in cookieCollection2)
                                {
                                    if (!skipCookies.Contains(xcookie.Name.ToUpper().ToString().Trim()))
                                    { InternetSetCookie(BIModel.Url, null, xcookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT"); }
                                }
                            }
                            else
                            {
                                CookieCollection cookieCollection2 = BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url));
                                foreach (Cookie xcookie in cookieCollection2)
                                {
                                    if (!skipCookies.Contains(xcookie.Name.ToUpper().ToString().Trim()))
                                    { InternetSetCookie(BIModel.Url, null, xcookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT"); }
                                }
                            }
                        }
                    }
                    else if (BIModel.BI_Conn_Type == BIConnectionType.SeleniumBrowserWithSiteMinder || BIModel.BI_Conn_Type == BIConnectionType.SeleniumBrowserWithoutSiteMinder)
                    {
                        // The timeout is passed by ref, and its value after the call is not read
                        // here. The cookie handoff that follows matches the BrowserOIDC branch.
                        double timeout = 0;
                        Cookie_Container.CheckSeleniumConnection(BIModel, ref timeout, true);
                        if (BIModel.Additional_cookie != null && BIModel.Additional_cookie.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(BIModel.Additional_url) && BIModel.Url.Trim().ToLower() != BIModel.Additional_url.Trim().ToLower())
                            {
                                CookieCollection cookieCollection1 = BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url));
                                foreach (Cookie xcookie in cookieCollection1)
                                {
                                    if (!skipCookies.Contains(xcookie.Name.ToUpper().ToString().Trim()))
                                    { InternetSetCookie(BIModel.Additional_url, null, xcookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT"); }
                                }
                                CookieCollection cookieCollection2 = BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url));
                                foreach (Cookie xcookie in cookieCollection2)
                                {
                                    if (!skipCookies.Contains(xcookie.Name.ToUpper().ToString().Trim()))
                                    { InternetSetCookie(BIModel.Url, null, xcookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT"); }
                                }
                            }
                            else
                            {
                                CookieCollection cookieCollection2 = BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url));
                                foreach (Cookie xcookie in cookieCollection2)
                                {
                                    if (!skipCookies.Contains(xcookie.Name.ToUpper().ToString().Trim()))
                                    { InternetSetCookie(BIModel.Url, null, xcookie.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT"); }
                                }
                            }
                        }
                    }

                }
                // Only the logged string combines Url with the post data. It passes through
                // ReplaceQueryStringParam before it is written, while the real request keeps the
                // body separate.
                string source = Url + "?" + htmlCleanedpostData;
                source = HttpWebUtility.ReplaceQueryStringParam(source);
                Logger4Net.Write(LogLevel.Info, "Requesting Url : " + source);

                // The empty target frame name loads the page into this browser itself.
                ContentControl.Navigate(Url, "", postDataBytes, additionalHeaders);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns an OBIEE credentials string for the post body. Non-XML models and the no-report
        /// case return "&amp;NQUser=...&amp;NQPassword=..." plus "&amp;Impersonate=..." when
        /// IsImpersonate is set. Values are trimmed and escaped, so user "a b" becomes "a%20b".
        /// With custom credentials only the Impersonate part, or an empty string, is returned.
        /// OBIEEXML models return "id=...&amp;passwd=..." without a leading '&amp;'.
        /// </summary>
        private string GetOBIEEParameters(ReportModel model)
        {
            string url_parameters = string.Empty;
            if (model != null)
            {
                if (model.ModelType != BIModelType.OBIEEXML)
                {
                    if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                    {
                        url_parameters = "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());
                        if (BIModel.IsImpersonate)
                        {
                            url_parameters = url_parameters + "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                        }
                    }
                    else
                    {
                        if (BIModel.IsImpersonate)
                        {
                            url_parameters = url_parameters + "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                        }
                    }
                }
                else
                {
                    // The XML report login uses different field names and no impersonation.
                    url_parameters = "id=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&passwd=" + Uri.EscapeDataString(BIModel.Password.Trim());
                }
            }
            else
            {
                if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                {
                    url_parameters = "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());
                    if (BIModel.IsImpersonate)
                    {
                        url_parameters = url_parameters + "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                    }
                }
                else
                {
                    if (BIModel.IsImpersonate)
                    {
                        url_parameters = url_parameters + "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                    }
                }

            }
            return url_parameters;
        }

        /// <summary>
        /// Refreshes the session when needed, then returns an OpenDocument query. The dead session
        /// is cleared on the report's BIModel, but the new session id is stored on this view
        /// model's BIModel, which later lines read. A null SDK type, or a type other than REST or
        /// WSDL, leaves the result empty. With no report only "token=" plus the session id is
        /// returned.
        /// </summary>
        private string GetSAPParameters(ReportModel model)
        {
            string url_parameters = string.Empty;
            if (model != null)
            {

                if (!SAPBOServiceContext.Instance.IsSessionAlive(model.BIModel))
                {
                    model.BIModel.SessionId = string.Empty;
                    model.BIModel.Cookie = null;
                    model.BIModel.Additional_cookie = null;
                    model.BIModel.wSession = null;
                    BIModel.SessionId = SAPBOServiceContext.Instance.CreateSessionId(model.BIModel);
                }
                if (!string.IsNullOrEmpty(model.sap_Report_CUID))
                {
                    if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                    {
                        // REST sessions are appended as they are. WSDL sessions are trimmed of
                        // whitespace and surrounding quotes and then URL-encoded.
                        url_parameters = url_parameters + "sIDType=CUID&iDocID=" + (Uri.EscapeDataString(model.sap_Report_CUID.Trim())) + "&sOutputFormat=&sRefresh=Y&token=" + BIModel.SessionId;
                    }
                    else if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.WSDL)
                    {
                        url_parameters = url_parameters + "sIDType=CUID&iDocID=" + (Uri.EscapeDataString(model.sap_Report_CUID.Trim())) + "&sOutputFormat=&sRefresh=Y&token=" + HttpUtility.UrlEncode(BIModel.SessionId.Trim().Trim('"'));
                    }
                }
                else
                {
                    // Without a CUID, the id is looked up and given a suffix from the report name.
                    // Example: ReportPath "Sales_42--x" gives the name "Sales_42", which splits
                    // into "Sales" and "42", so "_42" is appended to the looked-up id.
                    string reportID = SAPBOServiceContext.Instance.GetReportID(BIModel, model.sap_Report_CUID);
                    string reportName = model.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    string[] seperators = new string[] { "_" };
                    string[] repDetails = reportName.Split(seperators, StringSplitOptions.RemoveEmptyEntries);
                    if (repDetails.Count() > 1)
                    {
                        reportID = reportID + "_" + repDetails[1];
                    }
                    if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                    {
                        url_parameters = url_parameters + "iDocID=" + reportID + "&sOutputFormat=&sRefresh=Y&token=" + BIModel.SessionId;
                    }
                    else if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.WSDL)
                    {
                        string formattedreportID = reportID;
                        // For WSDL, SAPDATADIFF models keep the suffixed id. Other models keep
                        // only the part before the first '_', so "123_42" becomes "123".
                        if (model.ModelType == BIModelType.SAPDATADIFF)
                        {
                            formattedreportID = reportID;
                        }
                        else
                        {
                            var repId = reportID.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                            if (repId.Count() > 0)
                            {
                                formattedreportID = repId[0];
                            }
                        }

                        url_parameters = url_parameters + "iDocID=" + formattedreportID + "&sOutputFormat=&sRefresh=Y&token=" + HttpUtility.UrlEncode(BIModel.SessionId.Trim().Trim('"'));
                    }
                }

            }
            else
            {
                url_parameters = url_parameters + "token=" + BIModel.SessionId;
            }
            if (url_parameters.EndsWith("&"))
            {
                url_parameters = url_parameters.Substring(0, url_parameters.Length - 1);
            }
            return url_parameters;
        }
        /// <summary>
        /// Refreshes the session the same way as the other builders, then returns a cognosViewer
        /// run query. The query carries the report path before "--", the report name, a hidden
        /// toolbar and header, CAM_ID, and the credentials. WebUtility.UrlEncode writes a space as
        /// '+'. With no report only the CAM values are returned.
        /// </summary>
        private string GetCognosParameters(ReportModel model)
        {
            string url_parameters = string.Empty;
            if (model != null)
            {
                if (!CognosServiceContext.Instance.IsSessionAlive(model.BIModel))
                {
                    model.BIModel.SessionId = string.Empty;
                    model.BIModel.Cookie = null;
                    model.BIModel.Additional_cookie = null;
                    model.BIModel.wSession = null;
                    BIModel.SessionId = CognosServiceContext.Instance.CreateSessionId(model.BIModel);
                }
                string reportName = model.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                url_parameters = url_parameters + "b_action=cognosViewer&ui.action=run&ui.object=" + System.Net.WebUtility.UrlEncode(reportName) + "&ui.name=" + System.Net.WebUtility.UrlEncode(model.Name) + "&run.outputFormat=&ui.toolbar=false&ui.header=false&CAM_ID=" + BIModel.SessionId + "&CAMUsername=" + System.Net.WebUtility.UrlEncode(model.BIModel.UserName) + "&CAMPassword=" + System.Net.WebUtility.UrlEncode(model.BIModel.Password);
            }
            else
            {
                url_parameters = url_parameters + "CAM_ID=" + BIModel.SessionId + "&CAMUsername=" + System.Net.WebUtility.UrlEncode(BIModel.UserName) + "&CAMPassword=" + System.Net.WebUtility.UrlEncode(BIModel.Password);
            }
            if (url_parameters.EndsWith("&"))
            {
                url_parameters = url_parameters.Substring(0, url_parameters.Length - 1);
            }
            return url_parameters;
        }

        /// <summary>
        /// Appended after the '?' split of OBIEE connection URLs. The field is public, so a caller
        /// can change that query before Navigate runs.
        /// </summary>
        public string urlToken = "?Answers";
        /// <summary>
        /// Builds a "#/"-style fragment from ReportPath segments 2 and 4. Example:
        /// "Finance//Sales/sheets/Overview" splits into Finance, "", Sales, sheets and Overview,
        /// giving "Sales/Overview?:refresh=yes". Decoded Parameters are added with '&amp;'. The
        /// namespace is prefixed as it stands, or as "#" for DEFAULT, giving
        /// "#/Sales/Overview?:refresh=yes". A path with fewer than three segments gets no refresh
        /// flag.
        /// </summary>
        private string GetTableauParameters(ReportModel model)
        {
            string url_parameters = string.Empty;
            if (model != null)
            {
                if (!TableauServiceContext.Instance.IsSessionAlive(model.BIModel))
                {
                    model.BIModel.SessionId = String.Empty;
                    model.BIModel.Cookie = null;
                    model.BIModel.Additional_cookie = null;
                    model.BIModel.wSession = null;
                    BIModel.SessionId = TableauServiceContext.Instance.CreateSessionIdwithSite(model.BIModel, false);
                }
                if (!string.IsNullOrEmpty(model.ReportPath))
                {
                    string[] reportPathSplitCharacter = { "/" };
                    string[] splitReportPath = model.ReportPath.Split(reportPathSplitCharacter, StringSplitOptions.None);
                    string tableauNamespace = model.BIModel.Bi_namespace_display;
                    if (tableauNamespace.ToUpper().Trim() == "DEFAULT")
                    {
                        tableauNamespace = string.Empty; // url change
                    }
                    string url_parameters1 = string.Empty;
                    for (int i = 0; i < splitReportPath.Length; i++)
                    {
                        if (i == 2)
                        {
                            url_parameters1 = splitReportPath[i];

                        }
                        if (i == 4)
                        {
                            url_parameters1 = url_parameters1 + "/" + splitReportPath[i];

                        }
                    }
                    if (!string.IsNullOrEmpty(url_parameters1))
                    {
                        url_parameters1 = url_parameters1 + "?:refresh=yes";
                    }

                    string parameters = model.Parameters;
                    if (!string.IsNullOrEmpty(parameters))
                    {
                        url_parameters1 = url_parameters1 + "&" + HttpUtility.UrlDecode(parameters);
                    }

                    if (string.IsNullOrEmpty(tableauNamespace)) // url change
                    {
                        tableauNamespace = "#";
                    }

                    url_parameters = tableauNamespace + "/" + url_parameters1 + url_parameters;
                }
            }

            if (url_parameters.EndsWith("&"))
            {
                url_parameters = url_parameters.Substring(0, url_parameters.Length - 1);
            }
            return url_parameters;
        }
        /// <summary>
        /// Refreshes the session, then returns a task query. The src value depends on whether the
        /// connection URL contains "mstrweb" (case-insensitive), and ModelType chooses reportID
        /// with evt 4001 or documentID with evt 2048001. The session id, a fixed set of export
        /// options and the raw Parameters as promptsAnswerXML are appended. Returns an empty string
        /// when no report is given.
        /// </summary>
        private string GetMicroStrategyParameters(ReportModel model)
        {
            string url_parameters = string.Empty;
            if (model != null)
            {
                if (!MicroStrategyServiceContext.Instance.IsSessionAlive(model.BIModel))
                {
                    model.BIModel.SessionId = string.Empty;
                    model.BIModel.Cookie = null;
                    model.BIModel.Additional_cookie = null;
                    model.BIModel.wSession = null;
                    BIModel.SessionId = MicroStrategyServiceContext.Instance.CreateSessionId(model.BIModel);
                }

                if (BIModel.Url.ToLower().Contains("mstrweb"))
                {
                    if (model.ModelType == BIModelType.MICROSTRATEGYREPORT)
                    {
                        url_parameters = "server=" + model.BIModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(model.BIModel.Project_Id) + "&port=" + model.BIModel.Port.ToString() + "&reportID=" + model.sap_Report_CUID + "&evt=4001&src=mstrWeb.4001&showOptionsPage=false";
                    }
                    else
                    {
                        url_parameters = "server=" + model.BIModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(model.BIModel.Project_Id) + "&port=" + model.BIModel.Port.ToString() + "&documentID=" + model.sap_Report_CUID + "&evt=2048001&src=mstrWeb.2048001&showOptionsPage=false";
                    }
                }
                else
                {
                    if (model.ModelType == BIModelType.MICROSTRATEGYREPORT) // report
                        url_parameters = "server=" + model.BIModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(model.BIModel.Project_Id) + "&port=" + model.BIModel.Port.ToString() + "&reportID=" + model.sap_Report_CUID + "&evt=4001&src=Main.aspx.4001&showOptionsPage=false";
                    else // dossier
                        url_parameters = "server=" + model.BIModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(model.BIModel.Project_Id) + "&port=" + model.BIModel.Port.ToString() + "&documentID=" + model.sap_Report_CUID + "&evt=2048001&src=Main.aspx.2048001&showOptionsPage=false";
                }

                url_parameters = url_parameters + "&usrSmgr=" + BIModel.SessionId;

                url_parameters = url_parameters + "&exportReportTitle=0&exportPageByInfo=0&exportFilterDetails=0&exportExpandPageByFields=1&exportUseSeparateSheets=0&excelEmbedImages=0&exportPlaintextDelimiter=1&exportSection=1&exportMetricValuesAsText=0&exportHeadersAsText=0&exportOverlapGridTitles=3&" +
                    "exportReportOfficeRefresh=0&promptAnswerMode=1&promptsAnswerXML=" + model.Parameters;
            }

            if (url_parameters.EndsWith("&"))
            {
                url_parameters = url_parameters.Substring(0, url_parameters.Length - 1);
            }
            return url_parameters;
        }

        /// <summary>
        /// Navigates to Url exactly as it stands, with no post body, headers or cookie steps. The
        /// command parameter is ignored. Url must be an absolute URI, because the Uri constructor
        /// throws otherwise and this method has no handler.
        /// </summary>
        private void GoUrlAction(string obj)
        {
            ContentControl.Navigate(new Uri(Url));
        }

        /// <summary>
        /// Captures the current page in one of three ways. OBIEE12c_v2 invokes the page's SetHint
        /// script and defers parsing to the next LoadCompleted through isCaptured. Other OBIEE
        /// versions call GetPURL and parse its result immediately. TABLEAU derives the entry from
        /// Source. Any other type gets an alert with message code 0xBIV370.
        /// </summary>
        private void CaptureAction(object item)
        {
            try
            {
                object pURL = null;
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    if (BIModel.ModelVersion == BIModelVersion.OBIEE12c_v2)
                    {
                        pURL = ContentControl.InvokeScript("SetHint");
                        isCaptured = true;
                    }
                    else
                    {
                        pURL = ContentControl.InvokeScript("GetPURL");
                        if (pURL != null)
                        {
                            KeyValCollection kvCollection = HttpWebUtility.ParseUrl(pURL.ToString(), true);
                            AddToReportsCollection(kvCollection);
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Info, "Captured results are empty.");
                        }
                    }
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    KeyValCollection kvCollection = new KeyValCollection();
                    // Example: a Source ending in "#/views/Sales/Overview?:iid=1" gives the tail
                    // "/Sales/Overview". With namespace "Finance" the page becomes
                    // "Finance//Sales/Overview", which AddToReportsCollection turns into
                    // "Finance//Sales/sheets/Overview". That is the shape GetTableauParameters
                    // reads back as segments 2 and 4.
                    pURL = ContentControl.Source.ToString();
                    var pageSplit = pURL.ToString().Split(new string[] { "views" }, StringSplitOptions.RemoveEmptyEntries);
                    if (pageSplit.Length > 1)
                    {
                        string page = pageSplit[1].Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        page = BIModel.Bi_namespace_display + "/" + page.TrimEnd('/').TrimEnd('\\');
                        string pageName = string.Empty;
                        try
                        {
                            // Takes the last segment, "Overview" in the example. If it throws, the
                            // Page key is left out and only PortalPath is added.
                            pageName = System.IO.Path.GetFileName(page);
                            kvCollection.Add(new KeyVal() { Key = "Page", Value = pageName });
                        }
                        catch { }
                        kvCollection.Add(new KeyVal() { Key = "PortalPath", Value = page });
                        AddToReportsCollection(kvCollection);
                    }
                }
                else
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV370").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV370").ToString());
                    });

                }
            }
            catch (COMException ecc)
            {
                // DISP_E_UNKNOWNNAME means the page has no script function with the invoked name,
                // and it leads to alert 0xBIV040. A COMException with any other message is caught
                // here and produces neither a log entry nor an alert.
                if (ecc.Message.Contains("DISP_E_UNKNOWNNAME"))
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.WriteException(ecc);
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV040").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV040").ToString());
                    });
                }
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                });
            }

        }

        /// <summary>
        /// Builds a ReportModel from the parsed pairs, matching the keys "portalpath" and "page"
        /// after trimming and lowercasing. The path has the configured dashboard folder name
        /// replaced by "_portal" and gets a trailing '/'. With the setting "Dashboards",
        /// "/shared/x/Dashboards/d" becomes "/shared/x/_portal/d/". A collection without a
        /// portalpath key fails on the null Replace and is only logged, so nothing is added.
        /// </summary>
        public void AddToReportsCollection(KeyValCollection kvCollection)
        {
            try
            {
                string treeType = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                string path = ((dynamic)kvCollection.Where(k => ((dynamic)k.Key).Trim().ToLower() == "portalpath").Select(k => k.Value).FirstOrDefault()).Replace("/" + treeType + "/", "/_portal/") + "/";

                string page = (string)kvCollection.Where(k => ((dynamic)k.Key).Trim().ToLower() == "page").Select(k => k.Value).FirstOrDefault();
                if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // For TABLEAU the trailing '/' and '\' are removed and "/sheets" is inserted
                    // before the last segment, so "Finance//Sales/Overview/" becomes
                    // "Finance//Sales/sheets/Overview".
                    string pathEdit = path.TrimEnd('/');
                    path = pathEdit.TrimEnd('\\');
                    path = path.Insert(path.LastIndexOf('/'), "/sheets");

                }
                // ReportPath and Dashboard get the same path. The report is bound to the current
                // BIModel.
                ReportModel repModel = new ReportModel() { ReportPath = path, BIModel = BIModel, Dashboard = path, Page = page, Parameters = kvCollection.DashboardParameters };
                Collection.Add(repModel);
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                });
            }
        }

        /// <summary>
        /// Closes with true. Collection stays on the view model for the listener to read.
        /// </summary>
        private void AddAction(object item)
        {
            Close(true);
        }

        /// <summary>
        /// The command parameter must be a ReportModel. Any other type throws on the cast and is
        /// shown in an alert.
        /// </summary>
        private void DeleteUrlAction(object item)
        {
            try
            {
                if (item != null)
                {
                    Collection.Remove((ReportModel)item);
                }
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                });
            }
        }

        private void CloseAction(object item)
        {
            Close(false);
        }

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        private void Close(bool flag)
        {
            EventHandler handler = RequestClose;
            if (handler != null)
            {
                handler(flag, EventArgs.Empty);
            }
        }


        #endregion

        #region [Commands]
        #region [CloseCommand]
        private DelegateCommand<string> _closeCommand;
        /// <summary>
        /// Each command is created on first read and cached, so bindings always get the same
        /// instance. Their string parameters are ignored by the action methods.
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
        #endregion

        #region [GoCommand]

        private DelegateCommand<string> _goUrlCommand;

        public DelegateCommand<string> GoUrlCommand
        {
            get
            {
                if (_goUrlCommand == null)
                {
                    _goUrlCommand = new DelegateCommand<string>(GoUrlAction);
                }
                return _goUrlCommand;
            }
        }

        #endregion

        #region [CaptureCommand]

        private DelegateCommand<string> _captureCommand;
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
        #endregion

        #region [AddCommand]
        private DelegateCommand<string> _addCommand;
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
        #endregion

        #region [DeleteCommand]
        private DelegateCommand<object> _deleteCommand;
        /// <summary>
        /// Typed as object because it receives the selected row, which DeleteUrlAction casts to
        /// ReportModel.
        /// </summary>
        public DelegateCommand<object> DeleteCommand
        {
            get { return _deleteCommand ?? (_deleteCommand = new DelegateCommand<object>(DeleteUrlAction)); }
        }
        #endregion

        #endregion
        #endregion
    }
}
