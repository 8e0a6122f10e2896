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
        /// test-case id there or whose update failed (the failure is logged by the update).
        /// </summary>
        private bool EditTestCase(DataCompareModel model)
        {
            try
            {
                SavePagesForModel(model);
            }
            catch
            {
                return false;
            }
            return model.TestCaseId > 0;
        }

        /// <summary>
        /// A new test case takes the plan's connections, and its Report B is a report for a
        /// report-to-report plan, else a query on the plan's database connection.
        /// </summary>
        private DataCompareModel WithPlanConnections(DataCompareModel model)
        {
            model.BICONN_ID_ONE = model.BICONN_ID_ONE ?? BIModel_One;
            model.BICONN_ID_TWO = BIModel_Two;
            model.DBCONN_ID_ONE = DBModel;
            model.DBCONN_ID_TWO = DBModel;
            model.TC_Type = TestPlan_Details.Compare_Type == DataCompareTypes.ReportToReport ? DataCompareTypes.Report : DataCompareTypes.Query;
            return model;
        }
    }
}
