/*
 * Adds BI reports to the test plan's report list. A ReportModel whose BI software is Tableau takes
 * a shortcut: its marks and filters are captured and the capture response is read, with no dialog.
 * Any other call checks the connection and opens a ReportsBrowser dialog, then builds ReportModels
 * according to the software type of the view model's BIModel. Power BI dashboards are split into
 * pages the user picks, and each page is cloned once per selector combination. Tableau in DATA
 * format has its data tables extracted; every other case gets one data-table report per browsed
 * item. The results are appended (except Tableau DATA), optionally benchmarked, and have their
 * baseline data read, while a finally block clears the busy indicator on every exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Report;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using Telerik.Windows.Controls;
using DataRecord = Selvivik.CommonControls.Model.DataRecord;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Accepts null, a ReportModel, or a ReportRunModel (whose Model is used); other types stop
        /// after the connection check. Exceptions are logged and not rethrown, and cancellation is
        /// logged as an aborted run of the test plan.
        /// </summary>
        public async Task AddBIReportAsync(object param)
        {
            try
            {

                // Tableau shortcut: taken only when param is a ReportModel whose BIModel's
                // software is Tableau. It skips the connection check and the browser dialog
                // entirely.
                if (param != null && param is ReportModel && (param as ReportModel).BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    var te = param as ReportModel;

                    // Any format other than "PDF" (compared case-insensitively) asks for the
                    // dashboard as a data table; e.g. "pdf" gives false, "DATA" gives true.
                    bool isDataTable = true;
                    if (te.SelectedFormat.Equals("PDF", StringComparison.InvariantCultureIgnoreCase))
                        isDataTable = false;

                    // The result is a tuple: Item1 signals success, and Item2 carries the captured
                    // data that is handed to Read_Capture_Response below.
                    var capResponse = await CaptureTableau_Marks_Filters(te, extractDashboard: isDataTable, true, true, false, false, false);
                    if (_window != null)
                        _window.PreviewClosed += (csender, cpe) =>
                        {
                        };
                    bool closeBrowserAfterCapture = false;
                    // If parsing the setting fails, closeBrowserAfterCapture stays false and the
                    // browser is kept open.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CloseBrowserAfterCapture"].ToString(), out closeBrowserAfterCapture);
                    if (closeBrowserAfterCapture)
                    {
                        // Runs only when a browser exists; the reference is cleared after disposal
                        // so the ReportModel no longer holds the disposed control.
                        if (te.BrowserControl != null)
                        {
                            te.BrowserControl.Close();
                            te.BrowserControl.Dispose();
                            te.BrowserControl = null;
                        }
                    }
                    // The response is read only on success; a failed capture just returns, and the
                    // finally block clears the busy indicator.
                    if (capResponse.Item1)
                    {
                        var sheetId = GetSheetName(te);
                        Read_Capture_Response(te, true, true, false, capResponse.Item2, te.BIModel.SelectedBrowser, sheetId, isCommanceRequest: true);
                    }
                    return;
                }



                // The connection check uses the view model's own BIModel, not the one carried by
                // param.
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                bool isConnected = await CheckConnections(new List<BIModel>() { BIModel });
                if (!isConnected) return;
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                // Unsupported parameter types end here, while null continues so the browser opens
                // with a null param.
                if (param != null && !(param is ReportModel) && !(param is ReportRunModel))
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    return;
                }
                ReportModel paramModel = null;

                if (param is ReportRunModel run)
                    paramModel = run.Model;
                else
                    paramModel = param as ReportModel;
                var browser = new ReportsBrowser();
                // With a null param paramModel is null too, so the view model's BIModel is bound
                // instead; the test plan id is passed along to the browser.
                browser.BindViewModel(param != null ? paramModel.BIModel : BIModel, param, TestPlan.Id);
                bool? IsLoadWindow = browser.ShowDialog();

                // Only a true dialog result with a non-null view model proceeds; otherwise control
                // falls through to clearing the busy indicator.
                if (IsLoadWindow.Value && browser.ViewModel != null)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");


                    // A null selection ends the method; the finally block still clears the
                    // indicator.
                    if (browser.ViewModel.Collection == null) return;

                    // Gathers every report built by whichever branch runs, for the append,
                    // benchmark and baseline steps at the end.
                    ReportModelCollection modelCollection = new ReportModelCollection();
                    // The branch is chosen from the view model's BIModel software type, not from
                    // the individual selected items.
                    if (BIModel.BI_Type.softwareType == BISoftware.POWER_BI) // Extracting all the dashboard pages and its tiles
                    {
                        // rP_Collection receives the pages the user picks in the grid, and
                        // powerBIModelCollection holds every page extracted from all selected
                        // dashboards.
                        ReportModelCollection rP_Collection = new ReportModelCollection();
                        ReportModelCollection powerBIModelCollection = new ReportModelCollection();

                        foreach (var bi_dashboard in browser.ViewModel.Collection)
                        {

                            // Dashboards are extracted one after another, each awaited before the
                            // next starts.
                            ReportModelCollection tiles = await ExtractDashboardReports(bi_dashboard);
                            powerBIModelCollection.Add(tiles);
                        }

                        List<DataRecord> data = new List<DataRecord>();


                        // Only these columns are shown for selection, although each record also
                        // stores Type and Software Type.
                        List<string> selectionProperties = new List<string> { "Id", "Page", "Dashboard", "Parameters" };
                        // Id is a 1-based running number: the first page gets 1 and the third gets
                        // 3.
                        int i = 0;
                        foreach (ReportModel report in powerBIModelCollection)
                        {
                            i += 1;
                            var item = new DataRecord(new Property("Id", i), new Property("Page", report.Name), new Property("Dashboard", report.Dashboard), new Property("Parameters", report.Parameters), new Property("Type", report.ModelType), new Property("Software Type", report.BIModel.BI_Type.softwareType));
                            // SourceModel links each row back to its ReportModel, so the grid's
                            // SelectedModels yields the reports themselves.
                            item.SourceModel = report;
                            data.Add(item);
                        }
                        // When no page is accessible, a message is shown through the UI dispatcher
                        // and the method returns.
                        if (data != null && data.Count == 0)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                var res = RadMessageBox.Show("No Pages are accessible for the given user", "Load BI Report", MessageBoxButton.OK, MessageBoxImage.Information);
                            });
                            return;
                        }
                        ItemSelectorGridView ItemSelectorGrid = new ItemSelectorGridView(selectionProperties, data);
                        ItemSelectorGrid.Owner = Application.Current.MainWindow;
                        // The handler is attached before ShowDialog, which blocks, so
                        // rP_Collection is already filled from the closed grid when the loop below
                        // runs.
                        ItemSelectorGrid.Closed += (csender, ce) =>
                        {
                            foreach (ReportModel selected in (csender as ItemSelectorGridView).SelectedModels)
                                rP_Collection.Add(selected);
                        };
                        ItemSelectorGrid.ShowDialog();
                        // Each picked page becomes either itself, when it has no selectors, or one
                        // clone per selector combination.
                        foreach (var reportModel in rP_Collection)
                        {
                            if (Settings.SelectorCombinations)
                            {
                                // PerformSelectorCombinations runs on a worker thread to keep the
                                // UI responsive. It is skipped when SelectorModel_Collection is
                                // null.
                                if (reportModel.SelectorModel_Collection != null)
                                    await Task.Run(() => reportModel.SelectorModel_Collection.PerformSelectorCombinations());
                            }

                            if (reportModel.SelectorModel_Collection != null && reportModel.SelectorModel_Collection.Count > 0)
                            {
                                foreach (var sz_model in reportModel.SelectorModel_Collection)
                                {
                                    // Serializing the whole selector collection to XML and
                                    // deserializing it gives independent copies, so the
                                    // Is_Selected changes on one clone leave the original page and
                                    // the other clones untouched.
                                    string xml = Selvivik.Common.Helper.XmlHelper.Serialize(reportModel.SelectorModel_Collection);
                                    SelectorModelCollection viewselecor = XmlHelper.Deserialize<SelectorModelCollection>(xml);
                                    // Three cases, decided by which lists the selector has: view
                                    // selectors only, column view selectors only, or both.
                                    if (
                                      sz_model.ColumnViewSelector_Collection == null ||
                                      sz_model.ColumnViewSelector_Collection.Count <= 0)
                                    {
                                        if (
                                        sz_model.ViewSelector_Collection != null &&
                                        sz_model.ViewSelector_Collection.Count > 0)
                                        {

                                            // The matching selector is looked up in the XML copy
                                            // by SelectorType, and the first match is used.
                                            var sel = viewselecor.Where(r => r.SelectorType.Equals(sz_model.SelectorType)).FirstOrDefault();

                                            var collectionView = new ViewSelectorCollection(sel.ViewSelector_Collection);


                                            // One clone per view selector: e.g. three views yield
                                            // three reports, each with exactly that one view
                                            // selected.
                                            foreach (var item in collectionView)
                                            {
                                                var Model = reportModel.Clone();
                                                Model.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(xml);
                                                var sel1 = Model.SelectorModel_Collection.Where(r => r.SelectorType.Equals(sz_model.SelectorType)).FirstOrDefault();
                                                sel1.ViewSelector_Collection.ToList().ForEach(r => r.Is_Selected = false);
                                                // Here the view name is matched case-sensitively.
                                                sel1.ViewSelector_Collection.Where(r => r.Name.Equals(item.Name)).FirstOrDefault().Is_Selected = true;

                                                // ExtractAndProcessSelectors runs after the flags
                                                // are set, so it sees only the chosen view;
                                                // Parameters are then copied from the source page.
                                                Model.ExtractAndProcessSelectors();
                                                Model.Parameters = reportModel.Parameters;

                                                modelCollection.Add(Model);
                                            }
                                        }
                                    }
                                    else if (
                                      sz_model.ViewSelector_Collection == null ||
                                      sz_model.ViewSelector_Collection.Count <= 0)
                                    {
                                        // Column-only case: the column selectors are walked three
                                        // levels deep, and one report is produced per third-level
                                        // entry.
                                        if (
                                        sz_model.ColumnViewSelector_Collection != null ||
                                        sz_model.ColumnViewSelector_Collection.Count > 0)
                                        {

                                            var sel = viewselecor.Where(r => r.SelectorType.Equals(sz_model.SelectorType)).FirstOrDefault();

                                            var collection1 = new ColumnViewSelectorCollection(sel.ColumnViewSelector_Collection);


                                            foreach (var itemd in collection1)
                                            {
                                                var Model = reportModel.Clone();
                                                Model.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(xml);
                                                var sel1 = Model.SelectorModel_Collection.Where(r => r.SelectorType.Equals(sz_model.SelectorType)).FirstOrDefault();
                                                // The first two levels are looked up by upper-cased
                                                // name, while the selections made below use exact
                                                // names.
                                                var model = sel1.ColumnViewSelector_Collection.Where(r => r.Name.ToUpper().Equals(itemd.Name.ToUpper())).FirstOrDefault();
                                                foreach (var itemd_child in model.Child_Collection) //level2
                                                {
                                                    var childModel2 = itemd.Child_Collection.Where(r => r.Name.ToUpper().Equals(itemd_child.Name.ToUpper())).FirstOrDefault();

                                                    // Example: a column with two children that each have
                                                    // three grandchildren yields six reports, each
                                                    // selecting one column, one child and one
                                                    // grandchild.
                                                    foreach (var itemd_child_child in childModel2.Child_Collection)//level3
                                                    {
                                                        // Each grandchild gets a fresh clone and a fresh
                                                        // selector copy; the outer Model's copy is used only
                                                        // to find names.
                                                        var Model_copy = reportModel.Clone();
                                                        Model_copy.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(xml);

                                                        var sel2 = Model_copy.SelectorModel_Collection.Where(r => r.SelectorType.Equals(sz_model.SelectorType)).FirstOrDefault();
                                                        // Each level is cleared and then a single match is
                                                        // set, so each clone marks one column, one child and
                                                        // one grandchild.
                                                        sel2.ColumnViewSelector_Collection.ToList().ForEach(r => r.Is_Selected = false);
                                                        var model2 = sel2.ColumnViewSelector_Collection.Where(r => r.Name.Equals(itemd.Name)).FirstOrDefault();
                                                        model2.Is_Selected = true;

                                                        // These Is_Selected changes apply to the clone's
                                                        // own copy of the selectors.
                                                        model2.Child_Collection.ToList().ForEach(r => r.Is_Selected = false);
                                                        var model3 = model2.Child_Collection.Where(r => r.Name.Equals(itemd_child.Name)).FirstOrDefault();
                                                        model3.Is_Selected = true;

                                                        model3.Child_Collection.ToList().ForEach(r => r.Is_Selected = false);
                                                        var model4 = model3.Child_Collection.Where(r => r.Name.Equals(itemd_child_child.Name)).FirstOrDefault();
                                                        model4.Is_Selected = true;

                                                        // Model_copy's selectors, with the selections made
                                                        // above, are what ExtractAndProcessSelectors then
                                                        // reads.
                                                        string xml2 = Selvivik.Common.Helper.XmlHelper.Serialize(Model_copy.SelectorModel_Collection);
                                                        Model_copy.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(xml2);
                                                        Model_copy.ExtractAndProcessSelectors();
                                                        // Parameters are copied after processing, as in the
                                                        // other branches, so they come from the source page.
                                                        Model_copy.Parameters = reportModel.Parameters;
                                                        modelCollection.Add(Model_copy);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Both lists present: the cross product of the column
                                        // selectors that have a Child_Collection with every view
                                        // selector; e.g. two such columns and three views give six
                                        // reports.
                                        var collection1 = sz_model.ColumnViewSelector_Collection.Where(r => r.Child_Collection != null);
                                        var collection2 = collection1.SelectMany(item => sz_model.ViewSelector_Collection.Select(v => new { ColumnViewSelector = item, ViewSelector = v }));


                                        foreach (var itemd in collection2)
                                        {
                                            var Model = reportModel.Clone();
                                            Model.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(xml);

                                            var sel1 = Model.SelectorModel_Collection.Where(r => r.SelectorType.Equals(sz_model.SelectorType)).FirstOrDefault();

                                            sel1.ViewSelector_Collection.ToList().ForEach(r => r.Is_Selected = false);
                                            // The view and column are selected by exact name, with
                                            // one of each selected per clone.
                                            sel1.ViewSelector_Collection.Where(r => r.Name.Equals(itemd.ViewSelector.Name)).FirstOrDefault().Is_Selected = true;

                                            sel1.ColumnViewSelector_Collection.ToList().ForEach(r => r.Is_Selected = false);
                                            var model = sel1.ColumnViewSelector_Collection.Where(r => r.Name.Equals(itemd.ColumnViewSelector.Name)).FirstOrDefault();
                                            model.Is_Selected = true;

                                            Model.ExtractAndProcessSelectors();
                                            Model.Parameters = reportModel.Parameters;
                                            modelCollection.Add(Model);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Pages without selectors are added unchanged.
                                modelCollection.Add(reportModel);
                            }
                        }
                    }
                    else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU && Settings.DefaultFormat.Equals("DATA", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Tableau in DATA format: each browsed item is expanded into the
                        // data-table reports extracted from its view.
                        foreach (ReportModel item in browser.ViewModel.Collection)
                        {
                            // The BIModel is cloned per item so the name, type and paths set here
                            // do not change the item's own BIModel.
                            BIModel tModel = (BIModel)item.BIModel.Clone();
                            tModel.Name = item.Page;
                            tModel.ModelType = BIModelType.DATA_TABLE;
                            tModel.tableau_content_url = item.ReportPath;
                            tModel.Paths = item.ReportPath;
                            // View_id is the last path segment; e.g. "views/Sales/Overview" splits
                            // into three parts and gives "Overview", and empty parts from doubled
                            // or trailing slashes are dropped.
                            var name = tModel.tableau_content_url.Split(new string[] { "//", "/" }, StringSplitOptions.RemoveEmptyEntries);
                            if (name.Length > 0)
                            {
                                tModel.View_id = name[name.Length - 1];
                            }
                            // Extraction runs on a worker thread, but the items are still
                            // processed one after another.
                            ReportModelCollection tableauModels = await Task.Run(() => ExtractTableauDataReports(tModel));
                            modelCollection.Add(tableauModels);
                        }
                    }
                    else
                    {
                        // All other cases: one data-table ReportModel per browsed item, using the
                        // default format from settings.
                        foreach (ReportModel item in browser.ViewModel.Collection)
                        {
                            ReportModel temp = new ReportModel() { TestPlan = TestPlan, ReportPath = item.ReportPath, Name = item.Name, Dashboard = item.Dashboard, Page = item.Page, UserCollection = TreeModelData.Instance.GetUserCollection(item.BIModel.Mapping), Parameters = item.Parameters, ModelType = BIModelType.DATA_TABLE, tableau_content_url = item.ReportPath };
                            var name = temp.tableau_content_url.Split(new string[] { "//", "/" }, StringSplitOptions.RemoveEmptyEntries);
                            if (name.Length > 0)
                            {
                                temp.View_id = name[name.Length - 1];
                            }
                            var model = (BIModel)item.BIModel.Clone();
                            // The BIModel is picked by comparing user URIs case-insensitively; if
                            // no user in the mapping matches, it is null.
                            temp.BIModel = temp.UserCollection.Where(u => u.User.Uri.ToUpper().Equals(model.User.Uri.ToUpper()))
                                                            .FirstOrDefault();
                            temp.SelectedFormat = Settings.DefaultFormat;

                            modelCollection.Add(temp);
                        }
                    }

                    // An empty result skips appending, benchmarking and baseline reading.
                    if (modelCollection.Count > 0)
                    {
                        // Tableau DATA reports are not added to ReportModelCollection; they only
                        // go through the benchmark and baseline steps.
                        if (BIModel.BI_Type.softwareType != BISoftware.TABLEAU || !Settings.DefaultFormat.Equals("DATA", StringComparison.InvariantCultureIgnoreCase))
                        {
                            ReportModelCollection.Add(modelCollection);
                            // Raises the change notification so anything bound to
                            // ReportModelCollection refreshes after the append.
                            OnPropertyChanged(() => ReportModelCollection);
                        }
                        if (Selvivik.Data.TreeModelData.Instance.AutoBenchmarkOrVerify)
                        {
                            // Automatic benchmarking, when enabled, finishes before the baseline
                            // data is read.
                            await BenchmarkSelectedModels(modelCollection.ToList(), true);
                        }
                        // Baseline reading runs on a worker thread and is awaited before the busy
                        // indicator is cleared.
                        await Task.Run(() => Read_Baseline_Data(modelCollection.ToList()));
                    }
                }

                Is_BusyModel.SetBusyIndicator(false);
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation is logged as an aborted execution under the test plan's name,
                // followed by the exception itself.
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on every exit, including early returns and caught exceptions, so the busy
                // indicator is never left on.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
