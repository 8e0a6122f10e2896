/*
 * Handles the Back and Next command of the subject-area step. Back sets the target step to Start.
 * Next stores the subject areas and settings in the step's parameters and checks that something is
 * selected. If so, it writes the selected test types into the settings and sets the target to Run;
 * if not, it alerts, logs a warning and stays on this step. The step is then published on the
 * application event aggregator, and the busy indicator and busy-cursor event wrap the whole call.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Common.Data;
using Selvivik.TestPlans.ViewModel;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    using System.Threading.Tasks;

    public partial class SubjectAreaViewModel : SchedulerViewModelBase, IViewModel
    {
        private async void NavigateAction(object item)
        {
            // While busy, the client refuses the call with an alert; on the server this guard is
            // skipped and the call goes on.
            if (this.Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer) { RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(Messages.MSG00273).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow }); return; }

            try
            {
                this.Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                var mainTestplancls_ = this.Test_Plan;

                CommonEventArgs cmtpack_ = new CommonEventArgs();
                cmtpack_.Data = this.Test_Plan;
                cmtpack_.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(mainTestplancls_, cmtpack_);

                if (item != null)
                {
                    // Back needs no check and leaves the step's parameters as they are.
                    if (item.ToString().Equals(ConstantNames.Back))
                        this.CurrentStep.NavigateToName = ConstantNames.Start;

                    else if (item.ToString().Equals(ConstantNames.Next))
                    {

                        // The collection is stored before the selection check, so the parameters
                        // hold it even when the check fails and the step does not change.
                        this.CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_Collection, this.SubjectArea_Collection);
                        // This first write of Settings uses the plan's settings string as it was
                        // before the test types are joined in below; the later write replaces it.
                        await Task.Run(() =>
                        {
                            this.CurrentStep.Parameters.SetParameterValue(
                            ConstantNames.Settings, this.Test_Plan.Settings);
                        });
                        SubjectAreaItemCollection collection = new SubjectAreaItemCollection();
                        SubjectAreaItemCollection collectionwithcolumns = new SubjectAreaItemCollection();
                        // This gathers the selected children of every subject area into one list.
                        // Add copies a collection's items one by one, so a subject area with no
                        // selected child adds nothing, and the count is of selected children.
                        foreach (var subjectArea in this.SubjectArea_Collection)
                        {
                            var children = subjectArea.Children;
                            var filteredChildren = new SubjectAreaItemCollection(children.Where(child => child.Is_Selected));
                            // childrenWithColumns is the same children collection, so both filters
                            // below pick the same items and the two lists grow alike.
                            var childrenWithColumns = children;
                            var childrenfilteredColumns = new SubjectAreaItemCollection(childrenWithColumns.Where(child => child.Is_Selected));
                            collection.Add(filteredChildren);
                            collectionwithcolumns.Add(childrenfilteredColumns);

                        }

                        // This is true when at least one child of a subject area is selected.
                        // With nothing selected the alert branch is reached and the wizard stays
                        // on this step.
                        if (collection.Count > 0 || (collectionwithcolumns.Count > 0))
                        {
                            // Selected test types are joined by commas, so two selected types X
                            // and Y give "X,Y"; this goes into Settings before Settings is turned
                            // into the plan's settings string.
                            this.Settings.SubjectAreaTestType_Selected = String.Join(",", this.SubjectAreaTestType_Collection.Where(r => r.Is_Selected).Select(r => r.SubjectArea_type.ToString()).ToList());
                            this.Test_Plan.Settings = this.Settings.ToString();
                            this.CurrentStep.Parameters.SetParameterValue(
                                ConstantNames.Settings, this.Test_Plan.Settings);
                            await Task.Run(() =>
                            {
                                this.CurrentStep.Parameters.SetParameterValue(
                                    ConstantNames.Settings, this.Test_Plan.Settings);
                            });
                            // Run becomes the target only once the updated settings string is
                            // stored under Settings.
                            this.CurrentStep.NavigateToName = ConstantNames.Run;
                        }
                        else
                        {
                            // The alert is shown only on the client and the warning is logged
                            // either way. The return inside try skips the publish but still runs
                            // finally, so the busy state is cleared.
                            if (!GlobalSharedData.Instance.IsServer) { RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(Messages.MSG00343).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow }); }
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(Messages.MSG00343).ToString());
                            return;
                        }

                    }
                }

                // A null or unknown item also reaches this publish, with NavigateToName left as it
                // was.
                EventAggManager.Publish(this.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);

            }
            catch (Exception ex)
            {
                // Errors are only logged; finally still clears the busy indicator and raises the
                // busy-cursor event with IsBusy false.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
                CommonEventArgs cmtpack_ = new CommonEventArgs();
                cmtpack_.Data = this.Test_Plan;
                cmtpack_.IsBusy = false;
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, cmtpack_);
            }

        }
    }
}
