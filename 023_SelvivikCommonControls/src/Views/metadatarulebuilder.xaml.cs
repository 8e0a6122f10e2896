/*
 * A WPF user control for building an XML extraction rule from a sample document. Setting
 * xmlDocument fills a Telerik tree with the document's elements and normal attributes. Dragging
 * those nodes onto the rule-columns area adds RuleColumn entries to Rule_Item, each with a
 * generated name, then moves the base XML path and recomputes each column's relative path. Save
 * turns the columns into an xmltable SQL query, stores it in Rule_Item.Rule_Query, raises the
 * view-query-save event and closes the hosting RadWindow. The drag-over and drop handlers share
 * the hasDropped and canDrag flags: drag-over clears hasDropped, and the first drop sets it.
 */
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for MetadataRuleBuilder.xaml
    /// </summary>
    public partial class MetadataRuleBuilder : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Both drag handlers are registered with handledEventsToo set to true, so they still run
        /// when an element inside RuleColumns has already marked the event handled. The control is
        /// its own DataContext, so XAML bindings resolve directly against Rule_Item,
        /// RemoveItemCommand, canDrag and the other properties here.
        /// </summary>
        public MetadataRuleBuilder()
        {
            InitializeComponent();
            DragDropManager.AddDragOverHandler(RuleColumns, OnDragOver_RuleColumns, true);
            DragDropManager.AddDropHandler(RuleColumns, OnDrop_RuleColumns, true);
            this.DataContext = this;
        }

        #region " IpropertyImplementation "

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name when at least one listener is attached; the
        /// property setters below call it after storing their new value.
        /// </summary>
        protected void OnPropertyChanged(
        string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

        #region "Member Declarations"

        /// <summary>
        /// Created on first read of RemoveItemCommand and reused after that.
        /// </summary>
        private DelegateCommand<object> _RemoveItemCommand;

        /// <summary>
        /// Starts true. The drag-over handlers overwrite it with the result of their node checks.
        /// </summary>
        private bool _canDrag = true;
        /// <summary>
        /// Cleared by each drag-over and set by the first drop, so a drop's work runs at most once
        /// between drag-overs.
        /// </summary>
        private bool _hasDropped;
        /// <summary>
        /// Starts as an empty RuleItem, so Rule_Item is never null before a caller assigns one.
        /// </summary>
        private RuleItem _ruleitem = new RuleItem();
        #endregion

        #region "Command for Remove Item"
        /// <summary>
        /// The DelegateCommand is built on first access, so every binding shares one command
        /// instance.
        /// </summary>
        public DelegateCommand<object> RemoveItemCommand
        {
            get
            {
                if (_RemoveItemCommand == null)
                {
                    _RemoveItemCommand = new DelegateCommand<object>(RemoveItemAction);
                }

                return _RemoveItemCommand;
            }
        }

        /// <summary>
        /// A null argument casts to null and nothing is removed. Exceptions raised by Remove are
        /// logged rather than passed to the caller.
        /// </summary>
        private void RemoveItemAction(object obj)
        {
            RuleColumn itemToRemove = (RuleColumn)obj;
            try
            {
                if (itemToRemove != null)
                {
                    Rule_Item.Rule_Columns.Remove(itemToRemove);
                }
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);

            }
        }
        #endregion

        #region " Irule Implementation "

        /// <summary>
        /// The setter notifies on every assignment, even when the value does not change.
        /// </summary>
        public bool hasDropped
        {
            get { return _hasDropped; }
            set
            {
                _hasDropped = value;
                OnPropertyChanged("hasDropped");
            }
        }

        

        /// <summary>
        /// Returns true on every path. When a BI tool is set, it still casts the item and its Tag,
        /// so an item whose Tag is not a ViewerNode throws, and the drag-over handler's catch turns
        /// that into no drop.
        /// </summary>
        private bool IsDragPossible_text_basepath(object item)
        {
            bool isPossible = true;
            if (Rule_Item.Rule_bitool != null)
            {
                RadTreeViewItem radTreeItem = (RadTreeViewItem)item;

                var _selectedNode = (ViewerNode)radTreeItem.Tag;

                isPossible = true;
            }

            return isPossible;
        }

        /// <summary>
        /// Checks only the first dragged item, and only while canDrag is still true. When canDrag
        /// is already false, the body is skipped and the event is just marked handled.
        /// </summary>
        private void OnDragOver_text_basepath(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            hasDropped = false;
            var _options = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

            // Check if the drag payload contains the data in the required format
            if (_options == null)
            {
                // A payload without tree-view drag options is not a tree drag; it gets the Move
                // effect and is marked handled without any checks.
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
                return;
            }

            if (_options.DraggedItems != null && _options.DraggedItems.Count() > 0 && canDrag)
            {
                try
                {

                    // Only the first dragged item decides whether the whole drag is allowed.
                    object item = _options.DraggedItems.FirstOrDefault();

                    if (item is RadTreeViewItem)
                    {
                        // The result goes into the shared canDrag property, which the RuleColumns
                        // drag-over also reads.
                        canDrag = IsDragPossible_text_basepath(item);
                    }

                    if (canDrag)
                    {
                        ((TreeViewDragVisual)_options.DragVisual).IsDropPossible = canDrag;
                        _options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.Move;
                        _options.UpdateDragVisual();
                    }
                    else
                    {
                        // DropAction None together with UpdateDragVisual makes the drag visual
                        // show that a drop is refused.
                        _options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                        _options.UpdateDragVisual();
                    }

                    if (!canDrag)
                    {
                        // The alert text comes from the shared error message collection under a
                        // fixed code, is wrapped at 350 pixels and is owned by the main window.
                        // The same text is then written to the log.
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock() { MaxWidth = 350d, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        // Returns before e.Handled is set, so a refused drag-over leaves the event
                        // unhandled.
                        return;
                    }
                }
                catch (Exception)
                {
                    // Any exception during the check, such as a failed cast of the Tag, refuses
                    // the drop instead of propagating.
                    _options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                    _options.UpdateDragVisual();
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Sets Rule_XMLBasePath from the dragged tree items. When several items are dropped, the
        /// last one's Parent_Path wins, because each one overwrites the same property.
        /// </summary>
        private void OnDrop_text_basepath(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (!hasDropped)
            {
                // Set before the payload is read, so a second drop event before the next drag-over
                // is ignored even if this one fails.
                hasDropped = true;

                var _options = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

                // Check if the drag payload contains the data in the required format
                if (_options == null)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }

                if (_options.DraggedItems != null && _options.DraggedItems.Count() > 0)
                {
                    try
                    {

                        foreach (object item in _options.DraggedItems.AsEnumerable())
                        {
                            if (item is RadTreeViewItem)
                            {
                                RadTreeViewItem radTreeItem = (RadTreeViewItem)item;

                                var _selectedNode = (ViewerNode)radTreeItem.Tag;
                                // The base path becomes the node's parent path, not the node's own
                                // path.
                                Rule_Item.Rule_XMLBasePath = _selectedNode.Parent_Path;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        _options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                        _options.UpdateDragVisual();
                    }
                }
                e.Handled = true;
            }
        }

        #endregion
        #region " Irule columns Implementation "
        /// <summary>
        /// With no BI tool set, every item passes without being inspected. Otherwise only attribute
        /// and element nodes may be dragged, and every other node type is refused.
        /// </summary>
        private bool IsDragPossible_RuleColumns(object item)
        {
            bool isPossible = true;
            if (Rule_Item.Rule_bitool != null)
            {
                RadTreeViewItem radTreeItem = (RadTreeViewItem)item;

                var _selectedNode = (ViewerNode)radTreeItem.Tag;
                if (_selectedNode.NodeType == NodeType.Attribute || _selectedNode.NodeType == NodeType.Element)
                {
                    isPossible = true;
                }
                else
                {
                    isPossible = false;
                }
            }

            return isPossible;
        }

        /// <summary>
        /// Shared by both drag-over handlers. Once a check sets it to false, the checking block in
        /// either handler is skipped until something sets it back to true.
        /// </summary>
        public bool canDrag
        {
            get { return _canDrag; }
            set
            {
                _canDrag = value;
                OnPropertyChanged("canDrag");
            }
        }

        /// <summary>
        /// Follows the same flow as the base-path drag-over but checks the node with
        /// IsDragPossible_RuleColumns. The per-node depth check against the base path happens only
        /// at drop time.
        /// </summary>
        private void OnDragOver_RuleColumns(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            hasDropped = false;
            var _options = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

            // Check if the drag payload contains the data in the required format
            if (_options == null)
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
                return;
            }

            if (_options.DraggedItems != null && _options.DraggedItems.Count() > 0 && canDrag)
            {
                try
                {

                    object item = _options.DraggedItems.FirstOrDefault();

                    if (item is RadTreeViewItem)
                    {
                        // The result is stored in canDrag, so it also decides whether the checking
                        // block runs on the next drag-over.
                        canDrag = IsDragPossible_RuleColumns(item);
                    }

                    if (canDrag)
                    {
                        ((TreeViewDragVisual)_options.DragVisual).IsDropPossible = canDrag;
                        _options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.Move;
                        _options.UpdateDragVisual();
                    }
                    else
                    {
                        _options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                        _options.UpdateDragVisual();
                    }

                    if (!canDrag)
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock() { MaxWidth = 350d, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        return;
                    }
                }
                catch (Exception)
                {
                    _options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                    _options.UpdateDragVisual();
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Processes every dragged tree item in turn. Each one is either added as a RuleColumn,
        /// when it is an attribute or element near the current base path, or reported with an alert
        /// and skipped.
        /// </summary>
        private void OnDrop_RuleColumns(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (!hasDropped)
            {
                hasDropped = true;

                var _options = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

                // Check if the drag payload contains the data in the required format
                if (_options == null)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }

                if (_options.DraggedItems != null && _options.DraggedItems.Count() > 0)
                {
                    try
                    {

                        foreach (object item in _options.DraggedItems.AsEnumerable())
                        {
                            if (item is RadTreeViewItem)
                            {
                                RadTreeViewItem radTreeItem = (RadTreeViewItem)item;

                                var _selectedNode = (ViewerNode)radTreeItem.Tag;

                                string[] sourcepathnode = new string[] { "/" };

                                // Splitting on "/" with empty entries removed turns
                                // "/root/order-line" into ["root", "order-line"]; the last segment
                                // becomes the parent name used in the column name.
                                string[] sourcepathmousetempnodeArr = _selectedNode.Parent_Path.Split(sourcepathnode, StringSplitOptions.RemoveEmptyEntries);
                                string parentclickednodename = string.Empty;
                                if (sourcepathmousetempnodeArr.Count() > 0)
                                {
                                    parentclickednodename = sourcepathmousetempnodeArr.LastOrDefault();
                                }

                                // For the first column, or when no base path exists yet, the
                                // dropped node's parent path becomes the base before the proximity
                                // check runs.
                                if (string.IsNullOrEmpty(Rule_Item.Rule_XMLBasePath) || Rule_Item.Rule_Columns.Count == 0)
                                {
                                    Rule_Item.Rule_XMLBasePath = _selectedNode.Parent_Path;
                                }
                                var basexml = Rule_Item.Rule_XMLBasePath;

                                if (_selectedNode.NodeType == NodeType.Attribute)
                                {
                                    // The node is accepted if it is near the base path or one of
                                    // the base's three nearest ancestors. Path.GetDirectoryName
                                    // yields backslash paths such as "\a\b\c" for "/a/b/c/d", and
                                    // AllowDragObject converts them back. At the top level,
                                    // GetDirectoryName returns null, which AllowDragObject
                                    // rejects.
                                    if (AllowDragObject(_selectedNode, basexml) || AllowDragObject(_selectedNode, Path.GetDirectoryName(basexml)) ||
                                        AllowDragObject(_selectedNode, Path.GetDirectoryName(Path.GetDirectoryName(basexml))) ||
                                        AllowDragObject(_selectedNode, Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(basexml)))))
                                    {
                                        RuleColumn rcol;
                                        string Relative_Path = string.Empty;
                                        string col_name;
                                        // The column name is the last parent segment plus the
                                        // local name, with hyphens turned into underscores. For
                                        // example, parent /root/order-line with attribute id gives
                                        // order_line_id. If that name is already present, a count
                                        // suffix is added, as in order_line_id_1, skipping suffixes
                                        // already in use.
                                        col_name = (parentclickednodename + "_" + _selectedNode.LocalName);
                                        col_name = col_name.Replace("-", "_");
                                        if (Rule_Item.Rule_Columns.Where(r => r.Rule_Column_Name == col_name).FirstOrDefault() != null)
                                        {
                                            // n starts at the number of exact matches, which is at
                                            // least 1 here, and only moves past suffixes already
                                            // taken. With order_line_id and order_line_id_1
                                            // present, n goes from 1 to 2.
                                            int n = Rule_Item.Rule_Columns.Where(r => r.Rule_Column_Name == col_name).Count();
                                            while (Rule_Item.Rule_Columns.Any(r => r.Rule_Column_Name == col_name + "_" + n)) n++;
                                            col_name = col_name + "_" + n;
                                        }
                                        // The attribute is addressed as "@" plus its local name.
                                        // Relative_Path is recomputed for every column by the
                                        // refresh calls below.
                                        rcol = new RuleColumn(_selectedNode.LocalName, col_name, "", "@" + _selectedNode.LocalName, _selectedNode.Parent_Path, Relative_Path);
                                        Rule_Item.Rule_Columns.Add(rcol);

                                        // The base path must be refreshed first, because relative
                                        // paths are computed against it.
                                        RefreshRulebaseXMLPath();
                                        RefreshRuleColumnsRelativePath();
                                        var getoncol = Rule_Item.Rule_Columns_JSON;
                                        // continue skips the alert at the end of the loop body,
                                        // which is reached only when neither branch accepted the
                                        // node.
                                        continue;
                                    }
                                }
                                // An attribute that failed its check falls through this test,
                                // because its NodeType is not Element, and goes on to the alert.
                                if (_selectedNode.NodeType == NodeType.Element)
                                {
                                    if (AllowDragObject(_selectedNode, basexml) || AllowDragObject(_selectedNode, Path.GetDirectoryName(basexml)) ||
                                        AllowDragObject(_selectedNode, Path.GetDirectoryName(Path.GetDirectoryName(basexml))) ||
                                        AllowDragObject(_selectedNode, Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(basexml)))))
                                    {
                                        RuleColumn rcol;
                                        string[] sourcepSmousetempnodeArr = _selectedNode.Parent_Path.Split(sourcepathnode, StringSplitOptions.RemoveEmptyEntries);
                                        string currentparentlastnode = string.Empty;
                                        if (sourcepSmousetempnodeArr.Count() > 0)
                                        {
                                            currentparentlastnode = sourcepSmousetempnodeArr.LastOrDefault();
                                        }
                                        string Relative_Path = string.Empty;
                                        // Only a node deeper than the base gets a starting
                                        // relative path: the base's parent directory, with slashes
                                        // restored, is removed from the node's parent path. With
                                        // base "/root/orders" and parent "/root/orders/line",
                                        // "/root" is removed, leaving "/orders/line".
                                        if (_selectedNode.Parent_Path.Length > Rule_Item.Rule_XMLBasePath.Length)
                                            Relative_Path = _selectedNode.Parent_Path.Replace(Path.GetDirectoryName(Rule_Item.Rule_XMLBasePath).Replace('\\', '/'), "");
                                        string col_name;
                                        col_name = (currentparentlastnode + "_" + _selectedNode.LocalName);
                                        col_name = col_name.Replace("-", "_");
                                        if (Rule_Item.Rule_Columns.Where(r => r.Rule_Column_Name == col_name).FirstOrDefault() != null)
                                        {
                                            int n = Rule_Item.Rule_Columns.Where(r => r.Rule_Column_Name == col_name).Count();
                                            while (Rule_Item.Rule_Columns.Any(r => r.Rule_Column_Name == col_name + "_" + n)) n++;
                                            col_name = col_name + "_" + n;
                                        }
                                        // An element is addressed by its bare local name, with no
                                        // "@" prefix.
                                        rcol = new RuleColumn(_selectedNode.LocalName, col_name, "", _selectedNode.LocalName, _selectedNode.Parent_Path, Relative_Path);
                                        Rule_Item.Rule_Columns.Add(rcol);

                                        RefreshRulebaseXMLPath();
                                        RefreshRuleColumnsRelativePath();
                                        var getoncol = Rule_Item.Rule_Columns_JSON;
                                        continue;
                                    }
                                }
                                // Reached for any dragged node that is neither an accepted
                                // attribute nor an accepted element. The remaining dragged items
                                // are still processed afterwards.
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock() { MaxWidth = 350d, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString() },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // An exception stops the remaining dragged items; columns already added
                        // stay in Rule_Columns.
                        _options.DropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
                        _options.UpdateDragVisual();
                    }
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Recomputes every column's Relative_Path against the current base path. This must run
        /// after RefreshRulebaseXMLPath, because moving the base changes every result. A column at
        /// the base path itself gets "/". While building, matching leading segments leave "\"
        /// markers, which are stripped at the end.
        /// </summary>
        private void RefreshRuleColumnsRelativePath()
        {
            // Examples: base "/a/b/c" and column "/a/b" give "../"; base "/a/b" and column
            // "/a/b/c/d" give "c/d/"; base "/a/b/c" and column "/a/x" give "../../x/".
            string RuleColumnPath = string.Empty;

            foreach (RuleColumn rcol in Rule_Item.Rule_Columns)
            {
                RuleColumnPath = string.Empty;
                // The comparison is exact string equality, so only an identical path string yields
                // "/".
                if (rcol.Parent_Path == Rule_Item.Rule_XMLBasePath)
                {
                    RuleColumnPath = "/";
                }
                else
                {
                    string[] ColumnInnerNodeItems = rcol.Parent_Path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] ParentXMLBasePath = Rule_Item.Rule_XMLBasePath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                    bool isBackwardNavigation = false;
                    int seperationAt = 0;
                    // The base is at least as deep as the column, so the result climbs with "../"
                    // and, after a mismatch, descends into the column's remaining segments.
                    if (ParentXMLBasePath.Length >= ColumnInnerNodeItems.Length)
                    {
                        int lastuptoequalparent = 0;
                        for (int i = 0; i < ColumnInnerNodeItems.Length; i++)
                        {
                            if (ColumnInnerNodeItems[i] == ParentXMLBasePath[i])
                            {
                                isBackwardNavigation = true;
                                RuleColumnPath += "\\";
                                lastuptoequalparent = i;
                            }
                            else
                            {
                                isBackwardNavigation = false;
                                seperationAt = i;
                                break;
                            }
                        }
                        // When every column segment matched, one "../" is added for each base
                        // segment past the last match. With base [a,b,c] and column [a,b], that is
                        // one "../".
                        if (isBackwardNavigation)
                        {
                            for (int i = lastuptoequalparent + 1; i < ParentXMLBasePath.Length; i++)
                            {
                                RuleColumnPath += "../";
                            }
                        }
                        else
                        {
                            // After a mismatch, the result climbs out of the base from just past
                            // the last matched index, then appends the column's segments from the
                            // mismatch point on.
                            for (int i = lastuptoequalparent + 1; i < ParentXMLBasePath.Length; i++)
                            {
                                RuleColumnPath += "../";
                            }
                            for (int i = seperationAt; i < ColumnInnerNodeItems.Length; i++)
                            {
                                RuleColumnPath += ColumnInnerNodeItems[i] + "/";
                            }
                        }
                    }
                    else
                    {
                        // The column is deeper than the base, so the loop walks the base's
                        // segments and compares them with the column's.
                        int lastuptoequalparent = 0;
                        for (int i = 0; i < ParentXMLBasePath.Length; i++)
                        {
                            if (ParentXMLBasePath[i] == ColumnInnerNodeItems[i])
                            {
                                isBackwardNavigation = true;
                                RuleColumnPath += "\\";
                                lastuptoequalparent = i;

                            }
                            else
                            {
                                isBackwardNavigation = false;
                                seperationAt = i;
                                break;
                            }
                        }
                        if (isBackwardNavigation)
                        {
                            // When the whole base matched, only the column's extra segments are
                            // appended, each followed by "/".
                            for (int i = lastuptoequalparent + 1; i < ColumnInnerNodeItems.Length; i++)
                            {
                                RuleColumnPath += ColumnInnerNodeItems[i] + "/";
                            }
                        }
                        else
                        {
                            // With base [a,b] and column [a,x,y], the mismatch is at index 1,
                            // which gives "../" and then "x/y/".
                            for (int i = lastuptoequalparent + 1; i < ParentXMLBasePath.Length; i++)
                            {
                                RuleColumnPath += "../";
                            }
                            for (int i = seperationAt; i < ColumnInnerNodeItems.Length; i++)
                            {
                                RuleColumnPath += ColumnInnerNodeItems[i] + "/";
                            }
                        }
                    }
                }
                // Trimming backslashes from both ends removes the leading match markers, so
                // "\\../" becomes "../".
                rcol.Relative_Path = RuleColumnPath.Trim(new char[] { '\\' });
            }
        }

        #endregion
        #region " Irule rule builder Implementation "

        /// <summary>
        /// Replacing the rule swaps the columns and paths that every handler and Save_Click read,
        /// and notifies bindings.
        /// </summary>
        public RuleItem Rule_Item
        {
            get { return _ruleitem; }
            set
            {
                _ruleitem = value;
                OnPropertyChanged("Rule_Item");
            }
        }

        /// <summary>
        /// Walks the columns in list order. Whenever the next column's parent path has more
        /// segments than the current one, it becomes the base. The last column replaces the base
        /// only if it is deeper than the base at that point. With parents "/a/b", "/a/b/c", "/a/b",
        /// the base ends as "/a/b/c". With no columns, nothing changes.
        /// </summary>
        private void RefreshRulebaseXMLPath()
        {
            int next = 0;
            for (int index = 0, size = Rule_Item.Rule_Columns.Count; index < size; index++)
            {
                string[] cc = Rule_Item.Rule_Columns[index].Parent_Path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                next = index + 1;
                if (next < size)
                {

                    string[] ccNext = Rule_Item.Rule_Columns[next].Parent_Path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ccNext.Length > cc.Length)
                    {
                        Rule_Item.Rule_XMLBasePath = Rule_Item.Rule_Columns[next].Parent_Path;
                    }
                }
                else
                {
                    // The last column is compared with the base as it stands after the earlier
                    // steps, not with its neighbour.
                    string[] cpath = Rule_Item.Rule_XMLBasePath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    if (cc.Length > cpath.Length)
                    {
                        Rule_Item.Rule_XMLBasePath = Rule_Item.Rule_Columns[index].Parent_Path;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the node's parent path equals basexml or lies under it, or when any of
        /// its four nearest ancestors has exactly basexml as its parent path. A null basexml
        /// returns false.
        /// </summary>
        private static bool AllowDragObject(ViewerNode _selectedNode, string basexml)
        {
            if (basexml == null)
                return false;
            // Callers pass Path.GetDirectoryName output with backslashes, so slashes are restored
            // before comparing.
            basexml = basexml.Replace('\\', '/');
            // The appended "/" keeps a sibling such as "/a/bc" from counting as being under
            // "/a/b".
            if (!_selectedNode.Parent_Path.StartsWith(basexml + "/") && _selectedNode.Parent_Path != basexml)
            {
                // Each check walks the _parent chain one level further, checking for null first,
                // so an ancestor chain shorter than four levels ends in false.
                if (_selectedNode._parent != null && _selectedNode._parent.Parent_Path == basexml)
                    return true;
                if (_selectedNode._parent != null && _selectedNode._parent._parent != null && _selectedNode._parent._parent.Parent_Path == basexml)
                    return true;
                if (_selectedNode._parent != null && _selectedNode._parent._parent != null && _selectedNode._parent._parent._parent != null && _selectedNode._parent._parent._parent.Parent_Path == basexml)
                    return true;
                if (_selectedNode._parent != null && _selectedNode._parent._parent != null && _selectedNode._parent._parent._parent != null && _selectedNode._parent._parent._parent._parent != null && _selectedNode._parent._parent._parent._parent.Parent_Path == basexml)
                    return true;


                return false;
            }
            return true;
        }
        #endregion
        #region " treeview sample xml "
        private XmlDocument _xmldocument;

        /// <summary>
        /// The setter reads OuterXml on the new value, so it must not be null. An empty document is
        /// stored without rebuilding the tree, and bindings are notified either way.
        /// </summary>
        public XmlDocument xmlDocument
        {
            get { return _xmldocument; }
            set
            {
                _xmldocument = value;
                if (!string.IsNullOrEmpty(_xmldocument.OuterXml))
                {
                    BuildTreeView();
                }
                OnPropertyChanged("xmlDocument");
            }
        }

        /// <summary>
        /// Clears xTree1, wraps the document element in a root ViewerNode with no parent, builds
        /// all items recursively, and then expands the first top-level item.
        /// </summary>
        private void BuildTreeView()
        {
            xTree1.Items.Clear();
            ViewerNode _root = new ViewerNode(xmlDocument.DocumentElement, null);
            BuildTreeView(this.xTree1, _root, null);
            ((RadTreeViewItem)this.xTree1.Items[0]).IsExpanded = true;
        }

        /// <summary>
        /// Namespace nodes and attributes that are not Normal are skipped. Attributes are added
        /// before child nodes, so they appear first under each element. An item is attached to its
        /// parent only after its own children are built, and an item with no parent becomes a
        /// top-level tree item.
        /// </summary>
        private void BuildTreeView(RadTreeView trv, ViewerNode vNode, RadTreeViewItem parentNode)
        {
            if (vNode.NodeType == NodeType.Namespace)
                return;
            RadTreeViewItem item = null;
            if (vNode.NodeType == NodeType.Attribute)
            {
                if (vNode.AttributeType == AttributeType.Normal)
                {
                    item = new RadTreeViewItem();
                    item.Header = vNode.ToString();
                    // The brown foreground sets attributes apart from elements, which keep the
                    // default colour.
                    item.Foreground = new SolidColorBrush(Colors.Brown);
                    item.ToolTip = vNode.ToDetailsString();
                }
                else
                {
                    return;
                }
            }
            else if (vNode.NodeType == NodeType.Element)
            {
                item = new RadTreeViewItem();
                item.Header = vNode.ToString();
                item.ToolTip = vNode.ToDetailsString();
            }
            // The Tag holds the ViewerNode that the drag handlers cast back to read NodeType,
            // LocalName and Parent_Path.
            item.Tag = vNode;
            for (int i = 0; i < vNode.Attributes.Count; i++)
            {
                BuildTreeView(trv, vNode.Attributes[i], item);
            }
            for (int i = 0; i < vNode.ChildNodes.Count; i++)
            {
                BuildTreeView(trv, vNode.ChildNodes[i], item);
            }
            if ((parentNode == null))
            {
                trv.Items.Add(item);
            }
            else
            {
                parentNode.Items.Add(item);
            }
        }
        #endregion
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; "it's"
        /// becomes "it''s". A null input stays null, and String.Replace with a null value removes
        /// the placeholder.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Wraps the name in double quotes, lowercases only ASCII A–Z, and doubles embedded double
        /// quotes. For example, Order_ID becomes "order_id" and a"b becomes "a""b". Other
        /// characters are copied unchanged.
        /// </summary>
        private static string QuoteSqlIdentifier(string name)
        {
            if (name == null) return null;
            var sb = new StringBuilder(name.Length + 2);
            sb.Append('"');
            foreach (char c in name)
            {
                if (c >= 'A' && c <= 'Z') sb.Append((char)(c + ('a' - 'A')));
                else if (c == '"') sb.Append("\"\"");
                else sb.Append(c);
            }
            sb.Append('"');
            return sb.ToString();
        }
        /// <summary>
        /// Recomputes relative paths against the current base only; the base path itself is not
        /// moved here.
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshRuleColumnsRelativePath();
        }
        /// <summary>
        /// Builds one column definition per RuleColumn in the form "name" type PATH 'path' followed
        /// by a comma. Only the datatype "Integer" maps to Integer, and every other datatype maps
        /// to text.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var basexmlpath = Rule_Item.Rule_XMLBasePath;
            var rcols = Rule_Item.Rule_Columns;
            string columncode = string.Empty;

            foreach (RuleColumn rcol in rcols)
            {
                string RelativePath = rcol.Relative_Path;
                string coltype = " text";
                if (rcol.Rule_Datatype == "Integer")
                    coltype = " Integer ";
                // The relative path and xpath are joined. For example, "../" plus "@id" gives
                // "../@id", and "/" plus "id" gives "id" once the slashes are trimmed on the next
                // line.
                string xmlpath = RelativePath + rcol.Rule_Column_xpath;
                xmlpath = xmlpath.Replace('\\', '/').Trim(new char[] { '/' });
                // Removes any trailing carriage return or line feed characters from the path.
                xmlpath = xmlpath.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                string colcode = QuoteSqlIdentifier(rcol.Rule_Column_Name) + coltype + " PATH '" + EscapeSqlLiteral(xmlpath) + "'" + " ,";
                colcode = colcode.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                // A newline is added before each definition, so each column sits on its own line
                // and the text ends with the last column's comma.
                columncode = columncode + Environment.NewLine + colcode;
            }
            // Only commas are trimmed, so the leading newline stays and the final column's
            // trailing comma is removed.
            columncode = columncode.Trim(new char[] { ',' });

            // The inner select keeps, for each obj_ref, only the row with its highest revision
            // from T_METADATA_OBJ. xmltable then turns each row's XML into rows using the base
            // path and the column definitions.
            string query = "select ds.*,dr.TS_ID,dr.OBJ_NAME,dr.REVISION from (select * from T_METADATA_OBJ WHERE (obj_ref,revision) IN ( SELECT obj_ref, MAX(revision) FROM t_metadata_obj GROUP BY obj_ref)) as dr, \r\n       xmltable(\r\n        '{BASEXMLPATH}'\r\n        passing {MAIN_COLUMN_NAME}\r\n        columns\r\n           {SELECT_COLUMNS}\r\n      ) \r\n      as Ds \r\n      {CONDITION}";
            query = query.Replace("{BASEXMLPATH}", EscapeSqlLiteral(basexmlpath));
            query = query.Replace("{SELECT_COLUMNS}", columncode);
            // The condition filters on the rule's BI tool and object type, each escaped as a
            // string literal.
            query = query.Replace("{CONDITION}", " where dr.RULE_BI_TOOL ='" + EscapeSqlLiteral(Rule_Item.Rule_bitool) + "' and dr.OBJ_TYPE='" + EscapeSqlLiteral(Rule_Item.Rule_OBJ_TYPE) + "'");
            query = query.Replace("{MAIN_COLUMN_NAME}", " content ");

            // The query is stored on the rule before the window lookup, so it is kept even when no
            // hosting RadWindow is found.
            Rule_Item.Rule_Query = query;

            //now close the window
            RadWindow rw;
            try
            {
                // ParentOfType searches the visual ancestors. When the control is not hosted in a
                // RadWindow, no event is raised and nothing is closed.
                rw = this.ParentOfType<RadWindow>();
                if (rw != null)
                {

                    // Listeners receive Rule_Item both as the sender and in the event data, and
                    // the window is closed after that.
                    EventsHandler.RaiseOnViewQuerySave(Rule_Item, new CommonEventArgs { Data = Rule_Item });
                    rw.Owner = Application.Current.MainWindow;
                    rw.Close();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }
        /// <summary>
        /// Raises the same save event as Save_Click but does not rebuild the query, so listeners
        /// receive Rule_Item with whatever Rule_Query it already held.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RadWindow rw;
                rw = this.ParentOfType<RadWindow>();
                if (rw != null)
                {

                    EventsHandler.RaiseOnViewQuerySave(Rule_Item, new CommonEventArgs { Data = Rule_Item });
                    rw.Owner = Application.Current.MainWindow;
                    rw.Close();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

    }
}
