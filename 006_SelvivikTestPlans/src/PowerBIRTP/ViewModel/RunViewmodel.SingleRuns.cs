/*
 * Starts a single Power BI run for a workspace or a distribution list: each entry point points
 * TestPlanRunModelCollection at RunModelCollection, logs a start message, hands the run model to
 * CreatePbiRunData and then raises change notifications.
 */
#region References

using System.Windows;

using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Selvivik.Lib;

#endregion

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        public void CreateSinglePbiWorkspaceRun(PBITestCaseBaseRunModel runModel)
        {

            TestPlanRunModelCollection = RunModelCollection;
            message("Start PBI Test Plan Workspace run.");
            CreatePbiRunData(runModel);

            OnPropertyChanged(() => runModel);
            OnPropertyChanged(() => RunModelCollection);
        }

        /// <summary>
        /// Same steps as CreateSinglePbiWorkspaceRun; only the logged start message differs.
        /// </summary>
        public void CreateSinglePbiDistributionListRun(PBITestCaseBaseRunModel runModel)
        {
            TestPlanRunModelCollection = RunModelCollection;
            message("Start PBI Distribution list run.");
            CreatePbiRunData(runModel);

            OnPropertyChanged(() => runModel);
            // Raised only after CreatePbiRunData returns, so bindings on RunModelCollection
            // refresh once the run data has been built.
            OnPropertyChanged(() => RunModelCollection);
        }


    }
}
