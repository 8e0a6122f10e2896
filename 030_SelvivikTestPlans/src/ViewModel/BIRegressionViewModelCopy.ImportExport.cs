/*
 * Adds dashboard pages to the view model's shared DashboardCollection, removes selected ones, and
 * checks which are selected for benchmarking. Pages are added in two ways: picked in a
 * DashboardBrowser dialog (ExportDashboards) or parsed from a text file of dashboard URLs
 * (ImportDashboards). Both add paths append the new models, raise a property change for
 * DashboardCollection, and pass only the new models to BenchmarkSelectedModels with true. Every
 * method logs through Logger4Net, and Is_BusyModel shows progress while work runs. Errors are
 * caught inside each async void handler, which shows an alert or logs the exception.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

using BusinessObjects.DSWS.Session;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Converters;
using Selvivik.Entities.Models;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;
using Microsoft.Win32;
using System;
using System.Runtime.CompilerServices;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModelCopy : SchedulerViewModelBase
    {
        public async void ExportDashboards(object param)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true);
                // The browser dialog opens only when CheckConnections succeeds; otherwise the
                // method goes straight to finally and clears the busy indicator.
                if (await CheckConnections())
                {
                    DashboardBrowser browser = new DashboardBrowser();
                    // Any other param type, or a null BIModel, skips the dialog and nothing is
                    // added.
                    if (BIModel != null && (param == null || param is DashboardModel || param is DashboardsRunModel))
                    {
                        // When param is null, the cast on the else branch leaves curModel null,
                        // but it is never dereferenced because the binding below falls back to
                        // this view model's BIModel in that case.
                        DashboardModel curModel;

                        if (param is DashboardsRunModel)
                        {
                            DashboardsRunModel SM = (DashboardsRunModel)param;
                            curModel = SM.Model;
                        }
                        else
                            curModel = (DashboardModel)param;

                        // Example: a DashboardsRunModel param binds the browser to the BIModel of
                        // its wrapped DashboardModel, while a null param binds it to the view
                        // model's own BIModel.
                        browser.BindViewModel(param == null ? BIModel : curModel.BIModel, param);
                        bool? temp = browser.ShowDialog();
                        // ShowDialog returns a nullable bool; the selection is used only when the
                        // dialog ends with true.
                        if (temp.Value)
                        {
                            Is_BusyModel.SetBusyIndicator(true, string.Format("{0}", "Extracting Selected Dashboards"));
                            Logger4Net.Write(LogLevel.Info, string.Format("{0}", "Extracting Selected Dashboards"));

                            // The browser's whole DashboardCollection is taken as the selection
                            // and appended in one call.
                            DashboardModelCollection model = browser.ViewModel.DashboardCollection;
                            DashboardCollection.Add(model);
                            Logger4Net.Write(LogLevel.Info, string.Format("Added : {0} pages.", model.Count));
                            ConfigurationHelper.SetCultureSettings();
                            // Only the newly added pages are benchmarked, after culture settings
                            // are applied.
                            await BenchmarkSelectedModels(model.ToList(), true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The property change is raised in finally, so bindings refresh even if the dialog
                // was cancelled or an exception was logged.
                OnPropertyChanged(() => DashboardCollection);
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        public async void Remove(object param)
        {
            // Removal is refused while another operation holds the busy indicator; the else branch
            // explains this with message 0xBIV271.
            if (!this.Is_BusyModel.IsBusy)
            {
                try
                {
                    // Selection is captured up front, so later changes to IsSelected do not affect
                    // which pages are removed.
                    List<DashboardModel> selectedPages = DashboardCollection.Where(r => r.IsSelected).ToList();
                    if (selectedPages == null || selectedPages.Count == 0)
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
                        return;
                    }

                    string temp = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString();

                    // Nothing is removed unless the user confirms; a cancel returns before the
                    // busy indicator is set.
                    bool OK = RadWindowConfirmation.Confirm(temp);
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());

                    if (!OK)
                    {
                        return;
                    }

                    Is_BusyModel.SetBusyIndicator(true, string.Format("{0}", "Removing selected dashboards.."));
                    Logger4Net.Write(LogLevel.Info, "Removing selected dashboards..");

                    // The removal loop runs on a pool thread through Task.Run, and the await keeps
                    // the busy indicator on until every page is handled.
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        foreach (var dashboard in selectedPages)
                        {
                            // Each page is removed from the collection before
                            // DBHelper.DropDashboard is called for its Id, so a failure in the
                            // drop leaves that page out of the list.
                            DashboardCollection.Remove(dashboard);
                            DBHelper.DropDashboard(dashboard.Id, this.BIModel);
                            Logger4Net.Write(LogLevel.Info, dashboard.PageName + " removed ");
                        }

                        OnPropertyChanged(() => DashboardCollection);
                    });
                }
                catch
                {
                    // Any exception from the loop or the dialogs ends removal with alert 0xBIV045;
                    // pages handled before the failure stay removed.
                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
                }
                finally
                {
                    // This finally block belongs to the not-busy branch only, so a refused request
                    // never clears the indicator that another operation set.
                    this.Is_BusyModel.SetBusyIndicator(false);
                }
            }
            else
            {
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
                {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV271"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV271").ToString());
            }
        }

        public async void ImportDashboards(object param)
        {
            // Holds the alert action for a failed parse; it is created lazily the first time it is
            // needed.
            Action addAction = null;

            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();

                openFileDialog.FileName = "Import";
                openFileDialog.DefaultExt = ".txt";
                openFileDialog.Filter = String.Format("Documents ({0})|*{0}", ".txt");

                bool? result = openFileDialog.ShowDialog();

                // A cancelled file dialog skips the import, and finally still clears the busy
                // indicator.
                if (result.Value)
                {
                    Is_BusyModel.SetBusyIndicator(true, string.Format("{0}", "Importing Dashboards"));
                    Logger4Net.Write(LogLevel.Info, "Importing dashboard urls from the file.");

                    // The file is read as one URL per line.
                    string[] allUrls = File.ReadAllLines(openFileDialog.FileName);

                    DashboardModelCollection pages = new DashboardModelCollection();

                    try
                    {

                        // Pages are built into a separate collection first, so a failure on any
                        // line aborts the whole import without adding a partial set.
                        foreach (var url in allUrls)
                        {
                            // Blank and whitespace-only lines are skipped.
                            if (!string.IsNullOrEmpty(url.ToString().Trim()))
                            {
                                var keyValCol = HttpWebUtility.ParseUrl(url, true);
                                string dashboardText = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                                // The first parameter whose key contains "Dashboard" gives the
                                // path, with the configured OBIEEDashboardText segment replaced by
                                // _portal. Example: /shared/Finance/<dashboardText>/Sales becomes
                                // /shared/Finance/_portal/Sales. If no such key exists,
                                // FirstOrDefault yields null, the Replace call throws, and the
                                // catch below ends the import.
                                string pagePath = keyValCol.Where(x => x.Key.Contains("Dashboard")).Select(x => x.Value).FirstOrDefault().Replace(string.Concat("/", dashboardText, "/"), "/_portal/");

                                // Ensures the trailing slash, turning
                                // /shared/Finance/_portal/Sales into
                                // /shared/Finance/_portal/Sales/.
                                if (!pagePath.EndsWith("/"))
                                    pagePath += "/";

                                // Page name comes from the first key containing "Page"; it may be
                                // null if no such key exists.
                                string pageName = keyValCol.Where(x => x.Key.Contains("Page")).Select(x => x.Value).FirstOrDefault();

                                DashboardModel reportObj = new DashboardModel()
                                {
                                    PageName = pageName,
                                    PagePath = pagePath,
                                    BIModel = this.BIModel,
                                    Parameters = keyValCol.DashboardParameters
                                };

                                pages.Add(reportObj);

                                // The numerator counts parsed pages but the denominator counts
                                // every line, blanks included. Example: 3 URLs and 2 blank lines
                                // log "Processed 3/5" at the end.
                                Logger4Net.Write(LogLevel.Info, string.Format("Processed {0}/{1} dashboard pages.", pages.Count, allUrls.Length));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // On a parse failure, the BIV_046 alert and its log entry are handed to
                        // ApplicationDispatcher; the return then skips adding and benchmarking,
                        // and the outer finally still clears the busy indicator.
                        ApplicationDispatcher.Instance.Dispatch(addAction ?? (addAction = () =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(ErrorMessageConstants.BIV_046),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(ErrorMessageConstants.BIV_046).ToString());
                        }));
                        return;
                    }

                    Is_BusyModel.SetBusyIndicator(true, string.Format("{0}", "Starting Benchmark for Imported dashboard pages..."));
                    Logger4Net.Write(LogLevel.Info, "Starting Benchmark for Imported dashboard pages...");

                    ConfigurationHelper.SetCultureSettings();

                    // The whole parsed set is appended in one call and announced before
                    // benchmarking starts.
                    DashboardCollection.Add(pages);
                    OnPropertyChanged(() => DashboardCollection);

                    await BenchmarkSelectedModels(pages.ToList(), true);

                    // The final count includes every parsed page, whether or not its benchmark
                    // succeeded, as long as BenchmarkSelectedModels returned without throwing.
                    Logger4Net.Write(LogLevel.Info, string.Format("Imported and benchmarked {0} dashboard pages.", pages.Count));
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }

        public async void BenchMark(object param)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                // Gathers the pages currently ticked in DashboardCollection.
                List<DashboardModel> Models = DashboardCollection.Where(d => d.IsSelected).ToList();

                // With no selection, alert 0xBIV032 is shown and the method returns; finally still
                // resets the busy indicator.
                if (Models.Count == 0)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032"),
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString());
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }


    }
}
