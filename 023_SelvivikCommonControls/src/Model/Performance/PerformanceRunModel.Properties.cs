/*
 * Holds one performance run: its ids, the page model and connection it measures, its status and
 * message, the returned result and metrics bytes, and the browser control used. Each property
 * raises a change notice when set. StartTime and EndTime also raise one for RunDuration, which is
 * worked out from the two times. PostMessage takes browser callbacks and passes a reported browser
 * on to the pool delegate under this run's UniqueId.
 */
using System;
using Selvivik.Common.Events;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Performance
{
    /// <summary>
    /// The page a performance run measures, its connection, timing, outcome and the data the
    /// server returned.
    /// </summary>
    public partial class PerformanceRunModel : SelvivikViewModelBase
    {
        public int Id { get { return _id; } set { _id = value; OnPropertyChanged(() => Id); } }
        public int TestCaseId { get { return _testCaseId; } set { _testCaseId = value; OnPropertyChanged(() => TestCaseId); } }
        public int TestplanRunId { get { return _testplanRunId; } set { _testplanRunId = value; OnPropertyChanged(() => TestplanRunId); } }
        public PerformanceModel Model { get { return _model; } set { _model = value; OnPropertyChanged(() => Model); } }
        public BIModel BIModel { get { return _bIModel; } set { _bIModel = value; OnPropertyChanged(() => BIModel); } }
        public EStatus RunStatus { get { return _runStatus; } set { _runStatus = value; OnPropertyChanged(() => RunStatus); } }
        public string Message { get { return _message; } set { _message = value; OnPropertyChanged(() => Message); } }
        public string Disposition { get { return _disposition; } set { _disposition = value; OnPropertyChanged(() => Disposition); } }
        public string Tabbootstrapsession { get { return _tabbootstrapsession; } set { _tabbootstrapsession = value; OnPropertyChanged(() => Tabbootstrapsession); } }
        public string Tabparentsheet { get { return _tabparentsheet; } set { _tabparentsheet = value; OnPropertyChanged(() => Tabparentsheet); } }
        public byte[] ResultData { get { return _resultData; } set { _resultData = value; OnPropertyChanged(() => ResultData); } }
        public byte[] MetricsData { get { return _metricsData; } set { _metricsData = value; OnPropertyChanged(() => MetricsData); } }
        public object BrowserControl { get { return _browserControl; } set { _browserControl = value; OnPropertyChanged(() => BrowserControl); } }
        /// <summary>
        /// Setting either end also notifies RunDuration, because its getter derives the value from
        /// both times.
        /// </summary>
        public DateTime? StartTime { get { return _startTime; } set { _startTime = value; OnPropertyChanged(() => StartTime); OnPropertyChanged(() => RunDuration); } }
        public DateTime? EndTime { get { return _endTime; } set { _endTime = value; OnPropertyChanged(() => EndTime); OnPropertyChanged(() => RunDuration); } }

        /// <summary>
        /// Seconds from start to end of the run (to the millisecond a stored time keeps), kept at its last value while either end is unset.
        /// </summary>
        public double RunDuration
        {
            get
            {
                // The value is recomputed and cached only when both ends are set; e.g. start
                // 10:00:00.000 and end 10:00:02.3456 give 2.3456 s, rounded to 2.346. Otherwise
                // the cached value is returned, whether it was set directly or computed last time.
                if (_startTime.HasValue && _endTime.HasValue)
                    _runDuration = Math.Round((_endTime.Value - _startTime.Value).TotalSeconds, 3);
                return _runDuration;
            }
            // A value set here is replaced on the next read once both times are set.
            set { _runDuration = value; OnPropertyChanged(() => RunDuration); }
        }

        /// <summary>
        /// Keeps the browser a run reports and hands it to the browser pool under this run's UniqueId.
        /// </summary>
        public void PostMessage(CustomDelegateArgs args)
        {
            // Only callbacks named "browser" (in any case) that carry data are handled; all others
            // are ignored.
            if (args != null && args.Data != null && "browser".Equals(args.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                BrowserControl = args.Data;
                // The pool gets the page name (empty when there is no model) as Name, UniqueId as
                // Message and "Add" as Action, tagged with this run's TestCaseId. With no
                // delegate, the browser is only kept on this run.
                if (BrowserPoolDelegate != null)
                    BrowserPoolDelegate(new CustomDelegateArgs() { Name = Model != null ? Model.PageName : string.Empty, Data = BrowserControl, Message = UniqueId, Action = "Add", Type = args.Type, Id = TestCaseId });
            }
        }
    }
}
