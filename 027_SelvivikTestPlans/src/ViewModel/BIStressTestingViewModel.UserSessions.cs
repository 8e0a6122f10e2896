/*
 * Checks BI sessions and exports the selected stress rows for the stress-testing view model.
 * GetDistinctBIUsers reduces stress rows to one BIModel per user name. CheckBIUserSession asks the
 * service context that matches the current BIModel's software type whether its session holds, and
 * for OBIEE it then builds user cookies. ExportDashboard asks the user to confirm, takes a
 * snapshot of the checked rows and passes it to SaveDashboardCollection on the application
 * dispatcher while a busy indicator shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using Selvivik.CommonControls;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Behaviors;
using System.Runtime.CompilerServices;


namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {

        /// <summary>
        /// Selects distinct Bi Models from the model list based on userId
        /// </summary>
        /// <param name="models"></param>
        public static List<BIModel> GetDistinctBIUsers(List<StressModel> models)
        {
            List<BIModel> biModels = new List<BIModel>();
            foreach (StressModel biModel in models)
            {
                var model = biModel.BIModel;
                // Rows are compared by ActualUserName only, so the first row seen for a user wins;
                // for example, rows for A, B, A yield the BIModels of the first A and of B.
                if (biModels.Any(u => u.ActualUserName == model.ActualUserName) == false)
                    biModels.Add(model);
            }
            return biModels;
        }
        private async Task<bool> CheckBIUserSession()
        {
            List<BIModel> biModels = new List<BIModel>();
            // The service contexts take a list, so the single current BIModel is wrapped in a
            // one-item list.
            biModels.Add(BIModel);

            // Starts as true, so a software type with no case below counts as connected.
            bool isConnected = true;
            switch (BIModel.BI_Type.softwareType)
            {
                case BISoftware.OBIEE:
                    isConnected = await BIServiceContext.Instance.CheckBISession(biModels);
                    break;
                case BISoftware.BUSINESS_OBJECTS:
                    isConnected = await SAPBOServiceContext.Instance.CheckBISession(biModels);
                    break;
                case BISoftware.COGNOS:
                    isConnected = await CognosServiceContext.Instance.CheckBISession(biModels);
                    break;
                case BISoftware.TABLEAU:
                    isConnected = await TableauServiceContext.Instance.CheckBISession(biModels);
                    break;
                case BISoftware.POWER_BI:
                    isConnected = await BIPublisherServiceContext.Instance.CheckBISession(biModels);
                    break;
                case BISoftware.MICROSTRATEGY:
                    isConnected = await MicroStrategyServiceContext.Instance.CheckBISession(biModels);
                    break;
            }
            // Runs after the session check whatever its result; only OBIEE creates cookies here,
            // using Settings.TimeOut.
            switch (BIModel.BI_Type.softwareType)
            {
                case BISoftware.OBIEE:
                    await Cookie_Container.CreateUsersCookie(biModels, Settings.TimeOut);
                    break;
                case BISoftware.BUSINESS_OBJECTS:
                    break;
            }
            return isConnected;
        }
        #region ExportReport

        private async void ExportDashboard(object param)
        {
            // blnChecked holds a string, which is matched against "True" ignoring case; if nothing
            // is checked, no dialog is shown.
            var selectedModels = StressDataCollection.Where(model => string.Equals(model.blnChecked, bool.TrueString, StringComparison.OrdinalIgnoreCase)).ToList();
            if (selectedModels.Count == 0)
                return;

            DialogHandler.ShowDeleteConfirmation(Application.Current.MainWindow, "Export Confirmation!", $"You are about to export {selectedModels.Count} item(s)?", async (result) =>
            {
                if (result)
                {
                    var temp_collection = new StressModelCollection();
                    foreach (var item in selectedModels)
                    {
                        // Exporting clones keeps the export apart from later edits to the grid
                        // rows, while each clone is given the same BIModel object as its source
                        // row.
                        var temp_item = ModelSerializer.Clone(item);
                        temp_item.BIModel = item.BIModel;
                        temp_collection.Add(temp_item);
                    }
                    Is_BusyModel.SetBusyIndicator(true,"Exporting");
                    await Task.Run(() =>
                    {
                        // The save runs on the dispatcher thread while the background task waits
                        // for it to finish, so the busy indicator is cleared only after saving
                        // ends.
                        ApplicationDispatcher.Instance.InvokeAsync(new Action(() => SaveDashboardCollection(temp_collection.ToList()))).Wait();
                    });
                    Is_BusyModel.SetBusyIndicator(false);
                }
            });
        }
        #endregion ExportReport
    }
}
