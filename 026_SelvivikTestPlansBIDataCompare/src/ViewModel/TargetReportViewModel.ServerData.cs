/*
 * Loads the result of the target query into the data-compare model for the current test plan.
 * Get_DataFromServer validates and saves the target details, turns on the busy state, and checks
 * the connection on a worker task. It then runs the query on a background thread and hands the
 * DataSet to the UI dispatcher. There the first table is stored and written out as quoted CSV
 * bytes, and a column mapping is built and merged with any saved mapping XML. The table's columns
 * are renamed to the mapped names before the main tables are created. Connect2TargetBI is a
 * shorter path that runs the query through DBHelper and only stores the table with trimmed column
 * names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, Selvivik.Entities.IViewModel
    {
        /// <summary>
        /// Being async void, the caller cannot await this method or catch its exceptions. It
        /// returns while the fetch is still running on its own thread. The steps go in order:
        /// validate, save details, set busy, check connection, fetch.
        /// </summary>
        public async void Get_DataFromServer()
        {
            // A non-empty validation text means the target details are invalid, and it is shown as
            // is.
            string validationText = Validate_DetailsTarget();

            if (!string.IsNullOrEmpty(validationText))
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = validationText.ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            // A false result means the selected test case or component was not saved, so nothing
            // is fetched.
            var isValidForGetData = SetTargetDetailsForReportToEtl();
            if (!isValidForGetData)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Selected Test Case Id or Component Id not saved.".ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            // From here on, early returns must clear both the busy indicator and the busy cursor
            // event, as the no-query and connection-failure branches below do.
            this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            var data = Test_Plan;
            var args = new Selvivik.Common.Events.CommonEventArgs();
            args.Data = Test_Plan;
            args.IsBusy = true;
            Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(data, args);

            // With no target query there is nothing to run. The table is cleared and the busy
            // cursor and busy indicator are reset here.
            if (string.IsNullOrEmpty(DataCompare_Model.Target_Query))
            {
                ApplicationDispatcher.Instance.Dispatch(async () =>
                {
                    DataCompare_Model.Target_DataTable = new System.Data.DataTable();
                });
                this.Is_BusyModel.SetBusyIndicator(false);
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                return;
            }

            // The connection check runs on the thread pool so the UI stays responsive. In WPF the
            // code after the await resumes on the UI thread, which lets the alert below be shown
            // directly.
            var res = await System.Threading.Tasks.Task.Run(() => CheckDBConnection());
            Boolean Isconnected = res;
            if (Isconnected.Equals(false))
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Target Connection Failed to connect".ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                this.Is_BusyModel.SetBusyIndicator(false);
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                Logger4Net.Write(LogLevel.Error, "Target Connection Failed to connect.");
                return;
            }
            // The row limit comes from the model's setting. If that is zero or negative, it falls
            // back to the MaxRowsCount config value, e.g. a setting of 0 with config "500" gives
            // 500. An unparsable config value leaves row_count at 0.
            int row_count = DataCompare_Model.Settings.DisplayRowsCount;
            if (row_count <= 0)
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
            }

            // The query runs on a dedicated thread with a maximum stack of 262,144 bytes (256 *
            // 1024). All model updates are marshalled back through the dispatcher.
            System.Threading.Thread th = new System.Threading.Thread(() =>
            {
                DataSet dr_data = Get_Target_DATA(row_count);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // There are three outcomes: a table was returned and is loaded; no table but
                    // extended properties carry an "Error" text to show; or neither, which only
                    // marks the plan unsaved below.
                    if (dr_data != null && dr_data.Tables != null && dr_data.Tables.Count > 0)
                    {
                        DataCompare_Model.Target_DataTable = dr_data.Tables[0];
                        var sb = new StringBuilder("");

                        // Each header is the trimmed column name wrapped in double quotes with
                        // inner quotes doubled, e.g. a"b becomes "a""b". The sequence is lazy, so
                        // the replacement below applies when it is joined.
                        var header = dr_data.Tables[0].Columns.Cast<DataColumn>().Select(column => "\"" + column.ColumnName.ToString().Trim().Replace("\"", "\"\"") + "\"");
                        var commaSepparator = true;
                        // TryParse sets the flag to false when the config text is not a boolean,
                        // so only an explicit "true" turns the replacement on. When it is on,
                        // commas in header names become underscores, e.g. "a,b" becomes "a_b". Row
                        // values keep their commas because they are quoted.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out commaSepparator);
                        if (commaSepparator)
                        {
                            header = header.Select(r => r.Replace(',', '_'));
                        }
                        // A table with no columns produces an empty CSV.
                        if (header.Count() > 0)
                        {
                            sb.AppendLine(string.Join(",", header));

                            foreach (DataRow row in dr_data.Tables[0].Rows)
                            {
                                // Database nulls convert to an empty string and are written as "".
                                var fields = row.ItemArray.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                                sb.AppendLine(string.Join(",", fields));
                            }
                        }

                        DataCompare_Model.Target_Data = Encoding.UTF8.GetBytes(sb.ToString());
                        Selvivik.CommonControls.Model.MappingColumnCollection ColumnCollection = new Selvivik.CommonControls.Model.MappingColumnCollection();
                        Selvivik.CommonControls.Model.MappingColumn mapColumn = null;

                        #region Build Column Collection


                        // This renames the columns of the same table object that was just stored
                        // in Target_DataTable. The CSV header above already did its own trimming.
                        if (dr_data.Tables[0] != null)
                        {
                            foreach (DataColumn dc in dr_data.Tables[0].Columns)
                            {
                                // while fetching in case of a blob(extra spaces beyond data), trim is required to remove extra spaces...
                                // so doing it at fetching level here !
                                dc.ColumnName = dc.ColumnName.Trim();
                            }
                        }
                        foreach (DataColumn dc in dr_data.Tables[0].Columns)
                        {
                            mapColumn = new Selvivik.CommonControls.Model.MappingColumn();
                            mapColumn.Column_Name = dc.ColumnName;
                            try
                            {
                                // GetUpdatedColumn receives every column name of the table. If its
                                // result matches an earlier column's modified name (ignoring
                                // case), the name is cut to 23 characters, stripped of edge
                                // underscores, and suffixed with the current count, e.g. a clash
                                // on the third column gives AMOUNT_2. Any exception falls back to
                                // the raw column name.
                                var colName = mapColumn.GetUpdatedColumn(dc.ColumnName, dr_data.Tables[0].Columns.Cast<DataColumn>().ToList().Select(r => r.ColumnName).ToList());
                                if (ColumnCollection.Where(r => r.Column_Name_Mod.ToUpper().Equals(colName.ToUpper())).FirstOrDefault() == null)
                                    mapColumn.Column_Name_Mod = colName;
                                else
                                {
                                    if (colName.Length > 23)
                                        colName = colName.Substring(0, 23).Trim('_');
                                    mapColumn.Column_Name_Mod = string.Concat(colName, "_", ColumnCollection.Count);
                                }
                            }
                            catch
                            {
                                mapColumn.Column_Name_Mod = dc.ColumnName;
                            }
                            Selvivik.Entities.MAPPING_TYPECollection tp = mapColumn.Column_DataTypeCollection;
                            var val = tp.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                            // Every column is mapped as STRING with format NONE, whatever its
                            // database type.
                            mapColumn.DataType = "STRING";
                            mapColumn.Column_Format = "NONE";
                            ColumnCollection.Add(mapColumn);
                        }
                        #endregion
                        // When a saved mapping exists, saved entries are kept for columns still
                        // returned, new columns are appended, and entries whose columns are gone
                        // are dropped. Matching uses the trimmed Column_Name and is
                        // case-sensitive.
                        if (!string.IsNullOrEmpty(DataCompare_Model.Target_Columns_Main))
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                MappingColumnCollection SourceColumns = new MappingColumnCollection();
                                if (!string.IsNullOrEmpty(DataCompare_Model.Target_Columns_Main))
                                {
                                    SourceColumns = XmlHelper.Deserialize<MappingColumnCollection>(DataCompare_Model.Target_Columns_Main);
                                }
                                //Newly Added columns need to add in SourceColumns
                                foreach (var mc in ColumnCollection)
                                {
                                    if (SourceColumns.Where(r => r.Column_Name.Trim() == mc.Column_Name.Trim()).FirstOrDefault() == null)
                                    {
                                        SourceColumns.Add(mc);
                                    }
                                }
                                //To remove the deleted columns from SourceColumns
                                var deletedCols = new MappingColumnCollection(SourceColumns);
                                foreach (var mc in deletedCols)
                                {
                                    if (ColumnCollection.Where(r => r.Column_Name.Trim() == mc.Column_Name.Trim()).FirstOrDefault() == null)
                                    {
                                        SourceColumns.Remove(mc);
                                    }
                                }
                                // The merged mapping is saved both as XML and as the live
                                // collection, so both stay in step.
                                string xml = XmlHelper.Serialize(SourceColumns);
                                DataCompare_Model.Target_Columns_Main = xml;
                                DataCompare_Model.Target_ColumnMapping_Col = SourceColumns;
                            });
                        }
                        else
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                string xml = XmlHelper.Serialize(ColumnCollection);
                                DataCompare_Model.Target_Columns_Main = xml;
                                DataCompare_Model.Target_ColumnMapping_Col = ColumnCollection;
                            });
                        }

                        // Clone copies only the schema, so each row is imported into it. The
                        // copy's columns are then renamed from Column_Name to Column_Name_Mod.
                        // Names with no mapping entry stay unchanged.
                        System.Data.DataTable source = DataCompare_Model.Target_DataTable.Clone();
                        foreach (System.Data.DataRow sourecRow in DataCompare_Model.Target_DataTable.Rows)
                            source.ImportRow(sourecRow);
                        source.Columns.Cast<DataColumn>().ToList().ForEach(r =>
                        {
                            r.ColumnName = ColumnCollection.Where(y => y.Column_Name == r.ColumnName).FirstOrDefault() != null ? ColumnCollection.Where(y => y.Column_Name == r.ColumnName).FirstOrDefault().Column_Name_Mod : r.ColumnName;
                        });

                        // The name is built from the plan id and the test case id, e.g. plan 12
                        // and test case 5 give T_12_5_TRG_M.
                        string tableName = "T_" + Test_Plan.Id + "_" + DataCompare_Model.TestCaseId + "_TRG_M";
                        DataCompare_Model.Target_DataTable = source;
                        DataCompare_Model.Target_Table_Name = tableName;
                    }
                    else if (dr_data != null && dr_data.ExtendedProperties != null && dr_data.ExtendedProperties.Count > 0)
                    {
                        // After the error alert only the busy indicator is cleared. The return
                        // skips the unsaved flag, the step parameters and the main table creation.
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = dr_data.ExtendedProperties["Error"].ToString() },
                            Header = "ERROR",
                            Owner = Application.Current.MainWindow
                        });
                        this.Is_BusyModel.SetBusyIndicator(false);
                        return;
                    }

                    // This is reached after a loaded table, and also when no table and no error
                    // came back. It marks the plan as unsaved and passes the plan and model on to
                    // the mapping step.
                    Test_Plan.Has_UnsavedData = true;
                    this.CurrentStep_Mapping.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.TestPlan, Test_Plan);
                    this.CurrentStep_Mapping.Parameters.SetParameterValue(Selvivik.Entities.ConstantNames.DataCompareModel, DataCompare_Model);
                    // The rows read make the test case's main tables, which the query builder and
                    // the mapping read their columns from.
                    CreateMainTables();
                });
            }, 256 * 1024);
            // As a background thread it does not keep the process alive when the application
            // closes.
            th.IsBackground = true;
            System.Threading.Thread Busythread = th;
            Busythread.Start();
        }

        /// <summary>
        /// The method contains no await, so it runs to completion synchronously on the caller's
        /// thread. A null Target_Query throws at Trim, and the outer catch logs it. A blank query
        /// does nothing.
        /// </summary>
        public async System.Threading.Tasks.Task Connect2TargetBI()
        {
            try
            {
                DataSet dr_data = new DataSet();
                if (DataCompare_Model.Target_Query.Trim() != "")
                {
                    try
                    {
                        // Query errors are swallowed here, which leaves dr_data as the empty
                        // DataSet created above.
                        dr_data = DBHelper.ExecuteTargetQuery(DataCompare_Model.DBCONN_ID_TWO, DataCompare_Model.Target_Query, DataCompare_Model.Target_Name);
                    }
                    catch
                    {
                    }

                    // With no tables, for example after a failed query, the model's table is left
                    // unchanged.
                    if (dr_data != null && dr_data.Tables.Count > 0)
                    {
                        DataCompare_Model.Target_DataTable = dr_data.Tables[0];
                        if (dr_data.Tables[0] != null)
                        {
                            foreach (DataColumn dc in dr_data.Tables[0].Columns)
                            {
                                // Trimming removes the extra spaces around column names, matching
                                // what Get_DataFromServer does.
                                dc.ColumnName = dc.ColumnName.Trim();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
