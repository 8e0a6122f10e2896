/*
 * Processes the OK command of a wizard step that compares BI report data: the command parameter
 * ("Back", "Next" or "Next_validation") chooses the next step, checks and saves the current test
 * plan, and runs background work before moving on. All branches work on the same shared state:
 * Test_Plan, DataCompare_Model, Settings and CurrentStep_Mapping. Each branch stores the model and
 * plan in CurrentStep_Mapping.Parameters and sets NavigateToName. A shared tail then publishes the
 * mapping through the application event aggregator. A busy flag blocks re-entry, and a finally
 * block clears the busy indicator on every path that entered the try.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Because this is async void, callers cannot await it or see its exceptions, so every
        /// failure inside the try is logged and shown here. Continuations after each await resume
        /// on the captured WPF context, so the alerts after awaits run on the UI thread.
        /// </summary>
        private async void OnOK(object item)
        {
            // These delegates stay null until their branch assigns them just before Task.Run, so
            // each one is used at most once per call.
            Action action = null;
            Action action2 = null;
            Action action3 = null;
            ConfigurationHelper.SetCultureSettings();
            // Re-entry guard: a click while another operation holds the busy indicator is
            // rejected, unless the instance is a server. This return sits outside the try, so the
            // finally does not clear a busy state that another operation owns.
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350.0,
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
                try
                {
                    // The busy indicator and the busy cursor event set here are undone in the
                    // finally block, including after every early return below.
                    Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                    TestPlan test_Plan = Test_Plan;
                    CommonEventArgs commonEventArgs = new CommonEventArgs();
                    commonEventArgs.Data = Test_Plan;
                    commonEventArgs.IsBusy = true;
                    // Raises the busy-cursor event with the plan as sender, paired with the IsBusy
                    // = false event in the finally block.
                    EventsHandler.RaiseOnBusyCursorChanged(test_Plan, commonEventArgs);
                    // With a null item no branch runs. The shared tail then republishes the
                    // mapping with whatever NavigateToName it already holds.
                    if (item != null)
                    {
                        if (item.ToString().Equals("Back"))
                        {
                            // Going back stores the model first, so the previous step receives the
                            // current edits.
                            CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                            CurrentStep_Mapping.Is_ReopenTc = false;
                            // Report maps to "REPORT A", while PowerBI and Tableau map to
                            // "REPORT". Any other TC_Type leaves NavigateToName unchanged.
                            if (DataCompare_Model.TC_Type == DataCompareTypes.Report)
                            {
                                CurrentStep_Mapping.NavigateToName = "REPORT A";
                            }
                            else if (DataCompare_Model.TC_Type == DataCompareTypes.PowerBI)
                            {
                                CurrentStep_Mapping.NavigateToName = "REPORT";
                            }
                            else if (DataCompare_Model.TC_Type == DataCompareTypes.Tableau)
                            {
                                CurrentStep_Mapping.NavigateToName = "REPORT";
                            }
                            // IsBack = true tells the receiving step that it is being revisited.
                            // The "Next" branch resets it to false.
                            CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.IsBack, true);
                        }
                        else if (item.ToString().Equals("Next"))
                        {
                            // New Tableau and Power BI plans are limited to one parallel report.
                            // Existing plans keep their saved value.
                            if ((Test_Plan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || Test_Plan.BIModel.BI_Type.softwareType == BISoftware.POWER_BI) && Test_Plan.IsNew)
                            {
                                Settings.ParallelReports = 1;
                            }
                            // Validate_Details returns error text, and a null or empty result
                            // means the details passed.
                            string error = Validate_Details();
                            if (!string.IsNullOrEmpty(error))
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock
                                    {
                                        MaxWidth = 350.0,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = error.ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                // An early return skips the publish tail, so the wizard stays on
                                // this step, but the finally block still clears the busy state.
                                return;
                            }
                            // A false result means the chosen test case or component id could not
                            // be stored. Navigation stops here.
                            bool flag = SetTargetDetailsForReportToEtl();
                            if (!flag)
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock
                                    {
                                        MaxWidth = 350.0,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = "Selected Test Case Id or Component Id not saved.".ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                return;
                            }
                            // The format test ignores case, so "data" and "Data" also take the
                            // column-mapping path. Any other format goes to the test-run path.
                            if (DataCompare_Model.DefaultFormat.ToUpper() == "DATA")
                            {
                                // Both source and target mappings need at least one column.
                                // Otherwise the user is told to run the report or query first.
                                if (DataCompare_Model.Source_ColumnMapping_Col.Count <= 0 || DataCompare_Model.Target_ColumnMapping_Col.Count <= 0)
                                {
                                    RadWindow.Alert(new DialogParameters
                                    {
                                        Content = new TextBlock
                                        {
                                            MaxWidth = 350.0,
                                            TextWrapping = TextWrapping.Wrap,
                                            Text = "Missing columns from the Source or Target.Please execute the Report/Query".ToString()
                                        },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                    return;
                                }
                                // The settings are written into the plan before the first save, so
                                // the saved test cases carry the current settings.
                                Test_Plan.Settings = Settings.ToString();
                                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                                // This first save happens before the main source and target are
                                // created. A second save follows once the column mappings are
                                // serialized.
                                await SaveTestCases();
                                if (DataCompare_Model.TC_Type == DataCompareTypes.Report)
                                {
                                    // Report comparisons need both a source path and a target
                                    // path.
                                    if (string.IsNullOrEmpty(DataCompare_Model.Source_Path) || string.IsNullOrEmpty(DataCompare_Model.Target_Path))
                                    {
                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content = new TextBlock
                                            {
                                                MaxWidth = 350.0,
                                                TextWrapping = TextWrapping.Wrap,
                                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV381").ToString()
                                            },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                        return;
                                    }
                                    // A Report compares against a target report, so the
                                    // TargetReport model type is used here.
                                    await CreateMainSourceAndTarget(DataCompare_Model, DataCompareModelType.TargetReport);
                                }
                                else if (DataCompare_Model.TC_Type == DataCompareTypes.PowerBI || DataCompare_Model.TC_Type == DataCompareTypes.Tableau)
                                {
                                    // PowerBI and Tableau comparisons need a source path and a
                                    // target query instead of a target path.
                                    if (string.IsNullOrEmpty(DataCompare_Model.Source_Path) || string.IsNullOrEmpty(DataCompare_Model.Target_Query))
                                    {
                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content = new TextBlock
                                            {
                                                MaxWidth = 350.0,
                                                TextWrapping = TextWrapping.Wrap,
                                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV381").ToString()
                                            },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                        return;
                                    }
                                    await CreateMainSourceAndTarget(DataCompare_Model, DataCompareModelType.TargetQuery);
                                }
                                // The mapping collections are turned into XML strings on the
                                // model, so the second save persists the column layout.
                                DataCompare_Model.Source_Columns_Main = XmlHelper.Serialize(DataCompare_Model.Source_ColumnMapping_Col);
                                DataCompare_Model.Target_Columns_Main = XmlHelper.Serialize(DataCompare_Model.Target_ColumnMapping_Col);
                                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                                Test_Plan.Settings = Settings.ToString();
                                await SaveTestCases();
                                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                                if (action3 == null)
                                {
                                    action3 = WorkInProgress_Run;
                                }
                                // WorkInProgress_Run runs on a thread-pool thread. The model is
                                // stored again afterward, so the TRANSFORM step receives any
                                // changes made during that work.
                                await System.Threading.Tasks.Task.Run(action3);
                                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                                CurrentStep_Mapping.NavigateToName = "TRANSFORM";
                            }
                            else
                            {
                                Test_Plan.Settings = Settings.ToString();
                                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                                // Formats other than DATA also publish a one-item
                                // DataCompareModelCollection under the temp-run key, and the TEST
                                // RUN step reads it.
                                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel_Collection_TempRun, new DataCompareModelCollection(DataCompare_Model));
                                await SaveTestCases();
                                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                                if (action == null)
                                {
                                    action = WorkInProgress;
                                }
                                // WorkInProgress runs off the UI thread before navigating to TEST
                                // RUN.
                                await System.Threading.Tasks.Task.Run(action);
                                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                                CurrentStep_Mapping.NavigateToName = "TEST RUN";
                            }
                            // Reached by both Next sub-branches, so forward navigation always
                            // clears the back flag.
                            CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.IsBack, false);
                        }
                        else if (item.ToString().Equals("Next_validation"))
                        {
                            // Validation serializes only the source columns, because this path
                            // does not use a target mapping.
                            DataCompare_Model.Source_Columns_Main = XmlHelper.Serialize(DataCompare_Model.Source_ColumnMapping_Col);
                            CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                            if (Test_Plan.IsNew)
                            {
                                // A new plan replaces the current Settings with defaults, so
                                // values left over from an earlier step do not carry into the
                                // saved plan.
                                Settings = new DataCompareSettings();
                            }
                            if (Test_Plan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || Test_Plan.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                if (Test_Plan.IsNew)
                                {
                                    Settings.ParallelReports = 1;
                                }
                            }
                            // Validation needs at least one source column. An empty mapping shows
                            // an alert and the step does not change.
                            if (DataCompare_Model.Source_ColumnMapping_Col.Count > 0)
                            {
                                Test_Plan.Settings = Settings.ToString();
                                // Compare_Type is set to Both before saving, so the "Validation"
                                // save records that compare type.
                                DataCompare_Model.Compare_Type = DataValidationTypes.Both;
                                await SaveTestCases("Validation");
                                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                                if (action2 == null)
                                {
                                    action2 = WorkInProgress_validation;
                                }
                                // WorkInProgress_validation runs on a thread-pool thread before
                                // the main source model is built.
                                await System.Threading.Tasks.Task.Run(action2);
                                // Report and PowerBI both build the main model as SourceReport.
                                // Tableau and other types skip this call and go straight to
                                // TRANSFORM.
                                if (DataCompare_Model.TC_Type == DataCompareTypes.Report)
                                {
                                    await CreateMainSourceAndTarget(DataCompare_Model, DataCompareModelType.SourceReport);
                                }
                                else if (DataCompare_Model.TC_Type == DataCompareTypes.PowerBI)
                                {
                                    await CreateMainSourceAndTarget(DataCompare_Model, DataCompareModelType.SourceReport);
                                }
                                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                                CurrentStep_Mapping.NavigateToName = "TRANSFORM";
                            }
                            else
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock
                                    {
                                        MaxWidth = 350.0,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = "Missing columns from the Source.Please execute the Report/Query".ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                return;
                            }
                        }
                    }
                    // This shared tail runs after any branch that did not return early. It stores
                    // the final model and clears the reopen flag.
                    CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                    CurrentStep_Mapping.Is_ReopenTc = false;
                    UnInitializeData();
                    // Publishing CurrentStep_Mapping hands its NavigateToName and Parameters to
                    // subscribers of the application event aggregator. UnInitializeData runs just
                    // before, while the mapping is complete.
                    EventAggManager.Publish(CurrentStep_Mapping, ApplicationEventAggregator.Instance.EventAggregator);
                    // The target browser control is disposed and its reference cleared only after
                    // publishing, so a later step cannot reuse a disposed control.
                    if (DataCompare_Model.Target_BrowserControl != null)
                    {
                        DataCompare_Model.Target_BrowserControl.Dispose();
                        DataCompare_Model.Target_BrowserControl = null;
                    }
                }
                catch (Exception ex)
                {
                    // Logging and the alert are wrapped in a delegate for ApplicationDispatcher,
                    // so the error is shown through the dispatcher whichever thread raised it. The
                    // publish tail is skipped, so the wizard stays on this step.
                    Action action4 = delegate
                    {
                        Logger4Net.WriteException(ex);
                        Logger4Net.Write(LogLevel.Error, ex.Message);
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350.0,
                                TextWrapping = TextWrapping.Wrap,
                                Text = ex.Message.ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    };
                    ApplicationDispatcher.Instance.Dispatch(action4);
                }
            }
            finally
            {
                // The finally block runs on every path inside the try, including early returns and
                // caught exceptions. It turns off the busy indicator and raises the matching
                // IsBusy = false cursor event.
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
