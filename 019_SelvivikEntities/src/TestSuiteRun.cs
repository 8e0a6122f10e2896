/*
 * Records one run of a test suite for binding: the suite and run ids, a BIModel, audit dates and
 * owners, and counts of new workbooks, views, data sources and columns. It derives from
 * SelvivikViewModelBase, and each setter stores the value and raises a change notification through
 * OnPropertyChanged. The BIModel getter creates an empty model on first read, and the owner
 * getters turn null into an empty string, so neither returns null.
 */
using System;

namespace Selvivik.Entities
{
    public class TestSuiteRun : SelvivikViewModelBase
    {
        #region fields 
        private int _ts_id;
        private int _ts_run_id;
        private BIModel _bIModel;
        private DateTime? _createdDate;
        private DateTime? _modifiedDate;
        private string _owner_Created;
        private string _owner_updated;
        private int _new_workbookcount;
        private int _new_viewCount;
        private int _New_DSCount;
        private int _New_ColumnCount;
        #endregion
        #region properties 
        /// <summary>
        /// Exposed as TestSuite_Id, though the backing field is _ts_id.
        /// </summary>
        public int TestSuite_Id
        {
            get {
                return _ts_id;
            }
            set
            {
                _ts_id = value;
                OnPropertyChanged(() => TestSuite_Id);
            }
        }
        public int ts_run_id
        {
            get
            {
                return _ts_run_id;
            }
            set
            {
                _ts_run_id = value;
                OnPropertyChanged(() => ts_run_id);
            }
        }
        /// <summary>
        /// The first read creates and keeps an empty BIModel, so callers can set its members
        /// without a null check; setting null makes the next read create a new one without a change
        /// notification.
        /// </summary>
        public BIModel BIModel
        {
            get
            {
                if (_bIModel == null)
                    _bIModel = new BIModel();
                return _bIModel;
            }
            set
            {
                _bIModel = value;
                OnPropertyChanged(() => BIModel);
            }
        }
        /// <summary>
        /// Nullable dates are returned as stored, so null stays null.
        /// </summary>
        public DateTime? CreatedDate
        {
            get
            {
                return _createdDate;
            }
            set
            {
                _createdDate = value;
                OnPropertyChanged(() => CreatedDate);
            }
        }
        public DateTime? ModifiedDate
        {
            get
            {
                return _modifiedDate;
            }
            set
            {
                _modifiedDate = value;
                OnPropertyChanged(() => ModifiedDate);
            }
        }
        /// <summary>
        /// The getter stores string.Empty when the field is null or empty, so the owner strings
        /// never read as null.
        /// </summary>
        public string Owner_Created
        {
            get
            {
                if (string.IsNullOrEmpty(_owner_Created))
                    _owner_Created = string.Empty;
                return _owner_Created;
            }
            set
            {
                _owner_Created = value;
                OnPropertyChanged(() => Owner_Created);
            }
        }
        public string Owner_updated
        {
            get
            {
                if (string.IsNullOrEmpty(_owner_updated))
                    _owner_updated = string.Empty;
                return _owner_updated;
            }
            set
            {
                _owner_updated = value;
                OnPropertyChanged(() => Owner_updated);
            }
        }
        /// <summary>
        /// TestSuite has its own New_ counters alongside the run it holds in Fresh_Changes; nothing
        /// in this class copies values between the two.
        /// </summary>
        public int New_WorkbookCount
        {
            get { return _new_workbookcount; }
            set
            {
                _new_workbookcount = value;
                OnPropertyChanged(() => New_WorkbookCount);
            }
        }
        public int New_ViewCount
        {
            get { return _new_viewCount; }
            set
            {
                _new_viewCount = value;
                OnPropertyChanged(() => New_ViewCount);
            }
        }
        public int New_DSCount
        {
            get { return _New_DSCount; }
            set
            {
                _New_DSCount = value;
                OnPropertyChanged(() => New_DSCount);
            }
        }

        public int New_ColumnCount
        {
            get { return _New_ColumnCount; }
            set
            {
                _New_ColumnCount = value;
                OnPropertyChanged(() => New_ColumnCount);
            }
        }
        #endregion 
    }
}
