/*
 * Signs a Tableau service in for a BI model, collects the projects it exposes into an account
 * collection, and converts workbook items into workbook models placed under their project. For
 * connected models, credentials come from the account and the sign-in runs on a background task.
 * For other models, credentials come from the model's server type and no sign-in happens here.
 * Workbook conversion uses shared fields: it matches only projects already held in the project
 * list, uses the desktop helper field, and adds its results to a list and a counter.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {
        /// <summary>
        /// Returns the session id, the signed-in service, the project models and the description's
        /// item id. Any exception raised inside, including the one for a missing description,
        /// reaches the caller as a handled exception with the login error text.
        /// </summary>
        public async Task<OBIEEAccountsCollection> ReadAccountAsync(BIModel model, OBIEEAccounts account_model, int timeout)
        {
            OBIEEAccountsCollection acc_model = new OBIEEAccountsCollection();
            TableauServices tableau_service = null;
            try
            {
                tableau_service = new TableauServices(timeout);
                tableau_service.Name = model.Name;
                tableau_service.ServerUrl = model.ServerURL;
                if (model.ModelType == BIModelType.Tableau_Connected)
                {
                    // A whitespace-only CUID is set to null so that the background step below
                    // treats it as unset.
                    if (string.IsNullOrWhiteSpace(account_model.CUID))
                    {
                        account_model.CUID = null;
                    }
                    if (string.IsNullOrEmpty(account_model.Password) == false)
                    {
                        // Stored passwords are encrypted and only non-empty ones are decrypted;
                        // otherwise the service password stays unset.
                        tableau_service.Password = Selvivik.Common.Security.EncryptionManager.Decrypt(account_model.Password);
                    }
                    tableau_service.HostName = account_model.HostName;
                    tableau_service.UserName = account_model.UserName;
                    tableau_service.SiteName = account_model.SiteName;
                }
                else
                {
                    tableau_service.HostName = model.ServerType.HostName;
                    tableau_service.UserName = model.ServerType.UserName;
                    tableau_service.SiteName = model.ServerType.SiteName;
                    if (string.IsNullOrEmpty(model.ServerType.Password) == false)
                    {
                        tableau_service.Password = Selvivik.Common.Security.EncryptionManager.Decrypt(model.ServerType.Password);
                    }
                }
                if (model.ModelType == BIModelType.Tableau_Connected)
                {
                    // The lookup and the blocking connect run on a task-factory thread while this
                    // method awaits them.
                    await System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        // The CUID is looked up by user name only when it is missing and a remote
                        // security service exists. A non-blank result is saved back to the
                        // account.
                        if (string.IsNullOrWhiteSpace(account_model.CUID) && ArchitectedInterfaces.Services.ServicesManager.GetRemoteSecurityService() != null)
                        {
                            account_model.CUID = ArchitectedInterfaces.Services.ServicesManager.GetRemoteSecurityService().GetSchemaUserAccountCUID(account_model.UserName);
                            if (!string.IsNullOrWhiteSpace(account_model.CUID))
                            {
                                new SelvivikAccountService().UpdateObieeAccount(account_model);
                            }
                        }
                        // A resource URL that differs from the model's host selects token sign-in;
                        // when they are equal, the stored host, site and user are passed with the
                        // decrypted password.
                        if (model.ZKEResourceURL != model.HostName)
                        {
                            tableau_service.ConnectToServerWithToken(model, account_model);
                        }
                        else
                        {
                            tableau_service.ConnectToServer(account_model.HostName, account_model.SiteName, account_model.UserName, string.IsNullOrEmpty(account_model.Password) ? account_model.Password : tableau_service.Password);
                        }
                    });

                    // These model values are updated before the description is read below, so that
                    // read uses the signed-in host and root URL.
                    model.HostName = account_model.HostName;
                    model.ServiceRootURL = tableau_service.RootURL;
                    acc_model.SessionId = tableau_service.Session_Id;
                    acc_model.TableauServices = tableau_service;
                    _signIn_Response = tableau_service.ServerResponse;

                    if (_signIn_Response != null)
                    {
                        // Joins the site id and user id with a slash; for example, site "s1" and
                        // user "u9" give "s1/u9".
                        acc_model.TableauContower_URL = _signIn_Response.site.id + "/" + _signIn_Response.user.id;
                    }
                }

                // The description is read for every model type, including ones that were not
                // signed in above.
                BIModel desc = await GetModelDescAsync(model, model.Name);

                if (desc != null)
                {
                    // Splitting on '/' makes index 3 the fourth segment. For example,
                    // "/root/server/Sales" splits to "", "root", "server", "Sales", so the project
                    // named "Sales" is searched for. If it is found, the list is cut to that one
                    // project; otherwise all projects are kept. Tree nodes skip this narrowing.
                    if (model.Paths.Split('/').Length > 3 && !model.IsModelTreeNode)
                    {
                        string project_name = model.Paths.Split('/')[3];
                        var project = desc.Models.Find(r => r.Name == project_name && (r.ModelType == BIModelType.TableauProject));
                        if (project != null)
                        {
                            desc.Models.Clear();
                            desc.Models.AddItem(project);
                        }
                    }
                    acc_model.TableauProjects = desc.Models;
                    acc_model.SAP_Item_Id = desc.sap_item_CUID;
                }
                else
                {
                    // A null description is logged with the model text before throwing. The catch
                    // below then replaces that message with the login error.
                    Logger4Net.WriteError(Logger4Net.LoGGER_ERRORS.TABLAU_PROJECTS_ARE_EMPTY, model.ToString());
                    throw new ArchitectedInterfaces.HandledException(Resource.getText("TableauDesktopDescErrorMsg", false));
                }

            }
            catch (Exception ex)
            {
                throw new ArchitectedInterfaces.HandledException(Resource.getText("LoginErrorMsg", false));
            }
            return acc_model;
        }
        #region TableauDesktop
        /// <summary>
        /// The list collects converted workbooks, and the project models are matched to items by
        /// their sap_item_CUID.
        /// </summary>
        List<BIModel> list = new List<BIModel>();
        List<BIModel> prj_models = new List<BIModel>();
        internal TableauDesktop tableauDesktop;
        /// <summary>
        /// Counts only workbooks that found a parent project.
        /// </summary>
        int inheritedWorkbookCount;

        private void inheritWorkbooks(BIModel item)
        {
            try
            {
                var biModel = tableauDesktop.ConvertItemInfoToBIModel(ActualPath, item);
                if (biModel != null)
                {
                    // A project matches when its sap_item_CUID equals the item's Project_Id; the
                    // first match is used.
                    var prj_model = prj_models.Where(r => r.sap_item_CUID == item.Project_Id).FirstOrDefault();
                    if (prj_model != null)
                    {
                        inheritedWorkbookCount++;
                        //inherit the workbook-menuItems from project.
                        biModel.Inherit(prj_model);

                    //set ContextMenuCollection, Tabuser_Id, WorkBookId, SiteId, URL
                    ApplicationDispatcher.Instance.Dispatch(() => { biModel.ContextMenuCollection = biModel.GetMenuItems(item, false); biModel.ContextMenuCollection_Group = biModel.GetMenuItemsGroup(item, false); });

                        // The user and site ids are copied from the project. The path and content
                        // URL are the project's value plus "/" plus the workbook name or the
                        // item's content URL; for example, "Root/Sales" with "Q1" gives
                        // "Root/Sales/Q1".
                        biModel.Tab_UserId = prj_model.Tab_UserId;
                        biModel.SiteId = prj_model.SiteId;
                        biModel.Project_Id = item.Project_Id;
                        biModel.Workbook_id = item.sap_item_CUID;
                        biModel.Paths = prj_model.Paths + "/" + biModel.Name;
                        biModel.tableau_content_url = prj_model.tableau_content_url + "/" + item.tableau_content_url;
                        biModel.ModelType = BIModelType.TableauWorkbook;
                        if (biModel != null)
                        {
                            list.Add(biModel);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged here and do not propagate to the caller.
                Logger4Net.WriteException(ex);
            }
        }
        #endregion
    }
}
