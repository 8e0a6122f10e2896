/*
 * Holds the state of one functional test case run for data binding: ids linking it to a test plan
 * and plan run, status, user, message, log, timing, the tasks run, and the test case it is
 * compared against. Most setters call OnPropertyChanged with a lambda naming the property. Several
 * getters replace null or blank backing values on read, so callers get empty strings or an empty
 * collection. RunDuration is worked out from StartTime and EndTime on each read, and a companion
 * collection copies runs from any sequence in order.
 */
using Selvivik.ArchitectedInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.CommonControls.Model.Functional
{
    public class FunctionalTestCaseRunModel : DataModelBase, ITestCaseRunModel
    {
        private int _id;
        private int _TestplanRunId;
        private int _TestplanId;
        private string _name = string.Empty;
        private string _description;
        private ITestCaseModel _testCase;
        private RunStatus _status;
        private string _runUser;
        private string _Message;
        private string _runLog = string.Empty;
        /// <summary>
        /// Both times start at construction time, so a new run reports a RunDuration near zero. Set
        /// either one to null to make RunDuration return its stored value instead.
        /// </summary>
        private DateTime? _startTime = DateTime.Now;
        private DateTime? _endTime = DateTime.Now;
        private double _runDuration;
        private ITestCaseModel _runTestCaseModel;
        private ObservableCollection<IFunctionalTask> _runTasksCollection;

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

        public int TestplanRunId
        {
            get
            {
                return _TestplanRunId;
            }
            set
            {
                _TestplanRunId = value;
                OnPropertyChanged(() => TestplanRunId);
            }
        }

        public int TestplanId
        {
            get
            {
                return _TestplanId;
            }
            set
            {
                _TestplanId = value;
                OnPropertyChanged(() => TestplanId);
            }
        }

        public string Name
        {
            get
            {
                // A null, empty or whitespace-only name falls back to BenchmarkTestCase.Name and
                // is cached in _name, so later renames of the benchmark are not seen. For example,
                // _name "  " with a benchmark named "Login" returns "Login". This change raises no
                // notification, and a null benchmark name leaves _name null.
                if (_name == null || string.IsNullOrEmpty(_name.Trim()))
                {
                    _name = string.Empty;
                    if (this.BenchmarkTestCase != null)
                    {
                        _name = this.BenchmarkTestCase.Name;
                    }
                }

                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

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

        public ITestCaseModel BenchmarkTestCase
        {
            get
            {
                return _testCase;
            }
            // Unlike most setters here, this one and the setters of Description and
            // RunTestCaseModel do not call OnPropertyChanged.
            set
            {
                _testCase = value;
            }
        }

        public RunStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(() => Status);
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

        public string RunLog
        {
            get
            {
                if (string.IsNullOrEmpty(_runLog))
                {
                    _runLog = string.Empty;
                }
                // The trimmed text is stored back into _runLog, so a log with surrounding spaces
                // or newlines reads, and stays, without them.
                _runLog = _runLog.Trim();
                return _runLog;
            }
            set
            {
                _runLog = value;
                OnPropertyChanged(() => RunLog);
            }
        }

        public DateTime? StartTime
        {
            get { return _startTime; }
            set { _startTime = value; OnPropertyChanged(() => StartTime); }
        }

        public DateTime? EndTime
        {
            get { return _endTime; }
            // Only this setter also announces RunDuration, so bindings refresh the duration when
            // the run ends but not when StartTime alone changes.
            set { _endTime = value; OnPropertyChanged(() => EndTime); OnPropertyChanged(() => RunDuration); }
        }

        public double RunDuration
        {
            get
            {
                // When both times are present, the duration is recomputed and cached in seconds
                // rounded to two places. For example, 10:00:00 to 10:01:30.456 gives 90.46, and an
                // end before the start gives a negative value. If either time is null, the last
                // computed or assigned value is returned.
                if (EndTime.HasValue && StartTime.HasValue)
                {
                    var timeDiff = EndTime.Value - StartTime.Value;
                    _runDuration = Math.Round(timeDiff.TotalSeconds, 2);
                }
                return _runDuration;
            }
            // A value assigned here is overwritten on the next read whenever both times are
            // present.
            set { _runDuration = value;OnPropertyChanged(() => RunDuration);}
        }

        public ITestCaseModel RunTestCaseModel
        {
            get
            {
                return _runTestCaseModel;
            }
            set
            {
                _runTestCaseModel = value;
            }
        }

        public ObservableCollection<IFunctionalTask> RunTasksCollection
        {
            get
            {
                // The collection is created on first read, so callers can add tasks without a null
                // check. Only replacing the whole collection calls OnPropertyChanged.
                if (_runTasksCollection == null)
                {
                    _runTasksCollection = new ObservableCollection<IFunctionalTask>();
                }
                return _runTasksCollection;
            }
            set
            {
                _runTasksCollection = value;
                OnPropertyChanged(() => RunTasksCollection);
            }
        }        

        public void Run()
        {
        }
    }

    /// <summary>
    /// An observable list of runs whose constructors and Add overload copy items one at a time, in
    /// the order the source yields them.
    /// </summary>
    public class FunctionalTestCaseRunModelCollection : ObservableCollection<FunctionalTestCaseRunModel>
    {
        public FunctionalTestCaseRunModelCollection() : base()
        {

        }

        public FunctionalTestCaseRunModelCollection(IOrderedEnumerable<FunctionalTestCaseRunModel> orderedEnumerable)
        {
            foreach (FunctionalTestCaseRunModel child in orderedEnumerable)
            {
                this.Add(child);
            }
        }

        public FunctionalTestCaseRunModelCollection(IEnumerable<FunctionalTestCaseRunModel> collection)
        {
            foreach (FunctionalTestCaseRunModel child in collection)
            {
                this.Add(child);
            }
        }

        /// <summary>
        /// Appends every run of another collection. The inner Add call binds to the single-item
        /// Add, not to this overload.
        /// </summary>
        public void Add(FunctionalTestCaseRunModelCollection collection)
        {
            foreach (FunctionalTestCaseRunModel child in collection)
            {
                this.Add(child);
            }
        }
    }
}
