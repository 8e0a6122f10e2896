/*
 * Represents one report page in a Power BI test tree and runs its benchmark, its filter download
 * and the parsing of its results. Most methods build DataTables of browser script rows through
 * PowerBiDataService. They run them in CefSharp, Edge or Selenium, as BIModel.SelectedBrowser
 * picks, and get back a dictionary whose keys are the page name or id plus suffixes such as _Data,
 * _Details, _StartTime and _VisualList. Extract_Visuals_List and Extract_Visuals_List_New turn
 * those results into PBIVisual children. Read_Data, Read_Data_New and Read_Durations_Times fill
 * run or benchmark timings and statuses, then pass each selected visual its share of the data. The
 * parent PBIReport must be connected through its own steps before any script runs, and its status
 * is recomputed from its pages when a benchmark ends.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Controls.HeadlessBrowser.Pooling;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIPage : PBITestCaseBase
    {
        /// <summary>
        /// Builds a page node from a BIModel entry. The model's Project_Id becomes PageId, which
        /// later forms the PageId-based response keys read by Read_Durations_Times and
        /// GetFilters_New.
        /// </summary>
        public PBIPage(BIModel model)
        {
            try
            {
                // A new GUID is made for every instance, so two pages built from the same model
                // still get different test case ids.
                Test_CaseId = Guid.NewGuid().ToString();
                ModelType = model.ModelType;
                Name = model.Name;
                PageId = model.Project_Id;
                // A new page starts with the benchmark result text "Create" and an empty update
                // text until a benchmark fills them.
                BenchmarkResult = "Create";
                BenchmarkUpdate = string.Empty;
                IsExpanded = false;
                // The user collection is looked up by the model's Mapping value in the shared
                // TreeModelData instance.
                UserCollection = TreeModelData.Instance.GetUserCollection(model.Mapping);
                Image = "/Selvivik.ResourceManager;component/Images/ReportPage.png";
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failing step leaves the page with only
                // the fields assigned before it.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Sets nothing. XmlSerializer, whose XmlIgnore attribute is used on members below, needs a
        /// public parameterless constructor to create the type.
        /// </summary>
        public PBIPage()
        {
        }
        /// <summary>
        /// Backing field for IconVisibility. The getter overwrites it on every read, so a value
        /// stored by the setter only lasts until the next get.
        /// </summary>
        private Visibility _IconVisibility;
        [JsonIgnore]
        public Visibility IconVisibility
        {
            // The result comes from Mapping_Page_Name on each read: an empty mapping gives
            // Collapsed, and a mapping such as "Page 2" gives Visible.
            get
            {
                if (string.IsNullOrEmpty(Mapping_Page_Name))
                {
                    _IconVisibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    _IconVisibility = System.Windows.Visibility.Visible;
                }
                return _IconVisibility;
            }
            // Whatever value is assigned, reads still come from the mapping. The setter's real
            // effect is to raise the change notification so bound views read the property again.
            set
            {
                _IconVisibility = value;
                OnPropertyChanged(() => IconVisibility);
            }
        }
        /// <summary>
        /// Backing field for the mapped page name. PrepareScripts_Visual_Data uses that name
        /// instead of Name for non-benchmark scripts.
        /// </summary>
        private string _Mapping_Page_Name;
        public string Mapping_Page_Name
        {
            get
            {
                // A null backing value is turned into an empty string and kept, so this getter
                // never returns null.
                if (_Mapping_Page_Name == null)
                {
                    _Mapping_Page_Name = String.Empty;
                }
                return _Mapping_Page_Name;
            }
            set
            {
                _Mapping_Page_Name = value;
                // A non-null value goes through the IconVisibility setter so the icon binding
                // refreshes. Assigning null raises only this property's own notification.
                if (value != null)
                {
                    IconVisibility = Visibility.Visible;
                }
                OnPropertyChanged(() => Mapping_Page_Name);
            }
        }
        private string _Mapping_Page_Id;
        public string Mapping_Page_Id
        {
            get
            {
                // Same null-to-empty rule as Mapping_Page_Name, so callers can compare or
                // concatenate the id without a null check.
                if (_Mapping_Page_Id == null)
                {
                    _Mapping_Page_Id = String.Empty;
                }
                return _Mapping_Page_Id;
            }
            set
            {
                _Mapping_Page_Id = value;
                OnPropertyChanged(() => Mapping_Page_Id);
            }
        }

        /// <summary>
        /// Events to be passed to child controls
        /// </summary>
        [JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public Selvivik.Common.DelegateFactory.PostMessageDelegate PostCallBack = null;

        private string _displayName;

        /// <summary>
        /// Plain notifying property; it is not read by any method in this class.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }

        private string _order;

        /// <summary>
        /// Stored as text, not as a number, and raised through the usual property change
        /// notification.
        /// </summary>
        public string Order
        {
            get
            {
                return _order;
            }
            set
            {
                _order = value;
                OnPropertyChanged(() => Order);
            }
        }

        /// <summary>
        /// Benchmarks this page. It connects through the parent report, builds and runs a script
        /// that opens the page and, when needed, lists its visuals, then fills the children. When
        /// Get_Visual_Data is set, a second script exports each visual's data. IsPBIStress skips
        /// every script step. The finally block always frees the browser pool for this request and
        /// updates the parent's status.
        /// </summary>
        public async override Task Benchmark(bool IsDragged, bool IsSearch, bool IsPBIStress, EdgeBrowserControl browserControl = null, string pageNames = null)
        {
            // One GUID per call names the browser pool used by every script in this benchmark, so
            // the finally block can clear exactly that pool.
            string requestid = Guid.NewGuid().ToString();
            try
            {
                // These first two busy messages go to the page's own BusyModel. After that, the
                // reference is switched to the report's BusyModel.
                BusyModel.SetBusyIndicator(true, "Benchmark Started...");
                PowerBiDataService PowerBiDataService_Current = new PowerBiDataService(BIModel);
                final_status = RunStatus.Running;
                Access = RunStatus.Running;
                BusyModel.SetBusyIndicator(true, "Preparing Scripts for \"" + Name + "\" Page...");
                // Parent must be a PBIReport here. Any other parent type makes the cast throw, and
                // the catch below then sets Error.
                PBIReport report = (PBIReport)Parent;
                BusyModel = report.BusyModel;
                bool usersexists = false;
                // usersexists ends up true only when the report asks for its filters and has no
                // FiltersData yet. It is passed as the second flag of Execute_Mandatory_Steps.
                if (report.Get_Report_Filters)
                {
                    if (report.FiltersData == null || report.FiltersData.Length <= 0)
                    {
                        usersexists = true;
                    }
                }

                // If the report cannot connect, the page becomes Failed and the method returns
                // early. The finally block still runs, so pool clearing and parent status still
                // happen.
                bool isConnected = await report.Execute_Mandatory_Steps(false, usersexists, false, requestid);
                if (isConnected == false)
                {
                    final_status = RunStatus.Failed;
                    Message = report.Message;
                    // The same failure note is appended both to the report's message and to the
                    // page's copy of it, so either view shows it.
                    report.Message = report.Message + "\n Visualization Load Failed";
                    Message = Message + "\n Visualization Load Failed";
                    BusyModel.SetBusyIndicator(false);
                    return;
                }

                // Stays empty when the report has no users. GetPDf then gets no effective
                // identity.
                List<EffectiveIdentity> identities = new List<EffectiveIdentity>();

                if (report.UsersList != null && report.UsersList.Count() > 0)
                {
                    // UsersList holds UTF-8 JSON bytes for one UserandRoles object. The result is
                    // also kept on the page as UsersRoleList.
                    UsersRoleList = JsonConvert.DeserializeObject<UserandRoles>(System.Text.Encoding.UTF8.GetString(report.UsersList));
                    List<string> rolelist = new List<string>();
                    // Count() on the Roles string counts characters, so any non-empty roles text
                    // makes an identity. For example, "Sales, HR" becomes the list ["Sales", "HR"]
                    // after splitting on commas and trimming.
                    if (UsersRoleList.Roles.Count() > 0)
                    {
                        foreach (string s in UsersRoleList.Roles.Split(','))
                        {
                            rolelist.Add(s.Trim());
                        }
                        // One identity is made for the stored user name, scoped to the report's
                        // single dataset id, with the trimmed role list.
                        EffectiveIdentity identity1 = new EffectiveIdentity(UsersRoleList.UserName, null, new[] { report.DatasetId }, rolelist);
                        identities.Add(identity1);
                    }

                }
                // The report is flagged as unsaved before its PDF and pages are refreshed.
                report.IsSaved = false;
                report.GetPDf(identities);
                report.GetPages();
                BusyModel.SetBusyIndicator(false);

                bool IsDebugMode = true;

                // The initial true is replaced at once. Stress runs skip all script work below and
                // go straight to Success.
                IsDebugMode = IsPBIStress;

                if (!IsDebugMode)
                {
                    BusyModel.SetBusyIndicator(true, "Preparing Scripts for \"" + Name + "\" Page...");
                    // Every row added below is copied by ItemArray, so each DataTable from the
                    // service must share this schema's column order.
                    DataTable SeleniumCommands = PowerBiDataService_Current.SeleniumCommandsSchemaStructure;
                    string filter_text = Apply_Filters_Text();
                    bool is_page_filters = false;
                    // is_page_filters is true only when the page wants its filters and has none
                    // stored yet.
                    if (Get_Page_Filters)
                    {
                        if (FiltersData == null || FiltersData.Length == 0)
                        {
                            is_page_filters = true;
                        }
                    }
                    // The last argument joins the plan id, test case id and page name with
                    // underscores. Extract_Visuals_List later looks for the same composition as a
                    // response key to fill BenchmarkData.
                    DataTable DataTable0 = PowerBiDataService_Current.Set_Page_Active(Name, BIModel, false, filter_text, is_page_filters, Get_Page_PDF, TestPlan.Id + "_" + TestCaseId + "_" + Name);
                    foreach (DataRow row in DataTable0.Select())
                    {
                        SeleniumCommands.Rows.Add(row.ItemArray);
                    }

                    // The visual-list script is added only when the page has no visuals yet or
                    // when the visual list is being compared.
                    if (Children.Count == 0 || Comp_Visual_List)
                    {
                        DataTable t = PowerBiDataService_Current.GetPage_VisualList(BIModel, Name, filter_text);

                        foreach (DataRow row in t.Select())
                        {
                            SeleniumCommands.Rows.Add(row.ItemArray);
                        }
                    }


                    BusyModel.SetBusyIndicator(true, "Executing Scripts for \"" + Name + "\" Report...");
                    object data = null;
                    // The browser choice decides how the script runs. Each branch returns an
                    // object that is expected to be a string-keyed dictionary.
                    if (BIModel.SelectedBrowser == Browser.CefSharp)
                    {
                        data = PowerBiDataService_Current.ExecuteUsing_Cefsharp_HeadlessBrowser(BIModel, SeleniumCommands, requestid, "powerbi");
                    }
                    else if (BIModel.SelectedBrowser == Browser.EdgeBrowser)
                    {
                        // The callback is set before the Edge run so the Edge control can hand its
                        // browser back through PostMessage.
                        PostCallBack = PostMessage;
                        data = PowerBiDataService_Current.ExecuteUsing_EdgeBrowser(BIModel, SeleniumCommands, string.Empty, requestid, false, report.BrowserControl, PostCallBack);
                    }
                    else
                    {
                        data = PowerBiDataService_Current.ExecuteSeleniumSteps(BIModel, SeleniumCommands, true, requestid);
                    }
                    Dictionary<string, object> responseData = new Dictionary<string, object>();
                    // A null result marks the page Failed further down, with no error text.
                    if (data != null)
                    {
                        responseData = data as Dictionary<string, object>;
                        //// Error Message from Page
                        if (responseData.ContainsKey("Error"))
                        {
                            Message = responseData["Error"].ToString();
                        }
                        //// End of Error Message from Page
                        Extract_Visuals_List(responseData, report);
                        // Copies the page's Settings to every child in a snapshot of Children
                        // taken at this point.
                        Children.ToList().ForEach(p =>
                        {
                            p.Settings = Settings;
                        });
                        // Second pass: a new script reopens the page and adds an export step for
                        // each child, so visual data is collected after the visual list is known.
                        if (Get_Visual_Data)
                        {
                            BusyModel.SetBusyIndicator(true, "Preparing Scripts for \"" + Name + "\" Report to export Visual(s) Data...");
                            DataTable SeleniumCommands1 = PowerBiDataService_Current.SeleniumCommandsSchemaStructure;
                            string filter_text1 = Apply_Filters_Text();
                            if (Get_Page_Filters)
                            {
                                if (FiltersData == null || FiltersData.Length <= 0)
                                {
                                    Get_Page_Filters = true;
                                }
                            }
                            DataTable DataTable1 = PowerBiDataService_Current.Set_Page_Active(Name, BIModel, false, filter_text1, Get_Page_Filters);
                            foreach (DataRow row in DataTable1.Select())
                            {
                                SeleniumCommands1.Rows.Add(row.ItemArray);
                            }

                            int count = 0;
                            bool iscompleted = false;
                            // count reaches Children.Count on the last child only. With three
                            // visuals, only the third Get_Visual_Data call gets iscompleted true.
                            foreach (PBIVisual Visual in Children)
                            {
                                count++;
                                if (count == Children.Count)
                                {
                                    iscompleted = true;
                                }
                                string visual_filter_Text = Visual.Apply_Filters_Text();
                                // A zero or negative CompareRowsCount falls back to the
                                // MaxRowsCount config value. For example, 0 with a config value of
                                // "500" gives 500. If the config text does not parse, TryParse
                                // leaves 0.
                                int RowsCount = Settings.CompareRowsCount;
                                if (RowsCount <= 0)
                                {
                                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out RowsCount);
                                }

                                // This pass names each visual by Visual.Name, while
                                // PrepareScripts_Visual_Data uses VisualId.
                                DataTable dt4 = PowerBiDataService_Current.Get_Visual_Data(BIModel, Name, Visual.Name, iscompleted, Data_ResultSet, RowsCount, visual_filter_Text, Visual.Get_Visual_Filters);
                                foreach (DataRow row in dt4.Select())
                                {
                                    SeleniumCommands1.Rows.Add(row.ItemArray);
                                }
                            }
                            // The export-complete check is appended after all visual rows, so it
                            // is the last step of the script.
                            DataTable DataTable2 = PowerBiDataService_Current.Check_Page_Export_Complete(Name);
                            foreach (DataRow row in DataTable2.Select())
                            {
                                SeleniumCommands1.Rows.Add(row.ItemArray);
                            }
                            BusyModel.SetBusyIndicator(true, "Executing Scripts for \"" + Name + "\" Report to get Visual(s) Data...");
                            object data_1 = null;

                            if (BIModel.SelectedBrowser == Browser.CefSharp)
                            {
                                data_1 = PowerBiDataService_Current.ExecuteUsing_Cefsharp_HeadlessBrowser(BIModel, SeleniumCommands1, requestid, "powerbi");
                            }
                            else if (BIModel.SelectedBrowser == Browser.EdgeBrowser)
                            {
                                PostCallBack = PostMessage;

                                data_1 = PowerBiDataService_Current.ExecuteUsing_EdgeBrowser(BIModel, SeleniumCommands1, string.Empty, requestid, false, report.BrowserControl, PostCallBack);
                            }
                            else
                            {
                                data_1 = PowerBiDataService_Current.ExecuteSeleniumSteps(BIModel, SeleniumCommands1, true, requestid);
                            }
                            BusyModel.SetBusyIndicator(true, "Executing Script to get Visual(s) Data  for \"" + Name + "\" Report Completed...");

                            Dictionary<string, object> responseData1 = new Dictionary<string, object>();

                            // A null second result leaves the visual data unread, but the page is
                            // still marked Success below.
                            if (data_1 != null)
                            {
                                responseData1 = data_1 as Dictionary<string, object>;

                                //// Error Message from Page
                                if (responseData1.ContainsKey("Error"))
                                {
                                    Message = responseData1["Error"].ToString();
                                }
                                //// End of Error Message from Page


                                object pagedata = responseData1[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Data")];
                                // The dictionary indexer throws KeyNotFoundException if either key
                                // is absent, and the outer catch then sets Error. The keys use the
                                // URL-decoded page name, such as "Sales Page_Data".
                                object visualdata = responseData1[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Visual_Data")];
                                // Passing isRun false sends timings to the Benchmark fields and
                                // statuses to final_status.
                                this.Read_Data(pagedata, visualdata, false);
                            }
                        }



                        // Success here only means the first script returned data; Error text from
                        // the page does not change it.
                        final_status = RunStatus.Success;
                        Access = RunStatus.Success;
                    }
                    else
                    {
                        final_status = RunStatus.Failed;
                        Access = RunStatus.Failed;
                    }

                }
                else
                {
                    // Stress path: no script ran in this method, and the page is still recorded as
                    // Success.
                    final_status = RunStatus.Success;
                    Access = RunStatus.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above sets Error and shows the exception text as
                // the page message.
                final_status = RunStatus.Error;

                Access = RunStatus.Error;

                Message = ex.Message;
            }
            finally
            {
                try
                {
                    // CefSharp requests use the browser object pool and other non-Edge browsers
                    // use the Selenium driver pool. Edge keeps no pool keyed by this request.
                    if (this.BIModel.SelectedBrowser == Browser.CefSharp)
                    {
                        BrowserObjectPoolManager.Instance.ClearPool(requestid);
                    }
                    else if (this.BIModel.SelectedBrowser != Browser.EdgeBrowser)
                    {
                        SeleniumDriverPoolManager.Instance.ClearPool(requestid);
                    }

                    // If any item that FindItem returns from the parent's children has Error
                    // status, the parent report is Error.
                    if (Parent.Children.FindItem(p => p.Children).Where(r => r.final_status == RunStatus.Error).Count() > 0)
                    {
                        Parent.final_status = RunStatus.Error;
                    }
                    else
                    {
                        // Otherwise the parent starts as Success. If the parent's own Access is
                        // Error or Failed, the parent takes this page's Access value instead.
                        Parent.final_status = RunStatus.Success;

                        if (Parent.Access == RunStatus.Error)
                        {
                            Parent.final_status = this.Access;
                        }
                        else if (Parent.Access == RunStatus.Failed)
                        {
                            Parent.final_status = this.Access;
                        }
                        else if (Parent.Access == RunStatus.Failed)
                        {
                            Parent.final_status = this.Access;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors while cleaning up are only logged, so they do not replace the
                    // benchmark outcome.
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Callback for the Edge browser. It reacts only to Control events named "browser" (any
        /// letter case) that carry data, and keeps the sent EdgeBrowserControl in BrowserControl.
        /// </summary>
        public void PostMessage(CustomDelegateArgs args)
        {
            if (args != null)
            {
                if (args.Type == CustomEventArgType.Control)
                {
                    if (args.Data != null && args.Name.Equals("browser", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The as cast leaves BrowserControl null if the data is not an
                        // EdgeBrowserControl.
                        BrowserControl = args.Data as EdgeBrowserControl;
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether a child already matches this page's group, report and page ids plus the
        /// candidate's visual id and visual type. The Edge path of Extract_Visuals_List uses it to
        /// avoid adding duplicates when visuals are listed again.
        /// </summary>
        private bool VisualExistsinPage(PBIVisual Visualobj)
        {
            try
            {
                if (Children.Where(p => p.GroupId.Equals(GroupId) && p.ReportId.Equals(ReportId) && p.PageId.Equals(PageId) && p.VisualId.Equals(Visualobj.VisualId) && (p as PBIVisual).VisualType.Equals(Visualobj.VisualType)).Count() > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // Any exception, such as a null id on a child, counts as "not present", so the
                // candidate is added.
                return false;
            }
        }

        /// <summary>
        /// Downloads the filters for this page alone. It connects through the parent report, runs a
        /// script that only activates the page in filter mode, and passes the page's _Data entry to
        /// Extract_Filters.
        /// </summary>
        public override async Task GetFilters()
        {
            BusyModel.SetBusyIndicator(true, "Downloading Filters...");
            PowerBiDataService PowerBiDataService_Current = new PowerBiDataService(BIModel);
            PBIReport report = Parent as PBIReport;
            BusyModel = report.BusyModel;
            // Filters are cleared before connecting, so a failed connection leaves the page with
            // no filters instead of old ones.
            FiltersData = null;
            bool IsConnected = await report.Execute_Mandatory_Steps(false, false, false);

            if (IsConnected)
            {

                DataTable SeleniumCommands = PowerBiDataService_Current.SeleniumCommandsSchemaStructure;
                // Compared with Benchmark, this passes true for the third flag, no filter text,
                // true for the fifth flag and false for the sixth.
                DataTable DataTable1 = PowerBiDataService_Current.Set_Page_Active(Name, BIModel, true, string.Empty, true, false);
                foreach (DataRow row in DataTable1.Select())
                {
                    SeleniumCommands.Rows.Add(row.ItemArray);
                }
                BusyModel.SetBusyIndicator(true, "Executing Scripts for \"" + Name + "\" Page...");
                object data = null;
                if (BIModel.SelectedBrowser == Browser.CefSharp)
                {
                    // The request key here is built from the plan id, the report's test case id
                    // and the report name, for example "P1_C7_Sales", not a new GUID.
                    data = PowerBiDataService_Current.ExecuteUsing_Cefsharp_HeadlessBrowser(BIModel, SeleniumCommands, string.Format("{0}_{1}_{2}", TestPlan.Id, report.TestCaseId, report.Name), "powerbi");
                }
                else if (BIModel.SelectedBrowser == Browser.EdgeBrowser)
                {
                    PostCallBack = PostMessage;
                    data = PowerBiDataService_Current.ExecuteUsing_EdgeBrowser(BIModel, SeleniumCommands, string.Empty, string.Format("{0}_{1}_{2}", TestPlan.Id, report.TestCaseId, report.Name), false, report.BrowserControl, PostCallBack);
                }
                else
                {
                    data = PowerBiDataService_Current.ExecuteSeleniumSteps(BIModel, SeleniumCommands, true, string.Format("{0}_{1}_{2}", TestPlan.Id, report.TestCaseId, report.Name));
                }

                Dictionary<string, object> responseData = new Dictionary<string, object>();
                // A null result leaves FiltersData null with no message.
                if (data != null)
                {
                    responseData = data as Dictionary<string, object>;
                    //// Error Message from Page
                    if (responseData.ContainsKey("Error"))
                    {
                        Message = responseData["Error"].ToString();
                    }
                    //// End of Error Message from Page
                    object pagedata = responseData[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Data")];
                    try
                    {
                        // Cleared again right before extraction, so Extract_Filters starts from an
                        // empty set.
                        FiltersData = null;
                        this.Extract_Filters(pagedata, false, true);

                    }
                    catch (Exception ex)
                    {
                        // Filter parsing errors are kept on the page as FiltererrorMessage and
                        // HasFiltersErrors instead of being thrown to the caller.
                        Logger4Net.WriteException(ex);
                        FiltererrorMessage = ex.Message;
                        HasFiltersErrors = true;
                    }
                }
            }
        }

        /// <summary>
        /// Newer filter download. It uses the report's connection check, initial filter text and
        /// script runner, asks for this page's filters by PageId, and passes the filter data and
        /// any filter error to Extract_Filters_New. Pools are cleared in finally.
        /// </summary>
        public override async Task GetFilters_New()
        {
            BusyModel.SetBusyIndicator(true, "Downloading Filters...");
            string requestid = Guid.NewGuid().ToString();
            try
            {
                PowerBiDataService PowerBiDataService_Current = new PowerBiDataService(BIModel);
                PBIReport report = Parent as PBIReport;
                // Returning here still runs the finally block, so the GUID-keyed pool is cleared
                // even when no script ran.
                bool IsConnected = await report.Connection_Check(PowerBiDataService_Current);
                if (!IsConnected)
                {
                    return;
                }
                string filter_text = string.Empty;
                // Initial_Check fills filter_text through its out parameter, and that text is
                // passed into the filter script.
                report.Initial_Check(out filter_text, false, false);
                // PageId is passed last, so the script can limit its filter output to this page.
                DataTable SeleniumCommands = PowerBiDataService_Current.Get_Filters_Script(BIModel, report.Name, report.ReportId, report.EmbedUrl, false, true, false, filter_text, report.BookmarkData, PageId, null);
                BusyModel.SetBusyIndicator(true, "Executing Scripts for \"" + Name + "\" Report...");
                object data = null;
                // The report's runner picks the browser itself, so this method has no browser
                // switch of its own.
                data = report.Browser_Executing_code(SeleniumCommands, requestid, false, false, false);
                Dictionary<string, object> responseData = new Dictionary<string, object>();
                if (data != null)
                {
                    responseData = data as Dictionary<string, object>;
                    // The details key uses the report name as stored, not URL-decoded, for example
                    // "Sales_Details".
                    dynamic pagedetails = (IDictionary<string, object>)responseData[string.Format("{0}_{1}", report.Name, "Details")];
                    // When the report-level details hold an error, read_Report_Error handles it
                    // and no filters are read.
                    if (read_Report_Error(pagedetails, true))
                    {
                        return;
                    }
                    dynamic filtersdata = null;
                    dynamic filtererror = null;
                    // The filter keys use the URL-decoded PageId. Either key may be missing, and
                    // then null is passed for that part.
                    if (((IDictionary<string, object>)pagedetails).ContainsKey(HttpUtility.UrlDecode(PageId) + "_Filters"))
                    {
                        filtersdata = ((IDictionary<string, object>)pagedetails)[HttpUtility.UrlDecode(PageId) + "_Filters"];
                    }
                    if (((IDictionary<string, object>)pagedetails).ContainsKey(HttpUtility.UrlDecode(PageId) + "_Filter_Error"))
                    {
                        filtererror = ((IDictionary<string, object>)pagedetails)[HttpUtility.UrlDecode(PageId) + "_Filter_Error"];
                    }
                    Extract_Filters_New(filtersdata, filtererror, false, true);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; FiltersData keeps whatever was set before the failure.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                try
                {
                    // Here every browser other than CefSharp, Edge included, clears the Selenium
                    // pool for this request id.
                    if (BIModel.SelectedBrowser == Browser.CefSharp)
                    {
                        BrowserObjectPoolManager.Instance.ClearPool(requestid);
                    }
                    else
                    {
                        SeleniumDriverPoolManager.Instance.ClearPool(requestid);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Fills run or benchmark timings for this page from PageData, sets Missing when they are
        /// absent, extracts filters, then either hands Visual_Data to each selected visual or marks
        /// every child as missing. isRun true writes the Run* fields and Run_status; false writes
        /// the Benchmark* fields and final_status.
        /// </summary>
        public void Read_Data(dynamic PageData, dynamic Visual_Data, bool isRun)
        {
            // A page already flagged missing is finalised by Is_Page_Missing and nothing else is
            // read.
            if (Is_Page_Missing(isRun))
            {
                return;
            }

            // Set when the start or end time key is absent. It decides between processing the
            // visuals and marking them all as missing.
            bool missingrunstatus = false;
            JObject pagedestails = null;
            // Both times default to now, so a value that cannot be parsed leaves the current time
            // in the target field.
            DateTime Starttime = DateTime.Now;
            DateTime Endtime = DateTime.Now;
            try
            {
                // For CefSharp, PageData is JSON text. For other browsers it is a dictionary, this
                // parse throws and is ignored, and pagedestails stays null while the dictionary
                // branch is used.
                pagedestails = JObject.Parse(PageData);
            }
            catch (Exception ex)
            {
            }

            // Every key is the URL-decoded page name plus a suffix, for example "Sales
            // Page_StartTime".
            if (Parent.BIModel.SelectedBrowser == Browser.CefSharp)
            {
                ////check error
                if (pagedestails.ContainsKey(HttpUtility.UrlDecode(Name) + "_Error"))
                {
                    // Property(...).ToString() gives the whole JSON property, name included, so
                    // the Contains test searches the message inside that text.
                    string error = pagedestails.Property(HttpUtility.UrlDecode(Name) + "_Error").ToString();
                    if (error.Contains("Page doesnt exist"))
                    {
                        // IsMissing set here is acted on by Is_Page_Missing at the start of a
                        // later call, not in this one.
                        IsMissing = true;
                    }
                }
                //// start time
                if (pagedestails.ContainsKey(HttpUtility.UrlDecode(Name) + "_StartTime"))
                {
                    try
                    {
                        Starttime = FromUnixTime(long.Parse(pagedestails.Property(HttpUtility.UrlDecode(Name) + "_StartTime").Value.ToString()));
                    }
                    catch (Exception ex)
                    {

                    }
                    // The start time is stored even when parsing failed, and then it holds the
                    // default current time.
                    if (isRun)
                    {
                        RunStartTime = Starttime;
                    }
                    else
                    {
                        BenchmarkStartTime = Starttime;
                    }
                }
                else
                {
                    // No start time marks the page's status as Missing below.
                    missingrunstatus = true;
                }
                //// end time
                if (pagedestails.ContainsKey(HttpUtility.UrlDecode(Name) + "_EndTime"))
                {
                    try
                    {
                        Endtime = FromUnixTime(long.Parse(pagedestails.Property(HttpUtility.UrlDecode(Name) + "_EndTime").Value.ToString()));
                    }
                    catch (Exception ex)
                    {

                    }
                    if (isRun)
                    {
                        RunEndTime = Endtime;
                    }
                    else
                    {
                        BenchmarkEndTime = Endtime;
                    }
                }
                else
                {
                    // With no end time, the end is taken as now and the page is also flagged
                    // missing.
                    if (isRun)
                    {
                        RunEndTime = DateTime.Now;
                    }
                    else
                    {
                        BenchmarkEndTime = DateTime.Now;
                    }
                    missingrunstatus = true;
                }
            }
            else
            {
                ////check error
                if (((IDictionary<string, object>)PageData).ContainsKey(HttpUtility.UrlDecode(Name) + "_Error"))
                {
                    string error = ((IDictionary<string, object>)PageData)[HttpUtility.UrlDecode(Name) + "_Error"].ToString();
                    if (error.Contains("Page doesnt exist"))
                    {
                        IsMissing = true;
                    }
                }
                //// start time
                if (((IDictionary<string, object>)PageData).ContainsKey(HttpUtility.UrlDecode(Name) + "_StartTime"))
                {
                    try
                    {
                        // Same lookups as the CefSharp branch, but through the dictionary indexer
                        // and without the property-name wrapper.
                        Starttime = FromUnixTime(long.Parse(((IDictionary<string, object>)PageData)[HttpUtility.UrlDecode(Name) + "_StartTime"].ToString()));
                    }
                    catch (Exception ex)
                    {

                    }
                    if (isRun)
                    {
                        RunStartTime = Starttime;
                    }
                    else
                    {
                        BenchmarkStartTime = Starttime;
                    }
                }
                else
                {
                    missingrunstatus = true;
                }
                //// end time
                if (((IDictionary<string, object>)PageData).ContainsKey(HttpUtility.UrlDecode(Name) + "_EndTime"))
                {
                    try
                    {
                        Endtime = FromUnixTime(long.Parse(((IDictionary<string, object>)PageData)[HttpUtility.UrlDecode(Name) + "_EndTime"].ToString()));
                    }
                    catch (Exception ex)
                    {

                    }
                    if (isRun)
                    {
                        RunEndTime = Endtime;
                    }
                    else
                    {
                        BenchmarkEndTime = Endtime;
                    }
                }
                else
                {
                    if (isRun)
                    {
                        RunEndTime = DateTime.Now;
                    }
                    else
                    {
                        BenchmarkEndTime = DateTime.Now;
                    }
                    missingrunstatus = true;
                }
            }

            // Load times also default to now. If either is unreadable, the computed span is close
            // to zero rather than absent.
            DateTime? Loadstarttime = DateTime.Now;
            DateTime? Loadendtime = DateTime.Now;
            if (Parent.BIModel.SelectedBrowser == Browser.CefSharp)
            {
                try
                {
                    Loadstarttime = FromUnixTime(long.Parse(pagedestails.Property(HttpUtility.UrlDecode(Name) + "_Load_StartTime").Value.ToString()));
                    Loadendtime = FromUnixTime(long.Parse(pagedestails.Property(HttpUtility.UrlDecode(Name) + "_Load_EndTime").Value.ToString()));
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    Loadstarttime = FromUnixTime(long.Parse(((IDictionary<string, object>)PageData)[HttpUtility.UrlDecode(Name) + "_Load_StartTime"].ToString()));
                    Loadendtime = FromUnixTime(long.Parse(((IDictionary<string, object>)PageData)[HttpUtility.UrlDecode(Name) + "_Load_EndTime"].ToString()));
                }
                catch (Exception ex)
                {

                }
            }

            try
            {
                // Only a run stores a load time. For example, two load stamps 1.234 seconds apart
                // give RunLoadTime 1.23 after rounding to two decimals.
                TimeSpan span = Loadendtime.Value - Loadstarttime.Value;
                if (isRun)
                {
                    RunLoadTime = Math.Round(span.TotalSeconds, 2);
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                // The Missing status goes to final_status for a benchmark and to Run_status for a
                // run.
                if (missingrunstatus)
                {
                    if (!isRun)
                    {
                        final_status = RunStatus.Missing;
                    }
                    else
                    {
                        Run_status = RunStatus.Missing;
                    }
                }
            }
            catch (Exception)
            {

            }

            // With no visual selected, filters are read only when the page itself is selected, and
            // no visual data is processed.
            if (Children.Where(p => p.IsSelected).Count() == 0)
            {
                if (IsSelected)
                {
                    Extract_Filters(PageData, isRun, false);
                }
            }
            else
            {
                // With selected visuals, filters are always extracted first, whether or not the
                // timestamps were found.
                Extract_Filters(PageData, isRun, false);

                if (!missingrunstatus)
                {
                    // Page Run_status is set to Success in both modes here, while benchmark
                    // Missing was written to final_status above.
                    Run_status = RunStatus.Success;
                    Run_Message = "";

                    // Two comma-separated config lists. Types in the first are always skipped.
                    // Types in the second are skipped only for visuals whose result set is Hide.
                    string excludevisualtypes = ConfigSharedData.Instance.ConfigSettings["PowerBIExcludeVisualTypes"].ToString();
                    string[] visual_files_to_exclude = excludevisualtypes.Split(new char[] { ',' });

                    string excludevisualfulltypes = ConfigSharedData.Instance.ConfigSettings["PowerBIExclude_Full_VisualTypes"].ToString();
                    string[] visual_files_tofull_exclude = excludevisualfulltypes.Split(new char[] { ',' });
                    foreach (PBIVisual visual in Children.Where(p => p.IsSelected).ToList())
                    {
                        // Each processed visual is flagged unsaved before its status or data
                        // changes.
                        visual.IsSaved = false;
                        string[] rslt;
                        // Matching trims and lowercases both sides. For example, the config text
                        // "Card, Slicer" matches a VisualType of " slicer".
                        rslt = Array.FindAll(visual_files_to_exclude, s => s.ToLower().Trim().Equals(visual.VisualType.ToLower().Trim()));
                        if (rslt.Count() > 0)
                        {
                            if (isRun)
                            {
                                visual.Run_status = RunStatus.Unsupported;
                            }
                            else
                            {
                                visual.final_status = RunStatus.Unsupported;
                            }
                        }
                        else
                        {
                            // This test uses the visual's own Data_ResultSet.
                            // PrepareScripts_Visual_Data tests the page's value instead.
                            if (visual.Data_ResultSet.Equals(PBIResultDataType.Hide))
                            {
                                string[] rslt1;
                                rslt1 = Array.FindAll(visual_files_tofull_exclude, s => s.ToLower().Trim().Equals(visual.VisualType.ToLower().Trim()));
                                if (rslt1.Count() > 0)
                                {
                                    if (isRun)
                                    {
                                        visual.Run_status = RunStatus.Unsupported;
                                    }
                                    else
                                    {
                                        visual.final_status = RunStatus.Unsupported;
                                    }
                                    // A fully excluded visual gets Unsupported and skips
                                    // Read_Data, so its old data is left as it was.
                                    continue;
                                }
                            }


                            // Every visual gets the whole Visual_Data object and picks out its own
                            // part.
                            visual.Read_Data(Visual_Data, isRun);
                        }
                    }
                }
                else
                {
                    // Missing timestamps clear every child's run data and mark each child Error
                    // with "Page Missing.". A run writes Run_Message; a benchmark writes Message.
                    // Both modes set Run_status.
                    if (isRun)
                    {
                        Children.ToList().ForEach(p =>
                        {
                            p.RunData = null;
                        });
                        Children.ToList().ForEach(p =>
                        {
                            p.Run_Message = "Page Missing.";
                        });
                        Children.ToList().ForEach(p =>
                        {
                            p.Run_status = RunStatus.Error;
                        });
                    }
                    else
                    {
                        Children.ToList().ForEach(p =>
                        {
                            p.RunData = null;
                        });
                        Children.ToList().ForEach(p =>
                        {
                            p.Message = "Page Missing.";
                        });
                        Children.ToList().ForEach(p =>
                        {
                            p.Run_status = RunStatus.Error;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as Read_Data: missing-page check, timing keys by URL-decoded name, Missing
        /// status, filter extraction, then visual processing or child reset. The load-time lookups
        /// differ, as noted at their lines.
        /// </summary>
        public void Read_Data_New(dynamic PageData, dynamic Visual_Data, bool isRun)
        {
            if (Is_Page_Missing(isRun))
            {
                return;
            }
            bool missingrunstatus = false;
            JObject pagedestails = null;
            DateTime Starttime = DateTime.Now;
            DateTime Endtime = DateTime.Now;
            try
            {
                // As in Read_Data, non-CefSharp input makes this parse throw, which is ignored so
                // the dictionary branch can run.
                pagedestails = JObject.Parse(PageData);
            }
            catch (Exception ex)
            {
            }

            if (Parent.BIModel.SelectedBrowser == Browser.CefSharp)
            {
                ////check error
                if (pagedestails.ContainsKey(HttpUtility.UrlDecode(Name) + "_Error"))
                {
                    string error = pagedestails.Property(HttpUtility.UrlDecode(Name) + "_Error").ToString();
                    if (error.Contains("Page doesnt exist"))
                    {
                        // The flag takes effect through Is_Page_Missing on a later call.
                        IsMissing = true;
                    }
                }
                //// start time
                if (pagedestails.ContainsKey(HttpUtility.UrlDecode(Name) + "_StartTime"))
                {
                    try
                    {
                        Starttime = FromUnixTime(long.Parse(pagedestails.Property(HttpUtility.UrlDecode(Name) + "_StartTime").Value.ToString()));
                    }
                    catch (Exception ex)
                    {

                    }
                    if (isRun)
                    {
                        RunStartTime = Starttime;
                    }
                    else
                    {
                        BenchmarkStartTime = Starttime;
                    }
                }
                else
                {
                    // No start key: the page's status becomes Missing below.
                    missingrunstatus = true;
                }
                //// end time
                if (pagedestails.ContainsKey(HttpUtility.UrlDecode(Name) + "_EndTime"))
                {
                    try
                    {
                        Endtime = FromUnixTime(long.Parse(pagedestails.Property(HttpUtility.UrlDecode(Name) + "_EndTime").Value.ToString()));
                    }
                    catch (Exception ex)
                    {

                    }
                    if (isRun)
                    {
                        RunEndTime = Endtime;
                    }
                    else
                    {
                        BenchmarkEndTime = Endtime;
                    }
                }
                else
                {
                    // No end key: now is used as the end, and the page is flagged missing.
                    if (isRun)
                    {
                        RunEndTime = DateTime.Now;
                    }
                    else
                    {
                        BenchmarkEndTime = DateTime.Now;
                    }
                    missingrunstatus = true;
                }
            }
            else
            {
                ////check error
                if (((IDictionary<string, object>)PageData).ContainsKey(HttpUtility.UrlDecode(Name) + "_Error"))
                {
                    string error = ((IDictionary<string, object>)PageData)[HttpUtility.UrlDecode(Name) + "_Error"].ToString();
                    if (error.Contains("Page doesnt exist"))
                    {
                        IsMissing = true;
                    }
                }
                //// start time
                if (((IDictionary<string, object>)PageData).ContainsKey(HttpUtility.UrlDecode(Name) + "_StartTime"))
                {
                    try
                    {
                        Starttime = FromUnixTime(long.Parse(((IDictionary<string, object>)PageData)[HttpUtility.UrlDecode(Name) + "_StartTime"].ToString()));
                    }
                    catch (Exception ex)
                    {

                    }
                    if (isRun)
                    {
                        RunStartTime = Starttime;
                    }
                    else
                    {
                        BenchmarkStartTime = Starttime;
                    }
                }
                else
                {
                    missingrunstatus = true;
                }
                //// end time
                if (((IDictionary<string, object>)PageData).ContainsKey(HttpUtility.UrlDecode(Name) + "_EndTime"))
                {
                    try
                    {
                        Endtime = FromUnixTime(long.Parse(((IDictionary<string, object>)PageData)[HttpUtility.UrlDecode(Name) + "_EndTime"].ToString()));
                    }
                    catch (Exception ex)
                    {

                    }
                    if (isRun)
                    {
                        RunEndTime = Endtime;
                    }
                    else
                    {
                        BenchmarkEndTime = Endtime;
                    }
                }
                else
                {
                    if (isRun)
                    {
                        RunEndTime = DateTime.Now;
                    }
                    else
                    {
                        BenchmarkEndTime = DateTime.Now;
                    }
                    missingrunstatus = true;
                }
            }
            DateTime? Loadstarttime = DateTime.Now;
            DateTime? Loadendtime = DateTime.Now;
            if (Parent.BIModel.SelectedBrowser == Browser.CefSharp)
            {
                try
                {
                    // These load-time keys use Name as stored, without URL decoding, so a name
                    // such as "Sales%20Page" is looked up as "Sales%20Page_Load_StartTime".
                    Loadstarttime = FromUnixTime(long.Parse(pagedestails.Property(Name + "_Load_StartTime").Value.ToString()));
                    Loadendtime = FromUnixTime(long.Parse(pagedestails.Property(Name + "_Load_EndTime").Value.ToString()));
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    // The dictionary branch builds its load-time keys from the raw Name in the
                    // same way.
                    Loadstarttime = FromUnixTime(long.Parse(((IDictionary<string, object>)PageData)[Name + "_Load_StartTime"].ToString()));
                    Loadendtime = FromUnixTime(long.Parse(((IDictionary<string, object>)PageData)[Name + "_Load_EndTime"].ToString()));
                }
                catch (Exception ex)
                {

                }
            }
            try
            {
                // As in Read_Data, only a run stores the rounded load seconds.
                TimeSpan span = Loadendtime.Value - Loadstarttime.Value;
                if (isRun)
                {
                    RunLoadTime = Math.Round(span.TotalSeconds, 2);
                }
            }
            catch (Exception ex)
            {
            }
            try
            {
                if (missingrunstatus)
                {
                    if (!isRun)
                    {
                        final_status = RunStatus.Missing;
                    }
                    else
                    {
                        Run_status = RunStatus.Missing;
                    }
                }
            }
            catch (Exception)
            {
            }

            // No selected visual: only a selected page extracts its filters.
            if (Children.Where(p => p.IsSelected).Count() == 0)
            {
                if (IsSelected)
                {
                    Extract_Filters(PageData, isRun, false);
                }
            }
            else
            {
                Extract_Filters(PageData, isRun, false);

                if (!missingrunstatus)
                {
                    // The visual loop below follows the same exclusion rules as Read_Data.
                    Run_status = RunStatus.Success;
                    Run_Message = "";

                    string excludevisualtypes = ConfigSharedData.Instance.ConfigSettings["PowerBIExcludeVisualTypes"].ToString();
                    string[] visual_files_to_exclude = excludevisualtypes.Split(new char[] { ',' });

                    string excludevisualfulltypes = ConfigSharedData.Instance.ConfigSettings["PowerBIExclude_Full_VisualTypes"].ToString();
                    string[] visual_files_tofull_exclude = excludevisualfulltypes.Split(new char[] { ',' });
                    foreach (PBIVisual visual in Children.Where(p => p.IsSelected).ToList())
                    {
                        visual.IsSaved = false;
                        string[] rslt;
                        rslt = Array.FindAll(visual_files_to_exclude, s => s.ToLower().Trim().Equals(visual.VisualType.ToLower().Trim()));
                        if (rslt.Count() > 0)
                        {
                            if (isRun)
                            {
                                visual.Run_status = RunStatus.Unsupported;
                            }
                            else
                            {
                                visual.final_status = RunStatus.Unsupported;
                            }
                        }
                        else
                        {
                            // The full-exclusion list is checked only when this visual's own
                            // result set is Hide.
                            if (visual.Data_ResultSet.Equals(PBIResultDataType.Hide))
                            {
                                string[] rslt1;
                                rslt1 = Array.FindAll(visual_files_tofull_exclude, s => s.ToLower().Trim().Equals(visual.VisualType.ToLower().Trim()));
                                if (rslt1.Count() > 0)
                                {
                                    if (isRun)
                                    {
                                        visual.Run_status = RunStatus.Unsupported;
                                    }
                                    else
                                    {
                                        visual.final_status = RunStatus.Unsupported;
                                    }
                                    continue;
                                }
                            }


                            // Visuals that pass both exclusion checks parse their own share of the
                            // combined data.
                            visual.Read_Data(Visual_Data, isRun);
                        }
                    }
                }
                else
                {
                    // Missing timestamps reset every child in the same way as Read_Data.
                    if (isRun)
                    {
                        Children.ToList().ForEach(p =>
                        {
                            p.RunData = null;
                        });
                        Children.ToList().ForEach(p =>
                        {
                            p.Run_Message = "Page Missing.";
                        });
                        Children.ToList().ForEach(p =>
                        {
                            p.Run_status = RunStatus.Error;
                        });
                    }
                    else
                    {
                        Children.ToList().ForEach(p =>
                        {
                            p.RunData = null;
                        });
                        Children.ToList().ForEach(p =>
                        {
                            p.Message = "Page Missing.";
                        });
                        Children.ToList().ForEach(p =>
                        {
                            p.Run_status = RunStatus.Error;
                        });
                    }
                }
            }
        }
        /// <summary>
        /// When IsMissing is set, it marks the page and every child visual Unsupported with a
        /// "missing from Report" message. It clears their data and filters, then has each visual
        /// rebuild its view data. Returns IsMissing so callers can stop.
        /// </summary>
        private bool Is_Page_Missing(bool isRun)
        {
            if (IsMissing)
            {
                if (isRun)
                {
                    Run_status = RunStatus.Unsupported;
                    Run_Message = "Page is missing from Report";
                    foreach (PBIVisual visual in Children)
                    {
                        visual.RunData = null;
                        visual.FiltersData = null;
                        visual.Run_status = RunStatus.Unsupported;
                        visual.Run_Message = "Page is missing from Report";
                        // Run data is cleared before ProcessRunVisualData runs, so the visual
                        // rebuilds from empty data.
                        visual.ProcessRunVisualData();
                    }
                }
                else
                {
                    final_status = RunStatus.Unsupported;
                    Message = "Page is missing from Report";
                    foreach (PBIVisual visual in Children)
                    {
                        visual.BenchmarkData = null;
                        visual.FiltersData = null;
                        visual.final_status = RunStatus.Unsupported;
                        visual.Message = "Page is missing from Report";
                        // The benchmark side clears BenchmarkData and then calls ProcessVisualData
                        // in the same order.
                        visual.ProcessVisualData();
                    }
                }
            }
            return IsMissing;
        }

        /// <summary>
        /// A page does no work for this override; it completes at once.
        /// </summary>
        public override async Task GetAllFilters()
        {
        }
        /// <summary>
        /// Also does no work at page level and completes at once.
        /// </summary>
        public override async Task GetTablesandColumns()
        {
        }

        /// <summary>
        /// Reads timings keyed by PageId instead of the page name, for results whose keys use the
        /// page id. Unlike Read_Data, it stores a load time in benchmark mode too, and it does not
        /// touch the visuals. Errors are logged.
        /// </summary>
        internal void Read_Durations_Times(dynamic PageData, bool isRun = false)
        {
            try
            {
                DateTime Starttime = DateTime.Now;
                bool missingrunstatus = false;
                DateTime Endtime = DateTime.Now;
                ////check error
                if (((IDictionary<string, object>)PageData).ContainsKey(HttpUtility.UrlDecode(PageId) + "_Error"))
                {
                    // The error key uses the URL-decoded PageId. The same "Page doesnt exist" text
                    // sets IsMissing.
                    string error = ((IDictionary<string, object>)PageData)[HttpUtility.UrlDecode(PageId) + "_Error"].ToString();
                    if (error.Contains("Page doesnt exist"))
                    {
                        IsMissing = true;
                    }
                }
                //// start time
                if (((IDictionary<string, object>)PageData).ContainsKey(HttpUtility.UrlDecode(PageId) + "_StartTime"))
                {
                    try
                    {
                        // A value that cannot be parsed leaves the current time as the start.
                        Starttime = FromUnixTime(long.Parse(((IDictionary<string, object>)PageData)[HttpUtility.UrlDecode(PageId) + "_StartTime"].ToString()));
                    }
                    catch (Exception)
                    {
                    }
                    if (isRun)
                    {
                        RunStartTime = Starttime;
                    }
                    else
                    {
                        BenchmarkStartTime = Starttime;
                    }
                }
                else
                {
                    missingrunstatus = true;
                }
                //// end time
                if (((IDictionary<string, object>)PageData).ContainsKey(HttpUtility.UrlDecode(PageId) + "_EndTime"))
                {
                    try
                    {
                        Endtime = FromUnixTime(long.Parse(((IDictionary<string, object>)PageData)[HttpUtility.UrlDecode(PageId) + "_EndTime"].ToString()));
                    }
                    catch (Exception)
                    {
                    }
                    if (isRun)
                    {
                        RunEndTime = Endtime;
                    }
                    else
                    {
                        BenchmarkEndTime = Endtime;
                    }
                }
                else
                {
                    // No end key: now is used as the end, and the status becomes Missing.
                    if (isRun)
                    {
                        RunEndTime = DateTime.Now;
                    }
                    else
                    {
                        BenchmarkEndTime = DateTime.Now;
                    }
                    missingrunstatus = true;
                }
                try
                {
                    if (missingrunstatus)
                    {
                        if (!isRun)
                        {
                            final_status = RunStatus.Missing;
                        }
                        else
                        {
                            Run_status = RunStatus.Missing;
                        }
                    }
                }
                catch (Exception)
                {
                }
                DateTime? Loadstarttime = DateTime.Now;
                DateTime? Loadendtime = DateTime.Now;
                try
                {
                    // Load keys use the raw PageId. A missing key throws, the error is logged, and
                    // both load time fields keep their earlier values.
                    Loadstarttime = FromUnixTime(long.Parse(((IDictionary<string, object>)PageData)[PageId + "_Load_StartTime"].ToString()));
                    Loadendtime = FromUnixTime(long.Parse(((IDictionary<string, object>)PageData)[PageId + "_Load_EndTime"].ToString()));
                    TimeSpan span = Loadendtime.Value - Loadstarttime.Value;
                    if (isRun)
                    {
                        RunLoadTime = Math.Round(span.TotalSeconds, 2);
                    }
                    else
                    {
                        // Benchmark mode writes LoadTime. For example, stamps 2.5 seconds apart
                        // give 2.5.
                        LoadTime = Math.Round(span.TotalSeconds, 2);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Turns a raw list of visual entries into VisualValidation records and returns them as
        /// UTF-8 JSON bytes for Visual_List_Json. An entry that cannot be converted is logged and
        /// left out. An empty list gives the bytes of "[]", and an error outside the loop gives
        /// null.
        /// </summary>
        internal byte[] Extract_Visuals_List_Valiadtion_New(dynamic VisualList)
        {
            ObservableCollection<VisualValidation> VisualValidationCollection = new ObservableCollection<VisualValidation>();
            byte[] jsonreadydata = null;
            try
            {
                BusyModel.SetBusyIndicator(true, $"Preparing Visual List for \"{Name}\" Page...");

                // Each entry must be a string-keyed dictionary. Anything else throws inside the
                // loop and is skipped.
                foreach (object item in (IReadOnlyCollection<object>)VisualList)
                {
                    try
                    {
                        var data = new VisualValidation((IDictionary<string, object>)item);

                        VisualValidationCollection.Add(data);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                jsonreadydata = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(VisualValidationCollection));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return jsonreadydata;
        }
        /// <summary>
        /// Same conversion as Extract_Visuals_List_Valiadtion_New, but it first finds the list
        /// under "{decoded name}_Details" and then "{decoded name}_VisualList" in a response
        /// dictionary.
        /// </summary>
        internal byte[] Extract_Visuals_List_Valiadtion(Dictionary<string, object> responseData)
        {
            ObservableCollection<VisualValidation> VisualValidationCollection = new ObservableCollection<VisualValidation>();
            byte[] jsonreadydata = null;
            try
            {
                PowerBiDataService PowerBiDataService_Current = new PowerBiDataService(BIModel);
                BusyModel.SetBusyIndicator(true, $"Preparing Visual List for \"{Name}\" Page...");
                dynamic dynamic_pagedata = null;

                // A missing Details key throws KeyNotFoundException, which is logged, and null is
                // returned.
                dynamic_pagedata = responseData[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")];
                if (!((IDictionary<string, object>)dynamic_pagedata).ContainsKey($"{HttpUtility.UrlDecode(Name)}_VisualList"))
                {
                    // With no VisualList key, null is returned, so Visual_List_Json is cleared
                    // when the result is assigned.
                    return jsonreadydata;
                }
                object dynamic_visuals_list = ((IDictionary<string, object>)dynamic_pagedata)[$"{HttpUtility.UrlDecode(Name)}_VisualList"];
                foreach (object item in (IReadOnlyCollection<object>)dynamic_visuals_list)
                {
                    try
                    {
                        var data = new VisualValidation((IDictionary<string, object>)item);

                        VisualValidationCollection.Add(data);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                // Serialization covers the whole collection at once, so one entry that failed
                // earlier does not stop the others.
                jsonreadydata = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(VisualValidationCollection));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return jsonreadydata;
        }

        /// <summary>
        /// Builds PBIVisual children from an already extracted visual list, and fills
        /// Visual_List_Json when Comp_Visual_List is set. Every error is logged, not thrown.
        /// </summary>
        public void Extract_Visuals_List_New(dynamic VisualList)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, $"Preparing Visuals List for \"{Name}\" Page...");
                try
                {
                    // Children are built only when the page has none, so calling again keeps the
                    // visuals that already exist.
                    if (Children.Count() == 0)
                    {
                        foreach (dynamic item in (IReadOnlyCollection<dynamic>)VisualList)
                        {
                            try
                            {
                                // Each new visual takes the page's model, ids, test plan and
                                // result-set type, and has this page as its parent, so its own
                                // scripts and keys match this page.
                                PBIVisual Visual = new PBIVisual((IDictionary<string, object>)item);
                                Visual.BIModel = BIModel;
                                Visual.GroupId = GroupId;
                                Visual.ReportId = ReportId;
                                Visual.PageId = PageId;
                                Visual.Parent = this;
                                Visual.TestPlan = TestPlan;
                                Visual.Data_ResultSet = Data_ResultSet;
                                // Adds go through the application dispatcher, so the collection
                                // bound to the view changes on that dispatcher.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    Children.Add(Visual);
                                });
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                    }
                    // Comparison output is made from the raw list, whether or not children were
                    // just created.
                    if (Comp_Visual_List)
                    {
                        Visual_List_Json = Extract_Visuals_List_Valiadtion_New(VisualList);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Reads one benchmark response for this page. It takes start, end and load times and
        /// filters from the "_Data" entry, adds visuals from the "_VisualList" inside the
        /// "_Details" entry, and stores BenchmarkData from the plan/case/name key. Edge returns
        /// both entries as JSON text; other browsers return dictionaries.
        /// </summary>
        internal void Extract_Visuals_List(Dictionary<string, object> responseData, PBIReport report)
        {
            try
            {
                PowerBiDataService PowerBiDataService_Current = new PowerBiDataService(BIModel);
                BusyModel.SetBusyIndicator(true, $"Preparing Visual List for \"{Name}\" Page...");
                dynamic dynamic_pagedata = null;

                // The indexer throws if the _Data entry is missing, and the outer catch only logs
                // it.
                dynamic_pagedata = responseData[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Data")];
                JObject j_xyz = null;
                // For Edge the entry is a JSON string and is parsed into j_xyz. Later Edge steps
                // reuse j_xyz, so it must be set here first.
                if (report.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                {
                    j_xyz = JObject.Parse(dynamic_pagedata);
                    if (j_xyz.ContainsKey(HttpUtility.UrlDecode(Name) + "_StartTime"))
                    {
                        try
                        {
                            // Casting the token to object makes ToString work on the value itself
                            // before the long parse.
                            DateTime date1 = FromUnixTime(long.Parse(((object)j_xyz.Property(HttpUtility.UrlDecode(Name) + "_StartTime").Value).ToString()));
                            BenchmarkStartTime = date1;
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                else
                {
                    // Other browsers give a dictionary, read by key with the same URL-decoded name
                    // suffix.
                    if (((IDictionary<string, object>)dynamic_pagedata).ContainsKey(HttpUtility.UrlDecode(Name) + "_StartTime"))
                    {
                        try
                        {
                            DateTime date1 = FromUnixTime(long.Parse(((IDictionary<string, object>)dynamic_pagedata)[HttpUtility.UrlDecode(Name) + "_StartTime"].ToString()));
                            BenchmarkStartTime = date1;
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }

                if (report.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                {
                    // On Edge, a missing end key leaves BenchmarkEndTime as it was.
                    if (j_xyz.ContainsKey(HttpUtility.UrlDecode(Name) + "_EndTime"))
                    {
                        try
                        {
                            DateTime enddate1 = FromUnixTime(long.Parse(((object)j_xyz.Property(HttpUtility.UrlDecode(Name) + "_EndTime").Value).ToString()));
                            BenchmarkEndTime = enddate1;
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                else
                {
                    // For other browsers a missing or unparsable end time throws, and the catch
                    // uses now.
                    try
                    {
                        DateTime enddate1 = FromUnixTime(long.Parse(((IDictionary<string, object>)dynamic_pagedata)[HttpUtility.UrlDecode(Name) + "_EndTime"].ToString()));
                        BenchmarkEndTime = enddate1;
                    }
                    catch (Exception ex)
                    {
                        BenchmarkEndTime = DateTime.Now;
                    }
                }


                DateTime? starttime = DateTime.Now;
                DateTime? endtime = DateTime.Now;
                // Both load times are read together. If either fails, the error is logged and
                // LoadTime keeps its earlier value.
                try
                {
                    if (report.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                    {
                        starttime = FromUnixTime(long.Parse(((object)j_xyz.Property(HttpUtility.UrlDecode(Name) + "_Load_StartTime").Value).ToString()));
                        endtime = FromUnixTime(long.Parse(((object)j_xyz.Property(HttpUtility.UrlDecode(Name) + "_Load_EndTime").Value).ToString()));
                    }
                    else
                    {
                        starttime = FromUnixTime(long.Parse(((IDictionary<string, object>)dynamic_pagedata)[HttpUtility.UrlDecode(Name) + "_Load_StartTime"].ToString()));
                        endtime = FromUnixTime(long.Parse(((IDictionary<string, object>)dynamic_pagedata)[HttpUtility.UrlDecode(Name) + "_Load_EndTime"].ToString()));
                    }
                    TimeSpan span = endtime.Value - starttime.Value;
                    // Rounded to two decimals; for example, a 3.456-second span gives 3.46.
                    LoadTime = Math.Round(span.TotalSeconds, 2);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

                ////Filters
                Extract_Filters(dynamic_pagedata, false, false);

                // From here on, dynamic_pagedata is the _Details entry, not the _Data entry used
                // above.
                dynamic_pagedata = responseData[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")];
                BusyModel.SetBusyIndicator(true, $"Preparing Visuals List for \"{Name}\" Page...");
                if (report.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                {
                    j_xyz = JObject.Parse(dynamic_pagedata);
                    if (!j_xyz.ContainsKey(HttpUtility.UrlDecode(Name) + "_VisualList"))
                    {
                        // Returning here skips the BenchmarkData step at the end, so BenchmarkData
                        // keeps its earlier value.
                        return;
                    }
                    // The property's text is parsed again as a JArray, and each element becomes
                    // one PBIVisual.
                    JArray arrayobj = JArray.Parse(((object)j_xyz.Property(HttpUtility.UrlDecode(Name) + "_VisualList").Value).ToString());
                    foreach (JObject item in arrayobj)
                    {
                        try
                        {
                            PBIVisual V = new PBIVisual(item);

                            V.BIModel = BIModel;
                            V.GroupId = GroupId;
                            V.ReportId = ReportId;
                            V.PageId = PageId;
                            V.Parent = this;
                            V.TestPlan = TestPlan;
                            V.Data_ResultSet = Data_ResultSet;

                            // On Edge, visuals are merged: only ones with no matching child are
                            // added, so a repeat benchmark does not duplicate them.
                            if (!VisualExistsinPage(V))
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                { 
                                    Children.Add(V);
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                }
                else
                {
                    // For other browsers, a missing VisualList key also ends the method before
                    // BenchmarkData is set.
                    if (!((IDictionary<string, object>)dynamic_pagedata).ContainsKey(HttpUtility.UrlDecode(Name) + "_VisualList"))
                    {
                        return;
                    }

                    dynamic dynamic_visuals_list = ((IDictionary<string, object>)dynamic_pagedata)[HttpUtility.UrlDecode(Name) + "_VisualList"];
                    try
                    {
                        // For other browsers, visuals are created only when the page has none,
                        // unlike the Edge merge above.
                        if (Children.Count() == 0)
                        {
                            foreach (dynamic item in (IReadOnlyCollection<dynamic>)dynamic_visuals_list)
                            {
                                try
                                {
                                    PBIVisual Visual = new PBIVisual((IDictionary<string, object>)item);

                                    Visual.BIModel = BIModel;
                                    Visual.GroupId = GroupId;
                                    Visual.ReportId = ReportId;
                                    Visual.PageId = PageId;
                                    Visual.Parent = this;

                                    Visual.TestPlan = TestPlan;
                                    Visual.Data_ResultSet = Data_ResultSet;
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    { 
                                        Children.Add(Visual);
                                    });
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                            }
                        }
                        // Only this branch fills Visual_List_Json for comparison; the Edge branch
                        // does not.
                        if (Comp_Visual_List)
                        {
                            Visual_List_Json = Extract_Visuals_List_Valiadtion(responseData);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                // The key is plan id, test case id and decoded page name joined by underscores,
                // for example "P1_C7_Sales Page".
                if (responseData.ContainsKey(string.Format("{0}_{1}_{2}", TestPlan.Id, TestCaseId, HttpUtility.UrlDecode(Name))))
                {
                    if (report.BIModel.SelectedBrowser == Browser.EdgeBrowser)
                    {
                        // For Edge the key is checked in responseData, but the bytes are read from
                        // the Details JSON in j_xyz.
                        BenchmarkData = (byte[])j_xyz.Property(TestPlan.Id + "_" + TestCaseId + "_" + HttpUtility.UrlDecode(Name)).Value;
                    }
                    else
                    {
                        BenchmarkData = (byte[])responseData[TestPlan.Id + "_" + TestCaseId + "_" + HttpUtility.UrlDecode(Name)];
                    }
                }
                else
                {
                    // With no such key, any earlier benchmark bytes are dropped.
                    BenchmarkData = null;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Builds, but does not run, the visual data export script for this page: page activation,
        /// one data step per scriptable visual with the completion flag on the last one, then the
        /// export-complete check. is_benchmark false lets a mapped page name take the place of
        /// Name.
        /// </summary>
        public DataTable PrepareScripts_Visual_Data(bool is_benchmark = false)
        {
            DataTable SeleniumCommands;

            PowerBiDataService PowerBiDataService_Current = new PowerBiDataService(BIModel);

            SeleniumCommands = PowerBiDataService_Current.SeleniumCommandsSchemaStructure;

            bool is_page_filters = false;
            // Page filters are requested whenever the parent has Get_Page_Filters set, whether or
            // not this page already holds filters.
            if (Parent.Get_Page_Filters)
            {
                is_page_filters = true;
            }
            string filter_text = Apply_Filters_Text();
            string page_name = Name;
            // For a run, a non-empty Mapping_Page_Name directs the script at the mapped page. The
            // same name is used for every visual step and for the completion check.
            if (!is_benchmark && !string.IsNullOrEmpty(Mapping_Page_Name))
            {
                page_name = Mapping_Page_Name;
            }
            // is_page_filters is passed as both the third and the fifth argument.
            DataTable DataTable0 = PowerBiDataService_Current.Set_Page_Active(page_name, BIModel, is_page_filters, filter_text, is_page_filters);

            foreach (DataRow row in DataTable0.Select())
            {
                SeleniumCommands.Rows.Add(row.ItemArray);
            }

            int count = 0;
            bool iscompleted = false;
            string excludevisualtypes = ConfigSharedData.Instance.ConfigSettings["PowerBIExcludeVisualTypes"].ToString();
            string[] visual_files_to_exclude = excludevisualtypes.Split(new char[] { ',' });

            string excludevisualfulltypes = ConfigSharedData.Instance.ConfigSettings["PowerBIExclude_Full_VisualTypes"].ToString();
            string[] visual_files_tofull_exclude = excludevisualfulltypes.Split(new char[] { ',' });
            // Counts the visuals that the loop below will script: not missing, not in the
            // always-excluded list, and not fully excluded while the page's result set is Hide.
            // For example, four visuals with one excluded type give 3.
            int scriptable_count = Children.Where(p => !p.IsMissing).Cast<PBIVisual>().Count(v => !visual_files_to_exclude.Any(s => s.ToLower().Trim().Equals(v.VisualType.ToLower().Trim())) && !(Data_ResultSet.Equals(PBIResultDataType.Hide) && visual_files_tofull_exclude.Any(s => s.ToLower().Trim().Equals(v.VisualType.ToLower().Trim()))));
            // Missing visuals are left out before any type check, so they never receive a data
            // step.
            foreach (PBIVisual Visual in Children.Where(p => !p.IsMissing).ToList())
            {
                string[] rslt;
                rslt = Array.FindAll(visual_files_to_exclude, s => s.ToLower().Trim().Equals(Visual.VisualType.ToLower().Trim()));
                if (rslt.Count() > 0)
                {
                    continue;
                }
                else
                {
                    // This test uses the page's Data_ResultSet, not the visual's own value.
                    if (Data_ResultSet.Equals(PBIResultDataType.Hide))
                    {
                        string[] rslt1;
                        rslt1 = Array.FindAll(visual_files_tofull_exclude, s => s.ToLower().Trim().Equals(Visual.VisualType.ToLower().Trim()));
                        if (rslt1.Count() > 0)
                        {
                            continue;
                        }
                    }
                    count++;
                }
                // count only grows for visuals that are not excluded, so it is compared with
                // the number of scriptable visuals. The last scriptable visual gets the
                // completion flag.
                if (count == scriptable_count)
                {
                    iscompleted = true;
                }

                string visual_filter_Text = Visual.Apply_Filters_Text();
                // The visual filter flag is copied from the parent report's Get_Visual_Filters;
                // the check below does not change it.
                bool is_Visual_Filters = Parent.Get_Visual_Filters;
                if (Parent.Get_Visual_Filters)
                {
                    is_Visual_Filters = true;
                }

                // Same row limit fallback as in Benchmark: a zero or negative CompareRowsCount
                // uses the MaxRowsCount config value.
                int RowsCount = Settings.CompareRowsCount;
                if (RowsCount <= 0)
                {
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out RowsCount);
                }
                // Visuals are named by VisualId in this script.
                DataTable dt4 = PowerBiDataService_Current.Get_Visual_Data(BIModel, page_name, Visual.VisualId, iscompleted, Data_ResultSet, RowsCount, visual_filter_Text, is_Visual_Filters);

                foreach (DataRow row in dt4.Select())
                {
                    SeleniumCommands.Rows.Add(row.ItemArray);
                }
            }
            // The export-complete check is appended after every visual step, so it runs last.
            DataTable DataTable2 = PowerBiDataService_Current.Check_Page_Export_Complete(page_name);
            foreach (DataRow row in DataTable2.Select())
            {
                SeleniumCommands.Rows.Add(row.ItemArray);
            }

            // The caller runs the returned table through whichever browser it chooses.
            return SeleniumCommands;
        }

    }
}
