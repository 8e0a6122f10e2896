/*
 * Obtains and refreshes Power BI access tokens for connection models, generates report embed
 * tokens through the Power BI REST client, and checks browser-based sessions by their cookies. A
 * single shared instance holds one ADAL authentication context, and its token cache is serialized
 * onto each model after sign-in. ValidatePowerBiRestApi and GetAuthTokenUser sign a model in.
 * Get_Embed_Token and its identity variant check IsTokenAlive and call Get_Token before calling
 * the API. Token state lives on the BIModel passed in and on the matching connection in the tree,
 * which UpDateExistingModel copies back and persists.
 */
namespace Selvivik.Data
{
    #region Library Import

    using Npgsql;

    using Selvivik.Common;
    using Selvivik.Common.Logging;
    using LogLevel = Selvivik.Common.Logging.LogLevel;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Events;
    using Selvivik.Common.Helper;
    using Selvivik.Common.Data;
    using static Selvivik.Common.DelegateFactory;
    using Telerik.Windows.Controls;
    using Selvivik.Entities;
    using System;
    using System.Linq;
    using Newtonsoft.Json;
    using System.Net;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Management;
    using System.Data;
    using System.Text.RegularExpressions;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Xml.XPath;
    using System.Xml.Serialization;
    using System.Threading;
    using System.Net.Sockets;
    using System.Net.NetworkInformation;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Selvivik.Controls.EdgeBrowser.Views;
    using System.Diagnostics;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using Microsoft.IdentityModel.Clients.ActiveDirectory;
    using System.Threading.Tasks;
    using System.Windows.Threading;
    using Microsoft.PowerBI.Api;
    using Microsoft.PowerBI.Api.Models;
    using Microsoft.Rest;
    using System.Security;
    using System.Reflection;
    using Selvivik.Controls.HeadlessBrowser;

    #endregion

    public partial class PowerBIServiceContext : IViewModel
    {
        /// <summary>
        /// Safety margin in minutes: a token counts as alive only if it expires more than this long
        /// after now, so it is replaced before it can lapse in the middle of a request.
        /// </summary>
        Int32 BUffer_Minutes_Access_Token = 10;
        private string AccessToken = "";
        /// <summary>
        /// Shared ADAL context: every sign-in on this instance adds to the same token cache. Its
        /// serialized form is copied onto whichever model has just signed in, so that stored cache
        /// can include entries from earlier models.
        /// </summary>
        private AuthenticationContext authContext = new AuthenticationContext(AuthorityURL, new TokenCache());
        /// <summary>
        /// Table of tree node kinds matched by Signature, giving each kind its display type, icon,
        /// whether it has children and its BIModelType; the private constructor fills it once.
        /// </summary>
        public List<BILookup> BiLookup
        {
            get
            {
                return this._biLookup;
            }
            set
            {
                this._biLookup = value;
            }
        }

        List<BILookup> _biLookup = new List<BILookup>();
        private static PowerBIServiceContext instance;

        /// <summary>
        /// Lazily created singleton: the constructor is private, so this is the only way to get an
        /// instance, and the first access builds the lookup table.
        /// </summary>
        public static PowerBIServiceContext Instance
        {
            get
            {
                if ((instance == null))
                {
                    instance = new PowerBIServiceContext();
                }

                return instance;
            }
        }

        /// <summary>
        /// Browser processes keyed by a new GUID string. Login_Authenticate adds one per sign-in,
        /// disposes it and sets the value to null, which leaves the key in place.
        /// </summary>
        public Dictionary<string, BrowserProcess> pools = new Dictionary<string, BrowserProcess>();

        private EventHandler<CommonEventArgs> commonEventHandler;

        [JsonIgnore]
        private EdgeBrowserControl _browserControl;

        /// <summary>
        /// Get_Token sets this to null, and GetTokenLoginInteractive refuses a LoginPage sign-in
        /// while it is null.
        /// </summary>
        public PostMessageDelegate PostCallBack;

