/*
 * Wraps Power BI REST calls for a desktop client: it checks that each connection's access token is
 * still fresh, logs in again through Login_Authenticate when it is not, and then lists reports,
 * report pages and dataset names. Each listing method builds a short-lived PowerBIClient from
 * ApiUrl and a bearer token. It then maps the service results into BIModel or PageValidation
 * items, logs any exception and returns whatever list it holds at that point. GetGroups issues a
 * raw HTTP POST instead of going through the client library.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data;
using System.Windows;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System.Net.Http;
using Microsoft.Rest;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Common;

namespace Selvivik.Data
{
	public partial class PowerBIServiceContext : IViewModel
	{
		#region Fields

		/// <summary>
		/// Static settings are read from the shared config once, when the class's static fields are
		/// initialized, so later config changes are not picked up; ApiUrl is the base address for
		/// every PowerBIClient created below.
		/// </summary>
		private static string ApiUrl = ConfigSharedData.Instance.ConfigSettings["PowerBI_APIUrl"].ToString();
		private static string AuthorityURL = ConfigSharedData.Instance.ConfigSettings["PowerBI_AuthorizationURL"].ToString();
		private static string ResourceURL = ConfigSharedData.Instance.ConfigSettings["PowerBI_ResourceURL"].ToString();
		private static string RedirectURL = ConfigSharedData.Instance.ConfigSettings["PowerBI_RedirectURL"].ToString();
		private static string aadRootAuthorizationEndpoint = ConfigSharedData.Instance.ConfigSettings["PowerBI_RootAuthorizationEndpoint"].ToString();

		#endregion

		/// <summary>
		/// True only while expiry lies beyond now plus the buffer. With a 5-minute buffer, a token
		/// expiring in 3 minutes already counts as dead, so it is refreshed before it actually
		/// lapses.
		/// </summary>
		public bool IsTokenAlive_Export(BIModel BIModel)
		{
			// If the token will expire in buffer min then refresh the token
			if (BIModel.ExpiresOn > DateTime.Now.AddMinutes(BUffer_Minutes_Access_Token))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// A null or empty list counts as healthy. Otherwise every model must end up with a live
		/// token, and the loop stops at the first one that still fails after a re-login.
		/// </summary>
		public bool CheckBISessionNormal(List<BIModel> biModels)
		{
			bool output = true;
			if (biModels == null || biModels.Count == 0)
			{
				return output;
			}
			foreach (var user in biModels)
			{
				//First Check if the session is "active" - if not then log in again
				if (IsTokenAlive(user) == false)
				{
					// The async login runs on a thread-pool thread and is blocked on with Wait, so
					// this method stays synchronous. The login's continuations do not need the
					// blocked calling thread.
					Task.Run(async () => await Login_Authenticate(user)).Wait();
				}
				// Liveness is checked again because the login result is ignored; only the
				// refreshed token on the model decides the outcome.
				if (IsTokenAlive(user) == true)
				{
					output = true;
				}
				else
				{
					output = false;
					break;
				}
			}
			return output;
		}
		/// <summary>
		/// Same flow as CheckBISessionNormal, but freshness is judged by IsTokenAliveStress.
		/// </summary>
		public bool CheckBISessionNormalStress(List<BIModel> biModels)
		{
			bool output = true;
			if (biModels == null || biModels.Count == 0)
			{
				return output;
			}
			foreach (var user in biModels)
			{
				//First Check if the session is "active" - if not then log in again
				if (IsTokenAliveStress(user) == false)
				{
					Task.Run(async () => await Login_Authenticate(user)).Wait();
				}
				if (IsTokenAliveStress(user) == true)
				{
					output = true;
				}
				else
				{
					output = false;
					break;
				}
			}
			return output;
		}
		public async Task<bool> CheckConnection(BIModel model)
		{
			if (IsTokenAlive(model) == false)
			{
				var result_ = await Login_Authenticate(model);
			}
			using (var client = new PowerBIClient(new Uri(ApiUrl), new TokenCredentials(model.AccessToken, "Bearer")))
			{
				try
				{
					// Listing reports serves only as a probe. Any exception, including an auth
					// failure after a failed re-login, makes the check return false.
					var user = client.Reports.GetReports();  // because every time we will check connection in powerbi service only.
					return true;
				}
				catch (Exception ex)
				{
					return false;
				}

			}
		}

		/// <summary>
		/// The list always starts with a synthetic "Bookmarks" folder node whose Paths is the
		/// report name plus a slash ("Sales" gives "Sales/"). The pages follow, keyed by their
		/// internal Name. If the page call throws, the caller still gets the folder node alone.
		/// </summary>
		public List<BIModel> GetPageList(BIModel model, string ProjectId, string ReportId)
		{
			List<BIModel> list = new List<BIModel>();
			try
			{
				if (IsTokenAlive(model))
				{
					string image = "/Selvivik.ResourceManager;component/Images/bookmark.png";
					var data = new List<BIModel>();
					BIModel mod = new BIModel() { Name = "Bookmarks", Image = image, ModelType = BIModelType.PBI_BookmarkFolder, Project_Id = model.Project_Id, Group_Id = model.Group_Id, Report_Id = model.Report_Id, Paths = model.Name + "/", Capcity_Id = model.Capcity_Id };
					mod.Inherit(model);
					list.Add(mod);
					TokenCredentials credentials = new TokenCredentials(model.AccessToken, "Bearer");
					using (var client = new PowerBIClient(new Uri(ApiUrl), credentials))
					{
						BILookup lookup_report = BiLookup.Where(l => l.Signature.Equals("Report")).FirstOrDefault();
						// ProjectId and ReportId must parse as GUIDs; a bad string throws
						// FormatException, which is logged below.
						data = new List<BIModel>(client.Reports.GetPagesInGroup(new Guid(ProjectId), new Guid(ReportId)).Value.Select(g => new BIModel(g.Name, g.DisplayName,
						BIModelType.ReportPage, model, string.Empty, string.Empty, string.Empty, lookup_report, null)));
						data.ForEach(f => { list.Add(f); });
					}
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			return list;
		}


		/// <summary>
		/// The token is taken from the connection in the shared tree whose Id matches model.Id, not
		/// from model itself. If no connection matches, the resulting exception is logged and an
		/// empty list is returned.
		/// </summary>
		public List<BIModel> GetReportList(BIModel model, string ProjectId)
		{
			List<BIModel> list = new List<BIModel>();
			try
			{
				if (IsTokenAlive(model))
				{
					BIModel Connection = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == model.Id).FirstOrDefault();
					TokenCredentials credentials = new TokenCredentials(Connection.AccessToken, "Bearer");
					using (var client = new PowerBIClient(new Uri(ApiUrl), credentials))
					{
						BILookup lookup_group = BiLookup.Where(l => l.Signature.Equals("Group")).FirstOrDefault();
						// The group comes from model.Project_Id. Reports whose ReportType is
						// "PaginatedReport" get their own model type, and the result is sorted by
						// Project_Name.
						list = new List<BIModel>(client.Reports.GetReportsInGroup(new Guid(model.Project_Id)).Value.Select(g => new BIModel(g.Id.ToString(), g.Name, g.ReportType == "PaginatedReport" ? BIModelType.Project_Paginated_Report : BIModelType.ProjectReport,
						model, g.WebUrl, g.EmbedUrl, g.DatasetId, lookup_group, null)).OrderBy(p => p.Project_Name));

					}
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException( ex);
			}
			return list;
		}
		public List<PageValidation> GetPageList_OriginalCollection(BIModel model, string ProjectId, string Report_Id)
		{
			List<PageValidation> list = new List<PageValidation>();
			try
			{
				if (IsTokenAlive(model))
				{
					BIModel Connection = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == model.Id).FirstOrDefault();
					TokenCredentials credentials = new TokenCredentials(Connection.AccessToken, "Bearer");
					using (var client = new PowerBIClient(new Uri(ApiUrl), credentials))
					{
						// Each page becomes a PageValidation of display name, internal name and
						// order.
						list = new List<PageValidation>(client.Reports.GetPagesInGroup(new Guid(ProjectId), new Guid(Report_Id)).Value.Select(g => new PageValidation(g.DisplayName, g.Name,
						g.Order)));
					}
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException( ex);
			}
			return list;
		}

		/// <summary>
		/// Logs in first when the token is missing or stale. Any service failure yields an empty
		/// string instead of an exception.
		/// </summary>
		public async Task<string> GetDataSetName(BIModel model, string DatasetId, string GroupId)
		{
			string DataSetName = "";
			try
			{
				if (model.AccessToken == null || IsTokenAlive(model) == false)
				{
					var result_ = await Login_Authenticate(model);
				}
				TokenCredentials credentials = new TokenCredentials(model.AccessToken, "Bearer");
				using (var client = new PowerBIClient(new Uri(ApiUrl), credentials))
				{
					try
					{
						// GroupId must be a GUID. The inner catch handles lookup failures, while
						// the outer catch covers failures in login or client setup.
						var result = client.Datasets.GetDatasetInGroup(new Guid(GroupId), DatasetId);
						DataSetName = result.Name.ToString();
					}
					catch (Exception ex)
					{
						Logger4Net.WriteException(ex);
						DataSetName = "";
					}
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			return DataSetName;
		}

		public List<Page> GetVisual_OriginalCollection(BIModel model, string ProjectId, string Report_Id, string page_Id)
		{
			List<Page> list = new List<Page>();
			try
			{
				// Returns an empty list when the token is not alive or when the ID strings do not
				// parse.
				if (IsTokenAlive(model))
				{
					TokenCredentials credentials = new TokenCredentials(model.AccessToken, "Bearer");
					using (var client = new PowerBIClient(new Uri(ApiUrl), credentials))
					{
						var visuals_list = client.Reports.GetPagesInGroup(new Guid(ProjectId), new Guid(Report_Id)).Value;
					}
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			return list;
		}

		public void GetGroups()
		{
			//https://api.powerbi.com/v1.0/myorg/groups/fc826c3c-db0a-4b2a-b7a3-15b38cfa3515/reports/8021fdf0-5f4c-4894-883f-1682ee3d6a98/ExportTo
			string accessToken = "<ACCESS_TOKEN>";

			var webRequest = WebRequest.Create("https://api.powerbi.com/v1.0/myorg/groups/fc826c3c-db0a-4b2a-b7a3-15b38cfa3515/reports/8021fdf0-5f4c-4894-883f-1682ee3d6a98/ExportTo") as HttpWebRequest;

			webRequest.Headers.Add("Authorization", string.Format("Bearer {0}", accessToken));
			webRequest.Headers.Add("Sec-Fetch-Dest", "empty");
			webRequest.Headers.Add("Sec-Fetch-Mode", "cors");
			webRequest.Headers.Add("Sec-Fetch-Site", "cross-site");
			// The body is encoded as ASCII, so each character is one byte and ContentLength
			// matches the byte array written below.
			string requestBody = "{\nformat:\"PDF\"\n}";
			requestBody = requestBody + "?filter=Store/Territory eq 'NC'";
			var data = Encoding.ASCII.GetBytes(requestBody);
			webRequest.Method = "POST";
			webRequest.Headers.Add("cache-control", "no-cache");
			webRequest.Headers.Add("pragma", "no-cache");
			webRequest.Accept = "*/*";
			webRequest.Headers.Add("Accept-Encoding", "gzip, deflate,br");
			webRequest.Headers.Add("Accept-Language", "en-US,en;q=0.9");
			// The user agent comes from config; the fixed Sec-Fetch and cache headers are sent as
			// they stand.
			webRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
			webRequest.ContentType = "application/json";
			webRequest.ContentLength = data.Length;
			using (var stream = webRequest.GetRequestStream())
				stream.Write(data, 0, data.Length);
			// GetResponse throws WebException for non-success status codes; nothing here catches
			// it.
			var response = (HttpWebResponse)webRequest.GetResponse();
			var responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
		}

		#region IViewModel Members

		/// <summary>
		/// The IViewModel hooks do nothing for this context.
		/// </summary>
		public void DisposeViewModel() { }

		public void OnViewModelLoaded() { }

		public void RefreshModelLoaded() { }
		#endregion
	}
}
