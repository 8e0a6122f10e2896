// Stand-in for Microsoft.PowerBI.Api: the client and the operations the program calls. The Power
// BI service cannot be had here, so every call fails as an unreachable service does, with the
// HttpOperationException the callers catch.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Rest;

namespace Microsoft.PowerBI.Api
{
    public class PowerBIClient : IDisposable
    {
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

        internal HttpOperationException Unreachable()
        {
            const string text = "Unable to connect to the remote server";
            return new HttpOperationException(text + " " + BaseUri, new HttpRequestException(text, new WebException(text, WebExceptionStatus.ConnectFailure)))
            {
                Request = new HttpRequestMessageWrapper(new HttpRequestMessage(HttpMethod.Get, BaseUri), null),
                Response = new HttpResponseMessageWrapper(new HttpResponseMessage(HttpStatusCode.ServiceUnavailable) { ReasonPhrase = text }, text)
            };
        }
    }

    public abstract class Operations
    {
        protected Operations(PowerBIClient client) { Client = client; }
        public PowerBIClient Client { get; }
        protected T Fail<T>() => throw Client.Unreachable();
        protected Task<T> FailAsync<T>() => Task.FromException<T>(Client.Unreachable());
    }

    public class ReportsOperations : Operations
    {
        internal ReportsOperations(PowerBIClient client) : base(client) { }
        public ODataResponseListReport GetReports() => Fail<ODataResponseListReport>();
        public ODataResponseListReport GetReportsInGroup(Guid groupId) => Fail<ODataResponseListReport>();
        public Task<Report> GetReportInGroupAsync(Guid groupId, Guid reportId) => FailAsync<Report>();
        public ODataResponseListPage GetPagesInGroup(Guid groupId, Guid reportId) => Fail<ODataResponseListPage>();
        public EmbedToken GenerateToken(Guid groupId, Guid reportId, GenerateTokenRequest request) => Fail<EmbedToken>();
        public EmbedToken GenerateTokenInGroup(Guid groupId, Guid reportId, GenerateTokenRequest request) => Fail<EmbedToken>();
        public Stream ExportReportInGroup(Guid groupId, Guid reportId) => Fail<Stream>();
        public Task<Export> ExportToInGroupAsync(Guid groupId, Guid reportId, ExportReportRequest request) => FailAsync<Export>();
        public Task<Export> ExportToFileInGroupAsync(Guid groupId, Guid reportId, ExportReportRequest request) => FailAsync<Export>();
        public Export GetExportToStatusInGroup(Guid groupId, Guid reportId, string exportId) => Fail<Export>();
        public Task<HttpOperationResponse<Export>> GetExportToFileStatusInGroupWithHttpMessagesAsync(Guid groupId, Guid reportId, string exportId) => FailAsync<HttpOperationResponse<Export>>();
        public Task<Stream> GetFileOfExportToFileAsync(Guid groupId, Guid reportId, string exportId) => FailAsync<Stream>();
        public void CancelExportToInGroup(Guid groupId, Guid reportId, string exportId) => Fail<object>();
    }

    public class DatasetsOperations : Operations
    {
        internal DatasetsOperations(PowerBIClient client) : base(client) { }
        public ODataResponseListDataset GetDatasetsInGroup(Guid groupId) => Fail<ODataResponseListDataset>();
        public Task<ODataResponseListDataset> GetDatasetsInGroupAsync(Guid groupId) => FailAsync<ODataResponseListDataset>();
        public Dataset GetDatasetInGroup(Guid groupId, string datasetId) => Fail<Dataset>();
        public Task<Dataset> GetDatasetInGroupAsync(Guid groupId, string datasetId) => FailAsync<Dataset>();
    }

    public class GroupsOperations : Operations
    {
        internal GroupsOperations(PowerBIClient client) : base(client) { }
        public ODataResponseListGroup GetGroups() => Fail<ODataResponseListGroup>();
        public Task<ODataResponseListGroup> GetGroupsAsync() => FailAsync<ODataResponseListGroup>();
    }

    public class CapacitiesOperations : Operations
    {
        internal CapacitiesOperations(PowerBIClient client) : base(client) { }
        public ODataResponseListCapacity GetCapacities() => Fail<ODataResponseListCapacity>();
        public Task<ODataResponseListCapacity> GetCapacitiesAsync() => FailAsync<ODataResponseListCapacity>();
    }

    public class DashboardsOperations : Operations
    {
        internal DashboardsOperations(PowerBIClient client) : base(client) { }
        public ODataResponseListDashboard GetDashboardsInGroup(Guid groupId) => Fail<ODataResponseListDashboard>();
    }
}
