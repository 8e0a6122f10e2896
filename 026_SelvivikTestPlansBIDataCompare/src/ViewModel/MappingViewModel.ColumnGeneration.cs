/*
 * Rebuilds the source and target column lists of the mapping screen from column snapshots stored
 * as XML on DataCompare_Model. Each side has a current snapshot (Source_Columns, Target_Columns)
 * and an older one (Source_Columns_old, Target_Columns_Old). The older snapshot seeds the mapped
 * and join collections. Those are then narrowed to the columns that the current snapshot flags as
 * mapped or join. Every current column not claimed by name goes back to the plain column list. A
 * busy indicator and a busy-cursor event surround the whole run.
 */
#region Namespace

using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System.Threading.Tasks;
#endregion

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class MappingViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Runs the merge for side one (the *_One collections) and then the same steps for side two
        /// (the *_Two collections). Columns count as equal when Column_Name and the string form of
        /// Column_DataTypes.DATATYPE both match, except in the last step of each side, which
        /// matches on name only. Every change to a collection goes through
        /// ApplicationDispatcher.Instance.Dispatch, while the duplicate checks read the collections
        /// directly. Each check therefore relies on earlier dispatched additions having already
        /// run.
        /// </summary>
        async Task GenerateColumns1()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Common.Events.CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                // Both lists start empty, so a blank or unreadable snapshot leaves an empty list
                // rather than null, and the LINQ calls below still work on it.
                MappingColumnCollection oldColumnsList1 = new MappingColumnCollection(), oldColumnsList2 = new MappingColumnCollection();
                // Each deserialization has its own try so that a bad current snapshot is only
                // logged and the older snapshot is still read.
                try
                {
                    if (!string.IsNullOrEmpty(DataCompare_Model.Source_Columns))
                    {
                        oldColumnsList1 = XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Source_Columns);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                try
                {
                    if (!string.IsNullOrEmpty(DataCompare_Model.Source_Columns_old))
                    {
                        oldColumnsList2 = XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Source_Columns_old);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                // Plain columns from the older snapshot, flagged neither join nor mapped, are
                // appended to ColumnList_One unless an entry with the same name and type string is
                // already present.
                var templist = new MappingColumnCollection(oldColumnsList2.Where(r => !r.Is_Join && !r.Is_Mapped));
                foreach (var cr in templist)
                {
                    if (ColumnList_One.Where(r => r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() == null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            ColumnList_One.Add(cr);
                        });
                    }
                }
                // ColumnMapping_One is emptied before seeding, whereas JoinMapping_One keeps its
                // existing entries and only gains missing ones.
                ColumnMapping_One = new MappingColumnCollection();
                var tempMapList_One = new MappingColumnCollection(oldColumnsList2.Where(r => r.Is_Mapped));
                foreach (var cr in tempMapList_One)
                {
                    if (ColumnMapping_One.Where(r => r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() == null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            ColumnMapping_One.Add(cr);
                        });
                    }
                }
                var tempJoinList_One = new MappingColumnCollection(oldColumnsList2.Where(r => r.Is_Join));
                foreach (var cr in tempJoinList_One)
                {
                    if (JoinMapping_One.Where(r => r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() == null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            JoinMapping_One.Add(cr);
                        });
                    }
                }
                // The lambdas below capture these two variables, so replacing them here gives the
                // following four loops fresh, empty collections to fill.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    tempMapList_One = new MappingColumnCollection();
                    tempJoinList_One = new MappingColumnCollection();
                });
                // This keeps the seeded mapped columns that the current snapshot also marks as
                // mapped, reusing the older objects and their order.
                foreach (var cr in ColumnMapping_One)
                {
                    if (oldColumnsList1.Where(r => r.Is_Mapped && r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() != null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            tempMapList_One.Add(cr);
                        });
                    }
                }
                // Adds the current snapshot's mapped columns that the previous loop did not cover.
                // For example, with older mapped {A:int, B:int} and current mapped {B:int,
                // C:varchar}, the result is {B (older object), C}, and A is dropped.
                foreach (var cr in oldColumnsList1.Where(r => r.Is_Mapped))
                {
                    if (tempMapList_One.Where(r => r.Is_Mapped && r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() == null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            tempMapList_One.Add(cr);
                        });
                    }
                }
                // Does the same for joins: it first keeps the seeded join columns that the current
                // snapshot also marks as join.
                foreach (var cr in JoinMapping_One)
                {
                    if (oldColumnsList1.Where(r => r.Is_Join && r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() != null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            tempJoinList_One.Add(cr);
                        });
                    }
                }
                // Then it appends the current snapshot's join columns that are still missing, so
                // the join set ends up matching the current snapshot's join flags.
                foreach (var cr in oldColumnsList1.Where(r => r.Is_Join))
                {
                    if (tempJoinList_One.Where(r => r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() == null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            tempJoinList_One.Add(cr);
                        });
                    }
                }

                // New collections are assigned instead of editing the bound ones in place.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    ColumnMapping_One = new MappingColumnCollection(tempMapList_One);
                    JoinMapping_One = new MappingColumnCollection(tempJoinList_One);
                });

                var tempColumnList_One = new MappingColumnCollection();
                // A current column returns to the plain list only if no mapped or join entry has
                // its name, whatever the type. A current "Id:int" is held back when "Id:bigint" is
                // mapped.
                foreach (var cr in oldColumnsList1)
                {
                    var tempcol = ColumnMapping_One.Where(r => r.Column_Name == cr.Column_Name).FirstOrDefault();
                    var tempcol2 = JoinMapping_One.Where(r => r.Column_Name == cr.Column_Name).FirstOrDefault();
                    if (tempcol == null && tempcol2 == null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // Clearing the flags changes the deserialized objects themselves, so
                            // they show as unassigned in the plain list.
                            cr.Is_Join = false;
                            cr.Is_Mapped = false;
                            tempColumnList_One.Add(cr);
                        });
                    }
                }
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // ColumnList_One is replaced as a whole by the unclaimed current columns.
                    ColumnList_One = new MappingColumnCollection(tempColumnList_One);
                });

                // Side two repeats the steps above, with Target_Columns as the current snapshot
                // and Target_Columns_Old as the older one.
                MappingColumnCollection oldColumnsList3 = new MappingColumnCollection(),
                    oldColumnsList4 = new MappingColumnCollection();
                try
                {
                    if (!string.IsNullOrEmpty(DataCompare_Model.Target_Columns))
                    {
                        oldColumnsList3 = XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Target_Columns);
                    }

                } catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                try
                {
                    if (!string.IsNullOrEmpty(DataCompare_Model.Target_Columns_Old))
                    {
                        oldColumnsList4 = XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Target_Columns_Old);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

                // Plain columns from the older target snapshot are appended to ColumnList_Two when
                // no entry with the same name and type is already there.
                var tempcolList = new MappingColumnCollection(oldColumnsList4.Where(r => !r.Is_Join && !r.Is_Mapped));
                foreach (var cr in tempcolList)
                {
                    if (ColumnList_Two.Where(r => r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() == null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            ColumnList_Two.Add(cr);
                        });
                    }
                }
                // As on side one, the mapped set is emptied before seeding, but existing join
                // entries are kept.
                ColumnMapping_Two = new MappingColumnCollection();
                var tempMapList_Two = new MappingColumnCollection(oldColumnsList4.Where(r => r.Is_Mapped));
                foreach (var cr in tempMapList_Two)
                {
                    if (ColumnMapping_Two.Where(r => r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() == null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            ColumnMapping_Two.Add(cr);
                        });
                    }
                }
                var tempJoinList_Two = new MappingColumnCollection(oldColumnsList4.Where(r => r.Is_Join));
                foreach (var cr in tempJoinList_Two)
                {
                    if (JoinMapping_Two.Where(r => r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() == null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            JoinMapping_Two.Add(cr);
                        });
                    }
                }
                // Replaces the captured temp lists so the next loops build fresh mapped and join
                // sets.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    tempMapList_Two = new MappingColumnCollection();
                    tempJoinList_Two = new MappingColumnCollection();
                });
                // Keeps the older mapped target columns that the current target snapshot still
                // marks as mapped.
                foreach (var cr in ColumnMapping_Two)
                {
                    if (oldColumnsList3.Where(r => r.Is_Mapped && r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() != null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            tempMapList_Two.Add(cr);
                        });
                    }
                }
                // Appends current mapped target columns not matched above, leaving the mapped set
                // equal to the current snapshot's mapped columns.
                foreach (var cr in oldColumnsList3.Where(r => r.Is_Mapped))
                {
                    if (tempMapList_Two.Where(r => r.Is_Mapped && r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() == null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            tempMapList_Two.Add(cr);
                        });
                    }
                }
                // Keeps the existing join columns that the current target snapshot also marks as
                // join.
                foreach (var cr in JoinMapping_Two)
                {
                    if (oldColumnsList3.Where(r => r.Is_Join && r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() != null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            tempJoinList_Two.Add(cr);
                        });
                    }
                }
                // Appends the current target snapshot's join columns that are still missing.
                foreach (var cr in oldColumnsList3.Where(r => r.Is_Join))
                {
                    if (tempJoinList_Two.Where(r => r.Column_Name == cr.Column_Name && r.Column_DataTypes.DATATYPE.ToString() == cr.Column_DataTypes.DATATYPE.ToString()).FirstOrDefault() == null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            tempJoinList_Two.Add(cr);
                        });
                    }
                }

                // Swaps in the rebuilt target mapped and join collections.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    ColumnMapping_Two = new MappingColumnCollection(tempMapList_Two);
                    JoinMapping_Two = new MappingColumnCollection(tempJoinList_Two);
                });

                var tempColumnList_Two = new MappingColumnCollection();
                // Matching is by name only, so a current target column whose name is already
                // mapped or joined under another type stays out of the plain list.
                foreach (var cr in oldColumnsList3)
                {
                    var tempcol = ColumnMapping_Two.Where(r => r.Column_Name == cr.Column_Name).FirstOrDefault();
                    var tempcol2 = JoinMapping_Two.Where(r => r.Column_Name == cr.Column_Name).FirstOrDefault();
                    if (tempcol == null && tempcol2 == null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => 
                        {
                            cr.Is_Join = false;
                            cr.Is_Mapped = false;
                            tempColumnList_Two.Add(cr);
                        });
                    }
                }
                // ColumnList_Two is replaced by the unclaimed current target columns.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    ColumnList_Two = new MappingColumnCollection(tempColumnList_Two);
                });
            }
            catch (Exception ex)
            {
                // Any other failure is logged and not rethrown, so callers awaiting this Task see
                // it complete normally.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on success and on failure, so the busy indicator and busy cursor are always
                // cleared.
                Is_BusyModel.SetBusyIndicator(false);
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Common.Events.CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }
    }
}
