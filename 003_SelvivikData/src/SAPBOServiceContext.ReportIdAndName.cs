/*
 * Looks up a BI repository object by its CUID and returns either its ID (GetReportID) or its name
 * (GetReportName) as text, or an empty string when a step fails. Both methods follow the same
 * path. They read timeouts from ConfigSharedData, set process-wide ServicePointManager options,
 * call CreateSAPSession, then branch on the model's SDK type. The DOTNET branch queries
 * CI_INFOObjects through the web-services BIPlatform service and scans the returned XML. Any other
 * type sends a GET to the REST infostore endpoint with the model's logon token and cookies, and
 * passes the body to ParseSAPObjects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.DirectoryServices.Protocols;
using System.Net;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.ReportEngine;
using BusinessObjects.DSWS.Session;
using BusinessObjects.DSWS.BIPlatform;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Xml;
using System.Data.SqlClient;
using BusinessObjects.DSWS.BIPlatform.Desktop;
using InfoObjects = BusinessObjects.DSWS.BIPlatform.InfoObjects;

namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Returns the matched object's ID as a string, or an empty string when nothing is parsed
        /// or a step inside the try throws. For example, a DOTNET query whose first result holds an
        /// io:id element containing 1234 yields "1234".
        /// </summary>
        public string GetReportID(BIModel model, string CUID)
        {
            // Stays empty unless a branch assigns it; both catch blocks set it to empty again
            // before returning.
            string REPORTID = string.Empty;
            InfoObjects infoObjects = null;
            // Reader settings for the DOTNET branch: no resolver is attached, so external
            // references are not resolved; DTDs are parsed; and expanded entities may add at most
            // 1024 characters to the document.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;
            int ReportTimeout = 0;
            // TryParse leaves 0 when CommonTimeOut is not an integer. This lookup sits before the
            // try, so an exception from it reaches the caller instead of producing an empty
            // result.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out ReportTimeout);
            try
            {
                //To avoid 417 error during post request
                ServicePointManager.Expect100Continue = false;
                // ServicePointManager members are static, so these assignments affect every later
                // HttpWebRequest in the process, and each call of either method sets them again.
                ServicePointManager.DefaultConnectionLimit = 48;
                // The callback accepts a server certificate only when no SSL policy error is
                // reported, so a name mismatch or an untrusted chain fails the request and ends in
                // the general catch.
                ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };

                // SystemDefault lets the operating system choose the TLS version.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                // To specify CONNECTION_KEEP TIME for URL WebRequests
                int maxSPIdleTime = 100;
                // TryParse writes 0 over the initial 100 when parsing fails; a setting of "120"
                // gives 120 seconds, stored as 120000 ms below.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxSPIdleTime);
                //Set the time limit (in milliseconds) for URL WebRequest
                ServicePointManager.MaxServicePointIdleTime = maxSPIdleTime * 1000;
                
                // The DOTNET (web-services SDK) branch goes through the BIPlatform query.
                // Every other SDK type, and a null sap_bi_sdk_type, goes to the biprws infostore
                // URL instead.
                if( model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.DOTNET)
                {
                    // If wSession is still null after CreateSAPSession, the lookup is skipped and
                    // the method returns an empty string without logging anything.
                    CreateSAPSession(model);
                    if(model.wSession != null)
                    {
						model.wSession.ResetSessionTimeOut();
                        // A failure to set the connection timeout is swallowed, so the query still
                        // runs with the connection's existing timeout.
                        try
                        {
							if (model.wSession != null)
								model.wSession.Connection.TimeOut = ReportTimeout;
                        }
                        catch
                        {

                        }
						// Only the first associated BIPlatform URL is used; an empty array throws
						// IndexOutOfRangeException, which the general catch turns into an empty
						// result.
						String[] assocServices = model.wSession.GetAssociatedServicesURL("BIPlatform");
						BIPlatform biPlatformService = BIPlatform.GetInstance(model.wSession, assocServices[0]);

						// Single quotes in the CUID are doubled so the value stays inside the
						// quoted literal, and a null CUID becomes an empty literal; for example,
						// a'b is sent as si_cuid='a''b'.
						string query = "query://{select * from CI_INFOObjects where si_cuid='" + (CUID ?? string.Empty).Replace("'", "''") + "'}";
						GetOptions options = new GetOptions();
						 //Specifies the page size limit.
						 options.PageSize = 500;
						 // The Specified flag follows the XmlSerializer pattern for optional
						 // values: without it, PageSize is not sent with the request.
						 options.PageSizeSpecified = true;

						ResponseHolder holder = biPlatformService.Get(query.ToString(), options);
						
						// Results come back either as raw XML elements in Any or as typed
						// InfoObject entries; the raw form is checked first and wins when both are
						// present.
						infoObjects = (InfoObjects)holder.InfoObjects;

						string xmlString = string.Empty;
						if (infoObjects != null && infoObjects.Any != null && infoObjects.Any.Count() > 0)
						{

							// Wrapping the first element's inner XML in an InfoData element gives
							// the reader a single root, because that inner content can hold
							// several sibling elements.
							xmlString = ReAlignxml("<InfoData>" + infoObjects.Any[0].InnerXml + "</InfoData>");
							// Every bare '&' is escaped to a numeric reference before parsing,
							// while entities such as "&amp;" are kept. The replacements after
							// ReadInnerXml turn "&amp;" back into "&".
							xmlString = EscapeBareAmpersands(xmlString);


							Logger4Net.Write(LogLevel.Debug, "xml While Parsing SAP Report ID : "+System.Environment.NewLine);
							Logger4Net.Write(LogLevel.Debug, xmlString);

							// Scans forward for the first element whose qualified name upper-cases
							// to IO:ID. So io:id and IO:Id both match, but the same local name
							// under a different prefix does not.
							XmlReader xmlReader = XmlReader.Create(new StringReader(xmlString), settings);
							while (!xmlReader.EOF)
							{
								// MoveToContent skips whitespace, comments and processing
								// instructions, so the test below sees an element or a text node.
								xmlReader.MoveToContent();
								if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToUpper() == "IO:ID")
								{
									// ReadInnerXml returns the element's content with any child
									// markup kept and moves the reader past the end tag. The break
									// stops at the first match, so later io:id elements are
									// ignored.
									REPORTID = xmlReader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
									break;
								}
								else
								{
									// Read advances one node; without it, the loop would test the
									// same node forever. Reaching EOF ends the loop with REPORTID
									// still empty when no io:id element exists.
									xmlReader.Read();
								}
							}
						}
						else if (infoObjects != null && infoObjects.InfoObject != null && infoObjects.InfoObject.Count() > 0)
						{
							// Typed results expose the ID directly; only the first object in the
							// array is used.
							REPORTID = infoObjects.InfoObject[0].ID.ToString();
						}
					}
                }
                else
                {
					// No session check follows in this branch: the request is sent with whatever
					// SessionId and cookie container the model holds after CreateSAPSession.
					CreateSAPSession(model);
					string baseUrl = string.Empty;
					// Everything before the first "biprws" becomes the base. A REST URL of the
					// form <base>/biprws/logon yields <base>/, so the request goes to
					// <base>/biprws/infostore/cuid_<CUID>. A URL without "biprws" is used whole as
					// the base.
					baseUrl = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
					string url = baseUrl + "biprws/infostore/cuid_" + CUID;
					Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
					HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
					try
					{
						string NetworkCredentialsTypeValue = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
						// Enum.Parse throws on an unknown or empty value. The catch below then
						// logs it, and the request goes on with no credentials set. At most one of
						// the three comparisons can match.
						NetWorkConnectionType NetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsTypeValue);
						if (NetworkCredentialsType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
						{
							request.Credentials = CredentialCache.DefaultCredentials;
						}
						if (NetworkCredentialsType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
						{
							request.Credentials = CredentialCache.DefaultNetworkCredentials;
						}
						if (NetworkCredentialsType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
						{
							string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
							string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
							string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
							// Custom credentials take the user name, password and domain from
							// configuration each time a request is built.
							request.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain); ;
						}
					}
					catch (Exception ex)
					{
						Logger4Net.WriteException(ex);
					}
					request.Method = "GET";
					request.Accept = "*/*";
					// HttpWebRequest.Timeout is in milliseconds, so a CommonTimeOut of 30 gives
					// 30000.
					request.Timeout = ReportTimeout * 1000;
					request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
					bool IncludeAutoRedirect = false;
					// An unparsable WebRequestAutoRedirect counts as false.
					bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out IncludeAutoRedirect);
					request.AllowAutoRedirect = IncludeAutoRedirect;
					int MaximumAutomaticRedirections;
					// The redirect limit is set only when WebRequestAutoRedirect parses as
					// true; otherwise redirects are not followed. An unparsable
					// maximum becomes 0, which the property rejects by throwing, and that reaches
					// the general catch.
					if (IncludeAutoRedirect)
					{
						request.AllowAutoRedirect = IncludeAutoRedirect;
						MaximumAutomaticRedirections = 0;
						int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
						request.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
					}
					bool IncludeKeepAlive = false;
					// An unparsable IncludeKeepAlive counts as false, which closes the connection
					// after the response.
					bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
					request.KeepAlive = IncludeKeepAlive;
					// The logon token travels in the X-SAP-LogonToken header, and the model's
					// cookie container supplies and collects cookies for this request.
					request.Headers.Set("X-SAP-LogonToken", model.SessionId);
					request.CookieContainer = model.Additional_cookie;
					string data;
					// GetResponse throws WebException on error status codes and on timeouts, which
					// the general catch turns into an empty result. The using blocks close the
					// stream and the response before parsing starts.
					using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
					using (var streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
					{
						data = streamReader.ReadToEnd();
					}
					// ParseSAPObjects turns the body into BIModel entries, and the first entry
					// supplies the ID. An empty list makes sapObject null, and the resulting
					// NullReferenceException also ends in the general catch.
					List<BIModel> lstObjects = ParseSAPObjects(data);                    
					BIModel sapObject = lstObjects.FirstOrDefault();
					REPORTID = sapObject.Id.ToString();
				}
            }
            catch (DSWSException err) 
            {
                // DSWSException comes from the web-services SDK calls; the result is cleared and
                // the exception's details are logged piece by piece.
                REPORTID = string.Empty;
                
                Logger4Net.WriteException(err);
                // Each write has its own try, so a failing write, such as a null InnerException
                // throwing on ToString, does not skip the others, and the method still returns the
                // empty string.
                try
                {
                    Logger4Net.Write(LogLevel.Error, err.CauseMessage);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, err.StackTrace);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, err.Message);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, err.InnerException.ToString());
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Any other failure inside the try, from HTTP, parsing or configuration lookups,
                // is logged and returns an empty string.
                REPORTID = string.Empty;
                Logger4Net.WriteException(ex);
            }
            return REPORTID;
        }
        /// <summary>
        /// Performs the same lookup as GetReportID but returns the object's name. The name comes
        /// from io:name in the raw XML, from InfoObject.Name in typed results, or from BIModel.Name
        /// in the REST body. It does not reset the session timeout before querying, and its REST
        /// branch can send several requests.
        /// </summary>
        public string GetReportName(BIModel model, string CUID)
        {
            string REPORTNAME = string.Empty;
            InfoObjects infoObjects = null;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;
            int ReportTimeout = 0;
            // This lookup also sits outside the try, so an exception from it reaches the caller.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out ReportTimeout);
            try
            {
                //To avoid 417 error during post request
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };

                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                // To specify CONNECTION_KEEP TIME for URL WebRequests
                int maxSPIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxSPIdleTime);
                //Set the time limit (in milliseconds) for URL WebRequest
                ServicePointManager.MaxServicePointIdleTime = maxSPIdleTime * 1000;
				
				// A DOTNET SDK type goes through the BIPlatform query; any other or missing type
				// goes through the REST infostore endpoint.
				if( model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.DOTNET)
                {
                    CreateSAPSession(model);
                    // A null session after CreateSAPSession leaves REPORTNAME empty without any
                    // log entry.
                    if(model.wSession != null)
                    {
                        try
                        {
							if (model.wSession != null)
								model.wSession.Connection.TimeOut = ReportTimeout;
                        }
                        catch
                        {

                        }
						String[] assocServices = model.wSession.GetAssociatedServicesURL("BIPlatform");
						BIPlatform biPlatformService = BIPlatform.GetInstance(model.wSession, assocServices[0]);

						// Quotes are doubled and a null CUID is sent as an empty literal, as in
						// the ID lookup.
						string query = "query://{select * from CI_INFOObjects where si_cuid='" + (CUID ?? string.Empty).Replace("'", "''") + "'}";
						GetOptions options = new GetOptions();
						 //Specifies the page size limit.
						 options.PageSize = 500;
						 options.PageSizeSpecified = true;

						 ResponseHolder holder = biPlatformService.Get(query.ToString(), options);

						infoObjects = (InfoObjects)holder.InfoObjects;

						string xmlString = string.Empty;
						if (infoObjects != null && infoObjects.Any != null && infoObjects.Any.Count() > 0)
						{

							xmlString = ReAlignxml("<InfoData>" + infoObjects.Any[0].InnerXml + "</InfoData>");
							// Bare ampersands are escaped before parsing, as in GetReportID, so
							// the reader does not reject the fragment.
							xmlString = EscapeBareAmpersands(xmlString);


							Logger4Net.Write(LogLevel.Debug, "xml While Parsing SAP Report Name : " + System.Environment.NewLine);
							Logger4Net.Write(LogLevel.Debug, xmlString);

							XmlReader xmlReader = XmlReader.Create(new StringReader(xmlString), settings);
							while (!xmlReader.EOF)
							{
								xmlReader.MoveToContent();
								// Matches io:name case-insensitively by upper-casing the qualified
								// name; the first match wins and ends the scan.
								if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToUpper() == "IO:NAME")
								{
									// Escaped ampersands become "&" again, so a content of R&amp;D
									// returns R&D.
									REPORTNAME = xmlReader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
									break;
								}
								else
								{
									xmlReader.Read();
								}
							}
						}
						else if (infoObjects != null && infoObjects.InfoObject != null && infoObjects.InfoObject.Count() > 0)
						{
							// Typed results give the name of the first object only.
							REPORTNAME = infoObjects.InfoObject[0].Name.ToString();
						}
					}
                }
                else
                {
					CreateSAPSession(model);
					string baseUrl = string.Empty;
					baseUrl = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
					// When Paths is set, it is split on '|' and one GET is sent per piece. Each
					// response overwrites REPORTNAME, so the last request's name is returned.
					// Empty pieces still count: A|B| gives three requests.
					if (!string.IsNullOrEmpty(model.Paths))
					{
						string[] paths = model.Paths.Split('|');
						foreach (string path in paths)
						{
							string url = baseUrl + "biprws/infostore/cuid_" + CUID;
							Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
							HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
							try
							{
								string NetworkCredentialsTypeValue = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
								NetWorkConnectionType NetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsTypeValue);
								if (NetworkCredentialsType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
								{
									request.Credentials = CredentialCache.DefaultCredentials;
								}
								if (NetworkCredentialsType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
								{
									request.Credentials = CredentialCache.DefaultNetworkCredentials;
								}
								if (NetworkCredentialsType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
								{
									string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
									string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
									string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
									request.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain); ;
								}
							}
							catch (Exception ex)
							{
								Logger4Net.WriteException(ex);
							}
							request.Method = "GET";
							request.Accept = "*/*";
							// Same millisecond conversion as the ID lookup; a CommonTimeOut of 0
							// gives a request timeout of 0.
							request.Timeout = ReportTimeout * 1000;
							request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
							bool IncludeAutoRedirect = false;
							bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out IncludeAutoRedirect);
							request.AllowAutoRedirect = IncludeAutoRedirect;
							int MaximumAutomaticRedirections;
							if (IncludeAutoRedirect)
							{
								request.AllowAutoRedirect = IncludeAutoRedirect;
								MaximumAutomaticRedirections = 0;
								int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
								request.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
							}
							bool IncludeKeepAlive = false;
							bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
							request.KeepAlive = IncludeKeepAlive;
							// Every iteration sends the same token and shares the model's cookie
							// container, so cookies set by one response reach the next request.
							request.Headers.Set("X-SAP-LogonToken", model.SessionId);
							request.CookieContainer = model.Additional_cookie;
							string data;
							using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
							using (var streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
							{
								data = streamReader.ReadToEnd();
							}
							List<BIModel> lstObjects = ParseSAPObjects(data);
							BIModel sapObject = lstObjects.FirstOrDefault();
							// An exception in any iteration leaves the loop at once, and the catch
							// returns an empty name, dropping names read in earlier iterations.
							REPORTNAME = sapObject.Name;
						}
					}
					else 
					{
						// Without Paths, a single request is sent, built the same way as in
						// GetReportID.
						string url = baseUrl + "biprws/infostore/cuid_" + CUID;
						Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
						HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
						try
						{
							string NetworkCredentialsTypeValue = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
							NetWorkConnectionType NetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), NetworkCredentialsTypeValue);
							if (NetworkCredentialsType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
							{
								request.Credentials = CredentialCache.DefaultCredentials;
							}
							if (NetworkCredentialsType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
							{
								request.Credentials = CredentialCache.DefaultNetworkCredentials;
							}
							if (NetworkCredentialsType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
							{
								string CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
								string CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
								string CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
								request.Credentials = new NetworkCredential(CustomNetworkCredentialsUserName, CustomNetworkCredentialsPassword, CustomNetworkCredentialsDomain); ;
							}
						}
						catch (Exception ex)
						{
							Logger4Net.WriteException(ex);
						}
						request.Method = "GET";
						request.Accept = "*/*";
						request.Timeout = ReportTimeout * 1000;
						request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
						bool IncludeAutoRedirect = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out IncludeAutoRedirect);
						request.AllowAutoRedirect = IncludeAutoRedirect;
						int MaximumAutomaticRedirections;
						if (IncludeAutoRedirect)
						{
							request.AllowAutoRedirect = IncludeAutoRedirect;
							MaximumAutomaticRedirections = 0;
							int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
							request.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
						}
						bool IncludeKeepAlive = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
						request.KeepAlive = IncludeKeepAlive;
						request.Headers.Set("X-SAP-LogonToken", model.SessionId);
						// The shared cookie container means cookies from this response stay on the
						// model for later calls.
						request.CookieContainer = model.Additional_cookie;
						string data;
						using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
						using (var streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
						{
							data = streamReader.ReadToEnd();
						}
						List<BIModel> lstObjects = ParseSAPObjects(data);
						BIModel sapObject = lstObjects.FirstOrDefault();
						// A null first entry from ParseSAPObjects throws here and yields an empty
						// name through the general catch.
						REPORTNAME = sapObject.Name;
					}
				}
            }
            catch (DSWSException err)
            {
                // Same handling as GetReportID: the name is cleared, so the caller sees an empty
                // string, and the SDK details are logged.
                REPORTNAME = string.Empty;
                
                Logger4Net.WriteException(err);
                // Each write is guarded separately, so a failure in one, such as a null
                // InnerException, does not stop the others.
                try
                {
                    Logger4Net.Write(LogLevel.Error, err.CauseMessage);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, err.StackTrace);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, err.Message);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, err.InnerException.ToString());
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Other failures inside the try are logged and return an empty name instead of
                // propagating.
                REPORTNAME = string.Empty;
                Logger4Net.WriteException(ex);
            }
            return REPORTNAME;
        }
    }
}
