/*
 * Lets the user choose which pages of a target Business Objects report are compared. SelectReport
 * builds a report object from the target fields of DataCompare_Model. It fills the report's pages
 * either from the matching entry already held under BIModel_Two or, after a session check, from
 * Get_SAP_Report_Pages, and shows them in a page selection view. When the user saves, the chosen
 * page names go into Target_PageNames and SaveTestCases persists the test cases. The busy
 * indicator and cursor are set on entry and cleared in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.Common;
using Selvivik.CommonControls.Views;
using Newtonsoft.Json;
using Selvivik.Common.Events;
using Selvivik.TestPlans.BIDataCompare.Views;
using System.Data;
using Selvivik.Data;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel
    {
        /// <summary>
        /// The method is async void, so callers cannot await it, and exceptions are caught and
        /// logged. Target connections of any other software type go straight to the finally block.
        /// </summary>
        public async void SelectReport()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                var test_Plan = Test_Plan;
                var eventArgs = new CommonEventArgs { Data = Test_Plan, IsBusy = true };
                EventsHandler.RaiseOnBusyCursorChanged(test_Plan, eventArgs);

                var BI_model = DataCompare_Model.BICONN_ID_TWO;
                if(BI_model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    // The PBIReport carries the SAP identifiers under Power BI-style names. The
                    // CUID is the Name, the project id the GroupId, the workbook id the ReportId
                    // and the site id the EmbedUrl, with ModelType set to SAP.
                    PBIReport report = new PBIReport()
                    {
                        Name = DataCompare_Model.Target_SAP_REPORT_CUID,
                        GroupId = DataCompare_Model.Target_Project_Id,
                        ReportId = DataCompare_Model.Target_Workbook_id,
                        BIModel = DataCompare_Model.BICONN_ID_TWO,
                        TestPlan = Test_Plan,
                        TestCaseId = DataCompare_Model.TestCaseId,
                        EmbedUrl = DataCompare_Model.Target_SiteId,
                        ModelType = BIModelType.SAP,
                        BookmarkData = DataCompare_Model.TargetBookmarkData,
                        Get_Page_PDF = false,
                        UsersRoleList = DataCompare_Model.Target_UserandRoles,
                        DatasetId = DataCompare_Model.Target_DatasetId
                    };

                    var biModel = BIModel_Two;

                    // Looks for an already loaded entry whose Name equals the report CUID among
                    // the items FindItem returns when walking BIModel_Two's Children; the first
                    // match is used.
                    BIModel mails = biModel.Children.FindItem(p => p.Children).Where(e => e.Name.Equals(report.Name)).FirstOrDefault();

                    if (mails != null)
                    {
                        // Cached children become pages directly, with no connection check and no
                        // server call.
                        if (mails.Children.Count > 0)
                        {
                            try
                            {
                                foreach (var item in mails.Children)
                                {
                                    // Each page is linked to the report as its Parent and to
                                    // BIModel_Two, starts unselected and not missing, and has page
                                    // filter loading turned off. An exception here is logged, and
                                    // the dialog still opens with the pages added so far.
                                    var page = new PBIPage(item);
                                    page.TestPlan = Test_Plan;
                                    page.GroupId = report.GroupId;
                                    page.ReportId = report.ReportId;
                                    page.BIModel = BIModel_Two;
                                    page.Parent = report;
                                    page.IsMissing = false;
                                    page.Get_Page_Filters = false;
                                    page.IsSelected = false;
                                    report.Children.Add(page);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                        else
                        {
                            try
                            {
                                // A failed session check returns before the dialog is shown; the
                                // finally block still clears the busy state.
                                bool connectionResult = await CheckConnectionSession(report.BIModel.BI_Type.softwareType, new List<BIModel> { BIModel_Two }.ToList());
                                if (!connectionResult)
                                {
                                    return;
                                }
                                List<BIModel> pagesList = new List<BIModel>();
                                // Get_SAP_Report_Pages runs on the thread pool, and Wait blocks
                                // this method until the page list is ready. An exception from it
                                // surfaces from Wait and is logged by the catch below, which
                                // leaves the report without pages.
                                var pages_task = System.Threading.Tasks.Task.Run(() => Get_SAP_Report_Pages(report));
                                pages_task.Wait();
                                pagesList = pages_task.Result;
                                foreach (var item in pagesList)
                                {
                                    var page = new PBIPage(item);
                                    page.TestPlan = Test_Plan;
                                    page.GroupId = report.GroupId;
                                    page.ReportId = report.ReportId;
                                    page.BIModel = BIModel_Two;
                                    page.Parent = report;
                                    page.IsMissing = false;
                                    page.Get_Page_Filters = false;
                                    page.IsSelected = false;
                                    report.Children.Add(page);
                                }
                            }
                            catch (Exception ex)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            }
                        }
                    }
                    else
                    {
                        // With no cached entry, the same connection check and page fetch are done
                        // as in the branch above.
                        try
                        {
                            bool connectionResult = await CheckConnectionSession(report.BIModel.BI_Type.softwareType, new List<BIModel> { BIModel_Two }.ToList());
                            if (!connectionResult)
                            {
                                return;
                            }
                            List<BIModel> pagesList = new List<BIModel>();
                            var pages_task = System.Threading.Tasks.Task.Run(() => Get_SAP_Report_Pages(report));
                            pages_task.Wait();
                            pagesList = pages_task.Result;
                            foreach (var item in pagesList)
                            {
                                var page = new PBIPage(item);
                                page.TestPlan = Test_Plan;
                                page.GroupId = report.GroupId;
                                page.ReportId = report.ReportId;
                                page.BIModel = BIModel_Two;
                                page.Parent = report;
                                page.IsMissing = false;
                                page.Get_Page_Filters = false;
                                page.IsSelected = false;
                                report.Children.Add(page);
                            }
                        }
                        catch (Exception ex)
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        }
                    }

                    // The view gets the currently saved page names, the report with its pages, the
                    // target connection and the target bookmark name. DataContext is set to this
                    // view model, so the view's bindings resolve against it.
                    Powerbi_Report_Pages_View view = new Powerbi_Report_Pages_View(DataCompare_Model.Target_PageNames, report, DataCompare_Model.BICONN_ID_TWO, null, string.Empty, DataCompare_Model.TargetBookmark_Name);
                    view.DataContext = this;

                    view.ShowDialog();

                    // Page names are saved only when the dialog returned a result and the view set
                    // ReportsSave; otherwise Target_PageNames stays as it was.
                    if (view.DialogResult != null && view.ReportsSave)
                    {
                        DataCompare_Model.Target_PageNames = view.Selected_Page_Names;
                        await SaveTestCases("");
                    }
                }
            }

            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            finally
            {
                // Runs on every exit, including the early returns after a failed connection check.
                Is_BusyModel.SetBusyIndicator(false);
                var eventArgs = new CommonEventArgs { Data = Test_Plan, IsBusy = false };
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, eventArgs);
            }
        }
    }
}
