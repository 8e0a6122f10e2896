/*
 * Loads a Power BI dataset's table and column metadata through DAX queries, and reads a report's
 * bookmark state by running its embedded page in a CefSharp browser. GetTablesandColumns checks
 * the connection, resolves the dataset name, queries tables and columns, then attaches each
 * table's columns to it and publishes the list in FilterTableList. GetBookmarkData builds a script
 * table for the report, runs it in the browser and copies the BookMarkData entry of the report's
 * Details result into BookmarkData, with a busy indicator shown while it works.
 */
namespace Selvivik.CommonControls.Model.PowerBI
{
    using Selvivik.Common;
    using Selvivik.Common.Helper;
    using Selvivik.Common.Logging;
    using Selvivik.Data;
    using Selvivik.Entities;
    using DiffPlex;
    using DiffPlex.DiffBuilder;
    using DiffPlex.DiffBuilder.Model;
    using Microsoft.PowerBI.Api;
    using Microsoft.PowerBI.Api.Models;
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Net.NetworkInformation;
    using System.Runtime.Serialization.Formatters;
    using System.Threading.Tasks;
    using System.Web;
    public partial class PBIReport : PBITestCaseBase
    {

        #region[Methods]

        /// <summary>
        /// Exceptions are caught inside the method, so callers detect failure by reading
        /// TableColumnerrorMessage rather than by catching.
        /// </summary>
        public override async Task GetTablesandColumns()
        {
            try
            {
                var connectionCheck = await Check_Connection();
                if (!connectionCheck)
                {
                    TableColumnerrorMessage = "Failed to Establish Connection.";
                }
                else
                {
                    string dataSetName = String.Empty;
                    try
                    {
                        // A failure resolving the dataset name ends the call here, before any DAX
                        // query runs, and keeps only the exception message.
                        dataSetName = await PowerBIServiceContext.Instance.GetDataSetName(this.BIModel, this.DatasetId, this.GroupId);
                    }
                    catch (Exception e)
                    {
                        TableColumnerrorMessage = e.Message;
                        return;
                    }

                    // With no workspace name set, the parent's Name is used and stored back on the
                    // property, so later calls reuse it.
                    if (string.IsNullOrEmpty(WorkspaceName))
                    {
                        this.WorkspaceName = this.Parent.Name;
                    }

                    DaxManager dax = new DaxManager(this.BIModel, dataSetName, this.WorkspaceName);
                    var tablesColumns = await dax.GetTablesand_Columns();
                    // The query result must hold tables at index 0 and columns at index 1; a
                    // result with fewer tables throws, and the outer handler records the message.
                    DataTable DSetTable = tablesColumns.Tables[0];
                    DataTable DSetTableColumn = tablesColumns.Tables[1];

                    List<DataSetTables> objectModels = DSetTable.ToCollection<DataSetTables>();
                    // When no column rows come back, FilterTableList keeps its previous contents
                    // instead of being cleared.
                    if (DSetTableColumn.Rows.Count > 0)
                    {
                        foreach (var item in objectModels)
                        {
                            try
                            {
                                // Rows are matched on TableID, so a table with ID 5 gives the
                                // filter "TableID=5". CopyToDataTable throws when no rows match,
                                // so a table without columns lands in the catch below, keeps its
                                // earlier Columns, and the loop moves on to the next table.
                                List<DataSetTableColumns> colCollection = DSetTableColumn.Select("TableID=" + item.ID).CopyToDataTable().ToCollection<DataSetTableColumns>();
                                var setTableColumns = new ObservableCollection<DataSetTableColumns>(colCollection);
                                item.Columns = new ObservableCollection<DataSetTableColumns>(setTableColumns);
                            }
                            catch (Exception Exp)
                            {
                                Logger4Net.WriteException(Exp);
                                // Each failing table overwrites the message, so after the loop
                                // only the last failure remains.
                                this.TableColumnerrorMessage = Exp.Message;
                            }
                        }
                        this.FilterTableList = new ObservableCollection<DataSetTables>(objectModels);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                this.TableColumnerrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Runs the embedded report in the browser and reads its bookmark data.
        /// </summary>
        /// <param name="browserID"></param>
        public async void GetBookmarkData(string browserID)
        {
            // The indicator is cleared only when this call turned it on; the early return after a
            // failed connection check skips it.
            bool busyShown = false;
            try
            {
                PowerBiDataService dataService = new PowerBiDataService(this.BIModel);
                BIModel browserModel = (BIModel)this.BIModel.Clone();
                browserModel.SelectedBrowser = Browser.CefSharp;
                // The embed URL is appended unencoded as the uri query parameter of the JS API
                // page URL.
                string reportUrl = PowerJSApiManager.urlBuilder.ToString() + "?uri=" + this.EmbedUrl;
                if (!await Connection_Check(dataService))
                {
                    return;
                }
                string filters = string.Empty;
                Initial_Check(out filters, false, false);
                BusyModel.SetBusyIndicator(true, "Preparing Scripts for \"" + this.Name + "\" Report to export Visual(s) Data...");
                busyShown = true;
                DataTable scripts = dataService.Load_Report_to_Capture(this.BIModel, this.Name, this.ReportId, this.EmbedUrl, filters, null, null);
                object result = null;
                // Execution uses a cloned model whose browser is forced to CefSharp.
                result = dataService.ExecuteUsing_Cefsharp_WPFBrowser(browserModel, browserID, scripts, reportUrl, null);
                Dictionary<string, object> results = new Dictionary<string, object>();
                if (result != null)
                {
                    results = result as Dictionary<string, object>;
                    // Results are keyed by the decoded report name plus "_Details". For example, a
                    // Name of "Sales%20Q1" gives the key "Sales Q1_Details".
                    string detailsKey = string.Format("{0}_{1}", HttpUtility.UrlDecode(this.Name), "Details");
                    if (results.ContainsKey(detailsKey))
                    {
                        dynamic details = results[detailsKey];
                        // BookmarkData changes only when the entry is non-null; otherwise it keeps
                        // its earlier value.
                        if (((IDictionary<string, object>)details)["BookMarkData"] != null)
                        {
                            this.BookmarkData = ((IDictionary<string, object>)details)["BookMarkData"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, because this is async void and an escaping exception
                // would not reach the caller.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (busyShown)
                {
                    BusyModel.SetBusyIndicator(false, string.Empty);
                }
            }
        }

        #endregion
    }
}
