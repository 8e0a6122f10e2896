/*
 * Saves or updates a data-compare page, then opens a modal window holding the parameter editor
 * that matches the BI software type of the page's first connection. A busy flag on Is_BusyModel
 * prevents overlapping work on the same plan. The flag is set with a busy indicator and a
 * busy-cursor event before any work begins. Both are cleared in the finally block only when this
 * call set them. Exceptions are logged and not rethrown.
 */
using System;

using Selvivik.Entities;
using Selvivik.CommonControls.Views;
using System.Windows;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model;

using Selvivik.Common.Logging;
using Selvivik.TestPlans.BIDataCompare.Data;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Behaviors;
using System.Windows.Controls;
using Selvivik.Common.Events;
using Selvivik.Data;
using PageParameters = Selvivik.CommonControls.Views.PageParameters;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Being async void, this method cannot be awaited by callers, so every failure is caught
        /// and logged inside it rather than passed back.
        /// </summary>
        public async void Edit_Page_Parameters(object item)
        {
            // Records whether this call took the busy state, so the finally block never clears an
            // indicator that belongs to the other operation that is already running.
            bool busySet = false;
            try
            {
                // When another operation holds the plan, an information message is shown through
                // the dispatcher and the method returns without saving; busySet is still false, so
                // the finally block does nothing.
                if (Is_BusyModel.IsBusy)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Selvivik.Common.MessageBoxWindow.Information("Another process is running on this plan. Please wait until the current operations are completed.");

                    });

                    return;
                }

                // busySet is set before the indicator, so the finally block still attempts the
                // reset even if SetBusyIndicator throws.
                busySet = true;
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                var testPlan = TestPlan_Details;
                var eventargs = new CommonEventArgs();
                eventargs.Data = this.TestPlan_Details;
                eventargs.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(testPlan, eventargs);

                // The as cast yields null when item is not a DataCompareModel.
                var model = item as Selvivik.CommonControls.Model.DataCompare.DataCompareModel;

                // An id of 0 saves the page as new and a positive id updates it. A negative id
                // does neither and also skips the window below.
                if (model.TestCaseId == 0)
                {
                    DBHelper.SavePages(this.TestPlan_Details, model);

                }
                else if (model.TestCaseId > 0)
                {
                    DBHelper.UpdatePages(this.TestPlan_Details, model);
                }

                // TestCaseId is read again after saving, so a page first saved here gets the
                // editor window only if its id is positive by then.
                if (model.TestCaseId > 0)
                {
                    // Defaults are 650 by 680, centred over the main window and not resizable. The
                    // Cognos branch raises the height to 700 and the SQL Server branch lowers it
                    // to 600.
                    RadWindow EditParameters = new RadWindow();
                    EditParameters.Header = "Edit Page Parameters";
                    EditParameters.Height = 650;
                    EditParameters.Width = 680;
                    EditParameters.Owner = Application.Current.MainWindow;
                    EditParameters.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    EditParameters.ResizeMode = ResizeMode.NoResize;
                    EditParameters.VerticalAlignment = VerticalAlignment.Top;


                    // The source parameter collection is built and awaited before any editor is
                    // created, because each editor uses this view model as its DataContext.
                    await CreateSourceParameterCollection(model);


                    // Tableau and Power BI share the generic PageParameters editor. Every editor
                    // receives the test case id, plan and model type, with Is_target false.
                    if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.TABLEAU || model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.POWER_BI)
                    {
                        PageParameters pageparameters = new PageParameters { DataContext = this, Id = model.TestCaseId, Plan = this.TestPlan_Details, Model_Type = model.Model_type, Is_target = false };
                        EditParameters.Content = pageparameters;
                    }
                    else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        // For Business Objects, Web_ID and Info_Object models choose their editor
                        // by SDK type: the platform SDK gets SAPPageParameters and SAPBOSdk gets
                        // SAPRestPageParameters. If no condition matches, Content stays unset but
                        // the window still opens.
                        if (model.Model_type == BIModelType.Web_ID || model.Model_type == BIModelType.Info_Object)
                        {
                            if (model.BICONN_ID_ONE.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBIPlatformSdk)
                            {
                                SAPPageParameters pageparameters = new SAPPageParameters { DataContext = this, Id = model.TestCaseId, Plan = this.TestPlan_Details, Model_Type = model.Model_type, Is_target = false };
                                EditParameters.Content = pageparameters;
                            }
                        }
                        if (model.Model_type == BIModelType.Web_ID || model.Model_type == BIModelType.Info_Object)
                        {
                            if (model.BICONN_ID_ONE.sap_bi_sdk_type.softwareType == SAPSdkType.SAPBOSdk)
                            {
                                SAPRestPageParameters pageparameters = new SAPRestPageParameters { DataContext = this, Id = model.TestCaseId, Plan = this.TestPlan_Details, Model_Type = model.Model_type, Is_target = false };
                                EditParameters.Content = pageparameters;
                            }
                        }
                        // Crystal reports get their own editor regardless of the SDK type.
                        if (model.Model_type == BIModelType.CrystalReport)
                        {
                            SAPCrystalPageParameters pageparameters = new SAPCrystalPageParameters { DataContext = this, Id = model.TestCaseId, Plan = this.TestPlan_Details, Model_Type = model.Model_type, Is_target = false };
                            EditParameters.Content = pageparameters;
                        }


                    }

                    else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        CognosPageParameters pageparameters = new CognosPageParameters { DataContext = this, Id = model.TestCaseId, Plan = this.TestPlan_Details, Model_Type = model.Model_type, Is_target = false };
                        EditParameters.Height = 700;
                        EditParameters.Content = pageparameters;
                    }
                    else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.POWER_BI)
                    {
                        PageParameters pageparameters = new PageParameters { DataContext = this, Id = model.TestCaseId, Plan = this.TestPlan_Details, Model_Type = model.Model_type, Is_target = false };
                        EditParameters.Content = pageparameters;
                    }
                    else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    {
                        BIPPageParameters pageparameters = new BIPPageParameters { DataContext = this, Id = model.TestCaseId, Plan = this.TestPlan_Details, Model_Type = model.Model_type, Is_target = false };
                        EditParameters.Content = pageparameters;
                    }
                    else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.SQLServer)
                    {
                        MSPageParameters pageparameters = new MSPageParameters { DataContext = this, Id = model.TestCaseId, Plan = this.TestPlan_Details, Model_Type = model.Model_type, Is_target = false };
                        EditParameters.Height = 600;
                        EditParameters.Content = pageparameters;
                    }



                    // ShowDialog blocks until the window closes, so the busy indicator stays on
                    // while the user edits. The finally block runs only afterwards.
                    EditParameters.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; the caller gets no signal that saving or loading
                // failed.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (busySet)
                {
                // The indicator is reset on the dispatcher. A second busy-cursor event with IsBusy
                // false then mirrors the one raised at the start.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    this.Is_BusyModel.SetBusyIndicator(false);

                });
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs { Data = this.TestPlan_Details, IsBusy = false });
                }
            }

        }
    }
}
