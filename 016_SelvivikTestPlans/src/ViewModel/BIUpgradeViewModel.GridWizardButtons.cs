/*
 * Handles two grid button actions for the upgrade comparison view model. The next action takes a
 * selected comparison row and checks that its first connection still has a live session with the
 * service for its BI software type. It then resets the row's result fields and runs the second
 * compare engine on a worker thread. The navigation action rebuilds the plan's upgrade settings,
 * moves through the wizard steps, and then may replace the selected property item on the
 * dispatcher. Both actions raise the shared busy indicator while they work and lower it in finally
 * blocks.
 */
#region Using Directives

using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;

using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

#endregion

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {         
        /// <summary>
        /// Acts only when item is an UpgradeCompareModel; null or any other object just toggles the
        /// busy indicator. Any exception is shown in full in an alert and logged, and the finally
        /// block clears the indicator on every path.
        /// </summary>
        private async void Next_button_Grid_ClickAsync(object item)
        {
            try
            {

                Is_BusyModel.SetBusyIndicator(true, "Loading ...");


                if (item != null && item is UpgradeCompareModel)
                {
                    UpgradeCompareModel model = item as UpgradeCompareModel;
                    if (model.ConnectionOneModel != null)
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");

                        // Starts as true, so a software type that matches none of the branches
                        // below skips the session check and goes on to the compare.
                        bool isSessionPresent = true;

                        if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.OBIEE)
                            isSessionPresent = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { model.ConnectionOneModel });

                        else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                            isSessionPresent = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { model.ConnectionOneModel });

                        else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.COGNOS)
                            isSessionPresent = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { model.ConnectionOneModel });

                        else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.TABLEAU)
                            isSessionPresent = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { model.ConnectionOneModel });

                        else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                            isSessionPresent = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { model.ConnectionOneModel });

                        else if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                            isSessionPresent = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { model.ConnectionOneModel });

                        // When the session check returns false, nothing is shown to the user; the
                        // indicator is simply cleared in finally.
                        if (isSessionPresent)
                        {
                            if (model.ConnectionOneModel != null && model.ConnectionOneModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                // Only OBIEE connections get a users cookie, built with the view
                                // model's timeout setting.
                                await Cookie_Container.CreateUsersCookie(new List<BIModel>() { model.ConnectionOneModel }, Settings.TimeOut, false);
                            }

                            Is_BusyModel.SetBusyIndicator(true, "Updating ...");


                            // The row shows a waiting placeholder and is marked dirty, and it is
                            // given the current settings before the engine runs.
                            model.Selectors_benchmarkResult = "Waiting....";
                            model.Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            model.IsDirty = true;                            
                            model.Settings = Settings;
                            model.Selectors_benchmarkUpdate = string.Empty;
                            model.ClientStateXML = string.Empty;

                            // The engine runs through Task.Run, off the calling thread. Awaiting
                            // it keeps the busy indicator up until the engine finishes and sends
                            // its exceptions to the catch below.
                            await Task.Run(() => model.RunSecondCompareEngine());
                        }


                    }
                    else
                    {
                        // Without a first connection there is no compare; the user gets an alert
                        // and a warning is logged.
                        RadWindow.Alert(new DialogParameters() { Content = "Please select BIUser..", Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Warn, "User can not be empty.. PLease select user..");
                    }

                }

            }
            catch (Exception ex)
            {
                RadWindow.Alert(new DialogParameters() { Content = ex.ToString(), Header = "Alert", Owner = Application.Current.MainWindow });
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Item is expected to be a command string: "Back", "Close" or "Next". Non-string items
        /// skip the switch, but the settings steps and the dispatcher step still run.
        /// </summary>
        private async void Navigation_button_Grid_ClickAsync(object item)
        {
            try
            {
                // While busy, client instances ignore the click; server instances go ahead anyway.
                if (Is_BusyModel.IsBusy == true)
                {
                    if (GlobalSharedData.Instance.IsServer == false)
                    {                            
                        return;
                    }
                }

                string defaultFormat = string.Empty;
                // For a new test plan, Settings is replaced with a fresh UpgradeSettings. Only the
                // previous default format is kept, and it is copied back below if it is not empty.
                if (TestPlan.IsNew == true)
                {
                     defaultFormat =    Settings.DefaultFormat;                         
                     Settings = new UpgradeSettings();
                }

                // New Tableau and Cognos plans are forced to a single parallel user.
                if (TestPlan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || TestPlan.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    if (TestPlan.IsNew == true)
                    {
                        Settings.ParallelUsers = 1;
                    }
                }

                if (!String.IsNullOrEmpty(defaultFormat))
                {
                    Settings.DefaultFormat = defaultFormat;
                }

                // The serialized settings are stored on the test plan before any navigation step
                // runs.
                TestPlan.Settings = Settings.ToString();

                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                try
                {
                    ConfigurationHelper.SetCultureSettings();


                    if (item is string)
                    {
                        switch (item.ToString())
                        {
                            // Back reselects the step flagged as current, if there is one.
                            case "Back":
                                {
                                    ProgressBarItem progressBarItem = TestPlanSteps.Where(u => u.IsCurrentStep == true).FirstOrDefault();
                                    if (progressBarItem != null)
                                        SelectedProgressItem = progressBarItem;
                                }
                                break;
                            // Close adds nothing beyond the common steps before and after the
                            // switch.
                            case "Close":
                                break;
                            case "Next":
                                await ProcessNextClick();
                                break;

                        }
                    }

                    // For Business Objects report-version objectives, when the selected properties
                    // step holds upgrade settings, the property item is replaced. The new item is
                    // a fresh settings object carrying only the test name and the client-server
                    // identifier.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        if (SelectedPropertiesProgressItem != null) 
                        {
                            if (SelectedPropertiesProgressItem.Properties is UpgradeSettings)
                            {
                                if (_objectiveModel.ObjectTypeSelected == BIObjectType.ReportVersion)
                                {
                                    if (TestPlan.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                    {
                                        this.PropertySelectedItem = new UpgradeSettings() { TestCaseName = this.TestPlan.TestName, ClientServerIdentifier = Settings.ClientServerIdentifier };
                                    }
                                }
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    // The indicator stays up while IsStillLoadingData is set, so other pending
                    // loading keeps it visible.
                    if (!Is_BusyModel.IsStillLoadingData)
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers the settings steps above; it logs the exception and
                // always clears the indicator.
                Logger4Net.WriteException(ex);
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

    }
}
