/*
 * Loads the subject-area screen for the current step while the page is marked busy. It copies the
 * plan and settings between the step's parameters and this view model, and it resets the
 * subject-area collection. It restores the selected test types from a comma-separated setting,
 * then loads BI models, database trees, tables and saved test cases. On a client those three loads
 * run one after another on background tasks; on a server LoadScreenData is called instead. The
 * busy state is cleared at the end whatever happens.
 */
#region NameSpaces

using System;
using System.Linq;
using System.Threading.Tasks;

using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.SubjectArea;

using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;

#endregion

namespace Selvivik.TestPlans.ViewModel
{
    public partial class SubjectAreaViewModel
    {
        /// <summary>
        /// As async void, the method returns to its caller at the first await, and any exception it
        /// meets is logged rather than thrown.
        /// </summary>
        private async void LoadScreenDataAsync()
        {
            string[] selected_type;
            // The plan is captured before Test_Plan is replaced below, so the busy and not-busy
            // events are raised for the same plan.
            TestPlan tp = Test_Plan;
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading subject areas...");
                CommonEventArgs args = new CommonEventArgs();
                args.Data = Test_Plan;
                args.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(tp, args);

                // Without a step or its parameters nothing loads, but finally still clears the
                // busy state.
                if (CurrentStep != null && CurrentStep.Parameters != null)
                {
                    InitializeParameters();
                    Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                    try
                    {
                        // Settings stored in the parameters are loaded from their string form.
                        // When none are stored, this view model's Settings object is stored
                        // instead. A failure is logged, and loading continues.
                        if (CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings) != null)
                        {
                            Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                        }
                        else
                        {
                            CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    // An empty collection is stored in the parameters before the loads fill it.
                    SubjectArea_Collection_Main = new SubjectAreaItemCollection();
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_Collection, SubjectArea_Collection);

                    // Empty entries are dropped, so "A,,B" yields "A" and "B", and an empty
                    // setting yields no names.
                    selected_type = Settings.SubjectAreaTestType_Selected.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);

                    // Types are cleared only when at least one name was given, so an empty setting
                    // keeps the existing selection. Names that match no type's SubjectArea_type
                    // text are ignored.
                    if (selected_type.Length > 0)
                    {
                        foreach (SubjectAreaTestType item in SubjectAreaTestType_Collection)
                        {
                            item.Is_Selected = false;
                        }
                    }

                    foreach (var r1 in selected_type)
                    {
                        if (SubjectAreaTestType_Collection.Where(r => r.SubjectArea_type.ToString() == r1).FirstOrDefault() != null)
                        {
                            SubjectAreaTestType_Collection.Where(r => r.SubjectArea_type.ToString() == r1).FirstOrDefault().Is_Selected = true;
                        }
                    }

                    CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_type_Collection, SubjectAreaTestType_Collection);

                    if (GlobalSharedData.Instance.IsServer == false)
                    {
                        // Each load is awaited before the next starts, so tables load after the
                        // trees, and saved test cases load after the tables.
                        await Task.Run(() => LoadBIModelsAndDatabaseTreesAsync());
                        await Task.Run(() => LoadSATablesAsync());
                        await Task.Run(() => LoadExistingTestCaseAsync());
                    }
                    else
                    {
                        LoadScreenData();
                    }

                    // Counts are refreshed once the loads have finished.
                    RefreshCountAction(null);

                    if (GlobalSharedData.Instance.IsServer == false)
                    {
                        EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = Test_Plan });
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                // Enable all the controls when Loading the basic details is completed.
                CommonEventArgs parentArgs = new CommonEventArgs();
                parentArgs.Data = tp;
                parentArgs.IsBusy = false;

                EventsHandler.RaiseOnBusyCursorChanged(tp, parentArgs);
            }
        }

    }
}
