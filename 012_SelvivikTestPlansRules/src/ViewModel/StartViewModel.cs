/*
 * Backs the start step of a rule editor. It holds the RuleItem being edited, the ProgressBarItem
 * step that carries it and a busy indicator, and it exposes commands to navigate, save and build a
 * data model. OnViewModelLoaded needs CurrentStep to be set first: it reads the rule from the
 * step's parameters, reloads it from the selected repository when it already has an id, refreshes
 * the rule's list of data models and writes the rule and its settings back into the step.
 * SaveAction inserts or updates the rule in that repository, and NavigationAction publishes the
 * step so the host moves on to "Rule". AddDataModelAction builds a two-level database model tree,
 * opens the model editor dialog and then reloads the model list.
 */
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Rules.Data;
using Selvivik.TestPlans.Rules.Views;
using Korzh.EasyQuery.ModelEditor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.TestPlans.Rules.ViewModel
{
    /// <summary>
    /// Every setter here raises a change notification through OnPropertyChanged, so a new value
    /// assigned to a property is picked up by the bound view.
    /// </summary>
    public class StartViewModel : SchedulerViewModelBase, IViewModel
    {
        private string _message = string.Empty;

        #region Constructors
        public StartViewModel()
        {
        }

        #endregion Constructors

        #region Commands
        private DelegateCommand<string> _navigationCommand;
        /// <summary>
        /// The command is created on first read, so every binding gets the same instance.
        /// NavigationAction ignores its string argument and always targets "Rule".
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

        private DelegateCommand _AddDataModelCommand;
        /// <summary>
        /// The handler is async void, so the command returns to its caller as soon as the first
        /// await inside AddDataModelAction yields.
        /// </summary>
        public DelegateCommand AddDataModelCommand
        {
            get
            {
                if (_AddDataModelCommand == null)
                {
                    _AddDataModelCommand = new DelegateCommand(AddDataModelAction);
                }
                return _AddDataModelCommand;
            }
        }

        private DelegateCommand _saveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(SaveAction);
                }
                return _saveCommand;
            }
        }

        #endregion Commands

        #region Properties

        private IsBusyModel _Is_busyModel;
        /// <summary>
        /// The model is created on first read, so the handlers can call SetBusyIndicator without a
        /// null check. Replacing it raises a notification so the busy overlay follows the new
        /// instance.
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

        private LabelView _labelControl;
        /// <summary>
        /// The view is built from the Rule_Item of the moment it is first read. A later change to
        /// Rule_Item does not rebuild it; only assigning a new view through this setter does.
        /// </summary>
        public LabelView LabelControl
        {
            get
            {
                if (_labelControl == null)
                {
                    _labelControl = new LabelView(Rule_Item, null);
                }
                return _labelControl;
            }
            set
            {
                _labelControl = value;
                OnPropertyChanged(() => LabelControl);
            }
        }

        private ProgressBarItem _currentStep;
        /// <summary>
        /// The step stays null until the hosting view sets it. OnViewModelLoaded returns early
        /// while it is null, but NavigationAction reads it directly.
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
        /// Starts as an empty RuleItem so bindings have a target before OnViewModelLoaded replaces
        /// it with the rule taken from the step.
        /// </summary>
        private RuleItem _ruleitem = new RuleItem();
        public RuleItem Rule_Item
        {
            get
            {
                return _ruleitem;
            }
            set
            {
                _ruleitem = value;
                OnPropertyChanged(() => Rule_Item);
            }
        }

        /// <summary>
        /// Builds a DBModel for the selected repository, fills in its children and their children,
        /// hands the tree to a ModelEditorForm shown as a modal dialog, and then refreshes
        /// Rule_Item's model list.
        /// </summary>
        private async void AddDataModelAction()
        {
            try
            {
                // Data Model Creation

                var viewmodelDataModelBuilderView = new ModelEditorForm();
                // Every connection detail of the new model is taken from the repository selected
                // in the tree.
                var repository = TreeModelData.Instance.SelectedRepository;

                // Setting informations of Db_model_source

                var db_model_source = new DBModel();
                db_model_source.CreateDBModel(repository);
                db_model_source.DBType_Connection = repository.DBType_Connection;
                // The repository's node, whose views and their columns are read below.
                db_model_source.ModelType = BIModelType.Database_Connection;

                // The id is read from the newly created editor. It names the SQLite file below
                // and, when it is zero, sets the editor's new-model flag.
                var modelid = viewmodelDataModelBuilderView.ModelId;
                db_model_source.DataModelId = modelid;

                // Computing the database connection string
                if ((repository.DBType == SupportedDBType.Oracle) || (repository.DBType == SupportedDBType.SqlServer) || (repository.DBType == SupportedDBType.MongoDB))
                {
                    // The repository is registered with DBManager and then looked up again by
                    // Display_name to obtain its connection string, so that lookup depends on the
                    // display name being the key.
                    DBManager.AddDatabase(repository);
                    var q = DBManager.Databases[repository.Display_name];
                    var csqlite = q.ConnectionString;

                    db_model_source.ConnectionString = csqlite;
                }
                else
                {
                    // Every other type points at a per-model SQLite file, e.g. model id 7 gives
                    // Database\SelvivikSQLLite7.db under the app directory, with owner "main".
                    var dbname = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + modelid + ".db").ToString();
                    var cstr = "Data Source=" + dbname.ToString() + ";Version=3;New=False;Compress=True;";
                    db_model_source.ConnectionString = cstr;
                    db_model_source.Owner_Name = "main";
                }

                // Schema List
                var owner_names = new List<string>();

                // -- For DB2 OWNER_NAME = Schema 
                if (repository.DBType_Connection == SupportedDBType_Connection.DB2 && (!owner_names.Contains(db_model_source.Owner_Name)))
                {
                    // The Contains checks keep each owner name in the list only once.
                    owner_names.Add(db_model_source.Owner_Name);
                }

                // MongoDB drops any earlier entry and uses only the repository's SchemaName. Other
                // types append the repository user name when it is not already present. For
                // example, DB2 owner "A" with user "B" gives [A, B], while owner and user both "A"
                // give [A].
                if (repository.DBType == SupportedDBType.MongoDB)
                {
                    owner_names = new List<string>();
                    owner_names.Add(repository.SchemaName);
                }
                else if (!owner_names.Contains(db_model_source.Repository.UserName))
                {
                    owner_names.Add(db_model_source.Repository.UserName);
                }

                List<string> dbCollection = new List<string>();
                List<DBModel> dbModelChildrenCollection = new List<DBModel>(); 


                // The direct children are fetched off the UI thread. Then, one await per child,
                // each child's own children are fetched and attached, so the tree ends up two
                // levels deep. dbCollection collects the child names in the same order.
                if (repository.DBType_Connection == SupportedDBType_Connection.DB2)
                {
                    dbModelChildrenCollection = await System.Threading.Tasks.Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(db_model_source));
                    foreach (var lr in dbModelChildrenCollection)
                    {

                        dbCollection.Add(lr.Name);
                        var ry = await System.Threading.Tasks.Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(lr));
                        lr.Children = new DBModelCollection(ry);
                    }
                }
                else
                {
                    dbModelChildrenCollection = await System.Threading.Tasks.Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(db_model_source));
                    foreach (var lr in dbModelChildrenCollection)
                    {
                        dbCollection.Add(lr.Name);
                        var ty = await System.Threading.Tasks.Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(lr));
                        lr.Children = new DBModelCollection(ty);
                    }
                }

                // The children are attached only when at least one was found. Otherwise Children
                // stays as CreateDBModel left it.
                if (dbModelChildrenCollection != null && dbModelChildrenCollection.Count > 0)
                {
                    if (db_model_source.Children == null)
                    {
                        db_model_source.Children = new DBModelCollection();
                    }
                    dbModelChildrenCollection.ForEach(f => db_model_source.Children.Add(f));
                }
                ///Dbcomp Callback For ModelEditorForm
                await viewmodelDataModelBuilderView.ModelEditorFormConstructorMethod(false, db_model_source, dbCollection, (modelid != 0 ? false : true),owner_names, false, "DBCOMP",0,0, modelid);
                // Making the main window the owner keeps the dialog above it. ShowDialog blocks
                // until the editor closes, so the reload below sees its result.
                viewmodelDataModelBuilderView.Owner = Application.Current.MainWindow;
                viewmodelDataModelBuilderView.ShowDialog();
                // Reload the model list after the editor closes so a newly built model shows up in
                // the rule, chosen for it when the editor stored it (else the rule keeps its model).
                var chosen = viewmodelDataModelBuilderView.ModelId != 0 ? viewmodelDataModelBuilderView.ModelId : (Rule_Item.Rule_DataModel != null ? Rule_Item.Rule_DataModel.Id : 0);
                Rule_Item.Rule_Data_Models = DBManager.GetAllDataModel(TreeModelData.Instance.SelectedRepository);
                Rule_Item.Rule_DataModel = Rule_Item.Rule_Data_Models.FirstOrDefault(r => r.Id == chosen);
                OnPropertyChanged(() => Rule_Item);
            }
            catch (Exception ex)
            {
                // Failures anywhere in the method, including the awaited fetches, end up here and
                // are only logged. Because the method is async void, nothing propagates to the
                // command.
                Logger4Net.WriteException(ex);
            }
        }

        #endregion Properties

        #region Private Members
        /// <summary>
        /// Moves the wizard forward by publishing CurrentStep through the application event
        /// aggregator with NavigateToName set to "Rule".
        /// </summary>
        private void NavigationAction(string obj)
        {
            // On a client that is already busy, an alert with the message for the given code is
            // shown and navigation stops. On a server, navigation goes ahead even while busy.
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273"),
                    Header = "Alert",
                    Owner = (ContentControl)Application.Current.MainWindow
                });
                return;
            }
            try
            {
                // The first busy text is replaced at once by the message set on the next line.
                Is_BusyModel.SetBusyIndicator(true, $"Navigating ...");
                Is_BusyModel.ChangeMessage("Saving rule details.. Please wait...");
                // IsBack false marks this as a forward move for whoever handles the published
                // step.
                CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, false);
                CurrentStep.NavigateToName = "Rule";
                EventAggManager.Publish(this.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on success and on failure. The early return above comes before the try, so
                // that path leaves the indicator as it was.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Does nothing on a server. An Id of 0 is inserted with SaveRules and a positive Id is
        /// updated with UpdateRules; a negative Id reaches neither call but still has its unsaved
        /// flag cleared.
        /// </summary>
        private void SaveAction()
        {
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                {
                    return;
                }
                Logger4Net.Write(LogLevel.Info, "Save rule details on save action.");
                Is_BusyModel.SetBusyIndicator(true, $"Saving rule details on save action.. Please wait...");
                ConfigurationHelper.SetCultureSettings();
                if (Rule_Item.Id == 0)
                {
                    DBHelper.SaveRules(Rule_Item, TreeModelData.Instance.SelectedRepository);
                }
                else if (Rule_Item.Id > 0)
                {
                     DBHelper.UpdateRules(Rule_Item, TreeModelData.Instance.SelectedRepository);
                }
                
                // This line is reached only when the save did not throw, so a failed save leaves
                // Has_UnsavedData set.
                Rule_Item.Has_UnsavedData = false;
                OnPropertyChanged(() => Rule_Item);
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
        #endregion Private Members


        #region IViewModel
        /// <summary>
        /// Part of IViewModel; forwards to this object's Dispose.
        /// </summary>
        public void DisposeViewModel()
        {
            this.Dispose();
        }
        /// <summary>
        /// Reloads only the list of models. Rule_DataModel is left alone, so it may hold an
        /// instance that is not in the new list.
        /// </summary>
        public void RefreshModelLoaded()
        {
            Rule_Item.Rule_Data_Models = DBManager.GetAllDataModel(TreeModelData.Instance.SelectedRepository);
            OnPropertyChanged(() => Rule_Item);
        }
        /// <summary>
        /// Must run after CurrentStep is assigned. It returns early, doing nothing, when the step
        /// or its parameters are missing.
        /// </summary>
        public void OnViewModelLoaded()
        {
            try
            {
                // The indicator is set before the null checks, so the finally block also clears it
                // when the method returns early.
                Is_BusyModel.SetBusyIndicator(true, $"Loading rule data...");
                if (CurrentStep == null)
                {
                    return;
                }
                if (CurrentStep.Parameters == null)
                {
                    return;
                }
                Rule_Item = CurrentStep.Parameters.GetParameterValue(ConstantNames.RuleItem) as RuleItem;
                if (Rule_Item != null)
                {
                    // A saved rule is read again from the repository by its id.
                    if (Rule_Item.Id > 0)
                    {
                        // When LoadRules yields no row, the rule taken from the parameters is
                        // kept.
                        Rule_Item = DBHelper.LoadRules(Rule_Item, TreeModelData.Instance.SelectedRepository).FirstOrDefault() ?? Rule_Item;
                    }
                    // The selected model is matched by Id against the freshly loaded list, so the
                    // rule holds an instance from that list; no match (or no model yet) leaves it null.
                    var rd = Rule_Item.Rule_DataModel;
                    Rule_Item.Rule_Data_Models = DBManager.GetAllDataModel(TreeModelData.Instance.SelectedRepository);
                    Rule_Item.Rule_DataModel =
                        Rule_Item.Rule_Data_Models.Where(r => rd != null && r.Id == rd.Id).FirstOrDefault();
                    // The reloaded rule and its settings are written back so that later steps
                    // reading these parameters see the same instances.
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.RuleItem, Rule_Item);
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Rule_Item.Settings);
                }
                // The step is marked saved unless the rule reports itself as new.
                CurrentStep.IsSaved = !Rule_Item.IsNew;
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
        
        private CancellationTokenSource _Task_Canceller;
        /// <summary>
        /// The source is created on first read. Assigning a new one raises a change notification.
        /// </summary>
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                if (_Task_Canceller == null)
                {
                    this._Task_Canceller = new CancellationTokenSource();
                }
                return _Task_Canceller;
            }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }
        #endregion IViewModel

    }
}
