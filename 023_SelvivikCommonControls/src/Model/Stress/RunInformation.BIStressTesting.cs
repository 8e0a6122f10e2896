namespace Selvivik.CommonControls.Model.Stress
{
    public partial class RunInformation
    {
        /// <summary>
        /// The run value read as a result: an item count for a repeat-count group, a duration for a time group.
        /// </summary>
        public StressTestResultValue StressTestResult
        {
            get { return new StressTestResultValue { ItemCount = Value, Duration = Value }; }
        }
    }

    /// <summary>
    /// One run value of a stress result, named by what the group measures.
    /// </summary>
    public class StressTestResultValue
    {
        public string ItemCount { get; set; }
        public string Duration { get; set; }
    }
}
