/*
 * Runs a multi-step report wizard: moving forward, jumping by breadcrumb, moving back, and saving.
 * Each handler branches on the Id of SelectedProgressItem and does that step's loading or saving
 * through shared helpers such as Validate, LoadReportsCollection, SaveReportsCollection and
 * SaveTestPlanSettings. UI work such as dialogs and commands is handed to ApplicationDispatcher.
 * Can_navigate and IsNext are shared flags the handlers set to tell the wizard whether to advance.
 * Many prompts are skipped when GlobalSharedData reports a server run, and exceptions are caught
 * and logged rather than rethrown.
 */
using Selvivik.CommonControls.Model.Report;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Common.Behaviors;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {

        #region CONSTRUCTOR
        #endregion

        #region INIT_WIZARD
        #endregion

        #region SELECT_AND_VALIDATE_COMMAND_BEHAVIOR
        #endregion

        #region Begin_EXECUTE
        #endregion

        #region Next_EXECUTE
        /// <summary>
        /// Runs the work for the current wizard step (1 to 4), then moves on. Every early return
        /// sets Can_navigate to false so the wizard stays on the current step. Exceptions are
        /// logged, and the busy indicator and IsNext are reset on failure.
        /// </summary>
        private async Task Execute_NavigateNext(object param)
        {
            // Set before the try so that the catch block can reset it; it marks a forward move in
            // progress.
            IsNext = true;
            try
            {
                // Benchmark mode is cleared on every forward move, before any step branch runs.
                ScheduleConfiguration.Is_Benchmark = false;

                // Step 1 validates, then on a client checks that related tree nodes have been
                // saved before it loads reports.
                if (SelectedProgressItem.Id == 1)
                {
                    if (!Validate())
                    {
                        // On a server no dialog is shown; navigation is still blocked.
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindowConfirmation.Show("Add at least one BI object and save to navigate");
                            });
                        }
                        Can_navigate = false;
                        return;
                    }
                    else
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            // Looks up a fixed-named root folder, then a child matching both the
                            // name Scheduler and the SCHEDULER type.
                            var testFolder = TreeModelData.Instance.TestPlanCollection.Where(a => a.Name == "TestFolder1").FirstOrDefault();
                            var schedulerFolder = testFolder.Children.Where(a => a.Name == "Scheduler" && a.Type == TestPlanType.SCHEDULER).FirstOrDefault();
                            // With no Scheduler child, a TestFolder2 folder under the root blocks
                            // navigation until the parent plan is saved.
                            if (schedulerFolder == null)
                            {
                                var testFolder2 = testFolder.Children.Where(a => a.Name == "TestFolder2" && a.Type == TestPlanType.FOLDER).FirstOrDefault();
                                if (testFolder2 != null)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindowConfirmation.Show("Please save the parent Engagement test plan to navigate");
                                    });
                                    Can_navigate = false;
                                    return;
                                }
                            }
                            else
                            {
                                // The node name joins the plan name and type with an underscore; a
                                // plan named Sales of type BIREPORT gives "Sales_BIREPORT". A
                                // child with that name and one of the six listed types blocks
                                // navigation.
                                string nodeName = string.Format("{0}_{1}", TestPlan.Name, TestPlan.Type.ToString());
                                var engagementPlan = testFolder.Children.Where(a => a.Name == nodeName && (a.Type == TestPlanType.UI ||
                                            a.Type == TestPlanType.WEBSERVICE || a.Type == TestPlanType.DS || a.Type == TestPlanType.PROCEDURE ||
                                            a.Type == TestPlanType.BIREPORT || a.Type == TestPlanType.QUERY_COMPARE)).FirstOrDefault();

                                if (engagementPlan != null)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindowConfirmation.Show("Please save the Engagement test plan to navigate");
                                    });
                                    Can_navigate = false;
                                    return;
                                }
                            }
                        }

                        // Reports are loaded only when the plan Id is positive; with Id 0 the step
                        // goes straight to column setup.
                        if (TestPlan.Id > 0)
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");
                            await LoadReportsCollection();
                        }

                        SetColumnToHide();
                    }
                }
                else if (SelectedProgressItem.Id == 2)
                {
                    // Carries the user's refusal out of the dispatched lambda, because a return
                    // inside the lambda would only leave the lambda, not this method.
                    bool exit = false;
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // Counts reports marked to build or rebuild that have no benchmark
                            // data, are not of model type IF and whose format is not DATA. Any
                            // such report triggers the confirmation.
                            var value = ReportModelCollection.Where(b => (((b.Access == EStatus.TOBUILD) || (b.Access == EStatus.TOREBUILD)) && (b.BenchmarkData == null && b.ModelType != BIModelType.IF && (b.SelectedFormat != "DATA")))).Count();
                            if (value > 0)
                            {
                                var result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV025").ToString());
                                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV025").ToString());
                                // A refusal keeps the wizard on step 2; the flags are set here and
                                // again after the dispatch.
                                if (result == false)
                                {
                                    exit = true;
                                    IsNext = false;
                                    Can_navigate = false;
                                }
                            }
                        });
                    }

                    if (exit)
                    {
                        IsNext = false;
                        Can_navigate = false;
                        return;
                    }

                    DisplayLogPanel = false;

                    // ToList passes a new list, so changes to the collection during the await do
                    // not alter what is being saved.
                    await SaveReportsCollection(this.ReportModelCollection.ToList());

                    // For the two remote browser kinds, the browser collection is rebuilt and each
                    // report's override parameters are cleared after saving.
                    if ((BIModel.SelectedBrowser == Browser.Remote_WEB_Browser) || (BIModel.SelectedBrowser == Browser.Remote_MotifEmu))
                    {
                        ReInitialize_BrowserCollection();

                        this.ReportModelCollection.ToList().ForEach(a => a.ClearOverridesParameters());
                    }
                }
                else if (SelectedProgressItem.Id == 3)
                {
                    // Steps 3 and 4 each load their data before the common save below.
                    await LoadRunHistory();
                }
                else if (SelectedProgressItem.Id == 4)
                {
                    await LoadRunStatistics();
                }

                // Settings are saved for every step after the step's own work. On a client, step 1
                // also saves groups.
                await SaveTestPlanSettings();

                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                {
                    await SaveTestPlanGroups();
                }
                bool dirty = SelectedProgressItem.IsDirty;

                // Step 2 never calls NextCommand here. It checks the collection and selection and,
                // when reports need building, starts StartScheduleJob.
                if (SelectedProgressItem.Id == 2)
                {
                    if (this.ReportModelCollection.Count == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() => { RadWindowConfirmation.Show(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV042").ToString()); });
                        }
                    }
                    else if (ReportModelCollection.Where(a => a.IsSelected).Count() == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() => { RadWindowConfirmation.Show(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString()); });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                            Is_BusyModel.SetBusyIndicator(false);
                            IsNext = false;
                            Can_navigate = false;
                            return;
                        }
                    }
                    else if ((ReportModelCollection.Where(a => (a.Access == EStatus.TOBUILD || a.Access == EStatus.TOREBUILD) && a.BenchmarkData == null && (a.SelectedFormat != BIReportFormat.DATA.ToString()))).Count() > 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            // Written inside the dispatched lambda and read after it.
                            bool isConfirmed = false;

                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                isConfirmed = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV332").ToString()); Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV332").ToString());
                            });

                            if (!isConfirmed)
                            {
                                Is_BusyModel.SetBusyIndicator(false);
                                IsNext = false;
                                Can_navigate = false;
                                return;
                            }
                        }

                        // Reached on a client after confirmation, or on a server without any
                        // prompt.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            this.StartScheduleJob.Execute(null);
                        });
                    }
                    else
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindowConfirmation.Show(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV332").ToString());
                        });
                    }
                }
                else
                {
                    // Steps other than 2 advance by executing NextCommand on the dispatcher.
                    ApplicationDispatcher.Instance.Dispatch(() => { this.NextCommand.Execute(null); });
                }
                IsNext = false;
            }
            catch (Exception ex)
            {
                // Exceptions from any step are logged and swallowed; Can_navigate is left
                // unchanged here.
                Logger4Net.WriteException(ex);
                Is_BusyModel.SetBusyIndicator(false);
                IsNext = false;
            }
        }
        /// <summary>
        /// Handles a breadcrumb jump. When Is_BreadCrumClick is set, Savecommand must return true
        /// first. Then settings are saved, run statistics are reloaded and the view is refreshed
        /// through DisplayElemetByStep. The finally block clears the busy indicator on every path,
        /// including the early return.
        /// </summary>
        private async Task Execute_NavigateBreadCrumClick(object param)
        {
            try
            {
                if (Is_BreadCrumClick)
                {
                    if (Savecommand(null) == false)
                    {
                        return;
                    }
                }

                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                await SaveTestPlanSettings();

                await LoadRunStatistics();

                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    DisplayElemetByStep(null);
                });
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
        private async Task Execute_NavigatePrevious(object param)
        {
            try
            {
                // Moving back requires a successful save. Returning here still runs the finally
                // block, so the busy indicator is cleared.
                bool saved = Savecommand(null);
                if (!saved)
                {
                    return;
                }

                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                // SaveTestPlanSettings runs on a thread-pool thread, and Wait blocks that thread
                // until it finishes. A failure arrives wrapped in AggregateException and is logged
                // by the catch.
                await Task.Run(() => SaveTestPlanSettings().Wait());

                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    DisplayElemetByStep(null);
                });

                // Reports are reloaded only for a plan with a positive Id and an empty collection.
                // Benchmark mode and the step's Isinitialized flag are reset first.
                if (TestPlan.Id > 0 && ReportModelCollection.Count <= 0)
                {
                    ScheduleConfiguration.Is_Benchmark = false;
                    SelectedProgressItem.Isinitialized = false;
                    await LoadReportsCollection();
                }

                foreach (ReportModel Item in ReportModelCollection.Where(a => a.BIModel != null))
                {
                    // A report whose BIModel differs from the current one by Id or ActualUserName
                    // is given the view model's BIModel and UserCollection. Matching reports keep
                    // their own instance.
                    if (Item.BIModel.Id != BIModel.Id || Item.BIModel.ActualUserName != BIModel.ActualUserName)
                    {
                        Item.UserCollection = UserCollection;
                        Item.BIModel = BIModel;
                    }
                }
                SetColumnToHide();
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

        #region Save_EXECUTE

        /// <summary>
        /// Behaviour depends on the step. The report step validates, syncs report locations and
        /// saves reports and settings. The generation step does nothing and shows no message. Any
        /// other step shows the results panel, saves settings and clears overrides.
        /// </summary>
        private async Task Execute_Save(object param)
        {
            try
            {
                DisplayLogPanel = false;

                if (SelectedProgressItem.Id == SchedulerContants.REPORT_STEP)
                {
                    if (!Validate())
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindowConfirmation.Show("Add at least one BI object and save to proceed");
                        });
                        return;
                    }
                    // ETL info is reset only when present, before the reports are saved.
                    if (TestPlan.ETLInfo != null)
                    {
                        TestPlan.ETLInfo.Reset();
                    }
                    Logger4Net.Write(LogLevel.Debug, "RunNow/TestPlanSave. TestPlan : [" + TestPlan.Path + "]");

                    var reportList = ReportModelCollection.ToList();
                    // A report counts as moved when it has a current server and report and the
                    // current report's Path differs from the BIModel's ReportLocation. For
                    // example, Path "/a/r1" against location "/a/r0" copies "/a/r1" into the
                    // model.
                    var reportLocationChangedList = reportList.Where(i => i.CurrentServer != null && i.CurrentReport != null && (i.CurrentReport.Path != i.BIModel.ReportLocation)).ToList();
                    Logger4Net.Write(LogLevel.Debug, "Location changed report list : [" + reportLocationChangedList.Count + "]");

                    reportLocationChangedList.ForEach(a => a.BIModel.ReportLocation = a.CurrentReport.Path);

                    // Moved reports are marked NotModified after their location is copied and
                    // before the collection is saved.
                    foreach (var report in reportLocationChangedList)
                    {
                        report.Action = TestPlanAction.NotModified;
                    }

                    await SaveReportsCollection(this.ReportModelCollection.ToList());

                    await SaveTestPlanSettings();

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // Each report's RefreshUI runs on the dispatcher after both saves
                        // complete.
                        this.ReportModelCollection.ToList().ForEach(a => a.RefreshUI());
                    });

                }
                else if (SelectedProgressItem.Id == SchedulerContants.GENERATION_STEP)
                {
                }
                else
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // The results panel is made visible on steps other than the report and
                        // generation steps.
                        this.Results_PanelBar.Visibility = System.Windows.Visibility.Visible;
                    });

                    if (BIModel.Id <= 0)
                    {
                        await SaveTestPlanSettings();
                    }
                    else
                    {
                        await SaveTestPlanSettings();
                    }

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // Override parameters are cleared on every report after the settings save.
                        this.ReportModelCollection.ToList().ForEach(a => a.ClearOverridesParameters());
                    });

                    Logger4Net.WriteDebugInfo(LogLevel.Debug, "Run Now for TestPlan. SaveReports TestPlan Name : [" + TestPlan.Name + "], Type : [" + TestPlan.Type + "] Status : [" + TestPlan.TestStatus + "]");
                }
                // The success message appears for every step except generation, with no server
                // check. An exception jumps to the catch and skips it.
                if (SelectedProgressItem.Id != SchedulerContants.GENERATION_STEP)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindowConfirmation.Show("Data saved successfully");
                    });
                }
            }
            catch (Exception ex)
            {
                // Save failures are only logged; no message is shown to the user.
                Logger4Net.WriteException(ex);
            }
        }

        #endregion

        #region COMMAND_GETTER_SETTERS
        #endregion

        #region ASSIGN_PROPERTIES
        #endregion

        #region DISPLAY
        #endregion

        #region GETTER_SETTERS
        #endregion
    }
}
