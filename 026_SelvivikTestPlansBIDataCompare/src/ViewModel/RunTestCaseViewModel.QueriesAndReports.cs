/*
 * Runs target-database, SQLite and BI report queries for data-compare test cases and turns their
 * results into row-capped DataTables, XML strings or row lists, and also writes PDF bytes to disk
 * and opens a differences window. Row caps come from the test case settings or from the
 * "MaxRowsCount" configuration value. Almost every method catches and logs its own exceptions, so
 * on failure callers get an empty table, DataSet, string or list rather than an exception.
 * RunReport hands ViewResultData a three-item list whose order both sides depend on. The two Retry
 * methods look a report up by name among Power BI children and store its id back into the
 * DataCompareModel before persisting it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Data;
using System.Data.Common;
using Selvivik.Entities;
using Selvivik.Common.Configuration;
using Selvivik.Data;
using System.ComponentModel.Composition;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Common.Data;
using Selvivik.CommonControls;
using System.Windows.Shell;
using Selvivik.CommonControls.Views;
using System.Threading.Tasks;
using Selvivik.Controls.Browser;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using Selvivik.Lib;
using Selvivik.CommonControls.Model.DataCompare;
using System.Windows.Controls;
using Microsoft.PowerBI.Api.Models;
using System.Linq.Expressions;  
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunTestCaseViewModel : Selvivik.Lib.SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Runs the test case's Target_Query on its second connection and returns at most the
        /// requested number of rows. The cap is Settings.ReportRowsCount, or MaxRowsCount from
        /// configuration when that setting is zero or negative. If the configured value does not
        /// parse, TryParse leaves the cap at 0, and the copy loop then still imports the first row
        /// before breaking. Failures are logged and yield an empty table with no columns.
        /// </summary>
        private System.Data.DataTable RunQuery(DataCompareModel dataCompareModel, string p)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
            int request_rows_count = dataCompareModel.Settings.ReportRowsCount;
            if (request_rows_count <= 0)
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out request_rows_count);
            }
            DataTable resultTable = new DataTable();
            DataTable results = new DataTable();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DataSet ds = new DataSet();
                // Trim makes a whitespace-only query count as empty, so nothing runs and the
                // result is an empty table. A null query throws here and is caught by the outer
                // handler.
                if (!string.IsNullOrEmpty(dataCompareModel.Target_Query.Trim()))
                {
                    // Snowflake queries get up to three attempts. Parse_Query rewrites the query
                    // with a "limit" clause, then a "top" clause, then with no row clause at all.
                    // Each attempt runs only if the previous one threw.
                    if (dataCompareModel.DBCONN_ID_TWO.DBType_Connection == SupportedDBType_Connection.SnowFlake)
                    {
                        try
                        {
                            {
                                string str_q1 = dbhleper_new.Parse_Query(dataCompareModel.DBCONN_ID_TWO.DBType_Connection, dataCompareModel.Target_Query, request_rows_count, "limit");
                                ds = Data.DBHelper.ExecuteTargetQuery(dataCompareModel.DBCONN_ID_TWO, str_q1, dataCompareModel.Target_Name);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                            Logger4Net.Write(LogLevel.Info, "Unable to apply Limit");
                            try
                            {
                                string str_q1 = dbhleper_new.Parse_Query(dataCompareModel.DBCONN_ID_TWO.DBType_Connection, dataCompareModel.Target_Query, request_rows_count, "top");
                                ds = Data.DBHelper.ExecuteTargetQuery(dataCompareModel.DBCONN_ID_TWO, str_q1, dataCompareModel.Target_Name);
                            }
                            catch (Exception ie)
                            {
                                Logger4Net.WriteException(ie);
                                Logger4Net.Write(LogLevel.Info, "Unable to apply TOP");
                                {
                                    // Last fallback. If this attempt also fails, the error is
                                    // swallowed and ds keeps the empty DataSet it started with.
                                    string str_q1 = dbhleper_new.Parse_Query(dataCompareModel.DBCONN_ID_TWO.DBType_Connection, dataCompareModel.Target_Query, request_rows_count, "none");
                                    try
                                    {
                                        ds = Data.DBHelper.ExecuteTargetQuery(dataCompareModel.DBCONN_ID_TWO, str_q1, dataCompareModel.Target_Name);
                                    }
                                    catch
                                    {

                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        // Every other database type gets a single attempt with the "limit" form.
                        // An exception is swallowed and leaves ds empty.
                        string str_teradata = dbhleper_new.Parse_Query(dataCompareModel.DBCONN_ID_TWO.DBType_Connection, dataCompareModel.Target_Query, request_rows_count, "limit");
                        try
                        {
                            ds = Data.DBHelper.ExecuteTargetQuery(dataCompareModel.DBCONN_ID_TWO, str_teradata, dataCompareModel.Target_Name);
                        }
                        catch
                        {

                        }
                    }
                }
                // Column names are trimmed before copying, so later lookups by name are not thrown
                // off by padding the database returns.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0] != null)
                {
                    foreach (DataColumn dc in ds.Tables[0].Columns)
                    {
                        dc.ColumnName = dc.ColumnName.Trim();
                    }
                }

                if (ds != null && ds.Tables.Count > 0)
                {
                    resultTable = ds.Tables[0].Copy();
                }
                // Clone copies only the schema. The loop then imports rows until the cap is
                // reached, so 250 fetched rows with a cap of 100 give 100 rows.
                results = resultTable.Clone();
                int index = 0;
                foreach (DataRow row in resultTable.Rows)
                {
                    results.ImportRow(row);
                    index++;
                    if (index >= request_rows_count)
                        break;
                }

            }
            catch (OperationCanceledException ex)
            {
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            if (results != null)
            {
                foreach (DataColumn dc in results.Columns)
                {
                    dc.ColumnName = dc.ColumnName.Trim();
                }
            }
            // The result is either the capped copy or an empty table when no query ran or every
            // attempt failed.
            return results;
        }

        /// <summary>
        /// Serialises a table to an XML string with DataTable.WriteXml using writeHierarchy true,
        /// so related child tables are written too. An unnamed table is given a unique
        /// "Table_&lt;guid&gt;" name, and this change stays on the caller's table. Any
        /// serialisation error yields an empty string.
        /// </summary>
        public static string ConvertDatatableToXML(DataTable dt)
        {
            if (string.IsNullOrEmpty(dt.TableName))
            {
                dt.TableName = "Table_" + Guid.NewGuid().ToString();
            }
            string result = string.Empty;
            try
            {
                MemoryStream str = new MemoryStream();
                dt.WriteXml(str, true);
                // Writing leaves the stream position at the end, so it is rewound before the
                // reader reads the whole buffer back.
                str.Seek(0, SeekOrigin.Begin);
                StreamReader sr = new StreamReader(str);
                result = sr.ReadToEnd();
            }
            catch (Exception)
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Runs the query against a per-plan, per-case SQLite file named from tp_id and tc_id, for
        /// example SelvivikSQLLite12_34.db. req_row_count is not used. The output is capped by
        /// MaxRowsCount from the configuration.
        /// </summary>
        private string ExecuteSQLiteQuery(string query, int req_row_count, ref int rows_count, int tc_id, int tp_id)
        {
            
                // MaxRowsCount caps only the rows put into the XML. If it does not parse, the cap
                // is 0 and the XML holds an empty table.
                var result = string.Empty;
                int row_count = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
                DataSet ds = new DataSet();
                try
                {
                    string sqlite_path = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite"+ tp_id+ "_" + tc_id + ".db" ).ToString();
                    string cs = @"Data Source=" + sqlite_path.ToString() + ";Version=3;New=False;Compress=True;";

                    using (var con = new SQLiteConnection(cs))
                    using (var cmd = con.CreateCommand())
                    {
                        con.Open();

                        cmd.CommandText = query;

                        var da = new SQLiteDataAdapter(cmd);
                        // The adapter fills ds with everything the query returns. The cap is
                        // applied afterwards, not in the SQL.
                        da.Fill(ds);
                        da.Dispose();

                        try
                        {
                            con.Close();
                        }
                        catch
                        {

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors such as a missing database file or bad SQL are logged only. ds then
                    // has no tables and the method returns an empty string.
                    Logger4Net.WriteException(ex);
                }
                if (ds.Tables.Count > 0)
                {
                    // rows_count reports the full number of fetched rows, before capping, so
                    // callers can tell when the XML is truncated.
                    rows_count = ds.Tables[0].Rows.Count;
                }
                DataSet ds1 = new DataSet();
                DataTable dt = new DataTable();
                if (ds.Tables.Count > 0)
                {

                        dt = ds.Tables[0].Clone();
                        // The fixed table name "TABLE" keeps the element name in the produced XML
                        // the same for every query.
                        dt.TableName = "TABLE";
                        foreach (DataRow row in ds.Tables[0].Rows.Cast<DataRow>().Take(row_count).ToList<DataRow>())

                            dt.ImportRow(row);
                        // The capped table goes through TreeModelData before it is wrapped in its
                        // own DataSet and serialised with GetXml.
                        dt = TreeModelData.Instance.GetNullFilledDataTableForXML(dt);

                        ds1.Tables.Add(dt);

                        result = ds1.GetXml();
                    
                }

                return result;

            
        }
        /// <summary>
        /// run query
        /// return dataset xml in string
        /// </summary>
        /// <returns></returns>
        public string ExecuteQuery(Selvivik.Entities.Repository repository, string query, int req_row_count, ref int rows_count)
        {
            // Executes a query against a repository database and returns the result as DataSet
            // XML, built the same way as in ExecuteSQLiteQuery. An empty query returns an empty
            // string at once and leaves rows_count unchanged. req_row_count plays no part; the cap
            // is MaxRowsCount.
            if (string.IsNullOrEmpty(query))
                return string.Empty;
            var result = string.Empty;
            int row_count = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
            DataSet ds = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // The repository is registered with DBManager first, because the lookup on the
                // next line finds it by Display_name.
                Selvivik.Data.DBManager.AddDatabase(repository);
                Selvivik.Common.Data.Database db = DBManager.Databases[repository.Display_name];
                ds = DB.CreateDataSet(db, query, "Table");
                if (ds.Tables.Count > 0)
                {
                    // Example: 5000 fetched rows with MaxRowsCount 1000 set rows_count to 5000,
                    // while the XML holds only the first 1000 rows.
                    rows_count = ds.Tables[0].Rows.Count;
                }
                DataSet ds1 = new DataSet();
                DataTable dt = new DataTable();
                if (ds.Tables.Count > 0)
                {

                    dt = ds.Tables[0].Clone();
                    dt.TableName = "TABLE";
                    foreach (DataRow row in ds.Tables[0].Rows.Cast<DataRow>().Take(row_count).ToList<DataRow>())

                        dt.ImportRow(row);
                    dt = TreeModelData.Instance.GetNullFilledDataTableForXML(dt);

                    ds1.Tables.Add(dt);

                    result = ds1.GetXml();
                    
                }
            }
            catch (Exception ex)
            {
                // Any failure, including during registration, is logged, and whatever result was
                // reached is returned, usually an empty string.
                Logger4Net.WriteException(ex);
            }

            return result;

        }


       



        /// <summary>
        /// Fetches the source report page through RunReport and, when fewer rows than the cap came
        /// back, prints each distinct value of the chosen column to the console.
        /// </summary>
        async private void ViewResultData(object item)
        {
            DataCompareModel dataCompareModel = item as DataCompareModel;

            List<object> data_list = await RunReport(dataCompareModel, "SOURCE_REPORT");

            if (data_list != null && data_list.Count > 0)
            {
                // The list is unpacked by position: rows first, column name second, row cap third.
                // RunReport must keep this order. An empty list means no data and is skipped.
                DataRow[] rows = (DataRow[])data_list[0];
                string column_name = (string)data_list[1];
                int max_row_count = Convert.ToInt32(data_list[2]);
                if (rows.Count() < max_row_count)
                {
                    DataTable dt1 = new DataTable();
                    dt1.Load(rows.CopyToDataTable().CreateDataReader());
                    DataView view = new DataView(dt1);
                    // ToTable with distinct set to true keeps one row for each distinct value of
                    // the single named column.
                    DataTable distincttable = view.ToTable(true, column_name);
                    foreach (DataRow dr in distincttable.Rows)
                    {
                        string str = dr[column_name].ToString();
                        Console.WriteLine(str + str);
                    }
                }
            }
        }

        /// <summary>
        /// Writes PDF bytes to a new "&lt;guid&gt;.pdf" file in the Report folder under the
        /// application directory and returns its full path. The folder is created when missing. A
        /// write error is logged and an empty string is returned.
        /// </summary>
        public string CreatePdfFile(byte[] data)
        {
            var pdfFileFolder = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
            var pdfFile = Path.Combine(pdfFileFolder, Guid.NewGuid().ToString() + ".pdf");

            if (!File.Exists(pdfFile))
            {

                if (!Directory.Exists(pdfFileFolder))
                {
                    Directory.CreateDirectory(pdfFileFolder);
                }

                try
                {
                    using (FileStream sw = new FileStream(pdfFile, FileMode.Create, FileAccess.Write))
                    {
                        sw.Write(data, 0, data.Length);
                        sw.Close();
                    }
                    return pdfFile;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Shows ExcelDifferencesView for the benchmark, result and diff strings in a 900 by 700
        /// modal RadWindow centred on the main window. ShowDialog blocks until the user closes it.
        /// </summary>
        private void CreateExcelDifferences(string benchmark, string result, string diff)
        {
            Telerik.Windows.Controls.RadWindow window = new Telerik.Windows.Controls.RadWindow();
            window.Height = 700;
            window.Width = 900;
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Selvivik.CommonControls.Views.ExcelDifferencesView Og_differences_page = new Selvivik.CommonControls.Views.ExcelDifferencesView(benchmark, result, diff);
            Og_differences_page.HorizontalAlignment = HorizontalAlignment.Stretch;
            Og_differences_page.VerticalAlignment = VerticalAlignment.Stretch;
            window.Content = Og_differences_page;
            window.ShowDialog();
        }
        /// <summary>
        /// Runs a query on a DBModel connection and returns the filled DataSet, with its table
        /// named table_name. The model is registered with DBManager first and then looked up by
        /// Display_name. The provider factory from its connection string builder creates a
        /// connection and command of the matching type, with the database's command timeout. On any
        /// error the exception is logged and an empty DataSet is returned.
        /// </summary>
        public static DataSet ExecuteTargetQuery(Selvivik.Entities.DBModel db_model, string query, string table_name)
        {
            DataSet ds = new DataSet();
            try
            {
                    Selvivik.Data.DBManager.AddDatabase(db_model,true);
                Selvivik.Common.Data.Database db = Selvivik.Data.DBManager.Databases[db_model.Display_name];
                DbProviderFactory factory = Selvivik.Common.Data.DB.GetFactory(db.ConnectionStringBuilder);
                DbConnection conn = factory.CreateConnection();
                conn.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                DbCommand cmd = factory.CreateCommand();
                cmd.Connection = conn;
                cmd.CommandText = query;
                cmd.CommandTimeout = db.CommandTimeout;
                ds = DB.CreateDataSet(cmd, table_name);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return ds;
        }
        /// <summary>
        /// Looks up a report named name among the Power BI children of the source or target project
        /// and stores its Project_Id as that side's workbook id. A report_type equal to
        /// "SOURCE_REPORT" in any letter case selects the source side; any other value selects the
        /// target side.
        /// </summary>
        private void Retry_For_Report_Id(DataCompareModel report, string report_id, string PageNames, string workbook_id, BIModel model, string name, List<EffectiveIdentity> Identities, bool Apply_Identities, string report_type, string BookmarkData)
        {
            try
            {
                // The model is cloned so that setting the project id and model type does not
                // change the caller's node.
                BIModel ReportNode = (BIModel)model.Clone();
                if (report_type.ToUpper() == "SOURCE_REPORT")
                {
                    ReportNode.Project_Id = report.Source_Project_Id;
                }
                else { ReportNode.Project_Id = report.Target_Project_Id; }
                ReportNode.ModelType = BIModelType.PowerBIReportRDL;
                // The service call runs on a worker thread, but Wait blocks the caller until it
                // finishes. A service error surfaces as an AggregateException and is logged by the
                // catch below.
                var task = Task<List<BIModel>>.Run(() => Selvivik.Data.PowerBIServiceContext.Instance.GetBIModelChildren(ReportNode, null, null));
                task.Wait();
                List<BIModel> response = task.Result;
                // The match on Name is exact and case-sensitive, and the first hit wins. If
                // nothing matches, the model, its message and the stored pages stay as they were.
                BIModel reportModel = response.Where(p => p.Name.Equals(name)).FirstOrDefault();
                if (reportModel != null)
                {
                    report.Message = String.Empty;
                    if (report_type.ToUpper() == "SOURCE_REPORT")
                    {
                        report.Source_Workbook_id = reportModel.Project_Id;
                    }
                    else { report.Target_Workbook_id = reportModel.Project_Id; }
                    // The message is cleared and the new workbook id is persisted with the test
                    // plan through UpdatePages.
                    Data.DBHelper.UpdatePages(Test_Plan, report);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Works like Retry_For_Report_Id, but looks the report up by its SAP report CUID. The name
        /// argument is overwritten with Source_SAP_REPORT_CUID or Target_SAP_REPORT_CUID, depending
        /// on which side report_type selects.
        /// </summary>
        private void Retry_For_Report_Id_Data(DataCompareModel report, string report_id, string workbook_id, BIModel model, string name, string report_type)
        {
            try
            {
                BIModel ReportNode = (BIModel)model.Clone();
                if (report_type.ToUpper() == "SOURCE_REPORT")
                {
                    ReportNode.Project_Id = report.Source_Project_Id;
                    name = report.Source_SAP_REPORT_CUID;
                }
                else { ReportNode.Project_Id = report.Target_Project_Id; name = report.Target_SAP_REPORT_CUID; }
                ReportNode.ModelType = BIModelType.PowerBIReportRDL;
                var task = Task<List<BIModel>>.Run(() => Selvivik.Data.PowerBIServiceContext.Instance.GetBIModelChildren(ReportNode, null, null));
                task.Wait();
                List<BIModel> response = task.Result;
                BIModel reportModel = response.Where(p => p.Name.Equals(name)).FirstOrDefault();
                if (reportModel != null)
                {
                    report.Message = String.Empty;
                    if (report_type.ToUpper() == "SOURCE_REPORT")
                    {
                        report.Source_Workbook_id = reportModel.Project_Id;
                    }
                    else { report.Target_Workbook_id = reportModel.Project_Id; }
                    Data.DBHelper.UpdatePages(Test_Plan, report);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Fetches a report page's data for the source or target side and returns it as a
        /// three-item list: the rows as DataRow[], a column name, and the MaxRowsCount cap. The
        /// list is empty when no rows come back or when any step throws.
        /// </summary>
        private async Task<List<object>> RunReport(DataCompareModel report, string report_type)
        {
            List<object> data_list = new List<object>();
            try
            {
                int max_row_count = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out max_row_count);
                // If the thread's stack is nearly exhausted, this throws
                // InsufficientExecutionStackException, which is logged, and the method returns an
                // empty list.
                RuntimeHelpers.EnsureSufficientExecutionStack();
                Selvivik.CommonControls.Model.DataCompare.DataCompareSettings settings = report.Settings;
                DataTable data = new DataTable();


                List<EffectiveIdentity> Identities = new List<EffectiveIdentity>();
                if (TwoDComponents.SelectedCategory != null && TwoDComponents.SelectedCategory.CustomID != null && TwoDComponents.SelectedCategory.CustomID.ToString() != string.Empty)
                {
                    EffectiveIdentity identity = new EffectiveIdentity();
                    identity.Username = TwoDComponents.LoginName;
                    identity.Roles = report.Source_Row_Level_Security;
                    identity.Datasets = new List<string>();
                    identity.Datasets.Add(report.Source_DataSet);
                    identity.CustomData = TwoDComponents.SelectedCategory.CustomID.ToString();
                    Identities.Add(identity);
                }
                // report_type is upper-cased and compared with the SOURCE_REPORT enum name. Any
                // other value takes the target branch.
                if (report_type.ToUpper() == BIObjectType.SOURCE_REPORT.ToString())
                {
                    // With both a source connection and a source query on the test case, the page
                    // is read through that connection with the case's own project, workbook, page
                    // and query. Otherwise the BI model currently selected in model_selection is
                    // used.
                    if (report.DBCONN_ID_ONE != null && report.Source_Query != null)
                    {
                        data = await Data.BO.TwoDComponents.GetPageData(report.DBCONN_ID_ONE.URL, report.Source_Project_Id, report.Source_Workbook_id, report.Source_Page_id, max_row_count, "The Data of the Page is too large, Please reduce the Rows Count to view the data of the Page", false, report.DBCONN_ID_One_Authentication_Type.ToString(),report.DBCONN_ID_ONE==null?null:Selvivik.Common.Data.CommonUtils.GetConnectionKwargs(report.DBCONN_ID_ONE), null, report.DBCONN_ID_ONE, report.DBCONN_ID_ONE.AdditionalParams, report.Source_Query);
                    }
                    else
                    {
                        data = await Data.BO.TwoDComponents.GetPageData(model_selection.SelectedBImodel.URL, model_selection.SelectedBImodel.Project_Id, model_selection.SelectedBImodel.Model_id, model_selection.SelectedBImodel.SelectedPage.Model_id, max_row_count, "The Data of the Page is too large, Please reduce the Rows Count to view the data of the Page", false, model_selection.SelectedBImodel.DBCONN_ID_One_Authentication_Type.ToString());
                    }
                }
                else
                {
                    if (report.DBCONN_ID_TWO != null && report.Target_Query != null)
                    {
                        // The target page is read only when Test_Plan.Connections contains an
                        // entry whose ID equals DBCONN_ID_TWO. Without a match, data stays an
                        // empty table and the list comes back empty.
                        Selvivik.CommonControls.Model.Connection target_con = Test_Plan.Connections.Where(p => p.ID.Equals(report.DBCONN_ID_TWO)).FirstOrDefault();
                        if (target_con != null)
                        {
                            data = await Data.BO.TwoDComponents.GetPageData(report.DBCONN_ID_TWO.URL, report.Target_Project_Id, report.Target_Workbook_id, report.Target_Page_id, max_row_count, "The Data of the Page is too large, Please reduce the Rows Count to view the data of the Page", false, report.DBCONN_ID_Two_Authentication_Type.ToString(), report.DBCONN_ID_TWO == null ? null : Selvivik.Common.Data.CommonUtils.GetConnectionKwargs(report.DBCONN_ID_TWO), null, report.DBCONN_ID_TWO, report.DBCONN_ID_TWO.AdditionalParams, report.Target_Query);
                           
                        }

                    }
                    else
                    {
                        data = await Data.BO.TwoDComponents.GetPageData(model_selection.SelectedBImodel.URL, model_selection.SelectedBImodel.Project_Id, model_selection.SelectedBImodel.Model_id, model_selection.SelectedBImodel.SelectedPage.Model_id, max_row_count, "The Data of the Page is too large, Please reduce the Rows Count to view the data of the Page", false, model_selection.SelectedBImodel.DBCONN_ID_Two_Authentication_Type.ToString());
                    }
                }
                // Select with no filter returns every row of the page data.
                DataRow[] rows = data.Select();

                if (rows == null || rows.Length == 0)
                {
                }
                else
                {
                    DataColumnCollection columns = data.Columns;
                    string column_name = string.Empty;
                    // When KEY_COLUMN is missing, the first column is used and a note is logged.
                    // When it is present, column_name stays an empty string.
                    if (!columns.Contains("KEY_COLUMN"))
                    {
                        Logger4Net.WriteLine(LogLevel.Info, "KEY_COLUMN not found in data selected");
                        column_name = columns[0].ColumnName;
                    }
                    data_list.Add(rows);
                    data_list.Add(column_name);
                    data_list.Add(max_row_count);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return data_list;
        }
    }
}
