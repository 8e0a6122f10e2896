/*
 * Opens result windows for one report run and supplies small predicates, key selectors and actions
 * shaped for LINQ queries and tree walks over the test-case hierarchy. The browser action takes
 * the browser control stored on a report and hosts it in a Telerik window. The page-mapping
 * command picks one HTML result path and its timing from the report's step statuses on a worker
 * task. It then marshals to the UI dispatcher to show the pages view. The helpers filter run
 * models by model type, selection or final run status, return Children for flattening, reset
 * statuses to QUEUED, clear the unsaved flag or show the shared 0xBIV330 alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common.Command;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using System.Windows;
using Selvivik.Lib;
using Selvivik.CommonControls.Model.Report;
using Selvivik.ArchitectedInterfaces;
using System.Windows.Controls;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using Selvivik.Common;
using System.Collections.Concurrent;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PowerBI;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        #region Browser
        /// <summary>
        /// Takes the command parameter, expected to be a run model wrapping a PBIReport, and shows
        /// that report's browser control in a window that does not block the caller. Any exception
        /// is logged and not passed on to the command source.
        /// </summary>
        private void ShowBrowserAction(object obj)
        {
            try
            {
                // Only a run model whose Model is a PBIReport goes on; for any other model the
                // method ends without opening a window.
                if (obj != null && (obj as PBITestCaseBaseRunModel).Model is PBIReport)
                {
                    object browserView = null;
                    string title = string.Empty;

                    // Both branches read the control and name from the run model's Model, so they
                    // give the same result. If neither type test matches, browserView stays null
                    // and no window opens.
                    if (obj is PBIReport)
                    {
                        PBIReport report = (PBIReport)(obj as PBITestCaseBaseRunModel).Model;
                        browserView = report.BrowserControl;
                        title = report.Name;
                    }
                    else if (obj is ReportRunModel)
                    {
                        PBIReport report = (PBIReport)(obj as PBITestCaseBaseRunModel).Model;
                        browserView = report.BrowserControl;
                        title = report.Name;
                    }

                    // Edge and Cef controls are kept as they are. A control of any other type is
                    // not cleared here, so it is still hosted below as long as it is not null.
                    if (browserView is Controls.EdgeBrowser.Views.EdgeBrowserControl)
                    {
                        browserView = browserView as Controls.EdgeBrowser.Views.EdgeBrowserControl;
                    }
                    else if (browserView is Controls.Browser.Views.CefBrowserView)
                    {
                        browserView = browserView as Controls.Browser.Views.CefBrowserView;
                    }

                    if (browserView != null)
                    {
                        // A new RadWindow is built on each call, with the browser control as its
                        // content.
                        RadWindow radWindow = new RadWindow();
                        radWindow.Content = browserView;
                        // Sized to 75% of the primary screen; for example, 1920 by 1080 gives a
                        // 1440 by 810 window, centred and resizable by grip.
                        radWindow.Height = SystemParameters.PrimaryScreenHeight * .75;
                        radWindow.Width = SystemParameters.PrimaryScreenWidth * .75;
                        radWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
                        radWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        radWindow.Header = title + " - Browser";
                        // Owned by the application's main window and themed with Fluent
                        // explicitly, so its look does not depend on the global theme.
                        radWindow.Owner = Application.Current.MainWindow;
                        StyleManager.SetTheme(radWindow, new Telerik.Windows.Controls.FluentTheme());
                        radWindow.Show();
                        radWindow.Closed += (s, e) => { };
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion

        #region Command - Report Pages and Mapping

        /// <summary>
        /// Gets the Open_Report_Pages_Mapping_Command.
        /// </summary>
        public DelegateCommand<object> Open_Report_Pages_Mapping_Command
        {
            get
            {
                // Created lazily on first read; every later read returns the same DelegateCommand
                // instance bound to Open_Report_Pages_Mapping_Action.
                if (_Open_Report_Pages_Mapping_Command == null)
                {
                    _Open_Report_Pages_Mapping_Command = new DelegateCommand<object>(this.Open_Report_Pages_Mapping_Action);
                }
                return _Open_Report_Pages_Mapping_Command;
            }
        }

        /// <summary>
        /// This method is executed on Open_Report_Pages_Mapping_Action activity
        /// </summary>
        private async void Open_Report_Pages_Mapping_Action(object obj)
        {
            // Async void, so callers cannot await it. An exception thrown inside the task is
            // rethrown at the await and caught below, and the finally block clears the busy
            // indicator in every case.
            try
            {
                // The busy indicator is raised before the background work starts and stays on
                // until the whole task, including the window creation, has finished.
                BusyModel.SetBusyIndicator_isNotAsync(true);

                // The result selection runs on a thread-pool task; only the window creation is
                // sent to the UI thread below, since WPF controls must be made there.
                await Task.Factory.StartNew(() =>
                {
                    if (obj != null && obj is PBITestCaseBaseRunModel)
                    {
                        if (((PBITestCaseBaseRunModel)obj).Model is PBIReport)
                        {
                            object browserView = null;
                            double duration = 0;
                            PBIReport report = (PBIReport)((PBITestCaseBaseRunModel)obj).Model;
                            // A run whose final status is not Success shows the first fallback
                            // step that succeeded, checked in order: HTML comparison, Python
                            // notebook, open URL. A successful run shows the Power BI HTML path
                            // with the report retrieval time. If no fallback succeeded,
                            // browserView stays null and duration stays 0, and both are still
                            // handed to the view model.
                            if(((PBITestCaseBaseRunModel)obj).final_runStatus!= ArchitectedInterfaces.RunStatus.Success)
                            {
                                if (report.HTMLComparison_Status == ArchitectedInterfaces.RunStatus.Success)
                                {
                                    browserView = report.HtmlComparer_Path;
                                    duration = report.HTMLComparisonTime;
                                }
                                else if (report.PythonNB_Status == ArchitectedInterfaces.RunStatus.Success)
                                {
                                    browserView = report.PythonHtml_Path;
                                    duration = report.PythonTime;
                                }
                                else if (report.OpenURLConnection_Status == ArchitectedInterfaces.RunStatus.Success)
                                {
                                    browserView = report.OpenURL_Path;
                                    duration = report.OpenURLTime;
                                }
                            }
                            else
                            {
                                browserView = report.PowerBIHtml_Path;
                                duration = report.ReportRetrivalTime;
                            }
                             
                            // The duration is passed through TimeSpan.FromSeconds and read back as
                            // total seconds before it is handed on, so it stays in seconds.
                            if (duration >= System.TimeSpan.MinValue.TotalSeconds)
                            {
                                TimeSpan time = TimeSpan.FromSeconds(duration);
                                duration = time.TotalSeconds;
                            }
                            
                            // Dispatcher.Invoke blocks the worker until the UI thread has built
                            // and shown the view, so the task, and with it the busy indicator,
                            // ends only after the window is up.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                PowerBIReportPagesView pagesView = new PowerBIReportPagesView();
                                // The new view model gets the chosen path, the original run model,
                                // the duration in seconds and this view model's Settings.
                                pagesView.DataContext = new PBIReportPagesViewModel(browserView, (PBITestCaseBaseRunModel)obj, duration, this.Settings);
                                pagesView.Show();
                            });
                        }
                    }

                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator_isNotAsync(false);
            }
        }
        #endregion

        /// <summary>
        /// Clears the busy indicator through SetBusyIndicator, not the SetBusyIndicator_isNotAsync
        /// variant used by the page-mapping action.
        /// </summary>
        private void windowsMessageViewOnClosed()
        {
            BusyModel.SetBusyIndicator(false);
        }
        /// <summary>
        /// Filters come in pairs per filter type. The _filter form matches any PowerBIFilter of
        /// that type, and the _selFilter form also needs a status other than NotExecuted. For
        /// example, a CompareCSV filter with status Success passes both, while one still
        /// NotExecuted passes only this one.
        /// </summary>
        private static bool Func_CompareCVS_R5_filter(PowerBIFilter p)
        {
            return p.filterType.Equals(PowerBIFilterType.CompareCSV);
        }
        private static bool Func_CompareCVS_R5_selFilter(PowerBIFilter p)
        {
            return p.filterType.Equals(PowerBIFilterType.CompareCSV) && !p.Status.Equals(ArchitectedInterfaces.RunStatus.NotExecuted);
        }
        /// <summary>
        /// Same pair for ExportToPDF: type match alone, then type match with an executed status.
        /// </summary>
        private static bool Func_ExportToPDF_R5_filter(PowerBIFilter p)
        {
            return p.filterType.Equals(PowerBIFilterType.ExportToPDF);
        }
        private static bool Func_ExportToPDF_R5_selFilter(PowerBIFilter p)
        {
            return p.filterType.Equals(PowerBIFilterType.ExportToPDF) && !p.Status.Equals(ArchitectedInterfaces.RunStatus.NotExecuted);
        }
        /// <summary>
        /// Same pair for ExportToPPT.
        /// </summary>
        private static bool Func_ExportToPPT_R5_filter(PowerBIFilter p)
        {
            return p.filterType.Equals(PowerBIFilterType.ExportToPPT);
        }
        private static bool Func_ExportToPPT_R5_selFilter(PowerBIFilter p)
        {
            return p.filterType.Equals(PowerBIFilterType.ExportToPPT) && !p.Status.Equals(ArchitectedInterfaces.RunStatus.NotExecuted);
        }
        /// <summary>
        /// Same pair for ValidatePageTitles.
        /// </summary>
        private static bool Func_ValidatePageTitles_R5_filter(PowerBIFilter p)
        {
            return p.filterType.Equals(PowerBIFilterType.ValidatePageTitles);
        }
        private static bool Func_ValidatePageTitles_R5_selFilter(PowerBIFilter p)
        {
            return p.filterType.Equals(PowerBIFilterType.ValidatePageTitles) && !p.Status.Equals(ArchitectedInterfaces.RunStatus.NotExecuted);
        }
        /// <summary>
        /// Same pair for ValidateVisualTitles.
        /// </summary>
        private static bool Func_ValidateVisualTitles_R5_filter(PowerBIFilter p)
        {
            return p.filterType.Equals(PowerBIFilterType.ValidateVisualTitles);
        }
        private static bool Func_ValidateVisualTitles_R5_selFilter(PowerBIFilter p)
        {
            return p.filterType.Equals(PowerBIFilterType.ValidateVisualTitles) && !p.Status.Equals(ArchitectedInterfaces.RunStatus.NotExecuted);
        }
        /// <summary>
        /// Closed handler with the Telerik window signature; it does nothing when the window
        /// closes.
        /// </summary>
        private static void EdgeBrowserUnitTest_Closed(object sender, WindowClosedEventArgs e)
        {
        }
        /// <summary>
        /// Instance method because it reads _bIModel: it keeps formats for the current BI type's
        /// software type and drops HTML. The test uses ToUpper, so "html" and "Html" are dropped
        /// too.
        /// </summary>
        private bool Func_Format_R5_filter(AllowedFormat r)
        {
            return r.Soft_type == _bIModel.BI_Type.softwareType && r.Format.ToUpper() != "HTML";
        }
        /// <summary>
        /// Grouping key for allowed formats is the numeric ID.
        /// </summary>
        private static int Func_Format_R5_groupProperty(AllowedFormat r)
        {
            return r.ID;
        }
        /// <summary>
        /// Sort key for allowed formats is the Format text, compared as a plain string.
        /// </summary>
        private static string Func_Format_R5_orderFunction(AllowedFormat r)
        {
            return r.Format;
        }
        /// <summary>
        /// True for access groups that are not yet selected.
        /// </summary>
        private static bool Func_AccessGroupsModel_filter(AccessGroupsModel g)
        {
            return !g.IsSelected;
        }
        /// <summary>
        /// Key selector giving the string Test_CaseId of a run model; compare Func_Test_CaseId_R2,
        /// which reads the integer TestCaseId of a test case.
        /// </summary>
        private static string Func_Test_CaseId(PBITestCaseBaseRunModel s)
        {
            return s.Test_CaseId;
        }
        /// <summary>
        /// Action shape for ForEach that marks a test case selected; the _R2 and _R6 variants do
        /// the same.
        /// </summary>
        private static void Func_IsSelected(PBITestCaseBase p)
        {
            p.IsSelected = true;
        }
        /// <summary>
        /// Child selector for tree flattening; each Func_Children variant in this file only returns
        /// the node's Children.
        /// </summary>
        static IEnumerable<PBITestCaseBase> Func_Children(PBITestCaseBase p)
        {
            return p.Children;
        }
        private static IEnumerable<PBITestCaseBase> Func_Children_R3(PBITestCaseBase p)
        {
            return p.Children;
        }
        /// <summary>
        /// True only for selected nodes whose model type is Report or Task; a selected Validation
        /// node does not pass.
        /// </summary>
        private static bool Func_SigmaTestCaseBase_r4_filter(PBITestCaseBase d)
        {
            return (d.ModelType.Equals(BIModelType.Report)
                    || d.ModelType.Equals(BIModelType.Task))
                    && d.IsSelected;
        }
        /// <summary>
        /// Looks up message 0xBIV330 in the shared message collection and shows it in an alert
        /// owned by the main window. The text wraps at 350 pixels, and the same text is logged as a
        /// warning.
        /// </summary>
        private static void Func_ShowAtLeastOneAlert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });

            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString());
        }
        private static IEnumerable<PBITestCaseBase> Func_Children_R7(PBITestCaseBase p)
        {
            return p.Children;
        }
        /// <summary>
        /// True for Report or Task test cases, whatever their selection state.
        /// </summary>
        private static bool Func_isreports_or_tasks(PBITestCaseBase p)
        {
            return p.ModelType.Equals(BIModelType.Report) || p.ModelType.Equals(BIModelType.Task);
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R10(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        /// <summary>
        /// Run-model form of the Report or Task test; it reads the run model's own ModelType.
        /// </summary>
        private static bool Func_ReportModelType_r11_filter(PBITestCaseBaseRunModel p)
        {
            return p.ModelType.Equals(BIModelType.Report) || p.ModelType.Equals(BIModelType.Task);
        }
        /// <summary>
        /// True for selected run models, whatever their type.
        /// </summary>
        private static bool Func_SigmaReportRunModel_r12_filter(PBITestCaseBaseRunModel d)
        {
            return d.IsSelected;
        }
        /// <summary>
        /// Same alert and warning log as Func_ShowAtLeastOneAlert.
        /// </summary>
        private static void Func_ShowAtLeastOneAlert_R2()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });

            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString());
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R13(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        /// <summary>
        /// Matches run models of type Validation; the r18 and r2 variants are the same test.
        /// </summary>
        private static bool Func_SigmaReportRunModel_r14_filter(PBITestCaseBaseRunModel p)
        {
            return p.ModelType == BIModelType.Validation;
        }
        /// <summary>
        /// Flattens the tree under the first entry of RunModelCollection via FindItem over Children
        /// and sets every returned node to QUEUED. It then raises a change notification for the
        /// collection so bound views refresh. It expects the collection to have at least one entry.
        /// ToList takes the whole set before the ForEach changes any node.
        /// </summary>
        private void Func_ResetAllRunStatus()
        {
            RunModelCollection[0].Children.FindItem(p => p.Children).ToList().ForEach(p => { p.final_runStatus = ArchitectedInterfaces.RunStatus.QUEUED; });

            OnPropertyChanged(() => RunModelCollection);
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R15(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        private static bool Func_SigmaValidationRunModel_r18_filter(PBITestCaseBaseRunModel p)
        {
            return p.ModelType == BIModelType.Validation;
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R14(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        private static bool Func_SigmaValidationRunModel_r2_filter(PBITestCaseBaseRunModel p)
        {
            return p.ModelType == BIModelType.Validation;
        }
        /// <summary>
        /// Selects runs that still need attention: anything but Success or Cancelled, so a node
        /// left at QUEUED passes.
        /// </summary>
        private static bool Func_SigmaValidationRunModel_r21_filter(PBITestCaseBaseRunModel r)
        {
            return r.final_runStatus != ArchitectedInterfaces.RunStatus.Success && !r.final_runStatus.Equals(ArchitectedInterfaces.RunStatus.Cancelled);
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R17(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        /// <summary>
        /// Selects runs that ended in Success; the r25, r31 and r32 variants are the same test.
        /// </summary>
        private static bool Func_SigmaValidationRunModel_r24_filter(PBITestCaseBaseRunModel r)
        {
            return r.final_runStatus == ArchitectedInterfaces.RunStatus.Success;
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R5(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        private static bool Func_SigmaValidationRunModel_r25_filter(PBITestCaseBaseRunModel r)
        {
            return r.final_runStatus == ArchitectedInterfaces.RunStatus.Success;
        }
        private static bool Func_SigmaValidationRunModel_r26_filter(PBITestCaseBaseRunModel r)
        {
            // Same test as r21: neither Success nor Cancelled.
            return r.final_runStatus != ArchitectedInterfaces.RunStatus.Success && !r.final_runStatus.Equals(ArchitectedInterfaces.RunStatus.Cancelled);
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R2(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        /// <summary>
        /// Reads ModelType from the wrapped Model, not from the run model itself, so only runs
        /// wrapping a report match.
        /// </summary>
        private static bool Func_SigmaReportRunModel_r15_filter(PBITestCaseBaseRunModel d)
        {
            return d.Model.ModelType.Equals(BIModelType.Report);
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R16(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        private static bool Func_SigmaReportRunModel_r16_filter(PBITestCaseBaseRunModel d)
        {
            return d.Model.ModelType.Equals(BIModelType.Report);
        }
        /// <summary>
        /// Action shape that resets one run model to QUEUED, used per node when resetting a tree.
        /// </summary>
        private static void Func_SetFinalRunStatus(PBITestCaseBaseRunModel p)
        {
            p.final_runStatus = ArchitectedInterfaces.RunStatus.QUEUED;
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R20(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        private static void Func_IsSelected_R2(PBITestCaseBase p)
        {
            p.IsSelected = true;
        }
        private static IEnumerable<PBITestCaseBase> Func_Children_R9(PBITestCaseBase p)
        {
            return p.Children;
        }
        private static IEnumerable<PBITestCaseBase> Func_Children_R4(PBITestCaseBase p)
        {
            return p.Children;
        }
        private static bool Func_SigmaTestCaseBase_r16_filter(PBITestCaseBase d)
        {
            return d.IsSelected;
        }
        /// <summary>
        /// Same alert and warning log as the other ShowAtLeastOneAlert variants.
        /// </summary>
        private static void Func_ShowAtLeastOneAlert_R3()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });

            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString());
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R28(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        /// <summary>
        /// Report or Task check written with Equals for Report and == for Task; both compare the
        /// enum value.
        /// </summary>
        private static bool Func_isreports_or_tasks_R2(PBITestCaseBaseRunModel p)
        {
            return p.ModelType.Equals(BIModelType.Report) || p.ModelType == BIModelType.Task;
        }
        /// <summary>
        /// Same reset as Func_ResetAllRunStatus: queue every node under the first root, then
        /// notify.
        /// </summary>
        private void Func_ResetAllRunStatus_R2()
        {
            RunModelCollection[0].Children.FindItem(p => p.Children).ToList().ForEach(p => { p.final_runStatus = ArchitectedInterfaces.RunStatus.QUEUED; });

            OnPropertyChanged(() => RunModelCollection);
        }
        private static bool Func_SigmaReportRunModel_r26_filter(PBITestCaseBaseRunModel r)
        {
            // Anything but Success or Cancelled; the r33 test below is the same.
            return r.final_runStatus != ArchitectedInterfaces.RunStatus.Success && !r.final_runStatus.Equals(ArchitectedInterfaces.RunStatus.Cancelled);
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R6(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        private static bool Func_SigmaReportRunModel_r31_filter(PBITestCaseBaseRunModel r)
        {
            return r.final_runStatus == ArchitectedInterfaces.RunStatus.Success;
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R8(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        private static bool Func_SigmaReportRunModel_r32_filter(PBITestCaseBaseRunModel r)
        {
            return r.final_runStatus == ArchitectedInterfaces.RunStatus.Success;
        }
        private static bool Func_SigmaTestCaseRunModel_r33_filter(PBITestCaseBaseRunModel r)
        {
            return r.final_runStatus != ArchitectedInterfaces.RunStatus.Success && !r.final_runStatus.Equals(ArchitectedInterfaces.RunStatus.Cancelled);
        }
        /// <summary>
        /// Resets one run model to QUEUED, as Func_SetFinalRunStatus does.
        /// </summary>
        private static void Func_SetFinalRunStatus_R2(PBITestCaseBaseRunModel p)
        {
            p.final_runStatus = ArchitectedInterfaces.RunStatus.QUEUED;
        }
        private static IEnumerable<PBITestCaseBaseRunModel> Func_Children_R21(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }
        /// <summary>
        /// Clears the test plan's unsaved flag. The change notification is raised for
        /// RunModelCollection, not for TestPlan.
        /// </summary>
        private void Func_ClearUnsavedData()
        {
            TestPlan.Has_UnsavedData = false;

            OnPropertyChanged(() => RunModelCollection);
        }
        /// <summary>
        /// Same as Func_ClearUnsavedData.
        /// </summary>
        private void Func_ClearUnsavedData_R2()
        {
            TestPlan.Has_UnsavedData = false;

            OnPropertyChanged(() => RunModelCollection);
        }
        private static IEnumerable<PBITestCaseBase> Func_Children_R19(PBITestCaseBase p)
        {
            return p.Children;
        }
        /// <summary>
        /// Same test as r4: a selected node of type Report or Task.
        /// </summary>
        private static bool Func_SigmaTestCaseBase_r34_filter(PBITestCaseBase d)
        {
            return (d.ModelType.Equals(BIModelType.Report)
                    || d.ModelType.Equals(BIModelType.Task))
                    && d.IsSelected;
        }
        /// <summary>
        /// Key selector giving the integer TestCaseId of a test case.
        /// </summary>
        private static int Func_Test_CaseId_R2(PBITestCaseBase p)
        {
            return p.TestCaseId;
        }
        /// <summary>
        /// Loads the test cases for the current BIModel and TestPlan through DBHelper each time it
        /// is called.
        /// </summary>
        private PBITestCaseBaseCollection Func_reportTestCases()
        {
            return DBHelper.LoadTestCases(BIModel, TestPlan);
        }
        private static void Func_IsSelected_R6(PBITestCaseBase p)
        {
            p.IsSelected = true;
        }
        /// <summary>
        /// Points a test case at this view model's current Settings value; it needs instance state,
        /// so it is not static.
        /// </summary>
        private void Func_p_To_settings(PBITestCaseBase p)
        {
            p.Settings = Settings;
        }
    }
}
