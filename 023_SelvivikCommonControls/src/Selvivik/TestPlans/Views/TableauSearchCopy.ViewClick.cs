/*
 * Handles a click on a view hyperlink: it rebuilds the breadcrumb trail, switches the panel to the
 * sheets grid and fills that grid with the view's worksheet entries. The BIModel in the clicked
 * hyperlink's CommandParameter supplies the Children that become the grid rows. If that model
 * already has children, they are replaced by tree clones. Otherwise the sheets are fetched with
 * SearchHelper.SearchTableauAssets on a worker task and filtered to entries whose Description
 * equals the view's name. The busy indicator covers the whole run and is reset in finally, and any
 * exception empties the grid and is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using Selvivik.Entities;
using Selvivik;
using Selvivik.Common.Engine;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using Selvivik.Lib;
using Selvivik.Common;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using static Selvivik.ISystemConstants;
using Selvivik.Common.Helper;
using Selvivik.TestPlans.Helpers;
using Selvivik.Common.Utils;
using Selvivik.Common.Logging;


namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for TableauSearch.xaml
    /// </summary>
    public partial class TableauSearchCopy : UserControl
    {
        /// <summary>
        /// Because this is an async void event handler, exceptions cannot reach a caller. The
        /// surrounding try/catch is what keeps a failed search or a bad cast from escaping. It
        /// reads Project_Crumb_Name, Work_book_Crumb_Name, BIConnection and credentialWrapper, and
        /// it writes View_Name_Crumb.
        /// </summary>
        private async void TableauViewClick(Object sender, RoutedEventArgs e)
        {
            try
            {
                // The indicator is set before any work, so it covers breadcrumb building and every
                // search path. The finally block resets it whichever way the method exits.
                radBusyIndicator.IsBusy = true;
               
                radBusyIndicator.BusyContent = "Loading...";

                // The sender must be a Hyperlink whose CommandParameter is a BIModel. Any other
                // sender throws on the CommandParameter access, and a non-BIModel parameter leaves
                // Tableau null, which throws at Tableau.Name. Either way the catch block clears
                // the grid.
                Selvivik.Entities.BIModel Tableau = (sender as Hyperlink).CommandParameter as Selvivik.Entities.BIModel;
                // The trail is rebuilt from scratch on every click, so crumbs from earlier views
                // never pile up.
                Breadcrumb.Children.Clear();
                // With a project name set, the trail starts "Projects > <project> > ". With an
                // empty or null name, it starts "Workbooks > ". In both cases the crumb before the
                // separator opens Open_All_WorkBooks.
                if (Project_Crumb_Name != null && Project_Crumb_Name != "")
                {
                    
                    TextBlock blocktoprojectview = new TextBlock();
                    blocktoprojectview.TextDecorations = TextDecorations.Underline;
                    // Link crumbs share this colour, underline, font size and hand cursor. The
                    // final crumb, block3, gets none of these and no handler, so it reads as the
                    // current, non-clickable location.
                    blocktoprojectview.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                    blocktoprojectview.FontSize = 12;
                    blocktoprojectview.Text = "Projects";
                    // PreviewMouseDown is used for navigation because TextBlock has no Click
                    // event.
                    blocktoprojectview.PreviewMouseDown += Open_All_Projects;
                    blocktoprojectview.VerticalAlignment = VerticalAlignment.Center;
                    blocktoprojectview.Cursor = Cursors.Hand;
                    Breadcrumb.Children.Add(blocktoprojectview);

                    TextBlock seperator1 = new TextBlock();
                    seperator1.FontSize = 10;
                    seperator1.Text = " > ";
                    seperator1.VerticalAlignment = VerticalAlignment.Center;
                    Breadcrumb.Children.Add(seperator1);
                    
                    TextBlock block1 = new TextBlock();
                    block1.TextDecorations = TextDecorations.Underline;
                    block1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                    block1.FontSize = 12;
                    block1.Text = Project_Crumb_Name;

                    block1.VerticalAlignment = VerticalAlignment.Center;
                    // The project-named crumb uses the same handler as the plain "Workbooks" crumb
                    // in the else branch.
                    block1.PreviewMouseDown += Open_All_WorkBooks;
                    block1.Cursor = Cursors.Hand;

                    Breadcrumb.Children.Add(block1);

                    TextBlock seperator2 = new TextBlock();
                    seperator2.FontSize = 10;
                    seperator2.Text = " > ";
                    seperator2.VerticalAlignment = VerticalAlignment.Center;
                    Breadcrumb.Children.Add(seperator2);
                }
                else
                {
                    TextBlock block1 = new TextBlock();
                    block1.TextDecorations = TextDecorations.Underline;
                    block1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                    block1.FontSize = 12;
                    block1.Text = "Workbooks";

                    block1.VerticalAlignment = VerticalAlignment.Center;
                    block1.PreviewMouseDown += Open_All_WorkBooks;
                    block1.Cursor = Cursors.Hand;

                    Breadcrumb.Children.Add(block1);

                    TextBlock seperator2 = new TextBlock();
                    seperator2.FontSize = 10;
                    seperator2.Text = " > ";
                    seperator2.VerticalAlignment = VerticalAlignment.Center;
                    Breadcrumb.Children.Add(seperator2);

                }

                // The workbook crumb is added only when a workbook name is present. For example, a
                // project P and workbook W give "Projects > P > W > <view>", while with neither
                // the trail is "Workbooks > <view>".
                if (Work_book_Crumb_Name != null && Work_book_Crumb_Name != "")
                {
                    TextBlock block = new TextBlock();
                    block.TextDecorations = TextDecorations.Underline;
                    block.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                    block.FontSize = 12;
                    block.Text = Work_book_Crumb_Name;
                    
                    block.VerticalAlignment = VerticalAlignment.Center;
                    block.PreviewMouseDown += Open_Workbook_Click;
                    block.Cursor = Cursors.Hand;

                    Breadcrumb.Children.Add(block);

                    TextBlock seperator = new TextBlock();
                    seperator.FontSize = 10;
                    seperator.Text = " > ";
                    seperator.VerticalAlignment = VerticalAlignment.Center;
                    Breadcrumb.Children.Add(seperator);
                }
                TextBlock block3 = new TextBlock();
               
                block3.FontSize = 12;
                block3.Text = Tableau.Name;

                block3.VerticalAlignment = VerticalAlignment.Center;
                // The View_Name_Crumb field keeps the current view's name after this handler
                // returns.
                View_Name_Crumb = Tableau.Name;
                Breadcrumb.Children.Add(block3);

                // The grid and count are cleared before loading, so a slow or failed fetch never
                // leaves the previous view's sheets on screen.
                Sheets_Data.ItemsSource = null;
                Sheet_Count.Text = string.Empty;

                // Only the sheets grid stays visible. The views and workbook grids are collapsed,
                // and the sheet search box is emptied so no old filter text remains.
                Sheets_Grid.Visibility = System.Windows.Visibility.Visible;
                Views_Grid.Visibility = System.Windows.Visibility.Collapsed;
                Workbook_Grid.Visibility = System.Windows.Visibility.Collapsed;
                SheetsearchText.Text = string.Empty;
                // Existing children mean the sheets for this view are already held, so they are
                // reused without a search.
                if (Tableau != null && Tableau.Children != null && Tableau.Children.Count() > 0)
                {
                    // The snapshot is taken before the loop because the loop adds to
                    // Tableau.Children. Enumerating the live collection while adding to it would
                    // throw. The collection is cleared and refilled with clones, so the count stays the same.
                    List<BIModel> items = Tableau.Children.ToList<BIModel>();
                    ((System.Collections.ObjectModel.Collection<BIModel>)Tableau.Children).Clear();
                    items.ForEach(f =>
                    {
                        ((System.Collections.ObjectModel.Collection<BIModel>)Tableau.Children).Add((BIModel)f.TreeClone());
                    });
                    // ItemsSource receives a List copy rather than the collection itself, so the
                    // grid shows the children as they stand at this point.
                    Sheets_Data.ItemsSource = Tableau.Children.ToList<BIModel>();
                    // With three children, this reads "Total Worksheets Count: 3".
                    Sheet_Count.Text = "Total Worksheets Count: " + Tableau.Children.Count();
                }
                else 
                {
                    // FindItem walks BIConnection.Children using each node's Children. The first
                    // node with an Id of zero or below is taken as ModelUsers, and its children,
                    // if any, decide which search is run.
                    var ModelUsers = BIConnection.Children.AsEnumerable().FindItem(p => p.Children).Where(t => t.Id <= 0).FirstOrDefault();    
                    if (ModelUsers != null)
                    {
                        // ModelUsers is non-null inside this block, so this test depends only on
                        // its children. No collection or zero children means the assets are fetched by
                        // URL and site.
                        if (ModelUsers == null || ModelUsers.Children == null || ModelUsers.Children.Count() <= 0)
                        {
                            // The search runs on a worker task so the UI thread is not blocked
                            // while it runs. The result keeps only entries whose Description
                            // equals the clicked view's Name.
                            List<BIModel> list = await System.Threading.Tasks.Task.Run(() => SearchHelper.SearchTableauAssets(BIConnection.Tableau_URL, credentialWrapper.UserName, credentialWrapper.Password, BIConnection.Site_Name, BIConnection.Project_Name_Path, false, true).Where(t => t.Description == Tableau.Name).ToList());
                            if (list != null && list.Count > 0)
                            {
                                // ModelUsers gets a collection before anything is added, so the
                                // dispatched additions have a target.
                                if (ModelUsers.Children == null)
                                {
                                    ModelUsers.Children = new BIModelCollection();
                                }
                                // Additions to ModelUsers.Children go through
                                // ApplicationDispatcher. Each one is a TreeClone, so ModelUsers
                                // does not hold the same objects as the search list.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    list.ForEach(f =>
                                    {
                                        ((System.Collections.ObjectModel.Collection<BIModel>)ModelUsers.Children).Add((BIModel)f.TreeClone());
                                    });
                                });
                            }
                            // HasChildren follows the collection's count at this point, so it is
                            // set false when the search returned nothing.
                            if (ModelUsers.Children != null && ((System.Collections.ObjectModel.Collection<BIModel>)ModelUsers.Children).Count > 0)
                            {
                                ModelUsers.HasChildren = true;
                            }
                            else
                            {
                                ModelUsers.HasChildren = false;
                            }
                            if (list != null)
                            {
                                if (list != null && list.Count() > 0)
                                {
                                    // Tableau.Children is created if missing and emptied before
                                    // the clones are added, so rows from an earlier load never mix
                                    // with the new ones.
                                    if (Tableau.Children == null)
                                    {
                                        Tableau.Children = new BIModelCollection();
                                    }
                                    ((System.Collections.ObjectModel.Collection<BIModel>)Tableau.Children).Clear();
                                    // A second, separate set of clones of the same result goes
                                    // into Tableau.Children. The two trees therefore hold distinct
                                    // objects built from one search.
                                    await System.Threading.Tasks.Task.Run(() => ApplicationDispatcher.Instance.Dispatch(async () =>
                                    {
                                        list.ForEach(f =>
                                        {
                                            ((System.Collections.ObjectModel.Collection<BIModel>)Tableau.Children).Add((BIModel)f.TreeClone());
                                        });
                                    }));
                                    List<BIModel> children = Tableau.Children.ToList<BIModel>();
                                    children.ForEach(tab =>
                                    {
                                        // The URL is base + "/t/" + site + Description with
                                        // nothing inserted between site and Description. For
                                        // example, base "b", site "s" and Description "/d" give
                                        // "b/t/s/d".
                                        tab.Url = BIConnection.Tableau_URL + "/t/" + BIConnection.Site_Name + "" + tab.Description;
                                    });
                                    Sheets_Data.ItemsSource = Tableau.Children.ToList<BIModel>();
                                    Sheet_Count.Text = "Total Worksheets Count: " + Tableau.Children.Count().ToString();
                                }
                                else
                                {
                                    // An empty search result leaves the grid blank and the count
                                    // text empty rather than showing a count of zero.
                                    Sheets_Data.ItemsSource = null;
                                    Sheet_Count.Text = string.Empty;
                                }
                            }
                        }
                        else
                        {
                            // This path is taken when ModelUsers already holds children. The
                            // search then uses ModelUsers.Url as its address instead of
                            // BIConnection.Tableau_URL, and its last argument is false instead of
                            // true.
                            if (Tableau.Children == null)
                            {
                                Tableau.Children = new BIModelCollection();
                            }
                            ((System.Collections.ObjectModel.Collection<BIModel>)Tableau.Children).Clear();
                            // This branch clears the view's children and refills them with clones
                            // of the search result. The rows shown are whatever Tableau.Children holds
                            // after the call.
                            List<BIModel> found = await System.Threading.Tasks.Task.Run(() => SearchHelper.SearchTableauAssets(ModelUsers.Url, credentialWrapper.UserName, credentialWrapper.Password, BIConnection.Site_Name, BIConnection.Project_Name_Path, false, false).Where(t => t.Description == Tableau.Name).ToList());
                            found.ForEach(f =>
                            {
                                ((System.Collections.ObjectModel.Collection<BIModel>)Tableau.Children).Add((BIModel)f.TreeClone());
                            });
                            List<BIModel> children = Tableau.Children.ToList<BIModel>();
                            children.ForEach(tab =>
                            {
                                // The same URL rule applies as in the other branch: base URL,
                                // "/t/", site name, then Description.
                                tab.Url = BIConnection.Tableau_URL + "/t/" + BIConnection.Site_Name + "" + tab.Description;
                            });
                            children.ForEach(tab =>
                            {
                                // Name is overwritten with Description, which is also the value
                                // the search filter matched against the view name.
                                tab.Name = tab.Description;
                            });
                            Sheets_Data.ItemsSource = Tableau.Children.ToList<BIModel>();
                            Sheet_Count.Text = "Total Worksheets Count: " + Tableau.Children.Count().ToString();
                        }
                    }
                    else
                    {
                        // No ModelUsers node was found, so this overload receives the whole
                        // BIConnection instead of separate site and project values. The filter
                        // still keeps only entries whose Description equals the view name.
                        List<BIModel> list = await System.Threading.Tasks.Task.Run(() => SearchHelper.SearchTableauAssets(BIConnection.Tableau_URL, credentialWrapper.UserName, credentialWrapper.Password, BIConnection, false).Where(t => t.Description == Tableau.Name).ToList());
                        if (list != null && list.Count > 0)
                        {
                            if (Tableau.Children == null)
                            {
                                Tableau.Children = new BIModelCollection();
                            }
                            // Unlike the other paths, the search results themselves are added
                            // rather than TreeClones. The rows are therefore the very objects the
                            // search returned.
                            ApplicationDispatcher.Instance.Dispatch(async () =>
                            {
                                list.ForEach(f =>
                                {
                                    ((System.Collections.ObjectModel.Collection<BIModel>)Tableau.Children).Add(f);
                                });
                            });
                            List<BIModel> children4 = Tableau.Children.ToList<BIModel>();
                            // Url and Name are set on the items in the children4 snapshot. Those
                            // are the same objects held in Tableau.Children, so the grid source
                            // built from Tableau.Children shows the changed values.
                            children4.ForEach(tab =>
                            {
                                tab.Url = BIConnection.Tableau_URL + "/t/" + BIConnection.Site_Name + "" + tab.Description;
                            });
                            children4.ForEach(tab =>
                            {
                                tab.Name = tab.Description;
                            });
                            Sheets_Data.ItemsSource = Tableau.Children.ToList<BIModel>();
                            Sheet_Count.Text = "Total Worksheets Count: " + Tableau.Children.Count().ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in breadcrumbs, casting or search clears the grid and the count, so
                // a partial load is not shown. The exception is then logged.
                Sheets_Data.ItemsSource = null;
                Sheet_Count.Text = string.Empty;
                Logger4Net.WriteException(ex);
            }  
            finally
            {
                // This runs on success and failure alike, hiding the indicator and clearing its
                // text.
                radBusyIndicator.IsBusy = false;
                radBusyIndicator.BusyContent = "";
            }
        }
    }
}
