/*
 * Runs a benchmark for one physical query row against its BI server, or shows a benchmark that is
 * already stored. Both handlers cast the command parameter to a PhysicalQueryModel and pick a
 * session check that matches the BI software type. They go on only when that check succeeds.
 * ViewPhysicalQueryBenchmark creates the benchmark inline and then dispatches
 * OnPhyQueryBenchmarkCreated. PhysicalQueryBenchmark runs the model's own benchmark on a
 * background thread. It marks the statuses as Running, then reloads the final status and refreshes
 * the collection binding. Logging and UI-bound updates go through ApplicationDispatcher, and the
 * busy indicator is shown while the work runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Telerik.Windows.Controls;
using System.Data;
using Selvivik.CommonControls.Model.PhysicalQuery;
using EStatus = Selvivik.CommonControls.Model.PhysicalQuery.EStatus;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Lib;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using System.Data.OleDb;
using PhysicalQuery = Selvivik.CommonControls.Model.PhysicalQuery;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// If the trimmed result reads "View", this shows the stored benchmark data. Otherwise it
        /// checks the BI session and builds a new benchmark. Exceptions raised inside the try are
        /// logged rather than rethrown, and the finally clears the busy indicator through the
        /// dispatcher.
        /// </summary>
        private async void ViewPhysicalQueryBenchmark(object model)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            PhysicalQuery.PhysicalQueryModel _model = (PhysicalQuery.PhysicalQueryModel)model;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Calling Trim here requires PhyQuery_benchmarkResult to be non-null. A result of
                // " View " also matches.
                if (_model.PhyQuery_benchmarkResult.Trim().Equals("View"))
                {
                    ViewBenchmarkData(_model.PhyQuery_benchmarkData, false, "Physical Query");
                }
                else
                {
                    Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    // This starts as true, so a software type outside the six branches skips the
                    // session check and still creates a benchmark.
                    bool value = true;
                    if (_model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        value = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        value = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        value = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // Tableau is the only check here that takes a second argument, passed as
                        // false.
                        value = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel }, false);
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    {
                        value = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        value = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                    }

                    // A false value from the session check skips creation, and control falls
                    // through to the finally.
                    if (value)
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        // This runs synchronously after the await, so the result string checked
                        // below already reflects the new benchmark.
                        CreatePhyQueryBenchmark(_model);
                        // The created callback is dispatched only when the benchmark left a
                        // non-blank result.
                        if (!string.IsNullOrEmpty(_model.PhyQuery_benchmarkResult.Trim()))
                        {
                            ApplicationDispatcher.Instance.Dispatch(OnPhyQueryBenchmarkCreated);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged on the dispatcher rather than on the thread that caught
                // it.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                });
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(ClearBusyIndicator);
            }
        }

        /// <summary>
        /// This runs the model's benchmark in place after a successful session check. It then
        /// reloads the final status and notifies the bound collection.
        /// </summary>
        private async void PhysicalQueryBenchmark(object model)
        {
            Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
            // This starts as false, unlike the view handler. An unrecognised software type
            // therefore never benchmarks, and it reaches the else that clears the busy indicator.
            bool value = false;
            PhysicalQuery.PhysicalQueryModel _model = (PhysicalQuery.PhysicalQueryModel)model;
            // Each `as` cast resolves to the same object already held in _model.
            if ((model as PhysicalQuery.PhysicalQueryModel).BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                value = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { (model as PhysicalQuery.PhysicalQueryModel).BIModel });
            }
            else if ((model as PhysicalQuery.PhysicalQueryModel).BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                value = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { (model as PhysicalQuery.PhysicalQueryModel).BIModel });
            }
            else if ((model as PhysicalQuery.PhysicalQueryModel).BIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                value = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { (model as PhysicalQuery.PhysicalQueryModel).BIModel });
            }
            else if ((model as PhysicalQuery.PhysicalQueryModel).BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                value = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { (model as PhysicalQuery.PhysicalQueryModel).BIModel }, false);
            }
            else if ((model as PhysicalQuery.PhysicalQueryModel).BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                value = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { (model as PhysicalQuery.PhysicalQueryModel).BIModel });
            }
            else if ((model as PhysicalQuery.PhysicalQueryModel).BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                value = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { (model as PhysicalQuery.PhysicalQueryModel).BIModel });
            }

            if (value)
            {
                // PhyQuery_Benchmark runs on a separate thread. Status changes, collection
                // notifications and logging are handed to the dispatcher instead of being set
                // directly.
                Thread benchmarkThread = new Thread(delegate()
                {
                    try
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            _model.PHYQUERY_BENCHMARK_STATUS = EStatus.Running;
                            _model.final_status = EStatus.Running;
                        });
                        // The model is flagged dirty and given the view model's current Settings
                        // before the benchmark reads them.
                        _model.IsDirty = true;
                        _model.Settings = Settings;
                        _model.PhyQuery_Benchmark();
                        // This runs only after PhyQuery_Benchmark returns without throwing, so a
                        // failed benchmark skips both the reload and the info log.
                        ReloadBenchmarkFinalStatus(_model);
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // The collection property is raised as changed so bindings pick up the
                            // updated statuses. The log entry is fetched by message code.
                            OnPropertyChanged(() => PhyQuery_ModelCollection);
                            Selvivik.Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Info, Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV269").ToString());
                        });
                    }
                    catch (Exception ex)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        });
                    }
                    finally
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // This clears the indicator whether the benchmark succeeded or threw.
                            Is_BusyModel.SetBusyIndicator(false);
                        });
                    }
                });
                // As a background thread, it does not keep the process alive when the application
                // closes.
                benchmarkThread.IsBackground = true;
                benchmarkThread.Start();
            }
            else
            {
                // This is reached when the session check failed or the software type matched no
                // branch.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
