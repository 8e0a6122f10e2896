/*
 * Partial of the run-history view model that serves the history grids for data compare,
 * functional, stress, dashboard, report, upgrade, catalog and permissions runs. Each command is
 * created on its first read, cached in a backing field, and receives the selected row or a tag
 * list as its parameter. Handlers type-check that parameter and pull out a message, benchmark
 * bytes, filter JSON, catalog XML or permissions XML. They then pass it to ViewXml, ShowData, the
 * Tableau filters dialog, or a file written under the application's Report folder. Exceptions are
 * logged through Logger4Net rather than rethrown. CurrentTestPlan supplies the BI type and upgrade
 * settings that the file and filter helpers read.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System;
using System.Data;
using System.Diagnostics;
using Telerik.Windows.Controls;

using Selvivik.CommonControls.Model.DataCompare;

using Selvivik.Common.Logging;

using Selvivik.Common.Command;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using Selvivik.Common.Controls;
using System.Linq;
using System.Xml.Schema;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Newtonsoft.Json;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls.Model.Report;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Converter;
using ColumnDefinition = Selvivik.Common.Controls.ColumnDefinition;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        #region "DataCompare Section"

        /// <summary>
        /// Backing field for the data-compare history. It stays null until the getter or setter
        /// first touches it.
        /// </summary>
        private DataCompareHistoryModel _DataCompare_Run_History;
        public DataCompareHistoryModel DataCompare_Run_History
        {
            // Lazily builds an empty model, so a binding never reads null. Assigning null does not
            // stick: the next read creates a fresh empty model.
            get
            {
                if (_DataCompare_Run_History == null)
                {
                    _DataCompare_Run_History = new DataCompareHistoryModel();
                }
                return _DataCompare_Run_History;
            }
            set
            {
                _DataCompare_Run_History = value;
                // Raises change notification so bound views pick up the replaced model instance.
                OnPropertyChanged(() => DataCompare_Run_History);
            }
        }
        #endregion

        #region "Functional And Regression Section"
        /// <summary>
        /// Backing field for the functional and regression history, created lazily by the getter
        /// below.
        /// </summary>
        private FunctionalHistoryModel _Functional_Run_History;
        public FunctionalHistoryModel Functional_Run_History
        {
            get
            {
                // Same lazy pattern as the data-compare model. A null assignment is replaced by a
                // new empty model on the next read.
                if (_Functional_Run_History == null)
                {
                    _Functional_Run_History = new FunctionalHistoryModel();
                }
                return _Functional_Run_History;
            }
            set
            {
                _Functional_Run_History = value;
                OnPropertyChanged(() => Functional_Run_History);
            }
        }

        /// <summary>
        /// Cached command instance, so every binding that reads ViewErrorMessageCommand shares one
        /// command object.
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;
        public Telerik.Windows.Controls.DelegateCommand ViewErrorMessageCommand
        {
            get
            {
                if (_ViewErrorMessageCommand == null)
                {
                    // The command parameter is the grid row, or a raw string, and is forwarded
                    // unchanged to ViewErrorMessageAction.
                    _ViewErrorMessageCommand = new Telerik.Windows.Controls.DelegateCommand(ViewErrorMessageAction);
                }
                return _ViewErrorMessageCommand;
            }
        }
        /// <summary>
        /// Cached command for catalog or environment rows. It is routed to
        /// CatalogViewErrorMessageAction.
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _CatalogViewErrorMessageCommand;
        public Telerik.Windows.Controls.DelegateCommand CatalogViewErrorMessageCommand
        {
            get
            {
                if (_CatalogViewErrorMessageCommand == null)
                {
                    _CatalogViewErrorMessageCommand = new Telerik.Windows.Controls.DelegateCommand(CatalogViewErrorMessageAction);
                }
                return _CatalogViewErrorMessageCommand;
            }
        }

        /// <summary>
        /// Shows the message of an EnvRunModel row, or a string passed directly. Any other
        /// parameter type leaves the message empty. For example, an EnvRunModel whose Message is
        /// null produces the "No message found" alert, while an empty string parameter returns
        /// silently.
        /// </summary>
        void CatalogViewErrorMessageAction(object item)
        {
            // The busy indicator is raised before any work, and the finally block clears it on
            // every exit path, including the early return and exceptions.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                string message = string.Empty;
                if (item is EnvRunModel)
                {
                    EnvRunModel model = (EnvRunModel)item;
                    message = model.Message;
                }
                else if (item is string)
                {
                    message = item.ToString();
                }
                if (string.IsNullOrEmpty(message))
                {
                    // A string parameter with no text is treated as "nothing to show", so the
                    // alert is raised only for row objects that lack a message.
                    if (!(item is string))
                    {
                        RadWindow.Alert(new DialogParameters { Header = "Alert", Content = "No message found for selected item.", Owner = Application.Current.MainWindow });
                    }
                    return;
                }
                // Opens the text in the shared ViewXml viewer under the title "Message".
                ViewXml(true, message, "Message");
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failed view does not escape the
                // command invocation.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Same flow as the catalog handler, but it reads RunLog from either functional run rows or
        /// functional test case rows. The type checks run in order and the first match wins.
        /// </summary>
        void ViewErrorMessageAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                string message = string.Empty;
                if (item is FunctionalTestCaseRunModel)
                {
                    FunctionalTestCaseRunModel model = (FunctionalTestCaseRunModel)item;
                    message = model.RunLog;
                }
                else if (item is FunctionalTestCaseModel)
                {
                    FunctionalTestCaseModel model = (FunctionalTestCaseModel)item;
                    message = model.RunLog;
                }
                else if (item is string)
                {
                    message = item.ToString();
                }
                // An empty or null RunLog on a row object triggers the alert. An empty string
                // parameter just returns.
                if (string.IsNullOrEmpty(message))
                {
                    if (!(item is string))
                    {
                        RadWindow.Alert(new DialogParameters { Header = "Alert", Content = "No message found for selected item.", Owner = Application.Current.MainWindow });
                    }
                    return;
                }
                ViewXml(true, message, "Message");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        #endregion


       #region "Stress Section"

        /// <summary>
        /// Column definitions for the stress history grid. The list is created empty on first read,
        /// and replacing it raises change notification so the grid rebuilds its columns.
        /// </summary>
        public ObservableCollection<ColumnDefinition> Stress_Run_HistoryColumnCollection
        {
            get
            {
                if (_Stress_Run_HistoryColumnCollection == null)
                {
                    _Stress_Run_HistoryColumnCollection = new ObservableCollection<ColumnDefinition>();
                }
                return _Stress_Run_HistoryColumnCollection;
            }
            set
            {
                _Stress_Run_HistoryColumnCollection = value;
                OnPropertyChanged(() => Stress_Run_HistoryColumnCollection);
            }
        }

        #endregion


        #region "PowerBIStress Section"
        /// <summary>
        /// Column definitions for the Power BI stress history grid, following the same lazy-create
        /// and notify pattern as the stress columns.
        /// </summary>
        public ObservableCollection<ColumnDefinition> PBIStress_Run_HistoryColumnCollection
        {
            get
            {
                if (_PBIStress_Run_HistoryColumnCollection == null)
                {
                    _PBIStress_Run_HistoryColumnCollection = new ObservableCollection<ColumnDefinition>();
                }
                return _PBIStress_Run_HistoryColumnCollection;
            }
            set
            {
                _PBIStress_Run_HistoryColumnCollection = value;
                OnPropertyChanged(() => PBIStress_Run_HistoryColumnCollection);
            }
        }        

        #endregion


        #region "DashBoard Section"

        /// <summary>
        /// Backing field for the test plan whose BI type and settings are read by
        /// CreateBenchmarkFile and DisplayTableauFiltersUpgrade.
        /// </summary>
        private TestPlan _CurrentTestPlan;
        public TestPlan CurrentTestPlan
        {
            get
            {
                // Returns a new empty TestPlan when none has been set, so callers can dereference
                // it without a null check on the plan itself.
                if (_CurrentTestPlan == null)
                {
                    _CurrentTestPlan = new TestPlan();
                }
                return _CurrentTestPlan;
            }
            set
            {
                _CurrentTestPlan = value;
                OnPropertyChanged(() => CurrentTestPlan);
            }
        }


        /// <summary>
        /// Dashboard commands take an untyped parameter and are created once per view model
        /// instance.
        /// </summary>
        DelegateCommand<object> _DashboardviewBenchmarkDataCommand;
        public DelegateCommand<object> DashboardViewBenchmarkDataCommand
        {
            get
            {
                if (_DashboardviewBenchmarkDataCommand == null)
                {
                    // Routes the dashboard row to DashboardViewBenchmarkAction.
                    _DashboardviewBenchmarkDataCommand = new DelegateCommand<object>(DashboardViewBenchmarkAction);
                }
                return _DashboardviewBenchmarkDataCommand;
            }
        }

        DelegateCommand<object> _DashboardviewResultCommand;
        public DelegateCommand<object> DashboardViewResultCommand
        {
            get
            {
                if (_DashboardviewResultCommand == null)
                {
                    // Routes the dashboard row to DashboardViewResultAction.
                    _DashboardviewResultCommand = new DelegateCommand<object>(DashboardViewResultAction);
                }
                return _DashboardviewResultCommand;
            }
        }

        DelegateCommand<object> _DashboardviewDifferenceCommand;
        public DelegateCommand<object> DashboardViewDifferenceCommand
        {
            get
            {
                if (_DashboardviewDifferenceCommand == null)
                {
                    // Routes the dashboard row to DashboardViewDifferencesAction.
                    _DashboardviewDifferenceCommand = new DelegateCommand<object>(DashboardViewDifferencesAction);
                }
                return _DashboardviewDifferenceCommand;
            }
        }
        /// <summary>
        /// View DashboardData related Bechmark,Result with Respect to prompts
        /// </summary>
        DelegateCommand<object> _DashboardviewPromptsBenchmarkDataCommand;
        public DelegateCommand<object> DashboardviewPromptsBenchmarkDataCommand
        {
            get
            {
                if (_DashboardviewPromptsBenchmarkDataCommand == null)
                {
                    // Routes the dashboard row to DashboardViewPromptsBenchmarkData.
                    _DashboardviewPromptsBenchmarkDataCommand = new DelegateCommand<object>(DashboardViewPromptsBenchmarkData);
                }
                return _DashboardviewPromptsBenchmarkDataCommand;
            }
        }
        /// <summary>
        /// View DashboardData related Bechmark with Respect to prompts
        /// </summary>
        DelegateCommand<object> _viewPromptsBenchmarkDataCommand;
        public DelegateCommand<object> ViewPromptsBenchmarkDataCommand
        {
            get
            {
                if (_viewPromptsBenchmarkDataCommand == null)
                {
                    // Routes the parameter to ViewPromptsBenchmarkData, which filters it by type
                    // before showing prompt data.
                    _viewPromptsBenchmarkDataCommand = new DelegateCommand<object>(ViewPromptsBenchmarkData);
                }
                return _viewPromptsBenchmarkDataCommand;
            }
        }

        /// <summary>
        /// Forwards only a DashboardModel to ViewPromptsData. A null parameter or any other type is
        /// ignored without an alert, and exceptions are logged.
        /// </summary>
        private void ViewPromptsBenchmarkData(object param)
        {
            try
            {
                if (param != null)
                {
                    if (param is DashboardModel)
                    {
                        var DashboardModel = (DashboardModel)param;
                        ViewPromptsData(DashboardModel);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// View DashboardData related Result with Respect to prompts
        /// </summary>
        DelegateCommand<object> _DashboardViewPromptsResultDataCommand;
        public DelegateCommand<object> DashboardViewPromptsResultDataCommand
        {
            get
            {
                if (_DashboardViewPromptsResultDataCommand == null)
                {
                    // Routes the dashboard row to DashboardViewPromptsResultData.
                    _DashboardViewPromptsResultDataCommand = new DelegateCommand<object>(DashboardViewPromptsResultData);
                }
                return _DashboardViewPromptsResultDataCommand;
            }
        }
        /// <summary>
        /// View DashboardData Differences with Respect to prompts
        /// </summary>
        DelegateCommand<object> _DashboardViewPromptsDifferenceCommand;
        public DelegateCommand<object> DashboardViewPromptsDifferenceCommand
        {
            get
            {
                if (_DashboardViewPromptsDifferenceCommand == null)
                {
                    // Routes the dashboard row to DashboardViewPromptsDifferenceAction.
                    _DashboardViewPromptsDifferenceCommand = new DelegateCommand<object>(DashboardViewPromptsDifferenceAction);
                }
                return _DashboardViewPromptsDifferenceCommand;
            }
        }

        #endregion

        #region "Report Command Section"

        /// <summary>
        /// Cached command for viewing the benchmark side of a report run. It is built inline as a
        /// lambda below.
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _ReportviewBenchMarkDataCommand;
        public Telerik.Windows.Controls.DelegateCommand ReportViewBenchMarkDataCommand
        {
            get
            {
                if (_ReportviewBenchMarkDataCommand == null)
                {
                    _ReportviewBenchMarkDataCommand = new Telerik.Windows.Controls.DelegateCommand((object item) =>
                    {
                        if (item is ReportRunModel)
                        {
                            ReportRunModel single = (ReportRunModel)item;
                            // Special case: a Power BI visual-comparison model with format "DATA"
                            // stores its benchmark as an image. The format test upper-cases
                            // SelectedFormat, so "data" or "Data" also match. Such benchmarks are
                            // written to a file and launched instead of using the normal viewer.
                            if(single.Model.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                if(single.Model.ModelType == BIModelType.REPORTCOMPARISON_VISUALCOMPARISION)
                                {
                                    if(single.Model.SelectedFormat.ToUpper()== "DATA")
                                    {
                                        // The ".png" extension is only a starting point.
                                        // CreateBenchmarkFile may switch it to ".html" after
                                        // inspecting the content.
                                        string file = CreateBenchmarkFile(single.Model.BenchmarkData,".png");
                                        if (!string.IsNullOrEmpty(file))
                                        {
                                            // An empty path means the file could not be written,
                                            // so nothing is launched.
                                            System.Diagnostics.Process.Start(file);
                                        }
                                        // The row is expanded and the handler returns even when no
                                        // file was produced, so ReportViewBenchmarkData is skipped
                                        // for this case.
                                        single.IsExpanded = true;
                                        return;
                                    }
                                }
                            }
                            // All other report runs, including non-data Power BI visual
                            // comparisons, go to the general benchmark viewer with the inner
                            // model.
                            ReportViewBenchmarkData(single.Model);
                        }
                    });
                }
                return _ReportviewBenchMarkDataCommand;
            }
        }

        /// <summary>
        /// Create File to View
        /// </summary>
        public string CreateBenchmarkFile(byte[] data,string ext)
        {
            // Decodes the bytes as text only to sniff the content type, then writes the original
            // bytes unchanged under the Report folder of the application directory with a GUID
            // file name. A null array makes the MemoryStream constructor throw, which is caught,
            // so the method returns an empty string.
            try
            {
                string filePath = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                using (StreamReader sr = new StreamReader(new MemoryStream(data)))
                {
                    var dataString = sr.ReadToEnd();
                    // Excel extensions skip sniffing, because their content is binary and is kept
                    // as given.
                    if (!(ext == ".xlsx" || ext == ".xls"))
                    {
                        // Leading whitespace is ignored, but the prefix match is case-sensitive.
                        // For example, "  <!DOCTYPE html>" becomes .html, while "<!doctype html>"
                        // does not match this branch.
                        if (dataString.Trim().StartsWith("<!DOCTYPE") || dataString.Trim().StartsWith("<taskResponse"))
                        {
                            ext = ".html";
                        }
                        else if (CurrentTestPlan.BIModel.BI_Type.softwareType == BISoftware.INSIGHTS)
                        {
                            bool contains = CheckHtml.ContainsHTML(dataString.Trim());
                            if (contains)
                            {
                                ext = ".html";
                            }
                        }
                    }
                }

                // Only an ".xlsx" request, in any letter case, is re-mapped here. An ".xls"
                // request passes through unchanged.
                if (ext.ToUpper() == ".XLSX")
                {
                    bool useXLSXfor2007 = false;
                    // A setting value of "True" picks .xlsx. Any value that does not parse as a
                    // boolean, such as "yes", leaves the flag false, which selects .xls.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out useXLSXfor2007);
                    if (useXLSXfor2007)
                    {
                        ext = ".xlsx";
                    }
                    else
                    {
                        ext = ".xls";
                    }
                }

                // A new GUID per call gives each viewed benchmark its own file, so opening two
                // benchmarks does not overwrite an earlier file.
                string path = Path.Combine(filePath, Guid.NewGuid().ToString() + ext);

                // If the generated path already exists, nothing is written and the method falls
                // through to return an empty string.
                if (!File.Exists(path))
                {
                    // The Report folder is created on demand on the first write.
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }
                    // Create a file to write to.
                    using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        // The raw input bytes are written, not the decoded string, so binary
                        // payloads such as images or spreadsheets stay intact.
                        fs.Write(data, 0, data.Length);
                        fs.Close();
                    }
                    // A non-empty return value means the file was written. Callers test for an
                    // empty string to detect failure.
                    return path;
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return string.Empty;
        }

        /// <summary>
        /// Cached command for viewing the target side of a report run.
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _ReportviewTargetDataCommand;
        public Telerik.Windows.Controls.DelegateCommand ReportViewTargetDataCommand
        {
            get
            {
                if (_ReportviewTargetDataCommand == null)
                {
                    _ReportviewTargetDataCommand = new Telerik.Windows.Controls.DelegateCommand((object item) =>
                    {
                        if (item is ReportRunModel)
                        {
                            ReportRunModel single = (ReportRunModel)item;
                            // Unlike the benchmark command, this passes the whole ReportRunModel
                            // rather than its inner Model.
                            ReportViewTargetData(single);
                        }
                    });
                }
                return _ReportviewTargetDataCommand;
            }
        }

        DelegateCommand<object> _ReportViewReportXMLDifferencesCommand;
        public DelegateCommand<object> ReportViewReportXMLDifferencesCommand
        {
            get
            {
                if (_ReportViewReportXMLDifferencesCommand == null)
                {
                    // Routes the row to ReportViewReportXMLDifferencesAction for the report XML
                    // comparison.
                    _ReportViewReportXMLDifferencesCommand = new DelegateCommand<object>(ReportViewReportXMLDifferencesAction);
                }
                return _ReportViewReportXMLDifferencesCommand;
            }
        }

        DelegateCommand<object> _ReportViewLogQueryDifferencesCommand;
        public DelegateCommand<object> ReportViewLogQueryDifferencesCommand
        {
            get
            {
                if (_ReportViewLogQueryDifferencesCommand == null)
                {
                    // Routes the row to ReportViewLogQueryDifferencesAction for the logged query
                    // comparison.
                    _ReportViewLogQueryDifferencesCommand = new DelegateCommand<object>(ReportViewLogQueryDifferencesAction);
                }
                return _ReportViewLogQueryDifferencesCommand;
            }
        }


        /// <summary>
        /// Cached command that shows error text for upgrade and general run rows.
        /// </summary>
        Telerik.Windows.Controls.DelegateCommand _ViewUpgErrorMessageCommand;
        public Telerik.Windows.Controls.DelegateCommand ViewUpgErrorMessageCommand
        {
            get
            {
                if (_ViewUpgErrorMessageCommand == null)
                {
                    _ViewUpgErrorMessageCommand = new Telerik.Windows.Controls.DelegateCommand(ViewUpgErrorMessageAction);
                }
                return _ViewUpgErrorMessageCommand;
            }
        }

        /// <summary>
        /// Reads Message from an UpgradeRunModel, Error from an UpgradeCompareModel or RunModel, or
        /// takes a string parameter directly. The checks run in that order, so the first matching
        /// type decides which field is shown.
        /// </summary>
        void ViewUpgErrorMessageAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                string message = string.Empty;
                if (item is UpgradeRunModel)
                {
                    UpgradeRunModel model = (UpgradeRunModel)item;
                    message = model.Message;
                }
                else if (item is UpgradeCompareModel)
                {
                    UpgradeCompareModel model = (UpgradeCompareModel)item;
                    message = model.Error;
                }
                else if (item is RunModel)
                {
                    RunModel model = (RunModel)item;
                    message = model.Error;
                }
                else if (item is string)
                {                    
                    message = item.ToString();
                }

                // Same empty-message rule as the other message handlers: alert for row objects,
                // silent return for strings.
                if (string.IsNullOrEmpty(message))
                {
                    if(!(item is string))
                    {
                        RadWindow.Alert(new DialogParameters { Header = "Alert", Content = "No message found for selected item.", Owner = Application.Current.MainWindow });
                    }                    
                    return;
                }

                // Shown in the shared ViewXml viewer under the title "Message". The busy indicator
                // is cleared in the finally block.
                ViewXml(true, message, "Message");

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        #endregion

        #region "Upgrade section"

        DelegateCommand<object> _UpgradeviewResultsFileCommandPre;
        public DelegateCommand<object> UpgradeViewResultsFileCommandPre
        {
            get
            {
                if (_UpgradeviewResultsFileCommandPre == null)
                {
                    // Routes the parameter to UpgradeViewResultsFilePre for the pre-upgrade
                    // results file.
                    _UpgradeviewResultsFileCommandPre = new DelegateCommand<object>(UpgradeViewResultsFilePre);
                }
                return _UpgradeviewResultsFileCommandPre;
            }
        }

        DelegateCommand<object> _UpgradeviewResultsFileCommandPost;
        public DelegateCommand<object> UpgradeViewResultsFileCommandPost
        {
            get
            {
                if (_UpgradeviewResultsFileCommandPost == null)
                {
                    // Routes the parameter to UpgradeViewResultsFilePost for the post-upgrade
                    // results file.
                    _UpgradeviewResultsFileCommandPost = new DelegateCommand<object>(UpgradeViewResultsFilePost);
                }
                return _UpgradeviewResultsFileCommandPost;
            }
        }

        DelegateCommand<object> _ViewCommand_Upgrade;
        public DelegateCommand<object> ViewCommand_Upgrade
        {
            get
            {
                if (_ViewCommand_Upgrade == null)
                {
                    // Routes a tagged parameter list to ViewCommand_UpgradeAction, which opens the
                    // filter viewer.
                    _ViewCommand_Upgrade = new DelegateCommand<object>(ViewCommand_UpgradeAction);
                }
                return _ViewCommand_Upgrade;
            }

        }

        /// <summary>
        /// Deserializes UTF-8 JSON filter bytes, optionally marks them all selected, sets worksheet
        /// selection from the plan's upgrade settings, and shows TableauFiltersWindow modally. It
        /// returns re-serialized filters only when the dialog returns true with a non-null
        /// collection. Otherwise, including after an exception, it returns the input bytes
        /// unchanged.
        /// </summary>
        private byte[] DisplayTableauFiltersUpgrade(BIModel biConnection, string reportPath, byte[] filtersData, ObservableCollection<VizObject> worksheetsList,bool readOnly=false)
        {
            byte[] _filtersData = filtersData;
            try
            {
                ObservableCollection<TableauFilter> filtersList = new ObservableCollection<TableauFilter>();
                // Null or zero-length input yields an empty filter list rather than a
                // deserialization call.
                if (filtersData != null && filtersData.Length > 0)
                {
                    string xtsStr = Encoding.UTF8.GetString(filtersData);
                    filtersList = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(xtsStr, new FilterValueConverter());
                }
                // JsonConvert returns null for a JSON "null" payload, so the list is reset to
                // empty to keep the later code working on a collection.
                if (filtersList == null)
                {
                    filtersList = new ObservableCollection<TableauFilter>();
                }
                // In read-only mode every filter and each of its values is flagged selected, so
                // the dialog shows the complete stored set.
                if (readOnly)
                {
                    filtersList.ToList().ForEach(f =>
                    {
                        f.Selected = true;
                        (f.FilterValues).ToList().ForEach(v => {
                            v.Selected = true;
                        });
                    });
                }
                UpgradeSettings upgradeSettings = new UpgradeSettings();
                // Settings are parsed from CurrentTestPlan.Settings each call, so the
                // GlobalFilters choice reflects the current plan.
                upgradeSettings.LoadSettings(CurrentTestPlan.Settings);

                // All worksheets are first cleared. With three worksheets, GlobalFilters true
                // selects only index 0, while false selects all three.
                if (worksheetsList.Count() > 0)
                {
                    worksheetsList.ToList().ForEach(w => { w.Selected = false; });
                    if (upgradeSettings.GlobalFilters)
                    {
                        worksheetsList[0].Selected = true;
                    }
                    else
                    {
                        worksheetsList.ToList().ForEach(w => { w.Selected = true; });
                    }
                }
                TableauFiltersWindow fw;
                // With a connection, the window gets the report path and worksheets as well.
                // Without one, as in the "Diff" case, it gets only the filter list.
                if (biConnection != null)
                {
                    fw = new TableauFiltersWindow(filtersList, biConnection, reportPath, worksheetsList, false, false) { IsReadOnly = readOnly };
                }
                else
                {
                    fw = new TableauFiltersWindow(filtersList) { IsReadOnly = readOnly };
                }
                fw.ShowDialog();
                
                // DialogResult is a nullable bool. bool.Equals is true only for an explicit true,
                // so cancel or close keeps the original bytes.
                if (bool.Equals(fw.DialogResult, true))
                {
                    ObservableCollection<TableauFilter> filtersCollection = fw.GetFiltersCollection();
                    if (filtersCollection != null)
                    {
                        _filtersData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filtersCollection));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return _filtersData;
        }

        /// <summary>
        /// Expects a List&lt;object&gt; whose first item is the tag "Pre", "Post" or "Diff" and
        /// whose second is an UpgradeRunModel. Any other tag does nothing. A parameter of another
        /// type fails the cast, and the exception is logged.
        /// </summary>
        private void ViewCommand_UpgradeAction(object parameters)
        {
            try
            {
                if (parameters == null)
                    return;
                var objectList = (List<object>)parameters;
                if (objectList[0].ToString() == "Pre")
                {
                    var runModel = objectList[1] as UpgradeRunModel;
                    // "Pre" pairs the first connection with the pre-run filters, and "Post" below
                    // pairs the second connection with the post-run filters. Both open read-only.
                    DisplayTableauFiltersUpgrade(runModel.Model.ConnectionOneModel, runModel.Model.ReportPath, runModel.PreRunModel.FiltersData, runModel.Model.Properties.WorksheetsList,true);
                }
                else if (objectList[0].ToString() == "Post")
                {
                    var runModel = objectList[1] as UpgradeRunModel;
                    DisplayTableauFiltersUpgrade(runModel.Model.ConnectionTwoModel, runModel.Model.ReportPath, runModel.PostRunModel.FiltersData, runModel.Model.Properties.WorksheetsList,true);
                }
                else if (objectList[0].ToString() == "Diff")
                {
                    var runModel = objectList[1] as UpgradeRunModel;
                    // "Diff" passes no connection or report path, so the simpler window
                    // constructor is used to show FiltersDifferences.
                    DisplayTableauFiltersUpgrade(null, null, runModel.FiltersDifferences, runModel.Model.Properties.WorksheetsList,true);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion        

        #region " Catalog Section"

        Telerik.Windows.Controls.DelegateCommand _viewCatalogXMLDataCommand;
        public Telerik.Windows.Controls.DelegateCommand ViewCatalogXMLDataCommand
        {
            get
            {
                if (_viewCatalogXMLDataCommand == null)
                {
                    // Picks the catalog text in priority order: the string field if non-empty,
                    // else the byte array decoded with Encoding.Default, else the literal "Data
                    // Not Found".
                    _viewCatalogXMLDataCommand = new Telerik.Windows.Controls.DelegateCommand((object item) =>
                    {
                        if (item is Catalog_RunModel)
                        {
                            Catalog_RunModel single = (Catalog_RunModel)item;
                            string data = "Data Not Found";
                            if (!string.IsNullOrEmpty(single.CatalogXML_dataString))
                            {
                                data = single.CatalogXML_dataString;
                            }
                            else if (single.CatalogXML_data != null)
                            {
                                data = Encoding.Default.GetString(single.CatalogXML_data);
                            }
                            // Power BI catalog data is indented as JSON before display. Other BI
                            // types are passed to ViewXml as they are.
                            if (single.BIConnection.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                data = JsonFormatting.Ident(data);
                                ViewXml(true, data);
                            }
                            else
                            {
                                // Data can be empty here only when the byte array decoded to an
                                // empty string. That case uses the same ViewXml flag as the Power
                                // BI path.
                                if (!string.IsNullOrEmpty(data))
                                {
                                    ViewXml(false, data);
                                }
                                else
                                {
                                    ViewXml(true, data);
                                }
                            }
                        }

                    });
                }
                return _viewCatalogXMLDataCommand;
            }
        }

        #endregion

        #region "Permissions section"

        Telerik.Windows.Controls.DelegateCommand _viewPermissionsDataCommand;
        public Telerik.Windows.Controls.DelegateCommand ViewPermissionsDataCommand
        {
            get
            {
                if (_viewPermissionsDataCommand == null)
                {
                    _viewPermissionsDataCommand = new Telerik.Windows.Controls.DelegateCommand((object item) =>
                    {
                        // Decodes the permissions bytes, loads them into a DataSet, and shows the
                        // first table in a grid. Missing data, unparsable XML, or a table with no
                        // rows all end in the same coded alert, which is also logged at Info
                        // level.
                        if (item is Catalog_RunModel)
                        {
                            Catalog_RunModel single = (Catalog_RunModel)item;
                            string permissionsString = "";

                            if (single.Permissions_data != null)
                            {
                                permissionsString = Encoding.Default.GetString(single.Permissions_data);
                            }

                            DataTable table = new DataTable();
                            DataSet ds = new DataSet();
                            if (!string.IsNullOrEmpty(permissionsString))
                            {
                                // The reader resolves no external resources, parses DTDs, and caps
                                // entity expansion at 1024 characters.
                                var settings = new System.Xml.XmlReaderSettings();
                                settings.XmlResolver = null;
                                settings.ProhibitDtd = false;
                                settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                                settings.MaxCharactersFromEntities = 1024;
                                // Parse errors are swallowed, so malformed XML leaves the empty
                                // table and falls through to the alert branch.
                                try
                                {
                                    XmlReader reader = XmlReader.Create(new StringReader(permissionsString), settings);
                                    ds.ReadXml(reader);
                                    // DataSet.ReadXml can infer several tables from nested
                                    // elements. Only the first one is shown.
                                    if (ds.Tables.Count > 0)
                                    {
                                        table = ds.Tables[0];
                                    }
                                }
                                catch
                                { }
                                if (table.Rows.Count > 0)
                                {
                                    // The grid and the alerts are raised through
                                    // ApplicationDispatcher.Instance.Dispatch rather than called
                                    // directly.
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        ShowData(table, "Permissions Data", false);
                                    });
                                }
                                else
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        // The alert text comes from the shared error-message
                                        // collection by code, and the same text is written to the
                                        // log.
                                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                            else
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                });
                            }
                        }

                    });
                }
                return _viewPermissionsDataCommand;
            }
        }

        #endregion
    }
}
