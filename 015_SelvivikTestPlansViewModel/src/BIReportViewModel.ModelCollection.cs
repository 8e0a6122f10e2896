/*
 * Rebuilds the report list for the test plan's first BI model by asking the BI service for that
 * model's children and turning each child into a ReportModel. PopulateModelCollection refuses to
 * start while the busy indicator is on (except on a server) and builds the new list in the
 * background through AddReportsToCollection. It keeps the new list only if it is not shorter than
 * the current one. AddReportsToCollection copies identifiers onto a clone of the source BIModel
 * and fills in its children. It then builds one report per child that has a mapped user, with an
 * output format and software-specific path and ids. Failures end in a log entry or an alert rather
 * than an exception to the caller.
 */
using System;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Report;

using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using System.Data.SQLite;
namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        public async void PopulateModelCollection()
        {
            // On a server the busy check is skipped, so a second load can start while one is still
            // running.
            if ((Is_BusyModel.IsBusy) && (!GlobalSharedData.Instance.IsServer))
            {
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    RadWindow.Alert(NewBenchmarkStudio.Properties.Resources.progressMsgBusy);
                });
                return;
            }
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                ReportModelCollection _collection = new ReportModelCollection();
                // The index into BIModelCollection is evaluated inside the lambda, so an empty
                // collection throws on the worker thread. The exception surfaces through the await
                // and lands in the catch below. The .Result blocks only that worker thread.
                _collection = await Task.Run(() => AddReportsToCollection(TestPlan.BIModelCollection[0]).Result);
                // With 5 reports shown and 3 rebuilt, the user is alerted and the 5 stay in place.
                // The return still runs the finally block, so the busy indicator is cleared.
                if (ReportModelCollection.Count > _collection.Count)
                {
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        RadWindow.Alert(NewBenchmarkStudio.Properties.Resources.rerun_to_setup);
                    });
                    return;
                }
                // Clear empties the old collection object itself before the property is pointed at
                // the new one.
                ReportModelCollection.Clear();
                ReportModelCollection = _collection;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }    

        private async Task<ReportModelCollection> AddReportsToCollection(ReportModel report_Model)
        {
            ReportModelCollection collection = new ReportModelCollection();
            try
            {
                // The clone returned by Clone is what gets its children cleared and its fields
                // overwritten, not report_Model.BIModel itself.
                BIModel datamodel = (BIModel)report_Model.BIModel.Clone();
                datamodel.Children.Clear();
                datamodel.Name = report_Model.Page;
                datamodel.Paths = report_Model.ReportPath;
                datamodel.SiteId = report_Model.SiteId;
                datamodel.Project_Id = report_Model.Project_Id;
                datamodel.Tab_UserId = report_Model.Tab_User_id;
                datamodel.Workbook_id = report_Model.Workbook_id;
                datamodel.View_id = report_Model.View_id;  //actual view id
                datamodel.ModelType = report_Model.ModelType;
                datamodel.sap_item_CUID = report_Model.sap_Report_CUID;
                // GetChildren fills datamodel.Children. If no children are found, an empty
                // collection comes back.
                TableauServiceContext.Instance.GetChildren(datamodel);
                if (!datamodel.HasChildren) return collection;
                // Name, path, CUID and page come from datamodel and its parent, not from the
                // child. Only the Tableau branch reads ids from the child.
                foreach (BIModel data in datamodel.Children)
                {
                    ReportModel report = new ReportModel();
                    report.TestPlan = TestPlan;
                    report.ReportPath = datamodel.Paths;
                    report.sap_Report_CUID = datamodel.sap_item_CUID;
                    report.ModelType = datamodel.ModelType;
                    report.Name = datamodel.Name;
                    report.BenchmarkResult = "Create";
                    report.BenchmarkUpdate = string.Empty;
                    report.Dashboard = datamodel.Parent.Paths;
                    report.Page = datamodel.Parent.Name;
                    report.UserCollection = TreeModelData.Instance.GetUserCollection(datamodel.Mapping);
                    // Takes the first mapped user whose ActualUserName matches. With no match the
                    // child is logged and skipped, so it adds no report.
                    report.BIModel = report.UserCollection.Where((BIModel u) => u.ActualUserName == datamodel.ActualUserName).FirstOrDefault<BIModel>();
                    if (report.BIModel == null)
                    {
                        Logger4Net.Write(LogLevel.Error, "No mapped user matches " + datamodel.ActualUserName + " for " + datamodel.Name);
                        continue;
                    }
                    // Any exception while copying the session is ignored, and the report is still
                    // added.
                    try
                    {
                        report.BIModel.SessionId = datamodel.SessionId;
                        report.BIModel.wSession = datamodel.wSession;
                    }
                    catch
                    {
                    }
                    // Takes the first entry of FormatCollection that equals ReportOutputFormat[2],
                    // XMLOutputFormat or "EXCEL". FormatCollection's order decides which one wins,
                    // and the result is null when none match.
                    report.SelectedFormat = report.FormatCollection.Where((string u) => (u.Equals(report.BIModel.BI_Type.ReportOutputFormat[2]) ? true : u.Equals(report.BIModel.BI_Type.XMLOutputFormat)) ? true : u.Equals("EXCEL")).FirstOrDefault<string>();

                    if (report.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        // A non-empty result is appended with "--". For example, a path "/r/a"
                        // with a result "x" becomes "/r/a--x". The override option is discarded.
                        String  ReportPath_tmp = await Task.Run(() => CognosServiceContext.Instance.GetTestReportPathname(report.BIModel, report.ReportPath, datamodel.Parent.SelectedSheetCUID, datamodel.Parent.Name, out ReportOverrideOption overrideOption));
                        if (! String.IsNullOrEmpty(ReportPath_tmp)) report.ReportPath = report.ReportPath + "--" + ReportPath_tmp;
                    }

                    // The CUID is looked up only when none came from the source, using the path
                    // that may now carry the "--" suffix.
                    if ((report.BIModel.BI_Type.softwareType == BISoftware.COGNOS) && !String.IsNullOrEmpty(report.ReportPath) && string.IsNullOrEmpty(report.sap_Report_CUID))
                    {
                        report.sap_Report_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(report.BIModel, report.ReportPath);
                    }
                    if (report.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // When present, the Tableau content URL replaces the inherited report
                        // path.
                        if (!String.IsNullOrEmpty(datamodel.tableau_content_url))
                        {
                            report.ReportPath = datamodel.tableau_content_url;
                        }
                        report.Workbook_id = data.Workbook_id;
                        report.Project_Id = data.Project_Id;
                        report.View_id = data.View_id;
                        report.SiteId = data.SiteId;
                        report.Tab_User_id = data.Tab_UserId;
                        report.ModelType = data.ModelType;
                    }          
                    

                    collection.Add(report);
                }
            }
            catch (Exception ex)
            {
                // The message is shown on the UI thread. The caller gets whatever reports were
                // added before the failure.
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Text = ex.Message.ToString()
                        },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                });
                return collection;
            }
            return collection;
        }

    }
}
