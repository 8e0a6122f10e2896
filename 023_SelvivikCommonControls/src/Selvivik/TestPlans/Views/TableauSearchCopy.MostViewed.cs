/*
 * Fills a project node in the BI tree with its Tableau views and adds those views to the BI_Search
 * collection. The node is filled in one of two ways. It can take clones of the children of the
 * "BI_Users" node, or it can take clones of the matching entries in a list the caller passes in.
 * The "Most Viewed" node is handled apart from the others: when it is filled from the BI_Users
 * children, it is shown in the views grid and no views are added to BI_Search. Reading the passed
 * list is guarded by semaphore_prj, and tree changes that touch bound collections go through
 * ApplicationDispatcher.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using FontAwesome.WPF;
using Korzh.EasyQuery.ModelEditor;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using BusinessObjects.DSWS.Session;
using BI_Search;
using System.Xml.XPath;
using Microsoft.Practices.Prism.Regions;
using FuzzySharp;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for TableauSearchCopy.xaml
    /// </summary>
    public partial class TableauSearchCopy : UserControl
    {
        #region MostViewedNew
        /// <summary>
        /// Chooses among three paths by comparing the child count of the project node (sender) with
        /// that of the BI_Users node. Any exception on any path is caught and logged, so the
        /// returned task never faults.
        /// </summary>
        async Task PopulateUsers(BIModel sender, List<BIModel> vlist)
        {
            try
            {
                BIModel Project = sender;
                // The BI_Users node holds the cached user-level children. Its count and contents
                // decide below whether the project is reused, rebuilt from vlist, or cloned from
                // this node.
                BIModel ModelUsers = this.BIConnection.Children.FindItem(p => p.Children)
                    .Where(p => p.Name.Equals("BI_Users")).FirstOrDefault();
                // The project counts as already populated only when its child count matches
                // BI_Users. For example, 5 and 5 take this path, while a project with 3 children
                // against 5 (or with none) falls to the else branch.
                if (Project.Children != null && Project.Children.Count() > 0 && ModelUsers.Children.Count == Project.Children.Count)
                {
                    // The "Most Viewed" node is matched on both Paths and Name. Its views never go
                    // into BI_Search on this path.
                    if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
                    { }
                    else
                    {
                        var myViews = Project.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauView)).ToList();
                        foreach (var rd in myViews)
                        {
                            // This path removes duplicates by sap_item_CUID, while the other paths
                            // below compare names without regard to case.
                            var exists = BI_Search.Children.Where(r => r.sap_item_CUID == rd.sap_item_CUID).FirstOrDefault();
                            if (exists == null)
                            {
                                BI_Search.Children.Add(rd);
                            }
                        }
                    }
                }
                else
                {
                    // With an empty BI_Users node the project is rebuilt from vlist. When BI_Users
                    // has children but the counts differ, the project is cloned from BI_Users
                    // further below.
                    if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed")){}
                    else if (ModelUsers.Children.Count <= 0)
                    {
                        List<BIModel> list = new List<BIModel>();
                        // Holds semaphore_prj only while vlist is filtered and sorted; the finally
                        // block releases it even if filtering throws.
                        semaphore_prj.Wait();
                        try
                        {
                            // Matches by path prefix plus the item CUID when one is set, otherwise
                            // by sap_CUID. A project at "Reports/Sales" with item CUID "A1" keeps
                            // only entries under that path that carry "A1".
                            if (!string.IsNullOrEmpty(Project.sap_item_CUID))
                            {
                                list = vlist.Where((BIModel r) => r.Paths.StartsWith(Project.Paths) && r.sap_item_CUID == Project.sap_item_CUID).ToList();
                            }
                            else
                            {
                                list = vlist.Where((BIModel r) => r.Paths.StartsWith(Project.Paths) && r.sap_CUID == Project.sap_CUID).ToList();
                            }
                            // Sorting by Name sets the order in which the clones are added to the
                            // project.
                            list = (from r in list
                                    orderby r.Name
                                    select r).ToList();
                        }
                        finally
                        {
                            semaphore_prj.Release();
                        }
                        if (list != null && list.Count > 0)
                        {
                            if (ModelUsers.Children == null)
                            {
                                ModelUsers.Children = new BIModelCollection();
                            }
                            // The project's children are replaced on the application dispatcher,
                            // so the clear and the adds happen as one block on that dispatcher.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                Project.Children.Clear();
                                list.ToList().ForEach(delegate (BIModel f)
                                {
                                    Project.Children.Add(f.TreeClone());
                                });
                            });
                        }
                        // HasChildren follows the BI_Users node's own count, which this branch
                        // does not change, so an empty BI_Users stays false.
                        if (ModelUsers.Children.Count > 0)
                        {
                            ModelUsers.HasChildren = true;
                        }
                        else
                        {
                            ModelUsers.HasChildren = false;
                        }
                        if (list != null)
                        {
                            // Views are added to BI_Search twice, once through the dispatcher and
                            // once directly. Each pass skips names already present
                            // (case-insensitive), so a view is added at most once even if both
                            // passes see it.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
                                {
                                }
                                else
                                {
                                    var myViews = Project.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauView)).ToList();
                                    foreach (var rd in myViews)
                                    {
                                        var exists = this.BI_Search.Children.Where(r => r.Name.ToUpper() == rd.Name.ToUpper()).FirstOrDefault();
                                        if (exists == null)
                                        {
                                            this.BI_Search.Children.Add(rd);
                                        }
                                    }
                                }
                            });
                            if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
                            {
                            }
                            else
                            {
                                var loadedViews = Project.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauView)).ToList();
                                foreach (var rd in loadedViews)
                                {
                                    var exists = this.BI_Search.Children.Where(r => r.Name.ToUpper() == rd.Name.ToUpper()).FirstOrDefault();
                                    if (exists == null)
                                    {
                                        this.BI_Search.Children.Add(rd);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Clears the project before the background task adds a TreeClone of each
                        // BI_Users child.
                        Project.Children.Clear();
                        await Task.Run(() =>
                        {
                            ModelUsers.Children.ToList().ForEach(delegate (BIModel f)
                            {
                                Project.Children.Add(f.TreeClone());
                            });
                        });

                        // For "Most Viewed", the views grid is shown, the sheets and workbook
                        // grids are collapsed, and the project's children are bound directly, with
                        // no BI_Search update.
                        if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
                        {
                            Views_Grid.Visibility = System.Windows.Visibility.Visible;
                            Sheets_Grid.Visibility = System.Windows.Visibility.Collapsed;
                            Workbook_Grid.Visibility = System.Windows.Visibility.Collapsed;
                            // ToList gives the grid a snapshot, and the count label shows the same
                            // number of items.
                            Views_Data.ItemsSource = Project.Children.ToList();
                            Views_Count.Text = Project.Children.Count().ToString();
                        }
                        else
                        {
                            var myViews = Project.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauView)).ToList();
                            foreach (var rd in myViews)
                            {
                                var exists = BI_Search.Children.Where(r => r.Name.ToUpper() == rd.Name.ToUpper()).FirstOrDefault();
                                if (exists == null)
                                {
                                    BI_Search.Children.Add(rd);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, so callers awaiting this method get no error.
                Logger4Net.WriteException(ex);
            }
        }
        #endregion
    }

}
