using System;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// When a step of a measured run (loading the view, applying filters or parameters, taking
    /// the snapshot) started and ended, and how many seconds it took.
    /// </summary>
    public class TimeLineModel
    {
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public double Duration { get; set; }
    }
}
