/*
 * Benchmarks dashboard models for a BI regression view model, either a selected batch run in
 * parallel or a single dashboard. BenchmarkSelectedDashboards gathers the selected models and sets
 * up a cancellation source, the busy indicator and a timer. It then awaits
 * BenchmarkSelectedModels, which checks BI sessions for the models' users, resets each model's
 * status and runs model.Benchmark inside a Parallel.ForEach bounded by Settings.ParallelReports.
 * After the run the collection is saved on a worker thread, while a cancellation marks every
 * selected model as aborted. Each path picks the run type from the Settings flags in the same
 * order and refreshes DashboardCollection through ApplicationDispatcher.
 */
using Selvivik.Common;
using Selvivik.Common.Asynchronous;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;

namespace Selvivik.TestPlans.ViewModel
{
	public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
	{
		/// <summary>
		/// Benchmarks models one call at a time through BenchmarkModel; Count carries over between
		/// calls and is used only in the progress log against Models.Count.
		/// </summary>
		private sealed class DashboardBenchmarkRun
		{
			public int Count;

			public BIRegressionViewModel ViewModel;

			public List<DashboardModel> Models;

			/// <summary>
			/// Shows the creating text and refreshes the grid through the dispatcher, copies the
			/// view model's settings, picks the run type, runs the benchmark with the configured
			/// timeout, then logs progress such as "Benchmarked : 3/10 pages" and refreshes again.
			/// </summary>
			public void BenchmarkModel(DashboardModel model)
			{
				ConfigurationHelper.SetCultureSettings();
				model.BenchmarkResult = "Creating....";
				model.BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
				ApplicationDispatcher.Instance.Dispatch(delegate
				{
					ViewModel.OnPropertyChanged(() => ViewModel.DashboardCollection);
				});
				model.Settings = ViewModel.Settings;
				if (ViewModel.Settings.Only_Dashboard)
				{
					model.DashboardBenchmarkType = DashBoardRunTypes.OnlyDashboard;
				}
				else if (ViewModel.Settings.Only_Prompts)
				{
					model.DashboardBenchmarkType = DashBoardRunTypes.OnlyPrompts;
				}
				else
				{
					model.DashboardBenchmarkType = DashBoardRunTypes.Default;
				}
				model.Benchmark(ViewModel.Settings.TimeOut);
				Count++;
				Logger4Net.Write(LogLevel.Info, string.Format("Benchmarked : {0}/{1} pages", Count, Models.Count));
				ApplicationDispatcher.Instance.Dispatch(delegate
				{
					ViewModel.OnPropertyChanged(() => ViewModel.DashboardCollection);
				});
			}
		}

		/// <summary>
		/// Runs one model's benchmark with the busy indicator shown, then refreshes the grid,
		/// reloads the model's final status and clears the indicator, in that order.
		/// </summary>
		private sealed class SingleDashboardBenchmark
		{
			public DashboardModel model;

			public BIRegressionViewModel ViewModel;

			public void Run()
			{
				ViewModel.Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
				ConfigurationHelper.SetCultureSettings();
				model.Settings = ViewModel.Settings;
				if (ViewModel.Settings.Only_Dashboard)
				{
					model.DashboardBenchmarkType = DashBoardRunTypes.OnlyDashboard;
				}
				else if (ViewModel.Settings.Only_Prompts)
				{
					model.DashboardBenchmarkType = DashBoardRunTypes.OnlyPrompts;
				}
				else
				{
					model.DashboardBenchmarkType = DashBoardRunTypes.Default;
				}
				model.Benchmark(ViewModel.Settings.TimeOut);
				ApplicationDispatcher.Instance.Dispatch(delegate
				{
					ViewModel.OnPropertyChanged(() => ViewModel.DashboardCollection);
				});
				ReloadBenchmarkFinalStatus(model);
				ViewModel.Is_BusyModel.SetBusyIndicator(isBusy: false);
			}
		}

		private async void BenchmarkSelectedDashboards()
		{
			IsStopEnable = true;
			List<DashboardModel> selectedModels = DashboardCollection.Where((DashboardModel d) => d.IsSelected).ToList();
			// With nothing selected, only a non-server instance shows the alert and logs the
			// warning, and the method returns before any cancellation source or timer is created.
			if (selectedModels.Count == 0)
			{
				if (!GlobalSharedData.Instance.IsServer)
				{
					ApplicationDispatcher.Instance.Dispatch(delegate
					{
						RadWindow.Alert(new DialogParameters
						{
							Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032"),
							Header = "Alert",
							Owner = Application.Current.MainWindow
						});
						Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString());
					});
				}
				return;
			}
			// A new CancellationTokenSource is made for each run, and its token is handed to the
			// parallel loop in BenchmarkSelectedModels.
			Task_Canceller = new CancellationTokenSource();
			Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
			bm_timer.Start();
			ConfigurationHelper.SetCultureSettings();
			try
			{
				await BenchmarkSelectedModels(selectedModels, false);
				bm_timer.Stop();
				// Saving runs on a thread-pool thread after the timer stops, and only when the run
				// finishes without throwing.
				await System.Threading.Tasks.Task.Run(() => SaveDashboardCollection(selectedModels));
			}
			catch (OperationCanceledException exception)
			{
				// Cancellation marks every selected model, including ones that already finished,
				// as aborted and dirty, with the abort message in both result fields.
				selectedModels.ForEach(delegate(DashboardModel m)
				{
					m.final_status = EStatus.Aborted;
					m.IsDirty = true;
					m.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
					m.Prompt_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
				});
				Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
				Logger4Net.WriteException(exception);
			}
			catch (Exception exception2)
			{
				Logger4Net.WriteException(exception2);
			}
			finally
			{
				// Clears the stop button, the timer and the busy indicator whether the run
				// completed, was cancelled or failed.
				IsStopEnable = false;
				bm_timer.Stop();
				Is_BusyModel.SetBusyIndicator(isBusy: false);
			}
		}

