/*
 * Opens a business-intelligence report or dashboard, already signed in, in an embedded browser and
 * lets the user capture pages into a list of StressModel entries. Assigning BIModel resolves it
 * against the user collection and calls Navigate. Navigate runs a per-vendor parameter builder,
 * which may renew the connection's session id. It then builds a base URL plus a fragment from the
 * first DashboardCollection entry, or from the connection alone when the list is empty, copies
 * stored cookies into WinINet for some vendors, and starts the EdgeBrowserControl. CaptureAction
 * reads the current page, either at once or through the isCaptured flag and a later URL-change or
 * load event, and AddToDashboardCollection turns the parsed URL pairs into a new entry. AddCommand
 * and CloseCommand raise RequestClose with true or false as the sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Net.Cache;
using Telerik.Windows.Controls.TreeView;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Telerik.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Selvivik.Common;
using System.Windows.Navigation;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Telerik.Windows.Data;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Common.Logging;
using System.Threading;
using System.IO;
using Selvivik.TestPlans;
using Selvivik.Common.Command;
using Selvivik.Controls.EdgeBrowser.Views;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Web;
using Selvivik.Common.Behaviors;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security.Permissions;
using BusinessObjects.DSWS.Session;
using Selvivik.CommonControls.Model.Stress;

namespace Selvivik.TestPlans.ViewModel
{
    public class DashboardBrowserViewModel : ViewModelBase
    {

        #region Private Members
        /// <summary>
        /// Backing delegate for RequestClose; the accessors swap it atomically and Close reads it
        /// directly.
        /// </summary>
        private EventHandler RequestCloseEvent;
        private string _url = null;
        private DelegateCommand<string> _closeCommand;
        private DelegateCommand<string> _captureCommand;
        private DelegateCommand<string> _addCommand;
        private DelegateCommand<object> _deleteCommand;
        private BIModel _bIModel;
        private BIModelCollection _userCollection;
        /// <summary>
        /// Created eagerly so Navigate, GoAction and CaptureAction have a control to drive even if
        /// no view ever assigns ContentControl.
        /// </summary>
        private EdgeBrowserControl _contentControl = new EdgeBrowserControl();
        private String _navigateUrl;
        private System.Windows.Visibility _controlsVisibility;
        /// <summary>
        /// Suffix appended to the Oracle base URL after its query is stripped. Navigate overwrites
        /// it with ?Answers for non-dashboard, non-XMLP pages, and because it is an instance field
        /// that value stays for every later Navigate call on this view model.
        /// </summary>
        public string urlToken = "?Dashboard";
        /// <summary>
        /// Set when a capture cannot be read at once. The URL-change handler or the load-completed
        /// handler, whichever sees it true first, parses the URL, adds one entry and clears the
        /// flag, so one capture adds one entry.
        /// </summary>
        bool isCaptured = false;
        private IsBusyModel _Is_busyModel;
        /// <summary>
        /// False from construction until a navigation or page load switches it on.
        /// </summary>
        private bool _ControlsEnabled;
        private DelegateCommand<string> _goCommand;
        /// <summary>
        /// Identifies this view model's test plan; URL-change events carrying another id are
        /// ignored.
        /// </summary>
        private int _testPlan_Id;
        /// <summary>
        /// Navigate reads only the first entry; an empty list makes it open the connection-level
        /// URL instead of a page.
        /// </summary>
        private StressModelCollection _dashboardCollection = new StressModelCollection();

        #endregion

        #region Public Events

        public event EventHandler RequestClose
        {
            // Reads the current delegate, combines the new handler into it, and stores the result
            // only if the field still holds the snapshot. If another thread changed it in between,
            // CompareExchange returns the newer value, which becomes the next snapshot, and the
            // loop retries so no concurrent add or remove is lost.
            add
            {
                EventHandler handler = RequestCloseEvent;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref RequestCloseEvent, newHandler, comparand);
                }
                while (handler != comparand);
            }
            // Same compare-and-swap loop as add. Removing a handler that is not in the list leaves
            // the delegate unchanged, so the swap succeeds on the first pass.
            remove
            {
                EventHandler handler = RequestCloseEvent;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref RequestCloseEvent, newHandler, comparand);
                }
                while (handler != comparand);
            }
        }
        #endregion

        #region  Public Properties

        public string Url
        {
            // Null is turned into an empty string and stored, so Navigate's string calls on Url,
            // such as Trim, never see null.
            get
            {
                if (string.IsNullOrEmpty(this._url))
                    this._url = System.String.Empty;
                return this._url;
            }

            set
            {
                // Setting null still raises the change; the next read returns an empty string.
                this._url = value;
                this.OnPropertyChanged(() => this.Url);
            }
        }

        public DelegateCommand<string> CloseCommand
        {
            get
            {
                // Created once on first read. CloseAction ignores the command parameter.
                if (this._closeCommand == null)
                    this._closeCommand = new DelegateCommand<string>(CloseAction);
                return this._closeCommand;
            }
        }

        public DelegateCommand<string> CaptureCommand
        {
            get
            {
                // Created once on first read; CaptureAction works from the current page, not from
                // the parameter.
                if (this._captureCommand == null)
                    this._captureCommand = new DelegateCommand<string>(CaptureAction);
                return this._captureCommand;
            }
        }

        public DelegateCommand<string> AddCommand
        {
            get
            {
                // AddAction closes with true, which tells the RequestClose subscriber the captured
                // list should be kept.
                if (this._addCommand == null)
                    this._addCommand = new DelegateCommand<string>(AddAction);
                return this._addCommand;
            }
        }

        public DelegateCommand<object> DeleteCommand
        {
            get
            {
                // DeleteUrlAction only removes items that are StressModel instances; any other
                // parameter is ignored.
                if (this._deleteCommand == null)
                    this._deleteCommand = new DelegateCommand<object>(DeleteUrlAction);
                return this._deleteCommand;
            }
        }

        public EdgeBrowserControl ContentControl
        {
            get { return _contentControl; }
            set
            {
                // Replacing the control means later Navigate and capture calls drive the new
                // instance.
                _contentControl = value;
                this.OnPropertyChanged(() => this.ContentControl);
            }
        }

        public StressModelCollection DashboardCollection
        {
            get { return _dashboardCollection; }
            set
            {
                // Replaces the whole list; Navigate reads whichever list is current when it runs.
                _dashboardCollection = value;
                this.OnPropertyChanged(() => this.DashboardCollection);
            }
        }

        public BIModel BIModel
        {
            get { return _bIModel; }
            // The field is assigned before UserCollection is read, so the lookup uses the new
            // connection's Mapping. Assigning null therefore throws from the UserCollection getter
            // before anything else happens.
            set
            {
                _bIModel = value;

                // Swaps the assigned object for the entry in the user collection whose
                // ActualUserName, UserName and Bi_namespace all match. If none matches,
                // FirstOrDefault leaves the field null, and Navigate then fails on BI_Type and
                // logs the error.
                if (UserCollection != null)
                    _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();

                this.OnPropertyChanged(() => this.BIModel);

                // Every assignment navigates, including reassigning the same connection, so
                // setting BIModel also reloads the browser.
                Navigate();
            }
        }

        public BIModelCollection UserCollection
        {
            get
            {
                // Computed on every read from the current BIModel's Mapping, with nothing cached
                // here.
                return TreeModelData.Instance.GetUserCollection(this.BIModel.Mapping);
            }
        }

        public String NavigateUrl
        {
            get
            {
                // Same normalisation as Url: a null value is read back as an empty string.
                if (string.IsNullOrEmpty(this._navigateUrl))
                    this._navigateUrl = System.String.Empty;
                return this._navigateUrl;
            }

            set
            {
                this._navigateUrl = value;
                this.OnPropertyChanged(() => this.NavigateUrl);
            }
        }

        public System.Windows.Visibility ControlsVisibility
        {
            get
            {
                return this._controlsVisibility;
            }
            set
            {
                this._controlsVisibility = value;
                this.OnPropertyChanged(() => this.ControlsVisibility);
            }
        }

        // To display loader when web page is getting loaded.
        public IsBusyModel Is_BusyModel
        {
            get
            {

                // Lazily created so a binding never receives null.
                if (this._Is_busyModel == null)
                    this._Is_busyModel = new IsBusyModel();
                return this._Is_busyModel;
            }
            set
            {
                this._Is_busyModel = value;
                this.OnPropertyChanged(() => this.Is_BusyModel);
            }
        }


        // ControlsEnabled flag to enable or disable UI components.
        public bool ControlsEnabled
        {
            get { return this._ControlsEnabled; }
            set
            {
                this._ControlsEnabled = value;
                this.OnPropertyChanged(() => this.ControlsEnabled);
            }
        }

        public DelegateCommand<string> GoCommand
        {
            get
            {
                if (this._goCommand == null)
                    this._goCommand = new DelegateCommand<string>(GoAction);
                return this._goCommand;
            }
        }

        #endregion

        /// <summary>
        /// Reloads whatever Url currently holds, for example after the user edits it; the string
        /// parameter is not used. Controls are enabled as soon as the navigation starts, and any
        /// error is logged and swallowed.
        /// </summary>
        private void GoAction(string obj)
        {
            try
            {
                this.ContentControl.Navigate(this.Url);

                //Setting ControlsEnabled flag true after completion of page Load in EdgeBrowser.
                this.ControlsEnabled = true;

            }
            catch (Exception e)
            { Logger4Net.WriteException(e); }
        }

        /// <summary>
        /// Settings applied here go to ServicePointManager and therefore affect every HTTP request
        /// in the process, not only this view.
        /// </summary>
        public DashboardBrowserViewModel()
        {
            try
            {

                //Setting ControlsEnabled flag with False since page is not yet completely loaded.
                this.ControlsEnabled = false;

                // Request bodies are sent without first waiting for an interim 100 Continue reply
                // from the server.
                ServicePointManager.Expect100Continue = false;
                // Allows up to 48 concurrent connections per host for service points created after
                // this point.
                ServicePointManager.DefaultConnectionLimit = 48;

                // Restricts outgoing TLS negotiation to versions 1.0, 1.1 and 1.2 for the whole
                // process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                int maxservicepointidletime = 100;
                // The setting is in seconds and the property takes milliseconds; for example, a
                // setting of 30 gives 30000.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxservicepointidletime);
                ServicePointManager.MaxServicePointIdleTime = maxservicepointidletime * 1000;

                // The event is static, so every instance receives every URL change; the handler
                // filters by Test_Plan_Id.
                EventsHandler.OnNavigate_URLChanged += new EventHandler<CommonEventArgs>(EventsHandler_OnNavigate_URLChanged);
            }
            catch (Exception e)
            { Logger4Net.WriteException(e); }
        }

        /// <summary>
        /// Raises no change notification. It must be set before URL-change events arrive for the
        /// filter to match, and Navigate hands it to Init_EdgeBrowser.
        /// </summary>
        public int Test_Plan_Id
        {
            get
            {
                return this._testPlan_Id;
            }

            set
            {
                this._testPlan_Id = value;
            }
        }

        void EventsHandler_OnNavigate_URLChanged(object sender, CommonEventArgs e)
        {
            // The sender must be a boxed int holding the test plan id. The cast is outside the
            // try, so any other sender throws back to whoever raised the event.
            int test_Plan_ID = (int)sender;

            if (test_Plan_ID == this.Test_Plan_Id)
            {
                try
                {
                    // Second phase of a deferred capture: the new address carries the page
                    // parameters, so it is parsed into an entry before the flag is cleared.
                    if (isCaptured)
                    {
                        KeyValCollection kvCollection = HttpWebUtility.ParseUrl(e.Tag.ToString(), true);
                        AddToDashboardCollection(kvCollection);
                        isCaptured = false;
                    }

                    // Url is kept in sync with the browser whether or not a capture happened, so
                    // GoAction reloads the page the user is on.
                    this.Url = e.Tag.ToString();

                    //Setting ControlsEnabled flag true after completion of page Load in EdgeBrowser.
                    this.ControlsEnabled = true;

                }
                catch (Exception exe)
                { Logger4Net.WriteException(exe); }
            }
        }

        /// <summary>
        /// Same capture completion as the URL-change handler, but it reads the address from the
        /// control itself. Controls stay disabled while the entry is added and are re-enabled on
        /// every path that does not throw.
        /// </summary>
        void ContentControl_LoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
                if (isCaptured)
                {
                    //Setting ControlsEnabled flag false while the captured page is being added.
                    this.ControlsEnabled = false;

                    KeyValCollection kvCollection = HttpWebUtility.ParseUrl(this.ContentControl.GetSource().ToString(), true);
                    AddToDashboardCollection(kvCollection);
                    isCaptured = false;

                }

                //Setting ControlsEnabled flag true after completion of page Load in EdgeBrowser.
                this.ControlsEnabled = true;

            }
            catch (Exception exe)
            { Logger4Net.WriteException(exe); }
        }

        /// <summary>
        /// Changes the Silent setting of a WPF WebBrowser's underlying ActiveX control through
        /// reflection; it has no effect on EdgeBrowserControl.
        /// </summary>
        public void HideScriptErrors(System.Windows.Controls.WebBrowser webBrowser, bool hide)
        {
            if (webBrowser != null)
            {
                //if not Internet Explorer return
                FieldInfo fiComWebBrowser = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
                // A missing private field means this WebBrowser has no such COM wrapper, so
                // nothing is changed.
                if (fiComWebBrowser == null)
                    return;

                object objComWebBrowser = fiComWebBrowser.GetValue(webBrowser);
                // The COM object only exists once the control has loaded, so the call is retried
                // from Loaded. Each early call adds one more handler.
                if (objComWebBrowser == null)
                {
                    webBrowser.Loaded += (o, s) => HideScriptErrors(webBrowser, hide); //In case we are to early
                    return;
                }

                // Late-bound set of the IWebBrowser2 Silent property; true suppresses script error
                // dialogs.
                objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
            }
        }

        /// <summary>
        /// Returns the OpenDocument query string, without a leading '?', for BusinessObjects, and
        /// renews the session first if it has expired.
        /// </summary>
        private string GetSAPParameters(StressModel model)
        {
            string url = string.Empty;
            if (model != null)
            {
                // An expired session has its id, cookies and web session cleared on the model's
                // connection before a new id is requested.
                if (!SAPBOServiceContext.Instance.IsSessionAlive(model.BIModel))
                {
                    model.BIModel.SessionId = String.Empty;
                    model.BIModel.Cookie = null;
                    model.BIModel.Additional_cookie = null;
                    model.BIModel.wSession = null;

                    // The new id is written to this.BIModel while the cleared object is
                    // model.BIModel. They are the same object for entries made by
                    // AddToDashboardCollection, which sets BIModel = this.BIModel.
                    BIModel.SessionId = SAPBOServiceContext.Instance.CreateSessionId(model.BIModel);
                }
                if (!string.IsNullOrEmpty(model.SAP_REPORT_CUID))
                {
                    // BI2020 sends the session id as is. SAP4X strips spaces and surrounding
                    // quotes and URL-encodes it; for example "abc+def" with quotes becomes
                    // abc%2bdef. When the SDK type is null or neither of these, url stays empty.
                    if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBI2020)
                        url += "sIDType=CUID&iDocID=" + Uri.EscapeDataString(model.SAP_REPORT_CUID.Trim()) + "&sOutputFormat=&sRefresh=Y&token=" + this.BIModel.SessionId;
                    else if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAP4X)
                        url += "sIDType=CUID&iDocID=" + Uri.EscapeDataString(model.SAP_REPORT_CUID.Trim()) + "&sOutputFormat=&sRefresh=Y&token=" + HttpUtility.UrlEncode(BIModel.SessionId.Trim().Trim('"'));

                }
                else
                {
                    //For handling if report is of type Word\Excel then adding sfrag_DocParams for excel\word
                    string reportid = SAPBOServiceContext.Instance.GetReportID(this.BIModel, model.SAP_REPORT_CUID);

                    // The part of PagePath before the first "--" is the instance id. An empty
                    // PagePath, or one made only of dashes, makes this index throw, and Navigate's
                    // catch logs it.
                    string sap_instance_id = model.PagePath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    string[] id_parts = sap_instance_id.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    // Example: PagePath "123_4--Sales" gives "123_4", which splits into "123" and
                    // "4". A looked-up report id "987" then becomes "987_4".
                    if (id_parts.Count() > 1)
                        reportid = reportid + "_" + id_parts[1];

                    if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBI2020)
                        url += "iDocID=" + reportid + "&sOutputFormat=&sRefresh=Y&token=" + BIModel.SessionId;
                    else if (BIModel.sap_bi_sdk_type != null && BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SAP4X)
                    {
                        string sfrag_DocParams = reportid;
                        // WebI keeps the full id, such as "987_4". Other types send only the part
                        // before the first underscore, "987".
                        if (model.Model_type == BIModelType.WebI)
                            sfrag_DocParams = reportid;
                        else
                        {
                            string[] idParts = reportid.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                            if (idParts.Count() > 0)
                                sfrag_DocParams = idParts[0];
                        }
                        url += "iDocID=" + sfrag_DocParams + "&sOutputFormat=&sRefresh=Y&token=" + HttpUtility.UrlEncode(BIModel.SessionId.Trim().Trim('"'));
                    }
                }
            }
            else
            {
                // With no page entry only the session token is sent.
                url += "token=" + BIModel.SessionId;
            }
            // Removes a single trailing ampersand.
            if (url.EndsWith("&"))
                url = url.Substring(0, url.Length - 1);
            return url;
        }

        /// <summary>
        /// Builds the Cognos viewer query, without a leading '?', including the run action, the
        /// encoded object path and name, and the CAM session and credentials. It renews an expired
        /// session the same way the SAP builder does.
        /// </summary>
        private string GetCognosParameters(StressModel model)
        {
            string url = string.Empty;

            if (model != null)
            {
                if (!CognosServiceContext.Instance.IsSessionAlive(model.BIModel))
                {
                    model.BIModel.SessionId = String.Empty;
                    model.BIModel.Cookie = null;
                    model.BIModel.Additional_cookie = null;
                    model.BIModel.wSession = null;

                    BIModel.SessionId = CognosServiceContext.Instance.CreateSessionId(model.BIModel);
                }
                // Like the SAP builder, the object path is the PagePath text before the first
                // "--".
                string cognos_instance_id = model.PagePath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];

                // WebUtility.UrlEncode turns spaces into '+' and escapes reserved characters, so
                // names and passwords containing '&' or '=' cannot split the query.
                url += "b_action=cognosViewer&ui.action=run&ui.object=" + System.Net.WebUtility.UrlEncode(cognos_instance_id) + "&ui.name=" + System.Net.WebUtility.UrlEncode(model.Name) + "&run.outputFormat=&ui.toolbar=false&ui.header=false&CAM_ID=" + BIModel.SessionId + "&CAMUsername=" + System.Net.WebUtility.UrlEncode(model.BIModel.UserName) + "&CAMPassword=" + System.Net.WebUtility.UrlEncode(model.BIModel.Password);
            }
            else
            {
                // With no page entry only the CAM session and credentials are sent.
                url += "CAM_ID=" + BIModel.SessionId + "&CAMUsername=" + System.Net.WebUtility.UrlEncode(BIModel.UserName) + "&CAMPassword=" + System.Net.WebUtility.UrlEncode(BIModel.Password);
            }

            if (url.EndsWith("&"))
                url = url.Substring(0, url.Length - 1);

            return url;
        }

        /// <summary>
        /// Unlike the other builders, the result starts with '?', and Navigate appends it to the
        /// base URL without an extra ampersand. A null model yields an empty string.
        /// </summary>
        private string GetMicroStrategyParameters(StressModel model)
        {
            string url = string.Empty;

            if (model != null)
            {
                if (!MicroStrategyServiceContext.Instance.IsSessionAlive(model.BIModel))
                {
                    model.BIModel.SessionId = String.Empty;
                    model.BIModel.Cookie = null;
                    model.BIModel.Additional_cookie = null;
                    model.BIModel.wSession = null;

                    BIModel.SessionId = MicroStrategyServiceContext.Instance.CreateSessionId(model.BIModel);
                }

                // The src value depends on whether the connection URL contains "mstrweb", compared
                // in lower case. Reports use reportID and documents use documentID.
                if (this.BIModel.Url.ToLower().Contains("mstrweb"))
                {
                    // Project_Id is HTML-encoded here; the server, port and CUID are inserted as
                    // they are.
                    if (model.Model_type == BIModelType.MICROSTRATEGYREPORT)
                        url = "?server=" + model.BIModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(model.BIModel.Project_Id) + "&port=" + model.BIModel.Port + "&reportID=" + model.SAP_REPORT_CUID + "&evt=4001&src=mstrWeb.4001&showOptionsPage=false";
                    else
                        url = "?server=" + model.BIModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(model.BIModel.Project_Id) + "&port=" + model.BIModel.Port + "&documentID=" + model.SAP_REPORT_CUID + "&evt=2048001&src=mstrWeb.2048001&showOptionsPage=false";
                }
                else
                {
                    if (model.Model_type == BIModelType.MICROSTRATEGYREPORT)
                        url = "?server=" + model.BIModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(model.BIModel.Project_Id) + "&port=" + model.BIModel.Port + "&reportID=" + model.SAP_REPORT_CUID + "&evt=4001&src=Main.aspx.4001&showOptionsPage=false";
                    else
                        url = "?server=" + model.BIModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(model.BIModel.Project_Id) + "&port=" + model.BIModel.Port + "&documentID=" + model.SAP_REPORT_CUID + "&evt=2048001&src=Main.aspx.2048001&showOptionsPage=false";
                }
                // The possibly renewed session id is appended after the branch so both URL styles
                // carry it.
                url += "&usrSmgr=" + BIModel.SessionId;

                // model.Parameters is appended unencoded, so it must already be in query-string
                // form.
                url += "&promptAnswerMode=1&promptsAnswerXML=" + model.Parameters;
            }
            if (url.EndsWith("&"))
                url = url.Substring(0, url.Length - 1);

            return url;
        }

        /// <summary>
        /// Builds the Oracle credential string. It renews no session and does not trim a trailing
        /// ampersand; every non-XMLP result starts with '&amp;'.
        /// </summary>
        private string GetOBIEEParameters(StressModel model)
        {
            string url = String.Empty;

            if (model != null)
            {
                // XMLP reports take id and passwd with no leading ampersand. Uri.EscapeDataString
                // encodes spaces as %20.
                if (model.Model_type == BIModelType.XmlpReport)
                    url = "id=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&passwd=" + Uri.EscapeDataString(BIModel.Password.Trim());
                else
                {
                    // Credentials are added unless the connection is both Selenium-based and set
                    // to custom credentials; in that case only the impersonation user, if any, is
                    // sent.
                    if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                    {
                        url += "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());
                        if (BIModel.IsImpersonate)
                            url += "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                    }
                    else
                    {
                        if (BIModel.IsImpersonate)
                            url += "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                    }
                }
            }
            else
            {
                // With no page entry the same credential rule applies as for non-XMLP pages.
                if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                {
                    url += "&NQUser=" + Uri.EscapeDataString(BIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(BIModel.Password.Trim());
                    if (BIModel.IsImpersonate)
                        url += "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                }
                else
                {
                    if (BIModel.IsImpersonate)
                        url += "&Impersonate=" + Uri.EscapeDataString(BIModel.ImpersonateUserName.Trim());
                }
            }

            return url;
        }

        /// <summary>
        /// Builds "site/workbook/sheet?:refresh=yes" from a stored Tableau path after renewing the
        /// session.
        /// </summary>
        private string GetTableauParameters(StressModel model)
        {
            string url = string.Empty;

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
                if (!string.IsNullOrEmpty(model.PagePath))
                {
                    //handling if pagetype is workbook.
                    string[] report_Path_Parts = model.PagePath.Split(new string[] { "/" }, StringSplitOptions.None);
                    // The site named DEFAULT, compared case-insensitively after trimming, is
                    // treated as no site.
                    string tableau_site = model.BIModel.Bi_namespace_display;
                    if (tableau_site.ToUpper().Trim() == "DEFAULT")
                        tableau_site = string.Empty;

                    string path = string.Empty;
                    // Keeps parts 2 and 4 only. Example: "Sales//Finance/sheets/Overview", as
                    // produced by CaptureAction, splits with empty entries kept into Sales, "",
                    // Finance, sheets, Overview, giving "Finance/Overview".
                    for (int i = 0; i < report_Path_Parts.Length; i++)
                    {
                        if (i == 2)
                            path = report_Path_Parts[i];
                        if (i == 4)
                            path = path + "/" + report_Path_Parts[i];
                    }

                    if (!string.IsNullOrEmpty(path))
                    {
                        // Nothing is added when fewer than three path parts exist, so the result
                        // is then only the site followed by '/'.
                        path = path + "?:refresh=yes";
                    }


                    string prompt_xml = model.Parameters;
                    if (!string.IsNullOrEmpty(prompt_xml))
                    {
                        // Stored parameters are URL-decoded before being appended after '&'.
                        path = path + "&" + HttpUtility.UrlDecode(prompt_xml);
                    }

                    // No site becomes "#", giving for example "#/Finance/Overview?:refresh=yes";
                    // the site Sales gives "Sales/Finance/Overview?:refresh=yes".
                    if (string.IsNullOrEmpty(tableau_site))
                        tableau_site = "#";

                    url = tableau_site + "/" + path + url;
                }
            }
            if (url.EndsWith("&"))
                url = url.Substring(0, url.Length - 1);
            return url;
        }

        /// <summary>
        /// Writes into the current user's WinINet cookie store. A cookie string carrying an expires
        /// attribute is stored persistently rather than for the session only.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
        private static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

        /// <summary>
        /// Assembles the final URL in four steps: vendor builder, base URL plus fragment, join, and
        /// cookie injection. It then initialises and starts the browser. Any exception along the
        /// way is logged and the browser is not started.
        /// </summary>
        public void Navigate()
        {
            try
            {
                bool hide_Script_Errors = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["HideScriptErrors"].ToString(), out hide_Script_Errors);

                // Only the first entry is opened; later entries in the list are not used here.
                StressModel model = DashboardCollection.FirstOrDefault();
                string querystring_parameters = string.Empty;

                string fragment_params = string.Empty;
                // The builder is chosen by this.BIModel's type. Only the BUSINESS_OBJECTS and
                // MICROSTRATEGY branches below put its result into the URL; for SAP, Cognos and
                // Tableau the call also renews an expired session on the connection.
                if (this.BIModel.BI_Type.softwareType == BISoftware.Oracle || this.BIModel.BI_Type.softwareType == BISoftware.Custom)
                    querystring_parameters = GetOBIEEParameters(model);
                else if (this.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    querystring_parameters = GetSAPParameters(model);
                else if (this.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    querystring_parameters = GetCognosParameters(model);
                else if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    querystring_parameters = GetTableauParameters(model);
                else if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    querystring_parameters = GetMicroStrategyParameters(model);

                string tempUrl = string.Empty;


                //Append both BI Credentials and Page Level Parameters
                if(model != null)
                {
                    if(model.BIModel.BI_Type.softwareType == BISoftware.Oracle || model.BIModel.BI_Type.softwareType == BISoftware.Custom)
                    {
                        // Drops the one trailing slash that AddToDashboardCollection appends to
                        // every stored path.
                        tempUrl = model.PagePath.EndsWith("/") ? model.PagePath.Substring(0, model.PagePath.Length - 1) : model.PagePath;
                        if (model.Model_type == BIModelType.DashboardPage)
                        {
                            // Example: path "/shared/Sales" and page "Overview" give
                            // "&PortalPath=%2fshared%2fSales&Page=Overview&Action=Navigate&"
                            // followed by the stored parameters.
                            fragment_params += "&PortalPath=" + HttpUtility.UrlEncode(tempUrl) + "&Page=" + HttpUtility.UrlEncode(model.PageName) + "&Action=" + "Navigate" + "&" + model.Parameters;
                            // The base is the connection URL up to its first '?', plus the token.
                            // Additional_url is used only when the connection is both
                            // Selenium-based and set to custom credentials, the same rule used
                            // throughout this method.
                            if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                                Url = BIModel.Url.Split('?').FirstOrDefault() + urlToken;
                            else
                                Url = BIModel.Additional_url.Split('?').FirstOrDefault() + urlToken;
                        }
                        else if (model.Model_type != BIModelType.XmlpReport)
                        {
                            // Changes the shared field, so later dashboard navigations on this
                            // instance also get ?Answers.
                            urlToken = "?Answers";
                            fragment_params += "&Path=" + HttpUtility.UrlEncode(tempUrl) + "&Action=" + "Navigate" + "&" + model.Parameters;
                            if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                                Url = BIModel.Url.Split('?').FirstOrDefault() + urlToken;
                            else
                                Url = BIModel.Additional_url.Split('?').FirstOrDefault() + urlToken;
                        }
                        else
                        {
                            string report_path = string.Empty;
                            if (model.BIModel.BI_Type.softwareType == BISoftware.Custom)
                                report_path = tempUrl.Trim().TrimStart('/');
                            else
                            {
                                string trimmed_path = tempUrl.Trim().TrimStart('/');
                                // Oracle drops the first path segment. Example:
                                // "/shared/Folder/Report.xdo" becomes "shared/Folder/Report.xdo"
                                // and then "/Folder/Report.xdo". A path with no slash after
                                // trimming makes IndexOf return -1, so Substring throws.
                                report_path = trimmed_path.Substring(trimmed_path.IndexOf('/')).TrimEnd('/');
                            }
                            fragment_params = fragment_params + "&" + model.Parameters;

                            Uri xmlpUri = new Uri(BIModel.Url);
                            if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                                xmlpUri = new Uri(BIModel.Url);
                            else
                                xmlpUri = new Uri(BIModel.Additional_url);

                            // Leading and trailing slashes are removed so the path fits after
                            // "/xmlpserver/".
                            if (!string.IsNullOrEmpty(report_path) && report_path.StartsWith("/"))
                                report_path = report_path.Trim('/');

                            Url = xmlpUri.GetLeftPart(UriPartial.Authority) + "/xmlpserver/" + report_path.TrimStart('/') + "?_xpf=&_xpt=0&_xmode=2&_xdo=" + Uri.EscapeDataString(report_path);
                        }
                        // Removes one trailing ampersand, which stays when model.Parameters is
                        // empty.
                        if (fragment_params.Trim().EndsWith("&"))
                            fragment_params = fragment_params.Substring(0, fragment_params.Length - 1);
                    }
                    else if(model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        fragment_params += "&" + model.Parameters;
                        if (fragment_params.Trim().EndsWith("&"))
                            fragment_params = fragment_params.Substring(0, fragment_params.Length - 1);
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                            Url = BIModel.Url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        else
                            Url = BIModel.Additional_url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                        // The suffix is chosen from BIModel.Url even when the base came from
                        // Additional_url. A URL with neither marker gets no OpenDocument path.
                        if (BIModel.Url.ToUpper().Contains("INFOVIEWAPP"))
                            Url = Url + "OpenDocument/opendoc/openDocument.jsp";
                        else if (BIModel.Url.ToUpper().Contains("BOE"))
                            Url = Url + "BOE/OpenDocument/opendoc/openDocument.jsp";
                        // The builder's result becomes the real query; the fragment is appended
                        // after it with '&' further down.
                        Url = Url + "?" + querystring_parameters;

                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {

                        // Prompts are fetched for the object path before the first "--", and the
                        // stored parameters are matched against them. When no prompts come back,
                        // the fragment stays empty.
                        string cognos_instance_id = model.PagePath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        string cognos_prompt = CognosServiceContext.Instance.GetReportPrompts(model.BIModel, cognos_instance_id, "PDF", model.SAP_REPORT_CUID, model.TimeOut);
                        if (!string.IsNullOrEmpty(cognos_prompt))
                            fragment_params = fragment_params + "&" + CognosServiceContext.Instance.ExtractPromptsFORURL(model.Parameters, cognos_prompt);

                        if (fragment_params.Trim().EndsWith("&"))
                            fragment_params = fragment_params.Substring(0, fragment_params.Length - 1);
                        // Cognos always uses the connection URL here, regardless of the Selenium
                        // or custom-credential settings.
                        Url = BIModel.Url;

                    }

                    else if (model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        fragment_params = fragment_params + "&" + model.Parameters;

                        if (fragment_params.Trim().EndsWith("&"))
                            fragment_params = fragment_params.Substring(0, fragment_params.Length - 1);
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                            Url = BIModel.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        else
                            Url = BIModel.Additional_url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    }
                    else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // The builder's '?'-prefixed query is used as the fragment itself and
                        // appended to the connection URL.
                        fragment_params = querystring_parameters;
                        if (fragment_params.Trim().EndsWith("&"))
                            fragment_params = fragment_params.Substring(0, fragment_params.Length - 1);
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                            Url = BIModel.Url;
                        else
                            Url = BIModel.Additional_url;
                    }
                }
                else
                {
                    // With no entry only Oracle, Tableau and the three vendors below set Url. A
                    // Custom connection keeps whatever Url held before.
                    if (BIModel.BI_Type.softwareType == BISoftware.Oracle)
                    {
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                            Url = BIModel.Url.Split('?').FirstOrDefault() + urlToken;
                        else
                            Url = BIModel.Additional_url.Split('?').FirstOrDefault() + urlToken;
                    }
                    else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        Uri myUri = new Uri(BIModel.Url);
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                            myUri = new Uri(BIModel.Url);
                        else
                            myUri = new Uri(BIModel.Additional_url);

                        string tableau_site = BIModel.Bi_namespace_display;
                        if (tableau_site.ToUpper().Trim() == "DEFAULT")
                            tableau_site = string.Empty;

                        string local_url = myUri.Scheme + Uri.SchemeDelimiter + myUri.Host;
                        if (string.IsNullOrEmpty(tableau_site))
                            tableau_site = "/#/home";
                        else
                            tableau_site = "/#/site/" + tableau_site + "/home";
                        Url = local_url + tableau_site;

                    }
                    else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS || BIModel.BI_Type.softwareType == BISoftware.COGNOS || BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                            Url = BIModel.Url;
                        else
                            Url = BIModel.Additional_url;
                    }
                }

                // A fragment starting with '&' is appended as is. Otherwise one is inserted,
                // except for MicroStrategy whose fragment starts with '?'. An empty fragment
                // leaves a trailing '&' that the Trim below removes.
                if (!fragment_params.Trim().StartsWith("&"))
                {
                    if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        Url = Url + fragment_params;
                    else
                        Url = Url + "&" + fragment_params;
                }
                else
                    Url = Url + fragment_params;

                try
                {
                    // Strips ampersands from both ends of the whole URL.
                    Url = Url.Trim('&');
                    querystring_parameters = querystring_parameters.Trim('&');
                }
                catch { }

                // Browser cookies are cleared before the connection's cookies are written back, so
                // sessions from earlier connections are not reused.
                Cookie_Container.ClearWebBrowserCookies();
                

                // Uppercased list of names to skip. Matching is by substring: a setting of
                // "JSESSIONID,TOKEN" also skips a cookie named SESSION.
                string cookie_Skip_txt = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();

                string addtional_headers = ConfigSharedData.Instance.ConfigSettings["AdditionalHeadersForBrowserEmulation"].ToString(); 

                // Only Oracle, Tableau and MicroStrategy connections get cookies copied into
                // WinINet.
                if (this.BIModel.BI_Type.softwareType == BISoftware.Oracle || this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    if (this.BIModel.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        // The SiteMinder cookies are created first, and those matching
                        // Additional_url are then stored under the main connection URL.
                        Cookie_Container.CreateSiteMinderCookie(this.BIModel, true);

                        foreach (System.Net.Cookie c in BIModel.Additional_cookie.GetCookies(new System.Uri(BIModel.Additional_url)))
                        {
                            if (cookie_Skip_txt.Contains(c.Name.ToUpper().ToString().Trim()))
                                continue;

                            // The far-future expires attribute makes WinINet keep the cookie
                            // across sessions.
                            InternetSetCookie(this.BIModel.Url, null, c.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");

                        }
                    }
                    else if (BIModel.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        // After the browser-based cookies are created, those in Additional_cookie
                        // are copied. When Additional_url differs from Url, ignoring case and
                        // outer spaces, cookies matching each address are stored under that same
                        // address.
                        Cookie_Container.CreateBrowserBasedCookie(this.BIModel);

                        if (this.BIModel.Additional_cookie != null && this.BIModel.Additional_cookie.Count > 0)
                        {
                            // Equal URLs, or an empty Additional_url, fall to the single loop
                            // below so cookies are not written twice.
                            if (!string.IsNullOrEmpty(this.BIModel.Additional_url) && this.BIModel.Url.Trim().ToLower() != this.BIModel.Additional_url.Trim().ToLower())
                            {
                                foreach (System.Net.Cookie c in this.BIModel.Additional_cookie.GetCookies(new System.Uri(this.BIModel.Additional_url)))
                                {
                                    if (cookie_Skip_txt.Contains(c.Name.ToUpper().ToString().Trim()))
                                        continue;

                                    InternetSetCookie(this.BIModel.Additional_url, null, c.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }

                                foreach (System.Net.Cookie c in this.BIModel.Additional_cookie.GetCookies(new System.Uri(this.BIModel.Url)))
                                {
                                    if (cookie_Skip_txt.Contains(c.Name.ToUpper().ToString().Trim()))
                                        continue;

                                    InternetSetCookie(this.BIModel.Url, null, c.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }
                            else
                            {
                                foreach (System.Net.Cookie c in this.BIModel.Additional_cookie.GetCookies(new System.Uri(this.BIModel.Url)))
                                {
                                    if (cookie_Skip_txt.Contains(c.Name.ToUpper().ToString().Trim()))
                                        continue;

                                    InternetSetCookie(this.BIModel.Url, null, c.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }

                        }
                    }
                      else if (this.BIModel.BI_Conn_Type == BIConnectionType.Selenium || this.BIModel.BI_Conn_Type == BIConnectionType.HYBRID_CON)
                    {
                        // Runs or checks the Selenium login before copying cookies. logon_Time is
                        // filled by reference and not used afterwards.
                        double logon_Time = 0;
                        Cookie_Container.CheckSeleniumConnection(this.BIModel, ref logon_Time, true, false, false);
                        if (this.BIModel.Additional_cookie != null && this.BIModel.Additional_cookie.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(this.BIModel.Additional_url) && this.BIModel.Url.Trim().ToLower() != this.BIModel.Additional_url.Trim().ToLower())
                            {
                                foreach (System.Net.Cookie c in this.BIModel.Additional_cookie.GetCookies(new System.Uri(this.BIModel.Additional_url)))
                                {
                                    if (cookie_Skip_txt.Contains(c.Name.ToUpper().ToString().Trim()))
                                        continue;

                                    InternetSetCookie(this.BIModel.Additional_url, null, c.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }

                                foreach (System.Net.Cookie c in this.BIModel.Additional_cookie.GetCookies(new System.Uri(this.BIModel.Url)))
                                {
                                    if (cookie_Skip_txt.Contains(c.Name.ToUpper().ToString().Trim()))
                                        continue;

                                    InternetSetCookie(this.BIModel.Url, null, c.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }
                            else
                            {
                                foreach (System.Net.Cookie c in this.BIModel.Additional_cookie.GetCookies(new System.Uri(this.BIModel.Url)))
                                {
                                    if (cookie_Skip_txt.Contains(c.Name.ToUpper().ToString().Trim()))
                                        continue;

                                    InternetSetCookie(this.BIModel.Url, null, c.ToString() + "; expires = Sun, 01-Jan-2099 00:00:00 GMT");
                                }
                            }

                        }
                    }
                }

                // Hands the final URL, a fresh GUID, the connection's cookie list and Test_Plan_Id
                // to the browser, then enables the controls before navigation starts.
                this.ContentControl.Init_EdgeBrowser(Url, Url, Guid.NewGuid().ToString(), BIModel.GetCookiesList(), Test_Plan_Id, true);

                this.ControlsEnabled = true;

                this.ContentControl.Navigate(Url);
                this.ContentControl.Navigate(Url);
            }
            catch (Exception e)
            {
                // Missing path parts, bad URIs and a null BIModel all end here. They are logged
                // only, and ControlsEnabled keeps its previous value.
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// Captures the page currently shown as a new DashboardCollection entry. How it does this
        /// depends on the vendor, and unsupported vendors get an alert.
        /// </summary>
        private void CaptureAction(object item)
        {
            try
            {
                object result;
                if (BIModel.BI_Type.softwareType == BISoftware.Oracle)
                {
                    // Oracle 11g cannot return the page URL at once. The script is run, and
                    // isCaptured makes the next URL change or load completion add the entry. A
                    // null script result throws on ToString and reaches the general catch.
                    if (BIModel.ModelVersion == BIModelVersion.Eleven_G)
                    {
                       result  = this.ContentControl.ExecuteJavaScript("SetHint();").ToString();
                        isCaptured = true;
                    }
                    else
                    {
                         // Other Oracle versions return the page URL from the script, which is
                         // parsed into an entry straight away.
                         result = this.ContentControl.ExecuteJavaScript("GetPURL();");

                        if (result != null)
                        {
                            KeyValCollection kvCollection = HttpWebUtility.ParseUrl(result.ToString(), true);
                            AddToDashboardCollection(kvCollection);

                        }
                        else
                            Logger4Net.Write(LogLevel.Error, "Captured results are empty.");
                    }
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    KeyValCollection kvCollection = new KeyValCollection();
                     result = this.ContentControl.GetSource().ToString();
                    string[] reports_Parts = result.ToString().Split(new string[] { "views" }, StringSplitOptions.RemoveEmptyEntries);
                    if (reports_Parts.Length > 1)
                    {
                        string report_File_Path = reports_Parts[1].Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        if (!report_File_Path.Contains("/sheets/"))
                        {
                            // Inserts "sheets" after the first segment: "/Finance/Overview"
                            // becomes "/Finance/sheets/Overview".
                            report_File_Path = "/" + ReplaceFirst(report_File_Path.TrimStart('/'), "/", "/sheets/");
                        }
                        // Prefixes the site, giving for example "Sales//Finance/sheets/Overview".
                        // This is the shape whose parts 2 and 4 GetTableauParameters reads.
                        report_File_Path = BIModel.Bi_namespace_display + "/" + report_File_Path.TrimEnd('/').TrimEnd('\\');
                        string name = string.Empty;
                        try
                        {
                            // The last segment, "Overview", becomes the page name. If this fails
                            // the entry is added without a Page key.
                            name = Path.GetFileName(report_File_Path);
                            kvCollection.Add(new KeyVal { Key = "Page", Value = name });

                        }
                        catch { }
                        kvCollection.Add(new KeyVal { Key = "PortalPath", Value = report_File_Path});

                        AddToDashboardCollection(kvCollection);
                    }
                    else
                    {
                        // An address without "views" is not a view page, so only an error is
                        // logged.
                        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                        {
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1065").ToString());
                        }));
                    }

                }
                else
                {
                    // Only Oracle and Tableau support capture; any other vendor gets an alert and
                    // a log entry.
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV370").ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV370").ToString());

                    }));
                }
            }
            catch (COMException comException)
            {
                // DISP_E_UNKNOWNNAME means the page has no such script function; that gets an
                // alert. COM errors with any other message end here with no log or alert.
                if (comException.Message.Contains("DISP_E_UNKNOWNNAME"))
                {
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        Logger4Net.WriteException(comException);
                        RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV040").ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV040").ToString());

                    }));
                }
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                }));
            }
            // Raised on every path, including failures, so bindings re-read the list.
            this.OnPropertyChanged(() => this.DashboardCollection);
        }

        /// <summary>
        /// Replaces only the first occurrence. Example: "Finance/Overview" with "/" → "/sheets/"
        /// gives "Finance/sheets/Overview", and text without the search string is returned
        /// unchanged.
        /// </summary>
        public string ReplaceFirst(string text, string search, string replace)
        {
            var pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        public void AddToDashboardCollection(KeyValCollection kvCollection)
        {
            try
            {
                string obiee_NameSpace = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                // Keys are compared in lower case after trimming, and the first match wins. A
                // missing PortalPath gives "/" because null concatenates as empty. The trailing
                // slash added here is what Navigate strips for Oracle.
                var report_Path = kvCollection.Where(k => k.Key.ToLower().Trim() == "portalpath").Select(k => k.Value).FirstOrDefault() + "/";
                var report_Name = kvCollection.Where(k => k.Key.ToLower().Trim() == "page").Select(k => k.Value).FirstOrDefault();

                if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // Tableau paths keep no trailing slash or backslash.
                    report_Path = report_Path.TrimEnd('/').TrimEnd('\\');
                }
                // Every captured entry is a DashboardPage shown as Html and shares this view
                // model's connection object, which the builders rely on when renewing sessions.
                StressModel model = new StressModel() { PageName = report_Name, PagePath = report_Path, BIModel = this.BIModel, Parameters = kvCollection.DashboardParameters, Model_type = BIModelType.DashboardPage };
                model.SelectedFormat = "Html";
                DashboardCollection.Add(model);
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV266").ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                }));
            }
        }

        private void AddAction(object item)
        {
            // The true sender tells the subscriber to keep the captured entries.
            Close(true);
        }

        private void DeleteUrlAction(object item)
        {
            try
            {
                // Only StressModel items are removed; anything else is ignored without notice.
                if (item is StressModel)
                {
                    DashboardCollection.Remove((StressModel)item);
                    this.OnPropertyChanged(() => this.DashboardCollection);
                }
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });

                }));
            }
        }

        private void CloseAction(object item)
        {
            // The false sender tells the subscriber the dialog was closed without adding.
            Close(false);
        }

        private void Close(bool flag)
        {
            try
            {
                // Copied to a local so a handler removed on another thread between the null check
                // and the call cannot cause a null invocation.
                EventHandler tempRequest = RequestCloseEvent;
                if (tempRequest != null)
                {
                    // The flag is passed boxed as the sender, not in the event arguments.
                    tempRequest(flag, EventArgs.Empty);
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }
        }

    }
}
