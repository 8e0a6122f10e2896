/*
 * Loads, selects and saves the Run step's data for one test plan. ExecuteLoaded reads the plan and
 * settings from the current step's parameters, then runs LoadData on a worker thread. LoadData
 * marks the subject area types named in the settings as selected, writes that collection back to
 * the step parameters, and builds the subject area collection and saved test cases. Off the
 * server, the save handlers persist the plan and raise events. A disposition change rewrites one
 * run row and stores it in the database.
 */
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model;
using System.Windows.Controls;
using System.Windows;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        private void LoadData()
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");
            SubjectArea_Collection_Main = new SubjectAreaItemCollection();

            
            CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_Collection, SubjectArea_Collection);
          


            // Empty entries are dropped, so "A,,B" gives two names and an empty setting gives
            // none.
            string[] SubjectAreaType_Selected_array = Settings.SubjectAreaTestType_Selected.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            SubjectAreaTestType_Collection = new SubjectAreaTestTypeCollection();
            // The collection the Subject Areas step put in the step parameters replaces the one
            // just created; a Run opened before that step keeps the new one (every type).
            SubjectAreaTestType_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.SubjectArea_type_Collection) as SubjectAreaTestTypeCollection ?? SubjectAreaTestType_Collection;

            // Selections are cleared only when the settings name at least one type; otherwise the
            // incoming flags stay as they are.
            if (SubjectAreaType_Selected_array.Length > 0)
            {
                foreach (var model in SubjectAreaTestType_Collection)
                {
                    model.Is_Selected = false;

                }

            }

            // Names that match no type are skipped, and a repeated name only sets the same flag
            // again; the match compares each type's ToString.
            foreach (string s in SubjectAreaType_Selected_array)
            {
                if (SubjectAreaTestType_Collection.Where(r => r.SubjectArea_type.ToString() == s).FirstOrDefault() != null)
                {
                    SubjectAreaTestType_Collection.Where(r => r.SubjectArea_type.ToString() == s).FirstOrDefault().Is_Selected = true;
                }

            }

            // Writing the collection back lets later steps read these selections.
            CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_type_Collection, SubjectAreaTestType_Collection);

            CreateSubjectAreaCollection();

            

            LoadSavedTestCases();
        }

        private async Task ReloadData()
        {
            await CreateSubjectAreaRunCollection();
        }


        /// <summary>
        /// Because the method is async void, exceptions are caught here; the finally block always
        /// clears the busy indicator and raises busy false, even on the server, where neither was
        /// set.
        /// </summary>
        private async void ExecuteCheckBiTypeSelected(bool v)
        {
            try
            {
                if (!GlobalSharedData.Instance.IsServer)
                {
                    Logger4Net.Write(LogLevel.Debug, "Save test plan details on save action.");
                    Is_BusyModel.SetBusyIndicator(true, "Saving test plan details on save action.. Please wait...");

                    TestPlan data = Test_Plan;
                    var arg = new CommonEventArgs
                    {
                        Data = Test_Plan,
                        IsBusy = true
                    };

                    EventsHandler.RaiseOnBusyCursorChanged(data, arg);
                    await SaveTestPlanData();
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
            }

        }

        private async void ExecuteSaveSettings(bool v)
        {
            try
            {
                if (!GlobalSharedData.Instance.IsServer)
                {
                    // The notify event is raised only after the save completes; if the save
                    // throws, nothing is raised and the error is logged twice.
                    await SaveTestPlanData();

                    var arg = new CommonEventArgs();
                    arg.Tag = Notify;
                    arg.Plan = Test_Plan;
                    EventsHandler.RaiseOnNotifySave(this, arg);
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
                Logger4Net.Write(LogLevel.Error, exp.Message.ToString());
            }
        }


        async void ExecuteLoaded(object obj)
        {
            Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            // Settings must be loaded before LoadData runs, since LoadData reads
            // SubjectAreaTestType_Selected from them.
            Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
             // LoadData runs on the thread pool, and this async void handler returns to its caller
             // at the await.
             await Task.Run(LoadData);
        }

        public void ExecuteDispositionChanged(CommonEventArgs args)
        {
            try
            {
                // Only events for this plan are handled; if args.Plan is not a TestPlan, the cast
                // throws and the catch logs it.
                if(((TestPlan)args.Plan).Id == Test_Plan.Id)
                {
                    // Events with a null tag or marked as description changes are ignored.
                    if (args.Tag != null && !args.Is_description)
                    {
                        // The first run whose TcRunId equals args.Id gets the trimmed tag as its
                        // disposition, so " X " is stored as "X".
                        var model = SubjectAreaRun_Collection.Where(r => r.TcRunId == args.Id).FirstOrDefault();
                        model.Disposition = args.Tag.ToString().Trim();

                        
                        DBHelper.UpdateTestCaseRun(model, model.BI_Model, Test_Plan);
                        // The whole collection is announced as changed after the database update
                        // so bound views refresh.
                        OnPropertyChanged(() => SubjectAreaRun_Collection);
                    }
                }
                

            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }
        }
    }


}
