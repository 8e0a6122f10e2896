/*
 * Drives the start page of a BI performance test plan wizard, where the user picks a BI connection
 * and its user or site, an optional ALM connection, access groups and the result-set type, and
 * where the plan is validated and saved. State is shared through the TestPlan object, the
 * Parameters bag of CurrentStep (which carries the plan, the settings string, the selected user
 * and the ALM connection between wizard steps), and the global TreeModelData singleton.
 * OnViewModelLoaded must run after CurrentStep is set: it reads the plan from the step, restores
 * the site and connection, fills default settings and subscribes to events. NavigationAction and
 * SaveAction both validate, reject duplicate sibling names and save. NavigationAction then
 * publishes the step to move on to "Add Pages". Handlers on the static EventsHandler act only for
 * this plan's Id, and closing its tab cancels, unsubscribes and disposes the instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public class StartViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Holds the text that Validate builds from every failed check. It is overwritten only when
        /// validation fails, so it always holds the latest failure's text, which
        /// ValidateTestPlanData and SaveAction show in an alert and log.
        /// </summary>
        string _message = string.Empty;

        /// <summary>
        /// Event subscriptions made here live as long as the static EventsHandler holds them.
        /// OnStartMenuSelectionChanged is subscribed twice, so each raise runs the handler twice.
        /// OnViewModelLoaded removes OnPropertiesOpen and OnMenuSelectionChanged before subscribing
        /// them again, so UnInitializeData leaves none of them behind.
        /// </summary>
        public StartViewModel()
        {
            EventsHandler.OnPropertiesOpen += EventsHandler_OnPropertiesOpen;
            EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;
            EventsHandler.OnStartMenuSelectionChanged += EventsHandler_OnStartMenuSelectionChanged;
            EventsHandler.OnStartMenuSelectionChanged += EventsHandler_OnStartMenuSelectionChanged;
            EventsHandler.OnPerformanceTPSave += EventsHandler_PerformanceTPSave;
        }

        /// <summary>
        /// Set to true by EventsHandler_OnPropertiesOpen just before it navigates the wizard back
        /// to the Start step for this plan.
        /// </summary>
        bool _from_properties;

        public bool From_properties
        {
            get { return _from_properties; }
            set
            {
                _from_properties = value;
                OnPropertyChanged(() => From_properties);
            }
        }

        /// <summary>
        /// Index of the wizard page being shown. StartNavigationAction and the start-menu handler
        /// set it to 1 for "Next" and 0 for "Back", always through the dispatcher.
        /// </summary>
        int _radwizard_selectedpageindex;

        public int Radwizard_selectedpageindex
        {
            get { return _radwizard_selectedpageindex; }
            set
            {
                _radwizard_selectedpageindex = value;
                OnPropertyChanged(() => Radwizard_selectedpageindex);
            }
        }

        private DelegateCommand<string> _navigationCommand;

        /// <summary>
        /// Created on first read and reused afterwards. It runs NavigationAction, which validates,
        /// saves and moves on to the "Add Pages" step.
        /// </summary>
        public DelegateCommand<string> NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    _navigationCommand = new DelegateCommand<string>(NavigationAction);
                }
                return _navigationCommand;
            }
        }

        private DelegateCommand<string> _startnavigationCommand;

        /// <summary>
        /// Created on first read and reused afterwards. It runs StartNavigationAction, which
        /// switches between the two wizard pages.
        /// </summary>
        public DelegateCommand<string> StartNavigationCommand
        {
            get
            {
                if (_startnavigationCommand == null)
                {
                    _startnavigationCommand = new DelegateCommand<string>(StartNavigationAction);
                }
                return _startnavigationCommand;
            }
        }

        /// <summary>
        /// Switches wizard pages by tag. "Next" goes to page 1 and "Back" to page 0, and the match
        /// is case-sensitive. Any non-null tag, including one outside the switch, is then broadcast
        /// with the TestPlan through OnStartMenuSelectionChanged. The call is refused while another
        /// operation holds the busy indicator.
        /// </summary>
        private void StartNavigationAction(string item)
        {
            // Lets the finally block tell a refused call apart from one that actually ran.
            bool busyRefused = false;
            try
            {
                if (Is_BusyModel.IsBusy)
                {
                    busyRefused = true;
                    // On the server a refused call only returns, with no dialog.
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch((() => RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        })));
                    }
                    // The busy indicator stays with the operation that set it.
                    return;
                }
                if (item != null)
                {
                    switch (item.ToString())
                    {
                        case "Next":
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                Radwizard_selectedpageindex = 1;
                            });
                            break;
                        case "Back":
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                Radwizard_selectedpageindex = 0;
                            });
                            break;
                    }
                    // Raised for every non-null tag. This instance's own start-menu handler also
                    // receives it and sets the page index again after checking the plan Id and the
                    // selected tab.
                    EventsHandler.RaiseOnStartMenuSelectionChanged(this, new CommonEventArgs() { Tag = item, Data = TestPlan });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // While a load is still in progress (IsStillLoadingData), the indicator is left on
                // for that load to clear.
                if (!busyRefused && !Is_BusyModel.IsStillLoadingData)
                    Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private LabelView _labelControl;

        /// <summary>
        /// Built on first read from whatever TestPlan holds at that moment. Assigning a new
        /// TestPlan later does not rebuild it; only the setter replaces it.
        /// </summary>
        public LabelView LabelControl
        {
            get
            {
                if (_labelControl == null)
                {
                    _labelControl = new LabelView(TestPlan);
                }
                return _labelControl;
            }
            set
            {
                _labelControl = value;
                OnPropertyChanged(() => LabelControl);
            }
        }

        private DelegateCommand _saveCommand;

        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(SaveActionNormal);
                }
                return _saveCommand;
            }
        }

        ResultDataType _data_ResultSet;

        /// <summary>
        /// The setter merges the chosen result type into the settings string kept on the step. It
        /// reloads the latest string from CurrentStep.Parameters into TestPlan.Settings, parses it
        /// into a new PerformanceSettings, overrides Data_ResultSet and writes the serialized form
        /// back to both places. The separate Settings object is not touched, and CurrentStep must
        /// already be set.
        /// </summary>
        public ResultDataType Data_ResultSet
        {
            get
            {
                return _data_ResultSet;
            }

            set
            {
                _data_ResultSet = value;

                object settings = CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings);

                if (settings != null)
                {
                    TestPlan.Settings = settings.ToString();
                }

                PerformanceSettings setting = new PerformanceSettings();
                setting.LoadSettings(TestPlan.Settings);
                setting.Data_ResultSet = Data_ResultSet;

                // PerformanceSettings.ToString is the form this class uses to store settings as a
                // string on the plan and on the step.
                TestPlan.Settings = setting.ToString();
                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, TestPlan.Settings);

                OnPropertyChanged(() => Data_ResultSet);
            }
        }

        ObservableCollection<ValueSelectionPair<ResultDataType>> _resultSetOptions;

        /// <summary>
        /// The options are built once, on first read. They hold one entry per ResultDataType value
        /// except LoadTestRawData. The entry equal to Settings.Data_ResultSet is pre-checked, so
        /// Settings should be loaded before the first read. SaveAction later takes the first
        /// checked entry as the chosen type.
        /// </summary>
        public ObservableCollection<ValueSelectionPair<ResultDataType>> ResultSetOptions
        {
            get
            {
                if (_resultSetOptions == null)
                {
                    _resultSetOptions = new ObservableCollection<ValueSelectionPair<ResultDataType>>();
                    var values = Enum.GetValues(typeof(ResultDataType)).Cast<ResultDataType>().ToList();
                    foreach (var item in values)
                    {
                        if (item != ResultDataType.LoadTestRawData)
                        {
                            if (Settings.Data_ResultSet == item)
                            {
                                _resultSetOptions.Add(new ValueSelectionPair<ResultDataType>() { Content = item, IsSelected = true });
                            }
                            else
                            {
                                _resultSetOptions.Add(new ValueSelectionPair<ResultDataType>() { Content = item, IsSelected = false });
                            }
                        }
                    }
                }
                return _resultSetOptions;
            }
            set
            {
                _resultSetOptions = value;
                OnPropertyChanged(() => ResultSetOptions);
            }
        }

        /// <summary>
        /// Runs SaveAction on the thread pool. Because the method is async void, the bool result
        /// from SaveAction is dropped; SaveAction handles its own errors and busy state.
        /// </summary>
        private async void SaveActionNormal()
        {
            await Task.Run(SaveAction);
        }

        private DelegateCommand _refreshGroupsCommand;

        /// <summary>
        /// Created on first read. It reloads the user's access groups and then recomputes which of
        /// them are checked.
        /// </summary>
        public DelegateCommand RefreshGroupsCommand
        {
            get
            {
                if (_refreshGroupsCommand == null)
                {
                    _refreshGroupsCommand = new DelegateCommand(RefreshGRoups);
                }
                return _refreshGroupsCommand;
            }
        }

        private Telerik.Windows.Controls.DelegateCommand _addConnectionCommand;

        /// <summary>
        /// Uses the Telerik DelegateCommand type because the handler takes the software name as an
        /// object parameter.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand AddConnectionCommand
        {
            get
            {
                if (_addConnectionCommand == null)
                {
                    _addConnectionCommand = new Telerik.Windows.Controls.DelegateCommand(AddConnectionAction);
                }
                return _addConnectionCommand;
            }
        }

        /// <summary>
        /// Targets the first root node of TreeModelData.Collection. It sets that node's BI software
        /// type from the command parameter, enables the node and raises OnAdd tagged
        /// "AddBIConnection" so a connection dialog can react. Matching is case-insensitive through
        /// ToUpper, so "tableau" selects TABLEAU. An unknown name leaves the type unchanged but
        /// still enables the node and raises the event. With no root node, an alert is shown and
        /// the message is logged.
        /// </summary>
        private void AddConnectionAction(object obj)
        {
            var con = Selvivik.Data.TreeModelData.Instance.Collection.FirstOrDefault();

            if (con != null)
            {
                switch (obj.ToString().ToUpper())
                {
                    case "OBIEE":
                        con.BI_Type.softwareType = BISoftware.OBIEE;
                        break;
                    case "TABLEAU":
                        con.BI_Type.softwareType = BISoftware.TABLEAU;
                        break;
                    case "BUSINESSOBJECTS":
                        con.BI_Type.softwareType = BISoftware.BUSINESS_OBJECTS;
                        break;
                    case "COGNOS":
                        con.BI_Type.softwareType = BISoftware.COGNOS;
                        break;
                    case "MICROSTRATEGY":
                        con.BI_Type.softwareType = BISoftware.MICROSTRATEGY;
                        break;
                    case "BI PUBLISHER":
                        con.BI_Type.softwareType = BISoftware.BI_PUBLISHER;
                        break;
                    case "POWER BI":
                        con.BI_Type.softwareType = BISoftware.POWER_BI;
                        break;
                }
                con.IsEnabled = true;
            }

            if (con != null)
            {
                EventsHandler.RaiseOnAdd(con, new CommonEventArgs() { Data = true, Tag = "AddBIConnection" });
            }
            else
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock()
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString()
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });

                Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString());
            }
        }

        /// <summary>
        /// Validates the plan, checks that no sibling plan has the same name, saves on the thread
        /// pool and then publishes CurrentStep with NavigateToName "Add Pages" so the wizard
        /// advances. On any failed check or exception the step is not published, and the finally
        /// block clears the busy state either way. On the server the busy check is skipped and the
        /// call goes ahead.
        /// </summary>
        public async void NavigationAction(object item)
        {
            bool flag = true;
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock()
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }

            try
            {
                // Busy state is set both on the local indicator and through OnBusyCursorChanged,
                // so other views can show this plan as busy. The finally block undoes both.
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });
                flag = await ValidateTestPlanData();
                if (flag)
                {
                    Is_BusyModel.ChangeMessage("Saving test plan details.. Please wait...");
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        // Duplicate-name check. It finds the parent entry whose TestPlanId
                        // matches, then looks at its children. If this plan's Id is not among them
                        // (not yet stored), any child with the same name blocks the save.
                        // Otherwise any other child with the same name does. Names are compared
                        // trimmed and upper-cased, so "Plan A " and "plan a" collide.
                        var tp = TreeModelData.Instance.TestPlanCollection.Where(p => p.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();
                        var item_temp = tp.Children.Where(s => s.Id == TestPlan.Id).FirstOrDefault();
                        if (item_temp == null)
                        {
                            var item_temp1 = tp.Children.Where(s => s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim()).FirstOrDefault();
                            if (item_temp1 != null)
                            {
                                ApplicationDispatcher.Instance.Dispatch((() => RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock()
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                })));
                                return;
                            }
                        }
                        else
                        {
                            var item_temp2 = tp.Children.Where(s => s.Id != TestPlan.Id && s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim()).FirstOrDefault();
                            if (item_temp2 != null)
                            {
                                ApplicationDispatcher.Instance.Dispatch((() => RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock()
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                })));
                                return;
                            }
                        }
                    }
                    // Awaited, so the step is published only after SaveTestPlanData has returned.
                    await Task.Run(SaveTestPlanData);
                    // Marks this move as forward navigation for the step that receives the
                    // published CurrentStep.
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, false);
                    CurrentStep.NavigateToName = "Add Pages";
                    EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
            }
        }

        /// <summary>
        /// Reloads the login's access groups in TreeModelData and then rebuilds GroupsCollection
        /// and its checked state on the thread pool. Exceptions from either step are logged only.
        /// </summary>
        private async void RefreshGRoups()
        {
            try
            {
                TreeModelData.Instance.RefreshUserGroups();
                await Task.Run(() => SetGroupsSelection());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Reading this property has a side effect: it re-selects SelectedALMConnection. The first
        /// connection is chosen when the plan's ALM_Con_Id is 0; otherwise the one with a matching
        /// Id, which is null when none matches. Through that setter the read also writes
        /// TestPlan.ALM_Con_Id and the step parameter. With no connections it returns a new empty
        /// collection and selects nothing.
        /// </summary>
        public AlmConnectionModelCollection ALM_Connections
        {
            get
            {
                if (TreeModelData.Instance.AlmConnectionCollection.Count > 0)
                {
                    if (TestPlan.ALM_Con_Id == 0)
                    {
                        SelectedALMConnection = TreeModelData.Instance.AlmConnectionCollection.FirstOrDefault();
                    }
                    else
                    {
                        SelectedALMConnection = TreeModelData.Instance.AlmConnectionCollection.Where(p => p.Id == TestPlan.ALM_Con_Id).FirstOrDefault();
                    }

                    return TreeModelData.Instance.AlmConnectionCollection;
                }

                return new AlmConnectionModelCollection();
            }
        }

        Visibility _almConnection_Visibilty;

        /// <summary>
        /// Visible when at least one ALM connection exists. Each read goes through ALM_Connections
        /// twice, so it also re-runs that selection.
        /// </summary>
        public Visibility AlmConnection_Visibility
        {
            get
            {
                if (ALM_Connections != null && ALM_Connections.Count() > 0)
                {
                    _almConnection_Visibilty = Visibility.Visible;
                }
                else
                {
                    _almConnection_Visibilty = Visibility.Collapsed;
                }
                return _almConnection_Visibilty;
            }
        }

        ALMConnectionModel _SelectedALMConnection;
        /// <summary>
        /// A non-null value copies its Id into TestPlan.ALM_Con_Id. The step parameter is written
        /// even for null, so later steps see the cleared choice. CurrentStep must be set.
        /// </summary>
        public ALMConnectionModel SelectedALMConnection
        {
            get
            {
                return _SelectedALMConnection;
            }
            set
            {
                _SelectedALMConnection = value;
                if(value!=null)
                {
                    TestPlan.ALM_Con_Id = _SelectedALMConnection.Id;
                }
                CurrentStep.Parameters.SetParameterValue(ConstantNames.SelectedALMConnection, value);
                OnPropertyChanged(() => SelectedALMConnection);
            }
        }


        IsBusyModel _Is_busyModel;

        /// <summary>
        /// Created on first read. Every busy toggle in this class goes through this instance unless
        /// a view replaces it through the setter.
        /// </summary>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }

        ProgressBarItem _currentStep;

        /// <summary>
        /// The wizard step this page belongs to. Its Parameters bag carries the plan and its
        /// settings between steps, and publishing it with a NavigateToName moves the wizard.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        /// <summary>
        /// Rebuilt on every read from the children of the first root in TreeModelData.Collection,
        /// leaving out POWER_BI connections. With no root it is empty. Because each read makes new
        /// collections, callers look up a connection by Mapping and Name, not by reference.
        /// </summary>
        public BIModelCollection BICollection
        {
            get
            {
                var BICollection = new BIModelCollection();
                if (Selvivik.Data.TreeModelData.Instance.Collection.Count > 0)
                {
                    var temp3 = Selvivik.Data.TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => !c.BI_Type.softwareType.Equals(BISoftware.POWER_BI)).ToList();

                    if (temp3 != null)
                    {
                        BICollection = new BIModelCollection(temp3);
                    }

                    return BICollection;
                }
                else
                {
                    return new BIModelCollection();
                }

            }
        }

        /// <summary>
        /// Built on every read from the licensed software types that are marked selected, leaving
        /// out the one whose description is "POWER BI" in any case.
        /// </summary>
        public BISoftwareTypeCollection BISoftwareTypes_Selected
        {
            get
            {
                BISoftwareTypeCollection BISoftwareTypes_Selected = new BISoftwareTypeCollection();
                BISoftwareTypes_Selected = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(p => p.softwareType_description.ToUpper() != "POWER BI" && p.IsSelected).ToList());

                return BISoftwareTypes_Selected;
            }
        }

        /// <summary>
        /// Starts as an empty TestPlan, so bindings read before OnViewModelLoaded find an object
        /// instead of null.
        /// </summary>
        TestPlan _testPlan = new TestPlan();

        /// <summary>
        /// Gets or sets the Active TestPlan_Details.
        /// </summary>
        /// <value>The Active TestPlan_Details.</value>
        public TestPlan TestPlan
        {
            get
            {
                return _testPlan;
            }
            // Besides storing the plan, the setter mirrors it into TestPlan_Details and recomputes
            // the access-group selection for it. No change notification is raised for TestPlan
            // itself.
            set
            {
                _testPlan = value;
                TestPlan_Details = _testPlan;
                SetGroupsSelection();
            }
        }

        AccessGroupsModelCollection _groupsCollection;

        public AccessGroupsModelCollection GroupsCollection
        {
            get { return _groupsCollection; }
            set
            {
                _groupsCollection = value;
                OnPropertyChanged(() => GroupsCollection);
            }
        }

        DelegateCommand _browseCommand;

        /// <summary>
        /// Created on first read. It opens the ALM test-case browser for the selected ALM
        /// connection.
        /// </summary>
        public DelegateCommand BrowseCommand
        {
            get
            {
                if (_browseCommand == null)
                {
                    _browseCommand = new DelegateCommand(BrowseCommandAction);
                }
                return _browseCommand;
            }
        }

        /// <summary>
        /// Opens AlmConnectionDialog modally over the main window for SelectedALMConnection. When
        /// the dialog returns true, the chosen run, the connection Id and the full test-case path
        /// are copied onto the plan. With no selected connection nothing opens, but the busy state
        /// is still set and cleared. Exceptions are logged and shown in an error alert.
        /// </summary>
        private void BrowseCommandAction()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading...");

                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });

                if(SelectedALMConnection!=null)
                {
                    AlmConnectionDialog alm = new AlmConnectionDialog(SelectedALMConnection);
                    alm.Owner = Application.Current.MainWindow;
                    alm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    bool? _dialogResult = alm.ShowDialog();
                    if (_dialogResult.Value == true)
                    {
                        TestPlan.ALM_Run_Info = alm.SelectedTestcaseRun.ToString();
                        TestPlan.ALM_Con_Id = SelectedALMConnection.Id;
                        TestPlan.ALM_Test_Plan_Path = alm.Full_TestCase_Path;
                    }
                }
                
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock()
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV401").ToString()
                    },
                    Header = "ERROR",
                    Owner = Application.Current.MainWindow
                });
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
            }
        }

        /// <summary>
        /// Rebuilds GroupsCollection from the login's access groups and sets which are checked. For
        /// a stored plan (Id not 0) the saved groups are read from the database. If none are saved,
        /// or the plan is new, every group is checked; otherwise exactly those with a matching
        /// GroupId are. For example, user groups 1, 2 and 3 with saved group 2 leave only group 2
        /// checked. The server skips all of this.
        /// </summary>
        private void SetGroupsSelection()
        {
            if (GlobalSharedData.Instance.IsServer) return;

            GroupsCollection = new AccessGroupsModelCollection(TreeModelData.Instance.LoginCredentials.AccessGroups.ToList());


            var groups = new AccessGroupsModelCollection();
            if (TestPlan != null && TestPlan.Id != 0)
            {
                // GetTestPlanGroups is called with the plan's BIModel carrying the selected
                // repository, so a BIModel is created here if the plan lacks one.
                if (TestPlan.BIModel == null)
                    TestPlan.BIModel = new BIModel();

                TestPlan.BIModel.Repository = TreeModelData.Instance.SelectedRepository;

                groups = DBManager.GetTestPlanGroups(TestPlan);

            }
            if (groups.Count == 0 && GroupsCollection != null)
            {
                foreach (var group in GroupsCollection)
                {
                    group.IsSelected = true;
                }
            }
            else if (GroupsCollection != null)
            {
                foreach (var model in GroupsCollection)
                {
                    var item = groups.Where(g => g.GroupId == model.GroupId).FirstOrDefault();
                    if (item != null)
                    {
                        model.IsSelected = true;
                    }
                    else
                    {
                        model.IsSelected = false;
                    }
                }
            }

            // Raised again because the IsSelected changes above come after the setter already
            // notified.
            OnPropertyChanged(() => GroupsCollection);
        }

        string _t_site = string.Empty;

        /// <summary>
        /// The site chosen for the plan. "DEFAULT" in any case, with surrounding spaces ignored, is
        /// stored on the plan as an empty site name; any other value is copied as is.
        /// Selected_bIConnectionR uses a non-empty value to pick the matching user.
        /// </summary>
        public string Tab_Site
        {
            get
            {
                return _t_site;
            }
            set
            {
                _t_site = value;
                if (value.ToUpper().Trim() == "DEFAULT")
                {
                    TestPlan.Site_Name_One = string.Empty;
                }
                else
                {
                    TestPlan.Site_Name_One = value;
                }
                OnPropertyChanged(() => Tab_Site);
            }
        }

        /// <summary>
        /// Stays collapsed unless Selected_bIConnectionR finds a Tableau connection with more than
        /// one user or more than one namespace.
        /// </summary>
        public Visibility _SITEVisibilty = Visibility.Collapsed;

        public Visibility SITEVisibilty
        {
            get
            {
                return _SITEVisibilty;
            }
            set
            {
                _SITEVisibilty = value;
                OnPropertyChanged(() => SITEVisibilty);
            }
        }

        BIModel _Selected_bIConnectionR = new BIModel();

        /// <summary>
        /// Choosing a BI connection loads its users by Mapping and selects one. If Tab_Site is set,
        /// the user whose namespace equals it is chosen. Otherwise, or when that finds nothing or a
        /// user with Id 0 or less, the user whose namespace equals the connection's own is chosen,
        /// and Tab_Site follows it. Any exception is swallowed, leaving whatever had been assigned
        /// before it.
        /// </summary>
        public BIModel Selected_bIConnectionR
        {
            get
            {
                return _Selected_bIConnectionR;
            }
            set
            {
                _Selected_bIConnectionR = value;
                if (value != null)
                {
                    try
                    {
                        UserCollection = Selvivik.Data.TreeModelData.Instance.GetUserCollection(value.Mapping);

                        if (!string.IsNullOrEmpty(Tab_Site))
                        {
                            Selected_bIConnection = UserCollection.Where(r => r.Bi_namespace == Tab_Site).FirstOrDefault();
                        }
                        else
                        {
                            Selected_bIConnection = UserCollection.Where(r => r.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                            Tab_Site = Selected_bIConnection.Bi_namespace;
                        }
                        // Id 0 or less is treated the same as no match.
                        if (Selected_bIConnection == null || (Selected_bIConnection != null && Selected_bIConnection.Id <= 0))
                        {
                            Selected_bIConnection = UserCollection.Where(r => r.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                            Tab_Site = Selected_bIConnection.Bi_namespace;
                        }
                        SITEVisibilty = Visibility.Collapsed;
                        // Multiple sites are detected by count: more than one user, or a
                        // comma-separated namespace such as "siteA,siteB", which splits into 2
                        // parts. Only Tableau then shows the site picker.
                        if (UserCollection.Count > 1 || value.Bi_namespace.Split(new string[] { "," }, StringSplitOptions.None).Count() > 1)
                        {

                            switch (value.BI_Type.softwareType)
                            {
                                case BISoftware.TABLEAU:
                                    SITEVisibilty = Visibility.Visible;
                                    break;
                            }
                        }

                    }
                    catch
                    {

                    }
                }
                OnPropertyChanged(() => Selected_bIConnectionR);
            }
        }

        BIModel _selected_bIConnection = new BIModel();

        /// <summary>
        /// The chosen user becomes TestPlan.BIModel, its namespace becomes the plan's site name, it
        /// is stored on the step as SelectedBIUser, and the step is marked unsaved. A null value is
        /// stored in the field only and changes nothing else.
        /// </summary>
        public BIModel Selected_bIConnection
        {
            get
            {
                return _selected_bIConnection;
            }
            set
            {
                _selected_bIConnection = value;
                if (value != null)
                {
                    TestPlan.BIModel = value;
                    TestPlan.Site_Name_One = _selected_bIConnection.Bi_namespace;
                }

                if (value != null)
                {
                    Logger4Net.Write(LogLevel.Info, value.Name + " selected.");
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.SelectedBIUser, _selected_bIConnection);
                    CurrentStep.IsSaved = false;
                }
                OnPropertyChanged(() => Selected_bIConnection);
            }
        }

        BIModelCollection _UserCollectionOne;

        /// <summary>
        /// Loaded on first read from the Mapping of Selected_bIConnectionR, which at first is an
        /// empty BIModel. Selected_bIConnectionR replaces it whenever the connection changes.
        /// </summary>
        public BIModelCollection UserCollection
        {
            get
            {

                if (_UserCollectionOne == null)
                {
                    _UserCollectionOne = Selvivik.Data.TreeModelData.Instance.GetUserCollection(Selected_bIConnectionR.Mapping);
                }

                return _UserCollectionOne;
            }
            set
            {
                _UserCollectionOne = value;
                OnPropertyChanged(() => UserCollection);
            }
        }

        /// <summary>
        /// Runs Validate and, on failure, shows the collected message in an alert and logs it on a
        /// client. It contains no await, so it runs synchronously on the caller's thread and the
        /// Task only carries the result. An exception is logged and returns false.
        /// </summary>
        private async Task<bool> ValidateTestPlanData()
        {
            bool flag = false;
            try
            {
                Logger4Net.Write(LogLevel.Info, "Validating test plan Data.");
                Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");
                flag = Validate();
                if (!flag)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = _message.ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, _message);
                    }
                    flag = false;
                }
            }

            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return flag;
        }

        PerformanceSettings _settings;

        /// <summary>
        /// Created on first read. A new plan whose BIModel is Tableau or Cognos starts with
        /// ParallelReports set to 1, so a new plan must already have a BIModel. OnViewModelLoaded
        /// later fills it with LoadSettings. The setter stores the object itself, not a string, in
        /// the step parameter.
        /// </summary>
        public PerformanceSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new PerformanceSettings();
                    if (TestPlan.IsNew)
                    {
                        if (TestPlan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || TestPlan.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            _settings.ParallelReports = 1;
                        }
                    }

                }
                return _settings;
            }
            set
            {
                _settings = value;
                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, value);
                OnPropertyChanged(() => Settings);
            }
        }

        CancellationTokenSource _Task_Canceller;

        /// <summary>
        /// Created on first read and cancelled when this plan's tab is closed through
        /// EventsHandler_OnTPClosed.
        /// </summary>
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                if (_Task_Canceller == null)
                {
                    _Task_Canceller = new CancellationTokenSource();
                }
                return _Task_Canceller;
            }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        /// <summary>
        /// Saves test plan data
        /// </summary>
        /// <returns></returns>
        private async Task SaveTestPlanData()
        {
            // Writes the plan to the database on a client. It first sets the selected user as the
            // plan's BIModel and refreshes TestPlan.Settings from the step parameter, whether that
            // holds a string or a PerformanceSettings object. Then it raises OnSave, adds or
            // updates the plan, starts the group mapping save and marks the step saved. It
            // contains no await, so it completes synchronously.
            if (TestPlan == null || GlobalSharedData.Instance.IsServer)
            {
                return;
            }

            Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");
            TestPlan.BIModel = Selected_bIConnection;

            object settings = CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings);

            if (settings != null)
            {
                TestPlan.Settings = settings.ToString();
            }

            Logger4Net.Write(LogLevel.Info, "Saving test plan Data.");
            Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");

            // A plan not stored yet (no Id) is added, a stored one updated; the group mapping is
            // written afterwards, against the plan's Id.
            EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
            if (TestPlan.Id <= 0)
                TestPlanManager.SaveToDataBase(TestPlan);
            else
                TestPlanManager.UpdateToDatabase(TestPlan);

            //Save the groups to database
            SaveTestPlanGroups();

            // Set as soon as the plan row is written. SaveTestPlanGroups is async void and is not
            // awaited, so the group mapping may still be running at this point.
            CurrentStep.IsSaved = true;

            Is_BusyModel.ChangeMessage("Saved test plan data..");
        }

        /// <summary>
        /// Replaces the plan's group mapping on the thread pool. It deletes the existing rows, then
        /// writes one mapping for each checked group. It runs fire-and-forget, and errors are only
        /// logged.
        /// </summary>
        private async void SaveTestPlanGroups()
        {
            if (!GlobalSharedData.Instance.IsServer)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        DBManager.DeleteTPGroupMapping(TestPlan);
                        // Reads the checked state at the moment the task runs, not when the save
                        // started.
                        var groups = GroupsCollection.Where(g => g.IsSelected == true).ToList(); ;

                        DBManager.SaveTPGroupMapping(TestPlan, groups);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                });
            }
        }

        /// <summary>
        /// Listens on a shared event raised for any plan and saves only when the event's plan has
        /// this plan's Id. The save runs through SaveAction on the thread pool.
        /// </summary>
        private async void EventsHandler_PerformanceTPSave(object sender, CommonEventArgs e)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                if (e.Data != null && e.Data is TestPlan)
                {
                    var tp = (TestPlan)e.Data;
                    if (tp.Id == TestPlan.Id)
                    {
                        await Task.Run(SaveAction);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Subscribed twice in the constructor, so each raise runs it twice. It sets the page index
        /// only when the event's plan has this plan's Id, the tab currently selected shows a plan
        /// with the same name, and the tag is "Next" or "Back". The finally block clears the busy
        /// indicator unless a load is still running.
        /// </summary>
        private void EventsHandler_OnStartMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                string tag = e.Tag.ToString();
                if (e.Data != null && e.Data is TestPlan)
                {
                    var tp = (TestPlan)e.Data;
                    var item = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                    if (tp.Id == TestPlan.Id && item != null && item.TestPlan.Name == TestPlan.Name && tag != null)
                    {
                        switch (tag.ToString())
                        {
                            case "Next":
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    Radwizard_selectedpageindex = 1;
                                });
                                break;
                            case "Back":
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    Radwizard_selectedpageindex = 0;
                                });
                                break;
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
                if (!Is_BusyModel.IsStillLoadingData)
                    Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Calls only the base Dispose. The EventsHandler subscriptions are removed by
        /// UnInitializeData, which runs on tab close.
        /// </summary>
        public void DisposeViewModel()
        {
            base.Dispose();
        }

        /// <summary>
        /// This method is invoked when the view model is activated
        /// </summary>
        public void RefreshModelLoaded()
        {
            Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());

            this.TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            if (TestPlan != null)
            {
                // Set before the connection is chosen, so the Selected_bIConnectionR setter picks
                // the user for the saved site.
                Tab_Site = TestPlan.Site_Name_One;

                var tempbi = (BIModel)TestPlan.BIModelTwo.Clone();
                if (TestPlan.BIModel != null)
                {
                    var model = BICollection.Where(c => c.Mapping == TestPlan.BIModel.Mapping).FirstOrDefault();
                    if (model != null)
                    {
                        Selected_bIConnectionR = model;
                    }
                    else
                    {
                        Selected_bIConnectionR = BICollection.FirstOrDefault();
                    }
                }

                // A plan with no settings text gets defaults. A new Tableau or Cognos plan gets
                // ParallelReports 1, and the result is written back so the step and the plan hold
                // the same string.
                if (string.IsNullOrEmpty(TestPlan.Settings))
                {
                    PerformanceSettings setting = new PerformanceSettings();
                    if (TestPlan.IsNew)
                    {
                        if (TestPlan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || TestPlan.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            setting.ParallelReports = 1;
                        }
                    }
                    TestPlan.Settings = setting.ToString();
                }

                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, TestPlan.Settings);
            }

        }

        /// <summary>
        /// This method is invoked when the view model is activated
        /// </summary>
        public void OnViewModelLoaded()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading test plan...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });

                if (CurrentStep == null || CurrentStep.Parameters == null)
                    return;

                // Assigning TestPlan also recomputes the access-group checks for this plan.
                this.TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                if (TestPlan != null)
                {
                    Tab_Site = TestPlan.Site_Name_One;

                    var tempbi = (BIModel)TestPlan.BIModelTwo.Clone();
                    if (TestPlan.BIModel != null)
                    {
                        var model = BICollection.Where(c => c.Mapping == TestPlan.BIModel.Mapping && c.Name == TestPlan.BIModel.Name).FirstOrDefault();
                        if (model != null)
                        {
                            Selected_bIConnectionR = model;
                        }
                        else
                        {
                            Selected_bIConnectionR = BICollection.FirstOrDefault();
                        }
                    }

                    if (string.IsNullOrEmpty(TestPlan.Settings))
                    {
                        PerformanceSettings setting = new PerformanceSettings();
                        if (TestPlan.IsNew)
                        {
                            if (TestPlan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || TestPlan.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                            {
                                setting.ParallelReports = 1;
                            }
                        }
                        TestPlan.Settings = setting.ToString();
                    }

                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, TestPlan.Settings);
                    Settings.LoadSettings(TestPlan.Settings);
                }

                // Loads again from the step parameter, which by this point holds the same string
                // as TestPlan.Settings when a plan was found.
                Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());

                CurrentStep.IsSaved = !TestPlan.IsNew;
                // Each load removes these subscriptions before adding them, so only one of each
                // stays for UnInitializeData to remove.
                EventsHandler.OnPropertiesOpen -= EventsHandler_OnPropertiesOpen;
                EventsHandler.OnMenuSelectionChanged -= EventsHandler_OnMenuSelectionChanged;
                EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
                EventsHandler.OnInitalize -= EventsHandler_OnInitalize;
                EventsHandler.OnPropertiesOpen += EventsHandler_OnPropertiesOpen;
                EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;
                EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
                EventsHandler.OnInitalize += EventsHandler_OnInitalize;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
            }
        }

        /// <summary>
        /// Removes every subscription made by the constructor and OnViewModelLoaded.
        /// OnStartMenuSelectionChanged is removed twice because each removal takes off only one of
        /// the two identical handlers added.
        /// </summary>
        void UnInitializeData()
        {
            EventsHandler.OnPropertiesOpen -= EventsHandler_OnPropertiesOpen;
            EventsHandler.OnMenuSelectionChanged -= EventsHandler_OnMenuSelectionChanged;
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            EventsHandler.OnInitalize -= EventsHandler_OnInitalize;
            EventsHandler.OnStartMenuSelectionChanged -= EventsHandler_OnStartMenuSelectionChanged;
            EventsHandler.OnStartMenuSelectionChanged -= EventsHandler_OnStartMenuSelectionChanged;
            EventsHandler.OnPerformanceTPSave -= EventsHandler_PerformanceTPSave;
        }

        /// <summary>
        /// Raises the change for BICollection so bindings rebuild it, then re-selects the plan's
        /// connection by Mapping and Name, or the first one when none matches, and clears the busy
        /// state. It is not filtered by plan Id, so every open instance reacts.
        /// </summary>
        void EventsHandler_OnInitalize(object sender, CommonEventArgs e)
        {
            try
            {
                OnPropertyChanged(() => BICollection);
                if (TestPlan.BIModel != null)
                {
                    var model = BICollection.Where(c => c.Mapping == TestPlan.BIModel.Mapping && c.Name == TestPlan.BIModel.Name).FirstOrDefault();
                    if (model != null)
                    {
                        Selected_bIConnectionR = model;
                    }
                    else
                    {
                        Selected_bIConnectionR = BICollection.FirstOrDefault();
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
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
            }
        }

        /// <summary>
        /// Handles a close request for this plan's tab, matched by Id and by the name in the
        /// selected tab. e.Close starts as true. With unsaved data, a user close asks for
        /// confirmation, and the dialog's Closed callback sets e.Close and the unsaved flag. An
        /// application close refuses and reports HasUnsavedData back through the event args. When
        /// e.Close is true, pending work is cancelled, all subscriptions are removed and the
        /// instance is disposed.
        /// </summary>
        void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                var tp = (TestPlan)e.Data;
                var item = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (tp.Id == TestPlan.Id && item != null)
                {
                    if (item.TestPlan.Name == TestPlan.Name)
                    {
                        e.Close = true;
                        if (TestPlan.Has_UnsavedData)
                        {
                            if (!e.isApplicationClose)
                            {
                                RadWindow.Confirm(new DialogParameters
                                {
                                    Owner = Application.Current.MainWindow,
                                    DialogStartupLocation = WindowStartupLocation.CenterOwner,
                                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV383").ToString(),
                                    Closed = (s, args) =>
                                    {
                                        // Only an explicit true result allows the close and drops
                                        // the unsaved flag. Cancel or dismissing the dialog keeps
                                        // the tab open.
                                        if (args.DialogResult.GetValueOrDefault() && args.DialogResult.HasValue)
                                        {
                                            e.Close = true;
                                            TestPlan.Has_UnsavedData = false;
                                        }
                                        else
                                        {
                                            e.Close = false;
                                            TestPlan.Has_UnsavedData = true;
                                        }
                                    }
                                });
                            }
                            else
                            {
                                TestPlan.Has_UnsavedData = true;
                                e.Close = false;
                                e.HasUnsavedData = true;
                            }
                        }

                        if (e.Close)
                        {
                            Task_Canceller.Cancel();
                            UnInitializeData();
                            Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For this plan in the selected tab on a client, sets From_properties and publishes
        /// CurrentStep with NavigateToName "Start", moving the wizard back to this page. The return
        /// on the server is inside the try, so the finally block still clears the busy state.
        /// </summary>
        async void EventsHandler_OnPropertiesOpen(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                var tp = (TestPlan)e.Data;
                var item = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (tp.Id == TestPlan.Id && item != null && item.TestPlan.Name == TestPlan.Name)
                {
                    try
                    {
                        if (GlobalSharedData.Instance.IsServer) return;
                        From_properties = true;
                        CurrentStep.NavigateToName = "Start";
                        EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    finally
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
                    }
                }
            }
        }

        async void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                var tp = (TestPlan)e.Data;
                var item = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (tp.Id == TestPlan.Id && item != null)
                {
                    if (item.TestPlan.Name == TestPlan.Name)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Saves the plan without navigating and returns true only when every step completes. On a
        /// client it validates, rejects duplicate sibling names as NavigationAction does, and for a
        /// new Tableau plan picks the "javascript" export format as the default. It then stores the
        /// settings on the step, sets the result type from the first checked option, serializes the
        /// settings onto the plan and saves. Dialogs are sent through the dispatcher because
        /// callers run it on the thread pool.
        /// </summary>
        public async Task<bool> SaveAction()
        {
            bool flag = false;

            try
            {
                // On the server it returns false at once. The return is inside the try, so the
                // finally block still raises the busy-cursor event.
                if (GlobalSharedData.Instance.IsServer) return flag;

                Logger4Net.Write(LogLevel.Info, "Save test plan details on save action.");
                Is_BusyModel.SetBusyIndicator(true, "Saving test plan details on save action.. Please wait...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });
                flag = Validate();
                if (!flag)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock()
                                {
                                    MaxWidth = 350,
                                    TextWrapping = TextWrapping.Wrap,
                                    Text = _message.ToString()
                                },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Error, _message);
                        });
                    }
                    return flag;
                }

                if (!GlobalSharedData.Instance.IsServer)
                {
                    var tp = TreeModelData.Instance.TestPlanCollection.Where(p => p.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();
                    var item_temp = tp.Children.Where(s => s.Id == TestPlan.Id).FirstOrDefault();
                    if (item_temp == null)
                    {
                        var item_temp1 = tp.Children.Where(s => s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim()).FirstOrDefault();
                        if (item_temp1 != null)
                        {
                            flag = false;
                            ApplicationDispatcher.Instance.Dispatch((() => RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock()
                                {
                                    MaxWidth = 350,
                                    TextWrapping = TextWrapping.Wrap,
                                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString()
                                },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            })));
                            return flag;
                        }
                    }
                    else
                    {
                        var item_temp2 = tp.Children.Where(s => s.Id != TestPlan.Id && s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim()).FirstOrDefault();
                        if (item_temp2 != null)
                        {
                            flag = false;
                            ApplicationDispatcher.Instance.Dispatch((() => RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock()
                                {
                                    MaxWidth = 350,
                                    TextWrapping = TextWrapping.Wrap,
                                    Text =  GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString()
                                },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            })));
                            return flag;
                        }
                    }
                }

                if (TestPlan.IsNew)
                {
                    if (Selected_bIConnection.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // Looks for the Tableau entry whose format equals "javascript", ignoring
                        // case. With none it is null.
                        Settings.DefaultFormat = Selvivik.Data.TreeModelData.Instance.Export_Format_collection.Where(r => r.Soft_type == Selected_bIConnection.BI_Type.softwareType && r.Format.Equals("javascript", StringComparison.InvariantCultureIgnoreCase)).Select(s => s.Format).FirstOrDefault();
                    }
                }

                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);

                // With no checked option this becomes the enum's default value.
                Settings.Data_ResultSet = ResultSetOptions.Where(r => r.IsSelected).Select(x => x.Content).FirstOrDefault();
                TestPlan.Settings = Settings.ToString();

                await SaveTestPlanData();
                // Puts the saved plan, now carrying its stored Id, back on the step for the later
                // wizard steps.
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                flag = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
            }

            return flag;
        }

        /// <summary>
        /// Runs every check instead of stopping at the first, adding one message line per failure.
        /// For example, an empty URL and no checked group give two lines. A selected user needs a
        /// name, URL and user name, plus the impersonation or act-as user name when those flags are
        /// on. A missing user, an empty plan name or, on a client, no checked group also fail.
        /// _message is updated only on failure.
        /// </summary>
        private bool Validate()
        {
            bool validate = true;
            StringBuilder sb = new StringBuilder("");

            if (Selected_bIConnection != null)
            {
                // The value is trimmed before the empty test, so a name of only spaces fails as
                // well.
                if (string.IsNullOrEmpty(Selected_bIConnection.Name.Trim()))
                {
                    sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV133").ToString());
                    validate = false;
                }
                if (string.IsNullOrEmpty(Selected_bIConnection.Url.Trim()))
                {
                    sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV134").ToString());
                    validate = false;
                }
                if (string.IsNullOrEmpty(Selected_bIConnection.UserName.Trim()))
                {
                    sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV135").ToString());
                    validate = false;
                }

                if (Selected_bIConnection.IsImpersonate && string.IsNullOrEmpty(Selected_bIConnection.ImpersonateUserName.Trim()))
                {
                    sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV198").ToString());
                    validate = false;
                }

                if (Selected_bIConnection.IsActAs && string.IsNullOrEmpty(Selected_bIConnection.ActAsUserName.Trim()))
                {
                    sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV320").ToString());
                    validate = false;
                }
            }
            else
            {
                sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV209").ToString());
                validate = false;
            }

            if (string.IsNullOrEmpty(TestPlan.Name.Trim()))
            {
                sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV197").ToString());
                validate = false;
            }

            // On a client at least one access group must be checked, and GroupsCollection must
            // already be loaded, or this throws. The server does not load groups.
            if (!GlobalSharedData.Instance.IsServer && GroupsCollection.ToList().Where(g => g.IsSelected == true).Count() == 0)
            {
                sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV137").ToString());
                validate = false;
            }

            if (!validate)
            {
                _message = sb.ToString();
            }

            return validate;
        }
    }
}
