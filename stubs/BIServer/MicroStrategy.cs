// Stand-in for a MicroStrategy server (not a real MicroStrategy): its REST API at
// <host>/MicroStrategyLibrary/api/ (JSON, session token in X-MSTR-AuthToken, project in X-MSTR-ProjectID)
// and the web export <host>/…/mstrWeb (or Main.aspx)?…reportID=…&executionMode=… that a signed-in
// session's cookie (or sessionState) opens.
// The catalog read as MicroStrategy: a project is a folder at the top of the catalog; "folders" lists the
// project's folder (the whole catalog when no project is named); a folder is a folder (type 8) and a
// report a report (type 3), which also opens as a document. A report's prompts file gives its prompts:
// one with several values is an element prompt (its values the elements), else a value prompt (its
// value the default). A document's selectors are the report's text columns, their values the elements.
// Answers and selections filter the rows of the report instance they are given to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace BIServer
{
    public sealed class MicroStrategy : IToolHandler
    {
        private const string Tool = "MicroStrategy";
        private const string Api = "/MicroStrategyLibrary/api/";
        private const string SessionCookie = "mstrSessionState";

        /// <summary>A report or document instance: its report, prompt answers and selector choices (element ids).</summary>
        private sealed class Instance
        {
            public CatalogItem Report;
            public Dictionary<string, List<string>> Answers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, List<string>> Selections = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        }

        public bool TryHandle(Exchange x)
        {
            if (x.Path.StartsWith(Api, StringComparison.OrdinalIgnoreCase))
            {
                Rest(x, x.Path.Substring(Api.Length).Trim('/'));
                return true;
            }
            if (Regex.IsMatch(x.Path, "/(mstrWeb|Main\\.aspx)$", RegexOptions.IgnoreCase) && x.Query["reportID"] != null)
            {
                WebExport(x);
                return true;
            }
            return false;
        }

        private void Rest(Exchange x, string path)
        {
            string[] p = path.Split('/');
            if (path == "auth/login" && x.Method == "POST")
            {
                JObject login;
                try { login = JObject.Parse(x.Body); } catch (Newtonsoft.Json.JsonException) { login = new JObject(); }
                // Only username and password are read from the login body; the loginMode field
                // that MicroStrategy uses to choose standard, LDAP or guest sign-in is ignored
                // here, so every login goes through Content.Authenticate.
                var user = x.Content.Authenticate((string)login["username"], (string)login["password"]);
                if (user == null) { Error(x, 401, "ERR003", "Login failure: the user name or password is wrong."); return; }
                var opened = x.Sessions.Open(user, Tool);
                x.SetHeader("X-MSTR-AuthToken", opened.Token);
                x.SetCookie(SessionCookie, opened.Token);
                x.Text(204, "application/json", "");
                return;
            }
            var session = x.Sessions.Find(x.Header("X-MSTR-AuthToken"));
            if (session == null || session.Tool != Tool) { Error(x, 401, "ERR009", "The user's session has expired, please reauthenticate."); return; }
            var content = x.Content;
            if (path == "auth/logout") { x.Sessions.Close(session.Token); x.Text(204, "application/json", ""); return; }
            if (path == "sessions") { Json(x, new JObject { ["username"] = session.User.Name, ["userId"] = Id(session.User.Name), ["locale"] = 1033 }); return; }
            if (path == "projects")
            {
                Json(x, new JArray(content.Catalog.Children.Where(c => c.IsFolder).Select(f => new JObject { ["id"] = f.Id.ToUpperInvariant(), ["name"] = f.Name, ["description"] = "", ["status"] = 0 })));
                return;
            }
            if (p[0] == "folders")
            {
                var project = content.FindById(x.Header("X-MSTR-ProjectID"));
                var folder = p.Length == 1 ? project ?? content.Catalog : content.FindById(p[1]);
                if (folder == null || !folder.IsFolder) { Error(x, 404, "ERR004", "The folder " + (p.Length > 1 ? p[1] : "") + " was not found."); return; }
                Json(x, new JArray(folder.Children.Select(c => new JObject
                {
                    ["id"] = c.Id.ToUpperInvariant(), ["name"] = c.Name, ["type"] = c.IsFolder ? 8 : 3, ["subtype"] = c.IsFolder ? 2048 : 768,
                    ["dateModified"] = c.Modified.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture)
                })));
                return;
            }
            if ((p[0] == "reports" || p[0] == "documents") && p.Length >= 3 && p[2] == "instances")
            {
                Instances(x, session, p);
                return;
            }
            Error(x, 404, "ERR004", "No resource " + path + ".");
        }

        /// <summary>reports|documents/{id}/instances[/{instance}[/prompts[/answers|/{key}/elements]|/selectors|/csv|/pdf]]</summary>
        private void Instances(Exchange x, Session session, string[] p)
        {
            // The report is found by its id alone, and X-MSTR-ProjectID is neither required nor
            // checked on report and document calls. MicroStrategy needs the project header on
            // these calls.
            var report = x.Content.FindById(p[1]);
            if (report == null || !report.IsReport) { Error(x, 404, "ERR004", "The object " + p[1] + " was not found."); return; }
            if (p.Length == 3 && x.Method == "POST")
            {
                string id = Guid.NewGuid().ToString("N").ToUpperInvariant();
                // Instances are kept in session.Data with no expiry of their own, unlike
                // MicroStrategy, whose report and document instances time out.
                session.Data["mstr:" + id] = new Instance { Report = report };
                Json(x, new JObject { ["mid"] = id, ["instanceId"] = id, ["status"] = report.Prompts.Count > 0 ? 2 : 1 });
                return;
            }
            object found;
            var instance = p.Length > 3 && session.Data.TryGetValue("mstr:" + p[3], out found) ? found as Instance : null;
            if (instance == null || instance.Report.Id != report.Id) { Error(x, 404, "ERR006", "The instance was not found."); return; }
            string rest = string.Join("/", p.Skip(4));
            var prompt = p.Length == 7 && p[4] == "prompts" && p[6] == "elements" ? report.Prompts.FirstOrDefault(q => Eq(q.Name, p[5])) : null;
            if (rest == "prompts" && x.Method == "GET")
                Json(x, new JArray(report.Prompts.Select(q => PromptJson(q, instance))));
            else if (prompt != null)
                Json(x, new JObject { ["elements"] = Elements(prompt.Values), ["totalSize"] = prompt.Values.Length });
            else if (rest == "prompts/answers" && x.Method == "PUT")
            {
                foreach (var answer in (JArray)JObject.Parse(x.Body)["prompts"] ?? new JArray())
                {
                    var given = answer["answers"];
                    instance.Answers[(string)answer["key"]] = given is JArray list ? list.Select(e => (string)e["id"]).ToList() : new List<string> { (string)given ?? "" };
                }
                x.Text(204, "application/json", "");
            }
            else if (rest == "selectors" && x.Method == "GET")
            {
                var table = report.Data;
                Json(x, new JArray(Selectors(table).Select(c => new JObject
                {
                    ["key"] = table.Columns[c], ["name"] = table.Columns[c], ["elements"] = Elements(table.Rows.Select(r => r[c]).Distinct().ToArray())
                })));
            }
            else if (rest == "selectors" && x.Method == "PUT")
            {
                var selection = JObject.Parse(x.Body);
                instance.Selections[(string)selection["selectorKey"]] = ((JArray)selection["elementIds"] ?? new JArray()).Select(e => (string)e).ToList();
                x.Text(204, "application/json", "");
            }
            else if (rest == "csv" && x.Method == "POST")
                x.Text(200, "text/csv", Formats.Csv(Rows(instance)));
            else if (rest == "pdf" && x.Method == "POST")
                Json(x, new JObject { ["data"] = Convert.ToBase64String(Formats.Pdf(Rows(instance), report.Name)) });
            else Error(x, 404, "ERR004", "No resource " + string.Join("/", p) + ".");
        }

        /// <summary>The export page: the report's rows as CSV (executionMode 4), PDF (2, or 3 with rwExportMode) or xlsx (3, or 4 with an Excel defaultRunMode).</summary>
        private void WebExport(Exchange x)
        {
            var session = x.Sessions.Find(x.Query["sessionState"] ?? x.Cookie(SessionCookie));
            if (session == null || session.Tool != Tool) { x.Text(401, "text/html", "<html><body>Please log in to MicroStrategy Web.</body></html>"); return; }
            var report = x.Content.FindById(x.Query["reportID"]);
            if (report == null || !report.IsReport) { x.Text(404, "text/html", "<html><body>The report " + x.Query["reportID"] + " was not found.</body></html>"); return; }
            var instance = new Instance { Report = report };
            XElement answers = null;
            try { answers = string.IsNullOrEmpty(x.Query["promptsAnswerXML"]) ? null : XElement.Parse(x.Query["promptsAnswerXML"]); } catch (System.Xml.XmlException) { }
            foreach (var prompt in answers?.Elements("prompt") ?? Enumerable.Empty<XElement>())
                instance.Answers[(string)prompt.Attribute("id") ?? ""] = prompt.Elements("answer").Select(a => (string)a.Attribute("id") ?? a.Value).ToList();
            string mode = x.Query.GetValues("executionMode")?.Last() ?? "4";
            var table = Rows(instance);
            if (mode == "4" && !(x.Query["defaultRunMode"] ?? "").StartsWith("excel", StringComparison.OrdinalIgnoreCase)) x.Text(200, "text/csv", Formats.Csv(table));
            else if (mode == "2" || x.Query["rwExportMode"] != null) x.Bytes(200, "application/pdf", Formats.Pdf(table, report.Name));
            else x.Bytes(200, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", Formats.Xlsx(table, report.Name));
        }

        private static JObject PromptJson(Prompt prompt, Instance instance)
        {
            bool elements = prompt.Values.Length > 1;
            var json = new JObject { ["id"] = prompt.Name, ["key"] = prompt.Name, ["name"] = prompt.Name, ["title"] = prompt.Name, ["type"] = elements ? "ELEMENTS" : "VALUE", ["required"] = false };
            List<string> answered;
            if (instance.Answers.TryGetValue(prompt.Name, out answered))
                json["answers"] = elements ? (JToken)Elements(answered.ToArray()) : answered.FirstOrDefault() ?? "";
            else if (!elements && prompt.Values.Length == 1)
                json["defaultAnswer"] = prompt.Values[0];
            return json;
        }

        private static JArray Elements(string[] values) => new JArray(values.Select(v => new JObject { ["id"] = v, ["name"] = v }));

        /// <summary>The columns a document's selectors stand for: those with a value that is no number.</summary>
        private static IEnumerable<int> Selectors(Table table) =>
            Enumerable.Range(0, table.Columns.Length).Where(c => table.Rows.Any(r => !double.TryParse(r[c], NumberStyles.Any, CultureInfo.InvariantCulture, out _)));

        /// <summary>The instance's rows: those whose prompt and selector columns hold one of the values chosen.</summary>
        private static Table Rows(Instance instance) =>
            instance.Report.Data.Keep(instance.Report.Prompts.Where(q => instance.Answers.ContainsKey(q.Name))
                .Select(q => new KeyValuePair<string, List<string>>(q.Column, instance.Answers[q.Name])).Concat(instance.Selections));

        /// <summary>A stable id (32 hex digits) for a user name.</summary>
        private static string Id(string userName) => Content.AccountId("user", userName).ToUpperInvariant();

        private static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private static void Json(Exchange x, JToken value) => x.Text(200, "application/json", value.ToString(Newtonsoft.Json.Formatting.None));

        private static void Error(Exchange x, int status, string code, string message) =>
            x.Text(status, "application/json", new JObject { ["code"] = code, ["message"] = message }.ToString(Newtonsoft.Json.Formatting.None));
    }
}
