/*
 * Defines the observable models for data-compare runs: a list of DataCompareModel items, a per-run
 * model holding status, counts, captured data and phase timings, and a list of run models that can
 * be cloned. Each run-model setter stores its value and then calls OnPropertyChanged with the
 * property's own name, without comparing against the old value. Several getters work out their
 * result when read instead of returning what was set: the durations come from their start and end
 * pairs, and DATA_DIFF_Count is summed from three counts. Some string getters turn null into an
 * empty string. The collection types add run models by reference, one item at a time, while Clone
 * makes its copy by a round trip through an XML string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Selvivik.Common.Helper;
using Selvivik.Common;
using System.Collections;
using System.Data;

namespace Selvivik.CommonControls.Model.DataCompare
{
    /// <summary>
    /// Each constructor and the Add overload add items one at a time in enumeration order, so every
    /// addition raises its own collection change notification once handlers are attached.
    /// </summary>
    public class DataCompareModelCollection : ObservableCollection<DataCompareModel>
    {
        public DataCompareModelCollection()
        {
        }
        /// <summary>
        /// Starts the collection with exactly one element, the model as passed.
        /// </summary>
        public DataCompareModelCollection(DataCompareModel model)
        {
            this.Add(model);
        }

        /// <summary>
        /// Items keep the order of the sequence; a null sequence throws in the foreach before
        /// anything is added.
        /// </summary>
        public DataCompareModelCollection(IEnumerable<DataCompareModel> collection)
        {
            foreach (var compareModel in collection)
            {
                this.Add(compareModel);
            }
        }
        /// <summary>
        /// Appends the argument's items after the current contents. The argument is enumerated
        /// directly, so it must be a different collection: passing this same collection changes the
        /// list while it is being enumerated, which throws InvalidOperationException on the next
        /// step.
        /// </summary>
        public void Add(DataCompareModelCollection collection)
        {
            foreach (var compareModel in collection)
            {
                this.Add(compareModel);
            }
        }
    }

    /// <summary>
    /// Holds one data-compare run: identifiers, overall status and message, six status/count/data
    /// groups for the compare results, and start/end pairs with derived durations for each phase. A
    /// few members are marked XmlIgnore and stay out of XML serialization.
    /// </summary>
    public class DataCompareRunModel : Selvivik.Entities.SelvivikViewModelBase
    {
        /// <summary>
        /// Starts as true, so a newly built run is selected until a caller clears it.
        /// </summary>
        private bool _isSelected = true;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }

        private string _disposition;
        public string Disposition
        {
            get
            {
                // A null value is replaced by an empty string and stored back, so readers never
                // see null. This write goes to the field directly and raises no change
                // notification.
                if(string.IsNullOrEmpty(_disposition))
                {
                    _disposition = string.Empty;
                }
                return _disposition;
            }
            set
            {
                _disposition = value;
                OnPropertyChanged(() => Disposition);
            }
        }

        private bool _run_completed;
        public bool run_completed
        {
            get
            {
                return _run_completed;
            }
            set
            {
                _run_completed = value;
                OnPropertyChanged(() => run_completed);
            }
        }

        private int _id;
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
        /// Initialized with a new TestPlan, so Test_Plan is non-null unless a caller assigns null.
        /// </summary>
        private Selvivik.Entities.TestPlan _testPlan = new Selvivik.Entities.TestPlan();
        public Selvivik.Entities.TestPlan Test_Plan
        {
            get
            {
                return _testPlan;
            }
            set
            {
                _testPlan = value;
                OnPropertyChanged(() => Test_Plan);
            }
        }
        private int _testCaseId;
        public int TestCaseId
        {
            get
            {
                return _testCaseId;
            }
            set
            {
                _testCaseId = value;
                OnPropertyChanged(() => TestCaseId);
            }
        }
        private int _testplanRunId;
        public int TestplanRunId
        {
            get
            {
                return _testplanRunId;
            }
            set
            {
                _testplanRunId = value;
                OnPropertyChanged(() => TestplanRunId);
            }
        }

        private Selvivik.Entities.EStatus _runStatus;
        public Selvivik.Entities.EStatus RunStatus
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
        private DateTime? _startTime;
        public DateTime? StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
                OnPropertyChanged(() => StartTime);
            }
        }
        private DateTime? _endTime;
        public DateTime? EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
                OnPropertyChanged(() => EndTime);
            }
        }
        private double _runDuration;
        public double RunDuration
        {
            get
            {
                // The derived value wins whenever both times are set: a value assigned through the
                // setter is returned only while either time is null. For example, a start of
                // 10:00:00 and an end of 10:00:05.4567 give 5.4567 seconds, and rounding to 2
                // decimals returns 5.46. An end earlier than the start gives a negative result,
                // since nothing clamps it. Setting StartTime or EndTime notifies only those names,
                // not RunDuration.
                if (StartTime!= null && EndTime != null)
                {
                    _runDuration = Math.Round((EndTime.Value - StartTime.Value).TotalSeconds, 2);
                }

                return _runDuration;
            }
            set
            {
                _runDuration = value;
                OnPropertyChanged(() => RunDuration);
            }
        }
        private string _runUser;
        public string RunUser
        {
            get
            {
                // Null or empty becomes an empty string, stored without raising a notification,
                // the same as Disposition.
                if (String.IsNullOrEmpty(this._runUser))
                {
                    this._runUser = string.Empty;
                }
                return _runUser;
            }
            set
            {
                _runUser = value;
                OnPropertyChanged(() => RunUser);
            }
        }
        private string _message;
        public string Message
        {
            get
            {
                // Null becomes an empty string. Any other value is trimmed, and the trimmed text
                // is written back to the field. For example, "  done \n" is returned, and
                // afterwards stored, as "done". Neither write raises a change notification.
                if (String.IsNullOrEmpty(this._message))
                {
                    this._message = string.Empty;
                }
                if(!string.IsNullOrEmpty(this._message))
                {
                    this._message = this._message.Trim();
                }
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged(() => Message);
            }
        }

        private DataCompareModel _model;
        public DataCompareModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                this.OnPropertyChanged(() => Model);
            }
        }


        /// <summary>
        /// This status, count and data trio is the first of six groups with the same shape: only in
        /// source, only in target, key data difference, matched values, duplicate source and
        /// duplicate target. Each member is a plain stored value.
        /// </summary>
        private Selvivik.Entities.EStatus _ONLY_IN_SRC_STATUS;
        public Selvivik.Entities.EStatus ONLY_IN_SRC_STATUS
        {
            get
            {
                return _ONLY_IN_SRC_STATUS;
            }
            set
            {
                _ONLY_IN_SRC_STATUS = value;
                OnPropertyChanged(() => ONLY_IN_SRC_STATUS);
            }
        }
        private int _ONLY_IN_SRC_Count;
        public int ONLY_IN_SRC_Count
        {
            get
            {
                return _ONLY_IN_SRC_Count;
            }
            set
            {
                _ONLY_IN_SRC_Count = value;
                OnPropertyChanged(() => ONLY_IN_SRC_Count);
            }
        }
        private string _ONLY_IN_SRC_Data;
        public string ONLY_IN_SRC_Data
        {
            get
            {
                return _ONLY_IN_SRC_Data;
            }
            set
            {
                _ONLY_IN_SRC_Data = value;
                OnPropertyChanged(() => ONLY_IN_SRC_Data);
            }
        }

        private Selvivik.Entities.EStatus _ONLY_IN_TGT_STATUS;
        public Selvivik.Entities.EStatus ONLY_IN_TGT_STATUS
        {
            get
            {
                return _ONLY_IN_TGT_STATUS;
            }
            set
            {
                _ONLY_IN_TGT_STATUS = value;
                OnPropertyChanged(() => ONLY_IN_TGT_STATUS);
            }
        }
        private int _ONLY_IN_TGT_Count;
        public int ONLY_IN_TGT_Count
        {
            get
            {
                return _ONLY_IN_TGT_Count;
            }
            set
            {
                _ONLY_IN_TGT_Count = value;
                OnPropertyChanged(() => ONLY_IN_TGT_Count);
            }
        }
        private string _ONLY_IN_TGT_Data;
        public string ONLY_IN_TGT_Data
        {
            get
            {
                return _ONLY_IN_TGT_Data;
            }
            set
            {
                _ONLY_IN_TGT_Data = value;
                OnPropertyChanged(() => ONLY_IN_TGT_Data);
            }
        }

        private int _DATA_DIFF_Count;
        public int DATA_DIFF_Count
        {
            get
            {
                // The total is worked out on every read as ONLY_IN_SRC_Count + ONLY_IN_TGT_Count +
                // KEY_DATA_DIFF_Count; for example 2 + 3 + 5 = 10. The matched and duplicate
                // counts are not included. A value passed to the setter is overwritten on the next
                // read. Changing any of the three parts does not notify DATA_DIFF_Count.
                _DATA_DIFF_Count = this.ONLY_IN_SRC_Count + this.ONLY_IN_TGT_Count + this.KEY_DATA_DIFF_Count;
                return _DATA_DIFF_Count;
            }
            set
            {
                _DATA_DIFF_Count = value;
                OnPropertyChanged(() => DATA_DIFF_Count);
            }
        }

        private Selvivik.Entities.EStatus _KEY_DATA_DIFF_STATUS;
        public Selvivik.Entities.EStatus KEY_DATA_DIFF_STATUS
        {
            get
            {
                return _KEY_DATA_DIFF_STATUS;
            }
            set
            {
                _KEY_DATA_DIFF_STATUS = value;
                OnPropertyChanged(() => KEY_DATA_DIFF_STATUS);
            }
        }
        private int _KEY_DATA_DIFF_Count;
        public int KEY_DATA_DIFF_Count
        {
            get
            {
                return _KEY_DATA_DIFF_Count;
            }
            set
            {
                _KEY_DATA_DIFF_Count = value;
                OnPropertyChanged(() => KEY_DATA_DIFF_Count);
            }
        }
        private string _KEY_DATA_DIFF_Data;
        public string KEY_DATA_DIFF_Data
        {
            get
            {
                return _KEY_DATA_DIFF_Data;
            }
            set
            {
                _KEY_DATA_DIFF_Data = value;
                OnPropertyChanged(() => KEY_DATA_DIFF_Data);
            }
        }

        private Selvivik.Entities.EStatus _MATCHED_VAL_STATUS;
        public Selvivik.Entities.EStatus MATCHED_VAL_STATUS
        {
            get
            {
                return _MATCHED_VAL_STATUS;
            }
            set
            {
                _MATCHED_VAL_STATUS = value;
                OnPropertyChanged(() => MATCHED_VAL_STATUS);
            }
        }
        /// <summary>
        /// MATCHED_VAL_Count is kept apart and does not add into DATA_DIFF_Count.
        /// </summary>
        private int _MATCHED_VAL_Count;
        public int MATCHED_VAL_Count
        {
            get
            {
                return _MATCHED_VAL_Count;
            }
            set
            {
                _MATCHED_VAL_Count = value;
                OnPropertyChanged(() => MATCHED_VAL_Count);
            }
        }
        private string _MATCHED_VAL_Count_Data;
        public string MATCHED_VAL_Data
        {
            get
            {
                return _MATCHED_VAL_Count_Data;
            }
            set
            {
                _MATCHED_VAL_Count_Data = value;
                OnPropertyChanged(() => MATCHED_VAL_Data);
            }
        }

        private Selvivik.Entities.EStatus _DUPLICATE_SOURCE_STATUS;
        public Selvivik.Entities.EStatus DUPLICATE_SOURCE_STATUS
        {
            get
            {
                return _DUPLICATE_SOURCE_STATUS;
            }
            set
            {
                _DUPLICATE_SOURCE_STATUS = value;
                OnPropertyChanged(() => DUPLICATE_SOURCE_STATUS);
            }
        }
        /// <summary>
        /// The duplicate counts for source and target are stored only; they are not part of
        /// DATA_DIFF_Count.
        /// </summary>
        private int _DUPLICATE_SOURCE_CNT;
        public int DUPLICATE_SOURCE_CNT
        {
            get
            {
                return _DUPLICATE_SOURCE_CNT;
            }
            set
            {
                _DUPLICATE_SOURCE_CNT = value;
                OnPropertyChanged(() => DUPLICATE_SOURCE_CNT);
            }
        }
        private string _DUPLICATE_SOURCE_DATA;
        public string DUPLICATE_SOURCE_DATA
        {
            get
            {
                return _DUPLICATE_SOURCE_DATA;
            }
            set
            {
                _DUPLICATE_SOURCE_DATA = value;
                OnPropertyChanged(() => DUPLICATE_SOURCE_DATA);
            }
        }

        private Selvivik.Entities.EStatus _DUPLICATE_TARGET_STATUS;
        public Selvivik.Entities.EStatus DUPLICATE_TARGET_STATUS
        {
            get
            {
                return _DUPLICATE_TARGET_STATUS;
            }
            set
            {
                _DUPLICATE_TARGET_STATUS = value;
                OnPropertyChanged(() => DUPLICATE_TARGET_STATUS);
            }
        }
        private int _DUPLICATE_TARGET_CNT;
        public int DUPLICATE_TARGET_CNT
        {
            get
            {
                return _DUPLICATE_TARGET_CNT;
            }
            set
            {
                _DUPLICATE_TARGET_CNT = value;
                OnPropertyChanged(() => DUPLICATE_TARGET_CNT);
            }
        }
        private string _DUPLICATE_TARGET_DATA;
        public string DUPLICATE_TARGET_DATA
        {
            get
            {
                return _DUPLICATE_TARGET_DATA;
            }
            set
            {
                _DUPLICATE_TARGET_DATA = value;
                OnPropertyChanged(() => DUPLICATE_TARGET_DATA);
            }
        }

        /// <summary>
        /// Four more timing pairs follow: source extract, source load, target extract and target
        /// load, plus a data-compare pair. Each has a duration getter built the same way.
        /// </summary>
        private DateTime? _source_extract_startTime;
        public DateTime? Source_Extract_startTime
        {
            get
            {
                return _source_extract_startTime;
            }
            set
            {
                _source_extract_startTime = value;
                OnPropertyChanged(() => Source_Extract_startTime);
            }
        }
        private DateTime? _source_extract_endTime;
        public DateTime? Source_extract_EndTime
        {
            get
            {
                return _source_extract_endTime;
            }
            set
            {
                _source_extract_endTime = value;
                OnPropertyChanged(() => Source_extract_EndTime);
            }
        }
        private double _Source_extract_Duration;
        public double Source_extract_Duration
        {
            get
            {
                // Unlike RunDuration, this duration is not rounded. For example, 12:00:00 to
                // 12:01:30.5 yields 90.5 seconds. As with RunDuration, a set value holds only
                // while either time is null.
                if (Source_Extract_startTime != null && Source_extract_EndTime != null)
                {
                    _Source_extract_Duration = (Source_extract_EndTime.Value - Source_Extract_startTime.Value).TotalSeconds;
                }
                return _Source_extract_Duration;
            }
            set
            {
                _Source_extract_Duration = value;
                OnPropertyChanged(() => Source_extract_Duration);
            }
        }

        private DateTime? _source_Load_startTime;
        public DateTime? Source_Load_startTime
        {
            get
            {
                return _source_Load_startTime;
            }
            set
            {
                _source_Load_startTime = value;
                OnPropertyChanged(() => Source_Load_startTime);
            }
        }
        private DateTime? _source_Load_endTime;
        public DateTime? Source_Load_EndTime
        {
            get
            {
                return _source_Load_endTime;
            }
            set
            {
                _source_Load_endTime = value;
                OnPropertyChanged(() => Source_Load_EndTime);
            }
        }
        private double _Source_Load_Duration;
        public double Source_Load_Duration
        {
            get
            {
                // This is the same rule as the source-extract duration: unrounded seconds,
                // recomputed when both load times are present.
                if (Source_Load_startTime != null && Source_Load_EndTime != null)
                {
                    _Source_Load_Duration = (Source_Load_EndTime.Value - Source_Load_startTime.Value).TotalSeconds;
                }
                return _Source_Load_Duration;
            }
            set
            {
                _Source_Load_Duration = value;
                OnPropertyChanged(() => Source_Load_Duration);
            }
        }

        private DateTime? _Target_extract_startTime;
        public DateTime? Target_Extract_startTime
        {
            get
            {
                return _Target_extract_startTime;
            }
            set
            {
                _Target_extract_startTime = value;
                OnPropertyChanged(() => Target_Extract_startTime);
            }
        }
        private DateTime? _Target_extract_endTime;
        public DateTime? Target_extract_EndTime
        {
            get
            {
                return _Target_extract_endTime;
            }
            set
            {
                _Target_extract_endTime = value;
                OnPropertyChanged(() => Target_extract_EndTime);
            }
        }
        private double _Target_extract_Duration;
        public double Target_extract_Duration
        {
            get
            {
                // The target extract duration is worked out in unrounded seconds from its own
                // start/end pair, replacing any set value once both are present.
                if (Target_Extract_startTime != null && Target_extract_EndTime != null)
                {
                    _Target_extract_Duration = (Target_extract_EndTime.Value - Target_Extract_startTime.Value).TotalSeconds;
                }
                return _Target_extract_Duration;
            }
            set
            {
                _Target_extract_Duration = value;
                OnPropertyChanged(() => Target_extract_Duration);
            }
        }

        private DateTime? _Target_Load_startTime;
        public DateTime? Target_Load_startTime
        {
            get
            {
                return _Target_Load_startTime;
            }
            set
            {
                _Target_Load_startTime = value;
                OnPropertyChanged(() => Target_Load_startTime);
            }
        }
        private DateTime? _Target_Load_endTime;
        public DateTime? Target_Load_EndTime
        {
            get
            {
                return _Target_Load_endTime;
            }
            set
            {
                _Target_Load_endTime = value;
                OnPropertyChanged(() => Target_Load_EndTime);
            }
        }
        private double _Target_Load_Duration;
        public double Target_Load_Duration
        {
            get
            {
                // The target load duration is worked out in unrounded seconds from the load
                // start/end pair when both are set.
                if (Target_Load_startTime != null && Target_Load_EndTime != null)
                {
                    _Target_Load_Duration = (Target_Load_EndTime.Value - Target_Load_startTime.Value).TotalSeconds;
                }
                return _Target_Load_Duration;
            }
            set
            {
                _Target_Load_Duration = value;
                OnPropertyChanged(() => Target_Load_Duration);
            }
        }

        private DateTime? _DataCompare_startTime;
        public DateTime? DataCompare_startTime
        {
            get
            {
                return _DataCompare_startTime;
            }
            set
            {
                _DataCompare_startTime = value;
                OnPropertyChanged(() => DataCompare_startTime);
            }
        }
        private DateTime? _DataCompare_endTime;
        public DateTime? DataCompare_EndTime
        {
            get
            {
                return _DataCompare_endTime;
            }
            set
            {
                _DataCompare_endTime = value;
                OnPropertyChanged(() => DataCompare_EndTime);
            }
        }
        private double _DataCompare_Duration;
        public double DataCompare_Duration
        {
            get
            {
                // This getter assigns through the public setter, not the field, so each read with
                // both times present also raises a DataCompare_Duration change notification.
                if (DataCompare_startTime != null && DataCompare_EndTime != null)
                {
                    DataCompare_Duration = (DataCompare_EndTime.Value - DataCompare_startTime.Value).TotalSeconds;
                }
                return _DataCompare_Duration;
            }
            set
            {
                _DataCompare_Duration = value;
                OnPropertyChanged(() => DataCompare_Duration);
            }
        }

        private Selvivik.Entities.EtlEntities.ETLTestCaseRunModel _etlRunModel;
        /// <summary>
        /// Kept out of XML serialization, so a copy made through XML comes back without the
        /// assigned ETL model and gets a fresh one on first read.
        /// </summary>
        [XmlIgnore]
        public Selvivik.Entities.EtlEntities.ETLTestCaseRunModel EtlRunModel
        {
            get
            {
                // This is lazy creation on read, so the getter never returns null. Assigning null
                // through the setter just makes the next read create a new, empty instance.
                if(_etlRunModel == null)
                {
                    _etlRunModel = new Selvivik.Entities.EtlEntities.ETLTestCaseRunModel();
                }
                return _etlRunModel;
            }
            set
            {
                _etlRunModel = value;
                OnPropertyChanged(() => EtlRunModel);
            }
        }

        [XmlIgnore]
        public ObservableCollection<Selvivik.Entities.EtlEntities.ETLTestCaseRunModel> EtlTCRunCollection
        {
            get
            {
                // Each read builds a new collection. Because EtlRunModel never returns null, the
                // result always holds exactly one item, the current ETL run model. Adding to or
                // removing from the returned collection does not change this run.
                ObservableCollection<Selvivik.Entities.EtlEntities.ETLTestCaseRunModel> etlRunModels = new ObservableCollection<Selvivik.Entities.EtlEntities.ETLTestCaseRunModel>();
                if(EtlRunModel != null)
                {
                    etlRunModels.Add(EtlRunModel);
                }
                return etlRunModels;
            }
        }

        private bool _isExpanded;
        /// <summary>
        /// The expansion flag is excluded from XML serialization along with ShowChildGrid, so an
        /// XML copy has both at false.
        /// </summary>
        [XmlIgnore]
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                _isExpanded = value;
                this.OnPropertyChanged(() => IsExpanded);
            }
        }
        private bool _showChildGrid;
        [XmlIgnore]
        public bool ShowChildGrid
        {
            get
            {
                return _showChildGrid;
            }
            set
            {
                _showChildGrid = value;
                this.OnPropertyChanged(() => ShowChildGrid);
            }
        }
    }

    /// <summary>
    /// An observable list of run models. The constructors and Add overload store the run objects by
    /// reference, so lists built from one another share the same instances; Clone is the member
    /// that produces separate objects.
    /// </summary>
    public class DataCompareRunModelCollection : ObservableCollection<DataCompareRunModel>
    {
        public DataCompareRunModelCollection()
        {
        }

        /// <summary>
        /// Adds the sequence's runs in their given order; the run objects themselves are shared
        /// with the source.
        /// </summary>
        public DataCompareRunModelCollection(IEnumerable<DataCompareRunModel> iEnumerable)
        {
            this.Clear();
            foreach (var runmodel in iEnumerable)
            {
                this.Add(runmodel);
            }
        }
        /// <summary>
        /// Flattens several collections into one, in outer then inner order. For example,
        /// collections of sizes 2 and 3 give 5 items.
        /// </summary>
        public DataCompareRunModelCollection(IEnumerable<DataCompareRunModelCollection> iEnumerable)
        {
            this.Clear();
            foreach(var runmodelCollection in iEnumerable)
            {
                foreach (var runmodel in runmodelCollection.AsEnumerable())
                {
                    this.Add(runmodel);
                }
            }
        }
        /// <summary>
        /// This overload takes the exact collection type, so it is chosen over the sequence
        /// overloads when a DataCompareRunModelCollection is passed. The result holds the same run
        /// objects, so an edit made through one list shows up in the other.
        /// </summary>
        public DataCompareRunModelCollection(DataCompareRunModelCollection collection)
        {
            this.Clear();
            foreach (var runmodel in collection)
            {
                this.Add(runmodel);
            }
        }
        /// <summary>
        /// Items are appended by reference, so both collections then point at the same run objects.
        /// </summary>
        public void Add(DataCompareRunModelCollection collection)
        {
            // This overload appends the items of the given collection to the current contents.
            // The items are copied into a list first, so passing this same collection repeats its
            // items instead of emptying it.
            foreach (var runmodel in collection.ToList())
            {
                this.Add(runmodel);
            }
        }

        public DataCompareRunModelCollection Clone()
        {
            // The copy is built by serializing this collection to an XML string with XmlHelper and
            // deserializing that string into a new collection. The result therefore holds only
            // what survives that round trip, and its runs are new objects rather than shared ones.
            var xmlString = XmlHelper.Serialize(this);
            return XmlHelper.Deserialize<DataCompareRunModelCollection>(xmlString);
        }
    }


}
