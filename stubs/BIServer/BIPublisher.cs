// Stand-in for a BI Publisher server (not a real BI Publisher): its SOAP web services v2 at
// <url>/services/v2/SecurityService|CatalogService|ReportService (namespace http://xmlns.oracle.com/oxp/service/v2,
// document/literal) and the report GET <host>/xmlpserver/<report path>?_xdo=…&id=…&passwd=…&_xf=csv|pdf|…
// The catalog read as BI Publisher: a folder is a folder, a report is a CSV report shown as "<name>.xdo";
// a report's prompts file gives its parameters (a menu of its values, the first the default), and a
// parameter's values filter the rows on the prompt's column.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace BIServer
{
    public sealed class BIPublisher : IToolHandler
    {
        private static readonly XNamespace V2 = "http://xmlns.oracle.com/oxp/service/v2";
        private const string Tool = "BIPublisher";

        public bool TryHandle(Exchange x)
        {
            int services = x.Path.IndexOf("/services/v2/", StringComparison.OrdinalIgnoreCase);
            if (services >= 0 && x.Method == "POST")
            {
                var request = SoapRequest.Parse(x.Body);
                if (request == null) { x.Soap(SoapRequest.Fault("Client", "The request is no SOAP envelope."), true); return true; }
                try { Service(x, request); }
                catch (BipFault fault) { x.Soap(SoapRequest.Fault(fault.Code, fault.Message), true); }
                return true;
            }
            if (x.Path.StartsWith("/xmlpserver/", StringComparison.OrdinalIgnoreCase) && x.Method == "GET" && x.Query["_xdo"] != null)
            {
                WebReport(x);
                return true;
            }
            return false;
        }

        private sealed class BipFault : Exception
        {
            public BipFault(string code, string message) : base(message) { Code = code; }
            public string Code { get; }
        }

        private void Service(Exchange x, SoapRequest request)
        {
            switch (request.Name)
            {
                case "login":
                    Return(x, request, Login(x, request.Arg("userID"), request.Arg("password")).Token);
                    break;
                case "impersonate":
                    var admin = Login(x, request.Arg("adminUsername"), request.Arg("adminPassword"));
                    x.Sessions.Close(admin.Token);
                    var user = x.Content.FindUser(request.Arg("username"));
                    if (user == null) throw new BipFault("Server", "User " + request.Arg("username") + " does not exist.");
                    if (!admin.User.IsAdministrator)
                        throw new BipFault("Server", admin.User.Name + " may not impersonate another user.");
                    Return(x, request, x.Sessions.Open(user, Tool).Token);
                    break;
                case "logout":
                    Return(x, request, x.Sessions.Find(request.Arg("bipSessionToken"))?.Tool == Tool && x.Sessions.Close(request.Arg("bipSessionToken")) ? "true" : "false");
                    break;
                case "getFolderContentsInSession":
                    Check(x, request);
                    var folder = Find(x.Content, request.Arg("folderAbsolutePath"));
                    if (folder == null || !folder.IsFolder) throw new BipFault("Server", "Folder " + request.Arg("folderAbsolutePath") + " does not exist.");
                    Return(x, request, new XElement(V2 + "catalogContents", folder.Children.Select(c => new XElement(V2 + "item", ItemData(x.Content, c)))));
                    break;
                case "getObjectInfoInSession":
                    Check(x, request);
                    var item = Find(x.Content, request.Arg("objectAbsolutePath")) ?? throw new BipFault("Server", "Object " + request.Arg("objectAbsolutePath") + " does not exist.");
                    // The modification time is also given as the creation date, and the
                    // description is left empty, where the server keeps each object's own creation
                    // date and description.
                    long modified = (long)(item.Modified - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                    Return(x, request, V("creationDate", modified), V("description", ""), V("displayName", item.Name),
                        V("lastModifiedDate", modified), V("objectAbsolutePath", AbsolutePath(item)), V("objectName", FileName(item)),
                        V("objectType", item.IsFolder ? "folder" : "xdo"), V("owner", Owner(x.Content)));
                    break;
                case "runReportInSession":
                    Check(x, request);
                    var report = Report(x.Content, request.Arg("reportAbsolutePath"));
                    var answers = request.Element("listOfParamNameValues")?.Elements().ToDictionary(p => Child(p, "name")?.Value ?? "",
                        p => Child(p, "values")?.Elements().Select(v => v.Value).ToList() ?? new List<string>()) ?? new Dictionary<string, List<string>>();
                    // Only reportBytes is returned, while the server's report response also
                    // carries fields such as reportContentType.
                    Return(x, request, V("reportBytes", Convert.ToBase64String(Render(report, Filter(report, answers), request.Arg("attributeFormat")))));
                    break;
                case "getReportParametersInSession":
                    Check(x, request);
                    Return(x, request, new XElement(V2 + "listOfParamNameValues", Report(x.Content, request.Arg("reportAbsolutePath")).Prompts.Select(p =>
                        new XElement(V2 + "item", V("name", p.Name), new XElement(V2 + "values", p.Values.Take(1).Select(v => V("item", v))), V("UIType", "Menu"),
                            V("defaultValue", p.Values.FirstOrDefault() ?? ""), new XElement(V2 + "lovLabels", p.Values.Select(v => V("item", v)))))));
                    break;
                default:
                    // Any other operation the server offers, such as scheduleReport, gets a Client
                    // fault here.
                    throw new BipFault("Client", "The stand-in does not answer " + request.Name + ".");
            }
        }

        private static Session Login(Exchange x, string name, string password)
        {
            var user = x.Content.Authenticate(name, password);
            if (user == null) throw new BipFault("Server", "Failed to log into BI Publisher: invalid username or password.");
            return x.Sessions.Open(user, Tool);
        }

        private static void Check(Exchange x, SoapRequest request)
        {
            if (x.Sessions.Find(request.Arg("bipSessionToken"))?.Tool != Tool) throw new BipFault("Server", "The session token is invalid or has expired.");
        }

        /// <summary>The answer element "&lt;operation&gt;Response" holding "&lt;operation&gt;Return" with the text or elements given.</summary>
        private static void Return(Exchange x, SoapRequest request, params object[] value) =>
            x.Soap(SoapRequest.Answer(new XElement(V2 + (request.Name + "Response"), new XElement(V2 + (request.Name + "Return"), value))));

        private static XElement V(string name, object value) => new XElement(V2 + name, value);

        private static XElement Child(XElement parent, string localName) => parent.Elements().FirstOrDefault(e => e.Name.LocalName == localName);

        private static XElement[] ItemData(Content content, CatalogItem item)
        {
            string date = item.Modified.ToString("yyyy-MM-ddTHH:mm:ssZ");
            return new[]
            {
                V("absolutePath", AbsolutePath(item)), V("creationDate", date), V("displayName", item.Name), V("fileName", FileName(item)),
                V("lastModified", date), V("lastModifier", Owner(content)), V("owner", Owner(content)),
                V("parentAbsolutePath", item.Parent.Path), V("type", item.IsFolder ? "Folder" : "Report")
            };
        }

        private static string FileName(CatalogItem item) => item.IsFolder ? item.Name : item.Name + ".xdo";

        private static string AbsolutePath(CatalogItem item) => item.IsFolder ? item.Path : item.Path + ".xdo";

        /// <summary>The content owner's name.</summary>
        private static string Owner(Content content) => content.Owner?.Name ?? "";

        private static CatalogItem Find(Content content, string path)
        {
            path = (path ?? "").Trim();
            return content.Find(path.EndsWith(".xdo", StringComparison.OrdinalIgnoreCase) ? path.Substring(0, path.Length - 4) : path);
        }

        private static CatalogItem Report(Content content, string path)
        {
            var report = Find(content, path);
            if (report == null || !report.IsReport) throw new BipFault("Server", "Report " + path + " does not exist.");
            return report;
        }

        /// <summary>The report's rows whose prompt columns hold one of the values given for the prompt (by name).</summary>
        private static Table Filter(CatalogItem report, Dictionary<string, List<string>> answers) =>
            report.Data.Keep(report.Prompts.Select(p => new KeyValuePair<string, List<string>>(p.Column,
                answers.FirstOrDefault(a => string.Equals(a.Key, p.Name, StringComparison.OrdinalIgnoreCase)).Value)));

        private static byte[] Render(CatalogItem report, Table table, string format)
        {
            switch ((format ?? "pdf").ToLowerInvariant())
            {
                case "csv": return Encoding.UTF8.GetBytes(Formats.Csv(table));
                case "html": case "excel2000": case "xls": return Encoding.UTF8.GetBytes(Formats.Html(table, report.Name));
                case "excel": case "xlsx": return Formats.Xlsx(table, report.Name);
                default: return Formats.Pdf(table, report.Name);
            }
        }

        /// <summary>The report page a browser or the program opens with the user's name and password in the query.</summary>
        private void WebReport(Exchange x)
        {
            if (x.Content.Authenticate(x.Query["id"], x.Query["passwd"]) == null)
            {
                x.Text(401, "text/html", "<html><body>Failed to log into BI Publisher: invalid username or password.</body></html>");
                return;
            }
            var report = Find(x.Content, x.Query["_xdo"]);
            if (report == null || !report.IsReport) { x.Text(404, "text/html", "<html><body>Report " + x.Query["_xdo"] + " does not exist.</body></html>"); return; }
            var answers = report.Prompts.ToDictionary(p => p.Name, p => (x.Query["_params" + p.Name] ?? x.Query[p.Name] ?? "").Split(',').ToList());
            string format = x.Query["_xf"] ?? "html";
            var data = Render(report, Filter(report, answers), format);
            x.Bytes(200, format == "csv" ? "text/csv" : format == "pdf" ? "application/pdf" : format == "xlsx" ? "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" : "text/html", data);
        }
    }
}
