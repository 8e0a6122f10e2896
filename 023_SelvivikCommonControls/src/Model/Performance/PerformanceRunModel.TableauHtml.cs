/*
 * Builds Tableau vizql endpoint URLs for one view or page and times a chain of requests against
 * them, adding one WebResponseModel per request to the caller's collection. The base URL, the
 * optional site segment and the workbook and view names from the model's content URL make a view
 * URL; bootstrap, tab-change, custom-view, post-load and metrics URLs are suffixes on it. The main
 * response is cut down to its JSON object to find a layout id, and only that id lets the post-load
 * request be sent. Time reported back by the download calls is added to DelayOffSet. The method
 * ends by filling MetricsData with converted metrics or with the serialized response records.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Entities;
using System.Xml.XPath;
using System.Xml.Schema;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Newtonsoft.Json;
using Selvivik.Common.Helper;
using MspbiApi = Microsoft.PowerBI.Api;
using MspbiProtocol = Microsoft.PowerBI.Api.Models;
using System.Web;

namespace Selvivik.CommonControls.Model.Performance
{
    public partial class PerformanceRunModel : SelvivikViewModelBase
    {

        /// <summary>
        /// DelayOffSet is a running total that this method only adds to, in milliseconds converted
        /// from the reported times. web_model is passed by ref and is replaced for each request, so
        /// the caller ends up holding the last record made. Tabbootstrapsession and Tabparentsheet
        /// are read but not set here, so they must already hold the current session and parent
        /// sheet.
        /// </summary>
        private void Run_Tableau_HTML(ref int DelayOffSet, WebResponseModelCollection webresponse_col, ref WebResponseModel web_model)
        {
            // url becomes the main request; DevURL, CustomViewUrl and ResultURL are derived from
            // the view URL before the action suffix is added, and they stay empty if no view URL
            // is built.
            string url = string.Empty;
            string DevURL = string.Empty;
            string ResultURL = string.Empty;
            string CustomViewUrl = string.Empty;
            // Additional_url is used only when the connection is both Selenium and
            // custom-credential; every other case uses Url.
            if (!(BIModel.IsSeleniumConnection && BIModel.UseCustomCredentials))
            {
                url = BIModel.Url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
            else
            {
                url = BIModel.Additional_url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
            url = url.TrimEnd('/', '\\') + "/";
            url = url + "vizql/";

            string customizedViewName = string.Empty;
            // ViewName starts as the page name and is replaced only by the content-URL rule below;
            // customizedViewName stays empty unless that URL has an extra path segment.
            var ViewName = this.Model.PageName;
            if (this.Model.Model_type == BIModelType.TableauView)
            {

                // With no content URL, a TableauView leaves url at the bare vizql base, and
                // DevURL, CustomViewUrl and ResultURL stay empty.
                if (!string.IsNullOrEmpty(this.Model.tableau_content_url))
                {
                    string ContentName = string.Empty;
                    // A content URL holding "//" is read from its second piece; otherwise the
                    // whole string is parsed.
                    var sheet = this.Model.tableau_content_url.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
                    if (sheet.Length > 1)
                    {
                        // The workbook name is the text before "sheets/". For
                        // "Superstore/sheets/Overview" it gives "Superstore".
                        ContentName = sheet[1].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault().TrimEnd('/').TrimEnd('\\');
                        try
                        {
                            // The text after the last "sheets/" names the view. "Overview/MyView"
                            // has two segments, so "MyView" becomes customizedViewName and
                            // ViewName stays the page name.
                            var ViewNameFromcontent_url = sheet[1].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault().TrimEnd('/').TrimEnd('\\');
                            var ViewNameFromcontent_urlSplit = ViewNameFromcontent_url.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                            if (ViewNameFromcontent_urlSplit.Length > 1)
                            {
                                customizedViewName = ViewNameFromcontent_urlSplit.LastOrDefault();
                            }
                            else
                            {
                                bool useContentUrlSplit = false;
                                // A single segment such as "Overview" replaces ViewName only when
                                // TableauUseViewNameFromPath parses as true. An unparseable value
                                // leaves the flag false.
                                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauUseViewNameFromPath"].ToString(), out useContentUrlSplit);
                                if (useContentUrlSplit)
                                    ViewName = (ViewNameFromcontent_urlSplit.FirstOrDefault());
                            }
                        }
                        catch
                        {
                            // Any failure while reading the view part, including the settings
                            // lookup, puts ViewName back to the page name.
                            ViewName = this.Model.PageName;
                        }
                    }
                    else
                    {
                        // The same parsing as the branch above, applied to the whole content URL
                        // because it held no "//".
                        ContentName = sheet[0].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault().TrimEnd('/').TrimEnd('\\');
                        try
                        {
                            var ViewNameFromcontent_url = sheet[0].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault().TrimEnd('/').TrimEnd('\\');
                            var ViewNameFromcontent_urlSplit = ViewNameFromcontent_url.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                            if (ViewNameFromcontent_urlSplit.Length > 1)
                            {
                                customizedViewName = ViewNameFromcontent_urlSplit.LastOrDefault();
                            }
                            else
                            {
                                bool useContentUrlSplit = false;
                                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauUseViewNameFromPath"].ToString(), out useContentUrlSplit);
                                if (useContentUrlSplit)
                                    ViewName = (ViewNameFromcontent_urlSplit.FirstOrDefault());
                            }
                        }
                        catch
                        {
                            ViewName = this.Model.PageName;
                        }
                    }
                    // A namespace adds a "t/{site}/" segment unless its display name is "DEFAULT"
                    // in any case. Site "Sales" gives ".../vizql/t/Sales/w/Superstore/v/Overview".
                    if (!string.IsNullOrEmpty(BIModel.Bi_namespace))
                    {
                        string ws = BIModel.Bi_namespace_display;
                        if (ws.ToUpper().Trim() == "DEFAULT") ws = string.Empty;
                        if (!string.IsNullOrEmpty(ws))
                            url = url + "t/" + ws + "/w/" + ContentName + "/v/" + ViewName;
                        else
                            url = url + "w/" + ContentName + "/v/" + ViewName;
                    }
                    else
                        url = url + "w/" + ContentName + "/v/" + ViewName;
                    // Both follow-up URLs are taken from the plain view URL before the action
                    // suffix below is added.
                    DevURL = url + "/performPostLoadOperations/sessions/" + Tabbootstrapsession;
                    CustomViewUrl = url + "/get_customized_views/sessions/" + Tabbootstrapsession;
                    // The two new-instance run types open a bootstrap session and get a metrics
                    // save URL. Every other run type sends the ensure-layout-for-sheet command on
                    // the existing session instead.
                    if (this.Model.BITab_runtype == BITableauRunType.Instance_New_Sheet || this.Model.BITab_runtype == BITableauRunType.Instance_new)
                    {
                        ResultURL = url + "/save_metrics_view/sessions/" + Tabbootstrapsession;
                        url = url + "/bootstrapSession/sessions/" + Tabbootstrapsession;
                    }
                    else
                    {
                        url = url + "/sessions/" + Tabbootstrapsession + "/commands/tabsrv/ensure-layout-for-sheet";
                    }
                }

            }
            else if (this.Model.Model_type == BIModelType.TableauPage)
            {
                // A TableauPage is parsed exactly as a view. Its page name fills the workbook slot
                // of the URL.
                if (!string.IsNullOrEmpty(this.Model.tableau_content_url))
                {
                    string pageName = string.Empty;
                    var pagesheet = this.Model.tableau_content_url.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
                    if (pagesheet.Length > 1)
                    {
                        pageName = pagesheet[1].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault().TrimEnd('/').TrimEnd('\\');
                        try
                        {
                            var ViewNameFromcontent_url = pagesheet[1].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault().TrimEnd('/').TrimEnd('\\');
                            var ViewNameFromcontent_urlSplit = ViewNameFromcontent_url.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                            if (ViewNameFromcontent_urlSplit.Length > 1)
                            {
                                customizedViewName = ViewNameFromcontent_urlSplit.LastOrDefault();
                            }
                            else
                            {
                                bool useContentUrlSplit = false;
                                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauUseViewNameFromPath"].ToString(), out useContentUrlSplit);
                                if (useContentUrlSplit)
                                    ViewName = (ViewNameFromcontent_urlSplit.FirstOrDefault());
                            }
                        }
                        catch
                        {
                            ViewName = this.Model.PageName;
                        }
                    }
                    else
                    {
                        pageName = pagesheet[0].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault().TrimEnd('/').TrimEnd('\\');
                        try
                        {
                            var ViewNameFromcontent_url = pagesheet[0].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault().TrimEnd('/').TrimEnd('\\');
                            var ViewNameFromcontent_urlSplit = ViewNameFromcontent_url.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                            if (ViewNameFromcontent_urlSplit.Length > 1)
                            {
                                customizedViewName = ViewNameFromcontent_urlSplit.LastOrDefault();
                            }
                            else
                            {
                                bool useContentUrlSplit = false;
                                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauUseViewNameFromPath"].ToString(), out useContentUrlSplit);
                                if (useContentUrlSplit)
                                    ViewName = (ViewNameFromcontent_urlSplit.FirstOrDefault());
                            }
                        }
                        catch
                        {
                            ViewName = this.Model.PageName;
                        }

                    }
                    if (!string.IsNullOrEmpty(BIModel.Bi_namespace))
                    {
                        string ws = BIModel.Bi_namespace_display;
                        if (ws.ToUpper().Trim() == "DEFAULT") ws = string.Empty;
                        if (!string.IsNullOrEmpty(ws))
                            url = url + "t/" + ws + "/w/" + pageName + "/v/" + ViewName;
                        else
                            url = url + "w/" + pageName + "/v/" + ViewName;
                    }
                    else
                        url = url + "w/" + pageName + "/v/" + ViewName;
                }
                // Unlike the view branch, these suffixes are added even with an empty content URL,
                // so they then hang straight off ".../vizql/".
                DevURL = url + "/performPostLoadOperations/sessions/" + Tabbootstrapsession;
                CustomViewUrl = url + "/get_customized_views/sessions/" + Tabbootstrapsession;
                if (this.Model.BITab_runtype == BITableauRunType.Instance_New_Sheet || this.Model.BITab_runtype == BITableauRunType.Instance_new)
                {
                    ResultURL = url + "/save_metrics_view/sessions/" + Tabbootstrapsession;
                    url = url + "/bootstrapSession/sessions/" + Tabbootstrapsession;
                }
                else
                {
                    url = url + "/sessions/" + Tabbootstrapsession + "/commands/tabsrv/ensure-layout-for-sheet";
                }
            }
            // tabId is the Tab_Name of the TableauView in this user's tree whose content URL
            // equals the model's own. The user is found by mapping and ActualUserName.
            var tabId = string.Empty;
            try
            {
                var bIModelCollection = TreeModelData.Instance.GetUserCollection(BIModel.Mapping);
                var BImodel = bIModelCollection.Where(u => u.ActualUserName == BIModel.ActualUserName).FirstOrDefault();
                // FindItem is given Children as the way to descend, and the result is filtered to
                // TableauView nodes with a matching content URL.
                var bIModelCollection_cp = BImodel.Children.FindItem<BIModel>(p => p.Children)
                                        .Where(p => p.ModelType == BIModelType.TableauView
                                         && p.tableau_content_url.Equals(Model.tableau_content_url));

                var bimodel = bIModelCollection_cp.FirstOrDefault();
                tabId = bimodel.Tab_Name;
            }
            catch { }
            // A lookup that throws or finds nothing, or a blank Tab_Name, falls back to the page
            // name.
            if (string.IsNullOrEmpty(tabId))
                tabId = this.Model.PageName;
            // Info_CommonNew is the request body. Only sheet_id is URL-encoded; customizedViewName
            // is added as is, followed by "&".
            string Info_CommonNew = "sheet_id=" + System.Web.HttpUtility.UrlEncode(tabId);
            if (!string.IsNullOrEmpty(customizedViewName))
            {
                Info_CommonNew = Info_CommonNew + "&customizedViewName=" + customizedViewName + "&";
            }

            // Only the new-instance run types send showParams, a JSON-like object of boolean flags
            // built from the model's parameters.
            if (this.Model.BITab_runtype == BITableauRunType.Instance_new || this.Model.BITab_runtype == BITableauRunType.Instance_New_Sheet)
            {
                var BootstrapParameterLst = string.Empty;
                // The parameters are URL-decoded first and then split into name=value pairs on
                // "&".
                var paramList = HttpUtility.UrlDecode(Model.Parameters).Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                var NewParaDelimits = new string[] { Environment.NewLine, "," };
                // StressBootStrapParams is a comma- or newline-separated list of names that are
                // allowed through. It is compared in upper case.
                var existParams = ConfigSharedData.Instance.ConfigSettings["StressBootStrapParams"].ToString().ToUpper().Trim().Split(NewParaDelimits, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in paramList)
                {
                    // Pairs without a value are skipped. A leading or trailing ':' is trimmed from
                    // the name before the comparison and in the output.
                    var items = item.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (items.Length <= 0) continue;
                    if (existParams.Select(r => r.ToUpper().Trim()).ToList().Contains(items[0].Trim(':').ToUpper().Trim()) && items.Length > 1)
                    {
                        // Only Y, YES or TRUE in any case give true; any other value gives false.
                        // "Region=Yes&:refresh=no" with the list "REGION,REFRESH" gives {"Region"
                        // : true,"refresh" : false}.
                        if (items[1].Trim().ToUpper() == "Y"
                            || items[1].Trim().ToUpper() == "YES"
                            || items[1].Trim().ToUpper() == "TRUE")
                            BootstrapParameterLst += "\"" + items[0].Trim(':') + "\" : true,";
                        else
                            BootstrapParameterLst += "\"" + items[0].Trim(':') + "\" : false,";
                    }
                }
                // Removes the trailing comma; with no matching names the result is showParams={}.
                BootstrapParameterLst = BootstrapParameterLst.Trim(',');
                Info_CommonNew += "&showParams={" + BootstrapParameterLst + "}";
            }
            {
                // The parent sheet and target view go to every download call below along with the
                // URL.
                var EnterpriseInfo = new Dictionary<string, string>();
                EnterpriseInfo.Add("Parent", Tabparentsheet);
                EnterpriseInfo.Add("Target", ViewName);

                {
                    try
                    {

                        web_model = new WebResponseModel();

                        web_model.Url = url;
                        web_model.StartTime = DateTime.Now;
                        // The label tells bootstrap runs apart from tab changes in the recorded
                        // responses.
                        if (this.Model.BITab_runtype == BITableauRunType.Instance_New_Sheet || this.Model.BITab_runtype == BITableauRunType.Instance_new)
                            web_model.RequestType = "BootStrap Request";
                        else
                            web_model.RequestType = "Tab Change";
                        web_model.Parameters = Info_CommonNew;
                        double ignore_time = 0;
                        // The main request is a POST of Info_CommonNew. ignore_time comes back by
                        // ref and is later added to the recorded times.
                        byte[] re = TableauServiceContext.Instance.DownloadFileBytesTableau(url, BIModel.Additional_cookie, BIModel, Info_CommonNew, Model.Settings.TimeOut, "POST", this.Model.BITab_runtype, EnterpriseInfo, ref ignore_time);
                        web_model.EndTime = DateTime.Now;

                        bool isDontRemove_BootStrap = true;
                        // bool.TryParse sets its output to false when it fails, so the initial
                        // true has no effect. An unparseable ExcludeIgnoreTimeForBootstrap
                        // therefore records the ignore time; only an explicit true records zero.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ExcludeIgnoreTimeForBootstrap"].ToString(), out isDontRemove_BootStrap);
                        if (!isDontRemove_BootStrap)
                            web_model.Ignore_time = ignore_time;
                        else
                            web_model.Ignore_time = 0;

                        webresponse_col.Add(web_model);
                        // DelayOffSet gets the ignore time whatever the setting above says.
                        // Convert.ToInt32 rounds it to the nearest whole number.
                        DelayOffSet = DelayOffSet + Convert.ToInt32(ignore_time);
                        // Only the Instance_bootstrap run type keeps the raw response bytes in
                        // ResultData.
                        if (this.Model.BITab_runtype == BITableauRunType.Instance_bootstrap)
                            ResultData = re;
                        // The custom-views GET has its own catch, so its failure does not stop the
                        // layout parsing below.
                        try
                        {
                            // Here sheet_id is the page name, not the tabId used in the main body.
                            CustomViewUrl = CustomViewUrl + "?sheet_id=" + System.Web.HttpUtility.UrlEncode(this.Model.PageName);
                            web_model = new WebResponseModel();
                            web_model.Url = CustomViewUrl;
                            web_model.StartTime = DateTime.Now;
                            web_model.RequestType = "Custom Views";
                            web_model.Parameters = Info_CommonNew;
                            double custom_time = 0;
                            TableauServiceContext.Instance.DownloadFileBytesTableau(CustomViewUrl, BIModel.Additional_cookie, BIModel, Info_CommonNew, Model.Settings.TimeOut, "GET", this.Model.BITab_runtype, EnterpriseInfo, ref custom_time);
                            web_model.EndTime = DateTime.Now;
                            web_model.Ignore_time = custom_time;
                            webresponse_col.Add(web_model);

                            DelayOffSet = DelayOffSet + Convert.ToInt32(custom_time);
                        }
                        catch { }

                        // A null response becomes an empty string. IndexOf then returns -1 and
                        // Substring throws, so the outer catch skips the rest of the block.
                        var result = re != null ? Encoding.UTF8.GetString(re) : string.Empty;

                        int start = result.IndexOf('{');
                        var response = result.Substring(start);
                        if (this.Model.BITab_runtype == BITableauRunType.Instance_new || this.Model.BITab_runtype == BITableauRunType.Instance_New_Sheet)
                        {
                            // For bootstrap responses the text is cut before "secondaryInfo".
                            // "12;{"layoutId":"L1"}4;{"secondaryInfo"..." becomes
                            // "{"layoutId":"L1"}4;{"", and the last-brace cut below leaves
                            // {"layoutId":"L1"}.
                            int end = response.IndexOf("secondaryInfo");
                            response = response.Substring(0, end);
                        }

                        // Keeps text up to and including the last closing brace, which drops any
                        // trailing non-JSON.
                        int start1 = response.LastIndexOf('}');
                        response = response.Substring(0, start1 + 1);

                        // The error handler marks each deserialization error as handled, so
                        // Json.NET goes on past it and does not throw.
                        JsonSerializerSettings passingVariableForJsonSettings = new JsonSerializerSettings()
                        {
                            Error = (object se, Newtonsoft.Json.Serialization.ErrorEventArgs ev) =>
                            {
                                ev.ErrorContext.Handled = true;
                            },
                        };

                        var obj = Newtonsoft.Json.JsonConvert.DeserializeObject(response, passingVariableForJsonSettings);
                        // The cast needs a JSON object; anything else throws and is caught by the
                        // outer catch.
                        var jobject = (Newtonsoft.Json.Linq.JObject)obj;
                        Newtonsoft.Json.Linq.JProperty foundobj = null;
                        string layoutId = string.Empty;
                        if (this.Model.BITab_runtype == BITableauRunType.Instance_new || this.Model.BITab_runtype == BITableauRunType.Instance_New_Sheet)
                        {
                            // Bootstrap responses carry layoutId as a top-level property, matched
                            // without regard to case.
                            foreach (var item in jobject.Properties())
                            {
                                if (item.Name.ToUpper() == "LAYOUTID")
                                {
                                    layoutId = item.Value.ToString();
                                    break;
                                }
                            }

                        }
                        else
                        {

                            // Tab-change responses are searched for a top-level sheetLayoutInfo.
                            // Failing that, FindPropertyTabChange is asked about each property,
                            // and the first result that is not null is used.
                            foreach (var item in jobject.Properties())
                            {
                                if (item.Name.ToUpper() == "SHEETLAYOUTINFO")
                                {
                                    foundobj = item;
                                    break;
                                }
                                else
                                {
                                    foundobj = TableauServiceContext.Instance.FindPropertyTabChange(item);
                                    if (foundobj != null)
                                        break;
                                }
                            }


                            if (foundobj != null && foundobj is Newtonsoft.Json.Linq.JProperty)
                            {
                                // A JProperty has one child, its value, which is cast to an object
                                // and searched for the first layoutId.
                                Newtonsoft.Json.Linq.JEnumerable<Newtonsoft.Json.Linq.JToken> worksheetinfo = ((Newtonsoft.Json.Linq.JProperty)foundobj).Children();
                                foreach (Newtonsoft.Json.Linq.JToken item in worksheetinfo)
                                {
                                    if (item != null)
                                    {
                                        var jobject1 = (Newtonsoft.Json.Linq.JObject)item;
                                        foreach (Newtonsoft.Json.Linq.JProperty item1 in jobject1.Properties())
                                        {
                                            if (item1 != null)
                                            {
                                                if (item1.Name.ToUpper() == "LAYOUTID")
                                                {
                                                    layoutId = item1.Value.ToString();
                                                    break;
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        // Without a layout id no post-load request is sent or recorded.
                        if (!string.IsNullOrEmpty(layoutId))
                        {

                            // For layout "L1" the URL becomes
                            // ".../performPostLoadOperations/sessions/{session}/layouts/L1?sheet_id={page}".
                            DevURL = DevURL + "/layouts/" + layoutId + "?sheet_id=" + System.Web.HttpUtility.UrlEncode(this.Model.PageName);
                            web_model = new WebResponseModel();
                            web_model.Url = DevURL;
                            web_model.StartTime = DateTime.Now;
                            web_model.RequestType = "PostLoad";
                            web_model.Parameters = Info_CommonNew;
                            double ignore_time1 = 0;
                            TableauServiceContext.Instance.DownloadFileBytesTableau(DevURL, BIModel.Additional_cookie, BIModel, Info_CommonNew, Model.Settings.TimeOut, "GET", this.Model.BITab_runtype, EnterpriseInfo, ref ignore_time1);
                            DelayOffSet = DelayOffSet + Convert.ToInt32(ignore_time1);
                            web_model.EndTime = DateTime.Now;
                            web_model.Ignore_time = ignore_time1;
                            webresponse_col.Add(web_model);
                        }
                    }
                    catch { }


                    {
                        {
                            {
                                // Metrics are downloaded only for Instance_new, not for
                                // Instance_New_Sheet, and this runs even when the requests above
                                // failed.
                                if (this.Model.BITab_runtype == BITableauRunType.Instance_new)
                                {
                                    // The whole metrics step is timed by wall clock. The finally
                                    // block adds that time to DelayOffSet even when the download
                                    // throws.
                                    DateTime metricstartime = DateTime.Now;

                                    try
                                    {
                                        byte[] res = null;
                                        try
                                        {

                                            // The result is stored in MetricsData right away, so a
                                            // failed conversion below leaves the raw bytes there.
                                            // A download that throws leaves MetricsData unchanged.
                                            var result1 = TableauServiceContext.Instance.DownloadMetricsTableau(ResultURL, BIModel.Additional_cookie, BIModel, Model.Settings.TimeOut, Model.tableau_content_url, false, Model.Parameters);
                                            res = result1;
                                            MetricsData = res;

                                            if (MetricsData != null && MetricsData.Length > 0)
                                            {
                                                DataTable objDT = new DataTable();
                                                int sheetIndex = 0;
                                                try
                                                {
                                                    // The bytes are read as CSV (sheet 0, with the flags
                                                    // given here) into a DataTable. That table is
                                                    // serialized to JSON and stored as UTF-16 text.
                                                    objDT = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(MetricsData, sheetIndex, true, false, ".csv");
                                                    var json = JsonConvert.SerializeObject(objDT);
                                                    MetricsData = Encoding.Unicode.GetBytes(json);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Logger4Net.WriteException(ex);
                                                }

                                            }

                                        }
                                        catch
                                        {

                                        }
                                    }
                                    finally
                                    {
                                        DateTime metricsoftime = DateTime.Now;
                                        DelayOffSet = DelayOffSet + Convert.ToInt32((metricsoftime - metricstartime).TotalMilliseconds);
                                    }
                                }
                                else
                                {
                                    // Other run types store the JSON of the whole response
                                    // collection as UTF-16. This includes any entries the caller
                                    // added before this call.
                                    var json = JsonConvert.SerializeObject(webresponse_col);
                                    MetricsData = Encoding.Unicode.GetBytes(json);
                                }
                            }
                        }
                    }
                }
            }
        }




    }
}
