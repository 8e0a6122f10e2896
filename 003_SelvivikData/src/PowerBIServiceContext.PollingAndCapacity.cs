/*
 * Polls Power BI export jobs, renews access tokens, and looks up a workspace's capacity state and
 * a dataset's name through the Power BI REST client. RefreshTokenAsync replaces model.AccessToken
 * only when IsTokenAlive says it has lapsed. The capacity lookup then uses that token as a bearer
 * credential for its own PowerBIClient. Export polling instead gets its client from
 * GetPowerBiClient. The token and capacity methods log exceptions and return false or an empty
 * string, while the dataset lookup logs and rethrows.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Microsoft.AnalysisServices.AdomdClient;
using Selvivik.Entities;
using Selvivik.Common;
using System.Threading;
using Selvivik.Common.Logging;
using LogLevel = Selvivik.Common.Logging.LogLevel;
using System.Dynamic;
using Newtonsoft.Json;
using System.IO.Compression;
using Selvivik.Controls.Browser;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using Selvivik.Controls.HeadlessBrowser;
using Microsoft.PowerBI.Api.Models;
using Selvivik.Controls.EdgeBrowser;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.PowerBI.Api;
using Microsoft.Rest;
using System.Windows;
using System.Security.Claims;
using System.Security.Principal;
using System.Web;
using System.Data;

namespace Selvivik.Data
{
    /// <summary>
	/// Service context to connect to Power BI report
	/// </summary>
	public partial class PowerBIServiceContext : IViewModel
    {
        #region Implementaion of the IViewModel Interface
        /// <summary>
        /// Re-queries the export status until it is Succeeded or Failed and returns that Export, or
        /// returns null once the timeout passes or the token is cancelled. The timeout is checked
        /// only at the top of each pass. With a 5-minute limit and a 30-second Retry-After, the
        /// loop can run until about 5.5 minutes plus request time.
        /// </summary>
        private async Task<Export> PollExportRequest(Guid reportId, Guid groupId, string exportId, int timeOutInMinutes, CancellationToken token, BIModel model)
        {
            Export exportStatus = null;
            DateTime startTime = DateTime.UtcNow;
            var client = await GetPowerBiClient(model);
            do
            {
                // The token is not passed to Task.Delay, so a cancellation is seen only after the
                // current wait ends.
                if (DateTime.UtcNow.Subtract(startTime).TotalMinutes > timeOutInMinutes || token.IsCancellationRequested)
                {
                    return null;
                }

                var httpMessage = await client.Reports.GetExportToFileStatusInGroupWithHttpMessagesAsync(groupId, reportId, exportId);
                exportStatus = httpMessage.Body;
                // A job in a terminal state skips the wait, so the loop condition can end the
                // polling at once.
                if (exportStatus.Status == ExportState.Running || exportStatus.Status == ExportState.NotStarted)
                {
                    var retryAfter = httpMessage.Response.Headers.RetryAfter;
                    // The wait follows the service's Retry-After delta, with any fraction dropped:
                    // a 30.7-second delta gives a 30000 ms delay.
                    int retryAfterInSec = (int)retryAfter.Delta.Value.TotalSeconds;
                    await Task.Delay(retryAfterInSec * 1000);
                }
            }
            while (exportStatus.Status != ExportState.Succeeded && exportStatus.Status != ExportState.Failed);

            return exportStatus;
        }

        /// <summary>
        /// Calls Get_Token only when the current token is not alive, then checks again. The method
        /// returns true only if a live token exists after that step. Any exception is logged and
        /// yields false.
        /// </summary>
        public async Task<bool> RefreshTokenAsync(BIModel model)
        {

            bool result = false;

            try
            {
                if (!IsTokenAlive(model))
                {
                    var user = model;
                    model.AccessToken = await Get_Token(user);
                }
                if (IsTokenAlive(model))
                {
                    result = true;
                }
                else
                {
                    // The alert is owned by the WPF main window, so it is shown only when not
                    // running as a server. The error is logged in both cases.
                    if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString() },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    }
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString());
                    result = false;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return result;
        }

        /// <summary>
        /// The method can return "Capacity is Active", "Capacity is" followed by another state, or
        /// "No Capacity Assigned to Workspace.". It returns an empty string when the capacity is
        /// not among those listed or a call fails.
        /// </summary>
        public async Task<string> GetCapacityStatusForWorkspace(BIModel model)
        {   //returns string based on capacity status
            string status = string.Empty;
            try
            {
                var credential = new TokenCredentials(model.AccessToken, "Bearer");

                using (var client = new PowerBIClient(new Uri(ApiUrl), credential))
                {
                    // Clearing the id first means that, when no group matches Group_Id, no earlier
                    // value survives and the method reports no capacity assigned.
                    model.Capcity_Id = string.Empty;
                    await client.Groups.GetGroupsAsync();
                    var reports = await client.Groups.GetGroupsAsync();
                    var workspace = reports.Value.Where(p => p.Id.Equals(new Guid(model.Group_Id))).FirstOrDefault();

                    if (workspace != null)
                        model.Capcity_Id = workspace.CapacityId.ToString();


                    if (!string.IsNullOrEmpty(model.Capcity_Id))
                    {
                        // A failure while listing capacities is logged here, and the method still
                        // returns the empty status.
                        try
                        {
                            var capacities = client.Capacities.GetCapacities();
                            var capacity = capacities.Value.Where(p => p.Id.Equals(new Guid(model.Capcity_Id))).FirstOrDefault();
                            if (capacity != null)
                            {
                                if (capacity.State.Equals(CapacityState.Active))
                                    status = "Capacity is Active";
                                else
                                    status = "Capacity is " + capacity.State;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                    else
                        status = "No Capacity Assigned to Workspace.";
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return status;
        }

        /// <summary>
        /// Takes the token from the connection in TreeModelData whose Id matches the model, not
        /// from model.AccessToken. The method returns an empty string when IsTokenAlive is false.
        /// </summary>
        public async Task<string> GetDatasetNameFromGroupIdAndDatasetId(BIModel model, string DatasetId, string GroupId)
        {   //returns string of dataset name
            try
            {
                string datasetname = string.Empty;
                if (IsTokenAlive(model))
                {
                    // If no connection matches, reading AccessToken throws, and the exception is
                    // logged and rethrown below.
                    var user = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == model.Id).FirstOrDefault();
                    var credential = new TokenCredentials(user.AccessToken, "Bearer");

                    using (var client = new PowerBIClient(new Uri(ApiUrl), credential))
                    {
                        var dataset = await client.Datasets.GetDatasetInGroupAsync(new Guid(GroupId), DatasetId);
                        datasetname = dataset.Name;
                    }
                }
                return datasetname;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw ex;
            }
        }
        #endregion
    }
}
