/*
 * Finds which Tableau REST API versions the connection's server offers and sets one as
 * SelectedApiVersion. It first checks the token request and then the connection's own entries, and
 * reports any gaps in message boxes. Then it fetches the version list behind a busy indicator that
 * shows progress text. A single version is used as it is. With several versions, the last becomes
 * the current version and the one matching the default versions in settings becomes the default,
 * and a dialog chooses between the two. Both choices are kept in the connection's
 * REST_API_Options.
 */
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.CommonControls;
using Selvivik.Controls.Converter;
using Selvivik.Controls.Util;
using Selvivik.Controls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Korzh.EasyQuery.ModelEditor;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DataColumn = System.Data.DataColumn;
using DataRow = System.Data.DataRow;
using DataTable = System.Data.DataTable;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using Environment = System.Environment;
using IViewModel = Selvivik.Entities.IViewModel;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Path = System.IO.Path;
using ProgressBarItem = Selvivik.Entities.ProgressBarItem;
using UserControl = System.Windows.Controls.UserControl;

namespace Selvivik.Controls.ViewModel
{
    public partial class BIConnectionViewModel_New : Telerik.Windows.Controls.ViewModelBase,IViewModel
    {
        private async void DetectApiVersionAction(object obj)
        {
            try
            {
                // IsValid appends the reasons the token request is incomplete to this builder, and
                // they are shown in the message box.
                StringBuilder errMessage = new StringBuilder();

                // API Authentication must be validated before proceeding. Please fill in the Authentication Tab.
                if (!BIConnection.Token_Request.IsValid(errMessage))
                {
                    MessageBox.Show($"Unable to retrieve API version information: {errMessage}.",
                        "API Authentication Info Required");
                    return;
                }


                // Validate fills this list with the missing entries, and ConvertToDisplayString
                // joins them into one readable phrase.
                List<string> msgList = new List<string>();
                
                if (!BIConnection.Validate(msgList))
                {
                    MessageBox.Show("Unable to retrieve API version information:\n\n" +
                                    MessageUtils.ConvertToDisplayString(msgList) +
                                    ".", "Incomplete Entry");
                    return;
                }

                
                Is_BusyModel.SetBusyIndicator(true, $"Loading Version Info...");

                // The callback runs on the context this Progress was created on. It ignores
                // updates that have no text and any update that arrives after a cancel request.
                var progress = new System.Progress<ProgressInfo>(delegate (ProgressInfo progressInfo)
                {
                    if (!Is_BusyModel.IsCancelRequested)
                    {
                        if (!string.IsNullOrEmpty(progressInfo.Text))
                        {
                           
                            Is_BusyModel.SetText(progressInfo.Text, true);
                        }
                    }
                });
                BIConnectionType connectionType = (BIConnectionType)SelectedConnectionType;
                // Only the Tableau_REST_API connection type asks the fetch to authenticate with an
                // access token.
                bool isAccessToken = connectionType == BIConnectionType.Tableau_REST_API;             
                           
                List<TableauVersionInfo> versionsList = await KWBiDataExtractor.FetchApiVersionsInfo(BIConnection.Url,
                                                                BIConnection.UserName, 
                                                                BIConnection.Password, 
                                                                BIConnection.Client_id, 
                                                                BIConnection.Provider_id, 
                                                                BIConnection.Site_Name, 
                                                                BIConnection.Is_Tableau_Server, isAccessToken, false, progress);

                
                // A null list means nothing could be fetched. The busy indicator is cleared here
                // because this return skips the end of the method.
                if (versionsList == null)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    MessageBox.Show("Unable to retrieve API version information.", "No API Information Found");
                    return;
                }

                // With one version, that version is both the current and the selected one. The
                // default is built from the settings values rather than taken from the list.
                if (versionsList.Count == 1)
                {
                    var settingsInfo = Selvivik.Common.DSWSClient.LoadSettings();
                    var settingsContainer = SettingsContainer.CreateSettingsContainer(settingsInfo);
                    BIConnection.REST_API_Options.Current_Version = versionsList[0];
                    BIConnection.REST_API_Options.Default_Version = new TableauVersionInfo
                    {
                        version = settingsContainer.BISettings.TABLEAU_EXPORT_DEFAULT_API_VERSION,
                        productVersion = settingsContainer.BISettings.TABLEAU_EXPORT_DEFAULT_SERVER_VERSION
                    };
                    SelectedApiVersion = versionsList[0];
                }
                else if (versionsList.Count > 0)
                {
                    var settingsInfo = Selvivik.Common.DSWSClient.LoadSettings();
                    var settingsContainer = SettingsContainer.CreateSettingsContainer(settingsInfo);
                    string defaultServerVersion = settingsContainer.BISettings.TABLEAU_EXPORT_DEFAULT_SERVER_VERSION;
                    string defaultApiVersion = settingsContainer.BISettings.TABLEAU_EXPORT_DEFAULT_API_VERSION;

                    // The default must match both the server version and the API version from
                    // settings. For example, with versions 3.19/2023.1 and 3.20/2023.3 and
                    // settings of 3.19 and 2023.1, the default is the first entry and the current
                    // is the second.
                    var defaultApi = versionsList.FirstOrDefault(v => v.productVersion.Equals(defaultServerVersion) && v.version.Equals(defaultApiVersion));
                    // The last entry in the list is taken as the current version.
                    var currentApi = versionsList.LastOrDefault();

                    BIConnection.REST_API_Options.Current_Version = currentApi;
                    BIConnection.REST_API_Options.Default_Version = defaultApi;

                    string data = "";

                    // Builds one line per version for the dialog, followed by the current and
                    // default choices.
                    foreach (var item in versionsList)
                    {
                        data = $"{data}Api Version  : {item.version} with Server Version : {item.productVersion}\n";
                    }
                    data = $"{data}\nCurrent Api is set to {currentApi.version}.\nDefault Api is set to {defaultApi.version}.";

                    bool? status = DialogHelper.ConfirmationWithWarning($"Available Api Versions.", data, null, 3, false, "Use Default", "Use Current");

                    // A true answer selects the current version. False or null, including a
                    // dismissed dialog, selects the default.
                    if (status == true)
                    {
                        SelectedApiVersion = currentApi;
                    }
                    else
                    {
                        SelectedApiVersion = defaultApi;
                    }
                }

                // Raises a change notice named from this expression so that bindings on the API
                // version read it again. This also happens when the list was empty and no version
                // was chosen.
                this.OnPropertyChanged(() => BIConnection.REST_API_Options.API_Version);
                Is_BusyModel.SetBusyIndicator(false);
            }
            catch (Exception ex)
            {

            }

            // Also runs after a caught exception, so the busy indicator set earlier does not stay
            // on.
            Is_BusyModel.SetBusyIndicator(false);
        }

    }
}
