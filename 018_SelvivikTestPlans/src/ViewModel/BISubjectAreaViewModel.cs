/*
 * A view model for editing one subject-area test plan, stepped through Start, Subject Areas, Run
 * and Run History. It holds the TestPlan and a parameter bag (SubjectAreaPrameters) that is
 * attached to whichever step is current, so values written to CurrentStep.Parameters land in that
 * bag. Saving checks the BI connection, plan name and access groups, writes the plan row and then
 * persists the selected subject areas as XML-bearing test cases in parallel. Navigation publishes
 * the current ProgressBarItem with a NavigateToName on the event aggregator;
 * CurrentStepChangeRequest picks it up again only when its unique key matches this instance.
 * Handlers on the shared EventsHandler events are added in the constructor and removed in
 * DisposeViewModel, and most actions do nothing or skip dialogs when GlobalSharedData reports
 * IsServer.
 */
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BISubjectArea.Behaviors;
using Selvivik.TestPlans.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
namespace Selvivik.TestPlans.ViewModel
{
	public partial class BISubjectAreaViewModel : SchedulerViewModelBase, IViewModel
	{
		/// <summary>
		/// Starts as an empty plan, so getters and validation that read TestPlan see a value before
		/// the setter has ever run.
		/// </summary>
		private TestPlan _testPlan = new TestPlan();

		/// <summary>
		/// Created on first read and shared as the current step's Parameters;
		/// CurrentStepChangeRequest may swap in the bag carried by a published step.
		/// </summary>
		private ParametersCollection _SubjectAreaPrameters;

		/// <summary>
		/// Built once from the TestPlan at the time of the first read; a later TestPlan assignment
		/// does not rebuild it unless the setter is used.
		/// </summary>
		private ICollectionView notify;

		private DelegateCommand _saveNotifyCommand;

		private BIModel _selected_bIConnection = new BIModel();

		private BIModel _selected_bIUser = new BIModel();

		private AccessGroupsModelCollection _groupsCollection;

		private ObservableCollection<ProgressBarItem> _testPlanSteps_Tab;

		private ObservableCollection<ProgressBarItem> _testPlanSteps;

		private ProgressBarItem _currentStep;

		private SubjectAreaSettings _settings;

		private SubjectAreaItemCollection _SubjectArea_Collection;

		/// <summary>
		/// Holds the joined validation messages; ValidateTPData writes it only when validation
		/// fails, and the alerts that read it run right after such a failure.
		/// </summary>
		private string _message = string.Empty;

		private DelegateCommand<object> _OpenRunHistoryCommand;

		private DelegateCommand<object> _OpenRunCommand;

		private DelegateCommand _PropertiesCommand;

		private DelegateCommand _saveCommand;

		private DelegateCommand<object> _OpenHomeActionCommand;

		private DelegateCommand<string> _startnavigationCommand;

		/// <summary>
		/// 0 or 1, set by the "Back" and "Next" navigation paths.
		/// </summary>
		private int _RadWizard_SelectedPageIndex;

		/// <summary>
		/// Reading TestPlanSteps for the first time sets this to 4 and then to 3, the number of tab
		/// entries.
		/// </summary>
		private int _columnCount = 2;

		private DelegateCommand<object> _TabSelectionCommand;

		/// <summary>
		/// Turned off while a busy event for this plan's selected tab is in progress.
		/// </summary>
		private bool _menu_enabled = true;

		private SAMenuItem _root;

		private SAMenuItem _SelectedDCITEM;

		public ParametersCollection SubjectAreaPrameters
		{
			get
			{
				if (_SubjectAreaPrameters == null)
				{
					_SubjectAreaPrameters = new ParametersCollection();
				}
				return _SubjectAreaPrameters;
			}
			set
			{
				_SubjectAreaPrameters = value;
				OnPropertyChanged(() => SubjectAreaPrameters);
			}
		}

		/// <summary>
		/// Builds a new collection on every read: the OBIEE-typed children of the first root in
		/// TreeModelData, or an empty collection when the tree has no roots, so adding to the
		/// returned collection changes nothing here.
		/// </summary>
		public BIModelCollection BICollection
		{
			get
			{
				BIModelCollection bIModelCollection = new BIModelCollection();
				if (TreeModelData.Instance.Collection.Count > 0)
				{
					List<BIModel> list = TreeModelData.Instance.Collection.FirstOrDefault().Children.Where((BIModel c) => c.BI_Type.softwareType.Equals(BISoftware.OBIEE)).ToList();
					if (list != null)
					{
						bIModelCollection = new BIModelCollection(list);
					}
					return bIModelCollection;
				}
				return new BIModelCollection();
			}
		}

		/// <summary>
		/// Assigning also copies the plan to the base TestPlan_Details and into the parameter bag,
		/// then recomputes group selection, which reads the new TestPlan and so must come after the
		/// field is set.
		/// </summary>
		public TestPlan TestPlan
		{
			get
			{
				return _testPlan;
			}
			set
			{
				_testPlan = value;
				base.TestPlan_Details = _testPlan;
				SubjectAreaPrameters.SetParameterValue(ConstantNames.TestPlan, _testPlan);
				SetGroupsSelection();
			}
		}

		public ICollectionView Notify
		{
			get
			{
				if (notify == null)
				{
					// Notifications are read for the TestPlan current at first access; each
					// becomes a Notification bound to that same plan.
					ObservableCollection<NotifyModel> notificaitons = TreeModelData.Instance.GetNotificaitons(TestPlan);
					ObservableCollection<Notification> source = new ObservableCollection<Notification>();
					foreach (NotifyModel item in notificaitons)
					{
						new Notification();
						// EMAIL_SUBSCRIPTION "Y" maps to SubscriptionType (saved back as "Y"). Any other value,
						// including null, maps to NotificationType ("N").
						source.Add((!(item.EMAIL_SUBSCRIPTION == "Y")) ? new Notification(item.NAME, item.EMAIL_ADDRESS, Notification.NotificationType.NotificationType, item.ID, TestPlan) : new Notification(item.NAME, item.EMAIL_ADDRESS, Notification.NotificationType.SubscriptionType, item.ID, TestPlan));
					}
					notify = new QueryableCollectionView(source);
				}
				return notify;
			}
			set
			{
				notify = value;
			}
		}

