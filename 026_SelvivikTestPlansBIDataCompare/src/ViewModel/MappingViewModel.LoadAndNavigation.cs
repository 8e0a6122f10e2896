/*
 * Moves the mapping step's state between the step's parameter bag and this view model, and saves
 * the mapping back into the data compare model. AfterLoad and LoadAction call InitializeData, then
 * read the test plan, settings and DataCompareModel from CurrentStep_Mapping.Parameters and build
 * the columns with GenerateColumns1. GoBackAction writes the model, the IsBack flag and the target
 * step name back into the parameters. It then publishes the step through the application event
 * aggregator. SaveOptionAction rebuilds the source and target column XML from the two pairs of
 * column and join mapping collections, then awaits SaveTestCases. AfterLoad, GoBackAction and
 * SaveOptionAction each turn the busy indicator and busy cursor on and later off.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Linq;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows;
using Newtonsoft.Json;
using System.Web;
using System.Threading;
using System.Runtime.Remoting.Channels;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class MappingViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Runs InitializeData and marks the view busy before checking for a step. The busy cursor
        /// event here carries whatever Test_Plan held before this call, because Test_Plan is only
        /// read from the parameters further down.
        /// </summary>
        public async void AfterLoad(object e)
        {
            InitializeData();
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = true });
            // The busy indicator and the busy cursor, set just above, are switched off before this
            // early return.
            if (CurrentStep_Mapping == null || CurrentStep_Mapping.Parameters == null)
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                return;
            }
            // The as cast yields null when the TestPlan parameter is missing or holds another
            // type.
            Test_Plan = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            // When a Settings parameter exists, its string form is loaded into Settings. Otherwise
            // the current Settings object is stored under that key, so later reads find it. Any
            // exception is logged and loading carries on.
            try
            {
                if (CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Settings) != null)
                {
                    Settings.LoadSettings(CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                }
                else
                {
                    CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            // A new CancellationTokenSource is assigned on every AfterLoad, replacing whatever the
            // property held before.
            Task_Canceller = new CancellationTokenSource();
            DataCompare_Model = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
            Is_BusyModel.SetBusyIndicator(false);
            EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
            // Columns are generated after the busy state is cleared, so GenerateColumns1 runs with
            // the indicator off.
            GenerateColumns1();
        }

        /// <summary>
        /// Load handler for MappingView
        /// </summary>
        public async void LoadAction(object e)
        {
            // This method expects CurrentStep_Mapping, its Parameters and a TestPlan with non-null
            // Settings, because it checks none of them before use.
            this.InitializeData();
            this.Test_Plan = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;

            // Unlike AfterLoad, settings come from the test plan's Settings string, not from the
            // Settings parameter.
            this.Settings.LoadSettings(Test_Plan.Settings.ToString());
            this.DataCompare_Model = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;  
            // The IsBack parameter is converted with TypeHelper.ToBoolean. Columns are generated
            // only when it converts to false, so a load with IsBack true keeps the column
            // collections untouched here.
            bool isBack = TypeHelper.ToBoolean(CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.IsBack)); 
            if (isBack == false)
            {
                GenerateColumns1();

            }
        }

        
        /// <summary>
        /// Go Back handler for mapping view model        
        /// </summary>
        /// <param name="item">instance of currentstep(step mapping)</param>
        public async void GoBackAction(object item)
        {
            // On a client (IsServer false), navigation is refused while a busy operation is
            // running. An alert built from message code 0xBIV273 is shown instead.
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                return;
            }
            try
            {
                // Busy is set inside the try, so the finally block clears it on every exit,
                // including the alert returns below.
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = true });
                // The argument is compared by its ToString text. A null item, or any text other
                // than Back or Next, skips both branches but still stores the model, publishes the
                // step and uninitializes.
                if (item != null)
                {
                    if (item.ToString().Equals("Back"))
                    {
                        // Going back stores the model, targets the TRANSFORM step and sets IsBack
                        // to true in the shared parameters.
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, this.DataCompare_Model);
                        CurrentStep_Mapping.NavigateToName = "TRANSFORM";
                        this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.IsBack, true);
                    }
                    else if (item.ToString().Equals("Next"))
                    {
                        // These writes happen before validation, so the model, a
                        // DataCompareModelCollection built from it, the serialized settings and
                        // the test plan stay in the parameters even when an alert stops
                        // navigation.
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, this.DataCompare_Model);
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel_Collection_TempRun, new DataCompareModelCollection(this.DataCompare_Model));
                        Test_Plan.Settings = Settings.ToString();
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, this.Test_Plan);
                        // If either side has no column mappings, an alert is shown and the method
                        // returns without publishing the step or uninitializing.
                        if (this.ColumnMapping_One.Count <= 0 || this.ColumnMapping_Two.Count <= 0)
                        {
                            RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ("Mapping not defined for this item.Please provide column mapping details in Mapping Step.").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });

                            return;
                        }
                        // Both sides must have equal column mapping counts and equal join mapping
                        // counts. For example, three columns on each side with one join on one
                        // side and two on the other fails and shows alert 0xBIV414.
                        if (TypeHelper.ToInt(this.ColumnMapping_One.AsEnumerable().Count()) == TypeHelper.ToInt(this.ColumnMapping_Two.AsEnumerable().Count()) && TypeHelper.ToInt(this.JoinMapping_One.AsEnumerable().Count()) == TypeHelper.ToInt(this.JoinMapping_Two.AsEnumerable().Count()))
                        {
                            // SaveAction runs before the target is set to TEST RUN and IsBack is
                            // cleared.
                            this.SaveAction();
                            CurrentStep_Mapping.NavigateToName = "TEST RUN";
                            this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.IsBack, false);
                        }
                        else
                        {
                            RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV414").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                            return;
                        }
                    }
                }

                // The model is written again on every path that reaches here, whichever branch
                // ran.
                this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, this.DataCompare_Model);
                // The current step is published as a ProgressBarItem on the application event
                // aggregator. UnInitializeData runs only after that publish succeeds.
                EventAggManager.Publish<ProgressBarItem>(CurrentStep_Mapping, ApplicationEventAggregator.Instance.EventAggregator);
                this.UnInitializeData();
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });

            }
        }

        /// <summary>
        /// Save Option Handler for Mapping view model         
        /// </summary>
        /// <param name="item">instance of currentstep(step mapping)</param>
        public async void SaveOptionAction(object item)
        {

            try
            {
                // On the server, nothing is saved and only the busy reset in finally runs.
                if (Selvivik.Common.GlobalSharedData.Instance.IsServer == false)
                {
                    // This is the same count rule as the Next branch of GoBackAction. A mismatch
                    // shows alert 0xBIV414 before any busy state is set.
                    if ((this.ColumnMapping_One.AsEnumerable()).Count() != (this.ColumnMapping_Two.AsEnumerable()).Count() || (this.JoinMapping_One.AsEnumerable()).Count() != (this.JoinMapping_Two.AsEnumerable()).Count())
                    {
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV414").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                        return;
                    }
                    else
                    {
                        Logger4Net.Write(LogLevel.Info, "Save selected pages on save action.");
                        Is_BusyModel.SetBusyIndicator(true, "Saving pages on save action.. Please wait...");
                        var testPlan = this.Test_Plan;
                        CommonEventArgs busyArgs = new CommonEventArgs()
                        {
                            Data = this.Test_Plan,
                            IsBusy = true
                        };
                        EventsHandler.RaiseOnBusyCursorChanged(testPlan, busyArgs);
                        #region Column Mapping & Join Mapping Columns Copy
                        // Test plan data is saved before the column XML is rebuilt.
                        SaveTestPlanData();
                        MappingColumnCollection tempMappingList = new MappingColumnCollection();
                        MappingColumnCollection tempJoinList = new MappingColumnCollection();
                        MappingColumnCollection tempColumnList = new MappingColumnCollection();
                        // Source columns are deserialized from the XML in Source_Columns. When
                        // that string is null or empty, the list stays empty, and every later
                        // lookup on this side finds nothing.
                        if (!string.IsNullOrEmpty(DataCompare_Model.Source_Columns))
                        {
                            tempColumnList = new MappingColumnCollection(Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(this.DataCompare_Model.Source_Columns));
                        }
                        // Flags from an earlier save are cleared, so only the current mappings
                        // decide each column's state.
                        foreach (MappingColumn col in tempColumnList)
                        {
                            col.Is_Mapped = false;
                            col.Is_Join = false;
                        }

                        #region Join_Region

                        // Each join column is matched by name ignoring case through ToUpper, and
                        // the first match wins. It takes the mapping's DataType and Column_Format
                        // and is appended to tempJoinList. Names with no match are skipped.
                        foreach (var col in this.JoinMapping_One)
                        {
                            var result = tempColumnList.Where(r => r.Column_Name.ToUpper() == col.Column_Name.ToUpper()).FirstOrDefault();
                            if (result != null)
                            {
                                result.DataType = col.DataType;
                                result.Column_Format = col.Column_Format;
                                result.Is_Join = true;
                                result.Is_Mapped = false;
                                tempJoinList.Add(result);
                            }
                        }
                        #endregion Join_Region

                        #region Column_Region
                        // Mapped columns are appended after the join columns into the same list,
                        // which therefore collects all source columns.
                        foreach (var col in this.ColumnMapping_One)
                        {
                            var result = tempColumnList.Where(r => r.Column_Name.ToUpper() == col.Column_Name.ToUpper()).FirstOrDefault();
                            if (result != null)
                            {
                                result.DataType = col.DataType;
                                result.Column_Format = col.Column_Format;
                                result.Is_Mapped = true;
                                result.Is_Join = false;
                                tempJoinList.Add(result);
                            }
                        }
                        #endregion Column_Region

                        // Columns neither mapped nor joined go last. For example, source A, B, C,
                        // D with join B and mapping D is saved in the order B, D, A, C.
                        foreach (var r in tempColumnList.Where(r => !r.Is_Mapped && !r.Is_Join))
                        {
                            tempJoinList.Add(r);
                        }

                        // The target side repeats the same reset, join, mapping and leftover
                        // steps, using Target_Columns and the second-side collections, and
                        // collects into tempMappingList.
                        MappingColumnCollection tempColumnList_New = new MappingColumnCollection();
                        if (!string.IsNullOrEmpty(DataCompare_Model.Target_Columns))
                        {
                            tempColumnList_New = new MappingColumnCollection(Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(this.DataCompare_Model.Target_Columns));
                        }
                        foreach (MappingColumn col in tempColumnList_New)
                        {
                            col.Is_Mapped = false;
                            col.Is_Join = false;
                        }
                        #region Join_Region


                        // Join columns on the target side are matched, updated and flagged the
                        // same way as on the source side.
                        foreach (var col in this.JoinMapping_Two)
                        {
                            var result = tempColumnList_New.Where(r => r.Column_Name.ToUpper() == col.Column_Name.ToUpper()).FirstOrDefault();
                            if (result != null)
                            {
                                result.DataType = col.DataType;
                                result.Column_Format = col.Column_Format;
                                result.Is_Join = true;
                                result.Is_Mapped = false;
                                tempMappingList.Add(result);

                            }
                        }
                        #endregion Join_Region

                        #region Mapping_Region
                        // Target mapped columns are appended after the target joins, with
                        // Is_Mapped set and Is_Join cleared.
                        foreach (var col in this.ColumnMapping_Two)
                        {
                            var result = tempColumnList_New.Where(r => r.Column_Name.ToUpper() == col.Column_Name.ToUpper()).FirstOrDefault();
                            if (result != null)
                            {
                                result.DataType = col.DataType;
                                result.Column_Format = col.Column_Format;
                                result.Is_Mapped = true;
                                result.Is_Join = false;
                                tempMappingList.Add(result);

                            }
                        }
                        #endregion Mapping_Region
                        // Unused target columns keep their reset flags and are appended last,
                        // matching the source-side ordering.
                        foreach (var r in tempColumnList_New.Where(r => !r.Is_Mapped && !r.Is_Join))
                        {
                            tempMappingList.Add(r);
                        }


                        // The current and old column properties receive identical XML, so after a
                        // save both describe the same ordering and flags.
                        this.DataCompare_Model.Source_Columns = Selvivik.Common.Helper.XmlHelper.Serialize(tempJoinList);
                        this.DataCompare_Model.Source_Columns_old = Selvivik.Common.Helper.XmlHelper.Serialize(tempJoinList);
                        this.DataCompare_Model.Target_Columns = Selvivik.Common.Helper.XmlHelper.Serialize(tempMappingList);
                        this.DataCompare_Model.Target_Columns_Old = Selvivik.Common.Helper.XmlHelper.Serialize(tempMappingList);


                        // The updated model is put back into the step parameters before
                        // SaveTestCases is awaited. The busy state is cleared in finally only
                        // after that await completes or throws.
                        this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, this.DataCompare_Model);
                        await this.SaveTestCases();
                        #endregion Column Mapping & Join Mapping Columns Copy
                    }
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });

            }
        }
    }
}
