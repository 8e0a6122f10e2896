#region "Imports"

using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Collections.Generic;
using System.Threading.Tasks;

using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Windows.Controls;
using Selvivik.Common.Data;
using Telerik.Windows.Controls;
using Selvivik.Data;
using Selvivik.TestPlans.Data;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common.Logging;
using Selvivik.Common.Events;
using Selvivik.Common.Behaviors;
using System.ComponentModel.Composition;
using System.Windows.Media;
using System.Windows.Media.Imaging;

#endregion

namespace Selvivik.TestPlans.ViewModel
{
    public partial class SubjectAreaViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Fetches benchmark data for each selected table of a bound plan. It also rebuilds that
        /// table's benchmark column list from the returned column names.
        /// </summary>
        public async System.Threading.Tasks.Task LoadSavedBenchmarkData()
        {
            bool doNotCatchExceptions = true;
            Is_BusyModel.ChangeMessage("Loading benchmark data ...");
            try
            {
                if (Test_Plan.SubjectArea_DataSourceId > 0 && Test_Plan.SubjectArea_SchemaId > 0)
                {
                    BIModel model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                    foreach (SubjectAreaItem table in Test_Plan.SubjectArea_Collection)
                    {
                        // A table is fetched only when its export status is empty or starts with
                        // "failed", compared case-insensitively. Tables already exported are
                        // skipped.
                        if (table != null && table.Is_Selected && (table.Export_BenchmarkDataStatus.Length == 0 || table.Export_BenchmarkDataStatus.ToLower().StartsWith("failed")))
                        {
                            DataTable dt = await DBHelper.GetBiBenchmark(model, Test_Plan, table.Id);
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                table.Benchmark_Collection = new SubjectAreaItemCollection();
                                foreach (DataColumn col in dt.Columns)
                                {
                                    // Each benchmark column becomes a child carrying the parent
                                    // table's Id. Its caption has '_' and '$' turned into spaces
                                    // and is trimmed. For example, "Net_Sales$" becomes "Net
                                    // Sales".
                                    table.Benchmark_Collection.Add(new SubjectAreaItem { Id = table.Id, Parent_Id = table.Id, Name = col.ColumnName, Caption_Name = col.ColumnName.Replace("_", " ").Replace("$", " ").Trim(), CaptionType = col.DataType.ToString(), Is_UseAsBenchmark = true });
                                }

                                ShowData(dt, Test_Plan.Name + " - " + table.Name + " - Benchmark Data");
                            }
                            else
                            {
                                // No rows for a table produces one alert per table, logged at Info
                                // level here but at Warn level in ViewBenchmarkData.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters
                                    {
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow,
                                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() }
                                    });
                                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                });
                            }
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
                if (doNotCatchExceptions)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                }
            }
        }
    }
}
