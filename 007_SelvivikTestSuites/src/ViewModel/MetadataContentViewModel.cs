using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestSuites.Data;
using System.Linq;

namespace Selvivik.TestSuites.ViewModel
{
    /// <summary>
    /// Step of the test suite wizard that lists the suite's metadata items to include.
    /// </summary>
    public class MetadataContentViewModel : SchedulerViewModelBase, IViewModel
    {
        private TestSuiteMetadataCollection _metadataColumns;

        public TestSuiteMetadataCollection MetadataColumns
        {
            get { if (_metadataColumns == null) _metadataColumns = new TestSuiteMetadataCollection(); return _metadataColumns; }
            set { _metadataColumns = value; OnPropertyChanged(() => MetadataColumns); }
        }

        private ProgressBarItem _currentStep;

        /// <summary>
        /// The wizard step this view shows; the host sets it with the run's shared parameters.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set { _currentStep = value; OnPropertyChanged(() => CurrentStep); }
        }

        /// <summary>
        /// Loads a saved suite's metadata content from the repository: the latest snapshot of each
        /// suite object, checked when the object is active in the suite.
        /// </summary>
        public static void LoadMetadataContent(TestSuite suite)
        {
            if (suite.Id == 0 || suite.BIModel == null)
                return;
            TestSuiteMetadataCollection loaded = DBHelper.LoadTestSuiteMetadata(suite, suite.BIModel);
            suite.Ts_Metadata_Collection = new TestSuiteMetadataCollection(loaded.GroupBy(m => m.ts_obj_Id).Select(g => g.OrderBy(m => m.ts_run_id).Last()));
            foreach (TestSuiteMetadata item in suite.Ts_Metadata_Collection)
            {
                TestSuiteObjects obj = suite.Ts_Obj_collection.FirstOrDefault(o => o.ts_obj_Id == item.ts_obj_Id);
                item.Active_flag = obj != null && obj.Active_flag;
            }
        }

        /// <summary>
        /// Shows the suite's metadata content, read when the suite was opened.
        /// </summary>
        public void OnViewModelLoaded()
        {
            TestSuite suite = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestSuite;
            if (suite != null)
                MetadataColumns = suite.Ts_Metadata_Collection;
        }

        public void RefreshModelLoaded()
        {
            OnViewModelLoaded();
        }

        public void DisposeViewModel()
        {
            base.Dispose();
        }
    }
}
