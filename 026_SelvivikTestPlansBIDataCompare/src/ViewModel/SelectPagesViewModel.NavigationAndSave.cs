/*
 * View-model logic for the page-selection step of a BI data-compare test plan: moving between
 * wizard steps, opening the mapping editor for one page, and saving pages and the plan.
 * NavigationAction and GotoStartPage set CurrentStep.NavigateToName and publish CurrentStep
 * through the event aggregator, while OpenMapping publishes CurrentStep_Mapping instead. Save and
 * SaveAllPages write DataCompareModel entries through DBHelper, and SaveAll writes the plan
 * through TestPlanManager. All of them share TestPlan_Details, Settings,
 * DataCompareModel_Collection, CurrentStep.Parameters and the Is_BusyModel indicator, and several
 * clear TestPlan_Details.Has_UnsavedData after writing.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
	public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
	{
		
		public async void NavigationAction(object item)
		{
			// On the server the busy check is skipped, so navigation proceeds even while another
			// operation is running.
			if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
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
					Owner = System.Windows.Application.Current.MainWindow
				});
				return;
			}
			// The finally block also runs on the early returns below, so every exit clears the
			// busy indicator and raises a not-busy cursor event.
			try
			{
				Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
				TestPlan testPlan_Details = TestPlan_Details;
				CommonEventArgs e = new CommonEventArgs
				{
					Data = TestPlan_Details,
					IsBusy = true
				};
				EventsHandler.RaiseOnBusyCursorChanged(testPlan_Details, e);
				// A null item, or any value other than "Back" or "Next", publishes CurrentStep
				// with its NavigateToName left unchanged.
				if (item != null)
				{
					if (item.ToString().Equals("Back"))
					{
						CurrentStep.NavigateToName = "Start";
					}
					else if (item.ToString().Equals("Next"))
					{
						// Pages are saved before the completion check so that
						// DataCompareModel_Collection reflects the persisted state before Run is
						// offered. A failed update is logged and leaves the plan marked unsaved;
						// the Run step is still offered.
						try
						{
							await Task.Run(() => SaveAllPages(null));
						}
						catch (Exception ex)
						{
							Logger4Net.WriteException(ex);
						}
						// On the server an empty collection shows no alert and does not return, so
						// it falls through to the Run step.
						if (DataCompareModel_Collection.Count == 0)
						{
							if (!GlobalSharedData.Instance.IsServer)
							{
								ApplicationDispatcher.Instance.Dispatch(delegate
								{
									RadWindow.Alert(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV272").ToString());
									Is_BusyModel.SetBusyIndicator(false);
								});
								EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs
								{
									Data = TestPlan_Details,
									IsBusy = false
								});
								return;
							}
						}
						else if (DataCompareModel_Collection.Where((DataCompareModel r) => r.DataLoadStatus == EStatus.Completed).Count() == 0)
						{
							if (!GlobalSharedData.Instance.IsServer)
							{
								ApplicationDispatcher.Instance.Dispatch(delegate
								{
									RadWindow.Alert(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
								});
								Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
								Is_BusyModel.SetBusyIndicator(false);
							}
							TestPlan testPlan_Details2 = TestPlan_Details;
							CommonEventArgs e2 = new CommonEventArgs
							{
								Data = TestPlan_Details,
								IsBusy = false
							};
							EventsHandler.RaiseOnBusyCursorChanged(testPlan_Details2, e2);
							return;
						}
						// The Run step receives the page collection, the plan with Settings
						// serialized into it, and the test-suite and workschema collections
						// through the step parameters.
						CurrentStep.NavigateToName = "Run";
						CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel_Collection, DataCompareModel_Collection);
						TestPlan_Details.Settings = Settings.ToString();
						CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan_Details);
						CurrentStep.Parameters.SetParameterValue(ConstantNames.ETLTestCaseCollection, TestSuiteCollection);
						CurrentStep.Parameters.SetParameterValue(ConstantNames.ETLWorkschemaCollection, EtlWorkschemaCollection);
					}
				}
				EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
			finally
			{
				Is_BusyModel.SetBusyIndicator(false);
				EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs
				{
					Data = TestPlan_Details,
					IsBusy = false
				});
			}
		}

		public async void OpenMapping(object param)
		{
			try
			{
				// When Is_PageControl is false nothing is prepared and CurrentStep_Mapping is
				// published as it stands.
				if (Is_PageControl)
				{
					Is_Mapping = true;
					// An int argument reopens an existing page: for 12 it takes the first entry
					// whose TestCaseId is 12, and that entry's DefaultFormat picks the data or the
					// PDF step list.
					if (param != null && param is int)
					{
						dc_model = DataCompareModel_Collection.Where((DataCompareModel r) => r.TestCaseId == int.Parse(param.ToString())).FirstOrDefault();
						CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel, dc_model);
						TestPlanSteps_Mapping = null;
						CurrentStep_Mapping = null;
						ValidationsSteps_Mapping = null;
						TestPlanSteps_Mapping_PDF = null;
						// The format test ignores case, so "Data" and "data" both open the data
						// mapping step, and every other format opens the PDF step.
						if (dc_model.DefaultFormat.ToUpper() == "DATA")
						{
							ProgressBarItem dataStep = TestPlanSteps_Mapping.FirstOrDefault();
							dataStep.Parameters = CurrentStep.Parameters;
							dataStep.IsNew = true;
							dataStep.Is_ReopenTc = true;
							dataStep.Parameters.SetParameterValue(ConstantNames.ETLTestCaseCollection, TestSuiteCollection);
							dataStep.Parameters.SetParameterValue(ConstantNames.ETLWorkschemaCollection, EtlWorkschemaCollection);
							CurrentStep_Mapping = dataStep;
						}
						else
						{
							ProgressBarItem pdfStep = TestPlanSteps_Mapping_PDF.FirstOrDefault();
							pdfStep.Parameters = CurrentStep.Parameters;
							pdfStep.IsNew = true;
							CurrentStep_Mapping = pdfStep;
						}
					}
					else if (param != null && param.ToString().ToUpper() == "DATA")
					{
						dc_model = WithPlanConnections(new DataCompareModel());
						dc_model.DefaultFormat = param.ToString().ToUpper();
						dc_model.Data_ResultSet = Settings.Data_ResultSet;
						CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel, dc_model);
						TestPlanSteps_Mapping = null;
						CurrentStep_Mapping = null;
						ProgressBarItem dataStep = TestPlanSteps_Mapping.FirstOrDefault();
						dataStep.Parameters = CurrentStep.Parameters;
						dataStep.IsNew = true;
						dataStep.Is_ReopenTc = true;
						dataStep.Parameters.SetParameterValue(ConstantNames.ETLTestCaseCollection, TestSuiteCollection);
						dataStep.Parameters.SetParameterValue(ConstantNames.ETLWorkschemaCollection, EtlWorkschemaCollection);
						CurrentStep_Mapping = dataStep;
					}
					else if (param != null && param.ToString().ToUpper() == "PDF")
					{
						dc_model = WithPlanConnections(new DataCompareModel());
						dc_model.DefaultFormat = param.ToString().ToUpper();
						dc_model.Data_ResultSet = Settings.Data_ResultSet;
						CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel, dc_model);
						CurrentStep_Mapping = null;
						TestPlanSteps_Mapping_PDF = null;
						ProgressBarItem pdfStep = TestPlanSteps_Mapping_PDF.FirstOrDefault();
						pdfStep.Parameters = CurrentStep.Parameters;
						pdfStep.IsNew = true;
						CurrentStep_Mapping = pdfStep;
					}
					else
					{
						TestPlanSteps_Mapping = null;
						CurrentStep_Mapping = null;
						ValidationsSteps_Mapping = null;
						TestPlanSteps_Mapping = ValidationsSteps_Mapping;
						dc_model = new DataCompareModel();
						CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel, dc_model);
						ProgressBarItem validationStep = ValidationsSteps_Mapping.OrderBy((ProgressBarItem s) => s.Id).FirstOrDefault();
						validationStep.Parameters = CurrentStep.Parameters;
						validationStep.IsNew = true;
						CurrentStep_Mapping = validationStep;
					}
				}
				EventAggManager.Publish(CurrentStep_Mapping, ApplicationEventAggregator.Instance.EventAggregator);
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			finally
			{
				// Runs even after a failure, so views bound to the page collection refresh every
				// time.
				OnPropertyChanged(() => DataCompareModel_Collection);
			}
		}

		public async void GotoStartPage(object item)
		{
			// Unlike NavigationAction, this check also applies on the server.
			if (Is_BusyModel.IsBusy)
			{
				ApplicationDispatcher.Instance.Dispatch(delegate
				{
					RadWindow.Alert(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString());
				});
				return;
			}
			Is_BusyModel.SetBusyIndicator(true, "Loading ...");
			TestPlan testPlan_Details = TestPlan_Details;
			CommonEventArgs e = new CommonEventArgs
			{
				Data = TestPlan_Details,
				IsBusy = true
			};
			EventsHandler.RaiseOnBusyCursorChanged(testPlan_Details, e);
			// The navigation is published from a thread-pool thread after the busy indicator has
			// been set.
			await Task.Run(delegate
			{
				CurrentStep.NavigateToName = "Start";
				EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
			});
		}

		/// <summary>
		/// A TestCaseId of 0 inserts the page and a positive id updates it; a negative id writes
		/// nothing, yet the unsaved flag is still cleared.
		/// </summary>
		public async Task Save(DataCompareModel DataCompare_Model)
		{
			Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
			if (DataCompare_Model.TestCaseId == 0)
			{
				DBHelper.SavePages(TestPlan_Details, DataCompare_Model);
			}
			else if (DataCompare_Model.TestCaseId > 0)
			{
				DBHelper.UpdatePages(TestPlan_Details, DataCompare_Model);
			}
			TestPlan_Details.Has_UnsavedData = false;
		}

		/// <summary>
		/// The method has no await, so the caller's task finishes only after Parallel.ForEach has
		/// processed every page.
		/// </summary>
		public async Task SaveAllPages(object param)
		{
			int result;
			var parallelOptions = new ParallelOptions();
			// A missing or non-numeric setting leaves result at 0, which becomes one thread; "4"
			// allows up to four pages to save at once, and a negative value such as -1 removes the
			// limit.
			int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out result);
			parallelOptions.MaxDegreeOfParallelism = ((result == 0) ? 1 : result);
			Parallel.ForEach(DataCompareModel_Collection, parallelOptions, delegate (DataCompareModel dataCompareModel)
			{
				if (dataCompareModel != null)
				{
					// Unlike Save, any non-zero id, negative ones included, is sent to
					// UpdatePages.
					if (dataCompareModel.TestCaseId == 0)
					{
						DBHelper.SavePages(TestPlan_Details, dataCompareModel);
					}
					else
					{
						DBHelper.UpdatePages(TestPlan_Details, dataCompareModel);
					}
				}
			});
			TestPlan_Details.Has_UnsavedData = false;
		}

		public async Task SaveAll(object param)
		{
			// The flag is set back to true only after the database write, so a failure on the way
			// leaves the step marked unsaved, and on the server the method does nothing else.
			CurrentStep.IsSaved = false;
			if (TestPlan_Details != null && !GlobalSharedData.Instance.IsServer)
			{
				Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");
				TestPlan_Details.Settings = Settings.ToString();
				Logger4Net.Write(LogLevel.Info, "Saving test plan Data.");
				Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");
				TestPlanActionDetails action = new TestPlanActionDetails
				{
					TPAction = TestPlanAction.Save,
					TestPlan = TestPlan_Details
				};
				// Whether the Favorites root has a "Test Plans" child decides between adding the
				// plan with SaveToDataBase and updating it with UpdateToDatabase.
				TestPlan Plan = TreeModelData.Instance.TestPlanCollection.Where((TestPlan e) => e.Name.Equals("Favorites")).FirstOrDefault();
				TestPlan Plan2 = Plan.Children.Where((TestPlan e) => e.Name.Equals("Test Plans")).FirstOrDefault();
				if (Plan2 == null)
				{
					action.TPAction = TestPlanAction.Add;
					// The save event is raised before the database write, and it carries the
					// chosen action.
					EventsHandler.RaiseOnSave(TestPlan_Details, new CommonEventArgs
					{
						Data = action
					});
					TestPlanManager.SaveToDataBase(TestPlan_Details);
				}
				else
				{
					action.TPAction = TestPlanAction.Update;
					EventsHandler.RaiseOnSave(TestPlan_Details, new CommonEventArgs
					{
						Data = action
					});
					TestPlanManager.UpdateToDatabase(TestPlan_Details);
				}
				CurrentStep.IsSaved = true;
				Is_BusyModel.ChangeMessage("Loading..");
				// A new Power BI or Business Objects plan starts from default settings, with
				// ParallelReports set to 1 for either type.
				if (TestPlan_Details.IsNew && (TestPlan_Details.BIModel.BI_Type.softwareType == BISoftware.POWER_BI || TestPlan_Details.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS))
				{
					Settings = new DataCompareSettings();
					if (TestPlan_Details.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
					{
						Settings.ParallelReports = 1;
					}
					if (TestPlan_Details.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
					{
						Settings.ParallelReports = 1;
					}
				}
				// Reloads Settings from its own serialized form before it is handed to the next
				// step together with the plan.
				Settings.LoadSettings(Settings.ToString());
				CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan_Details);
				CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
			}
		}
	}
}
