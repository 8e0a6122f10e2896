/*
 * Runs one benchmark pass of a Power BI report for the PBIReport partial class. It checks the
 * connection, optionally builds an effective identity for basic embedding, loads PDF and page
 * data, and runs the mandatory steps. It then gathers browser command rows for the selected pages
 * and sends them to a back end chosen from BIModel.SelectedBrowser. The returned dictionary is
 * read for an "Error" entry and for visual lists. Unless this is a stress run, a second round
 * exports visual data, either in one combined batch or page by page. A finally block clears the
 * session's browser pool and rolls child statuses up into final_status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Selvivik.Data;
using Selvivik.Controls.HeadlessBrowser.Pooling;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        //Actual execution logic
        #region "async Task Run(.....)"
        public async Task Run(List<string> pageNames, bool IsDragged, bool IsPBIStress, bool IsSearch = false)
        {
            string sessionId = string.Empty;

            // Both flags are reset before any work, so the outcome of this run starts as new,
            // unsaved state rather than carrying over from a previous run.
            IsSaved = false;
            Is_Settings_Changed = false;
            // A fresh GUID gives every run its own session id. The same id is passed to each
            // execution call and later keys the pool cleanup in the finally block.
            Guid guid = Guid.NewGuid();
            sessionId = guid.ToString();
            try
            {
                // InProgress is only a starting value. The finally block re-derives final_status
                // from the child results, and an InProgress child there yields PartialPass.
                final_status = RunStatus.InProgress;
                Message = String.Empty;
                BusyModel.SetBusyIndicator(true, "Benchmark Started...");

                // One service instance over BIModel is reused for the command schema, the per-page
                // command tables and every execution call in both rounds.
                PowerBiDataService PBIService = new PowerBiDataService(BIModel);

                // When the connection check fails, no commands are built or run. The finally block
                // still runs afterwards, so pool cleanup and the status roll-up happen on this
                // path too.
                bool flg = await Check_Connection();
                if (!flg)
                {
                    Message = "Failed to get token.";
                    final_status = RunStatus.Failed;
                    // ToList takes a snapshot, so the callbacks run over a fixed list of pages and
                    // then over a fixed list of each page's children.
                    Children.ToList().ForEach(cbt);
                    foreach (PBIPage item in Children)
                    {
                        item.Children.ToList().ForEach(cbu);
                    }
                    BusyModel.SetBusyIndicator(false);
                }
                else
                {
                    BusyModel.SetBusyIndicator(true, "Load Started...");

                    List<EffectiveIdentity> identities = new List<EffectiveIdentity>();

                    // An identity is built only for basic embedding and only when UsersList holds
                    // bytes. In every other case the identities list stays empty and is passed on
                    // as is.
                    if (BIModel.App_Type.Equals(PowerBiAppType.EmbedBasic) && UsersList != null && UsersList.Count() > 0)
                    {
                        // UsersList is decoded as UTF-8 text and parsed as JSON into the
                        // user-and-roles object before its fields are read.
                        UsersRoleList = JsonConvert.DeserializeObject<UserandRoles>(UTF8Encoding.UTF8.GetString(UsersList));
                        List<string> rolesTemp = new List<string>();
                        // Roles is a comma-separated string, and each part is trimmed. For
                        // example, "Admin, Viewer" gives ["Admin", "Viewer"]. If the whole string
                        // equals the placeholder "Choose Role(s)", no role is added and the
                        // identity gets an empty role list.
                        foreach (var item in UsersRoleList.Roles.Split(','))
                        {
                            if (!UsersRoleList.Roles.Equals("Choose Role(s)"))
                            {
                                rolesTemp.Add(item.Trim());
                            }
                        }
                        var username = UsersRoleList.UserName;
                        var roles = rolesTemp;
                        var datasets = new List<string>() { DatasetId };
                        // The identity is tied to a single-item dataset list holding DatasetId, so
                        // the list passed to GetPDf holds at most one identity.
                        var identity = new EffectiveIdentity(username, null, datasets, roles, null, null, null);

                        identities.Add(identity);
                    }
                    BusyModel.SetBusyIndicator(true, "Loading PDF...");
                    // GetPDf and GetPages are called in this order before filters are checked and
                    // before the mandatory steps run.
                    GetPDf(identities, false, pageNames);
                    BusyModel.SetBusyIndicator(true, "Loading Pages...");
                    GetPages(IsDragged, IsSearch);
                    BusyModel.SetBusyIndicator(true, "Loading...");
                    // q is true only when report filters are requested and FiltersData is null or
                    // empty. It is then passed as the second argument to Execute_Mandatory_Steps.
                    bool q = false;
                    if (Get_Report_Filters)
                    {
                        if (FiltersData == null || FiltersData.Length <= 0)
                        {
                            q = true;
                        }
                    }
                    Children.ToList().ForEach(cbv);
                    // PostMessage is assigned before any execution because the Edge and embedded
                    // CefSharp back ends receive PostCallBack as an argument.
                    PostCallBack = PostMessage;

                    BusyModel.SetBusyIndicator(true, "Executing ...");
                    var response = await Execute_Mandatory_Steps(false, q, false, sessionId);

                    // When the mandatory steps fail, the status comes from the Message text. The
                    // default is Failed, the embed-token text gives EXCEPTION, and the schema text
                    // gives Error. If both texts appear, the later check wins and the result is
                    // Error.
                    if (!response)
                    {
                        RunStatus status_ = RunStatus.Failed;
                        if (Message.Contains("Embed Token Generation Failed."))
                        {
                            status_ = RunStatus.EXCEPTION;
                        }
                        if (Message.Contains("Couldn't load the model schema associated with this report."))
                        {
                            status_ = RunStatus.Error;
                        }

                        final_status = status_;
                        Children.ToList().ForEach(cbw);
                        foreach (PBIPage item in Children)
                        {
                            item.Children.ToList().ForEach(cbx);
                        }
                        // Returning here still runs the finally block, which recomputes
                        // final_status from the child results and the Access value.
                        return;
                    }

                    BusyModel.SetBusyIndicator(true, $@"Preparing Scripts for ""{Name}"" Report...");

                    // Every command row is appended by ItemArray into this table, so each table
                    // returned by the service must share its column layout.
                    DataTable SeleniumCommands = PBIService.SeleniumCommandsSchemaStructure;

                    // Pages are included if Check_Page_Result or ExecuteTestCase is set. The cast
                    // assumes every child of the report is a PBIPage.
                    foreach (PBIPage page in Children.Where(b => (b as PBIPage).Check_Page_Result || b.ExecuteTestCase))
                    {
                        // Settings is copied onto the page before its filter text is built by
                        // Apply_Filters_Text.
                        page.Settings = Settings;
                        string str = page.Apply_Filters_Text();

                        // fldetails follows the same rule as q, applied per page: it is true only
                        // when page filters are requested and the page holds no filter data.
                        bool fldetails = false;
                        if (page.Get_Page_Filters)
                        {
                            if (page.FiltersData == null || page.FiltersData.Length == 0)
                            {
                                fldetails = true;
                            }
                        }

                        // The last argument joins test plan id, test case id and page name. For
                        // example, plan 7, case 12 and page "Sales" give "7_12_Sales".
                        DataTable commands = PBIService.Set_Page_Active(page.Name, BIModel, false, str, fldetails, Get_Page_PDF, $@"{TestPlan.Id}_{TestCaseId}_{page.Name}");
                        foreach (DataRow item in commands.Select())
                        {
                            SeleniumCommands.Rows.Add(item.ItemArray);
                        }
                        // Visual-list commands are added when the page has no children yet, or for
                        // every page when Comp_Visual_List is set.
                        if (page.Children.Count == 0 || Comp_Visual_List)
                        {
                            DataTable dtvisuals = PBIService.GetPage_VisualList(BIModel, page.Name, string.Empty);
                            foreach (DataRow item in dtvisuals.Select())
                            {
                                SeleniumCommands.Rows.Add(item.ItemArray);
                            }
                        }
                    }

                    BusyModel.SetBusyIndicator(true, $@"Executing Scripts for ""{Name}"" Report...");

                    dynamic result = null;
                    if (string.IsNullOrEmpty(sessionId))
                    {
                        sessionId = $@"{TestPlan.Id}_{TestCaseId}_{Name}";
                    }
                    // Back ends are chosen as follows: Headless uses the headless CefSharp runner,
                    // Edge uses BrowserControl with PostCallBack, CefSharp uses the embedded WPF
                    // browser, and any other value runs the steps through Selenium.
                    if (this.BIModel.SelectedBrowser == Browser.Headless)
                    {
                        result = PBIService.ExecuteUsing_Cefsharp_HeadlessBrowser(BIModel, SeleniumCommands, sessionId, "PowerBI", false, "");
                    }
                    else if (this.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                    {
                        result = PBIService.ExecuteUsing_EdgeBrowser(BIModel, SeleniumCommands, string.Empty, sessionId, false, BrowserControl, PostCallBack);
                    }
                    else if (this.BIModel.SelectedBrowser == Browser.CefSharp     )
                    {
                        result = PBIService.ExecuteUsing_Cefsharp_WPFBrowser_Embedded(BIModel, SeleniumCommands, sessionId, true, PostCallBack);
                    }
                    else
                    {
                        result = PBIService.ExecuteSeleniumSteps(BIModel, SeleniumCommands, true, sessionId);
                    }

                    Dictionary<string, object> dictResult = new System.Collections.Generic.Dictionary<string, object>();

                    // A null result leaves Message unchanged and skips visual extraction.
                    // Otherwise an "Error" entry becomes Message, and Extract_Visuals_List still
                    // reads the same dictionary.
                    if (result != null)
                    {
                        dictResult = result as Dictionary<string, object>;

                        if (dictResult.ContainsKey("Error"))
                        {
                            Message = dictResult["Error"].ToString();
                        }

                        Extract_Visuals_List(dictResult, IsDragged);
                    }



                    // Stress runs end after the first round. The visual data export below runs
                    // only for normal runs that request visual data.
                    if (!IsPBIStress)
                    {

                        if (Get_Visual_Data)
                        {
                            // In Dataset mode, the export commands for all qualifying pages go
                            // into one table and run in a single execution. The results are then
                            // split per page by key.
                            if (this.Data_ResultSet == PBIResultDataType.Dataset)
                            {

                                // The variable is reassigned from the schema property, and export
                                // rows are appended to that table instead of to the first-round
                                // commands.
                                SeleniumCommands = PBIService.SeleniumCommandsSchemaStructure;
                                foreach (PBIPage page in Children.Where(b => (b as PBIPage).Check_Visual_Result))
                                {

                                    BusyModel.SetBusyIndicator(true, $@"Preparing Scripts for ""{Name}"" Report to export Visual(s) Data...");

                                    // Pages with no children have nothing to export and add no
                                    // commands.
                                    if (page.Children.Count == 0)
                                    {
                                        continue;
                                    }

                                    // The token is refreshed only when it has expired. If it is
                                    // still not alive after the refresh, the page is skipped
                                    // rather than failing the whole batch.
                                    if (!Selvivik.Data.PowerBIServiceContext.Instance.IsTokenAlive(BIModel))
                                    {
                                        await Selvivik.Data.PowerBIServiceContext.Instance.Get_Token(BIModel);
                                    }
                                    if (!Selvivik.Data.PowerBIServiceContext.Instance.IsTokenAlive(BIModel))
                                    {
                                        continue;
                                    }

                                    DataTable cmds = page.PrepareScripts_Visual_Data(true);
                                    foreach (DataRow item in cmds.Select())
                                    {
                                        SeleniumCommands.Rows.Add(item.ItemArray);
                                    }
                                    // The page's export-complete check rows are appended after its
                                    // export scripts, so they run in that order within the batch.
                                    DataTable dtPage = PBIService.Check_Page_Export_Complete(page.Name);

                                    foreach (DataRow item in dtPage.Select())
                                    {
                                        SeleniumCommands.Rows.Add(item.ItemArray);
                                    }
                                }
                                BusyModel.SetBusyIndicator(true, $@"Executing Scripts for ""{Name}"" Report to get Visual(s) Data...");

                                dynamic dyResult = null;
                                if (this.BIModel.SelectedBrowser == Browser.Headless)
                                {
                                    dyResult = PBIService.ExecuteUsing_Cefsharp_HeadlessBrowser(BIModel, SeleniumCommands, sessionId, "powerbi", false, string.Empty);
                                }

                                else if (this.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                                {
                                    dyResult = PBIService.ExecuteUsing_EdgeBrowser(BIModel, SeleniumCommands, string.Empty, sessionId, false, BrowserControl, PostCallBack);
                                }
                                else if (this.BIModel.SelectedBrowser == Browser.CefSharp)
                                {
                                    dyResult = PBIService.ExecuteUsing_Cefsharp_WPFBrowser_Embedded(BIModel, SeleniumCommands, sessionId, true, PostCallBack);
                                }
                                else
                                {
                                    dyResult = PBIService.ExecuteSeleniumSteps(BIModel, SeleniumCommands, true, sessionId);
                                }
                                BusyModel.SetBusyIndicator(true, $@"Executing Script to get Visual(s) Data  for ""{Name}"" Report Completed...");

                                Dictionary<string, object> dictResultData = new Dictionary<string, object>();
                                if (dyResult != null)
                                {
                                    dictResultData = dyResult as Dictionary<string, object>;

                                    if (dictResultData.ContainsKey("Error"))
                                    {
                                        Message = dictResultData["Error"].ToString();
                                    }

                                    // This loop covers every Check_Visual_Result page, including
                                    // those skipped while building commands. A missing key makes
                                    // the dictionary indexer throw KeyNotFoundException, which the
                                    // catch turns into a Failed page marked "No Data Retrieved."
                                    foreach (PBIPage page in Children.Where(b => (b as PBIPage).Check_Visual_Result))
                                    {
                                        try
                                        {
                                            page.Message = String.Empty;
                                            // Keys are built from the page name. A page named
                                            // "Sales" is read from "Sales_Data" and
                                            // "Sales_Visual_Data".
                                            dynamic pageData = dictResultData[$@"{page.Name}_Data"];
                                            dynamic visualData = null;
                                            if (BIModel.SelectedBrowser == Browser.Headless)
                                            {
                                                visualData = dictResultData[$@"{page.Name}_{"Visual_Data"}"];
                                            }
                                            else
                                            {
                                                visualData = dictResultData[$@"{page.Name}_{"Visual_Data"}"];
                                            }

                                            // IsSaved is cleared before Read_Data, so the freshly
                                            // read data counts as unsaved.
                                            page.IsSaved = false;
                                            page.Read_Data(pageData, visualData, false);
                                        }
                                        catch (Exception exceptn)
                                        {
                                            page.Run_status = RunStatus.Failed;
                                            page.Message = "No Data Retrieved.";
                                            page.Children.ToList().ForEach(ccb);
                                            // The exception is logged and the loop continues, so
                                            // one page without data does not stop the remaining
                                            // pages from being read.
                                            Logger4Net.WriteException(exceptn);
                                        }
                                    }

                                }


                            }
                            else
                            {
                                // In this mode, each page gets its own command table and its own
                                // execution call, and its result is read right away.
                                foreach (PBIPage page in Children.Where(b => (b as PBIPage).Check_Visual_Result))
                                {
                                    SeleniumCommands = PBIService.SeleniumCommandsSchemaStructure;

                                    if (page.Children.Count == 0)
                                    {
                                        continue;
                                    }
                                    if (!Selvivik.Data.PowerBIServiceContext.Instance.IsTokenAlive(BIModel))
                                    {
                                        await Selvivik.Data.PowerBIServiceContext.Instance.Get_Token(BIModel);
                                    }
                                    if (!Selvivik.Data.PowerBIServiceContext.Instance.IsTokenAlive(BIModel))
                                    {
                                        continue;
                                    }
                                    // False is passed here, while the Dataset branch passes true
                                    // to the same preparation call.
                                    DataTable cmds = page.PrepareScripts_Visual_Data(false);
                                    foreach (DataRow item in cmds.Select())
                                    {
                                        SeleniumCommands.Rows.Add(item.ItemArray);
                                    }
                                    DataTable dtPage = PBIService.Check_Page_Export_Complete(page.Name);

                                    foreach (DataRow item in dtPage.Select())
                                    {
                                        SeleniumCommands.Rows.Add(item.ItemArray);
                                    }


                                    BusyModel.SetBusyIndicator(true, $@"Executing Scripts for ""{Name}"" Report to get Visual(s) Data...");
                                    // The first-round result variable is reused for each page's
                                    // export result.
                                    result = null;
                                    if (this.BIModel.SelectedBrowser == Browser.Headless)
                                    {
                                        result = PBIService.ExecuteUsing_Cefsharp_HeadlessBrowser(BIModel, SeleniumCommands, sessionId, "powerbi", false, string.Empty);
                                    }
                                    else if (this.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                                    {
                                        result = PBIService.ExecuteUsing_EdgeBrowser(BIModel, SeleniumCommands, string.Empty, sessionId, false, BrowserControl, PostCallBack);
                                    }
                                    else
                                    {
                                        result = PBIService.ExecuteSeleniumSteps(BIModel, SeleniumCommands, true, sessionId);
                                    }

                                    BusyModel.SetBusyIndicator(true, $@"Executing Script to get Visual(s) Data  for ""{Name}"" Report Completed...");

                                    Dictionary<string, object> dictResultVisual = new Dictionary<string, object>();
                                    // When a page's execution returns null, that page's message,
                                    // status and data are left untouched.
                                    if (result != null)
                                    {
                                        dictResultVisual = result as Dictionary<string, object>;
                                        if (dictResultVisual.ContainsKey("Error"))
                                        {
                                            Message = dictResultVisual["Error"].ToString();
                                        }
                                        try
                                        {
                                            page.Message = String.Empty;
                                            // The same key rule applies as in the batch branch:
                                            // the page name followed by "_Data" and
                                            // "_Visual_Data".
                                            dynamic pageData = dictResultVisual[$@"{page.Name}_Data"];
                                            dynamic visualData = null;
                                            if (BIModel.SelectedBrowser == Browser.Headless)
                                            {
                                                visualData = dictResultVisual[$@"{page.Name}_{"Visual_Data"}"];
                                            }
                                            else
                                            {
                                                visualData = dictResultVisual[$@"{page.Name}_{"Visual_Data"}"];
                                            }

                                            page.IsSaved = false;
                                            page.Read_Data(pageData, visualData, false);
                                        }
                                        catch (Exception exceptn)
                                        {
                                            page.Run_status = RunStatus.Failed;
                                            page.Message = "No Data Retrieved.";
                                            page.Children.ToList().ForEach(ccd);
                                            Logger4Net.WriteException(exceptn);
                                        }
                                    }
                                }
                            }
                        }
                    }


                }
            }
            catch (Exception exe)
            {
                // Exceptions from any step are logged and not rethrown, so callers awaiting Run
                // see it complete normally. The finally block still sets the final status.
                Logger4Net.WriteException(exe);
            }
            finally
            {
                try
                {

                    // Cleanup depends on the back end. Headless clears the browser object pool for
                    // this session, Edge clears nothing, and every other choice clears the
                    // Selenium driver pool. Errors during cleanup are logged so the status roll-up
                    // below still runs.
                    if (this.BIModel.SelectedBrowser == Browser.Headless)
                    {
                        BrowserObjectPoolManager.Instance.ClearPool(sessionId);
                    }
                    else
                    {
                        if (this.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                        {

                        }
                        else
                        {
                            SeleniumDriverPoolManager.Instance.ClearPool(sessionId);
                        }
                    }                   
                }
                catch (Exception exce)
                {
                    Logger4Net.WriteException(exce);
                }
                // The roll-up goes through FindItem over each page's Children. Any resulting item
                // with EXCEPTION, Error or a status whose integer value is 9 or more makes the
                // report Failed.
                if (Children.FindItem(b => (b as PBITestCaseBase).Children).Where(b => b.Run_status == RunStatus.EXCEPTION || b.Run_status == RunStatus.Error || (int)b.Run_status >= 9).Count() > 0)
                {
                    final_status = RunStatus.Failed;
                }
                else
                {
                    // If nothing failed, any item still PartialPass or InProgress makes the report
                    // PartialPass.
                    if (Children.FindItem(b => (b as PBITestCaseBase).Children).Where(b => b.Run_status == RunStatus.PartialPass || b.Run_status == RunStatus.InProgress).Count() > 0)
                    {
                        final_status = RunStatus.PartialPass;
                    }
                    else
                    {
                        // With all items passed, the report becomes Success unless it already
                        // holds Error. An Access value of Failed or Error then overrides the
                        // result.
                        if (final_status != RunStatus.Error)
                        {
                            final_status = RunStatus.Success;
                        }
                        if (Access == RunStatus.Failed)
                        {
                            final_status = Access;
                        }
                        else
                        {
                            if (Access == RunStatus.Error)
                                final_status = Access;
                        }
                    }
                }
            }
        }
        #endregion "async Task Run(.....)"

        
    }
}
