using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel;

public partial class BIUpgradeViewModel : SchedulerViewModelBase
{
    private async void Savecommand()
    {
        await SaveTestPlanSettings();
    }
}
