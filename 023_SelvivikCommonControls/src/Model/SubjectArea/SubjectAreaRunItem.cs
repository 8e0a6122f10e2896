/*
 * Bindable record of one subject-area test run. It holds identifiers, the logical and physical
 * query text, a result table, status values and timing. Most string getters turn null into empty
 * text. The two query-status strings default to the name of EStatus.None. RunDuration is derived
 * from StartTime and EndTime whenever both are set. SubjectAreaRunItemCollection groups runs in an
 * observable list and can clone them through an XML round trip.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using Newtonsoft.Json;
using System.Data;
using System;

namespace Selvivik.CommonControls.Model.SubjectArea
{
    public partial class SubjectAreaRunItem : SelvivikViewModelBase
    {
        private int _tcRunId;
        private string _disposition;
        private int _tpRunId;
        /// <summary>
        /// The benchmark time defaults to the moment the object is constructed, not to when a
        /// benchmark is recorded.
        /// </summary>
        private DateTime _Benchmark_Time = DateTime.Now;
        private string _Benchmark_Data;
        private bool _run_completed;
        private SubjectAreaItem _SubjectArea_Item;
        private bool _is_Selected = true;
        private SubjectAreaType _test_Type;
        private DateTime? _startTime;
        private DateTime? _endTime;
        private double _duration;
        private BIModel _bi_model;
        private string _SubjectAreaType_desc;
        private string _SubjectArea_Name;        
        private string _Logical_Query;
        private string _Physical_Query;
        private string _Message;
        private DataTable _Run_Result;
        private EStatus _Run_Status;
        private string _PhysicalQuery_Run_Status;
        private string _QueryResult_Run_Status;
        private string _test_details;
        private string _runUser;
        private EStatus _dataLoadStatus;

        public int TcRunId
        {
            get
            {
                return _tcRunId;
            }
            set
            {
                _tcRunId = value;
                OnPropertyChanged(() => TcRunId);
            }
        }

        public string Disposition
        {
            get
            {
                // A null or empty field is cached as string.Empty, so this getter never returns
                // null. The same holds for Benchmark_Data, the name, the query texts, Test_details
                // and RunUser.
                if (string.IsNullOrEmpty(_disposition))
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

        public int tpRunId
        {
            get
            {
                return _tpRunId;
            }
            set
            {
                _tpRunId = value;
                OnPropertyChanged(() => tpRunId);
            }
        }

        public DateTime Benchmark_Time
        {
            get
            {
                return _Benchmark_Time;
            }
            set
            {
                _Benchmark_Time = value;
                OnPropertyChanged(() => Benchmark_Time);
            }
        }

        public string Benchmark_Data
        {
            get
            {
                if (string.IsNullOrEmpty(_Benchmark_Data))
                {
                    _Benchmark_Data = string.Empty;
                }
                return _Benchmark_Data;
            }
            set
            {
                _Benchmark_Data = value;
                OnPropertyChanged(() => Benchmark_Data);
            }
        }
       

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

        public SubjectAreaItem SubjectArea_Item
        {
            get
            {
                return _SubjectArea_Item;
            }
            set
            {
                _SubjectArea_Item = value;
                OnPropertyChanged(() => SubjectArea_Item);
            }
        }

        /// <summary>
        /// This is a plain flag that starts true. Setting it only raises a notification and does
        /// not touch SubjectArea_Item or any other run.
        /// </summary>
        public bool Is_Selected
        {
            get
            {                
                return _is_Selected;
            }
            set
            {
                _is_Selected = value;
                OnPropertyChanged(() => Is_Selected);
            }
        }

        public SubjectAreaType Test_Type
        {
            get
            {
                return _test_Type;
            }
            set
            {
                _test_Type = value;
                OnPropertyChanged(() => Test_Type);
            }
        }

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

        public DateTime? EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
                // Setting EndTime while StartTime has a value stores the difference in seconds,
                // rounded to two places. For example, a start of 10:00:00.000 and an end of
                // 10:00:03.456 give 3.46. If StartTime is null, RunDuration keeps its previous
                // value.
                if (_endTime.HasValue)
                {
                    TimeSpan span;
                    if (StartTime.HasValue)
                    {
                        span = _endTime.Value - StartTime.Value;
                        RunDuration = Math.Round(span.TotalSeconds, 2);
                    }                    
                }
                OnPropertyChanged(() => EndTime); 
                // RunDuration is always announced after an EndTime change, so bound views re-read
                // the duration even when it was not recalculated.
                OnPropertyChanged(() => RunDuration); 
            }
        }

        /// <summary>
        /// Both StartTime and EndTime must be set, and EndTime must be strictly later, for the
        /// getter to recompute the duration and overwrite the field. Otherwise it returns whatever
        /// was last stored by the EndTime setter or by this setter.
        /// </summary>
        public double RunDuration
        {
            get
            {
                TimeSpan span;
                // If EndTime equals or precedes StartTime, the getter returns the value the
                // EndTime setter stored, which is 0 when the times are equal and negative when the
                // end comes first.
                if (EndTime != null && StartTime != null && EndTime > StartTime)
                {
                    span = EndTime.Value - StartTime.Value;
                    _duration = Math.Round(span.TotalSeconds, 2);
                }
                return _duration;
            }
            set
            {
                _duration = value;
                OnPropertyChanged(() => RunDuration); 
            }
        }

        public BIModel BI_Model
        {
            get
            {
                return _bi_model;
            }
            set
            {
                _bi_model = value;
                OnPropertyChanged(() => BI_Model); 
            }
        }

        /// <summary>
        /// This is a read-only text recomputed on every read from Test_Type through
        /// EnumHelper.GetEnumDescription. Setting Test_Type raises no notification for this
        /// property, so views see the new text only when they read it again.
        /// </summary>
        public string SubjectAreaType_desc
        {
            get
            {
                SubjectAreaType test = Test_Type; ;
                _SubjectAreaType_desc = EnumHelper.GetEnumDescription(Test_Type);
                return _SubjectAreaType_desc;
            }
        }

        public string SubjectArea_Name
        {
            get
            {
                if (string.IsNullOrEmpty(_SubjectArea_Name))
                {
                    _SubjectArea_Name = string.Empty;
                }
                return _SubjectArea_Name;
            }
            set
            {
                _SubjectArea_Name = value;
                OnPropertyChanged(() => SubjectArea_Name);
            }
        }

        public string Logical_Query
        {
            get
            {
                if (string.IsNullOrEmpty(_Logical_Query))
                {
                    _Logical_Query = string.Empty;
                }
                return _Logical_Query;
            }
            set
            {                
                _Logical_Query = value;
                OnPropertyChanged(() => Logical_Query);
            }
        }

        public string Physical_Query
        {
            get
            {
                if (string.IsNullOrEmpty(_Physical_Query))
                {
                    _Physical_Query = string.Empty;
                }
                return _Physical_Query;
            }
            set
            {
                _Physical_Query = value;
                OnPropertyChanged(() => Physical_Query);
            }
        }        

        /// <summary>
        /// A null or empty message becomes empty text. Any other value is trimmed and the trimmed
        /// text is stored back, so leading and trailing whitespace is removed permanently on the
        /// first read.
        /// </summary>
        public string Message
        {
            get
            {
                if (string.IsNullOrEmpty(_Message))
                {
                    _Message = string.Empty;
                }

                if (!string.IsNullOrEmpty(_Message))
                {
                    _Message = _Message.Trim();
                }

                return _Message;
            }
            set
            {
                _Message = value;
                OnPropertyChanged(() => Message);
            }
        }

        public DataTable Run_Result
        {
            get
            {
                // An empty table named Results is created on first access. The getter therefore
                // never returns null, but a setter can still replace it.
                if (_Run_Result == null)
                {
                    _Run_Result = new DataTable();
                    _Run_Result.TableName = "Results";
                }
                return _Run_Result;
            }
            set
            {                
                _Run_Result = value;
                OnPropertyChanged(() => Run_Result);               
            }
        }

        public EStatus Run_Status
        {
            get
            {
                return _Run_Status;
            }
            set
            {
                _Run_Status = value;
                OnPropertyChanged(() => Run_Status);
            }
        }

        public string PhysicalQuery_Run_Status
        {
            get
            {
                // Only null is replaced here, with the name of EStatus.None. Empty text is
                // returned unchanged, unlike the string properties above that also replace empty
                // values. QueryResult_Run_Status follows the same rule.
                if (this._PhysicalQuery_Run_Status == null)
                {
                    this._PhysicalQuery_Run_Status = EStatus.None.ToString();
                }
                return this._PhysicalQuery_Run_Status;
            }
            set
            {                
                this._PhysicalQuery_Run_Status = value;
                OnPropertyChanged(() => PhysicalQuery_Run_Status);
            }
        }

        public string QueryResult_Run_Status
        {
            get
            {
                if (this._QueryResult_Run_Status == null)
                {
                    this._QueryResult_Run_Status = EStatus.None.ToString();
                }
                return this._QueryResult_Run_Status;
            }
            set
            {                
                this._QueryResult_Run_Status = value;
                OnPropertyChanged(() => QueryResult_Run_Status);
            }
        }

        public string Test_details
        {
            get
            {
                if (string.IsNullOrEmpty(_test_details))
                {
                    _test_details = string.Empty;
                }
                return _test_details;
            }
            set
            {
                _test_details = value;
                OnPropertyChanged(() => Test_details);
            }
        }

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

        public EStatus DataLoadStatus
        {
            get
            {
                return _dataLoadStatus;
            }
            set
            {
                _dataLoadStatus = value;
                OnPropertyChanged(() => DataLoadStatus);
            }
        }

    }

    public class SubjectAreaRunItemCollection : ObservableCollection<SubjectAreaRunItem>
    {
        public SubjectAreaRunItemCollection()
            : base()
        {

        }

        /// <summary>
        /// Adds each run in order. The collection holds the same run objects as the source
        /// sequence.
        /// </summary>
        public SubjectAreaRunItemCollection(IEnumerable<SubjectAreaRunItem> iEnumerable)
            : base()
        {
            foreach (SubjectAreaRunItem item in iEnumerable)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Appends every run from another collection. Each Add raises its own change event.
        /// </summary>
        public void Add(SubjectAreaRunItemCollection collection)
        {
            foreach (SubjectAreaRunItem item in collection)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Produces a separate copy by serializing the collection with XmlHelper and deserializing
        /// the text.
        /// </summary>
        public SubjectAreaRunItemCollection Clone()
        {
            string cloneString = Common.Helper.XmlHelper.Serialize(this);
            SubjectAreaRunItemCollection cloneObj = Common.Helper.XmlHelper.Deserialize<SubjectAreaRunItemCollection>(cloneString);
            return cloneObj;
        }
    }

}
