/*
 * Runs a plan's selected catalog views as one recorded run. RunAction acts only when
 * Settings.Bi_Run_View is set. It resets the selected views to NotExecuted, builds an EnvRunModel
 * with the plan's identity, schedule UID, start time and per-view entry and run names, saves a
 * Running history entry, and then awaits RunCatalog_additonal. That method runs each view in turn,
 * derives final_Run_Status from the views' statuses for Power BI connections, and saves regression
 * results through the application dispatcher; RunCatalog_additonal_normal does the same
 * synchronously through RunCatalogView_ListNormal. A cancellation marks every view Aborted and the
 * run Stopped, then propagates to RunAction's catch.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Text;
using System.Threading.Tasks;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Security.Policy;
using System.Web.UI.WebControls;
using System.Web.UI;
using Selvivik.Common;
using Selvivik.TestPlans.Data;
using System.Data.Common;
using System.Data;
using System.Linq.Expressions;
using Selvivik.ArchitectedInterfaces;
using System.Runtime.ExceptionServices;
using System.Data.OleDb;
using BusinessObjects.DSWS.Session;
using Selvivik.Common.Behaviors;
using Selvivik.TestPlans.BIDataCompare;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Nothing happens unless Bi_Run_View is true and at least one view is selected; both
        /// checks return before any state is changed.
        /// </summary>
        public async System.Threading.Tasks.Task RunAction()
        {
            if (Settings.Bi_Run_View == true)
            {
                int Views_count = View_List.Where(x => x.Is_Selected == true).Count();
                if (Views_count == 0) return;
                // Is_RunStudio and Is_URLView are cleared on the shared Settings object, so they
                // remain false after this run for any other reader of Settings.
                Settings.Is_RunStudio = false;
                Settings.Is_URLView = false;
                // Only selected views are reset to NotExecuted; unselected ones keep whatever
                // status an earlier run left on them.
                View_List.Where(x => x.Is_Selected == true).ForEach(f =>
                {
                    f.Status = RunStatus.NotExecuted;
                });
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV038").ToString());
               

                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    View_List.NotifySelectedPropertyChanged("Selected_Date_Format");
                });

                // One timestamp feeds both start-time settings, written in the round-trip "o"
                // format, which keeps fractional seconds and the local offset, so the server and
                // client strings are identical.
                var startedAt = DateTime.Now;
                Settings.Var_running_server_start_time = startedAt.ToString("o");
                Settings.Var_running_client_start_time = startedAt.ToString("o");
                int users_count = 0;
                if (Settings.MultiUser)
                {
                    users_count = Settings.MultiUsersCount;
                }
                else
                {
                    users_count = 1;
                }

                DateTime taskStartedDateTime_FirstUser = DateTime.Now;
                string Task_UID = string.Empty;
                // Only a null Schedule_UID falls back to the repository lookup by the plan's task
                // list id; an empty string is used as given.
                if (Settings.Schedule_UID == null)
                {
                    Task_UID = DBUtility.GetTaskRepoUID(TestPlan.Total_Task_List.Id);
                }
                else
                {
                    Task_UID = Settings.Schedule_UID;
                }

                EnvRunModel runModel = new EnvRunModel();
                runModel.Session_Name = Settings.Session_Name;

                // Project_Name is set only when a project is selected and the first connection is
                // Power BI; otherwise it keeps the EnvRunModel default.
                if (!string.IsNullOrEmpty(Settings.Var_SelLectedProject))
                {
                    if (BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI)
                    {
                        runModel.Project_Name = Settings.Var_SelLectedProject;
                    }
                }

                runModel.Is_Run_Scheduled = Settings.Run_Scheduled;
                runModel.Testplan_Id = TestPlan.Id;
                runModel.Testplan_name = TestPlan.Name;
                runModel.Testplan_Running_Environment = TestPlan.TestExecutionEnvironment.Name;
                runModel.Path = DBUtility.BuildPath(TestPlan);
                runModel.Schedule_UID = Task_UID;
                runModel.TestPlanHistory_UID = string.Empty;
                runModel.StartedAt = startedAt;
                runModel.Product = TestPlan.Product;
                runModel.Release = TestPlan.BuildNumber;
                runModel.Milestone = TestPlan.Release_Milestone;
                runModel.View_List = new Catalog_View_Collection();

                // This replaces the empty collection assigned just above. The run's view list
                // holds only the selected views in View_List order, and the loop below rewrites
                // names on the objects it holds.
                runModel.View_List = View_List.Where(x => x.Is_Selected == true).ToCopyList();
                int testcase_index = 1;

                // Each entry name gets the plan name prefixed, plus Source_Catalog_Path when that
                // is set. With path "Shared", plan "Sales Plan" and entry "Q1", the result is
                // "Shared/Sales Plan/Q1"; without a path it is "Sales Plan/Q1".
                foreach (Selvivik.CommonControls.Model.Catalog.Catalog_View ve in runModel.View_List)
                {
                    if (!string.IsNullOrEmpty(Settings.Source_Catalog_Path))
                        ve.Entry_Name_String = Settings.Source_Catalog_Path + "/" + TestPlan.Name + "/" + ve.Entry_Name_String;
                    else
                        ve.Entry_Name_String = TestPlan.Name + "/" + ve.Entry_Name_String;
                    // With custom names, views are numbered from 1 in list order, so the prefix
                    // "Nightly" gives "Nightly (1)", "Nightly (2)". Otherwise the run name is the
                    // full entry path just built.
                    if (Settings.Bi_View_Custom_Name)
                    {
                        ve.Test_Case_Run_Name = Settings.Test_Case_Run_Name_Prefix + " (" + testcase_index + ")";
                        testcase_index++;
                    }
                    else
                    {
                        ve.Test_Case_Run_Name = ve.Entry_Name_String;
                    }
                }

                Is_BusyModel.SetBusyIndicator(true, "Please Wait");

                // The run starts as Pass and not completed. RunCatalog_additonal overwrites the
                // status only for Power BI connections and sets run_completed only when it returns
                // normally.
                runModel.final_Run_Status = EStatus.Pass;
                runModel.run_Started_Date = DateTime.Now;
                runModel.run_completed = false;

                try
                {
                    // The history row is saved with Running status before any view runs, so the
                    // run is recorded even if every view fails.
                    await Selvivik.Lib.DBUpdateUtil.Save_TestPlan_Run_History_PrestoDB(runModel, TestPlan, EStatus.Running, Settings.Var_FlowVer);

                    await RunCatalog_additonal(runModel);


                }


                catch (Exception ex)
                {
                    // A cancellation rethrown by RunCatalog_additonal also lands here, after its
                    // finally block has saved results. When Run_History_Save_UID is not
                    // string.Empty, the plan status is then set to Error; the exception is logged
                    // and not rethrown.
                    if (TestPlan.Run_History_Save_UID != string.Empty)
                        await Selvivik.Lib.DBUpdateUtil.UpdateTestPlanStatus(TestPlan, EStatus.Error);
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }

            }
            return;
        }

        /// <summary>
        /// Synchronous counterpart of RunCatalog_additonal: it runs each view through
        /// RunCatalogView_ListNormal and reports a run with errored views as Fail rather than
        /// Error. It does not copy MultiUser into the run model.
        /// </summary>
        private bool RunCatalog_additonal_normal(EnvRunModel runModel)
        {
            bool is_cancel = false;

            ParallelOptions ops = new System.Threading.Tasks.ParallelOptions() { MaxDegreeOfParallelism = Settings.ParallelUsers };
            Is_BusyModel.SetBusyIndicator(true, "Running Views ...");
            // Clearing Message keeps text from an earlier run of the same model from carrying over
            // into this one.
            runModel.Message = string.Empty;


            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Report Id:" + runModel.Id + "=>" + runModel.Path);

            try
            {
                // Views run one after another on the calling thread; an OperationCanceledException
                // from any of them ends the loop and goes to the cancel handler.
                foreach (var ve in runModel.View_List)
                {

                    RunCatalogView_ListNormal(runModel, ve);

                }              

                // This counts views still Running or NotExecuted, then starts a background loop
                // that recounts every five seconds until none remain. The task is started without
                // being waited on, so control goes straight on to finally.
                int run_count = 0;
                run_count = runModel.View_List.Where(r => r.Status == RunStatus.Running || r.Status == RunStatus.NotExecuted).Count();
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    while (run_count > 0)
                    {
                        System.Threading.Tasks.Task.Delay(5000).Wait();
                        run_count = runModel.View_List.Where(r => (r.Is_Selected == true && r.Status == RunStatus.Running) || r.Status == RunStatus.NotExecuted).Count();
                    }
                }));
            }
            catch (OperationCanceledException ex)
            {
                // Every view, selected or not, is marked Aborted. A failure while marking is only
                // logged, so the original cancellation is still rethrown after finally runs.
                is_cancel = true;
                try
                {
                    runModel.View_List.ToList().ForEach(f =>
                    {
                        f.Status = RunStatus.Aborted;
                    });
                }
                catch (Exception ex1)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex1);
                }
                throw ex;
            }
            catch (Exception ex)
            {
                // Other errors are logged and swallowed, so the method still sets the final status
                // and saves results as it would for a normal end.
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                // A cancellation gives Stopped. Otherwise, for Power BI only, any Aborted view
                // gives Stopped, no Error view gives Pass, and anything else gives Fail; views
                // with Pass, Error, Pass end as Fail. Other connection types keep the status set
                // before the call.
                if (is_cancel)
                {
                    runModel.final_Run_Status = EStatus.Stopped;
                }
                else if (BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI || BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI)
                {
                    if (runModel.View_List.Where(p => (p.Status).Equals(RunStatus.Aborted)).Count() > 0)
                    {
                        runModel.final_Run_Status = EStatus.Stopped;
                    }
                    else if (runModel.View_List.Where(p => (p.Status).Equals(RunStatus.Error)).Count() == 0)
                    {
                        runModel.final_Run_Status = EStatus.Pass;
                    }
                    else
                    {
                        runModel.final_Run_Status = EStatus.Fail;
                    }
                }

                // Regression results are saved for every connection type and the test case run
                // only for Power BI. Both happen inside a dispatcher call, whether the run ended
                // normally, with an error or by cancellation.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    DBHelper.Save_View_Regression_Results(runModel, BIConnectionOne, TestPlan);
                    if (BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI || BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI)
                    {
                        DBHelper.UpdateTestCaseRun_powerbi(runModel, BIConnectionOne, TestPlan, Settings);
                    }
                });
            }
            // These lines run only when nothing leaves the try block. After a cancellation, the
            // rethrow skips them, so run_completed stays false and the caller receives the
            // exception instead of true.
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Exit Report Id:" + runModel.Id + "=>" + runModel.Path);
            runModel.run_completed = true;
            return is_cancel;
        }

        /// <summary>
        /// Awaited by RunAction. Each view is awaited through RunCatalogView_List, and MultiUser is
        /// copied into the run model before any view runs.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> RunCatalog_additonal(EnvRunModel runModel)
        {
            bool is_cancel = false;

            ParallelOptions ops = new System.Threading.Tasks.ParallelOptions() { MaxDegreeOfParallelism = Settings.ParallelUsers };

            Is_BusyModel.SetBusyIndicator(true, "Running Views ...");
            runModel.Message = string.Empty;
            runModel.is_Multiuser = Settings.MultiUser;


            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Report Id:" + runModel.Id + "=>" + runModel.Path);

            try
            {
                foreach (var ve in runModel.View_List)
                {
                    await RunCatalogView_List(runModel, ve);

                }                

                int run_count = 0;
                run_count = runModel.View_List.Where(r => r.Status == RunStatus.Running || r.Status == RunStatus.NotExecuted).Count();
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    while (run_count > 0)
                    {
                        System.Threading.Tasks.Task.Delay(5000).Wait();
                        // The recount requires a view to be selected for both Running and
                        // NotExecuted, while the first count above includes unselected views too.
                        run_count = runModel.View_List.Where(r => (r.Is_Selected == true) && (r.Status == RunStatus.Running || r.Status == RunStatus.NotExecuted)).Count();
                    }
                }));
            }
            catch (OperationCanceledException ex)
            {
                is_cancel = true;
                try
                {
                    runModel.View_List.ToList().ForEach(f =>
                    {
                        f.Status = RunStatus.Aborted;
                    });
                }
                catch (Exception ex1)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex1);
                }
                throw ex;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                // The status rules match the synchronous method, except that errored views give
                // Error rather than Fail, so views with Pass, Error, Pass end as Error.
                if (is_cancel)
                {
                    runModel.final_Run_Status = EStatus.Stopped;
                }
                else if (BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI || BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI)
                {
                    if (runModel.View_List.Where(p => (p.Status).Equals(RunStatus.Aborted)).Count() > 0)
                    {
                        runModel.final_Run_Status = EStatus.Stopped;
                    }
                    else if (runModel.View_List.Where(p => (p.Status).Equals(RunStatus.Error)).Count() == 0)
                    {
                        runModel.final_Run_Status = EStatus.Pass;
                    }
                    else
                    {
                        runModel.final_Run_Status = EStatus.Error;
                    }
                }




                // Because this runs in finally, a cancelled run is stored as Stopped before the
                // exception reaches RunAction's catch.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    DBHelper.Save_View_Regression_Results(runModel, BIConnectionOne, TestPlan);
                    if (BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI || BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI)
                    {
                        DBHelper.UpdateTestCaseRun_powerbi(runModel, BIConnectionOne, TestPlan, Settings);
                    }
                });
            }
            // As in the synchronous method, a rethrown cancellation skips these lines, leaving
            // run_completed false.
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Exit Report Id:" + runModel.Id + "=>" + runModel.Path);
            runModel.run_completed = true;
            return is_cancel;
        }
    }
}
