/*
 * Checks the connection of the selected BI model, loads its dashboard pages, prepares the
 * schedule, and fills chart collections from run-history statistics. CheckConnections runs the
 * connection work on a thread-pool task next to a second task that calls DisplayErrorMessage. The
 * shared Is_BusyModel indicator is switched on at the start of each step and off in finally
 * blocks. AddDashboards walks a model tree recursively: page-like models each become one
 * DashboardModel, container types give nothing, and other models with children have them fetched
 * from the service of the selected software before recursing. The two LoadRunHistoryDashboard
 * overloads fill DashboardHistoryCollection from StatistcsRunModelCollection.
 */
using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {

        /// <summary>
        /// Returns the value CheckConnection produced, or false when any step in the connection
        /// task throws. The method awaits whichever of the two tasks finishes first and returns
        /// connectionStatus as it stands at that moment.
        /// </summary>
        private async Task<bool> CheckConnections()
        {
            bool connectionStatus = false;
            // Releases the CancellationTokenSource kept from an earlier run before this run
            // creates its own.
            Task_Canceller.Dispose();

            // This local source goes both to Task.Run and to DisplayErrorMessage. The connection
            // task checks it at two points: after the connection check, and after the dashboards
            // are built.
            var tokenSource = new CancellationTokenSource();

            var connectionTask =Task.Run(() =>
            {
                bool resultCancel = false;
                try
                {
                    // Turned on here and cleared in the finally block, whether the work succeeds,
                    // throws or returns early.
                    Is_BusyModel.SetBusyIndicator(true);
                    ConfigurationHelper.SetCultureSettings();
                    if (BIModel != null)
                    {
                        // The current model is stored on the plan first. The matching BICollection
                        // entry is then chosen by its Mapping value.
                        TestPlan.BIModel = BIModel;

                        var temp = BICollection.Where(c => c.Mapping == TestPlan.BIModel.Mapping).FirstOrDefault();

                        if (temp != null)
                        {
                            BIModel = temp;
                        }
                        else
                        {
                            // With no entry of the same Mapping, the first entry is used. With an
                            // empty BICollection this is null, the Clone call below throws, and
                            // the catch returns false.
                            BIModel = BICollection.FirstOrDefault();
                        }
                        // Loads the plan's saved settings into Settings; the schedule step below
                        // reads Settings.Schedule.
                        Settings.LoadSettings(TestPlan.Settings);
                    }

                    // The connection check and the child loading run on the object returned by
                    // Clone, whose Name is set to its Mapping value.
                    var model = this.BIModel.Clone() as BIModel;
                    model.Name = model.Mapping;

                    var dataService = new OBIEEDataService();

                    connectionStatus = dataService.CheckConnection(model);

                    // First cancellation point. The return leaves the lambda, so only the finally
                    // block runs after it, not the lines that follow that block.
                    if (tokenSource.IsCancellationRequested)
                    {
                        resultCancel = tokenSource.Token.IsCancellationRequested;
                        return;
                    }

                    // Folders and workspaces take their parallel settings from the selected
                    // progress step, and LoadChildren is set before their children are fetched.
                    if (model.ModelType == BIModelType.Folder || model.ModelType == BIModelType.WorkSpace)
                    {
                        model.IsParallelEnabled = SelectedProgressItem.BasicSettingParallelEnabled;
                        model.MaxJobs = SelectedProgressItem.BasicSettingMaxJobs;
                        model.LoadChildren = true;
                    }

                    // Children are requested from the model and then from the data service, and
                    // AddDashboards walks the result.
                    model.GetChildren(0);
                    dataService.GetChildren(model);
                    var dashboardModels = AddDashboards(model).ToList();

                    // Second cancellation point: it is checked after the dashboards have been
                    // built, so work already done is kept.
                    if (tokenSource.IsCancellationRequested)
                    {
                        resultCancel = tokenSource.Token.IsCancellationRequested;
                        return;
                    }

                    // Worked case: AddDashboards returns an empty list at once for a Folder,
                    // WorkSpace, Dashboard or Project model. The else branch then replaces
                    // DashboardCollection with one selected entry named after the model. A Page
                    // model instead yields one entry, and that entry is marked selected.
                    if (dashboardModels.Count > 0)
                    {
                        dashboardModels[0].IsSelected = true;

                    }
                    else
                    {
                        var collection = new DashboardModelCollection();

                        var dashboard = new DashboardModel()
                        {
                            PageName = model.Name,
                            IsSelected = true
                        };

                        collection.Add(dashboard);
                        this.DashboardCollection = collection;
                        this.OnPropertyChanged(() => DashboardCollection);
                    }

                    // Only the message changes here; the indicator stays on.
                    Is_BusyModel.SetBusyIndicator(true, "Loading schedule...");

                    // Dispatcher.Invoke runs these updates on the UI thread and blocks this worker
                    // until they finish. Settings is re-announced only when the selected step is
                    // the Schedules step.
                    Dispatcher.Invoke(() =>
                    {
                        TestPlan.QaasConfirmationViewModel.UpdateQaasConfirmationModel();
                        if (SelectedProgressItem.Id == (int)BIRunTypes.Schedules)
                            OnPropertyChanged(()=>Settings);
                                                    
                    });

                    // For a recurring schedule, the recurrence time is reset from the current time
                    // through ConvertDateTime, using the time zone stored in RecurrenceTimezoneId.
                    if (Settings.Schedule.Frequency == ScheduleFrequencies.Recurring)
                    {
                        Settings.Schedule.RecurrenceTime = DateTime.Now.ConvertDateTime(HelperMethods.GetTimeZoneInfo(Settings.Schedule.RecurrenceTimezoneId));

                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the steps above makes the method report no connection; the
                    // exception is only logged.
                    connectionStatus = false;
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
                if (resultCancel)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
                Task_Canceller?.Dispose();
            }, tokenSource.Token);
            // Runs in parallel with the connection task. It receives that task, the shared
            // canceller's token, the local token source and the busy model.
            var messageTask = Task.Run(() =>
            {
                DisplayErrorMessage(connectionTask, Task_Canceller.Token, tokenSource, this.Is_BusyModel);
            }
            );

            // Both branches return the same field. If the message task finishes first, the value
            // may be the initial false because the connection task has not set it yet.
            if (await Task.WhenAny(connectionTask, messageTask) == connectionTask)
            {
                return connectionStatus;
            }
            else
            {
                return connectionStatus;
            }
        }

        /// <summary>
        /// Rebuilds Settings and reloads all statistics of the plan from the server.
        /// HistoryDashboards 0 shows the charts of every statistic. HistoryDashboards 1 shows only
        /// the statistics whose page name and start time match the selection's AverageData. A null
        /// selection or any other value leaves DashboardHistoryCollection as it was. The method
        /// contains no await, so it runs to the end on the caller's thread.
        /// </summary>
        private async Task LoadRunHistoryDashboard(DashboardRunHistory Sel_runHistory)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true);
                Settings = new DashboardSettings(this);
                StatistcsRunModelCollection = TestPlanHelper.LoadAllStatistics(TestPlan, ServerData.Instance.ServerUrl);
                // Inner try: if filling the history fails, the error is logged and the average
                // data below is still rebuilt.
                try
                {
                    if (Sel_runHistory != null)
                    {
                        if (Sel_runHistory.HistoryDashboards == 0)
                        {
                            DashboardHistoryCollection.Clear();
                            DashboardHistoryCollection.AddRange(StatistcsRunModelCollection.GetChartModels());

                        }
                        else if (Sel_runHistory.HistoryDashboards == 1)
                        {

                            DashboardHistoryCollection.Clear();
                            var Name = Sel_runHistory.AverageData.Name;
                            var Time = Sel_runHistory.AverageData.Time;
                            // Example: with AverageData Name "Sales" and Time 10:00, only
                            // statistics of page "Sales" started at 10:00 give charts; "Sales" at
                            // 11:00 does not.
                            var models = StatistcsRunModelCollection.Where(s => s.Model.PageName == Name && s.StartTime.Value == Time);
                            DashboardHistoryCollection.AddRange(models.GetChartModels());
                        }

                    }

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex, "Error while loading Run history dashboard into textboxarea");
                }

                // A new collection is assigned rather than cleared, and it is filled from all
                // statistics whatever the selection.
                DashboardAvarageDataCollection = new ChartModelCollection();
                DashboardAvarageDataCollection.AddRange(StatistcsRunModelCollection.GetAvarageData());

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

            }
            // Placed after both catch blocks, so the indicator is cleared on every path.
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Awaits LoadStatistics, then shows the charts of the first statistic's page and start
        /// time. When there are no statistics, whether null or empty, a new empty collection is
        /// assigned instead of clearing the current one.
        /// </summary>
        private async Task LoadRunHistoryDashboard()
        {
            await LoadStatistics();

            try
            {
                if (StatistcsRunModelCollection?.Any() == true)
                {
                    DashboardHistoryCollection.Clear();

                    // Example: if the first entry is page P started at 09:00, every entry for P at
                    // 09:00 is shown, while P at 10:00 and other pages are left out.
                    var ResolutionModel = StatistcsRunModelCollection.First();

                    var Name = ResolutionModel.Model.PageName;
                    var Time = ResolutionModel.StartTime.Value;

                    var models = StatistcsRunModelCollection.Where(s => s.Model.PageName == Name && s.StartTime.Value == Time);
                    DashboardHistoryCollection.AddRange(models.GetChartModels());
                }
                else
                {
                    DashboardHistoryCollection = new ChartModelCollection();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex, "Error while loading Run history dashboard into textboxarea");
            }

        }

        /// <summary>
        /// Adapts OnRunHistorySelectionChangedAsync to a void-returning handler; callers cannot
        /// await it.
        /// </summary>
        private async void OnRunHistorySelectionChanged_normal(object obj)
        {
            await OnRunHistorySelectionChangedAsync(obj);
        }

        /// <summary>
        /// Returns the dashboard entries found under model. It also appends each page entry
        /// straight to this.DashboardCollection and raises a change notice for it.
        /// Software-specific steps branch on this.BIModel, not on model. If an exception occurs, it
        /// is logged and the entries collected so far are returned.
        /// </summary>
        private DashboardModelCollection AddDashboards(BIModel model)
        {
            ConfigurationHelper.SetCultureSettings();

            Is_BusyModel.SetBusyIndicator(true, "Loading ...");

            DashboardModelCollection collection = new DashboardModelCollection();

            try
            {
                // These container types return an empty collection even when they have children.
                // Only types in neither list reach the HasChildren walk.
                if (model.ModelType == BIModelType.Dashboard || model.ModelType == BIModelType.WorkSpace || model.ModelType == BIModelType.Folder || model.ModelType== BIModelType.Project)
                {
                    return collection;
                }
                
                if (model.ModelType == BIModelType.Page || model.ModelType == BIModelType.AuthorView || model.ModelType == BIModelType.Report || model.ModelType == BIModelType.TableauPage )
                {
                    // Page, AuthorView, Report and TableauPage models each produce exactly one
                    // entry.
                    Logger4Net.Write(LogLevel.Debug, $" Added dashboard page - {model.Name}");

                    var bimodel = new DashboardModel()
                    {
                        PageName = model.Name,
                        sap_Report_CUID = model.sap_item_CUID,
                        BIModel = model
                       
                    };

                    if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        var bipath = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                        // Escaped separators are masked so GetDirectoryName does not split on
                        // them: "\/" becomes "%5C%2F" and "\\" becomes "%2F%2F". For example, with
                        // the configured folder X, "/shared/Sales/X/Main/Overview" becomes
                        // "/shared/Sales/_portal/Main/". The last segment is dropped, backslashes
                        // become slashes, "/X/" becomes "/_portal/", a trailing slash is added,
                        // and the masks are restored.
                        bimodel.PagePath = Path.GetDirectoryName(model.Paths.Replace("\\/", "%5C%2F").Replace("\\\\", "%2F%2F"));
                        bimodel.PagePath = bimodel.PagePath.Replace("\\", "/").Replace("/" + bipath + "/", "/_portal/");
                        bimodel.PagePath = bimodel.PagePath + "/";
                        bimodel.PagePath = bimodel.PagePath.Replace("%5C%2F", "\\/").Replace("%2F%2F", "\\\\");

                        if (model.ModelType == BIModelType.Page)
                        {
                            bool value;

                            // If the setting does not parse, value stays false; parameters are
                            // downloaded only when it parses as true.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CaptureDefaultParameters"].ToString(), out value);
                            
                            KeyValCollection parametersUrl= new KeyValCollection();

                            if (value)
                            {
                                this.Is_BusyModel.SetBusyIndicator(true, "Downloading parameters...");

                                var dateService = new OBIEEDataService();

                                var data = (Dictionary<string, object>)dateService.DownloadDashboardParameters(model);

                                // The "Parameters" entry is parsed first. "UrlParameters" is used
                                // only when that yields no dashboard parameters.
                                if (data != null && data.ContainsKey("Parameters"))
                                {
                                    var parameters = data["Parameters"] as string;

                                    if (!string.IsNullOrEmpty(parameters))
                                    {
                                        parametersUrl = HttpWebUtility.ParseUrl(parameters.ToString(), true);
                                    }

                                    if (parametersUrl == null || string.IsNullOrEmpty(parametersUrl.DashboardParameters))
                                    {
                                        if (data.ContainsKey("UrlParameters") && !string.IsNullOrEmpty(data["UrlParameters"].ToString()))
                                        {
                                            parametersUrl = HttpWebUtility.ParseUrl(data["UrlParameters"].ToString(), true);
                                        }
                                    }
                                }
                            }

                            // Parameters is taken from whichever collection remains, including the
                            // empty one created above when no download took place.
                            if (parametersUrl != null)
                            {
                                bimodel.Parameters = parametersUrl.DashboardParameters;
                            }

                            this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        }

                    }
                    else if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // Tableau entries copy the content URL and the workbook, project, view,
                        // site and user ids from the model.
                        bimodel.PagePath = model.tableau_content_url;
                        bimodel.Workbook_id = model.Workbook_id;
                        bimodel.Project_Id = model.Project_Id;
                        bimodel.View_id = model.View_id;
                        bimodel.SiteId = model.SiteId;
                        bimodel.Tab_User_id = model.Tab_UserId;
                        bimodel.tableau_content_url = model.tableau_content_url;
                    }
                    else if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // MicroStrategy uses the page name as its path.
                        bimodel.PagePath = bimodel.PageName;
                        bimodel.tableau_content_url = model.tableau_content_url;
                    }

                    collection.Add(bimodel);
                    this.DashboardCollection.Add(bimodel);
                    this.OnPropertyChanged(() => DashboardCollection);

                }
                else if (model.HasChildren)
                {
                    // Children are fetched only when none are loaded, through the service of
                    // this.BIModel's software. For any other software, Children stays empty and
                    // the loop adds nothing.
                    if (model.Children.Count == 0)
                    {
                        if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            BIServiceContext.Instance.GetChildren(model);
                        }
                        else if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            TableauServiceContext.Instance.GetChildren(model);
                        }
                        else if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            MicroStrategyServiceContext.Instance.GetChildren(model);
                        }
                    }

                    // Recurses into each child and adds the whole collection returned for it.
                    foreach (var child in model.Children)
                    {
                        collection.Add(AddDashboards(child));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return collection;
        }
    }
}
