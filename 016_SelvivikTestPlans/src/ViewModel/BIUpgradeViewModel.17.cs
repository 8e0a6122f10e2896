using System.Linq;
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Selvivik.CommonControls.Model;
using Selvivik.Lib;
using Selvivik.TestPlans;
using System.Collections.ObjectModel;
using Selvivik.Entities;
using Selvivik.Logging;
using Selvivik.Common;
using System.Data;
using Selvivik.Common.Logging;
using System.Threading.Tasks;
using Selvivik.Common.Configuration;
using Selvivik.Data;
using Selvivik.CommonControls.Model.Upgrade;
using System.ComponentModel.Design;
using Telerik.Windows.Controls;
using System.Xml.XPath;
using Telerik.Windows.Controls.GridView;
using Selvivik.CommonControls;
using System.Windows.Controls;
using RadComboBox = Telerik.Windows.Controls.RadComboBox;
using Selvivik.Common.Exceptions;
using Timer = System.Threading.Timer;
using Selvivik.CommonControls.Model.Benchmark;
using System.Windows.Interop;

using Selvivik.TestPlans.Views.BI.Upgrade;


using System.Collections.Concurrent;
using Microsoft.CSharp.RuntimeBinder;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Runs parameter extraction for each model on pool threads, with at most
        /// Settings.ParallelUsers models at a time. Exceptions, including cancellation, are logged
        /// and not rethrown to the caller.
        /// </summary>
        private async Task Benchmark(List<UpgradeCompareModel> modelCollection)
        {
            try
            {
                await Task.Run(() =>
                {
                    int Count = 0;
                    ParallelOptions parallelOptions = new ParallelOptions();
                    // A ParallelUsers value of zero is treated as one, so the loop runs
                    // sequentially instead of being rejected by ParallelOptions.
                    parallelOptions.MaxDegreeOfParallelism = Settings.ParallelUsers == 0 ? 1 : Settings.ParallelUsers;
                    // When this token is cancelled, Parallel.ForEach throws
                    // OperationCanceledException, which the catch below logs.
                    parallelOptions.CancellationToken = Task_Canceller.Token;
                    Parallel.ForEach(modelCollection, parallelOptions, (upgradeModel, loopstate) =>
                    {
                        if(VerifyCancellationToken())
                        {
                            loopstate.Break();
                        }
                        // Iterations may run on different pool threads, so culture settings are
                        // applied inside the loop body rather than once before it.
                        Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        // Parameters are read only for the Data format and only when parameters or
                        // filters are requested.
                        if (upgradeModel.SelectedFormat.Equals("Data", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (Settings.GetParameters || Settings.GetFilters)
                            {
                                upgradeModel.ExtractWorkBookParameters();
                            }
                        }
                        Count++;
                        Logger4Net.Write(LogLevel.Debug, $"Benchmarked : {Count}/{modelCollection.Count} pages");
                    });
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Collects the drill-down reports under reportModel and recurses until drilldown reaches
        /// Settings.DrillDownCount. For example, with DrillDownCount 2 the first call starts at 0
        /// and becomes 1, each child call becomes 2, and the recursion stops there. The result
        /// holds each trimmed ReportPath once. It stays empty when DrillDownCount is zero or less,
        /// and an exception is logged and whatever was gathered so far is returned.
        /// </summary>
        private async Task<UpgradeCompareModelCollection> GetDrillDownReports(BIModel model_one, BIModel model_two, UpgradeCompareModel reportModel, int drilldown)
        {
            // These predicates are built at most once per call and then reused for every child
            // report found at this level.
            Func<BIModel, bool> condition = null;
            Func<BIModel, bool> func2 = null;
            Func<string, bool> func3 = null;
            Func<BIModel, bool> func4 = null;
            Func<BIModel, bool> func5 = null;
            Func<string, bool> func6 = null;
            int drilldownCount = this.Settings.DrillDownCount;
            UpgradeCompareModelCollection collection = new UpgradeCompareModelCollection();
            UpgradeCompareModelCollection collection2 = new UpgradeCompareModelCollection();
            try
            {
                if (drilldownCount > 0)
                {
                    BIModelCollection models = new BIModelCollection();
                    if (model_one.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        models = BIServiceContext.Instance.GetDrillDownReports(model_one, reportModel.ReportPath, reportModel.SelectedFormat);
                        foreach (BIModel model7 in models)
                        {
                            BIModel model4;
                            UpgradeCompareModel item = new UpgradeCompareModel
                            {
                                TestPlan = this.TestPlan,
                                ReportPath = model7.Paths,
                                sap_Report_CUID = model7.sap_item_CUID,
                                ModelType = reportModel.ModelType,
                                Dashboard = string.Empty,
                                Page = string.Empty,
                                Name = BIServiceContext.Instance.GetBIModelObjectName(reportModel.ConnectionOneModel, model7.Paths),
                                UserCollectionOne = TreeModelData.Instance.GetUserCollection(model_one.Mapping),
                                UserCollectionTwo = TreeModelData.Instance.GetUserCollection(model_two.Mapping)
                            };
                            if (model_one != null)
                            {
                                // Side one takes the parent's user whose ActualUserName matches
                                // model_one. It is null when no user matches.
                                UpgradeCompareModel model2 = item;
                                BIModelCollection userCollectionOne = reportModel.UserCollectionOne;
                                if (condition == null)
                                {
                                    condition = c => c.ActualUserName == model_one.ActualUserName;
                                }
                                model2.ConnectionOneModel = userCollectionOne.Where(condition).FirstOrDefault<BIModel>();
                            }
                            if (model_two != null)
                            {
                                BIModelCollection userCollectionTwo = reportModel.UserCollectionTwo;
                                if (func2 == null)
                                {
                                    func2 = c => c.ActualUserName == model_two.ActualUserName;
                                }
                                // Side two prefers the user with the same ActualUserName as
                                // model_two and falls back to model_two's first child. It is still
                                // null when model_two has no children.
                                model4 = userCollectionTwo.Where(func2).FirstOrDefault<BIModel>();
                                if (model4 != null)
                                {
                                    item.ConnectionTwoModel = model4;
                                }
                                else
                                {
                                    item.ConnectionTwoModel = model_two.Children.FirstOrDefault<BIModel>();
                                }
                            }
                            if (this.Settings.DrillDownParameters)
                            {
                                // Children reuse the parent's parameter set only when
                                // DrillDownParameters is on; otherwise they keep their own.
                                item.Parameters = reportModel.Parameters;
                            }
                            UpgradeCompareModel model3 = item;
                            ObservableCollection<string> formatCollection = reportModel.FormatCollection;
                            if (func3 == null)
                            {
                                func3 = new Func<string, bool>(this.IsDrillDownFormat);
                            }
                            // The first parent format accepted by IsDrillDownFormat is selected,
                            // or null when none qualifies.
                            model3.SelectedFormat = formatCollection.Where(func3).FirstOrDefault<string>();
                            collection2.Add(item);
                        }
                    }
                    else if (model_one.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        SAPBOServiceContext.Instance.GetChildren(model_one);
                    }
                    else if (model_one.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        models = CognosServiceContext.Instance.GetDrillDownReports(model_one, reportModel.ReportPath, reportModel.SelectedFormat, this.Settings.TimeOut);
                        foreach (BIModel model8 in models)
                        {
                            BIModel model5;
                            // This branch mirrors the one above, but the CUID and name come from
                            // the Cognos context and the request uses Settings.TimeOut.
                            UpgradeCompareModel model9 = new UpgradeCompareModel
                            {
                                TestPlan = this.TestPlan,
                                ReportPath = model8.Paths,
                                sap_Report_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(reportModel.ConnectionOneModel, model8.Paths),
                                ModelType = reportModel.ModelType,
                                Name = CognosServiceContext.Instance.GetReportName(reportModel.ConnectionOneModel, model8.Paths),
                                Dashboard = string.Empty,
                                Page = string.Empty,
                                UserCollectionOne = TreeModelData.Instance.GetUserCollection(model_one.Mapping),
                                UserCollectionTwo = TreeModelData.Instance.GetUserCollection(model_two.Mapping)
                            };
                            if (model_one != null)
                            {
                                UpgradeCompareModel model6 = model9;
                                BIModelCollection models4 = reportModel.UserCollectionOne;
                                if (func4 == null)
                                {
                                    func4 = c => c.ActualUserName == model_one.ActualUserName;
                                }
                                model6.ConnectionOneModel = models4.Where(func4).FirstOrDefault<BIModel>();
                            }
                            if (model_two != null)
                            {
                                BIModelCollection models5 = reportModel.UserCollectionTwo;
                                if (func5 == null)
                                {
                                    func5 = c => c.ActualUserName == model_two.ActualUserName;
                                }
                                model5 = models5.Where(func5).FirstOrDefault<BIModel>();
                                if (model5 != null)
                                {
                                    model9.ConnectionTwoModel = model5;
                                }
                                else
                                {
                                    model9.ConnectionTwoModel = model_two.Children.FirstOrDefault<BIModel>();
                                }
                            }
                            if (this.Settings.DrillDownParameters)
                            {
                                model9.Parameters = reportModel.Parameters;
                            }
                            UpgradeCompareModel model10 = model9;
                            ObservableCollection<string> formats2 = reportModel.FormatCollection;
                            if (func6 == null)
                            {
                                func6 = new Func<string, bool>(this.IsCognosDrillDownFormat);
                            }
                            // The Cognos format filter IsCognosDrillDownFormat replaces the one
                            // used in the branch above.
                            model10.SelectedFormat = formats2.Where(func6).FirstOrDefault<string>();
                            collection2.Add(model9);
                        }
                    }
                    foreach (var itemCollec in collection2)
                    {
                        // A child is added only if no report with the same trimmed path is already
                        // collected, so whitespace differences do not create duplicates.
                        if (!((from r in collection where r.ReportPath.Trim() == itemCollec.ReportPath.Trim() select r).FirstOrDefault<UpgradeCompareModel>() != null))
                        {
                            collection.Add(itemCollec);
                        }
                    }
                    // Depth is raised before the comparison, so DrillDownCount 1 collects only
                    // direct children and never recurses.
                    drilldown++;
                    if ((collection.Count > 0) && (drilldown < drilldownCount))
                    {
                        // Every child found at this level becomes the parent of the next call,
                        // carrying its own matched connections and the current depth.
                        foreach (var item in collection2)
                        {
                            UpgradeCompareModelCollection modelsCollection = null;
                            // Nested results go through the same trimmed-path check, so the first
                            // path reached wins and repeats are dropped.
                            modelsCollection = await Task.Run(() => GetDrillDownReports(item.ConnectionOneModel, item.ConnectionTwoModel, item, drilldown));
                            foreach (UpgradeCompareModel modeldrill in modelsCollection)
                            {
                                if (!((from r in collection where r.ReportPath.Trim() == modeldrill.ReportPath.Trim() select r).FirstOrDefault() != null))
                                {
                                    collection.Add(modeldrill);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            return collection;
        }

        /// <summary>
        /// Brings each model online in parallel, recording progress under the test plan name. The
        /// returned value is always true, even when an exception was caught and logged.
        /// </summary>
        private async Task<bool> LoadModelsRESTAPI(List<BIModel> modelCollection, bool isBaseModel)
        {
            return await Task.Run(() =>
            {
                try
                {
                    int count = 0;
                    // Base models are tracked as Base operations and all others as Extract, so the
                    // two runs are reported separately.
                    BIOperationType type = BIOperationType.Extract;
                    if (isBaseModel)
                    {
                        type = BIOperationType.Base;
                    }
                    // The tracker total is the number of objects in scope, not
                    // modelCollection.Count.
                    OperationTracker tracker = OperationTrackerContext.Instance.StartTracking(TestPlan.ReportModel.Model.TestPlanName, type, this.TestPlan.Scope.BIObjectCollection.Count);
                    ParallelOptions parallelOptions = new ParallelOptions();
                    // As in Benchmark, zero parallel users means one worker at a time.
                    parallelOptions.MaxDegreeOfParallelism = this.Settings.ParallelUsers == 0 ? 1 : this.Settings.ParallelUsers;
                    parallelOptions.CancellationToken = this.Task_Canceller.Token;
                    Parallel.ForEach<BIModel>(modelCollection, parallelOptions, delegate (BIModel model, ParallelLoopState loopstate)
                    {
                        if (this.VerifyCancellationToken())
                        {
                            loopstate.Break();
                        }
                        Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                        this.Is_BusyModel.SetBusyIndicator(true, "Verifying Model ...");
                        BIModelVerifierContext instance = BIModelVerifierContext.Instance;
                        if (instance != null)
                        {
                            instance.MakeModelsOnline(model, false);
                        }
                        count++;
                        Logger4Net.Write(LogLevel.Debug, $"Loaded : {count}/{modelCollection.Count} pages");
                        tracker.Completed = count;
                    });
                    // EndTracking sits inside the same try block, so it does not run when the loop
                    // throws or is cancelled.
                    OperationTrackerContext.Instance.EndTracking(this.TestPlan.ReportModel.Model.TestPlanName, type);
                }
                catch (Exception exception)
                {
                    Logger4Net.WriteException(exception);
                }
                return true;
            });
        }
    }
}
