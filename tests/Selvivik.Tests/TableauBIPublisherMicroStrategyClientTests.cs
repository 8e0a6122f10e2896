/*
 * Runs the program's BI Publisher SOAP proxies and Tableau helpers against the server provided by
 * BIServerFixture. xUnit makes one fixture for the class and hands it to each test instance's
 * constructor, which also loads the settings. The BI Publisher test follows one session: login
 * returns a token, the browse and report calls pass that token, logout ends it, and the token is
 * then refused. The Tableau tests check the API version read from the server and the JavaScript
 * targets the template services build into capture and launch steps.
 */
using System.Linq;
using System.Text;
using System.Web.Services.Protocols;
using Selvivik.Data;
using Selvivik.Data.BIP_ReportService;
using Selvivik.Data.BIP_Service;
using Selvivik.Entities;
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
            // xUnit builds a new instance for each test, so the settings are reloaded before every
            // test.
            SettingsFileTests.LoadSettings();
        }

        /// <summary>A BI Publisher connection's URL, under which its services answer.</summary>
        string BIPublisherUrl => fixture.Url + "xmlpserver";

        [Fact]
        public void BIPublisher_SignsInBrowsesRunsAReportWithItsParameterAndSignsOut()
        {
            string token = new SecurityService(BIPublisherUrl).login("analyst", "analyst-secret");
            var catalog = new CatalogService(BIPublisherUrl);

            // The root folder must list a folder named Sales before the test browses into it.
            Assert.Contains(catalog.getFolderContentsInSession("/", token).catalogContents, i => i.displayName == "Sales" && i.type == "Folder");
            // Single throws unless exactly one item in /Sales has this file name.
            ItemData report = catalog.getFolderContentsInSession("/Sales", token).catalogContents.Single(i => i.fileName == "Revenue by Region.xdo");
            Assert.Equal("Report", report.type);

            var reports = new ReportService(BIPublisherUrl);
            var request = new ReportRequest { reportAbsolutePath = report.absolutePath, attributeFormat = "html", sizeOfDataChunkDownload = -1 };
            // The report must have exactly one parameter, a menu whose labels list 2026 before
            // 2025.
            ParamNameValue year = reports.getReportParametersInSession(request, token).listOfParamNameValues.Single();
            Assert.Equal(new[] { "2026", "2025" }, year.lovLabels);
            Assert.Equal(BIP_UIType.Menu.ToString(), year.UIType);

            // The same request is reused, now asking for CSV with the Year parameter set to 2025.
            request.attributeFormat = "csv";
            request.parameterNameValues = new ParamNameValues { listOfParamNameValues = new[] { new ParamNameValue { name = "Year", UIType = "Menu", values = new[] { "2025" } } } };
            // Trim removes the trailing newline before splitting, so no empty last line is
            // counted.
            string[] lines = Encoding.UTF8.GetString(reports.runReportInSession(request, token).reportBytes).Trim().Split('\n');
            Assert.Equal("Region,Year,Revenue,Units", lines[0].Trim());
            Assert.Equal(4, lines.Skip(1).Count(l => l.Contains(",2025,")));
            // One header and four 2025 rows make five lines, so no row for another year can be in
            // the output.
            Assert.Equal(5, lines.Length);

            Assert.True(new SecurityService(BIPublisherUrl).logout(token));
            // After logout the same token must be refused with a SOAP fault.
            Assert.ThrowsAny<SoapException>(() => catalog.getFolderContentsInSession("/", token));
        }

        [Fact]
        public void BIPublisher_WrongPasswordIsRefusedWithTheServersMessage()
        {
            // ThrowsAny also accepts subclasses of SoapException, and the server's message must
            // reach the exception.
            var ex = Assert.ThrowsAny<SoapException>(() => new SecurityService(BIPublisherUrl).login("analyst", "wrong"));
            Assert.Contains("invalid username or password", ex.Message);
        }

        [Fact]
        public void Tableau_ApiVersionIsReadFromTheServerInfo()
        {
            // The version is read for a URL ending in "#/signin", and it must look like two
            // dot-separated numbers, such as "3.4".
            Assert.Matches(@"^\d+\.\d+$", TableauServiceContext.GetSupportedRestApiVersion(fixture.Url + "#/signin"));
        }

        [Fact]
        public void Tableau_CaptureStepsReadTheDefaultFiltersOfTheGivenStoryPoint()
        {
            var steps = new TableauDataService().PrepareSeleniumStepsForCapture("Revenue", "2", null, null, true);
            // One capture step must call Viz_GetFilters with the sheet name and story point as
            // quoted strings.
            Assert.Contains(steps.Rows.Cast<System.Data.DataRow>(), r => r["Target"].ToString() == "window.Viz_GetFilters('Revenue','2');");
        }

        [Fact]
        public void Tableau_VizStepsKeepAnApostropheInALaunchFilterAndTheViewUrl()
        {
            var filters = TableauTemplateService.GetLaunch_StepsTemplate(new System.Collections.Generic.List<TableauFilter> { new TableauFilter { Name = "Children's Books" } });
            // The apostrophe must be escaped as \' so the single-quoted JavaScript string passed
            // to InitializeViz does not end early.
            Assert.Contains(filters, r => r["Target"].ToString().StartsWith("window.InitializeViz('") && r["Target"].ToString().Contains(@"Children\'s Books"));

            var launch = TableauTemplateService.GetVizLaunch_Steps(new TableauInitializationParameters("views/Children's/Sheet"));
            // The same escaping must hold for an apostrophe in the view URL passed to
            // Initialize_Vizualization.
            Assert.Contains(launch, r => r["Target"].ToString().StartsWith("window.Initialize_Vizualization('") && r["Target"].ToString().Contains(@"Children\'s"));
        }
    }
}
