// Stand-in for the Power BI REST API (not the Power BI service), at <server>/powerbi/v1.0/myorg/.
// The catalog read as Power BI content:
//   a workspace (group) is a folder at the top of the catalog; the catalog is the one capacity,
//   and every workspace is on it; a user's own workspace ("My workspace") is the top folder named
//   as the user;
//   a report is a folder in a workspace, its pages the folders in it (in name order), a page's
//   visuals the CSV files in the page; the report's dataset holds the visuals' data;
//   a dashboard is a CSV file directly in a workspace.
// Every call needs the bearer token of a sign-in (SignIn.cs); without one it gets 403. An export to
// PDF holds, page by page, each visual's rows (through Formats.Pdf); other formats are refused. A report's
// file (reports/{id}/Export) is a zip whose Report/Layout (JSON, UTF-16 without byte order mark) lists the
// report's pages ("sections": name, displayName, objectId) and each page's visuals ("visualContainers":
// config with the visual's name and title, query with its columns).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UglyToad.PdfPig.Writer;

namespace BIServer
{
    public sealed class PowerBI : IToolHandler
    {
        private const string Prefix = "/powerbi/v1.0/myorg/";
        private readonly ConcurrentDictionary<string, Export> exports = new ConcurrentDictionary<string, Export>();

        private sealed class Export
        {
            public string Id, ReportId, ReportName;
            public byte[] File;
        }

