/*
 * Handles a BI model dropped onto the page list. OnBIModelDragged awaits AddDashboardsOrReports,
 * which branches on the view model's BIModel_One.softwareType and builds one DataCompareModel per
 * report or Tableau view, giving each the next value of the shared currentPageRowNumber.
 * OnBIModelDragged then sets per-row flags on every entry of DataCompareModel_Collection from
 * TestPlan_Details and BIModel_One, saves the plan and clears the busy state. A cancellation check
 * before each row stops building early. Both methods log exceptions instead of rethrowing them, so
 * nothing escapes the async void handler.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Helpers;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Views;
using Telerik.Windows.Data;
using System.Diagnostics;
using Selvivik.DataValidation.Datacompare;
using Microsoft.Win32;
using Selvivik.Common.Behaviors;
using Microsoft.PowerBI.Api.Models;
using System.Data;
using System.Web;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Runs in a fixed order: build rows, adjust the collection's rows, save, then clear the
        /// busy state. Because it is async void, only the catch below keeps an exception from
        /// reaching the dispatcher.
        /// </summary>
        private async void OnBIModelDragged(Selvivik.Entities.BIModel model)
        {
            try
            {
                var result = await AddDashboardsOrReports(model);
                foreach (var item in DataCompareModel_Collection)
                {
                    // Uses the row's own BI_One type name and only sets the flag to true. For
                    // example, a "Tableau Online" row in a plan with subscriptions off becomes
                    // external, while with subscriptions on its earlier value is kept, not reset
                    // to false.
                    if (item.BI_One.BI_Type.name == "Tableau Online" && !TestPlan_Details.Is_SubscriptionEnabled)
                    {
                        item.Is_External = true;
                    }

                    item.Is_SubscriptionEnabled = TestPlan_Details.Is_SubscriptionEnabled;

                    // These flags come from the view model's BIModel_One rather than the row's
                    // connection, so every row gets the same value: all true for Tableau, all
                    // false for anything else.
                    item.Iswebservice_url_one = BIModel_One.softwareType == BISoftware.TABLEAU;
                    item.Istestcasename_readonly = BIModel_One.softwareType == BISoftware.TABLEAU;
                    // Only OBIEE, Business Objects and Cognos rows get a new SourceChangeURL here;
                    // Tableau rows keep the query URL built in AddDashboardsOrReports.
                    if (item.BI_One.softwareType == BISoftware.OBIEE ||
                            item.BI_One.softwareType == BISoftware.BUSINESS_OBJECTS ||
                            item.BI_One.softwareType == BISoftware.COGNOS)
                    {
                        switch (item.BI_One.softwareType)
                        {
                            case BISoftware.OBIEE:
                            {
                                // A Selenium connection with custom credentials navigates through
                                // the additional URL; every other OBIEE connection uses the main
                                // Url.
                                if (item.BI_One.IsSeleniumConnection && item.BI_One.UseCustomCredentials)
                                {
                                    item.SourceChangeURL = item.BI_One.Additional_url;
                                }
                                else
                                {
                                    item.SourceChangeURL = item.BI_One.Url;
                                }

                                break;
                            }

                            case BISoftware.BUSINESS_OBJECTS:
                            {
                                // Same choice as for OBIEE: Additional_url only when both the
                                // Selenium and custom-credential flags are set.
                                if (item.BI_One.IsSeleniumConnection && item.BI_One.UseCustomCredentials)
                                {
                                    item.SourceChangeURL = item.BI_One.Additional_url;
                                }
                                else
                                {
                                    item.SourceChangeURL = item.BI_One.Url;
                                }

                                break;
                            }

                            case BISoftware.COGNOS:
                            {
                                // Cognos has no alternate address, so the main Url is used without
                                // any condition.
                                item.SourceChangeURL = item.BI_One.Url;
                                break;
                            }
                        }
                    }

                    item.IsShowSortable = BIModel_One.softwareType == BISoftware.TABLEAU;
                }

                //------------------------
                //Save to Database
                //------------------------
                await SaveTestPlanData();
                // Runs only after the awaited SaveTestPlanData has completed.
                SaveAction();

                // Reached only on the success path. After an exception Is_BusyModel is not cleared
                // by this method; only the cursor event in finally still fires.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Raised on every path, so the busy cursor is released even when building or
                // saving throws.
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
                // Logged even when an exception was caught above.
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Test Cases added for selected dashboards/reports");
            }
        }

        /// <summary>
        /// Returns null on every path, whether building finishes, is cancelled or throws (the
        /// exception is logged). Rows are numbered from the shared currentPageRowNumber, so
        /// numbering continues from earlier drops.
        /// </summary>
        private async Task<DataCompareModelCollection> AddDashboardsOrReports(Selvivik.Entities.BIModel model)
        {
            try
            {
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Adding Test Cases..");

                // Connection choices are read once from the plan up front. Only the DB connection
                // ids feed rows, and only in the Tableau branch.
                var selectedDBConnId_One = TestPlan_Details.DBCONN_ID_ONE;
                var selectedDBConnId_Two = TestPlan_Details.DBCONN_ID_TWO;
                var selectedBIConnId_One = TestPlan_Details.BICONN_ID_ONE;
                var selectedBIConnId_Two = TestPlan_Details.BICONN_ID_TWO;
                // Decides below which DataCompareModel constructor is used for Tableau rows.
                var Executable_path = GlobalSharedData.Instance.AppSettings.Executable_Folder;
                List<string> Results = new List<string>();
                Results = null;

                // Each branch tests the same softwareType, so at most one of the four runs for a
                // given connection.
                if (BIModel_One != null && BIModel_One.softwareType == BISoftware.OBIEE)
                {
                    foreach (var res in Results)
                    {
                        // Each entry is split on "|" with empty fields dropped, so an empty field
                        // shifts the later fields to lower positions. For "P|N|C|X|T", index 0 is
                        // path P, 1 is name N, 2 is CUID C, 3 is parameters X and 4 is report type
                        // T. Fewer than five fields throws, and the outer catch logs it.
                        string[] details = res.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                        // Checked before each row, so a cancelled run returns null, and the
                        // counter keeps the numbers already given out.
                        if (VerifyCancellationToken())
                        {
                            return null;
                        }

                        var DataCompare_Model = new DataCompareModel();
                        // Pre-increment: with the counter at 5, this row gets Ordinal 6 and the
                        // counter is left at 6.
                        DataCompare_Model.Ordinal = ++currentPageRowNumber;

                        DataCompare_Model.Source_Path = details[0];
                        DataCompare_Model.Source_Name = details[1];
                        DataCompare_Model.Source_Parameters = details[3];
                        DataCompare_Model.Source_CUID = details[2];
                        // Both connection names come from BIModel_One, so source and target name
                        // the same connection.
                        DataCompare_Model.BIConnectionName1 = BIModel_One.Name;
                        DataCompare_Model.BIConnectionName2 = BIModel_One.Name;
                        DataCompare_Model.Source_Report_Type = details[4];
                        DataCompare_Model.BICONN_ID_ONE = BIModel_One;
                        // Arguments go in the order path, name, parameters, report type, CUID,
                        // which differs from the split order where CUID is index 2.
                        DataCompare_Model.Navigation_Url_One = GetReportNavigateURL(BIModel_One, details[0], details[1], details[3], details[4], details[2]);
                        DataCompare_Model.Type = BISoftware.OBIEE;
                        DataCompare_Model.SubType = ReportSubTypeEnum.Comparison;
                        DataCompare_Model.TestcaseGroup_Id = TestPlan_Details.TestcaseGroup;
                        DataCompare_Model.IsSelected = true;

                        //---------------------------
                        // No Case
                        //---------------------------
                        DataCompare_Model.DBCONN_ID_ONE = null;
                        DataCompare_Model.Source_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                        DataCompare_Model.Source_Model = Selvivik.CommonControls.Model.DataCompare.DataCompareModel.DatasourceEnum.Page;
                        DataCompare_Model.Source_Model_Type = "Percentage";
                        DataCompare_Model.Source_Case_SelectedItem = "Nocase";
                        DataCompare_Model.Source_DB_Model_UI = "Percentage";
                        DataCompare_Model.Source_Model_Type_SelectedItem = "Table rows";
                        DataCompare_Model.DBCONN_ID_TWO = null;
                        DataCompare_Model.Target_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                        DataCompare_Model.Target_Model = Selvivik.CommonControls.Model.DataCompare.DataCompareModel.DatasourceEnum.Page;
                        DataCompare_Model.Target_Model_Type = "Percentage";
                        DataCompare_Model.Target_Case_SelectedItem = "Nocase";
                        DataCompare_Model.Target_DB_Model_UI = "Percentage";
                        DataCompare_Model.Target_Model_Type_SelectedItem = "Table rows";
                        DataCompare_Model.RowComparisonMethod = UIRowComparisonMethodEnum.RowByRowDiffAlgorithm;

                        DataCompare_Model.Source_Value_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                        DataCompare_Model.Source_Value_Case_SelectedItem = "Nocase";

                        DataCompare_Model.Target_Value_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                        DataCompare_Model.Target_Value_Case_SelectedItem = "Nocase";

                        DataCompare_Model.DashboardsOrReports = DataCompareModel.Data_Source.Main_Source_Target;
                    }
                }

                // Same row layout as the OBIEE branch; only Type differs.
                if (BIModel_One != null && BIModel_One.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    foreach (var res in Results)
                    {
                        string[] details = res.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                        if (VerifyCancellationToken())
                        {
                            return null;
                        }

                        var DataCompare_Model = new DataCompareModel();
                        DataCompare_Model.Ordinal = ++currentPageRowNumber;

                        DataCompare_Model.Source_Path = details[0];
                        DataCompare_Model.Source_Name = details[1];
                        DataCompare_Model.Source_Parameters = details[3];
                        DataCompare_Model.Source_CUID = details[2];
                        DataCompare_Model.BIConnectionName1 = BIModel_One.Name;
                        DataCompare_Model.BIConnectionName2 = BIModel_One.Name;
                        DataCompare_Model.Source_Report_Type = details[4];
                        DataCompare_Model.BICONN_ID_ONE = BIModel_One;
                        DataCompare_Model.Navigation_Url_One = GetReportNavigateURL(BIModel_One, details[0], details[1], details[3], details[4], details[2]);
                        DataCompare_Model.Type = BISoftware.BUSINESS_OBJECTS;
                        DataCompare_Model.SubType = ReportSubTypeEnum.Comparison;
                        DataCompare_Model.TestcaseGroup_Id = TestPlan_Details.TestcaseGroup;
                        DataCompare_Model.IsSelected = true;

                        //---------------------------
                        // No Case
                        //---------------------------
                        DataCompare_Model.DBCONN_ID_ONE = null;
                        DataCompare_Model.Source_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                        DataCompare_Model.Source_Model = Selvivik.CommonControls.Model.DataCompare.DataCompareModel.DatasourceEnum.Page;
                        DataCompare_Model.Source_Model_Type = "Percentage";
                        DataCompare_Model.Source_Case_SelectedItem = "Nocase";
                        DataCompare_Model.Source_DB_Model_UI = "Percentage";
                        DataCompare_Model.Source_Model_Type_SelectedItem = "Table rows";
                        DataCompare_Model.DBCONN_ID_TWO = null;
                        DataCompare_Model.Target_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                        DataCompare_Model.Target_Model = Selvivik.CommonControls.Model.DataCompare.DataCompareModel.DatasourceEnum.Page;
                        DataCompare_Model.Target_Model_Type = "Percentage";
                        DataCompare_Model.Target_Case_SelectedItem = "Nocase";
                        DataCompare_Model.Target_DB_Model_UI = "Percentage";
                        DataCompare_Model.Target_Model_Type_SelectedItem = "Table rows";
                        DataCompare_Model.RowComparisonMethod = UIRowComparisonMethodEnum.RowByRowDiffAlgorithm;

                        DataCompare_Model.Source_Value_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                        DataCompare_Model.Source_Value_Case_SelectedItem = "Nocase";

                        DataCompare_Model.Target_Value_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                        DataCompare_Model.Target_Value_Case_SelectedItem = "Nocase";

                        DataCompare_Model.DashboardsOrReports = DataCompareModel.Data_Source.Main_Source_Target; ;
                    }
                }

                // Same row layout again, with Type set to Cognos.
                if (BIModel_One != null && BIModel_One.softwareType == BISoftware.COGNOS)
                {
                    foreach (var res in Results)
                    {
                        string[] details = res.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                        if (VerifyCancellationToken())
                        {
                            return null;
                        }

                        var DataCompare_Model = new DataCompareModel();
                        DataCompare_Model.Ordinal = ++currentPageRowNumber;

                        DataCompare_Model.Source_Path = details[0];
                        DataCompare_Model.Source_Name = details[1];
                        DataCompare_Model.Source_Parameters = details[3];
                        DataCompare_Model.Source_CUID = details[2];
                        DataCompare_Model.BIConnectionName1 = BIModel_One.Name;
                        DataCompare_Model.BIConnectionName2 = BIModel_One.Name;
                        DataCompare_Model.Source_Report_Type = details[4];
                        DataCompare_Model.BICONN_ID_ONE = BIModel_One;
                        DataCompare_Model.Navigation_Url_One = GetReportNavigateURL(BIModel_One, details[0], details[1], details[3], details[4], details[2]);
                        DataCompare_Model.Type = BISoftware.COGNOS;
                        DataCompare_Model.SubType = ReportSubTypeEnum.Comparison;
                        DataCompare_Model.TestcaseGroup_Id = TestPlan_Details.TestcaseGroup;
                        DataCompare_Model.IsSelected = true;

                        //---------------------------
                        // No Case
                        //---------------------------
                        DataCompare_Model.DBCONN_ID_ONE = null;
                        DataCompare_Model.Source_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                        DataCompare_Model.Source_Model = Selvivik.CommonControls.Model.DataCompare.DataCompareModel.DatasourceEnum.Page;
                        DataCompare_Model.Source_Model_Type = "Percentage";
                        DataCompare_Model.Source_Case_SelectedItem = "Nocase";
                        DataCompare_Model.Source_DB_Model_UI = "Percentage";
                        DataCompare_Model.Source_Model_Type_SelectedItem = "Table rows";
                        DataCompare_Model.DBCONN_ID_TWO = null;
                        DataCompare_Model.Target_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                        DataCompare_Model.Target_Model = Selvivik.CommonControls.Model.DataCompare.DataCompareModel.DatasourceEnum.Page;
                        DataCompare_Model.Target_Model_Type = "Percentage";
                        DataCompare_Model.Target_Case_SelectedItem = "Nocase";
                        DataCompare_Model.Target_DB_Model_UI = "Percentage";
                        DataCompare_Model.Target_Model_Type_SelectedItem = "Table rows";
                        DataCompare_Model.RowComparisonMethod = UIRowComparisonMethodEnum.RowByRowDiffAlgorithm;

                        DataCompare_Model.Source_Value_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                        DataCompare_Model.Source_Value_Case_SelectedItem = "Nocase";

                        DataCompare_Model.Target_Value_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                        DataCompare_Model.Target_Value_Case_SelectedItem = "Nocase";

                        DataCompare_Model.DashboardsOrReports = DataCompareModel.Data_Source.Main_Source_Target; ;
                    }
                }

                if (BIModel_One != null && BIModel_One.softwareType == BISoftware.TABLEAU)
                {
                    // The target connection falls back to the first BI connection when the plan
                    // has no second one, so source and target then point at the same server.
                    BIModel BIModel_Two = null;
                    if (TestPlan_Details.BICONN_ID_TWO != null)
                    {
                        BIModel_Two = TestPlan_Details.BICONN_ID_TWO;
                    }
                    else
                    {
                        BIModel_Two = TestPlan_Details.BICONN_ID_ONE;
                    }

                    // Rows come from the views GetTableauviews returns for BIModel_One, one row
                    // per view.
                    var Views = GetTableauviews(BIModel_One);
                    if (Views != null)
                    {
                        foreach (var view in Views)
                        {
                            if (VerifyCancellationToken())
                            {
                                return null;
                            }

                            DataCompareModel DataCompare_Model = null;
                            // The executable-folder constructor is used when the setting has a
                            // value; otherwise the default one is used.
                            if (Executable_path != null)
                            {
                                DataCompare_Model = new DataCompareModel(Executable_path);
                            }
                            else
                            {
                                DataCompare_Model = new DataCompareModel();
                            }

                            DataCompare_Model.Ordinal = ++currentPageRowNumber;
                            // Tableau rows are fixed as web-service rows with read-only names,
                            // internal and sortable. Their hide/disable flag follows the plan's
                            // subscription setting.
                            DataCompare_Model.Iswebservice_url_one = true;
                            DataCompare_Model.Istestcasename_readonly = true;
                            DataCompare_Model.Is_External = false;

                            DataCompare_Model.Is_hide_disable = TestPlan_Details.Is_SubscriptionEnabled;
                            DataCompare_Model.Is_SubscriptionEnabled = TestPlan_Details.Is_SubscriptionEnabled;
                            DataCompare_Model.IsShowSortable = true;

                            // The proxy credentials are used only for a proxy connection that does
                            // not trust all SSL. NetworkCredential takes its third argument as the
                            // domain, so ProxyServer is stored there.
                            if (BIModel_One.Trust_AllSSL || !BIModel_One.IsProxyConnection)
                            {
                                DataCompare_Model.ProxyConnection = new NetworkCredential(BIModel_One.UserName, BIModel_One.Password);
                            }
                            else
                            {
                                DataCompare_Model.ProxyConnection = new NetworkCredential(BIModel_One.ProxyUserName, BIModel_One.ProxyPassword, BIModel_One.ProxyServer);
                            }

                            DataCompare_Model.BICONN_ID_ONE = BIModel_One;
                            DataCompare_Model.DBCONN_ID_ONE = selectedDBConnId_One;
                            // Source fields all come from the one view: viewUrl serves as both
                            // path and SAP_REPORT_CUID, viewId as both CUID and View_id, and
                            // worksheetName as both type and Tab_Ws_Name. Project and site come
                            // from the dragged model rather than BIModel_One.
                            DataCompare_Model.Source_Path = view.viewUrl;

                            DataCompare_Model.Source_Name = view.viewName;
                            DataCompare_Model.Source_Model = Selvivik.CommonControls.Model.DataCompare.DataCompareModel.DatasourceEnum.Page;
                            DataCompare_Model.Source_CUID = view.viewId;
                            DataCompare_Model.Source_Type = view.worksheetName;
                            DataCompare_Model.Source_SAP_REPORT_CUID = view.viewUrl;
                            DataCompare_Model.Source_Tab_Ws_Name = view.worksheetName;
                            DataCompare_Model.Source_Project_Id = model.Tableau_Project_Id;
                            DataCompare_Model.Source_Workbook_id = view.workbookId;
                            DataCompare_Model.Source_Tab_User_id = view.name;
                            DataCompare_Model.Source_View_id = view.viewId;
                            DataCompare_Model.Source_SiteId = model.SiteID;

                            // A null teams description leaves the row's existing value in place.
                            if (view.teamsDesc != null)
                            {
                                DataCompare_Model.Source_Teams_Description = view.teamsDesc;
                            }

                            DataCompare_Model.MetaData_source = view;
                            // Names are joined as they are, without encoding. With Url "U",
                            // workbook "Sales" and view "Overview" the result is
                            // "U?workbookname=Sales&viewname=Overview".
                            DataCompare_Model.SourceChangeURL = model.Url + "?" + "workbookname=" + view.workbookname + "&viewname=" + view.viewName;
                            // Uses the overload that reads the filled-in row and the dragged model
                            // instead of split fields.
                            DataCompare_Model.Navigation_Url_One = GetReportNavigateURL(BIModel_One, DataCompare_Model, model, view.viewName);

                            //-----------------------------------------------
                            // DataCompare Model 2
                            //-----------------------------------------------
                            DataCompare_Model.BIConnectionName1 = BIModel_One.Name;
                            DataCompare_Model.BIConnectionName2 = BIModel_Two.Name;
                            DataCompare_Model.TestplanName = TestPlan_Details.Name;

                            // The choice follows BIModel_Two's own SSL and proxy flags, separately
                            // from the source side. The value is Base64 of ASCII "user:password",
                            // in the Basic authorization form: "u:p" becomes "dTpw". ASCII
                            // encoding turns non-ASCII characters into '?'. The proxy branch
                            // leaves out ProxyServer.
                            if (BIModel_Two.Trust_AllSSL || !BIModel_Two.IsProxyConnection)
                            {
                                DataCompare_Model.TargetChangeCredentials = Convert.ToBase64String(
                                                                                                        System.Text.ASCIIEncoding.ASCII.GetBytes(
                                                                                                                string.Format("{0}:{1}", BIModel_Two.UserName, BIModel_Two.Password)));
                            }
                            else
                            {
                                DataCompare_Model.TargetChangeCredentials = Convert.ToBase64String(
                                                                                                        System.Text.ASCIIEncoding.ASCII.GetBytes(
                                                                                                                string.Format("{0}:{1}", BIModel_Two.ProxyUserName, BIModel_Two.ProxyPassword)));
                            }

                            DataCompare_Model.BICONN_ID_TWO = BIModel_Two;
                            DataCompare_Model.DBCONN_ID_TWO = selectedDBConnId_Two;
                            // Target fields mirror the source ones from the same view, so the two
                            // sides differ only in connection and DB connection.
                            DataCompare_Model.Target_Path = view.viewUrl;

                            DataCompare_Model.Target_Name = view.viewName;
                            DataCompare_Model.Target_Model = Selvivik.CommonControls.Model.DataCompare.DataCompareModel.DatasourceEnum.Page;
                            DataCompare_Model.Target_CUID = view.viewId;
                            DataCompare_Model.Target_Type = view.worksheetName;

                            DataCompare_Model.Target_SAP_REPORT_CUID = view.viewUrl;
                            DataCompare_Model.Target_Tab_Ws_Name = view.worksheetName;
                            DataCompare_Model.Target_Project_Id = model.Tableau_Project_Id;
                            DataCompare_Model.Target_Workbook_id = view.workbookId;
                            DataCompare_Model.Target_Tab_User_id = view.name;
                            DataCompare_Model.Target_View_id = view.viewId;
                            DataCompare_Model.Target_SiteId = model.SiteID;

                            DataCompare_Model.MetaData_Target = view;

                            // Tableau rows always get the fixed report type "Comparison" instead
                            // of a parsed one.
                            DataCompare_Model.Source_Report_Type = "Comparison";
                            DataCompare_Model.Type = BISoftware.TABLEAU;
                            DataCompare_Model.SubType = ReportSubTypeEnum.Comparison;

                            DataCompare_Model.Source_Model_Type = "Percentage";
                            DataCompare_Model.Source_Model_Type_SelectedItem = "Table rows";
                            DataCompare_Model.Target_Model_Type = "Percentage";
                            DataCompare_Model.Target_Model_Type_SelectedItem = "Table rows";

                            DataCompare_Model.Source_Value_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                            DataCompare_Model.Source_Value_Case_SelectedItem = "Nocase";

                            DataCompare_Model.Target_Value_Case_Sensitive = BICase_SensitiveEnum.Nocase;
                            DataCompare_Model.Target_Value_Case_SelectedItem = "Nocase";

                            DataCompare_Model.DashboardsOrReports = DataCompareModel.Data_Source.Main_Source_Target; ;
                            DataCompare_Model.TestcaseGroup_Id = TestPlan_Details.TestcaseGroup;
                            DataCompare_Model.IsSelected = true;
                        }
                    }
                    else
                    {
                        // With no views, no rows are built; the busy indicator is cleared and a
                        // message is logged at debug level.
                        Is_BusyModel.SetBusyIndicator(false);
                        Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                    }
                }

                // Switches to the page list; the setter also clears Is_Mapping. Skipped when the
                // run is cancelled or throws.
                this.Is_PageControl = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // no need to raise PropertyChanged event since DataCompareModel_Collection gets modified instead of its object changed
            }

            return null;
        }
    }
}
