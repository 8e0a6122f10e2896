/*
 * Saves upgrade test-case run results to the repository database and opens the stored report of a
 * single run for viewing. UpgradeUpdateTestCaseRuns turns one UpgradeRunModel into the parameters
 * of the UPDATE_UPGRADE_TC_RUN stored procedure, runs it, then calls itself for each child run, so
 * a whole run tree is saved in one call. UpgradeViewResultsFilePre takes a Model.Upgrade.RunModel
 * and picks a path by its Format: it opens a file that already exists, builds the file from the
 * run's Data bytes, or, for the DATA format, loads the bytes as CSV into a table shown in the
 * application. Both methods log exceptions instead of passing them on. The busy indicator is
 * turned on and off through the application dispatcher.
 */
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using System;
using System.Data;
using System.IO;
using System.Linq.Expressions;
using Selvivik.Common;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Common.Configuration;
using System.Windows.Controls;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Common.Data;
using System.Text;
using Selvivik.CommonControls.Model.Upgrade;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Saves one run and then, depth first, each of its children, using the same test plan and
        /// repository for all of them. A failure at any node is logged by that node's own catch, so
        /// siblings are still saved. If the parent's own update throws, its children are never
        /// reached.
        /// </summary>
        public static void UpgradeUpdateTestCaseRuns(TestPlan testPlan, BIModel bIModel, UpgradeRunModel runModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // The repository is registered first and then looked up by its Display_name, so
                // the lookup depends on AddDatabase having stored it under that key.
                DBManager.AddDatabase(bIModel.Repository);
                var repository = DBManager.Databases[bIModel.Repository.Display_name];

                // The command is disposed by the using block even if ExecuteNonQuery throws.
                // DB.Close below runs only when execution succeeds.
                using (System.Data.Common.DbCommand command = DB.CreateProcedure(repository, "UPDATE_UPGRADE_TC_RUN"))
                {
                    command.SetParameter("V_TC_RUN_ID", runModel.Id);
                    command.SetParameter("V_TC_ID", runModel.Model.TestCaseId);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_TP_RUN_ID", runModel.TestPlanRunId);
                    command.SetParameter("V_REPORT_PATH", runModel.Model.ReportPath);
                    // Both connection models are read without a null check. If either one is null,
                    // the NullReferenceException skips the update and the child loop, and is
                    // logged by the outer catch.
                    command.SetParameter("V_CONN_ONE_ID", runModel.Model.ConnectionOneModel.Id);
                    command.SetParameter("V_CONN_ONE_USER", runModel.Model.ConnectionOneModel.UserName);
                    command.SetParameter("V_CONN_TWO_ID", runModel.Model.ConnectionTwoModel.Id);
                    command.SetParameter("V_CONN_TWO_USER", runModel.Model.ConnectionTwoModel.UserName);
                    // Status values are sent as their integer enum values, so the numbers stored
                    // depend on the order of the enum members.
                    command.SetParameter("V_PRE_STATUS", (int)runModel.PreRunModel.Status);
                    command.SetParameter("V_PRE_START_TIME", runModel.PreRunModel.StartTime);
                    command.SetParameter("V_PRE_END_TIME", runModel.PreRunModel.EndTime);
                    command.SetParameter("V_PRE_ERROR", runModel.PreRunModel.Error);
                    command.SetParameter("V_POST_STATUS", (int)runModel.PostRunModel.Status);
                    command.SetParameter("V_POST_START_TIME", runModel.PostRunModel.StartTime);
                    command.SetParameter("V_POST_END_TIME", runModel.PostRunModel.EndTime);
                    command.SetParameter("V_POST_ERROR", runModel.PostRunModel.Error);
                    // Long text fields are sent as UTF-16 byte arrays from Encoding.Unicode, with
                    // no byte order mark. For example, "AB" becomes 4 bytes. Null and empty
                    // strings both go to the database as null.
                    if (!string.IsNullOrEmpty(runModel.Model.Parameters))
                    {
                        command.SetParameter("V_PARAMETERS", Encoding.Unicode.GetBytes(runModel.Model.Parameters));
                    }
                    else
                    {
                        command.SetParameter("V_PARAMETERS", null);
                    }
                    // When no comparison results are attached, the compared-rows count is sent as
                    // 0 and not as null.
                    command.SetParameter("V_COMPARE_ROWS_COUNT", runModel.ComparedResults != null ? runModel.ComparedResults.ComparedRows : 0);
                    command.SetParameter("V_DASHBOARD", runModel.Model.Dashboard);
                    command.SetParameter("V_PAGE", runModel.Model.Page);
                    // The differences text follows the same rule as the parameters: UTF-16 bytes
                    // when it has text, null otherwise.
                    if (!string.IsNullOrEmpty(runModel.DifferencesData))
                    {
                        command.SetParameter("V_DIFFERENCES_DATA", Encoding.Unicode.GetBytes(runModel.DifferencesData));
                    }
                    else
                    {
                        command.SetParameter("V_DIFFERENCES_DATA", null);
                    }
                    // Pre and post data are passed as they are, without encoding or a null check.
                    command.SetParameter("V_PRE_DATA", runModel.PreRunModel.Data);
                    command.SetParameter("V_POST_DATA", runModel.PostRunModel.Data);
                    command.SetParameter("V_FORMAT", runModel.Model.SelectedFormat);
                    command.SetParameter("V_TC_RUN_ID", runModel.Id);
                    command.SetParameter("V_RUNSTATUS", (int)runModel.Status);
                    command.SetParameter("V_DIFFERENCES", (int)runModel.Differences);
                    // The run settings XML is stored as UTF-16 bytes, or as null when it is null
                    // or empty.
                    if (!string.IsNullOrEmpty(runModel.Model.RunSettings_Xml))
                    {
                        command.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(runModel.Model.RunSettings_Xml));
                    }
                    else
                    {
                        command.SetParameter("V_RUN_SETTINGS", null);
                    }
                    // The five result categories (only in source, only in target, key data
                    // differences, matched values, duplicates in source and target) are each sent
                    // as a status integer, a count and a data value. A data value that is null is
                    // sent explicitly as null.
                    command.SetParameter("V_ONLY_IN_SRC_STATUS", (int)runModel.ONLY_IN_SRC_STATUS);
                    command.SetParameter("V_ONLY_IN_SRC_CNT", runModel.ONLY_IN_SRC_Count);
                    if (runModel.ONLY_IN_SRC_Data != null)
                    {
                        command.SetParameter("V_ONLY_IN_SRC_DATA", runModel.ONLY_IN_SRC_Data);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_SRC_DATA", null);
                    }
                    command.SetParameter("V_ONLY_IN_TGT_STATUS", (int)runModel.ONLY_IN_TGT_STATUS);
                    command.SetParameter("V_ONLY_IN_TGT_CNT", runModel.ONLY_IN_TGT_Count);
                    if (runModel.ONLY_IN_TGT_Data != null)
                    {
                        command.SetParameter("V_ONLY_IN_TGT_DATA", runModel.ONLY_IN_TGT_Data);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_TGT_DATA", null);
                    }
                    // The model's KEY_DATA_DIFF and MATCHED_VAL members fill procedure parameters
                    // named V_DATA_DIFF_* and V_MATCHED_DATA_*, so the two sides' names do not
                    // line up one to one.
                    command.SetParameter("V_DATA_DIFF_STATUS", (int)runModel.KEY_DATA_DIFF_STATUS);
                    command.SetParameter("V_DATA_DIFF_CNT", runModel.KEY_DATA_DIFF_Count);
                    if (runModel.KEY_DATA_DIFF_Data != null)
                    {
                        command.SetParameter("V_DATA_DIFF_DATA", runModel.KEY_DATA_DIFF_Data);
                    }
                    else
                    {
                        command.SetParameter("V_DATA_DIFF_DATA", null);
                    }
                    command.SetParameter("V_MATCHED_DATA_STATUS", (int)runModel.MATCHED_VAL_STATUS);
                    command.SetParameter("V_MATCHED_DATA_CNT", runModel.MATCHED_VAL_Count);
                    if (runModel.MATCHED_VAL_Data != null)
                    {
                        command.SetParameter("V_MATCHED_DATA", runModel.MATCHED_VAL_Data);
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_DATA", null);
                    }
                    command.SetParameter("V_DUPLICATE_SOURCE_STATUS", (int)runModel.DUPLICATE_SOURCE_STATUS);
                    command.SetParameter("V_DUPLICATE_SOURCE_CNT", runModel.DUPLICATE_SOURCE_CNT);
                    if (runModel.DUPLICATE_SOURCE_DATA != null)
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", runModel.DUPLICATE_SOURCE_DATA);
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", null);
                    }
                    command.SetParameter("V_DUPLICATE_TARGET_STATUS", (int)runModel.DUPLICATE_TARGET_STATUS);
                    command.SetParameter("V_DUPLICATE_TARGET_CNT", runModel.DUPLICATE_TARGET_CNT);
                    if (runModel.DUPLICATE_TARGET_DATA != null)
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", runModel.DUPLICATE_TARGET_DATA);
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", null);
                    }
                    // The generated query texts are encoded with UTF-8, not UTF-16 like the other
                    // text fields. "AB" becomes 2 bytes here. A reader must decode each column
                    // with the encoding used when it was written.
                    if (!string.IsNullOrEmpty(runModel.Only_In_Src_Query))
                    {
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(runModel.Only_In_Src_Query));
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.Only_In_Target_Query))
                    {
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(runModel.Only_In_Target_Query));
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.Data_Diff_Query))
                    {
                        command.SetParameter("V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(runModel.Data_Diff_Query));
                    }
                    else
                    {
                        command.SetParameter("V_DATA_DIFF_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.Matched_Data_Query))
                    {
                        command.SetParameter("V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(runModel.Matched_Data_Query));
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_DATA_QUERY", null);
                    }
                    // The duplicate queries for source and target follow the same UTF-8 or null
                    // rule as the other queries.
                    if (!string.IsNullOrEmpty(runModel.DuplicateQuerySource))
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(runModel.DuplicateQuerySource));
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.DuplicateQueryTarget))
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(runModel.DuplicateQueryTarget));
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", null);
                    }
                    // An empty table name is sent as null, which keeps the name stored earlier.
                    if (!string.IsNullOrEmpty(runModel.Source_Table_Name))
                    {
                        command.SetParameter("V_SOURCE_TABLE_NAME", runModel.Source_Table_Name);
                    }
                    else command.SetParameter("V_SOURCE_TABLE_NAME", null);
                    if (!string.IsNullOrEmpty(runModel.Target_Table_Name))
                    {
                        command.SetParameter("V_TARGET_TABLE_NAME", runModel.Target_Table_Name);
                    }
                    else command.SetParameter("V_TARGET_TABLE_NAME", null);
                    // The disposition text is stored as UTF-16 bytes, or as null when it is empty.
                    if (!string.IsNullOrEmpty(runModel.Disposition))
                    {
                        command.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runModel.Disposition));
                    }
                    else
                    {
                        command.SetParameter("V_DISPOSITION", null);
                    }
                    command.SetParameter("V_PRE_MARKUPS_DATA", runModel.PreRunModel.MarksData);
                    command.SetParameter("V_PRE_FILTERS_DATA", runModel.PreRunModel.FiltersData);
                    // A failed serialization of the pre-run parameter collection is swallowed.
                    // paramData then stays empty, and V_PRE_PARAMS_DATA is sent as null instead of
                    // stopping the whole update.
                    string paramData = string.Empty;
                    try
                    {
                        paramData = Common.Helper.XmlHelper.Serialize(runModel.PreRunModel.ParametersCollection);
                    }
                    catch
                    {
                    }
                    // The serialized XML is stored as UTF-16 bytes, matching the other
                    // Unicode-encoded text fields.
                    if (!string.IsNullOrEmpty(paramData))
                    {
                        command.SetParameter("V_PRE_PARAMS_DATA", Encoding.Unicode.GetBytes(paramData));
                    }
                    else
                    {
                        command.SetParameter("V_PRE_PARAMS_DATA", null);
                    }
                    command.SetParameter("V_POST_MARKUPS_DATA", runModel.PostRunModel.MarksData);
                    command.SetParameter("V_POST_FILTERS_DATA", runModel.PostRunModel.FiltersData);
                    // The post-run parameters use the same serialize, swallow-failure and
                    // null-on-empty sequence as the pre-run ones.
                    string poparamData = string.Empty;
                    try
                    {
                        poparamData = Common.Helper.XmlHelper.Serialize(runModel.PostRunModel.ParametersCollection);
                    }
                    catch
                    {
                    }
                    if (!string.IsNullOrEmpty(poparamData))
                    {
                        command.SetParameter("V_POST_PARAMS_DATA", Encoding.Unicode.GetBytes(poparamData));
                    }
                    else
                    {
                        command.SetParameter("V_POST_PARAMS_DATA", null);
                    }
                    // The parent run id is sent as it is. Children saved by the loop below carry
                    // their own Parent_RunId values.
                    command.SetParameter("V_PARENT_RUNID", runModel.Parent_RunId);
                    command.SetParameter("V_MESSAGE", runModel.Message);
                    command.SetParameter("V_FILTERS_DIFF_DATA", runModel.FiltersDifferences);
                    // All parameters must be set before this call. Any exception thrown here skips
                    // DB.Close and the child loop and goes to the outer catch.
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
                // Runs after the parent's command has been executed and closed, so each parent row
                // is written before its children's rows.
                foreach(var item in runModel.Children)
                {
                    UpgradeUpdateTestCaseRuns(testPlan, bIModel, item);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so callers get no signal that a run or part
                // of the tree was not saved.
                Logger4Net.WriteException(ex);
            }
        }
        
        /// <summary>
        /// Command handler that shows a run's report. For PDF, EXCEL2003, EXCEL2007 and any other
        /// format, it opens the file at FileName, creating it from Data when it is missing. For
        /// DATA, it loads the bytes into a table view. The busy indicator is set on entry and
        /// always cleared in the finally block, even when an exception is logged.
        /// </summary>
        private void UpgradeViewResultsFilePre(object param)
        {
            try
            {
                // The indicator is set through the dispatcher, so this handler can run off the UI
                // thread.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                });
                // A null parameter or one of another type does nothing beyond toggling the busy
                // indicator.
                if (param != null && param is Model.Upgrade.RunModel)
                {
                    var reportInfo = param as Model.Upgrade.RunModel;
                    // A null Format makes ToUpper throw. The outer catch logs this, and the
                    // finally block still clears the indicator.
                    if (reportInfo.Format.ToUpper().Equals("PDF", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // When FileName is empty or its folder does not exist, this branch does
                        // nothing and shows no alert.
                        if (!string.IsNullOrEmpty(reportInfo.FileName) && Directory.Exists(Path.GetDirectoryName(reportInfo.FileName)))
                        {
                            // An existing file is opened with the program the shell associates
                            // with its extension.
                            if (File.Exists(reportInfo.FileName))
                            {
                                System.Diagnostics.Process.Start(reportInfo.FileName);
                            }
                            else
                            {
                                // The file is rebuilt only when Data holds at least one byte.
                                // CreatePdfFile gets the first connection model, and the path in
                                // FileName is opened afterwards. Failures are logged without any
                                // alert.
                                if (reportInfo.Data != null && reportInfo.Data.Length > 0)
                                {
                                    try
                                    {
                                        reportInfo.CreatePdfFile(reportInfo.ConnectionOneModel);
                                        System.Diagnostics.Process.Start(reportInfo.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {
                                    // The alert is created on the UI thread, owned by the main
                                    // window, and its text is also written to the log at Info
                                    // level.
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                            Header = "Alert",
                                            Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                        }
                    }
                    else if (reportInfo.Format.ToUpper().Equals("DATA", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The DATA format needs no FileName. Its bytes are always written to a new
                        // file under the application's Report folder.
                        try
                        {
                            if (reportInfo.Data != null && reportInfo.Data.Length > 0)
                            {
                                DataTable dtData = new DataTable();
                                var directory = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                                // A new GUID gives each view a unique .csv name, so earlier
                                // exports are not overwritten.
                                var fileName = Path.Combine(directory, Guid.NewGuid().ToString() + ".csv");

                                // A fresh GUID name is expected not to exist yet. If it did,
                                // dtData would stay empty and the alert below would be shown.
                                if (!File.Exists(fileName))
                                {
                                    // The Report folder is created on first use.
                                    if (!Directory.Exists(directory))
                                    {
                                        Directory.CreateDirectory(directory);
                                    }
                                    try
                                    {
                                        using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                                        {
                                            fileStream.Write(reportInfo.Data, 0, reportInfo.Data.Length);
                                            fileStream.Close();
                                        }
                                        // Data is replaced by the bytes just read back from the
                                        // written file, so the table below is parsed from what is
                                        // on disk.
                                        reportInfo.Data = File.ReadAllBytes(fileName);
                                        int maxRowsCount = 0;
                                        // If the MaxRowsCount setting does not parse as an
                                        // integer, TryParse leaves maxRowsCount at 0 before it is
                                        // passed to the reader.
                                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsCount);
                                        // Any exception while writing or parsing is logged here.
                                        // dtData then stays the empty table created above, and the
                                        // user sees the alert instead of data.
                                        dtData = ByteDataHelper.ReadToDataTable(reportInfo.Data, maxRowsCount, true, false, ".csv");
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                // Only a table with at least one row is shown. A file that parses
                                // to zero rows gets the same alert as missing data.
                                if (dtData.Rows.Count > 0)
                                {
                                    ShowData(dtData, "Pre-Upgrade Data", false);
                                }
                                else
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                            Header = "Alert",
                                            Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                            else
                            {
                                // Reached when the run has no data bytes at all.
                                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters
                                    {
                                        Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                        Header = "Alert",
                                        Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow
                                    });
                                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                    else if (reportInfo.Format.ToUpper().Equals("EXCEL2003", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // EXCEL2003 follows the PDF sequence, but rebuilds the file with
                        // CreateExcelFile and the ".xls" extension.
                        if (!string.IsNullOrEmpty(reportInfo.FileName) && Directory.Exists(Path.GetDirectoryName(reportInfo.FileName)))
                        {
                            if (File.Exists(reportInfo.FileName))
                            {
                                System.Diagnostics.Process.Start(reportInfo.FileName);
                            }
                            else
                            {
                                if (reportInfo.Data != null && reportInfo.Data.Length > 0)
                                {
                                    try
                                    {
                                        // The path in FileName is opened after creation, so this
                                        // depends on CreateExcelFile writing to that path.
                                        reportInfo.CreateExcelFile(".xls");
                                        System.Diagnostics.Process.Start(reportInfo.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {

                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                            Header = "Alert",
                                            Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                        }
                    }
                    else if (reportInfo.Format.ToUpper().Equals("EXCEL2007", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // EXCEL2007 is the same as EXCEL2003, except that the file is rebuilt with
                        // the ".xlsx" extension.
                        if (!string.IsNullOrEmpty(reportInfo.FileName) && Directory.Exists(Path.GetDirectoryName(reportInfo.FileName)))
                        {
                            if (File.Exists(reportInfo.FileName))
                            {
                                System.Diagnostics.Process.Start(reportInfo.FileName);
                            }
                            else
                            {
                                if (reportInfo.Data != null && reportInfo.Data.Length > 0)
                                {
                                    try
                                    {
                                        reportInfo.CreateExcelFile(".xlsx");
                                        System.Diagnostics.Process.Start(reportInfo.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {

                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                            Header = "Alert",
                                            Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                        }
                    }
                    else
                    {
                        // Every other format value, including an empty one, is treated as HTML:
                        // the same sequence runs with CreateExcelFile and ".html".
                        if (!string.IsNullOrEmpty(reportInfo.FileName) && Directory.Exists(Path.GetDirectoryName(reportInfo.FileName)))
                        {
                            if (File.Exists(reportInfo.FileName))
                            {
                                System.Diagnostics.Process.Start(reportInfo.FileName);
                            }
                            else
                            {
                                if (reportInfo.Data != null && reportInfo.Data.Length > 0)
                                {
                                    try
                                    {
                                        reportInfo.CreateExcelFile(".html");
                                        System.Diagnostics.Process.Start(reportInfo.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {

                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                            Header = "Alert",
                                            Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the type check, the Format test and the file-system
                // checks. Failures inside the nested try blocks have already been logged there.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on every path, including early returns from the type check and logged
                // exceptions, so the indicator never stays on.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
            }
        }
    }
}
