using Selvivik.Common;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel
    {
        private TestExecutionState _testExecutionState;

        /// <summary>
        /// Where this run stands in its plan's run: Ready until it starts.
        /// </summary>
        public TestExecutionState testExecutionState
        {
            get { return _testExecutionState; }
            set { _testExecutionState = value; OnPropertyChanged(() => testExecutionState); }
        }
    }
}
