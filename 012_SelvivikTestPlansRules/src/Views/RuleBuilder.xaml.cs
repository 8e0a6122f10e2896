/*
 * Lets a user build a rule's column list by dragging nodes from an XML tree onto a column area.
 * Setting xmlDocument rebuilds the tree view, and each tree item carries its ViewerNode in Tag,
 * which the drag handlers read back. A drag-over handler checks the dragged item and sets the view
 * model's canDrag flag and the drag visual; the drop handler then turns each accepted attribute or
 * element into a RuleColumn with a unique name. After each added column, the base XML path is
 * recomputed first and every column's relative path second, so the relative paths are measured
 * against the updated base. hasDropped is reset on drag-over and set on drop, so one drop is
 * handled per drag-over sequence.
 */
using System;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using Selvivik.TestPlans.Rules.ViewModel;
using Selvivik.Entities;
using Telerik.Windows.DragDrop;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeView;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using System.IO;



namespace Selvivik.TestPlans.Rules.Views
{
    /// <summary>
    /// Interaction logic for RuleBuilder.xaml
    /// </summary>
    public partial class RuleBuilder : UserControl
    {
        /// <summary>
        /// Cleared by each drag-over handler and set by each drop handler, so a drop that arrives
        /// without a new drag-over in between is ignored.
        /// </summary>
        private bool _hasDropped;
        /// <summary>
        /// Backing store for xmlDocument; assign through the property so the tree view is rebuilt.
        /// </summary>
        private XmlDocument _xmldocument;

        /// <summary>
        /// Builds a bare view model stamped with the current time; this path registers no drag
        /// handlers and builds no tree.
        /// </summary>
        public RuleBuilder()
        {
            InitializeComponent();
            RuleBuilderViewModel viewModel = new RuleBuilderViewModel();
            viewModel.CurrentDate = DateTime.Now;
            DataContext = viewModel;
        }

        /// <summary>
        /// Wires the column drop area to the drag handlers and loads the step's rule XML into the
        /// tree.
        /// </summary>
        public RuleBuilder(ProgressBarItem currentstep)
        {
            InitializeComponent();
            // The trailing true registers the handlers for events already marked handled, so they
            // still run when an inner element has handled the drag.
            DragDropManager.AddDragOverHandler(RuleColumns, OnDragOver_RuleColumns, true);
            DragDropManager.AddDropHandler(RuleColumns, OnDrop_RuleColumns, true);
            RuleBuilderViewModel viewModel = new RuleBuilderViewModel(currentstep);
            // The property setter builds the tree at once, so this needs a non-null document with
            // a root element; an `as` cast that yields null makes the rebuild throw on
            // DocumentElement.
            xmlDocument = currentstep.Parameters.GetParameterValue(ConstantNames.RuleXMLDocument) as XmlDocument;
            DataContext = viewModel;
        }

        public bool hasDropped
        {
            get { return _hasDropped; }
            set { _hasDropped = value; }
        }

        #region Basepath_drop Event

        /// <summary>
        /// Determines whether the specified item is dragpossible
        /// 
        /// </summary>
        /// <param name="item">The item</param>
        /// <returns>The bool</returns>
        private bool IsDragPossible_text_basepath(object item)
        {
            // The result is true whether or not Rule_bitool is set; when it is set, the item is
            // cast to RadTreeViewItem and its Tag to ViewerNode, and a wrong type throws into the
            // caller's catch.
            bool retFlag = true;
            if (((RuleBuilderViewModel)this.DataContext).Rule_Item.Rule_bitool != null)
            {
                RadTreeViewItem sourceItemContainer = (RadTreeViewItem)item;
                ViewerNode _srcNode = (ViewerNode)sourceItemContainer.Tag;
                retFlag = true;
            }
            return retFlag;
        }

        /// <summary>
        /// Called when [drag over text_basepath]
        /// 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>
        private void OnDragOver_text_basepath(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // A fresh drag-over re-arms the drop handler for the next drop.
            hasDropped = false;
            TreeViewDragDropOptions options = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            // Payloads that did not come from a tree view drag carry no options; they are marked
            // Move and handled without further checks.
            if (options == null)
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
                return;
            }

