/*
 * Creates benchmarks for a list of report models, processing them in parallel on a background
 * task. Each report first gets a fresh Benchmark object. Each worker then applies culture settings
 * and, for a source or target run, creates Tableau user cookies for the matching connection. It
 * next builds the report's parameter collection and calls CreateBenchmark. A shared counter logs
 * progress, and busy indicator and busy cursor events are raised along the way. Once every
 * iteration has ended, DataCompare_Model is announced as changed.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;

using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;

using Excel = Telerik.Windows.Documents.Spreadsheet.Model;

#endregion //Using Directives

namespace Selvivik.TestPlans.BIDataCompare.ViewModel {
    /// <summary>
    /// ViewModel for the reports
    /// </summary>
	public partial class ReportViewModel : SelvivikViewModelBase, IViewModel {        

        #region Methods

        /// <summary>
        /// Creates the benchmark.
        /// </summary>
        /// <param name="reportModels">The reports.</param>
        /// <param name="report_type">Type of the report.</param>
        /// <param name="action">The action.</param>
        public async Task Create_Benchmark(List<DataCompareModel> reportModels, string report_type, string action) {

            ConfigurationHelper.SetCultureSettings();
            this.Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
            #region buildReportMap
            this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs
            {
                Data = this.Test_Plan,
                IsBusy = true
            });
            int Count = 0;
            // Every BenchmarkData is replaced before the parallel loop starts, so no worker reads
            // a previous run's benchmark.
            reportModels.ForEach(report => report.BenchmarkData = new Benchmark());
            await Task.Run(() =>
            {
                // A ParallelReports value of 0 is treated as 1, so reports run one at a time; a
                // value of 4 allows up to four concurrently. Cancelling Task_Canceller makes
                // Parallel.ForEach throw OperationCanceledException, which the await passes to the
                // caller.
                ParallelOptions po = new ParallelOptions
                {
                    MaxDegreeOfParallelism = this.Settings.ParallelReports == 0 ? 1 : this.Settings.ParallelReports,
                    CancellationToken = Task_Canceller.Token
                };
                Parallel.ForEach(reportModels, po, (report, loopstate) =>
                {
                    if (this.VerifyCancellationToken())
                    {
                        // Break stops later iterations from starting, while iterations already
                        // running finish; return ends this one without benchmarking.
                        loopstate.Break();
                        return;
                    }
                    // Culture settings are applied again here so that each worker thread uses them
                    // before parsing or formatting report data.
                    ConfigurationHelper.SetCultureSettings();
                    #region hardCode
                    // Matching ignores case because of ToUpper. Any other report_type skips cookie
                    // creation but still builds parameters and a benchmark.
                    if (report_type.ToUpper() == "SOURCE_REPORT")
                    {
                        this.Is_BusyModel.SetBusyIndicator(true, "Loading Source Report...");
                        EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs
                        {
                            Data = this.Test_Plan,
                            IsBusy = true
                        });
                        if (report.BICONN_ID_ONE != null)
                        {
                            // For a source report, cookies are created only when connection ONE is
                            // a Tableau connection.
                            if (report.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                Cookie_Container.CreateUsersCookie(new List<BIModel> { report.BICONN_ID_ONE }, this.Settings.TimeOut, false);
                            }
                        }
                    }
                    else if (report_type.ToUpper() == "TARGET_REPORT")
                    {
                        this.Is_BusyModel.SetBusyIndicator(true, "Loading Target Report ...");
                        EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs
                        {
                            Data = this.Test_Plan,
                            IsBusy = true
                        });
                        if (report.BICONN_ID_TWO != null)
                        {
                            // For a target report, connection TWO is used instead, under the same
                            // Tableau-only rule.
                            if (report.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                Cookie_Container.CreateUsersCookie(new List<BIModel> { report.BICONN_ID_TWO }, this.Settings.TimeOut, false);

                            }
                        }
                    }
                    #endregion
                    #region parameter
                    // Parameters are built for this report on the same worker, before
                    // CreateBenchmark runs.
                    this.CreateParameterCollectionExecute(report,report_type);
                    #endregion

                    #region CREATING_BENCHMARK   
                    this.Is_BusyModel.SetBusyIndicator(true, "Loading Source Report...");
                    EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs
                    {
                        Data = this.Test_Plan,
                        IsBusy = true
                    });                    
                    CreateBenchmark( report, report_type, action);
                    
                    #endregion
                    // Interlocked is needed because several workers increment Count at once. done
                    // is the finishing order, not the list position: the third report to finish
                    // out of 10 logs 3/10.
                    int done = Interlocked.Increment(ref Count);
                    Logger4Net.Write(LogLevel.Info, $"Benchmarked : {done}/{reportModels.Count} pages");
                });
            });
            // This is raised once, after the background task completes and control returns from
            // the await.
            this.OnPropertyChanged(() => DataCompare_Model);
            #endregion
        }
        #endregion //Methods
    }
}
