/*
 * Two click handlers that capture the marks behind a Tableau sheet and store them on an upgrade
 * compare case. Each handler works out a row limit, then on a background task copies template rows
 * into a commands table and passes it, with a query string naming the sheet, to
 * TableauDataService.GetSheetDataFromViz. The returned dictionary is read back on the UI
 * dispatcher, and its "Marks" value is stored on the case as UTF-8 bytes. The shared busy
 * indicator is raised at the start and always cleared in finally, and any failure is logged and
 * shown in an alert.
 */
#region Using Directives
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
#endregion Using Directives
namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Stores both the "Error" text and the captured marks on the case, and passes the case's
        /// own connection model to the service unchanged.
        /// </summary>
        private async void ReportCapture_Click(Selvivik.CommonControls.Model.Upgrade.UpgradeCompareModel reportTestCase)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Preparing for Capture ...");
                // A positive CompareRowsCount from settings wins. Otherwise the configured
                // MaxRowsCount is parsed, and text that does not parse leaves row_count at 0.
                int row_count = Settings.CompareRowsCount;
                if (row_count <= 0)
                {
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
                }
                // The inner catch handles every exception raised on the background task, so the
                // await does not throw for those. The outer catch is left with failures from the
                // busy indicator, settings and config reads before it.
                await Task.Run((System.Action)(() =>
                {
                    try
                    {
                        var reportDataServiceObject = new TableauDataService();
                        // The sheet name is the last segment of ReportPath. For "Sales/Overview"
                        // it is "Overview".
                        List<DataRow> templateRows = reportDataServiceObject.GetVizMarks_StepsTemplate(true, reportTestCase.ReportPath.Split('/').Last(), reportTestCase.Dashboard);
                        DataTable commandsDataTable = reportDataServiceObject.SeleniumCommandsSchemaStructure;
                        foreach (DataRow templateRow in templateRows)
                        {
                            // Rows.Add with an ItemArray fills columns by position, so template
                            // columns must line up with the schema table's column order.
                            commandsDataTable.Rows.Add(templateRow.ItemArray);
                        }

                        Is_BusyModel.SetBusyIndicator(true, "Updating ...");
                        // With row_count 500 and a sheet named "Sales Overview", the query part is
                        // "&sheetName=Sales+Overview&maxrows=500&capture=yes:y:n", because
                        // UrlEncode turns the space into "+".
                        object reportData = reportDataServiceObject.GetSheetDataFromViz(reportTestCase.ConnectionOneModel, "&sheetName=" + HttpUtility.UrlEncode(reportTestCase.ReportPath.Split('/').Last()) + "&maxrows=" + row_count + "&capture=yes:y:n", commandsDataTable, true, LogCallBack);
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // If the service returns something that is not this dictionary, the
                            // cast yields null and nothing is copied onto the case.
                            Dictionary<string, object> newReportData = reportData as Dictionary<string, object>;
                            if (newReportData == null)
                                return;
                            // An error reported by the service is kept on the case. Marks are
                            // still copied below if present.
                            if (newReportData.ContainsKey("Error"))
                            {
                                reportTestCase.Error = newReportData["Error"].ToString();
                            }
                            if (newReportData.ContainsKey("Marks"))
                            {
                                dynamic marksData = newReportData["Marks"];
                                if (marksData != null)
                                {
                                    // marksData is dynamic, so the GetBytes overload is picked at
                                    // runtime from the value's actual type. A string value yields
                                    // its UTF-8 bytes.
                                    reportTestCase.MarksData = Encoding.UTF8.GetBytes(marksData);
                                }
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // Errors on the background task are logged and then shown on the UI
                        // thread, since the alert window needs the dispatcher.
                        Logger4Net.WriteException(ex);
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = ex.Message,
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        });
                    }
                }));
            }
            catch (Exception ex)
            {
                // Only failures outside the background task reach this handler.
                Logger4Net.WriteException(ex);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = ex.Message,
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }
            finally
            {
                // The indicator is cleared whether the capture succeeded or failed.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        /// <summary>
        /// Like ReportCapture_Click, except that it copies no "Error" value and works against a
        /// clone of the connection model that points at the report's folder.
        /// </summary>
        private async void ModelCapture_Click(Selvivik.CommonControls.Model.Upgrade.UpgradeCompareModel upgradeModel)
        {
            try
            {
                int row_count = Settings.CompareRowsCount;
                if (row_count <= 0)
                {
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
                }
                Is_BusyModel.SetBusyIndicator(true, "Updating Marks ...");
                await Task.Run((System.Action)(() =>
                {
                    try
                    {
                        // Cloning keeps the tableau_content_url change below off the case's shared
                        // ConnectionOneModel.
                        BIModel connectionModel = upgradeModel.ConnectionOneModel.Clone() as BIModel;
                        // Everything before the last '/' becomes the content URL, so
                        // "Sales/Overview" gives "Sales". A path with no '/' makes LastIndexOf
                        // return -1 and Substring throw, which ends in the alert from the inner
                        // catch.
                        connectionModel.tableau_content_url = upgradeModel.ReportPath.Substring(0, upgradeModel.ReportPath.LastIndexOf('/'));
                        // This query string is built the same way as in ReportCapture_Click: an
                        // encoded sheet name, the row limit, and the same capture flag.
                        String viewName = "&sheetName=" + HttpUtility.UrlEncode(upgradeModel.ReportPath.Split('/').Last()) + "&maxrows=" + row_count + "&capture=yes:y:n";
                        var reportDataServiceObject = new TableauDataService();
                        List<DataRow> templateRows = reportDataServiceObject.GetVizMarks_StepsTemplate(true, upgradeModel.ReportPath.Split('/').Last(), upgradeModel.Dashboard);
                        DataTable commandsDataTable = reportDataServiceObject.SeleniumCommandsSchemaStructure;
                        foreach (DataRow templateRow in templateRows)
                        {
                            commandsDataTable.Rows.Add(templateRow.ItemArray);
                        }

                        this.Is_BusyModel.SetBusyIndicator(true, "Updating ...");
                        object reportData = reportDataServiceObject.GetSheetDataFromViz(connectionModel, viewName, commandsDataTable, true, LogCallBack);
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // As in ReportCapture_Click, a result that is not this dictionary
                            // leaves the model unchanged.
                            Dictionary<string, object> newReportData = reportData as Dictionary<string, object>;
                            if (newReportData == null)
                                return;
                            // Only marks are copied here. An "Error" entry in the result is
                            // ignored.
                            if (newReportData.ContainsKey("Marks"))
                            {
                                dynamic marksData = newReportData["Marks"];
                                if (marksData != null)
                                {
                                    upgradeModel.MarksData = Encoding.UTF8.GetBytes(marksData);
                                }
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = ex.Message,
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        });
                    }
                }));
            }
            catch (Exception ex)
            {
                // Failures outside the background task, such as reading the row limit, end up
                // here.
                Logger4Net.WriteException(ex);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = ex.Message,
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }
            finally
            {
                // The busy indicator is cleared after the awaited task ends, whatever the outcome.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
