/*
 * Runs logical SQL against a BI XML view web service and returns either the rowset text or
 * physical query text read back from the database afterwards. All three public methods follow one
 * flow: read settings from ConfigSharedData, set process-wide ServicePointManager options, strip
 * the query string from model.Url, and replace model.SessionId via CreateSessionId. Each then
 * picks the 10G or 12C client by model.Obiee_webservice_version, attaches cookies for certain
 * connection types and calls executeSQLQuery. They share state only through static
 * ServicePointManager settings and the BIModel passed in, which they change. GetPhysicalQuery
 * reports failures through its message argument, while the other two log and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.Data
{
    public partial class BIServiceContext
    {
        /// <summary>
        /// Index 0 holds an empty string, so the three named entries sit at indexes 1 to 3.
        /// </summary>
        static List<string> signatureLookup = new List<string> { string.Empty, "queryitem1", "dashboarditem1", "dashboardpageitem1" };

        /// <summary>
        /// Runs the logical query only for its side effect and discards the service's answer, then
        /// waits and reads the physical query text from the database by guid. Returns an empty
        /// string if logicalquery is null or empty, or if any step throws. In that case message
        /// carries the error text. subject_area and message are filled by
        /// DBManager.GetPhysicalQueryText on success.
        /// </summary>
        public string GetPhysicalQuery(BIModel model, string logicalquery, string guid, int timeout, ref string subject_area, ref string message)
        {
            string physicalQuery = string.Empty;

            // Seconds to wait between running the query and reading the physical query back. If
            // the setting is missing or not an integer, TryParse leaves 0 and there is no wait.
            int sleppTime = 0;
            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["PhysicalQuerySleepTime"], out sleppTime);

            string physicalQueryParameters = string.Empty;

            // A failed settings lookup falls back to an empty parameter string, so a missing key
            // does not stop the method.
            try
            {
                physicalQueryParameters = ConfigSharedData.Instance.ConfigSettings["PhysicalQueryParameters"].ToString();
            }
            catch
            {
                physicalQueryParameters = string.Empty;
            }
            try
            {
                // These ServicePointManager values are static and apply to every HTTP connection
                // in the process, not only this call. Each method sets them again before every
                // request.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // Accepts a server certificate only when the TLS handshake reports no policy
                // errors at all.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int value = 100;
                // The setting is in seconds and is converted to milliseconds. For example, 100
                // becomes 100000 ms. TryParse writes 0 to value when parsing fails, so the 100
                // preset does not survive a failed parse.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out value);
                ServicePointManager.MaxServicePointIdleTime = value * 1000;

                var url = model.Url.Split('?').FirstOrDefault();
                // Overwrites any session id already on the model. The same id is passed to
                // executeSQLQuery below.
                model.SessionId = CreateSessionId(model);

                // Any version other than ObieePS4 takes the 12C branch. The two branches differ
                // only in the generated client namespace.
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.ObieePS4)
                {
                    // timeout is in seconds and the client's Timeout is in milliseconds. For
                    // example, 30 becomes 30000.
                    var xmlViewService = new Service_10G.XmlViewService(url) { AllowAutoRedirect = true, Timeout = timeout * 1000 };
                    // For the three connection types handled here, Cookie_Container first prepares
                    // cookie data on the model, and DuplicateCookieChecker then builds the
                    // container given to the client. Any other connection type leaves the client's
                    // CookieContainer unset.
                    if (model.BI_Conn_Type == BIConnectionType.ObieeWithSSOAuth)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                        var cookieContainer10G = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer10G;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.ObieeBrowserBasedSSOAuth)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainer10G = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer10G;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.PowerBIServiceNormalLogin || model.BI_Conn_Type == BIConnectionType.PowerBIServiceSSOLogin)
                    {
                        double cookieExpirayRemainTime_ms = 0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref cookieExpirayRemainTime_ms, true, false, false);
                        var cookieContainer10G = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer10G;
                    }
                    // An empty or null query skips the call entirely, so the method returns an
                    // empty string without touching the database.
                    if (!string.IsNullOrEmpty(logicalquery))
                    {
                        // The same guid is passed here and to DBManager.GetPhysicalQueryText
                        // below.
                        logicalquery = CheckForParametersAndUpdateLogicalQuery(logicalquery, physicalQueryParameters, guid);
                        int maxRows = 0;
                        // Caps rows per page using SAMaxRowsCount. A setting that does not parse
                        // gives 0.
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["SAMaxRowsCount"].ToString(), out maxRows);
                        Service_10G.XMLQueryExecutionOptions xmlOptions = new Service_10G.XMLQueryExecutionOptions
                        {
                            maxRowsPerPage = maxRows
                        };
                        // The returned QueryResults is not kept. Only the execution matters here,
                        // because the physical query text is fetched separately afterwards.
                        xmlViewService.executeSQLQuery(logicalquery, Service_10G.XMLQueryOutputFormat.SAWRowsetData, xmlOptions, model.SessionId);
                        // The pause must come between execution and the lookup. The lookup reads
                        // whatever the database holds for this guid at that moment.
                        System.Threading.Thread.Sleep(sleppTime * 1000);
                        // Its result becomes the return value. subject_area and message are passed
                        // through by reference.
                        physicalQuery = DBManager.GetPhysicalQueryText(model, guid, ref subject_area, ref message);
                    }
                }
                else
                {
                    // Same steps as the 10G branch, using the 12C client types.
                    var xmlViewService = new Selvivik.Data.Service_12C.XmlViewService(url) { AllowAutoRedirect = true, Timeout = timeout * 1000 };
                    if (model.BI_Conn_Type == BIConnectionType.ObieeWithSSOAuth)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                        var cookieContainer12C = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer12C;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.ObieeBrowserBasedSSOAuth)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainer12C = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer12C;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.PowerBIServiceNormalLogin || model.BI_Conn_Type == BIConnectionType.PowerBIServiceSSOLogin)
                    {
                        double cookieExpirayRemainTime_ms = 0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref cookieExpirayRemainTime_ms, true, false, false);
                        var cookieContainer12C = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer12C;
                    }
                    if (!string.IsNullOrEmpty(logicalquery))
                    {
                        logicalquery = CheckForParametersAndUpdateLogicalQuery(logicalquery, physicalQueryParameters, guid);
                        int maxRows = 0;
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["SAMaxRowsCount"].ToString(), out maxRows);
                        Service_12C.XMLQueryExecutionOptions xmlOptions = new Service_12C.XMLQueryExecutionOptions
                        {
                            maxRowsPerPage = maxRows
                        };
                        // The result is discarded here too. The sleep and database lookup that
                        // follow supply the return value.
                        xmlViewService.executeSQLQuery(logicalquery, Service_12C.XMLQueryOutputFormat.SAWRowsetData, xmlOptions, model.SessionId);
                        System.Threading.Thread.Sleep(sleppTime * 1000);
                        physicalQuery = DBManager.GetPhysicalQueryText(model, guid, ref subject_area, ref message);
                    }
                }
            }
            catch (SoapException ex)
            {
                // The exception is logged and swallowed, so callers see the failure only through
                // message and an empty return value.
                Logger4Net.WriteException(ex);
                message = ex.Message;
                try
                {
                    // A SOAP fault's Detail usually holds the server's fuller error text. It
                    // replaces ex.Message with carriage returns and line feeds removed, so the
                    // message fits on one line.
                    if (ex.Detail != null)
                    {
                        message = ex.Detail.InnerText.Replace("\r", string.Empty).Replace("\n", string.Empty);
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                // Non-SOAP failures, such as timeouts or cookie setup errors, are also swallowed
                // after logging.
                Logger4Net.WriteException(ex);
                message = ex.Message;
            }
            return physicalQuery;
        }

        /// <summary>
        /// Executes the logical query and returns the rowset string, which holds both schema and
        /// data. sleppTime and physicalQueryParameters are read here but nothing below uses them.
        /// Unlike GetPhysicalQuery, errors are logged, copied into message and rethrown. An empty
        /// query or an empty session id returns an empty string.
        /// </summary>
        public string ExecuteLogicalQuery(BIModel model, string logicalquery, string guid, int timeout, ref string message)
        {
            string result = string.Empty;

            int sleppTime = 0;
            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["PhysicalQuerySleepTime"], out sleppTime);

            string physicalQueryParameters = string.Empty;

            try
            {
                physicalQueryParameters = ConfigSharedData.Instance.ConfigSettings["PhysicalQueryParameters"].ToString();
            }
            catch
            {
                physicalQueryParameters = string.Empty;
            }
            try
            {

                // Same process-wide connection settings as in GetPhysicalQuery, reapplied on every
                // call.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int value = 100;
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out value);
                ServicePointManager.MaxServicePointIdleTime = value * 1000;

                var url = model.Url.Split('?').FirstOrDefault();
                // The session id produced here gates execution below. If CreateSessionId yields
                // null or empty, no request is sent.
                model.SessionId = CreateSessionId(model);

                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.ObieePS4)
                {
                    // Uses the caller's timeout in seconds, converted to milliseconds.
                    var xmlViewService = new Service_10G.XmlViewService(url) { AllowAutoRedirect = true, Timeout = timeout * 1000 };

                    // Cookie setup is identical to GetPhysicalQuery for the same three connection
                    // types.
                    if (model.BI_Conn_Type == BIConnectionType.ObieeWithSSOAuth)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                        var cookieContainer10G = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer10G;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.ObieeBrowserBasedSSOAuth)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainer10G = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer10G;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.PowerBIServiceNormalLogin || model.BI_Conn_Type == BIConnectionType.PowerBIServiceSSOLogin)
                    {
                        double cookieExpirayRemainTime_ms = 0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref cookieExpirayRemainTime_ms, true, false, false);
                        var cookieContainer10G = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer10G;
                    }
                    // Both a non-empty query and a non-empty session id are required. Otherwise
                    // result stays empty and no exception is raised.
                    if (!string.IsNullOrEmpty(logicalquery) && !string.IsNullOrEmpty(model.SessionId))
                    {
                        int maxRows = 0;
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["SAMaxRowsCount"].ToString(), out maxRows);
                        // presentationInfo is requested so the response carries presentation
                        // details along with schema and data.
                        Service_10G.XMLQueryExecutionOptions xmlOptions = new Service_10G.XMLQueryExecutionOptions
                        {
                            maxRowsPerPage = maxRows,
                            presentationInfo = true
                        };
                        // SAWRowsetSchemaAndData asks for the schema together with the rows. The
                        // rowset property holds that content as a string.
                        Service_10G.QueryResults allData = xmlViewService.executeSQLQuery(logicalquery, Service_10G.XMLQueryOutputFormat.SAWRowsetSchemaAndData, xmlOptions, model.SessionId);
                        result = allData.rowset;
                    }
                }
                else
                {
                    // Mirrors the 10G branch with the 12C client and option types.
                    var xmlViewService = new Service_12C.XmlViewService(url) { AllowAutoRedirect = true, Timeout = timeout * 1000 };
                    if (model.BI_Conn_Type == BIConnectionType.ObieeWithSSOAuth)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                        var cookieContainer12C = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer12C;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.ObieeBrowserBasedSSOAuth)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainer12C = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer12C;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.PowerBIServiceNormalLogin || model.BI_Conn_Type == BIConnectionType.PowerBIServiceSSOLogin)
                    {
                        double cookieExpirayRemainTime_ms = 0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref cookieExpirayRemainTime_ms, true, false, false);
                        var cookieContainer12C = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer12C;
                    }
                    if (!string.IsNullOrEmpty(logicalquery) && !string.IsNullOrEmpty(model.SessionId))
                    {
                        int maxRows = 0;
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["SAMaxRowsCount"].ToString(), out maxRows);
                        Service_12C.XMLQueryExecutionOptions xmlOptions = new Service_12C.XMLQueryExecutionOptions
                        {
                            maxRowsPerPage = maxRows,
                            presentationInfo = true
                        };
                        Service_12C.QueryResults allData = xmlViewService.executeSQLQuery(logicalquery, Service_12C.XMLQueryOutputFormat.SAWRowsetSchemaAndData, xmlOptions, model.SessionId);
                        result = allData.rowset;
                    }
                }
                // Logged only after the query returns, so a thrown exception skips this debug
                // line.
                Logger4Net.Write(LogLevel.Debug, "Executing Logical Query : " + logicalquery);

            }
            catch (SoapException ex)
            {
                // Sets message before rethrowing, so a caller that catches the exception can still
                // read the text through the ref argument.
                Logger4Net.WriteException(ex);
                message = ex.Message;
                throw ex;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                message = ex.Message;
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Runs a logical query with a caller-chosen page size and returns the rowset string. When
        /// onlyschema is true, it returns only the schema. No guid or message argument is taken, so
        /// the caller learns of failure only through the rethrown exception. The timeout comes from
        /// the CommonTimeOut setting, not from a parameter.
        /// </summary>
        public string ExecutePromptLogicalQuery(BIModel model, string logicalquery, int rowsCount, bool onlyschema = false)
        {
            string result = string.Empty;

            // sleppTime and physicalQueryParameters are read but not used later in this method.
            int sleppTime = 0;
            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["PhysicalQuerySleepTime"], out sleppTime);

            string physicalQueryParameters = string.Empty;

            try
            {
                physicalQueryParameters = ConfigSharedData.Instance.ConfigSettings["PhysicalQueryParameters"].ToString();
            }
            catch
            {
                physicalQueryParameters = string.Empty;
            }
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int value = 100;
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out value);
                ServicePointManager.MaxServicePointIdleTime = value * 1000;

                var url = model.Url.Split('?').FirstOrDefault();
                // The session id is replaced before each prompt query, as in the other two
                // methods.
                model.SessionId = CreateSessionId(model);

                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.ObieePS4)
                {
                    // Timeout is left out of the initializer because it is set from configuration
                    // on the following lines.
                    var xmlViewService = new Service_10G.XmlViewService(url) { AllowAutoRedirect = true };
                    int commonTimeOut = 0;
                    // CommonTimeOut is in seconds. For example, 60 gives 60000 ms. A value that
                    // does not parse gives 0.
                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeOut);
                    xmlViewService.Timeout = commonTimeOut * 1000;
                    // Same cookie preparation as the other methods, chosen by connection type.
                    if (model.BI_Conn_Type == BIConnectionType.ObieeWithSSOAuth)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                        var cookieContainer10G = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer10G;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.ObieeBrowserBasedSSOAuth)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainer10G = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer10G;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.PowerBIServiceNormalLogin || model.BI_Conn_Type == BIConnectionType.PowerBIServiceSSOLogin)
                    {
                        double cookieExpirayRemainTime_ms = 0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref cookieExpirayRemainTime_ms, true, false, false);
                        var cookieContainer10G = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer10G;
                    }
                    if (!string.IsNullOrEmpty(logicalquery) && !string.IsNullOrEmpty(model.SessionId))
                    {
                        // rowsCount is the caller's page size here, instead of the SAMaxRowsCount
                        // setting used by ExecuteLogicalQuery.
                        Service_10G.XMLQueryExecutionOptions xmlOptions = new Service_10G.XMLQueryExecutionOptions
                        {
                            presentationInfo = true,
                            maxRowsPerPage = rowsCount
                        };
                        // onlyschema picks the SAWRowsetSchema format for column metadata without
                        // rows. false requests schema and data together.
                        if (onlyschema)
                        {
                            Service_10G.QueryResults allData = xmlViewService.executeSQLQuery(logicalquery, Service_10G.XMLQueryOutputFormat.SAWRowsetSchema, xmlOptions, model.SessionId);
                            result = allData.rowset;
                        }
                        else
                        {
                            Service_10G.QueryResults allData = xmlViewService.executeSQLQuery(logicalquery, Service_10G.XMLQueryOutputFormat.SAWRowsetSchemaAndData, xmlOptions, model.SessionId);
                            result = allData.rowset;
                        }
                    }
                }
                else
                {
                    // Repeats the 10G steps with the 12C client: configured timeout, cookies by
                    // connection type, then the query.
                    var xmlViewService = new Service_12C.XmlViewService(url) { AllowAutoRedirect = true };
                    int commonTimeOut = 0;
                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeOut);
                    // Converted from seconds to milliseconds, like the 10G branch.
                    xmlViewService.Timeout = commonTimeOut * 1000;
                    if (model.BI_Conn_Type == BIConnectionType.ObieeWithSSOAuth)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                        var cookieContainer12C = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer12C;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.ObieeBrowserBasedSSOAuth)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainer12C = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer12C;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.PowerBIServiceNormalLogin || model.BI_Conn_Type == BIConnectionType.PowerBIServiceSSOLogin)
                    {
                        double cookieExpirayRemainTime_ms = 0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref cookieExpirayRemainTime_ms, true, false, false);
                        var cookieContainer12C = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer12C;
                    }
                    // Skips execution and returns an empty string when either the query or the
                    // session id is empty.
                    if (!string.IsNullOrEmpty(logicalquery) && !string.IsNullOrEmpty(model.SessionId))
                    {
                        Service_12C.XMLQueryExecutionOptions xmlOptions = new Service_12C.XMLQueryExecutionOptions
                        {
                            presentationInfo = true,
                            maxRowsPerPage = rowsCount
                        };
                        // The same schema-only or schema-and-data choice as the 10G branch.
                        if (onlyschema)
                        {
                            Service_12C.QueryResults allData = xmlViewService.executeSQLQuery(logicalquery, Service_12C.XMLQueryOutputFormat.SAWRowsetSchema, xmlOptions, model.SessionId);
                            result = allData.rowset;
                        }
                        else
                        {
                            Service_12C.QueryResults allData = xmlViewService.executeSQLQuery(logicalquery, Service_12C.XMLQueryOutputFormat.SAWRowsetSchemaAndData, xmlOptions, model.SessionId);
                            result = allData.rowset;
                        }
                    }
                }
                // Written only when execution completed without throwing.
                Logger4Net.Write(LogLevel.Debug, "Executing Prompt Logical Query : " + logicalquery);
            }
            catch (SoapException ex)
            {
                // Logged and rethrown without setting any message, since this method has no
                // message parameter.
                Logger4Net.WriteException(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Adds the model to BICollection every time. The connection settings are applied first
        /// only when the model has no session id yet.
        /// </summary>
        private async void AddBIModel(BIModel model)
        {
            // A model that already carries a session id skips the ServicePointManager setup. It
            // relies on settings applied by an earlier call.
            if (string.IsNullOrEmpty(model.SessionId))
            {
                // url is computed in the same way as in the other methods but is not used again in
                // this method.
                var url = model.Url.Split('?').FirstOrDefault();

                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int value = 100;
                // Seconds converted to milliseconds. A failed parse writes 0 to value, so the idle
                // time becomes 0 ms.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out value);
                ServicePointManager.MaxServicePointIdleTime = value * 1000;
            }
            // Runs whether or not the block above ran, so the add does not depend on the session
            // id.
            BICollection.Add(model);
        }
    }
}
