/*
 * Runs a batch of catalog view comparisons for one environment run and records the outcome.
 * Run_All_Views_in_All_Tables sends each view in runModel.View_List to RunCatalogView_List, one
 * after another on a server and through Parallel.ForEach otherwise. It then polls the views'
 * Status until none is still running. RunCatalogView_List opens a connection named CNSrc, picks a
 * repository by BI software type, runs the view's comparison queries and sets the view's Status
 * and Regression_Status to Passed or Failed. The batch method then derives
 * runModel.final_Run_Status for Power BI and dispatches saving of the results.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Selvivik.Data;
using Selvivik.Common.Data;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// A cancellation is rethrown as OperationCanceledException after the finally block runs,
        /// so the last three statements are skipped and run_completed is not set. Every normal
        /// return therefore yields false, including when another exception was logged.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Run_All_Views_in_All_Tables(EnvRunModel runModel)
        {
            bool isAborted = false;
            ParallelOptions parallel = new ParallelOptions();
            // This is only the default. The client branch replaces it with the
            // CatalogParallelViews setting, and the server branch runs views one at a time and
            // never reads it.
            parallel.MaxDegreeOfParallelism = Settings.ParallelUsers;
            Is_BusyModel.SetBusyIndicator(true, "Running Views ...");
            runModel.Message = string.Empty;
            Logger4Net.Write(LogLevel.Debug, "Report Id:" + runModel.Id + "=>" + runModel.Path);
            try
            {
                // On a server each view is awaited in turn, so RunCatalogView_List has finished
                // every view before polling starts.
                if (GlobalSharedData.Instance.IsServer)
                {
                    foreach (Catalog_View ve in runModel.View_List)
                    {
                        await RunCatalogView_List(runModel, ve);
                    }
                }
                else
                {
                    // Convert.ToInt32 throws on a non-numeric value. The setter accepts only -1
                    // (no limit) or a positive count and throws for 0 or anything below -1. Either
                    // exception is caught by the general handler below, which logs it, so no views
                    // run.
                    string parallelViews = ConfigSharedData.Instance.ConfigSettings["CatalogParallelViews"].ToString();
                    int parallelCount = Convert.ToInt32(parallelViews);
                    parallel.MaxDegreeOfParallelism = parallelCount;
                    // This marks Regression_Status only. The polling below reads Status, which
                    // RunCatalogView_List sets when each view ends.
                    runModel.View_List.ToList().ForEach(delegate (Catalog_View f)
                    {
                        f.Regression_Status = RunStatus.Running;
                    });
                    // The body is an async delegate, so the wait for the views to finish is left
                    // to the Status polling that follows.
                    Parallel.ForEach(runModel.View_List, parallel, async delegate (Catalog_View ve, ParallelLoopState loopstater)
                    {
                        if (VerifyCancellationTokenViews())
                        {
                            // Break stops iterations after the current one from being started.
                            // Views already under way keep running.
                            loopstater.Break();
                            return;
                        }

                        await RunCatalogView_List(runModel, ve);
                    });
                }

                // Counts views whose Status is Running or Initializing, whether selected or not.
                // If this is 0 the polling task exits at once.
                int run_count = runModel.View_List.Where((Catalog_View r) => r.Status == RunStatus.Running || r.Status == RunStatus.Initializing).Count();
                await System.Threading.Tasks.Task.Run(delegate
                {
                    while (run_count > 0)
                    {
                        // Rechecks every 5 seconds on a pool thread. After the first check, a
                        // Running view counts only if Is_Selected is true, while an Initializing
                        // view counts either way.
                        System.Threading.Tasks.Task.Delay(5000).Wait();
                        run_count = runModel.View_List.Where(delegate (Catalog_View r)
                        {
                            if (!(r.Is_Selected && r.Status == RunStatus.Running))
                            {
                                return r.Status == RunStatus.Initializing;
                            }

                            return true;
                        }).Count();
                    }
                });
            }
            catch (OperationCanceledException ex)
            {
                // Every view is marked Aborted before the exception is rethrown, so the finally
                // block saves aborted statuses.
                isAborted = true;
                try
                {
                    List<Catalog_View> list = runModel.View_List.ToList();
                    list.ForEach(delegate (Catalog_View f)
                    {
                        f.Status = RunStatus.Aborted;
                    });
                }
                catch (Exception ex2)
                {
                    Logger4Net.WriteException(ex2);
                }
                throw ex;
            }
            catch (Exception ex3)
            {
                // Other failures are logged with message code 0xBIV036 and not rethrown. The
                // finally block still derives the status and saves.
                Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Logger4Net.WriteException(ex3);
            }
            finally
            {
                // For BI software other than Power BI, final_Run_Status is left as it was, unless
                // the run was aborted.
                if (isAborted)
                {
                    runModel.final_Run_Status = EStatus.Aborted;
                }
                else if (BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI || BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI)
                {
                    // Precedence is any Aborted view, then any Failed view. For example, statuses
                    // Passed, Failed and Passed give Fail, while Passed and Passed give Success.
                    if (runModel.View_List.Where((Catalog_View p) => p.Status.Equals(RunStatus.Aborted)).Count() > 0)
                    {
                        runModel.final_Run_Status = EStatus.Aborted;
                    }
                    else
                    {
                        if (runModel.View_List.Where((Catalog_View p) => p.Status.Equals(RunStatus.Failed)).Count() == 0)
                        {
                            runModel.final_Run_Status = EStatus.Success;
                        }
                        else
                        {
                            runModel.final_Run_Status = EStatus.Fail;
                        }
                    }
                }

                Selvivik.Common.Behaviors.ApplicationDispatcher instance = Selvivik.Common.Behaviors.ApplicationDispatcher.Instance;
                // Saving is queued through the application dispatcher, so it may run after this
                // method has returned. Power BI runs also update their test case run record.
                instance.Dispatch(delegate
                {
                    Selvivik.TestPlans.Data.DBHelper.Save_View_Regression_Results(runModel, BIConnectionOne, TestPlan);
                    if (BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI || BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI)
                    {
                        Selvivik.TestPlans.Data.DBHelper.UpdateTestCaseRun_powerbi(runModel, BIConnectionOne, TestPlan, Settings);
                    }
                });
            }
            Logger4Net.Write(LogLevel.Debug, "Exit Report Id:" + runModel.Id + "=>" + runModel.Path);
            runModel.run_completed = true;
            return isAborted;
        }
        /// <summary>
        /// Runs the comparison queries for one view and records the view's outcome. Any exception
        /// from connection setup, repository creation or the awaited task is logged, and the view
        /// is marked Failed.
        /// </summary>
        public async System.Threading.Tasks.Task RunCatalogView_List(EnvRunModel runModel, Catalog_View ve)
        {
            DataControlController dataController = new DataControlController();
            Repository repository = null;
            DataTable Result_Datatable = null;
            try
            {
                // Connections whose ImplementationType is SqlServer are opened through the
                // System.Data.Odbc provider. All others use the connection's own Provider.
                dataController.AddConnection("CNSrc", BIConnectionOne.Name, (BIConnectionOne.ImplementationType == ImplType.SqlServer) ? "System.Data.Odbc" : BIConnectionOne.Provider, BIConnectionOne.Connection_String);
                // The work schema name joins the run id and view name with three underscores. Run
                // 42 with view Sales gives "42___Sales".
                WorkschemaModel workschemaModel = new WorkschemaModel(runModel.Id.ToString() + "___" + ve.ViewName);
                workschemaModel.Work_Schema_Source_Name = "_work";
                workschemaModel.Work_Schema_Target_Name = "_work";
                MappingColumnCollection mapColumns = new MappingColumnCollection();
                // The seven listed database types use GetCatalogRepository. Every other software
                // type uses the JDBC repository.
                repository = ((BIConnectionOne.softwareType == BISoftware.SQLServer || BIConnectionOne.softwareType == BISoftware.PostgreSQL || BIConnectionOne.softwareType == BISoftware.MYSQL || BIConnectionOne.softwareType == BISoftware.Dremio || BIConnectionOne.softwareType == BISoftware.Oracle || BIConnectionOne.softwareType == BISoftware.AWSRedShift || BIConnectionOne.softwareType == BISoftware.AzureSynapse) ? EnvtSetupDAL.GetCatalogRepository("CNSrc", workschemaModel, mapColumns) : EnvtSetupDAL.GetCatalogRepositoryJDBC("CNSrc", workschemaModel, mapColumns));
                Queries queries = new Queries();
                await System.Threading.Tasks.Task.Run(delegate
                {
                    // Step 6 has no branch, so only steps 1 to 5 run. Each step has its own try
                    // block, so a failed query is logged, its count keeps its earlier value, and
                    // the next step still runs; a failed comparison query fails the view.
                    bool queryFailed = false;
                    for (int i = 1; i <= 6; i++)
                    {
                        if (i == 1)
                        {
                            try
                            {
                                // Steps 1 to 3 run only when their flag is set. A skipped step
                                // leaves its count at whatever value the view already held, and
                                // that value still counts toward the outcome.
                                if (ve.OnlyinBenchmark)
                                {
                                    ve.only_In_Src_Data = ExecuteQuery(repository, ve.Only_In_Src_Query).Tables[0];
                                    ve.Only_In_Src_Cnt = ve.only_In_Src_Data.Rows.Count;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.Write(LogLevel.Error, "only in Source Query execution Failed. " + ve.Only_In_Src_Query + "=>" + ex.Message);
                                queryFailed = true;
                            }
                        }
                        if (i == 2)
                        {
                            try
                            {
                                if (ve.OnlyinRun)
                                {
                                    ve.only_In_Tgt_Data = ExecuteQuery(repository, ve.Only_In_Target_Query).Tables[0];
                                    ve.Only_In_Target_Cnt = ve.only_In_Tgt_Data.Rows.Count;
                                }
                            }
                            catch (Exception ex2)
                            {
                                Logger4Net.Write(LogLevel.Error, "only in Target Query execution Failed. " + ve.Only_In_Target_Query + "=>" + ex2.Message);
                                queryFailed = true;
                            }
                        }
                        if (i == 3)
                        {
                            try
                            {
                                if (ve.JoinBased_Differences)
                                {
                                    ve.diff_Data = ExecuteQuery(repository, ve.Data_Diff_Query).Tables[0];
                                    ve.Data_Diff_Cnt = ve.diff_Data.Rows.Count;
                                }
                            }
                            catch (Exception ex3)
                            {
                                Logger4Net.Write(LogLevel.Error, "Diff Query execution Failed. " + ve.Data_Diff_Query + "=>" + ex3.Message);
                                queryFailed = true;
                            }
                        }
                        if (i == 4)
                        {
                            try
                            {
                                // Steps 4 and 5 always run. Their failures are only logged and
                                // never fail the view.
                                ve.Benchmark_Data = ExecuteQuery(repository, ve.Benchmark_Query).Tables[0];
                                ve.Benchmark_Cnt = ve.Benchmark_Data.Rows.Count;
                            }
                            catch (Exception ex4)
                            {
                                Logger4Net.Write(LogLevel.Error, "Benchmark Query execution Failed. " + ve.Benchmark_Query + "=>" + ex4.Message);
                            }
                        }
                        if (i == 5)
                        {
                            try
                            {
                                ve.Result_Data = ExecuteQuery(repository, ve.Result_Query).Tables[0];
                                ve.Result_Cnt = ve.Result_Data.Rows.Count;
                            }
                            catch (Exception ex5)
                            {
                                Logger4Net.Write(LogLevel.Error, "Result Query execution Failed. " + ve.Result_Query + "=>" + ex5.Message);
                            }
                        }
                    }

                    // The view fails if any comparison query threw, or if any difference,
                    // target-only or source-only row was found. Benchmark and result counts do not
                    // affect the outcome.
                    if (queryFailed || ve.Data_Diff_Cnt > 0 || ve.Only_In_Target_Cnt > 0 || ve.Only_In_Src_Cnt > 0)
                    {
                        ve.Regression_Status = RunStatus.Failed;
                    }
                    else
                    {
                        ve.Regression_Status = RunStatus.Passed;
                    }

                    ve.Result_Datatable = Result_Datatable;
                    // With 2 difference rows, 0 target-only rows and 3 source-only rows,
                    // Result_Data_Count is 5 and the view is Failed.
                    ve.Result_Data_Count = ve.Data_Diff_Cnt + ve.Only_In_Target_Cnt + ve.Only_In_Src_Cnt;
                    if (ve.Regression_Status == RunStatus.Failed)
                    {
                        ve.Status = RunStatus.Failed;
                        if (ve.Regression_Status == RunStatus.Failed)
                        {
                            // Each failed view appends its name, so the run message lists every
                            // failed view, such as "Sales Failed. Orders Failed. ".
                            runModel.Message += ve.ViewName + " Failed. ";
                            return;
                        }
                    }
                    else
                    {
                        ve.Status = RunStatus.Passed;
                    }
                });
            }
            catch (Exception ex6)
            {
                // Regression_Status and Status are both set to Failed so the polling loop stops
                // counting this view.
                Logger4Net.WriteException(ex6);
                string item = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035");
                ve.Regression_Status = RunStatus.Failed;
                ve.Status = RunStatus.Failed;
            }
        }
    }
}
