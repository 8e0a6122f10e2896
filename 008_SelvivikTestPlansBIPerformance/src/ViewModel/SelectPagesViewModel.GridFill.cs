/*
 * Builds the rows of the performance test grid from one selected BI tree node. FillGridAsync first
 * sets culture settings, shows the busy indicator and raises the busy-cursor event, then branches
 * on the node's model type. Report, WebI and Crystal nodes yield an empty collection. OBIEE
 * dashboard pages become portal pages, and page-level nodes become one PerformanceModel plus any
 * drill-down pages not already listed. Tableau workbooks expand into their views, and other nodes
 * with children are loaded on demand and filled recursively. Any exception is logged, and the
 * pages gathered up to that point are returned.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Fill data for the grid
        /// <summary>
        /// METHOD TO FILL THE DATA IN THE GRID
        /// </summary>
        /// <param name="model"></param>
        public async Task<PerformanceModelCollection> FillGridAsync(BIModel model)
        {
            // Each recursive call for a child node repeats these busy-state steps, so the
            // indicator and the event fire once per visited node.
            ConfigurationHelper.SetCultureSettings();
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            Selvivik.Entities.TestPlan tp = TestPlan_Details;
            CommonEventArgs busyArgs = new CommonEventArgs();
            busyArgs.Data = TestPlan_Details;
            busyArgs.IsBusy = true;
            EventsHandler.RaiseOnBusyCursorChanged(tp, busyArgs);

            // This collection is what every path returns, including the catch path, so callers
            // receive partial results rather than an exception.
            PerformanceModelCollection infoCollection = new PerformanceModelCollection();
            try
            {
                // These three report types return at once with no rows, before the busy cursor
                // sees any further change here.
                if (model.ModelType == BIModelType.Report || model.ModelType == BIModelType.WebI || model.ModelType == BIModelType.CrystalReport)
                {
                    return infoCollection;
                }

                // An OBIEE dashboard page selected directly becomes a single portal page. It is not
                // expanded further by this branch.
                if (model.ModelType == BIModelType.BIPAGE && model.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    Logger4Net.Write(LogLevel.Info, " Added dashboard page - " + model.Name);
                    // As a worked example, if the setting were "dashboards" and Paths were
                    // "/shared/Sales/dashboards/Overview/Page1", the parent folder
                    // "/shared/Sales/dashboards/Overview" becomes
                    // "/shared/Sales/_portal/Overview/". The segment is only rewritten when
                    // another segment follows it, because the trailing "/" is appended after the
                    // replace.
                    string cognosdash_url = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                    // The "\/" and "\\" sequences are swapped for placeholder tokens before
                    // Path.GetDirectoryName, so escaped slashes inside a name are not read as
                    // separators. They are restored after the parent folder is cut off.
                    // Backslashes become forward slashes, the configured dashboard segment is
                    // rewritten to "/_portal/", and a trailing "/" is added, so the page path names
                    // the dashboard's folder.
                    PerformanceModel dashboardPage = new PerformanceModel() { PageName = model.Name, PagePath = (Path.GetDirectoryName(model.Paths.Replace(@"\/", "%5C%2F").Replace(@"\\", "%2F%2F")).Replace("\\", "/").Replace("/" + cognosdash_url + "/", "/_portal/") + "/").Replace("%5C%2F", @"\/").Replace("%2F%2F", @"\\"), BIModel = model, Model_type = BIModelType.Infoview_Content, SLA_Time = (double)Settings.SLA_TIME };
                    // The default format is matched case-insensitively against the view model's
                    // FormatCollection, and if nothing matches SelectedFormat is null.
                    dashboardPage.SelectedFormat = FormatCollection.Where(r => r.Equals(Settings.DefaultFormat, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    // There is no return after this, so execution falls through to the checks
                    // below. BIPAGE is not in the page-type list, so a dashboard page with
                    // children is also expanded by the HasChildren branch.
                    infoCollection.Add(dashboardPage);
                }

                if (model.ModelType == BIModelType.TableauView || model.ModelType == BIModelType.Dashboard_Tabs || model.ModelType == BIModelType.ReportPage || model.ModelType == BIModelType.Infoview_Content || model.ModelType == BIModelType.Infoview_Publication || model.ModelType == BIModelType.Sap_Dashboard_Page)
                {
                    // BIModel is set here to the selected node, but it is replaced on the next
                    // statement.
                    PerformanceModel info = new PerformanceModel()
                    {
                        PagePath = model.Paths,
                        SAP_REPORT_CUID = model.sap_item_CUID,
                        Model_type = model.ModelType,
                        PageName = model.Name,
                        BIModel = model,
                        SLA_Time = (double)Settings.SLA_TIME
                    };
                    // The page runs under the first entry in its own UserCollection that matches
                    // the node's BI software type, not under the tree node itself.
                    info.BIModel = info.UserCollection.Where(m => m.BI_Type.softwareType == model.BI_Type.softwareType).FirstOrDefault();
                    info.SelectedFormat = FormatCollection.Where(r => r.Equals(Settings.DefaultFormat, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    try
                    {
                        // The session from the selected node is copied onto the matched user
                        // model. If that lookup found nothing, the exception is swallowed here,
                        // and the next software-type check throws into the outer catch instead.
                        info.BIModel.SessionId = model.SessionId;
                        info.BIModel.wSession = model.wSession;
                    }
                    catch
                    { }
                    // For Business Objects, extra context is appended to PagePath after a "--"
                    // separator. If Parent_Paths is "F" and Paths is "A", the path becomes "A--F".
                    // With no Parent_Paths, the grandparent's path and the name are used instead,
                    // giving "A--G//Name".
                    if (info.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        if (string.IsNullOrEmpty(model.Parent_Paths))
                        {
                            if (model.Parent != null && !string.IsNullOrEmpty(model.Parent.Parent_Paths))
                            {
                                info.PagePath += "--" + model.Parent.Parent_Paths + "//" + model.Name;
                            }
                        }
                        else
                        {
                            info.PagePath += "--" + model.Parent_Paths;
                        }

                        // The Data format with the Java SDK on a publication takes a separate
                        // route. Each report in the dashboard becomes its own row, and the method
                        // returns early without Cognos, Tableau or drill-down handling.
                        if (info.SelectedFormat.ToUpper().Equals("DATA") && info.BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.Java && info.Model_type == BIModelType.Infoview_Publication)
                        {
                            // The report list is fetched only when none is loaded yet, so a second
                            // fill reuses the children already attached to the node.
                            if (model.Children.Count <= 0)
                            {
                                Logger4Net.Write(LogLevel.Info, $"Retreiving dashboard: {model.Name} reports..");
                                SAPBOServiceContext.Instance.ExtractDashboardReportList(model);
                            }
                            if (model.HasChildren)
                            {
                                foreach (BIModel report in model.Children)
                                {
                                    // Parent is filled in for reports that lack it, because the
                                    // Business Objects path building above reads model.Parent.
                                    if (report.Parent == null)
                                        report.Parent = model;

                                    // The conversion runs on a worker thread, but the await keeps
                                    // the reports in order, one at a time. newInfo is a
                                    // lambda-local collection, so passing it by ref is allowed.
                                    PerformanceModelCollection info1 = await Task.Run(() =>
                                    {
                                        PerformanceModelCollection newInfo = new PerformanceModelCollection();
                                        DashboarPageToPerf(model, info, report, ref newInfo);
                                        return newInfo;
                                    });
                                    infoCollection.Add(info1);
                                }
                            }
                            return infoCollection;
                        }
                    }

                    // A Cognos CUID is looked up only when a path exists and the tree node did not
                    // already supply one.
                    if (info.BIModel.BI_Type.softwareType == BISoftware.COGNOS && !string.IsNullOrEmpty(info.PagePath) && string.IsNullOrEmpty(info.SAP_REPORT_CUID))
                    {
                        info.SAP_REPORT_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(info.BIModel, info.PagePath);
                    }

                    //GEt report/view reference for Tableau NEW
                    if (info.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // Tableau views are addressed by their content URL rather than by the tree
                        // path, and each view identifier is copied from the node before
                        // setParameters builds the page's parameters.
                        info.PagePath = model.tableau_content_url;
                        info.tableau_content_url = model.tableau_content_url;
                        info.Workbook_id = model.Workbook_id;
                        info.Project_Id = model.Project_Id;
                        info.View_id = model.View_id;
                        info.SiteId = model.SiteId;
                        info.Tab_User_id = model.Tab_UserId;
                        info.BITab_runtype = BITableauRunType.View;
                        info.Worksheet_Id = model.Worksheet_Id;
                        info.Data_ResultSet = Settings.Data_ResultSet;
                        info.setParameters();

                        try
                        {
                            // If Tag is null, ToString throws here. The catch then logs it and
                            // skips the worksheet loading below. For a Tag of
                            // "customview,Regional", the split yields "Regional", which becomes
                            // the page name.
                            if (model.Tag.ToString().Contains("customview,"))
                            {
                                string[] splittedvalue = model.Tag.ToString().Split(new string[] { "customview," }, StringSplitOptions.RemoveEmptyEntries);
                                if (splittedvalue.Length > 0)
                                {
                                    info.PageName = splittedvalue.FirstOrDefault();
                                }
                            }
                            // Worksheets are loaded only when the global default format is
                            // "javascript", whatever the per-page selection is.
                            if (model.BI_Type.softwareType == BISoftware.TABLEAU && Settings.DefaultFormat.Equals("javascript", StringComparison.InvariantCultureIgnoreCase))
                            {
                                info.LoadWorksheetsList(model);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }

                    //GEt report/view reference for MicroStratey NEW
                    if (info.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // MicroStrategy pages are identified by their name rather than their path.
                        info.PagePath = model.Name;
                    }

                    if (info.BIModel.BI_Type.softwareType == BISoftware.TABLEAU && info.Model_type == BIModelType.TableauView)
                    {

#region Populate_Export_Format_Handling_Canvas_Reports
                        // Tableau views get a format list drawn from the Tableau export formats,
                        // ordered by ID and with duplicates removed, which replaces the page's own
                        // list.
                        info.FormatCollection = new ObservableCollection<string>((
                                                                                     from eflst in TreeModelData.Instance.Export_Format_collection
                                                                                     where (eflst.Soft_type == BISoftware.TABLEAU)
                                                                                     orderby eflst.ID
                                                                                     select eflst.Format).Distinct().ToArray());

                        // PDF is preselected and takes precedence over the default format chosen
                        // earlier. It is null if Tableau offers no PDF format.
                        info.SelectedFormat = info.FormatCollection.Where(r => r.Equals("PDF", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                        #endregion
                        // setParameters is called a second time, so the parameters reflect the
                        // changed format selection.
                        info.setParameters();
                    }

                    infoCollection.Add(info);
                    // drilldown is passed to GetDrillDownReports as its third argument, with a
                    // starting value of 0.
                    int drilldown = 0;
                    PerformanceModelCollection drillDownPages = await Task.Run(() => GetDrillDownReports(model, info, drilldown));
                    PerformanceModelCollection newPages = new PerformanceModelCollection();
                    foreach (PerformanceModel drillModel in drillDownPages)
                    {
                        // A drill-down page is kept only if no page already in infoCollection has
                        // the same PagePath. So a drill-down back to the selected page itself, or
                        // a repeat, is dropped. The check covers infoCollection only, not pages
                        // already placed in newPages.
                        if (infoCollection.Where(r => r.PagePath == drillModel.PagePath).FirstOrDefault() == null)
                        {
                            newPages.Add(drillModel);
                        }
                    }
                    // The filtered drill-down pages are handed to infoCollection.Add as a single
                    // collection after the selected page.
                    infoCollection.Add(newPages);
                }
                else if (model.ModelType == BIModelType.TableauWorkbook)
                {
                    Logger4Net.Write(LogLevel.Info, $"Retreiving workbook: {model.Name} views..");
                    // The workbook's views are fetched every time this branch runs, before
                    // HasChildren is tested.
                    TableauServiceContext.Instance.GetChildren(model);
                    if (model.HasChildren)
                    {
                        PerformanceModelCollection children = new PerformanceModelCollection();
                        foreach (var item in model.Children)
                        {
                            // Each view is converted on a worker thread, one view at a time, using
                            // the global Data_ResultSet setting.
                            PerformanceModelCollection vm = await Task.Run(() =>
                            {
                                PerformanceModelCollection newInfo = new PerformanceModelCollection();
                                TableauInfoDisplay(model, item, Settings.Data_ResultSet, ref newInfo);
                                return newInfo;
                            });
                            children.Add(vm);
                        }
                        // Every view row is marked Views, then the first row is switched to View,
                        // so exactly one row carries the single-view run type when any exist.
                        foreach (PerformanceModel item in children)
                        {
                            item.BITab_runtype = BITableauRunType.Views;
                        }
                        if (children.Count > 0)
                        {
                            children.FirstOrDefault().BITab_runtype = BITableauRunType.View;
                        }
                        infoCollection.Add(children);
                    }
                }
                else if (model.HasChildren)
                {
                    // A node can report HasChildren while its child list is still empty. The list
                    // is then loaded through the service for its BI software, and a load failure
                    // is logged so the loop below works with whatever children are present.
                    if (model.Children.Count == 0)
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
                            Logger4Net.WriteException(ex);
                        }
                    }
                    foreach (BIModel item in model.Children)
                    {
                        // The OBIEE check uses the parent's software type. The path rewrite is the
                        // same as for a directly selected dashboard page.
                        if (item.ModelType == BIModelType.BIPAGE && model.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            string cognosdash_url = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                            PerformanceModel dashboardPage = new PerformanceModel() { PageName = item.Name, PagePath = (Path.GetDirectoryName(item.Paths.Replace(@"\/", "%5C%2F").Replace(@"\\", "%2F%2F")).Replace("\\", "/").Replace("/" + cognosdash_url + "/", "/_portal/") + "/").Replace("%5C%2F", @"\/").Replace("%2F%2F", @"\\"), BIModel = item, Model_type = BIModelType.Infoview_Content, SLA_Time = (double)Settings.SLA_TIME };
                            // Unlike the directly selected page, a child page takes the first
                            // entry of its own FormatCollection rather than the configured default
                            // format.
                            dashboardPage.SelectedFormat = dashboardPage.FormatCollection.FirstOrDefault();
                            infoCollection.Add(dashboardPage);
                            // continue skips the recursive fill, so OBIEE pages found under a
                            // folder are not expanded further.
                            continue;
                        }

                        // Every other child is filled recursively on a worker thread, so a folder
                        // tree is walked depth-first, and each level applies the same type rules.
                        PerformanceModelCollection vm = await Task.Run(() => FillGridAsync(item));

                        infoCollection.Add(vm);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a failure partway through still
                // returns the rows added before it.
                Logger4Net.WriteException(ex);
            }
            return infoCollection;
        }
        #endregion
    }
}
