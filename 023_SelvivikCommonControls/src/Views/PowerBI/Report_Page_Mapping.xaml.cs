/*
 * Lets the user pair each page of a report with a page from another report by dragging items from
 * a tree onto a grid. The constructor makes working copies of the report's pages in
 * PageCollection: the originals are shown in Pages_Grid and the copies in mappingGrid. Dropping,
 * moving rows up or down and deleting all change the copies, and deleting also clears the
 * original. Save writes the mapping fields back to Report.Children by position and sets
 * Report_save, so the row order in mappingGrid decides which original page gets which mapping.
 * Cancel only sets Report_save to false and closes.
 */
#nullable disable
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using FontAwesome.WPF;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Metadata;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using System.Web.Services.Description;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shell;
using Windows = System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using Telerik.Windows.Controls.TreeView;
using CefSharp;
using Microsoft.PowerBI.Api.Models;

namespace Selvivik.CommonControls.Views.PowerBI
{
    /// <summary>
    /// Interaction logic for Report_Page_Mapping.xaml
    /// </summary>
    public partial class Report_Page_Mapping : Window
    {
        /// <summary>
        /// Working copies of Report.Children, kept in the same order at construction, because Save
        /// pairs them with the originals by index.
        /// </summary>
        public PBITestCaseBaseCollection PageCollection = new PBITestCaseBaseCollection();
        public PBIReport Saved_Report;
        public PBIReport Report;
        /// <summary>
        /// True after Save and false after Cancel; stays at its default false if the window is
        /// closed any other way.
        /// </summary>
        public bool Report_save;

        private bool _hasDropped;
        public bool hasDropped
        {
            get { return _hasDropped; }
            set { _hasDropped = value; }
        }

