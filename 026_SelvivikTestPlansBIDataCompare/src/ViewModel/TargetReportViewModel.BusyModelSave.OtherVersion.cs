/*
 * Saves the target report step. CreateBusyModel runs on the client only: it validates, pushes the
 * selected ids to the ETL side, then saves the background pages and the test case's pages off the
 * UI thread, and clears the busy indicator however it ends. SaveData inserts or updates the pages
 * depending on whether the test case already has an id. Validation saves the test plan itself. It
 * chooses Add or Update by whether the plan's suite is already in the shared tree, raises the save
 * event before writing to the database, and afterwards pushes the reloaded settings and plan into
 * the current step's parameters.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Telerik.Windows.Controls;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
   

    public partial class TargetReportViewModel
    {
        /// <summary>
        /// The type argument is compared by its string form. When validation fails and the caller
        /// passed "SAVE", the method returns without an alert; any other value shows the validation
        /// text. On the server nothing runs except the finally block.
        /// </summary>
        private async void CreateBusyModel(object type)
        {
            try
            {
                if (!GlobalSharedData.Instance.IsServer)
                {

                    // A non-empty message means validation failed. The early return still passes
                    // through finally, so the busy indicator is reset and the not-busy event is
                    // raised.
                    var msg = Validate_Details();
                    if (!String.IsNullOrEmpty(msg))
                    {
                        if (type.ToString() != "SAVE")
                        {
                            RadWindow.Alert(
                             new DialogParameters()
                             {
                                 Content = new TextBlock
                                 {
                                     MaxWidth = 350,
                                     TextWrapping = TextWrapping.Wrap,
                                     Text = msg.ToString()
                                 },
                                 Header = "Alert",
                                 Owner = Application.Current.MainWindow
                             }
                         );
                        }
                        return;
                    }


                    // The selected test case and component ids must reach the ETL report before
                    // any page is saved. A false result stops the save after an alert, and no
                    // pages are written.
                    var result = SetTargetDetailsForReportToEtl();
                    if (!result)
                    {
                        RadWindow.Alert(
                               new DialogParameters()
                               {
                                   Content = new TextBlock
                                   {
                                       MaxWidth = 350,
                                       TextWrapping = TextWrapping.Wrap,
                                       Text = "Selected Test Case Id or Component Id not saved.".ToString()
                                   },
                                   Header = "Alert",
                                   Owner = Application.Current.MainWindow
                               }
                       );
                        return;
                    }

                    Logger4Net.Write(LogLevel.Debug, "Save selected pages on save action.");

                    // Set only after both checks pass, so a failed validation never shows the
                    // saving message. The finally block turns it off again.
                    this.Is_BusyModel.SetBusyIndicator(true, "Saving pages on save action.. Please wait...");

                    // The two awaits run one after the other, so background pages are saved before
                    // SaveData writes the test case's pages. Task.Run unwraps the returned task,
                    // so each await waits for the inner work to finish.
                    await Task.Run(() => SaveBackgroundPages());

                    await Task.Run(() => SaveData());
                }
            }
            catch (Exception Exception)
            {
                // Any failure in validation or saving is only logged. Control then falls to
                // finally, so the caller sees no exception.
                Logger4Net.WriteException(Exception);

            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
                // Raised on every path, including server mode and early returns, so listeners
                // always get a matching IsBusy = false for this plan.
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs()
                {
                    Data = this.Test_Plan,
                    IsBusy = false
                });

            }

        }

        /// <summary>
        /// TestCaseId selects the database call: 0 means the test case is new and its pages are
        /// inserted, and a positive id means the existing rows are updated. A negative id matches
        /// neither branch, yet Has_UnsavedData is still cleared.
        /// </summary>
        private async Task SaveData()
        {
            // When called from CreateBusyModel this runs on a thread-pool thread, and the culture
            // settings are applied before any database call.
            ConfigurationHelper.SetCultureSettings();

            if (this.DataCompare_Model.TestCaseId == 0)
            {
                DBHelper.SavePages(this.Test_Plan, this.DataCompare_Model);
            }
            else if (this.DataCompare_Model.TestCaseId > 0)
            {
                DBHelper.UpdatePages(this.Test_Plan, this.DataCompare_Model);
            }

            this.Test_Plan.Has_UnsavedData = false;

        }

        private async Task Validation()
        {
            ConfigurationHelper.SetCultureSettings();

            // Cleared first and set back to true only after the database write. If the plan is
            // null, the code runs on the server, or the write throws, the step stays marked
            // unsaved.
            this.CurrentStep_Mapping.IsSaved = false;


            if (this.Test_Plan != null && !GlobalSharedData.Instance.IsServer)
            {

                this.Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");


                // The current settings are serialized into the plan before saving, so the database
                // copy carries them. They are read back from this same string once the save is
                // done.
                this.Test_Plan.Settings = this.Settings.ToString();

                Logger4Net.Write(LogLevel.Debug, "Saving test plan Data.");

                this.Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");


                TestPlanActionDetails g_action = new TestPlanActionDetails();

                g_action.TPAction = TestPlanAction.Save;

                g_action.TestPlan = this.Test_Plan;

                // The project is found by the plan's project id. Its children are then searched
                // for the plan's suite id. A suite missing from the tree means the plan has never
                // been saved, which selects the Add path below.
                var proectModel = TreeModelData.Instance.TestPlanCollection.Where(project => project.Id == this.Test_Plan.ProjectDetails.ProjectId).FirstOrDefault();

                var tsModel = proectModel.Children.Where(suite => suite.Id == this.Test_Plan.TestSuiteDetails.TS_Id).FirstOrDefault();

                if (tsModel == null)
                {
                    g_action.TPAction = TestPlanAction.Add;

                    // Listeners get the Add action before the row is written, so the tree can show
                    // the new plan, with Scrolled_item set to 1.
                    EventsHandler.RaiseOnSave(this.Test_Plan,
                        new CommonEventArgs()
                        {
                            Data = g_action,
                            Scrolled_item = 1
                        });


                    TestPlanManager.SaveToDataBase(this.Test_Plan);

                }
                else
                {
                    // The suite already exists in the tree, so the same event is raised with
                    // Update and the existing database record is overwritten.
                    g_action.TPAction = TestPlanAction.Update;

                    EventsHandler.RaiseOnSave(this.Test_Plan,
                        new CommonEventArgs()
                        {
                            Data = g_action,
                            Scrolled_item = 1
                        });

                    TestPlanManager.UpdateToDatabase(this.Test_Plan);

                }
                this.CurrentStep_Mapping.IsSaved = true;

                this.Is_BusyModel.ChangeMessage("Saved test plan data..");

                // The settings object is reloaded from the string stored at the start. The step's
                // TestPlan and Settings parameters are then replaced, so later steps read the
                // saved state.
                this.Settings.LoadSettings(this.Test_Plan.Settings.ToString());

                this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, this.Test_Plan);

                this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, this.Settings);

            }

        }
    }
}
