/*
 * Runs a benchmark pass over a list of functional test cases in parallel, loading each case's
 * preview image and views list. For a workbook case with a selected task, it also stores that
 * views list as JSON bytes on the metadata sub-task of the first selected task. The busy indicator
 * and busy-cursor event are raised before the loop and again for each case. Parallelism and
 * cancellation come from Settings and Task_Canceller, and a failure in one case is logged without
 * stopping the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;//System.Windows.Interactivity.dll
using Selvivik.Entities;
using Selvivik.Common;
using System.Collections.ObjectModel;
using Selvivik.CommonControls.Model;
using Selvivik.Controls;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using Selvivik.Common.Data;
using Telerik.Windows.Controls.Diagrams;
using Selvivik.Common.Configuration;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Selvivik.Common.Events;
using Newtonsoft.Json;
using Microsoft.Practices.Prism.Commands;
using System.Threading;
using Selvivik.ArchitectedInterfaces;
using Selvivik.TestPlans.BIFunctionalTestPlan.Data;
using Telerik.Windows.Diagrams.Core;
using Selvivik.TestPlans.BIFunctionalTestPlan.Views;
namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    public partial class TestCasesViewModel: SelvivikViewModelBase, IViewModel
    {
        private async Task PerformBenchmark(List<FunctionalTestCaseModel> testCases)
        {
            BusyModel.SetBusyIndicator(true, "Benchmark Initiated ...");
            EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs()
            {
                Data = this.TestPlan,
                IsBusy = true
            });

            ConfigurationHelper.SetCultureSettings();

            ParallelOptions options = new ParallelOptions();
            // A run count of 0 becomes 1, so a setting of 0 means the cases run one at a time,
            // while 4 would allow four cases at once.
            options.MaxDegreeOfParallelism = Settings.ParallelRunCount == 0 ? 1 : Settings.ParallelRunCount;
            options.CancellationToken = Task_Canceller.Token;

            // Parallel.ForEach blocks, so it is wrapped in Task.Run to keep the awaiting caller
            // free; if the token is cancelled, ForEach throws OperationCanceledException out
            // through this await.
            await  Task.Run(() => Parallel.ForEach(testCases, options, (bmModel, loopstate) =>
            {
                if (this.VerifyCancellationToken())
                {
                    // Break stops new iterations from starting, but cases already running still
                    // finish.
                    loopstate.Break();
                    return;
                }
                try
                {
                    // Loop bodies run on thread-pool threads, not the thread that made the earlier
                    // call, so the culture setup is repeated here.
                    ConfigurationHelper.SetCultureSettings();

                    bmModel.GetPreviewImage().Wait();

                    if (bmModel.IsWorkbookTestCase && bmModel.BiObject != null)
                    {
                        ViewPreviewImage = bmModel.BiObject.Icon;
                    }
                    BusyModel.SetBusyIndicator(true, "Querying ViewsList");
                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs()
                    {
                        Data = this.TestPlan,
                        IsBusy = true
                    });

                    // The workbook's views: the list a views job reads.
                    MetaDataJob job = new MetaDataJob(Guid.NewGuid()) { Type = DataOption.Views };
                    // Result blocks this worker until the views job returns, and the cast expects
                    // the job to yield a List<BIModel>.
                    bmModel.ViewsList = (List<BIModel>)job.GetData(bmModel as ITestCaseModel).Result;

                    var activeTask = bmModel.SelectedTasksCollection.FirstOrDefault();
                    if (bmModel.IsWorkbookTestCase&&activeTask!=null)
                    {
                        var task = activeTask as GetTaskModel;
                        var metaDataJob = task.SubTaskCollection.Where(j => j.Type == DataOption.Metadata).FirstOrDefault();
                        if (metaDataJob != null)
                        {
                            var jsonData = JsonConvert.SerializeObject(bmModel.ViewsList);
                            // An empty views list serializes to "[]", which is stored as zero
                            // bytes instead of two.
                            if (jsonData.Trim() == "[]")
                            {
                                jsonData = string.Empty;
                            }
                            var jsonByte = Encoding.UTF8.GetBytes(jsonData);
                            metaDataJob.Data = jsonByte;
                        }
                    }

                    Logger4Net.Write(LogLevel.Info, $"Benchmarked : {bmModel.Name}");
                }
                catch (Exception ex)
                {
                    // Per-case errors are logged and swallowed so the remaining cases still run.
                    Logger4Net.WriteException(ex);
                }
            }));
        }
    }
}
