using System.Data;
using System.IO;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>
    /// The results of one test case's run, shown in the run results window of the data-compare
    /// plan.
    /// </summary>
    public class RunResultsViewModel : SelvivikViewModelBase
    {
        public RunResultsViewModel(DataCompareRunModel runModel, TestPlan testPlan)
        {
            SelectedRun_Model = runModel;
            TestPlan = testPlan;
        }

        /// <summary>
        /// The run whose comparison queries and results are shown.
        /// </summary>
        public DataCompareRunModel SelectedRun_Model { get; private set; }

        /// <summary>
        /// The plan the run belongs to.
        /// </summary>
        public TestPlan TestPlan { get; private set; }

        /// <summary>
        /// The rows the run kept (as it stored them) that differ, match, or stand only in the source
        /// or only in the target; null when it kept none.
        /// </summary>
        public DataView Differences => Rows(SelectedRun_Model.KEY_DATA_DIFF_Data);

        public DataView Matched => Rows(SelectedRun_Model.MATCHED_VAL_Data);

        public DataView OnlyInSource => Rows(SelectedRun_Model.ONLY_IN_SRC_Data);

        public DataView OnlyInTarget => Rows(SelectedRun_Model.ONLY_IN_TGT_Data);

        private static DataView Rows(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            DataSet rows = new DataSet();
            rows.ReadXml(new StringReader(xml));
            return rows.Tables.Count > 0 ? rows.Tables[0].DefaultView : null;
        }
    }
}
