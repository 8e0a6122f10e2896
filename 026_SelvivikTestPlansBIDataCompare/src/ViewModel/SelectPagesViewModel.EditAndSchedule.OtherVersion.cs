/*
 * Handles the edit, save and parameter-window actions for the pages of a test plan's data-compare
 * steps. The event handlers first compare the plan id with TestPlan_Details, so only the view
 * model for that plan reacts. Saving runs in a fixed order: store the incoming model in the
 * current step's parameters, validate it, raise the DC-save event and stop if a listener reports
 * an error, insert or update the pages, then run the mapping steps on the thread pool and publish
 * the step. Each action that turns on the busy indicator and busy cursor turns both off again in
 * its finally block, including after early returns.
 */
using System;
using System.Data;
using System.IO.Packaging;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;
using System.Windows;
using Selvivik.Common;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;
using System.Diagnostics.Eventing.Reader;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Selvivik.CommonControls.Views;
using PageParameters = Selvivik.CommonControls.Views.PageParameters;
namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, Selvivik.Entities.IViewModel
    {
        #region DB

        /// <summary>
        /// Reacts to an edit event for one page. It finds the page in DataCompareModel_Collection
        /// by TestCaseId and rebuilds the page's target or source parameter collection, depending
        /// on e.Is_target. Events for other plans, or for ids that are not in the collection, are
        /// ignored.
        /// </summary>
        private async void SelectPages_EditAction(object sender, CommonEventArgs e)
        {
            try
            {
                // The plan travels as an object and is cast back to TestPlan so its Id can be
                // compared. Events raised for any other open plan return here.
                if (((Selvivik.Entities.TestPlan)(object)e.Plan).Id != TestPlan_Details.Id)
                    return;

                // If several pages share the same TestCaseId, FirstOrDefault picks the first one.
                DataCompareModel? item = DataCompareModel_Collection.Where(x => x.TestCaseId == e.Id).FirstOrDefault();

                if (item == null)
                    return;

                // Is_New is set to true just before the parameter collection is rebuilt and set
                // back to false after that rebuild completes.
                item.Is_New = true;

                if (e.Is_target)
                    await CreateTargetParameterCollection(item);
                else
                    await CreateSourceParameterCollection(item);

                item.Is_New = false;
            }
            catch (Exception ex)
            {
                // The handler is async void, so the exception is logged here and not rethrown. The
                // code that raised the event sees no error.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Handles the schedule-save event. e.Data carries the page model to persist, and sender
        /// must be the TestPlan, because its Id is compared with the current plan.
        /// </summary>
        private async void HandleSchedule_Save(object sender, CommonEventArgs e)
        {
            if (((Selvivik.Entities.TestPlan)sender).Id != TestPlan_Details.Id)
                return;

            try
            {
                // Server instances return here, as does a view already in page-control mode. The
                // finally block still clears the busy indicator and the cursor.
                if (Selvivik.Common.GlobalSharedData.Instance.IsServer)
                {
                    return;
                }
                if (Is_PageControl)
                {
                    return;
                }
                Logger4Net.Write(LogLevel.Debug, "Save selected pages on save action.");
                Is_BusyModel.SetBusyIndicator(true, "Saving pages on save action.. Please wait...");
                var plan = TestPlan_Details;
                CommonEventArgs? args = new CommonEventArgs();
                args.Data = TestPlan_Details;
                args.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(plan, args);


                // The incoming model is written to the step parameters first, and the checks below
                // read it back from there. After Is_PageControl is set, later save events return
                // at the check above for as long as it stays true.
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, e.Data!);
                Is_PageControl = true;
                DataCompareModel currentModel = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
                // Only a model whose DefaultFormat is "DATA" in any letter case, for example
                // "Data", needs a source and non-empty column mappings on both sides. Models with
                // other formats go straight to validation.
                if(currentModel.DefaultFormat.ToUpper().Equals("DATA"))
                {
                    if (currentModel.Source_Name == string.Empty && dc_model.Source_Path == string.Empty)
                        return;

                    if (currentModel.Source_ColumnMapping_Col.Count <= 0 || currentModel.Target_ColumnMapping_Col.Count <= 0)
                        return;
                }
                DataCompareModel? savedModel = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;

                // If Validate_Details returns a non-empty message, the save is dropped without
                // anything being written.
                string error = Validate_Details(savedModel);
                if (!String.IsNullOrEmpty(error))
                    return;
                
                // Listeners receive Close = true. A listener that sets got_error stops the save
                // before the pages are stored.
                CommonEventArgs? retArgs = new CommonEventArgs() { Close = true };
                
                EventsHandler.RaiseOnDCSave(TestPlan_Details, retArgs);

                if (retArgs.got_error)
                    return;
                // A TestCaseId of 0 means the page has not been stored yet, so it is inserted. A
                // positive id is updated. A negative id takes neither branch.
                if (savedModel.TestCaseId == 0)
                {
                    DBHelper.SavePages(TestPlan_Details, savedModel);
                }
                else if (savedModel.TestCaseId > 0)
                {
                    DBHelper.UpdatePages(TestPlan_Details, savedModel);
                }
                
                // After the pages are stored, the step parameter is replaced with a new, empty
                // DataCompareModel instead of keeping the saved one.
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, new DataCompareModel());
                CurrentStep.NavigateToName = "ADD REPORTS";
                // The three mapping steps run on the thread pool one after another. Each is
                // awaited, so they never overlap, and the step is published only after all three
                // have finished.
                await Task.Run(CreateCustomFields);
                await Task.Run(SourceFieldMapping);
                await Task.Run(ValuesMapping);
                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                // The page collection is attached to the step parameters only after the step has
                // been published.
                CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel_Collection, DataCompareModel_Collection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs() { Data = TestPlan_Details, IsBusy = false });
            }
        }
        
        /// <summary>
        /// Opens the edit window for one page. A click is refused while another operation is busy.
        /// Otherwise the model is stored first, as an insert or an update chosen by TestCaseId, and
        /// only a model with a positive id gets a modal RadWindow. The window's content is chosen
        /// by the BI software type of the target connection.
        /// </summary>
        private async void Edit_DC_Click(object item)
        {
            bool busyRefused = false;
            try
            {
                if (Is_BusyModel.IsBusy)
                {
                    busyRefused = true;
                    ApplicationDispatcher.Instance.Dispatch(() => { MessageBox.Show("Operation is already in progress. Try after \nsometime"); }); return;
                }
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                var plan = TestPlan_Details;
                CommonEventArgs? args = new CommonEventArgs();
                args.Data = TestPlan_Details;
                args.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(plan, args);

                // The command parameter is expected to be a DataCompareModel.
                DataCompareModel? TargetModel = item as DataCompareModel;
                if (TargetModel.TestCaseId == 0)
                {
                    DBHelper.SavePages(TestPlan_Details, TargetModel);
                }
                else if (TargetModel.TestCaseId > 0)
                {
                    DBHelper.UpdatePages(TestPlan_Details, TargetModel);
                }

                // TestCaseId is read again after the save calls. A model whose id is still 0 at
                // this point opens no window, and the finally block clears the busy state.
                if (TargetModel.TestCaseId > 0)
                {
                    RadWindow window = new RadWindow();
                    window.Header = "Edit Page Parameters";
                    window.Height = 650;
                    window.Width = 680;
                    window.Owner = Application.Current.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.ResizeMode = ResizeMode.NoResize;
                    window.VerticalAlignment = VerticalAlignment.Top;

                    // The target parameter collection is built before any control is created. Each
                    // control gets this view model as its DataContext and has Is_target set to
                    // true, so it binds to the collection that was just built.
                    await CreateTargetParameterCollection(TargetModel);
                    // Business Objects and Power BI targets use the generic PageParameters
                    // control.
                    if (TargetModel.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS || TargetModel.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.POWER_BI)
                    {
                        PageParameters BOControl = new PageParameters
                        {
                            DataContext = this
                            , Id = TargetModel.TestCaseId
                            , Plan = TestPlan_Details
                            , Model_Type = TargetModel.Model_type
                            , Is_target = true
                        };
                        window.Content = BOControl;
                        
                    }
                    else if (TargetModel.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        if (TargetModel.Model_type == BIModelType.Dashboard || TargetModel.Model_type == BIModelType.WorkSpace)
                        {
                            if (TargetModel.BICONN_ID_TWO.sap_bi_sdk_type.softwareType == SAPSdkType.Java)
                            {

                                SAPPageParameters Sapreports = new SAPPageParameters
                                {
                                    DataContext = this
                                    , Id = TargetModel.TestCaseId
                                    , Plan = TestPlan_Details
                                    , Model_Type = TargetModel.Model_type
                                    , Is_target = true
                                };
                                window.Content = Sapreports;
                            }
                        }

                        if (TargetModel.Model_type == BIModelType.Dashboard || TargetModel.Model_type == BIModelType.WorkSpace)
                        {
                            if (TargetModel.BICONN_ID_TWO.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                            {
                                SAPRestPageParameters Sapreports = new SAPRestPageParameters
                                {
                                    DataContext = this

                                    , Id = TargetModel.TestCaseId
                                    , Plan = TestPlan_Details
                                    , Model_Type = TargetModel.Model_type
                                    , Is_target = true
                                };
                                window.Content = Sapreports;
                            }

                        }

                        if (TargetModel.Model_type == BIModelType.CrystalReport)
                        {
                            SAPCrystalPageParameters Sapreports = new SAPCrystalPageParameters
                            {
                                DataContext = this
                                , Id = TargetModel.TestCaseId
                                , Plan = TestPlan_Details
                                , Model_Type = TargetModel.Model_type
                                , Is_target = true
                            };
                            window.Content = Sapreports;
                        }
                    }
                    else if (TargetModel.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        // Cognos targets get their own parameter control and a taller window of
                        // 700 instead of the default 650.
                        CognosPageParameters coginos = new CognosPageParameters
                        {
                            DataContext = this
                            , Id = TargetModel.TestCaseId
                            , Plan = TestPlan_Details
                            , Model_Type = TargetModel.Model_type
                            , Is_target = true
                        };
                        window.Height = 700;
                        window.Content = coginos;
                    }
                    else if (TargetModel.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.POWER_BI)
                    {

                        PageParameters jasper = new PageParameters
                        {
                            DataContext = this
                            , Id = TargetModel.TestCaseId
                            , Plan = TestPlan_Details
                            , Model_Type = TargetModel.Model_type
                            , Is_target = true
                        };
                        window.Content = jasper;
                    }
                    else if (TargetModel.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        // MicroStrategy targets are shown with BIPPageParameters.
                        BIPPageParameters micro = new BIPPageParameters
                        {
                            DataContext = this
                            , Id = TargetModel.TestCaseId
                            , Plan = TestPlan_Details
                            , Model_Type = TargetModel.Model_type
                            , Is_target = true
                        };
                        window.Content = micro;
                    }

                    else if (TargetModel.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.msreports)
                    {
                        // MS report targets get a shorter window of 600.
                        MSPageParameters mspage = new MSPageParameters
                        {
                            DataContext = this
                            , Id = TargetModel.TestCaseId
                            , Plan = TestPlan_Details
                            , Model_Type = TargetModel.Model_type
                            , Is_target = true
                        };
                        window.Height = 600;
                        window.Content = mspage;
                    }
                    // ShowDialog blocks until the window closes, so the busy indicator and cursor
                    // stay on for as long as the window is open.
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The busy reset goes through the dispatcher because the method may resume off the
                // UI thread. A refused click leaves the running operation's busy state alone.
                if (!busyRefused)
                {
                    ApplicationDispatcher.Instance.Dispatch(() => { Is_BusyModel.SetBusyIndicator(false); });
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs() { Data = TestPlan_Details, IsBusy = false });
                }
            }

        }

        /// <summary>
        /// Reruns only ValuesMapping and then SourceFieldMapping, in the reverse order from the
        /// schedule save. It does no validation, no database write and no CreateCustomFields step.
        /// </summary>
        private async void Save_Click(object item)
        {
            try
                {
                    // Server instances return before the indicator is set, but the finally block
                    // still runs and clears the busy state.
                    if (Selvivik.Common.GlobalSharedData.Instance.IsServer)
                    {
                        return;
                    }
                    Logger4Net.Write(LogLevel.Debug, "Save selected pages on save action.");
                    Is_BusyModel.SetBusyIndicator(true, "Saving pages on save action.. Please wait...");
                    var plan = TestPlan_Details;
                    CommonEventArgs? args = new CommonEventArgs();
                    args.Data = TestPlan_Details;
                    args.IsBusy = true;
                    EventsHandler.RaiseOnBusyCursorChanged(plan, args);

                    // Each mapping is awaited in turn on the thread pool, so SourceFieldMapping
                    // starts only after ValuesMapping has finished.
                    await Task.Run(ValuesMapping);
                    await Task.Run(SourceFieldMapping);

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs() { Data = TestPlan_Details, IsBusy = false });
                }
            }
        #endregion

    }
}