        private PowerBIServiceContext()
        {
            // Signature is the lookup key. Dataset and Dataflow both map to DataSets, and the
            // embed-token methods look up the "project" entry.
            _biLookup.Add(new BILookup() { Signature = string.Empty, Type = "Groups", HasChild = true, Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png", ModelType = BIModelType.WorkSpace });
            _biLookup.Add(new BILookup() { Signature = "project", Type = "Folder", HasChild = true, Image = "/Selvivik.ResourceManager;component/Images/Group.png", ModelType = BIModelType.WorkSpace });
            _biLookup.Add(new BILookup() { Signature = "Page", Type = "Report", HasChild = true, Image = "/Selvivik.ResourceManager;component/Images/ReportPage.png", ModelType = BIModelType.Report });
            _biLookup.Add(new BILookup() { Signature = "Dashboard", Type = "Groups", HasChild = true, Image = "/Selvivik.Controls;component/Resources/Icons/DashboardPage.gif", ModelType = BIModelType.Dashboards });
            _biLookup.Add(new BILookup() { Signature = "Dataset", Type = "Groups", HasChild = true, Image = "/Selvivik.Controls;component/Resources/Icons/datamodel.png", ModelType = BIModelType.DataSets });
            _biLookup.Add(new BILookup() { Signature = "Dataflow", Type = "Groups", HasChild = true, Image = "/Selvivik.Controls;component/Resources/Icons/DashboardPage.gif", ModelType = BIModelType.DataSets });
            _biLookup.Add(new BILookup() { Signature = "Report", Type = "Groups", HasChild = true, Image = "/Selvivik.ResourceManager;component/Images/report.png", ModelType = BIModelType.WorkSpace });
            _biLookup.Add(new BILookup() { Signature = "PaginatedReport", Type = "PaginatedReport", HasChild = false, Image = "/Selvivik.ResourceManager;component/Images/PaginatedReport.png", ModelType = BIModelType.PaginatedReports });
            _biLookup.Add(new BILookup() { Signature = "Dashboard Page", Type = "Dashboard", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/Report.png", ModelType = BIModelType.Dashboard });
            _biLookup.Add(new BILookup() { Signature = "Visual", Type = "Visual", HasChild = false, Image = "/Selvivik.Controls;component/Resources/Icons/Report.png", ModelType = BIModelType.Visuals });
            _biLookup.Add(new BILookup() { Signature = "Bookmark", Type = "Bookmark", HasChild = false, Image = "/Selvivik.ResourceManager;component/Images/Bookmark.png", ModelType = BIModelType.Bookmarks });
        }
        /// <summary>
        /// Returns "Success" when the browser session for the model carries a workgroup_session_id
        /// cookie and an empty string otherwise, reporting failures through exception_message.
        /// Nothing is checked unless CheckOBIEESession parses as true in the configuration.
        /// </summary>
        public string CreateSeleniumSession(BIModel model, ref string exception_message)
        {
            string SessionID = string.Empty;
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Entry:", System.Reflection.MethodBase.GetCurrentMethod().Name));
            try
            {

                Logger4Net.Write(LogLevel.Info, "Creating Session ID for : " + model.ActualUserName);
                bool checkOBIEESession = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkOBIEESession);
                if (checkOBIEESession)
                {
                    var CookieSessionRefreshInterval = 0;
                    // The interval is in seconds and falls back to 0 when the setting does not
                    // parse, and with 0 any existing session counts as expired. Example: with an
                    // interval of 600, a session created at 10:00 and checked at 10:10 gives 10:10
                    // <= 10:10, so it is cleared.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out CookieSessionRefreshInterval);
                    if (!String.IsNullOrEmpty(model.SessionId))
                    {
                        if (model.CookieSession_CreatedTime.AddSeconds(CookieSessionRefreshInterval) <= DateTime.Now)
                        {
                            // Clears the id, the cookies and the session object so that no expired
                            // state is reused, and restarts the interval from now.
                            model.SessionId = string.Empty;
                            model.Cookie = null;
                            model.Additional_cookie = null;
                            model.wSession = null;
                            Logger4Net.Write(LogLevel.Info, string.Format("Powerbi Session exists but expired(refresh interval).Generating Powerbi Session for - Connection: {0} - User: {1}", model.Name, model.ActualUserName));
                            model.CookieSession_CreatedTime = System.DateTime.Now;
                        }
                    }

                    double commonTimeout = 0;
                    int value2 = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out value2);
                    
                    // Only the Selenium Edge and Chrome connection types are checked; any other
                    // type returns an empty string without setting exception_message.
                    if (model.BI_Conn_Type == BIConnectionType.SeleniumEdge || model.BI_Conn_Type == BIConnectionType.SeleniumChrome)
                    {
                        Cookie_Container.CheckSeleniumConnection(model, true, ref commonTimeout);
                        if (model.Additional_cookie != null)
                        {
                            // Cookies are parsed against the scheme of the model URL, and finding
                            // workgroup_session_id among them is the only success test.
                            CookieCollection additional_pageCookieCollection = XmlHelper.GetCookies(model.Additional_cookie, new Uri(model.Url).Scheme);
                            foreach (Cookie cook in additional_pageCookieCollection)
                            {
                                if (cook.Name == "workgroup_session_id")
                                {
                                    SessionID = "Success";
                                }
                            }
                            // An earlier message is kept rather than replaced by the generic login
                            // failure.
                            if (string.IsNullOrEmpty(SessionID) && string.IsNullOrEmpty(exception_message))
                            {
                                exception_message = String.Format("Failed to create Session for user ' {0} '. Unable to login.", model.ActualUserName);
                            }
                        }
                    }
                }
            }
            catch (System.Web.Services.Protocols.SoapException SoapEx)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                exception_message = SoapEx.Message;

                // The SOAP fault is logged in two forms, each inside its own try, so a failure
                // while formatting one neither stops the other nor escapes the method.
                SoapExceptionHelper error = new SoapExceptionHelper(SoapEx);
                try
                {
                    Logger4Net.Write(LogLevel.Fatal, SoapExceptionHelper.ConvertToString(SoapEx));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Fatal, error.ToString());
                }
                catch { }

            }
            catch (System.Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                exception_message = ex.Message;
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Exit:", System.Reflection.MethodBase.GetCurrentMethod().Name));

            return SessionID;
        }
        /// <summary>
        /// Returns true only when the token expires more than BUffer_Minutes_Access_Token minutes
        /// from now.
        /// </summary>
        public bool IsTokenAlive(BIModel model)
        {
            // Reads expiry from the matching tree entry, not from the passed model, so a copy
            // whose ExpiresOn is newer still counts as stale. A connection not in the tree (an
            // unsaved one being tested) is judged by its own expiry.
            BIModel mm = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == model.Id).FirstOrDefault() ?? model;

            // Example: at 10:00 with the 10-minute margin, an ExpiresOn of 10:15 is alive, while
            // 10:08 is not and leads callers to fetch a new token.
            if (mm.ExpiresOn > DateTime.Now.AddMinutes(BUffer_Minutes_Access_Token))
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Same margin test as IsTokenAlive, but applied to the passed model only, without looking
        /// up its tree entry.
        /// </summary>
        public bool IsTokenAliveStress(BIModel model)
        {
            if (model.ExpiresOn > DateTime.Now.AddMinutes(BUffer_Minutes_Access_Token))
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Signs in according to Auth_Type. On the user-password and interactive paths it writes
        /// the access token, the serialized cache and the local expiry onto the model and returns
        /// an empty string. The saved-credential path returns the text from Get_Token. Any failure
        /// clears the token, the expiry and Is_AD_Generated on the model and is rethrown.
        /// </summary>
        public async Task<string> GetAuthTokenUser(BIModel model)
        {
            string result = string.Empty;
            AuthenticationResult R = null;
            try
            {
                switch (model.Auth_Type)
                {
                    case AuthType.UserNamePwd:
                        
                        try
                        {                            
                            // Non-interactive sign-in with the stored user name and password
                            // against the model's resource URL and client id.
                            R = await authContext.AcquireTokenAsync(model.ResourceUrl, model.ClientId, new UserPasswordCredential(model.ActualUserName, model.ActualPassword));
                            model.AccessToken = R.AccessToken;
                            model.TokenCache = authContext.TokenCache.Serialize();
                            model.ExpiresOn = R.ExpiresOn.LocalDateTime;
                        }
                        catch (Exception ex)
                        {
                            model.Token_Duration = 0;
                            model.AccessToken = string.Empty;
                            model.ExpiresOn = System.DateTime.Now;
                            model.Is_AD_Generated = false;

                            throw ex;
                        }
                        break;
                    case AuthType.UserCredentialsSaved:
                        try
                        {
                            // Treats the saved credential as an app registration, using the client
                            // id as the app key and the password as the client secret. Auth_Type
                            // stays changed on the model, so a later call with this model no
                            // longer takes this branch.
                            model.AppKey = model.ClientId;
                            model.ClientSecret = model.ActualPassword;
                            model.Auth_Type = AuthType.ServicePrincipal;
                            result = await Get_Token(model);
                            // Only these two exact failure texts trigger a second attempt as
                            // AdminConsent; any other result, including a different error text, is
                            // returned unchanged.
                            if (result == "Failed to login user " + (model.ActualUserName + (". Either username or password are wrong. \nPlease check."))
                                || result == string.Format("Failed to login user {0}.An application needs access to a service in your Azure AD tenant. This can be done by a tenant administrator on your behalf using the \"make_user_read_access\" PowerShell command", model.ActualUserName))
                            {
                                model.Auth_Type = AuthType.AdminConsent;
                                result = await Get_Token(model);
                            }
                        }
                        catch (Exception ex)
                        {
                            model.Token_Duration = 0;
                            model.AccessToken = string.Empty;
                            model.ExpiresOn = System.DateTime.Now;
                            model.Is_AD_Generated = false;
                            throw ex;
                        }
                        break;
                    default:
                        // Any other Auth_Type opens the ADAL sign-in prompt, and
                        // PromptBehavior.Always asks the user every time even when a cached token
                        // exists.
                        R = await authContext.AcquireTokenAsync(model.ResourceUrl, model.ClientId, new Uri(RedirectURL), new PlatformParameters(PromptBehavior.Always));
                        model.AccessToken = R.AccessToken;
                        model.TokenCache = authContext.TokenCache.Serialize();
                        model.ExpiresOn = R.ExpiresOn.LocalDateTime;
                        break;
                } 
            }
            catch (Exception ex)
            {
                model.Token_Duration = 0;
                model.AccessToken = string.Empty;
                model.ExpiresOn = System.DateTime.Now;
                model.Is_AD_Generated = false;

                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Interactive ADAL sign-in that stores the token, cache and expiry on the model. For a
        /// LoginPage model with no PostCallBack it only sets ErrorMessage and returns. Because
        /// Get_Token clears PostCallBack, this happens after any Get_Token call until the callback
        /// is assigned again.
        /// </summary>
        public async Task GetTokenLoginInteractive(BIModel model)
        {
            try
            {
                if (model.Auth_Type == AuthType.LoginPage && this.PostCallBack == null)
                {
                    model.ErrorMessage = string.Format("{0 }{1}{2}", "Power BI ", "Dashboard", " will hung while Interactive Login with AD Credential/Saved Credential");
                    return;
                }
                var R = await authContext.AcquireTokenAsync(model.ResourceUrl, model.ClientId, new Uri(RedirectURL), new PlatformParameters(PromptBehavior.Always));
                model.AccessToken = R.AccessToken;
                model.TokenCache = authContext.TokenCache.Serialize();
                model.ExpiresOn = R.ExpiresOn.LocalDateTime;
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Always completes with an empty string; the method contains no await.
        /// </summary>
        public async Task<string> GetTokenUserLoginSavedCredential(BIModel model)
        {
            return string.Empty;
        }

        /// <summary>
        /// Signs in through an embedded browser and returns an authorization code on success, or
        /// otherwise the last text read from the page's localStorage. Throws if the browser control
        /// is disposed during the wait.
        /// </summary>
        private async Task<string> Login_Authenticate(BIModel model)
        {
            string tokendata = String.Empty;
            WPFControl _wpfControl=null;
            try
            {
                // The control is created on the UI dispatcher and starts loading the login page
                // there; the timer and the loop below read from it.
                ApplicationDispatcher.Instance.Dispatch((Action)(() =>
                {
                    try
                    {
                        _wpfControl = new WPFControl();
                        _wpfControl.NewWindow += _wpfControl_NewWindow;
                        _wpfControl.LoadPowerBILogin(BILoginType.PowerBI, false, model.ActualUserName, model.Password, model.ResourceUrl, model.ClientId, "");
                    }
                    catch (Exception ex)
                    {
                        if (_wpfControl != null) _wpfControl.Dispose();
                        throw ex;
                    }
                }));
                TimerCallback callback = null;
                int i = 0;
                if (callback == null)
                {
                    // Each tick counts one attempt and reads localStorage from the page. A script
                    // error disposes the control, which ends the wait loop below.
                    callback = delegate(object state)
                    {
                        try
                        {
                            i++;
                            tokendata = _wpfControl.RunScript("localStorage");
                        }
                        catch (Exception ex)
                        {
                            if (_wpfControl != null) _wpfControl.Dispose();
                            Logger4Net.WriteException(ex);
                        }
                    };
                }
                // First read after 3 seconds, then every 3 seconds.
                Timer t = new Timer(callback, null, 3000, 3000);
                // Keeps waiting while nothing has been read, or while the text starts with OK but
                // has no accessToken and none of the listed error markers. It stops after 20
                // ticks, when the control is disposed, or on a form submission timeout. Example:
                // ticks every 3 seconds reach 20 after about 60 seconds, and this loop checks
                // every 5 seconds.
                while ((((tokendata == string.Empty) || ((tokendata.Length > 2) && (tokendata.Substring(0, 2) == "OK") && !tokendata.Contains("accessToken") && !tokendata.Contains("waitXMLHTTPRequest timeout") && !tokendata.Contains("Exception thrown and not caught") && !tokendata.Contains("Object reference not set to an instance of an object"))) && ((i < 20) && !_wpfControl.IsWpfControlDisposed)) && (tokendata != "waitFormSubmission timeout"))
                {
                    Thread.Sleep(5000);
                }
                // Stopping the timer here means no new tick starts while the result is being
                // judged.
                t.Dispose();
                if (_wpfControl.IsWpfControlDisposed)
                {
                    throw new Exception("Power BI Service Could not Login");
                }
                // Success needs text that begins with OK, contains accessToken and has no XMLHTTP
                // timeout marker; otherwise the raw text is returned.
                if ((((tokendata != string.Empty) && (tokendata.Length > 2)) && ((tokendata.Substring(0, 2) == "OK") && tokendata.Contains("accessToken"))) && !tokendata.Contains("waitXMLHTTPRequest timeout"))
                {
                    ApplicationDispatcher.Instance.Dispatch((Action)(() =>
                    {
                        Logger4Net.Write(LogLevel.Info, "Power BI Service SignIn Completed");
                        _wpfControl.LoadPowerBIAzure();
                    }));
                    var guid = Guid.NewGuid();
                    // A separate Chrome browser process under a fresh GUID key exchanges the
                    // user's credentials for an authorization code and a refresh token.
                    this.pools.Add(guid.ToString(), new BrowserProcess(BIConnectionType.SeleniumChrome));

                    var res = this.pools[guid.ToString()].GetAuthorizationCode(model.ActualUserName, model.Password, model.Authority, model.ResourceUrl, model.ClientId);

                    // From here on, tokendata holds the authorization code, which becomes the
                    // return value, and the refresh token goes onto the model.
                    tokendata = res.code;
                    model.RefreshToken = res.refresh_token;
                    this.pools[guid.ToString()].Dispose();
                    // The disposed process is replaced by null, so pool entries from earlier
                    // sign-ins remain with null values.
                    this.pools[guid.ToString()] = null;

                    // The signed-in user's token is taken through the token cache and put on the
                    // connection in the tree, whose expiry IsTokenAlive reads.
                    await Get_Token(model);
                    UpDateExistingModel(model);
                }

                // The control is disposed on the UI dispatcher whether or not sign-in succeeded.
                ApplicationDispatcher.Instance.Dispatch((Action)(() =>
                {
                    if (_wpfControl != null) _wpfControl.Dispose();
                }));

                return tokendata;
            }
            catch (Exception exception)
            {
                if (_wpfControl != null) _wpfControl.Dispose();
                throw exception;
            }
        }

        /// <summary>
        /// Returns the model's current token when it is alive and matches PreviousAccessToken, and
        /// otherwise a token from the PowerBIAccessTokenCache singleton. There is no await inside,
        /// so the method runs to completion on the caller's thread, including the blocking Wait
        /// below.
        /// </summary>
        public async Task<string> Get_Token(BIModel model)
        {
            // Clears PostCallBack and Is_AD_Generated on every call, before any check.
            this.PostCallBack = null; model.Is_AD_Generated = false;
            string str;
            try
            {
                str = model.AccessToken;
                // A token that differs from PreviousAccessToken is fetched again even when its
                // expiry is still outside the margin.
                if (!IsTokenAlive(model) || (model.PreviousAccessToken != model.AccessToken))
                {
                    Task<string> task = Selvivik.PI.PowerBIAccessTokenCache.PowerBIToken.Instance.GetTokenAsync(model);
                    task.Wait();
                    str = task.Result;
                }
            }
            catch (AdalException exception)
            {
                // The token fields on the model are reset on the UI dispatcher, and an ExpiresOn
                // of now falls inside the margin, so the failed token is not treated as alive.
                ApplicationDispatcher.Instance.Dispatch((Action)(() =>
                {
                    model.Token_Duration = 0;
                    model.AccessToken = string.Empty;
                    model.ExpiresOn = System.DateTime.Now;
                    Logger4Net.Write(LogLevel.Error, "get_Token Error for >> " + model.Name + "(" + model.Type + ") : >> " + exception.ErrorCode + "\n" + exception.Message);
                }));
                // Returns the access token on success and the error code plus message on an ADAL
                // failure. Callers compare this text.
                str = exception.ErrorCode + "\n" + exception.Message;
            }
            return str;
        }

        /// <summary>
        /// Copies token, expiry, duration and cache from a model onto the entry with the same Id in
        /// the first tree collection, on the UI dispatcher. Only entries of type BIConnection are
        /// saved to the database, and nothing happens when no entry matches. Errors show an alert
        /// and are logged.
        /// </summary>
        private void UpDateExistingModel(BIModel BIConnection)
        {
            try
            {
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    BIModel j = TreeModelData.Instance.Collection[0].Children.Where(p => p.Id.Equals(BIConnection.Id)).FirstOrDefault();
                    if (j != null)
                    {
                        j.AccessToken = BIConnection.AccessToken;
                        j.ExpiresOn = BIConnection.ExpiresOn;
                        j.Token_Duration = BIConnection.Token_Duration;
                        j.TokenCache = BIConnection.TokenCache;
                        if (j.ModelType.Equals(BIModelType.BIConnection))
                        {
                            DBManager.UpdateBIConnection(j);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters { Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() }, Header = "Alert", Owner = Application.Current.MainWindow }));
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Requests a view embed token for a report in a workspace and stores it in
        /// model.Embed_Token. Returns an empty string on success and error text otherwise, so
        /// callers test for empty.
        /// </summary>
        public string Get_Embed_Token(BIModel model, string ProjectId, string ReportId, string DatasetID, List<EffectiveIdentity> Identities)
        {
            string ReturnResult = string.Empty; EmbedToken result = new EmbedToken();
            //https://api.powerbi.com/v1.0/myorg/groups/<group_id>/reports/<report_id>/default.GenerateToken
            try
            {                  
                if (!IsTokenAlive(model))
                {
                    // Get_Token contains no await, so this call finishes before the second check
                    // even though it is not awaited.
                    Get_Token(model);
                }

                // If the token is still not alive, no request is made, Embed_Token receives the
                // Token of the new EmbedToken created above, and the method returns an empty
                // string.
                if (IsTokenAlive(model))
                {
                    // storage client credentials
                    TokenCredentials tokencredentials = new TokenCredentials(model.AccessToken, "Bearer");

                    using (var client = new PowerBIClient(new Uri(ApiUrl), tokencredentials))
                    {
                        BILookup Find_Project = BiLookup.Where(l => l.Signature.Equals("project")).FirstOrDefault();
                        var tokenRequest = new GenerateTokenRequest("view", DatasetID);

                        // ProjectId and ReportId must be GUID text; otherwise new Guid throws and
                        // the last catch returns the exception message.
                        result = client.Reports.GenerateToken(new Guid(ProjectId), new Guid(ReportId), tokenRequest);
                       
                    }
                }

                model.Embed_Token = result.Token;
            }

            catch (AdalException adalex)
            {
                // All three ADAL branches log and return the error code and message in the same
                // form that Get_Token uses.
                if (adalex is AdalSilentTokenAcquisitionException)
                {
                    Logger4Net.WriteException(adalex);
                    ReturnResult = adalex.ErrorCode + "\n" + adalex.Message;
                }
                else if (adalex is AdalServiceException)
                {
                    Logger4Net.WriteException(adalex);
                    ReturnResult = adalex.ErrorCode + "\n" + adalex.Message;
                }
                else
                {
                    Logger4Net.WriteException(adalex);
                    ReturnResult = adalex.ErrorCode + "\n" + adalex.Message;
                }
            }
            catch (HttpOperationException exh)
            {
                // A report rejected for lacking an effective identity is retried with the supplied
                // identities; when there are none, the service's response body is returned.
                if (exh.Response.Content.Contains("requires effective identity to be provided"))
                {
                    if (Identities.Count() > 0)
                    {
                        ReturnResult = Get_Embed_Token_ApplyIdentity(model, ProjectId, ReportId, DatasetID, Identities);
                    }
                    else
                    {
                        ReturnResult = exh.Response.Content;
                    }
                }
                else
                {
                    ReturnResult = exh.Response.Content;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                ReturnResult = ex.Message;
            }
            return ReturnResult;
        }

        /// <summary>
        /// Second attempt for reports that need an effective identity, using the in-group token
        /// call. Returns an empty string on success and error text otherwise. An HTTP failure here
        /// returns the exception message rather than the response body.
        /// </summary>
        private string Get_Embed_Token_ApplyIdentity(BIModel model, string ProjectId, string ReportId, string DatasetID, List<EffectiveIdentity> Identities)
        {
            string ReturnResult = string.Empty; String DataSourceId = string.Empty; EmbedToken result = new EmbedToken();
            //https://api.powerbi.com/v1.0/myorg/groups/<group_id>/reports/<report_id>/default.GenerateToken
            try
            {                  
                if (!IsTokenAlive(model))
                {
                    Get_Token(model);
                }
                if (IsTokenAlive(model))
                {
                    // storage client credentials
                    TokenCredentials tokencredentials = new TokenCredentials(model.AccessToken, "Bearer");
                    using (var client = new PowerBIClient(new Uri(ApiUrl), tokencredentials))
                    {
                        BILookup Find_Project = BiLookup.Where(l => l.Signature.Equals("project")).FirstOrDefault();
                        // Without identities, the request carries no dataset id.
                        GenerateTokenRequest tokenRequest = new GenerateTokenRequest("view", null);
                        if (Identities!=null && Identities.Count()>0)
                        { 
                            //DatasetId : designate Dataset storage mode.
                            //             invalid GUID : Live binding
                            //             valid GUID : DirectQuery / Import
                            tokenRequest = new GenerateTokenRequest(TokenAccessLevel.View, DatasetID, identities: Identities); // Reports are RLS reports
                        }
                        result = client.Reports.GenerateTokenInGroup(new Guid(ProjectId), new Guid(ReportId), tokenRequest);
                    }
                }

                model.Embed_Token = result.Token;
            }

            catch (AdalException adalex)
            {
                if (adalex is AdalSilentTokenAcquisitionException)
                {
                    Logger4Net.WriteException(adalex);
                    ReturnResult = adalex.ErrorCode + "\n" + adalex.Message;
                }
                else if (adalex is AdalServiceException)
                {
                    Logger4Net.WriteException(adalex);
                    ReturnResult = adalex.ErrorCode + "\n" + adalex.Message;
                }
                else
                {
                    Logger4Net.WriteException(adalex);
                    ReturnResult = adalex.ErrorCode + "\n" + adalex.Message;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                ReturnResult = ex.Message;
            }

            return ReturnResult;
        }

        /// <summary>
        /// Reports failures through exception_message and returns an empty string whenever no token
        /// was obtained.
        /// </summary>
        public string ValidatePowerBiRestApi(BIModel model, ref string exception_message)
        {
            string result = string.Empty;
            Task<string> task = null;
            try
            {
                // The call runs on the thread pool so blocking on it does not deadlock the UI
                // context. An empty result means success, and the access token is then returned.
                // Any other result is passed back as the error message.
                task = Task.Run(async () => await GetAuthTokenUser(model));
                // GetAwaiter().GetResult() rethrows the original exception rather than an
                // AggregateException, so the typed catches below can match it.
                task.GetAwaiter().GetResult();
                if (string.IsNullOrEmpty(task.Result))
                {
                    result = model.AccessToken;
                }
                else
                {
                    exception_message = task.Result;
                }
            }
            catch (AdalSilentTokenAcquisitionException EX_AdalSilentTokenAcquisitionException)
            {
                // Silent-acquisition and service errors are reported through exception_message
                // instead of being thrown.
                Logger4Net.Write(LogLevel.Error, "Error while creating Token for : " + model.ActualUserName);
                exception_message = EX_AdalSilentTokenAcquisitionException.Message;
            }
            catch (AdalServiceException EX_AdalServiceException)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Token for : " + model.ActualUserName);
                exception_message = EX_AdalServiceException.Message;
            }
            catch (AdalException EX_AdalException)
            {
                // Any other ADAL error clears the model's token state and propagates to the
                // caller.
                model.Token_Duration = 0;
                model.AccessToken = string.Empty;
                model.ExpiresOn = System.DateTime.Now;
                model.Is_AD_Generated = false;
                throw EX_AdalException;
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Token for : " + model.ActualUserName);
                exception_message = ex.Message;
            }

            return result;
        }
    }
}
