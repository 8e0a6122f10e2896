/*
 * Gathers OBIEE dashboard pages from a dragged BI model tree, adds them to the dashboard
 * collection and benchmarks them, and checks the BI session for the user's models.
 * AddDraggedDashboard shows a busy indicator and runs AddDashboards on a worker thread. On a
 * non-empty result it appends the pages, raises change notification and awaits
 * BenchmarkSelectedModels; otherwise it alerts and logs a warning. AddDashboards walks children
 * recursively and turns each dashboard page into a DashboardModel with a derived folder path.
 * SaveStorage picks a service context by BI software type to check the session, and for OBIEE also
 * creates user cookies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModelCopy : SchedulerViewModelBase
    {
        private async void AddDraggedDashboard(Selvivik.Entities.BIModel model)
        {
            try
            {
                this.Is_BusyModel.SetBusyIndicator(isBusy: true, "Extracting Dragged Dashboards..");
                Logger4Net.Write(LogLevel.Info, "Extracting Dragged Dashboards.");
                // The tree walk runs off the UI thread, and the await resumes on the caller's
                // context before the collection is updated.
                var task = Task.Run(() => AddDashboards(model));
                DashboardModelCollection result = await task;

                // A null or empty result, which includes every report type rejected by
                // AddDashboards, leads to the alert branch instead of benchmarking.
                if (result!=null && result.Count > 0)
                {
                    Logger4Net.Write(LogLevel.Info, "Found : " + result.Count + " pages.");
                    this.DashboardCollection.Add(result);
                    base.OnPropertyChanged(() => DashboardCollection);

                    Logger4Net.Write(LogLevel.Info, "Added : " + result.Count + " pages.");

                    this.Is_BusyModel.SetBusyIndicator(isBusy: true, "Adding Dragged Dashboards..");
                    Logger4Net.Write(LogLevel.Info, "Adding Dragged Dashboards.");
                    // Benchmarking starts only after the pages are already in DashboardCollection,
                    // and the busy indicator stays on until it finishes.
                    await BenchmarkSelectedModels(result.ToList(), DistributeTask: true);
                    Logger4Net.Write(LogLevel.Info, "Benchmarked : " + result.Count + " pages.");
                }
                else
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
                    {
                        Content = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027")),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
                }
            }
            catch (Exception ex)
            {
                // As an async void method nothing awaits it, so failures must be caught and logged
                // here or they would escape to the UI context.
                Logger4Net.WriteException(ex);
            }
            finally
            {                
                // Runs on success, empty result and failure alike, so the busy indicator is always
                // cleared.
                OnPropertyChanged(() => DashboardCollection);
                this.Is_BusyModel.SetBusyIndicator(isBusy: false);
            }
        }


        private async Task<DashboardModelCollection> AddDashboards(Selvivik.Entities.BIModel model)
        {
            // Called at the start of every call, including each recursive one that Task.Run starts
            // on a pool thread.
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
            DashboardModelCollection result = new DashboardModelCollection();

            try
            {
            	// These four model types produce an empty collection, which the caller treats as
            	// nothing found.
            	if (model.ModelType == BIModelType.SAPBOWEBIDocument || model.ModelType == BIModelType.CognosReport || model.ModelType == BIModelType.TableauView || model.ModelType == BIModelType.MicroStrategyDocument)
                {
                    return result;
                }
                else if (model.ModelType == BIModelType.OBIEEDashboardPage)
                {
                    Logger4Net.Write(LogLevel.Info, " Added dashboard page - " + model.Name);
                    var sSite = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();

                    // The path is cut to its directory with a trailing slash, backslashes become
                    // slashes, and the configured site segment is swapped for "/_portal/". Escaped
                    // "\/" and "\\" pairs are first masked as %5C%2F and %2F%2F so those two steps
                    // leave them alone, then restored.
                    result.Add(new DashboardModel()
                    {
                        PageName = model.Name,
                        PagePath = (Path.GetDirectoryName(model.Paths.Replace("\\/", "%5C%2F").Replace("\\\\", "%2F%2F")).Replace("\\", "/").Replace("/" + sSite + "/", "/_portal/") + "/").Replace("%5C%2F", "\\/").Replace("%2F%2F", "\\\\"),
                        BIModel = model
                    });
                }
                else if (model.HasChildren)
                {
                    // Children are loaded on demand only when none are present yet; if loading
                    // adds none, the loop does nothing and the result stays empty.
                    if (model.Children.Count == 0)
                    {
                        BIServiceContext.Instance.GetChildren(model);
                    }
                    foreach (var item in model.Children)
                    {
                        if (item.ModelType == BIModelType.OBIEEDashboardPage)
                        {
                            var sSite = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();

                            // Example: with the configured site text "SITE" and Paths
                            // "/shared/Sales/SITE/Dash/Page1", the directory part becomes
                            // "/shared/Sales/SITE/Dash", the site segment is replaced to give
                            // "/shared/Sales/_portal/Dash", and a trailing slash gives
                            // "/shared/Sales/_portal/Dash/".
                            result.Add(new DashboardModel()
                            {
                                PageName = item.Name,
                                PagePath = (Path.GetDirectoryName(item.Paths.Replace("\\/", "%5C%2F").Replace("\\\\", "%2F%2F")).Replace("\\", "/").Replace("/" + sSite + "/", "/_portal/") + "/").Replace("%5C%2F", "\\/").Replace("%2F%2F", "\\\\"),
                                BIModel = item
                            });
                            // A dashboard page is a leaf, so it is not searched further.
                            continue;
                        }

                        // Any other child is searched recursively and its pages are merged into
                        // this level's result, one child at a time.
                        DashboardModelCollection collection = await Task.Run(() => AddDashboards(item));
                        result.Add(collection);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any pages collected before the failure are still returned.
                Logger4Net.WriteException(ex);
            }
            return result;
        }

        private async Task<bool> SaveStorage()
        {
            // The session check and cookie creation both work on this snapshot of the user
            // collection.
            List<BIModel> dashboards = this.UserCollection.ToList();
            // Starts as true, so a software type with no matching branch returns true without any
            // session check.
            bool? result = true;

            if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                result = await BIServiceContext.Instance.CheckBISession(dashboards);
            }
            else if (this.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                result = await SAPBOServiceContext.Instance.CheckBISession(dashboards);
            }
            else if (this.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                result = await CognosServiceContext.Instance.CheckBISession(dashboards);
            }
            else if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                result = await TableauServiceContext.Instance.CheckBISession(dashboards);
            }
            else if (this.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                result = await BIPublisherServiceContext.Instance.CheckBISession(dashboards);
            }
            else if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                result = await MicroStrategyServiceContext.Instance.CheckBISession(dashboards);
            }

           if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                // Cookies are created after the session check whatever its outcome.
                await Cookie_Container.CreateUsersCookie(dashboards, Settings.TimeOut, false);
            }

            // A null answer from a session check counts as failure.
            return result ?? false;
        }

    }
}
