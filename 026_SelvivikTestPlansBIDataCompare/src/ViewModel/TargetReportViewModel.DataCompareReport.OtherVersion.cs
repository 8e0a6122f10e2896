/*
 * Loads the target query for a data-compare test case from a database connection.
 * DataCompareReport shows the busy indicator and raises the busy event. It then builds the table
 * and column models off the UI thread, copies the first model's target name and query into
 * DataCompare_Model when the report type is TargetQuery, and recreates Source_Reports as a
 * synchronized collection. When nothing is found it shows and logs the message for code 0xBIV027.
 * Exceptions are only logged, and DataCompare_Model is re-announced to bindings on every path.
 */
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel
    {
		public async Task DataCompareReport(DBModel model, DataCompareModelType Report_Type)
		{
			Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
			Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
			EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
			{
				Data = Test_Plan,
				IsBusy = true
			});
			try
			{
				DataCompareModel model2 = new DataCompareModel();
				// AddTableColumns runs on a thread-pool thread and the result is awaited back
				// here. A null or empty collection takes the alert branch below.
				DataCompareModelCollection _hModelCollection = await Task.Run(async () => await AddTableColumns(model));
				if (_hModelCollection != null && _hModelCollection.Count > 0)
				{
					Logger4Net.Write(LogLevel.Info, string.Format("Found : {0} pages.", _hModelCollection.Count));
					if (_hModelCollection.FirstOrDefault() != null)
					{
						// Only the first model is used, even when the log above reports several
						// pages.
						model2 = _hModelCollection.FirstOrDefault();
					}
					// Only a TargetQuery request copies the name, the query and the database
					// connection into the target side. Other report types leave DataCompare_Model
					// as it was, although it is still re-announced.
					if (Report_Type == DataCompareModelType.TargetQuery)
					{
						DataCompare_Model.Target_Name = model2.Target_Name;
						DataCompare_Model.Target_Query = model2.Target_Query;
						DataCompare_Model.DBCONN_ID_TWO = model;
					}
					OnPropertyChanged(() => DataCompare_Model);
					// Recreating the collection and registering it with
					// EnableCollectionSynchronization under _Source_Lock lets later background
					// threads add to it while the bound view stays synchronized.
					await Task.Run(delegate
					{
						Source_Reports = new ObservableCollection<DataCompareModelCollection>();
						BindingOperations.EnableCollectionSynchronization(Source_Reports, _Source_Lock);
					});
					Logger4Net.Write(LogLevel.Info, string.Format("Added : {0} pages.", _hModelCollection.Count));
				}
				else
				{
					RadWindow.Alert(new DialogParameters
					{
						Content = new TextBlock
						{
							MaxWidth = 350.0,
							TextWrapping = TextWrapping.Wrap,
							Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
						},
						Header = "Alert",
						Owner = Application.Current.MainWindow
					});
					Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
				}
			}
			catch (OperationCanceledException ex)
			{
				// A cancelled load is logged as an aborted execution of this plan, followed by the
				// exception itself.
				Logger4Net.Write(LogLevel.Error, string.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
				Logger4Net.WriteException(ex);
			}
			catch (Exception ex2)
			{
				Logger4Net.WriteException(ex2);
			}
			finally
			{
				// Raised again in finally, so bindings refresh even after a failure or an empty
				// result.
				OnPropertyChanged(() => DataCompare_Model);
			}
		}
    }
}
