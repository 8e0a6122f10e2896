// Stand-in for Microsoft.PowerBI.Api.Models: the plain request and response models the program uses.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.PowerBI.Api.Models
{
    public class ODataResponseList<T> { public IList<T> Value { get; set; } }
    public class ODataResponseListReport : ODataResponseList<Report> { }
    public class ODataResponseListPage : ODataResponseList<Page> { }
    public class ODataResponseListDataset : ODataResponseList<Dataset> { }
    public class ODataResponseListGroup : ODataResponseList<Group> { }
    public class ODataResponseListCapacity : ODataResponseList<Capacity> { }
    public class ODataResponseListDashboard : ODataResponseList<Dashboard> { }

    public class Report { public Guid Id { get; set; } public string Name { get; set; } public string ReportType { get; set; } public string DatasetId { get; set; } public string WebUrl { get; set; } public string EmbedUrl { get; set; } }
    public class Page { public string Name { get; set; } public string DisplayName { get; set; } public int? Order { get; set; } }
    public class Dataset { public string Id { get; set; } public string Name { get; set; } public string WebUrl { get; set; } }
    public class Group { public Guid Id { get; set; } public string Name { get; set; } public Guid? CapacityId { get; set; } public bool? IsOnDedicatedCapacity { get; set; } }
    public class Dashboard { public Guid Id { get; set; } public string DisplayName { get; set; } public string EmbedUrl { get; set; } }
    public enum CapacityState { NotActivated, Active, Provisioning, ProvisionFailed, Suspended, PreSuspended, Deleting, Deleted, Invalid, UpdatingSku }
    public class Capacity { public Guid Id { get; set; } public string DisplayName { get; set; } public CapacityState State { get; set; } }

    public enum TokenAccessLevel { View, Edit, Create }

    public class EffectiveIdentity
    {
        public EffectiveIdentity() { }
        /// <summary>
        /// This stub keeps only the username, datasets, roles and custom data. The reports,
        /// identityBlob and extra arguments are accepted but dropped. The real EffectiveIdentity
        /// also has Reports and IdentityBlob properties and stores those values there.
        /// </summary>
        public EffectiveIdentity(string username = null, IList<string> reports = null, IList<string> datasets = null, IList<string> roles = null,
            string customData = null, object identityBlob = null, object extra = null)
        { Username = username; Datasets = datasets; Roles = roles; CustomData = customData; }
        public string Username { get; set; }
        public IList<string> Datasets { get; set; }
        public IList<string> Roles { get; set; }
        public string CustomData { get; set; }
    }

    public class GenerateTokenRequest
    {
        public GenerateTokenRequest(string accessLevel = null, string datasetId = null, bool? allowSaveAs = null,
            IList<EffectiveIdentity> identities = null, int? lifetimeInMinutes = null)
        { AccessLevel = accessLevel; DatasetId = datasetId; AllowSaveAs = allowSaveAs; Identities = identities; LifetimeInMinutes = lifetimeInMinutes; }
        public GenerateTokenRequest(TokenAccessLevel accessLevel, string datasetId = null, bool? allowSaveAs = null, IList<EffectiveIdentity> identities = null)
            : this(accessLevel.ToString(), datasetId, allowSaveAs, identities) { }
        public string AccessLevel { get; set; }
        public string DatasetId { get; set; }
        public bool? AllowSaveAs { get; set; }
        public IList<EffectiveIdentity> Identities { get; set; }
        public int? LifetimeInMinutes { get; set; }
    }

    public class EmbedToken { public string Token { get; set; } public Guid TokenId { get; set; } public DateTime Expiration { get; set; } }

    public enum FileFormat { PDF, PPTX, PNG, CSV, XLSX, DOCX, XML, MHTML, IMAGE, ACCESSIBLEPDF }
    public enum ExportState { Undefined, NotStarted, Running, Succeeded, Failed }

    public class Export
    {
        public string Id { get; set; }
        public ExportState Status { get; set; }
        public int PercentComplete { get; set; }
        public FileFormat ReportExportFormat { get; set; }
        public string ResourceLocation { get; set; }
        public string ResourceFileExtension { get; set; }
    }

    public class ExportReportRequest
    {
        public FileFormat Format { get; set; }
        public PowerBIReportExportConfiguration PowerBIReportConfiguration { get; set; }
        public PaginatedReportExportConfiguration PaginatedReportConfiguration { get; set; }
        public IList<EffectiveIdentity> Identities { get; set; }
    }

    public class PowerBIReportExportConfiguration
    {
        public PageBookmark DefaultBookmark { get; set; }
        public ExportReportSettings Settings { get; set; }
        public IList<ExportReportPage> Pages { get; set; }
        public IList<EffectiveIdentity> Identities { get; set; }
    }

    public class PaginatedReportExportConfiguration { public IList<EffectiveIdentity> Identities { get; set; } }
    public class ExportReportSettings { public string Locale { get; set; } }
    public class PageBookmark { public string Name { get; set; } public string State { get; set; } }
    public class ExportReportPage { public ExportReportPage() { } public ExportReportPage(string pageName) { PageName = pageName; } public ExportReportPage(string pageName, string visualName, string bookmark) { PageName = pageName; VisualName = visualName; Bookmark = bookmark; } public string VisualName { get; set; } public string Bookmark { get; set; } public string PageName { get; set; } }
}
