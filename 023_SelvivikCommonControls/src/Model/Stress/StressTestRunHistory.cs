/*
 * Describes one recorded stress-test run as a bindable record: identifiers and names, run time and
 * type, a total, per-outcome counts, a status, ALM fields, the user who ran it and the per-run
 * results. Each setter stores the value and then raises a change notification with no equality
 * check, so assigning the same value again still refreshes bound views. The string properties turn
 * null into an empty string on read, while the value-type properties simply return their backing
 * field.
 */
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Stress
{
    public class StressTestRunHistory : SelvivikViewModelBase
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

        private string _tP_Name;
        public string TP_Name
        {
            get
            {
                // The first read of a null or empty name stores and returns string.Empty. From
                // then on the field itself is no longer null.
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
        /// Holds default(DateTime), which is DateTime.MinValue, until assigned. An unset time
        /// therefore reads as the earliest possible date rather than failing.
        /// </summary>
        private System.DateTime _time;
        public System.DateTime Time
        {
            get { return _time; }
            set
            {
                _time = value;
                OnPropertyChanged(() => Time);
            }
        }
        private int _runType;
        public int RunType
        {
            get { return _runType; }
            set
            {
                _runType = value;
                OnPropertyChanged(() => RunType);
            }
        }
        /// <summary>
        /// Stored apart from Success, Failed, Warning, Error and TimedOut. Nothing here keeps Total
        /// in step with those counts, so whoever fills the record sets each one.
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
        /// <summary>
        /// Like the other strings, these three ALM fields read as empty rather than null, so code
        /// that formats or compares them needs no null check.
        /// </summary>
        private string _ALM_Status;
        public string ALM_Status
        {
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

        private string _ALM_Run_ID;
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

        private string _ALM_Message;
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
        /// The outcome counts start at zero and accept any int, including negatives, because the
        /// setters do no range check.
        /// </summary>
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
        /// Holds the EStatus value 0 until assigned.
        /// </summary>
        private EStatus _status;

        public EStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }

        /// <summary>
        /// Created eagerly, so a new record starts with an empty results collection. The getter has
        /// no null guard, so unlike the string properties, assigning null makes later reads return
        /// null.
        /// </summary>
        private StressRunResultCollection _stressRunsCollection = new StressRunResultCollection();

        public StressRunResultCollection StressRunsCollection
        {
            get
            {
                return _stressRunsCollection;
            }
            set
            {
                _stressRunsCollection = value;
                OnPropertyChanged(() => StressRunsCollection);
            }
        }

        /// <summary>
        /// Names the user credited with the run. It reads as empty when never set.
        /// </summary>
        private string _runUser;

        public string RunUser
        {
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
