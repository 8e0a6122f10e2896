/*
 * Lets the user pick a .txt file, confirms the session for the current BI model's platform, then
 * turns each usable line of the file into query models for the physical-query grid. Each line is
 * parsed with HttpWebUtility.ParseUrl. A "GO" command builds one PhysicalQueryModel from its
 * reportpath, dashboard, page and name keys. A "DASHBOARD" command passes its xmlpath to
 * ProcessFileHelper.ProcessXMLFile, which supplies further models. Gathered models are added to
 * PhyQuery_ModelCollection and, when TreeModelData's AutoBenchmarkOrVerify flag is set, passed to
 * BenchmarkSelectedModels, while Is_BusyModel shows progress and message boxes report problems.
 */
using System;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Controls;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using BIModel = Selvivik.Entities.BIModel;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        private async Task StartProcessAsync()
        {
            var openFileDialogBox = new OpenFileDialog
            {
                FileName = "Import",
                DefaultExt = ".txt",
                Filter = String.Format("Documents ({0})|*{0}", ".txt")
            };
            bool? result = openFileDialogBox.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true continues, so a cancelled
            // dialog leaves without touching the busy indicator.
            if (result != null && (bool)result)
            {
                string reportPath = null;
                string dashboard = null;
                string page = null;
                string name = null;

                this.Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // Starts as true, so a software type matched by none of the branches below skips
                // the session check and goes straight to processing.
                bool checkLoginStatus = true;

                if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    checkLoginStatus = await Selvivik.Data.BIServiceContext.Instance.CheckBISession(new List<BIModel> { this.BIModel });
                }
                else if (this.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    checkLoginStatus = await Selvivik.Data.SAPBOServiceContext.Instance.CheckBISession(new List<BIModel> { this.BIModel });
                }
                else if (this.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    checkLoginStatus = await Selvivik.Data.CognosServiceContext.Instance.CheckBISession(new List<BIModel> { this.BIModel });
                }
                else if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // Tableau is the only platform whose check takes a second argument, passed
                    // here as false.
                    checkLoginStatus = await Selvivik.Data.TableauServiceContext.Instance.CheckBISession(new List<BIModel> { this.BIModel }, false);
                }
                else if (this.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                    checkLoginStatus = await Selvivik.Data.BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { this.BIModel });
                }
                else if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    checkLoginStatus = await Selvivik.Data.MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { this.BIModel });
                }

                if (checkLoginStatus)
                {
                    // Once the session check has passed, OBIEE models also get their user cookies
                    // created, using Settings.TimeOut.
                    if (this.BIModel != null && this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        await Cookie_Container.CreateUsersCookie(new List<BIModel> { this.BIModel }, Settings.TimeOut, false);
                    }
                    // The indicator is cleared through the dispatcher and then set again directly
                    // with the same "Processing ..." text.
                    ApplicationDispatcher.Instance.Dispatch(() => this.Is_BusyModel.SetBusyIndicator(false, "Processing ..."));
                    this.Is_BusyModel.SetBusyIndicator(true, "Processing ...");
                    int lineCount;
                    string line;
                    var collection = new PhysicalQueryModelCollection();
                    var lines = System.IO.File.ReadAllLines(openFileDialogBox.FileName);

                    lineCount = 0;
                    try
                    {
                        using (StreamReader file = new StreamReader(openFileDialogBox.FileName))
                        {
                            while ((line = file.ReadLine()) != null)
                            {
                                lineCount++;
                                // Blank lines and lines starting with "--" after trimming are
                                // skipped; lineCount still counts every line read, skipped or not.
                                if (!string.IsNullOrEmpty(line.ToString().Trim()) && !line.ToString().Trim().StartsWith("--"))
                                {
                                    var keyValCollection = HttpWebUtility.ParseUrl(line, true);
                                    // The command word is whatever follows the first '?' in the
                                    // value of the first parsed pair. If that value has no '?',
                                    // indexing [1] throws and the outer catch shows
                                    // "ErrorProcessingFileMsg".
                                    string line1 = keyValCollection[0].Value.ToString().Split('?')[1].Trim();

                                    // One trailing comma is removed, so "GO," becomes "GO".
                                    if (line1.EndsWith(",")) line1 = line1.Substring(0, line1.Length - 1);

                                    if (!string.IsNullOrEmpty(line1.Trim()))
                                    {
                                        // The ToUpper comparison makes the command
                                        // case-insensitive, so "go" and "Go" both take this
                                        // branch, but the key lookups below match keys exactly.
                                        if (line1.ToUpper() == "GO")
                                        {

                                            reportPath = keyValCollection.Where(kw => kw.Key == "reportpath").Select(se => se.Value).FirstOrDefault();
                                            dashboard = keyValCollection.Where(kw => kw.Key == "dashboard").Select(se => se.Value).FirstOrDefault();
                                            page = keyValCollection.Where(kw => kw.Key == "page").Select(se => se.Value).FirstOrDefault();
                                            name = keyValCollection.Where(kw => kw.Key == "name").Select(se => se.Value).FirstOrDefault();

                                            // A GO line without reportpath aborts the whole
                                            // import. Models gathered from earlier lines are
                                            // dropped because the return happens before the
                                            // collection is stored, and the finally block still
                                            // runs.
                                            if (string.IsNullOrEmpty(reportPath))
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() => RobustMessageBoxControl.Show("InvalidCMSPathMsg"));
                                                return;
                                            }
                                            var model = new PhysicalQueryModel
                                            {
                                                ReportPath = reportPath,
                                                Dashboard = dashboard,
                                                Page = page,
                                                Name = name,
                                                Parameters = keyValCollection.DashboardParameters,
                                                BIModel = this.BIModel,
                                                LogQuery_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString(),
                                                LogQuery_BenchmarkUpdate = string.Empty,
                                                UserCollection = TreeModelData.Instance.GetUserCollection(BIModel.Mapping)
                                            };
                                            try
                                            {
                                                // Name is replaced by the last segment of the report
                                                // path, e.g. "/shared/sales/Revenue" gives
                                                // "Revenue". If GetFileName throws, the value from
                                                // the name key is kept.
                                                model.Name = Path.GetFileName(model.ReportPath);
                                            }
                                            catch { }
                                            // The model's BIModel is swapped for the
                                            // user-collection entry with the same Id. It becomes
                                            // null when no entry matches.
                                            model.BIModel = model.UserCollection.Where(pr => pr.Id == BIModel.Id).FirstOrDefault();
                                            collection.Add(model);
                                        }
                                        else if (line1.ToUpper() == "DASHBOARD")
                                        {
                                            // For DASHBOARD lines the xmlpath value is used as
                                            // both ReportPath and Dashboard, and a missing xmlpath
                                            // aborts the import the same way as a missing
                                            // reportpath.
                                            string reportPath1 = keyValCollection.Where(kw => kw.Key == "xmlpath").Select(se => se.Value).FirstOrDefault();

                                            if (string.IsNullOrEmpty(reportPath1))
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() => RobustMessageBoxControl.Show("InvalidCMSPathMsg"));
                                                return;
                                            }

                                            string page1 = keyValCollection.Where(kw => kw.Key == "page").Select(se => se.Value).FirstOrDefault();

                                            var importModel = new PhysicalQueryModel
                                            {
                                                ReportPath = reportPath1,
                                                BIModel = this.BIModel,
                                                Dashboard = reportPath1,
                                                Page = page1,
                                                Parameters = keyValCollection.DashboardParameters,
                                                UserCollection = TreeModelData.Instance.GetUserCollection(BIModel.Mapping)
                                            };

                                            // The XML processing runs on the thread pool, and its
                                            // result is awaited before the next line of the file
                                            // is read.
                                            var collection1 = await Task.Run(async () =>
                                            {
                                                return await ProcessFileHelper.ProcessXMLFile(importModel);
                                            });

                                            collection.Add(collection1);
                                        }
                                    }
                                }
                            }
                        }
                        // If no line produced a model, the BIV209 warning is shown and nothing is
                        // added to the grid's collection.
                        if (collection.Count <= 0)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() => RobustMessageBoxControl.Show(WarningMessageCodes.BIV209));
                            return;
                        }

                        // The collected models are handed to PhyQuery_ModelCollection.Add, and the
                        // property-changed notification lets bindings on that collection refresh.
                        this.PhyQuery_ModelCollection.Add(collection);
                        OnPropertyChanged(() => PhyQuery_ModelCollection);

                        this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        // Benchmarking or verifying runs only when the shared flag is set, with
                        // the second argument passed as true. The await means any exception it
                        // throws reaches the catches below.
                        if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                            await BenchmarkSelectedModels(collection.ToList(), true);

                        // The indicator is switched off through Task.Run rather than through the
                        // dispatcher used elsewhere.
                        await Task.Run(() => this.Is_BusyModel.SetBusyIndicator(false));
                    }
                    catch (OperationCanceledException ex)
                    {
                        // A cancellation shows the exception's own message; any other exception
                        // shows the fixed "ErrorProcessingFileMsg" key.
                        ApplicationDispatcher.Instance.Dispatch(() => RobustMessageBoxControl.Show(ex.Message));
                    }
                    catch (Exception)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => RobustMessageBoxControl.Show("ErrorProcessingFileMsg"));
                    }
                    finally
                    {
                        // Runs on every exit from the try, including the early returns for a
                        // missing path or an empty result, calling SetBusyIndicator with no
                        // arguments.
                        ApplicationDispatcher.Instance.Dispatch(() => this.Is_BusyModel.SetBusyIndicator());
                    }
                }
                else
                {
                    // A failed session check only turns the indicator off; no message is shown
                    // here.
                    this.Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }

    }
}
