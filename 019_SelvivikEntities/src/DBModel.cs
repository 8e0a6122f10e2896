using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Selvivik.Common.Helper;

namespace Selvivik.Entities
{
    /// <summary>
    /// A database connection as a node of the database tree: the connection itself and, below it,
    /// its schemas, tables and columns (Children), each knowing its Parent and the repository it
    /// was made from.
    /// </summary>
    [XmlInclude(typeof(WorkschemaModel))]
    public partial class DBModel : Repository
    {
        private DBModelCollection _children;
        private Repository _repository;
        private DBModel _parent;
        private BIModelType _modelType = BIModelType.Database;
        private bool _hasChildren;
        private bool _isETLModel;
        private bool _isWorkschemaConnection;
        private bool _isEnabled;
        private int _dataModelId;
        private string _dataModelXml;
        private string _image;
        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

        public DBModelCollection Children
        {
            get
            {
                if (_children == null)
                    _children = new DBModelCollection();
                return _children;
            }
            set { _children = value; OnPropertyChanged(() => Children); }
        }

        public Repository Repository { get { return _repository; } set { _repository = value; OnPropertyChanged(() => Repository); } }

        [XmlIgnore]
        [JsonIgnore]
        public DBModel Parent { get { return _parent; } set { _parent = value; OnPropertyChanged(() => Parent); } }

        public BIModelType ModelType { get { return _modelType; } set { _modelType = value; OnPropertyChanged(() => ModelType); } }

        public bool HasChildren { get { return _hasChildren; } set { _hasChildren = value; OnPropertyChanged(() => HasChildren); } }

        public bool IsETLModel { get { return _isETLModel; } set { _isETLModel = value; OnPropertyChanged(() => IsETLModel); } }

        public bool IsWorkschemaConnection { get { return _isWorkschemaConnection; } set { _isWorkschemaConnection = value; OnPropertyChanged(() => IsWorkschemaConnection); } }

        public bool IsEnabled { get { return _isEnabled; } set { _isEnabled = value; OnPropertyChanged(() => IsEnabled); } }

        public int DataModelId { get { return _dataModelId; } set { _dataModelId = value; OnPropertyChanged(() => DataModelId); } }

        public string DataModelXml { get { return _dataModelXml; } set { _dataModelXml = value; OnPropertyChanged(() => DataModelXml); } }

        public string Image { get { return _image; } set { _image = value; OnPropertyChanged(() => Image); } }

        /// <summary>
        /// The data model a model editor made over this connection's data, and the service and
        /// database it is served from.
        /// </summary>
        public bool SelectModelEditorData { get; set; }

        public string DataModelContent { get; set; }

        public string DataModelOptions { get; set; }

        public string DataModelType { get; set; }

        public string DataModelHost { get; set; }

        public string DataModelPort { get; set; }

        public string DataModelDBType { get; set; }

        public string DataModelDBHost { get; set; }

        public string DataModelDBPort { get; set; }

        public string DataModeDBSid { get; set; }

        public string DataModelDatabase { get; set; }

        public string DataModelDBUsername { get; set; }

        public string DataModelDBPassword { get; set; }

        /// <summary>
        /// The schemas a work-schema connection writes the source and the target data into.
        /// </summary>
        public string Work_Schema_Source_Name { get; set; }

        public string Work_Schema_Target_Name { get; set; }

        /// <summary>
        /// ODBC connections: the data source name, and the driver library's path.
        /// </summary>
        public string DSN { get; set; }

        public string DriverPath { get; set; }

        /// <summary>
        /// The BI connection this connection belongs to (BICONN_ID), and whether it holds that
        /// BI server's usage tracking data.
        /// </summary>
        public int biconn_id { get; set; }

        public bool Is_UsageTracking { get; set; }


        /// <summary>
        /// The connection kinds a model of this class may take; subclasses narrow it.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public virtual Array DBTypeConnectionsList
        {
            get { return Enum.GetValues(typeof(SupportedDBType_Connection)); }
        }

        /// <summary>
        /// Named values of the node (a table's name, a column's type and length …); a second call
        /// with the same name replaces the value.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public Dictionary<string, string> Parameters { get { return _parameters; } }

        public void AddUpdateParameter(string name, string value)
        {
            _parameters[name] = value;
        }

        /// <summary>
        /// Takes the connection of a repository: its kind, address, login and schema, and the
        /// repository itself.
        /// </summary>
        public void CreateDBModel(Repository repository)
        {
            if (repository == null)
                return;
            Name = repository.Name;
            DBType = repository.DBType;
            Host = repository.Host;
            Port = repository.Port;
            UserName = repository.UserName;
            Password = repository.Password;
            Database = repository.Database;
            DatabaseName = repository.DatabaseName;
            SID = repository.SID;
            Service_Name = repository.Service_Name;
            Service_IsSelected = repository.Service_IsSelected;
            OracleDriverType = repository.OracleDriverType;
            SchemaName = repository.SchemaName;
            Owner_Name = repository.Owner_Name;
            SSLMode = repository.SSLMode;
            sqlserverAuthType = repository.sqlserverAuthType;
            SnowFlakeRoleType = repository.SnowFlakeRoleType;
            Driver = repository.Driver;
            AdditionalParameters = repository.AdditionalParameters;
            ConnectionString = repository.ConnectionString;
            Repository = repository;
        }

        /// <summary>
        /// A copy through an XML round trip without the children; the parent is copied in turn, so
        /// the copy shares no node with the original.
        /// </summary>
        public new DBModel Clone()
        {
            DBModel clone = (DBModel)new XmlSerializer(GetType()).Deserialize(new System.IO.StringReader(XmlHelper.Serialize(this)));
            clone.Children.Clear();
            if (Parent != null)
                clone.Parent = Parent.Clone();
            return clone;
        }
    }
}
