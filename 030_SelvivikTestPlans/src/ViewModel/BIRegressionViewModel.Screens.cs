using System.Linq;
using System.Threading.Tasks;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel
    {
        /// <summary>
        /// Credentials of a plan kept on the cloud; null while none were loaded, and the
        /// screens open without a check then.
        /// </summary>
        private CloudCredential cred;

        /// <summary>
        /// Lets a screen open with earlier credentials that failed validation.
        /// </summary>
        private bool old_cred_flag;

        /// <summary>
        /// This version keeps plans in the repository only and has no cloud store, so there is
        /// nothing to load and cred stays as it is.
        /// </summary>
        private Task Load_From_Cloud_Action()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes the current status of every run item to its run row.
        /// </summary>
        private void UpdateStatus()
        {
            foreach (var runResult in DashboardsRunResultCollection.ToList())
                DBHelper.UpdateTestCaseRun(runResult, BIModel, TestPlan);
        }
    }

    /// <summary>
    /// Credentials loaded for a cloud plan, with the result of their validation.
    /// </summary>
    public class CloudCredential
    {
        public bool IsValidated { get; set; }
    }

    /// <summary>
    /// Which plan screen an event carries or selects.
    /// </summary>
    public enum BIEntityTag
    {
        HomePanel,
        RunControl,
        RunHistoryControl,
        StatisticsControl
    }
}
