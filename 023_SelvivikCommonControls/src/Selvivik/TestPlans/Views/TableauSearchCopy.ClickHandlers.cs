/*
 * Drives the Tableau browsing part of the control: a breadcrumb trail built from TextBlocks, three
 * grids for workbooks, views and sheets of which the handlers leave one visible, a switch between
 * cache and server search panels, and check-state cascades across BIModel parents and children.
 * The open-click handlers append crumbs to Breadcrumb without clearing it, while the crumb-click
 * handlers clear it and rebuild the trail from Project_Crumb_Name, Work_book_Crumb_Name and
 * View_Name_Crumb. Cached searches run in the background, merge workbook results into the shared
 * All_WorkbookList and refresh the grids and counts on the UI thread.
 */
#pragma warning disable 1591

namespace Selvivik.TestPlans.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Web;
    using System.Xml.Serialization;
    using System.Windows.Xps.Packaging;
    using System.Windows.Xps;
    using Selvivik.Entities;
    using Selvivik.Common.Logging;
    using System.Threading.Tasks;
    using Microsoft.PowerBI.Api.Models;
    using Selvivik.Controls.Browser;
    using Telerik.Windows.Controls.Charting;
    using Selvivik.Controls.HeadlessBrowser;
    using System.Linq.Dynamic;
    using Selvivik.Common;
    public partial class TableauSearchCopy : UserControl
    {
        /// <summary>
        /// Appends three elements to Breadcrumb: an underlined, hand-cursor "Projects" link that
        /// goes to Open_All_Projects, a " &gt; " separator, and the current project name as plain
        /// text. It only adds, so a caller that needs a fresh trail clears Breadcrumb first, as
        /// Open_All_WorkBooks does.
        /// </summary>
        void Add_Bread_Crumb_Projects()
        {

            TextBlock lblproject = new TextBlock();
            lblproject.TextDecorations = TextDecorations.Underline;
            // This hex colour, together with the underline and hand cursor, is used for every
            // clickable crumb in this file, setting links apart from the plain final crumb.
            lblproject.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
            lblproject.FontSize = 12;
            lblproject.Text = "Projects";
            lblproject.PreviewMouseDown += Open_All_Projects;
            lblproject.VerticalAlignment = VerticalAlignment.Center;
            lblproject.Cursor = Cursors.Hand;
            Breadcrumb.Children.Add(lblproject);

            TextBlock lblproject1 = new TextBlock();
            lblproject1.FontSize = 10;
            lblproject1.Text = " > ";
            lblproject1.VerticalAlignment = VerticalAlignment.Center;
            Breadcrumb.Children.Add(lblproject1);

            TextBlock lblproject2 = new TextBlock();
            lblproject2.VerticalAlignment = VerticalAlignment.Center;
            lblproject2.FontSize = 12;
            lblproject2.Text = Project_Crumb_Name;
            Breadcrumb.Children.Add(lblproject2);
        }
        /// <summary>
        /// Selecting index 0 switches Tab_Control back to the first tab; breadcrumb and crumb-name
        /// state are left unchanged.
        /// </summary>
        private void Open_All_Projects(object sender, MouseButtonEventArgs e)
        {
            Tab_Control.SelectedIndex = 0;
        }
        /// <summary>
        /// Empties the workbook, server, view and sheet search boxes.
        /// </summary>
        void Clear_Sear_Textboxes()
        {
            WorkbooksearchText.Text = string.Empty;
            searchText_Ws.Text = string.Empty;
            ViewsearchText.Text = string.Empty;
            SheetsearchText.Text = string.Empty;
        }
        /// <summary>
        /// Runs when a workbook is opened. When a project name is set it adds the project crumbs,
        /// then "Workbooks" &gt; workbook name, and shows the views grid. The trail is appended to,
        /// not cleared, so any crumbs already in Breadcrumb stay in front.
        /// </summary>
        private async void Workbook_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(Project_Crumb_Name))
            {
                 Add_Bread_Crumb_Projects();

                // Task.Run only hops to a pool thread that queues Clear_Sear_Textboxes onto the UI
                // dispatcher with BeginInvoke. The text boxes belong to the UI thread and WPF
                // throws on access from another thread. The await finishes once the work is
                // queued, so the boxes are cleared later on the UI thread, not before the next
                // line.
                await Task.Run(() => Application.Current.Dispatcher.BeginInvoke(new Action(() => Clear_Sear_Textboxes())));
            }

            TextBlock lblproject = new TextBlock();
            lblproject.TextDecorations = TextDecorations.Underline;
            lblproject.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
            lblproject.FontSize = 12;
            lblproject.Text = "Workbooks";
            lblproject.VerticalAlignment = VerticalAlignment.Center;
            // Clicking the "Workbooks" crumb runs Open_All_WorkBooks, which rebuilds the trail and
            // returns to the workbook list.
            lblproject.PreviewMouseDown += Open_All_WorkBooks ;
            lblproject.Cursor = Cursors.Hand;
            Breadcrumb.Children.Add(lblproject);

            TextBlock lblproject2 = new TextBlock();
            lblproject2.FontSize = 10;
            lblproject2.Text = " > ";
            lblproject2.VerticalAlignment = VerticalAlignment.Center;
            Breadcrumb.Children.Add(lblproject2);

            TextBlock lblproject3 = new TextBlock();
            lblproject3.FontSize = 12;
            lblproject3.Text = Work_book_Crumb_Name;
            Breadcrumb.Children.Add(lblproject3);

            // Exactly one of the three grids is left visible; here it is the views of the opened
            // workbook.
            Sheets_Grid.Visibility = Visibility.Hidden;
            Views_Grid.Visibility = Visibility.Visible;
            Workbook_Grid.Visibility= Visibility.Hidden;

        }
        /// <summary>
        /// Resets the trail to at most the project crumbs and clears the workbook and view names
        /// before choosing a grid. The next View_Click therefore adds no workbook crumb.
        /// </summary>
        void Open_All_WorkBooks(object sender, MouseButtonEventArgs e)
        {
            Breadcrumb.Children.Clear();
            if (!string.IsNullOrEmpty(Project_Crumb_Name))
            {
                Add_Bread_Crumb_Projects();
            }
            Work_book_Crumb_Name = string.Empty;
            View_Name_Crumb = string.Empty;
            // For the "Most Viewed" project the views grid is shown instead of the workbook grid,
            // and the method returns before the workbook-grid branch below.
            if (Project_Crumb_Name.Equals("Most Viewed"))
            {
                Views_Grid.Visibility = Visibility.Visible;
                Workbook_Grid.Visibility = Visibility.Hidden;
                Sheets_Grid.Visibility = Visibility.Hidden;
                return;
            }
            Views_Grid.Visibility = Visibility.Hidden;
            Workbook_Grid.Visibility = Visibility.Visible;
            Sheets_Grid.Visibility = Visibility.Hidden;

          
        }


        /// <summary>
        /// Runs when a view is opened and shows the sheets grid. Example: project "Sales", workbook
        /// "Q1" and view "Map" give Projects &gt; Sales &gt; Q1 &gt; Map, where "Projects" and "Q1"
        /// are links and "Sales" and "Map" are plain text. Without a workbook name, only the
        /// project crumbs and the view name are added.
        /// </summary>
        private async void View_Click(object sender, RoutedEventArgs e)
        {

            if (!string.IsNullOrEmpty(Project_Crumb_Name))
            {
                Add_Bread_Crumb_Projects();
                await Task.Run(() => Application.Current.Dispatcher.BeginInvoke(new Action(() => Clear_Sear_Textboxes())));
            }
            if (!string.IsNullOrEmpty(Work_book_Crumb_Name))
            {
                // This leading separator is needed only when project crumbs were just added;
                // without a project, the workbook crumb starts the new part of the trail.
                if (!string.IsNullOrEmpty(Project_Crumb_Name))
                {
                    TextBlock lblproject1 = new TextBlock();
                    lblproject1.FontSize = 10;
                    lblproject1.Text = " > ";
                    lblproject1.VerticalAlignment = VerticalAlignment.Center;

                    Breadcrumb.Children.Add(lblproject1);
                }

                TextBlock lblproject = new TextBlock();
                lblproject.TextDecorations = TextDecorations.Underline;
                lblproject.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                lblproject.FontSize = 12;
                lblproject.Text = Work_book_Crumb_Name;
                lblproject.VerticalAlignment = VerticalAlignment.Center;
                // The workbook crumb links to Open_Workbook_Click, which rebuilds the trail up to
                // workbook level and shows that workbook's views.
                lblproject.PreviewMouseDown += Open_Workbook_Click;
                lblproject.Cursor = Cursors.Hand;
                Breadcrumb.Children.Add(lblproject);

                TextBlock lblproject2 = new TextBlock();
                lblproject2.FontSize = 10;
                lblproject2.Text = " > ";
                lblproject2.VerticalAlignment = VerticalAlignment.Center;

                Breadcrumb.Children.Add(lblproject2);
            }
                // The view name is always added, even when it is empty, so the trail ends on plain
                // text rather than a link.
                TextBlock lblproject3 = new TextBlock();
            lblproject3.FontSize = 12;
            lblproject3.Text = View_Name_Crumb;
            Breadcrumb.Children.Add(lblproject3);

            Sheets_Grid.Visibility = Visibility.Visible;
            Views_Grid.Visibility = Visibility.Hidden;
            Workbook_Grid.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Rebuilds the trail from scratch after a workbook crumb is clicked. With a project name
        /// it builds Projects &gt; project &gt; workbook, where "Projects" leads to the first tab
        /// and the project name leads to Open_All_WorkBooks. Without one it builds Workbooks &gt;
        /// workbook.
        /// </summary>
        private void Open_Workbook_Click(object sender, MouseButtonEventArgs e)
        {
            Breadcrumb.Children.Clear();
            if (!string.IsNullOrEmpty(Project_Crumb_Name))
            {
                TextBlock lblproject = new TextBlock();
                lblproject.TextDecorations = TextDecorations.Underline;
                lblproject.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                lblproject.FontSize = 12;
                lblproject.Text = "Projects";
                lblproject.PreviewMouseDown += Open_All_Projects;
                lblproject.VerticalAlignment = VerticalAlignment.Center;
                lblproject.Cursor = Cursors.Hand;
                Breadcrumb.Children.Add(lblproject);

                TextBlock lblproject1 = new TextBlock();
                lblproject1.FontSize = 10;
                lblproject1.Text = " > ";
                lblproject1.VerticalAlignment = VerticalAlignment.Center;
                Breadcrumb.Children.Add(lblproject1);

                TextBlock lblproject2 = new TextBlock();
                lblproject2.TextDecorations = TextDecorations.Underline;
                lblproject2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                lblproject2.FontSize = 12;
                lblproject2.Text = Project_Crumb_Name;
                lblproject2.VerticalAlignment = VerticalAlignment.Center;
                lblproject2.PreviewMouseDown += Open_All_WorkBooks;
                lblproject2.Cursor = Cursors.Hand;
                Breadcrumb.Children.Add(lblproject2);

                TextBlock lblproject3 = new TextBlock();
                lblproject3.FontSize = 10;
                lblproject3.Text = " > ";
                lblproject3.VerticalAlignment = VerticalAlignment.Center;
                Breadcrumb.Children.Add(lblproject3);
            }
            else
            {

                TextBlock lblproject = new TextBlock();
                lblproject.TextDecorations = TextDecorations.Underline;
                lblproject.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                lblproject.FontSize = 12;
                lblproject.Text = "Workbooks";
                lblproject.PreviewMouseDown += Open_All_WorkBooks;
                lblproject.Cursor = Cursors.Hand;
                Breadcrumb.Children.Add(lblproject);


                TextBlock lblproject3 = new TextBlock();
                lblproject3.FontSize = 10;
                lblproject3.Text = " > ";
                lblproject3.VerticalAlignment = VerticalAlignment.Center;
                Breadcrumb.Children.Add(lblproject3);
            }
            TextBlock lblproject4 = new TextBlock();
            lblproject4.FontSize = 12;
            lblproject4.Text = Work_book_Crumb_Name;
            Breadcrumb.Children.Add(lblproject4);

            // The trail now ends at workbook level, so the view name is cleared to match before
            // the views grid is shown.
            View_Name_Crumb = string.Empty;
            Sheets_Grid.Visibility = Visibility.Hidden;
            Views_Grid.Visibility = Visibility.Visible;
            Workbook_Grid.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Cache and server search panels are shown one at a time: selecting one hides the other.
        /// </summary>
        private void Search_Type_Cache_Click(object sender, RoutedEventArgs e)
        {
            Cache_Search.Visibility = Visibility.Visible;
            Server_Search.Visibility = Visibility.Hidden;
        }
        private void Search_Type_Server_Click(object sender, RoutedEventArgs e)
        {
            Cache_Search.Visibility = Visibility.Hidden;
            Server_Search.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Handles the Checked event for a checkbox whose CommandParameter is a BIModel. Any item
        /// that is neither Folder nor Report ticks its parent, so a selection always pulls in its
        /// container. A TableauSheet that has children and sits under a TableauView also ticks all
        /// of its children, but only when none of them is ticked yet.
        /// </summary>
        private void view_checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception in the cascade, including a sender that is not a CheckBox, is
                // caught and logged below, so the click handler does not throw.
                BIModel bim = (sender as CheckBox).CommandParameter as BIModel;
                if (bim != null)
                {
                    if (bim.Parent != null )
                    {
                        if (bim.ModelType != BIModelType.Folder && bim.ModelType != BIModelType.Report)
                        {
                           // The parent is only ever ticked here; unticking never propagates
                           // upward in this file.
                           bim.Parent.IsChecked = true;
                        }
                        
                    }
                    // The && chain short-circuits, so an empty or null Children collection skips
                    // the cascade before Parent.ModelType is read.
                    if (bim.Children != null && bim.Children.Count > 0 && bim.ModelType == BIModelType.TableauSheet && bim.Parent.ModelType== BIModelType.TableauView)
                    {
                        // FirstOrDefault returning null means no child is ticked. Example: three
                        // unticked children all become ticked; if one of three is already ticked,
                        // the existing partial selection is kept.
                        if (bim.Children.Where((r) => r.IsChecked == true).FirstOrDefault() == null)
                        {
                            bim.Children.ToList().ForEach((f) =>
                            {
                                f.IsChecked = true;
                            });
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Logger4Net.WriteException(e1);
            }
        }

        /// <summary>
        /// Unticking cascades downward only: a TableauSheet with children under a TableauView
        /// unticks every child, and its parent stays ticked.
        /// </summary>
        private void view_unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                BIModel bim = (sender as CheckBox).CommandParameter as BIModel;
                if (bim != null)
                {
                    {
                        if (bim.Children != null && bim.Children.Count > 0 && bim.ModelType == BIModelType.TableauSheet && bim.Parent.ModelType == BIModelType.TableauView)
                        {
                            bim.Children.ToList().ForEach((f) =>
                            {
                                f.IsChecked = false;
                            });
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Logger4Net.WriteException(e1);
            }
        }


        /// <summary>
        /// Same rules as view_checked, one level up: any non-Folder, non-Report item ticks its
        /// parent. A TableauView with children under a TableauWorkbook ticks all its children when
        /// none is ticked.
        /// </summary>
        private void workbook_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BIModel bim = (sender as CheckBox).CommandParameter as BIModel;
                if (bim != null)
                {
                    if (bim.Parent != null)
                    {
                        if (bim.ModelType != BIModelType.Folder && bim.ModelType != BIModelType.Report)
                        {
                            bim.Parent.IsChecked = true;
                        }

                    }
                    if (bim.Children != null && bim.Children.Count > 0 && bim.ModelType == BIModelType.TableauView && bim.Parent.ModelType == BIModelType.TableauWorkbook)
                    {
                        if (bim.Children.Where((r) => r.IsChecked == true).FirstOrDefault() == null)
                        {
                            bim.Children.ToList().ForEach((f) =>
                            {
                                f.IsChecked = true;
                            });
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Logger4Net.WriteException(e1);
            }
        }

        /// <summary>
        /// Mirror of view_unchecked one level up: a TableauView with children under a
        /// TableauWorkbook unticks every child, and the workbook is left as it is.
        /// </summary>
        private void workbook_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                BIModel bim = (sender as CheckBox).CommandParameter as BIModel;
                if (bim != null)
                {
                    {
                        if (bim.Children != null && bim.Children.Count > 0 && bim.ModelType == BIModelType.TableauView && bim.Parent.ModelType == BIModelType.TableauWorkbook)
                        {
                            bim.Children.ToList().ForEach((f) =>
                            {
                                f.IsChecked = false;
                            });
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Logger4Net.WriteException(e1);
            }
        }

        /// <summary>
        /// Sheets only propagate upward: a non-Folder, non-Report sheet ticks its parent, and its
        /// children are not touched.
        /// </summary>
        private void Sheet_checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BIModel bim = (sender as CheckBox).CommandParameter as BIModel;
                if (bim != null)
                {
                    if (bim.Parent != null)
                    {
                        if (bim.ModelType != BIModelType.Folder && bim.ModelType != BIModelType.Report)
                        {
                            bim.Parent.IsChecked = true;
                        }

                    }
                }
            }
            catch (Exception e1)
            {
                Logger4Net.WriteException(e1);
            }
        }

        /// <summary>
        /// A workbook counts as new when no entry in All_WorkbookList has the same sap_item_CUID.
        /// This is the filter used when merging search results, so a workbook returned by several
        /// searches is listed once.
        /// </summary>
        private bool Is_New_Workbook(BIModel x)
        {
            return !All_WorkbookList.Any((y) => x.sap_item_CUID == y.sap_item_CUID);
        }

        /// <summary>
        /// Searches cached metadata for the workbook search text in the background and binds the
        /// results to WorkBooks_Data. It then merges workbook-type results into All_WorkbookList,
        /// reselects ticked rows, refreshes the project list and counts, and shows the workbook
        /// grid on tab 1. The busy indicator is raised at the start and cleared at the end.
        /// </summary>
        private async void Search_Cached_Workbooks()
        {
            radBusyIndicator.BusyContent = "Loading Metadata.....";
            radBusyIndicator.IsBusy = true;
            // The text is read on the UI thread before Task.Run, because the background lambda
            // cannot read the text box.
            string searchQuery = WorkbooksearchText.Text;
            List<BIModel> tableauDatasources = null;
            // Task.Run with an async lambda returns a task that finishes only when the inner
            // search does, so tableauDatasources is assigned before the next line runs on the UI
            // thread.
            await Task.Run(async () =>
            {
                tableauDatasources = await BiUtils.SearchTableauMetadata(searchQuery);
            });

            WorkBooks_Data.ItemsSource = tableauDatasources;
            if (All_WorkbookList == null)
            {
                // On the first search the list is seeded with the workbook-type results. The
                // anonymous projection is reduced straight back to its BIModel field, so only the
                // models are kept.
                var value1 = tableauDatasources.Where((p) => ((BIModelType)(p.ModelType)).Equals(BIModelType.TableauWorkbook))
            .Select((a) => new
            {
                Selected = a.IsChecked,
                ProjectId = a.Parent_ID,
                Name = a.ParentName,
                Content_Type = "Workbook",
                thumbnailUri = a.thumbnailUri,
                Workbook_ItemType = a.sap_item_Type,
                CacheId = a.CacheId,
                WorkbookId = a.CacheId,
                sap_item_ID = a.sap_item_ID,
                BIModel = a
            }).ToList();
                All_WorkbookList = value1.Select((v) => v.BIModel).ToList();
            }
            // Merge step. Example: the first search returns workbooks A and B, seeding [A, B], and
            // this line adds nothing. A second search returning B and C adds only C, giving [A, B,
            // C]. Results are checked against the list as it was before this AddRange.
            All_WorkbookList.AddRange(tableauDatasources.Where((p) => ((BIModelType)(p.ModelType)).Equals(BIModelType.TableauWorkbook)).Where(Is_New_Workbook).ToList());
            // The selection is cleared and rebuilt from IsChecked so that rows ticked earlier show
            // as selected against the new ItemsSource.
            WorkBooks_Data.SelectedItems.Clear();
            if (WorkBooks_Data.Items.Where((f) => ((BIModel)f).IsChecked == true) != null)
            {
                // Each grid item is a BIModel, so it is cast directly here. The loop re-selects the rows whose
                // models are already ticked, keeping the grid selection in line with the check
                // state after ItemsSource is replaced.
                foreach (dynamic item in WorkBooks_Data.Items.Where((f) => ((BIModel)f).IsChecked == true))
                {
                    BIModel bi = (BIModel)item;

                    WorkBooks_Data.SelectedItems.Add(item);

                }
            }
            // Only TableauProject entries of All_WorkbookList are listed, excluding "Most Viewed"
            // and "Favorites". The query is lazy, so it is evaluated when the grid enumerates it.
            Projects_Data.ItemsSource = All_WorkbookList.Where((p) => ((BIModelType)(p.ModelType)).Equals(BIModelType.TableauProject) && p.Name != "Most Viewed" && p.Name != "Favorites");
            // Both counts come from Items, the grid's view of its current source, and show "0"
            // when nothing is bound.
            prjectCount.Text = Projects_Data.ItemsSource == null ? "0" : Projects_Data.Items.Count.ToString();
            Workbook_Grid.Visibility = Visibility.Visible;
            Views_Grid.Visibility = Visibility.Hidden;
            workbookCount.Text = WorkBooks_Data.ItemsSource == null ? "0" : WorkBooks_Data.Items.Count.ToString();
            // Selecting tab 1 with the workbook grid visible shows the search results right away.
            Tab_Control.SelectedIndex = 1;
            Sheets_Grid.Visibility = Visibility.Hidden;

            radBusyIndicator.IsBusy = false;
            radBusyIndicator.BusyContent = "";

        }
        /// <summary>
        /// Switches to cache search and copies the server search text into the workbook search box,
        /// so the query carries over. The null checks let the handler run even when those named
        /// controls are not assigned yet.
        /// </summary>
        private void CacheData_Checkbox_checked(object sender, RoutedEventArgs e)
        {
            if (Cache_Search != null)
            {
                Cache_Search.Visibility = Visibility.Visible;
            }

            if (Server_Search != null)
            {
                Server_Search.Visibility = Visibility.Hidden;
            }
            if (WorkbooksearchText != null && searchText_Ws != null)
            {
                WorkbooksearchText.Text = searchText_Ws.Text;
            }
        }

        /// <summary>
        /// Clears the busy overlay and its message; it contains no await, so it runs synchronously.
        /// </summary>
        private async void Hide_Busy_Indicator()
        {
            radBusyIndicator.IsBusy = false;
            radBusyIndicator.BusyContent = "";
        }

        /// <summary>
        /// Marks the model busy only while Project_Click_Test runs on the shared All_WorkbookList;
        /// the call is synchronous, so IsBusy is false again when it returns.
        /// </summary>
        private void Open_Project_Workbooks(BIModel bimodel)
        {
            bimodel.IsBusy = true;
            Project_Click_Test(bimodel, All_WorkbookList);
            bimodel.IsBusy = false;
        }

        /// <summary>
        /// Reverse of CacheData_Checkbox_checked: shows the server search panel and copies the
        /// workbook search text into the server search box.
        /// </summary>
        private void CacheData_Checkbox_unchecked(object sender, RoutedEventArgs e)
        {
            Cache_Search.Visibility = Visibility.Hidden;
            Server_Search.Visibility = Visibility.Visible;
            if (WorkbooksearchText != null && searchText_Ws != null)
            {
                searchText_Ws.Text = WorkbooksearchText.Text;
            }
        }
    }
}
