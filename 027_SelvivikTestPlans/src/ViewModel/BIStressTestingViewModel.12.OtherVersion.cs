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
        private async void RunColumn_OnTestPlanClicked(object o, CommonEventArgs e)
        {
            try
            {
                TestPlan plan = (TestPlan)e.Plan;
                var tab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                // Only the view model that owns the clicked plan and whose tab is selected reacts;
                // other open stress tabs receive the same event and must ignore it.
                if (plan.Id == this.TestPlan.Id && tab != null && tab.TestPlan.Name == this.TestPlan.Name)
                {
                    await Task.Run(ResetStressParameters);
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex); 
            }
        }

        private async Task RunRunCommand(object obj)
        {
            try
            {
                // Navigation happens only when the connection check passes; otherwise the busy
                // indicator is never set, and the finally block still clears it.
                if (await Task.Run(() => CheckConnections()))
                {
                    Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                    await this.NavigateFromStepFour();
                    // Panel navigation touches UI elements, so it is dispatched after the
                    // step-four navigation has finished.
                    ApplicationDispatcher.Instance.Dispatch(() => NavigateFromPanel());
                }
            }catch(Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
            
        }

        private async void OnStressParametersRequested(object o, CommonEventArgs e)
        {
            try
            {
                TestPlan plan = (TestPlan)e.Plan;
                var tab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                // Same ownership check as the run click, so a parameter request for another tab's
                // plan leaves this collection untouched.
                if (plan.Id == this.TestPlan.Id && tab != null && tab.TestPlan.Name == this.TestPlan.Name)
                {
                    int model_id = e.Id;
                    var model = StressDataCollection.Where(r => r.Id == model_id).FirstOrDefault();
                    if (model != null)
                    {
                        // Is_New stays true only while parameters are rebuilt; it is cleared
                        // afterwards only if the call returns, because an exception skips the
                        // reset.
                        model.Is_New = true;
                        await CreateParameterCollection(model);
                        model.Is_New = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        internal async void Search_Tableau()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // Nothing else happens when the connection check fails, apart from the busy
                // indicator being cleared in finally.
                if(await CheckConnections())
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    var win = new RadWindow();
                    
                    win.Header = "Tableau Search";
                    win.Height = 500;
                    win.Width = 750;
                    win.Owner = Application.Current.MainWindow;
                    win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    win.ResizeMode = ResizeMode.NoResize;
                    win.VerticalAlignment = VerticalAlignment.Top;
                    var tableauSearch = new TableauSearch(TPType.Stress, BIModel,"PDF");
                    win.Content = tableauSearch;
                    // Blocks until the search dialog closes; Selected_List is read only after this
                    // point, so a cancelled dialog simply yields no items.
                    win.ShowDialog();
                    Is_BusyModel.SetBusyIndicator(true, "Loading...");

                    var collection = new StressModelCollection();
                    if (tableauSearch.Selected_List.Count() > 0)
                    {
                        
                        foreach (var item in tableauSearch.Selected_List)
                        {
                            // Pages are fetched one selected item at a time and awaited in order,
                            // so the collection keeps the order of the selection; each fetch runs
                            // off the UI thread.
                            var list = await Task.Run(() => AddDashboardsToPage_search(item));
                            collection.Add(list);
                        }
                    }
                    Logger4Net.Write(LogLevel.Info, $"Found : {collection.Count} pages");

                    ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            if (collection.Count == 0)
                            {
                                Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                                {
                                    Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString() },
                                    Header = "Alert",
                                    Owner = System.Windows.Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
                            }
                            // Runs even when nothing was found, so adding the empty collection
                            // after the alert is harmless; the add and the change notification
                            // happen on the dispatcher because the bound collection belongs to the
                            // UI thread.
                            StressDataCollection.Add(collection);
                            this.OnPropertyChanged(() => StressDataCollection);
                        }
                    );
                    if (Selvivik.Data.TreeModelData.Instance.AutoBenchmarkOrVerify)
                        await Verify(collection.ToList(), false);
                    // Saving uses a snapshot list and runs after any verification, so the run
                    // cache receives the pages as they stand once the checks have finished.
                    await Task.Run(() => SaveDashboardCollection(collection.ToList()));
                }
            }
            catch(Exception)
            {
                
            }
            finally
            {
                // Clearing the busy indicator is dispatched because this finally block can be
                // reached after awaits on a worker context, and it runs on every exit path,
                // including a failed connection check.
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
            }
        }
    }
}
