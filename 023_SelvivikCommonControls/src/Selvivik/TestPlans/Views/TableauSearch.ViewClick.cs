/*
 * Handles a click on a workbook or view link in the Tableau search control. It shows a busy
 * indicator and checks the current BIConnection. A view entry is handed to the sheet-listing
 * handler. Any other entry gets a rebuilt breadcrumb and the views grid, filled with the entry's
 * children. Those children come from the clicked model itself, from clones of a matching workbook
 * already held under BIConnection, or from a TableauServiceContext fetch, in that order of
 * preference. The handler reads Project_Crumb_Name, writes Work_book_Crumb_Name and switches which
 * grid is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Data;
using Selvivik.Entities;
using System.Windows;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Task = System.Threading.Tasks.Task;
using System.Windows.Media;
using System.Data.SQLite;
using System.Windows.Input;
using System.Windows.Documents;
using System.Data.Common;
using System.Data;
using Selvivik.Common.Helper;


namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for TableauSearch.xaml
    /// </summary>
    public partial class TableauSearch : UserControl
    {
        /// <summary>
        /// Runs as an async void event handler, so every failure is caught below and logged instead
        /// of escaping. The sender is expected to be a Hyperlink whose CommandParameter carries the
        /// clicked BIModel.
        /// </summary>
        private async void View_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The busy text is overwritten in quick succession, so "Checking Connection..." is
                // what stays on screen while the connection check is awaited.
                radBusyIndicator.IsBusy = true;
                radBusyIndicator.BusyContent = "Loading...";
                radBusyIndicator.BusyContent = "Loading...";
                radBusyIndicator.BusyContent = "Checking Connection...";
                // CheckConnections receives a one-item list holding only the current BIConnection.
                // When it returns false, nothing else happens and the finally block just clears
                // the indicator.
                List<Selvivik.Entities.BIModel> list = new List<BIModel> { BIConnection };
                List<BIModel> ModelList = list.ToList();
                bool view = await CheckConnections(ModelList);
                if (view)
                {
                    radBusyIndicator.BusyContent = "Loading...";
                    // A sender that is not a Hyperlink makes this cast throw, and the exception
                    // ends up in the catch block below.
                    BIModel WorkBook = (((Hyperlink)sender).CommandParameter as BIModel);
                    if (WorkBook.ModelType.Equals(BIModelType.TableauView))
                    {
                        // A view entry is opened by the view link's handler through the
                        // dispatcher, which lists its worksheets; the busy indicator is cleared by
                        // this call's finally block while that handler runs on its own.
                        await Task.Run(() =>
                        {
                            ApplicationDispatcher.Instance.Dispatch(() => nav_to_databricks_sheets_Click(sender, e));
                        });
                    }
                    else
                    {
                        // The breadcrumb is rebuilt from scratch on each click so crumbs from an
                        // earlier selection do not pile up.
                        Breadcrumb.Children.Clear();
                        // With a project name set, the trail reads "Projects > <project> >
                        // <workbook>". Without one it reads "Workbooks > <workbook>".
                        if(!string.IsNullOrEmpty(Project_Crumb_Name))
                        {
                            var p = new TextBlock();
                            p.TextDecorations = TextDecorations.Underline;
                            p.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                            p.FontSize = 12;
                            p.Text = "Projects";
                            // The "Projects" crumb is wired to Open_All_Projects, while the
                            // project-name crumb below goes to Open_All_WorkBooks.
                            p.PreviewMouseDown += Open_All_Projects;
                            p.VerticalAlignment = VerticalAlignment.Center;
                            p.Cursor = Cursors.Hand;
                            Breadcrumb.Children.Add(p);
                            var separator = new TextBlock();
                            separator.FontSize = 10;
                            separator.Text = " > ";
                            separator.VerticalAlignment = VerticalAlignment.Center;
                            Breadcrumb.Children.Add(separator);
                            var hyper = new TextBlock();
                            hyper.TextDecorations = TextDecorations.Underline;
                            hyper.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                            hyper.FontSize = 12;
                            hyper.Text = Project_Crumb_Name;
                            hyper.PreviewMouseDown += Open_All_WorkBooks;
                            hyper.VerticalAlignment = VerticalAlignment.Center;
                            hyper.Cursor = Cursors.Hand;
                            Breadcrumb.Children.Add(hyper);
                        }
                        else
                        {
                            var p = new TextBlock();
                            p.TextDecorations = TextDecorations.Underline;
                            p.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                            p.FontSize = 12;
                            p.Text = "Workbooks";
                            p.PreviewMouseDown += Open_All_WorkBooks;
                            p.VerticalAlignment = VerticalAlignment.Center;
                            p.Cursor = Cursors.Hand;
                            Breadcrumb.Children.Add(p);
                        }
                        
                        // This separator and the plain, non-clickable workbook name are appended
                        // in both branches, so the workbook is always the last crumb.
                        var text = new TextBlock();
                        text.FontSize = 10;
                        text.Text = " > ";
                        text.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(text);
                        var text1 = new TextBlock();
                        text1.VerticalAlignment = VerticalAlignment.Center;
                        text1.FontSize = 12;
                        text1.Text = WorkBook.Name;
                        // The workbook name is also kept on the control in Work_book_Crumb_Name
                        // for later use.
                        Work_book_Crumb_Name = WorkBook.Name;
                        Breadcrumb.Children.Add(text1);
                        // The views panel is shown, and the sheets and workbook panels are hidden.
                        // Both search boxes are emptied so an old filter does not carry over to
                        // the new list.
                        Views_Data.ItemsSource = null;
                        Views_Grid.Visibility = Visibility.Visible;
                        Sheets_Grid.Visibility = Visibility.Collapsed;
                        Workbook_Grid.Visibility = Visibility.Collapsed;
                        ViewsearchText.Text = string.Empty;
                        SheetsearchText.Text = string.Empty;
                        // When the clicked model already holds children, they are shown as they
                        // are with no lookup or fetch. For example, 4 children give "Total View
                        // Count: 4".
                        if (WorkBook != null && WorkBook.Children != null && WorkBook.Children.Count() > 0)
                        {
                            Views_Data.ItemsSource = WorkBook.Children.ToList();
                            Views_Count.Text = "Total View Count: "+WorkBook.Children.Count();
                        }
                        else
                        {
                            // Otherwise the same workbook is looked up in BIConnection's tree by
                            // Workbook_id among TableauWorkbook entries. FirstOrDefault yields
                            // null when there is no match.
                            var ModelUsers = BIConnection.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook) && p.Workbook_id.Equals(WorkBook.Workbook_id)).FirstOrDefault();
                            if (ModelUsers != null)
                            {
                                // The matching workbook has no views yet, so they are fetched on a
                                // background task. The fetch is made for that workbook, with an
                                // empty string as the second argument.
                                if (ModelUsers.Children.Count() <= 0)
                                {
                                    List<BIModel> list1 = await Task.Run(() =>
                                    {
                                        return TableauServiceContext.Instance.GetBIModelChildren(ModelUsers, "");
                                    });

                                    if (list1 != null && list1.Count > 0)
                                    {
                                        if (ModelUsers.Children == null)
                                        {
                                            ModelUsers.Children = new BIModelCollection();
                                        }

                                        // The fetched items are added to the matching workbook
                                        // through the application dispatcher, so that workbook
                                        // keeps the fetched objects themselves.
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            list1.ForEach(f => ModelUsers.Children.Add(f));
                                        });
                                    }

                                    if (ModelUsers.Children.Count > 0)
                                    {
                                        ModelUsers.HasChildren = true;
                                    }
                                    else
                                    {
                                        ModelUsers.HasChildren= false;
                                    }

                                    // The clicked model gets TreeClone copies rather than the
                                    // fetched objects, so it and the matching workbook never share
                                    // child instances.
                                    if (list1 != null && list1.Count() > 0)
                                    {
                                        WorkBook.Children.Clear();
                                        await Task.Run(() =>
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                list1.ForEach(f => WorkBook.Children.Add((BIModel)f.TreeClone()));
                                            });
                                        });
                                        // Parent and IsChecked are set on the clicked model's
                                        // children after they are added. Each view then points
                                        // back to the clicked workbook and takes on its check
                                        // state.
                                        WorkBook.Children.ToList().ForEach(f => f.Parent = WorkBook);
                                        WorkBook.Children.ToList().ForEach(f => f.IsChecked = WorkBook.IsChecked);
                                        Views_Data.ItemsSource = WorkBook.Children.ToList();
                                        // The count shown is the number of fetched items, not a
                                        // recount of the clicked model's children.
                                        Views_Count.Text = "Total View Count: " + list1.Count();
                                    }
                                    else
                                    {
                                        // An empty or null fetch result clears both the grid and
                                        // the count text.
                                        Views_Data.ItemsSource = null;
                                        Views_Count.Text = "";
                                    }
                                }
                                else
                                {
                                    // The matching workbook already holds views, so they are
                                    // cloned into the clicked model and no service call is made.
                                    WorkBook.Children.Clear();
                                    await Task.Run(() =>
                                    {
                                        ModelUsers.Children.ToList().ForEach(f => WorkBook.Children.Add((BIModel)f.TreeClone()));
                                    });
                                    WorkBook.Children.ToList().ForEach(f => f.Parent = WorkBook);
                                    WorkBook.Children.ToList().ForEach(f => f.IsChecked = WorkBook.IsChecked);
                                    Views_Data.ItemsSource = WorkBook.Children.ToList();
                                    Views_Count.Text = "Total View Count: " + WorkBook.Children.Count();
                                }
                            }
                            else
                            {
                                // No matching workbook exists, so the views are fetched directly
                                // for the clicked model. The fetched items are added to its
                                // children as they are, without cloning.
                                List<BIModel> list1 = await Task.Run(() =>
                                {
                                    return TableauServiceContext.Instance.GetBIModelChildren(WorkBook, "");
                                });

                                if (list1 != null && list1.Count > 0)
                                {
                                    // Children is created here only when it is null, before the
                                    // dispatched add uses it.
                                    if (WorkBook.Children == null)
                                    {
                                        WorkBook.Children = new BIModelCollection();
                                    }

                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        list1.ForEach(f => WorkBook.Children.Add(f));
                                    });
                                }

                                // HasChildren follows the clicked model's child count as read at
                                // this point.
                                if (WorkBook.Children.Count > 0)
                                {
                                    WorkBook.HasChildren = true;
                                }
                                else
                                {
                                    WorkBook.HasChildren = false;
                                }
                                if (list1 != null)
                                {
                                    if (list1 != null && list1.Count() > 0)
                                    {
                                        // Parent and IsChecked are set on the fetched items
                                        // themselves, which are the same objects added to the
                                        // clicked model above. The grid is then bound to a copy of
                                        // that list.
                                        list1.ToList().ForEach(f => f.Parent = WorkBook);
                                        list1.ToList().ForEach(f => f.IsChecked = WorkBook.IsChecked);
                                        Views_Data.ItemsSource = list1.ToList();
                                        Views_Count.Text = "Total View Count: " + list1.Count();
                                    }
                                    else
                                    {
                                        Views_Data.ItemsSource = null;
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged here, and the finally block still runs.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The busy indicator is always cleared here, whether the connection check failed
                // or an exception occurred. For view entries this happens once the dispatching
                // task has finished.
                radBusyIndicator.IsBusy = false;
                radBusyIndicator.BusyContent = "";
            }
        }
    }
}