            // Because canDrag lives on the view model, a false result stops this block from
            // running on later drag-overs; nothing in this control sets it back to true.
            if (options.DraggedItems != null && options.DraggedItems.Count() > 0 && ((RuleBuilderViewModel)this.DataContext).canDrag)
            {
                try
                {
                    //Source drag object validation
                    if (options.DraggedItems.FirstOrDefault() is RadTreeViewItem)
                    {
                        ((RuleBuilderViewModel)this.DataContext).canDrag = IsDragPossible_text_basepath(options.DraggedItems.FirstOrDefault());
                    }

                    // Only a valid drop gets Move; otherwise the visual shows None so the user
                    // sees the target refuse the item.
                    if (((RuleBuilderViewModel)this.DataContext).canDrag)
                    {
                        (options.DragVisual as TreeViewDragVisual).IsDropPossible = ((RuleBuilderViewModel)this.DataContext).canDrag;
                        options.DropAction = DropAction.Move;
                        options.UpdateDragVisual();
                    }
                    else
                    {
                        options.DropAction = DropAction.None;
                        options.UpdateDragVisual();
                    }

                    // A rejected item raises an alert and a log entry and returns before e.Handled
                    // is set.
                    if (!((RuleBuilderViewModel)this.DataContext).canDrag)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048"),
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        return;
                    }
                }
                catch (Exception)
                {
                    // Any failure during validation, such as a failed cast, turns into a refused
                    // drop rather than an exception.
                    options.DropAction = DropAction.None;
                    options.UpdateDragVisual();
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Called when [drop text_basepath]
        /// 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>
        private void OnDrop_text_basepath(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Drop events can arrive more than once for one drag; only the first after a drag-over
            // does work.
            if (!hasDropped)
            {
                hasDropped = true;
                TreeViewDragDropOptions options = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
                if (options == null)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }

                // Each dragged tree item overwrites the base path in turn, so with several items
                // the last one wins.
                if (DataContext != null && options.DraggedItems != null && options.DraggedItems.Count() > 0)
                {
                    try
                    {
                        foreach (object o in options.DraggedItems.AsEnumerable())
                        {
                            if (o is RadTreeViewItem)
                            {
                                RadTreeViewItem item = (RadTreeViewItem)o;
                                ViewerNode content = (ViewerNode)item.Tag;

                                RuleBuilderViewModel response = ((RuleBuilderViewModel)this.DataContext);
                                {
                                    // The base path becomes the folder-style path of the node's
                                    // parent, e.g. "/Orders/Order" for an attribute of Order.
                                    response.Rule_Item.Rule_XMLBasePath = content.Parent_Path;
                                }

                            }
                        }
                    }
                    catch (Exception)
                    {
                        options.DropAction = DropAction.None;
                        options.UpdateDragVisual();
                    }
                }
                e.Handled = true;
            }
        }

        #endregion

        #region RuleColumns_drop Event

        /// <summary>
        /// Determines whether the specified item is dragpossible
        /// 
        /// </summary>
        /// <param name="item">The item</param>
        /// <returns>The bool</returns>
        private bool IsDragPossible_RuleColumns(object item)
        {
            bool retFlag = true;
            // With no Rule_bitool every item is accepted; otherwise only attributes and element
            // nodes pass, so text and other node kinds are refused.
            if (((RuleBuilderViewModel)this.DataContext).Rule_Item.Rule_bitool != null)
            {
                RadTreeViewItem sourceItemContainer = (RadTreeViewItem)item;
                ViewerNode _srcNode = (ViewerNode)sourceItemContainer.Tag;
                if (_srcNode.NodeType == NodeType.Attribute || _srcNode.NodeType == NodeType.Node)
                {
                    retFlag = true;
                }
                else
                {
                    retFlag = false;
                }
            }
            return retFlag;
        }

        /// <summary>
        /// Called when [drag over rule_ columns]
        /// 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>
        private void OnDragOver_RuleColumns(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Same flow as the base-path drag-over, but validated with IsDragPossible_RuleColumns
            // so only attributes and element nodes pass.
            hasDropped = false;
            TreeViewDragDropOptions options = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null)
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
                return;
            }

