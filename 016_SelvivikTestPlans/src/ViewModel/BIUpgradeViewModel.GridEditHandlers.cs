/*
 * Handles grid edit events for the plan shown in this view model. Most handlers first check that
 * the event's plan has this TestPlan's Id and that the selected tab shows a plan with the same
 * name; otherwise they do nothing. Matching events can run setreadonly or changeissue_triage on
 * the thread pool, rebuild a report's parameters, or store a new description or disposition
 * through DBHelper. The save handlers store the plan settings and sometimes the plan groups. The
 * handlers are async void; those with a try/catch log failures instead of throwing them.
 */
#region Using directives

using System;
using System.Linq;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Logger4Net = Selvivik.Common.Logging.Logger4Net;

#endregion

namespace Selvivik.TestPlans.ViewModel;

using Task = System.Threading.Tasks.Task;

public partial class BIUpgradeViewModel : SchedulerViewModelBase
{
    /// <summary>
    /// Unlike the guarded handlers, this has no try/catch, so an exception from
    /// ResultsSelectionAction is raised on the caller's synchronization context.
    /// </summary>
    private async void OnResultsSelection(string obj)
    {
        await ResultsSelectionAction(obj);
    }

    private async void Copybtn(Selvivik.Common.Events.CommonEventArgs e)
    {
        try
        {
            // A Plan that is not a TestPlan makes this cast throw, and a null Plan makes plan.Id
            // throw; the catch logs both.
            var plan = (TestPlan)e.Plan;
            // FirstOrDefault gives null when no tab is selected, and the check below then rejects
            // the event.
            var tab = Selvivik.Data.TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
            if (plan.Id == this.TestPlan.Id && tab != null && tab.TestPlan.Name == this.TestPlan.Name)
            { 
                // Awaiting the Task.Run task brings any exception from setreadonly back here to be
                // logged.
                await Task.Run(() => this.setreadonly());
            }
        }
        catch (Exception ex)
        {
            Logger4Net.WriteException(ex);
        }
    }

    private async void Cutbtn(Selvivik.Common.Events.CommonEventArgs e)
    {
        try
        {
            var plan = (TestPlan)e.Plan;
            var tab = Selvivik.Data.TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
            if (plan.Id == this.TestPlan.Id && tab != null && tab.TestPlan.Name == this.TestPlan.Name)
            {
                await Task.Run(() => this.setreadonly());
            }
        }
        catch(Exception ex)
        {
            Logger4Net.WriteException(ex);
        }
    }

    private async void Pastebtn(CommonEventArgs e)
    {
        try
        {
            var plan = (TestPlan)e.Plan;
            var tab = Selvivik.Data.TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
            if (plan.Id == this.TestPlan.Id && tab != null && tab.TestPlan.Name == this.TestPlan.Name)
            {
                // Only the top-level items of ReportsCollection are searched by TestCaseId; with
                // no match nothing is rebuilt.
                var model = ReportsCollection.Where(r => r.TestCaseId == e.Id).FirstOrDefault();
                if (model != null)
                {
                    // Is_New is true only while CreateParameterCollection runs; if that call
                    // throws, it is not set back to false.
                    model.Is_New = true;
                    await CreateParameterCollection(model);
                    model.Is_New = false;
                }
            }
        }
        catch (Exception ex)
        {
            Logger4Net.WriteException(ex);
        }
    }

    private async void SelectNewAction(CommonEventArgs e)
    {
        try
        {
            var plan = (TestPlan)e.Plan;
            var tab = Selvivik.Data.TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
            if (plan.Id == this.TestPlan.Id && tab != null && tab.TestPlan.Name == this.TestPlan.Name)
            {
                var model_id = e.Id;
                // A null Tag carries no new value, so nothing is changed or saved.
                if (!(e.Tag is null))
                {
                    if (e.Is_description)
                    {
                        //update report
                        var model = this.ReportsCollection.Where(r => r.TestCaseId == model_id).FirstOrDefault();
                        if (model == null)
                        {
                            // Elements of ReportsCollection are themselves sequences, so
                            // SelectMany reaches nested items. If both searches fail, model is
                            // null, the next line throws, and the catch logs it.
                            model = this.ReportsCollection.SelectMany(r => r).Where(s => s.TestCaseId == model_id).FirstOrDefault();
                        }
                        // The text is trimmed before it is stored, so a Tag of "  Passed " is
                        // saved as "Passed".
                        model.Description = e.Tag.ToString().Trim();
                        model.IsDirty = true;
                        DBHelper.UpdateReports(this.TestPlan, model);
                        // The change notification is raised after the database update, so a failed
                        // update leaves the bound view unrefreshed.
                        OnPropertyChanged(() => ReportsCollection);
                    }
                    else
                    {
                        //update disposition
                        var model = this.RunModelCollection.Where(r => r.Id == model_id).FirstOrDefault();
                        if (model == null)
                        {
                            // Same two-step search as for reports, matching run Ids.
                            model = this.RunModelCollection.SelectMany(r => r).Where(s => s.Id == model_id).FirstOrDefault();
                        }
                        model.Disposition = e.Tag.ToString().Trim();
                        DBHelper.UpdateTestCaseRuns(this.TestPlan, this.BIConnectionOne, model);
                        OnPropertyChanged(() => RunModelCollection);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger4Net.WriteException(ex);
        }
    }

    private async void Savecommand()
    {
        await SaveTestPlanSettings();
    }

    private async void saveaction(CommonEventArgs e)
    {
        // getsave_details runs on the thread pool, and nothing here catches its exceptions.
        await Task.Run(() => this.getsave_details());
    }

    private async void globalsave(CommonEventArgs e)
    {
        // Savecommand is async void and is not awaited, but SaveTestPlanSettings never awaits,
        // so its save ends before the call below starts: the settings are saved twice in turn.
        Savecommand();
        await SaveTestPlanSettings();

        // Groups are saved only for progress item 1 on a client, not when running as server.
        if (SelectedProgressItem.Id == 1)
        {
            if (!GlobalSharedData.Instance.IsServer)
            {
                await SaveTestPlanGroups();
            }
        }
    }

    private async void IssueTriaged(CommonEventArgs e)
    {
        try
        {
            var plan = (TestPlan)e.Plan;
            var tab = Selvivik.Data.TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
            if (plan.Id == this.TestPlan.Id && tab != null && tab.TestPlan.Name == this.TestPlan.Name)
            {
                // Passes true to changeissue_triage on a thread-pool thread; exceptions come back
                // through the await and are logged.
                await Task.Run(() => this.changeissue_triage(true));
            }
        }
        catch(Exception ex)
        {
            Logger4Net.WriteException(ex);
        }
    }
}
