/*
 * Sets the source and target connection path labels for the report step and, for a saved compare,
 * prepares both BI models and publishes the summary that the summary display listens for. For a
 * new compare it awaits the tree data and takes the tree's selected source and target. For a saved
 * compare it starts LoadConnectionAsync and, alongside it, two cold tasks started together by a
 * wrapper task. The source task also builds a DataCompareSummary and publishes a ModelGenerated
 * event through the event aggregator. The method then blocks on Task.WaitAll until the wrapper and
 * the connection load have both finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Controls;
using Selvivik.Common.Command;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Windows;
using Selvivik.CommonControls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    // Another edition's first-visit load of the report step: its tree and summary loader
    // (TreeModelData.LoadTreeModelDataAsync/SelectedSource/SelectedTarget, TreeConnectionModelResource,
    // BIModel.conn_category/templateCategory/Get_Report_Folders_List, DataCompareSummary, ReportSummary,
    // Selvivik.Data.DataContext, TestPlanSummaryDisplayViewModel), none of which exists in this version.
    public partial class ReportViewModel
    {
        private async Task LoadTreeAndSummaryOtherVersion()
        {
            // New compares take their models from the tree selection; saved compares rebuild them
            // from the stored connection ids.
            if (DataCompare_Model.Is_New)
            {
                await TreeModelData.Instance.LoadTreeModelDataAsync();
                // The `as` casts yield null when the selection is missing or is not a BIModel,
                // which the null checks below turn into the fallback label.
                BIModel_One = TreeModelData.Instance.SelectedSource as BIModel;
                BIModel_Two = TreeModelData.Instance.SelectedTarget as BIModel;

                if (BIModel_One == null)
                {
                    Source_Selected_Connection_Path = "UNCATEGORIZED/UNKNOWN";
                }
                else
                {
                    // The label is the category text, a slash, then the software type enum name.
                    Source_Selected_Connection_Path =
                        TreeConnectionModelResource.GetCategoryString(BIModel_One.conn_category) + "/" +
                        BIModel_One.BI_Type.softwareType;
                }

                if (BIModel_Two == null)
                {
                    Target_Selected_Connection_Path = "UNCATEGORIZED/UNKNOWN";
                }
                else
                {
                    Target_Selected_Connection_Path =
                        TreeConnectionModelResource.GetCategoryString(BIModel_Two.conn_category) + "/" +
                        BIModel_Two.BI_Type.softwareType;
                }
            }
            else
            {
                // Started but not awaited here; this task is joined with the model tasks in the
                // final WaitAll.
                var isBIModelLoaded = LoadConnectionAsync();

                // Created cold with `new Task`, so nothing runs until the wrapper task starts it.
                var sourceSelectTask = new Task(() =>
                {
                    // MicroStrategy sources that are not templates are switched to the REPORT
                    // view.
                    if (BIModel_One.BI_Type.softwareType == BISoftware.MICROSTRATEGY &&
                        BIModel_One.templateCategory != TemplateCategory.TEMPLATE)
                    {
                        BIModel_One.Selected_View = "REPORT";
                    }

                    if (DataCompare_Model.Source_ModelType == DataCompareModelType.BI)
                    {
                        // `.Result` blocks this worker until LoadDictionaryTypes finishes on the
                        // pool, so the folder list is set before validation runs.
                        BIModel_One.Get_Report_Folders_List = Task.Run(() =>
                            LoadDictionaryTypes(DataCompare_Model.Source_Path)).Result;
                    }

                    var model = dbConnections.FirstOrDefault(d => d.Id == DataCompare_Model.BICONN_ID_ONE.Id);

                    // category_type is copied onto the stored connection that matches the source
                    // id before Validate_Source_Report runs.
                    model.category_type = BIModel_One.category_type;
                    Validate_Source_Report();

                    Source_Selected_Connection_Path = TreeConnectionModelResource.GetCategoryString(BIModel_One.conn_category) +
                                                      "/" +
                                                      BIModel_One.BI_Type.softwareType;

                    var dmodel = new DataCompareSummary(DataCompare_Model);
                    // The download link is rewritten only when it is non-blank.
                    if (!string.IsNullOrEmpty(dmodel.Target_Download_Link.Trim()))
                    {
                        var fp = dmodel.Target_Download_Link;
                        dmodel.Target_Download_Link = CommonUtil.ReplaceDownloadPattern(fp);
                    }
                      // With iterations, each child becomes a ReportSummary in Sourcereports, but
                      // only the first pass through the loop publishes. Later iterations are added
                      // to the same dmodel object after it has been published.
                      if (DataCompare_Model.Children != null && DataCompare_Model.Children.Count > 0)
                        {
                            Logger4Net.Write(LogLevel.Info,"Datacompare: "+dmodel.Name+" has iterations");

                            bool firstadded=false;
                            foreach (var element in DataCompare_Model.Children) 
                            {
                                // An explicit cast, so a child of any other type throws
                                // InvalidCastException.
                                var child = (DataCompareSummaryIterations)element;
                                var reportFirst = new ReportSummary(DataCompare_Model,child)
                                {
                                    Testplan_Type = Test_Plan.Type.ToString()
                                };
                    
                                dmodel.Sourcereports.Add(reportFirst);
                            
                                if (!firstadded)
                                {  
                                    List<long> reportList=new List<long>();

                                    // With no DataContext, reportList stays empty and the event
                                    // carries only the summary.
                                    if (Selvivik.Data.DataContext.Instance != null)
                                    {
                                        var iterTableCount = Selvivik.Data.DataContext.Instance
                                            .Data_Iteration_Get_Table_Count_From_Report(
                                                DataCompare_Model.Id);

                                        if (iterTableCount>0)
                                        {
                                            // Details are fetched only when the table count is
                                            // positive. An empty result also leads to the
                                            // summary-only event.
                                            reportList = Task.Run(() =>
                                                Selvivik.Data.DataContext.Instance.Get_Iteration_Details_From_Report(
                                                    dmodel.Id)).Result;
                                        }

                                    }
                                    else{
                                        Logger4Net.Write(LogLevel.Info,"Datacontext is null");

                                    }
                                    // A non-empty list publishes the summary together with the
                                    // current iteration and the list. Both branches set
                                    // firstadded, so the loop publishes once.
                                    if (reportList.Count>0)
                                    {
                                        Selvivik.Common.Util.EventAggregator.getInstance()
                                            .Publish(new TestPlanSummaryDisplayViewModel.ModelGenerated
                                            { data = dmodel , reportdata = child, reportlist = reportList});
                                        firstadded=true;
                                    }
                                    else
                                    {
                                        Selvivik.Common.Util.EventAggregator.getInstance()
                                        .Publish(new TestPlanSummaryDisplayViewModel.ModelGenerated
                                        { data = dmodel });
                                    firstadded=true;
                                    }
                                }
                            }


                           

                        }
                        else
                        {
                        // Without iterations, the summary is published on its own.
                        Selvivik.Common.Util.EventAggregator.getInstance()
                        .Publish(new TestPlanSummaryDisplayViewModel.ModelGenerated
                        { data = dmodel });
                    }
                });

                // Mirrors the source task for the second model, without building a summary or
                // publishing.
                var targetSelectTask = new Task(() =>
                {
                    if (BIModel_Two.BI_Type.softwareType == BISoftware.MICROSTRATEGY &&
                        BIModel_Two.templateCategory != TemplateCategory.TEMPLATE)
                    {
                        BIModel_Two.Selected_View = "REPORT";
                    }

                    if (DataCompare_Model.Target_ModelType == DataCompareModelType.BI)
                    {
                        BIModel_Two.Get_Report_Folders_List = Task.Run(() =>
                            LoadDictionaryTypes(DataCompare_Model.Target_Path)).Result;
                    }

                    // The lookup uses the target connection id.
                    var model1 = dbConnections.FirstOrDefault(d => d.Id == DataCompare_Model.BICONN_ID_TWO.Id);

                    model1.category_type = BIModel_Two.category_type;
                    Validate_Target_Report();

                    Target_Selected_Connection_Path =
                        TreeConnectionModelResource.GetCategoryString(BIModel_Two.conn_category) + "/" +
                        BIModel_Two.BI_Type.softwareType;
                });

                // Runs the two model tasks in parallel and waits for both.
                var allConnectionsLoading = new Task(() =>
                {
                    sourceSelectTask.Start();
                    targetSelectTask.Start();
                    Task.WaitAll(sourceSelectTask, targetSelectTask);
                });

                allConnectionsLoading.Start();
                // Blocks the calling thread until both the model work and the connection load are
                // done. A failure in any of them surfaces as an AggregateException.
                Task.WaitAll(allConnectionsLoading, isBIModelLoaded);
            }
        }
    }
}
