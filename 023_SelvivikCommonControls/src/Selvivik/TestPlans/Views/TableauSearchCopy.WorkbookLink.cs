/*
 * Handles a click on a workbook hyperlink in a Tableau search view and keeps a busy indicator up
 * while it works. After a connection check, the hyperlink's CommandParameter supplies a BIModel. A
 * Tableau view entry only gets its name, owner and id filled in, either from the connection tree
 * or after a REST login. Any other model switches the control to the views grid, rebuilds the
 * breadcrumb and loads the model's child views from its own children, from a matching node in the
 * connection tree, or from the Tableau service, adding fetched items to collections through the
 * application dispatcher.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Selvivik.Common.Logging;
using System.Windows.Interop;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for TableauSearchCopy.xaml
    /// </summary>
    public partial class TableauSearchCopy : UserControl
    {
        /// <summary>
        /// As an async void handler it returns control to the UI thread at each await; the
        /// try/catch/finally keeps exceptions inside the handler and resets the busy indicator on
        /// every exit, including the early return when children are already loaded.
        /// </summary>
        private async void WorkbookLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                radBusyIndicator.IsBusy = true;
                radBusyIndicator.BusyContent = "Loading...";
                radBusyIndicator.BusyContent = "Loading...";
                radBusyIndicator.BusyContent = "Checking Connection...";
                // Nothing below runs unless CheckConnections returns true; it receives a ToList
                // snapshot of UserCollection, and a false result goes straight to the finally
                // block.
                if (await CheckConnections(UserCollection.ToList()))
                {
                    radBusyIndicator.BusyContent = "Loading...";
                    // The sender is expected to be a Hyperlink carrying a BIModel; with any other
                    // sender or parameter the member accesses that follow throw and end in the
                    // catch block.
                    BIModel BIModel = (sender as Hyperlink).CommandParameter as BIModel;
                    if (BIModel.ModelType.Equals(BIModelType.TableauView))
                    {
                        // The lookup and any login run on a thread-pool thread, and only the
                        // clicked model's own properties are written there.
                        await Task.Run(() =>
                        {
                            BIModel SelectedView = BIModel;
                            // Only a view without an Id is resolved; a view that already has one
                            // is left unchanged.
                            if (string.IsNullOrEmpty(SelectedView.Id))
                            {
                                BIModel TableauView = null;
                                // Takes the first Tableau view among the items FindItem yields
                                // from the connection's children whose View_id equals the clicked
                                // view's, so View_id on the clicked model must not be null.
                                TableauView = this.BIConnection.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauView) && SelectedView.View_id.Equals(p.View_id)).FirstOrDefault();
                                if (TableauView == null)
                                {
                                    TableauView = this.BIConnection.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauView) && SelectedView.View_id.Equals(p.View_id)).FirstOrDefault();
                                }
                                if (TableauView != null)
                                {
                                    // Copying these three fields gives the clicked model the
                                    // identity of the matching tree node.
                                    SelectedView.Name = TableauView.Name;
                                    SelectedView.Owner = TableauView.Owner;
                                    SelectedView.Id = TableauView.Id;
                                }
                                else
                                {
                                    // The login uses the access token from the parent's
                                    // ObjectData, which must be a DataBase or the cast throws,
                                    // plus the site and a server chosen from the parent's Version.
                                    Selvivik.Data.TableauServiceContext.Instance.RestBILoginWithSite(((Selvivik.Datalayer.DataBase)SelectedView.Parent.ObjectData).TableauAccessToken, TheSite, BIConnection, TableauVersion.GetTableauServer(SelectedView.Parent.Version), controller);
                                    if ((TableauView == null) && (!string.IsNullOrEmpty(BIConnection.AccessToken)))
                                    {
                                        // After a login that leaves a non-empty AccessToken, the
                                        // same search runs again over the connection tree and the
                                        // same three fields are copied.
                                        TableauView = this.BIConnection.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauView) && SelectedView.View_id.Equals(p.View_id)).FirstOrDefault();
                                        SelectedView.Name = TableauView.Name;
                                        SelectedView.Owner = TableauView.Owner;
                                        SelectedView.Id = TableauView.Id;
                                    }
                                }
                            }
                        });

                    }
   
                    else
                    {
                        // The breadcrumb is rebuilt from scratch on each click so crumbs from
                        // earlier workbooks do not pile up.
                        Breadcrumb.Children.Clear();
                        // With a project name set the trail reads "Projects > Sales > Q1" for
                        // project Sales and workbook Q1; without one it reads "Workbooks > Q1".
                        if (!string.IsNullOrEmpty(Project_Crumb_Name))
                        {
                            TextBlock Project_Seperator_Text = new TextBlock();
                            Project_Seperator_Text.TextDecorations = TextDecorations.Underline;
                            Project_Seperator_Text.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                            Project_Seperator_Text.FontSize = 12;
                            Project_Seperator_Text.Text = "Projects";
                            Project_Seperator_Text.PreviewMouseDown += Open_All_Projects;
                            Project_Seperator_Text.VerticalAlignment = VerticalAlignment.Center;
                            Project_Seperator_Text.Cursor = Cursors.Hand;
                            Breadcrumb.Children.Add(Project_Seperator_Text);

                            TextBlock Project_CommaSeperator_Text = new TextBlock();
                            Project_CommaSeperator_Text.FontSize = 10;
                            Project_CommaSeperator_Text.Text = " > ";
                            Project_CommaSeperator_Text.VerticalAlignment = VerticalAlignment.Center;
                            Breadcrumb.Children.Add(Project_CommaSeperator_Text);
                            TextBlock Project_PRO_Text = new TextBlock();

                            Project_PRO_Text.TextDecorations = TextDecorations.Underline;
                            Project_PRO_Text.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                            Project_PRO_Text.FontSize = 12;
                            Project_PRO_Text.Text = Project_Crumb_Name;
                            // The project crumb uses the same Open_All_WorkBooks handler as the
                            // Workbooks crumb in the other branch.
                            Project_PRO_Text.PreviewMouseDown += Open_All_WorkBooks;
                            Project_PRO_Text.VerticalAlignment = VerticalAlignment.Center;
                            Project_PRO_Text.Cursor = Cursors.Hand;
                            Breadcrumb.Children.Add(Project_PRO_Text);
                        }
                        else
                        {
                            TextBlock Project_WKB_Text = new TextBlock();
                            Project_WKB_Text.TextDecorations = TextDecorations.Underline;
                            Project_WKB_Text.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#367e9c"));
                            Project_WKB_Text.FontSize = 12;
                            Project_WKB_Text.Text = "Workbooks";
                            Project_WKB_Text.PreviewMouseDown += Open_All_WorkBooks;
                            Project_WKB_Text.VerticalAlignment = VerticalAlignment.Center;
                            Project_WKB_Text.Cursor = Cursors.Hand;
                            Breadcrumb.Children.Add(Project_WKB_Text);
                        }
                        TextBlock Project_CommaSeperator_Text1 = new TextBlock();
                        Project_CommaSeperator_Text1.FontSize = 10;
                        Project_CommaSeperator_Text1.Text = " > ";
                        Project_CommaSeperator_Text1.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Project_CommaSeperator_Text1);
                        // The last crumb is plain text with no click handler, naming the workbook
                        // just opened.
                        TextBlock Project_PRO_Text1 = new TextBlock();
                        Project_PRO_Text1.VerticalAlignment = VerticalAlignment.Center;
                        Project_PRO_Text1.FontSize = 12;
                        Project_PRO_Text1.Text = BIModel.Name;
                        Work_book_Crumb_Name = BIModel.Name;
                        Breadcrumb.Children.Add(Project_PRO_Text1);
                        // Clearing the grid source and both search boxes before loading keeps a
                        // previous workbook's views and filters from showing; the views grid is
                        // shown and the sheets and workbook grids hidden.
                        Views_Data.ItemsSource = null;
                        Views_Grid.Visibility = Visibility.Visible;
                        Sheets_Grid.Visibility = Visibility.Collapsed;
                        Workbook_Grid.Visibility = Visibility.Collapsed;
                        ViewsearchText.Text = string.Empty;
                        SheetsearchText.Text = string.Empty;
                        // Fast path: children already on the model are shown as they are and the
                        // method returns, with the finally block still clearing the busy
                        // indicator.
                        if (BIModel != null && BIModel.Children != null && BIModel.Children.Count() > 0)
                        {
                            Views_Data.ItemsSource = BIModel.Children.ToList();
                            Views_Count.Text = "Total View Count: " + (BIModel.Children.Count());
                            return;
                        }
                        // Otherwise looks for a Tableau view in the connection tree with the same
                        // View_id, whose children can be copied instead of fetched.
                        BIModel ModelUsers = this.BIConnection.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauView) && BIModel.View_id.Equals(p.View_id)).FirstOrDefault();
                        if (ModelUsers != null)
                        {
                            if (ModelUsers.Children.Count() > 0)
                            {
                                // The workbook's children are replaced by TreeClone copies made on
                                // a background task, so the workbook holds its own nodes rather
                                // than the tree's.
                                BIModel.Children.Clear();
                                await Task.Run(() =>
                                {
                                    ModelUsers.Children.ToList().ForEach(f => BIModel.Children.Add(f.TreeClone() as BIModel));
                                });
                                // Each copy takes the workbook's checked state and gets the
                                // workbook as its Parent.
                                BIModel.Children.ToList().ForEach(f => f.IsChecked = BIModel.IsChecked);
                                BIModel.Children.ToList().ForEach(f => f.Parent = BIModel);
                                // The grid is bound to a List snapshot, so later changes to
                                // Children show only after the source is set again.
                                Views_Data.ItemsSource = BIModel.Children.ToList();
                                Views_Count.Text = "Total View Count: " + (BIModel.Children.Count());
                            }
                            else
                            {
                                // The matching node has no children yet, so they are fetched from
                                // the Tableau service off the UI thread with an empty second
                                // argument.
                                List<BIModel> list = null;
                                list = await Task.Run(() =>
                                {
                                    return TableauServiceContext.Instance.GetBIModelChildren(ModelUsers, "");
                                });
                                if (list != null && list.Count > 0)
                                {
                                    if (ModelUsers.Children == null)
                                    {
                                        ModelUsers.Children = new BIModelCollection();
                                    }
                                    // The fetched originals go into the tree node's Children
                                    // through the dispatcher, while the workbook receives clones
                                    // further down.
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        list.ForEach(f => ModelUsers.Children.Add(f));
                                    });
                                }
                                // HasChildren follows the node's Children count after the add.
                                if (ModelUsers.Children.Count > 0)
                                {
                                    ModelUsers.HasChildren = true;
                                }
                                else
                                {
                                    ModelUsers.HasChildren = false;
                                }
                                // The workbook gets TreeClone copies of the fetched list, and the
                                // count text uses the list's count, so five fetched views show
                                // "Total View Count: 5".
                                if (list != null && list.Count() > 0)
                                {
                                    BIModel.Children.Clear();
                                    await Task.Run(() =>
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            list.ForEach(f => BIModel.Children.Add(f.TreeClone() as BIModel));
                                        });
                                    });
                                    BIModel.Children.ToList().ForEach(f => f.IsChecked = BIModel.IsChecked);
                                    BIModel.Children.ToList().ForEach(f => f.Parent = BIModel);
                                    Views_Data.ItemsSource = BIModel.Children.ToList();
                                    Views_Count.Text = "Total View Count: " + (list.Count());
                                }
                                else
                                {
                                    // A null or empty result clears both the grid and the count
                                    // text.
                                    Views_Data.ItemsSource = null;
                                    Views_Count.Text = "";
                                }
                            }
                        }
                        else
                        {
                            // With no matching node, children are fetched for the clicked model
                            // itself and added to it without cloning.
                            List<BIModel> list = null;
                            list = await Task.Run(() =>
                            {
                                return TableauServiceContext.Instance.GetBIModelChildren(BIModel, "");
                            });
                            if (list != null && list.Count() > 0)
                            {
                                if (BIModel.Children == null)
                                {
                                    BIModel.Children = new BIModelCollection();
                                }
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    list.ForEach(f => BIModel.Children.Add(f));
                                });
                            }
                            if (BIModel.Children.Count > 0)
                            {
                                BIModel.HasChildren = true;
                            }
                            else
                            {
                                BIModel.HasChildren = false;
                            }
                            if (list != null)
                            {
                                if (list != null && list.Count() > 0)
                                {
                                    // This copy of the list holds the same object references, so
                                    // setting Parent and IsChecked here changes the items added to
                                    // Children and shown in the grid.
                                    List<BIModel> TableauView = list.ToList();
                                    TableauView.ForEach(f => f.Parent = BIModel);
                                    TableauView.ForEach(f => f.IsChecked = BIModel.IsChecked);
                                    Views_Data.ItemsSource = list.ToList();
                                    Views_Count.Text = "Total View Count: " + (list.Count());
                                }
                                else
                                {
                                    // An empty result leaves the grid with no source.
                                    Views_Data.ItemsSource = null;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the connection check, login, fetch or casts are logged and
                // swallowed, and no message is shown to the user here.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on every exit, including a failed connection check and the early return, so
                // the indicator never stays busy.
                radBusyIndicator.IsBusy = false;
                radBusyIndicator.BusyContent = "";
            }
        }
    }
}
