/*
 * Backs the screen that lists, adds, clones, edits and deletes BI data-source connections for the
 * repository selected in the shared TreeModelData singleton. Command properties lazily wrap
 * private actions. The add, add-user and edit actions only raise navigation events that carry a
 * BIModel, while the clone, delete and refresh actions change the tree and database directly.
 * BICollection is read from the first root node of the tree, and the actions reassign it to raise
 * a change notification. FillSupportedBiTools must run, through OnViewModelLoaded or
 * RefreshModelLoaded, before SupportedBiTools holds any tools.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;


using Telerik.Windows.Controls;

namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// This is a Business Intelligence Connection View Model.
    /// It contains data and logic related to BI Connections of the selected repository.
    /// </summary>
    public class BIConnectionsViewModel : ViewModelBase, IViewModel
    {
        #region Constructor

        /// <summary>Constructor for this ViewModel.</summary>
        public BIConnectionsViewModel()
        {
        }

        #endregion

        #region Variables

        /// <summary>
        /// Created on the first read of Is_BusyModel, so bindings get an indicator without any
        /// setup.
        /// </summary>
        private IsBusyModel _Is_busyModel;

        /// <summary>
        /// Filled only by FillSupportedBiTools and used as the list of tools a new connection can
        /// be created for.
        /// </summary>
        private ObservableCollection<BISoftwareType> _supportedBiTools;

        /// <summary>
        /// Stays null until SaveToDataBase rebuilds it from the login's access groups.
        /// </summary>
        private AccessGroupsModelCollection _groupsCollection;

        /// <summary>
        /// Overwritten on every read of BICollection, so a value stored by the setter is not kept
        /// for later reads.
        /// </summary>
        private BIModelCollection _BICollection;

        /// <summary>
        /// The command fields below are each created once, on the first read of their property, and
        /// then reused.
        /// </summary>
        private DelegateCommand _AddNewBIUserCommand;

        private DelegateCommand _addNewBIConnectionCommand;

        private DelegateCommand _DeleteUserCommand;

        private DelegateCommand _DeleteConnectionCommand;

        private DelegateCommand _EditConnectionCommand;

        private DelegateCommand _CloneConnectionCommand;

        private DelegateCommand _RefreshBIConnectionCommand;

        /// <summary>
        /// Backing field for SelectedItem; no method in this class reads it.
        /// </summary>
        private ProgressBarItem _SelectedItem;

        #endregion

        #region Properties

        /// <summary>Contains Busy Indicator Data</summary>
        /// <value><see cref="IsBusyModel"/></value>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                // Lazy creation means the getter returns null only if the setter has been given
                // null.
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;

                OnPropertyChanged(() => Is_BusyModel);
            }
        }

        /// <summary>Contains Data about the BI Tools</summary>
        /// <value>A collection of <see cref="BISoftwareType"/></value>
        public ObservableCollection<BISoftwareType> SupportedBiTools
        {
            get
            {
                // As with the busy model, bindings get an empty collection before
                // FillSupportedBiTools has run.
                if (_supportedBiTools == null)
                {
                    _supportedBiTools = new ObservableCollection<BISoftwareType>();
                }
                return _supportedBiTools;
            }
            set
            {
                _supportedBiTools = value;

                OnPropertyChanged(() => SupportedBiTools);
            }
        }
        /// <summary>Treedata ViewModel Property.</summary>
        /// <value>Instance of <see cref="TreeData"/></value>
        public TreeModelData TreeData
        {
            get
            {
                // There is no backing field, so every instance of this view model works on the
                // same tree singleton.
                return TreeModelData.Instance;
            }
        }

        /// <summary>Current Repository Groups Data.</summary>
        /// <value>Instance of <see cref="GroupsCollection"/></value>
        public AccessGroupsModelCollection GroupsCollection
        {
            get
            {
                return _groupsCollection;
            }
            set
            {
                _groupsCollection = value;
                OnPropertyChanged(() => GroupsCollection);
            }
        }

        /// <summary>Data for the Business Intelligence Data Source Connections.</summary>
        /// <value>An instance of <see cref="BIModelCollection" />.</value>
        public BIModelCollection BICollection
        {
            get
            {
                // Starts from a new empty collection, so when the tree has no root node the view
                // binds to an empty list rather than null.
                _BICollection = new BIModelCollection();
                // Only the children of the first root node are shown; any other roots are ignored.
                if (TreeModelData.Instance.Collection.FirstOrDefault() != null)
                {
                    _BICollection =
                        TreeModelData.Instance.Collection.FirstOrDefault().Children;
                }

                return _BICollection;
            }
            set
            {
                // The next read rebuilds the value from the tree anyway, so the actions assign
                // this property to make the view read it again.
                _BICollection = value;
                OnPropertyChanged(() => BICollection);
            }
        }

        /// <summary>Add a new BI user</summary>
        /// <value><see cref="DelegateCommand"/></value>
        public DelegateCommand AddNewBIUserCommand
        {
            get
            {
                if (_AddNewBIUserCommand == null)
                {
                    // The command parameter from the view reaches the action as obj.
                    _AddNewBIUserCommand = new DelegateCommand(AddNewBIUserAction);
                }
                return _AddNewBIUserCommand;
            }
        }

        /// <summary>Add a new Connection</summary>
        /// <value><see cref="DelegateCommand"/></value>
        public DelegateCommand AddNewBIConnectionCommand
        {
            get
            {
                if (_addNewBIConnectionCommand == null)
                {
                    _addNewBIConnectionCommand = new DelegateCommand(AddNewBIConnectionAction);
                }
                return _addNewBIConnectionCommand;
            }
        }

        /// <summary>Delete a user</summary>
        /// <value><see cref="DelegateCommand"/></value>
        public DelegateCommand DeleteUserCommand
        {
            get
            {
                if (_DeleteUserCommand == null)
                {
                    _DeleteUserCommand = new DelegateCommand(DeleteUserAction);
                }
                return _DeleteUserCommand;
            }
        }

        /// <summary>Delete a Connection</summary>
        /// <value><see cref="DelegateCommand"/></value>
        public DelegateCommand DeleteConnectionCommand
        {
            get
            {
                if (_DeleteConnectionCommand == null)
                {
                    _DeleteConnectionCommand = new DelegateCommand(DeleteConnectionAction);
                }
                return _DeleteConnectionCommand;
            }
        }

        /// <summary>Edit a Connection</summary>
        /// <value><see cref="DelegateCommand"/></value>
        public DelegateCommand EditConnectionCommand
        {
            get
            {
                if (_EditConnectionCommand == null)
                {
                    _EditConnectionCommand = new DelegateCommand(EditConnectionAction);
                }
                return _EditConnectionCommand;
            }
        }

        /// <summary>Clone an existing connection</summary>
        /// <value><see cref="DelegateCommand"/></value>
        public DelegateCommand CloneConnectionCommand
        {
            get
            {
                if (_CloneConnectionCommand == null)
                {
                    _CloneConnectionCommand = new DelegateCommand(CloneConnectionAction);
                }
                return _CloneConnectionCommand;
            }
        }

        /// <summary>Refresh the Connections</summary>
        /// <value><see cref="DelegateCommand"/></value>
        public DelegateCommand RefreshBIConnectionCommand
        {
            get
            {
                if (_RefreshBIConnectionCommand == null)
                {
                    _RefreshBIConnectionCommand = new DelegateCommand(RefreshBIConnectionAction);
                }
                return _RefreshBIConnectionCommand;
            }
        }

        public ProgressBarItem SelectedItem
        {
            get
            {
                return _SelectedItem;

            }
            set
            {
                _SelectedItem = value;
                OnPropertyChanged(() => SelectedItem);

            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// obj is the tool label from a button. The first root node is cloned as a template, given
        /// a unique name built from the label, and passed on in a BI_NewConnection navigation
        /// event. Nothing is saved here. The view that handles the event does the saving.
        /// </summary>
        private void AddNewBIConnectionAction(object obj)
        {
            try
            {
                // With an empty tree, FirstOrDefault returns null, the Clone call throws, and the
                // catch below only logs the failure.
                var Conn = TreeData.Collection.FirstOrDefault().Clone() as BIModel;
                Random myRandom = new Random();
                // Next(999, 999999) gives a number from 999 to 999998, so a label of "tableau"
                // gives a name such as "TABLEAU_4821".
                int random = myRandom.Next(999, 999999);
                Conn.Name = String.Format(obj.ToString().ToUpper() + "_{0}", random);
                // Each retry appends a new suffix to the current name rather than to the label, so
                // one clash turns "TABLEAU_4821" into a name such as "TABLEAU_4821_73305".
                while (DBManager.ConnectionNameExists(Conn))
                {
                    random = myRandom.Next(999, 999999);
                    Conn.Name = String.Format(Conn.Name + "_{0}", random);
                }

                // The labels are the tool names FillSupportedBiTools gives the buttons. A name
                // that matches no case keeps the software type copied from the cloned root.
                switch (obj.ToString().ToUpper())
                {
                    case "OBIEE":
                        Conn.BI_Type.softwareType = BISoftware.OBIEE;
                        break;
                    case "TABLEAU":
                        Conn.BI_Type.softwareType = BISoftware.TABLEAU;
                        break;
                    case "BUSINESS_OBJECTS":
                        Conn.BI_Type.softwareType = BISoftware.BUSINESS_OBJECTS;
                        break;
                    case "COGNOS":
                        Conn.BI_Type.softwareType = BISoftware.COGNOS;
                        break;
                    case "MICROSTRATEGY":
                        Conn.BI_Type.softwareType = BISoftware.MICROSTRATEGY;
                        break;
                    case "BI_PUBLISHER":
                        Conn.BI_Type.softwareType = BISoftware.BI_PUBLISHER;
                        break;
                    case "POWER_BI":
                        Conn.BI_Type.softwareType = BISoftware.POWER_BI;
                        break;
                }


                if (Conn != null)
                {
                    // The connection is handed to whichever handler listens for BI_NewConnection;
                    // this class does not change the tree for a new connection.
                    EventsHandler
                         .RaiseOnNavigate_BIConnections(this,
                                                        new CommonEventArgs
                                                        {
                                                            Name = "BI_NewConnection",
                                                            Data = Conn
                                                        });

                }

            }
            catch (Exception ex)
            {
                // Failures here are only logged, and the user sees no alert.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Writes the group mappings first and then creates the connection record. Only groups
        /// whose IsSelected is true are passed to the mapping call.
        /// </summary>
        private void SaveToDataBase(BIModel bIModel)
        {
            try
            {
                GroupsCollection = new AccessGroupsModelCollection(TreeModelData.Instance.LoginCredentials.AccessGroups.ToList());

                DBManager.SaveConnetionMappings(bIModel, GroupsCollection.Where(g => g.IsSelected).ToList());
                DBManager.CreateBIConnection(bIModel);
            }
            catch (Exception ex)
            {
                // The exception is shown and logged but not rethrown, so SaveConnection goes on to
                // add the node to the tree even when this save failed.
                RadWindow.Alert(new DialogParameters
                {
                    Content = ex.Message,
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs to the end on the caller's thread because it contains no await. It turns the busy
        /// indicator on, saves the connection and adds the node to two tree lists. It leaves
        /// turning the indicator off to the caller.
        /// </summary>
        private async Task SaveConnection(BIModel BIConnection)
        {
            try
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(true, "Refreshing Connections");
                });
                // Mapping is set to the name before the save, so the stored record carries it.
                BIConnection.Mapping = BIConnection.Name;

                SaveToDataBase(BIConnection);
                // The context menu is built after the save, once the node is final, and before the
                // node is shown in the tree.
                BIConnection.ContextMenuCollection
                   = TreeModelData.Instance.GetMenuItems(BIConnection);
                // The node is registered in the BI collection and also appended to the
                // BIConnections node's children, so both views of the tree see it.
                TreeModelData.Instance.AddToBICollection(BIConnection);
                TreeModelData.Instance.BIConnections.Children.Add(BIConnection);
            }
            catch (Exception ex)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = ex.Message,
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Clones a saved connection under a new unique name, saves it as a new record, and then
        /// reloads the tree. The finally block clears the busy indicator on every path, including
        /// when obj is not a BIModel.
        /// </summary>
        private async void CloneConnectionAction(object obj)
        {


            try
            {
                if (obj is BIModel)
                {


                    Is_BusyModel.SetBusyIndicator(true, "Cloning Connection");

                    var BIConnection = (obj as BIModel).Clone() as BIModel;

                    // Only connections that already have a database id are cloned; for any other
                    // model the action just shows and then clears the busy indicator.
                    if (BIConnection.Id > 0)
                    {
                        // Setting the id to 0 makes the save treat the copy as a new record. For
                        // example, "Sales" with id 12 becomes a new "Sales_52310".
                        BIConnection.Id = 0;
                        Random myRandom = new Random();
                        int random = myRandom.Next(999, 999999);
                        BIConnection.Name = String.Format(BIConnection.Name + "_{0}", random);
                        while (DBManager.ConnectionNameExists(BIConnection))
                        {
                            random = myRandom.Next(999, 999999);
                            BIConnection.Name = String.Format(BIConnection.Name + "_{0}", random);
                        }

                        await SaveConnection(BIConnection);
                        // Reloading the tree from the repository makes the displayed nodes match
                        // what the database now holds.
                        RefreshBIConnectionAction("");
                    }
                }
            }
            catch (Exception ex)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = ex.Message,
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }



        /// <summary>
        /// Deletes one user node after the user confirms. When the user is the last child of its
        /// connection, the whole connection is removed instead. The tree is reassigned afterwards
        /// so the view redraws.
        /// </summary>
        public void DeleteUserAction(object obj)
        {
            try
            {
              
                if (obj is BIModel)
                {
                    var Delete_Model = obj as BIModel;


                    // The confirmation text is the message stored under that code, and the same
                    // text is logged at Info level before the answer is known.
                    var result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV049").ToString());
                    if (!result)
                    {
                        // Cancelling returns before anything is changed.
                        return;
                    }
                    if (Delete_Model.Parent != null)
                    {
                        // Only nodes whose parent is a User node are removed. For any other node
                        // nothing is dropped, but the collection is still reassigned below.
                        if (Delete_Model.Parent.ModelType == BIModelType.User)
                        {
                            // If the parent has 3 children, only this user is dropped; if it has
                            // 1, the parent connection itself is removed.
                            if (Delete_Model.Parent.Children.Count > 1)
                            {
                                TreeModelData.Instance.DropUser(Delete_Model);
                            }
                            else
                            {
                                TreeModelData.Instance.RemoveBiConnection(Delete_Model.Parent);
                            }
                        }
                    }


                    // The reassignment runs on the dispatcher because it raises a notification
                    // that the bound view reacts to.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        BICollection =
                           TreeData.Collection.FirstOrDefault().Children;
                    });
                }
            }
            catch (Exception ex)
            {

                RadWindow.Alert(new DialogParameters
                {
                    Content = ex.Message,
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Deletes a connection after the user confirms. The busy indicator is set first and
        /// cleared in the finally block, which also runs when the user cancels, because that return
        /// is inside the try.
        /// </summary>
        public void DeleteConnectionAction(object obj)
        {
            try
            {
                if (obj is BIModel)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Deleting Connection...");

                    var Delete_Model = obj as BIModel;

                    var result = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                    if (!result)
                    {
                        return;
                    }

                    if (Delete_Model.Parent != null)
                    {
                        // The branches for a Connection parent and for a User parent do the same
                        // work.
                        if (Delete_Model.Parent.ModelType == BIModelType.Connection)
                        {
                            // When the model has more than one child, only the child whose name
                            // equals the model's name is dropped. Otherwise the whole connection
                            // is removed.
                            if (Delete_Model.Children.Count > 1)
                            {
                                TreeModelData.Instance.DropUser(
                                    Delete_Model.Children.Where(r => r.Name ==
                                    Delete_Model.Name).FirstOrDefault());
                            }
                            else
                            {
                                TreeModelData.Instance
                                 .RemoveBiConnection(Delete_Model);
                            }

                        }
                        else if (Delete_Model.Parent.ModelType == BIModelType.User)
                        {
                            if (Delete_Model.Children.Count > 1)
                            {
                                TreeModelData.Instance.DropUser(
                                    Delete_Model.Children.Where(r => r.Name ==
                                    Delete_Model.Name).FirstOrDefault());
                            }
                            else
                            {
                                TreeModelData.Instance
                                            .RemoveBiConnection(Delete_Model);
                            }

                        }
                    }

                    // The view redraws from the tree after the removal.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        BICollection =
                            TreeData.Collection.FirstOrDefault().Children;
                    });
                }
            }
            catch(System.Exception Ex)
            {
                // The alert and the log call are dispatched, so they run through the application
                // dispatcher whatever thread reaches this catch.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV338"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(Ex);
                });
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Changes nothing itself; it raises BI_New_User_Connection with the model so the handling
        /// view can collect the new user's details.
        /// </summary>
        private void AddNewBIUserAction(object obj)
        {
            try
            {
                if (obj is BIModel)
                {
                    var model = obj as BIModel;

                    EventsHandler
                         .RaiseOnNavigate_BIConnections(this,
                                                        new CommonEventArgs
                                                        {
                                                            Name = "BI_New_User_Connection",
                                                            Data = model
                                                        });

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Like AddNewBIUserAction, it only raises a navigation event, here BI_EditConnection, and
        /// leaves the edit to its handler.
        /// </summary>
        private void EditConnectionAction(object obj)
        {
            try
            {
                if (obj is BIModel)
                {
                    var model = obj as BIModel;

                    EventsHandler
                         .RaiseOnNavigate_BIConnections(this,
                                                        new CommonEventArgs
                                                        {
                                                            Name = "BI_EditConnection",
                                                            Data = model
                                                        });

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }



        public void DisposeViewModel()
        {
        }

        /// <summary>
        /// The busy flag, both loads and the reassignment of BICollection are passed to the
        /// dispatcher in one call. Connections are loaded with the true flag first, and then the BI
        /// tree data is built from them. The finally block dispatches a separate call that turns
        /// the indicator off.
        /// </summary>
        private async void RefreshBIConnectionAction(object obj)
        {
            try
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(true, "Refreshing Connections");
                    TreeData.LoadBiConnections(TreeModelData.Instance.SelectedRepository, true);
                    TreeData.LoadBIConnectionsTreeData(TreeModelData.Instance.SelectedRepository);
                    BICollection =
                        TreeData.Collection.FirstOrDefault().Children;
                });

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false, "Refreshing Connections");
                });
            }
        }


        /// <summary>
        /// Builds the tool list from the repository's comma-separated SoftwareTypes. Each entry is
        /// trimmed and upper-cased and then compared with seven known names, and entries that match
        /// none are skipped. For example, " tableau,Cognos,," gives TABLEAU then COGNOS, in string
        /// order rather than by their fixed numbers 3 and 2.
        /// </summary>
        private void FillSupportedBiTools()
        {
            try
            {
                ObservableCollection<BISoftwareType> BISoftwareTypes = new ObservableCollection<BISoftwareType>();
                // RemoveEmptyEntries drops the empty pieces from trailing or doubled commas. A
                // null SoftwareTypes throws here, so the catch logs it and SupportedBiTools keeps
                // its old value.
                var arr = TreeModelData.Instance.SelectedRepository.SoftwareTypes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                // Split never returns null, so only an empty result, such as from an empty string,
                // reaches the else branch.
                if (arr!=null && arr.Length>0)
                {
                    // An entry that is listed twice is added twice.
                    foreach(var SoftwareType in arr)
                    {
                        if(SoftwareType.ToString().ToUpper().Trim()== "OBIEE")
                        {
                            BISoftwareTypes.Add(new BISoftwareType(0, BISoftware.OBIEE, "OBIEE", true));
                        }
                        if (SoftwareType.ToString().ToUpper().Trim() == "BUSINESS_OBJECTS")
                        {
                            BISoftwareTypes.Add(new BISoftwareType(1, BISoftware.BUSINESS_OBJECTS, "BUSINESS_OBJECTS", true));
                        }
                        if (SoftwareType.ToString().ToUpper().Trim() == "COGNOS")
                        {
                            BISoftwareTypes.Add(new BISoftwareType(2, BISoftware.COGNOS, "COGNOS", true));
                        }
                        if (SoftwareType.ToString().ToUpper().Trim() == "TABLEAU")
                        {
                            BISoftwareTypes.Add(new BISoftwareType(3, BISoftware.TABLEAU, "TABLEAU", true));
                        }
                        if (SoftwareType.ToString().ToUpper().Trim() == "BI_PUBLISHER")
                        {
                            BISoftwareTypes.Add(new BISoftwareType(4, BISoftware.BI_PUBLISHER, "BI_PUBLISHER", true));
                        }
                        if (SoftwareType.ToString().ToUpper().Trim() == "MICROSTRATEGY")
                        {
                            BISoftwareTypes.Add(new BISoftwareType(5, BISoftware.MICROSTRATEGY, "MICROSTRATEGY", true));
                        }
                        if (SoftwareType.ToString().ToUpper().Trim() == "POWER_BI")
                        {
                            BISoftwareTypes.Add(new BISoftwareType(6, BISoftware.POWER_BI, "POWER_BI", true));
                        }
                    }
                }
                else
                {
                    // With no tool names at all, OBIEE is offered as the only tool.
                    BISoftwareTypes.Add(new BISoftwareType(0, BISoftware.OBIEE, "OBIEE", true));
                }
                // Assigning a whole new collection raises one change notification instead of one
                // per added tool.
                SupportedBiTools = BISoftwareTypes;
            }
            catch (System.Exception Ex)
            {
                Logger4Net.WriteException(Ex);
            }
        }

        /// <summary>
        /// Called when the view loads. It wraps FillSupportedBiTools in its own catch, although
        /// that method already logs its own errors.
        /// </summary>
        public void OnViewModelLoaded()
        {
            try
            {
                FillSupportedBiTools();
            }
            catch (System.Exception Ex)
            {
                Logger4Net.WriteException(Ex);
            }
        }

        /// <summary>
        /// Refills the tool list, for example after the selected repository changes; it has no
        /// catch of its own.
        /// </summary>
        public void RefreshModelLoaded()
        {
            FillSupportedBiTools();
        }
        /// <summary>
        /// Disposes all Selenium driver pools and then ends every process named chromedriver on the
        /// machine, including ones this application did not start.
        /// </summary>
        private async Task KillChromeDrivers()
        {
            SeleniumDriverPoolManager.Instance.DisposeAllPools();
            // SuppressFinalize stops the runtime from calling the pool manager's finalizer after
            // its pools have been disposed here.
            GC.SuppressFinalize(SeleniumDriverPoolManager.Instance);
            try
            {
                var processes = Process.GetProcessesByName("chromedriver");
                foreach (var process in processes)
                {
                    // If killing the process tree fails, the code tries again by ending process
                    // trees by name.
                    try {   ProcessUtilities.KillProcessTree(process); }
                    catch { ProcessUtilities.EndProcessTree(process.ProcessName); }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Reloads the connections and the full tree for the selected repository on a pool thread.
        /// The busy indicator is switched on the dispatcher. Once that work ends, a background
        /// thread cleans up chromedriver processes.
        /// </summary>
        internal async void RefreshBIConnections()
        {
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Method Entry:");
            var getAllBiDetails = Task.Run(() =>
            {
                try
                {
                    // The busy indicator belongs to the UI, so it is changed through the
                    // dispatcher from inside Task.Run.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Refreshing Connections");
                    });

                    // Connections are loaded before LoadTreeData builds the tree from them.
                    TreeData.LoadBiConnections(TreeModelData.Instance.SelectedRepository, true);
                    TreeData.LoadTreeData(TreeModelData.Instance.SelectedRepository);
                    // The pools are disposed here on the pool thread, and again in
                    // KillChromeDrivers before the processes are ended.
                    SeleniumDriverPoolManager.Instance.DisposeAllPools();
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                    });
                }
                catch (Exception ex)
                {
                    // On failure the indicator is cleared and the exception is logged on the
                    // dispatcher, so the task itself finishes without a fault.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                        Logger4Net.WriteException(ex);
                    });
                }
            });

            await getAllBiDetails;
            // The process cleanup runs on its own thread after the reload has finished.
            // IsBackground lets the application exit without waiting for it.
            Thread chromeDriver = new Thread(() => KillChromeDrivers());
            chromeDriver.IsBackground = true;
            chromeDriver.Start();
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Method Exit:");

        }

        /// <summary>
        /// Removes the connection through TreeModelData and then takes the node out of the first
        /// root's children so the view drops it.
        /// </summary>
        public void RemoveConnectionFromDatabase(BIModel model)
        {
            try
            {
                TreeModelData.Instance.RemoveBiConnection(model);
                TreeData.Collection.FirstOrDefault().Children.Remove(model);
            }
            catch(System.Exception Ex)
            {
                // Like DeleteConnectionAction, it shows the message stored under 0xBIV338 and logs
                // the exception on the dispatcher.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV338"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(Ex);
                });
            }
        }
        /// <summary>
        /// Round-trips the model through Newtonsoft JSON and reads the copy's DisplayName. Any
        /// failure in serialising or deserialising lands in the catch, which shows the message
        /// stored under 0xBIV443.
        /// </summary>
        public async void Export_Connection(BIModel menu)
        {
            try
            {
                string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(menu);
                // Newtonsoft turns a null model into the text "null", which deserialises to null.
                // Reading DisplayName then throws, and the alert below is shown.
                jsonString = jsonString ?? "";

                var menuTemp = Newtonsoft.Json.JsonConvert.DeserializeObject<BIModel>(jsonString);

                var name = menuTemp.DisplayName;

            }

            catch (System.Exception Ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV443"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(Ex);
                });

            }
        }
        #endregion
    }
}
