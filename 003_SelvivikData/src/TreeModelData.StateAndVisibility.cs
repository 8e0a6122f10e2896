/*
 * Holds the view-model state behind the application's tree and navigation: collections of
 * database, BI, rule and test-plan models, repository and login data, and panel Visibility flags
 * that all start Collapsed. Outside server mode, construction moves files, loads repositories,
 * selects the repository with the latest login and builds a numbered list of load keys. Most
 * settable properties store their field and then raise a change notification, so bound views
 * refresh. SetWorkschemaConnection reconciles the workschema entry of a database connection tree
 * against SelectedRepository, so SelectedRepository must be set before that method is called.
 */
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Newtonsoft.Json;
using Selvivik.Common;
using System.Linq.Expressions;
using Selvivik.Common.Logging;
using Npgsql;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Resources;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Net.NetworkInformation;
using Selvivik.Common.Data;
using Telerik.Windows;

namespace Selvivik.Data
{
    public partial class TreeModelData : SelvivikViewModelBase
    {
        private ObservableCollection<TabModel> _tabsData = new ObservableCollection<TabModel>();

        #region Tree MOdels       

        private BIModelCollection _collection = new BIModelCollection();

        private LabelModelCollection _label_collection = new LabelModelCollection();

        private LabelModelCollection _label_tree_collection = new LabelModelCollection();
        /// <summary>
        /// Search text for test plans. It starts empty, and its property setter raises no change
        /// notification.
        /// </summary>
        private string _TP_Searchtext = string.Empty;
        private ObservableCollection<CustomAppointment> _appointments = new ObservableCollection<CustomAppointment>();
        private ObservableCollection<RunHistoryAppointment> _RunHistoryData = new ObservableCollection<RunHistoryAppointment>();
        private TestPlan_Collection _TestPlans = new TestPlan_Collection();

        private emailTempCollection _emailTemplates = new emailTempCollection();
        private TestPlan_Collection _testPlan_collection = new TestPlan_Collection();
        private RepositoryCollection _repositories = new RepositoryCollection();
        /// <summary>
        /// Starts as true before any code sets it. Reads and writes go through repositorychanged,
        /// whose setter notifies bindings.
        /// </summary>
        private bool _repositorychanged = true;

        private LoginUsersModelCollection _usersCollection = new LoginUsersModelCollection();
        private LoginUserModel _loginCredentials = new LoginUserModel();
        private SMTPSettingsModel _SMTPSettings = new SMTPSettingsModel();
        private TestPlan_Collection _recentTestPlansCollection = new TestPlan_Collection();
        /// <summary>
        /// All thirteen panel visibility fields begin Collapsed, so nothing they control is shown
        /// until its property setter assigns another value.
        /// </summary>
        private Visibility _Dashboard_Visibility = Visibility.Collapsed;
        private Visibility _Report_Visibility = Visibility.Collapsed;
        private Visibility _Upgrade_Visibility = Visibility.Collapsed;
        private Visibility _Stress_Visibility = Visibility.Collapsed;
        private Visibility _Catalog_Visibility = Visibility.Collapsed;
        private Visibility _PhysicalQuery_Visibility = Visibility.Collapsed;
        private Visibility _SubjectArea_Visibility = Visibility.Collapsed;
        private Visibility _Performance_Visibility = Visibility.Collapsed;
        private Visibility _Security_Visibility = Visibility.Collapsed;
        private Visibility _DataCompare_Visibility = Visibility.Collapsed;
        private Visibility _functionalTPVisibility = Visibility.Collapsed;
        private Visibility _powerbiReportTPVisibility = Visibility.Collapsed;
        private Visibility _powerbiStressTPVisibility = Visibility.Collapsed;
        /// <summary>
        /// InitApplicationData replaces this with a freshly numbered list. This initial empty
        /// instance is only seen before that call, or on a server, where that call is skipped.
        /// </summary>
        private InitLoadDataCollection _dataLoad_Collection = new InitLoadDataCollection();
        private Dictionary<string, string> _tp_ids = new Dictionary<string, string>();

        /// <summary>
        /// The constructor is private, so instances come only from inside this class. On a server
        /// it returns before any loading, leaving every field at its initializer value: empty
        /// collections, Collapsed visibility and no selected repository.
        /// </summary>
        private TreeModelData()
        {
            if (GlobalSharedData.Instance.IsServer)
            {
                return;
            }
            InitApplicationData();
        }

