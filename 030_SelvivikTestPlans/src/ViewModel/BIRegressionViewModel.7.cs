using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Dashboard;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Microsoft.Win32;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        #region Save

        #endregion Save

        #region LoadData

        private async Task LoadData(CommonEventArgs arg)
        {
            IsNext = true;
            try
            {
                // The step is marked as not initialized before any checks, so a failed check still
                // leaves it to be reloaded next time.
                SelectedProgressItem.Isinitialized = false;

                if (SelectedProgressItem.Id == 1)
                {
                    if (!Validate())
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                            ApplicationDispatcher.Instance.Dispatch(() => ShowValidationMessage());
                        Can_navigate = false;
                        return;
                    }
                }
                else if (SelectedProgressItem.Id == 2)
                {
                    bool exit = false;
                    if (!GlobalSharedData.Instance.IsServer)
                        ApplicationDispatcher.Instance.Dispatch(() => exit = !ValidateDashboardSelection());

                    if (exit)
                    {
                        // IsNext is cleared on this exit, but a failed check on step 1 returns
                        // with IsNext still true.
                        IsNext = false;
                        Can_navigate = false;
                        return;
                    }

                    if (!GlobalSharedData.Instance.IsServer)
                        await SaveDashboardCollection(DashboardCollection.ToList());
                }

                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                {
                    await SaveTestPlanGroups();
                }

                // IsDirty is read before SetColumnToHide and the reload, so the reload sees the
                // flag as it stood when the step was entered.
                bool useExisting = SelectedProgressItem.IsDirty;
                SetColumnToHide();
                await LoadData(useExisting);
                Settings.LoadSettings(TestPlan.Settings);
                IsNext = false;
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }



        #endregion LoadData
    }
}
