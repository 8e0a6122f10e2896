/*
 * Runs a test plan's Power BI reports in the background and then compares their results, working
 * from each visual up to its page and then its report. BackgroundRun runs the reports in a bounded
 * parallel loop. For each report it records the start time and Running status, re-saves a report
 * that already exists, starts a new run and saves the run data. It then compares each visual, each
 * page and finally the report, saving results by unique key through the UI dispatcher.
 * BackgroundRunByWorkspace polls the workspace for items still Running while it marks every nested
 * run model of each report as Killed.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Utils;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using System.Collections.Concurrent;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Views;
using Microsoft.Practices.Prism.Events;
using Selvivik.TestPlans.Data;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Security.Cryptography;
using Selvivik.Common.Logging;
using Selvivik.Common.Utils;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using Selvivik.Controls;
using Selvivik.Common.Security;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
#region Run
        private async void BackgroundRun()
        {
            // _maxExecutionCount caps how many reports run at once: with 3 and ten reports, at
            // most three are in progress at a time.
            var p = new ParallelOptions();
            p.MaxDegreeOfParallelism = _maxExecutionCount;
            // The body runs synchronously on worker threads, so MaxDegreeOfParallelism limits whole
            // reports, and this method resumes only after every report has finished.
            await Task.Run(() => Parallel.ForEach(RunModelCollection, p, (runModel, loopstate) =>
            {
                // Break stops later iterations from starting, and the current report returns
                // without running.
                if (VerifyCancellationToken())
                {
                        loopstate.Break();
                        return;
                }

                runModel.StartTime = DateTime.Now;
                runModel.final_runStatus = Selvivik.ArchitectedInterfaces.RunStatus.Running;
                // The loop body runs on worker threads, so the grid refresh is sent to the UI
                // thread through the dispatcher.
                ApplicationDispatcher.Instance.Dispatch(() => this.RunModel.RefreshSelected_command());
                // The cast is outside the try, so the finally that releases the unique key only
                // covers reports whose cast succeeded.
                PBIReport pINReport = (PBIReport)runModel.Model;

               
                try
                {
                    runModel.TestplanRunId = TP_Run_Id;
                    BusyModel = pINReport.BusyModel;
                    pINReport.TestPlan = TestPlan;
                    // GetAwaiter().GetResult() blocks this worker thread and rethrows the task's
                    // own exception rather than an AggregateException, so the catch blocks below
                    // receive it directly.
                    var status = pINReport.Check_Report_Exists(true).GetAwaiter().GetResult();
                    // A report that already exists is marked unsaved and rewritten through
                    // DBHelper before the new run starts.
                    if (status)
                    {
                        pINReport.IsSaved = false;
                        DBHelper.UpdateReports(TestPlan, BIModel, pINReport);
                    }
                    // Run_New must finish before SaveRunData so the saved run data reflects the
                    // new run.
                    pINReport.Run_New(pINReport.Name).GetAwaiter().GetResult();
                    SaveRunData(TP_Run_Id).GetAwaiter().GetResult();
                    Is_BusyModel.SetBusyIndicator(true, "Running ...");
                    ApplicationDispatcher.Instance.Dispatch(() => BusyModel.Message = "Performing Testcases ..");
                    foreach (PBITestCaseBaseRunModel page_run in runModel.Children)
                    {
                        if (VerifyCancellationToken())
                        {
                                // Returning here skips the remaining pages and the report-level
                                // compare, but the finally still releases the report's key.
                                loopstate.Break();
                                return;
                        }

                        page_run.final_runStatus = Selvivik.ArchitectedInterfaces.RunStatus.Running;
                        page_run.Settings = Settings;
                        
                        Logger4Net.Write(LogLevel.Info,"In page parallel Running  testcases");
                        Is_BusyModel.SetBusyIndicator(true, "Running ...");
                        foreach (PBITestCaseBaseRunModel visual_run in page_run.Children)
                        {
                            Logger4Net.Write(LogLevel.Info, "In visual parallel Running  testcases");
                            if (VerifyCancellationToken())
                            {
                                    loopstate.Break();
                                    return;
                            }

                            Is_BusyModel.SetBusyIndicator(true, "Running ...");
                            visual_run.final_runStatus = Selvivik.ArchitectedInterfaces.RunStatus.Running;
                            BusyModel = visual_run.Is_BusyModel;
                            // If Model is not a PBIVisual, the as-cast yields null and this line
                            // throws; the general catch then marks the whole report Failed.
                            visual_run.Run_Data_Count = (visual_run.Model as PBIVisual).Run_Data_Count;;
                            // Visuals are compared first, then their page after all of its
                            // visuals, then the report after all of its pages, so each level
                            // compares results that are already complete.
                            visual_run.Compare();
                            ApplicationDispatcher.Instance.Dispatch(() => this.RunModel.RefreshSelected_command());
                        }
                        Is_BusyModel.SetBusyIndicator(true, "Running ...");
                        page_run.Compare();
                        page_run.run_completed = true;
                       
                        // Each finished page is saved under its own key; the report-level save
                        // below passes true instead.
                        ApplicationDispatcher.Instance.Dispatch(() => SaveCurrentUniqueKeyWise(page_run.UniqueKey));
                    }

                    Logger4Net.Write(LogLevel.Info,"In report compare parallel Running  testcases");
                    Is_BusyModel.SetBusyIndicator(true, "Running ...");
                    runModel.Message = string.Empty;
                    runModel.Settings = Settings;
                    runModel.Compare();
                    runModel.run_completed = true;
                    
                    ApplicationDispatcher.Instance.Dispatch(() => SaveCurrentUniqueKeyWise(runModel.UniqueKey, true));
                }
                catch (OperationCanceledException ex)
                {
                    
                    // Cancellation stops later reports rather than being recorded, so a cancelled
                    // report is not marked Failed.
                    loopstate.Break();
                }
                catch (Exception ex)
                {
                    // The exception is caught inside the iteration, so the other reports keep
                    // running and only this report is marked Failed with the message.
                    Logger4Net.WriteException(ex);
                    runModel.Status = Selvivik.ArchitectedInterfaces.RunStatus.Failed;
                    runModel.Message = ex.Message;
                }
                finally
                {
                    // On every exit from the try, including cancellation and failure, the report's
                    // key moves from the in-use set back to the available queue.
                    _availableKeys.Enqueue(pINReport.UniqueKey);
                    _inUseKeys.Remove(pINReport.UniqueKey);
                    // After a stop, run data for TP_Run_Id is saved again so the partial results
                    // are recorded.
                    if (stopped)
                    {
                        SaveRunData(TP_Run_Id);
                    }
                }
            }));
        }

        private async void BackgroundRunByWorkspace()
        {
            // count starts at 1 so the polling loop body runs at least once.
            int count = 1;
            var task = Task.Factory.StartNew(() =>
            {
                // Every 500 ms this counts workspace descendants whose final_runStatus is Running,
                // and it exits once that count reaches zero.
                while (count > 0)
                {
                    BusyModel.SetBusyIndicator(true, "Running ...");
                    System.Threading.Thread.Sleep(500);
                    count = Workspace.Children.FindItem(p => p.Children).Where(r => r.final_runStatus == Selvivik.ArchitectedInterfaces.RunStatus.Running).Count();
                    
                }
            });

            var options = new ParallelOptions();
            options.MaxDegreeOfParallelism = _maxExecutionCount;
            // Each report's nested run models, as found through FindItem over Children, get both
            // final_runStatus and RunStatus set to Killed.
            Parallel.ForEach(RunModelCollection, options, async (runModel, loopstate) =>
            {
                if (VerifyCancellationToken())
                {
                    loopstate.Break();
                }
                IEnumerable<PBITestCaseBaseRunModel> parev = runModel.Children.FindItem(p => p.Children);
                parev.ToList().ForEach(p => p.final_runStatus = Selvivik.ArchitectedInterfaces.RunStatus.Killed);
                parev.ToList().ForEach(p => p.RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.Killed);
                // Raising the change for RunModelCollection lets bound views pick up the Killed
                // statuses.
                this.OnPropertyChanged(()=>RunModelCollection);
            });
        }
#endregion
    }
}
