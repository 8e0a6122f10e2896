/*
 * Reads a Tableau dashboard's parameters from a browser session, and applies the user's selected
 * parameters back to that dashboard, recording the outcome on the current job. Both methods build
 * a command table from TableauDataService's schema and run it on a background task. That table
 * runs in the embedded CefSharp browser when the app is not the server and the connection selects
 * WPFBrowser, and through Selenium otherwise. GetParameters turns the returned "Parameters" JSON
 * into TableauParameter entries. LoginAndApply checks or performs sign-in, opens the dashboard,
 * then runs one script group per selected parameter in Order_Number order. It reports the result
 * through Message and, in some branches, CurrentJob.Status.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using System.Windows;
using Selvivik.CommonControls.Model;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Selvivik.CommonControls.Model.Functional;
using System.Windows.Controls;
using System.Data.SQLite;
using static Selvivik.Common.DelegateFactory;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.GridView;
using System.Runtime.CompilerServices;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class ParametersControlViewModel : ViewModelBase, IViewModel
    {
        /// <summary>
        /// Runs the parameter-reading step template against the test case's connection, then parses
        /// the result into TableauParameter entries. Entries are added inside the callback handed
        /// to ApplicationDispatcher.Dispatch, and the list is returned after that call.
        /// </summary>
        public async Task<List<TableauParameter>> GetParameters()
        {
            var parametersList = new List<TableauParameter>();

            var functionalTC = TestCase as FunctionalTestCaseModel;

            var _tableauService = new TableauDataService();
            // Each returned row is copied by ItemArray because a DataRow already belongs to its
            // own table, and adding it as-is to another table throws.
            var vizDatarows = _tableauService.GetVizParameters_StepsTemplate(false);

            var table = _tableauService.SeleniumCommandsSchemaStructure;

            foreach (DataRow row in vizDatarows)
            {
                table.Rows.Add(row.ItemArray);
            }

            int waitTimeoutInSeconds = 0;
            // A missing or non-numeric "SeleniumBrowserTimeOut" value leaves the timeout at 0,
            // since TryParse sets its out value to 0 on failure.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out waitTimeoutInSeconds);

            var browserProp = new BrowserProperties(functionalTC.UniqueKey, functionalTC.BIConnection.SelectedBrowser, waitTimeoutInSeconds, BIConnection.Mapping);

            object vizData = null;

            if (!GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Browser.WPFBrowser)
            {
                var IsDOMReadyRow = table.NewRow();

                // Column 0 holds the command, column 1 the script, and column 2 the key under
                // which the result is stored. The "Error" row in LoginAndApply is read back by
                // that same key.
                IsDOMReadyRow[0] = "runScript";
                IsDOMReadyRow[1] = "return window.IsDOMReady;";
                IsDOMReadyRow[2] = "IsDOMReady";

                // Inserting at index 0 makes the DOM-ready check run before every template step.
                table.Rows.InsertAt(IsDOMReadyRow, 0);

                vizData = await Task.Run(() => _tableauService.ExecuteUsing_Cefsharp_WPFBrowser(functionalTC.BIConnection, browserProp, table));
            }
            else
            {
                vizData = await Task.Run(() => _tableauService.ExecuteSeleniumSteps(functionalTC.BIConnection, browserProp, table));
            }

            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                var dictionary = vizData as Dictionary<string, object>;

                // The executor's result must be a dictionary holding "CurrentSheet" and
                // "Parameters" entries.
                var currentSheet = dictionary["CurrentSheet"].ToString();

                var jsonText = dictionary["Parameters"].ToString();

                // Each JSON item is read dynamically. It needs a name and a values array whose
                // items carry displayValue, and it may have a currentValue with formattedValue.
                var airAgencyParameters = Newtonsoft.Json.JsonConvert.DeserializeObject<List<dynamic>>(jsonText);

                foreach (var parameter in airAgencyParameters)
                {
                    var name = parameter.name.ToObject<string>();

                    // Names are compared after trimming and lower-casing, so " None " and "NONE"
                    // are both skipped.
                    if (name.Trim().ToLower().Equals("none"))
                        continue;

                    // A parameter with no currentValue gets an empty SelectedValue, and every
                    // added entry starts visible.
                    parametersList.Add(new TableauParameter
                    {
                        Name = name,
                        Values = new ObservableCollection<object>(((IEnumerable<dynamic>)parameter.values).Select(a => (object)a.displayValue.Value)),
                        SelectedValue = parameter.currentValue != null ? parameter.currentValue.formattedValue : "",
                        Visible = true
                    });
                }
            });

            return parametersList;
        }
        /// <summary>
        /// Does nothing, and sets no message, unless at least one selected, non-system parameter
        /// exists.
        /// </summary>
        public async Task LoginAndApply()
        {
            if (ParametersCollection != null && ParametersCollection.Count > 0)
            {
                // The JSON round trip yields new TableauParameter objects holding the selected
                // values, separate from those in ParametersCollection.
                var selectedParameters = JsonConvert.SerializeObject(ParametersCollection.Where(p => p.Selected && !p.IsSystemParam).ToList());

                var selectedParametersList = JsonConvert.DeserializeObject<List<TableauParameter>>(selectedParameters.ToString());

                if (selectedParametersList.Count > 0)
                {
                    BusyModel.SetBusyIndicator(true, "SSO Login ...");

                    var functionalTC = TestCase as FunctionalTestCaseModel;

                    // The session check is made only for the embedded browser outside server mode.
                    // Its result also decides, further down, whether the sign-in check is skipped.
                    bool sessionChecked = !GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Browser.WPFBrowser;
                    if (sessionChecked)
                    {
                        var users = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);

                        // Takes the first user of the connection's mapping whose Bi_namespace
                        // matches the connection's.
                        var connectionUsers = users.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();

                        var loggedIn = await BIOperationsManager.Instance.CheckConnectionSession(connectionUsers.BI_Type.softwareType, new List<BIModel>() { connectionUsers }, 0);

                        if (loggedIn)
                        {
                            if (GetBrowserInstance != null)
                            {
                                GetBrowserInstance();
                            }
                        }
                        else
                        {
                            // A session that is not logged in ends the method here, without
                            // setting a message or a job status.
                            return;
                        }
                    }

                    int waitTimeoutInSeconds = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out waitTimeoutInSeconds);

                    var seleniumBrowserType = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                    // Enum.Parse throws if the configured "SeleniumBrowserType" text is not a
                    // Browser member name.
                    var BrowserType = (Browser)Enum.Parse(typeof(Browser), seleniumBrowserType);

                    var _login = new TableauLoginJob();

                    var Properties = new GetTaskProperties();
                    var _tableauService = new TableauDataService();

                    var _jsApiManager = new TableauJSApiManager();


                    BusyModel.SetBusyIndicator(true, "SSO Login...");

                    // This overwrites the connection's browser with the configured one. Every
                    // later WPFBrowser check therefore depends on the configuration; the sign-in
                    // shortcut below also needs the browser chosen earlier.
                    functionalTC.BIConnection.SelectedBrowser = BrowserType;

                    var browserProp = new BrowserProperties(functionalTC.UniqueKey, BrowserType, waitTimeoutInSeconds, functionalTC.BIConnection.Mapping)
                    {
                        Width = Properties.BrowserWidth,
                        Height = Properties.BrowserHeight
                    };

                    bool loginDone = false;

                    if (sessionChecked && functionalTC.BIConnection.SelectedBrowser == Browser.WPFBrowser)
                    {
                        // The embedded browser is treated as already signed in only when the
                        // session check above ran, as it returned early on failure.
                        loginDone = true;
                    }
                    else
                    {
                        // Asks the service whether the browser session is already signed in to
                        // Tableau. SSO login below runs only if this returns false.
                        loginDone = await Task.Run(() => _tableauService.IsTableauLoggedIn(functionalTC.BIConnection, browserProp));
                    }

                    TableauLoginJob _login1 = new TableauLoginJob();

                    if (!loginDone)
                    {
                        // SSO login uses the task properties' browser size, not browserProp.
                        loginDone = await Task.Run(() => _login.SSO_Login(functionalTC.UniqueKey, functionalTC.BIConnection, Properties.BrowserWidth, Properties.BrowserHeight));
                    }


                    if (loginDone)
                    {
                        BusyModel.SetBusyIndicator(true, "Loading Visualization...");

                        var _dataSetBiObject = functionalTC.BiObject as TableauObject;

                        // A clone is edited so that the connection's own tableau_content_url is
                        // left unchanged.
                        var connectionModel = (BIModel)functionalTC.BIConnection.Clone();
                        connectionModel.tableau_content_url = _dataSetBiObject.Path;
                        // Replaces the last path segment with the parent task's object name. For
                        // example, "site/views/Book/Sheet1" with actual name "Summary" becomes
                        // "site/views/Book/Summary". The path must contain '/', or Substring gets
                        // -1 and throws.
                        connectionModel.tableau_content_url = connectionModel.tableau_content_url.Substring(0, connectionModel.tableau_content_url.LastIndexOf('/')) + "/" + CurrentJob.ParentTask.BiObject.GetActualName();

                        var dashboardUrl = _tableauService.ConstructDashboardUrl(connectionModel);

                        var urlRedirectUpdate = TableauTemplateService.GetLaunch_StepsTemplate();
                        // The launch template steps are loaded into _jsApiManager.dataTable, and
                        // those rows are copied after the open row below.
                        _jsApiManager.AddApiParameters(new ApiParameters(dashboardUrl, "", 1000), urlRedirectUpdate.ToArray(), true);

                        // The open command appends a Tableau ":size" argument of height then
                        // width, for example "?:size=800,1200".
                        var launchRow = new object[] { "open", $"{dashboardUrl}?:size={Properties.BrowserHeight},{Properties.BrowserWidth}", string.Empty };

                        var table = _tableauService.SeleniumCommandsSchemaStructure;

                        table.Rows.Add(launchRow);

                        foreach (DataRow row in _jsApiManager.dataTable.Select())
                        {
                            table.Rows.Add(row.ItemArray);
                        }

                        if (!GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Browser.WPFBrowser)
                        {
                            var IsDOMReadyRow = table.NewRow();

                            IsDOMReadyRow[0] = "runScript";
                            IsDOMReadyRow[1] = "return window.IsDOMReady;";
                            IsDOMReadyRow[2] = "IsDOMReady";

                            // For the embedded browser the DOM-ready check goes ahead of even the
                            // open row.
                            table.Rows.InsertAt(IsDOMReadyRow, 0);

                            await Task.Run(() => _tableauService.ExecuteUsing_Cefsharp_WPFBrowser(functionalTC.BIConnection, browserProp, table));
                        }
                        else
                        {
                            await Task.Run(() => _tableauService.ExecuteSeleniumSteps(functionalTC.BIConnection, browserProp, table));
                        }

                        BusyModel.SetBusyIndicator(true, "Applying Selected Paramters...");

                        var tableauService = new TableauDataService();
                        var table1 = tableauService.SeleniumCommandsSchemaStructure;

                        // ErrorMessage is cleared once before all parameters, so a message left
                        // from an earlier run is not read as a failure.
                        table1.Rows.Add(new object[] { "runScript", "window.ErrorMessage='';", string.Empty });

                        foreach (var parameter in selectedParametersList.OrderBy(p => p.Order_Number))
                        {
                            /// This reseting to set the called back
                            table1.Rows.Add(new object[] { "runScript", "window.ParametersChanged=false;", string.Empty });
                            // The parameter is serialized into a single-quoted JS string and escaped,
                            // so a quote inside its JSON does not end that string early.
                            table1.Rows.Add(new object[] { "runScript", "window.ChangeParameterValues('" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(parameter)) + "');", "Applying Parameter : " + parameter.Name });
                            // Each parameter uses the same four-step sequence: reset the
                            // ParametersChanged flag, call ChangeParameterValues, run-and-wait on
                            // the flag, then store ErrorMessage under the "Error" key.
                            table1.Rows.Add(new object[] { "runScriptAndWait", "return window.ParametersChanged;", string.Empty });
                            table1.Rows.Add(new object[] { "runScript", "return window.ErrorMessage;", "Error" });
                        }

                        object vizData = null;

                        // Unlike the launch table, this table gets no IsDOMReady row prepended,
                        // since the dashboard was already opened in the same session.
                        if (!GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Browser.WPFBrowser)
                        {
                            vizData = await Task.Run(() => tableauService.ExecuteUsing_Cefsharp_WPFBrowser(functionalTC.BIConnection, browserProp, table1));
                        }
                        else
                        {
                            vizData = await Task.Run(() => tableauService.ExecuteSeleniumSteps(functionalTC.BIConnection, browserProp, table1));
                        }

                        var output = vizData as Dictionary<string, object>;

                        // An "Error" entry that is empty counts as success and marks the job
                        // Passed. A non-empty entry marks it Failed and copies the text to the
                        // job.
                        if (output.ContainsKey("Error"))
                        {
                            Message = output["Error"].ToString();

                            if (string.IsNullOrEmpty(Message))
                            {
                                Message = "Parameters Applied Succesfully.";
                                CurrentJob.Status = ArchitectedInterfaces.RunStatus.Passed;
                            }
                            else
                            {
                                CurrentJob.Status = ArchitectedInterfaces.RunStatus.Failed;
                                CurrentJob.Message = Message;
                            }
                        }
                        else
                        {
                            // With no "Error" key the success message is shown, but the job status
                            // is left as it was.
                            Message = "Parameters Applied Succesfully.";
                        }


                    }
                    else
                    {
                        Message = "Failed to Login to tableau environment.";
                        CurrentJob.Status = ArchitectedInterfaces.RunStatus.Failed;
                        // The log line is prefixed with the current method's name through
                        // reflection.
                        Logger4Net.Write(LogLevel.Error, string.Format("{0}:{1}.", MethodBase.GetCurrentMethod().Name, "Selenium Login Failed."));
                    }
                }
            }
        }
    }
}
