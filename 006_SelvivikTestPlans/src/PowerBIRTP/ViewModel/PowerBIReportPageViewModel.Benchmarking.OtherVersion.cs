/*
 * Saves a test plan and prepares its workspace viewer, and benchmarks a list of test cases in
 * parallel. WorkspaceSelectedCommand saves the plan, clears the viewer's category list and starts
 * server processes when not running as server. It then publishes WorkspaceCollection into the
 * current step's parameters, raising the busy cursor at the start and clearing it in finally.
 * Benchmarkinitialize marks every test case as Benchmarking and runs CreateBenchmark for each one,
 * bounded by Settings.ParallelReports. It then polls every five seconds until none is Running or
 * NotStarted, and saves the results when WorkspaceCollection.AddtoDB is set. Both methods end by
 * writing the collection into CurrentStep.Parameters.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls;
using Selvivik.Common.Events;
using System.Windows.Threading;
using Selvivik.CommonControls.Model;
using System.Resources;
using Telerik.Windows.Data;
using static Selvivik.Common.DelegateFactory;
using System.Windows.Controls;
using Selvivik.Controls.Browser;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Telerik.Windows.Documents.Spreadsheet.Model;
using ToastNotifications.Messages;
using Selvivik.TestPlans.PowerBIRTP.helpers;
using System.CodeDom;
using System.Security.Policy;
using PBI = Selvivik.CommonControls.Model.PowerBI;
using System.Text.Json;
using static Selvivik.TestPlans.PowerBIRTP.Views.PowerBIReportPage;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, Entities.IViewModel
    {
		/// <summary>
		/// Any exception is logged and swallowed. The finally block always hides the viewer's busy
		/// state and clears the busy cursor, even after a failed save.
		/// </summary>
		private async void WorkspaceSelectedCommand(CommonEventArgs eventArgs)
		{
			try
			{
				BusyModel.SetBusyIndicator(true, "Saving...");
				await this.SaveTestPlanData();
				EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs()
				{
					Data = this.TestPlan,
					IsBusy = true,
				});
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
					// The category list is replaced on the UI thread because the viewer is bound
					// to it.
					this.WorkspaceCollection.CategoryNetModels = new ObservableCollection<PBITestCaseBase>();
					WorkspaceCollection.IsBusyViewer = Visibility.Visible;
				});
				// Server processes are set up only on a client, on a worker thread.
				if(!GlobalSharedData.Instance.IsServer)
				await Task.Run(() =>PageHelper.setServerProcesses(this));
				this.CurrentStep.Parameters[ConstantNames.PBITestCaseBaseModel_Collection] = WorkspaceCollection;
               OnPropertyChanged(() => WorkspaceCollection);
            }
			catch (Exception e)
			{
				Logger4Net.WriteException(e);
			}
			finally
			{
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
					WorkspaceCollection.IsBusyViewer = Visibility.Collapsed;
				});
				EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs()
				{
					Data = this.TestPlan,
					IsBusy = false,
				});
			}
		}
		


		public async Task Benchmarkinitialize(List<PBITestCaseBase> reportModels, bool issearch)
		{
			try
			{
				List<PBITestCaseBase> finalList = reportModels;
				int Count = 0;
				int rp_count = 0;
				int count = finalList.Count;

				await Task.Run(() =>
				{
					ParallelOptions options = new ParallelOptions
					{
						MaxDegreeOfParallelism = Settings.ParallelReports == 0 ? 1 : Settings.ParallelReports,
						CancellationToken = Task_Canceller.Token,
					};
					finalList.ToList().ForEach(p => {

						// Every report is marked Benchmarking before any starts, so the list shows
						// them all as queued.
						p.final_status = ArchitectedInterfaces.RunStatus.Benchmarking;
					});
					
					Parallel.ForEach(finalList, options, (report, loopstate) =>
					{
						// After a cancellation request, Break stops new reports from starting,
						// while reports already running finish. If the options' token is
						// cancelled, Parallel.ForEach throws OperationCanceledException, and the
						// outer catch logs it.
						if (VerifyCancellationToken())
						{
							loopstate.Break();
							return;
						}
						report.final_status = ArchitectedInterfaces.RunStatus.Running;
						// Counts the reports whose status is neither Running nor NotStarted and
						// shows that count as progress.
						rp_count = finalList.Where(r => r.final_status != ArchitectedInterfaces.RunStatus.Running && r.final_status != ArchitectedInterfaces.RunStatus.NotStarted).Count();
						Report_Benchmark_Message = $"Completed {rp_count} of {finalList.Count()}";
							ConfigurationHelper.SetCultureSettings();
							ApplicationDispatcher.Instance.Dispatch(() =>
							{
								report.BenchmarkResult = "Creating....";
								report.BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217");
								OnPropertyChanged(() => Report_Benchmark_Message);
							});
							ConfigurationHelper.SetCultureSettings();
							BusyModel.SetBusyIndicator(true, "Loading ...");
							EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs()
							{
								Data = this.TestPlan,
								IsBusy = true,
							});

							report.BrowserPoolDelegate = BrowserPoolCallbackMessage;

							// Runs the benchmark for this report; the loop's final statuses depend
							// on what it sets.
							CreateBenchmark(report, issearch, true);
							ApplicationDispatcher.Instance.Dispatch(() =>
							{
								OnPropertyChanged(() => report);
							});

						Count++;
						Logger4Net.Write(LogLevel.Info,string.Format("Benchmarked : {0}/{1} pages",Count,finalList.Count));
					});
				});

				await Task.Run(() =>
				{
					// Polls every 5 s until no report is Running or NotStarted. For example, with
					// 10 reports and 3 still Running, the message reads "Completed 7 of 10". A
					// report that stays in either state keeps the loop going.
					while(count > 0)
					{
						Thread.Sleep(5000);
						count = finalList.ToList().Where(r => r.final_status == ArchitectedInterfaces.RunStatus.Running || r.final_status == ArchitectedInterfaces.RunStatus.NotStarted).Count();
						Report_Benchmark_Message = $"Completed {finalList.Count()-count} of {finalList.Count()}";
						OnPropertyChanged(() => this.Report_Benchmark_Message);
					}
				});
				// Results are processed only when at least one report ended as Warning, Completed
				// or Error.
				if (finalList.Any(r => r.final_status == ArchitectedInterfaces.RunStatus.Warning || r.final_status == ArchitectedInterfaces.RunStatus.Completed || r.final_status == ArchitectedInterfaces.RunStatus.Error))
				{
					// The shared browser is stopped only when ParallelReports is 0, the
					// single-browser case.
					if (this.BrowserModel.Browser != null && Settings.ParallelReports == 0)
					{
						this.BrowserModel.Browser.Stop();
					}
					
					if (WorkspaceCollection.AddtoDB)
					{
						foreach (var report in finalList)
						{
							if (report.IsPage)
							{
								// When any report in the run ended as Warning or Error, a page
								// with MissingVisuals text is stored as an Error with zero visuals
								// before it is saved.
								if (finalList.Any(r => r.final_status == ArchitectedInterfaces.RunStatus.Warning || r.final_status == ArchitectedInterfaces.RunStatus.Error))
								{
									if (report.ReportDetail != null && !string.IsNullOrWhiteSpace(report.ReportDetail.MissingVisuals))
									{
										report.PageStatus = "Error";
										report.VisualCount = "0";
										report.ErrorMessage = "Missing Visuals";
									}
								}
								SaveTestReport(report);
							}
							else
							{
								// Entries that are not pages are saved as test cases, not as test
								// reports.
								SaveTestCase(report);
							}
						}
					}
						// Disposes the page collection, sets ShouldBreak and clears both busy
						// indicators on the UI thread.
						ApplicationDispatcher.Instance.Dispatch(() =>
						{
							this.WorkspaceCollection.ReportPagesCollection.Dispose();
							ShouldBreak = true;
							BusyModel.ShowBusyIndicator = false;
							EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs()
							{
								Data = this.TestPlan,
								IsBusy = false,
							});
						});
				}
				// Runs whether or not results were saved, so the step always sees the current
				// collection.
				this.CurrentStep.Parameters[ConstantNames.PBITestCaseBaseModel_Collection] = WorkspaceCollection;
				OnPropertyChanged(() => WorkspaceCollection);
			}
			catch (Exception var_e)
			{
				Logger4Net.WriteException(var_e);
			}
		}

    }
}
