/*
 * Loads the test plans for one connection into the run view's collections and returns whether any
 * model may be run. The work runs on a thread-pool task. It applies group-based control access and
 * fetches the plan models. Models that share a plan name are grouped under one tab entry, which
 * gets a schedule watcher. Any header still listed twice then loses its first entry. The finally
 * block clears the processing flag and checks MetaModel for an accessible model, which is the only
 * place the returned flag can become true.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.PowerBIRTP.Helpers;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        private async Task<bool> GetTestPlansListByConnectionIdAsync(int connectionId)
        {
            bool flag = false;
            await Task.Run(() =>
            {
                try
                {
                    // Set before any work so the busy state covers the load; the finally block
                    // resets it on every exit, including the early return below.
                    ProjExplorerHelper.Instance.IsProcessing = true;

                    Instance instance = InstanceFactory.Instance.GetInstance(InstanceType.DBInstance);

                    // Returning here skips the load, but the finally block still runs, so the
                    // access check and its warning still happen.
                    if (!(instance is DBInstance))
                        return;

                    accessGroupIDs = Settings.Group.Select(r => r.GroupId).ToList();

                    Dictionary<int, string> keyValuePairs = SetGroupIdAccess(connectionId);
                    GlobalSharedData.Instance.GroupNameIdCollection = SetGroupNameIdCollection();

                    // flag has not been set yet at this point, so every group entry gets its
                    // run-screen control access applied.
                    foreach (var entry in keyValuePairs)
                    {
                        if (!flag)
                            SetControlsAccess(entry.Key, entry.Value.ToString(), "RV Testplan Run");
                     
                    }

                    var instan = InstanceFactory.Instance.GetInstance(InstanceType.TestPlanRunInstance);
                    var streams = (instan as TestPlanInstance).GetModelsForTestPlans(connectionId, Settings.DBSettings.Mode,TestWorks_BaseViewStateModel.listofModelIds);

                    // Both collections are cleared together, so tab entries and schedule watchers
                    // are rebuilt side by side from the models below.
                    ReportTestPlanCollection.Clear();
                    ScheduleWatcherCollection.Clear();

                    foreach (var item in streams)
                    {
                        // Recon plans, data-quality plans and BI plans marked as registry entries
                        // are left out of the list.
                        if (item.TestPlanType == TestPlanType.ReconTestPlan || item.TestPlanType == TestPlanType.DataQualityTestPlan || (item.Registry == true && item.TestPlanType == TestPlanType.BITestPlan))
                            continue;
                        var tabTestPlanmodel = ProjExplorerHelper.Instance.CreateTestPlanTabModel(item);
                        tabTestPlanmodel.PowerBIRtpExecutionMode = item.PowerBIRtpExecutionMode == null ? 0 : (int)item.PowerBIRtpExecutionMode;
                        // A model whose plan name is already listed is nested under that plan's
                        // "Models" child and gets no schedule watcher of its own. For example, two
                        // models of one plan give one tab, with the second model under its Models
                        // node.
                        var existingTestPlan = ReportTestPlanCollection.Where(r => r.Header.Equals(item.TestPlanName)).FirstOrDefault();
                        if (existingTestPlan != null)
                        {
                            var exitModelCol = existingTestPlan.Children.Where(r => r.Header == "Models").FirstOrDefault();
                            exitModelCol.Children.Add(tabTestPlanmodel);
                        }
                        else
                        {
                            ReportTestPlanCollection.Add(tabTestPlanmodel);
                            ScheduleWatcherCollection.Add(ProjExplorerHelper.Instance.CreateScheduleWatcher(tabTestPlanmodel));
                        }

                    }

                    // Any header that still appears more than once loses only its first entry.
                    var groupingTestPlan = ReportTestPlanCollection.GroupBy(r => r.Header)
                                          .Where(r1 => r1.Count() > 1).ToList();

                    if (groupingTestPlan.Count > 0)
                    {
                        foreach (var item in groupingTestPlan)
                        {
                            var DupFirstItem = item.FirstOrDefault();
                            ReportTestPlanCollection.Remove(DupFirstItem);
                        }

                    }
                }
                catch (Exception ex)
                {
                    flag=false;
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // Null-reference failures get their own coded alert; every other exception
                        // is logged and shown as the database message wrapping the original
                        // exception.
                        if (ex.Message.Contains("Object reference not set to an instance of an object"))
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xDP_EX_092"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        else
                            ExceptionHandler.Instance.WriteExceptionToLogAndShowMessageBox(new Exception(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetDBMessage("0xCOMDB004", DBContext.Test), ex));
                    });
                }
                finally
                {
                    ProjExplorerHelper.Instance.IsProcessing = false;

                    // Runs after success, failure or the early return. The first MetaModel entry
                    // with Access set marks the view accessible, sets flag and ends the callback;
                    // if there is none, the warning below is shown.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        bool result = true;
                        foreach (var model in MetaModel)
                        {
                            if (model.Access == true)
                            {
                                IsAccess = true;
                                flag = true;
                                return;
                            }
                        }
                        if (result == true)
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetDBMessage("0xDPMSG_112"),//access denied error message
                                Header = "Warning",
                                Owner = Application.Current.MainWindow
                            });
                    });
                }
            });
            // This is true only if the dispatched access check found an accessible model and set
            // flag before this line runs.
            return flag;

        }


    }
}