        private void InitApplicationData()
        {
            // MoveFilesToAppData runs before LoadRepositoryData, and both must finish before the
            // repository selection below reads Repositories.
            MoveFilesToAppData();
            LoadRepositoryData(null);
            // Picks the repository with the most recent LastLogin; with logins at 09:00 and 11:00,
            // the 11:00 one is selected. An empty Repositories collection leaves
            // SelectedRepository null.
            SelectedRepository = Repositories.OrderByDescending(r => r.LastLogin).FirstOrDefault();

            // Array order fixes the numbering, because each key's position plus one is passed to
            // InitLoadData. SSO gets 1, smtp gets 8 and BI_CATALOG gets 17.
            string[] loadKeys =
            {
                "SSO", "alm", "ldap", "mapping", "format", "keyword", "label", "smtp", "email",
                "db", "bi", "testplan", "recent", "favourite", "OBIEE_ACC", "powerbi_security", "BI_CATALOG"
            };
            // A new collection is assigned rather than appended to, so running this again replaces
            // the seventeen entries instead of duplicating them.
            DataLoad_Collection = new InitLoadDataCollection();
            for (int index = 0; index < loadKeys.Length; index++)
            {
                DataLoad_Collection.Add(new InitLoadData(index + 1, loadKeys[index]));
            }
        }

        /// <summary>
        /// Lazy getter: the first read creates an empty collection, so callers never get null, but
        /// that creation raises no notification. A null passed to the setter is replaced by a new
        /// empty collection on the next read.
        /// </summary>
        public DBModelCollection DB_Collection_List
        {
            get
            {
                if (_DB_collection_List == null)
                {
                    _DB_collection_List = new DBModelCollection();
                }
                return _DB_collection_List;
            }
            set
            {
                _DB_collection_List = value;
                OnPropertyChanged(() => DB_Collection_List);
            }
        }

        /// <summary>
        /// Same lazy pattern as DB_Collection_List: null becomes a new empty collection on read,
        /// and only the setter notifies.
        /// </summary>
        public BIModelCollection BI_Connections_List
        {
            get
            {
                if (_Bi_collection_list == null)
                {
                    _Bi_collection_list = new BIModelCollection();
                }
                return _Bi_collection_list;
            }
            set
            {
                _Bi_collection_list = value;
                OnPropertyChanged(() => BI_Connections_List);
            }
        }

        /// <summary>
        /// Same lazy, never-null read behaviour as the collection properties above.
        /// </summary>
        public RuleDataModelCollection Rule_Data_Models
        {
            get
            {
                if (_Rule_Data_Models == null)
                {
                    _Rule_Data_Models = new RuleDataModelCollection();
                }
                return _Rule_Data_Models;
            }
            set
            {
                _Rule_Data_Models = value;
                OnPropertyChanged(() => Rule_Data_Models);
            }
        }

        /// <summary>
        /// Same lazy pattern: the first read or a read after setting null yields a new empty
        /// collection.
        /// </summary>
        public RuleItemCollection Rule_Views
        {
            get
            {
                if (_Rule_Views == null)
                {
                    _Rule_Views = new RuleItemCollection();
                }
                return _Rule_Views;
            }
            set
            {
                _Rule_Views = value;
                OnPropertyChanged(() => Rule_Views);
            }
        }

        /// <summary>
        /// Same lazy pattern as Rule_Views, with its own separate backing field.
        /// </summary>
        public RuleItemCollection Rule_Models
        {
            get
            {
                if (_Rule_Models == null)
                {
                    _Rule_Models = new RuleItemCollection();
                }
                return _Rule_Models;
            }
            set
            {
                _Rule_Models = value;
                OnPropertyChanged(() => Rule_Models);
            }
        }

        /// <summary>
        /// Plain pass-through with no notification, so a bound view does not refresh when code
        /// assigns this property.
        /// </summary>
        public string TP_Searchtext
        {
            get
            {
                return _TP_Searchtext;
            }

            set
            {
                _TP_Searchtext = value;
            }
        }