        public bool TryHandle(Exchange exchange)
        {
            if (!exchange.Path.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
                return false;
            Session session = SignIn.Bearer(exchange);
            if (session == null)
            {
                Error(exchange, 403, "TokenExpired", "The access token is missing, unknown or expired.");
                return true;
            }
            string[] parts = exchange.Path.Substring(Prefix.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string route = string.Join("/", parts.Select((p, i) => i % 2 == 1 ? "{}" : p.ToLowerInvariant()));
            CatalogItem workspace = parts.Length > 1 && parts[0] == "groups" ? Workspace(exchange, parts[1]) : null;
            CatalogItem report = workspace != null && parts.Length > 3 && parts[2] == "reports" ? Child(workspace, parts[3], true) : null;
            string get = exchange.Method + " " + route;
            if (get == "GET capacities")
                exchange.Json(200, List(new[] { new { id = exchange.Content.Catalog.Guid, displayName = Capacity(exchange), state = "Active", sku = "A1" } }));
            else if (get == "GET groups")
                exchange.Json(200, List(Workspaces(exchange).Select(w => Group(exchange, w))));
            else if (get == "GET reports")
            {
                CatalogItem own = exchange.Content.OwnFolder(session.User);
                exchange.Json(200, List(own == null ? Enumerable.Empty<object>() : Reports(own).Select(r => Report(exchange, own, r))));
            }
            else if (parts.Length > 1 && parts[0] == "groups" && workspace == null)
                Error(exchange, 404, "ItemNotFound", "No workspace has the id " + parts[1] + ".");
            else if (get == "GET groups/{}/reports")
                exchange.Json(200, List(Reports(workspace).Select(r => Report(exchange, workspace, r))));
            else if (get == "GET groups/{}/datasets")
                exchange.Json(200, List(Reports(workspace).Select(r => Dataset(exchange, workspace, r))));
            else if (get == "GET groups/{}/datasets/{}")
            {
                CatalogItem owner = Reports(workspace).FirstOrDefault(r => string.Equals(DatasetId(r), parts[3], StringComparison.OrdinalIgnoreCase));
                if (owner == null)
                    Error(exchange, 404, "ItemNotFound", "No dataset has the id " + parts[3] + ".");
                else
                    exchange.Json(200, Dataset(exchange, workspace, owner));
            }
            else if (get == "GET groups/{}/dashboards")
                exchange.Json(200, List(workspace.Children.Where(c => c.IsReport).Select(d => new
                {
                    id = d.Guid, displayName = d.Name, isReadOnly = false,
                    embedUrl = Site(exchange) + "dashboardEmbed?dashboardId=" + d.Guid + "&groupId=" + workspace.Guid,
                })));
            else if (parts.Length > 3 && parts[2] == "reports" && report == null)
                Error(exchange, 404, "ItemNotFound", "No report of the workspace has the id " + parts[3] + ".");
            else if (get == "GET groups/{}/reports/{}")
                exchange.Json(200, Report(exchange, workspace, report));
            else if (get == "GET groups/{}/reports/{}/pages")
                exchange.Json(200, List(Pages(report).Select((p, i) => new { name = p.Id, displayName = p.Name, order = i })));
            else if (get == "POST groups/{}/reports/{}/generatetoken")
                exchange.Json(200, new
                {
                    token = exchange.Sessions.Open(session.User, "PowerBIEmbed").Token, tokenId = Guid.NewGuid(),
                    expiration = DateTime.UtcNow.AddMinutes(JObject.Parse(Body(exchange)).Value<int?>("lifetimeInMinutes") ?? 60).ToString("o"),
                });
            else if (get == "GET groups/{}/reports/{}/export")
                exchange.Bytes(200, "application/zip", ReportFile(report));
            else if (get == "POST groups/{}/reports/{}/exportto")
                ExportTo(exchange, report);
            else if ((get == "GET groups/{}/reports/{}/exports/{}" || get == "GET groups/{}/reports/{}/exports/{}/file")
                && (!exports.TryGetValue(parts[5], out Export export) || export.ReportId != report.Guid))
                Error(exchange, 404, "ItemNotFound", "No export of the report has the id " + parts[5] + ".");
            else if (get == "GET groups/{}/reports/{}/exports/{}")
                exchange.Json(200, Status(exports[parts[5]]));
            else if (get == "GET groups/{}/reports/{}/exports/{}/file")
                exchange.Bytes(200, "application/pdf", exports[parts[5]].File);
            else
                return false;
            return true;
        }

        private void ExportTo(Exchange exchange, CatalogItem report)
        {
            JObject request = JObject.Parse(Body(exchange));
            // A request that gives no format is treated as PDF here, and any format other than PDF
            // gets a 400. The Power BI exportTo call requires the format and also accepts others,
            // such as PPTX and PNG.
            string format = request.Value<string>("format") ?? "PDF";
            if (!string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
            {
                Error(exchange, 400, "InvalidRequest", "Export to " + format + " is not supported; PDF is.");
                return;
            }
            // The pages asked for by name (the pages' "name"), else all of them.
            var names = (request.SelectToken("powerBIReportConfiguration.pages") as JArray ?? new JArray())
                .Select(p => (string)p["pageName"]).Where(n => !string.IsNullOrEmpty(n)).Select(n => n.Trim()).ToList();
            List<CatalogItem> pages = Pages(report).Where(p => names.Count == 0 || names.Contains(p.Id, StringComparer.OrdinalIgnoreCase)).ToList();
            if (pages.Count == 0)
            {
                Error(exchange, 400, "InvalidRequest", "The report has none of the pages " + string.Join(", ", names) + ".");
                return;
            }
            var files = pages.SelectMany(p => Visuals(p).Select(v => Formats.Pdf(v.Data, report.Name + " - " + p.Name + " - " + v.Name))).ToList();
            // The whole export is built during this request, so the 202 reply already reports it
            // as finished. The Power BI service runs exports in the background, and the caller
            // polls until the status leaves NotStarted and Running.
            var export = new Export
            {
                Id = Guid.NewGuid().ToString("N"), ReportId = report.Guid, ReportName = report.Name,
                File = files.Count == 1 ? files[0] : files.Count == 0 ? Formats.Pdf(new Table { Columns = new string[0] }, report.Name) : PdfMerger.Merge(files, null, PdfAStandard.None, null),
            };
            exports[export.Id] = export;
            exchange.Json(202, Status(export));
        }

        /// <summary>The report's file: a zip holding Report/Layout, the report's pages and their visuals.</summary>
        private static byte[] ReportFile(CatalogItem report)
        {
            // The zip holds only the Report/Layout entry. A .pbix file from the Power BI report
            // Export call also carries the data model and other parts.
            var layout = new JObject
            {
                ["config"] = new JObject { ["bookmarks"] = new JArray() }.ToString(Newtonsoft.Json.Formatting.None),
                ["sections"] = new JArray(Pages(report).Select(p => new JObject
                {
                    ["name"] = p.Id, ["displayName"] = p.Name, ["objectId"] = p.Guid, ["filters"] = "[]",
                    ["visualContainers"] = new JArray(Visuals(p).Select(v => new JObject
                    {
                        ["config"] = new JObject { ["name"] = v.Id, ["title"] = v.Name }.ToString(Newtonsoft.Json.Formatting.None),
                        ["query"] = new JObject { ["Select"] = new JArray(v.Data.Columns) }.ToString(Newtonsoft.Json.Formatting.None),
                        ["filters"] = "[]",
                    })),
                })),
            };
            using (var zip = new MemoryStream())
            {
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                using (var entry = archive.CreateEntry("Report/Layout").Open())
                {
                    byte[] text = Encoding.Unicode.GetBytes(layout.ToString(Newtonsoft.Json.Formatting.None));
                    entry.Write(text, 0, text.Length);
                }
                return zip.ToArray();
            }
        }

        /// <summary>
        /// Every status reads Succeeded at 100 percent, so the NotStarted, Running and Failed
        /// states that the Power BI service reports never appear.
        /// </summary>
        private static object Status(Export export) => new
        {
            id = export.Id, reportId = export.ReportId, reportName = export.ReportName, status = "Succeeded", percentComplete = 100,
            resourceFileExtension = ".pdf", reportExportFormat = "PDF",
        };

        private static IEnumerable<CatalogItem> Workspaces(Exchange exchange) => exchange.Content.Catalog.Children.Where(c => c.IsFolder);

        private static CatalogItem Workspace(Exchange exchange, string id) => Workspaces(exchange).FirstOrDefault(w => w.Matches(id));

        private static IEnumerable<CatalogItem> Reports(CatalogItem workspace) => workspace.Children.Where(c => c.IsFolder);

        private static IEnumerable<CatalogItem> Pages(CatalogItem report) => report.Children.Where(c => c.IsFolder);

        private static IEnumerable<CatalogItem> Visuals(CatalogItem page) => page.Children.Where(c => c.IsReport);

        private static CatalogItem Child(CatalogItem parent, string id, bool folder) => parent.Children.FirstOrDefault(c => c.IsFolder == folder && c.Matches(id));

        private static string Capacity(Exchange exchange) => System.IO.Path.GetFileName(exchange.Content.Folder);

        /// <summary>A report's dataset id: a GUID made from the report's id, so it keeps between starts.</summary>
        private static string DatasetId(CatalogItem report) => new Guid(Content.Hash(report.Id + "/dataset")).ToString();

        private static object Group(Exchange exchange, CatalogItem workspace) => new
        {
            id = workspace.Guid, name = workspace.Name, isReadOnly = false, isOnDedicatedCapacity = true, capacityId = exchange.Content.Catalog.Guid,
        };

        private static object Report(Exchange exchange, CatalogItem workspace, CatalogItem report) => new
        {
            id = report.Guid, reportType = "PowerBIReport", name = report.Name, datasetId = DatasetId(report),
            webUrl = Site(exchange) + "groups/" + workspace.Guid + "/reports/" + report.Guid,
            embedUrl = Site(exchange) + "reportEmbed?reportId=" + report.Guid + "&groupId=" + workspace.Guid,
        };

        /// <summary>
        /// Here isRefreshable is false for every dataset, whereas the Power BI service reports it
        /// per dataset.
        /// </summary>
        private static object Dataset(Exchange exchange, CatalogItem workspace, CatalogItem report) => new
        {
            id = DatasetId(report), name = report.Name, configuredBy = workspace.Name, isRefreshable = false,
            webUrl = Site(exchange) + "groups/" + workspace.Guid + "/datasets/" + DatasetId(report),
        };

        private static string Site(Exchange exchange) => exchange.Context.Request.Url.GetLeftPart(UriPartial.Authority) + "/powerbi/";

        private static object List(IEnumerable<object> items) => new Dictionary<string, object> { { "value", items.ToList() } };

        private static string Body(Exchange exchange) => string.IsNullOrWhiteSpace(exchange.Body) ? "{}" : exchange.Body;

        private static void Error(Exchange exchange, int status, string code, string message) =>
            exchange.Json(status, new { error = new { code, message } });
    }
}
