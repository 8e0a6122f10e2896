/*
 * Compares prompt data stored as serialized DataSets and shows the outcome in modal Telerik
 * windows. The command handler reads a comparison row, picks a branch from its Comparison_Result
 * text, and deserializes the benchmark data, the result data or both. When both are present, it
 * builds one RunSettings entry per benchmark column and passes them to DiffCompareTables. The two
 * SetDataSource overloads fill the bindable table, count and visibility properties that a
 * differences view binds to. A separate attached property pushes a Workbook into a RadSpreadsheet
 * from binding.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Selvivik.Entities;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Common.Command;
using Telerik.Windows.Controls;
using System.Windows;
using Selvivik.CommonControls.Views;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Selvivik.Common;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using Telerik.Windows.Controls.Spreadsheet;
using Telerik.Windows.Documents.Spreadsheet.Formatting;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Controls.ChartView;
using Color = System.Windows.Media.Color;
using Console = System.Console;
using System.Windows.Markup;
using System.Web;
using System.Resources;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// View model behind the differences dialogs: its command opens them from a comparison row, and
    /// its SetDataSource overloads feed the bindable properties shown inside them.
    /// </summary>
    public class DataDifferencesViewModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Backing field for the command; it stays null until the property is first read.
        /// </summary>
        private DelegateCommand<object> _ViewPromptDataDifferenceCommand;
        private CompareResults _PromptData_CompareResults;

        /// <summary>
        /// The command is created on the first get and the same instance is returned afterwards, so
        /// bindings that read it repeatedly share one command.
        /// </summary>
        public DelegateCommand<object> ViewPromptDataDifferenceCommand
        {
            get
            {
                if (_ViewPromptDataDifferenceCommand == null)
                {
                    _ViewPromptDataDifferenceCommand = new DelegateCommand<object>(ViewPromptDataDifference);
                }
                return _ViewPromptDataDifferenceCommand;
            }
        }

        /// <summary>
        /// Holds the last comparison produced by the handler; every set raises change notification,
        /// even when the value is unchanged.
        /// </summary>
        public CompareResults PromptData_CompareResults
        {
            get => _PromptData_CompareResults;
            set
            {
                _PromptData_CompareResults = value;
                OnPropertyChanged(() => PromptData_CompareResults);
            }
        }
        /// <summary>
        /// Parses an XML string into a new DataSet through an XmlTextReader whose XmlResolver is
        /// null, so no resolver is available to fetch external resources while reading. Parse
        /// errors from ReadXml propagate to the caller.
        /// </summary>
        public DataSet ConvertXMLToDataSet(string xmlData)
        {

            StringReader theReader = null;
            XmlTextReader reader = null;

            DataSet dataSet = new DataSet();
            theReader = new StringReader(xmlData);
            reader = new XmlTextReader(theReader);
            reader.XmlResolver = null;
            dataSet.ReadXml(reader);
            if (reader != null)
                reader.Close();
            return dataSet;
        }

        /// <summary>
        /// Handles the command for one comparison row. The text checks run in order: any
        /// Comparison_Result containing "Differences" takes the compare branch, even if it also
        /// contains the other phrase. Text containing the benchmark-only phrase shows benchmark
        /// data, and any other text shows result data. A param that is not a DataRow makes row
        /// null, and the indexer's exception reaches the outer catch and is logged.
        /// </summary>
        private void ViewPromptDataDifference(object param)
        {
            try {
                if (param != null)
                {
                    var Window = new RadWindow();
                    var row = param as DataRow;

                    // ToString on the cell means a DBNull value becomes an empty string, which
                    // matches neither phrase and falls through to the result-data branch.
                    if (row["Comparison_Result"].ToString().Contains("Differences"))
                    {
                        DataSet ds_BM = new DataSet();
                        DataSet ds_RS = new DataSet();

                        {
                            // Both payloads are read as text before any parsing, so a missing
                            // column throws here and is only logged by the outer catch.
                            var Prompt_BM_Data = row["Prompt_BM_Data"].ToString();
                            var Prompt_RS_Data = row["Prompt_RS_Data"].ToString();


                            try
                            {
                                // A failed deserialization shows an alert on the UI dispatcher and
                                // returns, so no comparison is attempted with partial data.
                                ds_BM = XmlHelper.Deserialize<DataSet>(Prompt_BM_Data);
                            }
                            catch
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV359").ToString() },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                    // The log entry reuses the message code shown in the alert,
                                    // keeping the dialog text and the log text identical.
                                    Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV359").ToString());
                                });
                                return;
                            }

                            try
                            {
                                // The result payload uses its own message code, so the user can
                                // tell which side failed to parse.
                                ds_RS = XmlHelper.Deserialize<DataSet>(Prompt_RS_Data);
                            }
                            catch
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV360").ToString() },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                    Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV360").ToString());
                                });
                                return;

                            }

                            // Only the benchmark table's schema is checked. It must have at least
                            // one column, because the column settings below are built from it
                            // alone.
                            if (ds_BM.Tables[0] == null || ds_BM.Tables[0].Columns.Count == 0)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV359").ToString() },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                    Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV359").ToString());
                                });

                                return;
                            }

                            // The report object does the actual table comparison; this method only
                            // prepares the per-column settings it needs.
                            FilterDataTable_Report dts_differences = new FilterDataTable_Report();
                            RunSettingsCollection SourcePrompts = new RunSettingsCollection();
                            // Running id assigned to each column setting, starting at 0 in column
                            // order.
                            var ids = 0;
                            var isIntegerValue = false;
                            foreach (DataColumn columnName in ds_BM.Tables[0].Columns)
                            {
                                // Resets the flag for each column so a previous column's value
                                // cannot carry over.
                                isIntegerValue = false;
                                // The flag is decided from the first benchmark row only. If the
                                // table has no rows, every column keeps the flag false.
                                if (ds_BM.Tables[0].Rows.Count > 0)
                                {
                                    // Literal zero text counts as numeric here, because the
                                    // numeric test below cannot tell a parsed zero from
                                    // unparseable text. For example, "0" sets the flag, while
                                    // "0.00" does not.
                                    if (ds_BM.Tables[0].Rows[0][columnName.ColumnName].ToString().Trim() == "0"
                                        || ds_BM.Tables[0].Rows[0][columnName.ColumnName].ToString().Trim() == "0.0")
                                    {
                                        isIntegerValue = true;
                                    }

                                    // Any value that parses to a non-zero double sets the flag.
                                    // For example, "12.5" parses to 12.5 and sets it, while "abc"
                                    // gives 0 from GetDoubleValue and leaves it false.
                                    if (GetDoubleValue(ds_BM.Tables[0].Rows[0][columnName.ColumnName]) != 0 && GetDoubleValue(ds_BM.Tables[0].Rows[0][columnName.ColumnName]) != 0.0)
                                    {
                                        isIntegerValue = true;
                                    }

                                }

                                var prompt = new RunSettings();
                                prompt.Id = ids;
                                prompt.Is_Integer = isIntegerValue;
                                prompt.Column_Name = columnName.ColumnName.ToString();
                                // Every column gets a Var_Percentage of 0, so all columns are
                                // handed to the comparer with the same zero setting.
                                prompt.Var_Percentage = 0;
                                SourcePrompts.Add(prompt);
                                ids = ids + 1;
                            }
                            // Compares benchmark against result using the column settings.
                            // Assigning the property raises change notification before the dialog
                            // opens.
                            PromptData_CompareResults = dts_differences.DiffCompareTables(ds_BM.Tables[0], ds_RS.Tables[0], SourcePrompts);                            
                            if (PromptData_CompareResults != null)
                            {
                                // The dialog opens only when a result exists and its dtDifferences
                                // table is not null. Otherwise the method ends without any
                                // message.
                                if (PromptData_CompareResults.dtDifferences != null)
                                {
                                    // Called directly rather than through the dispatcher as the
                                    // other branches do, with colorCode true so the view starts in
                                    // the differences layout.
                                    ShowPromptsDifferencesData(PromptData_CompareResults, true);

                                }
                            }
                        }


                    }
                    else if (row["Comparison_Result"].ToString().Contains("Records that exist in Benchmark and not in Result"))
                    {

                        // Benchmark-only branch: only the benchmark payload is parsed and
                        // displayed, and the result payload is never read.
                        DataSet ds_BM = new DataSet();
                        var Prompt_BM_Data = row["Prompt_BM_Data"].ToString();
                        try
                        {
                            ds_BM = XmlHelper.Deserialize<DataSet>(Prompt_BM_Data);

                        }
                        catch
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV359").ToString() },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                }); ;
                                Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV359").ToString());
                            });

                            return;
                        }
                        // A parsed benchmark table with rows is shown as plain data. An empty one
                        // produces an alert with a different message code than a parse failure.
                        if (ds_BM.Tables[0].Rows.Count > 0)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                // ShowPromptsData blocks on ShowDialog, so this dispatched action
                                // does not finish until the user closes the window.
                                ShowPromptsData(ds_BM.Tables[0], "Prompt Benchmark Data");
                            });

                        }
                        else
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                            });
                        }
                    }
                    else
                    {

                        // Fallback branch for every other Comparison_Result text. It mirrors the
                        // benchmark-only branch but uses the result payload and the result message
                        // codes.
                        DataSet ds_RS = new DataSet();
                        var Prompt_RS_Data = row["Prompt_RS_Data"].ToString();
                        try
                        {
                            ds_RS = XmlHelper.Deserialize<DataSet>(Prompt_RS_Data);
                        }
                        catch
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV360").ToString() },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV360").ToString());

                            });
                            return;
                        }
                        // Same empty-table rule as the benchmark-only branch, sharing its
                        // empty-data message code.
                        if (ds_RS.Tables[0].Rows.Count > 0)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                ShowPromptsData(ds_RS.Tables[0], "Prompt Result Data");
                            });

                        }
                        else
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                }); 
                                Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                            });
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception not handled inside a branch is logged here and not shown to the
                // user, so failures such as a missing column or an absent Tables[0] appear only in
                // the log.
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Gets double value
        /// </summary>
        /// <param name="val">Value in object</param>
        public double GetDoubleValue(Object val)
        {
            // Defaults to 0, and double.TryParse also writes 0 on failure, so null and unparseable
            // values both return 0. For example, "3.25" gives 3.25 and "n/a" gives 0. No format
            // provider is passed, so parsing follows the current culture's decimal separator.
            double i = 0;

            if (val != null)
            {
                double.TryParse(val.ToString(), out i);
            }

            return i;
        }


        /// <summary>
        /// Builds an 800 by 600 resizable modal window, centered on the main window, that hosts a
        /// DataDifferencesView with fixed "Only in Benchmark" and "Only in Result" labels and binds
        /// the single table to it. ShowDialog blocks the caller until the window closes.
        /// </summary>
        private static void ShowPromptsData(DataTable diff_table, string header, bool colorCode = false)
        {
            RadWindow mWindow = new RadWindow();
            mWindow.Header = header;
            mWindow.Height = 600;
            mWindow.Width = 800;
            mWindow.Owner = Application.Current.MainWindow;
            mWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mWindow.ResizeMode = ResizeMode.CanResize;
            DataDifferencesView view = new DataDifferencesView("Only in Benchmark", "Only in Result");
            view.HorizontalAlignment = HorizontalAlignment.Stretch;
            view.VerticalAlignment = VerticalAlignment.Stretch;
            // Bindings are set before the view becomes the window content, so the data is in place
            // when the dialog first shows.
            view.SetDataBindings(diff_table, colorCode);
            mWindow.Content = view;
            mWindow.ShowDialog();
        }

        /// <summary>
        /// Same modal pattern as ShowPromptsData but with a smaller 530 by 400 window. It binds the
        /// whole comparison result and passes its ComparedRows as the third argument.
        /// </summary>
        private static void ShowPromptsDifferencesData(CompareResults result, bool colorCode = false)
        {
            RadWindow mWindow = new RadWindow();
            mWindow.Header = "Prompt Data Differences";
            mWindow.Height = 400;
            mWindow.Width = 530;
            mWindow.Owner = Application.Current.MainWindow;
            mWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mWindow.ResizeMode = ResizeMode.CanResize;
            DataDifferencesView view = new DataDifferencesView("Only in Benchmark", "Only in Result");
            view.HorizontalAlignment = HorizontalAlignment.Stretch;
            view.VerticalAlignment = VerticalAlignment.Stretch;
            view.SetDataBindings(result, colorCode, result.ComparedRows);
            mWindow.Content = view;
            mWindow.ShowDialog();
        }

        /// <summary>
        /// Table for the single-table layout; SetDataSource(DataTable, bool) is where it is
        /// assigned.
        /// </summary>
        private DataTable _DifferencesResult;
        public DataTable DifferencesResult
        {
            get => _DifferencesResult;
            set
            {
                _DifferencesResult = value;
                OnPropertyChanged(() => DifferencesResult);
            }
        }
        /// <summary>
        /// Starts as an empty string rather than null so bindings show blank text. Neither
        /// SetDataSource overload assigns it.
        /// </summary>
        private string _DifferencesResultText = string.Empty;

        public string DifferencesResultText
        {
            get => _DifferencesResultText;
            set
            {
                _DifferencesResultText = value;
                OnPropertyChanged(() => DifferencesResultText);
            }
        }

        /// <summary>
        /// Unmatched rows from a comparison, set only by the CompareResults overload of
        /// SetDataSource.
        /// </summary>
        private DataTable _UnMatchedResult;
        public DataTable UnMatchedResult
        {
            get => _UnMatchedResult;
            set
            {
                _UnMatchedResult = value;
                OnPropertyChanged(() => UnMatchedResult);
            }
        }

        /// <summary>
        /// Matched rows from a comparison, set only by the CompareResults overload of
        /// SetDataSource.
        /// </summary>
        private DataTable _MatchedResult;
        public DataTable MatchedResult
        {
            get => _MatchedResult;
            set
            {
                _MatchedResult = value;
                OnPropertyChanged(() => MatchedResult);
            }
        }

        /// <summary>
        /// The count source depends on the overload: the single-table overload uses the table's row
        /// count, and the comparison overload uses the count passed in by the caller.
        /// </summary>
        private int _totalRecords;

        public int TotalRecords
        {
            get => _totalRecords;
            set
            {
                _totalRecords = value;
                OnPropertyChanged(() => TotalRecords);
            }
        }

        /// <summary>
        /// Summary line built from Matched at the end of the comparison overload.
        /// </summary>
        private string _matchedContentText = string.Empty;

        public string MatchedContentText
        {
            get => _matchedContentText;
            set
            {
                _matchedContentText = value;
                OnPropertyChanged(() => MatchedContentText);
            }
        }

        private string _matchedHeaderText = string.Empty;

        public string MatchedHeaderText
        {
            get => _matchedHeaderText;
            set
            {
                _matchedHeaderText = value;
                OnPropertyChanged(() => MatchedHeaderText);
            }
        }
        private string _UnmatchedHeaderText = string.Empty;
        public string UnmatchedHeaderText
        {
            get => _UnmatchedHeaderText;
            set
            {
                _UnmatchedHeaderText = value;
                OnPropertyChanged(() => UnmatchedHeaderText);
            }
        }

        /// <summary>
        /// Reset to 0 on every call of the comparison overload before it is recounted.
        /// </summary>
        private int _matched;

        public int Matched
        {
            get => _matched;
            set
            {
                _matched = value;
                OnPropertyChanged(() => Matched);
            }
        }

        private int _unMatched;

        public int UnMatched
        {
            get => _unMatched;
            set
            {
                _unMatched = value;
                OnPropertyChanged(() => UnMatched);
            }
        }

        /// <summary>
        /// Fixed column name that the view can bind to; there is no setter, so it never changes at
        /// runtime.
        /// </summary>
        private string _ColumnsToHide = "Comparison_Result";

        public string ColumnsToHide => _ColumnsToHide;

        /// <summary>
        /// Defaults put the view in the plain-data layout until a SetDataSource call switches it.
        /// </summary>
        private Visibility _differencesVisibility = Visibility.Collapsed;

        public Visibility DifferencesVisibility
        {
            get => _differencesVisibility;
            set
            {
                _differencesVisibility = value;
                OnPropertyChanged(() => DifferencesVisibility);
            }
        }

        private Visibility _dataVisibility = Visibility.Visible;

        public Visibility DataVisibility
        {
            get => _dataVisibility;
            set
            {
                _dataVisibility = value;
                OnPropertyChanged(() => DataVisibility);
            }
        }

        /// <summary>
        /// Single-table overload: it stores the table and uses colorCode to pick exactly one
        /// visible layout, setting the other to Collapsed. TotalRecords changes only for a non-null
        /// table with rows, so a null or empty table leaves the previous count. For example, after
        /// a 5-row table, binding an empty table still shows 5.
        /// </summary>
        public void SetDataSource(DataTable dataTable, bool colorCode)
        {
            DifferencesResult = dataTable;
            if (colorCode == true)
            {
                DifferencesVisibility = Visibility.Visible;
                DataVisibility = Visibility.Collapsed;
            }
            else
            {
                DifferencesVisibility = Visibility.Collapsed;
                DataVisibility = Visibility.Visible;
            }

            if (DifferencesResult != null)
            {
                if (DifferencesResult.Rows.Count > 0)
                {
                    TotalRecords = DifferencesResult.Rows.Count;
                }
            }
        }

        /// <summary>
        /// Comparison overload: Result must not be null, since its tables are read immediately.
        /// TotalRecords comes from totalcount rather than from either table.
        /// </summary>
        public void SetDataSource(CompareResults Result, bool colorCode, int totalcount)
        {
            MatchedResult = Result.dtMatched;
            UnMatchedResult = Result.dtUnMatched;
            TotalRecords = totalcount;
            if (colorCode == true)
            {
                DifferencesVisibility = Visibility.Visible;
                DataVisibility = Visibility.Collapsed;
            }
            else
            {
                DifferencesVisibility = Visibility.Collapsed;
                DataVisibility = Visibility.Visible;
            }

            // Counts are reset before the checks so that a null or empty table reports 0 instead
            // of a stale count.
            UnMatched = 0;
            Matched = 0;
            if (UnMatchedResult != null)
            {
                if (UnMatchedResult.Rows.Count > 0)
                {
                    UnMatched = UnMatchedResult.Rows.Count;
                }
            }
            if (MatchedResult != null)
            {
                if (MatchedResult.Rows.Count > 0)
                {
                    Matched = MatchedResult.Rows.Count;
                }
            }
            // For example, a matched table of 3 rows yields "Number of records matched : 3". The
            // headers are fixed strings and are rewritten on every call.
            MatchedContentText = "Number of records matched : " + Matched.ToString();
            MatchedHeaderText = "Matched";
            UnmatchedHeaderText = "UnMatched";

        }
    }
    /// <summary>
    /// Attached property that lets XAML bind a Workbook onto a RadSpreadsheet.
    /// </summary>
    public static class SpreadsheetAttachedProperties
    {
        /// <summary>
        /// Registered with a null default and a change callback; the callback is the only place the
        /// value reaches the spreadsheet control.
        /// </summary>
        public static readonly DependencyProperty WorkbookProperty =
      DependencyProperty.RegisterAttached("Workbook", typeof(Workbook), typeof(SpreadsheetAttachedProperties),
       new PropertyMetadata(null, OnWorkbookChanged));

        public static Workbook GetWorkbook(DependencyObject obj)
        {
            return (Workbook)obj.GetValue(WorkbookProperty);
        }

        public static void SetWorkbook(DependencyObject obj, Workbook value)
        {
            obj.SetValue(WorkbookProperty, value);
        }

        /// <summary>
        /// Only RadSpreadsheet targets are updated. On any other element the value is stored but
        /// has no effect, and a null new value is passed through as a null Workbook.
        /// </summary>
        private static void OnWorkbookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadSpreadsheet spreadsheet = d as RadSpreadsheet;
            if (spreadsheet != null)
            {
                spreadsheet.Workbook = (Workbook)e.NewValue;
            }
        }
    }
}
