using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Data.BIP_ReportService;
using Selvivik.Data.BIP_Service;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// The program's own BI Publisher web-service proxies and Tableau client against the stand-in BI
    /// server. The MicroStrategy client and the service contexts' session, browse and run methods take
    /// a BIModel, which cannot load on Mono.
    /// </summary>
    public class TableauBIPublisherMicroStrategyClientTests : IClassFixture<BIServerFixture>
    {
        readonly BIServerFixture fixture;

        public TableauBIPublisherMicroStrategyClientTests(BIServerFixture fixture)
        {
            this.fixture = fixture;
            SettingsFileTests.LoadSettings();
        }

        /// <summary>A BI Publisher connection's URL, under which its services answer.</summary>
        string BIPublisherUrl => fixture.Url + "xmlpserver";

        [Fact]
        public void BIPublisher_SignsInBrowsesRunsAReportWithItsParameterAndSignsOut()
        {
            string token = new SecurityService(BIPublisherUrl).login("analyst", "analyst-secret");
            var catalog = new CatalogService(BIPublisherUrl);

            Assert.Contains(catalog.getFolderContentsInSession("/", token).catalogContents, i => i.displayName == "Sales" && i.type == "Folder");
            ItemData report = catalog.getFolderContentsInSession("/Sales", token).catalogContents.Single(i => i.fileName == "Revenue by Region.xdo");
            Assert.Equal("Report", report.type);

            var reports = new ReportService(BIPublisherUrl);
            var request = new ReportRequest { reportAbsolutePath = report.absolutePath, attributeFormat = "html", sizeOfDataChunkDownload = -1 };
            ParamNameValue year = reports.getReportParametersInSession(request, token).listOfParamNameValues.Single();
            Assert.Equal(new[] { "2026", "2025" }, year.lovLabels);
            Assert.Equal(BIP_UIType.Menu.ToString(), year.UIType);

            request.attributeFormat = "csv";
            request.parameterNameValues = new ParamNameValues { listOfParamNameValues = new[] { new ParamNameValue { name = "Year", UIType = "Menu", values = new[] { "2025" } } } };
            string[] lines = Encoding.UTF8.GetString(reports.runReportInSession(request, token).reportBytes).Trim().Split('\n');
            Assert.Equal("Region,Year,Revenue,Units", lines[0].Trim());
            Assert.Equal(4, lines.Skip(1).Count(l => l.Contains(",2025,")));
            Assert.Equal(5, lines.Length);

            Assert.True(new SecurityService(BIPublisherUrl).logout(token));
            Assert.ThrowsAny<SoapException>(() => catalog.getFolderContentsInSession("/", token));
        }

        [Fact]
        public void BIPublisher_WrongPasswordIsRefusedWithTheServersMessage()
        {
            var ex = Assert.ThrowsAny<SoapException>(() => new SecurityService(BIPublisherUrl).login("analyst", "wrong"));
            Assert.Contains("invalid username or password", ex.Message);
        }

        [Fact]
        public void Tableau_ApiVersionIsReadFromTheServerInfo()
        {
            Assert.Matches(@"^\d+\.\d+$", TableauServiceContext.GetSupportedRestApiVersion(fixture.Url + "#/signin"));
        }

        /// <summary>Content other than the sample: a project holding a data source (Ledger) and a workbook, users in two groups.</summary>
        static readonly Dictionary<string, string> FinanceProject = new Dictionary<string, string>
        {
            { "users.txt", "erin\terin-secret\tFinance Administrators\nfrank\tfrank-secret\tFinance Readers\n" },
            { "catalog/Finance/Ledger.csv", "Account,Amount\nRent,100\nPower,40\n" },
            { "catalog/Finance/Budget/Costs.csv", "Month,Cost\nJan,10\n" },
        };

        /// <summary>One request as the clients send it (headers as name, value pairs; the cookies kept); the answer's body, its headers put in answered.</summary>
        static byte[] Send(string url, string method, string body, CookieContainer cookies, WebHeaderCollection answered, params string[] headers)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.CookieContainer = cookies;
            for (int i = 0; i < headers.Length; i += 2) request.Headers.Add(headers[i], headers[i + 1]);
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = body.StartsWith("{") ? "application/json" : "application/xml";
                using (var stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
            }
            using (var response = request.GetResponse())
            using (var memory = new MemoryStream())
            {
                answered?.Add(response.Headers);
                response.GetResponseStream().CopyTo(memory);
                return memory.ToArray();
            }
        }

        static IEnumerable<XElement> Named(byte[] xml, string name) => XElement.Parse(Encoding.UTF8.GetString(xml)).Descendants().Where(e => e.Name.LocalName == name);

        static string TableauSignIn(string user, string password) =>
            "<tsRequest><credentials name=\"" + user + "\" password=\"" + password + "\"><site contentUrl=\"\" /></credentials></tsRequest>";

        [Fact]
        public void Tableau_DataSourcesAndTheProjectsAndDataSourcesPermissionsFollowTheContent()
        {
            using (var changed = BIServerFixture.On(FinanceProject))
            {
                // The sign-in CreateSessionId_Error sends, then the calls of LoadAccountsData and the security plan's permission reads.
                var signedIn = Named(Send(changed.Url + "api/3.20/auth/signin", "POST", TableauSignIn("frank", "frank-secret"), null, null), "credentials").Single();
                string token = (string)signedIn.Attribute("token");
                string api = changed.Url + "api/3.20/sites/" + (string)signedIn.Elements().Single(e => e.Name.LocalName == "site").Attribute("id") + "/";
                var source = Named(Send(api + "datasources?pageSize=1000&pageNumber=1", "GET", null, null, null, "X-Tableau-auth", token), "datasource").Single(d => d.Elements().Single().Attribute("name").Value == "Finance");
                Assert.Equal("Ledger", (string)source.Attribute("name"));
                string project = (string)Named(Send(api + "projects?pageSize=1000&pageNumber=1", "GET", null, null, null, "X-Tableau-auth", token), "project").Single(p => (string)p.Attribute("name") == "Finance").Attribute("id");
                var groups = Named(Send(api + "groups?pageSize=1000&pageNumber=1", "GET", null, null, null, "X-Tableau-auth", token), "group").ToDictionary(g => (string)g.Attribute("id"), g => (string)g.Attribute("name"));

                foreach (string permissions in new[] { "DataSources/" + (string)source.Attribute("id") + "/permissions", "projects/" + project + "/default-permissions/workbooks", "projects/" + project + "/default-permissions/datasources" })
                {
                    var grantees = Named(Send(api + permissions + "?sort=name:desc&pageSize=1000&pageNumber=1", "GET", null, null, null, "X-Tableau-auth", token), "granteeCapabilities");
                    Assert.Equal(new[] { "Finance Administrators: Read Write ExportData", "Finance Readers: Read" },
                        grantees.Select(g => groups[(string)g.Elements().First().Attribute("id")] + ": " + string.Join(" ", g.Descendants().Where(c => c.Name.LocalName == "capability").Select(c => (string)c.Attribute("name")))));
                }
            }
        }

        [Fact]
        public void MicroStrategy_TheWebExportAsExcelIsAWorkbookOfTheReportsRows()
        {
            using (var changed = BIServerFixture.On(FinanceProject))
            {
                // CreateSessionId's sign-in: the token in the answer's header, the session cookie kept for the export.
                var cookies = new CookieContainer();
                var answered = new WebHeaderCollection();
                string api = changed.Url + "MicroStrategyLibrary/api/";
                Send(api + "auth/login", "POST", "{\"username\":\"frank\",\"password\":\"frank-secret\",\"loginMode\":1}", cookies, answered);
                string token = answered["X-MSTR-AuthToken"];
                string folder = (string)JArray.Parse(Encoding.UTF8.GetString(Send(api + "folders", "GET", null, cookies, null, "X-MSTR-AuthToken", token))).Single(f => (string)f["name"] == "Finance")["id"];
                string report = (string)JArray.Parse(Encoding.UTF8.GetString(Send(api + "folders/" + folder, "GET", null, cookies, null, "X-MSTR-AuthToken", token))).Single(r => (int)r["type"] == 3)["id"];

                // The export address ReportModel.GetMicroStrategyUrl builds for EXCEL2007 through the API.
                string url = changed.Url + "MicroStrategy/servlet/mstrWeb?server=127.0.0.1&project=Finance&port=0&reportID=" + report
                    + "&evt=4001&src=mstrWeb.4001&evt=3067&src=mstrWeb.3067&executionMode=4&defaultRunMode=excelFormattingGridsIServer&group=export&fastExport=true&showOptionsPage=false"
                    + "&evt=3012&src=mstrWeb.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1&usrSmgr=" + token + "&reportViewMode=1&";
                string file = Path.GetTempFileName();
                File.WriteAllBytes(file, Send(url, "GET", null, cookies, null));
                bool error = false;
                var rows = new ExcelCompare().ExtractExcelFile(file, ref error).Rows.Cast<System.Data.DataRow>().Select(r => string.Join(",", r.ItemArray)).ToList();
                File.Delete(file);
                Assert.False(error);
                Assert.Equal(new[] { "Account,Amount", "Rent,100", "Power,40" }, rows);
            }
        }

        [Fact]
        public void Tableau_AndMicroStrategy_RefuseAWrongPasswordWithTheServersMessage()
        {
            using (var changed = BIServerFixture.On(FinanceProject))
            {
                var tableau = Assert.Throws<WebException>(() => Send(changed.Url + "api/3.20/auth/signin", "POST", TableauSignIn("frank", "wrong"), null, null));
                Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)tableau.Response).StatusCode);

                // MicroStrategyServiceContext.CreateSessionId_Error gives the answer's message with the exception's.
                var mstr = Assert.Throws<WebException>(() => Send(changed.Url + "MicroStrategyLibrary/api/auth/login", "POST", "{\"username\":\"frank\",\"password\":\"wrong\",\"loginMode\":1}", null, null));
                Assert.Contains("Login failure", (string)JObject.Parse(new StreamReader(mstr.Response.GetResponseStream()).ReadToEnd())["message"]);
            }
        }
    }
}
