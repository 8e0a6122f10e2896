/*
 * Starts a stress run for the rows ticked in StressDataCollection. With no row ticked, a client
 * shows an alert and logs the error stored under code 0xBIV1100, while a server returns without
 * either. Otherwise it sets a new cancellation source and shows the busy indicator. It then
 * applies the culture settings, verifies the selected rows and executes them on a worker thread. A
 * cancellation or any other exception is logged and shown as an alert on the UI thread. The
 * finally step queues ResetExecutionState on the dispatcher, so the plan returns to idle however
 * the run ended.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel;

public partial class BIStressTestingViewModel : SchedulerViewModelBase
{
	private async void RunButtonFunction()
	{
		// The selection is copied into a list, so ticking or unticking rows during the run does
		// not change which rows are verified and executed.
		List<StressModel> selectedReports = StressDataCollection.Where((StressModel r) => r.IsSelected).ToList();
		if (selectedReports.Count == 0)
		{
			// The alert and the log entry are both inside this branch, so on a server the empty
			// selection leaves no trace at all.
			if (!GlobalSharedData.Instance.IsServer)
			{
				ApplicationDispatcher.Instance.Dispatch(delegate
				{
					RadWindow.Alert(new DialogParameters
					{
						Content = new TextBlock
						{
							MaxWidth = 350.0,
							TextWrapping = TextWrapping.Wrap,
							Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1100")
								.ToString()
						},
						Header = "Alert",
						Owner = Application.Current.MainWindow
					});
					Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1100").ToString());
				});
			}
			return;
		}
		// A new source is created for each run, so a cancel made during an earlier run does not
		// carry into this one.
		Task_Canceller = new CancellationTokenSource();
		Is_BusyModel.SetBusyIndicator(true, "Loading ...");
		try
		{
			ConfigurationHelper.SetCultureSettings();
			// Verification must finish before any report runs; if it throws, ExecuteReports is
			// skipped and control goes to the catch blocks below.
			await Verify(selectedReports.ToList(), false);
			// Reports execute on a pool thread so the UI stays responsive; an
			// OperationCanceledException raised there lands in the first catch.
			await Task.Run(() => ExecuteReports(selectedReports));
		}
		catch (OperationCanceledException ex)
		{
			ApplicationDispatcher.Instance.Dispatch(delegate
			{
				Logger4Net.Write(LogLevel.Fatal, $"{TestPlan.Name} Test Plan Execution Aborted");
				Logger4Net.WriteException(ex);
				RadWindow.Alert(new DialogParameters
				{
					Content = new TextBlock
					{
						MaxWidth = 350.0,
						TextWrapping = TextWrapping.Wrap,
						Text = $"{TestPlan.Name} Test Plan Execution Aborted"
					},
					Header = "Alert",
					Owner = Application.Current.MainWindow
				});
			});
		}
		catch (Exception ex2)
		{
			ApplicationDispatcher.Instance.Dispatch(delegate
			{
				Logger4Net.WriteException(ex2);
				RadWindow.Alert(new DialogParameters
				{
					Content = new TextBlock
					{
						MaxWidth = 350.0,
						TextWrapping = TextWrapping.Wrap,
						Text = ex2.Message
					},
					Header = "Alert",
					Owner = Application.Current.MainWindow
				});
			});
		}
		finally
		{
			// ResetExecutionState is queued on the UI thread rather than called here; it stops the
			// timers and re-enables Run.
			ApplicationDispatcher.Instance.Dispatch(ResetExecutionState);
		}
		// Both catch blocks swallow their exception, so this line is reached after every outcome.
		Is_BusyModel.SetBusyIndicator(false);
	}
}
