/*
 * Captures performance results for pages by driving a browser over each one, with the UI held busy
 * throughout. The page list is built by GetPerformaceModelCollection on a worker thread. Each page
 * is captured by CaptureTableau_Marks_Filters, and a successful capture is added to
 * PerformanceModel_Collection, read by ReadCaptureResponse and optionally verified. After the loop
 * the plan is saved through TestPlanService when the dirty flag is set, and the finally block
 * clears the busy state.
 */
namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model.Performance;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.Windows.Controls;

    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        public async void CapturePages(object param)
        {
            try
            {
                // The busy indicator and busy-cursor event are raised through the dispatcher so
                // they run on the UI thread; the finally block clears the same two signals.
                ApplicationDispatcher.Instance.Dispatch(() => {
                    if (Is_BusyModel != null)
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Loading performance details.");
                    }
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
                    {
                        Data = Test_Plan,
                        IsBusy = true
                    });
                });
                // Any other kind of param only switches the busy state on and off again.
                if (param is BIModel)
                {
                    bool isDirty = false;
                    var vm = await System.Threading.Tasks.Task.Run(async () => { return await System.Threading.Tasks.Task.Run(() => GetPerformaceModelCollection()); });
                    Logger4Net.Write(LogLevel.Info, string.Format("Found : {0} pages.", vm.Count));
                    foreach (var item in vm)
                    {
                        try
                        {
                            // The check ignores case, so "JavaScript" and "JAVASCRIPT" both pass.
                            if (!item.SelectedFormat.Equals("javascript", StringComparison.InvariantCultureIgnoreCase))
                            {
                                var message = string.Format("Capture is supported for JavaScript format.");
                                ApplicationDispatcher.Instance.Dispatch(() => Describable.ShowMessage(message));
                                Logger4Net.Write(LogLevel.Info, message);
                                // The return leaves the whole method, not just this page: later
                                // pages are not captured and the save after the loop is skipped,
                                // while the finally block still clears the busy state.
                                return;
                            }
                            await System.Threading.Tasks.Task.Run(() => Selvivik.Common.Behaviors.Capture.CaptureModel.Instance.InitializeBrowser());
                            var test_result = await CaptureTableau_Marks_Filters(item, false, true);
                            bool closeBrowser = false;
                            // When the setting does not parse as a boolean, TryParse leaves
                            // closeBrowser false and the page's browser stays open.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CloseBrowserAfterCapture"].ToString(), out closeBrowser);
                            if (closeBrowser)
                            {
                                if (item.BrowserControl != null)
                                {
                                    item.BrowserControl.Close();
                                }
                            }
                            // isDirty is overwritten for each page, so the save after the loop
                            // follows the last page to reach here; e.g. results true then false
                            // leave it false.
                            isDirty = test_result.Item1;
                            // Item1 marks a successful capture, and Item2 is the response passed
                            // on to ReadCaptureResponse.
                            if (test_result.Item1)
                            {
                                PerformanceModel_Collection.Add(vm);
                                ReadCaptureResponse(item, false, true, test_result.Item2, true);
                                OnPropertyChanged(() => PerformanceModel_Collection);
                                Logger4Net.Write(LogLevel.Info, string.Format("Added : {0} pages.", vm.Count));
                                // Verification runs only when AutoBenchmarkOrVerify is on, and it
                                // covers every page in vm, not just this one.
                                if (TreeModelData.Instance.AutoBenchmarkOrVerify == true)
                                {
                                    await Verify(vm.ToList(), true);
                                }
                                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan_Details);
                                Logger4Net.Write(LogLevel.Info, string.Format("Benchmarked : {0} pages.", vm.Count));
                            }
                            if (_window != null)
                            {
                                _window.PreviewClosed += Window_PreviewClosed;
                            }
                            // With the setting on, the browser is also disposed and cleared from
                            // the page so it is not used again.
                            if (closeBrowser)
                            {
                                if (item.BrowserControl != null)
                                {
                                    item.BrowserControl.Close();
                                    item.BrowserControl.Dispose();
                                    item.BrowserControl = null;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing page is logged and the loop moves on to the next page.
                            Logger4Net.WriteException(ex);
                        }
                    }
                    if (isDirty)
                    {
                        TestPlan_Details.Has_UnsavedData = true;
                        await System.Threading.Tasks.Task.Run(() => TestPlanService.Instance.SaveTestPlanDetails(TestPlan_Details));
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside a single page, such as building the page list, are logged and
                // shown to the user.
                Logger4Net.WriteException(ex);
                ApplicationDispatcher.Instance.Dispatch(() => Describable.ShowMessage(ex.Message));
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
                {
                    Data = Test_Plan,
                    IsBusy = false
                });
            }
        }
    }
}
