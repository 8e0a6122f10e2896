/*
 * Restores a test plan's saved test-case selections onto the subject area tree held by this view
 * model. Saved items are loaded for the BI user found in the current step's parameters, and each
 * one is flagged selected when its stored child XML yields rows. Each item of
 * SubjectArea_Collection_Main is then matched against them by Tc_Id. For matches, the child tables
 * and columns named in the nested XML are marked selected, saved and clean. Main items are
 * appended to a copy of SubjectArea_Collection, which is then assigned back, while
 * is_loading_savedTcs stays true for the whole run.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.ViewModel;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;


namespace Selvivik.TestPlans.ViewModel
{
    public partial class SubjectAreaViewModel : SchedulerViewModelBase, Selvivik.Entities.IViewModel
    {
        /// <summary>
        /// Any exception is logged and not rethrown, so callers cannot tell a failed load from a
        /// successful one. A failure part way leaves main items already changed in place, while
        /// SubjectArea_Collection keeps its previous value.
        /// </summary>
        private async Task Load_SubjectArea_Details()
        {
            // Set before any work and cleared in the finally block, so it is true exactly while
            // this load runs.
            this.is_loading_savedTcs = true;
            try
            {
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, "Loading test case details.");
                this.Is_BusyModel.ChangeMessage("Loading test case details.. Please wait...");
                // The value stored under SelectedBIUser must be a BIModel; any other type makes
                // this cast throw, and the load ends in the catch below.
                var model = (Selvivik.Entities.BIModel)CurrentStep.Parameters.GetParameterValue(Selvivik.Entities.ConstantNames.SelectedBIUser);
                SubjectAreaItemCollection selected_items = Selvivik.TestPlans.Data.DBHelper.LoadTestCases(model,Test_Plan);
                SubjectAreaItemCollection selected_items_collection = new SubjectAreaItemCollection(selected_items);
                // Loops over a copy but sets the flag on the item found in selected_items, so a
                // null or empty child table leaves that item unselected. With duplicate Tc_Id
                // entries, each pass writes to the first of them, so the last duplicate's XML
                // decides its flag.
                foreach (Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem selected_item in selected_items_collection)
                {
                    string selected_Child = selected_item.Selected_Children_Xml;
                    DataTable dtSelected_children = Selvivik.TestPlans.Data.DBHelper.ConvertXMLToDatatable(selected_Child);
                    Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem mainItem = selected_items.Where(p => p.Tc_Id == selected_item.Tc_Id).FirstOrDefault();
                    if (dtSelected_children != null && dtSelected_children.Rows.Count > 0)
                    {
                        if (mainItem != null)
                        {
                            mainItem.Is_Selected = true;
                        }
                    }
                    else
                    {
                        if (mainItem != null)
                        {
                            mainItem.Is_Selected = false;
                        }
                    }
                }
                // Works on a copy so that the property is replaced only once, at the end, with the
                // merged result.
                SubjectAreaItemCollection SubjectArea_Collection = new SubjectAreaItemCollection(this.SubjectArea_Collection);
                // With no saved test cases the main items are left untouched, and the property is
                // simply reassigned with a copy of itself.
                if (selected_items.Count > 0)
                {

                    foreach (Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem main_items in SubjectArea_Collection_Main)
                    {
                        int count = selected_items.Where(p => p.Tc_Id == main_items.Tc_Id).Count();
                        // Every main item is reset first, so one without a saved entry ends
                        // unselected.
                        main_items.Is_Selected = false;
                        main_items.Is_SubjectArea = true;

                        if (count > 0)
                        {
                            // Example: with two saved entries for Tc_Id 5, count is 2 and only the
                            // first entry's flag is copied here, while the loop further down
                            // applies the children of both.
                            main_items.Is_Selected = selected_items.Where(p => p.Tc_Id == main_items.Tc_Id).FirstOrDefault().Is_Selected;
                            if (main_items.Children == null || main_items.Children != null && main_items.Children.Count <= 0)
                            {
                                if (selected_items.Where(p => p.Tc_Id == main_items.Tc_Id).FirstOrDefault().Is_Selected)
                                {
                                    await System.Threading.Tasks.Task.Run(() =>
                                    {
                                    });
                                }
                            }

                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                            });
                        }
                        bool any_item_selected = false;
                        // For a main item with no saved entry this loop does not run, so
                        // any_item_selected stays false and the block after it marks the item
                        // unselected but saved and clean.
                        foreach (Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem selectedItems in selected_items.Where(p => p.Tc_Id == main_items.Tc_Id))
                        {
                            string selected_Children_Xml = selectedItems.Selected_Children_Xml;
                            main_items.Tc_Id = selectedItems.Tc_Id;
                            DataTable selected_children = Selvivik.TestPlans.Data.DBHelper.ConvertXMLToDatatable(selected_Children_Xml);
                            foreach (DataRow dr in selected_children.Rows)
                            {
                                // A saved row matches a child only when Name equals the row's Name
                                // and Path equals its Schema_Name. For example, a row Orders /
                                // Sales selects the child named Orders whose Path is Sales, and
                                // rows without a match are skipped.
                                Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem filtered_item = main_items.Children.Where(p => p.Name == dr["Name"].ToString()
                                && p.Path == dr["Schema_Name"].ToString()).FirstOrDefault();

                                if (filtered_item != null)
                                {
                                    filtered_item.Is_Selected = true;
                                    // The try guards reading the Is_FactFolder column, and
                                    // TryParse leaves false for text that is not a boolean.
                                    try
                                    {
                                        bool is_fact_folder = false;
                                        bool.TryParse(dr["Is_FactFolder"].ToString(), out is_fact_folder);
                                        filtered_item.Is_FactFolder = is_fact_folder;
                                    }
                                    catch
                                    {

                                    }
                                    filtered_item.Is_Saved = true;
                                    filtered_item.Is_Dirty = false;
                                    // Only a matched child sets this, and it decides whether the
                                    // main item keeps the flag copied from its saved entry.
                                    any_item_selected = true;
                                    // Any error while applying columns is swallowed, so the table
                                    // stays selected even if its columns could not be restored.
                                    try
                                    {
                                        String str_selected_columns = dr["Selected Columns"].ToString();
                                        DataTable selected_cols = Selvivik.TestPlans.Data.DBHelper.ConvertXMLToDatatable(str_selected_columns);
                                        // Clearing all columns first means only the columns listed
                                        // in the saved XML end up selected.
                                        foreach (Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem subjectArea_col in filtered_item.Children)
                                        {
                                            subjectArea_col.Is_Selected = false;
                                        }
                                        foreach (DataRow dr_col in selected_cols.Rows)
                                        {
                                            // Columns match on Column_Name and Path from the
                                            // nested Selected Columns XML.
                                            Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem filtereditem_col = filtered_item.Children.Where(p => p.Name == dr_col["Column_Name"].ToString()
                                            && p.Path == dr_col["Path"].ToString()).FirstOrDefault();
                                            if (filtereditem_col != null)
                                            {
                                                filtereditem_col.Is_Selected = true;
                                                try
                                                {
                                                    bool is_fact_folder = false;
                                                    bool.TryParse(dr["Is_FactFolder"].ToString(), out is_fact_folder);
                                                    filtereditem_col.Is_FactFolder = is_fact_folder;
                                                }
                                                catch
                                                {

                                                }
                                                filtereditem_col.Is_Saved = true;
                                                filtereditem_col.Is_Dirty = false;
                                            }
                                        }
                                    }
                                    catch
                                    {

                                    }


                                }

                            }
                        }
                        // Overrides the flag taken from the saved entry when none of its rows
                        // matched a child.
                        if (!any_item_selected)
                        {
                            main_items.Is_Selected = false;
                            main_items.Is_Saved = true;
                            main_items.Is_Dirty = false;
                        }
                        // A main item is appended only when no entry with its Tc_Id is already in
                        // the working copy; otherwise the entry in the collection is kept as it
                        // is.
                        SubjectAreaItem filtered_item_ = SubjectArea_Collection.Where(p => p.Tc_Id == main_items.Tc_Id).FirstOrDefault();
                        if (filtered_item_ == null)
                        {
                            SubjectArea_Collection.Add(main_items);
                        }
                        else
                        {
                            filtered_item_ = main_items;
                        }
                    }
                }
                // Assigns a new collection built from the working copy rather than changing the
                // existing one in place.
                this.SubjectArea_Collection = new SubjectAreaItemCollection(SubjectArea_Collection);
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                this.is_loading_savedTcs = false;
            }
        }
    }
}