        private bool isFiltered;
        private string filterText;
        private string searchText;
        public Report_Page_Mapping(BIModelCollection Mapping_Report,PBIReport report)
        {
            try 
            {
                InitializeComponent();
                Report = report;
                lbl_Benchmark_Report.Text = Report.Name;
                lbl_Map_Report.Text = Report.Mapping_Name;
                ((ItemsControl)xTreeView_Connection).ItemsSource = Mapping_Report;
                // Only the id, name and mapping fields are copied, so grid edits do not reach the
                // original pages until Save.
                foreach (PBIPage page in Report.Children)
                {
                    try 
                    {
                        PBIPage more_page = new PBIPage();
                        more_page.PageId = page.PageId;
                        more_page.Id = page.Id;
                        more_page.Name = page.Name;
                        more_page.Mapping_Page_Name = page.Mapping_Page_Name;
                        more_page.Mapping_Page_Id = page.Mapping_Page_Id;
                        PageCollection.Add(more_page);
                    }
                    catch (Exception E)
                    {
                        // A page that fails to copy is skipped, which leaves PageCollection
                        // shorter than Report.Children and shifts Save's index pairing for every
                        // later page.
                        Logger4Net.WriteException(E);
                    }
                }
                Pages_Grid.ItemsSource = Report.Children;
                mappingGrid.ItemsSource = PageCollection;
                Subscribe_Events();
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        private void Subscribe_Events()
        {
            // The final true registers for drops even when the grid has already marked the event
            // handled.
            DragDropManager.AddDropHandler(mappingGrid, OnDrop, true);
            // The tree is a drag source only, so its drag-over handler blocks drops back onto it.
            DragDropManager.AddDragOverHandler(xTreeView_Connection, OnDragOverTree, true);
        }

        /// <summary>
        /// Each dragged BIModel is placed first on the unmapped report page with the same name; if
        /// there is none, it goes to the first unmapped copy in grid order; if every copy is
        /// mapped, the item is ignored.
        /// </summary>
        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            try 
            {
                var payload = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

                // A drag that does not come from the tree is marked handled so nothing else acts
                // on it.
                if (payload == null)
                {
                    e.Effects = System.Windows.DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }
                // Data to UI
                if (payload.DraggedItems != null && payload.DraggedItems.Count() > 0)
                {
                    foreach (var item in payload.DraggedItems.AsEnumerable())
                    {
                        BIModel page = item as BIModel;
                       
                        // The name test reads the original pages, whose mapping changes only
                        // through Save or Delete. Dropping "Sales" twice before saving therefore
                        // matches the same unmapped original "Sales" both times and overwrites the
                        // same copy.
                        var name_exist = Report.Children.Where(p => ((PBITestCaseBase)p).ModelType.Equals(BIModelType.Page) && p.Name.Equals(page.Name) && String.IsNullOrEmpty((p as PBIPage).Mapping_Page_Name)).FirstOrDefault();
                        if (name_exist != null)
                        {
                            var report = (PBIPage)name_exist;
                            // Copies are separate objects, so the matching copy is found by
                            // PageId, Name and Id.
                            var edit = (PBIPage)PageCollection.Where(p => p.PageId.Equals(report.PageId) && p.Name.Equals(report.Name) && p.Id.Equals(report.Id)).FirstOrDefault();
                            edit.Mapping_Page_Id = page.Page_Id.ToString();
                            edit.Mapping_Page_Name = page.Name.ToString();
                        }
                        else
                        {
                            // Searches the copies in their current order, so after the user moves
                            // rows up or down, the row now shown first receives the page.
                            var map_null = PageCollection.Where(p => String.IsNullOrEmpty((p as PBIPage).Mapping_Page_Name)).FirstOrDefault();
                            if (map_null != null)
                            {
                                var report = (PBIPage)map_null;
                                var edit = (PBIPage)PageCollection.Where(p => p.PageId.Equals(report.PageId) && p.Name.Equals(report.Name) && p.Id.Equals(report.Id)).FirstOrDefault();
                                edit.Mapping_Page_Id = page.Page_Id.ToString();
                                edit.Mapping_Page_Name = page.Name.ToString();
                            }
                        }
                    }
                }
                // Copies are edited in place; reassigning the same collection leaves the grid
                // bound to it.
                mappingGrid.ItemsSource = PageCollection;
                e.Handled = true;
            }
            catch (Exception E)
            {
                Logger4Net.WriteException(E);
            }
        }
        /// <summary>
        /// Sets DropAction to None so dragged tree nodes cannot be dropped back into the tree, then
        /// refreshes the drag cue to show that.
        /// </summary>
        private void OnDragOverTree(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            try
            {
                var payload = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
                if (payload == null)
                {
                    e.Effects = System.Windows.DragDropEffects.Copy;
                    e.Handled = true;
                    return;
                }


                payload.DropAction = DropAction.None;
                payload.UpdateDragVisual();
                e.Handled = true;
            }
            catch (Exception E)
            {
                Logger4Net.WriteException(E);
            }


        }

        /// <summary>
        /// Expands tree nodes lazily. The node's token is fetched off the UI thread when it is no
        /// longer alive, an empty Power BI token raises an alert, and workspace nodes get their
        /// children fetched and appended.
        /// </summary>
        private async void RadTreeView_LoadOnDemand(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            try
            {
                RadTreeViewItem treeViewItem = (RadTreeViewItem)e.OriginalSource;
                List<BIModel> bIModels = new List<BIModel>();
                if (treeViewItem == null || !(treeViewItem.Item is BIModel))
                    return;
                BIModel model = (BIModel)treeViewItem.Item;

                if (!Selvivik.Data.PowerBIServiceContext.Instance.IsTokenAlive(model))
                {
                    BIModel m = model;
                    // Task.Run keeps the UI thread responsive while the token is fetched, and the
                    // await resumes on the UI thread before the assignment.
                    m.AccessToken = await System.Threading.Tasks.Task.Run<string>(() => Selvivik.Data.PowerBIServiceContext.Instance.Get_Token(model));
                }
                if (String.IsNullOrEmpty(model.AccessToken) && model.BI_Type.softwareType == BISoftware.POWER_BI)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString(),
                        },
                        Header = "Alert",
                        Owner = Windows.Application.Current.MainWindow
                    }); ;
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                    // Clears the loading indicator, because no children will be loaded for this
                    // node.
                    treeViewItem.IsLoadingOnDemand = false;
                    return;
                }

