/*
 * Backs a dialog for creating or editing a database repository connection: it holds the Repository
 * being edited, tests it, lists the databases on its server, edits its additional connection
 * parameters and writes the repository list to Repository.xml. Editing needs
 * LoadExistingRepository first, which sets IsNew to false and records the stored name. Test, save
 * and close then use that name to find the entry in the shared
 * TreeModelData.Instance.Repositories, put the stored name back on it and snapshot the list with
 * Clone before the edited name is applied again. Saving validates, tests, awaits a version check,
 * merges into the file's list, writes it, replaces the shared list and raises CloseTrigger.
 * Failures are logged, and listing databases and the save-time checks also show an alert.
 */
namespace Selvivik.Controls.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Configuration;
    using Selvivik.Common.Data;
    using Selvivik.Common.Events;
    using Selvivik.Common.Helper;
    using Selvivik.Common.Logging;
    using Selvivik.Common.Security;
    using Selvivik.Controls.DBUpgrade;
    using Selvivik.Controls.Views;
    using Selvivik.CommonControls.Views;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Microsoft.Win32;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Data;
    using static Selvivik.CommonControls.Views.PageParameters;

    /// <summary>
    /// Keeps per-dialog state in its fields, while the saved list lives in the shared TreeModelData
    /// singleton, which several actions here read and change.
    /// </summary>
    public class RepositoryViewModel : SelvivikViewModelBase
    {
        /// <summary>
        /// A new dialog starts with an empty Repository set to PostgreSql, so the PostgreSql branch
        /// of RetrieveAction applies until the type is changed.
        /// </summary>
        private Selvivik.Entities.Repository _repository = new Selvivik.Entities.Repository() { DBType = Selvivik.Entities.SupportedDBType.PostgreSql };

        /// <summary>
        /// True until LoadExistingRepository runs. It picks between the add and replace branches in
        /// save, and decides whether test, save and close touch the shared list by name.
        /// </summary>
        private bool _isNew = true;

        /// <summary>
        /// Brush for Message. TestRepositoryAction sets blue when the test passes and red when it
        /// fails.
        /// </summary>
        private System.Windows.Media.SolidColorBrush _messaage_color = System.Windows.Media.Brushes.Blue;

        /// <summary>
        /// Database names for the picker. RetrieveAction and ReloadSQLServerDatabases replace the
        /// whole list, because a List raises no change events of its own.
        /// </summary>
        private System.Collections.Generic.List<string> _databaseslist = new System.Collections.Generic.List<string>();

        private IsBusyModel _Is_busyModel;
        private string _message;
        private List<string> _oracleDriversList;       
        private ObservableCollection<OracleDriverType> _oracleDriverTypeCollection;
        private ObservableCollection<DBSSLMode> _sslModeCollection;

        /// <summary>
        /// Name the repository had when loaded for editing. Test, save and close use it to find the
        /// stored entry and to tell whether the user renamed it. CloseAction overwrites it with the
        /// selected repository's name.
        /// </summary>
        private string _oldRepositoryName = string.Empty;

        /// <summary>
        /// Holds the name the user typed while TestRepositoryAction puts the stored name back on
        /// the shared entry, so the typed name can be applied again afterwards.
        /// </summary>
        private string _EditRepositoryName = string.Empty;

        public IsBusyModel Is_BusyModel
        {
            get
            {
                // Created on first read, so bindings and the actions can call SetBusyIndicator
                // without a null check.
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }

                return _Is_busyModel;
            }

            set
            {
                _Is_busyModel = value;
                this.OnPropertyChanged(() => this.Is_BusyModel);
            }
        }

        public Repository Repository
        {
            get
            {
                return this._repository;
            }
            set
            {
                this._repository = value;
                this.OnPropertyChanged(() => this.Repository);
            }
        }

        public string Message
        {
            get
            {
                // Null is turned into an empty string and stored, so readers get an empty string
                // instead of null.
                if (string.IsNullOrEmpty(this._message))
                {
                    this._message = string.Empty;
                }

                return this._message;
            }

            set
            {
                this._message = value;
                this.OnPropertyChanged(() => this.Message);
            }
        }

        public bool IsNew
        {
            get
            {
                return this._isNew;
            }

            set
            {
                this._isNew = value;
                this.OnPropertyChanged(() => this.IsNew);
            }
        }

        public SolidColorBrush Message_Color
        {
            get
            {
                return this._messaage_color;
            }

            set
            {
                this._messaage_color = value;
                this.OnPropertyChanged(() => this.Message_Color);
            }
        }

        public List<string> Databaseslist
        {
            get
            {
                return this._databaseslist;
            }

            set
            {
                this._databaseslist = value;
                this.OnPropertyChanged(() => this.Databaseslist);
            }
        }

        public List<string> OracleDriversList
        {
            get
            {
                // Filled once, on first read, with two fixed display entries. A list set later
                // replaces it.
                if (_oracleDriversList == null)
                {
                    _oracleDriversList = new List<string>();
                    _oracleDriversList.Add("Direct");
                    _oracleDriversList.Add("Oracle Call Interface (OCI)");
                }

                return this._oracleDriversList;
            }

            set
            {
                this._oracleDriversList = value;
                this.OnPropertyChanged(() => this.OracleDriversList);
            }
        }

        public ObservableCollection<OracleDriverType> OracleDriverTypeCollection
        {
            get
            {
                if (_oracleDriverTypeCollection == null)
                {
                    // Enum.GetValues returns an OracleDriverType[] at run time, so the cast to
                    // IEnumerable<OracleDriverType> succeeds. The collection holds every declared
                    // value, ordered by underlying value.
                    _oracleDriverTypeCollection = new ObservableCollection<OracleDriverType>((Enum.GetValues(typeof(OracleDriverType)) as IEnumerable<OracleDriverType>).ToList());
                }

                return this._oracleDriverTypeCollection;
            }

            set
            {
                this._oracleDriverTypeCollection = value;
                this.OnPropertyChanged(() => this.OracleDriverTypeCollection);
            }
        }

        public ObservableCollection<DBSSLMode> SslModeCollection
        {
            get
            {
                if (_sslModeCollection == null)
                {
                    // Built the same way as OracleDriverTypeCollection and lists every DBSSLMode
                    // value.
                    _sslModeCollection = new ObservableCollection<DBSSLMode>((Enum.GetValues(typeof(DBSSLMode)) as IEnumerable<DBSSLMode>).ToList());
                }

                return this._sslModeCollection;
            }

            set
            {
                this._sslModeCollection = value;
                this.OnPropertyChanged(() => this.SslModeCollection);
            }
        }

        /// <summary>
        /// Switches to edit mode for an existing repository. It must run before test, save or close
        /// act on an existing entry, because they rely on IsNew being false and on the recorded
        /// name.
        /// </summary>
        public void LoadExistingRepository(Selvivik.Entities.Repository selectedRepository)
        {
            this.Repository = selectedRepository;
            // Recorded before any edit, so a later rename can be detected and undone on the shared
            // list.
            this._oldRepositoryName = selectedRepository.Name;
            this.IsNew = false;
            this.Repository.IsNew = false;
            this.OnPropertyChanged(() => this.Repository);
            // For SQL Server the database list is filled at once. ReloadSQLServerDatabases handles
            // its own errors, and any other exception is swallowed so loading the screen still
            // completes.
            if (this.Repository.DBType == Selvivik.Entities.SupportedDBType.SqlServer)
            {
                try
                {
                    this.ReloadSQLServerDatabases();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Makes a deep copy by serializing the collection to XML and reading it back, so the
        /// result shares no objects with the input. Changing a copy's Name or Password leaves the
        /// original untouched. Only what XmlHelper serializes survives the round trip.
        /// </summary>
        public RepositoryCollection Clone(RepositoryCollection collection)
        {
            string xml = XmlHelper.Serialize(collection);
            RepositoryCollection xrc = XmlHelper.Deserialize<RepositoryCollection>(xml);

            return xrc;
        }

        private DelegateCommand _HelpClickCommand;

        public DelegateCommand HelpClickCommand
        {
            get
            {
                if (_HelpClickCommand == null)
                {
                    _HelpClickCommand = new DelegateCommand(HelpClickAction);
                }

                return _HelpClickCommand;
            }
        }

        /// <summary>
        /// Runs only when the command parameter is a string, and its content is not read. The link
        /// comes from the shared help-link table under fixed repository and section codes, and
        /// Process.Start opens it. A failed lookup or launch is only logged.
        /// </summary>
        void HelpClickAction(object obj)
        {
            if (obj is string)
            {
                try
                {
                    string repcode = "RepositoryConnection";
                    string sectioncode = "Repository Options";
                    string linkadd = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink(repcode, sectioncode).ToString();
                    Process.Start(linkadd);

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }
        DelegateCommand _saveRepositoryCommand;
        public DelegateCommand SaveRepositoryCommand
        {
            get
            {
                if (this._saveRepositoryCommand == null)
                {
                    this._saveRepositoryCommand = new DelegateCommand(this.SaveRepositoryAction);
                }

                return this._saveRepositoryCommand;
            }
        }
        DelegateCommand _TestRepositoryCommand;
        public DelegateCommand TestRepositoryCommand
        {
            get
            {
                if (this._TestRepositoryCommand == null)
                {
                    this._TestRepositoryCommand = new DelegateCommand(this.TestRepositoryAction);
                }

                return this._TestRepositoryCommand;
            }
        }
        /// <summary>
        /// Tests the connection without saving. In edit mode it resets the shared entry to its
        /// stored name, snapshots the shared list and then re-applies the edited name. The snapshot
        /// therefore shows stored names while the live entry carries the edit. Because the method
        /// is async void, exceptions are caught here, and the finally clears the busy indicator
        /// after the awaited version check ends.
        /// </summary>
        private async void TestRepositoryAction(object objr)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                this._EditRepositoryName = Repository.Name;

                if (!this.IsNew)
                {
                    // Only on a rename: the shared entry is looked up by the edited name and given
                    // the stored name back, so the clone taken next lists stored names.
                    if (this.Repository.Name != this._oldRepositoryName)
                    {
                        TreeModelData.Instance.Repositories.Where(w => w.Name == Repository.Name).FirstOrDefault().Name = this._oldRepositoryName;
                    }
                }

                RepositoryCollection cloneRepColl = null;
                cloneRepColl = Clone(TreeModelData.Instance.Repositories);

                bool status = false;

                if (this.IsNew == false)
                {
                    // Re-fetches the entry by its stored name, making Repository the shared
                    // instance, then puts the edited name back on it. Example: stored 'Sales',
                    // typed 'Sales2'. The clone holds 'Sales', the shared entry ends as 'Sales2'
                    // and the third TestRepository argument is true.
                    this.Repository = TreeModelData.Instance.Repositories.Where(w => w.Name == this._oldRepositoryName).FirstOrDefault();
                    this.Repository.Name = this._EditRepositoryName;
                    if (this.Repository.Name != this._oldRepositoryName)
                    {
                        status = RepositoryUpgrade.TestRepository(this.Repository, cloneRepColl, true);
                    }
                    else
                    {
                        status = RepositoryUpgrade.TestRepository(this.Repository, cloneRepColl, false);
                    }
                }
                else
                {
                    // A new repository is tested with no list and the flag false, since there is
                    // no stored name to compare against.
                    status = RepositoryUpgrade.TestRepository(this.Repository, null, false);
                }

                if (status == true)
                {
                    var bc = new BrushConverter();
                    var b1 = (System.Windows.Media.Brush)bc.ConvertFrom("#FF514F50");
                    b1.Freeze();

                    this.Message_Color = Brushes.Blue;
                    this.Message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV118").ToString();

                    // On a passed test, CheckRepositoryVersion is awaited with a new log window. A
                    // false result closes the screen, the same rule SaveRepositoryAction follows.
                    logwindow window = new logwindow();
                    var formupdatestatus = await RepositoryUpgrade.CheckRepositoryVersion(this.Repository, window);


                    if (!formupdatestatus)
                    {
                        this.CloseTrigger = true;
                    }
                }
                else
                {
                    var bc = new BrushConverter();
                    var b1 = (System.Windows.Media.Brush)bc.ConvertFrom("#FF514F50");
                    b1.Freeze();

                    // A failed test only shows the red message and leaves the screen open.
                    this.Message_Color = Brushes.Red;
                    this.Message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV119").ToString();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on success, on failure and after exceptions, so the indicator is switched
                // off in each case.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        DelegateCommand _CloseCommand;
        public DelegateCommand CloseCommand
        {
            get
            {
                if (this._CloseCommand == null)
                {
                    this._CloseCommand = new DelegateCommand(this.CloseAction);
                }

                return this._CloseCommand;
            }
        }
        DelegateCommand _DBFileCommand;
        /// <summary>
        /// Gets the Firebird database file selection command.
        /// </summary>
        public DelegateCommand DBFileCommand
        {
            get
            {
                if (this._DBFileCommand == null)
                {
                    this._DBFileCommand = new DelegateCommand(this.DBFileAction);
                }

                return this._DBFileCommand;
            }
        }
        /// <summary>
        /// Lets the user pick a .fdb file. The path is stored only when ShowDialog returns true,
        /// since its nullable result is read through .Value.
        /// </summary>
        void DBFileAction(object obj)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.FileName = "Database File"; // Default file name
            dialog.DefaultExt = ".fdb"; // Default file extension
            // With the extension '.fdb' the filter becomes 'Documents (.fdb)|*.fdb'.
            dialog.Filter = string.Format("Documents ({0})|*{0}", ".fdb"); // Filter files by extension
            if (dialog.ShowDialog().Value)
            {
                string filename = dialog.FileName;
                Repository.Path = filename;
            }
        }
        DelegateCommand _RetrieveCommand;
        /// <summary>
        /// Gets a point to SQLServer database which retrieve database lists in that instance.
        /// </summary>
        public DelegateCommand RetrieveCommand
        {
            get
            {
                if (this._RetrieveCommand == null)
                {
                    this._RetrieveCommand = new DelegateCommand(this.RetrieveAction);
                }

                return this._RetrieveCommand;
            }
        }
        /// <summary>
        /// Set to true by CloseAction, by a completed save and by a false version check. The setter
        /// raises a change notification so a binding can react to it.
        /// </summary>
        private bool _closeTrigger;

        public bool CloseTrigger
        {
            get
            {
                return this._closeTrigger;
            }

            set
            {
                this._closeTrigger = value;
                this.OnPropertyChanged(() => this.CloseTrigger);
            }
        }
        /// <summary>
        /// To perform action to retrieve databse list in SQLServer.
        /// </summary>
        /// <param name="objr"></param>
        void RetrieveAction(object objr)
        {
            // PostgreSql goes through DBManager, and every other DBType falls to
            // ReloadSQLServerDatabases. This catch only sees errors from the PostgreSql branch or
            // the busy indicator, because ReloadSQLServerDatabases catches its own.
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                if (Repository.DBType == SupportedDBType.PostgreSql)
                {
                    // The repository is registered with DBManager first, so it can then be read
                    // back from DBManager.Databases under its Display_name.
                    DBManager.AddDatabase(this.Repository);
                    Database db = DBManager.Databases[Repository.Display_name];
                    Postgresql postgresql = new Postgresql();
                    Databaseslist = postgresql.GetDatabaseList(db);

                }
                else
                {
                    ReloadSQLServerDatabases();
                }
            }
            catch (Exception ex)
            {
                // Logging and the alert run inside the dispatched action. The message code is read
                // twice, once for the alert content and once as text for the log.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                });
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Fills Databaseslist from the SQL Server instance at Host and Port. On failure it shows
        /// the same alert as RetrieveAction and keeps the old list, because Databaseslist is
        /// assigned only after every row is read.
        /// </summary>
        void ReloadSQLServerDatabases()
        {
            try
            {
                string conString = string.Empty;
                // Windows authentication is used when sqlserverAuthType equals that enum member's
                // int value, and any other value uses UserName and Password. Example: Host 'db1'
                // and Port 1433 with Windows authentication give 'Server=db1,1433;Integrated
                // Security=SSPI;'.
                if (Repository.sqlserverAuthType == (int)SupportedSQLServerAuthType.WindowsAuthentication)
                {
                    conString = "Server=" + Repository.Host + "," + Repository.Port + ";Integrated Security=SSPI;";
                }
                else
                {
                    conString = "Server=" + Repository.Host + "," + Repository.Port + ";UID=" + Repository.UserName + ";PWD=" + Repository.Password + ";";
                }
                DataSet ds = RepositoryUpgrade.GetDatabaseList(conString);
                List<string> dbList = new List<string>();
                // Reads only the first table and takes each row's NAME column, trimmed and
                // upper-cased, so ' master ' becomes 'MASTER'. A DataSet with no tables throws
                // here and ends in the catch.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    dbList.Add(ds.Tables[0].Rows[i]["NAME"].ToString().Trim().ToUpper());
                }
                Databaseslist = dbList;
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                });
            }
        }
        /// <summary>
        /// To perform close the window.
        /// </summary>
        /// <param name="objr"></param>
        void CloseAction(object objr){
            // Cancels editing. In edit mode the stored name goes back on the shared entry, then
            // the selected repository's data is reloaded and Repository points at the entry with
            // that name.
            try
            {
                if (this.IsNew == false)
                {
                    TreeModelData.Instance.repositorychanged = false;
                    TreeModelData.Instance.Repositories.Where(w => w.Name == this.Repository.Name).FirstOrDefault().Name = this._oldRepositoryName;
                }
                // The name is taken before LoadRepositoryData(null) and used afterwards to find
                // the entry in Repositories, instead of keeping the earlier object reference.
                this._oldRepositoryName = TreeModelData.Instance.SelectedRepository.Name;
                TreeModelData.Instance.LoadRepositoryData(null);
                this.Repository = TreeModelData.Instance.Repositories.Where(w => w.Name == this._oldRepositoryName).FirstOrDefault();
                TreeModelData.Instance.SelectedRepository = this.Repository;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // Outside the try, so the screen closes even when the restore or the reload throws.
            this.CloseTrigger = true;
        }
        DelegateCommand _editConnectionParametersCommand;
        public DelegateCommand EditConnectionParametersCommand
        {
            get
            {
                if (this._editConnectionParametersCommand == null)
                {
                    this._editConnectionParametersCommand = new DelegateCommand(this.EditConnectionParametersAction);
                }

                return this._editConnectionParametersCommand;
            }
        }

        /// <summary>
        /// To perform additional parameters action.
        /// </summary>
        /// <param name="obj"></param>
        void EditConnectionParametersAction(object obj){
            // Subscribes to the shared OnParametersSave event only while the modal window is open.
            // The finally unsubscribes and clears the rows, so a save from a later dialog does not
            // reach this view model through a leftover handler. Rows are built from
            // AdditionalParameters before the window opens, and the PageParameters view binds to
            // this view model.
            try
            {
                EventsHandler.OnParametersSave += EventsHandler_OnConnectionParametersSave;
                this.CreateParameterCollection(Repository);
                RadWindow window = new RadWindow();
                window.Header = "Additional Parameters";
                window.Height = 580;
                window.Width = 680;
                window.Owner = Application.Current.MainWindow;
                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                window.ResizeMode = System.Windows.ResizeMode.NoResize;
                window.VerticalAlignment = VerticalAlignment.Top;
                var pageContext = new Selvivik.CommonControls.Views.PageParameters { DataContext = this, Id = Repository.Id };
                window.Content = pageContext;
                // ShowDialog blocks until the window closes, so the finally runs only after the
                // user has finished.
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Setting null drops the rows, and the getter creates a new empty collection on
                // its next read.
                this.AdditionalParametersCollection = null;
                EventsHandler.OnParametersSave -= EventsHandler_OnConnectionParametersSave;
            }
        }
        /// <summary>
        /// Raise once save the additional parameters and return the result.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EventsHandler_OnConnectionParametersSave(object sender, CommonEventArgs e)
        {
            // Rebuilds AdditionalParameters from the rows in e.Tag. Tag must be an ICollectionView
            // over an ObservableCollection of Entities.PageParameters, otherwise the cast throws
            // and is logged. Each row adds 'name=value;', so rows a/1 and b/2 give 'a=1;b=2;'.
            // Trim removes only whitespace, so the final ';' stays. A null Tag leaves the
            // parameters unchanged.
            try
            {
                int id = e.Id;
                if (e.Tag != null)
                {
                    string concatstring = string.Empty;
                    ICollectionView cvtag = (ICollectionView)e.Tag;
                    ObservableCollection<Selvivik.Entities.PageParameters> ocollection = (ObservableCollection<Selvivik.Entities.PageParameters>)cvtag.SourceCollection;

                    foreach (Selvivik.Entities.PageParameters parameter in ocollection)
                    {
                        concatstring += string.Format("{0}={1};", parameter.Parameter_Name, parameter.Parameter_Value);
                    }
                    this.Repository.AdditionalParameters = concatstring.Trim();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private ICollectionView _Parameters_Collection;
        /// <summary>
        /// To get the collections from additinalparameters.
        /// </summary>
        public ICollectionView Parameters_Collection
        {
            // Built lazily by copying each row of AdditionalParametersCollection into a new
            // Entities.PageParameters and wrapping the copies in a Telerik
            // QueryableCollectionView. The view therefore edits the copies, not the source rows.
            // Setting it to null, as CreateParameterCollection does, makes the next read rebuild
            // it.
            get
            {
                if (_Parameters_Collection == null)
                {
                    ObservableCollection<Selvivik.Entities.PageParameters> OCollection = new ObservableCollection<Selvivik.Entities.PageParameters>();
                    foreach (var row in this.AdditionalParametersCollection)
                    {
                        Selvivik.Entities.PageParameters pageparameters = new Selvivik.Entities.PageParameters();
                        OCollection.Add(new Selvivik.Entities.PageParameters(row.Parameter_Name, row.Parameter_Value, row.Parameter_Type, row.Prompt_Data_List, row.Cognos_Parameter_Value, row.Selected_Cognos_PromptValueType,row.Parameter_Crystal_Type, row.Parameter_Attribute_Type, row.BIP_Parameter_Type, row.Prompt_Data_List_MS, row.MS_Parameter_Value, row.Selected_MS_PromptValueType, row.Prompt_Data_List_MS_Key, row.Is_Required));
                    }
                    _Parameters_Collection = new QueryableCollectionView(OCollection);
                }
                return _Parameters_Collection;
            }
            set
            {
                this._Parameters_Collection = value;
                this.OnPropertyChanged(() => this.AdditionalParametersCollection);
            }
        }

        private ObservableCollection<Parameter_Collection_Values> _additionalParametersCollection;
        /// <summary>
        /// To get the collections from additinalparameters.
        /// </summary>
        public ObservableCollection<Parameter_Collection_Values> AdditionalParametersCollection
        {
            // Created empty on first read, so Clear and Add in CreateParameterCollection work
            // after the finally in EditConnectionParametersAction has set it to null.
            get
            {
                if (_additionalParametersCollection == null)
                {
                    _additionalParametersCollection = new ObservableCollection<Parameter_Collection_Values>();
                }
                return _additionalParametersCollection;
            }
            set
            {
                this._additionalParametersCollection = value;
                this.OnPropertyChanged(() => this.AdditionalParametersCollection);
            }
        }

        /// <summary>
        /// Parses AdditionalParameters into rows. Pairs are split on ';' and then on '=', dropping
        /// empty pieces, and each piece is trimmed and kept as stored, as the connection string
        /// takes it. For example, "a=1;;b=x%3Dy" gives a/1 and b/"x%3Dy". In "c=1=2" only c/1 is
        /// kept, because pieces after the second are ignored. A pair with no value gets a name only.
        /// </summary>
        private void CreateParameterCollection(Selvivik.Entities.Repository _dbModel)
        {
            // Clearing happens before the try, so rows from an earlier dialog do not survive even
            // when parsing fails. A null AdditionalParameters makes Split throw, and the catch
            // logs it and leaves the collection empty. In '=5', RemoveEmptyEntries drops the empty
            // name, so the pair yields name '5' with no value.
            this.AdditionalParametersCollection.Clear();
            try
            {
                if (_dbModel != null)
                {
                    string keyvalue = string.Empty;
                    string[] keyvaluepairsplitter = new string[] { ";" };
                    string[] keyvaluesplitter = new string[] { "=" };
                    string parametername = string.Empty;
                    string parametervalue = string.Empty;

                    string[] keyvaluepairs = _dbModel.AdditionalParameters.Split(keyvaluepairsplitter, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string pair in keyvaluepairs)
                    {
                        string[] keyvalues = pair.Split(keyvaluesplitter, StringSplitOptions.RemoveEmptyEntries);
                        Parameter_Collection_Values param = new Parameter_Collection_Values();
                        param.model_id = _dbModel.Id;
                        if (keyvalues.Length >= 1)
                        {
                            param.Parameter_Name = keyvalues[0].Trim();
                        }
                        if (keyvalues.Length >= 2)
                        {
                            param.Parameter_Value = keyvalues[1].Trim();
                        }
                        this.AdditionalParametersCollection.Add(param);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Clears the cached view in every case, so the next read of Parameters_Collection
                // reflects the rows just built.
                this.Parameters_Collection = null;
            }
        }
        /// <summary>
        /// The method will attempt to save the repository.
        /// </summary>
        /// <param name="objr"></param>
        private async void SaveRepositoryAction(object objr)
        {
            // Steps run in order: restore the stored name and clone, validate, test the
            // connection, await the version check, then merge into the file's list and write it.
            // Each failed step shows an alert and returns without writing, and the finally still
            // clears the busy indicator. The shared list is replaced only after the file has been
            // written.
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                string editedName = this.Repository.Name;
                // In edit mode the shared entry found by the current name gets the stored name
                // before the clone, so the clone lists stored names. The edited name is put back
                // on Repository right after.
                if (!this.IsNew)
                {
                    TreeModelData.Instance.repositorychanged = false;
                    TreeModelData.Instance.Repositories.Where(w => w.Name == this.Repository.Name).FirstOrDefault().Name = this._oldRepositoryName;
                }

                RepositoryCollection cloneRepColl = null;
                cloneRepColl = Clone(TreeModelData.Instance.Repositories);
                this.Repository.Name = editedName;
                // When validation fails, the alert shows Repository.ErrorMessage as Validate left
                // it.
                bool valid = this.Repository.Validate();

                if (valid == false)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = Repository.ErrorMessage,
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, Repository.ErrorMessage);
                    });
                    return;
                }
                else
                {
                    if (!this.IsNew)
                    {
                        // A rename is checked against the other stored names, as in TestRepositoryAction.
                        // Here a change of case or surrounding spaces only is not a rename, while
                        // TestRepositoryAction compares the names exactly.
                        valid = RepositoryUpgrade.TestRepository(this.Repository, cloneRepColl, !this.Repository.Name.Trim().Equals(this._oldRepositoryName.Trim(), StringComparison.OrdinalIgnoreCase));
                    }
                    else
                    {
                        valid = RepositoryUpgrade.TestRepository(this.Repository, null, false);
                    }
                    if (!valid)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV046"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV046").ToString());
                        });

                        return;
                    }
                }

                logwindow window = new logwindow();
                var formupdatestatus = await RepositoryUpgrade.CheckRepositoryVersion(this.Repository, window);

                // A false version-check result closes the screen and nothing is saved.
                if (!formupdatestatus)
                {
                    this.CloseTrigger = true;
                    return;
                }

                RepositoryCollection newcollection = null;
                string filePath = Path.Combine(ConfigurationHelper.AppDirectory, "Repository");
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                string fullname = Path.Combine(filePath, "Repository.xml");
                // When the file exists, its list is loaded and each Password and Login_Password
                // goes through Crypt with false. The write below applies Crypt with true to a
                // clone, so the in-memory list keeps the form the false call gives while the file
                // gets the other form. Without a file, the merge starts from an empty collection.
                if (Directory.Exists(filePath) && File.Exists(fullname))
                {
                    newcollection = XmlHelper.Deserialize<RepositoryCollection>(File.ReadAllText(fullname));
                    foreach (var rep in newcollection)
                    {
                        rep.Password = SecurityCryptography.Crypt(rep.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                        rep.Login_Password = SecurityCryptography.Crypt(rep.Login_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                    }
                }
                if (newcollection == null)
                {
                    newcollection = new RepositoryCollection();
                }
                // A new repository whose name is already in the file is refused when its Id is 0.
                // With a non-zero Id, the file entry with that Id is removed first and the
                // repository is added at the end.
                if (this.IsNew)
                {
                    if (newcollection.Where(w => w.Name == Repository.Name).FirstOrDefault() != null)
                    {
                        if (Repository.Id == 0)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV047"),
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV047").ToString());
                            });

                            return;
                        }
                        else
                        {
                            newcollection.Remove(newcollection.Where(r => r.Id == Repository.Id).FirstOrDefault());
                        }
                    }
                    newcollection.Add(this.Repository);
                }
                else
                {
                    // Editing keeps the position: the index of the entry with the same Id is taken
                    // before the entry with the stored name is removed. Example: [A, B, C] with B
                    // renamed to B2 gives index 1, B is removed, and the result is [A, B2, C].
                    int index = newcollection.IndexOf(newcollection.Where(r => r.Id == Repository.Id).FirstOrDefault());
                    newcollection.Remove(newcollection.Where(r => r.Name == this._oldRepositoryName).FirstOrDefault());
                    newcollection.Insert(index, this.Repository);
                }

                // Overwrites the file instead of appending. Crypt is applied to a clone, so
                // newcollection, which becomes the shared list, is not changed by it.
                using (StreamWriter sw = new StreamWriter(fullname, false))
                {
                    var newCollectionForWrite = Clone(newcollection);
                    foreach (var rep in newCollectionForWrite)
                    {
                        rep.Password = SecurityCryptography.Crypt(rep.Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                        rep.Login_Password = SecurityCryptography.Crypt(rep.Login_Password, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                    }
                    sw.Write(XmlHelper.Serialize(newCollectionForWrite));
                    sw.Flush();
                }
                // The shared list and selection are replaced only after the write succeeds.
                // RaiseOnInitalize then announces the change with IsInitialize true before the
                // screen closes.
                TreeModelData.Instance.Repositories = newcollection;
                TreeModelData.Instance.SelectedRepository = this.Repository;

                EventsHandler.RaiseOnInitalize(this, new CommonEventArgs() { IsInitialize = true });
                try
                {
                    this.CloseTrigger = true;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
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
    }
}
