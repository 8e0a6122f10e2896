/*
 * Shows a dialog that lets the user choose which pages of a Power BI report to keep, starting from
 * a comma-separated list of page ids. The constructor marks the listed pages as selected and binds
 * the page list; Refresh reconnects if needed, reloads the pages from the service, rebuilds the
 * report's page children and reapplies the same selection. Save turns the checked pages back into
 * a comma-separated id list and closes with ReportsSave set, while Cancel closes with it cleared.
 * Each handler logs its exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Entities;
using Selvivik.Data;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common.Helper;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for Powerbi_Report_Pages_View.xaml
    /// </summary>
    public partial class Powerbi_Report_Pages_View : Window
    {
        /// <summary>
        /// False by default; only Save sets it true and Cancel sets it false, so it tells whether
        /// the dialog ended through Save.
        /// </summary>
        public bool ReportsSave;
        public BIModel BICON;
        /// <summary>
        /// Filled only by Save when the report has children; otherwise it keeps its empty starting
        /// value.
        /// </summary>
        public string Selected_Page_Names = string.Empty;
        /// <summary>
        /// The incoming comma-separated page ids; Refresh reuses it, so a reload restores the
        /// original selection, not the current checkboxes.
        /// </summary>
        public string Page_Names;

        public PBIReport Report = new PBIReport();
        public Bookmark_Powerbi selectedBookmark = new Bookmark_Powerbi();

        PBIBookmarkCollection pBIBookmarkCollection;
        public string selected_bookmark = string.Empty;

        public Powerbi_Report_Pages_View(string pagenames, PBIReport report, BIModel bicon, PBIBookmarkCollection pBIBookmarkCollection, string ReportName, string select_bookmark, int tabindex = 0)
        {
            try
            {
                InitializeComponent();
                Owner = Application.Current.MainWindow;
                this.Page_Names = pagenames;
                this.Report = report;
                this.BICON = bicon;
                // Trim applies to the whole string, not to each entry, and each entry is compared
                // to PageId with Equals, so "a,b" selects pages "a" and "b" only on an exact
                // match.
                string[] select_pages = Page_Names.Trim().Split(',');
                // An empty list splits into one empty entry, e.g. "" gives [""], which falls to
                // the else branch and selects everything.
                if (select_pages.Count() > 0 && !string.IsNullOrEmpty(select_pages[0].ToString().Trim()))
                {
                    foreach (var page in select_pages)
                    {
                        PBITestCaseBase testcase = Report.Children.Where(p => p.ModelType == BIModelType.ReportPage && p.PageId.Equals(page)).FirstOrDefault();
                        if (testcase != null)
                        {
                            ((PBIPage)testcase).IsSelected = true;
                        }
                    }
                }
                else
                {
                    // Selects every child, including any that is not a report page.
                    Report.Children.ToList().ForEach(p => p.IsSelected = true);
                }
                // The binding is a deferred Where query over Report.Children, so only report pages
                // are listed.
                Pages_Data.ItemsSource = Report.Children.Where(p => p.ModelType == BIModelType.ReportPage);

                // Stores the bookmark passed by the caller.
                this.selected_bookmark = select_bookmark;

                Owner = Application.Current.MainWindow;
            }
            catch (Exception e)
            {
                // A failure here is logged and the window still opens with whatever state was set
                // before it.
                Logger4Net.WriteException(e);
            }
        }


        private List<BIModel> GetPageList()
        {
            return PowerBIServiceContext.Instance.GetPageList(BICON, Report.GroupId, Report.ReportId);
        }





        /// <summary>
        /// Non-Power BI connections return true untouched; for Power BI, a live token skips the
        /// awaited reconnect.
        /// </summary>
        private async Task<Boolean> CheckConnections(BIModel biModels)
        {
            bool check = true;
            if (biModels.BI_Type.softwareType == BISoftware.POWER_BI)
            {
                check = PowerBIServiceContext.Instance.IsTokenAlive(biModels);
                if (!check)
                {

                    check = await PowerBIServiceContext.Instance.CheckConnection(biModels);
                }
            }
            return check;
        }



        private async void btn_Refresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is reloaded when the connection check returns false.
                bool check = await CheckConnections(BICON);
                if (check)
                {
                    var models = new List<BIModel>();
                    // GetPageList runs through Task.Run, and Wait blocks until its result is
                    // available.
                    var pageListTask = Task.Run(() => GetPageList());
                    pageListTask.Wait();
                    models = pageListTask.Result;

                    // Finds, anywhere in the connection's tree, the service node for this report
                    // so its cached children match the fetched pages.
                    var ModelUsers = BICON.Children.FindItem(u => u.Children).Where(p => p.ModelType == BIModelType.Power_BI_Service && p.Report_Id.Equals(Report.ReportId)).FirstOrDefault();
                    if (ModelUsers != null)
                    {
                        // An empty or null fetch leaves the node's existing children in place;
                        // HasChildren is then recomputed from whatever it holds.
                        if (models != null && models.Count > 0)
                        {
                            ModelUsers.Children = new BIModelCollection();
                            models.ForEach(f => ModelUsers.Children.Add(f));
                        }
                        if (ModelUsers.Children.Count > 0)
                        {
                            ModelUsers.HasChildren = true;
                        }
                        else
                        {
                            ModelUsers.HasChildren = false;
                        }
                    }

                    // Report children are only replaced when the service returned pages, so an
                    // empty result keeps the current list.
                    if(models.Count() > 0)
                    {
                        // A leading users-collection node is kept and only page children after it
                        // are removed.
                        if (Report.Children.Count > 0 && Report.Children[0].ModelType == BIModelType.PBI_COLLECTION_USERS)
                        {
                            for (int i = 1; i < Report.Children.Count; i++)
                            {
                                if (Report.Children[i].ModelType == BIModelType.ReportPage)
                                {
                                    Report.Children.RemoveAt(i);
                                    // Stepping back compensates for RemoveAt shifting the rest
                                    // left; e.g. [Users, P1, P2] removes P1 at 1, revisits 1 and
                                    // removes P2, leaving [Users].
                                    i--;
                                }
                            }
                        }
                        else
                        {
                            Report.Children = new PBITestCaseBaseCollection();
                        }
                    }
                    
                    foreach (var model in models)
                    {
                        // New pages start unselected and missing-free; the selection pass below
                        // decides which get checked.
                        PBIPage page = new PBIPage(model)
                        {
                            TestPlan = Report.TestPlan,
                            GroupId = Report.GroupId,
                            ReportId = Report.ReportId,
                            BIModel = BICON,
                            Parent = Report,
                            IsMissing = false,
                            Get_Page_Filters = false,
                            IsSelected = false,
                        };
                        Report.Children.Add(page);
                    }

                    // Same selection rules as the constructor, but without the outer Trim.
                    var select_pages = Page_Names.Split(',');
                    if (select_pages.Count() > 0 && !string.IsNullOrEmpty(select_pages[0].ToString().Trim()))
                    {
                        foreach (var page in select_pages)
                        {
                            var testcase = Report.Children.Where(p => p.ModelType == BIModelType.ReportPage && p.PageId.Equals(page)).FirstOrDefault();
                            if (testcase != null)
                            {
                                ((PBIPage)testcase).IsSelected = true;
                            }
                        }
                    }
                    else
                    {
                        Report.Children.ToList().ForEach(p => p.IsSelected = true);
                    }

                    // Rebinds so the list reflects the rebuilt children.
                    Pages_Data.ItemsSource = Report.Children.Where(p => p.ModelType == BIModelType.ReportPage);

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Report.Children != null && Report.Children.Count > 0)
                {
                    // Joins the PageId of each selected child except the users-collection node,
                    // e.g. checked P1 and P3 give "P1,P3".
                    Selected_Page_Names = string.Join(",", Report.Children.Where(p => p.IsSelected && p.ModelType != BIModelType.PBI_COLLECTION_USERS).Select(p => p.PageId));
                }
                ReportsSave = true;
                this.Close();


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ReportsSave = false;
                this.Close();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void Page_checked(object sender, RoutedEventArgs e)
        {

        }

        private void Page_unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void CheckBox_Checked_Ws(object sender, RoutedEventArgs e)
        {
            try
            {
                // ToList snapshots the children before setting every one selected, including
                // non-page children.
                Report.Children.ToList().ForEach(p => p.IsSelected = true);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        private void CheckBox_UnChecked_ws(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears selection on every child, the counterpart of the select-all handler
                // above.
                Report.Children.ToList().ForEach(p => p.IsSelected = false);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void Description_DropDownOpened(object sender, System.EventArgs e)
        {
        }
    }
}
