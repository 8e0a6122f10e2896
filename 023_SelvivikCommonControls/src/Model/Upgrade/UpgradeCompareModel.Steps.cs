using System.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeCompareModel
    {
        /// <summary>
        /// The browser steps for this view on the given connection, built as a run of this view
        /// builds them with this view's settings.
        /// </summary>
        private DataTable GetSeleniumStepsForRun(BIModel model)
        {
            return new UpgradeRunModel { Model = this, Settings = Settings }.GetSeleniumStepsForRun(model);
        }
    }
}
