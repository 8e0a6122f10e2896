/*
 * Builds the set of upgrade comparison test cases for one BI model by walking it recursively. The
 * method branches on the model type. Ad hoc reports from SAP, Cognos and Sisense give an empty
 * result. Report-like types give one UpgradeCompareModel that is set up per the BI software of
 * connection one; OBIEE selector combinations may split it into several clones, and drilldowns not
 * already present are appended. Dashboards, workbooks and other containers load their children on
 * demand and recurse into each one. Every leaf case is also passed to AddToTestCaseCollection, and
 * any exception is logged while the partial collection is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Recursive: container models call this again for each child, on a worker thread through
        /// Task.Run, and add each child's result to the collection built here. The returned
        /// collection is never null; it is empty when the model type yields nothing or an error
        /// happens before anything is added.
        /// </summary>
        private async Task<UpgradeCompareModelCollection> LoadCompareModelCollectionAsync(BIModel model)
        {
            // Culture settings and the busy indicator are set before any branching, so they are in
            // place even for the early empty return.
            ConfigurationHelper.SetCultureSettings();
            Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
            UpgradeCompareModelCollection collection = new UpgradeCompareModelCollection();
            try
            {
                // These three ad hoc report types produce no test cases at all; the empty
                // collection goes back to the caller.
                if (model.ModelType == BIModelType.SAP_BI_AdhocReport || model.ModelType == BIModelType.Cognos_BI_AdhocReport || model.ModelType == BIModelType.Sisense_BI_AdhocReport)
                {
                    return collection;
                }
                // Report-like types each start from one compare model built from the source model
                // and the view model's current Settings and TestPlan.
                if (model.ModelType == BIModelType.AdhocReport || model.ModelType == BIModelType.Report || model.ModelType == BIModelType.BIANALYSIS || model.ModelType == BIModelType.DashboardReport || model.ModelType == BIModelType.Tableau_Dashboard)
                {
                    // Dashboard and Page take the parent's path and name only when FromDashboard
                    // is set, so Parent must be non-null in that case; otherwise both are empty
                    // strings.
                    UpgradeCompareModel upgradeCompareModel = new UpgradeCompareModel
                    {
                        ReportPath = model.Paths,
                        sap_Report_CUID = model.sap_item_CUID,
                        ModelType = model.ModelType,
                        Name = model.Name,
                        Dashboard = (model.FromDashboard ? model.Parent.Paths : string.Empty),
                        Page = (model.FromDashboard ? model.Parent.Name : string.Empty),
                        Settings = Settings,
                        TestPlan = TestPlan
                    };
                    // Connection one's model is the child whose ModelName matches model_name
                    // case-insensitively, for example "Sales" against "SALES"; FirstOrDefault
                    // leaves it null when nothing matches.
                    if (BIConnectionOne != null)
                    {
                        upgradeCompareModel.ConnectionOneModel = Enumerable.FirstOrDefault(Enumerable.Where(BIConnectionOne.Children, (BIModel item) => item.ModelName.ToUpper().Equals(model.model_name.ToString().ToUpper())));
                        // If no child matched, ConnectionOneModel is null and the session
                        // assignment throws; the empty catch lets the method continue with it
                        // unset.
                        try
                        {
                            upgradeCompareModel.ConnectionOneModel.SessionId = model.SessionId;
                            upgradeCompareModel.ConnectionOneModel.wSession = model.wSession;
                        }
                        catch
                        {
                        }
                    }
                    // Connection two takes the first child of BIConnectionTwo with no name match;
                    // it is null when that connection has no children.
                    if (BIConnectionTwo != null)
                    {
                        BIModel connectionTwoModel = Enumerable.FirstOrDefault(BIConnectionTwo.Children);
                        if (connectionTwoModel != null)
                        {
                            upgradeCompareModel.ConnectionTwoModel = connectionTwoModel;
                        }
                        else
                        {
                            upgradeCompareModel.ConnectionTwoModel = Enumerable.FirstOrDefault(BIConnectionTwo.Children);
                        }
                    }
                    // Picks the entry of FormatCollection equal to Settings.Report_Format ignoring
                    // case, or "PDF" when Report_Format is null; for example "excel" selects
                    // "Excel". SelectedFormat is null when FormatCollection has no such entry.
                    upgradeCompareModel.SelectedFormat = Enumerable.FirstOrDefault(Enumerable.Where(upgradeCompareModel.FormatCollection, (string item) => item.ToUpper().Equals((Settings.Report_Format != null) ? Settings.Report_Format.ToUpper() : "PDF")));
                    // The software type of connection one, not of the source model, decides the
                    // platform-specific setup below.
                    if (upgradeCompareModel.ConnectionOneModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        // For OBIEE, tableau_content_url carries a parameter string (written by
                        // the dashboard branch further down). It is moved into Parameters and then
                        // cleared on the source model, so loading the same model again gets no
                        // parameters.
                        upgradeCompareModel.Parameters = model.tableau_content_url;
                        model.tableau_content_url = string.Empty;
                    }
                    else if (upgradeCompareModel.ConnectionOneModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        // Business Objects paths are extended with a "--" suffix. Example:
                        // ReportPath "/a/b" with Parent_Paths "X" becomes "/a/b--X". With its own
                        // Parent_Paths empty, a parent whose Parent_Paths is "P" and a name of
                        // "R", it becomes "/a/b--P//R". With both empty, the path is left
                        // unchanged.
                        if (string.IsNullOrEmpty(model.Parent_Paths))
                        {
                            if (model.Parent != null && !string.IsNullOrEmpty(model.Parent.Parent_Paths))
                            {
                                upgradeCompareModel.ReportPath += $"--{model.Parent.Parent_Paths}//{model.Name}";
                            }
                        }
                        else
                        {
                            upgradeCompareModel.ReportPath += $"--{model.Parent_Paths}";
                        }
                        // A REST SDK dashboard report in DATA format is not compared as a whole.
                        // Each of its reports is loaded recursively instead, and the method
                        // returns early, so the dashboard itself is never added and the drilldown
                        // step is skipped.
                        if (upgradeCompareModel.SelectedFormat.ToUpper().Equals("DATA") && upgradeCompareModel.ConnectionOneModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST && upgradeCompareModel.ModelType == BIModelType.DashboardReport)
                        {
                            // The report list is fetched from the service only when the dashboard
                            // has no children loaded yet.
                            if (model.Children.Count <= 0)
                            {
                                Logger4Net.Write(LogLevel.Info, $"Retreiving dashboard: {model.Name} reports..");
                                SAPBOServiceContext.Instance.ExtractDashboardReportList(model);
                            }
                            if (model.HasChildren)
                            {
                                foreach (BIModel report in model.Children)
                                {
                                    // Setting Parent lets the recursive call use it, for the
                                    // Dashboard and Page fields and for the Business Objects path
                                    // suffix.
                                    if (report.Parent == null)
                                    {
                                        report.Parent = model;
                                    }
                                    // Task.Run with an async lambda unwraps to the inner task, so
                                    // this await waits for the whole recursive load of the report
                                    // before the next report starts.
                                    collection.Add(await Task.Run(() => LoadCompareModelCollectionAsync(report)));
                                }
                            }
                            return collection;
                        }
                    }
                    else if (upgradeCompareModel.ConnectionOneModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        // For Cognos, the CUID is looked up from the report path only when a path
                        // exists and no CUID was carried over from the model.
                        if (!string.IsNullOrEmpty(upgradeCompareModel.ReportPath) && string.IsNullOrEmpty(upgradeCompareModel.sap_Report_CUID))
                        {
                            upgradeCompareModel.sap_Report_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(upgradeCompareModel.ConnectionOneModel, upgradeCompareModel.ReportPath);
                        }
                    }
                    else if (upgradeCompareModel.ConnectionOneModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // For Tableau, the result-set type comes from Settings; it may be narrowed
                        // below when the format is DATA.
                        upgradeCompareModel.Data_ResultSet = Settings.Data_ResultSet;
                        // Tableau ad hoc reports always use the DATA format, whatever the
                        // configured format is.
                        if (upgradeCompareModel.ModelType == BIModelType.AdhocReport)
                        {
                            upgradeCompareModel.SelectedFormat = "DATA";
                        }
                        // Data comparison needs both the DATA format and DataAPI access on
                        // connection one; if either is missing, Data_ResultSet keeps the Settings
                        // value.
                        if (upgradeCompareModel.SelectedFormat.ToUpper().Equals("DATA") && upgradeCompareModel.ConnectionOneModel.APIAccess.Contains(API_ACCESSLEVEL.DataAPI))
                        {
                            if (model.ModelType == BIModelType.Tableau_Dashboard)
                            {
                                upgradeCompareModel.Data_ResultSet = Settings.Data_ResultSet;
                                List<BIModel> sheets = new List<BIModel>();
                                // Without loaded children, the sheets come from the exported
                                // report path with caching on; otherwise the existing children are
                                // copied into the list.
                                if (model.Children.Count <= 0)
                                {
                                    sheets = await Task.Run(() => BIServiceContext.Instance.GetExportedReportPath(model, withCache: true));
                                }
                                else
                                {
                                    List<BIModel> list = model.Children.ToList();
                                    list.ForEach(delegate (BIModel item)
                                    {
                                        sheets.Add(item);
                                    });
                                }

                                if (sheets != null && sheets.Count > 0)
                                {
                                    // Sheets with a null or empty ModelName are skipped and get no
                                    // child compare models.
                                    foreach (BIModel report in sheets.Where((BIModel item) => item.ModelName != null && item.ModelName.Length > 0))
                                    {
                                        // ListOfColumnsGroupedBy matches both this test and the
                                        // next one, so it gives two children per sheet, one
                                        // ListOfColumns and one DatasetSorting. Example: 3 sheets
                                        // under grouped mode give 6 children, while ListOfColumns
                                        // alone gives 3.
                                        if (Settings.Data_ResultSet == ResultDataType.ListOfColumns || Settings.Data_ResultSet == ResultDataType.ListOfColumnsGroupedBy)
                                        {
                                            UpgradeCompareModel child = CreateUpgradeModel(report);
                                            child.ConnectionOneModel = upgradeCompareModel.ConnectionOneModel;
                                            child.ConnectionTwoModel = upgradeCompareModel.ConnectionTwoModel;
                                            child.Parameters = string.Empty;
                                            child.Data_ResultSet = ResultDataType.ListOfColumns;
                                            child.SelectedFormat = "DATA";
                                            child.Settings = Settings;
                                            upgradeCompareModel.Children.Add(child);
                                        }
                                        if (Settings.Data_ResultSet == ResultDataType.DatasetSorting || Settings.Data_ResultSet == ResultDataType.ListOfColumnsGroupedBy)
                                        {
                                            UpgradeCompareModel child2 = CreateUpgradeModel(report);
                                            child2.Data_ResultSet = ResultDataType.DatasetSorting;
                                            child2.ConnectionOneModel = upgradeCompareModel.ConnectionOneModel;
                                            child2.ConnectionTwoModel = upgradeCompareModel.ConnectionTwoModel;
                                            child2.Parameters = string.Empty;
                                            child2.SelectedFormat = "DATA";
                                            child2.Settings = Settings;
                                            upgradeCompareModel.Children.Add(child2);
                                        }
                                    }
                                    // Every sheet in the list is then appended to model.Children;
                                    // the collection is created first if it is null.
                                    if (model.Children == null)
                                    {
                                        model.Children = new BIModelCollection();
                                    }
                                    sheets.ForEach(delegate (BIModel item)
                                    {
                                        model.Children.Add(item);
                                    });
                                }
                            }
                            else
                            {
                                // For data that is not from a dashboard, the grouped mode is
                                // reduced to DatasetSorting alone, because no child split happens
                                // here; every other mode is kept as it is.
                                upgradeCompareModel.Data_ResultSet = ((Settings.Data_ResultSet == ResultDataType.ListOfColumnsGroupedBy) ? ResultDataType.DatasetSorting : Settings.Data_ResultSet);
                            }
                        }
                        // A non-empty content URL replaces ReportPath; the URL itself is copied
                        // across either way on the next line.
                        if (!string.IsNullOrEmpty(model.tableau_content_url))
                        {
                            upgradeCompareModel.ReportPath = model.tableau_content_url;
                        }
                        upgradeCompareModel.tableau_content_url = model.tableau_content_url;
                        upgradeCompareModel.Workbook_id = model.Workbook_id;
                        upgradeCompareModel.Project_Id = model.Project_Id;
                        // View_id comes first from sap_item_CUID and falls back to the model's
                        // View_id when that is empty; connection one always receives
                        // model.View_id.
                        upgradeCompareModel.View_id = model.sap_item_CUID;
                        upgradeCompareModel.Worksheet_Id = model.Worksheet_Id;
                        upgradeCompareModel.SiteId = model.SiteId;
                        upgradeCompareModel.Tab_User_id = model.Tab_UserId;
                        upgradeCompareModel.ConnectionOneModel.View_id = model.View_id;
                        if (string.IsNullOrEmpty(upgradeCompareModel.View_id))
                        {
                            upgradeCompareModel.View_id = model.View_id;
                        }
                        // When the model has a Tag, its text overrides the Dashboard value set in
                        // the initializer.
                        if (model.Tag != null)
                        {
                            upgradeCompareModel.Dashboard = model.Tag.ToString();
                        }
                    }
                    else if (upgradeCompareModel.ConnectionOneModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // MicroStrategy reports are addressed by name alone, which replaces the
                        // path from the initializer.
                        upgradeCompareModel.ReportPath = model.Name;
                    }

                    if (upgradeCompareModel != null)
                    {
                        // Only OBIEE cases may expand into selector combinations; every other
                        // platform adds the single compare model directly.
                        if (upgradeCompareModel.ConnectionOneModel.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            // With SelectorCombinations on, selectors are loaded into connection
                            // one's model on a worker thread, keyed by the view id and the report
                            // name used as the tab.
                            if (Settings.SelectorCombinations)
                            {
                                await Task.Run(delegate
                                {
                                    upgradeCompareModel.ConnectionOneModel.View_id = model.View_id;
                                    upgradeCompareModel.ConnectionOneModel.ReportTab = model.Name;
                                    // EnableNewGlobal defaults to 0; int.TryParse also leaves 0
                                    // when the config value is not a number.
                                    int enableNewGlobal = 0;
                                    if (ConfigSharedData.Instance.ConfigSettings.ContainsKey("EnableNewGlobal"))
                                    {
                                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableNewGlobal"].ToString(), out enableNewGlobal);
                                    }
                                    // The second half reads as: credentials are not "Y", or the
                                    // connection is "Default". The legacy BIHelper.SetSelectors
                                    // path runs only when EnableNewGlobal is 0, dashboards are in
                                    // use and that holds; otherwise filters come from the service
                                    // context.
                                    if (enableNewGlobal == 0 && BIConnectionOne.UseDashboard && BIConnectionOne.UseDashboard && (!(upgradeCompareModel.ConnectionOneModel.Data_source_credentials_Enabled == "Y") || !(upgradeCompareModel.ConnectionOneModel.Data_Source_Connetion != "Default")))
                                    {
                                        BIHelper.SetSelectors(upgradeCompareModel.ConnectionOneModel);
                                    }
                                    else
                                    {
                                        BIServiceContext.Instance.GetFilters(upgradeCompareModel.ConnectionOneModel);
                                    }
                                });
                            }
                            // When no selectors are present, the single compare model is added as
                            // it is, in the else branch.
                            if (upgradeCompareModel.SelectorModel_Collection != null && upgradeCompareModel.SelectorModel_Collection.Count > 0)
                            {
                                foreach (SelectorModel sz_model in upgradeCompareModel.SelectorModel_Collection)
                                {
                                    // The XML round trip gives sz_model_coll, a separate copy of
                                    // all selectors, which serves as the source of captions to
                                    // iterate. Each clone below deserializes its own copy from the
                                    // same XML, so changing flags on one clone leaves the others
                                    // and the original untouched.
                                    string selectorXml = XmlHelper.Serialize(upgradeCompareModel.SelectorModel_Collection);
                                    SelectorModelCollection sz_model_coll = XmlHelper.Deserialize<SelectorModelCollection>(selectorXml);
                                    // Three cases follow: a selector with only view selectors, one
                                    // with only column selectors, and one with both, which is
                                    // handled by pairing.
                                    if (sz_model.ColumnViewSelector_Collection == null || sz_model.ColumnViewSelector_Collection.Count <= 0)
                                    {
                                        if (sz_model.ViewSelector_Collection != null && sz_model.ViewSelector_Collection.Count > 0)
                                        {
                                            SelectorModel sourceSelector = Enumerable.FirstOrDefault(Enumerable.Where(sz_model_coll, (SelectorModel item) => item.SelectorCaption.Equals(sz_model.SelectorCaption)));
                                            // Gives one test case per view selector, each with
                                            // only that view flagged. Example: 3 views give 3
                                            // cases.
                                            ViewSelectorCollection clone = new ViewSelectorCollection(sourceSelector.ViewSelector_Collection);
                                            foreach (ViewSelector item in clone)
                                            {
                                                UpgradeCompareModel viewCombination = upgradeCompareModel.Clone();
                                                viewCombination.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(selectorXml);
                                                SelectorModel targetSelector = Enumerable.FirstOrDefault(Enumerable.Where(viewCombination.SelectorModel_Collection, (SelectorModel item2) => item2.SelectorCaption.Equals(sz_model.SelectorCaption)));
                                                Enumerable.ToList(targetSelector.ViewSelector_Collection).ForEach(delegate (ViewSelector s)
                                                {
                                                    s.Is_Selected = false;
                                                });
                                                // The target view is found by caption in the clone's
                                                // own copy, so a caption missing from that copy
                                                // makes this throw, and the outer catch handles it.
                                                Enumerable.FirstOrDefault(Enumerable.Where(targetSelector.ViewSelector_Collection, (ViewSelector item3) => item3.Caption == item.Caption)).Is_Selected = true;
                                                // ExtractAndProcessSelectors runs only after the
                                                // flags are final on each clone.
                                                viewCombination.ExtractAndProcessSelectors();
                                                collection.Add(viewCombination);
                                                // Each case is also registered on its own as a
                                                // one-item collection.
                                                AddToTestCaseCollection(new UpgradeCompareModelCollection(viewCombination));
                                            }
                                        }
                                    }
                                    else if (sz_model.ViewSelector_Collection == null || sz_model.ViewSelector_Collection.Count <= 0)
                                    {
                                        if (sz_model.ColumnViewSelector_Collection != null && sz_model.ColumnViewSelector_Collection.Count > 0)
                                        {
                                            SelectorModel sourceSelector = Enumerable.FirstOrDefault(Enumerable.Where(sz_model_coll, (SelectorModel item) => item.SelectorCaption.Equals(sz_model.SelectorCaption)));
                                            // For column selectors, one test case is made per
                                            // grandchild. Example: a column with 2 children that
                                            // have 3 grandchildren each gives 6 cases for that
                                            // column.
                                            ColumnViewSelectorCollection clone = new ColumnViewSelectorCollection(sourceSelector.ColumnViewSelector_Collection);
                                            foreach (ColumnViewSelector itemd in clone)
                                            {
                                                // columnCombination's copy is only used to walk the
                                                // matching column's children; the cases added below
                                                // are built from separate clones.
                                                UpgradeCompareModel columnCombination = upgradeCompareModel.Clone();
                                                columnCombination.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(selectorXml);
                                                SelectorModel columnSelector = Enumerable.FirstOrDefault(Enumerable.Where(columnCombination.SelectorModel_Collection, (SelectorModel item) => item.SelectorCaption.Equals(sz_model.SelectorCaption)));
                                                ColumnViewSelector columnMatch = Enumerable.FirstOrDefault(Enumerable.Where(columnSelector.ColumnViewSelector_Collection, (ColumnViewSelector item) => item.Caption == itemd.Caption));
                                                foreach (ColumnViewSelector itemd_child in columnMatch.Child_Collection)
                                                {
                                                    // The grandchildren come from the child with the
                                                    // same caption in the source copy (itemd), not from
                                                    // the clone.
                                                    ColumnViewSelector childMatch = Enumerable.FirstOrDefault(Enumerable.Where(itemd.Child_Collection, (ColumnViewSelector item) => item.Caption == itemd_child.Caption));
                                                    foreach (ColumnViewSelector itemd_child_child in childMatch.Child_Collection)
                                                    {
                                                        // Each grandchild gets a fresh clone with its own
                                                        // deserialized selectors.
                                                        UpgradeCompareModel childCombination = upgradeCompareModel.Clone();
                                                        childCombination.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(selectorXml);
                                                        SelectorModel childSelector = Enumerable.FirstOrDefault(Enumerable.Where(childCombination.SelectorModel_Collection, (SelectorModel item) => item.SelectorCaption.Equals(sz_model.SelectorCaption)));
                                                        Enumerable.ToList(childSelector.ColumnViewSelector_Collection).ForEach(delegate (ColumnViewSelector s)
                                                        {
                                                            s.Is_Selected = false;
                                                        });
                                                        // The column, child and grandchild are each chosen
                                                        // by clearing their siblings and setting one flag,
                                                        // all in childCombination's own copy (childSelector).
                                                        ColumnViewSelector selectedColumn = Enumerable.FirstOrDefault(Enumerable.Where(childSelector.ColumnViewSelector_Collection, (ColumnViewSelector item) => item.Caption == itemd.Caption));
                                                        selectedColumn.Is_Selected = true;
                                                        Enumerable.ToList(selectedColumn.Child_Collection).ForEach(delegate (ColumnViewSelector s)
                                                        {
                                                            s.Is_Selected = false;
                                                        });
                                                        ColumnViewSelector selectedChild = Enumerable.FirstOrDefault(Enumerable.Where(selectedColumn.Child_Collection, (ColumnViewSelector item) => item.Caption == itemd_child.Caption));
                                                        selectedChild.Is_Selected = true;
                                                        Enumerable.ToList(selectedChild.Child_Collection).ForEach(delegate (ColumnViewSelector s)
                                                        {
                                                            s.Is_Selected = false;
                                                        });
                                                        ColumnViewSelector selectedGrandChild = Enumerable.FirstOrDefault(Enumerable.Where(selectedChild.Child_Collection, (ColumnViewSelector item) => item.Caption == itemd_child_child.Caption));
                                                        selectedGrandChild.Is_Selected = true;
                                                        // childCombination ends up holding a fresh copy of
                                                        // its own selectors, serialized at this point with
                                                        // the flags set above.
                                                        string childSelectorXml = XmlHelper.Serialize(childCombination.SelectorModel_Collection);
                                                        // The round trip gives childCombination a selector
                                                        // collection that is independent of childSelector.
                                                        childCombination.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(childSelectorXml);
                                                        childCombination.ExtractAndProcessSelectors();
                                                        collection.Add(childCombination);
                                                        AddToTestCaseCollection(new UpgradeCompareModelCollection(childCombination));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When a selector has both kinds, each column selector is
                                        // paired with each of its own view selectors; columns with
                                        // no views drop out. Example: column A with views v1 and
                                        // v2 and column B with none give 2 cases: (A,v1) and
                                        // (A,v2).
                                        var enumerable = Enumerable.SelectMany(Enumerable.Where(sz_model.ColumnViewSelector_Collection, (ColumnViewSelector item) => item.ViewSelector_Collection.Count > 0), (ColumnViewSelector item) => Enumerable.Select(item.ViewSelector_Collection, (ViewSelector vwSele) => new
                                        {
                                            ColumnViewSelectorModel = item,
                                            ViewSelectorModel = vwSele
                                        }));
                                        foreach (var item4 in enumerable)
                                        {
                                            UpgradeCompareModel pairCombination = upgradeCompareModel.Clone();
                                            pairCombination.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(selectorXml);
                                            SelectorModel pairSelector = Enumerable.FirstOrDefault(Enumerable.Where(pairCombination.SelectorModel_Collection, (SelectorModel item) => item.SelectorCaption.Equals(sz_model.SelectorCaption)));
                                            Enumerable.ToList(pairSelector.ViewSelector_Collection).ForEach(delegate (ViewSelector s)
                                            {
                                                s.Is_Selected = false;
                                            });
                                            // The view is looked up by caption among the
                                            // selector's top-level view selectors, and the column
                                            // among its column selectors, with one of each
                                            // flagged.
                                            Enumerable.FirstOrDefault(Enumerable.Where(pairSelector.ViewSelector_Collection, (ViewSelector item) => item.Caption == item4.ViewSelectorModel.Caption)).Is_Selected = true;
                                            Enumerable.ToList(pairSelector.ColumnViewSelector_Collection).ForEach(delegate (ColumnViewSelector s)
                                            {
                                                s.Is_Selected = false;
                                            });
                                            Enumerable.FirstOrDefault(Enumerable.Where(pairSelector.ColumnViewSelector_Collection, (ColumnViewSelector item) => item.Caption == item4.ColumnViewSelectorModel.Caption)).Is_Selected = true;
                                            pairCombination.ExtractAndProcessSelectors();
                                            collection.Add(pairCombination);
                                            AddToTestCaseCollection(new UpgradeCompareModelCollection(pairCombination));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No selectors were loaded or found, so the unexpanded model
                                // becomes the only test case.
                                collection.Add(upgradeCompareModel);
                                AddToTestCaseCollection(new UpgradeCompareModelCollection(upgradeCompareModel));
                            }
                        }
                        else
                        {
                            // Non-OBIEE platforms always produce exactly one test case at this
                            // point.
                            collection.Add(upgradeCompareModel);
                            AddToTestCaseCollection(new UpgradeCompareModelCollection(upgradeCompareModel));
                        }
                        int drilldown = 0;
                        // Drilldowns are computed on a worker thread from everything collected so
                        // far. One is kept only when no existing case has the same pair of
                        // connection one and connection two path names; for example, a drilldown
                        // whose two paths equal those of an existing report is dropped.
                        UpgradeCompareModelCollection drilldowns = await Task.Run(() => AddDrilldowns(collection));
                        UpgradeCompareModelCollection newDrilldowns = new UpgradeCompareModelCollection();
                        foreach (UpgradeCompareModel mdoel in drilldowns)
                        {
                            if (Enumerable.FirstOrDefault(Enumerable.Where(collection, (UpgradeCompareModel item) => item.ConnectionOnePathName == mdoel.ConnectionOnePathName && mdoel.ConnectionTwoPathName == item.ConnectionTwoPathName)) == null)
                            {
                                newDrilldowns.Add(mdoel);
                            }
                        }
                        // The new drilldowns are added to the result and registered as one batch,
                        // not one by one like the cases above.
                        collection.Add(newDrilldowns);
                        AddToTestCaseCollection(newDrilldowns);
                    }
                }
                else if (model.ModelType == BIModelType.Dashboard || model.ModelType == BIModelType.DashboardPage)
                {
                    // Dashboards and pages are only expanded for OBIEE when Settings.UseDashboard
                    // is on; otherwise this branch adds nothing and an empty collection is
                    // returned.
                    if (model.BI_Type.softwareType == BISoftware.OBIEE && Settings.UseDashboard)
                    {
                        // The dashboard's report list is extracted only when no children are
                        // loaded yet.
                        if (model.Children.Count <= 0)
                        {
                            BIServiceContext.Instance.ExtractDashboardReportList(model);
                        }
                        if (model.HasChildren)
                        {
                            bool captureDefaultParameters = false;
                            // bool.TryParse leaves captureDefaultParameters false when the config
                            // value is not a valid boolean.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CaptureDefaultParameters"].ToString(), out captureDefaultParameters);
                            KeyValCollection paraColl = new KeyValCollection();
                            // Default parameters are downloaded only for a whole dashboard, not
                            // for a single dashboard page.
                            if (captureDefaultParameters && model.ModelType == BIModelType.Dashboard)
                            {
                                Is_BusyModel.SetBusyIndicator(isBusy: true, "Downloading parameters...");
                                OBIEEDataService dataService = new OBIEEDataService();
                                // Only a non-empty "Parameters" string in the returned map is
                                // parsed; in every other case paraColl stays the empty collection
                                // created above.
                                Dictionary<string, object> paraMap = (Dictionary<string, object>)dataService.DownloadDashboardParameters(model);
                                if (paraMap != null && paraMap.ContainsKey("Parameters"))
                                {
                                    string paraStr = paraMap["Parameters"] as string;
                                    if (!string.IsNullOrEmpty(paraStr))
                                    {
                                        paraColl = HttpWebUtility.ParseUrl(paraStr.ToString(), true);
                                    }
                                }
                            }
                            foreach (BIModel report in model.Children)
                            {
                                if (report.Parent == null)
                                {
                                    report.Parent = model;
                                }
                                if (paraColl != null)
                                {
                                    // The parameter string travels to each report through
                                    // tableau_content_url, and the OBIEE branch of the recursive
                                    // call moves it into Parameters.
                                    report.tableau_content_url = paraColl.DashboardParameters;
                                }
                                collection.Add(await Task.Run(() => LoadCompareModelCollectionAsync(report)));
                            }
                        }
                        // Resets the busy message, which may have been changed to the
                        // parameter-download text above.
                        Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
                    }
                }
                else if (model.ModelType == BIModelType.TableauWorkbook)
                {
                    // Workbook views are always fetched from the Tableau service, even when
                    // children are already loaded.
                    Logger4Net.Write(LogLevel.Info, $"Retreiving workbook: {model.Name} views..");
                    TableauServiceContext.Instance.GetChildren(model);
                    if (model.HasChildren)
                    {
                        foreach (BIModel item in model.Children)
                        {
                            UpgradeCompareModelCollection coll = await Task.Run(() => LoadCompareModelCollectionAsync(item));
                            // Each child's result is added through ApplicationDispatcher, unlike
                            // the dashboard branches, which add to the collection directly.
                            ApplicationDispatcher.Instance.Dispatch(delegate
                            {
                                collection.Add(coll);
                            });
                        }
                    }
                }
                else
                {
                    // Other container types fetch their children only when none are loaded and
                    // HasChildren says some exist. The service is chosen by the model's own
                    // software type, not by connection one's.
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
                            else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                TableauServiceContext.Instance.GetChildren(model);
                            }
                            else if (model.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                            {
                                BIPublisherServiceContext.Instance.GetChildren(model);
                            }
                            else if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                            {
                                MicroStrategyServiceContext.Instance.GetChildren(model);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed child load is logged, and the loop below still runs over
                            // whatever children are present.
                            Logger4Net.WriteException(ex);
                        }
                    }

                    foreach (BIModel item in model.Children)
                    {
                        // Each child is loaded recursively one after another; the next child
                        // starts only when the previous result has been awaited.
                        UpgradeCompareModelCollection coll = await Task.Run(() => LoadCompareModelCollectionAsync(item));
                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            collection.Add(coll);
                        });
                    }
                }
            }
            catch (Exception ex2)
            {
                // Any failure in the steps above is logged and ends the build; the cases collected
                // before the failure are still returned.
                Logger4Net.WriteException(ex2);
            }
            return collection;
        }
    }
}
