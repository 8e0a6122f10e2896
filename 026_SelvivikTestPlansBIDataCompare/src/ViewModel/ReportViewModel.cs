/*
 * Holds the state and command bindings for a view model that compares BI report data between a
 * source side and a target side. Most commands are created on the first read of their property and
 * cached, so every later read returns the same DelegateCommand instance; a few are built in the
 * constructor instead. Settable properties store the value and then call OnNotifyPropertyChanged
 * so bound views refresh. A handler prepared in the constructor loads a BI connection model by
 * name when a selection event reports success. Dispose(true) clears busy state, user collections,
 * callbacks and parameter collections once, guarded by a disposed flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using Selvivik.Common.Command;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Views;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Rules;
using Telerik.Windows.Controls;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
		private DelegateCommand<object> _Open_PDF_Columns_Page_command = null;
        private DelegateCommand<string> _Open_RLS_Settings_command = null;
        private RLS_PowerBI_ModelCollection _SecurityPowerbiCollection = null;
        private DelegateCommand<object> _GetBookmarksCommand = null;
        private DelegateCommand<object> _CaptureConnectionCommand = null;
        private RadWindow _window;
        private DelegateCommand<string> _Search_Capture_Command = null;
        private DelegateCommand<string> _navigationCommand = null;
		private DelegateCommand<string> _cancelButton_Command = null;
        private ProgressBarItem _CurrentStep_Mapping = null;
        private BIModelCollection _userCollection_One = null;
        private BIModelCollection _userCollection_Two = null;
        /// <summary>
        /// Created lazily by Task_Canceller; assigning null through its setter makes the next read
        /// build a fresh CancellationTokenSource, so a cancelled source can be replaced.
        /// </summary>
        private CancellationTokenSource _Task_Canceller = null;
        private IsBusyModel _Is_busyModel = null;
        /// <summary>
        /// Exposed read-only through settings, which raises no change notification.
        /// </summary>
        private DataCompareSettings _settings;
        private DataCompareModel _DataCompare_Model = null;
        private DelegateCommand<object> _addReportsCommand = null;
        private DelegateCommand<object> _AddReportsTwoCommand = null;
		private DelegateCommand<object> _saveCommand = null;
        private DelegateCommand<object> _ExecuteTargetReportCommand = null;
        private DelegateCommand<object> _ExecuteSourceReportCommand = null;
        private DelegateCommand<object> _ExecuteTargetQueryCommand = null;
        private DelegateCommand<object> _importGoUrlsSourceCommand = null;
        private DelegateCommand<object> _importGoUrlsTargetCommand = null;
        private DelegateCommand _closeCommand = null;
        private DelegateCommand<object> _viewCommand = null;
        private DelegateCommand<object> _updateCommand = null;
        private DelegateCommand<object> _TableauSearchCommand = null;

		

        /// <summary>
        /// Public delegate field with no notification; Dispose sets it to null.
        /// </summary>
        public PostMessageDelegate PostCallBack;

        /// <summary>
        /// Storing the lambda in a field keeps a single delegate instance, and removing an event
        /// handler with -= only matches an instance equal to the one that was added.
        /// </summary>
        private EventHandler<CommonEventArgs> _connectionSelectedHandler;
        
        /// <summary>
        /// Builds the commands that are not lazy, plus the initial busy and RLS models.
        /// Is_busyModel is set through its property here, but _DataCompare_Model is still null at
        /// this point, so the busy model is not forwarded to it yet.
        /// </summary>
        public ReportViewModel()
        {
            InitReportOpenFileCommand();
            // Goes through the Is_busyModel setter, so a change notification is raised during
            // construction.
            Is_busyModel = new IsBusyModel();
            RLS_PowerBI_Model_Primary = new RLS_PowerBI_Model();
            _viewMarksCommand = new DelegateCommand<object>(ViewMarksCommand);
            _viewFiltersCommand = new DelegateCommand<object>(ViewFiltersCommand);
            _viewTableauParametersCommand = new DelegateCommand<object>(ViewTableauParametersCommand);

            // Assigned eagerly, unlike the lazy commands; its getter has no fallback, so it
            // returns null until something assigns it.
            Refresh_ETL_Data_command = new DelegateCommand<object>(refreshETLData);

            // Runs for each connection-selected event; e.Action must be true and e.ActionOption
            // supplies the connection name to look up.
            _connectionSelectedHandler = (sender, e) =>
            {
                // Exceptions thrown by the service or the lookup are caught and not rethrown, so a
                // failed lookup leaves BIModel_connection_String_Primary at its previous value.
                try
                {
                    if (e.Action == true)
                    {
                        // A new service instance is created for every event that passes the Action
                        // check.
                        Proxy_CommonControl_UserPassword_Service helper_Service = new Proxy_CommonControl_UserPassword_Service();
                        BIModel_connection_String_Primary = helper_Service.GetBIModel_By_ConnectionName(e.ActionOption);
                        
                    }
                }
                catch (Exception ex)
                {
                    
                }
            };

            _EditParameters = new DelegateCommand<object>(EditParametersAction);
            _showBrowserCommand = new DelegateCommand<object>(ShowBrowserAction);
        }
		
		private EdgeBrowserControl _browserControl;

        /// <summary>
        /// Created on first read and cached; Open_PDF_Columns_Page receives the binding's object
        /// parameter. The same lazy pattern is used by the command properties below.
        /// </summary>
        public DelegateCommand<object> _Open_PDF_Columns_Page
        {
            get
            {
                if (_Open_PDF_Columns_Page_command == null)
                    _Open_PDF_Columns_Page_command = new DelegateCommand<object>(Open_PDF_Columns_Page);
                return this._Open_PDF_Columns_Page_command;
            }
        }

        /// <summary>
        /// Uses the string-parameter DelegateCommand, so the binding passes a string to
        /// OpenContent.
        /// </summary>
        public DelegateCommand<string> Open_RLS_Settings_command
        {
            get
            {
                if (_Open_RLS_Settings_command == null)
                    _Open_RLS_Settings_command = new DelegateCommand<string>(OpenContent);
                return this._Open_RLS_Settings_command;
            }
        }

        /// <summary>
        /// Auto-property with no change notification, separate from the _SecurityPowerbiCollection
        /// backing field used by _SecurityPowerbiCollection_Source.
        /// </summary>
        public RLS_PowerBI_ModelCollection _SecurityPBICollection
        {
            get;
            set;
        }

        /// <summary>
        /// The getter never returns null: assigning null stores null and notifies, then the next
        /// read silently creates a new empty collection without a second notification.
        /// </summary>
        public RLS_PowerBI_ModelCollection _SecurityPowerbiCollection_Source
        {
            get
            {
                if (_SecurityPowerbiCollection == null)
                    _SecurityPowerbiCollection = new RLS_PowerBI_ModelCollection();
                return _SecurityPowerbiCollection;
            }
            set
            {
                _SecurityPowerbiCollection = value;
                OnNotifyPropertyChanged(onPropertyChanged);
            }
        }

        public DelegateCommand<object> _GetBookmarks
        {
            get
            {
                if (_GetBookmarksCommand == null)
                    _GetBookmarksCommand = new DelegateCommand<object>(GetBookmarks);
                return this._GetBookmarksCommand;
            }
        }
        public DelegateCommand<object> _CaptureConnection
        {
            get
            {
                if (_CaptureConnectionCommand == null)
                    _CaptureConnectionCommand = new DelegateCommand<object>(CaptureConnection);
                return this._CaptureConnectionCommand;
            }
        }
        
        /// <summary>
        /// Plain wrapper over _window with no notification; Dispose clears it.
        /// </summary>
        public RadWindow PopOut_Window
        {
            get { return _window; }
            set { _window = value; }
        }
        public DelegateCommand<string> _Search_Capture
        {
            get
            {
                if (_Search_Capture_Command == null)
                    _Search_Capture_Command = new DelegateCommand<string>(SearchPBI_Source_Capture);
                return this._Search_Capture_Command;
            }
        }
        
        public DelegateCommand<string> _navigation
        {
            get
            {
                if (_navigationCommand == null)
                    _navigationCommand = new DelegateCommand<string>(Navigate);
                return this._navigationCommand;
            }
        }

        public DelegateCommand<string> _cancelButton
        {
            get
            {
                if (_cancelButton_Command == null)
                    _cancelButton_Command = new DelegateCommand<string>(CancelButton);
                return this._cancelButton_Command;
            }
        }
        public ProgressBarItem CurrentStep_Mapping
        {
            get
            {
                return _CurrentStep_Mapping;
            }
            set
            {
                _CurrentStep_Mapping = value;
                OnNotifyPropertyChanged(onPropertyChanged);
            }
        }
        /// <summary>
        /// Same null-on-read fallback as the RLS collection: after Dispose sets it to null, reading
        /// it again yields a new empty BIModelCollection.
        /// </summary>
        public BIModelCollection _userCollection_Source_One
        {
            get
            {
                if (_userCollection_One == null)
                {
                    _userCollection_One = new BIModelCollection();
                }

                return _userCollection_One;
            }
            set
            {
                _userCollection_One = value;
                OnNotifyPropertyChanged(onPropertyChanged);
            }
        }
        /// <summary>
        /// Typed as ObservableCollection&lt;BIModel&gt; although it returns a BIModelCollection,
        /// and it has no setter; clearing _userCollection_Two directly makes the next read create a
        /// new empty collection.
        /// </summary>
        public ObservableCollection<BIModel> _userCollection_Source_Two
        {
            get
            {
                if (_userCollection_Two == null)
                {
                    _userCollection_Two = new BIModelCollection();
                }

                return _userCollection_Two;
            }
        }

        public CancellationTokenSource Task_Canceller
        {
            get
            {
                if (_Task_Canceller == null)
                    _Task_Canceller = new CancellationTokenSource();

                return _Task_Canceller;
            }
            set { _Task_Canceller = value; }
        }

        /// <summary>
        /// The setter keeps _DataCompare_Model._Is_busyModel in step with this property whenever a
        /// compare model exists, then notifies.
        /// </summary>
        public IsBusyModel Is_busyModel
        {
            get
            {
                return _Is_busyModel;
            }
            set
			{
				_Is_busyModel = value;
                // Skipped while no compare model has been assigned; the value is not re-forwarded
                // when a model is assigned later.
                if (_DataCompare_Model != null)
                    _DataCompare_Model._Is_busyModel = value;
                OnNotifyPropertyChanged(onPropertyChanged);
            }
        }

        public DataCompareSettings settings
        {
            get
            {
                return _settings;
            }
        }

        /// <summary>
        /// Assigning a new model does not copy the current Is_busyModel into it; that forwarding
        /// happens in the Is_busyModel setter.
        /// </summary>
        public DataCompareModel _DataCompose_Model
        {
            get
            {
                return _DataCompare_Model;
            }
            set
            {
                _DataCompare_Model = value;
                OnNotifyPropertyChanged(onPropertyChanged);
            }
        }

        public DelegateCommand<object> addReportsCommand
        {
            get
            {
                if (_addReportsCommand == null)
                    _addReportsCommand = new DelegateCommand<object>(addReports);
                return this._addReportsCommand;
            }
        }

        public DelegateCommand<object> AddReportsTwoCommand
        {
            get
            {
                if (_AddReportsTwoCommand == null)
                    _AddReportsTwoCommand = new DelegateCommand<object>(addReportsTwo);
                return this._AddReportsTwoCommand;
            }
        }

		public DelegateCommand<object> saveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new DelegateCommand<object>(saveComponent);
                return this._saveCommand;
            }
        }

        /// <summary>
        /// Unlike most commands here, pairs the action with the CanExecuteTargetReport predicate.
        /// </summary>
        public DelegateCommand<object> ExecuteTargetReportCommand
        {
            get
            {
                if (_ExecuteTargetReportCommand == null)
                    _ExecuteTargetReportCommand = new DelegateCommand<object>(ExecuteTargetReport, CanExecuteTargetReport);
                return this._ExecuteTargetReportCommand;
            }
        }

        /// <summary>
        /// Same shape as the target command, using the CanExecuteSourceReport predicate.
        /// </summary>
        public DelegateCommand<object> ExecuteSourceReportCommand
        {
            get
            {
                if (_ExecuteSourceReportCommand == null)
                    _ExecuteSourceReportCommand = new DelegateCommand<object>(ExecuteSourceReport, CanExecuteSourceReport);
                return this._ExecuteSourceReportCommand;
            }
        }

        public DelegateCommand<object> ExecuteTargetQueryCommand
        {
            get
            {
                if (_ExecuteTargetQueryCommand == null)
                    _ExecuteTargetQueryCommand = new DelegateCommand<object>(ExecuteTargetQuery);
                return this._ExecuteTargetQueryCommand;
            }
        }

        /// <summary>
        /// The source import calls importGoUrls, while the target import below calls
        /// importGoUrlsTwo.
        /// </summary>
        public DelegateCommand<object> ImportGoUrlsSourceCommand
        {
            get
            {
                if (_importGoUrlsSourceCommand == null)
                    _importGoUrlsSourceCommand = new DelegateCommand<object>(importGoUrls);
                return this._importGoUrlsSourceCommand;
            }
        }

        public DelegateCommand<object> ImportGoUrlsTargetCommand
        {
            get
            {
                if (_importGoUrlsTargetCommand == null)
                    _importGoUrlsTargetCommand = new DelegateCommand<object>(importGoUrlsTwo);
                return this._importGoUrlsTargetCommand;
            }
        }

        /// <summary>
        /// Uses the non-generic DelegateCommand, so closeWindow is bound without a command
        /// parameter.
        /// </summary>
        public DelegateCommand closeCommand
        {
            get
            {
                if (this._closeCommand == null)
                    this._closeCommand = new DelegateCommand(this.closeWindow);

                return this._closeCommand;
            }
        }

        
        public DelegateCommand<object> viewCommand
        {
            get
            {
                if (this._viewCommand == null)
                    this._viewCommand = new DelegateCommand<object>(this.viewComponent);

                return this._viewCommand;
            }
        }

        public DelegateCommand<object> updateCommand
        {
            get
            {
                if (this._updateCommand == null)
                    this._updateCommand = new DelegateCommand<object>(this.updateComponent);

                return this._updateCommand;
            }
        }

        public DelegateCommand<object> TableauSearchCommand
        {
            get
            {
                if (this._TableauSearchCommand == null)
                    this._TableauSearchCommand = new DelegateCommand<object>(this.TableauSearch);
                return this._TableauSearchCommand;
            }
        }

        /// <summary>
        /// These three commands are created in the constructor rather than lazily, so they are
        /// non-null from construction on.
        /// </summary>
        private DelegateCommand<object> _viewMarksCommand;

        private DelegateCommand<object> _viewFiltersCommand;

        private DelegateCommand<object> _viewTableauParametersCommand;

        #region Dispose
        /// <summary>
        /// Implementation of IDisposable from the public void Dispose method.
        /// </summary>
        public new void Dispose()
        {
            // The method is declared new, hiding the base class Dispose, so a call made through a
            // SelvivikViewModelBase reference does not reach this code.
            Dispose(true);
        }

        /// <summary>
        /// Set after the first Dispose call; later calls skip all cleanup.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Dispose of GC resources.
        /// </summary>
        /// <param name="disposing">Dispose flag.</param>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Goes through the setter, so it also clears the compare model's busy model
                    // when one exists and raises a notification.
                    Is_busyModel = null;
                    // Set through the property, which notifies; a later read recreates an empty
                    // collection instead of returning null.
                    _userCollection_Source_One = null;
                    // Cleared on the field directly, so no change notification is raised for the
                    // second collection.
                    _userCollection_Two = null;
                    PostCallBack = null;
                    PopOut_Window = null;

                    // Clearing before dropping the reference empties the collection for any
                    // binding or holder that still references the same instance.
                    if (_Param_Collection != null)
                    {
                        _Param_Collection.Clear();
                        _Param_Collection = null;
                    }

                    // Cleared on the field directly, bypassing the _QueryVariables_Collection
                    // setter and its notification.
                    _Parameters_Collection = null;
                }
            }

            // Set even when disposing is false, so a later Dispose(true) would no longer clean
            // managed state.
            disposed = true;
        }
        #endregion
		
		/// <summary>
		/// Source-side RLS selection state, starting unset as false, null and 0.
		/// </summary>
		private bool _Source_Apply_RLS = false;

        private UserandRoles _Source_UserandRoles = null;

        private int _Source_Selected_SecurityModel_Id = 0;

        private RLS_PowerBI_Model _Source_Selected_SecurityModel = null;

        #region Refresh_ETL_Data

        private DelegateCommand<object> _refreshETLDataCommand = null;

        /// <summary>
        /// Simple get and set with no notification and no lazy creation.
        /// </summary>
        public DelegateCommand<object> Refresh_ETL_Data_command
        {
            get { return _refreshETLDataCommand; }
            set { _refreshETLDataCommand = value; }
        }

        ObservableCollection<IETLTestCaseModel> _testSuiteCollection;
        /// <summary>
        /// Replacing the collection notifies; changes inside the collection are left to
        /// ObservableCollection's own notifications.
        /// </summary>
        public ObservableCollection<IETLTestCaseModel> testSuiteCollection
        {
            get
            {
                return _testSuiteCollection;
            }
            set
            {
                _testSuiteCollection = value;
                OnNotifyPropertyChanged(onPropertyChanged);
            }
        }

        ObservableCollection<ETLTestCaseModel> _testCaseCollection;
        public ObservableCollection<ETLTestCaseModel> testCaseCollection
        {
            get
            {
                return _testCaseCollection;
            }
            set
            {
                _testCaseCollection = value;
                OnNotifyPropertyChanged(onPropertyChanged);
            }
        }

        private IETLTestCaseModel _selectedTestSuite = null;

        /// <summary>
        /// This and the following selection properties store whatever is assigned and notify,
        /// without checking it against the test collections.
        /// </summary>
        public IETLTestCaseModel selectedTestSuite
        {
            get
            {
                return _selectedTestSuite;
            }
            set
            {
                _selectedTestSuite = value;

                OnNotifyPropertyChanged(onPropertyChanged);

            }
        }

        private IETLTestCaseModel _selectedTestFolder = null;
        public IETLTestCaseModel selectedTestFolder
        {
            get
            {
                return _selectedTestFolder;
            }
            set
            {
                _selectedTestFolder = value;
                OnNotifyPropertyChanged(onPropertyChanged);
            }
        }
        private IETLTestCaseModel _selectedTestCase = null;

        public IETLTestCaseModel selectedTestCase
        {
            get
            {
                return _selectedTestCase;
            }
            set
            {
                _selectedTestCase = value;
                OnNotifyPropertyChanged(onPropertyChanged);
            }
        }

        private IETLTestCaseModel _selectedComponent = null;

        public IETLTestCaseModel selectedComponent
        {
            get
            {
                return _selectedComponent;
            }
            set
            {
                _selectedComponent = value;
                OnNotifyPropertyChanged(onPropertyChanged);

            }
        }

        /// <summary>
        /// Starts null and has no property wrapper, so no binding is notified when it changes.
        /// </summary>
        List<DBModel> EtlWorkschemaCollection = null;


        #endregion

        #region "Do_Save"

        private bool is_dirty = false;
        /// <summary>
        /// Notifies on every assignment, even when the value is unchanged.
        /// </summary>
        public bool Is_dirty
        {
            set
            {
                is_dirty = value;
                OnNotifyPropertyChanged(onPropertyChanged);
            }
            get
            {
                return is_dirty;
            }
        }
        #endregion

        private DelegateCommand<object> _EditParameters;

        private ObservableCollection<Parameter_Collection_Values> _Param_Collection;

        /// <summary>
        /// Never returns null on read; Dispose clears the items and then drops the reference, so
        /// the next read creates a new empty collection.
        /// </summary>
        public ObservableCollection<Parameter_Collection_Values> _ParameterValuesCollection
        {
            get
            {
                if (_Param_Collection == null)
                    _Param_Collection = new ObservableCollection<Parameter_Collection_Values>();
                return _Param_Collection;
            }
            set
            {
                _Param_Collection = value;
                OnNotifyPropertyChanged(onPropertyChanged);

            }
        }

        private ICollectionView _Parameters_Collection = null;
        
        /// <summary>
        /// Null until assigned; Dispose resets the backing field directly without notifying.
        /// </summary>
        public ICollectionView _QueryVariables_Collection
        {
            get { return _Parameters_Collection; }
            set { _Parameters_Collection = value; OnNotifyPropertyChanged(onPropertyChanged); }
        }
        
        private DelegateCommand<object> _showBrowserCommand;
    }
}
