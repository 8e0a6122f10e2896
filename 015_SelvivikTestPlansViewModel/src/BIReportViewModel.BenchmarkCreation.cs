/*
 * Runs and displays benchmarks for one ReportModel, which arrives as an untyped command parameter
 * and is cast to ReportModel. When a result field reads "View", the stored benchmark data is
 * shown. Otherwise the handlers check the report's BI connection, create user cookies for Power
 * BI, copy the view model's Settings onto the model, run its Benchmark and then reload its final
 * status. They share the Is_BusyModel busy indicator, turning it on at entry and off in a finally
 * block, and they log exceptions instead of rethrowing them. A report whose final status is not
 * Waiting afterwards has its browser control sent to BrowserPoolCallbackMessage with a "Remove"
 * action, and LoadModel also saves or updates the report depending on its TestCaseId.
 */
using Selvivik.CommonControls.Model.Report;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Handles the logical-query result: stored logical query data is shown when the result
        /// reads "View", and otherwise a run through PreBenchmarkRun starts only if logical queries
        /// are enabled in Settings. Being async void, it cannot be awaited by callers, and its
        /// errors are only logged.
        /// </summary>
        private async void CreateLogQueryFile(object model)
        {
            this.Is_BusyModel.SetBusyIndicator(true);
            ReportModel _model = (ReportModel)model;

            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Trim lets padded text such as " View " still open the viewer, but the comparison
                // is case-sensitive, so "view" falls through to starting a run.
                if (_model.LogQuery_benchmarkResult.Trim().Equals("View"))
                {
                    this.Is_BusyModel.ChangeMessage("Loading logical query benchmark data");
                    Logger4Net.Write(LogLevel.Info, string.Format("Loading logical query benchmark data for : {0}..", _model.Name));
                    this.ViewBenchmarkData(_model.LogQuery_benchmarkData, true, "Logical Query");
                }
                else
                {
                    // The view model's Settings decide here, not the Settings object held by the
                    // model.
                    if(this.Settings.Is_Logical_Query)
                    {
                        this.Is_BusyModel.ChangeMessage("Started Logical Query Benchmark for :" + _model.Name);
                        Logger4Net.Write(LogLevel.Info, string.Format("Started Logical Query benchmark for : {0}..", _model.Name));
                        await this.PreBenchmarkRun(_model);

                    }
                    else
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "Logical Query not Selected.",
                            Owner = Application.Current.MainWindow
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Resets the model's status fields, runs its Benchmark with the view model's Settings,
        /// then reloads the final status and releases the browser unless the report is still
        /// Waiting. ExecuteStatus calls it inside Task.Run.
        /// </summary>
        private async void CreateBenchmark(object model)
        {
            try
            {
                ReportModel _model = (ReportModel)model;
                Logger4Net.Write(LogLevel.Info, "Create benchmark initialized for Report: " + _model.Name);

                // initializing the details
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    _model.final_status = EStatus.Running;
                    _model.Access = EStatus.Running;
                    _model.IsDirty = true;
                    _model.Message = "";
                    if(_model.Settings.Is_Report_xml)
                    {
                        // A BIConnection model gets None and any other model type gets Running, so
                        // only non-connection models show the report XML step as in progress.
                        _model.REPORTXML_BENCHMARK_STATUS = _model.ModelType == BIModelType.BIConnection ? EStatus.None : EStatus.Running;
                    }
                    if (_model.Settings.Is_Logical_Query)
                    {
                        // This test reads the view model's BIModel, not the report's own; for
                        // software other than MicroStrategy and Cognos the logical query status
                        // keeps its previous value.
                        if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY || this.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            _model.LOGQUERY_BENCHMARK_STATUS = _model.ModelType == BIModelType.BIConnection ? EStatus.None : EStatus.Running;
                        }
                    }
                   
                });

                // Benchmark runs with the view model's current Settings, replacing whatever
                // Settings object the model held before.
                _model.Settings = this.Settings;
                Logger4Net.Write(LogLevel.Info, "Running benchmark for Report: " + _model.Name);
                await _model.Benchmark();
                Logger4Net.Write(LogLevel.Info, "Completed benchmark for Report: " + _model.Name);

                // The Waiting check below reads final_status only after ReloadBenchmarkFinalStatus
                // has run.
                this.ReloadBenchmarkFinalStatus(_model);

                // A report left Waiting keeps its browser; any other status sends a Remove message
                // keyed by the model's UniqueId, test case id and test plan id.
                if (_model.final_status != EStatus.Waiting)
                {
                    BrowserPoolCallbackMessage(new CustomDelegateArgs() { Name = "browser", Data = _model.BrowserControl, Message = _model.UniqueId, Action = "Remove", Type = CustomEventArgType.Data, Id = _model.TestCaseId, PlanId = _model.TestPlan.Id });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>   
        /// Handle the checking of connections given the Model.
        /// </summary>  
        public async void ExecuteStatus(object model)
        {
            this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            ReportModel _model = (ReportModel)model;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // When the result reads "View", stored data is shown and no connection check or
                // run takes place.
                if (_model.BenchmarkResult.Trim().Equals("View"))
                {
                    
                    // Power BI paginated reports in the "DATA" format get their benchmark data
                    // written to a .png file that is opened with the system's default program;
                    // every other case uses ViewBenchmarkData.
                    if (_model.BIModel.BI_Type.softwareType == BISoftware.POWER_BI && _model.ModelType == BIModelType.PaginatedReport && _model.SelectedFormat.ToUpper() == "DATA")
                    {
                        string fileName = CreateBenchmarkFile(_model.BenchmarkData, ".png");
                        // If CreateBenchmarkFile returns a null or empty name nothing is opened,
                        // but the row is still expanded.
                        if (!String.IsNullOrEmpty(fileName)) 
                        { 
                            System.Diagnostics.Process.Start(fileName);  
                        }
                        _model.IsExpanded = true;
                        // create file and open
                    }
                    else
                    {
                        ViewBenchmarkData(_model);
                    }
                }
                else
                {
                    this.Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    // A model without a BIModel skips the connection check and counts as
                    // connected, so the benchmark still starts.
                    var ret = true;
                    if(_model.BIModel != null)
                    {
                        ret = await this.CheckConnections(new List<BIModel>() { _model.BIModel });
                    }
                    if(ret)
                    {
                        if (_model.BIModel != null)
                        {
                            // Only Power BI gets user cookies created before the run; Tableau and
                            // other software go straight on.
                            if (_model.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                                await Cookie_Container.CreateUsersCookie(new List<BIModel>() { _model.BIModel }, this.Settings.TimeOut);
                            else if (_model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                            { }
                        }
                        
                        this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        // CreateBenchmark returns void, so this task completes when
                        // CreateBenchmark reaches its first await, not when the benchmark ends.
                        await Task.Run(() =>
                        {
                            this.CreateBenchmark(_model);
                            ApplicationDispatcher.Instance.Dispatch(() => this.OnPropertyChanged(() => _model));
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.WriteException(ex));
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() => this.Is_BusyModel.SetBusyIndicator(false));
            }
        }
    
        /// <summary>   
        /// Loads the model and checks the connections and triggers it to run its execution.
        /// </summary>  
        public async void LoadModel(object model)
        {
            this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            // The log panel is switched on for the run and is not switched off again in this
            // method.
            this.DisplayLogPanel = true;

            ReportModel _model = (ReportModel)model;
            try
            {
                // Without a BIModel the user gets an alert and no benchmark runs, yet the status
                // reload, save and command refresh below still happen.
                if (_model.BIModel != null)
                {
                    this.Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    bool ret = true;
                    if(_model.BIModel != null)
                        ret = await this.CheckConnections(new List<BIModel>() { _model.BIModel });

                    // On a failed connection check the method returns, but the finally block still
                    // clears the busy indicator and saves or updates the report.
                    if (ret)
                    {
                        if (_model.BIModel != null)
                        {
                            if(_model.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                                await Cookie_Container.CreateUsersCookie(new List<BIModel>() { _model.BIModel }, this.Settings.TimeOut);
                            else if(_model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                            { }
                        }
                        
                        this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // Status fields are reset and the result text shows "Waiting ..."
                            // before the run starts.
                            _model.Access = EStatus.None;
                            _model.final_status = EStatus.None;
                            _model.BenchmarkResult = "Waiting ...";
                        });
                        _model.Settings = this.Settings;
                        _model.IsDirty = true;
                        // Only the Power BI and Playwright browsers receive the pool callback
                        // delegate, and it is set back to null once Benchmark has returned.
                        if (_model.BIModel.SelectedBrowser == Browser.POWERBI || _model.BIModel.SelectedBrowser == Browser.Browser_Playwright) 
                        { 
                            _model.BrowserPoolDelegate = new Selvivik.Common.DelegateFactory.PostMessageDelegate(this.BrowserPoolCallbackMessage); 
                        }

                        // Benchmark runs on a thread-pool thread, and this await waits for the
                        // task it returns.
                        await Task.Run(() => _model.Benchmark());
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            this.OnPropertyChanged(() => _model);
                            // Assigning the collection to itself runs its property setter again
                            // with the same value.
                            _model.SheetModelCollection = _model.SheetModelCollection; 
                            this.OnPropertyChanged(() => ReportModelCollection);
                            // Logs the message stored under code 0xBIV269 as a warning; the same
                            // message is logged again after the status reload below.
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV269").ToString());
                        });
                        _model.BrowserPoolDelegate = null;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters()
                    {
                        Content = "Please select BIUser..",
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, "User can not be empty.. PLease select user..");
                }
                // Runs both after a benchmark and in the no-BIModel case.
                this.ReloadBenchmarkFinalStatus(_model);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    this.OnPropertyChanged(() => _model);
                    // Each Thread.Sleep blocks the thread running this dispatched action for one
                    // second before the next step.
                    Thread.Sleep(1000);
                    _model.SheetModelCollection = _model.SheetModelCollection; 
                    Thread.Sleep(1000);
                    this.OnPropertyChanged(() => ReportModelCollection);
                    // The same browser release as in CreateBenchmark: a report not left Waiting
                    // has its browser removed through the pool callback.
                    if (_model.final_status != EStatus.Waiting)
                    {
                        BrowserPoolCallbackMessage(new CustomDelegateArgs() { Name = "browser", Data = _model.BrowserControl, Message = _model.UniqueId, Action = "Remove", Type = CustomEventArgType.Data, Id = _model.TestCaseId, PlanId = _model.TestPlan.Id });
                    }
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV269").ToString());
                });
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.WriteException(ex));
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() => this.Is_BusyModel.SetBusyIndicator(false));
                {
                    // This block runs even after an exception or a failed connection check.
                    // TestCaseId 0 goes through SaveReports and sets IsSaved, a positive id goes
                    // through UpdateReports, and a negative id does neither, leaving IsDirty
                    // unchanged.
                    if (_model.TestCaseId == 0)
                    {
                        DBHelper.SaveReports(this.TestPlan, this.BIModel, _model);
                        _model.IsSaved = true;
                        _model.IsDirty = false;
                        ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.Write(LogLevel.Info, _model.ReportPath + " saved."));
                    }
                    else if (_model.TestCaseId > 0)
                    {
                        DBHelper.UpdateReports(this.TestPlan, this.BIModel, _model);
                        _model.IsDirty = false;
                        ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.Write(LogLevel.Info, _model.ReportPath + " updated."));
                    }
                }
                // Command state is refreshed last, after the save or update.
                ApplicationDispatcher.Instance.Dispatch(RefreshCommands);
            }
        }
    }

}
