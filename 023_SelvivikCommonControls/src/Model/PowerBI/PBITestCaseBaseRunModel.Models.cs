namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel
    {
        /// <summary>
        /// Whether the case's stored run data has been loaded for the run history: None until the
        /// load starts, Running during it, Pass once it ends.
        /// </summary>
        public PBIEStatus DataLoadStatus { get; set; }
    }
}
