/*
 * Handles the Back and Next command of the run step. Back flags IsBack and targets Subject Areas,
 * and Next targets Results. The schedule data is then loaded off the UI thread and the current
 * step is published on the application event aggregator. The busy indicator and the busy-cursor
 * event are set first and cleared in finally, so a failure still leaves them reset.
 */
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model;
using System.Windows.Controls;
using System.Windows;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        async void ExecuteNext(object item)
        {
            // While busy, the client refuses the call with an alert; on the server this guard is
            // skipped and the call goes on.
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock()
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }



            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                TestPlan data = Test_Plan;
                var arg = new CommonEventArgs
                {
                    Data = Test_Plan,
                    IsBusy = true
                };

                EventsHandler.RaiseOnBusyCursorChanged(data, arg);

                // A null item or any other string leaves NavigateToName unchanged, yet the
                // schedule is still loaded and the step is still published.
                if (item != null)
                {
                    if (item.ToString().Equals("Back"))
                    {
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, true);
                        CurrentStep.NavigateToName = "Subject Areas";
                    }
                    else if (item.ToString().Equals("Next"))
                    {
                        CurrentStep.NavigateToName = "Results";
                    }
                }

                // Publishing waits for this load, so the step goes out only after LoadScheduleData
                // has finished; if the load throws, nothing is published.
                await Task.Run(LoadScheduleData);

                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);

            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
            }


        }

    }
}
