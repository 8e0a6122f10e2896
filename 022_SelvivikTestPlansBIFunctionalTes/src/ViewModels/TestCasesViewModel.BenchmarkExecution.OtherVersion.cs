/*
 * Benchmarks test cases in parallel. Each Action test case gets a metadata job that wraps its BI
 * object and connection, plus a task from the current step's plugin. A task-created event is
 * raised for it, and the task then runs unless a baseline report already exists in the log folder.
 */
namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    using Selvivik.ArchitectedInterfaces;
    using Selvivik.Common;
    using Selvivik.Common.Configuration;
    using Selvivik.Common.Controls;
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model;
    using Selvivik.CommonControls.Model.Functional;
    using Selvivik.Controls.XmlSerializer;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;

    public partial class TestCasesViewModel : SelvivikViewModelBase, IViewModel
    {
        private void ExecuteBenchMarkTestCases(List<FunctionalTestCaseModel> testCases)
        {
            // Settings.ParallelRunCount caps how many test cases are handled at once.
            var options = new ParallelOptions { MaxDegreeOfParallelism = this.Settings.ParallelRunCount };

            Parallel.ForEach(testCases, options, async (bmModel, loopstate) =>
            {
                if (bmModel.Type == DataOption.Action)
                {
                    MetaDataJob model = new MetaDataJob();
                    // The new GUID suffix keeps job Ids distinct even when the same test case is
                    // benchmarked again.
                    model.Id = bmModel.Id + Guid.NewGuid().ToString();
                    model.BiObject = bmModel.BiObject;
                    model.Connections.Add(bmModel.BIConnection);
                    IFunctionalTask functionalTask = this.CurrentStep.Plugin.ExecuteTask();
                    CommonEventArgs kr3 = new CommonEventArgs()
                    {
                        Data = functionalTask

                    };
                    EventsHandler.RaiseOnTaskCreated(model, kr3);
                    // For a test case named Sales, the file checked is Sales_Baseline_report.xml
                    // in the log folder. When it exists, the task is announced but not executed.
                    if (!File.Exists(PathSolver.GetFolderPath(PathType.Logs, bmModel.Name + "_Baseline") + "_report.xml"))
                        await functionalTask.Execute(bmModel);
                }

            });

        }
    }
}
