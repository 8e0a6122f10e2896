#if!DEBUG
using Telerik.Windows.Documents.Spreadsheet.Model;
#endif

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
	public partial class RunTestCaseViewModel : SchedulerViewModelBase, IViewModel
	{
		#region Private Methods

		private async void Run_Command()
		{
			int _current_TestplanRun_Id = 0;
			try
			{
				ConfigurationHelper.SetCultureSettings();

				is_tc_running = true;
				IsRunEnable = false;
				IsStopEnable = true;
				Task_Canceller = new System.Threading.CancellationTokenSource();

				Settings.LoadSettings(Test_Plan.Settings.ToString());

				if (!GlobalSharedData.Instance.IsServer && Is_BusyModel.IsBusy)
				{
					RadWindow.Alert(new DialogParameters
					{
						Content = new TextBlock
						{
							MaxWidth = 350,
							TextWrapping = System.Windows.TextWrapping.Wrap,
							Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
						},
						Header = "Alert",
						Owner = System.Windows.Application.Current.MainWindow
					});
					return;
				}
				DataCompareModelRun_Collection.Clear();

				DataCompareModelCollection _temprun_comparemodel_collection_data = new DataCompareModelCollection();
				_temprun_comparemodel_collection_data = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel_Collection_TempRun) as DataCompareModelCollection;

				if (_temprun_comparemodel_collection_data == null || _temprun_comparemodel_collection_data.Count == 0)
				{
					if (!GlobalSharedData.Instance.IsServer)
					{
						RadWindow.Alert(new DialogParameters
						{
							Content = new TextBlock
							{
								MaxWidth = 350,
								TextWrapping = System.Windows.TextWrapping.Wrap,
								Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035").ToString()
							},
							Header = "Alert",
							Owner = System.Windows.Application.Current.MainWindow
						});
					}
					Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035").ToString());
					Is_BusyModel.SetBusyIndicator(false);
					EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
					return;
				}

				var _datacomparemodel_run_data = _temprun_comparemodel_collection_data.Where(c => c.Source_Mapping_Fields.IsNotEmpty() || c.Target_Mapping_Fields.IsNotEmpty()).ToList();

				if (_datacomparemodel_run_data.Count == 0)
				{
					ApplicationDispatcher.Instance.Dispatch(() => GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035").ToString().ThrowGuiException());
					return;
				}

				Is_BusyModel.SetBusyIndicator(true, "Loading ...");
				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });

				bool rerunReportsFlag = false;
				bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ReRunReportsForDCTPTest"].ToString(), out rerunReportsFlag);

				if (rerunReportsFlag || (_temprun_comparemodel_collection_data.FirstOrDefault().Source_Data == null || _temprun_comparemodel_collection_data.FirstOrDefault().Source_Data.Length <= 0))
				{
					Is_BusyModel.SetBusyIndicator(true, "Checking Source Connection ...");
					EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
					GetDistinctBIUsers_One(_datacomparemodel_run_data);

					if (!await CheckConnectionSession(Test_Plan.BIModel.BI_Type.softwareType, new List<BIModel> { BIModel_One }))
						return;
				}

				if (rerunReportsFlag || (_temprun_comparemodel_collection_data.FirstOrDefault().Target_Data == null || _temprun_comparemodel_collection_data.FirstOrDefault().Target_Data.Length <= 0))
				{
					if (Test_Plan.Compare_Type == DataCompareTypes.REPORT_BI_QUERYBUILDER)
					{
						Is_BusyModel.SetBusyIndicator(true, "Checking Target Connection ...");
						EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
						GetDistinctBIUsers_Two(_datacomparemodel_run_data);

						if (!await CheckConnectionSession(Test_Plan.BIModelTwo.BI_Type.softwareType, new List<BIModel> { BIModel_Two }))
						{
							return;
						}
					}
					else if (Test_Plan.Compare_Type == DataCompareTypes.REPORT_JDBC_QUERYBUILDER ||
						Test_Plan.Compare_Type == DataCompareTypes.REPORT_ODBC_QUERYBUILDER)
					{
						Is_BusyModel.SetBusyIndicator(true, "Checking DB Connection ...");
						EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
						List<DBModel> baseDBUsers = GetDistinctDBUsers_Two(_datacomparemodel_run_data);
						bool dbconn_successflag = true;
						foreach (DBModel db_user in baseDBUsers)
						{
							string exception_messages = string.Empty;
							DBManager.AddDatabase(db_user, true);
							Selvivik.Common.Data.Database DbBD = DBManager.Databases[db_user.Display_name];
							System.Data.Common.DbProviderFactory db_factory = DB.GetFactory(DbBD.ConnectionStringBuilder);
							System.Data.Common.DbConnection db_con = db_factory.CreateConnection();
							db_con.ConnectionString = DbBD.ConnectionStringBuilder.ConnectionString;
							try
							{
								db_con.Open();
								dbconn_successflag = true;
							}
							catch (Exception conn_ex)
							{
								Logger4Net.WriteException(conn_ex);
								dbconn_successflag = false;
								exception_messages = exception_messages + Environment.NewLine + conn_ex.Message;
							}
							finally
							{
								DB.Close(db_con);
							}

							if (!dbconn_successflag)
							{
								return;
							}
						}
					}
				}

				int CommandTimeOut = 0;
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"], out CommandTimeOut);

				DataCompareRunModelCollection _current_comparemodel_run_data = new DataCompareRunModelCollection();
				Logger4Net.Write(LogLevel.Debug, "Run started.");
				Is_BusyModel.SetBusyIndicator(true, "Running ...");
				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });

				foreach (DataCompareModel model in _datacomparemodel_run_data)
				{
					try
					{
						model.Settings = Settings;
						model.BICONN_ID_ONE = BIModel_One;
						model.BICONN_ID_TWO = BIModel_Two;

						DataCompareRunModel RunModel = new DataCompareRunModel
						{
							TestplanRunId = _current_TestplanRun_Id,
							TestCaseId = model.TestCaseId,
							RunStatus = EStatus.Ready,
							Test_Plan = Test_Plan,
							Model = model
						};

						_current_comparemodel_run_data.Add(RunModel);
					}
					catch (Exception ex)
					{
						Logger4Net.WriteException(ex);
					}
				}

				DataCompareModelRun_Collection = _current_comparemodel_run_data;
				ReInitialize_BrowserCollection();
				var createreportstask = Task.Run(async () =>
				{
					foreach (DataCompareRunModel runmodel in DataCompareModelRun_Collection.Where(c => !c.run_completed).ToList())
					{
						ConfigurationHelper.SetCultureSettings();
						if (!IsStopEnable)
						{
							runmodel.RunStatus = EStatus.UNSELECTED;
							return;
						}
						runmodel.Model.Settings = Settings;
						runmodel.StartTime = DateTime.Now;
						runmodel.RunStatus = EStatus.Running;
						await Run(runmodel, Settings);
					}
				});
				await createreportstask;

			}
			catch (System.OperationCanceledException ex)
			{
				DataCompareModelRun_Collection.Where(c => !c.run_completed).ToList()
					.ForEach(new Action<DataCompareRunModel>(t => t.RunStatus = EStatus.INTERRUPTED));

				Logger4Net.Write(LogLevel.Info, $"{Test_Plan.Name} Test Plan Execution Aborted");
				Logger4Net.WriteException(ex);

			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			finally
			{
				IsRunEnable = true;
				is_tc_running = false;
				IsStopEnable = false;
				Is_BusyModel.SetBusyIndicator(false);
				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });

				var _fisrtTest_instance = DataCompareModelRun_Collection.FirstOrDefault();

				if (_fisrtTest_instance != null)
				{
					if (_fisrtTest_instance.Model.DefaultFormat.ToUpper().Equals("DATA"))
					{
						EventsHandler.RaiseOnPageControlChanged(TestPlan_Details, new CommonEventArgs
						{
							Data = TestPlan_Details,
							page_control = false,
							mapping_control = true,
							Scrolled_item = (int)Column_Steps.Results,
							IsRunEnable = IsRunEnable,
							IsStopEnable = IsStopEnable,
							Format = _fisrtTest_instance.Model.DefaultFormat
						});
					}
					else
					{
						EventsHandler.RaiseOnPageControlChanged(TestPlan_Details, new CommonEventArgs
						{
							Data = TestPlan_Details,
							page_control = false,
							mapping_control = true,
							Scrolled_item = (int)Column_Steps.HTML,
							IsRunEnable = IsRunEnable,
							IsStopEnable = IsStopEnable,
							Format = _fisrtTest_instance.Model.DefaultFormat
						});
					}
				}
			}
		}

		private async Task<DataCompareRunModel> Run(DataCompareRunModel runModel)
		{
			try
			{
				ConfigurationHelper.SetCultureSettings();
				//Added to avoid run of remaining Reports when Stop is Clicked.
				if (IsStopEnable == false)
				{
					runModel.RunStatus = EStatus.UNSELECTED;
					return runModel;
				}
				Is_BusyModel.SetBusyIndicator(true, "Loading ...");
				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });

				ConfigurationHelper.SetCultureSettings();

				runModel.Model.Settings = Settings;

				runModel.StartTime = DateTime.Now;
				runModel.RunStatus = EStatus.Running;

				await Run(runModel, Settings);
			}
			catch (Exception bix)
			{
				runModel.RunStatus = EStatus.Error;
				runModel.Message += bix.Message;
				Logger4Net.WriteException(bix);
			}
			finally
			{
				runModel.run_completed = true;
			}
			return runModel;
		}

		#endregion
	}
}
