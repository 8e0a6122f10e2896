/*
 * Adds BI connection checks, ETL test-case loading and single-item execution to the run view
 * model. The connection check sends each BI software type to its own service context. The ETL
 * loader shows a busy indicator, loads workschemas and then the matching test cases, and clears
 * the indicator in its finally block. The run method is called once per item from a parallel loop;
 * it signals busy state, then awaits the test case run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {

        /// <summary>
        /// Returns true for any software type not listed in the switch, because result starts as
        /// true and no case changes it.
        /// </summary>
        internal async Task<bool> checkBIConnections(BISoftware biConnectionType, List<BIModel> connectionUsers)
        {
            bool result = true;
            switch (biConnectionType)
            {
                case BISoftware.OBIEE:
                    result = await Selvivik.Data.BIServiceContext.Instance.CheckBISession(connectionUsers);
                    if (!result)
                        break;
                    // Cookies for the users are created only after the OBIEE session check passes;
                    // a failed check breaks out first, so the method returns false.
                    await Cookie_Container.CreateUsersCookie(connectionUsers, Settings.TimeOut, false);
                    break;
                case BISoftware.BUSINESS_OBJECTS:
                    result = await SAPBOServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.COGNOS:
                    result = await CognosServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.TABLEAU:
                    result = await TableauServiceContext.Instance.CheckBISession(connectionUsers, false);
                    break;
                case BISoftware.BI_PUBLISHER:
                    result = await BIPublisherServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.MICROSTRATEGY:
                    result = await MicroStrategyServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.POWER_BI:
                    // Only the first user is used for Power BI, so the list must hold at least one
                    // entry; a live token ends the check without awaiting CheckConnection.
                    result = PowerBIServiceContext.Instance.IsTokenAlive(connectionUsers[0]);
                    if (result)
                        break;
                    result = await PowerBIServiceContext.Instance.CheckConnection(connectionUsers[0]);
                    break;
            }
            return result;
        }

        internal async Task LoadETLConnectionData(List<DataCompareModel> modelsList)
        {
            Logger4Net.Write(LogLevel.Debug, "Method Entry: " + MethodBase.GetCurrentMethod().Name);

            Is_BusyModel.SetBusyIndicator(true, "Loading ETL TestCases...");

            try
            {
                EtlValidatorClientDataManager dm = new EtlValidatorClientDataManager();

                // DBModel goes through an as cast, so a model that is not an ETLDBModel is passed
                // on as null.
                EtlWorkschemaCollection = await dm.GetWorkschemasList(DBModel as ETLDBModel);

                // Keeps ids whose trimmed text is non-empty and numeric but passes the untrimmed
                // text on; for ids "12", " " and "x7", the filter is ["12"].
                string[] filter = modelsList.Where(d => !string.IsNullOrEmpty(d.Target_Workbook_id.Trim()) && TypeHelper.IsNumber(d.Target_Workbook_id.Trim())).Select(d => d.Target_Workbook_id).ToArray();
                Logger4Net.Write(LogLevel.Debug, "Loading ETL Test Cases with ids : " + string.Join(",", filter));

                EtlTestCaseCollection = await dm.GetFilteredComponentTestCases(DBModel as ETLDBModel, filter, true);

            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so collections already assigned before
                // the failure keep their new values.
                Logger4Net.WriteException(ex);
            }
            finally
            {

                Is_BusyModel.SetBusyIndicator(false);

                Logger4Net.Write(LogLevel.Debug, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Being async void, this returns to the parallel loop at its first incomplete await, so
        /// the loop does not wait for RunTestCase.
        /// </summary>
        public async void ExcuteRunModel(DataCompareRunModel run_item, ParallelLoopState loopstate)
        {
            // Break only stops later iterations from starting, so this iteration returns without
            // running the item.
            if (VerifyCancellationToken())
            {
                loopstate.Break();
                return;
            }
            Is_BusyModel.SetBusyIndicator(true, "Running ...");
            var testplan = Test_Plan;
            CommonEventArgs commonForBusyEventArgs = new CommonEventArgs();
            commonForBusyEventArgs.Data = Test_Plan;
            commonForBusyEventArgs.IsBusy = true;

            // The test plan is both the sender and the event data, with IsBusy set so listeners
            // show the busy cursor.
            EventsHandler.RaiseOnBusyCursorChanged(testplan, commonForBusyEventArgs);
            await RunTestCase(run_item);
        }
    }
}
