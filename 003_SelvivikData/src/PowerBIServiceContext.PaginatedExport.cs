/*
 * Exports Power BI reports to PDF through the Power BI REST client in three steps. A public
 * overload posts an export request and gets back an export id. It then polls that export until the
 * poll returns a status. Once the export has succeeded, it downloads the file stream and reads it
 * into a byte array. The paginated overload sends only row-level identities. The other overload
 * also sends page names and a default bookmark. Each step passes the same BIModel to
 * GetPowerBiClient to obtain a client.
 */
using Selvivik.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.IO.Compression;
using System;
using Selvivik.Common.Data;
using System.Web.Services.Protocols;
using System.Web.Services;
using Selvivik.Common.Logging;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Rest;

namespace Selvivik.Data
{
    public partial class PowerBIServiceContext : IViewModel
	{
        

        public async Task<byte[]> ExportReport_PaginatedReport(Guid reportId, Guid groupId, int pollingtimeOutInMinutes, CancellationToken token, 
				   BIModel model, List<EffectiveIdentity> UsersRoleList, bool ApplyIdentities)
        {


            try
            {
                string exportId;
                FileFormat formatType = FileFormat.PDF;

                exportId = await PostExportRequest_PaginatedReport(reportId, groupId, formatType, model, UsersRoleList, ApplyIdentities);

                // The poll is given the id from the post and the caller's timeout and cancellation
                // token, so a caller can abandon a long export.
                Microsoft.PowerBI.Api.Models.Export exportReportstatus = await PollExportRequest(reportId, groupId, exportId, pollingtimeOutInMinutes, token, model);

                // The outcomes differ here: Failed throws, while any other non-success status
                // returns null to the caller. A null poll result also returns null rather than
                // throwing.
                if (exportReportstatus?.Status != ExportState.Succeeded)
                {
                    if (exportReportstatus?.Status == ExportState.Failed)
                    {
                        throw new Exception("Exporting reports failed");
                    }
                    else
                    {
                        return null;
                    }
                }

                ExportedFile exportedFile = await GetExportedFile(reportId, groupId, exportReportstatus, model);
                return ReadFully(exportedFile.FileStream);
            }
            catch (HttpOperationException ex)
            {
                // The HTTP exception is rethrown as a plain Exception that carries only its
                // message, so callers never see HttpOperationException from this method.
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

		/// <summary>
		/// This overload exports an interactive Power BI report with optional page selection,
		/// bookmark and identities. Unlike the paginated overload, it returns null when the export
		/// fails.
		/// </summary>
		public async Task<byte[]> ExportReport_PaginatedReport(Guid reportId, Guid groupId, int pollingtimeOutInMinutes, CancellationToken token, BIModel model, string PageNames, string BookmarkState, string BookmarkName, bool ApplyBookmark,List<EffectiveIdentity> UsersRoleList, bool ApplyIdentities)
		{

			try
			{
				string exportId;
				FileFormat formatType = FileFormat.PDF;	
				List<ExportReportPage> reports = new List<ExportReportPage>();
				try
				{
					// Page names arrive comma separated and are not trimmed. For example, "P1, P2"
					// yields pages "P1" and " P2". An empty or null string leaves the list empty.
					if (!string.IsNullOrEmpty(PageNames))
					{
						string[] pages = PageNames.Split(',');
						for (int i = 0; i < pages.Count(); i++)
						{
							// Only the page name is set; the two remaining constructor arguments
							// are passed as null.
							Microsoft.PowerBI.Api.Models.ExportReportPage exporpage = new Microsoft.PowerBI.Api.Models.ExportReportPage(pages[i].ToString(), null, null);									
							reports.Add(exporpage);
						}
					}
				}
				catch (Exception e1)
				{
					// A failure while building the page list is logged but does not stop the
					// export. Pages added before the failure are still sent.
					Selvivik.Common.Logging.Logger4Net.WriteException(e1);
				}
				exportId = await PostExportRequest(reportId, groupId, formatType, model, BookmarkState, BookmarkName, ApplyBookmark ,UsersRoleList, ApplyIdentities, reports);

				Microsoft.PowerBI.Api.Models.Export exportReportstatus = await PollExportRequest(reportId, groupId, exportId, pollingtimeOutInMinutes, token, model);

				// Failed, other unsuccessful states and a null status all end here with null.
				if (exportReportstatus?.Status != ExportState.Succeeded)
                {
                    return null;
                }

				ExportedFile exportedFile = await GetExportedFile(reportId, groupId, exportReportstatus, model);
				return ReadFully(exportedFile.FileStream);
			}
			catch (HttpOperationException ex)
			{
				throw new Exception(ex.Message);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		private async Task<ExportedFile> GetExportedFile(Guid reportId, Guid groupId, Microsoft.PowerBI.Api.Models.Export export, BIModel model)
		{
			// Export objects that have not succeeded yield null. Both public callers check the
			// status first, so they never reach this branch.
			if (export.Status != ExportState.Succeeded)
				return null;

			var client = await GetPowerBiClient(model);

			//Retrieve the stream from the client
			var stream = await client.Reports.GetFileOfExportToFileAsync(groupId, reportId, export.Id);

			// The file extension reported by the service is kept alongside the stream, but the
			// callers here read only the stream.
			return new ExportedFile
			{
				FileStream = stream,
				FileSuffix = export.ResourceFileExtension
			};
		}

		public async Task<string> PostExportRequest_PaginatedReport(Guid reportId, Guid groupId, FileFormat format, BIModel model, List<EffectiveIdentity> UsersRoleList, bool ApplyIdentities)
        {
            try
            {

                PaginatedReportExportConfiguration paginatedConfig = new PaginatedReportExportConfiguration();
                // Identities are attached only when the flag is set and the list has at least one
                // entry. With the flag false, the list is not read at all.
                if (ApplyIdentities && UsersRoleList.Count() > 0)
                {
                    paginatedConfig.Identities = UsersRoleList;
                }

                ExportReportRequest exportReportRequest = new ExportReportRequest
                {
                  Format = format,                  
                  PaginatedReportConfiguration = paginatedConfig
                };

                var client = await GetPowerBiClient(model);

                Microsoft.PowerBI.Api.Models.Export export = await client.Reports.ExportToFileInGroupAsync(groupId, reportId, exportReportRequest);

                var id = export.Id;
                 
                return id;
            }
            catch (HttpOperationException ex)
            {
                // The service's effective-identity error is reduced to a fixed message. Any other
                // failure is rethrown using the raw response body as its message.
                if (ex.Response.Content.Contains("Export report requires effective identity to be provided for the report's dataset"))
                {
                    throw new HttpOperationException("Export report requires effective identity to be provided for the report's dataset");
                }
                else
                {
                    throw new HttpOperationException(ex.Response.Content);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

		public async Task<string> PostExportRequest(Guid reportId, Guid groupId, FileFormat format, BIModel model, string BookmarkState, string Bookmark_Name, bool applyBookmark, List<EffectiveIdentity> UsersRoleList, bool ApplyIdentities, IList<ExportReportPage> pageNames)
		{
			try
			{
				PowerBIReportExportConfiguration powerBIReportExportConfiguration;
				// The locale is fixed to en-us. Pages may be an empty list when no page names were
				// given.
				powerBIReportExportConfiguration = new PowerBIReportExportConfiguration
				{
					Settings = new ExportReportSettings
					{
						Locale = "en-us"
					},
					Pages= pageNames
				};
				if (ApplyIdentities && UsersRoleList.Count() > 0)
				{
					powerBIReportExportConfiguration.Identities = UsersRoleList;
				}
				
				if (applyBookmark)
                {
					// If both values are given, the name wins, because the second assignment
					// replaces the bookmark. For example, state "S" plus name "N" sends only Name
					// = "N".
					if(!string.IsNullOrEmpty(BookmarkState) || !string.IsNullOrEmpty(Bookmark_Name))
					{
						if (!string.IsNullOrEmpty(BookmarkState))
						{
							powerBIReportExportConfiguration.DefaultBookmark = new PageBookmark() { State = BookmarkState};
						}
						if (!string.IsNullOrEmpty(Bookmark_Name))
						{
							powerBIReportExportConfiguration.DefaultBookmark = new PageBookmark() { Name = Bookmark_Name};
						}						
					}
				}

				ExportReportRequest exportReportRequest = new ExportReportRequest
				{
					Format = format,
					PowerBIReportConfiguration = powerBIReportExportConfiguration
				};

				var client = await GetPowerBiClient(model);

				// The returned export carries the id that the caller passes to PollExportRequest.
				Microsoft.PowerBI.Api.Models.Export export = await client.Reports.ExportToFileInGroupAsync(groupId, reportId, exportReportRequest);

				var id = export.Id;

				return id;
			}
			catch (HttpOperationException ex)
			{
				if (ex.Response.Content.Contains("Export report requires effective identity to be provided for the report's dataset"))
				{
					throw new HttpOperationException("Export report requires effective identity to be provided for the report's dataset");
				}
				else
				{
					throw new HttpOperationException(ex.Response.Content);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
