/*
 * Shows or runs benchmarks for one ReportModel from the BI report view model.
 * RunReportXMLBenchmark chooses by the model's benchmark result text. "View" opens the stored
 * report XML benchmark data. Otherwise it runs CreateReportXMLBenchmark when report XML is enabled
 * in the model's settings, and alerts the user when it is not. CreateReportXMLBenchmark and
 * PreBenchmarkRun both confirm the BI connection or session first and create user cookies for
 * OBIEE. They then mark the model INITIATED, copy the view model's Settings onto it, start the
 * model's benchmark and reload its final status. ReportModelCollection change notifications let
 * the grid pick up the new statuses.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using Selvivik.Controls;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using DiffPlex.Wpf.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Telerik.Windows.Controls;
using static Selvivik.CommonControls.Model.Report.ReportModel;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {

        /// <summary>
        /// Being async void, callers cannot await this method, so failures inside the try are only
        /// logged.
        /// </summary>
        public async void RunReportXMLBenchmark(Object model)
        {
            ReportModel _model = (ReportModel)model;
            try
            {
                Is_BusyModel.SetBusyIndicator(true);
                ConfigurationHelper.SetCultureSettings();

                // Compared exactly and case-sensitively after trimming, so "view" or "View " with
                // inner text differences does not match. A null result text throws here and ends
                // in the catch below.
                if (_model.ReportXML_benchmarkResult.Trim().Equals("View"))
                {
                    Is_BusyModel.ChangeMessage("Loading Report xml benchmark data");
                    Logger4Net.Write(LogLevel.Debug, string.Format("Loading Report xml benchmark data for : {0}..", _model.Name));
                    ViewBenchmarkData(_model.ReportXML_benchmarkData, false, "Catalog Xml Data");
                }
                else if (_model.Settings.Is_Report_xml)
                {
                    Is_BusyModel.ChangeMessage("Started Report xml benchmark for :" + _model.Name);
                    Logger4Net.Write(LogLevel.Debug, string.Format("Started Report xml benchmark for : {0}..", _model.Name));
                    await CreateReportXMLBenchmark(_model);
                }
                else
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                    {
                        Header = "Alert",
                        Content = "Report Xml not Selected.",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Clears the busy indicator even after an exception. This also ends the "Loading
                // ..." indicator that CreateReportXMLBenchmark leaves on.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        public async System.Threading.Tasks.Task CreateReportXMLBenchmark(Object model)
        {
            try
            {
                ReportModel _model = (ReportModel)model;
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                bool result = false;
                // With no BIModel, result stays false, nothing runs, and only the change
                // notification in the finally is raised.
                if (_model.BIModel != null)
                {
                    result = await CheckConnections(new List<BIModel> { _model.BIModel });
                }

                if (result)
                {
                    // Only OBIEE needs an extra step before benchmarking, so every other BI type
                    // falls through the switch untouched.
                    switch (_model.BIModel.BI_Type.softwareType)
                    {
                        case BISoftware.OBIEE:
                            {
                                // Cookies are built only after the connection check passes, using
                                // the view model's TimeOut.
                                await Cookie_Container.CreateUsersCookie(new List<BIModel> { _model.BIModel }, this.Settings.TimeOut);
                                break;
                            }
                    }
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                    Logger4Net.Write(LogLevel.Debug, "Create Report XML benchmark initialized for Report: " + _model.Name);
                    // Both statuses are set before the change notification so the collection shows
                    // INITIATED while the benchmark runs.
                    _model.REPORTXML_BENCHMARK_STATUS = EStatus.INITIATED;
                    _model.final_status = EStatus.INITIATED;
                    // Overwrites the model's settings with the view model's, so the benchmark uses
                    // the current global settings.
                    _model.Settings = Settings;
                    _model.IsDirty = true;
                    OnPropertyChanged(() => ReportModelCollection);
                    _model.ResultXML_Benchmark();
                    // Recomputes the model's final status from its benchmark statuses after the
                    // run has been started.
                    ReloadBenchmarkFinalStatus(_model);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Raised on success, on a failed connection check and after an exception, so the
                // view always refreshes.
                OnPropertyChanged(() => ReportModelCollection);
            }
        }

        public async System.Threading.Tasks.Task PreBenchmarkRun(Object model)
        {

            try
            {
                ReportModel _model = (ReportModel)model;
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                bool result = false;
                if (_model.BIModel != null)
                {
                    // Session checks go to the service context that matches the BI type. Any type
                    // not listed leaves result false, so no benchmark starts.
                    if (_model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        // Checking Session
                        result = await BIServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel });

                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        // Checking Session
                        result = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel });
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        // Checking Session
                        result = await CognosServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel });
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // Checking Session
                        result = await TableauServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel }, false);
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    {
                        // Checking Session
                        result = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel });
                    }
                    else if (_model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // Checking Session
                        result = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel });
                    }
                }

                if (result)
                {
                    if (_model.BIModel != null)
                    {
                        if (_model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            // As in CreateReportXMLBenchmark, OBIEE needs user cookies once the
                            // session is confirmed.
                            await Cookie_Container.CreateUsersCookie(new List<BIModel> { _model.BIModel }, this.Settings.TimeOut);
                        }
                    }
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                    Logger4Net.Write(LogLevel.Debug, "Create Logical Query benchmark initialized for Report: " + _model.Name);
                    // Marks the logical query status here rather than the report XML status.
                    // Settings are copied onto the model before the benchmark starts.
                    _model.LOGQUERY_BENCHMARK_STATUS = EStatus.INITIATED;
                    _model.IsDirty = true;
                    _model.final_status = EStatus.INITIATED;
                    _model.Settings = Settings;

                    // Starts the model's logical query benchmark. The final status is then
                    // reloaded from its current statuses.
                    _model.LogQuery_Benchmark();
                    ReloadBenchmarkFinalStatus(_model);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // This method does not switch the busy indicator off itself. The caller has to
                // clear it.
                OnPropertyChanged(() => ReportModelCollection);
            }
        }
    }
}
