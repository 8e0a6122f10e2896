/*
 * Holds one database connection's settings as bindable properties. Each setter stores its field
 * and then raises PropertyChanged, with the property name read from a lambda. Two pairs of
 * properties are kept in step inside their setters: DBType with DBType_Connection, by casting
 * through int, and SID_IsSelected with Service_IsSelected, as opposites. Setting either member of
 * a pair raises change events for both. Validate reads the finished settings, rebuilds
 * ErrorMessage and returns whether it stayed empty. Clone copies the object through JSON. Members
 * marked XmlIgnore and JsonIgnore (IsNew, ErrorMessage, Display_name) are left out by both
 * serializers.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Selvivik.Entities
{
    /// <summary>
    /// A database connection: the program's own repository and, through DBModel, every database
    /// the test plans connect to. DBType and DBType_Connection share their numbers, so setting one
    /// sets the other.
    /// </summary>
    [XmlInclude(typeof(DBModel))]
    public partial class Repository : INotifyPropertyChanged
    {
        /// <summary>
        /// The field initialisers are a new connection's defaults: Oracle for both type fields, SID
        /// chosen over service name, the Direct Oracle driver, SSL disabled and the Public
        /// Snowflake role. SID and service name start empty, not null.
        /// </summary>
        private int _id;
        private string _name;
        private SupportedDBType _dbType = SupportedDBType.Oracle;
        private SupportedDBType_Connection _dbTypeConnection = SupportedDBType_Connection.Oracle;
        private string _userName;
        private string _password;
        private string _loginPassword;
        private string _host;
        private int _port;
        private string _database;
        private string _databaseName;
        private string _sid = string.Empty;
        private string _serviceName = string.Empty;
        private bool _sidIsSelected = true;
        private bool _serviceIsSelected;
        private OracleDriverType _oracleDriverType = OracleDriverType.Direct;
        private string _schemaName;
        private string _ownerName;
        private string _path;
        private string _tabCmdPath;
        private string _softwareTypes;
        private DBSSLMode _sslMode = DBSSLMode.Disable;
        private int _sqlserverAuthType;
        private SnowFlakeRoleType _snowFlakeRoleType = SnowFlakeRoleType.Public;
        private string _driver;
        private bool _usePasswordVault;
        private int _passwordVaultId;
        private string _vaultPassword;
        private DateTime _lastLogin;
        private string _additionalParameters;
        private string _connectionString;
        private string _dataType;
        private string _dataLength;
        private string _errorMessage;

        /// <summary>
        /// Raised once by every setter, and twice or more by setters that keep another property in
        /// step.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call means that raising an event with no subscribers does
            // nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Precondition: the lambda's body must be a plain member access such as () =&gt; Id. Any
        /// other body fails the cast with InvalidCastException. The name is read from the
        /// expression tree when the setter runs, so renaming a property keeps its notification
        /// matching.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        public int Id { get { return _id; } set { _id = value; OnPropertyChanged(() => Id); } }

        /// <summary>
        /// Display_name is computed from _name, so it is raised here too. Without that, bindings to
        /// Display_name would keep the old name.
        /// </summary>
        public string Name { get { return _name; } set { _name = value; OnPropertyChanged(() => Name); OnPropertyChanged(() => Display_name); } }

        /// <summary>
        /// The name the connection is registered and shown under.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string Display_name { get { return _name ?? string.Empty; } }

        public SupportedDBType DBType
        {
            get { return _dbType; }
            set
            {
                // Both fields are written before either event fires, so a handler reading either
                // property already sees the pair agree. An enum cast does not check its value, so
                // a number with no counterpart is stored as it is.
                _dbType = value;
                _dbTypeConnection = (SupportedDBType_Connection)(int)value;
                OnPropertyChanged(() => DBType);
                OnPropertyChanged(() => DBType_Connection);
            }
        }

        public SupportedDBType_Connection DBType_Connection
        {
            get { return _dbTypeConnection; }
            set
            {
                // This mirrors the DBType setter, with the same order: both fields first, then
                // both events.
                _dbTypeConnection = value;
                _dbType = (SupportedDBType)(int)value;
                OnPropertyChanged(() => DBType_Connection);
                OnPropertyChanged(() => DBType);
            }
        }

        public string UserName { get { return _userName; } set { _userName = value; OnPropertyChanged(() => UserName); } }

        public string Password { get { return _password; } set { _password = value; OnPropertyChanged(() => Password); } }

        public string Login_Password { get { return _loginPassword; } set { _loginPassword = value; OnPropertyChanged(() => Login_Password); } }

        private string _loginUserName;
        private bool _rememberMe;
        /// <summary>
        /// IsNew is ignored by the XML and JSON serializers, so a cloned or reloaded connection
        /// always starts with it false.
        /// </summary>
        private bool _isNew;
        /// <summary>
        /// The user last logged in to this repository, kept when Remember_me was ticked.
        /// </summary>
        public string Login_UserName { get { return _loginUserName; } set { _loginUserName = value; OnPropertyChanged(() => Login_UserName); } }

        public bool Remember_me { get { return _rememberMe; } set { _rememberMe = value; OnPropertyChanged(() => Remember_me); } }

        [XmlIgnore]
        [JsonIgnore]
        public bool IsNew { get { return _isNew; } set { _isNew = value; OnPropertyChanged(() => IsNew); } }

        public string Host { get { return _host; } set { _host = value; OnPropertyChanged(() => Host); } }

        public int Port { get { return _port; } set { _port = value; OnPropertyChanged(() => Port); } }

        public string Database { get { return _database; } set { _database = value; OnPropertyChanged(() => Database); } }

        public string DatabaseName { get { return _databaseName; } set { _databaseName = value; OnPropertyChanged(() => DatabaseName); } }

        public string SID { get { return _sid; } set { _sid = value; OnPropertyChanged(() => SID); } }

        public string Service_Name { get { return _serviceName; } set { _serviceName = value; OnPropertyChanged(() => Service_Name); } }

        /// <summary>
        /// An Oracle connection goes by SID or by service name: selecting one clears the other.
        /// </summary>
        public bool SID_IsSelected
        {
            get { return _sidIsSelected; }
            set
            {
                // The flags stay opposites only because every write goes through these two
                // setters. For example, setting SID_IsSelected to false leaves Service_IsSelected
                // true.
                _sidIsSelected = value;
                _serviceIsSelected = !value;
                OnPropertyChanged(() => SID_IsSelected);
                OnPropertyChanged(() => Service_IsSelected);
            }
        }

        public bool Service_IsSelected
        {
            get { return _serviceIsSelected; }
            set
            {
                // This mirrors SID_IsSelected: setting this to true makes SID_IsSelected false.
                _serviceIsSelected = value;
                _sidIsSelected = !value;
                OnPropertyChanged(() => Service_IsSelected);
                OnPropertyChanged(() => SID_IsSelected);
            }
        }

        public OracleDriverType OracleDriverType { get { return _oracleDriverType; } set { _oracleDriverType = value; OnPropertyChanged(() => OracleDriverType); } }

        public string SchemaName { get { return _schemaName; } set { _schemaName = value; OnPropertyChanged(() => SchemaName); } }

        public string Owner_Name { get { return _ownerName; } set { _ownerName = value; OnPropertyChanged(() => Owner_Name); } }

        public string Path { get { return _path; } set { _path = value; OnPropertyChanged(() => Path); } }

        public string TabCmdPath { get { return _tabCmdPath; } set { _tabCmdPath = value; OnPropertyChanged(() => TabCmdPath); } }

        public string SoftwareTypes { get { return _softwareTypes; } set { _softwareTypes = value; OnPropertyChanged(() => SoftwareTypes); } }

        public DBSSLMode SSLMode { get { return _sslMode; } set { _sslMode = value; OnPropertyChanged(() => SSLMode); } }

        public int sqlserverAuthType { get { return _sqlserverAuthType; } set { _sqlserverAuthType = value; OnPropertyChanged(() => sqlserverAuthType); } }

        public SnowFlakeRoleType SnowFlakeRoleType { get { return _snowFlakeRoleType; } set { _snowFlakeRoleType = value; OnPropertyChanged(() => SnowFlakeRoleType); } }

        public string Driver { get { return _driver; } set { _driver = value; OnPropertyChanged(() => Driver); } }

        /// <summary>
        /// When UsePassword_Vault is set, the password is taken from the vault entry
        /// Password_Vault_Id, opened with Vault_Password.
        /// </summary>
        public bool UsePassword_Vault { get { return _usePasswordVault; } set { _usePasswordVault = value; OnPropertyChanged(() => UsePassword_Vault); } }

        public int Password_Vault_Id { get { return _passwordVaultId; } set { _passwordVaultId = value; OnPropertyChanged(() => Password_Vault_Id); } }

        public string Vault_Password { get { return _vaultPassword; } set { _vaultPassword = value; OnPropertyChanged(() => Vault_Password); } }

        /// <summary>
        /// When the user last logged in to this repository; the most recent one is selected at start.
        /// </summary>
        public DateTime LastLogin { get { return _lastLogin; } set { _lastLogin = value; OnPropertyChanged(() => LastLogin); } }

        public string AdditionalParameters { get { return _additionalParameters; } set { _additionalParameters = value; OnPropertyChanged(() => AdditionalParameters); } }

        public string ConnectionString { get { return _connectionString; } set { _connectionString = value; OnPropertyChanged(() => ConnectionString); } }

        public string Data_type { get { return _dataType; } set { _dataType = value; OnPropertyChanged(() => Data_type); } }

        public string Data_lenghth { get { return _dataLength; } set { _dataLength = value; OnPropertyChanged(() => Data_lenghth); } }

        /// <summary>
        /// ErrorMessage is not serialized, so a clone starts with it null until Validate runs on
        /// the clone.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string ErrorMessage { get { return _errorMessage; } set { _errorMessage = value; OnPropertyChanged(() => ErrorMessage); } }

        /// <summary>
        /// Checks that the connection has what its kind needs to connect; the lines of what is
        /// missing are left in ErrorMessage.
        /// </summary>
        public virtual bool Validate()
        {
            // One line is appended for each failed check, so a single call reports every problem
            // at once instead of only the first.
            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrWhiteSpace(Name))
                sb.AppendLine("Verify Name.");
            if (string.IsNullOrWhiteSpace(UserName))
                sb.AppendLine("Verify User Name.");
            // Password is checked with IsNullOrEmpty, so a password of only spaces passes. Name
            // and user name, by contrast, fail on whitespace.
            if (string.IsNullOrEmpty(Password))
                sb.AppendLine("Verify Password.");
            // ODBC and OLEDB connections skip the host and port checks. Every other kind needs a
            // host and a port above zero, so a port of 0 (the int default) fails.
            if (DBType_Connection != SupportedDBType_Connection.ODBC && DBType_Connection != SupportedDBType_Connection.OLEDB)
            {
                if (string.IsNullOrWhiteSpace(Host))
                    sb.AppendLine("Verify Host.");
                if (Port <= 0)
                    sb.AppendLine("Verify Port.");
            }
            if (DBType_Connection == SupportedDBType_Connection.Oracle)
            {
                // For Oracle, only the field the selection points to is checked. For example, with
                // Service_IsSelected true and Service_Name empty, "Verify Service Name." is added
                // even when SID is filled in.
                if (Service_IsSelected ? string.IsNullOrWhiteSpace(Service_Name) : string.IsNullOrWhiteSpace(SID))
                    sb.AppendLine(Service_IsSelected ? "Verify Service Name." : "Verify SID.");
            }
            else if (string.IsNullOrWhiteSpace(Database))
            {
                // Every kind except Oracle needs Database, including ODBC and OLEDB.
                sb.AppendLine("Verify Database.");
            }
            // ErrorMessage is assigned even on success, to an empty string, so an earlier message
            // is cleared and bindings are told.
            ErrorMessage = sb.ToString();
            // For example, a connection whose only gap is Port = 0 gets one line, "Verify Port.",
            // and returns false.
            return sb.Length == 0;
        }

        /// <summary>
        /// A copy of the same class through a JSON round trip: members marked JsonIgnore are not copied.
        /// </summary>
        public Repository Clone()
        {
            // The copy is a new object, so it starts with no PropertyChanged subscribers. Its
            // setters run during deserialization, but nobody is listening to them yet.
            return (Repository)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(this), GetType());
        }
    }
}
