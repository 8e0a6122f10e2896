/*
 * Runs the Next and Finish steps of the physical query test plan wizard. Both steps first run
 * Savecommand when the breadcrumb flag is set, show a busy indicator, and save the plan settings.
 * On progress step 1 outside server mode they also save the groups. Next points each test case
 * back at the plan's BIModel, then loads or saves the report collection and checks that test cases
 * exist and are selected before handing over to CheckTestData. CheckTestData may ask the user to
 * confirm missing benchmark data, then saves the plans and selects the next step. In server mode
 * no dialogs are shown.
 */
using Selvivik.CommonControls.Model.PhysicalQuery;
using EStatus = Selvivik.CommonControls.Model.PhysicalQuery.EStatus;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Data;
using Selvivik.Lib;
using Selvivik.Entities;
using System;
using System.Linq;
using System.Windows;
using Selvivik.Common.Logging;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// BIPhysicalQueryViewModel
    /// </summary>
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {

        /// <summary>
        /// On any check that fails, IsNext and Can_navigate are set to false. The finally block
        /// clears the busy indicator on every exit path, including early returns and caught
        /// exceptions.
        /// </summary>
        public async Task Next()
        {
            try
            {
                // Navigation stops unless Savecommand returns true, so both false and null end the
                // method here.
                if(Is_BreadCrumClick == true)
                {
                   var result = Savecommand(null);
                    if (result != true)
                        return;
                }
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                await SaveTestPlanSettings();

                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                {
                    await this.SaveTestPlanGroups();
                }

                foreach (var model in PhyQuery_ModelCollection.Where(b => b.BIModel != null))
                {
                    // A test case whose BIModel Id differs from the plan's is matched again inside
                    // the user collection built from the plan's Mapping. It matches by Id first
                    // and then by Name, so if neither matches, BIModel ends up null. Exceptions
                    // from the lookup are swallowed and the loop goes on.
                    if (model.BIModel.Id != this.TestPlan.BIModel.Id)
                    {
                        var biModel = this.TestPlan.BIModel;
                        model.UserCollection = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                        try
                        {
                            if (model.UserCollection != null)
                                model.BIModel = model.UserCollection.Where(u => u.Id == biModel.Id).FirstOrDefault();
                            if (model.BIModel == null)
                                model.BIModel = model.UserCollection.Where(u => u.Name == biModel.Name).FirstOrDefault();
                        }
                        catch
                        {
                        }
                    }
                }

                // A saved plan (Id > 0) with no test cases in memory loads them instead of saving.
                // Otherwise the save runs inline in server mode and on a pool thread in client
                // mode. Either way it works on a ToList copy of the collection.
                if (this.TestPlan.Id > 0 && PhyQuery_ModelCollection.Count <= 0)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");
                    await this.LoadReportsCollection();
                }
                else if (GlobalSharedData.Instance.IsServer)
                {
                    SaveReportsCollection(this.PhyQuery_ModelCollection.ToList());
                }
                else
                {
                    await Task.Run(() => this.SaveReportsCollection(this.PhyQuery_ModelCollection.ToList()));
                }                
                // The collection is checked after the load or save. On a client, an empty
                // collection shows a message and blocks navigation from within the dispatched
                // call.
                if(PhyQuery_ModelCollection.Count()==0)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindowConfirmation.Show(string.Format("Please Add atleast One PhysicalQuery Test Case Or Update The Selected PhysicalQuery Test Case for Additional or Remaining Folders"), MessageBoxButton.OK, MessageBoxImage.Information);
                            IsNext = false;
                            Can_navigate = false;
                        });
                    }
                }
                else
                {
                    // When no test case is selected, the message is always logged but shown only
                    // on a client.
                    if (PhyQuery_ModelCollection.Where(b => b.IsSelected).Count() == 0)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() => RadWindowConfirmation.Show(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString(), MessageBoxButton.OK, MessageBoxImage.Information));
                        }
                        Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                        Is_BusyModel.SetBusyIndicator(false);
                        IsNext = false;
                        Can_navigate = false;
                        return;
                    }
                    // The dispatched lambda starts CheckTestData, which Next does not await. The
                    // finally block can therefore clear the busy indicator while the check is
                    // still running.
                    ApplicationDispatcher.Instance.Dispatch(() => CheckTestData());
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
        /// Uses the same preamble as Next. It then saves the plans on a pool thread and calls
        /// OnSave through the dispatcher, without checking or reloading the test cases.
        /// </summary>
        public async Task Finish()
        {
            try
            {
                if (Is_BreadCrumClick == true)
                {
                    var result = Savecommand(null);
                    if (result != true)
                        return;
                }
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                await SaveTestPlanSettings();

                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                {
                    await this.SaveTestPlanGroups();
                }
                await Task.Run(() => SaveTestPlans());
                ApplicationDispatcher.Instance.Dispatch(() => OnSave(null));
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


        public async Task CheckTestData()
        {
            bool exit = false;
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                // A case counts when none of its three benchmark statuses is past Current and it
                // has no benchmark data at all. For example, statuses Current, NotStarted and
                // NotStarted with three null data fields gives a count of 1, which triggers the
                // prompt.
                int count = PhyQuery_ModelCollection.Where(b => (b.REPORTXML_BENCHMARK_STATUS == EStatus.NotStarted || b.REPORTXML_BENCHMARK_STATUS == EStatus.Current)
                        && (( b.PHYQUERY_BENCHMARK_STATUS == EStatus.NotStarted || b.PHYQUERY_BENCHMARK_STATUS == EStatus.Current)
                        && ( b.LOGQUERY_BENCHMARK_STATUS == EStatus.NotStarted || b.LOGQUERY_BENCHMARK_STATUS == EStatus.Current))
                        && b.ReportXML_benchmarkData == null && b.PhyQuery_benchmarkData == null && b.LogQuery_benchmarkData == null).Count();

                if (count > 0)
                {
                    // In server mode the short-circuit skips the dialog and treats the prompt as
                    // confirmed.
                    var Result = GlobalSharedData.Instance.IsServer || RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV025").ToString());
                    Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV025").ToString());
                    if (!Result)
                    {
                        exit = true;
                        IsNext = false;
                        Can_navigate = false;
                    }
                }
            });
            // The exit flag carries a declined prompt out of the dispatched lambda, so the plans
            // are neither saved nor advanced.
            if (exit)
                return;
            // The plans are saved on a pool thread before the next step is selected through the
            // dispatcher.
            await Task.Run(() => SaveTestPlans());
            ApplicationDispatcher.Instance.Dispatch(() => NextSelect(null));
        }
    }
}
