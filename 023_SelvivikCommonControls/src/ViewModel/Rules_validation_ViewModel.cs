/*
 * Drives a rules-validation step for one data job. It loads the job's work table from the current
 * work schema, builds the column list and the data model that an AddRules control edits rules
 * against, and can open a Run_Data_validations control to run them. Loading starts in
 * OnViewModelLoaded or RefreshModelLoaded, which read the test plan, test case and job from
 * CurrentStep.Parameters and then call Load_Rules_Part; that chains Get_Data,
 * GetDataModelFromModelEditor and GetSchemaObjectsForSelectedDataModel. Column clicks point the
 * AddRules control at a column, and its static Rules_Changed event copies edited rules back into
 * the job. The event subscriptions made in the constructor last until a matching test plan closes,
 * which cancels, unsubscribes and disposes.
 */
using Selvivik.Common;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Views;
using Selvivik.Controls;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare;
using static Korzh.EasyQuery.DataModel;
using static Korzh.EasyQuery.DataModel;
using Korzh.EasyQuery.ModelEditor;
using Newtonsoft.Json;
using Rules;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// WorksheetDatajob is the central shared state. Most methods read and write its
    /// Source_Table_Name, Source_DataTable, Columns, Source_Query_Builder and Rule_Collection.
    /// Every loading path returns early when the job has neither a table name nor a data table with
    /// columns.
    /// </summary>
    public class Rules_validation_ViewModel : SelvivikViewModelBase, IViewModel
    {
        private ProgressBarItem _CurrentStep_Mapping;
        /// <summary>
        /// The setter marks any non-null item as selected and sets its HeaderBackground string
        /// before notifying; a null value is stored without touching anything else. Settings and
        /// NavigationAction write into this item's Parameters, so it must be assigned before either
        /// of them is used.
        /// </summary>
        public ProgressBarItem CurrentStep_Mapping
        {
            get { return this._CurrentStep_Mapping; }
            set
            {
                this._CurrentStep_Mapping = value;
                if (value != null)
                {
                    value.IsSelected = true;
                    value.HeaderBackground = "#FFD9D9D9";
                }
                OnPropertyChanged(() => CurrentStep_Mapping);
            }
        }

        /// <summary>
        /// Starts at 1, the same value the load methods assign when IsRun is false.
        /// </summary>
        int _tabSelectedIndex = 1;

        /// <summary>
        /// Every assignment notifies and then calls OnTabIndexChanged, even when the value is
        /// unchanged. Setting 2 twice therefore builds two run controls, one after the other.
        /// </summary>
        public int TabSelectedIndex
        {
            get { return this._tabSelectedIndex; }
            set
            {
                this._tabSelectedIndex = value;
                OnPropertyChanged(() => TabSelectedIndex);
                OnTabIndexChanged(value);
            }
        }

        /// <summary>
        /// For index 2 or more, a new Run_Data_validations control is built from CurrentStep,
        /// Source_tab_Name and TCID and replaces TaskAssertionsControl; smaller values leave the
        /// current control in place. Source_tab_Name is read at this moment, so the table name must
        /// already be final when the tab changes. The load and rename paths meet this by setting
        /// the index only after Load_Rules_Part has finished.
        /// </summary>
        private void OnTabIndexChanged(int index)
        {
            if (index >= 2)
            {
                TaskAssertionsControl = new Views.Run_Data_validations(this.CurrentStep, this.Source_tab_Name, TCID);
            }
        }

        private string _TCID;
        /// <summary>
        /// The getter turns a null backing value into string.Empty and stores it, so readers never
        /// see null. TPID, ViewName and Source_tab_Name use the same pattern.
        /// </summary>
        public string TCID
        {
            get
            {
                if (string.IsNullOrEmpty(this._TCID))
                {
                    this._TCID = string.Empty;
                }
                return this._TCID;
            }
            set
            {
                this._TCID = value;
                OnPropertyChanged(() => TCID);
            }
        }

        /// <summary>
        /// Starts as an empty TestPlan, so Test_Plan is non-null before loading. The load methods
        /// replace it through an as-cast, which yields null if the step parameter holds some other
        /// type.
        /// </summary>
        private TestPlan _testPlan = new TestPlan();
        private string _TPID;
        public string TPID
        {
            get
            {
                if (string.IsNullOrEmpty(this._TPID))
                {
                    this._TPID = string.Empty;
                }
                return this._TPID;
            }
            set
            {
                this._TPID = value;
                OnPropertyChanged(() => TPID);
            }
        }

        private UserControl _taskAssertionsControl;
        public UserControl TaskAssertionsControl
        {
            get
            {
                return this._taskAssertionsControl;
            }
            set
            {
                this._taskAssertionsControl = value;
                OnPropertyChanged(() => TaskAssertionsControl);
            }
        }

        private UserControl _dataRulesControl;
        public UserControl DataRulesControl
        {
            get
            {
                return this._dataRulesControl;
            }
            set
            {
                this._dataRulesControl = value;
                OnPropertyChanged(() => DataRulesControl);
            }
        }

        private string _viewName;
        public string ViewName
        {
            get
            {
                if (string.IsNullOrEmpty(this._viewName))
                {
                    this._viewName = string.Empty;
                }
                return this._viewName;
            }
            set
            {
                this._viewName = value;
                OnPropertyChanged(() => ViewName);
            }
        }

        private byte[] _viewPreviewImage;
        public byte[] ViewPreviewImage
        {
            get
            {
                return this._viewPreviewImage;
            }
            set
            {
                this._viewPreviewImage = value;
                OnPropertyChanged(() => ViewPreviewImage);
            }
        }

        GetTaskModel _getTask;
        /// <summary>
        /// Lazily creates a GetTaskModel with a fresh Guid on first read when the test case
        /// supplied none. The setter raises no change notification.
        /// </summary>
        public GetTaskModel GetTask
        {
            get
            {
                if (_getTask == null)
                {
                    _getTask = new GetTaskModel(Guid.NewGuid());
                }
                return this._getTask;
            }

            set { _getTask = value; }
        }

        private ITestCaseModel testcase;
        private string testCaseUniqueKey;
        /// <summary>
        /// Setting a non-null test case copies its name, BI object icon and unique key, and takes
        /// its first GetData task as GetTask. The value is cast to FunctionalTestCaseModel, so any
        /// other ITestCaseModel implementation throws InvalidCastException here. If the test case
        /// has no GetData task, GetTask keeps its previous value. A null value only clears the
        /// field and notifies.
        /// </summary>
        public ITestCaseModel Testcase
        {
            get { return testcase; }
            set
            {
                testcase = value;
                if (value != null)
                {
                    ViewName = value.Name;

                    ViewPreviewImage = ((FunctionalTestCaseModel)value).BiObject.Icon;
                    testCaseUniqueKey = ((FunctionalTestCaseModel)value).UniqueKey;

                    IFunctionalTask selGetTask = ((FunctionalTestCaseModel)value).SelectedTasksCollection.Where(t => t.Type == FunctionalTaskType.GetData).FirstOrDefault();
                    if (selGetTask != null)
                    {
                        if (selGetTask != null)
                        {
                            this.GetTask = (GetTaskModel)selGetTask;
                        }
                    }

                }
                OnPropertyChanged(() => Testcase);
            }
        }

        private DataJob _WorksheetDatajob;
        public DataJob WorksheetDatajob
        {
            get { return _WorksheetDatajob; }
            set
            {
                _WorksheetDatajob = value;
                OnPropertyChanged(() => WorksheetDatajob);
            }
        }

        public TestPlan Test_Plan
        {
            get { return this._testPlan; }
            set
            {
                this._testPlan = value;
            }
        }

        /// <summary>
        /// Lazily created, so callers never read null. OnViewModelLoaded and RefreshModelLoaded
        /// assign a fresh source before loading, and EventsHandler_OnTPClosed cancels the current
        /// one when its test plan closes.
        /// </summary>
        CancellationTokenSource _Task_Canceller;
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                if (this._Task_Canceller == null)
                {
                    this._Task_Canceller = new CancellationTokenSource();
                }
                return this._Task_Canceller;
            }
            set
            {
                this._Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        /// <summary>
        /// Lazily created busy state. Long actions call SetBusyIndicator(true, text) at the start
        /// and SetBusyIndicator(false) in their finally blocks. NavigationAction refuses to run
        /// while IsBusy is set, except in server mode.
        /// </summary>
        IsBusyModel _Is_busyModel;
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (this._Is_busyModel == null)
                {
                    this._Is_busyModel = new IsBusyModel();
                }
                return this._Is_busyModel;
            }
            set
            {
                this._Is_busyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }

        private Visibility _ResultDataview = Visibility.Collapsed;

        public Visibility ResultDataview
        {
            get { return _ResultDataview; }
            set
            {
                _ResultDataview = value;
                OnPropertyChanged(() => ResultDataview);

            }
        }

        DataTable _Source_Data;
        /// <summary>
        /// Lazily creates an empty table named "Table", so GetDataModelFromModelEditor can check
        /// Columns.Count without a null check. Get_Data replaces it with the first table of the
        /// source query result.
        /// </summary>
        public DataTable Source_Data
        {
            get
            {
                if (this._Source_Data == null)
                {
                    this._Source_Data = new DataTable("Table");
                }
                return this._Source_Data;
            }
            set
            {
                this._Source_Data = value;
                OnPropertyChanged(() => Source_Data);
            }
        }

        /// <summary>
        /// Working column list for the current work table. Get_WS_Data, GetDataModelFromModelEditor
        /// and CreateorUpdateTableAction rebuild it from scratch, and Convert_to_Datatable appends
        /// to it. Its Column_Name_Mod values are the names that AssignMapingColumnName gives to
        /// data columns.
        /// </summary>
        MappingColumnCollection ColumnCollection = new MappingColumnCollection();

        private MappingColumn _Selected_Source_Col;
        /// <summary>
        /// When nothing has been picked, the getter falls back to the first entry of
        /// Source_Cols_Mapping without storing it. It returns null when that list is empty.
        /// </summary>
        public MappingColumn Selected_Source_Col
        {
            get
            {
                if (this._Selected_Source_Col == null)
                {
                    if (Source_Cols_Mapping != null && Source_Cols_Mapping.Count > 0)
                    {
                        return Source_Cols_Mapping[0];
                    }
                    return this._Selected_Source_Col;
                }
                else
                {
                    return this._Selected_Source_Col;
                }
            }
            // A non-null selection points the rules editor at that column. It reads the column
            // name and its ORACLE_MAPP_TYPE, hands the job's rule collection to the AddRules
            // control and reloads the rules for Source_tab_Name. DataRulesControl must already be
            // an AddRules: a null control makes the first member access throw, and another control
            // type throws InvalidCastException. The schema name comes from
            // TreeModelData.Instance.SelectedRepository.
            set
            {
                this._Selected_Source_Col = value;

                OnPropertyChanged(() => Selected_Source_Col);
                if (value != null)
                {
                    string colName = Selected_Source_Col.Column_Name;
                    string srcColType = Selected_Source_Col.Column_DataTypes.ORACLE_MAPP_TYPE;
                    var repository = TreeModelData.Instance.SelectedRepository;
                    var arule = (AddRules)this.DataRulesControl;
                    arule.Rule_Collection = WorksheetDatajob.Rule_Collection;
                    arule.UpdateRules(db_model_source, false, Source_tab_Name, colName, srcColType, Table_Columns_List, Test_Plan.Id, repository.SchemaName);
                    arule.LoadRules(Source_tab_Name);
                    arule.ClearData();
                }

            }
        }
        /// <summary>
        /// Backing fields for SelectedTables and SelectedTablesRules. FillTablesInRun refills the
        /// first and replaces the second with an empty collection.
        /// </summary>
        public ObservableCollection<DBModel> _selectedTables = new ObservableCollection<DBModel>();
        public ObservableCollection<DBModel> _selectedTablesRules = new ObservableCollection<DBModel>();
        /// <summary>
        /// Deletes the rules whose IS_SELECTED flag is set, after a confirmation dialog. A null
        /// rule collection or an empty selection shows an alert and returns. Whatever the dialog
        /// answer, it ends by setting IsRulesView to true, which makes the AddRules control reload
        /// its rules.
        /// </summary>
        private void DeleteAction()
        {
            if (WorksheetDatajob.Rule_Collection == null)
            {
                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ("There are no rules to delete.").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                return;
            }
            // This copy is used only to count the selection; the removal below works on the job's
            // collection directly.
            ObservableCollection<DataRulesModel> ToDelete = new ObservableCollection<DataRulesModel>(WorksheetDatajob.Rule_Collection.Where(a => a.IS_SELECTED).ToList());

            if (ToDelete == null || ToDelete.Count == 0)
            {
                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please select rules to delete".ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

                return;
            }
            if (RadWindowConfirmation.Confirm("Are you sure you want to delete selected rule(s)?") == true)
            {

                // Walking from the last index down keeps the indices of entries not yet visited
                // valid while RemoveAt shifts later items. For example, with selected flags [true,
                // false, true] it removes index 2 and then index 0, leaving the single unselected
                // rule.
                for (int i = WorksheetDatajob.Rule_Collection.Count - 1; i >= 0; i--)
                {
                    if (WorksheetDatajob.Rule_Collection[i].IS_SELECTED)
                    {
                        WorksheetDatajob.Rule_Collection.RemoveAt(i);
                    }
                }
            }
            IsRulesView = true;
            OnPropertyChanged(() => WorksheetDatajob.Rule_Collection);
        }

        /// <summary>
        /// The column list shown to the user, which Searchlabel may replace with a filtered copy.
        /// It is lazily created, so the Count checks elsewhere never meet null.
        /// </summary>
        public MappingColumnCollection Source_Cols_Mapping
        {
            get
            {
                if (this._Source_Cols_Mapping == null)
                {
                    this._Source_Cols_Mapping = new MappingColumnCollection();
                }
                return this._Source_Cols_Mapping;
            }
            set
            {
                this._Source_Cols_Mapping = value;
                OnPropertyChanged(() => Source_Cols_Mapping);
            }
        }
        private MappingColumnCollection _Source_Cols_Mapping;

        /// <summary>
        /// Unfiltered column list that Searchlabel filters from. Get_Data writes the backing field
        /// directly, which skips the change notification, while GetDataModelFromModelEditor goes
        /// through this setter.
        /// </summary>
        public MappingColumnCollection Source_Cols_MappingSearchCollection
        {
            get
            {
                if (this._Source_Cols_MappingSearchCollection == null)
                {
                    this._Source_Cols_MappingSearchCollection = new MappingColumnCollection();
                }
                return this._Source_Cols_MappingSearchCollection;
            }
            set
            {
                this._Source_Cols_MappingSearchCollection = value;
                OnPropertyChanged(() => Source_Cols_MappingSearchCollection);
            }
        }
        private MappingColumnCollection _Source_Cols_MappingSearchCollection;

        DelegateCommand _SwitchCommand;
        /// <summary>
        /// Commands are created on first read and cached, so bindings get the same instance each
        /// time; the other command properties follow the same pattern.
        /// </summary>
        public DelegateCommand SwitchCommand
        {
            get
            {
                if (this._SwitchCommand == null)
                {
                    this._SwitchCommand = new DelegateCommand(SwitchRulesAction);
                }
                return this._SwitchCommand;
            }
        }

        DelegateCommand _DeleteCommand;
        public DelegateCommand DeleteCommand
        {
            get
            {
                if (this._DeleteCommand == null)
                {
                    this._DeleteCommand = new DelegateCommand(DeleteAction);
                }
                return this._DeleteCommand;
            }
        }

        /// <summary>
        /// Toggles IsRulesView and sets switchText to the label for the other view. Switching to
        /// true also reloads the rules through the IsRulesView setter; switching to false only
        /// changes the flag.
        /// </summary>
        private void SwitchRulesAction()
        {
            if (IsRulesView == true)
            {
                IsRulesView = false;
                switchText = "Switch to Grid View";
            }
            else
            {
                IsRulesView = true;
                switchText = "Switch to Column View";
            }
        }

        string _Source_tab_Name;
        /// <summary>
        /// Name of the work table that the rules apply to. RefreshModelLoaded and Get_Data take it
        /// from the job, and Get_WS_Data builds it as T_{plan}_{testcase}_{name}. It also holds the
        /// new name that CreateorUpdateTableAction checks with IsPlainIdentifier before renaming.
        /// </summary>
        public string Source_tab_Name
        {
            get
            {
                if (string.IsNullOrEmpty(this._Source_tab_Name))
                {
                    this._Source_tab_Name = string.Empty;
                }
                return this._Source_tab_Name;
            }
            set
            {
                this._Source_tab_Name = value;
                OnPropertyChanged(() => Source_tab_Name);

            }
        }

        DataCompareSettings _settings;
        /// <summary>
        /// Lazily created. The setter also stores the value under ConstantNames.Settings in
        /// CurrentStep_Mapping's parameters. Assigning it before CurrentStep_Mapping is set
        /// therefore throws a NullReferenceException.
        /// </summary>
        public DataCompareSettings Settings
        {
            get
            {
                if (this._settings == null)
                {
                    this._settings = new DataCompareSettings();
                }
                return this._settings;
            }
            set
            {
                this._settings = value;
                this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, value);
                OnPropertyChanged(() => Settings);

            }
        }

        DataCompareModel _DataCompare_Model;
        /// <summary>
        /// Lazily created, so Dispose(bool) and the navigation paths always get an instance. Its
        /// TestCaseId is also used as the AddRules model Id and in the local SQLite file name.
        /// </summary>
        public DataCompareModel DataCompare_Model
        {
            get
            {
                if (this._DataCompare_Model == null)
                {
                    this._DataCompare_Model = new DataCompareModel();
                }

                return this._DataCompare_Model;
            }
            set
            {
                this._DataCompare_Model = value;
                OnPropertyChanged(() => DataCompare_Model);

            }
        }

        private List<ColumnNamesData> _ColumnsList;
        /// <summary>
        /// Assigning a non-empty list preselects its first entry as SelectedColumnRunHistory by
        /// writing the backing field, so that selection raises no change notification.
        /// </summary>
        public List<ColumnNamesData> ColumnsList
        {
            get
            {
                if (_ColumnsList == null)
                {
                    _ColumnsList = new List<ColumnNamesData>();
                }
                return _ColumnsList;
            }
            set
            {
                _ColumnsList = value;
                OnPropertyChanged("ColumnsList");
                if (_ColumnsList != null && _ColumnsList.Count > 0)
                    _selectedColumnRunHistory = _ColumnsList.ElementAt(0);
            }
        }

        ColumnNamesData _selectedColumnRunHistory;
        public ColumnNamesData SelectedColumnRunHistory
        {
            get
            {
                return _selectedColumnRunHistory;
            }
            set
            {
                this._selectedColumnRunHistory = value;
            }
        }

        private bool _isRulesView;
        /// <summary>
        /// Setting true calls LoadRules on the AddRules control for Source_tab_Name, so
        /// DataRulesControl must already hold an AddRules. Setting false only stores the flag. Both
        /// cases notify.
        /// </summary>
        public bool IsRulesView
        {
            get
            {
                return _isRulesView;
            }
            set
            {
                this._isRulesView = value;
                if (value)
                {
                    ((AddRules)DataRulesControl).LoadRules(Source_tab_Name);
                }
                OnPropertyChanged("IsRulesView");
            }
        }

        /// <summary>
        /// Runs SQL against db_model_source.Repository, after registering it with DBManager and
        /// looking it up by Display_name. On success it returns the first table of the result set.
        /// On any error the exception is logged and shown in an alert, and an empty DataTable comes
        /// back. Callers never get null, but they can't tell a failure from an empty result.
        /// </summary>
        public DataTable ExceuteQuery(string sql)
        {
            DataTable dtSource = new DataTable();
            try
            {
                var objDs = new DataSet();
                DBManager.AddDatabase(this.db_model_source.Repository);
                var sourceDatabase = DBManager.Databases[this.db_model_source.Repository.Display_name];

                objDs = DB.CreateDataSet(sourceDatabase, sql, "Table");
                dtSource = objDs.Tables[0];
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = (ex.Message).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

            }
            return dtSource;
        }

        private string _switchText;
        /// <summary>
        /// Button label for the view toggle. Until SwitchRulesAction first sets it, the getter
        /// reports "Switch to Grid View", which matches IsRulesView starting as false.
        /// </summary>
        public string switchText
        {
            get
            {
                if (_switchText == null)
                    return "Switch to Grid View";
                else
                    return _switchText;
            }
            set
            {
                this._switchText = value;
                OnPropertyChanged("switchText");
            }
        }


        private DataRulesModelCollection _Rule_Collection;
        /// <summary>
        /// View model's copy of the rules. CreateorUpdateTableAction and Rules_Changed assign it
        /// alongside WorksheetDatajob.Rule_Collection from the same source.
        /// </summary>
        public DataRulesModelCollection Rule_Collection
        {
            get
            {
                if (this._Rule_Collection == null)
                {
                    this._Rule_Collection = new DataRulesModelCollection();
                }
                return this._Rule_Collection;
            }
            set
            {
                this._Rule_Collection = value;
                OnPropertyChanged(() => Rule_Collection);
            }
        }

        private DelegateCommand<string> _navigationCommand;
        public DelegateCommand<string> NavigationCommand
        {
            get
            {
                if (this._navigationCommand == null)
                {
                    this._navigationCommand = new DelegateCommand<string>(NavigationAction);
                }
                return this._navigationCommand;
            }
        }

        /// <summary>
        /// Points the rules editor at the clicked column; a null param does nothing. Any other
        /// non-MappingColumn value makes the as-cast yield null, and the member access then throws,
        /// which is logged and shown as an alert. On first use it fills db_model_source, builds the
        /// AddRules control and marks it workshemaRun. Later calls reuse the existing AddRules, and
        /// a DataRulesControl of another type is left untouched. The schema name comes from
        /// CurrentWorkschema.
        /// </summary>
        public async void ColClickCommandAction(object param)
        {

            try
            {
                string srcColName, srcColType;
                if (param != null)
                {

                    srcColName = (param as MappingColumn).Column_Name;
                    var repository = TreeModelData.Instance.CurrentWorkschema;
                    srcColType = (param as MappingColumn).Column_DataTypes.ORACLE_MAPP_TYPE;

                    if (DataRulesControl == null)
                    {
                        // The control is built from db_model_source, so the model XML and Id must
                        // be filled from the job and DataCompare_Model before construction.
                        db_model_source.DataModelXml = WorksheetDatajob.Source_Model_Xml;

                        db_model_source.Id = DataCompare_Model.TestCaseId;
                        DataRulesControl = new AddRules(db_model_source, new List<string>(), Source_tab_Name, srcColName, srcColType, Table_Columns_List, repository.SchemaName, false, 0, Test_Plan.Id, 0, "");
                        ((AddRules)DataRulesControl).Rule_Collection = WorksheetDatajob.Rule_Collection;
                        ((AddRules)DataRulesControl).workshemaRun = true;
                        ((AddRules)DataRulesControl).UpdateRules(db_model_source, false, Source_tab_Name, srcColName, srcColType, Table_Columns_List, Test_Plan.Id, repository.SchemaName);
                        ((AddRules)DataRulesControl).LoadRules(Source_tab_Name);
                        ((AddRules)DataRulesControl).ClearData();
                    }
                    else if (DataRulesControl is AddRules)
                    {
                        // Re-targets the existing editor: it hands over the job's rules, updates
                        // the column and its type, reloads the rules for the table and calls
                        // ClearData. Selected_Source_Col runs the same four steps.
                        var arule = (AddRules)DataRulesControl;
                        arule.Rule_Collection = WorksheetDatajob.Rule_Collection;
                        arule.UpdateRules(db_model_source, false, Source_tab_Name, srcColName, srcColType, Table_Columns_List, Test_Plan.Id, repository.SchemaName);
                        arule.LoadRules(Source_tab_Name);
                        arule.ClearData();
                    }



                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = (ex.Message).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

            }

        }

        private DelegateCommand _closeCommand;
        public DelegateCommand CloseCommand
        {
            get
            {
                if (this._closeCommand == null)
                {
                    this._closeCommand = new DelegateCommand(CloseAction);
                }
                return this._closeCommand;
            }
        }
        /// <summary>
        /// Unless running in server mode, raises the DC test case save event with the test plan and
        /// DataCompare_Model. It always clears the busy indicator afterwards, and exceptions are
        /// only logged.
        /// </summary>
        private async void CloseAction()
        {
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                {
                    return;
                }
                EventsHandler.RaiseOnDCTCSave(this.Test_Plan, new CommonEventArgs { Data = this.DataCompare_Model });

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private bool _isRun;
        public bool IsRun
        {
            get { return this._isRun; }
            set
            {
                this._isRun = value;
                OnPropertyChanged(() => IsRun);
            }
        }

        private Telerik.Windows.Controls.DelegateCommand _CreateorUpdateTableCommand;
        public Telerik.Windows.Controls.DelegateCommand CreateorUpdateTableCommand
        {
            get
            {
                if (this._CreateorUpdateTableCommand == null)
                {
                    this._CreateorUpdateTableCommand = new Telerik.Windows.Controls.DelegateCommand(CreateorUpdateTableAction);
                }
                return this._CreateorUpdateTableCommand;
            }
        }

        /// <summary>
        /// Runs a DDL statement against Oracle, SQL Server or PostgreSQL work schemas only. It
        /// returns true when the driver reports -1 rows, as a DDL statement does, and false for
        /// other counts, other database types and any exception.
        /// </summary>
        private bool CreateTable(string srctable_ddl, WorkschemaModel repository)
        {
            bool status = false;
            try
            {

                if (repository.DBType == SupportedDBType.Oracle || repository.DBType == SupportedDBType.SqlServer || repository.DBType == SupportedDBType.PostgreSql)
                {
                    // The schema is registered with DBManager and then looked up by Display_name,
                    // the same two-step pattern used wherever a database handle is needed here.
                    DBManager.AddDatabase(repository);
                    var db = DBManager.Databases[repository.Display_name];

                    var v = DB.ExecuteNonQuery(db, srctable_ddl);
                    if (v == -1)
                    {
                        status = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Unable to create table" + srctable_ddl);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Renames the job's work table to Source_tab_Name and rebuilds everything derived from it.
        /// The name must be non-empty and pass IsPlainIdentifier, and the existence check below
        /// must find no table with that name. After the rename the job's rules start empty, the
        /// columns and the select query are rebuilt, and Load_Rules_Part runs in rename mode. A new
        /// AddRules control is then created for the first column.
        /// </summary>
        private async void CreateorUpdateTableAction(object obj)
        {
            try
            {
                if (string.IsNullOrEmpty(this.Source_tab_Name))
                {
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ("Please enter table name").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

                    return;
                }
                if (!IsPlainIdentifier(this.Source_tab_Name))
                {
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ("Please enter a valid table name").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

                    return;
                }
                var repository = TreeModelData.Instance.CurrentWorkschema;
                DBManager.AddDatabase(repository);
                var db = DBManager.Databases[repository.Display_name];
                var pf = DB.GetFactory(db.ConnectionStringBuilder);
                // The connection comes from the provider factory of the current work schema's
                // database. It is opened inside the inner try and carries the ALTER TABLE.
                var conn = pf.CreateConnection();

                conn.ConnectionString = db.ConnectionStringBuilder.ConnectionString;

                string strSql = string.Empty;
                // Single quotes are doubled for the string literals in the existence query.
                // IsPlainIdentifier has already rejected any quote, so this only matters if that
                // check changes.
                string tableName = this.Source_tab_Name.Replace("'", "''");
                switch (repository.DBType_Connection)
                {
                    case SupportedDBType_Connection.Oracle:
                        // Oracle: the owner is the schema name, or the connection's display name
                        // when no schema is set, upper-cased for the ALL_TABLES lookup.
                        string owner = string.IsNullOrEmpty(repository.SchemaName) ? repository.Display_name.ToUpper() : repository.SchemaName.ToUpper();
                        strSql = $@"SELECT * FROM ALL_TABLES WHERE (TABLE_NAME='{tableName}') AND OWNER ='{owner}'";
                        break;
                    case SupportedDBType_Connection.PostgreSql:
                        // PostgreSQL: the schema uses the same fallback and is compared against
                        // UPPER(TABLE_SCHEMA), so the schema match ignores case while TABLE_NAME
                        // is matched exactly as written.
                        string schemaName = !string.IsNullOrEmpty(repository.SchemaName) ? repository.SchemaName.ToUpper() : repository.Display_name.ToUpper();
                        strSql = $@"SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_NAME='{tableName}') AND UPPER(TABLE_SCHEMA) ='{schemaName}'";
                        break;
                }

                try
                {
                    conn.Open();
                    var dsTables = DB.CreateDataSet(db, strSql, "Test");

                    // Any row means the name is taken. The rename is abandoned with an alert, and
                    // nothing in the job changes.
                    if (dsTables.Tables[0].Rows.Count > 0)
                    {
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ("Table with same name already exists.").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

                        return;
                    }

                    // The existing work table is renamed to the typed name. The job is pointed at
                    // the new name only after the DDL runs without error.
                    string ddl = "Alter Table " + this.WorksheetDatajob.Source_Table_Name + " RENAME TO  " + this.Source_tab_Name + "";
                    // DB.ExecuteNonQuery swallows errors, so the DDL runs on the open connection.
                    using (var command = conn.CreateCommand())
                    {
                        command.CommandText = ddl;
                        // Uses the database's configured CommandTimeout, so the rename runs under
                        // the same time limit as other commands on that database.
                        command.CommandTimeout = db.CommandTimeout;
                        command.ExecuteNonQuery();
                    }
                    // Reached only when ExecuteNonQuery did not throw. From here on the job is
                    // bound to the new name and its rule collection starts empty.
                    this.WorksheetDatajob.Source_Table_Name = this.Source_tab_Name;
                    this.Rule_Collection = new DataRulesModelCollection();
                    this.WorksheetDatajob.Rule_Collection = this.Rule_Collection;

                    // Rebuilds the column list from the job's data table. Each display name comes
                    // from GetUpdatedColumn. If another entry already uses that name (ignoring
                    // case), the name is cut to 23 characters, underscores are trimmed from both
                    // ends and "_" plus the current count is appended. For example, if the third
                    // column maps to "AMOUNT" and that is taken, it becomes "AMOUNT_2". If
                    // GetUpdatedColumn throws, the raw column name is used.
                    ColumnCollection = new MappingColumnCollection();
                    foreach (DataColumn dc in this.WorksheetDatajob.Source_DataTable.Columns)
                    {

                        col = new Model.MappingColumn();
                        col.Column_Name = dc.ColumnName;
                        try
                        {
                            string colName = col.GetUpdatedColumn(dc.ColumnName, this.WorksheetDatajob.Source_DataTable.Columns.Cast<DataColumn>().ToList().Select(r => r.ColumnName).ToList());
                            if (ColumnCollection.Where(r => r.Column_Name_Mod.ToUpper() == colName.ToUpper()).FirstOrDefault() == null)
                            {
                                col.Column_Name_Mod = colName;
                            }
                            else
                            {
                                if (colName.Length > 23)
                                {
                                    colName = colName.Substring(0, 23).Trim('_');
                                }
                                col.Column_Name_Mod = colName + "_" + ColumnCollection.Count;
                            }
                        }
                        catch (Exception)
                        {
                            col.Column_Name_Mod = dc.ColumnName;
                        }
                        MAPPING_TYPECollection cdtypes = col.Column_DataTypeCollection;
                        MAPPING_TYPE cstype = cdtypes.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                        // Every column in this list is stored as STRING with format NONE, whatever
                        // its DataType.
                        col.DataType = "STRING";

                        col.Column_Format = "NONE";
                        ColumnCollection.Add(col);
                    }


                    // The items CreateMainTable returns are joined into a quoted select list; for
                    // example, ["A","B"] on table T1 gives ` Select "A","B" from T1`.
                    var query = DataCompareLib.Instance.CreateMainTable(this.WorksheetDatajob, ColumnCollection, Source_tab_Name, this.Test_Plan.Id, this.Testcase.Id);
                    this.WorksheetDatajob.Source_Query_Builder = " Select \"" + string.Join("\",\"", query) + "\" from " + this.Source_tab_Name;

                    // With isrename true, Load_Rules_Part skips Get_Data and drops the old
                    // AddRules control, so the ColClickCommandAction call below builds a new one
                    // against the renamed table.
                    await Load_Rules_Part(false, true);
                    // IsRun picks the tab as the load methods do: 2 builds the run control, and 1
                    // also refreshes the Has_Rule flags.
                    if (this.IsRun == true)
                    {
                        this.TabSelectedIndex = 2;
                    }
                    else
                    {
                        this.TabSelectedIndex = 1;
                        Load_Icon_For_Rule_Column();
                    }
                    if (this.Source_Cols_Mapping != null && this.Source_Cols_Mapping.Count() > 0)
                    {
                        ColClickCommandAction(this.Source_Cols_Mapping[0]);
                    }

                }
                catch (Exception ex)
                {
                    // Failures in this block, including a rejected ALTER TABLE, are logged at Info
                    // level with no alert. The outer catch only sees errors raised before the
                    // inner try, such as failures while building the connection.
                    Logger4Net.Write(LogLevel.Info, ex.Message);
                }

            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);

                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = (ex.Message).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

            }
        }

        /// <summary>
        /// Accepts only letters, digits, '_', '$' and '#'; char.IsLetterOrDigit also accepts
        /// non-ASCII letters. An empty string would pass, because All is true on an empty sequence,
        /// but the caller's empty check runs first.
        /// </summary>
        private static bool IsPlainIdentifier(string name)
        {
            return name.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#');
        }

        /// <summary>
        /// Scratch field for the column being built in the column loops; each loop assigns a new
        /// MappingColumn to it before use.
        /// </summary>
        MappingColumn col;
        private BrowserProperties browserProp;
        public ModelEditorForm dataModel;

        /// <summary>
        /// Subscribes to the static EventsHandler events and to AddRules.Rules_Changed. These
        /// subscriptions keep a reference to this instance until UnInitializeData runs, which
        /// happens only when its test plan closes in EventsHandler_OnTPClosed.
        /// </summary>
        public Rules_validation_ViewModel()
        {
            InitializeData();
            AddRules.Rules_Changed += Rules_Changed;
        }

        /// <summary>
        /// Copies the edited rules back into the job and this view model. It first reads this
        /// instance's AddRules control and falls back to the sender when that fails, for example on
        /// a null or non-AddRules control. Because the event is static, every live view model
        /// receives changes from any AddRules, and the first branch reads its own control rather
        /// than the sender. The Has_Rule flags are refreshed afterwards.
        /// </summary>
        public void Rules_Changed(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    this.WorksheetDatajob.Rule_Collection = ((AddRules)DataRulesControl).Rule_Collection;
                    this.Rule_Collection = ((AddRules)DataRulesControl).Rule_Collection;
                }
                catch (Exception)
                {
                    try
                    {
                        this.WorksheetDatajob.Rule_Collection = ((AddRules)sender).Rule_Collection;
                        this.Rule_Collection = ((AddRules)sender).Rule_Collection;
                    }
                    catch (Exception) { }
                }

                Load_Icon_For_Rule_Column();

            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);

                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = (ex.Message).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

            }

        }

        private void InitializeData()
        {
            EventsHandler.OnChanged += EventsHandler_OnChanged;
            EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
            EventsHandler.OnDCSave += EventsHandler_OnDCSave;
        }
        /// <summary>
        /// Removes all four subscriptions made by the constructor and InitializeData.
        /// </summary>
        private void UnInitializeData()
        {
            EventsHandler.OnChanged -= EventsHandler_OnChanged;
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            EventsHandler.OnDCSave -= EventsHandler_OnDCSave;
            AddRules.Rules_Changed -= Rules_Changed;
        }

        private bool VerifyCancellationToken()
        {
            bool isCancelled = false;
            if (Task_Canceller != null)
            {
                return Task_Canceller.IsCancellationRequested;
            }
            return isCancelled;
        }

        /// <summary>
        /// Turns report bytes into a DataTable whose columns carry their mapping names, and records
        /// the column mapping on the job. The row limit is Settings.DisplayRowsCount, or the
        /// MaxRowsCount config value when that is zero or less; an unparsable config value leaves
        /// the limit at 0. Null or empty input returns an empty table. On any error the exception
        /// is shown in an alert and the table built so far is returned.
        /// </summary>
        private DataTable Convert_to_Datatable(byte[] report_data)
        {
            DataTable DT = new DataTable();
            int maxRowCount = this.Settings.DisplayRowsCount;
            if (maxRowCount <= 0)
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowCount);
            }
            try
            {

                if (report_data != null && report_data.Length > 0)
                {
                    // The bytes are written to a new GUID-named .csv file under the application's
                    // TEMP folder and read back before parsing. The folder is created on demand,
                    // and the file is left in place.
                    string temppath = System.IO.Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "TEMP");
                    string tmpfile = System.IO.Path.Combine(temppath, Guid.NewGuid().ToString() + ".csv");

                    if (!System.IO.File.Exists(tmpfile))
                    {
                        if (!System.IO.Directory.Exists(temppath))
                        {
                            System.IO.Directory.CreateDirectory(temppath);
                        }
                        using (System.IO.FileStream fs = new System.IO.FileStream(tmpfile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            fs.Write(report_data, 0, report_data.Length);
                            fs.Close();
                        }

                        report_data = System.IO.File.ReadAllBytes(tmpfile);
                    }
                    // The limit worked out above is passed to ReadToDataTable together with the
                    // .csv extension.
                    DT = ByteDataHelper.ReadToDataTable(report_data, maxRowCount, true, false, ".csv");

                    StringBuilder sb = new StringBuilder("");

                    // Get the columns names
                    IEnumerable<string> columnNamesCsv = from column in DT.Columns.Cast<DataColumn>()
                                                         select "\"" + column.ColumnName
                                                             .ToString()
                                                             .Replace("\"", "\"\"") + "\"";
                    bool b = true;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out b);
                    if (b == true)
                    {
                        columnNamesCsv = columnNamesCsv.Select(r => r.Replace(',', '_'));
                    }

                    if (columnNamesCsv.Count() > 0)
                    {
                        sb.AppendLine(string.Join(",", columnNamesCsv));

                        int rowcount = 0;
                        foreach (DataRow row in DT.Rows)
                        {
                            IEnumerable<String> fieldsCsv = from field in row.ItemArray
                                                            select "\"" + field
                                                                .ToString()
                                                                .Replace("\"", "\"\"") + "\"";
                            sb.AppendLine(string.Join(",", fieldsCsv));
                            rowcount = rowcount + 1;
                            if (rowcount >= maxRowCount)
                            {
                                break;
                            }

                        }
                    }

                    report_data = Encoding.UTF8.GetBytes(sb.ToString());
                    if (DT != null)
                    {
                        // Names are trimmed first, so the mapping entries and the lookup in
                        // AssignMapingColumnName both compare trimmed names.
                        foreach (DataColumn dc in DT.Columns)
                        {
                            dc.ColumnName = dc.ColumnName.Trim();
                        }

                        // Appends to ColumnCollection with the same de-duplication as
                        // CreateorUpdateTableAction: a display name already in use (ignoring case)
                        // is cut to 23 characters, trimmed of underscores and suffixed with the
                        // current count. Callers reset ColumnCollection first, as Get_WS_Data
                        // does; otherwise earlier entries count as taken.
                        foreach (DataColumn dc in DT.Columns)
                        {
                            col = new Model.MappingColumn();
                            col.Column_Name = dc.ColumnName;
                            try
                            {

                                string colName = col.GetUpdatedColumn(dc.ColumnName, DT.Columns.Cast<DataColumn>().ToList().Select(r => r.ColumnName).ToList());
                                if (ColumnCollection.Where(r => r.Column_Name_Mod.ToUpper() == colName.ToUpper()).FirstOrDefault() == null)
                                {
                                    col.Column_Name_Mod = colName;
                                }
                                else
                                {
                                    if (colName.Length > 23)
                                    {
                                        colName = colName.Substring(0, 23).Trim('_');
                                    }
                                    col.Column_Name_Mod = colName + "_" + ColumnCollection.Count;
                                }
                            }
                            catch (Exception ex)
                            {
                                col.Column_Name_Mod = dc.ColumnName;

                                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = (ex.Message).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

                            }

                            MAPPING_TYPECollection cdtypes = col.Column_DataTypeCollection;
                            MAPPING_TYPE cstype = cdtypes.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                            col.DataType = "STRING";
                            col.Column_Format = "NONE";
                            ColumnCollection.Add(col);
                        }
                        // When the job has a saved mapping, the two lists are merged on the UI
                        // dispatcher. New entries are added to the old list, then old entries
                        // missing from the new list are removed, matching on trimmed Column_Name
                        // and Column_Name_Mod. For example, old {A, B} and new {B, C} give {B, C},
                        // keeping the old B instance. The result goes to Columns_Main as XML and
                        // to ColumnMapping_Col.
                        if (!string.IsNullOrEmpty(WorksheetDatajob.Columns_Main))
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                MappingColumnCollection ColumnCollection_old = XmlHelper.Deserialize<MappingColumnCollection>(this.WorksheetDatajob.Columns_Main);
                                foreach (MappingColumn mc in ColumnCollection)
                                {
                                    if (ColumnCollection_old.Where(r => r.Column_Name.Trim() == mc.Column_Name.Trim() && r.Column_Name_Mod.Trim() == mc.Column_Name_Mod.Trim()).FirstOrDefault() == null)
                                    {
                                        ColumnCollection_old.Add(mc);
                                    }
                                }
                                // Removal walks a copy, so ColumnCollection_old can be changed
                                // during the loop.
                                MappingColumnCollection ccCopy = new MappingColumnCollection(ColumnCollection_old);

                                foreach (MappingColumn mc in ccCopy)
                                {
                                    if (ColumnCollection.Where(r => r.Column_Name.Trim() == mc.Column_Name.Trim() && r.Column_Name_Mod.Trim() == mc.Column_Name_Mod.Trim()).FirstOrDefault() == null)
                                    {
                                        ColumnCollection_old.Remove(mc);
                                    }
                                }
                                string X2String = XmlHelper.Serialize(ColumnCollection_old);
                                this.WorksheetDatajob.Columns_Main = X2String;
                                this.WorksheetDatajob.ColumnMapping_Col = ColumnCollection_old;
                            });

                        }
                        else
                        {
                            // With no saved mapping, the new list is stored as it is.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                string X1String = XmlHelper.Serialize(ColumnCollection);
                                this.WorksheetDatajob.Columns_Main = X1String;
                                this.WorksheetDatajob.ColumnMapping_Col = ColumnCollection;
                            });

                        }

                        // The rows are imported into a clone whose columns are then renamed to
                        // their Column_Name_Mod values; DT keeps its own column names.
                        DataTable d1 = DT.Clone();
                        foreach (DataRow dr in DT.Rows)
                        {
                            d1.ImportRow(dr);
                        }

                        List<DataColumn> Header_Columns1 = d1.Columns.Cast<DataColumn>().ToList();
                        Header_Columns1.ForEach(r => AssignMapingColumnName(r));

                        return d1;
                    }
                }
            }
            catch (Exception e1)
            {
                Logger4Net.WriteException(e1);
                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = (e1.Message).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

            }
            return DT;
        }

        /// <summary>
        /// Fetches a worksheet's full data through the BI connection in a browser session and turns
        /// it into the job's work table. Browser type and timeout come from config; an unknown
        /// browser name makes Enum.Parse throw, which ends in an alert. The result is looked up
        /// under the URL-decoded worksheet name plus "_fulldata", so "Sales%20Q1" is read from
        /// "Sales Q1_fulldata". A missing key leaves the job untouched.
        /// </summary>
        private async void Get_WS_Data()
        {
            try
            {
                var seleniumbrowsertype = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                Browser bs = Browser.Chrome;
                bs = (Browser)Enum.Parse(typeof(Browser), seleniumbrowsertype);
                int timeout = 0;
                // A missing or unparsable timeout leaves 0.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeout);

                this.ExecuteTask();
                FunctionalTestCaseModel functionalTC = this.Testcase as FunctionalTestCaseModel;
                TableauDataService _tableauService = new TableauDataService();
                TableauObject tableauObj = functionalTC.BiObject as TableauObject;
                var biModel = (BIModel)functionalTC.BIConnection.Clone();
                this.browserProp = new BrowserProperties(testCaseUniqueKey, bs, timeout, functionalTC.BIConnection.Mapping);

                browserProp.Width = this.Properties.BrowserWidth;
                browserProp.Height = this.Properties.BrowserHeight;

                biModel.tableau_content_url = tableauObj.Path;
                var steps = _tableauService.GetWorksheet_Data_VizSteps(biModel, WorksheetDatajob.Name, false, "fulldata");
                var value = _tableauService.ExecuteSeleniumSteps(biModel, browserProp, steps);

                var buffer = value as Dictionary<string, object>;
                if (buffer.ContainsKey(HttpUtility.UrlDecode(this.WorksheetDatajob.Name) + "_fulldata"))
                {
                    dynamic result = buffer[HttpUtility.UrlDecode(this.WorksheetDatajob.Name) + "_fulldata"];
                    // Each entry is serialized to JSON, and an empty array "[]" becomes an empty
                    // string. Only the last entry's bytes remain in report_data. An entry whose
                    // cast fails is skipped.
                    foreach (var res in result)
                    {
                        var reportRes = res;
                        try
                        {
                            var keyvaluepair = (KeyValuePair<string, object>)reportRes;
                            var tabledatajson = JsonConvert.SerializeObject(keyvaluepair.Value, Newtonsoft.Json.Formatting.None);
                            if (tabledatajson.Trim() == "[]")
                            {
                                tabledatajson = string.Empty;
                            }
                            report_data = Encoding.UTF8.GetBytes(tabledatajson);

                        }
                        catch (Exception)
                        {
                        }
                    }

                    this.ColumnCollection = new MappingColumnCollection();
                    var dataTable = Convert_to_Datatable(report_data);
                    // The table name is T_{plan id}_{test case id}_{worksheet name with spaces as
                    // underscores}; for plan 5, test case 12 and worksheet "Sales Q1" it is
                    // T_5_12_Sales_Q1.
                    Source_tab_Name = string.Format("T_{0}_{1}_{2}", Test_Plan.Id, Testcase.Id, WorksheetDatajob.Name.Replace(" ", "_"));
                    this.WorksheetDatajob.Source_DataTable = dataTable;
                    this.WorksheetDatajob.Source_Table_Name = Source_tab_Name;

                    var query = DataCompareLib.Instance.CreateMainTable(this.WorksheetDatajob, ColumnCollection, Source_tab_Name, this.Test_Plan.Id, this.Testcase.Id);
                    this.WorksheetDatajob.Source_Query_Builder = " Select \"" + string.Join("\",\"", query) + "\" from " + Source_tab_Name;


                }

            }
            catch (Exception e1)
            {

                Logger4Net.WriteException(e1);
                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = (e1.Message).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

            }
        }

        /// <summary>
        /// Renames the column to the Column_Name_Mod of the first mapping entry whose Column_Name
        /// matches exactly, with case counted. Columns without an entry keep their name.
        /// </summary>
        private void AssignMapingColumnName(DataColumn c)
        {
            c.ColumnName = ColumnCollection.Where(y => y.Column_Name == c.ColumnName).FirstOrDefault() != null ? ColumnCollection.Where(y => y.Column_Name == c.ColumnName).FirstOrDefault().Column_Name_Mod : c.ColumnName;
        }

        public void DisposeViewModel()
        {
            Dispose();
        }

        /// <summary>
        /// Handles a close request for this view model's test plan only, and sets e.Close to true
        /// unless the plan has unsaved data. For a close of this plan alone, a confirm dialog's
        /// Closed callback sets e.Close and Has_UnsavedData from the answer. When the whole
        /// application is closing, it refuses and flags HasUnsavedData. If e.Close is still true,
        /// it cancels Task_Canceller, unsubscribes every event and disposes.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                var item = (TestPlan)e.Data;
                if (item.Id == Test_Plan.Id)
                {
                    e.Close = true;
                    if (Test_Plan.Has_UnsavedData)
                    {
                        if (!e.isApplicationClose)
                        {
                            DialogParameters param = new DialogParameters
                            {
                                Owner = Application.Current.MainWindow,
                                DialogStartupLocation = WindowStartupLocation.CenterOwner,
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV383").ToString(),
                                Closed = (object s, WindowClosedEventArgs args) =>
                                {
                                    bool? isApply = args.DialogResult;
                                    if (isApply == true && isApply != null)
                                    {
                                        e.Close = true;
                                        Test_Plan.Has_UnsavedData = false;
                                    }
                                    else
                                    {
                                        e.Close = false;
                                        Test_Plan.Has_UnsavedData = true;
                                    }
                                },
                            };
                            RadWindow.Confirm(param);
                        }
                        else
                        {
                            Test_Plan.Has_UnsavedData = true;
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

        /// <summary>
        /// Dispose entry point: releases managed resources through Dispose(true) and suppresses
        /// finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// DataCompare_Model is disposed only on the first call with disposing true, and its getter
        /// creates one if none exists. _disposed is set and base.Dispose is called on every call,
        /// so repeated calls reach the base class each time.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Call ViewModelBase dispose methos
                    DataCompare_Model.Dispose();
                }
            }
            _disposed = true;
            base.Dispose(disposing);
        }

        bool _disposed;
        /// <summary>
        /// Any OnChanged event clears the busy indicator. The finally block runs even after the
        /// early returns for a TestPlanLoad with an empty or different plan name. The plan name
        /// comparison ignores case.
        /// </summary>
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            try
            {
                if (e.TypeId == EventArgType.TestPlanLoad)
                {
                    if (string.IsNullOrEmpty(e.Name))
                    {
                        return;
                    }
                    if (!this.Test_Plan.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return;
                    }

                }
                else
                {
                    this.Is_BusyModel.SetBusyIndicator(false);

                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// sender must be a TestPlan; the cast sits outside the try, so any other sender throws
        /// from this handler. For this instance's plan it clears the busy indicator, in server mode
        /// too.
        /// </summary>
        private void EventsHandler_OnDCSave(object sender, CommonEventArgs e)
        {
            if (((TestPlan)sender).Id == Test_Plan.Id)
            {
                try
                {
                    if (GlobalSharedData.Instance.IsServer)
                    {
                        return;
                    }

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    this.Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }

        /// <summary>
        /// Handles the step navigation buttons and refuses to run while busy, except in server
        /// mode. "Back" targets REPORT and "Back_Validation" targets QUERY. "Next" stores the
        /// settings text and test plan and runs SaveAction("Validation") on a worker thread. All
        /// three store DataCompare_Model. For any value, including null, it then builds a RULES
        /// step carrying the job, ReadOnly true and the test case, makes it CurrentStep and
        /// publishes CurrentStep_Mapping. Errors are logged, and the busy indicator is always
        /// cleared.
        /// </summary>
        public async void NavigationAction(object item)
        {
            ConfigurationHelper.SetCultureSettings();
            if (this.Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                return;
            }
            try
            {
                this.Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                if (item != null)
                {
                    if (item.ToString().Equals("Back"))
                    {
                        this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, this.DataCompare_Model);
                        this.CurrentStep_Mapping.NavigateToName = "REPORT";
                    }
                    else if (item.ToString().Equals("Back_Validation"))
                    {
                        this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, this.DataCompare_Model);
                        this.CurrentStep_Mapping.NavigateToName = "QUERY";
                    }
                    else if (item.ToString().Equals("Next"))
                    {
                        this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, this.DataCompare_Model);
                        // The settings are turned into text with ToString before the plan is
                        // passed on.
                        this.Test_Plan.Settings = this.Settings.ToString();
                        this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, this.Test_Plan);
                        this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, this.DataCompare_Model);
                        await Task.Run(() => this.SaveAction("Validation"));
                    }
                }

                ProgressBarItem step5 = null;
                step5 = new ProgressBarItem()
                {
                    Id = 1,
                    Text = "RULES",
                };
                if (step5 != null)
                {

                    step5.Parameters.SetParameterValue("Job", this.WorksheetDatajob);

                    step5.Parameters.SetParameterValue("ReadOnly", true);
                    step5.Parameters.SetParameterValue(ConstantNames.TestCase, this.Testcase);
                }
                CurrentStep = step5;
                EventAggManager.Publish(CurrentStep_Mapping, ApplicationEventAggregator.Instance.EventAggregator);


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }
        private DelegateCommand<string> _SaveRulesToTestPlanCommand;
        public DelegateCommand<string> SaveRulesToTestPlanCommand
        {
            get
            {
                if (this._SaveRulesToTestPlanCommand == null)
                {
                    this._SaveRulesToTestPlanCommand = new DelegateCommand<string>(SaveRulesToTestPlanAction);
                }
                return this._SaveRulesToTestPlanCommand;
            }
        }

        /// <summary>
        /// Raises the test case save event for the plan, passing the test case Id in the Plan field
        /// and an empty Name. A null Testcase throws, which ends in the alert below.
        /// </summary>
        private void SaveRulesToTestPlanAction(string obj)
        {
            try
            {

                EventsHandler.RaiseOnFTTestCaseSave(this.Test_Plan, new CommonEventArgs() { Name = "", Plan = this.Testcase.Id });

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = (ex.Message).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

            }
        }

        private DelegateCommand<string> _saveCommand;
        public DelegateCommand<string> SaveCommand
        {
            get
            {
                if (this._saveCommand == null)
                {
                    this._saveCommand = new DelegateCommand<string>(SaveAction);
                }
                return this._saveCommand;
            }
        }
        /// <summary>
        /// Checks that the query builders are filled. With no type, both the source and target
        /// queries are required; with a type such as "Validation", only the source query is. Server
        /// mode returns at once. A missing query shows an alert. entryResult stays true, so the
        /// finally block always clears the busy indicator.
        /// </summary>
        private async void SaveAction(string type = "")
        {
            var entryResult = true;
            try
            {

                if (GlobalSharedData.Instance.IsServer)
                {
                    return;
                }
                Logger4Net.Write(LogLevel.Debug, "Save selected pages on save action.");
                this.Is_BusyModel.SetBusyIndicator(true, "Saving pages on save action.. Please wait...");
                if (string.IsNullOrEmpty(type))
                {
                    if (string.IsNullOrEmpty(DataCompare_Model.Source_Query_Builder) || string.IsNullOrEmpty(DataCompare_Model.Target_Query_Builder))
                    {
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV432").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

                        return;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(DataCompare_Model.Source_Query_Builder))
                    {
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV432").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

                        return;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

            }
            finally
            {
                if (entryResult)
                {
                    this.Is_BusyModel.SetBusyIndicator(false);

                }
            }
        }

        /// <summary>
        /// Reload path for a job that is already open. Unlike OnViewModelLoaded, it takes
        /// Source_tab_Name from the job first and points the editor at the first column before
        /// loading. It calls Load_Rules_Part only when the job has a data table, keeps the current
        /// IsRun and ends with IsRulesView false. CurrentStep must carry a DataJob under
        /// ConstantNames.Job, or reading Source_Table_Name throws.
        /// </summary>
        public async void RefreshModelLoaded()
        {
            this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            this.Test_Plan = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            this.Testcase = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase) as ITestCaseModel;
            this.WorksheetDatajob = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.Job) as DataJob;
            Source_tab_Name = this.WorksheetDatajob.Source_Table_Name;
            if (this.Source_Cols_Mapping != null && this.Source_Cols_Mapping.Count() > 0)
            {
                ColClickCommandAction(this.Source_Cols_Mapping[0]);
            }

            if (this.WorksheetDatajob.Source_DataTable != null)
            {
                this.Task_Canceller = new CancellationTokenSource();

                await Load_Rules_Part(true);

            }
            if (this.IsRun == true)
            {
                this.TabSelectedIndex = 2;
            }
            else
            {
                this.TabSelectedIndex = 1;
                Load_Icon_For_Rule_Column();
            }
            if (this.IsRun == true)
            {
                this.TabSelectedIndex = 2;
            }

            this.Is_BusyModel.SetBusyIndicator(false);
            this.IsRulesView = false;
        }

        /// <summary>
        /// Lazily created task properties; BrowserWidth and BrowserHeight size the browser in
        /// Get_WS_Data.
        /// </summary>
        public OpenTaskProperties Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new OpenTaskProperties();
                }
                return this._properties;
            }
            set
            {
                this._properties = value;
                OnPropertyChanged(() => this.Properties);
            }
        }
        private OpenTaskProperties _properties;

        /// <summary>
        /// Starts the SSO login for the test case's BI connection on a worker thread, using the
        /// current browserProp. It is async void, so callers can't await it or observe its
        /// exceptions.
        /// </summary>
        private async void ExecuteTask()
        {
            FunctionalTestCaseModel functionalTC = this.testcase as FunctionalTestCaseModel;
            TableauDataService _tableauService = new TableauDataService();
            await Task.Run(() => _tableauService.SSO_Login(functionalTC.BIConnection, this.browserProp, true));
        }

        /// <summary>
        /// Holds the latest report bytes collected by Get_WS_Data.
        /// </summary>
        private byte[] report_data;
        private ProgressBarItem _currentStep;
        public ProgressBarItem CurrentStep
        {
            get
            {
                return this._currentStep;
            }
            set
            {
                this._currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }
        /// <summary>
        /// Table models filled by GetDataModelFromModelEditor, with columns loaded for the tables
        /// whose names occur in Source_tab_Name. The list is passed to every AddRules constructor
        /// and UpdateRules call.
        /// </summary>
        private ObservableCollection<DBModel> Table_Columns_List = new ObservableCollection<DBModel>();

        /// <summary>
        /// Runs the job's Source_Query_Builder on the current work schema and rebuilds the column
        /// list from the result. It returns early when the job has neither a table name nor a data
        /// table with columns. It does nothing further for connection types other than Oracle, SQL
        /// Server and PostgreSQL.
        /// </summary>
        private void Get_Data()
        {
            try
            {
                if (this.WorksheetDatajob.Source_Table_Name == null)
                {
                    if (this.WorksheetDatajob.Source_DataTable == null || this.WorksheetDatajob.Source_DataTable.Columns.Count == 0)
                    {
                        return;
                    }
                }
                DataSet dsourceResult = new DataSet();
                ConfigurationHelper.SetCultureSettings();
                this.Is_BusyModel.SetBusyIndicator(true, ("Executing Query ...").ToString());
                var repository = TreeModelData.Instance.CurrentWorkschema;

                var objModel = new DBModel();
                objModel.CreateDBModel(repository);

                if (repository.DBType_Connection == SupportedDBType_Connection.Oracle || repository.DBType_Connection == SupportedDBType_Connection.SqlServer || repository.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                {
                    DBManager.AddDatabase(repository);
                    var sourceDatabase = DBManager.Databases[repository.Display_name];

                    this.DataCompare_Model.SourceQueryResults = new DataTable();

                    // Trim throws on a null query, which ends in the alert in the catch. A blank
                    // query leaves dsourceResult as the empty DataSet, so an empty column list is
                    // stored below.
                    if (!string.IsNullOrEmpty(this.WorksheetDatajob.Source_Query_Builder.Trim()))
                    {
                        dsourceResult = DataCompareLib.ExecuteTargetQuery(objModel, this.WorksheetDatajob.Source_Query_Builder, "TABLE");
                    }

                    if (dsourceResult != null && dsourceResult.Tables.Count > 0)
                    {
                        Source_Data = dsourceResult.Tables[0];
                        this.WorksheetDatajob.Source_DataTable = Source_Data;
                        Source_tab_Name = this.WorksheetDatajob.Source_Table_Name;
                    }
                    MappingColumnCollection ColumnCollectionR = new MappingColumnCollection();
                    Model.MappingColumn col = null;
                    if (dsourceResult != null && dsourceResult.Tables.Count > 0)
                    {
                        foreach (DataColumn dc in dsourceResult.Tables[0].Columns)
                        {
                            col = new Model.MappingColumn();
                            // Names are wrapped in double quotes here, so Source_Cols_Mapping
                            // holds quoted names, and Load_Icon_For_Rule_Column compares rule
                            // COLUMN_NAME values against them exactly. The data type is the first
                            // MAPPING_TYPE whose MAPPED_TYPE contains the .NET type name, or
                            // STRING when none does. For example, a System.Decimal column looks
                            // for one containing "SYSTEM.DECIMAL".
                            col.Column_Name = "\"" + dc.ColumnName + "\"";
                            MAPPING_TYPECollection cdtypes = col.Column_DataTypeCollection;
                            MAPPING_TYPE cstype = cdtypes.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                            if (cstype != null)
                            {
                                col.DataType = cstype.DATATYPE;
                            }
                            else
                            {
                                col.DataType = "STRING";
                            }
                            col.Column_Format = "NONE";
                            ColumnCollectionR.Add(col);
                        }
                    }
                    // The job's previous Columns XML is kept in Columns_old before the new list is
                    // written. The shown list and the search list both receive the same
                    // collection.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        string X1String = XmlHelper.Serialize(ColumnCollectionR);
                        this.WorksheetDatajob.Columns_old = this.WorksheetDatajob.Columns;
                        this.WorksheetDatajob.Columns = X1String;
                        Source_Cols_Mapping = ColumnCollectionR;
                        _Source_Cols_MappingSearchCollection = ColumnCollectionR;
                    });

                }
            }
            catch (Exception ex1)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex1);

                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = (ex1.Message).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

                });
            }
        }

        #region Rule related methods


        private DBModel _SelectedModelSelect;

        public DBModel SelectedModelSelect
        {
            get { return this._SelectedModelSelect; }
            set
            {
                this._SelectedModelSelect = value;
                OnPropertyChanged(() => SelectedModelSelect);
            }
        }
        
        private DBModel _selectedModel = null;
        /// <summary>
        /// While nothing is selected, the getter lazily picks the first ModelSelect entry.
        /// GetSchemaObjectsForSelectedDataModel overwrites it with the first of SelectedTables.
        /// </summary>
        public DBModel SelectedModel
        {
            get
            {
                if (this._selectedModel == null)
                {
                    if (ModelSelect != null && ModelSelect.Count > 0)
                        _selectedModel = ModelSelect[0];
                }
                return _selectedModel;
            }
            set
            {
                this._selectedModel = value;
                OnPropertyChanged(() => SelectedModel);
            }
        }

        /// <summary>
        /// Builds the schema and table tree for the rules editor from the model editor's tables,
        /// and runs only when the model has at least one table. Each child of db_model_source
        /// becomes a schema node named after db_model_source.UserName, holding the tables found for
        /// that child's UserName. Afterwards the attributes of all entities are flattened into
        /// KorzhColumnsList, and SelectedTables is refilled.
        /// </summary>
        private async Task GetSchemaObjectsForSelectedDataModel(ModelEditorForm dataModelEditor)
        {
            if (dataModelEditor.Model != null && dataModelEditor.Model.Tables != null && dataModelEditor.Model.Tables.Count > 0)
            {
                ModelSelect = new ObservableCollection<DBModel>();
                foreach (DBModel item in db_model_source.Children)
                {
                    DBModel schemaModel = new DBModel();
                    schemaModel.Name = db_model_source.UserName;
                    schemaModel.Parent = db_model_source;
                    ObservableCollection<DBModel> tables = await GetTables(dataModelEditor, item.UserName);
                    schemaModel.Children = new DBModelCollection(tables);
                    ModelSelect.Add(schemaModel);
                }
                OnPropertyChanged(() => ModelSelect);
                SelectedModelSelect = ModelSelect.FirstOrDefault();
                KorzhColumnsList = dataModelEditor.Model.EntityRoot.SubEntities.Select(r => r.Attributes).SelectMany(p => p).ToList();
                FillTablesInRun();
                if (SelectedTables.Count > 0)
                {
                    SelectedModel = SelectedTables.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Returns an empty collection for a null or empty schema name. Otherwise it builds an
        /// upper-cased schema node with the selected repository's DBType and Id and lists its
        /// tables. No await occurs, so the task completes synchronously.
        /// </summary>
        private async Task<ObservableCollection<DBModel>> GetTables(ModelEditorForm dataModel, string schemaName)
        {
            ObservableCollection<DBModel> tables = new ObservableCollection<DBModel>();
            if (string.IsNullOrEmpty(schemaName))
            {
                return tables;
            }
            DBModel schemaModel = new DBModel();
            schemaModel.Name = schemaName.ToUpper();
            schemaModel.DBType = TreeModelData.Instance.SelectedRepository.DBType;
            schemaModel.TreeModelType = "eModel.DBSchema";
            schemaModel.Id = TreeModelData.Instance.SelectedRepository.Id;
            return GetModelEditorTables(dataModel, schemaModel);
        }

        /// <summary>
        /// Turns each model table into a table node with an OWNER param and one child per attribute
        /// carrying TABLE_NAME, DATA_TYPE and OWNER. A table is kept only when an entity with the
        /// same name (ignoring case) has UserData equal to the owner name. A null sourceModel gives
        /// an empty result.
        /// </summary>
        private ObservableCollection<DBModel> GetModelEditorTables(ModelEditorForm objModel, DBModel sourceModel = null)
        {
            ObservableCollection<DBModel> _tables = new ObservableCollection<DBModel>();
            List<DBModel> childItems = new List<DBModel>();
            if (sourceModel != null)
            {
                childItems.Add(sourceModel);
                foreach (DbTable table in objModel.Model.Tables)
                {
                    // The nested initializer sets properties on the Repository object that the
                    // DBModel constructor already created; it does not allocate a new one.
                    DBModel model = new DBModel
                    {
                        Repository =
                        {
                            Name = table.Name,
                            TreeModelType = "eModel.DBTable",
                            DatabaseName = table.SchemaName
                        }
                    };
                    DBModel model2 = model;
                    model2.Params.Add("OWNER", sourceModel.Repository.Name);
                    Entity entity = objModel.Model.EntityRoot.SubEntities.Where<Entity>(k => (k.Name.Equals(model2.Repository.Name, StringComparison.InvariantCultureIgnoreCase)) && (k.UserData).ToString().Equals(sourceModel.Repository.Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault<Entity>();
                    if (entity != null)
                    {
                        foreach (EntityAttr attribute in entity.Attributes)
                        {
                            DBModel model3 = new DBModel
                            {
                                Repository =
                                {
                                    Name = attribute.Caption,
                                    TreeModelType = "eModel.DBObject"
                                }
                            };
                            DBModel model4 = model3;
                            model4.Parent = model2;
                            model4.Params.Add("TABLE_NAME", model2.Repository.Name);
                            model4.Params.Add("DATA_TYPE", attribute.DataType);
                            model4.Params.Add("OWNER", sourceModel.Repository.Name);
                            model2.Children.Add(model4);
                        }
                        _tables.Add(model2);
                    }
                }
            }
            return _tables;
        }


        private ObservableCollection<DBModel> _modelSelect = new ObservableCollection<DBModel>();

        /// <summary>
        /// The setter preselects the first entry when the new list is not empty; a null value
        /// throws on Count.
        /// </summary>
        public ObservableCollection<DBModel> ModelSelect
        {
            get { return this._modelSelect; }
            set
            {
                this._modelSelect = value;
                if (value.Count > 0)
                {
                    SelectedModelSelect = _modelSelect.FirstOrDefault();
                }
                OnPropertyChanged(() => ModelSelect);
            }
        }

        private DBModel _db_model_source = new DBModel();
        /// <summary>
        /// Source model shared with the AddRules control. ColClickCommandAction fills its model XML
        /// and Id before building the control, and Load_Rules_Part refreshes the XML after each
        /// model rebuild.
        /// </summary>
        public DBModel db_model_source
        {
            get { return this._db_model_source; }
            set
            {
                this._db_model_source = value;
                OnPropertyChanged(() => db_model_source);
            }
        }

        /// <summary>
        /// Flattens every table under each ModelSelect schema node into SelectedTables, setting
        /// each table's DatabaseName to its schema node's Repository.Name. It also resets
        /// SelectedTablesRules to an empty collection. SelectedTables is cleared rather than
        /// replaced, so bindings keep the same instance.
        /// </summary>
        public void FillTablesInRun()
        {
            if (SelectedTables == null)
                SelectedTables = new ObservableCollection<DBModel>();

            SelectedTables.Clear();
            SelectedTablesRules = new ObservableCollection<DBModel>();
            SelectedTablesRules.Clear();
            foreach (DBModel Item in ModelSelect)
            {
                foreach (DBModel childItem in Item.Children)
                {
                    childItem.DatabaseName = Item.Repository.Name;
                    SelectedTables.Add(childItem);
                }
            }
        }

        public ObservableCollection<DBModel> SelectedTables
        {
            get
            {
                return this._selectedTables;
            }
            set
            {
                this._selectedTables = value;
                OnPropertyChanged(() => SelectedTables);
            }
        }
        public ObservableCollection<DBModel> SelectedTablesRules
        {
            get
            {
                return this._selectedTablesRules;
            }
            set
            {
                this._selectedTablesRules = value;
                OnPropertyChanged(() => SelectedTablesRules);
            }
        }

        private List<EntityAttr> _KorzhColumnsList;
        public List<EntityAttr> KorzhColumnsList
        {
            get
            {
                return _KorzhColumnsList;
            }
            set
            {
                _KorzhColumnsList = value;
                OnPropertyChanged(() => KorzhColumnsList);
            }
        }

        private List<EntityAttr> _OperatorKorzhColumnsList;
        public List<EntityAttr> OperatorKorzhColumnsList
        {
            get
            {
                return _OperatorKorzhColumnsList;
            }
            set
            {
                _OperatorKorzhColumnsList = value;
                OnPropertyChanged(() => OperatorKorzhColumnsList);
            }
        }

        /// <summary>
        /// First load of the step. It reads the test plan, test case, IsRun flag and job from
        /// CurrentStep, starts a fresh cancellation source, and loads the columns, model and tables
        /// through Load_Rules_Part. IsRun then picks tab 2 (run control) or tab 1 with Has_Rule
        /// flags, and the first column opens in the rules editor. The IsRun parameter must be
        /// present, because ToString is called on it; a value that doesn't parse as a bool gives
        /// false.
        /// </summary>
        public async void OnViewModelLoaded()
        {
            this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            this.Test_Plan = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            this.Testcase = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase) as ITestCaseModel;
            bool isrun = false;
            bool.TryParse(this.CurrentStep.Parameters.GetParameterValue("IsRun").ToString(), out isrun);
            this.IsRun = isrun;

            this.WorksheetDatajob = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.Job) as DataJob;
            this.Task_Canceller = new CancellationTokenSource();

            await Load_Rules_Part(false);

            if (this.IsRun == true)
            {
                this.TabSelectedIndex = 2;
            }
            else
            {
                this.TabSelectedIndex = 1;
                Load_Icon_For_Rule_Column();
            }
            if (this.Source_Cols_Mapping != null && this.Source_Cols_Mapping.Count() > 0)
            {
                ColClickCommandAction(this.Source_Cols_Mapping[0]);
            }
        }

        /// <summary>
        /// Builds the column list from Source_Data, a database model of the work schema limited to
        /// the work table, and a model editor over that model. Oracle, SQL Server and PostgreSQL
        /// schemas are registered with DBManager. Any other type points at a local SQLite file,
        /// named from the test plan id and DataCompare_Model.TestCaseId, with owner "main". The
        /// job's Columns, Source_Cols_Mapping and the search list are overwritten with the new
        /// columns, and the model XML is saved to Source_Model_Xml.
        /// </summary>
        private async Task<ModelEditorForm> GetDataModelFromModelEditor()
        {
            var repository = TreeModelData.Instance.CurrentWorkschema;
            // ColumnCollection is rebuilt only when Source_Data has columns; otherwise the
            // previous list is kept and serialized below.
            if (this.Source_Data != null && this.Source_Data.Columns.Count > 0)
            {
                this.ColumnCollection = new MappingColumnCollection();
                foreach (DataColumn dc in this.Source_Data.Columns)
                {
                    col = new Model.MappingColumn();
                    col.Column_Name = "\"" + dc.ColumnName + "\"";
                    MAPPING_TYPECollection cdtypes = col.Column_DataTypeCollection;
                    MAPPING_TYPE cstype = cdtypes.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                    if (cstype != null)
                    {
                        col.DataType = cstype.DATATYPE;
                    }
                    else
                    {
                        col.DataType = "STRING";
                    }
                    col.Column_Format = "NONE";
                    ColumnCollection.Add(col);
                }
            }

            DBModel sourceModel = new DBModel();
            sourceModel.CreateDBModel(repository);
            sourceModel.DBType_Connection = repository.DBType_Connection;
            ModelEditorForm dataModelEditor = new ModelEditorForm();
            List<string> tableNames = new List<string>();
            int modelId = dataModelEditor.ModelId;
            if (repository.DBType_Connection == SupportedDBType_Connection.Oracle || repository.DBType_Connection == SupportedDBType_Connection.SqlServer || repository.DBType_Connection == SupportedDBType_Connection.PostgreSql)
            {
                DBManager.AddDatabase(repository);
            }
            else
            {
                string dbPath = System.IO.Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + this.Test_Plan.Id + "_" + this.DataCompare_Model.TestCaseId + ".db");
                string connectionString = "Data Source=" + dbPath + ";Version=3;New=False;Compress=True;";
                sourceModel.ConnectionString = connectionString;
                sourceModel.Owner_Name = "main";
            }

            List<string> schemaNames = new List<string>();
            // PostgreSQL uses the repository's schema name; other types use the model's user name.
            if (repository.DBType_Connection == SupportedDBType_Connection.PostgreSql)
            {
                schemaNames = new List<string>();
                schemaNames.Add(repository.SchemaName);
            }
            else if (!schemaNames.Contains(sourceModel.Repository.UserName))
            {
                schemaNames.Add(sourceModel.Repository.UserName);
            }

            string srcTabName = this.Source_tab_Name;
            List<DBModel> children = await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(sourceModel, srcTabName));
            foreach (DBModel child in children)
            {
                // Columns are loaded only for tables whose upper-cased name occurs inside the
                // upper-cased work table name. With Source_tab_Name T_5_12_SALES, both
                // T_5_12_SALES and SALES qualify.
                if (srcTabName.ToUpper().Contains(child.Name.ToUpper()))
                {
                    List<DBModel> columns = await Task.Run(() => TreeModelData.Instance.GetDBModelChildren(child, ""));
                    child.Children = new DBModelCollection(columns);
                }
            }

            if (children != null && children.Count > 0)
            {
                if (sourceModel.Children == null)
                {
                    sourceModel.Children = new DBModelCollection();
                }
                children.ForEach(f => sourceModel.Children.Add(f));
                this.Table_Columns_List = new ObservableCollection<DBModel>(children);
            }

            string columnsXml = XmlHelper.Serialize(this.ColumnCollection);
            this.WorksheetDatajob.Columns_old = this.WorksheetDatajob.Columns;
            this.WorksheetDatajob.Columns = columnsXml;
            this.Source_Cols_Mapping = this.ColumnCollection;
            this.Source_Cols_MappingSearchCollection = this.ColumnCollection;
            tableNames.Add(this.Source_tab_Name);

            // modelId == 0 is passed as a boolean argument together with the table and schema
            // names. sourceModel.DataModelXml is read right after this call and copied to the job.
            await dataModelEditor.ModelEditorFormConstructorMethod(true, sourceModel, tableNames, modelId == 0, schemaNames, false, "DBCOMP", 0, 0, 0);
            this.WorksheetDatajob.Source_Model_Xml = sourceModel.DataModelXml;
            return dataModelEditor;
        }

        /// <summary>
        /// Shared loading sequence for the load and rename paths. After the same early return as
        /// Get_Data, it either reruns the source query (normal load) or drops the AddRules control
        /// (rename), so the next column click builds a new control. It then rebuilds the model
        /// editor and copies the model XML into db_model_source. When there is at least one column,
        /// it builds the schema and table tree. Errors are logged and shown in an alert.
        /// </summary>
        private async Task Load_Rules_Part(bool isnew_worksheet, bool isrename = false)
        {
            try
            {
                if (this.WorksheetDatajob.Source_Table_Name == null)
                {
                    if (this.WorksheetDatajob.Source_DataTable == null || this.WorksheetDatajob.Source_DataTable.Columns.Count == 0)
                    {
                        return;
                    }
                }
                if (!isrename)
                {
                    Get_Data();
                }
                else
                {
                    this.DataRulesControl = null;
                }

                this.dataModel = await GetDataModelFromModelEditor();
                db_model_source.DataModelXml = this.WorksheetDatajob.Source_Model_Xml;
                if (this.Source_Cols_Mapping.Count > 0)
                {
                    if (this.DataRulesControl == null || isnew_worksheet)
                    {
                        db_model_source.DataModelXml = this.WorksheetDatajob.Source_Model_Xml;
                    }
                    await GetSchemaObjectsForSelectedDataModel(this.dataModel);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = (ex.Message).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
            }
        }

        /// <summary>
        /// Sets Has_Rule on each shown column that has at least one rule with an exactly equal
        /// COLUMN_NAME. An empty rule collection returns early; a null one throws inside the loop
        /// and is only logged. Flags are only set to true here, never cleared.
        /// </summary>
        private void Load_Icon_For_Rule_Column()
        {
            try
            {
                if (this.WorksheetDatajob.Source_Table_Name == null)
                {
                    if (this.WorksheetDatajob.Source_DataTable == null || this.WorksheetDatajob.Source_DataTable.Columns.Count == 0)
                    {
                        return;
                    }
                }

                if (this.WorksheetDatajob.Rule_Collection != null && this.WorksheetDatajob.Rule_Collection.Count() == 0)
                {
                    return;
                }
                foreach (MappingColumn mc in this.Source_Cols_Mapping)
                {
                    if (this.WorksheetDatajob.Rule_Collection.Where(p => p.COLUMN_NAME.Equals(mc.Column_Name)).Count() > 0)
                    {
                        mc.Has_Rule = true;
                    }
                }
            }
            catch (Exception ae)
            {
                Logger4Net.WriteException(ae);
            }
        }
        #endregion
        /// <summary>
        /// Filters the shown columns by a case-insensitive substring of Column_Name, always
        /// starting from the full search list, so successive searches don't narrow each other.
        /// Empty or null text restores the full list.
        /// </summary>
        public void Searchlabel(string searchText)
        {
            if (!String.IsNullOrEmpty(searchText))
            {
                Source_Cols_Mapping = new MappingColumnCollection(Source_Cols_MappingSearchCollection.Where(a => a.Column_Name.ToLower().Contains(searchText.ToLower())));

            }
            else
            {
                Source_Cols_Mapping = Source_Cols_MappingSearchCollection;
            }
        }

        /// <summary>
        /// Sets IS_SELECTED on every rule of the job to p; a null collection is left alone.
        /// </summary>
        internal void SelectAllRules(bool p)
        {
            if (this.WorksheetDatajob.Rule_Collection == null)
            {
                return;
            }
            foreach (DataRulesModel drm in this.WorksheetDatajob.Rule_Collection)
            {
                drm.IS_SELECTED = p;
            }
        }
    }
}
