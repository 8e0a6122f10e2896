/*
 * Holds one subject area run history record as a bindable view model, made up of counters, a
 * status, ALM fields, the run user and a SubjectAreaRunItemCollection, plus an observable
 * collection of such records. Every setter stores its value and raises change notification through
 * OnPropertyChanged from SelvivikViewModelBase. Each string getter replaces null with an empty
 * string. The collection can be built empty, from one record, or from an ordered sequence whose
 * order it keeps, and it can append another collection item by item.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

using System.Windows;

using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.SubjectArea
{
    /// <summary>
    /// The counter properties are independent fields. No code here keeps Total equal to the sum of
    /// Success, Failed, Warning, Error and TimedOut, or derives Status from them.
    /// </summary>
    public class SubjectAreaHistoryItem : SelvivikViewModelBase
    {
        #region Properties

        private int _id;
        public int Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged(() => this.Id); }
        }

        private int _tP_Id;
        public int TP_Id
        {
            get { return _tP_Id; }
            set { _tP_Id = value; OnPropertyChanged(() => this.TP_Id); }
        }

        private string _tP_Name;
        public string TP_Name
        {
            get
            {
                // Null or empty is normalised to string.Empty in the backing field on first read,
                // with no change notification. The ALM and RunUser getters below follow the same
                // rule.
                if (string.IsNullOrEmpty(_tP_Name))
                {
                    _tP_Name = string.Empty;
                }
                return _tP_Name;
            }
            set { _tP_Name = value; OnPropertyChanged(() => this.TP_Name); }
        }

        private DateTime _time;
        public DateTime Time
        {
            get { return _time; }
            set { _time = value; OnPropertyChanged(() => this.Time); }
        }

        private int _runType;
        public int RunType
        {
            get { return _runType; }
            set { _runType = value; OnPropertyChanged(() => this.RunType); }
        }

        private int _total;
        public int Total
        {
            get { return _total; }
            set { _total = value; OnPropertyChanged(() => this.Total); }
        }

        private int _success;
        public int Success
        {
            get { return _success; }
            set { _success = value; OnPropertyChanged(() => this.Success); }
        }

        private int _failed;
        public int Failed
        {
            get { return _failed; }
            set { _failed = value; OnPropertyChanged(() => this.Failed); }
        }

        private int _warning;
        public int Warning
        {
            get { return _warning; }
            set { _warning = value; OnPropertyChanged(() => this.Warning); }
        }

        private int _error;
        public int Error
        {
            get { return _error; }
            set { _error = value; OnPropertyChanged(() => this.Error); }
        }

        private int _timedOut;
        public int TimedOut
        {
            get { return _timedOut; }
            set { _timedOut = value; OnPropertyChanged(() => this.TimedOut); }
        }

        private EStatus _status;
        public EStatus Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged(() => this.Status); }
        }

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
            set {_ALM_Status = value; OnPropertyChanged(() => this.ALM_Status); }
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
            set {_ALM_Message = value; OnPropertyChanged(() => this.ALM_Message); }
        }

        private string _ALM_Run_Id;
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
            set {_ALM_Run_Id = value; OnPropertyChanged(() => this.ALM_Run_Id); }
        }

        /// <summary>
        /// Starts as an empty collection, so readers can enumerate it without a null check. The
        /// setter still accepts null and raises a notification for it.
        /// </summary>
        private SubjectAreaRunItemCollection _collection = new SubjectAreaRunItemCollection();
        public SubjectAreaRunItemCollection Collection
        {
            get { return _collection; }
            set { _collection = value; OnPropertyChanged(() => this.Collection); }
        }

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
            set { _runUser = value; OnPropertyChanged(() => this.RunUser); }
        }

        #endregion Properties
    }

    public class SubjectAreaHistoryItemCollection : System.Collections.ObjectModel.ObservableCollection<SubjectAreaHistoryItem>
    {
        private IOrderedEnumerable<SubjectAreaHistoryItem> orderedEnumerable;

        public SubjectAreaHistoryItemCollection()
        { }

        /// <summary>
        /// Starts the collection with exactly one record. A null model is added as a null entry,
        /// because the base Add does not reject it.
        /// </summary>
        public SubjectAreaHistoryItemCollection(SubjectAreaHistoryItem model)
        {
            base.Add(model);
        }

        /// <summary>
        /// Unlike ChartModelCollection, this keeps the incoming order and does not sort again. Each
        /// Add raises its own CollectionChanged event.
        /// </summary>
        public SubjectAreaHistoryItemCollection(System.Linq.IOrderedEnumerable<SubjectAreaHistoryItem> collection)
        {
            foreach (var item in collection)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Appends every record of another collection, one by one, in that collection's order. A
        /// null argument throws in the foreach. Passing this same collection throws
        /// InvalidOperationException, because each Add changes the list being enumerated.
        /// </summary>
        public void Add(SubjectAreaHistoryItemCollection collection)
        {
            foreach (var item in collection)
            {
                // Overload resolution picks the inherited Add(SubjectAreaHistoryItem) here,
                // because this method's own overload does not accept a single item. No recursion
                // takes place.
                Add(item);
            }
        }
    }
}
