/*
 * Code-behind for a WPF run view that connects Telerik drag-and-drop, tree context menus, tree
 * selection, load-on-demand and a breadcrumb bar to a RunViewmodel held in DataContext. Dragged
 * BIModel or DBModel items pass a mapping check in OnDragOver and IsDragPossible. OnDrop then
 * clones them, and AddDataToControl raises each one as a search event carrying the current test
 * plan's name. Context-menu clicks navigate, refresh, remove or edit connections and save
 * favourites through DBManager. Load-on-demand fetches children and spreads session and cookie
 * fields up and down the BIModel parent chain. Many handlers cast DataContext to RunViewmodel, so
 * it must be set, for example by InitializeViewSource, before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;

using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.PowerBIRTP.ViewModel;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using DragDropManager = Telerik.Windows.DragDrop.DragDropManager;
using DragDropEffects = System.Windows.DragDropEffects;
using Control = System.Windows.Controls.Control;

namespace Selvivik.TestPlans.PowerBIRTP.Views
{
    /// <summary>
    /// Interaction logic for RunView.xaml
    /// </summary>
   
    public partial class RunView : UserControl, IView
    {
        /// <summary>
        /// OnDragOver resets this to false and OnDrop sets it to true when it starts. Once the drop
        /// event has reached one of the two grids registered in the constructor, further OnDrop
        /// calls do nothing until the next drag-over.
        /// </summary>
        private bool _hasDropped;
        /// <summary>
        /// Breadcrumb links. Build_BreadCrumb replaces most of these with new instances on each
        /// rebuild. Hyper_All_Workspace is recreated only when an AllReports node is shown, and its
        /// outer text block is then reused as the first crumb by every other case.
        /// </summary>
        private Hyperlink Hyper_All_Workspace = new Hyperlink();
        private Hyperlink Hyper_Workspace = new Hyperlink();
        private Hyperlink Hyper_Report = new Hyperlink();
        private Hyperlink Hyper_Page = new Hyperlink();
        /// <summary>
        /// Inner text blocks that carry the label shown inside each Hyperlink.
        /// </summary>
        private TextBlock Inline_Textblock_All_Workspace = new TextBlock();
        private TextBlock Inline_Textblock_Workspace = new TextBlock();
        private TextBlock Inline_Textblock_Report = new TextBlock();
        private TextBlock Inline_Textblock_Page = new TextBlock();
        private TextBlock Inline_Textblock_Visual = new TextBlock();
        /// <summary>
        /// Outer text blocks added to the Breadcrumb panel; each holds either a Hyperlink for an
        /// ancestor level or plain text for the selected level. Outline_Textblock_Report,
        /// Outline_Textblock_Page and Outline_Textblock_Visual are reused without being recreated
        /// when they hold the selected level.
        /// </summary>
        private TextBlock Outline_Textblock_All_Workspace = new TextBlock();
        private TextBlock Outline_Textblock_Workspace = new TextBlock();
        private TextBlock Outline_Textblock_Report = new TextBlock();
        private TextBlock Outline_Textblock_Page = new TextBlock();
        private TextBlock Outline_Textblock_Visual = new TextBlock();
        /// <summary>
        /// Separators shown as "&gt;" between crumbs. Separator0 is rebuilt on every call to
        /// Build_BreadCrumb, while the other three are restyled and added again. Clearing the panel
        /// first detaches them, which matters because a WPF element can belong to only one parent
        /// panel.
        /// </summary>
        private TextBlock Separator = new TextBlock();
        private TextBlock Separator1 = new TextBlock();
        private TextBlock Separator2 = new TextBlock();
        private TextBlock Separator0 = new TextBlock();  

        /// <summary>
        /// Registers drag-over and drop handlers on both mapping grids and only a drag-over handler
        /// on the connection tree. The final true argument makes the Telerik manager call the
        /// handlers even when an element on the event route has already marked the event handled.
        /// </summary>
        public RunView()
        {
            InitializeComponent();
            DragDropManager.AddDragOverHandler(Mapping_Drop_Grid, OnDragOver, true);
            DragDropManager.AddDropHandler(Mapping_Drop_Grid, OnDrop, true);
            DragDropManager.AddDragOverHandler(mappingGrid, OnDragOver, true);
            DragDropManager.AddDropHandler(mappingGrid, OnDrop, true);
            // OnDragOverTree refuses every tree-item drag over the connection tree, so tree items
            // cannot be dropped onto it.
            DragDropManager.AddDragOverHandler(xTreeView_Connection, OnDragOverTree, true);
        }
        /// <summary>
        /// Public wrapper over _hasDropped; OnDragOver and OnDrop both go through it.
        /// </summary>
        public bool hasDropped
        {
            get { return _hasDropped; }
            set { _hasDropped = value; }
        }
        /// <summary>
        /// Runs the same steps as OnDragOverTree. A payload that is not a Telerik tree drag gets
        /// the Copy effect. A tree drag gets DropAction None and a refreshed drag visual, so the
        /// cursor shows that the item cannot be dropped.
        /// </summary>
        void OnDragOverTreeDB(object sender, DragEventArgs e)
        {
            TreeViewDragDropOptions ct = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as Telerik.Windows.Controls.TreeView.TreeViewDragDropOptions;
            if (ct == null)
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
                return;
            }
            ct.DropAction = DropAction.None;
            ct.UpdateDragVisual();
            e.Handled = true;
        }
        /// <summary>
        /// Handler for drags over xTreeView_Connection. Payloads from other sources are marked Copy
        /// and handled; tree-item drags are set to DropAction None.
        /// </summary>
        void OnDragOverTree(object sender, DragEventArgs e)
        {
            TreeViewDragDropOptions ct = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as Telerik.Windows.Controls.TreeView.TreeViewDragDropOptions;
            if (ct == null)
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
                return;
            }
            ct.DropAction = DropAction.None;
            ct.UpdateDragVisual();
            e.Handled = true;

        }
        /// <summary>
        /// Decides, while a drag moves over a mapping grid, whether the dragged tree items may be
        /// dropped. Only the first dragged item is checked, and only when it is a BIModel; the
        /// result from IsDragPossible is written into runViewmodel.canDrag. The block runs only
        /// while canDrag is true, so a false result keeps it skipped on later drag-overs for as
        /// long as canDrag stays false. For that reason the alert below appears once for a refusal
        /// rather than on every mouse move.
        /// </summary>
        void OnDragOver(object sender, DragEventArgs e)
        {
            // Clearing the flag here re-arms OnDrop for the drop that follows this drag-over.
            hasDropped = false;
            TreeViewDragDropOptions context = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as Telerik.Windows.Controls.TreeView.TreeViewDragDropOptions;
            // Drags that do not come from a Telerik tree view get the Copy effect and no further
            // checks.
            if (context == null)
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
                return;
            }
            // The cast throws for any DataContext that is not a RunViewmodel, and this line is
            // outside the try below.
            RunViewmodel runViewmodel = (RunViewmodel)DataContext;
           
            if (context.DraggedItems != null && context.DraggedItems.Count() > 0&& runViewmodel.canDrag)
            {
                try
                {
                   
                    // The first dragged item decides for the whole group, whereas OnDrop checks
                    // each item separately.
                    object model=context.DraggedItems.FirstOrDefault();
                    if (model is BIModel)
                    {
                        runViewmodel.canDrag=IsDragPossible(model);
                    
                    }
                    // IsDropPossible and DropAction.Move on the Telerik drag visual show the drop
                    // as allowed; the else branch shows it as refused.
                    if (runViewmodel.canDrag)
                    {
                        (context.DragVisual as Telerik.Windows.Controls.TreeView.TreeViewDragVisual).IsDropPossible = runViewmodel.canDrag;
                        context.DropAction = DropAction.Move;
                        context.UpdateDragVisual();
                    }
                    else
                    {
                        context.DropAction = DropAction.None;
                        context.UpdateDragVisual();
                    }
                   
                    if (!runViewmodel.canDrag)
                    {
                        // The message text comes from the shared error-code collection and is both
                        // shown and logged at Error level. The return skips setting e.Handled.
                        RadWindow.Alert(new DialogParameters {
                            Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text=GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString() },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV048").ToString());
                        return;
                    }
                }
                catch (Exception ex)
                {
                   
                    // Any exception during the check is treated as a refused drop.
                    context.DropAction = DropAction.None;
                    context.UpdateDragVisual();
                    
                }
            }
            // Reached for accepted drags, for drags without items, and whenever canDrag was
            // already false.
            e.Handled = true;


        }
        /// <summary>
        /// Returns false only when the view model holds a BIModel whose Id is non-zero and the
        /// dragged item's Mapping differs from TargetConnection.Mapping; otherwise it returns true.
        /// For example, Id 7 with TargetConnection.Mapping M1 and item Mapping M2 gives false,
        /// matching mappings give true, and Id 0 gives true whatever the mappings are. With no
        /// BIModel set, the item is not examined. Callers pass only items already tested as
        /// BIModel, because the cast below throws for other types.
        /// </summary>
        private bool IsDragPossible(object item)
        {
            bool pos = true;
            var runViewmodel = (RunViewmodel)DataContext;
            if (runViewmodel.BIModel != null)
            {
                var dragableitem = (BIModel)item;
                if(runViewmodel.BIModel.Id!=0
                    &&(runViewmodel.TargetConnection.Mapping!=dragableitem.Mapping))
                {
                    pos = false;
                }
                else
                {
                    pos = true;
                }
            }
            return pos;
        }
           
        /// <summary>
        /// Handles a drop on either mapping grid, and the hasDropped guard lets only the first call
        /// after a drag-over act. Every dragged item is examined. A BIModel that passes
        /// IsDragPossible and any DBModel are cloned and sent through AddDataToControl, one event
        /// per item. BIModels that fail the check and TestPlan items raise nothing.
        /// </summary>
        void OnDrop(object sender, DragEventArgs e)
        {
            if (!hasDropped)
            {
                hasDropped = true;
                TreeViewDragDropOptions context = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as Telerik.Windows.Controls.TreeView.TreeViewDragDropOptions;
                // A drop that is not a Telerik tree drag only gets the Move effect. hasDropped
                // stays true, so further OnDrop calls before the next drag-over return at once.
                if (context == null)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }

                // A null DataContext skips the items; any other type that is not a RunViewmodel
                // makes the cast throw outside the try.
                RunViewmodel runViewmodel = (RunViewmodel)DataContext;
                if (runViewmodel != null && context.DraggedItems != null && context.DraggedItems.Count() > 0)
                {
                    try
                    {
                        foreach (var item in context.DraggedItems.AsEnumerable())
                        {
                            if (item is TestPlan)
                            {
                                TestPlan testplan = (TestPlan)item;
                            }
                            else if (item is BIModel && IsDragPossible(item))
                            {

                                // The event carries the result of Clone(true) rather than the tree
                                // node's own BIModel instance.
                                BIModel biModel = (BIModel)((BIModel)item).Clone(true);
                                AddDataToControl(biModel);

                            }
                            else if (item is DBModel)
                            {
                                // DBModel items skip the mapping check and use the parameterless
                                // Clone.
                                DBModel biModel = ((DBModel)item).Clone();
                                AddDataToControl(biModel);

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from cloning or from raising an event marks the drag as
                        // refused. Items handed to AddDataToControl earlier in the loop stay sent.
                        context.DropAction = DropAction.None;
                        context.UpdateDragVisual();
                    }
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Wraps one dropped item in CommonEventArgs and publishes it through
        /// EventsHandler.RaiseOnChange, with this view as sender. TypeId Search, the current test
        /// plan's Name and FindText "Run" label the event for its listeners. Both the view model
        /// and its TestPlan must be set, because Name is read without null checks.
        /// </summary>
        public void AddDataToControl(Object item)
        {

            RunViewmodel runViewmodel = (RunViewmodel)DataContext;
         

            CommonEventArgs args = new CommonEventArgs
            {
                Data = item,
                TypeId = EventArgType.Search,
                Name = runViewmodel.TestPlan.Name,
                    FindText = "Run"
            };
            EventsHandler.RaiseOnChange(this, args);
        }

        /// <summary>
        /// Returns the DataContext only when it implements IViewModel, otherwise null. The setter
        /// stores any value without a check, so assigning something that is not a RunViewmodel
        /// makes the RunViewmodel casts elsewhere throw.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (DataContext != null && DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                return null;
            }
            set { DataContext = value; }
        }
        /// <summary>
        /// Gives the view a new RunViewmodel. The drag, menu, selection and breadcrumb handlers
        /// cast DataContext to that type, so they depend on this being in place.
        /// </summary>
        public void InitializeViewSource()
        {
            RunViewmodel runViewMod = new RunViewmodel();
            this.DataSource = runViewMod;
        }
      
        /// <summary>
        /// Runs the tree context-menu commands. The command is chosen by the Name of the clicked
        /// menu control, and the tree node under the menu supplies a BIModel. Nothing happens when
        /// no node or item was clicked. A node whose item is not a BIModel, or any failure inside a
        /// command, ends in the catch at the bottom.
        /// </summary>
        private void treeContextMenu_ItemClick(object sender, RadRoutedEventArgs e)
        {
            RadTreeViewItem obj = ((RadContextMenu)sender).GetClickedElement<RadTreeViewItem>();
            try
            {

                // e.Source is the clicked menu item, and its Name property, not its header,
                // selects the case.
                string name = ((Control)e.Source).Name;
               
                if (obj != null && obj.Item != null)
                {

                    // The clicked node's item is cast to BIModel for every command, including
                    // commands that do not use it.
                    BIModel menu = (BIModel)obj.Item;
                    
                    switch (name)
                    {
                        case "AddBIConnection":
                            
                            // Navigation happens in two steps: first to Home with a Navigate
                            // parameter of BIConnections, then the BI_NewConnection event with an
                            // empty BIModel.
                            ProgressBarItem homeItem = new ProgressBarItem();
                            homeItem.Text = "Home";
                            homeItem.Parameters.SetParameterValue("Navigate", "BIConnections");
                            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "Home", Data = homeItem });

                            EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_NewConnection", Data = new BIModel() });
                            break;
                        case "AddBIUser":
                        case "AddBISite":
                        case "AddSite":
                            if (menu != null)
                            {
                                BIModel site = menu;
                                // The new model copies Name, Url, BI_Type and ModelType from the
                                // clicked node and takes its Repository. Its software types are
                                // only those currently marked IsSelected in LicenseModelData.
                                BIModel newUser = new BIModel { Name = site.Name, Url = site.Url, BI_Type = site.BI_Type, ModelType = site.ModelType };
                                newUser.BISoftwareTypes = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(r => r.IsSelected).AsEnumerable());
                                newUser.BI_Type = site.BI_Type;
                                newUser.Repository = menu.Repository;

                                ProgressBarItem userItem = new ProgressBarItem();
                                userItem.Text = "BI Connections";
                                // The navigation event is raised before BI_New_User_Connection,
                                // the same order used by the other add and edit commands.
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = userItem });

                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_New_User_Connection", Data = newUser });
                            }
                            break;

                        case "RefreshConnections":

                            ((RunViewmodel)DataSource).RefreshBIConnections();

                            break;
                        // Refreshes the user node, then clears the Selenium driver pool entry of
                        // each direct child. Pool keys join Id and ActualUserName with an
                        // underscore, so a child with Id 12 and ActualUserName svc gives the key
                        // 12_svc.
                        case "RefreshUser":

                            TreeModelData.Instance.RefershUser(menu);

                            foreach (var item in menu.Children)
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool($"{item.Id}_{item.ActualUserName}");
                            }
                           
                            break;
                        // First removes the node's catalog through TreeModelData. It then
                        // refreshes the node and clears the children's pool entries, as
                        // RefreshUser does.
                        case "ResetConnection":

                            TreeModelData.Instance.RemoveCatalogFromDatabase(menu);

                            TreeModelData.Instance.RefershUser(menu);

                            foreach (var item in menu.Children)
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool($"{item.Id}_{item.ActualUserName}");
                            }
                            break;
                        // The confirmation text is logged at Error level whether or not the user
                        // confirms; DropUser runs only on a yes.
                        case "RemoveUser":
                            var userYesNo = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                            if (userYesNo)
                            {
                                
                                TreeModelData.Instance.DropUser(menu);

                            }
                            break;
                        // Uses the same confirm-then-act pattern, with the removal delegated to
                        // the view model.
                        case "RemoveConnection":

                            var yesNo = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                            if (yesNo)
                            {
                                
                                ((RunViewmodel)DataSource).RemoveConnectionFromDatabase(menu);
                            }
                            break;
                        // EditUser, EditSite and EditConnection share one pattern. A
                        // ProgressBarItem holding the node under the parameter BI_EditConnection
                        // is navigated to as BI Connections, and then the BI_EditConnection event
                        // carries the same node.
                        case "EditUser":
                            if (menu != null)
                            {
                                BIModel model = menu;

                                ProgressBarItem homeItemuser = new ProgressBarItem();
                                homeItemuser.Text = "BI_EditConnection";
                                homeItemuser.Parameters.SetParameterValue("BI_EditConnection", model);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = homeItemuser });

                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = model });
                            }
                            break;
                        // Export is delegated to the view model with the clicked node.
                        case "Export":
                            ((RunViewmodel)DataSource).Export_Connection(menu);
                            break;
                        case "EditSite":
                            if (menu != null)
                            {

                                ProgressBarItem homeItemsite = new ProgressBarItem();
                                homeItemsite.Text = "BI_EditConnection";
                                homeItemsite.Parameters.SetParameterValue("BI_EditConnection", menu);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = homeItemsite });

                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = menu });
                            }
                            break;
                        case "EditConnection":
                            if (menu != null)
                            {
                                ProgressBarItem homeItemConnection = new ProgressBarItem();
                                homeItemConnection.Text = "BI_EditConnection";
                                homeItemConnection.Parameters.SetParameterValue("BI_EditConnection", menu);
                                EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = homeItemConnection });

                                EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_EditConnection", Data = menu });
                            }
                            break;
                        // Reconnect and PurgeCache raise the same add event with the clicked model
                        // as sender. Tag holds the command name and RadItem the clicked tree node,
                        // so a listener can tell the two apart by Tag.
                        case "Reconnect":
                            EventsHandler.RaiseOnAdd(menu, new CommonEventArgs { Data = true, Tag = name, RadItem = obj });
                            break;
                        case "PurgeCache":
                            EventsHandler.RaiseOnAdd(menu, new CommonEventArgs { Data = true, Tag = name, RadItem = obj });
                            break;
                        // Adds the selected tree items to the favourites of the User node above
                        // the clicked node. Only selected items of type CatalogItem, Folder or
                        // CardVisual count, and with none of them nothing happens. Every selected
                        // item is cast to BIModel before the filter applies, so a selection
                        // holding another type throws into the outer catch.
                        case "AddToFavourites":
                           
                            List<BIModel> biModels = xTreeView.SelectedItems.Select(r => (BIModel)r).Where(r=>r.ModelType== BIModelType.CatalogItem|| r.ModelType ==BIModelType.Folder||r.ModelType== BIModelType.CardVisual).ToList();
                            if (biModels.Count > 0)
                            {
                                BIModelCollection favModels = new BIModelCollection(biModels);
                                BIModel parent = menu;
                                // Walks every ancestor without stopping. When several User
                                // ancestors share the clicked node's Mapping, the highest one's
                                // FavoruiteId and Favourites end up on the clicked node.
                                while (parent.Parent != null)
                                {
                                    if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                    {
                                        menu.FavoruiteId = parent.Parent.FavoruiteId;
                                        menu.Favourites = parent.Parent.Favourites;

                                    }
                                    parent = parent.Parent;

                                }
                               
                                // favo starts from the clicked node's current favourites. New
                                // items are merged only when the clicked node sits directly under
                                // a WorkSpace; anywhere else, the existing list is saved back
                                // unchanged.
                                BIModelCollection favo =  new BIModelCollection(menu.Favourites);
                                if (menu.Parent!=null&&menu.Parent.ModelType == BIModelType.WorkSpace)
                                {
                                    List<BIModel> fav = favModels.ToList();
                                    Action<BIModel> action = (r) => {
                                        var r_model = r;
                                        // An item already present with the same Name and Paths is
                                        // not added again. Because each add is visible to the next
                                        // lookup, selected items that share a Name and Paths with
                                        // each other are also added only once.
                                        var fav_model = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();
                                        if(fav_model == null)
                                        favo.Add(r_model);
                                    };
                                    fav.ForEach(action);
                                }

                                // The merged list is stored as XML text produced by XmlHelper.
                                var favcol = Selvivik.Common.Helper.XmlHelper.Serialize(favo);
                                // A FavoruiteId of 0 takes the save path; any other value takes
                                // the update path.
                                if (menu.FavoruiteId == 0)
                            {
                                DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, menu, favcol);

                                // After the save, a BIFavourite is built from the clicked node's
                                // FavoruiteId as it stands after the call, the node's Id, the
                                // logged-in user's id and an empty collection.
                                BIFavourite bIFavourite = new BIFavourite();
                                bIFavourite.Fav_Id = menu.FavoruiteId;
                                bIFavourite.BI_Conn_Id = menu.Id;
                                bIFavourite.User_Id = TreeModelData.Instance.LoginCredentials.UserId;
                                bIFavourite.Fav_Collection = new BIModelCollection();


                                // The Fav_Id check keeps a second entry for the same id out of
                                // FavouritesCollection.
                                if (TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault() == null)
                                    TreeModelData.Instance.FavouritesCollection.Add(bIFavourite);


                            }
                            else
                            {
                                DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, menu, favcol);

                            }

                            // The loop below reads the FavouritesCollection entry for this id
                            // after this reload call.
                            TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, menu.FavoruiteId);
                            var pare = menu;


                            // Unlike the first walk, this one stops at the first User ancestor
                            // that shares the clicked node's Mapping. pare is then the node
                            // directly below that user. Each stored favourite is re-parented to
                            // pare and given the user's cookie time. Its menu collections are
                            // built through the application dispatcher, where a failure is only
                            // logged. A missing entry or a missing Favorites child ends the walk
                            // early.
                            while (pare.Parent != null)
                            {
                                if (pare.Parent.Mapping == menu.Mapping && pare.Parent.ModelType == BIModelType.User)
                                {
                                    var favcollection = TreeModelData.Instance.FavouritesCollection;

                                    var favcol_user_mapping = favcollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                    if (favcol_user_mapping == null)
                                    {
                                        break;
                                    }
                                        List<BIModel> fav_user_mapping_collections = favcol_user_mapping.Fav_Collection.ToList();
                                    Action<BIModel> action = (r) => {
                                        r.Parent = pare;
                                        r.CookieSession_CreatedTime = pare.Parent.CookieSession_CreatedTime;
                                        ApplicationDispatcher.Instance.Dispatch(new Action(() => {
                                            try
                                            {
                                                r.ContextMenuCollection = r.GetMenuItems(r, true);
                                                r.ContextMenuCollection_Group = r.GetMenuItemsGroup(r, true);
                                            }
                                            catch (Exception ex)
                                            {
                                                Logger4Net.WriteException(ex);
                                            }
                                        }));
                                    };
                                    fav_user_mapping_collections.ForEach(action);

                                    // The user node takes the entry's id and collection, so the
                                    // first walk of later add or remove commands under it starts
                                    // from this list.
                                    pare.Parent.FavoruiteId = favcol_user_mapping.Fav_Id;
                                    pare.Parent.Favourites = favcol_user_mapping.Fav_Collection;
                                    // The user's child named Favorites then shows the same
                                    // collection.
                                    var fav_item = pare.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                    if (fav_item == null)
                                    {
                                        break;
                                    }
                                        fav_item.Children = favcol_user_mapping.Fav_Collection;
                                    break;

                                }
                                pare = pare.Parent;
                            }

                            }

                            break;
                        // Mirrors AddToFavourites, with the same two ancestor walks, save or
                        // update, reload and tree refresh. Selected items that match a stored
                        // entry by Name and Paths are removed from favo instead of added. With
                        // FavoruiteId 0, the save path still runs and stores the list.
                        case "RemoveFavourites":

                            List<BIModel> biModels1 = xTreeView.SelectedItems.Select(r => (BIModel)r).Where(r => r.ModelType == BIModelType.CatalogItem || r.ModelType == BIModelType.Folder || r.ModelType == BIModelType.CardVisual).ToList();
                            if (biModels1.Count > 0)
                            {
                                BIModelCollection favModels = new BIModelCollection(biModels1);
                                BIModel parent = menu;
                                while (parent.Parent != null)
                                {
                                    if (parent.Parent.Mapping == menu.Mapping && parent.Parent.ModelType == BIModelType.User)
                                    {
                                        menu.FavoruiteId = parent.Parent.FavoruiteId;
                                        menu.Favourites = parent.Parent.Favourites;

                                    }
                                    parent = parent.Parent;

                                }
                                // The list to save starts from the clicked node's favourites;
                                // removal happens only when the clicked node sits directly under a
                                // WorkSpace.
                                BIModelCollection favo =  new BIModelCollection(menu.Favourites);
                                if (menu.Parent!=null&&menu.Parent.ModelType == BIModelType.WorkSpace)
                                {
                                    List<BIModel> fav = favModels.ToList();
                                    Action<BIModel> action = (r) => {
                                        var r_model = r;
                                        var fav_model = favo.Where(rd => rd.Name == r_model.Name && rd.Paths == r_model.Paths).FirstOrDefault();
                                        // The stored entry that matches by Name and Paths is
                                        // removed.
                                        if (fav_model != null)
                                            favo.Remove(fav_model);
                                        };
                                    fav.ForEach(action);
                                }

                                var favcol = Selvivik.Common.Helper.XmlHelper.Serialize(favo);
                                if (menu.FavoruiteId == 0)
                                {
                                    DBManager.SaveBIFavourites(TreeModelData.Instance.SelectedRepository, menu, favcol);

                                    BIFavourite bIFavourite = new BIFavourite();
                                    bIFavourite.Fav_Id = menu.FavoruiteId;
                                    bIFavourite.BI_Conn_Id = menu.Id;
                                    bIFavourite.User_Id = TreeModelData.Instance.LoginCredentials.UserId;
                                    bIFavourite.Fav_Collection = new BIModelCollection();


                                    if (TreeModelData.Instance.FavouritesCollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault() == null)
                                        TreeModelData.Instance.FavouritesCollection.Add(bIFavourite);


                                }
                                else
                                {
                                    DBManager.UpdateBIFavourites(TreeModelData.Instance.SelectedRepository, menu, favcol);

                                }

                                TreeModelData.Instance.ReLoadFavouritesConnections_FavId(TreeModelData.Instance.SelectedRepository, TreeModelData.Instance.LoginCredentials, menu.FavoruiteId);
                                var pare = menu;


                                // Refreshes the nearest matching User node and its Favorites child
                                // from the reloaded entry, in the same way as AddToFavourites.
                                while (pare.Parent != null)
                                {
                                    if (pare.Parent.Mapping == menu.Mapping && pare.Parent.ModelType == BIModelType.User)
                                    {
                                        var favcollection = TreeModelData.Instance.FavouritesCollection;

                                        var favcol_user_mapping = favcollection.Where(r => r.Fav_Id == menu.FavoruiteId).FirstOrDefault();
                                        if (favcol_user_mapping == null)
                                        {
                                            break;
                                        }
                                        List<BIModel> fav_user_mapping_collections = favcol_user_mapping.Fav_Collection.ToList();
                                        Action<BIModel> action = (r) => {
                                            r.Parent = pare;
                                            r.CookieSession_CreatedTime = pare.Parent.CookieSession_CreatedTime;
                                            ApplicationDispatcher.Instance.Dispatch(new Action(() => {
                                                try
                                                {
                                                    r.ContextMenuCollection = r.GetMenuItems(r, true);
                                                    r.ContextMenuCollection_Group = r.GetMenuItemsGroup(r, true);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Logger4Net.WriteException(ex);
                                                }
                                            }));
                                        };
                                        fav_user_mapping_collections.ForEach(action);

                                        pare.Parent.FavoruiteId = favcol_user_mapping.Fav_Id;
                                        pare.Parent.Favourites = favcol_user_mapping.Fav_Collection;
                                        var fav_item = pare.Parent.Children.Where(r => r.Name == "Favorites").FirstOrDefault();
                                        if (fav_item == null)
                                        {
                                            break;
                                        }
                                        fav_item.Children = favcol_user_mapping.Fav_Collection;
                                        break;

                                    }
                                    pare = pare.Parent;
                                }

                            }

                            break;
                    }
                }
                
            }
            catch (Exception ex)
            {
                // These failures go only to the log; no message is shown to the user.
                Logger4Net.WriteException(ex);
                
            }
        }

        /// <summary>
        /// Passes the current progress step to the view model and does nothing when DataContext is
        /// not an IViewModel. A DataContext that is an IViewModel but not a RunViewmodel makes the
        /// cast throw.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource != null)
            {
                var viewmodel = (RunViewmodel)DataSource;
                viewmodel.CurrentStep = currentStep;
            }
        }

        private void ResultsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null && DataContext is RunViewmodel)
            {
                var runViewmodel = (RunViewmodel)this.DataContext;
            }
        }
        /// <summary>
        /// Maps the selected test case node to the detail tab: the run or a workspace to 0, report
        /// to 1, page to 2, visual to 3. Other types keep the current tab. The grids are then switched for that node. The tree
        /// items must be PBITestCaseBaseRunModel.
        /// </summary>
        private void xTreeView_Selected(object sender, RadRoutedEventArgs e)
        {
            RunViewmodel runViewmodel = (RunViewmodel)DataSource;

            var test_case = (PBITestCaseBaseRunModel)((RadTreeViewItem)e.OriginalSource).Item;
            switch (test_case.ModelType)
            {
                case BIModelType.RepositoryMapping:
                    break;
                case BIModelType.Test_Plan_Root:
                case BIModelType.WorkSpace:
                    runViewmodel.TabSelectedIndex = 0;
                    break;
                case BIModelType.Report:
                    runViewmodel.TabSelectedIndex = 1;
                    break;
                case BIModelType.Page:
                case BIModelType.ReportPage:
                    runViewmodel.TabSelectedIndex = 2;
                    break;
                case BIModelType.Visual:
                    runViewmodel.TabSelectedIndex = 3;
                    break;
                case BIModelType.AllReports:
                    break;
                default:
                    break;
            }
            runViewmodel.Change_Grid_Selection(test_case);
        }
        /// <summary>
        /// Moves the grid selection, not the data, one row up from the row that holds the clicked
        /// button. The clicked element is walked up the visual tree to its GridViewCell and then to
        /// its GridViewRow. The row's index comes from the grid's item container generator. For
        /// example, a click in row 3 selects item 2 and scrolls it into view, and a click in row 0
        /// changes nothing.
        /// </summary>
        private void btnMoveUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int totalItemCount = mappingGrid.Items.Count;

                if (mappingGrid.Items.Count > 0)
                {
                    totalItemCount = mappingGrid.Items.Count;

                    DependencyObject currentControl = (DependencyObject)e.OriginalSource;
                    // A click outside any cell walks up to the top of the visual tree, reaches
                    // null and returns without action.
                    while (currentControl != null && !(currentControl is GridViewCell))
                        currentControl = VisualTreeHelper.GetParent(currentControl);

                    if (currentControl == null)
                        return;

                    if (currentControl is GridViewCell)
                    {
                        while (currentControl != null && !(currentControl is GridViewRow))
                            currentControl = VisualTreeHelper.GetParent(currentControl);

                        GridViewRow row = currentControl as GridViewRow;
                        int runIndex = this.mappingGrid.ItemContainerGenerator.IndexFromContainer(row);
                        if (runIndex == 0)
                            return;

                        mappingGrid.SelectedItem = mappingGrid.Items[runIndex - 1];
                        mappingGrid.ScrollIntoView(mappingGrid.SelectedItem);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Uses the same walk as btnMoveUp_Click but moves the selection one row down. With 5 rows,
        /// a click in row 4, the last, changes nothing, and a click in row 2 selects row 3.
        /// </summary>
        private void btnMoveDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (mappingGrid.Items.Count > 0)
                {
                    int totalItemCount = mappingGrid.Items.Count;

                    DependencyObject currentControl = (DependencyObject)e.OriginalSource;
                    while (currentControl != null && !(currentControl is GridViewCell))
                        currentControl = VisualTreeHelper.GetParent(currentControl);

                    if (currentControl == null)
                        return;

                    if (currentControl is GridViewCell)
                    {
                        while (currentControl != null && !(currentControl is GridViewRow))
                            currentControl = VisualTreeHelper.GetParent(currentControl);

                        GridViewRow row = currentControl as GridViewRow;
                        int runIndex = this.mappingGrid.ItemContainerGenerator.IndexFromContainer(row);
                        if (runIndex == totalItemCount - 1)
                            return;

                        mappingGrid.SelectedItem = mappingGrid.Items[runIndex + 1];
                        mappingGrid.ScrollIntoView(mappingGrid.SelectedItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Fills a tree node's children when the tree raises its load-on-demand event. The node's
        /// session is first synced from its parent, and a Power BI token is fetched if the current
        /// one is not alive. Children are then fetched on a thread-pool thread and added to
        /// model.Children. Afterwards the session is pushed up to the matching User ancestor and
        /// down through its subtree by ChildRecursive. As an async void handler started on the UI
        /// thread, it resumes on that thread after each await.
        /// </summary>
        private async void RadTreeView_LoadOnDemand(object sender, RadRoutedEventArgs e)
        {
            var menu = (RadTreeViewItem)e.OriginalSource;
            try
            {
                if (menu != null && menu.Item is BIModel)
                {
                    BIModel model = (BIModel)menu.Item;
                    // func1 returns a Task<string>, and Task.Run unwraps it, so awaiting
                    // Task.Run(func1) yields the token string.
                    Func<System.Threading.Tasks.Task<string>> func1 = () =>
                    {
                        return PowerBIServiceContext.Instance.Get_Token(model);
                    };

                    // func2 and func3 make the same call; func2 is used for Power BI reports and
                    // func3 for every other type except Page.
                    Func<List<BIModel>> func2 = () =>
                    {
                        return PowerBIServiceContext.Instance.GetBIModelChildren(model);
                    };

                    // These actions run after the await, back on the UI thread, so the children
                    // are added to model.Children there.
                    Action<BIModel> action1 = (f) =>
                    {
                        model.Children.AddItem(f);
                    };

                    Func<List<BIModel>> func3 = () =>
                    {
                        return PowerBIServiceContext.Instance.GetBIModelChildren(model);
                    };

                    Action<BIModel> action2 = (f) =>
                    {
                        model.Children.AddItem(f);
                    };

                    try
                    {

                        // The node inherits its session from the parent unless the parent is a
                        // Repository node. If the parent's CookieSession_CreatedTime is the same
                        // or later, all five session fields are copied from the parent. If it is
                        // earlier, the node's own session fields are cleared and its time is kept.
                        // Example: parent time 9 and node time 7 copy time 9 and the parent's
                        // cookies; parent 5 and node 7 clear the node's cookies and keep 7.
                        if (model.Parent != null && model.Parent.ModelType != BIModelType.Repository)
                        {
                            if (model.Parent.CookieSession_CreatedTime >= model.CookieSession_CreatedTime)
                            {
                                model.Additional_cookie = model.Parent.Additional_cookie;
                                model.Cookie = model.Parent.Cookie;
                                model.CookieSession_CreatedTime = model.Parent.CookieSession_CreatedTime;
                                model.SessionId = model.Parent.SessionId;
                                model.wSession = model.Parent.wSession;
                            }
                            else
                            {
                                model.SessionId = string.Empty;
                                model.wSession = null;
                                model.Additional_cookie = null;
                                model.Cookie = null;
                            }
                        }




                        if (model.ModelType != BIModelType.RepositoryMapping)
                        {
                            // Only Power BI nodes get a token here. For other software types, the
                            // session fields are copied to the User node below.
                            if (model.BI_Type.softwareType == BISoftware.POWER_BI && !PowerBIServiceContext.Instance.IsTokenAlive(model))
                            {
                                model.AccessToken = await System.Threading.Tasks.Task.Run(func1);

                            }
                            // With no token after the fetch attempt, the load stops: the shared
                            // message is shown and logged, the loading indicator is switched off
                            // and no children are requested.
                            if (string.IsNullOrEmpty(model.AccessToken) && model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString().ToString() },

                                    Header = "Alert",
                                    Owner = System.Windows.Application.Current.MainWindow

                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                menu.IsLoadingOnDemand = false;
                                return       ;
                            }
                            // For nodes that are not Power BI, the nearest User ancestor, found
                            // without regard to Mapping, takes this node's session fields. Cookie
                            // itself is not among the fields copied.
                            var user = GetBIModelUser(model);
                            if (model.BI_Type.softwareType != BISoftware.POWER_BI)
                            {
                                user.Additional_cookie = model.Additional_cookie;
                                user.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                user.wSession = model.wSession;
                                user.SessionId = model.SessionId;

                            }
                        }
                       


                        // children stays empty for Page and RepositoryMapping nodes, because
                        // neither branch below fetches anything for them.
                        List<BIModel> children = new List<BIModel>();

                        if (model.ModelType != BIModelType.RepositoryMapping)
                        {

                            if (model.ModelType == BIModelType.Report && model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {


                                children = await System.Threading.Tasks.Task.Run(func2);

                                if (children != null && children.Count > 0)
                                {
                                    // A null Children collection is created only when there is
                                    // something to add.
                                    if (model.Children == null) { model.Children = new BIModelCollection(); }
                                    children.ForEach(action1);
                                }
                                // HasChildren follows the final size of model.Children, which
                                // includes any items it already held. A node that already has
                                // children keeps HasChildren true even when the fetch returns
                                // none.
                                if (model.Children.Count > 0)
                                {
                                    model.HasChildren = true;

                                }
                                else
                                {
                                    model.HasChildren = false;
                                }



                            }

                            else
                            {
                                // Page nodes never fetch, so their HasChildren is set from
                                // whatever Children already holds.
                                if (model.ModelType != BIModelType.Page)
                                {
                                    children = await System.Threading.Tasks.Task.Run(func3);
                                }

                                if (children != null && children.Count > 0)
                                {
                                    if (model.Children == null) { model.Children = new BIModelCollection(); }
                                    children.ForEach(action2);
                                }
                                if (model.Children.Count > 0)
                                {
                                    model.HasChildren = true;

                                }
                                else
                                {
                                    model.HasChildren = false;
                                }
                            }
                        }
                       

                    }
                    catch (Exception ex)
                    {
                        // Failures in token or child loading are only logged, and the session
                        // propagation below still runs.
                        Logger4Net.WriteException(ex);
                    }
                    // The loading indicator is switched off here only when nothing was loaded;
                    // otherwise it is left as it is.
                    if (model.Children == null || model.Children.Count == 0)
                    {
                        menu.IsLoadingOnDemand = false;
                    }

                    // Pushes the session back up. The walk stops at the first User ancestor with
                    // the same Mapping. That user takes the loaded model's session when its own
                    // time is the same as or earlier than that of the node just below it on the
                    // path. compare_model then points at the user, or stays the loaded node when
                    // there is no such user.
                    var parent = model;
                    var compare_model = model;
                    while (parent.Parent != null)
                    {
                        if (parent.Parent.Mapping == model.Mapping && parent.Parent.ModelType == BIModelType.User)
                        {
                            if (parent.Parent.CookieSession_CreatedTime <= parent.CookieSession_CreatedTime)
                            {
                                parent.Parent.Additional_cookie = model.Additional_cookie;
                                parent.Parent.Cookie = model.Cookie;
                                parent.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                parent.Parent.SessionId = model.SessionId;
                                parent.Parent.wSession = model.wSession;
                            }
                            compare_model = parent.Parent;
                            break;
                        }
                        parent = parent.Parent;
                    }
                    // ChildRecursive then spreads the newest session from compare_model down
                    // through its whole subtree.
                    if (compare_model.Children != null)
                        ChildRecursive(compare_model);
                }
            }
            catch (Exception ex)
            {
                // Failures outside the inner try switch off the loading indicator and show the
                // exception message in an alert before it is logged.
                menu.IsLoadingOnDemand = false;
                RadWindow.Alert(new DialogParameters
                {
                    Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message.ToString() },
                    Header = "Alert",
                    Owner = System.Windows.Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
                
            }
        }

        /// <summary>
        /// Returns the model itself if it is a User, otherwise the nearest User ancestor found by
        /// recursing through Parent, or null when the chain ends without one. Unlike the ancestor
        /// loops elsewhere in this view, it does not compare Mapping.
        /// </summary>
        private BIModel GetBIModelUser(BIModel model)
        {
            BIModel user = null;
            if (model.ModelType == BIModelType.User)
            {
                user = model;

            }
            else
            {
                if (model.Parent != null)
                {
                    user = GetBIModelUser(model.Parent);
                }
            }
            return user;
        }
        /// <summary>
        /// Makes a depth-first pass over the whole subtree. Each non-null child whose
        /// CookieSession_CreatedTime is earlier than its parent's takes the parent's five session
        /// fields, and then its own children are visited. A child with a later time keeps its
        /// session and passes that down instead. Example: user at 9, child at 4, grandchild at 6;
        /// the child becomes 9, and the grandchild, now compared with 9, also becomes 9.
        /// </summary>
        private void ChildRecursive(BIModel parent)
        {
            foreach (BIModel model in parent.Children)
            {
                if(model != null)
                {
                    if (model.CookieSession_CreatedTime < parent.CookieSession_CreatedTime)
                    {
                        model.Additional_cookie = parent.Additional_cookie;
                        model.Cookie = parent.Cookie;
                        model.CookieSession_CreatedTime = parent.CookieSession_CreatedTime;
                        model.SessionId = parent.SessionId;
                        model.wSession = parent.wSession;
                    }
                    ChildRecursive(model);
                }
            }
        }

        /// <summary>
        /// Handles the open link in a grid row. The Hyperlink's CommandParameter must be a
        /// PBITestCaseBaseRunModel; it is passed to OpenCommand and then used to rebuild the
        /// breadcrumb. Failures, including a parameter of the wrong type, are logged.
        /// </summary>
        private void Open_Click_Action(object sender, RoutedEventArgs e)
        {
            try
            {
                var data =   ((PBITestCaseBaseRunModel)((Hyperlink)sender).CommandParameter);
                RunViewmodel runViewmodel = (RunViewmodel)DataSource;
                runViewmodel.OpenCommand.Execute(data);
                // A visual opened from a grid shows its assertions, as one picked in the tree does.
                if (data.ModelType == BIModelType.Visual)
                    runViewmodel.TabSelectedIndex = 3;
                // The breadcrumb follows the opened item, not the tree's PBI_selected.
                Build_BreadCrumb(data);

                

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Rebuilds the breadcrumb from the view model's PBI_selected on each tree selection
        /// change; a null selection clears the bar.
        /// </summary>
        private void xTreeView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            
            try
            {
                RunViewmodel runViewmodel = (RunViewmodel)DataSource;

                Build_BreadCrumb(runViewmodel.PBI_selected);
               
                

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Rebuilds the breadcrumb bar for one test case by climbing Parent. A report's workspace
        /// is one level up; for a page, workspace and report are two and one levels up; for a
        /// visual, workspace, report and page are three, two and one levels up. Each ancestor
        /// becomes a hyperlink carrying its Test_CaseId that routes clicks to Bread_Crumb_Click,
        /// and the selected level is plain text. The first crumb is the All Reports block kept from
        /// the last AllReports build. Any failure, such as a missing ancestor, is logged and leaves
        /// the bar partly built.
        /// </summary>
        private void Build_BreadCrumb(PBITestCaseBaseRunModel testcase)
        {
            try
            {
                // A null test case empties the bar but leaves its Visibility as it was.
                if(testcase == null)
                {
                   
                    Breadcrumb.Children.Clear();
                    return;
                }
                // Separator0 is created fresh on every call, while the other separators are reused
                // fields.
                Separator0 = new TextBlock();
                Separator0.FontSize = 10;
                Separator0.Text = " > ";
                Separator0.VerticalAlignment = System.Windows.VerticalAlignment.Center;             
                // The bar is made visible for every type. The AllReports case hides it again, and
                // types with no case keep the previous crumbs.
                Breadcrumb.Visibility = System.Windows.Visibility.Visible;


                switch (testcase.ModelType)
                {
                    // At the root the bar is hidden, but the All Reports link is rebuilt and
                    // stored with CommandParameter 0, so the other cases can show it as their
                    // first crumb.
                    case BIModelType.AllReports:
                        Breadcrumb.Children.Clear();
                        Breadcrumb.Visibility = System.Windows.Visibility.Hidden;
                        Hyper_All_Workspace = new Hyperlink();
                        Inline_Textblock_All_Workspace = new TextBlock();
                        Outline_Textblock_All_Workspace = new TextBlock();
                        Hyper_All_Workspace.CommandParameter = 0;
                        Hyper_All_Workspace.Click += Bread_Crumb_Click;
                        Inline_Textblock_All_Workspace.Text = "All Reports";
                        Hyper_All_Workspace.Inlines.Add(Inline_Textblock_All_Workspace);
                        Outline_Textblock_All_Workspace.Inlines.Add(Hyper_All_Workspace);
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        break;
                    // A workspace shows All Reports, a separator and the workspace name as plain
                    // text.
                    case BIModelType.WorkSpace:
                        Breadcrumb.Children.Clear();
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        Breadcrumb.Children.Add(Separator0);                        
                        Outline_Textblock_Workspace = new TextBlock();
                        Outline_Textblock_Workspace.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        Outline_Textblock_Workspace.FontSize = 12;
                        Outline_Textblock_Workspace.Text = testcase.Name;
                        Breadcrumb.Children.Add(Outline_Textblock_Workspace);
                        break;
                    case BIModelType.Report:
                    case BIModelType.PaginatedReport:
                        Breadcrumb.Children.Clear();
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        Breadcrumb.Children.Add(Separator0);
                        Hyper_Workspace = new Hyperlink();
                        Inline_Textblock_Workspace = new TextBlock();
                        Outline_Textblock_Workspace = new TextBlock();
                        // Clicking this crumb passes the parent workspace's Test_CaseId to the
                        // view model as a string.
                        Hyper_Workspace.CommandParameter = testcase.Parent.Test_CaseId;
                        Hyper_Workspace.Click += Bread_Crumb_Click;
                        Inline_Textblock_Workspace.Text = testcase.Parent.Name;
                        Hyper_Workspace.Inlines.Add(Inline_Textblock_Workspace);
                        Outline_Textblock_Workspace.Inlines.Add(Hyper_Workspace);
                        Breadcrumb.Children.Add(Outline_Textblock_Workspace);

                        Separator.FontSize = 10;
                        Separator.Text = " > ";
                        Separator.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator);
                        
                        // Outline_Textblock_Report is reused here; setting Text replaces any
                        // hyperlink that a page or visual build left in it.
                        Outline_Textblock_Report.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        Outline_Textblock_Report.FontSize = 12;
                        Outline_Textblock_Report.Text = testcase.Name;
                        Breadcrumb.Children.Add(Outline_Textblock_Report);
                        break;
                    case BIModelType.Page:
                    case BIModelType.ReportPage:
                        Breadcrumb.Children.Clear();
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        Breadcrumb.Children.Add(Separator0);
                        Hyper_Workspace = new Hyperlink();
                        Inline_Textblock_Workspace = new TextBlock();
                        Outline_Textblock_Workspace = new TextBlock();
                        // For a page, the workspace is two levels up and the report one level up.
                        Hyper_Workspace.CommandParameter = testcase.Parent.Parent.Test_CaseId;
                        Hyper_Workspace.Click += Bread_Crumb_Click;
                        Inline_Textblock_Workspace.Text = testcase.Parent.Parent.Name;
                        Hyper_Workspace.Inlines.Add(Inline_Textblock_Workspace);
                        Outline_Textblock_Workspace.Inlines.Add(Hyper_Workspace);
                        Breadcrumb.Children.Add(Outline_Textblock_Workspace);

                        Separator.FontSize = 10;
                        Separator.Text = " > ";
                        Separator.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator);
                        Hyper_Report = new Hyperlink();
                        Inline_Textblock_Report = new TextBlock();
                        Outline_Textblock_Report = new TextBlock();
                        Hyper_Report.CommandParameter = testcase.Parent.Test_CaseId;
                        Hyper_Report.Click += Bread_Crumb_Click;
                        Inline_Textblock_Report.Text = testcase.Parent.Name;
                        Hyper_Report.Inlines.Add(Inline_Textblock_Report);
                        Outline_Textblock_Report.Inlines.Add(Hyper_Report);
                        Breadcrumb.Children.Add(Outline_Textblock_Report);

                        Separator1.FontSize = 10;
                        Separator1.Text = " > ";
                        Separator1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator1);

                        Outline_Textblock_Page.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        Outline_Textblock_Page.FontSize = 12;
                        Outline_Textblock_Page.Text = testcase.Name;
                        Breadcrumb.Children.Add(Outline_Textblock_Page);
                        break;
                    case BIModelType.Visual:
                        Breadcrumb.Children.Clear();
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        Breadcrumb.Children.Add(Separator0);
                        Hyper_Workspace = new Hyperlink();
                        Inline_Textblock_Workspace = new TextBlock();
                        Outline_Textblock_Workspace = new TextBlock();
                        // For a visual, the workspace is three levels up, the report two and the
                        // page one.
                        Hyper_Workspace.CommandParameter = testcase.Parent.Parent.Parent.Test_CaseId;
                        Hyper_Workspace.Click += Bread_Crumb_Click;
                        Inline_Textblock_Workspace.Text = testcase.Parent.Parent.Parent.Name;
                        Hyper_Workspace.Inlines.Add(Inline_Textblock_Workspace);
                        Outline_Textblock_Workspace.Inlines.Add(Hyper_Workspace);
                        Breadcrumb.Children.Add(Outline_Textblock_Workspace);

                        Separator.FontSize = 10;
                        Separator.Text = " > ";
                        Separator.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator);
                        Hyper_Report = new Hyperlink();
                        Inline_Textblock_Report = new TextBlock();
                        Outline_Textblock_Report = new TextBlock();
                        Hyper_Report.CommandParameter = testcase.Parent.Parent.Test_CaseId;
                        Hyper_Report.Click += Bread_Crumb_Click;
                        Inline_Textblock_Report.Text = testcase.Parent.Parent.Name;
                        Hyper_Report.Inlines.Add(Inline_Textblock_Report);
                        Outline_Textblock_Report.Inlines.Add(Hyper_Report);
                        Breadcrumb.Children.Add(Outline_Textblock_Report);

                        Separator1.FontSize = 10;
                        Separator1.Text = " > ";
                        Separator1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator1);

                        Hyper_Page = new Hyperlink();
                        Inline_Textblock_Page = new TextBlock();
                        Outline_Textblock_Page = new TextBlock();
                        Hyper_Page.CommandParameter = testcase.Parent.Test_CaseId;
                        Hyper_Page.Click += Bread_Crumb_Click;
                        Inline_Textblock_Page.Text = testcase.Parent.Name;
                        Hyper_Page.Inlines.Add(Inline_Textblock_Page);
                        Outline_Textblock_Page.Inlines.Add(Hyper_Page);
                        Breadcrumb.Children.Add(Outline_Textblock_Page);

                        Separator2.FontSize = 10;
                        Separator2.Text = " > ";
                        Separator2.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator2);

                        Outline_Textblock_Visual.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        Outline_Textblock_Visual.FontSize = 12;
                        // The visual's title is preferred; a null or empty title falls back to its
                        // Name.
                        if (!string.IsNullOrEmpty(testcase.Visual_Title))
                        {
                            Outline_Textblock_Visual.Text = testcase.Visual_Title;
                        }
                        else
                        {
                            Outline_Textblock_Visual.Text = testcase.Name;
                        }
                        Breadcrumb.Children.Add(Outline_Textblock_Visual);

                        break;
                    default:
                        break;
                }
                
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Handles a click on an ancestor crumb. The CommandParameter, either 0 for All Reports or
        /// a Test_CaseId, is passed to the view model as a string. The bar is then rebuilt from
        /// PBI_selected as it stands after that call.
        /// </summary>
        private void Bread_Crumb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RunViewmodel runViewmodel = (RunViewmodel)DataSource;
                runViewmodel.Bread_Crumb_Click((sender as Hyperlink).CommandParameter.ToString());
                Build_BreadCrumb(runViewmodel.PBI_selected);

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    
    }
}
