// Stand-in BI server (not a real BI server): Cognos, as the client-library stand-in of
// stubs/cognosdotnet_10_2 asks it. A connection's URL is <server>/p2pd/servlet/dispatch; each call
// is a POST there of <cognos op="…" passport="…">…</cognos>, answered in XML (a refusal is HTTP 500
// with <fault code="…">message</fault>); the prompt pages are plain GET/POST under <url>/rds/.
// The catalog in Cognos terms: the catalog root is "/content", a folder is
// /content/folder[@name='…'], a report (a CSV file) is …/report[@name='…'] with the catalog id as
// its storeID; "~" is the signed-in account, whose "My Folders" holds the items of the top folder named
// as the user (as Power BI's own workspace); the users file's users are accounts
// CAMID("<namespace>:u:<name>") and its groups CAMID("<namespace>:g:<name>"). A report with prompts run
// with none of them answered stays prompting (no output), naming the prompts it waits for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;

namespace BIServer
{
    /// <summary>
    /// Serves every request under the dispatch path. Prompt pages go to PromptPage, and any other
    /// body must parse as XML; each operation except logon needs the passport of a session that
    /// this handler's own logon opened. Logon saves in the session the namespace from the
    /// credential, and query later builds every account and group CAMID from it. A run keeps its
    /// rendered output in the session data under "cognos:" plus a new conversation id, which wait
    /// and getOutput read back, so they answer only after a run in the same session. Likewise
    /// promptPage saves "prompt:" plus an id naming the report, which the promptAnswers page needs.
    /// Each request under the dispatch path returns true, a refusal as a fault, and only a path
    /// outside it returns false.
    /// </summary>
    public sealed class Cognos : IToolHandler
    {
        private const string Dispatch = "/p2pd/servlet/dispatch";
        private const string MyFolders = "~/folder[@name='My Folders']";
        private static readonly XNamespace Rds = "http://developer.cognos.com/schemas/rds/types/2";
        private static readonly XNamespace XmlData = "http://developer.cognos.com/schemas/xmldata/1/";

        public bool TryHandle(Exchange exchange)
        {
            if (!exchange.Path.StartsWith(Dispatch, StringComparison.OrdinalIgnoreCase)) return false;
            string rest = exchange.Path.Substring(Dispatch.Length);
            if (rest.StartsWith("/rds/", StringComparison.OrdinalIgnoreCase)) return PromptPage(exchange, rest.Substring(5));
            XElement request;
            try { request = XElement.Parse(exchange.Body); }
            catch (System.Xml.XmlException) { return Fault(exchange, "Client", "The request is no Cognos call."); }
            string op = (string)request.Attribute("op");
            if (op == "logon") return Logon(exchange, request);
            var session = exchange.Sessions.Find((string)request.Attribute("passport"));
            if (session == null || session.Tool != nameof(Cognos))
                return Fault(exchange, "camAuthUserRecoverable", "CAM-AAA-0055 The user is not logged on. Log on first.");
            switch (op)
            {
                case "logoff": exchange.Sessions.Close(session.Token); return Answer(exchange, new XElement("logoff"));
                case "query": return Answer(exchange, new XElement("objects", Query(exchange.Content, session, (string)request.Element("searchPath"))));
                case "run": return Run(exchange, session, request);
                case "wait":
                case "getOutput": return Conversation(exchange, session, (string)request.Attribute("conversation"), op == "getOutput");
                case "getParameters": return Report(exchange, request, r => Reply("complete", r.Prompts.Select(Parameter)));
                case "validate": return Report(exchange, request, r => Reply("complete", new XElement("queryInfo",
                    r.Sql == null ? null : new XElement("property", new XAttribute("name", "nativeCommandText"), new XAttribute("queryName", r.Name), r.Sql))));
                case "runSpecification": return RunSpecification(exchange, request);
                default: return Fault(exchange, "Client", "Unknown operation " + op + ".");
            }
        }

