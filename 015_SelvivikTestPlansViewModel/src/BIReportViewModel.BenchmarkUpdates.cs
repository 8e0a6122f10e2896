/*
 * Refreshes the logical-query and report-XML benchmarks of a report model, each in an async void
 * handler that receives the model as an object. Both handlers follow the same path: show the busy
 * indicator, check for a BI session through the service context that matches the model's software
 * type, and stop if no session is confirmed. They then add a user cookie for OBIEE, update status
 * on the UI dispatcher, run the benchmark work on the thread pool and reload the final status.
 * Exceptions are caught and logged on the dispatcher, and a finally block restores the UI even
 * after an early return.
 */
using Selvivik.CommonControls.Model.Report;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;

namespace Selvivik.TestPlans.ViewModel
{
	public partial class BIReportViewModel : SchedulerViewModelBase
	{
		/// <summary>
		/// Wraps the model in a LogicalQueryBenchmark so that its MarkRunning and Run methods can
		/// be passed as Action delegates. If the argument is not a ReportModel, the cast below
		/// throws InvalidCastException, which is caught and logged like any other failure.
		/// </summary>
		private async void UpdateLogicalQueryBenchmark(object model)
		{
			Is_BusyModel.SetBusyIndicator(true, string.Format("Updating logical query benchmark"));
			try
			{
				try
				{
					var benchmark = new LogicalQueryBenchmark();
					benchmark._model = (ReportModel)model;
					Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
					bool isConnected = false;
					// If BIModel is null, or its software type matches none of the branches below,
					// isConnected stays false and the method returns without running anything.
					if (benchmark._model.BIModel != null)
					{
						if (benchmark._model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
						{
							isConnected = await BIServiceContext.Instance.CheckBISession(new List<BIModel> { benchmark._model.BIModel });
						}
						else if (benchmark._model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
						{
							isConnected = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel> { benchmark._model.BIModel });
						}
						else if (benchmark._model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
						{
							isConnected = await CognosServiceContext.Instance.CheckBISession(new List<BIModel> { benchmark._model.BIModel });
						}
						else if (benchmark._model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
						{
							isConnected = await TableauServiceContext.Instance.CheckBISession(new List<BIModel> { benchmark._model.BIModel }, false);
						}
						else if (benchmark._model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
						{
							isConnected = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { benchmark._model.BIModel });
						}
						else if (benchmark._model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
						{
							isConnected = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { benchmark._model.BIModel });
						}
					}
					// This early return still passes through the outer finally, so
					// OnLogicalQueryBenchmarkFinished is dispatched in every case.
					if (!isConnected)
					{
						return;
					}
					if (benchmark._model.BIModel != null && benchmark._model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
					{
						// Only OBIEE sessions get a user cookie before the benchmark runs; the
						// other software types skip this step.
						await Cookie_Container.CreateUsersCookie(new List<BIModel> { benchmark._model.BIModel }, Settings.TimeOut, false);
					}
					Is_BusyModel.SetBusyIndicator(true, "Loading ...");
					// MarkRunning is dispatched, while Settings and IsDirty below are set directly
					// on the current thread.
					ApplicationDispatcher.Instance.Dispatch(new Action(benchmark.MarkRunning));
					benchmark._model.Settings = Settings;
					benchmark._model.IsDirty = true;
					// Run executes on a thread-pool thread, and the await resumes only after it
					// finishes. This means the updated callback and the status reload always come
					// after the benchmark work.
					await System.Threading.Tasks.Task.Run(new Action(benchmark.Run));
					ApplicationDispatcher.Instance.Dispatch(new Action(OnLogicalQueryBenchmarkUpdated));
					ReloadBenchmarkFinalStatus(benchmark._model);
				}
				catch (Exception ex)
				{
					// The exception is wrapped in a LogicalQueryBenchmarkError so that its
					// LogException method can be dispatched as a plain Action.
					var error = new LogicalQueryBenchmarkError();
					error.ex = ex;
					ApplicationDispatcher.Instance.Dispatch(new Action(error.LogException));
				}
			}
			finally
			{
				ApplicationDispatcher.Instance.Dispatch(new Action(OnLogicalQueryBenchmarkFinished));
			}
		}

		/// <summary>
		/// Follows the same connection check and cookie steps as the logical query handler, but
		/// sets the status inline in a lambda and runs reportModel.ResultXML_Benchmark as the
		/// benchmark work.
		/// </summary>
		private async void UpdateReportXmlBenchmark(object model)
		{
			Is_BusyModel.SetBusyIndicator(true, string.Format("Updating report xml benchmark.."));
			try
			{
				try
				{
					var reportModel = (ReportModel)model;
					Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
					bool isConnected = false;
					if (reportModel.BIModel != null)
					{
						if (reportModel.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
						{
							isConnected = await BIServiceContext.Instance.CheckBISession(new List<BIModel> { reportModel.BIModel });
						}
						else if (reportModel.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
						{
							isConnected = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel> { reportModel.BIModel });
						}
						else if (reportModel.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
						{
							isConnected = await CognosServiceContext.Instance.CheckBISession(new List<BIModel> { reportModel.BIModel });
						}
						else if (reportModel.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
						{
							isConnected = await TableauServiceContext.Instance.CheckBISession(new List<BIModel> { reportModel.BIModel }, false);
						}
						else if (reportModel.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
						{
							isConnected = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { reportModel.BIModel });
						}
						else if (reportModel.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
						{
							isConnected = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { reportModel.BIModel });
						}
					}
					if (!isConnected)
					{
						return;
					}
					if (reportModel.BIModel != null && reportModel.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
					{
						await Cookie_Container.CreateUsersCookie(new List<BIModel> { reportModel.BIModel }, Settings.TimeOut, false);
					}
					Is_BusyModel.SetBusyIndicator(true, "Loading ...");
					// Marking the benchmark Running also resets final_status to NotRun, so no
					// earlier final status remains while the new run is in progress.
					ApplicationDispatcher.Instance.Dispatch(() =>
					{
						reportModel.REPORTXML_BENCHMARK_STATUS = EStatus.Running;
						reportModel.final_status = EStatus.NotRun;
					});
					reportModel.Settings = Settings;
					reportModel.IsDirty = true;
					await System.Threading.Tasks.Task.Run(() => reportModel.ResultXML_Benchmark());
					// This info entry is written only when ResultXML_Benchmark has returned
					// without throwing.
					Logger4Net.Write(LogLevel.Info,
						GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV269").ToString());
					ReloadBenchmarkFinalStatus(reportModel);
				}
				catch (Exception ex)
				{
					// The lambda captures the exception and writes it on the dispatcher thread.
					ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.WriteException(ex));
				}
			}
			finally
			{
				// Instead of dispatching a finished callback like the logical query handler, this
				// handler raises a change notification for ReportModelCollection and clears the
				// busy indicator directly. This also happens after an early return or a caught
				// error.
				OnPropertyChanged(() => ReportModelCollection);
				Is_BusyModel.SetBusyIndicator(false);
			}
		}
	}
}
