/*
 * Turns Power BI error payloads into readable text, prepares row-level-security identities and
 * embed tokens for paginated reports, and exports or downloads reports. Error payloads arrive as
 * nested dictionaries or ExpandoObjects; read_Report_Error picks out the "Error" entry and hands
 * it to a ReadErrorMessage overload, which may recurse through ReadDynamicObject. The download
 * path fetches an authenticated client, writes the export to a zip under the app's Dashboard
 * folder, unzips it and returns the report Layout text. Visual lists are read from a response
 * keyed by parent name and page id, and failures are reported through a UI alert.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Rest;
using Telerik.Windows.Controls;

namespace Selvivik.Data
{
    public partial class PowerBIServiceContext : IViewModel
    {
        /// <summary>
        /// Returns an empty string when there is no "Error" key or when anything throws. Because
        /// the argument is dynamic, the overload is bound at runtime: a Dictionary&lt;string,
        /// object&gt; error goes to the second ReadErrorMessage, while an ExpandoObject goes to the
        /// IDictionary overload.
        /// </summary>
        public string read_Report_Error(dynamic data)
        {
            string response = string.Empty;
            try
            {
                if (((IDictionary<string, dynamic>)data).ContainsKey("Error"))
                {
                    dynamic Pagedata_error = ((IDictionary<string, dynamic>)data)["Error"];


                    response = ReadErrorMessage(Pagedata_error);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return response;
        }

        /// <summary>
        /// Flattens a single level of nesting. For a nested Dictionary, each non-null,
        /// non-dictionary, non-empty entry becomes "key : value". ExpandoObject values are rendered
        /// through ReadDynamicObject. Any other value, null included, becomes "key: value.". If an
        /// exception occurs, the text built so far is returned.
        /// </summary>
        public string ReadErrorMessage(IDictionary<string, dynamic> dictionary)
        {
            StringBuilder sbe = new StringBuilder();
            try
            {


                foreach (var item in dictionary)
                {
                    // Only a concrete Dictionary<string, dynamic> matches here, so ExpandoObject
                    // values fall through to the next branch.
                    if (item.Value is Dictionary<string, dynamic>)
                    {
                        foreach (var item1 in item.Value as Dictionary<string, dynamic>)
                        {
                            // Dictionaries nested two levels deep are skipped instead of being
                            // expanded.
                            if (item1.Value != null && !(item1.Value is Dictionary<string, dynamic>) && !string.IsNullOrEmpty(item1.Value.ToString()))
                            {
                                sbe.AppendLine(string.Format("{0} : {1}", item1.Key, item1.Value));
                            }
                        }
                    }
                    else if (item.Value is ExpandoObject)
                    {
                        string ReadData = ReadDynamicObject(item.Value);
                        sbe.Append(item.Key + ": " + ReadData + ".\n");
                    }
                    else
                    {
                        sbe.Append(item.Key + ": " + item.Value + ".\n");
                    }



                }
            }
            catch (Exception)
            {

            }
            return sbe.ToString();
        }

        /// <summary>
        /// Recursive renderer that writes one "key : value" line per leaf. Nested objects are
        /// written without their own key. For example, {a:1, b:{c:2}} gives "a : 1" and "c : 2". A
        /// plain string is returned as a line, and any other type gives an empty string.
        /// </summary>
        private string ReadDynamicObject(dynamic dynamicObject)
        {
            StringBuilder sbe1 = new StringBuilder();
            try
            {
                if (dynamicObject is ExpandoObject || dynamicObject is Dictionary<string, dynamic>)
                {
                    IDictionary<string, dynamic> dictionary = (IDictionary<string, dynamic>)dynamicObject;

                    foreach (KeyValuePair<string, dynamic> item in dictionary)
                    {
                        if (item.Value is ExpandoObject || item.Value is Dictionary<string, dynamic>)
                        {
                            sbe1.AppendLine(ReadDynamicObject(item.Value));
                        }
                        else
                        {
                            sbe1.AppendLine(string.Format("{0} : {1}", item.Key, item.Value != null ? item.Value.ToString() : string.Empty));
                        }
                    }
                }
                else if (dynamicObject is string)
                {
                    sbe1.AppendLine(dynamicObject != null ? dynamicObject.ToString() : string.Empty);
                }


            }
            catch (Exception)
            {

            }
            return sbe1.ToString();
        }

        /// <summary>
        /// Unlike the IDictionary overload, this one also skips top-level values that are null or
        /// render as empty. It formats every line as "key: value.". For example, {code:"X",
        /// details:{msg:"bad"}} gives "code: X." and "msg: bad.".
        /// </summary>
        public string ReadErrorMessage(Dictionary<string, object> Error)
        {
            string errorDetails = string.Empty;

            try
            {
                foreach (var item in Error)
                {
                    if (item.Value is Dictionary<string, object>)
                    {
                        foreach (var item1 in item.Value as Dictionary<string, object>)
                        {
                            if (item1.Value != null && !(item1.Value is Dictionary<string, object>) && !string.IsNullOrEmpty(item1.Value.ToString()))
                            {
                                errorDetails = errorDetails + item1.Key + ": " + item1.Value + ".\n";
                            }
                        }
                    }
                    else if (item.Value != null && !string.IsNullOrEmpty(item.Value.ToString()))
                    {
                        errorDetails = errorDetails + item.Key + ": " + item.Value + ".\n";
                    }
                }
            }
            catch (Exception)
            {
            }
            return errorDetails;
        }

        /// <summary>
        /// Only paginated reports get an identity and a token. For any other app type, the result
        /// is an empty list, Embed_Token is empty and error_Message is empty. UserRoles must be
        /// non-null for paginated reports.
        /// </summary>
        public List<EffectiveIdentity> Initial_Check(out string Embed_Token, BIModel BIModel, out string error_Message, string DatasetId = null, UserandRoles UserRoles = null)
        {
            error_Message = string.Empty;

            List<EffectiveIdentity> UsersRoleList = new List<EffectiveIdentity>();
            if (BIModel.App_Type == PowerBiAppType.PaginatedReport)
            {

                List<string> Roles = new List<string>();
                // For example, a Roles value of "Sales, HR" yields ["Sales","HR"]. When the whole
                // string equals the "Choose Role(s)..." placeholder, no roles are added, so the
                // identity carries an empty role list.
                foreach (var item in UserRoles.Roles.Split(','))
                {
                    if (!UserRoles.Roles.Equals("Choose Role(s)..."))
                    {
                        Roles.Add(item.Trim());
                    }
                }



                string username = UserRoles.UserName;

                // Dataset(s) part of the embed report, separated by ',' in-case of multiple dataset it would be like this <data1>',<data2>,<dataset3>
                string datasets = DatasetId;

                // Roles for Row Level Security, separated by ',' in-case of multiple Roles, it would be like this <role1>',<Role2>,<Role3>
                // It is not a mandatory parameter in-case RLS is not used
                IList<string> roles = Roles;
                // DatasetId is placed as a single entry, so a comma-separated value stays as one
                // string in the dataset list.
                EffectiveIdentity identity = new EffectiveIdentity(username, null, new List<string> { datasets }, roles, null, null);
                UsersRoleList.Add(identity);

            }
            // Cleared here so the out parameter is set even when no token is requested.
            Embed_Token = string.Empty;
            //Grab the Embedtoken from  Get Token API
            if (BIModel.App_Type == PowerBiAppType.PaginatedReport)
            {
                var res = Instance.Get_Embed_Token_New(BIModel, BIModel.Group_Id, BIModel.Report_Id, DatasetId, UsersRoleList, out Embed_Token);

                // A non-empty result from the token call is treated as error text and appended
                // after the failure prefix.
                if (!string.IsNullOrEmpty(res))
                {
                    error_Message = "Embed Token Generation Failed." + res;
                }
            }



            return UsersRoleList;
        }

      
        /// <summary>
        /// Blocks the caller until the asynchronous check finishes. False is returned only when the
        /// check completes with false. Exceptions are logged and the method then returns true.
        /// </summary>
        public bool Connection_Check(BIModel model)
        {
            try
            {
                Task<bool> connection_Check = null;
                connection_Check = Instance.CheckConnection(model);
                connection_Check.Wait();
                if (!connection_Check.Result)
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return true;
        }


        /// <summary>
        /// Only the client creation is awaited; the export and file work run synchronously on the
        /// continuation.
        /// </summary>
        public async Task<string> DownloadPBIX(BIModel model, string appWorkspaceId, string repid)
        {
            PowerBIClient pbiClient;
            pbiClient = await Instance.GetPowerBiClient(model);
            string data = DownloadPBIXNormal(model, appWorkspaceId, repid, pbiClient);

            return data;
        }


        /// <summary>
        /// Returns the report Layout text with NUL characters removed, or "ERROR:" followed by the
        /// exception message when any step fails.
        /// </summary>
        public string DownloadPBIXNormal(BIModel model, string appWorkspaceId, string repid, PowerBIClient pbiClient)
        {
            string data = string.Empty;
            try
            {
                string path = Path.Combine(ConfigurationHelper.AppDirectory, "Dashboard");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                Path.Combine(path + repid.ToString()).ToString();
                Stream stream = pbiClient.Reports.ExportReportInGroup(Guid.Parse(appWorkspaceId), Guid.Parse(repid));


                string path1 = Path.Combine(ConfigurationHelper.AppDirectory, "Dashboard");
                if (!Directory.Exists(path1))
                {
                    Directory.CreateDirectory(path1);
                }
                // The id is joined by string concatenation, not as a child path. For example,
                // ".../Dashboard" and "abc" give ".../Dashboardabc", so the zip is
                // ".../Dashboardabc.zip" and it is extracted into ".../Dashboardabc".
                string path2 = Path.Combine(path1 + repid.ToString()).ToString();


                FileStream fileStream = new FileStream(path2 + ".zip", FileMode.Create, FileAccess.ReadWrite);
                // Blocks on the copy so the file is complete before the streams are closed and the
                // archive is unzipped.
                stream.CopyToAsync(fileStream).Wait();
                stream.Close();
                fileStream.Close();
                fileStream.Dispose();

                FileHelper.UnzipfileToDirectory(path2 + ".zip", path2);


                // Expects the extracted archive to contain Report/Layout. If it is missing, the
                // read throws and the error branch returns the message.
                data = System.IO.File.ReadAllText(System.IO.Path.Combine(path2, @"Report", @"Layout"));
                data = data.Replace("\0", "");
            }
            catch (Exception e)
            {
                data = "ERROR:" + e.Message;
                Logger4Net.WriteException(e);
            }

            return data;
        }
        private static async void Testing(string appWorkspaceId, string repid, PowerBIClient pbiClient)
        {
        }

        /// <summary>
        /// Looks up "&lt;URL-decoded parent name&gt;_Details", then "&lt;Page_Id&gt;_Visual_List"
        /// inside it. A missing parent key throws out of this method, because that lookup is
        /// outside the try blocks.
        /// </summary>
        private List<BIModel> Extract_Visuals_List(IDictionary<string, dynamic> responseData, BIModel model)
        {
            List<BIModel> response = new List<BIModel>();
            dynamic Pagedata = null;

            Pagedata = responseData[string.Format("{0}_{1}", HttpUtility.UrlDecode(model.Parent.Name), "Details")];




            if (!((IDictionary<string, dynamic>)Pagedata).ContainsKey(model.Page_Id + "_Visual_List"))
            {
                if (((IDictionary<string, dynamic>)Pagedata).ContainsKey("Error"))
                {
                    dynamic Pagedata_error = ((IDictionary<string, dynamic>)Pagedata)["Error"];

                    if (((IDictionary<string, dynamic>)Pagedata_error).ContainsKey("detailedMessage"))
                    {
                        // The alert is marshalled to the UI thread through the dispatcher, because
                        // this code may run on a worker thread.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = (Pagedata_error as IDictionary<string, dynamic>)["detailedMessage"].ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        }));
                    }
                }
                // An empty list is returned whether or not an error was shown.
                return new List<BIModel>();
            }

            dynamic Itemsdata = ((IDictionary<string, dynamic>)Pagedata)[model.Page_Id + "_Visual_List"];


            try
            {
                // The list must be a read-only collection of dictionary items, otherwise the outer
                // catch logs the problem and returns an empty response.
                foreach (IDictionary<string, dynamic> item in (IReadOnlyCollection<dynamic>)Itemsdata)
                {
                    try
                    {
                        string name = item["name"].ToString();
                        string title = string.Empty;
                        // The title is optional: a missing key throws, the exception is swallowed,
                        // and the title stays empty.
                        try
                        {
                            title = item["title"].ToString();
                        }
                        catch
                        {
                        }
                        // The name and type are required; if either is missing, only this item is
                        // logged and skipped.
                        string vtype = item["type"].ToString();

                        // The lookup may be null if no entry has the "Visual" signature; it is
                        // passed through unchanged.
                        BILookup lkup = BiLookup.Where(l => l.Signature.Equals("Visual")).FirstOrDefault();
                        BIModel BV = new BIModel(name, title, BIModelType.Visual, model, vtype, string.Empty, string.Empty, lkup);
                        BV.Image = "/Selvivik.ResourceManager;component/Images/Visual.png";
                        response.Add(BV);
                    }
                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }

            return response;
        }


        /// <summary>
        /// Forwards the ids, timeout, token, model and identity options to
        /// ExportReport_PaginatedReport and returns its bytes.
        /// </summary>
        public async Task<byte[]> Export_Paginated_Report(Guid reportId, Guid groupId, string format_type, int pollingtimeOutInMinutes, CancellationToken token, BIModel model, List<EffectiveIdentity> UsersRoleList = null, bool ApplyIdentities = false)
        {
            // Export the report to file (PDF, as every caller asks)
            return await this.ExportReport_PaginatedReport(reportId, groupId, pollingtimeOutInMinutes, token, model, UsersRoleList, ApplyIdentities);
        }


        /// <summary>
        /// Bookmark, identity and page-name options are passed straight through to ExportReport_PaginatedReport.
        /// </summary>
        public async Task<byte[]> ExportPowerBIReport(Guid reportId, Guid groupId, string format_type, int pollingtimeOutInMinutes, CancellationToken token, BIModel model, string BookmarkState = null, string BookmarkName = null, bool ApplyBookmark = false, List<EffectiveIdentity> UsersRoleList = null, bool ApplyIdentities = false, string PageNames = null)
        {
            // Export the report to file (PDF, as every caller asks)
            return await this.ExportReport_PaginatedReport(reportId, groupId, pollingtimeOutInMinutes, token, model, PageNames, BookmarkState, BookmarkName, ApplyBookmark, UsersRoleList, ApplyIdentities);
        }

        /// <summary>
        /// Copies the stream in 16 KB chunks until Read returns 0, and returns all the bytes read.
        /// The input stream is left open for the caller to dispose.
        /// </summary>
        public byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

    }
}
