/*
 * Hosts one functional BI test plan as a wizard. It keeps the plan and its JSON settings, a fixed
 * list of steps shown as a progress bar, the current step, and an explorer tree rooted at "Home"
 * that serves as a breadcrumb. Navigation requests come from tab clicks, explorer selections,
 * EventsHandler menu events and ProgressBarItem messages on the application event aggregator. Each
 * source is filtered so that only requests for this plan, or messages carrying this instance's
 * unique key, are acted on. Child views report back through ManageExplorerItems, which adds
 * test-case nodes under the matching branch and updates the test-case list. A single
 * ParametersCollection, stamped with a per-instance GUID key and the plan, is handed to the
 * current step each time the step changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Selvivik.Lib;
using Selvivik.CommonControls.ViewModel;
using System;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model;
using System.ComponentModel;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls.TreeView;
using Selvivik.Common.Configuration;
using Selvivik.Data;
using Selvivik.Common;
using Selvivik;
using BusinessObjects.DSWS.Session;
using Newtonsoft.Json;
using Selvivik.CommonControls.Model.Functional;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    /// <summary>
    /// Implements IViewModel. RefreshModelLoaded rebuilds the explorer tree, while DisposeViewModel
    /// and OnViewModelLoaded have empty bodies.
    /// </summary>
    public class BIFunctionalHostViewModel : SchedulerViewModelBase, IViewModel
    {       
        #region Tab control
        /// <summary>
        /// Created on first read and then reused, so bindings always see the same command instance.
        /// </summary>
        private DelegateCommand<object> _TabSelectionCommand;
        public DelegateCommand<object> TabSelectionCommand
        {
            get
            {
                if (_TabSelectionCommand == null)
                {
                    _TabSelectionCommand = new DelegateCommand<object>(TabSelectionAction);
                }

                return _TabSelectionCommand;
            }
        }
        /// <summary>
        /// Expects a ProgressBarItem and uses its Tag as the menu key. It first clears IsSelected
        /// on every step and then marks the one whose Tag matches exactly. Next it maps the key to
        /// an explorer node: "Home" and "Reports" (compared case-insensitively) go to Root, and any
        /// other key selects the Root child whose Header matches ignoring case. For example, Tag
        /// "run history" selects the "Run History" section. An unsaved plan's Root has no children,
        /// so the lookup yields null, and OnCurrentExplorerItemChanged ignores null.
        /// </summary>
        private void TabSelectionAction(object obj)
        {
            string selectedmenu = ((ProgressBarItem)obj).Tag.ToString();
            this.TestPlanSteps.ToList().ForEach(c =>
            {
                c.IsSelected = false;
            });
            // This Tag comparison is ordinal and case-sensitive, unlike the header lookup below.
            this.TestPlanSteps.Where(r => r.Tag == selectedmenu).FirstOrDefault().IsSelected = true;
            // Root stays null until LoadExplorerItems has run, through the Settings setter,
            // RefreshModelLoaded or ShowNavigationButtons.
            if (Root!=null)
            {              
                if (selectedmenu.ToString().ToUpper() != "HOME" && selectedmenu.ToString().ToUpper() != "REPORTS")
                {
                  
                    CurrentExplorerItem = Root.Children.Where(r => r.Header.ToUpper()== selectedmenu.ToUpper()).FirstOrDefault();                    
                }
                else
                {
                    CurrentExplorerItem = Root;
                }
            }            
        }
        #endregion


        /// <summary>
        /// Starts enabled. Within this class it is only ever set back to true, by the busy-cursor
        /// handler.
        /// </summary>
        private bool _menu_enabled = true;
        public bool Menu_Enabled
        {
            get
            {
                return _menu_enabled;
            }
            set
            {
                _menu_enabled = value;
                OnPropertyChanged(() => Menu_Enabled);
            }
        }

        /// <summary>
        /// Re-enables the menu only when the busy-cursor event carries a plan with this plan's Id
        /// and the selected tab shows a plan with this plan's Name. Both conditions must hold, so
        /// other hosts sharing the static event ignore it.
        /// </summary>
        private void EventsHandler_OnBusyCursorChanged(object sender, CommonEventArgs e)
        {
            if (e.Data != null)
            {
                if (e.Data is TestPlan)
                {
                    TestPlan testPlan = (TestPlan)e.Data;                    
                    TabModel selectedTab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();                    
                    if (testPlan.Id == this.TestPlan.Id && selectedTab != null && selectedTab.TestPlan.Name == this.TestPlan.Name)
                    {
                        Menu_Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// The unique key is stored first so that CurrentStepChangeRequest can tell this host's
        /// aggregator messages apart from those of other hosts. It is a GUID with its hyphens
        /// removed, 32 hex characters. CurrentStep is still null at this point, so the
        /// OnCurrentStepChanged call has no effect. The handlers subscribed afterwards are on
        /// static or application-wide events and fire for every open plan.
        /// </summary>
        public BIFunctionalHostViewModel()
        {
            ParametersCollection.SetParameterValue(ConstantNames.UniqeKey, Guid.NewGuid().ToString().Replace("-", string.Empty));
            this.OnCurrentStepChanged();
            this.PropertyChanged += BIFunctionalHostViewModel_PropertyChanged;
                                   
            EventsHandler.ManageExplorerItems += EventsHandler_ManageExplorerItems;
            EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;
            EventsHandler.OnBusyCursorChanged += EventsHandler_OnBusyCursorChanged;
            EventsHandler.OnStartMenuSelectionChanged += EventsHandler_OnStartMenuSelectionChanged;
            EventAggManager.Subscribe<ProgressBarItem>(CurrentStepChangeRequest, ApplicationEventAggregator.Instance.EventAggregator);
        }



        /// <summary>
        /// Reacts to start-menu commands for this plan when its tab is selected. Culture settings
        /// are applied before any work. "Next" moves the wizard to page 1 and "Back" to page 0, in
        /// both cases on the UI dispatcher. "Close" and other tags do nothing.
        /// StartNavigationAction raises this same event with its own plan as Data, so a navigation
        /// started there also reaches this handler.
        /// </summary>
        private void EventsHandler_OnStartMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // e.Tag must be non-null here; a null Tag throws, and the catch below logs it.
                string selectedmenu = e.Tag.ToString();
                if (e.Data != null)
                {
                    if (e.Data is TestPlan)
                    {
                        TestPlan testPlan = (TestPlan)e.Data;
                        TabModel selectedTab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                        if (testPlan.Id == this.TestPlan.Id && selectedTab != null && selectedTab.TestPlan.Name == this.TestPlan.Name)
                        {
                            if (selectedmenu != null)
                            {
                                switch
                                    (selectedmenu.ToString())
                                {
                                    case ("Next"):
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                RadWizard_SelectedPageIndex =1;
                                            });
                                        }
                                        break;
                                    case ("Back"):
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                RadWizard_SelectedPageIndex = 0;
                                            });
                                        }
                                        break;
                                    case ("Close"):
                                        {
                                            
                                        }
                                        break;
                                    default:
                                        {
                                            
                                        }
                                        break;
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
            finally
            {
                // Runs even when the event is filtered out. The busy indicator is cleared unless
                // data is still loading.
                if (!Is_BusyModel.IsStillLoadingData)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
            
        }

        public void DisposeViewModel()
        {
           
        }

        public void OnViewModelLoaded()
        {
        }

        /// <summary>
        /// LoadExplorerItems replaces the whole tree, so test-case nodes added earlier are dropped.
        /// </summary>
        public void RefreshModelLoaded()
        {
            this.LoadExplorerItems();
        }

        /// <summary>
        /// Keeps the step's parameters in sync. The property name is compared ignoring case, and
        /// any CurrentStep change notification triggers it.
        /// </summary>
        void BIFunctionalHostViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CurrentStep", StringComparison.InvariantCultureIgnoreCase))
            {
                this.OnCurrentStepChanged();
            }
        }

        /// <summary>
        /// Every step receives the same ParametersCollection object. A value set through
        /// CurrentStep.Parameters is therefore visible through ParametersCollection, until the
        /// "Start" branch of ManageExplorerItems swaps the step's collection for another one.
        /// </summary>
        private void OnCurrentStepChanged()
        {
            if (this.CurrentStep != null)
            {
                this.CurrentStep.Parameters = this.ParametersCollection;
            }
        }

        /// <summary>
        /// Every host subscribes to the same aggregator. Messages are therefore accepted only when
        /// they are Functional, carry parameters, and hold a unique key equal, ignoring case, to
        /// this host's key. A missing key in the message also causes a return. NavigateToView
        /// publishes CurrentStep itself, so its own message loops back here and selects the step
        /// whose Text matches NavigateToName. For example, "Run History" selects the fourth step.
        /// </summary>
        public void CurrentStepChangeRequest(ProgressBarItem item)
        {
            if (item.TPType == TPType.Functional && item.Parameters != null)
            {
                string uniqueKey = this.ParametersCollection.GetParameterStringValue(ConstantNames.UniqeKey);
                if (!uniqueKey.Equals(item.Parameters.GetParameterStringValue(ConstantNames.UniqeKey), StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
                // The collection is adopted before the step lookup. If no step matches,
                // ParametersCollection is still replaced while CurrentStep stays as it was.
                this.ParametersCollection = item.Parameters;
                var currentStep = this.TestPlanSteps.Where(s => s.Text.Equals(item.NavigateToName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (currentStep != null)
                {
                    this.CurrentStep = currentStep;
                }
            }            
        }

        /// <summary>
        /// Initial value only. Building TestPlanSteps and TestPlanSteps_Test overwrites it.
        /// </summary>
        private int _columnCount = 2;

        /// <summary>
        /// Section headers that OnCurrentExplorerItemChanged treats as fixed steps. Selecting one
        /// navigates to a step instead of only raising an explorer-changed event.
        /// </summary>
        private string[] mandatoryExplorerItems = new string[] { "Properties", "Run", "Run History" };
        /// <summary>
        /// Holds the last section navigated to, or the name of the last test case opened through
        /// ManageExplorerItems. OnCurrentExplorerItemChanged uses it to decide whether reselecting
        /// the current step's section should raise an event.
        /// </summary>
        private string previousMandatoryItem = string.Empty;
        private string prefix = "pack://application:,,,/Breadcrumb;component";
        #region Properties

        #region TestPlan
        private TestPlan _testPlan = new TestPlan();
        /// <summary>
        /// Order matters here. The plan is mirrored to TestPlan_Details, and then its Settings JSON
        /// is deserialized. Assigning Settings rebuilds the explorer tree, which reads TestPlan.Id,
        /// so the Id must already belong to the new plan. Finally the wizard resets to the first
        /// step, "Start", and the plan is written into the shared parameters.
        /// </summary>
        public TestPlan TestPlan
        {
            get { return _testPlan; }
            set
            {
                _testPlan = value;
                this.TestPlan_Details = _testPlan;

                if (this.TestPlan != null)
                {
                    try
                    {
                        // TypeNameHandling.Auto reads $type entries, so polymorphic settings come
                        // back as their stored types, resolved through the given binder. If
                        // deserialization throws, for example on malformed JSON, the previous
                        // Settings stay in place and the explorer tree is not rebuilt.
                        this.Settings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(this.TestPlan.Settings, new JsonSerializerSettings
                        {
                            TypeNameHandling = TypeNameHandling.Auto,
                            SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder()
                        });

                    }
                    catch
                    {
                        // Don't do anything
                    }
                }
                // Assigning the step also sets ShowNavigationButtons from the plan Id. It becomes
                // false for an unsaved plan with Id 0 and true otherwise. The tree is reloaded if
                // the buttons were hidden before.
                this.CurrentStep = this.TestPlanSteps.FirstOrDefault();
                this.ParametersCollection.SetParameterValue(ConstantNames.TestPlan, this._testPlan);
            }
        }

        private FunctionalTestPlanSettings _settings;
        /// <summary>
        /// The getter creates a default instance when none is set, so callers never get null. The
        /// setter rebuilds the explorer tree before raising its change notification.
        /// </summary>
        public FunctionalTestPlanSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new FunctionalTestPlanSettings();                    
                }
                return _settings;
            }
            set
            {
                _settings = value;
                this.LoadExplorerItems();
                OnPropertyChanged(() => this.Settings);
            }
        }

        /// <summary>
        /// Starts as an empty BIModel rather than null, so UserCollection reads its Mapping without
        /// a null connection.
        /// </summary>
        private BIModel _selectedBiConnection = new BIModel();
        #endregion

        #region TestPlanSteps

        private ObservableCollection<ProgressBarItem> _testPlanSteps_test;
        /// <summary>
        /// A parallel list of the four main steps. The CurrentStep setter uses it only to move the
        /// IsSelected highlight. Building it sets ColumnCount to 4. It is first built during the
        /// first CurrentStep assignment, which comes after TestPlanSteps has set ColumnCount to 3,
        /// so ColumnCount ends at 4. For example, the TestPlan setter reads TestPlanSteps first
        /// (ColumnCount 3) and then assigns CurrentStep, which builds this list (ColumnCount 4).
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps_Test
        {
            get
            {
                if (_testPlanSteps_test == null)
                {
                    _testPlanSteps_test = new ObservableCollection<ProgressBarItem>();
                    _testPlanSteps_test.Add(new ProgressBarItem() { Id = 1, Tab_id = 0, IsEnabled = true, IsSelected=true, Tag = "Properties", Text = "Start", Progress = 25, TPType = TPType.Functional, Is_MainControl = true });
                    _testPlanSteps_test.Add(new ProgressBarItem() { Id = 2, Tab_id = 1, IsEnabled = true, Tag = "Home", Text = "Add Views", Progress = 50, TPType = TPType.Functional, Is_MainControl = true });
                    _testPlanSteps_test.Add(new ProgressBarItem() { Id = 3, Tab_id =2, IsEnabled = true, Tag = "Run", Text = "Run", Progress = 75, TPType = TPType.Functional, Is_MainControl = true });
                    _testPlanSteps_test.Add(new ProgressBarItem() { Id = 4, Tab_id = 3, IsEnabled = true, Tag = "Run History", Text = "Run History", Progress = 100, TPType = TPType.Functional, Is_MainControl = true });

                    this.ColumnCount = _testPlanSteps_test.Count;
                }
                return _testPlanSteps_test;
            }
        }

        private ObservableCollection<ProgressBarItem> _testPlanSteps;
        /// <summary>
        /// Built once on first read. The Text values are the names that NavigateToView and
        /// CurrentStepChangeRequest match against. The same first build also fills
        /// TestPlanSteps_Tab, which stays empty until this getter has run.
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps
        {
            get
            {
                if (_testPlanSteps == null)
                {
                    _testPlanSteps = new ObservableCollection<ProgressBarItem>();
                    _testPlanSteps.Add(new ProgressBarItem() { Id = 1, Tab_id=0 , IsEnabled = true,IsSelected=true, Tag="Properties", Text = "Start", Progress = 25, TPType = TPType.Functional, Is_MainControl = true });
                    _testPlanSteps.Add(new ProgressBarItem() { Id = 2, Tab_id=1 , IsEnabled = true,Tag="Home", Text = "Add Views"  , Progress = 50, TPType = TPType.Functional, Is_MainControl = true });
                    _testPlanSteps.Add(new ProgressBarItem() { Id = 3, Tab_id=2 , IsEnabled = true, Tag="Run", Text = "Run", Progress = 75, TPType = TPType.Functional, Is_MainControl = true });
                    _testPlanSteps.Add(new ProgressBarItem() { Id = 4, Tab_id=3 , IsEnabled = true, Tag="Run History", Text = "Run History", Progress =100, TPType = TPType.Functional, Is_MainControl = true });
                    // This fifth step has no Tag. If it becomes CurrentStep, the Tag lookups in
                    // the CurrentStep setter find no entry, and every tab highlight stays cleared.
                    _testPlanSteps.Add(new ProgressBarItem() { Id = 5, Text = "Create Tests", Progress =100, TPType = TPType.Functional, Is_MainControl = true });

                    this.ColumnCount = 4;

                    // The display texts carry " > " separators for the tab strip. The Tags match
                    // the main steps, so highlighting by Tag still lines up.
                    TestPlanSteps_Tab.Add(new ProgressBarItem() { Id = 1, Tab_id = 0, IsEnabled = true,IsSelected=true, Tag="Properties", Text = "Start       >  ", Progress = 25, TPType = TPType.Functional, Is_MainControl = true });
                    TestPlanSteps_Tab.Add(new ProgressBarItem() { Id = 2, Tab_id = 1, IsEnabled = true, Tag="Home", Text = "Add Views       >  ", Progress = 50, TPType = TPType.Functional, Is_MainControl = true });
                    TestPlanSteps_Tab.Add(new ProgressBarItem() { Id = 3, Tab_id = 2, IsEnabled = true, Tag="Run", Text = "Run", Progress = 75, TPType = TPType.Functional, Is_MainControl = true });

                    // Ends at 3 for the three tab entries, after the brief value of 4.
                    this.ColumnCount = 3;
                }
                return _testPlanSteps;
            }
        }

        private ObservableCollection<ProgressBarItem> _testPlanSteps_Tab;
        /// <summary>
        /// The setter raises a change only when a different collection instance is assigned.
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps_Tab
        {
            get
            {
                if (_testPlanSteps_Tab == null)
                {
                    _testPlanSteps_Tab = new ObservableCollection<ProgressBarItem>();                    
                }
                return _testPlanSteps_Tab;
            }
            set
            {
                if (_testPlanSteps_Tab != value)
                {
                    _testPlanSteps_Tab = value;
                    OnPropertyChanged(() => TestPlanSteps_Tab);
                }
            }
        }
        #endregion

        #region CurrentStep
        private ProgressBarItem _currentStep;
        /// <summary>
        /// Moves the highlight in both TestPlanSteps_Test and TestPlanSteps_Tab to the entry with
        /// the new step's Tag. A missing Tag makes the lookup throw, and the empty catch swallows
        /// it, so the step still changes. Raising CurrentStep triggers this class's own
        /// PropertyChanged handler, which hands the shared parameters to the new step. The
        /// IsSelected flags in TestPlanSteps itself are not touched here.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                if (_currentStep != null && _currentStep.Text== value.Text)
                {
                    _currentStep = null;
                }

                _currentStep = value;

                try
                {
                    this.TestPlanSteps_Test.ToList().ForEach(c => {
                        c.IsSelected = false;
                    });
                    this.TestPlanSteps_Test.Where(r => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;

                    this.TestPlanSteps_Tab.ToList().ForEach(c =>
                    {
                        c.IsSelected = false;
                    });
                    this.TestPlanSteps_Tab.Where(r => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;
                }
                catch
                { }
                
                
                // For example, after a saved plan with Id 7 is assigned, the buttons become
                // visible. If they were hidden before, the explorer tree is reloaded with its
                // three sections.
                this.ShowNavigationButtons = this.TestPlan.Id == 0 ? false : true;
                OnPropertyChanged(() => CurrentStep);
            }
        }
        #endregion

        #endregion

        #region Commands

        #region StartNavigationCommand
        private DelegateCommand<string> _startnavigationCommand;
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
        /// Page 0 is the first wizard page and page 1 the second. Only "Next" and "Back" set it,
        /// and a change is raised even when the value is unchanged.
        /// </summary>
        private int _radWizard_SelectedPageIndex;
        public int RadWizard_SelectedPageIndex
        {
            get { return _radWizard_SelectedPageIndex; }
            set
            {
                _radWizard_SelectedPageIndex = value;
                OnPropertyChanged(() => RadWizard_SelectedPageIndex);
            }
        }

        /// <summary>
        /// If the busy model reports work in progress, the request is refused. A client shows an
        /// alert, a server shows nothing, and neither raises any event. busyRefused keeps the
        /// finally block from clearing an indicator that belongs to the running operation.
        /// Otherwise "Next" and "Back" set the wizard page on the dispatcher, while "Close",
        /// "Pages" and other values do nothing locally. The start-menu event is then raised with
        /// this plan, so other listeners and this class's own handler can react.
        /// </summary>
        private void StartNavigationAction(string item)
        {
            bool busyRefused = false;
            try
            {
                if (this.Is_BusyModel.IsBusy)
                {
                    busyRefused = true;
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // The message text is looked up by its code in the shared
                            // error-message collection. It is shown wrapped at 350 pixels and
                            // owned by the main window.
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350d, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow,
                            });
                        });
                    }
                    return;
                }
                if (item != null)
                {
                    switch (item.ToString())
                    {
                        case "Next":
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    this.RadWizard_SelectedPageIndex = 1;
                                });
                            }
                            break;
                        case "Back":
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    this.RadWizard_SelectedPageIndex = 0;
                                });
                            }
                            break;
                        case "Close":
                            {
                                
                            }
                            break;
                        case "Pages":
                            {

                            }
                            break;

                        default:
                            {

                            }
                            break;
                    }



                }
                // Reached for every accepted request, including unknown tags.
                EventsHandler.RaiseOnStartMenuSelectionChanged(this, new CommonEventArgs() { Tag = item, Data = TestPlan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Clears the busy indicator only if this call did not refuse the request and no
                // data load is still running.
                if (!busyRefused && !this.Is_BusyModel.IsStillLoadingData)
                {
                    this.Is_BusyModel.SetBusyIndicator(false);
                }
          
            }
        }
        #endregion


        #endregion

        #region ParametersCollection
        private ParametersCollection _parametersCollection;
        /// <summary>
        /// Created on first access. The constructor's first access creates the collection that
        /// holds the unique key. CurrentStepChangeRequest may later replace it with the collection
        /// carried by a message.
        /// </summary>
        public ParametersCollection ParametersCollection
        {
            get
            {
                if (_parametersCollection == null)
                {
                    _parametersCollection = new ParametersCollection();
                }
                return _parametersCollection;
            }
            set
            {
                _parametersCollection = value;
                this.OnPropertyChanged(() => this.ParametersCollection);
            }
        }
        #endregion

        #region ColumnCount
        public int ColumnCount
        {
            get
            {
                return _columnCount;
            }
            set
            {
                _columnCount = value;
                this.OnPropertyChanged(() => this.ColumnCount);
            }
        }
        #endregion

        #region Explorer

        private ExplorerItem _root;
        /// <summary>
        /// LoadExplorerItems replaces Root as a whole. Other code adds children in place without a
        /// Root notification, which is why ManageExplorerItems raises one at its end.
        /// </summary>
        public ExplorerItem Root
        {
            get
            {
                return _root;
            }
            set
            {
                _root = value;
                OnPropertyChanged(() => Root);
            }
        }

        private ExplorerItem _currentExplorerItem;
        /// <summary>
        /// Assigning through this setter notifies and then navigates. Code that only needs to move
        /// the highlight writes _currentExplorerItem directly and raises the notification itself,
        /// which avoids navigation and events.
        /// </summary>
        public ExplorerItem CurrentExplorerItem
        {
            get
            {
                return _currentExplorerItem;
            }
            set
            {
                _currentExplorerItem = value;
                OnPropertyChanged(() => CurrentExplorerItem);
                this.OnCurrentExplorerItemChanged(value);
            }
        }

        #region BI connection

        /// <summary>
        /// Recomputed on every read. It returns the children of the first top-level connection tree
        /// entry whose software type is Tableau, or an empty collection when the tree has no
        /// entries.
        /// </summary>
        public BIModelCollection BICollection
        {
            get
            {
                BIModelCollection collection = new BIModelCollection();
                if (TreeModelData.Instance.Collection.Count > 0)
                {
                    List<BIModel> i = TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => c.BI_Type.softwareType.Equals(BISoftware.TABLEAU)).ToList();

                    if (i != null)
                    {
                        collection = new BIModelCollection(i);
                    }
                    return collection;
                }
                return new BIModelCollection();
            }
        }

        /// <summary>
        /// Derived from the selected connection's Mapping on every read. It is empty when there is
        /// no connection or no mapping. The Selected_BIConnection setter notifies it.
        /// </summary>
        public BIModelCollection UserCollection
        {
            get
            {
                if (Selected_BIConnection != null && Selected_BIConnection.Mapping != null)
                {
                    return TreeModelData.Instance.GetUserCollection(Selected_BIConnection.Mapping);
                }
                return new BIModelCollection();
            }
        }
        /// <summary>
        /// The connection is also stored on the plan, even when it is null. A non-null value is
        /// logged, written into the current step's parameters and marks that step unsaved, so
        /// CurrentStep must exist before a connection is chosen. UserCollection is notified because
        /// it depends on this value.
        /// </summary>
        public BIModel Selected_BIConnection
        {
            get
            {
                return _selectedBiConnection;
            }
            set
            {
                _selectedBiConnection = value;
                this.TestPlan.BIModel = value;
                if (value != null)
                {
                    Logger4Net.Write(LogLevel.Debug, value.Name + " selected.");
                    this.CurrentStep.Parameters.SetParameterValue(ConstantNames.SelectedBIConnection, _selectedBiConnection);
                    this.CurrentStep.IsSaved = false;
                }                
                OnPropertyChanged(() => Selected_BIConnection);
                OnPropertyChanged(() => UserCollection);
            }
        }
        #endregion
        /// <summary>
        /// Builds a new "Home" root. A saved plan (Id &gt; 0) gets the three sections named in
        /// mandatoryExplorerItems, and an unsaved plan gets none. The old tree and any test-case
        /// nodes are discarded. CurrentExplorerItem is not changed here.
        /// </summary>
        private void LoadExplorerItems()
        {
            ObservableCollection<ExplorerItem> children = new ObservableCollection<ExplorerItem>();
            if (TestPlan.Id > 0)
            {
                ExplorerItem runs = new ExplorerItem() { Header = "Properties", PreviewHeader = "Properties" };
                ExplorerItem componentRuns = new ExplorerItem() { Header = "Run", PreviewHeader = "Run" };
                ExplorerItem history = new ExplorerItem() { Header = "Run History", PreviewHeader = "Run History" };

                children.Add(runs);
                children.Add(componentRuns);
                children.Add(history);
            }
            this.Root = new ExplorerItem() { Header = "Home", PreviewHeader = "Home", Children = children };
        }

        private void SetExplorerItem()
        {
        }

        #region OpenCommand
        private DelegateCommand<object> _openCommand;
        public DelegateCommand<object> OpenCommand
        {
            get
            {
                if (_openCommand == null)
                {
                    _openCommand = new DelegateCommand<object>(OpenAction);
                }
                return _openCommand;
            }
        }
        /// <summary>
        /// Only string arguments are handled. A save event is raised first with the target name.
        /// When moving from "Add Views" to "Run", the name sent is "Add Views", so the step being
        /// left is the one saved. The target then becomes the explorer selection: Root if the name
        /// equals Root's PreviewHeader, otherwise the child with that PreviewHeader. Unknown names
        /// leave the selection unchanged. For example, "Run History" on a saved plan selects that
        /// section, which then navigates through OnCurrentExplorerItemChanged. Exceptions are
        /// logged.
        /// </summary>
        private async void OpenAction(object obj)
        {          
            try
            {                
                if (obj != null)
                {
                    if (!(obj is FunctionalTestCaseModel) && obj is string)
                    {
                        if (this.CurrentStep.Text == "Add Views" && obj.ToString() == "Run")
                        {
                            EventsHandler.RaiseOnFTTestCaseSave(this.TestPlan, new CommonEventArgs() { Name = "Add Views", Plan = this.TestPlan.Id });
                        }
                        else
                        {
                            EventsHandler.RaiseOnFTTestCaseSave(this.TestPlan, new CommonEventArgs() { Name = obj.ToString(), Plan = this.TestPlan.Id });
                        }
                        if (obj.ToString() == this.Root.PreviewHeader)
                        {
                            ExplorerItem root = this.Root;
                            if (root != null)
                            {
                                this.CurrentExplorerItem = root;
                            }
                        }
                        else
                        {
                            ExplorerItem item = this.Root.Children.Where(c => c.PreviewHeader == obj.ToString()).FirstOrDefault();
                            if (item != null)
                            {
                                this.CurrentExplorerItem = item;
                            }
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
        /// <summary>
        /// Applies the same plan-and-selected-tab filter as the other menu handlers. It then routes
        /// the menu Tag through OpenAction as if the name had been chosen in the explorer.
        /// </summary>
        private async void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            if (e.Data != null)
            {
                if (e.Data is TestPlan)
                {
                    TestPlan testPlan = (TestPlan)e.Data;                   
                    TabModel selectedTab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();                    
                    if (testPlan.Id == this.TestPlan.Id && selectedTab != null && selectedTab.TestPlan.Name == this.TestPlan.Name)
                    {
                        this.OpenAction(e.Tag.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Clears the IsBack flag, records the target view and publishes the current step on the
        /// aggregator. Every host receives the message, but only the one whose unique key matches
        /// switches its step in CurrentStepChangeRequest. CurrentStep must be non-null.
        /// </summary>
        private void NavigateToView(string ViewName)
        {
            CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, false);
            CurrentStep.NavigateToName = ViewName;
            EventAggManager.Publish<ProgressBarItem>(CurrentStep, Selvivik.Common.Events.ApplicationEventAggregator.Instance.EventAggregator);
        }

        /// <summary>
        /// Root case: a saved plan goes to "Add Views", raises an explorer event and shows the
        /// navigation buttons, while an unsaved plan goes to the first step, "Start". Section case:
        /// the test-case list is hidden. If the section is the current step and the previous item
        /// was a test case, only an event is raised so the step's view can return to its list;
        /// otherwise the wizard navigates, with "Properties" mapped to "Start". For example, while
        /// on "Run" with "Case A" opened, selecting "Run" raises an event named "Run". Test-case
        /// nodes only raise an event.
        /// </summary>
        private void OnCurrentExplorerItemChanged(ExplorerItem newItem)
        {
            if (newItem != null)
            {
                if (newItem.Header == Root.Header)
                {
                    
                    if (TestPlan.Id > 0)
                    {
                        NavigateToView("Add Views");
                        EventsHandler.RaiseOnExplorerItemChanged(this, new ExplorerEventArgs() { PlanId = TestPlan.Id, Name = "Add Views", Operation = ExplorerOperation.Single });
                        ShowNavigationButtons = true;
                    }
                    else
                    {
                        NavigateToView(TestPlanSteps[0].Text);
                    }
                }
                else
                {
                    DisplayTestcaseList = false;
                    if (mandatoryExplorerItems.Contains(newItem.Header))
                    {
                        // The "Properties" header never equals a step Text, because that step's
                        // Text is "Start". Selecting Properties therefore always takes the
                        // navigate branch.
                        if (newItem.Header == CurrentStep.Text && !mandatoryExplorerItems.Contains(previousMandatoryItem))
                        {
                            EventsHandler.RaiseOnExplorerItemChanged(this, new ExplorerEventArgs() { PlanId = TestPlan.Id, Name = newItem.Header, Operation = ExplorerOperation.Single });
                        }
                        else
                        {
                            NavigateToView(newItem.Header == "Properties" ? "Start" : newItem.Header);
                            previousMandatoryItem = newItem.Header;
                        }
                    }
                    else
                    {
                        EventsHandler.RaiseOnExplorerItemChanged(this, new ExplorerEventArgs() { PlanId = TestPlan.Id, Name = newItem.Header, Operation = ExplorerOperation.Single });
                    }
                }
            }
        }                

        /// <summary>
        /// Declared as dynamic because it holds either FunctionalTestCaseModel or
        /// FunctionalTestCaseRunModel items. Lookups read Name at runtime, so every item must
        /// expose it.
        /// </summary>
        public ObservableCollection<dynamic> TestCaseCollection
        {
            get
            {
                if (_testCaseCollection == null)
                {
                    _testCaseCollection = new ObservableCollection<dynamic>();
                }
                return _testCaseCollection;
            }
            set
            {
                _testCaseCollection = value;
                OnPropertyChanged(() => TestCaseCollection);
            }
        }

        /// <summary>
        /// The new value is always stored. The breadcrumb update, explorer event and change
        /// notification happen only when both the old and the new value are non-null. The first
        /// selection after null is therefore kept silently.
        /// </summary>
        public dynamic SelectedTestCase
        {
            get
            {
                return _selectedTestCase;
            }
            set
            {
                bool previousValueIsNull = true;
                if (_selectedTestCase != null)
                {
                    previousValueIsNull = false;
                }
                _selectedTestCase = value;

                if (value != null && !previousValueIsNull)
                {
                    this.ManageBreadCrumbSelection_OnTestCaseChange(value);

                    EventsHandler.RaiseOnExplorerItemChanged(this, new ExplorerEventArgs() { PlanId = this.TestPlan.Id, Name = _selectedTestCase.Name, Operation = ExplorerOperation.Single, Tag = _selectedTestCase });

                    OnPropertyChanged(() => SelectedTestCase);
                }
            }
        }
        /// <summary>
        /// Builds a node named after the test case and attaches it according to the current step.
        /// Under "Add Views" it goes directly under Root. Under "Run" or "Run History" it goes
        /// under that section, and if the section is missing the lookup falls back to Root's
        /// children and may yield null. An existing node with the same Header is reused instead of
        /// adding a duplicate. On other steps the new node is highlighted without being attached.
        /// The backing field is set directly, so no navigation follows.
        /// </summary>
        private void ManageBreadCrumbSelection_OnTestCaseChange(dynamic value)
        {
            ExplorerItem item = new ExplorerItem();
            item.Header = value.Name;
            item.PreviewHeader = value.Name;

            if (this.CurrentStep.Text == "Add Views")
            {                
                if (this.Root.Children.Where(c => c.Header == item.Header).Count() == 0)
                {
                    this.Root.Children.Add(item);
                }
                else
                {
                    item = this.Root.Children.Where(c => c.Header == item.Header).FirstOrDefault();
                }
            }
            else if (this.CurrentStep.Text == "Run")
            {
                ExplorerItem runs = this.Root.Children.Where(c => c.Header == "Run").FirstOrDefault();

                if (runs != null)
                {
                    if (runs.Children.Where(c => c.Header == item.Header).Count() == 0)
                    {
                        runs.Children.Add(item);
                    }
                    else
                    {
                        item = runs.Children.Where(c => c.Header == item.Header).FirstOrDefault();
                    }
                }
                else
                {
                    item = this.Root.Children.Where(c => c.Header == item.Header).FirstOrDefault();
                }


            }
            else if (this.CurrentStep.Text == "Run History")
            {
                ExplorerItem runs = this.Root.Children.Where(c => c.Header == "Run History").FirstOrDefault();

                if (runs != null)
                {
                    if (runs.Children.Where(c => c.Header == item.Header).Count() == 0)
                    {
                        runs.Children.Add(item);
                    }
                    else
                    {
                        item = runs.Children.Where(c => c.Header == item.Header).FirstOrDefault();
                    }
                }
                else
                {
                    item = this.Root.Children.Where(c => c.Header == item.Header).FirstOrDefault();
                }


            }
            this._currentExplorerItem = item;
            OnPropertyChanged(() => CurrentExplorerItem);
        }
        private bool _displayTestcaseList;
        public bool DisplayTestcaseList
        {
            get
            {
                return _displayTestcaseList;
            }
            set
            {
                _displayTestcaseList = value;
                OnPropertyChanged(() => DisplayTestcaseList);
            }
        }
        #endregion
        
        /// <summary>
        /// Receives updates from child views, filtered by PlanId. e.Name identifies the step and
        /// the type of e.Items selects the action. "Start" takes a ProgressBarItem and moves the
        /// explorer selection. "Add Views" accepts a test-case list, a single test case or a list
        /// of explorer items. "Run" and "Run History" accept a run list or a single run. Any other
        /// payload for "Run" only sets ShowRunButton. The Root notification at the end is raised
        /// for every event, including ones for other plans.
        /// </summary>
        private void EventsHandler_ManageExplorerItems(object sender, ExplorerEventArgs e)
        {
            try
            {
                if (e != null && e.PlanId == this.TestPlan.Id)
                {
                    switch (e.Name)
                    {
                        case ("Start"):
                            {
                                if (e.Items is ProgressBarItem)
                                {
                                    ProgressBarItem progressItem = (ProgressBarItem)e.Items;
                                    // Replaces the step's parameter object, so
                                    // CurrentStep.Parameters and ParametersCollection may differ
                                    // until the next step change.
                                    this.CurrentStep.Parameters = progressItem.Parameters;
                                    if (progressItem != null)
                                    {
                                        // "Add Views" and the root header both select Root. Any
                                        // other target picks the matching section, or null, which
                                        // is ignored. The assignment goes through the setter, so
                                        // it also navigates.
                                        if (progressItem.NavigateToName == "Add Views" || progressItem.NavigateToName == this.Root.Header)
                                        {
                                            CurrentExplorerItem = this.Root;
                                        }
                                        else
                                        {
                                            CurrentExplorerItem = this.Root.Children.Where(c => c.Header == progressItem.NavigateToName).FirstOrDefault();
                                        }
                                    }
                                }
                            }
                            break;
                        case ("Add Views"):
                            {
                                if (e.Items is List<FunctionalTestCaseModel>)
                                {                                    
                                    List<FunctionalTestCaseModel> items = (List<FunctionalTestCaseModel>)e.Items;
                                    if (items != null)
                                    {
                                        this.TestCaseCollection = new ObservableCollection<dynamic>(items);
                                    }
                                }
                                else if (e.Items is FunctionalTestCaseModel)
                                {
                                    FunctionalTestCaseModel tcItem = (FunctionalTestCaseModel)e.Items;
                                    if (tcItem != null)
                                    {

                                        ExplorerItem item;
                                        if (this.Root.Children.Where(c => c.Header == tcItem.Name).Count() == 0)
                                        {
                                            item = new ExplorerItem() { Header = tcItem.Name, PreviewHeader = tcItem.Name };
                                            this.Root.Children.Add(item);
                                        }
                                        else
                                        {
                                            item = this.Root.Children.Where(c => c.Header == tcItem.Name).FirstOrDefault();
                                        }
                                        previousMandatoryItem = tcItem.Name;
                                        // Writing the backing fields bypasses the SelectedTestCase
                                        // setter. No breadcrumb rebuild or explorer event is
                                        // raised for a selection that came from the child view,
                                        // and the notifications are raised by hand.
                                        this._selectedTestCase = this.TestCaseCollection.Where(t => t.Name == tcItem.Name).FirstOrDefault();
                                        this._currentExplorerItem = item;
                                        this.OnPropertyChanged(() => SelectedTestCase);
                                        this.OnPropertyChanged(() => this.CurrentExplorerItem);


                                    }
                                    DisplayTestcaseList = true;
                                }
                                else if (e.Items is List<ExplorerItem>)
                                {
                                    List<ExplorerItem> items = (List<ExplorerItem>)e.Items;

                                    if (items != null)
                                    {

                                        // An empty list makes First throw. The outer catch logs
                                        // it, and the Root notification is then skipped.
                                        if (items.First() != null)
                                        {
                                            if (this.Root.Children.Where(c => c.Header == items.First().Header).Count() == 0)
                                            {
                                                this.Root.Children.Add(items.First());
                                            }

                                            ExplorerItem item;

                                            item = this.Root.Children.Where(c => c.Header == items.First().Header).FirstOrDefault();

                                            this._currentExplorerItem = item;
                                            this.OnPropertyChanged(() => this.CurrentExplorerItem);
                                        }
                                    }
                                    DisplayTestcaseList = true;
                                }
                                break;
                            }
                        case "Run":
                            {
                                if (e.Items is List<FunctionalTestCaseRunModel>)
                                {
                                    List<FunctionalTestCaseRunModel> items = (List<FunctionalTestCaseRunModel>)e.Items;
                                    if (items != null)
                                    {
                                        this.TestCaseCollection = new ObservableCollection<dynamic>(items);
                                    }
                                    // A full run list hides the test-case list. A single run shows
                                    // it.
                                    DisplayTestcaseList = false;

                                }
                                else if (e.Items is FunctionalTestCaseRunModel)
                                {
                                    FunctionalTestCaseRunModel tcItem = (FunctionalTestCaseRunModel)e.Items;
                                    if (tcItem != null)
                                    {

                                        ExplorerItem item;
                                        // Run nodes go under the "Run" section. If that section is
                                        // missing, the lookup falls back to Root's children and
                                        // may produce null.
                                        ExplorerItem runItem = this.Root.Children.Where(c => c.Header == "Run").FirstOrDefault();
                                        if (runItem != null)
                                        {
                                            if (runItem.Children.Where(c => c.Header == tcItem.Name).Count() == 0)
                                            {
                                                item = new ExplorerItem() { Header = tcItem.Name, PreviewHeader = tcItem.Name };

                                                runItem.Children.Add(item);
                                            }
                                            else
                                            {
                                                item = runItem.Children.Where(c => c.Header == tcItem.Name).FirstOrDefault();
                                            }
                                        }
                                        else
                                        {
                                            item = this.Root.Children.Where(c => c.Header == tcItem.Name).FirstOrDefault();
                                        }

                                        previousMandatoryItem = tcItem.Name;
                                        this._selectedTestCase = this.TestCaseCollection.Where(t => t.Name == tcItem.Name).FirstOrDefault();
                                        this._currentExplorerItem = item;
                                        this.OnPropertyChanged(() => SelectedTestCase);
                                        this.OnPropertyChanged(() => this.CurrentExplorerItem);
                                    }
                                    DisplayTestcaseList = true;
                                }
                                else
                                {
                                    // Reached for any other payload under "Run", including null
                                    // Items.
                                    ShowRunButton = e.CanExecute;
                                }
                                break;
                            }
                        case "Run History":
                            {
                                if (e.Items is List<FunctionalTestCaseRunModel>)
                                {
                                    List<FunctionalTestCaseRunModel> items = (List<FunctionalTestCaseRunModel>)e.Items;
                                    if (items != null)
                                    {
                                        this.TestCaseCollection = new ObservableCollection<dynamic>(items);
                                    }
                                    DisplayTestcaseList = false;
                                }
                                else if (e.Items is FunctionalTestCaseRunModel)
                                {
                                    FunctionalTestCaseRunModel tcItem = (FunctionalTestCaseRunModel)e.Items;
                                    if (tcItem != null)
                                    {

                                        ExplorerItem item;
                                        // Mirrors the "Run" branch, but attaches nodes under the
                                        // "Run History" section.
                                        ExplorerItem runItem = this.Root.Children.Where(c => c.Header == "Run History").FirstOrDefault();
                                        if (runItem != null)
                                        {
                                            if (runItem.Children.Where(c => c.Header == tcItem.Name).Count() == 0)
                                            {
                                                item = new ExplorerItem() { Header = tcItem.Name, PreviewHeader = tcItem.Name };

                                                runItem.Children.Add(item);
                                            }
                                            else
                                            {
                                                item = runItem.Children.Where(c => c.Header == tcItem.Name).FirstOrDefault();
                                            }
                                        }
                                        else
                                        {
                                            item = this.Root.Children.Where(c => c.Header == tcItem.Name).FirstOrDefault();
                                        }

                                        previousMandatoryItem = tcItem.Name;
                                        this._selectedTestCase = this.TestCaseCollection.Where(t => t.Name == tcItem.Name).FirstOrDefault();
                                        this._currentExplorerItem = item;
                                        this.OnPropertyChanged(() => SelectedTestCase);
                                        this.OnPropertyChanged(() => this.CurrentExplorerItem);
                                    }
                                    DisplayTestcaseList = true;

                                }
                                break;
                            }
                        default:
                            {
                            }
                            break;


                    }
                }
                OnPropertyChanged(() => this.Root);


            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }

        }
        #region ShowNavigationButtons Command
        /// <summary>
        /// Starts visible. When it changes from hidden to visible for a saved plan, the explorer
        /// tree is rebuilt, so a plan whose Id has just become positive gets its sections. Setting
        /// true while already visible does not reload.
        /// </summary>
        private bool _showNavigationButtons = true;
        public bool ShowNavigationButtons
        {
            get
            {
                return _showNavigationButtons;
            }
            set
            {
                if (!_showNavigationButtons)
                {
                    if (value == true && this.TestPlan.Id > 0)
                    {

                        this.LoadExplorerItems();
                    }
                }
                _showNavigationButtons = value;
                OnPropertyChanged(() => ShowNavigationButtons);
            }

        }
        #endregion

        #region SaveCommand
        private DelegateCommand<string> _saveCommand;
        public DelegateCommand<string> SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand<string>(SaveAction);
                }
                return _saveCommand;
            }
        }
        /// <summary>
        /// Serializes Settings with TypeNameHandling.Auto, matching the setting used when TestPlan
        /// is assigned, so polymorphic entries round-trip with their $type. The plan is written
        /// into the current step's parameters. A save event is raised only on the "Start" and "Add
        /// Views" steps, but Has_UnsavedData is cleared on every step. Exceptions are logged and
        /// leave Has_UnsavedData unchanged.
        /// </summary>
        private async void SaveAction(string obj)
        {
            try
            {
                TestPlan.Settings = JsonConvert.SerializeObject(Settings, new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto
                });

                this.CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, this.TestPlan);

                if (this.CurrentStep.Text == "Start" || this.CurrentStep.Text == "Add Views")
                {
                    EventsHandler.RaiseOnFTTestCaseSave(this.TestPlan, new CommonEventArgs() { Name = this.CurrentStep.Text, Plan = this.TestPlan.Id });
                }

                this.TestPlan.Has_UnsavedData = false;
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        private ObservableCollection<dynamic> _testCaseCollection;
        private dynamic _selectedTestCase;
        #endregion
        /// <summary>
        /// Set only from "Run" events in ManageExplorerItems whose payload is neither a run list
        /// nor a single run.
        /// </summary>
        public bool ShowRunButton
        {
            get
            {
                return _showRunButton;
            }
            set
            {
                _showRunButton = value;
                OnPropertyChanged(() => ShowRunButton);
            }
        }
        private bool _showRunButton;
    }
}
