/*
 * Helper members for the physical-query step of the test-plan wizard: predicates over chart, tab,
 * query and plan items, alerts and log entries built from keyed messages, step navigation, and
 * removal of queries from both the bound collection and the database. Many helpers work on shared
 * view-model state: PhyQuery_ModelCollection, Is_BusyModel, the IsNext and Can_navigate flags, and
 * SelectedProgressItem within TestPlanSteps. The alert helpers that stop a step end by clearing
 * the busy indicator and setting IsNext to false, so the wizard does not advance.
 * RemoveSelectedQueries runs UI work through ApplicationDispatcher, and its removal work through
 * Parallel.ForEach.
 */
using BusinessObjects.DSWS.Session;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Converter;
using Selvivik.TestPlans.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel;

public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
{
	/// <summary>
	/// Matches a chart item whose name, once trimmed, equals "error" in any letter case. For
	/// example, " Error " matches. A null Name throws.
	/// </summary>
	private static bool IsErrorChartItem(ChartModel r)
	{
		return r.Name.ToUpper().Trim() == "error".ToUpper().Trim();
	}

	/// <summary>
	/// Returns the count of an item already picked by the matching predicate. These count getters
	/// do not check the item's name themselves.
	/// </summary>
	private static int GetErrorChartCount(ChartModel r)
	{
		return r.Count;
	}

	/// <summary>
	/// Same trimmed, case-insensitive match as the error predicate, but against "Running".
	/// </summary>
	private static bool IsRunningChartItem(ChartModel r)
	{
		return r.Name.ToUpper().Trim() == "Running".ToUpper().Trim();
	}

	private static int GetRunningChartCount(ChartModel r)
	{
		return r.Count;
	}

	/// <summary>
	/// The tab predicates only read IsSelected. Which tab kind they apply to depends on the
	/// collection the caller filters.
	/// </summary>
	private static bool IsImportTabSelected(TabModel r)
	{
		return r.IsSelected;
	}

	/// <summary>
	/// Wrappers that call the import, export and remove actions with a null parameter, for use
	/// where a no-argument action is needed.
	/// </summary>
	private void InvokeImportGoUrls()
	{
		ImportGoUrls(null);
	}

	private static bool IsExportTabSelected(TabModel r)
	{
		return r.IsSelected;
	}

	private void InvokeExportGoUrls()
	{
		ExportGoUrls(null);
	}

	private static bool IsRemoveTabSelected(TabModel r)
	{
		return r.IsSelected;
	}

	private void InvokeRemoveAction()
	{
		RemoveAction(null);
	}

	/// <summary>
	/// Shows a modal alert owned by the main window, with text wrapped at 350 pixels. The numbered
	/// variants of this alert show the same text.
	/// </summary>
	private static void AlertBenchmarkDataMissing1()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = "Benchmark data missing.".ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
	}

	private static void AlertResultDataMissing1()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = "Result data missing.".ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
	}

	private static void AlertBenchmarkDataMissing2()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = "Benchmark data missing.".ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
	}

	private static void AlertResultDataMissing2()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = "Result data missing.".ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
	}

	private static void AlertBenchmarkDataMissing3()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = "Benchmark data missing.".ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
	}

	private static void AlertResultDataMissing3()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = "Result data missing.".ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
	}

	private static bool IsSelectedTab(TabModel r)
	{
		return r.IsSelected;
	}

	/// <summary>
	/// Raises a change notification for the query collection so bindings re-read it, then clears
	/// the busy indicator.
	/// </summary>
	private void RefreshPhysicalQueries()
	{
		OnPropertyChanged(() => PhyQuery_ModelCollection);
		Is_BusyModel.SetBusyIndicator(isBusy: false);
	}

	private static bool IsSelectedTab2(TabModel r)
	{
		return r.IsSelected;
	}

	private void RefreshPhysicalQueries2()
	{
		OnPropertyChanged(() => PhyQuery_ModelCollection);
		Is_BusyModel.SetBusyIndicator(isBusy: false);
	}

	/// <summary>
	/// Inverted check that picks the access groups the user has not selected.
	/// </summary>
	private static bool IsGroupNotSelected(AccessGroupsModel g)
	{
		return !g.IsSelected;
	}

	/// <summary>
	/// The alert text is looked up by key in the shared error-message collection, not hard-coded.
	/// </summary>
	private static void ShowBiv273Alert()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
	}

	/// <summary>
	/// Finds the step whose Id is one less than the current one. On the first step no match exists,
	/// so the selection stays unchanged. This requires SelectedProgressItem to be non-null.
	/// </summary>
	private void MoveToPreviousStep()
	{
		ProgressBarItem progressBarItem = TestPlanSteps.Where((ProgressBarItem s) => s.Id == SelectedProgressItem.Id - 1).FirstOrDefault();
		if (progressBarItem != null)
		{
			SelectedProgressItem = progressBarItem;
		}
	}

	private static bool IsQuerySelected(PhysicalQueryModel r)
	{
		return r.IsSelected;
	}

	/// <summary>
	/// Saves a snapshot list of every query in the collection, whether or not it is selected, and
	/// returns the save task for the caller to await.
	/// </summary>
	private Task SaveAllQueries()
	{
		return SaveReportsCollection(PhyQuery_ModelCollection.ToList());
	}

	/// <summary>
	/// Shows and logs the same keyed message, clears the busy indicator, and sets both IsNext and
	/// Can_navigate to false, blocking both advancing and navigation.
	/// </summary>
	private void ShowBiv263AlertAndStop()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
		Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString());
		Is_BusyModel.SetBusyIndicator(isBusy: false);
		IsNext = false;
		Can_navigate = false;
	}

	private static bool IsQuerySelected2(PhysicalQueryModel d)
	{
		return d.IsSelected;
	}

	private static void ShowBiv331Alert()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
	}

	/// <summary>
	/// Jumps straight to the step with Id 3, whatever the current step is. Nothing happens if no
	/// such step exists.
	/// </summary>
	private void MoveToStepThree()
	{
		ProgressBarItem progressBarItem = TestPlanSteps.Where((ProgressBarItem s) => s.Id == 3).FirstOrDefault();
		if (progressBarItem != null)
		{
			SelectedProgressItem = progressBarItem;
		}
	}

	/// <summary>
	/// Turns the busy indicator on before loading. Clearing it is left to the load path.
	/// </summary>
	private void LoadRunHistoryWithBusyIndicator()
	{
		Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading run history ...");
		LoadRunHistory();
	}

	private void MoveToStepFour()
	{
		ProgressBarItem progressBarItem = TestPlanSteps.Where((ProgressBarItem s) => s.Id == 4).FirstOrDefault();
		if (progressBarItem != null)
		{
			SelectedProgressItem = progressBarItem;
		}
	}

	/// <summary>
	/// Settings are always saved. Groups are saved only while the current step has Id 1 and the
	/// application is not running as a server.
	/// </summary>
	private void SaveSettingsAndGroups()
	{
		SaveTestPlanSettings();
		if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
		{
			SaveTestPlanGroups();
		}
	}

	private void MoveToStepTwo()
	{
		ProgressBarItem progressBarItem = TestPlanSteps.Where((ProgressBarItem s) => s.Id == 2).FirstOrDefault();
		if (progressBarItem != null)
		{
			SelectedProgressItem = progressBarItem;
		}
	}

	/// <summary>
	/// Displays and logs the pending _message, then sets IsNext to false. It does not touch the
	/// busy indicator.
	/// </summary>
	private void ShowMessageAlert()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = _message.ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
		Logger4Net.Write(LogLevel.Error, _message);
		IsNext = false;
	}

	/// <summary>
	/// Identity checks against the current TestPlan. One compares TestPlanId and the other compares
	/// Id.
	/// </summary>
	private bool HasSameTestPlanId(TestPlan p)
	{
		return p.TestPlanId == TestPlan.TestPlanId;
	}

	private bool HasSameId(TestPlan s)
	{
		return s.Id == TestPlan.Id;
	}

	/// <summary>
	/// Name comparison that ignores case and surrounding spaces. It also matches the plan itself,
	/// since it does not exclude the current Id.
	/// </summary>
	private bool HasSameName(TestPlan s)
	{
		return s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim();
	}

	/// <summary>
	/// Shows the keyed alert and blocks advancing, without logging and without clearing the busy
	/// indicator.
	/// </summary>
	private void ShowBiv375Alert()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString().ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
		IsNext = false;
	}

	/// <summary>
	/// Flags another plan that has the same name. Example: an Id of 7 against the current Id 5,
	/// with names "Plan A " and "plan a", returns true. With equal Ids it returns false, so a plan
	/// never clashes with itself.
	/// </summary>
	private bool IsDuplicateName(TestPlan s)
	{
		if (s.Id != TestPlan.Id)
		{
			return s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim();
		}
		return false;
	}

	private void ShowBiv375Alert2()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString().ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
		IsNext = false;
	}

	private void ShowBiv263AlertAndStop2()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
		Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString());
		Is_BusyModel.SetBusyIndicator(isBusy: false);
		IsNext = false;
		Can_navigate = false;
	}

	private static bool IsQuerySelected3(PhysicalQueryModel d)
	{
		return d.IsSelected;
	}

	private static void ShowBiv331Alert2()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
	}

	/// <summary>
	/// Moves to the step whose Id is one more than the current one. On the last step nothing
	/// matches and the selection is kept.
	/// </summary>
	private void MoveToNextStep()
	{
		ProgressBarItem progressBarItem = TestPlanSteps.Where((ProgressBarItem s) => s.Id == SelectedProgressItem.Id + 1).FirstOrDefault();
		if (progressBarItem != null)
		{
			SelectedProgressItem = progressBarItem;
		}
	}

	private void MoveToNextStep2()
	{
		ProgressBarItem progressBarItem = TestPlanSteps.Where((ProgressBarItem s) => s.Id == SelectedProgressItem.Id + 1).FirstOrDefault();
		if (progressBarItem != null)
		{
			SelectedProgressItem = progressBarItem;
		}
	}

	private Task SaveAllQueries2()
	{
		return SaveReportsCollection(PhyQuery_ModelCollection.ToList());
	}

	/// <summary>
	/// Only writes the keyed message to the error log and shows nothing to the user.
	/// </summary>
	private static void LogBiv267()
	{
		Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV267").ToString());
	}

	private static void LogBiv268()
	{
		Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV268").ToString());
	}

	/// <summary>
	/// Picks queries not yet persisted, by reading IsSaved.
	/// </summary>
	private static bool IsNotSaved(PhysicalQueryModel s)
	{
		return !s.IsSaved;
	}

	/// <summary>
	/// Removes the selected queries after the user confirms. Each one is removed from the bound
	/// collection on the dispatcher and dropped from the database by its TestCaseId.
	/// </summary>
	private void RemoveSelectedQueries()
	{
		try
		{
			// Takes a snapshot of the selection, so removing items from the collection does not
			// disturb the loop below.
			List<PhysicalQueryModel> list = PhyQuery_ModelCollection.Where((PhysicalQueryModel r) => r.IsSelected).ToList();
			if (list == null || list.Count == 0)
			{
				// With nothing selected, the keyed alert is shown and logged, and the method
				// returns. The finally block still clears the busy indicator.
				ApplicationDispatcher instance = ApplicationDispatcher.Instance;
				Action showAlert = delegate
				{
					RadWindow.Alert(new DialogParameters
					{
						Content = new TextBlock
						{
							MaxWidth = 350.0,
							TextWrapping = TextWrapping.Wrap,
							Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString()
						},
						Header = "Alert",
						Owner = Application.Current.MainWindow
					});
					Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
					Is_BusyModel.SetBusyIndicator(isBusy: false);
				};
				instance.Dispatch(showAlert);
				return;
			}
			// isConfirmed is read right after Dispatch returns. The check therefore only sees the
			// user's answer if Dispatch runs the delegate before returning.
			bool isConfirmed = false;
			ApplicationDispatcher.Instance.Dispatch(new Action(delegate
			{
				isConfirmed = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
				Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
			}));
			if (!isConfirmed)
			{
				Is_BusyModel.SetBusyIndicator(isBusy: false);
				return;
			}
			int result = 0;
			// The parallel limit comes from the SaveRecordsInParallel setting. A value that fails
			// to parse leaves result at 0, and 0 becomes 1, so removal runs one at a time. For
			// example, "4" allows four removals at once.
			int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out result);
			ParallelOptions parallelOptions = new ParallelOptions();
			// In .NET, -1 means no limit, and other negative values make Parallel.ForEach throw.
			// The catch below would then show the failure alert.
			parallelOptions.MaxDegreeOfParallelism = ((result == 0) ? 1 : result);
			// Each removal updates the collection on the dispatcher, then calls DropReport from a
			// worker thread.
			Parallel.ForEach(list, parallelOptions, delegate(PhysicalQueryModel report)
			{
				ApplicationDispatcher.Instance.Dispatch(new Action(delegate
				{
					PhyQuery_ModelCollection.Remove(report);
				}));
				DBHelper.DropReport(report.TestCaseId, BIModel);
			});
			// Notifies bindings after every removal has finished, so the view refreshes once.
			OnPropertyChanged(() => PhyQuery_ModelCollection);
		}
		catch
		{
			// Any failure in confirmation, parsing or removal ends here. The keyed failure message
			// is shown and logged on the UI thread.
			ApplicationDispatcher.Instance.Dispatch(new Action(delegate
			{
				RadWindow.Alert(new DialogParameters
				{
					Content = new TextBlock
					{
						MaxWidth = 350.0,
						TextWrapping = TextWrapping.Wrap,
						Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString()
					},
					Header = "Alert",
					Owner = Application.Current.MainWindow
				});
				Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
			}));
		}
		finally
		{
			// Runs on every exit path, including the early returns, so the busy indicator is
			// cleared even when it was cleared just before.
			ApplicationDispatcher.Instance.Dispatch(new Action(delegate
			{
				Is_BusyModel.SetBusyIndicator(isBusy: false);
			}));
		}
	}

	private static bool IsQuerySelectedForRemove(PhysicalQueryModel r)
	{
		return r.IsSelected;
	}

	/// <summary>
	/// The same no-selection alert and log as in RemoveSelectedQueries, callable directly. It
	/// clears the busy indicator without going through the dispatcher.
	/// </summary>
	private void AlertNoQuerySelected()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
		Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
		Is_BusyModel.SetBusyIndicator(isBusy: false);
	}

	/// <summary>
	/// Single-item form of the parallel loop body. The collection change goes to the dispatcher,
	/// and the database drop runs on the calling thread.
	/// </summary>
	private void RemoveQuery(PhysicalQueryModel report)
	{
		ApplicationDispatcher.Instance.Dispatch(new Action(delegate
		{
			PhyQuery_ModelCollection.Remove(report);
		}));
		DBHelper.DropReport(report.TestCaseId, BIModel);
	}

	private static void AlertRemoveFailed()
	{
		RadWindow.Alert(new DialogParameters
		{
			Content = new TextBlock
			{
				MaxWidth = 350.0,
				TextWrapping = TextWrapping.Wrap,
				Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString()
			},
			Header = "Alert",
			Owner = Application.Current.MainWindow
		});
		Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
	}

	/// <summary>
	/// Refreshes the bound collection after removal and clears the busy indicator.
	/// </summary>
	private void RefreshAfterRemove()
	{
		OnPropertyChanged(() => PhyQuery_ModelCollection);
		Is_BusyModel.SetBusyIndicator(isBusy: false);
	}

	/// <summary>
	/// Turns on the busy indicator with a processing caption. A later helper such as
	/// RefreshAfterRemove is left to clear it.
	/// </summary>
	private void ShowProcessingIndicator()
	{
		Is_BusyModel.SetBusyIndicator(isBusy: true, "Processing ...");
	}
}
