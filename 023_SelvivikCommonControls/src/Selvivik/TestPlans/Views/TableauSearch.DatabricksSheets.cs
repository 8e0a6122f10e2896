/*
 * Handles a click on a view link in the search control. It rebuilds the breadcrumb trail for the
 * clicked view, switches from the workbook and view grids to the sheets grid, and fills the sheets
 * list with the view's child models. Those children come from one of three places: the clicked
 * model itself when it already has some, a node with the same Id in the BIConnection tree, or a
 * TableauServiceContext fetch run on a background task. Every child gets GetSubCharts before
 * binding. A busy indicator covers the whole load, and any exception empties the list and is
 * logged.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for TableauSearch.xaml
    /// </summary>
    public partial class TableauSearch : UserControl
    {
        /// <summary>
        /// The handler is async void because it is an event handler, so the try/catch below is the
        /// only thing that keeps load failures from escaping it.
        /// </summary>
        private async void nav_to_databricks_sheets_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The indicator is turned on first and turned off in the finally block, so it is
                // reset whether the load succeeds, finds nothing or throws.
                radBusyIndicator.IsBusy = true;
                radBusyIndicator.BusyContent = "Loading...";
                // The clicked hyperlink carries the view model in CommandParameter. If the
                // parameter is not a BIModel, the result is null and reading its Name below
                // throws, which the catch turns into an empty list.
                BIModel TableauView = ((System.Windows.Documents.Hyperlink)sender).CommandParameter as BIModel;
                // The trail is rebuilt from scratch on every click, so crumbs from the previously
                // shown page do not pile up.
                Breadcrumb.Children.Clear();
                // With a recorded project name the trail starts "Projects > project name > ", and
                // the project crumb reopens that project's workbooks. Without one it starts with a
                // generic "Workbooks > " crumb.
                if (!string.IsNullOrEmpty(Project_Crumb_Name))
                {
                    // Projects Breadcrumb
                    TextBlock Projects = new TextBlock();
                    Projects.TextDecorations = TextDecorations.Underline;
                    // Every clickable crumb uses this link colour, underline and hand cursor. The
                    // " > " separators are plain text one point smaller.
                    Projects.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                    Projects.FontSize = 12;
                    Projects.Text = "Projects";
                    Projects.PreviewMouseDown += new MouseButtonEventHandler(Open_All_Projects);
                    Projects.VerticalAlignment = VerticalAlignment.Center;
                    Projects.Cursor = Cursors.Hand;
                    Breadcrumb.Children.Add(Projects);
                    TextBlock projectsToWorkBooks = new TextBlock();
                    projectsToWorkBooks.FontSize = 10;
                    projectsToWorkBooks.Text = " > ";
                    projectsToWorkBooks.VerticalAlignment = VerticalAlignment.Center;
                    Breadcrumb.Children.Add(projectsToWorkBooks);
                    // WorkBooks Breadcrumb
                    TextBlock WorkBooks = new TextBlock();
                    WorkBooks.TextDecorations = TextDecorations.Underline;
                    WorkBooks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                    WorkBooks.FontSize = 12;
                    WorkBooks.Text = Project_Crumb_Name;
                    WorkBooks.VerticalAlignment = VerticalAlignment.Center;
                    WorkBooks.PreviewMouseDown += new MouseButtonEventHandler(Open_All_WorkBooks);
                    WorkBooks.Cursor = Cursors.Hand;
                    Breadcrumb.Children.Add(WorkBooks);
                    TextBlock projectToWorkBooks = new TextBlock();
                    projectToWorkBooks.FontSize = 10;
                    projectToWorkBooks.Text = " > ";
                    projectToWorkBooks.VerticalAlignment = VerticalAlignment.Center;
                    Breadcrumb.Children.Add(projectToWorkBooks);
                }
                else
                {
                    // WorkBooks Breadcrumb
                    TextBlock WorkBooks = new TextBlock();
                    WorkBooks.TextDecorations = TextDecorations.Underline;
                    WorkBooks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                    WorkBooks.FontSize = 12;
                    WorkBooks.Text = "Workbooks";
                    WorkBooks.VerticalAlignment = VerticalAlignment.Center;
                    WorkBooks.PreviewMouseDown += new MouseButtonEventHandler(Open_All_WorkBooks);
                    WorkBooks.Cursor = Cursors.Hand;
                    Breadcrumb.Children.Add(WorkBooks);
                    TextBlock projectToWorkBooks = new TextBlock();
                    projectToWorkBooks.FontSize = 10;
                    projectToWorkBooks.Text = " > ";
                    projectToWorkBooks.VerticalAlignment = VerticalAlignment.Center;
                    Breadcrumb.Children.Add(projectToWorkBooks);
                }
                // The workbook crumb is added only when a workbook name was recorded, and clicking
                // it goes back to that workbook through Open_Workbook_Click.
                if (!string.IsNullOrEmpty(Work_book_Crumb_Name))
                {
                    // WorkBook Breadcrumb
                    TextBlock WorkBook = new TextBlock();
                    WorkBook.TextDecorations = TextDecorations.Underline;
                    WorkBook.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                    WorkBook.FontSize = 12;
                    WorkBook.Text = Work_book_Crumb_Name;
                    WorkBook.VerticalAlignment = VerticalAlignment.Center;
                    WorkBook.PreviewMouseDown += new MouseButtonEventHandler(Open_Workbook_Click);
                    WorkBook.Cursor = Cursors.Hand;
                    Breadcrumb.Children.Add(WorkBook);
                    TextBlock workbookToViews = new TextBlock();
                    workbookToViews.FontSize = 10;
                    workbookToViews.Text = " > ";
                    workbookToViews.VerticalAlignment = VerticalAlignment.Center;
                    Breadcrumb.Children.Add(workbookToViews);
                }
                // The last crumb is the current view, so it is plain text with no click handler.
                // Its name is also kept in View_Name_Crumb.
                TextBlock viewToSheets = new TextBlock();
                viewToSheets.FontSize = 12;
                viewToSheets.Text = TableauView.Name;
                viewToSheets.VerticalAlignment = VerticalAlignment.Center;
                View_Name_Crumb = TableauView.Name;               
                Breadcrumb.Children.Add(viewToSheets);
                // The list, count and sheet search box are reset before loading, so sheets from
                // the previous view are not shown under the new crumb.
                Sheets_Data.ItemsSource = null;
                Sheet_Count.Text = string.Empty;
                Sheets_Grid.Visibility = Visibility.Visible;
                Views_Grid.Visibility = Visibility.Hidden;
                Workbook_Grid.Visibility = Visibility.Hidden;
                SheetsearchText.Text = string.Empty;
                // When the clicked model already holds children, they are used as they are and no
                // service call is made.
                if ((TableauView != null) && (TableauView.Children != null) && (TableauView.Children.Count() > 0))
                {
                    // Each child has GetSubCharts called before binding. ToList hands the grid a
                    // snapshot rather than the model's own collection.
                    TableauView.Children.ToList().ForEach(f => f.GetSubCharts());
                    this.Sheets_Data.ItemsSource = TableauView.Children.ToList();
                    // For example, a view with 3 children shows "Total Worksheets Count: 3".
                    Sheet_Count.Text = "Total Worksheets Count: " + TableauView.Children.Count();
                }
                else
                {
                    // FindItem walks the BIConnection tree through each node's Children. The first
                    // node whose Id equals the clicked model's Id is taken, so with duplicate Ids
                    // the later matches are ignored.
                    BIModel ModelUsers = BIConnection.Children.FindItem(p => p.Children).Where(d => d.Id == TableauView.Id).FirstOrDefault();
                    if (ModelUsers != null)
                    {
                        // The matching tree node has no children yet, so they are fetched from the
                        // service on a thread-pool task, passing an empty string as the second
                        // argument.
                        if (ModelUsers.Children == null || ModelUsers.Children.Count() <= 0)
                        {
                            List<BIModel> list = await Task.Run(() => { return Selvivik.Data.TableauServiceContext.Instance.GetBIModelChildren(ModelUsers, ""); });
                            if (list != null && list.Count > 0)
                            {
                                if (ModelUsers.Children == null)
                                {
                                    ModelUsers.Children = new BIModelCollection();
                                }
                                // The fetched items are not added to the tree node's collection
                                // directly; the adds are queued through ApplicationDispatcher.
                                ApplicationDispatcher.Instance.Dispatch(async () =>
                                {
                                    list.ForEach(f => ModelUsers.Children.Add(f));
                                });
                            }
                            // HasChildren is set from the tree node's child count as it stands
                            // when this line runs.
                            if (ModelUsers.Children.Count > 0)
                                ModelUsers.HasChildren = true;
                            else
                                ModelUsers.HasChildren = false;
                            if (list != null)
                            {
                                if (list.Count() > 0)
                                {
                                    // The clicked model's children are replaced with the TreeClone
                                    // result of each fetched item, added through
                                    // ApplicationDispatcher from a background task, and then
                                    // bound.
                                    TableauView.Children.Clear();
                                    await Task.Run(() =>
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(async () =>
                                        {
                                            list.ForEach(f => TableauView.Children.Add((BIModel)f.TreeClone()));
                                        });
                                    });
                                    TableauView.Children.ToList().ForEach(f => f.GetSubCharts());
                                    this.Sheets_Data.ItemsSource = TableauView.Children.ToList();
                                    Sheet_Count.Text = "Total Worksheets Count: " + TableauView.Children.Count();
                                }
                                else
                                {
                                    // The fetch returned an empty list, so the sheets list and
                                    // count stay empty.
                                    this.Sheets_Data.ItemsSource = null;
                                    Sheet_Count.Text = string.Empty;
                                }
                            }
                        }
                        else
                        {
                            // The tree node already holds children, so the clicked model's
                            // children are replaced with the TreeClone result of each of them
                            // without calling the service.
                            TableauView.Children.Clear();
                            await Task.Run(() =>
                            {
                                ModelUsers.Children.ToList().ForEach(f =>
                                {
                                    TableauView.Children.Add((BIModel)f.TreeClone());
                                });
                            });
                            TableauView.Children.ToList().ForEach(f => f.GetSubCharts());
                            this.Sheets_Data.ItemsSource = TableauView.Children.ToList();
                            Sheet_Count.Text = "Total Worksheets Count: " + TableauView.Children.Count();
                        }
                    }
                    else
                    {
                        // No tree node matched the Id, so the children are fetched from the
                        // service for the clicked model itself.
                        List<BIModel> list = await Task.Run(() => { return Selvivik.Data.TableauServiceContext.Instance.GetBIModelChildren(TableauView, ""); });
                        if (list != null && list.Count > 0)
                        {
                            if (TableauView.Children == null)
                            {
                                TableauView.Children = new BIModelCollection();
                            }
                            // The clicked model gets a new collection if it had none. The fetched
                            // items are queued through ApplicationDispatcher and bound below.
                            ApplicationDispatcher.Instance.Dispatch(async () =>
                            {
                                list.ForEach(f => TableauView.Children.Add(f));
                            });
                            TableauView.Children.ToList().ForEach(f => f.GetSubCharts());
                            this.Sheets_Data.ItemsSource = TableauView.Children.ToList();
                            Sheet_Count.Text = "Total Worksheets Count: " + TableauView.Children.Count();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure the sheets grid stays visible with an empty list and no count,
                // and the exception is logged through Logger4Net.
                Sheets_Data.ItemsSource = null;
                Sheet_Count.Text = string.Empty;
                Logger4Net.WriteException(ex);
            }
            finally
            {
                radBusyIndicator.IsBusy = false;
                radBusyIndicator.BusyContent = "";
            }
        }
    }
}
