#region Namespaces

using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Threading;

using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;

using Newtonsoft.Json;

#endregion Namespaces

namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// Base class for all data transfer items.
    /// </summary>
    public abstract class JobBase : DataModelBase
    {
        #region Variables

        /// <summary>
        /// Variable for data transfer item selection status.
        /// </summary>
        private bool _isSelected = false;

        /// <summary>
        /// Variable for data transfer item is deleted or not.
        /// </summary>
        private bool _isDeletedSelected = false;

        /// <summary>
        /// Variable for data transfer item id.
        /// </summary>
        private string _id = string.Empty;

        private string _runLog = string.Empty;

        /// <summary>
        /// Variable for data transfer item name.
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// Variable for data transfer item type.
        /// </summary>
        private DataOption _type;

        /// <summary>
        /// Variable for Browser's height.
        /// </summary>
        private int _BrowserHeight;

        /// <summary>
        /// Variable for Browser's width
        /// </summary>
        private int _BrowserWidth;

        /// <summary>
        /// Variable for data transfer item description.
        /// </summary>
        private string _description = string.Empty;

        /// <summary>
        /// Variable for data transfer item data byte stream.
        /// </summary>
        private byte[] _data;
        /// <summary>
        /// Holds run output separately from Data; both are left out of JSON and carry change
        /// notifications.
        /// </summary>
        private byte[] _rundata;

        /// <summary>
        /// Variable for parent data transfer task.
        /// </summary>
        private IFunctionalTask _parentTask;

        /// <summary>
        /// Variable for data transfer item run status.
        /// </summary>
        private RunStatus _status;

        /// <summary>
        /// Variable for data transfer item start time.
        /// </summary>
        private DateTime? _startTime = System.DateTime.Now as DateTime?;

        /// <summary>
        /// Variable for data transfer item end time.
        /// </summary>
        private DateTime? _endTime = System.DateTime.Now as DateTime?;

        /// <summary>
        /// Holds the run id of the last run, as shown on its property.
        /// </summary>
        private int _run_id;

        private string _Assertion_Message = string.Empty;

        private string _Message = string.Empty;

        /// <summary>
        /// Variable for data transfer item run duration.
        /// </summary>
        private double _runDuration;

        /// <summary>
        /// Variable for data transfer item verified flag.
        /// </summary>
        private bool _isVerified;

        #endregion Variables

        #region Properties
        /// <summary>
        /// Gets the content type
        /// </summary>
        public abstract DataStoreType ContentType { get; }

        /// <summary>
        /// Gets or sets the data transfer item selection status.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;

                // Raised on every assignment, even when the value is unchanged.
                OnPropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// Gets or sets the data transfer item is deleted or not.
        /// </summary>
        public bool IsDeletedSelected
        {
            get
            {
                return _isDeletedSelected;
            }
            set
            {
                _isDeletedSelected = value;

                OnPropertyChanged(() => IsDeletedSelected);
            }
        }

        /// <summary>
        /// Gets or sets the data transfer item id.
        /// </summary>
        public string Id
        {
            get
            {
                // A null backing value is replaced with an empty string, so the getter never
                // returns null even after Id is set to null.
                if (string.IsNullOrEmpty(_id))
                {
                    _id = string.Empty;
                }
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Gets or sets the data transfer item name.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// Gets or sets the data transfer item type.
        /// </summary>
        public DataOption Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;

                // Fills in a default name from the type only while the name is empty, so a name
                // set before or after Type is kept; Plugin items get no default.
                if (string.IsNullOrEmpty(Name) && value != DataOption.Plugin)
                {
                    // Goes through the Name setter, so a change notification for Name is raised
                    // even though setting Type raises none of its own.
                    Name = value.ToString();
                }
            }
        }

        /// <summary>
        /// Gets or sets the browser's height.
        /// </summary>
        public int BrowserHeight
        {
            get
            {
                return _BrowserHeight;
            }
            set
            {
                _BrowserHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the browser's width.
        /// </summary>
        public int BrowserWidth
        {
            get
            {
                return _BrowserWidth;
            }
            set
            {
                _BrowserWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the data transfer item description.
        /// </summary>
        public string Description
        {
            get
            {
                if (string.IsNullOrEmpty(_description))
                {
                    _description = string.Empty;
                }
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// Gets or sets the data transfer item data byte stream.
        /// </summary>
        [JsonIgnore]
        public byte[] Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;

                OnPropertyChanged(() => Data);
            }
        }

        /// <summary>
        /// Gets or sets the Run Data.
        /// </summary>
        [JsonIgnore]
        public byte[] RunData
        {
            get
            {
                return _rundata;
            }
            set
            {
                _rundata = value;

                OnPropertyChanged(() => RunData);
            }
        }

        /// <summary>
        /// Gets or sets the parent data transfer task.
        /// </summary>
        [JsonIgnore]
        public IFunctionalTask ParentTask
        {
            get
            {
                return _parentTask;
            }
            set
            {
                _parentTask = value;
            }
        }

        /// <summary>
        /// Gets or sets the data transfer item run status.
        /// </summary>
        public RunStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                // No check for an unchanged value, so assigning the same status again still
                // notifies bound views.
                _status = value;

                OnPropertyChanged(() => Status);
            }
        }

        /// <summary>
        /// Gets or sets the data transfer item run log.
        /// </summary>
        public string RunLog
        {
            get
            {
                if (string.IsNullOrEmpty(_runLog))
                {
                    _runLog = string.Empty;
                }
                // Trimming writes back to the field, so the stored log loses leading and trailing
                // whitespace on first read, and a later read never sees the untrimmed text.
                _runLog = _runLog.Trim();
                return _runLog;
            }
            set
            {
                _runLog = value;

                OnPropertyChanged(() => RunLog);
            }
        }

        /// <summary>
        /// Gets or sets the data transfer item start time.
        /// </summary>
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

        /// <summary>
        /// Gets or sets the data transfer item end time.
        /// </summary>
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

                // Duration is derived from the end time, so a change to EndTime also notifies
                // bound views that RunDuration changed.
                OnPropertyChanged(() => RunDuration);
            }
        }

        /// <summary>
        /// Gets or sets the run_id for the last run
        /// </summary>
        public int Run_Id
        {
            get
            {
                return _run_id;
            }
            set
            {
                _run_id = value;

                OnPropertyChanged(() => Run_Id);
            }
        }

        /// <summary>
        /// Gets or sets the Assertion Message
        /// </summary>
        public string Assertion_Message
        {
            get
            {
                if (string.IsNullOrEmpty(_Assertion_Message))
                {
                    _Assertion_Message = string.Empty;
                }
                return _Assertion_Message;
            }
            set
            {
                _Assertion_Message = value;

                OnPropertyChanged(() => Assertion_Message);
            }
        }

        /// <summary>
        /// Gets or sets the message
        /// </summary>
        public string Message
        {
            get
            {
                if (string.IsNullOrEmpty(_Message))
                {
                    _Message = string.Empty;
                }
                return _Message;
            }
            set
            {
                _Message = value;

                OnPropertyChanged(() => Message);
            }
        }

        /// <summary>
        /// Gets or sets the data transfer item run duration in seconds.
        /// </summary>
        [JsonIgnore]
        public double RunDuration
        {
            get
            {
                // Whenever both times are set, reading recomputes the duration and stores it
                // in the backing field; for example a start of 10:00:00 and an end of 10:00:05 gives
                // 5.
                if (EndTime != null && StartTime != null)
                {
                    // Stored directly in the field, so reading RunDuration leaves EndTime as it is
                    // and raises no change notifications.
                    _runDuration = (EndTime.Value - StartTime.Value).TotalSeconds;
                }
                // When either time is null, the last stored duration is returned unchanged.
                return _runDuration;
            }
            set
            {
                _runDuration = value;
                // Setting a duration moves the end time to start plus that many seconds; StartTime
                // must not be null here, or reading .Value throws.
                EndTime = StartTime.Value.AddSeconds(value);
                OnPropertyChanged(() => RunDuration);
            }
        }

        /// <summary>
        /// Gets or sets whether the data transfer item is verified.
        /// </summary>
        public bool IsVerified
        {
            get
            {
                return _isVerified;
            }
            set
            {
                _isVerified = value;

                OnPropertyChanged(() => IsVerified);
            }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the JobBase class.
        /// </summary>
        protected JobBase()
        {

        }
        #endregion Constructors

        #region IRunnable Members

        /// <summary>
        /// Executes the data transfer item and compares the result with the item benchmark.
        /// </summary>
        /// <param name="testCase">test case object.</param>
        /// <returns>comparison result</returns>
        public abstract Task Benchmark(ITestCaseModel testCase);

        /// <summary>
        /// Executes the data transfer item.
        /// </summary>
        /// <param name="testCase">test case object.</param>
        public abstract Task Run(ITestCaseModel testCase);

        /// <summary>
        /// Sets the benchmark for the data transfer item against the actual data transfer item.
        /// </summary>
        /// <param name="testCase">test case object.</param>
        public abstract Task Set(ITestCaseModel testCase);


        #endregion IRunnable Members
    }
}
