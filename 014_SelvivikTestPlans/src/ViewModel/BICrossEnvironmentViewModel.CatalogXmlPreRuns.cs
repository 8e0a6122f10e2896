/*
 * Runs the catalog XML and permissions pre-run checks for a row of the environment run grid, and
 * shows permissions data that was already fetched. Each run follows the same path: a settings flag
 * gates it, the busy indicator is raised, a session check is awaited on the first child of
 * BIConnectionOne, and then a background thread calls the row's synchronous benchmark method. The
 * thread updates status fields on the EnvRunModel and sends property-change notifications and
 * busy-indicator changes to the UI through ApplicationDispatcher. The two catalog XML methods
 * differ in one way: the preview method also classifies the returned bytes, while the run command
 * only records timing and completion.
 */
#pragma warning disable CS1591, CS0108
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Entities;
using Telerik.Windows.Controls;

using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : Selvivik.Lib.SchedulerViewModelBase
    {
        #region PreRunData
        /// <summary>
        /// Does nothing unless Settings.IsCatalogXML is set, and starts the worker only when the
        /// awaited session check returns true. After the benchmark, the worker sets the row's
        /// Access from CatalogXML_data, or from the object type when there is no data, and then
        /// stamps completion and duration.
        /// </summary>
        private async void PreRunProcess_CatalogXml(object item)
        {
            if (Settings.IsCatalogXML)
            {
                Debug.WriteLine("preview Process for Catalog Xml");
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // FirstOrDefault gives null when BIConnectionOne has no children, and that null is
                // what CheckSession receives.
                bool connModel = await CheckSession(BIConnectionOne.Children.FirstOrDefault()) ;
                if (connModel == true)
                {
                    // A dedicated thread keeps the synchronous benchmark call off the UI thread,
                    // so every UI-facing notification inside it goes through
                    // ApplicationDispatcher.
                    Thread benchmarkThread = new Thread(() =>
                    {
                        try
                        {
                            // If item is not an EnvRunModel, model is null and the first property
                            // access throws. The inner catch then throws again on model.Access, so
                            // only the outer catch logs it.
                            var model = item as EnvRunModel;
                            ConfigurationHelper.SetCultureSettings();
                            try
                            {
                                // Resets the row before the run: marks it dirty and Running,
                                // records the start time, puts the message for code 0xBIV218 in
                                // the result and clears the update text.
                                model.IsDirty = true;
                                model.final_Status = EStatus.Running;
                                model.BenchmarkStartTime = DateTime.Now;
                                model.CatalogXML_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")?.ToString();
                                model.CatalogXML_BenchmarkUpdate = string.Empty;

                                // Refreshes the grid before the blocking benchmark starts, so the
                                // Running state is visible while it works.
                                ApplicationDispatcher.Instance.Dispatch(() => OnPropertyChanged(() => PreRunCollection));
                                // The classification after this call reads only CatalogXML_data,
                                // and the row's object type when that data is null.
                                model.CatalogXML_Benchmark(null);

                                if (model.CatalogXML_data != null)
                                {
                                    try
                                    {
                                        // The bytes are decoded as UTF-8 from an in-memory stream,
                                        // and the whole payload is read into one string.
                                        using (StreamReader reader = new StreamReader(new MemoryStream(model.CatalogXML_data), System.Text.Encoding.UTF8))
                                        {

                                            string result = reader.ReadToEnd();

                                            model.Access = EStatus.Completed;
                                            // After trimming, text that begins with "<!DOCTYPE"
                                            // counts as a failure, for example " <!DOCTYPE
                                            // html>...". Any other text counts as Completed,
                                            // including an empty byte array, which decodes to ""
                                            // and fails the StartsWith test.
                                            if (result.Trim().StartsWith("<!DOCTYPE"))
                                            {
                                                model.Access = EStatus.Fail;
                                                model.CatalogXML_BenchmarkResult = string.Empty;
                                                model.Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216")?.ToString();
                                            }
                                            else
                                            {
                                                model.Access = EStatus.Completed;
                                                model.CatalogXML_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")?.ToString();
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A decoding error marks the row failed and appends the
                                        // exception text to the looked-up message.
                                        Logger4Net.WriteException(ex);
                                        model.Access = EStatus.Fail;
                                        model.CatalogXML_BenchmarkResult = string.Empty;
                                        model.Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216")?.ToString() + ex.Message;
                                    }
                                }
                                else
                                {
                                    // With no data, the object type decides the result. A null
                                    // type and a "FOLDER" type both end Completed with the same
                                    // note, and any other type ends Fail.
                                    if (model.EnvObject.ObjectType != null)
                                    {
                                        // The comparison trims and upper-cases first, so " folder
                                        // " also matches.
                                        if (model.EnvObject.ObjectType.Trim().ToUpper() == "FOLDER")
                                        {
                                            model.Access = EStatus.Completed;
                                            model.CatalogXML_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")?.ToString();
                                            model.Messages = "Cannot view data of this object type";
                                        }
                                        else
                                        {
                                            model.Access = EStatus.Fail;
                                            model.CatalogXML_BenchmarkResult = string.Empty;
                                            model.Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216")?.ToString();
                                        }
                                    }
                                    else
                                    {
                                        model.CatalogXML_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")?.ToString();
                                        model.Messages = "Cannot view data of this object type";
                                        model.Access = EStatus.Completed;
                                    }
                                }
                                // This completion block runs after every classification branch, so
                                // final_Status becomes Completed even when Access was set to Fail;
                                // the two fields track different things.
                                model.CatalogXML_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217")?.ToString();
                                model.IsDirty = true;
                                model.final_Status = EStatus.Completed;
                                model.BenchmarkEndTime = DateTime.Now;
                                // Duration is in seconds, rounded to two decimals. For example, a
                                // start of 10:00:00.000 and an end of 10:00:03.456 give 3.456 s,
                                // which is stored as 3.46.
                                if(model.BenchmarkEndTime != null && model.BenchmarkStartTime != null)
                                {
                                    model.BenchmarkRunDuration = Math.Round((model.BenchmarkEndTime.Value - model.BenchmarkStartTime.Value).TotalSeconds, 2);
                                }
                                ApplicationDispatcher.Instance.Dispatch(() => OnPropertyChanged(() => model.final_Status));
                            }
                            catch (Exception ex)
                            {
                                // This writes Message, a property separate from Messages, which
                                // the classification branches use.
                                model.Access = EStatus.Fail;
                                model.Message = ex.Message;
                                Logger4Net.WriteException(ex);
                            }
                            finally
                            {
                                // Refreshes the grid whether the run succeeded or threw.
                                ApplicationDispatcher.Instance.Dispatch(() => OnPropertyChanged(() => PreRunCollection));
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        finally
                        {
                            // Runs after all worker paths, so the busy indicator raised before the
                            // session check is lowered once the thread finishes.
                            ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
                        }
                    });
                    // A background thread does not keep the process alive if the application exits
                    // while a benchmark is still running.
                    benchmarkThread.IsBackground = true;
                    benchmarkThread.Start();
                }
            }
        }
        /// <summary>
        /// Has three outcomes. If the row's result text is exactly "View" after trimming, it shows
        /// the permissions data already stored on the row and returns without a new run. If
        /// permissions are turned off in settings, it marks the row Skip. Otherwise it checks the
        /// session and runs the permissions benchmark on a background thread.
        /// </summary>
        private async void PreRunProcess_Permissions(object obj)
        {
            try
            {
                EnvRunModel model = obj as EnvRunModel;
                // The comparison is case-sensitive. A null result text throws here, and the outer
                // catch logs it.
                if (model.Permissions_benchmarkResult.Trim().Equals("View"))
                {
                    string permissionOutput = "";
                    try
                    {

                        if (model.Permissions_data != null)
                        {
                            // This uses Encoding.Default, not the UTF-8 the catalog XML path uses.
                            permissionOutput = System.Text.Encoding.Default.GetString(model.Permissions_data);
                        }

                        // Missing or empty data goes to the else branch, which shows the 0xBIV265
                        // alert, logs it and returns.
                        if (!string.IsNullOrEmpty(permissionOutput))
                        {
                            // DTDs are parsed here but entity expansion is capped at 1024
                            // characters, so a document whose entities expand beyond that makes
                            // the reader throw XmlException.
                            var settings = new XmlReaderSettings
                            {
                                // Disable external resource resolution
                                XmlResolver = null,
                                ProhibitDtd = false,
                                DtdProcessing = DtdProcessing.Parse,
                                MaxCharactersFromEntities = 1024
                            };

                            try
                            {
                                // Any exception from creating the reader or reading the XML is
                                // caught by the empty catch below, so neither a table nor an alert
                                // is shown for it.
                                using (var reader = XmlReader.Create(new StringReader(permissionOutput), settings))
                                {
                                    var dsPermissions = new DataSet();
                                    // ReadXml infers tables from the element structure. Only the
                                    // first inferred table is shown, and only when it has at least
                                    // one row; otherwise the 0xBIV265 alert is raised.
                                    dsPermissions.ReadXml(reader);
                                    if (dsPermissions.Tables.Count > 0 && dsPermissions.Tables[0].Rows.Count > 0)
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            ShowData(dsPermissions.Tables[0], "Permissions Data", false);
                                        });
                                    }
                                    else
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            RadWindow.Alert(new DialogParameters()
                                            {
                                                Content = new TextBlock()
                                                {
                                                    MaxWidth = 350,
                                                    TextWrapping = TextWrapping.Wrap,
                                                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265")?.ToString()
                                                },
                                                Header = "Alert",
                                                Owner = Application.Current.MainWindow
                                            });
                                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265")?.ToString());
                                        });
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock()
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265")?.ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265")?.ToString());
                            });
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors outside the XML parsing in this branch are logged and reported
                        // with the 0xBIV033 message instead.
                        Logger4Net.WriteException(ex);
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock()
                                {
                                    MaxWidth = 350,
                                    TextWrapping = TextWrapping.Wrap,
                                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033")?.ToString()
                                },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033")?.ToString());
                        });
                    }
                    // A "View" request ends here in every case, so it never starts a new
                    // benchmark.
                    return;
                }
                else if (Settings.IsPermissions == false)
                {
                    // The Skip status and the alert are applied directly on the caller's thread,
                    // before any await.
                    model.Permissions_Status = EStatus.Skip;
                    RadWindow.Alert(new DialogParameters
                    {
                        Header = "Alert",
                        Content = "Permissions not Selected.",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }
                // Reached only when the result text is not "View" and permissions are turned on in
                // settings.
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                bool connModel = await CheckSession(BIConnectionOne.Children.FirstOrDefault()) ;
                if (connModel == true)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                    // Unlike the catalog XML methods, this worker sets no start or end time and no
                    // final_Status; it only resets the result text, runs Permissions_Benchmark and
                    // sets the update text.
                    Thread benchmarkThread = new Thread(() =>
                    {
                        // SetCultureSettings is called on the new thread, before the benchmark
                        // runs there.
                        ConfigurationHelper.SetCultureSettings();
                        try
                        {
                            ConfigurationHelper.SetCultureSettings();
                            model.IsDirty = true;
                            model.Permissions_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")?.ToString();
                            model.Permissions_BenchmarkUpdate = string.Empty;
                            ApplicationDispatcher.Instance.Dispatch(() => OnPropertyChanged(() => PreRunCollection));
                            model.Permissions_Benchmark(null);
                            ApplicationDispatcher.Instance.Dispatch(() => OnPropertyChanged(() => PreRunCollection));
                            model.Permissions_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217")?.ToString();
                            model.IsDirty = true;
                        }
                        catch (Exception ex)
                        {
                            // A failure sets Permissions_Status to Fail, but no grid refresh is
                            // dispatched here; the finally only lowers the busy indicator.
                            model.Permissions_Status = EStatus.Fail;
                            model.Message = ex.Message;
                            Logger4Net.WriteException(ex);
                        }
                        finally
                        {
                            ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
                        }
                    });
                    // Marked as a background thread, like the catalog XML workers.
                    benchmarkThread.IsBackground = true;
                    benchmarkThread.Start();
                }
            }
            catch (Exception ex)
            {
                // Catches failures before the worker starts, such as the null or mistyped argument
                // case.
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Uses the catalog XML setting as a gate, runs the catalog XML benchmark and records
        /// start, end and duration on the row.
        /// </summary>
        private async void RunCommand_CatalogXml(object item)
        {
            if (Settings.IsCatalogXML)
            {
                Debug.WriteLine("PreRun process started for Catalog Xml");
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // Like the preview method, this awaits the session check on the first child of
                // BIConnectionOne, and does nothing more if it returns false.
                bool connModel = await CheckSession(BIConnectionOne.Children.FirstOrDefault()) ;
                if (connModel == true)
                {
                    Thread benchmarkThread = new Thread(() =>
                    {
                        try
                        {
                            // As in the preview method, a non-EnvRunModel item leaves model null,
                            // and the resulting exception reaches the outer catch.
                            var model = item as EnvRunModel;
                            ConfigurationHelper.SetCultureSettings();
                            try
                            {
                                ConfigurationHelper.SetCultureSettings();
                                model.IsDirty = true;
                                model.final_Status = EStatus.Running;
                                model.BenchmarkStartTime = DateTime.Now;
                                model.CatalogXML_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")?.ToString();
                                model.CatalogXML_BenchmarkUpdate = string.Empty;
                                ApplicationDispatcher.Instance.Dispatch(() => OnPropertyChanged(() => PreRunCollection));
                                // No classification follows this call: the data is not inspected,
                                // so Access changes only if an exception is caught below.
                                model.CatalogXML_Benchmark(null);
                                // Refreshes the grid right after the benchmark returns, before the
                                // completion fields are stamped; the finally refreshes it again.
                                ApplicationDispatcher.Instance.Dispatch(() => OnPropertyChanged(() => PreRunCollection));
                                model.CatalogXML_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217")?.ToString();
                                model.IsDirty = true;
                                model.final_Status = EStatus.Completed;
                                model.BenchmarkEndTime = DateTime.Now;
                                if (model.BenchmarkEndTime != null && model.BenchmarkStartTime != null)
                                {
                                    // Uses the same two-decimal rounding of seconds as the preview
                                    // method.
                                    model.BenchmarkRunDuration = Math.Round((model.BenchmarkEndTime.Value - model.BenchmarkStartTime.Value).TotalSeconds, 2);
                                }
                                ApplicationDispatcher.Instance.Dispatch(() => OnPropertyChanged(() => model.final_Status));
                            }
                            catch (Exception ex)
                            {
                                // The catch sets Access to Fail even though the success path above
                                // never sets Access.
                                model.Access = EStatus.Fail;
                                model.Message = ex.Message;
                                Logger4Net.WriteException(ex);
                            }
                            finally
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => OnPropertyChanged(() => PreRunCollection));
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        finally
                        {
                            // Lowers the busy indicator after every worker outcome, including when
                            // both catches ran.
                            ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
                        }
                    });
                    benchmarkThread.IsBackground = true;
                    benchmarkThread.Start();
                }
            }
        }
        #endregion
    }
}
#pragma warning restore CS1591, CS0108
