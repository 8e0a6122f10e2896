/*
 * Runs a five-step wizard for one test plan and reacts to events from the shared EventsHandler.
 * Both constructors build the same ordered step list, and IniatiazeData then subscribes the
 * handlers, selects step 1 and prepares the save timer. NavigationAction moves Back by raising a
 * reload event for the target step, or moves Next through ProcessNextClick, which validates the
 * current step, raises EventsHandler.OnChanged actions and selects the step whose Id is one
 * higher. Page parameters make a round trip: EditParametersAction splits a dashboard's
 * query-string Parameters into Param_Collection and opens a dialog bound to this instance, and
 * EventsHandler_OnParametersSave encodes the edited values back into that dashboard.
 * LoadRunHistoryData and LoadChartData turn run results into pie-chart entries.
 */
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Controls;
using Selvivik.Common.Encrypt;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Web;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.Views;
using Selvivik.TestPlans.Data;
using System.Windows;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModelCopy : SchedulerViewModelBase
    {
        /// <summary>
        /// Text for the alert and the warning log entry shown when test plan validation fails; it
        /// starts empty.
        /// </summary>
        private string _message = string.Empty;

        #region Properties

        /// <summary>
        /// The wizard's steps, with Ids 1 to 5 in order. Navigation finds the next or previous step
        /// by Id plus or minus one, so the Ids must stay consecutive.
        /// </summary>
        private ObservableCollection<ProgressBarItem> _testPlanSteps = new ObservableCollection<ProgressBarItem>();

        private TestPlan _testPlan = new TestPlan();

        private BIModel _bIModel = new BIModel();

        private ProgressBarItem _selectedProgressItem = new ProgressBarItem();

        /// <summary>
        /// Lookup source for the per-access-level removals in steps 3 and 4 of ProcessNextClick.
        /// </summary>
        private DashboardModelCollection _dashboardCollection = new DashboardModelCollection();

        private DashboardRunHistoryCollection _runHistoryCollection = new DashboardRunHistoryCollection();


        private DashboardsRunModelCollection _dashboardsRunResultCollection = new DashboardsRunModelCollection();

        private DashboardSettings _settings = new DashboardSettings();

        /// <summary>
        /// Starts true and is switched off once LoadRunHistoryData has built the run results.
        /// </summary>
        private bool _isRunEnable = true;

        /// <summary>
        /// Rebuilt from scratch by LoadChartData each time the chart is refreshed.
        /// </summary>
        private ChartModelCollection _pieChartCollection =new ChartModelCollection() ;

        private DashboardRunHistory _selectedRunHistory = new DashboardRunHistory();

        private DashboardsRunModelCollection _statistcsRunModelCollection = new DashboardsRunModelCollection();

        private List<string> _statisticsUsers = new List<string>();

        private List<string> _availableDashboards = new List<string>();

        private List<string> _availableUsers = new List<string>();
        #endregion

        #region Constructor Data
        /// <summary>
        /// Adds the five steps before IniatiazeData runs, because IniatiazeData selects the first
        /// of them. Progress rises by 20 per step, from 20 to 100. Only step 1 carries a Control
        /// (StartView) and hides Back, and only step 5 hides Next. Each step's Text is looked up by
        /// key in the shared message collection.
        /// </summary>
        public BIRegressionViewModelCopy(
            )
        {
            _testPlanSteps.Add(new ProgressBarItem()
            {
                Id = 1,
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV192").ToString(),
                Command = TestPlanCommand,
                Control = new StartView(),
                Back = System.Windows.Visibility.Collapsed,
                Next = System.Windows.Visibility.Visible,
                Progress = 20
            });

            _testPlanSteps.Add(new ProgressBarItem()
            {
                Id = 2,
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV193").ToString(),
                Command = TestPlanCommand,
                Back = System.Windows.Visibility.Visible,
                Next = System.Windows.Visibility.Visible,
                Progress = 40,
            });

            _testPlanSteps.Add(new ProgressBarItem()
            {
                Id = 3,
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV194").ToString(),
                Command = TestPlanCommand,
                Back = System.Windows.Visibility.Visible,
                Next = System.Windows.Visibility.Visible,
                Progress = 60,
            });

            _testPlanSteps.Add(new ProgressBarItem()
            {
                Id = 4,
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV195").ToString(),
                Command = TestPlanCommand,
                Back = System.Windows.Visibility.Visible,
                Next = System.Windows.Visibility.Visible,
                Progress = 80,
            });

            _testPlanSteps.Add(new ProgressBarItem()
            {
                Id = 5,
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV196").ToString(),
                Command = TestPlanCommand,
                Back = System.Windows.Visibility.Visible,
                Next = System.Windows.Visibility.Collapsed,
                Progress = 100
            });

            IniatiazeData();
        }

        /// <summary>
        /// Builds the same five steps, with the same Ids, texts and button visibility as the
        /// parameterless constructor, and then runs the same initialisation.
        /// </summary>
        public BIRegressionViewModelCopy(object args)
        {
           
            _testPlanSteps.Add(new ProgressBarItem()
            {
                Id = 1,
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV192").ToString(),
                Command = TestPlanCommand,
                Control = new StartView(),
                Back = System.Windows.Visibility.Collapsed,
                Next = System.Windows.Visibility.Visible,
                Progress = 20
            });

            _testPlanSteps.Add(new ProgressBarItem()
            {
                Id = 2,
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV193").ToString(),
                Command = TestPlanCommand,
                Back = System.Windows.Visibility.Visible,
                Next = System.Windows.Visibility.Visible,
                Progress = 40,
            });

            _testPlanSteps.Add(new ProgressBarItem()
            {
                Id = 3,
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV194").ToString(),
                Command = TestPlanCommand,
                Back = System.Windows.Visibility.Visible,
                Next = System.Windows.Visibility.Visible,
                Progress = 60,
            });

            _testPlanSteps.Add(new ProgressBarItem()
            {
                Id = 4,
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV195").ToString(),
                Command = TestPlanCommand,
                Back = System.Windows.Visibility.Visible,
                Next = System.Windows.Visibility.Visible,
                Progress = 80,
            });

            _testPlanSteps.Add(new ProgressBarItem()
            {
                Id = 5,
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV196").ToString(),
                Command = TestPlanCommand,
                Back = System.Windows.Visibility.Visible,
                Next = System.Windows.Visibility.Collapsed,
                Progress = 100
            });

            IniatiazeData();
        }

        /// <summary>
        /// Subscribes this instance to four shared EventsHandler events, selects the first step and
        /// creates the save timer. Each new instance adds its own subscriptions, so every live
        /// instance receives every event, which is why the parameter-save handler checks the plan
        /// and the selected tab first.
        /// </summary>
        private void IniatiazeData()
        {
            EventsHandler.OnChanged += EventsHandler_OnChanged;
            EventsHandler.OnInitalize += EventsHandler_OnInitalize;
            EventsHandler.OnDashboardNext += EventsHandler_OnDashboardNext;
            EventsHandler.OnParametersSave += EventsHandler_OnParametersSave;


            // The list was filled in Id order, so this selects step 1.
            SelectedProgressItem = _testPlanSteps.FirstOrDefault();
            int timerVal = 0;
            // RunDataSaveTimer is read in seconds. If it is missing or not an integer, the value
            // stays 0, and a Timer rejects an interval of 0, so the interval and the save are set
            // only for a positive value. The timer is created here but not started.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["RunDataSaveTimer"], out timerVal);
             timer = new System.Timers.Timer();
            if (timerVal > 0)
            {
                // The setting is in seconds and Interval is in milliseconds. For example, a value
                // of 30 gives an interval of 30000 ms.
                timer.Interval = timerVal * 1000;
                // The Elapsed handler is attached only for a positive setting, so with 0 the timer
                // never calls OnTimer_Elapsed even if it is started.
                timer.Elapsed += OnTimer_Elapsed;
            }
      }

        #endregion

        
        /// <summary>
        /// Created once on first read and then reused, so every binding shares the same command
        /// instance.
        /// </summary>
        public DelegateCommand<object> EditParameters
        {
            get
            {
                if (_EditParameters == null)
                {
                    _EditParameters = new DelegateCommand<object>(EditParametersAction);
                }
                return _EditParameters;
            }
        }

       

        /// <summary>
        /// Opens the modal parameter editor for a dashboard, passed in as item. A dashboard that
        /// has not been saved is saved first, so that it has an Id. The busy indicator stays on
        /// while the dialog is open and is cleared in the finally block after the dialog closes.
        /// </summary>
        private void EditParametersAction(object item)
        {
            try
            {
                // If another operation holds the busy indicator, an alert is shown instead. The
                // return inside the lambda ends only the lambda, and the return after it ends the
                // method. The finally block still runs on that return and dispatches
                // SetBusyIndicator(false).
                if (Is_BusyModel.IsBusy)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {

                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString());

                        return;
                    });
                    return;
                }
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                // If item is not a DashboardModel, model is null and reading model.Id throws. The
                // catch below logs the exception, and the finally block clears the busy indicator.
                DashboardModel model = item as DashboardModel;

                if (model.Id <= 0)
                {
                     // A dashboard with no positive Id that is not marked saved is stored through
                     // DBHelper and marked saved and clean.
                     if (!model.IsSaved)
                     {
                        DBHelper.SaveDashboard(TestPlan, BIModel, model as DashboardModel);
                        model.IsSaved = true;
                        model.IsDirty = false;
                        ApplicationDispatcher.Instance.Dispatch(() => { Logger4Net.Write(LogLevel.Debug, model.PageName + " saved."); });
                    }
                     else if (model.IsDirty && model.Id > 0)
                     {
                        DBHelper.UpdateDashboard(TestPlan, BIModel, model as DashboardModel);
                        model.IsSaved = true;
                        model.IsDirty = false;
                        ApplicationDispatcher.Instance.Dispatch(() => { Logger4Net.Write(LogLevel.Debug, model.PageName + " updated."); });
                     }

                }


                // Checked again after the save, so a dashboard that now has a positive Id gets the
                // dialog, while one still at zero or below gets none.
                if (model.Id > 0)
                {
                    // A fixed 630 by 520 window, centred on the main window and not resizable.
                    RadWindow window = new RadWindow();
                    window.Header = "Edit Page Parameters";

                    window.Height = 520;
                    window.Width = 630;

                    window.Owner = System.Windows.Application.Current.MainWindow;
                    window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    window.ResizeMode = System.Windows.ResizeMode.NoResize;
                    window.VerticalAlignment = System.Windows.VerticalAlignment.Top;


                    // DataContext is this view model, so the dialog binds to Param_Collection and
                    // Parameters_Collection. Id and Plan identify the dashboard and plan that the
                    // save event refers to later.
                    Selvivik.CommonControls.Views.PageParameters content = new Selvivik.CommonControls.Views.PageParameters()
                    {
                        DataContext = this,
                        Id = model.Id,
                        Plan = TestPlan
                    };
                    // Must run before ShowDialog so that the dialog binds to this dashboard's
                    // values rather than the previous ones. ShowDialog blocks until the window is
                    // closed.
                    CreateParameterCollection(model);
                    window.Content = content;
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
            }

        }

        #region Parameters data

        /// <summary>
        /// Splits a query string such as "region=North+East&amp;top=10&amp;flag" on "&amp;" and
        /// then on "=", URL-decoding each part. That example gives (region, "North East"), (top,
        /// "10") and (flag) with its value left unset. Empty parts are dropped, so "=x" yields a
        /// name of "x" and no value, and in "a=b=c" the "c" is ignored.
        /// </summary>
        private void CreateParameterCollection(DashboardModel model)
        {
            // Cleared before parsing, so a null model leaves the list empty. An exception leaves
            // only the pairs added before it.
            Param_Collection.Clear();
            try
            {
                if (model != null)
                {
                    string[] splitParams1 = { "&" };
                    string[] splitParams2 = { "=" };
                    // A null Parameters string makes Split throw. The catch logs it, and the list
                    // stays empty.
                    string[] pairs = model.Parameters.Split(splitParams1, StringSplitOptions.RemoveEmptyEntries);
                    string[] pair;
                    Parameter_Collection_Values item;

                    for (int i = 0; i < pairs.Length; i++)
                    {
                        pair = pairs[i].Split(splitParams2, StringSplitOptions.RemoveEmptyEntries);
                        item = new Parameter_Collection_Values();

                        // Tags every pair with the dashboard's Id, so each entry records which
                        // dashboard it came from.
                        item.model_id = model.Id;

                        if (pair.Length >= 1) item.Parameter_Name = System.Web.HttpUtility.UrlDecode(pair[0]);
                        if (pair.Length >= 2) item.Parameter_Value = System.Web.HttpUtility.UrlDecode(pair[1]);

                        Param_Collection.Add(item);


                    }

                    Parameters_Collection = null;
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on success and on failure. Setting the view to null raises a change
                // notification and drops the cached view, so the next read of
                // Parameters_Collection rebuilds it from the fresh Param_Collection.
                Parameters_Collection = null;
            }

        }

        /// <summary>
        /// Created lazily, so reading it never returns null. The setter replaces the whole list and
        /// notifies bindings.
        /// </summary>
        public ObservableCollection<Parameter_Collection_Values> Param_Collection
        {
            get
            {
                if (_Param_Collection == null)
                {
                    _Param_Collection = new ObservableCollection<Parameter_Collection_Values>();
                }
                return _Param_Collection;
            }
            set
            {
                _Param_Collection = value;
                OnPropertyChanged(() => Param_Collection);
            }
        }


        /// <summary>
        /// Built on the first read after it has been set to null. Each Param_Collection pair is
        /// copied into a new PageParameters, and the copies are wrapped in a Telerik
        /// QueryableCollectionView. Edits in the dialog change those copies, not Param_Collection.
        /// The copies are written back only when the save event passes this view back in as its
        /// Tag.
        /// </summary>
        public ICollectionView Parameters_Collection
        {
            get
            {
                if (_Parameters_Collection == null)
                {
                    ObservableCollection<Parameter_Collection_Values> col = this.Param_Collection;

                    ObservableCollection<PageParameters> col_params = new ObservableCollection<PageParameters>();

                    foreach (Parameter_Collection_Values col_item in col)
                    {
                        PageParameters parameters = new PageParameters();
                        col_params.Add(new PageParameters(col_item.Parameter_Name, col_item.Parameter_Value));
                    }

                    // The view is cached here until CreateParameterCollection or a caller sets the
                    // property to null again.
                    _Parameters_Collection = new Telerik.Windows.Data.QueryableCollectionView(col_params);
                }
                return _Parameters_Collection;

            }


            set
            {
                _Parameters_Collection = value;
                OnPropertyChanged(() => Parameters_Collection);

            }
        }
        #endregion

        #region Event Handlers


        /// <summary>
        /// Writes edited page parameters back into the matching dashboard. Every instance receives
        /// this event, so it acts only when the event's plan has this plan's Id and the tab
        /// currently selected in the tree shows a plan with this plan's name. If e.Plan is not a
        /// TestPlan, testplan is null and the exception is logged.
        /// </summary>
        private void EventsHandler_OnParametersSave(object sender, CommonEventArgs e)
        {
            try
            {
                TestPlan testplan = e.Plan as TestPlan;
                TabModel selectedTabModel = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();
                if (testplan.Id == this.TestPlan.Id && selectedTabModel != null && selectedTabModel.TestPlan.Name == this.TestPlan.Name)
                {

                    // Matched against DashboardModel.Id below, the same Id that
                    // CreateParameterCollection stored on each pair.
                    int model_id = e.Id;  //page or task id

                    if (e.Tag != null)
                    {
                        // The Tag is expected to be the view built by Parameters_Collection, whose
                        // source is an ObservableCollection of PageParameters.
                        ICollectionView Parameters_ViewCollection = e.Tag as ICollectionView;

                        ObservableCollection<PageParameters> parameters = Parameters_ViewCollection.SourceCollection as ObservableCollection<PageParameters>;

                        string Parameters_Value = "";

                        foreach (PageParameters pi in parameters)
                        {
                            // Reverses CreateParameterCollection. For example, (region, "North
                            // East") and (top, "10") become "region=North+East&top=10&", because
                            // UrlEncode turns a space into "+". A null value encodes to nothing,
                            // giving "flag=", which parses back to a name with no value.
                            Parameters_Value = Parameters_Value + HttpUtility.UrlEncode(pi.Parameter_Name) + "=" + HttpUtility.UrlEncode(pi.Parameter_Value) + "&";
                        }

                        Parameters_Value = Parameters_Value.Trim();

                        // Drops the one trailing separator, so the example above becomes
                        // "region=North+East&top=10". An empty list gives "".
                        if (Parameters_Value.EndsWith("&"))
                        {
                            Parameters_Value = Parameters_Value.Substring(0, Parameters_Value.Length - 1);
                        }

                        // If no dashboard has this Id, nothing is stored, but the change
                        // notification below is still raised.
                        var item = DashboardCollection.Where(r => r.Id == model_id).FirstOrDefault();

                        if (item != null)
                        {
                            item.Parameters = Parameters_Value;
                        }
                        OnPropertyChanged(() => this.DashboardCollection);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        #endregion
        #region Event Handlers

        private void TestPlanStepAction(object item)
        {
        }

        /// <summary>
        /// Takes the navigation name as a string and compares it with the enum member names. Any
        /// other value, including a non-string, does nothing. It is async void, so callers cannot
        /// await it. ProcessNextClick catches and logs its own exceptions.
        /// </summary>
        public async void NavigationAction(object item)
        {
            var value = item as string;
            if (value == (NavigationEnum.Next).ToString())
            {
                await ProcessNextClick();
            }
            else if (value == (NavigationEnum.Cancel).ToString())
            {
                CloseScreen();
            }
            else if (value == (NavigationEnum.Back).ToString())
            {
                // Step 1 has its Back button collapsed, so the lowest target expected here is step
                // 1, reached from step 2. For example, Back on step 4 selects step 3.
                int selectedStep = SelectedProgressItem.Id;
                int backStep = selectedStep - 1;
                SelectedProgressItem = _testPlanSteps.Where(r => r.Id == backStep).FirstOrDefault();
                // Plan and PageId are set before any event is raised, so subscribers read the step
                // being shown.
                EventsHandler.Plan = TestPlan;
                EventsHandler.PageId = SelectedProgressItem.Id;

                // Each target step gets the event that reloads its data: Select with the plan for
                // step 2, GetDashboard for 3, LoadSelectedDashboards for 4 and
                // ReLoadBenchmarkedDashboards for 5. Going back to step 1 raises nothing.
                if (SelectedProgressItem.Id == 2)
                {
                    EventsHandler.OnChanged(this, new CommonEventArgs(this) { Action = EventActions.Select, Tag = TestPlan });
                }

                if (SelectedProgressItem.Id == 3)
                {
                    EventsHandler.OnChanged(this, new CommonEventArgs(this) { Action = EventActions.GetDashboard });
                }

                if (SelectedProgressItem.Id == 4)
                {
                    EventsHandler.OnChanged(this, new CommonEventArgs(this) { Action = EventActions.LoadSelectedDashboards });
                }
                if (SelectedProgressItem.Id == 5)
                {
                    EventsHandler.OnChanged(this, new CommonEventArgs(this) { Action = EventActions.ReLoadBenchmarkedDashboards });
                }
            }
        }

        /// <summary>
        /// Validates and completes the current step, then raises the events for the next one. Every
        /// branch that succeeds ends by raising a Next change event, selecting the step with Id
        /// plus one and copying that Id to EventsHandler.PageId. A branch that returns early stays
        /// on the current step. Step 5 has no case, matching its collapsed Next button.
        /// </summary>
        private async Task ProcessNextClick()
        {
            try
            {
                // A plan path chosen elsewhere, which differs from the stored one, is URL-decoded,
                // stored on the plan and applied with Update before any step logic runs.
                if (TestPlan != null && !string.IsNullOrWhiteSpace(EventsHandler.SelectedPlanPath) && !EventsHandler.SelectedPlanPath.Equals(TestPlan.PlanPath))
                {
                    TestPlan.PlanPath = HttpUtility.UrlDecode(EventsHandler.SelectedPlanPath);
                    TestPlan.Update();
                }

                bool valRes = false;
                switch (SelectedProgressItem.Id)

                {
                    case 1:
                        {
                            // While another operation is busy, step 1 only shows an alert and does
                            // not move.
                            if (Is_BusyModel.IsBusy)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString(),
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                    Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString());
                                    return;
                                });

                            }
                            else
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                   
                                    Logger4Net.Write(LogLevel.Debug, "Validating test plan Data."); 
                                   
                                    Is_BusyModel.SetBusyIndicator(true, "Validating test plan data.. Please wait...");
                                   
                                    
                                    // ValidateTestPlanData contains no await, so its task has
                                    // already finished when Result is read and this does not
                                    // block.
                                    var res = ValidateTestPlanData();
                                    valRes = res.Result;
                                    if (!(valRes))
                                    {
                                        if (!GlobalSharedData.Instance.IsServer)
                                        {
                                            {
                                                RadWindow.Alert(new DialogParameters()
                                                {
                                                    Content = _message,
                                                    Header = "Alert",
                                                    Owner = Application.Current.MainWindow
                                                });
                                                Logger4Net.Write(LogLevel.Warn, _message);
                                            }
                                        }
                                        IsNext = false;
                                        Is_BusyModel.SetBusyIndicator(false);

                                        return;
                                    }

                                });

                                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Saving test plan Data.");

                                Is_BusyModel.SetBusyIndicator(true, "Saving test plan data.. Please wait...");

                               

                                // The plan is saved and updated before the step 2 events are
                                // raised, so their handlers see the saved state.
                                await this.SaveTestPlanData();
                                {
                                    TestPlan.Update();
                                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Moved to Dashboard Selection.");
                                    EventsHandler.Plan = TestPlan;
                                    // Select carries the plan so step 2 can load its dashboards,
                                    // and Stop is raised before the Next change.
                                    EventsHandler.OnChanged(this, new CommonEventArgs(this) { Action = EventActions.Select, Tag = TestPlan });
                                    EventsHandler.OnChanged(this, new CommonEventArgs(this) { Action = EventActions.Stop });

                                    EventsHandler.OnChanged(this, new CommonEventArgs(this) { Parameter1 = ValueChangeEvents.Next });
                                    // Moves from step 1 to step 2.
                                    SelectedProgressItem = _testPlanSteps.Where(r => r.Id == (SelectedProgressItem.Id + 1)).FirstOrDefault();
                                    EventsHandler.PageId = SelectedProgressItem.Id;
                                }


                            }

                            break;
                        }
                    case 2:
                        {
                            // ValidateSelectedDashboardsData returns true when a check has failed
                            // or the user declined, so true means stay on step 2.
                            if (ValidateSelectedDashboardsData())
                            {
                                return;
                            }

                            bool changeView = true;
                            // If any dashboard is not yet saved, the user must confirm before
                            // moving on. Declining returns and keeps step 2.
                            if (DashboardCollection != null && DashboardCollection.Where(r => r.IsSaved == false).Count() > 0)
                            {
                                if (DashboardsRunResultCollection != null || DashboardsRunResultCollection.Count() > 0)
                                {
                                    bool proceed = RadWindowConfirmation.Confirm("It seems new dashboards are added or not saved.\nIf you proceed to next step all the changes will be lost\nways!. \nPlease confirm to proceed with cancelling changes. "+
                                        "\nIf you continue to modify dashboard with new colums, you have to Delete the dashboard and add again");
                                    if (!proceed)
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    bool proceed = RadWindowConfirmation.Confirm("It seems new dashboards are added or not saved\nYou have to run the dasboards once to access them in the next step.\nPlease confirm if you want to proceed without runninng them.");
                                    if (!proceed)
                                    {
                                        return;
                                    }
                                    changeView = true;
                                }
                            }

                            if (changeView)
                            {
                                // The move to step 3 happens only when at least one run result
                                // exists and its first entry has runs. Otherwise the method ends
                                // on step 2 with no message.
                                if (DashboardsRunResultCollection != null && DashboardsRunResultCollection.Count > 0 && DashboardsRunResultCollection.FirstOrDefault().Runs.Count > 0)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        // Offers to benchmark the first dashboard that the user
                                        // owns or administers. The answer takes effect only in the
                                        // callback, which sets that dashboard's PageAction. The
                                        // move to step 3 below does not depend on the answer.
                                        var markAsBenchmarkLink = DashboardCollection.Where(r => r.Access == EStatus.Owner || r.Access == EStatus.Admin).FirstOrDefault();
                                        if (markAsBenchmarkLink != null)
                                        {
                                            RadWindowConfirmation.Show(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026").ToString(), Selvivik.Common.GlobalSharedData.Instance.AppName, (s, args) =>
                                            {
                                                if (args.DialogResult == true)
                                                {
                                                    Is_BusyModel.SetBusyIndicator(false);
                                                    markAsBenchmarkLink.PageAction = PageAction.MarkAsBenchmark;
                                                }
                                            });
                                        }
                                    });

                                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Moved to Validate and Benchmark Data.");

                                    TestPlan.Update();
                                    // Step 3 is initialised without rebuilding the model
                                    // collection and then loads the selected dashboards.
                                    EventsHandler.OnChanged(this, new CommonEventArgs(this) { Action = EventActions.InitializeWitoutModelCollection, Tag = TestPlan });
                                    EventsHandler.OnChanged(this, new CommonEventArgs(this) { Action = EventActions.LoadSelectedDashboards });
                                    EventsHandler.OnChanged(this, new CommonEventArgs(this) { Parameter1 = ValueChangeEvents.Next });
                                    SelectedProgressItem = _testPlanSteps.Where(r => r.Id == (SelectedProgressItem.Id + 1)).FirstOrDefault();
                                    EventsHandler.PageId = SelectedProgressItem.Id;
                                }
                            }

                            break;
                        }
                    case 3:
                        {
                            // Step 3 moves on only when the benchmarked data passes validation.
                            var validationRes = ValidateBenchmarkedData();
                            if (!validationRes)
                            {
                                return;
                            }

                            // On a server instance, the first Contributor dashboard and the first
                            // Viewer dashboard are removed before the data is saved. Only one of
                            // each is removed per call.
                            if (validationRes && GlobalSharedData.Instance.IsServer)
                            {
                                DashboardCollection.Remove(_dashboardCollection.Where(b => b.Access == EStatus.Contributor).FirstOrDefault());
                                DashboardCollection.Remove(_dashboardCollection.Where(b => b.Access == EStatus.Viewer).FirstOrDefault());
                            }
                            Is_BusyModel.SetBusyIndicator(true, "Comparing benchmarked data with dashboard data..Please wait...");

                            // The save, the run and the move to step 4 happen only inside the
                            // callback, after the user confirms. The whole DashboardCollection is
                            // passed as the data to save.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindowConfirmation.Show(
                                                    "This operation will affect the data roll back operation from the compare screen. \n" +
                                                    "Please confirm to proceed.", Selvivik.Common.GlobalSharedData.Instance.AppName, (s, args) =>
                                                    {
                                                        if (args.DialogResult == true)
                                                        {
                                                            EventsHandler.OnChanged(this, new CommonEventArgs(this) { Action = EventActions.SaveData, Tag = DashboardCollection });
                                                            TestPlan.Update();
                                                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Moved to Running");
                                                            EventsHandler.OnChanged(this, new CommonEventArgs(this) { Action = EventActions.Run, Tag = TestPlan });
                                                            EventsHandler.OnChanged(this, new CommonEventArgs(this) { Parameter1 = ValueChangeEvents.Next });
                                                            SelectedProgressItem = _testPlanSteps.Where(r => r.Id == (SelectedProgressItem.Id + 1)).FirstOrDefault();
                                                            EventsHandler.PageId = SelectedProgressItem.Id;
                                                        }
                                                    });
                            });

                            break;
                        }
                    case 4:
                        {
                            // Before step 4 completes, the first Owner dashboard and the first
                            // Admin dashboard are taken out of the collection.
                            DashboardCollection.Remove(_dashboardCollection.Where(b => b.Access == EStatus.Owner).FirstOrDefault());
                            DashboardCollection.Remove(_dashboardCollection.Where(b => b.Access == EStatus.Admin).FirstOrDefault());

                            #region Check for any selected dashboard.

                            // With nothing selected, a client shows an alert, clears the busy
                            // indicator and stays on step 4. A server instance shows nothing and
                            // goes on to the confirmation.
                            if (DashboardCollection.Where(d => d.IsSelected == true).Count() == 0)
                            {
                                if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters()
                                        {
                                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV061").ToString(),
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV061").ToString());
                                        Is_BusyModel.SetBusyIndicator(false);
                                    });
                                    return;
                                }
                            }
                            #endregion

                            Is_BusyModel.SetBusyIndicator(true, "Comparing data between the benchmarked data and the dashboard data");

                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindowConfirmation.Show(
                                                  "This operation will affect the data roll back operation from the compare screen\n" +
                                                  "Please confirm to proceed.", Selvivik.Common.GlobalSharedData.Instance.AppName, (s, args) =>
                                                  {
                                                      if (args.DialogResult == true)
                                                      {
                                                          // Only selected or fragment dashboards are saved.
                                                          // ToList takes a copy of the filtered dashboards at
                                                          // this moment for the event, and the re-run then
                                                          // moves the wizard to step 5.
                                                          EventsHandler.OnChanged(this, new CommonEventArgs(this) { Action = EventActions.SaveData, Tag = DashboardCollection.Where(r => r.IsSelected || r.IsFragment).ToList() });
                                                          TestPlan.Update();
                                                          Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Moved to ReRunning.");
                                                          EventsHandler.OnChanged(this, new CommonEventArgs(this) { Action = EventActions.ReRun, Tag = TestPlan });
                                                          EventsHandler.OnChanged(this, new CommonEventArgs(this) { Parameter1 = ValueChangeEvents.Next });
                                                          SelectedProgressItem = _testPlanSteps.Where(r => r.Id == (SelectedProgressItem.Id + 1)).FirstOrDefault();
                                                          EventsHandler.PageId = SelectedProgressItem.Id;
                                                      }
                                                  });
                            });
                            break;
                        }

                }

            }
            catch (Exception ex)
            {
                // Exceptions from any step are logged here, and the wizard stays on whichever step
                // was selected when the exception was thrown.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns the result of Validate. On a client, a failure also shows _message in an alert.
        /// Any failure sets IsNext to false. An exception from Validate leaves result at its
        /// initial false, so the caller treats an error the same as a failed validation.
        /// </summary>
        private async Task<bool> ValidateTestPlanData()
        {
            bool validationResult = true;
            bool result = false;
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Validating test plan Data.");
                Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");

                result = Validate();

                if (!(result))
                {
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = _message,
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Warn, _message);
                            }
                        }
                        IsNext = false;
                        result = false;
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return result;
        }

        /// <summary>
        /// Exposes the shared tree data singleton for binding. It reads the instance each time and
        /// keeps no copy.
        /// </summary>
        public TreeModelData TreeData
        {
            get { return Selvivik.Data.TreeModelData.Instance; }
        }

        private async Task SaveTestPlanData()
        {
            try
            {

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private async Task LoadSavedTestPlanDashboardsData()
        {
            try
            {

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns true when step 2 must not proceed. All three checks run only on a client, so a
        /// server instance always gets false. A Contributor or Viewer dashboard with no
        /// BenchmarkData asks for confirmation, and declining blocks. An empty collection blocks
        /// with one alert, and no selected dashboard blocks with another. Because an empty
        /// collection also has nothing selected, it shows both alerts.
        /// </summary>
        private bool ValidateSelectedDashboardsData()
        {
            bool validationResult = false;
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Validating benchmark screen details.");

                Is_BusyModel.ChangeMessage("Validating benchmark screen details.. Please wait...");


                {

                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        // Counts the Contributor and Viewer dashboards that have no benchmark data
                        // yet. For example, two such dashboards with none and one with data gives
                        // 2, which triggers the confirmation.
                        int benchmarkedDashboardsCount = DashboardCollection.Where(b => b.Access == EStatus.Contributor || b.Access == EStatus.Viewer).Where(b => b.BenchmarkData == null).Count();
                        if (benchmarkedDashboardsCount > 0)
                        {
                            bool res = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV025").ToString());
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV025").ToString());
                            if (!res)
                            {
                                validationResult = true;
                            }
                        }
                    }

                    if (DashboardCollection.Count() == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString());
                            validationResult = true;
                        }
                    }

                    if (DashboardCollection.Where(d => d.IsSelected).Count() == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                            validationResult = true;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return validationResult;
        }

        /// <summary>
        /// Passes every dashboard in the collection, not only the selected ones, to
        /// DBHelper.MarkAsBenchmark, then sets IsNext to false. Exceptions are logged.
        /// </summary>
        private async void SaveBenchmarkedData()
        {
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Benchmarking the data.");
                Is_BusyModel.ChangeMessage("Benchmarking the data.. Please wait...");
                var status = DBHelper.MarkAsBenchmark(DashboardCollection.ToList());
                Logger4Net.Write(LogLevel.Debug, "Benchmarking complete.");
                IsNext = false;

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Builds one run entry per selected dashboard. The entry pairs the benchmark's execution
        /// time with the run history's benchmark time and carries the page name. Each pass assigns
        /// a new collection, so after the loop DashboardsRunResultCollection holds only the last
        /// selected dashboard's entry. With no selection it is unchanged.
        /// </summary>
        private async Task LoadRunHistoryData()
        {

            try
            {
                foreach (DashboardModel model in DashboardCollection.Where(r => r.IsSelected))
                {
                    DashboardsRunModelCollection dRescollection = new DashboardsRunModelCollection();
                    DashboardRunHistory dr = new DashboardRunHistory();
                    // A selected dashboard with null BenchmarkData or RunHistory throws here. The
                    // catch logs it, and IsRunEnable stays as it was.
                    dr.Benchmarked_On = model.BenchmarkData.ExecutionDateTime;
                    DashboardRunHistory dr1 = new DashboardRunHistory();
                    dr1.Benchmarked_On = model.RunHistory.Benchmarked_On;
                    dr.RunHistoryModelCollection.Add(dr1);
                    DashboardsRunModel dModel = new DashboardsRunModel() { Run1 = dr, PageName = model.PageName };
                    dRescollection.Runs.Add(dModel);
                    DashboardsRunResultCollection = dRescollection;
                }
                IsRunEnable = false;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Clears the chart entries, then, for every run whose Run1 is set, adds one entry per
        /// history item named RUN1, RUN2 and so on, followed by a RESULT entry. Each entry lists
        /// its Match, NoMatch and New counts, where New is the total minus matches and non-matches.
        /// </summary>
        private async void LoadChartData()
        {
            if (PieChartCollection != null && PieChartCollection.Count > 0)
            {
                PieChartCollection.Clear();
            }


            for (int i = 0; i < DashboardsRunResultCollection.Runs.Count; i++)
            {
                DashboardsRunModel run = DashboardsRunResultCollection.Runs[i];
                if (run != null && run.Run1 != null)
                {
                    ChartModel cModel1 = new ChartModel();
                    ChartModel cModel = new ChartModel();
                    List<string> mcValue = new List<string>();
                    if (run.Run1.RunHistoryModelCollection.Any())
                    {
                        for (int j = 0; j < run.Run1.RunHistoryModelCollection.Count; j++)
                        {
                            mcValue.Clear();
                            int nMatch = run.Run1.RunHistoryModelCollection[j].NoMatch;
                            int match = run.Run1.RunHistoryModelCollection[j].Match;
                            mcValue.Add("Match : " + match.ToString());
                            mcValue.Add("NoMatch : " + nMatch.ToString());
                            // Worked example: TotalCount 10 with 6 matches and 3 non-matches gives
                            // "New : 1".
                            mcValue.Add("New : " + (run.Run1.RunHistoryModelCollection[j].TotalCount - (nMatch + match)).ToString());
                            cModel.MultiChartValue = mcValue;
                            cModel.Name = "RUN" + (j + 1);

                            PieChartCollection.Add(cModel);


                        }
                    }
                    DashboardRunHistory mRun = new DashboardRunHistory();
                    // The RESULT entry takes its totals from the run's MatchModel rather than from
                    // the history items.
                    mRun.TotalCount = run.MatchModel.Total;
                    mRun.Match = run.MatchModel.Match;
                    mRun.NoMatch = run.MatchModel.NoMatch;

                    int noMatch = mRun.NoMatch;
                    int match1 = mRun.Match;
                    mcValue.Add("Match : " + match1.ToString());
                    mcValue.Add("NoMatch : " + noMatch.ToString());
                    mcValue.Add("New : " + (mRun.TotalCount - (noMatch + match1)).ToString());
                    cModel1.MultiChartValue = mcValue;
                    cModel1.Name = "RESULT";
                    PieChartCollection.Add(cModel1);
                }
            }
        }

        /// <summary>
        /// Changing the selected run history rebuilds all chart entries from the current run
        /// results.
        /// </summary>
        private async void OnRunHistorySelectionChanged(object param)
        {
            LoadChartData();
        }

        #endregion
    }
}
