// Stand-in BI server (not a real OBIEE server): the OBIEE presentation services the program's OBIEE
// clients call, at <any path>/saw.dll (a connection's URL is http://127.0.0.1:<port>/analytics/saw.dll):
//   <url>?SoapImpl=<service>   SOAP 1.1 web services (ObieeSoap.cs), answered in the namespace asked in;
//   <url>/wsdl/v6              the web services' description (the connection's version check);
//   <url>?Dashboard, ?BIEEHome  the web sign-in (NQUser/NQPassword in the form or the address; the session
//                               cookie ORA_BIPS_NQID) and the dashboards page, whose signed-in form holds "Sign Out";
//   <url>?Go&Path=<analysis>&Action=Extract&format=csv|pdf|excel2003|excel2007   an analysis' rows
//                               (without Action=Extract, and at ?Answers&Path=…, its HTML page);
//   <url>?Answers              the Answers start page: a link to every analysis and dashboard page;
//   <url>?Dashboard&PortalPath=<dashboard>&Page=<page>&Action=Extract&format=…   a dashboard page's rows.
// The catalog read as OBIEE's: /shared is the catalog folder; a report (CSV) is an analysis; a folder named
// "_portal" holds dashboards, each a folder whose reports are its pages (a page shows its CSV's rows);
// listed with the mask "**", a folder's "_portal" stands as its dashboards and their pages;
// /users holds a folder per user of the users file: /users/<name> holds the items of the top folder named
// as the user (as Power BI's own workspace), empty when there is none. A subject area is a folder holding reports:
// its tables are those reports and their columns the CSV header (see ObieeSql.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace BIServer
{
    public sealed class Obiee : IToolHandler
    {
        public const string SessionCookie = "ORA_BIPS_NQID";
        public const string PortalFolder = "_portal";

        private readonly Server server;

        public Obiee(Server server)
        {
            this.server = server;
        }

        public bool TryHandle(Exchange exchange)
        {
            string path = exchange.Path;
            int at = path.IndexOf("/saw.dll", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
                return false;
            string rest = path.Substring(at + "/saw.dll".Length).TrimEnd('/');
            if (rest.StartsWith("/wsdl", StringComparison.OrdinalIgnoreCase))
            {
                exchange.Xml(200, ObieeSoap.Description(exchange.Context.Request.Url.GetLeftPart(UriPartial.Authority) + path.Substring(0, at + "/saw.dll".Length)));
                return true;
            }
            if (rest.Length > 0)
                return false;
            string service = exchange.Query["SoapImpl"];
            if (service != null)
                new ObieeSoap(exchange).Answer(service);
            else
                Web(exchange);
            return true;
        }

        #region The catalog in OBIEE's terms

        /// <summary>The catalog item at an OBIEE path ("/shared/…", "Dashboards" read as "_portal"; "/users/<name>/…" in the top folder named as the user), or null.</summary>
        public static CatalogItem Resolve(Content content, string path)
        {
            path = (path ?? "").Replace('\\', '/').Trim().TrimEnd('/');
            if (path.StartsWith("/users/", StringComparison.OrdinalIgnoreCase) && content.FindUser(path.Substring(7).Split('/')[0]) != null)
                path = "/shared/" + path.Substring(7);
            if (!path.StartsWith("/shared", StringComparison.OrdinalIgnoreCase) || (path.Length > 7 && path[7] != '/'))
                return null;
            var parts = path.Substring(7).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => string.Equals(p, "Dashboards", StringComparison.OrdinalIgnoreCase) ? PortalFolder : Uri.UnescapeDataString(p));
            return content.Find("/" + string.Join("/", parts));
        }

        public static string PathOf(CatalogItem item) => "/shared" + (item.Path == "/" ? "" : item.Path);

        public static bool IsDashboard(CatalogItem item) =>
            item.IsFolder && item.Parent != null && string.Equals(item.Parent.Name, PortalFolder, StringComparison.OrdinalIgnoreCase);

        public static bool IsPage(CatalogItem item) => item.IsReport && item.Parent != null && IsDashboard(item.Parent);

        public static string Signature(CatalogItem item) =>
            item.IsFolder ? (IsDashboard(item) ? "dashboarditem1" : "") : (IsPage(item) ? "dashboardpageitem1" : "queryitem1");

        /// <summary>The answers of a request to a report's prompts: by prompt name, or OBIEE's P0..Pn filter triples (op, column, value).</summary>
        public static Dictionary<string, string> Answers(CatalogItem report, Func<string, string> field, IEnumerable<string> keys)
        {
            var answers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var prompts = report.Prompts;
            foreach (string key in keys.Where(k => k != null))
            {
                var prompt = prompts.FirstOrDefault(p => string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase));
                if (prompt != null)
                    answers[prompt.Name] = field(key);
            }
            int count;
            if (int.TryParse(field("P0"), out count))
                for (int i = 0; i < count; i++)
                {
                    string column = (field("P" + (3 * i + 2)) ?? "").Split('.').Last().Trim('"', ' ');
                    var prompt = prompts.FirstOrDefault(p => string.Equals(p.Column, column, StringComparison.OrdinalIgnoreCase));
                    if (prompt != null && string.Equals(field("P" + (3 * i + 1)), "eq", StringComparison.OrdinalIgnoreCase))
                        answers[prompt.Name] = (field("P" + (3 * i + 3)) ?? "").Trim('"');
                }
            return answers;
        }

        #endregion

        #region Web forms (saw.dll?Dashboard, ?Go …)

        private void Web(Exchange exchange)
        {
            string verb = exchange.RawQuery.Split('&')[0];
            string user = exchange.Field("NQUser");
            Session session = null;
            string refusal = null;
            if (user != null)
            {
                var signedIn = server.Content.Authenticate(user, exchange.Field("NQPassword"));
                string other = exchange.Field("Impersonate") ?? exchange.Field("RUNAS");
                if (signedIn != null && !string.IsNullOrEmpty(other))
                    signedIn = server.Content.FindUser(other);
                if (signedIn == null)
                    refusal = "Unable to Sign In. An invalid User Name or Password was entered.";
                else
                {
                    session = server.Sessions.Open(signedIn, "OBIEE");
                    exchange.SetCookie(SessionCookie, session.Token);
                }
            }
            else
                session = server.Sessions.Find(exchange.Cookie(SessionCookie));
            if (session == null || session.Tool != "OBIEE")
            {
                exchange.Text(200, "text/html", SignInPage(exchange, refusal));
                return;
            }
            if (string.Equals(verb, "Logoff", StringComparison.OrdinalIgnoreCase))
            {
                server.Sessions.Close(session.Token);
                exchange.Text(200, "text/html", SignInPage(exchange, null));
                return;
            }
            if (string.Equals(verb, "Answers", StringComparison.OrdinalIgnoreCase) && exchange.Query["Path"] == null)
            {
                exchange.Text(200, "text/html", Page(session, "Answers", CatalogList(exchange)));
                return;
            }
            if (string.Equals(verb, "Go", StringComparison.OrdinalIgnoreCase) || string.Equals(verb, "Answers", StringComparison.OrdinalIgnoreCase))
            {
                var report = Resolve(server.Content, exchange.Query["Path"]);
                if (report == null || !report.IsReport)
                    exchange.Text(404, "text/html", Page(session, "Error", "<p>Path not found (" + WebUtility.HtmlEncode(exchange.Query["Path"]) + ")</p>"));
                else
                    Extract(exchange, session, report);
                return;
            }
            string portalPath = exchange.Query["PortalPath"];
            if (portalPath != null)
            {
                var dashboard = Resolve(server.Content, portalPath);
                var page = dashboard == null ? null : dashboard.Children.FirstOrDefault(p => p.IsReport &&
                    (exchange.Query["Page"] == null || string.Equals(p.Name, exchange.Query["Page"], StringComparison.OrdinalIgnoreCase)));
                if (page == null || !IsDashboard(dashboard))
                    exchange.Text(404, "text/html", Page(session, "Error", "<p>Dashboard page not found (" + WebUtility.HtmlEncode(portalPath + " / " + exchange.Query["Page"]) + ")</p>"));
                else
                    Extract(exchange, session, page);
                return;
            }
            exchange.Text(200, "text/html", Page(session, "Dashboards", DashboardList(exchange)));
        }

        /// <summary>A report's rows (filtered by the request's prompt answers) in the format asked, or its page.</summary>
        private void Extract(Exchange exchange, Session session, CatalogItem report)
        {
            var table = report.Data.Filter(report.Prompts, Answers(report, exchange.Field, exchange.Query.AllKeys));
            string title = IsPage(report) ? report.Parent.Name + " - " + report.Name : report.Name;
            string action = exchange.Query["Action"] ?? "";
            string format = (exchange.Query["format"] ?? exchange.Query["Format"] ?? "").ToLowerInvariant();
            if (!string.Equals(action, "Extract", StringComparison.OrdinalIgnoreCase) && !string.Equals(action, "Print", StringComparison.OrdinalIgnoreCase))
                format = "html";
            switch (format)
            {
                case "csv":
                    exchange.SetHeader("Content-Disposition", "attachment; filename=\"" + report.Name + ".csv\"");
                    exchange.Text(200, "text/csv", Formats.Csv(table));
                    break;
                case "pdf":
                    exchange.Bytes(200, "application/pdf", Formats.Pdf(table, title));
                    break;
                case "excel":
                case "excel2003":
                case "excel2007":
                    exchange.Bytes(200, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", Formats.Xlsx(table, report.Name));
                    break;
                case "":
                    exchange.Xml(200, ObieeSoap.CatalogXml(report));
                    break;
                default:
                    exchange.Text(200, "text/html", Page(session, title, Formats.Html(table, title) + PurlScript(exchange, report)));
                    break;
            }
        }

        private static string Base(Exchange exchange) => exchange.Context.Request.Url.GetLeftPart(UriPartial.Path);

        /// <summary>The dashboards of the catalog, each page a link to itself.</summary>
        private string DashboardList(Exchange exchange)
        {
            var html = new StringBuilder("<ul>");
            foreach (var dashboard in server.Content.Catalog.Descendants().Where(IsDashboard))
            {
                html.Append("<li>").Append(WebUtility.HtmlEncode(PathOf(dashboard))).Append("<ul>");
                foreach (var page in dashboard.Children.Where(c => c.IsReport))
                    html.Append("<li><a href=\"").Append(WebUtility.HtmlEncode(PageUrl(exchange, page))).Append("\">")
                        .Append(WebUtility.HtmlEncode(page.Name)).Append("</a></li>");
                html.Append("</ul></li>");
            }
            return html.Append("</ul>").ToString();
        }

        /// <summary>The Answers start page: every analysis and dashboard page of the catalog, each a link to itself.</summary>
        private string CatalogList(Exchange exchange) =>
            "<ul>" + string.Concat(server.Content.Catalog.Descendants().Where(c => c.IsReport).Select(r => "<li><a href=\"" + WebUtility.HtmlEncode(ReportUrl(exchange, r))
                + "\">" + WebUtility.HtmlEncode(IsPage(r) ? PathOf(r.Parent) + " / " + r.Name : PathOf(r)) + "</a></li>")) + "</ul>";

        private static string ReportUrl(Exchange exchange, CatalogItem report) =>
            IsPage(report) ? PageUrl(exchange, report) : Base(exchange) + "?Go&Path=" + Uri.EscapeDataString(PathOf(report));

        private static string PageUrl(Exchange exchange, CatalogItem page) =>
            Base(exchange) + "?Dashboard&PortalPath=" + Uri.EscapeDataString(PathOf(page.Parent)) + "&Page=" + Uri.EscapeDataString(page.Name);

        /// <summary>The page's presentation address, as the page browser's capture asks it (GetPURL).</summary>
        private static string PurlScript(Exchange exchange, CatalogItem report)
        {
            string url = ReportUrl(exchange, report);
            return "<script>function GetPURL(){return \"" + url.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\";}</script>";
        }

        private static string Page(Session session, string title, string body) =>
            "<!DOCTYPE html>\n<html><head><title>" + WebUtility.HtmlEncode(title) + " - Oracle BI Interactive Dashboards</title></head><body>"
            + "<div>Signed In As " + WebUtility.HtmlEncode(session.User.Name) + " | <a href=\"?Logoff\">Sign Out</a></div>"
            + body + "</body></html>";

        private static string SignInPage(Exchange exchange, string refusal) =>
            "<!DOCTYPE html>\n<html><head><title>Oracle Business Intelligence Sign In</title></head><body>"
            + (refusal == null ? "" : "<div class=\"error\">" + WebUtility.HtmlEncode(refusal) + "</div>")
            + "<form method=\"post\" action=\"" + WebUtility.HtmlEncode(Base(exchange)) + "?Dashboard\">"
            + "<input name=\"NQUser\" type=\"text\"/><input name=\"NQPassword\" type=\"password\"/>"
            + "<input type=\"submit\" value=\"Sign In\"/></form></body></html>";

        #endregion
    }
}
