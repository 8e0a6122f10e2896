/*
 * Connects one running test case to application-wide events, acting only on events that match the
 * test plan and test case it was loaded with, and passing them to run, stop, save, close or
 * navigate actions. OnViewModelLoaded subscribes the handlers first, then reads the plan,
 * connections and compare model from the current step mapping and loads the plan's settings, with
 * a busy indicator shown meanwhile. When the matching test plan closes, the user may be asked
 * about unsaved data, and a confirmed close cancels the task, unsubscribes the handlers and
 * disposes the view model. Static helpers keep one connection per distinct id from a list of
 * compare models, and two duplicate checks run source and target queries through different
 * DBHelper calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
	public partial class RunTestCaseViewModel : SchedulerViewModelBase, IViewModel
	{
		/// <summary>
		/// Clears the run collection and subscribes the six event handlers; UnInitializeData
		/// removes the same six, so any handler added here must also be removed there.
		/// </summary>
		public void InitializeData()
		{
			DataCompareModelRun_Collection.Clear();
			EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
			EventsHandler.OnDCTestCaseSave += EventsHandler_OnDCTestCaseSave;
			EventsHandler.OnDCTestCaseClose += EventsHandler_OnDCTestCaseClose;
			EventsHandler.OnDCTestCaseNavigate += EventsHandler_OnDCTestCaseNavigate;
			EventsHandler.OnDCTestCaseRunClick += EventsHandler_OnDCTestCaseRunClick;
			EventsHandler.OnDCTestCaseStopClick += EventsHandler_OnDCTestCaseStopClick;
		}

		[DebuggerStepThrough]
		public async void OnViewModelLoaded()
		{
			// r is never set to false, so the finally block always clears the busy indicator,
			// including after the early return and after a logged exception.
			bool r = true;
			try
			{
				InitializeData();
				Is_BusyModel.SetBusyIndicator(true, "Loading ...");
				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
				{
					Data = Test_Plan,
					IsBusy = true
				});
				int saveTimer = 0;
				// TryParse leaves saveTimer at 0 when the setting is not a valid integer.
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["RunDataSaveTimer"], out saveTimer);
				// Without a mapping or parameters nothing is loaded, but the finally block still
				// raises the not-busy event with whatever Test_Plan currently holds.
				if (CurrentStep_Mapping == null || CurrentStep_Mapping.Parameters == null)
				{
					return;
				}
				// The as-casts give null when a parameter is missing or of another type, so later
				// use of Test_Plan can throw, which the catch below logs.
				Test_Plan = (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan);
				BIModel_One = (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One) as BIModel);
				BIModel_Two = (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_Two) as BIModel);
				DBModel = (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedDBConnection) as DBModel);
				DataCompare_Model = (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel);
				DataCompareModelRun_Collection.Clear();
				Settings.LoadSettings(Test_Plan.Settings.ToString());
				return;
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
				return;
			}
			finally
			{
				if (r)
				{
					Is_BusyModel.SetBusyIndicator(false);
					EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
					{
						Data = Test_Plan,
						IsBusy = false
					});
				}
			}
		}

		/// <summary>
		/// Matches the event to this test case: for a non-PDF model type e.Id must be 4, for PDF it
		/// must be 2, and the plan Id, plan Name and test case id must all be equal. For example,
		/// ModelType "pdf" upper-cases to "PDF", so an event with Id 2 and matching ids closes this
		/// view.
		/// </summary>
		private void EventsHandler_OnDCTestCaseClose(object sender, CommonEventArgs e)
		{
			if (e.ModelType.ToString().ToUpper() != "PDF")
			{
				if (e.Id == 4 && ((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
				{
					CloseAction();
				}
			}
			else if (e.Id == 2 && ((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
			{
				CloseAction();
			}
		}

		private void EventsHandler_OnDCTestCaseStopClick(object sender, CommonEventArgs e)
		{
			if (e.ModelType.ToString().ToUpper() != "PDF")
			{
				if (e.Id == 4 && ((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
				{
					StopAction();
					return;
				}
			}
			else if (e.Id == 2 && ((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
			{
				StopAction();
			}
		}

		private void EventsHandler_OnDCTestCaseRunClick(object sender, CommonEventArgs e)
		{
			// A run request is ignored while a test case is already running in this view model.
			if (!is_tc_running)
			{
				if (e.ModelType.ToString().ToUpper() != "PDF")
				{
					if (e.Id == 4 && ((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
					{
						// The event Tag is passed on as text to RunAction.
						RunAction(e.Tag.ToString());
						return;
					}
				}
				else if (e.Id == 2 && ((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
				{
					RunAction(e.Tag.ToString());
				}
			}
		}

		private void EventsHandler_OnDCTestCaseSave(object sender, CommonEventArgs e)
		{
			if (e.ModelType.ToString().ToUpper() != "PDF")
			{
				if (e.Id == 4 && ((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
				{
					SaveAction();
					return;
				}
			}
			else if (e.Id == 2 && ((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
			{
				SaveAction();
			}
		}

		private void EventsHandler_OnDCTestCaseNavigate(object sender, CommonEventArgs e)
		{
			if (e.ModelType.ToString().ToUpper() != "PDF")
			{
				if (e.Id == 4 && ((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
				{
					NavigationAction(e.Tag);
					return;
				}
			}
			else if (e.Id == 2 && ((TestPlan)e.Data).Id == Test_Plan.Id && ((TestPlan)e.Data).Name == Test_Plan.Name && ((DataCompareModel)e.Plan).TestCaseId == DataCompare_Model.TestCaseId)
			{
				NavigationAction(e.Tag);
			}
		}

		/// <summary>
		/// Reports no cancellation when no canceller has been created yet.
		/// </summary>
		private bool VerifyCancellationToken()
		{
			bool isCancelled = false;
			bool result;
			if (Task_Canceller != null)
			{
				result = Task_Canceller.IsCancellationRequested;
			}
			else
			{
				result = isCancelled;
			}
			return result;
		}

		/// <summary>
		/// Ignores events whose Data is not a TestPlan or that name a different plan (by Id and
		/// Name).
		/// </summary>
		private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
		{
			if (e.Data == null || !(e.Data is TestPlan))
			{
				return;
			}
			TestPlan testPlan = (TestPlan)e.Data;
			if (testPlan.Id != Test_Plan.Id || testPlan.Name != Test_Plan.Name)
			{
				return;
			}
			// A matching plan is marked closable unless unsaved data changes this below.
			e.Close = true;
			if (Test_Plan.Has_UnsavedData)
			{
				// For an interactive close the user confirms the discard; when the whole
				// application is closing there is no prompt, and instead the close is vetoed and
				// HasUnsavedData is flagged on the event for the caller.
				if (!e.isApplicationClose)
				{
					DialogParameters dialoge_params = new DialogParameters();
					dialoge_params.Owner = Application.Current.MainWindow;
					dialoge_params.DialogStartupLocation = WindowStartupLocation.CenterOwner;
					dialoge_params.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV383").ToString();
					dialoge_params.Closed = delegate(object s, WindowClosedEventArgs args)
					{
						bool? dialogResult = args.DialogResult;
						// Only an explicit true result confirms the close and drops the unsaved
						// flag; false or null keeps the data and sets Close to false.
						if (dialogResult.GetValueOrDefault() & dialogResult != null)
						{
							e.Close = true;
							Test_Plan.Has_UnsavedData = false;
							return;
						}
						e.Close = false;
						Test_Plan.Has_UnsavedData = true;
					};
					RadWindow.Confirm(dialoge_params);
				}
				else
				{
					Test_Plan.Has_UnsavedData = true;
					e.Close = false;
					e.HasUnsavedData = true;
				}
			}
			// On close, the running task is cancelled before the handlers are removed and the view
			// model disposed, so no further events reach it.
			if (e.Close)
			{
				Task_Canceller.Cancel();
				UnInitializeData();
				base.Dispose();
			}
		}

		private void UnInitializeData()
		{
			EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
			EventsHandler.OnDCTestCaseSave -= EventsHandler_OnDCTestCaseSave;
			EventsHandler.OnDCTestCaseClose -= EventsHandler_OnDCTestCaseClose;
			EventsHandler.OnDCTestCaseNavigate -= EventsHandler_OnDCTestCaseNavigate;
			EventsHandler.OnDCTestCaseRunClick -= EventsHandler_OnDCTestCaseRunClick;
			EventsHandler.OnDCTestCaseStopClick -= EventsHandler_OnDCTestCaseStopClick;
		}

		/// <summary>
		/// Returns the first BIModel instance for each distinct BICONN_ID_ONE Id, in order of first
		/// appearance; for models with connection ids 3, 5, 3 the result has two entries, ids 3 and
		/// 5, where the 3 is the object from the first model. Null connections are skipped, and
		/// exceptions are logged and rethrown.
		/// </summary>
		private static List<BIModel> GetDistinctBIUsers_One(List<DataCompareModel> Models)
		{
			List<BIModel> RetModels = new List<BIModel>();
			try
			{
				List<int> distincIds = (from d in Models
				where d.BICONN_ID_ONE != null
				select d.BICONN_ID_ONE.Id).Distinct<int>().ToList<int>();
				foreach (int item in distincIds)
				{
					BIModel firstConnection = (from m in Models
					where m.BICONN_ID_ONE != null && m.BICONN_ID_ONE.Id == item
					select m.BICONN_ID_ONE).FirstOrDefault<BIModel>();
					if (firstConnection != null)
					{
						RetModels.Add(firstConnection);
					}
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
				throw ex;
			}
			return RetModels;
		}

		/// <summary>
		/// Same selection as the BI helpers but over DBCONN_ID_TWO, whose Id is read through a cast
		/// to Repository.
		/// </summary>
		private static List<DBModel> GetDistinctDBUsers_Two(List<DataCompareModel> Models)
		{
			List<DBModel> RetModels = new List<DBModel>();
			try
			{
				List<int> distincIds = (from d in Models
				where d.DBCONN_ID_TWO != null
				select ((Repository)d.DBCONN_ID_TWO).Id).Distinct<int>().ToList<int>();
				foreach (int item in distincIds)
				{
					DBModel firstConnection = (from m in Models
					where m.DBCONN_ID_TWO != null && ((Repository)m.DBCONN_ID_TWO).Id == item
					select m.DBCONN_ID_TWO).FirstOrDefault<DBModel>();
					if (firstConnection != null)
					{
						RetModels.Add(firstConnection);
					}
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
				throw ex;
			}
			return RetModels;
		}

		/// <summary>
		/// Same selection over BICONN_ID_TWO: one BIModel per distinct Id, first occurrence kept.
		/// </summary>
		private static List<BIModel> GetDistinctBIUsers_Two(List<DataCompareModel> Models)
		{
			List<BIModel> RetModels = new List<BIModel>();
			try
			{
				List<int> distincIds = (from d in Models
				where d.BICONN_ID_TWO != null
				select d.BICONN_ID_TWO.Id).Distinct<int>().ToList<int>();
				foreach (int item in distincIds)
				{
					BIModel firstConnection = (from m in Models
					where m.BICONN_ID_TWO != null && m.BICONN_ID_TWO.Id == item
					select m.BICONN_ID_TWO).FirstOrDefault<BIModel>();
					if (firstConnection != null)
					{
						RetModels.Add(firstConnection);
					}
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
				throw ex;
			}
			return RetModels;
		}

		/// <summary>
		/// Same result as GetDistinctBIUsers_One, but exceptions propagate without being logged
		/// here.
		/// </summary>
		private static List<BIModel> GetDistinctBIUsers(List<DataCompareModel> Models)
		{
			List<int> distincIds = (from d in Models
			where d.BICONN_ID_ONE != null
			select d.BICONN_ID_ONE.Id).Distinct<int>().ToList<int>();
			List<BIModel> RetModels = new List<BIModel>();
			foreach (int item in distincIds)
			{
				BIModel firstConnection = (from m in Models
				where m.BICONN_ID_ONE != null && m.BICONN_ID_ONE.Id == item
				select m.BICONN_ID_ONE).FirstOrDefault<BIModel>();
				if (firstConnection != null)
				{
					RetModels.Add(firstConnection);
				}
			}
			return RetModels;
		}

		/// <summary>
		/// The getter creates an empty DataCompareModel on first access, so it never returns null;
		/// only the setter raises PropertyChanged.
		/// </summary>
		public DataCompareModel DataCompare_Model
		{
			get
			{
				DataCompareModel result;
				if ((result = _DataCompare_Model) == null)
				{
					result = (_DataCompare_Model = new DataCompareModel());
				}
				return result;
			}
			set
			{
				_DataCompare_Model = value;
				OnPropertyChanged(() => DataCompare_Model);
			}
		}

		/// <summary>
		/// Runs each non-blank duplicate query through the SQLite helper and returns true if either
		/// the source or target query returns at least one row in its first table; for example, 0
		/// source rows and 2 target rows give true. A blank query counts as 0.
		/// </summary>
		private bool GetDuplicateCountSQLIte(DataCompareRunModel run_model, Queries dupQueries)
		{
			int duplicateRowCount_Src = 0;
			int duplicateRowCount_Tgt = 0;
			if (!string.IsNullOrEmpty(dupQueries.DuplicateQuerySource.Trim()))
			{
				DataSet duplicateResults_Source = DBHelper.ExceuteSQLLIteQuery(Test_Plan, run_model, dupQueries.DuplicateQuerySource);
				if (duplicateResults_Source.Tables.Count > 0 && duplicateResults_Source.Tables[0].Rows.Count > 0)
				{
					duplicateRowCount_Src = duplicateResults_Source.Tables[0].Rows.Count;
				}
			}
			if (!string.IsNullOrEmpty(dupQueries.DuplicateQueryTarget.Trim()))
			{
				DataSet duplicateResults_Source2 = DBHelper.ExceuteSQLLIteQuery(Test_Plan, run_model, dupQueries.DuplicateQueryTarget);
				if (duplicateResults_Source2.Tables.Count > 0 && duplicateResults_Source2.Tables[0].Rows.Count > 0)
				{
					duplicateRowCount_Tgt = duplicateResults_Source2.Tables[0].Rows.Count;
				}
			}
			return duplicateRowCount_Src > 0 || duplicateRowCount_Tgt > 0;
		}

		/// <summary>
		/// Same check as GetDuplicateCountSQLIte but runs the queries through DBHelper.ExecuteQuery
		/// instead of the SQLite helper.
		/// </summary>
		private bool GetDuplicateCount(DataCompareRunModel run_model, Queries dupQueries)
		{
			int duplicateRowCount_Src = 0;
			int duplicateRowCount_Tgt = 0;
			if (!string.IsNullOrEmpty(dupQueries.DuplicateQuerySource.Trim()))
			{
				DataSet duplicateResults_Source = DBHelper.ExecuteQuery(Test_Plan, run_model, dupQueries.DuplicateQuerySource);
				if (duplicateResults_Source.Tables.Count > 0 && duplicateResults_Source.Tables[0].Rows.Count > 0)
				{
					duplicateRowCount_Src = duplicateResults_Source.Tables[0].Rows.Count;
				}
			}
			if (!string.IsNullOrEmpty(dupQueries.DuplicateQueryTarget.Trim()))
			{
				DataSet duplicateResults_Source2 = DBHelper.ExecuteQuery(Test_Plan, run_model, dupQueries.DuplicateQueryTarget);
				if (duplicateResults_Source2.Tables.Count > 0 && duplicateResults_Source2.Tables[0].Rows.Count > 0)
				{
					duplicateRowCount_Tgt = duplicateResults_Source2.Tables[0].Rows.Count;
				}
			}
			return duplicateRowCount_Src > 0 || duplicateRowCount_Tgt > 0;
		}
	}
}
