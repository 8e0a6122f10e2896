/*
 * Drives the form that creates or edits one database connection. Commands bound to the view
 * validate the DBConnection model, test it against its database (and, for ETL models, against the
 * ETL credential service and server), then insert or update it in the selected repository and
 * reload the connection tree. DBConnection is the state that every command reads and writes. The
 * load hooks must run after Current_Parameters is set, because they swap in the model passed
 * there. Progress and errors go to Help_Text through DispatchDBText and are coloured by
 * HelpDBForeground, blue for progress or success and red for failure; SQL Server database and ODBC
 * DSN pickers are filled on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Controls.DBUpgrade;
using Selvivik.Data;
using Selvivik.Entities;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.Win32;
using ODBCMngr;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Selvivik.Controls.ViewModel {
    /// <summary>
    /// Every command property below creates its DelegateCommand on first read and keeps that
    /// instance, so each binding sees the same command object for the life of the view model.
    /// </summary>
    public class DB_New_ConnViewModel : ViewModelBase, IViewModel {
        #region Constructor

        /// <summary>
        /// Does no setup of its own; members build themselves lazily on first read, and
        /// DBConnection is replaced when a load hook runs.
        /// </summary>
        public DB_New_ConnViewModel() {
        }

        #endregion Constructor

        #region Properties

        #region HelpClickCommand

        private DelegateCommand _HelpClickCommand;

        public DelegateCommand HelpClickCommand {
            get {
                return ( _HelpClickCommand ??
                         ( _HelpClickCommand = new DelegateCommand( HelpClickAction ) ) );
            }
        }

        /// <summary>
        /// The parameter only acts as a gate: it must be a string that splits on backslash or '#'
        /// into more than two parts. For example "a\b#c" gives three parts and proceeds, while
        /// "a#b" gives two and does nothing. The parts themselves are never read; the help key and
        /// description come from the connection type instead.
        /// </summary>
        private void HelpClickAction(object obj) {
            if(( obj is string )) {
                try {
                    string helpTopic = obj.ToString();
                    string[] values = helpTopic.Split(new char[] {'\\', '#'});
                    if(values.Count() > 2) {
                        string key = "";
                        string description = "";
                        // Connection types without a case here leave key and description as empty
                        // strings before the lookup.
                        switch( DBConnection.DBType_Connection ) {
                            case SupportedDBType_Connection.Oracle:
                                key = "DBOracleConnection";
                                description = "Oracle Connection Details";
                                break;

                            case SupportedDBType_Connection.PostgreSql:
                                key = "DBPostgresqlConnection";
                                description = "PostgreSQL Connection Details";
                                break;

                            case SupportedDBType_Connection.SqlServer:
                                key = "DBSQLServerConnection";
                                description = "SQL Server Connection Details";
                                break;

                            case SupportedDBType_Connection.ODBC:
                                key = "DBODBCConnection";
                                description = "ODBC Connection Details";
                                break;

                            case SupportedDBType_Connection.OLEDB:
                                key = "DBOLEDBConnection";
                                description = "OLEDB Connection Details";
                                break;
                        }
                        string uriValue = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink(key, description).ToString();
                        // A blank or whitespace-only link opens nothing; otherwise Process.Start
                        // hands the URI to the shell.
                        if(!String.IsNullOrEmpty(uriValue.Trim())) {
                            Process.Start(uriValue);
                        }
                    }
                } catch(Exception ex) {
                    // Any failure in the lookup or the launch is only logged, so the click shows
                    // the user no error.
                    Logger4Net.WriteException(ex);
                }
            }
        }

        #endregion HelpClickCommand

        #region Current_Parameters

        /// <summary>
        /// Navigation payload set by the host before the load hooks run: its Text selects new or
        /// edit mode, and its Parameters entry DB_ConnectionObject supplies the model.
        /// </summary>
        private ProgressBarItem _Current_Parameters;

        public ProgressBarItem Current_Parameters {
            get { return _Current_Parameters; }
            set {
                _Current_Parameters = value;
                OnPropertyChanged(() => Current_Parameters);
            }
        }

        #endregion Current_Parameters

        public string ErrorMessage {
            get;
            set;
        }

        #region HelpDBForeground

        /// <summary>
        /// Colour of the status text. It starts black, turns light gray as a test begins, blue for
        /// progress and success, and red for failures.
        /// </summary>
        private Brush _HelpDBForeground = new SolidColorBrush(Colors.Black);

        public Brush HelpDBForeground {
            get { return _HelpDBForeground; }
            set {
                _HelpDBForeground = value;
                OnPropertyChanged(() => HelpDBForeground);
            }
        }

        #endregion HelpDBForeground

        #region Repository

        /// <summary>
        /// Copied from DBConnection.Repository by both load hooks; EditConnectionParametersAction
        /// passes its Id to the parameters page, so it must be set before that command runs.
        /// </summary>
        private Repository _repository;

        public Repository Repository {
            get { return _repository; }
            set {
                _repository = value;
                OnPropertyChanged(() => Repository);
            }
        }

        #endregion Repository

        #region Help_Text

        /// <summary>
        /// Status line shown to the user. It is written through DispatchDBText, which caps it at
        /// 300 characters, except where RefreshModelLoaded clears it directly.
        /// </summary>
        private string _Help_Text;

        public string Help_Text {
            get {
                return _Help_Text;
            }
            set {
                _Help_Text = value;
                OnPropertyChanged(() => Help_Text);
            }
        }

        #endregion Help_Text

        #region DSN

        private string _DSN;

        /// <summary>
        /// The getter turns null into an empty string, so bindings never receive null.
        /// </summary>
        public string DSN {
            get {
                if(string.IsNullOrEmpty(_DSN)) {
                    _DSN = string.Empty;
                }
                return _DSN;
            }
            // Setting DSN while the connection type is ODBC also copies it into DBConnection and
            // refills the server and driver fields from the matching DSN; for any other type only
            // this property changes.
            set {
                _DSN = value;
                OnPropertyChanged(() => DSN);

                if(DBConnection.DBType_Connection == SupportedDBType_Connection.ODBC) {
                    // Host, Driver and DriverPath are cleared first, so the IsNullOrEmpty checks
                    // below always pass for them and they are taken from the newly chosen DSN.
                    // UserName is not cleared, so a user name already typed is kept and only an
                    // empty one is filled from the DSN's last user.
                    DBConnection.Host = string.Empty;
                    DBConnection.Driver = string.Empty;
                    DBConnection.DriverPath = string.Empty;

                    DBConnection.DSN = value;

                    if(!string.IsNullOrEmpty(value)) {
                        List<ODBCDSN> odbcdsn = new List<ODBCDSN>();
                        odbcdsn = new List<ODBCDSN>(TreeModelData.Instance.ODBC_DSNS.AsEnumerable());
                        // Names match ignoring case and surrounding spaces, for example " MyDsn"
                        // matches "MYDSN"; if names repeat, the first match in the cached list
                        // wins.
                        ODBCDSN oDbcdsn = odbcdsn.Where(r => r.GetDSNName().Trim().ToUpper() == value.ToUpper().Trim()).FirstOrDefault();
                        if(String.IsNullOrEmpty(DBConnection.Host)) {
                            DBConnection.Host = oDbcdsn.GetDSNServerName();
                        }
                        if(String.IsNullOrEmpty(DBConnection.UserName)) {
                            DBConnection.UserName = oDbcdsn.GetDSNLastUser();
                        }
                        if(String.IsNullOrEmpty(DBConnection.Driver)) {
                            DBConnection.Driver = oDbcdsn.GetDSNDriverName();
                        }
                        if(String.IsNullOrEmpty(DBConnection.DriverPath)) {
                            DBConnection.DriverPath = oDbcdsn.GetDSNDriverPath();
                        }

                    }
                }
            }
        }

        #endregion DSN

        #region dsndatabases

        /// <summary>
        /// DSN names offered in the ODBC picker, filled by ReloadSystemDSN. The getter creates an
        /// empty list when none is set, so FirstOrDefault on it yields null rather than throwing.
        /// </summary>
        private List<string> _dsndatabases;

        public List<string> dsndatabases {
            get {
                if(_dsndatabases == null) {
                    _dsndatabases = new List<string>();
                }
                return _dsndatabases;
            }
            set {
                _dsndatabases = value;
                OnPropertyChanged(() => dsndatabases);
            }
        }

        #endregion dsndatabases

        #region sqldatabases

        /// <summary>
        /// Database names offered in the SQL Server picker, filled by ReloadSQLServerDatabases; it
        /// is created empty on first read in the same way as dsndatabases.
        /// </summary>
        private List<string> _sqldatabases;

        public List<string> sqldatabases {
            get {
                if(_sqldatabases == null) {
                    _sqldatabases = new List<string>();
                }
                return _sqldatabases;
            }
            set {
                _sqldatabases = value;
                OnPropertyChanged(() => sqldatabases);
            }
        }

        #endregion sqldatabases

        #region DisplayDBText

        private string _displayDBText;

        public string DisplayDBText {
            get {
                if(string.IsNullOrEmpty(_displayDBText)) {
                    _displayDBText = string.Empty;
                }
                return _displayDBText;
            }
            set {
                _displayDBText = value;
                OnPropertyChanged(() => DisplayDBText);
            }
        }

        #endregion DisplayDBText

        #region IsConnectionValid

        private bool _isConnectionValid;

        public bool IsConnectionValid {
            get {
                return _isConnectionValid;
            }
            set {
                _isConnectionValid = value;
                OnPropertyChanged(() => IsConnectionValid);
            }
        }

        #endregion IsConnectionValid

        #region DBConnection

        private DBModel _dbConnection;

        /// <summary>
        /// The central model. The getter creates a blank DBModel when none is set, so a command run
        /// before the load hooks works on that blank model; the hooks then replace it with the
        /// object passed in Current_Parameters. When IsETLModel is true, the ETL code casts it to
        /// ETLDBModel.
        /// </summary>
        public DBModel DBConnection {
            get {
                if(_dbConnection == null) {
                    _dbConnection = new DBModel();
                }
                return _dbConnection;
            }
            set {
                _dbConnection = value;
                OnPropertyChanged(() => DBConnection);
            }
        }

        #endregion DBConnection

        #region IsNew

        private bool _isNew = false;

        public bool IsNew {
            get {
                return _isNew;
            }
            set {
                _isNew = value;
                OnPropertyChanged(() => IsNew);
            }
        }

        #endregion IsNew

        #region Is_BusyModel

        private IsBusyModel _Is_busyModel;

        /// <summary>
        /// Busy-indicator state. TestDB_ClickAction and SaveDBAction switch it on at the start and
        /// off in their finally blocks.
        /// </summary>
        public IsBusyModel Is_BusyModel {
            get {
                if(_Is_busyModel == null) {
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }
            set {
                _Is_busyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }

        #endregion Is_BusyModel

        #region oracleDriverType

        private ObservableCollection<OracleDriverType> _oracleDriverTypeCollection;

        /// <summary>
        /// Built once from every OracleDriverType value, in ascending order of the underlying
        /// values, to feed the driver drop-down.
        /// </summary>
        public ObservableCollection<OracleDriverType> OracleDriverTypeCollection {
            get {
                if(_oracleDriverTypeCollection == null) {
                    _oracleDriverTypeCollection = new ObservableCollection<OracleDriverType>(Enum.GetValues(typeof(OracleDriverType)).Cast<OracleDriverType>().ToList());
                }
                return _oracleDriverTypeCollection;
            }
            set {
                _oracleDriverTypeCollection = value;
                OnPropertyChanged(() => OracleDriverTypeCollection);
            }
        }

        #endregion oracleDriverType

        #region SSL Mode        

        private ObservableCollection<DBSSLMode> _sslModeCollection;

        /// <summary>
        /// Built once from every DBSSLMode value, in ascending order of the underlying values, to
        /// feed the SSL mode drop-down.
        /// </summary>
        public ObservableCollection<DBSSLMode> SslModeCollection {
            get {
                if(_sslModeCollection == null) {
                    _sslModeCollection = new ObservableCollection<DBSSLMode>(Enum.GetValues(typeof(DBSSLMode)).Cast<DBSSLMode>().ToList());
                }
                return _sslModeCollection;
            }
            set {
                _sslModeCollection = value;
                OnPropertyChanged(() => SslModeCollection);
            }
        }

        #endregion SSL Mode

        #region Wizard_CurrentPageIndex

        private int _wizard_CurrentPageIndex;

        /// <summary>
        /// Index of the wizard page on display; RefreshModelLoaded resets it to 0 so a reused view
        /// opens on the first page.
        /// </summary>
        public int Wizard_CurrentPageIndex {
            get { return _wizard_CurrentPageIndex; }
            set {
                _wizard_CurrentPageIndex = value;
                OnPropertyChanged(() => Wizard_CurrentPageIndex);
            }
        }

        #endregion Wizard_CurrentPageIndex

        #region Retrieve_ClickCommand

        private DelegateCommand _Retrieve_ClickCommand;

        /// <summary>
        /// Lists the databases on the SQL Server host and preselects the first.
        /// </summary>
        public DelegateCommand Retrieve_ClickCommand {
            get {
                return ( _Retrieve_ClickCommand ??
                         ( _Retrieve_ClickCommand = new DelegateCommand( Retrieve_ClickAction ) ) );
            }
        }

        #endregion Retrieve_ClickCommand

        #region RetrieveDSN_ClickCommand

        private DelegateCommand _RetrieveDSN_ClickCommand;

        /// <summary>
        /// Lists the cached ODBC DSNs and preselects the first.
        /// </summary>
        public DelegateCommand RetrieveDSN_ClickCommand {
            get {
                return ( _RetrieveDSN_ClickCommand ??
                         ( _RetrieveDSN_ClickCommand = new DelegateCommand( RetrieveDSN_ClickAction ) ) );
            }
        }

        #endregion RetrieveDSN_ClickCommand

        #region DBExcelFile_ClickCommand

        private DelegateCommand _DBExcelFile_ClickCommand;

        public DelegateCommand DBExcelFile_ClickCommand {
            get {
                return ( _DBExcelFile_ClickCommand ??
                         ( _DBExcelFile_ClickCommand = new DelegateCommand( DBExcelFile_ClickAction ) ) );
            }
        }

        #endregion DBExcelFile_ClickCommand

        #region DBFile_ClickCommand

        private DelegateCommand _DBFile_ClickCommand;

        public DelegateCommand DBFile_ClickCommand {
            get {
                return ( _DBFile_ClickCommand ??
                         ( _DBFile_ClickCommand = new DelegateCommand( DBFile_ClickAction ) ) );
            }
        }

        #endregion DBFile_ClickCommand

        #region Close_ClickCommand

        private DelegateCommand _Close_ClickCommand;

        public DelegateCommand Close_ClickCommand {
            get {
                return ( _Close_ClickCommand ??
                         ( _Close_ClickCommand = new DelegateCommand( Close_ClickAction ) ) );
            }
        }

        #endregion Close_ClickCommand

        #region TestDB_ClickCommand

        private DelegateCommand _TestDB_ClickCommand;

        public DelegateCommand TestDB_ClickCommand {
            get {
                return ( _TestDB_ClickCommand ??
                         ( _TestDB_ClickCommand = new DelegateCommand( TestDB_ClickAction ) ) );
            }
        }

        #endregion TestDB_ClickCommand

        #region SaveDB_ClickCommand

        private DelegateCommand _SaveDB_ClickCommand;

        /// <summary>
        /// Full save flow: validation, duplicate check, connection test, then insert or update.
        /// </summary>
        public DelegateCommand SaveDB_ClickCommand {
            get {
                return ( _SaveDB_ClickCommand ??
                         ( _SaveDB_ClickCommand = new DelegateCommand( SaveDBAction ) ) );
            }
        }

        #endregion SaveDB_ClickCommand

        #region DetectETLServerCommand

        private DelegateCommand _detectETLServerCommand;

        /// <summary>
        /// Runs the ETL credential and server check on its own, without saving.
        /// </summary>
        public DelegateCommand DetectETLServerCommand {
            get {
                return ( _detectETLServerCommand ??
                         ( _detectETLServerCommand = new DelegateCommand( DetectETLServerAction ) ) );
            }
        }

        #endregion DetectETLServerCommand

        #endregion Properties

        #region Methods

        #region RetrieveDSN_ClickAction

        /// <summary>
        /// Refreshes the DSN list and assigns its first entry through the DSN setter, so an ODBC
        /// model has its host and driver fields refilled. An empty list assigns null, and the
        /// getter then reports DSN as empty.
        /// </summary>
        private void RetrieveDSN_ClickAction(object obj) {
            try {
                ReloadSystemDSN();
                DSN = dsndatabases.FirstOrDefault();
            } catch(Exception ex) {
                // Logging and the alert are queued on the application dispatcher, so the alert
                // window is raised on the UI thread.
                ApplicationDispatcher.Instance.Dispatch(() => {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                });
            }
        }

        #endregion RetrieveDSN_ClickAction

        #region TestDB_ClickAction

        /// <summary>
        /// Runs the same checks as SaveDBAction but stops before saving. It first normalises fields
        /// for the chosen type, validates the model, rejects a new connection whose name is already
        /// used, then tests the connection through RepositoryUpgrade and, for ETL models, through
        /// TestEtlCredentials. Exceptions inside the try are logged and their message is shown in
        /// red.
        /// </summary>
        private async void TestDB_ClickAction(object obj) {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            bool isValid = false;
            string message = string.Empty;
            try {
                ApplicationDispatcher.Instance.Dispatch(() => {
                    HelpDBForeground = new SolidColorBrush(Colors.LightGray);
                });
                // For Oracle, only the identifier picked by the radio choice is kept, so the model
                // carries either a SID or a service name into the test, not both.
                if(DBConnection.DBType_Connection == SupportedDBType_Connection.Oracle) {
                    if(DBConnection.SID_IsSelected) {
                        DBConnection.Service_Name = string.Empty;
                    }
                    if(DBConnection.Service_IsSelected) {
                        DBConnection.SID = string.Empty;
                    }
                }
                // OLEDB connections reuse the connection Name as both Database and UserName before
                // validation.
                if(DBConnection.DBType_Connection == SupportedDBType_Connection.OLEDB) {
                    DBConnection.Database = DBConnection.Name;
                    DBConnection.UserName = DBConnection.Name;
                }

                HelpDBForeground = new SolidColorBrush(Colors.Blue);
                DispatchDBText("Validating required fields.");
                // IsETLModel selects the ETLDBModel cast and its own Validate; every other model
                // uses DBModel.Validate.
                if(DBConnection.IsETLModel) {
                    isValid = (DBConnection as ETLDBModel).Validate();
                } else {
                    isValid = DBConnection.Validate();
                }
                if(!isValid) {
                    // The model's ErrorMessage is shown on a second line below the prompt.
                    DispatchDBText("Provide valid data" + Environment.NewLine + DBConnection.ErrorMessage);
                    HelpDBForeground = new SolidColorBrush(Colors.Red);
                    return;
                }
                // Duplicate check against the children of the first tree node. Names compare
                // ignoring case and outer spaces, and only a new connection (Id 0) is rejected, so
                // an edited connection may keep its own name. For example, a new " Sales" is
                // rejected when "SALES" exists.
                var _list = TreeModelData.Instance.DB_Collection[0].Children;
                List<DBModel> _dbcollection = _list.Where(c => c.Name.ToUpper().Trim() == DBConnection.Name.ToUpper().Trim()).ToList();
                if(_dbcollection != null && _dbcollection.Count > 0) {
                    if(_dbcollection.Where(r => r.Name.ToUpper().Trim() == DBConnection.Name.ToUpper().Trim()).Count() > 0 && DBConnection.Id == 0) {
                        DispatchDBText("Connection Name already exists.");
                        return;
                    }
                }

                DispatchDBText("Validating provided DB connection..");

                // message receives any detail text the test reports; on failure it is appended
                // below the failure text.
                isValid = RepositoryUpgrade.Test_DBConnectionWindow(DBConnection, ref message);
                if(DBConnection.IsETLModel) {
                    // For ETL models both tests must pass. The ETL check runs even when the
                    // database test failed, and it writes its own status text, which the final
                    // message below then replaces.
                    bool isValidETL = await TestEtlCredentials();
                    isValid = ( isValid && isValidETL );

                }
                if(isValid) {
                    ApplicationDispatcher.Instance.Dispatch(() => {
                        HelpDBForeground = new SolidColorBrush(Colors.Blue);
                        DispatchDBText(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV138").ToString());
                    });
                } else {
                    ApplicationDispatcher.Instance.Dispatch(() => {
                        HelpDBForeground = new SolidColorBrush(Colors.Red);
                        DispatchDBText(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV412").ToString() + Environment.NewLine + message);
                    });
                }
            } catch(Exception ex) {
                Logger4Net.WriteException(ex);
                DispatchDBText(ex.Message);
                HelpDBForeground = new SolidColorBrush(Colors.Red);
            } finally {
                // The busy indicator is cleared on every exit, including the early returns for
                // invalid input or a duplicate name.
                ApplicationDispatcher.Instance.Dispatch(() => {
                    Is_BusyModel.SetBusyIndicator(false);
                });
            }
        }

        #endregion TestDB_ClickAction

        #region Close_ClickAction

        /// <summary>
        /// Leaves the form by raising the DB Connections navigation event with the target DB
        /// Connections_Main; nothing on the model is saved or reset here.
        /// </summary>
        private void Close_ClickAction(object obj) {
            ProgressBarItem pgItem = new ProgressBarItem();
            pgItem.NavigateToName = "DB Connections_Main";
            EventsHandler.RaiseOnNavigate_DBConnections(this, new CommonEventArgs(){
                Name = "DB Connections",
                Data = pgItem
            });
        }
        #endregion Close_ClickAction

        #region Retrieve_ClickAction

        /// <summary>
        /// ReloadSQLServerDatabases catches its own errors and leaves sqldatabases unchanged, so
        /// after a failure the first entry of the previous list, or null, becomes the Database.
        /// </summary>
        private void Retrieve_ClickAction(object obj) {
            try {
                ReloadSQLServerDatabases();
                DBConnection.Database = sqldatabases.FirstOrDefault();
            } catch(Exception ex) {
                ApplicationDispatcher.Instance.Dispatch(() => {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                });
            }
        }

        #endregion Retrieve_ClickAction

        #region DBExcelFile_ClickAction

        /// <summary>
        /// Lets the user pick a spreadsheet or CSV file and stores its full path in
        /// DBConnection.Path. The *.xls* pattern also admits .xlsx and other .xls-prefixed
        /// extensions.
        /// </summary>
        private void DBExcelFile_ClickAction(object obj) {
            var _opf = new OpenFileDialog();
            _opf.FileName = "Database File";
            _opf.DefaultExt = ".xlsx";
            _opf.Filter = "Excel/CSV format (*.csv/xls/xlsx)|*.csv;*.xls*;*.xlsx";
            bool? Bresult = _opf.ShowDialog();
            // Cancelling returns false and leaves Path as it was.
            if((bool)Bresult) {
                string fname = _opf.FileName;
                DBConnection.Path = fname;
            }
        }

        #endregion DBExcelFile_ClickAction

        #region DBFile_ClickAction

        /// <summary>
        /// Same flow for a .fdb database file; the format call yields the filter "Documents
        /// (.fdb)|*.fdb".
        /// </summary>
        private void DBFile_ClickAction(object obj) {
            var _opf = new OpenFileDialog();
            _opf.FileName = "Database File";
            _opf.DefaultExt = ".fdb";
            _opf.Filter = string.Format("Documents ({0})|*{0}", ".fdb");
            bool? Bresult = _opf.ShowDialog();
            if((bool)Bresult) {
                string fname = _opf.FileName;
                DBConnection.Path = fname;
            }
        }

        #endregion DBFile_ClickAction

        #region DispatchDBText

        /// <summary>
        /// Sets Help_Text on the calling thread without dispatching; callers that need the UI
        /// thread wrap the call in ApplicationDispatcher themselves. Messages longer than 300
        /// characters keep only their first 300; for example, a 450-character exception text shows
        /// characters 0 to 299.
        /// </summary>
        private void DispatchDBText(string message) {
            if(message.Length > 300) {
                message = message.Substring(0, 300);
            }
            Help_Text = message;
        }

        #endregion DispatchDBText

        #region SaveDBAction

        /// <summary>
        /// Validates the model, checks for a duplicate name, tests the connection, then inserts or
        /// updates it in the selected repository. Each stage writes its status to Help_Text, and
        /// any failure stops before anything is saved.
        /// </summary>
        private async void SaveDBAction(object obj) {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            bool isValid = false;
            try {
                DispatchDBText("Validating required fields.");
                isValid = false;
                if(DBConnection.IsETLModel) {
                    isValid = (DBConnection as ETLDBModel).Validate();
                } else {
                    isValid = DBConnection.Validate();
                }
                if(!isValid) {
                    DispatchDBText("Provide valid data");
                    return;
                }
                // Same duplicate rule as TestDB_ClickAction: a new connection (Id 0) may not reuse
                // an existing name, ignoring case and outer spaces.
                var _list = TreeModelData.Instance.DB_Collection[0].Children;
                List<DBModel> _dbcollection = _list.Where(c => c.Name.ToUpper().Trim() == DBConnection.Name.ToUpper().Trim()).ToList();
                if(_dbcollection != null && _dbcollection.Count > 0) {
                    if(_dbcollection.Where(r => r.Name.ToUpper().Trim() == DBConnection.Name.ToUpper().Trim()).Count() > 0 && DBConnection.Id == 0) {
                        DispatchDBText("Connection Name already exists.");
                        return;
                    }
                }

                DispatchDBText("Validating provided DB connection..");
                string message = string.Empty;

                isValid = RepositoryUpgrade.Test_DBConnectionWindow(DBConnection, ref message);
                if(DBConnection.IsETLModel) {
                    bool isValidETL = await TestEtlCredentials();
                    isValid = ( isValid && isValidETL );

                }
                if(isValid) {
                    DispatchDBText("Saving DB connection..");
                    isValid = false;
                    // Id 0 marks a connection that is not yet stored, so it is inserted; any other
                    // Id updates the existing record.
                    if(DBConnection.Id == 0) {
                        isValid = SaveDBConnectionDetails();
                    } else {
                        isValid = UpdateDBConnectionDetails();
                    }
                    // Both helpers catch their own errors, alert the user and return false, so a
                    // failed save keeps the red text they wrote and skips the reload.
                    if(isValid) {
                        HelpDBForeground = new SolidColorBrush(Colors.Blue);
                        DispatchDBText(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1094").ToString());
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV413").ToString());
                        // After a successful save, the connection list and then the tree data are
                        // reloaded for the selected repository, so the new or changed connection
                        // appears.
                        ApplicationDispatcher.Instance.Dispatch(() => {
                            TreeModelData.Instance.LoadDBConnections(TreeModelData.Instance.SelectedRepository);
                            TreeModelData.Instance.LoadTreeData(TreeModelData.Instance.SelectedRepository);
                        });
                    }
                } else {
                    // A failed database or ETL test shows an alert and leaves the status text
                    // written during the test in place.
                    ApplicationDispatcher.Instance.Dispatch(() => {
                        RadWindow.Alert(new DialogParameters {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV324"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV324").ToString());
                }
            } catch(Exception) {
                // Any exception in the steps above shows the same alert as a failed test and
                // replaces the status with a generic prompt.
                ApplicationDispatcher.Instance.Dispatch(() => {
                    RadWindow.Alert(new DialogParameters {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV324"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
                DispatchDBText("Provide valid details.");
                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV324").ToString());
            } finally {
                // Runs on every exit, including the early returns, so the busy indicator never
                // stays on.
                ApplicationDispatcher.Instance.Dispatch(() => {
                    Is_BusyModel.SetBusyIndicator(false);
                });
            }
        }

        #endregion SaveDBAction

        #region TestETLServerAction

        private void TestETLServerAction(object obj) {
        }

        #endregion TestETLServerAction

        #region DetectETLServerAction

        /// <summary>
        /// The returned flag is discarded; the outcome is visible only through Help_Text and
        /// HelpDBForeground.
        /// </summary>
        private async void DetectETLServerAction(object obj) {
            await TestEtlCredentials();
        }

        #endregion DetectETLServerAction

        #region TestEtlCredentials

        /// <summary>
        /// Two-stage ETL check: first the login credentials through EtlValidatorClientDataManager,
        /// then whether the ETL server at ServerWsdl can reach the database through the generated
        /// JDBC URL. It returns true only when the model validates and the server reports
        /// Accessable; each failure path sets red text and returns false. DBConnection must be an
        /// ETLDBModel, because the as-cast gives null otherwise.
        /// </summary>
        private async Task<bool> TestEtlCredentials() {
            bool isServerAccessable = false;
            bool isValid = false;
            try {
                var connection = DBConnection as ETLDBModel;
                isValid = connection.Validate();
                if(!isValid) {
                    DispatchDBText("Provide valid data" + Environment.NewLine + connection.ErrorMessage.Trim());
                    HelpDBForeground = new SolidColorBrush(Colors.Red);
                    return false;
                }
                DispatchDBText("Validating ETL Credentials..");
                // The response is a keyed parameter set whose IsValid entry holds the verdict. On
                // failure an Error entry takes precedence over Message, and a fixed
                // wrong-credentials text is used when neither key exists.
                var response = EtlValidatorClientDataManager.ValidateLoginCredentials(DBConnection as ETLDBModel);
                var isValidCredentails = response.GetParameterBooleanValue("IsValid");
                if(!isValidCredentails) {
                    HelpDBForeground = new SolidColorBrush(Colors.Red);
                    if(response.Keys.Contains("Error")) {
                        var error = response.GetParameterStringValue("Error");
                        // An Error key with an empty value falls through to the return below
                        // without changing the status text.
                        if(error != null && !string.IsNullOrEmpty(error.ToString())) {
                            DispatchDBText("Provide valid data" + Environment.NewLine + error.ToString());
                            return false;
                        }
                    } else {
                        if(response.Keys.Contains("Message")) {
                            DispatchDBText("Provide valid data" + Environment.NewLine + response.GetParameterStringValue("Message").ToString());

                        } else {
                            DispatchDBText("Entered User Name or Password is incorrect.");
                        }
                    }
                    return false;
                }
                // A blank ServerWsdl is reported only after the credentials pass, because the
                // server check needs that address.
                if(String.IsNullOrEmpty(connection.ServerWsdl)) {
                    HelpDBForeground = new SolidColorBrush(Colors.Red);
                    DispatchDBText("Provide ETL Server Url.");
                    return false;
                }
                DispatchDBText("Validating ETL Server..");
                var etlServerManager = new EtlValidatorServerDataManager();
                // JdbcUrl is read right after GenerateJdbcUrl is called, then passed to the server
                // check together with the client user and password.
                connection.GenerateJdbcUrl();
                var _response = await etlServerManager.IsServerAccessable(connection.ServerWsdl, connection.JdbcUrl, connection.ClientUser, connection.ClientPassword);
                isServerAccessable = _response.GetParameterBooleanValue("Accessable");
                // Shows blue success text, or red text with the server's own Message when it is
                // not reachable.
                ApplicationDispatcher.Instance.Dispatch(() => {
                    if(isServerAccessable) {
                        HelpDBForeground = new SolidColorBrush(Colors.Blue);
                        DispatchDBText(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV138").ToString());

                    } else {
                        HelpDBForeground = new SolidColorBrush(Colors.Red);
                        DispatchDBText(_response.GetParameterStringValue("Message"));
                    }
                });
            } catch(Exception ex) {
                isServerAccessable = false;
                isValid = false;
                Logger4Net.WriteException(ex);
                HelpDBForeground = new SolidColorBrush(Colors.Red);
                DispatchDBText(ex.Message);
            } finally {
            }
            // Both flags must be true: isValid is set only when the model validated, and
            // isServerAccessable only when the server answered Accessable.
            return ( ( isServerAccessable && isValid ) ? true : false );
        }

        #endregion TestEtlCredentials

        #region SaveDBConnectionDetails

        /// <summary>
        /// Inserts the model into the selected repository. Returns true unless DBManager throws; in
        /// that case the exception text is shown in an alert, written in red to Help_Text and
        /// logged.
        /// </summary>
        private bool SaveDBConnectionDetails() {
            bool flag = true;
            try {
                DBManager.SaveDBDetails(TreeModelData.Instance.SelectedRepository, DBConnection);
            } catch(Exception ex) {
                ApplicationDispatcher.Instance.Dispatch(() => {
                    RadWindow.Alert(new DialogParameters {
                        Content = ex.Message,
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
                HelpDBForeground = new SolidColorBrush(Colors.Red);
                DispatchDBText("Failed to Save the Connection." + Environment.NewLine + ex.Message);
                Logger4Net.WriteException(ex);
                flag = false;
            }
            return flag;
        }

        #endregion SaveDBConnectionDetails

        #region UpdateDBConnectionDetails

        /// <summary>
        /// Same pattern as SaveDBConnectionDetails, but it updates an existing record; its failure
        /// text also reads "Failed to Save".
        /// </summary>
        private bool UpdateDBConnectionDetails() {
            bool flag = true;
            try {
                DBManager.UpdateDBDetails(TreeModelData.Instance.SelectedRepository, DBConnection);
            } catch(Exception ex) {
                ApplicationDispatcher.Instance.Dispatch(() => {
                    RadWindow.Alert(new DialogParameters {
                        Content = ex.Message,
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
                HelpDBForeground = new SolidColorBrush(Colors.Red);
                DispatchDBText("Failed to Save the Connection." + Environment.NewLine + ex.Message);
                Logger4Net.WriteException(ex);
                flag = false;
            }

            return flag;
        }

        #endregion UpdateDBConnectionDetails

        #region ReloadSQLServerDatabases

        /// <summary>
        /// Builds a server-level connection string from Host and Port, for example Host "db1" and
        /// Port 1433 give "Server=db1,1433;" followed by SSPI or the user and password. Names
        /// replace sqldatabases, and its setter notifies bound views.
        /// </summary>
        private void ReloadSQLServerDatabases() {
            try {
                string connectionString = string.Empty;
                // Windows authentication uses the current Windows account through Integrated
                // Security=SSPI; otherwise the model's user name and password go into the string.
                if(DBConnection.sqlserverAuthType == (int)SupportedSQLServerAuthType.WindowsAuthentication) {
                    connectionString = "Server=" + DBConnection.Host + "," + DBConnection.Port + ";Integrated Security=SSPI;";
                } else {
                    connectionString = "Server=" + DBConnection.Host + "," + DBConnection.Port + ";UID=" + DBConnection.UserName + ";PWD=" + DBConnection.Password + ";";
                }
                // Only the first table of the returned DataSet is read, one database per row from
                // its NAME column, with surrounding spaces trimmed.
                DataSet dataset = RepositoryUpgrade.GetDatabaseList(connectionString);
                List<string> dbNames = new List<string>();
                for(int i = 0; i < dataset.Tables[0].Rows.Count; i++) {
                    dbNames.Add(dataset.Tables[0].Rows[i]["NAME"].ToString().Trim());
                }
                sqldatabases = dbNames;
            } catch(Exception ex) {
                // On any failure the list keeps its previous contents, and the alert is shown
                // through the dispatcher.
                ApplicationDispatcher.Instance.Dispatch(() => {
                    Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                });
            }
        }

        #endregion ReloadSQLServerDatabases

        #region ReloadSystemDSN

        /// <summary>
        /// Builds the DSN picker list from the DSNs already cached in TreeModelData, keeping their
        /// order and skipping entries whose name is null or empty; the registry is not read here.
        /// Errors are logged and leave dsndatabases unchanged.
        /// </summary>
        private void ReloadSystemDSN() {
            List<ODBCDSN> odbcdsn = new List<ODBCDSN>();
            try {
                odbcdsn = new List<ODBCDSN>(TreeModelData.Instance.ODBC_DSNS.AsEnumerable());
                List<string> strList = new List<string>();
                for(int i = 0; i < odbcdsn.Count; i++) {
                    string val = odbcdsn[i].GetDSNName();
                    if(!string.IsNullOrEmpty(val)) {
                        strList.Add(val);
                    }
                }
                dsndatabases = strList;
            } catch(Exception ex) {
                Logger4Net.WriteException(ex);
            }
        }

        #endregion ReloadSystemDSN

        #region LoadDBS

        /// <summary>
        /// Lets the view prefill the picker for a given type. SQL Server lists databases and picks
        /// the first as Database; ODBC lists DSNs and assigns the first through the DSN setter,
        /// which refills the driver fields. Other types do nothing.
        /// </summary>
        public void LoadDBS(SupportedDBType_Connection temp) {
            if(SupportedDBType_Connection.SqlServer == temp) {
                ReloadSQLServerDatabases();
                DBConnection.Database = sqldatabases.FirstOrDefault();
            }
            if(SupportedDBType_Connection.ODBC == temp) {
                ReloadSystemDSN();
                DSN = dsndatabases.FirstOrDefault();
            }
        }

        #endregion LoadDBS

        /// <summary>
        /// Collects ODBC data source names from the current user's hive first, then the local
        /// machine's, so a name defined in both appears twice.
        /// </summary>
        private List<string> EnumDsn() {
            List<string> dsnNames = new List<string>();
            dsnNames.AddRange(EnumDsn(Registry.CurrentUser));
            dsnNames.AddRange(EnumDsn(Registry.LocalMachine));
            return dsnNames;
        }

        /// <summary>
        /// A lazy iterator: the key is opened on first enumeration, and a missing key yields
        /// nothing. The value names under the Data Sources key are the DSN names.
        /// </summary>
        private IEnumerable<string> EnumDsn(RegistryKey rootKey) {
            RegistryKey registryKey = rootKey.OpenSubKey("Software\\ODBC\\ODBC.INI\\ODBC Data Sources");
            if(registryKey == null) {
                yield break;
            }
            string[] valueNames = registryKey.GetValueNames();
            for(int i = 0; i < valueNames.Length; i++) {
                string str = valueNames[i];
                registryKey.GetValue(str, "").ToString();
                yield return str;
            }
        }

        #region IViewModelOnLoad Methods

        /// <summary>
        /// The host calls this after setting Current_Parameters. It refreshes the DSN list and sets
        /// the Oracle radio state on the DBConnection held at that moment. It then swaps in the
        /// model passed for new or edit mode and copies its repository.
        /// </summary>
        public void OnViewModelLoaded() {
            ReloadSystemDSN();
            // Service name is selected only for an Oracle model with a blank SID and a non-blank
            // service name; every other case selects SID.
            if(DBConnection.DBType_Connection == SupportedDBType_Connection.Oracle && String.IsNullOrEmpty(DBConnection.SID.Trim()) && !String.IsNullOrEmpty(DBConnection.Service_Name.Trim())) {
                DBConnection.Service_IsSelected = true;
                DBConnection.SID_IsSelected = false;
            } else {
                DBConnection.Service_IsSelected = false;
                DBConnection.SID_IsSelected = true;
            }
            // Both modes take the model from DB_ConnectionObject; any other Text keeps the current
            // DBConnection.
            if(Current_Parameters.Text.Equals("DB_NewConnection")) {
                DBConnection = (DBModel)Current_Parameters.Parameters["DB_ConnectionObject"];
            } else if(Current_Parameters.Text.Equals("DB_EditConnection")) {
                DBConnection = (DBModel)Current_Parameters.Parameters["DB_ConnectionObject"];
            }

            Repository = DBConnection.Repository;
        }

        public void DisposeViewModel() {
        }

        /// <summary>
        /// Used when the view is shown again: clears the status, returns the wizard to its first
        /// page and reloads the model from Current_Parameters. Unlike OnViewModelLoaded, it does
        /// not refresh DSNs or the Oracle radio state.
        /// </summary>
        public void RefreshModelLoaded() {
            Help_Text = string.Empty;
            Wizard_CurrentPageIndex = 0;
            if(Current_Parameters.Text.Equals("DB_NewConnection")) {
                DBConnection = (DBModel)Current_Parameters.Parameters["DB_ConnectionObject"];
            } else if(Current_Parameters.Text.Equals("DB_EditConnection")) {
                DBConnection = (DBModel)Current_Parameters.Parameters["DB_ConnectionObject"];
            }

            Repository = DBConnection.Repository;
        }

        #endregion IViewModelOnLoad Methods

        #region EditConnectionParametersCommand
        private DelegateCommand _editConnectionParametersCommand;
        public DelegateCommand EditConnectionParametersCommand {
            get {
                return ( _editConnectionParametersCommand ??
                         ( _editConnectionParametersCommand = new DelegateCommand( EditConnectionParametersAction ) ) );
            }
        }

        /// <summary>
        /// Opens a modal Additional Parameters window centred on the main window, with this view
        /// model as its DataContext. The save handler is subscribed only while the dialog is open
        /// and removed in finally, so a parameters save raised later does not rewrite this model's
        /// string.
        /// </summary>
        private void EditConnectionParametersAction(object obj) {
            try {
                EventsHandler.OnParametersSave += EventsHandler_OnConnectionParametersSave;
                // Must run before the page binds, because Parameters_Collection is built lazily
                // from AdditionalParametersCollection on its first read.
                CreateParameterCollection();
                RadWindow win = new RadWindow() {
                    Header = "Additional Parameters",
                    Height = 580,
                    Width = 680,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    ResizeMode = System.Windows.ResizeMode.NoResize,
                    VerticalAlignment = VerticalAlignment.Top,
                };
                // Repository.Id becomes the page Id, so a load hook must have set Repository
                // before this command runs.
                Selvivik.CommonControls.Views.PageParameters _pageparameters = new Selvivik.CommonControls.Views.PageParameters() {
                    DataContext = this,
                    Id = Repository.Id
                };
                win.Content = _pageparameters;
                win.ShowDialog();
            } catch(Exception ex) {
                Logger4Net.WriteException(ex);
            } finally {
                // Drops the rows after the dialog closes; the getter creates an empty collection
                // on its next use.
                AdditionalParametersCollection = null;
                EventsHandler.OnParametersSave -= EventsHandler_OnConnectionParametersSave;
            }
        }

        /// <summary>
        /// Rebuilds the model's AdditionalParameters string from the edited rows as name=value
        /// pairs, each followed by ';'. For example, rows (Timeout, 30) and (Pooling, true) give
        /// "Timeout=30;Pooling=true;". Trim removes only outer whitespace, so the final ';' stays,
        /// and a null Tag leaves the string untouched.
        /// </summary>
        private void EventsHandler_OnConnectionParametersSave(object sender, CommonEventArgs e) {
            try {
                int id = e.Id;
                if(e.Tag != null) {
                    string parameterValue = string.Empty;
                    // Tag must be an ICollectionView over an ObservableCollection<PageParameters>.
                    // Rows are taken from SourceCollection, so any filter or sort applied in the
                    // view does not change what is saved.
                    ICollectionView _parametersllection = (ICollectionView)e.Tag;
                    ObservableCollection<PageParameters> collection = (ObservableCollection<PageParameters>)_parametersllection.SourceCollection;
                    foreach(PageParameters para in collection) {
                        parameterValue += String.Format("{0}={1};", para.Parameter_Name, para.Parameter_Value);
                    }
                    DBConnection.AdditionalParameters = parameterValue.Trim();
                }
            } catch(Exception ex) {
                Logger4Net.WriteException(ex);
            }
        }


        private ICollectionView _Parameters_Collection;

        /// <summary>
        /// Built lazily on first read: each stored parameter is copied into a PageParameters row,
        /// and the rows are wrapped in a QueryableCollectionView for the grid. Setting it to null
        /// forces a rebuild on the next read, which CreateParameterCollection relies on after
        /// refilling the rows.
        /// </summary>
        public ICollectionView Parameters_Collection {
            get {
                if(_Parameters_Collection == null) {
                    ObservableCollection<PageParameters> temp = new ObservableCollection<PageParameters>();
                    foreach(Parameter_Collection_Values data in AdditionalParametersCollection) {
                        PageParameters entity = new PageParameters();
                        temp.Add(new PageParameters(data.Parameter_Name, data.Parameter_Value, data.Parameter_Type, data.Prompt_Data_List, data.Cognos_Parameter_Value, data.Selected_Cognos_PromptValueType, data.Parameter_Crystal_Type, data.Parameter_Attribute_Type, data.BIP_Parameter_Type, data.Prompt_Data_List_MS, data.MS_Parameter_Value, data.Selected_MS_PromptValueType, data.Prompt_Data_List_MS_Key, data.Is_Required));
                    }
                    _Parameters_Collection = new QueryableCollectionView(temp);
                }
                return _Parameters_Collection;
            }
            set {
                _Parameters_Collection = value;
                OnPropertyChanged(() => AdditionalParametersCollection);
            }
        }

        private ObservableCollection<Parameter_Collection_Values> _additionalParametersCollection;

        public ObservableCollection<Parameter_Collection_Values> AdditionalParametersCollection {
            get {
                if(_additionalParametersCollection == null) {
                    _additionalParametersCollection = new ObservableCollection<Parameter_Collection_Values>();
                }
                return _additionalParametersCollection;
            }
            set {
                _additionalParametersCollection = value;
                OnPropertyChanged(() => AdditionalParametersCollection);
            }
        }

        /// <summary>
        /// Parses DBConnection.AdditionalParameters into rows by splitting on ';' and then '=',
        /// dropping empty pieces, and tags each row with the model Id. For example,
        /// "Timeout=30;;Pooling=true" gives two rows; "Flag" gives a row with only a name; "a=b=c"
        /// keeps a as name and b as value and drops c; "=x" yields the name x, because the empty
        /// piece is removed.
        /// </summary>
        private void CreateParameterCollection() {
            // Rows are cleared before the try, so a failure while parsing leaves only the rows
            // added up to that point.
            AdditionalParametersCollection.Clear();
            try {
                if(DBConnection != null) {
                    string parameterValue = string.Empty;
                    string[] splitParameters = new string[] { ";" };
                    string[] splitValue = new string[] { "=" };
                    string parameters = string.Empty;
                    string values = string.Empty;

                    string[] _additionalParameters = DBConnection.AdditionalParameters.Split(splitParameters, StringSplitOptions.RemoveEmptyEntries);
                    foreach(string value in _additionalParameters) {
                        string[] _values = value.Split(splitValue, StringSplitOptions.RemoveEmptyEntries);
                        Parameter_Collection_Values _para = new Parameter_Collection_Values();
                        _para.model_id = DBConnection.Id;
                        if(_values.Length >= 1) {
                            _para.Parameter_Name = _values[0].Trim();
                        }
                        if(_values.Length >= 2) {
                            _para.Parameter_Value = _values[1].Trim();
                        }
                        AdditionalParametersCollection.Add(_para);
                    }
                }

            } catch(Exception ex) {
                Logger4Net.WriteException(ex);
            } finally {
                // Reset even after an error, so the grid view is rebuilt from whatever rows exist
                // on its next read.
                Parameters_Collection = null;
            }
        }
        #endregion EditConnectionParametersCommand

        #endregion Methods
    }
}
