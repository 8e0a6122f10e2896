/*
 * Describes one entry in the physical query history. It holds Id, TP_Id and TP_Name, the run time,
 * the run user and RunType, counts for each outcome, an overall status, the ALM fields and the
 * query runs that belong to the entry. Every setter stores its field and raises a property-change
 * notification, so a bound history view refreshes one property at a time. String getters turn null
 * into an empty string, and Collection starts out as an empty PhysicalQueryRunModelCollection, so
 * a newly built entry can be bound without null checks.
 */
using System;
using Selvivik.Entities;
using static Selvivik.Entities.SelvivikViewModelBase;
using System.Xml.Serialization;

namespace Selvivik.CommonControls.Model.PhysicalQuery
{
    public class PhysicalQueryHistoryModel : Selvivik.Entities.SelvivikViewModelBase
    {
        #region special members

        /// <summary>
        /// The collection is created when the object is built, so Collection is non-null from the
        /// start. Only an explicit null assignment through the setter can make it null.
        /// </summary>
        PhysicalQueryRunModelCollection _collection = new PhysicalQueryRunModelCollection();
        #endregion
        #region member fields

        private int _id;

        private int _tP_Id;

        /// <summary>
        /// The three ALM strings are plain text, and no format is checked here. Their getters turn
        /// null into string.Empty.
        /// </summary>
        private string _ALM_Status;

        private string _ALM_Message;

        private string _ALM_Run_Id;

        private string _tP_Name;

        private DateTime _time;

        /// <summary>
        /// RunType is a bare int, and this class neither validates nor maps its values.
        /// </summary>
        private int _runType;

        /// <summary>
        /// Total and the outcome counts below are separate fields. Nothing here keeps Total equal
        /// to Success + Failed + Warning + Error + TimedOut, so whoever fills them must keep them
        /// consistent, for example 10 = 6 + 2 + 1 + 0 + 1.
        /// </summary>
        private int _total;

        private int _success;

        private int _failed;

        private int _warning;

        private int _error;

        private int _timedOut;

        private EStatus _status;

        private string _runUser;
        #endregion
        #region Public properties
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

        /// <summary>
        /// A null or empty field is replaced with string.Empty and stored without a notification,
        /// so the first read after a null assignment changes the field silently.
        /// </summary>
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
                OnPropertyChanged(() => this.ALM_Status);
            }
        }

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
                OnPropertyChanged(() => this.ALM_Message);
            }
        }

        public string ALM_Run_Id
        {
            get
            {
                if (string.IsNullOrEmpty(_ALM_Run_Id))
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

        public string TP_Name
        {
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
                OnPropertyChanged(() => this.TP_Name);
            }
        }

        /// <summary>
        /// Time stays DateTime.MinValue until it is set.
        /// </summary>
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

        public EStatus Status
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
        /// Assigning a new collection raises a notification for Collection itself. Changes made
        /// inside the existing collection do not pass through this setter.
        /// </summary>
        public PhysicalQueryRunModelCollection Collection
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

        /// <summary>
        /// Follows the same null-to-empty rule as the other strings, so an unknown user shows as
        /// blank rather than null.
        /// </summary>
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
                OnPropertyChanged(() => this.RunUser);
            }
        }
        
        #endregion
        #region constructors 

        #endregion

    }
}
