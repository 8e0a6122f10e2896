using System;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Performance
{
    public partial class PerformanceRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// When the run's log-in to the BI server began and ended (stored as the benchmark times).
        /// </summary>
        public DateTime? LoginstartTime { get { return _LoginstartTime; } set { _LoginstartTime = value; OnPropertyChanged(() => LoginstartTime); } }
        public DateTime? LoginEndTime { get { return _LoginendTime; } set { _LoginendTime = value; OnPropertyChanged(() => LoginEndTime); } }

        /// <summary>
        /// Seconds this run took more than the page's run before it (negative when faster).
        /// </summary>
        public double RunDuration_Last { get { return _runDuration_Last; } set { _runDuration_Last = value; OnPropertyChanged(() => RunDuration_Last); } }
    }
}
