/*
 * Handles the events that drive the mapping view of a data-compare test plan. A save event
 * rebuilds the source and target column lists, which are stored as XML on DataCompare_Model. Each
 * list is ordered join columns first, then mapped columns, then the rest, and every column is
 * flagged to match. SaveTestCases writes the model through DBHelper, and a close event may prompt
 * about unsaved data before cancelling Task_Canceller and disposing. Change events and step
 * navigation share the same Test_Plan.Has_UnsavedData flag and busy indicator as the save path.
 */
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;
using Telerik.Windows.Controls;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls;
using Selvivik.Data;
using DateTime = System.DateTime;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Data;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class MappingViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Acts only when the sender is this view's plan, matched by Id. The sender is cast
        /// directly, so any other sender type throws before the try block is reached.
        /// </summary>
        private void EventsHandler_OnDCSave(object sender, CommonEventArgs e)
        {
            var testPlan = (TestPlan)sender;
            if(testPlan.Id == Test_Plan.Id)
            {
                try
                {
                    // On the server instance the handler returns at once. The finally block still
                    // runs, so the busy indicator is switched off even though it was never
                    // switched on.
                    if (GlobalSharedData.Instance.IsServer)
                    {
                        return;
                    }

                    // Join and mapped columns are paired by position, so each side must have the
                    // same count. For example, three source mapped columns against two target
                    // mapped columns shows the alert and stops the save.
                    if (ColumnMapping_One.AsEnumerable().Count() != ColumnMapping_Two.AsEnumerable().Count() || JoinMapping_One.AsEnumerable().Count() != JoinMapping_Two.AsEnumerable().Count())
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV414").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        // Tells whoever raised the save event that it was blocked. The stored
                        // column XML is left unchanged.
                        e.got_error = true;
                        return;
                    }
                    Logger4Net.Write(LogLevel.Debug, "Save selected pages on save action.");
                    Is_BusyModel.SetBusyIndicator(true, "Saving pages on save action.. Please wait...");
                    EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = true });

                    // colmn1 and colmn2 collect the reordered source and target columns that are
                    // serialized back at the end.
                    MappingColumnCollection colmn1 = new MappingColumnCollection();
                    MappingColumnCollection colmn2 = new MappingColumnCollection();
                    MappingColumnCollection sourceColmn = new MappingColumnCollection();
                    if (!string.IsNullOrEmpty(DataCompare_Model.Source_Columns))
                    {
                        // The stored list is the master set of columns. If the XML is empty,
                        // sourceColmn stays empty and no mapping column can be found in it.
                        sourceColmn = new MappingColumnCollection(XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Source_Columns));
                    }
                    //Reset IsJoin & IsMapped before updating source and target columns.
                    foreach (var item in sourceColmn)
                    {
                        // Clearing both flags first stops flags from an earlier save from leaking
                        // into the final loop that appends unflagged columns.
                        item.Is_Mapped = false;
                        item.Is_Join = false;
                    }
                    #region Source Columns
                    foreach (var col in JoinMapping_One)
                    {
                        // Matches by upper-cased name, so "id" and "ID" are the same column, and
                        // only the first match is used. A mapping column with no stored
                        // counterpart is skipped silently.
                        var mappedCol = sourceColmn.Where(r => r.Column_Name.ToUpper() == col.Column_Name.ToUpper()).FirstOrDefault();
                        if (mappedCol != null)
                        {
                            // Takes type and format from the mapping row rather than the stored
                            // column, as the comment in the mapped-column loop explains.
                            mappedCol.DataType = col.DataType;
                            mappedCol.Column_Format = col.Column_Format;
                            mappedCol.Is_Join = true;
                            mappedCol.Is_Mapped = false;
                            // Join columns go into colmn1 first, in JoinMapping_One order.
                            colmn1.Add(mappedCol);
                        }
                    }

                    foreach (var col in ColumnMapping_One)
                    {
                        var mappedCol = sourceColmn.Where(r => r.Column_Name.ToUpper() == col.Column_Name.ToUpper()).FirstOrDefault();
                        if (mappedCol != null)
                        {
                            //re-collecting column datatype and format is being done since,
                            // there are some scenarios where user changes source query but column mapping is not getting updated.
                            mappedCol.DataType = col.DataType;
                            mappedCol.Column_Format = col.Column_Format;
                            mappedCol.Is_Mapped = true;
                            mappedCol.Is_Join = false;
                            // Mapped columns follow the join columns, in ColumnMapping_One order.
                            colmn1.Add(mappedCol);
                        }
                    }
                    // Appends every column left with both flags false, in stored order. For
                    // example, stored A, B, C, D with join [C] and mapped [A] gives C, A, B, D.
                    foreach (var item in sourceColmn.AsEnumerable().Where(r =>  !r.Is_Mapped && !r.Is_Join))
                    {
                        colmn1.Add(item);
                    }
                    #endregion
                    // The target side repeats the same reset, join, mapped and remainder steps
                    // against Target_Columns and the "_Two" mappings.
                    MappingColumnCollection targetColmn = new MappingColumnCollection();
                    if (!string.IsNullOrEmpty(DataCompare_Model.Target_Columns))
                    {
                        targetColmn = new MappingColumnCollection(XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Target_Columns));
                    }

                    //Reset IsJoin & IsMapped before updating source and target columns.
                    foreach (var item in targetColmn)
                    {
                        item.Is_Mapped = false;
                        item.Is_Join = false;
                    }
                    #region Target Columns
                    // Target join columns are added to colmn2 in JoinMapping_Two order.
                    foreach (var col in JoinMapping_Two)
                    {
                        var mappedCol = targetColmn.Where(r => r.Column_Name.ToUpper() == col.Column_Name.ToUpper()).FirstOrDefault();
                        if (mappedCol != null)
                        {
                            //re-collecting column datatype and format is being done since,
                            // there are some scenarios where user changes the query but column mapping is not getting updated.
                            mappedCol.DataType = col.DataType;
                            mappedCol.Column_Format = col.Column_Format;
                            mappedCol.Is_Join = true;
                            mappedCol.Is_Mapped = false;
                            colmn2.Add(mappedCol);
                        }
                    }
                    foreach (var col in ColumnMapping_Two)
                    {
                        var mappedCol = targetColmn.Where(r => r.Column_Name.ToUpper() == col.Column_Name.ToUpper()).FirstOrDefault();
                        if (mappedCol != null)
                        {
                            //re-collecting column datatype and format is being done since,
                            // there are some scenarios where user changes the query but column mapping is not getting updated.
                            mappedCol.DataType = col.DataType;
                            mappedCol.Column_Format = col.Column_Format;
                            mappedCol.Is_Mapped = true;
                            mappedCol.Is_Join = false;
                            colmn2.Add(mappedCol);
                        }
                    }
                    // As on the source side, unflagged target columns keep their stored order at
                    // the end of colmn2.
                    foreach (var item in targetColmn.AsEnumerable().Where(r => !r.Is_Mapped && !r.Is_Join))
                    {
                        colmn2.Add(item);
                    }
                    #endregion

                    // Reached only when nothing above threw. Both lists are written together, so
                    // one side cannot be updated without the other.
                    DataCompare_Model.Source_Columns = XmlHelper.Serialize(colmn1);
                    DataCompare_Model.Target_Columns = XmlHelper.Serialize(colmn2);
                }
                catch (Exception exp)
                {
                    // Exceptions are logged and swallowed, and e.got_error is not set here, so the
                    // raiser sees the save as not blocked.
                    Logger4Net.WriteException(exp);
                }
                finally
                {
                    // Runs on every exit path, including the server return and the mismatch alert.
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// async void so it can be bound to a command; a failed save is logged here and leaves the
        /// plan marked unsaved.
        /// </summary>
        private async void SaveAction()
        {
            try
            {
                await SaveTestCases();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private async System.Threading.Tasks.Task SaveTestCases()
        {
            // A TestCaseId of 0 means no saved record yet, so the pages are inserted. A positive
            // id updates the existing record, and a negative id calls neither method.
            if (DataCompare_Model.TestCaseId == 0)
            {
                DBHelper.SavePages(this.Test_Plan,this.DataCompare_Model);
            }
            else if (this.DataCompare_Model.TestCaseId > 0)
            {
                DBHelper.UpdatePages(this.Test_Plan, this.DataCompare_Model);
            }
            // Cleared only after the DBHelper call returns without throwing. A negative TestCaseId
            // also clears it without writing anything.
            this.Test_Plan.Has_UnsavedData = false;
            
        }

        /// <summary>
        /// Returns false when no canceller exists. Otherwise it returns the canceller's
        /// IsCancellationRequested.
        /// </summary>
        bool VerifyCancellationToken()
        {
            bool action_Cancelled = false;
            if (Task_Canceller != null)
            {
                return Task_Canceller.IsCancellationRequested;
            }
            return action_Cancelled;
        }

        #region Private methods


        /// <summary>
        /// Responds only to a close event whose TestPlan matches this view by both Id and Name.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            if (e.Data is TestPlan)
            {
                TestPlan testplan = (TestPlan)e.Data;
                if (testplan.Id.Equals(Test_Plan.Id) && testplan.Name == Test_Plan.Name)
                {
                    // Closing is the default, and the unsaved-data branches below may override it.
                    e.Close = true;
                    if (this.Test_Plan.Has_UnsavedData)
                    {
                        if (!e.isApplicationClose)
                        {
                            DialogParameters Dp = new DialogParameters();
                            Dp.Owner = Application.Current.MainWindow;
                            Dp.DialogStartupLocation = WindowStartupLocation.CenterOwner;
                            Dp.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV383").ToString();
                            // The dialog result decides the outcome. Confirm discards the unsaved
                            // flag and allows the close, while any other answer, including no
                            // answer, vetoes it and keeps the data marked unsaved.
                            Dp.Closed = (s, args) =>
                            {
                                bool? result = args.DialogResult;
                                if (result.HasValue && result.Value)
                                {
                                    e.Close = true;
                                    this.Test_Plan.Has_UnsavedData = false;
                                }
                                else
                                {
                                    e.Close = false;
                                    this.Test_Plan.Has_UnsavedData = true;
                                }
                            };
                            RadWindow.Confirm(Dp);
                        }
                        else
                        {
                            // When the whole application is closing, no prompt is shown. The close
                            // is vetoed and HasUnsavedData reports to the caller that this plan
                            // still needs saving.
                            this.Test_Plan.Has_UnsavedData = true;
                            e.Close = false;
                            e.HasUnsavedData = true;
                        }
                    }
                    if (e.Close)
                    {
                        // Cancels first, so work watching the token can stop before the data it
                        // uses is uninitialized and disposed.
                        Task_Canceller.Cancel();
                        UnInitializeData();
                        Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Follows the standard dispose pattern. Finalization is suppressed because the managed
        /// clean-up has already run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes the managed clean-up run once. base.Dispose is still called
            // on every call.
            if (!disposed)
            {
                if (disposing)
                {
                    // Releases the model and current step and empties the column lists and
                    // mappings that the save handler reads.
                    this.DataCompare_Model.Dispose();
                    this.ColumnList_One.Clear();
                    this.ColumnList_Two.Clear();
                    this.ColumnMapping_One.Clear();
                    this.ColumnMapping_Two.Clear();
                    this.CurrentStep_Mapping.Dispose();
                }
            }

            this.disposed = true;
            base.Dispose(disposing);
        }


        #endregion

        #region Events
        /// <summary>
        /// Named events for a different plan, or with an empty name, return early. The finally
        /// block still clears the busy indicator, so every path ends with it off, and unnamed
        /// events clear it twice.
        /// </summary>
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            try
            {
                try
                {
                    if (e.TypeId == EventArgType.ArgWithName)
                    {
                        if (string.IsNullOrEmpty(e.Name))
                        {
                            return;
                        }
                        if (!this.Test_Plan.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return;
                        }
                    }
                    else
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                        EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                    }
                }
                catch (Exception exp)
                {
                    Logger4Net.WriteException(exp);
                }
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
            }
        }
        #endregion
        #region Navigation methods
        /// <summary>
        /// Dispatches on the item's runtime type name, so only ProgressBarItem does anything and
        /// other items are logged and ignored.
        /// </summary>
        public async void NavigationAction(object item)
        {
            Logger4Net.Write(LogLevel.Info, "Start NavigationAction. Step Name ( " + item.GetType().Name + " )");
            
            switch (item.GetType().Name)
            {
                case "ProgressBarItem":
                    // Leaving any step other than the data-compare step with unsaved data asks for
                    // confirmation first. From the data-compare step, navigation goes ahead
                    // without a prompt.
                    if (!CurrentStep.StepName.Equals(MappingConstants.STEP_DATACOMPARE, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (Test_Plan.Has_UnsavedData)
                        {
                            RadWindow.Confirm(new DialogParameters
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(EMessageCode.MESSAGE_OUTPUTWIZARD_MAPPING_UNSAVE_CHANGES).ToString(),
                                Owner = Application.Current.MainWindow,
                                Closed = (s, args) =>
                                {
                                    // Only an explicit confirm discards the unsaved flag, changes
                                    // the step and runs the clean-up. Declining leaves the current
                                    // step as it was.
                                    if (args.DialogResult.HasValue && args.DialogResult.Value)
                                    {
                                        this.Test_Plan.Has_UnsavedData = false;
                                        CurrentStep = item as ProgressBarItem;
                                        CleanUpAction(item);
                                    }
                                }
                            });
                            // Returns so the step does not change before the user has answered.
                            return;
                        }
                    }
                    // Reached when there is nothing unsaved or when leaving the data-compare step.
                    // It moves straight to the chosen step and runs the clean-up.
                    CurrentStep = item as ProgressBarItem;
                    CleanUpAction(item);
                    break;
            }
            return;
        }



        #endregion
    }
}
