/*
 * Describes one stored upgrade run as a bindable record: its test plan, settings, time, user,
 * status, ALM results, outcome counts and the collection of individual run entries. Every property
 * setter stores the value and then raises a change notification for that property, without
 * comparing it with the old value. The collection class below wraps ObservableCollection and fills
 * it in enumeration order from a sequence or from another collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Collections;
using Selvivik.Entities;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public class UpgradeRunHistoryModel : SelvivikViewModelBase
    {
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged<int>(() => this.Id);
            }
        }

        private int _id;


        public int TP_Id
        {
            get { return _tP_Id; }
            set
            {
                _tP_Id = value;
                OnPropertyChanged<int>(() => this.TP_Id);
            }
        }
        private int _tP_Id;


        public UpgradeSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged<UpgradeSettings>(() => this.Settings);
            }
        }

        /// <summary>
        /// Starts as a new UpgradeSettings, so reading Settings on a fresh record does not give
        /// null; the setter still accepts null.
        /// </summary>
        UpgradeSettings _settings = new UpgradeSettings();

        /// <summary>
        /// On read, a null or empty name is replaced by string.Empty in the backing field, so the
        /// getter never returns null; this replacement raises no change notification. ALM_Status,
        /// ALM_Run_ID, ALM_Message and RunUser follow the same rule.
        /// </summary>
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
                OnPropertyChanged<string>(() => this.TP_Name);
            }
        }
        private string _tP_Name;

        /// <summary>
        /// DateTime is a value type, so a record whose Time was never set reports DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime Time
        {
            get { return _time; }
            set
            {
                _time = value;
                OnPropertyChanged<DateTime>(() => this.Time);
            }
        }
        private DateTime _time;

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
                OnPropertyChanged<string>(() => this.ALM_Status);
            }
        }
        private string _ALM_Status;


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
                OnPropertyChanged<string>(() => this.ALM_Run_ID);
            }
        }
        private string _ALM_Run_ID;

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
                OnPropertyChanged<string>(() => this.ALM_Message);
            }
        }
        private string _ALM_Message;

        public int RunType
        {
            get { return _runType; }
            set
            {
                _runType = value;
                OnPropertyChanged<int>(() => this.RunType);
            }
        }
        private int _runType;


        /// <summary>
        /// Total and the Success, Failed, Error, TimedOut and Warning counts below are set
        /// independently; nothing here checks that they add up to Total or that they are
        /// non-negative.
        /// </summary>
        public int Total
        {
            get { return _total; }
            set
            {
                _total = value;
                this.OnPropertyChanged<int>(() => this.Total);
            }
        }
        private int _total;

        public int Success
        {
            get { return _success; }
            set
            {
                _success = value;
                this.OnPropertyChanged<int>(() => this.Success);
            }
        }
        private int _success;


        public int Failed
        {
            get { return _failed; }
            set
            {
                _failed = value;
                this.OnPropertyChanged<int>(() => this.Failed);
            }
        }
        private int _failed;

        public int Error
        {
            get { return _error; }
            set
            {
                _error = value;
                this.OnPropertyChanged<int>(() => this.Error);
            }
        }
        private int _error;

        public int TimedOut
        {
            get { return _timedOut; }
            set
            {
                _timedOut = value;
                this.OnPropertyChanged<int>(() => this.TimedOut);
            }
        }
        private int _timedOut;

        public int Warning
        {
            get { return _warning; }
            set
            {
                _warning = value;
                OnPropertyChanged<int>(() => this.Warning);
            }
        }
        private int _warning;


        public EStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged<EStatus>(() => this.Status);
            }
        }
        private EStatus _status;

        public UpgradeRunModelCollection Collection
        {
            get { return _collection; }
            set
            {
                _collection = value;
                OnPropertyChanged<UpgradeRunModelCollection>(() => this.Collection);
            }
        }
        /// <summary>
        /// Like _settings, this starts as an empty UpgradeRunModelCollection, and the setter
        /// replaces it outright rather than merging into it.
        /// </summary>
        UpgradeRunModelCollection _collection = new UpgradeRunModelCollection();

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
                OnPropertyChanged<string>(() => this.RunUser);
            }
        }
        private string _runUser;
    }
    /// <summary>
    /// Holds run history records for binding; each record is appended through the base Add, so each
    /// addition raises its own collection-changed notification.
    /// </summary>
    public class UpgradeRunHistoryCollection : ObservableCollection<UpgradeRunHistoryModel>
    {
        /// <summary>
        /// Appends the other collection's records after the existing ones, in their order; the
        /// records themselves are shared between the two collections, not copied.
        /// </summary>
        public void Add(UpgradeRunHistoryCollection collection)
        {
            foreach (UpgradeRunHistoryModel one in collection)
            {
                base.Add(one);
            }
        }

        public UpgradeRunHistoryCollection() : base() { }
        /// <summary>
        /// An IOrderedEnumerable argument, such as the result of OrderBy, binds to this constructor
        /// as the more specific overload. Items are appended in enumeration order, so a list sorted
        /// by Time keeps that order in the collection.
        /// </summary>
        public UpgradeRunHistoryCollection(IOrderedEnumerable<UpgradeRunHistoryModel> orderedEnumerable) : base() 
        {
            foreach (UpgradeRunHistoryModel one in orderedEnumerable)
            {
                base.Add(one);
            }
        }

        /// <summary>
        /// Any other sequence is enumerated once and appended in order; an empty sequence gives an
        /// empty collection.
        /// </summary>
        public UpgradeRunHistoryCollection(IEnumerable<UpgradeRunHistoryModel> collection) : base()
        {
            foreach (UpgradeRunHistoryModel one in collection)
            {
                base.Add(one);
            }
        }

    }
}
