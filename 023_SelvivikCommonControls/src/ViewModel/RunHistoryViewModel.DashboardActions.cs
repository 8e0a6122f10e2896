/*
 * Command handlers for dashboard rows in the run history view. They open benchmark or result files
 * with the shell, show prompt values in modal windows, and compare a run's prompts with its
 * benchmark. Benchmark-side handlers take a DashboardModel and result-side ones take a
 * DashboardsRunModel; anything else is ignored. Most handlers raise the busy indicator through the
 * application dispatcher, do their work and then clear it in a finally block. Exceptions are
 * logged through Logger4Net and not rethrown. A missing file or an empty prompt list produces an
 * alert whose text is looked up by code in the shared error message collection.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.Views;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls.Model;
using Selvivik.Data;

using System.ComponentModel.Design;
using Selvivik.Common.Logging;
using Selvivik.Common;

using System.Web;
using System.Timers;
using System.Web.Services.Description;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using Telerik.Windows.Controls;
#endregion NameSpaces

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Methods


        #region Executable methods



        /// <summary>
        /// To load and show the benchmark report of a dashboard.
        /// </summary>
        /// <param name="item"></param>
        private void DashboardViewBenchmarkAction(object item)
        {
            // The outer try/finally dispatches the indicator clear on every path, including when
            // item is null or of another type. In that case no indicator was raised, so the clear
            // does nothing visible.
            try
            {
                try
                {
                    // A null or non-DashboardModel item skips the whole block with no alert or log
                    // entry.
                    if (item != null && item is DashboardModel)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(true, "Loading ..."));

                        DashboardModel dashModel = (DashboardModel)item;

                        // Both conditions must hold before the file opens. BenchmarkResult is
                        // trimmed and compared case-sensitively, so " View " opens the file while
                        // "view" shows the alert. Process.Start passes the location to the shell,
                        // which opens it with the associated application.
                        if(dashModel.CheckBenchmarkLocation() && dashModel.BenchmarkResult.Trim() == "View")
                            Process.Start(dashModel.BenchmarkLocation);
                        else
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                // The alert is built inside the dispatched delegate because it
                                // creates WPF elements. The same message code is looked up twice:
                                // once for the dialog text and once for the debug log entry.
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV037").ToString() },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV037").ToString());
                            });
                    }
                }
                catch (Exception ex)
                {
                    // Failures from Process.Start, such as a path with no associated application,
                    // are only logged here. The user sees no alert.
                    Logger4Net.WriteException(ex);
                }
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
            }
        }


        /// <summary>
        /// Show the differences of the rerun results and the benchmark results.
        /// </summary>
        /// <param name="item"></param>
        private async void DashboardViewDifferencesAction(object item)
        {
            try
            {
                if (item != null)
                {
                    // For any non-null item, the indicator is set and cleared back to back with no
                    // work between. The two dispatched updates are the method's only visible
                    // effect.
                    ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(true, "Loading ..."));

                    ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns a pair of success flag and message text. The benchmark location is checked
        /// before the result file, so when both are missing the 0xBIV204 message is returned. When
        /// both checks pass, the result is (true, "").
        /// </summary>
        private KeyValuePair<bool, string> CheckPDFFiles(DashboardsRunModel runResult)
        {
            KeyValuePair<bool, string> output = new KeyValuePair<bool, string>();

            if (!runResult.Model.CheckBenchmarkLocation())
            {
                output = new KeyValuePair<bool, string>(false,
                    GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV204").ToString());
            }
            else if (!runResult.CheckResultFileLocation())
                output = new KeyValuePair<bool, string>(false,
                    GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV203").ToString());
            else
                output = new KeyValuePair<bool, string>(true, "");

            return output;
        }

        /// <summary>
        /// To load and show the Results report of a rerun.
        /// </summary>
        /// <param name="item"></param>
        private void DashboardViewResultAction(object item)
        {
            try
            {
                try
                {
                    // Unlike the benchmark handler, the indicator is raised before the type check,
                    // so even an unrelated item briefly shows "Loading ...".
                    ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(true, "Loading ..."));
                    if (item is DashboardsRunModel)
                    {
                        DashboardsRunModel dashModel = (DashboardsRunModel)item;
                        // The check runs on the run model, and the path handed to the shell is its
                        // SourceFile.
                        if (dashModel.CheckResultFileLocation())
                            Process.Start(dashModel.SourceFile);
                        else
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV038").ToString() },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Debug,
                                     GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV038").ToString());
                            });
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the location check or the shell launch end up here. The finally
                    // below still clears the indicator.
                    Logger4Net.WriteException(ex);
                }
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));

            }
        }



        /// <summary>
        /// Show the prompt values of a dashboard
        /// </summary>
        /// <param name="param"></param>
        private void DashboardViewPromptsBenchmarkData(object param)
        {
            try
            {
                // ViewPromptsData raises and clears the indicator itself. One click therefore
                // dispatches the indicator on twice and off twice, and the final clear comes from
                // this method's finally.
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(true, "Loading ..."));
                if (param != null && param is DashboardModel)
                {
                    DashboardModel dashboard = (DashboardModel)param;
                    ViewPromptsData(dashboard);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
            }
        }

        private void DashboardViewPromptsResultData(object param)
        {
            try
            {
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(true, "Loading ..."));
                if (param != null && param is DashboardsRunModel)
                {
                    // The window is created before the count check, so it is simply dropped when
                    // there are no prompts to show.
                    RadWindow win = new RadWindow();
                    DashboardsRunModel dashboard = param as DashboardsRunModel;

                    int total = 0;
                    if (dashboard.Prompt_RS_ModelCollection != null)
                    {
                        total = dashboard.Prompt_RS_ModelCollection.Count();
                    }
                    // A null collection leaves total at 0, so a null list and an empty list both
                    // produce the same 0xBIV358 alert.
                    if (total <= 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV358").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        }));

                        // Returning inside the try still runs the finally, so the indicator is
                        // cleared after the alert.
                        return;
                    }

                    // The viewer gets its own view model, which is given the run's result-side
                    // prompt collection (Prompt_RS) for display.
                    PromptsViewerViewModel viewModel = new PromptsViewerViewModel();
                    viewModel.Prompt_Model_Collection = dashboard.Prompt_RS_ModelCollection;

                    PromptsViewer promptsViewer = new PromptsViewer();
                    promptsViewer.DataContext = viewModel;

                    win.Content = promptsViewer;
                    win.Height = 600;
                    win.Width = 670;
                    win.ResizeMode = ResizeMode.CanResizeWithGrip;
                    win.Header = "Dashboard Prompts";
                    win.Owner = Application.Current.MainWindow;
                    win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // ShowDialog is modal and returns only after the user closes the prompts
                    // window.
                    win.ShowDialog();

                    win.Closed += delegate (object s, WindowClosedEventArgs e)
                    {
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
            }
        }

        /// <summary>
        /// Builds and shows a modal 800x600 window hosting DataDifferencesView_Prompts, whose two
        /// sides are captioned "Only in Benchmark" and "Only in Result". The comparison result, the
        /// colorCode flag and its ComparedRows are passed to SetDataBindings. The method does not
        /// touch the busy indicator; its caller handles that. Any exception is logged and the
        /// window is not shown.
        /// </summary>
        static void DashboardShowDifferencesData(CompareResults result, bool colorCode = false)
        {
            try
            {
                RadWindow relatedRowsWindow = new RadWindow();
                relatedRowsWindow.Header = "Prompt Differences";
                relatedRowsWindow.Height = 600;
                relatedRowsWindow.Width = 800;
                relatedRowsWindow.Owner = Application.Current.MainWindow;
                relatedRowsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                relatedRowsWindow.ResizeMode = ResizeMode.CanResize;
                DataDifferencesView_Prompts dataDifferenceView = new DataDifferencesView_Prompts("Only in Benchmark", "Only in Result");
                dataDifferenceView.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                dataDifferenceView.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                dataDifferenceView.SetDataBindings(result, colorCode, result.ComparedRows);
                relatedRowsWindow.Content = dataDifferenceView;
                relatedRowsWindow.ShowDialog();

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// To show the difference in the prompts provided for an dashboard when it run
        /// </summary>
        /// <param name="item"></param>
        private void DashboardViewPromptsDifferenceAction(object item)
        {
            try
            {
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(true, "Loading ..."));
                if (item is DashboardsRunModel)
                {
                    System.Action action = null;
                    DashboardsRunModel runModel = (DashboardsRunModel)item;
                    // The comparison is computed only when there is no result yet or its
                    // differences table is null. On later clicks, a result that already has a
                    // differences table is reused without running ComparePrompts_Run again.
                    if (runModel.Prompt_CompareResults == null || (runModel.Prompt_CompareResults != null && runModel.Prompt_CompareResults.dtDifferences == null))
                    {
                        runModel.ComparePrompts_Run();
                    }

                    // This check is repeated after the comparison because ComparePrompts_Run may
                    // still leave no differences table. In that case nothing is shown and no alert
                    // is raised.
                    if (runModel.Prompt_CompareResults != null && runModel.Prompt_CompareResults.dtDifferences != null)
                    {
                        action = delegate
                        {
                            DashboardShowDifferencesData(runModel.Prompt_CompareResults, true);
                        };

                        // The window is opened through the dispatcher because it creates UI
                        // elements. The local function only forwards to the captured action, which
                        // reads runModel's cached results when it runs.
                        ApplicationDispatcher.Instance.Dispatch(InvokeAction);
                        void InvokeAction() => action();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // This clear is dispatched whether or not a differences window was requested,
                // including for items that are not a DashboardsRunModel.
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
            }
        }

        /// <summary>
        /// For showing the prompt values of benchmark
        /// </summary>
        /// <param name="param"></param>
        private void ViewPromptsData(object param)
        {

            try
            {
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(true, "Loading ..."));

                // The param is cast with as. Callers in this file pass a DashboardModel already
                // confirmed by DashboardViewPromptsBenchmarkData.
                if (param != null)
                {
                    RadWindow win = new RadWindow();

                    DashboardModel dashboard = param as DashboardModel;

                    int total = 0;
                    // This uses the benchmark-side collection (Prompt_BM), while the result-side
                    // handler uses Prompt_RS. The window setup is otherwise identical.
                    if (dashboard.Prompt_BM_ModelCollection != null)
                    {
                        total = dashboard.Prompt_BM_ModelCollection.Count();
                    }
                    // Zero or missing benchmark prompts show the 0xBIV358 alert, the same message
                    // the result-side handler uses.
                    if (total <= 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV358").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        }));
                        return;
                    }
                    PromptsViewerViewModel viewModel = new PromptsViewerViewModel();
                    viewModel.Prompt_Model_Collection = dashboard.Prompt_BM_ModelCollection;

                    PromptsViewer promptsViewer = new PromptsViewer();
                    promptsViewer.DataContext = viewModel;

                    win.Content = promptsViewer;
                    win.Height = 600;
                    win.Width = 670;
                    win.ResizeMode = ResizeMode.CanResizeWithGrip;
                    win.Header = "Dashboard Prompts";
                    win.Owner = Application.Current.MainWindow;
                    win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // While this modal window is open, the call stack of
                    // DashboardViewPromptsBenchmarkData waits here. Both finally blocks run only
                    // after the window closes.
                    win.ShowDialog();
                    win.Closed += delegate (object s, WindowClosedEventArgs e)
                    {
                    };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Clears the indicator raised at the start of this method. When called from
                // DashboardViewPromptsBenchmarkData, the caller's finally clears it once more.
                ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
            }
        }
        #endregion Executable methods


        #endregion Methods
    }
}
