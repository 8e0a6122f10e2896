/*
 * Opens, checks and uses logon sessions against a content manager SOAP service for BIModel
 * connections, and also writes report bytes to disk. The logon methods build a credential XML from
 * the model and call logon. They store the returned biBusHeader in the shared biBusHeaderValue
 * dictionary under the model's Id, then copy the passport id and the returned cookies back onto
 * the model. IsSessionAlive and GetNamespaces later reuse that stored header for their queries, so
 * a logon for the same Id must come first for them to carry its session. Without a stored header
 * they fall back to one built from model.SessionId. The logon, liveness and namespace methods
 * first set process-wide ServicePointManager options from configuration, and most methods catch
 * failures and return an empty string, false or an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Services.Protocols;
using cognosdotnet_10_2;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// Returns the passport id from a logon to model.Url. It returns an empty string when
        /// CheckOBIEESession is false or unparsable, or when any step throws. On failure
        /// exception_message gets the error text; on success it is left as it was. A successful
        /// logon also sets model.SessionId, adds the returned cookies to model.Cookie and stores
        /// the header under model.Id.
        /// </summary>
        public string CreateSessionId_Error(BIModel model, ref string exception_message)
        {
            var sessionId = string.Empty;
            try
            {
                // ServicePointManager settings are static, so they hold for every later request in
                // the process, not just this logon. The callback accepts a server certificate only
                // when the policy check reports no errors.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)
                    ((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                var maxServicePointIdleTime = 100;
                // The setting is in seconds and is multiplied by 1000 for the millisecond
                // property, so 100 gives 100000 ms. int.TryParse writes 0 to the out variable when
                // parsing fails, so an unparsable setting gives 0, not the initial 100.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(),
                    out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;

                Logger4Net.Write(LogLevel.Info, "Creating Session ID for : " + model.ActualUserName);
                // For the Selenium and None connection types, CheckSeleniumConnection runs before
                // the logon and whatever CheckOBIEESession says. The time value it returns by ref
                // is not used afterwards.
                if (model.BI_Conn_Type == BIConnectionType.Selenium ||
                    model.BI_Conn_Type == BIConnectionType.None)
                {
                    var time = 0.0;
                    Cookie_Container.CheckSeleniumConnection(model, true, ref time);
                }

                var commonTimeOut = 0;
                // This value is later multiplied by 1000 for cms.Timeout, so 20 becomes a 20000 ms
                // request timeout. An unparsable value leaves 0.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeOut);
                var checkSession = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(),
                    out checkSession);
                // When the check is off, no logon happens and the method returns an empty string
                // without touching exception_message, the same result a failure gives.
                if (checkSession)
                {
                    var camPassport = string.Empty;
                    contentManagerService1 cms = new contentManagerService1();

                    cms.Url = model.Url;

                    var logonName = model.UserName;
                    var logonPass = model.Password;
                    var nameSpace = model.Bi_namespace;
                    string SessionID = null;

                    // The user name and password are XML-escaped before they are inserted into the
                    // credential XML.
                    var credentialBuilder = new StringBuilder("<credential>");
                    // UseCognosNamespace picks the element. True writes <namespace> but leaves it
                    // out when the trimmed namespace is just ":". False writes <namespaceid> in
                    // every case. Example with false and namespace AD:
                    // <credential><namespaceid>AD</namespaceid><username>…</username><password>…</password></credential>.
                    // A null namespace throws on Trim in the true branch and ends in the general
                    // catch.
                    var useCognosNamespace = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseCognosNamespace"].ToString(), out useCognosNamespace);
                    if (useCognosNamespace)
                    {
                        if (nameSpace.Trim() != ":")
                            credentialBuilder.AppendFormat("<namespace>{0}</namespace>", nameSpace);
                    }
                    else
                    {
                        credentialBuilder.AppendFormat("<namespaceid>{0}</namespaceid>", nameSpace);
                    }
                    credentialBuilder.AppendFormat("<username>{0}</username>", System.Security.SecurityElement.Escape(logonName));
                    credentialBuilder.AppendFormat("<password>{0}</password>", System.Security.SecurityElement.Escape(logonPass));
                    credentialBuilder.Append("</credential>");

                    var credentialValue = credentialBuilder.ToString();
                    var _credentialXML = new xmlEncodedXML();
                    _credentialXML.Value = credentialValue;
                    // The header must exist before hdrSession is set on it in the cookie step
                    // below.
                    if (cms.biBusHeaderValue == null)
                    {
                        cms.biBusHeaderValue = new biBusHeader();
                    }

                    // Cookies that Additional_cookie holds for Additional_url are sent with the
                    // logon as setCookieVars. The array is sized from one GetCookies call and
                    // filled in a second one, so both calls must see the same cookies; three
                    // cookies fill indices 0 to 2.
                    if (model.Additional_cookie != null)
                    {
                        setCookieVar[] setvar = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                        int j = 0;
                        foreach (Cookie item in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                        {
                            setvar[j] = new setCookieVar();
                            setvar[j].domain = item.Domain;
                            setvar[j].name = item.Name;
                            setvar[j].path = item.Path;
                            setvar[j].value = item.Value;
                            j++;
                        }
                        // hdrSession is created here when it is null, as in Create_WebApiSessionId.
                        if (cms.biBusHeaderValue.hdrSession == null)
                        {
                            cms.biBusHeaderValue.hdrSession = new hdrSession();
                        }
                        cms.biBusHeaderValue.hdrSession.setCookieVars = setvar;
                    }
                    cms.Timeout = commonTimeOut * 1000;
                    // logon fills cms.biBusHeaderValue with the session data read below. If it
                    // throws, nothing is stored and the catch blocks set the result.
                    cms.logon(_credentialXML, null);
                    // One header is kept per model Id. A repeated logon for the same Id overwrites
                    // the entry instead of adding a duplicate key, so later queries for that Id
                    // use the newest session.
                    if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                    {
                        biBusHeaderValue[model.Id.ToString()] = cms.biBusHeaderValue;
                    }
                    else
                    {
                        biBusHeaderValue.Add(model.Id.ToString(), cms.biBusHeaderValue);
                    }
                    // The passport id inside the CAM part of the returned header is the session id
                    // handed back to the caller.
                    SessionID = cms.biBusHeaderValue.CAM.CAMPassport.id;

                    // model.SessionId is set before the cookies are copied. If the cookie loop
                    // throws, the model keeps the new id while the method still returns an empty
                    // string.
                    model.SessionId = SessionID;
                    // Each returned cookie is added to model.Cookie with the host of model.Url as
                    // its domain; the domain sent by the server is not used here. The container is
                    // created on first use. If the response has no hdrSession or no setCookieVars,
                    // reading Length throws and the general catch empties the result.
                    for(int i = 0; i < cms.biBusHeaderValue.hdrSession.setCookieVars.Length; i++)
                    {
                        Cookie cc = new Cookie(cms.biBusHeaderValue.hdrSession.setCookieVars[i].name
                                    , cms.biBusHeaderValue.hdrSession.setCookieVars[i].value
                                    , cms.biBusHeaderValue.hdrSession.setCookieVars[i].path, new Uri(model.Url).Host);
                        if (model.Cookie == null) 
                        { 
                            model.Cookie = new CookieContainer(); 
                        }
                        model.Cookie.Add(cc);
                    }

                    sessionId = SessionID;

                    Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + model.ActualUserName);
                }
            }
            catch (SoapException ce)
            {
                // For SOAP faults, exception_message comes from SoapExceptionHelper instead of the
                // exception's Message.
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                sessionId = string.Empty;
                var soapException = new SoapExceptionHelper(ce);
                // Each debug write sits in its own empty catch, so a failure while formatting or
                // logging the fault cannot skip the assignment of exception_message.
                try
                {
                    Logger4Net.Write(LogLevel.Debug, SoapExceptionHelper.ConvertToString(ce));
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Debug, soapException.ToString());
                }
                catch
                {
                }
                exception_message = soapException.ToString();
            }
            catch (Exception ex)
            {
                // Any other exception, including a null reference while reading the response
                // header, reports only its Message.
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + model.ActualUserName);
                exception_message = ex.Message;
                Logger4Net.WriteException(ex);
                sessionId = string.Empty;
            }
            return sessionId;
        }

        /// <summary>
        /// Performs the same logon as CreateSessionId_Error, with three differences. It does not
        /// run the Selenium check. SOAP faults land in the general catch, so exception_message gets
        /// ex.Message. Cookies keep the domain and secure flag the server sent. Entry and exit are
        /// logged at debug level, and the exit line is written after failures too.
        /// </summary>
        public string Create_WebApiSessionId(BIModel bIModel, ref string exception_message)
        {
            string sessionId = string.Empty;
            Logger4Net.Write(LogLevel.Debug,
                        string.Format("{0} Method Entry:", System.Reflection.MethodInfo.GetCurrentMethod().Name));
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)
                    ((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                var maxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(),
                    out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;

                Logger4Net.Write(LogLevel.Info, "Creating Session ID for : " + bIModel.ActualUserName);

                var commonTimeOut = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeOut);
                var checkSession = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(),
                    out checkSession);

                // As in CreateSessionId_Error, a false or unparsable check setting returns an
                // empty string with no message.
                if (checkSession)
                {
                    var camPassport = string.Empty;
                    contentManagerService1 cms = new contentManagerService1();

                    cms.Url = bIModel.Url;

                    var logonName = bIModel.UserName;
                    var logonPass = bIModel.Password;
                    var nameSpace = bIModel.Bi_namespace;
                    string ntamid = null;

                    var credentialBuilder = new StringBuilder("<credential>");
                    var useCognosNamespace = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseCognosNamespace"].ToString(), out useCognosNamespace);
                    if (useCognosNamespace)
                    {
                        if (nameSpace.Trim() != ":")
                            credentialBuilder.AppendFormat("<namespace>{0}</namespace>", nameSpace);
                    }
                    else
                    {
                        credentialBuilder.AppendFormat("<namespaceid>{0}</namespaceid>", nameSpace);
                    }
                    credentialBuilder.AppendFormat("<username>{0}</username>", System.Security.SecurityElement.Escape(logonName));
                    credentialBuilder.AppendFormat("<password>{0}</password>", System.Security.SecurityElement.Escape(logonPass));
                    credentialBuilder.Append("</credential>");

                    var credentialValue = credentialBuilder.ToString();
                    var _credentialXML = new xmlEncodedXML();
                    _credentialXML.Value = credentialValue;
                    if (cms.biBusHeaderValue == null)
                    {
                        cms.biBusHeaderValue = new biBusHeader();
                    }

                    if (bIModel.Additional_cookie != null)
                    {
                        setCookieVar[] setvar = new setCookieVar[bIModel.Additional_cookie.GetCookies(new Uri(bIModel.Additional_url)).Count];
                        int j = 0;
                        foreach (Cookie item in bIModel.Additional_cookie.GetCookies(new Uri(bIModel.Additional_url)))
                        {
                            setvar[j] = new setCookieVar();
                            setvar[j].domain = item.Domain;
                            setvar[j].name = item.Name;
                            setvar[j].path = item.Path;
                            setvar[j].value = item.Value;
                            j++;
                        }
                        if (cms.biBusHeaderValue.hdrSession == null)
                        {
                            cms.biBusHeaderValue.hdrSession = new hdrSession();
                        }
                        cms.biBusHeaderValue.hdrSession.setCookieVars = setvar;
                    }
                    cms.Timeout = commonTimeOut * 1000;
                    // After a successful call, the header is stored under bIModel.Id exactly as in
                    // CreateSessionId_Error, replacing any earlier entry.
                    cms.logon(_credentialXML, null);
                    if (biBusHeaderValue.ContainsKey(bIModel.Id.ToString()))
                    {
                        biBusHeaderValue[bIModel.Id.ToString()] = cms.biBusHeaderValue;
                    }
                    else
                    {
                        biBusHeaderValue.Add(bIModel.Id.ToString(), cms.biBusHeaderValue);
                    }
                    ntamid = cms.biBusHeaderValue.CAM.CAMPassport.id;
                    bIModel.SessionId = ntamid;
                    // The container is created before the loop, so it exists even when the logon
                    // returns no cookies. A missing hdrSession still throws in the loop header.
                    if (bIModel.Cookie == null) { bIModel.Cookie = new CookieContainer(); }
                    for (int i = 0; i < cms.biBusHeaderValue.hdrSession.setCookieVars.Length; i++)
                    {
                        Cookie cc = new Cookie();
                        // A cookie with an empty domain is added under localhost. Any other cookie
                        // keeps the server's domain, so cookies for several hosts can sit in one
                        // container.
                        if (string.IsNullOrEmpty(cms.biBusHeaderValue.hdrSession.setCookieVars[i].domain))
                        {
                            cc = new Cookie(cms.biBusHeaderValue.hdrSession.setCookieVars[i].name
                                    , cms.biBusHeaderValue.hdrSession.setCookieVars[i].value
                                    , cms.biBusHeaderValue.hdrSession.setCookieVars[i].path, "localhost");
                        }
                        else
                        {
                            cc = new Cookie(cms.biBusHeaderValue.hdrSession.setCookieVars[i].name
                                    , cms.biBusHeaderValue.hdrSession.setCookieVars[i].value
                                    , cms.biBusHeaderValue.hdrSession.setCookieVars[i].path, cms.biBusHeaderValue.hdrSession.setCookieVars[i].domain);
                        }
                        // Copying the secure flag makes the container hand the cookie out only for
                        // https addresses.
                        cc.Secure = cms.biBusHeaderValue.hdrSession.setCookieVars[i].secure;
                        
                        bIModel.Cookie.Add(cc);
                    }

                    sessionId = ntamid;
                    Logger4Net.Write(LogLevel.Info, "Created Session ID for : " + bIModel.ActualUserName);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + bIModel.ActualUserName);
                exception_message = ex.Message;
                Logger4Net.WriteException(ex);
                sessionId = string.Empty;
            }
            Logger4Net.Write(LogLevel.Debug,
                string.Format("{0} Method Exit:", System.Reflection.MethodInfo.GetCurrentMethod().Name));
            return sessionId;
        }

        /// <summary>
        /// Returns the string Success when bIModel.Additional_cookie holds at least one cookie
        /// after CheckSeleniumConnection, and an empty string otherwise. No service logon runs and
        /// no session id is created. For connection types other than Selenium and None, the result
        /// is empty and exception_message is left unchanged.
        /// </summary>
        public string Create_SeleniumSession(BIModel bIModel, ref string exception_message)
        {
            string sessionId = string.Empty;
            Logger4Net.Write(LogLevel.Debug,
                        string.Format("{0} Method Entry:", System.Reflection.MethodBase.GetCurrentMethod().Name));
            try
            {
                Logger4Net.Write(LogLevel.Info, "Creating Selenium Session for : " + bIModel.ActualUserName);

                if (bIModel.BI_Conn_Type == BIConnectionType.Selenium ||
                        bIModel.BI_Conn_Type == BIConnectionType.None)
                {
                    var time = 0.0;
                    Cookie_Container.CheckSeleniumConnection(bIModel, true, ref time);
                    // Success depends only on the cookies the check leaves on the model; the
                    // call's own outcome is not examined here.
                    if (bIModel.Additional_cookie != null && bIModel.Additional_cookie.Count > 0) { sessionId = "Success"; }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error while creating Session ID for : " + bIModel.ActualUserName);
                exception_message = ex.Message;
                Logger4Net.WriteException(ex);
                sessionId = string.Empty;
            }
            Logger4Net.Write(LogLevel.Debug,
                string.Format("{0} Method Exit:", System.Reflection.MethodBase.GetCurrentMethod().Name));
            return sessionId;
        }

        /// <summary>
        /// Reports whether a query on model.Paths succeeds with the model's session. It returns
        /// false when SessionId is null or empty or when anything throws, and true otherwise. A
        /// null or empty query result still counts as alive, because only an exception marks the
        /// session dead. Nothing is logged on failure.
        /// </summary>
        public bool IsSessionAlive(BIModel model)
        {
            var sessionAlive = false;
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)
                    ((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                var maxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(),
                    out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;

                if (!string.IsNullOrEmpty(model.SessionId))
                {
                    var camPassport = model.SessionId;
                    contentManagerService1 cms = new contentManagerService1();

                    cms.Url = model.Url;

                    var commonTimeOut = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeOut);
                    cms.Timeout = commonTimeOut * 1000;
                    var searchPaths = new searchPathSingleObject { Value = "~" };
                    var bibusHeader = new biBusHeader();
                    // The header built here from the cam_passport cookie is sent when no header is
                    // stored for this connection.
                    var cookieVars = new[] { new cookieVar { name = "cam_passport", value = camPassport } };
                    var hdrSession = new hdrSession();
                    hdrSession.cookieVars = cookieVars;
                    bibusHeader.hdrSession = hdrSession;
                    if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                    {
                        cms.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                    }
                    else
                    {
                        cms.biBusHeaderValue = bibusHeader;
                    }

                    // The result is discarded; getting past this call without an exception is the
                    // whole liveness test.
                    var result = getReports(cms, model.Paths, "");
                    sessionAlive = true;
                }
            }
            catch
            {
                sessionAlive = false;
            }
            return sessionAlive;
        }

        /// <summary>
        /// Creates a new session for each model in list order and stops at the first model that
        /// gets an empty id, returning false. Models after that one keep their previous SessionId.
        /// A null or empty list returns true. Each model reached has its SessionId overwritten,
        /// even if its old session was still alive.
        /// </summary>
        public bool CheckBISessionNormal(List<BIModel> biModels, int timeout)
        {
            var connected = true;
            if (biModels != null && biModels.Count != 0)
                foreach (var biModel in biModels)
                {
                    biModel.SessionId = CreateSessionId(biModel, timeout);
                    if (!string.IsNullOrEmpty(biModel.SessionId)) continue;
                    // The logged text is looked up from the shared message collection by its code.
                    Logger4Net.Write(LogLevel.Error,
                        GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString());
                    connected = false;
                    break;
                }
            return connected;
        }

        /// <summary>
        /// CheckBISessionNormal on the thread pool, with the common time-out of the configuration.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> CheckBISession(List<BIModel> biModels)
        {
            // An unparsable CommonTimeOut passes 0 to CheckBISessionNormal.
            int timeout = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
            // The synchronous loop runs on a thread-pool thread so callers can await it. The
            // models in the list are changed on that thread.
            return await System.Threading.Tasks.Task.Run(() => CheckBISessionNormal(biModels, timeout));
        }

        public baseClass[] getReports(contentManagerService1 _cmService, string _path, string _package)
        {
            var propEnumArraySearch = new[]
            {
                propEnum.defaultName, propEnum.name, (propEnum)272, (propEnum)260,
                (propEnum)73, (propEnum)82, (propEnum)222, (propEnum)431,
                (propEnum)469, (propEnum)293, (propEnum)310, (propEnum)19,
                (propEnum)281, (propEnum)247, (propEnum)439, (propEnum)46,
                (propEnum)47, (propEnum)48, (propEnum)49, (propEnum)403,
                (propEnum)404, (propEnum)405, (propEnum)406
            };

            if (_cmService != null)
            {
                var sortList = new[] { new sort { order = orderEnum.ascending, propName = propEnum.name } };

                var options = new queryOptions();
                options.asOf = null;
                var searchPathMultipleObject = new searchPathMultipleObject();
                searchPathMultipleObject.Value = _path + "/*";
                // Faults and other errors from query are not caught here and reach the caller;
                // IsSessionAlive depends on this.
                var result = _cmService.query(searchPathMultipleObject, propEnumArraySearch, sortList, options);
                if (result != null)
                {
                    if (result.Length > 0) return result;
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes data to a new GUID-named file in the Report folder under the application
        /// directory and returns its full path, or an empty string if anything fails. The extension
        /// is chosen from ext without regard to case. For example, pdf gives .pdf and Xlsx gives
        /// .xlsx. A null ext or null data throws inside the outer try, which also yields an empty
        /// string.
        /// </summary>
        public string CreateBenchmarkFile(byte[] data, string ext)
        {
            try
            {
                var path = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                using (var sr = new StreamReader(new MemoryStream(data)))
                {
                    sr.ReadToEnd();
                    switch (ext.ToUpper())
                    {
                        case "PDF":
                            ext = ".pdf";
                            break;
                        case "CSV":
                            ext = ".csv";
                            break;
                        case "XLSX":
                            ext = ".xlsx";
                            break;
                        case "XLS":
                            ext = ".xls";
                            break;
                        // Any other type falls back to HTML, so txt or docx produces a .html file
                        // that holds the bytes unchanged.
                        default:
                            ext = ".html";
                            break;
                    }
                }
                // A fresh GUID makes a clash very unlikely. If the file did already exist, nothing
                // would be written and the empty string would be returned.
                var filePath = Path.Combine(path, Guid.NewGuid() + ext);
                if (!File.Exists(filePath))
                {
                    // The Report folder is created on first use.
                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                    try
                    {
                        using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                        {
                            stream.Write(data, 0, data.Length);
                            stream.Close();
                        }
                        return filePath;
                    }
                    catch (SoapException ce)
                    {
                        // The write-failure handlers only log and then fall through to the final
                        // empty-string return.
                        var soapException = new SoapExceptionHelper(ce);
                        try
                        {
                            Logger4Net.Write(LogLevel.Debug, SoapExceptionHelper.ConvertToString(ce));
                        }
                        catch
                        {
                        }
                        try
                        {
                            Logger4Net.Write(LogLevel.Debug, soapException.ToString());
                        }
                        catch
                        {
                        }
                    }
                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }

            return string.Empty;
        }

        /// <summary>
        /// Lists the default names of the namespace objects directly under /directory, first
        /// renewing the model's session when IsSessionAlive reports it dead. Errors are logged, and
        /// the list gathered so far is returned; it is empty when the failure comes before the
        /// query results are read.
        /// </summary>
        public List<string> GetNamespaces(BIModel model)
        {
            var namespaces = new List<string>();

            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)
                    ((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                var maxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(),
                    out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;

                var commonTimeOut = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeOut);
                contentManagerService1 cms = new contentManagerService1();

                cms.Url = model.Url;
                cms.Timeout = commonTimeOut * 1000;
                var searchPaths = new searchPathSingleObject { Value = "~" };
                var bibusHeader = new biBusHeader();
                var cookieVars = new[] { new cookieVar { name = "cam_passport" } };
                // IsSessionAlive runs a query of its own, so this check costs one extra round
                // trip. Because the fields are cleared first, CreateSessionId sees no old session
                // id, cookies or wSession on the model.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                // The cookie carries the current id, whether reused or new. It takes effect only
                // when no header is stored for this Id.
                cookieVars[0].value = model.SessionId;
                var hdrSession = new hdrSession();
                hdrSession.cookieVars = cookieVars;
                bibusHeader.hdrSession = hdrSession;
                // The query is sent with the header stored by the last logon for this Id. If none
                // is stored, the header built here is used.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                    cms.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                    cms.biBusHeaderValue = bibusHeader;
                }

                // This is the same cookie copy as in the logon methods. If a stored header has no
                // hdrSession, the assignment below throws and an empty list is returned.
                if (model.Additional_cookie != null)
                {
                    setCookieVar[] setvar = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    int j = 0;
                    foreach (Cookie item in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        setvar[j] = new setCookieVar();
                        setvar[j].domain = item.Domain;
                        setvar[j].name = item.Name;
                        setvar[j].path = item.Path;
                        setvar[j].value = item.Value;
                        j++;
                    }
                    // The extra login cookies replace any setCookieVars on the header in use.
                    cms.biBusHeaderValue.hdrSession.setCookieVars = setvar;
                }

                if (cms != null)
                {
                    var sortList = new[] { new sort { order = orderEnum.ascending, propName = propEnum.name } };
                    var searchPathMultipleObject = new searchPathMultipleObject();
                    searchPathMultipleObject.Value = "/directory/*";
                    var propEnumArrayResult = new[] {
                            propEnum.defaultName, propEnum.name
                    };
                    // Only defaultName and name are requested, with no sort, so the list keeps the
                    // order in which the service returns the objects.
                    var result = cms.query(searchPathMultipleObject, propEnumArrayResult, new sort[0], new queryOptions());
                    if (result != null)
                    {
                        foreach (var cm in result)
                        {
                            // Objects are kept by comparing their proxy class name, upper-cased,
                            // with NAMESPACE. Every other child type under /directory is skipped.
                            if (cm.GetType().Name.ToString().ToUpper() == "NAMESPACE")
                            {
                                // A namespace without a defaultName value throws here. It is
                                // logged and skipped, so the remaining namespaces are still
                                // listed.
                                try
                                {
                                    namespaces.Add(cm.defaultName.value.ToString());
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                            }
                        }
                    }
                }
            }
            catch (SoapException ce)
            {
                // A SOAP fault is only logged at debug level, both as the helper's conversion and
                // as its ToString. The namespaces collected so far are still returned.
                var soapException = new SoapExceptionHelper(ce);
                try
                {
                    Logger4Net.Write(LogLevel.Debug, SoapExceptionHelper.ConvertToString(ce));
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Debug, soapException.ToString());
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Any other error is logged in full, and the partial or empty list is returned.
                Logger4Net.WriteException(ex);
            }
            return namespaces;
        }
    }
}
