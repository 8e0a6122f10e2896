/*
 * Builds the three-level tree of subject areas, their tables and their columns that a test run
 * offers for selection, and stores the selected part in the current step's parameters.
 * CreateSubjectAreaCollection reads two config settings that filter table and column identifiers,
 * fetches subject areas from the BI web service for the model's version, fills in tables for areas
 * that already have saved test cases, and sorts each level by display name. Assigning the result
 * to SubjectArea_Collection_Main rebuilds SubjectArea_Collection from the selected top-level
 * items, and that rebuilt collection is what gets stored in the step. Closing the matching test
 * plan cancels pending work and disposes the view model, which unhooks its static event handlers
 * and disposes the current step.
 */
using Selvivik.Common;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.ComponentModel.Composition;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Menu Items

        /// <summary>
        /// Holds the top-level areas that were marked selected when SubjectArea_Collection_Main was
        /// last assigned. The getter creates an empty collection on demand, so it never returns
        /// null, even after null has been assigned.
        /// </summary>
        public SubjectAreaItemCollection SubjectArea_Collection
        {
            get
            {
                if (_SubjectArea_Collection == null)
                {
                    _SubjectArea_Collection = new SubjectAreaItemCollection();
                }

                return _SubjectArea_Collection;
            }
            set
            {
                _SubjectArea_Collection = value;
                OnPropertyChanged(() => SubjectArea_Collection);
            }
        }

        /// <summary>
        /// Holds the full sorted tree built by CreateSubjectAreaCollection. Its setter is the only
        /// place shown that derives SubjectArea_Collection from it.
        /// </summary>
        public SubjectAreaItemCollection SubjectArea_Collection_Main
        {
            get
            {
                if (_SubjectArea_Collection_Main == null)
                {
                    _SubjectArea_Collection_Main = new SubjectAreaItemCollection();
                }

                return _SubjectArea_Collection_Main;
            }
            set
            {
                _SubjectArea_Collection_Main = value;
                // Assigning null skips the rebuild and leaves SubjectArea_Collection unchanged,
                // while the next read of this property returns a new empty collection.
                if (value != null)
                {
                    // Only top-level items are filtered, so selection flags on tables or columns
                    // play no part here. The getter returns the field that was just set, which is
                    // the same object as value.
                    SubjectArea_Collection = new SubjectAreaItemCollection(SubjectArea_Collection_Main.Where(r => r.Is_Selected));
                }
                OnPropertyChanged(() => SubjectArea_Collection_Main);
            }
        }

        /// <summary>
        /// Rebuilds both collections from the BI service on every call and replaces the earlier
        /// tree instead of merging with it. It needs CurrentStep to hold a BIModel under
        /// SelectedBIUser; a missing one makes the version check throw.
        /// </summary>
        public async Task CreateSubjectAreaCollection()
        {
            string excludeSAIdentiefiers = string.Empty;
            string[] seps = new[] { "," };
            // If the setting is missing, the swallowed exception leaves this null. String.Split
            // with a null separator array then splits on whitespace, so names are still filtered,
            // but on spaces.
            string[] excludeValstrings = null;
            try
            {
                excludeSAIdentiefiers = ConfigSharedData.Instance.ConfigSettings["SubjectAreaExcludeTableColumnCharacters"].ToString();
                excludeValstrings = excludeSAIdentiefiers.Split(seps, 
                                        StringSplitOptions.RemoveEmptyEntries);
            }
            catch { }

            int exin_option = 0;
            try
            {
                // If parsing fails, TryParse leaves 0, and a missing key throws before the call,
                // so the value also stays 0. The value 0 filters on names and 1 on display names;
                // any other value leaves the identifier empty, which filters out every table and
                // column.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SubjectAreaExcludeTableColumnCharactersType"].ToString(), out exin_option);
            }
            catch { }
            var returnCollection = new SubjectAreaItemCollection();


            var _BIModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;
            // The server's list describes only its first subject area; each other one the plan has
            // saved is described by its name, so its saved tables are in the tree.
            var saved_Names = DBHelper.LoadTestCases(_BIModel, Test_Plan).Select(s => s.SubjectArea_Name).ToList();
            // The two branches differ only in which service call they use and in the debug logging
            // that the second branch adds.
            if (_BIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
            {
                var SubjectAreas = BIServiceContext.Instance.GetSubjectAreas_10G(_BIModel);
                int sub_area_Id = 0;
                foreach (var d in SubjectAreas)
                {
                    // Areas that the list returned without tables, but that appear among the
                    // plan's saved test cases, are fetched again one by one. If that call returns
                    // null, tables stays null and the area is left with no children.
                    if (d.tables == null && saved_Names.Contains(d.name))
                        d.tables = BIServiceContext.Instance.GetSubjectAreas_10G(_BIModel, new[] { d.name })?.tables;
                    SubjectAreaItem subitem = new SubjectAreaItem();
                    // Ids count from 0 in list order, before sorting, so after the final OrderBy
                    // they no longer match display order.
                    subitem.SubjectArea_Id = sub_area_Id++;
                    subitem.SubjectArea_Name = d.name;
                    subitem.SubjectArea_DisplayName = d.displayName;
                    subitem.SubjectArea_Description = d.description;
                    subitem.Is_FactFolder = false;
                    subitem.Is_FactFolderCheckEnabled = true;
                    subitem.Is_Selected = false;
                    subitem.Is_SubjectArea = true;

                    int table_Id = 0;
                    // Is_Selected is set only when the area has tables, and this is what puts the
                    // area into SubjectArea_Collection. An area whose tables are all filtered out
                    // still counts as selected.
                    if (d.tables != null && d.tables.Count() > 0)
                    {
                        subitem.Is_Selected = true;
                        foreach (var dr in d.tables)
                        {
                            string table_ident_val = string.Empty;
                            if (exin_option == 0)
                            {
                                table_ident_val = dr.name;
                            }
                            else if (exin_option == 1)
                            {
                                table_ident_val = dr.displayName;
                            }

                            // A table is kept when splitting its identifier on the configured
                            // strings leaves at least one non-empty piece. For example, with
                            // separator "#", "Sales#Q1" gives two pieces and is kept, while "#" or
                            // "##" give none and the table is dropped.
                            string[] tableKeyWords = table_ident_val.Split(excludeValstrings, 
                                                        StringSplitOptions.RemoveEmptyEntries);

                            if (tableKeyWords.Count() > 0)
                            {
                                SubjectAreaItem subdefitem = new SubjectAreaItem();
                                // The counter moves for every table that passes the filter, even
                                // one that is later dropped for having no columns. With tables A
                                // (no columns) and B, A takes id 0 and is discarded, so B gets id
                                // 1.
                                subdefitem.SubjectArea_Id = table_Id++;
                                subdefitem.SubjectArea_Name = dr.name;
                                subdefitem.SubjectArea_DisplayName = dr.displayName;
                                subdefitem.SubjectArea_Description = dr.description;

                                bool is_fact = false;
                                int column_Id = 0;
                                if (dr.columns != null && dr.columns.Count() > 0)
                                {
                                    // A single aggregatable column marks the whole table as a fact
                                    // folder, and every kept column inherits that flag below.
                                    if (dr.columns.Where(r => r.aggregatable == true).Count() > 0)
                                    {
                                        is_fact = true;
                                    }
                                    foreach (var col in dr.columns)
                                    {
                                        string col_ident_val = string.Empty;
                                        if (exin_option == 0)
                                        {
                                            col_ident_val = col.name;
                                        }
                                        else if (exin_option == 1)
                                        {
                                            col_ident_val = col.displayName;
                                        }

                                        // Columns use the same rule as tables: a column whose
                                        // identifier consists only of separator strings, or is
                                        // empty, is skipped.
                                        string[] colKeyWords = col_ident_val.Split(excludeValstrings, StringSplitOptions.RemoveEmptyEntries);

                                        if (colKeyWords.Count() > 0)
                                        {
                                            SubjectAreaItem coldefitem = new SubjectAreaItem();
                                            coldefitem.SubjectArea_Id = column_Id++;
                                            coldefitem.SubjectArea_Name = col.name;
                                            coldefitem.SubjectArea_DisplayName = col.displayName;
                                            coldefitem.SubjectArea_Description = col.description;
                                            coldefitem.Aggr_Rule = col.aggrRule;
                                            coldefitem.Is_FactFolder = is_fact;
                                            coldefitem.Is_FactFolderCheckEnabled = true;
                                            coldefitem.Parent = subdefitem;
                                            subdefitem.Children.Add(coldefitem);
                                        }
                                    }

                                    // Children is replaced by a new sorted collection. Each
                                    // column's Parent still points to subdefitem itself, so the
                                    // links stay valid.
                                    subdefitem.Children = new SubjectAreaItemCollection(subdefitem.Children.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable());
                                }

                                subdefitem.Is_FactFolder = is_fact;
                                subdefitem.Is_FactFolderCheckEnabled = true;
                                subdefitem.Parent = subitem;
                                // Tables without any kept column are never attached, so the tree
                                // has no empty table nodes.
                                if (subdefitem.Children.Count > 0)
                                {
                                    subitem.Children.Add(subdefitem);
                                }
                            }
                        }

                        // Tables are sorted by display name in the same way as columns; their
                        // table ids keep the order in which the service returned them.
                        subitem.Children = new SubjectAreaItemCollection(subitem.Children.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable());
                    }

                    returnCollection.Add(subitem);
                }
            }
            else
            {
                // Mirrors the Version6 branch step for step, using the 11G service calls and
                // adding debug logging.
                var SubjectAreas = BIServiceContext.Instance.GetSubjectAreas_11G(_BIModel);
                int sub_area_Id = 0;
                foreach (var d in SubjectAreas)
                {
                    if (d.tables == null && saved_Names.Contains(d.name))
                        d.tables = BIServiceContext.Instance.GetSubjectAreas_11G(_BIModel, new[] { d.name })?.tables;
                    SubjectAreaItem subitem = new SubjectAreaItem();
                    subitem.SubjectArea_Id = sub_area_Id++;
                    subitem.SubjectArea_Name = d.name;
                    subitem.SubjectArea_DisplayName = d.displayName;
                    subitem.SubjectArea_Description = d.description;
                    subitem.Is_FactFolder = false;
                    subitem.Is_FactFolderCheckEnabled = true;
                    subitem.Is_Selected = false;
                    subitem.Is_SubjectArea = true;

                    int table_Id = 0;
                    if (d.tables != null && d.tables.Count() > 0)
                    {
                        subitem.Is_Selected = true;
                        foreach (var dr in d.tables)
                        {
                            string table_ident_val = string.Empty;
                            if (exin_option == 0)
                            {
                                table_ident_val = dr.name;
                            }
                            else if (exin_option == 1)
                            {
                                table_ident_val = dr.displayName;
                            }
                            // The log line is written before the keyword filter, so it also lists
                            // tables that are dropped afterwards.
                            Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Debug, string.Format("Loaded Table - Table: {0} - Display Name: {1}", dr.name, dr.displayName));

                            string[] tableKeyWords = table_ident_val.Split(excludeValstrings, 
                                                        StringSplitOptions.RemoveEmptyEntries);

                            if (tableKeyWords.Count() > 0)
                            {
                                SubjectAreaItem subdefitem = new SubjectAreaItem();
                                subdefitem.SubjectArea_Id = table_Id++;
                                subdefitem.SubjectArea_Name = dr.name;
                                subdefitem.SubjectArea_DisplayName = dr.displayName;
                                subdefitem.SubjectArea_Description = dr.description;

                                bool is_fact = false;
                                int column_Id = 0;
                                if (dr.columns != null && dr.columns.Count() > 0)
                                {
                                    if (dr.columns.Where(r => r.aggregatable == true).Count() > 0)
                                    {
                                        is_fact = true;
                                    }
                                    foreach (var col in dr.columns)
                                    {
                                        string col_ident_val = string.Empty;
                                        if (exin_option == 0)
                                        {
                                            col_ident_val = col.name;
                                        }
                                        else if (exin_option == 1)
                                        {
                                            col_ident_val = col.displayName;
                                        }
                                        // Every column of a table with columns is logged,
                                        // including columns that the filter then skips.
                                        Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Debug, string.Format("Loaded Column - Column: {0} - Display Name: {1}", col.name, col.displayName));

                                        string[] colKeyWords = col_ident_val.Split(excludeValstrings, StringSplitOptions.RemoveEmptyEntries);

                                        if (colKeyWords.Count() > 0)
                                        {
                                            SubjectAreaItem coldefitem = new SubjectAreaItem();
                                            coldefitem.SubjectArea_Id = column_Id++;
                                            coldefitem.SubjectArea_Name = col.name;
                                            coldefitem.SubjectArea_DisplayName = col.displayName;
                                            coldefitem.SubjectArea_Description = col.description;
                                            coldefitem.Aggr_Rule = col.aggrRule;
                                            coldefitem.Is_FactFolder = is_fact;
                                            coldefitem.Is_FactFolderCheckEnabled = true;
                                            coldefitem.Parent = subdefitem;
                                            subdefitem.Children.Add(coldefitem);
                                        }
                                    }

                                    subdefitem.Children = new SubjectAreaItemCollection(subdefitem.Children.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable());
                                }

                                subdefitem.Is_FactFolder = is_fact;
                                subdefitem.Is_FactFolderCheckEnabled = true;
                                subdefitem.Parent = subitem;
                                if (subdefitem.Children.Count > 0)
                                {
                                    subitem.Children.Add(subdefitem);
                                }
                            }
                        }

                        subitem.Children = new SubjectAreaItemCollection(subitem.Children.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable());
                    }

                    returnCollection.Add(subitem);
                }
            }

            // This assignment must come before the next line, because the Main setter is what
            // rebuilds SubjectArea_Collection from the selected areas.
            SubjectArea_Collection_Main = new SubjectAreaItemCollection(returnCollection.OrderBy(s => s.SubjectArea_DisplayName).AsEnumerable());
            // The step receives the filtered collection of selected areas, not the full tree.
            CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_Collection, SubjectArea_Collection);
        }

        #endregion Menu Items

        /// <summary>
        /// Like the other collections, it is created lazily, so its getter never returns null.
        /// </summary>
        public SubjectAreaTestTypeCollection SubjectAreaTestType_Collection
        {
            get
            {
                if (_SubjectAreaTestType_Collection == null)
                {
                    _SubjectAreaTestType_Collection = new SubjectAreaTestTypeCollection();
                }

                return _SubjectAreaTestType_Collection;
            }
            set
            {
                _SubjectAreaTestType_Collection = value;
                OnPropertyChanged(() => SubjectAreaTestType_Collection);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// The event is raised for any closed plan, so it reacts only when the payload is a
        /// TestPlan whose Id matches this view model's plan. Cancellation is requested before
        /// disposal, so running work is told to stop before CurrentStep is disposed.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, Common.Events.CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan argsT = (TestPlan)(e.Data);
                if (argsT.Id == Test_Plan.Id)
                {
                    Task_Canceller.Cancel();
                    this.Dispose();
                }
            }
        }

        /// <summary>
        /// The guard keeps the handlers from being unsubscribed and the step from being disposed
        /// twice. The flag is still set, and the base class is still called, on every call,
        /// repeated ones included.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Both events are reached through the type, so they are static and keep this
                    // instance referenced until the handlers are removed.
                    Common.Events.EventsHandler.OnStopTestRun -= EventsHandler_OnStopTestRun;
                    Common.Events.EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
                    CurrentStep.Dispose();
                }
            }
            this.disposed = true;
            // Call the base class implementation.
            base.Dispose(disposing);
        }
        /// <summary>
        /// Runs the managed cleanup path and tells the garbage collector to skip any finalizer for
        /// this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Members
    }
}
