namespace Selvivik.CommonControls.Model.PhysicalQuery
{
    public partial class PhysicalQueryModel
    {
        /// <summary>
        /// Whether the test case was validated in memory; such cases are kept when the saved test
        /// cases are loaded again.
        /// </summary>
        public bool IsTestCaseValidated { get; set; }
    }
}
