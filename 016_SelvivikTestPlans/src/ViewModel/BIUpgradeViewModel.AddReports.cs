using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using Telerik.Windows.Controls;
using EStatus = Selvivik.CommonControls.Model.Upgrade.EStatus;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// What adding report pairs (AddReports, LoadReports, Edit_Report_Parameters, ImportReports)
    /// asks of its own class: the pairs of a chosen item, their benchmark and check, the import's
    /// catalog look-ups and messages, and the end of each step.
    /// </summary>
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>Adds report pairs: "Browse" through the reports browser, "Search" through the search of a
        /// Tableau connection's workbooks (the browser for a connection of another kind).</summary>
        public Selvivik.Common.Command.DelegateCommand<string> AddReportsCommand
        {
            get { return _addReportsCommand ?? (_addReportsCommand = new Selvivik.Common.Command.DelegateCommand<string>(AddReportsAction)); }
        }

        /// <summary>Adds the report pairs of the items chosen in a search of the first connection.</summary>
        public Selvivik.Common.Command.DelegateCommand<object> TableauSearchCommand
        {
            get { return _TableauSearchCommand ?? (_TableauSearchCommand = new Selvivik.Common.Command.DelegateCommand<object>(p => SearchReportsAction())); }
        }

        /// <summary>Opens the reports browser on the report pair or report run given.</summary>
        public Selvivik.Common.Command.DelegateCommand<object> BrowseReportsCommand
        {
            get { return _browseReportsCommand ?? (_browseReportsCommand = new Selvivik.Common.Command.DelegateCommand<object>(p => LoadReports(p))); }
        }

        /// <summary>Adds the report pairs of the URLs in a text file.</summary>
        public Selvivik.Common.Command.DelegateCommand ImportGoUrlsCommand
        {
            get { return _importGoUrlsCommand ?? (_importGoUrlsCommand = new Selvivik.Common.Command.DelegateCommand(() => ImportReports())); }
        }

        /// <summary>Edits the parameters of the report pair given.</summary>
        public Selvivik.Common.Command.DelegateCommand<object> EditParametersCommand
        {
            get { return _EditParameters ?? (_EditParameters = new Selvivik.Common.Command.DelegateCommand<object>(p => { if (p is UpgradeCompareModel) Edit_Report_Parameters(p); })); }
        }

        /// <summary>Checks the ticked report pairs on both connections.</summary>
        public Selvivik.Common.Command.DelegateCommand VerifyReportsCommand
        {
            get { return _verifyReportsCommand ?? (_verifyReportsCommand = new Selvivik.Common.Command.DelegateCommand(VerifyReportsAction)); }
        }

        /// <summary>Benchmarks the ticked report pairs again.</summary>
        public Selvivik.Common.Command.DelegateCommand RefreshBenchmarkCommand
        {
            get { return _refreshBenchmarkCommand ?? (_refreshBenchmarkCommand = new Selvivik.Common.Command.DelegateCommand(() => BenchmarkModels(ReportsCollection.Where(IsReportSelected).ToList()))); }
        }

        private async void VerifyReportsAction()
        {
            List<UpgradeCompareModel> ticked = ReportsCollection.Where(IsReportSelected).ToList();
            if (ticked.Count == 0)
            {
                NoReportSelected();
                return;
            }
            Is_BusyModel.SetBusyIndicator(true, "Verifying ...");
            try
            {
                await Verify(ticked, true);
                ShowVerifySummary(ticked.Count(r => r.Status == EStatus.Error));
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private void AddReportsAction(string how)
        {
            if (BIConnectionOne == null || BIConnectionTwo == null)
            {
                RadWindow.Alert(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV003"));
                return;
            }
            if (how == "Search" && BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                SearchReportsAction();
            else
                LoadReports((object)null);
        }

        /// <summary>
        /// The search of the first (Tableau) connection's workbooks; each item chosen becomes a
        /// report pair.
        /// </summary>
        private void SearchReportsAction()
        {
            if (BIConnectionOne == null || BIConnectionTwo == null)
                return;
            RadWindow window = new RadWindow
            {
                Header = "Search",
                Height = 500,
                Width = 750,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            TableauSearch search = new TableauSearch(TPType.Upgrade, BIConnectionOne, Settings.DefaultFormat);
            window.Content = search;
            window.ShowDialog();
            foreach (BIModel selected in search.Selected_List)
                AddReports(selected);
        }

        /// <summary>
        /// The report pair of one catalog item of the first connection, compared with the same
        /// path on the second, in the plan's default format when the report offers it.
        /// </summary>
        private Task<UpgradeCompareModelCollection> AddReportsToCollection(BIModel model)
        {
            return Task.Run(() =>
            {
                UpgradeCompareModel pair = new UpgradeCompareModel
                {
                    TestPlan = TestPlan,
                    Name = model.Name,
                    ReportPath = model.Paths,
                    ModelType = model.ModelType,
                    ConnectionOneModel = BIConnectionOne,
                    ConnectionTwoModel = BIConnectionTwo,
                    tableau_content_url = model.tableau_content_url
                };
                pair.SelectedFormat = pair.FormatCollection.Where(IsDefaultFormat).FirstOrDefault() ?? pair.FormatCollection.FirstOrDefault();
                return new UpgradeCompareModelCollection(pair);
            });
        }

        /// <summary>
        /// The benchmark of the pairs added (Benchmark), which a new stop token guards when no run
        /// is in progress.
        /// </summary>
        private Task BenchmarkModels(List<UpgradeCompareModel> models)
        {
            if (!IsStopEnable)
                Task_Canceller = new System.Threading.CancellationTokenSource();
            return Benchmark(models);
        }

        /// <summary>
        /// True once the stop of the current work is asked for.
        /// </summary>
        private bool VerifyCancellationToken()
        {
            return Task_Canceller != null && Task_Canceller.IsCancellationRequested;
        }

        /// <summary>
        /// Checks that each pair's report loads from the first connection (and from the second
        /// too when asked): Verified when it does, else Error with the reason.
        /// </summary>
        private Task Verify(List<UpgradeCompareModel> models, bool bothConnections)
        {
            return Task.Run(() =>
            {
                foreach (UpgradeCompareModel pair in models)
                {
                    UpgradeRunModel check = new UpgradeRunModel { Model = pair, Settings = Settings, Test_Plan = TestPlan, PreRunModel = new RunModel(), PostRunModel = new RunModel() };
                    try
                    {
                        check.RunPreUpgrade();
                        if (bothConnections)
                            check.RunPostUpgrade();
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        check.PreRunModel.Status = EStatus.Error;
                        check.PreRunModel.Error = ex.Message;
                    }
                    bool failed = check.PreRunModel.Status == EStatus.Error || (bothConnections && check.PostRunModel.Status == EStatus.Error);
                    pair.Status = failed ? EStatus.Error : EStatus.Verified;
                }
            });
        }

        private void ShowVerifySummary(int count)
        {
            if (GlobalSharedData.Instance.IsServer)
                return;
            ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(count == 0
                ? "All reports were verified."
                : string.Format("{0} report(s) failed the verification.", count)));
        }

        /// <summary>
        /// Shows the pairs added, after the plan's own.
        /// </summary>
        private void ShowReportsAsync(UpgradeCompareModelCollection collection)
        {
            ApplicationDispatcher.Instance.Dispatch(() => ReportsCollection.Add(collection));
        }

        private void AddReportsFinished()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        private void LoadReportsFinished()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        private void EditParametersFinished()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Adds the default values of the report's prompts to its parameters and lists these for
        /// the parameter editor.
        /// </summary>
        private async Task CreateParameterCollection(UpgradeCompareModel model)
        {
            CognosPromptModelCollection prompts = await Task.Run(() =>
            {
                model.CreateParameterCollection(Settings.TimeOut);
                return GetCognosPrompts(model);
            });
            FillParameterCollection(model, prompts);
        }

        private static bool IsFormatKey(KeyVal k)
        {
            return k.Key.ToUpper() == "FORMAT";
        }

        private static bool IsDashboardKey(KeyVal k)
        {
            return k.Key.ToUpper() == "DASHBOARD";
        }

        private static bool IsNameKey(KeyVal k)
        {
            return k.Key.ToUpper() == "NAME";
        }

        private bool IsDefaultTableauFormat(string f)
        {
            return f.Equals(Settings.DefaultFormat);
        }

        private bool IsDefaultMicroStrategyFormat(string f)
        {
            return f.Equals(Settings.DefaultFormat);
        }

        private static bool IsSameSelectorModel(SelectorModel x, SelectorModel model)
        {
            return x.Id == model.Id && x.Report_Name == model.Report_Name;
        }

        private static bool IsCombinationColumn(ColumnViewSelector column)
        {
            return column.Child_Collection != null && column.Child_Collection.Count > 0;
        }

        private static bool IsSameReport(UpgradeCompareModel x, UpgradeCompareModel report)
        {
            return x.ReportPath == report.ReportPath && x.Page == report.Page && x.Parameters == report.Parameters;
        }

        private void PrepareImport()
        {
            Is_BusyModel.SetBusyIndicator(true, "Importing ...");
        }

        private void ShowInvalidUrlMessage(int line)
        {
            Logger4Net.Write(LogLevel.Warn, string.Format("Import: line {0} is not a valid report URL.", line));
            if (!GlobalSharedData.Instance.IsServer)
                RadWindow.Alert(string.Format("Line {0} is not a valid report URL. The import stopped there.", line));
        }

        private void ShowNoReportsFoundMessage()
        {
            if (!GlobalSharedData.Instance.IsServer)
                RadWindow.Alert("No reports were found in the file.");
        }

        private void ShowImportFailedMessage(int line)
        {
            Logger4Net.Write(LogLevel.Error, string.Format("Import failed at line {0}.", line));
            if (!GlobalSharedData.Instance.IsServer)
                RadWindow.Alert(string.Format("The import failed at line {0}.", line));
        }

        private void HandleImportCancelled(OperationCanceledException ex)
        {
            Logger4Net.Write(LogLevel.Info, string.Format("{0} import cancelled", TestPlan.Name));
            Logger4Net.WriteException(ex);
        }

        private void HandleImportError(Exception ex)
        {
            Logger4Net.WriteException(ex);
            if (!GlobalSharedData.Instance.IsServer)
                RadWindow.Alert(ex.Message);
        }

        /// <summary>
        /// Saves the imported pairs with the plan.
        /// </summary>
        private Task ProcessImportedReports(UpgradeCompareModelCollection collection)
        {
            return SaveReportsCollection(collection.ToList());
        }

        private void OnImportProcessed()
        {
            OnPropertyChanged(() => ReportsCollection);
        }

        private void OnImportFinished()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Reads the selectors (prompts and view selectors) of the report.
        /// </summary>
        private void LoadSelectors(UpgradeCompareModel model)
        {
            model.ExtractSelectors();
        }

        /// <summary>
        /// The report with the reports it drills down to on the first connection, each a pair.
        /// </summary>
        private UpgradeCompareModelCollection GetDrillDownReports(UpgradeCompareModel model, int drilldown)
        {
            UpgradeCompareModelCollection reports = new UpgradeCompareModelCollection(model);
            BIModelCollection targets = BIServiceContext.Instance.GetDrillDownReports(model.ConnectionOneModel, model.ReportPath, model.SelectedFormat);
            AddPairs(targets, model, reports);
            return reports;
        }

        /// <summary>
        /// The report with the reports it drills down to, on a Cognos first connection.
        /// </summary>
        private UpgradeCompareModelCollection GetCognosDrillDownReports(UpgradeCompareModel model, int drilldown)
        {
            UpgradeCompareModelCollection reports = new UpgradeCompareModelCollection(model);
            BIModelCollection targets = CognosServiceContext.Instance.GetDrillDownReports(model.ConnectionOneModel, model.ReportPath, model.SelectedFormat, Settings.TimeOut);
            AddPairs(targets, model, reports);
            return reports;
        }

        /// <summary>
        /// The reports of a dashboard page of the first connection, each a pair.
        /// </summary>
        private UpgradeCompareModelCollection GetDashboardReports(UpgradeCompareModel dashboard)
        {
            BIModel page = (BIModel)BIConnectionOne.Clone();
            page.Paths = dashboard.ReportPath;
            BIServiceContext.Instance.ExtractDashboardReportList(page);
            UpgradeCompareModelCollection reports = new UpgradeCompareModelCollection();
            AddPairs(page.Children, dashboard, reports);
            return reports;
        }

        /// <summary>
        /// The reports of a Tableau project of the first connection, each a pair.
        /// </summary>
        private UpgradeCompareModelCollection GetTableauReports(UpgradeCompareModel project)
        {
            BIModel node = (BIModel)BIConnectionOne.Clone();
            node.ModelType = BIModelType.TableauProject;
            node.Paths = project.ReportPath;
            node.Project_Id = project.Project_Id;
            UpgradeCompareModelCollection reports = new UpgradeCompareModelCollection();
            AddPairs(TableauServiceContext.Instance.GetBIModelChildren(node, ""), project, reports);
            return reports;
        }

        private void AddPairs(IEnumerable<BIModel> targets, UpgradeCompareModel from, UpgradeCompareModelCollection reports)
        {
            if (targets == null)
                return;
            foreach (BIModel target in targets.ToList())
            {
                reports.Add(new UpgradeCompareModel
                {
                    TestPlan = TestPlan,
                    Name = target.Name,
                    ReportPath = target.Paths,
                    ModelType = target.ModelType,
                    Dashboard = from.Dashboard,
                    Page = from.Page,
                    ConnectionOneModel = BIConnectionOne,
                    ConnectionTwoModel = BIConnectionTwo,
                    SelectedFormat = from.SelectedFormat
                });
            }
        }

        /// <summary>
        /// The pair of a Business Objects document named in an imported URL.
        /// </summary>
        private void ImportSapBoReport(string docId, string sidType, string reportType, string reportPath, KeyValCollection kvCollection, UpgradeCompareModelCollection collection)
        {
            UpgradeCompareModel report = new UpgradeCompareModel
            {
                TestPlan = TestPlan,
                sap_Report_CUID = docId,
                ReportPath = string.IsNullOrEmpty(reportPath) ? docId : reportPath,
                Name = string.IsNullOrEmpty(reportPath) ? docId : System.IO.Path.GetFileName(reportPath),
                Parameters = kvCollection.DashboardParameters,
                ConnectionOneModel = BIConnectionOne,
                ConnectionTwoModel = BIConnectionTwo
            };
            BIModelType type;
            report.ModelType = Enum.TryParse(reportType, true, out type) ? type : BIModelType.WebI;
            report.SelectedFormat = report.FormatCollection.Where(IsDefaultFormat).FirstOrDefault() ?? report.FormatCollection.FirstOrDefault();
            ApplicationDispatcher.Instance.Dispatch(() => ReportsCollection.Add(report));
            collection.Add(report);
        }

        /// <summary>
        /// Fills the pair of a Cognos report named in an imported URL.
        /// </summary>
        private void LoadCognosReport(UpgradeCompareModel report, string docId, KeyValCollection kvCollection)
        {
            string reportPath = GetValue(kvCollection, IsReportPathKey);
            report.TestPlan = TestPlan;
            report.sap_Report_CUID = docId;
            report.ReportPath = string.IsNullOrEmpty(reportPath) ? docId : reportPath;
            report.Name = System.IO.Path.GetFileName(report.ReportPath);
            report.ModelType = BIModelType.Report;
            report.ConnectionOneModel = BIConnectionOne;
            report.ConnectionTwoModel = BIConnectionTwo;
            report.SelectedFormat = report.FormatCollection.Where(IsDefaultFormat).FirstOrDefault() ?? report.FormatCollection.FirstOrDefault();
        }

        /// <summary>
        /// Checks the sessions of both connections (an OBIEE connection then gets its cookies);
        /// false as soon as one fails.
        /// </summary>
        private async Task<bool> CheckConnections()
        {
            foreach (BIModel connection in new[] { BIConnectionOne, BIConnectionTwo })
            {
                List<BIModel> users = new List<BIModel> { connection };
                bool connected = true;
                switch (connection.BI_Type.softwareType)
                {
                    case BISoftware.OBIEE:
                        connected = await BIServiceContext.Instance.CheckBISession(users);
                        break;
                    case BISoftware.BUSINESS_OBJECTS:
                        connected = await SAPBOServiceContext.Instance.CheckBISession(users);
                        break;
                    case BISoftware.COGNOS:
                        connected = await CognosServiceContext.Instance.CheckBISession(users);
                        break;
                    case BISoftware.TABLEAU:
                        connected = await TableauServiceContext.Instance.CheckBISession(users);
                        break;
                    case BISoftware.BI_PUBLISHER:
                        connected = await BIPublisherServiceContext.Instance.CheckBISession(users);
                        break;
                    case BISoftware.MICROSTRATEGY:
                        connected = await MicroStrategyServiceContext.Instance.CheckBISession(users);
                        break;
                }
                if (!connected)
                    return false;
                if (connection.BI_Type.softwareType == BISoftware.OBIEE)
                    await Cookie_Container.CreateUsersCookie(users, Settings.TimeOut, false);
            }
            return true;
        }

        /// <summary>
        /// Shows the pairs chosen in the reports browser and saves them with the plan.
        /// </summary>
        private void ProcessConfiguration(List<UpgradeCompareModel> models)
        {
            ApplicationDispatcher.Instance.Dispatch(() => ReportsCollection.Add(new UpgradeCompareModelCollection(models)));
            SaveReportsCollection(models).Wait();
        }

        /// <summary>
        /// Reads the sheets of a Tableau workbook pair from the connection given.
        /// </summary>
        private void PopulateSheets(BIModel connection, UpgradeCompareModel report)
        {
            report.PopulateSheets(connection);
        }
    }
}
