/*
 * Gathers the drill-down reports reachable from a selected report, going down level by level until
 * the configured drill-down depth is reached. For OBIEE and Cognos models, a service context
 * returns the child paths. Each child becomes a PerformanceModel that inherits the parent's model
 * type, SLA time, matching user and format, and optionally its parameters. Children are merged
 * into the result, skipping any whose trimmed page path is already present, and then each child is
 * drilled into by a recursive call.
 */
namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    using Selvivik.CommonControls.Model.Performance;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    using Selvivik.Common;
    using Selvivik.Common.Data;
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.Data;

    using BusinessObjects.DSWS.Session;
    using Selvivik.Common.Configuration;

    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {


        /// <summary>
        /// The drilldown argument is the current depth, and Settings.DrillDownCount is the limit it
        /// is compared against.
        /// </summary>
        public async Task<PerformanceModelCollection> GetDrillDownReports(BIModel model, PerformanceModel reportModel, int drilldown)
        {
            // When the count is zero or negative, the whole body is skipped and an empty
            // collection is returned.
            var c = this.Settings.DrillDownCount;
            var result = new PerformanceModelCollection();

            // This collection holds the raw children of this level only, while result also
            // collects children found at deeper levels.
            var reports = new PerformanceModelCollection();
            try
            {
                if (c > 0)
                {
                    BIModelCollection drilldowns = new BIModelCollection();
                    if (model.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        drilldowns = BIServiceContext.Instance.GetDrillDownReports(model, reportModel.PagePath, reportModel.SelectedFormat);
                        foreach (var child in drilldowns)
                        {
                            var prf = new PerformanceModel()
                            {
                                PagePath = child.Paths,
                                SAP_REPORT_CUID = child.sap_item_CUID,
                                Model_type = reportModel.Model_type,
                                PageName = BIServiceContext.Instance.GetBIModelObjectName(reportModel.BIModel, child.Paths),
                                SLA_Time = reportModel.SLA_Time
                            };
                            // If the name lookup against the parent report's model gives nothing,
                            // the lookup is tried again with the model passed in.
                            if (string.IsNullOrEmpty(prf.PageName))
                            {
                                prf.PageName = BIServiceContext.Instance.GetBIModelObjectName(model, prf.PagePath);
                            }

                            // The user whose ActualUserName matches the model's is chosen, and
                            // FirstOrDefault leaves null when no user matches.
                            prf.BIModel = reportModel.UserCollection.Where(u => u.ActualUserName == model.ActualUserName).FirstOrDefault();
                            if (Settings.DrillDownParameters)
                            {
                                prf.Parameters = reportModel.Parameters;
                            }

                            // The entry in the parent's FormatCollection that equals the selected
                            // format is used, or null if none is equal.
                            prf.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(reportModel.SelectedFormat)).FirstOrDefault();

                            reports.Add(prf);
                        }
                    }
                    else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        SAPBOServiceContext.Instance.GetChildren(model);
                    }
                    else if (model.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        // For Cognos, the report CUID and the display name are looked up per child
                        // path, and the settings timeout is passed to the service.
                        drilldowns = CognosServiceContext.Instance.GetDrillDownReports(model, reportModel.PagePath, reportModel.SelectedFormat, Settings.TimeOut);
                        foreach(var child in drilldowns)
                        {
                            var prf = new PerformanceModel()
                            {
                                PagePath = child.Paths,
                                SAP_REPORT_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(reportModel.BIModel, child.Paths),
                                Model_type = reportModel.Model_type,
                                PageName = CognosServiceContext.Instance.GetReportName(reportModel.BIModel, child.Paths),
                                SLA_Time = reportModel.SLA_Time
                            };
                            prf.BIModel = reportModel.UserCollection.Where(u => u.ActualUserName == model.ActualUserName).FirstOrDefault();
                            if (Settings.DrillDownParameters)
                            {
                                prf.Parameters = reportModel.Parameters;
                            }
                            prf.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(reportModel.SelectedFormat)).FirstOrDefault();

                            reports.Add(prf);
                        }
                       
                    }

                    foreach (var item in reports)
                    {

                        // Paths are compared after trimming, so "/a/b " and "/a/b" count as the
                        // same report and only the first one is kept.
                        if (result.Where(r => r.PagePath.Trim() == item.PagePath.Trim()).FirstOrDefault() == null)
                        {
                            result.Add(item);
                        }
                    }
                    // The int is passed by value, so each call has its own depth. With a count of
                    // 2 and a start at 0, level one is read, depth becomes 1 and recursion runs;
                    // in that call depth becomes 2, and 2 < 2 stops it.
                    drilldown++;
                    if (result.Count > 0 && drilldown < c)
                    {
                        foreach (var item in reports)
                        {

                            // Task.Run unwraps the async lambda, so awaiting it yields the child's
                            // collection. Children are drilled one after another, not in parallel.
                            var tsk = await Task.Run(() => this.GetDrillDownReports(model, item, drilldown));
                            foreach (var itemr in tsk)
                            {
                                if (result.Where(r => r.PagePath.Trim() == itemr.PagePath.Trim()).FirstOrDefault() == null)
                                {
                                    result.Add(itemr);
                                }
                            }
                        }


                    }
                }
            }
            catch (System.Exception ve)
            {
                // Any exception is logged instead of being rethrown, and the reports merged before
                // the failure are still returned.
                Logger4Net.WriteException(ve);
            }
            return result;

        }
    }
}
