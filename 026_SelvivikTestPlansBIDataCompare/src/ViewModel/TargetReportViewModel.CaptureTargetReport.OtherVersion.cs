/*
 * Captures a target report for the test plan and returns a success flag with a dictionary of
 * captured values. It turns on the busy indicator and raises a busy-cursor event, reads the
 * browser type from configuration, and for certain browser types checks the BI session before
 * capturing. The capture itself, CaptureReportData, runs on a worker thread. If the session check
 * fails or an exception is thrown, the result stays false with an empty dictionary, and exceptions
 * are logged and shown through the application dispatcher. A finally block detaches the
 * target-browser handler and clears the busy state.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        private async Task<Tuple<bool, Dictionary<string, object>>> CaptureTargetReport(string category, DataCompareModel captureModel, BIModel bi_model_conn, bool captureMarks, bool usePooling, bool getData, string worksheetName, string all_worksheetnames)
        {
            // Default failure result, returned unchanged when the session check fails or an
            // exception is caught.
            Tuple<bool, Dictionary<string, object>> result = Tuple.Create(false, new Dictionary<string, object>());
            try
            {
                try
                {
                    Is_BusyModel.SetBusyIndicator(true, "Preparing for Capture ...");
                    TestPlan testPlan = Test_Plan;
                    CommonEventArgs busyArgs = new CommonEventArgs();
                    busyArgs.Data = Test_Plan;
                    busyArgs.IsBusy = true;
                    EventsHandler.RaiseOnBusyCursorChanged(testPlan, busyArgs);
                    string browserSetting = ConfigSharedData.Instance.ConfigSettings["MarksFiltersSeleniumBrowserType"].ToString();
                    // Enum.Parse throws if the setting is not a Browser name, which sends control
                    // to the catch block below.
                    Selvivik.Common.Browser browser_type = (Selvivik.Common.Browser)Enum.Parse(typeof(Selvivik.Common.Browser), browserSetting);
                    // The session check runs if either the configured browser or the connection's
                    // own browser is BAOBrowser, BAOHTTP or BI365Browser.
                    if (browser_type == Selvivik.Common.Browser.BAOBrowser || bi_model_conn.SelectedBrowser == Selvivik.Common.Browser.BAOBrowser || browser_type == Selvivik.Common.Browser.BAOHTTP || bi_model_conn.SelectedBrowser == Selvivik.Common.Browser.BAOHTTP || browser_type == Selvivik.Common.Browser.BI365Browser || bi_model_conn.SelectedBrowser == Selvivik.Common.Browser.BI365Browser)
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                        bool connected = true;
                        if (bi_model_conn != null)
                        {
                            TreeModelData.Instance.GetUserCollection(bi_model_conn.Mapping);
                            BISoftware software = bi_model_conn.BI_Type.softwareType;
                            List<BIModel> models = new List<BIModel>();
                            // The session is checked for BIModel_Two, using the software type
                            // taken from bi_model_conn.
                            models.Add(BIModel_Two);
                            connected = await CheckConnectionSession(software, models.ToList());
                        }
                        if (!connected)
                        {
                            // Returning here still runs the finally block, so the busy state is
                            // cleared.
                            return result;
                        }
                    }
                    // Task.Run keeps the capture off the calling thread, and the parsed browser
                    // type is passed along.
                    result = await Task.Run(() => CaptureReportData(category, captureModel, bi_model_conn, browser_type, captureMarks, usePooling, getData, worksheetName, all_worksheetnames));
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    ApplicationDispatcher.Instance.Dispatch(() => ShowCaptureError(ex));
                }
            }
            finally
            {
                // Runs on every exit path, together with the busy reset that mirrors the busy
                // setup at the start.
                captureModel.OnTargetBrowserChanged -= captureModel_OnTargetBrowserChanged;
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
                {
                    Data = Test_Plan,
                    IsBusy = false
                });
            }
            return result;
        }
    }
}