            // As in the other handler, a false canDrag stays on the view model and skips this
            // whole block on later drag-overs.
            if (options.DraggedItems != null && options.DraggedItems.Count() > 0 && ((RuleBuilderViewModel)this.DataContext).canDrag)
            {
                try
                {
                    //Source drag object validation
                    if (options.DraggedItems.FirstOrDefault() is RadTreeViewItem)
                    {
                        ((RuleBuilderViewModel)this.DataContext).canDrag = IsDragPossible_RuleColumns(options.DraggedItems.FirstOrDefault());
                    }

                    if (((RuleBuilderViewModel)this.DataContext).canDrag)
                    {
                        (options.DragVisual as TreeViewDragVisual).IsDropPossible = ((RuleBuilderViewModel)this.DataContext).canDrag;
                        options.DropAction = DropAction.Move;
                        options.UpdateDragVisual();
                    }
                    else
                    {
                        options.DropAction = DropAction.None;
                        options.UpdateDragVisual();
                    }

                    // The alert is shown during drag-over itself, so a refused item warns the user
                    // before any drop happens.
                    if (!((RuleBuilderViewModel)this.DataContext).canDrag)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048"),
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        return;
                    }
                }
                catch (Exception)
                {
                    options.DropAction = DropAction.None;
                    options.UpdateDragVisual();
                }
            }


            e.Handled = true;
        }

        /// <summary>
        /// Called when [drop rule_ columns]
        /// 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>
        private void OnDrop_RuleColumns(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Runs once per drag-over sequence; the flag is set before any work so a repeated drop
            // event is ignored even if this one throws.
            if (!hasDropped)
            {
                hasDropped = true;
                TreeViewDragDropOptions options = Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
                if (options == null)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }

                if (DataContext != null && options.DraggedItems != null && options.DraggedItems.Count() > 0)
                {
                    try
                    {
                        foreach (object o in options.DraggedItems.AsEnumerable())
                        {
                            if (o is RadTreeViewItem)
                            {
                                RadTreeViewItem item = (RadTreeViewItem)o;
                                ViewerNode content = (ViewerNode)item.Tag;

                                RuleBuilderViewModel response = ((RuleBuilderViewModel)this.DataContext);
                                // The last non-empty segment of the parent path gives the
                                // column-name prefix, e.g. "/Orders/Order" gives "Order"; a path
                                // with no segments leaves it empty.
                                string[] _lastLocalName = content.Parent_Path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                string _localpath = string.Empty;
                                if (_lastLocalName.Count() > 0)
                                    _localpath = _lastLocalName.LastOrDefault();
                                // The first column, or any drop while no base path is set, makes
                                // this node's parent path the base.
                                if (string.IsNullOrEmpty(response.Rule_Item.Rule_XMLBasePath) || response.Rule_Item.Rule_Columns.Count == 0)
                                {
                                    response.Rule_Item.Rule_XMLBasePath = content.Parent_Path;
                                }
                                // Path.GetDirectoryName below returns backslash paths and null
                                // once past the root; AllowDragObject turns backslashes back into
                                // slashes and refuses null.
                                string _basepath = response.Rule_Item.Rule_XMLBasePath;
                                // An attribute is accepted if it lies at or under the base path or
                                // up to three levels above it, e.g. base "/A/B/C/D" also admits
                                // anything under "/A".
                                if (content.NodeType == NodeType.Attribute)
                                {
                                    if (AllowDragObject(content, _basepath) ||
                                        AllowDragObject(content, Path.GetDirectoryName(_basepath)) ||
                                        AllowDragObject(content, Path.GetDirectoryName(Path.GetDirectoryName(_basepath))) ||
                                        AllowDragObject(content, Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(_basepath)))))
                                    {
                                        string _relpath = string.Empty;

                                        // For an attribute "Id" whose parent path is
                                        // "/Orders/Order" this gives "Order_Id".
                                        string col_name = _localpath + "_" + content.LocalName;
                                        // On a clash, the name gets a numeric suffix that starts at
                                        // the count of columns with exactly this name and skips
                                        // suffixes already in use. If one "Order_Id" already
                                        // exists, the new column becomes "Order_Id_1".
                                        if (response.Rule_Item.Rule_Columns.Where(r => r.Rule_Column_Name == col_name).FirstOrDefault() != null)
                                        {
                                            int n = response.Rule_Item.Rule_Columns.Where(r => r.Rule_Column_Name == col_name).Count();
                                            while (response.Rule_Item.Rule_Columns.Any(r => r.Rule_Column_Name == col_name + "_" + n.ToString())) n++;
                                            col_name = col_name + "_" + n.ToString();
                                        }
                                        // The "@" prefix is XPath attribute syntax, so this column
                                        // selects the attribute rather than a child element; the
                                        // relative path starts empty and the refresh below sets
                                        // it.
                                        RuleColumn _newcol = new RuleColumn(content.LocalName, col_name, "", "@" + content.LocalName, content.Parent_Path, _relpath);
                                        response.Rule_Item.Rule_Columns.Add(_newcol);
                                        // The base path is recomputed before the relative paths
                                        // because the relative paths are measured from it.
                                        RefreshRulebaseXMLPath((RuleBuilderViewModel)this.DataContext);
                                        RefreshRuleColumnsRelativePath((RuleBuilderViewModel)this.DataContext);
                                        string _JSON = response.Rule_Item.Rule_Columns_JSON;
                                        // Skips the alert at the end of the loop body; the alert
                                        // only runs when neither node-type branch accepted the
                                        // item.
                                        continue;
                                    }
                                }

                                if (content.NodeType == NodeType.Node)
                                {
                                    // Element nodes use the same range check as attributes: the
                                    // base path and up to three levels above it.
                                    if (AllowDragObject(content, _basepath) ||
                                        AllowDragObject(content, Path.GetDirectoryName(_basepath)) ||
                                        AllowDragObject(content, Path.GetDirectoryName(Path.GetDirectoryName(_basepath))) ||
                                        AllowDragObject(content, Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(_basepath)))))
                                    {
                                        string[] _lastNodeName = content.Parent_Path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                        string _localPath = string.Empty;
                                        if (_lastNodeName.Count() > 0)
                                            _localPath = _lastNodeName.LastOrDefault();

                                        string _relativepath = string.Empty;
                                        // Only a parent path longer than the base gets a starting
                                        // relative path; the refresh below then assigns
                                        // Relative_Path for every column.
                                        if (content.Parent_Path.Length > response.Rule_Item.Rule_XMLBasePath.Length)
                                        {
                                            // Strips the base's own parent from the front, e.g.
                                            // base "/Orders/Order" and parent
                                            // "/Orders/Order/Lines" give "/Order/Lines".
                                            _relativepath = content.Parent_Path.Replace(Path.GetDirectoryName(response.Rule_Item.Rule_XMLBasePath).Replace('\\', '/'), "");
                                        }
                                        string col_name = _localPath + "_" + content.LocalName;
                                        if (response.Rule_Item.Rule_Columns.Where(r => r.Rule_Column_Name == col_name).FirstOrDefault() != null)
                                        {
                                            int n = response.Rule_Item.Rule_Columns.Where(r => r.Rule_Column_Name == col_name).Count();
                                            while (response.Rule_Item.Rule_Columns.Any(r => r.Rule_Column_Name == col_name + "_" + n.ToString())) n++;
                                            col_name = col_name + "_" + n.ToString();
                                        }
                                        // Unlike the attribute case, the selector is the bare
                                        // element name.
                                        RuleColumn _newcol = new RuleColumn(content.LocalName, col_name, "", content.LocalName, content.Parent_Path, _relativepath);
                                        response.Rule_Item.Rule_Columns.Add(_newcol);
                                        RefreshRulebaseXMLPath((RuleBuilderViewModel)this.DataContext);
                                        RefreshRuleColumnsRelativePath((RuleBuilderViewModel)this.DataContext);
                                        string _JSON = response.Rule_Item.Rule_Columns_JSON;
                                        continue;
                                    }
                                }
                                // Reached for any item that is neither an accepted attribute nor
                                // an accepted element; the loop then goes on to the next dragged
                                // item.
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048"),
                                    Header = "Alert",
                                    Owner = System.Windows.Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                            }
                        }
                    }
                    catch (Exception)
                    {
                        options.DropAction = DropAction.None;
                        options.UpdateDragVisual();
                    }
                }
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// Refreshes the RuleColumnsRelativePath using the specified view model
        /// 
        /// </summary>
        /// <param name="viewModel">The viewModel</param>
        private void RefreshRuleColumnsRelativePath(RuleBuilderViewModel viewModel)
        {
            // Writes each column's Relative_Path as a relative route from the base path to the
            // column's parent path, built from shared leading segments, "../" steps and the
            // remaining segments.
            string _relpath = string.Empty;
            foreach (RuleColumn c in viewModel.Rule_Item.Rule_Columns)
            {
                // Reset per column so no text from the previous column carries over.
                _relpath = string.Empty;
                // A parent path equal to the base path counts as the base itself and
                // gets "/".
                if (c.Parent_Path == viewModel.Rule_Item.Rule_XMLBasePath)
                {
                    _relpath = "/";
                }
                else
                {
                    // Both paths are split on "/" with empty parts dropped, so a leading or
                    // doubled slash does not shift the segment indexes.
                    string[] _pathItems = c.Parent_Path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] _basepathItems = viewModel.Rule_Item.Rule_XMLBasePath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    bool itemFound = false;
                    int indx = 0;
                    // This branch handles a parent path no longer than the base; each loop runs
                    // only over the shorter array so indexing stays in range.
                    if (_basepathItems.Length >= _pathItems.Length)
                    {
                        int _continueIdx = 0;
                        for (int i = 0; i < _pathItems.Length; i++)
                        {
                            // Each matching leading segment appends a backslash marker; these sit
                            // only at the front and the final Trim removes them all.
                            if (_pathItems[i] == _basepathItems[i])
                            {
                                itemFound = true;
                                _relpath += "\\";
                                _continueIdx = i;
                            }
                            else
                            {
                                itemFound = false;
                                indx = i;
                                break;
                            }
                        }
                        // Full match: climb with one "../" per base segment past the shared ones,
                        // e.g. base "/A/B/C" and parent "/A/B" give "../".
                        if (itemFound)
                        {
                            for (int i = _continueIdx + 1; i < _basepathItems.Length; i++)
                            {
                                _relpath += "../";
                            }
                        }
                        else
                        {
                            // Mismatch after shared segments: climb out of the base, then descend
                            // the parent's remaining segments, e.g. base "/A/B/C" and parent
                            // "/A/X" give "../../X/".
                            for (int i = _continueIdx + 1; i < _basepathItems.Length; i++)
                            {
                                _relpath += "../";
                            }
                            for (int k = indx; k < _pathItems.Length; k++)
                            {
                                _relpath = _relpath + _pathItems[k] + "/";
                            }
                        }
                    }
                    else
                    {
                        // This branch handles a parent path deeper than the base.
                        int _continueIdx = 0;
                        for (int i = 0; i < _basepathItems.Length; i++)
                        {
                            if (_basepathItems[i] == _pathItems[i])
                            {
                                itemFound = true;
                                _relpath += "\\";
                                _continueIdx = i;
                            }
                            else
                            {
                                itemFound = false;
                                indx = i;
                                break;
                            }
                        }
                        if (itemFound)
                        {
                            // Full match: descend the extra segments, e.g. base "/A" and parent
                            // "/A/B/C" give "B/C/".
                            for (int i = _continueIdx + 1; i < _pathItems.Length; i++)
                            {
                                _relpath = _relpath + _pathItems[i] + "/";
                            }
                        }
                        else
                        {
                            // Mismatch: climb out of the base, then descend the parent's segments
                            // from the first difference.
                            for (int i = _continueIdx + 1; i < _basepathItems.Length; i++)
                            {
                                _relpath += "../";
                            }
                            for (int k = indx; k < _pathItems.Length; k++)
                            {
                                _relpath = _relpath + _pathItems[k] + "/";
                            }
                        }
                    }
                }
                // Trim strips the leading backslash markers, so a fully shared path with no extra
                // steps ends as an empty string.
                c.Relative_Path = _relpath.Trim('\\');
            }
        }

        /// <summary>
        /// Refreshes the rulebaseXMLPath using the specified view model
        /// 
        /// </summary>
        /// <param name="viewModel">The viewModel</param>
        private void RefreshRulebaseXMLPath(RuleBuilderViewModel viewModel)
        {
            // Moves the base path to a deeper column path by comparing segment counts of
            // neighbouring columns in list order; an empty column list leaves the base unchanged.
            int j = 0;
            for (int i = 0, n = viewModel.Rule_Item.Rule_Columns.Count; i < n; i++)
            {
                string[] _pathItems = viewModel.Rule_Item.Rule_Columns[i].Parent_Path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                j = i + 1;
                // Each column is compared with the next one, and a deeper next column becomes the
                // base; e.g. columns "/A" then "/A/B" set the base to "/A/B".
                if (j < n)
                {
                    string[] _nextpathItems = viewModel.Rule_Item.Rule_Columns[j].Parent_Path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    // The comparison is between neighbours, not against the current base, so a
                    // later pair can set a base shallower than one set earlier.
                    if (_nextpathItems.Length > _pathItems.Length)
                    {
                        viewModel.Rule_Item.Rule_XMLBasePath = viewModel.Rule_Item.Rule_Columns[j].Parent_Path;
                    }
                }
                else
                {
                    // The last column is compared with the current base and replaces it only if it
                    // has more segments.
                    string[] _basepathItems = viewModel.Rule_Item.Rule_XMLBasePath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    if (_pathItems.Length > _basepathItems.Length)
                    {
                        viewModel.Rule_Item.Rule_XMLBasePath = viewModel.Rule_Item.Rule_Columns[i].Parent_Path;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the specified _selectednode is allowdragobject
        /// 
        /// </summary>
        /// <param name="_selectedNode">The _selectedNode</param>
        /// <param name="basexml">The basexml</param>
        /// <returns>The bool</returns>
        private static bool AllowDragObject(ViewerNode _selectedNode, string basexml)
        {
            // A null base comes from Path.GetDirectoryName climbing past the root, and is never a
            // match.
            if (basexml == null)
                return false;
            // Path.GetDirectoryName returns backslash paths, while Parent_Path uses slashes.
            basexml = basexml.Replace('\\', '/');
            // Accepts a node whose parent path equals the base or lies under it, or whose first,
            // second, third or fourth ancestor has exactly the base as its parent path. The
            // appended "/" keeps "/Orders/OrderX" from matching base "/Orders/Order".
            if (!(_selectedNode.Parent_Path.StartsWith(basexml + "/") || (_selectedNode.Parent_Path == basexml) ||
                (_selectedNode._parent != null && _selectedNode._parent.Parent_Path == basexml) ||
                 (_selectedNode._parent != null && _selectedNode._parent._parent != null && _selectedNode._parent._parent.Parent_Path == basexml) ||
                 (_selectedNode._parent != null && _selectedNode._parent._parent != null && _selectedNode._parent._parent._parent != null && _selectedNode._parent._parent._parent.Parent_Path == basexml) ||
                 (_selectedNode._parent != null && _selectedNode._parent._parent != null && _selectedNode._parent._parent._parent != null && _selectedNode._parent._parent._parent._parent != null && _selectedNode._parent._parent._parent._parent.Parent_Path == basexml)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Setting this rebuilds the whole tree from the document's root element; getting it
        /// returns the stored document unchanged.
        /// </summary>
        public XmlDocument xmlDocument
        {
            get
            {
                return _xmldocument;
            }
            set
            {
                // The field is stored before the rebuild because BuildTreeView reads the document
                // back through this property.
                _xmldocument = value;
                BuildTreeView();
            }
        }
        private void BuildTreeView()
        {
            // Clearing first means a new document replaces the tree instead of adding a second
            // root.
            xTree1.Items.Clear();
            // The root wrapper has no parent, so the ancestor checks in AllowDragObject stop at
            // it.
            ViewerNode root = new ViewerNode(xmlDocument.DocumentElement, null);
            BuildTreeView(xTree1, root, null);
            ((RadTreeViewItem)xTree1.Items[0]).IsExpanded = true;

        }

        private void BuildTreeView(RadTreeView trv, ViewerNode vNode, RadTreeViewItem parentNode)
        {
            // Text nodes get no tree item, so they can never be dragged.
            if (vNode.NodeType == NodeType.Text)
            {
                return;
            }
            RadTreeViewItem item = null;
            if (vNode.NodeType == NodeType.Attribute)
            {
                // Only attributes of the Column kind are shown, in brown; other attributes and
                // their subtrees are left out.
                if (vNode.AttributeType == AttributeType.Column)
                {
                    item = new RadTreeViewItem();
                    item.Header = vNode.ToString();
                    item.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Brown);
                    item.ToolTip = vNode.ToDetailsString();
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (vNode.NodeType == NodeType.Node)
                {
                    item = new RadTreeViewItem();
                    item.Header = vNode.ToString();
                    item.ToolTip = vNode.ToDetailsString();
                }
            }

            // The drag handlers read this Tag back as a ViewerNode to get paths, names and node
            // types.
            item.Tag = vNode;

            // Attributes are added before child elements, so they list first under their element.
            for (int i = 0; i < vNode.Attributes.Count; i++)
            {
                BuildTreeView(trv, vNode.Attributes[i], item);
            }
            for (int i = 0; i < vNode.ChildNodes.Count; i++)
            {
                BuildTreeView(trv, vNode.ChildNodes[i], item);
            }
            // Each item is attached only after its whole subtree is built; the root item goes
            // straight into the tree view.
            if (parentNode == null)
            {
                trv.Items.Add(item);
            }
            else
            {
                parentNode.Items.Add(item);
            }
        }

        /// <summary>
        /// Recomputes only the columns' relative paths against the current base path; the base path
        /// itself is not recomputed here.
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            RuleBuilderViewModel viewModel = (RuleBuilderViewModel)this.DataContext;
            RefreshRuleColumnsRelativePath(viewModel);
        }
    }
}
