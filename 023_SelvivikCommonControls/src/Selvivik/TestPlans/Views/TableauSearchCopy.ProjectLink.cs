/*
 * Responds to a click on a project hyperlink by switching the visible grids to that project and
 * filling them with its contents. The clicked BIModel is matched by Name_Id to a Site node under
 * BIConnection. The child counts of the two nodes decide whether the project's loaded children are
 * reused, reloaded through GetProjectLists, or fetched as workbooks from All_WorkbookList or the
 * Tableau service. Project nodes found under the result are merged into BI_Search, which feeds
 * Projects_Data, and workbook nodes feed WorkBooks_Data. A project whose Paths and Name both equal
 * "Most Viewed" shows its children in the views grid instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using System.Data;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System.Xaml;
using Telerik.Windows.Controls;
using System.Windows.Documents;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using System.Threading.Tasks;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using Newtonsoft.Json;
using Selvivik.Data;
using Microsoft.Win32;
using Microsoft.PowerBI.Api.Models;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for TableauSearchCopy.xaml
    /// </summary>
    public partial class TableauSearchCopy : UserControl
    {
        /// <summary>
        /// Expects sender to be a Hyperlink whose CommandParameter is a BIModel. Grid visibility,
        /// tab and breadcrumb are reset before any loading, so the workbook grid shows first and
        /// later branches may switch to the views grid.
        /// </summary>
        private async void Project_Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var hyperlink = sender as Hyperlink;
                BIModel Project = hyperlink.CommandParameter as BIModel;

                Workbook_Grid.Visibility = System.Windows.Visibility.Visible;
                Views_Grid.Visibility = System.Windows.Visibility.Collapsed;
                Sheets_Grid.Visibility = System.Windows.Visibility.Collapsed;
                Tab_Control.SelectedIndex = 1;
                // Project_Crumb_Name is set before the breadcrumb is cleared and rebuilt by the
                // calls below.
                Project_Crumb_Name = Project.Name;

                Breadcrumb.Children.Clear();
                Clear_Sear_Textboxes();
                Add_Bread_Crumb_Projects();

                // FirstOrDefault yields null when no Site node has the project's Name_Id.
                BIModel ModelUsers = BIConnection.Children.FindItem(p => p.Children).Where(f => f.ModelType.Equals(BIModelType.Site) && f.Name_Id.Equals(Project.Name_Id)).FirstOrDefault();

                // Reuse path: the project already has children, and their number equals the site
                // node's child count, so nothing is fetched. For example, 4 and 4 take this
                // branch, while 0 and 4, or 4 and 5, fall through to the checks below.
                if (Project.Children != null && Project.Children.Count() > 0 && ModelUsers.Children != null && ModelUsers.Children.Count == Project.Children.Count)
                {
                    // Both Paths and Name must equal "Most Viewed". Such a project lists its
                    // children as views and returns early, and the finally block still clears the
                    // busy indicator.
                    if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
                    {
                        Views_Grid.Visibility = System.Windows.Visibility.Visible;
                        Sheets_Grid.Visibility = System.Windows.Visibility.Collapsed;
                        Workbook_Grid.Visibility = System.Windows.Visibility.Collapsed;

                        Views_Data.ItemsSource = Project.Children.ToList();
                        Views_Count.Text = Project.Children.Count().ToString();
                        return;
                    }

                    // The busy indicator is raised through ApplicationDispatcher while project
                    // nodes are merged into BI_Search.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        radBusyIndicator.IsBusy = true;
                        radBusyIndicator.BusyContent = "Loading Data...";
                    });

                    var projects = Project.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Projects)).ToList();
                    foreach (var rd in projects)
                    {
                        // A node is added only when no node in this batch with the same Name is
                        // already in BI_Search. For example, with two nodes both named "Sales",
                        // the first is added and the second is skipped. Names added by earlier
                        // batches are not compared against.
                        var existing = projects.Where(p => p.Name.Equals(rd.Name) && BI_Search.Children.Contains(p)).FirstOrDefault();
                        if (existing == null)
                        {
                            BI_Search.Children.Add(rd);
                        }
                    }

                    // Projects_Data is bound to every Projects node found under BI_Search, not
                    // only this project's, so the count includes earlier merges. When none are
                    // found, the previous binding and count are kept.
                    var Items1 = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Projects));
                    if (Items1 != null && Items1.Count() > 0)
                    {
                        Projects_Data.ItemsSource = Items1.ToList();
                        prjectCount.Text = Items1.Count().ToString();
                    }

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        radBusyIndicator.IsBusy = false;
                        radBusyIndicator.BusyContent = "";
                    });
                }
                else if (ModelUsers.Children != null && ModelUsers.Children.Count > 0)
                {
                    // Reload path: the site node has children but the project's count differs, so
                    // the project's children are emptied before GetProjectLists runs on a worker
                    // thread. Later steps read Project.Children after the await.
                    if (Project.Children == null) Project.Children = new BIModelCollection(); else Project.Children.Clear();
                    await Task.Run(() =>
                    {
                        // The wait dialog gets a status and a restarted timer. Cancelling is
                        // disallowed, so the load runs to its end, and minimizing is allowed only
                        // while the call runs. The dialog is closed once the call returns.
                        BusyIndicatorWait.Instance.BusyWaitDialog.CurrentStatus = "Loading Searched Projects";
                        BusyIndicatorWait.Instance.BusyWaitDialog.ResetTimer();
                        BusyIndicatorWait.Instance.BusyWaitDialog.AllowCancellation = false;
                        BusyIndicatorWait.Instance.BusyWaitDialog.AllowMinimize = true;
                        GetProjectLists(Project);
                        BusyIndicatorWait.Instance.BusyWaitDialog.AllowMinimize = false;
                        BusyIndicatorWait.Instance.BusyWaitDialog.Close();
                    });

                    // After the await, the same Most Viewed test and BI_Search merge as in the
                    // reuse path apply to the reloaded children. Here there is no early return,
                    // and the busy indicator is cleared at the end of the else block.
                    if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
                    {
                        Views_Grid.Visibility = System.Windows.Visibility.Visible;
                        Sheets_Grid.Visibility = System.Windows.Visibility.Collapsed;
                        Workbook_Grid.Visibility = System.Windows.Visibility.Collapsed;

                        Views_Data.ItemsSource = Project.Children.ToList();
                        Views_Count.Text = Project.Children.Count().ToString();
                    }
                    else
                    {
                        var projects = Project.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Projects)).ToList();
                        foreach (var rd in projects)
                        {
                            var existing = projects.Where(p => p.Name.Equals(rd.Name) && BI_Search.Children.Contains(p)).FirstOrDefault();
                            if (existing == null)
                            {
                                BI_Search.Children.Add(rd);
                            }
                        }

                        var Items1 = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Projects));
                        if (Items1 != null && Items1.Count() > 0)
                        {
                            Projects_Data.ItemsSource = Items1.ToList();
                            prjectCount.Text = Items1.Count().ToString();
                        }

                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            radBusyIndicator.IsBusy = false;
                            radBusyIndicator.BusyContent = "";
                        });
                    }
                }
                else
                {
                    var list = new List<BIModel>();
                    // Fetch path: the site node has no children. Workbooks come from
                    // All_WorkbookList when it has entries, keeping TableauWorkbook nodes whose
                    // Parent_Name equals the project's Name. Otherwise they are requested from the
                    // Tableau service.
                    if (All_WorkbookList != null && All_WorkbookList.Count > 0)
                    {
                        list = All_WorkbookList.ToList().Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook) && p.Parent_Name.Equals(Project.Name)).ToList();
                    }
                    else
                    {
                        await Task.Run(() =>
                        {
                            BusyIndicatorWait.Instance.BusyWaitDialog.CurrentStatus = "Loading Projects";
                            BusyIndicatorWait.Instance.BusyWaitDialog.ResetTimer();
                            BusyIndicatorWait.Instance.BusyWaitDialog.AllowCancellation = false;
                            BusyIndicatorWait.Instance.BusyWaitDialog.AllowMinimize = true;
                            // list is assigned inside the worker lambda, and the await ensures the
                            // assignment is done before list is read below.
                            list = TableauServiceContext.Instance.GetBIModelChildren(Project, "");
                            BusyIndicatorWait.Instance.BusyWaitDialog.AllowMinimize = false;
                            BusyIndicatorWait.Instance.BusyWaitDialog.Close();
                        });
                    }

                    if (list != null && list.Count > 0)
                    {
                        // The site node's children are created here when it has none yet.
                        if (ModelUsers.Children == null)
                        {
                            ModelUsers.Children = new BIModelCollection();
                        }

                        foreach (var mr in list)
                        {
                            // A workbook is added to the site node only when no child has the same
                            // Workbook_id. Both the site node and the project are then filled from
                            // the same list by the same rule, so if the same nodes come back, a
                            // later click finds matching counts and takes the reuse path.
                            if (ModelUsers.Children.Where(p => p.Workbook_id.Equals(mr.Workbook_id)).FirstOrDefault() == null)
                            {
                                ModelUsers.Children.Add(mr);
                            }
                        }
                    }

                    // HasChildren follows whether the site node ended up with any children.
                    if (ModelUsers.Children != null && ModelUsers.Children.Count > 0)
                    {
                        ModelUsers.HasChildren = true;
                    }
                    else
                    {
                        ModelUsers.HasChildren = false;
                    }

                    // A null list clears the workbook grid and count and returns. An empty list
                    // continues and leaves the project with no children.
                    if (list == null)
                    {
                        WorkBooks_Data.ItemsSource = null;
                        workbookCount.Text = "";
                        return;
                    }

                    if (Project.Children == null) Project.Children = new BIModelCollection(); else Project.Children.Clear();
                    foreach (var mr in list)
                    {
                        // Duplicates by Workbook_id are dropped. For example, a list with ids 7, 7
                        // and 9 gives two children, while the count text below still reads 3 from
                        // list.Count.
                        if (Project.Children.Where(p => p.Workbook_id.Equals(mr.Workbook_id)).FirstOrDefault() == null)
                        {
                            Project.Children.Add(mr);
                        }
                    }

                    if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
                    {
                        Views_Grid.Visibility = System.Windows.Visibility.Visible;
                        Sheets_Grid.Visibility = System.Windows.Visibility.Collapsed;
                        Workbook_Grid.Visibility = System.Windows.Visibility.Collapsed;

                        Views_Data.ItemsSource = Project.Children.ToList();
                        Views_Count.Text = list.Count().ToString();
                    }
                    else
                    {
                        // The direct children are bound first, and the project nodes found beneath
                        // them are then merged into BI_Search.
                        WorkBooks_Data.ItemsSource = Project.Children.ToList();
                        workbookCount.Text = list.Count().ToString();

                        var projects = Project.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Projects)).ToList();
                        foreach (var rd in projects)
                        {
                            var existing = projects.Where(p => p.Name.Equals(rd.Name) && BI_Search.Children.Contains(p)).FirstOrDefault();
                            if (existing == null)
                            {
                                BI_Search.Children.Add(rd);
                            }
                        }

                        var Items1 = BI_Search.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Projects));
                        if (Items1 != null && Items1.Count() > 0)
                        {
                            Projects_Data.ItemsSource = Items1.ToList();
                            prjectCount.Text = Items1.Count().ToString();
                        }

                        // This replaces the ItemsSource set above with only Workbook nodes
                        // from the flattened tree, while the count shows direct children.
                        WorkBooks_Data.ItemsSource = Project.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook)).ToList();
                        // For the example above, the count becomes 2, the number of direct
                        // children after duplicates are dropped.
                        workbookCount.Text = Project.Children.Count().ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown above, including one from a missing site node or a sender
                // without a BIModel, empties only the workbook grid and count. Other grids keep
                // what was already bound, and the exception is logged.
                WorkBooks_Data.ItemsSource = null;
                workbookCount.Text = "";
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The busy indicator is cleared here on every exit, including the early returns
                // and the catch.
                radBusyIndicator.IsBusy = false;
                radBusyIndicator.BusyContent = "";
            }
        }
    }
}
