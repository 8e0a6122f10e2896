/*
 * Lets the user search BI connection models and choose Tableau workbooks, views, sheets or queries
 * to copy into a selection list. Changing BIConnection clears the grids and reloads projects.
 * Search and reload handlers fill BI_Search with matching models. Helper methods fetch workbooks
 * or project children from TableauServiceContext and hang them under their projects. Each helper
 * clones the tree into BI_Search and rebinds Projects_Data on the UI thread. The OK handler walks
 * the checked items under BI_Search and adds them to Selected_List according to Format and
 * TP_TYPE, then closes the hosting RadWindow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for TableauSearchCopy.xaml
    /// </summary>
    public partial class TableauSearchCopy : UserControl
    {
        /// <summary>
        /// Read by btnOk_Click: when it equals "DATA" in any letter case, checked items are
        /// expanded one level deeper (sheets or their checked children) instead of taking the
        /// checked children directly.
        /// </summary>
        public string Format
        {
            get
            {
                return _Format;
            }

            set
            {
                _Format = value;
            }
        }
        /// <summary>
        /// Fetches every Tableau workbook in pages, in parallel, for all real projects in the tree.
        /// New ones are merged into All_WorkbookList without duplicates, and then attached to their
        /// projects on the UI thread.
        /// </summary>
        private void GetPageWiseWorkbooks(BIModel BI_Search)
        {
            // get the workbooks from every pagasize threads
            List<BIModel> ModelcloneProjects = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook)).ToList();
            Dictionary<int, List<BIModel>> tempcollection_dict = new Dictionary<int, List<BIModel>>();

            // The real projects are collected here; the "Most Viewed" and "Favorites"
            // pseudo-projects are excluded so only genuine projects are passed to the paged
            // service call.
            var mtest1 = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Project)).Where(p => p.Name != "Most Viewed" && p.Name != "Favorites").ToList();


            int pageSize = 200;
            // The configured page size is used only if it parses as a positive integer; a
            // non-numeric value, zero or a negative value falls back to 200.
            if (!int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out pageSize) || pageSize <= 0)
            {
                pageSize = 200;
            }
            // Integer division plus one gives the number of pages to request. For example, 450
            // workbooks with a page size of 200 give 450/200 = 2, plus 1 = 3 pages. An exact
            // multiple such as 400 also gives 3.
            int pageCount = (((totalwork_count / pageSize) + 1));
            int dd = totalwork_count;
            ParallelOptions po = new ParallelOptions();
            // At most one worker runs per page, so every page can be fetched at the same time.
            po.MaxDegreeOfParallelism = pageCount;

            Parallel.For(0, pageCount, po, i =>
            {
                List<BIModel> tempworkbooks = new List<BIModel>();
                // Pages are numbered from 1, so the loop index is shifted by one for both the
                // service call and the dictionary key.
                List<BIModel> Pagewise_work = TableauServiceContext.Instance.GetAllWorkbooks_PageWise(mtest1, i + 1, "");
               
                tempworkbooks.AddRange(Pagewise_work);
                // Dictionary is not thread-safe, so the lock serialises the Add calls coming from
                // parallel workers; each key i+1 is distinct, so Add never meets a duplicate key.
                lock (tempcollection_dict)
                {
                    tempcollection_dict.Add(i + 1, tempworkbooks);
                }
            });
            try
            {
                // Parallel.For returns only after every page has finished, so all pages are
                // present here; Dictionary does not promise key order, so pages may be merged in
                // any order.
                foreach (var item in tempcollection_dict)
                {
                    List<BIModel> pageWorkbooks = item.Value;
                    // A workbook is skipped if its sap_item_CUID is already in All_WorkbookList,
                    // so a workbook that appears on more than one page, or is already loaded, is
                    // stored once.
                    var newWorkbooks = pageWorkbooks.Where(x => !(All_WorkbookList.Any(y => x.sap_item_CUID == y.sap_item_CUID)));
                    this.All_WorkbookList.AddRange(newWorkbooks);
                }

                // Children and the bound grid belong to the UI, so the attach-and-rebind step is
                // handed to the application dispatcher.
                ApplicationDispatcher.Instance.Dispatch(async () =>
                {
                    try
                    {
                        List<BIModel> mtest = new List<BIModel>();
                        mtest.AddRange(BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Project)).Where(p => p.Name != "Most Viewed" && p.Name != "Favorites").ToList());
                        foreach (BIModel ss in mtest)
                        {
                            if (ss.Children == null) { ss.Children = new BIModelCollection(); }
                            dynamic zz = null;
                            // A workbook belongs to a project when its ParentLUID equals the
                            // string form of the project's sap_item_CUID.
                            var mtest123 = All_WorkbookList.Where(p => p.ParentLUID.Equals(ss.sap_item_CUID.ToString()));
                            zz = mtest123;
                            if (zz != null)
                            {
                                ss.Children.AddRange(zz);
                                // HasChildren is only ever set to true here; a project with no
                                // matching workbooks keeps whatever flag it had.
                                if (mtest123.Any())
                                {
                                    ss.HasChildren = true;
                                }
                            }

                        }
                        // The deep clone is assigned through the property so PropertyChanged fires
                        // for BI_Search. The parameter shadows the property, so this.BI_Search is
                        // needed to reach it.
                        BI_Search = (BIModel)BI_Search.Clone(true);
                        this.BI_Search = BI_Search;

                        // The grid lists every project except "Most Viewed"; "Favorites" is still
                        // shown.
                        Projects_Data.ItemsSource = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Project)).Where(p => p.Name != "Most Viewed").ToList();
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }
        /// <summary>
        /// Runs on a thread-pool thread and fills each project in mc_col. "Most Viewed" and
        /// "Favorites" get their items from dedicated service calls; every project gets the
        /// workbooks from the BI_Search tree whose ParentLUID matches it. The UI is refreshed by a
        /// blocking dispatcher call at the end.
        /// </summary>
        private async Task AssignWorkbooksToProjects(BIModel BI_Search, BIModelCollection mc_col)
        {
            await Task.Run(async () =>
            {
                try
                {
                    List<BIModel> mtest = new List<BIModel>();
                    List<BIModel> ModelcloneProjects = new List<BIModel>();
                    ModelcloneProjects = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Project)).ToList();
                    // This is the pool of workbooks found anywhere in the current tree; matching
                    // against it below is by ParentLUID.
                    mtest.AddRange(BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook)).Where(p => p.Name != "Most Viewed" && p.Name != "Favorites").ToList());
                    // ss is each project of total projects mc_col
                    foreach (BIModel ss in mc_col)
                    {
                        if (ss.Children == null) { ss.Children = new BIModelCollection(); }
                        if (ss.Name.Equals("Most Viewed"))
                        {
                            List<BIModel> z = await TableauServiceContext.Instance.GetMostViewed(ss);
                            if (z != null && z.Count > 0)
                            {
                                foreach (BIModel mc in z)
                                {
                                    // Items are compared by sap_item_CUID, so calling this method
                                    // again on the same projects adds no duplicate children.
                                    if (ss.Children.FirstOrDefault(x => x.sap_item_CUID == mc.sap_item_CUID) == null)
                                    {
                                        ss.Children.Add(mc);
                                    }
                                }
                            }
                        }
                        if (ss.Name.Equals("Favorites"))
                        {
                            List<BIModel> z = await TableauServiceContext.Instance.GetFavorites(ss);
                            if (z != null && z.Count > 0)
                            {
                                foreach (BIModel mc in z)
                                {
                                    if (ss.Children.FirstOrDefault(x => x.sap_item_CUID == mc.sap_item_CUID) == null)
                                    {
                                        ss.Children.Add(mc);
                                    }
                                }
                            }
                        }

                        // The query is lazy: it is run again by the foreach below and by Any(),
                        // each time against the same mtest list.
                        var mybooks = mtest.Where(p => p.ParentLUID.Equals(ss.sap_item_CUID.ToString()));

                        // Workbooks are attached to each project in mc_col by ParentLUID.
                        foreach (BIModel wb in mybooks)
                        {
                            if (ss.Children.FirstOrDefault(x => x.sap_item_CUID == wb.sap_item_CUID) == null)
                            {
                                ss.Children.Add(wb);
                            }
                        }
                        if (mybooks.Any())
                        {
                            ss.HasChildren = true;
                        }
                    }

                    // Invoke blocks the worker until the UI update ends, so the awaited task
                    // finishes only after the grid has been rebound and the count set.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        BI_Search = (BIModel)BI_Search.Clone(true);
                        this.BI_Search = BI_Search;
                        Projects_Data.ItemsSource = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Project)).Where(p => p.Name != "Most Viewed").ToList();

                        // The count shown is the number of projects passed in, not the number
                        // displayed in the grid.
                        prjectCount.Text = mc_col.Count.ToString();
                    });

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            });
        }

        /// <summary>
        /// Loads the direct children of ModelUsers, merges them without duplicates, and rebinds the
        /// project grid. The inner Dispatcher.Invoke means the service call itself runs on the UI
        /// thread. The task is not awaited, so the caller carries on at once.
        /// </summary>
        private void RunningTask(BIModel ModelUsers)
        {
            var myTask1 = Task.Run(() =>
            {
                {
                    this.Dispatcher.Invoke(() =>
                   {

                       List<BIModel> mc = TableauServiceContext.Instance.GetBIModelChildren(ModelUsers, "");
                       if (mc != null && mc.Count > 0)
                       {
                           if (ModelUsers.Children == null) { ModelUsers.Children = new BIModelCollection(); }
                           foreach (var temp in mc)
                           {
                               // Children are matched by sap_item_CUID; an item that is already
                               // present is not added again.
                               var firstOrDefault = ModelUsers.Children.Where(r => (r.sap_item_CUID == temp.sap_item_CUID)).FirstOrDefault();
                               if (firstOrDefault == null)
                               {
                                   ModelUsers.Children.Add(temp);
                               }
                           }
                       }
                       // Repeated here because the block above creates the collection only when
                       // the service returned items; this guarantees Children is non-null before
                       // Count is read.
                       if (ModelUsers.Children == null) { ModelUsers.Children = new BIModelCollection(); }
                       if (ModelUsers.Children.Count > 0)
                       {
                           ModelUsers.HasChildren = true;
                       }
                       else
                       {
                           ModelUsers.HasChildren = false;
                       }
                       // A null result clears the grid and count. An empty list still rebinds the
                       // grid and shows "0".
                       if (mc != null)
                       {
                           BI_Search = (BIModel)ModelUsers.Clone(true);

                           Projects_Data.ItemsSource =
                               BI_Search.Children.FindItem(p => p.Children)
                                   .Where(p => p.ModelType.Equals(BIModelType.Project))
                                   .ToList();
                           prjectCount.Text = mc.Count.ToString();
                       }
                       else
                       {
                           Projects_Data.ItemsSource = null;
                           prjectCount.Text = "";
                       }
                   });
                };
            });
        }
        /// <summary>
        /// Setting a connection swaps in the matching user entry, resets all grids, selects the
        /// first tab and starts a project reload.
        /// </summary>
        public BIModel BIConnection
        {
            get { return _bIConnection; }
            set
            {
                // The value is stored before UserCollection is read because that getter looks up
                // users through BIConnection.Mapping, so it must already see the new connection.
                _bIConnection = value;
                // The entry used is the one in the user collection that matches on ActualUserName,
                // UserName and Bi_namespace; if none matches, the stored connection becomes null.
                if (UserCollection != null) _bIConnection = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();

                clear_grids();
               
                Tab_Control.SelectedIndex = 0;
                  // The returned task is not awaited, so PropertyChanged below is raised before
                  // loading has finished.
                  Load_Projects_WorkBooks_Views(false);

                OnPropertyChanged("BIConnection");
              
            }
        }
        /// <summary>
        /// Empties the breadcrumb and the workbook, view and sheet grids with their counts and
        /// names, and shows only the workbook grid, so nothing from the previous connection stays
        /// visible.
        /// </summary>
        private void clear_grids()
        {
            //On connection change
            Breadcrumb.Children.Clear();
            WorkBooks_Data.ItemsSource = null;
            workbookCount.Text = string.Empty;
            Work_book_Crumb_Name = string.Empty;


            Views_Data.ItemsSource = null;
            View_Name_Crumb = string.Empty;
            Views_Count.Text = string.Empty;

            Sheets_Data.ItemsSource = null;
            Sheet_Count.Text = string.Empty;
            Workbook_Grid.Visibility = Visibility.Visible;
            Views_Grid.Visibility = Visibility.Collapsed;
            Sheets_Grid.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Holds the tree that the grids and btnOk_Click read. The helpers replace it with a deep
        /// clone after they change it, and each replacement raises PropertyChanged.
        /// </summary>
        public BIModel BI_Search
        {
            get { return _BI_Search; }
            set { _BI_Search = value; OnPropertyChanged("BI_Search"); }
        }
        
        /// <summary>
        /// Computed on each read from the current connection's Mapping, so it needs BIConnection to
        /// be non-null.
        /// </summary>
        public BIModelCollection UserCollection
        {
            get
            {
                return TreeModelData.Instance.GetUserCollection(BIConnection.Mapping);
            }
 
        }
        public BIModel BIConn_Search
        {
            get
            {
                return _bIConn_search;
            }
            set
            {
                _bIConn_search = value;
            }
        }

        /// <summary>
        /// When set to TPType.Regression, btnOk_Click does not add whole workbooks, queries or
        /// fully checked groups; it adds only the individual checked leaf items.
        /// </summary>
        public TPType TP_TYPE
        {
            get
            {
                return _Tp_Type;
            }
            set
            {
                _Tp_Type = value;
            }
        }

        #region INotifyPropertyChanged Interface

        /// <summary>
        /// Property Changed Event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are kept in the flr delegate field, which OnPropertyChanged invokes.
            add { flr += value; }
            remove { flr -= value; }
        }

        /// <summary>
        /// Notifies UI for a property change
        /// </summary>
        /// <param name="property"></param>
        protected void OnPropertyChanged(string property)
        {
            // The delegate is copied to a local first so that a handler removed between the null
            // check and the call cannot cause a null invocation.
            var propertyChanged = flr;

            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion

        /// <summary>
        /// Only a switch to the first tab reloads projects, workbooks and views; the breadcrumb is
        /// cleared after that load completes.
        /// </summary>
        private async void RadTabControl_SelectionChanged(object sender, Telerik.Windows.Controls.RadSelectionChangedEventArgs e)
        {
            if (this.Tab_Control.SelectedIndex == 0)
            {
                await Load_Projects_WorkBooks_Views(true);
                Breadcrumb.Children.Clear();

            }
        }
        /// <summary>
        /// Loads the connection's instance tree if needed, builds an endpoint model for each
        /// instance, and tests each one. Every instance that fails the check is added to
        /// UnConnectedModels.unConnectedModels. It returns false when the connection has no
        /// children or an exception occurs, and true otherwise. The busy indicator is left on for
        /// the caller to clear.
        /// </summary>
        private async Task<bool> CheckConnections(List<BIModel> biModels)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.radBusyIndicator.BusyContent = "Loading Connection Models";
                    this.radBusyIndicator.IsBusy = true;
                });

                List<BIModel> BIObjs = new List<BIModel>();
                // The tree is reloaded only for a root connection or one with no children; in any
                // other case BIObjs stays empty, so no instance is checked and the method returns
                // true.
                if (BIConnection.IsRoot || BIConnection.Children == null)
                {
                    BIObjs = await TreeModelData.Instance.LoadBIInstanceTreeCheckConn(BIConnection, true);
                }
                if (BIConnection.Children == null || BIConnection.Children.Count() == 0)
                {
                    return false;
                }
                //Check connectedness
                List<BIModel> BIOnPremidx = new List<BIModel>();
                List<BIModel> BIOnCloudidx = new List<BIModel>();
                if (BIConnection.IsOnCloud == false)
                {
                    foreach (BIModel BIClone in BIObjs)
                    {
                        // Each instance is cloned before endpoint conversion so the check works on
                        // a copy; instances whose endpoint cannot be built (null) are left out.
                        BIModel BIEClone = BIEndpoint.GetBIModelEndpointObj((BIModel)BIClone.Clone());
                        if (BIEClone != null) BIOnPremidx.Add(BIEClone);
                    }
                    BIOnPremidx.ForEach(BI =>
                    {
                        if (TableauServiceContext.Instance.CheckPremiseBIInstanceConnection(BI) == false)
                        {
                            // One connection is excluded by its exact name, so a failed check for
                            // it is never recorded as unconnected.
                            if (!BI.Name.Equals("Felix Connection"))
                            {
                                // A failed connection is added to the unconnected list.
                                UnConnectedModels.unConnectedModels.Add(BI);
                            }
                        }
                    });
                }
                else
                {
                    foreach (BIModel BIClone in BIObjs)
                    {
                        BIModel BIEClone = BIEndpoint.GetBIModelCloudEndpointObj((BIModel)BIClone.Clone());
                        if (BIEClone != null) BIOnCloudidx.Add(BIEClone);
                    }

                    BIOnCloudidx.ForEach(BI =>
                    {
                        // Cloud endpoints go through the same connection check as on-premise ones;
                        // only the endpoint builder differs.
                        if (TableauServiceContext.Instance.CheckPremiseBIInstanceConnection(BI) == false)
                        {
                            UnConnectedModels.unConnectedModels.Add(BI);
                        }
                    });

                }
                return true;

            }

            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return false;
            }
        }
        /// <summary>
        /// Re-runs the connection check; the finally block turns off the busy indicator that
        /// CheckConnections switched on, even if the check throws.
        /// </summary>
        private async void Reload_WS_buton_click(object sender, RoutedEventArgs e)
        {
            try
            {

                await CheckConnections(null);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
              
            }
            finally
            {
                radBusyIndicator.IsBusy = false;
            }

        }

        private async void Search_WS_buton_click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A search runs only when the typed text is at least four characters long; shorter
                // text does nothing.
                if (Connections_Select.Vis_text.Length >= 4)
                {

                    // Model objects are loaded first, skipping any whose File_Extension contains
                    // "db" in any letter case, so the name search below sees the full tree.
                    await TreeModelData.Instance.LazyLoad_getModelObjects(Connections_Select.ds_mc, obj => !obj.File_Extension.ToLower().Contains("db"));
                    BIModelCollection mc_col = new BIModelCollection();

                    // Names are matched by case-insensitive substring, so the text "sale" matches
                    // a model named "Sales Q1".
                    mc_col.AddRange(Connections_Select.ds_mc.Find(x => x.Children).Where(p => p.Name.ToLower().Contains(Connections_Select.Vis_text.ToLower())).ToList());
                    BIModelCollection templist = new BIModelCollection();

                    // The old results are cleared only when something matched, but mc_col is
                    // assigned below in every case, so an empty search still leaves BI_Search with
                    // no children.
                    if (mc_col.Count != 0)
                    {

                        BI_Search.Children.Clear();
                        Projects_Data.ItemsSource = null;
                    }
                    BI_Search.Children = mc_col;
                    await Load_Projects_WorkBooks_Views(true);
                    var watch = System.Diagnostics.Stopwatch.StartNew();

                    string x = (watch.ElapsedMilliseconds / (1000 * 60)).ToString();
                    // The count shown is the number of Project-type items anywhere in the reloaded
                    // tree.
                    this.prjectCount.Text = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Project)).Count().ToString();

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
              
            }
        }
        /// <summary>
        /// Builds Selected_List from what is checked under BI_Search, then always closes the
        /// hosting window. Checked workbooks are handled first; checked queries are used only when
        /// no workbook is checked.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            RadWindow radWindow = this.ParentOfType<RadWindow>();
            try
            {
                var BI_list = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook) && p.IsChecked).ToList();
                    
                if (BI_list.Count > 0)
                {
                    foreach (BIModel def in BI_list)
                    {
                        var BIClone = def;
                        if (BIClone.Children == null)
                        {
                            // A workbook whose children were never loaded is taken whole, unless
                            // the plan type is Regression, in which case nothing from it is added.
                            if (!this.TP_TYPE.Equals(TPType.Regression)) Selected_List.Add(BIClone);
                            continue;
                        }
                        if (BIClone.Children != null)
                        {
                            // A workbook with no children, or with all children checked, is taken
                            // as one item. For example, 3 views with 3 checked gives one entry,
                            // while 2 of 3 checked falls through to adding single items.
                            if ((BIClone.Children.Count()) == 0 || (BIClone.Children.Where(p => p.IsChecked).Count()) == (BIClone.Children.Count()))
                            {
                                if (!this.TP_TYPE.Equals(TPType.Regression))
                                {
                                    Selected_List.Add(BIClone);
                                    continue;
                                }
                            }
                        }
                        if (Format.ToUpper().Equals("DATA"))
                        {
                            foreach (BIModel sp in BIClone.Children.Where(p => p.IsChecked))
                            {
                                if (sp.Children != null)
                                {
                                    // A checked child is taken whole when it has no children, or
                                    // when none or all of its children are checked, unless the
                                    // plan type is Regression.
                                    if ((sp.Children.Count()) == 0 || ((sp.Children.Where(p => p.IsChecked).Count()) == 0 || (sp.Children.Where(p => p.IsChecked).Count()) == (sp.Children.Count())))
                                    {
                                        if (!this.TP_TYPE.Equals(TPType.Regression))
                                        {
                                            Selected_List.Add(sp);
                                            continue;
                                        }
                                    }

                                }

                                // Sheets or pages are leaf items and are added directly, in
                                // Regression mode as well.
                                if (sp.ModelType == BIModelType.SheetOrPage)
                                {
                                    Selected_List.Add(sp);
                                }
                                else
                                {
                                    foreach (BIModel ip in sp.Children.Where(p => p.IsChecked))
                                    {
                                        Selected_List.Add(ip);
                                    }
                                }

                            }
                        }
                        else
                        {
                            // Outside "DATA" format only the checked direct children are added.
                            // For example, 2 checked views of 3 give 2 entries.
                            foreach (BIModel ip in BIClone.Children.Where(p => p.IsChecked))
                            {
                                Selected_List.Add(ip);
                            }
                        }

                    }
                }
                else
                {
                    // Queries follow the same rules as workbooks, except that a query with null
                    // Children is not taken whole.
                    var QBI_list = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Query) && p.IsChecked).ToList();

                    if (QBI_list.Count > 0)
                    {
                        foreach (BIModel def in QBI_list)
                        {
                            var BIClone = def;
                            if (BIClone.Children != null)
                            {
                                if ((BIClone.Children.Count()) == 0 || (BIClone.Children.Where(p => p.IsChecked).Count()) == (BIClone.Children.Count()))
                                {
                                    if (!this.TP_TYPE.Equals(TPType.Regression))
                                    {
                                        Selected_List.Add(BIClone);
                                        continue;
                                    }
                                }
                            }
                            if (Format.ToUpper().Equals("DATA"))
                            {
                                foreach (BIModel sp in BIClone.Children.Where(p => p.IsChecked))
                                {
                                    if (sp.Children != null)
                                    {
                                        if ((sp.Children.Count()) == 0 || ((sp.Children.Where(p => p.IsChecked).Count()) == 0 || (sp.Children.Where(p => p.IsChecked).Count()) == (sp.Children.Count())))
                                        {
                                            if (!this.TP_TYPE.Equals(TPType.Regression))
                                            {
                                                Selected_List.Add(sp);
                                                continue;
                                            }
                                        }

                                    }

                                    if (sp.ModelType == BIModelType.SheetOrPage)
                                    {
                                        Selected_List.Add(sp);
                                    }
                                    else
                                    {
                                        foreach (BIModel ip in sp.Children.Where(p => p.IsChecked))
                                        {
                                            Selected_List.Add(ip);
                                        }
                                    }

                                }
                            }
                            else
                            {
                                foreach (BIModel ip in BIClone.Children.Where(p => p.IsChecked))
                                {
                                    Selected_List.Add(ip);
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
              
            }

            // The window is closed whether or not the selection succeeded; setting its owner to
            // the main window first gives focus back to that window.
            if (radWindow != null)
            {
                radWindow.Owner = Application.Current.MainWindow;
                radWindow.Close();
            }
        }
        /// <summary>
        /// Shows a busy indicator and looks up the views of the first workbook found under the
        /// connection. The indicator is reset in finally, so it clears even if the lookup throws.
        /// </summary>
        private void Workbook_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                radBusyIndicator.IsBusy = true;
                radBusyIndicator.BusyContent = "Loading...";
                string ss = ((System.Windows.Controls.TextBlock)sender).Text;
                // The search uses the first TableauWorkbook in the connection tree, not the text
                // of the clicked block read above.
                var res = BIConnection.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook));
                if (res != null)
                {
                    BIModel b1 = res.FirstOrDefault();
                    if (b1 != null)
                    {
                        List<BIModel> mc = TableauServiceContext.Instance.Search_Views(b1, "");
                    }
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            finally
            {
                radBusyIndicator.IsBusy = false;
                radBusyIndicator.BusyContent = "";
            }
        }
        private async Task GetProjectWorkbooks(BIModel sender, List<BIModel> vlist)
        {
        }

        private async Task Project_Click_New(object sender, RoutedEventArgs e)
        {
            // The item's DataContext is cast directly to BIModel, so a different type throws; a
            // null DataContext casts to null and is skipped below.
            BIModel item = (BIModel)((RadComboBoxItem)sender).DataContext;
            BIModel sender_data = item as BIModel;

            if(item != null)
            {
                List<BIModel> vlist = new List<BIModel>();
               // Each click starts with a fresh empty list and passes false as the last argument.
               await _FetchData(sender_data, vlist, false);
            }

        }
     
        private async Task Project_Click_TestN(object sender, List<BIModel> vlist)
        {
        }
        private async Task Project_Click_Test(object sender, List<BIModel> vlist)
        {
        }
    }
}
