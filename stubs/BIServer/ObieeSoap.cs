// Stand-in BI server (not a real OBIEE server): the OBIEE SOAP web services (<url>?SoapImpl=<service>) the
// program's proxies call, answered in the request's namespace (v5, v6 or v12) with the proxies' element names:
// nQSessionService (logon, impersonate, logoff, getSessionEnvironment), webCatalogService (getSubItems,
// readObject, readObjects), dsQueryService (getSubItems as a pair of item vectors), reportService
// (generateReportSQL), metadataService (getSubjectAreas, describeSubjectArea), xmlViewService
// (executeSQLQuery, see ObieeSql.cs) and securityService (getAccounts, getGroups, getMembers,
// getCatalogAccountsDatabase, getGlobalPrivileges, getGlobalPrivilegeACL). Users and their groups come
// from the users file; groups answer as application roles (account type 1) and catalog groups (type 2);
// global privileges come from obiee-privileges.txt (name<TAB>description<TAB>groups granted, comma-separated).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace BIServer
{
    public sealed class ObieeSoap
    {
        private sealed class Fault : Exception
        {
            public Fault(string message) : base(message) { }
        }

        private readonly Exchange exchange;
        private SoapRequest request;
        private XNamespace ns;

        public ObieeSoap(Exchange exchange)
        {
            this.exchange = exchange;
        }

        private Content Content => exchange.Content;

        public void Answer(string service)
        {
            request = SoapRequest.Parse(exchange.Body);
            if (request == null)
            {
                exchange.Soap(SoapRequest.Fault("Client", "The request is no SOAP envelope."), true);
                return;
            }
            ns = request.Namespace;
            try
            {
                object result = Operation(service.ToLowerInvariant(), request.Name);
                string wrapper = service.Equals("dsQueryService", StringComparison.OrdinalIgnoreCase) ? request.Name + "Response" : request.Name + "Result";
                exchange.Soap(SoapRequest.Answer(new XElement(ns + wrapper, result)));
            }
            catch (Fault fault)
            {
                exchange.Soap(SoapRequest.Answer(new XElement(SoapRequest.Envelope + "Fault", new XElement("faultcode", "soap:Server"),
                    new XElement("faultstring", fault.Message), new XElement("detail", new XElement(ns + "message", fault.Message)))), true);
            }
        }

        private XElement E(string name, params object[] content) => new XElement(ns + name, content);

        private object Operation(string service, string operation)
        {
            switch (service + "." + operation.ToLowerInvariant())
            {
                case "nqsessionservice.logon":
                    return E("sessionID", Logon(request.Arg("name"), request.Arg("password"), null).Token);
                case "nqsessionservice.impersonate":
                    return E("sessionID", Logon(request.Arg("name"), request.Arg("password"), request.Arg("impersonateID")).Token);
                case "nqsessionservice.logoff":
                    exchange.Sessions.Close(request.Arg("sessionID"));
                    return null;
                case "nqsessionservice.getsessionenvironment":
                    var environment = Session();
                    return E("return", E("userName", environment.User.Name));
                case "webcatalogservice.getsubitems":
                    Session();
                    return SubItems(request.Arg("path"), request.Arg("mask")).Select(i => ItemInfo("itemInfo", i.Item1, i.Item2));
                case "dsqueryservice.getsubitems":
                    Session();
                    var items = SubItems(request.Arg("path"), null).ToList();
                    return E("getSubItemsResult",
                        E("first", E("items", items.Select(i => ItemInfo("item", i.Item1, i.Item2)))),
                        E("second", E("items", items.Select(i => ItemInfo("itemInfo", i.Item1, i.Item2)))));
                case "webcatalogservice.readobject":
                    Session();
                    return CatalogObject("return", request.Arg("path"));
                case "webcatalogservice.readobjects":
                    Session();
                    return request.Operation.Elements(ns + "paths").Select(p => CatalogObject("catalogObject", p.Value)).ToList();
                case "reportservice.generatereportsql":
                    Session();
                    var report = Obiee.Resolve(Content, request.Arg("reportPath"));
                    if (report == null || !report.IsReport)
                        throw new Fault("Path not found (" + request.Arg("reportPath") + ")");
                    return E("return", ObieeSql.ReportSql(report));
                case "metadataservice.getsubjectareas":
                    Session();
                    return ObieeSql.SubjectAreas(Content).Select(a => SubjectArea(a, false));
                case "metadataservice.describesubjectarea":
                    Session();
                    string name = (request.Arg("subjectAreaName") ?? "").Trim('"');
                    var area = ObieeSql.SubjectAreas(Content).FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (area == null)
                        throw new Fault("[nQSError: 27005] Unresolved subject area: \"" + name + "\".");
                    return SubjectArea(area, true);
                case "xmlviewservice.executesqlquery":
                    Session();
                    int maxRows;
                    int.TryParse(request.Arg("maxRowsPerPage"), out maxRows);
                    try
                    {
                        // The result always comes back in one piece marked finished, holding at
                        // most maxRowsPerPage rows with any further rows dropped. OBIEE's
                        // xmlViewService can instead return one page and hand out the rest through
                        // fetchNext with the queryID, and this stub does not answer fetchNext.
                        return E("return", E("rowset", ObieeSql.Execute(Content, request.Arg("sql"), request.Arg("outputFormat"), maxRows)), E("queryID", Guid.NewGuid().ToString("N")), E("finished", "true"));
                    }
                    catch (ArgumentException error)
                    {
                        throw new Fault(error.Message);
                    }
                case "securityservice.getaccounts":
                    Session();
                    return request.Operation.Elements(ns + "account").SelectMany(a => Accounts(Value(a, "name"), Value(a, "accountType")))
                        .Select(a => Account("accountDetails", a.Item1, a.Item2));
                case "securityservice.getcatalogaccountsdatabase":
                    Session();
                    var accounts = new List<Tuple<string, int>>();
                    if (request.Arg("includeUsers") == "true") accounts.AddRange(Accounts("*", "0"));
                    if (request.Arg("includeGroups") == "true") accounts.AddRange(Accounts("*", "1"));
                    return accounts.Select(a => Account("account", a.Item1, a.Item2));
                case "securityservice.getgroups":
                    Session();
                    return Named("member").SelectMany(n => Content.Users.Where(u => Same(u.Name, n)).SelectMany(u => u.Groups))
                        .Distinct(StringComparer.OrdinalIgnoreCase).Select(g => Account("account", g, 1));
                case "securityservice.getmembers":
                    Session();
                    return Named("group").SelectMany(g => Content.Users.Where(u => u.Groups.Any(ug => Same(ug, g))))
                        .Select(u => u.Name).Distinct(StringComparer.OrdinalIgnoreCase).Select(u => Account("account", u, 0));
                case "securityservice.getglobalprivileges":
                    Session();
                    return Privileges().Select(p => E("sawPrivileges", E("name", p[0]), E("description", p.Length > 1 ? p[1] : "")));
                case "securityservice.getglobalprivilegeacl":
                    Session();
                    var privilege = Privileges().FirstOrDefault(p => Same(p[0], request.Arg("privilegeName")));
                    if (privilege == null)
                        throw new Fault("Privilege not found (" + request.Arg("privilegeName") + ")");
                    var granted = privilege.Length > 2 ? privilege[2].Split(',').Select(g => g.Trim()).Where(g => g.Length > 0) : Enumerable.Empty<string>();
                    return E("acl", granted.Select(g => E("accessControlTokens", Account("account", g, 1), E("permissionMask", 1))));
                default:
                    throw new Fault("The operation " + operation + " of " + service + " is not offered.");
            }
        }

        #region Sessions

        private Session Logon(string name, string password, string impersonate)
        {
            var user = Content.Authenticate(name, password);
            if (user == null)
                throw new Fault("Authentication as user " + name + " failed: invalid user name or password.");
            if (!string.IsNullOrEmpty(impersonate))
            {
                user = Content.FindUser(impersonate);
                if (user == null)
                    throw new Fault("Impersonation of " + impersonate + " failed: no such user.");
            }
            return exchange.Sessions.Open(user, "OBIEE");
        }

        private Session Session()
        {
            var session = exchange.Sessions.Find(request.Arg("sessionID"));
            if (session == null || session.Tool != "OBIEE")
                throw new Fault("Invalid session ID or session expired.");
            return session;
        }

        #endregion

        #region The catalog

        /// <summary>
        /// The items below an OBIEE path, each with its OBIEE path: "/" holds /shared and /users, a user's folder
        /// the items of the top folder named as the user. With the
        /// mask "**" a "_portal" folder stands as its dashboards and their pages.
        /// </summary>
        private IEnumerable<Tuple<string, CatalogItem>> SubItems(string path, string mask)
        {
            path = (path ?? "").Replace('\\', '/').TrimEnd('/');
            if (path.Length == 0)
                return new[] { Tuple.Create("/shared", Content.Catalog), Tuple.Create("/users", (CatalogItem)null) };
            if (Same(path, "/users"))
                return Content.Users.Select(u => Tuple.Create("/users/" + u.Name, (CatalogItem)null));
            var item = Obiee.Resolve(Content, path);
            bool own = path.StartsWith("/users/", StringComparison.OrdinalIgnoreCase);
            if (item == null && own && Content.FindUser(path.Substring(7)) != null)
                return Enumerable.Empty<Tuple<string, CatalogItem>>();
            if (item == null)
                throw new Fault("Path not found (" + path + ")");
            var items = mask == "**" ? item.Children.SelectMany(c => Same(c.Name, Obiee.PortalFolder) ? c.Descendants() : new[] { c }) : item.Children;
            return items.Select(c => Tuple.Create(own ? path + c.Path.Substring(item.Path.Length) : Obiee.PathOf(c), c));
        }

        /// <summary>An item's description; an item of /users (no catalog item) is a folder.</summary>
        private XElement ItemInfo(string element, string path, CatalogItem item)
        {
            string caption = path.Split('/').Last();
            return E(element,
                E("path", path),
                E("type", item == null || item.IsFolder ? "Folder" : "Object"),
                E("caption", caption),
                E("signature", item == null ? "" : Obiee.Signature(item)),
                item == null ? null : E("lastModified", XmlConvert.ToString(item.Modified, XmlDateTimeSerializationMode.Utc)),
                item == null ? null : E("itemProperties", E("name", "id"), E("value", item.Id)));
        }

        private XElement CatalogObject(string element, string path)
        {
            var item = Obiee.Resolve(Content, path);
            if (item == null)
                throw new Fault("Path not found (" + path + ")");
            return E(element, E("catalogObject", CatalogXml(item)), ItemInfo("itemInfo", Obiee.PathOf(item), item));
        }

        /// <summary>
        /// An item's catalog XML: an analysis its criteria (subject area, columns) and SQL; a dashboard page
        /// a reference to itself as its one analysis; a dashboard its pages; a folder its items. As the
        /// catalog gives it: an XML declaration line, then the object over lines.
        /// </summary>
        public static string CatalogXml(CatalogItem item)
        {
            XNamespace saw = "com.siebel.analytics.web/report/v1.1", sawd = "com.siebel.analytics.web/dashboard/v1.1";
            Func<CatalogItem, XElement> pageXml = page => new XElement(sawd + "dashboardPage", new XAttribute("name", page.Name),
                new XElement(sawd + "reportRef", new XAttribute("type", "catalog"), new XAttribute("path", Obiee.PathOf(page))));
            XElement root;
            if (Obiee.IsDashboard(item))
                root = new XElement(sawd + "dashboard", new XAttribute(XNamespace.Xmlns + "sawd", sawd), item.Children.Where(c => c.IsReport).Select(pageXml));
            else if (Obiee.IsPage(item))
                root = pageXml(item);
            else if (item.IsFolder)
                root = new XElement(saw + "folder", new XAttribute(XNamespace.Xmlns + "saw", saw),
                    item.Children.Select(c => new XElement(saw + "item", new XAttribute("path", Obiee.PathOf(c)))));
            else
                root = new XElement(saw + "report", new XAttribute(XNamespace.Xmlns + "saw", saw),
                    new XElement(saw + "criteria", new XAttribute("subjectArea", "\"" + item.Parent.Name + "\""),
                        new XElement(saw + "columns", item.Data.Columns.Select((c, i) => new XElement(saw + "column", new XAttribute("columnID", "c" + i),
                            new XElement(saw + "columnFormula", new XElement(saw + "expr", "\"" + item.Name + "\".\"" + c + "\"")))))),
                    new XElement(saw + "sql", ObieeSql.ReportSql(item)));
            return "<?xml version=\"1.0\"?>\n" + root.ToString();
        }

        #endregion

        #region Metadata and security

        private XElement SubjectArea(ObieeSql.SubjectArea area, bool withTables) =>
            E("subjectArea", E("name", area.Name), E("displayName", area.Name), E("description", area.Folder.Path),
                withTables ? area.Tables.Select(Table) : null);

        private XElement Table(CatalogItem table) =>
            E("tables", E("name", table.Name), E("displayName", table.Name), E("description", Obiee.PathOf(table)),
                table.Data.Columns.Select(c => SAColumn(c, ObieeSql.IsMeasure(table, c))));

        private XElement SAColumn(string name, bool measure) =>
            E("columns", E("name", name), E("displayName", name), E("description", ""), E("nullable", "true"),
                E("dataType", measure ? "double" : "varchar"), E("aggregatable", measure ? "true" : "false"), E("aggrRule", measure ? "sum" : "none"));

        private XElement Account(string element, string name, int type) =>
            E(element, E("name", name), E("accountType", type), E("guid", name), E("displayName", name));

        private static string Value(XElement element, string name) => element.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;

        /// <summary>The names passed as accounts (with a name element) or as plain text.</summary>
        private IEnumerable<string> Named(string element) =>
            request.Operation.Elements(ns + element).Select(e => e.HasElements ? Value(e, "name") : e.Value).Where(n => n != null);

        /// <summary>Users (type 0) or groups (types 1 and 2) whose name matches the pattern ('*' any text).</summary>
        private IEnumerable<Tuple<string, int>> Accounts(string pattern, string type)
        {
            var match = new Regex("^" + Regex.Escape(pattern ?? "*").Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
            int accountType;
            int.TryParse(type, out accountType);
            var names = accountType == 0 ? Content.Users.Select(u => u.Name) : Content.Groups;
            return names.Where(n => match.IsMatch(n)).Select(n => Tuple.Create(n, accountType));
        }

        private string[][] Privileges()
        {
            string file = Path.Combine(Content.Folder, "obiee-privileges.txt");
            return !File.Exists(file) ? new string[0][] : File.ReadAllLines(file)
                .Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#")).Select(l => l.Split('\t')).ToArray();
        }

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        #endregion

        /// <summary>The web services' description: each service and its address below the given saw.dll address.</summary>
        public static string Description(string baseUrl)
        {
            XNamespace wsdl = "http://schemas.xmlsoap.org/wsdl/", soap = "http://schemas.xmlsoap.org/wsdl/soap/";
            // This description lists only the seven services and their addresses. It has none of
            // the types, messages, port types and bindings that OBIEE's WSDL defines.
            var services = new[] { "nQSessionService", "webCatalogService", "dsQueryService", "reportService", "metadataService", "xmlViewService", "securityService" };
            return new XElement(wsdl + "definitions", new XAttribute(XNamespace.Xmlns + "wsdl", wsdl), new XAttribute(XNamespace.Xmlns + "soap", soap),
                new XAttribute("targetNamespace", "urn://oracle.bi.webservices/v6"),
                services.Select(s => new XElement(wsdl + "service", new XAttribute("name", s),
                    new XElement(wsdl + "port", new XAttribute("name", s), new XElement(soap + "address", new XAttribute("location", baseUrl + "?SoapImpl=" + s))))))
                .ToString();
        }
    }
}
