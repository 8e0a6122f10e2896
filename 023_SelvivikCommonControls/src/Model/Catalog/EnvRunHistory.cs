/*
 * Holds one bindable record of a run: ids, a time, a run type, per-outcome counts, a status, ALM
 * texts, the run user and three nested objects. Each setter stores its value and then calls
 * OnPropertyChanged from the base class with a lambda naming the property. String getters return
 * string.Empty instead of null. Settings and Collection are created together with the object,
 * while Catalog_Views_Runs is created on first read.
 */
using Selvivik.Entities;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Selvivik.CommonControls.Model.Catalog
{
    /// <summary>
    /// The fields are independent of one another. For example, nothing here keeps Total equal to
    /// the sum of Success, Warning, Failed, Error and TimedOut, or derives Status from those
    /// counts; each value is stored exactly as assigned.
    /// </summary>
    public class EnvRunHistory: SelvivikViewModelBase
    {
        int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }
        int _tP_Id;
        public int TP_Id
        {
            get { return _tP_Id; }
            set
            {
                _tP_Id = value;
                OnPropertyChanged(() => TP_Id);
            }
        }

        string _tP_Name;
        public string TP_Name
        {
            // A null or empty name is replaced by "" and written back without a change notice.
            get 
            {
                if (string.IsNullOrEmpty(_tP_Name))
                {
                    _tP_Name = string.Empty;
                }
                return _tP_Name; 
            }
            set
            {
                _tP_Name = value;
                OnPropertyChanged(() => TP_Name);
            }

        }

        /// <summary>
        /// Until set, Time holds default(DateTime), which is DateTime.MinValue.
        /// </summary>
        DateTime _time;
        public DateTime Time
        {
            get { return _time; }
            set
            {
                _time = value;
                OnPropertyChanged(() => Time);
            }
        }
        /// <summary>
        /// RunType is a plain int stored as given; no values are checked or mapped here.
        /// </summary>
        int _runType;
        public int RunType
        {
            get { return _runType; }
            set
            {
                _runType = value;
                OnPropertyChanged(() => RunType);
            }
        }
        int _total;
        public int Total
        {
            get { return _total; }
            set
            {
                _total = value;
                OnPropertyChanged(() => Total);
            }
        }

        int _success;
        public int Success
        {
            get { return _success; }
            set
            {
                _success = value;
                OnPropertyChanged(() => Success);
            }
        }

        int _warning;
        public int Warning
        {
            get { return _warning; }
            set
            {
                _warning = value;
                OnPropertyChanged(() => Warning);
            }
        }

        int _failed;
        public int Failed
        {
            get { return _failed; }
            set
            {
                _failed = value;
                OnPropertyChanged(() => Failed);
            }
        }

        int _error;
        public int Error
        {
            get { return _error; }
            set
            {
                _error = value;
                OnPropertyChanged(() => Error);
            }
        }

        int _timedOut;
        public int TimedOut
        {
            get { return _timedOut; }
            set
            {
                _timedOut = value;
                OnPropertyChanged(() => TimedOut);
            }
        }

        /// <summary>
        /// Status starts at default(EStatus), the enum's zero value, until a caller assigns it.
        /// </summary>
        EStatus _status;
        public EStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }

        string _ALM_Status;
        public string ALM_Status
        {
            // ALM_Status, ALM_Run_ID and ALM_Message each read "" instead of null.
            get 
            {
                if (string.IsNullOrEmpty(_ALM_Status))
                {
                    _ALM_Status = string.Empty;
                }
                return _ALM_Status; 
            }
            set
            {
                _ALM_Status = value;
                OnPropertyChanged(() => ALM_Status);
            }
        }

        /// <summary>
        /// Created with the object, so it is non-null until a caller assigns null. The setter
        /// accepts null, and the getter then returns null, because there is no lazy re-creation as
        /// there is for Catalog_Views_Runs.
        /// </summary>
        CatalogSettings _settings = new CatalogSettings();
        public CatalogSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        string _ALM_Run_ID;
        public string ALM_Run_ID
        {
            get 
            {
                if (string.IsNullOrEmpty(_ALM_Run_ID))
                {
                    _ALM_Run_ID = string.Empty;
                }
                return _ALM_Run_ID; 
            }
            set
            {
                _ALM_Run_ID = value;
                OnPropertyChanged(() => ALM_Run_ID);
            }
        }

        string _ALM_Message;
        public string ALM_Message
        {
            get 
            {
                if (string.IsNullOrEmpty(_ALM_Message))
                {
                    _ALM_Message = string.Empty;
                }
                return _ALM_Message;
            }
            set
            {
                _ALM_Message = value;
                OnPropertyChanged(() => ALM_Message);
            }
        }

        /// <summary>
        /// Eagerly created, like Settings, and it can likewise become null through the setter.
        /// </summary>
        private EnvRunModelCollection _collection = new EnvRunModelCollection();
        public EnvRunModelCollection Collection
        {
            get { return _collection; }
            set
            {
                _collection = value;
                OnPropertyChanged(() => Collection);
            }
        }

        VisualRule_RunCollection _Catalog_Views_Runs;

        public VisualRule_RunCollection Catalog_Views_Runs
        {
            // Created on first read, so this getter never returns null, even after the property is
            // set to null.
            get
            {
                if (_Catalog_Views_Runs == null)
                {
                    _Catalog_Views_Runs = new VisualRule_RunCollection();
                }
                return _Catalog_Views_Runs;
            }
            set
            {
                _Catalog_Views_Runs = value;
                OnPropertyChanged(() => Catalog_Views_Runs);
            }
        }

        public void LoadData()
        {
        }

        string _runUser;
        public string RunUser
        {
            // Null or empty becomes "", so bindings and JSON output see an empty user name rather
            // than null.
            get
            {
                if (string.IsNullOrEmpty(_runUser))
                {
                    _runUser = string.Empty;
                }
                return _runUser;
            }
            set
            {
                _runUser = value;
                OnPropertyChanged(() => RunUser);
            }
        }
    }
}
