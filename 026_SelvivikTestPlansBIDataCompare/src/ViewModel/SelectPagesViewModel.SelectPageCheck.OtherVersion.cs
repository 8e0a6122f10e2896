/*
 * Imports BI dashboard or report URLs from a text file the user picks and turns each usable line
 * into a data compare entry for the test plan. Lines are read in file order, and the software type
 * of BIModel_One decides how each line is parsed. OBIEE entries are built directly, while SAP,
 * Cognos and Tableau lines are resolved through a BI service provider on a background task.
 * Entries gather in a local collection that reaches DataCompareModel_Collection only if every line
 * is read without a missing ID or path and without an exception. Related info is then filled in on
 * a background thread, and the finally block clears the busy indicator and busy cursor.
 */
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Controls;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Microsoft.Win32;
using Rules;
using Snowflake.Data.Client;
using System;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Despite its name, this runs the whole import. Because it is async void, callers cannot
        /// await it, so any failure ends in one of the catch blocks and is only logged.
        /// </summary>
        async void okSelectPageCommandCanExecute(object param = null)
        {
            try
            {
                var openFileDlg = new OpenFileDialog();
                openFileDlg.FileName = "Import";
                openFileDlg.DefaultExt = ".txt";
                // With the ".txt" argument the filter string becomes "Documents (.txt)|*.txt".
                openFileDlg.Filter = String.Format("Documents ({0})|*{0}", ".txt");
                var result = openFileDlg.ShowDialog();

                // ShowDialog returns a nullable bool. Cancel or close gives false or null, which
                // skips the import, but the finally block still clears the busy state.
                if (result == true)
                {
                    // These are declared once outside the loop, and each branch reassigns the ones
                    // it reads before use. A value left from an earlier line can therefore stay in
                    // a variable a later branch does not set.
                    string dashboradId = null;
                    string dashboradName = null;
                    string pageName = null;
                    string pagePath = null;
                    Is_BusyModel.SetBusyIndicator(isBusy: true, content: String.Format("Importing Dashboards/Reports"));

                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = true });

                    Logger4Net.Write(LogLevel.Debug, "Importing dashboard/reports urls from the file.");
                    // The whole file is read up front only for its line count, which is the
                    // denominator in the progress log. That count includes blank and "--" lines.
                    string[] dashboardUrls = File.ReadAllLines(openFileDlg.FileName);
                    int lineCount = 0;
                    // Entries stay in this local collection until the loop ends, so an abort part
                    // way through leaves the view model unchanged.
                    DataCompareModelCollection collection = new DataCompareModelCollection();
                    try
                    {
                        using (StreamReader sreader = new StreamReader(openFileDlg.FileName))
                        {
                            string line = String.Empty;
                            // Each awaited task inside the loop finishes before the next ReadLine.
                            // Lines are therefore handled in file order, and only one background
                            // task adds to the collection at a time.
                            while ((line = sreader.ReadLine()) != null)
                            {
                                lineCount++;
                                // A line is skipped when it is empty or whitespace after trimming,
                                // or when its trimmed text starts with "--". For example, "   --
                                // old report" is skipped.
                                if (String.IsNullOrEmpty(line.ToString().Trim()) || line.ToString().Trim().StartsWith("--"))
                                {
                                    continue;
                                }
                                // This generic parse result is used only by the OBIEE branch. The
                                // other branches re-parse the line with their own utility.
                                KeyValCollection kvCollection = HttpWebUtility.ParseUrl(line, true);
                                // A software type other than the four checked here falls through
                                // to the end of the loop, so its lines add nothing.
                                if (BIModel_One.BI_Type.softwareType == BISoftware.OBIEE)
                                {
                                    // The code takes the text after the first '?' in the first
                                    // parsed value. For example, "x/y?Go, " yields "Go," and then
                                    // "Go" once the trailing comma is removed. A value with no '?'
                                    // throws here, and the catch below turns that into an abort of
                                    // the whole import.
                                    string parsedInfo = kvCollection[0].Value.ToString().Split('?')[1].Trim();
                                    if (parsedInfo.EndsWith(","))
                                    {
                                        parsedInfo = parsedInfo.Substring(0, parsedInfo.Length - 1);
                                    }
                                    if (String.IsNullOrEmpty(parsedInfo.Trim()))
                                    {
                                        continue;
                                    }
                                    // The comparison ignores case. Only "GO" lines become entries;
                                    // other OBIEE lines are counted in the progress log but add
                                    // nothing.
                                    if (parsedInfo.ToUpper() == "GO")
                                    {
                                        dashboradId = kvCollection.Where(u => u.Key == GenaralLiterals.ID).Select(u => u.Value).FirstOrDefault();

                                        dashboradName = kvCollection.Where(u => u.Key == GenaralLiterals.Name).Select(u => u.Value).FirstOrDefault();
                                        pagePath = kvCollection.Where(u => u.Key == GenaralLiterals.Path).Select(u => u.Value).FirstOrDefault();
                                        // Returning here abandons the entries already collected,
                                        // not just this line. The finally block raises the
                                        // busy-cursor event with IsBusy false a second time.
                                        if (String.IsNullOrEmpty(dashboradId))
                                        {
                                            EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
                                            return;
                                        }
                                        if (String.IsNullOrEmpty(pagePath))
                                        {
                                            // When the URL has no path, the name is looked up from
                                            // the BI connection by ID. The result becomes
                                            // Source_Name, while the ID goes into Source_Path.
                                            pagePath = BIServiceContext.Instance.GetBIModelObjectName(BIModel_One, dashboradId);
                                        }
                                        DataCompareModel model = new DataCompareModel
                                        {
                                            Source_Name = pagePath,
                                            Source_Path = dashboradId,
                                            Source_Parameters = kvCollection.DashboardParameters,

                                            BICONN_ID_ONE = BIModel_One
                                        };
                                        // This replaces the BIModel_One set in the initializer
                                        // with the matching entry from the model's
                                        // UserCollection_One. It becomes null when no SI_ID
                                        // matches. A non-numeric SI_ID makes Convert.ToInt32
                                        // throw, which aborts the import through the catch below.
                                        model.BICONN_ID_ONE = model.UserCollection_One.Where(X => X.SI_ID == Convert.ToInt32(BIModel_One.SI_ID)).FirstOrDefault();
                                        collection.Add(model);
                                    }
                                    // For a 5-line file with two comment lines, the first GO line
                                    // logs "Processed 1/5 dashboard pages.".
                                    Logger4Net.Write(LogLevel.Debug, String.Format("Processed {0}/{1} dashboard pages.", collection.Count, dashboardUrls.Length));
                                    continue;
                                }
                                else if (BIModel_One.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    kvCollection = SAPHttpWebUtility.ParseUrl(line, true);
                                    dashboradName = kvCollection.Where(u => u.Key == GenaralLiterals.Name).Select(u => u.Value).FirstOrDefault();
                                    dashboradId = kvCollection.Where(u => u.Key == GenaralLiterals.DocId).Select(u => u.Value).FirstOrDefault();
                                    string des_type = kvCollection.Where(u => u.Key == GenaralLiterals.SIDType).Select(u => u.Value).FirstOrDefault();
                                    string r_path = kvCollection.Where(u => u.Key == GenaralLiterals.RPath).Select(u => u.Value).FirstOrDefault();
                                    // As with OBIEE, a missing DocId abandons the whole import.
                                    if (String.IsNullOrEmpty(dashboradId))
                                    {
                                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
                                        return;
                                    }
                                    // The provider gets its cascade info before InitializeService
                                    // is called. The query input with the document ID and URL
                                    // parameters is set only afterward, and then the SAP model is
                                    // requested.
                                    await System.Threading.Tasks.Task.Run(() =>
                                    {
                                        IBIServiceProvider biService = getBIServiceProvider();
                                        Selvivik.CommonControls.Model.DataCompare.DataCompareModel reportModel = null;
                                        dynamic cascadeInput = new ExpandoObject();
                                        cascadeInput.BIModel = BIModel_One;
                                        cascadeInput.docID = dashboradId;
                                        cascadeInput.r_path = r_path;
                                        cascadeInput.des_type = des_type;
                                        biService.DashboardCascadeInfo = cascadeInput;
                                        biService.InitializeService();
                                        biService.QueryInput = new ExpandoObject();
                                        biService.QueryInput.docID = dashboradId;
                                        biService.QueryInput.parameters = kvCollection.DashboardParameters;
                                        reportModel = biService.GetSAPDataCompareModel();
                                        // A null model skips this line without aborting.
                                        // Source_Path is overwritten with the DocId from the URL.
                                        if (reportModel != null)
                                        {
                                            reportModel.Source_Path = dashboradId;

                                            collection.Add(reportModel);
                                        }
                                    });
                                    continue;
                                }
                                else if (BIModel_One.BI_Type.softwareType == BISoftware.COGNOS)
                                {
                                    kvCollection = CognosHttpWebUtility.ParseUrl(line, true);
                                    dashboradId = kvCollection.Where(u => u.Key == GenaralLiterals.ID).Select(u => u.Value).FirstOrDefault();
                                    if (String.IsNullOrEmpty(dashboradId))
                                    {
                                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
                                        return;
                                    }
                                    dynamic reportModel = new DataCompareModel();
                                    await System.Threading.Tasks.Task.Run(() =>
                                    {
                                        IBIServiceProvider BIService = getBIServiceProvider();
                                        // Unlike SAP and Tableau, Cognos passes the parsed key
                                        // collection itself as cascade info rather than an
                                        // ExpandoObject.
                                        BIService.DashboardCascadeInfo = kvCollection;
                                        BIService.InitializeService();
                                        Selvivik.CommonControls.Model.DataCompare.DataCompareModel report = BIService.GetReportComponentJson();
                                        if (report != null)
                                        {
                                            // The data source info comes from the provider's
                                            // DM_Model, which is cast to BaseReportInfo after the
                                            // report JSON has been fetched.
                                            report.DataSource_Info = ((BaseReportInfo)BIService.DM_Model).DataSourceInfo;
                                            report.Source_Path = dashboradId;
                                            reportModel = report;
                                            collection.Add(report);
                                        }
                                    });
                                    continue;
                                }
                                else if (BIModel_One.BI_Type.softwareType == BISoftware.TABLEAU)
                                {
                                    kvCollection = TableauHttpWebUtility.ParseUrl(line, true);
                                    pageName = kvCollection.Where(u => u.Key == TableauConstants.URLType).Select(u => u.Value).FirstOrDefault();
                                    pagePath = kvCollection.Where(u => u.Key == GenaralLiterals.Path).Select(u => u.Value).FirstOrDefault();
                                    string projectid = kvCollection.Where(u => u.Key == TableauConstants.PROJECTID).Select(u => u.Value).FirstOrDefault();
                                    string workbookid = kvCollection.Where(u => u.Key == TableauConstants.WORKBOOKID).Select(u => u.Value).FirstOrDefault();
                                    string tabuserid = kvCollection.Where(u => u.Key == TableauConstants.TABUSERID).Select(u => u.Value).FirstOrDefault();
                                    string viewid = kvCollection.Where(u => u.Key == TableauConstants.VIEWID).Select(u => u.Value).FirstOrDefault();
                                    string siteid = kvCollection.Where(u => u.Key == TableauUtitlity.BASESITEID).Select(u => u.Value).FirstOrDefault();
                                    string sap_item_cuid = kvCollection.Where(u => u.Key == Common.Constants.DataCompareConstants.CUID).Select(u => u.Value).FirstOrDefault();
                                    string r_path = kvCollection.Where(u => u.Key == GenaralLiterals.Path).Select(u => u.Value).FirstOrDefault();
                                    // This overwrites the page name read from the URLType key
                                    // above, so the PageName key's value is what goes into the
                                    // cascade and query input.
                                    pageName = kvCollection.Where(u => u.Key == GenaralLiterals.PageName).Select(u => u.Value).FirstOrDefault();
                                    // Tableau lines require a path rather than an ID. A missing
                                    // path abandons the whole import, just as a missing ID does in
                                    // the other branches.
                                    if (String.IsNullOrEmpty(pagePath))
                                    {
                                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
                                        return;
                                    }
                                    await System.Threading.Tasks.Task.Run(() =>
                                    {
                                        IBIServiceProvider BIService = getBIServiceProvider();
                                        dynamic cascadeInput = new ExpandoObject();
                                        cascadeInput.BIModel = BIModel_One;
                                        cascadeInput.projectid = projectid;
                                        cascadeInput.workbookid = workbookid;
                                        cascadeInput.pageName = pageName;
                                        cascadeInput.siteid = siteid;
                                        cascadeInput.tabuserid = tabuserid;
                                        cascadeInput.sap_item_cuid = sap_item_cuid;
                                        cascadeInput.viewid = viewid;
                                        BIService.DashboardCascadeInfo = cascadeInput;
                                        BIService.InitializeService();
                                        BIService.QueryInput = new ExpandoObject();
                                        BIService.QueryInput.pageName = pageName;
                                        BIService.QueryInput.pagePath = pagePath;
                                        // As with SAP and Cognos, a missing report info or model
                                        // skips the line silently, with no abort.
                                        BaseReportInfo reportInfo = (BaseReportInfo)BIService.DM_Model;
                                        if (reportInfo != null && reportInfo.DataCompareModel != null)
                                        {
                                            collection.Add(reportInfo.DataCompareModel);
                                        }
                                    });
                                    continue;
                                }
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // Any exception lands here, including one thrown inside an awaited
                        // Task.Run or by the file reader. The whole batch is dropped and nothing
                        // is added to the plan.
                        Logger4Net.WriteException(exp);
                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
                        return;
                    }
                    // An empty collection covers two cases: every line was blank or "--", or no
                    // line produced an entry. In each case both display
                    // lists are cleared and nothing is added to the plan.
                    if (collection.Count <= 0)
                    {
                        // The display lists are cleared through the application dispatcher rather
                        // than directly on the current thread.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            DisplayCol_One.Clear();
                            DisplayCol_Two.Clear();
                        });

                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
                        return;
                    }
                    Is_BusyModel.SetBusyIndicator(isBusy: true, content: String.Format("Verifying Imported dashboard/report pages..."));

                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = true });

                    Logger4Net.Write(LogLevel.Debug, "Verifying Imported dashboard/report pages...");
                    // Culture settings are applied before the new entries are added and the
                    // property change is raised.
                    ConfigurationHelper.SetCultureSettings();
                    // The whole batch is added in one call, and then a single change notification
                    // updates bindings to DataCompareModel_Collection.
                    DataCompareModel_Collection.Add(collection);
                    OnPropertyChanged(() => DataCompareModel_Collection);
                    Logger4Net.Write(LogLevel.Debug, String.Format("verified {0} dashboard/report pages.", collection.Count));

                    // Related info is filled in only after the entries are added. Because this is
                    // awaited, the finally block keeps the busy state until it completes.
                    await System.Threading.Tasks.Task.Run(() => UpdateDataCompareModelWithRelatedInfo());
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }
            finally
            {
                // This runs on every path, including a cancelled dialog, the early returns and
                // both catch blocks. On the early-return paths the busy-cursor event is raised
                // with IsBusy false twice.
                Is_BusyModel.SetBusyIndicator(isBusy: false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
            }
        }
    }
}
