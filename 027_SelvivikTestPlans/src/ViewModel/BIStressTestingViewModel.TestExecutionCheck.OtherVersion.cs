/*
 * CheckTestExecution checks that a BI session is open for every distinct user of the selected
 * models. It picks the service context from the plan's BI software type; a type with no case
 * leaves the result true. When connected, OBIEE also gets user cookies, then each model is marked
 * dirty and verified. For Cognos and Business Objects models the report CUID and name are filled
 * in when missing, and each model's parameter collection is built before it is verified. With
 * frombrowser the models are processed on the calling thread and the grid is notified once;
 * otherwise they are processed one at a time on a worker thread. A failed session check cancels
 * the busy model and processes no model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Selvivik.CommonControls.Controls;
using Selvivik.CommonControls.Infra.Exceptions;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using Selvivik.CommonControls;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using System.Runtime.CompilerServices;


namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        public async Task CheckTestExecution(List<StressModel> selectedModels, bool frombrowser = false)
        {
            // The indicator text moves from this connection message to "Verifying ..." once
            // sessions are confirmed.
            Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");

            // Distinct users, so each user's session is checked once however many models share it.
            var users = GetDistinctBIUsers(selectedModels);

            // This starts as true, so a software type missing from the switch skips the session
            // check and counts as connected.
            var isConnected = true;
            // The check uses the plan's BIModel type, while the per-model steps below test each
            // model's own BIModel.
            switch (BIModel.BI_Type.softwareType)
            {
                case BISoftware.OBIEE:
                    isConnected = await BIServiceContext.Instance.CheckBISession(users);
                    break;
                case BISoftware.BUSINESS_OBJECTS:
                    isConnected = await SAPBOServiceContext.Instance.CheckBISession(users);
                    break;
                case BISoftware.COGNOS:
                    isConnected = await CognosServiceContext.Instance.CheckBISession(users);
                    break;
                case BISoftware.TABLEAU:
                    isConnected = await TableauServiceContext.Instance.CheckBISession(users);
                    break;
                case BISoftware.POWER_BI:
                    isConnected = await BIPublisherServiceContext.Instance.CheckBISession(users);
                    break;
                case BISoftware.MICROSTRATEGY:
                    isConnected = await MicroStrategyServiceContext.Instance.CheckBISession(users);
                    break ;
            }
            

            if (isConnected)
            {
                // Only OBIEE needs extra setup here; the BUSINESS_OBJECTS case and all other types
                // do nothing.
                switch (BIModel.BI_Type.softwareType)
                {
                    case BISoftware.OBIEE:
                        // One cookie per distinct user, created with the configured
                        // Settings.TimeOut.
                        await Cookie_Container.CreateUsersCookie(users, Settings.TimeOut);
                        break;
                    case BISoftware.BUSINESS_OBJECTS:
                        break;
                }

                Is_BusyModel.SetBusyIndicator(true, "Verifying ...");

                // This path runs synchronously on the caller's thread, one model after another.
                if (frombrowser)
                {
                    selectedModels.ForEach(model =>
                    {
                        model.IsDirty = true;

                        if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            // The service lookup is made only when no CUID is stored yet, so
                            // verifying a model again skips these calls.
                            if (string.IsNullOrEmpty(model.SAP_REPORT_CUID))
                            {
                                // For Cognos both the CUID and the report name are looked up from
                                // PagePath.
                                model.SAP_REPORT_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(model.BIModel,
                                    model.PagePath);
                                model.PageName =
                                    CognosServiceContext.Instance.GetReportName(model.BIModel, model.PagePath);
                            }
                        }
                        else if (model.BIModel.BI_Type.softwareType == Entities.BISoftware.BUSINESS_OBJECTS)
                        {
                            if (string.IsNullOrEmpty(model.SAP_REPORT_CUID))
                            {
                                model.SAP_REPORT_CUID = SAPBOServiceContext.Instance.GetInfoObjectCUID(model.BIModel,
                                    model.PagePath);
                                // For Business Objects the name is read with the CUID found just
                                // above, so the CUID lookup has to come first.
                                model.PageName =
                                    SAPBOServiceContext.Instance.GetReportName(model.BIModel, model.SAP_REPORT_CUID);
                            }
                        }

                        // The parameter collection is built before VerifyModel, so verification
                        // sees the current parameters.
                        model.CreateParameterCollection(Settings.TimeOut);

                        VerifyModel(model);
                    });

                    // The grid is notified once, after every model is done; the other path raises
                    // no such notification.
                    OnPropertyChanged(() => StressDataCollection);
                }
                else
                {
                    // This path moves the whole loop off the UI thread and returns when every
                    // model has been processed.
                    await Task.Run(() =>
                    {
                        // Culture settings apply per thread, so they are set on the task's thread
                        // and again inside each iteration, whose body may run on another pool
                        // thread.
                        ConfigurationHelper.SetCultureSettings();
                        var parallelOptions = new ParallelOptions();
                        // A degree of 1 lets at most one model be processed at a time, so the
                        // service calls for different models never overlap.
                        parallelOptions.MaxDegreeOfParallelism = 1;
                        Parallel.ForEach(selectedModels, parallelOptions, (model) =>
                        {
                            ConfigurationHelper.SetCultureSettings();
                            model.IsDirty = true;

                            if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                            {
                                if (string.IsNullOrEmpty(model.SAP_REPORT_CUID))
                                {
                                    model.SAP_REPORT_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(
                                        model.BIModel,
                                        model.PagePath);
                                    model.PageName = CognosServiceContext.Instance.GetReportName(model.BIModel,
                                        model.PagePath);
                                }
                            }
                            else if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                            {
                                if (string.IsNullOrEmpty(model.SAP_REPORT_CUID))
                                {
                                    model.SAP_REPORT_CUID = SAPBOServiceContext.Instance.GetInfoObjectCUID(
                                        model.BIModel,
                                        model.PagePath);
                                    model.PageName =
                                        SAPBOServiceContext.Instance.GetReportName(model.BIModel,
                                            model.SAP_REPORT_CUID);
                                }
                            }

                            model.CreateParameterCollection(Settings.TimeOut);

                            VerifyModel(model);
                        });
                    });
                }
            }
            else
            {
                // With no valid session no model is touched, and the busy model is cancelled
                // instead of being left on "Verifying ...".
                Is_BusyModel.Cancel();
            }
        }
    }
}
