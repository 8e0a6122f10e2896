/*
 * Reads metadata from a BI server through generated SOAP proxies for a BIModel: one subject area
 * with its tables and columns, a catalog object by path, and whether the model's session still
 * works. It also logs sessions off, including a model tree. Every remote call follows the same
 * steps: cut the model URL at the first '?', set the process-wide ServicePointManager options,
 * build a proxy, attach a cookie container chosen by BI_Conn_Type, then pass model.SessionId.
 * Session state lives on the model itself (SessionId, Cookie, Additional_cookie, wSession,
 * CookieSession_CreatedTime), shared by CreateSessionId, IsSessionAlive and Logoff. The catalog
 * readers log failures and return null instead of throwing.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Data.Service_12C;
using Selvivik.Common;
using System.Web;
using BusinessObjects.DSWS.ReportEngine;

using Telerik.Windows.Controls;
using System.Windows;

using System.Windows.Documents.DocumentStructures;
using System.Runtime.InteropServices.ComTypes;
using BusinessObjects.DSWS.BICatalog;
using System.Data.SqlClient;

namespace Selvivik.Data
{
    public partial class BIServiceContext
    {
        #region Public Methods

        #region Get SubjectAreas 
        /// <summary>
        /// Always opens a new session through CreateSessionId, overwriting model.SessionId, then
        /// lists every subject area and keeps the one whose name exactly matches the first entry of
        /// subjectareas; later entries are ignored. If a match is found, describeSubjectArea with
        /// IncludeTablesAndColumns fills its tables. Returns null when nothing matches. Errors from
        /// session creation or getSubjectAreas are not caught here and reach the caller; only the
        /// describe step is guarded.
        /// </summary>
        public SASubjectArea GetSubjectAreas_11G(BIModel model, string[] subjectareas)
        {
            string url;
            // Keeps the text before the first '?', so a value like A?B gives A; a URL with no '?'
            // is used whole. The proxy is pointed at the bare endpoint.
            url = model.Url.Split('?').FirstOrDefault();

            SASubjectArea sa = null;
            // ServicePointManager settings are static, so they apply to every HttpWebRequest in
            // the app domain, not just this proxy; each method here sets the same values again
            // before its own call.
            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.Expect100Continue = false;
            // The callback accepts a server certificate only when SslPolicyErrors is None; a name
            // mismatch or an untrusted chain makes the SOAP call fail with an exception.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            };
            // The flags are OR-ed, so TLS 1.0, 1.1 and 1.2 are all allowed and negotiation picks
            // among them.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            int maxServicePointIdleTime = 100;
            // The setting is read as seconds. If it is not an integer, TryParse writes 0 to the
            // out variable, overriding the 100 assigned above, so the idle time becomes 0.
            int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
            // Converts seconds to milliseconds, for example 100 becomes 100000.
            System.Net.ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
            // The earlier session id, if any, is replaced without being logged off here.
            model.SessionId = CreateSessionId(model);
            MetadataService service = new MetadataService(url);
            service.AllowAutoRedirect = true;
            // Each branch first prepares cookies on the model through Cookie_Container, then
            // DuplicateCookieChecker builds the container the proxy sends. Connection types not
            // listed leave the proxy's CookieContainer unset, so no cookies go with the request.
            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
            {
                Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                var container = DuplicateCookieChecker(model);
                service.CookieContainer = container;
            }
            else if (model.BI_Conn_Type == BIConnectionType.Browser)
            {
                Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                var container = DuplicateCookieChecker(model);
                service.CookieContainer = container;
            }
            else if (model.BI_Conn_Type == BIConnectionType.Headless_Browser || model.BI_Conn_Type == BIConnectionType.Selenium)
            {
                // refTime is passed by ref starting at 0; its value after the call is not used
                // here.
                var refTime = Convert.ToDouble(0);
                Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref refTime, true);

                var container = DuplicateCookieChecker(model);
                service.CookieContainer = container;
            }
            // The area list is fetched with the session just created, so it must come after
            // CreateSessionId above.
            SASubjectArea[] subjectareaArray = service.getSubjectAreas(model.SessionId);
            // Matching is on the internal name, not displayName, and is case-sensitive; the first
            // match wins. subjectareas must hold at least one name, because with none
            // FirstOrDefault gives null and calling ToString on it throws as soon as an area is
            // compared.
            sa = subjectareaArray.Where(r => r.name == subjectareas.FirstOrDefault().ToString()).FirstOrDefault();
            if (sa != null)
            {
                // Captured before the try so the catch can name the area in its log line.
                string name = sa.displayName;
                string sasname =sa.name;
                try
                {
                    // describeSubjectArea returns a separate object; only its tables are copied
                    // onto sa, so the name, displayName and description from the list call are
                    // kept. If this call fails, the area is still returned, without tables.
                    SASubjectArea sas = service.describeSubjectArea(sa.name, SASubjectAreaDetails.IncludeTablesAndColumns, model.SessionId);
                    SATable[] tables = sas.tables;

                    string desc = sa.description;
                    sa.tables = tables;
                }
                catch (Exception ex)
                {
                    Logger4Net.Write(LogLevel.Error, "Unable to get table list for - Subject Area: " + sasname + " - Display Name: " + name);
                    Logger4Net.WriteException(ex);
                }
            }

            return sa;
        }

        #endregion

        #region Logout Models (Release Session)
        /// <summary>
        /// Logs off up to three levels: every model in the collection, its children and their
        /// children; deeper descendants are not visited. Each level has its own try. An error while
        /// walking a child's children skips that child's remaining children and moves to the next
        /// child. An error at the child level skips that item's remaining children and moves to the
        /// next top-level model. An error from the collection itself stops the walk. Logoff catches
        /// its own service errors, so these handlers mostly see errors from reading Children.
        /// </summary>
        public void LogoutBIModels(BIModelCollection collection)
        {
            try
            {
                foreach (BIModel item in collection)
                {
                    Logoff(item);
                    try
                    {
                        // A null Children list throws here and is caught by the handler for this
                        // level.
                        if (item.Children.Count > 0)
                        {
                            foreach (BIModel childitem in item.Children)
                            {
                                Logoff(childitem);
                                try
                                {
                                    if (childitem.Children.Count > 0)
                                    {
                                        foreach (BIModel inchilditem in childitem.Children)
                                        {
                                            Logoff(inchilditem);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Sends logoff only when SessionId is not empty. It uses the Service_10G proxy for
        /// Version5 and the Service_12C proxy otherwise. These proxies get no cookie container.
        /// Whether or not the call succeeds, the model's session state is cleared afterwards, so a
        /// later IsSessionAlive sees an empty SessionId and returns false.
        /// </summary>
        public void Logoff(BIModel model)
        {
            try
            {
                if (!string.IsNullOrEmpty(model.SessionId))
                {
                    var url = model.Url.Split('?').FirstOrDefault();

                    System.Net.ServicePointManager.Expect100Continue = false;
                    System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                    {
                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    };
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    int maxServicePointIdleTime = 100;
                    int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                    System.Net.ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
                    if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                    {
                        Selvivik.Data.Service_10G.SAWSessionService service = new Selvivik.Data.Service_10G.SAWSessionService(url);
                        service.AllowAutoRedirect = true;
                        service.logoff(model.SessionId);
                    }
                    else
                    {
                        Selvivik.Data.Service_12C.SAWSessionService SAWSessionService = new Selvivik.Data.Service_12C.SAWSessionService(url);
                        SAWSessionService.AllowAutoRedirect = true;
                        SAWSessionService.logoff(model.SessionId);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            // Runs outside the try, so the reset happens after success, after a logged failure, or
            // when there was no session at all.
            model.SessionId = string.Empty;
            model.wSession = null;
            // Fresh empty containers are set, not null; the reconnect path in GetCatalogObject_11G
            // and GetCatalogObject_10G sets these to null instead.
            model.Cookie = new CookieContainer();
            model.Additional_cookie = new CookieContainer();

            // Restarts the CookieSessionRefreshInterval window that IsSessionAlive measures from
            // this time.
            model.CookieSession_CreatedTime = DateTime.Now;
        }
        #endregion

        #region Get CatalogObject
        /// <summary>
        /// Reads one catalog object through the Service_10G readObject call, using model.SessionId
        /// as it stands, with no liveness check and no new session. Returns null on any exception
        /// or when the service returns nothing.
        /// </summary>
        public Selvivik.Data.Service_10G.CatalogObject GetCatalogObject_10GTest(BIModel model, string path)
        {
            Selvivik.Data.Service_10G.CatalogObject report = null;
            try
            {
                var url = model.Url.Split('?').FirstOrDefault();
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int maxServicePointIdleTime = 100;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
                Selvivik.Data.Service_10G.WebCatalogService webCatalogService = new Selvivik.Data.Service_10G.WebCatalogService(url);
                webCatalogService.AllowAutoRedirect = true;
                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                {
                    Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;

                }
                else if (model.BI_Conn_Type == BIConnectionType.Headless_Browser || model.BI_Conn_Type == BIConnectionType.Selenium)
                {
                    var refTime = Convert.ToDouble(0);
                    Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref refTime, true);

                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;
                }
                // The object is read with the current session id, so an expired session surfaces
                // as an exception that the catch below logs.
                report = webCatalogService.readObject(path, true, model.SessionId);
                string catalogobj = string.Empty;
                if (report != null)
                {
                    // ReAlignxml output goes only to the trace log. report.catalogObject is not
                    // reassigned, so the caller gets the string exactly as the service returned
                    // it.
                    catalogobj = report.catalogObject;
                    catalogobj = ReAlignxml(catalogobj);
                    Logger4Net.Write(LogLevel.Debug, "Catalog xml generated for : " + path + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Trace, catalogobj);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return report;
        }

        /// <summary>
        /// Checks the session with IsSessionAlive first. If the check fails, it clears the model's
        /// session fields and creates a new session. It then reads the path with Service_12C
        /// readObjects, asking for full error details and the object as a string, and returns the
        /// first element. Returns null when the array is null or empty, or when any step throws.
        /// </summary>
        public Selvivik.Data.Service_12C.CatalogObject GetCatalogObject_11G(BIModel model, string path)
        {
            Selvivik.Data.Service_12C.CatalogObject report = null;
            try
            {
                var url = model.Url.Split('?').FirstOrDefault();

                // IsSessionAlive also returns false once the cookie-session interval has passed,
                // so this branch renews sessions on a timer even when they still respond.
                if (!IsSessionAlive(model))
                {
                    // Cookie, Additional_cookie and wSession are cleared before CreateSessionId so
                    // the new session is not built on old cookies. The old session is not logged
                    // off; only the model's fields are replaced.
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }

                // These settings are applied after any new session is created, so CreateSessionId
                // runs under whatever ServicePointManager values were in effect before.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int maxServicePointIdleTime = 100;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
                Selvivik.Data.Service_12C.WebCatalogService webCatalogService = new Selvivik.Data.Service_12C.WebCatalogService(url);
                webCatalogService.AllowAutoRedirect = true;
                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                {
                    Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;

                }
                else if (model.BI_Conn_Type == BIConnectionType.Headless_Browser || model.BI_Conn_Type == BIConnectionType.Selenium)
                {
                    var refTime = Convert.ToDouble(0);
                    Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref refTime, true);

                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;
                }
                // readObjects takes an array, so the single path is wrapped; only index 0 of the
                // result is read.
                var paths = new string[] { path };

                Selvivik.Data.Service_12C.CatalogObject[] catalogObjectAr = webCatalogService.readObjects(paths, true, Selvivik.Data.Service_12C.ErrorDetailsLevel.FullDetails, Selvivik.Data.Service_12C.ReadObjectsReturnOptions.ObjectAsString, model.SessionId);
                if (catalogObjectAr != null && catalogObjectAr.Length > 0)
                    report = catalogObjectAr[0];

                string catalogobj = string.Empty;
                if (report != null)
                {
                    catalogobj = report.catalogObject;
                    catalogobj = ReAlignxml(catalogobj);
                    Logger4Net.Write(LogLevel.Debug, "Catalog xml generated for : " + path + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Trace, catalogobj);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return report;
        }

        /// <summary>
        /// Same read as GetCatalogObject_11G but with no liveness check and no new session; it
        /// relies on model.SessionId as it stands.
        /// </summary>
        public Selvivik.Data.Service_12C.CatalogObject GetCatalogObject_11GTest(BIModel model, string path)
        {
            Selvivik.Data.Service_12C.CatalogObject report = null;
            try
            {
                var url = model.Url.Split('?').FirstOrDefault();
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int maxServicePointIdleTime = 100;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
                Selvivik.Data.Service_12C.WebCatalogService webCatalogService = new Selvivik.Data.Service_12C.WebCatalogService(url);
                webCatalogService.AllowAutoRedirect = true;
                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                {
                    Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);

                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;

                }
                else if (model.BI_Conn_Type == BIConnectionType.Headless_Browser || model.BI_Conn_Type == BIConnectionType.Selenium)
                {
                    var refTime = Convert.ToDouble(0);
                    Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref refTime, true);

                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;
                }
                var paths = new string[] { path };

                // The proxy's CookieContainer was set above from the BI_Conn_Type branch, so the
                // cookies and the session id travel in the same request.
                Selvivik.Data.Service_12C.CatalogObject[] catalogObjectAr = webCatalogService.readObjects(paths, true, Selvivik.Data.Service_12C.ErrorDetailsLevel.FullDetails, Selvivik.Data.Service_12C.ReadObjectsReturnOptions.ObjectAsString, model.SessionId);
                if (catalogObjectAr != null && catalogObjectAr.Length > 0)
                    report = catalogObjectAr[0];

                string catalogobj = string.Empty;
                if (report != null)
                {
                    catalogobj = report.catalogObject;
                    catalogobj = ReAlignxml(catalogobj);
                    Logger4Net.Write(LogLevel.Debug, "Catalog xml generated for : " + path + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Trace, catalogobj);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return report;
        }

        /// <summary>
        /// Service_10G counterpart of GetCatalogObject_11G. It checks liveness and reconnects as
        /// needed, then reads one object with readObject. Returns null on failure or when the
        /// service returns nothing.
        /// </summary>
        public Selvivik.Data.Service_10G.CatalogObject GetCatalogObject_10G(BIModel model, string path)
        {
            Selvivik.Data.Service_10G.CatalogObject report = null;
            try
            {
                var url = model.Url.Split('?').FirstOrDefault();
                // When the session is judged dead or too old, the model's cookies and wSession are
                // set to null and a new session id is created before the proxy is built.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int maxServicePointIdleTime = 100;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
                Selvivik.Data.Service_10G.WebCatalogService webCatalogService = new Selvivik.Data.Service_10G.WebCatalogService(url);
                webCatalogService.AllowAutoRedirect = true;
                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                {
                    Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;


                }
                else if (model.BI_Conn_Type == BIConnectionType.Headless_Browser || model.BI_Conn_Type == BIConnectionType.Selenium)
                {
                    var refTime = Convert.ToDouble(0);
                    Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref refTime, true);

                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;

                }

                // Only a single path is read here; the result is logged and returned unchanged.
                report = webCatalogService.readObject(path, true, model.SessionId);
                string catalogobj = string.Empty;
                if (report != null)
                {
                    catalogobj = report.catalogObject;
                    catalogobj = ReAlignxml(catalogobj);
                    Logger4Net.Write(LogLevel.Debug, "Catalog xml generated for : " + path + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Trace, catalogobj);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return report;
        }

        /// <summary>
        /// Creates a new session on every call before reading, whatever the state of the old one.
        /// Unlike the liveness path, it does not clear Cookie, Additional_cookie or wSession first,
        /// so CreateSessionId sees the model's existing cookies. The read itself matches
        /// GetCatalogObject_10G.
        /// </summary>
        public Selvivik.Data.Service_10G.CatalogObject GetCatalogObjectWithNewSession_10G(BIModel model, string path)
        {
            Selvivik.Data.Service_10G.CatalogObject report = null;
            try
            {
                var url = model.Url.Split('?').FirstOrDefault();
                // The previous SessionId is overwritten without a logoff, so the server-side
                // session is left to expire.
                model.SessionId = CreateSessionId(model);
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int maxServicePointIdleTime = 100;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
                Selvivik.Data.Service_10G.WebCatalogService webCatalogService = new Selvivik.Data.Service_10G.WebCatalogService(url);
                webCatalogService.AllowAutoRedirect = true;
                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                {
                    Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;


                }
                else if (model.BI_Conn_Type == BIConnectionType.Headless_Browser || model.BI_Conn_Type == BIConnectionType.Selenium)
                {
                    var refTime = Convert.ToDouble(0);
                    Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref refTime, true);

                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;

                }

                report = webCatalogService.readObject(path, true, model.SessionId);
                string catalogobj = string.Empty;
                if (report != null)
                {
                    catalogobj = report.catalogObject;
                    catalogobj = ReAlignxml(catalogobj);
                    Logger4Net.Write(LogLevel.Debug, "Catalog xml generated for : " + path + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Trace, catalogobj);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return report;
        }

        /// <summary>
        /// Service_12C version of GetCatalogObjectWithNewSession_10G. It always creates a new
        /// session without clearing the cookies, then reads the path with readObjects and returns
        /// the first element, or null.
        /// </summary>
        public Selvivik.Data.Service_12C.CatalogObject GetCatalogObjectWithNewSession_11G(BIModel model, string path)
        {
            Selvivik.Data.Service_12C.CatalogObject report = null;
            try
            {
                var url = model.Url.Split('?').FirstOrDefault();
                model.SessionId = CreateSessionId(model);
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int maxServicePointIdleTime = 100;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;
                Selvivik.Data.Service_12C.WebCatalogService webCatalogService = new Selvivik.Data.Service_12C.WebCatalogService(url);
                webCatalogService.AllowAutoRedirect = true;
                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                {
                    Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;

                }
                else if (model.BI_Conn_Type == BIConnectionType.Headless_Browser || model.BI_Conn_Type == BIConnectionType.Selenium)
                {
                    var refTime = Convert.ToDouble(0);
                    Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref refTime, true);

                    var container = DuplicateCookieChecker(model);
                    webCatalogService.CookieContainer = container;

                }
                var paths = new string[] { path };
                // The array holds one path, so at most one object is expected back; an empty or
                // null array leaves report null.
                Selvivik.Data.Service_12C.CatalogObject[] catalogObjectAr = webCatalogService.readObjects(paths, true, Selvivik.Data.Service_12C.ErrorDetailsLevel.FullDetails, Selvivik.Data.Service_12C.ReadObjectsReturnOptions.ObjectAsString, model.SessionId);
                if (catalogObjectAr != null && catalogObjectAr.Length > 0)
                    report = catalogObjectAr[0];
                string catalogobj = string.Empty;
                if (report != null)
                {
                    catalogobj = report.catalogObject;
                    catalogobj = ReAlignxml(catalogobj);
                    Logger4Net.Write(LogLevel.Debug, "Catalog xml generated for : " + path + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Trace, catalogobj);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return report;
        }
        #endregion

        #region Check Session with Obiee
        /// <summary>
        /// Returns true only when a probe succeeds and the cookie session is still within its
        /// refresh interval. With a non-empty SessionId it calls the version-matched
        /// GetSessionEnvironment; an empty SessionId skips every probe and leaves the result false.
        /// If the environment call throws, a second probe lists dashboard reports for Dashboard and
        /// Report models, or reads children for other models, and success there also counts as
        /// alive. The age check at the end can turn any true into false.
        /// </summary>
        public bool IsSessionAlive(BIModel model)
        {
            bool result = false;
            try
            {
                try
                {
                    if (!string.IsNullOrEmpty(model.SessionId))
                    {
                        if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                        {
                            GetSessionEnvironment_10G(model);
                            result = true;
                        }
                        else
                        {
                            GetSessionEnvironment_11G(model);
                            result = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);

                    // Any failure of this second probe is swallowed without logging and leaves the
                    // result false.
                    try
                    {
                        if (model.ModelType == BIModelType.Dashboard || model.ModelType == BIModelType.Report)
                            ExtractDashboardReportListTest(model);
                        else
                        {
                            GetBIModelChildrenTest(model);
                        }
                        result = true;
                    }
                    catch (Exception)
                    {
                        result = false;
                    }
                }
                // The setting is applied with AddSeconds, so a value of 600 makes the method
                // return false from 600 seconds after CookieSession_CreatedTime. If it is not an
                // integer, the interval is 0, and every call after the creation time returns
                // false.
                int cookieSession_IntervalMin = 0;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CookieSessionRefreshInterval"], out cookieSession_IntervalMin);
                var forceRefresh = false;
                bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ForceRefreshObieeSession"].ToString(), out forceRefresh);
                // This check runs after the probes and overrides them. For example, with
                // CookieSession_CreatedTime at T and an interval of 600, a call at T+700 returns
                // false even though GetSessionEnvironment succeeded, so the catalog readers open a
                // new session.
                if (model.CookieSession_CreatedTime.AddSeconds(cookieSession_IntervalMin) <= DateTime.Now)
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }



        #endregion
        #endregion




    }
}
