using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Stores a new page as a test case of the plan in the repository. The page then carries
        /// the test-case id the repository gave it as its Id; null when the insert failed.
        /// </summary>
        private DataCompareModel AddTestCase(DataCompareModel model)
        {
            SavePagesForModel(model);
            if (model.Is_New)
            {
                return null;
            }
            model.Id = model.TestCaseId;
            return model;
        }

        /// <summary>
        /// Updates a saved page's test case in the repository; false for a page that has no
        /// test-case id there.
        /// </summary>
        private bool EditTestCase(DataCompareModel model)
        {
            SavePagesForModel(model);
            return model.TestCaseId > 0;
        }
    }
}
