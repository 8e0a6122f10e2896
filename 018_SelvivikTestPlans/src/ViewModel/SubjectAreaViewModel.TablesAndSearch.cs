/*
 * Builds a three-level tree of SubjectAreaItem objects (subject area, table, column) from BI
 * server metadata, turns that tree into a flat DataTable, and exposes the search commands and
 * search collection. CreateSubjectAreaCollection reads the selected BI user from
 * CurrentStep.Parameters and fetches metadata through BIServiceContext, using the call and types
 * that match the user's web-service version. It drops tables and columns whose names contain only
 * configured separator text, sorts each level by display name, stores the result in
 * SubjectArea_Collection_Main and writes SubjectArea_Collection back into the step parameters.
 * GenerateSubjectAreaTables then reads SubjectArea_Collection to produce one row per leaf,
 * optionally keeping only selected items. The command properties and the search collection are
 * created lazily and cached in backing fields.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class SubjectAreaViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Public Methods

        /// <summary>
        /// The method contains no await, so it runs to completion on the caller's thread and
        /// returns an already completed task. Ids (sq, tq, cq) are assigned in arrival order before
        /// sorting, so an item's SubjectArea_Id does not match its position once its level is
        /// sorted by display name.
        /// </summary>
        public async Task CreateSubjectAreaCollection()
        {
            string res_fname = string.Empty;
            // The configured exclusion setting is a comma-separated list of separator strings. If
            // reading or splitting it throws, the empty catch below swallows the error and
            // res_fname_split stays null.
            string[] res_fname_arr = { "," };
            string[] res_fname_split = null;
            try
            {
                res_fname = ConfigSharedData.Instance.ConfigSettings["SubjectAreaExcludeTableColumnCharacters"].ToString();
                // RemoveEmptyEntries discards empty pieces. For example, "_,#" gives ["_", "#"],
                // while ",," gives an empty array.
                res_fname_split = res_fname.Split(res_fname_arr, StringSplitOptions.RemoveEmptyEntries);
            }
            catch
            {

            }

            // res_type picks which name the filter tests: 0 tests the internal name and 1 tests
            // the display name. TryParse writes 0 on failure, so a non-numeric setting behaves
            // like 0. A failed lookup is swallowed and also leaves 0.
            int res_type = 0;
            try
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SubjectAreaExcludeTableColumnCharactersType"].ToString(), out res_type);
            }
            catch
            { }

            SubjectAreaItemCollection SubjectArea_Collection = new SubjectAreaItemCollection();
            // The selected BI user must already be stored in the current step's parameters. The
            // `as` cast gives null if the stored value is not a BIModel.
            BIModel selectedBIUser = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;

            // Version5 users are served by the 10G service call and types. Every other version
            // goes to the 11G call, which returns Service_12C types. The two branches build the
            // same tree.
            if (selectedBIUser.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
            {
                Selvivik.Data.Service_10G.SASubjectArea[] subjectAreas = BIServiceContext.Instance.GetSubjectAreas_10G(selectedBIUser);
                // sq numbers subject areas from 0 in the order the service returns them,
                // regardless of later sorting.
                var sq = 0;
                foreach (Selvivik.Data.Service_10G.SASubjectArea subjectArea in subjectAreas)
                {
                    SubjectAreaItem saItem = new SubjectAreaItem();

                    saItem.SubjectArea_Id = sq++;
                    saItem.SubjectArea_Name = subjectArea.name;
                    saItem.SubjectArea_DisplayName = subjectArea.displayName;
                    saItem.SubjectArea_Description = subjectArea.description;
                    saItem.Is_FactFolder = false;
                    saItem.Is_FactFolderCheckEnabled = true;
                    saItem.Is_Selected = false;
                    // A subject area starts unselected and becomes selected only when the service
                    // reports at least one table for it. It is added to the result even when it
                    // ends up with no children.
                    saItem.Is_SubjectArea = true;

                    var tq = 0;
                    if (subjectArea.tables != null && subjectArea.tables.Count() > 0)
                    {
                        saItem.Is_Selected = true;
                        foreach (Selvivik.Data.Service_10G.SATable table in subjectArea.tables)
                        {
                            string temp_tableName = string.Empty;
                            // A res_type other than 0 or 1 leaves the name empty. Splitting an
                            // empty string returns no parts, so every table and column is dropped.
                            if (res_type == 0)
                            {
                                temp_tableName = table.name;
                            }
                            else if (res_type == 1)
                            {
                                temp_tableName = table.displayName;
                            }
                            // A table is kept only if splitting its chosen name leaves at least
                            // one non-empty part, so the filter removes names made entirely of
                            // separator strings. With separators ["_"], "___" gives zero parts and
                            // is dropped, while "Sales_Fact" gives ["Sales", "Fact"] and is kept.
                            // When res_fname_split is null or empty, Split falls back to
                            // whitespace, so only blank names are dropped.
                            string[] str_table = temp_tableName.Split(res_fname_split, StringSplitOptions.RemoveEmptyEntries);
                            if (str_table.Count() > 0)
                            {
                                SubjectAreaItem table_saItem = new SubjectAreaItem();

                                // tq advances for every table that passes the name filter, even
                                // one later discarded for having no columns, so kept tables can
                                // show gaps in their ids.
                                table_saItem.SubjectArea_Id = tq++;
                                table_saItem.SubjectArea_Name = table.name;
                                table_saItem.SubjectArea_DisplayName = table.displayName;
                                table_saItem.SubjectArea_Description = table.description;

                                bool has_Fact = false;
                                var cq = 0;
                                if (table.columns != null && table.columns.Count() > 0)
                                {
                                    // A table counts as a fact table when any of its columns is
                                    // aggregatable. That flag is copied onto the table and onto
                                    // every column kept under it, not only the aggregatable ones.
                                    if (table.columns.Where(r => r.aggregatable).Count() > 0)
                                    {
                                        has_Fact = true;
                                    }
                                    foreach (Selvivik.Data.Service_10G.SAColumn column in table.columns)
                                    {
                                        string temp_columnName = string.Empty;
                                        if (res_type == 0)
                                        {
                                            temp_columnName = column.name;
                                        }
                                        else if (res_type == 1)
                                        {
                                            temp_columnName = column.displayName;
                                        }
                                        // Columns go through the same separator filter as tables,
                                        // based on res_type.
                                        string[] str_column = temp_columnName.Split(res_fname_split, StringSplitOptions.RemoveEmptyEntries);
                                        if (str_column.Count() > 0)
                                        {
                                            SubjectAreaItem column_saItem = new SubjectAreaItem();

                                            column_saItem.SubjectArea_Id = cq++;
                                            column_saItem.SubjectArea_Name = column.name;
                                            column_saItem.SubjectArea_DisplayName = column.displayName;
                                            column_saItem.SubjectArea_Description = column.description;
                                            column_saItem.Aggr_Rule = column.aggrRule;

                                            column_saItem.Is_FactFolder = has_Fact;
                                            column_saItem.Is_FactFolderCheckEnabled = true;
                                            // Parent is set before the children are re-sorted. The
                                            // sorted collection is built from the same item
                                            // objects, so these links stay valid.
                                            column_saItem.Parent = table_saItem;
                                            table_saItem.Children.Add(column_saItem);
                                        }
                                    }
                                    // Children are replaced by a new collection ordered by display
                                    // name, not sorted in place.
                                    table_saItem.Children = new SubjectAreaItemCollection(table_saItem.Children.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable<SubjectAreaItem>());
                                }
                                table_saItem.Is_FactFolder = has_Fact;
                                table_saItem.Is_FactFolderCheckEnabled = true;
                                table_saItem.Parent = saItem;
                                // A table is attached only if at least one column survived the
                                // filter, so tables with no columns, or with every column
                                // excluded, never appear in the tree.
                                if (table_saItem.Children.Count > 0)
                                {
                                    saItem.Children.Add(table_saItem);
                                }
                            }
                        }
                        // Tables under each subject area are ordered by display name once every
                        // table has been processed.
                        saItem.Children = new SubjectAreaItemCollection(saItem.Children.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable<SubjectAreaItem>());
                    }
                    SubjectArea_Collection.Add(saItem);
                }
            }
            else
            {
                // Same construction as the Version5 branch, using the Service_12C types and adding
                // debug logging.
                Selvivik.Data.Service_12C.SASubjectArea[] subjectAreas = BIServiceContext.Instance.GetSubjectAreas_11G(selectedBIUser);

                var sq = 0;
                foreach (Selvivik.Data.Service_12C.SASubjectArea subjectArea in subjectAreas)
                {
                    SubjectAreaItem saItem = new SubjectAreaItem();

                    saItem.SubjectArea_Id = sq++;
                    saItem.SubjectArea_Name = subjectArea.name;
                    saItem.SubjectArea_DisplayName = subjectArea.displayName;
                    saItem.SubjectArea_Description = subjectArea.description;
                    saItem.Is_FactFolder = false;
                    saItem.Is_FactFolderCheckEnabled = true;
                    saItem.Is_Selected = false;
                    saItem.Is_SubjectArea = true;

                    var tq = 0;
                    if (subjectArea.tables != null && subjectArea.tables.Count() > 0)
                    {
                        saItem.Is_Selected = true;
                        foreach (Selvivik.Data.Service_12C.SATable table in subjectArea.tables)
                        {
                            string temp_tableName = string.Empty;
                            if (res_type == 0)
                            {
                                temp_tableName = table.name;
                            }
                            else if (res_type == 1)
                            {
                                temp_tableName = table.displayName;
                            }

                            // The debug entry is written before the separator filter, so tables
                            // that are later excluded still appear in the log.
                            Logger4Net.Write(LogLevel.Debug, String.Format("Loaded Table - Table: {0} - Display Name: {1}", table.name, table.displayName));

                            string[] str_table = temp_tableName.Split(res_fname_split, StringSplitOptions.RemoveEmptyEntries);
                            if (str_table.Count() > 0)
                            {
                                SubjectAreaItem table_saItem = new SubjectAreaItem();

                                table_saItem.SubjectArea_Id = tq++;
                                table_saItem.SubjectArea_Name = table.name;
                                table_saItem.SubjectArea_DisplayName = table.displayName;
                                table_saItem.SubjectArea_Description = table.description;

                                bool has_Fact = false;
                                var cq = 0;
                                if (table.columns != null && table.columns.Count() > 0)
                                {
                                    if (table.columns.Where(r => r.aggregatable).Count() > 0)
                                    {
                                        has_Fact = true;
                                    }
                                    foreach (Selvivik.Data.Service_12C.SAColumn column in table.columns)
                                    {
                                        string temp_columnName = string.Empty;
                                        if (res_type == 0)
                                        {
                                            temp_columnName = column.name;
                                        }
                                        else if (res_type == 1)
                                        {
                                            temp_columnName = column.displayName;
                                        }
                                        // As with tables, every column is logged whether or not
                                        // the filter keeps it.
                                        Logger4Net.Write(LogLevel.Debug, String.Format("Loaded Column - Column: {0} - Display Name: {1}", column.name, column.displayName));
                                        string[] str_column = temp_columnName.Split(res_fname_split, StringSplitOptions.RemoveEmptyEntries);
                                        if (str_column.Count() > 0)
                                        {
                                            SubjectAreaItem column_saItem = new SubjectAreaItem();

                                            column_saItem.SubjectArea_Id = cq++;
                                            column_saItem.SubjectArea_Name = column.name;
                                            column_saItem.SubjectArea_DisplayName = column.displayName;
                                            column_saItem.SubjectArea_Description = column.description;
                                            column_saItem.Aggr_Rule = column.aggrRule;

                                            column_saItem.Is_FactFolder = has_Fact;
                                            column_saItem.Is_FactFolderCheckEnabled = true;
                                            column_saItem.Parent = table_saItem;
                                            table_saItem.Children.Add(column_saItem);
                                        }
                                    }
                                    table_saItem.Children = new SubjectAreaItemCollection(table_saItem.Children.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable<SubjectAreaItem>());
                                }
                                table_saItem.Is_FactFolder = has_Fact;
                                table_saItem.Is_FactFolderCheckEnabled = true;
                                table_saItem.Parent = saItem;
                                if (table_saItem.Children.Count > 0)
                                {
                                    saItem.Children.Add(table_saItem);
                                }
                            }
                        }
                        saItem.Children = new SubjectAreaItemCollection(saItem.Children.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable<SubjectAreaItem>());
                    }
                    SubjectArea_Collection.Add(saItem);
                }
            }

            // The top level is ordered by display name. Its ids still reflect the service's order.
            SubjectArea_Collection_Main = new SubjectAreaItemCollection(SubjectArea_Collection.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable<SubjectAreaItem>());
            // The step parameter receives the value of SubjectArea_Collection, which is the
            // collection GenerateSubjectAreaTables later reads.
            this.CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_Collection, this.SubjectArea_Collection);
        }

        public async void BenchmarkAction(Object model)
        {
        }

        /// <summary>
        /// Flattens SubjectArea_Collection into a DataTable with one row per column item. A table
        /// without children gets one row with blank column fields, and a subject area without
        /// children gets one row with only its own fields. Unset cells stay DBNull. For example,
        /// area A with table T1 (columns c1, c2) and childless table T2 gives three rows: A/T1/c1,
        /// A/T1/c2 and A/T2.
        /// </summary>
        public DataTable GenerateSubjectAreaTables(bool is_onlySelected = false)
        {
            // Every column is added without a type, so each one uses the DataColumn default of
            // string.
            DataTable dt_data = new DataTable("Data");
            try
            {
                dt_data.Columns.Add(new DataColumn("Subject Area"));
                dt_data.Columns.Add(new DataColumn("Subject Area Display Name"));
                dt_data.Columns.Add(new DataColumn("Subject Area Description"));
                dt_data.Columns.Add(new DataColumn("Table Name"));
                dt_data.Columns.Add(new DataColumn("Table Display Name"));
                dt_data.Columns.Add(new DataColumn("Table Description"));
                dt_data.Columns.Add(new DataColumn("Column Name"));
                dt_data.Columns.Add(new DataColumn("Column Display Name"));
                dt_data.Columns.Add(new DataColumn("Column Description"));
                dt_data.Columns.Add(new DataColumn("Aggregate Rule"));
                dt_data.Columns.Add(new DataColumn("Is Fact"));

                DataRow dr_data;

                // When is_onlySelected is false, every item at every level is exported whatever
                // its Is_Selected state.
                if (!is_onlySelected)
                {
                    foreach (SubjectAreaItem sa_item in SubjectArea_Collection)
                    {
                        dr_data = dt_data.NewRow();

                        dr_data["Subject Area"] = sa_item.SubjectArea_Name;
                        dr_data["Subject Area Display Name"] = sa_item.SubjectArea_DisplayName;
                        dr_data["Subject Area Description"] = sa_item.SubjectArea_Description;

                        // A row for a subject area is added here only when it has no children.
                        // Otherwise the rows for its tables and columns carry its fields.
                        if (sa_item.Children.Count() > 0)
                        {
                            foreach (SubjectAreaItem st_item in sa_item.Children)
                            {
                                dr_data = dt_data.NewRow();

                                dr_data["Subject Area"] = sa_item.SubjectArea_Name;
                                dr_data["Subject Area Display Name"] = sa_item.SubjectArea_DisplayName;
                                dr_data["Subject Area Description"] = sa_item.SubjectArea_Description;
                                dr_data["Table Name"] = st_item.SubjectArea_Name;
                                dr_data["Table Display Name"] = st_item.SubjectArea_DisplayName;
                                dr_data["Table Description"] = st_item.SubjectArea_Description;

                                if (st_item.Children.Count() > 0)
                                {
                                    foreach (SubjectAreaItem sc_item in st_item.Children)
                                    {
                                        // Each leaf gets a fresh row that repeats all parent
                                        // fields, so every row can be read without its neighbours.
                                        dr_data = dt_data.NewRow();

                                        dr_data["Subject Area"] = sa_item.SubjectArea_Name;
                                        dr_data["Subject Area Display Name"] = sa_item.SubjectArea_DisplayName;
                                        dr_data["Subject Area Description"] = sa_item.SubjectArea_Description;
                                        dr_data["Table Name"] = st_item.SubjectArea_Name;
                                        dr_data["Table Display Name"] = st_item.SubjectArea_DisplayName;
                                        dr_data["Table Description"] = st_item.SubjectArea_Description;
                                        dr_data["Column Name"] = sc_item.SubjectArea_Name;
                                        dr_data["Column Display Name"] = sc_item.SubjectArea_DisplayName;
                                        dr_data["Column Description"] = sc_item.SubjectArea_Description;
                                        dr_data["Aggregate Rule"] = sc_item.Aggr_Rule;
                                        dr_data["Is Fact"] = sc_item.Is_FactFolder;

                                        dt_data.Rows.Add(dr_data);
                                    }
                                }
                                else
                                    dt_data.Rows.Add(dr_data);
                            }
                        }
                        else
                            dt_data.Rows.Add(dr_data);
                    }
                }
                else
                {
                    // When is_onlySelected is true, Is_Selected filters every level. A parent with
                    // children but none selected produces no row at all, because the childless
                    // fallback is reached only when Children is empty, not when the filter leaves
                    // nothing.
                    foreach (SubjectAreaItem sa_item in SubjectArea_Collection.Where(r => r.Is_Selected))
                    {
                        dr_data = dt_data.NewRow();

                        dr_data["Subject Area"] = sa_item.SubjectArea_Name;
                        dr_data["Subject Area Display Name"] = sa_item.SubjectArea_DisplayName;
                        dr_data["Subject Area Description"] = sa_item.SubjectArea_Description;

                        if (sa_item.Children.Count() > 0)
                        {
                            foreach (SubjectAreaItem st_item in sa_item.Children.Where(r => r.Is_Selected))
                            {
                                dr_data = dt_data.NewRow();

                                dr_data["Subject Area"] = sa_item.SubjectArea_Name;
                                dr_data["Subject Area Display Name"] = sa_item.SubjectArea_DisplayName;
                                dr_data["Subject Area Description"] = sa_item.SubjectArea_Description;
                                dr_data["Table Name"] = st_item.SubjectArea_Name;
                                dr_data["Table Display Name"] = st_item.SubjectArea_DisplayName;
                                dr_data["Table Description"] = st_item.SubjectArea_Description;

                                if (st_item.Children.Count() > 0)
                                {
                                    // Columns are filtered by their own Is_Selected flag. A table
                                    // is emitted only through its selected columns, or on its own
                                    // when it has no columns.
                                    foreach (SubjectAreaItem sc_item in st_item.Children.Where(r => r.Is_Selected))
                                    {
                                        dr_data = dt_data.NewRow();

                                        dr_data["Subject Area"] = sa_item.SubjectArea_Name;
                                        dr_data["Subject Area Display Name"] = sa_item.SubjectArea_DisplayName;
                                        dr_data["Subject Area Description"] = sa_item.SubjectArea_Description;
                                        dr_data["Table Name"] = st_item.SubjectArea_Name;
                                        dr_data["Table Display Name"] = st_item.SubjectArea_DisplayName;
                                        dr_data["Table Description"] = st_item.SubjectArea_Description;
                                        dr_data["Column Name"] = sc_item.SubjectArea_Name;
                                        dr_data["Column Display Name"] = sc_item.SubjectArea_DisplayName;
                                        dr_data["Column Description"] = sc_item.SubjectArea_Description;
                                        dr_data["Aggregate Rule"] = sc_item.Aggr_Rule;
                                        dr_data["Is Fact"] = sc_item.Is_FactFolder;

                                        dt_data.Rows.Add(dr_data);
                                    }
                                }
                                else
                                    dt_data.Rows.Add(dr_data);
                            }
                        }
                        else
                            dt_data.Rows.Add(dr_data);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, not rethrown, so the caller receives whatever rows were
                // added before the failure.
                Logger4Net.WriteException(ex);
            }

            return dt_data;
        }
        
        #endregion
        
        #region Delegate Commands
        /// <summary>
        /// The command is created on first access and cached in _SearchCommand, so every binding
        /// gets the same instance.
        /// </summary>
        public DelegateCommand<string> SearchCommand
        {
            get
            {
                if (_SearchCommand == null)
                {
                    _SearchCommand = new DelegateCommand<string>(this.SearchAction);
                }
                return _SearchCommand;
            }
        }
        
        /// <summary>
        /// Lazily created and cached in the same way as SearchCommand, and bound to ClearAction.
        /// </summary>
        public DelegateCommand<string> ClearSearchCommand
        {
            get
            {
                if (_ClearSearchCommand == null)
                {
                    _ClearSearchCommand = new DelegateCommand<string>(this.ClearAction);
                }
                return _ClearSearchCommand;
            }
        }
        
        /// <summary>
        /// Lazily created and cached, and bound to RefreshSAAction.
        /// </summary>
        public DelegateCommand<string> RefreshSACommand
        {
            get
            {
                if (_RefreshSACommand == null)
                {
                    _RefreshSACommand = new DelegateCommand<string>(this.RefreshSAAction);
                }
                return _RefreshSACommand;
            }
        }
        
        /// <summary>
        /// Resets the search by clearing SearchText and hiding the search result area. The string
        /// argument is ignored, and any exception from the property setters is swallowed.
        /// </summary>
        private void ClearAction(string obj)
        {
            try
            {
                SearchText = string.Empty;
                SearchCollectionVisibility = Visibility.Collapsed;
            }
            catch (Exception e)
            {
            }
        }
        
        public SubjectAreaItemCollection SubjectArea_Collection_Search
        {
            get
            {
                // The getter never returns null. After null is assigned, the next read creates and
                // caches a new empty collection without raising a change notification.
                if (_SubjectArea_Collection_Search == null)
                {
                    _SubjectArea_Collection_Search = new SubjectAreaItemCollection();
                }
                return _SubjectArea_Collection_Search;
            }

            set
            {
                _SubjectArea_Collection_Search = value;
                // The expression form names the property for the change notification, so bindings
                // refresh after the whole collection is replaced.
                OnPropertyChanged(() => this.SubjectArea_Collection_Search);
            }
        }
        #endregion
    }
}
