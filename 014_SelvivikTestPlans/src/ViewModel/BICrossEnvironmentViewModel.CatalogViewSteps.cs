/*
 * Moves the user between the catalog-view step and the run-settings step of a test plan, and loads
 * catalog views and rules into the view model. Three of the four methods first require Savecommand
 * to return true. They then turn on the busy indicator, optionally persist settings and groups,
 * and run catalog loading on a worker thread. UI-bound properties are set inside
 * ApplicationDispatcher delegates. All of them share PreRunCollection, Catalog_Views and the
 * BIConnectionOne/UserCollectionOne pair, log exceptions instead of rethrowing, and clear the busy
 * indicator in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Collects the ids of the selected rules from all catalog views into
        /// TestPlan.BIFolderSelection and raises the save event. It then repoints environments to
        /// BIConnectionOne and loads catalogs for a saved plan with no environments. On a client it
        /// blocks navigation by setting Can_navigate to false when there are no environments or
        /// none is selected.
        /// </summary>
        private async Task NavigateToRunSettingsAsync()
        {
            // These visibilities are switched before the save check, so a failed save still leaves
            // the report grid shown.
            CatalogViews_result_Visibility = Visibility.Collapsed;
            Report_grid_Visibility = Visibility.Visible;
            // A false result returns before the busy indicator is raised, so there is nothing for
            // the finally block to clear.
            bool saved = Savecommand();
            if (!saved)
            {
                return;
            }

            Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
            try
            {
                await SaveTestPlanSettings();
                // Groups are saved only on the progress step with Id 1 and never on a server.
                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                {
                    await SaveTestPlanGroups();
                }

                // Ids keep the order of Catalog_Views and then of each view's rules; for example,
                // selected rules 3 and 7 in the first view and 12 in the second give "3,7,12".
                List<int> ruleids = new List<int>();

                foreach (Catalog_View view in Catalog_Views)
                {
                    List<int> ids = view.CatalogRules.Where(p => p.IsSelected).Select(p => p.Id).ToList();
                    ids.ForEach(ruleids.Add);
                }

                TestPlan.BIFolderSelection = string.Join(",", ruleids);
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
                EnvRunModelCollection selectedEnvs = PreRunCollection;
                foreach (EnvRunModel env in selectedEnvs.Where(p => p.bIModel != null))
                {
                    // An environment is repointed when either its connection Id or its
                    // ActualUserName differs from BIConnectionOne; environments without a bIModel
                    // are skipped by the filter above.
                    if (env.bIModel.Id != BIConnectionOne.Id || env.bIModel.ActualUserName != BIConnectionOne.ActualUserName)
                    {
                        try
                        {
                            env.UserCollection = UserCollectionOne;
                            env.bIModel = BIConnectionOne;
                        }
                        catch
                        {
                        }
                    }
                }

                // Only a plan that is already stored (Id > 0) and still has no environments
                // triggers GetCatalogs, which runs on the thread pool.
                if (TestPlan.Id > 0 && PreRunCollection.Count <= 0)
                {
                    await Task.Run(new Action(GetCatalogs));
                }

                // On a server both emptiness checks are skipped, so navigation continues without
                // any message.
                if (PreRunCollection.Count == 0 && !GlobalSharedData.Instance.IsServer)
                {
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        MessageBox.Show(Entities.Resources.Catalog_E014);
                    });
                    Can_navigate = false;
                    return;
                }

                if (PreRunCollection.Where(p => p.IsSelected == true).Count() == 0 && !GlobalSharedData.Instance.IsServer)
                {
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        MessageBox.Show(Entities.Resources.Catalog_E013);
                    });
                    Can_navigate = false;
                    return;
                }
                // Reached only when an environment is selected, or on a server.
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    Show_SelectTestCasesView_Message = Visibility.Collapsed;
                });
            }
            catch (Exception ex)
            {
                // Because the exception is logged and not rethrown, the awaiting caller completes
                // normally.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Like the other navigation methods, this one clears the busy indicator, also when an
        /// exception is logged.
        /// </summary>
        private async Task SaveAndShowCatalogViewsAsync()
        {
            bool saved = Savecommand();
            if (!saved)
            {
                return;
            }

            Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
            try
            {
                await SaveTestPlanSettings();
                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                {
                    await SaveTestPlanGroups();
                }

                // The visibility flip is dispatched only after LoadCatalogData has finished on the
                // worker thread.
                await Task.Run(new Action(LoadCatalogData));
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    CatalogViews_result_Visibility = Visibility.Visible;
                    Report_grid_Visibility = Visibility.Collapsed;
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Unlike the save-and-show path, this one saves no settings or groups. On a server with a
        /// stored plan and no environments, it reads catalogs through DBHelper and appends them to
        /// PreRunCollection on the UI thread. On a client it runs LoadCatalogData instead.
        /// </summary>
        private async Task ShowCatalogViewsAsync()
        {
            bool saved = Savecommand();
            if (!saved)
            {
                return;
            }

            Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
            try
            {
                await Task.Run(new Action(LoadCatalogData));
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    CatalogViews_result_Visibility = Visibility.Visible;
                    Report_grid_Visibility = Visibility.Collapsed;
                });
                if (GlobalSharedData.Instance.IsServer)
                {
                    if (TestPlan.Id > 0 && PreRunCollection.Count <= 0)
                    {
                        ScheduleConfiguration.Is_Benchmark = false;
                        // Only the busy text changes here; the indicator stays on until the
                        // finally block.
                        Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");
                        EnvRunModelCollection collection = DBHelper.LoadCatalogs(TestPlan, TestPlan.BIModel);
                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            SelectedProgressItem.Isinitialized = true;
                            ScheduleConfiguration.Is_Benchmark = false;
                            foreach (EnvRunModel item in collection)
                            {
                                PreRunCollection.Add(item);
                            }
                        });
                    }
                }
                else
                {
                    await Task.Run(new Action(LoadCatalogData));
                }

                EnvRunModelCollection selectedEnvs = PreRunCollection;
                foreach (EnvRunModel env in selectedEnvs.Where(p => p.bIModel != null))
                {
                    // Same repointing rule as in NavigateToRunSettingsAsync, but without a
                    // surrounding try, so a failure here goes to the outer catch.
                    if (env.bIModel.Id != BIConnectionOne.Id || env.bIModel.ActualUserName != BIConnectionOne.ActualUserName)
                    {
                        env.UserCollection = UserCollectionOne;
                        env.bIModel = BIConnectionOne;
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
            }
        }

        /// <summary>
        /// When IsReload is true, the user is asked to confirm first. Only the OPEN answer keeps
        /// the reload; any other answer falls back to a normal load, which fetches views only when
        /// Catalog_Views is empty. After loading, every rule of every non-null view is fetched for
        /// BIConnectionOne and marked selected. Existing rule selections are therefore reset on
        /// each call.
        /// </summary>
        private async Task LoadCatalogViewsAsync(bool IsReload)
        {
            if (IsReload)
            {
                Is_DialogActive_Message_View = Visibility.Visible;
                Message_Dialog = Selvivik.Entities.Resources.TestPlan_Dialog_Confirm_Reload;
                string text = await WaitForInputDialogResult();
                // For example, a dialog result other than OPEN sets IsReload to false, so the
                // existing views are kept if there are any.
                IsReload = text == Selvivik.Entities.Resources.OPEN;
            }

            try
            {
            await Task.Run(delegate
            {
                // For an unsaved plan nothing is loaded, and the finally block still clears the
                // indicator.
                if (TestPlan.Id <= 0)
                {
                    return;
                }

                Is_BusyModel.SetBusyIndicator(true, "Loading Views...");
                // Environments are fetched only when none are loaded yet; the new collection
                // replaces the old one and a change notification is raised for it.
                if (PreRunCollection.Count() == 0)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");
                    EnvRunModelCollection collection2 = DBHelper.LoadCatalogs(TestPlan, TestPlan.BIModel);
                    PreRunCollection = collection2;
                    OnPropertyChanged(() => PreRunCollection);
                    PreRunCollection = collection2;
                }

                // Rules regression is shown only for these two BISoftware types and is hidden for
                // all others.
                if (TestPlan.BIModel.BI_Type.softwareType == BISoftware.SAC || TestPlan.BIModel.BI_Type.softwareType == BISoftware.DOMO)
                {
                    Rules_regression_Visibility = Visibility.Visible;
                }
                else
                {
                    Rules_regression_Visibility = Visibility.Collapsed;
                }

                // The environment ids are joined with commas; for example, ids 4 and 9 give "4,9",
                // which scopes the catalog-view query.
                string testcaseids = string.Join(",", PreRunCollection.Select((EnvRunModel p) => p.Id).ToList());

                if (IsReload)
                {
                    // A confirmed reload always refetches the views and replaces the current list
                    // on the UI thread.
                    List<Catalog_View> catalog_viewcol2 = DBHelper.LoadCatalogViews(TestPlan, TestPlan.BIModel, testcaseids);
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        Catalog_Views = catalog_viewcol2;
                    });
                }
                else if (Catalog_Views.Count() == 0)
                {
                    List<Catalog_View> catalog_viewcol3 = DBHelper.LoadCatalogViews(TestPlan, TestPlan.BIModel, testcaseids);
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        Catalog_Views = catalog_viewcol3;
                    });
                }

                foreach (Catalog_View vi in Catalog_Views)
                {
                    if (vi == null)
                    {
                        continue;
                    }

                    // Rules are loaded for BIConnectionOne, not for TestPlan.BIModel as the views
                    // are.
                    vi.CatalogRules = DBHelper.LoadCatalogRules(TestPlan, BIConnectionOne, vi.ViewId);
                    vi.CatalogRules.ForEach(delegate(Catalog_Rule r)
                    {
                        // Each rule keeps a back reference to its owning view.
                        r.C_View = vi;
                    });
                    vi.CatalogRules.ForEach(delegate(Catalog_Rule r)
                    {
                        r.IsSelected = true;
                    });
                }

                // FirstOrDefault yields null when there are no views, leaving nothing selected.
                Catalog_Selected_View = Catalog_Views.FirstOrDefault();
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    // The run-settings view is a WPF control, so it is created inside the
                    // dispatched delegate and bound to this view model.
                    View_Columns_Control = new RunSettingView
                    {
                        DataContext = this
                    };
                });
            });
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
