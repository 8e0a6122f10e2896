/*
 * Drives an embedded browser that opens a BI server page for one connection and lets the user
 * capture pages into a list of PerformanceModel entries. Assigning BIModel resolves it against
 * UserCollection and calls Navigate. Navigate picks a parameter builder by BI_Type.softwareType
 * and joins a base address taken from Url or Additional_url with a query built from the first
 * pageCollection entry. It then writes connection cookies through WinINet's InternetSetCookie and
 * initializes and navigates ContentControl. CaptureAction either parses a URL at once or arms
 * isCaptured, so the next OnNavigate_URLChanged event carrying this Test_Plan_Id adds the page
 * through AddToPageCollection. The add and close commands raise RequestClose with true or false as
 * the sender.
 */
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Net;
using System.Net.Security;
using System.Windows.Navigation;
using System.IO;
using System.Web;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    /// <summary>
    /// Represents the PageBrowserViewModel.
    /// </summary>
    public class PageBrowserViewModel : ViewModelBase
    {
        #region PageBrowser dependencies

        /// <summary>
        /// DLL import's the function "InternetSetCookie" to write cookies to browser
        /// </summary>
        /// <param name="lpszUrlName"></param>
        /// <param name="lpszCookieName"></param>
        /// <param name="lpszCookieData"></param>
        /// <returns></returns>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
        static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

        /// <summary>
        /// Occurs when [request close].
        /// </summary>
        public event EventHandler RequestClose;
        #endregion

        #region Public Properties

        public String urlToken = "?Dashboard";

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        public String Url
        {
            // A null backing value is normalized to an empty string, so Navigate can concatenate,
            // Split and Trim Url without a null check.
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
        /// Gets the close command.
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public DelegateCommand<String> CloseCommand
        {
            get
            {
                // Created on first read and then kept, so every binding gets the same command
                // instance; it forwards to CloseAction, which raises RequestClose with false.
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand<string>(CloseAction);
                }
                return _closeCommand;
            }
        }

        /// <summary>
        /// Gets the capture command.
        /// </summary>
        /// <value>
        /// The capture command.
        /// </value>
        public DelegateCommand<String> CaptureCommand
        {
            get
            {
                // Lazily created once; CaptureAction reads the page now shown in ContentControl
                // and turns it into a pageCollection entry.
                if (_captureCommand == null)
                {
                    _captureCommand = new DelegateCommand<string>(CaptureAction);
                }
                return _captureCommand;
            }
        }

        /// <summary>
        /// Gets the add command.
        /// </summary>
        /// <value>
        /// The add command.
        /// </value>
        public DelegateCommand<String> AddCommand
        {
            get
            {
                // Lazily created once; AddAction closes with true, which the RequestClose listener
                // receives as the sender.
                if (_addCommand == null)
                {
                    _addCommand = new DelegateCommand<string>(AddAction);
                }
                return _addCommand;
            }
        }

        /// <summary>
        /// Sends the browser to whatever Url currently holds, for example an address edited through
        /// a binding. It does not rebuild the query or the cookies the way Navigate does. Any
        /// failure is logged and swallowed, so a malformed address leaves ControlsEnabled
        /// unchanged.
        /// </summary>
        private void GoAction(object obj)
        {
            try
            {
                ContentControl.Navigate(Url);
                ControlsEnabled = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }
        public DelegateCommand<String> GoCommand
        {
            get
            {
                // Created on first read and reused; it runs GoAction.
                if (_goCommand == null)
                {
                    _goCommand = new DelegateCommand<string>(GoAction);
                }
                return _goCommand;
            }
        }
        public DelegateCommand<object> DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    // Typed with object because DeleteUrlAction receives the bound list item and
                    // casts it to PerformanceModel itself.
                    _deleteCommand = new DelegateCommand<object>(DeleteUrlAction);
                }
                return _deleteCommand;
            }
        }

        /// <summary>
        /// Created together with the view model. Navigate calls Init_EdgeBrowser on it before each
        /// navigation, and the capture code reads its current source or runs script in it.
        /// </summary>
        private EdgeBrowserControl _contentControl = new EdgeBrowserControl();
        public EdgeBrowserControl ContentControl
        {
            get { return _contentControl; }
            set
            {
                _contentControl = value;
                OnPropertyChanged(() => ContentControl);
            }
        }

        /// <summary>
        /// Pages chosen for the test plan. Navigate opens only the first entry, or the server's
        /// start page when the collection is empty. CaptureAction and the URL-changed handler
        /// append entries through AddToPageCollection, and DeleteUrlAction removes them.
        /// </summary>
        private PerformanceModelCollection _pageCollection = new PerformanceModelCollection();
        public PerformanceModelCollection pageCollection
        {
            get { return _pageCollection; }
            set
            {
                _pageCollection = value;
                OnPropertyChanged(() => pageCollection);
            }
        }

        BIModel _bIModel;
        public BIModel BIModel
        {
            get { return _bIModel; }
            // The value is stored first because UserCollection reads BIModel.Mapping. The field is
            // then replaced by the matching entry of that collection, compared on ActualUserName,
            // UserName and Bi_namespace, and becomes null if nothing matches. Every assignment
            // ends by calling Navigate, so setting this property is what loads the browser; with a
            // null result Navigate throws at its first BIModel access and only logs it.
            set
            {
                _bIModel = value;
                if (UserCollection != null)
                {
                    _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                }
                OnPropertyChanged(() => BIModel);
                Navigate();
            }
        }
        String _navigateUrl;
        public String NavigateUrl
        {
            get
            {
                // Same null-to-empty rule as Url.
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

        Visibility _controlsVisibility;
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
        /// <summary>
        /// Turned off when Navigate starts and on again once the browser has been sent to the page
        /// or a URL change has been reported, so bound controls stay disabled during setup.
        /// </summary>
        bool _ControlsEnabled;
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
                // Looked up again on every read, keyed by the current BIModel's Mapping. If that
                // lookup throws, including while BIModel is still null, the getter retries with an
                // empty mapping instead of passing the error on.
                try
                {
                    return TreeModelData.Instance.GetUserCollection(BIModel.Mapping);
                }
                catch 
                {
                    return TreeModelData.Instance.GetUserCollection("");
                }
            }

        }

        private IsBusyModel _Is_busyModel;

        /// <summary>
        /// Gets or sets the Is busy model.
        /// </summary>
        /// <value>
        /// The Is busy model.
        /// </value>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                // Created on first read, so bindings never receive null unless null is assigned.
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
        /// <summary>
        /// Starts with controls disabled and applies network settings on ServicePointManager. These
        /// settings are AppDomain-wide and affect every HttpWebRequest made afterwards, not only
        /// the ones made for this view model. The URL-changed subscription is the last statement in
        /// the try block, so it is attached only if every setting above succeeds; a missing
        /// configuration key throws, is logged, and leaves the handler unattached.
        /// </summary>
        public PageBrowserViewModel()
        {
            try
            {
                ControlsEnabled = false;
                // Requests that have a body are sent without first waiting for an HTTP
                // 100-Continue reply.
                ServicePointManager.Expect100Continue = false;
                // Allows up to 48 concurrent connections per host instead of the framework
                // default.
                ServicePointManager.DefaultConnectionLimit = 48;

                // Replaces any global certificate callback: a server certificate is accepted
                // exactly when the check reports no SslPolicyErrors.
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(
                (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);


                // Limits the protocols that outgoing requests may negotiate to TLS 1.0, 1.1 and
                // 1.2.
                ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls
                    | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                int maxServicePointIdleTime = 100;
                // The setting is read in seconds and converted to milliseconds below; for example,
                // 30 gives a 30000 ms idle time before an unused connection is closed.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = (maxServicePointIdleTime * 1000);


                // The handler receives URL changes reported through EventsHandler, with a test
                // plan id as the sender, and filters them on Test_Plan_Id.
                EventsHandler.OnNavigate_URLChanged += new EventHandler<CommonEventArgs>(EventsHandler_OnNavigate_URLChanged);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Identifies the test plan this browser belongs to. It is passed to Init_EdgeBrowser and
        /// compared with the sender of each OnNavigate_URLChanged event.
        /// </summary>
        public int Test_Plan_Id
        {
            get
            {
                return _testPlan_Id;
            }
            set
            {
                _testPlan_Id = value;
            }
        }
        /// <summary>
        /// Reacts only to events whose sender, unboxed as an int, equals Test_Plan_Id. The cast
        /// runs before the try block, so a sender that is not an int throws out of the handler.
        /// </summary>
        private void EventsHandler_OnNavigate_URLChanged(object sender, CommonEventArgs e)
        {
            int test_plan_id = (int)sender;

            if (test_plan_id == Test_Plan_Id)
            {
                try
                {
                    // CaptureAction arms isCaptured when it has only run a script. The first
                    // matching URL change after that is parsed into key/value pairs and added as a
                    // page, and the flag is then cleared so later navigations add nothing.
                    if (isCaptured)
                    {
                        KeyValCollection kvCollection = HttpWebUtility.ParseUrl(e.Tag.ToString(), true);
                        AddToPageCollection(kvCollection);
                        isCaptured = false;
                    }

                    // Every matching event makes the reported address the new Url and re-enables
                    // controls, whether or not a capture was armed.
                    Url = e.Tag.ToString();
                    ControlsEnabled = true;

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }
        /// <summary>
        /// Completes an armed capture in the same way as the URL-changed handler, but reads the
        /// address from ContentControl.GetSource() and keeps controls disabled while the page is
        /// parsed and added.
        /// </summary>
        private void ContentControl_LoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
                if (isCaptured)
                {
                    ControlsEnabled = false;
                    KeyValCollection kvCollection = HttpWebUtility.ParseUrl(ContentControl.GetSource().ToString(), true);
                    AddToPageCollection(kvCollection);
                    isCaptured = false;
                }
                ControlsEnabled = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Builds the query fragment for a BISoftware.OBIEE connection from the BIModel
        /// credentials. Non-Publications pages and the no-page case produce text that starts with
        /// '&amp;'; Publications produce "id=...&amp;passwd=..." with no leading '&amp;'. Values
        /// are trimmed and escaped with Uri.EscapeDataString, so user " bob " with password "p w"
        /// gives "&amp;NQUser=bob&amp;NQPassword=p%20w".
        /// </summary>
        private string GetOBIEEParameters(PerformanceModel model)
        {
            String url = string.Empty;
            if (model != null)
            {

                if (model.Model_type!=BIModelType.Publications)
                {
                    // portalpath and parameters
                    if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                    {
                        url += "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());

                        if (BIModel.IsImpersonate)
                        {
                            url += "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                        }
                        else if (BIModel.IsActAs)
                        {
                        }


                    }
                    else
                    {
                        if (BIModel.IsImpersonate)
                        {
                            url += "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                        }
                        else if (BIModel.IsActAs)
                        {
                        }
                    }


                  
                }
                else
                {
                    // The Publications form uses the id and passwd names and starts without '&'.
                    url = "id=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&passwd=" + Uri.EscapeDataString(BIModel.Password.Trim());
                }
               
            }
            else
            {
                // With no page selected, the same credential and Impersonate rules apply as for
                // non-Publications pages.
                if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                {
                    url += "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());

                    if (BIModel.IsImpersonate)
                    {
                        url += "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                    }
                    else if (BIModel.IsActAs)
                    {
                    }


                }
                else
                {
                    if (BIModel.IsImpersonate)
                    {
                        url += "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                    }
                    else if (BIModel.IsActAs)
                    {
                    }
                }

            }
            return url;
        }

        /// <summary>
        /// Builds the openDocument query for a BISoftware.BUSINESS_OBJECTS connection. The session
        /// is checked on the page's own BIModel. If it is no longer alive, its session id, cookies
        /// and wSession are cleared, and a new session id is stored on this view model's BIModel,
        /// whose SessionId becomes the token. With no page, the result is just "token=" followed by
        /// that id.
        /// </summary>
        private string GetSAPParameters(PerformanceModel model)
        {
            String url = string.Empty;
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


                // portalpath and parameters
                if (!string.IsNullOrEmpty(model.SAP_REPORT_CUID))
                {
                    // A report CUID selects the document by CUID. SAP4X sends the token as stored;
                    // Xi31_XiR2 trims it, strips surrounding double quotes and URL-encodes it. Any
                    // other sdk type, or a missing one, adds nothing and leaves the query empty.
                    if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAP4X)
                    {
                        url += "sIDType=CUID&iDocID=" + Uri.EscapeDataString(model.SAP_REPORT_CUID.Trim()) + "&sOutputFormat=&sRefresh=Y&token=" + BIModel.SessionId;
                    }
                    else if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.Xi31_XiR2)
                    {
                        url += "sIDType=CUID&iDocID=" + Uri.EscapeDataString(model.SAP_REPORT_CUID.Trim()) + "&sOutputFormat=&sRefresh=Y&token=" + HttpUtility.UrlEncode(BIModel.SessionId.Trim().Trim('"'));
                    }


                }
                else
                {
                    // Without a CUID, the report id comes from the service, and the second
                    // '_'-separated piece of the page path's first "--" segment is appended to it.
                    // Example: PagePath "Sales_7--x" gives "Sales_7", then the pieces "Sales" and
                    // "7", so report id R becomes "R_7". An empty PagePath, or one made only of
                    // "--", leaves no segment, and indexing [0] throws.
                    var reportid = SAPBOServiceContext.Instance.GetReportID(BIModel, model.SAP_REPORT_CUID);

                    var split1 = model.PagePath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    var splits2 = split1.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    if (splits2.Count() > 1)
                    {
                        reportid = reportid + "_" + splits2[1];
                    }

                    if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAP4X)
                    {
                        url += "iDocID=" + reportid + "&sOutputFormat=&sRefresh=Y&token=" + BIModel.SessionId;
                    }
                    else if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.Xi31_XiR2)
                    {

                        string repId = reportid;

                        // For Xi31_XiR2, RestfulReport pages keep the full id; other page types
                        // keep only the text before the first '_', so "R_7" is sent as "R".
                        if (model.Model_type == BIModelType.RestfulReport)
                        {
                            repId = reportid;
                        }
                        else
                        {
                            var letters_split1 = repId.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                            if (letters_split1.Count() > 0)
                            {
                                repId = letters_split1[0];
                            }
                        }


                        url += "iDocID=" + repId + "&sOutputFormat=&sRefresh=Y&token=" + HttpUtility.UrlEncode(BIModel.SessionId.Trim().Trim('"'));


                    }
                }
            }
            else
            {
                // portalpath and parameters
                url += "token=" + BIModel.SessionId;
            }
            // Drops a single trailing '&' if one is present.
            if (url.EndsWith("&"))
            {
                url = url.Substring(0, url.Length - 1);
            }
            return url;
        }


        /// <summary>
        /// Builds the view path for a BISoftware.TABLEAU page, renewing the session the same way as
        /// the BUSINESS_OBJECTS builder but through CreateSessionIdwithSite. Only path segments 2
        /// and 4 of PagePath are used. Example: "Default//WB/sheets/Sheet1" splits into Default,
        /// empty, WB, sheets, Sheet1, giving "WB/Sheet1?:refresh=yes". A DEFAULT site becomes "#",
        /// so with Parameters "a%3D1" the result is "#/WB/Sheet1?:refresh=yes&amp;a=1". With no
        /// page or an empty PagePath, the result is empty.
        /// </summary>
        private string GetTableauParameters(PerformanceModel model)
        {
            
            String url = string.Empty;
            if (model != null)
            {

                if (!TableauServiceContext.Instance.IsSessionAlive(model.BIModel))
                {
                    model.BIModel.SessionId = string.Empty;
                    model.BIModel.Cookie = null;
                    model.BIModel.Additional_cookie = null;
                    model.BIModel.wSession = null;

                    BIModel.SessionId = TableauServiceContext.Instance.CreateSessionIdwithSite(model.BIModel, false);
                }



                // portalpath and parameters
                if (!string.IsNullOrEmpty(model.PagePath))
                {
                        // Break Page path with site name , view and sheet name
                        string[] TableauSheetpath = model.PagePath.Split('/');
                        String TableauSitepath = model.BIModel.Bi_namespace_display;
                        // A site named DEFAULT, in any letter case and with surrounding spaces,
                        // counts as no site.
                        if (TableauSitepath.ToUpper().Trim() == "DEFAULT")
                        {
                            TableauSitepath = string.Empty;
                        }
                        // to check that the path consists of Site , workbook, sheet name

                        string pagepath = string.Empty;
                        // Fewer than three segments leave pagepath empty. In that case no refresh
                        // flag is added, but Parameters still are, so the text starts with '&'.
                        for (int i = 0; i < TableauSheetpath.Length; i++)
                        {
                            if (i == 2)
                            {
                                pagepath = TableauSheetpath[i];
                            }
                            if (i == 4)
                            {
                                pagepath = pagepath + "/" + TableauSheetpath[i];
                            }
                        }
                        if (!string.IsNullOrEmpty(pagepath))
                        {
                            pagepath += "?:refresh=yes" ;
                        }

                        string parameters = model.Parameters;
                        if (!string.IsNullOrEmpty(parameters))
                        {
                            // Parameters are URL-decoded before they are appended, so they enter
                            // the path in decoded form.
                            pagepath =   pagepath + "&" + System.Web.HttpUtility.UrlDecode(parameters);
                        }




                        //pdf
                        string Reportpath = string.Empty;

                        string ScriptFolder = Path.Combine(ConfigurationHelper.AppDirectory, "Dashboard");
                        string format1 = ".pdf";
                        Guid guid = Guid.NewGuid();
                        string file = guid.ToString() + format1;
                        Path.Combine(ScriptFolder, file);

                        //Base host -tableau host_name

                        Uri URI;

                        URI = new Uri(BIModel.Url);

                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        {
                            URI = new Uri(BIModel.Url);
                        }
                        else
                        {
                            URI = new Uri(BIModel.Additional_url);
                        }


                        String tableauHostName = URI.Scheme + Uri.SchemeDelimiter + URI.Host + ":" + URI.Port;

                        if (string.IsNullOrEmpty(TableauSitepath))
                        {
                            TableauSitepath = "#";
                        }

                        // The result has the form site + "/" + view path; url is still empty here,
                        // so nothing else is added.
                        url = TableauSitepath + "/" + pagepath + url;
                }
            }

            if (url.EndsWith("&"))
            {
                url = url.Substring(0, url.Length - 1);
            }
            return url;
        }




        /// <summary>
        /// Builds the full query, including its leading '?', for a BISoftware.MICROSTRATEGY
        /// connection; Navigate appends it directly to the connection address. Answers pages open
        /// as reports (reportID, evt 4001), and every other type opens as a document (documentID,
        /// evt 2048001). The src prefix is mstrWeb when the connection address contains "mstrweb"
        /// in any letter case, and Main.aspx otherwise. With no page, the result is empty.
        /// </summary>
        private string GetMicroStrategyParameters(PerformanceModel model)
        {
            String url = string.Empty;
            if (model != null)
            {

                Boolean IsWebAccess = false;
                if (BIModel.Url.ToLower().Contains("mstrweb"))
                {
                    IsWebAccess = true;
                }

                if (IsWebAccess)
                {
                    if (model.Model_type == BIModelType.Answers)
                    {
                        // Project_Id passes through WebUtility.HtmlEncode, while server, port and
                        // report id are inserted as they are.
                        url = "?server=" + model.BIModel.Bi_namespace + "&project=" + System.Net.WebUtility.HtmlEncode(model.BIModel.Project_Id) + "&port=" + model.BIModel.Port
                                                + "&reportID=" + model.SAP_REPORT_CUID + "&evt=4001&src=mstrWeb.4001&showOptionsPage=false";
                    }
                    else 
                    {
                        url = "?server=" + model.BIModel.Bi_namespace + "&project=" + System.Net.WebUtility.HtmlEncode(model.BIModel.Project_Id) + "&port=" + model.BIModel.Port
                                                          + "&documentID=" + model.SAP_REPORT_CUID + "&evt=2048001&src=mstrWeb.2048001&showOptionsPage=false";
                    }
                }
                else
                {
                    if (model.Model_type == BIModelType.Answers)
                    {
                        url = "?server=" + model.BIModel.Bi_namespace + "&project=" + System.Net.WebUtility.HtmlEncode(model.BIModel.Project_Id) + "&port=" + model.BIModel.Port
                                                         + "&reportID=" + model.SAP_REPORT_CUID + "&evt=4001&src=Main.aspx.4001&showOptionsPage=false";
                    }
                    else 
                    {
                        url = "?server=" + model.BIModel.Bi_namespace + "&project=" + System.Net.WebUtility.HtmlEncode(model.BIModel.Project_Id) + "&port=" + model.BIModel.Port
                                                         + "&documentID=" + model.SAP_REPORT_CUID + "&evt=2048001&src=Main.aspx.2048001&showOptionsPage=false";
                    }
                }
                   
                // The session id and fixed export and prompt options follow; Parameters is
                // appended as the promptsAnswerXML value with no further encoding.
                url += "&usrSmgr=" + BIModel.SessionId;
                url += "&exportReportTitle=0&exportPageByInfo=0&exportFilterDetails=0&exportExpandPageByFields=1&exportUseSeparateSheets=0&excelEmbedImages=0&exportPlaintextDelimiter=1&exportSection=1&exportMetricValuesAsText=0&exportHeadersAsText=0&exportOverlapGridTitles=3&exportReportOfficeRefresh=0&promptAnswerMode=1&promptsAnswerXML=" + model.Parameters;
            }

            if (url.EndsWith("&"))
            {
                url = url.Substring(0, url.Length - 1);
            }
            return url;
        }

        /// <summary>
        /// Builds the viewer query for a BISoftware.COGNOS connection after the same session
        /// renewal as the other builders. The report path is the part of PagePath before the first
        /// "--". That path, the page name and the credentials are URL-encoded, while CAM_ID is the
        /// raw session id. With no page, only CAM_ID and the credentials are produced.
        /// </summary>
        private string GetCognosParameters(PerformanceModel model)
        {
            String url1 = string.Empty;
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

                string split1 = model.PagePath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];

                url1 += "b_action=cognosViewer&ui.action=run&ui.object=" + System.Net.WebUtility.UrlEncode(split1) + "&ui.name=" + System.Net.WebUtility.UrlEncode(model.Name) + "&run.outputFormat=&ui.toolbar=false&ui.header=false&CAM_ID=" + BIModel.SessionId + "&CAMUsername=" + System.Net.WebUtility.UrlEncode(model.BIModel.UserName) + "&CAMPassword=" + System.Net.WebUtility.UrlEncode(model.BIModel.Password);
            }
            else
            {
                url1 += "CAM_ID=" + BIModel.SessionId + "&CAMUsername=" + System.Net.WebUtility.UrlEncode(BIModel.UserName) + "&CAMPassword=" + System.Net.WebUtility.UrlEncode(BIModel.Password);
            }
            if (url1.EndsWith("&"))
            {
                url1 = url1.Substring(0, url1.Length - 1);
            }
            return url1;
        }

        /// <summary>
        /// Builds the address for the current connection and its first page, writes the connection
        /// cookies, and opens the address in ContentControl. Order: call the type's parameter
        /// builder, which may renew the session; choose a base address and a query fragment for the
        /// page or the start page; join and trim them; clear and rewrite cookies; then initialize
        /// and navigate the browser. Any exception is logged, and one raised before the browser is
        /// initialized leaves ControlsEnabled false.
        /// </summary>
        public void Navigate()
        {
            try
            {
                ControlsEnabled = false;
                bool hidescripterrors = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["HideScriptErrors"].ToString(), out hidescripterrors);
                // Only the first page is opened; an empty collection gives null and selects the
                // start-page branches further down.
                PerformanceModel model = pageCollection.FirstOrDefault();

                string obieeParameters = string.Empty;

                // The builder runs even when no page exists. Its result becomes the query only for
                // BUSINESS_OBJECTS and MICROSTRATEGY, while the BUSINESS_OBJECTS, COGNOS and
                // TABLEAU builders can also renew the session as a side effect.
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE || BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    obieeParameters = GetOBIEEParameters(model);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    // portalpath and parameters
                    obieeParameters = GetSAPParameters(model);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    obieeParameters = GetCognosParameters(model);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    obieeParameters = GetTableauParameters(model);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    obieeParameters = GetMicroStrategyParameters(model);
                }
                // url collects the query fragment that is appended to Url at the end; url1 holds
                // the page-specific part before it is merged in.
                string url1 = string.Empty;
                string url = string.Empty;


                if (model != null)
                {

                    // The page branches switch on the page's own BIModel type, while the
                    // start-page branches further down use the view model's BIModel.
                    if (model.BIModel.BI_Type.softwareType == BISoftware.OBIEE || model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        // get correct report path

                        string split1 = model.PagePath.EndsWith("/") ? model.PagePath.Substring(0, model.PagePath.Length - 1) : model.PagePath;

                        // split1 is PagePath without one trailing '/'. Answers pages navigate by
                        // Path with the page's Parameters, and the base becomes the connection
                        // address cut at its first '?' plus "?Answers".
                        if (((BIModelType)model.Model_type) == BIModelType.Answers)
                        {
                            url1 = "&Path=" + HttpUtility.UrlEncode(split1) + "&Action=Navigate&" + model.Parameters;
                            urlToken = "?Answers";

                            if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                            {
                                // Usual address rule: Url, unless the connection is both a
                                // Selenium connection and uses custom credentials, in which case
                                // Additional_url.
                                Url = BIModel.Url.Split('?').FirstOrDefault()+urlToken;
                            }
                            else
                            {
                                Url = BIModel.Additional_url.Split('?').FirstOrDefault() +urlToken;
                            }
                        }
                        else if (((BIModelType)model.Model_type) == BIModelType.Publications)
                        {

                            //If XMLPS Url
                            string split2 = string.Empty;


                            if (model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                // Leading '/' characters are removed so the path can be joined
                                // after "/xmlpserver/".
                                split2 = split1.Trim().TrimStart('/');
                            }
                            else
                            {
                                string split23 = split1.Trim().TrimStart('/');
                                String cols = split23.Substring(split1.Trim().TrimStart('/').IndexOf('/'));
                                split2 = cols.TrimEnd('/');
                            }

                            if (!string.IsNullOrEmpty(split2) && split2.StartsWith("/"))
                            {
                                split2 = split2.Trim('/');
                            }
                            // url1 is empty in this branch, so it becomes "&" plus the page
                            // Parameters.
                            url1 = url1 + "&" + model.Parameters;

                            Uri URI;

                            URI = new Uri(BIModel.Url);

                            if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                            {
                                URI = new Uri(BIModel.Url);
                            }
                            else
                            {
                                URI = new Uri(BIModel.Additional_url);
                            }

                            Url = URI.GetLeftPart(UriPartial.Authority) + "/xmlpserver/" + split2.TrimStart('/') + "?_xpf=&_xpt=0&_xmode=2&_xdo=" + Uri.EscapeDataString(split2);
                        }
                        else
                        {
                            // Other page types open a dashboard page by escaped PortalPath and
                            // Page, on the connection address cut at '?' plus urlToken.
                            url += "&PortalPath=" + Uri.EscapeDataString(split1) + "&Page=" + Uri.EscapeDataString(model.PageName) + "&Action=Navigate&" + model.Parameters;
                            if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                            {
                                Url = BIModel.Url.Split('?').FirstOrDefault() + urlToken;
                            }
                            else
                            {
                                Url = BIModel.Additional_url.Split('?').FirstOrDefault() + urlToken;
                            }
                        }

                        url += url1;
                        // Only one trailing '&' is removed, for example when Parameters is empty
                        // and the fragment ends in "Action=Navigate&".
                        if (url.Trim().EndsWith("&"))
                        {
                            url = url.Substring(0, url.Length - 1);
                        }

                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        // The page Parameters become the fragment, and the base is the connection
                        // address up to its first "BOE" or "InfoViewApp".
                        url1 += "&" + model.Parameters;
                        url += url1;
                        if (url.Trim().EndsWith("&"))
                        {
                            url = url.Substring(0, url.Length - 1);

                        }
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        {
                            Url = BIModel.Url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }
                        else
                        {
                            Url = BIModel.Additional_url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }

                        if (BIModel.Url.ToUpper().Contains("INFOVIEWAPP"))
                        {
                            Url = Url +"OpenDocument/opendoc/openDocument.jsp";
                        }
                        else if (BIModel.Url.ToUpper().Contains("BOE"))
                        {
                            Url = Url +"BOE/OpenDocument/opendoc/openDocument.jsp";
                        }
                        Url = Url + "?" + obieeParameters;

                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        // Prompts for the report are fetched from the service using the first "--"
                        // segment of PagePath, the "PDF" format and the configured CommonTimeOut,
                        // which is 0 when it does not parse. When any prompts come back,
                        // ExtractPromptsFORURL's result for the page Parameters and those prompts
                        // is appended.
                        string split1 = model.PagePath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        int timeout = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
                        string prompts = CognosServiceContext.Instance.GetReportPrompts(model.BIModel, split1, "PDF", model.SAP_REPORT_CUID, timeout);

                        if (!string.IsNullOrEmpty(prompts))
                        {
                            url1 += "&" + CognosServiceContext.Instance.ExtractPromptsFORURL(model.Parameters, prompts);
                        }

                        url += url1;


                        if (url.Trim().EndsWith("&"))
                        {
                            url = url.Substring(0, url.Length - 1);
                        }

                        // This type always uses BIModel.Url as the base, never Additional_url.
                        Url = BIModel.Url;
                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        url1 += "&" + model.Parameters;
                        if (url.Trim().EndsWith("&"))
                        {
                            url = url.Substring(0, url.Length - 1);
                        }
                        url += url1;

                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        {
                            Url = BIModel.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }
                        else
                        {
                            Url = BIModel.Additional_url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }

                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // The builder's result already starts with '?', and the base is the full
                        // connection address.
                        url = obieeParameters;
                        if (url.Trim().EndsWith("&"))
                        {
                            url = url.Substring(0, url.Length - 1);
                        }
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
                else if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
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

                    Uri URI;

                    URI = new Uri(BIModel.Url);

                    if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                    {
                        URI = new Uri(BIModel.Url);
                    }
                    else
                    {
                        URI = new Uri(BIModel.Additional_url);
                    }



                    //Base  URL for tableau
                    String TableauSitepath = string.Empty;

                    TableauSitepath = BIModel.Bi_namespace_display;
                    if (TableauSitepath.ToUpper().Trim() == "DEFAULT")
                    {
                        TableauSitepath = string.Empty;
                    }

                    String tableauHostName = URI.Scheme + Uri.SchemeDelimiter + URI.Host;

                    if (string.IsNullOrEmpty(TableauSitepath))
                    {
                        TableauSitepath = "/#/home";
                    }
                    else {
                        TableauSitepath = "/#/site/" + TableauSitepath + "/home" ;
                    }
 
                    Url = tableauHostName + TableauSitepath;
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS || BIModel.BI_Type.softwareType ==BISoftware.COGNOS || BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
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

            if (!url.Trim().StartsWith("&"))
            {
                if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    Url = Url + url;
                }
                else
                {
                    Url = Url + "&" + url;
                }
            }
            else
            {
                Url = Url + url;
            }
            try
            {
                // Trim removes every leading and trailing '&' but none inside the address.
                Url = Url.Trim('&');
                obieeParameters = obieeParameters.Trim('&');
            }
            catch
            {

            }

                // Cookies from the previous navigation are cleared before this connection's
                // cookies are written.
                Cookie_Container.ClearWebBrowserCookies();

                // SkipDuplicateCookie is upper-cased, and each cookie name is tested against it
                // with Contains, which is a substring test. Example: "JSESSIONID,ABC" skips
                // cookies named JSESSIONID and ABC, and also one named SESSION.
                String formatURL = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();
                String additionalHeaders = ConfigSharedData.Instance.ConfigSettings["AdditionalHeadersForBrowserEmulation"].ToString();

                ///Writing cookies for forest connection
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE || BIModel.BI_Type.softwareType == BISoftware.TABLEAU || BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    // Only these three types get cookies written here, and the connection type
                    // decides how. SiteMinder cookies are created first, then those matching
                    // Additional_url are written against BIModel.Url.
                    if (BIModel.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        // Creating cookies
                        Cookie_Container.CreateSiteMinderCookie(BIModel, true);

                        foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
                        {
                            if (!formatURL.Contains(cookie.Name.ToUpper().ToString().Trim()))
                            {
                                // Adding an expires attribute makes WinINet store a persistent
                                // cookie instead of a session cookie; the rest of the string is
                                // the cookie's ToString text.
                                InternetSetCookie(BIModel.Url, null, cookie + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                            }
                        }
                    }
                    else if (BIModel.BI_Conn_Type == BIConnectionType.FormBased)
                    {
                        // Form-based cookies are created first; nothing is written when
                        // Additional_cookie is null or empty.
                        Cookie_Container.CreateBrowserBasedCookie(BIModel);

                        if (BIModel.Additional_cookie != null)
                        {
                            if (BIModel.Additional_cookie.Count > 0)
                            {
                                // When Additional_url is set and differs from Url, ignoring case
                                // and surrounding spaces, cookies matching each address are
                                // written to that address; otherwise only cookies matching Url are
                                // written.
                                if (!string.IsNullOrEmpty(BIModel.Additional_url) && BIModel.Url.Trim().ToLower() != BIModel.Additional_url.Trim().ToLower())
                                {

                                    foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
                                    {
                                        if (!formatURL.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                        {
                                            InternetSetCookie(BIModel.Additional_url, null, cookie + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                        }
                                    }

                                    foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                                    {
                                        if (!formatURL.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                        {
                                            InternetSetCookie(BIModel.Url, null, cookie + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                        }
                                    }

                                }
                                else
                                {
                                    foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                                    {
                                        if (!formatURL.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                        {
                                            InternetSetCookie(BIModel.Url, null, cookie + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (BIModel.BI_Conn_Type == BIConnectionType.Selenium || BIModel.BI_Conn_Type == BIConnectionType.Selenium_Local)
                    {
                        double sessiontime = 0;
                        // The Selenium check runs with sessiontime passed by ref; afterwards,
                        // cookies are written by the same address rule as in the form-based case.
                        Cookie_Container.CheckSeleniumConnection(BIModel, ref sessiontime, true, false,false);

                        if (BIModel.Additional_cookie != null)
                        {
                            if (BIModel.Additional_cookie.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(BIModel.Additional_url) && BIModel.Url.Trim().ToLower() != BIModel.Additional_url.Trim().ToLower())
                                {

                                    foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
                                    {
                                        if (!formatURL.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                        {
                                            InternetSetCookie(BIModel.Additional_url, null, cookie + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                        }
                                    }

                                    foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                                    {
                                        if (!formatURL.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                        {
                                            InternetSetCookie(BIModel.Url, null, cookie + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                        }
                                    }

                                }
                                else
                                {
                                    foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                                    {
                                        if (!formatURL.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                        {
                                            InternetSetCookie(BIModel.Url, null, cookie + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

            // Open browser control with URL
            Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + Url.Split('?').FirstOrDefault());
              // The browser is initialized with the final Url, a new Guid string, the connection's
              // cookie list and Test_Plan_Id, and controls are enabled before the navigation call.
              ContentControl.Init_EdgeBrowser(Url, Url, Guid.NewGuid().ToString(), BIModel.GetCookiesList(), Test_Plan_Id, true);
              ControlsEnabled = true;
              ContentControl.Navigate(Url);

              ContentControl.Navigate(Url);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Sets the COM Silent property of a WPF WebBrowser through reflection on its private
        /// "_axIWebBrowser2" field. If the field does not exist, nothing happens. If the underlying
        /// object is not created yet, the method re-runs itself on the control's Loaded event, and
        /// each such early call adds another handler.
        /// </summary>
        public void HideScriptErrors(WebBrowser webBrowser, bool hide)
        {
            FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
                return;

            object objComWebBrowser = fiComWebBrowser.GetValue(webBrowser);
            if (objComWebBrowser == null)
            {
                webBrowser.Loaded += (o, s) => HideScriptErrors(webBrowser, hide); //In case we are to early
                return;
            }

            // InvokeMember with SetProperty assigns Silent on the COM object at run time.
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
        }


        /// <summary>
        /// Turns the page now shown in ContentControl into a pageCollection entry. For
        /// BISoftware.OBIEE, Eleven_G only runs SetHint() and arms isCaptured so the next
        /// URL-changed event adds the page, while other versions parse the URL returned by
        /// GetPURL() at once. BISoftware.TABLEAU reads the browser source, and other types show an
        /// alert with a configured message.
        /// </summary>
        private void CaptureAction(object item)
        {
            try
            {
                Object IScpritResult;
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {

                    if (BIModel.ModelVersion==BIModelVersion.Eleven_G)
                    {
                        // ToString runs on the script result before isCaptured is set, so a null
                        // result throws, is logged by the outer catch, and leaves the capture
                        // unarmed.
                        IScpritResult = (ContentControl.ExecuteJavaScript("SetHint();")).ToString();
                        isCaptured = true;
                    }
                    else
                    {
                        IScpritResult = (ContentControl.ExecuteJavaScript("GetPURL();"));
                        if (IScpritResult != null)
                        {
                            KeyValCollection kvCollection = (Selvivik.Common.Helper.HttpWebUtility.ParseUrl(IScpritResult.ToString(), true));
                            AddToPageCollection(kvCollection);
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Debug, "Captured results are empty.");
                        }
                    }
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    KeyValCollection kvCollection = new KeyValCollection();
                    IScpritResult = ContentControl.GetSource().ToString();
                    string[] TableauSitepath = IScpritResult.ToString().Split(new string[] { "views" }, StringSplitOptions.RemoveEmptyEntries);
                    if (TableauSitepath.Length>1)
                    {
                        // Any text between "site" and "views" in the address is put in front of
                        // the built path.
                        string[] PRefixSuffix = TableauSitepath[0].ToString().Split(new string[] { "site" }, StringSplitOptions.RemoveEmptyEntries);
                        string Suffix=string.Empty;
                        if (PRefixSuffix.Length >1)
                        {
                             Suffix = PRefixSuffix[1];
                        }


                        string sheets = TableauSitepath[1].ToString().Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault().ToString();

                        String TableauSitepath1 = BIModel.Bi_namespace_display;
                        sheets = TableauSitepath1 + "/"+ sheets.TrimEnd('/').TrimEnd('\\');
                        sheets =Suffix + sheets;
                        string[] TableauSheetpath = sheets.Split(new string[] { "/" }, StringSplitOptions.None);
                        // The array grows by one, so the last segment moves right and "sheets"
                        // takes its old place.
                        int newsize = TableauSheetpath.Length + 1;
                        Array.Resize(ref TableauSheetpath, newsize);
                        TableauSheetpath[newsize - 1] =TableauSheetpath[newsize - 2];
                        TableauSheetpath[newsize-2] = "sheets";
                        string newstring = string.Join("/", TableauSheetpath);

                        string Page= string.Empty;
                        try
                        {
                            // Page is the last path segment; if GetFileName throws, the entry is
                            // added without a Page key.
                            Page = Path.GetFileName(newstring);
                            kvCollection.Add(new KeyVal { Key = "Page", Value = Page });
                        }
                        catch
                        {

                        }


                        kvCollection.Add(new KeyVal { Key = "PortalPath", Value = newstring });

                        AddToPageCollection(kvCollection);
                    }
                    else
                    {
                        // Alerts are shown through ApplicationDispatcher with the main window as
                        // owner, and the same message is logged.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                          {
                          RadWindow.Alert(new DialogParameters
                          {
                              Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1065").ToString() },
                              Header = "Alert",
                              Owner = System.Windows.Application.Current.MainWindow
                          });
                          Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1065").ToString());
                          });
                    }
                }
                else
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV370").ToString() },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV370").ToString());
                    });



                }
            }
            catch (COMException exx)
            {
                // DISP_E_UNKNOWNNAME is the COM error for a name that cannot be resolved, as when
                // the called script function is not defined on the page; only that COM error leads
                // to an alert.
                if (exx.Message.Contains("DISP_E_UNKNOWNNAME"))
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.WriteException(exx);
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV040").ToString() },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV040").ToString());
                    });
                }
            }
            catch (Exception exe)
            {
                Logger4Net.WriteException(exe);
            }
            // Raised after every capture attempt, successful or not, so bound lists refresh.
            this.OnPropertyChanged(() => pageCollection);

        }

        /// <summary>
        /// Creates a PerformanceModel from parsed URL pairs and appends it. Keys are matched
        /// trimmed and case-insensitively, the first "portalpath" and "page" values are taken, and
        /// '/' is added to the path, so a missing PortalPath gives "/" and a missing Page gives a
        /// null name. No duplicate check is made, so capturing the same page twice adds two
        /// entries. Failures are logged through the dispatcher.
        /// </summary>
        public void AddToPageCollection(KeyValCollection kvCollection)
        {
            try
            {
                String OBIEEDashboardText=string.Empty;
                OBIEEDashboardText = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();


                #region Dashboard selected

                String path = kvCollection.Where(k => k.Key.Trim().ToLower() == "portalpath").Select(k => k.Value).FirstOrDefault() + "/";
                String name = kvCollection.Where(k => k.Key.Trim().ToLower() == "page").Select(k => k.Value).FirstOrDefault();

                // For BISoftware.TABLEAU, the added '/' and any trailing '\' are stripped again,
                // so "Default//WB/sheets/Sheet1" is stored unchanged.
                if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // to remove "\" in path for tableau view path
                    string newpath = path.TrimEnd('/').TrimEnd('\\');
                    path = newpath;
                }
                // Parameters come from kvCollection.DashboardParameters; the type is Dashboard
                // unless the Tableau case below overrides it with TableauView.
                PerformanceModel pageModel = new PerformanceModel { PageName = name, PagePath = path, BIModel = BIModel, Model_type = BIModelType.Dashboard, Parameters = kvCollection.DashboardParameters };
                if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    pageModel.SelectedLoad = "TableauView";
                    pageModel.Model_type = BIModelType.TableauView;
                }
                pageCollection.Add(pageModel);
                #endregion
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                });
            }
        }

        private void AddAction(object item)
        {
            Close(true);
        }

        /// <summary>
        /// A non-null item is cast to PerformanceModel, so an item of another type throws
        /// InvalidCastException, which is logged; a null item does nothing.
        /// </summary>
        private void DeleteUrlAction(object item)
        {
            try
            {
                if (item != null)
                {
                    pageCollection.Remove(((PerformanceModel)(item)));
                    OnPropertyChanged(() => pageCollection);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }


        /// <summary>
        /// Closes without adding, so the listener receives false.
        /// </summary>
        private void CloseAction(object item)
        {
            Close(false);
        }

        /// <summary>
        /// The flag travels as the boxed sender with EventArgs.Empty, so listeners must read the
        /// sender to tell add from close. The handler is copied to a local first, so it cannot
        /// become null between the check and the call.
        /// </summary>
        private void Close(bool flag)
        {
            try
            {
                var handler = RequestClose;
                if (handler != null)
                {
                    handler(flag, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }




        #region PageBrowser Fields
        /// <summary>
        /// Backing fields for Url and the lazily created commands.
        /// </summary>
        string _url;
        DelegateCommand<String> _closeCommand;
        DelegateCommand<String> _captureCommand;
        DelegateCommand<String> _addCommand;
        DelegateCommand<String> _goCommand;
        DelegateCommand<Object> _deleteCommand;
        #endregion

        #region Fields

        BIModelCollection _userCollection;
        /// <summary>
        /// Backing field of Test_Plan_Id.
        /// </summary>
        int _testPlan_Id;
        #endregion

        /// <summary>
        /// Set only by CaptureAction's Eleven_G path, and cleared by whichever of the URL-changed
        /// handler or ContentControl_LoadCompleted adds the page first.
        /// </summary>
        bool isCaptured;

    }
}
