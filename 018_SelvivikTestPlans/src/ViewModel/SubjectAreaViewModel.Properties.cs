namespace Selvivik.TestPlans.ViewModel
{
    public partial class SubjectAreaViewModel
    {
        /// <summary>
        /// Set for one pass of LoadSavedTestCases: the restored actual table's column images are
        /// then redrawn; the pass clears it.
        /// </summary>
        public bool IsTest { get; set; }
    }
}
