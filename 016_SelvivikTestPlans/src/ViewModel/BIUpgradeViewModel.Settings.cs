/*
 * Gives the partial BIUpgradeViewModel class a public, settable UpgradeSettings property.
 */
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns it.
        /// </summary>
        public UpgradeSettings Settings { get; set; }
       
    }
}
