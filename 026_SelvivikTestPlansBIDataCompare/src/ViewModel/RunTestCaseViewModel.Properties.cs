using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunTestCaseViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// True when the users' sessions on the BI server are open (logging in where needed).
        /// </summary>
        public async Task<bool> CheckConnectionSession(BISoftware biConnectionType, List<BIModel> connectionUsers)
        {
            return await BIOperationsManager.Instance.CheckConnectionSession(biConnectionType, connectionUsers, Settings.TimeOut);
        }
    }
}
