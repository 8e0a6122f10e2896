/*
 * Lets the user choose row-level security for the target side of a comparison through a modal
 * dialog, then stores the choice. It acts only when the second BI connection's software type is
 * Business Objects and the shared security model collection is not empty. For a test case that
 * already has a target name and path, the choice goes into both the saved model and the view model
 * properties and is then persisted. Otherwise only the view model properties change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.Common;
using Selvivik.CommonControls.Views;
using Newtonsoft.Json;
using Selvivik.Common.Events;
using Selvivik.TestPlans.BIDataCompare.Views;
using System.Data;
using Selvivik.Data;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {

        /// <summary>
        /// Being async void, callers cannot await this method, so every failure has to be handled
        /// inside the try block.
        /// </summary>
        public async void Set_RLS()
        {
            try
            {
                // The second connection is treated as the target in this partial class.
                var Model = DataCompare_Model.BICONN_ID_TWO;
                if (Model.BI_Type.softwareType.Equals(BISoftware.BUSINESS_OBJECTS))
                {
                    SecurityPowerbiCollection = TreeModelData.Instance.SecurityPowerbiCollection;
                    // With no security models to offer, the user gets an alert and no dialog
                    // opens.
                    if (SecurityPowerbiCollection.Count() == 0)
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1111").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    }
                    else
                    {
                        // This parameterless instance is replaced in both branches below.
                        var rls_view_Control = new Powerbi_RLS_View();
                        // A non-empty target name and path mark a test case that already exists,
                        // so its stored settings seed the dialog.
                        if (!string.IsNullOrEmpty(DataCompare_Model.Target_Name) && !string.IsNullOrEmpty(DataCompare_Model.Target_Path))
                        {
                            // The apply flag comes from the stored id, with 0 meaning no security
                            // model: id 0 gives false and id 7 gives true.
                            rls_view_Control = new Powerbi_RLS_View(SecurityPowerbiCollection, DataCompare_Model.Target_Selected_SecurityModel_Id, DataCompare_Model.Target_UserandRoles, DataCompare_Model.Target_Selected_SecurityModel_Id == 0 ? false : true);
                        }
                        else
                        {
                            rls_view_Control = new Powerbi_RLS_View(SecurityPowerbiCollection, Target_Selected_SecurityModel.Id, Target_UserandRoles, Target_Apply_RLS);
                        }
                        // The dialog binds against this view model.
                        rls_view_Control.DataContext = this;
                        rls_view_Control.ShowDialog();

                        // A null DialogResult or an unset ReportsSave leaves the earlier settings
                        // untouched.
                        if (rls_view_Control.DialogResult != null && rls_view_Control.ReportsSave)
                        {
                            if (!string.IsNullOrEmpty(DataCompare_Model.Target_Name) && !string.IsNullOrEmpty(DataCompare_Model.Target_Path))
                            {
                                if (rls_view_Control.Apply_RLS)
                                {
                                    // These fields are written into the existing
                                    // Target_UserandRoles object of the model, so that object must
                                    // already be present.
                                    DataCompare_Model.Target_UserandRoles.UserName = rls_view_Control.Selected_UserandRoles.UserName;
                                    DataCompare_Model.Target_UserandRoles.Roles = rls_view_Control.Selected_UserandRoles.Roles;
                                    DataCompare_Model.Target_Selected_SecurityModel_Id = rls_view_Control.Selected_SecurityModel.Id;
                                    Target_Apply_RLS = rls_view_Control.Apply_RLS;
                                    Target_UserandRoles.UserName = rls_view_Control.Selected_UserandRoles.UserName;
                                    Target_UserandRoles.Roles = rls_view_Control.Selected_UserandRoles.Roles;
                                    Target_Selected_SecurityModel = new RLS_PowerBI_Model();
                                    // This looks up the chosen model by id in the shared
                                    // collection and replaces the fresh instance created just
                                    // above. FirstOrDefault gives null when no item matches.
                                    Target_Selected_SecurityModel = SecurityPowerbiCollection.Where(p => p.Id.Equals(rls_view_Control.Selected_SecurityModel.Id)).FirstOrDefault();
                                }
                                else
                                {
                                    DataCompare_Model.Target_UserandRoles.UserName = string.Empty;
                                    DataCompare_Model.Target_UserandRoles.Roles = string.Empty;
                                    // Resetting the id to 0 makes a later call to this method open
                                    // the dialog with RLS switched off, following the rule used
                                    // when the dialog is built.
                                    DataCompare_Model.Target_Selected_SecurityModel_Id = 0;

                                    Target_UserandRoles.UserName = string.Empty;
                                    Target_UserandRoles.Roles = string.Empty;
                                    Target_Selected_SecurityModel = new RLS_PowerBI_Model();
                                    Target_Apply_RLS = false;
                                }
                                // Persistence runs only after the model and the view model
                                // properties have both been updated.
                                await SaveTestCases("");
                            }
                            else
                            {
                                // A new object takes the dialog's values, so the previous
                                // Target_UserandRoles instance is never changed.
                                Target_UserandRoles = new UserandRoles();
                                if (rls_view_Control.Apply_RLS)
                                {
                                    Target_Apply_RLS = rls_view_Control.Apply_RLS;
                                    Target_UserandRoles.UserName = rls_view_Control.Selected_UserandRoles.UserName;
                                    Target_UserandRoles.Roles = rls_view_Control.Selected_UserandRoles.Roles;
                                    Target_Selected_SecurityModel = new RLS_PowerBI_Model();
                                    Target_Selected_SecurityModel = SecurityPowerbiCollection.Where(p => p.Id.Equals(rls_view_Control.Selected_SecurityModel.Id)).FirstOrDefault();
                                }
                                else
                                {
                                    // Nothing is saved in this branch; the cleared values stay in
                                    // the view model until the test case is saved elsewhere.
                                    Target_UserandRoles.UserName = string.Empty;
                                    Target_UserandRoles.Roles = string.Empty;
                                    Target_Selected_SecurityModel = new RLS_PowerBI_Model();
                                    Target_Apply_RLS = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failed dialog or save does not reach
                // the caller.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
