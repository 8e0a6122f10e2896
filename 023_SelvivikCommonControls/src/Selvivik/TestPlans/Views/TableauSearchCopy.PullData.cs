/*
 * Loads a project node's children and merges the workbook nodes found under it into the BI_Search
 * collection. PullData finds the DataSets node under BIConnection that has the project's name. It
 * then does one of three things: reuses the project's children when the counts already match,
 * copies that node's cached children, or fetches children from TableauServiceContext and clones
 * them into both the node and the project. PullDataFromList follows the same outline against a
 * Workbooks node, filling it from a caller-supplied list filtered by project id. Both treat a
 * project whose Paths and Name are both "Most Viewed" as a case that gets no workbook merging.
 */
#region USINGS

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Application = Selvivik.Common.Behaviors.ApplicationDispatcher;

#endregion

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for TableauSearchCopy.xaml
    /// </summary>
    public partial class TableauSearchCopy : UserControl
    {
        /// <summary>
        /// Fills the project passed as sender and merges its workbook descendants into BI_Search.
        /// Any exception ends the method without a result or rethrow.
        /// </summary>
        private async Task PullData(object sender)
        {
            try
            {
                // If sender is not a BIModel, Project is null and the first member access throws,
                // which the catch below absorbs.
                BIModel Project = sender as BIModel;
                // FindItem is given the Children selector, and the result is narrowed to the first
                // DataSets node whose Name equals the project's Name, or null.
                BIModel ModelUsers = this.BIConnection.Children
                    .FindItem(p => p.Children)
                    .Where(p => ((BIModelType)p.ModelType).Equals(BIModelType.DataSets) && p.Name.Equals(Project.Name))
                    .FirstOrDefault();
                // Equal child counts mean the project already mirrors the data-set node, so
                // nothing is fetched or copied. For example, 4 and 4 takes this branch, while 0
                // and 4 or 4 and 0 fall to the else branch.
                if (Project.Children != null && Project.Children.Count() > 0
                    && ModelUsers.Children.Count == Project.Children.Count)
                {
                    // The special case needs both Paths and Name to be "Most Viewed"; a match on
                    // only one of them is merged normally.
                    if (!(Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed")))
                    {
                        var Workbooks = Project.Children
                            .FindItem(p => p.Children)
                            .Where(p => ((BIModelType)p.ModelType).Equals(BIModelType.Workbooks))
                            .ToList();

                        foreach (var x in Workbooks)
                        {
                            // Names are compared in upper case, so a workbook "SALES" is skipped
                            // when BI_Search already holds "Sales". This keeps BI_Search free of
                            // case-only duplicates.
                            BIModel rd = BI_Search.Children.Where(r => r.Name.ToUpper() == x.Name.ToUpper()).FirstOrDefault();
                            if (rd == null)
                            {
                                BI_Search.Children.Add(x);
                            }
                        }
                    }
                }
                else
                {
                    if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
                    {
                    }
                    else
                    {
                        // The data-set node holds nothing yet, so its children are requested from
                        // the service context with an empty second argument.
                        if (ModelUsers.Children.Count <= 0)
                        {
                            List<BIModel> list = TableauServiceContext.Instance.GetBIModelChildren(ModelUsers, "");
                            if (list != null && list.Count > 0)
                            {
                                if (ModelUsers.Children == null)
                                {
                                    ModelUsers.Children = new BIModelCollection();
                                }

                                // Items are added through the application dispatcher, and each one
                                // is a TreeClone. The data-set node and the project therefore
                                // receive separate copies of every fetched item.
                                Application.Instance.Dispatch(() =>
                                {
                                    list.ForEach(f =>
                                    {
                                        ModelUsers.Children.Add(f.TreeClone() as BIModel);
                                    });
                                });
                            }

                            // HasChildren is set from the node's count as read here, after the
                            // dispatched additions have been queued.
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
                                Application.Instance.Dispatch(() =>
                                {
                                    // The project's old children are cleared and replaced with
                                    // clones of the same fetched list. Both collections then reach
                                    // the list's count, which is the condition the first branch
                                    // tests on a later call.
                                    Project.Children.Clear();
                                    list.ForEach(async f =>
                                    {
                                        Project.Children.Add(f.TreeClone() as BIModel);
                                    });
                                });

                                if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
                                {
                                }
                                else
                                {
                                    // Workbooks are gathered from the project's refreshed children
                                    // and merged into BI_Search by name, as in the first branch.
                                    var Workbooks = Project.Children
                                        .FindItem(p => p.Children)
                                        .Where(p => ((BIModelType)p.ModelType).Equals(BIModelType.Workbooks))
                                        .ToList();
                                    foreach (var x in Workbooks)
                                    {
                                        BIModel rd = BI_Search.Children.Where(r => r.Name.ToUpper() == x.Name.ToUpper()).FirstOrDefault();
                                        if (rd == null)
                                        {
                                            BI_Search.Children.Add(x);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The cached path: the data-set node already has children, so the
                            // project is rebuilt from clones of them instead of calling the
                            // service.
                            Project.Children.Clear();
                            Action OnCurrent = () =>
                            {
                                ModelUsers.Children.ToList().ForEach(f =>
                                {
                                    Project.Children.Add(f.TreeClone() as BIModel);
                                });
                            };
                            // The copy runs on a thread-pool task and is awaited, so the workbook
                            // search below sees the full set of copied children.
                            await Task.Run(OnCurrent);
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
                                var Workbooks = Project.Children
                                    .FindItem(p => p.Children)
                                    .Where(p => ((BIModelType)p.ModelType).Equals(BIModelType.Workbooks))
                                    .ToList();

                                // Same case-insensitive merge into BI_Search as the other
                                // branches.
                                foreach (var x in Workbooks)
                                {
                                    BIModel rd = BI_Search.Children.Where(r => r.Name.ToUpper() == x.Name.ToUpper()).FirstOrDefault();
                                    if (rd == null)
                                    {
                                        BI_Search.Children.Add(x);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
            }
        }

        /// <summary>
        /// Like PullData, but it matches a Workbooks node by the project's name and takes its
        /// children from vlist rather than the service.
        /// </summary>
        private async Task PullDataFromList(object sender, List<BIModel> vlist)
        {
            try
            {
                BIModel Project = sender as BIModel;
                BIModel ModelUsers = this.BIConnection.Children
                    .FindItem(p => p.Children)
                    .Where(p => ((BIModelType)p.ModelType).Equals(BIModelType.Workbooks) && p.Name.Equals(Project.Name))
                    .FirstOrDefault();
                // Matching non-zero counts mean the project is already loaded, so only its
                // workbook descendants are merged into BI_Search.
                if (Project.Children != null && Project.Children.Count() > 0
                    && ModelUsers.Children.Count == Project.Children.Count)
                {
                    var Workbooks = Project.Children
                        .FindItem(p => p.Children)
                        .Where(p => ((BIModelType)p.ModelType).Equals(BIModelType.Workbooks))
                        .ToList();

                    foreach (var x in Workbooks)
                    {
                        BIModel rd = BI_Search.Children.Where(r => r.Name.ToUpper() == x.Name.ToUpper()).FirstOrDefault();
                        if (rd == null)
                        {
                            BI_Search.Children.Add(x);
                        }
                    }
                }
                else
                {
                    // A "Most Viewed" project returns here, so it is neither filled nor marked not
                    // busy.
                    if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
                    {
                        return;
                    }

                    var list = new List<BIModel>();
                    // sap_item_CUID takes precedence as the filter key. Project_Id is used only
                    // when it is null or empty, and items are matched on their own Project_Id in
                    // either case.
                    if (!string.IsNullOrEmpty(Project.sap_item_CUID))
                    {
                        list = vlist
                            .Where(r => r.Project_Id == Project.sap_item_CUID)
                            .ToList();
                    }
                    else
                    {
                        list = vlist
                            .Where(r => r.Project_Id == Project.Project_Id)
                            .ToList();
                    }

                    // Sorting by Name sets the order in which items are appended to the node.
                    list = list.OrderBy(r => r.Name).ToList();

                    if (list != null && list.Count > 0)
                    {
                        if (ModelUsers.Children == null)
                        {
                            ModelUsers.Children = new BIModelCollection();
                        }

                        // Items whose sap_item_CUID is already among the node's children are
                        // skipped. For example, if the node holds CUIDs A and B and the list has B
                        // and C, only C is added.
                        ModelUsers.Children.AddRange(list.Where(x => !ModelUsers.Children.Any(y => x.sap_item_CUID == y.sap_item_CUID)));
                        // IsBusy is cleared only when the filtered list had items; an empty match
                        // leaves the project's busy flag as it was.
                        Project.IsBusy = false;
                    }

                    // HasChildren mirrors whether the node now holds any children, whether they
                    // were added here or were already present.
                    if (ModelUsers.Children.Count > 0)
                    {
                        ModelUsers.HasChildren = true;
                    }
                    else
                    {
                        ModelUsers.HasChildren = false;
                    }
                }
            }
            catch (Exception Ex)
            {
            }
        }
    }
}
