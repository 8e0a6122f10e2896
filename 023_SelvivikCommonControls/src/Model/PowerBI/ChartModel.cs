using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;
using Selvivik.Data;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// Class of chart model for automation of PowerBI services
    /// </summary>
    public class ChartModel : SelvivikViewModelBase
    {
        /// <summary>
        /// This is the ID of this item
        /// </summary>
        private int _id;

        /// <summary>
        /// Displayable name of the report.
        /// </summary>
        private string _Display_name;

        /// <summary>
        /// The BI object log query run status
        /// </summary>
        private PBIEStatus _LogQuery_RunStatus;

        /// <summary>
        /// The BI object report XML run status
        /// </summary>
        private PBIEStatus _ReportXML_RunStatus;

        /// <summary>
        /// Whether data differences are ignored for the data format
        /// </summary>
        private bool _ignoreDataDifferences;

        /// <summary>
        /// BI Testplan currently selected response type
        /// </summary>
        private string _selectedFormat;

        /// <summary>
        /// Model Type.
        /// </summary>
        private BIModelType _modelType;

        /// <summary>
        /// Model details
        /// </summary>
        private BIModel _bIModel;

        /// <summary>
        /// The user Row-level security collection for particular report
        /// </summary>
        private BIModelCollection _userCollection = null;
        /// <summary>
        /// Starts as Running, so an item whose run status was never set still counts as running in
        /// the combined status.
        /// </summary>
        private PBIEStatus _runStatus = PBIEStatus.Running;

        #region Properties

        /// <summary>
        /// Id of this model data object.
        /// </summary>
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

        /// <summary>
        /// Display name of the report data.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Null is normalised to an empty string so callers can use the value without a
                // null check.
                if (string.IsNullOrEmpty(_Display_name))
                {
                    _Display_name = string.Empty;
                }

                return _Display_name;
            }

            set
            {
                _Display_name = value;
                OnPropertyChanged(() => DisplayName);
            }
        }

        /// <summary>
        /// Gets or sets the run status of this model item.
        /// </summary>
        public PBIEStatus RunStatus
        {
            get
            {
                return _runStatus;
            }

            set
            {
                _runStatus = value;
                OnPropertyChanged(() => RunStatus);
            }
        }

        /// <summary>
        /// Gets or sets the log query run status of this model item.
        /// </summary>
        public PBIEStatus LogQuery_RunStatus
        {
            get
            {
                return _LogQuery_RunStatus;
            }

            set
            {
                _LogQuery_RunStatus = value;
                OnPropertyChanged(() => LogQuery_RunStatus);
            }
        }

        /// <summary>
        /// Gets or sets the report XML run status of this model item.
        /// </summary>
        public PBIEStatus ReportXML_RunStatus
        {
            get
            {
                return _ReportXML_RunStatus;
            }

            set
            {
                _ReportXML_RunStatus = value;
                OnPropertyChanged(() => ReportXML_RunStatus);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether data differences are ignored for the data format.
        /// </summary>
        public bool IgnoreDataDifferences
        {
            get
            {
                return _ignoreDataDifferences;
            }

            set
            {
                _ignoreDataDifferences = value;
                OnPropertyChanged(() => IgnoreDataDifferences);
            }
        }

        /// <summary>
        /// Gets or sets the BI Testplan selected response type for this model item.
        /// </summary>
        public string SelectedFormat
        {
            get
            {
                if (string.IsNullOrEmpty(_selectedFormat))
                {
                    _selectedFormat = string.Empty;
                }

                return _selectedFormat;
            }

            set
            {
                _selectedFormat = value;
                OnPropertyChanged(() => SelectedFormat);
            }
        }

        /// <summary>
        /// Gets or sets the model type for this model item.
        /// </summary>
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

        /// <summary>
        /// Gets or sets the this model item BIModel details object.
        /// </summary>
        public BIModel BIModel
        {
            get
            {
                return _bIModel;
            }
            // The incoming object is replaced by the matching entry from the user collection when
            // one exists, so the bound instance is one of the collection's own items.
            set
            {
                _bIModel = value;
                
                // First match requires actual user name, user name and namespace to agree with the
                // incoming value.
                if (UserCollection != null && value != null)
                {
                    _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                }

                // With no match, the user collection is reloaded for the value's mapping and
                // searched again, first by actual user name and user name.
                if (_bIModel == null && value != null && value.Mapping != null)
                {
                    UserCollection = TreeModelData.Instance.GetUserCollection(value.Mapping);
                    if (UserCollection != null)
                    {
                        _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName).FirstOrDefault();
                        
                        // Only when no user has both names is the first user with the actual user
                        // name taken.
                        if (_bIModel == null)
                        {
                            _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName).FirstOrDefault();
                        }

                    }

                }

                // If no search matches, the field can end up null even though a non-null value was
                // assigned.
                OnPropertyChanged(() => BIModel);
            }
        }

        /// <summary>
        /// Gets or sets the this model item BIModel user collection Row-level security user details collection
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public BIModelCollection UserCollection
        {
            get
            {
                return _userCollection;
            }
            set
            {
                _userCollection = value;
                OnPropertyChanged(() => this.UserCollection);
            }
        }

        /// <summary>
        /// Final combined run status
        /// </summary>
        private PBIEStatus _final_runStatus;
        /// <summary>
        /// Gets final combine runstatus from RunStatus, LogQuery_RunStatus and ReportXML_RunStatus
        /// </summary>
        public PBIEStatus final_runStatus
        {
            get
            {
                // The combined status is computed once and cached; it is recomputed only while the
                // field holds the enum default, so later changes to the part statuses do not show
                // until the setter resets it.
                if (_final_runStatus == default(PBIEStatus))
                {
                    // Throws when BIModel or its type is null. Only PowerBI and TableauServer keep
                    // their own log query status; for every other software it is forced to Pass,
                    // which also raises a change notification from inside this getter.
                    if (BIModel.BI_Type.softwareType != BISoftware.POWER_BI && BIModel.BI_Type.softwareType != BISoftware.TABLEAU)
                    {
                        LogQuery_RunStatus = PBIEStatus.Pass;
                    }
                    var rStatus = RunStatus;
                    
                    // A data-format run with differences ignored is treated as passed, whatever
                    // its own run status. The format comparison ignores case.
                    if(IgnoreDataDifferences && SelectedFormat.ToUpper() == "DATA")
                    {
                        rStatus = PBIEStatus.Pass;
                    }
                    string strStatus = string.Empty;
                    // Conversion models are judged on the run status alone; all other types
                    // combine report XML, run and log query statuses, for example
                    // "Pass,Fail,Pass".
                    if (ModelType != BIModelType.Conversion)
                    {
                        strStatus = (ReportXML_RunStatus.ToString() + "," + rStatus.ToString() + "," + LogQuery_RunStatus);
                    }
                    else
                    {
                        strStatus = rStatus.ToString();
                    }

                    // Precedence is Stopped over Running over Error over Fail over Warning over
                    // None over Pass. It is decided by substring search on the status names, so
                    // "Pass,Error,Running" yields Running.
                    if (strStatus.Contains(PBIEStatus.Running.ToString()) && !strStatus.Contains(PBIEStatus.Stopped.ToString()))
                    {
                        _final_runStatus = PBIEStatus.Running;
                    }
                    else if (strStatus.Contains(PBIEStatus.Stopped.ToString()))
                    {
                        _final_runStatus = PBIEStatus.Stopped;
                    }
                    else if (strStatus.Contains(PBIEStatus.Error.ToString()))
                    {
                        _final_runStatus = PBIEStatus.Error;
                    }
                    else if (strStatus.Contains(PBIEStatus.Fail.ToString()))
                    {
                        _final_runStatus = PBIEStatus.Fail;
                    }
                    else if (strStatus.Contains(PBIEStatus.Warning.ToString()))
                    {
                        _final_runStatus = PBIEStatus.Warning;
                    }
                    else if (strStatus.Contains(PBIEStatus.None.ToString()))
                    {
                        _final_runStatus = PBIEStatus.None;
                    }
                    else
                    {
                        // Reached only when no checked status name appears, e.g. "Pass,Pass,Pass".
                        _final_runStatus = PBIEStatus.Pass;
                    }
                }
                return _final_runStatus;
            }
            set
            {
                // Assigning the default value here makes the next read compute the status again.
                _final_runStatus = value;
                OnPropertyChanged(() => final_runStatus);
            }
        }
        private string _name;
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        private DateTime _time;
        public DateTime Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
                OnPropertyChanged(() => Time);
            }
        }

        private string _category;
        public string Category
        {
            get
            {
                if (string.IsNullOrEmpty(_category))
                {
                    _category = string.Empty;
                }
                return _category;
            }
            set
            {
                _category = value;
                OnPropertyChanged(() => Category);
            }
        }

        private double _value;
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged(() => Value);
            }
        }
        private int _count;
        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
                OnPropertyChanged(() => Count);
            }
        }
        private Brush _color;
        public Brush Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
                OnPropertyChanged(() => Color);
            }
        }



        #endregion 
    }
}
