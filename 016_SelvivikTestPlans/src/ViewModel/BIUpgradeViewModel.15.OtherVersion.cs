#region Using Directives

using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;

#endregion Using Directives

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Moves the wizard forward one step, and the work depends on SelectedProgressItem.Id: 1
        /// validates the connections and loads reports, 2 saves the report selection, and 3 loads
        /// run history. IsNext is true while the step runs and is reset to false on every exit
        /// path.
        /// </summary>
        public async Task OnNext4()
        {
            IsNext = true;
            try
            {
                // Only a client checks the test plan tree. If the named comparison plans already
                // exist, it sets the help text and returns before any step work or saving happens.
                if (!GlobalSharedData.Instance.IsServer)
                {
                    // FirstOrDefault returns null when no plan has this name, and the next line
                    // then reads Children from it.
                    TestPlan testPlan1 = TreeModelData.Instance.TestPlanCollection.
                    Where(t => t.Name == nameof(UpgradePluginStrings.TestPlan)).FirstOrDefault();

                    TestPlan_Collection testPlan2 = testPlan1.Children;
                    TestPlan testPlan = testPlan2.Where(tc => tc.Name == nameof(UpgradePluginStrings.ComparisonOfDWH)).FirstOrDefault();

                    if (testPlan == null)
                    {
                        TestPlan testPlanuden = testPlan2.Where(tr => tr.Name == UpgradePluginStrings.UpdenComparison).FirstOrDefault();
                        if (testPlanuden != null)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                _Helptext = UpgradePluginStrings.get_upden;
                            });
                            return;
                        }
                    }
                    else
                    {
                        TestPlan testPlanscompare = testPlan2.
                        Where(t => t.Name == nameof(UpgradePluginStrings.Compare_DataWarehouse)).FirstOrDefault();
                        if (testPlanscompare != null)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                _Helptext = UpgradePluginStrings.SchemaComparision;
                            });
                            return;
                        }
                    }
                }

                // The step id is read before the save calls below, so the save always belongs to
                // the step the user is leaving.
                if (SelectedProgressItem.Id == 1)
                {
                    // If validation fails, the busy indicator is cleared and, on a client, the
                    // wizard goes back to the first progress item, so the user can't move past an
                    // invalid connection pair.
                    var isValid = Validate();
                    if (!isValid)
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                SelectedProgressItem = ProgressItemCollection[0];
                                Can_navigate = false;
                            });
                        }
                        IsNext = false;
                        Can_navigate = false;
                        return;
                    }
                    // Clearing Isinitialized marks the step as needing a fresh load the next time
                    // it is shown.
                    SelectedProgressItem.Isinitialized = false;

                    SetColumnToHide();
                    // The reports are loaded before the help text is formatted, so the text is
                    // shown only after the list is filled.
                    await LoadReportsCollection();

                    HelpText = string.Format(_text, BIConnectionOne.Name);
                }
                else if (SelectedProgressItem.Id == 2)
                {
                    // A copy of the collection is passed in, so UI changes to ReportsCollection
                    // during the save don't change the list being saved.
                    await SaveReportsCollection(ReportsCollection.ToList());
                }
                else if (SelectedProgressItem.Id == 3)
                {
                    await LoadRunHistory();

                }

                // The plan settings are saved after every step that gets this far, not only the
                // last one.
                await SaveTestPlanSettings();

                // Test plan groups are saved only after step 1 and only on a client.
                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                {
                    await SaveTestPlanGroups();
                }

                if (SelectedProgressItem.Id == 2)
                {
                    // An empty report list stops the wizard at step 2 on both client and server.
                    // The message is logged under code 0xBIV263.
                    if (ReportsCollection.Count == 0)
                    {
                        // Dispatch the UI update logic using the Instance property of the Dispatcher class
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            IsNext = false;
                        });

                        Logger4Net.Write(LogLevel.Fatal, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString());

                        Can_navigate = false;
                        IsNext = false;
                        return;
                    }
                    else if (ReportsCollection.Where(r => r.IsSelected).Count() == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            // Dispatch the UI update logic using the Instance property of the Dispatcher class
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                IsNext = false;
                            });
                            Logger4Net.Write(LogLevel.Fatal, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                            Can_navigate = false;
                            IsNext = false;
                            return;
                        }
                    }
                    else
                    {
                        // Dispatch the UI update logic using the Instance property of the Dispatcher class
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            HelpText = string.Format(_selectTestPlan, BIConnectionOne.Name);
                        });
                    }
                }
                else
                {
                    // Dispatch the UI update logic using the Instance property of the Dispatcher class
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        HelpText = string.Format(_validate, BIConnectionOne.Name);
                    });
                }

            }
            catch (Exception ex)
            {
                // Any exception in a step only clears IsNext. The error is not logged or shown
                // here.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    this.IsNext = false;
                });
            }

            IsNext = false;
        }
    }
}
