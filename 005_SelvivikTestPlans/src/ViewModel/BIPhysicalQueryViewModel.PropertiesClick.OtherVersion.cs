/*
 * Handles a click on the Properties entry. On a client that is not busy, it creates and opens the
 * test plan on a worker thread, saves the plan's settings, and on the step with Id 1 also saves
 * its groups. It then announces a "Properties" menu selection that carries the plan.
 * From_properties is true only from just before that announcement until the method ends, and the
 * finally block clears it on every path, including after an exception.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Exceptions;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Lib;
using Selvivik.Lib.Helpers;
using Selvivik.TestPlans.Data;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Selvivik.CommonControls.Model.PhysicalQuery;
using Telerik.Windows.Data;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        #region PropertiesDialog
        private async void Properties_OnMouseLeftButtonDownAsync()
        {
            try
            {
                // A server instance opens no dialogs, so the click does nothing there.
                if (GlobalSharedData.Instance.IsServer)
                    return;

                // A click while another operation is busy closes the open child windows instead of
                // starting a second create-and-save.
                if (this.Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                        ApplicationDispatcher.Instance.Dispatch(() => Helpers.DestroyAllChildWindows());
                    return;
                }

                // CreateAndOpenTestPlan runs off the UI thread, and the saves below wait for it to
                // finish first.
                await Task.Run(() => this.CreateAndOpenTestPlan());
                await this.SaveTestPlanSettings();

                if (this.SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer) await this.SaveTestPlanGroups();

                this.From_properties = true;

                EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Properties", Data = this.TestPlan });
            }
            catch (Exception ex)
            {
                // As an async void handler it has no caller to pass failures to, so exceptions are
                // logged and swallowed here.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.From_properties = false;
            }
        }
        #endregion
    }
}
