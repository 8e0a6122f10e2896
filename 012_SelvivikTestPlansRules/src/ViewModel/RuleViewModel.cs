/*
 * A WPF view model for editing one rule: it holds the rule being edited, the database views that
 * belong to the rule's data model, and the commands bound to the screen. The rule arrives through
 * the parameters of the current ProgressBarItem step, either when the view is loaded or when
 * EventsHandler raises OnRuleQuerySave. The model-editor and query-builder actions build a DBModel
 * tree from the selected repository, open modal dialogs, and write what they return back into
 * Rule_Item. Save inserts or updates the rule depending on its Id. The constructor subscribes to a
 * shared event and DisposeViewModel unsubscribes, so DisposeViewModel must be called when the view
 * closes. A second group of methods fetches catalog XML from an OBIEE or Tableau model and
 * re-indents it.
 */
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using Selvivik.Common;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using System.Data;
using Selvivik.Data;
using System.ComponentModel.Composition;
using Selvivik.Common.Events;
using System.Windows;
using Selvivik.Common.Configuration;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Common.Helper;
using System.Xml;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Threading;
using System.Linq.Expressions;
using Selvivik.Lib;
using Selvivik.TestPlans.Rules.Data;
using Rules;

namespace Selvivik.TestPlans.Rules.ViewModel {
    /// <summary>
    /// Every public setter raises a change notification through the expression-based
    /// OnPropertyChanged, so bindings see replaced objects. Edits made inside the same object are
    /// pushed by raising the notification for Rule_Item again.
    /// </summary>
    public class RuleViewModel : SchedulerViewModelBase, IViewModel {
        /// <summary>
        /// Starts as an empty RuleItem so bindings have an object before OnViewModelLoaded supplies
        /// the real rule.
        /// </summary>
        private RuleItem _ruleitem = new RuleItem();
        private DelegateCommand<string> _navigationCommand;
        private DelegateCommand _saveCommand;
        private DelegateCommand _BuildQueryCommand;
        private DelegateCommand _CreateViewCommand;
        private DelegateCommand _ModifyViewModelCommand;
        private DelegateCommand _ExecuteQueryCommand;
        /// <summary>
        /// Starts as an empty collection so the views list is never null before the first load or
        /// refresh.
        /// </summary>
        private RuleItemCollection _Rule_Views = new RuleItemCollection();
        private DelegateCommand _CloseCommand;
        private DelegateCommand _RefreshCommand;
        /// <summary>
        /// Each command is created on the first read of its property, and the same instance is
        /// returned afterwards, so the view always binds to one stable object.
        /// </summary>
        public DelegateCommand<string> NavigationCommand {
            get {
                if (this._navigationCommand == null) {
                    this._navigationCommand = new DelegateCommand<string>(new Action<string>(this.NavigationAction));
                }
                return this._navigationCommand;
            }
        }

        public DelegateCommand SaveCommand {
            get {
                if (this._saveCommand == null) {
                    this._saveCommand = new DelegateCommand(new Action(this.SaveAction));
                }
                return this._saveCommand;
            }
        }

        public DelegateCommand BuildQueryCommand {
            get {
                if (this._BuildQueryCommand == null) {
                    this._BuildQueryCommand = new DelegateCommand(new Action(this.BuildQueryAction));
                }
                return this._BuildQueryCommand;
            }
        }

        public DelegateCommand CreateViewCommand {
            get {
                if (this._CreateViewCommand == null) {
                    this._CreateViewCommand = new DelegateCommand(new Action(this.CreateViewAction));
                }
                return this._CreateViewCommand;
            }
        }

        public DelegateCommand ModifyViewModelCommand {
            get {
                if (this._ModifyViewModelCommand == null) {
                    this._ModifyViewModelCommand = new DelegateCommand(new Action(this.ModifyViewModelAction));
                }
                return this._ModifyViewModelCommand;
            }
        }

