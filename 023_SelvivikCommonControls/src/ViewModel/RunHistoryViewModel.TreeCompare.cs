/*
 * Compares the data captured before and after a run and shows what changed. BuildTreeView turns a
 * ViewerNode hierarchy into RadTreeViewItems, and each item's Uid records its path as
 * LocalName##text segments joined by _/_. CompareTwoTrees depends on that format: it strips an
 * item's own segment from the Uid and rebuilds path chains into a new tree. compareRecursive
 * supplies the matched nodes and CloneItem the copied ones. The two differences actions decode
 * stored permissions or audit XML into DataTables, diff them with FilterDataTable_Report and show
 * the result in a modal window, while the error-message command shows a catalog run's error text
 * or an alert when there is none.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model;
using System.Windows;
using System.Windows.Media;



namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {

        /// <summary>
        /// Walks item's children and, for each one whose Header equals a child header of
        /// second_item, adds a brown copy (header text and tooltip only) under parentNode, then
        /// recurses into that matching pair. Children with no match in second_item are skipped, so
        /// parentNode ends up holding only the branches both trees share by header. Returns
        /// parentNode itself.
        /// </summary>
        RadTreeViewItem compareRecursive(RadTreeViewItem item, RadTreeViewItem second_item, ref RadTreeView rd3, RadTreeViewItem parentNode)
        {
            // Lazy sequence; it is enumerated again by the Where below for every child of item.
            var tree_list = second_item.Items.Cast<RadTreeViewItem>();
            {
                foreach (var item_child in item.Items)
                {

                    // Headers are compared with Equals, so equal header text matches even when
                    // held in separate string objects.
                    var col = tree_list.Where(r => object.Equals(r.Header, (item_child as RadTreeViewItem).Header));

                    if (col.Count() > 0)
                    {

                        // When second_item has several children with the same header, only the
                        // first one is followed.
                        var x = col.FirstOrDefault();

                        var childNode = new RadTreeViewItem();
                        // The header is stored as its string text, so a non-string header from the
                        // source becomes its ToString result here.
                        childNode.Header = (item_child as RadTreeViewItem).Header.ToString();
                        childNode.Foreground = new SolidColorBrush(Colors.Brown);
                        childNode.ToolTip = (item_child as RadTreeViewItem).ToolTip;
                        parentNode.Items.Add(childNode);
                        // Recursion goes as deep as both trees keep matching headers; the return
                        // value is not needed because childNode is already attached to parentNode.
                        compareRecursive(item_child as RadTreeViewItem, x, ref rd3, childNode);
                    }
                }
            }
            return parentNode;
        }

        /// <summary>
        /// Deep copy of an item and all its descendants. A WPF element can have only one logical
        /// parent, so items taken from rd1 or rd2 must be copied before they are added to another
        /// tree. Tag is assigned by reference, so the copy still points at the same ViewerNode.
        /// </summary>
        private RadTreeViewItem CloneItem(RadTreeViewItem source)
        {
            RadTreeViewItem copy = new RadTreeViewItem();
            copy.Header = source.Header;
            copy.ToolTip = source.ToolTip;
            copy.Foreground = source.Foreground;
            copy.Tag = source.Tag;
            copy.Uid = source.Uid;
            foreach (RadTreeViewItem child in source.Items)
                copy.Items.Add(CloneItem(child));
            return copy;
        }

        /// <summary>
        /// Builds a comparison tree rd3 from two trees made by BuildTreeView. First the flattened
        /// items of each side are diffed with TreeComparer; for each rd2-only item whose XPath also
        /// occurs among rd1-only items, its Uid path becomes a chain of plain nodes. Then the
        /// top-level items of both trees are matched by header text: matches get fresh brown nodes,
        /// and unmatched items are cloned.
        /// </summary>
        public void CompareTwoTrees(RadTreeView rd1, RadTreeView rd2)
        {
            ObservableCollection<RadTreeViewItem> lst_master = new ObservableCollection<RadTreeViewItem>();
            ObservableCollection<RadTreeViewItem> tvItem_temp = new ObservableCollection<RadTreeViewItem>();
            ObservableCollection<RadTreeViewItem> lst2_master = new ObservableCollection<RadTreeViewItem>();
            ObservableCollection<RadTreeViewItem> tvItem2_temp = new ObservableCollection<RadTreeViewItem>();

            foreach (RadTreeViewItem mainItem in rd1.Items)
            {
                // The items of each root's flattened collection are gathered into one list per
                // side.
                tvItem_temp = FlattenTree(mainItem);
                if (tvItem_temp.Count > 0)
                {
                    foreach (RadTreeViewItem temp in tvItem_temp)
                    {
                        lst_master.Add(temp);
                    }
                }
            }
            foreach (RadTreeViewItem mainItem in rd2.Items)
            {
                tvItem2_temp = FlattenTree(mainItem);
                if (tvItem2_temp.Count > 0)
                {
                    foreach (RadTreeViewItem temp in tvItem2_temp)
                    {
                        lst2_master.Add(temp);
                    }
                }
            }
            // Except is deferred: difference1 and difference2 are evaluated again by each foreach
            // below, with TreeComparer deciding equality and with any Uid edits from the earlier
            // loops already applied. Except also yields each distinct element only once.
            var difference1 = lst_master.Except(lst2_master, new TreeComparer());
            var difference2 = lst2_master.Except(lst_master, new TreeComparer());

            if (difference1 != null)
                foreach (RadTreeViewItem d in difference1)
                {
                    // Removes every occurrence of the item's own _/_LocalName##text segment from
                    // the Uid built by BuildTreeView, leaving the parent path. Example:
                    // Root##R_/_Item##A with LocalName Item and text A becomes Root##R. A root Uid
                    // has no leading _/_, so it stays unchanged. Tag must hold a ViewerNode, since
                    // the cast result is dereferenced.
                    d.Uid = d.Uid.Replace("_/_" + (d.Tag as ViewerNode).LocalName + "##" + (d.Tag as ViewerNode).ToString(), "");
                }

            if (difference2 != null)
                foreach (RadTreeViewItem d in difference2)
                {
                    d.Uid = d.Uid.Replace("_/_" + (d.Tag as ViewerNode).LocalName + "##" + (d.Tag as ViewerNode).ToString(), "");
                }

            {
                RadTreeView rd3 = new RadTreeView();
                rd3.Items.Clear();

                // These separators match the ones BuildTreeView writes into Uid.
                string[] strSplitUid = { "_/_" };
                string[] strSplitNode = { "##" };
                foreach (RadTreeViewItem tview in difference2)
                {

                    // Only rd2-only items whose XPath also appears among rd1-only items are turned
                    // into paths; all other rd2-only items are skipped here.
                    var tview_x = from r in difference1 where (r.Tag as ViewerNode).XPath == (tview.Tag as ViewerNode).XPath select r;

                    if (tview_x != null && tview_x.Count() > 0)
                    {
                        var x = tview_x.FirstOrDefault();
                        {
                            // Splits whatever the Replace above left in the Uid into its path
                            // segments; for example, Root##R_/_Node##N gives Root##R and Node##N.
                            string[] strTemp = tview.Uid.Split(strSplitUid, StringSplitOptions.RemoveEmptyEntries);
                            RadTreeViewItem ParentNode = null;
                            foreach (string str in strTemp)
                            {
                                RadTreeViewItem temp = new RadTreeViewItem();
                                string[] nodeText = str.Split(strSplitNode, StringSplitOptions.RemoveEmptyEntries);
                                // Each segment must have the form name##text with non-empty text,
                                // because nodeText[1], the text after ##, is read.
                                temp.Header = nodeText[1].ToString();
                                // Segments form a single chain: the first goes at the top of rd3
                                // and each later one under the previous. Every processed Uid
                                // therefore adds a new chain, even when its prefix repeats an
                                // earlier one.
                                if (ParentNode == null)
                                    rd3.Items.Add(temp);
                                else
                                    ParentNode.Items.Add(temp);
                                ParentNode = temp;
                            }
                        }

                    }

                }
                // tempNode is shared by both loops below and keeps the last matched top-level
                // node. An unmatched item is cloned under the most recent match, or at the top of
                // rd3 if no match has occurred yet. Example: with rd1 tops A, B and rd2 tops A, C,
                // A matches and B goes under that A node; in the rd2 pass A gets a new node and C
                // goes under it.
                RadTreeViewItem tempNode = null;
                foreach (var item in rd1.Items)
                {

                    // Only top-level items are compared here; deeper levels are handled by
                    // compareRecursive in the second pass.
                    var ftv = from r in rd2.Items.Cast<RadTreeViewItem>() select r;
                    var col = from r in ftv
                              where r.Header.ToString() == (item as RadTreeViewItem).Header.ToString()
                              select r;

                    {

                        if (rd2 != null && col.Count() > 0)
                        {
                            // In this pass the matched node gets no children from
                            // compareRecursive, only unmatched items cloned later.
                            tempNode = new RadTreeViewItem();
                            tempNode.Header = (item as RadTreeViewItem).Header.ToString();
                            tempNode.Foreground = new SolidColorBrush(Colors.Brown);
                            tempNode.ToolTip = (item as RadTreeViewItem).ToolTip;
                        }
                        else if (tempNode == null)
                        {
                            // Cloned because the original still belongs to rd1.
                            rd3.Items.Add(CloneItem(item as RadTreeViewItem));
                        }
                        else
                        {
                            tempNode.Items.Add(CloneItem(item as RadTreeViewItem));
                        }
                    }
                }
                foreach (var item in rd2.Items)
                {

                    var ftv = from r in rd1.Items.Cast<RadTreeViewItem>() select r;
                    var col = from r in ftv
                              where r.Header.ToString() == (item as RadTreeViewItem).Header.ToString()
                              select r;

                    {

                        if (rd1 != null && col.Count() > 0)
                        {
                            var x = col.FirstOrDefault();
                            tempNode = new RadTreeViewItem();
                            tempNode.Header = (item as RadTreeViewItem).Header.ToString();
                            tempNode.Foreground = new SolidColorBrush(Colors.Brown);
                            tempNode.ToolTip = (item as RadTreeViewItem).ToolTip;
                            // Fills tempNode with the children both sides share by header, walking
                            // rd2's item against the first rd1 item with the same header.
                            compareRecursive(item as RadTreeViewItem, x, ref rd3, tempNode);
                        }
                        else if (tempNode == null)
                        {
                            rd3.Items.Add(CloneItem(item as RadTreeViewItem));
                        }
                        else
                        {
                            tempNode.Items.Add(CloneItem(item as RadTreeViewItem));
                        }
                    }
                }
            }


            return;
        }

        /// <summary>
        /// Recursively converts a ViewerNode into a RadTreeViewItem under parentNode, or into a
        /// top-level item of trv when parentNode is null. Container nodes, and Node nodes that are
        /// not Serialized, return without creating anything, so their whole subtree is left out.
        /// Node items are brown; Attribute items keep the default colour.
        /// </summary>
        private void BuildTreeView(RadTreeView trv, ViewerNode vNode, RadTreeViewItem parentNode)
        {
            if (vNode.NodeType == NodeType.Container)
            {
                return;
            }
            RadTreeViewItem rtvItem = null;

            if (vNode.NodeType == NodeType.Node)
            {
                if (vNode.AttributeType == AttributeType.Serialized)
                {
                    rtvItem = new RadTreeViewItem();
                    rtvItem.Header = vNode.ToString();
                    rtvItem.Foreground = new SolidColorBrush(Colors.Brown);
                    rtvItem.ToolTip = vNode.ToDetailsString();
                }
                else return;
            }
            else if (vNode.NodeType == NodeType.Attribute)
            {
                rtvItem = new RadTreeViewItem();
                rtvItem.Header = vNode.ToString();
                rtvItem.ToolTip = vNode.ToDetailsString();

            }

            // Tag keeps the ViewerNode so that CompareTwoTrees can later read its LocalName, text
            // and XPath.
            rtvItem.Tag = vNode;
            if (parentNode == null)
            {
                // Uid holds the path of LocalName##text segments joined by _/_; for example, a
                // root Env##E1 with a child Item##A gives the child Env##E1_/_Item##A.
                rtvItem.Uid = vNode.LocalName + "##" + vNode.ToString();
            }
            else
            {
                rtvItem.Uid = parentNode.Uid + "_/_" + vNode.LocalName + "##" + vNode.ToString();
            }

            // Attributes are built before child nodes, so they come first under the item.
            for (int i = 0; i < vNode.Attributes.Count; i++)
            {
                BuildTreeView(trv, (ViewerNode)vNode.Attributes[i], rtvItem);
            }

            for (int i = 0; i < vNode.ChildNodes.Count; i++)
            {
                BuildTreeView(trv, (ViewerNode)vNode.ChildNodes[i], rtvItem);
            }

            // The item is attached only after its whole subtree is complete.
            if (parentNode == null) trv.Items.Add(rtvItem);
            else
                ((RadTreeViewItem)parentNode).Items.Add(rtvItem);

        }
        #region DifferencesAction

        /// <summary>
        /// Compares the permissions XML stored before and after a run and shows the row differences
        /// in a modal window. param must be an EnvRunModel; any error, including a cast failure, is
        /// logged rather than thrown.
        /// </summary>
        private void ViewPermissionsDifferencesAction(object param)
        {
            try
            {

                if (param == null) return;
                EnvRunModel model = (EnvRunModel)param;



                string Permissions1 = string.Empty;
                string Permissions2 = string.Empty;


                // Missing data leaves an empty string; the bytes are decoded with
                // Encoding.Default, the platform's default encoding.
                if (model.PreRunModel.Permissions_data != null)
                    Permissions1 = Encoding.Default.GetString(model.PreRunModel.Permissions_data);

                if (model.PostRunModel.Permissions_data != null)
                    Permissions2 = Encoding.Default.GetString(model.PostRunModel.Permissions_data);




                // Both tables start empty, so the comparison still runs when a side is missing or
                // fails to parse.
                DataTable dt_permissions1 = new DataTable();
                DataTable dt_permissions2 = new DataTable();


                DataSet ds = new DataSet();
                XmlReaderSettings settings = new XmlReaderSettings();
                // With no resolver, external resources are not fetched. DTDs are parsed, and
                // entity expansion is capped at 1024 characters; beyond that, reading throws.
                settings.XmlResolver = null;
                settings.ProhibitDtd = false;
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.MaxCharactersFromEntities = 1024;
                XmlReader reader;
                try
                {
                    reader = XmlReader.Create(new StringReader(Permissions1), settings);
                    // An empty string has no root element and throws, so the catch leaves
                    // dt_permissions1 empty.
                    ds.ReadXml(reader);

                    // Only the first table ReadXml creates is compared; any further tables are
                    // ignored.
                    if (ds.Tables.Count > 0)
                        dt_permissions1 = ds.Tables[0];
                }
                catch { }

                // A fresh DataSet keeps the second document's tables apart from the first, so
                // Tables[0] refers to the post-run data.
                ds = new DataSet();
                XmlReader reader2;
                try
                {
                    reader2 = XmlReader.Create(new StringReader(Permissions2), settings);
                    ds.ReadXml(reader2);

                    if (ds.Tables.Count > 0)
                        dt_permissions2 = ds.Tables[0];
                }
                catch { }


                FilterDataTable_Report fg = new FilterDataTable_Report();
                CompareResults cr;
                // The pre-run table goes first and the post-run table second. Nothing is shown
                // when the result or its dtDifferences is null.
                cr = fg.DiffCompareTables(dt_permissions1, dt_permissions2, new RunSettingsCollection());

                if (cr != null && cr.dtDifferences != null)
                {

                    RadWindow r = new RadWindow();
                    r.Header = "Permissions Differences";
                    r.Height = 600;
                    r.Width = 800;
                    r.Owner = Application.Current.MainWindow;
                    r.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    r.ResizeMode = ResizeMode.CanResize;

                    DataDifferencesView ddv = new DataDifferencesView("Only in Benchmark",
                                                                      "Only in Result");
                    ddv.HorizontalAlignment = HorizontalAlignment.Stretch;
                    ddv.VerticalAlignment = VerticalAlignment.Stretch;

                    ddv.SetDataBindings(cr, true, cr.ComparedRows);

                    r.Content = ddv;

                    // ShowDialog blocks until the user closes the window.
                    r.ShowDialog();

                }

            }
            catch(Exception ex)
            {
                // The full exception is written first, then its message at Error level.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message);
            }

        }


        /// <summary>
        /// Same flow as the permissions action, applied to the audit data of the pre-run and
        /// post-run models.
        /// </summary>
        private void ViewAuditDataDifferencesAction(object param)
        {
            try
            {
                if (param == null)
                    return;

                EnvRunModel model = (EnvRunModel)param;

                DataTable dt_pre_snap = new DataTable();
                DataTable dt_post_snap = new DataTable();

                DataSet ds = new DataSet();


                string pre_xml_data = string.Empty;
                string post_xml_data = string.Empty;

                if (model.PreRunModel.Audit_data != null)
                    pre_xml_data = Encoding.Default.GetString(model.PreRunModel.Audit_data);

                if (model.PostRunModel.Audit_data != null)
                    post_xml_data = Encoding.Default.GetString(model.PostRunModel.Audit_data);


                // Same reader limits as in the permissions action: no resolver, parsed DTDs and
                // entity expansion capped at 1024 characters.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ProhibitDtd = false;
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.MaxCharactersFromEntities = 1024;
                XmlReader reader;
                try
                {
                    reader = XmlReader.Create(new StringReader(pre_xml_data), settings);
                    ds.ReadXml(reader);

                    if (ds.Tables.Count > 0)
                        dt_pre_snap = ds.Tables[0];
                }
                catch { }

                // A fresh DataSet so that Tables[0] below belongs to the post-run document only.
                ds = new DataSet();

                XmlReader reader2;
                try
                {
                    reader2 = XmlReader.Create(new StringReader(post_xml_data), settings);
                    ds.ReadXml(reader2);

                    if (ds.Tables.Count > 0)
                        dt_post_snap = ds.Tables[0];
                }
                catch { }


                FilterDataTable_Report fg = new FilterDataTable_Report();
                CompareResults cr;
                // As with permissions, the pre-run snapshot is passed first and the post-run
                // snapshot second.
                cr = fg.DiffCompareTables(dt_pre_snap, dt_post_snap, new RunSettingsCollection());

                if (cr != null && cr.dtDifferences != null)
                {

                    RadWindow r = new RadWindow();
                    r.Header = "Audit Data Differences";
                    r.Height = 600;
                    r.Width = 800;
                    r.Owner = Application.Current.MainWindow;
                    r.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    r.ResizeMode = ResizeMode.CanResize;

                    DataDifferencesView ddv = new DataDifferencesView("Only in Benchmark",
                                                                      "Only in Result");
                    ddv.HorizontalAlignment = HorizontalAlignment.Stretch;
                    ddv.VerticalAlignment = VerticalAlignment.Stretch;

                    ddv.SetDataBindings(cr, true, cr.ComparedRows);

                    r.Content = ddv;

                    r.ShowDialog();

                }


            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message);
            }
        }
        #endregion

        #region CatalogViewErrorMessageRun

        /// <summary>
        /// Gets CatalogViewErrorMessageRunCommand Command
        /// </summary>
        DelegateCommand<object> _CatalogViewErrorMessageRunCommand;
        /// <summary>
        /// The command is created on first access and cached, so every get returns the same
        /// instance.
        /// </summary>
        public DelegateCommand<object> CatalogViewErrorMessageRunCommand
        {
            get
            {

                if (_CatalogViewErrorMessageRunCommand == null)
                    _CatalogViewErrorMessageRunCommand = new DelegateCommand<object>(
                    CatalogViewErrorMessageRunAction);

                return _CatalogViewErrorMessageRunCommand;
            }
        }

        /// <summary>
        /// Method to invoke when the CatalogViewErrorMessageRunCommand command is executed.
        /// </summary>
        private void CatalogViewErrorMessageRunAction(object item)
        {
            // The busy indicator is cleared in finally, so it is also reset after the early return
            // following the alert and after an exception.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                string Message = string.Empty;
                // A null item or an item of any other type leaves Message empty and leads to the
                // alert.
                if (item is Catalog_RunModel)
                {
                    Catalog_RunModel catModel = (Catalog_RunModel)item;
                    Message = catModel.Error;
                }

                if (string.IsNullOrEmpty(Message))
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Header = "Alert",
                        Content = "No message found for selected item.",

                        Owner = Application.Current.MainWindow
                    });
                    return;
                }

                // Only non-empty error text reaches ViewXml.
                ViewXml(true, Message, "Message");
            }
            catch (Exception ex)
            {
                // Only the exception is logged here; the user sees no error message.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion

    }
}