		public DelegateCommand SaveNotifyCommand
		{
			get
			{
				if (_saveNotifyCommand == null)
				{
					_saveNotifyCommand = new DelegateCommand(SaveNotify);
				}
				return _saveNotifyCommand;
			}
		}

		/// <summary>
		/// Runs on the client only: saves the plan first and raises the notify-save event with the
		/// Notify view only if that save did not throw. Being async void, it logs any failure here
		/// because nothing can observe it otherwise.
		/// </summary>
		public async void SaveNotify()
		{
			try
			{
				if (!GlobalSharedData.Instance.IsServer)
				{
					await SaveTestPlanData();
					EventsHandler.RaiseOnNotifySave(this, new CommonEventArgs
					{
						Tag = Notify,
						Plan = TestPlan
					});
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
				Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
			}
		}

		/// <summary>
		/// Setting the collection also mirrors it into the parameter bag so steps sharing the bag
		/// see the same groups.
		/// </summary>
		public AccessGroupsModelCollection GroupsCollection
		{
			get
			{
				return _groupsCollection;
			}
			set
			{
				_groupsCollection = value;
				SubjectAreaPrameters.SetParameterValue(ConstantNames.GroupsCollection, _groupsCollection);
				OnPropertyChanged(() => GroupsCollection);
			}
		}

		/// <summary>
		/// Starts from all groups of the logged-in user; for a saved plan (Id not 0) it loads the
		/// groups stored for it. An empty stored set selects every group, otherwise only groups
		/// with a matching GroupId are selected. Example: user groups 1, 2, 3 and stored group 2
		/// leave only group 2 selected.
		/// </summary>
		private void SetGroupsSelection()
		{
			if (GlobalSharedData.Instance.IsServer)
			{
				return;
			}
			GroupsCollection = new AccessGroupsModelCollection(TreeModelData.Instance.LoginCredentials.AccessGroups.ToList());
			AccessGroupsModelCollection accessGroupsModelCollection = new AccessGroupsModelCollection();
			if (TestPlan != null && TestPlan.Id != 0)
			{
				if (TestPlan.BIModel == null)
				{
					TestPlan.BIModel = new BIModel();
				}
				// The plan is passed to GetTestPlanGroups with a BIModel that carries the
				// currently selected repository, creating the model first if it was null.
				TestPlan.BIModel.Repository = TreeModelData.Instance.SelectedRepository;
				accessGroupsModelCollection = DBManager.GetTestPlanGroups(TestPlan);
			}
			if (accessGroupsModelCollection.Count == 0 && GroupsCollection != null)
			{
				foreach (AccessGroupsModel item in GroupsCollection)
				{
					item.IsSelected = true;
				}
			}
			else if (GroupsCollection != null)
			{
				foreach (AccessGroupsModel model in GroupsCollection)
				{
					if (accessGroupsModelCollection.Where((AccessGroupsModel g) => g.GroupId == model.GroupId).FirstOrDefault() != null)
					{
						model.IsSelected = true;
					}
					else
					{
						model.IsSelected = false;
					}
				}
			}
			// Raised again after the IsSelected flags are changed, since the setter's notification
			// came before the flags were set.
			OnPropertyChanged(() => GroupsCollection);
		}

		public BIModel Selected_bIConnection
		{
			get
			{
				return _selected_bIConnection;
			}
			set
			{
				// The new connection, null included, also becomes TestPlan.BIModel, and
				// UserCollection is re-announced because it is derived from this connection's
				// Mapping.
				_selected_bIConnection = value;
				OnPropertyChanged(() => Selected_bIConnection);
				TestPlan.BIModel = value;
				if (value != null)
				{
					Logger4Net.Write(LogLevel.Debug, value.Name + " selected.");
				}
				OnPropertyChanged(() => UserCollection);
			}
		}

		/// <summary>
		/// Computed on each read from the selected connection's Mapping; an empty collection when
		/// there is no connection or no mapping.
		/// </summary>
		public BIModelCollection UserCollection
		{
			get
			{
				if (Selected_bIConnection != null && Selected_bIConnection.Mapping != null)
				{
					return TreeModelData.Instance.GetUserCollection(Selected_bIConnection.Mapping);
				}
				return new BIModelCollection();
			}
		}

		public BIModel Selected_bIUser
		{
			get
			{
				return _selected_bIUser;
			}
			set
			{
				// Stored as TestPlan.BIModelTwo and, when not null, in the current step's
				// parameters under SelectedBIUser, which the test-case saves read back;
				// CurrentStep must not be null here. The step is marked unsaved.
				_selected_bIUser = value;
				OnPropertyChanged(() => Selected_bIUser);
				TestPlan.BIModelTwo = value;
				if (value != null)
				{
					Logger4Net.Write(LogLevel.Debug, value.Name + " selected.");
					CurrentStep.Parameters.SetParameterValue(ConstantNames.SelectedBIUser, _selected_bIUser);
					CurrentStep.IsSaved = false;
				}
			}
		}

		/// <summary>
		/// Tab-strip copy of the steps, filled by the first read of TestPlanSteps with three
		/// entries and no Run History.
		/// </summary>
		public ObservableCollection<ProgressBarItem> TestPlanSteps_Tab
		{
			get
			{
				if (_testPlanSteps_Tab == null)
				{
					_testPlanSteps_Tab = new ObservableCollection<ProgressBarItem>();
				}
				return _testPlanSteps_Tab;
			}
			set
			{
				if (_testPlanSteps_Tab != value)
				{
					_testPlanSteps_Tab = value;
					OnPropertyChanged(() => TestPlanSteps_Tab);
				}
			}
		}

		/// <summary>
		/// Built once on first read. Text is what CurrentStepChangeRequest compares with
		/// NavigateToName, ignoring case, and Tag is what CurrentStep and TabSelectionAction use to
		/// pick the selected entry. The first read also fills TestPlanSteps_Tab; the null check
		/// stops a second read from adding duplicates.
		/// </summary>
		public ObservableCollection<ProgressBarItem> TestPlanSteps
		{
			get
			{
				if (_testPlanSteps == null)
				{
					_testPlanSteps = new ObservableCollection<ProgressBarItem>();
					_testPlanSteps.Add(new ProgressBarItem
					{
						Id = 1,
						Tab_id = 0,
						IsEnabled = true,
						IsSelected = true,
						Tag = "Properties",
						Text = "Start",
						Progress = 25.0,
						TPType = TPType.SubjectArea
					});
					_testPlanSteps.Add(new ProgressBarItem
					{
						Id = 2,
						Tab_id = 1,
						IsEnabled = true,
						Tag = "Home",
						Text = "Subject Areas",
						Progress = 50.0,
						TPType = TPType.SubjectArea
					});
					_testPlanSteps.Add(new ProgressBarItem
					{
						Id = 3,
						Tab_id = 2,
						IsEnabled = true,
						Tag = "Run",
						Text = "Run",
						Progress = 75.0,
						TPType = TPType.SubjectArea
					});
					_testPlanSteps.Add(new ProgressBarItem
					{
						Id = 4,
						Tab_id = 3,
						IsEnabled = true,
						Tag = "Run History",
						Text = "Run History",
						Progress = 100.0,
						TPType = TPType.SubjectArea
					});
					ColumnCount = _testPlanSteps.Count;
					TestPlanSteps_Tab.Add(new ProgressBarItem
					{
						Id = 1,
						Tab_id = 0,
						IsEnabled = true,
						IsSelected = true,
						Tag = "Properties",
						Text = "Start       >  ",
						Progress = 25.0,
						TPType = TPType.SubjectArea
					});
					TestPlanSteps_Tab.Add(new ProgressBarItem
					{
						Id = 2,
						Tab_id = 1,
						IsEnabled = true,
						Tag = "Home",
						Text = "Subject Areas       >  ",
						Progress = 50.0,
						TPType = TPType.SubjectArea
					});
					TestPlanSteps_Tab.Add(new ProgressBarItem
					{
						Id = 3,
						Tab_id = 2,
						IsEnabled = true,
						Tag = "Run",
						Text = "Run",
						Progress = 75.0,
						TPType = TPType.SubjectArea
					});
					// Overrides the 4 set above, leaving ColumnCount at 3 to match the three tab
					// entries.
					ColumnCount = 3;
				}
				return _testPlanSteps;
			}
		}

		/// <summary>
		/// Clears IsSelected on every entry of both lists and selects the entry with the same Tag.
		/// The empty catch absorbs a missing match: for Tag "Run History" the step list selects it,
		/// the tab list has no such entry and throws, so no tab stays selected; a null value leaves
		/// every step cleared. The change is raised in every case.
		/// </summary>
		public ProgressBarItem CurrentStep
		{
			get
			{
				return _currentStep;
			}
			set
			{
				_currentStep = value;
				try
				{
					TestPlanSteps.ToList().ForEach(delegate(ProgressBarItem c)
					{
						c.IsSelected = false;
					});
					TestPlanSteps.Where((ProgressBarItem r) => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;
					TestPlanSteps_Tab.ToList().ForEach(delegate(ProgressBarItem c)
					{
						c.IsSelected = false;
					});
					TestPlanSteps_Tab.Where((ProgressBarItem r) => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;
				}
				catch
				{
				}
				OnPropertyChanged(() => CurrentStep);
			}
		}

		public SubjectAreaSettings Settings
		{
			get
			{
				if (_settings == null)
				{
					_settings = new SubjectAreaSettings();
				}
				return _settings;
			}
			// Storing into the current step's parameters makes SaveTestPlanData reload these
			// settings from the bag; CurrentStep must be set.
			set
			{
				_settings = value;
				CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, value);
				OnPropertyChanged(() => Settings);
			}
		}

		/// <summary>
		/// Replaced by SaveSubjectAreaTestCases with the collection held in the parameter bag; a
		/// null there falls back to a new empty collection on the next read.
		/// </summary>
		public SubjectAreaItemCollection SubjectArea_Collection
		{
			get
			{
				if (_SubjectArea_Collection == null)
				{
					_SubjectArea_Collection = new SubjectAreaItemCollection();
				}
				return _SubjectArea_Collection;
			}
			set
			{
				_SubjectArea_Collection = value;
				OnPropertyChanged(() => SubjectArea_Collection);
			}
		}

		public DelegateCommand<object> OpenRunHistoryCommand
		{
			get
			{
				if (_OpenRunHistoryCommand == null)
				{
					_OpenRunHistoryCommand = new DelegateCommand<object>(OpenRunHistoryAction);
				}
				return _OpenRunHistoryCommand;
			}
		}

		public DelegateCommand<object> OpenRunCommand
		{
			get
			{
				if (_OpenRunCommand == null)
				{
					_OpenRunCommand = new DelegateCommand<object>(OpenRunAction);
				}
				return _OpenRunCommand;
			}
		}

		public DelegateCommand PropertiesCommand
		{
			get
			{
				if (_PropertiesCommand == null)
				{
					_PropertiesCommand = new DelegateCommand(PropertiesAction);
				}
				return _PropertiesCommand;
			}
		}

		public DelegateCommand SaveCommand
		{
			get
			{
				if (_saveCommand == null)
				{
					_saveCommand = new DelegateCommand(SaveActionNormal);
				}
				return _saveCommand;
			}
		}

		/// <summary>
		/// Runs SaveAction on the thread pool and drops its bool result; as async void it is
		/// fire-and-forget from the command.
		/// </summary>
		private async void SaveActionNormal()
		{
			await Task.Run(() => SaveAction());
		}

		/// <summary>
		/// Marked async without awaits, so it runs to completion synchronously and any failure,
		/// wrapped by Parallel.ForEach in an AggregateException, ends up in the returned Task.
		/// </summary>
		private async Task SaveOrUpdateTestCases()
		{
			BIModel bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
			int result = 0;
			// A missing or unparsable "SaveRecordsInParallel" leaves result at 0, which is treated
			// as 1; "4" allows up to four concurrent saves. ParallelOptions takes -1 as no limit
			// and rejects other negative values.
			int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out result);
			ParallelOptions parallelOptions = new ParallelOptions
			{
				MaxDegreeOfParallelism = ((result == 0) ? 1 : result)
			};
			Parallel.ForEach(SubjectArea_Collection, parallelOptions, delegate(SubjectAreaItem runModel)
			{
				// Tc_Id 0 means a new test case, which is inserted and marked saved; a positive Id
				// is updated only when dirty, and any other item is skipped.
				if (runModel.Tc_Id == 0)
				{
					DBHelper.SaveTestCase(runModel, bi_model, TestPlan);
					runModel.Is_Saved = true;
				}
				else if (runModel.Is_Dirty && runModel.Tc_Id > 0)
				{
					DBHelper.UpdateTestCase(runModel, bi_model, TestPlan);
					runModel.Is_Dirty = false;
				}
			});
		}

		private async Task SaveTestPlanData()
		{
			try
			{
				// The step counts as unsaved until the database call below returns.
				CurrentStep.IsSaved = false;
				if (TestPlan != null)
				{
					if (!GlobalSharedData.Instance.IsServer)
					{
						base.Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");
						try
						{
							// Settings held in the bag are reloaded from their string form; when
							// the bag has none, the current Settings object is stored there. A
							// failure here is logged and the save carries on.
							if (CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings) != null)
							{
								Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
							}
							else
							{
								CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
							}
						}
						catch (Exception exception)
						{
							Logger4Net.WriteException(exception);
						}
						// The plan stores the settings as their string form.
						TestPlan.Settings = Settings.ToString();
						Logger4Net.Write(LogLevel.Debug, "Saving test plan Data.");
						base.Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");
						TestPlanActionDetails testPlanActionDetails = new TestPlanActionDetails
						{
							TPAction = TestPlanAction.Add,
							TestPlan = TestPlan
						};
						// This assumes the parent plan exists in TestPlanCollection. If it is
						// missing, testPlan is null and the exception is logged and passed on to
						// the caller. The plan counts as new when no child has the same Id.
						TestPlan testPlan = TreeModelData.Instance.TestPlanCollection.Where((TestPlan p) => p.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();
						if (testPlan.Children.Where((TestPlan s) => s.Id == TestPlan.Id).FirstOrDefault() == null)
						{
							testPlanActionDetails.TPAction = TestPlanAction.Add;
							// The Add or Update event is raised before the matching database
							// write, so listeners see it even if that write then throws.
							EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs
							{
								Data = testPlanActionDetails
							});
							TestPlanManager.SaveToDataBase(TestPlan);
						}
						else
						{
							testPlanActionDetails.TPAction = TestPlanAction.Update;
							EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs
							{
								Data = testPlanActionDetails
							});
							TestPlanManager.UpdateToDatabase(TestPlan);
						}
						CurrentStep.IsSaved = true;
						base.Is_BusyModel.ChangeMessage("Saved test plan data..");
					}
					else
					{
						// In server mode nothing is written; only the busy message changes.
						base.Is_BusyModel.ChangeMessage("Navigating..Please wait...");
					}
				}
			}
			catch (Exception exception2)
			{
				Logger4Net.WriteException(exception2);
				// Rethrown so SaveAction's catch turns the failure into a false result.
				throw;
			}
		}

