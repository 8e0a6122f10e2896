/*
 * Shows a report run's benchmark data beside its result data, and opens Tableau filter viewers
 * over a run's target data. Both diff actions take the same path. They raise a busy indicator and
 * build two file names under AppDirectory\Report from the cleaned report path and the benchmark
 * end time. They put placeholder text in place of missing byte arrays and write both files through
 * CreateXmlFile. Then they either start WinMerge on the two files or show an in-app DiffViewer
 * over the raw bytes. The two filter commands copy the run's model with Model.Clone(), lay the
 * target filter data over the copy and pass it to DisplayTableauFilters, which shows a
 * TableauFiltersWindow and writes accepted changes back to the model it was given.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;
using DiffPlex.Wpf.Controls;
using System.Text;
using Selvivik.Common.Configuration;
using Selvivik.Data;
using System.Windows.Controls;
using System;
using System.Diagnostics;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Common;
using System.Linq;
using Selvivik.Entities;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Compares the log query benchmark bytes with the log query result bytes of a
        /// ReportRunModel. A null param returns at once. A param of any other type throws an
        /// InvalidCastException at the cast, which the catch block logs.
        /// </summary>
        private void ReportViewLogQueryDifferencesAction(object param)
        {
            try
            {
                // The indicator goes up before the null check, and the finally block lowers it on
                // every exit, including the early returns.
                ApplicationDispatcher.Instance.Dispatch(new Action(
                    () =>
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    }));

                if (param == null)
                {
                    return;
                }
                var dataObject = (ReportRunModel)param;
                var path = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                // Each character in the set space, backslash, slash, colon and both quote marks
                // becomes "_". "//" is replaced before "/", so "a//b" gives "a_b" rather than
                // "a__b", and "Sales/Q1 Overview" gives "Sales_Q1_Overview". The 18-digit
                // timestamp follows with no separator. Path.Combine gets a single argument here,
                // so the backslash before the prefix is the only separator.
                var benchmarkFilePath = Path.Combine(path + @"\LogQuery_BM_" + dataObject.Model.ReportPath.Replace(" ", "_").Replace("\\", "_").Replace(@"//", "_").Replace("/", "_").Replace(":", "_").Replace("'", "_").Replace("\"", "_") + TreeModelData.Instance.ParseRequestDate(Convert.ToString(dataObject.Model.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));
                // The name differs from the benchmark name only in its RS prefix, because both
                // take BenchmarkEndTime as the timestamp.
                var targetFilePath = Path.Combine(path + @"\LogQuery_RS_" + dataObject.Model.ReportPath.Replace(" ", "_").Replace("\\", "_").Replace(@"//", "_").Replace("/", "_").Replace(":", "_").Replace("'", "_").Replace("\"", "_") + TreeModelData.Instance.ParseRequestDate(Convert.ToString(dataObject.Model.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));
                // The placeholder is stored on the model itself, so it stays there after this
                // call, and both the file and the in-app viewer show the message instead of
                // failing on null.
                if (dataObject.Model.LogQuery_benchmarkData == null)
                {
                    dataObject.Model.LogQuery_benchmarkData = Encoding.UTF8.GetBytes("Benchmark data missing.");
                }

                if (dataObject.LogQuery_TargetData == null)
                {
                    dataObject.LogQuery_TargetData = Encoding.UTF8.GetBytes("Result data missing.");
                }

                // The path goes in by ref, so the File.Exists checks and the WinMerge arguments
                // use whatever value CreateXmlFile leaves in it.
                dataObject.CreateXmlFile(dataObject.Model.LogQuery_benchmarkData, ref benchmarkFilePath);
                dataObject.CreateXmlFile(dataObject.LogQuery_TargetData, ref targetFilePath);

                // If either file is absent after the write, an alert owned by the main window is
                // shown and nothing is compared.
                if (!File.Exists(benchmarkFilePath))
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ("Benchmark data missing.").ToString() },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                    return;
                }
                if (!File.Exists(targetFilePath))
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ("Result data missing.").ToString() },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                    return;
                }
                bool useWinMerge = false;
                // TryParse leaves useWinMerge false when the setting does not parse as a boolean,
                // so any value but a true string picks the built-in viewer.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseWinMerge"].ToString(), out useWinMerge);
                if (useWinMerge)
                {
                    var winMergePath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "WinMerge", "WinMergeU.exe");
                    // When WinMergeU.exe is not found under ExecutingDirectory, this branch shows
                    // nothing and the method goes on to the finally block.
                    if (File.Exists(winMergePath))
                    {
                        // The paths are quoted so a space in AppDirectory keeps each one a
                        // single argument.
                        var args = string.Format("/maximize \"{0}\" \"{1}\"", benchmarkFilePath, targetFilePath);
                        ProcessStartInfo psi = new ProcessStartInfo(winMergePath, args)
                        {
                            UseShellExecute = true
                        };
                        // Process.Start does not wait for WinMerge, so the busy indicator is
                        // lowered right after the launch.
                        Process.Start(psi);
                    }
                }
                else
                {
                    // The built-in viewer reads the in-memory byte arrays, not the files written
                    // above, so it shows the same content even if CreateXmlFile changed the files'
                    // form.
                    RadWindow radWindow = new RadWindow();
                    var viewer = new DiffViewer();
                    var sb = new StringBuilder();
                    var writer = new StringWriter(sb);
                    // Encoding.Default decodes here, while the placeholders were encoded as UTF-8.
                    // The placeholder text is ASCII, so it decodes the same under either.
                    var oldText = Encoding.Default.GetString(dataObject.Model.LogQuery_benchmarkData);
                    var newText = Encoding.Default.GetString(dataObject.LogQuery_TargetData);
                    viewer.OldText = oldText;
                    viewer.NewText = newText;
                    viewer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f3f3f4"));
                    radWindow.Content = viewer;
                    radWindow.Height = 650;
                    radWindow.Width = 1000;
                    radWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
                    radWindow.Header = "XML Differences";
                    radWindow.Owner = System.Windows.Application.Current.MainWindow;
                    radWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // ShowDialog blocks until the window closes, so the finally block lowers the
                    // busy indicator only after the user dismisses the diff.
                    radWindow.ShowDialog();
                }
            }
            catch (Exception exp)
            {
                // The full exception is written first and then its message at Error level; the
                // user gets no alert for a failure.
                Logger4Net.WriteException(exp);
                Logger4Net.Write(LogLevel.Error, exp.Message);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(new Action(
                     () =>
                     {
                         Is_BusyModel.SetBusyIndicator(false);
                     }));
            }
        }

        /// <summary>
        /// Same flow as the log query comparison but over the report XML byte arrays, with files
        /// named ReportXML_BM_ and ReportXML_RS_.
        /// </summary>
        private void ReportViewReportXMLDifferencesAction(object param)
        {
            try
            {
                ApplicationDispatcher.Instance.Dispatch(new Action(
                    () =>
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    }));

                if (param == null)
                {
                    return;
                }
                var dataObject = (ReportRunModel)param;
                var path = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                // Both report XML names also take BenchmarkEndTime, so only the prefix tells the
                // benchmark file from the result file.
                var benchmarkReportXMLPath = Path.Combine(path + @"\ReportXML_BM_" + dataObject.Model.ReportPath.Replace(" ", "_").Replace("\\", "_").Replace(@"//", "_").Replace("/", "_").Replace(":", "_").Replace("'", "_").Replace("\"", "_") + TreeModelData.Instance.ParseRequestDate(Convert.ToString(dataObject.Model.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));
                var targetViewPropertiesXMLPath = Path.Combine(path + @"\ReportXML_RS_" + dataObject.Model.ReportPath.Replace(" ", "_").Replace("\\", "_").Replace(@"//", "_").Replace("/", "_").Replace(":", "_").Replace("'", "_").Replace("\"", "_") + TreeModelData.Instance.ParseRequestDate(Convert.ToString(dataObject.Model.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));
                // As with the log query data, a missing array is replaced on the objects
                // themselves by readable placeholder bytes.
                if (dataObject.Model.ReportXML_benchmarkData == null)
                {
                    dataObject.Model.ReportXML_benchmarkData = Encoding.UTF8.GetBytes("Benchmark data missing.");
                }

                if (dataObject.ReportXML_TargetData == null)
                {
                    dataObject.ReportXML_TargetData = Encoding.UTF8.GetBytes("Result data missing.");
                }

                // CreateXmlFile may change the paths through ref, and the existence checks below
                // run on those returned values.
                dataObject.CreateXmlFile(dataObject.Model.ReportXML_benchmarkData, ref benchmarkReportXMLPath);
                dataObject.CreateXmlFile(dataObject.ReportXML_TargetData, ref targetViewPropertiesXMLPath);

                if (!File.Exists(benchmarkReportXMLPath))
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ("Benchmark data missing.").ToString() },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                    return;
                }
                if (!File.Exists(targetViewPropertiesXMLPath))
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ("Result data missing.").ToString() },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                    return;
                }
                bool useWinMerge = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseWinMerge"].ToString(), out useWinMerge);
                if (useWinMerge)
                {
                    var winMergePath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "WinMerge", "WinMergeU.exe");
                    if (File.Exists(winMergePath))
                    {
                        var args = string.Format("/maximize \"{0}\" \"{1}\"", benchmarkReportXMLPath, targetViewPropertiesXMLPath);
                        ProcessStartInfo psi = new ProcessStartInfo(winMergePath, args)
                        {
                            UseShellExecute = true
                        };
                        Process.Start(psi);
                    }
                }
                else
                {
                    RadWindow radWindow = new RadWindow();
                    var viewer = new DiffViewer();
                    var sb = new StringBuilder();
                    var writer = new StringWriter(sb);
                    var oldText = Encoding.Default.GetString(dataObject.Model.ReportXML_benchmarkData);
                    var newText = Encoding.Default.GetString(dataObject.ReportXML_TargetData);
                    viewer.OldText = oldText;
                    viewer.NewText = newText;
                    viewer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f3f3f4"));
                    radWindow.Content = viewer;
                    radWindow.Height = 650;
                    radWindow.Width = 1000;
                    radWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
                    radWindow.Header = "XML Differences";
                    radWindow.Owner = System.Windows.Application.Current.MainWindow;
                    radWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    radWindow.ShowDialog();
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
                Logger4Net.Write(LogLevel.Error, exp.Message);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(new Action(
                     () =>
                     {
                         Is_BusyModel.SetBusyIndicator(false);
                     }));
            }
        }

        public DelegateCommand FilterDifferencesCommand
        {
            get
            {
                // The command is created on the first get, and later gets return the same
                // instance.
                if (_filterDifferencesCommand == null)
                {
                    _filterDifferencesCommand = new DelegateCommand(ViewFilterDifferences);
                }
                return _filterDifferencesCommand;
            }
        }

        /// <summary>
        /// Shows the run's applied filters as a read-only view. A parameter that is not a
        /// ReportRunModel is ignored. The copy gets the target filters, marks and parameters, and
        /// isDefaultFilter stays false, so DisplayTableauFilters reads FiltersData.
        /// </summary>
        private void ViewFilterDifferences(object obj)
        {
            try
            {
                if (obj is ReportRunModel)
                {
                    ReportRunModel runModel = ((ReportRunModel)obj);
                    var temp = runModel.Model.Clone();
                    temp.FiltersData = runModel.TargetFiltersData;
                    temp.MarksData = runModel.TargetMarksData;
                    temp.ParametersCollection = runModel.TargetParametersCollection;
                    DisplayTableauFilters(temp, false, true);
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        public DelegateCommand ViewDefaultFilterDifferencesCommand
        {
            get
            {
                if (_viewDefaultFilterDifferencesCommand == null)
                {
                    _viewDefaultFilterDifferencesCommand = new DelegateCommand(ViewDefaultFilterDifferencesAction);
                }
                return _viewDefaultFilterDifferencesCommand;
            }
        }

        /// <summary>
        /// Like ViewFilterDifferences, but it also lays the run's Properties and
        /// TargetDefaultFiltersData over the copy. It passes isDefaultFilter as true, so
        /// DisplayTableauFilters reads DefaultFiltersData instead of FiltersData.
        /// </summary>
        private void ViewDefaultFilterDifferencesAction(object obj)
        {
            try
            {
                if (obj is ReportRunModel)
                {
                    ReportRunModel runModel = ((ReportRunModel)obj);
                    var temp = runModel.Model.Clone();
                    temp.FiltersData = runModel.TargetFiltersData;
                    temp.MarksData = runModel.TargetMarksData;
                    temp.Properties = runModel.Properties;
                    temp.DefaultFiltersData = runModel.TargetDefaultFiltersData;
                    temp.ParametersCollection = runModel.TargetParametersCollection;
                    DisplayTableauFilters(temp, false, true, true);
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// Deserializes one of the model's two filter byte arrays, sets worksheet selection from
        /// the current test plan's settings and shows a TableauFiltersWindow. Only a dialog result
        /// of true writes worksheets and filters back to _model. Both callers in this file pass
        /// updateSubItems as false.
        /// </summary>
        private void DisplayTableauFilters(ReportModel _model, bool updateSubItems = false, bool readOnly = false, bool isDefaultFilter = false)
        {
            try
            {
                ObservableCollection<TableauFilter> filters = new ObservableCollection<TableauFilter>();
                if (isDefaultFilter)
                {
                    // Default filters are always shown read-only, whatever the caller passed.
                    readOnly = true;
                    if (_model.DefaultFiltersData != null && _model.DefaultFiltersData.Length > 0)
                    {
                        var stringFilters = System.Text.Encoding.UTF8.GetString(_model.DefaultFiltersData);
                        // FilterValueConverter takes part in reading filter values; the serialize
                        // call further down passes no converter.
                        filters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(stringFilters, new JsonConverter[] { new FilterValueConverter() });
                    }
                }
                else
                {
                    if (_model.FiltersData != null && _model.FiltersData.Length > 0)
                    {
                        var stringFilters = System.Text.Encoding.UTF8.GetString(_model.FiltersData);
                        filters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(stringFilters, new JsonConverter[] { new FilterValueConverter() });
                    }
                }
                // A JSON "null" payload deserializes to null, and empty or missing bytes leave the
                // initial empty collection, so the window always gets a collection.
                if (filters == null)
                {
                    filters = new ObservableCollection<TableauFilter>();
                }
                if (readOnly)
                {
                    // In read-only mode every filter and each of its values is marked selected, so
                    // the viewer shows all of them.
                    filters.ToList().ForEach(f => { 
                        f.Selected = true;
                        f.FilterValues.ToList().ForEach(v => {
                            v.Selected = true;
                        });
                    });
                }
                string url = _model.ReportPath;

                // Tableau_Cloud_Coin models get a trailing slash on the URL passed to the window.
                if (_model.ModelType == BIModelType.Tableau_Cloud_Coin)
                    url += "/";

                // LoadWorksheetList runs first because the selection step below reads
                // _model.Properties.WorksheetsList.
                _model.LoadWorksheetList();

                ReportSettings settings = new ReportSettings();

                settings.LoadSettings(CurrentTestPlan.Settings);

                if (_model.Properties.WorksheetsList.Count() > 0)
                {
                    // All worksheets are cleared first. With GlobalFilters on, only index 0 is
                    // then selected; otherwise all are. With three worksheets, GlobalFilters gives
                    // [true, false, false].
                    _model.Properties.WorksheetsList.ToList().ForEach(w => w.Selected = false);
                    if (settings.GlobalFilters)
                        _model.Properties.WorksheetsList[0].Selected = true;
                    else
                        _model.Properties.WorksheetsList.ToList().ForEach(w => w.Selected = true);
                }
                var biModel = GetBiModelForCapture(_model);
                bool isReadOnly = false;
                // The flag for the constructor is also true for PDF format, while the IsReadOnly
                // property set in the initializer takes readOnly alone.
                if (_model.SelectedFormat.Equals("PDF", StringComparison.InvariantCultureIgnoreCase) || readOnly || isDefaultFilter)
                {
                    isReadOnly = true;
                }
                TableauFiltersWindow tfw = new TableauFiltersWindow(filters, biModel, url, _model.Properties.WorksheetsList, isReadOnly, isDefaultFilter) { IsReadOnly = readOnly };
                if (isDefaultFilter)
                {
                    tfw.Header = "Tableau Default Filters Viewer";
                }
                else
                {
                    tfw.Header = "Tableau Applied Filters Viewer";
                }                
                tfw.ShowDialog();
                // DialogResult is a nullable bool, so a window closed without a result counts the
                // same as a cancel.
                if (tfw.DialogResult != null && tfw.DialogResult == true)
                {
                    _model.IsDirty = true;
                    // Accepting the dialog marks the model dirty and replaces the worksheet list
                    // even when the filters collection comes back null.
                    _model.Properties.WorksheetsList = tfw.GetWorksheetsCollection();
                    var resultFilters = tfw.GetFiltersCollection();
                    if (resultFilters != null)
                    {
                        _model.FiltersData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(resultFilters));
                        var tvm = (FilterControlViewModel)tfw.DataContext;
                        // Child sheet models get only the filters left selected, and only for a
                        // Tableau_Cloud_Coin parent with children when updateSubItems is true.
                        if (updateSubItems && _model.HasChildren && _model.ModelType == BIModelType.Tableau_Cloud_Coin)
                        {
                            var selected = resultFilters.Where(f => f.Selected).ToList();
                            foreach (var child in _model.SheetModelCollection)
                            {
                                child.FiltersData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(selected));
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// Builds a copy of the model's BIModel whose tableau_content_url is taken from ReportPath.
        /// The URL is trimmed only for Tableau_Home models.
        /// </summary>
        private BIModel GetBiModelForCapture(ReportModel _model)
        {
            // Clone runs outside the try, so a failure there reaches the caller, whose own catch
            // logs it.
            BIModel clonedModel = (BIModel)_model.BIModel.Clone();
            try
            {
                // Every type other than Tableau_Home keeps ReportPath unchanged as the content
                // URL.
                clonedModel.tableau_content_url = _model.ReportPath;
                if (_model.ModelType == BIModelType.Tableau_Home)
                {
                    // For Tableau_Home the last path segment is dropped first. For example,
                    // "site/sheets/a/b/c/d" becomes "site/sheets/a/b/c".
                    clonedModel.tableau_content_url = _model.ReportPath.Substring(0, _model.ReportPath.LastIndexOf('/'));
                    // The 8 skips the length of "/sheets/". In the example "/sheets/" starts at 4,
                    // so index is 12 and sheetPath is "a/b/c".
                    int index = clonedModel.tableau_content_url.IndexOf("/sheets/") + 8;
                    var sheetPath = clonedModel.tableau_content_url.Substring(index, clonedModel.tableau_content_url.Length - index);
                    // A sheet path of three segments loses one more, so the example becomes
                    // "site/sheets/a/b". A two-segment path such as "a/b" stays as it is.
                    if (sheetPath.Split(new char[] { '/' }).Length == 3)
                    {
                        clonedModel.tableau_content_url = clonedModel.tableau_content_url.Substring(0, clonedModel.tableau_content_url.LastIndexOf('/'));
                    }
                }
            }
            catch (Exception exception)
            {
                // If any step throws, the exception is logged and the copy is returned with
                // whatever URL was set before the failure.
                Logger4Net.WriteException(exception);
            }
            return clonedModel;
        }
    }
}
