using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Microsoft.Win32;
using Selvivik.CommonControls.Model.DataCompare;
using Newtonsoft.Json;
using Selvivik.CommonControls.Converter;
using Selvivik.TestPlans.BIDataCompare.Data;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using System.IO;
using Selvivik.Data.Helper;
using System.Data;
using Selvivik.CommonControls.Model;
namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        private void DeleteCommand_Action(object commandParameter)
        {
            try
            {
                var SelectedPages = DataCompareModel_Collection.Where(r => r.IsSelected == true)?.ToList();
                // Nothing selected means nothing to delete: the user is alerted and the method
                // returns before the busy indicator is set.
                if (SelectedPages == null || SelectedPages.Count == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
                        return;
                    });
                    return;
                }
                else
                {
                    bool isConfirmed = false;
                    // The confirmation dialog runs through the dispatcher and sets isConfirmed
                    // from inside the callback; the check below reads it after Dispatch returns.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        isConfirmed = Selvivik.Common.Controls.RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                    });
                    // Declining the confirmation leaves the collection and stored data unchanged.
                    if (!isConfirmed)
                    {
                        return;
                    }
                }

                Is_BusyModel.SetBusyIndicator(true, string.Format("Removing selected pages.."));
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = true });
                Logger4Net.Write(LogLevel.Debug, "Removing selected pages..");
                int SaveRecordsInParallel = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out SaveRecordsInParallel);
                var options = new ParallelOptions { MaxDegreeOfParallelism = SaveRecordsInParallel == 0 ? 1 : SaveRecordsInParallel };
                // Degree of parallelism comes from the SaveRecordsInParallel setting; a missing,
                // unparsable or zero value falls back to 1, so pages are dropped one at a time.
                Parallel.ForEach(SelectedPages, options, (page) =>
                {
                    // The collection is bound to the UI, so removal is marshalled to the
                    // dispatcher while the database drop runs on the worker thread.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        DataCompareModel_Collection.Remove(page);
                    });
                    DBHelper.DropPages(page.TestCaseId, BIModel_One);
                    Logger4Net.Write(LogLevel.Debug, page.Source_Name + " removed ");
                });
                // Raised once after all pages are processed rather than per page.
                OnPropertyChanged(() => DataCompareModel_Collection);
            }
            catch
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
                });
            }
            finally
            {
                // The busy indicator is cleared on the dispatcher in every path, including after a
                // failed drop.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
            }
        }
        /// <summary>
        /// Guarded by the busy flag so a second import cannot start while one is running; the flag
        /// is cleared in finally whether or not the dialog was confirmed.
        /// </summary>
        private async void ImportCommand_Action(object commandParameter)
        {
            try
            {
                if (Is_BusyModel.IsBusy == true)
                {
                    return;
                }
                Is_BusyModel.SetBusyIndicator(true, "Loading...");
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.DefaultExt = ".txt";
                dialog.Filter = string.Format("Documents ({0})|*{0}", ".txt");

                Nullable<bool> result = dialog.ShowDialog();
                if (result == true)
                {
                    string text = File.ReadAllText(dialog.FileName);

                    string str = text.ToString();
                    // The converter rebuilds the page models from the JSON text; connection ids
                    // are then overwritten with the current screen's connections, so those stored
                    // in the file are not used.
                    var pages = JsonConvert.DeserializeObject<List<DataCompareModel>>(str, new DataCompareConverter());
                    var pageCollection = new ObservableCollection<DataCompareModel>(pages);
                    foreach (var page in pageCollection)
                    {
                        page.BICONN_ID_ONE = BIModel_One;
                        page.BICONN_ID_TWO = BIModel_Two;
                        page.DBCONN_ID_TWO = DBModel;
                        // Data-format cases are saved first, then their stored bytes are rebuilt
                        // into source and target tables, table names in queries are replaced, and
                        // the case is saved again with the new tables.
                        if (page.DefaultFormat.ToUpper() == "DATA")
                        {
                            await SaveTestCases_Import(page);
                            // Both compare types build the source from the source report and the
                            // target from the target query data.
                            if (page.TC_Type == DataCompareTypes.ReportToReport)
                            {
                                await CreateMainSourceAndTarget(page, DataCompareModelType.SourceReport);
                                await CreateMainSourceAndTarget(page, DataCompareModelType.TargetQuery);
                            }
                            else if (page.TC_Type == DataCompareTypes.ReportToQuery)
                            {
                                await CreateMainSourceAndTarget(page, DataCompareModelType.SourceReport);
                                await CreateMainSourceAndTarget(page, DataCompareModelType.TargetQuery);
                            }
                            Replace_Tables_Names_Queries(page);
                            // Cleared before the second save so the rebuilt tables and names are
                            // written out.
                            page.IsSaved = false;
                            await SaveTestCases_Import(page);
                            // The working tables are dropped from the database connection after
                            // the case is saved; only tables that exist are dropped.
                            await Task.Run(new Action(() =>
                            {
                                foreach (string table_name in new string[] { page.Target_Table_Name, page.Source_Table_Name })
                                {
                                    if (Models.DBModel.CheckTableExist(DBModel, table_name) == true)
                                    {
                                        Models.DBModel.DropTable(DBModel, table_name);
                                    }
                                }
                            }));
                        }
                        else
                        {
                            // Cases in other formats are saved as they are, with no table rebuild.
                            page.IsSaved = false;
                            await SaveTestCases_Import(page);
                            await Task.Run(new Action(() =>
                            {
                                SaveAction("");
                            }));
                        }
                        // Each page is added to the bound collection only after its saves
                        // complete.
                        DataCompareModel_Collection.Add(page);
                    }
                    OnPropertyChanged(() => DataCompareModel_Collection);
                    // Reached only when every page imported; any exception skips straight to the
                    // error alert.
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "TestCase(s) imported successfully.".ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                }
            }
            catch (Exception)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        private Selvivik.CommonControls.Model.DataCompare.DataCompareModelCollection SelectPages_Action(object commandParameter)
        {
            var page = DBHelper.LoadPages(TestPlan_Details, BIModel_One);
            return page;
        }

        /// <summary>
        /// Turns the stored bytes for one side of a case into a DataTable, renames columns by the
        /// case's column mapping, and stores the table and its name on the model. Any exception is
        /// swallowed, leaving the model unchanged.
        /// </summary>
        private async Task CreateMainSourceAndTarget(DataCompareModel dc_model, DataCompareModelType report_type)
        {
            try
            {
                string table_name = string.Empty;
                DataTable table = null;
                DataTable new_table;
                await Task.Run(new Action(() =>
                {
                    if (report_type == DataCompareModelType.SourceReport)
                    {
                        table = ByteDataHelper.ReadToDataTable(dc_model.Source_Data, dc_model.Row_Count, true);
                        table.TableName = "SOURCE_REPORT";
                    }
                    else if (report_type == DataCompareModelType.TargetReport)
                    {
                        table = ByteDataHelper.ReadToDataTable(dc_model.Target_Data, dc_model.Row_Count, true);
                        table.TableName = "TARGET_REPORT";
                    }
                    else if (report_type == DataCompareModelType.TargetQuery)
                    {
                        table = ByteDataHelper.ReadToDataTable(dc_model.Target_Data, dc_model.Row_Count, true);
                        table.TableName = "TARGET_QUERY";
                    }
                    // Rows are copied into a clone so columns can be renamed without touching the
                    // table read from the bytes.
                    new_table = table.Clone();
                    foreach (DataRow dataRow in table.Rows)
                    {
                        new_table.ImportRow(dataRow);
                    }
                    foreach (DataColumn column in new_table.Columns.Cast<DataColumn>().ToList())
                    {
                        // A column with no mapping entry, or a null mapping list, keeps its own
                        // name.
                        column.ColumnName = dc_model.ColumnMapping_Columns?.FirstOrDefault(r => r.Column_Name == column.ColumnName)?.Column_Name_Mod ?? column.ColumnName;
                    }
                    // The name encodes test plan and test case; for plan 7 and case 12 the source
                    // table is T_7_12_SRC_M and any other type gives T_7_12_TRG_M.
                    table_name = report_type == DataCompareModelType.SourceReport ? string.Format("T_{0}_{1}_SRC_M", TestPlan_Details.Id, dc_model.TestCaseId) : string.Format("T_{0}_{1}_TRG_M", TestPlan_Details.Id, dc_model.TestCaseId);
                    if (report_type == DataCompareModelType.SourceReport)
                    {
                        table_name = string.Format("T_{0}_{1}_SRC_M", TestPlan_Details.Id, dc_model.TestCaseId);
                        dc_model.Source_DataTable = new_table;
                        dc_model.Source_Table_Name = table_name;
                    }
                    else
                    {
                        table_name = string.Format("T_{0}_{1}_TRG_M", TestPlan_Details.Id, dc_model.TestCaseId);
                        dc_model.Target_DataTable = new_table;
                        dc_model.Target_Table_Name = table_name;
                    }
                }));
            }

            catch (Exception)
            {

            }
        }
    }
}