		private async System.Threading.Tasks.Task BenchmarkSelectedModels(List<DashboardModel> Models, bool isScheduled)
		{
			ConfigurationHelper.SetCultureSettings();
			Is_BusyModel.SetBusyIndicator(isBusy: true, "Checking Connection ...");
			// The users from the models go to the session check of the configured BI software; for
			// a software type not listed here, isConnected stays true.
			List<BIModel> users = GetDistinctBIUsers(Models);
			bool isConnected = true;
			if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
			{
				isConnected = await BIServiceContext.Instance.CheckBISession(users);
			}
			else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
			{
				isConnected = await SAPBOServiceContext.Instance.CheckBISession(users);
			}
			else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
			{
				isConnected = await CognosServiceContext.Instance.CheckBISession(users);
			}
			else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
			{
				isConnected = await TableauServiceContext.Instance.CheckBISession(users);
			}
			else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
			{
				isConnected = await BIPublisherServiceContext.Instance.CheckBISession(users);
			}
			else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
			{
				isConnected = await MicroStrategyServiceContext.Instance.CheckBISession(users);
			}
			// When the session check fails, the method returns before any model is reset or
			// benchmarked.
			if (!isConnected)
			{
				return;
			}
			int count = 0;
			// Every model is reset before the loop starts, so any model the loop never reaches
			// still shows Waiting.
			Models.ForEach(delegate(DashboardModel m)
			{
				m.Access = EStatus.Empty;
				m.IsDirty = true;
				m.BenchmarkResult = "Waiting ...";
				m.Prompt_BenchmarkResult = "Waiting ...";
			});
			// Only OBIEE creates per-user cookies before the run, using the same timeout as the
			// benchmarks.
			if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
			{
				await Cookie_Container.CreateUsersCookie(users, Settings.TimeOut, false);
			}
			Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
			await AsyncDataManager.ExecuteAction(() =>
			{
				ParallelOptions parallelOptions = new ParallelOptions();
				parallelOptions.CancellationToken = Task_Canceller.Token;
				// A ParallelReports value of 0 is treated as 1, so models run one after another; a
				// value of 4 lets up to four benchmark at once.
				parallelOptions.MaxDegreeOfParallelism = ((Settings.ParallelReports == 0) ? 1 : Settings.ParallelReports);
				Parallel.ForEach(Models, parallelOptions, delegate(DashboardModel model, ParallelLoopState loopstate)
				{
					// Break stops later iterations from starting, and this iteration returns
					// without benchmarking its model; the token in parallelOptions can also end
					// the loop with OperationCanceledException, which the caller reports as an
					// abort.
					if (VerifyCancellationToken())
					{
						loopstate.Break();
						return;
					}
					// Called again inside each iteration, since loop iterations may run on threads
					// other than the one where it was called earlier.
					ConfigurationHelper.SetCultureSettings();
					model.BenchmarkResult = "Creating....";
					// BenchmarkUpdate is cleared first and then set to the creating message.
					model.BenchmarkUpdate = string.Empty;
					model.BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
					model.Settings = Settings;
					model.IsDirty = true;
					// Only_Dashboard takes priority when both flags are set, and with neither flag
					// set the run type is Default.
					if (Settings.Only_Dashboard)
					{
						model.DashboardBenchmarkType = DashBoardRunTypes.OnlyDashboard;
					}
					else if (Settings.Only_Prompts)
					{
						model.DashboardBenchmarkType = DashBoardRunTypes.OnlyPrompts;
					}
					else
					{
						model.DashboardBenchmarkType = DashBoardRunTypes.Default;
					}
					model.Benchmark(Settings.TimeOut);
					// count is shared by all iterations and only feeds the progress log line.
					count++;
					Logger4Net.Write(LogLevel.Info, string.Format("Benchmarked : {0}/{1} pages", count, Models.Count));
				});
			});
		}
	}
}