		private async Task SaveSubjectAreaTestCases()
		{
			try
			{
				if (TestPlan == null || GlobalSharedData.Instance.IsServer)
				{
					return;
				}
				Logger4Net.Write(LogLevel.Debug, "Saving subject areas.");
				base.Is_BusyModel.ChangeMessage("Saving subject areas.. Please wait...");
				// Selected BI user and the subject-area tree both come from the parameter bag, not
				// from the properties bound in this class.
				BIModel BI_Connection_Model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
				SubjectArea_Collection = (SubjectAreaItemCollection)CurrentStep.Parameters.GetParameterValue(ConstantNames.SubjectArea_Collection);
				DataRow selected_DR = null;
				// For each top-level area, one row is built per selected table item, holding the
				// area name, the item name, its fact-folder flag and an XML table of its selected
				// columns. Example: area Sales with selected item Orders and selected columns Id
				// and Qty gives one row whose Selected Columns holds two inner rows. An area with
				// nothing selected still gets an XML table with no rows.
				foreach (SubjectAreaItem item2 in SubjectArea_Collection)
				{
					DataTable selected_SubjectArea = new DataTable("Selected Subject Areas");
					selected_SubjectArea.Columns.Add(new DataColumn("Subject Area"));
					selected_SubjectArea.Columns.Add(new DataColumn("Subject Area Table Item"));
					selected_SubjectArea.Columns.Add(new DataColumn("Is_FactFolder"));
					selected_SubjectArea.Columns.Add(new DataColumn("Selected Columns"));
					SubjectAreaItemCollection subjectAreaItemCollection = new SubjectAreaItemCollection(item2.Children.Where((SubjectAreaItem r) => r.Is_Selected));
					foreach (SubjectAreaItem item in subjectAreaItemCollection)
					{
						selected_DR = selected_SubjectArea.NewRow();
						selected_DR["Subject Area"] = item2.SubjectArea_Name;
						selected_DR["Subject Area Table Item"] = item.SubjectArea_Name;
						selected_DR["Is_FactFolder"] = item.Is_FactFolder;
						DataTable dataTable = new DataTable("Selected Column Areas");
						dataTable.Columns.Add(new DataColumn("Selected_Columns"));
						SubjectAreaItemCollection subjectAreaItemCollection2 = new SubjectAreaItemCollection(item.Children.Where((SubjectAreaItem r) => r.Is_Selected));
						DataRow dataRow = null;
						foreach (SubjectAreaItem item3 in subjectAreaItemCollection2)
						{
							dataRow = dataTable.NewRow();
							dataRow["Selected_Columns"] = item3.SubjectArea_Name;
							dataTable.Rows.Add(dataRow);
						}
						string dataTableXmlAsString = DBHelper.ConvertDatatableToXML(dataTable);
						selected_DR["Selected Columns"] = dataTableXmlAsString;
						selected_SubjectArea.Rows.Add(selected_DR);
					}
					item2.Selected_Children_Xml = DBHelper.ConvertDatatableToXML(selected_SubjectArea);
				}
				// Task.Run unwraps the Task returned by the lambda, so this await lasts until
				// every parallel save has finished.
				await Task.Run(() => SaveOrUpdateTestCases());
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
				throw;
			}
		}

