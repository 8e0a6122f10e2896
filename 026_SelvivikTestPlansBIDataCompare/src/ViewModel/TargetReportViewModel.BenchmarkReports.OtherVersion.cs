/*
 * Benchmarks a list of report models in parallel against either their source or target connection,
 * chosen by report_type. Progress is shown through the busy indicator and busy-cursor events. Each
 * report gets its parameter collection built before its benchmark is created, and a shared counter
 * logs how many reports have finished. DataCompare_Model change notification is raised once the
 * whole parallel run has ended.
 */
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
	public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
	{
        private async Task BenchmarkReportsAsync(List<DataCompareModel> reportModels, string report_type, string action)
        {
            ConfigurationHelper.SetCultureSettings();
            Is_BusyModel.SetBusyIndicator(isBusy: true, "Checking Connection ...");
            Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
            {
                Data = Test_Plan,
                IsBusy = true
            });
            int Count = 0;
            reportModels.ForEach(new Action<DataCompareModel>(bdv));
            // Task.Run keeps the blocking Parallel.ForEach off the calling thread, so the awaiting
            // caller resumes only after every started iteration has returned.
            await Task.Run(delegate
            {
                // MaxDegreeOfParallelism caps the number of reports processed at once at
                // Settings.MaxConnections.
                Parallel.ForEach(reportModels, new ParallelOptions
                {
                    MaxDegreeOfParallelism = Settings.MaxConnections
                }, delegate(DataCompareModel report, ParallelLoopState loopstate)
                {
                    if (VerifyCancellationToken())
                    {
                        // Break stops new iterations past this index from starting, but iterations
                        // already running still finish their work.
                        loopstate.Break();
                        return;
                    }
                    // Culture is set again here because the loop body runs on thread-pool threads
                    // rather than the thread that made the first call.
                    ConfigurationHelper.SetCultureSettings();
                    // The comparison is case-insensitive through ToUpper. Any other value skips
                    // both branches, but the parameter and benchmark steps below still run.
                    if (report_type.ToUpper() == "SOURCE_REPORT")
                    {
                        Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading Source Report...");
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
                        {
                            Data = Test_Plan,
                            IsBusy = true
                        });
                        if (report.BICONN_ID_ONE != null && report.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            Cookie_Container.CreateUsersCookie(new List<BIModel>
                            {
                                report.BICONN_ID_ONE
                            }, Settings.TimeOut, false);
                        }
                    }
                    else if (report_type.ToUpper() == "TARGET_REPORT")
                    {
                        Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading Target Report ...");
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
                        {
                            Data = Test_Plan,
                            IsBusy = true
                        });
                        if (report.BICONN_ID_TWO != null && report.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            Cookie_Container.CreateUsersCookie(new List<BIModel>
                            {
                                report.BICONN_ID_TWO
                            }, Settings.TimeOut, false);
                        }
                    }
                    CreateParameterCollectionExecute(report, report_type);
                    CreateBenchmark(report, report_type, action);
                    // Interlocked keeps the shared counter exact across threads. With 10 reports,
                    // the log could read "Benchmarked : 3/10 pages", numbered by completion order
                    // rather than list order.
                    int benchmarked = Interlocked.Increment(ref Count);
                    Logger4Net.Write(LogLevel.Info, $"Benchmarked : {benchmarked}/{reportModels.Count} pages");
                });
            });
            OnPropertyChanged(() => DataCompare_Model);
        }
    }
}
