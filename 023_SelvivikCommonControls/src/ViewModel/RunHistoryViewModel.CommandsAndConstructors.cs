/*
 * Opens result viewers for a stored data-compare run and builds the view-model state for one
 * run-history calendar entry. ViewDCTPResultData reads the run's DefaultFormat and picks a viewer.
 * DATA opens a results grid in a dialog. PDF writes the source and target data to PDF files,
 * compares them with an external tool and shows the marked-up output. EXCEL2003 and EXCEL2007
 * write both sides to workbooks and build a third workbook of differences. The
 * RunHistoryAppointment constructor chooses a history model from the plan's TaskName, sets its
 * ids, has HistoryModel.Instance load it and stores it in the matching property. Both turn the
 * busy indicator on at the start and clear it in a finally block through the dispatcher.
 */
namespace Selvivik.CommonControls.ViewModel
{
    using Selvivik.ArchitectedInterfaces;
    using Selvivik.CommonControls.Model.Catalog;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.CommonControls.Model.DataCompare;
    using Selvivik.CommonControls.Model.Functional;
    using Selvivik.CommonControls.Model.PhysicalQuery;
    using Selvivik.CommonControls.Model.Performance;
    using Selvivik.CommonControls.Model.Report;
    using Selvivik.CommonControls.Model.Security;
    using Selvivik.CommonControls.Model.SubjectArea;
    using Selvivik.CommonControls.Model.Stress;
    using Selvivik.CommonControls.Model.Upgrade;
    using Selvivik.CommonControls.RunHistory;
    using Selvivik.CommonControls.Views;
    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Command;
    using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
    using Selvivik.Common.Configuration;
    using Selvivik.Common.Controls;
    using Selvivik.Common.Helper;
    using Selvivik.Common.Logging;
    using Selvivik.Data;
    using Selvivik.Entities;
    using System;
    using System.Linq;
    using System.Windows.Input;
    using System.Collections.ObjectModel;
    using System.Windows;
    using Telerik.Windows.Controls;
    using System.IO;
    using System.Data;
    using Selvivik.Data.Helper;
    using Telerik.Windows.Documents.Spreadsheet.Model;
    using System.Runtime.InteropServices;
    using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
    using Selvivik.CommonControls.Model.PowerBI;

    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Acts only when item is a DataCompareRunModel; any other item just turns the busy
        /// indicator on and off. DefaultFormat is upper-cased before each comparison, so "pdf" and
        /// "PDF" both match. A format other than DATA, PDF, EXCEL2003 or EXCEL2007 does nothing. A
        /// null DefaultFormat throws inside the try and ends in the 0xBIV322 alert.
        /// </summary>
        private void ViewDCTPResultData(object item)
        {
            try
            {
                // Set directly rather than through the dispatcher. The finally block clears it on
                // every exit path, including the early returns in the PDF branch.
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                if (item is DataCompareRunModel)
                {
                    DataCompareRunModel dataCompareRunModel = item as DataCompareRunModel;
                    // DATA format: the stored rows are shown in a resizable modal window centred
                    // on the main window.
                    if (dataCompareRunModel.Model.DefaultFormat.ToUpper().Equals("DATA"))
                    {
                        RadWindow rdWindow = new RadWindow();
                        rdWindow.Header = "Results";
                        rdWindow.Height = 700;
                        rdWindow.Width = 900;
                        rdWindow.Owner = Application.Current.MainWindow;
                        rdWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        rdWindow.ResizeMode = ResizeMode.CanResize;
                        // The view receives the current test plan as well as the run, so
                        // CurrentTestPlan should be set before this command runs.
                        var dctResultsView = new DataCompareResultsView(item as DataCompareRunModel, CurrentTestPlan);
                        dctResultsView.HorizontalAlignment = HorizontalAlignment.Stretch;
                        dctResultsView.VerticalAlignment = VerticalAlignment.Stretch;
                        rdWindow.Content = dctResultsView;

                        // ShowDialog blocks until the window closes, so the finally block, and
                        // with it the busy indicator reset, runs only after the user closes the
                        // results.
                        rdWindow.ShowDialog();
                    }
                    else if (dataCompareRunModel.Model.DefaultFormat.ToUpper().Equals("PDF"))
                    {
                        // The PDF branch requires diffpdf.exe next to the executable even when the
                        // comparepdfcmd route is chosen later. If the file is missing, the only
                        // result is the debug log entry in the else branch.
                        string diffPDFPath = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");
                        if (System.IO.File.Exists(diffPDFPath))
                        {
                            // The return value of CreatePdfFile is used as a file path. Null or
                            // empty is treated as failure for that side.
                            string benchmarkfile = this.CreatePdfFile(dataCompareRunModel.Model.Source_Data);
                            string targetfile = this.CreatePdfFile(dataCompareRunModel.Model.Target_Data);
                            string errorMessage = string.Empty;
                            if (string.IsNullOrEmpty(benchmarkfile))
                            {
                                errorMessage = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                                Logger4Net.Write(LogLevel.Debug, errorMessage);
                                // Failure is only written to the debug log, so the user sees no
                                // message. The finally block still clears the busy indicator.
                                return;
                            }

                            if (string.IsNullOrEmpty(targetfile))
                            {
                                errorMessage = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                                Logger4Net.Write(LogLevel.Debug, errorMessage);
                                return;
                            }

                            string diffPDFApperanceString = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                            string diffPDFTextString = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                            string CompareCMDPDFPath = System.IO.Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                            string comparepdfcmdPath = System.IO.Path.Combine(CompareCMDPDFPath, "comparepdfcmd.exe");
                            string reportPath = System.IO.Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "Report");
                            // Each comparison gets a fresh GUID-named folder under
                            // AppDirectory\Report. The later *.pdf search therefore sees only this
                            // run's output.
                            string savePath = System.IO.Path.Combine(reportPath, Guid.NewGuid().ToString());
                            if (!System.IO.Directory.Exists(savePath)) { Directory.CreateDirectory(savePath); }

                            DataCompareSettings dataCompareSettings = new DataCompareSettings();
                            // Compare settings come from the plan. A CompareType of exactly
                            // "Appearance" selects the appearance argument string; any other value
                            // selects the text one.
                            dataCompareSettings.LoadSettings(CurrentTestPlan.Settings);
                            string command = dataCompareSettings.CompareType.Type == "Appearance" ? diffPDFApperanceString : diffPDFTextString;
                            bool usediffPDF = false;
                            // TryParse leaves usediffPDF false for a missing-format or unparsable
                            // value, so comparepdfcmd is the route unless the setting parses as
                            // true.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out usediffPDF);
                            if (usediffPDF)
                            {
                                // diff pdf
                                if (System.IO.File.Exists(diffPDFPath))
                                {
                                    // Produces the configured command followed by the two quoted
                                    // paths, e.g. CMD "C:\a.pdf" "C:\b.pdf". The process is
                                    // started without waiting, and this branch opens no window of
                                    // its own.
                                    string argument = string.Format("{0} \"{1}\" \"{2}\"", command, benchmarkfile, targetfile);
                                    var startInfo1 = new System.Diagnostics.ProcessStartInfo(diffPDFPath, argument);
                                    System.Diagnostics.Process.Start(startInfo1);
                                }
                            }
                            else
                            {
                                // comparepdfcmd
                                string diffpdfopacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                                double diffpdfopacitydouble = System.Convert.ToDouble(diffpdfopacity);
                                string diffpdfdpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                                double diffpdfdpidouble = System.Convert.ToDouble(diffpdfdpi);
                                string diffcolorpdfString = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                                // setting viewport and color from config
                                string comparepdfviewport = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                                // The whole option set becomes format argument {0}, followed by
                                // the quoted benchmark and target paths. With opacity 0.5 and dpi
                                // 150 the string starts "-c CMD  -opacity  0.5 -dpi 150 -viewport
                                // V -color C -s "<savePath>"". The doubles are turned back into
                                // text with the current culture.
                                string argument = string.Format("{0} \"{1}\" \"{2}\"", "-c " + command + "  -opacity  " + diffpdfopacitydouble + " -dpi " + diffpdfdpidouble + " -viewport " + comparepdfviewport +
                                    " -color " + diffcolorpdfString + " -s \"" + savePath + "\" " +  " ", benchmarkfile, targetfile);

                                // A failure to run the tool is logged and swallowed, so the method
                                // still goes on to look for output files in savePath.
                                try
                                {
                                    var startInfo = new System.Diagnostics.ProcessStartInfo(comparepdfcmdPath, argument);
                                    RunCommands.GetCommandOutputSimple(startInfo, true);
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }

                                // If the tool wrote no PDFs, nothing is shown and no message is
                                // given.
                                var files = new DirectoryInfo(savePath).GetFiles("*.pdf");
                                if (files.Count() > 0)
                                {
                                    // Picks the output file whose name contains the benchmark
                                    // file's name. If none matches, FirstOrDefault returns null,
                                    // .FullName throws, and the outer catch shows the 0xBIV322
                                    // alert; the same applies to the target line.
                                    string PDF_SRC_Result = files.Where(r => r.Name.Contains(Path.GetFileName(benchmarkfile))).FirstOrDefault().FullName;
                                    string PDF_Trg_Result = files.Where(r => r.Name.Contains(Path.GetFileName(targetfile))).FirstOrDefault().FullName;

                                    // The viewer gets the two marked-up outputs and the compare
                                    // type. Src_Path and Trg_Path point it at the unmarked input
                                    // PDFs.
                                    DiffPDFViwer_zoom EachPdfwindow = new DiffPDFViwer_zoom(PDF_SRC_Result, PDF_Trg_Result, dataCompareSettings.CompareType.Type);
                                    EachPdfwindow.Src_Path = benchmarkfile;
                                    EachPdfwindow.Trg_Path = targetfile;

                                    RadWindow rdWindow = new RadWindow();
                                    EachPdfwindow.Report_A = "Source Result";
                                    EachPdfwindow.Report_B = "Target Result";
                                    rdWindow.Header = "PDF Differences";
                                    rdWindow.Height = 700;
                                    rdWindow.Width = 1200;
                                    rdWindow.Owner = Application.Current.MainWindow;
                                    rdWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                    rdWindow.ResizeMode = ResizeMode.CanResize;

                                    rdWindow.Content = EachPdfwindow;
                                    rdWindow.ShowDialog();
                                }
                            }                            
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Debug, "Diffpdf file is missing");
                        }
                    }
                    else if ((item as DataCompareRunModel).Model.DefaultFormat.ToUpper().Equals("EXCEL2003") || (item as DataCompareRunModel).Model.DefaultFormat.ToUpper().Equals("EXCEL2007"))
                    {
                        // EXCEL2003 always uses .xls. EXCEL2007 uses .xlsx only when
                        // UseXLSXfor2007 parses as true; otherwise it also falls back to .xls.
                        string exceltype = ".xls";
                        if (dataCompareRunModel.Model.DefaultFormat.ToUpper().Equals("EXCEL2007"))
                        {
                            bool isUseXLSX = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out isUseXLSX);
                            if (isUseXLSX)
                            {
                                exceltype = ".xlsx";
                            }
                            else
                            {
                                exceltype = ".xls";
                            }
                        }
                        // These initial empty workbooks are all replaced below by imported or
                        // computed ones.
                        Workbook lhsdWorkbook = new Workbook();
                        Workbook srcWorkbook = new Workbook();
                        Workbook trgWorkbook = new Workbook();
                        string comparefileA = string.Empty;
                        string comparefileB = string.Empty;
                        string comparefileRes = string.Empty;
                        var excelCompare = new Selvivik.Data.Helper.ExcelCompare();

                        // Both sides are first written with the chosen extension. The paths
                        // returned by ConvertXLStoXLSX replace them and are the files opened with
                        // XlsxFormatProvider below.
                        comparefileA = excelCompare.CreateExcelFile(dataCompareRunModel.Model.Source_Data, exceltype);
                        comparefileB = excelCompare.CreateExcelFile(dataCompareRunModel.Model.Target_Data, exceltype);
                        comparefileA = excelCompare.ConvertXLStoXLSX(comparefileA);
                        comparefileB = excelCompare.ConvertXLStoXLSX(comparefileB);
                        XlsxFormatProvider formatProvider = new XlsxFormatProvider();
                        // FileShare.ReadWrite lets the file be opened even if another handle still
                        // has it open for writing. The using block closes the stream before the
                        // target file is read.
                        using (System.IO.FileStream sourceStream = new System.IO.FileStream(comparefileA, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        {
                            srcWorkbook = formatProvider.Import(sourceStream);
                        }
                        using (System.IO.FileStream targetStream = new System.IO.FileStream(comparefileB, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        {
                            trgWorkbook = formatProvider.Import(targetStream);
                        }

                        // Builds a separate workbook holding the differences between the two
                        // imported workbooks.
                        lhsdWorkbook = excelCompare.PopulateDifferences_workbook(srcWorkbook, trgWorkbook);

                        // Source and target are exported after the difference step, so the written
                        // files hold the workbooks as they are once that call has returned. All
                        // three outputs are always .xlsx, whatever exceltype was.
                        byte[] srcContents = formatProvider.Export(srcWorkbook);
                        comparefileA = excelCompare.CreateExcelFile(srcContents, ".xlsx");

                        byte[] trgContents = formatProvider.Export(trgWorkbook);
                        comparefileB = excelCompare.CreateExcelFile(trgContents, ".xlsx");
                        byte[] content = formatProvider.Export(lhsdWorkbook);
                        comparefileRes = excelCompare.CreateExcelFile(content, ".xlsx");
                        // Receives the three .xlsx paths in the order source, target, differences.
                        CreateExcelDifferences(comparefileA, comparefileB, comparefileRes);
                    }
                }
            }
            catch (Exception ex)
            {
                // The alert and the log entries are dispatched to the UI thread. The user sees the
                // generic 0xBIV322 message, and the exception details go only to the log.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString());
                    Logger4Net.WriteException(ex);
                }));
            }
            finally
            {
               ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
            }
        }

        /// <summary>
        /// Created on the first get and cached in its backing field, so bindings always receive the
        /// same instance. The lazy RefreshCommand below follows the same pattern.
        /// </summary>
        public DelegateCommand<object> OpenFunctionalTestHistoryCommand
        {
            get { return _OpenFunctionalTestHistoryCommand ?? (_OpenFunctionalTestHistoryCommand = new DelegateCommand<object>(OpenFunctionalTestHistoryAction)); }
        }
        /// <summary>
        /// Despite its name, this property is backed by _newWizardCommand and runs NewWizardAction.
        /// </summary>
        public DelegateCommand<object> NavigateCommand
        {
            get { return _newWizardCommand ?? (_newWizardCommand = new DelegateCommand<object>(NewWizardAction)); }
        }

        /// <summary>
        /// This and the following command properties are plain wrappers over backing fields. Their
        /// getters return whatever was last assigned, with no lazy creation.
        /// </summary>
        public DelegateCommand GotoTodayCommand
        {
            get { return this.gotoTodayCommand; }
            set { this.gotoTodayCommand = value; }
        }

        public ICommand NextDateCommand
        {
            get { return this.nextDateCommand; }
            set { this.nextDateCommand = value; }
        }

        public ICommand PrevDateCommand
        {
            get { return this.prevDateCommand; }
            set { this.prevDateCommand = value; }
        }
        public DelegateCommand<object> RefreshCommand
        {
            get { return _RefreshCommand ?? (_RefreshCommand = new DelegateCommand<object>(RefreshAction)); }
        }

        public ICommand GroupByRoomCommand
        {
            get { return this.groupByRoomCommand; }
            set { this.groupByRoomCommand = value; }
        }

        public DelegateCommand SetFreeCommand
        {
            get { return this.setFreeCommand; }
            set { this.setFreeCommand = value; }
        }

        public DelegateCommand SetBusyCommand
        {
            get { return this.setBusyCommand; }
            set { this.setBusyCommand = value; }
        }

        public DelegateCommand SetOutOfOfficeCommand
        {
            get { return this.setOutOfOfficeCommand; }
            set { this.setOutOfOfficeCommand = value; }
        }

        public DelegateCommand SetTentativeCommand
        {
            get { return this.setTentativeCommand; }
            set { this.setTentativeCommand = value; }
        }

        public DelegateCommand ClearTimeMarkerCommand
        {
            get { return this.clearTimeMarkerCommand; }
            set { this.clearTimeMarkerCommand = value; }
        }

        /// <summary>
        /// Initialised to the local date at midnight when the instance is created.
        /// </summary>
        private DateTime currentDate = DateTime.Today;
        private GroupDescriptionCollection groupDescriptions = new GroupDescriptionCollection();

        /// <summary>
        /// Runs only the field initialisers. It calls no command setup and loads no history, so
        /// commands assigned elsewhere stay unset.
        /// </summary>
        public RunHistoryViewModel()
        {
        }      

        /// <summary>
        /// Builds the view model for one calendar appointment. The appointment's plan decides which
        /// single history property gets populated; all other history properties are left untouched.
        /// </summary>
        public RunHistoryViewModel(RunHistoryAppointment custom)
        {
            try
            {
                // Unlike ViewDCTPResultData, the busy indicator is turned on through the
                // dispatcher here.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                });
                // Runs before the null-plan check, so command setup happens even when the
                // appointment has no plan.
                this.InitializeCommandEvents();
                // A missing plan leaves Selected_TpHistType empty and shows the 0xBIV319 alert
                // directly, not through the dispatcher. The return still passes through the
                // finally block. A null custom instead throws here and is only logged.
                if (custom.TP_Plan == null)
                {
                    this.Selected_TpHistType = string.Empty;
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV319").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV319").ToString());
                    return;
                }
                // TaskName is compared with the TPHistType member names using case-sensitive
                // string equality. A name matching no branch leaves every history property unset.
                this.Selected_TpHistType = custom.TP_Plan.TaskName;
                this.CurrentTestPlan = custom.TP_Plan;
                if (this.Selected_TpHistType == TPHistType.Dashboard.ToString())
                {
                    // DashboardRunHistory
                    DashboardRunHistory DashboardRunHistory = new DashboardRunHistory();
                    // Every branch follows the same order: create the history object, copy
                    // RunHistory_Id and RunHistory_TP_Id, let HistoryModel.Instance fill it using
                    // the plan's BIModel, then publish it through the property.
                    DashboardRunHistory.Id = custom.RunHistory_Id;
                    DashboardRunHistory.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadDashboardRunTestCases(custom.TP_Plan.BIModel, DashboardRunHistory);

                    this.DashBoard_Run_History = DashboardRunHistory;

                }
                else if (this.Selected_TpHistType == TPHistType.BIReport.ToString())
                {
                    // report Run History
                    ReportRunHistory reportRunHistory = new ReportRunHistory();
                    reportRunHistory.Id = custom.RunHistory_Id;
                    reportRunHistory.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadReportRunTestCases(custom.TP_Plan.BIModel, reportRunHistory);

                    this.Report_Run_History = reportRunHistory;
                }                
                else if (this.Selected_TpHistType == TPHistType.PowerBIReport.ToString())
                {
                    // Power BI Run History
                    PBITestCaseRunHistory PowerBI_Run_History = new PBITestCaseRunHistory();
                    PowerBI_Run_History.Id = custom.RunHistory_Id;
                    PowerBI_Run_History.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadPowerBIRunTestCases(custom.TP_Plan.BIModel, PowerBI_Run_History);
                    // Uses only the first top-level item. An empty Collection throws, which is
                    // only logged. Only Report and PBIDashboard items from the FindItem result are
                    // kept.
                    this.PowerBIReport_Run_History = new PBITestCaseRunModelCollection(
                        PowerBI_Run_History.Collection[0].Children.FindItem(p => p.Children)
                        .Where(p => p.ModelType.Equals(BIModelType.Report) || p.ModelType.Equals(BIModelType.PBIDashboard)));
                }
                else if (this.Selected_TpHistType == TPHistType.BIUpgrade.ToString())
                {
                    // upgrade Run History
                    UpgradeRunHistoryModel upgradeRunHistory = new UpgradeRunHistoryModel();
                    upgradeRunHistory.Id = custom.RunHistory_Id;
                    upgradeRunHistory.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadUpgradeRunTestCases(custom.TP_Plan.BIModel, upgradeRunHistory);

                    // Upgrade runs get an extra filter check. It applies only when the first
                    // connection is Power BI, SelectedFormat is exactly "Data", and the plan's
                    // CompareFilters setting is on.
                    UpgradeSettings settings = new UpgradeSettings();
                    settings.LoadSettings(custom.TP_Plan.Settings);
                    foreach (var runModel in upgradeRunHistory.Collection)
                    {
                        if (runModel.PreRunModel.ConnectionOneModel.BI_Type.softwareType == BISoftware.POWER_BI && runModel.Model.SelectedFormat == "Data" && settings.CompareFilters)
                        {
                            ArchitectedInterfaces.RunStatus runStatus = runModel.Compare_Filters();

                            // Only a Failed result changes anything: the run is marked Fail and
                            // flagged with filter errors, overriding the loaded status. Any other
                            // result keeps the status as loaded.
                            if (runStatus == ArchitectedInterfaces.RunStatus.Failed)
                            {
                                runModel.Status = Model.Upgrade.EStatus.Fail;
                                runModel.HasFiltersErrors = true;
                            }
                        }
                    }

                    // Assigned after the loop, so bindings see the statuses already adjusted.
                    this.Upgrade_Run_History = upgradeRunHistory;
                }
                else if (this.Selected_TpHistType == TPHistType.BIStressTesting.ToString())
                {
                    // stress Run History
                    StressTestRunHistory StressRunHistory = new StressTestRunHistory();
                    StressRunHistory.Id = custom.RunHistory_Id;
                    StressRunHistory.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadStressRunTestCases(custom.TP_Plan.BIModel, StressRunHistory);

                    this.Stress_Run_History = StressRunHistory;
                    // Stress_Run_History is assigned first because the column builder reads its
                    // StressRunsCollection; the resulting columns are then published.
                    ObservableCollection<ColumnDefinition> ColumnCollection = UpdateColumnCollection(Stress_Run_History.StressRunsCollection, true);
                    Stress_Run_HistoryColumnCollection = ColumnCollection;
                }
                else if (this.Selected_TpHistType == TPHistType.BICrossEnvironment.ToString())
                {
                    // Catalog Run History
                    EnvRunHistory envRunHistory = new EnvRunHistory();
                    envRunHistory.Id = custom.RunHistory_Id;
                    envRunHistory.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadCatalogRunTestCases(custom.TP_Plan.BIModel, envRunHistory);

                    this.Catalog_Run_History = envRunHistory;
                }
                else if (this.Selected_TpHistType == TPHistType.BIPhysicalQuery.ToString())
                {
                    // Physical query Run History
                    PhysicalQueryHistoryModel physicalHistoryObject = new PhysicalQueryHistoryModel();
                    physicalHistoryObject.Id = custom.RunHistory_Id;
                    physicalHistoryObject.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadPhyQueryRunTestCases(custom.TP_Plan.BIModel, physicalHistoryObject);

                    this.PhysicalQuery_Run_History = physicalHistoryObject;
                }
                else if (this.Selected_TpHistType == TPHistType.SubjectArea.ToString())
                {
                    // subject area Run History
                    SubjectAreaHistoryItem subjAreaHistoryObject = new SubjectAreaHistoryItem();
                    subjAreaHistoryObject.Id = custom.RunHistory_Id;
                    subjAreaHistoryObject.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadSubjectAreaRunTestCases(custom.TP_Plan.BIModel, subjAreaHistoryObject);

                    this.SubjectArea_Run_History = subjAreaHistoryObject;
                }
                else if (this.Selected_TpHistType == TPHistType.Performance.ToString())
                {
                    // performance Run History
                    PerformanceHistoryModel perfHistoryObject = new PerformanceHistoryModel();
                    perfHistoryObject.Id = custom.RunHistory_Id;
                    perfHistoryObject.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadPerformanceRunTestCases(custom.TP_Plan.BIModel, perfHistoryObject);

                    this.Performance_Run_History = perfHistoryObject;
                }
                else if (this.Selected_TpHistType == TPHistType.Security.ToString())
                {
                    // security Run History
                    SecurityRunHistory secRunHistoryObject = new SecurityRunHistory();
                    secRunHistoryObject.Id = custom.RunHistory_Id;
                    secRunHistoryObject.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadSecurityRunTestCases(custom.TP_Plan.BIModel, secRunHistoryObject);

                    this.Security_Run_History = secRunHistoryObject;
                }
                else if (this.Selected_TpHistType == TPHistType.DataCompare.ToString())
                {
                    // DC Run History
                    DataCompareHistoryModel DCRunHistoryObject = new DataCompareHistoryModel();
                    DCRunHistoryObject.Id = custom.RunHistory_Id;
                    DCRunHistoryObject.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadDataCompareRunTestCases(custom.TP_Plan.BIModel, DCRunHistoryObject);

                    this.DataCompare_Run_History = DCRunHistoryObject;
                }
                else if (this.Selected_TpHistType == TPHistType.Functional.ToString())
                {
                    // Functional Run History
                    FunctionalHistoryModel FnRunHistoryObject = new FunctionalHistoryModel();
                    FnRunHistoryObject.Id = custom.RunHistory_Id;
                    FnRunHistoryObject.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadFunctionalRunTestCases(custom.TP_Plan.BIModel, FnRunHistoryObject);

                    this.Functional_Run_History = FnRunHistoryObject;
                }
                else if (this.Selected_TpHistType == TPHistType.PowerBIStress.ToString())
                {
                    // Power BI stress Run History
                    PBITestCaseRunHistory StressRunHistory = new PBITestCaseRunHistory();
                    StressRunHistory.Id = custom.RunHistory_Id;
                    StressRunHistory.TP_Id = custom.RunHistory_TP_Id;
                    HistoryModel.Instance.LoadRunTestCases_PBIStress(custom.TP_Plan.BIModel, StressRunHistory);

                    this.Stress_Run_History_PBI = StressRunHistory;
                    // Same order as the BI stress branch, but this uses the Power BI stress column
                    // builder on Stress_Run_History_PBI.
                    ObservableCollection<ColumnDefinition> ColumnCollection = UpdateColumnCollectionStress(Stress_Run_History_PBI.StressRunsCollection, true);
                    PBIStress_Run_HistoryColumnCollection = ColumnCollection;
                }
            }
            catch (Exception ex)
            {
                // Any failure during loading is only logged. The instance keeps whatever
                // properties were set before the exception.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Dispatched so the busy indicator is cleared on the UI thread on every exit,
                // including the null-plan return.
                ApplicationDispatcher.Instance.Dispatch(() =>
               {
                   Is_BusyModel.SetBusyIndicator(false);
               });
            }
        }
    }
}
