/*
 * Captures BI data for a data-compare model through a browser control and returns a success flag
 * with a dictionary of results. It shows a busy indicator and raises a busy-cursor event, then
 * reads the configured browser type. When that browser, or the connection's selected browser, is
 * Safari, Chrome or Firefox, it checks the BI connection session first and returns early if the
 * check fails. The capture runs on a thread-pool task, errors are logged and shown on the UI
 * dispatcher, and the finally block clears the busy state and detaches the model's source-browser
 * handler.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Snowflake.Data.Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Selvivik.CommonControls.Model.DataCompare;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// The result is (false, empty dictionary) when the session check fails or an exception is
        /// thrown; otherwise it is whatever CaptureBIData returns.
        /// </summary>
        public async Task<Tuple<bool, Dictionary<string, object>>> CaptureData(string category, DataCompareModel captureModel,
            bool captureMarks, bool usePooling, bool getData, string worksheetName, string all_worksheetnames)
        {
            var responseData = Tuple.Create(false, new Dictionary<string, object>());
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Preparing for Capture ...");
                var testPlan = Test_Plan;
                var commonEvents = new Common.Events.CommonEventArgs
                {
                    Data = Test_Plan,
                    IsBusy = true
                };
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(testPlan, commonEvents);
                // Enum.Parse throws if the setting text does not name a Browser member, and that
                // exception is caught below and reported as a capture error.
                var browserStr = Common.ConfigSharedData.Instance.ConfigSettings["MarksFiltersSeleniumBrowserType"].ToString();
                    
                var browserType = (Selvivik.Common.Browser)Enum.Parse(typeof(Selvivik.Common.Browser), browserStr);
                // A match on either the configured browser or the connection's selected browser is
                // enough to trigger the session check.
                if (browserType == Browser.Safari ||
                    captureModel.BICONN_ID_ONE.SelectedBrowser == Browser.Safari ||
                    browserType == Browser.Chrome ||
                    captureModel.BICONN_ID_ONE.SelectedBrowser == Browser.Chrome ||
                    browserType == Browser.Firefox ||
                    
                    captureModel.BICONN_ID_ONE.SelectedBrowser == Browser.Firefox)
                {
                    
                    Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    bool check_session = true;
                    if (captureModel.BICONN_ID_ONE != null)
                    {
                        // Only user entries whose source_first is not "W" are passed to the
                        // session check.
                        BIModelCollection user_collection =
                            TreeModelData.Instance.GetUserCollection(captureModel.BICONN_ID_ONE.Mapping);
                        check_session = await CheckConnectionSession(captureModel.BICONN_ID_ONE.BI_Type.softwareType,
                            user_collection.Where(u => u.source_first != "W").ToList()) == true;
                    }

                    // Returning here still runs the finally block, so the busy indicator and
                    // cursor are reset.
                    if (!check_session)
                        return responseData;
                }

                // The capture runs off the calling thread, so awaiting it keeps the UI responsive
                // during the browser work.
                responseData = await Task.Run(() =>
                {
                    var browserCtrl = new BrowserControl
                    {
                        ArtifactDetailsMode = XmlTypes.Getautomatedview, 
                        Aqm = TestPlan.Aqm,
                        ScreenShotReportOnAfterCap = "true",
                        Activity_Monitor = "true",
                        BrowserType = browserType,
                        captureOptions = getData ? 1 : 0
                    };
                    // Screenshot_Mode is copied only when a test plan is set; otherwise the
                    // control keeps its own value.
                    if (Test_Plan != null)
                        browserCtrl.Screenshot_Mode = Test_Plan.Screenshot_Mode;

                    return browserCtrl.CaptureBIData(category, captureModel, usePooling, null, true, false, true, captureMarks, worksheetName, all_worksheetnames, false);
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                ApplicationDispatcher.Instance.Dispatch(() =>
                    UIMessageBox.Show("Error while capturing BI Data\n" + ex.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error));
            }
            finally
            {
                // Because this runs in finally, the handler is removed whether the capture
                // succeeded, failed or returned early.
                captureModel.OnSourceBrowserChanged -= captureModel_OnSourceBrowserChanged;
                Is_BusyModel.SetBusyIndicator(false);
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Common.Events.CommonEventArgs
                {
                    Data = Test_Plan,
                    IsBusy = false
                });
            }

            return responseData;
        }
    }
}
