/*
 * Loads and asserts the parameters of a functional test case for the parameters control. Opening
 * the look-up editor shows a busy indicator. On a client whose connection is browserless, it first
 * checks the BI connection session and stops if the check fails. With a current job, it rebuilds
 * ParametersCollection from the job's data and saves. Without one, it runs the parent Get or
 * Switch task, then saves or compares workbook parameters. BusyModel is shared state that the
 * workbook path may replace with the parent task's own model.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Common;
using Telerik.Windows.Controls.GridView;
using Selvivik.Data;
using Newtonsoft.Json;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Behaviors;
using System.Data.SqlClient;
using Selvivik.Common.Logging;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition.Primitives;
using Microsoft.PowerBI.Api.Models;
using System.CodeDom.Compiler;
using System.Drawing.Drawing2D;
using Microsoft.SqlServer.Server;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class ParametersControlViewModel : ViewModelBase, IViewModel
    {
        /// <summary>
        /// Exceptions are caught and logged here because an async void handler has no caller to
        /// observe them; the busy indicator is cleared on failure or early return, and otherwise by
        /// GetBiParameters.
        /// </summary>
        async void OpenLookUpEditor(object param)
        {
            try
            {

                BusyModel.SetBusyIndicator(true, "Downloading Parameters...");

                if (CurrentJob != null)
                {
                    Selvivik.CommonControls.Model.Functional.FunctionalTestCaseModel functionalTC = TestCase as Selvivik.CommonControls.Model.Functional.FunctionalTestCaseModel;

                    if (!GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Common.Browser.BrowserLess)
                    {


                        var taskNames = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);
                        var taskName = taskNames.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();


                        // Checks the session for the single BI model whose namespace matches the
                        // connection; a false result clears the busy indicator and abandons the
                        // load.
                        var res = await BIOperationsManager.Instance.CheckConnectionSession(taskName.BI_Type.softwareType, new List<BIModel> { taskName }, 0);

                        var IsListParametersSuccess = res;

                        if (!IsListParametersSuccess)
                        {
                            BusyModel.SetBusyIndicator(false);
                            return;
                        }
                        // The browser instance is requested only after a successful session check.
                        GetBrowserInstance?.Invoke();
                    }

                    // Task.Run moves the parameter load off the calling thread; its exceptions
                    // still surface through the await into the catch below.
                    await Task.Run(() => GetBiParameters());
                }
                else
                {
                    // When reached from here CurrentJob is null, so the parent-task check in that
                    // method shows the alert after any session check.
                    await Get_Workbook_Parameters_AllTestplans();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Asserts the current job's parameters; the finally block clears the busy indicator on
        /// every path, including the early alert return.
        /// </summary>
        async void AssertAction(object param)
        {
            try
            {
                // Both the job and its data must exist before asserting; otherwise the coded
                // message is shown and nothing runs.
                if (CurrentJob == null || CurrentJob.Data == null)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1074").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow,
                    });
                    return;
                }

                BusyModel.SetBusyIndicator(true, "Asserting ...");
                await Task.Run(() => AssertParameters());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Runs the parent task first, then replaces ParametersCollection with the job's data for
        /// this test case and saves.
        /// </summary>
        async Task GetBiParameters()
        {
            if (CurrentJob.ParentTask != null)
            {
                await CurrentJob.ParentTask.Execute_Mandatory(true, true);
            }

            //....Construction of parameters list in testcase....
            List<TableauParameter> ExistingData = null;
            // The cast throws if GetData returns anything other than a List<TableauParameter>; a
            // null result leaves the collection unchanged.
            ExistingData = (List<TableauParameter>)await CurrentJob.GetData(TestCase);
            if (ExistingData != null)
            {
                // Entries with order 0 get one more than the current maximum. Because the maximum
                // is recomputed per entry, orders 0, 0, 2 become 3, 4, 2.
                ExistingData.ToList().ForEach(f => f.Order_Number = f.Order_Number == 0 ? (ExistingData.Any() ? (ExistingData.Max(x => x.Order_Number) + 1) : 1) : f.Order_Number);
                ParametersCollection = new ObservableCollection<TableauParameter>(ExistingData);
            }
            //....Construction of parameters list in testcase ends....

            SaveAction(null);
            // Clears the indicator set before the load started.
            BusyModel.SetBusyIndicator(false);
        }

        async Task Get_Workbook_Parameters_AllTestplans()
        {
            Selvivik.CommonControls.Model.Functional.FunctionalTestCaseModel functionalTC = TestCase as Selvivik.CommonControls.Model.Functional.FunctionalTestCaseModel;

            if (!GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Common.Browser.BrowserLess)
            {


                var taskNames = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);
                var taskName = taskNames.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();


                var res = await BIOperationsManager.Instance.CheckConnectionSession(taskName.BI_Type.softwareType, new List<BIModel> { taskName }, 0);

                var IsListParametersSuccess = res;

                if (!IsListParametersSuccess)
                {
                    BusyModel.SetBusyIndicator(false);
                    return;
                }
                GetBrowserInstance?.Invoke();
            }

            string return_Mesage = string.Empty;

            // Only Get and Switch parent tasks are executed; any other type leaves return_Mesage
            // empty, which leads to the compare branch.
            if ((CurrentJob?.ParentTask != null) && (!String.IsNullOrEmpty(CurrentJob.ParentTask.Id)))
            {
                var ParentTask = (functionalTC.SelectedTasksCollection.Where(r => r.Id == CurrentJob.ParentTask.Id).FirstOrDefault());

                if (ParentTask.Type == FunctionalTaskType.Get)
                {
                    // The control adopts the parent task's BusyModel, so later indicator calls
                    // here drive that task's indicator.
                    BusyModel = ((GetTaskModel)ParentTask).BusyModel;
                    return_Mesage = await ParentTask.Execute_Mandatory(false, true);
                }
                else if (ParentTask.Type == FunctionalTaskType.Switch)
                {
                    BusyModel = ((SwitchTaskModel)ParentTask).BusyModel;
                    return_Mesage = await ParentTask.Execute_Mandatory(false, true);
                }
            }


            if (CurrentJob?.ParentTask == null) 
            {
                BusyModel.SetBusyIndicator(false);
                // Dispatched because this code may run off the UI thread and the dialog needs the
                // main window as owner.
                ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1074").ToString()
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow,

                }));
            } // Taken null check for CurrentTask.ParentTask because it was giving error while assigning actual value.
            else if (!string.IsNullOrEmpty(return_Mesage))
            {
                // A non-empty message from the parent task leads to a save instead of a
                // comparison.
                ApplicationDispatcher.Instance.Dispatch(() =>
              SaveAction(null));
            }
            else
            {
                // Otherwise the workbook's parameters are fetched and compared against a snapshot
                // of the current collection.
                var Jsonparameterlist = await GetTableauWorkbookParameters();
                List<TableauParameter> TestcaseParameterlist = Jsonparameterlist;

                Compare_Parameters(ParametersCollection.ToList(), TestcaseParameterlist);
            }
        }
    }
}
