using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.TestPlans.Views;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {


        private async void OnMenuSelectionRun(object sender, CommonEventArgs e)
        {
            try
            {
                // A run is refused while the screen is busy; the alert is shown only on clients,
                // since a server has no window to own it.
                if(Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        });
                    }
                    return;
                }
                // Running is delegated to the menu handler by raising a "Run" selection for this
                // plan.
                Selvivik.Common.Events.EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs { Tag = "Run", Data = this.TestPlan });
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }

        }

        #region Commands

        public async void SaveNavigate()
        {
            try
            {
                // Saving and navigating to properties are client-only; a server returns before any
                // check.
                if (GlobalSharedData.Instance.IsServer)
                {
                    return;
                }
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        });
                    }
                    return;
                }

                if (await Task.Run(() => CheckConnections()))
                {
                    await this.SaveRunSettings();
                    // Test plan groups are saved only when the first progress step is selected.
                    if (SelectedProgressItem.Id == 1)
                    {
                        if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
                            await this.SaveTestPlanGroups();
                    }
                    this.From_properties = true;
                    EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs { Tag = "Properties", Data = this.TestPlan });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Reset on every exit, so the flag is true only while the "Properties" menu change
                // raised above is being handled.
                this.From_properties = false;
            }
        }

        #endregion
    }
}
