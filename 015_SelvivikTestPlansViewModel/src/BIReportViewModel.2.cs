/*
 * Holds the bindable state and commands of a BI report test plan view. Most properties wrap a
 * backing field and raise change notification, and several helpers and commands are created on
 * first read and then cached. Setting BIModelR loads the user collection for its mapping and picks
 * BIModel, matching on Tab_Site or on the namespace. Setting BIModel then writes the model into
 * TestPlan, rebuilds the connection context menu and the export format list, and marks the view
 * dirty. TestPlan must be assigned before BIModelR, BIModel or Tab_Site, because their setters
 * write into it.
 */
using Selvivik.Common;
using Selvivik.Data;
using Selvivik.CommonControls.Model.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Selvivik.Entities;
using Selvivik.Common.Configuration;
using Selvivik.Lib;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Threading;
using Selvivik.Common.Command;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Telerik.Windows.Controls.Charting;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Views;
using System.IO;
using Telerik.Windows.Controls;
using System.Security.AccessControl;
using System.Windows.Media.Imaging;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Selvivik.Common.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase

    {
        #region Properties

        /// <summary>
        /// Replaced as a whole, never edited in place, each time BIModel is set to a non-null
        /// model.
        /// </summary>
        public MenuItemCollection ContextMenuCollection_Group
        {
            get
            {
                return _contextMenuCollection_Group;
            }
            set
            {
                _contextMenuCollection_Group = value;
                OnPropertyChanged(() => ContextMenuCollection_Group);
            }
        }
        /// <summary>
        /// Comma-separated column names for the grid to hide. SetColumnToHide writes the backing
        /// field directly, so that path raises no change notification for this property.
        /// </summary>
        public String ColumnsToHide
        {
            get
            {
                return _columnsToHide;
            }
            private set
            {
                _columnsToHide = value;
                OnPropertyChanged(() => ColumnsToHide);
            }
        }
        /// <summary>
        /// Only code inside the class can assign it, because the setter is private.
        /// </summary>
        public String Report_Benchmark_Message
        {
            get
            {
                return _Report_Benchmark_Message;
            }
            private set
            {
                _Report_Benchmark_Message = value;
                OnPropertyChanged(() => Report_Benchmark_Message);
            }
        }
        /// <summary>
        /// Only code inside the class can assign it, because the setter is private.
        /// </summary>
        public String Report_Run_Message
        {
            get
            {
                return _Report_Run_Message;
            }
            private set
            {
                _Report_Run_Message = value;
                OnPropertyChanged(() => Report_Run_Message);
            }
        }
        /// <summary>
        /// StartNavigationAction sets this to 1 for "Next" and 0 for "Back".
        /// </summary>
        public int Radwizard_selectedpageindex
        {
            get
            {
                return _radwizard_selectedpageindex;
            }
            set
            {
                _radwizard_selectedpageindex = value;
                OnPropertyChanged(() => Radwizard_selectedpageindex);
            }
        }
       /// <summary>
       /// Picks the hidden columns from the software type of the current BIModel. If no model is
       /// set, the BIModel getter creates an empty one. Any type without its own case falls to the
       /// default list.
       /// </summary>
       private void SetColumnToHide()
        {
            switch (BIModel.BI_Type.softwareType)
            {
                // Hides only the four filter, mark and parameter data columns, so both benchmark
                // status columns stay visible.
                case BISoftware.BUSINESS_OBJECTS:
                    _columnsToHide = "FiltersData,MarksData,ParametersCollection,TargetFiltersData";
                    break;
                case BISoftware.OBIEE:
                    _columnsToHide = "LOGQUERY_BENCHMARK_STATUS,Dashboard,Selectors_benchmarkResult,FiltersData,MarksData,ParametersCollection,TargetFiltersData";
                    break;
                case BISoftware.SAC:
                    _columnsToHide = "Dashboard,Selectors_benchmarkResult,FiltersData,MarksData,ParametersCollection,TargetFiltersData";
                    break;
                // The only case shown that leaves FiltersData, MarksData, ParametersCollection and
                // TargetFiltersData visible. It hides the benchmark status and dashboard columns
                // instead.
                case BISoftware.TABLEAU:
                    _columnsToHide = "LOGQUERY_BENCHMARK_STATUS,REPORTXML_BENCHMARK_STATUS,Dashboard,Selectors_benchmarkResult";
                    break;
                case BISoftware.OAC:
                    _columnsToHide = "LOGQUERY_BENCHMARK_STATUS,REPORTXML_BENCHMARK_STATUS,Dashboard,Selectors_benchmarkResult,FiltersData,MarksData,ParametersCollection,TargetFiltersData";
                    break;
                // Same list as OAC: every benchmark, dashboard and filter data column is hidden.
                case BISoftware.SFA:
                    _columnsToHide = "LOGQUERY_BENCHMARK_STATUS,REPORTXML_BENCHMARK_STATUS,Dashboard,Selectors_benchmarkResult,FiltersData,MarksData,ParametersCollection,TargetFiltersData";
                    break;
                // Unlike the named cases, the default also hides "Filter Differences" but leaves
                // TargetFiltersData visible.
                default:
                    _columnsToHide = "FiltersData,MarksData,ParametersCollection,Filter Differences";
                    break;
            }
        }

        /// <summary>
        /// Built on first read with whatever TestPlan holds at that moment. A later TestPlan change
        /// does not rebuild it unless a new view is assigned through the setter.
        /// </summary>
        public LabelView LabelControl
        {
            get
            {
                if (_labelControl == null)
                {
                    _labelControl = new LabelView(TestPlan, null);
                }
                return _labelControl;
            }
            set
            {
                _labelControl = value;
                OnPropertyChanged(() => LabelControl);
            }
        }

        /// <summary>
        /// Format item Collection
        /// </summary>
        public ObservableCollection<String> FormatCollection
        {
            // The BIModel setter fills this list for the model's software type and takes its first
            // entry as Settings.DefaultFormat.
            get
            {
                return _formatCollection;
            }
            set
            {
                _formatCollection = value;
                OnPropertyChanged(() => FormatCollection);
            }
        }

        /// <summary>
        /// Created on first read if the field is null. A CancellationTokenSource that has been
        /// cancelled cannot be reset, so a new run needs a fresh instance assigned here.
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
        /// Model to display on-screen Busy animation for execution actions.
        /// </summary>

        public IsBusyModel Is_BusyModel
        {
            // Created on first read. StartNavigationAction's finally block reads it to turn off
            // the busy indicator.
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

        /// <summary>
        /// Plain notifying flag; nothing in this part reads or sets it.
        /// </summary>
        public bool IsNext
        {
            get
            {
                return _isNext;
            }
            set
            {
                _isNext = value;
                OnPropertyChanged(() => IsNext);
            }
        }

        /// <summary>
        /// Every BIModel assignment sets this to true, including an assignment of null.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                _isDirty = value;
                OnPropertyChanged(() => IsDirty);
            }
        }

        /// <summary>
        /// Created empty on first read. The setter notifies only when a different collection
        /// instance is assigned. SelectedProgressItem marks items here by Tag.
        /// </summary>
        public ObservableCollection<Selvivik.Entities.ProgressBarItem> TestPlanSteps
        {
            get
            {
                if (_testPlanSteps == null)
                {
                    _testPlanSteps = new ObservableCollection<Selvivik.Entities.ProgressBarItem>();
                }
                return _testPlanSteps;
            }
            set
            {
                if (_testPlanSteps != value)
                {
                    _testPlanSteps = value;
                    OnPropertyChanged(() => TestPlanSteps);
                }
            }
        }
        
        /// <summary>
        /// Mirror of TestPlanSteps for the tab layout. SelectedProgressItem marks the same Tag
        /// here, so both step lists show the same selection.
        /// </summary>
        public ObservableCollection<Selvivik.Entities.ProgressBarItem> TestPlanSteps_Tab
        {
            get
            {
                if (_testPlanSteps_Tab == null)
                {
                    _testPlanSteps_Tab = new ObservableCollection<Selvivik.Entities.ProgressBarItem>();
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
        /// <summary>
        /// Cached so that every binding to TestPlanCommand gets the same command instance.
        /// </summary>
        DelegateCommand<String> _testPlanCommand = null;
        /// <summary>
        /// Passes the string command parameter to TestPlanStepAction.
        /// </summary>
        public DelegateCommand<String> TestPlanCommand
        {
            get
            {
                if (_testPlanCommand == null)
                {
                    _testPlanCommand = new DelegateCommand<String>(TestPlanStepAction);
                }
                return _testPlanCommand;
            }
        }
        /// <summary>
        /// Cached instance for ViewReportPathCommand, created on first read.
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _ViewReportPathCommand = null;
        public Telerik.Windows.Controls.DelegateCommand ViewReportPathCommand
        {
            get
            {
                if (_ViewReportPathCommand == null)
                {
                    _ViewReportPathCommand = new Telerik.Windows.Controls.DelegateCommand(ViewReportPathAction);
                }
                return _ViewReportPathCommand;
            }
        }

        /// <summary>
        /// Shows the command parameter's text in a modal alert owned by the main window. The
        /// parameter must be non-null, because its ToString supplies the dialog content.
        /// </summary>
        private void ViewReportPathAction(object obj)
        {
            Telerik.Windows.Controls.DialogParameters parameters = new Telerik.Windows.Controls.DialogParameters();
            parameters.Header = "Report Path";
            parameters.Content = obj.ToString();
            parameters.Owner = Application.Current.MainWindow;
            Telerik.Windows.Controls.RadWindow.Alert(parameters);
        }

        /// <summary>
        /// Tree Model take one instance
        /// </summary>
        public TreeModelData TreeData
        {
            // Returns the shared singleton on every read, so all views see the same tree data.
            get
            {
                return TreeModelData.Instance;
            }
        }

      
        /// <summary>
        /// Test Plan 
        /// </summary>
        public TestPlan TestPlan 
        { 
            get 
            { 
                return _testPlan; 
            } 
            // Raises no change notification itself. TestPlan_Details is assigned first, so
            // SetGroupsSelection runs after the new plan is held in both places.
            set 
            {
                _testPlan = value;
                TestPlan_Details = _testPlan;
                SetGroupsSelection();
            } 
        }

        /// <summary>
        /// ReportModel
        /// </summary>
        public ReportModel ReportModel_Selected
        {
            // Created empty on first read, so bindings never see null unless null is assigned.
            get
            {
                if (_reportModel == null)
                {
                    _reportModel = new ReportModel();
                }
                return _reportModel;
            }
            set
            {
                _reportModel = value;
                OnPropertyChanged(() => ReportModel_Selected);
            }
        }
        public String Tab_Site
        {
            get
            {
                return _t_site;
            }
            // "DEFAULT" is matched after trimming and upper-casing, so " default " also clears
            // Site_Name_One to empty. Any other value is copied unchanged. TestPlan must already
            // be set and the value must be non-null, since ToUpper is called on it.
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
        /// Plain notifying visibility for the tab text box.
        /// </summary>
        public Visibility TabTextBox_Visibility
        {
            get
            {
                return _TabTextBox_Visibility;
            }
            set
            {
                _TabTextBox_Visibility = value;
                OnPropertyChanged(() => TabTextBox_Visibility);
            }
        }
        /// <summary>
        /// Plain notifying visibility for the tab dropdown.
        /// </summary>
        public Visibility TabDropdown_Visibility
        {
            get
            {
                return _TabDropdown_Visibility;
            }
            set
            {
                _TabDropdown_Visibility = value;
                OnPropertyChanged(() => TabDropdown_Visibility);
            }
        }

        /// <summary>
        /// Selected BI Model R
        /// </summary>
        public BIModel BIModelR
        {
            get
            {
                if (_bIModelR == null)
                {
                    _bIModelR = new BIModel();
                }
                return _bIModelR;
            }
            // Assigning null only stores it and notifies. The getter then returns a new empty
            // model, and UserCollection's getter uses that model's Mapping.
            set
            {
                _bIModelR = value;
                if (value != null)
                {
                    
                   
                        // Any exception in this block is swallowed. State assigned before the
                        // failure stays as it is, and notification for BIModelR is still raised
                        // afterwards.
                        try
                        {
                        // Replaces the cached user collection with the one for the new model's
                        // mapping. Later reads of UserCollection return it instead of loading
                        // again.
                        UserCollection = TreeModelData.Instance.GetUserCollection(value.Mapping);
                        if(!string.IsNullOrEmpty(Tab_Site))
                        {
                            // An existing site choice wins. The user whose namespace equals
                            // Tab_Site becomes BIModel, which runs the full BIModel setter.
                            BIModel = UserCollection.Where(r => r.Bi_namespace == Tab_Site).FirstOrDefault();
                        }
                        else
                        {
                            // With no site chosen, the user matching the incoming model's
                            // namespace is selected. That namespace is then copied into Tab_Site,
                            // which also writes TestPlan.Site_Name_One.
                            BIModel = UserCollection.Where(r => r.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                            Tab_Site = BIModel.Bi_namespace;

                        }
                        // Fallback: if Tab_Site is "Sales" but no user has that namespace, or the
                        // match has an Id of zero or less, selection goes back to the incoming
                        // model's namespace and Tab_Site is reset to it.
                        if(BIModel==null || (BIModel != null && BIModel.Id <= 0))
                        {
                            BIModel = UserCollection.Where(r => r.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                            Tab_Site = BIModel.Bi_namespace;
                        }


                        // Hidden by default. It becomes visible only for Tableau, and only when
                        // there is more than one user or the namespace holds several
                        // comma-separated parts. For example, "a,b" splits into 2 parts.
                        SITEVisibilty = Visibility.Collapsed;
                        if (UserCollection.Count > 1|| value.Bi_namespace.Split(new string[] { ",", }, StringSplitOptions.None).Count()>1)
                        {
                            if (value.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                SITEVisibilty = Visibility.Visible;
                            }
                        }
                    }
                        catch
                        {
                        }
                }

                // Raised even when the value is null or the block above failed.
                OnPropertyChanged(() => BIModelR);
            }
        }
        /// <summary>
        /// Set only by the BIModelR setter in this part.
        /// </summary>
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

        /// <summary>
        /// Selected BI Model
        /// </summary>
        public BIModel BIModel
        {
            get
            {
                if (_bIModel == null)
                {
                    _bIModel = new BIModel();
                }
                return _bIModel;
            }
            // A non-null model is written into TestPlan, so TestPlan must be set first. Each menu
            // item carries the model in Tag, so a menu handler can tell which connection was
            // clicked. Headers come from message code lookups.
            set
            {
                _bIModel = value;
                if (value != null)
                {
                    TestPlan.BIModel = value;
                    TestPlan.Site_Name_One = _bIModel.Bi_namespace;
                    var collection = new MenuItemCollection();
                    // Relative pack path to the folder icon. All three menu items share it.
                    string imagePath = "/Selvivik.Controls;component/Resources/Icons/Folder.png";

                    var refreshitem = new RadMenuItem
                    {
                        Name = "RefreshUser",
                        Tag = TestPlan.BIModel,
                        Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV089").ToString(),
                        Icon = new Image
                        {
                            Source = new BitmapImage(new Uri(imagePath, UriKind.Relative)),
                            Margin = new Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        }
                    };
                    var edititem = new RadMenuItem
                    {
                        Name = "EditConnection",
                        Tag = TestPlan.BIModel,
                        Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV090").ToString(),
                        Icon = new Image
                        {
                            Source = new BitmapImage(new Uri(imagePath, UriKind.Relative)),
                            Margin = new Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        }
                    };
                    var resetitem = new RadMenuItem
                    {
                        Name = "ResetConnection",
                        Tag = TestPlan.BIModel,
                        Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1112").ToString(),
                        Icon = new Image
                        {
                            Source = new BitmapImage(new Uri(imagePath, UriKind.Relative)),
                            Margin = new Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        }
                    };


                    // The add order sets the menu order: edit, then refresh, then reset. This
                    // differs from the order the items are created above.
                    collection.Add(edititem);
                    collection.Add(refreshitem);
                    collection.Add(resetitem);
                    ContextMenuCollection_Group = collection;


                }
                // When null is assigned, the format list and the default format are left
                // unchanged.
                if (_bIModel != null)
                {
                    // The old collection instance is emptied before a new one is assigned, so
                    // anything still holding the old instance sees no stale formats.
                    FormatCollection.Clear();
                    var collection = TreeModelData.Instance.Export_Format_collection;
                    // Keeps formats of this software type except HTML and JAVASCRIPT
                    // (case-insensitive), ordered by ID, then removes duplicates. For example,
                    // HTML(1), XLSX(2), PDF(3), PDF(4) become XLSX, PDF.
                    FormatCollection = new ObservableCollection<string>(collection.Where(r => r.Soft_type == _bIModel.BI_Type.softwareType && r.Format.ToUpper() != "HTML" && r.Format.ToUpper() != "JAVASCRIPT").OrderBy(r => r.ID).Select(r => r.Format).Distinct().ToArray());
                    // Takes the first format in ID order. In the example above this is XLSX. If no
                    // format is left, the default becomes null.
                    Settings.DefaultFormat = FormatCollection.FirstOrDefault();

                }
                // Set on every assignment, so even re-selecting the same model counts as a change.
                IsDirty = true;
                OnPropertyChanged(() => BIModel);

                OnPropertyChanged(() => BIModel);

            }
        }

        /// <summary>
        /// Model Collection
        /// </summary>
        public BIModelCollection UserCollection
        {
            // Loaded on first read from BIModelR's Mapping. Reading BIModelR creates an empty
            // model if none is set.
            get
            {
                if (_userCollection == null)
                {
                    _userCollection = TreeModelData.Instance.GetUserCollection(BIModelR.Mapping);
                }
                return _userCollection;
            }
            set
            {
                _userCollection = value;
                OnPropertyChanged(() => UserCollection);
            }
        }

        /// <summary>
        /// BI Collection
        /// </summary>
        public BIModelCollection BICollection
        {
            // Rebuilt on every read, not cached. It takes the first tree root's children and
            // excludes folder entries. If the tree has no roots, the result is an empty
            // collection.
            get
            {
                BIModelCollection collection = new BIModelCollection();
                if (TreeModelData.Instance.Collection.Count > 0)
                {
                    List<BIModel> list = TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => !c.BI_Type.softwareType.Equals(BISoftware.FOLDER)).ToList();
                    if (list != null)
                    {
                        collection = new BIModelCollection(list);
                    }
                    return collection;
                }
                else
                {
                    return new BIModelCollection();
                }
            }
        }

        /// <summary>
        /// BI Software operations Collection
        /// </summary>
        public BISoftwareTypeCollection BISoftwareTypes_Selected
        {
            // Rebuilt on every read from the licensed software types. It keeps only the selected
            // types and excludes the one described as "POWER BI" (case-insensitive).
            get
            {
                BISoftwareTypeCollection collection = new BISoftwareTypeCollection();
                collection = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(p => p.softwareType_description.ToUpper() != "POWER BI" && p.IsSelected == true).ToList());
                return collection;
            }
        }

        /// <summary>
        /// Selected Item of Progress Bar
        /// </summary>
        public ProgressBarItem SelectedProgressItem
        {
            get
            {
                return _selectedProgressItem;
            }
            // The stored item is kept even if marking fails.
            set
            {

                _selectedProgressItem = value;
                // A null value, or a Tag missing from either list, throws here. The exception is
                // swallowed, so a list may stay fully cleared while the event logic below still
                // runs.
                try
                {
                    // ToList gives List.ForEach, which clears every item's IsSelected before the
                    // matching one is set.
                    TestPlanSteps.ToList().ForEach(c => { c.IsSelected = false; });
                    TestPlanSteps.Where(r => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;
                    TestPlanSteps_Tab.ToList().ForEach(c => { c.IsSelected = false; });
                    TestPlanSteps_Tab.Where(r => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;
                }
                catch
                {
                   
                }
                // The Properties menu event fires only when the plan is new (Id <= 0) or
                // From_properties is set. It also needs the current item's header to differ from
                // "PROPERTIES", or the Id to be exactly 0. With Id -1 and header "Properties", no
                // event fires.
                if (TestPlan != null)
                {
                    if (TestPlan.Id <= 0||From_properties)
                    {
                        if ((SelectedDCITEM != null&&SelectedDCITEM.Header.ToUpper()!="PROPERTIES")||TestPlan.Id==0)
                        {
                            EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Properties", Data = TestPlan });
                        }
                    }
                }

                OnPropertyChanged(() => SelectedProgressItem);
            }
        }
        #endregion

        #region commands
        Telerik.Windows.Controls.DelegateCommand _navigationCommand = null;

       
        DelegateCommand<String> _startnavigationCommand = null;
        /// <summary>
        /// Cached on first read. The parameter is "Next", "Back" or "Close".
        /// </summary>
        public DelegateCommand<String> StartNavigationCommand
        {
            get
            {
                if (_startnavigationCommand == null)
                {
                    _startnavigationCommand = new DelegateCommand<String>(StartNavigationAction);
                }
                return _startnavigationCommand;
            }
        }

        /// <summary>
        /// Culture settings are applied again on every call, before the switch. "Close" and unknown
        /// strings change nothing. The page index is set through the dispatcher, so the bound
        /// wizard updates on the UI thread.
        /// </summary>
        private void StartNavigationAction(String item)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                if (item != null)
                {
                    switch (item.ToString())
                    {
                        case "Next":
                            ApplicationDispatcher.Instance.Dispatch(() => { Radwizard_selectedpageindex = 1; });
                            break;
                        case "Back":
                            ApplicationDispatcher.Instance.Dispatch(() => { Radwizard_selectedpageindex = 0; });
                            break;
                        case "Close":
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged instead of rethrown, so the command never fails toward the
                // view.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The busy indicator is turned off only when no data load is still running.
                // Otherwise the overlay stays up for that load.
                if (Is_BusyModel.IsStillLoadingData == false)
                {
                    this.Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }
        /// <summary>
        /// Add Connection Command
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _addConnectionCommand = null;
        /// <summary>
        /// Cached on first read and runs AddConnectionAction.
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

        #region Save Button method
        /// <summary>
        /// Save command
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _saveCommand = null;
        /// <summary>
        /// Cached on first read and runs SavecommandNormal.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new Telerik.Windows.Controls.DelegateCommand(SavecommandNormal);
                }
                return _saveCommand;
            }
        }

        #endregion
        /// <summary>
        /// Remove Command
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _removeCommand = null;
        /// <summary>
        /// Cached on first read and runs RemoveAction_normal.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand RemoveCommand
        {
            get
            {
                if (_removeCommand == null)
                {
                    _removeCommand = new Telerik.Windows.Controls.DelegateCommand(RemoveAction_normal);
                }
                return _removeCommand;
            }
        }

        /// <summary>
        /// The command parameter is ignored. The current TestPlan is passed both as sender and as
        /// Plan in the event arguments.
        /// </summary>
        private void RemoveAction_normal(object obj)
        {
            Selvivik.Common.Events.EventsHandler.RaiseOnRemoveTestCase(TestPlan, new Selvivik.Common.Events.CommonEventArgs { Plan = TestPlan });
        }


        /// <summary>
        /// Create Or View Benchmark For ReportXML Command
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _CreateOrViewReportXMLBenchmarkCommand = null;
        /// <summary>
        /// Cached on first read and runs RunReportXMLBenchmark.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand CreateOrViewReportXMLBenchmarkCommand
        {
            get
            {
                if (_CreateOrViewReportXMLBenchmarkCommand == null)
                {
                    _CreateOrViewReportXMLBenchmarkCommand = new Telerik.Windows.Controls.DelegateCommand(RunReportXMLBenchmark);
                }
                return _CreateOrViewReportXMLBenchmarkCommand;
            }
        }
        /// <summary>
        /// Create Or View Benchmark For LogQuery Command
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _CreateOrViewLogQueryBenchmarkCommand = null;
        /// <summary>
        /// Cached on first read and runs CreateLogQueryFile.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand CreateOrViewLogQueryBenchmarkCommand
        {
            get
            {
                if (_CreateOrViewLogQueryBenchmarkCommand == null)
                {
                    _CreateOrViewLogQueryBenchmarkCommand = new Telerik.Windows.Controls.DelegateCommand(CreateLogQueryFile);
                }
                return _CreateOrViewLogQueryBenchmarkCommand;
            }
        }
        /// <summary>
        /// Update LogQuery Benchmark Command
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _UpdateLogQueryBenchmarkCommand = null;
        /// <summary>
        /// Cached on first read and runs UpdateLogicalQueryBenchmark.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand UpdateLogQueryBenchmarkCommand
        {
            get
            {
                if (_UpdateLogQueryBenchmarkCommand == null)
                {
                    _UpdateLogQueryBenchmarkCommand = new Telerik.Windows.Controls.DelegateCommand(UpdateLogicalQueryBenchmark);
                }
                return _UpdateLogQueryBenchmarkCommand;
            }
        }
        /// <summary>
        /// Update ReportXML Benchmark Command
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _UpdateReportXMLBenchmarkCommand = null;
        /// <summary>
        /// Cached on first read and runs UpdateReportXmlBenchmark.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand UpdateReportXMLBenchmarkCommand
        {
            get
            {
                if (_UpdateReportXMLBenchmarkCommand == null)
                {
                    _UpdateReportXMLBenchmarkCommand = new Telerik.Windows.Controls.DelegateCommand(UpdateReportXmlBenchmark);
                }
                return _UpdateReportXMLBenchmarkCommand;
            }
        }
        #endregion
    }
}