        private static bool Logon(Exchange exchange, XElement request)
        {
            XElement credential;
            try { credential = XElement.Parse((string)request.Element("credential") ?? ""); }
            catch (System.Xml.XmlException) { return Fault(exchange, "camAuthUnrecoverable", "CAM-AAA-0036 Unable to authenticate because the credentials are invalid."); }
            var user = exchange.Content.Authenticate((string)credential.Element("username"), (string)credential.Element("password"));
            if (user == null) return Fault(exchange, "camAuthUnrecoverable", "CAM-AAA-0036 Unable to authenticate because the credentials are invalid.");
            var session = exchange.Sessions.Open(user, nameof(Cognos));
            session.Data["namespace"] = (string)credential.Element("namespace") ?? (string)credential.Element("namespaceid") ?? "";
            session.Data["usersessionid"] = Guid.NewGuid().ToString("N");
            return Answer(exchange, new XElement("logon", new XAttribute("passport", session.Token),
                Cookie("cam_passport", session.Token), Cookie("usersessionid", (string)session.Data["usersessionid"])));
        }

        private static XElement Cookie(string name, string value) =>
            new XElement("cookie", new XAttribute("name", name), new XAttribute("value", value), new XAttribute("path", "/"));

        private static string SearchPath(CatalogItem item) =>
            item.Parent == null ? "/content" : SearchPath(item.Parent) + "/" + (item.IsFolder ? "folder" : "report") + "[@name='" + item.Name + "']";