        /// <summary>
        /// Read side is lazy like the other collections; the write side sorts before storing.
        /// </summary>
        public TestPlan_Collection TestPlan_Collection_List
        {
            get
            {
                if (_TestPlan_Collection_list == null)
                {
                    _TestPlan_Collection_list = new TestPlan_Collection();
                }
                return _TestPlan_Collection_list;
            }
            set
            {
                _TestPlan_Collection_list = value;
                // The field ends up holding a collection built from a sorted snapshot, not the
                // instance passed in, so items later added to or removed from the caller's
                // collection do not appear here. Newest ModifiedDate comes first: plans modified
                // on the 3rd, 1st and 2nd are stored as 3rd, 2nd, 1st. A null value makes the LINQ
                // sort throw.
                _TestPlan_Collection_list = new TestPlan_Collection(_TestPlan_Collection_list.OrderByDescending(r => r.ModifiedDate).ToList());
                OnPropertyChanged(() => TestPlan_Collection_List);
            }
        }

        /// <summary>
        /// Lazy like TestPlan_Collection_List, but the setter stores the value as given, without
        /// sorting.
        /// </summary>
        public TestPlan_Collection TestPlan_Collection_Label_List
        {
            get
            {
                if (_TestPlan_Collection_Label_list == null)
                {
                    _TestPlan_Collection_Label_list = new TestPlan_Collection();
                }
                return _TestPlan_Collection_Label_list;
            }
            set
            {
                _TestPlan_Collection_Label_list = value;
                OnPropertyChanged(() => TestPlan_Collection_Label_List);
            }
        }


        public ObservableCollection<CustomAppointment> AppointmentSource
        {
            get
            {
                return _appointments;
            }
            set
            {
                _appointments = value;
                OnPropertyChanged(() => AppointmentSource);
            }
        }

        public ObservableCollection<RunHistoryAppointment> RunHistoryData
        {
            get
            {
                return _RunHistoryData;
            }
            set
            {
                _RunHistoryData = value;
                OnPropertyChanged(() => RunHistoryData);
            }
        }

        public TestPlan_Collection TestPlans
        {
            get
            {
                return _TestPlans;
            }
            set
            {
                _TestPlans = value;
                OnPropertyChanged(() => TestPlans);
            }
        }


        /// <summary>
        /// Unlike the other lazy getters, this one replaces an empty collection as well as a null
        /// one with a new empty instance, and it does so without notification.
        /// </summary>
        public emailTempCollection emailTemplates
        {
            get
            {
                if (_emailTemplates == null || _emailTemplates.Count == 0)
                {
                    _emailTemplates = new emailTempCollection();
                }
                return _emailTemplates;
            }
            set
            {
                _emailTemplates = value;
                OnPropertyChanged(() => emailTemplates);
            }
        }

        public TestPlan_Collection TestPlanCollection
        {
            get
            {
                return _testPlan_collection;
            }
            set
            {
                _testPlan_collection = value;
                OnPropertyChanged(() => TestPlanCollection);
            }
        }

        public RepositoryCollection Repositories
        {
            get
            {
                return _repositories;
            }
            set
            {
                _repositories = value;
                OnPropertyChanged(() => Repositories);
            }
        }

        public bool repositorychanged
        {
            get
            {
                return _repositorychanged;
            }
            set
            {
                _repositorychanged = value;
                OnPropertyChanged(() => repositorychanged);
            }
        }

        /// <summary>
        /// SetWorkschemaConnection reads Host, SchemaName, Database and DBType from this value and
        /// passes it to DBManager, so it must be set before that method runs.
        /// </summary>
        public Repository SelectedRepository
        {
            get
            {
                return _selectedRepository;
            }
            set
            {
                _selectedRepository = value;
                OnPropertyChanged(() => SelectedRepository);
            }
        }

        public WorkschemaModel CurrentWorkschema
        {
            get
            {
                return _currentWorkschema;
            }
            set
            {
                _currentWorkschema = value;
                OnPropertyChanged(() => CurrentWorkschema);
            }
        }

