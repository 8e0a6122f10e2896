/*
 * Saves run results, saves or updates the test plan, runs one subject-area query check, and starts
 * a background run-and-save. SaveResultsAsync runs SaveItemResults on a worker thread inside busy
 * signals. SaveTestPlanAsync chooses between insert and update by looking up the plan in
 * TreeModelData. RunSubjectAreaItemAsync runs a physical-query stage and then a logical-query
 * stage, recording a status for each stage and collecting messages on the item. RunInBackground
 * runs RunAndSaveSeparately off the UI thread. The methods share Test_Plan, CurrentStep, Settings
 * and Is_BusyModel.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using EStatus = Selvivik.CommonControls.Model.SubjectArea.EStatus;
using Selvivik.Lib;
using Selvivik.TestPlans;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
	public partial class RunViewModel : SchedulerViewModelBase, IViewModel
	{
		/// <summary>
		/// Shows busy state for the whole save: the busy indicator and a busy-cursor event for
		/// Test_Plan. The work itself runs off the UI thread in SaveItemResults. Any failure is logged and, on a
		/// desktop client only, also alerted. The finally block always clears both busy signals,
		/// even after an exception.
		/// </summary>
		private async Task SaveResultsAsync()
		{
			try
			{
				Is_BusyModel.SetBusyIndicator(isBusy: true, "Saving ...");
				Is_BusyModel.SetBusyIndicator(isBusy: true, "Saving Results ...");
				TestPlan testPlan = Test_Plan;
				Selvivik.Common.Events.CommonEventArgs busyArgs = new Selvivik.Common.Events.CommonEventArgs();
				busyArgs.Data = Test_Plan;
				busyArgs.IsBusy = true;
				EventsHandler.RaiseOnBusyCursorChanged(testPlan, busyArgs);
				// Any exception thrown inside SaveItemResults is rethrown at this await, so it
				// reaches the catch below rather than being lost on the worker thread.
				await Task.Run(new Action(SaveItemResults));
			}
			catch (Exception ex)
			{
				if (!GlobalSharedData.Instance.IsServer)
				{
					RadWindow.Alert(new DialogParameters
					{
						Content = new TextBlock
						{
							MaxWidth = 350.0,
							TextWrapping = TextWrapping.Wrap,
							Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString()
						},
						Header = "Alert",
						Owner = Application.Current.MainWindow
					});
				}
				Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
				Logger4Net.WriteException(ex);
			}
			finally
			{
				Is_BusyModel.SetBusyIndicator(isBusy: false);
				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs
				{
					Data = Test_Plan,
					IsBusy = false
				});
			}
		}

		private async Task SaveTestPlanAsync()
		{
			// The step is marked unsaved first, so an early return or an exception before the
			// database call leaves IsSaved false; it becomes true only after the save succeeds.
			CurrentStep.IsSaved = false;
			// With no plan, or when running as a server, nothing is saved and the step stays
			// unsaved.
			if (Test_Plan == null || GlobalSharedData.Instance.IsServer)
			{
				return;
			}
			Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");
			// Settings are reloaded from the step's Settings parameter when it has one; otherwise
			// the Settings already loaded are kept.
			object parameterValue = CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings);
			if (parameterValue != null)
			{
				Settings.LoadSettings(parameterValue.ToString());
			}
			Logger4Net.Write(LogLevel.Debug, "Saving test plan Data.");
			Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");
			Selvivik.Entities.TestPlanActionDetails testPlanActionDetails = new Selvivik.Entities.TestPlanActionDetails
			{
				TPAction = TestPlanAction.Save,
				TestPlan = Test_Plan
			};
			// Assumes IsSameTestPlanId always matches a plan; if none does, testPlan is null and reading
			// Children throws.
			TestPlan testPlan = TreeModelData.Instance.TestPlanCollection.Where(new Func<TestPlan, bool>(IsSameTestPlanId)).FirstOrDefault();
			TestPlan testPlan2 = testPlan.Children.Where(new Func<TestPlan, bool>(IsSamePlan)).FirstOrDefault();
			// Whether a matching child exists decides the action. With no child the plan is
			// inserted (Add); with one it is updated (Update). The save event is
			// raised before the database call in both branches.
			if (testPlan2 == null)
			{
				testPlanActionDetails.TPAction = TestPlanAction.Add;
				EventsHandler.RaiseOnSave(Test_Plan, new Selvivik.Common.Events.CommonEventArgs
				{
					Data = testPlanActionDetails
				});
				TestPlanManager.SaveToDataBase(Test_Plan);
			}
			else
			{
				testPlanActionDetails.TPAction = TestPlanAction.Update;
				EventsHandler.RaiseOnSave(Test_Plan, new Selvivik.Common.Events.CommonEventArgs
				{
					Data = testPlanActionDetails
				});
				TestPlanManager.UpdateToDatabase(Test_Plan);
			}
			CurrentStep.IsSaved = true;
			Is_BusyModel.ChangeMessage("Saved test plan data..");
		}

		/// <summary>
		/// Although marked async, this method awaits nothing and runs synchronously on the caller's
		/// thread. It changes the given sa_item in place and returns it. flag starts true, and any
		/// failing stage sets it false.
		/// </summary>
		private async Task<SubjectAreaRunItem> RunSubjectAreaItemAsync(BIModel bi_model, SubjectAreaRunItem sa_item)
		{
			string text = string.Empty;
			sa_item.Run_Status = EStatus.Running;
			sa_item.StartTime = DateTime.Now;
			sa_item.EndTime = DateTime.Now;
			sa_item.Disposition = string.Empty;
			string logical_Query = sa_item.Logical_Query;
			string subjectArea_Name = sa_item.SubjectArea_Item.SubjectArea_Name;
			Guid guid = Guid.NewGuid();
			// The "N" format yields 32 hex digits; the first 30 become an identifier shared by
			// both service calls below.
			string text2 = guid.ToString("N").Substring(0, 30);
			bool flag = true;
			sa_item.PhysicalQuery_Run_Status = EStatus.Running.ToString();
			sa_item.QueryResult_Run_Status = EStatus.Running.ToString();
			int timeOut = Settings.TimeOut;
			try
			{
				// text is passed by ref, so the service can add its own error text before this
				// method adds any.
				sa_item.Physical_Query = BIServiceContext.Instance.GetPhysicalQuery(bi_model, logical_Query, text2, timeOut, ref subjectArea_Name, ref text).Trim();
				// The error marker from config is lower-cased, and the query is lower-cased before
				// the check, so the match ignores case.
				string text3 = ConfigSharedData.Instance.ConfigSettings["PhysicalQueryErrorText"].ToString().ToLower().Trim();
				if (!string.IsNullOrEmpty(sa_item.Physical_Query) && !sa_item.Physical_Query.ToLower().Contains(text3))
				{
					sa_item.PhysicalQuery_Run_Status = EStatus.Pass.ToString();
				}
				else if (bi_model.AdvancedDetails_DBConnection != null && DBManager.Test_DBConnection(bi_model.AdvancedDetails_DBConnection))
				{
					// The physical query counts as failed only when a configured database
					// connection tests successfully. Otherwise the branch below marks it NA and
					// keeps flag true, so the whole item does not fail.
					sa_item.PhysicalQuery_Run_Status = EStatus.Fail.ToString();
					if (!string.IsNullOrEmpty(sa_item.Physical_Query) && sa_item.Physical_Query.ToLower().Contains(text3))
					{
						text = text + Environment.NewLine + string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV382").ToString(), text3);
					}
					else
					{
						text = text + Environment.NewLine + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV379").ToString();
					}
					flag = false;
				}
				else
				{
					sa_item.PhysicalQuery_Run_Status = EStatus.NA.ToString();
					flag = true;
				}
			}
			catch (Exception ex2)
			{
				// An exception here fails only the physical-query stage; the logical query below
				// still runs.
				Logger4Net.WriteException(ex2);
				sa_item.PhysicalQuery_Run_Status = EStatus.Fail.ToString();
				flag = false;
			}
			try
			{
				string exception = string.Empty;
				string queryResult = BIServiceContext.Instance.ExecuteLogicalQuery(bi_model, logical_Query, text2, Settings.TimeOut, ref exception);
				// The exception text is appended even when it is empty, which adds a bare newline;
				// the Trim at the end removes leading and trailing newlines.
				text = text + Environment.NewLine + exception;
				sa_item.Run_Result = GetQueryResultTable(queryResult);
				if (sa_item.Run_Result != null && sa_item.Run_Result.Rows.Count > 0)
				{
					sa_item.QueryResult_Run_Status = EStatus.Pass.ToString();
				}
				else
				{
					// A null table or a table with zero rows counts as NORESULTS and sets flag
					// false, even if the physical query passed.
					sa_item.QueryResult_Run_Status = EStatus.NORESULTS.ToString();
					text = text + Environment.NewLine + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV380").ToString();
					flag = false;
				}
			}
			catch (SoapException ex3)
			{
				Logger4Net.WriteException(ex3);
				text = text + Environment.NewLine + ex3.Message;
				// Detail is read in its own try with an empty catch, so an error while reading it
				// cannot skip setting the Fail status below.
				try
				{
					if (ex3.Detail != null)
					{
						text = text + Environment.NewLine + ex3.Detail.InnerText.Replace("\r", string.Empty).Replace("\n", string.Empty);
					}
				}
				catch
				{
				}
				sa_item.QueryResult_Run_Status = EStatus.Fail.ToString();
				flag = false;
			}
			catch (Exception ex4)
			{
				Logger4Net.WriteException(ex4);
				text = text + Environment.NewLine + ex4.Message;
				sa_item.QueryResult_Run_Status = EStatus.Fail.ToString();
				flag = false;
			}
			// Any failed stage gives NORESULTS, never Fail. For example, if the physical query
			// passes but the result has zero rows, Run_Status becomes NORESULTS.
			if (flag)
			{
				sa_item.Run_Status = EStatus.Pass;
			}
			else
			{
				sa_item.Run_Status = EStatus.NORESULTS;
			}
			sa_item.EndTime = DateTime.Now;
			sa_item.Message = text.Trim();
			// run_completed is set only after the end time, message and statuses are all in place.
			sa_item.run_completed = true;
			return sa_item;
		}

		private async void RunInBackground()
		{
			try
			{
				// Because this method is async void, a caller cannot observe its exceptions, so
				// failures from the worker are caught here and logged as warnings instead of
				// crashing the dispatcher.
				await Task.Run(new Action(RunAndSaveSeparately));
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(LogLevel.Warn, ex);
			}
		}
	}
}
