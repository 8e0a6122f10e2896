/*
 * Handles three user actions for the stress test plan view: starting a run, importing items picked
 * in a Tableau search, and saving settings before moving to the properties page. Run and save both
 * stop while the shared busy indicator is set; they show an alert on a client and return without
 * one on the server. The Tableau import moves the busy indicator through a connection check, a
 * modal dialog, item loading, display and saving, and its finally block always clears it. Saving
 * sets From_properties only around the navigation event it raises.
 */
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


        /// <summary>
        /// Nothing in this handler is awaited, so it runs synchronously, and any exception is
        /// logged rather than passed back to the caller.
        /// </summary>
        private async void OnMenuSelectionRun(object sender, CommonEventArgs e)
        {
            try
            {
                if(Is_BusyModel.IsBusy)
                {
                    // On the server no dialog is shown and the request is dropped without notice.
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
                // The run request is forwarded as a menu-selection event tagged "Run", with the
                // current TestPlan as its data.
                Selvivik.Common.Events.EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs { Tag = "Run", Data = this.TestPlan });
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }

        }

        #region Commands
        /// <summary>
        /// An exception anywhere ends the import without logging, but the finally block still
        /// clears the busy indicator.
        /// </summary>
        internal async void Search_Tableau()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // When the connection check fails, the only visible effect is the busy indicator
                // being cleared.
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
                    // ShowDialog blocks until the user closes the window, so Selected_List is read
                    // only after the selection is finished.
                    win.ShowDialog();
                    Is_BusyModel.SetBusyIndicator(true, "Loading...");

                    var collection = new StressModelCollection();
                    // With no selections the collection stays empty, which leads to the alert
                    // below.
                    if (tableauSearch.Selected_List.Count() > 0)
                    {
                        
                        foreach (var item in tableauSearch.Selected_List)
                        {
                            // Each item is loaded on the thread pool and awaited before the next
                            // starts, so the results are added one at a time in selection order.
                            var list = await Task.Run(() => UpdateCollection(item));
                            collection.Add(list);
                        }
                    }
                    Logger4Net.Write(LogLevel.Info, $"Found : {collection.Count} pages");

                    // The alert and the collection update run through the dispatcher; an empty
                    // collection is still appended after the alert is shown.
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
                            StressDataCollection.Add(collection);
                            this.OnPropertyChanged(() => StressDataCollection);
                        }
                    );
                    // Verification runs only when AutoBenchmarkOrVerify is set, and it finishes
                    // before the save starts.
                    if (Selvivik.Data.TreeModelData.Instance.AutoBenchmarkOrVerify)
                        await Verify(collection.ToList(), false);
                    // The save is given a ToList snapshot of the collection and runs on the thread
                    // pool.
                    await Task.Run(() => SaveDashboardCollection(collection.ToList()));
                }
            }
            catch(Exception)
            {
                
            }
            finally
            {
                // This runs whether items were found, none were found, the connection failed or an
                // exception was thrown.
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
            }
        }

        public async void SaveNavigate()
        {
            try
            {
                // On the server, saving and navigating does nothing at all.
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

                // Settings are saved and navigation happens only after CheckConnections returns
                // true; otherwise the method ends quietly.
                if (await Task.Run(() => CheckConnections()))
                {
                    await this.SaveRunSettings();
                    // Test plan groups are saved only when the selected progress item has Id 1 and
                    // the code is not running on the server.
                    if (SelectedProgressItem.Id == 1)
                    {
                        if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
                            await this.SaveTestPlanGroups();
                    }
                    // From_properties is true only while the Properties event is raised, because
                    // the finally block resets it even when saving throws.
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
                this.From_properties = false;
            }
        }

        #endregion
    }
}
