using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Entities;
using System.ComponentModel.Composition;
using Selvivik.Common.Command;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Common.Events;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model.Functional;
using System.Data;
using System.Runtime.CompilerServices;
using Selvivik.Common.Behaviors;
namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    public partial class TestCasesViewModel : SelvivikViewModelBase, IViewModel
    {

        #region Event Handlers

        private async void Next_PreviewMouseDown(object item,CommonEventArgs e)
        {
            // While a load is in progress on a client, this alerts and returns before the try, so
            // the finally below never runs and the busy indicator stays as the running operation
            // set it. Server instances skip this check entirely.
            if (this.BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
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
                // Every exit from this try, including the early returns, passes through the
                // finally, which always clears the busy indicator and cursor.
                this.BusyModel.SetBusyIndicator(true, "Navigating ...");
                CommonEventArgs args = new CommonEventArgs();
                args.Data = this.TestPlan;
                args.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, args);

                if (true)
                {
                    // The sender is compared as a value; anything other than "Next" or "Back" only
                    // toggles the busy state.
                    if (item.Equals("Next"))
                    {
                        // An empty collection shows the same message as the busy case above and
                        // does not navigate.
                        if (TestCaseCollection.Count == 0)
                        {
                            if (!GlobalSharedData.Instance.IsServer)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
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
                                    });
                            }
                            return;
                        }

                        // Navigation requires at least one case whose IsSuccess is still null. If
                        // every case already has a result, this alerts and logs on a client; on a
                        // server it returns silently.
                        if (TestCaseCollection.Where(x => !x.IsSuccess.HasValue).Count() == 0)
                        {
                            if (!GlobalSharedData.Instance.IsServer)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock()
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                }));
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                                // The finally block clears the busy state again, so it is cleared
                                // twice on this path.
                                this.BusyModel.SetBusyIndicator(false);
                                CommonEventArgs targs = new CommonEventArgs();
                                targs.Data = this.TestPlan;
                                targs.IsBusy = false;
                                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, targs);
                                return;
                            }
                            return;
                        }


                        // The destination step reads IsBack and the test cases from these
                        // parameters, so they are set before the step is published.
                        this.CurrentStep.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.IsBack, false);
                        this.CurrentStep.NavigateToName = "Run";
                        this.CurrentStep.Parameters.SetParameterValue(ConstantNames.FT_TestCases, TestCaseCollection);
                        EventAggManager.Publish(this.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                        await Task.Run(async () =>
                        {

                        });
                    }
                    else
                    {
                        if (item.Equals("Back"))
                        {
                            // IsBack is set to true so the start step knows it was reached by
                            // going back. The test cases are not passed on this path.
                            this.CurrentStep.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.IsBack, true);
                            this.CurrentStep.NavigateToName = "Start";
                            EventAggManager.Publish(this.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
                CommonEventArgs args = new CommonEventArgs();
                args.Data = this.TestPlan;
                args.IsBusy = false;
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, args);
            }
        }

        #endregion
    }
}
