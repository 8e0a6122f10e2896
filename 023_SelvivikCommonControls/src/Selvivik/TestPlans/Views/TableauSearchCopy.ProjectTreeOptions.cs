/*
 * Fills a project node of the BI tree before it is selected, using a ModelUsers node found
 * anywhere under BIConnection as the store of the project's items. If the project already holds as
 * many children as ModelUsers, only its workbooks are merged into BI_Search. If ModelUsers is
 * empty, it is filled from vlist and clones are added to the project. Otherwise the project's
 * children are replaced by clones of ModelUsers. Any exception ends the method quietly, since the
 * catch is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Telerik.Windows.Data;
using Selvivik.Entities;
namespace Selvivik.TestPlans.Views
{
    public partial class TableauSearchCopy : UserControl
    {
        private async Task Project_Tree_Options_Before_Selection(object sender, List<BIModel> vlist)
        {
            try
            {
                BIModel Project = sender as BIModel;
                // FindItem flattens the whole BIConnection subtree through each node's Children,
                // so the first ModelUsers node at any depth is used; if none exists, the later
                // dereference throws and the empty catch swallows it.
                BIModel ModelUsers = BIConnection.Children.FindItem(p => { return p.Children; }).Where(p => p.ModelType.Equals(BIModelType.ModelUsers)).FirstOrDefault();
                // Equal counts mean the project is already in step with ModelUsers. For example, 3
                // and 3 take this branch, while 2 project children against 3 take the rebuild
                // below.
                if ((Project.Children != null && Project.Children.Count() > 0) && ModelUsers.Children.Count == Project.Children.Count)
                {
                    if (!(Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed")))
                    {
                        // Workbooks are gathered from every depth of the project subtree, not just
                        // its direct children.
                        var list = Project.Children.FindItem(p => { return p.Children; }).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook)).ToList();
                        foreach (var rd in list)
                        {
                            // Duplicates are detected by Name alone, so a workbook whose name
                            // already appears in BI_Search is skipped even if it belongs to
                            // another project.
                            var result = BI_Search.Children.Where(x => x.Name == rd.Name).FirstOrDefault();
                            if (result == null)
                            {
                                BI_Search.Children.Add(rd);
                            }
                        }
                    }
                }
                else if (!(Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed")))
                {
                    if (ModelUsers.Children.Count <= 0)
                    {
                        var list = new List<BIModel>();
                        // A non-empty sap_item_CUID takes priority as the match key; Project_Id is
                        // used only when the CUID is null or empty.
                        if (!string.IsNullOrEmpty(Project.sap_item_CUID))
                        {
                            list = vlist.Where(r => r.sap_item_CUID == Project.sap_item_CUID).ToList();
                        }
                        else
                        {
                            list = vlist.Where(r => r.Project_Id == Project.Project_Id).ToList();
                        }
                        // Sorting here fixes the order in which items enter both ModelUsers and
                        // the project.
                        list = list.OrderBy(r => r.Name).ToList();
                        if (list != null && list.Count > 0)
                        {
                            if (ModelUsers.Children == null)
                            {
                                ModelUsers.Children = new BIModelCollection();
                            }
                            // The additions are marshalled through ApplicationDispatcher so the
                            // bound UI collection is changed on the dispatcher's thread.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                list.ForEach(f => ModelUsers.Children.Add(f));
                            });
                        }

                        // HasChildren follows whatever count ModelUsers.Children reports at this
                        // point, after the dispatch call.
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
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                // The project receives TreeClone copies, while ModelUsers keeps
                                // the original objects from vlist.
                                list.ForEach(f => Project.Children.Add(f.TreeClone() as BIModel));
                            });
                            if (!(Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed")))
                            {
                                var workbooks = Project.Children.FindItem(p => { return p.Children; }).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook)).ToList();
                                foreach (var rd in workbooks)
                                {
                                    var result = BI_Search.Children.Where(x => x.Name == rd.Name).FirstOrDefault();
                                    if (result == null)
                                    {
                                        BI_Search.Children.Add(rd);
                                    }
                                }
                            }
                        }
                        // This return stops the first-fill path from reaching the clear-and-copy
                        // steps below.
                        return;
                    }

                    // The project's current children are discarded so the copy below mirrors
                    // ModelUsers exactly rather than appending to stale items.
                    Project.Children.Clear();
                    // The copy is started from a pool thread, but the collection changes
                    // themselves still run through the dispatcher; awaiting it keeps the workbook
                    // merge below after the copy request.
                    await Task.Run(() =>
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            ModelUsers.Children.ToList().ForEach(f => Project.Children.Add(f.TreeClone() as BIModel));
                        });
                    });

                    if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
                    {
                        Views_Grid.Visibility = Visibility.Visible;
                        Sheets_Grid.Visibility = Visibility.Collapsed;
                        Workbook_Grid.Visibility = Visibility.Collapsed;
                        Views_Data.ItemsSource = Project.Children.ToList();
                        Views_Count.Text = Project.Children.Count().ToString();
                    }
                    else
                    {
                        // The workbook merge repeats the first branch, now over the freshly cloned
                        // children.
                        var list = Project.Children.FindItem(p => { return p.Children; }).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook)).ToList();
                        foreach (var rd in list)
                        {
                            // An existing entry with the same Name blocks the add, so repeated
                            // selections do not grow BI_Search.
                            var result = BI_Search.Children.Where(x => x.Name == rd.Name).FirstOrDefault();
                            if (result == null)
                            {
                                BI_Search.Children.Add(rd);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
