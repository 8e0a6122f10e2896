using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.Rest;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Selvivik.Data
{

    /// <summary>
    /// Represents a context to interact with the PowerBi Connection
    /// </summary>
    public partial class PowerBIServiceContext : IViewModel
    {


        /// <summary>
        /// method to verify whether the Token is active or not.
        /// if the token isn't a alive the method gets the new token.
        /// </summary>
        /// <param name="model">BI model of the connection.</param>
        /// <returns>Returns the active Token as a string.</returns>
        public async Task<string> GetConnectionToken(BIModel model)
        {
            try
            {
                // FirstOrDefault returns null when no stored connection has this Id, and the next
                // line would then throw a NullReferenceException.
                var bi_model = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == model.Id).FirstOrDefault();

                if (!string.IsNullOrEmpty(bi_model.AccessToken))
                {
                    // Renews when the token expires within the buffer window, e.g. with a 5-minute
                    // buffer, a token ending at 10:04 is renewed at 10:00.
                    if (DateTime.Now.AddMinutes(BUffer_Minutes_Access_Token) > model.ExpiresOn)
                    {
                        bi_model.Is_AD_Generated = false;
                        try
                        {
                            await Login_Authenticate(bi_model);
                            model.AccessToken = bi_model.AccessToken;
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                    else
                    {
                        DateTime endDate = model.ExpiresOn;
                        TimeSpan dateDiff = endDate.Subtract(DateTime.Now);
                        int Balance_Minutes = (int)dateDiff.TotalMinutes;
                        int minToCheck = model.Token_Duration - BUffer_Minutes_Access_Token;
                        // A token is kept only while its remaining minutes still exceed the
                        // lifetime less the buffer; otherwise the stored connection signs in
                        // again.
                        if (minToCheck > 0 && Balance_Minutes > minToCheck)
                        {
                            var accessToken = model.AccessToken;
                        }
                        else
                        {
                            bi_model.Is_AD_Generated = false;
                            // Blocks this thread until sign-in finishes; running it on the thread
                            // pool keeps the continuation off the caller's synchronization
                            // context.
                            Task.Run(async () => await Login_Authenticate(bi_model)).Wait();
                            model.AccessToken = bi_model.AccessToken;
                        }
                    }
                }
                else
                {
                    bi_model.Is_AD_Generated = false;
                    Task.Run(async () => await Login_Authenticate(bi_model)).Wait();
                    model.AccessToken = bi_model.AccessToken;
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }

            return model.AccessToken;
        }

        /// <summary>
        /// method to get the PowerBi Client Context
        /// </summary>
        /// <param name="model">BI model to get the client context</param>
        /// <returns></returns>
        public async Task<PowerBIClient> GetPowerBiClient(BIModel model)
        {
            // A new token is requested only when IsTokenAlive reports the current one unusable;
            // otherwise the existing bearer token is reused.
            if (!IsTokenAlive(model))
            {
                model.AccessToken = await Get_Token(model);
            }

            var tokenCredentials = new Microsoft.Rest.TokenCredentials(model.AccessToken, "Bearer");
            var pbiClient = new PowerBIClient(new System.Uri(ApiUrl), tokenCredentials);
            return pbiClient;

        }


        /// <summary>
        /// method to get the report layout and models 
        /// </summary>
        /// <param name="appWorkspaceId">workspace Id</param>
        /// <param name="repid">Report Id</param>
        /// <param name="pbiClient">PowerBi client used to read the report definition</param>
        public async void GetReportDifinition(string appWorkspaceId, string repid, PowerBIClient pbiClient)
        {
            // Both ids must be GUID strings; Guid.Parse throws FormatException otherwise.
            var reportWithdefaultdataset = await pbiClient.Reports.GetReportInGroupAsync(Guid.Parse(appWorkspaceId), Guid.Parse(repid));
            var reportdatasetWithdefaultdataset = await pbiClient.Datasets.GetDatasetsInGroupAsync(Guid.Parse(appWorkspaceId));
            var res = new { Report = reportWithdefaultdataset, Datasets = reportdatasetWithdefaultdataset.Value };
            var result = JsonConvert.SerializeObject(res, Formatting.Indented);
        }

        /// <summary>
        /// method to Export a report in a workspace and get the Report layout.
        /// </summary>
        /// <param name="model">BI model which is to be used while export.</param>
        /// <param name="appWorkspaceId">Workspace Id</param>
        /// <param name="repid">Report id to be exported.</param>
        /// <returns>Returns the report layout as a string.</returns>
        public async Task<string> GetReportLayout(BIModel model, string appWorkspaceId, string repid)
        {
            string jsobj = string.Empty;
            try
            {
                var pbiClient = await GetPowerBiClient(model);
                // The export is a zip package; it is written to disk so its entries can be
                // extracted and read.
                Stream exportStream = pbiClient.Reports.ExportReportInGroup(Guid.Parse(appWorkspaceId), Guid.Parse(repid));
                string dirp = Path.Combine(ConfigurationHelper.AppDirectory, "Dashboard");

                if (!Directory.Exists(dirp))
                {
                    Directory.CreateDirectory(dirp);
                }

                // Each report gets its own zip and folder named by its id under the Dashboard
                // directory, so a second export of the same report overwrites the zip file.
                string unzip = Path.Combine(dirp, repid.ToString()).ToString();
                FileStream fileStream = new FileStream(unzip + ".zip", FileMode.Create, System.IO.FileAccess.ReadWrite);
                exportStream.CopyToAsync(fileStream).Wait();
                exportStream.Close();
                // The file must be closed before unzipping, or the archive may be incomplete or
                // locked.
                fileStream.Close();
                fileStream.Dispose();
                FileHelper.UnzipfileToDirectory(unzip + ".zip", unzip);
                // The page layout lives in the Report/Layout entry of the package.
                jsobj = File.ReadAllText(Path.Combine(unzip, "Report", "Layout"));

                // Embedded NUL characters are stripped so the text can be handled as plain JSON.
                jsobj = jsobj.Replace("\0", "");
            }
            catch (Exception exp)
            {
                // Failures are logged rather than thrown, so callers receive an empty string
                // instead of an exception.
                Logger4Net.WriteException(exp);
            }

            return jsobj;
        }

    }
}
