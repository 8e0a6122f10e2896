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
        /// Set on a row loaded as a dashboard's run; the plan's statistics count only these rows.
        /// </summary>
        public bool Is_dashboard { get; set; }

        /// <summary>
        /// The BI user the dashboard was requested as (the statistics' users).
        /// </summary>
        public string Requested_by { get; set; }

        /// <summary>
        /// The dashboard (page) the run requested.
        /// </summary>
        public string Connection_B { get; set; }

        /// <summary>
        /// The user of the connection the dashboard ran on.
        /// </summary>
        public string Connection { get; set; }

        /// <summary>
        /// The display text of the run's status.
        /// </summary>
        public string DisplayName
        {
            get { return RunStatus.Description(); }
        }
    }
}
