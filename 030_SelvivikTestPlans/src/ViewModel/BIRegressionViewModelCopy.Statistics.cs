/*
 * Runs a regression view's statistics, run and benchmark actions for dashboards. It builds the
 * run-status pie chart and records which dashboards have user statistics turned on in a statistics
 * database. It loads per-user execution history into a nested dictionary keyed by test plan,
 * report and user, and imports or exports dashboard URLs as text files. RunAction turns each
 * selected dashboard into a Ready run model under a new run history and hands DashboardRun to the
 * KPI chart runner, which saves each result as its task completes. StopRunsAction and DashboardRun
 * share IsStopEnable, so clearing it makes later runs return as Checking without running.
 */
#region Using

using Selvivik.Entities;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Selvivik.Lib;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Common.Helper;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Common.Events;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Selvivik.Common.Configuration;
using System.Diagnostics;
using Selvivik.TestPlans.Dashboard;
using System.Threading.Tasks;
using Selvivik.WindowPages;
using System.IO;
using System.Text;
using System.Data;
using Selvivik.TestPlans.Dashboard.Resources.Help;
using Selvivik.Common.Converters;
using Selvivik.Data.Service;
using Math = System.Math;
using Selvivik.Data;
using System.Data.SqlClient;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common.Data;
using Microsoft.Win32;
#endregion

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModelCopy : SchedulerViewModelBase
    {
        #region Private Methods

        /// <summary>
        /// Builds pie chart slices for the selected run. It finds the history entry whose Id
        /// matches SelectedRunHistory, groups that run's results by RunStatus and makes one slice
        /// per status. The slice value is the count and the colour comes from the shared colour
        /// map. For example, 3 Success and 1 Error results give two slices valued 3 and 1.
        /// </summary>
        private void LoadPieChartData()
        {
            ChartModelCollection chartCollection = new ChartModelCollection();
            // Every status that appears in the run needs an entry in this map, because the indexer
            // lookup below throws on a missing key.
            Dictionary<EStatus, string> colorset = ColourCodes.Instance.GetColourCodes();
            Logger4Net.Write(LogLevel.Debug, $"Loading run history pie chart details for selected run.");
            Is_BusyModel.ChangeMessage("Loading run history pie chart details for selected run.. Please wait...");
            foreach (var SelRun in RunHistoryCollection)
            {
                // The loop only confirms that the selected run is in the history collection; the
                // results themselves are read from SelectedRunHistory.
                if (SelectedRunHistory.Id == SelRun.Id)
                {
                    // Grouping on an anonymous type that holds only RunStatus gives one group per
                    // distinct status, and the enum description becomes the slice label.
                    var runResultsGrouped = (from r in SelectedRunHistory.Collection
                                             group r by new
                                             {
                                                 r.RunStatus
                                             }
                                             into grp
                                             select new
                                             {
                                                 DisplayName = EnumHelper.GetEnumDescription(grp.Key.RunStatus),
                                                 Status = grp.Key.RunStatus,
                                                 Total = grp.Count()
                                             }).ToList();

                    foreach (var result in runResultsGrouped)
                    {
                        chartCollection.Add(new ChartModel()
                        {
                            Value = result.Total,
                            Name = result.DisplayName,
                            Color = new SolidColorBrush(Selvivik.Common.Helper.HexToColor.GetColorFromHexString(colorset[result.Status])),
                        });
                    }
                }
            }

            // The old collection is emptied and the change raised before the new collection is
            // assigned, so bound charts first see an empty set and then the new slices.
            PieChartCollection?.Clear();
            OnPropertyChanged(() => PieChartCollection);
            PieChartCollection = new ChartModelCollection(chartCollection.OrderByDescending(o => o.Time));
        }

        /// <summary>
        /// Records which dashboards have user statistics turned on. It runs only when there are
        /// more than 15 dashboards and the settings flag is set, so 15 dashboards do nothing and 16
        /// go ahead. Each dashboard's BI model is reloaded by Id. When the dashboard's info also
        /// enables statistics, the model is added once a connection to the statistics database
        /// opens. The collection is then registered for this test plan and saved.
        /// </summary>
        private async Task LoadStatisticsData()
        {
            try
            {
                if (DashboardCollection.Count > 15 && DashSettingDataContext.RunUserStatistics == true)
                {
                    BIModelCollection userCollection = new BIModelCollection();
                    if (DashSettingDataContext.RunUserStatistics == true)
                    {
                        foreach (DashboardModel SelObj in DashboardCollection)
                        {
                            // A dashboard without its own BI model falls back to the view model's
                            // current one. The reload by Id then replaces it with the stored copy,
                            // and a null result skips the dashboard.
                            BIModel bIModel = SelObj.BIModel ?? BIModel;
                            bIModel = Selvivik.Lib.DataService.BIService.GetBIModelById(bIModel.Id);
                            if (bIModel != null)
                            {
                                DashboardInfoModel dashboardInfo = new DashboardInfoModel(SelObj.DashboardName, SelObj.Folder);
                                if (dashboardInfo.RunUserStatistics == true)
                                {
                                    // The connection string is read from the shared config, and a
                                    // new connection is opened and disposed for each dashboard.
                                    using (SqlConnection sourceConn = new SqlConnection(ConfigSharedData.Instance.ConfigSettings["DashboardStatsConnectionString"] as string))
                                    {
                                        sourceConn.Open();
                                        if (sourceConn.State != ConnectionState.Closed)
                                        {
                                            // The model is added before the table check, so it
                                            // stays in the collection whichever way the check and
                                            // the dialog go.
                                            userCollection.Add(bIModel);
                                            using (StatisticsDBService statisticsDBService = new StatisticsDBService(sourceConn))
                                            {
                                                if (statisticsDBService.CheckReportExecutionTable() == false)
                                                {
                                                    // The user is asked before the table is made. Yes
                                                    // creates it on a worker task, and No breaks out of
                                                    // the whole dashboard loop but keeps what was
                                                    // collected so far.
                                                    MessageBoxResult res = DialogHelper.ShowMessageDlg(StringResources.Warning, "Table dbo.ReportExecution doesn't exist in database. Do you want to create it now?", MessageBoxButton.YesNo);
                                                    if (res == MessageBoxResult.Yes)
                                                    {
                                                        await Task.Factory.StartNew(() => statisticsDBService.CreateReportExecutionTable());
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    // When the table already exists the loop goes on
                                                    // to the next dashboard.
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Registration passes a fixed true here, while LoadSelectedUserStatistics
                    // passes the settings value. Both calls still run after a No answer has ended
                    // the loop early.
                    DashboardStatisticsCollection.Instance.Add(userCollection, this.TestPlan.Id, true);
                    BIService.SaveDashboardStatistics(userCollection, false);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the database work, the dialog or the save is logged and
                // swallowed, so a caller awaiting this task never sees it.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The steps run in order: the wizard moves forward, then the pie chart is built from the
        /// selected run, then statistics are recorded. Being async void, the handler cannot be
        /// awaited by whoever calls it.
        /// </summary>
        private async void SaveAction()
        {
            EventsHandler_OnDashboardNext(null, new CommonEventArgs(""));
            LoadPieChartData();
            await LoadStatisticsData();
        }

        /// <summary>
        /// Gathers the names of the selected BI users and roles from the groups. It then repeats
        /// the statistics registration done by LoadStatisticsData without saving it. If this test
        /// plan has a statistics entry, it loads execution history for each report page in that
        /// entry, using value as the user name.
        /// </summary>
        private async Task LoadSelectedUserStatistics(string value)
        {
            bool isValid = true;
            List<string> userNames = new List<string>();
            List<string> roles = new List<string>();
            // Users and roles are told apart by the group Type, and only ticked groups are taken.
            foreach (var item in GroupsCollection.Where(g => g.Type == AccessGroupsType.BIUser))
            {
                if (item.IsSelected == true)
                {
                    userNames.Add(item.Name);
                }
            }
            foreach (var item in GroupsCollection.Where(g => g.Type == AccessGroupsType.BIRoles))
            {
                if (item.IsSelected == true)
                {
                    roles.Add(item.Name);
                }
            }
            if (isValid)
            {
                try
                {
                    // This is the same gate as in LoadStatisticsData: more than 15 dashboards and
                    // the settings flag on.
                    if (DashboardCollection.Count > 15 && DashSettingDataContext.RunUserStatistics == true)
                    {
                        BIModelCollection userCollection = new BIModelCollection();

                        foreach (DashboardModel SelObj in DashboardCollection)
                        {
                            BIModel bIModel = SelObj.BIModel ?? BIModel;
                            bIModel = Selvivik.Lib.DataService.BIService.GetBIModelById(bIModel.Id);
                            if (bIModel != null)
                            {
                                DashboardInfoModel dashboardInfo = new DashboardInfoModel(SelObj.DashboardName, SelObj.Folder);
                                if (dashboardInfo.RunUserStatistics == true)
                                {
                                    using (SqlConnection sourceConn = new SqlConnection(ConfigSharedData.Instance.ConfigSettings["DashboardStatsConnectionString"] as string))
                                    {
                                        sourceConn.Open();
                                        if (sourceConn.State != ConnectionState.Closed)
                                        {
                                            userCollection.Add(bIModel);
                                            using (StatisticsDBService statisticsDBService = new StatisticsDBService(sourceConn))
                                            {
                                                if (statisticsDBService.CheckReportExecutionTable() == false)
                                                {
                                                    MessageBoxResult res = DialogHelper.ShowMessageDlg(StringResources.Warning, "Table dbo.ReportExecution doesn't exist in database. Do you want to create it now?", MessageBoxButton.YesNo);
                                                    if (res == MessageBoxResult.Yes)
                                                    {
                                                        await Task.Factory.StartNew(() => statisticsDBService.CreateReportExecutionTable());
                                                    }
                                                    else
                                                    {
                                                        // A No answer ends the dashboard loop, and the
                                                        // models collected up to that point are still
                                                        // registered below.
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The settings flag is passed through here, unlike the fixed true used in
                        // LoadStatisticsData.
                        DashboardStatisticsCollection.Instance.Add(userCollection, TestPlan.Id, DashSettingDataContext.RunUserStatistics);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

                // This check runs even when the registration above was skipped or failed, so an
                // entry left from an earlier call is still used.
                if (DashboardStatisticsCollection.Instance.Any(c => c.Id == TestPlan.Id))
                {
                    foreach (DashboardPageDataCollection dataCollection in DashboardStatisticsCollection.Instance.FirstOrDefault(d => d.Id == TestPlan.Id).Collection)
                    {
                        DashboardModel d = new DashboardModel(this.TestPlan.Id, dataCollection.Name, dataCollection.FolderName);
                        // Each report's history load is started through the task factory, with
                        // value passed as both the state and the user name. Each StartNew call is
                        // awaited before the loop moves to the next report.
                        await Task.Factory.StartNew((_) => LoadSelectedDashboardStatisticsDetails(dataCollection.Name, value), value, TaskCreationOptions.AttachedToParent);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one report's execution history from the statistics database and keeps the rows for
        /// one user. Each kept row becomes a DashboardUserInstance filled from fixed column
        /// positions: 0 time, 1 status, 2 IP address, 3 user name, 4 request URL, 5 protocol, 6
        /// prompt value and 7 folder. The list is stored under DashboardUserCollection[test plan
        /// Id][report][user] and the collection is persisted. Nothing is stored when the query
        /// returns no rows or statistics are off for the report.
        /// </summary>
        private async Task LoadSelectedDashboardStatisticsDetails(string report, string user)
        {
            {

                List<DashboardUserInstance> userList = new List<DashboardUserInstance>();
                try
                {
                    // Dashboard info is looked up by report name and the selected project's name,
                    // so SelectedProject must be set before this runs.
                    DashboardInfoModel dashboardInfo = new DashboardInfoModel(report, DashSettingDataContext.SelectedProject.Name);
                    if (dashboardInfo.RunUserStatistics == true)
                    {
                        using (SqlConnection sourceConn = new SqlConnection(ConfigSharedData.Instance.ConfigSettings["DashboardStatsConnectionString"] as string))
                        {
                            sourceConn.Open();
                            if (sourceConn.State != ConnectionState.Closed)
                            {
                                using (StatisticsDBService statisticsDBService = new StatisticsDBService(sourceConn))
                                {
                                    // History is filtered by report, project name, the BI type as
                                    // text and the BI model name.
                                    DataTable dt = statisticsDBService.FetchExecutionHistory(report, DashSettingDataContext.SelectedProject.Name, BIModel.BIType.ToString(), BIModel.Name);
                                    if (dt.Rows.Count > 0)
                                    {
                                        foreach (DataRow dr in dt.Rows)
                                        {
                                            // The BI model is reloaded by Id for every row, so the
                                            // instance values come from its stored copy rather
                                            // than from the view model's.
                                            BIModel bIModel = Selvivik.Lib.DataService.BIService.GetBIModelById(BIModel.Id);

                                            DashboardModel m = new DashboardModel(this.TestPlan.Id, report, "");
                                            DashboardUserInstance userInstance = null;
                                            //Note: Insert or add only when the user match wtih user name
                                            if (user == dr[3].ToString())
                                            {
                                                // When the user is the BI model's own login, the
                                                // instance carries the model's version and name.
                                                // Otherwise it describes an impersonated session,
                                                // with a fixed version string and both the
                                                // impersonated and the row's user names in Instance.
                                                if (user == BIModel.UserName)
                                                {
                                                    userInstance = new DashboardUserInstance()
                                                    {
                                                        BIVersion = bIModel.BIVersion,
                                                        Environment = bIModel.Environment,
                                                        Instance = bIModel.Name,
                                                        Folder = dr[7].ToString(),
                                                        UserName = user
                                                    };
                                                }
                                                else
                                                {
                                                    userInstance = new DashboardUserInstance()
                                                    {
                                                        BIVersion = "11.2.0.0",
                                                        Environment = bIModel.Environment,
                                                        Instance = $"ImpersonateUserName: {bIModel.ImpersonateUserName}, UserName: {user}",
                                                        Folder = dr[7].ToString(),
                                                        UserName = user
                                                    };
                                                }

                                                // The row is kept only if the report is open in the
                                                // test plan window's tree. Some DashboardCategory
                                                // item must hold a page object whose dashboard model
                                                // has the same ModelId and DashboardName as m. The
                                                // casts require every category's Source and page
                                                // objects to be of these runtime types.
                                                var isExist = TestPlanWindow.Instance.Tree.Items.Where(i => i is DashboardCategory).Any(row =>
                                                                    ((DashboardCategory)row).Any(dcat =>
                                                                    ((WindowPageRuntimeSource)dcat.Source).PageObjects.Any(
                                                                        d => ((DashboardPageRuntimeObject)d).DashboardObject.DashboardModel.ModelId == m.ModelId &
                                                                              ((DashboardPageRuntimeObject)d).DashboardObject.DashboardModel.DashboardName == m.DashboardName)));
                                                if (isExist == true)
                                                {
                                                    // After the spaces are removed, the rest must match
                                                    // yyyyMMddHHmmss exactly. Anything else makes
                                                    // ParseExact throw, which the catch below logs, and
                                                    // the method then ends before the list is stored.
                                                    string datastring = dr[0].ToString().Replace(" ", "");
                                                    DateTime parsedDate;
                                                    string format = "yyyyMMddHHmmss";
                                                    parsedDate = DateTime.ParseExact(datastring, format, null);
                                                    userInstance.DateExported = parsedDate;
                                                    userInstance.IpAddress = dr[2].ToString();
                                                    userInstance.PromptValue = dr[6].ToString();
                                                    userInstance.Protocol = dr[5].ToString();
                                                    userInstance.RequestUrl = dr[4].ToString();
                                                    userInstance.Status = dr[1].ToString();
                                                    userInstance.DashboardModelId = m.ModelId;
                                                    userList.Add(userInstance);
                                                }
                                            }
                                        }
                                        // There are three cases. If both the plan and the report
                                        // are present, this user's list is set, adding or
                                        // replacing it. If the plan is present without the report,
                                        // a new report entry holding just this user is added. If
                                        // the plan is absent, the whole nested entry is made.
                                        if (this.DashboardUserCollection.ContainsKey(TestPlan.Id))
                                        {
                                            if (this.DashboardUserCollection[TestPlan.Id].ContainsKey(report))
                                            {
                                                // If this user already has a list for this report,
                                                // it is replaced by the new one.
                                                this.DashboardUserCollection[TestPlan.Id][report][user] = userList;
                                            }
                                            else
                                            {
                                                Dictionary<string, List<DashboardUserInstance>> dict = new Dictionary<string, List<DashboardUserInstance>>();
                                                if (!dict.Keys.Contains(user))
                                                {
                                                    dict.Add(user, userList);
                                                }
                                                this.DashboardUserCollection[TestPlan.Id].Add(report, dict);
                                            }
                                        }
                                        else
                                        {
                                            var data = new Dictionary<string, List<DashboardUserInstance>>
                                            {
                                                {user, userList}
                                            };
                                            DashboardUserCollection.Add(TestPlan.Id, new Dictionary<string, Dictionary<string, List<DashboardUserInstance>>> { { report, data } });
                                        }
                                        // This is persisted after every report that returned rows,
                                        // even when no row matched the user and the stored list is
                                        // empty.
                                        SavePersistedDashboardUserData();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

                userList.Clear();
                userList = null;
            }
        }

        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
        }

        /// <summary>
        /// Adds the dashboards of a BI model dropped onto the view, unless a dashboard already
        /// refers to a BI model with the same Id. In that case only an Info line is logged. New
        /// dashboards come back from AddDashboards and are selected as they are added.
        /// </summary>
        private async void OnBIModelDragged(BIModel model)
        {
            if (DashboardCollection.Any(d => d.BIModel?.Id == model.Id) == false)
            {
                // A failed add gives back an empty collection, so the loop adds nothing.
                DashboardModelCollection newdashboardCollection = await AddDashboards(model);
                foreach (DashboardModel dashboardModel in newdashboardCollection)
                {
                    dashboardModel.IsSelected = true;
                    DashboardCollection.Add(dashboardModel);
                }
            }
            else
            {
                Logger4Net.Write(LogLevel.Info, () => $"BI data source '{model.Name}' is already dragged and configured for this workflow");
            }
        }

        /// <summary>
        /// On initialize, the BI model is set to the entry in BICollection whose Id matches the
        /// test plan's BI model. Failing that it takes the first entry, which is null when the
        /// collection is empty.
        /// </summary>
        private void EventsHandler_OnInitalize(object sender, CommonEventArgs e)
        {
            if (e.IsInitialize)
            {
                // The change to the collection is raised before the collection is searched.
                OnPropertyChanged(() => BICollection);
                var biModel = BICollection.Where(b => b.Id == TestPlan.BIModel.Id).FirstOrDefault();
                if (biModel != null)
                {
                    BIModel = biModel;
                }
                else
                {
                    BIModel = BICollection.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Moves the wizard forward three steps by sending "Next" to NavigationAction three times.
        /// The sender and the event arguments are ignored, and callers pass null and an empty
        /// event.
        /// </summary>
        private void EventsHandler_OnDashboardNext(object sender, CommonEventArgs e)
        {
            {
                object param = "Next";
                for (int i = 0; i < 3; i++)
                {
                    NavigationAction(param);
                }
            }
        }

        /// <summary>
        /// Returns an empty collection when model is null or the add throws. The busy indicator is
        /// turned off when the add finishes, whether or not it throws.
        /// </summary>
        private async Task<DashboardModelCollection> AddDashboards(BIModel model)
        {
            // The collection starts empty, so a null model or a failed add returns an empty
            // collection rather than null.
            DashboardModelCollection dashboardCollection = new DashboardModelCollection();
            if (model != null)
            {
                Is_BusyModel.ChangeMessage($"adding report to workflow '{TestPlan.Name}' .. Please wait..");
                Is_BusyModel.SetBusyIndicator(true);
                try
                {
                    dashboardCollection = await Selvivik.TestPlans.Dashboard.Utility.BIDashboardUtils.AddDashboards(TestPlan, model);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
            return dashboardCollection;
        }

        /// <summary>
        /// Checks the connection fields only when the current progress step has Id 1; on any other
        /// step it returns true with no checks. Each failed check adds one line from the error
        /// message table, looked up by code. All checks run, so every problem is reported together.
        /// For example, an empty Name and no selected group give two lines and false. The text is
        /// stored in _message only on failure.
        /// </summary>
        private bool Validate()
        {
            bool result = true;
            if (SelectedProgressItem.Id == 1)
            {
                StringBuilder message = new StringBuilder("");
                // Name, Url and UserName are trimmed before the test, so they must not be null,
                // and values made only of spaces count as empty.
                if (string.IsNullOrEmpty(BIModel.Name.Trim()))
                {
                    message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV133").ToString());
                    result = false;
                }
                if (string.IsNullOrEmpty(BIModel.Url.Trim()))
                {
                    message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV134").ToString());
                    result = false;
                }
                if (string.IsNullOrEmpty(BIModel.UserName.Trim()))
                {
                    message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV135").ToString());
                    result = false;
                }

                if (string.IsNullOrEmpty(TestPlan.Name.Trim()))
                {
                    message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV197").ToString());
                    result = false;
                }

                // At least one group of either type, user or role, must be ticked.
                if (GroupsCollection.Where(g => g.IsSelected == true).ToList().Count() == 0)
                {
                    message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV137").ToString());
                    result = false;
                }

                // The impersonation and act-as user names are required only when their switches
                // are on.
                if (BIModel.IsImpersonate)
                {
                    if (string.IsNullOrEmpty(BIModel.ImpersonateUserName.Trim()))
                    {
                        message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV198").ToString());
                        result = false;
                    }
                }

                if (BIModel.IsActAs)
                {
                    if (string.IsNullOrEmpty(BIModel.ActAsUserName.Trim()))
                    {
                        message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV320").ToString());
                        result = false;
                    }
                }
                if (!result)
                {
                    _message = message.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false when validation fails or Login throws, and true otherwise. Login runs on a
        /// worker task with the busy indicator on. An exception there comes back through the await
        /// and is caught below.
        /// </summary>
        private async Task<bool> CheckConnections()
        {
            bool success = true;
            try
            {
                if (Validate())
                {
                    Is_BusyModel.ChangeMessage("checking connectivity .. Please wait..");
                    await Task.Factory.StartNew(() =>
                     {
                         Is_BusyModel.SetBusyIndicator(true);
                         try
                         {
                             // The session Id is not kept; all that counts is whether Login
                             // returns without throwing.
                             var SessionId = TestPlanWindow.Instance.WebIntelligenceAPIInstance.Login(BIModel);
                         }
                         finally
                         {
                             // The busy indicator is turned off even if Login throws. The error is
                             // only written to the debug log.
                             Is_BusyModel.SetBusyIndicator(false);
                         }
                     });
                }
                else
                {
                    success = false;
                }
            }
            catch (Exception e)
            {
                success = false;
                Logger4Net.Write(LogLevel.Debug, $"Unable to login to  the B.O server. Please check your credentials - {e.Message}.");
            }
            return success;
        }

        /// <summary>
        /// Opens the dashboard configuration dialog for this test plan with false, the add mode;
        /// RemoveDashboardPages opens the same dialog with true.
        /// </summary>
        private async void BrowseAndAddDashboardPages(object param)
        {
            await NavigationCreatorHelper.ShowDashboardConfigGuiDlg(false, this.TestPlan);
        }

        private async void RemoveDashboardPages()
        {
            await NavigationCreatorHelper.ShowDashboardConfigGuiDlg(true, this.TestPlan);
        }

        /// <summary>
        /// Writes the URL of each selected dashboard, one per line, to a text file the user picks.
        /// With no selection it shows and logs a warning and returns, and the finally block still
        /// turns the busy indicator off. A cancelled dialog writes nothing.
        /// </summary>
        private void ExportDashboardUrls()
        {
            try
            {
                List<DashboardModel> selectedDashboard =  DashboardCollection.Where(d => d.IsSelected == true).ToList();
                if (selectedDashboard.Count == 0)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030").ToString());
                    return;
                }
                Is_BusyModel.SetBusyIndicator(true, $"Exporting selected dashboards..");
                Logger4Net.Write(LogLevel.Debug, $"Exporting selected dashboards..");
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.DefaultExt = "*.txt|*.TXT";
                dialog.Filter = String.Format("Documents ({0})|*{0}", ".txt");
                // ShowDialog returns a nullable bool whose Value is false when the dialog is
                // cancelled.
                if (dialog.ShowDialog().Value)
                {
                    using (FileStream fs = new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write))
                    {
                        // The writer is flushed before the stream is closed so that the buffered
                        // lines reach the file.
                        StreamWriter sw = new StreamWriter(fs);
                        foreach (DashboardModel dashboard in selectedDashboard)
                        {
                            // Each line is the dashboard's URL, built with the
                            // "&Action=Extract&format=pdf" fragment passed in.
                            sw.WriteLine(dashboard.GetDashboardUrl("&Action=Extract&format=pdf"));
                        }
                        sw.Flush();
                        fs.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Reads a text file with one dashboard URL per line and adds the dashboards it names to
        /// the test plan. The file is parsed on a worker task. Models without a BI model then get
        /// the view model's one, and only those whose PromptCollection is not null are selected.
        /// Those are attached to the plan's navigation and added to DashboardCollection. Failures
        /// are logged, and the busy indicator is turned off in every case.
        /// </summary>
        private async void ImportDashboardUrls()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Browse B.O URL txt file");
                Logger4Net.Write(LogLevel.Debug, $"Browsing txt file.");

                OpenFileDialog dialog = new OpenFileDialog
                {
                    DefaultExt = "*.txt|*.TXT",
                    Filter = String.Format("Documents ({0})|*{0}", ".txt")
                };
                if (dialog.ShowDialog().Value)
                {
                    Is_BusyModel.Message = "Please wait...";

                    DashboardModelCollection fileDashboardCollection = new DashboardModelCollection(TestPlan.Id);
                    await Task.Factory.StartNew(() =>
                    {
                        using (FileStream fs = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read))
                        {
                            StreamReader sr = new StreamReader(fs);
                            string strStream = sr.ReadToEnd();
                            // Splitting on '\n' alone leaves the '\r' of Windows line ends on each
                            // piece, and the Trim below removes it.
                            string[] arrStream = strStream.Split('\n');
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, string.Format("After splitting the Url to string array '\n' {0}", arrStream.Length));
                            foreach (string str in arrStream)
                            {
                                if (string.IsNullOrEmpty(str) == false)
                                {
                                    // Spaces, asterisks, dots, CR and LF are stripped from both
                                    // ends only; for example " abc.\r" becomes "abc". A line made
                                    // only of these characters becomes empty but is still passed
                                    // on.
                                    var dashboardUrl = str.Trim(new Char[] { ' ', '*', '.', '\r', '\n' });
                                    DashboardModel model = new DashboardModel(this.TestPlan.Id);
                                    // SetModelNames decides from the URL whether the line names a
                                    // dashboard, and lines it rejects are dropped here.
                                    if (model.SetModelNames(dashboardUrl, this))
                                    {
                                        fileDashboardCollection.Add(model);
                                    }
                                }
                            }
                        }
                    });

                    DashboardModelCollection newFileDashboardCollection = new DashboardModelCollection(TestPlan.Id);
                    foreach (DashboardModel model in fileDashboardCollection)
                    {
                        BIModel bimodel = (model.BIModel != null) ? model.BIModel : BIModel;
                        model.BIModel = bimodel;

                        // Models whose PromptCollection is null are not added and are only logged
                        // at Info level.
                        if (model.PromptCollection != null)
                        {
                            model.IsSelected = true;
                            newFileDashboardCollection.Add(model);
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Info, $"The dashboard { model.DashboardName } contain filter prompts. Please update the page manually and run again");
                        }
                    }

                    // The pages are attached to the plan's navigation before the models join
                    // DashboardCollection.
                    NavigationCreatorHelper.SetNavigationItemPageToSource(TestPlan, newFileDashboardCollection);
                    foreach (DashboardModel dashboardModel in newFileDashboardCollection)
                    {
                        {
                            DashboardCollection.Add(dashboardModel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Moves the wizard forward three steps, then benchmarks every dashboard in the collection,
        /// selected or not.
        /// </summary>
        private async void BenchmarkAction()
        {
            try
            {
                EventsHandler_OnDashboardNext(null, new CommonEventArgs(""));
                await BenchmarkSelectedModels(DashboardCollection.ToList(), false);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Benchmarks the given dashboards once CanBenchmark allows them. Missing BI models are
        /// first filled from the view model's current one and written back onto each dashboard.
        /// Then one BI model per distinct Id is passed, with the dashboards and the current error
        /// count, to the controller's Benchmark on a worker task. On failure the error is logged
        /// and the busy indicator turned off.
        /// </summary>
        private async Task BenchmarkSelectedModels(List<DashboardModel> Models, bool isNewlyAdded)
        {
            try
            {
                if (!TestStudioController.CanBenchmark(Models))
                    return;

                BIModel bimodel;
                foreach (var mdl in Models)
                {
                    bimodel = (mdl.BIModel != null) ? mdl.BIModel : BIModel;
                    mdl.BIModel = bimodel;
                }

                List<BIModel> userCollection = GetDistinctBIUsers(Models);

                BIController biController = new BIController();
                await Task.Factory.StartNew(() => biController.Benchmark(TestStudioController.GetErrorCount(), userCollection, Models, null));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Returns the first BI model seen for each distinct Id among the dashboards and skips
        /// dashboards with none. For example, dashboards whose BI model Ids are 3, 3 and 5 give two
        /// entries: the model of the first Id 3 dashboard and the Id 5 model.
        /// </summary>
        private static List<BIModel> GetDistinctBIUsers(List<DashboardModel> Models)
        {
            List<BIModel> userCollection = new List<BIModel>();
            try
            {
                //Dashboards imported from a text file of URLs may have no BIModel, so those are skipped.
                List<int> distinctbiId = Models
                            .Where(d => d.BIModel != null)
                            .Select(s => s.BIModel.Id).Distinct().ToList();

                BIModel biModel;
                foreach (int item in distinctbiId)
                {
                    biModel = Models
                    .Where(m => m.BIModel != null && m.BIModel.Id == item)
                    .Select(s => s.BIModel)
                    .FirstOrDefault();

                    if (biModel != null)
                    {
                        userCollection.Add(biModel);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return userCollection;
        }

        /// <summary>
        /// After validation, benchmarks only the ticked rows of the grid selection that have no
        /// benchmark yet, as CheckBenchmarkLocation reports. Rows that already have one are left
        /// out. With nothing ticked, an alert and a warning are shown instead.
        /// </summary>
        private async void CreateOrViewBenchmarkAction(object item)
        {
            if (Validate())
            {
                try
                {
                    // item must be the grid's Selection, because any other type throws on this
                    // cast and the catch below logs it.
                    List<DashboardModel> checkedValues = ((GridViewActionRunDataContext.Selection)item).Items.Where(s => s.IsSelected == true)?.ToList();

                    if (checkedValues != null && checkedValues.Count > 0)
                    {
                        await BenchmarkSelectedModels(checkedValues.Where(row => !row.CheckBenchmarkLocation()).ToList(), false);
                    }
                    else
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030").ToString(),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, "Alert**"+ GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030").ToString());
                    }
                }
                catch (Exception Ex)
                {
                    Logger4Net.WriteException(Ex);
                }
            }
        }

        /// <summary>
        /// Works like CreateOrViewBenchmarkAction but benchmarks every ticked row, including rows
        /// that already have a benchmark. With nothing ticked it shows an alert about resetting the
        /// baseline and logs the same warning code as the create action.
        /// </summary>
        private async void UpdateBenchmarkAction(object item)
        {
            if (Validate())
            {
                try
                {
                    List<DashboardModel> checkedValues = ((GridViewActionRunDataContext.Selection)item).Items.Where(s => s.IsSelected == true)?.ToList();

                    if (checkedValues != null && checkedValues.Count > 0)
                    {
                        await BenchmarkSelectedModels(checkedValues, true);
                    }
                    else
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = $"'Update Baseline' functionality resets the baseline  and clears the steps if any. We recommend the use 'Create Baseline' functionality as it preserves the steps. Are you sure to proceed?",
                            Header = "Confirm",
                            Icon = new BitmapImage(new Uri("/Selvivik.TestPlans.Dashboard;component/Images/warningicon.png", UriKind.Relative))
                        });
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030").ToString());
                    }
                }
                catch (Exception Ex)
                {
                    Logger4Net.WriteException(Ex);
                }
            }
        }

        /// <summary>
        /// Clearing the flag does not cancel runs already started. DashboardRun reads it at the
        /// start of each run and marks the later ones Checking.
        /// </summary>
        private void StopRunsAction()
        {
            IsStopEnable = false;
        }

        /// <summary>
        /// Starts a run of the selected dashboards after validation. A new run history becomes
        /// current and is added to the history collection. Each selected dashboard gets a Ready run
        /// model linked to that history, using its own BI model or else the view model's. In
        /// benchmark mode, if any selected dashboard lacks a benchmark, an alert is shown and the
        /// KPI run is called with no completion callback. Otherwise the runner gets the history, a
        /// saving callback and DashboardRun.
        /// </summary>
        public async void RunAction()
        {
            if (Validate())
            {
                // Setting this first lets DashboardRun run the models; StopRunsAction clears it.
                IsStopEnable = true;
                SelectedRunHistory = new DashboardRunHistory(this.TestPlan.Id);
                RunHistoryCollection.Add(SelectedRunHistory);
                // This collection holds the selected dashboards for the benchmark check below.
                DashboardModelCollection dashboardCollection = new DashboardModelCollection(TestPlan.Id);
                foreach (DashboardModel model in DashboardCollection)
                {
                    if (model.IsSelected == true)
                    {
                        BIModel bimodel = (model.BIModel != null) ? model.BIModel : BIModel;
                        DashboardsRunModel runResult = new DashboardsRunModel(bimodel, null, model);
                        runResult.Parent = SelectedRunHistory;
                        SelectedRunHistory.Collection.Add(runResult);
                        runResult.RunStatus = EStatus.Ready;
                        dashboardCollection.Add(model);
                    }
                }
                if ((Settings.IsBenchmark == true))
                {
                    var flag = false;
                    // The flag ends up true if even one selected dashboard has no benchmark
                    // location.
                    foreach (var model in dashboardCollection)
                    {
                        if (model.CheckBenchmarkLocation() == false)
                        {
                            flag = true;
                        }
                    }

                    if (flag == true)
                    {
                        DialogParameters param = new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV202"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow,
                            OnModalWindowLoaded = (r) =>
                            {
                                // When the alert window loads, the current run history is cleared
                                // and the window closed.
                                SelectedRunHistory = null;
                                r.Close();
                            }
                        };
                        RadWindow.Alert(param);
                        TestPlanWindow.Instance.RunKpiCharts(SelectedRunHistory, null);
                        return;
                    }
                }

                try
                {
                    Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                    TestPlanWindow.Instance.RunKpiCharts(SelectedRunHistory, async (tasks) =>
                    {
                        // Tasks are handled in the order they finish. WhenAny picks a finished
                        // task, which is removed from the list, and its result is saved when not
                        // null. Each task's exception is caught and logged here, so one failed run
                        // does not stop the others from being saved.
                        while (tasks.Count() > 0)
                        {
                            var task = await Task.WhenAny(tasks);
                            tasks.Remove(task);
                            try
                            {
                                var runResult = await task;
                                if (runResult != null)
                                {
                                    runResult.Save();
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                    }, DashboardRun);
                }
                catch (Selvivik.Common.Exceptions.TestStudioException tex)
                {
                    Logger4Net.WriteException(tex, className:"BIRegressionViewModel");
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex, className:"BIRegressionViewModel");
                }
            }
        }

        /// <summary>
        /// If IsStopEnable is false, this method sets DashboardsRunModel.RunStatus as Checking
        /// </summary>
        private async Task<DashboardsRunModel> DashboardRun(DashboardsRunModel runModel)
        {
            // Culture settings are applied again for each run before the stop flag is read. A
            // model whose Run throws is marked Error with the exception text and still returned,
            // so the saving callback in RunAction receives it either way.
            bool success = true;
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                if (IsStopEnable == false)
                {
                    runModel.RunStatus = EStatus.Checking;
                    return runModel;
                }
                runModel.RunStatus = EStatus.Running;
                runModel.Run(Settings);
            }
            catch (Exception ex)
            {
                runModel.RunStatus = EStatus.Error;
                runModel.Message = ex.Message;
                Logger4Net.WriteException(ex);
            }

            return runModel;
        }

        /// <summary>
        /// Opens the dashboard's benchmark file with its default program only when the location
        /// check passes and BenchmarkResult, trimmed, is exactly "View". Items that are not a
        /// DashboardModel are ignored, and all other cases show and log an alert.
        /// </summary>
        private void ViewBenchmarkData(object item)
        {
            try
            {
                if (item != null && item is DashboardModel)
                {
                    var obj = (DashboardModel)item;
                    if (obj.CheckBenchmarkLocation() && obj.BenchmarkResult.Trim() == "View")
                    {
                        Process.Start(obj.BenchmarkLocation);
                    }
                    else
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV037"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV037").ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Opens the run's result file when CheckResultFileLocation passes, and otherwise shows and
        /// logs an alert. Items of other types are ignored.
        /// </summary>
        private void ViewResultAction(object item)
        {
            try
            {
                if (item is DashboardsRunModel)
                {
                    var runResult = (DashboardsRunModel)item;
                    if (runResult.CheckResultFileLocation())
                    {
                        Process.Start(runResult.SourceFile);
                    }
                    else
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV038"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV038").ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Compares a run's result PDF with its benchmark in diffpdf.exe, taken from the executing
        /// directory. Both files must pass CheckPDFFiles, or its message is shown instead. A run
        /// with status Success opens nothing, and a missing executable also means nothing happens.
        /// </summary>
        private void ViewDifferenceAction(object item)
        {
            try
            {
                if (item is DashboardsRunModel)
                {
                    var runResult = (DashboardsRunModel)item;
                    var filesresult = CheckPDFFiles(runResult);

                    if (!filesresult.Key)
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = filesresult.Value.ToString(),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }

                    if (runResult.RunStatus != EStatus.Success)
                    {
                        //BI_REG20015: Compare Source file with Benchmark. This is to run DiffPDF executable.
                        var diffPdfLocation = Path.Combine(ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");
                        var diffPdfAppearanceArgFormat = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                        var diffPdfTextArgFormat = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();

                        //Ideally if the Comparison file does not match with benchmark file, selected comparison type should be either Appearance or Text.
                        var diffArgs = (Settings.CompareType.Token == @"Appearance") ? diffPdfAppearanceArgFormat : diffPdfTextArgFormat;

                        if (System.IO.File.Exists(diffPdfLocation))
                        {
                            // The format text comes first, then the benchmark and result paths,
                            // each in quotes so that spaces in a path stay intact. For example,
                            // the format "-a" gives -a "b.pdf" "r.pdf".
                            string arguments = string.Format("{0} \"{1}\" \"{2}\"", diffArgs, runResult.Model.BenchmarkLocation, runResult.SourceFile);
                            var startInfo = new ProcessStartInfo(diffPdfLocation, arguments);
                            Process.Start(startInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Returns true with an empty message when both location checks pass. Otherwise it returns
        /// false with the looked-up message for the first check that fails. The benchmark is
        /// checked first, so when both files are missing the benchmark message is the one returned.
        /// </summary>
        private static KeyValuePair<bool, string> CheckPDFFiles(DashboardsRunModel runResult)
        {
            KeyValuePair<bool, string> pair = new KeyValuePair<bool, string>();

            if (runResult.Model.CheckBenchmarkLocation() == false)
            {
                pair = new KeyValuePair<bool, string>(false, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV204").ToString());
            }
            else if (runResult.CheckResultFileLocation() == false)
            {
                pair = new KeyValuePair<bool, string>(false, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV203").ToString());
            }
            else
            {
                return new KeyValuePair<bool, string>(true, "");
            }
            return pair;
        }

        #endregion
    }
}