        /// <summary>
        /// Finds or creates the workschema connection for SelectedRepository in the given tree and
        /// stores it in CurrentWorkschema. Three outcomes are possible: the flagged connection is
        /// kept after a passing connection test, a matching entry is reflagged and updated, or a
        /// new workschema is built from the repository and saved. Any exception is logged and
        /// swallowed, so flags cleared or records saved before the failure stay that way.
        /// </summary>
        private void SetWorkschemaConnection(DBModelCollection dbConnectionsCollection)
        {
            // Starts as the passed collection and may be switched to the first node's children
            // below. New workschemas are added to whichever collection this ends up referencing.
            DBModelCollection children = dbConnectionsCollection;
            try
            {
                if (dbConnectionsCollection != null && dbConnectionsCollection.Count > 0)
                {
                    // When the first item is a Connection node or the tree's root folder, the real
                    // entries are its children, so the search runs one level down.
                    if (dbConnectionsCollection[0].ModelType == BIModelType.Connection || dbConnectionsCollection[0].ModelType == BIModelType.DBMainFolder)
                    {
                        children = dbConnectionsCollection[0].Children;
                    }

                    var wsConnections = children.Where(c => c.IsWorkschemaConnection).ToList();
                    // More than one flagged entry is not accepted: stored workschema details are
                    // reset and every flag is cleared. The lookup on the next line then finds
                    // nothing, so two flagged entries always end in the final branch, where a new
                    // workschema is created.
                    if (wsConnections.Count > 1)
                    {
                        DBManager.ResetWorkschemaDetails(SelectedRepository);
                        children.ToList().ForEach(i => i.IsWorkschemaConnection = false);
                    }
                    var wsConnection = children.Where(c => c.IsWorkschemaConnection).FirstOrDefault();
                    // A single flagged entry whose Host differs from the repository's is dropped.
                    // Flags are cleared, and a replacement must match host, schema, database and
                    // database type, and have a name starting with Workschema.
                    if (wsConnection != null && wsConnection.Host != SelectedRepository.Host)
                    {
                        DBManager.ResetWorkschemaDetails(SelectedRepository);
                        children.ToList().ForEach(i => i.IsWorkschemaConnection = false);
                        var connection = children.Where(r => r.Host == SelectedRepository.Host && r.SchemaName == SelectedRepository.SchemaName && r.Database == SelectedRepository.Database && r.DBType == SelectedRepository.DBType && r.Name.StartsWith("Workschema")).FirstOrDefault();
                        if (connection == null)
                        {
                            WorkschemaModel workschema = WorkschemaModel.GetInstance(SelectedRepository, true);
                            // Id is reset to 0 before saving. Only a value above 0 afterwards
                            // counts as a stored record, and only then is the model added to the
                            // tree. CurrentWorkschema is set whether or not the save produced an
                            // Id.
                            workschema.Id = 0;
                            DBManager.SaveDBDetails(SelectedRepository, workschema);
                            if (workschema.Id > 0)
                            {
                                children.Add(workschema);
                            }
                            CurrentWorkschema = workschema;
                        }
                        else
                        {
                            // Reuse path: the matching entry gets its flag back and is written
                            // through UpdateDBDetails before a workschema is built from it.
                            connection.IsWorkschemaConnection = true;
                            DBManager.UpdateDBDetails(SelectedRepository, connection);
                            WorkschemaModel workschema = WorkschemaModel.GetInstance(connection, true);
                            CurrentWorkschema = workschema;
                        }
                    }
                    else
                if (wsConnection != null)
                    {
                        // Same host: the flagged connection is kept only if the connection test
                        // passes. On success the instance is built without the second argument
                        // used in the other branches.
                        var testConnectionResult = TestRepository(wsConnection, null, false);
                        if (testConnectionResult)
                        {
                            CurrentWorkschema = WorkschemaModel.GetInstance(wsConnection);
                        }
                        else
                        {
                            // The test failed, so the same match-or-create lookup as in the
                            // host-change branch runs. This path does not reset workschema details
                            // or clear flags before searching.
                            var connection = children.Where(r => r.Host == SelectedRepository.Host && r.SchemaName == SelectedRepository.SchemaName && r.Database == SelectedRepository.Database && r.DBType == SelectedRepository.DBType && r.Name.StartsWith("Workschema")).FirstOrDefault();
                            if (connection == null)
                            {
                                WorkschemaModel workschema = WorkschemaModel.GetInstance(SelectedRepository, true);
                                workschema.Id = 0;
                                DBManager.SaveDBDetails(SelectedRepository, workschema);
                                if (workschema.Id > 0)
                                {
                                    children.Add(workschema);
                                }
                                CurrentWorkschema = workschema;
                            }
                            else
                            {
                                connection.IsWorkschemaConnection = true;
                                DBManager.UpdateDBDetails(SelectedRepository, connection);
                                WorkschemaModel workschema = WorkschemaModel.GetInstance(connection, true);
                                CurrentWorkschema = workschema;
                            }
                        }
                    }
                    else
                    {
                        // Nothing is flagged, so a new workschema is created from the repository,
                        // saved, and added if it received an Id.
                        WorkschemaModel workschema = WorkschemaModel.GetInstance(SelectedRepository, true);
                        workschema.Id = 0;
                        DBManager.SaveDBDetails(SelectedRepository, workschema);
                        if (workschema.Id > 0)
                        {
                            children.Add(workschema);
                        }
                        CurrentWorkschema = workschema;
                    }
                }
                else
                {
                    // Null or empty input still creates and saves a workschema. An empty
                    // collection receives it, while a null one is skipped by the null check.
                    WorkschemaModel workschema = WorkschemaModel.GetInstance(SelectedRepository, true);
                    workschema.Id = 0;
                    DBManager.SaveDBDetails(SelectedRepository, workschema);
                    if (workschema.Id > 0 && children != null)
                    {
                        children.Add(workschema);
                    }
                    CurrentWorkschema = workschema;
                }
            }
            catch (Exception exp)
            {
                // Every failure in the branches above ends here. CurrentWorkschema keeps whatever
                // value it had before the failing step.
                Selvivik.Common.Logging.Logger4Net.WriteException(exp);
            }
        }

