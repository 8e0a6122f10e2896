/*
 * Compares a report run's target output with its benchmark and records the outcome in RunStatus,
 * Differences and Message, appending to Message rather than replacing it. After input checks,
 * tabular output of a non-CSV model is parsed into two DataTables. Their columns are aligned and
 * described by MappingColumn entries built from the run settings, loaded as text columns into two
 * tables of the current work schema's database, and compared with dialect-specific queries whose
 * counts decide pass or fail. PDF output is compared as extracted text or raw bytes, and any other
 * format goes through CompareExcelData. Both of those results are scanned for configured fail
 * strings and message codes.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Common;
using Selvivik.Entities;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Selvivik.Common.Data;
using System.Data.SQLite;
using Newtonsoft.Json;
using System.Windows;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Runs one whole comparison for the current model and returns nothing, so callers read the
        /// outcome from RunStatus, Differences and Message. Model and Settings are dereferenced
        /// inside the try, so a null one ends in the catch below as an Error.
        /// </summary>
        public void CompareReportData()
        {
            // Cleared by any failed input check below. Once it is false, the run stops at the flag
            // test before any data is parsed, keeping the status and messages those checks set.
            bool flag = true;
            try
            {
                // A positive CompareRowsCount from Settings is used as is; zero or a negative
                // value falls back to the MaxRowsCount config entry. If that entry does not parse
                // as an int, TryParse leaves rowsLimit at 0 (for example "abc" gives 0), and that
                // 0 is what the table reader receives.
                int rowsLimit = Settings.CompareRowsCount;
                if (rowsLimit <= 0)
                {
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rowsLimit);
                }

                // ToUpper uses the current culture, so "Data" or "data" also count as the tabular
                // format here. For any other format, a missing or empty benchmark and a missing or
                // empty target each append their own message code, so both codes appear when both
                // sides are missing.
                if (!this.Model.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    if (Model.BenchmarkData == null || this.Model.BenchmarkData.Length <= 0)
                    {
                        RunStatus = EStatus.Error;
                        Message += (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV255")).ToString();
                        Differences = EStatus.NotFound;
                        flag = false;
                    }

                    if (TargetData == null || TargetData.Length <= 0)
                    {
                        RunStatus = EStatus.Error;
                        Message += (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV254")).ToString();
                        Differences = EStatus.NotFound;
                        flag = false;
                    }
                }
                else if (this.Model.ModelType != BIModelType.Csv && !this.Model.SelectedFormat.Equals("DATA", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (this.Model.BenchmarkData == null || this.Model.BenchmarkData.Length <= 0)
                    {
                        if (!Message.Contains((GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229")).ToString()))
                        {
                            bool emptyDataAsWarn = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out emptyDataAsWarn);
                            if (emptyDataAsWarn)
                            {
                                RunStatus = EStatus.Warning;
                                Message = Message + System.Environment.NewLine + string.Format("Empty Data returned from Benchmark : {0} ", this.Model.Name);
                                Differences = EStatus.No_Differences;
                                flag = false;
                            }
                            else
                            {
                                RunStatus = EStatus.Error;
                                Message = Message + System.Environment.NewLine + string.Format("Empty Data returned from Benchmark : {0} ", this.Model.Name);
                                Differences = EStatus.NotFound;
                                flag = false;
                            }
                        }
                        else
                        {
                            RunStatus = EStatus.Error;
                            Message += (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV255")).ToString();
                            Differences = EStatus.NotFound;
                            flag = false;
                        }
                    }

                    if (TargetData == null || TargetData.Length <= 0)
                    {
                        if (!Message.Contains((GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229")).ToString()))
                        {
                            bool emptyDataAsWarn = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out emptyDataAsWarn);
                            if (emptyDataAsWarn)
                            {
                                RunStatus = EStatus.Warning;
                                Message = Message + System.Environment.NewLine + string.Format("Empty Data returned from Run : {0} ", this.Model.Name);
                                Differences = EStatus.No_Differences;
                                flag = false;
                            }
                            else
                            {
                                RunStatus = EStatus.Error;
                                Message = Message + System.Environment.NewLine + string.Format("Empty Data returned from Run : {0} ", this.Model.Name);
                                Differences = EStatus.NotFound;
                                flag = false;
                            }
                        }
                        else
                        {
                            RunStatus = EStatus.Error;
                            Message += (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV254")).ToString();
                            Differences = EStatus.NotFound;
                            flag = false;
                        }
                    }
                }
                // Reached on every path, so an access error on the model stops the run even when
                // both inputs are present. RunStatus is set to Error first, so the second test
                // below always holds and the 0xBIV254 message is appended on each pass through
                // this block; the 0xBIV255 message is added only for an access error.
                if (this.Model.Access == EStatus.Error || RunStatus == EStatus.Error)
                {
                    RunStatus = EStatus.Error;
                    if (this.Model.Access == EStatus.Error)
                    {
                        Message += (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV255")).ToString();
                    }
                    if (RunStatus == EStatus.Error)
                    {
                        Message += (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV254")).ToString();
                    }
                    Differences = EStatus.NotFound;
                    flag = false;
                }

                // check if the data is empty
                if (this.Model.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    // Only the case where both sides are empty is settled here, and it returns at
                    // once; with just one side empty the run goes on past this block.
                    // EmptyDataAsWarning decides the outcome: true gives Warning with
                    // No_Differences, while false or an unparsable value gives Error with
                    // NotFound.
                    if (this.Model.BenchmarkData == null || this.Model.BenchmarkData.Length <= 0)
                    {
                        if (TargetData == null || TargetData.Length <= 0)
                        {
                            bool emptyDataAsWarn = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out emptyDataAsWarn);
                            if (emptyDataAsWarn)
                            {
                                RunStatus = EStatus.Warning;
                                Message = Message + System.Environment.NewLine + string.Format("Empty Data returned from Benchmark and Run : {0} ", this.Model.Name);
                                Differences = EStatus.No_Differences;
                                flag = false;
                            }
                            else
                            {
                                RunStatus = EStatus.Error;
                                Message = Message + System.Environment.NewLine + string.Format("Empty Data returned from Benchmark and Run : {0} ", this.Model.Name);
                                Differences = EStatus.NotFound;
                                flag = false;
                            }
                            // Returning here skips the flag test and all parsing, keeping the
                            // status just set.
                            return;
                        }
                    }
                }
                // Stops after any failed check above, leaving the status and messages they set
                // unchanged.
                if (!flag)
                {
                    return;
                }
                // Tabular output of a non-CSV model is compared through database tables.
                // Everything else, including the DATA format of a CSV model, goes to the file
                // comparisons in the else branch.
                if (this.Model.SelectedFormat.ToUpper().Equals("DATA") && this.Model.ModelType != BIModelType.Csv)
                {
                    Selvivik.Data.Csv csv = new Selvivik.Data.Csv();

                    // Both byte arrays are read with the same arguments and the same rowsLimit, so
                    // the two tables are built the same way before their columns are aligned.
                    var src_data_Table = ByteDataHelper.ReadToDataTable(this.Model.BenchmarkData, rowsLimit, true, false, ".csv");

                    var trg_data_Table = ByteDataHelper.ReadToDataTable(TargetData, rowsLimit, true, false, ".csv");

                    // Commas in source column names become underscores. If the new name already
                    // exists, digits are appended cumulatively until it is free: "a,b" becomes
                    // "a_b", then "a_b0" if that is taken, then "a_b01", and so on.
                    foreach (DataColumn dc in src_data_Table.Columns)
                    {
                        var updatedColumn = dc.ColumnName.Replace(",", "_");
                        if (updatedColumn != dc.ColumnName)
                        {
                            int i = 0;
                            while (src_data_Table.Columns.Contains(updatedColumn))
                            {
                                updatedColumn = updatedColumn + i;
                                i++;
                            }
                            dc.ColumnName = updatedColumn;
                        }
                    }
                    // Same renaming for the target table, done independently, so a header gets the
                    // same new name on both sides only when the same collisions occur in each
                    // table.
                    foreach (DataColumn dc in trg_data_Table.Columns)
                    {
                        var updatedColumn = dc.ColumnName.Replace(",", "_");
                        if (updatedColumn != dc.ColumnName)
                        {
                            int i = 0;
                            while (trg_data_Table.Columns.Contains(updatedColumn))
                            {
                                updatedColumn = updatedColumn + i;
                                i++;
                            }
                            dc.ColumnName = updatedColumn;
                        }
                    }


                    // When the template database file exists, a copy named after the test plan id
                    // and test case id is made once and reused; plan 7 and test case 42 give
                    // SelvivikSQLLite7_42.db. An existing copy is never overwritten, and nothing
                    // is copied when the template is absent.
                    var src_dbPath = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite.db").ToString();
                    if (File.Exists(src_dbPath))
                    {
                        var targetDbPath = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + Test_Plan.Id + "_" + this.Model.TestCaseId + ".db").ToString();
                        if (!File.Exists(targetDbPath))
                        {
                            File.Copy(src_dbPath, targetDbPath);
                        }
                    }

                    // Table names depend only on the test case id, so 42 gives T_42_SRC and
                    // T_42_TRG. A rerun of the same test case therefore drops and recreates the
                    // same two tables.
                    Source_Table_Name = "T_" + this.Model.TestCaseId + "_SRC";
                    Target_Table_Name = "T_" + this.Model.TestCaseId + "_TRG";

                    MappingColumnCollection updatedSrcMappingColumns = new MappingColumnCollection();
                    MappingColumnCollection updatedTrgMappingColumns = new MappingColumnCollection();
                    MappingColumn mappingColumn = null;

                    // Intersect keeps the source's column objects, in source order, for the
                    // columns DataColumnComparer pairs up. Each one is looked up by that name in
                    // both tables and moved to the same leading position, so the shared columns
                    // sit at positions 0 to n-1 on both sides in the same order.
                    var matchedcolList = src_data_Table.Columns.Cast<DataColumn>().ToList().Intersect(trg_data_Table.Columns.Cast<DataColumn>().ToList(), new DataColumnComparer()).Select(r => r.ColumnName).ToArray();

                    int i1 = 0;
                    foreach (var mclStr in matchedcolList)
                    {
                        var src_col = src_data_Table.Columns[mclStr];

                        var trg_col = trg_data_Table.Columns[mclStr];
                        src_col.SetOrdinal(i1);
                        trg_col.SetOrdinal(i1);
                        i1++;
                    }

                    // After the shared columns, the table with fewer columns is adjusted so both
                    // end with the same count. When the target is wider, the source gets a new
                    // column for each extra target position, named like that target column or
                    // suffixed with its index if the name is taken. A source of 3 and a target of
                    // 5 add columns for target positions 3 and 4, which hold no values for
                    // existing rows.
                    if (trg_data_Table.Columns.Count > src_data_Table.Columns.Count)
                    {
                        for (int i = src_data_Table.Columns.Count; i < trg_data_Table.Columns.Count; i++)
                        {
                            if (!src_data_Table.Columns.Contains(trg_data_Table.Columns[i].ColumnName))
                            {
                                src_data_Table.Columns.Add(new DataColumn(trg_data_Table.Columns[i].ColumnName));

                            }
                            else
                            {
                                src_data_Table.Columns.Add(new DataColumn(trg_data_Table.Columns[i].ColumnName + "_" + i));

                            }
                        }
                    }
                    else if (src_data_Table.Columns.Count > trg_data_Table.Columns.Count)
                    {
                        // When the source is wider, its columns beyond the target's count are
                        // collected first and removed afterwards, since removing inside the index
                        // loop would shift the later columns. Source 6 and target 4 remove source
                        // positions 4 and 5. Shared columns sit at the front and number at most
                        // the target's count, so none of them is removed.
                        var srccolcount = src_data_Table.Columns.Count;
                        var srccolstoremove = new List<DataColumn>();
                        for (int i = trg_data_Table.Columns.Count; i < srccolcount; i++)
                        {
                            srccolstoremove.Add(src_data_Table.Columns[i]);
                        }
                        foreach (var srccol in srccolstoremove)
                        {
                            src_data_Table.Columns.Remove(srccol);
                        }
                    }
                    if (src_data_Table == null)
                    {
                        Message += "No Data Returned for Benchmark";
                        RunStatus = EStatus.Error;
                        return;
                    }

                    if (trg_data_Table == null)
                    {
                        Message += "No Data Returned for Target";
                        RunStatus = EStatus.Error;
                        return;
                    }
                    // Builds one MappingColumn per source column after alignment, so padded
                    // columns get entries too.
                    foreach (DataColumn dc in src_data_Table.Columns)
                    {
                        mappingColumn = new MappingColumn();
                        mappingColumn.Column_Name = dc.ColumnName;
                        // An entry qualifies when its MAPPED_TYPE equals the column's .NET type
                        // name, when it is System.Int32 and the column is Int64 or Single, or
                        // whenever it is System.DateTime, whatever the column type. The first
                        // qualifying entry in collection order supplies DataType, and STRING is
                        // used only when none qualifies.
                        var dtype1 = mappingColumn.Column_DataTypeCollection.Where(r => (dc.DataType != null ? (dc.DataType.ToString().Equals(r.MAPPED_TYPE) ? true : (r.MAPPED_TYPE.Equals("System.Int32") && (dc.DataType.ToString().Equals("System.Int64") || dc.DataType.ToString().Equals("System.Single"))) || (r.MAPPED_TYPE.Equals("System.DateTime"))) : false)).FirstOrDefault();

                        if (dtype1 != null)
                        {
                            mappingColumn.DataType = dtype1.DATATYPE;
                        }
                        else
                        {
                            mappingColumn.DataType = "STRING";
                        }
                        mappingColumn.Column_Format = "NONE";
                        // Run settings are matched on trimmed, case-insensitive names, and the
                        // first match wins. A match renames the DataTable column itself to
                        // SpecialisedColumnName, so that name is what the naming, table creation
                        // and upload below see. If it equals another column's name in the same
                        // table, the rename throws and the run ends in the catch.
                        var settings = this.Model.Run_Settings.Where(r => r.Column_Name.Trim().ToUpper().Equals(dc.ColumnName.Trim().ToUpper())).FirstOrDefault();

                        bool isPrimaryKey = false;
                        bool isIntegerColumn = false;
                        bool isMapped = true;

                        if (settings != null)
                        {
                            dc.ColumnName = settings.SpecialisedColumnName;
                            mappingColumn.Column_Name = dc.ColumnName;

                            // Each value is parsed from its text. Anything other than "true" or
                            // "false" in some casing parses as false, so an unparsable Is_Mapped
                            // overrides the true default.
                            bool.TryParse(settings.Is_Primary.ToString(), out isPrimaryKey);
                            bool.TryParse(settings.Is_Integer.ToString(), out isIntegerColumn);
                            bool.TryParse(settings.Is_Mapped.ToString(), out isMapped);

                            // Only integer columns keep a variance percentage, and it must parse
                            // as an int: "15" gives 15, while "12.5" or an empty value give 0.
                            // Non-integer columns with a setting get 0.
                            if (isIntegerColumn)
                            {
                                int cp = 0;
                                int.TryParse(settings.Var_Percentage.ToString(), out cp);
                                try
                                {
                                    if (Convert.ToInt32(cp) == 0)
                                    {
                                        mappingColumn.Var_Percentage = 0;
                                    }
                                    else
                                    {
                                        mappingColumn.Var_Percentage = Convert.ToInt32(cp);
                                    }
                                }
                                catch
                                {
                                    mappingColumn.Var_Percentage = 0;
                                }
                            }
                            else
                            {
                                mappingColumn.Var_Percentage = 0;
                            }
                        }
                        // A column with no run setting ends up mapped and not a join column, with
                        // Var_Percentage left at whatever MappingColumn starts with.
                        mappingColumn.Is_Mapped = isMapped;
                        mappingColumn.Is_Join = isPrimaryKey;
                        updatedSrcMappingColumns.Add(mappingColumn);
                    }

                    // Mirrors the source loop for the target table against the same Run_Settings,
                    // so one setting row applies to a given column name on both sides.
                    foreach (DataColumn dc in trg_data_Table.Columns)
                    {
                        mappingColumn = new MappingColumn();
                        mappingColumn.Column_Name = dc.ColumnName;
                        var dtype2 = mappingColumn.Column_DataTypeCollection.Where(r => (dc.DataType != null ? (dc.DataType.ToString().Equals(r.MAPPED_TYPE) ? true : (r.MAPPED_TYPE.Equals("System.Int32") && (dc.DataType.ToString().Equals("System.Int64") || dc.DataType.ToString().Equals("System.Single"))) || (r.MAPPED_TYPE.Equals("System.DateTime"))) : false)).FirstOrDefault();


                        if (dtype2 != null)
                        {
                            mappingColumn.DataType = dtype2.DATATYPE;
                        }
                        else
                        {
                            mappingColumn.DataType = "STRING";
                        }
                        mappingColumn.Column_Format = "NONE";
                        var settings = this.Model.Run_Settings.Where(r => r.Column_Name.Trim().ToUpper().Equals(dc.ColumnName.Trim().ToUpper())).FirstOrDefault();
                        bool isPrimaryKey = false;
                        bool isIntegerColumn = false;
                        // Target columns with no run setting default to mapped, as source columns
                        // do, so an unconfigured column is part of both selections.
                        bool isMapped = true;
                        if (settings != null)
                        {
                            dc.ColumnName = settings.SpecialisedColumnName;
                            mappingColumn.Column_Name = dc.ColumnName;
                            bool.TryParse(settings.Is_Primary.ToString(), out isPrimaryKey);
                            bool.TryParse(settings.Is_Integer.ToString(), out isIntegerColumn);
                            bool.TryParse(settings.Is_Mapped.ToString(), out isMapped);

                            if (isIntegerColumn)
                            {
                                int cp = 0;
                                int.TryParse(settings.Var_Percentage.ToString(), out cp);
                                try
                                {
                                    if (Convert.ToInt32(cp) == 0)
                                    {
                                        mappingColumn.Var_Percentage = 0;
                                    }
                                    else
                                    {
                                        mappingColumn.Var_Percentage = Convert.ToInt32(cp);
                                    }
                                }
                                catch
                                {
                                    mappingColumn.Var_Percentage = 0;
                                }
                            }
                            else
                            {
                                mappingColumn.Var_Percentage = 0;
                            }
                        }
                        mappingColumn.Is_Mapped = isMapped;
                        mappingColumn.Is_Join = isPrimaryKey;
                        updatedTrgMappingColumns.Add(mappingColumn);
                    }

                    // The mapping collections are serialized with XmlHelper, and the selections
                    // below are built from the deserialized results rather than from the
                    // collections filled above.
                    var updatedSrcMappingColumnsStr = (Selvivik.Common.Helper.XmlHelper.Serialize(updatedSrcMappingColumns));
                    var updatedSrcMappingColumnsStr2 = updatedSrcMappingColumnsStr;
                    var updatedSrcMappingColumnsStr3 = (Selvivik.Common.Helper.XmlHelper.Serialize(updatedTrgMappingColumns));
                    var updatedTrgMappingColumnsStr2 = updatedSrcMappingColumnsStr3;


                    var col_mappings = new MappingColumnCollection(Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(updatedSrcMappingColumnsStr2));
                    var ColumnMapping_One = new MappingColumnCollection(col_mappings.Where(r => r.Is_Mapped));
                    var join_col_mappings = new MappingColumnCollection(col_mappings.Where(r => r.Is_Join));


                    // Columns marked as join or mapped form the selection; only these get column
                    // definitions and query entries below.
                    var col_mappings_1 = new MappingColumnCollection(col_mappings.Where(r => r.Is_Join || r.Is_Mapped));

                    var col_mappings2 = new MappingColumnCollection(Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(updatedTrgMappingColumnsStr2));
                    var ColumnMapping_Two = new MappingColumnCollection(col_mappings2.Where(r => r.Is_Mapped));
                    var join_col_mappings2 = new MappingColumnCollection(col_mappings2.Where(r => r.Is_Join));

                    var col_mappings_2 = new MappingColumnCollection(col_mappings2.Where(r => r.Is_Join || r.Is_Mapped));


                    var bytesSrc = System.Text.Encoding.UTF8.GetBytes(ConvertDatatableToXML(src_data_Table));
                    var bytesTrg = System.Text.Encoding.UTF8.GetBytes(ConvertDatatableToXML(trg_data_Table));


                    var src_col_strings = new Dictionary<string, string>();
                    var trg_col_strings = new Dictionary<string, string>();
                    var insert_columns = String.Empty;
                    var insert_columns2 = String.Empty;
                    Dictionary<string, string> srcColsDict = new Dictionary<string, string>();
                    Dictionary<string, string> trgColsDict = new Dictionary<string, string>();
                    // Each column's name in the database table comes from GetUpdatedColumn, which
                    // is given the full list of names in its table. When that name was already
                    // assigned to an earlier column, underscores are trimmed from its ends and the
                    // index appended, so a result of "A_B_" at index 3 becomes "A_B_3". The
                    // dictionary maps the DataTable name to this table name.
                    for (int i = 0; i < src_data_Table.Columns.Count; i++)
                    {
                        var srcCol = src_data_Table.Columns[i];
                        var updatedColumn = GetUpdatedColumn(srcCol.ColumnName, src_data_Table.Columns.Cast<DataColumn>().ToList().Select(r => r.ColumnName).ToList());
                        if (src_col_strings.ContainsValue(updatedColumn))
                        {
                            updatedColumn = updatedColumn.Trim('_');
                            updatedColumn = updatedColumn + "_" + i;
                        }
                        src_col_strings.Add(srcCol.ColumnName, updatedColumn);

                    }
                    // Same naming for the target columns, kept in a separate dictionary.
                    for (int i = 0; i < trg_data_Table.Columns.Count; i++)
                    {
                        var srcCol = trg_data_Table.Columns[i];

                        var updatedColumn = GetUpdatedColumn(srcCol.ColumnName, trg_data_Table.Columns.Cast<DataColumn>().ToList().Select(r => r.ColumnName).ToList());
                        if (trg_col_strings.ContainsValue(updatedColumn))
                        {
                            updatedColumn = updatedColumn.Trim('_');
                            updatedColumn = updatedColumn + "_" + i;
                        }
                        trg_col_strings.Add(srcCol.ColumnName, updatedColumn);

                    }


                    // The {0} placeholder receives the column definition list built below.
                    var src_create_cmd = "Create Table " + Source_Table_Name + " ( {0} )";
                    var trg_create_cmd = "Create Table " + Target_Table_Name + " ( {0} )";


                    var currentworkschema = TreeModelData.Instance.CurrentWorkschema;
                    var typeStr = string.Empty;
                    var src_columns = string.Empty;
                    var trg_columns = string.Empty;
                    // Every column is created with one text type for the connection's dialect, so
                    // values are stored and compared as text. Only these three dialects append
                    // column definitions below; for any other connection type the lists stay
                    // empty, and the column check further down ends the run with an Error.
                    if (currentworkschema.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                    {
                        typeStr = "TEXT";
                    }
                    else if (currentworkschema.DBType_Connection == SupportedDBType_Connection.Oracle)
                    {
                        typeStr = "VARCHAR2(4000)";
                    }
                    else if (currentworkschema.DBType_Connection == SupportedDBType_Connection.SqlServer)
                    {
                        typeStr = "NVARCHAR(MAX)";
                    }

                    foreach (var sr in col_mappings_1)
                    {
                        // insert_columns collects the mapping names unchanged, while the
                        // definition uses the name from src_col_strings, looked up
                        // case-insensitively. Identifiers are quoted for the dialect with any
                        // embedded quote doubled: PostgreSQL and Oracle use double quotes, so a"b
                        // becomes "a""b", and SQL Server uses brackets, so a]b becomes [a]]b].
                        insert_columns += sr.Column_Name + ",";
                        var newsColName = sr.Column_Name.Trim();
                        try
                        {
                            newsColName = src_col_strings.Where(r => r.Key.ToUpper().Equals(sr.Column_Name.Trim().ToUpper())).FirstOrDefault().Value;
                        }
                        catch { }
                        if (currentworkschema.DBType_Connection == SupportedDBType_Connection.Oracle)
                        {
                            src_columns += "\"" + newsColName.Replace("\"", "\"\"") + "\" " + typeStr + ", ";

                        }
                        else if (currentworkschema.DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            src_columns += "[" + newsColName.Replace("]", "]]") + "] " + typeStr + ", ";

                        }
                        else if (currentworkschema.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {
                            src_columns += "\"" + newsColName.Replace("\"", "\"\"") + "\" " + typeStr + ", ";

                        }
                        // Pairs each table column with its type for the bulk upload. Add throws if
                        // the same name is added twice.
                        srcColsDict.Add(newsColName, typeStr);

                    }

                    // Same definition building for the target selection, using trg_col_strings.
                    foreach (var sr in col_mappings_2)
                    {
                        insert_columns2 += sr.Column_Name + ",";
                        var newsColName = sr.Column_Name.Trim();
                        try
                        {
                            newsColName = trg_col_strings.Where(r => r.Key.ToUpper().Equals(sr.Column_Name.Trim().ToUpper())).FirstOrDefault().Value;
                        }
                        catch { }
                        if (currentworkschema.DBType_Connection == SupportedDBType_Connection.Oracle)
                        {
                            trg_columns += "\"" + newsColName.Replace("\"", "\"\"") + "\" " + typeStr + ", ";

                        }
                        else if (currentworkschema.DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            trg_columns += "[" + newsColName.Replace("]", "]]") + "] " + typeStr + ", ";

                        }
                        else if (currentworkschema.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {
                            trg_columns += "\"" + newsColName.Replace("\"", "\"\"") + "\" " + typeStr + ", ";

                        }
                        trgColsDict.Add(newsColName, typeStr);
                    }

                    // Each definition ends with ", ", so after Trim the list ends in a comma,
                    // which is cut: "[A] NVARCHAR(MAX), [B] NVARCHAR(MAX), " becomes "[A]
                    // NVARCHAR(MAX), [B] NVARCHAR(MAX)". The name lists lose their last comma the
                    // same way.
                    if (src_columns.Trim().EndsWith(","))
                    {
                        src_columns = src_columns.Trim().Substring(0, src_columns.Trim().Length - 1);
                    }
                    if (trg_columns.Trim().EndsWith(","))
                    {
                        trg_columns = trg_columns.Trim().Substring(0, trg_columns.Trim().Length - 1);
                    }
                    if (insert_columns.Trim().EndsWith(","))
                    {
                        insert_columns = insert_columns.Trim().Substring(0, insert_columns.Trim().Length - 1);
                    }
                    if (insert_columns2.Trim().EndsWith(","))
                    {
                        insert_columns2 = insert_columns2.Trim().Substring(0, insert_columns2.Trim().Length - 1);
                    }

                    // On PostgreSQL with columns A and B for test case 42, this yields Create
                    // Table T_42_SRC ( "A" TEXT, "B" TEXT ).
                    src_create_cmd = string.Format(src_create_cmd, src_columns);
                    trg_create_cmd = string.Format(trg_create_cmd, trg_columns);

                    // An empty definition list, caused by no join or mapped column or by an
                    // unsupported connection type, stops the run before any table is dropped or
                    // created.
                    if (string.IsNullOrEmpty(src_columns.Trim()))
                    {
                        Message += "Unable to get source columns";
                        Logger4Net.Write(LogLevel.Error, Message);
                        RunStatus = EStatus.Error;
                        Differences = EStatus.NotFound;
                        return;
                    }
                    if (string.IsNullOrEmpty(trg_columns.Trim()))
                    {
                        Message += "Unable to get target columns";
                        Logger4Net.Write(LogLevel.Error, Message);
                        RunStatus = EStatus.Error;
                        Differences = EStatus.NotFound;
                        return;
                    }
                    var src_col_Insert_List = insert_columns.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    var trg_col_Insert_List = insert_columns2.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                    var src_col_names = src_data_Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
                    var trg_col_names = trg_data_Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();

                    try
                    {
                        // Old tables for this test case are dropped first, and any failure, such
                        // as a table that does not exist yet, is ignored.
                        DropTable("Drop Table " + Source_Table_Name, currentworkschema, this.Model.TestCaseId, Test_Plan.Id);
                        DropTable("Drop Table " + Target_Table_Name, currentworkschema, this.Model.TestCaseId, Test_Plan.Id);
                    }
                    catch
                    {

                    }
                    // Each table is created even when its DataTable has no rows, so both tables
                    // exist for the queries. Rows are bulk uploaded only when present, together
                    // with the column-to-type map built above.
                    CreateTable(src_create_cmd, currentworkschema, this.Model.TestCaseId, Test_Plan.Id);
                    if (src_data_Table.Rows.Count > 0)
                    {
                        DBManager.BulkUploadData(currentworkschema, src_data_Table, Source_Table_Name, this.Model.TestCaseId, Test_Plan.Id, srcColsDict);
                    }

                    CreateTable(trg_create_cmd, currentworkschema, this.Model.TestCaseId, Test_Plan.Id);
                    if (trg_data_Table.Rows.Count > 0)
                    {
                        DBManager.BulkUploadData(currentworkschema, trg_data_Table, Target_Table_Name, this.Model.TestCaseId, Test_Plan.Id, trgColsDict);
                    }

                    var selectedCols_one = new MappingColumnCollection(col_mappings_1);

                    var selectedCols_two = new MappingColumnCollection(col_mappings_2);

                    // Each selected mapping's name is switched to its table column name from the
                    // naming dictionaries, so the generated queries refer to the columns that were
                    // actually created.
                    foreach (var mc in selectedCols_one)
                    {
                        var src_col_name = mc.Column_Name.Trim();
                        try
                        {
                            src_col_name = src_col_strings.Where(r => r.Key.ToUpper().Equals(mc.Column_Name.Trim().ToUpper())).FirstOrDefault().Value;
                        }
                        catch { }
                        mc.Column_Name = src_col_name;
                    }
                    foreach (var mc in selectedCols_two)
                    {
                        var trg_col_name = mc.Column_Name.Trim();
                        try
                        {
                            trg_col_name = trg_col_strings.Where(r => r.Key.ToUpper().Equals(mc.Column_Name.Trim().ToUpper())).FirstOrDefault().Value;
                        }
                        catch { }
                        mc.Column_Name = trg_col_name;
                    }

                    var queryData = new Queries();
                    // For each dialect the duplicate queries are built and run first. Their result
                    // tells the main query generator whether duplicates exist, and the duplicate
                    // queries are kept on the result only in that case.
                    if (currentworkschema.DBType_Connection == SupportedDBType_Connection.SqlServer)
                    {

                        var resultQueries = GenerateSqlServerDuplicateQueries(this, selectedCols_one, selectedCols_two);
                        var is_duplicate = GetDuplicateCount(this, resultQueries);
                        queryData = GenerateSqlServerQueries(this, selectedCols_one, selectedCols_two, is_duplicate);
                        if (is_duplicate)
                        {
                            queryData.DuplicateQuerySource = resultQueries.DuplicateQuerySource;
                            queryData.DuplicateQueryTarget = resultQueries.DuplicateQueryTarget;
                        }
                    }
                    else if (currentworkschema.DBType_Connection == SupportedDBType_Connection.Oracle)
                    {
                        var resultqueries = GenerateOracleDuplicateQueries(this, selectedCols_one, selectedCols_two);
                        var is_duplicate = GetDuplicateCount(this, resultqueries);
                        queryData = GenerateOracleQueries(this, selectedCols_one, selectedCols_two,
                            is_duplicate);
                        if (is_duplicate)
                        {
                            queryData.DuplicateQuerySource = resultqueries.DuplicateQuerySource;
                            queryData.DuplicateQueryTarget = resultqueries.DuplicateQueryTarget;
                        }
                    }
                    else if (currentworkschema.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                    {
                        var resultQueries = GeneratePostgresDuplicateQueries(this, selectedCols_one, selectedCols_two);
                        var is_duplicate = GetDuplicateCount(this, resultQueries);
                        queryData = GeneratePostgresQueries(this, selectedCols_one, selectedCols_two, is_duplicate);
                        if (is_duplicate)
                        {
                            queryData.DuplicateQuerySource = resultQueries.DuplicateQuerySource;
                            queryData.DuplicateQueryTarget = resultQueries.DuplicateQueryTarget;
                        }
                    }


                    // The generated queries are stored on this model, and ExecuteDifferenceQueries
                    // then runs against the work schema. The count properties tested below are
                    // read only after that call and the save.
                    Only_In_Src_Query = queryData.OnlyAQuery;
                    Only_In_Target_Query = queryData.OnlyBQuery;
                    Data_Diff_Query = queryData.DifferenceQuery;
                    Matched_Data_Query = queryData.MatchedQuery;
                    DuplicateQuerySource = queryData.DuplicateQuerySource;
                    DuplicateQueryTarget = queryData.DuplicateQueryTarget;

                    ExecuteDifferenceQueries(currentworkschema);
                    // A TcRunId of 0 saves a new run record, and any other value updates the
                    // existing one. RunStatus and Differences are assigned only after this save.
                    if (TcRunId == 0)
                    {
                        SaveTestCaseRun(this, Test_Plan.BIModel, Test_Plan);
                    }
                    else
                    {
                        Selvivik.CommonControls.ViewModel.RunHistoryViewModel.ReportUpdateTestCaseRun(this, Test_Plan.BIModel, Test_Plan);
                    }

                    // Any row found only in the source, only in the target, or differing on key
                    // fails the run. Without such rows, data on either side with no matched rows
                    // also fails, for example all three counts at 0, 5 source rows and
                    // MATCHED_VAL_Count 0. The run passes when there are no differences and either
                    // some rows matched or both tables are empty.
                    if ((ONLY_IN_SRC_Count + ONLY_IN_TGT_Count + KEY_DATA_DIFF_Count) > 0)
                    {
                        RunStatus = EStatus.Fail;
                        Differences = EStatus.Differences_Found;
                    }
                    else
                    {
                        if ((src_data_Table.Rows.Count > 0 || trg_data_Table.Rows.Count > 0) && MATCHED_VAL_Count == 0)
                        {
                            RunStatus = EStatus.Fail;
                            Differences = EStatus.Differences_Found;

                        }
                        else
                        {
                            RunStatus = EStatus.Pass;
                            Differences = EStatus.No_Differences;
                        }
                    }
                    try
                    {
                        var purgeTables = false;
                        // When PurgeTablesAfterDiffCalculation parses as true, both tables are
                        // dropped after the outcome is known; false or an unparsable value keeps
                        // them. Errors here are ignored and do not change the outcome.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PurgeTablesAfterDiffCalculation"].ToString(), out purgeTables);
                        if (purgeTables)
                        {
                            DropTable("Drop Table " + Source_Table_Name, currentworkschema, this.Model.TestCaseId, Test_Plan.Id);
                            DropTable("Drop Table " + Target_Table_Name, currentworkschema, this.Model.TestCaseId, Test_Plan.Id);
                        }


                    }
                    catch
                    {

                    }

                }
                else
                {
                    // Only the exact, case-sensitive format "PDF" gets the PDF comparison; every
                    // other format reaching this branch is handled by CompareExcelData.
                    if (this.Model.SelectedFormat.Equals("PDF"))
                    {
                        var pdfResult = string.Empty;
                        var isHTMLCOntent = false;
                        var srcHTMLString = string.Empty;
                        var trgHTMLString = string.Empty;
                        // Both sides are also decoded as UTF-8 text, which serves as the fallback
                        // when PDF text extraction returns nothing.
                        using (var sr = new StreamReader(new MemoryStream(this.Model.BenchmarkData), Encoding.UTF8))
                        {
                            srcHTMLString = sr.ReadToEnd();
                        }
                        using (StreamReader sr = new StreamReader(new MemoryStream(TargetData), Encoding.UTF8))
                        {
                            trgHTMLString = sr.ReadToEnd();
                        }
                        var src_RemoveHTML = PDFText.GetTextFromPDF(this.Model.BenchmarkData);
                        if (string.IsNullOrEmpty(src_RemoveHTML))
                        {
                            src_RemoveHTML = srcHTMLString;
                        }
                        var trg_RemoveHTML = PDFText.GetTextFromPDF(this.TargetData);
                        if (string.IsNullOrEmpty(trg_RemoveHTML))
                        {
                            trg_RemoveHTML = trgHTMLString;
                        }

                        // A hit from CheckPDFErrors on either side's text sets a flag that is
                        // applied last, after the normal verdict.
                        if (Selvivik.Entities.CheckHtml.CheckPDFErrors(src_RemoveHTML) || Selvivik.Entities.CheckHtml.CheckPDFErrors(trg_RemoveHTML))
                        {
                            isHTMLCOntent = true;
                        }

                        var useLatestComparison = false;
                        // When UseLatestCodeUpgradePDF is true, the extracted or fallback text is
                        // compared; false or an unparsable value compares the raw byte arrays with
                        // ComparePdfDataold.
                        bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["UseLatestCodeUpgradePDF"].ToString(), out useLatestComparison);

                        if (useLatestComparison)
                        {
                            pdfResult = ComparePDFData(src_RemoveHTML, trg_RemoveHTML);
                        }
                        else
                        {
                            pdfResult = ComparePdfDataold(this.Model.BenchmarkData, this.TargetData);
                        }
                        Logger4Net.Write(LogLevel.Trace, "Compare PDF result:" + pdfResult);
                        var isFailed = false;
                        // PDFComparisonFailStrings is a comma-separated list matched as
                        // case-insensitive substrings of the result, and the first hit is enough.
                        // Empty entries are dropped, so a trailing comma adds no empty pattern
                        // that would match everything.
                        var failStrings = ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var failString in failStrings)
                        {
                            if (pdfResult.ToLower().Contains(failString.ToLower()))
                            {
                                isFailed = true;
                                break;
                            }
                        }
                        // The checks run in order. A result containing the 0xBIV230 message is an
                        // Error with Differences None, a fail-string hit is a Fail, and anything
                        // else, including an empty result, is a Pass.
                        if (!String.IsNullOrEmpty(pdfResult) && pdfResult.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString()))
                        {
                            Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                            RunStatus = EStatus.Error;
                            Differences = EStatus.None;
                        }
                        else if (!String.IsNullOrEmpty(pdfResult) && isFailed != false)
                        {
                            Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                            RunStatus = EStatus.Fail;
                            Differences = EStatus.Differences_Found;
                        }
                        else
                        {
                            RunStatus = EStatus.Pass;
                            Differences = EStatus.No_Differences;

                        }

                        // This flag overrides whichever verdict was set above, including an Error,
                        // and turns it into a Fail with its own message appended.
                        if (isHTMLCOntent == true)
                        {
                            Message = Message + Environment.NewLine + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV374").ToString();
                            RunStatus = EStatus.Fail;
                            Differences = EStatus.Differences_Found;
                        }


                    }
                    else
                    {
                        // The whole comparison result is appended to Message before it is judged.
                        var excelresult = CompareExcelData(this.Model.BenchmarkData, TargetData);
                        Message += excelresult;
                        var isFailed = false;
                        // Uses the same PDFComparisonFailStrings entry and case-insensitive
                        // substring match as the PDF branch.
                        var failStrings = ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var failString in failStrings)
                        {
                            if (excelresult.ToLower().Contains(failString.ToLower()))
                            {
                                isFailed = true;
                                break;
                            }
                        }
                        // Checked in order: the 0xBIV230 message, then the 0xBIV367 message, each
                        // giving Error with Differences None; then a fail-string hit giving Fail;
                        // otherwise Pass, even for an empty result.
                        if (!String.IsNullOrEmpty(excelresult) && excelresult.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString()))
                        {
                            Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                            RunStatus = EStatus.Error;
                            Differences = EStatus.None;
                        }
                        else if (!String.IsNullOrEmpty(excelresult) && excelresult.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV367").ToString()))
                        {
                            Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV367").ToString();
                            RunStatus = EStatus.Error;
                            Differences = EStatus.None;
                        }
                        else if (!String.IsNullOrEmpty(excelresult) && isFailed != false)
                        {
                            Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                            RunStatus = EStatus.Fail;
                            Differences = EStatus.Differences_Found;
                        }
                        else
                        {
                            RunStatus = EStatus.Pass;
                            Differences = EStatus.No_Differences;

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above ends the run here. Logging, appending the
                // exception text and the switch to Error with Differences None all happen inside
                // the delegate passed to Dispatch, so they take effect when the dispatcher runs
                // it. The return inside only leaves the delegate.
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    Logger4Net.Write(LogLevel.Error, (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322")).ToString());
                    Logger4Net.WriteException(ex);
                    Message += ex.Message.ToString();
                    RunStatus = EStatus.Error;
                    Differences = EStatus.None;

                    return;
                });
            }
        }
    }
}
