/*
 * Automatically pairs source columns with target columns for a data comparison, either by fuzzy
 * name matching or by position, and then reloads the saved column lists from the model's XML.
 * AutoMapColumns works on a thread-pool task. It reads the shared collections on that worker
 * thread and routes changes to bound collections through ApplicationDispatcher. ColumnList_One/Two
 * hold the available columns, ColumnMapping_One/Two hold the mapped pairs, and JoinMapping_One/Two
 * hold the join columns. The busy indicator and busy cursor are switched off at the end whether or
 * not an error occurred. ResetMapping and resetMappingColumns are small helpers that clear all
 * mappings or flag one column as mapped.
 */
using System;
using System.Data;
using System.Linq;
using System.Resources;

using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Controls;
using Selvivik.Entities;
using static Selvivik.Common.Controls.RadWindowConfirmation;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class MappingViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Command Implimentations


        /// <summary>
        /// Item selects the strategy by its string form: "0" means fuzzy name matching, and any
        /// other value means positional pairing. Item must not be null, because ToString is called
        /// on it. Exceptions in the main body are logged and not rethrown.
        /// </summary>
        private System.Threading.Tasks.Task AutoMapColumns(object Item)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    GenerateColumns1();

                    // Merges the current mappings back into a working copy of the available source
                    // columns, so that already mapped columns become candidates again. A column
                    // counts as present when its name matches ignoring case and its data type's
                    // string form matches exactly. For example, "ID"/Int32 is skipped if
                    // "id"/Int32 is already listed, but "ID"/String is added.
                    MappingColumnCollection tempCol_one = new MappingColumnCollection(ColumnList_One);

                    //For Source Columns
                    foreach (MappingColumn cr in ColumnMapping_One)
                    {
                        if (tempCol_one.Where(r => r.Column_Name.Equals(cr.Column_Name, StringComparison.InvariantCultureIgnoreCase) && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() == null)
                            ApplicationDispatcher.Instance.Dispatch(() => { tempCol_one.Add(cr); });
                    }

                    // Does the same merge for target columns, except that the name comparison here
                    // is case-sensitive, so "ID" and "id" are both kept.
                    MappingColumnCollection tempCol_two = new MappingColumnCollection(ColumnList_Two);

                    //For Target Columns
                    foreach (MappingColumn cr in ColumnMapping_Two)
                    {
                        if (tempCol_two.Where(r => r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() == null)
                            ApplicationDispatcher.Instance.Dispatch(() => { tempCol_two.Add(cr); });
                    }

                    // The mapping collections are replaced, not cleared, before new pairs are
                    // built, so their previous contents survive only in tempCol_one and
                    // tempCol_two.
                    ColumnMapping_One = new MappingColumnCollection();
                    ColumnMapping_Two = new MappingColumnCollection();

                    // The matcher is built over the merged name lists of both sides.
                    FuzzyMapper matcher = new FuzzyMapper(tempCol_one.Select(o => o.Column_Name).ToList(), tempCol_two.Select(o => o.Column_Name).ToList());

                    if (Item.ToString().Equals("0"))
                    {
                        foreach (MappingColumn mc in tempCol_one)
                        {
                            MappingColumn _mappedColumn;

                            // Asks the matcher for a target name to pair with this source name,
                            // passing 10 through as the matcher's own parameter. An empty result
                            // falls back to an exact, case-insensitive name match below.
                            string mapString = matcher.GetMatchedString(mc.Column_Name, 10);

                            if (!string.IsNullOrEmpty(mapString))
                            {
                                _mappedColumn = tempCol_two.Where(p => p.Column_Name.Equals(mapString, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                            }
                            else
                            {
                                _mappedColumn = tempCol_two.Where(p => p.Column_Name.Equals(mc.Column_Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                            }

                            if (_mappedColumn != null)
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    // The pair is added only if neither column is already in a
                                    // mapping, so each source and target column is used at most
                                    // once and both collections grow together. In this branch,
                                    // index n of ColumnMapping_One pairs with index n of
                                    // ColumnMapping_Two. For example, if "CustName" and
                                    // "CustomerName" both resolve to target "CustomerName", only
                                    // the first one processed is mapped.
                                    if (tempCol_one.Where(r => r.Column_Name == mc.Column_Name).FirstOrDefault() != null && tempCol_two.Where(r => r.Column_Name == _mappedColumn.Column_Name).FirstOrDefault() != null)
                                    {
                                        MappingColumn o1 = ColumnMapping_One.Where(r => r.Column_Name.Equals(mc.Column_Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                                        MappingColumn o2 = ColumnMapping_Two.Where(r => r.Column_Name.Equals(_mappedColumn.Column_Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                                        if (o1 == null && o2 == null)
                                        {
                                            ColumnMapping_One.Add(mc);
                                            ColumnMapping_Two.Add(_mappedColumn);
                                        }
                                    }
                                });
                        }
                    }
                    else
                    {
                        // Positional pairing: column i of one side goes with column i of the
                        // other. With 5 source and 3 target columns, this branch loops i from 0 to
                        // 4 but dispatches only for i from 0 to 2, so the extra source columns get
                        // no partner.
                        if (tempCol_one.Count >= tempCol_two.Count)
                        {
                            for (var i = 0; i < tempCol_one.Count; i++)
                            {
                                if (i < tempCol_two.Count)
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        // resetMappingColumns always returns true, so this
                                        // condition only serves to mark the target column as
                                        // mapped and not joined before pairing.
                                        if (resetMappingColumns(tempCol_two[i]))
                                        {
                                            ColumnMapping_One = new MappingColumnCollection();
                                            ColumnMapping_Two = new MappingColumnCollection();
                                            if (Item.ToString().Equals("0"))
                                            {
                                                if (tempCol_one.Where(r => r.Column_Name == tempCol_one[i].Column_Name).FirstOrDefault() != null && tempCol_two.Where(r => r.Column_Name == tempCol_two[i].Column_Name).FirstOrDefault() != null)
                                                {
                                                    ColumnMapping_One.Add(tempCol_one[i]);
                                                    ColumnMapping_Two.Add(tempCol_two[i]);
                                                }
                                            }
                                            else
                                            {
                                                ColumnMapping_One.Add(tempCol_one[i]);
                                                ColumnMapping_Two.Add(tempCol_two[i]);
                                            }
                                        }
                                    });
                            }
                        }
                        else
                        {
                            // This branch is taken when the target side has more columns, so the
                            // loop walks the target list instead.
                            for (var i = 0; i < tempCol_two.Count; i++)
                            {
                                if (i <= tempCol_one.Count)
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        if (resetMappingColumns(tempCol_two[i]))
                                        {
                                            ColumnMapping_One = new MappingColumnCollection();
                                            ColumnMapping_Two = new MappingColumnCollection();
                                            if (Item.ToString().Equals("0"))
                                            {
                                                if (tempCol_one.Where(r => r.Column_Name == tempCol_one[i].Column_Name).FirstOrDefault() != null && tempCol_two.Where(r => r.Column_Name == tempCol_two[i].Column_Name).FirstOrDefault() != null)
                                                {
                                                    ColumnMapping_One.Add(tempCol_one[i]);
                                                    ColumnMapping_Two.Add(tempCol_two[i]);
                                                }
                                            }
                                            else
                                            {
                                                ColumnMapping_One.Add(tempCol_one[i]);
                                                ColumnMapping_Two.Add(tempCol_two[i]);
                                            }
                                        }
                                    });
                            }
                        }
                    }

                    // Both sides start as empty lists, so a missing or unreadable saved XML leaves
                    // that side empty instead of stopping the auto-mapping.
                    MappingColumnCollection tempColumnList_One = new MappingColumnCollection();
                    MappingColumnCollection tempColumnList_Two = new MappingColumnCollection();

                    try
                    {
                        // Each side is deserialized in its own try block, so a bad Source_Columns
                        // string does not prevent reading Target_Columns.
                        if (!string.IsNullOrEmpty(DataCompare_Model.Source_Columns))
                            tempColumnList_One = Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Source_Columns);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    try
                    {
                        if (!string.IsNullOrEmpty(DataCompare_Model.Target_Columns))
                            tempColumnList_Two = Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Target_Columns);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    // Source Columns
                    foreach (MappingColumn cr in tempColumnList_One)
                    {
                        // Saved source columns that are neither mapped nor used as join columns
                        // are appended to ColumnMapping_One. The lookups here use exact,
                        // case-sensitive names, unlike the case-insensitive checks in the fuzzy
                        // branch.
                        MappingColumn columnToMapSource = ColumnMapping_One.Where(r => r.Column_Name == cr.Column_Name).FirstOrDefault();

                        MappingColumn columnToMapJoinSource = JoinMapping_One.Where(r => r.Column_Name == cr.Column_Name).FirstOrDefault();

                        if (columnToMapSource == null && columnToMapJoinSource == null)
                            ApplicationDispatcher.Instance.Dispatch(() => { ColumnMapping_One.Add(cr); });
                    }

                    // The available source list is replaced with a copy of the saved columns,
                    // which drops the merged working list built at the start.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        ColumnList_One = new MappingColumnCollection(tempColumnList_One);
                    });

                    // Target Columns
                    foreach (MappingColumn cr in tempColumnList_Two)
                    {
                        // Saved target columns are handled in the same way, checked against
                        // ColumnMapping_Two and JoinMapping_Two.
                        MappingColumn columnToMapTarget = ColumnMapping_Two.Where(r => r.Column_Name == cr.Column_Name).FirstOrDefault();

                        MappingColumn columnToMapJoinTarget = JoinMapping_Two.Where(r => r.Column_Name == cr.Column_Name).FirstOrDefault();

                        if (columnToMapTarget == null && columnToMapJoinTarget == null)
                            ApplicationDispatcher.Instance.Dispatch(() => { ColumnMapping_Two.Add(cr); });
                    }

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        ColumnList_Two = new MappingColumnCollection(tempColumnList_Two);
                    });
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    // This runs after success and after a logged exception alike, so an error in
                    // the main body does not leave the UI busy. The event carries Test_Plan both
                    // as sender and as data.
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                }
            });
        }

        /// <summary>
        /// Forwards to Dispose, giving callers that hold the view model a public way to release it.
        /// </summary>
        public void DisposeViewModel()
        {
            this.Dispose();
        }

        /// <summary>
        /// Marks the column as mapped and not a join column. It always returns true, so callers can
        /// use it as a condition that also applies the flags.
        /// </summary>
        private bool resetMappingColumns(MappingColumn o)
        {
            o.Is_Join = false;
            o.Is_Mapped = true;

            return true;
        }

        /// <summary>
        /// Empties all four mapping collections in place, keeping the same collection objects,
        /// unlike AutoMapColumns, which assigns new ones.
        /// </summary>
        private void ResetMapping()
        {
            JoinMapping_One.Clear();
            JoinMapping_Two.Clear();
            ColumnMapping_One.Clear();
            ColumnMapping_Two.Clear();
        }

        #endregion 
    }
}
