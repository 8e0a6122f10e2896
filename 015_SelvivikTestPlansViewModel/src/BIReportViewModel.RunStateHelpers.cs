/*
 * Provides the BI report view model's run helpers: filters that pick user-ID and item-CUID entries
 * from key/value lists, tests that sort reports by final status, and a reset that returns a report
 * to a waiting state before a run. Other helpers show coded alerts on the main window and log
 * them, clear selection flags on selectors, and load reports for the current test plan. The status
 * tests treat the None that the reset writes as pending.
 */
using Selvivik.Entities;
using System;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Lib;
using Selvivik.Common;
using Selvivik.CommonControls.Model.Report;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using Telerik.Windows.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Key is bound at runtime and must be a string, so any casing matches, e.g. "tab_user_id";
        /// a non-string key makes ToUpper throw at runtime.
        /// </summary>
        private static bool IsUserIdKey(KeyVal k)
        {
            return ((dynamic)k.Key).ToUpper() == "TAB_USER_ID";
        }

        private static object GetUserIdValue(KeyVal k)
        {
            return k.Value;
        }





        /// <summary>
        /// Unlike the user-ID check, this is case-sensitive for a string key, so "sap_item_cuid"
        /// does not match.
        /// </summary>
        private static bool IsItemCuidKey(KeyVal k)
        {
            return (dynamic)k.Key == "SAP_ITEM_CUID";
        }

        private static object GetItemCuidValue(KeyVal k)
        {
            return k.Value;
        }







        /// <summary>
        /// True when the given model has the same actual user name as this view model's current BI
        /// model.
        /// </summary>
        private bool HasSameUserName(BIModel model)
        {
            return model.ActualUserName == BIModel.ActualUserName;
        }


        /// <summary>
        /// Shows the error text, logs it, then turns the busy indicator off so the view stops
        /// showing work in progress.
        /// </summary>
        private void ShowErrorAndClearBusy()
        {
            string message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString();
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock { MaxWidth = 350d, TextWrapping = TextWrapping.Wrap, Text = message },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Error, message);
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Marks the report dirty, attaches the current settings and clears every status so the
        /// next run starts from "Waiting ..."; results for enabled checks are reset too, with
        /// dashboards given an empty string instead.
        /// </summary>
        private void ResetReportForRun(ReportModel report)
        {
            report.IsDirty = true;
            report.Settings = Settings;
            report.Access = EStatus.None;
            report.BenchmarkResult = "Waiting ...";
            report.REPORTXML_BENCHMARK_STATUS = EStatus.None;
            report.LOGQUERY_BENCHMARK_STATUS = EStatus.None;
            report.IsDone = false;
            if (report.Settings.Is_Report_xml)
            {
                report.ReportXML_benchmarkResult = report.ModelType != BIModelType.Dashboard ? "Waiting ..." : string.Empty;
            }
            if (report.Settings.Is_Logical_Query)
            {
                // The logical-query result is reset only when the BI software is OBIEE.
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE || BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    report.LogQuery_benchmarkResult = report.ModelType != BIModelType.Dashboard ? "Waiting ..." : string.Empty;
                }
            }
            report.final_status = EStatus.None;
        }

        /// <summary>
        /// None means not yet finished, so a freshly reset report counts as neither failed nor
        /// passed, but as passed-or-pending.
        /// </summary>
        private static bool IsFailedReport(ReportModel r)
        {
            return r.final_status != EStatus.Pass && r.final_status != EStatus.None;
        }

        private static bool IsPassedReport(ReportModel r)
        {
            return r.final_status == EStatus.Pass;
        }

        private static bool IsPassedOrPendingReport(ReportModel r)
        {
            return r.final_status == EStatus.Pass || r.final_status == EStatus.None;
        }

        private static void OnBrowserPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            // Lets the preview window close.
            e.Cancel = false;
            Logger4Net.Write(LogLevel.Info, "preview closing browser.");
        }

        private static void ShowBrowserErrorAlert()
        {
            string message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString();
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock { MaxWidth = 350d, TextWrapping = TextWrapping.Wrap, Text = message },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Error, message);
        }


        /// <summary>
        /// Sets the flag directly, so a null selector throws; IsNotNullColumnView can filter nulls
        /// first.
        /// </summary>
        private static void DeselectColumnView(ColumnViewSelector column)
        {
            column.Is_Selected = false;
        }

        private static void DeselectColumnViewItem(ColumnViewSelector column)
        {
            column.Is_Selected = false;
        }

        private static void DeselectColumnViewEntry(ColumnViewSelector column)
        {
            column.Is_Selected = false;
        }

        private static bool IsNotNullColumnView(ColumnViewSelector column)
        {
            return column != null;
        }

        private static void DeselectViewItem(ViewSelector view)
        {
            view.Is_Selected = false;
        }

        private static void DeselectColumnViewRow(ColumnViewSelector column)
        {
            column.Is_Selected = false;
        }

        /// <summary>
        /// Case-sensitive exact match against the default format; a null format throws.
        /// </summary>
        private bool IsDefaultReportFormat(string format)
        {
            return format.Equals(Settings.DefaultFormat);
        }

        private static void ShowSelectionAlert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350d,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        private ReportModelCollection LoadReportCollection()
        {
            // Loads reports for the current TestPlan and BIModel.
            return DBHelper.LoadReports(TestPlan, BIModel);
        }
    }
}
