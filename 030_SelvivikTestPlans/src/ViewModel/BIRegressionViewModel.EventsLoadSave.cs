/*
 * Handles the event-driven side of a BI regression test plan editor: it reacts to drag-and-drop
 * and initialization events, validates a plan and checks for duplicate names before saving,
 * reloads the selected BI model and its settings, and builds chart collections from run
 * statistics. A dropped BIModel is accepted only on the dashboard settings step and only if its
 * Mapping equals the current one. An accepted drop triggers LoadData, which reselects the model
 * from BICollection, reloads settings and marks the plan dirty. SaveAction relies on Validate to
 * fill _message. LoadDashboardDetails and LoadUserStats both read StatistcsRunModelCollection to
 * produce a per-report timeline and per-page averages.
 */
using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        #region Methods
        /// <summary>
        /// Drag-drop events are matched to this view model by plan name, so only the editor whose
        /// TestPlan.Name equals the event's Name reacts. Any other event type only clears the busy
        /// indicator.
        /// </summary>
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            if (e.TypeId == EventArgType.DragDrop)
            {
                if (string.IsNullOrEmpty(e.Name))
                {
                    return;
                }

                // The comparison ignores case, so "Plan A" and "plan a" both match.
                if (!TestPlan.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                if (e.Data != null)
                {
                    if (e.Data is BIModel)
                    {
                        // A drop on the basic settings step is ignored. A drop on a step that is
                        // neither basic nor dashboard settings also falls through without any
                        // action.
                        if (SelectedProgressItem.Id == (int)BIRunTypes.BasicSettings)
                        {
                            return;
                        }
                        else if (SelectedProgressItem.Id == (int)BIRunTypes.DashboardSetting)
                        {

                            var model = e.Data as BIModel;

                            // For now, we are validating the connections before drag & drop
                            if (BIModel.Mapping != model.Mapping)
                            {
                                // The alert and the log write run through ApplicationDispatcher
                                // rather than directly in this handler.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026") + " " + this.BIModel.Mapping,
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });

                                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026").ToString() + " " + this.BIModel.Mapping);
                                });

                                return;
                            }
                            
                            // Create new cancel token
                            Task_Canceller = new CancellationTokenSource();

                            // OnBIModelDragged is async void, so this handler returns without
                            // waiting for LoadData. LoadData does not receive the dropped model;
                            // it reselects from BICollection using TestPlan.BIModel.
                            OnBIModelDragged(model);

                            return;
                        }
                    }
                }
            }
            else
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
            
        }
        
        /// <summary>
        /// Returns true only when Validate passes and, on the client, no sibling plan under the
        /// same TestPlanId has the same trimmed, upper-cased name. If an exception is thrown, it is
        /// logged and the method returns whatever isValid held at that point.
        /// </summary>
        public bool SaveAction()
        {
            bool isValid = false;

            try
            {
                isValid = Validate();

                if (!isValid)
                {
                    // On the server the validation message is not shown; the method just returns
                    // false.
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = _message,
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });

                            Logger4Net.Write(LogLevel.Info, _message);
                        });
                    }

                    return isValid;
                }

                if (!GlobalSharedData.Instance.IsServer)
                {
                    // Finds the parent entry in the tree by TestPlanId, then looks up this plan
                    // among its children by Id to tell a new plan from one already saved.
                    var testPlanForInitalSave = TreeModelData.Instance.TestPlanCollection.Where(p => p.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();

                    var testPlanFound = testPlanForInitalSave.Children.Where(s => s.Id == TestPlan.Id).FirstOrDefault();

                    //Search inside BiRegression plans only.
                    if (testPlanFound == null)
                    {
                        // For a plan not yet in the tree, any child with the same name blocks the
                        // save. For example, " Sales " and "sales" collide because both become
                        // "SALES".
                        var alreadyCountPlan = testPlanForInitalSave.Children.Where(s => s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim()).FirstOrDefault();
                        if (alreadyCountPlan != null)
                        {
                            isValid = false;
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString(),
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });

                            });

                            return isValid;
                        }
                    }
                    else
                    {
                        // For an existing plan its own entry is excluded by Id, so re-saving under
                        // an unchanged name passes.
                        var alreadyCountPlan = testPlanForInitalSave.Children.Where(s => s.Id != TestPlan.Id && s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim()).FirstOrDefault();
                        if (alreadyCountPlan != null)
                        {
                            isValid = false;
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString(),
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });

                            });

                            return isValid;
                        }
                    }
                }

                isValid = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return isValid;
        }

        /// <summary>
        /// Contains no await, so it runs synchronously despite being async. It raises the change
        /// for BICollection, then picks the entry matching TestPlan.BIModel on both Mapping and
        /// Name. If none matches it falls back to the first entry, which is null when the
        /// collection is empty. Settings load only when TestPlan.BIModel is set, and the finally
        /// block marks the plan dirty even if selection threw.
        /// </summary>
        private async Task LoadData(bool isDirty)
        {
            try
            {
                this.OnPropertyChanged(() => BICollection);

                if (TestPlan.BIModel != null)
                {
                    var temp = BICollection.Where(c => c.Mapping == TestPlan.BIModel.Mapping && c.Name == TestPlan.BIModel.Name).FirstOrDefault();
                    if (temp != null)
                    {
                        BIModel = temp;
                    }
                    else
                    {
                        BIModel = BICollection.FirstOrDefault();
                    }
                    Settings.LoadSettings(TestPlan.Settings);
                }                
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (isDirty)
                {
                    SetIsDirty();
                }
            }
        }

        /// <summary>
        /// Builds a timeline for one report and one user. Runs are ordered by EndTime and grouped
        /// on identical EndTime, and each point's Value is the summed run duration in seconds.
        /// BenchmarkValue comes only from the run that created the point; for example, two runs
        /// ending at the same time lasting 3 s and 5 s give one point with Value 8.
        /// </summary>
        private void LoadDashboardDetails(string report, string user)
        {
            // string.Equals here is ordinal and case-sensitive, so the report and user must match
            // exactly.
            var runHistoryList = this.StatistcsRunModelCollection.Where(r => r.Model != null && r.Model.BIModel != null)
                                                .Where(r => r.Model.PageName.Equals(report) && r.Model.BIModel.ActualUserName.Equals(user))
                                                .OrderBy(o => o.EndTime);

            var collection = new ChartModelCollection();

            foreach (var runModel in runHistoryList)
            {
                var tempModel = collection.Where(c => c.Time == runModel.EndTime.Value).FirstOrDefault();

                if (tempModel == null)
                {
                    // If any of the four times is null, .Value throws inside this try, and that
                    // run is logged and produces no point. A later run with the same EndTime then
                    // creates the point instead.
                    try
                    {
                        tempModel = new ChartModel
                        {
                            Name = runModel.Model.PageName,
                            Time = runModel.EndTime.Value,
                            Value = (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds,
                            BenchmarkValue = (runModel.BenchmarkEndTime.Value - runModel.BenchmarkStartTime.Value).TotalSeconds
                        };
                        collection.Add(tempModel);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                else
                {
                    tempModel.Value += (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds;
                }
            }            
            

            // Points are re-sorted newest first for display.
            var newCollection = new ChartModelCollection(collection.OrderByDescending(o => o.Time));

            if (DashboardHistoryCollection != null)
            {
                // The old collection is emptied before replacement, so any holder of the previous
                // reference sees it empty.
                DashboardHistoryCollection.Clear();
            }

            DashboardHistoryCollection = newCollection;
        }
        
        /// <summary>
        /// Computes per-page average duration for one user. Count tracks runs per PageName and
        /// Value sums their seconds, then each Value becomes Value/Count rounded to two decimals.
        /// For example, runs of 4 s, 5 s and 6 s on one page give 15/3 = 5.00.
        /// </summary>
        private void LoadUserStats(string value)
        {
            try
            {
                var runHistoryList = this.StatistcsRunModelCollection.Where(r => r.Model != null && r.Model.BIModel != null)
                                                .Where(r => r.Model.BIModel.ActualUserName.Equals(value));

                var result = new ChartModelCollection();
                
                foreach (var runModel in runHistoryList)
                {
                    var temp = result.Where(c => c.Name == runModel.Model.PageName).FirstOrDefault();

                    if (temp == null)
                    {
                        try
                        {
                            // A missing start or end time makes the duration 0 here instead of
                            // dropping the run, so the run still counts toward the average.
                            double seconds = 0;
                            try
                            {
                                seconds = (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds; 
                            }
                            catch 
                            {
                                seconds = 0;
                            }

                            temp = new ChartModel
                            {
                                Name = runModel.Model.PageName,
                                Category = runModel.Model.PageName,
                                Value = seconds,
                                Count = 1
                            };
                            result.Add(temp);
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                    else
                    {
                        // Same rule for later runs: a failed duration adds nothing to Value, but
                        // Count still goes up by one.
                        try
                        {
                            temp.Value += (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds;
                        }
                        catch 
                        {
                            temp.Value += 0;
                        }
                        temp.Count += 1;
                    }
                }
                
                foreach(var item in result)                
                {
                    // Every item starts with Count 1, so the divisor is never zero.
                    item.Value = Math.Round((item.Value / item.Count), 2);
                }

                DashboardAvarageDataCollection = result;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Always passes true, so every accepted drop marks the plan dirty. The model argument is
        /// not read.
        /// </summary>
        private async void OnBIModelDragged(BIModel model)
        {
           await LoadData(true);
        }

        /// <summary>
        /// Performs the same selection as LoadData, without dirty marking and without a try block,
        /// and only when IsInitialize is set.
        /// </summary>
        private void EventsHandler_OnInitalize(object sender, CommonEventArgs e)
        {
            if (e.IsInitialize)
            {
                this.OnPropertyChanged(() => BICollection);

                if (TestPlan.BIModel != null)
                {
                    var temp = BICollection.Where(c => c.Mapping == TestPlan.BIModel.Mapping && c.Name == TestPlan.BIModel.Name).FirstOrDefault();
                    if (temp != null)
                    {
                        BIModel = temp;
                    }
                    else
                    {
                        BIModel = BICollection.FirstOrDefault();
                    }
                    Settings.LoadSettings(TestPlan.Settings);
                }                                             
            }
        }

        /// <summary>
        /// Calls NavigationAction("Next") three times in a row, so one event advances three steps.
        /// The event arguments are not read.
        /// </summary>
        private void EventsHandler_OnDashboardNext(object sender, CommonEventArgs e)
        {
            int count = 3;
            string type = "Next";

            for (int i = 0; i < count; i++)
            {
                NavigationAction(type);
            }
        }


        /// <summary>
        /// Checks fields only on the basic settings step; on every other step it returns true. Each
        /// failing check appends its message on its own line, so several problems are reported
        /// together through _message. An exception from any check is swallowed, and isValid as set
        /// so far is returned.
        /// </summary>
        private bool Validate()
        {
            bool isValid = true;

            try
            {
                if (SelectedProgressItem.Id == (int)BIRunTypes.BasicSettings)
                {
                    var errors = new StringBuilder("");

                    if (string.IsNullOrEmpty(BIModel.Name.Trim()))
                    {
                        errors.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV133").ToString());
                        isValid = false;
                    }

                    if (string.IsNullOrEmpty(BIModel.Url.Trim()))
                    {
                        errors.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV134").ToString());
                        isValid = false;
                    }

                    if (string.IsNullOrEmpty(BIModel.UserName.Trim()))
                    {
                        errors.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV135").ToString());
                        isValid = false;
                    }

                    if (string.IsNullOrEmpty(TestPlan.Name.Trim()))
                    {
                        errors.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV197").ToString());
                        isValid = false;
                    }

                    // At least one group must be selected.
                    var count = GroupsCollection.Where(g => g.IsSelected).ToList().Count();

                    if (count == 0)
                    {
                        errors.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV137").ToString());
                        isValid = false;
                    }

                    // The impersonation and act-as user names are required only when their flags
                    // are on.
                    if (BIModel.IsImpersonate && string.IsNullOrEmpty(BIModel.ImpersonateUserName.Trim()))
                    {
                        errors.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV198").ToString()); ;
                        isValid = false;
                    }
                    if (BIModel.IsActAs && string.IsNullOrEmpty(BIModel.ActAsUserName.Trim()))
                    {
                        errors.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV320").ToString()); ;
                        isValid = false;
                    }

                    // _message is written only on failure, so an earlier message remains after a
                    // pass. SaveAction reads it only when Validate returns false.
                    if (!isValid)
                    {
                        _message = errors.ToString();
                    }
                }
            }
            catch
            {
            }

            return isValid;
        }






        #endregion
    }
}
