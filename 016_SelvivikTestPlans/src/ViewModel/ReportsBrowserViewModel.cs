/*
 * Drives an embedded WPF WebBrowser to open a report on one of several BI server types and lets
 * the user capture the page being shown as new UpgradeCompareModel items. Setting BIModel calls
 * Navigate, which takes the first item of UpgradeCompareModelCollection, if there is one, and
 * builds a server-specific POST body through one of the Get...Parameters helpers. Navigate then
 * builds the target Url, seeds the browser's cookie store through wininet and posts. Capturing
 * reads either a page script result or the browser's Source and hands key/value pairs to
 * AddToReportsCollection, which appends to Collection. The Add and Close commands raise
 * RequestClose with true or false as the sender.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using BusinessObjects.DSWS.Session;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public class ReportsBrowserViewModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Created eagerly so the constructor can subscribe LoadCompleted on it. A browser assigned
        /// later through the ContentControl setter does not get that subscription.
        /// </summary>
        private WebBrowser _contentControl = new WebBrowser();
        /// <summary>
        /// Appended to the OBIEE base address after any query string has been cut off. For example,
        /// "base?x" becomes "base?Answers".
        /// </summary>
        public string urlToken = "?Answers";

        /// <summary>
        /// Raised only by Close. The sender argument is a boxed bool (true from AddCommand, false
        /// from CloseCommand), not this view model.
        /// </summary>
        public event EventHandler RequestClose;

        public string Url
        {
            get
            {
                // A null or empty backing value is normalised to string.Empty, so string
                // concatenation in Navigate never meets null. new Uri on an empty Url in GoAction
                // still throws, and that exception is logged.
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
        /// Every command here is created lazily on first read and the same instance is returned
        /// afterwards, so bindings keep one stable command object.
        /// </summary>
        public DelegateCommand<string> CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                    _closeCommand = new DelegateCommand<string>(CloseAction);
                return _closeCommand;
            }
        }

        public DelegateCommand<string> CaptureCommand
        {
            get
            {
                if (_captureCommand == null)
                    _captureCommand = new DelegateCommand<string>(CaptureAction);

                return _captureCommand;
            }
        }

        public DelegateCommand<string> AddCommand
        {
            get
            {
                if (_addCommand == null)
                    _addCommand = new DelegateCommand<string>(AddAction);

                return _addCommand;
            }
        }

        public DelegateCommand<object> DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                    _deleteCommand = new DelegateCommand<object>(DeleteUrlAction);

                return _deleteCommand;
            }
        }

        public WebBrowser ContentControl
        {
            get { return _contentControl; }
            set
            {
                _contentControl = value;
                OnPropertyChanged(() => ContentControl);
            }
        }

        /// <summary>
        /// Each set, including one with an unchanged value, triggers a full Navigate.
        /// </summary>
        public BIModel BIModel
        {
            get
            {
                return _bIModel;
            }
            set
            {
                // The backing field must hold the new value before the lookup below, because
                // UserCollection reads BIModel.Mapping, which at that moment is value.Mapping. A
                // null value therefore throws in that getter.
                _bIModel = value;
                if (UserCollection != null)
                {
                    // The incoming model is replaced by the shared instance from the mapping's
                    // user collection that matches on ActualUserName, UserName and Bi_namespace.
                    // When nothing matches, FirstOrDefault leaves _bIModel null, and Navigate then
                    // fails inside its own try and only logs.
                    _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                }

                OnPropertyChanged(() => BIModel);
                Navigate();
            }
        }

        public BIModelCollection UserCollection
        {
            get
            {
                // Recomputed on every read from the TreeModelData singleton, keyed by the current
                // BIModel's Mapping. It needs BIModel to be non-null.
                return TreeModelData.Instance.GetUserCollection(BIModel.Mapping);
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

        public DelegateCommand<string> GoCommand
        {
            get
            {
                if (_goCommand == null)
                    _goCommand = new DelegateCommand<string>(GoAction);

                return _goCommand;
            }
        }

        /// <summary>
        /// Navigates with a plain GET to whatever text is in Url. There is no POST body or cookie
        /// seeding. The string argument is ignored, and a malformed address only produces a logged
        /// exception.
        /// </summary>
        private void GoAction(string obj)
        {
            try
            {
                ContentControl.Navigate(new Uri(Url));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        public UpgradeCompareModelCollection Collection
        {
            get { return _collection; }
            set
            {
                _collection = value;
                OnPropertyChanged(() => Collection);
            }
        }

        public IsBusyModel Is_BusyModel
        {
            get
            {
                // Lazily created so a binding never reads null before a value is assigned.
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
        /// <summary>
        /// Set false in the constructor and while a capture is processed. LoadCompleted sets it
        /// true again at the end of each handler run that does not throw.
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
        public UpgradeCompareModelCollection UpgradeCompareModelCollection
        {
            get { return _UpgradeCompareModelCollection; }
            set
            {
                _UpgradeCompareModelCollection = value;
                OnPropertyChanged(() => UpgradeCompareModelCollection);
            }
        }

        #region Constructor

        public ReportsBrowserViewModel()
        {
            // The ServicePointManager settings below are static and process-wide. They affect
            // every HttpWebRequest in the application domain, not only this browser.
            try
            {
                ControlsEnabled = false;
                ContentControl.LoadCompleted += ContentControl_LoadCompleted;
                // Makes POST requests send their body at once instead of first waiting for a
                // 100-Continue reply from the server.
                ServicePointManager.Expect100Continue = false;
                // Raises the number of simultaneous connections allowed to one endpoint to 48.
                ServicePointManager.DefaultConnectionLimit = 48;

                // The callback accepts a server certificate only when the chain and name checks
                // reported no SslPolicyErrors at all.
                ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain,
                               SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int msp = 100;
                // int.TryParse writes 0 into msp when the text does not parse. A configured value
                // of 30 gives 30000 ms of idle time, while a missing key throws and is logged
                // after the earlier settings have already been applied.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out msp);
                ServicePointManager.MaxServicePointIdleTime = msp * 1000;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Completes the deferred OBIEE V1 capture. CaptureAction runs the page's SetHint script
        /// and sets isCaptured, and the resulting page load lands here.
        /// </summary>
        private void ContentControl_LoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
                if (isCaptured)
                {
                    ControlsEnabled = false;
                    // The URL of the page that has just loaded is parsed into key/value pairs, and
                    // those pairs become the new captured item.
                    KeyValCollection parameters = HttpWebUtility.ParseUrl(ContentControl.Source.OriginalString.ToString(), true);
                    AddToReportsCollection(parameters);
                    // The flag is cleared so that later ordinary navigations do not add items. If
                    // parsing throws, the catch runs instead, so both this line and the
                    // re-enabling of the controls are skipped.
                    isCaptured = false;
                }

                ControlsEnabled = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #endregion Constructor

        /// <summary>
        /// Reaches the ActiveX IWebBrowser2 object held in the WPF WebBrowser's private
        /// _axIWebBrowser2 field and sets its Silent property, which suppresses script error
        /// dialogs.
        /// </summary>
        public void HideScriptErrors(WebBrowser webBrowser, bool hide)
        {
            if (webBrowser != null)
            {
                var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
                // If reflection cannot find the field, the method returns without changing
                // anything.
                if (fiComWebBrowser == null)
                    return;
                
                var objComWebBrowser = fiComWebBrowser.GetValue(webBrowser);
                if (objComWebBrowser == null)
                {
                    // The COM object exists only after the control has loaded, so the call is
                    // retried from the Loaded event. Each early call adds another handler.
                    webBrowser.Loaded += (o, s) => HideScriptErrors(webBrowser, hide); //In case we are to early
                    return;
                }

                objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
            }
        }

        /// <summary>
        /// Builds the OBIEE POST body from BIModel's credentials. Values are trimmed and
        /// percent-escaped, so a user name "x y" becomes "NQUser=x%20y". The leading "&amp;" is
        /// stripped later in Navigate.
        /// </summary>
        private string GetOBIEEParameters(UpgradeCompareModel model)
        {
            string parameters = string.Empty;
            if (model != null)
            {
                // Items of type Orcl_BI_Dashboard use id/passwd fields and no leading "&". Every
                // other item type, and the case with no item, uses NQUser/NQPassword.
                if (model.ModelType != BIModelType.Orcl_BI_Dashboard)
                {
                    // This test recurs throughout the class. Credentials and the main Url are used
                    // unless the connection is both a Selenium connection and uses custom
                    // credentials; in that case only the Impersonate field is sent here, and
                    // elsewhere Additional_url replaces Url.
                    if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                    {
                        parameters = "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());
                        if (BIModel.IsImpersonate)
                            parameters += "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                        else if (BIModel.IsActAs)
                        { }
                    }
                    else
                    {
                        if (BIModel.IsImpersonate)
                            parameters += "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                        else if (BIModel.IsActAs)
                        { }
                    }
                }
                else
                {
                    parameters = "id=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&passwd=" + Uri.EscapeDataString(BIModel.Password.Trim());
                }
            }
            else
            {
                if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                {
                    parameters = "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());
                    if (BIModel.IsImpersonate)
                        parameters += "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                    else if (BIModel.IsActAs)
                    { }
                }
                else
                {
                    if (BIModel.IsImpersonate)
                        parameters += "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                    else if (BIModel.IsActAs)
                    { }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Builds the openDocument query for BUSINESS_OBJECTS. It first renews the session if
        /// needed, then addresses the report either by CUID or by a report id looked up from the
        /// service.
        /// </summary>
        private string GetSAPParameters(UpgradeCompareModel model)
        {
            string parameters = string.Empty;
            if (model != null)
            {
                // When the item's connection session is no longer alive, all of the connection's
                // session state is cleared. A new session id is then created from that connection
                // and stored on BIModel, where the token fields below read it.
                if (!SAPBOServiceContext.Instance.IsSessionAlive(model.ConnectionOneModel))
                {
                    model.ConnectionOneModel.SessionId = string.Empty;
                    model.ConnectionOneModel.Cookie = null;
                    model.ConnectionOneModel.Additional_cookie = null;
                    model.ConnectionOneModel.wSession = null;
                    BIModel.SessionId = SAPBOServiceContext.Instance.CreateSessionId(model.ConnectionOneModel);
                }

                if (!string.IsNullOrEmpty(model.sap_Report_CUID))
                {
                    // The token is sent raw for the Java SDK type. For the DOTNET type it is
                    // trimmed, stripped of surrounding quotes and URL-encoded. With a null or
                    // other SDK type, nothing is appended and the result stays empty.
                    if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.Java)
                    { 
                        parameters += "sIDType=CUID&iDocID=" + System.Uri.EscapeDataString(model.sap_Report_CUID.Trim()) + "&sOutputFormat=&sRefresh=Y&token=" + BIModel.SessionId;
                    }
                    else if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.DOTNET)
                    {
                        parameters += "sIDType=CUID&iDocID=" + System.Uri.EscapeDataString(model.sap_Report_CUID.Trim()) + "&sOutputFormat=&sRefresh=Y&token=" + HttpUtility.UrlEncode(BIModel.SessionId.Trim().Trim('"'));
                    }
                }
                else
                {
                    string reportID = SAPBOServiceContext.Instance.GetReportID(BIModel, model.sap_Report_CUID);
                    // Takes the text before the first "--". An empty ReportPath, or one that holds
                    // only "--", leaves no entry, and indexing [0] then throws.
                    string fileName = model.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    var fiList = fileName.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    // Any suffix after the first "_" in the file name is carried onto the id. For
                    // example, "Sales_7--x" gives fiList ["Sales","7"], and a looked-up id "R"
                    // becomes "R_7".
                    if (fiList.Count() > 1)
                    {
                        reportID = reportID + "_" + fiList[1];
                    }

                    if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.Java)
                    {
                        parameters += "iDocID=" + reportID + "&sOutputFormat=&sRefresh=Y&token=" + BIModel.SessionId;
                    }
                    else if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.DOTNET)
                    {
                        string finalReportID = reportID;
                        // For DOTNET, a WebiDocument keeps the full id. Any other type is cut back
                        // to the part before the first "_", so "R_7" becomes "R".
                        if (model.ModelType == BIModelType.WebiDocument)
                        {
                            finalReportID = reportID;
                        }
                        else
                        {
                            var finalList = reportID.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                            if (finalList.Count() > 0)
                            {
                                finalReportID = finalList[0];
                            }
                        }

                        parameters += "iDocID=" + finalReportID + "&sOutputFormat=&sRefresh=Y&token=" + HttpUtility.UrlEncode(BIModel.SessionId.Trim().Trim('"'));
                    }
                }
            }
            else
            {
                // Without an item, only the session token is sent.
                parameters += "token=" + BIModel.SessionId;
            }

            // Removes a single trailing "&" so the body does not end with an empty field.
            if (parameters.EndsWith("&"))
            {
                parameters = parameters.Substring(0, parameters.Length - 1);
            }

            return parameters;
        }

        /// <summary>
        /// Builds the Cognos viewer run request. It renews the session like the other helpers, then
        /// sends the report path, the display name and CAM credentials. WebUtility.UrlEncode
        /// encodes a space as "+".
        /// </summary>
        private string GetCognosParameters(UpgradeCompareModel model)
        {
            string parameters = string.Empty;
            if (model != null)
            {
                if (!CognosServiceContext.Instance.IsSessionAlive(model.ConnectionOneModel))
                {
                    model.ConnectionOneModel.SessionId = string.Empty;
                    model.ConnectionOneModel.Cookie = null;
                    model.ConnectionOneModel.Additional_cookie = null;
                    model.ConnectionOneModel.wSession = null;
                    BIModel.SessionId = CognosServiceContext.Instance.CreateSessionId(model.ConnectionOneModel);
                }

                // As in GetSAPParameters, only the part of ReportPath before the first "--" is
                // used. An empty result throws on [0].
                string fileName = model.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];

                parameters += "b_action=cognosViewer&ui.action=run&ui.object=" + System.Net.WebUtility.UrlEncode(fileName) + "&ui.name=" + System.Net.WebUtility.UrlEncode(model.Name) + "&run.outputFormat=&ui.toolbar=false&ui.header=false&"
                    + "CAM_ID=" + BIModel.SessionId + "&CAMUsername=" + System.Net.WebUtility.UrlEncode(model.ConnectionOneModel.UserName) + "&CAMPassword=" + System.Net.WebUtility.UrlEncode(model.ConnectionOneModel.Password);
            }
            else
            {
                // Without an item, BIModel's own credentials are sent instead of the item
                // connection's credentials.
                parameters += "CAM_ID=" + BIModel.SessionId + "&CAMUsername=" + System.Net.WebUtility.UrlEncode(BIModel.UserName) + "&CAMPassword=" + System.Net.WebUtility.UrlEncode(BIModel.Password);
            }

            if (parameters.EndsWith("&"))
            {
                parameters = parameters.Substring(0, parameters.Length - 1);
            }

            return parameters;
        }

        /// <summary>
        /// Produces the path after the site marker for a TABLEAU view:
        /// site/workbook/view?:refresh=yes followed by the decoded prompts. Without an item it
        /// returns an empty string.
        /// </summary>
        private string GetTableauParameters(UpgradeCompareModel model)
        {
            string parameters = string.Empty;

            if (model != null)
            {
                if (!TableauServiceContext.Instance.IsSessionAlive(model.ConnectionOneModel))
                {
                    model.ConnectionOneModel.SessionId = string.Empty;
                    model.ConnectionOneModel.Cookie = null;
                    model.ConnectionOneModel.Additional_cookie = null;
                    model.ConnectionOneModel.wSession = null;
                    BIModel.SessionId = TableauServiceContext.Instance.CreateSessionIdwithSite(model.ConnectionOneModel);
                }

                if (!string.IsNullOrEmpty(model.ReportPath))
                {
                    string[] path = model.ReportPath.Split(new string[] { "/" }, StringSplitOptions.None);
                    string site = model.ConnectionOneModel.Bi_namespace;
                    string pdfFile = string.Empty;
                    // Keeps only segments 2 and 4 of the "/"-split path. "/a/wb/x/v" splits into
                    // ["","a","wb","x","v"] and gives "wb/v". A path with fewer than three
                    // segments leaves pdfFile empty.
                    for (int j = 0; j < path.Length; j++)
                    {
                        if (j == 2)
                        {
                            pdfFile = path[j];
                        }

                        if (j == 4)
                        {
                            pdfFile = pdfFile + "/" + path[j];
                        }
                    }

                    if (!string.IsNullOrEmpty(pdfFile))
                    {
                        // The refresh flag is added only when a view path was found. Otherwise the
                        // prompts below start the string with "&".
                        pdfFile = pdfFile + "?:refresh=yes";
                    }

                    string prompts = model.Parameters;
                    if (!string.IsNullOrEmpty(prompts))
                    {
                        // Stored prompts are URL-decoded before they are appended, so they travel
                        // in their readable name=value form.
                        pdfFile = pdfFile + "&" + HttpUtility.UrlDecode(prompts);
                    }

                    string parentURL = string.Empty;
                    string sPdfPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Dashboard");
                    string pdfFileExtension = ".pdf";
                    string pdfFileName = Guid.NewGuid().ToString() + pdfFileExtension;
                    string pdfFilePath = System.IO.Path.Combine(sPdfPath, pdfFileName);
                    Uri uri = new Uri(BIModel.Url);
                    if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        uri = new Uri(BIModel.Url);
                    else
                        uri = new Uri(BIModel.Additional_url);

                    parentURL = uri.Scheme + System.Uri.SchemeDelimiter + uri.Host + ":" + uri.Port;
                    if (string.IsNullOrEmpty(site))
                    {
                        // An empty site namespace is replaced by "#", so the result becomes
                        // "#/wb/v?:refresh=yes".
                        site = "#";
                    }

                    parameters = site + "/" + pdfFile + parameters;
                }
            }

            if (parameters.EndsWith("&"))
            {
                parameters = parameters.Substring(0, parameters.Length - 1);
            }

            return parameters;
        }

        /// <summary>
        /// Builds the MicroStrategy query: server, project and port from the item's connection, the
        /// object id, the event and source for the web front end, the session, and a fixed set of
        /// export options.
        /// </summary>
        private string GetMicroStrategyParameters(UpgradeCompareModel model)
        {
            string parameters = string.Empty;

            if (model != null)
            {
                if (!MicroStrategyServiceContext.Instance.IsSessionAlive(model.ConnectionOneModel))
                {
                    model.ConnectionOneModel.SessionId = string.Empty;
                    model.ConnectionOneModel.Cookie = null;
                    model.ConnectionOneModel.Additional_cookie = null;
                    model.ConnectionOneModel.wSession = null;
                    BIModel.SessionId = MicroStrategyServiceContext.Instance.CreateSessionId(model.ConnectionOneModel);
                }

                // The host style is chosen by whether BIModel.Url contains "mstrweb" in any case.
                // This decides whether the src value is prefixed with mstrWeb or Main.aspx.
                if (BIModel.Url.ToLower().Contains("mstrweb"))
                {
                    // MICROSTRATEGYREPORT items are opened as reports (reportID, event 4001).
                    // Every other item type is opened as a document (documentID, event 2048001).
                    if (model.ModelType == BIModelType.MICROSTRATEGYREPORT)
                    {
                        // Project_Id is HTML-encoded, not URL-encoded. sap_Report_CUID and Port go
                        // in unencoded.
                        parameters = "server=" + model.ConnectionOneModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(model.ConnectionOneModel.Project_Id) + "&port=" + model.ConnectionOneModel.Port + "&reportID=" + model.sap_Report_CUID + "&evt=4001&src=mstrWeb.4001&showOptionsPage=false";
                    }
                    else
                    {
                        parameters = "server=" + model.ConnectionOneModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(model.ConnectionOneModel.Project_Id) + "&port=" + model.ConnectionOneModel.Port + "&documentID=" + model.sap_Report_CUID + "&evt=2048001&src=mstrWeb.2048001&showOptionsPage=false";
                    }
                }
                else
                {
                    if (model.ModelType == BIModelType.MICROSTRATEGYREPORT)
                    {
                        parameters = "server=" + model.ConnectionOneModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(model.ConnectionOneModel.Project_Id) + "&port=" + model.ConnectionOneModel.Port + "&reportID=" + model.sap_Report_CUID + "&evt=4001&src=Main.aspx.4001&showOptionsPage=false";
                    }
                    else
                    {
                        parameters = "server=" + model.ConnectionOneModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(model.ConnectionOneModel.Project_Id) + "&port=" + model.ConnectionOneModel.Port + "&documentID=" + model.sap_Report_CUID + "&evt=2048001&src=Main.aspx.2048001&showOptionsPage=false";
                    }
                }

                parameters = parameters + "&usrSmgr=" + BIModel.SessionId;

                // model.Parameters is appended raw as the prompt answer XML, so it must already be
                // in a form the query string can carry.
                parameters = parameters + "&exportReportTitle=0&exportPageByInfo=0&exportFilterDetails=0&exportExpandPageByFields=1&exportUseSeparateSheets=0&excelEmbedImages=0&exportPlaintextDelimiter=1&exportSection=1&exportMetricValuesAsText=0&exportHeadersAsText=0&exportOverlapGridTitles=3&exportReportOfficeRefresh=0&promptAnswerMode=1&promptsAnswerXML=" + model.Parameters;
            }

            if (parameters.EndsWith("&"))
            {
                parameters = parameters.Substring(0, parameters.Length - 1);
            }

            return parameters;
        }

        /// <summary>
        /// Builds Url and the POST body for the current BIModel and the first queued item, seeds
        /// cookies for the connection type, and starts the navigation. Any exception, including a
        /// missing config key, is logged and no navigation happens.
        /// </summary>
        public void Navigate()
        {
            try
            {
                bool hideErrors = false;
                // bool.TryParse yields false for text it cannot read, so the script dialogs are
                // hidden only for a literal true in any case.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["HideScriptErrors"].ToString(), out hideErrors);
                if (hideErrors)
                {
                    HideScriptErrors(ContentControl, true);
                }

                // Only the first queued item is opened. An empty collection gives null, and every
                // branch below then falls back to the plain entry URL for the server.
                UpgradeCompareModel model = UpgradeCompareModelCollection.FirstOrDefault();
                string parameters = string.Empty;
                string parameterstosend = string.Empty;
                // Chooses the body builder from BIModel's type. Any type not listed leaves the
                // body empty.
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE || BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    parameters = GetOBIEEParameters(model);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    parameters = GetSAPParameters(model);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    parameters = GetCognosParameters(model);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    parameters = GetTableauParameters(model);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    parameters = GetMicroStrategyParameters(model);
                }

                string temp = string.Empty;
                // The URL shape is chosen from the item connection's type, while the body above
                // was chosen from BIModel's type.
                if (model != null)
                {
                    if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.OBIEE || model.ConnectionOneModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        // One trailing "/" is dropped before the path is encoded into the query.
                        string path = model.ReportPath.EndsWith("/") ? model.ReportPath.Substring(0, model.ReportPath.Length - 1) : model.ReportPath;
                        if (model.ModelType != BIModelType.Orcl_BI_Dashboard)
                        {
                            // For non-dashboard items, the report path, Action=Navigate and the
                            // stored parameters go into the URL. The base is the server URL with
                            // its query string replaced by urlToken.
                            temp = "&Path=" + HttpUtility.UrlEncode(path) + "&Action=Navigate&" + model.Parameters;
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
                            string filePath = string.Empty;
                            if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                // Leading slashes are removed so the path can be joined after
                                // "/xmlpserver/".
                                filePath = path.Trim().TrimStart('/');
                            }
                            else
                            {
                                string lastPath = path.Trim().TrimStart('/');
                                string fist = lastPath.Substring(path.Trim().TrimStart('/').IndexOf('/')).TrimEnd('/');
                                filePath = fist;
                            }

                            temp += "&" + model.Parameters;
                            Uri uri = new Uri(BIModel.Url);
                            if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                            {
                                uri = new Uri(BIModel.Url);
                            }
                            else
                            {
                                uri = new Uri(BIModel.Additional_url);
                            }

                            if (!string.IsNullOrEmpty(filePath) && filePath.StartsWith("/"))
                            {
                                filePath = filePath.Trim('/');
                            }

                            // GetLeftPart(UriPartial.Authority) keeps only the scheme, host and
                            // any non-default port. A filePath "f/r.xdo" gives
                            // ".../xmlpserver/f/r.xdo?_xpf=&_xpt=0&_xmode=2&_xdo=f%2Fr.xdo",
                            // because EscapeDataString escapes the "/".
                            Url = uri.GetLeftPart(UriPartial.Authority) + "/xmlpserver/" + filePath.TrimStart('/') + "?_xpf=&_xpt=0&_xmode=2&_xdo=" + Uri.EscapeDataString(filePath);
                        }

                        parameterstosend += temp;
                        // A single trailing "&" is removed. This happens, for example, when
                        // model.Parameters ends with one or is empty.
                        if (parameterstosend.Trim().EndsWith("&"))
                        {
                            parameterstosend = parameterstosend.Substring(0, parameterstosend.Length - 1);
                        }
                    }
                    else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        temp += "&" + model.Parameters;
                        parameterstosend += temp;
                        if (parameterstosend.Trim().EndsWith("&"))
                        {
                            parameterstosend = parameterstosend.Substring(0, parameterstosend.Length - 1);
                        }

                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        {
                            Url = BIModel.Url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }
                        else
                        {
                            Url = BIModel.Additional_url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }

                        // The suffix is chosen by a case-insensitive check of BIModel.Url, even
                        // when the base came from Additional_url. If neither word appears, Url is
                        // left as the split produced it.
                        if (BIModel.Url.ToUpper().Contains("INFOVIEWAPP"))
                            Url = Url + "OpenDocument/opendoc/openDocument.jsp";
                        else if(BIModel.Url.ToUpper().Contains("BOE"))
                            Url = Url + "BOE/OpenDocument/opendoc/openDocument.jsp";
                    }
                    else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        string fileName = model.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        int CommonTimeOut = 0;
                        // int.TryParse leaves CommonTimeOut at 0 when the setting does not parse.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out CommonTimeOut);
                        string ShortDict = CognosServiceContext.Instance.GetReportPrompts(model.ConnectionOneModel, fileName, "PDF", model.sap_Report_CUID, CommonTimeOut);
                        // Prompts are added to the URL only when the service returns prompt
                        // information for the report. They are then extracted from
                        // model.Parameters in the form the URL needs.
                        if (!string.IsNullOrEmpty(ShortDict))
                        {
                            temp += "&" + CognosServiceContext.Instance.ExtractPromptsFORURL(model.Parameters, ShortDict);
                        }

                        parameterstosend += temp;
                        if (parameterstosend.Trim().EndsWith("&"))
                        {
                            parameterstosend = parameterstosend.Substring(0, parameterstosend.Length - 1);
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
                    else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // For TABLEAU, the stored parameters go after the view path. The base URL
                        // is the text before "signin".
                        temp = "&" + model.Parameters;
                        if (parameterstosend.Trim().EndsWith("&"))
                        {
                            parameterstosend = parameterstosend.Substring(0, parameterstosend.Length - 1);
                        }

                        parameterstosend = parameterstosend + temp;
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        {
                            Url = BIModel.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }
                        else
                        {
                            Url = BIModel.Additional_url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }
                    }
                    else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // For MicroStrategy, temp is still empty at this point, so nothing is
                        // added to the URL. Everything travels in the POST body built by
                        // GetMicroStrategyParameters.
                        if (parameterstosend.Trim().EndsWith("&"))
                        {
                            parameterstosend = parameterstosend.Substring(0, parameterstosend.Length - 1);
                        }

                        parameterstosend = parameterstosend + temp;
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
                    if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        // Without an item, OBIEE opens its entry page, which is the base URL with
                        // urlToken.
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
                        Uri uri = new Uri(BIModel.Url);
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                        {
                            uri = new Uri(BIModel.Url);
                        }
                        else
                        {
                            uri = new Uri(BIModel.Additional_url);
                        }

                        string site = BIModel.Bi_namespace;
                        string siteUrl = uri.Scheme + System.Uri.SchemeDelimiter + uri.Host + ":" + uri.Port;
                        if (string.IsNullOrEmpty(site))
                        {
                            site = "/#";
                        }
                        else
                        {
                            site = "/#/site/" + site;
                        }

                        Url = siteUrl + site;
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

                // The URL parameters are joined with an extra "&" unless they already start with
                // one. MicroStrategy is the exception and is joined without a separator. An empty
                // parameter string leaves a trailing "&", which the Trim below removes.
                if (!parameterstosend.Trim().StartsWith("&"))
                {
                    if(BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        Url = Url + parameterstosend;
                    else
                        Url = Url + "&" + parameterstosend;
                }
                else
                {
                    Url = Url + parameterstosend;
                }

                try
                {
                    // Removes "&" characters from both ends of the URL and of the body, which
                    // clears the leading "&" the OBIEE builder adds.
                    Url = Url.Trim('&');
                    parameters = parameters.Trim('&');
                }
                catch
                {
                }

                // The browser's cookies are cleared first so that only the cookies copied below
                // reach the server.
                Cookie_Container.ClearWebBrowserCookies();
                // A cookie is skipped when its upper-cased name is a substring of this setting.
                // The match is by substring, not by list entry, so a cookie named "ID" is also
                // skipped when the setting contains "SESSIONID".
                string skipDuplicateCookie = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();

                // The body is sent as UTF-8 bytes. Passing post data to WebBrowser.Navigate makes
                // the request a POST, and the config headers are added to it.
                byte[] bytes = Encoding.UTF8.GetBytes(parameters);
                string headers = ConfigSharedData.Instance.ConfigSettings["AdditionalHeadersForBrowserEmulation"].ToString();

                // Only OBIEE, TABLEAU and MICROSTRATEGY get cookies copied into the browser. Other
                // types depend on the tokens in the URL and the body.
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE || BIModel.BI_Type.softwareType == BISoftware.TABLEAU || BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    if (BIModel.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        // The SiteMinder cookies are gathered for Additional_url but are written
                        // under BIModel.Url, so the browser sends them to the report server.
                        Cookie_Container.CreateSiteMinderCookie(BIModel, true);
                        foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
                        {
                            // An explicit expires attribute makes WinINet keep the cookie as a
                            // persistent cookie, so the browser control sends it. Passing a null
                            // cookie name means the name is read from the "name=value" data.
                            if (!skipDuplicateCookie.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                InternetSetCookie(BIModel.Url, null, cookie.ToString() + @"; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                        }
                    }
                    else if (BIModel.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Cookie_Container.CreateBrowserBasedCookie(BIModel);
                        if (BIModel.Additional_cookie != null && BIModel.Additional_cookie.Count > 0)
                        {
                            // When the additional address differs from the main one (trimmed and
                            // compared without case), cookies for each address are written under
                            // that address. Otherwise only the main address is used.
                            if (!string.IsNullOrEmpty(BIModel.Additional_url) && BIModel.Url.Trim().ToLower() != BIModel.Additional_url.Trim().ToLower())
                            {
                                foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
                                {
                                    if (!skipDuplicateCookie.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                        InternetSetCookie(BIModel.Additional_url, null, cookie.ToString() + @"; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                                foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                                {
                                    if (!skipDuplicateCookie.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                        InternetSetCookie(BIModel.Url, null, cookie.ToString() + @"; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }
                            else
                            {
                                foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                                {
                                    if (!skipDuplicateCookie.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                        InternetSetCookie(BIModel.Url, null, cookie.ToString() + @"; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }
                        }
                    }
                    else if (BIModel.BI_Conn_Type == BIConnectionType.Selenium || BIModel.BI_Conn_Type == BIConnectionType.Selenium_SSO)
                    {
                        double timeOut = 0;
                        // The Selenium check fills BIModel.Additional_cookie, which the loops
                        // below copy. The timeout out-value is not used afterwards.
                        Cookie_Container.CheckSeleniumConnection(BIModel, ref timeOut, true, false);
                        if (BIModel.Additional_cookie != null && BIModel.Additional_cookie.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(BIModel.Additional_url) && BIModel.Url.Trim().ToLower() != BIModel.Additional_url.Trim().ToLower())
                            {
                                foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Additional_url)))
                                {
                                    if (!skipDuplicateCookie.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                        InternetSetCookie(BIModel.Additional_url, null, cookie.ToString() + @"; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                                foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                                {
                                    if (!skipDuplicateCookie.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                        InternetSetCookie(BIModel.Url, null, cookie.ToString() + @"; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }
                            else
                            {
                                foreach (Cookie cookie in BIModel.Additional_cookie.GetCookies(new Uri(BIModel.Url)))
                                {
                                    if (!skipDuplicateCookie.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                        InternetSetCookie(BIModel.Url, null, cookie.ToString() + @"; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }
                        }
                    }
              }

                // sur exists only for the debug log. The navigation itself uses Url and the POST
                // body, not this combined string.
                string sur = Url + "?" + parameters;
                sur = HttpWebUtility.ReplaceQueryStringParam(sur);
                Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + sur);
                // The empty target frame name loads the page into the control itself.
                ContentControl.Navigate(Url, "", bytes, headers);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #region private

        /// <summary>
        /// Replaces only the first match. ReplaceFirst("wb/v", "/", "/sheets/") gives
        /// "wb/sheets/v". IndexOf here is culture-sensitive, and an empty search string matches at
        /// 0, so replace is added as a prefix.
        /// </summary>
        public string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        /// <summary>
        /// Captures the report currently shown in the browser. OBIEE V1 finishes later in
        /// LoadCompleted, other OBIEE versions finish at once from the GetPURL script result,
        /// TABLEAU finishes from the browser address, and other types get an alert.
        /// </summary>
        private void CaptureAction(object item)
        {
            try
            {
                object result;
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    if (BIModel.ModelVersion == BIModelVersion.V1)
                    {
                        // The result is not read here. The page navigates after SetHint, and the
                        // isCaptured flag lets LoadCompleted add the item from the new URL.
                        result = ContentControl.InvokeScript("SetHint");
                        isCaptured = true;
                    }
                    else
                    {
                        // GetPURL returns the page's address as text, which is parsed straight
                        // into an item. A null result is only logged.
                        result = ContentControl.InvokeScript("GetPURL");
                        if (result != null)
                        {
                            KeyValCollection parameters = HttpWebUtility.ParseUrl(result.ToString(), true);
                            AddToReportsCollection(parameters);
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Debug, "Captured results are empty.");
                        }
                    }
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    KeyValCollection keyValues = new KeyValCollection();

                    result = ContentControl.Source.ToString();
                    // The split happens on the literal "views". The second piece is the text
                    // between the first and any later occurrence, and it holds the workbook and
                    // view.
                    string[] strRecords = result.ToString().Split(new string[] { @"views" }, StringSplitOptions.RemoveEmptyEntries);
                    if (strRecords.Length > 1)
                    {
                        string str = strRecords[1].Split(new string[] { @"?" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                        // A view path without "/sheets/" gets it inserted after the workbook.
                        // "/wb/v?:iid=1" becomes "/wb/v", then "/wb/sheets/v", and the page name
                        // taken later is "v".
                        if (!str.Contains("/sheets/"))
                        {
                            str = "/" + ReplaceFirst(str.TrimStart('/'), "/", "/sheets/");
                        }

                        str = BIModel.Bi_namespace + @"/" + str.TrimEnd('/').TrimEnd('\\');
                        string fileName = string.Empty;
                        try
                        {
                            // Path.GetFileName gives the last segment as the page name. If it
                            // throws, no Page key is added and the item is stored without a page.
                            fileName = Path.GetFileName(str);
                            keyValues.Add(new KeyVal
                            {
                                Key = "Page",
                                Value = fileName
                            });
                        }
                        catch
                        {
                        }

                        keyValues.Add(new KeyVal
                        {
                            Key = "PortalPath",
                            Value = str
                        });

                        AddToReportsCollection(keyValues);
                    }
                    else
                    {
                        // The alert runs on the UI thread through the dispatcher. It shows message
                        // 0xBIV1065 from the shared message collection when the address has no
                        // "views" part.
                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1065"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1065").ToString());
                        });
                    }
                }
                else
                {
                    // BI types other than OBIEE and TABLEAU cannot be captured, and they get
                    // message 0xBIV370.
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV370"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV370").ToString());
                    });
                }
            }
            catch (COMException cex)
            {
                // DISP_E_UNKNOWNNAME comes from InvokeScript when the loaded page has no script
                // function with that name. Other COM errors end in this catch without any log or
                // alert.
                if (cex.Message.Contains("DISP_E_UNKNOWNNAME"))
                {
                    Logger4Net.WriteException(cex);
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV040"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV040").ToString());
                    });
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged and its message is shown on the UI thread.
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = ex.Message,
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }
        }

        /// <summary>
        /// Turns captured key/value pairs into an UpgradeCompareModel and appends it to Collection.
        /// The key lookup trims the keys and ignores case.
        /// </summary>
        public void AddToReportsCollection(KeyValCollection kvCollection)
        {
            try
            {
                var txt = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                // Occurrences of "/" + OBIEEDashboardText + "/" become "/_portal/", and a "/" is
                // appended. With the setting "D", "/u/D/x" becomes "/u/_portal/x/". A missing
                // PortalPath key gives null here and leads to the 0xBIV266 alert.
                string portalPath = kvCollection.Where(k => k.Key.ToString().Trim().ToLower() == "portalpath").Select(s => s.Value).FirstOrDefault().Replace("/" + txt + "/", "/_portal/") + "/";
                var page = kvCollection.Where(k => k.Key.ToString().Trim().ToLower() == "page").Select(s => s.Value).FirstOrDefault();

                if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // TABLEAU paths do not keep the appended separator, so the trailing slashes
                    // are removed again.
                    portalPath = portalPath.TrimEnd('/').TrimEnd('\\');
                }

                // ReportPath and Dashboard both get the portal path. The item is tied to the
                // current BIModel as its connection.
                UpgradeCompareModel item = new UpgradeCompareModel
                {
                    ReportPath = portalPath,
                    ConnectionOneModel = BIModel,
                    Dashboard = portalPath,
                    Page = page,
                    Parameters = kvCollection.DashboardParameters,
                };

                // Items are added to Collection, not to UpgradeCompareModelCollection, so a
                // capture does not change what Navigate opens.
                Collection.Add(item);
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV266"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }
        }

        private void AddAction(object item)
        {
            // Closes and signals with true.
            Close(true);
        }

        private void DeleteUrlAction(object item)
        {
            try
            {
                // A null argument is ignored. Removal depends on the argument being the same
                // UpgradeCompareModel held in Collection.
                if (item != null)
                    Collection.Remove(item as UpgradeCompareModel);
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = ex.Message,
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }
        }

        private void CloseAction(object item)
        {
            // Closes and signals with false.
            Close(false);
        }

        private void Close(bool flag)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var handler = this.RequestClose;
            if (handler != null)
            {
                handler(flag, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Backing fields for the bindable properties and the lazily created commands above.
        /// </summary>
        private string _url;
        private DelegateCommand<string> _closeCommand;
        private DelegateCommand<string> _captureCommand;
        private DelegateCommand<string> _addCommand;
        private DelegateCommand<object> _deleteCommand;
        private BIModel _bIModel;
        private BIModelCollection _userCollection;
        private string _navigateUrl;
        private Visibility _controlsVisibility;
        private DelegateCommand<string> _goCommand;

        #endregion private
        
        /// <summary>
        /// Set only by the OBIEE V1 capture path and cleared by LoadCompleted once that capture has
        /// been stored.
        /// </summary>
        bool isCaptured = false;
        /// <summary>
        /// Holds the items captured in this browser session and is exposed through Collection.
        /// </summary>
        private UpgradeCompareModelCollection _collection = new UpgradeCompareModelCollection();
        private IsBusyModel _Is_busyModel;
        private bool _ControlsEnabled;
        /// <summary>
        /// The queue of items to open. Navigate reads only its first entry.
        /// </summary>
        UpgradeCompareModelCollection _UpgradeCompareModelCollection = new UpgradeCompareModelCollection();

        /// <summary>
        /// WinINet's cookie writer. The WebBrowser control reads cookies from this store, which is
        /// why the cookies gathered through .NET are copied into it before navigating.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
        private static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

    }
}
