/*
 * Runs the selected physical-query models of a test plan against a BI server and records the
 * outcome as a test plan run. RunPhyQuery first refuses to start while the busy indicator is on,
 * and for unlicensed clients once ten runs exist. It then checks the BI session for the configured
 * software type and obtains a run id. Next it builds one run model per selected query and awaits
 * RunPhyQueries on a worker thread. Results may then be posted to an ALM test lab, and the status
 * fields that step sets (alm_status, alm_Message, alm_run_Id) are what SaveRunData writes into the
 * run record. RunAndCompareTest runs and compares one run model, logging any failure instead of
 * throwing.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Clipboard;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Selvivik.Common.Data;
using BusinessObjects.DSWS.Session;

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Entry point for a run. Every exit after the busy check passes through the finally block,
        /// which restores the Run/Stop buttons, the busy indicator and the timer.
        /// </summary>
        public async Task RunPhyQuery()
        {
            // Stays 0 if the method fails before a run id is obtained, so a save after an early
            // failure is passed 0.
            int currentRunId = 0;
            // Set only by the catch blocks, so the final save after finally happens for failed or
            // cancelled runs and not twice for normal ones.
            bool stopped = false;
            // Checking for busy indicator
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV001").ToString()
                        },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                });
                // This return comes before the try block, so finally does not run and the UI state
                // of the run already in progress is left untouched.
                return;
            }

            try
            { 
                //checking For Trial Version
                if (!GlobalSharedData.Instance.IsServer && !TrialValidator.Instance.HasLicKey)
                {
                    // Stored runs for this plan and BI model. For example, a count of 10 refuses
                    // the run and 9 allows it. Server instances and licensed clients skip this
                    // check.
                    int count = DBManager.GetTestPlanRunCount(TestPlan, BIModel);

                    if (count >= 10)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                            {
                                Content = new TextBlock()
                                {
                                    MaxWidth = 350,
                                    TextWrapping = TextWrapping.Wrap,
                                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV002").ToString()
                                },
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });
                        });
                        // This return is inside try, so finally still re-enables Run and clears
                        // the busy indicator.
                        return;
                }
                }

                IsRunEnable = false;
                IsStopEnable = true;
                // A new CancellationTokenSource is stored for this run, replacing the one left by
                // any earlier run.
                Task_Canceller = new CancellationTokenSource();

                // Run only checked models
                List<PhysicalQueryModel> selectedModels = PhyQuery_ModelCollection.Where(model => (bool)model.IsSelected).ToList();

                // With nothing selected the method returns; finally then re-enables Run, so no run
                // record is created.
                if (selectedModels.Count == 0)
                {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            return;
                        });
                        return;
                }

                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // Sessions are checked per distinct BI user, so several models sharing one user
                // cause a single check.
                List<BIModel> biUsers = GetDistinctBIUsers(selectedModels);

                bool BISessionStatus = true;
                // Only the configured software type is checked. For any other type BISessionStatus
                // stays true and the run goes ahead. When the check returns false, the method does
                // nothing further and finally restores the UI.
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    BISessionStatus = await BIServiceContext.Instance.CheckBISession(biUsers);
                else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    BISessionStatus = await SAPBOServiceContext.Instance.CheckBISession(biUsers);
                else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    BISessionStatus = await CognosServiceContext.Instance.CheckBISession(biUsers);
                else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    BISessionStatus = await TableauServiceContext.Instance.CheckBISession(biUsers, false);
                else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    BISessionStatus = await BIPublisherServiceContext.Instance.CheckBISession(biUsers);
                else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    BISessionStatus = await MicroStrategyServiceContext.Instance.CheckBISession(biUsers);

                if (BISessionStatus)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    timer.Start();
                    Logger4Net.Write(LogLevel.Info, "[report] Timer started.");
                    // Cleared before the run is created, so CreateTestPlanRun receives an empty
                    // result list.
                    PhyQuery_RunModelCollection.Clear();

                    PhysicalQueryRunModelCollection runCollection = new PhysicalQueryRunModelCollection();

                    // A zero Server_runid means a new run record is created on a worker thread.
                    // Any other value is used as the run id as given.
                    if (GlobalSharedData.Instance.Server_runid == 0)
                    {
                        currentRunId = await Task.Run(() => DBHelper.CreateTestPlanRun(BIModel, TestPlan, PhyQuery_RunModelCollection.ToList()));
                    }
                    else
                        currentRunId = GlobalSharedData.Instance.Server_runid;


                    // For an id supplied through Server_runid, the existing record is updated
                    // using whatever ALM fields are currently held.
                    if (GlobalSharedData.Instance.Server_runid != 0)
                        DBHelper.UpdateTestPlanRun(BIModel, TestPlan, PhyQuery_RunModelCollection.ToList(), currentRunId, alm_status, alm_Message, alm_run_Id);

                    ConfigurationHelper.SetCultureSettings();

                    // Settings are saved before any query runs, so they are stored even if the run
                    // later fails.
                    SaveTestPlanSettings();

                    foreach (PhysicalQueryModel model in selectedModels)
                    {
                        // Each run model carries the run id, the current settings, the selected
                        // model's BI cookie as its container and the source model it came from.
                        PhysicalQueryRunModel mod = new PhysicalQueryRunModel()
                        {
                            TestplanRunId = currentRunId
                        };
                        mod.Settings = Settings;
                        mod.Container = model.BIModel.Cookie;
                        mod.PreRunModel = model;
                        runCollection.Add(mod);
                    }

                    // The collection is replaced as a whole before RunPhyQueries reads it.
                    PhyQuery_RunModelCollection = runCollection;
                    // Awaited so the ALM upload and the final save see completed results.
                    await Task.Run(() => RunPhyQueries());

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        
                    });

                    #region ALM Test Lab Result Upload

                    // ALM upload happens only when a connection id is set and the test plan path
                    // is not blank after trimming.
                    if (TestPlan.ALM_Con_Id != 0 && !string.IsNullOrEmpty(TestPlan.ALM_Test_Plan_Path.Trim()))
                    {
                        try
                        {
                            DataTable dt = Format_Run_Data(PhyQuery_RunModelCollection);
                            string response = TreeModelData.Instance.Parse_Email_Data(TestPlan, dt);
                            ALmRestConnectivity alm = new ALmRestConnectivity(SelectedALMConnection);
                            // Matches rows whose status is neither Pass nor Success. For example,
                            // with rows Pass, Success and Fail, one row matches and the run is
                            // reported as Failed.
                            string failed_query = "[Run Status] <> 'Pass' and [Run Status] <> 'Success'";
                            string run_Status = "Passed";
                            if (dt.Select(failed_query).Count() > 0)
                                run_Status = "Failed";
                            alm_run_Id = alm.Post_Alm_Result(response, TestPlan.ALM_Run_Info, run_Status);
                            alm_status = "Success";
                            // These fields are written to the run record by SaveRunData.
                            alm_Message = "Test Run Id: " + alm_run_Id + " \nTest Plan Run results posted in ALM successfully.";
                        }
                        catch (Exception alm_ex)
                        {
                            // An ALM failure is recorded and logged but not rethrown, so the run
                            // data is still saved.
                            alm_status = "Failure";
                            alm_Message = alm_ex.Message;
                            Logger4Net.WriteException(alm_ex);
                        }
                    }
                    #endregion ALM Test Lab Result Upload


                    // Final save on the normal path; the exception paths save after finally
                    // instead.
                    await SaveRunData(currentRunId);
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                    });
                }
            }
            catch (OperationCanceledException ex)
            {
                // A cancelled run is marked as stopped with a Failure status, so partial results
                // are saved below.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    stopped = true;
                    alm_status = "Failure";
                    alm_Message = ex.Message;
                });
            }
            catch (Exception ex)
            {
                // Any other error is marked the same way and also shown to the user as an alert.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    stopped = true;
                    alm_status = "Failure";
                    alm_Message = ex.Message;
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV004").ToString()
                        },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                });
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    IsRunEnable = true;
                    IsStopEnable = false;
                    Is_BusyModel.SetBusyIndicator(false);
                    timer.Stop();
                });
            }

            // Reached only after a caught exception; this saves whatever results were collected,
            // under currentRunId.
            if (stopped)
            {
                await SaveRunData(currentRunId);
            }
        }

        /// <summary>
        /// Returns the same instance it was given. It contains no await, so it runs to completion
        /// on the caller's thread before the task is returned.
        /// </summary>
        private async Task<PhysicalQueryRunModel> RunAndCompareTest(PhysicalQueryRunModel runModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                runModel.Run();
                // Compare runs only if Run did not throw; an exception from either is logged and
                // swallowed.
                runModel.Compare();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Set even when Run or Compare failed, so completion tracking does not wait on a
                // failed query.
                runModel.run_completed = true;
            }
            return runModel;
        }

        /// <summary>
        /// Writes the run's results, the ALM status fields and the test case runs to the database,
        /// with the busy indicator showing while it works.
        /// </summary>
        private async Task SaveRunData(int currentRunId)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                timer.Stop();
                // Settings are serialized onto the test plan here so the update stores them along
                // with the run.
                TestPlan.Settings = Settings.ToString();
                await Task.Run(() =>
                {
                    // The run record and the test case runs are saved together on a worker thread.
                    DBHelper.UpdateTestPlanRun(BIModel, TestPlan, PhyQuery_RunModelCollection.ToList(), currentRunId, alm_status, alm_Message, alm_run_Id);
                    SaveOrUpdateTcRuns();
                });
                Logger4Net.Write(LogLevel.Info, "[report]  final Save;");
            }
            catch (Exception dbEx)
            {
                // A failed save raises an alert only on clients; it is always logged.
                if (!GlobalSharedData.Instance.IsServer)
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString()
                        },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                }
                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Logger4Net.WriteException(dbEx);
            }
            finally
            {
                // The busy indicator is cleared whether or not the save succeeded.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
