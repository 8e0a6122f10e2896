/*
 * Rebuilds the paired column mappings and saves the test plan with its settings. ReMapColumns
 * snapshots both mapping collections, swaps in empty ones and refills them off the UI thread, with
 * busy indicator and busy-cursor events around the work. SaveTestPlanAndSettings stores the
 * serialized settings on Test_Plan, picks add or update from the shared tree, then publishes the
 * plan and settings as step parameters.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class MappingViewModel : SelvivikViewModelBase, Selvivik.Entities.IViewModel
    {
        /// <summary>
        /// Pairs stay index-aligned: entry i of both lists is kept or dropped together.
        /// </summary>
        public async Task ReMapColumns(object Item)
        {
            Logger4Net.Write(LogLevel.Info, "Re Mapping columns.");
            this.Is_BusyModel.SetBusyIndicator(true, "ReMapping columns .. Please wait...");

            var testPlan = Test_Plan;


            CommonEventArgs args = new CommonEventArgs();
            args.Data = Test_Plan;
            args.IsBusy = true;
            EventsHandler.RaiseOnBusyCursorChanged(testPlan, args);
            // The pairing runs off the UI thread. The busy state is cleared once it ends.
            await Task.Run(() =>
            {
                // Both key column selections are reset to the placeholder pair keyed "NA".
                Key_Column_Value_One = new KeyValuePair<string, string>("NA", " -- select --");
                Key_Column_Value_Two = new KeyValuePair<string, string>("NA", " -- select --");
                var col = ColumnMapping_One.AsEnumerable();
                var col2 = ColumnMapping_Two.AsEnumerable();
                // The ToList snapshots fix the order and count the loop walks, so replacing the
                // properties below doesn't change what is iterated.
                var tempCol_one = ColumnMapping_One.ToList();
                var tempCol_two = ColumnMapping_Two.ToList();
                // The pairs are rebuilt into new collections; col and col2 keep the old ones.
                ColumnMapping_One = new MappingColumnCollection();
                ColumnMapping_Two = new MappingColumnCollection();
                for (int i = 0; i < tempCol_one.Count; i++)
                {
                    if (col.FirstOrDefault(r => r.Column_Name == tempCol_one[i].Column_Name) != null && col2.FirstOrDefault(r => r.Column_Name == tempCol_two[i].Column_Name) != null)
                    {
                        // Lookups in the new collections ignore case, and a pair is added only
                        // when neither name is already there. Example: pairs (Id, KEY) then (ID,
                        // Name); at i = 1 obj matches Id, so the second pair is dropped although
                        // Name is new.
                        var obj = ColumnMapping_One.Where(r => r.Column_Name.Equals(tempCol_one[i].Column_Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                        var obj2 = ColumnMapping_Two.Where(r => r.Column_Name.Equals(tempCol_two[i].Column_Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                        if (obj == null && obj2 == null)
                        {
                            // The Add calls go through the application dispatcher rather than
                            // running directly on the worker thread.
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                ColumnMapping_One.Add(tempCol_one[i]);
                                ColumnMapping_Two.Add(tempCol_two[i]);
                            });
                        }
                    }
                }
            });
            // Runs after the background work completes, using the testPlan captured earlier as
            // sender.
            this.Is_BusyModel.SetBusyIndicator(false);
            EventsHandler.RaiseOnBusyCursorChanged(testPlan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
        }

        public async Task SaveTestPlanAndSettings(object Item)
        {
            ConfigurationHelper.SetCultureSettings();
            // IsSaved is true again only if the save path below completes; with no plan or on a
            // server, nothing is saved.
            CurrentStep_Mapping.IsSaved = false;
            if (Test_Plan != null && !GlobalSharedData.Instance.IsServer)
            {
                Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");
                Test_Plan.Settings = Settings.ToString();
                Logger4Net.Write(LogLevel.Info, "Saving test plan Data.");
                Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");

                TestPlanActionDetails testPlanActionDetails = new TestPlanActionDetails() { TPAction = default(Entities.TestPlanAction), TestPlan = Test_Plan };
                // Finds the top-level plan (no benchmark) whose Id matches this plan's benchmark
                // and searches its Children for this plan's Id; absent means Add with
                // SaveToDataBase, present means Update with UpdateToDatabase.
                if (TreeModelData.Instance.TestPlanCollection.Where(r => r.BenchmarkTestPlan == null && r.Id == Test_Plan.BenchmarkTestPlan.Id).FirstOrDefault().Children.Where(r => r.Id == Test_Plan.Id).FirstOrDefault() == null)
                {
                    testPlanActionDetails.TPAction = Entities.TestPlanAction.Add;
                    EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs() { Data = testPlanActionDetails });

                    TestPlanManager.SaveToDataBase(Test_Plan);
                }
                else
                {
                    testPlanActionDetails.TPAction = Entities.TestPlanAction.Update;
                    EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs() { Data = testPlanActionDetails });

                    TestPlanManager.UpdateToDatabase(Test_Plan);
                }
                CurrentStep_Mapping.IsSaved = true;
                Is_BusyModel.ChangeMessage("Saved test plan data..");
                // Settings is reloaded from the string just stored before both are set as step
                // parameters.
                Settings.LoadSettings(Test_Plan.Settings.ToString());
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
            }
        }
    }
}
