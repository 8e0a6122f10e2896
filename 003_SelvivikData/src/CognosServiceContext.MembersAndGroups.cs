/*
 * Runs queries against the Cognos content manager SOAP service and returns the matching objects as
 * baseClass arrays. getMembers queries any search path passed in, while getGroups and getAccounts
 * build a search path from a namespace id and ask only for the name and search path of each
 * object. The three methods follow the same steps: set process-wide ServicePointManager options,
 * run a connection check for SAML models, build a contentManagerService1 client, attach a session
 * header, add any extra cookies, then call query. They share the biBusHeaderValue store keyed by
 * the model id. Errors are logged and never rethrown, so callers only get a fallback value.
 */
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using cognosdotnet_10_2;
using Newtonsoft.Json;

namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// Returns null when any step fails, because retValue keeps its initial null and the catch
        /// blocks only log; callers must check for null rather than for an empty array.
        /// </summary>
        public baseClass[] getMembers(BIModel model, string targetSearchPath)
        {
            baseClass[] retValue = null;
            try
            {
                // These ServicePointManager settings are static and apply to every HTTP connection
                // in the process, not only to this client, and each of the three methods sets them
                // again on every call.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                // Accepts a server certificate only when the TLS handshake reports no SSL policy
                // errors; this callback replaces any callback set elsewhere in the process.
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int currentTime = 100;
                // int.TryParse overwrites currentTime even when parsing fails, so the starting
                // value of 100 is not kept: a value that does not parse gives 0.
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out currentTime);
                // The setting is read in seconds and converted to milliseconds, for example a
                // configured 100 becomes 100000 ms.
                System.Net.ServicePointManager.MaxServicePointIdleTime = currentTime * 1000;

                CookieContainer cookieCntr = new CookieContainer();
                // Only the two SAML connection types run the connection check, and it runs before
                // the service client or the header is built.
                if (model.BI_Conn_Type == BIConnectionType.CognosPortalSAML || model.BI_Conn_Type == BIConnectionType.CognosBasicSAML)
                {
                    double durationInMinutes = 0.0;
                    Cookie_Container.CheckSeleniumConnection(model, true, ref durationInMinutes, false, false, false);
                }

                // A new service client is created for each call, so the URL, the timeout and the
                // header below apply only to this request.
                contentManagerService1 cognosMetadataHelper = new contentManagerService1();
                cognosMetadataHelper.Url = model.Url;

                int nTimeout = 0;
                // CommonTimeOut is also read in seconds, for example 120 gives a Timeout of 120000
                // ms; a value that does not parse leaves nTimeout at 0.
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out nTimeout);
                cognosMetadataHelper.Timeout = nTimeout * 1000;

                searchPathSingleObject spBase = new searchPathSingleObject();
                ////Namespaces will reside in the root folder. So specify it
                spBase.Value = "~";

                // The default header carries one cookie variable, cam_passport, whose value is the
                // model's session id.
                biBusHeader bbh = new biBusHeader();
                cookieVar[] cv = new cookieVar[1];
                cv[0] = new cookieVar();
                cv[0].name = "cam_passport";
                cv[0].value = model.SessionId;

                hdrSession hdr = new hdrSession();
                hdr.cookieVars = cv;
                bbh.hdrSession = hdr;
                // A header already stored for this model id is used in place of the one just
                // built, so the newly built cam_passport header only takes effect for models with
                // no stored header.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                    cognosMetadataHelper.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                else
                    cognosMetadataHelper.biBusHeaderValue = bbh;

                if (model.Additional_cookie != null)
                {
                    // The array is sized from one GetCookies call and filled from a second call on
                    // the same URI, so index iVal2 runs from 0 to Count minus 1; an Additional_url
                    // that is not a valid absolute URI throws here, and the general catch block
                    // then logs it.
                    setCookieVar[] setCookieVars = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    int iVal2 = 0;
                    // Each cookie is copied field by field into a setCookieVar, keeping its
                    // domain, name, path and value.
                    foreach (Cookie cookies in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        setCookieVars[iVal2] = new setCookieVar();
                        setCookieVars[iVal2].domain = cookies.Domain;
                        setCookieVars[iVal2].name = cookies.Name;
                        setCookieVars[iVal2].path = cookies.Path;
                        setCookieVars[iVal2].value = cookies.Value;
                        iVal2 = iVal2 + 1;
                    }
                    // The extra login cookies are attached to the header in use and replace any
                    // setCookieVars it already carried.
                    cognosMetadataHelper.biBusHeaderValue.hdrSession.setCookieVars = setCookieVars;
                }
                // Lists the properties the query returns for each object; several entries are
                // named members and the others are numeric casts of propEnum.
                propEnum[] properties = new propEnum[] 
                    { 
                        propEnum.defaultName
                        , propEnum.searchPath
                        , (propEnum)309
                        , (propEnum)242
                        , propEnum.searchPath
                        , propEnum.defaultName
                        , (propEnum)100
                        , (propEnum)188
                        , (propEnum)307
                        , (propEnum)266
                        , (propEnum)115
                        , (propEnum)309
                        , (propEnum)242
                        , (propEnum)272
                        , (propEnum)266
                        , propEnum.defaultName
                        , propEnum.searchPath
                        , (propEnum)272
                        , (propEnum)260
                        , (propEnum)73
                        , (propEnum)82
                        , (propEnum)222
                        , (propEnum)431
                        , (propEnum)469
                        , (propEnum)293
                        , (propEnum)310
                        , (propEnum)19
                        , (propEnum)281
                        , (propEnum)247
                        , (propEnum)439
                        , (propEnum)46
                        , (propEnum)47
                        , (propEnum)48
                        , (propEnum)49
                        , (propEnum)403
                        , (propEnum)404
                        , (propEnum)405
                        , (propEnum)406
                        , propEnum.defaultName
                        , propEnum.searchPath
                        , (propEnum)272
                        , (propEnum)260
                        , (propEnum)73
                        , (propEnum)82
                        , (propEnum)222
                        , (propEnum)431
                        , (propEnum)469
                        , propEnum.searchPath
                        , (propEnum)310
                        , (propEnum)19
                        , (propEnum)281
                    };
                // An empty sort array and default query options leave ordering and paging to the
                // service.
                sort[] sorting = new sort[] { };
                queryOptions queryOptionsInstance = new queryOptions();

                searchPathMultipleObject spMBase = new searchPathMultipleObject();
                spMBase.Value = targetSearchPath;
                // targetSearchPath is passed through unchanged, so the caller decides which
                // objects are matched.
                retValue = cognosMetadataHelper.query(spMBase, properties, sorting, queryOptionsInstance);
            }
            catch (SoapException ex)
            {
                // The SOAP fault is logged twice, once by the static ConvertToString and once by
                // the helper's ToString.
                SoapExceptionHelper soapExceptionHelper = new SoapExceptionHelper(ex);
                // Each log call has its own empty catch, so a failure while formatting or writing
                // one entry neither skips the other nor escapes from the method.
                try
                {
                    Logger4Net.Write(LogLevel.Fatal, SoapExceptionHelper.ConvertToString(ex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Fatal, soapExceptionHelper.ToString());
                }
                catch { }

            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
            // Holds either the query result or null.
            return retValue;
        }
        /// <summary>
        /// Returns the groups found under the given namespace; on failure it returns an empty
        /// array, since objBase starts as a zero-length array and only the query result replaces
        /// it.
        /// </summary>
        public baseClass[] getGroups(BIModel model, string nameSpaceID)
        {
            baseClass[] objBase = new baseClass[0];
            try
            {
                // These connection settings are the same as in getMembers and again change
                // process-wide defaults.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int currentTime = 100;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out currentTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = currentTime * 1000;

                CookieContainer cookieCntr = new CookieContainer();
                if (model.BI_Conn_Type == BIConnectionType.CognosPortalSAML || model.BI_Conn_Type == BIConnectionType.CognosBasicSAML)
                {
                    double durationInMinutes = 0.0;
                    Cookie_Container.CheckSeleniumConnection(model, true, ref durationInMinutes, false, false, false);
                }

                contentManagerService1 cognosMetadataHelper = new contentManagerService1();
                cognosMetadataHelper.Url = model.Url;

                int nTimeout = 0;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out nTimeout);
                cognosMetadataHelper.Timeout = nTimeout * 1000;

                searchPathSingleObject spBase = new searchPathSingleObject();
                ////Namespaces will reside in the root folder. So specify it
                spBase.Value = "~";

                biBusHeader bbh = new biBusHeader();
                cookieVar[] cv = new cookieVar[1];
                cv[0] = new cookieVar();
                cv[0].name = "cam_passport";
                cv[0].value = model.SessionId;

                hdrSession hdr = new hdrSession();
                hdr.cookieVars = cv;
                bbh.hdrSession = hdr;
                // The header stored under the model id carries the session. The additional cookies
                // below are written into the header in use.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                    cognosMetadataHelper.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                else
                    cognosMetadataHelper.biBusHeaderValue = bbh;

                if (model.Additional_cookie != null)
                {
                    // The cookie copy works as in getMembers; the resulting setCookieVars replace
                    // any that the header in use already carried.
                    setCookieVar[] setCookieVars = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    int iVal2 = 0;
                    foreach (Cookie cookies in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        setCookieVars[iVal2] = new setCookieVar();
                        setCookieVars[iVal2].domain = cookies.Domain;
                        setCookieVars[iVal2].name = cookies.Name;
                        setCookieVars[iVal2].path = cookies.Path;
                        setCookieVars[iVal2].value = cookies.Value;
                        iVal2 = iVal2 + 1;
                    }
                    cognosMetadataHelper.biBusHeaderValue.hdrSession.setCookieVars = setCookieVars;
                }

                // nameSpaceID is placed between quotes inside CAMID without any escaping, for
                // example "LDAP" gives CAMID("LDAP")//group, which matches group objects below
                // that namespace.
                string targetSearchPath = "CAMID(\"" + nameSpaceID + "\")//group";
                // Only the default name and the search path are requested for each group.
                propEnum[] properties = new propEnum[] 
                    { 
                        propEnum.defaultName 
                        , propEnum.searchPath 
                    };
                sort[] sorting = new sort[] { };
                queryOptions queryOptionsInstance = new queryOptions();

                searchPathMultipleObject spMBase = new searchPathMultipleObject();
                spMBase.Value = targetSearchPath;
                // objBase is replaced only when query returns normally; if query throws, the empty
                // array is kept.
                objBase = cognosMetadataHelper.query(spMBase, properties, sorting, queryOptionsInstance);
            }
            catch (SoapException ex)
            {
                SoapExceptionHelper soapExceptionHelper = new SoapExceptionHelper(ex);
                try
                {
                    Logger4Net.Write(LogLevel.Fatal, SoapExceptionHelper.ConvertToString(ex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Fatal, soapExceptionHelper.ToString());
                }
                catch { }

            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
            // Holds either the query result or the zero-length array.
            return objBase;
        }
        /// <summary>
        /// Lists the accounts under the given namespace, with the same setup as getGroups and the
        /// same empty-array result on failure.
        /// </summary>
        public baseClass[] getAccounts(BIModel model, string nameSpaceID)
        {
            baseClass[] objBase = new baseClass[0];
            try
            {
                // This method sets the same process-wide ServicePointManager options as the other
                // two methods.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int currentTime = 100;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out currentTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = currentTime * 1000;

                CookieContainer cookieCntr = new CookieContainer();
                if (model.BI_Conn_Type == BIConnectionType.CognosPortalSAML || model.BI_Conn_Type == BIConnectionType.CognosBasicSAML)
                {
                    double durationInMinutes = 0.0;
                    Cookie_Container.CheckSeleniumConnection(model, true, ref durationInMinutes, false, false, false);
                }


                // The timeout is read before the client exists and applied just after it is
                // created; the result is the same as in the other methods.
                int nTimeout = 0;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out nTimeout);

                contentManagerService1 cognosMetadataHelper = new contentManagerService1();

                cognosMetadataHelper.Url = model.Url;
                // nTimeout is given in seconds and is multiplied by 1000 to set the client's
                // Timeout in milliseconds.
                cognosMetadataHelper.Timeout = nTimeout * 1000;

                searchPathSingleObject spBase = new searchPathSingleObject();
                ////Namespaces will reside in the root folder. So specify it
                spBase.Value = "~";



                biBusHeader bbh = new biBusHeader();
                cookieVar[] cv = new cookieVar[1];
                cv[0] = new cookieVar();
                cv[0].name = "cam_passport";
                cv[0].value = model.SessionId;

                hdrSession hdr = new hdrSession();
                hdr.cookieVars = cv;
                bbh.hdrSession = hdr;
                // The header is chosen as in getMembers, with a header stored for this model id
                // taking precedence over the new one.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                    cognosMetadataHelper.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                else
                    cognosMetadataHelper.biBusHeaderValue = bbh;

                // The cookies are attached to whichever header was chosen above, including a
                // stored one.
                if (model.Additional_cookie != null)
                {
                    setCookieVar[] setCookieVars = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    int iVal2 = 0;
                    foreach (Cookie cookies in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        setCookieVars[iVal2] = new setCookieVar();
                        setCookieVars[iVal2].domain = cookies.Domain;
                        setCookieVars[iVal2].name = cookies.Name;
                        setCookieVars[iVal2].path = cookies.Path;
                        setCookieVars[iVal2].value = cookies.Value;
                        iVal2 = iVal2 + 1;
                    }
                    cognosMetadataHelper.biBusHeaderValue.hdrSession.setCookieVars = setCookieVars;
                }

                // The path is built like the group path but ends in //account, for example
                // CAMID("LDAP")//account for a namespace id of LDAP.
                string targetSearchPath = "CAMID(\"" + nameSpaceID + "\")//account";
                propEnum[] properties = new propEnum[] 
                    { 
                        propEnum.defaultName 
                        , propEnum.searchPath 
                    };
                sort[] sorting = new sort[] { };
                queryOptions queryOptionsInstance = new queryOptions();

                searchPathMultipleObject spMBase = new searchPathMultipleObject();
                spMBase.Value = targetSearchPath;
                // Name and search path are all that is returned for each account.
                objBase = cognosMetadataHelper.query(spMBase, properties, sorting, queryOptionsInstance);
            }
            catch (SoapException ex)
            {
                SoapExceptionHelper soapExceptionHelper = new SoapExceptionHelper(ex);
                try
                {
                    Logger4Net.Write(LogLevel.Fatal, SoapExceptionHelper.ConvertToString(ex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Fatal, soapExceptionHelper.ToString());
                }
                catch { }

            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
            // Returns either the query result or the zero-length array.
            return objBase;
        }

    }
}
