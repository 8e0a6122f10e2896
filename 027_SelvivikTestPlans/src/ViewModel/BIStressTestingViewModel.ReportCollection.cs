/*
 * Turns BI catalog models into StressModel entries that a stress-test plan can run.
 * UpdateCollection walks a BIModel tree recursively. It fetches missing children from the service
 * context that matches the BI software, and turns each page or report into a StressModel with a
 * page path, identifiers and an output format. _addMSReport parses test-plan text into Business
 * Objects report models and resolves CUIDs, ids, names and paths through SAPBOServiceContext.
 * _addTableauReport builds Tableau data or view entries from a model or from its grandchildren.
 * All three add to a caller-supplied or returned StressModelCollection and share the view model's
 * BIModel and Is_BusyModel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Lib;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model.Stress;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Helper;
using System.IO;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Builds the collection for one model. Excluded MicroStrategy types and Tableau data
        /// return an empty collection. OBIEE pages and single reports return one entry, and Tableau
        /// workbooks return one empty nested collection per child. Other containers recurse into
        /// their children on the thread pool and add each child's result as a nested collection.
        /// Any exception is logged and the partly filled collection is returned.
        /// </summary>
        private async Task<StressModelCollection> UpdateCollection(BIModel model)
        {
            StressModelCollection collection = new StressModelCollection();

            // The busy indicator is switched on for every call, recursive ones included, and
            // nothing in this method switches it off again.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");


            try
            {

                // These three MicroStrategy model types never produce entries here, whatever their
                // software type.
                if (model.ModelType == BIModelType.MicroStrategyDashboard
                    || model.ModelType == BIModelType.MSTR_DOCUMENT
                    || model.ModelType == BIModelType.MICROSTRATEGYREPORT
                    )
                {
                    return collection;
                }

                if (model.ModelType == BIModelType.TableauData
                  && model.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    return collection;

                }

                // An OBIEE page becomes a single Dashboard entry whose path is the folder holding
                // the page rather than the page itself.
                if (model.ModelType == BIModelType.BIPAGE
                   && model.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    // The dashboard folder name comes from configuration under the key
                    // "OBIEEDashboardText"; if that folder is found in the path, it is swapped for
                    // "_portal".
                    string dashboard_text = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();

                    // The two escaped sequences are swapped for placeholder tokens before
                    // Path.GetDirectoryName so they are not taken as separators, and are restored
                    // at the end. Example with dashboard text "Dashboards":
                    // "/shared/Sales/Dashboards/Overview/Page1" gives the folder
                    // "/shared/Sales/Dashboards/Overview", which becomes
                    // "/shared/Sales/_portal/Overview/". The swap only matches when the dashboard
                    // folder is not the last folder, because the trailing slash is added after the
                    // replace.
                    var stressModel = new StressModel
                    {
                        PageName = model.Name,
                        PagePath = (Path.GetDirectoryName(model.Paths.Replace(@"\/", "%5C%2F").Replace(@"\\", "%2F%2F")).Replace("\\", "/").Replace("/" + dashboard_text + "/", "/_portal/") + "/").Replace("%5C%2F", @"\/").Replace("%2F%2F", @"\\"),

                        BIModel = model,
                        Model_type = BIModelType.Dashboard
                    };

                    stressModel.BIModel.SessionId = model.SessionId;
                    stressModel.BIModel.wSession = model.wSession;
                    stressModel.SelectedFormat = "Html";

                    collection.Add(stressModel);
                    return collection;
                }

                // Leaf report types each become exactly one entry, which starts with the model's
                // own path and type before software-specific adjustments.
                if (model.ModelType == BIModelType.Orcl_BI_Dashboard
                    || model.ModelType == BIModelType.ObieePresentationReport
                    || model.ModelType == BIModelType.ObieePublisherReport
                    || model.ModelType == BIModelType.Report
                    || model.ModelType == BIModelType.TableauData
                    || model.ModelType == BIModelType.TableauView
                    )
                {
                    var reportModel = new StressModel
                    {
                        PageName = model.Name,
                        BIModel = model,
                    };
                    reportModel.BIModel.SessionId = model.SessionId;
                    reportModel.BIModel.wSession = model.wSession;
                    reportModel.SAP_REPORT_CUID = model.sap_item_CUID;
                    reportModel.Model_type = model.ModelType;
                    reportModel.PagePath = model.Paths;

                    // For Business Objects the folder path is appended after "--", the same
                    // "path--folder" layout that _addMSReport builds. Example: Paths "AbC123" with
                    // Parent_Paths "Public/Sales" gives "AbC123--Public/Sales". If the model has
                    // no Parent_Paths, the parent's Parent_Paths plus "//" and the model name is
                    // used. With neither, the path is left unchanged.
                    if (reportModel.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        if (string.IsNullOrEmpty(model.Parent_Paths))
                        {
                            if (model.Parent != null)
                            {
                                if (!string.IsNullOrEmpty(model.Parent.Parent_Paths))
                                {
                                    reportModel.PagePath = reportModel.PagePath + "--" + model.Parent.Parent_Paths + "//" + model.Name;
                                }
                            }
                        }
                        else
                        {
                            reportModel.PagePath = reportModel.PagePath + "--" + model.Parent_Paths;
                        }
                    }


                    // Cognos reports with a path but no CUID get their CUID looked up from the
                    // path through CognosServiceContext.
                    if (reportModel.BIModel.BI_Type.softwareType == BISoftware.COGNOS
                        && !string.IsNullOrEmpty(reportModel.PagePath) && string.IsNullOrEmpty(reportModel.SAP_REPORT_CUID)
                      )
                    {
                        reportModel.SAP_REPORT_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(reportModel.BIModel, reportModel.PagePath);
                    }


                    // This check uses the view model's own BIModel, not the model being converted.
                    // For Tableau the page path becomes the content URL, and the Tableau
                    // identifiers are copied across.
                    if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        reportModel.PagePath = model.tableau_content_url;
                        reportModel.tableau_content_url = model.tableau_content_url;
                        reportModel.Workbook_id = model.Workbook_id;
                        reportModel.Project_Id = model.Project_Id;
                        reportModel.View_id = model.View_id;
                        reportModel.Worksheet_Id = model.Worksheet_Id;
                        reportModel.SiteId = model.SiteId;
                        reportModel.Tab_User_id = model.Tab_UserId;

                        if (reportModel.Model_type == BIModelType.TableauData)
                        {
                            reportModel.SelectedFormat = "DATA";
                        }

                        try
                        {
                            // A Tag of the form "customview,<name>" renames the entry to the text
                            // after the marker. A null Tag throws inside the try, and the empty
                            // catch then keeps the model name.
                            if (model.Tag.ToString().Contains("customview,"))
                            {
                                // Split returns the non-empty pieces around the marker, so a Tag
                                // that starts with the marker yields just the text after it, while
                                // text placed before the marker would be taken instead.
                                var s = model.Tag.ToString().Split(new string[] { "customview," }, StringSplitOptions.RemoveEmptyEntries);

                                if (s.Length > 0)
                                {
                                    reportModel.PageName = s.FirstOrDefault();
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        reportModel.PagePath = model.Name;
                    }


                    // Every report type handled here gets Html, except Business Objects, which is
                    // set to PDF just below.
                    reportModel.SelectedFormat = "Html";

                    if (reportModel.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        reportModel.SelectedFormat = "PDF";
                    }

                    collection.Add(reportModel);

                    return collection;

                }

                // A Tableau workbook has its views loaded first, and no entry is built for a
                // workbook without views.
                if (model.ModelType == BIModelType.TableauWorkbook)
                {
                    Logger4Net.Write(LogLevel.Debug, string.Format("Retreiving workbook: {0} views..", model.Name));

                    TableauServiceContext.Instance.GetChildren(model);

                    if (!model.HasChildren)
                    {
                        return collection;
                    }
                    // Each view adds an empty StressModelCollection to a nested collection; the
                    // view models themselves are not converted here.
                    var childcollection = new StressModelCollection();
                    foreach (var item in model.Children)
                    {
                        childcollection.Add(await Task.Run(async () =>
                        {
                            return new StressModelCollection();
                        }));
                    }

                    collection.Add(childcollection);
                    return collection;
                }


                // Models with no children produce an empty collection.
                if (!model.HasChildren)
                {
                    return collection;
                }

                // HasChildren can be true while Children is still empty. The children are then
                // fetched on demand from the service context for the software type. The first
                // three checks read the model's software type, and the last three read the view
                // model's BIModel.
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
                        else if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            TableauServiceContext.Instance.GetChildren(model);
                        }
                        else if (this.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                        {
                            BIPublisherServiceContext.Instance.GetChildren(model);
                        }
                        else if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            MicroStrategyServiceContext.Instance.GetChildren(model);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed fetch is only logged; the loop below then runs over whatever
                        // children were loaded, possibly none.
                        Logger4Net.WriteException(ex);
                    }
                }

                foreach (var item in model.Children)
                {
                    // OBIEE pages found as children are added directly as Dashboard entries, using
                    // the same folder and "_portal" path conversion as above, instead of
                    // recursing.
                    if (item.ModelType == BIModelType.BIPAGE && model.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        var i = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                        var dreportModel = new StressModel();

                        dreportModel.PageName = item.Name;

                        dreportModel.PagePath = Path.GetDirectoryName(item.Paths.Replace(@"\/", "%5C%2F").Replace(@"\\", "%2F%2F"))
                            .Replace("\\", "/").Replace("/" + i + "/", "/_portal/") + "/";

                        // Restores the escaped sequences that were hidden from
                        // Path.GetDirectoryName in the line above.
                        dreportModel.PagePath = dreportModel.PagePath.Replace("%5C%2F", @"\/").Replace("%2F%2F", @"\\");


                        dreportModel.BIModel = item;
                        dreportModel.Model_type = BIModelType.Dashboard;
                        dreportModel.SelectedFormat = "Html";
                        collection.Add(dreportModel);
                        continue;
                    }

                    // Every other child is converted by a recursive call on the thread pool. Its
                    // whole result is added as one nested collection, so the output mirrors the
                    // catalog tree.
                    collection.Add(await Task.Run(async () =>
                    {
                        return await UpdateCollection(item);
                    }));
                }
            }
            catch (Exception ex)
            {
                // Errors anywhere in the conversion are logged and not rethrown; callers get
                // whatever entries were added before the failure.
                Logger4Net.WriteException(ex);
            }


            return collection;
        }

        /// <summary>
        /// Parses test-plan text in which each "TEST_REPORTS=" block holds "PATH=", "SRCTYPE=",
        /// "RSPATH=" and "REPORT_TYPE=" sections in that order; each field is the text between its
        /// own key and the next one, and REPORT_TYPE runs to the end of the block.
        /// </summary>
        private void _addMSReport(string module, StressModelCollection collection, Selvivik.Common.Helper.KeyValCollection kvCollection, string Selected_format)
        {
            int lineCount = 0;
            // RemoveEmptyEntries drops the empty piece before a leading "TEST_REPORTS=", so text
            // that starts with the marker yields one block per marker.
            foreach (var Reportlines in module.Split(new[] { "TEST_REPORTS=" }, StringSplitOptions.RemoveEmptyEntries))
            {
                lineCount++;
                // Every block after the first shows an alert and logs message 0xBIV031 with the
                // block number and turns the busy indicator off. Processing does not stop, so the
                // extra block is still parsed and added.
                if (lineCount > 1)
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
                    {

                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031").ToString(), lineCount).ToString() },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031").ToString(), lineCount).ToString());

                    Is_BusyModel.SetBusyIndicator(false);
                }

                // Worked block:
                // "PATH=AbC123SRCTYPE=CUIDRSPATH=Folder_Chart--Public/SalesREPORT_TYPE=SAPReport".
                // Splitting on "PATH=" and "SRCTYPE=" gives "AbC123" first. The "PATH=" inside
                // "RSPATH=" only cuts later pieces.
                var docId = Reportlines.Split(new[] { "PATH=", "SRCTYPE=" }, StringSplitOptions.RemoveEmptyEntries)[0];
                if (docId == null)
                    continue;
                // In the worked block, the piece between "SRCTYPE=" and "RSPATH=" is "CUID", and
                // the piece between "RSPATH=" and "REPORT_TYPE=" is "Folder_Chart--Public/Sales".
                var sid_type = Reportlines.Split(new[] { "SRCTYPE=", "RSPATH=" }, StringSplitOptions.RemoveEmptyEntries)[1];
                var r_path = Reportlines.Split(new[] { "RSPATH=", "REPORT_TYPE=" }, StringSplitOptions.RemoveEmptyEntries)[1];
                // The last piece after "REPORT_TYPE=" is the type name, "SAPReport" in the worked
                // block.
                var report_type = Reportlines.Split(new[] { "REPORT_TYPE=" }, StringSplitOptions.RemoveEmptyEntries).Last();
                var reportModel = new StressModel();
                // When the source type is "CUID" (any case, trimmed), the first field is a CUID
                // and the report id is looked up from it. Otherwise the first field is the id, and
                // the CUID is looked up instead.
                if (sid_type.Trim().ToUpper() == "CUID")
                {
                    reportModel.SAP_REPORT_CUID = docId;
                    reportModel.PagePath = SAPBOServiceContext.Instance.GetReportID(this.BIModel, reportModel.SAP_REPORT_CUID);
                }
                else
                {
                    reportModel.PagePath = docId;
                    reportModel.SAP_REPORT_CUID = SAPBOServiceContext.Instance.GetInfoObjectCUID(this.BIModel, docId);
                }
                // Only the part of RSPATH before "--" is split on "_", and only its second segment
                // is appended to the path. Example: "Folder_Chart" makes the path "AbC123_Chart";
                // a part without "_" leaves the path as it is.
                var chart_Path = r_path.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                var path = new string[] { "_" };
                var split_Path = chart_Path.Split(path, StringSplitOptions.RemoveEmptyEntries);
                if (split_Path.Count() > 1)
                {
                    reportModel.PagePath += string.Concat("_", split_Path[1]);
                }
                reportModel.Model_type = BIModelType.SAPReport;
                reportModel.BIModel = this.BIModel;
                // This name from the server is kept for parsed types other than SAPReport. For
                // SAPReport it is replaced further down by the last path segment.
                reportModel.PageName = SAPBOServiceContext.Instance.GetReportName(reportModel.BIModel, reportModel.SAP_REPORT_CUID);
                reportModel.Parameters = kvCollection.SAPParameters;
                try
                {
                    // REPORT_TYPE must match a BIModelType name; an unknown name falls back to
                    // SAPReport.
                    reportModel.Model_type = (BIModelType)System.Enum.Parse(typeof(BIModelType), report_type.ToString());
                }
                catch
                {
                    reportModel.Model_type = BIModelType.SAPReport;
                }
                var r_name = string.Empty;
                try
                {
                    // The text after "--" in RSPATH is the folder path. If RSPATH has no "--"
                    // part, indexing throws, and the catch asks the server for the report path
                    // instead.
                    r_name = r_path.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[1];
                    if(string.IsNullOrEmpty(r_name))
                    {
                        r_name = SAPBOServiceContext.Instance.GetReportPath(reportModel.BIModel, reportModel.SAP_REPORT_CUID);
                    }
                }
                catch
                {
                    r_name = SAPBOServiceContext.Instance.GetReportPath(reportModel.BIModel, reportModel.SAP_REPORT_CUID);
                }
                // In the worked block this gives the path "AbC123_Chart--Public/Sales".
                if (!string.IsNullOrEmpty(r_name))
                {
                    reportModel.PagePath += string.Concat("--", r_name);
                }
                try
                {
                    if (reportModel.Model_type == BIModelType.SAPReport)
                    {
                        // For SAPReport the display name is the last segment after splitting on
                        // "//", "/" and "\". "AbC123_Chart--Public/Sales" gives "Sales".
                        reportModel.PageName = reportModel.PagePath.Split(new[] { "//", "/", @"\" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                    }
                }
                catch { }
                try
                {
                    // The requested format is used only if the report offers it, and PDF is the
                    // default. If reading the offered formats throws, PDF is picked from them,
                    // which leaves null when PDF is not offered.
                    reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(Selected_format)).FirstOrDefault();
                    if (string.IsNullOrEmpty(reportModel.SelectedFormat))
                    {
                        reportModel.SelectedFormat = "PDF";
                    }
                }
                catch
                {
                    reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals("PDF")).FirstOrDefault();
                }
                collection.Add(reportModel);
            }
        }

        /// <summary>
        /// A TableauData model becomes one Data entry. Any other model is treated as a container,
        /// and each child of each child becomes a TableauView entry; the direct children get no
        /// entry of their own.
        /// </summary>
        private void _addTableauReport(StressModelCollection collection, BIModel model, Selvivik.Common.Helper.KeyValCollection kvCollection, string Selected_format)
        {
            if (model.ModelType == BIModelType.TableauData)
            {
                var pagePath = model.Paths;
                var tableauContenturl = model.Paths;
                var projectid = model.Project_Id;
                var workbookid = model.Workbook_id;
                var tabuserid = model.Tab_UserId;
                var viewid = model.View_id;
                var siteid = model.SiteId;
                var sap_item_cuid = model.sap_item_CUID;
                var report_type = model.ModelType.ToString();
                var pageName = model.Name;
                // A "customview,<path>" Tag replaces the page path. The content URL is then built
                // from it by dropping a leading "/" and changing "/" and "-" to "_". Example:
                // "customview,/views/Sales-Q1/Overview" gives "views_Sales_Q1_Overview". Without
                // such a Tag, the content URL is the model's Paths.
                if (model.Tag != null && !string.IsNullOrEmpty(model.Tag.ToString()))
                {
                    if (model.Tag.ToString().Contains("customview,"))
                    {
                        var r_path = model.Tag.ToString().Split(new[] { "customview," }, StringSplitOptions.RemoveEmptyEntries);
                        if (r_path.Length > 0)
                        {
                            pagePath = r_path.FirstOrDefault();
                            tableauContenturl = ((pagePath.StartsWith("/")) ? pagePath.Substring(1) : pagePath).Replace("/", "_").Replace("-", "_");
                        }
                    }
                }

                var reportModel = new StressModel();

                reportModel.PageName = pageName;
                reportModel.PagePath = pagePath;
                reportModel.tableau_content_url = tableauContenturl;
                reportModel.Project_Id = projectid;
                reportModel.BIModel = model;
                reportModel.BIModel.SessionId = model.SessionId;
                reportModel.BIModel.wSession = model.wSession;
                reportModel.BIModel.Name = model.Name;
                // The custom-view path, when present, is also written to the entry's BIModel
                // Paths, which is the model passed in.
                reportModel.BIModel.Paths = pagePath;
                reportModel.Tab_User_id = tabuserid;
                reportModel.SAP_REPORT_CUID = sap_item_cuid;
                reportModel.View_id = viewid;
                reportModel.Model_type = BIModelType.TableauData;
                reportModel.Workbook_id = workbookid;
                reportModel.SiteId = siteid;
                reportModel.Parameters = kvCollection.TableauParameters;

                try
                {
                    // Data entries use the requested format if the report offers it, with DATA as
                    // the default. If reading the offered formats throws, DATA is picked from
                    // them.
                    reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(Selected_format)).FirstOrDefault();
                    if (string.IsNullOrEmpty(reportModel.SelectedFormat))
                    {
                        reportModel.SelectedFormat = "DATA";
                    }
                }
                catch
                {
                    reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals("DATA")).FirstOrDefault();
                }
                collection.Add(reportModel);
            }
            else
            {
                foreach (var model1 in model.Children)
                {
                    foreach (var child in model1.Children)
                    {
                        var pagePath = child.Paths;
                        var tableauContenturl = child.tableau_content_url;
                        var projectid = child.Project_Id;
                        var workbookid = child.Workbook_id;
                        var tabuserid = child.Tab_UserId;
                        var viewid = child.View_id;
                        var siteid = child.SiteId;
                        var sap_item_cuid = child.sap_item_CUID;
                        var report_type = child.ModelType.ToString();
                        var pageName = child.Name;
                        if (child.Tag != null && !string.IsNullOrEmpty(child.Tag.ToString()))
                        {
                            if (child.Tag.ToString().Contains("customview,"))
                            {
                                var r_path = child.Tag.ToString().Split(new[] { "customview," }, StringSplitOptions.RemoveEmptyEntries);
                                if (r_path.Length > 0)
                                {
                                    pagePath = r_path.FirstOrDefault();
                                    // A custom-view path starting with "http" keeps the child's
                                    // own content URL instead of one derived from the path.
                                    if (!pagePath.StartsWith("http"))
                                    {
                                        tableauContenturl = ((pagePath.StartsWith("/")) ? pagePath.Substring(1) : pagePath).Replace("/", "_").Replace("-", "_");
                                    }


                                }
                            }
                        }

                        var reportModel = new StressModel();

                        reportModel.PageName = pageName;
                        reportModel.PagePath = pagePath;
                        reportModel.tableau_content_url = tableauContenturl;
                        reportModel.Project_Id = projectid;
                        reportModel.BIModel = child;
                        reportModel.BIModel.SessionId = child.SessionId;
                        reportModel.BIModel.wSession = child.wSession;
                        reportModel.Tab_User_id = tabuserid;
                        reportModel.SAP_REPORT_CUID = sap_item_cuid;
                        reportModel.View_id = viewid;
                        reportModel.Model_type = BIModelType.TableauView;
                        reportModel.Workbook_id = workbookid;
                        reportModel.SiteId = siteid;
                        reportModel.Parameters = kvCollection.TableauParameters;
                        // A child whose stored content URL is anything but "" gets Html, null
                        // included because null compares unequal to "". Only an empty URL falls
                        // back to the requested format, then to PDF.
                        if (child.tableau_content_url != "")
                            reportModel.SelectedFormat = "Html";
                        else
                        {
                            try
                            {
                                reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(Selected_format)).FirstOrDefault();
                                if (string.IsNullOrEmpty(reportModel.SelectedFormat))
                                {
                                    reportModel.SelectedFormat = "PDF";
                                }
                            }
                            catch
                            {
                                reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals("PDF")).FirstOrDefault();
                            }
                        }
                        collection.Add(reportModel);
                    }
                }
            }
        }

    }
}
