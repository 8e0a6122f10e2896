namespace Selvivik.CommonControls.Model.PhysicalQuery
{
    public partial class PhysicalQueryRunModel
    {
        /// <summary>
        /// The id of the test case this result was run from (0 without one).
        /// </summary>
        public int TestCaseId
        {
            get { return PreRunModel != null ? PreRunModel.TestCaseId : 0; }
        }
    }
}
