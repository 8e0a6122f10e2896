/*
 * Refreshes and captures report filters for a test case view model, keeping a shared busy
 * indicator visible while it works. SyncData turns the indicator on, sets Is_Refresh and picks a
 * path by whether CurrentJob is set. With a job, the stored filter JSON is rewritten with every
 * filter unselected, the parent task is re-run, and the job's data replaces FiltersCollection
 * before saving. Without a job, and in CaptureFilters, a client using Edge must first pass a
 * session check and obtain the browser, then per-software work runs on a thread-pool task.
 */
using System;
using Telerik.Windows.Controls;
using Microsoft.PowerBI.Api.Models;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Selvivik.Common.Logging;
using Telerik.Windows.Data;
using Rules;
using Newtonsoft.Json;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Converter;
using Selvivik.Common.Behaviors;
using CefSharp;
using System.Windows.Documents;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class FilterControlViewModel : ViewModelBase, IViewModel
    {
        public async void SyncData()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Downloading Filters...");
                Is_Refresh = true;
                if (CurrentJob != null)
                {
                    await GetFilters_FunctionalTP();
                }
                else
                {
                    await GetFilters_AllTestPlans();
                    // GetFilters_FunctionalTP clears the indicator itself, so it is only cleared
                    // here for the no-job path.
                    BusyModel.SetBusyIndicator(false);
                }
            }
            catch (Exception ex)
            {
                // This method is async void, so failures must be logged here because no caller can
                // observe them; the busy notice is also cleared on this path.
                Logger4Net.WriteException(ex);
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// The finally block clears the busy indicator on every exit, including the early return
        /// when the session check fails.
        /// </summary>
        public async Task<List<TableauFilter>> CaptureFilters()
        {
            List<TableauFilter> filtersList = new List<TableauFilter>();
            try
            {
                var functionalTC = (Testcase as FunctionalTestCaseModel);
                BusyModel.SetBusyIndicator(true, "Preparing for Capture ...");

                bool isConnected;
                // Only non-server clients using Edge need the session check; server runs and other
                // browsers go straight to the task below.
                if (!Selvivik.Common.GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Selvivik.Common.Browser.EdgeBrowser)
                {
                    BIModelCollection userCollection = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);

                    // Takes the first model in the user's collection whose namespace matches the
                    // test case's connection.
                    var biModel = userCollection.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();
                    isConnected = await BIOperationsManager.Instance.CheckConnectionSession(biModel.BI_Type.softwareType, new List<BIModel> { biModel });

                    if (!isConnected)
                    {
                        return filtersList;
                    }

                    // The browser callback runs only when a handler has been assigned.
                    if (GetBrowserInstance != null)
                    {
                        GetBrowserInstance();
                    }
                }

                await Task.Run(() =>
                {
                    switch (functionalTC.BIConnection.BI_Type.softwareType)
                    {
                        case BISoftware.TABLEAU:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // The message box is sent through the dispatcher because, after an await, this
                // catch may run off the UI thread.
                ApplicationDispatcher.Instance.Dispatch(() => { System.Windows.MessageBox.Show(ex.Message); });
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
            return filtersList;
        }

        private async Task GetFilters_FunctionalTP()
        {
            if (CurrentJob.ParentTask != null)
            {
                // Data holds a UTF-8 JSON list of filters. For example, a stored list of three
                // filters with two selected is written back with all three unselected, so the
                // parent task runs with no filter selected.
                if (CurrentJob.Data != null && CurrentJob.Data.Length > 0)
                {
                    var filtersJson = Encoding.UTF8.GetString(CurrentJob.Data);
                    var filtersList = JsonConvert.DeserializeObject<List<TableauFilter>>(filtersJson.ToString(), new FilterValueConverter());
                    filtersList.ForEach(f => f.Selected = false);
                    var serializedOutput = JsonConvert.SerializeObject(filtersList.ToList());
                    var byteArrayToStream = Encoding.UTF8.GetBytes(serializedOutput);
                    CurrentJob.Data = byteArrayToStream;
                }
                // Runs after the rewrite so the parent task reads the reset data.
                await this.CurrentJob.ParentTask.Execute_Mandatory(true);
            }
          
            // Runs even without a parent task; a null result keeps the existing FiltersCollection.
            var filtersReceived = await this.CurrentJob.GetData(this.Testcase);
            if(filtersReceived!=null)
                this.FiltersCollection = new ObservableCollection<TableauFilter>(filtersReceived);
            // Saving and clearing the indicator happen whether or not filters were received.
            SaveAction(null);
            BusyModel.SetBusyIndicator(false);
        }
     
        private async Task GetFilters_AllTestPlans()
        {
            var functionalTC = (Testcase as FunctionalTestCaseModel);

            bool isConnected;
            if (!GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Selvivik.Common.Browser.EdgeBrowser)
            {
                BIModelCollection userCollection = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);

                var biModel = userCollection.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();
                isConnected = await BIOperationsManager.Instance.CheckConnectionSession(biModel.BI_Type.softwareType, new List<BIModel> { biModel });

                if (!isConnected)
                {
                    // A failed check is logged, not thrown, so SyncData still clears the indicator
                    // afterwards.
                    Logger4Net.Write(LogLevel.Error, "Unable to establish connection");
                    return;
                }

                if (GetBrowserInstance != null)
                {
                    GetBrowserInstance();
                }
            }
            // The switch on BI software type runs on the thread pool rather than the caller's
            // thread.
            await Task.Run(async () =>
            {
                switch (functionalTC.BIConnection.BI_Type.softwareType)
                {
                    case BISoftware.POWER_BI:
                        break;
                    case BISoftware.TABLEAU:
                    default:
                        break;
                }
            });
        }
    }

}
