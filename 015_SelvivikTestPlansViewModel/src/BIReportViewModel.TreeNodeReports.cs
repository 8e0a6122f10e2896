/*
 * Turns a chosen node of a BI content tree into report models for a test plan. Sheet-like nodes
 * each become one ReportModel tied to a connection model and shaped for their BI product. OBIEE
 * reports may instead expand into one model per selector combination, and most of these nodes also
 * merge the models that Get_ModelCollection returns. Dashboards, Tableau workbooks and other
 * containers load their children on demand through the product's service context. They then run
 * Execute or DoExecute on each child on the thread pool and fold the results into one collection.
 * Along the way the code reads or changes view-model state: the busy indicator, the popup flag,
 * BIModel and the test-case collection through AddToTestCaseCollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using Selvivik.Data;
using Selvivik.Common.Helper;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using Selvivik.CommonControls;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Lib;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
	{
        /// <summary>
        /// Returns the report models built for the node, an empty collection for nodes it skips, or
        /// whatever was collected before an exception. When addToTestcaseCollection is false, only
        /// this call leaves the test-case collection alone. The recursive Execute calls on children
        /// use the default of true.
        /// </summary>
        public async Task<ReportModelCollection> Execute(BIModel model, bool addToTestcaseCollection = true)
        {
            ReportModelCollection collection = null;

            // Culture settings are applied before any work, and the busy indicator is raised with
            // "Loading ...". The dashboard branch changes its message later.
            ConfigurationHelper.SetCultureSettings();
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");

            try
            {
                collection = new ReportModelCollection();

                // The null test must come first because every later branch dereferences model.
                // Singleton, Report and Folder nodes give an empty collection, not null.
                if (model == null ||
                    model.ModelType == BIModelType.Singleton ||
                    model.ModelType == BIModelType.Report ||
                    model.ModelType == BIModelType.Folder)
                {
                    return collection;
                }
                else if (model.ModelType == BIModelType.Sheet
                    || model.ModelType == BIModelType.ConnectionSheet ||
                    model.ModelType == BIModelType.Tab ||
                    model.ModelType == BIModelType.DTSAPReport ||
                    model.ModelType == BIModelType.DTTableauEmbeddedView ||
                    model.ModelType == BIModelType.DTCognosReport)
                {
                    // One ReportModel is built for a leaf-like node. The software-specific blocks
                    // below may replace it with combinations or return early without adding it.
                    ReportModel reportModel = new ReportModel();
                    reportModel.ReportPath = model.Paths;
                    reportModel.sap_Report_CUID = model.sap_item_CUID;
                    reportModel.ModelType = model.ModelType;
                    reportModel.TestPlan = TestPlan;
                    reportModel.BenchmarkResult = "Create";
                    reportModel.BenchmarkUpdate = String.Empty;
                    // Dashboard and Page come from the node's parent, so a parent is required
                    // here. The container branches of this method set a missing report.Parent
                    // before recursing for that reason.
                    reportModel.Dashboard = model.Parent.Paths;
                    reportModel.Page = model.Parent.Name;
                    reportModel.UserCollection = TreeModelData.Instance.GetUserCollection(model.Mapping);

                    // Cognos reports do not take the node's name at this point. Every other
                    // product copies it.
                    if (!model.BI_Type.softwareType.Equals(BISoftware.COGNOS))
                    {
                        reportModel.Name = model.Name;
                    }

                    // The connection model is resolved in three steps. First it looks for the
                    // entry in the mapping's user collection that matches User_id, Org_id and the
                    // node's Project_Id. Next it tries the first child of the view model's BIModel
                    // that matches User_id and Org_id. Last it falls back to the view model's
                    // BIModel itself.
                    reportModel.BIModel = reportModel.UserCollection.Where(a => a.User_id == User_id && a.Org_id == Org_id && a.Project_Id == model.Project_Id).FirstOrDefault();

                    if (reportModel.BIModel == null)
                    {
                        reportModel.BIModel = BIModel.Children.Where(a => a.User_id == User_id && a.Org_id == Org_id).FirstOrDefault();

                        if (reportModel.BIModel == null)
                        {
                            reportModel.BIModel = BIModel;
                        }
                    }

                    // Any exception raised while copying the session onto the connection model is
                    // ignored, and processing goes on.
                    try
                    {
                        if (reportModel.BIModel != null)
                        {
                            // The session is written onto the resolved connection object itself.
                            // When that object is the view model's BIModel or a shared child,
                            // other reports that use it see the same session.
                            reportModel.BIModel.SessionId = model.SessionId;
                            reportModel.BIModel.wSession = model.wSession;
                        }
                        else
                        {
                            reportModel.BIModel = this.BIModel;
                        }
                    }
                    catch (Exception)
                    {

                    }

                    // The format is the first entry in FormatCollection that starts with the
                    // product's default format. If none does, FirstOrDefault leaves SelectedFormat
                    // null.
                    reportModel.SelectedFormat = reportModel.FormatCollection.Where(b => b.StartsWith(model.BI_Type.DefaultReportFormat)).FirstOrDefault();

                    // For OBIEE, tableau_content_url carries the dashboard parameters that the
                    // dashboard branch stored on each child. They move into Parameters and are
                    // then cleared on the node, so a later Execute on the same node sees none
                    // unless a dashboard pass writes them again.
                    if (reportModel.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        reportModel.Parameters = model.tableau_content_url;
                        model.tableau_content_url = string.Empty;
                    }
                    else if (reportModel.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        // Business Objects paths get the parent path appended. For example,
                        // ReportPath "A/B" with Parent_Paths "X" becomes "A/B--X".
                        if (!string.IsNullOrEmpty(model.Parent_Paths))
                        {
                            reportModel.ReportPath += "--" + model.Parent_Paths;
                        }
                        else if (model.Parent != null && !string.IsNullOrEmpty(model.Parent.Parent_Paths))
                        {
                            // When only the grandparent path is known, the node name is appended
                            // as well. ReportPath "A/B" with parent Parent_Paths "X" and name "R"
                            // becomes "A/B--X//R".
                            reportModel.ReportPath += "--" + model.Parent.Parent_Paths + "//" + model.Name;
                        }

                        // The "DATA" test ignores case. A DTSAPReport read through the REST SDK is
                        // treated as a dashboard: its child reports are listed and processed, and
                        // the node's own reportModel is never added.
                        if (reportModel.SelectedFormat.ToUpper().Equals("DATA") &&
                            reportModel.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST &&
                            reportModel.ModelType == BIModelType.DTSAPReport)
                        {
                            // The child report list is fetched only the first time, when the node
                            // has no children yet.
                            if (model.Children.Count <= 0)
                            {
                                Logger4Net.Write(LogLevel.Info, $"Retreiving dashboard: {model.Name} reports..");
                                SAPBOServiceContext.Instance.ExtractDashboardReportList(model);
                            }

                            if (model.HasChildren)
                            {
                                foreach (BIModel report in model.Children)
                                {
                                    if (report.Parent == null)
                                    {
                                        report.Parent = model;
                                    }

                                    // DoExecute runs on the thread pool for each child, one child
                                    // at a time. Each child's results are appended in child order
                                    // before the method returns.
                                    ReportModelCollection report_collection = await Task.Run(() => DoExecute(report));

                                    collection.Add(report_collection);
                                }
                            }
                            return collection;
                        }
                    }
                    else if (reportModel.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        // A Cognos object id is looked up by path only when a path exists and no
                        // id came with the node.
                        if (!string.IsNullOrEmpty(reportModel.ReportPath) && string.IsNullOrEmpty(reportModel.sap_Report_CUID))
                        {
                            reportModel.sap_Report_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(reportModel.BIModel, reportModel.ReportPath);
                        }
                    }
                    else if (reportModel.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // A Tableau Sheet is always forced to the DATA format, whatever default
                        // format was selected above.
                        if (reportModel.ModelType == BIModelType.Sheet)
                        {
                            reportModel.SelectedFormat = "DATA";
                        }

                        if (!reportModel.SelectedFormat.ToUpper().Equals("DATA") && reportModel.ModelType == BIModelType.Sheet)
                        {
                            return collection;
                        }
                        else if (reportModel.SelectedFormat.ToUpper().Equals("DATA") && reportModel.BIModel.APIAccess.Contains(API_ACCESSLEVEL.SQLViews))
                        {
                            if (model.ModelType == BIModelType.DTTableauEmbeddedView)
                            {
                                // An embedded view keeps the configured Data_ResultSet unchanged.
                                // The non-embedded case in the else branch below may change it.
                                reportModel.Data_ResultSet = Settings.Data_ResultSet;

                                List<BIModel> sheets = new List<BIModel>();

                                if (model.Children.Count > 0)
                                {
                                    // Only children of type Collection and Table are gathered as
                                    // sheets. Children of any other type are left out of this
                                    // pass.
                                    model.Children.ToList().ForEach(sheet =>
                                    {
                                        if (sheet.ModelType == BIModelType.Collection)
                                        {
                                            sheets.Add(sheet);
                                        }
                                        else if (sheet.ModelType == BIModelType.Table)
                                        {
                                            BIModel parent = sheet.Parent;

                                            sheet.Parent = null;
                                            sheet.Parent = parent;

                                            sheets.Add(sheet);
                                        }
                                    });
                                }

                                if (sheets != null && sheets.Count > 0)
                                {
                                    // With AddCustomViews on, only sheets whose Query contains a
                                    // letter are run as custom views. The '*' characters are
                                    // mapped to '0' before the check, so a Query of "*" is skipped
                                    // while "SELECT *" is run.
                                    if (Settings.AddCustomViews)
                                    {
                                        foreach (BIModel item in sheets.Where(ss => ss.Query.Replace('*', '0').Any(sq => char.IsLetter(sq))))
                                        {
                                            ReportModelCollection coll = await Task.Run(() => DoExecute(item));

                                            // Custom-view results are merged on the dispatcher.
                                            // Any model whose Name already appears in collection
                                            // is dropped.
                                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                foreach (ReportModel mdoel in coll)
                                                {
                                                    if (collection.Where(a => a.Name == mdoel.Name).FirstOrDefault() == null)
                                                    {
                                                        collection.Add(mdoel);
                                                    }
                                                }
                                            });
                                        }
                                    }

                                    // The embedded view itself is added after its custom views,
                                    // carrying the node's content url.
                                    reportModel.tableau_content_url = model.tableau_content_url;
                                    collection.Add(reportModel);

                                    if (addToTestcaseCollection)
                                    {
                                        AddToTestCaseCollection(new ReportModelCollection(reportModel));
                                    }

                                    // When the node had no children, the gathered sheets are
                                    // attached as its children.
                                    if (model.Children == null)
                                    {
                                        model.Children = new BIModelCollection();
                                    }

                                    if (model.Children.Count <= 0)
                                    {
                                        sheets.ForEach(addedsheets => model.Children.Add(addedsheets));
                                    }
                                }
                            }
                            else
                                reportModel.Data_ResultSet = Settings.Data_ResultSet == ResultDataType.SQLViewsWithFetchTree ? ResultDataType.SQLViews : Settings.Data_ResultSet;

                            // A non-empty content url replaces ReportPath as the path of the view.
                            if (!string.IsNullOrEmpty(model.tableau_content_url))
                            {
                                reportModel.ReportPath = model.tableau_content_url;
                            }

                            // An embedded view that has children stops here. Its model was already
                            // added above, so the Tableau id copying, the OBIEE combination step
                            // and the Get_ModelCollection merge are all skipped.
                            if (model.ModelType == BIModelType.DTTableauEmbeddedView && model.Children.Count > 0)
                            {
                                return collection;
                            }
                        }

                        if (!string.IsNullOrEmpty(model.tableau_content_url))
                        {
                            reportModel.ReportPath = model.tableau_content_url;
                        }

                        // The Tableau identifiers are copied from the node. View_id first takes
                        // the node's sap_item_CUID.
                        reportModel.tableau_content_url = model.tableau_content_url;
                        reportModel.Workbook_id = model.Workbook_id;
                        reportModel.Project_Id = model.Project_Id;
                        reportModel.View_id = model.sap_item_CUID;
                        reportModel.SiteId = model.SiteId;
                        reportModel.Tab_User_id = model.Tab_UserId;
                        // This writes View_id onto the connection model itself, which may be
                        // shared with other reports as noted for the session fields.
                        reportModel.BIModel.View_id = model.View_id;


                        // If the node had no CUID, View_id falls back to the node's own View_id.
                        if (string.IsNullOrEmpty(reportModel.View_id))
                        {
                            reportModel.View_id = model.View_id;
                        }

                        reportModel.Worksheet_Id = model.Worksheet_Id;
                    }
                    else if (reportModel.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // MicroStrategy reports are addressed by the node name instead of its
                        // path.
                        reportModel.ReportPath = model.Name;
                    }

                    if (reportModel != null)
                    {
                        if (reportModel.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            if (Settings.SelectorCombinations)
                            {
                                // Selector combinations are loaded on the thread pool, and only
                                // when the SelectorCombinations setting is on. The second argument
                                // is true only for embedded Tableau view nodes.
                                await Task.Run(() => reportModel.Get_Combinations_Models(model.View_id, model.ModelType == BIModelType.DTTableauEmbeddedView));
                            }

                            // When selector models exist, only combinations are added to the
                            // results. The base reportModel is not added in this branch, so if no
                            // selector model is selected nothing is produced here.
                            if (reportModel.SelectorModel_Collection != null && reportModel.SelectorModel_Collection.Count > 0)
                            {
                                foreach (var sz_model in reportModel.SelectorModel_Collection)
                                {
                                    if (!sz_model.Is_Selected)
                                    {
                                        continue;
                                    }

                                    // The whole selector tree is serialized once for each selected
                                    // model. Each Deserialize of that text yields an independent
                                    // copy, so setting flags on one combination never touches
                                    // reportModel or another combination.
                                    string serialized = Selvivik.Common.Helper.XmlHelper.Serialize(reportModel.SelectorModel_Collection);

                                    var Collection = Selvivik.Common.Helper.XmlHelper.Deserialize<SelectorModelCollection>(serialized);

                                    // Case one: the selected model has view selectors but no
                                    // column selectors. One combination is built per view
                                    // selector.
                                    if (sz_model.ColumnViewSelector_Collection == null || sz_model.ColumnViewSelector_Collection.Count <= 0)
                                    {
                                        if (sz_model.ViewSelector_Collection != null && sz_model.ViewSelector_Collection.Count > 0)
                                        {
                                            var sel_model = Collection.Where(a => a.Is_Selected).FirstOrDefault();
                                            var sel_view = new ViewSelectorCollection(sel_model.ViewSelector_Collection);

                                            foreach (var item in sel_view)
                                            {
                                                // The outer loop skips every selector model except
                                                // the selected one, so each combination is
                                                // produced once.
                                                ReportModel reportModelCombination = reportModel.Clone();

                                                // Each combination gets a fresh copy of the tree.
                                                // Its first selected model is then reduced to
                                                // exactly one selected view selector, matched by
                                                // item and View_Id.
                                                reportModelCombination.SelectorModel_Collection = Selvivik.Common.Helper.XmlHelper.Deserialize<SelectorModelCollection>(serialized);

                                                var combinationModel = reportModelCombination.SelectorModel_Collection.Where(a => a.Is_Selected).FirstOrDefault();

                                                combinationModel.ViewSelector_Collection.ToList().ForEach(a => a.Is_Selected = false);

                                                combinationModel.ViewSelector_Collection.Where(a => a.item == item.item && a.View_Id == item.View_Id).FirstOrDefault().Is_Selected = true;

                                                // Selectors are processed only after the flags are
                                                // final, because the combination reads its selection
                                                // from them.
                                                reportModelCombination.ExtractAndProcessSelectors();

                                                collection.Add(reportModelCombination);

                                                if (addToTestcaseCollection)
                                                {
                                                    AddToTestCaseCollection(new ReportModelCollection(reportModelCombination));
                                                }
                                            }
                                        }
                                    }
                                    else if (sz_model.ViewSelector_Collection == null || sz_model.ViewSelector_Collection.Count <= 0)
                                    {
                                        if (sz_model.ColumnViewSelector_Collection != null && sz_model.ColumnViewSelector_Collection.Count > 0)
                                        {
                                            var sel_model = Collection.Where(a => a.Is_Selected).FirstOrDefault();
                                            var sel_view = new ColumnViewSelectorCollection(sel_model.ColumnViewSelector_Collection);

                                            foreach (var itemd in sel_view)
                                            {
                                                // reportModelColumn owns the tree whose flags are
                                                // changed for every grandchild of this column. Each
                                                // combination then takes its snapshot from that
                                                // tree.
                                                ReportModel reportModelColumn = reportModel.Clone();

                                                reportModelColumn.SelectorModel_Collection = Selvivik.Common.Helper.XmlHelper.Deserialize<SelectorModelCollection>(serialized);

                                                var columnModel = reportModelColumn.SelectorModel_Collection.Where(a => a.Is_Selected).FirstOrDefault();

                                                var selectedColumn = columnModel.ColumnViewSelector_Collection.Where(a => a.item == itemd.item && a.View_Id == itemd.View_Id).FirstOrDefault();

                                                foreach (var itemd_child in selectedColumn.Child_Collection)
                                                {
                                                    // The child and its grandchildren are enumerated
                                                    // from the working copy, matched to selectedColumn's
                                                    // child by Child_item and Child_View_Id.
                                                    var selectedChild = itemd.Child_Collection.Where(a => a.Child_item == itemd_child.Child_item && a.Child_View_Id == itemd_child.Child_View_Id).FirstOrDefault();

                                                    foreach (var itemd_child_child in selectedChild.Child_Collection)
                                                    {
                                                        ReportModel reportModelCombination = reportModel.Clone();

                                                        reportModelCombination.SelectorModel_Collection = Selvivik.Common.Helper.XmlHelper.Deserialize<SelectorModelCollection>(serialized);

                                                        columnModel.ColumnViewSelector_Collection.ToList().ForEach(a => a.Is_Selected = false);

                                                        columnModel.ColumnViewSelector_Collection.Where(a => a.item == itemd.item && a.View_Id == itemd.View_Id).FirstOrDefault().Is_Selected = true;

                                                        // The column, child and grandchild flags are set on
                                                        // columnModel, selectedColumn and itemd_child, which
                                                        // belong to reportModelColumn's tree. The selection
                                                        // then reaches the combination through that tree,
                                                        // which is serialized and becomes the combination's
                                                        // selectors.
                                                        selectedColumn.Child_Collection.ToList().ForEach(a => a.Is_Selected = false);

                                                        selectedColumn.Child_Collection.Where(a => a.Child_item == itemd_child.Child_item && a.Child_View_Id == itemd_child.Child_View_Id).FirstOrDefault().Is_Selected = true;

                                                        itemd_child.Child_Collection.ToList().ForEach(a => a.Is_Selected = false);

                                                        itemd_child.Child_Collection.Where(a => a.Child_item == itemd_child_child.Child_item && a.Child_View_Id == itemd_child_child.Child_View_Id).FirstOrDefault().Is_Selected = true;

                                                        // The tree is serialized after the flags are set, so
                                                        // each combination keeps its own snapshot. Later
                                                        // iterations change reportModelColumn's tree again
                                                        // without touching combinations already added.
                                                        string serializedClone = Selvivik.Common.Helper.XmlHelper.Serialize(reportModelColumn.SelectorModel_Collection);

                                                        reportModelCombination.SelectorModel_Collection = Selvivik.Common.Helper.XmlHelper.Deserialize<SelectorModelCollection>(serializedClone);

                                                        reportModelCombination.ExtractAndProcessSelectors();

                                                        collection.Add(reportModelCombination);

                                                        if (addToTestcaseCollection)
                                                        {
                                                            AddToTestCaseCollection(new ReportModelCollection(reportModelCombination));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Case three: the selected model has both kinds of
                                        // selector. Every column selector that has children is
                                        // paired with every view selector. For example, 2 such
                                        // columns and 3 views give 6 combinations, while columns
                                        // without children are left out.
                                        var selectedColumns = sz_model.ColumnViewSelector_Collection.Where(a => a.Child_Collection != null && a.Child_Collection.Count > 0)
                                            .SelectMany(a => sz_model.ViewSelector_Collection.Select(i => new { itemd = a, itemd_view = i }));

                                        foreach (var itemd in selectedColumns)
                                        {
                                            ReportModel reportModelCombination = reportModel.Clone();

                                            reportModelCombination.SelectorModel_Collection = Selvivik.Common.Helper.XmlHelper.Deserialize<SelectorModelCollection>(serialized);

                                            var combinationModel = reportModelCombination.SelectorModel_Collection.Where(a => a.Is_Selected).FirstOrDefault();

                                            combinationModel.ViewSelector_Collection.ToList().ForEach(a => a.Is_Selected = false);

                                            // The view flag and the column flag are each narrowed
                                            // to the single pair member, matched by item and
                                            // View_Id, in the combination's own copy.
                                            combinationModel.ViewSelector_Collection.Where(a => a.item == itemd.itemd_view.item && a.View_Id == itemd.itemd_view.View_Id).FirstOrDefault().Is_Selected = true;

                                            combinationModel.ColumnViewSelector_Collection.ToList().ForEach(a => a.Is_Selected = false);

                                            combinationModel.ColumnViewSelector_Collection.Where(a => a.item == itemd.itemd.item && a.View_Id == itemd.itemd.View_Id).FirstOrDefault().Is_Selected = true;

                                            reportModelCombination.ExtractAndProcessSelectors();

                                            collection.Add(reportModelCombination);

                                            if (addToTestcaseCollection)
                                            {
                                                AddToTestCaseCollection(new ReportModelCollection(reportModelCombination));
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An OBIEE report with no selector models is added as a single
                                // model.
                                collection.Add(reportModel);

                                if (addToTestcaseCollection)
                                {
                                    AddToTestCaseCollection(new ReportModelCollection(reportModel));
                                }
                            }
                        }
                        else
                        {
                            // Every non-OBIEE report that reaches this point is added as a single
                            // model.
                            collection.Add(reportModel);

                            if (addToTestcaseCollection)
                            {
                                AddToTestCaseCollection(new ReportModelCollection(reportModel));
                            }
                        }

                        int drilldown = 0;

                        // Further models come from Get_ModelCollection, starting at drilldown 0
                        // and using the view model's split, view-uri and global-parameter
                        // settings. The call runs on the thread pool.
                        ReportModelCollection reportModelCol = await Task.Run(() =>
                        {
                            return reportModel.Get_ModelCollection(reportModel, drilldown, Is_Split_By, View_Uri, Global_Param_Models);
                        });

                        ReportModelCollection mergedCollection = new ReportModelCollection();
                        ReportModelCollection reportModelCollection = reportModelCol;
                        // A returned model is kept only if its Name is not already in collection.
                        // Duplicate names within the returned set are not compared with each
                        // other.
                        foreach (ReportModel mdoel in reportModelCollection)
                        {
                            if (collection.Where(a => a.Name == mdoel.Name).FirstOrDefault() == null)
                            {
                                mergedCollection.Add(mdoel);
                            }
                        }

                        // The kept models are added in one batch. The same batch goes to the test
                        // cases when that is requested.
                        collection.Add(mergedCollection);

                        if (addToTestcaseCollection)
                        {
                            AddToTestCaseCollection(mergedCollection);
                        }
                    }
                }
                else if (model.ModelType == BIModelType.Dashboard || model.ModelType == BIModelType.DashboardPage)
                {
                    // Dashboards are enumerated only for OBIEE and only when the UseDashboard
                    // setting is on. Otherwise the user is told to expand the node.
                    if (model.BI_Type.softwareType == BISoftware.OBIEE && Settings.UseDashboard)
                    {
                        // The dashboard's report list is fetched only when the node has no
                        // children yet.
                        if (model.Children.Count <= 0)
                        {
                            Logger4Net.Write(LogLevel.Info, $"Retreiving dashboard: {model.Name} reports..");
                            BIServiceContext.Instance.ExtractDashboardReportList(model);
                        }

                        if (model.HasChildren)
                        {
                            bool captureParams;
                            // TryParse leaves captureParams false for any value that is not a
                            // boolean.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CaptureDefaultParameters"].ToString(), out captureParams);

                            KeyValCollection keyVal = new KeyValCollection();

                            // Default parameters are downloaded only for a whole Dashboard, never
                            // for a DashboardPage.
                            if (captureParams && model.ModelType == BIModelType.Dashboard)
                            {
                                Is_BusyModel.SetBusyIndicator(true, "Downloading parameters...");
                                OBIEEDataService OBIEEDataService = new OBIEEDataService();

                                Dictionary<string, object> dictParameters = (Dictionary<string, object>)OBIEEDataService.DownloadDashboardParameters(model);

                                // Parameters are used only when the download returns a non-empty
                                // string under the "Parameters" key. That string is parsed into
                                // keyVal with HttpWebUtility.ParseUrl.
                                if (dictParameters != null && dictParameters.ContainsKey("Parameters"))
                                {
                                    var result = dictParameters["Parameters"] as string;

                                    if (!String.IsNullOrEmpty(result))
                                    {
                                        keyVal = HttpWebUtility.ParseUrl(result.ToString(), true);
                                    }
                                }
                            }

                            foreach (BIModel report in model.Children)
                            {
                                if (report.Parent == null)
                                {
                                    report.Parent = model;
                                }

                                if (keyVal != null)
                                {
                                    // Each child report carries the dashboard parameters in
                                    // tableau_content_url. The OBIEE leaf handling moves them into
                                    // Parameters.
                                    report.tableau_content_url = keyVal.DashboardParameters;
                                }

                                // Each child is run through Execute on the thread pool. Task.Run
                                // unwraps the returned task, so report_collection holds the
                                // child's finished results.
                                ReportModelCollection report_collection = await Task.Run(() =>
                                {
                                    return Execute(report);
                                });

                                collection.Add(report_collection);
                            }
                        }
                        // The busy message goes back to "Loading ..." after any parameter
                        // download.
                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    }
                    else
                    {
                        // The informational message appears only while popup is true. Because
                        // popup is cleared right after, it shows once until popup is set true
                        // again.
                        if (popup)
                        {
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                MessageBox.Show("Dashboard node is selected, to enumerate components, please expand the node", "Informational", MessageBoxButton.OK, MessageBoxImage.Information);
                            });
                        }

                        popup = false;
                    }
                }
                else if (model.ModelType == BIModelType.DTTableauWorkbook)
                {
                    Logger4Net.Write(LogLevel.Info, $"Retreiving workbook: {model.Name} views..");

                    // The workbook's embedded views are loaded through the dispatcher. A failure
                    // is logged and leaves Children as it was.
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        try
                        {
                            model.Children = TableauServiceContext.Instance.GetEmbbededViewsList(model);
                        }
                        catch (Exception ex)
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        }
                    });

                    if (model.HasChildren)
                    {
                        foreach (var item in model.Children)
                        {
                            // Each embedded view runs through Execute on the thread pool, which
                            // reaches the embedded-view handling of the Tableau leaf branch.
                            ReportModelCollection coll = await Task.Run(() =>
                            {
                                return Execute(item);
                            });

                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                // Workbook results are merged on the dispatcher. A model is
                                // dropped only when both its Name and its Sheet match an entry
                                // already collected.
                                foreach (ReportModel mdoel in coll)
                                {
                                    if (collection.Where(a => a.Name == mdoel.Name && a.Sheet == mdoel.Sheet).FirstOrDefault() == null)
                                    {
                                        collection.Add(mdoel);
                                    }
                                }
                            });
                        }
                        return collection;
                    }
                }
                else
                {
                    // Children are loaded lazily when the node reports having children but none
                    // are loaded. The first three product tests read the node's own BI type. The
                    // Tableau, BI Publisher and MicroStrategy tests read the view model's BIModel.
                    if (model.Children.Count == 0 && model.HasChildren)
                    {
                        try
                        {
                            if (model.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                BIServiceContext.Instance.GetChildren(model);
                            }
                            else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                            {
                                SAPBOServiceContext.Instance.GetChildren(model);
                            }
                            else if (model.BI_Type.softwareType == BISoftware.COGNOS)
                            {
                                CognosServiceContext.Instance.GetChildren(model);
                            }
                            else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                TableauServiceContext.Instance.GetChildren(model);
                            }
                            else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                            {
                                BIPublisherServiceContext.Instance.GetChildren(model);
                            }
                            else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                            {
                                MicroStrategyServiceContext.Instance.GetChildren(model);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed child load is logged. The loop below then runs over
                            // whatever children the node holds.
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        }
                    }

                    foreach (BIModel report in model.Children)
                    {
                        if (report.Parent == null)
                        {
                            // A child without a parent gets a clone of this node as its parent,
                            // not the node itself. The parent's Paths and Name are then available
                            // to the leaf branch.
                            report.Parent = (BIModel)model.Clone();
                        }

                        ReportModelCollection report_collection = await Task.Run(() =>
                        {
                            return Execute(report);
                        });

                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // Child results are added on the dispatcher, and only when the child
                            // returned a collection.
                            if (report_collection != null)
                            {
                                collection.Add(report_collection);
                            }
                        });
                    }
                }

                // Containers return after all children have been processed in order.
                return collection;
            }
            catch (Exception ex)
            {
                // Any exception shows its message and stack trace in a dialog on the dispatcher.
                // The method then returns the models gathered so far instead of throwing.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
               {
                   System.Windows.MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Error", MessageBoxButton.OK, MessageBoxImage.Information);
               });
            }
            return collection;
        }

    }
}
