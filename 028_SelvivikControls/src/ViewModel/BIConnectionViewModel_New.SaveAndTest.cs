/*
 * Handles the save and test steps of a BI connection wizard: it looks up the Tableau REST API
 * version, loads inline help pages for each step, lists the user types a tool allows, validates
 * and saves or updates a connection, and fetches namespaces for a cloned connection. Long work
 * runs in Task.Run or on background threads. Each such method turns the shared Is_BusyModel
 * indicator on and clears it in a finally block. Alerts and help navigation are sent back to the
 * UI thread through ApplicationDispatcher or the WPF Dispatcher. SaveConnection runs validation
 * and Test_BiConnectionAsync when IsConnectionValid is false, and its save branch runs only if
 * that flag is true afterwards.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Controls.DBUpgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace Selvivik.Controls.ViewModel
{
    public partial class BIConnectionViewModel_New : ViewModelBase, IViewModel
    {
        /// <summary>
        /// Runs on a worker thread and acts only on Tableau connections: it builds the REST URL
        /// with SetRestUrl and stores the version TableauServiceContext returns in
        /// SelectedApiVersion.RestApi. Any other BI type leaves the stored version unchanged.
        /// </summary>
        private async void getSupportedAPIVersion(object obj)
        {
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Event Entry:");
            Is_BusyModel.SetBusyIndicator(true, "Querying Api Version ...");
            // Clears any earlier API message before the new query starts.
            ApiErrorMessage = new MessageModel();
            try
            {
                await Task.Run(() =>
                {
                    if (BIConnection.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // A blank Url queues an alert on the UI thread, but execution goes on to
                        // SetRestUrl and the version query. A null Url throws at Trim and ends up
                        // in the catch block.
                        if (string.IsNullOrEmpty(BIConnection.Url.Trim()))
                        {
                            ApplicationDispatcher.Instance.Dispatch(delegate
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = "Provide SignIn Url",
                                    Header = "Alert",
                                    Owner = (ContentControl)System.Windows.Application.Current.MainWindow
                                });
                            });
                        }

                        SetRestUrl();
                        
                        string apiVersion = TableauServiceContext.GetSupportedRestApiVersion(BIConnection.SAP_Rest_Url);
                        SelectedApiVersion.RestApi = apiVersion;
                    }
                });
            }
            catch (Exception ex)
            {
                // Clears the busy flag directly; the finally block below clears it again through
                // SetBusyIndicator.
                Is_BusyModel.IsBusy = false;
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Event Exit:");
        }

        private bool check_Progressbar_Can_Proceed(ProgressBarItem s)
        {
            // Allows only the step directly after the current one. For example, if the current Id
            // is 2, only Id 3 passes, and both earlier steps and steps further ahead are rejected.
            return s.Id == (CurrentStep.Id + 1);
        }

        /// <summary>
        /// Picks a help page from the current step's text and, for the Credentials step, the BI
        /// type. It loads that page from the InlineHelp folder beside the executing assembly into
        /// HelpControl.
        /// </summary>
        private async void GetHelpText(object obj)
        {
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Method Entry:");
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading Help Text...");
                await Task.Run(() =>
                {
                    string helpfile = string.Empty;
                    // Step names are compared exactly and case-sensitively. An unmatched step or
                    // BI type leaves helpfile empty.
                    if (CurrentStep.Text == "SSO/Web")
                    {
                        helpfile = "SingleSignOnDetails_Help.html";
                    }
                    else if (CurrentStep.Text == "Usage Tracking")
                    {
                        helpfile = "UsageTracking_Help.html";
                    }
                    else if (CurrentStep.Text == "Credentials")
                    {
                        switch (BIConnection.BI_Type.softwareType)
                        {
                            case BISoftware.OBIEE:
                                helpfile = "OBIEEConnectionDetails_Help.html";
                                break;
                            case BISoftware.BUSINESS_OBJECTS:
                                helpfile = "BOConnectionDetails_Help.html";
                                break;
                            case BISoftware.COGNOS:
                                helpfile = "CognosConnectionDetails_Help.html";
                                break;
                            case BISoftware.TABLEAU:
                                helpfile = "TableauConnectionDetails_Help.html";
                                break;
                            case BISoftware.BI_PUBLISHER:
                                helpfile = "BIPublisherConnectionDetails_Help.html";
                                break;
                            case BISoftware.MICROSTRATEGY:
                                helpfile = "MicroStrategyConnectionDetails_Help.html";
                                break;
                        }
                    }

                    string helpDocsPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "InlineHelp");
                    // With an empty helpfile, the combined path is the folder itself, which
                    // File.Exists reports as false. A missing page therefore returns without
                    // touching HelpControl, and the finally block still clears the busy indicator.
                    if (!File.Exists(Path.Combine(helpDocsPath, helpfile)))
                    {
                        return;
                    }

                    // Navigation and the change notification are sent to the dispatcher because
                    // this code runs inside Task.Run.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        HelpControl.Navigate(Path.Combine(helpDocsPath, helpfile));
                        OnPropertyChanged(() => HelpControl);
                    });
                });
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Method Exit:");
        }

        /// <summary>
        /// This is a deferred iterator, so a null biToolType throws only when enumeration starts,
        /// not at the call. For "tableau" in any letter case, AccessUsingSapToken is skipped, and
        /// every other BIUserType value is yielded.
        /// </summary>
        public IEnumerable<BIUserType> GetAllUserTypes(string biToolType)
        {
            foreach (var item in Enum.GetValues(typeof(BIUserType)).Cast<BIUserType>().ToList())
            {
                if (biToolType.ToLower() == "tableau" && item == BIUserType.AccessUsingSapToken)
                {
                    continue;
                }

                yield return item;
            }

        }

        private async void SaveConnection(object sender)
        {
            // On the Usage Tracking step, saving is left entirely to SaveDBConnectionCommand, with
            // no busy indicator or validation here.
            if (CurrentStep.Text == "Usage Tracking")
            {
                SaveDBConnectionCommand.Execute(sender);
                return;
            }
            ApiErrorMessage = new MessageModel();
            Is_BusyModel.SetBusyIndicator(true, "Saving Connection...");
            try
            {
                // An untested connection must pass Validate and the duplicate-name check, then be
                // tested, before the save branch below is reached.
                if (!IsConnectionValid)
                {
                    bool isValidData = Validate(BIConnection);
                    if (!isValidData)
                    {
                        return;
                    }
                    else
                    {
                        DispatchText("Verifying provided connection name already exist..");
                        // The duplicate-name check applies only to new (Id <= 0) DataSet models.
                        // Returning from inside try still runs the finally block, but skips the
                        // thread start after it.
                        if (BIConnection.Id <= 0 && BIConnection.ModelType == BIModelType.DataSet && DBManager.ConnectionNameExists(BIConnection))
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(
                           () => RadWindow.Alert(new DialogParameters()
                           {
                               Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV043"),
                               Header = "Alert",
                               Owner = (ContentControl)System.Windows.Application.Current.MainWindow
                           }));
                            Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV043").ToString());
                            return;
                        }
                        

                        // Test_BiConnectionAsync runs on a worker thread. Within this method, its
                        // result is read only through IsConnectionValid below.
                        await Task.Run(() =>
                        {
                            Test_BiConnectionAsync(null);
                        });
                    }
                }


                DispatchText("Verifying provided connection name already exist..");
                await Task.Run(() =>
                {
                    // All save work is gated on the flag, so a test that did not set it leads to
                    // the alert in the else branch.
                    if (IsConnectionValid)
                    {
                        DispatchText("Checking for BI connection version...");
                        if (BIConnection.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Checking for BI connection version...");
                            // Only OBIEE connections refresh their model version before saving.
                            BIConnection.SetModelVersion();
                        }

                        // When no additional URL is given, it falls back to the main connection
                        // Url.
                        if (String.IsNullOrEmpty(BIConnection.Additional_url))
                        {
                            BIConnection.Additional_url = BIConnection.Url;
                        }

                        if (BIConnection.BI_Conn_Type == BIConnectionType.Database)
                        {
                            // Database-type connections keep no recorded scripts, so the table and
                            // its XML form are reset.
                            BIConnection.Selenium_Scripts = new DataTable();
                            BIConnection.Selenium_Scripts_XML = string.Empty;
                        }

                        // SCHEMA access is added on every save. SCRIPT_RECORDING is removed or
                        // added depending on IsNormalConnection, and normal connections also drop
                        // their scripts.
                        BIConnection.AddAccessLevel(API_ACCESSLEVEL.SCHEMA);
                        if (BIConnection.IsNormalConnection)
                        {
                            BIConnection.RemoveAccessLevel(API_ACCESSLEVEL.SCRIPT_RECORDING);
                            BIConnection.Selenium_Scripts = null;
                            BIConnection.Selenium_Scripts_XML = string.Empty;
                        }
                        else
                        {
                            BIConnection.AddAccessLevel(API_ACCESSLEVEL.SCRIPT_RECORDING);
                        }

                        // Clears the user fields that don't belong to the chosen user type.
                        // NormalUserName clears both, AccessUsingSapToken clears the impersonation
                        // name, and Impersonate clears the act-as name. Any other type keeps both.
                        if (BIConnection.SelectedUserType == BIUserType.NormalUserName)
                        {
                            BIConnection.ImpersonateUserName = string.Empty;
                            BIConnection.ActAsUserName = string.Empty;
                        }
                        else if (BIConnection.SelectedUserType == BIUserType.AccessUsingSapToken)
                        {
                            BIConnection.ImpersonateUserName = string.Empty;
                        }
                        else if (BIConnection.SelectedUserType == BIUserType.Impersonate)
                        {
                            BIConnection.ActAsUserName = string.Empty;
                        }

                        if (BIConnection.Id <= 0)
                        {
                            //***** Saving New Model ***********//
                            Is_BusyModel.SetBusyIndicator(true, "Saving BI connection...");
                            // A new model takes its repository from ParentBIConnection and its
                            // model type from this view model before SaveNewModel runs.
                            BIConnection.Repository = ParentBIConnection.Repository;
                            BIConnection.ModelType = this.ModelType;
                            BIConnection.Image = "/Selvivik.Controls;component/Resources/Icons/Folder.png";
                            SaveNewModel();
                            //********** End *****************//
                        }
                        else
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Updating BI connection...");
                            //***** UpDating Existing Model ***********//
                            UpDateExistingModel();
                            //********** End *****************//
                            foreach (BIModel child in BIConnection.Children)
                            {
                                // Pool entries are keyed as child Id and ActualUserName joined by
                                // an underscore, e.g. "12_user". Each child of the updated
                                // connection has its entry cleared.
                                SeleniumDriverPoolManager.Instance.ClearPool($"{child.Id}_{child.ActualUserName}");
                            }
                        }

                        // An Id still equal to 0 after saving returns early, with the status
                        // cleared and no refresh or success message. A negative Id does not take
                        // this path.
                        if (BIConnection.Id == 0)
                        {
                            DispatchText(string.Empty);
                            return;
                        }

                        RefreshBIConnectionModels();
                        // Once the models are refreshed, the connection is treated as saved and
                        // tested, so a later save skips validation.
                        IsNew = false;
                        IsConnectionValid = true;

                        ApiErrorMessage = new MessageModel() { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV333").ToString(), Type = MESSAGETYPE.SUCCESS };
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV333").ToString());
                        DispatchText(string.Empty);
                    }
                    else
                    {
                        // Reached when IsConnectionValid is still false after the test step.
                        ApplicationDispatcher.Instance.Dispatch(
                       () => RadWindow.Alert(new DialogParameters()
                       {
                           Content = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV044")),
                           Header = "Alert",
                           Owner = (ContentControl)System.Windows.Application.Current.MainWindow
                       }));

                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV044").ToString());
                    }
                });
            }
            catch (Exception)
            {
                // Any exception during validation, testing or saving shows the same alert as a
                // failed test and sets the status text.
                ApplicationDispatcher.Instance.Dispatch(
                    () => RadWindow.Alert(new DialogParameters()
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV044"),
                        Header = "Alert",
                        Owner = (ContentControl)System.Windows.Application.Current.MainWindow
                    }));
                DispatchText("Provide Valid Details");
                Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV044").ToString());
            }
            finally
            {
                // Invoke blocks until the indicator is cleared on the UI thread.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
            }
            Thread closeThread = new Thread(Close_Thread) { IsBackground = true };
            closeThread.Start();
        }


        private async void Test_BiConnection(object obj)
        {
            // Starts BackgroundTest on a background thread and returns at once; a background
            // thread does not keep the process alive on exit.
            new Thread(() => BackgroundTest()) { IsBackground = true }.Start();
        }


        private void BackgroundTest()
        {
            try
            {
                DispatchText("Loading namespaces.");
                Is_BusyModel.SetBusyIndicator(true, "Loading namespaces.");
                // Namespaces are probed on a clone, so the fixed namespace and path set below
                // never overwrite the values being edited in BIConnection.
                var bi_conn = (BIModel)BIConnection.Clone(); 
                bi_conn.Bi_namespace = ":";
                bi_conn.Paths = "CAMID(\":\")";

                List<string> namespaces = CognosServiceContext.Instance.GetNamespaces(bi_conn);
                
                // An empty result only sets the status text; processing goes on with the empty
                // list.
                if (namespaces.Count <= 0)
                {
                    DispatchText("Not able to fetch the namespaces");
                }

                //Update List alone - Fix for casse sensitive
                string oldNamespace = BIConnection.Bi_namespace;
                // The fetched list replaces the old one whole, and the selection is then rebuilt
                // against it.
                BIConnection.Bi_namespace_List = namespaces;
                if (string.IsNullOrEmpty(BIConnection.Bi_namespace))
                {
                    // An empty current namespace selects the first entry, or null when the list is
                    // empty, with index 0 in both cases.
                    BIConnection.Bi_namespace = BIConnection.Bi_namespace_List.FirstOrDefault();
                    BIConnection.Bi_namespace_index = 0;
                }
                else
                {
                    // Otherwise the old value is matched exactly and case-sensitively. If it is
                    // absent, it is appended and selected. For example, [A, B] with old value "c"
                    // becomes [A, B, c] with index 2.
                    bool found = false;

                    for (int i = 0; i < BIConnection.Bi_namespace_List.Count; i++)
                    {
                        if (BIConnection.Bi_namespace_List[i] == oldNamespace)
                        {
                            BIConnection.Bi_namespace_index = i;
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        //Add old namespace to the List and select it
                        BIConnection.Bi_namespace_List.Add(oldNamespace);
                        // No earlier entry matched, so this scan stops at the appended entry, the
                        // last index.
                        for (int i = 0; i < BIConnection.Bi_namespace_List.Count; i++)
                        {
                            if (BIConnection.Bi_namespace_List[i] == oldNamespace)
                            {
                                BIConnection.Bi_namespace_index = i;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                DispatchText(ex.Message);
                // The exception text is shown both as status text and as an error message on the
                // view model.
                ApiErrorMessage = new MessageModel() { Content = ex.Message, Type = MESSAGETYPE.ERROR };
            }
            finally
            {
                // The indicator is cleared on the dispatcher whether or not fetching succeeded.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
            }
        }



        /// <summary>
        /// Calls RadWindow.Alert directly with the message stored under 0xBIV043, so the caller
        /// must already be on the UI thread.
        /// </summary>
        private static void ShowTestFailureDialog()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV043")),
                Header = "Alert",
                Owner = (ContentControl)System.Windows.Application.Current.MainWindow
            });

        }

        /// <summary>
        /// Same as above, using the message stored under 0xBIV044.
        /// </summary>
        private static void ShowDialog()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV044")),
                Header = "Alert",
                Owner = (ContentControl)System.Windows.Application.Current.MainWindow
            });
        }

        private void Close()
        {
            // Only clears the busy indicator; it does not touch the connection or the window.
            Is_BusyModel.SetBusyIndicator(false);
        }

        private static void Close_Thread()
        {
            
        }

        /// <summary>
        /// Builds a SQL Server connection string in "Server=host,port" form from the advanced
        /// database details. Windows authentication uses SSPI, and any other type passes UserName
        /// and Password as UID and PWD.
        /// </summary>
        private void FetchDatabaseNames()
        {
            string connString = string.Empty;
            if (BIConnection.AdvancedDetails_DBConnection.sqlserverAuthType == (int)SupportedSQLServerAuthType.WindowsAuthentication)
            {
                connString = $"Server={BIConnection.AdvancedDetails_DBConnection.Host},{BIConnection.AdvancedDetails_DBConnection.Port};Integrated Security=SSPI;";
            }
            else
            {
                connString = $"Server={BIConnection.AdvancedDetails_DBConnection.Host},{BIConnection.AdvancedDetails_DBConnection.Port};UID={BIConnection.AdvancedDetails_DBConnection.UserName};PWD={BIConnection.AdvancedDetails_DBConnection.Password};";
            }

            DataSet ds = RepositoryUpgrade.GetDatabaseList(connString);
            List<string> expectedBatabaseNameList = new List<string>();
            // Expects the returned DataSet to hold at least one table with a NAME column.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Names are trimmed and upper-cased, e.g. " master " becomes "MASTER". The list
                // stays local to this method.
                expectedBatabaseNameList.Add(ds.Tables[0].Rows[i]["NAME"].ToString().Trim().ToUpper());
            }
        }
    }
}
