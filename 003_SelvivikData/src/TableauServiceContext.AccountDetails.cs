/*
 * Fetches, for one item named by account_model, the related accounts or permission entries from
 * the Tableau server's REST API and returns them as one collection ordered by Account_Name. It
 * first sets process-wide connection options. It then keeps the model's session when
 * IsSessionAlive reports it alive, and otherwise signs in again through CreateSessionIdwithSite.
 * It derives the API base from model.SAP_Rest_Url. Each listing is read page by page: a URL built
 * from that base, model.SiteId and Account_id; a request configured from shared configuration that
 * carries the session token and cookies; then ParseTableauPagination for the reported total and
 * ParseTableauUserOrGroup for the entries.
 */
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Net.Security;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows.Controls;
using System.Xml.Linq;
using Telerik.Windows.Controls;

namespace Selvivik.Data
{
	public partial class TableauServiceContext
	{
		/// <summary>
		/// Collects accounts for one item over the server's web API, depending on
		/// account_model.Account_Type: workbooks a user can reach, users in a group, permissions on
		/// a project plus its default data source and workbook permissions, or permissions on a
		/// data source. Any exception stops all further requests and is only logged, so the caller
		/// gets whatever pages were read before the failure. An empty collection means either
		/// nothing was found or the very first call failed. timeout is in seconds.
		/// </summary>
		public async Task<OBIEEAccountsCollection> LoadAccountDetails(BIModel model, OBIEEAccounts account_model, int timeout)
		{
			// Declared outside the try so that the return after the catch can still hand back
			// whatever was added before an exception.
			OBIEEAccountsCollection userOrGroupOrProjectAccounts = new OBIEEAccountsCollection();
			try
			{
				// These ServicePointManager settings are process-wide. They affect every HTTP
				// connection the application opens afterwards, not just the calls made here.
				ServicePointManager.Expect100Continue = false;
				// DefaultConnectionLimit is applied when a ServicePoint for a host is first
				// created. The limit of 48 concurrent connections per host therefore reaches only
				// hosts this process has not yet contacted, and a ServicePoint made earlier keeps
				// the limit it started with.
				ServicePointManager.DefaultConnectionLimit = 48;
				// Accepts a server certificate only when the platform reports no chain, name or
				// availability errors.
				ServicePointManager.ServerCertificateValidationCallback = (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
				// Assignment replaces, rather than adds to, whatever protocol set was configured
				// before, so every later connection in the process offers TLS 1.2 alone. A server
				// that cannot negotiate it fails the handshake inside GetResponse, and that
				// exception ends the method through the outer catch.
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
				int MaxServicePointIdleTime = 100;
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
				// The setting is in seconds and the property takes milliseconds; 100 becomes
				// 100000. A missing value leaves 0.
				ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
				// Repeated login is not required, retain the session state to use it
				if (!IsSessionAlive(model))
				{
					// All four session fields are cleared before signing in, so nothing from the
					// lapsed session stays on the model, and SessionId then takes whatever
					// CreateSessionIdwithSite returns. Every page request below sends SessionId in
					// its auth header and uses Additional_cookie as its cookie container. The
					// values the sign-in leaves here are exactly what those requests carry.
					model.SessionId = string.Empty;
					model.Cookie = null;
					model.Additional_cookie = null;
					model.wSession = null;
					model.SessionId = this.CreateSessionIdwithSite(model, false);
				}
				// The API base is the text before the first occurrence of "auth". For example, a
				// sign-in address of the form base/api/auth/signin gives base/api/, and its
				// trailing slash is what lets "sites/" be appended directly below. The split
				// matches "auth" anywhere in the string, and an address without it is used whole.
				// A null SAP_Rest_Url throws here, so the method returns an empty collection.
				string apiUrl = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
				// The four branches are exclusive, and any other Account_Type sends no request and
				// leaves the result empty. The branches differ only in the paths requested, the
				// label given to ParseTableauUserOrGroup and, for projects, the number of listings
				// read in turn.
				if (account_model.Account_Type == OBIEEAccountType.Users)
				{
					// pageSize is both sent in the query and used in the stop test. With a
					// pageSize of 0 the test becomes totalItems < 0, so it never fires on a
					// non-negative total, and only pageCount and the empty-page check end the
					// loop.
					int pageSize = 1000;
					// int.TryParse writes 0 to its out value when parsing fails, so the defaults
					// of 1000 here and below never survive a missing or bad setting. A pageCount
					// of 0 means no request is sent at all.
					int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out pageSize);
					int pageCount = 0;
					int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out pageCount);
					int totalItems = 1000;
					// Paging rule: a page is requested while pageNumber * pageSize does not exceed
					// the total reported by the previous page. totalItems starts at 1000 only so
					// that the first page is always requested. Example: pageSize 100 and a total
					// of 250 fetches pages 1, 2 and 3, then stops at pageNumber 3 because 250 <
					// 300. With a total of exactly 200, page 3 is still requested; it comes back
					// empty and the empty-page check ends the loop. pageCount is a hard cap on the
					// number of requests either way.
					for (int pageNumber = 0; pageNumber < pageCount; pageNumber++)
					{
						// If a page reports a total of 0, the next pass stops here, since 0 < 1 *
						// pageSize for any positive pageSize. A listing whose total reads as 0
						// therefore yields at most one page.
						if (totalItems < pageNumber * pageSize)
						{
							break;
						}
						// The loop index starts at 0 for the stop test while the query numbers
						// pages from 1, so index 0 requests pageNumber=1 and index 2 requests
						// pageNumber=3. string.Concat turns pageSize and that sum into text with
						// their ToString.
						string requestUrl = string.Concat(new object[]
						{
							apiUrl,
							"sites/",
							model.SiteId,
							"/users/",
							account_model.Account_id,
							"/workbooks?sort=name:desc&pageSize=",
							pageSize,
							"&pageNumber=",
							pageNumber + 1
						});
						// Logged before the request is sent, so the log names the URL that was
						// being fetched even when the request then fails.
						Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + requestUrl);
						// A new HttpWebRequest is created and configured in full for every page.
						// Each setting below is read from configuration again for that page, so a
						// changed setting takes effect from the next page on.
						HttpWebRequest httpWebRequest = WebRequest.Create(requestUrl) as HttpWebRequest;
						try
						{
							// Network Credentials.
							string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
							// Enum.Parse throws when the setting names no member. The catch below
							// only logs that, and the request then goes out with no network
							// credentials.
							NetWorkConnectionType networkCredentialsTypeEnumType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
							// These are three separate tests, but the parsed value can match only
							// one of the names, so at most one assignment runs. An enum member
							// other than these three leaves Credentials unset.
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
							{
								httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
							}
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
							{
								httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
							}
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
							{
								// The custom user name, password and domain are read from
								// configuration on every page request and wrapped in a
								// NetworkCredential. The request offers that credential when the
								// server challenges for authentication.
								string usrname = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
								string pwd = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
								string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
								httpWebRequest.Credentials = new NetworkCredential(usrname, pwd, domain);
							}
						}
						catch (Exception ex)
						{
							Logger4Net.WriteException(ex);
						}
						httpWebRequest.Accept = "*/*";
						// timeout is in seconds and HttpWebRequest.Timeout is in milliseconds; 30
						// becomes 30000.
						httpWebRequest.Timeout = timeout * 1000;
						httpWebRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
						// bool.TryParse accepts only True or False, in any letter case and with
						// surrounding white space. Any other text, such as yes or 1, leaves
						// AutoRedirect false, so redirects are not followed.
						bool AutoRedirect = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
						httpWebRequest.AllowAutoRedirect = AutoRedirect;
						// The redirect limit is applied only when auto-redirect is switched on.
						// HttpWebRequest rejects a maximum of zero or less, and that exception
						// reaches the outer catch and ends the whole method.
						if (AutoRedirect)
						{
							httpWebRequest.AllowAutoRedirect = AutoRedirect;
							int MaxnoOfRedirects = 0;
							int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaxnoOfRedirects);
							httpWebRequest.MaximumAutomaticRedirections = MaxnoOfRedirects;
						}
						// The same parsing rule applies here: anything but True, in any letter
						// case, turns keep-alive off. Each request then asks the server to close
						// its connection after the response, so the next page opens a new one.
						bool includekeepalive = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includekeepalive);
						httpWebRequest.KeepAlive = includekeepalive;
						// The session token from sign-in goes in this header on every page
						// request. Its cookies are attached alongside it.
						httpWebRequest.Headers.Add("X-Tableau-auth", model.SessionId);
						// The container is the model's own object, not a copy. Cookies the server
						// sets on this response are stored in model.Additional_cookie and go out
						// with the next page and with later calls on the same model. A null
						// container means no cookies are sent or kept.
						httpWebRequest.CookieContainer = model.Additional_cookie;
						// GetResponse throws for non-success status codes, such as an expired
						// token or a missing item. That ends all paging through the outer catch.
						string content;
						// GetResponse blocks the calling thread. The method contains no await, so
						// it runs to completion on the caller's thread and the task it returns is
						// already finished, with every page and listing read one after another.
						using (HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse)
						using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
						{
							// The body is read whole as UTF-8, and both using blocks close the
							// stream and the response before parsing starts, so the connection is
							// released even when the parsers throw.
							content = streamReader.ReadToEnd();
						}
						// The total from this page decides whether the next page is requested.
						totalItems = this.ParseTableauPagination(content);
						List<OBIEEAccounts> aclAccounts = this.ParseTableauUserOrGroup(model, timeout, content, OBIEEAccountType.Users, "");
						// An empty page ends paging even if the reported total suggests more items
						// remain.
						if (aclAccounts.Count <= 0)
						{
							break;
						}
						// Each page is added as its own collection. The combined result is only
						// flattened and ordered at the end of the method.
						userOrGroupOrProjectAccounts.Add(new OBIEEAccountsCollection(aclAccounts));
					}
				}
				else if (account_model.Account_Type == OBIEEAccountType.CatalogGroups)
				{
					// Reads the members of the group whose id is Account_id, using the same
					// settings, paging rule and request setup as the user branch; only the path
					// differs.
					int pageSize = 1000;
					int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out pageSize);
					int pageCount = 0;
					int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out pageCount);
					int totalItems = 1000;
					for (int pageNumber = 0; pageNumber < pageCount; pageNumber++)
					{
						if (totalItems < pageNumber * pageSize)
						{
							break;
						}
						// Example: with site S, group G and pageSize 500, loop index 1 gives
						// base/sites/S/groups/G/users?sort=name:desc&pageSize=500&pageNumber=2.
						string requestUrl = string.Concat(new object[]
						{
							apiUrl,
							"sites/",
							model.SiteId,
							"/groups/",
							account_model.Account_id,
							"/users?sort=name:desc&pageSize=",
							pageSize,
							"&pageNumber=",
							pageNumber + 1
						});
						Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + requestUrl);

						// From here to the read of the response, the setup repeats the user branch
						// line for line. The same block appears once per listing, six times in
						// all, so a change to one copy has to be made in every copy to keep the
						// requests alike.
						HttpWebRequest httpWebRequest = WebRequest.Create(requestUrl) as HttpWebRequest;
						try
						{
							// Network Credentials.
							string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
							// Because parsing happens inside the page loop, an unrecognised
							// NetworkCredentialsType writes one exception entry to the log for
							// every page requested, not once per call.
							NetWorkConnectionType networkCredentialsTypeEnumType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
							{
								httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
							}
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
							{
								httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
							}
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
							{
								string usrname = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
								string pwd = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
								string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
								httpWebRequest.Credentials = new NetworkCredential(usrname, pwd, domain);
							}
						}
						catch (Exception ex)
						{
							Logger4Net.WriteException(ex);
						}
						httpWebRequest.Accept = "*/*";
						httpWebRequest.Timeout = timeout * 1000;
						httpWebRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
						bool AutoRedirect = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
						httpWebRequest.AllowAutoRedirect = AutoRedirect;
						if (AutoRedirect)
						{
							httpWebRequest.AllowAutoRedirect = AutoRedirect;
							int MaxnoOfRedirects = 0;
							int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaxnoOfRedirects);
							httpWebRequest.MaximumAutomaticRedirections = MaxnoOfRedirects;
						}
						bool includekeepalive = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includekeepalive);
						httpWebRequest.KeepAlive = includekeepalive;
						httpWebRequest.Headers.Add("X-Tableau-auth", model.SessionId);
						httpWebRequest.CookieContainer = model.Additional_cookie;
						string content;
						using (HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse)
						using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
						{
							content = streamReader.ReadToEnd();
						}
						totalItems = this.ParseTableauPagination(content);
						// Group members are parsed with the Users account type, the same as in the
						// user branch.
						List<OBIEEAccounts> aclAccounts = this.ParseTableauUserOrGroup(model, timeout, content, OBIEEAccountType.Users, "");
						if (aclAccounts.Count <= 0)
						{
							break;
						}
						userOrGroupOrProjectAccounts.Add(new OBIEEAccountsCollection(aclAccounts));
					}
				}
				else if (account_model.Account_Type == OBIEEAccountType.Projects)
				{
					// Project accounts come from three listings read one after another, all with
					// the same pageSize and pageCount and all appended to the same result. They
					// are the project's own permissions, then its default permissions for data
					// sources, then its default permissions for workbooks. An exception during one
					// listing ends the method before any later listing is requested.
					int pageSize = 1000;
					int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out pageSize);
					int pageCount = 0;
					int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out pageCount);
					int totalItems = 1000;
					for (int pageNumber = 0; pageNumber < pageCount; pageNumber++)
					{
						if (totalItems < pageNumber * pageSize)
						{
							break;
						}
						string requestUrl = string.Concat(new object[]
						{
							apiUrl,
							"sites/",
							model.SiteId,
							"/projects/",
							account_model.Account_id,
							"/permissions?sort=name:desc&pageSize=",
							pageSize,
							"&pageNumber=",
							pageNumber + 1
						});
						Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + requestUrl);

						HttpWebRequest httpWebRequest = WebRequest.Create(requestUrl) as HttpWebRequest;
						try
						{
							// Network Credentials.
							string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
							NetWorkConnectionType networkCredentialsTypeEnumType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
							{
								httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
							}
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
							{
								httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
							}
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
							{
								string usrname = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
								string pwd = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
								string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
								httpWebRequest.Credentials = new NetworkCredential(usrname, pwd, domain);
							}
						}
						catch (Exception ex)
						{
							Logger4Net.WriteException(ex);
						}
						httpWebRequest.Accept = "*/*";
						httpWebRequest.Timeout = timeout * 1000;
						httpWebRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
						bool AutoRedirect = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
						httpWebRequest.AllowAutoRedirect = AutoRedirect;
						if (AutoRedirect)
						{
							httpWebRequest.AllowAutoRedirect = AutoRedirect;
							int MaxnoOfRedirects = 0;
							int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaxnoOfRedirects);
							httpWebRequest.MaximumAutomaticRedirections = MaxnoOfRedirects;
						}
						bool includekeepalive = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includekeepalive);
						httpWebRequest.KeepAlive = includekeepalive;
						httpWebRequest.Headers.Add("X-Tableau-auth", model.SessionId);
						httpWebRequest.CookieContainer = model.Additional_cookie;
						string content;
						using (HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse)
						using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
						{
							content = streamReader.ReadToEnd();
						}
						totalItems = this.ParseTableauPagination(content);
						// The label passed here marks which listing an entry came from. The other
						// project and data source calls pass their own labels.
						List<OBIEEAccounts> aclAccounts = this.ParseTableauUserOrGroup(model, timeout, content, OBIEEAccountType.Users, "Project Permissions : ");
						if (aclAccounts.Count <= 0)
						{
							break;
						}
						userOrGroupOrProjectAccounts.Add(new OBIEEAccountsCollection(aclAccounts));
					}

					// This counter is separate, so the first listing's total does not cut short
					// this one's paging.
					int totalItems1 = 1000;
					// The loop index starts over at 0, so this listing is read from page 1 again
					// and is capped by the same pageCount as the first. An empty first listing
					// does not stop it, since that break leaves only the earlier loop.
					for (int pageNumber = 0; pageNumber < pageCount; pageNumber++)
					{
						if (totalItems1 < pageNumber * pageSize)
						{
							break;
						}
						// Same URL shape as the first listing, with the
						// default-permissions/datasources path in place of permissions and the
						// same 1-based page number.
						string requestUrl = string.Concat(new object[]
						{
							apiUrl,
							"sites/",
							model.SiteId,
							"/projects/",
							account_model.Account_id,
							"/default-permissions/datasources?sort=name:desc&pageSize=",
							pageSize,
							"&pageNumber=",
							pageNumber + 1
						});
						Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + requestUrl);

						HttpWebRequest httpWebRequest = WebRequest.Create(requestUrl) as HttpWebRequest;
						try
						{
							// Network Credentials.
							string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
							NetWorkConnectionType networkCredentialsTypeEnumType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
							{
								httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
							}
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
							{
								httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
							}
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
							{
								string usrname = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
								string pwd = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
								string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
								httpWebRequest.Credentials = new NetworkCredential(usrname, pwd, domain);
							}
						}
						catch (Exception ex)
						{
							Logger4Net.WriteException(ex);
						}
						httpWebRequest.Accept = "*/*";
						httpWebRequest.Timeout = timeout * 1000;
						httpWebRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
						bool AutoRedirect = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
						httpWebRequest.AllowAutoRedirect = AutoRedirect;
						if (AutoRedirect)
						{
							httpWebRequest.AllowAutoRedirect = AutoRedirect;
							int MaxnoOfRedirects = 0;
							int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaxnoOfRedirects);
							httpWebRequest.MaximumAutomaticRedirections = MaxnoOfRedirects;
						}
						bool includekeepalive = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includekeepalive);
						httpWebRequest.KeepAlive = includekeepalive;
						httpWebRequest.Headers.Add("X-Tableau-auth", model.SessionId);
						httpWebRequest.CookieContainer = model.Additional_cookie;
						string content;
						using (HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse)
						using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
						{
							content = streamReader.ReadToEnd();
						}
						totalItems1 = this.ParseTableauPagination(content);
						List<OBIEEAccounts> aclAccounts = this.ParseTableauUserOrGroup(model, timeout, content, OBIEEAccountType.Users, "Datasource Default Permissions : ");
						if (aclAccounts.Count <= 0)
						{
							break;
						}
						userOrGroupOrProjectAccounts.Add(new OBIEEAccountsCollection(aclAccounts));
					}
					// Same pattern again for the third listing, with its own starting total.
					int totalItems2 = 1000;
					// The workbook listing runs after the data-source listing whether or not that
					// one returned anything, again from page 1 and up to pageCount pages.
					for (int pageNumber = 0; pageNumber < pageCount; pageNumber++)
					{
						if (totalItems2 < pageNumber * pageSize)
						{
							break;
						}
						// Only the final path segment, workbooks, sets this listing apart from the
						// previous one.
						string requestUrl = string.Concat(new object[]
						{
							apiUrl,
							"sites/",
							model.SiteId,
							"/projects/",
							account_model.Account_id,
							"/default-permissions/workbooks?sort=name:desc&pageSize=",
							pageSize,
							"&pageNumber=",
							pageNumber + 1
						});
						Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + requestUrl);

						HttpWebRequest httpWebRequest = WebRequest.Create(requestUrl) as HttpWebRequest;
						try
						{
							// Network Credentials.
							string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
							NetWorkConnectionType networkCredentialsTypeEnumType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
							{
								httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
							}
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
							{
								httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
							}
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
							{
								string usrname = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
								string pwd = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
								string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
								httpWebRequest.Credentials = new NetworkCredential(usrname, pwd, domain);
							}
						}
						catch (Exception ex)
						{
							Logger4Net.WriteException(ex);
						}
						httpWebRequest.Accept = "*/*";
						httpWebRequest.Timeout = timeout * 1000;
						httpWebRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
						bool AutoRedirect = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
						httpWebRequest.AllowAutoRedirect = AutoRedirect;
						if (AutoRedirect)
						{
							httpWebRequest.AllowAutoRedirect = AutoRedirect;
							int MaxnoOfRedirects = 0;
							int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaxnoOfRedirects);
							httpWebRequest.MaximumAutomaticRedirections = MaxnoOfRedirects;
						}
						bool includekeepalive = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includekeepalive);
						httpWebRequest.KeepAlive = includekeepalive;
						httpWebRequest.Headers.Add("X-Tableau-auth", model.SessionId);
						httpWebRequest.CookieContainer = model.Additional_cookie;
						string content;
						using (HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse)
						using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
						{
							content = streamReader.ReadToEnd();
						}
						totalItems2 = this.ParseTableauPagination(content);
						List<OBIEEAccounts> aclAccounts = this.ParseTableauUserOrGroup(model, timeout, content, OBIEEAccountType.Users, "workbooks Default Permissions : ");
						if (aclAccounts.Count <= 0)
						{
							break;
						}
						userOrGroupOrProjectAccounts.Add(new OBIEEAccountsCollection(aclAccounts));
					}
				}
				else if (account_model.Account_Type == OBIEEAccountType.DataSources)
				{
					// The path segment written below is DataSources, capitalised unlike the
					// lower-case segments of the other branches, and it is sent exactly as
					// written. The label passed to the parser is DataSource Permissions.
					int pageSize = 1000;
					int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out pageSize);
					int pageCount = 0;
					int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out pageCount);
					int totalItems = 1000;
					for (int pageNumber = 0; pageNumber < pageCount; pageNumber++)
					{
						if (totalItems < pageNumber * pageSize)
						{
							break;
						}
						// Same paging and request setup as the other branches; only the path and
						// the label differ.
						string requestUrl = string.Concat(new object[]
						{
							apiUrl,
							"sites/",
							model.SiteId,
							"/DataSources/",
							account_model.Account_id,
							"/permissions?sort=name:desc&pageSize=",
							pageSize,
							"&pageNumber=",
							pageNumber + 1
						});
						Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + requestUrl);
						HttpWebRequest httpWebRequest = WebRequest.Create(requestUrl) as HttpWebRequest;
						try
						{
							// Network Credentials.
							string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
							NetWorkConnectionType networkCredentialsTypeEnumType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
							{
								httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
							}
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
							{
								httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
							}
							if (networkCredentialsTypeEnumType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
							{
								string usrname = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
								string pwd = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
								string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
								httpWebRequest.Credentials = new NetworkCredential(usrname, pwd, domain);
							}
						}
						catch (Exception ex)
						{
							Logger4Net.WriteException(ex);
						}
						httpWebRequest.Accept = "*/*";
						httpWebRequest.Timeout = timeout * 1000;
						httpWebRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
						bool AutoRedirect = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AutoRedirect);
						httpWebRequest.AllowAutoRedirect = AutoRedirect;
						if (AutoRedirect)
						{
							httpWebRequest.AllowAutoRedirect = AutoRedirect;
							int MaxnoOfRedirects = 0;
							int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaxnoOfRedirects);
							httpWebRequest.MaximumAutomaticRedirections = MaxnoOfRedirects;
						}
						bool includekeepalive = false;
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includekeepalive);
						httpWebRequest.KeepAlive = includekeepalive;
						httpWebRequest.Headers.Add("X-Tableau-auth", model.SessionId);
						httpWebRequest.CookieContainer = model.Additional_cookie;
						string content;
						using (HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse)
						using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
						{
							content = streamReader.ReadToEnd();
						}
						totalItems = this.ParseTableauPagination(content);
						List<OBIEEAccounts> aclAccounts = this.ParseTableauUserOrGroup(model, timeout, content, OBIEEAccountType.Users, "DataSource Permissions : ");
						if (aclAccounts.Count <= 0)
						{
							break;
						}
						userOrGroupOrProjectAccounts.Add(new OBIEEAccountsCollection(aclAccounts));
					}
				}
			}
			catch (Exception ex)
			{
				// Everything that throws in the try lands here: sign-in, the URL split, a
				// non-success status, a timeout, a failed handshake or a parser. The exception is
				// logged and not rethrown, and control falls through to the return, which sorts
				// whatever had already been added.
				Logger4Net.WriteException(ex);
			}
			// The requests ask the server for name:desc, but the result is always returned sorted
			// ascending by Account_Name across all pages and listings.
			return new OBIEEAccountsCollection(userOrGroupOrProjectAccounts.OrderBy((OBIEEAccounts r) => r.Account_Name));
		}

	}
}
