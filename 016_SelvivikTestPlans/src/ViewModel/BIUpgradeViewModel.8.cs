#region Using directives

using System;
using System.Linq;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Logger4Net = Selvivik.Common.Logging.Logger4Net;

#endregion

namespace Selvivik.TestPlans.ViewModel;

using Task = System.Threading.Tasks.Task;

public partial class BIUpgradeViewModel : SchedulerViewModelBase
{

    private async void Savecommand()
    {
        await SaveTestPlanSettings();
    }

    private async void globalsave(CommonEventArgs e)
    {
        // Savecommand is async void and is not awaited, so its save of the plan settings runs
        // alongside the awaited call below, and the settings can be saved twice.
        Savecommand();
        await SaveTestPlanSettings();

        // Plan groups are saved only when the first progress item is selected, and only on a
        // client instance, not on the server.
        if (SelectedProgressItem.Id == 1)
        {
            if (!GlobalSharedData.Instance.IsServer)
            {
                await SaveTestPlanGroups();
            }
        }
    }

}
