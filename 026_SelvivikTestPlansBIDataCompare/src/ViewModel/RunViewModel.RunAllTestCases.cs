/*
 * Runs every enabled test case of a data-compare test plan as one queued run. Run checks the
 * stored case collection, loads test case, workschema and source column data for ETL validations,
 * then checks the source BI connection and, by compare type, the target BI or database connections
 * before it creates a run id. It builds one queued run row per enabled case, publishes the rows to
 * DataCompareModelRun_Collection, writes the run summary and run data, may post results to ALM,
 * records an audit entry and may send a notification mail. The finally block restores the Run/Stop
 * flags, the timer and the busy indicator on every exit path.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Data.Schema;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;

using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Entities.EtlEntities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
	public partial class RunViewModel : SchedulerViewModelBase, IViewModel
	{
		/// <summary>
		/// Several checks return early (busy, empty collection, missing ETL data, failed
		/// connection). Each return still passes through the finally block, so the controls are
		/// re-enabled and the busy indicator is cleared.
		/// </summary>
		private async Task Run()
		{
			// Declared outside the try so the cancellation handler can save run data under the
			// same id; it is still 0 if cancellation comes before an id is created.
			int currentRunId = 0;
			try
			{
				List<DataCompareModel> list = null;
				ConfigurationHelper.SetCultureSettings();
				IsRunEnable = false;
				IsStopEnable = true;
				// Each run gets a new token source, so a cancelled source from an earlier run is
				// not reused.
				Task_Canceller = new CancellationTokenSource();
				Settings.LoadSettings(Test_Plan.Settings.ToString());
				// Clearing happens before any check, so even an early return leaves the run grid
				// empty.
				DataCompareModelRun_Collection.Clear();
				// Only a client refuses to start while the busy model is busy; a server skips this
				// check.
				if (!GlobalSharedData.Instance.IsServer && Is_BusyModel.IsBusy)
				{
					string message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString();
					RadWindow.Alert(new DialogParameters
					{
						Content = new TextBlock
						{
							MaxWidth = 350.0,
							TextWrapping = TextWrapping.Wrap,
							Text = message.ToString()
						},
						Header = "Alert",
						Owner = Application.Current.MainWindow
					});
					return;
				}
				DataCompareModelCollection dataCompareModelCollection = new DataCompareModelCollection();
				// The as cast yields null when the parameter is missing or of another type, and
				// the next check treats that the same as an empty collection.
				dataCompareModelCollection = (base.CurrentStep.Parameters.GetParameterValue(ConstantNames.DataCompareModel_Collection) as DataCompareModelCollection);
				if (dataCompareModelCollection == null || dataCompareModelCollection.Count == 0)
				{
					if (!GlobalSharedData.Instance.IsServer)
					{
						RadWindow.Alert(new DialogParameters
						{
							Content = new TextBlock
							{
								MaxWidth = 350.0,
								TextWrapping = TextWrapping.Wrap,
								Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035").ToString()
							},
							Header = "Alert",
							Owner = Application.Current.MainWindow
						});
					}
					// The error is logged on both client and server, but the alert is shown only
					// on a client.
					Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035").ToString());
					base.Is_BusyModel.SetBusyIndicator(false);
					EventsHandler.RaiseOnBusyCursorChanged(base.Test_Plan, new CommonEventArgs
					{
						Data = base.Test_Plan,
						IsBusy = false
					});
				}
				else
				{
					// Disabled cases are filtered out here and never get run rows.
					list = dataCompareModelCollection.Where((DataCompareModel x) => x.IsEnabled).ToList();
					if (list.Count == 0)
					{
						// When every case is disabled, only an alert is shown and control falls
						// through to the finally block without a run id.
						ApplicationDispatcher.Instance.Dispatch(delegate
						{
							string message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV271").ToString();
							RadWindow.Alert(new DialogParameters
							{
								Content = new TextBlock
								{
									MaxWidth = 350.0,
									TextWrapping = TextWrapping.Wrap,
									Text = message
								},
								Header = "Alert",
								Owner = Application.Current.MainWindow
							});
						});
					}
					else
					{
						if (base.Test_Plan.Compare_Type == DataCompareTypes.ETLValidator)
						{
							if (GlobalSharedData.Instance.IsServer)
							{
								// A server loads ETL connection data through
								// LoadETLConnectionData, while a client fills each model from the
								// TreeModelData cache on a background task.
								await LoadETLConnectionData(list);
							}
							else
							{
								await Task.Run((Func<Task>)async delegate
								{
									foreach (DataCompareModel item2 in list)
									{
										int num = default(int);
										// A model whose Id does not parse as an int is skipped,
										// and its ETL collections are left as they were.
										if (int.TryParse(item2.Id.ToString(), out num))
										{
											List<ETLTestCaseModel> etlTestCaseDataFromCacheById = TreeModelData.Instance.GetEtlTestCaseDataFromCacheById(num);
											// Workschema ids come from the WorkschemaConnectionId
											// of each cached ETL test case, converted to strings.
											item2.EtlWorkschemaCollection = TreeModelData.Instance.GetWorkschemaDataListById(etlTestCaseDataFromCacheById.Select((ETLTestCaseModel x) => x.WorkschemaConnectionId.ToString()).ToList());
											item2.EtlTestCaseCollection = TreeModelData.Instance.GetEtlTestCasesByTestPlanId(num);
										}
									}
								});
							}
							// These checks read the view model's own EtlTestCaseCollection and
							// EtlWorkschemaCollection; a null or empty one stops the run before
							// any connection is checked.
							if (EtlTestCaseCollection == null || (EtlTestCaseCollection != null && EtlTestCaseCollection.Count == 0))
							{
								RadWindow.Alert(new DialogParameters
								{
									Content = new TextBlock
									{
										MaxWidth = 350.0,
										TextWrapping = TextWrapping.Wrap,
										Text = "ETLValidator Test Cases Not Found".ToString()
									},
									Header = "Alert",
									Owner = Application.Current.MainWindow
								});
								return;
							}
							if (EtlWorkschemaCollection == null || (EtlWorkschemaCollection != null && EtlWorkschemaCollection.Count == 0))
							{
								RadWindow.Alert(new DialogParameters
								{
									Content = new TextBlock
									{
										MaxWidth = 350.0,
										TextWrapping = TextWrapping.Wrap,
										Text = "ETLValidator Workschema Not Found".ToString()
									},
									Header = "Alert",
									Owner = Application.Current.MainWindow
								});
								return;
							}
							// Fills each ETL test case's source column list. With MaxCaching 0 the
							// columns come from TreeModelData.GetColumnsModel; otherwise they are
							// read from ErrorMessageCodeManager's main DataTable, and only when it
							// holds at least one table.
							list.ForEach(delegate(DataCompareModel model)
							{
								model.EtlTestCaseCollection.ToList().ForEach(delegate(ETLTestCaseModel etl_model)
								{
									if (this.Settings.MaxCaching == 0)
									{
										List<Column> columnsModel = TreeModelData.Instance.GetColumnsModel(etl_model.RepositoryId.ToString());
										((Collection<Column>)(object)etl_model.MappingModel.ColumnsMapping.SourceColumnModelCollection).AddRange((IEnumerable<Column>)columnsModel);
									}
									else
									{
										if (Selvivik.Common.ErrorMessageCodeManager.Instance.DataTables.Count > 0)
										{
											DataTable mainDataTable = Selvivik.Common.ErrorMessageCodeManager.Instance.GetMainDataTable();
											// For a RepositoryId of 42 the filter is RepositoryId
											// = '42', which selects every row for that repository.
											DataRow[] array = mainDataTable.Select("RepositoryId = '" + etl_model.RepositoryId.ToString() + "'");
											foreach (DataRow dr in array)
											{
												// Each matching row is turned into a Column model
												// and appended to the source column list.
												Column item = ConverterToClassModel.DataTableToModel(default(Column), "Selvivik.Common.Data.Schema", dr);
												((Collection<Column>)(object)etl_model.MappingModel.ColumnsMapping.SourceColumnModelCollection).Add(item);
											}
										}
									}
								});
							});
						}
						// The busy text moves through Loading, source, target and Running stages,
						// and each stage raises the busy cursor event for this test plan.
						base.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
						EventsHandler.RaiseOnBusyCursorChanged(base.Test_Plan, new CommonEventArgs
						{
							Data = base.Test_Plan,
							IsBusy = true
						});
						base.Is_BusyModel.SetBusyIndicator(true, "Checking Source Connection ...");
						EventsHandler.RaiseOnBusyCursorChanged(base.Test_Plan, new CommonEventArgs
						{
							Data = base.Test_Plan,
							IsBusy = true
						});
						GetDistinctBIUsers_One(list);
						// The source check uses BIModel_One with the software type of the plan's
						// BIModel; a failed check ends the run before a run id is created.
						if (!(await CheckConnectionSession(base.Test_Plan.BIModel.BI_Type.softwareType, new List<BIModel>
						{
							BIModel_One
						})))
						{
							return;
						}
						// ReportToReport also checks the target BI connection, while Db_To_Db and
						// ETLValidator instead open each distinct target database.
						if (base.Test_Plan.Compare_Type == DataCompareTypes.ReportToReport)
						{
							base.Is_BusyModel.SetBusyIndicator(true, "Checking Target Connection ...");
							EventsHandler.RaiseOnBusyCursorChanged(base.Test_Plan, new CommonEventArgs
							{
								Data = base.Test_Plan,
								IsBusy = true
							});
							GetDistinctBIUsers_Two(list);
							if (!(await CheckConnectionSession(base.Test_Plan.BIModelTwo.BI_Type.softwareType, new List<BIModel>
							{
								BIModel_Two
							})))
							{
								return;
							}
						}
						else if (base.Test_Plan.Compare_Type == DataCompareTypes.Db_To_Db || base.Test_Plan.Compare_Type == DataCompareTypes.ETLValidator)
						{
							base.Is_BusyModel.SetBusyIndicator(true, "Checking DB Connection ...");
							EventsHandler.RaiseOnBusyCursorChanged(base.Test_Plan, new CommonEventArgs
							{
								Data = base.Test_Plan,
								IsBusy = true
							});
							List<DBModel> distinctDBUsers_Two = GetDistinctDBUsers_Two(list);
							// The flag starts true, so an empty database list passes. The loop
							// stops at the first database that fails to open, and the run then
							// returns.
							bool flag = true;
							foreach (DBModel item in distinctDBUsers_Two)
							{
								string text = string.Empty;
								// The database is registered in DBManager and looked up by its
								// display name, and a provider-specific connection is built from
								// its connection string.
								DBManager.AddDatabase(item, true);
								Database database = DBManager.Databases[item.Display_name];
								DbProviderFactory factory = DB.GetFactory(database.ConnectionStringBuilder);
								DbConnection dbConnection = factory.CreateConnection();
								dbConnection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
								try
								{
									dbConnection.Open();
									flag = true;
								}
								catch (Exception ex)
								{
									Logger4Net.WriteException(ex);
									flag = false;
									text = text + Environment.NewLine + ex.Message;
								}
								finally
								{
									// The connection only serves as a probe, so it is closed
									// whether or not Open succeeded.
									DB.Close(dbConnection);
								}
								if (!flag)
								{
									break;
								}
							}
							if (!flag)
							{
								return;
							}
						}
						int result = 0;
						int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"], out result);
						DataCompareRunModelCollection dataCompareRunModelCollection = new DataCompareRunModelCollection();
						Logger4Net.Write(LogLevel.Debug, "Creating run id...");
						// A Server_runid of 0 means DBHelper generates the next id; a nonzero
						// value was assigned elsewhere and is inserted as given.
						if (GlobalSharedData.Instance.Server_runid == 0)
						{
							currentRunId = await Task.Run(() => DBHelper.GetNextTestPlanRunId(BIModel_Two, Test_Plan));
						}
						else
						{
							currentRunId = GlobalSharedData.Instance.Server_runid;
							await Task.Run(delegate
							{
								DBHelper.InsertNewRunId(BIModel_Two, Test_Plan, currentRunId);
							});
						}
						Logger4Net.Write(LogLevel.Debug, string.Format("Created RunId: {0}", currentRunId));
						Logger4Net.Write(LogLevel.Debug, "Run started.");
						// The timer starts only after a run id exists; the finally block stops it.
						timer.Start();
						Logger4Net.Write(LogLevel.Debug, "Timer started");
						base.Is_BusyModel.SetBusyIndicator(true, "Running ...");
						EventsHandler.RaiseOnBusyCursorChanged(base.Test_Plan, new CommonEventArgs
						{
							Data = base.Test_Plan,
							IsBusy = true
						});
						// Each enabled case becomes a Queued run row tied to the run id and
						// carries the settings and both BI models. If building one row throws, the
						// error is logged, that case is skipped and the rest go on.
						foreach (DataCompareModel item3 in list)
						{
							try
							{
								item3.Settings = Settings;
								item3.Settings = Settings;
								item3.BICONN_ID_ONE = BIModel_One;
								item3.BICONN_ID_TWO = BIModel_Two;
								DataCompareRunModel runModel = new DataCompareRunModel
								{
									TestplanRunId = currentRunId,
									TestCaseId = item3.TestCaseId,
									RunStatus = EStatus.Queued,
									Test_Plan = base.Test_Plan,
									Model = item3
								};
								if (base.Test_Plan.Compare_Type == DataCompareTypes.ETLValidator)
								{
									runModel.IsExpanded = true;
									runModel.ShowChildGrid = true;
									runModel.EtlRunModel = new ETLTestCaseRunModel();
									if (EtlTestCaseCollection != null)
									{
										// For ETL runs the child grid starts expanded, and its
										// model is the ETL test case whose Id equals TestCaseId,
										// or null when none matches.
										runModel.EtlRunModel.Model = EtlTestCaseCollection.Where((ETLTestCaseModel x) => x.Id == runModel.TestCaseId).FirstOrDefault();
									}
								}
								((Collection<DataCompareRunModel>)(object)dataCompareRunModelCollection).Add(runModel);
							}
							catch (Exception ex2)
							{
								Logger4Net.WriteException(ex2);
							}
						}
						// The bound collection is replaced once with the finished set instead of
						// being filled row by row.
						DataCompareModelRun_Collection = dataCompareRunModelCollection;
						ReInitialize_BrowserCollection();
						await Task.Run(delegate
						{
							// The summary stores the number of run rows, which can be smaller than
							// the enabled case count when some rows failed to build.
							DBHelper.InsertIntoRunSummaryTable(BIModel_Two, Test_Plan, DataCompareModelRun_Collection.Count(), currentRunId);
						});
						await SaveRunData(currentRunId);
						// Results go to ALM only when an ALM connection id is set and the test
						// plan path is not blank.
						if (base.Test_Plan.ALM_Con_Id != 0 && !string.IsNullOrEmpty(base.Test_Plan.ALM_Test_Plan_Path.Trim()))
						{
							try
							{
								DataTable dataTable = Format_Run_Data(DataCompareModelRun_Collection);
								string content = TreeModelData.Instance.Parse_Email_Data(Test_Plan, dataTable);
								ALMConnectionModel selectedALMConnection = base.CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedALMConnection) as ALMConnectionModel;
								ALmRestConnectivity aLmRestConnectivity = new ALmRestConnectivity(selectedALMConnection);
								// Any row whose Run Status is neither Pass nor Success marks the
								// whole ALM result Failed; rows Pass, Success, Error give Failed.
								string filterStr = "[Run Status] <> 'Pass' and [Run Status] <> 'Success'";
								string status = "Passed";
								if (dataTable.Select(filterStr).Count() > 0)
								{
									status = "Failed";
								}
								base.alm_run_Id = aLmRestConnectivity.Post_Alm_Result(content, base.Test_Plan.ALM_Run_Info, status);
								base.alm_status = "Success";
								base.alm_message = "Test Run Id: " + base.alm_run_Id + " \nTest Plan Run results posted in ALM successfully.";
							}
							catch (Exception ex3)
							{
								// An ALM failure is kept in alm_status and alm_message only, so
								// the audit entry and mail steps still run.
								base.alm_status = "Failure";
								base.alm_message = ex3.Message;
								Logger4Net.WriteException(ex3);
							}
						}
						// A QUEUE audit event is written against the source repository for the
						// logged-in user and this test plan.
						DBManager.Insert_Audit_Information(BIModel_One.Repository, TreeModelData.Instance.LoginCredentials.UserId, EVENT_TYPE.QUEUE, base.Test_Plan.Id, string.Empty);
						// The notification mail is built and sent only when NotifyEmail is set.
						if (!Settings.NotifyEmail)
						{
							return;
						}
						Logger4Net.Write(LogLevel.Debug, string.Format("[performance] Notify mail", base.Test_Plan.Name, currentRunId));
						CreateAndSendNotificationData(DataCompareModelRun_Collection, currentRunId);
					}
				}
			}
			catch (OperationCanceledException ex4)
			{
				// On cancellation only rows still Running become Aborted; Queued rows keep their
				// status, and the run data is then saved under currentRunId.
				DataCompareModelRun_Collection.Where((DataCompareRunModel x) => x.RunStatus == EStatus.Running).ToList().ForEach(delegate(DataCompareRunModel x)
				{
					x.RunStatus = EStatus.Aborted;
				});
				Logger4Net.Write(LogLevel.Debug, $"{base.Test_Plan.Name} Test Plan Execution Aborted");
				Logger4Net.WriteException(ex4);
				await SaveRunData(currentRunId);
			}
			catch (Exception ex5)
			{
				// Other exceptions are only logged; no run data is saved for them.
				Logger4Net.WriteException(ex5);
			}
			finally
			{
				// Runs on every exit path, so Run is enabled again, Stop is disabled and the busy
				// cursor is cleared.
				IsRunEnable = true;
				IsStopEnable = false;
				timer.Stop();
				Logger4Net.Write(LogLevel.Debug, "[dashboard] Timer stopped");
				base.Is_BusyModel.SetBusyIndicator(false);
				EventsHandler.RaiseOnBusyCursorChanged(base.Test_Plan, new CommonEventArgs
				{
					Data = base.Test_Plan,
					IsBusy = false
				});
			}
		}
	}
}
