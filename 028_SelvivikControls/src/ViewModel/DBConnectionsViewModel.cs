/*
 * Backs the database-connections screen: its commands add, edit, delete and refresh connections
 * held in the shared TreeModelData singleton. Adding builds a DBModel, either cloned from the
 * first tree entry or new, and sets its connection type from the command parameter. It can turn a
 * GENERIC_JDBC model into an ETL or workschema subtype, then raises a navigation event carrying
 * the model. Editing raises the same event with a different name. Deleting asks for confirmation,
 * removes the connection on a background task, then rebuilds DB_Collection_List. Refresh and both
 * load hooks rebuild that list from the children of the first DB_Collection entry; errors are
 * logged and not rethrown.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Threading;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;

using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;

using Newtonsoft.Json;

namespace Selvivik.Controls.ViewModel
{
    public class DBConnectionsViewModel : ViewModelBase, IViewModel
    {

    #region Properties

        /// <summary>
        /// Created on the first get without a change notification; assigning a new instance through
        /// the setter does notify, so bindings switch to it.
        /// </summary>
        private IsBusyModel _Is_busyModel;
        public IsBusyModel Is_BusyModel
        {
            get
            {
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

        /// <summary>
        /// Lazily created as an empty collection on first read, so bindings never see null.
        /// </summary>
        private ObservableCollection<BISoftwareType> _supportedBiTools;
        public ObservableCollection<BISoftwareType> SupportedBiTools
		{
			get
			{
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

        #endregion Properties

        #region CommonModelProperties
        /// <summary>
        /// Every instance reads the same singleton, so changes made here are visible wherever
        /// TreeModelData.Instance is used; there is no setter or notification because the reference
        /// never changes.
        /// </summary>
        public TreeModelData TreeData
        {
            get { return TreeModelData.Instance; }
        }

        /// <summary>
        /// Not lazily created, unlike the properties above: it stays null until something assigns
        /// it.
        /// </summary>
        private AccessGroupsModelCollection _groupsCollection;
        public AccessGroupsModelCollection GroupsCollection
        {
            get { return this._groupsCollection; }
            set
            {
                _groupsCollection = value;
                OnPropertyChanged(() => GroupsCollection);
            }

        }
        #endregion

		#region ICommands
		/// <summary>
		/// Each command is built once on first access and forwards its raw parameter to the
		/// matching private action below.
		/// </summary>
		DelegateCommand _AddDBConnectionCommand;
        public DelegateCommand AddDBConnectionCommand
        {
            get
            {
                if (_AddDBConnectionCommand == null)
                {
                    _AddDBConnectionCommand = new DelegateCommand((param) => AddDBConnectionAction(param));
                }
                return _AddDBConnectionCommand;
            }
        }
        
        DelegateCommand _DeleteConnectionCommand;
        public DelegateCommand DeleteConnectionCommand
        {
            get
            {
                if (_DeleteConnectionCommand == null)
                {
                    _DeleteConnectionCommand = new DelegateCommand((param) => DeleteConnectionAction(param));
                }
                return _DeleteConnectionCommand;
            }
        }

        DelegateCommand _EditConnectionCommand;
        public DelegateCommand EditConnectionCommand
        {
            get
            {
                if (_EditConnectionCommand == null)
                {
                    _EditConnectionCommand = new DelegateCommand((param) => EditConnectionAction(param));
                }
                return _EditConnectionCommand;
            }
        }

        DelegateCommand _RefreshDBConnectionCommand;
        public DelegateCommand RefreshDBConnectionCommand
        {
            get
            {
                if (_RefreshDBConnectionCommand == null)
                {
                    _RefreshDBConnectionCommand = new DelegateCommand((param) => RefreshDBConnectionAction(param));
                }
                return _RefreshDBConnectionCommand;
            }
        }
        #endregion

        private ProgressBarItem _SelectedItem;
        public ProgressBarItem SelectedItem
        {
            get { return this._SelectedItem; }
            set
            {
                _SelectedItem = value;
                OnPropertyChanged(() => SelectedItem);
            }
        }

        public DBConnectionsViewModel()
        {

        }

        public void DisposeViewModel()
        {

        }

		#region ICommand Actions
        /// <summary>
        /// The parameter is a kind as text, or a MainControlViewModel. The model is handed to
        /// navigation handlers through the event and is not added to the tree here.
        /// </summary>
        private void AddDBConnectionAction(object obj)
        {
			try
			{
                // A null parameter gives an empty kind, which later skips the subtype conversion
                // entirely.
                string strDBType = obj != null ? obj.ToString().Trim() : string.Empty;
                DBModel model = new DBModel();
                DBModel FirstDB = TreeData.DB_Collection.FirstOrDefault();
                Random rand = new Random();
                // Random.Next excludes its upper bound, so the suffix lies in 999 to 999998. A new
                // Random is made on every call.
                int randomNumber = rand.Next(999, 999999);
                string newName = null;
                if (FirstDB != null)
                {
                    // The generated name is given to the clone only, so the template in the tree
                    // keeps its own name. Example: kind "ETL" with draw 4821 gives "ETL_4821".
                    newName = string.Format(strDBType.ToString() + "_{0}", randomNumber);
                }
                if (FirstDB != null)
                {
                    model = FirstDB.Clone() as DBModel;
                    model.Name = newName;

                    if (obj != null)
                    {
                        // Oracle survives only when the parameter is a MainControlViewModel.
                        // Otherwise TryParse overwrites it, and text that does not match a member
                        // by name (case-insensitive) leaves the enum's default value, not Oracle.
                        SupportedDBType_Connection dBType_Connection = SupportedDBType_Connection.Oracle;
                        if (!(obj is MainControlViewModel))
                        {
                            Enum.TryParse(obj.ToString(), true, out dBType_Connection);
                        }
                        
                        model.DBType_Connection = dBType_Connection;
                    }
                }
                else
                {
                    // With an empty tree there is no template, so newName stays null and the fresh
                    // model keeps whatever name DBModel starts with.
                    model = new DBModel();
                    if (obj != null)
                    {
                        SupportedDBType_Connection dBType_Connection = SupportedDBType_Connection.Oracle;
                        if (!(obj is MainControlViewModel))
                        {
                            Enum.TryParse(obj.ToString(), true, out dBType_Connection);
                        }
                        model.DBType_Connection = dBType_Connection;
                    }
                }
                // Conversion runs only when a kind was given and the chosen type is GENERIC_JDBC.
                // The kind is then compared exactly and case-sensitively, although the enum parse
                // above ignores case.
                if (!string.IsNullOrEmpty(strDBType))
                {
                    if (model.DBType_Connection == SupportedDBType_Connection.GENERIC_JDBC)
                    {
                        // A DBModel instance cannot be cast to a subtype, so it is serialized and
                        // read back as the subtype. This copies the JSON-serializable properties
                        // into a new object.
                        string serializedModel = JsonConvert.SerializeObject(model);

                        if (strDBType == "ETL")
                        {
                            model = JsonConvert.DeserializeObject<ETLDBModel>(serializedModel);
                            // ETL connections are forced to Oracle, replacing GENERIC_JDBC.
                            model.DBType_Connection = SupportedDBType_Connection.Oracle;
                            ((DBModel)model).IsETLModel = true;
                        }
                        else if(strDBType == "WORKSCHEMA")
                        {
                            model = JsonConvert.DeserializeObject<WorkschemaModel>(serializedModel);
                            SupportedDBType_Connection dBType_Connection = SupportedDBType_Connection.Oracle;
                            // A workschema connection takes its type from the selected
                            // repository's DBType, parsed by name. If that name is not a member,
                            // TryParse sets the enum default.
                            Enum.TryParse(TreeData.SelectedRepository.DBType.ToString(), true, out dBType_Connection);
                            ((DBModel)model).DBType_Connection = dBType_Connection;
                            ((DBModel)model).IsWorkschemaConnection = true;
                        }
                        else
                        {
                            ((DBModel)model).DBType_Connection = SupportedDBType_Connection.Oracle;
                        }
                    }
                }
                ProgressBarItem temp = new ProgressBarItem() { Text = "DB_NewConnection" };
                temp.Parameters.SetParameterValue("DB_NewConnection", model);
                // Handlers tell a new connection from an edit by the event name; the built model
                // travels in Data.
                EventsHandler.RaiseOnNavigate_DBConnections(this, new CommonEventArgs() {Name = "DB_NewConnection", Data = model });
            }
			catch(Exception ex)
			{
                // On any failure nothing is raised, so no navigation happens.
                Logger4Net.WriteException(ex);
			}
        }
        /// <summary>
        /// Awaited by DeleteConnectionAction. Removal runs on a thread-pool thread, then the list
        /// rebuild is dispatched through ApplicationDispatcher. Failures are caught here, so
        /// callers never see them: the alert and the log write both go through the dispatcher.
        /// </summary>
        public async Task RemoveDBConnectionFromDatabase(DBModel model)
        {
            try
            {

                await Task.Run(() =>
                {
                    TreeModelData.Instance.RemoveDBConnection(model);
                });
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    UpdateAllDBConnectionToNewParentConnection();
                });
            }
            catch (Exception ex)
            {
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV338"),
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);
                });
            }
        }

        /// <summary>
        /// async void, so it returns to the command at the first await. The busy indicator is
        /// raised before the type check and before the confirmation dialog, so it shows while the
        /// user decides. The finally block clears it on every path, including cancel and a
        /// parameter that is not a DBModel.
        /// </summary>
        private async void DeleteConnectionAction(object obj)
        {

            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Deleting Connection...");
                if (obj is DBModel)
                {
                   bool IsDBConnectionDeleted = Selvivik.Common.Controls.RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                    // The same message text serves as the prompt and is written to the debug log.
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                    if (IsDBConnectionDeleted)
                    {
                        await RemoveDBConnectionFromDatabase(obj as DBModel);
                        // Runs after removal completes. RefreshDBConnectionAction ignores its
                        // parameter, and it sets and clears the busy flag itself before this
                        // method's finally clears it again.
                        RefreshDBConnectionCommand.Execute("");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
		

        /// <summary>
        /// Passes the selected instance itself, not a clone, so whatever the handler changes is
        /// that tree object. Parameters that are not a DBModel are ignored.
        /// </summary>
        private  void EditConnectionAction(object obj)
        {
            try
            {
                if (obj is DBModel)
                {
                    DBModel dBModel = obj as DBModel;
                    EventsHandler.RaiseOnNavigate_DBConnections(this, new CommonEventArgs() { Name = "DB_EditConnection", Data = dBModel});
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Only a null DB_Collection is skipped. An empty one makes index 0 throw, which is logged,
        /// and the busy flag still clears.
        /// </summary>
        private void RefreshDBConnectionAction(object obj)
        {

            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading...");
                if (TreeData.DB_Collection != null)
				{
                    // Clearing empties the old list instance before the property is pointed at a
                    // new collection. Anything still holding the old instance sees it empty.
                    TreeData.DB_Collection_List.Clear();
                    DBModelCollection DB_List = TreeData.DB_Collection[0].Children;
                    TreeData.DB_Collection_List = new DBModelCollection(DB_List);
                }
            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    #endregion

    #region IViewModel Implementation
    /// <summary>
    /// IViewModel load hook. It repeats the refresh steps, with the same null-only check, so an
    /// empty DB_Collection throws at index 0 and the exception is logged.
    /// </summary>
    public void OnViewModelLoaded()
    {
        try
        {
                Is_BusyModel.SetBusyIndicator(true, "Loading...");
            if (TreeData.DB_Collection != null)
            {
                TreeData.DB_Collection_List.Clear();
                DBModelCollection DB_List = TreeData.DB_Collection[0].Children;
                TreeData.DB_Collection_List = new DBModelCollection(DB_List);
            }
        }
        catch (Exception ex)
        {
            Logger4Net.WriteException(ex);
        }
        finally
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        }

        /// <summary>
        /// Same rebuild as OnViewModelLoaded, for callers that reload an already loaded view.
        /// </summary>
        public void RefreshModelLoaded()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading...");
                if (TreeData.DB_Collection != null)
                {
                    TreeData.DB_Collection_List.Clear();
                    DBModelCollection DB_List = TreeData.DB_Collection[0].Children;
                    TreeData.DB_Collection_List = new DBModelCollection(DB_List);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }

        }

        /// <summary>
        /// Unlike the other rebuilds, this one also checks Count, so an empty tree leaves
        /// DB_Collection_List untouched instead of throwing. It sets no busy indicator. It is
        /// dispatched from RemoveDBConnectionFromDatabase after the removal task finishes.
        /// </summary>
        private void UpdateAllDBConnectionToNewParentConnection()
		{
			try
			{
                if (TreeData.DB_Collection != null && TreeData.DB_Collection.Count > 0)
                {
                    TreeData.DB_Collection_List.Clear();
                    DBModelCollection DB_List = TreeData.DB_Collection[0].Children;
                    TreeData.DB_Collection_List = new DBModelCollection(DB_List);
                }
            }
			catch(Exception ex)
			{
                Logger4Net.WriteException(ex);
			}
        }
        #endregion
    }

}
