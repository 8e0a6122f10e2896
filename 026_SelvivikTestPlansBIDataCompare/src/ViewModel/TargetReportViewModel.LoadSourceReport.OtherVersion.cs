/*
 * Runs the source report of the open test case and stores the result for later steps. When
 * Source_Path is set, the single DataCompare_Model's first connection is checked for a live
 * session, its source table is reset, and the report is executed through BenchmarkSelectedModels
 * under the "SOURCE_REPORT" key. With no path, only a property refresh is raised. The busy
 * indicator and cursor are raised at the start and always cleared in finally, even after an early
 * return or an exception.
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
    public partial class TargetReportViewModel
    {
		public async void Load_Source_Report(object obj)
		{
			ConfigurationHelper.SetCultureSettings();
			Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
			EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
			{
				Data = Test_Plan,
				IsBusy = true
			});
			try
			{
				typeof(DataCompareModel).GetProperties(BindingFlags.Instance | BindingFlags.Public);
				if (!string.IsNullOrEmpty(DataCompare_Model.Source_Path))
				{
					List<DataCompareModel> mods = new List<DataCompareModel>();
					mods.Add(DataCompare_Model);
					List<DataCompareModel> selectedModels = mods;
					List<BIModel> sourceBIModels = new List<BIModel>();
					// Gathers each distinct BICONN_ID_ONE by Id and skips null ones, so with one
					// model the list holds at most one connection.
					foreach (int item in (from m in selectedModels
						where m.BICONN_ID_ONE != null
						select m.BICONN_ID_ONE.Id).Distinct().ToList())
					{
						BIModel mod = (from m in selectedModels
							where m.BICONN_ID_ONE != null && m.BICONN_ID_ONE.Id == item
							select m.BICONN_ID_ONE).FirstOrDefault();
						if (mod != null)
						{
							sourceBIModels.Add(mod);
						}
					}
					// If the session check fails, nothing runs and the return below leads straight
					// to finally.
					if (await CheckConnectionSession(Test_Plan.BIModel.BI_Type.softwareType, sourceBIModels))
					{
						Is_BusyModel.SetBusyIndicator(isBusy: true, "Executing Source Report ...");
						EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
						{
							Data = Test_Plan,
							IsBusy = true
						});
						DataCompare_Model.Source_DataTable = new DataTable();
						DataCompare_Model.TC_Type = Test_Plan.Compare_Type;
						// For software other than Tableau, the report path itself serves as the
						// content URL.
						if (DataCompare_Model.BICONN_ID_ONE.BI_Type.softwareType != BISoftware.TABLEAU)
						{
							DataCompare_Model.Source_tableau_content_url = DataCompare_Model.Source_Path;
						}
						string downloadTypeForTab = string.Empty;
						// Any string argument, whatever its text, selects the "Execute" download
						// type; other arguments leave it empty.
						if (obj is string)
						{
							downloadTypeForTab = "Execute";
						}
						await BenchmarkSelectedModels(selectedModels, "SOURCE_REPORT", downloadTypeForTab);
						Test_Plan.Has_UnsavedData = true;
						// Publishes the plan and model to the current step's parameters so later
						// steps see the new source data.
						CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
						CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
					}
					return;
				}
				ApplicationDispatcher.Instance.Dispatch(delegate
				{
					OnPropertyChanged(() => DataCompare_Model);
				});
				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
				{
					Data = Test_Plan,
					IsBusy = false
				});
			}
			catch (OperationCanceledException ex)
			{
				// A cancelled run is logged as an aborted plan rather than as a plain error.
				Logger4Net.Write(LogLevel.Info, $"{Test_Plan.Name} Test Plan Execution Aborted");
				Logger4Net.WriteException(ex);
			}
			catch (Exception exception)
			{
				Logger4Net.WriteException(exception);
			}
			finally
			{
				OnPropertyChanged(() => DataCompare_Model);
				Is_BusyModel.SetBusyIndicator(isBusy: false);
				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
				{
					Data = Test_Plan,
					IsBusy = false
				});
			}
		}
    }
}
