/*
 * Handles moving forward from a wizard step in three variants that share one pattern. SaveAction
 * must pass first, then a busy indicator is shown. Next, the plan data is saved or loaded, with
 * the repository work run on the thread pool. UI updates are then dispatched: the current step is
 * marked initialized and DashboardCollection is announced as changed. In server mode (IsServer)
 * the dialogs and the group save are skipped. A finally block clears the busy indicator on every
 * exit, including early returns and exceptions. All three variants work on the same shared
 * DashboardCollection, SelectedProgressItem, IsNext and Can_navigate state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Telerik.Windows.Controls;

using Selvivik.Lib;

using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;

using Selvivik.CommonControls.Model.Dashboard;

using Selvivik.Data;

using Selvivik.Entities;


namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// Represents a class that is responsible for performing BI regression testing.
    /// This class inherits from the SchedulerViewModelBase class and implements the IDisposable interface.
    /// </summary>
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        /// <summary>
        /// Asynchronously navigates to the next step.
        /// </summary>
        protected async Task NextAsync()
        {
            try
            {
                // Nothing is saved or loaded when SaveAction fails; the finally block still clears
                // the busy indicator.
                if (SaveAction())
                {
                    Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                    await SaveTestPlanSettings();
                    // Groups are saved only on the step whose Id is 1, and never in server mode.
                    if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                    {
                        await SaveTestPlanGroups();
                    }

                    // A regression dashboard whose BI model differs from the plan's is rebound to
                    // a model from the plan's mapping. A model on the same server with the same
                    // name but a different id is preferred; if none exists, a same-server,
                    // same-name model is used. For example, with the plan on model 5 and
                    // candidates 5 and 9, model 9 is picked; if only 5 exists, model 5 is used.
                    foreach (DashboardModel collection in DashboardCollection.Where(d => d is BIRegressionModel))
                    {
                        if (collection.BIModel.Id != TestPlan.BIModel.Id)
                        {
                            var biModel = TestPlan.BIModel;

                            collection.UserCollection = TreeModelData.Instance.GetUserCollection(biModel.Mapping);

                            // Any exception from this lookup is discarded, and the dashboard keeps
                            // whatever BIModel the assignments had reached.
                            try
                            {
                                if (collection.UserCollection != null)
                                    collection.BIModel = collection.UserCollection.Where(b => b.BIServer.Id ==
                                        biModel.BIServer.Id && b.Name == biModel.Name && b.Id != biModel.Id).FirstOrDefault();

                                if (collection.BIModel == null)
                                    collection.BIModel = collection.UserCollection.Where(b => b.BIServer.Id ==
                                    biModel.BIServer.Id && b.Name == biModel.Name).FirstOrDefault();
                            }
                            catch
                            {
                            }
                        }
                    }

                    // A saved plan (Id above 0) with no dashboards in memory has them loaded.
                    // Otherwise the regression dashboards are saved, on the current thread in
                    // server mode and on the thread pool elsewhere.
                    if (TestPlan.Id > 0 && DashboardCollection.Count <= 0)
                    {
                        await Task.Run(() =>
                        {
                            objSrv.GetBiRegressionModels(DashboardCollection, true);
                        });
                    }
                    else
                    {
                        if (GlobalSharedData.Instance.IsServer)
                            SaveDashboardCollection(DashboardCollection.Where(d => d is BIRegressionModel).ToList());
                        else
                            await Task.Run(() => SaveDashboardCollection(DashboardCollection.Where(d => d is BIRegressionModel).ToList()));
                    }

                    // The exit flag is set inside the dispatched dialog and is only read after the
                    // Dispatch call returns.
                    bool exit = false;
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // The user is asked to confirm only when the settings compare
                            // dashboards alone or dashboards with prompts. Declining stops
                            // navigation.
                            if (Settings.Only_Dashboard || Settings.BothDashboardAndPrompts)
                            {
                                bool isConfirmed = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV025").ToString());

                                Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV025").ToString());

                                if (!isConfirmed)
                                {
                                    IsNext = false;
                                    exit = true;
                                    this.Can_navigate = false;
                                }
                            }
                        });
                    }

                    if (exit)
                    {
                        IsNext = false;
                        this.Can_navigate = false;
                        return;
                    }

                    // With no dashboards at all, the step is still marked initialized, but only
                    // outside server mode.
                    if (DashboardCollection.Count == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                SelectedProgressItem.Isinitialized = true;
                                OnPropertyChanged(() => this.DashboardCollection);
                            });
                        }
                    }
                    else
                    {
                        // If there are dashboards but none of them is a regression model, message
                        // 0xBIV331 is shown and navigation is blocked. In server mode the method
                        // simply returns, leaving IsNext and Can_navigate unchanged.
                        if (DashboardCollection.Where(d => d is BIRegressionModel).Count() == 0)
                        {
                            if (GlobalSharedData.Instance.IsServer)
                                return;

                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                            });

                            Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());

                            Is_BusyModel.SetBusyIndicator(false);
                            IsNext = false;
                            this.Can_navigate = false;
                            return;
                        }

                        // When any dashboard uses an Excel Report model, a client must confirm
                        // message 0xBIV332, and declining stops navigation. Server mode skips the
                        // prompt and goes straight on to initialize the step.
                        if (DashboardCollection.Where(d => d.BIModel.Type == "Excel Report").Count() > 0)
                        {
                            if (!GlobalSharedData.Instance.IsServer)
                            {
                                // This starts false, so if the dispatched dialog has not yet set
                                // it when it is checked, navigation is refused.
                                bool isConfirmed = false;

                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    isConfirmed = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV332").ToString());

                                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV332").ToString());
                                });

                                if (!isConfirmed)
                                {
                                    Is_BusyModel.SetBusyIndicator(false);
                                    IsNext = false;
                                    this.Can_navigate = false;
                                    return;
                                }
                            }

                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                SelectedProgressItem.Isinitialized = true;
                                OnPropertyChanged(() => this.DashboardCollection);
                            });
                        }
                        else
                        {
                            // Every other case (regression dashboards and no Excel Report models)
                            // initializes the step without asking.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                SelectedProgressItem.Isinitialized = true;
                                OnPropertyChanged(() => this.DashboardCollection);
                            });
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
                // This runs on every path, so the early returns above do not leave the indicator
                // showing.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Asynchronously navigates to the next step.
        /// </summary>
        /// <returns>
        /// A task represents the asynchronous operation.
        /// </returns>
        protected async Task NextRun()
        {
            try
            {
                if (SaveAction())
                {
                    Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                    await SaveTestPlanSettings();

                    if (this.SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                    {
                        await SaveTestPlanGroups();
                    }

                    // The regression models are reloaded only for a saved plan that already holds
                    // at least one regression dashboard.
                    await Task.Run(() =>
                    {
                        if (this.TestPlan.Id > 0 && DashboardCollection != null && DashboardCollection.Where(d => d is BIRegressionModel).ToList().Count > 0)
                            objSrv.GetBiRegressionModels(DashboardCollection);
                    });

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // The collection is kept in a local and assigned back before and after the
                        // change notification. As a result, the property refers to the same
                        // instance once the step is marked initialized.
                        DashboardModelCollection collection = this.DashboardCollection;

                        SelectedProgressItem.Isinitialized = true;

                        DashboardCollection = collection;

                        OnPropertyChanged(() => this.DashboardCollection);

                        DashboardCollection = collection;
                    });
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

        /// <summary>
        /// Performs the next action related to resetting schedule information.
        /// </summary>
        protected async Task NextResetSchedule()
        {
            try
            {
                if (SaveAction())
                {
                    Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                    // This step does not save settings or groups. Instead, the reports of OpenedBI
                    // are loaded into DashboardCollection on the thread pool, and then the item
                    // index is reset to the first item on the UI dispatcher.
                    await Task.Run(() =>
                    {
                        objSrv.GetBiRegressionReports(OpenedBI, DashboardCollection);
                    });

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        DashboardCollection.ItemIndex = 0;
                    });

                    await Task.Run(() =>
                    {
                        // The result of List for the current OperationPermission is stored in
                        // _nextTask. This runs on the thread pool, after the reports are loaded.
                        _nextTask = List(OperationPermission);
                    });

                    // Column visibility is set only after the reports and _nextTask are in place.
                    SetColumnToHide();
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
    }
}
