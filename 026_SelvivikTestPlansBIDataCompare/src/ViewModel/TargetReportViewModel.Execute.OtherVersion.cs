/*
 * Runs the target side of one data comparison and stores the result on DataCompare_Model for the
 * mapping step. When Target_Path is empty, a database query runs on the dispatcher with a row cap,
 * and SQL Server gets fallbacks. The first result table then becomes a quoted UTF-8 CSV, a column
 * mapping is built or merged with the saved one, and a renamed copy of the table replaces
 * Target_DataTable. Otherwise the BI connection session is checked and BenchmarkSelectedModels
 * fetches the report. On success both paths mark the plan unsaved and push the plan and model into
 * the CurrentStep_Mapping parameters, while finally blocks clear the busy indicator and cursor.
 */
namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    using Selvivik.CommonControls.Model;
    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Configuration;
    using Selvivik.Common.Events;
    using Selvivik.Common.Helper;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model.DataCompare;
    using Selvivik.Data;
    using Selvivik.Entities;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;

    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Command handler declared async void, so no exception can reach the caller; failures are
        /// caught and logged below. The obj argument only matters on the report path, where a
        /// string argument tags the benchmark run as "Execute".
        /// </summary>
        public async void Execute(object obj)
        {
            // Culture settings are applied here and again inside the query delegate just before
            // execution.
            ConfigurationHelper.SetCultureSettings();

            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs { Data = this.Test_Plan, IsBusy = true });

            // The model is wrapped in a one-item list because the report path filters and
            // benchmarks a collection; with a single entry, the distinct BI type ids below hold at
            // most one value.
            List<DataCompareModel> list_dcolls = new List<DataCompareModel>();
            list_dcolls.Add(DataCompare_Model);
            var dcmodels = list_dcolls;
            try
            {
                // A null or empty Target_Path selects the database query path; any other value is
                // treated as a BI report location.
                if (string.IsNullOrEmpty(DataCompare_Model.Target_Path))
                {
                    // The query run, CSV build and mapping all happen inside this dispatched
                    // delegate, so DataCompare_Model and its bound table are updated through the
                    // dispatcher.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // Row cap passed to Parse_Query for every attempt; when BIQueryRows has no
                        // value, 2000 rows are requested.
                        int row_count = configSettings.BIQueryRows.GetValueOrDefault(2000);
                        try
                        {
                            try
                            {
                                // An empty table is set before querying, so a failed query leaves
                                // no rows from an earlier run in the model.
                                DataCompare_Model.Target_DataTable = new DataTable();
                                DataCompare_Model.IsDirty = true; 
                                DataCompare_Model.TC_Type = Test_Plan.Compare_Type;

                                ConfigurationHelper.SetCultureSettings();

                                Is_BusyModel.SetBusyIndicator(true, "Executing Target Query ...");
                                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs { Data = this.Test_Plan, IsBusy = true });

                                DataSet dr_data = new DataSet();

                                // One trailing semicolon is stripped from the trimmed query before
                                // Parse_Query adds its row cap, and the stored query is left
                                // trimmed. Example: " SELECT 1; " becomes "SELECT 1", while
                                // "SELECT 1;;" becomes "SELECT 1;".
                                if (DataCompare_Model.Target_Query.Trim().EndsWith(";"))
                                {
                                    DataCompare_Model.Target_Query = DataCompare_Model.Target_Query.Trim().Substring(startIndex: 0, length: DataCompare_Model.Target_Query.Trim().ToString().Length - 1);
                                }
                                // For plain query comparisons the target connection is taken from
                                // the plan's DBModel, overwriting DBCONN_ID_TWO, and an unnamed
                                // target gets the result name "TABLE".
                                if (Test_Plan.Compare_Type.Equals(DataCompareTypes.Query))
                                {
                                    DataCompare_Model.DBCONN_ID_TWO = Test_Plan.DBModel;
                                    if(string.IsNullOrEmpty(DataCompare_Model.Target_Name))
                                         DataCompare_Model.Target_Name = "TABLE";
                                }

                                // A blank query skips execution. dr_data stays an empty DataSet
                                // with no tables and no error, so the UI step below loads nothing,
                                // shows no alert and goes straight to marking the plan unsaved.
                                if (!string.IsNullOrEmpty(DataCompare_Model.Target_Query.Trim()))
                                {
                                    // SQL Server gets up to three attempts with different row-cap
                                    // styles: "limit", then "top", then "none". Each failure is
                                    // logged before the next style is tried, and only the last
                                    // attempt's failure message is kept for the user.
                                    if (DataCompare_Model.DBCONN_ID_TWO.DBType_Connection == SupportedDBType_Connection.SqlServer)
                                    {
                                        try
                                        {
                                            var query = dbhelper_new.Parse_Query(DataCompare_Model.DBCONN_ID_TWO.DBType_Connection, DataCompare_Model.Target_Query, row_count, "limit");
                                            dr_data = Dbhelper_new.ExecuteTargetQuery(DataCompare_Model.DBCONN_ID_TWO, query, DataCompare_Model.Target_Name);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                            Logger4Net.Write(LogLevel.Error, "Unable to apply Limit");
                                            try
                                            {
                                                var query2 = dbhelper_new.Parse_Query(DataCompare_Model.DBCONN_ID_TWO.DBType_Connection, DataCompare_Model.Target_Query, row_count, "top");
                                                dr_data = Dbhelper_new.ExecuteTargetQuery(DataCompare_Model.DBCONN_ID_TWO, query2, DataCompare_Model.Target_Name);
                                            }
                                            catch (Exception ex2)
                                            {
                                                Logger4Net.WriteException(ex2);
                                                Logger4Net.Write(LogLevel.Error, "Unable to apply TOP");
                                                var query3 = dbhelper_new.Parse_Query(DataCompare_Model.DBCONN_ID_TWO.DBType_Connection, DataCompare_Model.Target_Query, row_count, "none");
                                                try
                                                {
                                                    dr_data = Dbhelper_new.ExecuteTargetQuery(DataCompare_Model.DBCONN_ID_TWO, query3, DataCompare_Model.Target_Name);
                                                }
                                                catch (Exception ex3)
                                                {
                                                    Logger4Net.WriteException(ex3);
                                                    // The message is stored on the still table-less
                                                    // DataSet, which routes the UI step to its alert
                                                    // branch.
                                                    dr_data.ExtendedProperties["Error"] = ex3.Message;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Other database types get a single "limit" attempt.
                                        // Parse_Query runs outside this try, so a parse failure
                                        // reaches the outer catch and is only logged, with no
                                        // alert.
                                        var query = dbhelper_new.Parse_Query(DataCompare_Model.DBCONN_ID_TWO.DBType_Connection, DataCompare_Model.Target_Query, row_count, "limit");
                                        try
                                        {
                                            dr_data = Dbhelper_new.ExecuteTargetQuery(DataCompare_Model.DBCONN_ID_TWO, query, DataCompare_Model.Target_Name);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                            dr_data.ExtendedProperties["Error"] = ex.Message;
                                        }
                                    }
                                }
                                // Nested dispatch that turns the captured dr_data into model data
                                // or an error alert.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    if (dr_data != null && dr_data.Tables.Count > 0)
                                    {
                                        // Only the first table is used; any further result sets
                                        // are ignored.
                                        DataCompare_Model.Target_DataTable = dr_data.Tables[0];

                                        // Each header is trimmed, wrapped in double quotes and has
                                        // inner quotes doubled, e.g. a column named  Sales "Net"
                                        // becomes "Sales ""Net""". The header sequence is lazy and
                                        // is evaluated when counted and joined below.
                                        StringBuilder Data_Csv = new StringBuilder("");
                                        // First write the headers.
                                        var headers = dr_data.Tables[0].Columns.Cast<DataColumn>().Select(column => "\"" + column.ColumnName.ToString().Trim().Replace("\"", "\"\"") + "\"");

                                        try
                                        {
                                            // Header commas become underscores when the
                                            // Replacecommaincsv setting parses as true. A
                                            // non-boolean value makes TryParse set the flag to
                                            // false, and if reading the setting throws, the empty
                                            // catch leaves the headers as they are.
                                            bool Replacecommaincsv = true;
                                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out Replacecommaincsv);
                                            if (Replacecommaincsv)
                                            {
                                                headers = headers.Select(r => r.Replace(',','_'));
                                            }
                                        }
                                        catch { }

                                        // Header and rows are written only when the table has
                                        // columns; a column-less table yields empty Target_Data.
                                        // Row values are quoted and quote-escaped like the
                                        // headers, but they are not trimmed and keep their commas.
                                        if (headers.Count() > 0)
                                        {
                                            Data_Csv.AppendLine(string.Join(",", headers));

                                            // Now write all the rows.
                                            foreach (DataRow dr in dr_data.Tables[0].Rows)
                                            {
                                                var dataFields = dr.ItemArray.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                                                Data_Csv.AppendLine(string.Join(",", dataFields));
                                            }
                                        }
                                        // Target_Data holds the CSV as UTF-8 bytes;
                                        // Encoding.UTF8.GetBytes adds no byte order mark.
                                        DataCompare_Model.Target_Data = System.Text.Encoding.UTF8.GetBytes(Data_Csv.ToString());

                                        // Builds one mapping entry per result column, holding the
                                        // original name, an adjusted name in Column_Name_Mod, a
                                        // data type and the format NONE.
                                        MappingColumnCollection ColumnCollection = new MappingColumnCollection();
                                        MappingColumn ColumnCollection_item = default(MappingColumn);
                                        if(dr_data.Tables[0] != null)
                                        {
                                            foreach (DataColumn column in dr_data.Tables[0].Columns)
                                            {
                                                // Column names are trimmed as the CSV headers
                                                // were, so the mapping and renamed table use the
                                                // same names.
                                                column.ColumnName = column.ColumnName.Trim();
                                            }
                                        }
                                        foreach (DataColumn dc in dr_data.Tables[0].Columns)
                                        {
                                            ColumnCollection_item = new MappingColumn();
                                            ColumnCollection_item.Column_Name = dc.ColumnName;
                                            try{
                                                // GetUpdatedColumn receives the names of all columns
                                                // in the table. Its result is kept when no earlier
                                                // entry already uses it as Column_Name_Mod, compared
                                                // case-insensitively.
                                                string colName = ColumnCollection_item.GetUpdatedColumn(dc.ColumnName,dr_data.Tables[0].Columns.Cast<DataColumn>().ToList().Select(r => r.ColumnName).ToList());
                                                if (ColumnCollection.Where(r => r.Column_Name_Mod.ToUpper() == colName.ToUpper()).FirstOrDefault() == null)
                                                {
                                                    ColumnCollection_item.Column_Name_Mod = colName;
                                                }
                                                else
                                                {
                                                    // On a clash the name is cut to 23 characters,
                                                    // underscores are trimmed from both ends and the
                                                    // current entry count is appended. Example: with two
                                                    // entries already added, a third column whose name
                                                    // clashes as "AMOUNT" becomes "AMOUNT_2".
                                                    if(colName.Length >23)
                                                    {
                                                        colName=colName.Substring(0, 23).Trim('_');
                                                    }
                                                    ColumnCollection_item.Column_Name_Mod = colName + "_" + ColumnCollection.Count;
                                                }
                                            }catch{
                                                // Any failure while renaming keeps the trimmed
                                                // original name as the modified name.
                                                ColumnCollection_item.Column_Name_Mod = dc.ColumnName;
                                            }
                                            // The type is the first entry of
                                            // Column_DataTypeCollection whose upper-cased
                                            // MAPPED_TYPE contains the column's upper-cased .NET
                                            // type name; for example, System.Int32 looks for
                                            // "SYSTEM.INT32". Columns with no match are typed
                                            // STRING.
                                            var mappeddata_type = ColumnCollection_item.Column_DataTypeCollection.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                                            if (mappeddata_type != null)
                                            {
                                                ColumnCollection_item.DataType = mappeddata_type.DATA_TYPE.ToUpper();
                                            }
                                            else
                                            {
                                                ColumnCollection_item.DataType = "STRING";
                                            }
                                            ColumnCollection_item.Column_Format = "NONE";
                                            ColumnCollection.Add(ColumnCollection_item);
                                        }

                                        // A saved mapping is merged rather than replaced, so
                                        // entries for columns that still exist keep their saved
                                        // settings.
                                        if (!string.IsNullOrEmpty(DataCompare_Model.Target_Columns_Main))
                                        {

                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                MappingColumnCollection temp = new MappingColumnCollection();
                                                if (!string.IsNullOrEmpty(DataCompare_Model.Target_Columns_Main))
                                                {
                                                    temp = XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Target_Columns_Main);
                                                }
                                                // Columns that are new in this result, matched by
                                                // trimmed Column_Name, are appended to the saved
                                                // mapping.
                                                foreach (MappingColumn mc in ColumnCollection)
                                                {
                                                    if (temp.Where(r => r.Column_Name.Trim() == mc.Column_Name.Trim()).FirstOrDefault() == null)
                                                    {
                                                        temp.Add(mc);
                                                    }
                                                }
                                                // Saved entries whose Column_Name no longer appears
                                                // in the current result are removed from temp while
                                                // grpCollection is walked, leaving the mapping
                                                // aligned with the query's columns.
                                                MappingColumnCollection grpCollection = new MappingColumnCollection(temp);
                                                foreach (MappingColumn mc in grpCollection)
                                                {
                                                    if (ColumnCollection.Where(r => r.Column_Name.Trim() == mc.Column_Name.Trim()).FirstOrDefault() == null)
                                                    {
                                                        temp.Remove(mc);
                                                    }
                                                }
                                                // The merged mapping is stored twice: as serialized
                                                // XML in Target_Columns_Main and as the live
                                                // collection used by the mapping view.
                                                var Target_Columns = XmlHelper.Serialize(temp);
                                                DataCompare_Model.Target_Columns_Main = Target_Columns;
                                                DataCompare_Model.Target_ColumnMapping_Col = temp;
                                            });
                                        }
                                        else
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                // Without a saved mapping, the freshly built
                                                // collection becomes the mapping unchanged.
                                                var Target_Columns = XmlHelper.Serialize(ColumnCollection);
                                                DataCompare_Model.Target_Columns_Main = Target_Columns;
                                                DataCompare_Model.Target_ColumnMapping_Col = ColumnCollection;
                                            });
                                        }
                                        // A structural clone plus ImportRow gives a separate table
                                        // whose columns are then renamed. Each column found in the
                                        // freshly built ColumnCollection, not the merged mapping,
                                        // takes its Column_Name_Mod, while unmatched columns keep
                                        // their names.
                                        var updated_dt = DataCompare_Model.Target_DataTable.Clone();
                                        foreach (DataRow dr in DataCompare_Model.Target_DataTable.Rows)
                                        {
                                            updated_dt.ImportRow(dr);
                                        }
                                        (updated_dt.Columns.Cast<DataColumn>().ToList()).ForEach(r => { r.ColumnName = ColumnCollection.Where(y => y.Column_Name == r.ColumnName).FirstOrDefault()!=null? ColumnCollection.Where(y => y.Column_Name == r.ColumnName).FirstOrDefault().Column_Name_Mod: r.ColumnName; });
                                        // The table name combines plan id and test case id, e.g.
                                        // plan 5 and test case 12 give "T_5_12_TRG_M".
                                        var modelName = "T_" + Test_Plan.Id + "_" + DataCompare_Model.TestCaseId + "_TRG_" + "M";

                                        DataCompare_Model.Target_DataTable = updated_dt;
                                        DataCompare_Model.Target_Table_Name = modelName;
                                    }
                                    else
                                    {
                                        // When a query error was recorded, it is shown in an alert
                                        // and the delegate returns early, so the plan is not
                                        // marked unsaved and the mapping parameters are not
                                        // updated.
                                        if (dr_data != null && dr_data.ExtendedProperties != null && dr_data.ExtendedProperties.Count > 0)
                                        {
                                            RadWindow.Alert(new DialogParameters() { Content = new TextBlock { Text = dr_data.ExtendedProperties["Error"].ToString(), MaxWidth = 350, TextWrapping = TextWrapping.Wrap }, Header = "ERROR", Owner= Application.Current.MainWindow });
                                            return;
                                        }
                                    }
                                    // Marks the plan as having unsaved changes and hands the plan
                                    // and model to the mapping step through its parameters.
                                    Test_Plan.Has_UnsavedData = true;
                                    CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                                    CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, this.DataCompare_Model);
                                });
                            }
                            catch (OperationCanceledException exc)
                            {
                                // Cancellation is logged with the plan name, and other exceptions
                                // are only logged; neither shows the user a message.
                                Logger4Net.Write(LogLevel.Error, string.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
                                Logger4Net.WriteException(exc);
                            }
                            catch (Exception exc)
                            {
                                Logger4Net.WriteException(exc);
                            }
                        }
                        finally
                        {
                            // Inner cleanup refreshes the DataCompare_Model binding and hides the
                            // busy indicator on the dispatcher; the busy cursor event is raised
                            // outside it.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                OnPropertyChanged(() => DataCompare_Model);
                                Is_BusyModel.SetBusyIndicator(false);
                            });
                            EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs { Data = this.Test_Plan, IsBusy = false });
                        }
                    });
                    // The busy cursor event is raised with IsBusy false here and again in the
                    // outer finally.
                    EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs { Data = this.Test_Plan, IsBusy = false });
                }
                else
                {
                    // Report path: gathers the BI connections whose session must be valid before
                    // the report runs.
                    List<BIModel> dclist_bi = new List<BIModel>();
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });

                    bool connlist = false;

                    var dcollections = dcmodels;
                    // Only models whose TargetQueryType is Tableau, EmbeddedView, Metadata or Json
                    // contribute a BI type id. For any other type, dclist_bi stays empty and
                    // CheckConnectionSession receives an empty list.
                    var ids = dcollections.Where(d => d.TargetQueryType == "Tableau" || d.TargetQueryType == "EmbeddedView" || d.TargetQueryType == "Metadata" || d.TargetQueryType == "Json").Select(r => r.BICONN_ID_ONE.BI_Type_Id).Distinct().ToList();

                    foreach (int id in ids)
                    {
                        // For each distinct id, the first matching model's BICONN_ID_ONE is the
                        // connection to check.
                        BIModel biModel = dcmodels.Where(d => d.BICONN_ID_ONE.BI_Type_Id == id).Select(r => r.BICONN_ID_ONE).FirstOrDefault();
                        if (biModel != null)
                        {
                            dclist_bi.Add(biModel);
                        }
                    }

                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });

                    // The session check uses the software type of the plan's second BI model. When
                    // it returns false, nothing runs and only the outer cleanup follows.
                    connlist = await CheckConnectionSession(Test_Plan.BIModelTwo.BI_Type.softwareType, dclist_bi);
                    if (connlist == true)
                    {

                        DataCompare_Model.Target_DataTable = new DataTable();
                        // For every product except Power BI, Target_Path is also copied into
                        // Target_tableau_content_url before benchmarking.
                        if (DataCompare_Model.BICONN_ID_ONE.BI_Type.softwareType != BISoftware.POWER_BI)
                        {
                            DataCompare_Model.Target_tableau_content_url = DataCompare_Model.Target_Path;
                        }
                        Is_BusyModel.SetBusyIndicator(true, "Executing Target Report ...");
                        EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                        // Executed_from is "Execute" only when obj is a string; any other
                        // argument, including null, passes an empty tag.
                        string Executed_from = "";
                        if (obj is string) Executed_from = "Execute";
                        // Runs the report fetch for the one-item list under the "TARGET_REPORT"
                        // label; an exception from it lands in the outer catch blocks and is only
                        // logged.
                        await BenchmarkSelectedModels(dcmodels, "TARGET_REPORT", Executed_from);
                        Test_Plan.Has_UnsavedData = true;
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, this.DataCompare_Model);
                    }
                }
            }
            catch (OperationCanceledException exc)
            {
                // Cancellation on either path is logged with the plan name, and other exceptions
                // are only logged.
                Logger4Net.Write(LogLevel.Error, string.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
                Logger4Net.WriteException(exc);
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
            finally
            {
                // Outer cleanup runs on both paths and after any failure: on the dispatcher it
                // refreshes the DataCompare_Model binding, hides the busy indicator and clears the
                // busy cursor.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    OnPropertyChanged(() => DataCompare_Model);
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs { Data = this.Test_Plan, IsBusy = false });
                });
            }
        }
    }
}