        public BIModel BIConnections
        {
            get
            {
                return _bIConnections;
            }
            set
            {
                _bIConnections = value;
                OnPropertyChanged(() => BIConnections);
            }
        }

        /// <summary>
        /// Each read calls LoadODBCDSN before returning the list. The null check ensures the field
        /// holds a list when that call runs.
        /// </summary>
        public List<ODBCMngr.ODBCDSN> ODBC_DSNS
        {
            get
            {
                if (_odbcDSN == null)
                {
                    _odbcDSN = new List<ODBCMngr.ODBCDSN>();
                }
                LoadODBCDSN();
                return _odbcDSN;
            }
            set
            {
                _odbcDSN = value;
                OnPropertyChanged(() => ODBC_DSNS);
            }
        }



        public DBModel DBConnections
        {
            get
            {
                return _DBConnections;
            }
            set
            {
                _DBConnections = value;
                OnPropertyChanged(() => DBConnections);
            }
        }

        /// <summary>
        /// The setter notifies on every assignment, including when the new value equals the old
        /// one.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
            }
        }

        public LoginUsersModelCollection UsersCollection
        {
            get
            {
                return _usersCollection;
            }
            set
            {
                _usersCollection = value;
                OnPropertyChanged(() => UsersCollection);
            }
        }

        public LoginUserModel LoginCredentials
        {
            get
            {
                return _loginCredentials;
            }
            set
            {
                _loginCredentials = value;
                // Mirrors the value into LoginUserData.Instance before notifying, so both holders
                // reference the same credentials object. Assigning the backing field directly
                // would skip that copy.
                LoginUserData.Instance.LoginCredentials = value;
                OnPropertyChanged(() => LoginCredentials);
            }
        }

        public SMTPSettingsModel SMTPSettings
        {
            get
            {
                return _SMTPSettings;
            }
            set
            {
                _SMTPSettings = value;
                OnPropertyChanged(() => SMTPSettings);
            }
        }

        public TestPlan_Collection RecentTestPlansCollection
        {
            get
            {
                return _recentTestPlansCollection;
            }
            set
            {
                _recentTestPlansCollection = value;
                OnPropertyChanged(() => RecentTestPlansCollection);
            }
        }

        public string VersionInfo
        {
            get
            {
                // A null or empty stored value is returned as an empty string, so bindings never
                // receive null.
                if (string.IsNullOrEmpty(_versionInfo))
                {
                    _versionInfo = string.Empty;
                }
                return _versionInfo;
            }
            set
            {

                _versionInfo = value;
                OnPropertyChanged(() => VersionInfo);
            }
        }
        /// <summary>
        /// Each Visibility property below follows the same pattern: store, then notify, so the
        /// bound panel shows or hides as soon as it is set.
        /// </summary>
        public Visibility Dashboard_Visibility
        {
            get
            {
                return _Dashboard_Visibility;
            }
            set
            {
                _Dashboard_Visibility = value;
                OnPropertyChanged(() => Dashboard_Visibility);
            }
        }

        public Visibility Report_Visibility
        {
            get
            {
                return _Report_Visibility;
            }
            set
            {
                _Report_Visibility = value;
                OnPropertyChanged(() => Report_Visibility);
            }
        }

        public Visibility Upgrade_Visibility
        {
            get
            {
                return _Upgrade_Visibility;
            }
            set
            {
                _Upgrade_Visibility = value;
                OnPropertyChanged(() => Upgrade_Visibility);
            }
        }

        public Visibility Stress_Visibility
        {
            get
            {
                return _Stress_Visibility;
            }
            set
            {
                _Stress_Visibility = value;
                OnPropertyChanged(() => Stress_Visibility);
            }
        }

        public Visibility Catalog_Visibility
        {
            get
            {
                return _Catalog_Visibility;
            }
            set
            {
                _Catalog_Visibility = value;
                OnPropertyChanged(() => Catalog_Visibility);
            }
        }

        public Visibility PhysicalQuery_Visibility
        {
            get
            {
                return _PhysicalQuery_Visibility;
            }
            set
            {
                _PhysicalQuery_Visibility = value;
                OnPropertyChanged(() => PhysicalQuery_Visibility);
            }
        }

        public Visibility SubjectArea_Visibility
        {
            get
            {
                return _SubjectArea_Visibility;
            }
            set
            {
                _SubjectArea_Visibility = value;
                OnPropertyChanged(() => SubjectArea_Visibility);
            }
        }

        public bool AutoBenchmarkOrVerify
        {
            get
            {
                var autobenchverify = false;
                // Read-only and recomputed from ConfigSettings on every get. A value that does not
                // parse as a boolean leaves the TryParse result false.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["AutoBenchmarkOrVerify"].ToString(), out autobenchverify);
                // The backing field is overwritten on each read and holds only the last parsed
                // result.
                _autobenchmarkorverify = autobenchverify;
                return _autobenchmarkorverify;
            }
        }

        public Visibility Performance_Visibility
        {
            get
            {
                return _Performance_Visibility;
            }
            set
            {
                _Performance_Visibility = value;
                OnPropertyChanged(() => Performance_Visibility);
            }
        }

        public Visibility Security_Visibility
        {
            get
            {
                return _Security_Visibility;
            }
            set
            {
                _Security_Visibility = value;
                OnPropertyChanged(() => Security_Visibility);
            }
        }

        public Visibility DataCompare_Visibility
        {
            get
            {
                return _DataCompare_Visibility;
            }
            set
            {
                _DataCompare_Visibility = value;
                OnPropertyChanged(() => DataCompare_Visibility);
            }
        }


        /// <summary>
        /// Same store-then-notify pattern as the other Visibility properties, starting Collapsed.
        /// </summary>
        public Visibility FunctionalTPVisibility
        {
            get
            {
                return _functionalTPVisibility;
            }
            set
            {
                _functionalTPVisibility = value;
                OnPropertyChanged(() => FunctionalTPVisibility);
            }
        }

        /// <summary>
        /// Starts Collapsed like its field, and notifies on every assignment.
        /// </summary>
        public Visibility PowerbiReportTPVisibility
        {
            get
            {
                return _powerbiReportTPVisibility;
            }
            set
            {
                _powerbiReportTPVisibility = value;
                OnPropertyChanged(() => PowerbiReportTPVisibility);
            }
        }

        /// <summary>
        /// Last of the thirteen visibility flags, following the same pattern as the others.
        /// </summary>
        public Visibility PowerbiStressTPVisibility
        {
            get
            {
                return _powerbiStressTPVisibility;
            }
            set
            {
                _powerbiStressTPVisibility = value;
                OnPropertyChanged(() => PowerbiStressTPVisibility);
            }
        }
        #endregion
    }
}
