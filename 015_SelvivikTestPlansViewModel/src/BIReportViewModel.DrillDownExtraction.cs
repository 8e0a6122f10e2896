/*
 * Builds the list of report models for one dashboard page, including each report's drill-down
 * targets. The page BI model is cloned and emptied, given an escaped path, and filled with child
 * reports on a background thread. Each child becomes a ReportModel, followed by the drill-down
 * models from GetDrillDownReports, minus any whose trimmed path is already listed. On any
 * exception, the error is logged and shown in an alert, and whatever was collected so far is
 * returned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;


namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        public async Task<ReportModelCollection> ExtractDrillDownReports(ReportModel reportModel)
        {
            ReportModelCollection ReportPath_Collection = new ReportModelCollection();
            try
            {
                // Cloning keeps the caller's BIModel and its children untouched while the service
                // refills this copy.
                BIModel tempModel = (BIModel)reportModel.BIModel.Clone();
                tempModel.Children.Clear();
                tempModel.Name = reportModel.Page;
                string paths = string.Empty;

                string pageString = reportModel.Page;
                // Backslashes are doubled before slashes are escaped, so the backslashes added for
                // slashes are not doubled again: "a\b/c" becomes "a\\b\/c".
                if (pageString.Contains(@"\")) //Scorecard - Doesn't support backslash in folder or File Name
                {
                    pageString = pageString.Replace(@"\", @"\\");
                }
                if (pageString.Contains(@"/"))
                {
                    pageString = pageString.Replace(@"/", @"\/");
                }

                // The escaped page stays local, so the caller's model keeps its original Page.

                if (reportModel.Dashboard.EndsWith("/"))
                    paths = reportModel.Dashboard + pageString;
                else
                    paths = reportModel.Dashboard + "/" + pageString;

                // For example, Dashboard "/Sales" or "/Sales/" with Page "Q1/Q2" both give
                // "/Sales/Q1\/Q2", with no doubled separator.
                tempModel.Paths = paths;

                // Children was cleared above, so this check always passes and the service call
                // always runs.
                if (tempModel.Children.Count <= 0)
                {
                    await Task.Run(() => BIServiceContext.Instance.ExtractDashboardReportList(tempModel));
                }

                if (tempModel.HasChildren)
                {
                    foreach (BIModel model in tempModel.Children)
                    {
                        ReportModel newModel = new ReportModel()
                        {
                            TestPlan = this.TestPlan,
                            ReportPath = model.Paths,
                            ModelType = model.ModelType,
                            Name = model.Name,
                            Dashboard = paths,

                            Page = pageString,

                            UserCollection = TreeModelData.Instance.GetUserCollection(reportModel.BIModel.Mapping),
                            Parameters = reportModel.Parameters,
                        };

                        // Picks the user entry matching the clone's ActualUserName; with no match
                        // this is null, and null is what gets passed on for drill-down.
                        newModel.BIModel = newModel.UserCollection.Where(u => u.ActualUserName == tempModel.ActualUserName).FirstOrDefault();
                        newModel.SelectedFormat = Settings.DefaultFormat;

                        ReportPath_Collection.Add(newModel);

                        int drilldown = 0;

                        ReportModelCollection childCollection = await Task.Run(() => this.GetDrillDownReports(newModel.BIModel, newModel, drilldown));


                        ReportModelCollection DrillDown_Collection = new ReportModelCollection();

                        foreach (ReportModel mdoel in childCollection)
                        {
                            // Drops a drill-down model whose trimmed path matches one already
                            // collected, including the current child, so surrounding whitespace
                            // does not create duplicates.
                            if (ReportPath_Collection.Where(r => r.ReportPath.Trim() == mdoel.ReportPath.Trim()).FirstOrDefault() == null)
                            {
                                DrillDown_Collection.Add(mdoel);
                            }
                        }

                        ReportPath_Collection.Add(DrillDown_Collection);
                    }

                }


            }
            catch (Exception ex)
            {

                // The alert builds WPF elements, so logging and the dialog run through the
                // application dispatcher.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                    DialogParameters dialogParameters = new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = ex.Message.ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    };
                    RadWindow.Alert(dialogParameters);
                });

            }

            // After an exception this may be partial or empty rather than null.
            return ReportPath_Collection;

        }
    }
}