		/// <summary>
		/// Returns true only when validation passes, the name is unique under the parent plan, and
		/// both save stages have run. Errors inside those stages are logged there and turn the
		/// result false.
		/// </summary>
		public async Task<bool> SaveAction()
		{
			bool isSaved = false;
			try
			{
				if (GlobalSharedData.Instance.IsServer)
				{
					return isSaved;
				}
				// Validation runs before any duplicate-name lookup; on failure the collected
				// message is shown on the UI thread, since SaveAction is usually run through
				// Task.Run.
				isSaved = ValidateTPData();
				if (!isSaved)
				{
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
									Text = _message.ToString()
								},
								Header = "Alert",
								Owner = Application.Current.MainWindow
							});
							Logger4Net.Write(LogLevel.Warn, _message);
						});
					}
					return isSaved;
				}
				if (!GlobalSharedData.Instance.IsServer)
				{
					// The duplicate-name check compares trimmed, upper-cased names among the
					// children of the parent plan found by TestPlanId. A new plan (no child with
					// its Id) clashes with any sibling name; an existing plan clashes only with
					// siblings of another Id. Example: "Plan A " and "plan a" clash. A missing
					// parent throws and is caught below as false.
					TestPlan testPlan = TreeModelData.Instance.TestPlanCollection.Where((TestPlan p) => p.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();
					TestPlan testPlan2 = testPlan.Children.Where((TestPlan s) => s.Id == TestPlan.Id).FirstOrDefault();
					if (testPlan2 == null)
					{
						TestPlan testPlan3 = testPlan.Children.Where((TestPlan s) => s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim()).FirstOrDefault();
						if (testPlan3 != null)
						{
							isSaved = false;
							ApplicationDispatcher.Instance.Dispatch(delegate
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
							});
							return isSaved;
						}
					}
					else
					{
						TestPlan testPlan4 = testPlan.Children.Where((TestPlan s) => s.Id != TestPlan.Id && s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim()).FirstOrDefault();
						if (testPlan4 != null)
						{
							isSaved = false;
							ApplicationDispatcher.Instance.Dispatch(delegate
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
							});
							return isSaved;
						}
					}
				}
				Logger4Net.Write(LogLevel.Debug, "Save selected subject areas on save action.");
				// Busy is shown and announced before the saves; the finally block clears it and
				// raises a busy-false event on every exit, including the early returns above.
				base.Is_BusyModel.SetBusyIndicator(true, "Saving subject areas on save action.. Please wait...");
				EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
				{
					Data = TestPlan,
					IsBusy = true
				});
				// The plan row is saved before the subject-area test cases, and an exception from
				// either stage skips what follows and makes the result false.
				await Task.Run(() => SaveTestPlanData());
				await Task.Run(() => SaveSubjectAreaTestCases());
				isSaved = true;
				return isSaved;
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
				isSaved = false;
				return isSaved;
			}
			finally
			{
				base.Is_BusyModel.SetBusyIndicator(false);
				EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
				{
					Data = TestPlan,
					IsBusy = false
				});
			}
		}

		/// <summary>
		/// Collects every failing check rather than stopping at the first: connection name, URL and
		/// user name, impersonation and act-as user names when those flags are set, a missing
		/// connection, the plan name, and at least one selected group. Example: a connection with
		/// an empty URL and no selected groups gives two message lines and false.
		/// </summary>
		private bool ValidateTPData()
		{
			bool result = true;
			StringBuilder stringBuilder = new StringBuilder("");
			if (Selected_bIConnection != null)
			{
				if (string.IsNullOrEmpty(Selected_bIConnection.Name.Trim()))
				{
					stringBuilder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV133").ToString());
					result = false;
				}
				if (string.IsNullOrEmpty(Selected_bIConnection.Url.Trim()))
				{
					stringBuilder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV134").ToString());
					result = false;
				}
				if (string.IsNullOrEmpty(Selected_bIConnection.UserName.Trim()))
				{
					stringBuilder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV135").ToString());
					result = false;
				}
				if (Selected_bIConnection.IsImpersonate && string.IsNullOrEmpty(Selected_bIConnection.ImpersonateUserName.Trim()))
				{
					stringBuilder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV198").ToString());
					result = false;
				}
				if (Selected_bIConnection.IsActAs && string.IsNullOrEmpty(Selected_bIConnection.ActAsUserName.Trim()))
				{
					stringBuilder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV320").ToString());
					result = false;
				}
			}
			else
			{
				stringBuilder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV209").ToString());
				result = false;
			}
			if (string.IsNullOrEmpty(TestPlan.Name.Trim()))
			{
				stringBuilder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV197").ToString());
				result = false;
			}
			if (GroupsCollection.Where((AccessGroupsModel g) => g.IsSelected).ToList().Count() == 0)
			{
				stringBuilder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV137").ToString());
				result = false;
			}
			if (!result)
			{
				_message = stringBuilder.ToString();
			}
			return result;
		}

		public DelegateCommand<object> OpenHomeActionCommand
		{
			get
			{
				if (_OpenHomeActionCommand == null)
				{
					_OpenHomeActionCommand = new DelegateCommand<object>(OpenHomeAction);
				}
				return _OpenHomeActionCommand;
			}
		}

		/// <summary>
		/// Refused while busy. Otherwise raises a performance-save event named "Start" and then a
		/// "Home" menu selection for this plan, which this instance's own OnMenuSelectionChanged
		/// handler receives.
		/// </summary>
		private async void OpenHomeAction(object obj)
		{
			try
			{
				if (base.Is_BusyModel.IsBusy)
				{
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
									Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
								},
								Header = "Alert",
								Owner = Application.Current.MainWindow
							});
						});
					}
					return;
				}
				EventsHandler.RaiseOnPerformanceTPSave(this, new CommonEventArgs
				{
					Name = "Start",
					Data = TestPlan
				});
				EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs
				{
					Tag = "Home",
					Data = TestPlan
				});
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
		}

		/// <summary>
		/// startedBusy makes the finally block clear only a busy state this call set, so a refused
		/// click does not end someone else's busy indicator.
		/// </summary>
		private async void OpenRunAction(object obj)
		{
			bool startedBusy = false;
			try
			{
				if (CurrentStep != null && CurrentStep.Parameters != null)
				{
					if (base.Is_BusyModel.IsBusy)
					{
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
										Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
									},
									Header = "Alert",
									Owner = Application.Current.MainWindow
								});
							});
						}
						return;
					}
					startedBusy = true;
					base.Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
					EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
					{
						Data = TestPlan,
						IsBusy = true
					});
					// SaveAction clears the busy indicator in its own finally before this
					// continues; its bool result does not gate the navigation that follows.
					await Task.Run(() => SaveAction());
					// Publishing the current step with NavigateToName "Run" reaches
					// CurrentStepChangeRequest, which moves to the step whose Text matches.
					CurrentStep.NavigateToName = "Run";
					CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
					EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
				}
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
			finally
			{
				if (startedBusy)
				{
					base.Is_BusyModel.SetBusyIndicator(false);
					EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
					{
						Data = TestPlan,
						IsBusy = false
					});
				}
			}
		}

		/// <summary>
		/// Unlike the other navigation actions this does not check IsBusy, and its finally always
		/// clears the busy state.
		/// </summary>
		private void EditTestPlanAction(object obj)
		{
			try
			{
				if (CurrentStep != null && CurrentStep.Parameters != null)
				{
					base.Is_BusyModel.SetBusyIndicator(true, "Loading test plan...");
					EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
					{
						Data = TestPlan,
						IsBusy = true
					});
					CurrentStep.NavigateToName = "Start";
					CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
					EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
				}
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
			finally
			{
				base.Is_BusyModel.SetBusyIndicator(false);
				EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
				{
					Data = TestPlan,
					IsBusy = false
				});
			}
		}

		public DelegateCommand<string> StartNavigationCommand
		{
			get
			{
				if (_startnavigationCommand == null)
				{
					_startnavigationCommand = new DelegateCommand<string>(StartNavigationAction);
				}
				return _startnavigationCommand;
			}
		}

		public int RadWizard_SelectedPageIndex
		{
			get
			{
				return _RadWizard_SelectedPageIndex;
			}
			set
			{
				_RadWizard_SelectedPageIndex = value;
				OnPropertyChanged(() => RadWizard_SelectedPageIndex);
			}
		}

		/// <summary>
		/// "Next" and "Back" set the wizard page to 1 or 0 on the UI thread; other values leave it.
		/// The start-menu event is raised afterwards either way, and this instance's own handler
		/// repeats the page change when the plan and selected tab match. A null item skips the
		/// switch and sends a null Tag, which that handler's ToString call turns into a logged
		/// exception.
		/// </summary>
		private void StartNavigationAction(string item)
		{
			bool busyRefused = false;
			try
			{
				if (base.Is_BusyModel.IsBusy)
				{
					busyRefused = true;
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
									Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
								},
								Header = "Alert",
								Owner = Application.Current.MainWindow
							});
						});
					}
					return;
				}
				if (item != null)
				{
					switch (item.ToString())
					{
					case "Next":
						ApplicationDispatcher.Instance.Dispatch(delegate
						{
							RadWizard_SelectedPageIndex = 1;
						});
						break;
					case "Back":
						ApplicationDispatcher.Instance.Dispatch(delegate
						{
							RadWizard_SelectedPageIndex = 0;
						});
						break;
					}
				}
				EventsHandler.RaiseOnStartMenuSelectionChanged(this, new CommonEventArgs
				{
					Tag = item,
					Data = TestPlan
				});
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
			finally
			{
				// The busy indicator is kept while data is still loading or when the click was
				// refused, so a navigation click does not hide an operation in progress.
				if (!busyRefused && !base.Is_BusyModel.IsStillLoadingData)
				{
					base.Is_BusyModel.SetBusyIndicator(false);
				}
			}
		}

		/// <summary>
		/// Navigates to Run History without saving first; it sets busy without raising the
		/// busy-true event, while its finally raises the busy-false one.
		/// </summary>
		private void OpenRunHistoryAction(object obj)
		{
			bool startedBusy = false;
			try
			{
				if (CurrentStep != null && CurrentStep.Parameters != null)
				{
					if (base.Is_BusyModel.IsBusy)
					{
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
										Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
									},
									Header = "Alert",
									Owner = Application.Current.MainWindow
								});
							});
						}
						return;
					}
					startedBusy = true;
					base.Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
					CurrentStep.NavigateToName = "Run History";
					CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
					EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
				}
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
			finally
			{
				if (startedBusy)
				{
					base.Is_BusyModel.SetBusyIndicator(false);
					EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
					{
						Data = TestPlan,
						IsBusy = false
					});
				}
			}
		}

		/// <summary>
		/// Reloads the settings from the bag, which throws and is logged if none were stored, then
		/// saves; the properties-open event is raised only when SaveAction returned true.
		/// </summary>
		private async void PropertiesAction()
		{
			bool startedBusy = false;
			try
			{
				if (GlobalSharedData.Instance.IsServer)
				{
					return;
				}
				if (base.Is_BusyModel.IsBusy)
				{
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
									Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
								},
								Header = "Alert",
								Owner = Application.Current.MainWindow
							});
						});
					}
					return;
				}
				startedBusy = true;
				base.Is_BusyModel.SetBusyIndicator(true);
				EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
				{
					Data = TestPlan,
					IsBusy = true
				});
				Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
				bool state = await Task.Run(() => SaveAction());
				if (!state)
				{
					return;
				}
				EventsHandler.RaiseOnPropertiesOpenChanged(this, new CommonEventArgs
				{
					Tag = "Home",
					Data = TestPlan
				});
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
			finally
			{
				if (startedBusy)
				{
					base.Is_BusyModel.SetBusyIndicator(false);
					EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
					{
						Data = TestPlan,
						IsBusy = false
					});
				}
			}
		}

		public int ColumnCount
		{
			get
			{
				return _columnCount;
			}
			set
			{
				if (_columnCount != value)
				{
					_columnCount = value;
					OnPropertyChanged(() => ColumnCount);
				}
			}
		}

		public DelegateCommand<object> TabSelectionCommand
		{
			get
			{
				if (_TabSelectionCommand == null)
				{
					_TabSelectionCommand = new DelegateCommand<object>(TabSelectionAction);
				}
				return _TabSelectionCommand;
			}
		}

		/// <summary>
		/// obj must be a ProgressBarItem; the cast is not guarded. The step with the same Tag is
		/// selected, then the tag is mapped to a menu item: "Home" or "Reports" gives Root, and any
		/// other tag the Root child whose header matches ignoring case, for example "Run History".
		/// Setting SelectedDCITEM then drives navigation.
		/// </summary>
		private void TabSelectionAction(object obj)
		{
			string selectedmenu = ((ProgressBarItem)obj).Tag.ToString();
			TestPlanSteps.ToList().ForEach(delegate(ProgressBarItem c)
			{
				c.IsSelected = false;
			});
			TestPlanSteps.Where((ProgressBarItem r) => r.Tag == selectedmenu).FirstOrDefault().IsSelected = true;
			if (Root != null)
			{
				if (selectedmenu.ToString().ToUpper() != "HOME" && selectedmenu.ToString().ToUpper() != "REPORTS")
				{
					SelectedDCITEM = Root.Children.Where((SAMenuItem r) => r.Header.ToUpper() == selectedmenu.ToUpper()).FirstOrDefault();
				}
				else
				{
					SelectedDCITEM = Root;
				}
			}
		}

		public bool Menu_Enabled
		{
			get
			{
				return _menu_enabled;
			}
			set
			{
				_menu_enabled = value;
				OnPropertyChanged(() => Menu_Enabled);
			}
		}

		/// <summary>
		/// Several plan views share this event, so it acts only when the plan Id matches and the
		/// selected tab shows this plan's name; Menu_Enabled ends up as the opposite of IsBusy.
		/// </summary>
		private void EventsHandler_OnBusyCursorChanged(object sender, CommonEventArgs e)
		{
			if (e.Data == null || !(e.Data is TestPlan))
			{
				return;
			}
			TestPlan testPlan = (TestPlan)e.Data;
			if (testPlan.Id == TestPlan.Id)
			{
				TabModel tabModel = TreeModelData.Instance.TabsData.Where((TabModel r) => r.IsSelected).FirstOrDefault();
				if (tabModel != null && tabModel.TestPlan.Name == TestPlan.Name)
				{
					Menu_Enabled = true;
					if (Convert.ToBoolean(e.IsBusy))
					{
						Menu_Enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Links a CurrentStep change to OnCurrentStepChanged so the newly selected step gets the
		/// shared parameter bag.
		/// </summary>
		private void HostViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("CurrentStep", StringComparison.InvariantCultureIgnoreCase))
			{
				OnCurrentStepChanged();
			}
		}

		private void EventsHandler_OnStartMenuSelectionChanged(object sender, CommonEventArgs e)
		{
			try
			{
				// Culture settings are applied before the tag is read; a null Tag throws here and
				// is logged.
				ConfigurationHelper.SetCultureSettings();
				string text = e.Tag.ToString();
				if (e.Data != null && e.Data is TestPlan)
				{
					TestPlan testPlan = (TestPlan)e.Data;
					TabModel tabModel = TreeModelData.Instance.TabsData.Where((TabModel r) => r.IsSelected).FirstOrDefault();
					// Same filter as the busy handler: the plan Id must match and the selected tab
					// must show this plan's name.
					if (testPlan.Id == TestPlan.Id && tabModel != null && tabModel.TestPlan.Name == TestPlan.Name && text != null)
					{
						switch (text.ToString())
						{
						case "Next":
							ApplicationDispatcher.Instance.Dispatch(delegate
							{
								RadWizard_SelectedPageIndex = 1;
							});
							break;
						case "Back":
							ApplicationDispatcher.Instance.Dispatch(delegate
							{
								RadWizard_SelectedPageIndex = 0;
							});
							break;
						}
					}
				}
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
			finally
			{
				// The busy indicator is left on while data is still loading.
				if (!base.Is_BusyModel.IsStillLoadingData)
				{
					base.Is_BusyModel.SetBusyIndicator(false);
				}
			}
		}

		public SAMenuItem Root
		{
			get
			{
				return _root;
			}
			set
			{
				_root = value;
				OnPropertyChanged(() => Root);
			}
		}

		/// <summary>
		/// Acts only for this plan in the selected tab, and validates silently first: an invalid
		/// plan changes nothing here and shows no alert. The tag is then mapped to a menu item as
		/// in TabSelectionAction.
		/// </summary>
		private async void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
		{
			if (e.Data == null || !(e.Data is TestPlan))
			{
				return;
			}
			TestPlan testPlan = (TestPlan)e.Data;
			TabModel tabModel = TreeModelData.Instance.TabsData.Where((TabModel r) => r.IsSelected).FirstOrDefault();
			if (testPlan.Id != TestPlan.Id || tabModel == null || tabModel.TestPlan.Name != TestPlan.Name)
			{
				return;
			}
			bool isValid = ValidateTPData();
			if (!isValid)
			{
				return;
			}
			string selectedmenu = e.Tag.ToString();
			if (Root == null)
			{
				return;
			}
			if (selectedmenu.ToString().ToUpper() != "HOME" && selectedmenu.ToString().ToUpper() != "REPORTS")
			{
				SelectedDCITEM = Root.Children.Where((SAMenuItem r) => r.Header.ToUpper() == selectedmenu.ToUpper()).FirstOrDefault();
				return;
			}
			SelectedDCITEM = Root;
		}

		/// <summary>
		/// Any item whose header equals Root's ("Home") leads to the Subject Areas step; other
		/// headers map to RUN, RUN HISTORY or START (for Properties). Navigation is published only
		/// when the current step's Text differs, and the upper-case names still match step Text
		/// because CurrentStepChangeRequest ignores case. Returns for a missing step or failed
		/// validation skip the change notification.
		/// </summary>
		public SAMenuItem SelectedDCITEM
		{
			get
			{
				return _SelectedDCITEM;
			}
			set
			{
				_SelectedDCITEM = value;
				if (_SelectedDCITEM.Header == Root.Header)
				{
					if (CurrentStep == null || CurrentStep.Parameters == null)
					{
						return;
					}
					// Validation runs again here and, unlike OnMenuSelectionChanged, shows the
					// failure message to the user on the client.
					if (!ValidateTPData())
					{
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
										Text = _message.ToString()
									},
									Header = "Alert",
									Owner = Application.Current.MainWindow
								});
								Logger4Net.Write(LogLevel.Warn, _message);
							});
						}
						return;
					}
					if (CurrentStep.Text.ToString().ToUpper() != "SUBJECT AREAS")
					{
						CurrentStep.NavigateToName = "SUBJECT AREAS";
						EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
					}
				}
				else
				{
					SAMenuItem sAMenuItem = value;
					try
					{
						if (CurrentStep == null || CurrentStep.Parameters == null)
						{
							return;
						}
						if (!ValidateTPData())
						{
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
											Text = _message.ToString()
										},
										Header = "Alert",
										Owner = Application.Current.MainWindow
									});
									Logger4Net.Write(LogLevel.Warn, _message);
								});
							}
							return;
						}
						if (sAMenuItem.Header.ToString().ToUpper() == "HOME")
						{
							if (CurrentStep.Text.ToString().ToUpper() != "SUBJECT AREAS")
							{
								CurrentStep.NavigateToName = "SUBJECT AREAS";
								EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
							}
						}
						else if (sAMenuItem.Header.ToString().ToUpper() == "RUN")
						{
							if (CurrentStep.Text.ToString().ToUpper() != "RUN")
							{
								CurrentStep.NavigateToName = "RUN";
								EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
							}
						}
						else if (sAMenuItem.Header.ToString().ToUpper() == "RUN HISTORY" && CurrentStep.Text.ToString().ToUpper() != "RUN HISTORY")
						{
							CurrentStep.NavigateToName = "RUN HISTORY";
							EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
						}
						if (sAMenuItem.Header.ToString().ToUpper() == "PROPERTIES" && CurrentStep.Text.ToString().ToUpper() != "START")
						{
							CurrentStep.NavigateToName = "START";
							EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
						}
					}
					catch (Exception exception)
					{
						Logger4Net.WriteException(exception);
					}
				}
				OnPropertyChanged(() => SelectedDCITEM);
			}
		}

		[ImportingConstructor]
		public BISubjectAreaViewModel()
		{
			// The first step is set before the PropertyChanged handler is attached, so
			// OnCurrentStepChanged is called directly to give that step the parameter bag.
			CurrentStep = TestPlanSteps.FirstOrDefault();
			// A GUID without hyphens marks this instance's bag, so CurrentStepChangeRequest
			// ignores steps published by other open plans.
			SubjectAreaPrameters.SetParameterValue(ConstantNames.UniqeKey, Guid.NewGuid().ToString().Replace("-", string.Empty));
			OnCurrentStepChanged();
			base.PropertyChanged += HostViewModel_PropertyChanged;
			EventAggManager.Subscribe<ProgressBarItem>(CurrentStepChangeRequest, ApplicationEventAggregator.Instance.EventAggregator);
			EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;
			EventsHandler.OnBusyCursorChanged += EventsHandler_OnBusyCursorChanged;
			EventsHandler.OnStartMenuSelectionChanged += EventsHandler_OnStartMenuSelectionChanged;
			// Menu tree used by TabSelectionAction and SelectedDCITEM: Root "Home" with children
			// Run, Run History and Properties.
			Root = new SAMenuItem
			{
				Header = "Home",
				Children = new ObservableCollection<SAMenuItem>()
			};
			SAMenuItem item = new SAMenuItem
			{
				Header = "Run"
			};
			SAMenuItem item2 = new SAMenuItem
			{
				Header = "Run History"
			};
			SAMenuItem item3 = new SAMenuItem
			{
				Header = "Properties"
			};
			Root.Children.Clear();
			Root.Children = new ObservableCollection<SAMenuItem> { item, item2, item3 };
		}

		/// <summary>
		/// Assigns the same bag instance, not a copy, so writes through CurrentStep.Parameters and
		/// SubjectAreaPrameters meet.
		/// </summary>
		private void OnCurrentStepChanged()
		{
			if (CurrentStep != null)
			{
				CurrentStep.Parameters = SubjectAreaPrameters;
			}
		}

		/// <summary>
		/// Accepts only subject-area steps that carry parameters with the same unique key. It
		/// adopts the published bag, then selects the step whose Text equals NavigateToName
		/// ignoring case, for example "RUN HISTORY" to "Run History"; an unmatched name leaves the
		/// current step as it is.
		/// </summary>
		public void CurrentStepChangeRequest(ProgressBarItem item)
		{
			if (item.TPType == TPType.SubjectArea && item.Parameters != null && SubjectAreaPrameters.GetParameterStringValue(ConstantNames.UniqeKey).Equals(item.Parameters.GetParameterStringValue(ConstantNames.UniqeKey), StringComparison.InvariantCultureIgnoreCase))
			{
				SubjectAreaPrameters = item.Parameters;
				ProgressBarItem progressBarItem = TestPlanSteps.Where((ProgressBarItem s) => s.Text.Equals(item.NavigateToName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
				if (progressBarItem != null)
				{
					CurrentStep = progressBarItem;
				}
			}
		}

		/// <summary>
		/// Detaches the three EventsHandler handlers added in the constructor before disposing, so
		/// shared events stop reaching this instance.
		/// </summary>
		public void DisposeViewModel()
		{
			EventsHandler.OnMenuSelectionChanged -= EventsHandler_OnMenuSelectionChanged;
			EventsHandler.OnBusyCursorChanged -= EventsHandler_OnBusyCursorChanged;
			EventsHandler.OnStartMenuSelectionChanged -= EventsHandler_OnStartMenuSelectionChanged;
			Dispose();
		}

		public void RefreshModelLoaded()
		{
		}

		public void OnViewModelLoaded()
		{
			// CurrentStep must not be null; the step set in the constructor is given the shared
			// bag again.
			CurrentStep.Parameters = SubjectAreaPrameters;
		}
	}
}
