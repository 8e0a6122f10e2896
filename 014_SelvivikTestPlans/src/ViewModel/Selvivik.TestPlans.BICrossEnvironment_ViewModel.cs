/*
 * Handles user actions on the cross-environment run screen. RunClick checks the session on
 * BIConnectionOne, lets the user pick items in a Tableau search dialog, and builds run models for
 * each pick on a worker thread. It then appends them to PreRunCollection and can benchmark them.
 * Edit_Description opens a TextViewer for a description or a disposition, passing an Id and an
 * Is_Description flag. CommonControl_EditCommentEvent expects those same two values back, writes
 * the trimmed text to the matching item and saves it through DBHelper.
 * CommonControl_ProcessTaskRequestedEvent reacts to a dragged BIModel. All of them share TestPlan,
 * BIConnectionOne, PreRunCollection, RunCollection, Settings and the busy indicator.
 */
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.ArchitectedInterfaces;
using Telerik.Windows.Controls;
using Selvivik.Common.Behaviors;
using System.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls.TreeView;
using Selvivik.Common;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;
using System.ComponentModel;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Lib;
using Selvivik.Common.Events;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;
using Telerik.Windows.Data;
using BusinessObjects.DSWS.Session;
using static Selvivik.TestPlans.Data.DBHelper;
using Telerik.Windows;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Being async void, this method cannot pass errors to its caller. Every failure is caught
        /// and logged here, and the finally block clears the busy indicator on every path.
        /// </summary>
        private async void RunClick()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");

                // When the session check fails, nothing else runs and no alert is raised here;
                // control goes straight to the finally block, which clears the busy indicator.
                if (await CheckSession(BIConnectionOne))
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    RadWindow window = new RadWindow();
                    window.Header = "Tableau Search";
                    window.Height = 500;
                    window.Width = 750;
                    window.Owner = Application.Current.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.ResizeMode = ResizeMode.NoResize;
                    window.VerticalAlignment = VerticalAlignment.Top;
                    TableauSearch search = new TableauSearch(TPType.Catalog, BIConnectionOne, "PDF");
                    window.Content = search;

                    // ShowDialog blocks until the search window closes, so Selected_List holds the
                    // user's final choice when it is read below.
                    window.ShowDialog();
                    Is_BusyModel.SetBusyIndicator(true, "Loading...");
                    EnvRunModelCollection collection = new EnvRunModelCollection();
                    // An empty selection skips all benchmarking and shows the UTC00009 alert
                    // instead.
                    if (search.Selected_List.Count() > 0)
                    {
                        foreach (var item in search.Selected_List)
                        {
                            // Each selected item is processed on the thread pool, but the await
                            // inside the loop runs the items one after another, in selection
                            // order.
                            EnvRunModelCollection envRunModels = await Task.Run(() =>
                            {
                                if (item != null)
                                {
                                    // The current PreRunCollection is passed in along with the
                                    // plan, connection, settings and variable values, so the
                                    // result is built with the runs already listed in view.
                                    return EnvironmentBenchmark.GetSelectedItemsBenchmark(TestPlan, BIConnectionOne, item, EnvRunType.CrossEnv, false, Settings, Envarvalues, Extnvarvalues,0,null,new List<Selvivik.TestPlans.Event.DataValidationTypeCommonEventArgs>(), PreRunCollection);
                                };
                                // A null item yields null, and that null is still handed to
                                // collection.Add below.
                                return null;
                            });
                            collection.Add(envRunModels);
                        }
                        // When the combined collection is empty, nothing is added and error
                        // 0xBIV027 is both shown and logged.
                        if (collection != null && collection.Count > 0)
                        {
                            Logger4Net.Write(LogLevel.Info, string.Format("Found : {0} pages.", collection.Count));
                            // The new pages go into PreRunCollection and the view is notified
                            // before any benchmarking starts.
                            PreRunCollection.Add(collection);
                            OnPropertyChanged(() => PreRunCollection);
                            Logger4Net.Write(LogLevel.Info, string.Format("Added : {0} pages.", collection.Count));
                            // BenchmarkRunCollection runs only when AutoBenchmarkOrVerify is set.
                            // BenchmarkInProcessor runs in either case, on a worker thread.
                            if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                            {
                                await BenchmarkRunCollection(collection);
                            }
                            // Marks the plan as having unsaved changes once new runs were added.
                            TestPlan.Has_UnsavedData = true;
                            Logger4Net.Write(LogLevel.Info, string.Format("Benchmarked : {0} pages.", collection.Count));
                            await Task.Run(() =>
                            {
                                BenchmarkInProcessor(collection);
                            });
                            Logger4Net.Write(LogLevel.Info, string.Format("Benchmarked : {0} pages.", collection.Count));
                        }
                        else
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
                        }
                    }
                    else
                    {
                        // Goes through ApplicationDispatcher so the alert is raised from the
                        // dispatcher rather than directly from this continuation.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap,  Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(Resource.UTC00009) },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the user sees no message. The busy indicator is still
                // cleared below.
                Logger4Net.WriteException(ex);
            } 
            finally
            {
                // Always turn off busy even in case of exceptions
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.Write(LogLevel.Info, "ApplicationDispatcher.Instance.Dispatch() Is_Busy");
                    Is_BusyModel.SetBusyIndicator();
                    Logger4Net.Write(LogLevel.Info, "ApplicationDispatcher.Instance.Dispatch() *** DONE *** Is_Busy");
                });
            }
        }

        /// <summary>
        /// An EnvironmentObject parameter means a description edit. Any other parameter is cast to
        /// EnvRunModel for a disposition edit. A parameter of neither type becomes null, and the
        /// resulting exception is caught and logged.
        /// </summary>
        private async void Edit_Description(object param)
        {
            try
            {
                if (param is EnvironmentObject)
                {
                    EnvironmentObject env_object = param as EnvironmentObject;
                    // Clears IsDirty on every RunCollection item before the editor opens.
                    Action dispatchAction = () =>
                    {
                        Dispatcher.CurrentDispatcher.Invoke(() =>
                        {
                            RunCollection.ToList().ForEach(c => c.IsDirty = false);
                        });
                    };
                    await Task.Run(dispatchAction);
                    // An object without a positive TestCaseId gets no editor, since that id is how
                    // the edit is matched back later.
                    if(env_object.TestCaseId > 0)
                    {
                        ScrollViewer viewer = new ScrollViewer();
                        RadWindow window_1 = new RadWindow();
                        window_1.Header = "Edit Description";
                        window_1.Owner = Application.Current.MainWindow;
                        window_1.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window_1.ResizeMode = ResizeMode.CanResizeWithGrip;
                        // Is_Description true together with the TestCaseId tells
                        // CommonControl_EditCommentEvent to look in PreRunCollection by
                        // TestCaseId.
                        TextViewer reader_1 = new TextViewer() { DataText = env_object.Description.ToString(), Is_Description = true, Id = env_object.TestCaseId,Plan = TestPlan };
                        viewer.Content = reader_1;
                        window_1.Content = reader_1;
                        window_1.ShowDialog();
                    }
                }
                else
                {
                    EnvRunModel env_data = param as EnvRunModel;
                    Action dispatchAction = () =>
                    {
                        Dispatcher.CurrentDispatcher.Invoke(() =>
                        {
                            RunCollection.ToList().ForEach(c => c.IsDirty = false);
                        });
                    };
                    await Task.Run(dispatchAction);
                    // Id is preferred and tc_run_id is the fallback. For example, Id 0 and
                    // tc_run_id 57 open the editor with Id 57. When both are zero or negative, no
                    // window opens.
                    if (env_data.Id > 0)
                    {
                        ScrollViewer viewer = new ScrollViewer();
                        RadWindow window_1 = new RadWindow();
                        window_1.Header = "Edit Disposition";
                        window_1.Owner = Application.Current.MainWindow;
                        window_1.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window_1.ResizeMode = ResizeMode.CanResizeWithGrip;
                        // Is_Description false sends the edited text to RunCollection in
                        // CommonControl_EditCommentEvent.
                        TextViewer reader_1 = new TextViewer() { DataText = env_data.Disposition.ToString(), Is_Description = false, Id = env_data.Id, Plan = TestPlan };
                        viewer.Content = reader_1;
                        window_1.Content = reader_1;
                        window_1.ShowDialog();
                    }
                    else if (env_data.tc_run_id > 0)
                    {
                        ScrollViewer viewer = new ScrollViewer();
                        RadWindow window_1 = new RadWindow();
                        window_1.Header = "Edit Disposition";
                        window_1.Owner = Application.Current.MainWindow;
                        window_1.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window_1.ResizeMode = ResizeMode.CanResizeWithGrip;
                        TextViewer reader_1 = new TextViewer() { DataText = env_data.Disposition.ToString(), Is_Description = false, Id = env_data.tc_run_id, Plan = TestPlan };
                        viewer.Content = reader_1;
                        window_1.Content = reader_1;
                        window_1.ShowDialog();
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        
        /// <summary>
        /// Applies text returned from the editor to the matching item and persists it.
        /// </summary>
        private async void CommonControl_EditCommentEvent(CommonEventArgs e)
        {
            try
            {
                TestPlan plan = (TestPlan)e.Plan;
                // The event is applied only when the plan id matches, a tab exists for
                // CurrentEnvironment, and that tab's plan name matches. Events meant for other
                // open plans are ignored.
                var tab = TreeModelData.Instance.TabsData.Where(r => r.Env_Name == CurrentEnvironment).FirstOrDefault();
                if (plan.Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name)
                {
                    int model_id = e.Id;

                    // A null Tag carries no text, so nothing is changed.
                    if(e.Tag != null)
                    {
                        if (e.Is_description)
                        {
                            // Description edits are matched by TestCaseId, flagged dirty, and
                            // saved with UpdateDashboard. When nothing matches, item is null and
                            // the exception is logged by the catch.
                            var item = PreRunCollection.Where(r => r.EnvObject.TestCaseId == model_id).FirstOrDefault();
                            item.EnvObject.Description = e.Tag.ToString().Trim();
                            item.IsDirty = true;
                            DBHelper.UpdateDashboard(TestPlan, BIConnectionOne, item, false);
                            OnPropertyChanged(() => PreRunCollection);
                        }
                        else
                        {
                            // Looks up Id first and then tc_run_id, the same order
                            // Edit_Description used to pick the id it passed on.
                            var item = RunCollection.Where(r => r.Id == model_id).FirstOrDefault();
                            if (item == null)
                            {
                                item = RunCollection.Where(r => r.tc_run_id == model_id).FirstOrDefault();
                            }
                            item.Disposition = e.Tag.ToString().Trim();
                            // The trimmed disposition is saved through UpdateTestCaseRun before
                            // the view is notified.
                            DBHelper.UpdateTestCaseRun(item, BIConnectionOne,TestPlan , Settings);
                            OnPropertyChanged(() => RunCollection);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Only ProcessTaskRequestedEvent events are handled here. Any other event type just clears
        /// the busy indicator.
        /// </summary>
        private async void CommonControl_ProcessTaskRequestedEvent(CommonEventArgs e)
        {
            if (((EventArgType)e.TypeId) == EventArgType.ProcessTaskRequestedEvent)
            {
                if (!String.IsNullOrEmpty(e.Name))
                {
                    // The plan name comparison ignores case, so "Plan A" and "plan a" both match.
                    if (TestPlan.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (e.Data != null && e.Data is BIModel)
                        {
                            // The dragged model is processed only when the selected progress item
                            // has Id 2.
                            if (SelectedProgressItem.Id == 2)
                            {
                                BIModel model = (BIModel)e.Data;

                                // A BIModel whose Mapping differs from the connection's triggers
                                // an alert naming the environment. The method then returns without
                                // replacing Task_Canceller.
                                if (BIConnectionOne.Mapping != model.Mapping)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters()
                                        {
                                            Content = "Oops! This dashboard does not exist in the provided environment " +BIConnectionOne.Name + " !",
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                    });
                                    return;
                                }

                                // OnBIModelDragged runs on a worker thread and is awaited before
                                // the canceller is replaced.
                                await Task.Run(() => OnBIModelDragged(model));
                            }
                            // A fresh CancellationTokenSource is created for every matching
                            // BIModel event that passes the mapping check, whatever progress item
                            // is selected.
                            Task_Canceller = new CancellationTokenSource();
                        }
                    }
                }
            }
            else
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
