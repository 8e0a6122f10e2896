/*
 * Holds one functional test run's history record as a bindable model: plan id and name, run user,
 * time, run type, per-outcome counts, overall status, ALM status, message and run id, and the
 * per-case results in Collection. Each setter stores the value and then calls the base
 * OnPropertyChanged with a lambda naming the property, with no equality check, so every assignment
 * notifies even when the value is unchanged. The string getters turn a null or empty field into
 * string.Empty, so callers never read null from them.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System;

namespace Selvivik.CommonControls.Model.Functional
{
    public class FunctionalHistoryModel : SelvivikViewModelBase
    {

        #region Members

        private int _id, _tP_Id;
        private string _tP_Name;
        /// <summary>
        /// Starts as the local clock at construction, so a new record shows its creation time until
        /// Time is assigned.
        /// </summary>
        private DateTime _time = DateTime.Now;
        private int _runType;
        /// <summary>
        /// Counts are stored exactly as assigned; nothing here derives Total from the others or
        /// checks that, for example, Success 3 plus Failed 1 adds up to a Total of 4.
        /// </summary>
        private int _total, _success, _failed, _warning, _error, _timedOut;
        private RunStatus _status;
        private string _ALM_Status, _ALM_Message, _ALM_Run_Id;
        /// <summary>
        /// Created per instance, so Collection is non-null on a new record and only becomes null if
        /// a caller assigns null.
        /// </summary>
        private FunctionalTestCaseRunModelCollection _collection = new FunctionalTestCaseRunModelCollection();

        #endregion Members

        #region Properties                    

        public string TP_Name
        {
            get
            {
                // A null or empty field is replaced by string.Empty and written back without a
                // change notification, so after TP_Name is set to null the next read returns an
                // empty string.
                if (String.IsNullOrEmpty(_tP_Name))
                {
                    _tP_Name = string.Empty;
                }
                return _tP_Name;
            }

            set
            {
                _tP_Name = value;
                OnPropertyChanged(() => this.TP_Name);
            }
        }

        /// <summary>
        /// Backing field declared beside its property; RunUser follows the same null-to-empty
        /// getter rule as TP_Name.
        /// </summary>
        string _runUser;
        public string RunUser
        {
            get
            {
                if (String.IsNullOrEmpty(_runUser))
                {
                    _runUser = string.Empty;
                }
                return _runUser;
            }

            set
            {
                _runUser = value;
                OnPropertyChanged(() => this.RunUser);
            }
        }

        public int Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
                OnPropertyChanged(() => this.Id);
            }
        }

        public int TP_Id
        {
            get
            {
                return _tP_Id;
            }

            set
            {
                _tP_Id = value;
                OnPropertyChanged(() => this.TP_Id);
            }
        }

        public string ALM_Status
        {
            get
            {
                // Same rule as TP_Name: null or empty reads back as string.Empty, and the
                // write-back raises no notification.
                if (String.IsNullOrEmpty(_ALM_Status))
                {
                    _ALM_Status = string.Empty;
                }
                return _ALM_Status;
            }
            set
            {
                _ALM_Status = value;
                OnPropertyChanged(() => this.ALM_Status);
            }

        }

        public DateTime Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
                OnPropertyChanged(() => this.Time);
            }
        }

        /// <summary>
        /// Kept as a raw int; no range or set of allowed values is enforced here.
        /// </summary>
        public int RunType
        {
            get
            {
                return _runType;
            }
            set
            {
                _runType = value;
                OnPropertyChanged(() => this.RunType);
            }
        }

        public int Total
        {
            get
            {
                return _total;
            }
            set
            {
                _total = value;
                OnPropertyChanged(() => this.Total);
            }
        }

        public int Success
        {
            get
            {
                return _success;
            }
            set
            {
                _success = value;
                OnPropertyChanged(() => this.Success);
            }
        }

        public int Failed
        {
            get
            {
                return _failed;
            }
            set
            {
                _failed = value;
                OnPropertyChanged(() => this.Failed);
            }
        }

        public int Warning
        {
            get
            {
                return _warning;
            }
            set
            {
                _warning = value;
                OnPropertyChanged(() => this.Warning);
            }
        }

        public int Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
                OnPropertyChanged(() => this.Error);
            }
        }

        public int TimedOut
        {
            get
            {
                return _timedOut;
            }
            set
            {
                _timedOut = value;
                OnPropertyChanged(() => this.TimedOut);
            }
        }

        public RunStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                OnPropertyChanged(() => this.Status);
            }
        }

        /// <summary>
        /// Null or empty reads back as string.Empty, like the other string properties.
        /// </summary>
        public string ALM_Message
        {
            get
            {
                if (String.IsNullOrEmpty(_ALM_Message))
                {
                    _ALM_Message = string.Empty;
                }
                return _ALM_Message;
            }
            set
            {
                _ALM_Message = value;
                OnPropertyChanged(() => this.ALM_Message);
            }
        }

        public string ALM_Run_Id
        {
            get
            {
                // The run id is a string; null or empty reads back as string.Empty, never null.
                if (String.IsNullOrEmpty(_ALM_Run_Id))
                {
                    _ALM_Run_Id = string.Empty;
                }
                return _ALM_Run_Id;
            }
            set
            {
                _ALM_Run_Id = value;
                OnPropertyChanged(() => this.ALM_Run_Id);
            }
        }

        /// <summary>
        /// Assigning a new collection notifies for Collection; adding items to the existing
        /// collection does not go through this setter.
        /// </summary>
        public FunctionalTestCaseRunModelCollection Collection
        {
            get
            {
                return _collection;
            }
            set
            {
                _collection = value;
                OnPropertyChanged(() => this.Collection);
            }
        }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// All starting values come from the field initializers: Time is the creation moment,
        /// Collection is empty, and the other fields keep their type defaults.
        /// </summary>
        public FunctionalHistoryModel()
        {
        }

        #endregion Constructor             
    }
}
