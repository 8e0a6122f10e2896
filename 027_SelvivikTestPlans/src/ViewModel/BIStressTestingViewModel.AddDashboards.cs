/*
 * Builds report pages from a BIModel for the stress-testing view model. Both methods run
 * UpdateCollection on a thread-pool task, mark the test plan as having unsaved data, and dispatch
 * a refresh in finally, so the refresh happens even when loading throws. AddButtonFunction also
 * appends the pages to StressDataCollection through the dispatcher, optionally verifies them, then
 * saves them. LoadDashboards only returns the pages. Exceptions are logged, not rethrown.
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
	/// <summary>
	/// Being async void, callers cannot await it, so every failure must be caught inside.
	/// </summary>
	private async void AddButtonFunction(BIModel model)
	{
		Func<Task<StressModelCollection>> operation = () => UpdateCollection(model);
		try
		{
			ConfigurationHelper.SetCultureSettings();
			StressModelCollection reportCollectionFromModel = await Task.Run(operation);
			Logger4Net.Write(LogLevel.Debug, $"Found : {reportCollectionFromModel.Count} pages");
			Action postExecuteOperation = delegate
			{
				// An empty result only triggers the alert; the empty collection is still added
				// below.
				if (reportCollectionFromModel.Count == 0)
				{
					RadWindow.Alert(new DialogParameters
					{
						Content = new TextBlock
						{
							MaxWidth = 350.0,
							TextWrapping = TextWrapping.Wrap,
							Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027")
								.ToString()
						},
						Header = "Alert",
						Owner = Application.Current.MainWindow
					});
					Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
				}
				StressDataCollection.Add(reportCollectionFromModel);
				OnPropertyChanged(() => StressDataCollection);
			};
			ApplicationDispatcher.Instance.Dispatch(postExecuteOperation);
			// Verification runs only when the shared tree setting enables automatic benchmarking
			// or verification.
			if (TreeModelData.Instance.AutoBenchmarkOrVerify)
			{
				await Verify(reportCollectionFromModel.ToList(), false);
			}
			TestPlan.Has_UnsavedData = true;
			await Task.Run(() => SaveDashboardCollection(reportCollectionFromModel.ToList()));
			Logger4Net.Write(LogLevel.Debug, $"Added : {reportCollectionFromModel.Count} pages.");
		}
		catch (Exception ex)
		{
			Logger4Net.WriteException(ex);
		}
		finally
		{
			ApplicationDispatcher.Instance.Dispatch(RefreshAfterAdd);
		}
	}

	public async Task<StressModelCollection> LoadDashboards(BIModel model)
	{
		// Starting with an empty collection means a failed load returns no pages instead of null.
		StressModelCollection collection = new StressModelCollection();
		try
		{
			ConfigurationHelper.SetCultureSettings();
			collection = await Task.Run(() => UpdateCollection(model));
			TestPlan.Has_UnsavedData = true;
			Logger4Net.Write(LogLevel.Debug, $"Added : {collection.Count} pages.");
		}
		catch (Exception ex)
		{
			Logger4Net.WriteException(ex);
		}
		finally
		{
			ApplicationDispatcher.Instance.Dispatch(RefreshAfterLoad);
		}
		return collection;
	}
}
