// Stand-in for a Tableau Server (not a real Tableau Server): its REST API under /api/<version>/ (XML,
// session token in X-Tableau-Auth) and the view downloads /views/<workbook>/<view>.csv|.pdf.
// The catalog read as Tableau: one site (Default, content URL ""); a project is a folder at the top of
// the catalog, a workbook a folder directly below a project, a view a report inside a workbook, a data
// source a report directly in a project; a project's default permissions for its workbooks and data
// sources are its own. Users and groups come from the users file (a user in a group named
// "...Administrator..." is a site administrator). A view's count of views is how often its data was
// fetched since the start; its preview image (and its workbook's, that of the workbook's first view) is a
// PNG of bars drawn from its rows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace BIServer
{
    public sealed class Tableau : IToolHandler
    {
        private static readonly XNamespace Ts = "http://tableau.com/api";
        /// <summary>The REST API version the stand-in tells in serverinfo; it answers under any version in the path.</summary>
        private const string ApiVersion = "3.20";
        private const string Tool = "Tableau";
        private readonly ConcurrentDictionary<string, int> viewCounts = new ConcurrentDictionary<string, int>();

        public bool TryHandle(Exchange x)
        {
            var rest = Regex.Match(x.Path, "^/api/[0-9.]+/(.*?)/?$");
            if (rest.Success)
            {
                Rest(x, rest.Groups[1].Value);
                return true;
            }
            var view = Regex.Match(x.Path, @"^(?:/t/[^/]+)?/views/([^/]+)/([^/]+)\.(csv|pdf)$", RegexOptions.IgnoreCase);
            if (!view.Success) return false;
            var session = x.Sessions.Find(x.Header("X-Tableau-Auth") ?? x.Cookie("workgroup_session_id"));
            if (session == null || session.Tool != Tool) { x.Text(401, "text/html", "<html><body>Sign in to view this page.</body></html>"); return true; }
            var found = Views(x.Content).FirstOrDefault(v => Eq(ViewUrl(x.Content, v), view.Groups[1].Value + "/sheets/" + view.Groups[2].Value));
            if (found == null) { x.Text(404, "text/html", "<html><body>The view was not found.</body></html>"); return true; }
            var filters = x.Query.AllKeys.Where(k => k != null && !k.StartsWith(":")).ToDictionary(k => k, k => x.Query[k]);
            ViewData(x, found, view.Groups[3].Value, filters);
            return true;
        }

        private void Rest(Exchange x, string path)
        {
            string[] p = path.Split('/');
            if (path == "serverinfo")
            {
                Answer(x, 200, new XElement(Ts + "serverInfo", new XElement(Ts + "productVersion", new XAttribute("build", "stand-in"), typeof(Tableau).Assembly.GetName().Version.ToString()),
                    new XElement(Ts + "restApiVersion", ApiVersion)));
                return;
            }
            if (path == "auth/signin" && x.Method == "POST") { SignIn(x); return; }
            // A session token found here stays good until sign-out or until the process stops,
            // since nothing checks its age; a real Tableau Server also lets a session token expire
            // after a set time.
            var session = x.Sessions.Find(x.Header("X-Tableau-Auth"));
            if (session == null || session.Tool != Tool) { Error(x, 401, "401002", "Unauthorized Access", "Invalid authentication credentials were provided."); return; }
            var content = x.Content;
            var siteId = content.Catalog.Guid;
            if (path == "auth/signout") { x.Sessions.Close(session.Token); x.Text(204, "text/plain", ""); return; }
            if (path == "sessions/current")
            {
                Answer(x, 200, new XElement(Ts + "session", Site(content), UserElement(session.User)));
                return;
            }
            if (path == "sites") { List(x, "sites", new[] { Site(content) }); return; }
            if (p[0] != "sites" || p.Length < 2) { NotFound(x, path); return; }
            if (p[1] != siteId) { Error(x, 404, "404000", "Resource Not Found", "Site '" + p[1] + "' could not be found."); return; }
            string what = p.Length > 2 ? p[2].ToLowerInvariant() : "";
            if (p.Length == 2) Answer(x, 200, Site(content));
            else if (what == "projects" && p.Length == 3) List(x, "projects", Projects(content).Select(r => Project(content, r)));
            else if (what == "workbooks" && p.Length == 3 || what == "users" && p.Length == 5 && p[4] == "workbooks")
                List(x, "workbooks", Workbooks(content).Select(w => Workbook(content, w)));
            else if (what == "workbooks" && p.Length == 4)
                One(x, Workbooks(content).FirstOrDefault(w => w.Guid == p[3]), w => Workbook(content, w));
            else if (what == "workbooks" && p.Length == 5 && p[4] == "views")
                List(x, "views", Views(content).Where(v => v.Parent.Guid == p[3]).Select(v => View(content, v)));
            else if (what == "workbooks" && p.Length == 5 && p[4] == "content")
            {
                var workbook = Workbooks(content).FirstOrDefault(w => w.Guid == p[3]);
                if (workbook == null) { NotFound(x, path); return; }
                x.SetHeader("Content-Disposition", "attachment; filename=\"" + WorkbookUrl(content, workbook) + ".twb\"");
                // The download is a .twb built from the catalog on each request, never a packaged
                // .twbx. A real server returns the file that was published.
                x.Xml(200, WorkbookFile(workbook));
            }
            else if (what == "workbooks" && p.Length == 5 && p[4] == "revisions")
                One(x, Workbooks(content).FirstOrDefault(w => w.Guid == p[3]), w => new XElement(Ts + "revisions", new XElement(Ts + "revision",
                    new XAttribute("revisionNumber", 1), new XAttribute("publishedAt", w.Modified.ToString("yyyy-MM-ddTHH:mm:ssZ")), new XAttribute("deleted", false),
                    new XAttribute("current", true), new XElement(Ts + "publisher", new XAttribute("id", Owner(content)), new XAttribute("name", content.Owner?.Name ?? "")))));
            else if (what == "datasources" && p.Length == 3)
                List(x, "datasources", DataSources(content).Select(d => new XElement(Ts + "datasource", new XAttribute("id", d.Guid), new XAttribute("name", d.Name),
                    new XAttribute("contentUrl", UrlName(d.Name)), Dates(d), new XElement(Ts + "project", new XAttribute("id", d.Parent.Guid), new XAttribute("name", d.Parent.Name)))));
            else if ((what == "workbooks" || what == "projects" || what == "datasources") && p.Length == 5 && p[4] == "permissions"
                || what == "projects" && p.Length == 6 && p[4] == "default-permissions" && (p[5] == "workbooks" || p[5] == "datasources"))
                One(x, (what == "workbooks" ? Workbooks(content) : what == "projects" ? Projects(content) : DataSources(content)).FirstOrDefault(w => w.Guid == p[3]), w => Permissions(content, what.TrimEnd('s'), w));
            else if (what == "workbooks" && p[p.Length - 1] == "previewImage" && (p.Length == 5 || p.Length == 7 && p[4] == "views"))
            {
                // A workbook's preview is that of its first view.
                var view = Views(content).FirstOrDefault(v => v.Parent.Guid == p[3] && (p.Length == 5 || v.Guid == p[5]));
                if (view == null) NotFound(x, path);
                else x.Bytes(200, "image/png", Preview(view.Data));
            }
            else if (what == "views" && p.Length == 3) List(x, "views", Views(content).Select(v => View(content, v)));
            else if (what == "views" && p.Length == 4) One(x, Views(content).FirstOrDefault(v => v.Guid == p[3]), v => View(content, v));
            else if (what == "views" && p.Length == 5 && Regex.IsMatch(p[4], "^(data|pdf|\\.csv|\\.pdf)$"))
            {
                var view = Views(content).FirstOrDefault(v => v.Guid == p[3]);
                if (view == null) NotFound(x, path);
                else ViewData(x, view, p[4].TrimStart('.') == "pdf" ? "pdf" : "csv", x.Query.AllKeys.Where(k => k != null && k.StartsWith("vf_")).ToDictionary(k => k.Substring(3), k => x.Query[k]));
            }
            else if (what == "users" && p.Length == 3) List(x, "users", content.Users.Select(UserElement));
            else if (what == "users" && p.Length == 4) One(x, content.Users.FirstOrDefault(u => Id("user", u.Name) == p[3]), UserElement);
            else if (what == "groups" && p.Length == 3)
                List(x, "groups", content.Groups.Select(g => new XElement(Ts + "group", new XAttribute("id", Id("group", g)), new XAttribute("name", g))));
            else if (what == "groups" && p.Length == 5 && p[4] == "users")
                List(x, "users", content.Users.Where(u => u.Groups.Any(g => Id("group", g) == p[3])).Select(UserElement));
            else NotFound(x, path);
        }

        private void SignIn(Exchange x)
        {
            XElement credentials;
            try { credentials = XDocument.Parse(x.Body).Descendants().FirstOrDefault(e => e.Name.LocalName == "credentials"); }
            catch (System.Xml.XmlException) { credentials = null; }
            if (credentials == null) { Error(x, 400, "400000", "Bad Request", "The request holds no credentials."); return; }
            // A personal access token's name and secret are checked here as a user name and
            // password of the users file. A real Tableau Server checks them against the tokens its
            // users created, not against passwords.
            string name = (string)credentials.Attribute("name") ?? (string)credentials.Attribute("personalAccessTokenName");
            string password = (string)credentials.Attribute("password") ?? (string)credentials.Attribute("personalAccessTokenSecret");
            var user = x.Content.Authenticate(name, password);
            string site = (string)credentials.Elements().FirstOrDefault(e => e.Name.LocalName == "site")?.Attribute("contentUrl") ?? "";
            if (user == null) { Error(x, 401, "401001", "Signin Error", "Error signing in to Tableau Server"); return; }
            // Only the default site, with an empty content URL, exists here, so naming any other
            // site at sign-in is refused. A real server signs in to any site the user belongs to.
            if (site.Length > 0) { Error(x, 401, "401001", "Signin Error", "Site '" + site + "' could not be found."); return; }
            string asUser = (string)credentials.Elements().FirstOrDefault(e => e.Name.LocalName == "user")?.Attribute("id");
            if (!string.IsNullOrEmpty(asUser))
            {
                var other = x.Content.Users.FirstOrDefault(u => Id("user", u.Name) == asUser);
                // Signing in as another user here needs only a site administrator, that is, a user
                // in an administrators group. A real Tableau Server lets only server
                // administrators do this.
                if (other == null || !user.IsAdministrator) { Error(x, 403, "403011", "Forbidden", "The user may not sign in as another user."); return; }
                user = other;
            }
            var session = x.Sessions.Open(user, Tool);
            x.SetCookie("workgroup_session_id", session.Token);
            Answer(x, 200, new XElement(Ts + "credentials", new XAttribute("token", session.Token),
                new XElement(Ts + "site", new XAttribute("id", x.Content.Catalog.Guid), new XAttribute("contentUrl", "")),
                new XElement(Ts + "user", new XAttribute("id", Id("user", user.Name)))));
        }

        private void ViewData(Exchange x, CatalogItem view, string format, Dictionary<string, string> filters)
        {
            viewCounts.AddOrUpdate(view.Id, 1, (k, n) => n + 1);
            var table = view.Data.Keep(filters.Select(f => new KeyValuePair<string, List<string>>(f.Key, f.Value?.Split(',').ToList())));
            if (format.ToLowerInvariant() == "pdf") x.Bytes(200, "application/pdf", Formats.Pdf(table, view.Name));
            else x.Text(200, "text/csv", Formats.Csv(table));
        }

        /// <summary>A small grey PNG of the view's rows: a bar a row, as high as the row's last number.</summary>
        private static byte[] Preview(Table table)
        {
            var values = table.Rows.Select(r => Enumerable.Reverse(r).Select(v => double.TryParse(v, NumberStyles.Any, CultureInfo.InvariantCulture, out double d) ? d : (double?)null)
                .FirstOrDefault(d => d != null) ?? 0).ToList();
            double max = Math.Max(values.DefaultIfEmpty(0).Max(), 1e-9);
            int width = Math.Max(values.Count, 1) * 12 + 4, height = 64;
            var pixels = new byte[height * (width + 1)];
            for (int y = 0; y < height; y++)
                for (int column = 0; column < width; column++)
                {
                    int bar = (column - 4) / 12;
                    bool filled = column >= 4 && bar < values.Count && (column - 4) % 12 < 8 && height - y <= values[bar] / max * (height - 4);
                    pixels[y * (width + 1) + 1 + column] = (byte)(filled ? 70 : 255);
                }
            using (var png = new MemoryStream())
            using (var zlib = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 0, 0, 0, 0 }).ToArray());
                zlib.WriteByte(0x78); zlib.WriteByte(0x01);
                using (var deflate = new DeflateStream(zlib, CompressionMode.Compress, true)) deflate.Write(pixels, 0, pixels.Length);
                uint a = 1, b = 0;
                foreach (byte pixel in pixels) { a = (a + pixel) % 65521; b = (b + a) % 65521; }
                zlib.Write(BigEndian((int)(b << 16 | a)), 0, 4);
                Chunk(png, "IDAT", zlib.ToArray());
                Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        /// <summary>A PNG chunk: its length, type, data and CRC.</summary>
        private static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(BigEndian(data.Length), 0, 4);
            png.Write(typed, 0, typed.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte t in typed)
            {
                crc ^= t;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian((int)~crc), 0, 4);
        }

        private static byte[] BigEndian(int value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

        /// <summary>A list answer, filtered (filter=name:eq:x or name:in:[a,b]), sorted (sort=name:asc|desc) and paged (pageSize, pageNumber).</summary>
        private static void List(Exchange x, string listName, IEnumerable<XElement> items)
        {
            var all = items.ToList();
            // Only the name field with eq or in is filtered, and only name is sorted on below. Any
            // other filter or sort value is ignored here and the full list is returned. A real
            // server filters and sorts on many fields and operators.
            var filter = Regex.Match(x.Query["filter"] ?? "", @"^name:(eq|in):[\[(]?(.*?)[\])]?$");
            if (filter.Success)
            {
                var names = filter.Groups[1].Value == "eq" ? new[] { filter.Groups[2].Value } : filter.Groups[2].Value.Split(',');
                all = all.Where(e => names.Any(n => Eq(n.Trim(), (string)e.Attribute("name")))).ToList();
            }
            var sort = x.Query["sort"] ?? "";
            if (sort.StartsWith("name:")) all = sort.EndsWith(":desc") ? all.OrderByDescending(e => (string)e.Attribute("name")).ToList() : all.OrderBy(e => (string)e.Attribute("name")).ToList();
            int size = int.TryParse(x.Query["pageSize"], out size) && size > 0 ? size : 100;
            int number = int.TryParse(x.Query["pageNumber"], out number) && number > 0 ? number : 1;
            Answer(x, 200, new XElement(Ts + "pagination", new XAttribute("pageNumber", number), new XAttribute("pageSize", size), new XAttribute("totalAvailable", all.Count)),
                new XElement(Ts + listName, all.Skip((number - 1) * size).Take(size)));
        }

        private static void One<T>(Exchange x, T item, Func<T, XElement> element) where T : class
        {
            if (item == null) Error(x, 404, "404000", "Resource Not Found", "The item could not be found.");
            else Answer(x, 200, element(item));
        }

        private static IEnumerable<CatalogItem> Projects(Content content) => content.Catalog.Children.Where(c => c.IsFolder);

        private static IEnumerable<CatalogItem> Workbooks(Content content) => Projects(content).SelectMany(p => p.Children.Where(c => c.IsFolder));

        private static IEnumerable<CatalogItem> Views(Content content) => Workbooks(content).SelectMany(w => w.Children.Where(c => c.IsReport));

        private static IEnumerable<CatalogItem> DataSources(Content content) => Projects(content).SelectMany(p => p.Children.Where(c => c.IsReport));

        private static XElement Site(Content content) =>
            new XElement(Ts + "site", new XAttribute("id", content.Catalog.Guid), new XAttribute("name", "Default"), new XAttribute("contentUrl", ""), new XAttribute("state", "Active"));

        private static XElement Project(Content content, CatalogItem project) =>
            new XElement(Ts + "project", new XAttribute("id", project.Guid), new XAttribute("name", project.Name), new XAttribute("description", ""),
                Dates(project), new XElement(Ts + "owner", new XAttribute("id", Owner(content))));

        private static XElement Workbook(Content content, CatalogItem workbook) =>
            new XElement(Ts + "workbook", new XAttribute("id", workbook.Guid), new XAttribute("name", workbook.Name), new XAttribute("contentUrl", WorkbookUrl(content, workbook)),
                Dates(workbook), new XElement(Ts + "project", new XAttribute("id", workbook.Parent.Guid), new XAttribute("name", workbook.Parent.Name)),
                new XElement(Ts + "owner", new XAttribute("id", Owner(content))));

        private XElement View(Content content, CatalogItem view)
        {
            int count;
            viewCounts.TryGetValue(view.Id, out count);
            // The usage element is added to every view here. A real server adds it only when the
            // request asks for includeUsageStatistics=true.
            return new XElement(Ts + "view", new XAttribute("id", view.Guid), new XAttribute("name", view.Name), new XAttribute("contentUrl", ViewUrl(content, view)),
                new XAttribute("viewUrlName", UrlName(view.Name)), Dates(view),
                new XElement(Ts + "workbook", new XAttribute("id", view.Parent.Guid)), new XElement(Ts + "owner", new XAttribute("id", Owner(content))),
                new XElement(Ts + "project", new XAttribute("id", view.Parent.Parent.Guid)), new XElement(Ts + "usage", new XAttribute("totalViewCount", count)));
        }

        /// <summary>
        /// The workbook's file (.twb): a worksheet for each view, a data source with each view's columns;
        /// a view's prompts are its worksheet's filters, each keeping the prompt's values.
        /// </summary>
        private static string WorkbookFile(CatalogItem workbook)
        {
            var views = workbook.Children.Where(v => v.IsReport).ToList();
            Func<CatalogItem, Prompt, XElement> filter = (v, p) => new XElement("filter", new XAttribute("class", "categorical"),
                new XAttribute("column", "[" + v.Name + "].[" + p.Column + "]"), new XElement("groupfilter", new XAttribute("function", "union"),
                    p.Values.Select(m => new XElement("groupfilter", new XAttribute("function", "member"), new XAttribute("member", m)))));
            return "<?xml version='1.0' encoding='utf-8' ?>" + Environment.NewLine + new XElement("workbook", new XAttribute("source-build", "stand-in"),
                new XElement("datasources", views.Select(v => new XElement("datasource", new XAttribute("name", v.Name),
                    v.Data.Columns.Select(c => new XElement("column", new XAttribute("name", "[" + c + "]")))))),
                new XElement("worksheets", views.Select(v => new XElement("worksheet", new XAttribute("name", v.Name),
                    new XElement("table", new XElement("view", new XElement("datasource", new XAttribute("name", v.Name)),
                        v.Prompts.Where(p => p.Column.Length > 0).Select(p => filter(v, p)))))))).ToString();
        }

        /// <summary>Every group of the users file may read; a group of administrators may also write and export data.</summary>
        private static XElement Permissions(Content content, string kind, CatalogItem item) =>
            new XElement(Ts + "permissions", new XElement(Ts + kind, new XAttribute("id", item.Guid), new XAttribute("name", item.Name)),
                content.Groups.Select(g => new XElement(Ts + "granteeCapabilities", new XElement(Ts + "group", new XAttribute("id", Id("group", g))),
                    new XElement(Ts + "capabilities", (Content.IsAdministrators(g) ? new[] { "Read", "Write", "ExportData" } : new[] { "Read" })
                        .Select(c => new XElement(Ts + "capability", new XAttribute("name", c), new XAttribute("mode", "Allow")))))));

        private static XElement UserElement(User user) =>
            new XElement(Ts + "user", new XAttribute("id", Id("user", user.Name)), new XAttribute("name", user.Name), new XAttribute("fullName", user.Name),
                new XAttribute("siteRole", user.IsAdministrator ? "SiteAdministratorCreator" : "Viewer"));

        private static XAttribute[] Dates(CatalogItem item)
        {
            string date = item.Modified.ToString("yyyy-MM-ddTHH:mm:ssZ");
            return new[] { new XAttribute("createdAt", date), new XAttribute("updatedAt", date) };
        }

        /// <summary>The content owner's id.</summary>
        private static string Owner(Content content) => content.Owner == null ? "" : Id("user", content.Owner.Name);

        /// <summary>A workbook's content URL: its name without spaces and signs, made unique with "_n" as Tableau does.</summary>
        private static string WorkbookUrl(Content content, CatalogItem workbook)
        {
            string url = UrlName(workbook.Name);
            int earlier = Workbooks(content).TakeWhile(w => w.Path != workbook.Path).Count(w => UrlName(w.Name) == url);
            return earlier == 0 ? url : url + "_" + earlier;
        }

        private static string ViewUrl(Content content, CatalogItem view) => WorkbookUrl(content, view.Parent) + "/sheets/" + UrlName(view.Name);

        private static string UrlName(string name) => Regex.Replace(name, "[^A-Za-z0-9_-]", "");

        /// <summary>A stable GUID for a user or group name.</summary>
        private static string Id(string kind, string name) => new Guid(Content.AccountId(kind, name)).ToString();

        private static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private static void Answer(Exchange x, int status, params XElement[] body) =>
            x.Xml(status, new XDocument(new XElement(Ts + "tsResponse", body)).ToString(SaveOptions.DisableFormatting));

        private static void Error(Exchange x, int status, string code, string summary, string detail) =>
            Answer(x, status, new XElement(Ts + "error", new XAttribute("code", code), new XElement(Ts + "summary", summary), new XElement(Ts + "detail", detail)));

        private static void NotFound(Exchange x, string path) => Error(x, 404, "404000", "Resource Not Found", "No resource " + path + ".");
    }
}
