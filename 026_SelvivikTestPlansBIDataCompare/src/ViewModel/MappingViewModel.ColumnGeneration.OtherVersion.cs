/*
 * Rebuilds the two sides' column lists and column mappings for a table-compare test plan's mapping
 * screen. It reads the source and target tables' column details from their connections and keeps
 * in each list only those current columns whose name and data type no longer match a table column.
 * It then pairs source with target columns, either by fuzzy name match or by position. Last, it
 * adds back the columns saved in the data-compare model as XML, skipping any already mapped or
 * join-mapped, and makes the saved lists the new column lists. Every change to the bound
 * collections is handed to ApplicationDispatcher.Dispatch.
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
        /// <summary>
        /// With resetMapping false, columns are paired by fuzzy name match; with it true, they are
        /// paired by index. The whole body runs through SelviVikCommandImplementation.
        /// </summary>
        private async System.Threading.Tasks.Task GenerateColumns(bool resetMapping = false)
        {
            await SelviVikCommandImplementation(async () => {

                TestPlan testPlan = Test_Plan;

                // With no plan there is nothing to compare, and the lists are left as they are.
                if (testPlan == null)
                    return;

                TableComparisonModel testPlanModel = testPlan.TestPlanModel as TableComparisonModel;

                ConnectionInfo _connectionInfoOne = new ConnectionInfo(testPlanModel.Source_Connection);
                TableInfo oldTable_one = testPlanModel.Source_Table;

                if (oldTable_one == null)
                    oldTable_one = new TableInfo();

                // The plan's own Source_Table object, when there is one, is changed in place here.
                // Clearing its properties first means a failed read leaves a table with no
                // columns, so the step below builds an empty DataTable rather than reusing stale
                // columns.
                oldTable_one.TableProperties = null;

                try
                {
                    // The source read passes both flags as true. The target read below leaves them
                    // at their defaults.
                    oldTable_one = await Selvivik.Data.Utils.DBHelper.GetTableDetails(_connectionInfoOne, oldTable_one.SCHEMA_NAME, oldTable_one.TABLE_NAME, true, true);
                }
                catch (Exception ex)
                {
                }

                ConnectionInfo _connectionInfoTwo = new ConnectionInfo(testPlanModel.Target_Connection);
                TableInfo oldTable_two = testPlanModel.Target_Table;

                if (oldTable_two == null)
                    oldTable_two = new TableInfo();

                oldTable_two.TableProperties = null;

                try
                {
                    // If the read throws, the earlier object stays, with its properties still
                    // cleared.
                    oldTable_two = await Selvivik.Data.Utils.DBHelper.GetTableDetails(_connectionInfoTwo, oldTable_two.SCHEMA_NAME, oldTable_two.TABLE_NAME);
                }
                catch (Exception ex)
                {
                }


                // Absent or empty column details give an empty DataTable. The lookups below then
                // find no match, so every current column is kept in the list.
                DataTable DT_One = (oldTable_one?.TableProperties?.Columns == null || oldTable_one.TableProperties.Columns.Count == 0) ? new DataTable() : TableDetailsHelper.ConvertToDataTable(oldTable_one.TableProperties.Columns);

                // DBHelper.GenerateColumns turns the column details into rows that the filters
                // below read by "ColumnName" and "DataTypes".
                DataTable dt_one = DBHelper.GenerateColumns(DT_One);

                DataTable DT_Two = (oldTable_two?.TableProperties?.Columns == null || oldTable_two.TableProperties.Columns.Count == 0) ? new DataTable() : TableDetailsHelper.ConvertToDataTable(oldTable_two.TableProperties.Columns);

                DataTable dt_two = DBHelper.GenerateColumns(DT_Two);

                // Null collections are created so the clears, copies and adds below have an object
                // to work on.
                if (ColumnMapping_One == null)
                    ColumnMapping_One = new MappingColumnCollection();

                if (ColumnMapping_Two == null)
                    ColumnMapping_Two = new MappingColumnCollection();


                if (ColumnList_One == null)
                    ColumnList_One = new MappingColumnCollection();

                if (ColumnList_Two == null)
                    ColumnList_Two = new MappingColumnCollection();

                // Both pairs of clears are dispatched before the working copies are taken.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    ColumnList_One.Clear();
                    ColumnList_Two.Clear();
                });


                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    ColumnMapping_One.Clear();
                    ColumnMapping_Two.Clear();
                });


                // The working copy comes from the mapping list when the model has no saved source
                // columns, and from the column list otherwise. For example, an empty
                // Source_Columns makes tempCol_one a copy of ColumnMapping_One.
                MappingColumnCollection tempCol_one = new MappingColumnCollection(string.IsNullOrEmpty(DataCompare_Model.Source_Columns) ? ColumnMapping_One : ColumnList_One);

                //For Source Columns
                foreach (MappingColumn cr in tempCol_one)
                {
                    // A column goes back into the list only when no table row has both its name,
                    // compared without case, and its data type. For example, CUST_ID held with one
                    // type while the table now gives CUST_ID another type stays listed.
                    if (dt_one.AsEnumerable().Where(r => (r.Field<string>("ColumnName").Equals(cr.Column_Name, StringComparison.InvariantCultureIgnoreCase) && r.Field<object>("DataTypes").ToString() == cr.Column_DataTypes.DATATYPE.ToString())).FirstOrDefault() == null)
                        ApplicationDispatcher.Instance.Dispatch(() => { ColumnList_One.Add(cr); });
                }

                MappingColumnCollection tempCol_two = new MappingColumnCollection(string.IsNullOrEmpty(DataCompare_Model.Target_Columns) ? ColumnMapping_Two : ColumnList_Two);

                //For Target Columns
                foreach (MappingColumn cr in tempCol_two)
                {
                    // On the target side the name test is an exact, case-sensitive comparison.
                    if (dt_two.AsEnumerable().Where(r => (r.Field<string>("ColumnName") == cr.Column_Name && r.Field<object>("DataTypes").ToString() == cr.Column_DataTypes.DATATYPE.ToString())).FirstOrDefault() == null)
                        ApplicationDispatcher.Instance.Dispatch(() => { ColumnList_Two.Add(cr); });
                }

                // Fresh mapping collections replace the cleared ones, and the pairing below fills
                // these new objects.
                ColumnMapping_One = new MappingColumnCollection();
                ColumnMapping_Two = new MappingColumnCollection();


                // The matcher is built from the names in the two working copies, so only those
                // names can be matched.
                FuzzyMapper matcher = new FuzzyMapper(tempCol_one.Select(o => o.Column_Name).ToList(), tempCol_two.Select(o => o.Column_Name).ToList());

                // Without resetMapping the columns are paired by fuzzy name match; with it, by
                // position.
                if (!resetMapping)
                {
                    foreach (MappingColumn mc in tempCol_one)
                    {
                        MappingColumn _mappedColumn;

                        // When there is no fuzzy match, the code falls back to a target column of
                        // the same name, ignoring case.
                        string mapString = matcher.GetMatchedString(mc.Column_Name);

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
                                    // Inside the dispatched step, a pair is added only when
                                    // neither name is already in its mapping list. For example, if
                                    // source AMOUNT and AMT both match target AMOUNT, only the
                                    // first one dispatched is mapped and the other is skipped.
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
                    // The loop runs over the longer of the two working copies, and the pairs are
                    // made index by index.
                    if (tempCol_one.Count >= tempCol_two.Count)
                    {
                        for (var i = 0; i < tempCol_one.Count; i++)
                        {
                            if (i < tempCol_two.Count)
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    // The pair at an index is taken when resetMappingColumns
                                    // accepts the target column there. Each taken index starts
                                    // both mapping lists afresh before adding its pair.
                                    if (resetMappingColumns(tempCol_two[i]))
                                    {
                                        ColumnMapping_One = new MappingColumnCollection();
                                        ColumnMapping_Two = new MappingColumnCollection();
                                        if (!resetMapping)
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
                        for (var i = 0; i < tempCol_two.Count; i++)
                        {
                            if (i <= tempCol_one.Count)
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    if (resetMappingColumns(tempCol_two[i]))
                                    {
                                        ColumnMapping_One = new MappingColumnCollection();
                                        ColumnMapping_Two = new MappingColumnCollection();
                                        if (!resetMapping)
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

                // For Joining Columns

                MappingColumnCollection tempColumnList_One;
                MappingColumnCollection tempColumnList_Two;


                // Empty defaults mean a saved list that is absent or cannot be read adds nothing
                // below.
                tempColumnList_One = new MappingColumnCollection();

                tempColumnList_Two = new MappingColumnCollection();

                try
                {
                    // The saved list is the XML of a MappingColumnCollection. If parsing fails,
                    // the error is logged and the empty list is kept.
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

                #region Precesing Mapped Columns

                // Source Columns
                foreach (MappingColumn cr in tempColumnList_One)
                {
                    // A saved column is added back to the mapping only when neither the mapping
                    // nor the join mapping holds its exact name. For example, a saved column
                    // already used as a join key stays out.
                    MappingColumn columnToMapSource = ColumnMapping_One.Where(r => r.Column_Name == cr.Column_Name).FirstOrDefault();

                    MappingColumn columnToMapJoinSource = JoinMapping_One.Where(r => r.Column_Name == cr.Column_Name).FirstOrDefault();

                    if (columnToMapSource == null && columnToMapJoinSource == null)
                        ApplicationDispatcher.Instance.Dispatch(() => { ColumnMapping_One.Add(cr); });
                }

                //New Source Columns
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // The column list becomes a copy of the saved source list, replacing what the
                    // earlier steps put in it.
                    ColumnList_One = new MappingColumnCollection(tempColumnList_One);
                });

                // For Target Columns
                foreach (MappingColumn cr in tempColumnList_Two)
                {
                    // Target columns follow the same rule: an exact name already in the mapping or
                    // the join mapping keeps a saved column out.
                    MappingColumn columnToMapTarget = ColumnMapping_Two.Where(r => r.Column_Name == cr.Column_Name).FirstOrDefault();

                    MappingColumn columnToMapJoinTarget = JoinMapping_Two.Where(r => r.Column_Name == cr.Column_Name).FirstOrDefault();

                    if (columnToMapTarget == null && columnToMapJoinTarget == null)
                        ApplicationDispatcher.Instance.Dispatch(() => { ColumnMapping_Two.Add(cr); });
                }

                //New Target Columns

                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // The target column list becomes a copy of the saved target list. When nothing
                    // was saved, it is empty.
                    ColumnList_Two = new MappingColumnCollection(tempColumnList_Two);
                });
                #endregion

            });
        }
    }
}
