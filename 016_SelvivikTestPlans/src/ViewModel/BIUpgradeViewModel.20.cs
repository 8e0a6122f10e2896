/*
 * Runs one upgrade comparison for the reports selected in ReportsCollection. It first checks the
 * busy state and the licence. It then checks the BI sessions of both connections and builds a
 * fresh RunModelCollection that shares a single test run id. Next it runs the Tableau query work
 * and, when the test plan has an ALM connection, posts a pass or fail result there. It then saves
 * the run data and may send an email notification. The finally block resets the busy indicator,
 * buttons and timer on the dispatcher, and a cancelled run saves its data after that cleanup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Windows;
using System.Windows.Threading;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using System.Security;
using Selvivik.TestPlans.ViewModel;
using Newtonsoft.Json.Linq;

namespace Selvivik.TestPlans.ViewModel {
  /// <summary>
  /// view model
  /// </summary>
  public partial class BIUpgradeViewModel : SchedulerViewModelBase {
    /// <summary>
    /// The run id starts at 0 and stays 0 if the run is cancelled before GetTestRunId returns, so
    /// the save after cancellation then uses 0.
    /// </summary>
    private async Task runUpgradeAsync() {
      int run_id = 0;
      bool wasCanceled = false;
      // Only a client refuses to start while busy, and it returns before the try, so the finally
      // cleanup does not run here. On a server a busy model does not block the run.
      if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer) {
        ApplicationDispatcher.Instance.Dispatch(() => {
          RadWindow.Alert("Test Execution is busy, Please try it later.");
        });
        return;
      }
      Is_BusyModel.SetBusyIndicator(true, "Loading ...");
      IsRunEnable = false;
      IsStopEnable = true;
      // Each run gets a new token source. The finally block disposes it only when IsStopEnable is
      // still set at that point.
      Task_Canceller = new CancellationTokenSource();
      try {
        int rp_count;
        int run_count;
        // The licence check applies only to clients without a licence key. GetValidDays runs on a
        // worker thread, and a result of 10 or more ends the run with the expired-licence message.
        // The finally block still resets the UI.
        if (!GlobalSharedData.Instance.IsServer && !TrialValidator.Instance.HasLicKey) {
          var synctask = Task.Run(() => GlobalSharedData.Instance.UserManager.GetValidDays());
          int Validdays = await synctask;
          if (Validdays >= 10) {
            ApplicationDispatcher.Instance.Dispatch(() => {
              RadWindow.Alert(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(ErrorMessageCodes.TDX0008W_LICENSE_KEY_EXPIRED));
            });
            return;
          }
        }
        // The timer starts only after the licence check passes, and the finally block stops it.
        timer.Start();
        Logger4Net.Write(LogLevel.Debug, "[upgrade] Timer started");
        var checkedReports = ReportsCollection.Where(x => x.IsSelected).ToList();
        if (checkedReports.Count == 0) {
          ApplicationDispatcher.Instance.Dispatch(() => {
            RadWindow.Alert("Report List Is Empty");
          });
          return;
        }
        else {
          Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
          // The session check receives the distinct users of the selected reports for connection
          // one.
          var connectedUsers =
              GetDistinctBIUsers(checkedReports.ToList());
          bool _connCheck = true;
          // The branch is chosen by the software type of connection one. A type not listed here
          // leaves _connCheck true, so the run goes on without a session check.
          if (BIConnectionOne.BI_Type.softwareType == BISoftware.OBIEE) {
            _connCheck = await BIServiceContext.Instance.CheckBISession(connectedUsers);
          }
          else if (BIConnectionOne.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS) {
            _connCheck = await SAPBOServiceContext.Instance.CheckBISession(connectedUsers);
          }
          else if (BIConnectionOne.BI_Type.softwareType == BISoftware.COGNOS) {
            _connCheck = await CognosServiceContext.Instance.CheckBISession(connectedUsers);
          }
          else if (BIConnectionOne.BI_Type.softwareType == BISoftware.BI_PUBLISHER) {
            _connCheck = await BIPublisherServiceContext.Instance.CheckBISession(connectedUsers);
          }
          else if (BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU) {
            _connCheck = await TableauServiceContext.Instance.CheckBISession(connectedUsers);
          }
          else if (BIConnectionOne.BI_Type.softwareType == BISoftware.MICROSTRATEGY) {
            _connCheck = await MicroStrategyServiceContext.Instance.CheckBISession(connectedUsers);
          }
          // If the check fails, nothing further happens and control falls through to the finally
          // cleanup, with no alert from this method.
          if (_connCheck) {
            if (BIConnectionOne.BI_Type.softwareType == BISoftware.OBIEE) {
              // OBIEE alone also needs user cookies, built with Settings.TimeOut after a
              // successful check.
              await Cookie_Container.CreateUsersCookie(connectedUsers, Settings.TimeOut);
            }

            // Connection two is checked the same way with its own user list, and only after
            // connection one has passed.
            var connectedUsersTwo =
               GetDistinctBIUsers_Two(checkedReports.ToList());
            bool _connCheckTwo = true;
            if (BIConnectionTwo.BI_Type.softwareType == BISoftware.OBIEE) {
              _connCheckTwo = await BIServiceContext.Instance.CheckBISession(connectedUsersTwo);
            }
            else if (BIConnectionTwo.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS) {
              _connCheckTwo = await SAPBOServiceContext.Instance.CheckBISession(connectedUsersTwo);
            }
            else if (BIConnectionTwo.BI_Type.softwareType == BISoftware.COGNOS) {
              _connCheckTwo = await CognosServiceContext.Instance.CheckBISession(connectedUsersTwo);
            }
            else if (BIConnectionTwo.BI_Type.softwareType == BISoftware.BI_PUBLISHER) {
              _connCheckTwo = await BIPublisherServiceContext.Instance.CheckBISession(connectedUsersTwo);
            }
            else if (BIConnectionTwo.BI_Type.softwareType == BISoftware.TABLEAU) {
              _connCheckTwo = await TableauServiceContext.Instance.CheckBISession(connectedUsersTwo);
            }
            else if (BIConnectionTwo.BI_Type.softwareType == BISoftware.MICROSTRATEGY) {
              _connCheckTwo = await MicroStrategyServiceContext.Instance.CheckBISession(connectedUsersTwo);
            }
            if (_connCheckTwo) {
              if (BIConnectionTwo.BI_Type.softwareType == BISoftware.OBIEE) {
                await Cookie_Container.CreateUsersCookie(connectedUsersTwo, Settings.TimeOut);
              }
              Is_BusyModel.SetBusyIndicator(true, "Loading ...");
              RunModelCollection.Clear();
              // ConfigureAwait(true) resumes on the captured context, so the collection and
              // property updates that follow stay on the original thread.
              run_id = await Task.Run(() => GetTestRunId())
                  .ConfigureAwait(true);
              ConfigurationHelper.SetCultureSettings();
              var runcollection = new UpgradeRunModelCollection();
              // A report or child item with no connection model picks up the first child of the
              // matching connection, or null if that connection has none. CreateRunModel then
              // builds one run model per selected report, all sharing run_id.
              foreach (UpgradeCompareModel upgradeReports in checkedReports) {
                if (upgradeReports.ConnectionOneModel == null) {
                  upgradeReports.ConnectionOneModel =
                      BIConnectionOne.Children.FirstOrDefault();
                }
                if (upgradeReports.ConnectionTwoModel == null) {
                  upgradeReports.ConnectionTwoModel = BIConnectionTwo.Children.FirstOrDefault();
                }
                if (upgradeReports.Children.Count > 0) {
                  foreach (var item in upgradeReports.Children) {
                    if (item.ConnectionOneModel == null) {
                      item.ConnectionOneModel =
                          BIConnectionOne.Children.FirstOrDefault();
                    }
                    if (item.ConnectionTwoModel == null) {
                      item.ConnectionTwoModel = BIConnectionTwo.Children.FirstOrDefault();
                    }
                  }
                }
                UpgradeRunModel model =
                    CreateRunModel(run_id, upgradeReports);
                runcollection.Add(model);
              }
              // The collection is replaced as a whole rather than filled in place, and a change
              // notification is raised so bindings pick up the new instance.
              RunModelCollection = runcollection;
              OnPropertyChanged(() => RunModelCollection);
              Report_Run_Message = string.Empty;
              // This counts the models in the Ready state before the Tableau query work runs.
              rp_count = RunModelCollection.Where(
                      (x) => x.testExecutionState == Selvivik.Common.TestExecutionState.Ready)
                  .Count();
              TableauServiceContext _contextObj = TableauServiceContext.Instance;
              await Task.Run(() => _contextObj.runTableauQuery()).ConfigureAwait(true);
              OnPropertyChanged(() => RunModelCollection);
              run_count = 0;
              // The count is taken again after the first query pass, and then the query work runs
              // a second time.
              run_count = RunModelCollection.Where(
                    (x) => x.testExecutionState == Selvivik.Common.TestExecutionState.Ready)
                .Count();
              await Task.Run(() => _contextObj.runTableauQuery()).ConfigureAwait(true);
              try {
                // Results go to ALM only when the plan has a nonzero ALM connection id and a
                // non-blank plan path.
                if (TestPlan.ALM_Con_Id != 0 && !String.IsNullOrEmpty(TestPlan.ALM_Test_Plan_Path.Trim())) {
                  try {
                    // The run models are flattened to a table. The result status is taken from
                    // that table, and the data to post is built from the plan and the table.
                    DataTable result_data = Format_Run_Data(RunModelCollection);
                    String postdata = TreeModelData.Instance.Parse_Email_Data(TestPlan, result_data);
                    ALmRestConnectivity client = new ALmRestConnectivity(SelectedALMConnection);
                    // A single row whose Run Status is neither Pass nor Success marks the whole
                    // run Failed. For example, rows of Pass, Success and Error post Failed.
                    String failcriteria = "[Run Status] <> 'Pass' and [Run Status] <> 'Success'";
                    String postTestStatus = "Passed";
                    if (result_data.Select(failcriteria).Count() > 0)
                      postTestStatus = "Failed";
                    alm_run_Id = client.Post_Alm_Result(postdata, TestPlan.ALM_Run_Info, postTestStatus);
                    alm_status = "Success";
                    alm_message = "Test Run Id: " + alm_run_Id + " \nTest Plan Run results posted in ALM successfully.";
                  }
                  catch (Exception x) {
                    alm_status = "Failure";
                    alm_message = x.Message;
                    Logger4Net.WriteException(x);
                  }
                }
                // Run data is saved before testConnectivity runs and before any notification is
                // sent.
                await SaveRunData(run_id).ConfigureAwait(true);
                await Task.Run(() => testConnectivity()).ConfigureAwait(true);
                if (Settings.NotifyEmail) {
                  // The email goes out only when notifications are on and at least one run model
                  // exists.
                  if (RunModelCollection.Count > 0) {
                    CreateAndSendNotificationData(RunModelCollection);
                  }
                }
                // The finally block still runs after this return.
                return;
              }
              catch (Exception exeSave) {
                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Logger4Net.WriteException(exeSave);
                if (!GlobalSharedData.Instance.IsServer) {
                  RadWindow.Alert(new DialogParameters {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                  });
                }
              }
            }
          }
        }
      }
      catch (OperationCanceledException exeOperationCanceledException) {
        // Models still Running when cancellation arrives are marked Aborted, so the save after
        // cleanup records them that way.
        RunModelCollection.Where(x => x.testExecutionState == TestExecutionState.Running).ToList().ForEach(x => {
          x.testExecutionState = TestExecutionState.Aborted;
        });
        wasCanceled = true;
        Logger4Net.Write(LogLevel.Debug, String.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
        Logger4Net.WriteException(exeOperationCanceledException);
      }
      catch (Exception exe) {
        Logger4Net.WriteException(exe);
      }
      finally {
        // Cleanup is dispatched to the application dispatcher, so UI state changes there whether
        // the run succeeded, returned early or failed.
        ApplicationDispatcher.Instance.Dispatch(() => {
          Is_BusyModel.SetBusyIndicator(false, "Loading ...");
          IsProgressVisible = false;
          // If IsStopEnable has already been cleared, the buttons, token source and timer are left
          // as they are, and only the busy indicator and progress flag are reset.
          if (!IsStopEnable)
            return;
          IsRunEnable = true;
          IsStopEnable = false;
          if (Task_Canceller != null)
            Task_Canceller.Dispose();
          timer.Stop();
          Logger4Net.Write(LogLevel.Debug, "[upgrade] Timer stopped");
        });
      }
      // Saving after cancellation happens outside the try. An exception thrown here reaches the
      // caller instead of being logged by this method.
      if (wasCanceled) {
        await SaveRunData(run_id).ConfigureAwait(true);
      }
    }
  }
}
