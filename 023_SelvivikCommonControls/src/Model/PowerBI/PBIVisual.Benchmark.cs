/*
 * Runs the benchmark of a Power BI visual and fetches its filters. Benchmark picks the browser,
 * gets an API token when the page exports through the API, and fixes a start-time epoch. It then
 * goes through the dispatcher to copy connection details from page, report and workspace, build
 * the debug settings and run the export-and-compare command, and finally sets BenchmarkUpdate from
 * the outcome. GetAllFilters and GetFilters_New build a filters request or a filter-expression DMV
 * query and send it through the page browser or the API browser. GetFilters queries filter names
 * and tables from MDSCHEMA_FILTERS, keeps the filters only when there are at most 200, orders them
 * by table name, and asks the user before going on when more than one has no table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Korzh.EasyQuery.ModelEditor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIVisual
    {
        /// <summary>
        /// IsSearch true skips the start-time step. IsPBIStress true swaps in the caller's
        /// browserControl, marks the settings as a stress run, and clears Temp_data instead of
        /// composing a result message.
        /// </summary>
        public async override Task Benchmark(bool Isdragged, bool IsSearch, bool IsPBIStress = false, EdgeBrowserControl browserControl = null, string pageNames = null)
        {
            // The page's browser is awaited in every case. For a stress run it is then replaced by
            // the passed control.
            BrowserControl = await Parent.GetBrowser();
            if (IsPBIStress)
            {
                BrowserControl = browserControl;
            }
            if (Parent.ExportUsingAPI == true)
            {
                // The token request sends the XML of the first element whose local name is Result,
                // so any namespace prefix matches. XmlContent must contain such an element, or
                // ToString on the null match throws.
                XDocument doc = XDocument.Parse(Parent.XmlContent);
                var Report_Root_Content = doc.Descendants().Where(x => x.Name.LocalName == "Result").FirstOrDefault().ToString();

                // The token is kept in response, and the filter methods later read
                // response.AccessToken for their authorization headers.
                response = await Parent.GetToken(Parent.ClientID, Parent.Client_Secret, Report_Root_Content, "https://analysis.windows.net/powerbi/api/.default");
            }
            if (IsSearch != true)
            {
                PBIReport report = null;
                if (Parent != null)
                {
                    report = (PBIReport)Parent.Parent;
                }
                // Parent must be set by this point, since report is used at once.
                Run_Datacount = report.Data_Count;
                PBIVisual VisualObj = null;
                // The test case name and id come from the grandparent of the visual selected in
                // the viewer, or of this visual when the selection is something else.
                if (BIViewerData.Instance.BISelectedItem is PBIVisual)
                {
                    VisualObj = (PBIVisual)BIViewerData.Instance.BISelectedItem;
                }
                else
                {
                    VisualObj = this;
                }

                // On a report with more than one visual, an epoch already stored in VisualData is
                // reused, so the visuals share one start time.
                if (report.Visuals_Count > 1 && VisualData.Pbi_Benchmark_Start_Time_Epoch != null)
                {
                    Now_time = Convert.ToDouble(VisualData.Pbi_Benchmark_Start_Time_Epoch);
                }
                else if (StartTime != null && VisualObj.Parent != null && VisualObj.Parent.Parent != null)
                {
                    if (Parent.Parent.Get_PBI_Epoch_Start_Time == 0 && IsStartingTimeSentToApiCalled == false)
                    {
                        dynamic requestBody = new
                        {
                            Test_Case_name = VisualObj.Parent.Parent.Name,
                            Test_Case_Id = VisualObj.Parent.Parent.Test_CaseId,
                            Bm_Or_Run = "Benchmark",
                            UI_Vis_Load_Time = 1000.ToString()
                        };
                        var requestBodyJson = JsonConvert.SerializeObject(requestBody);

                        // Encoding.ASCII turns any non-ASCII character of the test case name into
                        // '?' in these bytes.
                        byte[] data = Encoding.ASCII.GetBytes(requestBodyJson);
                        VisualObj.Parent.Parent.VisualData = data;
                        DateTime after = DateTime.UtcNow;
                        // Polls with no pause until StartTime is no longer the literal text
                        // "null". Nothing in the loop itself changes StartTime, and the calling
                        // thread is held for the whole wait.
                        while (StartTime == "null")
                        {
                            // After every 60 seconds of waiting, the user is asked whether to keep
                            // waiting.
                            if (DateTime.UtcNow.Subtract(after).TotalSeconds > 60)
                            {
                                MessageBoxResult Message_Result = SelviVik.Resources.BI.MessageBoxControl.Show(
                                text: GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV238").ToString(),
                                caption: GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xW106").ToString(),
                                buttons: "Yes,No",
                                icon: "Question"
                                );
                                /*
                                 * Condition added for Apps workspaceName parameter.
                                 * */
                                if (string.IsNullOrEmpty(Settings.AppName))
                                {
                                    // No ends the benchmark only when Settings.AppName is empty:
                                    // the main window is shown with a message and the method
                                    // returns before anything is exported. On Yes, or when AppName
                                    // is set, the 60-second clock restarts.
                                    if (Message_Result == MessageBoxResult.No)
                                    {
                                        Selvivik.Common.WindowPositionSize.SetMainWindowVisibility(Visibility.Visible, true, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xW104").ToString());
                                        return;
                                    }
                                }
                                after = DateTime.UtcNow;
                            }
                        }
                        Parent.Parent.Get_PBI_Epoch_Start_Time = Convert.ToInt64(StartTime);
                        Now_time = Convert.ToDouble(StartTime);
                    }
                }
                else
                {
                    // Without a StartTime, or with a visual that is not under a page and report,
                    // the epoch is 0.
                    Now_time = 0;
                }
                VisualData.Pbi_Benchmark_Start_Time_Epoch = Now_time;
            }


            // The task's body goes straight through Dispatcher.Invoke, so all the setup and the
            // export itself run on the visual's dispatcher thread. The worker thread only waits
            // for it.
            await Task.Factory.StartNew(() =>
            {
                // Resolved again inside the task, with the same need for Parent to be set.
                PBIReport report = null;
                if (Parent != null)
                {
                    report = (PBIReport)Parent.Parent;
                }
                Dispatcher.Invoke(() =>
                {
                    // Connection details are copied from the page (Parent) and the workspace
                    // (report.Parent) onto the visual, so the export command finds them on the
                    // object it is given.
                    Type = "VISUAL";
                    IsBmExecuted = true;
                    this.IsAvoidPBIGateway = report.IsAvoidGateway;
                    this.DatasetId = report.Parent.DatasetId;
                    this.clientId = Parent.ClientID;
                    this.reportGroupId = this.Parent.WorkSpace_Id;
                    this.gateway = report.Parent.Gateway;
                    this.Direct_Queries = report.Parent.Direct_Queries;
                    this.Encyrpt_Password = report.Parent.Encyrpt_Password;
                    this.message = this.message.ToString();
                    this.key = Parent.Key;
                    this.Token_Type = Parent.Token_Type;
                    this.Database = Parent.Database;
                    this.Server = Parent.Server;
                    // Running is set before the command. The message checks after ExecutePerform
                    // read whatever status the command leaves.
                    this.TResponseStatus = TestCommandStatus.Running;
                    ETLTestCaseDebugSettings setting = new ETLTestCaseDebugSettings();
                    setting.PerformanceTestByCount = false;

                    // The row limit is Settings.CompareRowsCount when positive, else the
                    // MaxRowsCount config value, and 0 if that does not parse. For example, 0 and
                    // "5000" give MaxValuesCompared 5000, and 2500.6 rounds to 2501.
                    double compareRowsCount = Settings.CompareRowsCount;
                    if (compareRowsCount <= 0)
                    {
                        double.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out compareRowsCount);
                    }

                    setting.PerformanceIterations = 1;
                    setting.ValueUnit = "rows";
                    setting.MaxValuesCompared = (long)Math.Round(compareRowsCount);
                    setting.MaxDiffCountPerRecord = 0;
                    // Duplicate keys keep their first row, and nulls are compared rather than
                    // skipped.
                    setting.DupHandling = NullAndDuplicateHandlingOptions.KeepFirst;
                    setting.NullHandling = NullAndDuplicateHandlingOptions.Compare;
                    setting.DebugMode = 0;
                    setting.Settings = this.Settings;
                    setting.ETLExecutionMode = (ETLExecutionModeOptions)1;
                    setting.OneRecordPerThread = false;
                    setting.SchemaChangeOption = 0;
                    this.Debugs = setting;
                    // Benchmark mode: not a run, and files are not downloaded for every visual.
                    this.Settings.PowerBISettings.IsRunMode = false;
                    this.Settings.PowerBISettings.IsDownloadFilesForAllVisuals = false;
                    // Rules are renumbered 0, 1, 2… in their current order into a new collection.
                    // Its dirty state is reset after the indexes are written and before it
                    // replaces Rule_Collection.
                    VisualDataRulesCollection ruleCollection = new VisualDataRulesCollection();
                    int ruleIndex = 0;
                    foreach (VisualDataRule rule in this.Rule_Collection)
                    {
                        rule.RuleIndex = ruleIndex;
                        ruleIndex++;
                        ruleCollection.Add(rule);
                    }
                    this.IsDragged = Isdragged;
                    this.IsSearch = IsSearch;
                    ruleCollection.ResetDirty();
                    this.Rule_Collection = ruleCollection;
                    this.Settings.CompareDataOption = 0;
                    this.Settings.PowerBISettings.UIViewerTimeSettings.Set_VisualType(this.VisualType);

                    if (IsPBIStress)
                    {
                        this.Settings.PowerBISettings.IsStress = true;
                        report.AvoidPBIGateway = IsAvoidPBIGateway;
                    }

                    VisualDataCompareResult compRes = new VisualDataCompareResult();
                    TestExecution.TestExecution tExec = new TestExecution.TestExecution();
                    // The report's cancellation token lets a cancel stop the export, which is
                    // reported below as the Cancelled status.
                    tExec.SetCancellationToken(Parent.Parent.CancellationToken);
                    // ToExcel is set only for the duration of ExecutePerform and cleared right
                    // after it.
                    VisualData.ToExcel = PBIGatewayHelper.Instance.GetAbsPower(Thread.CurrentThread.CurrentUICulture.LCID, Parent.Database, Parent.Server);
                    // The command runs on this visual with session_id. Its result must be a
                    // VisualDataCompareResult, or the cast throws.
                    compRes = (VisualDataCompareResult)tExec.ExecutePerform(ETLCommandCodes.PBIExportvisualData, this, session_id);
                    VisualData.ToExcel = null;
                    Session_Id = session_id;
                    if (IsPBIStress)
                    {
                        VisualData.Temp_data = null;
                    }
                    else
                    {
                        // Outside stress runs, the status threads and the timer are stopped before
                        // the message is composed.
                        RestAPIFactory.LoadMessageThread();
                        this.powerbitimer = null;
                        RestAPIFactory.StopThread_powerbidetailedstatus();
                        // Later checks overwrite earlier ones. A Success or Failed message is
                        // replaced by Message when AccessAPI is false, and Cancelled overrides
                        // everything. For example, AccessAPI false with Cancelled gives the
                        // cancelled message.
                        string compareResult = string.Empty;
                        if (TResponseStatus == TestCommandStatus.Success)
                        {
                            compareResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        }
                        if (TResponseStatus == TestCommandStatus.Failed)
                        {
                            compareResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV219").ToString();
                        }
                        if (compRes.AccessAPI == false)
                        {
                            compareResult = Message;
                        }
                        if (TResponseStatus == TestCommandStatus.Cancelled)
                        {
                            compareResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV228").ToString();
                        }
                        // If no check matched, this is just "/ ".
                        BenchmarkUpdate = "/ " + compareResult;
                    }
                });
            });
        }


        /// <summary>
        /// Builds the filters request for the report and sends it through the page browser or, for
        /// API export, through the REST call with a token or API key.
        /// </summary>
        public async override Task GetAllFilters()
        {
            PBIReport report = (PBIReport)Parent.Parent;

            PBIWorkspace workspace = (PBIWorkspace)report.Parent;
            string filters_script = string.Empty;
            string filtersApi = "/report/filters";
            // A personal workspace uses the shorter "/filters" path instead of "/report/filters".
            if (workspace.IsPersonal == true)
            {
                filtersApi = "/filters";
            }

            string BrowserUrl = string.Empty;
            // With API export the browser steps are skipped and BrowserUrl stays empty.
            if (Parent.ExportUsingAPI)
            {
            }
            else
            {
                try
                {
                    BrowserControl = await Parent.GetBrowser();
                    string currentURL = await BrowserControl.Dispatcher.InvokeAsync(()=> BrowserControl.GetUrl());
                    // The browser navigates only when its current URL is non-empty and does not
                    // contain the page URL. The report is loaded if not yet loaded, then there is
                    // a 2-second pause before the URL is read.
                    if (!string.IsNullOrEmpty(currentURL) && !currentURL.Contains(Parent.Url))
                    {
                        await Parent.NavigateUrlSync(BrowserControl);
                    }
                    if (!(Parent.Parent as PBIReport).Is_Loaded)
                    {
                        bool Is_Reload = await Parent.LoadPBIReportInBrowser(BrowserControl);
                    }
                    await Task.Delay(2000);
                    BrowserUrl = Parent.GetUrl(BrowserControl);
                    if (!string.IsNullOrEmpty(BrowserUrl))
                    {
                        // Each of the four path segments becomes "/pages". For example,
                        // ".../reports/abc" becomes ".../pages/abc".
                        BrowserUrl = BrowserUrl.Replace("/documents", "/pages");
                        BrowserUrl = BrowserUrl.Replace("/documentcollections", "/pages");
                        BrowserUrl = BrowserUrl.Replace("/datasets", "/pages");
                        BrowserUrl = BrowserUrl.Replace("/reports", "/pages");
                    }
                    else
                    {
                        // If the URL is still empty, one retry follows after 5 seconds, and this
                        // pass also removes "/view".
                        await Task.Delay(5000);
                        BrowserUrl = Parent.GetUrl(BrowserControl);
                        if (!string.IsNullOrEmpty(BrowserUrl))
                        {
                            BrowserUrl = BrowserUrl.Replace("/documents", "/pages");
                            BrowserUrl = BrowserUrl.Replace("/documentcollections", "/pages");
                            BrowserUrl = BrowserUrl.Replace("/datasets", "/pages");
                            BrowserUrl = BrowserUrl.Replace("/reports", "/pages");
                            BrowserUrl = BrowserUrl.Replace("/view", "");
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorConstants ErrorCode = ERRORCODES.ErrorCodeCollection.GetError("0xRAG010");
                    SelviVik.Resources.BI.MessageBoxControl.Show(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV199").ToString() + Environment.NewLine + "BrowserException: " +
                        ex, caption: "Browser Exception");
                    // Any failure in the browser steps shows the exception, pauses 3 seconds, and
                    // ends the whole process with exit code 0.
                    await Task.Delay(3000);
                    Environment.Exit(0);

                    return;
                }
            }

            try
            {
                string posturl = Parent.ServerAddress + filtersApi;
                // This choice reads the visual's own ExportUsingAPI, while the browser step above
                // and the authorization below read the page's.
                if (this.ExportUsingAPI == true)
                {
                    if (workspace.IsPersonal == true)
                    {
                        posturl = "https://api.powerbi.com/v1.0/myorg" + filtersApi;
                    }
                    else
                    {
                        posturl = "https://api.powerbi.com/v1.0/myorg/admin/" + filtersApi;
                    }
                }
                else
                {
                    posturl = BrowserUrl + filtersApi;
                }

                dynamic requestBody = null;
                bool Use_API_Key = false;
                string authorization;
                // Browser requests carry no authorization. API requests compare the runtime
                // version with 4.8 to choose between a plain Bearer token and an API key.
                if (!Parent.ExportUsingAPI)
                {
                    authorization = "";
                }
                else
                {
                    Version NET48 = new Version(4, 8);
                    if (new Version(Environment.Version.ToString()) < NET48)
                    {
                        authorization = "Bearer " + response.AccessToken;
                    }
                    else
                    {
                        string report_id = Parent.Groups_Item_Value;
                        requestBody = new { Api_token = response.AccessToken, };
                        // An API key is requested for the report id in Groups_Item_Value. A
                        // non-empty token switches the scheme to "GenerateToken" and sets
                        // Use_API_Key; otherwise a Bearer token is used.
                        Payload APIKey = await Use_API_key(report_id, requestBody);
                        string str_APIKey = APIKey == null ? "" : APIKey.Token;
                        if (!string.IsNullOrEmpty(str_APIKey))
                        {
                            authorization = "GenerateToken " + str_APIKey;
                            Use_API_Key = true;
                        }
                        else
                        {
                            authorization = "Bearer " + response.AccessToken;
                        }
                    }
                }

                filters_script = Utils.BuildPowerBIScript(posturl, authorization, "");

                string filters_Details = string.Empty;
                // The browser is fetched again here for both modes, even though the API branch did
                // not fetch it above.
                BrowserControl = await Parent.GetBrowser();
                await BrowserControl.Dispatcher.InvokeAsync(async () =>
                {
                    if (!Parent.ExportUsingAPI)
                    {
                        filters_Details = BrowserControl.WaitAsync(filters_script);
                    }
                    else
                    {
                        if (Use_API_Key == true)
                        {
                            filters_Details = await BrowserControl.GetFromRestAPI_get(filters_script, DatasetId, Parent.GroupID, Parent.Client_Secret, requestBody);
                        }
                        else
                        {
                            // Without a key, the body carries tenant, client, decoded password,
                            // workspace, visual name and dataset. report_Id is Groups_Item_Value
                            // for a tree-file import and Parent.ID otherwise.
                            requestBody = new
                            {
                                Api_token = response.AccessToken,
                                tenantId = Parent.Tenant_Id,
                                clientId = clientId,
                                username = Parent.UserName,
                                PassWord = Encryption.DecodePassword(Parent.PassWord),
                                client_Secret = this.Parent.Client_Secret,
                                workSpace_Id = Parent.WorkSpace_Id,
                                report_Id = Parent.isTreeFileImport == true ? Parent.Groups_Item_Value : Parent.ID,
                                visual_ID = this.Name,
                                Dataset_Id = DatasetId
                            };
                            filters_Details = await BrowserControl.GetFromRestAPI_get(filters_script, DatasetId, Parent.GroupID, Parent.Client_Secret, requestBody);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Any failure while building or sending the request ends here, and the method
                // returns normally.
                ;
            }
        }

        public async override Task GetFilters_New()
        {
            PBIReport report = (PBIReport)Parent.Parent;
            PBIWorkspace workspace = (PBIWorkspace)report.Parent;

            string BrowserUrl = null;
            BrowserControl = await Parent.GetBrowser();
            // In API mode BrowserUrl stays null, so the later concatenation gives posturl
            // "/query".
            if (Parent.ExportUsingAPI)
            {
            }
            else
            {
                BrowserUrl = Parent.GetUrl(BrowserControl);
            }

            string authorization = "";
            if (this.ExportUsingAPI)
            {
                // With the visual's ExportUsingAPI set, both branches send "Bearer " plus the
                // token held in response. Otherwise authorization is empty.
                authorization = (new Version(Environment.Version.ToString()) < new Version(4, 8)) ? "Bearer " + response.AccessToken : "Bearer " + response.AccessToken;
            }

            // Single quotes in the visual name are doubled to keep the DMV string literal intact.
            // For example, Sales'24 becomes 'Sales''24', and a null name matches ''.
            string VisualFilter_Expression_DMV = @"SELECT FILTER_EXPRESSION from $System.MDSCHEMA_FILTERS where ITEM_NAME = '" + (Name ?? string.Empty).Replace("'", "''") + "'";

            string posturl = BrowserUrl + @"/query";
            
            ValidationExecutionInfo validationExecutionInfo = VisualData;
            validationExecutionInfo.This_BrowserControl = BrowserControl;
            validationExecutionInfo.This_posturl = posturl;
            validationExecutionInfo.Visual_Title = Visual_Title;
            validationExecutionInfo.Query = VisualFilter_Expression_DMV;
            validationExecutionInfo.Authorization = authorization;

            if (!Parent.ExportUsingAPI)
            {
                await BrowserControl.Dispatcher.InvokeAsync(() =>
                {
                    // bs and data are set on the EdgeBrowserControl type, not on one instance, and
                    // tell the control what kind of result is coming. The browser branch passes
                    // VisualData and the API branch passes validationExecutionInfo.
                    EdgeBrowserControl.bs = Browse_Type.PowerBIGetFilters;
                    EdgeBrowserControl.data = VisualData;
                    string VisualValue = BrowserControl.WaitAsync(Utils.GetPowerBIFilterQuery(posturl, VisualFilter_Expression_DMV, Visual_Title, "", authorization, ""));
                });
            }
            else
            {
                await FilterScript_Browser.Dispatcher.InvokeAsync(async () =>
                {
                    EdgeBrowserControl.bs = Browse_Type.PowerBIGetFilters;
                    EdgeBrowserControl.data = validationExecutionInfo;
                    string VisualValue = await FilterScript_Browser.GetPowerBIData_viaAPI(posturl, VisualFilter_Expression_DMV, Visual_Title, "", authorization);
                });
            }
        }

        public async override Task GetFilters()
        {
            // A visual with more than this many filters keeps none of them.
            int filterValueLimit = 200;
            PBIReport report = (PBIReport)Parent.Parent;
            PBIWorkspace workspace = (PBIWorkspace)report.Parent;

            string BrowserUrl = null;
            // Either mode takes the page's browser and its current URL.
            if (Parent.ExportUsingAPI)
            {
                BrowserControl = await Parent.GetBrowser();
                BrowserUrl = Parent.GetUrl(BrowserControl);
            }
            else
            {
                BrowserControl = await Parent.GetBrowser();
                BrowserUrl = Parent.GetUrl(BrowserControl);
            }

            string authorization = "";
            if (this.ExportUsingAPI)
            {
                authorization = (new Version(Environment.Version.ToString()) < new Version(4, 8)) ? "Bearer " + response.AccessToken : "Bearer " + response.AccessToken;
            }

            /*
             * Queary DMVs for fetching Filter name and Table from which filter is fetched
             * */
            string VisualFilter_DMV = @"SELECT FILTER_NAME, TABLE_ID, ITEM_NAME from $System.MDSCHEMA_FILTERS where ITEM_NAME = '" + (Name ?? string.Empty).Replace("'", "''") + "'";

            string posturl = BrowserUrl + @"/query";
            string result = null;

            ValidationExecutionInfo validationExecutionInfo = VisualData;
            validationExecutionInfo.This_BrowserControl = BrowserControl;
            validationExecutionInfo.This_posturl = posturl;
            validationExecutionInfo.Visual_Title = Visual_Title;
            validationExecutionInfo.Query = VisualFilter_DMV;
            validationExecutionInfo.Authorization = authorization;
            if (!Parent.ExportUsingAPI)
            {
                await BrowserControl.Dispatcher.InvokeAsync(() =>
                {
                    string filterWithoutTableName = VisualData.Filter;
                    if (string.IsNullOrEmpty(filterWithoutTableName))
                    {
                        filterWithoutTableName = "";
                    }

                    // Temp_data_2 is written with a local start time and then overwritten with the
                    // end time, so only the end stamp remains after the call.
                    VisualData.Temp_data_2 = Encoding.ASCII.GetBytes("StartTime:" + DateTime.Now.ToString());
                    result = BrowserControl.WaitAsync(Utils.GetPowerBIQuery(posturl, VisualFilter_DMV, Visual_Title, filterWithoutTableName, authorization, ""));
                    VisualData.Temp_data_2 = Encoding.ASCII.GetBytes("EndTime:" + DateTime.Now.ToString());

                    // An empty or null result restores the main window with a message and throws,
                    // so nothing below is parsed.
                    if (result == "" || result == null)
                    {
                        Selvivik.Common.WindowPositionSize.SetMainWindowVisibility(Visibility.Visible, true, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xRAG010").ToString(), GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xW107").ToString());
                        Selvivik.Common.WindowPositionSize.EnableMainWindow();
                        throw new Exception(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xRAG010").ToString());
                    }
                });
            }
            else
            {
                // The API path goes through FilterScript_Browser rather than the page browser.
                await FilterScript_Browser.Dispatcher.InvokeAsync(async () =>
                {
                    string filterWithoutTableName = VisualData.Filter;
                    if (string.IsNullOrEmpty(filterWithoutTableName))
                    {
                        filterWithoutTableName = "";
                    }
                    validationExecutionInfo.Query = VisualFilter_DMV;
                    VisualData.Temp_data_2 = Encoding.ASCII.GetBytes("StartTime before api call:" + DateTime.Now.ToString());
                    result = await FilterScript_Browser.GetPowerBIData_viaAPI(posturl, VisualFilter_DMV, Visual_Title, filterWithoutTableName, authorization);
                    VisualData.Temp_data_2 = Encoding.ASCII.GetBytes("EndTime after api call:" + DateTime.Now.ToString());

                    if (result == "" || result == null)
                    {
                        Selvivik.Common.WindowPositionSize.SetMainWindowVisibility(Visibility.Visible, true, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xRAG010").ToString(), GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xW107").ToString());
                        Selvivik.Common.WindowPositionSize.EnableMainWindow();
                        throw new Exception(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xRAG010").ToString());
                    }
                });
            }
            // The JSON is read into a PBIVisual only to get Filters_Count and Filters_Collection.
            var ResultJson = JsonConvert.DeserializeObject<PBIVisual>(result);

            // A page is flagged as having filters when any filter comes back, even when there are
            // too many to keep.
            if (ResultJson.Filters_Count > 0)
            {
                PBIPage PBIPageObj = Parent as PBIPage;

                if (PBIPageObj != null)
                {
                    PBIPageObj.IsFiltersPresent = true;
                }
            }

            int Filter_Values_Count = 0;
            ObservableCollection<PBIFilter> filters = new ObservableCollection<PBIFilter>();

            if (ResultJson.Filters_Count > 0)
            {
                PBIPage PBIPageObj = Parent as PBIPage;

                if (PBIPageObj != null)
                {
                    PBIPageObj.IsFiltersPresent = true;
                }
            }

            // Each filter keeps its name, its result table and its table name, and their row
            // counts are summed. For example, filters with 3 and 5 rows give Filter_Values_Count
            // 8.
            if (ResultJson.Filters_Count > 0 && ResultJson.Filters_Count <= filterValueLimit)
            {
                for (int index = 0; index < ResultJson.Filters_Count; index++)
                {
                    PBIFilter filterobj = new PBIFilter(ResultJson.Filters_Collection[index].Filter_Name,
                                                            ResultJson.Filters_Collection[index].Query_Results, ResultJson.Filters_Collection[index].Table_Name);
                    filters.Add(filterobj);

                    Filter_Values_Count = Filter_Values_Count + ResultJson.Filters_Collection[index].Query_Results.Rows.Count;
                }
            }

            if (ResultJson.Filters_Count > filterValueLimit)
            {
                filters.Clear();
            }

            // Over the limit, Filters_Count is capped at 200, the collection is empty and
            // Filter_Values_Count stays 0. For example, 250 filters give Filters_Count 200 and no
            // filters.
            if (ResultJson.Filters_Count <= filterValueLimit)
            {
                Filters_Count = ResultJson.Filters_Count;
                Filters_Collection = filters;
            }
            else
            {
                Filters_Count = filterValueLimit;
                Filters_Collection = new ObservableCollection<PBIFilter>();
            }

            VisualData.Filter_Values_Count = Filter_Values_Count;

            int NoMatchFilters = 0;
            int FiltersToCheck = Filters_Collection.Count;

            // Filters with no table are moved to the end, with their FilterData sorted by its
            // FILTER_NAME column, which must exist. Stepping index back and shrinking
            // FiltersToCheck keeps the moved items from being checked again. For example, [A(no
            // table), B(t1)] becomes [A, B, A], then [B, A], and the loop ends after B.
            for (int index = 0; index < FiltersToCheck; index++)
            {
                if (string.IsNullOrEmpty(Filters_Collection[index].FilterTableName))
                {
                    NoMatchFilters = NoMatchFilters + 1;
                    DataView view = Filters_Collection[index].FilterData.Copy().DefaultView;
                    view.Sort = "FILTER_NAME ASC";
                    Filters_Collection[index].FilterData = view.ToTable();

                    Filters_Collection.Add(Filters_Collection[index]);
                    Filters_Collection.RemoveAt(index);
                    index = index - 1;
                    FiltersToCheck = FiltersToCheck - 1;
                }
            }

            // The whole list is then sorted stably by table name and placed into a new collection.
            List<PBIFilter> FiltersSortedAlphabeticallyList = Filters_Collection.ToList();
            FiltersSortedAlphabeticallyList = FiltersSortedAlphabeticallyList.OrderBy(o => o.FilterTableName).ToList();

            Filters_Collection = new ObservableCollection<PBIFilter>();

            Filters_Collection.AddRange(FiltersSortedAlphabeticallyList);

            // Only two or more filters without a table trigger the question. On No, the execution
            // is cancelled, on the WindowPositionSize dispatcher when its instance exists.
            if (NoMatchFilters > 1)
            {
                var Message_Result = SelviVik.Resources.BI.MessageBoxControl.Show(
                                                text: Visual_Title + " View has " + NoMatchFilters.ToString() + " No Match Filters, it is not possible to narrow it down to a table, Need to proceed Anyway? ",
                                                caption: GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xW106").ToString(),
                                                buttons: "Yes,No",
                                                icon: "Question"
                                                );



                if (Message_Result == MessageBoxResult.Yes)
                {
                }
                else
                {
                    if (Selvivik.Resources.BI.WindowPositionSize.Instance != null)
                    {
                        Selvivik.Resources.BI.WindowPositionSize.Instance.Dispatcher.Invoke(() =>
                        {
                            Selvivik.Resources.BI.WindowPositionSize.ExecutionCanceled();
                            return;
                        });
                    }
                    else
                    {
                        Selvivik.Resources.BI.WindowPositionSize.ExecutionCanceled();
                        return;
                    }
                }
            }
        }
    }
}
