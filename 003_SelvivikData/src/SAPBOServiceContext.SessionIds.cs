/*
 * Creates, checks and ends sessions for BIModel connections to an SAP BusinessObjects server. Each
 * model works in one of two ways: through the DSWS session object held in wSession when
 * sap_bi_sdk_type is WebApi, or through a REST logon token held in SessionId otherwise. The create
 * methods run only when the CheckOBIEESession setting is true, hand the login itself to
 * CreateSAPSession, and then read the resulting token back from the model; CreateSessionId also
 * copies new session state up to a matching orchestrator ancestor. IsSessionAlive probes a session
 * either with a session-info call or with an infostore GET, and CheckBISession logs in again
 * through each model's Parent when a probe fails. Logoff clears the model's token, session object
 * and cookies even when the server call fails, and most methods set process-wide
 * ServicePointManager values from ConfigSharedData before any network call.
 */
using Selvivik.Common.Helper;
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.BICatalog;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.Session;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System.Text;
using System.IO;
using System.DirectoryServices;

namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Create session id for a model/connection 
        /// </summary>
        /// <param name="model">connection model</param>
        /// <returns>Session id</returns>
        public string CreateSessionId(BIModel model,int timeout)
        {
            // Stays empty when the CheckOBIEESession switch is off or any step throws. Otherwise
            // it ends as the WebApi DefaultToken or the model's SessionId, and SessionId wins when
            // both are set.
            string sessionId = string.Empty;
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Creating Session ID for : " + model.ActualUserName);
                bool isSessionEnable = false;
                // Boolean.TryParse writes false for any text other than a true or false value,
                // ignoring case, so an unrecognised setting turns session creation off instead of
                // failing.
                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out isSessionEnable);
                if (isSessionEnable)
                {
                    // WebApi models keep their login in the wSession object, so their token comes
                    // from its session info. Other models rely on CreateSAPSession having filled
                    // model.SessionId.
                    if((model.sap_bi_sdk_type != null) && model.sap_bi_sdk_type.softwareType == SAPSdkType.WebApi)
                    {
                        CreateSAPSession(model, timeout);
                        if (model.wSession != null)
                        {
                            SessionInfo sessionInfo = model.wSession.GetSessionInfo();
                            sessionId = sessionInfo.DefaultToken;
                            Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                        }
                    }
                    else
                    {
                        CreateSAPSession(model, timeout);
                        // An empty SessionId after the login means nothing usable was produced,
                        // and the result stays empty.
                        if (!string.IsNullOrEmpty(model.SessionId))
                        {
                            sessionId = model.SessionId;
                        }
                        Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                    }
                    // Runs after both branches. A non-empty SessionId overrides the DefaultToken
                    // read above, and only then is the session shared with the model's
                    // orchestrator tree.
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        sessionId = model.SessionId;
                        // Walks up the Parent chain to the nearest ancestor that has the same
                        // Mapping and is an Orchestrator. The search stops at the first match, so
                        // orchestrators higher up are not touched here.
                        BIModel parentOrchestratorModel = model;
                        BIModel current = model;
                        while (parentOrchestratorModel.Parent != null)
                        {
                            if (parentOrchestratorModel.Parent.Mapping == model.Mapping && parentOrchestratorModel.Parent.ModelType == BIModelType.Orchestrator)
                            {
                                // The ancestor's stamp is compared with the node just below it,
                                // which is model itself only on the first step. When the
                                // ancestor's stamp is not later, the ancestor takes over model's
                                // cookies, token, session object and creation time. For example,
                                // an ancestor at 10:00 with a child at 10:05 is updated, while an
                                // ancestor at 10:07 with the same child is left as it is.
                                if (parentOrchestratorModel.Parent.CookieSession_CreatedTime <= parentOrchestratorModel.CookieSession_CreatedTime)
                                {
                                    parentOrchestratorModel.Parent.Additional_cookie = model.Additional_cookie;
                                    parentOrchestratorModel.Parent.Cookie = model.Cookie;
                                    parentOrchestratorModel.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                    parentOrchestratorModel.Parent.SessionId = model.SessionId;
                                    parentOrchestratorModel.Parent.wSession = model.wSession;
                                }
                                // current becomes the matched orchestrator whether or not it was
                                // updated; with no match it stays as model itself.
                                current = parentOrchestratorModel.Parent;
                                break;
                            }
                            parentOrchestratorModel = parentOrchestratorModel.Parent;
                        }
                        // ChildRecursive is called only for a node that has a Children list,
                        // starting from the orchestrator found above or from model.
                        if (current.Children != null)
                        {
                            ChildRecursive(current);
                        }
                    }
                }
            }
            catch (DSWSException e)
            {
                // A DSWS failure during the login or during the session-info read gives an empty
                // id, and the exception is not rethrown.
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                Logger4Net.WriteException(e);
                sessionId = string.Empty;
                // Each detail is logged inside its own try with an empty catch. One failing write,
                // such as InnerException.ToString() throwing when there is no inner exception,
                // therefore neither skips the rest nor escapes the handler.
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.CauseMessage);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.StackTrace);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.Message);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.InnerException.ToString());
                }
                catch { }
                sessionId = string.Empty;
            }
            catch (Exception e)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                Logger4Net.WriteException(e);
                sessionId = string.Empty;
            }
            return sessionId;
        }

        /// <summary>
        /// Create session id for a model/connection 
        /// </summary>
        /// <param name="model">connection model</param>
        /// <returns>Session id</returns>
        public string CreateSessionId_Error(BIModel model,ref string exception_message)
        {
            // Follows the same steps as CreateSessionId, but uses the CreateSAPSession overload
            // that takes exception_message and a true flag. Failures are reported through that ref
            // string, and the new session is not shared with orchestrator ancestors or children.
            string sessionId = string.Empty;
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Creating Session ID for : " + model.ActualUserName);
                bool isSessionEnable = false;
                // When the switch is off, the method returns empty and leaves exception_message
                // unchanged.
                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out isSessionEnable);
                if (isSessionEnable)
                {
                    if ((model.sap_bi_sdk_type != null) && model.sap_bi_sdk_type.softwareType == SAPSdkType.WebApi)
                    {
                        CreateSAPSession(model, ref exception_message, true);
                        if (model.wSession != null)
                        {
                            SessionInfo sessionInfo = model.wSession.GetSessionInfo();
                            // Unlike CreateSessionId, the WebApi branch returns only the
                            // DefaultToken; model.SessionId is not consulted afterwards.
                            sessionId = sessionInfo.DefaultToken;
                            Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                        }
                    }
                    else
                    {
                        CreateSAPSession(model, ref exception_message, true);
                        if (!string.IsNullOrEmpty(model.SessionId))
                        {
                            sessionId = model.SessionId;
                        }
                        Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                    }
                }
            }
            catch (DSWSException e)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                // DSWS failures are appended to whatever the caller already had, preferring the
                // server's cause text. A space is put in front, so a caller that starts from an
                // empty string gets a leading space.
                if (!String.IsNullOrEmpty(e.CauseMessage))
                {
                    
                    exception_message += " " + e.CauseMessage;                    
                }
                else
                {
                    exception_message += " " + e.Message;
                }
                Logger4Net.WriteException(e);
                sessionId = string.Empty;
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.CauseMessage);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.StackTrace);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.Message);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.InnerException.ToString());
                }
                catch { }
            }            
            catch (Exception e)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                // Any other exception replaces the caller's text instead of appending to it, so
                // earlier content of exception_message is lost.
                exception_message = e.Message;
                Logger4Net.WriteException(e);
                sessionId = string.Empty;
            }
            return sessionId;
        }

        public string Create_WebApiSessionId(BIModel model,ref string exception_message)
        {
            // Same flow and error reporting as CreateSessionId_Error, wrapped in Warn-level entry
            // and exit lines whose method name is read through reflection.
            string sessionId = string.Empty;
            Logger4Net.Write(LogLevel.Warn, String.Format("{0} Method Entry:", System.Reflection.MethodBase.GetCurrentMethod().Name));
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Creating Session ID for : " + model.ActualUserName);
                bool isSessionEnable = false;
                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out isSessionEnable);
                if (isSessionEnable)
                {
                    if ((model.sap_bi_sdk_type != null) && model.sap_bi_sdk_type.softwareType == SAPSdkType.WebApi)
                    {
                        CreateSAPSession(model, ref exception_message, true);
                        if (model.wSession != null)
                        {
                            SessionInfo sessionInfo = model.wSession.GetSessionInfo();
                            sessionId = sessionInfo.DefaultToken;
                            Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                        }
                    }
                    else
                    {
                        CreateSAPSession(model, ref exception_message, true);
                        if (!string.IsNullOrEmpty(model.SessionId))
                        {
                            sessionId = model.SessionId;
                        }
                        Logger4Net.Write(LogLevel.Debug, "Created Session ID for : " + model.ActualUserName);
                    }
                }
            }
            catch (DSWSException e)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);                
                if (!String.IsNullOrEmpty(e.CauseMessage))
                {
                    // The cause message is preferred, and e.Message is the fallback when the cause
                    // is null or empty.
                    exception_message += " " + e.CauseMessage;
                }
                else
                {
                    exception_message += " " + e.Message;
                }
                Logger4Net.WriteException(e);
                sessionId = string.Empty;
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.CauseMessage);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.StackTrace);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.Message);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.InnerException.ToString());
                }
                catch { }
            }
            catch (Exception e)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                // As in CreateSessionId_Error, a non-DSWS failure overwrites exception_message
                // rather than adding to it.
                exception_message = e.Message;
                Logger4Net.WriteException(e);
                sessionId = string.Empty;
            }
            // Both catch blocks handle the error and fall through, so the exit line is also
            // written after a failure.
            Logger4Net.Write(LogLevel.Warn, String.Format("{0} Method Exit:", System.Reflection.MethodBase.GetCurrentMethod().Name));
            return sessionId;
        }

        public string Create_SeleniumSession(BIModel model, ref string exception_message)
        {
            // The result is the literal "Success" rather than a token when a Power BI style login
            // leaves cookies behind. It is empty for every other connection type and on failure.
            string sessionId = string.Empty;
            Logger4Net.Write(LogLevel.Warn, String.Format("{0} Method Entry:", System.Reflection.MethodBase.GetCurrentMethod().Name));
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Creating Selenium Session for : " + model.ActualUserName);
                if (model.BI_Conn_Type == BIConnectionType.Microsoft_Power_BI || model.BI_Conn_Type == BIConnectionType.PowerBI_Reports)
                {
                    double apiTime = 0.0;
                    // CheckSeleniumConnection is called with fixed flags and a throwaway apiTime.
                    // Success is judged only afterwards, by whether Additional_cookie holds at
                    // least one cookie.
                    Cookie_Container.CheckSeleniumConnection(model, true, ref apiTime,false,true,false);
                    if (model.Additional_cookie != null && model.Additional_cookie.Count > 0)
                    {
                        sessionId = "Success";
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                // The caller's message is replaced with this exception's text.
                exception_message = e.Message;
                Logger4Net.WriteException(e);
                sessionId = string.Empty;
            }
            Logger4Net.Write(LogLevel.Warn, String.Format("{0} Method Exit:", System.Reflection.MethodBase.GetCurrentMethod().Name));
            return sessionId;
        }

        /// <summary>
        /// Is the session is alive for a particular model/connection
        /// </summary>
        /// <param name="model">connection model</param>
        /// <returns>true - if session is alive</returns>
        public bool IsSessionAlive(BIModel model)
        {
            // A model with no SessionId is reported dead without any network call. Any exception
            // in the probe also gives false, and non-DSWS exceptions are not logged.
            bool isSessionAlive = false;
            try
            {
                if (!string.IsNullOrEmpty(model.SessionId))
                {
                    if ((model.sap_bi_sdk_type != null) && model.sap_bi_sdk_type.softwareType == SAPSdkType.WebApi)
                    {
                        // ServicePointManager values are static, so these lines change the
                        // connection limit, the Expect 100-continue header and the allowed TLS
                        // versions for every HTTP request in the process, not only this probe.
                        ServicePointManager.DefaultConnectionLimit = 48; //Maximum HTTP connections allowed in a ServicePoint object. Default = 2
                        ServicePointManager.Expect100Continue = false; 
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        int sessionRetainTimeInSeconds = 100;
                        // int.TryParse sets its out value to 0 on failure, so the 100 above does
                        // not survive a non-numeric setting. The seconds are scaled to
                        // milliseconds; for example, 100 becomes 100000.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out sessionRetainTimeInSeconds);
                        ServicePointManager.MaxServicePointIdleTime = sessionRetainTimeInSeconds * 1000;
                        if (model.wSession != null)
                        {
                            // For WebApi models, alive means the session-info call finishes
                            // without throwing. The info it returns is not used, a throw lands in
                            // the catches below as false, and a null wSession leaves the result
                            // false.
                            GetSessionEnvironment(model);
                            isSessionAlive = true;
                        }
                    }
                    else
                    {
                        ServicePointManager.DefaultConnectionLimit = 48; //Maximum HTTP connections allowed in a ServicePoint object. Default = 2
                        ServicePointManager.Expect100Continue = false;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                        int sessionRetainTimeInSeconds = 100;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out sessionRetainTimeInSeconds);
                        ServicePointManager.MaxServicePointIdleTime = sessionRetainTimeInSeconds * 1000;

                        int commonTimeoutInSeconds = 0;
                        // CommonTimeOut is in seconds and becomes the request Timeout in
                        // milliseconds below; for example, 30 gives 30000. A non-numeric value
                        // leaves it at 0.
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeoutInSeconds);

                        string securedProtocolAndDomain = string.Empty;
                        // Keeps everything before the first "biprws" in the REST URL. For example,
                        // "P/biprws" gives "P/" and then "P/biprws/infostore/". No slash is added
                        // here, so the configured URL must carry its own slash before biprws.
                        securedProtocolAndDomain = model.SAP_Rest_Url.Split(new[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                        string enterpriseUrl = securedProtocolAndDomain + "biprws/infostore/";

                        Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + enterpriseUrl);

                        HttpWebRequest infoStoreWebRequest = (HttpWebRequest)WebRequest.Create(enterpriseUrl);
                        // Credential setup is best effort. An unknown NetworkCredentialsType name
                        // makes Enum.Parse throw; the exception is logged and the request goes out
                        // with no explicit credentials.
                        try
                        {
                            string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType netWorkConnection = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                            if (netWorkConnection.ToString().Equals("DefaultCredentials"))
                            {
                                infoStoreWebRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
                            }
                            if (netWorkConnection.ToString().Equals("DefaultNetworkCredentials"))
                            {
                                infoStoreWebRequest.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                            }
                            if (netWorkConnection.ToString().Equals("CustomNetworkCredentials"))
                            {
                                string customNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string customNetworkCredentialsUserPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string customNetworkCredentialsUserDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                // The custom option builds one NetworkCredential from three
                                // settings, for user name, password and domain.
                                infoStoreWebRequest.Credentials = new System.Net.NetworkCredential(customNetworkCredentialsUserName, customNetworkCredentialsUserPassword, customNetworkCredentialsUserDomain);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger4Net.WriteException(e);
                        }
                        infoStoreWebRequest.Method = "GET";
                        
                        infoStoreWebRequest.Accept = "*/*";
                        infoStoreWebRequest.Timeout = commonTimeoutInSeconds * 1000;
                        infoStoreWebRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        bool AllowAutoRedirect = false;
                        // Redirects stay off unless WebRequestAutoRedirect parses as true.
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AllowAutoRedirect);
                        infoStoreWebRequest.AllowAutoRedirect = AllowAutoRedirect;
                        if (AllowAutoRedirect)
                        {
                            infoStoreWebRequest.AllowAutoRedirect = AllowAutoRedirect;
                            int maxNoOfRedirects = 0;
                            // With redirects on, the MaximumAutomaticRedirections setter rejects
                            // zero or less with an ArgumentException. A missing or non-numeric
                            // WebRequestMaxNoOfRedirects therefore makes the probe throw and
                            // report false.
                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                            infoStoreWebRequest.MaximumAutomaticRedirections = maxNoOfRedirects;
                        }
                        bool includeKeepAlive = false;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                        infoStoreWebRequest.KeepAlive = includeKeepAlive;
                        // The logon token goes in the X-SAP-LogonToken header. The model's
                        // Additional_cookie container is sent with the request and receives any
                        // cookies the server returns.
                        infoStoreWebRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                        infoStoreWebRequest.CookieContainer = model.Additional_cookie;
                        // A non-success status makes GetResponse throw a WebException, which the
                        // general catch turns into false.
                        HttpWebResponse infoStoreWebResponse = (HttpWebResponse)infoStoreWebRequest.GetResponse();
                        StreamReader Str = new StreamReader(infoStoreWebResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                        string line = Str.ReadToEnd().ToString();
                        // The whole body is read as UTF-8, and a session counts as alive only if
                        // the text "feed" appears anywhere in it. Any other successful response
                        // counts as dead.
                        if (line.Contains("feed"))
                        {
                            isSessionAlive = true;
                        }
                    }
                }
            }
            catch (DSWSException e)
            {
                Logger4Net.WriteException(e);
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.CauseMessage);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.StackTrace);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.Message);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.InnerException.ToString());
                }
                catch { }
                isSessionAlive = false;
            }
            catch (Exception e)
            {
                isSessionAlive = false;
            }
            return isSessionAlive;
        }

        /// <summary>
        /// Check the session status async
        /// </summary>
        /// <param name="biModels">models to be checked</param>
        /// <returns>true - if all the sessions are still active</returns>
        public async Task<bool> CheckBISession(List<BIModel> biModels)
        {
            // Contains no await, so the whole check, including any new login, runs on the caller's
            // thread before the returned task completes. An empty or null list counts as all
            // alive.
            bool isAllAlive = true;
            if (biModels == null || biModels.Count == 0)
            {
                return isAllAlive;
            }
            bool isNewLoginReqd = false;
            bool isAuthenticatedSession = false;
            foreach (BIModel biModel in biModels)
            {
                // A null SessionId fails the check at once, with no probe and without setting
                // isNewLoginReqd, so no new login follows. An empty string instead goes to
                // IsSessionAlive, which reports it dead and does trigger one.
                if (biModel.SessionId == null)
                {
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV", new Dictionary<string, string>() { { "number", "365" } }));
                    isAllAlive = false;
                    break;
                }
                // Probing stops at the first dead session, and the models after it are not probed.
                isAuthenticatedSession = IsSessionAlive(biModel);
                if (!isAuthenticatedSession)
                {
                    isAllAlive = false;
                    isNewLoginReqd = true;
                    break;
                }
            }
            if (isNewLoginReqd)
            {
                // A new login happens only when the first model has a Parent. Each model's
                // SessionId is then replaced by a session created for that model's own Parent.
                if (biModels.FirstOrDefault().Parent != null)
                {
                    int timeout = 0;
                    // The timeout passed on is the CommonTimeOut setting, or 0 when it does not
                    // parse.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
                    foreach (BIModel biModel in biModels)
                    {
                        biModel.SessionId = CreateSessionId(biModel.Parent, timeout);
                    }
                    // Success after the new login depends only on every model now having a
                    // non-empty SessionId, not on a fresh probe.
                    isAllAlive = biModels.All(m => !string.IsNullOrEmpty(m.SessionId));
                }
            }
            return isAllAlive;
            
        }

        public void Logoff(BIModel model)
        {
            try
            {
                // WebApi sessions are ended through the session object. REST sessions are ended by
                // a POST to the logoff endpoint that carries the logon token.
                if ((model.sap_bi_sdk_type != null) && model.sap_bi_sdk_type.softwareType == SAPSdkType.WebApi)
                {
                    if (model.wSession != null)
                    {
                        // Logout is called only when a session object exists; otherwise nothing is
                        // sent and only the reset at the end applies.
                        model.wSession.Logout();
                    }
                }
                else
                {
                    // Without a token there is nothing to log off, so no request is made.
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        ServicePointManager.Expect100Continue = false; //HTTP Expect header FASLE
                        ServicePointManager.DefaultConnectionLimit = 48; //Maximum HTTP connections allowed in a ServicePoint object. Default = 2
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        int sessionRetainTimeInSeconds = 100;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out sessionRetainTimeInSeconds);
                        ServicePointManager.MaxServicePointIdleTime = sessionRetainTimeInSeconds * 1000;

                        int commonTimeoutInSeconds = 0;
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeoutInSeconds);

                        string securedProtocolAndDomain = string.Empty;
                        // Unlike IsSessionAlive, the prefix is trimmed of slashes at both ends and
                        // one slash is added back. For example, "P/biprws" gives "P" and then
                        // "P/biprws/logoff", so a missing or doubled slash in the configured URL
                        // makes no difference.
                        securedProtocolAndDomain = model.SAP_Rest_Url.Split(new[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        securedProtocolAndDomain = securedProtocolAndDomain.Trim(new char[] { '/' });
                        securedProtocolAndDomain = securedProtocolAndDomain + "/biprws/logoff";

                        Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + securedProtocolAndDomain);

                        HttpWebRequest webRequestToLogoff = (HttpWebRequest)WebRequest.Create(securedProtocolAndDomain);
                        // Same best-effort credential choice as in IsSessionAlive; a parse failure
                        // is logged and the POST is still sent.
                        try
                        {
                            string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType netWorkConnection = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                            if (netWorkConnection.ToString().Equals("DefaultCredentials"))
                            {
                                webRequestToLogoff.Credentials = System.Net.CredentialCache.DefaultCredentials;
                            }
                            if (netWorkConnection.ToString().Equals("DefaultNetworkCredentials"))
                            {
                                webRequestToLogoff.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                            }
                            if (netWorkConnection.ToString().Equals("CustomNetworkCredentials"))
                            {
                                string customNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string customNetworkCredentialsUserPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string customNetworkCredentialsUserDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                webRequestToLogoff.Credentials = new System.Net.NetworkCredential(customNetworkCredentialsUserName, customNetworkCredentialsUserPassword, customNetworkCredentialsUserDomain);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger4Net.WriteException(e);
                        }
                        webRequestToLogoff.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                       
                        bool AllowAutoRedirect = false;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AllowAutoRedirect);
                        webRequestToLogoff.AllowAutoRedirect = AllowAutoRedirect;
                        if (AllowAutoRedirect)
                        {
                            webRequestToLogoff.AllowAutoRedirect = AllowAutoRedirect;
                            int maxNoOfRedirects = 0;
                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                            webRequestToLogoff.MaximumAutomaticRedirections = maxNoOfRedirects;
                        }
                        
                        bool includeKeepAlive = false;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                        webRequestToLogoff.KeepAlive = includeKeepAlive;
                        webRequestToLogoff.Accept = "application/xml";
                        // The token header is the only proof of identity sent, because no cookie
                        // container is attached to this request.
                        webRequestToLogoff.Headers.Add("X-SAP-LogonToken", model.SessionId);

                        webRequestToLogoff.Method = "POST";

                        // A non-success status throws a WebException, which is logged by the
                        // general catch. The body of a successful response is read but not used.
                        HttpWebResponse httpWebResponse = (HttpWebResponse)webRequestToLogoff.GetResponse();
                        StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());

                        string responseString = streamReader.ReadToEnd();
                        responseString = responseString + responseString;

                        model.SessionId = string.Empty;
                    }
                }
            }
            catch (DSWSException e)
            {
                Logger4Net.WriteException(e);
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.CauseMessage);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.StackTrace);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.Message);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, e.InnerException.ToString());
                }
                catch { }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            // Runs after the try/catch, so the model is reset even when the logoff failed. The
            // token and session object are cleared, the cookie containers are replaced with empty
            // ones, and CookieSession_CreatedTime is set to now. CreateSessionId later compares
            // that time when deciding whether an orchestrator ancestor takes over a child's
            // session.
            model.SessionId = string.Empty;
            model.wSession = null;
            model.Cookie = new CookieContainer();
            model.Additional_cookie = new CookieContainer();
            model.CookieSession_CreatedTime = DateTime.Now;
        }

        public bool CheckBISessionNormal(List<BIModel> biModels, int timeout)
        {
            // Does not probe existing sessions: every model gets a fresh CreateSessionId login
            // with the given timeout. The first one that comes back empty stops the loop and makes
            // the result false, and models after it keep their previous SessionId. An empty or
            // null list returns true.
            bool isAllAlive = true;
            if (biModels == null || biModels.Count == 0)
            {
                return isAllAlive;
            }
            foreach (BIModel biModel in biModels)
            {
                biModel.SessionId = CreateSessionId(biModel, timeout);
                if (string.IsNullOrEmpty(biModel.SessionId))
                {
                    // Logged at Info level by the combined code, unlike the Error-level message
                    // with a number parameter in CheckBISession.
                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString());
                    isAllAlive = false;
                    break;
                }
            }
            return isAllAlive;
            
        }

        public SessionInfo GetSessionEnvironment(BIModel model)
        {
            // Applies the same process-wide ServicePointManager values as the other methods before
            // the session-info call.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48; //Maximum HTTP connections allowed in a ServicePoint object. Default = 2
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            int sessionRetainTimeInSeconds = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out sessionRetainTimeInSeconds);
            ServicePointManager.MaxServicePointIdleTime = sessionRetainTimeInSeconds * 1000;

            // Stays null when the model has no wSession. An exception from GetSessionInfo is not
            // caught here and reaches the caller; IsSessionAlive relies on this to report a dead
            // session.
            SessionInfo sessionInfo = null;
            if (model.wSession != null)
            {
                sessionInfo = model.wSession.GetSessionInfo();
            }
            return sessionInfo;
        }
    }
}
