/*
 * Holds the bindable state of the Power BI run view model. Most public setters store their value
 * and raise a change notification, and several getters create a default instance on first read, so
 * callers never see null there. Cancellation for a run goes through a shared
 * CancellationTokenSource, which VerifyCancellationToken checks without creating one. User keys
 * move between a concurrent queue and an in-use list, while StartTimer and StopTimer drive the two
 * timers together.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Starts true, so IsRunEnable reports true until a setter changes it.
        /// </summary>
        private bool _isRunEnable = true;
        /// <summary>
        /// Holds the line chart points; the Telerik collection type lets CheckDataCount suspend
        /// notifications while it trims old points in bulk.
        /// </summary>
        private Telerik.Windows.Data.RadObservableCollection<LineChartModel> _lineChartCollection;
        private BarChartModelCollection _barChartCollection;
        private string _VisualwithDataText;
        private string _VisualwithoutDataText;

        /// <summary>Measures the run in progress; stopped when the run ends or is stopped.</summary>
        private readonly System.Diagnostics.Stopwatch _stopWatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// Keys free for the next simulated user; a key moves to _inUseKeys while its user runs.
        /// </summary>
        private ConcurrentQueue<string> _availableKeys = new ConcurrentQueue<string>();
        private List<string> _inUseKeys = new List<string>();

        /// <summary>
        /// The results of the users of the stress run in progress, aggregated when it ends.
        /// </summary>
        private PBITestRunResultCollection resultsCollection = new PBITestRunResultCollection();

        public IsBusyModel BusyModel
        {
            get
            {
                // Because of this lazy creation here and in the getters below, a read never
                // returns null. Setting null only makes the next read build a fresh default
                // instance, and that read raises no notification.
                if (_busyModel == null)
                {
                    _busyModel = new IsBusyModel();
                }
                return _busyModel;
            }
            set
            {
                _busyModel = value;
                // The notification follows the assignment, so listeners that read BusyModel in
                // response see the new instance.
                OnPropertyChanged(() => BusyModel);
            }
        }

        /// <summary>
        /// Created on first read; a run that starts after a cancellation sets a new one.
        /// </summary>
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                // A read after the source was set to null creates a new, uncancelled source, so a
                // cancellation requested on the old source is no longer seen through this
                // property.
                if (_Task_Canceller == null)
                {
                    _Task_Canceller = new CancellationTokenSource();
                }
                return _Task_Canceller;
            }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        public TestPlan TestPlan
        {
            get { return _testPlan; }
            set
            {
                _testPlan = value;
                OnPropertyChanged(() => TestPlan);
            }
        }

        public BIModel BIModel
        {
            get { return _bIModel; }
            set
            {
                _bIModel = value;
                OnPropertyChanged(() => BIModel);
            }
        }

        public bool IsStopEnable
        {
            get { return _isStopEnable; }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged(() => IsStopEnable);
            }
        }

        public bool IsRunEnable
        {
            get { return _isRunEnable; }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged(() => IsRunEnable);
            }
        }

        public PBITestCaseRunModelCollection RunModelCollection
        {
            get
            {
                if (_runModelCollection == null)
                {
                    _runModelCollection = new PBITestCaseRunModelCollection();
                }
                return _runModelCollection;
            }
            set
            {
                _runModelCollection = value;
                OnPropertyChanged(() => RunModelCollection);
            }
        }

        public PBISettings Settings
        {
            get
            {
                // Because of this default, UpdateRunDataToDB and GenerateRunDataFromPlan work with
                // a PBISettings holding default values when nothing has been assigned, rather than
                // failing on null.
                if (_settings == null)
                {
                    _settings = new PBISettings();
                }
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        public PBITestCaseBaseRunModel PBI_selected
        {
            get { return _PBI_selected; }
            set
            {
                _PBI_selected = value;
                OnPropertyChanged(() => PBI_selected);
            }
        }

        /// <summary>
        /// Number of simulated users logged in and running at this moment.
        /// </summary>
        public int usersRunning
        {
            get { return _usersRunning; }
            set
            {
                // The notification is raised on every set, even when the count is unchanged.
                _usersRunning = value;
                OnPropertyChanged(() => usersRunning);
            }
        }

        public PBITestRunResultCollection RunData
        {
            get
            {
                if (_runData == null)
                {
                    _runData = new PBITestRunResultCollection();
                }
                return _runData;
            }
            set
            {
                _runData = value;
                OnPropertyChanged(() => RunData);
            }
        }

        public PBITestCaseBaseCollection WorkspaceCollection
        {
            get { return _WorkspaceCollection; }
            set
            {
                _WorkspaceCollection = value;
                OnPropertyChanged(() => WorkspaceCollection);
            }
        }

        public int TabSelectedIndex
        {
            get { return _TabSelectedIndex; }
            set
            {
                _TabSelectedIndex = value;
                OnPropertyChanged(() => TabSelectedIndex);
            }
        }

        /// <summary>
        /// Callers raise the change notification themselves after setting it.
        /// </summary>
        public string Report_Run_Message { get; set; }

        /// <summary>
        /// True once the current run's cancellation source has been cancelled; false while no
        /// source exists.
        /// </summary>
        private bool VerifyCancellationToken()
        {
            // Reading the field rather than Task_Canceller keeps this check from creating a
            // source; before any run has read the property, for example, it returns false.
            return _Task_Canceller != null && _Task_Canceller.IsCancellationRequested;
        }

        /// <summary>Starts the save and refresh timers that LoadData created.</summary>
        private void StartTimer()
        {
            // Both timers must already be assigned; the save timer starts before the refresh
            // timer.
            timer.Start();
            refreshtimer.Start();
        }

        private void StopTimer()
        {
            // Only stops the timers and keeps both objects, so a later StartTimer can run them
            // again.
            timer.Stop();
            refreshtimer.Stop();
        }
    }
}
