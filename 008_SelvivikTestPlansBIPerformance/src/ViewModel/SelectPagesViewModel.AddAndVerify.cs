/*
 * Adds dashboard or report pages to the performance collection, verifies them in parallel and
 * fills in benchmark values, writing Benchmark_Results.csv into the stage's output folder.
 * Add_DashOrRep builds the new items on a worker thread and appends them, verifying them first
 * when AutoBenchmarkOrVerify is set, then hands over to Benchmark_Values. Benchmark_Values either
 * verifies the whole collection or benchmarks only the checked items. The busy indicator and
 * busy-cursor events wrap each operation, and finally blocks clear them even after cancellation or
 * errors. TestPlan_Details, PerformanceModel_Collection, Task_Canceller and Benchmark_File_Data
 * are state shared by every method here.
 */
#region Using Directives

using Selvivik.CommonControls.ViewModel;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Common.Data;
using System.Threading;
using Newtonsoft.Json;
using System.Windows.Controls;
#endregion Using Directives

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Properties

        #endregion Properties

        public async void Add_DashOrRep(BIModel model)
        {
            // The busy indicator and the IsBusy=true event set here are undone in the finally
            // block, so they are cleared whichever way the method exits.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            var item = TestPlan_Details;
            CommonEventArgs commonEventArgs = new CommonEventArgs();
            commonEventArgs.Data = TestPlan_Details;
            commonEventArgs.IsBusy = true;
            EventsHandler.RaiseOnBusyCursorChanged(item, commonEventArgs);
            try
            {
                // AddDashboardsOrReports runs on the thread pool so building the pages does not
                // block the caller while the indicator shows.
                var task_data = await Task.Run<PerformanceModelCollection>(() => AddDashboardsOrReports(model));

                // A null or empty result shows the 0xBIV027 message in a dialog and also logs it
                // as an error. Nothing is added to the collection in that case.
                if (task_data != null && task_data.Count > 0)
                {
                    Logger4Net.Write(LogLevel.Debug, string.Format("Found : {0} pages.", task_data.Count));
                    PerformanceModel_Collection.Add(task_data);
                    OnPropertyChanged(() => PerformanceModel_Collection);
                    Logger4Net.Write(LogLevel.Debug, string.Format("Added : {0} pages.", task_data.Count));
                    if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                    {
                        // With AutoBenchmarkOrVerify set, only the new pages are verified here.
                        // Benchmark_Values later takes the same branch and verifies the whole
                        // collection.
                        await Verify(task_data.ToList(), false);
                    }
                    
                    // Storing the plan back in the step's parameters after marking it unsaved
                    // keeps the step's copy in line with the new pages.
                    TestPlan_Details.Has_UnsavedData = true;
                    CurrentStep.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.TestPlan, TestPlan_Details);
                    Logger4Net.Write(LogLevel.Debug, string.Format("Benchmarked : {0} pages.", task_data.Count));
                    // Benchmark_Values is awaited, so the finally block below runs only after the
                    // benchmark or verify pass ends.
                    await Task.Run(async () => await Benchmark_Values());
                }
                else
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
                }
            }
            catch (OperationCanceledException oe)
            {
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan_Details.Name));
                Logger4Net.WriteException(oe);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                // Resetting the indicator is sent through the dispatcher because the code after an
                // await may resume off the UI thread.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {

                    Is_BusyModel.ResetBusyIndicator();
                });
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs() { Data = TestPlan_Details, IsBusy = false });
            }
        }
        /// <summary>
        /// Unlike the other overload, this one does not add the result to
        /// PerformanceModel_Collection and does not verify or benchmark it. It returns the
        /// collection to the caller instead.
        /// </summary>
        public async Task<PerformanceModelCollection> Add_DashOrRep(BIModel model, bool add)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            var item = TestPlan_Details;
            CommonEventArgs commonEventArgs = new CommonEventArgs();
            commonEventArgs.Data = TestPlan_Details;
            commonEventArgs.IsBusy = true;
            EventsHandler.RaiseOnBusyCursorChanged(item, commonEventArgs);
            // Starting with an empty collection means that after a cancellation or an exception
            // the caller gets the empty collection rather than null.
            PerformanceModelCollection task_data = new PerformanceModelCollection();
            try
            {
                 task_data = await Task.Run<PerformanceModelCollection>(() => AddDashboardsOrReports(model));
                // The plan is marked unsaved whenever AddDashboardsOrReports returns, even when it
                // found no pages.
                TestPlan_Details.Has_UnsavedData = true;
                CurrentStep.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.TestPlan, TestPlan_Details);
            }
            catch (OperationCanceledException oe)
            {
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan_Details.Name));
                Logger4Net.WriteException(oe);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {

                    Is_BusyModel.ResetBusyIndicator();
                });
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs() { Data = TestPlan_Details, IsBusy = false });
            }
            return task_data;
        }

        /// <summary>
        /// Verify raises IsBusy=true but never clears it. The callers here clear it in their own
        /// finally blocks.
        /// </summary>
        public async Task Verify(List<PerformanceModel> selectedModels, bool frombrowser = false, List<BIModel> bi_models = null, bool oldcollection = false, string existingtestplanpath = "")
        {
            CommonEventArgs commonEventArgs = new CommonEventArgs();
            commonEventArgs.Data = TestPlan_Details;
            commonEventArgs.IsBusy = true;
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, commonEventArgs);

            await Task.Run(() =>
            {
                ParallelOptions parallelOptions = new ParallelOptions();
                // ParallelOptions rejects zero, so a ParallelReports setting of 0 is mapped to 1.
                // A setting of 4 lets up to four pages verify at the same time.
                parallelOptions.MaxDegreeOfParallelism = Settings.ParallelReports == 0 ? 1 : Settings.ParallelReports;
                // When Task_Canceller is cancelled, Parallel.ForEach throws
                // OperationCanceledException. That exception passes through the awaited Task.Run
                // to the callers' OperationCanceledException handlers.
                parallelOptions.CancellationToken = Task_Canceller.Token;
                Parallel.ForEach(selectedModels, parallelOptions, (run_item, loopstate) =>
                {
                    try
                    {
                        if (VerifyCancellationToken())
                        {
                            // Break lets items that were already scheduled finish but starts no
                            // later ones. This current item returns without being verified.
                            loopstate.Break();
                            return;
                        }
                        // Each item gets a fresh parameter collection and a link to the current
                        // test plan before it is verified.
                        run_item.CreateParameterCollection();
                        run_item.TestPlan_Details = TestPlan_Details;
                        // Tableau items in "javascript" format (compared without regard to case)
                        // are benchmarked through the Tableau model before the common Verify call.
                        // The pool callback is attached only for the TableauJS and TableauJSMobile
                        // browsers.
                        if (run_item.BIModel.BI_Type.softwareType == BISoftware.TABLEAU && run_item.SelectedFormat.Equals("javascript", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (run_item.BIModel.SelectedBrowser == Common.Browser.TableauJS || run_item.BIModel.SelectedBrowser == Common.Browser.TableauJSMobile)
                            {
                                run_item.BrowserPoolDelegate = new PostMessageDelegate(BrowserPoolCallbackMessage);
                            }
                            run_item.Benchmark_TableauModel();
                        }
                        // Blocking on the item's async Verify keeps the loop body synchronous,
                        // which is what Parallel.ForEach expects. An exception from one item is
                        // caught below, so the other items keep running.
                        run_item.Verify().GetAwaiter().GetResult();
                        if (run_item.Status != Selvivik.CommonControls.Model.Performance.EStatus.Complete || run_item.Status != Selvivik.CommonControls.Model.Performance.EStatus.Aborted || run_item.Status != Selvivik.CommonControls.Model.Performance.EStatus.Error || run_item.Status != Selvivik.CommonControls.Model.Performance.EStatus.Inprogress)
                        {
                            // Sends a "Remove" message to the browser pool handler with this
                            // item's browser control, UniqueId and TestCaseId.
                            BrowserPoolCallbackMessage(new Selvivik.Common.Events.CustomDelegateArgs() { Name = "browser", Data = run_item.BrowserControl, Message = run_item.UniqueId, Action = "Remove", Type = Selvivik.Common.Events.CustomEventArgType.Control, Id = run_item.TestCaseId });
                        }
                    }
                    catch (Exception e)
                    { }
           
                });
                // The CSV covers every model in selectedModels, including items skipped after a
                // break. It is then parsed again into Benchmark_File_Data, and the out value from
                // the parser is discarded.
                string file_path = TestPlan_Details.Stage.OutputAbsolutePath + "\\Benchmark_Results.csv";
                CsvWriter.WriteCsv_Performance(selectedModels, file_path);
                Benchmark_File_Data = null;
                Benchmark_File_Data = Csv_Reader.Instance.ParseCsvFile(file_path, out _);
            });
        }
        private async Task Benchmark_Values()
        {
            // The whole pass, including raising the busy-cursor event, runs on a worker thread.
            await Task.Run(async () =>
             {
                 CommonEventArgs commonEventArgs = new CommonEventArgs();
                 commonEventArgs.Data = TestPlan_Details;
                 commonEventArgs.IsBusy = true;
                 EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, commonEventArgs);
                 try
                 {
                     if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                     {
                         await Verify(PerformanceModel_Collection.ToList());
                     }

                     else
                     {
                         await Benchmark_Selected();
                     }
                     // The CSV is written here for both branches, so the Benchmark_Selected path
                     // also produces the results file.
                     CsvWriter.WriteCsv_Performance(PerformanceModel_Collection.ToList(), TestPlan_Details.Stage.OutputAbsolutePath + "\\Benchmark_Results.csv");
                     TestPlan_Details.Has_UnsavedData = true;
                     CurrentStep.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.TestPlan, TestPlan_Details);
                 }
                 catch (OperationCanceledException oe)
                 {
                     Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan_Details.Name));
                     Logger4Net.WriteException(oe);
                 }
                 catch (Exception e)
                 {
                     Logger4Net.WriteException(e);
                 }
                 finally
                 {
                     ApplicationDispatcher.Instance.Dispatch(() =>
                     {

                         Is_BusyModel.ResetBusyIndicator();
                     });
                     EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs() { Data = TestPlan_Details, IsBusy = false });
                 }
             });
        }

        #region Benchmark
        /// <summary>
        /// Works only on checked items. ToList takes a snapshot of each filtered set before the
        /// loop changes any item.
        /// </summary>
        private async Task Benchmark_Selected()
        {
            // With ClearBenchmarkDataOnRun set, the baseline of every checked item is reset before
            // values are read.
            if (Settings.ClearBenchmarkDataOnRun)
            {
                foreach (var item in PerformanceModel_Collection.Where(d => d.IsChecked).ToList())
                {
                    item.Reset_Baseline();
                }
            }
            // Only items whose old benchmark value reads "Not Available" (trimmed, case ignored)
            // fetch output from the job or a CSV. Items that already have a value are left as they
            // are.
            foreach (var item in PerformanceModel_Collection.Where(d => d.IsChecked && d.OldBenchmarkValue.Trim().Equals("Not Available", System.StringComparison.InvariantCultureIgnoreCase)).ToList())
            {
                var download_details = Output.GetOutputFromJobOrCsv(item.ToDownloadDetails());
                // With no downloaded file, the item is left unchanged.
                if (download_details.DownloadFile != null)
                {
                    if (download_details.DownloadFile.FileExtension == FileExtension.CSV)
                    {
                        // A CSV produced with a "Has More Rows" column carries its count in the
                        // first cell. Without that column, the number of rows is converted
                        // to text. Rows[0] requires at least one row to be present.
                        var has_more = download_details.DownloadFile.OriginalData.Rows[0].Table.Columns.Contains("Has More Rows");
                        // For example, a CSV of 120 rows with no "Has More Rows" column gives a
                        // Benchmark_Value of "120".
                        var data_row = has_more ? download_details.DownloadFile.OriginalData.Rows[0][0] : download_details.DownloadFile.OriginalData.Rows.Count;

                        item.Benchmark_Value = data_row.ToString();
                        
                    }
                    else
                    {
                       // For files other than CSV, the value goes into OldBenchmarkValue, and only
                       // when PerformanceCount holds an int. Otherwise the item is left as it was.
                       if(download_details.DownloadFile.PerformanceCount is int performanceCount)
                        {
                            item.OldBenchmarkValue = performanceCount.ToString();
                        }
                    }
                }
            }
        }
        #endregion
        #region Benchmark/Receober THings
       
        #endregion
    }
}
