/*
 * Saves, loads and counts a test plan's subject-area tree and its benchmark data, using Test_Plan,
 * SubjectArea_Collection, SubjectAreaTestType_Collection and CurrentStep's parameter bag as shared
 * state. On load, OnViewModelLoaded or LoadSavedTestCases rebuilds or walks the tree, publishes it
 * into the step parameters, refreshes the per-type counts and then persists it through
 * SaveOrUpdateTestCases. The save methods read either the BI user or the selected schema from the
 * step parameters, depending on whether the plan already has a data source and schema id.
 * InitializeParameters must run after CurrentStep is set, because LoadSavedTestCases does nothing
 * while the test type collection is null. Alerts and data display go through
 * ApplicationDispatcher, and the save and load methods end in a finally block that clears the busy
 * indicator.
 */
#region "Imports"

using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Collections.Generic;
using System.Threading.Tasks;

using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Windows.Controls;
using Selvivik.Common.Data;
using Telerik.Windows.Controls;
using Selvivik.Data;
using Selvivik.TestPlans.Data;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common.Logging;
using Selvivik.Common.Events;
using Selvivik.Common.Behaviors;
using System.ComponentModel.Composition;
using System.Windows.Media;
using System.Windows.Media.Imaging;

#endregion

namespace Selvivik.TestPlans.ViewModel
{
    public partial class SubjectAreaViewModel : SchedulerViewModelBase, IViewModel
    {
        #region "Private Methods"
        /// <summary>
        /// Shows a benchmark result table, or warns when it holds no rows. Every outcome, including
        /// a failure, is dispatched through ApplicationDispatcher, so the method can be called off
        /// the UI thread.
        /// </summary>
        private void ViewBenchmarkData(DataTable table)
        {
            try
            {
                // A null table throws here and ends in the catch, which shows the generic error
                // alert rather than the empty-data warning.
                if (table.Rows.Count > 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        ShowData(table, "Benchmark Data");
                    });
                }
                else
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Owner = Application.Current.MainWindow,
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() }
                        });
                        // The same coded message text is shown and logged, so the log entry
                        // matches what the user saw.
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                    });
                }
            }
            catch (Exception exception)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Header = "Alert",
                        Owner = Application.Current.MainWindow,
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString() }
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString());
                    // The exception is logged alongside the coded message, which keeps the stack
                    // details that the alert leaves out.
                    Logger4Net.WriteException(exception);
                });
            }
        }
        /// <summary>
        /// Persists the current tree as the plan's test cases. If the plan already has data source
        /// and schema ids above zero, it saves through the selected BI user and reloads
        /// Test_Plan.SubjectArea_TestCases from the database. Otherwise it first adopts the
        /// selected schema's ids and then saves with the schema-based overload.
        /// </summary>
        private async System.Threading.Tasks.Task SaveSubjectAreaTestCases()
        {
            // The flag is never cleared here, so the finally block always turns off the busy
            // indicator.
            bool doNotCatchExceptions = true;
            try
            {
                Is_BusyModel.ChangeMessage("Saving Subject Area Tables selections... Please wait...");
                if (Test_Plan.SubjectArea_DataSourceId > 0 && Test_Plan.SubjectArea_SchemaId > 0)
                {
                    // When the ids are set but the tree is empty, nothing is saved and no error is
                    // raised, unlike the branch below.
                    if (SubjectArea_Collection.Count > 0)
                    {

                        BIModel model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                        // DataConnection is pointed at the selected BI user before the save and
                        // the reload.
                        DataConnection.SetBIModel(model);
                        DataServices dhelper = DataConnection.Services;
                        await DBHelper.SaveSubjectAreaTestCase(model, Test_Plan, SubjectArea_Collection);
                        // The reload replaces the in-memory test cases with what the database now
                        // holds.
                        Test_Plan.SubjectArea_TestCases = await DBHelper.GetSubjectAreaTestCase(model, Test_Plan.Id);
                    }
                }
                else
                {
                    if (SubjectArea_Collection.Count > 0)
                    {
                        SchemaModel model = (SchemaModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedSchema);
                        // A schema whose Id is not above zero leaves the plan's ids untouched and
                        // saves nothing.
                        if (model.Id > 0)
                        {
                            // The ids are written onto the plan before saving, so the next call
                            // takes the first branch.
                            Test_Plan.SubjectArea_DataSourceId = model.DataSourceId;
                            Test_Plan.SubjectArea_SchemaId = model.Id;
                            await DBHelper.SaveSubjectAreaTestCases(model, Test_Plan, SubjectArea_Collection);
                        }
                    }
                    else
                    {
                        // Only this path reports an empty tree; the catch below logs the error and
                        // rethrows it.
                        throw new Exception("There are no tables to save, please try refreshing the component again...");
                    }

                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
                // The exception is rethrown after logging, so the caller still sees the failure.
                throw exception;
            }
            finally
            {
                if (doNotCatchExceptions)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    // Listeners are told the plan is no longer busy, with the plan passed as both
                    // sender and event data.
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// Saves a benchmark table for the plan through the selected BI user. Errors are logged but
        /// not rethrown, so callers cannot tell a failed save from a successful one.
        /// </summary>
        private async System.Threading.Tasks.Task SaveBenchmark(DataTable dt)
        {
            bool doNotCatchExceptions = true;
            try
            {
                Is_BusyModel.ChangeMessage("Saving benchmark data .. Please wait...");
                BIModel model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                DBHelper.SaveSubjectAreaBenchmark(model, Test_Plan, dt);
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            finally
            {
                if (doNotCatchExceptions)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                }
            }
        }
        /// <summary>
        /// Saves or updates the plan's test cases and reloads them on every path. If the data
        /// source and schema ids are already set, it saves through the BI user and, when the
        /// subject area is flagged as changed, deletes the plan's selected subject area. If the
        /// reload comes back empty and neither id is set, it falls back to the selected schema and
        /// saves the tree against that schema.
        /// </summary>
        private async System.Threading.Tasks.Task SaveOrUpdateTestCases()
        {
            bool doNotCatchExceptions = true;
            try
            {
                Is_BusyModel.ChangeMessage("Saving Subject Area Table selections... Please wait...");
                BIModel model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                // The BI model is set before DataConnection.Services is read, so dhelper works
                // against that user.
                DataConnection.SetBIModel(model);
                DataServices dhelper = DataConnection.Services;
                if (Test_Plan.SubjectArea_DataSourceId > 0 && Test_Plan.SubjectArea_SchemaId > 0)
                {
                    await DBHelper.SaveSubjectAreaTestCase(model, Test_Plan, SubjectArea_Collection);
                    if (Test_Plan.Is_SubjectArea_Changed)
                    {
                        // The delete runs after the save and before the reload below, so the
                        // reloaded test cases reflect both steps.
                        dhelper.DeleteSelectedTestPlanSubjectArea(Test_Plan);
                    }
                }
                // This reload runs on every path, even when the ids were unset and nothing was
                // saved above.
                Test_Plan.SubjectArea_TestCases = await DBHelper.GetSubjectAreaTestCase(model, Test_Plan.Id);
                // Example: a new plan with ids 0 and 0 and no stored test cases takes this branch.
                // A plan with either id above zero never takes it.
                if (Test_Plan.SubjectArea_TestCases.Count == 0 && Test_Plan.SubjectArea_DataSourceId <= 0 && Test_Plan.SubjectArea_SchemaId <= 0)
                {
                    SchemaModel schema_model = (SchemaModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedSchema);
                    Test_Plan.SubjectArea_DataSourceId = schema_model.DataSourceId;
                    // Setting the ids here means the next call saves through the BI user branch
                    // instead.
                    Test_Plan.SubjectArea_SchemaId = schema_model.Id;
                    await DBHelper.SaveSubjectAreaTestCases(schema_model, Test_Plan, SubjectArea_Collection);
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
                // The exception is rethrown after logging; OnViewModelLoaded and
                // LoadSavedTestCases catch it and log it again.
                throw exception;
            }
            finally
            {
                if (doNotCatchExceptions)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// The step this view model works in. Its Parameters bag is where the tree, the test types
        /// and the selected BI user and schema are read and written. Setting the step raises change
        /// notification.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }
        /// <summary>
        /// Raises the navigated event and logs any failure, because an async void method cannot be
        /// awaited by its caller.
        /// </summary>
        public async void NavigationAction(Object item)
        {
            try
            {
                RaiseOnViewModelNavigated();
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        #region "interface methods impl"

        public void DisposeViewModel()
        {
            base.Dispose();
        }

        public void RefreshModelLoaded()
        {
        }
        /// <summary>
        /// Rebuilds the subject-area tree; any failure is logged and not rethrown.
        /// </summary>
        private void RefreshSAAction(string obj)
        {
            try
            {
                CreateSubjectAreaCollection();
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
        /// <summary>
        /// Runs when the view loads. A new plan (not an edit) always gets a fresh tree, a cleared
        /// changed flag and a save. An edited plan is rebuilt and saved only when it lacks a data
        /// source or schema id, and even then an existing non-empty tree is kept.
        /// </summary>
        public async void OnViewModelLoaded()
        {
            try
            {
                if (!Test_Plan.Is_EditItemSelected)
                {
                    CreateSubjectAreaCollection();
                    // Clearing the flag before saving keeps SaveOrUpdateTestCases from deleting
                    // the plan's selected subject area.
                    Test_Plan.Is_SubjectArea_Changed = false;
                    await SaveOrUpdateTestCases();
                }
                else
                {
                    // Only an exact zero counts as unset here, whereas the save methods treat any
                    // value at or below zero as unset.
                    if ((Test_Plan.SubjectArea_DataSourceId == 0 || Test_Plan.SubjectArea_SchemaId == 0))
                    {
                        if (SubjectArea_Collection == null || SubjectArea_Collection.Count == 0)
                        {
                            CreateSubjectAreaCollection(true);
                        }
                        await SaveOrUpdateTestCases();
                    }
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// When the menu selection carries a TestPlan with this plan's Id, the current tree is
        /// written back to the step parameters. Null data, other data types and other plans are
        /// ignored.
        /// </summary>
        private void EventsHandler_OnMenuSelectionChanged(Object sender, CommonEventArgs e)
        {
            if (e.Data != null)
            {
                if (e.Data is TestPlan)
                {
                    TestPlan plan = (TestPlan)e.Data;
                    if (plan.Id == Test_Plan.Id)
                    {
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_Collection, SubjectArea_Collection);
                    }
                }
            }
        }
        /// <summary>
        /// LoadSavedTestCases is not awaited, so this method returns once that call reaches its
        /// first await, and the rest of the load finishes later.
        /// </summary>
        private void LoadScreenData()
        {
            CreateSubjectAreaCollection();
            LoadSavedTestCases();
        }
        /// <summary>
        /// Restores a saved plan's tree by walking the plan's stored items against the view model's
        /// tree, then publishes the result, recounts the test types and saves. Nothing happens
        /// unless InitializeParameters has created the test type collection and the plan has ids, a
        /// changed flag or stored test cases.
        /// </summary>
        public async System.Threading.Tasks.Task LoadSavedTestCases()
        {
            bool doNotCatchExceptions = true;
            try
            {
                if (SubjectAreaTestType_Collection != null)
                {
                    Is_BusyModel.ChangeMessage("Loading Subject Area saved selections ...");
                    if ((Test_Plan.SubjectArea_DataSourceId > 0 && Test_Plan.SubjectArea_SchemaId > 0) || Test_Plan.Is_SubjectArea_Changed || (Test_Plan.SubjectArea_TestCases != null && Test_Plan.SubjectArea_TestCases.Count > 0))
                    {
                        // Marks that saved test cases are being restored; InitializeParameters
                        // resets this flag, and nothing in this method does.
                        is_loading_savedTcs = true;
                        if (SubjectArea_Collection == null)
                        {
                            CreateSubjectAreaCollection();
                        }
                        // The model stays null, so on this path LoadSATables never fetches columns
                        // from the database and only works with children already in the tree.
                        BIModel model = null;
                        foreach (SubjectAreaItem table in Test_Plan.SubjectArea_Collection)
                        {
                            // Items are processed one at a time, and each is awaited before the
                            // next starts.
                            await LoadSATables(model, table);

                        }
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_Collection, SubjectArea_Collection);
                        // Counts are recomputed from the restored tree before
                        // SaveOrUpdateTestCases persists it.
                        RefreshCountAction(string.Empty);
                        await SaveOrUpdateTestCases();
                        // In test mode, the header images of the item marked as actual are
                        // replaced with the theme's column icon.
                        if (this.IsTest)
                        {
                            string rpath = GlobalSharedData.Instance.ThemeCollection.GetSelectedTheme().FileName;
                            // Keeps the path from the last "themes/" onward, so "a/themes/blue/"
                            // becomes "themes/blue/". If the name contains no "themes/", Substring
                            // receives -1 and throws, and the catch below logs it.
                            rpath = rpath.Substring(rpath.LastIndexOf("themes/"));
                            SubjectAreaItem table = Test_Plan.SubjectArea_Collection.FirstOrDefault(r => r.Is_UseAsActual);
                            // The "sp_header" element is looked up within the item's tree view
                            // container, so that container must already be generated. A missing
                            // actual item or container throws, and the catch logs it.
                            var sp_host = (ContentPresenter)table.TreeViewContainer.HeaderTemplate.FindName("sp_header", table.TreeViewContainer);

                            List<DependencyObject> dependents = Selvivik.CommonControls.Helpers.VisualTreeHelper.GetDependencyObjects(sp_host);
                            foreach (DependencyObject dependent in dependents)
                            {
                                if (dependent is Image)
                                {
                                    Image image = (Image)dependent;
                                    // BeginInit and EndInit wrap the source change on each Image
                                    // found under the header.
                                    image.BeginInit();
                                    image.Source = new BitmapImage(new Uri("pack://application:,,," + rpath + "images/TaskTree/SchemaObjects/Column.png"));
                                    image.EndInit();
                                }
                            }
                        }
                    }
                }
                // IsTest is reset only when nothing above throws; after a failure it stays set for
                // the next call.
                this.IsTest = false;
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            finally
            {
                if (doNotCatchExceptions)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// Recursively reconciles one stored item and its descendants with the view model's tree.
        /// It picks one of four cases from the item's flags: benchmark with benchmark data (and not
        /// actual), actual, selected, or none of these. Matches are searched by Id only among
        /// SubjectArea_Collection's top-level items, and columns are fetched from the database only
        /// when a model is given.
        /// </summary>
        private async System.Threading.Tasks.Task LoadSATables(BIModel model, SubjectAreaItem main_items)
        {
            if (main_items.Benchmark_Collection != null && main_items.Benchmark_Collection.Count > 0 && main_items.Is_UseAsBenchmark && !main_items.Is_UseAsActual)
            {
                // If a selected benchmark item with the same Id exists at the top level, it
                // receives the stored benchmark columns as its children, and the stored item's own
                // children are not visited.
                SubjectAreaItem target_item = SubjectArea_Collection.FirstOrDefault(r => r.Is_Selected && r.Is_UseAsBenchmark && r.Id == main_items.Id);
                if (target_item != null)
                {
                    target_item.UpdateChildrenNodeCollection(main_items.Benchmark_Collection);
                }
                else
                {
                    if (model != null)
                    {
                        DataTable target_dt = await DBHelper.GetSingleBiColumns(model, Test_Plan, main_items.Id);
                        if (target_dt != null)
                        {

                            SubjectAreaItemCollection column_Collection = DBHelper.GetSubjectAreaItems(target_dt, true);
                            main_items.UpdateChildrenNodeCollection(column_Collection);
                        }
                    }

                    // Only children that are expanded, benchmark or selected are descended into.
                    foreach (SubjectAreaItem item in main_items.Children)
                    {
                        if (item.IsExpanded || item.Is_UseAsBenchmark || item.Is_Selected)
                        {
                            await LoadSATables(model, item);
                            // This reads as (expanded and childless) or (benchmark and not
                            // selected); a child matching either is collapsed after its own
                            // subtree has been processed.
                            if ((item.IsExpanded && item.Children.Count == 0) || item.Is_UseAsBenchmark && !item.Is_Selected)
                            {
                                item.IsExpanded = false;
                            }
                        }
                    }
                }
            }
            else if (main_items.Is_UseAsActual)
            {
                // An expanded top-level actual item with the same Id is collapsed. The stored
                // item's own expansion decides whether its children are walked.
                SubjectAreaItem target_item = SubjectArea_Collection.FirstOrDefault(r => r.IsExpanded && r.Is_UseAsActual && r.Id == main_items.Id);
                if (target_item != null)
                {
                    target_item.IsExpanded = false;
                }

                if (main_items.IsExpanded)
                {
                    if (model != null)
                    {
                        DataTable target_dt = await DBHelper.GetSingleBiColumns(model, Test_Plan, main_items.Id);
                        if (target_dt != null)
                        {

                            SubjectAreaItemCollection column_Collection = DBHelper.GetSubjectAreaItems(target_dt, true);
                            main_items.UpdateChildrenNodeCollection(column_Collection);
                            // Raises change notification so the view refreshes the replaced
                            // children.
                            main_items.Children.NotifyPropertyChange();
                        }
                    }
                    foreach (SubjectAreaItem item in main_items.Children)
                    {
                        await LoadSATables(model, item);
                    }
                }
            }
            else if (main_items.Is_Selected)
            {
                // If the top level already holds a plain selected item with this Id (neither
                // actual nor benchmark), the stored item and all its descendants are skipped.
                SubjectAreaItem target_item = SubjectArea_Collection.FirstOrDefault(r => r.Is_Selected && !r.Is_UseAsActual && !r.Is_UseAsBenchmark && r.Id == main_items.Id);
                if (target_item != null)
                {
                    return;
                }
                else
                {
                    if (main_items.IsExpanded)
                    {
                        if (model != null)
                        {
                            DataTable target_dt = await DBHelper.GetSingleBiColumns(model, Test_Plan, main_items.Id);
                            if (target_dt != null)
                            {
                                SubjectAreaItemCollection column_Collection = DBHelper.GetSubjectAreaItems(target_dt, true);
                                main_items.UpdateChildrenNodeCollection(column_Collection);
                                main_items.Children.NotifyPropertyChange();
                            }
                        }
                        foreach (SubjectAreaItem item in main_items.Children)
                        {
                            await LoadSATables(model, item);
                        }
                    }
                }
            }
            else
            {
                // Items with no flags set are descended into only when expanded; collapsed
                // subtrees are left as they are.
                if (main_items.IsExpanded)
                {
                    if (model != null)
                    {
                        DataTable target_dt = await DBHelper.GetSingleBiColumns(model, Test_Plan, main_items.Id);
                        if (target_dt != null)
                        {
                            SubjectAreaItemCollection column_Collection = DBHelper.GetSubjectAreaItems(target_dt, true);
                            main_items.UpdateChildrenNodeCollection(column_Collection);
                            main_items.Children.NotifyPropertyChange();
                        }
                    }
                    foreach (SubjectAreaItem item in main_items.Children)
                    {
                        await LoadSATables(model, item);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates a fresh test type collection, publishes it to the step parameters and clears the
        /// restore flag. CurrentStep must be set first, and LoadSavedTestCases does nothing until
        /// this has run.
        /// </summary>
        public void InitializeParameters()
        {
            SubjectAreaTestType_Collection = new SubjectAreaTestTypeCollection();
            CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_type_Collection, SubjectAreaTestType_Collection);
            is_loading_savedTcs = false;

        }

        /// <summary>
        /// Recomputes six subject-area counts from the tree's selections and stores each on the
        /// test type of the matching kind. Each top-level item's children are split into fact
        /// folders and non-folder tables, and only selected ones with at least one selected child
        /// count. Nothing here catches exceptions, so a null tree or type collection throws to the
        /// caller.
        /// </summary>
        public void RefreshCountAction(string obj)
        {
            int fncount_with_dm_columns = 0;
            int fncount_with_bm_columns = 0;
            int no_columns_incl_ff = 0;
            int no_columns_in_ff_dm = 0;
            int no_cols_in_ff = 0;
            int table_with_ff = 0;
            // The tree is published before counting as well as after.
            CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_Collection, SubjectArea_Collection);
            foreach (SubjectAreaItem item in SubjectArea_Collection)
            {
                var factfolders = item.Children;

                // Example: an item with 2 qualifying tables and 3 qualifying fact folders holding
                // 4, 1 and 2 selected columns gives no_of_tables 2, no_of_factfolder 3 and 7 fact
                // folder columns.
                var no_of_factfolder = factfolders.Where(r => r.Is_FactFolder && r.Is_Selected && r.Children.Where(s => s.Is_Selected).Count() > 0).Count();
                var no_of_tables = factfolders.Where(r => !r.Is_FactFolder && r.Is_Selected && r.Children.Where(s => s.Is_Selected).Count() > 0).Count();
                var no_of_factfolder_columns = 0;
                var no_of_table_columns = 0;

                foreach (SubjectAreaItem factfolder in factfolders.Where(r => r.Is_FactFolder && r.Is_Selected && r.Children.Where(s => s.Is_Selected).Count() > 0))
                {
                    no_of_factfolder_columns += factfolder.Children.Where(s => s.Is_Selected).Count();
                }

                foreach (SubjectAreaItem table in factfolders.Where(r => !r.Is_FactFolder && r.Is_Selected && r.Children.Where(s => s.Is_Selected).Count() > 0))
                {
                    no_of_table_columns += table.Children.Where(s => s.Is_Selected).Count();
                }

                fncount_with_dm_columns += no_of_tables;
                fncount_with_bm_columns += no_of_factfolder;
                // Continuing the example, this line adds 2 × 7 = 14 and the next adds 2 × 3 = 6.
                // no_cols_in_ff gains 7, and the two lines above add 2 and 3.
                no_columns_in_ff_dm += no_of_tables * no_of_factfolder_columns;
                no_columns_incl_ff += no_of_tables * no_of_factfolder;
                no_cols_in_ff += no_of_factfolder_columns;
                // Counts the top-level items that contributed at least one qualifying table or
                // fact folder; the example item adds 1.
                if (no_of_tables != 0 || no_of_factfolder != 0)
                {
                    table_with_ff += 1;
                }
            }
            // A count is kept by the type of that name when the collection holds it (the run's
            // test types, SubjectAreaTestTypeCollection.CreateList, hold none of these six).
            foreach (SubjectAreaTestType type in SubjectAreaTestType_Collection)
            {
                // Test types not among these six keep their existing Count.
                switch (type.SubjectArea_type)
                {
                    case SubjectAreaType.DataValidationCountsDimMeasure: type.Count = no_columns_in_ff_dm; break;
                    case SubjectAreaType.DataValidationCountsFactFolder: type.Count = no_columns_incl_ff; break;
                    case SubjectAreaType.DataValidationCountsColumnLevel: type.Count = no_cols_in_ff; break;
                    case SubjectAreaType.Duplicates: type.Count = table_with_ff; break;
                    case SubjectAreaType.BenchMarkCountDimMeasure: type.Count = fncount_with_dm_columns; break;
                    case SubjectAreaType.BenchMarkCountFactFolder: type.Count = fncount_with_bm_columns; break;
                }
            }

            CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_Collection, SubjectArea_Collection);
            // Publishing the type collection makes the new counts visible to anything reading the
            // step parameters.
            CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_type_Collection, SubjectAreaTestType_Collection);
        }
        #endregion
    }
}
