/*
 * Exercises the program's Power BI path against the BIServerFixture server.
 * PowerBIToken.SignInAsync obtains an access token with a password grant, and a PowerBIClient
 * built on that token as a bearer credential then browses and exports content. SignIn and Client
 * are shared helpers: each test first signs in and then disposes its client. Refused sign-ins
 * surface as an AggregateException wrapping an AdalServiceException, and rejected API calls
 * surface as an HttpOperationException carrying the HTTP response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Rest;
using Selvivik.PI.PowerBIAccessTokenCache;
using UglyToad.PdfPig;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// The Power BI token and API calls of the program (the token cache's sign-in, the Power BI
    /// client as PowerBIServiceContext calls it) against the stand-in BI server.
    /// </summary>
    public class PowerBIClientTests : IClassFixture<BIServerFixture>
    {
        private readonly BIServerFixture server;

        public PowerBIClientTests(BIServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Posts the form fields to the fixture's token endpoint and blocks on Result, so a failure
        /// arrives wrapped in an AggregateException; the resource is the same powerbi address that
        /// Client uses.
        /// </summary>
        private string SignIn(string user, string password) =>
            (string)PowerBIToken.SignInAsync(server.Url + "login/contoso/", new Dictionary<string, string>
            {
                { "grant_type", "password" }, { "resource", server.Url + "powerbi" }, { "client_id", "app" },
                { "username", user }, { "password", password },
            }).Result["access_token"];

        /// <summary>
        /// The client's base URI is the fixture's powerbi path, and the token string is sent as
        /// given, so any text can be tried as a token.
        /// </summary>
        private PowerBIClient Client(string token) => new PowerBIClient(new Uri(server.Url + "powerbi"), new TokenCredentials(token, "Bearer"));

        [Fact]
        public void TheSignedInUserBrowsesWorkspacesReportsPagesDatasetsAndDashboards()
        {
            using (PowerBIClient client = Client(SignIn("analyst", "analyst-secret")))
            {
                // Single fails unless exactly one workspace has this name; its Id then scopes
                // every following report, page, dataset and dashboard call.
                Group workspace = client.Groups.GetGroups().Value.Single(g => g.Name == "Sales Analytics");
                Report report = client.Reports.GetReportsInGroup(workspace.Id).Value.Single();
                Assert.Equal("Regional Sales", report.Name);
                // Page names are compared in the order the server returns them.
                Assert.Equal(new[] { "Details", "Overview" }, client.Reports.GetPagesInGroup(workspace.Id, report.Id).Value.Select(p => p.DisplayName));
                Assert.Equal("Regional Sales", client.Datasets.GetDatasetInGroup(workspace.Id, report.DatasetId).Name);
                Assert.Equal(new[] { "Sales Summary" }, client.Dashboards.GetDashboardsInGroup(workspace.Id).Value.Select(d => d.DisplayName));
                // The workspace's CapacityId picks its entry in the capacity list, which must be
                // Active.
                Assert.Equal(CapacityState.Active, client.Capacities.GetCapacities().Value.Single(c => c.Id == workspace.CapacityId).State);
            }
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndAnUnknownTokenReadsNothing()
        {
            // Because SignIn blocks on the task, the service's refusal arrives as the inner
            // exception of an AggregateException; the as-cast gives null for any other type, which
            // NotNull then catches.
            var refusal = Assert.Throws<AggregateException>(() => SignIn("analyst", "wrong")).InnerException as AdalServiceException;
            Assert.NotNull(refusal);
            Assert.Equal("invalid_grant", refusal.ErrorCode);
            Assert.Equal(400, refusal.StatusCode);

            // A token that was never issued is sent unchanged; the server answers Forbidden with
            // TokenExpired in the body, read from the exception's Response.
            using (PowerBIClient client = Client("not-a-token"))
            {
                var error = Assert.Throws<HttpOperationException>(() => client.Groups.GetGroups());
                Assert.Equal(HttpStatusCode.Forbidden, error.Response.StatusCode);
                Assert.Contains("TokenExpired", error.Response.Content);
            }
        }

        [Fact]
        public void AReportExportedToPdfHoldsTheVisualsOfTheChosenPages()
        {
            using (PowerBIClient client = Client(SignIn("admin", "admin-secret")))
            {
                Group workspace = client.Groups.GetGroupsAsync().Result.Value.Single(g => g.Name == "Sales Analytics");
                Report report = client.Reports.GetReportsInGroup(workspace.Id).Value.Single();
                Page details = client.Reports.GetPagesInGroup(workspace.Id, report.Id).Value.Single(p => p.DisplayName == "Details");
                // Only the Details page is listed in the export configuration, by its internal
                // Name rather than its display name.
                var request = new ExportReportRequest
                {
                    Format = FileFormat.PDF,
                    PowerBIReportConfiguration = new PowerBIReportExportConfiguration { Pages = new List<ExportReportPage> { new ExportReportPage(details.Name, null, null) } },
                };

                // Starts the export, then reads its status once straight afterwards; the test
                // expects it to have already succeeded, without any polling.
                Export export = client.Reports.ExportToFileInGroupAsync(workspace.Id, report.Id, request).Result;
                Export status = client.Reports.GetExportToFileStatusInGroupWithHttpMessagesAsync(workspace.Id, report.Id, export.Id).Result.Body;
                Assert.Equal(ExportState.Succeeded, status.Status);
                string text;
                using (var file = new MemoryStream())
                {
                    // The exported stream is copied into memory so PdfPig can open it from a byte
                    // array; the text of all pages is joined with spaces for the checks below.
                    client.Reports.GetFileOfExportToFileAsync(workspace.Id, report.Id, export.Id).Result.CopyTo(file);
                    using (PdfDocument pdf = PdfDocument.Open(file.ToArray()))
                        text = string.Join(" ", pdf.GetPages().Select(p => p.Text));
                }
                Assert.Contains("Orders", text);
                Assert.Contains("2210.75", text);
                // A visual title that is not on the chosen page must be absent, showing that the
                // page selection is honoured.
                Assert.DoesNotContain("Units by Year", text);

                // The same request is reused with only the format changed to PPTX; the server
                // refuses it with BadRequest, and the AggregateException comes from blocking on
                // Result.
                request.Format = FileFormat.PPTX;
                var refused = Assert.Throws<AggregateException>(() => client.Reports.ExportToFileInGroupAsync(workspace.Id, report.Id, request).Result).InnerException as HttpOperationException;
                Assert.Equal(HttpStatusCode.BadRequest, refused.Response.StatusCode);
            }
        }
    }
}
