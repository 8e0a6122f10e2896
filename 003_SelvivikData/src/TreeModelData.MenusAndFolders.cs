/*
 * Builds the connection tree's nodes and context menu collections for TreeModelData, and refreshes
 * test plans. AddBIFolders adds fixed top-level folder nodes under a BI connection node according
 * to its software type. Each new node gets two menu collections, one from GetMenuItems and one
 * from GetMenuItemsGroup, built through ApplicationDispatcher. The two builders pick the same
 * items for a given node; the Group variant also stores the node in each item's Tag.
 * GetDBMenuItems does the same for database nodes, GetUserCollection returns a connection's
 * children by mapping, and LoadTestPlansRefresh reloads test plans and sorts each plan's children
 * newest first.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xaml;
using Telerik.Windows.Controls;


namespace Selvivik.Data
{
    public partial class TreeModelData : SelvivikViewModelBase
    {
        #region public methods

        /// <summary>
        /// Adds the default folder nodes under a BI connection node. Which nodes are added depends
        /// only on biModel.BI_Type.softwareType. Each new node is set up in the same order:
        /// construct with name, icon, path and type, call Inherit with the parent, build its two
        /// menu collections through the dispatcher, then add it to biModel.Children.
        /// </summary>
        public void AddBIFolders(BIModel biModel)
        {
            // The whole body runs as one action handed to ApplicationDispatcher, so
            // biModel.Children is changed from inside that action and not directly on the caller's
            // path.
            ApplicationDispatcher.Instance.Dispatch(new Action(() =>
            {
                // Every folder node created here uses the same icon path as the menu icons built
                // further down.
                string myImage = "/Selvivik.Controls;component/Resources/Icons/Folder.png";
                // ALTERYX, POWER_BI and LumiraD return without adding any child. A software type
                // matched by none of these branches also adds nothing, because the chain has no
                // final else.
                if (biModel.BI_Type.softwareType == BISoftware.ALTERYX)
                {
                    return;
                }
                else if (biModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    // OBIEE gets two nodes: a personal one at /users typed Folder and a shared one
                    // at /shared typed SharedFolder.
                    BIModel myModel = new BIModel() { Name = "My Folder", Image = myImage, Paths = "/users", ModelType = BIModelType.Folder };
                    // Inherit runs before the menus are built, so the menu builders see the child
                    // after it has taken over what Inherit copies from biModel.
                    myModel.Inherit(biModel);
                    // Menu building is a separate dispatched action. RadMenuItem and Image are WPF
                    // elements with thread affinity, so they have to be created on the thread that
                    // will host the menus. With ModelType Folder or SharedFolder, both builders
                    // return an empty collection unless Inherit changes the type.
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        myModel.ContextMenuCollection = GetMenuItems(myModel);
                        myModel.ContextMenuCollection_Group = GetMenuItemsGroup(myModel);
                    }));
                    BIModel sharedModel = new BIModel() { Name = "Shared Folder", Image = myImage, Paths = "/shared", ModelType = BIModelType.SharedFolder };
                    sharedModel.Inherit(biModel);
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        sharedModel.ContextMenuCollection = GetMenuItems(sharedModel);
                        sharedModel.ContextMenuCollection_Group = GetMenuItemsGroup(sharedModel);
                    }));
                    // The personal node is always added first, so it sits at index 0 and the
                    // shared node at index 1.
                    biModel.Children.Add(myModel);
                    biModel.Children.Add(sharedModel);
                    return;
                }
                else if (biModel.BI_Type.softwareType == BISoftware.POWER_BI)
                {
                    // A Power BI service user gets no default folders: its own node lists its
                    // workspaces (PowerBIServiceContext.GetBIModelChildren).
                    return;
                }
                else if (biModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    // Cognos search paths: the personal folder is addressed by an XPath-style
                    // expression, while the public folder below uses a plain path.
                    BIModel myModel = new BIModel() { Name = "My Folders", Image = myImage, Paths = "~/folder[@name='My Folders']", ModelType = BIModelType.Folder };
                    // Unlike OBIEE, both Cognos nodes are typed Folder, so the public one is not
                    // marked SharedFolder.
                    myModel.Inherit(biModel);
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        myModel.ContextMenuCollection = GetMenuItems(myModel);
                        myModel.ContextMenuCollection_Group = GetMenuItemsGroup(myModel);
                    }));
                    BIModel sharedModel = new BIModel() { Name = "Public Folders", Image = myImage, Paths = "/content", ModelType = BIModelType.Folder };
                    sharedModel.Inherit(biModel);
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        sharedModel.ContextMenuCollection = GetMenuItems(sharedModel);
                        sharedModel.ContextMenuCollection_Group = GetMenuItemsGroup(sharedModel);
                    }));
                    biModel.Children.Add(myModel);
                    biModel.Children.Add(sharedModel);
                    return;
                }
                else if (biModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    // A null sap_bi_sdk_type is treated the same as a non-REST SDK and falls to
                    // the else branch, so the null check also guards the property access.
                    if (biModel.sap_bi_sdk_type != null && biModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                    { //REST
                        // The personal folder has an empty Paths; the public folders are the
                        // infostore's root folder.
                        BIModel myModel = new BIModel() { Name = "Personal Folders", Image = myImage, Paths = string.Empty, ModelType = BIModelType.Folder };
                        myModel.Inherit(biModel);
                        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                        {
                            myModel.ContextMenuCollection = GetMenuItems(myModel);
                            myModel.ContextMenuCollection_Group = GetMenuItemsGroup(myModel);
                        }));

                        // The REST public node's Paths is "Root Folder", the same value the
                        // non-REST branch gives its single node.
                        BIModel sharedModel = new BIModel() { Name = "Public Folders", Image = myImage, Paths = "Root Folder", ModelType = BIModelType.SharedFolder };
                        sharedModel.Inherit(biModel);
                        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                        {
                            sharedModel.ContextMenuCollection = GetMenuItems(sharedModel);
                            sharedModel.ContextMenuCollection_Group = GetMenuItemsGroup(sharedModel);
                        }));
                        biModel.Children.Add(myModel);
                        biModel.Children.Add(sharedModel);
                        return;
                    }
                    else
                    {
                        // Without the REST SDK only one child is added, so biModel ends up with a
                        // single folder node instead of two.
                        BIModel myModel = new BIModel() { Name = "Root Folder", Image = myImage, Paths = "Root Folder", ModelType = BIModelType.Folder };
                        myModel.Inherit(biModel);
                        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                        {
                            myModel.ContextMenuCollection = GetMenuItems(myModel);
                            myModel.ContextMenuCollection_Group = GetMenuItemsGroup(myModel);
                        }));

                        biModel.Children.Add(myModel);
                        return;
                    }
                }
                else if (biModel.BI_Type.softwareType == BISoftware.LumiraD)
                {
                    return;
                }
                else if (biModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    BIModel myModel = new BIModel() { Name = "My Folder", Image = myImage, Absolute_paths = "/~" + biModel.UserName, ModelType = BIModelType.Folder };
                    myModel.Inherit(biModel);
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        myModel.ContextMenuCollection = GetMenuItems(myModel);
                        myModel.ContextMenuCollection_Group = GetMenuItemsGroup(myModel);
                    }));
                    BIModel sharedModel = new BIModel() { Name = "Shared Folder", Image = myImage, Absolute_paths = "/", ModelType = BIModelType.SharedFolder };
                    sharedModel.Inherit(biModel);
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        sharedModel.ContextMenuCollection = GetMenuItems(sharedModel);
                        sharedModel.ContextMenuCollection_Group = GetMenuItemsGroup(sharedModel);
                    }));
                    biModel.Children.Add(myModel);
                    biModel.Children.Add(sharedModel);
                    return;
                }
                else if (biModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // Tableau nodes use their display names as Paths and also carry a Tag string,
                    // which differs between the two nodes. No other branch sets Tag.
                    BIModel myModel = new BIModel() { Name = "My Folder", Image = myImage, Paths = "My Folder", ModelType = BIModelType.Folder, Tag = "19" };
                    myModel.Inherit(biModel);
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        myModel.ContextMenuCollection = GetMenuItems(myModel);
                        myModel.ContextMenuCollection_Group = GetMenuItemsGroup(myModel);
                    }));
                    BIModel sharedModel = new BIModel() { Name = "Shared Folder", Image = myImage, Paths = "Shared Folder", ModelType = BIModelType.SharedFolder, Tag = "1" };
                    sharedModel.Inherit(biModel);
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        sharedModel.ContextMenuCollection = GetMenuItems(sharedModel);
                        sharedModel.ContextMenuCollection_Group = GetMenuItemsGroup(sharedModel);
                    }));
                    biModel.Children.Add(myModel);
                    biModel.Children.Add(sharedModel);
                    return;
                }
            }));
        }

        /// <summary>
        /// Returns a fresh collection of context menu items for a BI tree node, chosen by its
        /// ModelType, the current user's EditAccess flag and the node's software and connection
        /// flags. Items carry no Tag here, unlike GetMenuItemsGroup. Each call creates new
        /// RadMenuItem and Image objects, so two nodes never share menu elements.
        /// </summary>
        public MenuItemCollection GetMenuItems(BIModel model)
        {
            MenuItemCollection itemsCollection = new MenuItemCollection();
            string myImage = "/Selvivik.Controls;component/Resources/Icons/Folder.png";
            // A ModelType not listed among the cases skips every branch, and the method returns an
            // empty collection.
            switch (model.ModelType)
            {
                case BIModelType.Root:
                    RadMenuItem item1 = new RadMenuItem();
                    item1.Name = "AddBIConnection";
                    // Header text is looked up by message code in the shared message collection
                    // and converted with ToString, so menu labels follow that collection and are
                    // not fixed in code. Name is the item's identifier; Header is only the shown
                    // text.
                    item1.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV085").ToString();
                    // The icon is 15 by 15 with a 6-unit right margin, which spaces the icon from
                    // the header text. The relative pack path resolves against the
                    // Selvivik.Controls assembly.
                    item1.Icon = new Image() {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0,0,6,0),
                        Height = 15,
                        Width = 15
                    };

                    RadMenuItem item2 = new RadMenuItem();
                    item2.Name = "RefreshConnections";
                    item2.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV086").ToString();
                    item2.Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15
                    };

                    RadMenuItem item3 = new RadMenuItem();
                    item3.Name = "EditGroups";
                    item3.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV087").ToString();
                    item3.Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15
                    };
                    itemsCollection.Add(item1);
                    break;
                // Example: with EditAccess true the result is EditConnection, RefreshUser,
                // ResetConnection. With EditAccess false it is RefreshUser, ResetConnection.
                case BIModelType.BIConnection:
                    RadMenuItem menu1 = new RadMenuItem();
                    menu1.Name = "RefreshUser";
                    menu1.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV089").ToString();
                    menu1.Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15
                    };

                    // RefreshUser is created before this check but added after EditConnection when
                    // editing is allowed, so EditConnection leads the menu.
                    if (LoginCredentials.EditAccess)
                    {
                        RadMenuItem menu = new RadMenuItem();
                        menu.Name = "EditConnection";
                        menu.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV090").ToString();
                        menu.Icon = new Image()
                        {
                            Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                            Margin = new Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        itemsCollection.Add(menu);
                        itemsCollection.Add(menu1);
                    }
                    else
                    {
                        itemsCollection.Add(menu1);
                    }
                    // ResetConnection is added after the access-dependent items, so it is always
                    // the last entry of a connection menu.
                    RadMenuItem item4 = new RadMenuItem();
                    item4.Name = "ResetConnection";
                    item4.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1112").ToString();
                    item4.Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15
                    };
                    itemsCollection.Add(item4);
                    break;
                // Each item here depends on its own condition, so a group menu can hold from zero
                // to four items. Example: a CLASSIC group viewed without edit access over a
                // browser connection yields PurgeCache, Reconnect; with edit access it yields
                // EditUser, PurgeCache, Reconnect.
                case BIModelType.Group:
                    if (LoginCredentials.EditAccess)
                    {
                        RadMenuItem menu = new RadMenuItem();
                        menu.Name = "EditUser";
                        menu.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV092").ToString();
                        menu.Icon = new Image()
                        {
                            Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                            Margin = new Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        itemsCollection.Add(menu);

                        // EditSite needs both edit access and LumiraD, because this check is
                        // nested inside the EditAccess block.
                        if (model.BI_Type.softwareType == BISoftware.LumiraD)
                        {
                            RadMenuItem siteMenu = new RadMenuItem();
                            siteMenu.Name = "EditSite";
                            siteMenu.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV417").ToString();
                            siteMenu.Icon = new Image()
                            {
                                Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                                Margin = new Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            itemsCollection.Add(siteMenu);
                        }
                    }
                    // PurgeCache depends only on the software type being CLASSIC, so users without
                    // edit access still get it.
                    if (model.BI_Type.softwareType == BISoftware.CLASSIC)
                    {
                        RadMenuItem purgeMenu = new RadMenuItem();
                        purgeMenu.Name = "PurgeCache";
                        purgeMenu.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV339").ToString();
                        purgeMenu.Icon = new Image()
                        {
                            Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                            Margin = new Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        itemsCollection.Add(purgeMenu);
                    }
                    // Reconnect appears when either connection flag is set, and is added once even
                    // if both are true.
                    if (model.IsBrowserConnection || model.IsSeleniumConnection)
                    {
                        RadMenuItem menu2 = new RadMenuItem();
                        menu2.Name = "Reconnect";
                        menu2.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV336").ToString();
                        menu2.Icon = new Image()
                        {
                            Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                            Margin = new Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        itemsCollection.Add(menu2);
                    }
                    break;
                // Folder, Report, Document, Universe and SharedFolder nodes get an empty menu.
                // This includes every node AddBIFolders creates, given the types it assigns.
                case BIModelType.Folder:
                    break;
                case BIModelType.Report:
                    break;
                case BIModelType.Document:
                    break;
                case BIModelType.Universe:
                    break;
                case BIModelType.SharedFolder:
                    break;
            }
            return itemsCollection;
        }

        /// <summary>
        /// Builds the same items as GetMenuItems under the same conditions, in the same order, but
        /// sets each item's Tag to the node. A handler that receives the menu item can then read
        /// the node back from Tag. AddBIFolders stores this result in ContextMenuCollection_Group
        /// beside the untagged one.
        /// </summary>
        public MenuItemCollection GetMenuItemsGroup(BIModel model)
        {
            MenuItemCollection itemsCollection = new MenuItemCollection();
            string myImage = "/Selvivik.Controls;component/Resources/Icons/Folder.png";
            switch (model.ModelType)
            {
                case BIModelType.Root:
                    RadMenuItem item1 = new RadMenuItem();
                    item1.Name = "AddBIConnection";
                    // Tag holds a reference to the node object itself, so the item and the tree
                    // node refer to the same BIModel.
                    item1.Tag = model;
                    item1.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV085").ToString();
                    item1.Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15
                    };

                    RadMenuItem item2 = new RadMenuItem();
                    item2.Name = "RefreshConnections";
                    item2.Tag = model;
                    item2.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV086").ToString();
                    item2.Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15
                    };

                    RadMenuItem item3 = new RadMenuItem();
                    item3.Name = "EditGroups";
                    item3.Tag = model;
                    item3.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV087").ToString();
                    item3.Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15
                    };
                    itemsCollection.Add(item1);
                    break;
                case BIModelType.BIConnection:
                    RadMenuItem menu1 = new RadMenuItem();
                    menu1.Name = "RefreshUser";
                    menu1.Tag = model;
                    menu1.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV089").ToString();
                    menu1.Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15
                    };

                    // Same ordering as in GetMenuItems: EditConnection comes before RefreshUser
                    // only when editing is allowed, and ResetConnection follows in both cases.
                    if (LoginCredentials.EditAccess)
                    {
                        RadMenuItem menu = new RadMenuItem();
                        menu.Name = "EditConnection";
                        menu.Tag = model;
                        menu.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV090").ToString();
                        menu.Icon = new Image()
                        {
                            Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                            Margin = new Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        itemsCollection.Add(menu);
                        itemsCollection.Add(menu1);
                    }
                    else
                    {
                        itemsCollection.Add(menu1);
                    }
                    RadMenuItem item4 = new RadMenuItem();
                    item4.Name = "ResetConnection";
                    item4.Tag = model;
                    item4.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1112").ToString();
                    item4.Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15
                    };
                    itemsCollection.Add(item4);
                    break;
                case BIModelType.Group:
                    // Same rules as the Group case of GetMenuItems: EditUser and EditSite need
                    // edit access, PurgeCache needs only CLASSIC, and Reconnect needs a browser or
                    // Selenium connection.
                    if (LoginCredentials.EditAccess)
                    {
                        RadMenuItem menu = new RadMenuItem();
                        menu.Name = "EditUser";
                        menu.Tag = model;
                        menu.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV092").ToString();
                        menu.Icon = new Image()
                        {
                            Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                            Margin = new Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        itemsCollection.Add(menu);
                        if (model.BI_Type.softwareType == BISoftware.LumiraD)
                        {
                            RadMenuItem siteMenu = new RadMenuItem();
                            siteMenu.Name = "EditSite";
                            siteMenu.Tag = model;
                            siteMenu.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV417").ToString();
                            siteMenu.Icon = new Image()
                            {
                                Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                                Margin = new Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            itemsCollection.Add(siteMenu);
                        }
                    }
                    if (model.BI_Type.softwareType == BISoftware.CLASSIC)
                    {
                        RadMenuItem purgeMenu = new RadMenuItem();
                        purgeMenu.Name = "PurgeCache";
                        purgeMenu.Tag = model;
                        purgeMenu.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV339").ToString();
                        purgeMenu.Icon = new Image()
                        {
                            Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                            Margin = new Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        itemsCollection.Add(purgeMenu);
                    }
                    if (model.IsBrowserConnection || model.IsSeleniumConnection)
                    {
                        RadMenuItem menu2 = new RadMenuItem();
                        menu2.Name = "Reconnect";
                        menu2.Tag = model;
                        menu2.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV336").ToString();
                        menu2.Icon = new Image()
                        {
                            Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                            Margin = new Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        itemsCollection.Add(menu2);
                    }
                    break;
                case BIModelType.Folder:
                    break;
                case BIModelType.Report:
                    break;
                case BIModelType.Document:
                    break;
                case BIModelType.Universe:
                    break;
                case BIModelType.SharedFolder:
                    break;
            }
            return itemsCollection;
        }

        /// <summary>
        /// Builds the context menu for a database tree node. DBModel uses the BIModelType enum for
        /// its type, but only Root and DBConnection produce items. Every other type returns an
        /// empty collection. Items here get no Tag.
        /// </summary>
        public MenuItemCollection GetDBMenuItems(DBModel model)
        {
            MenuItemCollection itemsCollection = new MenuItemCollection();
            string myImage = "/Selvivik.Controls;component/Resources/Icons/Folder.png";
            switch (model.ModelType)
            {
                // The database root menu always holds two items, in this order: AddDBConnection
                // then RefreshDBConnections.
                case BIModelType.Root:
                    RadMenuItem item1 = new RadMenuItem();
                    item1.Name = "AddDBConnection";
                    item1.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV409").ToString();
                    item1.Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15
                    };

                    RadMenuItem item2 = new RadMenuItem();
                    item2.Name = "RefreshDBConnections";
                    item2.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV410").ToString();
                    item2.Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15
                    };
                    itemsCollection.Add(item1);
                    itemsCollection.Add(item2);
                    break;
                // Unlike BI connections, the edit item here does not check
                // LoginCredentials.EditAccess, so every user gets EditDBConnection.
                case BIModelType.DBConnection:
                    RadMenuItem menu4 = new RadMenuItem();
                    menu4.Name = "EditDBConnection";
                    menu4.Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV408").ToString();
                    menu4.Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(myImage, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15
                    };
                    itemsCollection.Add(menu4);
                    break;
            }
            return itemsCollection;
        }

        /// <summary>
        /// Returns the child collection of the BI connection whose Mapping equals the given value.
        /// Returns null when there are no connections, when no connection matches, or when the
        /// match is Alteryx and has no children.
        /// </summary>
        public BIModelCollection GetUserCollection(string mapping)
        {
            if (BIConnections.Children.Count > 0)
            {
                // With duplicate mappings, the first match in BIConnections.Children order wins. A
                // null mapping matches only a connection whose Mapping is also null.
                BIModel currentModel = BIConnections.Children.Where(c => c.Mapping == mapping).FirstOrDefault();
                if (currentModel != null)
                {
                    // Alteryx connections are answered with their first child wrapped in a new
                    // collection, not with the full child list.
                    if (currentModel.BI_Type.softwareType.Equals(BISoftware.ALTERYX))
                    {
                        if (currentModel.Children != null && currentModel.Children.Count > 0)
                        {
                            // Example: an Alteryx connection with children A and B yields a new
                            // BIModelCollection built from A only, and B is left out.
                            return new BIModelCollection(currentModel.Children[0]);
                        }
                    }
                    else
                    {
                        // For every other software type the caller gets the same collection object
                        // the node holds, not a separate one.
                        return currentModel.Children;
                    }
                }
            }
            // Callers have to handle null: no connections, no matching mapping, and an Alteryx
            // connection without children all end here.
            return null;
        }

        #endregion

        #region Client Test plans Refresh
        /// <summary>
        /// Reloads test plans for a repository and then orders each plan's children. tp_ids is
        /// refreshed first, and GetTestPlansRefresh is called only when at least one id is found.
        /// The sort over TestPlans runs whether or not anything was reloaded.
        /// </summary>
        private void LoadTestPlansRefresh(Repository repository, TestPlan tprs)
        {
            // Assigning through the tp_ids property raises a change notification on every call,
            // even when the ids are unchanged.
            tp_ids = GetTestPlanIds(repository);
            if (tp_ids.Count > 0)
            {
                GetTestPlansRefresh(repository, tp_ids, tprs);
            }

            // Each plan's Children is replaced with a new TestPlan_Collection rather than sorted
            // in place. Anything holding the old collection object keeps the old order.
            foreach (TestPlan item in TestPlans)
            {
                // Newest CreatedDate comes first. OrderByDescending is stable, so children with
                // equal dates keep their earlier relative order. Example: dates 1 Mar, 5 Mar, 1
                // Mar become 5 Mar, then the two 1 Mar children in their original order.
                var obj = item.Children.OrderByDescending(r => r.CreatedDate).AsEnumerable();
                item.Children = new TestPlan_Collection(obj);
            }
        }

        /// <summary>
        /// Test plan ids keyed and valued by string, as returned by GetTestPlanIds.
        /// </summary>
        public Dictionary<String, String> tp_ids
        {
            get { return _tp_ids; }
            set
            {
                _tp_ids = value;
                // The notification is raised unconditionally after storing the value, with no
                // equality check, so bound views refresh even when the same dictionary is assigned
                // again.
                OnPropertyChanged(() => tp_ids);
            }
        }
        #endregion
    }
}
