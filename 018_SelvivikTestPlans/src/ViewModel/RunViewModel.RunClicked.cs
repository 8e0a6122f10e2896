/*
 * Runs a test plan's selected subject-area items from one async handler. It saves the plan, checks
 * the chosen BI user's session with the service context for its software type, and goes no further
 * unless that check returns true. A run id is then taken from the server value or created in the
 * database and stamped on each selected item, and those items replace SubjectAreaRun_Collection.
 * Results are optionally posted to ALM, written back through DBHelper.UpdateTestPlanRun and
 * SaveRunData, and notification emails go out when the settings ask for them. The busy indicator,
 * cursor events, timer and Run/Stop flags are set on entry and reset in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.Common;
using CommonTaskEntities = Selvivik.Common.CommonTaskEntities;
using System.Data.Common;
using System.Linq.Expressions;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Methods

        /// <summary>
        /// Entry point for the Run command. The busy text changes at each stage (loading, checking
        /// connection, running, saving, emailing). When CurrentStep or its Parameters are null, the
        /// method only hides the Run button and then resets the UI state in finally.
        /// </summary>
        protected async System.Threading.Tasks.Task Execute_Clicked()
        {
            // Becomes true only when the run is cancelled, so that partial results are saved after
            // the finally block has restored the UI.
            var taskSuccessfulCompleted = false;
            // Read before the try so that the catch path and the final save can both use it. It is
            // null when there is no step, no parameters or no selected BI user, and then no
            // session check runs and the run body is skipped.
            var bi_model = (BIModel)CurrentStep?.Parameters?.GetParameterValue(ConstantNames.SelectedBIUser);
            IsRunVisibility = Visibility.Collapsed;

            try
            {
                if (CurrentStep != null && CurrentStep.Parameters != null)
                {
                    IsRunEnable = false;
                    IsStopEnable = true;
                    // A fresh token source for each run, replacing any earlier one.
                    Task_Canceller = new CancellationTokenSource();

                    // Settings are stored in the step parameters before SaveTestPlanData runs.
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });

                    await SaveTestPlanData();
                    Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });

                    // Stays false unless a session check below returns true. A software type that
                    // matches no branch also leaves it false, so the run body is skipped.
                    var cancelOperation = false;

                    if (bi_model != null)
                    {
                        // Each branch calls CheckBISession on the matching service context with a
                        // one-item list. Only the Tableau call passes an extra false argument.
                        if (bi_model.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            var can_conn = await BIServiceContext.Instance.CheckBISession(new List<BIModel> { bi_model });
                            cancelOperation = can_conn;
                        }
                        else if (bi_model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            var can_conn = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { bi_model });
                            cancelOperation = can_conn;
                        }
                        else if(bi_model.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            var can_conn = await CognosServiceContext.Instance.CheckBISession(new List<BIModel> { bi_model });
                            cancelOperation = can_conn;
                        }
                        else if(bi_model.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            var can_conn = await TableauServiceContext.Instance.CheckBISession(new List<BIModel> { bi_model }, false);
                            cancelOperation = can_conn;
                        }
                        else if(bi_model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                        {
                            var can_conn = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { bi_model });
                            cancelOperation = can_conn;
                        }
                        else if (bi_model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            var can_conn = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { bi_model });
                            cancelOperation = can_conn;
                        }
                    }

                    // The run continues only when the session check returned true.
                    if (cancelOperation)
                    {
                        if (bi_model != null && bi_model.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            int timeout = 0;
                            // If the CommonTimeOut value does not parse as an integer, timeout
                            // stays 0 and that value is passed to CreateUsersCookie.
                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"], out timeout);
                            await Cookie_Container.CreateUsersCookie(new List<BIModel>() { bi_model }, timeout, false);
                        }

                        Is_BusyModel.SetBusyIndicator(true, "Running Logical Query ...");
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });

                        // Started here and stopped in finally, whatever the outcome.
                        timer.Start();

                        //server sends the runId
                        if (GlobalSharedData.Instance.Server_runid == 0)
                        {
                            // When the server has supplied no run id (value 0), a new run record
                            // is created off the UI thread from the selected items, and its id is
                            // used.
                            currentRunId = await System.Threading.Tasks.Task.Run(() =>
                            {
                                return DBHelper.CreateTestPlanRun(bi_model, Test_Plan, SubjectAreaRun_Collection.Where(x => x.Is_Selected).ToList());
                            });
                        }
                        else
                        {
                            // A server-supplied id is reused, and the existing run record is
                            // updated with whatever values the ALM fields hold at this point.
                            currentRunId = GlobalSharedData.Instance.Server_runid;
                            DBHelper.UpdateTestPlanRun(bi_model, Test_Plan, SubjectAreaRun_Collection.Where(x => x.Is_Selected).ToList(), currentRunId, alm_status, alm_Message, alm_run_Id);
                        }

                        // Only selected items carry on. Each gets TcRunId reset to 0 and receives
                        // the run id and BI user. The collection is then replaced with this
                        // filtered copy, so unselected items drop out of the view.
                        var checkedRunItems = new SubjectAreaRunItemCollection(SubjectAreaRun_Collection.Where(x => x.Is_Selected == true));

                        foreach (var runitem in checkedRunItems)
                        {
                            runitem.TcRunId = 0;
                            runitem.tpRunId = currentRunId;
                            runitem.BI_Model = bi_model;
                        }

                        SubjectAreaRun_Collection = checkedRunItems;

                        // UpdateElapsedTime is awaited on a worker thread. Once it returns, the
                        // selected items are stamped with the run id again.
                        await System.Threading.Tasks.Task.Run(() => UpdateElapsedTime());

                        foreach (var runitem in SubjectAreaRun_Collection.Where(x => x.Is_Selected == true))
                        {
                            runitem.tpRunId = currentRunId;
                        }

                        Is_BusyModel.SetBusyIndicator(true, "Saving Results ...");
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });

                        // ALM posting happens only when the plan has a nonzero ALM connection id
                        // and a non-blank test plan path. A failure there is caught and recorded
                        // rather than thrown, so saving and emailing still go ahead.
                        if (Test_Plan.ALM_Con_Id != 0 && Test_Plan.ALM_Test_Plan_Path.Trim() != "")
                        {
                            try
                            {
                                var subjectAreaRunItemCollections = new SubjectAreaRunItemCollection(SubjectAreaRun_Collection.Where(x => x.Is_Selected == true));
                                var dataTable = Format_Run_Data(subjectAreaRunItemCollections);
                                var htmlData = TreeModelData.Instance.Parse_Email_Data(Test_Plan, dataTable);

                                var alm_model = (CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedALMConnection) as ALMConnectionModel);
                                var _alm_Object = new ALmRestConnectivity(alm_model);
                                // Any row whose Run Status is neither Pass nor Success makes the
                                // overall status Failed. For example, rows Pass, Success and Error
                                // give one match, so the status is Failed.
                                string filter_string = "[Run Status] <> 'Pass' and [Run Status] <> 'Success'";
                                string status = "Passed";
                                if (dataTable.Select(filter_string).Count() > 0)
                                    status = "Failed";

                                // The returned ALM run id and message are kept in fields and
                                // written to the run record by the UpdateTestPlanRun call that
                                // follows.
                                alm_run_Id = _alm_Object.Post_Alm_Result(htmlData, Test_Plan.ALM_Run_Info, status);
                                alm_status = "Success";
                                alm_Message = "Test Run Id: " + alm_run_Id + " \nTest Plan Run results posted in ALM successfully.";
                            }
                            catch (Exception ex)
                            {
                                alm_status = "Failure";
                                alm_Message = ex.Message;
                                Logger4Net.WriteException(ex);
                            }
                        }

                        // Persists the run together with the ALM outcome before SaveRunData stores
                        // the results.
                        DBHelper.UpdateTestPlanRun(bi_model, Test_Plan, SubjectAreaRun_Collection.Where(x => x.Is_Selected == true).ToList(), currentRunId, alm_status, alm_Message, alm_run_Id);

                        await SaveRunData(currentRunId, bi_model);

                        Is_BusyModel.SetBusyIndicator(true, "Sending Notification Emails ...");
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });

                        // Emails are sent only when the NotifyEmail setting is on, using the same
                        // selected items and run id.
                        if (Settings.NotifyEmail)
                        {
                            CreateAndSendNotificationData(new SubjectAreaRunItemCollection(SubjectAreaRun_Collection.Where(x => x.Is_Selected == true)), currentRunId);
                        }
                    }
                }
            }
            catch (OperationCanceledException abortException)
            {
                //These runitems are cancelled because of user inititated cancellation.
                //For the runitems that are running, mark them as cancelled            
                SubjectAreaRun_Collection.Where(x => (x.Is_Selected == true) && x.IsRunning).ToList().ForEach((x) =>
                {
                    x.IsRunning = false;
                    x.Status = CommonTaskEntities.RunStatus.Cancelled;
                });
                Logger4Net.Write(LogLevel.Warn, string.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
                Logger4Net.WriteException(abortException);
                // Setting the flag defers SaveRunData until after the finally block. That way the
                // results gathered before cancellation, including the Cancelled statuses, are
                // still stored.
                taskSuccessfulCompleted = true;
            }
            catch (Exception ex)
            {
                // Any other failure is only logged. The UI is restored in finally, but no run data
                // is saved on this path.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on every path, including the skip when no session check returned true, so
                // Run is always re-enabled and Stop disabled.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });

                timer.Stop();
                IsRunEnable = true;
                IsStopEnable = false;
                Logger4Net.Write(LogLevel.Debug, "[report] Timer stopped");
                // Raising the change makes bindings reread SubjectAreaRun_Collection, which may
                // have been replaced by the filtered copy.
                OnPropertyChanged(() => SubjectAreaRun_Collection);
            }

            // Only the cancellation path reaches this save; a normal run has already saved its
            // data inside the try.
            if (taskSuccessfulCompleted)
            {
                await SaveRunData(currentRunId, bi_model);
            }
        }
        #endregion
    }
}
