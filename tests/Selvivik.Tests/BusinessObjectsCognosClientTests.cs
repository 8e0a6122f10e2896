using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Linq;
using cognosdotnet_10_2;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// The BusinessObjects REST exchange and the Cognos client library against the stand-in BI
    /// server. SAPBOServiceContext's calls take a BIModel, which cannot load on Mono, so the REST
    /// requests are made as its session, browse and export code makes them and their answers are
    /// read by the parts of the program that take plain values; the Cognos client library and
    /// CognosServiceContext's output readers are the program's own.
    /// </summary>
    public class BusinessObjectsCognosClientTests : IClassFixture<BIServerFixture>
    {
        private readonly BIServerFixture server;

        public BusinessObjectsCognosClientTests(BIServerFixture server)
        {
            this.server = server;
            // xUnit builds a new instance of this class for every test, so the settings are loaded
            // again before each one.
            SettingsFileTests.LoadSettings();
        }

        private string CognosUrl => server.Url + "p2pd/servlet/dispatch";

        private static xmlEncodedXML Credential(string user, string password) => new xmlEncodedXML
        {
            Value = "<credential><namespace>LDAP</namespace><username>" + user + "</username><password>" + password + "</password></credential>"
        };

        [Fact]
        public void Cognos_SignsInBrowsesRunsAReportWithAnAnswerAndSignsOff()
        {
            var cms = new contentManagerService1 { Url = CognosUrl };
            cms.logon(Credential("analyst", "analyst-secret"), null);
            Assert.False(string.IsNullOrEmpty(cms.biBusHeaderValue.CAM.CAMPassport.id));
            // The passport must also come back as the cam_passport cookie, because a header that
            // carries only cookieVars is signed in through that cookie's name.
            Assert.Contains(cms.biBusHeaderValue.hdrSession.setCookieVars, c => c.name == "cam_passport" && c.value == cms.biBusHeaderValue.CAM.CAMPassport.id);

            // The tree asks for "<path>/*" from the public folders ("/content") down.
            var sales = Assert.Single(cms.query(new searchPathMultipleObject { Value = "/content/*" }, new propEnum[0], new sort[0], new queryOptions()), f => f.defaultName.value == "Sales");
            Assert.Equal(classEnum.folder, sales.objectClass.value);
            var report = Assert.Single(cms.query(new searchPathMultipleObject { Value = sales.searchPath.value + "/*" }, new propEnum[0], new sort[0], new queryOptions()), r => r.objectClass.value == classEnum.report);
            Assert.Equal(classEnum.report, report.objectClass.value);
            Assert.Equal("Revenue by Region", report.defaultName.value);

            // Sharing the header is what signs the report service in: with no header, Passport is
            // null, no passport attribute is sent and the server refuses the call, as the
            // wrong-password test shows.
            var service = new reportService1 { Url = CognosUrl, biBusHeaderValue = cms.biBusHeaderValue };
            var path = new searchPathSingleObject { Value = report.searchPath.value };
            // getParameters must give exactly one parameters detail with exactly one prompt, and
            // that prompt must be a parameter and not a bare baseParameter.
            var prompt = Assert.IsType<parameter>(Assert.Single(service.getParameters(path, new parameterValue[0], new option[0]).details.OfType<asynchDetailParameters>().Single().parameters));
            Assert.Equal("Year", prompt.name);

            // A DATA run as GetReportDocumentData makes it: run, getOutput when ready, the XML data set read by the context.
            var answer = new parameterValue { name = "Year", value = new parmValueItem[] { new simpleParmValueItem { use = "2025", display = "2025" } } };
            // Format takes the first value of the first outputFormat option, so this sends format
            // XML; without the option the run would ask for HTML.
            var options = new option[] { new runOptionStringArray { name = runOptionEnum.outputFormat, value = new[] { "XML" } } };
            var reply = service.run(path, new[] { answer }, options);
            var context = CognosServiceContext.Instance;
            // The reply is expected to be ready straight after run, so no wait call comes between
            // run and getOutput.
            Assert.True(context.outputIsReady(reply));
            // primaryRequest holds the conversation that run returned, which getOutput sends back
            // as its conversation attribute.
            reply = service.getOutput(reply.primaryRequest, new parameterValue[0], new option[0]);
            var lines = context.ParseCognosDATA(context.getOutputPage(reply), 100).Trim().Split('\n');
            Assert.Equal("\"Region\",\"Year\",\"Revenue\",\"Units\"", lines[0].Trim());
            // After the trim, the split gives the header line plus the data lines, so five lines
            // mean four rows, each of them for the year that was answered.
            Assert.Equal(4, lines.Length - 1);
            Assert.All(lines.Skip(1), l => Assert.Contains("\"2025\"", l));

            var pdf = service.getOutput(service.run(path, new[] { answer }, new[] { new runOptionStringArray { name = runOptionEnum.outputFormat, value = new[] { "PDF" } } }).primaryRequest, new parameterValue[0], new option[0]);
            // The PDF output page comes back as base64 text; decoding it must give bytes that
            // start with the PDF signature.
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Convert.FromBase64String(context.getOutputPage(pdf))));

            cms.logoff();
            // The same header still holds the passport after logoff, so this query checks that the
            // server refuses a passport whose session has ended.
            Assert.Throws<SoapException>(() => cms.query(new searchPathMultipleObject { Value = "/content/*" }, new propEnum[0], new sort[0], new queryOptions()));
        }

        [Fact]
        public void Cognos_WrongPasswordIsRefusedAndNoSessionIsAnswered()
        {
            var cms = new contentManagerService1 { Url = CognosUrl };
            var refused = Assert.Throws<SoapException>(() => cms.logon(Credential("analyst", "wrong"), null));
            Assert.Contains("credentials are invalid", refused.Message);
            // Call throws before logon reaches its header code, so a refused sign-in leaves
            // biBusHeaderValue null.
            Assert.Null(cms.biBusHeaderValue);
            // A service with no header sends no passport at all, and that must be refused too.
            Assert.Throws<SoapException>(() => new reportService1 { Url = CognosUrl }.getParameters(new searchPathSingleObject { Value = "/content" }, new parameterValue[0], new option[0]));
        }

        // The REST exchange of SAPBOServiceContext: the sign-in body and the token as CreateSAPSession
        // builds and reads them, the X-SAP-LogonToken header every later call sends.
        private string RestRoot => server.Url.Split(new[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).First();

        /// <summary>
        /// The credentials go in as the attr elements of the sign-in body, with secEnterprise as
        /// the authentication chosen. The token is read from the answer and wrapped in double
        /// quotes, so a token abc is sent as "abc" in every later header.
        /// </summary>
        private string Logon(string user, string password)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<attrs xmlns='http://www.sap.com/rws/bip/'><attr name='cms' type='string'></attr><attr name='userName' type='string'>" + user + "</attr><attr name='password' type='string'>" + password + "</attr><attr name='auth' type='string' possibilities='secEnterprise,secLDAP,secWinAD'>secEnterprise</attr></attrs>");
            string answer = Send("POST", "biprws/logon/long", null, "application/xml", doc.OuterXml);
            using (XmlReader reader = XmlReader.Create(new StringReader(answer)))
            {
                // This takes the first attr element in the answer whatever its name attribute, so
                // the token must be the first attr there.
                reader.ReadToFollowing("attr");
                return "\"" + reader.ReadElementContentAsString() + "\"";
            }
        }

        private string Send(string method, string path, string token, string accept, string body = null) =>
            Encoding.UTF8.GetString(SendBytes(method, path, token, accept, body));

        private byte[] SendBytes(string method, string path, string token, string accept, string body = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(RestRoot + path);
            request.Method = method;
            if (accept != null) request.Accept = accept;
            if (token != null) request.Headers.Set("X-SAP-LogonToken", token);
            // A body is always sent as application/xml. A POST or PUT with no body still declares
            // a length of zero, so logoff goes out with an empty body.
            if (body != null)
            {
                request.ContentType = "application/xml";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (var stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
            }
            else if (method != "GET")
                request.ContentLength = 0;
            // A status such as 401 makes GetResponse throw a WebException whose Response is still
            // readable; the refusal tests rely on this.
            using (var response = request.GetResponse())
            using (var memory = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>The attr values of each entry of an infostore feed, read after the context's ReAlignxml as its parsers read them.</summary>
        private static XElement[] Entries(string feed) =>
            XElement.Parse(SAPBOServiceContext.Instance.ReAlignxml(feed)).Descendants().Where(e => e.Name.LocalName == "entry").ToArray();

        /// <summary>
        /// Names are matched by local name, so namespaces in the feed make no difference; if no
        /// attr has that name, First throws InvalidOperationException.
        /// </summary>
        private static string Attr(XElement entry, string name) =>
            entry.Descendants().First(e => e.Name.LocalName == "attr" && (string)e.Attribute("name") == name).Value;

        [Fact]
        public void BusinessObjects_SignsInBrowsesAndExportsADocumentAfterItsParameterIsAnswered()
        {
            string token = Logon("analyst", "analyst-secret");
            Assert.Contains("feed", Send("GET", "biprws/infostore/", token, "*/*"));

            // The public folders are the root folder; a folder's children come paged.
            var sales = Assert.Single(Entries(Send("GET", "biprws/infostore/Root Folder/children?page=1&pageSize=1000", token, "*/*")), e => Attr(e, "name") == "Sales");
            Assert.Equal("Folder", Attr(sales, "type"));
            // Page 2 must be empty, so all children of the root folder fit on the first page of
            // 1000.
            Assert.Empty(Entries(Send("GET", "biprws/infostore/Root Folder/children?page=2&pageSize=1000", token, "*/*")));
            var document = Assert.Single(Entries(Send("GET", "biprws/infostore/" + Attr(sales, "id") + "/children?page=1&pageSize=1000", token, "*/*")), e => Attr(e, "type") == "Webi");
            Assert.Equal("Webi", Attr(document, "type"));
            // Looking the document up by cuid must give exactly one entry, with the same id the
            // folder listing gave.
            string id = Attr(Assert.Single(Entries(Send("GET", "biprws/infostore/cuid_" + Attr(document, "cuid"), token, "*/*"))), "id");
            Assert.Equal(Attr(document, "id"), id);
            Assert.Contains("<id>1</id>", Send("GET", "biprws/raylight/v1/documents/" + id + "/reports/", token, "*/*"));

            // Only the first parameter is read; its id is sent back in the PUT that answers it
            // with 2025.
            var parameter = XElement.Parse(Send("GET", "biprws/raylight/v1/documents/" + id + "/parameters", token, "*/*")).Element("parameter");
            Assert.Equal("Year", (string)parameter.Element("technicalName"));
            Send("PUT", "biprws/raylight/v1/documents/" + id + "/parameters", token, "*/*",
                "<parameters><parameter><id>" + (string)parameter.Element("id") + "</id><answer><values><value>2025</value></values></answer> </parameter></parameters>");

            // The DATA export is read into a table as GetReportDocumentData reads it.
            byte[] csv = SendBytes("GET", "biprws/raylight/v1/documents/" + id + "?columnDelimiter=,&textQualifier=\"", token, "text/csv");
            // The first line of the CSV becomes the column names, and the four rows must all carry
            // the answered year.
            DataTable table = ByteDataHelper.ReadToDataTable(csv, 100, true, false, ".csv");
            Assert.Equal(new[] { "Region", "Year", "Revenue", "Units" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(4, table.Rows.Count);
            Assert.All(table.Rows.Cast<DataRow>(), r => Assert.Equal("2025", r["Year"]));
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(SendBytes("GET", "biprws/raylight/v1/documents/" + id + "/reports/1", token, "application/pdf")));

            // After logoff the same token must get 401 from the infostore.
            Send("POST", "biprws/logoff", token, "application/xml");
            var ended = Assert.Throws<WebException>(() => Send("GET", "biprws/infostore/", token, "*/*"));
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)ended.Response).StatusCode);
        }

        [Fact]
        public void BusinessObjects_WrongPasswordIsRefused()
        {
            // The refusal comes as a 401 from GetResponse, before any XML in the answer is read.
            var refused = Assert.Throws<WebException>(() => Logon("analyst", "wrong"));
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
        }

        [Fact]
        public void BusinessObjects_DataValueWithAnEscapedAmpersandIsReadAsItsText()
        {
            // A document's XML data as the server answers it, the value escaped as XML requires.
            string csv = SAPBOServiceContext.Instance.ParseSAPDATA("<DATA><DATA_PROVIDER NAME=\"Query 1\"><COLUMN DSID=\"D1\" INDEX=\"0\">Unit</COLUMN><ROW><CELL INDEX=\"0\">R&amp;D</CELL></ROW></DATA_PROVIDER></DATA>", 10);
            // The cell holds R&amp;D in the XML, and its text R&D must appear on the last CSV line
            // after the data provider's name.
            Assert.Equal("\"Query 1\",\"R&D\"", csv.Trim().Split('\n').Last().Trim());
        }
    }
}
