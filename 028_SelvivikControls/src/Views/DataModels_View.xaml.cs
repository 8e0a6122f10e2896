/*
 * Hosts a grid of data models for the repository selected in a MainControlViewModel, and lets the
 * user reload that grid or open the EasyQuery model editor. The editor button builds a DBModel
 * from the selected repository and resolves its connection string and schema user list. It then
 * loads two levels of child objects on background tasks, hands everything to ModelEditorForm, and
 * reloads Rule_Data_Models from DBManager once the editor call completes. The grouping handler
 * blocks grouping on one bound column. Every handler reads its view model from DataContext, so
 * InitializeViewSource or the DataSource setter has to run first.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;
using Selvivik.Data;
using Korzh.EasyQuery.ModelEditor;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using System;

namespace Selvivik.Controls.Views
{
    public partial class DataModels_View : UserControl, IView
    {
        #region Constructor

        public DataModels_View()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Exposes DataContext through the IView contract; the getter's cast throws if DataContext
        /// holds an object that is not an IViewModel.
        /// </summary>
        public IViewModel DataSource
        {
            get { return (IViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        #endregion

        #region Public Method

        public void InitializeViewSource()
        {
            // Replaces whatever DataContext held with a new MainControlViewModel, so any tree data
            // loaded before is dropped.
            this.DataContext = new MainControlViewModel(); ;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Empty body, so the step passed in has no effect on this view.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem step)
        {
        }

        #endregion

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            // DataContext must be a MainControlViewModel or null; a null context or a null
            // Rule_Data_Models skips the reload and leaves the grid as it is.
            var viewmodel = (MainControlViewModel)DataContext;
            if (viewmodel != null && viewmodel.TreeData.Rule_Data_Models != null)
            {
                // Clears the old collection before assigning the new one that is fetched for the
                // currently selected repository.
                viewmodel.TreeData.Rule_Data_Models.Clear();
                viewmodel.TreeData.Rule_Data_Models = DBManager.GetAllDataModel(viewmodel.TreeData.SelectedRepository);
            }
        }

        private void grid_TPS_Grouping(object sender, Telerik.Windows.Controls.GridViewGroupingEventArgs e)
        {
            // Only the Place action is checked, so removing or moving existing groups is never
            // blocked.
            if(e.Action == Telerik.Windows.Controls.GroupingEventAction.Place)
            {
                // Compares the exact binding path text "[Rule_bitool]", which is an indexer path;
                // grouping by any other column goes ahead normally.
                if ((((e.GroupDescriptor as Telerik.Windows.Controls.GridView.ColumnGroupDescriptor).Column as Telerik.Windows.Controls.GridViewDataColumn).DataMemberBinding.Path.Path.ToString()) == "[Rule_bitool]")
                {
                    // Cancelling first keeps the grid ungrouped; the alert is queued through
                    // ApplicationDispatcher, shows the message stored under code 0xBIV335 and is
                    // owned by the main window.
                    e.Cancel = true;
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV335").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                }
            }
        }

        private async void RadButton_DataModel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var viewmodel = (MainControlViewModel)this.DataContext;
                if(viewmodel != null)
                {
                    // The editor is created before the model so that its ModelId can seed the
                    // DBModel, the SQLite file name and the final editor call.
                    ModelEditorForm modelEditorForm = new ModelEditorForm();
                    var repository = viewmodel.TreeData.SelectedRepository;
                    var db_model_source = new DBModel();
                    db_model_source.CreateDBModel(repository);
                    db_model_source.DBType_Connection = repository.DBType_Connection;
                    int editorDataModelId = modelEditorForm.ModelId;
                    db_model_source.DataModelId = editorDataModelId;

                    // Oracle, SQL Server and Snowflake use the registered connection for the
                    // repository; every other type is pointed at a local SQLite file keyed by the
                    // editor model id, for example id 0 gives SelvivikSQLLite0.db under the
                    // Database folder.
                    if (repository.DBType == SupportedDBType.Oracle || repository.DBType == SupportedDBType.SqlServer || repository.DBType == SupportedDBType.SnowFlake)
                    {
                        // Registers the repository with DBManager, whose Databases dictionary is
                        // keyed by Display_name, and then copies that entry's connection string.
                        DBManager.AddDatabase(repository);
                        db_model_source.ConnectionString = DBManager.Databases[repository.Display_name].ConnectionString;
                    }
                    else
                    {
                        var dataBaseSqliteFileName = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + editorDataModelId + ".db").ToString();
                        String sqlliteConnString = "Data Source=" + dataBaseSqliteFileName.ToString() + ";Version=3;New=False;Compress=True;";
                        db_model_source.ConnectionString = sqlliteConnString;
                        // Repositories that are not Oracle, SQL Server or Snowflake use main as
                        // the owner name.
                        db_model_source.Owner_Name = "main";
                    }
                    // Builds the schema users passed to the editor. A SQLite repository has
                    // Owner_Name main from above, so one with UserName admin gives [main, admin].
                    // Snowflake discards the list and uses only SchemaName, while Oracle or SQL
                    // Server give just [UserName].
                    var users = new List<string>();
                    if (repository.DBType == SupportedDBType.SQLite && !users.Contains(db_model_source.Owner_Name))
                    {
                        users.Add(db_model_source.Owner_Name);
                    }

                    if (repository.DBType == SupportedDBType.SnowFlake)
                    {
                        users = new List<string>();
                        users.Add(repository.SchemaName);
                    }
                    else if (!users.Contains(db_model_source.Repository.UserName))
                    {
                        users.Add(db_model_source.Repository.UserName);
                    }

                    var lstOtherPlatFormDBmodel = new List<string>();
                    var lstOtherPlatFormDBmodelChildren = new List<DBModel>();
                    // Fetches the top-level objects off the UI thread, then awaits a second fetch
                    // of each one's children in turn, so the editor gets two levels; only the
                    // top-level names go into lstOtherPlatFormDBmodel.
                    if (repository.DBType == SupportedDBType.SQLite)
                    {
                        lstOtherPlatFormDBmodelChildren = await Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(db_model_source));
                        foreach (var lr in lstOtherPlatFormDBmodelChildren)
                        {
                            lstOtherPlatFormDBmodel.Add(lr.Name);
                            lr.Children = new DBModelCollection(await Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(lr)));
                        }
                    }
                    else
                    {
                        lstOtherPlatFormDBmodelChildren = await Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(db_model_source));
                        foreach (var lr in lstOtherPlatFormDBmodelChildren)
                        {
                            lstOtherPlatFormDBmodel.Add(lr.Name);
                            lr.Children = new DBModelCollection(await Task.Run(() => TreeModelData.Instance.GetDBModelChildrenViews(lr)));
                        }

                    }
                    // Attaches the loaded objects under the source model and creates Children when
                    // it is null; a null or empty result leaves Children unchanged.
                    if (lstOtherPlatFormDBmodelChildren != null && lstOtherPlatFormDBmodelChildren.Count > 0)
                    {
                        if (db_model_source.Children == null)
                        {
                            db_model_source.Children = new DBModelCollection();
                        }
                        lstOtherPlatFormDBmodelChildren.ForEach(f => db_model_source.Children.Add(f));
                    }

                    // The fourth argument is true only when the editor model id is 0, and the
                    // refresh below waits until this call completes.
                    await modelEditorForm.ModelEditorFormConstructorMethod(false, db_model_source, lstOtherPlatFormDBmodel, (editorDataModelId == 0) ? true : false, users, false, "DBCOMP", 0, 0, editorDataModelId);

                    // Reloads the grid after the editor returns; if Rule_Data_Models is null,
                    // Clear throws and the catch logs the exception, so the grid is not refreshed.
                    viewmodel.TreeData.Rule_Data_Models.Clear();
                    viewmodel.TreeData.Rule_Data_Models = DBManager.GetAllDataModel(viewmodel.TreeData.SelectedRepository);
                }
            }
            catch (Exception ex)
            {
                // The handler is async void, so exceptions are logged here instead of reaching a
                // caller.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
