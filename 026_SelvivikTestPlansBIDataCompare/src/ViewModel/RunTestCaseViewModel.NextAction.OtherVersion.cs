/*
 * Handles Back and Next out of the test-run step. While a run is busy on a client, it shows an
 * alert and stops. Otherwise it marks the plan busy, stores the current settings and the direction
 * in the step's parameters, and chooses the step that Back returns to. It then runs the test case
 * on a worker thread and publishes the step so the screen moves. The finally block clears the busy
 * state that was set before the work, whether or not the run throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunTestCaseViewModel : SchedulerViewModelBase, IViewModel
    {
        private async void NextActionExecuted(object item)
        {
            // Only a client is stopped here. On the server the check is skipped, and navigation
            // goes ahead even while busy.
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                TextBlock textBlock = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                };
                RadWindow.Alert(new DialogParameters()
                {
                    Content = textBlock,
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                var tpl = Test_Plan;
                CommonEventArgs commonEventArgs = new CommonEventArgs()
                {
                    Data = Test_Plan,
                    IsBusy = true
                };
                // Listeners get IsBusy true for this plan here. The finally block raises the
                // matching false, so the two always pair.
                EventsHandler.RaiseOnBusyCursorChanged(tpl, commonEventArgs);
                if (item != null)
                {
                    // The settings are serialised into the plan before the plan goes into the
                    // parameters, so the next step reads the current settings.
                    Test_Plan.Settings = Settings.ToString();
                    CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);

                    var itemval = item.ToString();
                    if (itemval.Equals("Back"))
                    {
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.IsBack, true);
                        // Back picks a step by the test case's kind. The DATA format goes to
                        // MAPPING, query pairs to QUERY, report-and-dataset pairs to DATASET, and
                        // any other compare to REPORT B. A null DefaultFormat throws here and ends
                        // in the catch, with no navigation.
                        if(this.DataCompare_Model.DefaultFormat.ToUpper() == "DATA")
                        {
                            CurrentStep_Mapping.NavigateToName = "MAPPING";
                        }
                        else if(this.TestPlan_Details.Compare_Type == DataCompareTypes.QUERY_PAIRS)
                        {
                            CurrentStep_Mapping.NavigateToName = "QUERY";
                        }
                        else
                        {
                            if (this.DataCompare_Model.TC_Type == DataCompareTypes.REPORT_AND_DATASET_PAIRS)
                                CurrentStep_Mapping.NavigateToName = "DATASET";
                            else
                                CurrentStep_Mapping.NavigateToName = "REPORT B";
                        }
                    }
                    else if (itemval.Equals("Next"))
                    {
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.IsBack, false);
                    }
                }
                // The logger and the run go to the thread pool so the UI thread stays free. The
                // publish below waits until the run has finished.
                await Task.Run(async delegate
                {
                    LoadRunLogger();
                    await Run().ConfigureAwait(false);
                });

                // Publishing the step moves the screen. It is reached only when the run throws
                // nothing, and then this view model drops its state.
                EventAggManager.Publish(CurrentStep_Mapping, ApplicationEventAggregator.Instance.EventAggregator);
                Uninitialize();
                UnInitializeData();
            }
            catch (Exception ExceptionStatement)
            {
                // Nothing awaits an async void method, so every exception has to be caught and
                // logged here.
                Logger4Net.WriteException(ExceptionStatement);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                CommonEventArgs commonEventArgs = new CommonEventArgs()
                {
                    Data = Test_Plan,
                    IsBusy = false
                };
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, commonEventArgs);
            }
        }
    }
}
