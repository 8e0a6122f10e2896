namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// The release and environment names predefined for a BI connection, written onto the
    /// connection when a run's results are saved.
    /// </summary>
    public class BIModelPredefinedTags
    {
        public string Release { get; set; }

        public string Environment_Name { get; set; }
    }
}
