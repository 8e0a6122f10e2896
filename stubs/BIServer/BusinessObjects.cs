// Stand-in BI server (not a real BI server): the SAP BusinessObjects BI platform RESTful web services
// (biprws) as the program's REST client calls them. A connection's REST URL is <server>/biprws
// (its URL may be the same). Sign-in is POST biprws/logon/long with the <attrs> XML; every other call
// sends the token in X-SAP-LogonToken.
// The catalog in BusinessObjects terms: the catalog root is the infostore's "Root Folder", a folder is
// a Folder, a report (a CSV file) is a Webi document holding one report; ids are the catalog's
// numeric ids, CUIDs its hex ids. A document's prompts are its parameters; the answers put to them are
// kept per session and filter its exports. The users file's users and groups are the users and user
// groups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BIServer
{
    public sealed class BusinessObjects : IToolHandler
    {
        private const string Root = "/biprws/";
        private const string RootFolder = "Root Folder";
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace Bip = "http://www.sap.com/rws/bip";

        public bool TryHandle(Exchange exchange)
        {
            if (!exchange.Path.StartsWith(Root, StringComparison.OrdinalIgnoreCase)) return false;
            var parts = exchange.Path.Substring(Root.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // Only POST is taken here. A GET on logon/long, which the platform answers with the
            // empty logon form, has no token, so it falls through to the token check and gets a
            // 401.
            if (parts.Length == 2 && parts[0] == "logon" && parts[1] == "long" && exchange.Method == "POST") return Logon(exchange);
            var session = exchange.Sessions.Find((exchange.Header("X-SAP-LogonToken") ?? "").Trim('"'));
            if (session == null || session.Tool != nameof(BusinessObjects))
                return Error(exchange, 401, "FWM 02024", "The logon token is not valid or the session has ended.");
            if (parts.Length == 1 && parts[0] == "logoff")
            {
                exchange.Sessions.Close(session.Token);
                return Xml(exchange, new XElement(Bip + "attrs"));
            }
            if (parts.Length >= 1 && parts[0] == "infostore") return Infostore(exchange, parts.Skip(1).ToArray());
            // parts[1] is not checked, so any version segment reaches the document handler, where
            // the platform serves the raylight/v1 path.
            if (parts.Length >= 3 && parts[0] == "raylight" && parts[2] == "documents") return Document(exchange, session, parts.Skip(3).ToArray());
            if (parts.Length >= 1 && (parts[0] == "users" || parts[0] == "userGroups")) return Accounts(exchange, parts);
            return Error(exchange, 404, "RWS 00001", "The resource " + exchange.Path + " is not found.");
        }

        private static bool Logon(Exchange exchange)
        {
            XElement attrs;
            try { attrs = XElement.Parse(exchange.Body); }
            catch (System.Xml.XmlException) { return Error(exchange, 400, "RWS 00006", "The logon request is no attrs document."); }
            Func<string, string> attr = name => attrs.Elements().Where(e => e.Name.LocalName == "attr" && (string)e.Attribute("name") == name).Select(e => e.Value).FirstOrDefault();
            // The auth attribute is not read: the name and password are checked against the
            // content's users, whatever authentication type the platform would pick from that
            // attribute.
            var user = exchange.Content.Authenticate(attr("userName"), attr("password"));
            if (user == null)
                return Error(exchange, 401, "FWM 00006", "Logon failed: the user name or password is not valid (" + attr("userName") + ").");
            var session = exchange.Sessions.Open(user, nameof(BusinessObjects));
            return Xml(exchange, new XElement(Bip + "attrs", new XElement(Bip + "attr", new XAttribute("name", "logonToken"), new XAttribute("type", "string"), session.Token)));
        }

        /// <summary>An object by its id, "cuid_" and its CUID, or "Root Folder"; null when there is none.</summary>
        private static CatalogItem Find(Content content, string id)
        {
            if (string.Equals(id, RootFolder, StringComparison.OrdinalIgnoreCase) || id == content.Catalog.NumericId.ToString()) return content.Catalog;
            return content.FindById(id.StartsWith("cuid_", StringComparison.OrdinalIgnoreCase) ? id.Substring(5) : id);
        }

        /// <summary>infostore/ (the top), infostore/{id} (the object) and infostore/{id}/children (paged).</summary>
        private static bool Infostore(Exchange exchange, string[] parts)
        {
            var content = exchange.Content;
            if (parts.Length == 0)
                return Feed(exchange, "InfoStore", new[] { Entry(content.Catalog) });
            var item = Find(content, parts[0]);
            if (item == null) return Error(exchange, 404, "RWS 00007", "The InfoObject " + parts[0] + " is not found.");
            if (parts.Length == 1)
                return Feed(exchange, item.Name, new[] { Entry(item) });
            if (parts.Length == 2 && parts[1] == "children")
            {
                int page = Math.Max(1, int.TryParse(exchange.Query["page"], out int p) ? p : 1);
                int size = Math.Max(1, int.TryParse(exchange.Query["pageSize"], out int s) ? s : 50);
                return Feed(exchange, item.Name, item.Children.Skip((page - 1) * size).Take(size).Select(Entry));
            }
            return Error(exchange, 404, "RWS 00001", "The resource " + exchange.Path + " is not found.");
        }

        /// <summary>
        /// The description attribute carries the catalog path, where the platform gives the
        /// object's own description text.
        /// </summary>
        private static XElement Entry(CatalogItem item) =>
            new XElement(Atom + "entry",
                new XElement(Atom + "title", item.Parent == null ? RootFolder : item.Name),
                new XElement(Atom + "updated", item.Modified.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")),
                new XElement(Atom + "content", new XAttribute("type", "application/xml"),
                    new XElement(Bip + "attrs",
                        Attr("name", item.Parent == null ? RootFolder : item.Name), Attr("id", item.NumericId), Attr("cuid", item.Id),
                        Attr("type", item.IsFolder ? "Folder" : "Webi"), Attr("description", item.Path))));

        private static XElement Attr(string name, object value) =>
            new XElement(Bip + "attr", new XAttribute("name", name), new XAttribute("type", value is int ? "int32" : "string"), value);

        private static bool Feed(Exchange exchange, string title, IEnumerable<XElement> entries)
        {
            exchange.Text(200, "application/xml", new XElement(Atom + "feed", new XElement(Atom + "title", title), entries).ToString());
            return true;
        }

        /// <summary>raylight/v1/documents/{id}[/reports[/{r}[/specification]] | /parameters]: the document's
        /// reports, their specification, its parameters (read and answered), its state and its export.</summary>
        private static bool Document(Exchange exchange, Session session, string[] parts)
        {
            var document = parts.Length > 0 ? Find(exchange.Content, parts[0]) : null;
            if (document == null || !document.IsReport)
                return Error(exchange, 404, "WSR 00100", "The document " + (parts.Length > 0 ? parts[0] : "") + " is not found.");
            string key = "bo:answers:" + document.Id;
            var answers = (Dictionary<string, string>)session.Data.GetOrAdd(key, _ => new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
            var prompts = document.Prompts;
            if (parts.Length >= 2 && parts[1] == "parameters")
            {
                if (exchange.Method == "PUT") return Answer(exchange, document, prompts, answers);
                // Every prompt is listed as optional, single-valued text with a list of values,
                // where the platform reports each prompt's own settings.
                return Xml(exchange, new XElement("parameters", prompts.Select((p, i) => new XElement("parameter", new XAttribute("type", "prompt"), new XAttribute("optional", "true"),
                    new XElement("id", i), new XElement("technicalName", p.Name), new XElement("name", p.Name),
                    new XElement("answer", new XAttribute("type", "Text"), new XAttribute("constrained", "true"),
                        new XElement("info", new XAttribute("cardinality", "Single"),
                            new XElement("lov", new XElement("values", p.Values.Select(v => new XElement("value", v))))),
                        new XElement("values", new XElement("value", answers.TryGetValue(p.Name, out var a) ? a : p.Values.FirstOrDefault())))))));
            }
            if (parts.Length >= 2 && parts[1] == "reports")
            {
                if (parts.Length == 2)
                    return Xml(exchange, new XElement("reports", new XElement("report", new XElement("id", 1), new XElement("name", document.Name), new XElement("reference", document.NumericId + "_1"))));
                if (parts[2] != "1") return Error(exchange, 404, "WSR 00100", "The report " + parts[2] + " is not found.");
                if (parts.Length >= 4 && parts[3] == "specification")
                    return Xml(exchange, new XElement("report", new XElement("name", document.Name),
                        new XElement("pageBody", new XElement("table", document.Data.Columns.Select(c => new XElement("column", new XAttribute("name", c)))))));
            }
            if (exchange.Method == "PUT")
            {
                // A document put back "unused" forgets the answers given to its parameters.
                if (exchange.Body.Contains("\"unused\"")) answers.Clear();
                exchange.Json(200, new { success = new { message = "The resource of type \"Document\" with identifier \"" + document.NumericId + "\" has been successfully updated.", id = document.NumericId } });
                return true;
            }
            return Export(exchange, document, document.Data.Filter(prompts, answers));
        }

        /// <summary>PUT parameters: each &lt;parameter&gt; answers the prompt of its id with its values.</summary>
        private static bool Answer(Exchange exchange, CatalogItem document, List<Prompt> prompts, Dictionary<string, string> answers)
        {
            XElement body;
            try { body = XElement.Parse(exchange.Body); }
            catch (System.Xml.XmlException) { return Error(exchange, 400, "WSR 00400", "The parameters are no XML document."); }
            foreach (var parameter in body.Elements("parameter"))
            {
                int id = int.TryParse((string)parameter.Element("id"), out int i) ? i : -1;
                if (id < 0 || id >= prompts.Count) return Error(exchange, 400, "WSR 00400", "The parameter " + (string)parameter.Element("id") + " is not a parameter of the document.");
                answers[prompts[id].Name] = parameter.Descendants("value").Select(v => v.Value.Trim()).FirstOrDefault() ?? "";
            }
            return Xml(exchange, new XElement("success", new XElement("message", "The parameters of document " + document.NumericId + " are answered."), new XElement("id", document.NumericId)));
        }

        /// <summary>The document's data in the form the Accept header asks: CSV, PDF, a workbook, XML, document details or HTML.</summary>
        private static bool Export(Exchange exchange, CatalogItem document, Table table)
        {
            string accept = exchange.Header("Accept") ?? "";
            if (accept.Contains("text/csv")) exchange.Text(200, "text/csv", Formats.Csv(table));
            else if (accept.Contains("application/pdf")) exchange.Bytes(200, "application/pdf", Formats.Pdf(table, document.Name));
            else if (accept.Contains("spreadsheetml") || accept.Contains("ms-excel"))
                exchange.Bytes(200, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", Formats.Xlsx(table, document.Name));
            else if (accept.Contains("text/xml"))
                exchange.Xml(200, new XElement("data", new XElement("columns", table.Columns.Select(c => new XElement("column", c))),
                    table.Rows.Select(r => new XElement("row", r.Select(v => new XElement("value", v))))).ToString());
            else if (accept.Contains("*/*") || accept.Contains("application/xml"))
                exchange.Xml(200, new XElement("document", new XElement("id", document.NumericId), new XElement("cuid", document.Id),
                    new XElement("name", document.Name), new XElement("folderId", document.Parent.NumericId), new XElement("state", "Original")).ToString());
            else exchange.Text(200, "text/html", Formats.Html(table, document.Name));
            return true;
        }

        /// <summary>users, userGroups (as feeds), users/{id}, userGroups/{id or name} and userGroups/{id}/users.</summary>
        private static bool Accounts(Exchange exchange, string[] parts)
        {
            var content = exchange.Content;
            if (parts[0] == "users")
            {
                if (parts.Length == 1) return Feed(exchange, "Users", content.Users.Select(UserEntry));
                var user = content.Users.FirstOrDefault(u => Id("user", u.Name).ToString() == parts[1] || string.Equals(u.Name, parts[1], StringComparison.OrdinalIgnoreCase));
                return user == null ? Error(exchange, 404, "RWS 00007", "The user " + parts[1] + " is not found.") : Feed(exchange, user.Name, new[] { UserEntry(user) });
            }
            if (parts.Length == 1) return Feed(exchange, "User Groups", content.Groups.Select(g => GroupEntry(g)));
            var group = content.Groups.FirstOrDefault(g => Id("group", g).ToString() == parts[1] || string.Equals(g, parts[1], StringComparison.OrdinalIgnoreCase));
            if (group == null) return Error(exchange, 404, "RWS 00007", "The user group " + parts[1] + " is not found.");
            if (parts.Length >= 3 && parts[2] == "users")
                return Feed(exchange, group, content.Users.Where(u => u.Groups.Contains(group, StringComparer.OrdinalIgnoreCase)).Select(UserEntry));
            return Feed(exchange, group, new[] { GroupEntry(group) });
        }

        private static XElement UserEntry(User user) =>
            new XElement(Atom + "entry", new XElement(Atom + "title", user.Name),
                new XElement(Atom + "content", new XAttribute("type", "application/xml"), new XElement(Bip + "attrs",
                    Attr("title", user.Name), Attr("id", Id("user", user.Name)), Attr("cuid", Content.AccountId("user", user.Name)),
                    Attr("description", "User " + user.Name), Attr("userGroups", "[" + string.Join(",", user.Groups) + "]"))));

        private static XElement GroupEntry(string group) =>
            new XElement(Atom + "entry", new XElement(Atom + "title", group),
                new XElement(Atom + "content", new XAttribute("type", "application/xml"), new XElement(Bip + "attrs",
                    Attr("title", group), Attr("id", Id("group", group)), Attr("cuid", Content.AccountId("group", group)), Attr("description", "User group " + group))));

        /// <summary>A positive number made from the account's name, so an account keeps its id between starts.</summary>
        private static int Id(string kind, string name) => Content.Number(Content.AccountId(kind, name));

        private static bool Xml(Exchange exchange, XElement answer)
        {
            exchange.Xml(200, answer.ToString());
            return true;
        }

        private static bool Error(Exchange exchange, int status, string code, string message)
        {
            exchange.Xml(status, new XElement("error", new XElement("error_code", code), new XElement("message", message)).ToString());
            return true;
        }
    }
}
