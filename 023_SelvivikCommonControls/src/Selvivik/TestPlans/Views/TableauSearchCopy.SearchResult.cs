/*
 * Loads Tableau workbooks into a search tree and a workbook grid, and runs refresh-detail lookups
 * for refresh schedules. Search_Result processes projects in parallel on a background task. Each
 * project either copies its loaded workbooks into the search node, or attaches matching entries
 * from the flat workbook list under the connection's project node through the application
 * dispatcher. It then dispatches the count and grid update. Workbook_tab_Click cancels
 * Task_Canceller, whose token Search_Refresh_Workbooks gives its parallel loop, so a tab click can
 * stop a refresh pass.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    public partial class TableauSearchCopy : UserControl
    {
        public async Task Search_Result(BIModel BI_Search, BIModelCollection mc_col, List<BIModel> Workbooklist)
        {
            int imd = 0;
            await Task.Run(delegate
            {
                imd++;
            });
            // Blocks the calling thread for two seconds before projects other than the Most Viewed
            // and Favorites entries are checked for IsBusy.
            Thread.Sleep(2000);
            int count = (from p in mc_col
                         where p.Name != "Most Viewed" && p.Name != "Favorites"
                         select p).Where((BIModel r) => r.IsBusy).Count();
            await Task.Run(delegate
            {
                int irp_col2 = 0;
                // ToList takes a snapshot, so the parallel loop walks a copy of mc_col and can run
                // several projects at once.
                Parallel.ForEach(mc_col.ToList(), delegate (BIModel Project)
                {
                    // IsBusy is cleared at the Most Viewed exit or after the branch below; an
                    // exception reaching the catch leaves it true.
                    Project.IsBusy = true;
                    try
                    {
                        // The project node of the same name under the connection holds the
                        // project's workbooks. FirstOrDefault yields null when the connection has
                        // no such project node, and the later ModelUsers.Children accesses then
                        // throw into the catch below.
                        BIModel ModelUsers = BIConnection.Children.FindItem((BIModel p) => p.Children).Where((BIModel p) => p.ModelType.Equals(BIModelType.TableauProject) && p.Name.Equals(Project.Name)).FirstOrDefault();
                        // Taken when the project's child count equals that of the connection's
                        // project node. For example, 3 and 3 merges the workbooks into the search
                        // node, while 3 and 5 rebuilds the node from Workbooklist.
                        if (Project.Children != null && Project.Children.Count() > 0 && ModelUsers.Children.Count == Project.Children.Count)
                        {
                            List<BIModel> items = Project.Children.FindItem((BIModel p) => p.Children).Where((BIModel p) => p.ModelType.Equals(BIModelType.TableauWorkbook)).ToList();
                            foreach (BIModel rd in items)
                            {
                                // Names are compared after ToUpper, so a workbook whose name
                                // differs only in case from an existing search child is not added.
                                BIModel bIModel = BI_Search.Children.Where((BIModel r) => r.Name.ToUpper() == rd.Name.ToUpper()).FirstOrDefault();
                                if (bIModel == null)
                                {
                                    BI_Search.Children.Add(rd);
                                }
                            }
                        }
                        else
                        {
                            // The Most Viewed entry has no project workbooks to load, so it
                            // returns with IsBusy cleared and imd left unchanged.
                            if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
                            {
                                Project.IsBusy = false;
                                return;
                            }
                            List<BIModel> list = new List<BIModel>();
                            // A non-empty sap_item_CUID selects workbooks whose Project_Id equals
                            // that CUID; otherwise the project's own Project_Id is matched.
                            list = ((!string.IsNullOrEmpty(Project.sap_item_CUID)) ? Workbooklist.Where((BIModel r) => r.Project_Id == Project.sap_item_CUID).ToList() : Workbooklist.Where((BIModel r) => r.Project_Id == Project.Project_Id).ToList());
                            list = (from r in list
                                    orderby r.Name
                                    select r).ToList();
                            if (list != null && list.Count > 0)
                            {
                                // semaphore_prj lets one parallel project at a time hand its list
                                // to the dispatcher.
                                semaphore_prj.Wait();
                                ApplicationDispatcher instance = ApplicationDispatcher.Instance;
                                instance.Dispatch(async delegate
                                {
                                    // irp_col2 sums the workbook counts of every project that
                                    // reaches this point.
                                    irp_col2 += list.Count;
                                    if (ModelUsers.Children == null)
                                    {
                                        ModelUsers.Children = new BIModelCollection();
                                    }
                                    // Drops workbooks whose sap_item_CUID is already under the
                                    // node, so a repeated search does not duplicate them; Distinct
                                    // then removes repeats within the list.
                                    IEnumerable<BIModel> source = list.Where((BIModel x) => !ModelUsers.Children.Any((BIModel y) => x.sap_item_CUID == y.sap_item_CUID));
                                    if (source != null && source.Count() > 0)
                                    {
                                        ModelUsers.Children.AddRange(source.Distinct());
                                    }
                                });
                                semaphore_prj.Release();
                            }
                            if (ModelUsers.Children.Count > 0)
                            {
                                // Rebuilds the children as a distinct collection and sets
                                // HasChildren from the count, so the tree shows an expander only
                                // when workbooks exist.
                                ModelUsers.Children = new BIModelCollection(ModelUsers.Children.Distinct());
                                ModelUsers.HasChildren = true;
                            }
                            else
                            {
                                ModelUsers.HasChildren = false;
                            }
                        }
                        Project.IsBusy = false;
                        imd++;
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                });
                // Runs once every project iteration has finished, copying totalwork_count_1 and
                // binding the grid to a snapshot of mrd.
                ApplicationDispatcher.Instance.Dispatch(async delegate
                {
                    totalwork_count = totalwork_count_1;
                    WorkBooks_Data.ItemsSource = mrd.ToList();
                });
            });
        }

        private async void Workbook_tab_Click(object sender, RoutedEventArgs e)
        {
            // Tab index 1 shows the full workbook list; any other tab binds mrd only when the grid
            // has no source yet.
            if (Tab_Control.SelectedIndex == 1)
            {
                await ApplicationDispatcher.Instance.RunOnUIThreadAsync(async delegate
                {
                    WorkBooks_Data.ItemsSource = All_WorkbookList.ToList();
                });
            }
            else if (WorkBooks_Data.ItemsSource == null)
            {
                WorkBooks_Data.ItemsSource = mrd;
            }
            // The null-conditional skips cancellation when no canceller exists;
            // throwOnFirstException makes Cancel rethrow the first registered callback's
            // exception.
            Task_Canceller?.Cancel(throwOnFirstException: true);
            await ApplicationDispatcher.Instance.RunOnUIThreadAsync(async delegate
            {
                int selectedIndex = Tab_Control.SelectedIndex;
            });
        }

        private async Task Search_Refresh_Workbooks(BIModel BI_Search, BIModelCollection mc_col)
        {
            int num = 0;
            List<BIModel> biModels = new List<BIModel>();
            // The first batch takes up to 1000 workbooks whose refresh is scheduled; later batches
            // ignore refresh status.
            biModels = (from p in BI_Search.Children.FindItem((BIModel p) => p.Children)
                        where p.ModelType.Equals(BIModelType.TableauWorkbook) && p.RefreshStatus != RefreshStatus.NotScheduled
                        select p).Skip(num).Take(1000).ToList();
            do
            {
                // Reads Task_Canceller.Token on each pass, so a cancel from the tab click makes
                // Parallel.ForEach throw OperationCanceledException.
                ParallelOptions parallelOptions = new ParallelOptions
                {
                    MaxDegreeOfParallelism = 200,
                    CancellationToken = Task_Canceller.Token
                };
                // Each iteration waits for its refresh, so Parallel.ForEach returns only after all
                // refreshes finish and their exceptions reach this method's task.
                Parallel.ForEach(mc_col.Where((BIModel r) => r.ModelType.Equals(BIModelType.RefreshSchedule)), parallelOptions, delegate (BIModel BIData)
                {
                    // Guid.Parse throws FormatException when SchedueleId is not a valid GUID.
                    Task.Run(() => Search_Refresh_Details(BIData.Paths, TenentId, Clientid, Clientsecret, Tenant_Data, Subcloudtype, Guid.Parse(BIData.SchedueleId))).GetAwaiter().GetResult();
                });
                // Advances by 200 per pass. For 450 workbooks, passes fetch 200 at offset 200, 50
                // at offset 400 and none at offset 600, which ends the loop.
                num += 200;
                biModels = (from p in BI_Search.Children.FindItem((BIModel p) => p.Children)
                            where p.ModelType.Equals(BIModelType.TableauWorkbook)
                            select p).Skip(num).Take(200)
                            .ToList();
                // Appends the batch to mc_col. The next pass calls Search_Refresh_Details again
                // for every RefreshSchedule item in mc_col.
                mc_col.Add(biModels.AsEnumerable());
            }
            while (biModels.Count > 0);
        }
    }
}
