/*
 * Copies a report model for a fresh benchmark run, releases its browser control on the application
 * dispatcher, and runs the benchmark itself. Benchmark marks the model as running, and marks each
 * child sheet as running for scorecard sheets. It then extracts selectors for some BI products,
 * builds parameters and awaits the Selenium-based run. Afterwards it records the end time,
 * computes a Tableau-specific duration, and runs the report XML and logical query comparisons when
 * the settings ask for them. The status fields are bound properties shared with the rest of the
 * partial class, and final_status returns to None once the run ends.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Entities.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportModel : SelvivikViewModelBase, Selvivik.Entities.Interfaces.ITableauEntity, IDisposable
    {
        /// <summary>
        /// The copy keeps identity, format, client state and parameters, but its benchmark result
        /// is set to "Create" and its update text to empty, so it starts as a new benchmark. If no
        /// user in UserCollection matches BIModel.ActualUserName, FirstOrDefault yields null and
        /// the SessionId assignment throws. That exception is logged, and the partly filled copy is
        /// still returned.
        /// </summary>
        public ReportModel Clone()
        {
            var clonedModel = new ReportModel();
            try
            {
                clonedModel.ReportPath = this.ReportPath;
                clonedModel.sap_Report_CUID = this.sap_Report_CUID;
                clonedModel.ModelType = this.ModelType;
                clonedModel.Name = this.Name;
                clonedModel.BenchmarkResult = "Create";
                clonedModel.BenchmarkUpdate = string.Empty;
                clonedModel.Dashboard = Dashboard;
                clonedModel.Page = Page;
                clonedModel.UserCollection = TreeModelData.Instance.GetUserCollection(BIModel.Mapping);
                clonedModel.BIModel = UserCollection.Where(u => u.ActualUserName == BIModel.ActualUserName).FirstOrDefault();
                clonedModel.SelectedFormat = this.SelectedFormat;
                clonedModel.BIModel.SessionId = this.BIModel.SessionId;
                clonedModel.ClientStateXML = this.ClientStateXML;
                clonedModel.Parameters = this.Parameters;
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return clonedModel;
        }

        public void Dispose()
        {
            // The work runs through ApplicationDispatcher. Any error from the browser control's
            // Dispose is swallowed, and the reference is cleared either way.
            ApplicationDispatcher.Instance.Dispatch(delegate ()
            {
                if (BrowserControl != null)
                {
                    try
                    {
                        object browserCtrl = getBrowserCtrl();
                        if (browserCtrl != null)
                        {
                            ((dynamic)browserCtrl).Dispose();
                        }
                    }
                    catch
                    {
                    }
                    BrowserControl = null;
                }
                GC.Collect();
                GC.SuppressFinalize(this);
            });
        }

        /// <summary>
        /// The handler acts only when the event data is a Browser value, and every browser other
        /// than Custom clears BrowserControl.
        /// </summary>
        private async void PowerBI_CtrlIdle(object sender, CommonEventArgs e)
        {
            Browser browser;
            if (e.Data != null && e.Data.GetType() == typeof(Browser))
            {
                browser = Browser.undefined;
                Enum.TryParse<Browser>(e.Data.ToString(), true, out browser);

                if (browser != Browser.Custom)
                    this.BrowserControl = null;
            }
        }

        public async Task Benchmark()
        {
            this.BenchmarkStartTime = new DateTime?(DateTime.Now);
            this.Message = string.Empty;
            this.Access = EStatus.Running;
            this.final_status = EStatus.Running;
            if (this.ModelType == BIModelType.ScorecardSheet)
            {
                // Each child sheet is marked running and its loaded row count is reset to zero, so
                // progress counts start fresh.
                Enumerable.ToList<ReportModel>(this.SheetModelCollection).ForEach(delegate (ReportModel f)
                {
                    f.final_status = EStatus.Running;
                    f.Properties.RowsLoaded = 0;
                });
                if (this.SelectedFormat.Equals("DATA", StringComparison.InvariantCultureIgnoreCase))
                {
                    // For the DATA format, progress starts at zero of the sheet count; for
                    // example, three sheets give "(0 / 3)".
                    this.ProgressMessage = string.Format("(0 / {0})", this.SheetModelCollection.Count);
                }
            }
            if (this.Settings.Is_Report_xml)
            {
                this.REPORTXML_BENCHMARK_STATUS = EStatus.Running;
                // The status ends as Pass for every model type except Infoview_Scorecard, which
                // gets Skip.
                this.REPORTXML_BENCHMARK_STATUS = ((this.ModelType != BIModelType.Infoview_Scorecard) ? EStatus.Pass : EStatus.Skip);
            }
            if (this.Settings.Is_Logical_Query && (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE || this.BIModel.BI_Type.softwareType == BISoftware.POWER_BI))
            {
                this.LOGQUERY_BENCHMARK_STATUS = EStatus.Running;
                this.LOGQUERY_BENCHMARK_STATUS = ((this.ModelType != BIModelType.Infoview_Scorecard) ? EStatus.Pass : EStatus.Skip);
            }
            try
            {
                try
                {
                    Logger4Net.Write(LogLevel.Info, "Benchmark started for Report: " + this.Name);
                    try
                    {
                        // Selector extraction happens only for OBIEE and Cognos, while parameters
                        // are built for every product before the Selenium run.
                        if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE || this.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            this.ExtractAndProcessSelectors();
                        }
                        this.CreateParameterCollection();
                        await this.DoBenchMarkSeleniumBased();
                    }
                    catch (Exception)
                    {
                        // Failures in extraction, parameter building or the Selenium run are
                        // absorbed here: the result is cleared and Access is set to Error. The
                        // report XML and logical query steps below still run.
                        this.BenchmarkResult = string.Empty;
                        this.Access = EStatus.Error;
                    }
                    finally
                    {
                        int num = 0;
                        if (this.ReportPath.Contains("interactiveReport"))
                        {
                            // For reports whose path contains "interactiveReport", the configured
                            // saving delay in milliseconds is taken off the end time. A
                            // non-numeric setting makes int.Parse throw, and the outer catch logs
                            // it.
                            num = int.Parse(ConfigSharedData.Instance.ConfigSettings["ReportSavingDelayTime"].ToString());
                        }
                        this.BenchmarkEndTime = new DateTime?(DateTime.Now.Subtract(TimeSpan.FromMilliseconds((double)num)));
                        if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            TimeSpan timeSpan = this.tableauDurationToExclude;
                            TimeSpan timeSpan2 = this.BenchmarkEndTime.Value - this.BenchmarkStartTime.Value;
                            // The Tableau duration is the absolute difference between elapsed time
                            // and tableauDurationToExclude, rounded to two places. For example,
                            // 12.5 s elapsed with 2.25 s excluded gives 10.25, and an exclusion of
                            // 15 s would give 2.5.
                            if (timeSpan2 > timeSpan)
                            {
                                this._benchmarkRunDuration = timeSpan2.Subtract(timeSpan).TotalSeconds;
                            }
                            else
                            {
                                this._benchmarkRunDuration = timeSpan.Subtract(timeSpan2).TotalSeconds;
                            }
                            this._benchmarkRunDuration = Math.Round(this._benchmarkRunDuration, 2);
                            // The backing field is set directly, so the property change is raised
                            // by hand for bindings.
                            this.OnPropertyChanged(() => this.BenchmarkRunDuration);
                        }
                    }
                    // Infoview scorecards skip both comparisons and only log two messages.
                    if (this.ModelType != BIModelType.Infoview_Scorecard)
                    {
                        if (this.Settings.Is_Report_xml)
                        {
                            this.ResultXML_Benchmark();
                        }
                        else
                        {
                            // When report XML comparison is off, the step is still shown as Pass,
                            // with a suffix taken from the message table.
                            this.REPORTXML_BENCHMARK_STATUS = EStatus.Pass;
                            this.ReportXML_benchmarkResult = string.Empty;
                            this.ReportXML_BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217");
                        }
                        if (this.Settings.Is_Logical_Query)
                        {
                            // When logical query comparison is on, it runs only for OBIEE and
                            // Power BI; for other products the status is left unchanged.
                            if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE || this.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                this.LogQuery_Benchmark();
                            }
                        }
                        else
                        {
                            this.LOGQUERY_BENCHMARK_STATUS = EStatus.Pass;
                            this.LogQuery_benchmarkResult = string.Empty;
                            this.LogQuery_BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217");
                        }
                    }
                    else
                    {
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV356").ToString());
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV357").ToString());
                    }
                }
                catch (Exception e)
                {
                    Logger4Net.Write(LogLevel.Error, string.Format("Unable to benchmark {0} ", this.Name));
                    // The exception message is appended to Message, but this Error status is
                    // replaced by the finally block below.
                    this.final_status = EStatus.Error;
                    this.Message += e.Message;
                }
            }
            finally
            {
                // final_status returns to None whenever Benchmark finishes, whether it succeeded
                // or failed, and the change is raised explicitly.
                this.final_status = EStatus.None;
                this.OnPropertyChanged(() => this.final_status);
            }
        }
    }
}
