using System;
using System.Data;
using System.IO;

using System.Linq;

using System.Xml.Serialization;

using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Data;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;

namespace Selvivik.CommonControls.Model.Catalog
{
    public partial class EnvRunModel : SelvivikViewModelBase
    {

        private Catalog_View _Catalog_Selected_View;

        public Catalog_View Catalog_Selected_View
        {
            get
            {
                if (_Catalog_Selected_View == null)
                {
                    _Catalog_Selected_View = View_List.FirstOrDefault();
                }

                return _Catalog_Selected_View;
            }
            set
            {
                _Catalog_Selected_View = value;
                OnPropertyChanged(() => Catalog_Selected_View);
            }
        }

        private Catalog_View_Collection _view_List;

        public Catalog_View_Collection View_List
        {
            get
            {
                if (_view_List == null)
                {
                    _view_List = new Catalog_View_Collection();

                }
                return _view_List;
            }
            set
            {
                _view_List = value;
                OnPropertyChanged(() => View_List);
            }
        }

        private int _id;

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }

        private EStatus _dataLoadStatus;

        [JsonIgnore]
        public EStatus DataLoadStatus
        {
            get
            {
                return _dataLoadStatus;
            }
            set
            {
                _dataLoadStatus = value;
                OnPropertyChanged(() => DataLoadStatus);
            }
        }

        private string _disposition;

        public string Disposition
        {
            get
            {
                if (string.IsNullOrEmpty(_disposition))
                {
                    _disposition = string.Empty;
                }
                return _disposition;
            }
            set
            {
                _disposition = value;
                OnPropertyChanged(() => Disposition);
            }
        }

        private BIModelType _modelType;

        [JsonIgnore]
        public BIModelType ModelType
        {
            get
            {
                return _modelType;
            }
            set
            {
                _modelType = value;
                OnPropertyChanged(() => ModelType);
            }
        }

