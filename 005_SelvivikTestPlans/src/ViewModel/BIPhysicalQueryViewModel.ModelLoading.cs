/*
 * Checks that the BI server behind a physical-query model still has a live session, then reruns
 * the model's report XML benchmark on a background thread. Both public entry points cast their
 * untyped argument to PhysicalQueryModel and pick one service context's CheckBISession by the
 * model's BI software type. LoadModelAsync can instead just show the benchmark data already stored
 * when the result reads "View". The benchmark sequence is the same in both paths: reset statuses
 * to Pass, run ResultXML_Benchmark, reload the final status, then refresh
 * PhyQuery_ModelCollection. Is_BusyModel is the shared state, set on entry and cleared on failure
 * or when the worker ends.
 */
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Being async void, callers can neither await nor catch this, so the outer catch logs
        /// every exception and clears the busy indicator. Completion of the benchmark is signalled
        /// only through the PhyQuery_ModelCollection property change.
        /// </summary>
        public async void CheckSessionAndLoadModelAsync(object model)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // Result starts false, so a software type not listed below only clears the busy
                // indicator.
                bool result = false;
                // A null argument casts to null and then throws at BIModel, and a
                // non-PhysicalQueryModel argument throws InvalidCastException; both land in the
                // outer catch.
                var _model = (Selvivik.CommonControls.Model.PhysicalQuery.PhysicalQueryModel)model;
                if (_model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    // CheckBISession takes a list, so each branch wraps the one BIModel in a new
                    // single-element list; the branches differ only in which service context they
                    // call.
                    result = await Selvivik.Data.BIServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                }
                else if (_model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    result = await Selvivik.Data.SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                }
                else if (_model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    result = await Selvivik.Data.CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                }
                else if (_model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // The Tableau call takes an extra false argument that the other contexts'
                    // calls do not.
                    result = await Selvivik.Data.TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel }, false);
                }
                else if (_model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                    result = await Selvivik.Data.BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                }
                else if (_model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    result = await Selvivik.Data.MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                }
                // On success the busy indicator is left on here and is cleared by the worker
                // thread's finally, so this method returns while loading continues.
                if (result)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    // A dedicated thread runs the synchronous ResultXML_Benchmark off the calling
                    // thread, while status changes, logging and busy updates are handed to
                    // ApplicationDispatcher.
                    var thread = new Thread(new ThreadStart(() =>
                    {

                        try
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                // Both statuses are reset to Pass before the benchmark runs, so
                                // each run starts from Pass rather than from a previous run's
                                // status.
                                _model.REPORTXML_BENCHMARK_STATUS = Selvivik.CommonControls.Model.PhysicalQuery.EStatus.Pass;
                                _model.final_status = Selvivik.CommonControls.Model.PhysicalQuery.EStatus.Pass;
                            });
                            // IsDirty and Settings are set directly on the worker thread; the view
                            // model's current Settings must reach the model before
                            // ResultXML_Benchmark reads it.
                            _model.IsDirty = true;
                            _model.Settings = this.Settings;
                            _model.ResultXML_Benchmark();
                            ReloadBenchmarkFinalStatus(_model);
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                // Raising the change for the whole collection lets bindings over
                                // PhyQuery_ModelCollection refresh after one model's result
                                // changed; the message looked up by code 0xBIV269 is then logged
                                // at Warn level.
                                OnPropertyChanged(() => PhyQuery_ModelCollection);
                                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV269").ToString());
                            });
                        }
                        catch (Exception ex)
                        {
                            // Exceptions must be caught inside the thread body, because an
                            // unhandled exception on a raw Thread ends the process.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                Logger4Net.WriteException(ex);
                            });
                        }
                        finally
                        {
                            // Runs whether the benchmark succeeds or throws, so the busy indicator
                            // never stays on after the worker ends.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                Is_BusyModel.SetBusyIndicator(false);
                            });
                        }

                    }));
                    // As a background thread it does not keep the process alive at shutdown.
                    thread.IsBackground = true;
                    thread.Start();
                }
                else
                {
                    // A failed check, or a software type with no branch, loads nothing.
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Same session check as above, but with a "View" shortcut, and the worker thread is
        /// started through CreateReportXMLBenchmark.
        /// </summary>
        public async void LoadModelAsync(object model)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            var _model = (Selvivik.CommonControls.Model.PhysicalQuery.PhysicalQueryModel)model;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // A trimmed result of exactly "View" shows the stored ReportXML_benchmarkData
                // without a session check or a rerun. A null result throws here and goes to the
                // catch.
                if (_model.ReportXML_benchmarkResult.Trim().Equals("View"))
                {
                    ViewBenchmarkData(_model.ReportXML_benchmarkData, false, "Catalog Xml Data");
                }
                else
                {
                    Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    // Unlike CheckSessionAndLoadModelAsync, result starts true here, so a software
                    // type outside the six listed skips the check and goes straight to the
                    // benchmark.
                    bool result = true;
                    if (_model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        result = await Selvivik.Data.BIServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        result = await Selvivik.Data.SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        result = await Selvivik.Data.CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        result = await Selvivik.Data.TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel }, false);
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    {
                        result = await Selvivik.Data.BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                    }                        
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        result = await Selvivik.Data.MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
                    }
                    if (result)
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        // This returns as soon as the thread starts, so the finally below clears
                        // the busy indicator then, and the worker clears it again when it ends.
                        CreateReportXMLBenchmark(_model);
                        if (!string.IsNullOrEmpty(_model.ReportXML_benchmarkResult.Trim()))
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                            });
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                });
            }
            finally
            {
                // Runs on every path, including "View", a failed check and an exception.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
            }

        }
        /// <summary>
        /// Runs the same benchmark sequence as the thread in CheckSessionAndLoadModelAsync on a
        /// model that is already cast; LoadModelAsync calls it only after a successful session
        /// check.
        /// </summary>
        private void CreateReportXMLBenchmark(Selvivik.CommonControls.Model.PhysicalQuery.PhysicalQueryModel _model)
        {
            Thread thread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        _model.REPORTXML_BENCHMARK_STATUS = Selvivik.CommonControls.Model.PhysicalQuery.EStatus.Pass;
                        _model.final_status = Selvivik.CommonControls.Model.PhysicalQuery.EStatus.Pass;
                    });
                    _model.IsDirty = true;
                    _model.Settings = this.Settings;
                    ApplicationDispatcher.Instance.Dispatch(() => { });
                    _model.ResultXML_Benchmark();
                    ReloadBenchmarkFinalStatus(_model);
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        OnPropertyChanged(() => PhyQuery_ModelCollection);
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV269").ToString());
                    });
                }
                catch (Exception ex)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.WriteException(ex);
                    });
                }
                finally
                {
                    // Clears the busy indicator whether the benchmark succeeded or threw.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                    });
                }

            }));
            // As a background thread it does not keep the process alive at shutdown.
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
