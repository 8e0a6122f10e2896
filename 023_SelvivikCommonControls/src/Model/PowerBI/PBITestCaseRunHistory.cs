/*
 * Describes one past run of a test plan for display: its ids and name, external ALM status fields,
 * the run time and user, per-outcome counters, an overall Status, and the test-case runs it
 * contained. Every property except StressRunsCollection raises change notification on set, so a
 * bound history view updates as fields are filled. String getters turn null into an empty string
 * and the two run collections start empty, so a fresh instance can be bound without null checks.
 */
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Entities;
using System;
namespace Selvivik.CommonControls.Model.PowerBI
{
    public class PBITestCaseRunHistory : SelvivikViewModelBase
    {
        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }

        private int _tP_Id;
        public int TP_Id
        {
            get { return _tP_Id; }
            set
            {
                _tP_Id = value; 
                OnPropertyChanged(() => TP_Id);
            }
        }

        private string _ALM_Status;
        public string ALM_Status
        {
            get
            {
                // Null or empty is stored back as empty, so this getter and the other string
                // getters here never return null; that write raises no notification.
                if (string.IsNullOrEmpty(_ALM_Status))
                    _ALM_Status = string.Empty;
                return _ALM_Status;
            }
            set
            {
                _ALM_Status = value;
                OnPropertyChanged(() => ALM_Status);
            }
        }

        private string _ALM_Message;
        public string ALM_Message
        {
            get
            {
                if (string.IsNullOrEmpty(_ALM_Message))
                    _ALM_Message = string.Empty;
                return _ALM_Message;
            }
            set
            {
                _ALM_Message = value;
                OnPropertyChanged(() => ALM_Message);
            }
        }

        private string _ALM_Run_Id;
        public string ALM_Run_Id
        {
            get
            {
                if (string.IsNullOrEmpty(_ALM_Run_Id))
                    _ALM_Run_Id = string.Empty;
                return _ALM_Run_Id;
            }
            set
            {
                _ALM_Run_Id = value;
                OnPropertyChanged(() => ALM_Run_Id);
            }
        }

        private string _tP_Name;
        public string TP_Name
        {
            get
            {
                if (string.IsNullOrEmpty(_tP_Name))
                    _tP_Name = string.Empty;
                return _tP_Name;
            }
            set
            {
                _tP_Name = value;
                OnPropertyChanged(() => TP_Name);
            }
        }

        private DateTime _time;
        public DateTime Time
        {
            get { return _time; }
            set {
                _time = value;
                OnPropertyChanged(() => Time);
            }
        }

        private int _runType;

        public int RunType
        {
            get { return _runType; }
            // RunType is a bare int, and this class gives no meaning to its values.
            set { _runType = value; 
            OnPropertyChanged(() => RunType);
            }
        }


        /// <summary>
        /// Total and the five counters below are independent fields; nothing here computes Total
        /// from them or checks that they add up.
        /// </summary>
        private int _total;
        public int Total
        {
            get { return _total; }
            set
            {
                _total = value;
                OnPropertyChanged(() => Total);
            }
        }
        private int _success;
        public int Success
        {
            get { return _success; }
            set
            {
                _success = value;
                OnPropertyChanged(() => Success);
            }
        }
        private int _failed;
        public int Failed
        {
            get { return _failed; }
            set
            {
                _failed = value;
                OnPropertyChanged(() => Failed);
            }
        }
        private int _warning;
        public int Warning
        {
            get { return _warning; }
            set
            {
                _warning = value;
                OnPropertyChanged(() => Warning);
            }
        }
        private int _error;
        public int Error
        {
            get { return _error; }
            set
            {
                _error = value;
                OnPropertyChanged(() => Error);
            }
        }
        private int _timedOut;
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
        /// The overall state is set separately from the counters, and no member here derives it.
        /// </summary>
        private PBIEStatus _status;
        public PBIEStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }
        /// <summary>
        /// Created eagerly so bindings see an empty list at once; the setter accepts any value,
        /// including null, and then notifies.
        /// </summary>
        private PBITestCaseRunModelCollection _collection = new PBITestCaseRunModelCollection();
        public PBITestCaseRunModelCollection Collection
        {
            get { return _collection; }
            set {
                _collection = value; 
                OnPropertyChanged(() => Collection);
            }
        }

        /// <summary>
        /// A second, independent list of test-case runs, also created empty; the class never copies
        /// items between it and Collection.
        /// </summary>
        private PBITestCaseRunModelCollection _Tree_collection = new PBITestCaseRunModelCollection();
        public PBITestCaseRunModelCollection Tree_collection
        {
            get { return _Tree_collection; }
            set
            {
                _Tree_collection = value;
                OnPropertyChanged(() => Tree_collection);
            }
        }

        private string _runUser;

        public string RunUser
        {
            get
            {
                if (string.IsNullOrEmpty(_runUser))
                    _runUser = string.Empty;
                return _runUser;
            }
            set
            {
                _runUser = value;
                OnPropertyChanged(() => RunUser);
            }
        }

        /// <summary>
        /// Auto-property with no change notification and no initial value, so it stays null until
        /// assigned.
        /// </summary>
        public PBITestRunResultCollection StressRunsCollection { get; set; }

    }
}
