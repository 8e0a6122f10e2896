using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Dashboard
{
    public partial class DashboardsRunModel
    {
        /// <summary>
        /// Seconds from the benchmark's start to its end, as loaded with the run.
        /// </summary>
        public double BenchmarkRunDuration { get; set; }

        /// <summary>
        /// The display text of the run's status.
        /// </summary>
        public string DisplayName
        {
            get { return RunStatus.Description(); }
        }
    }
}
