/*
 * Holds one run-history record as a bindable view model: its identifiers, ALM status fields,
 * test-plan name, time, run type, outcome counters, overall status, the user who ran it, and the
 * collection of model runs it contains. Every setter stores the value and then raises
 * OnPropertyChanged with an expression naming the property, so bound views refresh. Every string
 * getter turns a null field into string.Empty before returning it, so bindings and callers never
 * see null from a string property. Nothing in the class checks the counters against one another or
 * computes them.
 */
using System;
using System.Windows.Controls;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Security
{
    public class SecurityRunHistory : SelvivikViewModelBase
    {
        /// <summary>
        /// Starts as an empty collection, so Collection is never null unless a caller assigns null.
        /// </summary>
        private SecurityModelRunCollection _collection = new SecurityModelRunCollection();
        private int _id;
        private int _tP_Id;
        private string _ALM_Status;
        private string _ALM_Message;
        private string _ALM_Run_Id;
        private string _tP_Name;
        private DateTime _time;
        private int _runType;
        /// <summary>
        /// The outcome counters are independent plain values. Total is not derived from, or checked
        /// against, Success, Failed, Warning, Error or TimedOut.
        /// </summary>
        private int _total;
        private int _success;
        private int _failed;
        private int _warning;
        private int _error;
        private int _timedOut;
        /// <summary>
        /// Holds EStatus's zero value until Status is assigned.
        /// </summary>
        private EStatus _status;


        public int Id
        {
            get { return this._id; }
            set
            {
                this._id = value;
                // The notification fires on every assignment, even when the value does not change.
                OnPropertyChanged(() => Id);
            }
        }

        public int TP_Id
        {
            get { return this._tP_Id; }
            set
            {
                this._tP_Id = value;
                OnPropertyChanged(() => TP_Id);
            }
        }

        public string ALM_Status
        {
            get
            {
                // This write-back happens only on read and raises no notification, because the
                // visible value is empty both before and after.
                if (string.IsNullOrEmpty(this._ALM_Status))
                {
                    this._ALM_Status = string.Empty;
                }
                return this._ALM_Status;
            }
            set
            {
                this._ALM_Status = value;
                OnPropertyChanged(() => ALM_Status);
            }
        }

        public string ALM_Message
        {
            get
            {
                if (string.IsNullOrEmpty(this._ALM_Message))
                {
                    this._ALM_Message = string.Empty;
                }
                return this._ALM_Message;
            }
            set
            {
                this._ALM_Message = value;
                OnPropertyChanged(() => ALM_Message);
            }
        }

        public string ALM_Run_Id
        {
            get
            {
                if (string.IsNullOrEmpty(this._ALM_Run_Id))
                {
                    this._ALM_Run_Id = string.Empty;
                }
                return this._ALM_Run_Id;
            }
            set
            {
                this._ALM_Run_Id = value;
                OnPropertyChanged(() => ALM_Run_Id);
            }
        }

        public string TP_Name
        {
            get
            {
                if (string.IsNullOrEmpty(this._tP_Name))
                {
                    this._tP_Name = string.Empty;
                }
                return this._tP_Name;
            }
            set
            {
                this._tP_Name = value;
                OnPropertyChanged(() => TP_Name);
            }
        }

        public DateTime Time
        {
            get { return this._time; }
            set
            {
                this._time = value;
                OnPropertyChanged(() => Time);
            }
        }

        public int RunType
        {
            get { return this._runType; }
            set
            {
                this._runType = value;
                OnPropertyChanged(() => RunType);
            }
        }

        public int Total
        {
            get { return this._total; }
            set
            {
                this._total = value;
                OnPropertyChanged(() => Total);
            }
        }

        public int Success
        {
            get { return this._success; }
            set
            {
                this._success = value;
                OnPropertyChanged(() => Success);
            }
        }

        public int Failed
        {
            get { return this._failed; }
            set
            {
                this._failed = value;
                OnPropertyChanged(() => Failed);
            }
        }

        public int Warning
        {
            get { return this._warning; }
            set
            {
                this._warning = value;
                OnPropertyChanged(() => Warning);
            }
        }

        public int Error
        {
            get { return this._error; }
            set
            {
                this._error = value;
                OnPropertyChanged(() => Error);
            }
        }

        public int TimedOut
        {
            get { return this._timedOut; }
            set
            {
                this._timedOut = value;
                OnPropertyChanged(() => TimedOut);
            }
        }

        public EStatus Status
        {
            get { return this._status; }
            set
            {
                this._status = value;
                OnPropertyChanged(() => Status);
            }
        }

        /// <summary>
        /// Assigning replaces the whole collection object. Anything subscribed to the old
        /// collection's CollectionChanged keeps watching the old instance, while bindings to this
        /// property rebind after the notification.
        /// </summary>
        public SecurityModelRunCollection Collection
        {
            get { return this._collection; }
            set
            {
                this._collection = value;
                OnPropertyChanged(() => Collection);
            }
        }


        private string _runUser;

        /// <summary>
        /// Follows the same rule as the other strings: a null or empty field reads back as
        /// string.Empty.
        /// </summary>
        public string RunUser
        {
            get { if (string.IsNullOrEmpty(this._runUser)) { this._runUser = string.Empty; } return this._runUser; }
            set { this._runUser = value; OnPropertyChanged(() => RunUser); }
        }
    }
}
