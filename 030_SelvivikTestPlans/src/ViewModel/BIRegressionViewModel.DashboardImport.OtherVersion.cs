/*
 * Imports dashboard pages from a text file of URLs that the user picks. First the BI session of
 * the selected model is checked through the service of its software. Each non-blank line that does
 * not start with "--" is then parsed into a DashboardModel, and the whole collection is added to
 * DashboardCollection at once. OBIEE lines give a page path and page name. Tableau and
 * MicroStrategy lines give a view path, a workbook name and parameters. Afterwards the pages may
 * be benchmarked, and an empty or failed import is reported on the UI thread through
 * ApplicationDispatcher.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Threading;

using Microsoft.Win32;

using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;

using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common.Configuration;

using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{

    public partial class BIRegressionViewModel : Selvivik.Lib.SchedulerViewModelBase, IDisposable
    {
        /// <summary>
        /// Nothing is imported unless the dialog returns true. The method is async void, so its
        /// caller does not wait for the import.
        /// </summary>
        public async void ImportDashboards()
        {
            bool? filedialog;
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.FileName = "Import";
            fileDialog.DefaultExt = ".txt"; // Default file extension
            fileDialog.Filter = "Documents (" + ".txt" + ")|*" + ".txt"; // Filter files by extension
            filedialog = fileDialog.ShowDialog();
            // The canceller is replaced before the dialog result is tested, so it is replaced even
            // when the user cancels.
            Task_Canceller = new CancellationTokenSource();
            if (filedialog.Value == true)
            {
                // Stays true for software types not listed below, so those types skip the session
                // check.
                bool session = true;
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    session = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
                else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    session = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
                else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    session = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
                else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    session = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
                else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    session = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
                else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    session = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
                // Parsing starts only when the session check succeeds.
                if (session == true)
                {
                    // For OBIEE, user cookies are created with the configured timeout before any
                    // line is parsed.
                    if (BIModel != null && BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        await Selvivik.Entities.Cookie_Container.CreateUsersCookie(new List<BIModel> { BIModel }, Settings.TimeOut);
                    }
                    // Creates DataQualityModelList if it is missing and updates the busy message,
                    // both on the UI thread.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        if (TestPlan != null && TestPlan.DataQualityModelList == null)
                            TestPlan.DataQualityModelList = new DataQualityModelCollection();
                        Is_BusyModel.SetBusyIndicator(true, "Importing dashboards ...");
                    });
                    Logger4Net.Write(LogLevel.Debug, "Importing dashboard urls from the file.");
                    DashboardModelCollection collection = new DashboardModelCollection();


                    int lineCount = 0;
                    try
                    {
                        try
                        {
                            // The whole file is read first only to get the line count for the
                            // progress log. The StreamReader below then reads it again, line by
                            // line.
                            string[] readAllDashboardUrlLines = File.ReadAllLines(fileDialog.FileName);

                            using (StreamReader sr = new StreamReader(fileDialog.FileName))
                            {
                                string line = string.Empty;
                                while ((line = sr.ReadLine()) != null)
                                {
                                    lineCount++;
                                    // Lines that are empty after trimming, or that start with "--"
                                    // such as "  -- prod urls", are skipped.
                                    if (!string.IsNullOrEmpty(line.ToString().Trim()) && !line.ToString().Trim().StartsWith("--"))
                                    {
                                        if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                                        {
                                            KeyValCollection keyValCollection;
                                            // OBIEE: the PATH value has the configured dashboard
                                            // folder segment replaced by "/_portal/" and gets a
                                            // trailing slash; PAGE gives the page name. A URL
                                            // without PATH makes FirstOrDefault return null,
                                            // Replace throws, and the outer catch reports a failed
                                            // import.
                                            keyValCollection = HttpWebUtility.ParseUrl(line, true);

                                            string dashboard = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                                            string pagePath = keyValCollection.Where(x => x.Key == Constants.ObieeParameters.PATH).Select(x => x.Value).FirstOrDefault().Replace("/" + dashboard + "/", "/_portal/");

                                            if (!pagePath.EndsWith("/"))
                                                pagePath = pagePath + "/";

                                            string pageName = keyValCollection.Where(x => x.Key == Constants.ObieeParameters.PAGE).Select(x => x.Value).FirstOrDefault();

                                            DashboardModel model = new DashboardModel { PageName = pageName, PagePath = pagePath, BIModel = BIModel, Parameters = keyValCollection.DashboardParameters };

                                            collection.Add(model);
                                        }
                                        else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU || BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                        {
                                            KeyValCollection keyValCollection;
                                            // Tableau and MicroStrategy: of the values read here,
                                            // the view path, workbook, content URL, SAP CUID and
                                            // the last-use-time key go into the model or into the
                                            // type check below.
                                            keyValCollection = TableauHttpWebUtility.ParseUrl(line, true);

                                            string pagePath = keyValCollection.Where(x => x.Key == Constants.TableauParameters.VIEWNAME).Select(x => x.Value).FirstOrDefault();
                                            string workBook = keyValCollection.Where(x => x.Key == Constants.TableauParameters.WORKBOOK).Select(x => x.Value).FirstOrDefault();
                                            string tableau_content_url = keyValCollection.Where(x => x.Key == Constants.TableauParameters.TABLEAUCONTENTURI).Select(x => x.Value).FirstOrDefault();

                                            string sheetName = keyValCollection.Where(x => x.Key == Constants.TableauParameters.SHEETNAME).Select(x => x.Value).FirstOrDefault();
                                            string Cognos_Report_CUID = keyValCollection.Where(x => x.Key == Constants.TableauParameters.COGNOSREPORTCUID).Select(x => x.Value).FirstOrDefault();
                                            string Cognos_Report_URL = keyValCollection.Where(x => x.Key == Constants.TableauParameters.COGNOSREPORTURL).Select(x => x.Value).FirstOrDefault();

                                            string Cognos_Report_LOCATION = keyValCollection.Where(x => x.Key == Constants.TableauParameters.COGNOSREPORTLOCATION).Select(x => x.Value).FirstOrDefault();
                                            string Cognos_Report_RequestID = keyValCollection.Where(x => x.Key == Constants.TableauParameters.COGNOSREPORTREQUESTID).Select(x => x.Value).FirstOrDefault();
                                            string sap_Report_CUID = keyValCollection.Where(x => x.Key == Constants.TableauParameters.SAPREPORTCUID).Select(x => x.Value).FirstOrDefault();
                                            string Cognos_Report_LAST_USE_TIME = keyValCollection.Where(x => x.Key == Constants.TableauParameters.COGNOSREPORTLASTUSETIME).Select(x => x.Value).FirstOrDefault();

                                            try
                                            {
                                                // Without a WORKBOOK value, the last segment of the
                                                // view path becomes the name:
                                                // "views/Sales/Overview/" gives "Overview". Any
                                                // exception here, such as one from a null path, is
                                                // swallowed, and that case is handled just below.
                                                if (string.IsNullOrEmpty(workBook))
                                                {
                                                    var length = pagePath.TrimEnd('/');
                                                    workBook = Path.GetFileName(length.TrimEnd('\\'));
                                                }
                                            }
                                            catch { }

                                            // A line without a view path shows a message and ends
                                            // the whole method. Lines already collected are not
                                            // added, benchmarking is skipped, and the finally
                                            // blocks clear the busy indicator.
                                            if (string.IsNullOrEmpty(pagePath))
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    MessageBox.Show("No proper URL is imported, "
                                                    + " This should contain relative view path", "URL Error");
                                                });
                                                return;
                                            }

                                            DashboardModel model = new DashboardModel { PagePath = pagePath,
                                                BIModel = BIModel, 
                                                PageName = workBook, 
                                                Parameters = keyValCollection.TableauParameters, 
                                                tableau_content_url = tableau_content_url,

                                                sap_Report_CUID = sap_Report_CUID,
                                            };

                                            //added for MSTR
                                            if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.MICROSTRATEGY && !string.IsNullOrEmpty(model.Parameters))
                                            {
                                                // MicroStrategy parameters are URL-decoded, so
                                                // "a%3D1" becomes "a=1".
                                                model.Parameters = System.Web.HttpUtility.UrlDecode(model.Parameters);
                                            }

                                            if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                            {
                                                // The value under COGNOSREPORTLASTUSETIME is parsed
                                                // as a BIModelType name. A line is skipped if it
                                                // parses to any type other than UnKnown or
                                                // Dashboard. A missing or unparsable value leaves
                                                // UnKnown, and the line is kept.
                                                BIModelType type = BIModelType.UnKnown;

                                                try
                                                {
                                                    type = (BIModelType)Enum.Parse(typeof(BIModelType), Cognos_Report_LAST_USE_TIME.ToString());
                                                }
                                                catch { }

                                                if (type != BIModelType.UnKnown && type != BIModelType.Dashboard)
                                                    continue;
                                            }

                                            collection.Add(model);
                                        }
                                        // Logged after each accepted line. It compares the models
                                        // kept so far with all lines of the file, blanks and
                                        // comments included.
                                        Logger4Net.Write(LogLevel.Debug, $"Processed {collection.Count}/{readAllDashboardUrlLines.Length} dashboard pages.");
                                    }
                                }
                            }
                            // No usable line: the empty import is reported on the UI thread and
                            // nothing is added.
                            if (collection.Count <= 0)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    ReportDashboardModelsImportEmpty();
                                });
                                return;
                            }

                            ConfigurationHelper.SetCultureSettings();
                            // The imported models are added to DashboardCollection as one
                            // collection before any benchmarking.
                            DashboardCollection.Add(collection);
                            OnPropertyChanged(() => DashboardCollection);

                            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                            try
                            {
                                // When AutoBenchmarkOrVerify is set, the new models are
                                // benchmarked first. BenchmarkImportUpdated then runs on a worker
                                // thread in every case.
                                if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                                    await BenchmarkSelectedModels(collection.ToList<DashboardModel>(), true);

                                await System.Threading.Tasks.Task.Run(() => BenchmarkImportUpdated());
                            }

                            catch (OperationCanceledException ex)
                            {
                                // Cancellation is logged as an aborted run of the plan; other
                                // exceptions are only logged, and the import counts as done.
                                Logger4Net.Write(LogLevel.Debug, $"{TestPlan.Name} Test Plan Execution Aborted");
                                Logger4Net.WriteException(ex);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            finally
                            {
                                Is_BusyModel.SetBusyIndicator(false);
                            }

                            // Runs after the inner catch blocks too, so this line is written even
                            // when benchmarking threw.
                            Logger4Net.Write(LogLevel.Debug, $"Imported and benchmarked {collection.Count} dashboard pages.");
                        }
                        catch (Exception)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                ReportDashboardModelsImportFailed();
                            });
                        }
                    }
                    finally
                    {
                        // The outer finally clears the indicator after a success, a failure, or an
                        // early return.
                        Is_BusyModel.SetBusyIndicator(false);
                    }
                }
            }
        }
    }
}
