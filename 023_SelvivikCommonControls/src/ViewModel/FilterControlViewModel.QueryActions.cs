/*
 * Fetches the worksheet list for a BI Publisher task and captures the filters of the selected
 * worksheets. GetWorksheets may first check a BI 4.x session and open a browser. It then runs the
 * matching task's mandatory step on a worker thread, takes that task's worksheets, and reselects
 * those named in the job's comma-separated CurrentWorksheet. While it runs, the worksheets command
 * field is nulled, and the finally block rebuilds it. QueryFiltersAction writes the selected names
 * back into CurrentWorksheet, captures filters, numbers the unordered ones and saves.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Data;
using Selvivik.Entities;
using Korzh.EasyQuery;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class FilterControlViewModel : ViewModelBase, IViewModel
    {
        #region Command Bindings

        private async void GetWorksheets(object obj)
        {
            BusyModel.SetBusyIndicator(true, "Loading Worksheets...");
            // Holds the view model's own busy model, because BusyModel is reassigned to the task's
            // model further down and must be restored in the finally block.
            var ownBusyModel = BusyModel;
            _getWorksheetsCommand=null;

            // The as cast yields null when Testcase is not a functional test case, which is why
            // the finally block checks it before clearing the driver pool.
            FunctionalTestCaseModel functionalTC = Testcase as FunctionalTestCaseModel;
            try 
            {
                // Only a null argument starts a fetch. A non-null argument goes straight to the
                // finally block, which resets the busy state and the command but leaves the driver
                // pool alone.
                if (obj == null)
                {
                    try
                    {
                        if (CurrentJob != null && CurrentJob.ParentTask != null)
                        {
                            #region BI 4.x Browser Check
                            // The session check and browser launch run only on a client, not a
                            // server, and only when the BI 4.x browser is selected.
                            if ((!GlobalSharedData.Instance.IsServer) && functionalTC.BIConnection.SelectedBrowser == Browser.BI_4X)
                            {
                                
                                var users = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);
                                BIModel selectedItem = users.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();
                                // Checks the session of the user whose namespace matches the
                                // connection's. If it fails, the method returns early, but the
                                // finally block still runs.
                                var checkSession = await BIOperationsManager.Instance.CheckConnectionSession(selectedItem.BI_Type.softwareType, new List<BIModel> { selectedItem }, 0);
                                var sesssionStatus = checkSession;
                                if (!sesssionStatus)
                                {
                                    Logger4Net.Write(LogLevel.Error, "Unable to establish connection");
                                    return;
                                }

                                if (GetBrowserInstance != null)
                                {
                                    GetBrowserInstance();
                                }
                            }
                            #endregion

                            await Task.Run(async () =>
                            {
                                #region BIP Worksheet collection Fetching and assignment

                                // Takes the first selected task whose Type matches the job's
                                // parent task; only a BI Publisher task is handled.
                                var task = functionalTC.SelectedTasksCollection.Where(a => a.Type == CurrentJob.ParentTask.Type).FirstOrDefault();
                                if (task.Type == FunctionalTaskType.BIPublisherTask)
                                {
                                    var bipTask = task as GetTaskModel;

                                    // From here on the busy indicator belongs to the task's model.
                                    // The finally block turns off the task's indicator, then
                                    // restores and turns off the one set at the start.
                                    BusyModel = bipTask.BusyModel;
                                    await bipTask.Execute_Mandatory(true, true);

                                    WorksheetsCollection = bipTask.WorksheetsCollection;
                                    if (!string.IsNullOrEmpty(CurrentJob.CurrentWorksheet.Trim()))
                                    {
                                        // For example, "Sales,,Summary" yields Sales and Summary,
                                        // and each is marked selected when a worksheet of that
                                        // name exists. Names with no match are ignored.
                                        var currentWorksheetList = CurrentJob.CurrentWorksheet.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                        foreach (var sheet in currentWorksheetList)
                                        {
                                            var current = WorksheetsCollection.Where(w => ((PageObject)w).Name == sheet).FirstOrDefault();
                                            if (current != null)
                                                ((PageObject)current).Selected = true;
                                        }
                                    }
                                }
                                #endregion
                            });
                        }
                    }
                    catch (Exception exp)
                    {
                        Logger4Net.WriteException(exp);
                    }
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }
            finally
            {
                if (obj == null && functionalTC != null)
                {
                    // Releases the Selenium drivers held under this test case's unique key once
                    // the fetch is done.
                    SeleniumDriverPoolManager.Instance.ClearPool(functionalTC.UniqueKey);
                }

                // This first turns off whichever model is current, possibly the task's. It then
                // restores the original model and turns that off too.
                BusyModel.SetBusyIndicator(false);
                BusyModel = ownBusyModel;
                BusyModel.SetBusyIndicator(false);
                // Recreates the command around GetWorksheetsAction, undoing the null set at the
                // start.
                _getWorksheetsCommand = new DelegateCommand<object>(GetWorksheetsAction);
            }


        }

        #endregion

        #region Private Methods



        private async void QueryFiltersAction(object obj)
        {
            #region Setting TableauIQ Filter Properties
            try 
            {
                BusyModel.SetBusyIndicator(true, "Querying Worksheet Filters...");
                Message = string.Empty;

                // With no worksheet selected, the method sets the message, logs it and returns;
                // the finally block clears the busy indicator again.
                if (!WorksheetsCollection.Where(w => ((PageObject)w).Selected).Any())
                {
                    Message = "Please select a Worksheet. Click on Refresh button to fetch the list of worksheets.";
                    BusyModel.SetBusyIndicator(false);
                    Logger4Net.Write(LogLevel.Error, Message);
                    return;
                }

                // Selected Sales and Summary become "Sales,Summary", the same format GetWorksheets
                // splits on commas.
                CurrentWorksheet = string.Join(",", WorksheetsCollection.Where(w => ((PageObject)w).Selected).Select(s => ((PageObject)s).Name).ToList());
                UpdateType = SelectedUpdate.Key;
                var capturedFilters = await CaptureTableau_Filters();

                //Updating Filter Order
                capturedFilters.ToList().ForEach(f =>
                {
                    // A filter with order 0 gets the highest order plus one, so the orders 2, 0
                    // and 5 become 2, 6 and 5.
                    f.Order_Number = f.Order_Number == 0 ? capturedFilters.Any() ? capturedFilters.Max(x => x.Order_Number) + 1 : 1 : f.Order_Number;
                });

                // Replaces the whole collection instead of merging, then persists it through
                // SaveAction.
                FiltersCollection = new ObservableCollection<TableauFilter>(capturedFilters);
                SaveAction(null);
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }
            #endregion
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }
        /// <summary>
        /// Set to null while GetWorksheets runs and rebuilt in its finally block.
        /// </summary>
        private DelegateCommand<object> _getWorksheetsCommand = null;

        #endregion
    }
}