        /// <summary>The catalog item of a content search path ("/content/folder[@name='…']/report[@name='…']"), or null.</summary>
        private static CatalogItem Find(Content content, string searchPath)
        {
            searchPath = (searchPath ?? "").Trim();
            if (!searchPath.StartsWith("/content", StringComparison.OrdinalIgnoreCase)) return null;
            var item = content.Catalog;
            foreach (Match step in Regex.Matches(searchPath.Substring(8), @"/(\w+)\[@name='([^']*)'\]"))
            {
                bool folder = step.Groups[1].Value == "folder";
                item = item?.Children.FirstOrDefault(c => c.IsFolder == folder && string.Equals(c.Name, step.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
            }
            return Regex.Replace(searchPath.Substring(8), @"/(\w+)\[@name='([^']*)'\]", "").Length == 0 ? item : null;
        }

        private static XElement Object(CatalogItem item) =>
            new XElement("object", new XAttribute("class", item.IsFolder ? "folder" : "report"), new XAttribute("name", item.Name),
                new XAttribute("searchPath", SearchPath(item)), new XAttribute("storeID", item.Id), new XAttribute("created", item.Modified),
                item.IsReport ? new XElement("specification", Specification(item).ToString(SaveOptions.DisableFormatting)) : null);

        /// <summary>A report specification naming the report's query and its columns.</summary>
        private static XElement Specification(CatalogItem report) =>
            new XElement("report", new XElement("queries", new XElement("query", new XAttribute("name", report.Name),
                new XElement("selection", report.Data.Columns.Select(c => new XElement("dataItem", new XAttribute("name", c)))))));

        private static IEnumerable<XElement> Query(Content content, Session session, string searchPath)
        {
            searchPath = (searchPath ?? "").Trim();
            string ns = (string)session.Data["namespace"];
            var accounts = content.Users.Select(u => Account(ns, u));
            var groups = content.Groups.Select(g => Group(ns, g, content));
            if (searchPath == "~") return new[] { Account(ns, session.User) };
            if (searchPath == "~/*") return new[] { new XElement("object", new XAttribute("class", "folder"), new XAttribute("name", "My Folders"), new XAttribute("searchPath", MyFolders), new XAttribute("storeID", ""), new XAttribute("created", DateTime.UtcNow)) };
            if (searchPath == MyFolders + "/*") return (content.OwnFolder(session.User)?.Children ?? Enumerable.Empty<CatalogItem>()).Select(Object);
            if (searchPath.StartsWith("~")) return Enumerable.Empty<XElement>();
            if (searchPath == "//*") return content.Catalog.Descendants().Select(Object).Concat(accounts).Concat(groups);
            if (searchPath.StartsWith("CAMID(", StringComparison.Ordinal))
            {
                if (searchPath.EndsWith("//account")) return accounts;
                if (searchPath.EndsWith("//group")) return groups;
                if (searchPath.EndsWith("//role")) return Enumerable.Empty<XElement>();
                return accounts.Concat(groups).Where(o => (string)o.Attribute("searchPath") == searchPath);
            }
            bool children = searchPath.EndsWith("/*");
            var item = Find(content, children ? searchPath.Substring(0, searchPath.Length - 2) : searchPath);
            if (item == null) return Enumerable.Empty<XElement>();
            return children ? item.Children.Select(Object) : new[] { Object(item) };
        }

        private static XElement Account(string ns, User user) =>
            new XElement("object", new XAttribute("class", "account"), new XAttribute("name", user.Name),
                new XAttribute("searchPath", "CAMID(\"" + ns + ":u:" + user.Name + "\")"), new XAttribute("storeID", ""), new XAttribute("created", DateTime.UtcNow));

        private static XElement Group(string ns, string group, Content content) =>
            new XElement("object", new XAttribute("class", "group"), new XAttribute("name", group),
                new XAttribute("searchPath", "CAMID(\"" + ns + ":g:" + group + "\")"), new XAttribute("storeID", ""), new XAttribute("created", DateTime.UtcNow),
                content.Users.Where(u => u.Groups.Contains(group, StringComparer.OrdinalIgnoreCase))
                    .Select(u => new XElement("member", "CAMID(\"" + ns + ":u:" + u.Name + "\")")));

        private static XElement Reply(string status, params object[] content) =>
            new XElement("reply", new XAttribute("status", status), new XAttribute("report", "complete"), content);

        private static bool Report(Exchange exchange, XElement request, Func<CatalogItem, XElement> answer)
        {
            var report = Find(exchange.Content, (string)request.Element("searchPath"));
            if (report == null || !report.IsReport)
                return Fault(exchange, "cmObjectNotFound", "CM-REQ-4012 The object \"" + (string)request.Element("searchPath") + "\" does not exist.");
            return Answer(exchange, answer(report));
        }

        private static XElement Parameter(Prompt prompt) =>
            new XElement("parameter", new XAttribute("name", prompt.Name), new XAttribute("column", prompt.Column ?? ""), new XAttribute("optional", true),
                prompt.Values.Take(1).Select(v => new XElement("default", new XAttribute("use", v), new XAttribute("display", v))));

        /// <summary>
        /// Runs the report with the answers given and keeps its output under a new conversation of the session;
        /// a report with prompts and no answer to any stays prompting, with the prompts as its parameter values.
        /// </summary>
        private static bool Run(Exchange exchange, Session session, XElement request)
        {
            return Report(exchange, request, report =>
            {
                var answers = request.Elements("parameter").ToDictionary(p => (string)p.Attribute("name"),
                    p => (string)p.Elements("value").Select(v => v.Attribute("use")).FirstOrDefault(), StringComparer.OrdinalIgnoreCase);
                if (report.Prompts.Count > 0 && !report.Prompts.Any(p => answers.TryGetValue(p.Name, out var given) && !string.IsNullOrEmpty(given)))
                    return new XElement("reply", new XAttribute("status", "complete"), new XAttribute("report", "prompting"),
                        report.Prompts.Select(p => new XElement("parameterValue", new XAttribute("name", p.Name))));
                var table = report.Data.Filter(report.Prompts, answers);
                string conversation = Guid.NewGuid().ToString("N");
                session.Data["cognos:" + conversation] = Output(table, report.Name, (string)request.Element("format"));
                return Reply("complete", new XAttribute("conversation", conversation), new XElement("secondary", "getOutput"));
            });
        }

        private static bool Conversation(Exchange exchange, Session session, string conversation, bool output)
        {
            if (conversation == null || !session.Data.TryGetValue("cognos:" + conversation, out var page))
                return Fault(exchange, "Client", "The conversation " + conversation + " is not known.");
            return Answer(exchange, Reply("complete", new XAttribute("conversation", conversation), new XElement("secondary", "getOutput"),
                output ? new XElement("output", (string)page) : null));
        }

        /// <summary>The output page in the format asked: a PDF, workbook or CSV as base64, an XML data set or HTML as text.</summary>
        private static string Output(Table table, string name, string format)
        {
            switch ((format ?? "").ToUpperInvariant())
            {
                case "PDF": return Convert.ToBase64String(Formats.Pdf(table, name));
                case "SPREADSHEETML":
                case "XLWA":
                case "XLSX": return Convert.ToBase64String(Formats.Xlsx(table, name));
                case "CSV": return Convert.ToBase64String(Encoding.UTF8.GetBytes(Formats.Csv(table)));
                case "XML":
                    return new XElement(XmlData + "dataset",
                        new XElement(XmlData + "metadata", table.Columns.Select(c => new XElement(XmlData + "item", new XAttribute("name", c), new XAttribute("type", "xs:string")))),
                        new XElement(XmlData + "data", table.Rows.Select(r => new XElement(XmlData + "row", r.Select(v => new XElement(XmlData + "value", v))))))
                        .ToString(SaveOptions.DisableFormatting);
                default: return Formats.Html(table, name);
            }
        }

        /// <summary>The metadata of the report a specification names by its search path: its query items.</summary>
        private static bool RunSpecification(Exchange exchange, XElement request)
        {
            var path = Regex.Match((string)request.Element("specification") ?? "", @"/content(/\w+\[@name='[^']*'\])*");
            var report = path.Success ? Find(exchange.Content, path.Value) : null;
            if (report == null || !report.IsReport)
                return Fault(exchange, "Client", "RSV-ERR-0005 The specification names no report.");
            return Answer(exchange, Reply("complete", new XElement("metadata", new XAttribute("name", report.Name),
                report.Data.Columns.Select(c => new XElement("queryItem", new XAttribute("name", c))))));
        }

        /// <summary>The prompt pages under &lt;url&gt;/rds/ (the session named by CAM_ID): a report's prompt page
        /// (a conversation id), its answers (the default values) and the prompt controls with their choices.</summary>
        private static bool PromptPage(Exchange exchange, string page)
        {
            var form = HttpUtility.ParseQueryString(exchange.Body.TrimStart('&'));
            var session = exchange.Sessions.Find(form["CAM_ID"] ?? exchange.Query["CAM_ID"]);
            if (session == null || session.Tool != nameof(Cognos))
            {
                exchange.Text(403, "text/plain", "CAM-AAA-0055 The user is not logged on.");
                return true;
            }
            var parts = page.Split('/');
            CatalogItem report = null;
            if (parts.Length == 3 && parts[0] == "promptAnswers" && session.Data.TryGetValue("prompt:" + parts[2], out var id))
                report = exchange.Content.FindById((string)id);
            else if (parts.Length == 3 && parts[1] == "report")
                report = exchange.Content.FindById(parts[2]);
            if (report == null || !report.IsReport)
            {
                exchange.Text(404, "text/plain", "RDS-ERR-1000 The report was not found.");
                return true;
            }
            if (parts[0] == "promptPage")
            {
                string conversation = Guid.NewGuid().ToString("N");
                session.Data["prompt:" + conversation] = report.Id;
                exchange.Xml(200, new XElement(Rds + "getPromptPageResponse", new XAttribute(XNamespace.Xmlns + "rds", Rds),
                    new XElement(Rds + "promptID", conversation),
                    new XElement(Rds + "url", exchange.Context.Request.Url.GetLeftPart(UriPartial.Authority) + Dispatch + "/rds/promptAnswers/conversationID/" + conversation)).ToString());
            }
            else if (parts[0] == "promptAnswers")
                exchange.Xml(200, new XElement(Rds + "promptAnswers", new XAttribute(XNamespace.Xmlns + "rds", Rds),
                    report.Prompts.Select(p => new XElement(Rds + "promptValues", new XElement(Rds + "name", p.Name),
                        new XElement(Rds + "values", p.Values.Take(1).Select(v => new XElement(Rds + "item", new XElement(Rds + "SimplePValue",
                            new XElement(Rds + "inclusive", "true"), new XElement(Rds + "useValue", v), new XElement(Rds + "displayValue", v)))))))).ToString());
            else if (parts[0] == "reportPrompts")
            {
                var controls = report.Prompts.Select(p => new XElement("p_value", new XElement("pname", p.Name),
                    new XElement("selOptions", p.Values.Select(v => new XElement("sv", new XElement("use", v), new XElement("disp", v))))));
                exchange.Xml(200, new XElement("promptPages", new XElement("pages", new XElement("page", controls))).ToString());
            }
            else
                exchange.Text(404, "text/plain", "RDS-ERR-1000 Unknown page " + page + ".");
            return true;
        }

        private static bool Answer(Exchange exchange, XElement answer)
        {
            exchange.Xml(200, answer.ToString(SaveOptions.DisableFormatting));
            return true;
        }

        private static bool Fault(Exchange exchange, string code, string message)
        {
            exchange.Text(500, "text/xml", new XElement("fault", new XAttribute("code", code), message).ToString(SaveOptions.DisableFormatting));
            return true;
        }
    }
}
