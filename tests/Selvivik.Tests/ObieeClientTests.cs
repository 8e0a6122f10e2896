/*
 * Runs the program's OBIEE web-service proxies and its cookie-based web sign-in against the server
 * that BIServerFixture starts, with one fixture shared by the class. Each test builds its own
 * clients from the saw.dll address formed in the constructor. Sessions are opened with logon, and
 * the returned session id is passed to every later catalog, report and query call. Wrong
 * credentials and closed sessions show up as a SoapException from the proxies, or as a failed
 * login check for the web sign-in.
 */
using System.Linq;
using System.Net;
using System.Web.Services.Protocols;
using System.Xml;
using Selvivik.Entities;
using Xunit;
using Service12C = Selvivik.Data.Service_12C;

namespace Selvivik.Tests
{
    /// <summary>
    /// The program's OBIEE clients (the web-service proxies of Selvivik.Data and Cookie_Container's web sign-in)
    /// against the stand-in BI server with its sample content.
    /// </summary>
    public class ObieeClientTests : IClassFixture<BIServerFixture>
    {
        private readonly string url;

        public ObieeClientTests(BIServerFixture fixture)
        {
            SettingsFileTests.LoadSettings();
            // Every proxy in this class uses the saw.dll endpoint under the fixture's base
            // address, which must therefore end with a slash.
            url = fixture.Url + "analytics/saw.dll";
        }

        [Fact]
        public void Logon_OpensASessionThatListsTheCatalog_AndAWrongPasswordGetsTheServersRefusal()
        {
            var sessions = new Service12C.SAWSessionService(url);
            string session = sessions.logon("admin", "admin-secret");
            Assert.False(string.IsNullOrEmpty(session));
            Assert.NotNull(sessions.getSessionEnvironment(session));

            var catalog = new Service12C.WebCatalogService(url);
            // With the "**" mask the listing reaches the report under the folder; Single fails if
            // no item, or more than one, has that caption.
            var report = catalog.getSubItems("/shared/Sales", "**", true, null, session).Single(i => i.caption == "Revenue by Region");
            Assert.Equal(Service12C.ItemInfoType.Object, report.type);
            Assert.Equal("queryitem1", report.signature);

            // Listed with "**", a folder's _portal stands as its dashboards and their pages.
            var items = catalog.getSubItems("/shared/Sales Dashboards", "**", true, null, session);
            // The dashboard listed under the folder's _portal carries its own signature.
            Assert.Equal("dashboarditem1", items.Single(i => i.caption == "Overview").signature);
            // The dashboard page's path runs through _portal, the dashboard and the page name.
            Assert.Equal("/shared/Sales Dashboards/_portal/Overview/Regions", items.Single(i => i.signature == "dashboardpageitem1").path);
            var pair = new Service12C.DsQueryServiceClient_12C(url).getSubItems(session, "/shared/Sales Dashboards", null);
            // The query service's getSubItems returns a pair whose second part holds the items;
            // for this folder it lists one item, whose signature is empty.
            Assert.Equal("", pair.second.items.itemInfo.Single().signature);

            var refusal = Assert.Throws<SoapException>(() => sessions.logon("admin", "wrong"));
            Assert.Contains("invalid user name or password", refusal.Message);
            // After logoff, the same session id is refused by the next call.
            sessions.logoff(session);
            Assert.Throws<SoapException>(() => sessions.getSessionEnvironment(session));
        }

        [Fact]
        public void AReportsSql_RunAsALogicalQuery_GivesItsRows()
        {
            string session = new Service12C.SAWSessionService(url).logon("analyst", "analyst-secret");
            // The report's logical SQL is generated from its catalog path, and a WHERE clause on
            // the year is then appended before the query is run through the XML view service.
            string sql = new Service12C.ReportEditingService(url).generateReportSQL(
                new Service12C.ReportRef { reportPath = "/shared/Sales/Revenue by Region" }, null, session);
            var results = new Service12C.XmlViewService(url).executeSQLQuery(sql + " WHERE \"Sales\".\"Year\" = '2026'",
                Service12C.XMLQueryOutputFormat.SAWRowsetSchemaAndData, new Service12C.XMLQueryExecutionOptions(), session);

            var rowset = new XmlDocument();
            rowset.LoadXml(results.rowset);
            // The first child of the rowset root is skipped as the schema part requested by
            // SAWRowsetSchemaAndData; the remaining children are the data rows.
            var rows = rowset.DocumentElement.ChildNodes.Cast<XmlNode>().Skip(1).ToList();
            Assert.Equal(new[] { "East", "West" }, rows.Select(r => r.ChildNodes[0].InnerText));
            // Values come back as text; the third column of the first row holds the amount as a
            // decimal string.
            Assert.Equal("131020.75", rows[0].ChildNodes[2].InnerText);
            // A query selecting Profit from Sales is refused with a SoapException, here with the
            // data-only format.
            Assert.Throws<SoapException>(() => new Service12C.XmlViewService(url).executeSQLQuery("SELECT \"Sales\".\"Profit\" FROM \"Sales\"",
                Service12C.XMLQueryOutputFormat.SAWRowsetData, new Service12C.XMLQueryExecutionOptions(), session));
        }

        [Fact]
        public void WebSignIn_KeepsTheSessionCookieThatOpensTheSignedInPage_AndAWrongPasswordNone()
        {
            string home = url + "?Dashboard";
            // The credentials go in as a form string, and the returned cookie container is handed
            // to VerifyUserLogin, which must accept it.
            var cookies = Cookie_Container.Get11GDashboardCookie_Stress(home, "NQUser=analyst&NQPassword=analyst-secret", 30, 1, new CookieContainer());
            Assert.True(Cookie_Container.VerifyUserLogin(home, cookies, 30));

            var refused = Cookie_Container.Get11GDashboardCookie_Stress(home, "NQUser=analyst&NQPassword=wrong", 30, 1, new CookieContainer());
            // With a wrong password the collected cookies must not open the signed-in page.
            Assert.False(Cookie_Container.VerifyUserLogin(home, refused, 30));
        }

        [Fact]
        public void SiteMinderSetCookie_GivesItsSessionAndItsExpiryDateWithTheSpaces()
        {
            // ripOutSession takes a Set-Cookie header and a selector: sessionData yields the
            // SMSESSION value and expireData the expires value, whose spaces and comma must be
            // kept.
            string header = "SMSESSION=abc; path=/; expires=Tue, 09-Jun-2015 14:00:47 GMT";
            Assert.Equal("abc", SiteMinder_Cookie.ripOutSession(header, "sessionData"));
            Assert.Equal("Tue, 09-Jun-2015 14:00:47 GMT", SiteMinder_Cookie.ripOutSession(header, "expireData"));
        }
    }
}