        public BIModel bIModel
        {
            get
            {
                return _bIModel;
            }
            set
            {
                if (value != null)
                {
                    _bIModel = value;
                    if (UserCollection != null && value != null)
                    {
                        _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                    }
                    if (_bIModel == null && value != null && value.Mapping != null)
                    {
                        UserCollection = Selvivik.Data.TreeModelData.Instance.GetUserCollection(value.Mapping);
                        if (UserCollection != null)
                        {
                            _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName).FirstOrDefault();
                            if (_bIModel == null)
                            {
                                _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName).FirstOrDefault();
                            }

                            IsDirty = true;
                        }
                    }
                    IsDirty = true;
                }
                OnPropertyChanged(() => bIModel);
            }
        }

        private BIModelCollection _userCollection;

        [JsonIgnore]
        [XmlIgnore]
        public BIModelCollection UserCollection
        {
            get
            {
                return _userCollection;
            }
            set
            {
                _userCollection = value;
                OnPropertyChanged(() => UserCollection);
            }
        }

        private int _tc_run_id;

        public int tc_run_id
        {
            get
            {
                return _tc_run_id;
            }
            set
            {
                _tc_run_id = value;
                OnPropertyChanged(() => tc_run_id);
            }
        }

        private string _unique_name;

        public string Unique_name
        {
            get
            {
                if (string.IsNullOrEmpty(_unique_name))
                {
                    _unique_name = Guid.NewGuid().ToString().Replace("-", string.Empty);
                }
                return _unique_name;
            }
            set
            {
                _unique_name = value;

            }
        }

        private string _path_Name;

        public string Path_Name
        {
            get
            {
                if (!string.IsNullOrEmpty(Path))
                {
                    string[] ss = Path.Split('/');
                    if (ss.Length > 0)
                    {
                        _path_Name = ss[ss.Length - 1];
                    }
                }
                return _path_Name;
            }
        }

        private string _path;

        public string Path
        {
            get
            {
                if (string.IsNullOrEmpty(_path))
                {
                    _path = string.Empty;
                }
                return _path;
            }
            set
            {
                _path = value;
                OnPropertyChanged(() => Path);
            }
        }

        public string Parameters
        {
            get
            {
                return _parameters;
            }
            set
            {
                _parameters = value;
                OnPropertyChanged(() => Parameters);
                IsDirty = true;
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }

        public string PageName
        {
            get
            {
                return _pageName;
            }
            set
            {
                _pageName = value;
                OnPropertyChanged(() => PageName);
            }
        }

        private EnvironmentObject _envObject;
        public EnvironmentObject EnvObject
        {
            get
            {
                return _envObject;
            }
            set
            {
                _envObject = value;
                OnPropertyChanged(() => EnvObject);
            }
        }

        public Catalog_RunModel PreRunModel
        {
            get
            {
                return _preRunModel;
            }
            set
            {
                _preRunModel = value;
                OnPropertyChanged(() => PreRunModel);
            }
        }

        public Catalog_RunModel PostRunModel
        {
            get
            {
                return _postRunModel;
            }
            set
            {
                _postRunModel = value;
                OnPropertyChanged(() => PostRunModel);
            }
        }


        private EStatus _catalogxml_run_status;

        [JsonIgnore]
        public EStatus Catalogxml_run_status
        {
            get
            {
                return _catalogxml_run_status;
            }
            set
            {
                _catalogxml_run_status = value;
                OnPropertyChanged(() => Catalogxml_run_status);
            }
        }

        private EStatus _catalogxml_differences;

        [JsonIgnore]
        public EStatus Catalogxml_Differences
        {
            get
            {
                return _catalogxml_differences;
            }
            set
            {
                _catalogxml_differences = value;
                OnPropertyChanged(() => Catalogxml_Differences);
            }
        }


        private string _catalogxml_differencesData;

        public string Catalogxml_DifferencesData
        {
            get
            {
                return _catalogxml_differencesData;
            }
            set
            {
                _catalogxml_differencesData = value;
                OnPropertyChanged(() => Catalogxml_DifferencesData);
            }
        }


        private EStatus _Permissions_RunStatus;
        [JsonIgnore]
        public EStatus Permissions_RunStatus
        {
            get
            {
                return _Permissions_RunStatus;
            }
            set
            {
                _Permissions_RunStatus = value;
                OnPropertyChanged(() => Permissions_RunStatus);
            }
        }

        private EStatus _Permissions_differences;

        [JsonIgnore]
        public EStatus Permissions_differences
        {
            get
            {
                return _Permissions_differences;
            }
            set
            {
                _Permissions_differences = value;
                OnPropertyChanged(() => Permissions_differences);
            }
        }


        private string _Permissions_differencesData;

        public string Permissions_DifferencesData
        {
            get
            {
                return _Permissions_differencesData;
            }
            set
            {
                _Permissions_differencesData = value;
                OnPropertyChanged(() => Permissions_DifferencesData);
            }
        }


        private EStatus _AuditData_RunStatus;

        [JsonIgnore]
        public EStatus AuditData_RunStatus
        {
            get
            {
                return _AuditData_RunStatus;
            }
            set
            {
                _AuditData_RunStatus = value;
                OnPropertyChanged(() => AuditData_RunStatus);
            }
        }

        private EStatus _AuditData_differences;

        [JsonIgnore]
        public EStatus AuditData_differences
        {
            get
            {
                return _AuditData_differences;
            }
            set
            {
                _AuditData_differences = value;
                OnPropertyChanged(() => AuditData_differences);
            }
        }


        private string _AuditData_differencesData;

        public string AuditData_differencesData
        {
            get
            {
                return _AuditData_differencesData;
            }
            set
            {
                _AuditData_differencesData = value;
                OnPropertyChanged(() => AuditData_differencesData);
            }
        }

        private CatalogSettings _settings;

        public CatalogSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }


        private EStatus _Save_Run_RunStatus;
        [JsonIgnore]
        public EStatus Save_Run_RunStatus
        {
            get
            {
                return _Save_Run_RunStatus;
            }
            set
            {
                _Save_Run_RunStatus = value;
                OnPropertyChanged(() => Save_Run_RunStatus);
            }
        }


        private string _message;

        public string Message
        {
            get
            {
                if (string.IsNullOrEmpty(_message))
                {
                    _message = string.Empty;
                }
                if (!string.IsNullOrEmpty(_message))
                {
                    _message = _message.Trim();
                }
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged(() => Message);
            }
        }

        private string _CatalogXML;

        public string CatalogXML
        {
            get
            {
                if (string.IsNullOrEmpty(_CatalogXML))
                {
                    _CatalogXML = string.Empty;
                }
                return _CatalogXML;
            }
            set
            {
                _CatalogXML = value;
                OnPropertyChanged(() => CatalogXML);
            }
        }

        private string _CatalogJSON;

        public string CatalogJSON
        {
            get
            {
                if (string.IsNullOrEmpty(_CatalogJSON))
                {
                    _CatalogJSON = string.Empty;
                }
                return _CatalogJSON;
            }
            set
            {
                _CatalogJSON = value;
                OnPropertyChanged(() => CatalogJSON);
            }
        }

        private byte[] _CatalogXML_data;

        public byte[] CatalogXML_data
        {
            get
            {
                return _CatalogXML_data;
            }
            set
            {
                _CatalogXML_data = value;
                OnPropertyChanged(() => CatalogXML_data);
            }
        }

        private byte[] _Permissions_data;

        public byte[] Permissions_data
        {
            get
            {
                return _Permissions_data;
            }
            set
            {
                _Permissions_data = value;
                OnPropertyChanged(() => Permissions_data);
            }
        }

        private byte[] _Audit_Data;

        public byte[] Audit_Data
        {
            get
            {
                return _Audit_Data;
            }
            set
            {
                _Audit_Data = value;
                OnPropertyChanged(() => Audit_Data);
            }
        }


        private string _catalogxml_benchmarkResult;
        public string CatalogXML_BenchmarkResult
        {
            get
            {
                return _catalogxml_benchmarkResult;
            }
            set
            {
                _catalogxml_benchmarkResult = value;
                OnPropertyChanged(() => CatalogXML_BenchmarkResult);
            }
        }


        private string _catalogxml_benchmarkUpdate;
        public string CatalogXML_BenchmarkUpdate
        {
            get
            {
                return _catalogxml_benchmarkUpdate;
            }
            set
            {
                _catalogxml_benchmarkUpdate = value;
                OnPropertyChanged(() => CatalogXML_BenchmarkUpdate);
            }
        }

        private string _permissions_benchmarkResult;
        public string Permissions_benchmarkResult
        {
            get
            {
                return _permissions_benchmarkResult;
            }
            set
            {
                _permissions_benchmarkResult = value;
                OnPropertyChanged(() => Permissions_benchmarkResult);
            }
        }

        private string _permissions_benchmarkUpdate;
        public string Permissions_BenchmarkUpdate
        {
            get
            {
                return _permissions_benchmarkUpdate;
            }
            set
            {
                _permissions_benchmarkUpdate = value;
                OnPropertyChanged(() => Permissions_BenchmarkUpdate);
            }
        }

        private string _audit_benchmarkResult;
        public string Audit_benchmarkResult
        {
            get
            {
                return _audit_benchmarkResult;
            }
            set
            {
                _audit_benchmarkResult = value;
                OnPropertyChanged(() => Audit_benchmarkResult);
            }
        }

        private string _audit_benchmarkUpdate;
        public string Audit_benchmarkUpdate
        {
            get
            {
                return _audit_benchmarkUpdate;
            }
            set
            {
                _audit_benchmarkUpdate = value;
                OnPropertyChanged(() => Audit_benchmarkUpdate);
            }
        }


        private string _benchmarkLocation;
        public string BenchmarkLocation
        {
            get
            {
                return _benchmarkLocation;
            }
            set
            {
                _benchmarkLocation = value;
                OnPropertyChanged(() => BenchmarkLocation);
            }
        }

        private double _benchmarkRunDuration;
        public double BenchmarkRunDuration
        {
            get
            {
                if (BenchmarkEndTime != null && BenchmarkStartTime != null)
                {
                    _benchmarkRunDuration = (Math.Round(BenchmarkEndTime.Value.Subtract(BenchmarkStartTime.Value).TotalSeconds, 2));
                }

                return _benchmarkRunDuration;
            }
            set
            {
                _benchmarkRunDuration = value;
                OnPropertyChanged(() => BenchmarkRunDuration);
            }
        }

        public void SetDuration()
        {
            if (BenchmarkEndTime != null && BenchmarkStartTime != null)
            {
                BenchmarkRunDuration = (Math.Round(BenchmarkEndTime.Value.Subtract(BenchmarkStartTime.Value).TotalSeconds, 2));
            }
        }

        private DateTime? _benchmarkStartTime;
        [JsonIgnore]
        public DateTime? BenchmarkStartTime
        {
            get
            {
                return _benchmarkStartTime;
            }
            set
            {
                _benchmarkStartTime = value;
                OnPropertyChanged(() => BenchmarkStartTime);
            }
        }

        private DateTime? _benchmarkEndTime;
        [JsonIgnore]
        public DateTime? BenchmarkEndTime
        {
            get
            {
                return _benchmarkEndTime;
            }
            set
            {
                _benchmarkEndTime = value;
                OnPropertyChanged(() => BenchmarkEndTime);
            }
        }


        private string _messages;

        public string Messages
        {
            get
            {
                if (string.IsNullOrEmpty(_messages))
                {
                    _messages = string.Empty;
                }
                if (!string.IsNullOrEmpty(_messages))
                {
                    _messages = _messages.Trim();
                }
                return _messages;
            }
            set
            {
                _messages = value;
                OnPropertyChanged(() => Messages);
            }
        }


        private EStatus _access;

        [JsonIgnore]
        public EStatus Access
        {
            get
            {
                return _access;
            }
            set
            {
                _access = value;
                OnPropertyChanged(() => Access);
            }
        }
        private EStatus _Permissions_Status;

        [JsonIgnore]
        public EStatus Permissions_Status
        {
            get
            {
                return _Permissions_Status;
            }
            set
            {
                _Permissions_Status = value;
                OnPropertyChanged(() => Permissions_Status);
            }
        }

        private EStatus _Audit_Status;

        [JsonIgnore]
        public EStatus Audit_Status
        {
            get
            {
                return _Audit_Status;
            }
            set
            {
                _Audit_Status = value;
                OnPropertyChanged(() => Audit_Status);
            }
        }

        private EStatus _final_Run_Status;

        [JsonIgnore]
        public EStatus final_Run_Status
        {
            get
            {
                if (_final_Run_Status == EStatus.None)
                {
                    string status = String.Empty;
                    status = Catalogxml_run_status.ToString() + "," + Permissions_RunStatus.ToString() + "," + AuditData_RunStatus;
                    if (status.Contains(EStatus.Running.ToString()) && !status.Contains(EStatus.Stopped.ToString()))
                    {
                        _final_Run_Status = EStatus.Running;
                    }
                    else if (status.Contains(EStatus.Stopped.ToString()))
                    {
                        _final_Run_Status = EStatus.Stopped;
                    }
                    else if (status.Contains(EStatus.Fail.ToString()))
                    {
                        _final_Run_Status = EStatus.Fail;
                    }
                    else if (status.Contains(EStatus.Error.ToString()))
                    {
                        _final_Run_Status = EStatus.Error;
                    }
                    else if (status.Contains(EStatus.Warning.ToString()))
                    {
                        _final_Run_Status = EStatus.Warning;
                    }
                    else if (status.Contains(EStatus.None.ToString()))
                    {
                        _final_Run_Status = EStatus.None;
                    }
                    else
                    {
                        _final_Run_Status = EStatus.Pass;
                    }
                }
                return _final_Run_Status;
            }
            set
            {
                _final_Run_Status = value;
                OnPropertyChanged(() => final_Run_Status);
            }
        }

        private EStatus _final_Status;

        [JsonIgnore]
        public EStatus final_Status
        {
            get
            {
                if (_final_Status == EStatus.None)
                {
                    string status = String.Empty;
                    status = Access.ToString() + "," + Permissions_Status.ToString() + "," + Audit_Status;
                    if (status.Contains(EStatus.Running.ToString()) && !status.Contains(EStatus.Stopped.ToString()))
                    {
                        _final_Status = EStatus.Running;
                    }
                    else if (status.Contains(EStatus.Stopped.ToString()))
                    {
                        _final_Status = EStatus.Stopped;
                    }
                    else if (status.Contains(EStatus.Error.ToString()))
                    {
                        _final_Status = EStatus.Error;
                    }
                    else if (status.Contains(EStatus.Fail.ToString()))
                    {
                        _final_Status = EStatus.Fail;
                    }
                    else if (status.Contains(EStatus.Warning.ToString()))
                    {
                        _final_Status = EStatus.Warning;
                    }
                    else if (status.Contains(EStatus.None.ToString()))
                    {
                        _final_Status = EStatus.None;
                    }
                    else
                    {
                        _final_Status = EStatus.Pass;
                    }
                }
                return _final_Status;
            }
            set
            {
                _final_Status = value;
                OnPropertyChanged(() => final_Status);
            }
        }

        private bool _run_completed;

        public bool run_completed
        {
            get
            {
                return _run_completed;
            }
            set
            {
                _run_completed = value;
                OnPropertyChanged(() => run_completed);
            }
        }

        private bool _isSaved;

        public bool IsSaved
        {
            get
            {
                return _isSaved;
            }
            set
            {
                _isSaved = value;
                OnPropertyChanged(() => IsSaved);
            }
        }

        private bool _isDirty;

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

        private int _testplan_RunId;

        public int testplan_RunId
        {
            get
            {
                return _testplan_RunId;
            }
            set
            {
                _testplan_RunId = value;
                OnPropertyChanged(() => testplan_RunId);
            }
        }

        private string _runUser;
    }
}
