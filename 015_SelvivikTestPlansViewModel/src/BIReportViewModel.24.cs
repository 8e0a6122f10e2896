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

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        private async void CreateLogQueryFile(object model)
        {
            this.Is_BusyModel.SetBusyIndicator(true);
            ReportModel _model = (ReportModel)model;

            try
            {
                // Culture settings are applied before benchmark work so number and date formatting
                // stay consistent.
                ConfigurationHelper.SetCultureSettings();
                // A result text of "View" means a benchmark already exists, so it is shown instead
                // of run again.
                if (_model.LogQuery_benchmarkResult.Trim().Equals("View"))
                {
                    this.Is_BusyModel.ChangeMessage("Loading logical query benchmark data");
                    Logger4Net.Write(LogLevel.Info, string.Format("Loading logical query benchmark data for : {0}..", _model.Name));
                    this.ViewBenchmarkData(_model.LogQuery_benchmarkData, true, "Logical Query");
                }
                else
                {
                    // A logical query benchmark runs only when enabled in settings; otherwise the
                    // user is alerted and nothing runs.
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
        /// Runs one report's benchmark and updates its final status. Being async void, any
        /// exception after the first await is caught and logged here and never reaches the caller.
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
                        // Connection-type models have no report XML benchmark, so their status is
                        // None instead of Running.
                        _model.REPORTXML_BENCHMARK_STATUS = _model.ModelType == BIModelType.BIConnection ? EStatus.None : EStatus.Running;
                    }
                    if (_model.Settings.Is_Logical_Query)
                    {
                        // The logical query status is set only for Microstrategy and Cognos, and
                        // the check uses the view model's BIModel, not the report's.
                        if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY || this.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            _model.LOGQUERY_BENCHMARK_STATUS = _model.ModelType == BIModelType.BIConnection ? EStatus.None : EStatus.Running;
                        }
                    }
                   
                });

                // Applies the view model's current settings before the run; the status flags above
                // were chosen from the report's earlier settings.
                _model.Settings = this.Settings;
                Logger4Net.Write(LogLevel.Info, "Running benchmark for Report: " + _model.Name);
                await _model.Benchmark();
                Logger4Net.Write(LogLevel.Info, "Completed benchmark for Report: " + _model.Name);

                this.ReloadBenchmarkFinalStatus(_model);

                // Same rule as in LoadModel: only a report that is not Waiting has its browser
                // removed from the pool.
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

    }

}
