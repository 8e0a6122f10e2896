// Stand-in for Microsoft.PowerBI.Api (the Power BI REST client): the operations the program calls,
// each a REST call under <base URI>/v1.0/myorg/ (the base URI is the program's PowerBI_APIUrl
// setting), signed by the credentials given (a bearer token), its JSON answer read into the models.
// An answer that is not a success throws HttpOperationException with the response and its body, as
// the callers read it.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Microsoft.PowerBI.Api
{
    public class PowerBIClient : IDisposable
    {
        private static readonly JsonSerializerSettings Json = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter() },
        };

        /// <summary>
        /// The real client throws ArgumentNullException when the base URI or the credentials are
        /// null, but this stub checks neither. With null credentials, requests go out unsigned. A
        /// null base URI fails only when SendAsync builds its first request URI.
        /// </summary>
        public PowerBIClient(Uri baseUri, ServiceClientCredentials credentials)
        {
            BaseUri = baseUri; Credentials = credentials;
            Reports = new ReportsOperations(this); Datasets = new DatasetsOperations(this); Groups = new GroupsOperations(this);
            Capacities = new CapacitiesOperations(this); Dashboards = new DashboardsOperations(this);
        }
        public Uri BaseUri { get; }
        public ServiceClientCredentials Credentials { get; }
        public HttpClient HttpClient { get; } = new HttpClient();
        public ReportsOperations Reports { get; }
        public DatasetsOperations Datasets { get; }
        public GroupsOperations Groups { get; }
        public CapacitiesOperations Capacities { get; }
        public DashboardsOperations Dashboards { get; }
        public void Dispose() => HttpClient.Dispose();

        /// <summary>Sends the request (path under v1.0/myorg/, body as JSON) and reads the answer's body as T (a Stream: the body itself).</summary>
        internal async Task<HttpOperationResponse<T>> SendAsync<T>(HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage(method, new Uri(BaseUri.AbsoluteUri.TrimEnd('/') + "/v1.0/myorg/" + path));
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body, Json), Encoding.UTF8, "application/json");
            if (Credentials != null)
                await Credentials.ProcessHttpRequestAsync(request, CancellationToken.None).ConfigureAwait(false);
            HttpResponseMessage response = await HttpClient.SendAsync(request).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new HttpOperationException(string.Format("Operation returned an invalid status code '{0}'", response.StatusCode))
                {
                    Request = new HttpRequestMessageWrapper(request, null),
                    Response = new HttpResponseMessageWrapper(response, content),
                };
            }
            var result = new HttpOperationResponse<T> { Request = request, Response = response };
            if (typeof(T) == typeof(Stream))
                result.Body = (T)(object)await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            else
                result.Body = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false), Json);
            return result;
        }

        internal async Task<T> BodyAsync<T>(HttpMethod method, string path, object body = null) =>
            (await SendAsync<T>(method, path, body).ConfigureAwait(false)).Body;

        internal T Body<T>(HttpMethod method, string path, object body = null) =>
            Task.Run(() => BodyAsync<T>(method, path, body)).GetAwaiter().GetResult();
    }

    public abstract class Operations
    {
        protected Operations(PowerBIClient client) { Client = client; }
        public PowerBIClient Client { get; }
    }

    public class ReportsOperations : Operations
    {
        internal ReportsOperations(PowerBIClient client) : base(client) { }
        private static string Report(Guid groupId, Guid reportId) => "groups/" + groupId + "/reports/" + reportId;
        public ODataResponseListReport GetReports() => Client.Body<ODataResponseListReport>(HttpMethod.Get, "reports");
        public ODataResponseListReport GetReportsInGroup(Guid groupId) => Client.Body<ODataResponseListReport>(HttpMethod.Get, "groups/" + groupId + "/reports");
        public Task<Report> GetReportInGroupAsync(Guid groupId, Guid reportId) => Client.BodyAsync<Report>(HttpMethod.Get, Report(groupId, reportId));
        public ODataResponseListPage GetPagesInGroup(Guid groupId, Guid reportId) => Client.Body<ODataResponseListPage>(HttpMethod.Get, Report(groupId, reportId) + "/pages");
        public EmbedToken GenerateToken(Guid groupId, Guid reportId, GenerateTokenRequest request) => GenerateTokenInGroup(groupId, reportId, request);
        public EmbedToken GenerateTokenInGroup(Guid groupId, Guid reportId, GenerateTokenRequest request) => Client.Body<EmbedToken>(HttpMethod.Post, Report(groupId, reportId) + "/GenerateToken", request);
        public Stream ExportReportInGroup(Guid groupId, Guid reportId) => Client.Body<Stream>(HttpMethod.Get, Report(groupId, reportId) + "/Export");
        public Task<Export> ExportToFileInGroupAsync(Guid groupId, Guid reportId, ExportReportRequest request) => Client.BodyAsync<Export>(HttpMethod.Post, Report(groupId, reportId) + "/ExportTo", request);
        public Task<HttpOperationResponse<Export>> GetExportToFileStatusInGroupWithHttpMessagesAsync(Guid groupId, Guid reportId, string exportId) => Client.SendAsync<Export>(HttpMethod.Get, Report(groupId, reportId) + "/exports/" + exportId);
        public Task<Stream> GetFileOfExportToFileAsync(Guid groupId, Guid reportId, string exportId) => Client.BodyAsync<Stream>(HttpMethod.Get, Report(groupId, reportId) + "/exports/" + exportId + "/file");
    }

    public class DatasetsOperations : Operations
    {
        internal DatasetsOperations(PowerBIClient client) : base(client) { }
        public ODataResponseListDataset GetDatasetsInGroup(Guid groupId) => Client.Body<ODataResponseListDataset>(HttpMethod.Get, "groups/" + groupId + "/datasets");
        public Task<ODataResponseListDataset> GetDatasetsInGroupAsync(Guid groupId) => Client.BodyAsync<ODataResponseListDataset>(HttpMethod.Get, "groups/" + groupId + "/datasets");
        /// <summary>
        /// A null datasetId reaches Uri.EscapeDataString here and in GetDatasetInGroupAsync below,
        /// which throws ArgumentNullException. The real client rejects it earlier, with a
        /// ValidationException, before any request is built.
        /// </summary>
        public Dataset GetDatasetInGroup(Guid groupId, string datasetId) => Client.Body<Dataset>(HttpMethod.Get, "groups/" + groupId + "/datasets/" + Uri.EscapeDataString(datasetId));
        public Task<Dataset> GetDatasetInGroupAsync(Guid groupId, string datasetId) => Client.BodyAsync<Dataset>(HttpMethod.Get, "groups/" + groupId + "/datasets/" + Uri.EscapeDataString(datasetId));
    }

    public class GroupsOperations : Operations
    {
        internal GroupsOperations(PowerBIClient client) : base(client) { }
        public ODataResponseListGroup GetGroups() => Client.Body<ODataResponseListGroup>(HttpMethod.Get, "groups");
        public Task<ODataResponseListGroup> GetGroupsAsync() => Client.BodyAsync<ODataResponseListGroup>(HttpMethod.Get, "groups");
    }

    public class CapacitiesOperations : Operations
    {
        internal CapacitiesOperations(PowerBIClient client) : base(client) { }
        public ODataResponseListCapacity GetCapacities() => Client.Body<ODataResponseListCapacity>(HttpMethod.Get, "capacities");
        public Task<ODataResponseListCapacity> GetCapacitiesAsync() => Client.BodyAsync<ODataResponseListCapacity>(HttpMethod.Get, "capacities");
    }

    public class DashboardsOperations : Operations
    {
        internal DashboardsOperations(PowerBIClient client) : base(client) { }
        public ODataResponseListDashboard GetDashboardsInGroup(Guid groupId) => Client.Body<ODataResponseListDashboard>(HttpMethod.Get, "groups/" + groupId + "/dashboards");
    }
}
