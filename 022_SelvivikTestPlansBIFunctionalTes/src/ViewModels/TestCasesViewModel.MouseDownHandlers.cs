/*
 * Handles two mouse-down commands of the test-case step. One moves the step forward to "Run" or
 * back to "Start". The other builds test cases from the selected views, benchmarks them, saves,
 * and moves on to "Add Views". Both handlers turn on the shared busy indicator and raise a
 * busy-cursor event carrying the test plan before working, and turn both off again in a finally.
 * Navigation works by setting parameters and NavigateToName on CurrentStep and publishing the step
 * through the application event aggregator. TestCaseCollection is the state the two share: the
 * second handler fills it and the first hands it to "Run".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Entities;
using System.ComponentModel.Composition;
using Selvivik.Common.Command;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Common.Events;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model.Functional;
using System.Data;
using System.Runtime.CompilerServices;
using Selvivik.Common.Behaviors;
namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    public partial class TestCasesViewModel : SelvivikViewModelBase, IViewModel
    {

        #region Event Handlers

        /// <summary>
        /// The item is compared with the strings "Next" and "Back"; any other value only switches
        /// the busy state on and off. Being async void, the handler catches its own exceptions so
        /// none escape to the caller.
        /// </summary>
        private async void Next_PreviewMouseDown(object item,CommonEventArgs e)
        {
            // Refuses to start while another operation holds the busy indicator, except on a
            // server instance. This check sits outside the try, so returning here leaves the other
            // operation's busy state untouched.
            if (this.BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock()
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }

            try
            {
                // From here every exit, including the early returns below, passes through the
                // finally that clears the busy indicator and cursor.
                this.BusyModel.SetBusyIndicator(true, "Navigating ...");
                CommonEventArgs args = new CommonEventArgs();
                args.Data = this.TestPlan;
                args.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, args);

                if (true)
                {
                    if (item.Equals("Next"))
                    {
                        // With no test cases there is nothing to run, so it stops. The alert is
                        // dispatched through ApplicationDispatcher and shown only when not running
                        // as server.
                        if (TestCaseCollection.Count == 0)
                        {
                            if (!GlobalSharedData.Instance.IsServer)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters()
                                        {
                                            Content = new TextBlock()
                                            {
                                                MaxWidth = 350,
                                                TextWrapping = TextWrapping.Wrap,
                                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                                            },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                    });
                            }
                            return;
                        }

                        // Counts cases whose IsSuccess has no value. Navigation goes on only if at
                        // least one such case exists. For example, three cases with IsSuccess
                        // true, false, true give a count of 0 and raise the alert. If one of them
                        // is null, the count is 1 and the step proceeds.
                        if (TestCaseCollection.Where(x => !x.IsSuccess.HasValue).Count() == 0)
                        {
                            if (!GlobalSharedData.Instance.IsServer)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock()
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                }));
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                                this.BusyModel.SetBusyIndicator(false);
                                CommonEventArgs targs = new CommonEventArgs();
                                targs.Data = this.TestPlan;
                                targs.IsBusy = false;
                                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, targs);
                                return;
                            }
                            return;
                        }


                        // IsBack false marks a forward move and NavigateToName picks the target
                        // step. The collection is attached so the "Run" step receives the cases.
                        // These values must be set before Publish, because receivers read them
                        // from the published step.
                        this.CurrentStep.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.IsBack, false);
                        this.CurrentStep.NavigateToName = "Run";
                        this.CurrentStep.Parameters.SetParameterValue(ConstantNames.FT_TestCases, TestCaseCollection);
                        EventAggManager.Publish(this.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                        await Task.Run(async () =>
                        {

                        });
                    }
                    else
                    {
                        if (item.Equals("Back"))
                        {
                            // Back marks IsBack true and targets "Start"; unlike Next, it attaches
                            // no test cases.
                            this.CurrentStep.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.IsBack, true);
                            this.CurrentStep.NavigateToName = "Start";
                            EventAggManager.Publish(this.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, with no alert, and the finally still resets the busy
                // state.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
                CommonEventArgs args = new CommonEventArgs();
                args.Data = this.TestPlan;
                args.IsBusy = false;
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, args);
            }
        }
        /// <summary>
        /// Turns the selected views into test cases, benchmarks them, saves the result and
        /// navigates to "Add Views". Each stage has its own error handling, so a failing model or
        /// benchmark does not stop the later steps.
        /// </summary>
        private async void GetViewModels_PreviewMouseDown(object sender, CommonEventArgs e)
        {
            try
            {
                // Only the ticked views count.
                var benchmarkedModels = this.TableauViewsCollection.Where(x => x.IsSelected).ToList();
                // With nothing selected it alerts, logs and returns before the busy indicator is
                // switched on.
                if (benchmarkedModels.Count == 0)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV364").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV364").ToString());
                    return;
                }

                this.BusyModel.SetBusyIndicator(true, "Loading ...");
                CommonEventArgs args =new CommonEventArgs();
                args.Data = this.TestPlan;
                args.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, args);

                // The list starts with the parent of the first selected view, followed by the
                // selected views, so the parent's cases are created first. For example, views A
                // and B of workbook W give [W, A, B]. Only the first selected view's parent is
                // added.
                List<BIModel> selectedDocmodel = new List<BIModel>();
                selectedDocmodel.Add(benchmarkedModels[0].Parent);
                selectedDocmodel.AddRange(benchmarkedModels);

                foreach (BIModel model in selectedDocmodel)
                {
                    try
                    {
                        // If a workbook is loaded in Settings and this workbook model's Paths
                        // differ from its Path, the whole handler stops. It clears busy and skips
                        // benchmarking, saving and navigation, and any cases already added stay in
                        // TestCaseCollection. No check happens when Settings.Workbook is null.
                        if (model.ModelType == BIModelType.TableauWorkbook && Settings.Workbook != null && Settings.Workbook.Path != model.Paths)
                        {
                            this.BusyModel.SetBusyIndicator(false);
                            EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs() { Data = this.TestPlan, IsBusy = false });
                            return;
                        }
                        // Does the same check for a view, comparing the loaded workbook's Path
                        // against the view's parent's Paths.
                        if (model.ModelType == BIModelType.TableauView && Settings.Workbook != null && Settings.Workbook.Path != model.Parent.Paths)
                        {
                            this.BusyModel.SetBusyIndicator(false);
                            EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs() { Data = this.TestPlan, IsBusy = false });

                            return;
                        }

                        // Creates the model's cases and reorders them by FunctionalPagePosition in
                        // ascending order into a new collection.
                        FunctionalTestCaseModelCollection modelCollection = await CreateTestCases(model);
                        modelCollection = new FunctionalTestCaseModelCollection(modelCollection.OrderBy(x => x.FunctionalPagePosition).ToList());
                        if (modelCollection != null && modelCollection.Count > 0)
                        {
                            // If any case is a chart selector, the first non-selector case in
                            // position order is moved to the front and the others shift down one
                            // place. For example, [selector(1), page(2), page(3)] becomes
                            // [page(2), selector(1), page(3)].
                            FunctionalTestCaseModel fmodel = modelCollection.Where(x => x.IsChartSelector == true).FirstOrDefault();
                            if (fmodel != null)
                            {
                                int startIndex = modelCollection.IndexOf(modelCollection.Where(x => x.IsChartSelector == false).FirstOrDefault());
                                if (startIndex >= 0)
                                    modelCollection.Move(startIndex, 0);
                            }

                        }
                        // Adds this model's cases to the shared collection and raises the change
                        // notification right away, so the view updates model by model.
                        TestCaseCollection.Add(modelCollection);
                        OnPropertyChanged(() => TestCaseCollection);
                    }
                    catch (Exception)
                    {

                    }
                }

                // The busy indicator and cursor are switched on again before the cases are stored
                // and benchmarked.
                this.BusyModel.SetBusyIndicator(true, "Loading ...");
                CommonEventArgs targs = new CommonEventArgs();
                targs.Data = this.TestPlan;
                targs.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, targs);

                try
                {
                    // The collection is stored on the step before benchmarking, whether or not it
                    // holds anything.
                    this.CurrentStep.Parameters.SetParameterValue(ConstantNames.FT_TestCases, TestCaseCollection);
                    if (this.TestCaseCollection != null && this.TestCaseCollection.Count > 0)
                    {
                        Logger4Net.Write(LogLevel.Debug, string.Format("Added : {0} pages.", TestCaseCollection.Count));
                        // PerformBenchmark receives a list copy of the collection. The busy state
                        // is set again after it returns, before the plan is marked as having
                        // unsaved data.
                        await PerformBenchmark(TestCaseCollection.ToList());

                        this.BusyModel.SetBusyIndicator(true, "Loading ...");
                        CommonEventArgs benchArgs = new CommonEventArgs();
                        benchArgs.Data = this.TestPlan;
                        benchArgs.IsBusy = true;
                        EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, benchArgs);

                        // The plan is marked as having unsaved data; the task after SaveAll resets
                        // this flag.
                        this.TestPlan.Has_UnsavedData = true;
                        Logger4Net.Write(LogLevel.Debug, string.Format("Benchmarked : {0} pages.", TestCaseCollection.Count));
                    }
                    else
                    {
                        // With no cases created, the user is alerted and the message is logged at
                        // Debug level. The flow still continues to SaveAll and navigation below.
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());

                    }
                }
                catch (System.OperationCanceledException oe)
                {
                    // A cancellation during benchmarking is logged as a warning naming the plan,
                    // followed by the exception itself.
                    Logger4Net.Write(LogLevel.Warn, string.Format("{0} Test Plan Execution Aborted", this.TestPlan.Name));
                    Logger4Net.WriteException(oe);
                }
                catch (Exception exe)
                {
                    Logger4Net.WriteException(exe);
                }

                finally
                {
                    // added to fix FT-18
                    OnPropertyChanged(() => TestCaseCollection);

                    // Busy is cleared here, so SaveAll and the navigation below run with the
                    // indicator and cursor off.
                    this.BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs() { Data = this.TestPlan, IsBusy = false });
                }

                // The test cases and their benchmarks are stored, then a thread-pool thread
                // resets the unsaved flag set above and sends the step to "Add Views", which reads
                // them again. This also runs after a cancellation or error in benchmarking, but
                // not after the early returns above.
                await SaveAll();
                await Task.Run(async () =>
                {
                    this.TestPlan.Has_UnsavedData = false;
                    this.CurrentStep.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.IsBack, false);
                    this.CurrentStep.NavigateToName = "Add Views";
                    EventAggManager.Publish(this.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                });
            }
            catch (Exception ex)
            {
                // Errors from SaveAll or the navigation task end up here and are logged.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // This outer finally also runs after the early returns inside the loop, so the
                // busy state is always left off.
                this.BusyModel.SetBusyIndicator(false);
                CommonEventArgs args = new CommonEventArgs();
                args.Data = this.TestPlan;
                args.IsBusy = false;
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, args);
            }
        }

        #endregion
    }
}
