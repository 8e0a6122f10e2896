/*
 * Handles three user actions on a Power BI report page of a test plan: capturing a benchmark,
 * opening reports from a search window, and adding a report that was double-clicked. The two
 * button handlers follow one sequence. They show the busy indicator, raise a busy-cursor event for
 * this test plan, await CheckConnections on BIModel and stop if it returns false, show a modal
 * window, then pass each chosen report model to AddReportsToPage with true. The double-click
 * handler instead checks the event's name, text and mapping, saves the test plan data, and calls
 * AddReportsToPage with false.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Views;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Any exception in the sequence falls to the empty catch, and the finally block then turns
        /// off the busy indicator and raises a not-busy cursor event, so the page is not left busy.
        /// </summary>
        private async void btnCaptureBenchmark_Click(object sender, CommonEventArgs e)
        {
            
            try
            {
                BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = true });
                // When the check yields false, the return still runs the finally block, so the
                // busy state is reset without opening any window.
                var isChecked = await this.CheckConnections(BIModel);
                if (!isChecked)
                {
                    return;
                }
                BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = true });
                // The dialog receives the shared BIModel, this test plan, an empty string and the
                // user's roles from Settings.
                PowerBI_Capture_Benchmark _window = new PowerBI_Capture_Benchmark(BIModel, this.TestPlan, string.Empty, this.Settings.UserandRoles);
                _window.Owner = Application.Current.MainWindow;
                // ShowDialog blocks until the window closes, so the busy indicator set after it
                // covers only the report-adding phase.
                _window.ShowDialog();
                BusyModel.SetBusyIndicator(true, "Loading...");
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = true });
                // Reports are read from the window only when its ReportsSave flag is set.
                // Otherwise closing the window adds nothing.
                if (_window.ReportsSave)
                {
                    var workspaces = _window.GetSelectedReports();
                    // Each selected report is awaited in turn, so reports are added to the page
                    // one after another in the order the window returns them.
                    if (workspaces.Count() > 0)
                    {
                        foreach (var modal in workspaces)
                        {
                            await AddReportsToPage(modal, true);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = false });
            }
        }
        private async void btnOpenWorkspace_Click(object sender, CommonEventArgs e)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = true });
                var isChecked = await this.CheckConnections(BIModel);
                if (!isChecked)
                {
                    return;
                }
                BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = true });
                // Hosts the search control in a fixed 750 by 500 window that is centred on the
                // main window and cannot be resized.
                RadWindow _window = new RadWindow();
                _window.Header = "Power BI Search";
                _window.Height = 500;
                _window.Width = 750;
                _window.Owner = Application.Current.MainWindow;
                _window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _window.ResizeMode = ResizeMode.NoResize;
                _window.VerticalAlignment = VerticalAlignment.Top;           
                PowerBi_Search powerBI = new PowerBi_Search(TPType.PowerBIReport, BIModel, string.Empty, this.Settings.UserandRoles);
                _window.Content = powerBI;
                _window.ShowDialog();
                BusyModel.SetBusyIndicator(true, "Loading...");
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = true });
                // Selected_List is read after the dialog closes. If it is empty, whether the user
                // cancelled or picked nothing, the alert for message code 0xBIV027 is shown
                // instead.
                if (powerBI.Selected_List.Count() > 0)
                {
                    foreach (var modal in powerBI.Selected_List)
                    {
                        await this.AddReportsToPage(modal,true);
                    }
                }
                else
                {
                    // The alert is queued through the application dispatcher, and the finally
                    // block still resets the busy state.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = false });
            }
        }
       
        /// <summary>
        /// Only double-click events whose Name matches this test plan's name, ignoring case, are
        /// acted on, so other pages receiving the same event ignore it.
        /// </summary>
        public async void OnDoubleClickedEvent(object sender, CommonEventArgs e)
        {
            if (e.TypeId == EventArgType.DoubleClick)
            {
                if (!string.IsNullOrEmpty(e.Name))
                {
                    if (this.TestPlan.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Events whose FindText is exactly "Run" are skipped here and change
                        // nothing.
                        if (e.FindText!="Run")
                        {
                                // Data must hold a BIModel for this cast to succeed.
                                var model = (BIModel)e.Data;
                                // The report is added only when its Mapping is not unequal to the
                                // page's BIModel.Mapping under the != operator. A mismatch only
                                // shows the wrong-mapping alert.
                                if (BIModel.Mapping!= model.Mapping)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content = new TextBlock
                                            {
                                                MaxWidth = 350,
                                                TextWrapping = TextWrapping.Wrap,
                                                Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(Convert.ToString(ErrorMessageCode.UvBiWrongMapping))
                                            },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                    });
                                }
                                else
                                {
                                    
                                    // Task_Canceller is replaced with a fresh
                                    // CancellationTokenSource before the save and the add run.
                                    this.Task_Canceller = new CancellationTokenSource();
                                    // The test plan data is saved before the report is added. The
                                    // add then passes false, unlike the true the button handlers
                                    // pass.
                                    await this.SaveTestPlanData();
                                    await AddReportsToPage(model, false);
                                }
                          
                        }
                    }
                }
            }
            else
            {
                // Any event that is not a double-click turns off the busy indicator and raises a
                // not-busy cursor event for this test plan. The double-click path itself does not
                // reset them.
                this.BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = false });
            }
        }
    }
}
