/*
 * Imports a user-chosen text file of report URLs, one per line, and turns each line into one or
 * more UpgradeCompareModel entries that compare the first BI connection with the second.
 * ImportReports checks the session of BIConnectionOne and reads the file line by line. It parses
 * each line with the URL parser for that connection's software type and builds a model that is
 * added directly, expanded by AddSelectorCombinations, or merged by AddNewReports. Every model
 * goes both into the view model's ReportsCollection and into a local collection. Once the file is
 * read, that collection is optionally benchmarked and verified and then handed to
 * ProcessImportedReports. Messages and start and end hooks are dispatched to the UI through
 * ApplicationDispatcher, while selector, drill-down and dashboard loading runs on Task.Run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Microsoft.Win32;

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// A bad line stops the whole import at that line. Models already found stay in
        /// ReportsCollection but are not verified or processed. Once the outer try is entered,
        /// OnImportFinished is dispatched on every path, but OnImportProcessed is dispatched only
        /// after processing has started.
        /// </summary>
        private async void ImportReports()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.FileName = "Import";
            dialog.DefaultExt = ".txt";
            dialog.Filter = string.Format("Documents ({0})|*{0}", ".txt");
            bool? result = dialog.ShowDialog();
            // Cancelling the dialog returns before anything is marked busy or prepared.
            if (!result.Value)
                return;

            Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
            // Starts as true, so a software type without a branch below goes on without any
            // session check.
            bool isConnected = true;
            if (BIConnectionOne.BI_Type.softwareType == BISoftware.OBIEE)
                isConnected = await BIServiceContext.Instance.CheckBISession(new List<BIModel> { BIConnectionOne });
            else if (BIConnectionOne.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                isConnected = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel> { BIConnectionOne });
            else if (BIConnectionOne.BI_Type.softwareType == BISoftware.COGNOS)
                isConnected = await CognosServiceContext.Instance.CheckBISession(new List<BIModel> { BIConnectionOne });
            else if (BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                isConnected = await TableauServiceContext.Instance.CheckBISession(new List<BIModel> { BIConnectionOne });
            else if (BIConnectionOne.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                isConnected = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { BIConnectionOne });
            else if (BIConnectionOne.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                isConnected = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { BIConnectionOne });

            // A failed session check only clears the busy indicator. PrepareImport and
            // OnImportFinished are never dispatched on this path, so no import state was begun.
            if (!isConnected)
            {
                Is_BusyModel.SetBusyIndicator(false);
                return;
            }

            // For OBIEE only, a user cookie is created for the first connection with the
            // configured time-out before any line is resolved.
            if (BIConnectionOne != null && BIConnectionOne.BI_Type.softwareType == BISoftware.OBIEE)
                await Cookie_Container.CreateUsersCookie(new List<BIModel> { BIConnectionOne }, Settings.TimeOut, false);

            // Dispatched before reading. It is paired with OnImportFinished in the outer finally
            // block.
            ApplicationDispatcher.Instance.Dispatch(() => PrepareImport());
            // Holds only this import's models and is what verification and processing later see.
            // ReportsCollection receives the same models as each one is found.
            UpgradeCompareModelCollection collection = new UpgradeCompareModelCollection();
            int lineCount = 0;
            try
            {
                try
                {
                    File.ReadAllLines(dialog.FileName);
                    using (StreamReader reader = new StreamReader(dialog.FileName))
                    {
                        string line = string.Empty;
                        while ((line = reader.ReadLine()) != null)
                        {
                            lineCount++;
                            // Blank lines and lines whose trimmed text starts with -- are skipped
                            // without any message.
                            if (string.IsNullOrEmpty(line.Trim()) || line.Trim().StartsWith("--"))
                                continue;

                            KeyValCollection kvCollection = new KeyValCollection();
                            if (BIConnectionOne.BI_Type.softwareType == BISoftware.OBIEE || BIConnectionOne.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                            {
                                kvCollection = HttpWebUtility.ParseUrl(line, true);
                                // The URL type is the first parsed entry's value between its first
                                // and any second '?', with a trailing comma dropped, so a value
                                // ending in 'saw.dll?Go,' gives 'Go'. A value with no '?' throws
                                // here, and the outer catch reports it as a failed import at this
                                // line.
                                string urlType = kvCollection[0].Value.ToString().Split('?')[1].Trim();
                                if (urlType.EndsWith(","))
                                    urlType = urlType.Substring(0, urlType.Length - 1);
                                // Empty types are skipped silently. Types other than GO and
                                // DASHBOARD pass through both branches below and add nothing.
                                if (string.IsNullOrEmpty(urlType.Trim()))
                                    continue;

                                // Upper-casing makes 'go', 'Go' and 'GO' all match.
                                if (urlType.ToUpper() == "GO")
                                {
                                    string reportPath = GetValue(kvCollection, IsReportPathKey);
                                    string selectedFormat = GetValue(kvCollection, IsFormatKey);
                                    string modelType = GetValue(kvCollection, IsModelTypeKey);
                                    string dashboard = GetValue(kvCollection, IsDashboardKey);
                                    string page = GetValue(kvCollection, IsPageKey);
                                    string name = GetValue(kvCollection, IsNameKey);
                                    // The report path is required. Without one, the import stops
                                    // after showing the line number, and the models found so far
                                    // are not processed.
                                    if (string.IsNullOrEmpty(reportPath))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() => ShowInvalidUrlMessage(lineCount));
                                        return;
                                    }

                                    UpgradeCompareModel importModel = new UpgradeCompareModel();
                                    importModel.TestPlan = TestPlan;
                                    importModel.ReportPath = reportPath;
                                    importModel.Parameters = kvCollection.DashboardParameters;
                                    importModel.ConnectionOneModel = BIConnectionOne;
                                    importModel.ConnectionTwoModel = BIConnectionTwo;
                                    importModel.Dashboard = dashboard;
                                    importModel.Page = page;
                                    importModel.Name = name;
                                    try
                                    {
                                        // Enum.Parse here is case-sensitive. Any failure,
                                        // including a missing or unknown model_type, leaves the
                                        // model as a Report.
                                        importModel.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), modelType.ToString());
                                    }
                                    catch
                                    {
                                        importModel.ModelType = BIModelType.Report;
                                    }
                                    try
                                    {
                                        // Takes the first format in the model's own list that is
                                        // spelled exactly as in the URL, and uses PDF when none
                                        // matches. An exception during the search instead takes
                                        // the first format that IsDefaultFormat accepts.
                                        importModel.SelectedFormat = importModel.FormatCollection.Where(format => MatchesFormat(format, selectedFormat)).FirstOrDefault();
                                        if (string.IsNullOrEmpty(importModel.SelectedFormat))
                                            importModel.SelectedFormat = "PDF";
                                    }
                                    catch
                                    {
                                        importModel.SelectedFormat = importModel.FormatCollection.Where(IsDefaultFormat).FirstOrDefault();
                                    }

                                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                                    // Selectors are loaded only when combinations are enabled.
                                    // AddSelectorCombinations runs either way and adds the model
                                    // alone when it has no selectors.
                                    if (Settings.SelectorCombinations)
                                        await Task.Run(() => LoadSelectors(importModel));
                                    AddSelectorCombinations(importModel, collection);

                                    int drilldown = 0;
                                    // Drill-down reports found for the model, with a drilldown
                                    // value of 0, go through AddNewReports. Reports already in
                                    // this import's collection are therefore not added a second
                                    // time.
                                    UpgradeCompareModelCollection drillDownReports = await Task.Run(() => GetDrillDownReports(importModel, drilldown));
                                    AddNewReports(drillDownReports, collection);
                                }
                                else if (urlType.ToUpper() == "DASHBOARD")
                                {
                                    // Swaps the configured dashboard folder segment for _portal
                                    // and adds a missing trailing slash. If the setting were Dash,
                                    // '/shared/Dash/Sales' would become '/shared/_portal/Sales/'.
                                    string dashboardText = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                                    string dashboardPath = GetValue(kvCollection, IsDashboardKey).Replace("/" + dashboardText + "/", "/_portal/");
                                    if (!string.IsNullOrEmpty(dashboardPath) && !dashboardPath.EndsWith("/"))
                                        dashboardPath += "/";
                                    // A missing dashboard path ends the import at this line, as
                                    // with a missing report path.
                                    if (string.IsNullOrEmpty(dashboardPath))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() => ShowInvalidUrlMessage(lineCount));
                                        return;
                                    }
                                    string page = GetValue(kvCollection, IsPageKey);

                                    // This model is only the input to GetDashboardReports. It is
                                    // never added itself; only the reports returned for it are.
                                    UpgradeCompareModel upgradeModel = new UpgradeCompareModel();
                                    upgradeModel.TestPlan = TestPlan;
                                    upgradeModel.ReportPath = dashboardPath;
                                    upgradeModel.ConnectionOneModel = BIConnectionOne;
                                    upgradeModel.Dashboard = dashboardPath;
                                    upgradeModel.Page = page;
                                    upgradeModel.Parameters = kvCollection.DashboardParameters;

                                    Is_BusyModel.SetBusyIndicator(true, "Loading Reports...");
                                    UpgradeCompareModelCollection dashboardReports = await Task.Run(() => GetDashboardReports(upgradeModel));
                                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                                    // Each dashboard report gets the same selector expansion as a
                                    // GO report, but no drill-down lookup.
                                    foreach (UpgradeCompareModel reportModel in dashboardReports)
                                    {
                                        if (Settings.SelectorCombinations)
                                            await Task.Run(() => LoadSelectors(reportModel));
                                        AddSelectorCombinations(reportModel, collection);
                                    }
                                }
                            }
                            else if (BIConnectionOne.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                            {
                                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                                // Business Objects lines are parsed with their own URL parser, and
                                // a document id is required.
                                kvCollection = SAPHttpWebUtility.ParseUrl(line, true);
                                string docId = GetValue(kvCollection, IsDocIdKey);
                                string sidType = GetValue(kvCollection, IsSidTypeKey);
                                string reportType = GetValue(kvCollection, IsReportTypeKey);
                                string reportPath = GetValue(kvCollection, IsReportPathKey);
                                if (string.IsNullOrEmpty(docId))
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() => ShowInvalidUrlMessage(lineCount));
                                    return;
                                }
                                // ImportSapBoReport runs off the UI thread and receives the parsed
                                // values and the collection. This branch adds nothing to either
                                // list itself.
                                await Task.Run(() => ImportSapBoReport(docId, sidType, reportType, reportPath, kvCollection, collection));
                            }
                            else if (BIConnectionOne.BI_Type.softwareType == BISoftware.COGNOS)
                            {
                                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                                kvCollection = CognosHttpWebUtility.ParseUrl(line, true);
                                string docId = GetValue(kvCollection, IsDocIdKey);
                                if (string.IsNullOrEmpty(docId))
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() => ShowInvalidUrlMessage(lineCount));
                                    return;
                                }
                                UpgradeCompareModel reportModel = new UpgradeCompareModel();
                                // LoadCognosReport fills the new, empty model from the document id
                                // and parsed values. This model reaches the collection only
                                // through what GetCognosDrillDownReports returns, filtered by
                                // AddNewReports.
                                await Task.Run(() => LoadCognosReport(reportModel, docId, kvCollection));

                                int drilldown = 0;
                                UpgradeCompareModelCollection drillDownReports = await Task.Run(() => GetCognosDrillDownReports(reportModel, drilldown));
                                AddNewReports(drillDownReports, collection);
                            }
                            else if (BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                                kvCollection = TableauHttpWebUtility.ParseUrl(line, true);
                                string reportPath = GetValue(kvCollection, IsReportPathKey);
                                string contentUrl = GetValue(kvCollection, IsTableauContentUrlKey);
                                string projectId = GetValue(kvCollection, IsProjectIdKey);
                                string workbookId = GetValue(kvCollection, IsWorkbookIdKey);
                                string userId = GetValue(kvCollection, IsTabUserIdKey);
                                string viewId = GetValue(kvCollection, IsViewIdKey);
                                string siteId = GetValue(kvCollection, IsSiteIdKey);
                                string reportCuid = GetValue(kvCollection, IsSapItemCuidKey);
                                string modelType = GetValue(kvCollection, IsModelTypeKey);
                                string page = GetValue(kvCollection, IsPageKey);
                                string selectedFormat = GetValue(kvCollection, IsFormatKey);
                                // Keeps the content URL from its first '/' onward and puts the
                                // connection's Bi_namespace in front. With namespace 'new',
                                // 'old/views/Book' becomes 'new/views/Book'. Values without '/'
                                // are left as they are.
                                if (!string.IsNullOrEmpty(contentUrl) && contentUrl.Contains("/"))
                                    contentUrl = BIConnectionOne.Bi_namespace + contentUrl.Substring(contentUrl.IndexOf("/"));
                                if (string.IsNullOrEmpty(reportPath))
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() => ShowInvalidUrlMessage(lineCount));
                                    return;
                                }

                                UpgradeCompareModel reportModel = new UpgradeCompareModel();
                                reportModel.TestPlan = TestPlan;
                                reportModel.ReportPath = reportPath;
                                reportModel.ConnectionOneModel = BIConnectionOne;
                                reportModel.ConnectionTwoModel = BIConnectionTwo;
                                reportModel.Parameters = kvCollection.TableauParameters;
                                reportModel.Page = page;
                                reportModel.Project_Id = projectId;
                                reportModel.Workbook_id = workbookId;
                                reportModel.Tab_User_id = userId;
                                reportModel.View_id = viewId;
                                reportModel.SiteId = siteId;
                                reportModel.sap_Report_CUID = reportCuid;
                                reportModel.tableau_content_url = contentUrl;
                                try
                                {
                                    reportModel.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), modelType.ToString());
                                }
                                catch
                                {
                                    // An unparsable or missing model type makes the line a Tableau
                                    // workbook.
                                    reportModel.ModelType = BIModelType.TableauWorkbook;
                                }
                                try
                                {
                                    // Unlike the GO branch, there is no PDF default here, so an
                                    // unmatched format leaves SelectedFormat null. Only an
                                    // exception falls back to IsDefaultTableauFormat.
                                    reportModel.SelectedFormat = reportModel.FormatCollection.Where(format => MatchesFormat(format, selectedFormat)).FirstOrDefault();
                                }
                                catch
                                {
                                    reportModel.SelectedFormat = reportModel.FormatCollection.Where(IsDefaultTableauFormat).FirstOrDefault();
                                }

                                if (reportModel.ModelType == BIModelType.TableauWorkbook)
                                {
                                    reportModel.Data_ResultSet = Settings.Data_ResultSet;
                                    // PopulateSheets receives a clone of the first connection that
                                    // carries the workbook's content URL. BIConnectionOne's own
                                    // content URL is not assigned here.
                                    BIModel connection = (BIModel)BIConnectionOne.Clone();
                                    connection.tableau_content_url = reportModel.tableau_content_url;
                                    PopulateSheets(connection, reportModel);
                                }
                                else
                                {
                                    // The Sheets result type is kept only for workbooks; other
                                    // model types get Default instead. Every other setting passes
                                    // through unchanged.
                                    reportModel.Data_ResultSet = Settings.Data_ResultSet == ResultDataType.Sheets ? ResultDataType.Default : Settings.Data_ResultSet;
                                }

                                // A project is expanded into the reports GetTableauReports
                                // returns. The project model itself is not added to either list.
                                if (reportModel.ModelType == BIModelType.TableauProject)
                                {
                                    UpgradeCompareModelCollection tableauReports = await Task.Run(() => GetTableauReports(reportModel));
                                    ReportsCollection.Add(tableauReports);
                                    collection.Add(tableauReports);
                                }
                                else
                                {
                                    ReportsCollection.Add(reportModel);
                                    collection.Add(reportModel);
                                }
                            }
                            else if (BIConnectionOne.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                            {
                                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                                kvCollection = MicroHttpWebUtility.ParseUrl(line, true);
                                string reportPath = GetValue(kvCollection, IsReportPathKey);
                                string contentUrl = GetValue(kvCollection, IsTableauContentUrlKey);
                                string projectId = GetValue(kvCollection, IsProjectIdKey);
                                string workbookId = GetValue(kvCollection, IsWorkbookIdKey);
                                string userId = GetValue(kvCollection, IsTabUserIdKey);
                                string viewId = GetValue(kvCollection, IsViewIdKey);
                                string siteId = GetValue(kvCollection, IsSiteIdKey);
                                string reportCuid = GetValue(kvCollection, IsSapItemCuidKey);
                                string modelType = GetValue(kvCollection, IsModelTypeKey);
                                string page = GetValue(kvCollection, IsPageKey);
                                string selectedFormat = GetValue(kvCollection, IsFormatKey);
                                try
                                {
                                    // Without a page, the last segment of the report path becomes
                                    // the page, so '/Shared/Sales/' gives 'Sales'. Errors here are
                                    // swallowed, and the check below then rejects a missing path.
                                    if (string.IsNullOrEmpty(page))
                                        page = Path.GetFileName(reportPath.TrimEnd('/').TrimEnd('\\'));
                                }
                                catch
                                {
                                }
                                if (string.IsNullOrEmpty(reportPath))
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() => ShowInvalidUrlMessage(lineCount));
                                    return;
                                }

                                // Unlike Tableau, the parameters are URL-decoded before they are
                                // stored.
                                UpgradeCompareModel reportModel = new UpgradeCompareModel
                                {
                                    TestPlan = TestPlan,
                                    ReportPath = reportPath,
                                    ConnectionOneModel = BIConnectionOne,
                                    ConnectionTwoModel = BIConnectionTwo,
                                    Parameters = HttpUtility.UrlDecode(kvCollection.TableauParameters),
                                    Page = page,
                                    Project_Id = projectId,
                                    Workbook_id = workbookId,
                                    Tab_User_id = userId,
                                    View_id = viewId,
                                    SiteId = siteId,
                                    sap_Report_CUID = reportCuid,
                                    tableau_content_url = contentUrl
                                };
                                try
                                {
                                    reportModel.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), modelType.ToString());
                                }
                                catch
                                {
                                    // Any failure to parse the model type makes the line a Report.
                                    reportModel.ModelType = BIModelType.Report;
                                }
                                try
                                {
                                    // An unmatched format leaves SelectedFormat null. Only an
                                    // exception uses IsDefaultMicroStrategyFormat.
                                    reportModel.SelectedFormat = reportModel.FormatCollection.Where(format => MatchesFormat(format, selectedFormat)).FirstOrDefault();
                                }
                                catch
                                {
                                    reportModel.SelectedFormat = reportModel.FormatCollection.Where(IsDefaultMicroStrategyFormat).FirstOrDefault();
                                }

                                // Folder and project models are parsed and validated, but they are
                                // not added to either list.
                                if (reportModel.ModelType != BIModelType.MicroStrategyFolder && reportModel.ModelType != BIModelType.MicroStrategyProject)
                                {
                                    ReportsCollection.Add(reportModel);
                                    collection.Add(reportModel);
                                }
                            }
                        }
                    }

                    // An import that found nothing shows a message and returns. OnImportProcessed
                    // is not dispatched on this path.
                    if (collection.Count <= 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => ShowNoReportsFoundMessage());
                        return;
                    }

                    try
                    {
                        try
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                            ConfigurationHelper.SetCultureSettings();
                            // When auto benchmark or verify is on, Tableau imports are benchmarked
                            // before being verified, and other types are only verified. Both calls
                            // receive a list copy of the collection.
                            if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                            {
                                if (BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                                    await BenchmarkModels(collection.ToList());
                                await Verify(collection.ToList(), false);
                            }
                            // Processing runs on a worker thread after any verification has
                            // finished.
                            await Task.Run(() => ProcessImportedReports(collection));
                        }
                        catch (OperationCanceledException ex)
                        {
                            // Cancellation is reported apart from other failures. Both are shown
                            // through the dispatcher, and neither reaches the outer catch.
                            ApplicationDispatcher.Instance.Dispatch(() => HandleImportCancelled(ex));
                        }
                        catch (Exception ex)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() => HandleImportError(ex));
                        }
                    }
                    finally
                    {
                        // Dispatched once processing has started, whether it succeeded, was
                        // cancelled or failed.
                        ApplicationDispatcher.Instance.Dispatch(() => OnImportProcessed());
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading or parsing lines lands here. lineCount then
                    // holds the last line read, which the message names.
                    ApplicationDispatcher.Instance.Dispatch(() => ShowImportFailedMessage(lineCount));
                }
            }
            finally
            {
                // Runs after every exit past this point, including the early returns for invalid
                // URLs and empty imports.
                ApplicationDispatcher.Instance.Dispatch(() => OnImportFinished());
            }
        }
    
        /// <summary>
        /// Adds one model per selection combination of each selector model, or the model itself
        /// when it has no selectors. Combinations for different selector models add up rather than
        /// multiply: selector models with 3 and 2 views give 5 clones. When selectors exist, the
        /// original model is not added.
        /// </summary>
        private void AddSelectorCombinations(UpgradeCompareModel model, UpgradeCompareModelCollection collection)
        {
            if (model.SelectorModel_Collection != null && model.SelectorModel_Collection.Count > 0)
            {
                foreach (SelectorModel selectorModel in model.SelectorModel_Collection)
                {
                    // Serialises all of the model's selectors for each selector model. Every
                    // combination below deserialises its own set from this XML, so changing one
                    // combination's selections leaves the others and the source model as they are.
                    string selectorsXml = XmlHelper.Serialize(model.SelectorModel_Collection);
                    SelectorModelCollection selectors = XmlHelper.Deserialize<SelectorModelCollection>(selectorsXml);
                    // Only views and no column selectors: one clone is made per view, with just
                    // that view selected. Views A, B and C give 3 clones.
                    if (selectorModel.ColumnViewSelector_Collection == null || selectorModel.ColumnViewSelector_Collection.Count <= 0)
                    {
                        if (selectorModel.ViewSelector_Collection != null && selectorModel.ViewSelector_Collection.Count > 0)
                        {
                            SelectorModel sourceModel = selectors.Where(x => IsSameSelectorModel(x, selectorModel)).FirstOrDefault();
                            ViewSelectorCollection views = new ViewSelectorCollection(sourceModel.ViewSelector_Collection);
                            foreach (ViewSelector view in views)
                            {
                                UpgradeCompareModel combination = model.Clone();
                                combination.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(selectorsXml);
                                SelectorModel target = combination.SelectorModel_Collection.Where(x => IsSameSelectorModel(x, selectorModel)).FirstOrDefault();
                                // Clears every view in the copy first, so exactly one view ends up
                                // selected.
                                target.ViewSelector_Collection.ToList().ForEach(SelectionFalse);
                                target.ViewSelector_Collection.Where(x => IsSameView(x, view)).FirstOrDefault().Is_Selected = true;
                                // Selections must be set before this call so that the clone's
                                // processed selectors reflect the single choice.
                                combination.ExtractAndProcessSelectors();
                                ReportsCollection.Add(combination);
                                collection.Add(combination);
                            }
                        }
                    }
                    else if (selectorModel.ViewSelector_Collection == null || selectorModel.ViewSelector_Collection.Count <= 0)
                    {
                        if (selectorModel.ColumnViewSelector_Collection != null || selectorModel.ColumnViewSelector_Collection.Count > 0)
                        {
                            SelectorModel sourceModel = selectors.Where(x => IsSameSelectorModel(x, selectorModel)).FirstOrDefault();
                            ColumnViewSelectorCollection columns = new ColumnViewSelectorCollection(sourceModel.ColumnViewSelector_Collection);
                            // Column selectors but no views: one clone is made per grandchild of
                            // each child of each column. A column whose 2 children hold 3 and 2
                            // grandchildren yields 5 clones.
                            foreach (ColumnViewSelector column in columns)
                            {
                                UpgradeCompareModel columnModel = model.Clone();
                                columnModel.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(selectorsXml);
                                SelectorModel columnTarget = columnModel.SelectorModel_Collection.Where(x => IsSameSelectorModel(x, selectorModel)).FirstOrDefault();
                                ColumnViewSelector columnSelector = columnTarget.ColumnViewSelector_Collection.Where(x => IsSameColumn(x, column)).FirstOrDefault();
                                foreach (ColumnViewSelector child in columnSelector.Child_Collection)
                                {
                                    // Grandchildren are read from the matching child in the source
                                    // copy of the column, not from columnModel's copy.
                                    ColumnViewSelector sourceChild = column.Child_Collection.Where(x => IsSameColumn(x, child)).FirstOrDefault();
                                    foreach (ColumnViewSelector grandChild in sourceChild.Child_Collection)
                                    {
                                        UpgradeCompareModel combination = model.Clone();
                                        combination.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(selectorsXml);
                                        SelectorModel target = combination.SelectorModel_Collection.Where(x => IsSameSelectorModel(x, selectorModel)).FirstOrDefault();
                                        target.ColumnViewSelector_Collection.ToList().ForEach(ColumnSelectionFalse);
                                        target.ColumnViewSelector_Collection.Where(x => IsSameColumn(x, column)).FirstOrDefault().Is_Selected = true;
                                        column.Child_Collection.ToList().ForEach(ColumnSelectionFalse);
                                        column.Child_Collection.Where(x => IsSameColumn(x, child)).FirstOrDefault().Is_Selected = true;
                                        child.Child_Collection.ToList().ForEach(ColumnSelectionFalse);
                                        child.Child_Collection.Where(x => IsSameColumn(x, grandChild)).FirstOrDefault().Is_Selected = true;
                                        // The combination's selectors are replaced by an XML copy
                                        // of columnModel's collection as it stands now, after this
                                        // grandchild was marked on columnModel's child.
                                        string columnSelectorsXml = XmlHelper.Serialize(columnModel.SelectorModel_Collection);
                                        combination.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(columnSelectorsXml);
                                        combination.ExtractAndProcessSelectors();
                                        ReportsCollection.Add(combination);
                                        collection.Add(combination);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Both kinds present: every column that IsCombinationColumn accepts is
                        // paired with every view. 2 such columns and 3 views give 6 clones.
                        var pairs = selectorModel.ColumnViewSelector_Collection
                            .Where(IsCombinationColumn)
                            .SelectMany(column => selectorModel.ViewSelector_Collection.Select(view => new { Column = column, View = view }));
                        foreach (var pair in pairs)
                        {
                            UpgradeCompareModel combination = model.Clone();
                            combination.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(selectorsXml);
                            SelectorModel target = combination.SelectorModel_Collection.Where(x => IsSameSelectorModel(x, selectorModel)).FirstOrDefault();
                            // Clears both the view and column selections in the copy, then marks
                            // one of each, so each clone selects exactly the pair.
                            target.ViewSelector_Collection.ToList().ForEach(SelectionFalse);
                            target.ViewSelector_Collection.Where(x => IsSameView(x, pair.View)).FirstOrDefault().Is_Selected = true;
                            target.ColumnViewSelector_Collection.ToList().ForEach(ColumnSelectionFalse);
                            target.ColumnViewSelector_Collection.Where(x => IsSameColumn(x, pair.Column)).FirstOrDefault().Is_Selected = true;
                            combination.ExtractAndProcessSelectors();
                            ReportsCollection.Add(combination);
                            collection.Add(combination);
                        }
                    }
                }
            }
            else
            {
                // A model without selectors is added once, unchanged, to both lists.
                ReportsCollection.Add(model);
                collection.Add(model);
            }
        }

        /// <summary>
        /// Merges reports into this import, dropping any that IsSameReport matches with a model
        /// already in the collection.
        /// </summary>
        private void AddNewReports(UpgradeCompareModelCollection reports, UpgradeCompareModelCollection collection)
        {
            UpgradeCompareModelCollection newReports = new UpgradeCompareModelCollection();
            foreach (UpgradeCompareModel report in reports)
            {
                // Only the existing collection is checked, so two matching reports within the same
                // incoming list are both kept.
                if (collection.Where(x => IsSameReport(x, report)).FirstOrDefault() == null)
                    newReports.Add(report);
            }
            // The filtered reports are added to both lists together, keeping ReportsCollection and
            // this import's collection in step.
            ReportsCollection.Add(newReports);
            collection.Add(newReports);
        }
}
}
