/*
 * Filters the subject-area tree into a separate search collection, loads a subject area's tables
 * when its checkbox is clicked, and saves the test plan and its subject-area test cases. Search
 * rebuilds SubjectArea_Collection_Search from SubjectArea_Collection and shows it through
 * SearchCollectionVisibility. The checkbox handler and Save both show the shared busy indicator,
 * raise the busy-cursor event for Test_Plan, run the slow work on thread-pool tasks, then clear
 * the indicator in finally. Save writes the test plan before the subject-area test cases.
 */
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Telerik.Windows.DragDrop;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class SubjectAreaViewModel : SchedulerViewModelBase, IViewModel
    {
        private void SearchAction(string obj)
        {
            try
            {
                // A fresh collection is built on every search, so results from an earlier search
                // text never carry over.
                SubjectArea_Collection_Search = new SubjectAreaItemCollection();
                // Top-level areas whose display name contains SearchText are copied as they are,
                // with all their children; string.Contains here is case-sensitive.
                if (SubjectArea_Collection.Where(p => (p.SubjectArea_DisplayName).Contains(SearchText)).Count() > 0)
                {
                    var items = SubjectArea_Collection.Where(p => (p.SubjectArea_DisplayName).Contains(SearchText));
                    foreach (SubjectAreaItem item in items)
                    {
                        SubjectArea_Collection_Search.Add(item);
                    }
                }
                foreach (SubjectAreaItem subj in SubjectArea_Collection)
                {
                    // Only top-level areas not already matched by name are searched inside, so a
                    // matched area is never added twice.
                    if (SubjectArea_Collection_Search.Where(p => (p.SubjectArea_DisplayName).Equals(subj.SubjectArea_DisplayName)).Count() == 0)
                    {
                        // For example, with SearchText "Sales", a top-level "Finance" whose child
                        // "Revenue" holds "Sales Q1" yields a Finance clone holding a Revenue
                        // clone holding "Sales Q1".
                        var items = subj.Children.FindItem(c => c.Children).Where(p => (p.SubjectArea_DisplayName).Contains(SearchText)).ToList();
                        // The clone with cleared children becomes the result node, so only
                        // matching descendants appear under it in the search view.
                        var folder = subj.Clone() as SubjectAreaItem;
                        folder.Children.Clear();
                        foreach (SubjectAreaItem subj2 in items)
                        {
                            if (subj2.Parent.SubjectArea_DisplayName.Equals(subj.SubjectArea_DisplayName))
                            {
                                // A match whose parent has the top-level area's display name hangs
                                // directly under the cloned folder.
                                folder.Children.Add(subj2);
                            }
                            else
                            {
                                // Deeper matches are grouped under one clone of their immediate
                                // parent, found by display name, so siblings share a single
                                // intermediate folder.
                                if (folder.Children.Where(p => (p.SubjectArea_DisplayName).Equals(subj2.Parent.SubjectArea_DisplayName)).Count() <= 0)
                                {
                                    SubjectAreaItem folder2 = subj2.Parent.Clone() as SubjectAreaItem;
                                    folder2.Children.Clear();
                                    folder2.Children.Add(subj2);
                                    folder.Children.Add(folder2);
                                }
                                else
                                {
                                    var folder2 = folder.Children.Where(p => (p.SubjectArea_DisplayName).Equals(subj2.Parent.SubjectArea_DisplayName)).FirstOrDefault();
                                    folder2.Children.Add(subj2);
                                }
                            }
                        }

                        // A top-level area with no matching descendants is left out of the
                        // results.
                        if (items.Count > 0)
                        {
                            SubjectArea_Collection_Search.Add(folder);
                        }
                    }
                }
                SearchCollectionVisibility = Visibility.Visible;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Bound visibility of the search results; the setter raises change notification so the
        /// view switches when a search completes.
        /// </summary>
        public Visibility SearchCollectionVisibility
        {
            get
            {
                return _SearchCollectionVisibility;
            }
            set
            {
                _SearchCollectionVisibility = value;
                OnPropertyChanged(() => SearchCollectionVisibility);
            }
        }
        private async void CheckBox_Click(object obj)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                Logger4Net.Write(LogLevel.Debug, "Loading details.");
                Is_BusyModel.SetBusyIndicator(true, "Loading details.. Please wait...");
                var currentRTP = Test_Plan;
                CommonEventArgs commonArgs = new CommonEventArgs();
                commonArgs.Data = Test_Plan;
                commonArgs.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(currentRTP, commonArgs);

                var model = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel; ;
                var itemR = (SubjectAreaItem)obj;
                // The clicked item is matched by display name against the main collection, which
                // is where the loaded tables are stored.
                var item1 = SubjectArea_Collection_Main.Where(p => p.SubjectArea_DisplayName == itemR.SubjectArea_DisplayName).FirstOrDefault();

                // Tables are loaded only once per area: an area that already has children, or has
                // no match in the main collection, is skipped.
                if (item1 != null && (item1.Children == null || item1.Children.Count == 0))
                {
                    if (!is_loading_savedTcs)
                    {
                        await Task.Run(() => LoadSATables(model, item1));

                        // After loading, the displayed collection either gets the main item added,
                        // or its existing entry takes the main item's children.
                        var item2 = SubjectArea_Collection.Where(r => r.SubjectArea_DisplayName == itemR.SubjectArea_DisplayName).FirstOrDefault();
                        if (item2 == null)
                        {
                            SubjectArea_Collection.Add(item1);
                        }
                        else
                        {
                            item2.Children = item1.Children;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The indicator and busy cursor are reset only when saved test cases are not being
                // loaded.
                if(!is_loading_savedTcs)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                }
            }

        }
        /// <summary>
        /// Does nothing on a server instance, but finally still clears the busy indicator and
        /// raises the not-busy cursor event.
        /// </summary>
        public async void Save()
        {
            try
            {
                if (!GlobalSharedData.Instance.IsServer)
                {
                    Logger4Net.Write(LogLevel.Debug, "Save selected subject areas on save action.");
                    Is_BusyModel.SetBusyIndicator(true, "Saving subject areas on save action.. Please wait...");
                    var currentRTP = Test_Plan;
                    CommonEventArgs commonArgs = new CommonEventArgs();
                    commonArgs.Data = Test_Plan;
                    commonArgs.IsBusy = true;
                    EventsHandler.RaiseOnBusyCursorChanged(currentRTP, commonArgs);
                    // Each save is awaited in turn, so the test plan is written before
                    // SaveSubjectAreaTestCases runs; an exception in either is logged and the
                    // second is not run if the first throws.
                    await Task.Run(() => SaveTestPlanData());
                    await Task.Run(() => SaveSubjectAreaTestCases());
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });

            }

        }
        private async Task SaveTestPlanData()
        {
            // IsSaved is cleared first and set again only at the end, so it stays false if any
            // step in between throws.
            CurrentStep.IsSaved = false;
            if (Test_Plan != null && !GlobalSharedData.Instance.IsServer)
            {
                Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");
                var settings = CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings);
                if (settings != null)
                {
                    // Settings stored on the step are loaded before saving.
                    Settings.LoadSettings(settings.ToString());
                }

                Logger4Net.Write(LogLevel.Debug, "Saving test plan Data.");
                Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");
                TestPlanActionDetails actionDetails = new TestPlanActionDetails() { TPAction = TestPlanAction.None, TestPlan = Test_Plan };
                // The plan counts as already saved when the tree holds a plan with the same
                // TestPlanId whose children include one with this plan's Id; then it is updated,
                // otherwise inserted.
                var parentPlan = TreeModelData.Instance.TestPlanCollection.Where(p => p.TestPlanId == Test_Plan.TestPlanId).FirstOrDefault();
                var savedPlan = parentPlan.Children.Where(s => s.Id == Test_Plan.Id).FirstOrDefault();
                if (savedPlan == null)
                {
                    actionDetails.TPAction = TestPlanAction.Save;
                    // The save event, carrying the chosen action, is raised before the database
                    // write.
                    EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs() { Data = actionDetails });
                    TestPlanManager.SaveToDataBase(Test_Plan);
                }
                else
                {
                    actionDetails.TPAction = TestPlanAction.Update;
                    EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs() { Data = actionDetails });
                    TestPlanManager.UpdateToDatabase(Test_Plan);
                }
                CurrentStep.IsSaved = true;
                Is_BusyModel.ChangeMessage("Saved test plan data..");
            }
        }
    }
}
