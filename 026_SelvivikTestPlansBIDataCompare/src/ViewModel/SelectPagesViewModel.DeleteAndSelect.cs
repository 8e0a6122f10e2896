/*
 * Deletes the pages the user has selected, loads a test plan's pages, and turns one side of a
 * case's stored byte data into a DataTable with renamed columns. Deleting asks for confirmation
 * and then removes each page from DataCompareModel_Collection through the application dispatcher
 * and from the database through DBHelper, running several pages at a time. A busy indicator and a
 * busy-cursor event bracket that work. Column renaming and table naming for a case both depend on
 * which report side is requested.
 */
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
        /// <summary>
        /// The delete runs in steps: snapshot the selected rows, alert and stop if there are none,
        /// otherwise ask for confirmation, then remove the pages. The early returns sit inside the
        /// try block, so the finally block still clears the busy indicator and raises the not-busy
        /// event on those paths.
        /// </summary>
        private void DeleteCommand_Action(object commandParameter)
        {
            try
            {
                // ToList copies the selection into a new list, so removing items from
                // DataCompareModel_Collection later does not disturb the loop over SelectedPages.
                var SelectedPages = DataCompareModel_Collection.Where(r => r.IsSelected == true)?.ToList();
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
                        // This return only leaves the lambda; the return below is the one that
                        // ends the method.
                        return;
                    });
                    return;
                }
                else
                {
                    // The closure sets isConfirmed. It is read after Dispatch returns, and it
                    // stays false, so nothing is deleted, unless the lambda has already run.
                    bool isConfirmed = false;
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        isConfirmed = Selvivik.Common.Controls.RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                    });
                    if (!isConfirmed)
                    {
                        return;
                    }
                }

                Is_BusyModel.SetBusyIndicator(true, string.Format("Removing selected pages.."));
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = true });
                Logger4Net.Write(LogLevel.Debug, "Removing selected pages..");
                int SaveRecordsInParallel = 0;
                // If the setting is missing or does not parse, TryParse leaves 0, and the next
                // line turns 0 into 1. A value of "4" lets up to four pages be removed at once. A
                // value of -1 means no limit, and any other negative value makes the
                // ParallelOptions setter throw, which lands in the catch below.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out SaveRecordsInParallel);
                var options = new ParallelOptions { MaxDegreeOfParallelism = SaveRecordsInParallel == 0 ? 1 : SaveRecordsInParallel };
                Parallel.ForEach(SelectedPages, options, (page) =>
                {
                    // Removing the item from the collection goes through the dispatcher, while the
                    // database drop for the same page runs on the worker thread.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        DataCompareModel_Collection.Remove(page);
                    });
                    DBHelper.DropPages(page.TestCaseId, BIModel_One);
                    Logger4Net.Write(LogLevel.Debug, page.Source_Name + " removed ");
                });
                // A single change notification is raised for the collection after every page has
                // been handled.
                OnPropertyChanged(() => DataCompareModel_Collection);
            }
            catch
            {
                // Any failure, including the exception Parallel.ForEach throws when one iteration
                // fails, ends up here. The alert is shown and the exception is not rethrown. Pages
                // removed before the failure stay removed.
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
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
            }
        }
        /// <summary>
        /// Loads the page collection for TestPlan_Details and BIModel_One from the database and
        /// returns it unchanged. commandParameter is not read.
        /// </summary>
        private Selvivik.CommonControls.Model.DataCompare.DataCompareModelCollection SelectPages_Action(object commandParameter)
        {
            var page = DBHelper.LoadPages(TestPlan_Details, BIModel_One);
            return page;
        }

        /// <summary>
        /// Turns the stored bytes for one side of a case into a DataTable, renames columns by the
        /// case's column mapping, and stores the table and its name on the model. Any exception is
        /// passed on to the caller.
        /// </summary>
        private async Task CreateMainSourceAndTarget(DataCompareModel dc_model, DataCompareModelType report_type)
        {
            try
            {
                string table_name = string.Empty;
                DataTable table = null;
                DataTable new_table;
                // The conversion and renaming run on a thread-pool thread, and any exception they
                // throw comes back to this method at the await.
                await Task.Run(new Action(() =>
                {
                    // SourceReport reads Source_Data. TargetReport and TargetQuery both read
                    // Target_Data and differ only in the TableName they set.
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
                    // Clone copies only the schema, and ImportRow then copies each row, so
                    // new_table holds its own rows.
                    new_table = table.Clone();
                    foreach (DataRow dataRow in table.Rows)
                    {
                        new_table.ImportRow(dataRow);
                    }
                    // The columns are copied to a list before renaming so the loop does not
                    // enumerate the collection it changes. A column keeps its name if the mapping
                    // list is null or has no entry with that exact Column_Name. When several
                    // entries match, the first one wins. For example, an entry with Column_Name
                    // "Amt" and Column_Name_Mod "Amount" renames column Amt to Amount. If a rename
                    // produces a name already in the table, DataColumnCollection throws
                    // DuplicateNameException.
                    foreach (DataColumn column in new_table.Columns.Cast<DataColumn>().ToList())
                    {
                        column.ColumnName = (report_type == DataCompareModelType.SourceReport ? dc_model.Source_ColumnMapping_Col : dc_model.Target_ColumnMapping_Col)?.FirstOrDefault(r => r.Column_Name == column.ColumnName)?.Column_Name_Mod ?? column.ColumnName;
                    }
                    // With plan Id 7 and case 12, a source table is named "T_7_12_SRC_M". Every
                    // other report type, including TargetQuery, gets "T_7_12_TRG_M" and is stored
                    // in the Target fields.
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
                // The bare throw keeps the original stack trace.
                throw;
            }
        }
    }
}
