/*
 * Loads Tableau workbooks for a BI search tree into a tabbed view while a busy indicator shows
 * progress. ShowSheetAndViews switches the tab, walks the tree and fetches workbooks for its
 * projects. It then either merges existing workbook nodes into All_WorkbookList and returns, or
 * runs LoadWorkbooksFromConnection. That method fetches workbooks per site, calls
 * GetPageWiseWorkbooks for the first site's projects, re-fetches sites in parallel passes and
 * waits until no project is marked busy. IsBusy flags on tree nodes serve as shared work markers,
 * sysobj guards All_WorkbookList, and Task_Canceller's token is passed to the parallel loops.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.Behaviors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Telerik.Windows.Data;


namespace Selvivik.TestPlans.Views
{
    public partial class TableauSearchCopy : UserControl
    {
        /// <summary>
        /// Static lock shared by every instance of the control, held around updates to
        /// All_WorkbookList.
        /// </summary>
        private static readonly object sysobj = new object();

        /// <summary>
        /// If reload is false and the tree already holds workbook nodes, those are merged and the
        /// method returns early; otherwise workbooks are loaded from the service. The finally block
        /// clears the busy indicator on every exit, including that early return and any logged
        /// exception.
        /// </summary>
        public async Task ShowSheetAndViews(BIModel BI_Search, bool reload)
        {
            try
            {
                Workbook_Grid.Visibility = System.Windows.Visibility.Visible;

                Views_Grid.Visibility = System.Windows.Visibility.Collapsed;

                Sheets_Grid.Visibility = System.Windows.Visibility.Collapsed;

                Tab_Control.SelectedIndex = 1;
                radBusyIndicator.IsBusy = true;

                radBusyIndicator.BusyContent = "Loading Workbooks...";

                All_WorkbookList = new List<BIModel>();

                BIModelCollection mc_col = new BIModelCollection();

                // Clears IsBusy on all projects except the "Most Viewed" and "Favorites" entries,
                // so a flag left from an earlier run cannot keep the two-second wait loop in
                // LoadWorkbooksFromConnection polling.
                BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauProject)).Where(p => p.Name != "Most Viewed" && p.Name != "Favorites").ToList().ForEach(p => p.IsBusy = false);

                // FindItem walks the tree through each node's Children; only workbook nodes
                // already present are kept here.
                List<BIModel> workbook_source = BI_Search.Children.FindItem(p => p.Children)
                    .Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook)).ToList();

                List<BIModel> mtestr = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauProject)).Where(p => p.Name != "Most Viewed" && p.Name != "Favorites").ToList();

                int totalwork_count_1 = 1;

                // The service call runs on a pool thread so the control is not blocked while it
                // completes.
                await Task.Run(() =>
                {
                    Selvivik.Data.TableauServiceContext.Instance.GetAllWorkbooks(mtestr, ref totalwork_count_1, "");
                });

                // Early path: taken only when workbooks already exist and no reload was asked for.
                if (workbook_source != null && workbook_source.Count > 0 && !reload)
                {
                    try
                    {
                        lock (sysobj)
                        {
                            // Adds only workbooks whose sap_item_CUID is not already in
                            // All_WorkbookList; Distinct then applies BIModel's default equality.
                            All_WorkbookList.AddRange(workbook_source.Where(x => !All_WorkbookList.Any(y => x.sap_item_CUID == y.sap_item_CUID)).Distinct());
                        }

                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {


                        });
                    }
                    catch (Exception exp)
                    {
                        Logger4Net.WriteException(exp);
                    }

                    return;
                }

                List<BIModel> Workbooklist = new List<BIModel>();

                int skip_count = 0;

                List<BIModel> projects = new List<BIModel>();

                // With skip_count at 0 this takes the first 200 project nodes in tree order.
                projects = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauProject)).Skip(skip_count).Take(200).ToList();

                mc_col.Add(projects.AsEnumerable()); //Getting Only Projects

                // Fills the tree from the service; the workbooks are then re-read from the tree
                // below.
                await LoadWorkbooksFromConnection(BI_Search, mc_col, Workbooklist);

                // Keeps workbooks under active sites only, replacing the list passed to the
                // loader.
                Workbooklist = BI_Search.Children.FindItem(p => p.Children)
                                  .Where(p => p.ModelType.Equals(BIModelType.TableauSite))
                                  .Where(p => p.IsActive)
                                  .ToList()
                                  .FindItem(p => p.Children)
                                  .Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook)).ToList();


                Workbooklist = Workbooklist.Distinct().ToList();

                lock (sysobj)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {


                    });
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }
            finally
            {

                // Sent through the dispatcher so the indicator is changed on the UI thread.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {

                    radBusyIndicator.IsBusy = false;
                });


            }
        }

        /// <summary>
        /// Fetches workbooks for every site, then per project of the first site, then per site in
        /// parallel passes, and returns once no non-placeholder item in mc_col is busy.
        /// </summary>
        private async Task LoadWorkbooksFromConnection(BIModel BI_Search, BIModelCollection mc_col, List<BIModel> Workbooklist)
        {
            // Seeds the wait loop at the end; if zero, that loop does not run.
            int count = mc_col.Count(p => p.Name != "Most Viewed" && p.Name != "Favorites");

            await Task.Run(() =>
            {
                List<BIModel> site_list = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauSite)).Where(p => p.Name != "Most Viewed" && p.Name != "Favorites").ToList();

                int totalwork_count_1 = 1;

                List<BIModel> paginatedlist = Data.TableauServiceContext.Instance.GetAllWorkbooks(site_list, ref totalwork_count_1, "");

                // Skips workbooks whose sap_item_CUID is already in the list.
                Workbooklist.AddRange(paginatedlist.Where(x => !Workbooklist.Any(y => x.sap_item_CUID == y.sap_item_CUID)));

                ApplicationDispatcher.Instance.Dispatch(() =>
                {


                });

                // Runs synchronously inside this task and blocks until its own passes end.
                GetPageWiseWorkbooks(BI_Search);

                Workbooklist = new List<BIModel>();
                Workbooklist.AddRange(All_WorkbookList);

                int normal_count = 0;

                List<BIModel> workbooks = new List<BIModel>();

                // Marks every site busy; the flag is set when ToList runs the Select.
                workbooks = Selvivik.Common.Helper.LinqExtensions.FindItem(BI_Search.Children, p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauSite)).Select(c => { c.IsBusy = true; return c; }).ToList();

                // Repeats while any site is still busy; each finished body clears its own flag, so
                // a site that completes drops out of the next pass.
                do
                {
                    ParallelOptions parallelOptions = new ParallelOptions()
                    {

                        MaxDegreeOfParallelism = 10,

                        CancellationToken = Task_Canceller.Token
                    };


                    normal_count = workbooks.Where(r => r.IsBusy).Count();

                    // At most ten sites run at once; the lock is needed because List.AddRange is
                    // not thread-safe when called from parallel bodies.
                    Parallel.ForEach(workbooks.Where(r => r.IsBusy), parallelOptions, r =>
                    {
                        SessionModel.Instance.Run(() =>
                        {

                            List<BIModel> site_workbooks = Selvivik.Data.TableauServiceContext.Instance.GetAllWorkbooks(new BIModelCollection() { r }, ref totalwork_count_1, "Individual");

                            lock (Workbooklist)
                            {
                                Workbooklist.AddRange(site_workbooks);
                            }
                        });

                        r.IsBusy = false;
                    }
                    );


                    normal_count = workbooks.Where(r => r.IsBusy).Count();


                }
                while (normal_count > 0);
            });

            await Task.Run(() =>
            {
                // Polls every two seconds until no item in mc_col other than the two placeholders
                // is busy.
                while (count > 0)
                {
                    Thread.Sleep(2000);

                    count = mc_col.Where(p => p.Name != "Most Viewed" && p.Name != "Favorites").Where(r => r.IsBusy).Count();
                }
            });

        }

        /// <summary>
        /// Takes the first site in the tree, marks its projects that have children busy, and
        /// fetches "Page" workbooks for each project's children, at most ten at a time, passing
        /// count by ref.
        /// </summary>
        public void GetPageWiseWorkbooks(BIModel BI_Search)
        {
            List<BIModel> mc_col = new List<BIModel>();

            int count = 0;

            mc_col = BI_Search.Children.FindItem(p => p.Children)
                              .Where(p => p.ModelType.Equals(BIModelType.TableauSite))
                ?.FirstOrDefault()
                ?.Children.FindItem(p => p.Children)

                 .Where(p => p.ModelType.Equals(BIModelType.TableauProject))
                 .Where(p => p.Children != null)
                 .Select(p =>
                 {
                     p.IsBusy = true;

                     return p;
                 })
                 .ToList();

            do
            {
                ParallelOptions parallelOptions = new ParallelOptions()
                {

                    MaxDegreeOfParallelism = 10,

                    CancellationToken = Task_Canceller.Token
                };

                count = mc_col.Where(r => r.IsBusy).Count();
                // The while test reads count after this pass, and every GetAllWorkbooks call
                // receives it by ref, so the loop ends once count is zero or less when the pass
                // finishes.
                Parallel.ForEach(mc_col.Where(r => r.IsBusy), parallelOptions, r =>
                {
                    SessionModel.Instance.Run(() =>
                    {

                        Selvivik.Data.TableauServiceContext.Instance.GetAllWorkbooks(r.Children, ref count, "Page");
                    });


                    // Clearing the flag excludes this project from the next pass's busy filter.
                    r.IsBusy = false;
                });
            }
            while (count > 0);
        }
    }
}