                else if (model.ModelType == BIModelType.WorkSpace && model.BI_Type.softwareType == BISoftware.POWER_BI)
                {
                    bIModels = await System.Threading.Tasks.Task.Run<List<BIModel>>(() => Selvivik.Data.PowerBIServiceContext.Instance.GetBIModelChildren(model, null, null));
                    if (bIModels != null && bIModels.Count > 0)
                    {
                        if (model.Children == null)
                            model.Children = new BIModelCollection();
                        // Children are appended to any already present rather than replacing them.
                        bIModels.ForEach(m => model.Children.AddItem(m));
                    }
                    // HasChildren follows the final count, so a workspace with no reports loses
                    // its expander.
                    if (model.Children.Count > 0)
                        model.HasChildren = true;
                    else
                        model.HasChildren = false;
                    return;

                }
            }
            catch (Exception E2)
            {
                Logger4Net.WriteException(E2);
            }
      
            

        }
        /// <summary>
        /// Copies each copy's mapping onto the original at the same index. For example, if the copy
        /// of page B was moved above page A, A at index 0 receives B's mapping. A failure on one
        /// page, such as a null mapping id or a missing index, is logged and leaves that original
        /// unchanged.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try 
            {
                for (int i = 0; i < Report.Children.Count; i++)
                {
                    try 
                    {
                        (Report.Children[i] as PBIPage).Mapping_Page_Id = (PageCollection[i] as PBIPage).Mapping_Page_Id.ToString();
                        (Report.Children[i] as PBIPage).Mapping_Page_Name = (PageCollection[i] as PBIPage).Mapping_Page_Name.ToString();
                    }
                    catch (Exception E)
                    {
                        Logger4Net.WriteException(E);
                    }
                }
                // Set before Close so the flag is already current when the window closes.
                Report_save = true;
                this.Close();
            }
            catch (Exception E)
            {
                Logger4Net.WriteException(E);
            }
        }
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try 
            {
                Report_save = false;
                this.Close();
            }
            catch (Exception E)
            {
                Logger4Net.WriteException(E);
            }
        }
        private void EditUser_Action(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Treats the row's position in the grid's Items as its position in ItemsSource, which
        /// holds only while the grid is unsorted and unfiltered. A row at index 3 is removed and
        /// reinserted at 2; the top row stays put.
        /// </summary>
        private void btn_Up_Arrow_Click(object sender, RoutedEventArgs e)
        {
            try 
            {
                int index = mappingGrid.Items.IndexOf(((GridViewCell)((Control)sender).Parent).ParentRow.Item);
                if(index != 0)
                {
                    object item = mappingGrid.Items[index];
                    ((IList)mappingGrid.ItemsSource).Remove(item);
                    ((IList)mappingGrid.ItemsSource).Insert(index - 1, item);
                    mappingGrid.Rebind();
                }
            }
            catch (Exception E)
            {
                Logger4Net.WriteException(E);
            }
        }

        /// <summary>
        /// Selects the clicked row first so the selection stays on the row being moved. The last
        /// row stays put.
        /// </summary>
        private void btn_Down_Arrow_Click(object sender, RoutedEventArgs e)
        {
            try 
            {
                ((RadRowItem)((GridViewCell)((Control)sender).Parent).ParentRow).IsSelected = true;
                int index = mappingGrid.Items.IndexOf(((GridViewCell)((Control)sender).Parent).ParentRow.Item);
                if (index != mappingGrid.Items.Count - 1)
                {
                    object item = mappingGrid.Items[index];
                    ((IList)mappingGrid.ItemsSource).Remove(item);
                    ((IList)mappingGrid.ItemsSource).Insert(index + 1, item);
                    mappingGrid.Rebind();
                }
            }
            catch (Exception E)
            {
                Logger4Net.WriteException(E);
            }
        }

        /// <summary>
        /// Clears the mapping on both the copy and the original page matched by PageId and Name.
        /// The clear therefore holds even after Cancel, and OnDrop can match the original by name
        /// again.
        /// </summary>
        private void btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            try 
            {
                var page = (PBIPage)((GridViewCell)((Control)sender).Parent).ParentRow.Item;
                PBIPage selected_page = (PBIPage)Report.Children.Where(p => p.PageId.Equals(page.PageId) && p.Name.Equals(page.Name)).FirstOrDefault();
                selected_page.Mapping_Page_Name = String.Empty;
                selected_page.Mapping_Page_Id = String.Empty;
                page.Mapping_Page_Name = String.Empty;
                page.Mapping_Page_Id = String.Empty;
                mappingGrid.Rebind();
            }
            catch (Exception E)
            {
                Logger4Net.WriteException(E);
            }
        }
    }
}
