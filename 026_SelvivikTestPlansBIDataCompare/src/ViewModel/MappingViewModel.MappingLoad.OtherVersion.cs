/*
 * Rebuilds the mapping screen's column state from XML strings held on DataCompare_Model, first for
 * side one (Source_Columns / Source_Columns_old) and then, in a mirrored pass, for side two
 * (Target_Columns / Target_Columns_Old). For each side, the "old" list refills that side's column
 * list, mapped collection and join collection. The current list is then matched against those
 * collections by DisplayName only, to set flags and gather unmapped columns. Every change to a
 * bound collection or item flag goes through ApplicationDispatcher, and each group of changes is
 * followed by one of the Update...alesce calls. A busy indicator and busy-cursor event bracket the
 * whole load.
 */
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using Selvivik.TestPlans.BIDataCompare.Views;
using Telerik.Windows.Controls.GridView;

using Telerik.Windows.Controls.TreeView;
using Selvivik.CommonControls.Model;
using System.ComponentModel;
using Selvivik.Common.Behaviors;
using Selvivik.Entities;
using Selvivik.Common.Events;
using System.Data;
namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{       
    public partial class MappingViewModel : SelvivikViewModelBase, IViewModel
    {

        #region Internal_Methods

        /// <summary>
        /// Load mapping columns and update object with data
        /// </summary>
        internal async System.Threading.Tasks.Task LoadMappingAsync(bool resetMapping)
        {
            // The outer try logs any failure instead of rethrowing, so a caller awaiting this task
            // sees it complete normally while the finally block still clears the busy state.
            try
            {
                // Busy is switched on here and switched off in the finally block, so the indicator
                // and the cursor event are always paired.
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
               EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                // Both lists start empty, so a null, empty or undeserializable string leaves an
                // empty list and the later loops simply do nothing for it.
                MappingColumnCollection sourceTempList = new MappingColumnCollection();
                MappingColumnCollection targetTempList = new MappingColumnCollection();

                // Each deserialization has its own try, so a bad Source_Columns string is logged
                // and does not stop Source_Columns_old from loading.
                try
                {
                    if (!String.IsNullOrEmpty(DataCompare_Model.Source_Columns))
                    {
                        sourceTempList = Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Source_Columns);
                        // With resetMapping, IsMapped is cleared on every deserialized column
                        // before anything is copied, but IsMappedApplyJoin and Variant are left as
                        // stored.
                        if (resetMapping==true)
                            sourceTempList.ToList().ForEach(dd => dd.IsMapped = false);
                    }
                }
                catch (Exception ex) { Selvivik.Common.Logging.Logger4Net.WriteException(ex); }
                try
                {
                    // Source_Columns_old fills targetTempList, which is the list that rebuilds
                    // ColumnList_One, ColumnMapping_One and JoinMapping_One; sourceTempList is
                    // only matched against.
                    if (!String.IsNullOrEmpty(DataCompare_Model.Source_Columns_old))
                    {
                        targetTempList = Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Source_Columns_old);
                        if (resetMapping == true)
                            targetTempList.ToList().ForEach(dd => dd.IsMapped = false);
                    }
                }
                catch (Exception ex) { Selvivik.Common.Logging.Logger4Net.WriteException(ex); }

                // ResetMapping is dispatched before the side-one collections are refilled below.
                if (resetMapping == true)
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => ResetMapping());
                // Variant columns from the old list are added to ColumnList_One unless a column
                // with the same DisplayName is already there. Each dispatched lambda captures its
                // own item, because a foreach variable is a fresh variable per iteration.
                MappingColumnCollection sourceTempList1 = new MappingColumnCollection(targetTempList.Where(dd => dd.Variant == true));
                foreach (var item in sourceTempList1)
                {
                    if (ColumnList_One.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() == null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => ColumnList_One.Add(item));
                }

               // A fresh collection means mapped entries are rebuilt only from the old list.
               // JoinMapping_One is not replaced, so its existing entries stay and only new names
               // are added.
               ColumnMapping_One = new MappingColumnCollection();//To Avoid Single From Sequence Exception

                // When resetMapping is true, every IsMapped flag in targetTempList was cleared
                // above, so this filter yields no columns and ColumnMapping_One receives nothing
                // here.
                MappingColumnCollection tempMapList_One = new MappingColumnCollection(targetTempList.Where(dd => dd.IsMapped == true));
                foreach (var item in tempMapList_One)
                {
                    if (ColumnMapping_One.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() == null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => ColumnMapping_One.Add(item));
                }

                MappingColumnCollection tempJoinList_One = new MappingColumnCollection(targetTempList.Where(dd => dd.IsMappedApplyJoin == true));
                foreach (var item in tempJoinList_One)
                {
                    if (JoinMapping_One.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() == null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => JoinMapping_One.Add(item));
                }

                //To Avoid Operation Cannot Be Done ...Because It Involves Disable Item Which Is Prohibited And Thrown A Exception
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => UpdateColumnMapalesce());


                // Kept mapping entries whose DisplayName still exists in the current list are
                // flagged IsMapped; entries whose column is gone are left unchanged.
                foreach (var item in ColumnMapping_One)
                {
                    if (sourceTempList.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() != null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => item.IsMapped = true);
                }

                // Variant columns of the current list are added to the local tempMapList_One when
                // it has no column of that DisplayName.
                foreach (var item in sourceTempList.Where(dd => dd.Variant == true))
                {
                    if (tempMapList_One.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() == null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => tempMapList_One.Add(item));
                }
                // Join entries whose DisplayName still exists in the current list get
                // IsMappedApplyJoin set on the join entry itself.
                foreach (var item in JoinMapping_One)
                {
                    if (sourceTempList.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() != null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => item.IsMappedApplyJoin = true);
                }

                // A current-list column flagged for join whose name was not a join in the old list
                // is moved into tempJoinList_One, and its own flag is cleared.
                foreach (var item in sourceTempList.Where(dd => dd.IsMappedApplyJoin == true))
                {
                    if (tempJoinList_One.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() == null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => {
                        tempJoinList_One.Add(item);
                        item.IsMappedApplyJoin=false;
                });
                }
               Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => UpdateColumnMapJoinAlesce());

                // Example, once the dispatched adds have run: old list has A (IsMapped) and B
                // (IsMappedApplyJoin, Variant); current list has A and C. ColumnMapping_One gets
                // A, JoinMapping_One and ColumnList_One get B, A is flagged mapped, and only C
                // lands here.
                MappingColumnCollection tempColumnList_One = new MappingColumnCollection();

                // A current column is treated as unmapped only when its DisplayName appears in
                // neither ColumnMapping_One nor JoinMapping_One.
                foreach (var item in sourceTempList)
                {

                    var temp = ColumnMapping_One.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault();
                    var temp1 = JoinMapping_One.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault();

                    if (temp ==null && temp1==null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => tempColumnList_One.Add(item));
                }
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => UpdateColumntempMapJoinAlesce());


                // Side two repeats the side-one steps: Target_Columns is the current list, and
                // Target_Columns_Old rebuilds ColumnList_Two, ColumnMapping_Two and
                // JoinMapping_Two.
                MappingColumnCollection targetTempList1 = new MappingColumnCollection();
                MappingColumnCollection targetTempList2 = new MappingColumnCollection();
                
                try
                {
                    if (!string.IsNullOrEmpty(DataCompare_Model.Target_Columns))
                    {
                        targetTempList1 = Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Target_Columns);
                        if (resetMapping == true)
                            targetTempList1.ToList().ForEach(dd => dd.IsMapped = false);
                    }
                }
                catch(Exception ex) { Selvivik.Common.Logging.Logger4Net.WriteException(ex); }
                // Separate try, as on side one, so a bad Target_Columns string does not prevent
                // the old target list from loading.
                try
                {
                    if (!string.IsNullOrEmpty(DataCompare_Model.Target_Columns_Old))
                    {
                        targetTempList2 = Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Target_Columns_Old);
                        if (resetMapping == true)
                            targetTempList2.ToList().ForEach(dd => dd.IsMapped = false);
                    }
                }
                catch (Exception ex) { Selvivik.Common.Logging.Logger4Net.WriteException(ex); }

                // Variant columns from the old target list join ColumnList_Two unless the
                // DisplayName is already present.
                var targetTempList3 = new MappingColumnCollection(targetTempList2.Where(dd => dd.Variant == true));
                foreach (var item in targetTempList3)
                {
                    if (ColumnList_Two.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() == null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>  ColumnList_Two.Add(item));
                }

               // As on side one, only the mapped collection is replaced; JoinMapping_Two keeps its
               // entries.
               ColumnMapping_Two = new MappingColumnCollection();//To Avoid Single From Sequence Exception

           
                MappingColumnCollection tempMapList_Two = new MappingColumnCollection(targetTempList2.Where(dd => dd.IsMapped == true));

                foreach (var item in tempMapList_Two)
                {
                    if (ColumnMapping_Two.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() == null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => ColumnMapping_Two.Add(item));
                }

                MappingColumnCollection tempJoinList_Two = new MappingColumnCollection(targetTempList2.Where(dd => dd.IsMappedApplyJoin == true));
                foreach (var item in tempJoinList_Two)
                {
                    if (JoinMapping_Two.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() == null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => JoinMapping_Two.Add(item));
                }
                //To Avoid Operation Cannot Be Done ...Because It Involves Disable Item Which Is Prohibited And Thrown A Exception
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => UpdateColumnMapalesce());

                // Side-two mapped entries are flagged IsMapped when their DisplayName is present
                // in the current target list.
                foreach (var item in ColumnMapping_Two)
                {
                    if (targetTempList1.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() != null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>   item.IsMapped = true);
                }

                foreach (var item in targetTempList1.Where(dd => dd.Variant == true))
                {
                    if (tempMapList_Two.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() == null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>  tempMapList_Two.Add(item));
                }

                foreach (var item in JoinMapping_Two)
                {
                    if (targetTempList1.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() != null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => item.IsMappedApplyJoin = true);
                }

                // Current target columns flagged for join but absent from the old join list are
                // moved to tempJoinList_Two with their flag cleared.
                foreach (var item in targetTempList1.Where(dd => dd.IsMappedApplyJoin == true))
                {
                    if (tempJoinList_Two.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault() == null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => {
                        tempJoinList_Two.Add(item);
                        item.IsMappedApplyJoin = false;
                        });
                }



                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>  UpdateColumnMapJoinAlesce());
                MappingColumnCollection tempColumnList_Two = new MappingColumnCollection();
                // Current target columns found in neither ColumnMapping_Two nor JoinMapping_Two
                // are gathered as unmapped.
                foreach (var item in targetTempList1)
                {

                    var temp = ColumnMapping_Two.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault();
                    var temp1 = JoinMapping_Two.Where(dd => dd.DisplayName == item.DisplayName).FirstOrDefault();

                    if (temp==null && temp1 ==null)
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>  tempColumnList_Two.Add(item));
                }
                // Side two finishes with its own update call, UpdateColumnTwotempMapJoinAlesce,
                // rather than the one used for side one.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>  UpdateColumnTwotempMapJoinAlesce());
            }
            catch (Exception ex) { Selvivik.Common.Logging.Logger4Net.WriteException(ex); }
            finally
            {
                // Runs after success or a logged failure, so the busy indicator and busy cursor
                // are switched off in both cases.
                Is_BusyModel.SetBusyIndicator(false);
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        #endregion
    }
}
