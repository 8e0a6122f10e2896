/*
 * Code-behind for a user control that lists the data models of the repository selected in its
 * MainControlViewModel data context, and opens a model editor for that repository. The refresh
 * button and the editor button both end by clearing Rule_Data_Models and replacing it with a fresh
 * list from DBManager. The editor button first builds a DBModel tree of the repository's objects
 * and their children on background tasks, then hands the tree, the object names and an owner list
 * to the editor. A grouping handler blocks grouping the grid by the Rule_bitool column and shows
 * an alert instead.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Controls.ViewModel;
using Selvivik.Data;
using Selvivik.Entities;
using Korzh.EasyQuery.ModelEditor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;





namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for DataModels.xaml
    /// </summary>
    public partial class DataModels : UserControl
    {
        public DataModels()
        {
            InitializeComponent();
        }




        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            // A DataContext of another type makes this cast throw, while a null DataContext
            // reaches the check below.
            MainControlViewModel mainControlViewModel = (MainControlViewModel)DataContext;
            if (mainControlViewModel != null && mainControlViewModel.TreeData.Rule_Data_Models != null)
            {
                // The old collection is cleared and then the property is replaced with a new list
                // for the selected repository. This only happens when a collection already exists.
                mainControlViewModel.TreeData.Rule_Data_Models.Clear();
                mainControlViewModel.TreeData.Rule_Data_Models = DBManager.GetAllDataModel(mainControlViewModel.TreeData.SelectedRepository);
            }
        }


        private void grid_TPS_Grouping(object sender, GridViewGroupingEventArgs e)
        {
            if (e.Action == GroupingEventAction.Place)
            {
                // Only Place actions are checked. The column is recognised by its binding path
                // text "[Rule_bitool]", so renaming that binding changes this check.
                if (((e.GroupDescriptor as ColumnGroupDescriptor).Column as GridViewDataColumn).DataMemberBinding.Path.Path.ToString() == "[Rule_bitool]")
                {
                    // Cancelling keeps the group from being applied. The alert text is looked up
                    // by code in the shared error message collection and shown through
                    // ApplicationDispatcher.
                    e.Cancel = true;
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV335"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    return;
                }
            }
        }

        /// <summary>
        /// This is an async void event handler, so exceptions cannot reach the caller. The catch
        /// below logs anything thrown, including errors from the awaited calls.
        /// </summary>
        private async void RadButton_DataModel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainControlViewModel mainControlViewModel = (MainControlViewModel)DataContext;
                if (mainControlViewModel != null)
                {
                    ModelEditorForm modeleditor = new ModelEditorForm();
                    Repository selectedRepository = mainControlViewModel.TreeData.SelectedRepository;
                    DBModel db_model_source = new DBModel();
                    db_model_source.CreateDBModel(selectedRepository);
                    db_model_source.DBType_Connection = selectedRepository.DBType_Connection;
                    // The id is read from the new editor instance before its constructor method
                    // runs. Later it names the SQLite file and sets the fourth editor argument,
                    // which is true only when the id is 0.
                    int DATAMODEL_ID = modeleditor.ModelId;
                    db_model_source.DataModelId = DATAMODEL_ID;
                    // These three server types register the repository with DBManager. They then
                    // take the connection string from the Databases entry keyed by the
                    // repository's display name.
                    if (selectedRepository.DBType == SupportedDBType.SqlServer || selectedRepository.DBType == SupportedDBType.Oracle || selectedRepository.DBType == SupportedDBType.Redshift)
                    {
                        DBManager.AddDatabase(selectedRepository);
                        Database hana_db = DBManager.Databases[selectedRepository.Display_name];
                        db_model_source.ConnectionString = hana_db.ConnectionString;
                    }
                    else
                    {
                        string path = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + DATAMODEL_ID + ".db").ToString();
                        string connectionString = "Data Source=" + path.ToString() + ";Version=3;New=False;Compress=True;";
                        db_model_source.ConnectionString = connectionString;
                        // For connection types other than SQL Server, Oracle and Redshift, the
                        // model reads a local SQLite file named by the model id; for example, id 0
                        // gives "SelvivikSQLLite0.db" under the Database folder, and "main" is
                        // SQLite's default schema name.
                        db_model_source.Owner_Name = "main";
                    }
                    var lst_owners = new List<string>();
                    // ExternalConnection falls into the SQLite branch above, so its first owner is
                    // "main". Redshift then replaces the list with the schema name alone. Other
                    // types append the repository user name unless it is already present. For
                    // example, an external connection with user "sa" gives ["main", "sa"].
                    if (selectedRepository.DBType == SupportedDBType.ExternalConnection && !lst_owners.Contains(db_model_source.Owner_Name))
                    {
                        lst_owners.Add(db_model_source.Owner_Name);
                    }
                    if (selectedRepository.DBType == SupportedDBType.Redshift)
                    {
                        lst_owners = new List<string>();
                        lst_owners.Add(selectedRepository.SchemaName);
                    }
                    else if (!lst_owners.Contains(db_model_source.Repository.UserName))
                        lst_owners.Add(db_model_source.Repository.UserName);

                    List<string> sourceObjectsDataModel = new List<string>();

                    List<DBModel> lst_data_objects = new List<DBModel>();
                    // Both branches load the top-level objects, record their names and fetch each
                    // object's children. The child queries are awaited one at a time, so the calls
                    // run in sequence rather than in parallel.
                    if (selectedRepository.DBType != SupportedDBType.ExternalConnection)
                    {
                        lst_data_objects = await Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(db_model_source));
                        foreach (var selectedObj in lst_data_objects)
                        {
                            sourceObjectsDataModel.Add(selectedObj.Name);
                            var objChildren = await Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(selectedObj));
                            selectedObj.Children = new DBModelCollection(objChildren);
                        }
                    }
                    else
                    {
                        var objChildren = await Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(db_model_source));
                        lst_data_objects = objChildren;
                        foreach (var selectedObj in objChildren)
                        {
                            sourceObjectsDataModel.Add(selectedObj.Name);
                            var innerobjChildren = await Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(selectedObj));
                            selectedObj.Children = new DBModelCollection(innerobjChildren);
                        }
                    }
                    // A null or empty result leaves Children as it was. Otherwise every top-level
                    // object is added under the source model, and Children is created first if it
                    // is missing.
                    if(lst_data_objects != null && lst_data_objects.Count > 0)
                    {
                        if(db_model_source.Children == null)
                        { db_model_source.Children = new DBModelCollection(); }
                        lst_data_objects.ForEach(f => db_model_source.Children.Add(f));
                    }
                    // After the editor call completes, the data model list is reloaded the same
                    // way the refresh button reloads it.
                    await modeleditor.ModelEditorFormConstructorMethod(false, db_model_source, sourceObjectsDataModel, DATAMODEL_ID != 0 ? false : true , lst_owners, false, "DBCOMP", 0, 0, DATAMODEL_ID);
                    mainControlViewModel.TreeData.Rule_Data_Models.Clear();
                    mainControlViewModel.TreeData.Rule_Data_Models = DBManager.GetAllDataModel(mainControlViewModel.TreeData.SelectedRepository);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the list refresh is skipped when an
                // earlier step fails.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
    }
}
