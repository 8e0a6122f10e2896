namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeCompareModel
    {
        /// <summary>
        /// True for a pair added from the reports browser, whose first runs are followed closely.
        /// </summary>
        public bool IsDebugMode { get; set; }
    }
}
