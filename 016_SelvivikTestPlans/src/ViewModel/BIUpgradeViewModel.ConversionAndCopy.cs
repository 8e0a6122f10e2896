/*
 * Drives the upgrade wizard's Next, Finish, conversion and comparison actions. Each async handler
 * first runs Savecommand; only if it returns true does it show the busy indicator, save test plan
 * settings, and save groups on the client for the right progress step. Next then re-binds each
 * selected report's two connection models to the plan's current models before loading, saving or
 * updating reports and choosing the following screen. Conversion and comparison both copy test
 * cases from source to target off the UI thread, then open the export screen through the
 * dispatcher. Busy indicators are always cleared in finally blocks.
 */
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Linq;
using System.Threading.Tasks;
using Behaviors = Selvivik.Common.Behaviors;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Exceptions are logged, not rethrown, so callers never see a failure from this handler.
        /// </summary>
        public async Task OnNextClick_Click()
        {
            try
            {
                // When validation fails nothing is saved or navigated; only the finally block
                // runs.
                var result = Savecommand();
                if (result)
                {
                    Is_BusyModel.SetBusyIndicator(true, message: "Navigating ...");
                    await SaveTestPlanSettings();
                    // Groups are saved only on the progress step with Id 1 and only when not
                    // running as server.
                    if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                    {
                        await SaveTestPlanGroups();
                    }

                    // A null ConnectionOneModel makes the ?.Id comparison differ from the plan's
                    // Id, so missing models are resolved just like stale ones.
                    foreach (var item in ReportsCollection.Where(x => x.IsSelected))
                    {
                        if (item.ConnectionOneModel?.Id != TestPlan.BIModel.Id)
                        {
                            var biModel = TestPlan.BIModel;
                            item.UserCollectionOne = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                            try
                            {
                                if (item.UserCollectionOne != null)
                                {
                                    // The first match on ConnectionSettingsName wins; the Name
                                    // lookup below is used only when that finds nothing, and the
                                    // model stays null if neither matches.
                                    item.ConnectionOneModel = item.UserCollectionOne.Where(m => m.ConnectionSettingsName == biModel.ConnectionSettingsName).FirstOrDefault();
                                }

                                // Any exception while resolving is swallowed so one report cannot
                                // stop the loop over the remaining selected reports.
                                if (item.ConnectionOneModel == null)
                                {
                                    item.ConnectionOneModel = item.UserCollectionOne.Where(m => m.Name == biModel.Name).FirstOrDefault();
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }

                        // Same resolution as above, for the second connection against
                        // TestPlan.BIModelTwo.
                        if (item.ConnectionTwoModel?.Id != TestPlan.BIModelTwo.Id)
                        {
                            var biModelTwo = TestPlan.BIModelTwo;
                            item.UserCollectionTwo = TreeModelData.Instance.GetUserCollection(biModelTwo.Mapping);
                            try
                            {
                                if (item.UserCollectionTwo != null)
                                {
                                    item.ConnectionTwoModel = item.UserCollectionTwo.Where(m => m.ConnectionSettingsName == biModelTwo.ConnectionSettingsName).FirstOrDefault();
                                }

                                if (item.ConnectionTwoModel == null)
                                {
                                    item.ConnectionTwoModel = item.UserCollectionTwo.Where(m => m.Name == biModelTwo.Name).FirstOrDefault();
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }

                    // A saved plan (Id above zero) with no reports in memory gets its reports
                    // loaded on a worker thread; columns are hidden only after that load finishes.
                    if (TestPlan.Id > 0 && ReportsCollection.Count <= 0)
                    {
                        // Clearing Isinitialized marks the current step as needing initialization
                        // again after the reload.
                        SelectedProgressItem.Isinitialized = false;
                        Is_BusyModel.SetBusyIndicator(true, message: "Loading test cases ...");
                        await Task.Run(() => LoadReports());
                        SetColumnToHide();
                    }
                    else
                    {

                        // On the server only the selected reports are saved; the client instead
                        // updates the whole collection on a worker thread.
                        if (GlobalSharedData.Instance.IsServer)
                        {
                            SaveReportsCollection(ReportsCollection.Where(x => x.IsSelected).ToList());
                        }
                        else
                        {
                            await Task.Run(() => UpdateReportsCollection());
                        }
                    }
                    // Three outcomes: no reports opens the add-reports command on the client,
                    // reports with none selected blocks navigation, otherwise a comparison step is
                    // added; on the server the first two do nothing.
                    if (ReportsCollection.Count == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                            Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { ResourceWindow.Instance.ResourceViewModel.AddReports.Execute(null); });
                    }
                    else if (ReportsCollection.Where(x => x.IsSelected).Count() == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { Telerik.Windows.Controls.RadWindow.Alert(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(GlobalConstants.SelectAnyReport).ToString()); });
                            // The message is looked up by code from the shared error message
                            // collection and written at Info level.
                            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                            Is_BusyModel.SetBusyIndicator(false);
                            // Both flags are cleared so the wizard stays on the current step.
                            IsNext = false;
                            Can_navigate = false;
                        }
                    }
                    else
                    {
                        // Runs on server and client alike and is marshalled to the UI thread
                        // through the dispatcher.
                        Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { ResourceWindow.Instance.AddComaprisonStep(); });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Clears the indicator whatever path was taken, including the early Savecommand
                // failure.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }



        #region Method
        /// <summary>
        /// Leaves the wizard for the Home screen only once IsImportExportFinished is set; otherwise
        /// it just shows an alert.
        /// </summary>
        private void OnFinishClick()
        {
            try
            {
                if (IsImportExportFinished)
                {
                    Is_BusyModel.SetBusyIndicator(true, message: "Navigating ...");
                    ResourceWindow.Instance.ResourceViewModel.ChangeView.Execute(ScreenEnum.Home);
                    // Cleared here and again in finally, so the indicator is off even if
                    // ChangeView throws.
                    Is_BusyModel.SetBusyIndicator(false);
                }
                else
                {
                    Telerik.Windows.Controls.RadWindow.Alert("Please ensure to import the latest reports analyzed into this test plan before you continue.");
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
        /// Shares the save prelude with Next, then copies test cases from source to target off the
        /// UI thread before opening the export view.
        /// </summary>
        private async Task ConvertSelectRptFromTo_Click()
        {
            try
            {
                if (Savecommand())
                {
                    Is_BusyModel.SetBusyIndicator(true, message: "Navigating ...");
                    await SaveTestPlanSettings();
                    if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                    {
                        await SaveTestPlanGroups();
                    }

                    // The export view is dispatched only after the copy has completed, because of
                    // this await.
                    await Task.Run(() => SaveTestCasesFromSourceToTarget());
                    Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { ResourceWindow.Instance.ExportTestCases(); });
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
        /// Same flow as the conversion handler, but the busy indicator has no message and the group
        /// save is gated on UpgradeOptions.Export instead of the literal step Id.
        /// </summary>
        private async Task CompareTestCases()
        {
            try
            {
                if (Savecommand())
                {
                    Is_BusyModel.SetBusyIndicator(true);
                    await SaveTestPlanSettings();
                    if (SelectedProgressItem.Id == (short)UpgradeOptions.Export && !GlobalSharedData.Instance.IsServer)
                    {
                        await SaveTestPlanGroups();
                    }
                    // The task is created cold, so Start must be called before awaiting it, or the
                    // await would never complete.
                    Task Task_SaveComparisonSettings = new Task(() => SaveTestCasesFromSourceToTarget());
                    Task_SaveComparisonSettings.Start();
                    await Task_SaveComparisonSettings;
                    Behaviors.ApplicationDispatcher.Instance.Dispatch(() => { ResourceWindow.Instance.ExportTestCases(); });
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
        #endregion
    }
}
