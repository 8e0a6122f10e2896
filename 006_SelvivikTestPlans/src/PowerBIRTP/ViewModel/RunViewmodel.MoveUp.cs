/*
 * Moves a report's mapping up one place among reports of the same model type by swapping it with
 * the report just before it in ReportsCollection. Report and LQSReport items are handled by two
 * branches with the same logic, and only the Report branch changes edit icons. Each branch first
 * tries a direct swap through one temporary copy when any report of its kind lacks a Mapping_Name.
 * Otherwise it swaps in two stages that carry the clicked report's old mapping down through a
 * single-pass loop. Exceptions end the action, and only those reaching the outer handler are
 * logged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Newtonsoft.Json;


namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        #region ReportLevelOperations
        /// <summary>
        /// Value is expected to be a PBIReport; any other object gives a null cast, and the
        /// resulting exception is logged by the outer catch.
        /// </summary>
        private void MoveupClickAction(object Value)
        {
            try
            {

                // Only Report and LQSReport items are moved; any other model type leaves the
                // collection unchanged.
                if ((Value as PBIReport).ModelType.Equals(BIModelType.Report))
                {
                    // With no report of this kind having a smaller numeric Test_CaseId, the
                    // clicked report is already first and nothing moves. A Test_CaseId that is not
                    // numeric makes int.Parse throw before anything is changed.
                    if (ReportsCollection.Where(p => int.Parse(p.Test_CaseId) < int.Parse((Value as PBIReport).Test_CaseId) && p.ModelType.Equals(BIModelType.Report)).Count() == 0)
                    {
                        return;
                    }
                    // Reused by both paths below as a holding copy, so the clicked report's
                    // mapping survives being overwritten.
                    PBIReport tempfrom_value = new PBIReport();
                    PBIReport FromValue_Prev = new PBIReport();

                    // When any report of this kind has no mapping, only the clicked report and its
                    // predecessor swap here with the edit icon, and the swap below is skipped.
                    if (ReportsCollection.Where(p => p.ModelType.Equals(BIModelType.Report) && string.IsNullOrEmpty((p as PBIReport).Mapping_Name)).Count() > 0)
                    {
                        try
                        {
                            // The predecessor is the last match in collection order, not the one
                            // with the largest smaller id.
                            FromValue_Prev = ReportsCollection.Where(p => int.Parse(p.Test_CaseId) < int.Parse((Value as PBIReport).Test_CaseId) && p.ModelType.Equals(BIModelType.Report)).LastOrDefault() as PBIReport;
                            tempfrom_value.CopyMapping(FromValue_Prev);
                            FromValue_Prev.CopyMapping(Value as PBIReport);
                            (Value as PBIReport).CopyMapping(tempfrom_value);
                            (Value as PBIReport).IconVisibility_Edit = Visibility.Collapsed;
                            // The edit icon moves to the predecessor, which now holds the clicked
                            // report's former mapping.
                            FromValue_Prev.IconVisibility_Edit = Visibility.Visible;
                            return;
                        }
                        catch
                        {
                            // Failures in this swap end the action without reaching the outer log.
                            return;
                        }
                    }


                    // The clicked report and its predecessor of this kind, found by collection
                    // order as in the swap above, swap mappings. For ids 1, 2, 3 holding A, B, C,
                    // a click on 3 gives A, C, B.
                    PBIReport lm_firstValue = new PBIReport();
                    // Same predecessor lookup as the swap above; at least one match exists because
                    // of the earlier check.
                    lm_firstValue = ReportsCollection.Where(p => int.Parse(p.Test_CaseId) < int.Parse((Value as PBIReport).Test_CaseId) && p.ModelType.Equals(BIModelType.Report)).LastOrDefault() as PBIReport;
                   
                    // get clicked report
                    PBIReport lm_lastValue = new PBIReport();
                    // Worked through with the existing example: the clicked id 3 holds C and its
                    // predecessor id 2 holds B, so tempfrom_value takes C and id 3 takes B.
                    lm_lastValue = Value as PBIReport;



                    (tempfrom_value as PBIReport).CopyMapping(lm_lastValue);
                    // The clicked report's mapping is saved in tempfrom_value before it is
                    // overwritten. That saved value is carried down to the predecessor.
                    lm_lastValue.CopyMapping(lm_firstValue);

                    PBIReport tempto_value = new PBIReport();
                    // re order
                    for (int i = 0; i < 1; i++)
                    {
                        
                            // The single pass finds the report just written and then its
                            // predecessor.
                            lm_firstValue = ReportsCollection.Where(
                p => p.ModelType.Equals(BIModelType.Report) && int.Parse(p.Test_CaseId).Equals(int.Parse((lm_lastValue as PBIReport).Test_CaseId))).FirstOrDefault() as PBIReport;
                        
                            // Looks up the report found above again by its id and then finds its
                            // predecessor, so in the example this is id 2, still holding B.
                            lm_lastValue = ReportsCollection.Where(
                            p => p.ModelType.Equals(BIModelType.Report) && (int.Parse(p.Test_CaseId) < int.Parse((lm_firstValue as PBIReport).Test_CaseId))).LastOrDefault() as PBIReport;
                        
                        // The predecessor's old mapping goes to tempto_value before the carried
                        // value is written over it.
                        tempto_value.CopyMapping(lm_lastValue);
                        // In the example id 2 receives C, giving A, C, B. The following copy back
                        // into tempfrom_value is not used after the loop.
                        lm_lastValue.CopyMapping(tempfrom_value);
                        (tempfrom_value as PBIReport).CopyMapping(tempto_value);
                    }
                }
                else if ((Value as PBIReport).ModelType.Equals(BIModelType.LQSReport))
                {
                    // LQSReport items are handled the same way, matching only other LQSReport
                    // items; any non-numeric Test_CaseId is logged by the outer catch.
                    if (ReportsCollection.Where(p => int.Parse(p.Test_CaseId) < int.Parse((Value as PBIReport).Test_CaseId) && p.ModelType.Equals(BIModelType.LQSReport)).Count() == 0)
                    {
                        return;
                    }
                    PBIReport tempfrom_value = new PBIReport();
                    PBIReport FromValue_Prev = new PBIReport();

                    // Same early swap as the Report branch, triggered when any LQSReport has no
                    // Mapping_Name.
                    if (ReportsCollection.Where(p => p.ModelType.Equals(BIModelType.LQSReport) && string.IsNullOrEmpty((p as PBIReport).Mapping_Name)).Count() > 0)
                    {
                        try
                        {
                            FromValue_Prev = ReportsCollection.Where(p => int.Parse(p.Test_CaseId) < int.Parse((Value as PBIReport).Test_CaseId) && p.ModelType.Equals(BIModelType.LQSReport)).LastOrDefault() as PBIReport;
                            tempfrom_value.CopyMapping(FromValue_Prev);
                            FromValue_Prev.CopyMapping(Value as PBIReport);
                            (Value as PBIReport).CopyMapping(tempfrom_value);

                            // Unlike the Report branch, the edit icons are left as they are.
                            return;
                        }
                        catch
                        {
                            return;
                        }
                    }


                    PBIReport lm_firstValue = new PBIReport();
                    // The predecessor is the last earlier LQSReport in collection order.
                    lm_firstValue = ReportsCollection.Where(p => int.Parse(p.Test_CaseId) < int.Parse((Value as PBIReport).Test_CaseId) && p.ModelType.Equals(BIModelType.LQSReport)).LastOrDefault() as PBIReport;

                    // get clicked report
                    PBIReport lm_lastValue = new PBIReport();
                    lm_lastValue = Value as PBIReport;



                    (tempfrom_value as PBIReport).CopyMapping(lm_lastValue);
                    lm_lastValue.CopyMapping(lm_firstValue);

                    PBIReport tempto_value = new PBIReport();
                    // re order
                    for (int i = 0; i < 1; i++)
                    {

                        // Looks up the clicked report again by its Test_CaseId, so the next lookup
                        // is relative to it.
                        lm_firstValue = ReportsCollection.Where(
            p => p.ModelType.Equals(BIModelType.LQSReport) && int.Parse(p.Test_CaseId).Equals(int.Parse((lm_lastValue as PBIReport).Test_CaseId))).FirstOrDefault() as PBIReport;

                        lm_lastValue = ReportsCollection.Where(
                        p => p.ModelType.Equals(BIModelType.LQSReport) && (int.Parse(p.Test_CaseId) < int.Parse((lm_firstValue as PBIReport).Test_CaseId))).LastOrDefault() as PBIReport;

                        tempto_value.CopyMapping(lm_lastValue);
                        // The predecessor receives the clicked report's original mapping,
                        // completing the swap.
                        lm_lastValue.CopyMapping(tempfrom_value);
                        (tempfrom_value as PBIReport).CopyMapping(tempto_value);
                    }

                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the inner try, including failed parses and null
                // casts, so the click never propagates an exception.
                Logger4Net.WriteException(ex);
            }
        }
     
        #endregion
    }
}
