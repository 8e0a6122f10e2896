/*
 * Runs a plan's subject-area step. It prepares the settings, checks the EUC user and token, picks
 * the BI user and builds the run items if there are none. On a worker task it then runs each
 * selected item through SubjectAreaRun, adds its outcome to the step's counts and saves the
 * results. Afterwards it derives the step's status from those counts and from cancellation, drops
 * the run items, and marks the step TestRunCompleted. A re-run returns before the status rules and
 * that final marking. ExecuteRunLogicalQuery calls the same work without waiting for it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Timers;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.CommonControls.Model.SubjectArea;
using ASub = Selvivik.CommonControls.Model.SubjectArea;
using VSub = Selvivik.CommonControls.Views;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel
    {
        public async Task RunLogicalQueryAction(string obj)
        {
            // The run starts only from a step that is NotStarted and has no start time. Once
            // Execution_Status becomes "Inprogress", later calls do nothing.
            if (CurrentStep.Execution_Status == "NotStarted" && CurrentStep.RunStartTime == null)
            {
                try
                {
                    CurrentStep.Status = Status.Running;

                    BIModel bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);

                    CloudSettings cSettings = (CloudSettings)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedCloudSettingsUser);

                    if (Settings == null)
                    {
                        Settings = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaSettings();
                        Settings.Limit_Rows = true;
                    }

                    // A row count that parses as an integer is kept. A null or blank count becomes
                    // "1000", while other text that is not a number, such as "abc", is left
                    // unchanged.
                    if (Settings.Limit_Rows)
                    {
                        if (!Int32.TryParse(Settings.NO_OF_Rows, out int pageSize))
                        {
                            if (Settings.NO_OF_Rows != null)
                            {
                                if (string.IsNullOrEmpty(Settings.NO_OF_Rows.Trim()))
                                {
                                    Settings.NO_OF_Rows = "1000";
                                }
                            }
                            else
                            {
                                Settings.NO_OF_Rows = "1000";
                            }
                        }
                    }
                    CurrentStep.TestCasesStarted = 0;

                    CurrentStep.Execution_Status = "Inprogress";

                    RunModelPropertyChanged(CurrentStep, EventArgs.Empty);

                    bool isEuc = true;
                    // bool.TryParse writes false into isEuc when the setting is not boolean text,
                    // so the initial true is kept only when the parse succeeds. Without the EUC
                    // user, a missing cloud token stops the run before any item starts.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseEUCUser"], out isEuc);
                    if (!isEuc && cSettings.Token == null)
                    {
                        GenericAlertWindow.ShowAlert("Alert", ErrorMessages.MSSE01.ToString() + " \n ErrorCode : " + "MSSE01");
                        return;
                    }

                    unSavedResultCount = 0;

                    // The canceller is taken from the step's grandparent progress item, so a
                    // cancel there reaches this loop.
                    Task_Canceller = ((ProgressBarItem)CurrentStep.Parent.Parent).Task_Canceller;

                    object biReportuser = bi_model.SelectedUser;

                    // On a thin client with no BI user chosen, the first user of the model is used
                    // and the user is told so. An empty user list throws here, and the outer catch
                    // marks the step Errored.
                    if (!Test_Plan.BIModel.IsThickClient)
                    {
                        if (bi_model.SelectedUser == null)
                        {
                            biReportuser = bi_model.Users[0];
                            GenericAlertWindow.ShowAlert("Alert", "Default BI User Selected, Since no BI User was selected before run..");
                        }
                    }

                    if (cSettings == null)
                    {
                        cSettings = new CloudSettings();
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.SelectedCloudSettingsUser, cSettings);
                    }

                    // Run items are built only when none exist. They are cleared at the end, so
                    // each run rebuilds them.
                    if (SubjectAreaRun_Collection == null || SubjectAreaRun_Collection.Count == 0)
                    {
                        await CreateSubjectAreaRunCollection();
                    }

                    CurrentStep.TestCasesToStart = SubjectAreaRun_Collection.Where(r => r.Is_Selected).Count();
                    {
                        string strMsg = "BIM E : " + Test_Plan.BIModel.Version + " " + Test_Plan.BIModel.ID;

                        CurrentStep.AddMessage(LoggingLevels.INFORMATION, "Generating Logical Query Started " + strMsg, true);
                    }

                    // The item loop runs off the calling thread. An exception inside it is logged
                    // and ends the loop, and the status rules below still apply to the counts
                    // gathered so far.
                    await Task.Run(async () =>
                    {
                        LogThresholdReached();

                        try
                        {
                            foreach (var runModel in SubjectAreaRun_Collection)
                            {
                                if (VerifyCancellationToken())
                                {
                                    break;
                                }

                                // The step's RunStatus becomes Task_Initiated unless it is already
                                // Completed. The marker is appended to RunMessage only once.
                                if (CurrentStep.RunStatus != "Completed")
                                {
                                    if (CurrentStep.RunStatus != "Task_Initiated" && CurrentStep.RunStatus != "Completed")
                                    {
                                        CurrentStep.RunStatus = "Task_Initiated";
                                    }
                                }
                                if (CurrentStep.RunStatus == "Task_Initiated")
                                {
                                    if (string.IsNullOrEmpty(CurrentStep.RunMessage) || !CurrentStep.RunMessage.Contains("Task_Initiated"))
                                    {
                                        CurrentStep.RunMessage = CurrentStep.RunMessage + "Task_Initiated || ";
                                    }
                                }
                                
                                // An exception thrown here on cancel is swallowed. The check below
                                // then skips the item, so a cancelled run walks the remaining
                                // items without running them unless VerifyCancellationToken breaks
                                // out first.
                                try
                                {
                                    Task_Canceller.Token.ThrowIfCancellationRequested();
                                }
                                catch (OperationCanceledException ex)
                                {

                                }

                                if (Task_Canceller != null && !Task_Canceller.IsCancellationRequested)
                                {
                                    // This throws only if cancellation arrives between the check
                                    // above and this line. It propagates to the loop's catch and
                                    // ends the loop.
                                    Task_Canceller.Token.ThrowIfCancellationRequested();

                                    if (!runModel.Is_Selected)
                                    {
                                        continue;
                                    }

                                    runModel.Status = Status.Running;
                                    runModel.Color = "#ffcb05";

                                    // Each started item is numbered one past the previous one, and
                                    // that number is also the step's started count.
                                    currentRunId++;
                                    runModel.No = currentRunId;
                                    CurrentStep.TestCasesStarted = currentRunId;

                                    await SubjectAreaRun(bi_model, runModel);

                                    // Items with a timer parameter leave the step's warning and
                                    // error counts untouched.
                                    if (runModel.Is_Timer_Param_Test_Case)
                                    {
                                    }
                                    else
                                    {
                                        // NotRun, Warning, Pass and NA each add one to
                                        // ErrorRoutineWarnings. Any other outcome is turned into
                                        // Error and counted in Errors.
                                        if (runModel.Status == Status.NotRun)
                                        {
                                            CurrentStep.ErrorRoutineWarnings++;
                                        }
                                        else if (runModel.Status == Status.Warning)
                                        {
                                            CurrentStep.ErrorRoutineWarnings++;
                                        }
                                        else if (runModel.Status == Status.Pass)
                                        {
                                            CurrentStep.ErrorRoutineWarnings++;
                                        }
                                        else if (runModel.Status == Status.NA)
                                        {
                                            CurrentStep.ErrorRoutineWarnings++;
                                        }
                                        else
                                        {
                                            runModel.Status = Status.Error;
                                            CurrentStep.Errors++;
                                        }
                                    }

                                    unSavedResultCount++;
                                    // A non-timer item that ended as Fail has already become Error
                                    // above, so this branch is reached by timer-parameter items
                                    // that ended as Fail.
                                    if (runModel.Status == Status.Fail)
                                    {
                                        // A failed item that carries an original report number is
                                        // put back to NotRun under that number, has one error
                                        // taken back and counts as completed.
                                        if (runModel.Is_Selected && runModel.Original_Report_No != 0)
                                        {
                                            runModel.Status = Status.NotRun;
                                            runModel.No = runModel.Original_Report_No;
                                            CurrentStep.Errors--;
                                            CurrentStep.TestCasesCompleted++;
                                        }
                                        RunModelPropertyChanged(CurrentStep, EventArgs.Empty);
                                        // Failure_Category must be the name of an ErrorMessages
                                        // value. Any other text makes Enum.Parse throw, and that
                                        // ends the loop through its catch.
                                        CurrentStep.AddMessage(LoggingLevels.ERROR, ((ErrorMessages) Enum.Parse(typeof(ErrorMessages), runModel.Failure_Category)).ToString() + " BIM E : " + Test_Plan.BIModel.Version + " " + Test_Plan.BIModel.ID + " Report : " + runModel.SubjectArea_Name + " Run Result : Fail");

                                        // Inside a WPF application the save is queued on the UI
                                        // dispatcher and not awaited. Without one it runs on this
                                        // worker thread.
                                        if (Application.Current != null)
                                        {
                                            Application.Current.Dispatcher.BeginInvoke((System.Windows.Threading.DispatcherOperationCallback)delegate
                                            {
                                                SaveOrUpdateTcRuns();                                                
                                                return null;
                                            }, null);
                                        }
                                        else
                                        {
                                            SaveOrUpdateTcRuns();
                                        }
                                    }
                                    else
                                    {
                                        // Every other outcome counts as completed, and the item's
                                        // results are saved at once on the worker thread.
                                        CurrentStep.TestCasesCompleted++;

                                        RunModelPropertyChanged(CurrentStep, EventArgs.Empty);

                                        CurrentStep.AddMessage(LoggingLevels.INFORMATION, "BIM E : " + Test_Plan.BIModel.Version + " " + Test_Plan.BIModel.ID + " Report : " + runModel.SubjectArea_Name + " Run Result : " + runModel.Status_Of_Execution);

                                        SaveOrUpdateTcRuns();
                                    }
                                }
                            }

                            Logger4Net.Write(LogLevel.Info,"SubjectArea Run_Collection: Complete Executing Test Cases !");
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteError(ex);
                        }
                    });

                    if (Settings == null)
                    {
                        Settings = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaSettings();
                    }

                    // A re-run ends as Not_Applicable after saving its run and plan data. It
                    // returns here, leaving the run items in place and skipping the
                    // TestRunCompleted marking after the catch.
                    if (bi_model.IsReRun)
                    {
                        if (Test_Plan != null)
                        {
                            CurrentStep.Status = Status.Not_Applicable;
                            SaveRunData(currentRunId, bi_model);
                            SaveTestPlanData();
                            CurrentStep.Status = Status.Not_Applicable;
                            return;
                        }
                    }

                    // The step's status comes from the counts: any error gives Error, otherwise
                    // any counted outcome gives Pass, and otherwise Not_Applicable. For example,
                    // two Pass items and one NotRun item with no errors give Pass. None of these
                    // rules replaces Verification_Check_Threshold_Reached.
                    if (CurrentStep.Errors >= 1)
                    {
                        if (CurrentStep.Status != Status.Verification_Check_Threshold_Reached)
                        {
                            CurrentStep.Status = Status.Error;
                        }
                    }
                    else if (CurrentStep.ErrorRoutineWarnings >= 1
                   )
                    {
                        if (CurrentStep.Status != Status.Verification_Check_Threshold_Reached)
                        {
                            CurrentStep.Status = Status.Pass;
                        }
                    }
                    else
                    {
                        if (CurrentStep.Status != Status.Verification_Check_Threshold_Reached)
                        {
                            CurrentStep.Status = Status.Not_Applicable;
                        }
                    }

                    // A requested cancel replaces the status derived above with Cancelled, except
                    // when the verification threshold was reached.
                    if (Task_Canceller != null && Task_Canceller.IsCancellationRequested)
                    {
                        if (CurrentStep.Status != Status.Verification_Check_Threshold_Reached)
                        {
                            CurrentStep.Status = Status.Cancelled;
                        }
                    }

                    if (SubjectAreaRun_Collection != null)
                    {
                        SubjectAreaRun_Collection = null;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    CurrentStep.Status = Status.Errored;
                }
                CurrentStep.Execution_Status = "TestRunCompleted";
                RunModelPropertyChanged(CurrentStep, EventArgs.Empty);
            }
        }


        /// <summary>
        /// The method is async void so it can back a command. Callers cannot await it or observe
        /// when it finishes.
        /// </summary>
        public async void ExecuteRunLogicalQuery(string obj)
        {
            await RunLogicalQueryAction(obj);
        }
    }
}
