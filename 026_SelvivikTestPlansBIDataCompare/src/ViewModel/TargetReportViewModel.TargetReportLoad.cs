/*
 * Restores the target-report step's state from the step mapping's parameters. This covers the test
 * plan, saved settings with row-level security user, roles and security model, and the BI and
 * database connections, which are attached to the stored data-compare model and written back.
 * CreateMainTable reads a model's CSV bytes into a DataTable inside a dispatched delegate, renames
 * columns by their mapping and names the table from the test plan and test case ids. It then
 * passes all of this to the four-argument CreateMainTable. LoadAllTreeCollection fetches ETL work
 * schemas and the test-suite tree, with the busy indicator set around the load.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
	public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
	{
		public async void LoadTargetReportData()
		{
			Logger4Net.Write(LogLevel.Debug, "Method Entry: " + MethodBase.GetCurrentMethod().Name);
			ConfigurationHelper.SetCultureSettings();
			ShowBiCons = true;
			Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
			EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
			{
				Data = Test_Plan,
				IsBusy = true
			});
			// Nothing is loaded when the step mapping or its parameters are null.
			if (CurrentStep_Mapping != null && CurrentStep_Mapping.Parameters != null)
			{
				Test_Plan = (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan);
				try
				{
					// Saved settings are parsed from their string form; when none are stored, the
					// current Settings object is stored under that key instead.
					if (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Settings) != null)
					{
						Settings.LoadSettings(CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
						try
						{
							// The security-model list comes from the shared tree-model instance,
							// and the saved model is matched to it by Id. The selection therefore
							// points at an item of that collection, and an unknown Id yields null.
							SecurityPowerbiCollection = TreeModelData.Instance.SecurityPowerbiCollection;
							if (Settings.Target_Apply_RLS)
							{
								Target_Apply_RLS = true;
							}
							else
							{
								Target_Apply_RLS = false;
							}
							if (Settings.Target_UserandRoles != null)
							{
								Target_UserandRoles = new UserandRoles();
								Target_UserandRoles.UserName = Settings.Target_UserandRoles.UserName;
								Target_UserandRoles.Roles = Settings.Target_UserandRoles.Roles;
								// The security model is restored only when saved user and roles
								// exist and the saved model's Id is positive; otherwise the
								// current selection stays.
								if (Settings.Target_Selected_SecurityModel != null && Settings.Target_Selected_SecurityModel.Id > 0)
								{
									Target_Selected_SecurityModel = SecurityPowerbiCollection.Where((RLS_PowerBI_Model x) => x.Id == Settings.Target_Selected_SecurityModel.Id).FirstOrDefault();
								}
							}
						}
						catch (Exception exception)
						{
							// A failure while restoring security settings is logged, and loading
							// goes on to the connections below.
							Logger4Net.WriteException(exception);
						}
					}
					else
					{
						CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
					}
				}
				catch (Exception exception2)
				{
					Logger4Net.WriteException(exception2);
				}
				Task_Canceller = new CancellationTokenSource();
				DataCompare_Model = new DataCompareModel();
				BIModel_One = (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One) as BIModel);
				BIModel_Two = (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_Two) as BIModel);
				DBModel = (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.SelectedDBConnection) as DBModel);
				// The stored data-compare model replaces the fresh one, gets both BI connections
				// and the database connection, and is written back under the same key.
				DataCompare_Model = (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel);
				DataCompare_Model.BICONN_ID_ONE = BIModel_One;
				DataCompare_Model.BICONN_ID_TWO = BIModel_Two;
				DataCompare_Model.DBCONN_ID_TWO = DBModel;
				CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
				Is_BusyModel.SetBusyIndicator(isBusy: false);
				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
				{
					Data = Test_Plan,
					IsBusy = false
				});
				Change_Connections_Tree();
				GetETLDataFromParameters();
				Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
			}
		}

		private async Task CreateMainTable(DataCompareModel dc_model, DataCompareModelType report_type)
		{
			// The row limit is the display row count, or MaxRowsCount from config when that is
			// zero or less. For example, 0 and "500" give 500. An unparsable value leaves 0.
			int row_count = Settings.DisplayRowsCount;
			if (row_count <= 0)
			{
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
			}
			DataTable table = new DataTable();
			MappingColumnCollection ColumnCollection = new MappingColumnCollection();
			string table_name = string.Empty;
			// table, ColumnCollection and table_name are assigned inside the delegate and read by
			// the final call after Dispatch.
			ApplicationDispatcher.Instance.Dispatch(delegate
			{
				switch (report_type)
				{
				case DataCompareModelType.SourceReport:
					{
						table.TableName = "SOURCE_REPORT";
						// The CSV bytes are read with the first row as headers, up to row_count
						// rows.
						table = ByteDataHelper.ReadToDataTable(dc_model.Source_Data, row_count, firstRowIsColumn: true, fileExt: ".csv");
						ColumnCollection.Add(dc_model.Source_ColumnMapping_Col);
						break;
					}
				case DataCompareModelType.TargetReport:
					table.TableName = "TARGET_REPORT";
					table = ByteDataHelper.ReadToDataTable(dc_model.Target_Data, row_count, firstRowIsColumn: true, fileExt: ".csv");
					ColumnCollection.Add(dc_model.Target_ColumnMapping_Col);
					break;
				// A target query reads the same Target_Data and column mapping as a target report.
				case DataCompareModelType.TargetQuery:
					table.TableName = "TARGET_QUERY";
					table = ByteDataHelper.ReadToDataTable(dc_model.Target_Data, row_count, firstRowIsColumn: true, fileExt: ".csv");
					ColumnCollection.Add(dc_model.Target_ColumnMapping_Col);
					break;
				}
				// Clone copies only the schema, and ImportRow then copies each row's values into
				// the new table.
				DataTable dataTable = table.Clone();
				foreach (DataRow row in table.Rows)
				{
					dataTable.ImportRow(row);
				}
				dataTable.Columns.Cast<DataColumn>().ToList().ForEach(delegate(DataColumn r)
				{
					// A column takes Column_Name_Mod from a mapping whose Column_Name matches,
					// else keeps its name. For example, a mapping Amount→AMT renames Amount to
					// AMT.
					r.ColumnName = ((ColumnCollection.Where((MappingColumn y) => y.Column_Name == r.ColumnName).FirstOrDefault() != null) ? ColumnCollection.Where((MappingColumn y) => y.Column_Name == r.ColumnName).FirstOrDefault().Column_Name_Mod : r.ColumnName);
				});
				// Source reports are named with _SRC_M and both target types with _TRG_M. For
				// example, plan 7 and case 12 give T_7_12_TRG_M.
				table_name = ((report_type == DataCompareModelType.SourceReport) ? ("T_" + Test_Plan.Id + "_" + dc_model.TestCaseId + "_SRC_M") : ("T_" + Test_Plan.Id + "_" + dc_model.TestCaseId + "_TRG_M"));
				if (report_type == DataCompareModelType.SourceReport)
				{
					table_name = "T_" + Test_Plan.Id + "_" + dc_model.TestCaseId + "_SRC_M";
					dc_model.Source_DataTable = dataTable;
					dc_model.Source_Table_Name = table_name;
				}
				else
				{
					table_name = "T_" + Test_Plan.Id + "_" + dc_model.TestCaseId + "_TRG_M";
					dc_model.Target_DataTable = dataTable;
					dc_model.Target_Table_Name = table_name;
				}
			});
			await CreateMainTable(dc_model, ColumnCollection, table_name, report_type);
		}

		public async void LoadAllTreeCollection()
		{
			Logger4Net.Write(LogLevel.Debug, "Method Entry: " + MethodBase.GetCurrentMethod().Name);
			Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ETL TestCases...");
			try
			{
				EtlValidatorClientDataManager etlDataManager = new EtlValidatorClientDataManager();
				// DBModel is cast with as, so a model that is not an ETLDBModel passes null to
				// both loads.
				EtlWorkschemaCollection = await etlDataManager.GetWorkschemasList(DBModel as ETLDBModel);
				TestSuiteCollection = await etlDataManager.LoadETLTestCaseTreeCollection(DBModel as ETLDBModel);
			}
			catch (Exception exception)
			{
				// Any failure is logged, and finally clears the busy indicator whether or not
				// loading succeeded.
				Logger4Net.WriteException(exception);
			}
			finally
			{
				Is_BusyModel.SetBusyIndicator(isBusy: false);
				Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
			}
		}

	}
}