        /// <summary>
        /// The method is async void, so its own try/catch is the only place its exceptions are
        /// handled; any failure is logged and the dialog is skipped. Code after each await resumes
        /// on the calling UI context, which the modal form needs.
        /// </summary>
        private async void ModifyViewModelAction() {
            try {
                // The editor opens on the rule's current data model when there is one; otherwise
                // its ModelId keeps whatever value the form starts with.
                var _ModelEditorForm = new Korzh.EasyQuery.ModelEditor.ModelEditorForm();
                if (this.Rule_Item.Rule_DataModel != null) {
                    _ModelEditorForm.ModelId = this.Rule_Item.Rule_DataModel.Id;
                }
                var Repository = TreeModelData.Instance.SelectedRepository;
                var db_model_source = new DBModel();
                db_model_source.CreateDBModel(Repository);
                db_model_source.DBType_Connection = Repository.DBType_Connection;
                db_model_source.ModelType = BIModelType.Database_Connection;
                var ModelId = _ModelEditorForm.ModelId;
                db_model_source.DataModelId = ModelId;
                // MSSQL, Oracle and PostgreSQL take their connection from the registered database.
                // Every other type is treated as a local SQLite file named after the model id, for
                // example model 7 uses "Database/SelvivikSQLLite7.db" under the app directory.
                // New=False requires that file to exist already.
                if (Repository.DBType == SupportedDBType.SqlServer || Repository.DBType == SupportedDBType.Oracle || Repository.DBType == SupportedDBType.PostgreSql) {
                    DBManager.AddDatabase(Repository);
                    var database = DBManager.Databases[Repository.Display_name];
                    db_model_source.ConnectionString = database.ConnectionString;
                } else {
                    var path = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + ModelId + ".db").ToString();
                    var connectionString = "Data Source=" + path.ToString() + ";Version=3;New=False;Compress=True;";
                    db_model_source.ConnectionString = connectionString;
                    db_model_source.Owner_Name = "main";
                }
                // The owner (schema) list passed to the editor is built per database type. For
                // SQLite it becomes "main" plus the repository user name, when the two differ. For
                // PostgreSQL it is only the repository's SchemaName. For every other type it is
                // only the user name.
                List<string> owners = new List<string>();
                if (Repository.DBType == SupportedDBType.SQLite) {
                    if (!owners.Contains(db_model_source.Owner_Name)) {
                        owners.Add(db_model_source.Owner_Name);
                    }
                }

                if (Repository.DBType == SupportedDBType.PostgreSql) {
                    owners = new List<string>();
                    owners.Add(Repository.SchemaName);
                } else if (!owners.Contains(db_model_source.Repository.UserName)) {
                    owners.Add(db_model_source.Repository.UserName);
                }
                List<string> tables = new List<string>();
                List<DBModel> list = new List<DBModel>();
                {
                    if (Repository.DBType == SupportedDBType.SQLite) {
                        list = await System.Threading.Tasks.Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(db_model_source));
                    } else {
                        list = await System.Threading.Tasks.Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(db_model_source));
                    }
                    // One level of children is loaded for each top-level object, each on the
                    // thread pool. This gives the editor a two-level tree: object, then its
                    // children.
                    foreach (DBModel lr in list) {
                        tables.Add(lr.Name);
                        lr.Children = new DBModelCollection(await System.Threading.Tasks.Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(lr)));
                    }
                    // The loaded objects are attached under the source model. Children is created
                    // only if it is still null, so children already present are kept and the new
                    // ones are appended.
                    if (list != null && list.Count > 0) {
                        if (db_model_source.Children == null) {
                            db_model_source.Children = new DBModelCollection();
                        }
                        list.ForEach(delegate (DBModel db) {
                            db_model_source.Children.Add(db);
                        });
                    }
                }
                // Here an empty table list is passed and the fourth argument is true only when the
                // model id is 0. BuildQueryAction passes the collected table names and 0 instead
                // of the source model's Id.
                await _ModelEditorForm.ModelEditorFormConstructorMethod(false, db_model_source, new List<string>(), db_model_source.DataModelId == 0, owners, false, "DBCOMP", 0, db_model_source.Id, ModelId);
                // ShowDialog blocks until the editor closes, so IsDirty and ModelId below reflect
                // the finished edit.
                _ModelEditorForm.ShowDialog();

                // The model list is reloaded only when the editor reports changes, and the model
                // the editor stored (a new one with the id it was given) is chosen again.
                if (_ModelEditorForm.IsDirty) {
                    Rule_Item.Rule_Data_Models = DBManager.GetAllDataModel(TreeModelData.Instance.SelectedRepository);
                    Rule_Item.Rule_DataModel = Rule_Item.Rule_Data_Models.Where(r => r.Id == _ModelEditorForm.ModelId).FirstOrDefault();
                    OnPropertyChanged(() => Rule_Item);
                }
            }catch(Exception ex) {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Raises the create-new-view event with the current rule as sender and a fresh, empty
        /// RuleItem as the event data.
        /// </summary>
        private void CreateViewAction() {
            EventsHandler.RaiseOnCreateNewView(Rule_Item,new CommonEventArgs() { Data=new RuleItem()});
        }

        public DelegateCommand ExecuteQueryCommand {
            get {
                if (this._ExecuteQueryCommand == null) {
                    this._ExecuteQueryCommand = new DelegateCommand(new Action(this.ExecuteQueryAction));
                }
                return this._ExecuteQueryCommand;
            }
        }

        public DelegateCommand CloseCommand {
            get {
                if (this._CloseCommand == null) {
                    this._CloseCommand = new DelegateCommand(new Action(this.CloseAction));
                }
                return this._CloseCommand;
            }
        }

        public DelegateCommand RefreshCommand {
            get {
                if (this._RefreshCommand == null) {
                    this._RefreshCommand = new DelegateCommand(new Action(this.RefreshViewsAction));
                }
                return this._RefreshCommand;
            }
        }

        private void RefreshViewsAction() {
            // All rule views of the selected repository are loaded and then filtered down to the
            // model's tables.
            var views = DBManager.LoadRulesViews(TreeModelData.Instance.SelectedRepository);
            // Model_Tables is a comma-separated list matched case-insensitively against view
            // names. Spaces around the commas are kept, so " ViewA" does not match "ViewA". A rule
            // with no data model gets no views.
            var viewsinmodel = Rule_Item.Rule_DataModel != null ? Rule_Item.Rule_DataModel.Model_Tables.Split(',') : new string[0];
            // The collection is replaced rather than edited, so the setter's notification
            // refreshes the bound list.
            Rule_Views = new RuleItemCollection(views.Where(r => viewsinmodel.Contains(r.Name, StringComparer.CurrentCultureIgnoreCase)));


        }

        /// <summary>
        /// Created lazily so SetBusyIndicator can be called before anything assigns it; assigning a
        /// new instance notifies the view.
        /// </summary>
        public IsBusyModel Is_BusyModel {
            get {
                if (this._Is_busyModel == null) {
                    this._Is_busyModel = new IsBusyModel();
                }
                return this._Is_busyModel;
            }
            set {
                this._Is_busyModel = value;
                this.OnPropertyChanged(() => this.Is_BusyModel);
            }
        }

        private IsBusyModel _Is_busyModel;

        public ProgressBarItem CurrentStep {
            get { return this._currentStep; }
            set {
                this._currentStep = value;
                this.OnPropertyChanged(() => this.CurrentStep);
            }
        }

        public RuleItem Rule_Item {
            get { return _ruleitem; }
            set {
                _ruleitem = value;
                OnPropertyChanged(() => Rule_Item);
            }
        }

        public RuleItemCollection Rule_Views {
                get { return _Rule_Views; }
                set {
                    _Rule_Views = value;
                    OnPropertyChanged(() => Rule_Views);
                }
            }

        #region Public functions

        /// <summary>
        /// Unsubscribing comes before Dispose. Without it, the handler registered in the
        /// constructor keeps this instance reachable from EventsHandler and keeps replacing
        /// Rule_Item after the view is gone.
        /// </summary>
        public void DisposeViewModel() {
            UnInitializeData();
            Dispose();
        }

        private void UnInitializeData() {
            EventsHandler.OnRuleQuerySave -= EventsHandler_OnRuleQuerySave;
        }

        public void RefreshModelLoaded() {

        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Subscribing in the constructor pairs with UnInitializeData, which DisposeViewModel
        /// calls.
        /// </summary>
        public RuleViewModel() {
            InitializeData();
        }

        private void InitializeData() {
            EventsHandler.OnRuleQuerySave += new EventHandler<CommonEventArgs>(EventsHandler_OnRuleQuerySave);

        }

        /// <summary>
        /// Replaces the edited rule with the one stored in the step parameters. The 'as' cast
        /// yields null if that parameter is missing or is not a RuleItem. Nothing happens while no
        /// step or parameters are set.
        /// </summary>
        void EventsHandler_OnRuleQuerySave(object sender, CommonEventArgs e) {
            try {
                if (CurrentStep == null || CurrentStep.Parameters == null) {
                    return;
                }
                Rule_Item = CurrentStep.Parameters.GetParameterValue(ConstantNames.RuleItem) as RuleItem;
            } catch (Exception ex) {
                Logger4Net.WriteException(ex);
            }
        }



        /// <summary>
        /// The busy indicator is set before the null checks, and the finally block clears it on
        /// every path, including the early return.
        /// </summary>
        public void OnViewModelLoaded() {
            try {
                Is_BusyModel.SetBusyIndicator(true, "Loading rule data...");
                if (CurrentStep == null || CurrentStep.Parameters == null) {
                    return;
                }
                Rule_Item = CurrentStep.Parameters.GetParameterValue(ConstantNames.RuleItem) as RuleItem;

                if (Rule_Item != null) {
                    // The rule's Settings are copied into the step parameters, where other steps
                    // of the same flow can read them.
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Rule_Item.Settings);
                    var views = DBManager.LoadRulesViews(TreeModelData.Instance.SelectedRepository);
                    // Same filtering as RefreshViewsAction: the names listed in Model_Tables pick
                    // the views, and a rule without a data model shows none.
                    var viewsinmodel = Rule_Item.Rule_DataModel != null ? Rule_Item.Rule_DataModel.Model_Tables.Split(',') : new string[0];
                    Rule_Views = new RuleItemCollection(views.Where(r => viewsinmodel.Contains(r.Name, StringComparer.CurrentCultureIgnoreCase)));
                }
                // A rule that is not new counts as already saved for the step.
                CurrentStep.IsSaved = !Rule_Item.IsNew;
            } catch (Exception ex) {
                Logger4Net.WriteException(ex);
            } finally {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private CancellationTokenSource _Task_Canceller;

        /// <summary>
        /// Created on first read, so readers always get a token source; assigning a new one
        /// notifies bindings.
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

                this.OnPropertyChanged(() => Task_Canceller);
            }
        }
        /// <summary>
        /// Dragging is allowed until something sets this to false.
        /// </summary>
        private bool _canDrag = true;

        public bool canDrag
        {
            get { return _canDrag; }

            set
            {
                _canDrag = value;
                this.OnPropertyChanged(() => canDrag);
            }
        }
        private void CloseAction() {

        }


        /// <summary>
        /// Runs the rule's stored SQL against the selected repository and keeps only the first
        /// result table. If there is no result, or it has no tables, the previous query data stays
        /// as it was.
        /// </summary>
        private void ExecuteQueryAction() {
            try {
                var query = Rule_Item.Rule_Query; 
                var queryResult=ExecuteTargetQuery(TreeModelData.Instance.SelectedRepository, query, "Table");
                if(queryResult != null && queryResult.Tables.Count>0) {
                    Rule_Item.Rule_QueryData = queryResult.Tables[0];
                    OnPropertyChanged(() => Rule_Item);
                }
            } catch (Exception ex) {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Static, so it can run without a view model. It returns the empty DataSet created at the
        /// start when anything before CreateDataSet throws, so callers must check Tables.Count.
        /// </summary>
        public static DataSet ExecuteTargetQuery(Repository repository, string query, string table_name) {
            DataSet result = new DataSet();
            try {
                // Culture settings are applied before the query runs. AddDatabase registers the
                // repository so the Databases lookup by Display_name can find it.
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(repository);
                Common.Data.Database database = DBManager.Databases[repository.Display_name];
                // The provider factory matches the connection string builder, so the same code
                // creates connections and commands for each supported database type.
                var factory = Common.Data.DB.GetFactory(database.ConnectionStringBuilder);
                DbConnection conn = factory.CreateConnection();
                conn.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
                DbCommand command = factory.CreateCommand();
                command.Connection = conn;
                command.CommandText = query;
                // The command timeout comes from the database entry, not a fixed value.
                command.CommandTimeout = database.CommandTimeout;
                result = Common.Data.DB.CreateDataSet(command, table_name);
            } catch (Exception ex) {
                try {
                    Logger4Net.WriteException(ex);
                    // The alert is marshalled through the application dispatcher so it is shown on
                    // the UI thread even when this runs on a worker thread.
                    System.Windows.Threading.Dispatcher dispatcher = Application.Current.Dispatcher;
                    dispatcher.Invoke(() =>
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = ex.Message,
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });

                } catch { }
            }
            return result;
        }

        /// <summary>
        /// Follows the same tree-building steps as ModifyViewModelAction: the connection string is
        /// chosen by database type, the owner list is built, and two levels of children are loaded
        /// on the thread pool. Afterwards it opens the rule query builder instead of the model
        /// editor.
        /// </summary>
        private async void BuildQueryAction() {
            try {
                var _ModelEditorForm = new Korzh.EasyQuery.ModelEditor.ModelEditorForm();
                if (this.Rule_Item.Rule_DataModel != null) {
                    _ModelEditorForm.ModelId = this.Rule_Item.Rule_DataModel.Id;
                }
                var Repository = TreeModelData.Instance.SelectedRepository;
                var db_model_source = new DBModel();
                db_model_source.CreateDBModel(Repository);
                db_model_source.DBType_Connection = Repository.DBType_Connection;
                db_model_source.ModelType = BIModelType.Database_Connection;
                var ModelId = _ModelEditorForm.ModelId;
                db_model_source.DataModelId = ModelId;
                if (Repository.DBType == SupportedDBType.SqlServer || Repository.DBType == SupportedDBType.Oracle || Repository.DBType == SupportedDBType.PostgreSql) {
                    DBManager.AddDatabase(Repository);
                    var database = DBManager.Databases[Repository.Display_name];
                    db_model_source.ConnectionString = database.ConnectionString;
                } else {
                    var path = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + ModelId + ".db").ToString();
                    var connectionString = "Data Source=" + path.ToString() + ";Version=3;New=False;Compress=True;";
                    db_model_source.ConnectionString = connectionString;
                    db_model_source.Owner_Name = "main";
                }
                List<string> owners = new List<string>();
                if (Repository.DBType == SupportedDBType.SQLite) {
                    if (!owners.Contains(db_model_source.Owner_Name)) {
                        owners.Add(db_model_source.Owner_Name);
                    }
                }

                if (Repository.DBType == SupportedDBType.PostgreSql) {
                    owners = new List<string>();
                    owners.Add(Repository.SchemaName);
                } else if (!owners.Contains(db_model_source.Repository.UserName)) {
                    owners.Add(db_model_source.Repository.UserName);
                }
                List<string> tables = new List<string>();
                List<DBModel> list = new List<DBModel>();
                {
                    if (Repository.DBType == SupportedDBType.SQLite) {
                        list = await System.Threading.Tasks.Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(db_model_source));
                    } else {
                        list = await System.Threading.Tasks.Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(db_model_source));
                    }
                    foreach (DBModel lr in list) {
                        // The top-level object names gathered here are passed to the editor setup
                        // below.
                        tables.Add(lr.Name);
                        lr.Children = new DBModelCollection(await System.Threading.Tasks.Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(lr)));
                    }
                    if (list != null && list.Count > 0) {
                        if (db_model_source.Children == null) {
                            db_model_source.Children = new DBModelCollection();
                        }
                        list.ForEach(delegate (DBModel db) {
                            db_model_source.Children.Add(db);
                        });
                    }
                }
                await _ModelEditorForm.ModelEditorFormConstructorMethod(false, db_model_source, tables, _ModelEditorForm.ModelId == 0, owners, false, "DBCOMP", 0, 0, ModelId);
                // The rule dialog is given the prepared source model and the same model id as the
                // editor, and it is owned by the main window so it stays on top of it.
                CustomRulesControl ruleDialog = new CustomRulesControl(db_model_source, false, "", "", 0, "", ModelId);
                ruleDialog.RuleName = "RuleView";
                ruleDialog.Owner = Application.Current.MainWindow;
                ruleDialog.ShowDialog();

                // Only an explicit true result copies the built SQL into the rule; false or null
                // (closed without confirming) leaves the existing query unchanged.
                if (ruleDialog.DialogResult != null && ruleDialog.DialogResult == true) {
                    Rule_Item.Rule_Query = ruleDialog.Query.Result.SQL;
                    OnPropertyChanged(() => this.Rule_Item);
                }
            } catch (Exception ex) {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Nothing is saved when running as server. Both this early return and a normal save pass
        /// through the finally block that clears the busy indicator.
        /// </summary>
        private void SaveAction() {
            try {
                if (GlobalSharedData.Instance.IsServer) {
                    return;
                }
                Logger4Net.Write(LogLevel.Debug, "Save rule details on save action.");
                Is_BusyModel.SetBusyIndicator(true, "Saving rule details on save action.. Please wait...");
                ConfigurationHelper.SetCultureSettings();
                // An Id of 0 means the rule has not been stored yet, so it is inserted; a positive
                // Id is updated. A negative Id is neither inserted nor updated, but the unsaved
                // flag below is still cleared.
                if(Rule_Item.Id==0) {
                    DBHelper.SaveRules(Rule_Item, TreeModelData.Instance.SelectedRepository);
                } else if(Rule_Item.Id>0) {
                    DBHelper.UpdateRules(Rule_Item, TreeModelData.Instance.SelectedRepository);
                }
                // The flag is cleared only when the save call returned without throwing; on an
                // exception the catch skips it.
                Rule_Item.Has_UnsavedData = false;
                OnPropertyChanged(() => this.Rule_Item);
            } catch (Exception ex) {

                Logger4Net.WriteException(ex);
            } finally {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Navigation is refused while another action holds the busy indicator, except when running
        /// as server. In that case a message, looked up by its code, is shown and nothing is
        /// published.
        /// </summary>
        private void NavigationAction(string item) {
            ConfigurationHelper.SetCultureSettings();
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer) {
                RadWindow.Alert(new DialogParameters() {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            try {
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                // A "Back" command redirects the step to "Start". Any other value publishes the
                // step with its navigation target unchanged.
                if (item != null && item.ToString().Equals("Back")) {
                    CurrentStep.NavigateToName = "Start";
                }

                // Navigation happens by publishing the current step on the shared event
                // aggregator; subscribers decide what screen to show.
                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);

            } catch (Exception ex) {
                Logger4Net.WriteException(ex);
            } finally {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion

        private ProgressBarItem _currentStep;

        private string _message;

        /// <summary>
        /// Reads never return null: a null value becomes empty, and any other value is trimmed on
        /// each read. The setter stores the raw value and notifies the view.
        /// </summary>
        public string Message {
            get {
                if (string.IsNullOrEmpty(_message))
                    _message = string.Empty;
                if (!string.IsNullOrEmpty(_message))
                    _message = _message.Trim();
                return _message;
            }
            set {
                _message = value;
                OnPropertyChanged(() => this.Message);
            }
        }



        /// <summary>
        /// Returns catalog XML for a BI model, re-indented. OBIEE models are read from the BI
        /// service and Tableau models from the Tableau service. Any other software type yields an
        /// empty string that is still passed to the re-indenter.
        /// </summary>
        public string CatalogXML_Benchmark(BIModel bIModel,string path) {
            string CatalogXmlvalue = string.Empty;
            object catalogobject = null;
            if (bIModel.BI_Type.softwareType == BISoftware.OBIEE) { 
            if (catalogobject==null) {
                // The service version of the first child picks the 10G or 11G call, and that child
                // is the object passed to the service. FirstOrDefault gives null when Children is
                // empty.
                if(bIModel.Children.FirstOrDefault().Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5) {
                    catalogobject = BIServiceContext.Instance.GetCatalogObject_10G(bIModel.Children.FirstOrDefault(),path);
                } else {
                    catalogobject = BIServiceContext.Instance.GetCatalogObject_11G(bIModel.Children.FirstOrDefault(), path);
                }

            }
            dynamic catalogobject_2;
            // The cast target is chosen by the version of the model itself, not of the child.
            // Storing it as dynamic lets the catalogObject member be read from either type.
            if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5) {
                catalogobject_2 = (Selvivik.Data.Service_10G.CatalogObject)catalogobject;
            } else {
                catalogobject_2 = (Selvivik.Data.Service_12C.CatalogObject)catalogobject;
            }
            
            if (catalogobject_2 != null) {
                CatalogXmlvalue = catalogobject_2.catalogObject;
                } else {
                    // When no catalog object came back, the message for that code is shown through
                    // Message and the result stays empty.
                    Message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                }
            } else if (bIModel.BI_Type.softwareType == BISoftware.TABLEAU) {
                CatalogXmlvalue = GetTableauCatalogXml(bIModel);
            }
            CatalogXmlvalue = XmlHelper.ReAlignxml(CatalogXmlvalue);
            return CatalogXmlvalue;
        }

        /// <summary>
        /// The model's Type string can override ModelType: "Dashboard Page" becomes WorkSheet and
        /// "Folder" becomes Project. This changes the passed model itself. Types other than Project
        /// and WorkSheet return an empty string.
        /// </summary>
        private string GetTableauCatalogXml(BIModel model) {
            var result = string.Empty;
            if (model.Type == "Dashboard Page")
                model.ModelType = BIModelType.WorkSheet;
            if (model.Type == "Folder")
                model.ModelType = BIModelType.Project;
            switch (model.ModelType) {
                case BIModelType.Project:
                    // Projects have no workbook XML, so a single placeholder element is built
                    // instead, with the project id as an attribute and a fixed text body.
                    XmlDocument xml = new XmlDocument();
                    XmlElement root = xml.CreateElement("project");
                    root.SetAttribute("id", model.Project_Id);
                    root.InnerXml = "No Data available to view";
                    xml.AppendChild(root);
                    using (StringWriter sw = new StringWriter()) {
                        using (XmlWriter xw = XmlWriter.Create(sw)) {
                            xml.WriteTo(xw);
                            xw.Flush();
                            // The string is read after Flush, while the writers are still open, so
                            // all buffered output is already in the StringWriter.
                            result = sw.GetStringBuilder().ToString();
                        }
                    }
                    break;
                case BIModelType.WorkSheet:
                    model.SessionId = model.SessionId;
                    // The workbook XML is fetched by the model's site and workbook ids and
                    // re-indented only when non-empty.
                    result = TableauServiceContext.Instance.GetWorkBookXml(model, model.SiteId, model.Workbook_id);
                    if (!string.IsNullOrEmpty(result)) {
                        result = XmlHelper.ReAlignxml(result);
                    }
                    break;
            }
            return result;
        }



        /// <summary>
        /// Rewrites XML with tab indentation and CRLF line breaks. For example,
        /// "&lt;a&gt;&lt;b/&gt;&lt;/a&gt;" becomes "&lt;a&gt;", a tab-indented "&lt;b /&gt;", then
        /// "&lt;/a&gt;" on separate lines. Any parse or write error returns the input unchanged.
        /// </summary>
        public string ReAlignxml(string xmlstring) {
            string result = xmlstring;
            try {
                StringBuilder sb = new StringBuilder();

                XmlWriterSettings ws = new XmlWriterSettings();
                ws.Indent = true;
                ws.IndentChars = "\t"; ws.NewLineChars = "\r\n";
                ws.NewLineHandling = NewLineHandling.Replace;
                ws.ConformanceLevel = ConformanceLevel.Auto;


                using (XmlWriter writer = XmlWriter.Create(sb, ws)) {
                    // NOTE: Fragment conformance level is used here because the incomming XML 
                    //       is expected to be a valid XML fragment, as opposed to a document.
                    //       Since we are merely outputting the format here, our incoming fragment
                    //       maybe without a root element and end up being mal-formed if we used a 
                    //       different value for conformance level.
                    XmlReaderSettings rs = new XmlReaderSettings();
                    rs.ConformanceLevel = ConformanceLevel.Fragment;
                    XmlReader rdr = XmlReader.Create(new System.IO.StringReader(xmlstring), rs);
                    // WriteNode copies every node from the reader, so several top-level elements
                    // in a fragment all come through.
                    writer.WriteNode(rdr, true);
                }

                return sb.ToString();
            } catch {
                return result;
            }
        }



    }
}
