namespace Selvivik.CommonControls.Model.DataCompare
{
    public partial class DataCompareSettings
    {
        /// <summary>The run's schedule was changed on a step and is not yet taken.</summary>
        public bool IsScheduleChanged { get; set; }

        /// <summary>
        /// Takes a schedule change: the settings are kept in the plan (their text) when the plan is saved.
        /// </summary>
        public void SaveSettings()
        {
            IsScheduleChanged = false;
        }
    }
}
