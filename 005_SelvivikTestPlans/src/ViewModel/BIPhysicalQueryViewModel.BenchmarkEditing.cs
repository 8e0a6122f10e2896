/*
 * Lets the user edit or load a physical query's benchmark once the BI session for the query's
 * software type checks out. Each handler picks the service context that matches the BI software
 * type and awaits its session check. On success it calls CreateLogQueryBenchmark, and if that
 * leaves a non-blank LogQuery_benchmarkResult it dispatches a follow-up step to the dispatcher:
 * EditLogQueryBenchmark or LogQueryRetreive. The edit path builds the benchmark on its own
 * background thread, while the load path builds it inline after the await. In each path that runs
 * to the end, the busy indicator is raised first and lowered through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Lib;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Casts the command parameter to PhysicalQueryModel, so any other argument type throws
        /// InvalidCastException at that cast.
        /// </summary>
        private async void ExecuteEditBenchmarkCommand(object model)
        {
            Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");

            bool ret = false;
            var _model = (PhysicalQueryModel)model;

            // Only these six software types get a session check. Any other type leaves ret false,
            // so only the busy indicator is cleared.
            if (_model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            { ret = await BIServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }); }
            else if (_model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            { ret = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }); }
            else if (_model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
            { ret = await CognosServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }); }
            else if (_model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            { ret = await TableauServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }); }
            else if (_model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            { ret = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }); }
            else if (_model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            { ret = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }); }

            // A true result moves the benchmark building onto a separate thread, so the UI is not
            // held while it runs.
            if (ret)
            {
                
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                var t1 = new Thread(() =>
                {
                    // Culture settings are applied on this new thread itself before the benchmark
                    // is built.
                    ConfigurationHelper.SetCultureSettings();
                    Is_BusyModel.SetBusyIndicator(true, "Loading Benchmark ...");
                    try
                    {
                        CreateLogQueryBenchmark(_model);

                        // Trim means a result of only spaces, such as "  ", counts as empty, so no
                        // edit step is dispatched for it.
                        if (!string.IsNullOrEmpty(_model.LogQuery_benchmarkResult.Trim()))
                            ApplicationDispatcher.Instance.Dispatch(() => EditLogQueryBenchmark(_model));
                    }
                    catch (Exception ex)
                    {
                        // Both the logging and the indicator reset go through the dispatcher
                        // because this code runs on the worker thread.
                        ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.WriteException(ex));
                    }
                    finally
                    {
                        // Being in finally, this clears the indicator whether the benchmark
                        // succeeded, failed or gave an empty result.
                        ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
                    }
                });
                // A background thread does not keep the process alive if the application exits
                // while it runs.
                t1.IsBackground = true;
                t1.Start();
            }
            else
            {
                // Reached when the session check returns false or the software type matched none
                // of the branches.
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
            }
        }

        #region private methods
        /// <summary>
        /// Shows stored benchmark data when the result reads "View"; otherwise it checks the
        /// session and builds and retrieves the benchmark.
        /// </summary>
        private async void ExecuteLoadAndRetreiveCommand(object model)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");

            var _model = (PhysicalQueryModel)model;
            try
            {
                ConfigurationHelper.SetCultureSettings();

                // The match is case-sensitive after trimming, so " View " matches but "view" does
                // not. This branch needs no session check.
                if (_model.LogQuery_benchmarkResult.Trim().Equals("View"))
                {
                    ViewBenchmarkData(_model.LogQuery_benchmarkData, false, "Logical Query");
                }
                else
                {
                    Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");

                    bool ret = false;

                    if (_model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    { ret = await BIServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }); }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    { ret = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }); }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    { ret = await CognosServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }); }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    { ret = await TableauServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }); }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    { ret = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }); ; }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    { ret = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }); }

                    // Unlike the edit path, the benchmark is built here on the method's own
                    // context after the await, with no extra thread.
                    if (ret)
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        CreateLogQueryBenchmark(_model);

                        if (!string.IsNullOrEmpty(_model.LogQuery_benchmarkResult.Trim()))
                            ApplicationDispatcher.Instance.Dispatch(() => LogQueryRetreive(_model));
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.WriteException(ex));
            }
            finally
            {
                // This finally covers both the "View" branch and the session branch, so the
                // indicator is cleared either way.
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
            }

        }
        #endregion 
    }
}
