/*
 * Builds a comparison report for the source connection held in captureModel, with a separate
 * branch for Tableau, PowerBI and SAPAnalytics connections. Each branch uses the project,
 * workbook, view and worksheet ids stored on captureModel to find the matching nodes in the
 * connection's BIModel tree. It then shows a modal filter window so the user can confirm or edit
 * the capture filters. Next, Modeller_n writes the PDF from reportdocument_n and the
 * capture-filter output. Last, the visibility flags change to hide the get-report controls and
 * show the report viewer and deploy button. Cancelling a filter window ends that branch before
 * anything is written.
 */
using Selvivik.Common.Core.BIHelper;
using Selvivik.Common.Core.BIHelper.Model.AnalyticsCloud;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Views;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MsgBox = System.Windows.MessageBox;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Methods

        /// <summary>
        /// Entry point for the get-report action; the category argument is not read. The branch is
        /// chosen from captureModel.BICONN_ID_ONE.Type. A type that matches none of the three
        /// branches does nothing after validation.
        /// </summary>
        public async void Report_Category_Button_GetReport_n(object category)
        {
            // Validate returns null when the inputs are acceptable; any other value is a message
            // to show, and no branch runs.
            string validate = Validate(GetReportFor: "Report");
            if (validate != null)
            {
                MessageBox.Show(validate);
            }
            else if (captureModel.BICONN_ID_ONE.Type == BIModelType.Tableau)
            {
                // The Tableau path needs port 8813 free, so the check runs before any model
                // lookup. When CheckPortAvailability returns false, the user is told and the
                // method returns with no state changed.
                if (!Class1.CheckPortAvailability(8813))
                {
                    MessageBox.Show("Port 8813 is already in use. Please close any applications using this port and try again.");
                    return;
                }

                byte[] srcucvRes = null;
                byte[] srcucvPresent = null;
                if (captureModel.BICONN_ID_ONE == null)
                {
                    MessageBox.Show("Please select a valid connection", "Info");
                    return;
                }
                // Copies the property into a local so the background lambda adds to the same
                // collection instance that the property returned at this moment.
                ObservableCollection<VizObject> WorksheetsList_n = this.WorksheetsList_n;
                // The model-tree walk runs through Task.Run. It reports through its bool result
                // whether a user matching the connection's ActualUserName was found.
                bool userFound = await Task.Run(() =>
                {
                    // FirstOrDefault gives null when no user in UserCollection_One has a
                    // matching ActualUserName; the method then shows the connection message and
                    // stops.
                    BIModel user = captureModel.UserCollection_One.Where(u =>
                        u.ActualUserName == captureModel.BICONN_ID_ONE.ActualUserName)
                            .FirstOrDefault();
                    if (user == null)
                        return false;
                    // Flattens the user's children with FindItem, keeps Project nodes whose
                    // Project_Id matches Source_Project_Id, then flattens again and keeps Report
                    // nodes whose Workbook_id matches Source_Workbook_id.
                    List<BIModel> res_reports = user.Children.FindItem(p => p.Children)
                        .Where(p => p.ModelType.Equals(BIModelType.Project))
                        .Where(p => p.Project_Id.Equals(this.captureModel.Source_Project_Id))
                        .ToList()
                        .FindItem(p => p.Children)
                        .Where(p => p.ModelType.Equals(BIModelType.Report) &&
                                p.Workbook_id.Equals(
                                    this.captureModel.Source_Workbook_id))
                        .ToList();
                    // From those reports, keeps TableauView nodes whose View_id matches
                    // Source_View_id, then gathers their WorkSheet children. These worksheet nodes
                    // feed WorksheetsList_n.
                    List<BIModel> res_views_sheets = res_reports.FindItem(p => p.Children)
                        .Where(p => p.ModelType.Equals(BIModelType.TableauView))
                        .Where(p => p.View_id.Equals(this.captureModel.Source_View_id))
                        .ToList()
                        .FindItem(p => p.Children)
                        .Where(p => p.ModelType.Equals(BIModelType.WorkSheet))
                        .ToList();
                    if (res_views_sheets != null && res_views_sheets.Count > 0)
                    {
                        for (int i = 0; i < res_views_sheets.Count; i++)
                        {
                            // Adds a worksheet only if no entry already has that name, compared
                            // ignoring case. For example, an existing "Sales" blocks a new
                            // "SALES", so repeated runs do not create duplicates.
                            if (WorksheetsList_n.Where(w => w.Name.Equals(res_views_sheets[i].Name, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                            {
                                WorksheetsList_n.Add(new VizObject() { Name = res_views_sheets[i].Name });
                            }
                        }
                    }
                    // Marks every worksheet in the list as selected, including entries left from
                    // earlier runs, not just the ones added here.
                    WorksheetsList_n.ToList().ForEach(w =>
                    {
                        w.Selected = true;
                    });
                    return true;
                });
                // Same message as the null-connection check, shown when no user in
                // UserCollection_One matches the connection.
                if (!userFound)
                {
                    MessageBox.Show("Please select a valid connection", "Info");
                    return;
                }
                // Awaited before CaptureFilters is copied below, so the filter snapshot reflects
                // whatever this call leaves on captureModel.
                await Tableau.constablecon(captureModel, CaptureType_n ?? "", Modeller_n, resultreport_n, AuthTicket_n);
                var capfil = new ObservableCollection<TableauFilter>(captureModel.CaptureFilters);
                // When Source_Workbook_type equals "datasource" ignoring case, the workbook label
                // is the bare name. Otherwise it is wrapped, e.g. a workbook named Sales becomes
                // Workbook "Sales".
                string wkname = captureModel.Source_Workbook_type.ToLower().Equals("datasource".ToLower()) ? captureModel.Source_Workbook_name : "Workbook \"" + captureModel.Source_Workbook_name + "\"";
                // The second label switches on the same test. Datasource types show Datasource
                // connection "<CaptuerTestName>", and other types show View "<Source_View_name>".
                string vname = captureModel.Source_Workbook_type.ToLower().Equals("datasource".ToLower()) ? "Datasource connection \"" + captureModel.CaptuerTestName + "\"" : "View \"" + captureModel.Source_View_name + "\"";
                // Header text for the filter window, built from the workbook name and the
                // connection's Name and UserName, one per line.
                string msg = "Report Name : " + captureModel.Source_Workbook_name + Environment.NewLine + "App Name : " + captureModel.BICONN_ID_ONE.Name + Environment.NewLine + "Owner : " + captureModel.BICONN_ID_ONE.UserName + Environment.NewLine;

                // The filter window opens only when captured filters exist. With none, the method
                // goes straight on to writing the output.
                if (capfil.Count > 0)
                {
                    TableauFiltersWindow tfw = new TableauFiltersWindow(capfil, captureModel.BICONN_ID_ONE, true, 0, "", wkname, vname, msg);
                    // ShowDialog returns true only on confirmation. Any other result closes the
                    // window and returns, so no PDF is written and the visibility flags stay
                    // unchanged.
                    if (tfw.ShowDialog() == true)
                    {
                        tfw.Close();
                    }
                    else
                    {
                        tfw.Close();
                        return;
                    }
                }

                // The PDF is written before the capture-filter data, both through the same
                // Modeller_n and resultreport_n.
                srcucvPresent = Modeller_n.WritePdfFile(reportdocument_n);
                srcucvRes = Tableau.write_capture_filters(captureModel, CaptureType_n ?? "", Modeller_n, resultreport_n, captureModel.BICONN_ID_ONE);

                // Hides the progress indicators and the get-report button, and shows the report
                // viewer and deploy controls.
                this.progressbar.VisibilityK = System.Windows.Visibility.Hidden;
                this.progreesbarvisiblegetBtn = System.Windows.Visibility.Hidden;
                this.getreportVisibility = Visibility.Hidden;
                this.reportviewerVisibility = Visibility.Visible;
                this.deployvisiblity = Visibility.Visible;
            }
            else if (captureModel.BICONN_ID_ONE.Type == BIModelType.PowerBI)
            {
                byte[] srcucvRes = null;
                byte[] srcucvPresent = null;
                BIModel results = null;
                // Core.invoke_n receives the work lambda plus executeOnSuccess and executeOnError
                // callbacks. A return inside the lambda ends only the lambda, not this method.
                await Core.invoke_n(async () =>
                {
                    #region load besiucv data

                    // Connect is called before reading Model, so the tree walked below comes from
                    // this connection.
                    captureModel.BICONN_ID_ONE.Connect();
                    // Unlike the Tableau path, First is used here. If no child matches the
                    // connection's ActualUserName, it throws InvalidOperationException inside the
                    // lambda.
                    results = captureModel.BICONN_ID_ONE.Model.Children.Where(u =>
                        u.ActualUserName == captureModel.BICONN_ID_ONE.ActualUserName)
                            .First();

                    // Walks one level per step: workspace by Source_Project_Id, then Report by
                    // Source_Workbook_id, then page by Source_View_id. Each step takes the first
                    // match.
                    var res_workspaces = results.Children
                            .Where(
                                p => p.Project_Id.Equals(this.captureModel.Source_Project_Id))
                            .FirstOrDefault();

                    var res_reports = res_workspaces.Children
                            .Where(p => p.ModelType.Equals(BIModelType.Report) &&
                                    p.Workbook_id.Equals(
                                        this.captureModel.Source_Workbook_id))
                            .FirstOrDefault();

                    var res_pages = res_reports.Children.Where(p => p.View_id.Equals(this.captureModel.Source_View_id)).FirstOrDefault();

                    await Selvivik.Common.Helper.BIAssitant_n.LoadVisuals(EntitiesReport_UCV.Count, EntitiesReport_UCV, res_pages);

                    #endregion load besiucv data

                    // When the helper returns null, the filter section is skipped, and the output
                    // calls at the end receive a null report, page and visual.
                    PBIReport pbiRepo = Selvivik.Common.Helper.Helper.LoadPowerBIPages(EntitiesReport_UCV, Modeller_n, resultreport_n, AuthTicket_n);
                    PBIPage pbiPage = null;
                    PBIVisual pbiVisual = null;
                    if (pbiRepo != null)
                    {
                        // The page is matched by exact, case-sensitive Name against
                        // Source_View_name. The visual is matched by Id against
                        // Source_Worksheet_name, ignoring case.
                        pbiPage = pbiRepo.Pages.Where(p => p.Name.Equals(this.captureModel.Source_View_name)).FirstOrDefault();

                        pbiVisual = pbiPage.Visuals.Where(w => w.Id.Equals(this.captureModel.Source_Worksheet_name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                        // The first table's name becomes dataset_n, or an empty string when the
                        // visual has no tables; Apply_filters receives this value later.
                        this.dataset_n = pbiVisual.Tables.Count > 0 ? pbiVisual.Tables[0].Name : "";
                        #region filter window

                        var powbifil = new ObservableCollection<PowerBIFilter>(pbiVisual.PowerBIFilters);
                        // With no existing filters, the window opens on an empty collection so the
                        // user can define filters. Otherwise the existing values are reformatted
                        // first.
                        if (powbifil.Count == 0)
                        {
                            ObservableCollection<DataSetTables> Datasetcollection = new ObservableCollection<DataSetTables>(pbiVisual.Tables);

                            var pbfw = new PBIFilterWindow_All(Datasetcollection, powbifil, captureModel, CaptureType_n, "", pbiRepo, pbiPage, pbiVisual);
                            if (pbfw.ShowDialog() == true)
                            {
                                captureModel.CaptureFilters = pbfw.CapturedFilters;
                                pbfw.Close();
                            }
                            else
                            {
                                pbfw.Close();
                                return;
                            }
                        }
                        else
                        {
                            ObservableCollection<DataSetTables> Datasetcollection = new ObservableCollection<DataSetTables>(pbiVisual.Tables);
                            foreach (var pfilter in powbifil)
                            {
                                // Only DateTime filters using Between, Before or After are
                                // rewritten. For In, and for Numeric with After, Before or
                                // Between, the value is reassigned as it is.
                                if (pfilter.APP_FILTER_OPERATOR.Equals(PowerBIOperators.In.ToString()) && pfilter.Datatype.Equals(PowerBIDataTypes.Text.ToString()))
                                {
                                    pfilter.Value = pfilter.Value;
                                }
                                else if (pfilter.APP_FILTER_OPERATOR.Equals(PowerBIOperators.In.ToString()) && pfilter.Datatype.Equals(PowerBIDataTypes.Numeric.ToString()))
                                {
                                    pfilter.Value = pfilter.Value;
                                }
                                else if (pfilter.APP_FILTER_OPERATOR.Equals(PowerBIOperators.Between.ToString()) && pfilter.Datatype.Equals(PowerBIDataTypes.DateTime.ToString()))
                                {
                                    string fvalue = pfilter.Value;
                                    if (fvalue.Contains(','))
                                    {
                                        // A comma-separated Between value is rebuilt as two
                                        // slash-joined triples. For example, "a,b,c,d,e,f" becomes
                                        // "a/b/c, d/e/f". Parts beyond the sixth are dropped.
                                        pfilter.Value = (fvalue.Split(',')[0] + "/" + fvalue.Split(',')[1] + "/" + fvalue.Split(',')[2]) + ", " + (fvalue.Split(',')[3] + "/" + fvalue.Split(',')[4] + "/" + fvalue.Split(',')[5]);
                                    }
                                }
                                else if (pfilter.APP_FILTER_OPERATOR.Equals(PowerBIOperators.Before.ToString()) && pfilter.Datatype.Equals(PowerBIDataTypes.DateTime.ToString()))
                                {
                                    string fvalue = pfilter.Value;
                                    if (fvalue.Contains(','))
                                    {
                                        // For Before, the first three comma parts are joined with
                                        // slashes, e.g. "a,b,c" becomes "a/b/c".
                                        pfilter.Value = (fvalue.Split(',')[0] + "/" + fvalue.Split(',')[1] + "/" + fvalue.Split(',')[2]);
                                    }
                                }
                                else if (pfilter.APP_FILTER_OPERATOR.Equals(PowerBIOperators.After.ToString()) && pfilter.Datatype.Equals(PowerBIDataTypes.DateTime.ToString()))
                                {
                                    string fvalue = pfilter.Value;
                                    if (fvalue.Contains(','))
                                    {
                                        // After uses the same three-part rewrite as Before.
                                        pfilter.Value = (fvalue.Split(',')[0] + "/" + fvalue.Split(',')[1] + "/" + fvalue.Split(',')[2]);
                                    }
                                }
                                else if (pfilter.APP_FILTER_OPERATOR.Equals(PowerBIOperators.After.ToString()) && pfilter.Datatype.Equals(PowerBIDataTypes.Numeric.ToString()))
                                {
                                    pfilter.Value = pfilter.Value;
                                }
                                else if (pfilter.APP_FILTER_OPERATOR.Equals(PowerBIOperators.Before.ToString()) && pfilter.Datatype.Equals(PowerBIDataTypes.Numeric.ToString()))
                                {
                                    pfilter.Value = pfilter.Value;
                                }
                                else if (pfilter.APP_FILTER_OPERATOR.Equals(PowerBIOperators.Between.ToString()) && pfilter.Datatype.Equals(PowerBIDataTypes.Numeric.ToString()))
                                {
                                    pfilter.Value = pfilter.Value;
                                }
                            }

                            var pbfw = new PBIFilterWindow_All(Datasetcollection, powbifil, captureModel, CaptureType_n, "", pbiRepo, pbiPage, pbiVisual);
                            if (pbfw.ShowDialog() == true)
                            {
                                // The window's CapturedFilters replace
                                // captureModel.CaptureFilters, and these are the filters that
                                // Apply_filters uses below.
                                captureModel.CaptureFilters = pbfw.CapturedFilters;
                                pbfw.Close();
                            }
                            else
                            {
                                pbfw.Close();
                                return;
                            }
                        }
                        #endregion filter window

                        // Applies the confirmed filters to the chosen visual, using dataset_n and
                        // EntitiesReport_UCV. This runs only when pbiRepo was loaded.
                        pbiRepo.Apply_filters(captureModel.CaptureFilters, dataset_n, EntitiesReport_UCV, null, pbiVisual);
                    }

                    srcucvPresent = Modeller_n.WritePdfFile(reportdocument_n);
                    // Unlike the Tableau path, the report, page and visual found above are passed
                    // so the capture output is tied to that visual.
                    srcucvRes = Class1.write_capture_filters(captureModel, CaptureType_n ?? "", Modeller_n, resultreport_n, "", pbiRepo, pbiPage, pbiVisual);
                }, executeOnSuccess: () =>
                {
                    // This callback hides the button progress indicator and switches the view to
                    // the report viewer and deploy controls.
                    this.progreesbarvisiblegetBtn = System.Windows.Visibility.Hidden;
                    this.getreportVisibility = Visibility.Hidden;
                    this.reportviewerVisibility = Visibility.Visible;
                    this.deployvisiblity = Visibility.Visible;
                }, executeOnError: () =>
                {
                    // The error callback makes the get-report button visible again so the user can
                    // retry.
                    this.getreportVisibility = Visibility.Visible;
                });
            }
            else if (captureModel.BICONN_ID_ONE.Type == BIModelType.SAPAnalytics)
            {
                byte[] srcucvRes = null;
                byte[] srcucvPresent = null;
                BIModel results = null;
                await Core.invoke_n(async () =>
                {
                    #region load besiucv data

                    // The SAPAnalytics walk uses the same connect, user, workspace, report and
                    // page steps as PowerBI.
                    captureModel.BICONN_ID_ONE.Connect();
                    results = captureModel.BICONN_ID_ONE.Model.Children.Where(u =>
                        u.ActualUserName == captureModel.BICONN_ID_ONE.ActualUserName)
                            .First();

                    var res_workspaces = results.Children
                            .Where(
                                p => p.Project_Id.Equals(this.captureModel.Source_Project_Id))
                            .FirstOrDefault();

                    var res_reports = res_workspaces.Children
                            .Where(p => p.ModelType.Equals(BIModelType.Report) &&
                                    p.Workbook_id.Equals(
                                        this.captureModel.Source_Workbook_id))
                            .FirstOrDefault();

                    var res_pages = res_reports.Children.Where(p => p.View_id.Equals(this.captureModel.Source_View_id)).FirstOrDefault();

                    await Selvivik.Common.Helper.BIAssitant_n.LoadVisuals(EntitiesReport_UCV.Count, EntitiesReport_UCV, res_pages);

                    // When no entities were loaded, the user is told and the get-report button is
                    // restored. Returning here skips filters and output.
                    if (EntitiesReport_UCV.Count == 0)
                    {
                        MessageBox.Show("No Pages were found");
                        this.progreesbarvisiblegetBtn = System.Windows.Visibility.Hidden;
                        this.getreportVisibility = Visibility.Visible;
                        return;
                    }

                    #endregion load besiucv data

                    // The as cast yields null when LoadBIPages returns something other than a
                    // SAPAnalyticsModel; the filter section is then skipped.
                    SAPAnalyticsModel pbiRepo = ApplicationHelper.LoadBIPages(this, "sapanalytics") as SAPAnalyticsModel;
                    if (pbiRepo != null)
                    {
                        // SAP visuals come from the loaded model's Source_Visual_n rather than a
                        // page lookup, so no page is passed to the filter window.
                        SAPAVisualModel pbiVisual = pbiRepo.Source_Visual_n;

                        #region filter window

                        var powbifil = new ObservableCollection<PowerBIFilter>(pbiVisual.Filters);
                        if (powbifil.Count == 0)
                        {
                            // With no existing filters, the table list comes from
                            // captureModel.Entities. When filters exist, it comes from the
                            // visual's own Tables.
                            ObservableCollection<DataSetTables> Datasetcollection = new ObservableCollection<DataSetTables>(captureModel.Entities);

                            var pbfw = new PBIFilterWindow_All(Datasetcollection, powbifil, captureModel, CaptureType_n, "", pbiRepo, null, pbiVisual);
                            if (pbfw.ShowDialog() == true)
                            {
                                captureModel.CaptureFilters = pbfw.CapturedFilters;
                                pbfw.Close();
                            }
                            else
                            {
                                pbfw.Close();
                                return;
                            }
                        }
                        else
                        {
                            ObservableCollection<DataSetTables> Datasetcollection = new ObservableCollection<DataSetTables>(pbiVisual.Tables);

                            var pbfw = new PBIFilterWindow_All(Datasetcollection, powbifil, captureModel, CaptureType_n, "", pbiRepo, null, pbiVisual);
                            if (pbfw.ShowDialog() == true)
                            {
                                captureModel.CaptureFilters = pbfw.CapturedFilters;
                                pbfw.Close();
                            }
                            else
                            {
                                pbfw.Close();
                                return;
                            }
                        }

                        #endregion filter window
                    }

                    srcucvPresent = Modeller_n.WritePdfFile(reportdocument_n);
                    // The result is cast with as, so srcucvRes is null if the helper returns
                    // anything other than a byte array.
                    srcucvRes = ApplicationHelper.write_capture_filters(captureModel, CaptureType_n ?? "", Modeller_n, resultreport_n, "", pbiRepo, null, null) as byte[];
                }, executeOnSuccess: () =>
                {
                    this.progressbar.VisibilityK = System.Windows.Visibility.Hidden;
                    this.progreesbarvisiblegetBtn = System.Windows.Visibility.Hidden;
                    this.getreportVisibility = Visibility.Hidden;
                    this.reportviewerVisibility = Visibility.Visible;
                    this.deployvisiblity = Visibility.Visible;
                }, executeOnError: () =>
                {
                    // On error the progress bar is hidden and the get-report button shown again,
                    // so the user can retry.
                    this.progressbar.VisibilityK = System.Windows.Visibility.Hidden;
                    this.getreportVisibility = Visibility.Visible;
                });
            }
        }
        #endregion Methods
    }
}
