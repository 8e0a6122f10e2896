/*
 * Runs and saves the pre-benchmark for the plan's reports. PreBenchmarkRunAll works on a
 * background task. For each report with a connection, it checks the session with the service for
 * that connection's BI software. For OBIEE it also creates user cookies and applies the logical
 * service URL. It then marks the report XML benchmark as initiated, builds it and recomputes the
 * final status; reports without a connection are marked failed. PreBenchmarkRun runs one run model
 * and asks the browser pool to remove its browser, and PreBenchmarkSave stores plan info and
 * report mappings off the UI thread. All three share the busy indicator and the plan's Settings.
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
        /// Stores the plan's info for currentRunId and then one mapping per report, all on a worker
        /// thread, with a new BIReportDal made for each call.
        /// </summary>
        private async System.Threading.Tasks.Task PreBenchmarkSave(int currentRunId)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");

                // Settings are serialized into the plan before the background work because
                // storeReportInfo receives the plan itself.
                this.TestPlan.Settings = this.Settings.ToString();

                await System.Threading.Tasks.Task.Run(() =>
                {
                    new BIReportDal().storeReportInfo(TestPlan, currentRunId);
                    foreach (ReportModel report in this.ReportModelCollection)
                    {
                        new BIReportDal().storeReportMapping(TestPlan, currentRunId, report);
                    }
                });
                Logger4Net.Write(LogLevel.Debug, "[report]  final Save;");
            }
            catch (Exception E)
            {
                // On a server no dialog is shown, so the failure only reaches the log.
                if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
                {
                    TextBlock alertMessage = new TextBlock()
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString()
                    };
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                    {
                        Content = alertMessage,
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                }
                Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Logger4Net.WriteException(E);

            }
            finally
            {
                // The busy indicator is cleared on success and failure alike.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Runs one run model with the plan settings. Exceptions are logged, not rethrown, and the
        /// same model is returned with run_completed set either way, so the caller reads the
        /// outcome from the model.
        /// </summary>
        private async System.Threading.Tasks.Task<Selvivik.CommonControls.Model.Report.ReportRunModel> PreBenchmarkRun(Selvivik.CommonControls.Model.Report.ReportRunModel runModel)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                ConfigurationHelper.SetCultureSettings();

                runModel.Run(this.Settings);

                // A DISABLED run skips the callback. Otherwise the browser pool is told to remove
                // this run's browser, identified by the run's unique id, test case id and plan id.
                if (runModel.final_runStatus != EStatus.DISABLED)
                {
                    this.BrowserPoolCallbackMessage(new CustomDelegateArgs()
                    {
                        Name = "browser",
                        Data = runModel.BrowserControl,
                        Message = runModel.UniqueId,
                        Action = "Remove",
                        Type = CustomEventArgType.Browser,
                        Id = runModel.Model.TestCaseId,
                        PlanId = runModel.Model.TestPlan.Id
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                runModel.run_completed = true;
            }
            return runModel;

        }

        /// <summary>
        /// Because this is async void, its caller cannot await it, so completion shows only through
        /// the busy indicator and the report statuses.
        /// </summary>
        public async void PreBenchmarkRunAll()
        {
            try
            {
                // The whole loop runs on a thread-pool task, so busy-indicator and property-change
                // calls below are made from that thread.
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    // With no reports, nothing runs and TriggerRun is not called.
                    if (this.ReportModelCollection != null && this.ReportModelCollection.Count > 0)
                    {
                        RunModelCollection collection = new RunModelCollection(this.TestPlan.Id);
                        // Both skip flags are reset on the shared Settings before any report is
                        // processed; these Settings are later assigned to each report.
                        this.Settings.SkipReLogin = false;
                        this.Settings.SkipLogin = false;

                        foreach (Selvivik.CommonControls.Model.Report.ReportModel _model in ReportModelCollection)
                        {
                            if (_model.BIModel != null)
                            {
                                bool result = false;
                                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");

                                // Each software type has its own session-check service. A type
                                // matching none of these branches leaves result false.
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
                                    result = await TableauServiceContext.Instance.CheckBISession(new List<BIModel> { _model.BIModel });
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

                                // result only gates the cookie and URL preparation; the benchmark
                                // below starts even when the session check fails.
                                if (result)
                                {
                                    if (_model.BIModel != null)
                                    {
                                        if (_model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                                        {
                                            // Only OBIEE connections get user cookies, built with
                                            // the plan's timeout.
                                            await Cookie_Container.CreateUsersCookie(new List<BIModel> { _model.BIModel }, this.Settings.TimeOut);
                                        }
                                    }
                                    switch (_model.BIModel.BI_Type.softwareType)
                                    {
                                        case BISoftware.OBIEE:
                                            {
                                                {
                                                    // For OBIEE logical queries, a null or blank global
                                                    // URL, or the SetLogicalServiceUrlAsEmpty flag,
                                                    // empties the plan-level Settings URL. Otherwise the
                                                    // report's own settings take the global URL.
                                                    if (_model.Settings.Is_Logical_Query)
                                                    {
                                                        if (GlobalSharedData.Instance.LogicalServiceUrl == null
                                                                || GlobalSharedData.Instance.LogicalServiceUrl.Trim().Length == 0 ||
                                                                this.Settings.SetLogicalServiceUrlAsEmpty)
                                                        {
                                                            this.Settings.LogicalServiceUrl = "";

                                                        }
                                                        else
                                                        {
                                                            _model.Settings.LogicalServiceUrl = GlobalSharedData.Instance.LogicalServiceUrl;
                                                        }
                                                    }
                                                }
                                                break;
                                            }
                                        // Tableau needs no preparation here, and other types pass
                                        // through the switch unchanged.
                                        case BISoftware.TABLEAU:
                                            {
                                                break;
                                            }

                                    }
                                    // The busy message switches to "Loading ..." only after a
                                    // successful session check.
                                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                                }

                                Logger4Net.Write(LogLevel.Debug, "Create Report XML benchmark initialized for Report: " + _model.Name);
                                _model.REPORTXML_BENCHMARK_STATUS = EStatus.INITIATED;
                                _model.final_status = EStatus.INITIATED;
                                // The report is given the plan's Settings before the benchmark is
                                // built. IsDirty marks it for saving.
                                _model.Settings = Settings;
                                _model.IsDirty = true;
                                OnPropertyChanged(() => ReportModelCollection);
                                _model.ResultXML_Benchmark();
                                // ReloadBenchmarkFinalStatus combines the status left by
                                // ResultXML_Benchmark with the report's other steps and posts the
                                // result to the UI thread.
                                ReloadBenchmarkFinalStatus(_model);
                            }
                            else
                            {
                                // A report without a connection gets Fail on both statuses and no
                                // benchmark.
                                _model.REPORTXML_BENCHMARK_STATUS = EStatus.Fail;

                                _model.final_status = EStatus.Fail;
                            }



                        }
                        // After every report is handled, a RunModelCollection for the plan id is
                        // handed to TriggerRun with "React".
                        this.TriggerRun(collection, "React");
                    }

                });
            }
            catch (Exception exx)
            {
                // Exceptions from the task, including ones from TriggerRun, are only logged.
                Logger4Net.WriteException(exx);
            }
            finally
            {
                // The busy indicator is cleared here however the loop ended, since per-report
                // steps leave it set.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
