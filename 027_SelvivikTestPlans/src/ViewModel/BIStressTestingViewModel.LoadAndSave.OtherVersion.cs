/*
 * Drives the stress plan wizard's loading, saving and step navigation, with data work on worker
 * threads and UI changes sent through ApplicationDispatcher. LoadModelsAsync saves step one and,
 * only if that succeeds, reloads tree data. It then refreshes the connection list, loads reports
 * when needed and rebinds items to the current BIModel. SaveAndNavigateAsync runs the handler for
 * the selected step and raises the save event. On step two it stops navigation when no report has
 * been placed. Driver deletion and run-history loading wrap their calls and report errors in alert
 * dialogs.
 */
using Selvivik.CommonControls.Controls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.File;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Models.Chart;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Lib.Models;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Helpers;
using Selvivik.TestPlans.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using static Selvivik.CommonControls.Models.Chart.ChartModel;
using static Selvivik.Lib.Models.BulkOperations;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        private async Task LoadModelsAsync()
        {

            try
            {
                // Step one is saved on the thread pool; a false result skips all loading, and the
                // finally block still clears the indicator.
                var IsSuccess = await Task.Run( () => SaveScreenOneAction());

                if (IsSuccess)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                    // The first argument is true only for a new plan whose Id and ParentId are
                    // both 0; a null TestPlan makes it false.
                    await Task.Run(() =>  Selvivik.Data.TreeModelData.Instance.LoadTreeModelDataForTestPlans(TestPlan?.Id == 0 && TestPlan?.ParentId ==0, false));
                    // The bound connection list is assigned on the UI thread.
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        AllConnectionCollection = Selvivik.Data.TreeModelData.Instance.BIConnections;
                    });
                    // Reports are fetched only for a saved plan (Id above 0) whose list is empty,
                    // so a list that already has items is kept.
                    if (TestPlan.Id > 0 && StressDataCollection.Count <= 0) 
                    {            
                        await LoadReportsCollection();
                    }
                    foreach (var item in StressDataCollection.Where(t => t.BIModel != null))
                    {
                        // An item whose connection Id or user name differs from the current
                        // BIModel is switched to it, along with the current UserCollection.
                        if (item.BIModel.Id != BIModel.Id || item.BIModel.ActualUserName != BIModel.ActualUserName)
                        {
                            item.UserCollection = UserCollection;
                            item.BIModel = BIModel;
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
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private async Task DeleteTestPlanDriver(TestPlan tplan)
        {
            try
            {
                // The database delete runs on a worker thread; the local list is edited on the UI
                // thread afterwards. Only the first driver whose DriverConfigurationId equals
                // tplan's Id is removed. Iterating a ToList copy lets Remove run inside the loop.
                await Task.Run(() => Selvivik.TestPlans.Data.DBHelper.DeleteTestPlanDriver(TestPlan, null, tplan));

                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    #region Remove From TestPlanDriverIdsCollection
                    if (TestPlanDriverIdsCollection != null && TestPlanDriverIdsCollection.Count > 0)
                    {
                        foreach (TestPlanDriver testPlanDriver in TestPlanDriverIdsCollection.ToList())
                        {
                            if(testPlanDriver.DriverConfigurationId == tplan?.Id) {
                                TestPlanDriverIdsCollection.Remove(testPlanDriver);
                                break;
                            }
                        }
                    }
                    #endregion
                });
            }
            catch (Exception ex)
            {
                // Failures are shown to the user with the exception text; nothing is logged here.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = ex.Message.ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }
        }

        private async Task SaveAndNavigateAsync()
        {
            // IsNext starts true; only the step-two "nothing placed" path below sets it back to
            // false.
            IsNext = true;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                if (SelectedProgressItem.Id == 1)
                {
                    // If step one is not saved, the method returns before the save event fires.
                    bool isSaved = await NavigateFromStepOne();
                    if (!isSaved)
                        return;
                }
                else if (SelectedProgressItem.Id == 2)
                {
                    await NavigateFromStepTwo();
                }
                else if (SelectedProgressItem.Id == 3)
                {
                    await NavigateFromStepThree();
                }
                else if (SelectedProgressItem.Id == 4)
                {
                    await NavigateFromStepFour();
                }

                // The current BIModel is copied onto the plan before OnSave, so event handlers see
                // the active connection.
                TestPlan.BIModel = BIModel;
                EventsHandler.RaiseOnSave(this.TestPlan, new CommonEventArgs());
                // Test plan groups are saved only when leaving step one and only when not running
                // as the server.
                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                {
                    await SaveTestPlanGroups();
                }

                bool sii = SelectedProgressItem.IsDirty;

                if (SelectedProgressItem.Id == 2)
                {
                    // An empty list only raises an alert and navigation continues. A non-empty
                    // list where no item has a NodeItem shows the drop hint (client only), logs a
                    // debug message and blocks navigation.
                    if (StressDataCollection.Count == 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadAlert("Selected User has no reports to load.");
                        });
                    }
                    else if ( (from t in StressDataCollection where t.NodeItem != null select t).Count() == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadAlert(LocalizationMessageProvider.GetInstance().ReportDropHint);
                            });
                        }

                        Logger4Net.Write(LogLevel.Debug, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331")}");
                        IsNext = false;
                        return;
                    }
                    else
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                        });
                    }
                }
                else
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                    });
                }

              
            }
            catch (Exception ex)
            {
                // The alert and the log entry are both produced on the UI thread.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = ex.Message.ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);
                });
            }
            // The indicator is cleared on the UI thread after a normal finish and also after a
            // caught error.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                Is_BusyModel.SetBusyIndicator(false);
            });
        }

        private async Task LoadRunHistoryDetailsAsync()
        {

            try
            {
                // Culture settings are applied before the busy indicator is set and the selected
                // run's details are loaded.
                ConfigurationHelper.SetCultureSettings();
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(true,LocalizationMessageProvider.GetInstance().Loading);
                });
                await this.OnRunHistorySelectionChanged(SelectedRunHistory);
            }
            catch (Exception ex)
            {
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = ex.Message.ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);
                });
            }
        }
    }
}
