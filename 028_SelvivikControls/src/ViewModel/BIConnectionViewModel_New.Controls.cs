using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Controls.Util;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;

namespace Selvivik.Controls.ViewModel
{
    public partial class BIConnectionViewModel_New
    {
        /// <summary>
        /// Saves the connection (SaveConnection): tested first when not yet valid, then stored as
        /// new or updated.
        /// </summary>
        public DelegateCommand SaveConnectionCommand
        {
            get { return _saveConnectionCommand ?? (_saveConnectionCommand = new DelegateCommand(SaveConnection)); }
        }

        /// <summary>
        /// A credentials or sign-on page was shown: its bindings read the connection afresh.
        /// </summary>
        public void BIConnectionView_Loaded()
        {
            OnPropertyChanged(() => BIConnection);
        }

        /// <summary>The sign-on page with a Selenium login script: the connection logs in by script.</summary>
        private void OnSeleniumSelected()
        {
            BIConnection.IsNormalConnection = false;
            BIConnection.IsActiveDirectoryConnection = false;
            BIConnection.IsSeleniumConnection = true;
            Sso_template_Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>The sign-on page with Active Directory: the connection logs in with the Windows account.</summary>
        private void OnActiveDirectorySelected()
        {
            BIConnection.IsNormalConnection = false;
            BIConnection.IsSeleniumConnection = false;
            BIConnection.IsActiveDirectoryConnection = true;
            Sso_template_Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Tableau's sign-in address on the server of Url for the chosen API version, e.g.
        /// "https://host/api/3.20/auth/signin"; the session calls cut it at "auth".
        /// </summary>
        private void SetRestUrl()
        {
            Uri uri = new Uri(BIConnection.Url.Trim());
            string server = uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port;
            string version = SelectedApiVersion != null ? SelectedApiVersion.RestApi : new TableauVersionInfo().RestApi;
            BIConnection.SAP_Rest_Url = string.Format("{0}://{1}/api/{2}/auth/signin", uri.Scheme, server, version);
        }

        /// <summary>
        /// True when the connection has its name, address and user; otherwise the missing entries
        /// are shown as the wizard's error message.
        /// </summary>
        private bool Validate(BIModel model)
        {
            List<string> missing = new List<string>();
            if (string.IsNullOrWhiteSpace(model.Name))
                missing.Add("Connection Name");
            if (string.IsNullOrWhiteSpace(model.Url))
                missing.Add("Url");
            if (string.IsNullOrWhiteSpace(model.UserName))
                missing.Add("User Name");
            if (missing.Count == 0)
                return true;
            ApiErrorMessage = new MessageModel { Content = "Please provide " + MessageUtils.ConvertToDisplayString(missing) + ".", Type = MESSAGETYPE.ERROR };
            return false;
        }

        private async void Test_BiConnectionAction(object obj)
        {
            if (!Validate(BIConnection))
                return;
            Is_BusyModel.SetBusyIndicator(true, "Testing Connection...");
            try
            {
                await Task.Run(() => Test_BiConnectionAsync(obj));
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Signs in to the connection's server: a session makes the connection valid and is kept on
        /// it; the server's refusal (or an unreachable server) is shown as the error message.
        /// </summary>
        private void Test_BiConnectionAsync(object obj)
        {
            string message = string.Empty;
            string sessionId = null;
            // A test signs in afresh: a kept session (which Tableau's and BusinessObjects' sign-ins
            // would reuse whatever the password now is) is dropped first.
            BIConnection.SessionId = string.Empty;
            try
            {
                switch (BIConnection.BI_Type.softwareType)
                {
                    case BISoftware.OBIEE: sessionId = BIServiceContext.Instance.CreateSessionId_Error(BIConnection, ref message); break;
                    case BISoftware.BUSINESS_OBJECTS: sessionId = SAPBOServiceContext.Instance.CreateSessionId_Error(BIConnection, ref message); break;
                    case BISoftware.COGNOS: sessionId = CognosServiceContext.Instance.CreateSessionId_Error(BIConnection, ref message); break;
                    case BISoftware.TABLEAU:
                        SetRestUrl();
                        sessionId = TableauServiceContext.Instance.CreateSessionId_Error(BIConnection, ref message);
                        break;
                    case BISoftware.BI_PUBLISHER: sessionId = BIPublisherServiceContext.Instance.CreateSessionId_Error(BIConnection, ref message); break;
                    case BISoftware.MICROSTRATEGY: sessionId = MicroStrategyServiceContext.Instance.CreateSessionId_Error(BIConnection, ref message); break;
                    case BISoftware.POWER_BI:
                        // Get_Token gives the token it got (the error text when the sign-in fails); as
                        // with the session above, the token the connection holds is dropped first.
                        BIConnection.AccessToken = string.Empty;
                        string token = PowerBIServiceContext.Instance.Get_Token(BIConnection).Result;
                        if (!string.IsNullOrEmpty(token) && token == BIConnection.AccessToken)
                            sessionId = token;
                        else
                            message = token;
                        break;
                    default: message = "This connection type cannot be tested here."; break;
                }
            }
            catch (Exception ex)
            {
                message = ex.GetBaseException().Message;
                Logger4Net.WriteException(ex);
            }
            IsConnectionValid = !string.IsNullOrEmpty(sessionId);
            if (IsConnectionValid)
            {
                BIConnection.SessionId = sessionId;
                ApiErrorMessage = new MessageModel { Content = "Connection succeeded.", Type = MESSAGETYPE.SUCCESS };
            }
            else
                ApiErrorMessage = new MessageModel { Content = string.IsNullOrEmpty(message) ? "Connection failed." : message, Type = MESSAGETYPE.ERROR };
        }

        /// <summary>
        /// Stores the new connection (it gets its Id) and its mappings to the selected groups; a
        /// new connection is its own mapping, a new user keeps its connection's.
        /// </summary>
        private void SaveNewModel()
        {
            if (string.IsNullOrEmpty(BIConnection.Mapping))
                BIConnection.Mapping = BIConnection.Name;
            DBManager.SaveConnetionMappings(BIConnection, GroupsCollection.Where(g => g.IsSelected).ToList());
            DBManager.CreateBIConnection(BIConnection);
        }

        private void UpDateExistingModel()
        {
            DBManager.UpdateBIConnection(BIConnection);
        }

        /// <summary>
        /// The connections tree is read again from the repository, so it shows the saved
        /// connection (new or changed) as stored.
        /// </summary>
        private void RefreshBIConnectionModels()
        {
            TreeModelData.Instance.LoadBiConnections(TreeModelData.Instance.SelectedRepository, true);
            TreeModelData.Instance.LoadBIConnectionsTreeData(TreeModelData.Instance.SelectedRepository);
        }
        /// <summary>
        /// Opens a connection to the usage-tracking database; a failure is alerted by the test
        /// itself.
        /// </summary>
        private async void TestDBConnectionAction(object obj)
        {
            Is_BusyModel.SetBusyIndicator(true, "Testing DB Connection...");
            try
            {
                if (await Task.Run(() => TreeModelData.TestRepository(BIConnection.AdvancedDetails_DBConnection, new RepositoryCollection(), false)))
                    ApiErrorMessage = new MessageModel { Content = "DB connection succeeded.", Type = MESSAGETYPE.SUCCESS };
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// The Usage Tracking step's save: once its database answers, the connection is stored (new
        /// or updated) with it and shown in the tree.
        /// </summary>
        private async void SaveDBConnectionAction(object obj)
        {
            Is_BusyModel.SetBusyIndicator(true, "Saving Connection...");
            try
            {
                if (!await Task.Run(() => TreeModelData.TestRepository(BIConnection.AdvancedDetails_DBConnection, new RepositoryCollection(), false)))
                    return;
                await Task.Run(() =>
                {
                    if (BIConnection.Id <= 0)
                    {
                        BIConnection.Repository = ParentBIConnection.Repository;
                        BIConnection.ModelType = this.ModelType;
                        SaveNewModel();
                    }
                    else
                        UpDateExistingModel();
                });
                if (BIConnection.Id == 0)
                    return;
                RefreshBIConnectionModels();
                IsNew = false;
                ApiErrorMessage = new MessageModel { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV333").ToString(), Type = MESSAGETYPE.SUCCESS };
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                ApiErrorMessage = new MessageModel { Content = ex.Message, Type = MESSAGETYPE.ERROR };
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        /// <summary>
        /// Adds a Selenium login script (.html or .side) chosen on disk to the templates of this BI
        /// software (a file of the same name is replaced) and selects it.
        /// </summary>
        private void BrowseSeleniumScriptAction(object obj)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Selenium scripts (*.html;*.side)|*.html;*.side" };
            if (dialog.ShowDialog() != true)
                return;
            try
            {
                string folder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SeleniumTemplates", BIConnection.BI_Type.softwareType.ToString());
                Directory.CreateDirectory(folder);
                File.Copy(dialog.FileName, Path.Combine(folder, Path.GetFileName(dialog.FileName)), true);
                BIConnection.SSOTemplate = Path.GetFileNameWithoutExtension(dialog.FileName);
                LoadSeleniumTemplates();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                ApiErrorMessage = new MessageModel { Content = ex.Message, Type = MESSAGETYPE.ERROR };
            }
        }

        /// <summary>Selects the template passed (a name and path pair of the template list) for the connection.</summary>
        private void LoadSelectedTemplateAction(object obj)
        {
            if (obj is KeyValuePair<string, string>)
                SelectedTemplate = (KeyValuePair<string, string>)obj;
        }
    }
}
