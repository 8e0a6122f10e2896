/*
 * Compares a benchmark against a target result for a report test case and records the outcome in
 * the model's RunStatus, Differences and Message properties. Both inputs are checked first, and
 * any empty or errored input ends the run early. CSV data is loaded into two DataTables whose
 * columns are aligned and described as mapping columns from the run settings. Both tables are then
 * written to the current workschema's database, dialect-specific comparison queries are built, and
 * their result sets and counts are stored on the model. PDF data is reduced to text, compared by
 * one of two routines chosen by configuration, and judged against configured failure strings.
 * Message is only ever appended to, and any exception ends in an Error status set through
 * ApplicationDispatcher.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Runs one comparison for this test case, using Model.BenchmarkData as the benchmark side
        /// and TargetData as the run side. It returns nothing and reports only through properties:
        /// RunStatus (Error, Warning, Failed or Passed), Differences (Skipped, NO, YES or None),
        /// Message, and for CSV also the query strings, result data and counts. Early exits leave
        /// whatever status the validation step set.
        /// </summary>
        public void CompareReportData()
        {
            // Stays true only while every validation check passes; each failing check clears it,
            // and the single test further down then returns before any comparison work starts.
            bool proceedToCompare = true;
            try
            {


                // Row limit passed to the CSV result queries that run directly. A non-positive
                // setting falls back to the MaxRowsCount config entry; for example,
                // CompareRowsCount 0 with a config value of "500" gives 500, and an unparsable
                // config value leaves 0 because TryParse writes 0 on failure.
                int maxRowCount = Settings.CompareRowsCount;
                if (maxRowCount <= 0)
                {
                    int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowCount);
                }


                // PDF inputs have no warning path: an empty benchmark or target is always an Error
                // with Differences Skipped. Both checks run, so when both sides are empty both
                // error messages are appended.
                if (ModelType.Equals(BIModelType.Pdf))
                {
                    if (Model.BenchmarkData == null || Model.BenchmarkData.Length <= 0)
                    {
                        RunStatus = RunStatus.Error;
                        Message += Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV255").ToString();
                        Differences = RunStatus.Skipped;
                        proceedToCompare = false;
                    }
                    if (TargetData == null || TargetData.Length <= 0)
                    {
                        RunStatus = RunStatus.Error;
                        Message += Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV254").ToString();
                        Differences = RunStatus.Skipped;
                        proceedToCompare = false;
                    }
                }
                else
                {
                    // For every other model type an empty benchmark is reported by name unless
                    // Message already holds the 0xBIV229 text. In that case the generic 0xBIV255
                    // message is appended instead.
                    if (Model.BenchmarkData == null || Model.BenchmarkData.Length <= 0)
                    {
                        if (!Message.Contains(Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString()))
                        {
                            bool treatEmptyDataAsWarning = false;
                            // EmptyDataAsWarning decides between a soft result (Warning with
                            // Differences NO) and a hard result (Error with Differences Skipped).
                            // An unparsable or "false" value gives the hard result, since TryParse
                            // leaves false. Either way the comparison does not proceed.
                            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out treatEmptyDataAsWarning);

                            if (treatEmptyDataAsWarning)
                            {
                                RunStatus = RunStatus.Warning;
                                Message = Message + System.Environment.NewLine + string.Format("Empty Data returned from Benchmark : {0} ", Model.Name);
                                Differences = RunStatus.NO;
                                proceedToCompare = false;
                            }
                            else
                            {
                                RunStatus = RunStatus.Error;
                                Message = Message + System.Environment.NewLine + string.Format("Empty Data returned from Benchmark : {0} ", Model.Name);
                                Differences = RunStatus.Skipped;
                                proceedToCompare = false;
                            }
                        }
                        else
                        {
                            RunStatus = RunStatus.Error;
                            Message += Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV255").ToString();
                            Differences = RunStatus.Skipped;
                            proceedToCompare = false;
                        }
                    }
                    // Same handling as the benchmark check above, applied to the run-side bytes,
                    // with "Run" in the message and 0xBIV254 as the generic text. It is not an
                    // else branch, so an empty benchmark and an empty target each add their own
                    // message.
                    if (TargetData == null || TargetData.Length <= 0)
                    {
                        if (!Message.Contains(Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229").ToString()))
                        {
                            bool treatEmptyDataAsWarning = false;
                            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out treatEmptyDataAsWarning);

                            if (treatEmptyDataAsWarning)
                            {
                                RunStatus = RunStatus.Warning;
                                Message = Message + System.Environment.NewLine + string.Format("Empty Data returned from Run : {0} ", Model.Name);
                                Differences = RunStatus.NO;
                                proceedToCompare = false;
                            }
                            else
                            {
                                RunStatus = RunStatus.Error;
                                Message = Message + System.Environment.NewLine + string.Format("Empty Data returned from Run : {0} ", Model.Name);
                                Differences = RunStatus.Skipped;
                                proceedToCompare = false;
                            }
                        }
                        else
                        {
                            RunStatus = RunStatus.Error;
                            Message += Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV254").ToString();
                            Differences = RunStatus.Skipped;
                            proceedToCompare = false;
                        }
                    }
                }
                // Catches an access failure recorded on the benchmark model, and any Error already
                // set by the checks above. Because the block sets RunStatus to Error before
                // testing it again, the 0xBIV254 text is appended whenever this block runs, and
                // 0xBIV255 is added as well when Model.Access is Error.
                if (Model.Access == RunStatus.Error || RunStatus == RunStatus.Error)
                {
                    RunStatus = RunStatus.Error;
                    if (Model.Access == RunStatus.Error)
                    {
                        Message += Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV255").ToString();
                    }
                    if (RunStatus == RunStatus.Error)
                    {
                        Message += Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV254").ToString();
                    }
                    Differences = RunStatus.Skipped;
                    proceedToCompare = false;
                }
                // Single exit point for all validation failures, so every status and message
                // written above reaches the caller unchanged.
                if (!proceedToCompare)
                {
                    return;
                }
                // The CSV path runs through these stages: parse both files, align the columns,
                // build mapping metadata, create and fill two tables, generate and run the
                // comparison queries, then derive the status.
                if (Model.ModelType == BIModelType.Csv)
                {
                    new Selvivik.Data.Csv();
                    int rows;
                    // Both files are read with the MaxRowsCount config value as the row count,
                    // independent of the maxRowCount computed above. The remaining flags passed to
                    // ReadToDataTable are the same for the benchmark and the target.
                    int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rows);
                    DataTable src_data_Table = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(Model.BenchmarkData,rows,true,false,".csv");

                    DataTable trg_data_Table = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(TargetData, rows, true, false, ".csv");

                    // Commas in column names are replaced with underscores, because the names
                    // later become database column names. If the new name is already taken, a
                    // counter digit is appended until it is free. Example: "a,b" beside an
                    // existing "a_b" becomes "a_b0"; if "a_b0" is also taken it becomes "a_b01",
                    // because each digit is appended to the previous attempt.
                    foreach (DataColumn col in src_data_Table.Columns)
                    {
                        var newColName = col.ColumnName.Replace(",", "_");
                        if (newColName != col.ColumnName)
                        {
                            int k = 0;
                            while (src_data_Table.Columns.Contains(newColName))
                            {
                                newColName = newColName + k;
                                k = k + 1;
                            }
                            col.ColumnName = newColName;
                        }
                    }
                    // Same comma replacement and collision suffixing for the target table, done
                    // independently, so the same header gives the same name on both sides only
                    // when neither side has a collision.
                    foreach (DataColumn col in trg_data_Table.Columns)
                    {
                        var newColName = col.ColumnName.Replace(",", "_");
                        if (newColName != col.ColumnName)
                        {
                            int k = 0;
                            while (trg_data_Table.Columns.Contains(newColName))
                            {
                                newColName = newColName + k;
                                k = k + 1;
                            }
                            col.ColumnName = newColName;
                        }
                    }
                    // When the template SQLite database file exists, a per-run copy named from the
                    // test plan id and the test case id is made once. An existing copy is left as
                    // it is, so later runs of the same plan and case reuse it.
                    var SQLiteTestTablesDBName = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite.db").ToString();
                    if (File.Exists(SQLiteTestTablesDBName))
                    {
                        var SQLiteTestTables = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + Test_Plan.Id + "_" + Model.TestCaseId + ".db").ToString();
                        if (!File.Exists(SQLiteTestTables))
                        {
                            File.Copy(SQLiteTestTablesDBName, SQLiteTestTables);
                        }
                    }
                    // Table names combine a fixed prefix, Model.Test_CaseId and a side suffix, so
                    // a rerun of the same case targets the same tables. That is why they are
                    // dropped before being created further down.
                    Source_Table_Name = "T_" + Model.Test_CaseId + "_SRC";
                    Target_Table_Name = "T_" + Model.Test_CaseId + "_TRG";

                    var mapCol_src = new MappingColumnCollection();
                    var mapCol_trg = new MappingColumnCollection();
                    MappingColumn col1 = null;
                    // Columns present in both tables, as judged by DataColumnComparer, enumerated
                    // in the source table's column order.
                    var intersectColumns = src_data_Table.Columns.OfType<DataColumn>().Intersect(trg_data_Table.Columns.OfType<DataColumn>(), new DataColumnComparer());

                    // Moves the shared columns to the front of both tables in the same order, so
                    // position i holds the same column on each side. Example: source [A,X,B] and
                    // target [B,A,Y] share A and B, which gives source [A,B,X] and target [A,B,Y].
                    var orderedIntersectColumns = intersectColumns.Select(r => r.ColumnName).ToArray();
                    int i1 = 0;
                    foreach (var item in orderedIntersectColumns)
                    {
                        src_data_Table.Columns[item].SetOrdinal(i1);
                        trg_data_Table.Columns[item].SetOrdinal(i1);

                        i1++;
                    }

                    // Makes the source column count equal to the target's. Extra target columns
                    // are mirrored into the source by name, with "_" plus the index added when
                    // that name already exists in the source. Example: source has 3 columns and
                    // target has 5, so target columns 3 and 4 are added to the source.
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
                        int rowsCount = src_data_Table.Columns.Count;
                        var delCols = new List<DataColumn>();
                        for (int i = trg_data_Table.Columns.Count; i < rowsCount; i++)
                        {
                            delCols.Add(src_data_Table.Columns[i]);
                        }

                        foreach (var col in delCols)
                        {
                            src_data_Table.Columns.Remove(col);
                        }
                    }




                    if (src_data_Table == null)
                    {
                        Message += "No Data Returned for Benchmark";
                        RunStatus = RunStatus.Error;
                        return;
                    }
                    if (trg_data_Table == null)
                    {
                        Message += "No Data Returned for Target";
                        RunStatus = RunStatus.Error;
                        return;
                    }
                    // Builds one MappingColumn per source column. DataType is the entry whose name
                    // matches the column's .NET type full name, ignoring case, and falls back to
                    // "STRING" when none matches. Column_Format is always "NONE".
                    foreach (DataColumn dc in src_data_Table.Columns)
                    {
                        col1 = new MappingColumn();

                        col1.Column_Name = dc.ColumnName;
                        var datatype1 = col1.Column_DataTypeCollection.Where(r => r.DATATYPE.ToLower() == dc.DataType.FullName.ToLower()).FirstOrDefault();
                        if (datatype1 != null)
                        {
                            col1.DataType = datatype1.DATATYPE;
                        }
                        else
                        {
                            col1.DataType = "STRING";
                        }
                        col1.Column_Format = "NONE";
                        // Run settings are matched on the exact current column name. A match
                        // renames the DataColumn itself to SpecialisedColumnName, so the uploaded
                        // table and all later name lookups use the new name. Without a match the
                        // column is mapped (Is_Mapped true), is not a join key, and keeps its
                        // default Var_Percentage.
                        RunSettings runSettings = Model.Run_Settings.Where(r => r.Column_Name.Equals(dc.ColumnName)).FirstOrDefault();
                        bool isPrimary = false;
                        bool isInteger = false;
                        bool isMapped = true;
                        if (runSettings != null)
                        {
                            dc.ColumnName = runSettings.SpecialisedColumnName;
                            col1.Column_Name = dc.ColumnName;
                            Boolean.TryParse(runSettings.Is_Primary.ToString(), out isPrimary);
                            Boolean.TryParse(runSettings.Is_Integer.ToString(), out isInteger);
                            Boolean.TryParse(runSettings.Is_Mapped.ToString(), out isMapped);

                            // A variance percentage is kept only for columns flagged as integer.
                            // Anything that fails to parse becomes 0, and every non-integer column
                            // gets 0.
                            if (isInteger)
                            {
                                var percent = 0;
                                int.TryParse(runSettings.Var_Percentage.ToString(), out percent);

                                try
                                {
                                    if (Convert.ToInt32(percent).Equals(0))
                                    {
                                        col1.Var_Percentage = 0;

                                    }
                                    else
                                    {
                                        col1.Var_Percentage = Convert.ToInt32(percent);
                                    }
                                }
                                catch
                                {
                                    col1.Var_Percentage = 0;
                                }
                            }
                            else
                            {
                                col1.Var_Percentage = 0;
                            }
                        }
                        // Is_Primary in the run settings becomes Is_Join. The comparison queries
                        // use join columns to pair rows, and mapped columns to compare values.
                        col1.Is_Mapped = isMapped;
                        col1.Is_Join = isPrimary;

                        mapCol_src.Add(col1);

                    }
                    // Target-side mirror of the source loop, using the same type matching,
                    // run-settings lookup, renaming and flags. Renaming here is done independently
                    // of the source side.
                    foreach (DataColumn dc in trg_data_Table.Columns)
                    {
                        col1 = new MappingColumn();

                        col1.Column_Name = dc.ColumnName;
                        var datatype1 = col1.Column_DataTypeCollection.Where(r => r.DATATYPE.ToUpper() == dc.DataType.FullName.ToUpper()).FirstOrDefault();
                        if (datatype1 != null)
                        {
                            col1.DataType = datatype1.DATATYPE;
                        }
                        else
                        {
                            col1.DataType = "STRING";
                        }
                        col1.Column_Format = "NONE";
                        RunSettings runSettings = Model.Run_Settings.Where(r => r.Column_Name.Equals(dc.ColumnName)).FirstOrDefault();
                        bool isPrimary = false;
                        bool isInteger = false;
                        bool isMapped = true;
                        if (runSettings != null)
                        {
                            dc.ColumnName = runSettings.SpecialisedColumnName;
                            col1.Column_Name = dc.ColumnName;
                            Boolean.TryParse(runSettings.Is_Primary.ToString(), out isPrimary);
                            Boolean.TryParse(runSettings.Is_Integer.ToString(), out isInteger);
                            Boolean.TryParse(runSettings.Is_Mapped.ToString(), out isMapped);

                            if (isInteger)
                            {
                                var percent = 0;
                                int.TryParse(runSettings.Var_Percentage.ToString(), out percent);
                                try
                                {
                                    if (Convert.ToInt32(percent).Equals(0))
                                    {
                                        col1.Var_Percentage = 0;

                                    }
                                    else
                                    {
                                        col1.Var_Percentage = Convert.ToInt32(percent);
                                    }
                                }
                                catch
                                {
                                    col1.Var_Percentage = 0;
                                }
                            }
                            else
                            {
                                col1.Var_Percentage = 0;
                            }
                        }
                        col1.Is_Mapped = isMapped;
                        col1.Is_Join = isPrimary;

                        mapCol_trg.Add(col1);

                    }
                    // The mapping collections are serialized to XML text and rebuilt from it, and
                    // the later filters are applied to the rebuilt collections.
                    string src = Selvivik.Common.Helper.XmlHelper.Serialize(mapCol_src);
                    string trg = Selvivik.Common.Helper.XmlHelper.Serialize(mapCol_trg);
                    MappingColumnCollection tmpMc = new MappingColumnCollection(Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(src));

                    MappingColumnCollection ColumnMapping_One = new MappingColumnCollection(tmpMc.Where(r => r.Is_Mapped == true));
                    var colJoin = new MappingColumnCollection(tmpMc.Where(r => r.Is_Join == true));
                    // Columns that are join keys or mapped, or both, form each side's column list
                    // for table creation, upload types and query generation. Columns that are
                    // neither are left out of the created tables.
                    var cols_One = new MappingColumnCollection(tmpMc.Where(r => r.Is_Join == true || r.Is_Mapped == true));
                    MappingColumnCollection cols_Temp = new MappingColumnCollection(Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(trg));
                    MappingColumnCollection ColumnMapping_Two = new MappingColumnCollection(cols_Temp.Where(r => r.Is_Mapped == true));
                    var colJoin_Two = new MappingColumnCollection(cols_Temp.Where(r => r.Is_Join == true));
                    var cols_Two = new MappingColumnCollection(cols_Temp.Where(r => r.Is_Join == true || r.Is_Mapped == true));


                    byte[] src_data = Encoding.UTF8.GetBytes(ConvertDatatableToXML(src_data_Table));
                    byte[] trg_data = Encoding.UTF8.GetBytes(ConvertDatatableToXML(trg_data_Table));
                    Dictionary<string, string> src_col_strings = new Dictionary<string, string>();
                    Dictionary<string, string> trg_col_strings = new Dictionary<string, string>();
                    string source_Col_Insert_List = string.Empty;
                    string target_Col_Insert_List = string.Empty;
                    Dictionary<string, string> src_insert_col_types = new Dictionary<string, string>();
                    Dictionary<string, string> trg_insert_col_types = new Dictionary<string, string>();
                    // Gives each source column a database-ready name through GetUpdatedColumn,
                    // keyed by its current column name. A name already produced for an earlier
                    // column has its underscores trimmed and the index added. Example: if columns
                    // 2 and 4 both yield "_Sales_", column 4 gets "Sales_4".
                    for (int i = 0; i < src_data_Table.Columns.Count; i++)
                    {
                        DataColumn item = src_data_Table.Columns[i];
                        string text = GetUpdatedColumn(item.ColumnName, src_data_Table.Columns.Cast<DataColumn>().ToList().Select((DataColumn r) => r.ColumnName)
                            .ToList());
                        if (src_col_strings.ContainsValue(text))
                        {
                            text = text.Trim('_');
                            text = text + "_" + i;
                        }
                        src_col_strings.Add(item.ColumnName, text);
                    }
                    // Same unique-name mapping for the target columns, keyed by the target's
                    // current column names and suffixed with the target-side index j on collision.
                    for (int j = 0; j < trg_data_Table.Columns.Count; j++)
                    {
                        DataColumn item2 = trg_data_Table.Columns[j];
                        string text2 = GetUpdatedColumn(item2.ColumnName, trg_data_Table.Columns.Cast<DataColumn>().ToList().Select((DataColumn r) => r.ColumnName)
                            .ToList());
                        if (trg_col_strings.ContainsValue(text2))
                        {
                            text2 = text2.Trim('_');
                            text2 = text2 + "_" + j;
                        }
                        trg_col_strings.Add(item2.ColumnName, text2);
                    }



                    // CREATE TABLE templates whose {0} is replaced with the quoted column
                    // definitions built below.
                    string source_Create_Table_Query = "Create Table " + Source_Table_Name + " ( {0} )";
                    string target_Create_Table_Query = "Create Table " + Target_Table_Name + " ( {0} )";
                    var workschema = TreeModelData.Instance.CurrentWorkschema;
                    string source_Col_values = string.Empty;
                    string source_Col_datatypes = string.Empty;
                    string target_Col_datatypes = string.Empty;
                    // Every column is stored as text in a dialect-specific type. A DBType other
                    // than these four leaves the type empty and adds no column definitions, which
                    // leads to the "Unable to get source columns" exit below.
                    if (workschema.DBType == SupportedDBType.SQLite || workschema.DBType == SupportedDBType.PostgreSql)
                    {
                        source_Col_values = "TEXT";
                    }
                    else if (workschema.DBType == SupportedDBType.Oracle)
                    {
                        source_Col_values = "VARCHAR2(4000)";
                    }
                    else if (workschema.DBType == SupportedDBType.SqlServer)
                    {
                        source_Col_values = "NVARCHAR(MAX)";
                    }
                    // The insert list collects the mapping names, while the definitions use the
                    // unique database names from src_col_strings. If no key matches,
                    // FirstOrDefault returns a default pair whose Value is null, so s becomes null
                    // and an empty quoted name is written. A null or repeated s makes the Add into
                    // src_insert_col_types throw, which the outer catch reports as Error.
                    foreach (MappingColumn mapping in cols_One)
                    {
                        source_Col_Insert_List += mapping.Column_Name;
                        source_Col_Insert_List += ",";
                        string s = mapping.Column_Name;
                        try
                        {
                            s = src_col_strings.Where((r) => r.Key == s).FirstOrDefault().Value;
                        }
                        catch
                        { }
                        if (workschema.DBType == SupportedDBType.SQLite)
                        {
                            // Identifiers are double-quoted with embedded quotes doubled. Example:
                            // a column named a"b becomes "a""b" TEXT in SQLite.
                            source_Col_datatypes += "\"" + (s ?? string.Empty).Replace("\"", "\"\"") + "\" " + source_Col_values + ", ";

                        }
                        else if (workschema.DBType == SupportedDBType.Oracle)
                        {
                            source_Col_datatypes += "\"" + (s ?? string.Empty).Replace("\"", "\"\"") + "\" " + source_Col_values + ", ";

                        }
                        else if (workschema.DBType == SupportedDBType.SqlServer)
                        {
                            // SQL Server uses bracket quoting, where a closing bracket is escaped
                            // by doubling it. Example: Sales]Q1 becomes [Sales]]Q1] NVARCHAR(MAX).
                            source_Col_datatypes += "[" + (s ?? string.Empty).Replace("]", "]]") + "] " + source_Col_values + ", ";
                        }
                        else if (workschema.DBType == SupportedDBType.PostgreSql)
                        {
                            source_Col_datatypes += "\"" + (s ?? string.Empty).Replace("\"", "\"\"") + "\" " + source_Col_values + ", ";
                        }

                        src_insert_col_types.Add(s, source_Col_values);
                    }
                    // Target definitions are built the same way from trg_col_strings, with the
                    // same column type string as the source, because both tables live in the same
                    // workschema database.
                    foreach (MappingColumn mapping in cols_Two)
                    {
                        target_Col_Insert_List += mapping.Column_Name;
                        target_Col_Insert_List += ",";

                        string s = mapping.Column_Name;
                        try
                        {
                            s = trg_col_strings.Where((r) => r.Key == s).FirstOrDefault().Value;
                        }
                        catch { }
                        if (workschema.DBType == SupportedDBType.SQLite)
                        {
                            target_Col_datatypes += "\"" + (s ?? string.Empty).Replace("\"", "\"\"") + "\" " + source_Col_values + ", ";

                        }
                        else if (workschema.DBType == SupportedDBType.Oracle)
                        {
                            target_Col_datatypes += "\"" + (s ?? string.Empty).Replace("\"", "\"\"") + "\" " + source_Col_values + ", ";

                        }
                        else if (workschema.DBType == SupportedDBType.SqlServer)
                        {
                            target_Col_datatypes += "[" + (s ?? string.Empty).Replace("]", "]]") + "] " + source_Col_values + ", ";
                        }
                        else if (workschema.DBType == SupportedDBType.PostgreSql)
                        {
                            target_Col_datatypes += "\"" + (s ?? string.Empty).Replace("\"", "\"\"") + "\" " + source_Col_values + ", ";
                        }

                        trg_insert_col_types.Add(s, source_Col_values);
                    }
                    // Removes the trailing separator after trimming. Example: "\"A\" TEXT, \"B\"
                    // TEXT, " trims to "...TEXT," and becomes "\"A\" TEXT, \"B\" TEXT".
                    if (source_Col_datatypes.Trim().EndsWith(","))
                    {
                        source_Col_datatypes = source_Col_datatypes.Trim().Substring(0, source_Col_datatypes.Trim().Length - 1);
                    }
                    if (target_Col_datatypes.Trim().EndsWith(","))
                    {
                        target_Col_datatypes = target_Col_datatypes.Trim().Substring(0, target_Col_datatypes.Trim().Length - 1);
                    }
                    if (source_Col_Insert_List.Trim().EndsWith(","))
                    {
                        source_Col_Insert_List = source_Col_Insert_List.Trim().Substring(0, source_Col_Insert_List.Trim().Length - 1);
                    }
                    if (target_Col_Insert_List.Trim().EndsWith(","))
                    {
                        target_Col_Insert_List = target_Col_Insert_List.Trim().Substring(0, target_Col_Insert_List.Trim().Length - 1);
                    }
                    source_Create_Table_Query = string.Format(source_Create_Table_Query, source_Col_datatypes);
                    target_Create_Table_Query = string.Format(target_Create_Table_Query, target_Col_datatypes);
                    // An empty definition list means no column was both selected and given a type,
                    // so no table can be created. The run ends as Error with Differences Skipped.
                    if (string.IsNullOrEmpty(source_Col_datatypes.Trim()))
                    {
                        Message += "Unable to get source columns";
                        Logger4Net.Write(LogLevel.Error, Message);
                        RunStatus = RunStatus.Error;
                        Differences = RunStatus.Skipped;
                        return;
                    }
                    if (string.IsNullOrEmpty(target_Col_datatypes.Trim()))
                    {
                        Message += "Unable to get target columns";
                        Logger4Net.Write(LogLevel.Error, Message);
                        RunStatus = RunStatus.Error;
                        Differences = RunStatus.Skipped;
                        return;
                    }
                    string[] src_col_Insert_List = source_Col_Insert_List.Split(new string[1] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    string[] trg_col_Insert_List = target_Col_Insert_List.Split(new string[1] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    List<string> src_col_names = src_data_Table.Columns.Cast<DataColumn>().Select((DataColumn x) => x.ColumnName).ToList();
                    List<string> trg_col_names = trg_data_Table.Columns.Cast<DataColumn>().Select((DataColumn x) => x.ColumnName).ToList();

                    // Old tables from an earlier run of this case are removed before creation. The
                    // drop is queued on ApplicationDispatcher and also called directly. Any
                    // exception from the direct calls, such as one for a table that does not exist
                    // yet, is swallowed so that table creation still goes ahead.
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        DropTable("Drop Table " + Source_Table_Name, workschema, Model.Test_CaseId, Test_Plan.Id);
                        DropTable("Drop Table " + Target_Table_Name, workschema, Model.Test_CaseId, Test_Plan.Id);
                    }));
                    try
                    {
                        DropTable("Drop Table " + Source_Table_Name, workschema, Model.Test_CaseId, Test_Plan.Id);
                        DropTable("Drop Table " + Target_Table_Name, workschema, Model.Test_CaseId, Test_Plan.Id);
                    }
                    catch
                    {
                    }

                    // Each table is created even when its DataTable has no rows, so the comparison
                    // queries can always run. Upload happens only when there are rows, using the
                    // per-column text types gathered above.
                    CreateTable(source_Create_Table_Query, workschema, Model.TestCaseId, Test_Plan.Id);


                    if (src_data_Table.Rows.Count > 0)
                    {
                        Selvivik.Data.DBManager.BulkUploadData(workschema, src_data_Table, Source_Table_Name, Model.TestCaseId, Test_Plan.Id, src_insert_col_types);
                    }




                    CreateTable(target_Create_Table_Query, workschema, Model.TestCaseId, Test_Plan.Id);
                    if (trg_data_Table.Rows.Count > 0)
                    {

                        Selvivik.Data.DBManager.BulkUploadData(workschema, trg_data_Table, Target_Table_Name, Model.TestCaseId, Test_Plan.Id, trg_insert_col_types);

                    }
                    // The query generators need the same column names as the created tables, so
                    // each mapping name is replaced with its unique database name. A name with no
                    // entry becomes null, because FirstOrDefault yields a default pair.
                    MappingColumnCollection colSource = new MappingColumnCollection(cols_One);
                    MappingColumnCollection colTarget = new MappingColumnCollection(cols_Two);
                    foreach (MappingColumn ms in colSource)
                    {
                        var col_name = ms.Column_Name;
                        try
                        {
                            col_name = src_col_strings.Where((r) => r.Key == col_name).FirstOrDefault().Value;
                        }
                        catch
                        { }
                        ms.Column_Name = col_name;
                    }
                    foreach (MappingColumn mt in colTarget)
                    {
                        var col_name = mt.Column_Name;
                        try
                        {
                            col_name = trg_col_strings.Where((r) => r.Key == col_name).FirstOrDefault().Value;
                        }
                        catch
                        { }
                        mt.Column_Name = col_name;
                    }
                    // Each dialect first builds duplicate-detection queries and uses them to
                    // decide whether duplicates exist. The comparison queries are then built with
                    // that flag, and the duplicate queries are attached to the result only when
                    // duplicates were found. Any other DBType keeps an empty Queries object.
                    Queries result = new Queries();
                    if (workschema.DBType == SupportedDBType.SqlServer)
                    {
                        Queries duplicate_Queries = GenerateSqlServerDuplicateQueries(this, colSource, colTarget);
                        bool duplicatesPresent = GetDuplicateCount(this, duplicate_Queries);
                        result = GenerateSqlServerQueries(this, colSource, colTarget, duplicatesPresent);
                        if (duplicatesPresent)
                        {
                            result.DuplicateQuerySource = duplicate_Queries.DuplicateQuerySource;
                            result.DuplicateQueryTarget = duplicate_Queries.DuplicateQueryTarget;
                        }
                    }
                    else if (workschema.DBType == SupportedDBType.Oracle)
                    {
                        Queries duplicate_Queries = GenerateOracleDuplicateQueries(this, colSource, colTarget);
                        bool duplicatesPresent = GetDuplicateCount(this, duplicate_Queries);
                        result = GenerateOracleQueries(this, colSource, colTarget, duplicatesPresent);
                        if (duplicatesPresent)
                        {
                            result.DuplicateQuerySource = duplicate_Queries.DuplicateQuerySource;
                            result.DuplicateQueryTarget = duplicate_Queries.DuplicateQueryTarget;
                        }
                    }
                    else if (workschema.DBType == SupportedDBType.SQLite)
                    {
                        Queries duplicate_Queries = GenerateSQLiteDuplicateQueries(this, colSource, colTarget);
                        // SQLite counts duplicates through its own method, which takes the test
                        // case and plan ids that also name the per-run database file copied above.
                        bool duplicatesPresent = GetDuplicateCountSQLIte(this, duplicate_Queries, Model.TestCaseId, Test_Plan.Id);
                        result = GenerateSQLiteQueries(this, colSource, colTarget, duplicatesPresent);
                        if (duplicatesPresent)
                        {
                            result.DuplicateQuerySource = duplicate_Queries.DuplicateQuerySource;
                            result.DuplicateQueryTarget = duplicate_Queries.DuplicateQueryTarget;
                        }
                    }
                    else if (workschema.DBType == SupportedDBType.PostgreSql)
                    {
                        Queries duplicate_Queries = GeneratePostgresDuplicateQueries(this, colSource, colTarget);
                        bool duplicatesPresent = GetDuplicateCount(this, duplicate_Queries);
                        result = GeneratePostgresQueries(this, colSource, colTarget, duplicatesPresent);
                        if (duplicatesPresent)
                        {
                            result.DuplicateQuerySource = duplicate_Queries.DuplicateQuerySource;
                            result.DuplicateQueryTarget = duplicate_Queries.DuplicateQueryTarget;
                        }
                    }
                    // Stores the generated SQL on the model so the queries can be shown or re-run
                    // after this method returns.
                    Only_In_Src_Query = result.OnlyAQuery;
                    Only_In_Target_Query = result.OnlyBQuery;
                    Data_Diff_Query = result.DifferenceQuery;
                    Matched_Data_Query = result.MatchedQuery;
                    DuplicateQuerySource = result.DuplicateQuerySource;
                    DuplicateQueryTarget = result.DuplicateQueryTarget;
                    // For SQLite or SnowFlake the queries run here with the maxRowCount limit.
                    // Each call returns the result data and fills its count through ref, and the
                    // counts are then copied to the properties of the same names.
                    if (workschema.DBType == SupportedDBType.SQLite || workschema.DBType == SupportedDBType.SnowFlake)
                    {
                        var ONLY_IN_SRC_Count = 0;
                        var ONLY_IN_TGT_Count = 0;
                        var KEY_DATA_DIFF_Count = 0;
                        var MATCHED_VAL_Count = 0;
                        var DUPLICATE_SOURCE_CNT = 0;
                        var DUPLICATE_TARGET_CNT = 0;
                        ONLY_IN_SRC_Data = ExecuteSQLiteQuery(result.OnlyAQuery, maxRowCount, ref ONLY_IN_SRC_Count, Model.TestCaseId, Test_Plan.Id);
                        ONLY_IN_TGT_Data = ExecuteSQLiteQuery(result.OnlyBQuery, maxRowCount, ref ONLY_IN_TGT_Count, Model.TestCaseId, Test_Plan.Id);
                        DUPLICATE_SOURCE_DATA = ExecuteSQLiteQuery(result.DuplicateQuerySource, maxRowCount, ref DUPLICATE_SOURCE_CNT, Model.TestCaseId, Test_Plan.Id);
                        DUPLICATE_TARGET_DATA = ExecuteSQLiteQuery(result.DuplicateQueryTarget, maxRowCount, ref DUPLICATE_TARGET_CNT, Model.TestCaseId, Test_Plan.Id);
                        MATCHED_VAL_Data = ExecuteSQLiteQuery(result.MatchedQuery, maxRowCount, ref MATCHED_VAL_Count, Model.TestCaseId, Test_Plan.Id);
                        // The key-difference query runs only when neither side has duplicate keys.
                        // Otherwise its data is left empty and its count stays 0, so rows that
                        // have duplicates do not count as differences.
                        if (DUPLICATE_SOURCE_CNT == 0 && DUPLICATE_TARGET_CNT == 0)
                        {
                            KEY_DATA_DIFF_Data = ExecuteSQLiteQuery(result.DifferenceQuery, maxRowCount, ref KEY_DATA_DIFF_Count, Model.TestCaseId, Test_Plan.Id);
                        }
                        else
                        {
                            KEY_DATA_DIFF_Data = string.Empty;

                        }
                        this.ONLY_IN_SRC_Count = ONLY_IN_SRC_Count;
                        this.ONLY_IN_TGT_Count = ONLY_IN_TGT_Count;
                        this.KEY_DATA_DIFF_Count = KEY_DATA_DIFF_Count;
                        this.MATCHED_VAL_Count = MATCHED_VAL_Count;
                        this.DUPLICATE_SOURCE_CNT = DUPLICATE_SOURCE_CNT;
                        this.DUPLICATE_TARGET_CNT = DUPLICATE_TARGET_CNT;
                    }
                    else
                    {
                        // For server databases the run is saved first (TcRunId 0) or updated, and
                        // the results are read back from the stored run through
                        // LoadRunTestCases_RELOAD. Saving must come first, because the reload
                        // reads what was saved.
                        if (TcRunId == 0)
                        {
                            SaveTestCase_Run(this, Test_Plan.BIModel, Test_Plan);
                        }
                        else
                        {
                            UpdateTestCase_Run_Visual(this, Test_Plan.BIModel, Test_Plan);
                        }

                        PBITestCaseBaseRunModel reloadedRun = LoadRunTestCases_RELOAD(Test_Plan.BIModel, this);
                        // SQL Server result data is wrapped in a DataSet root element, while the
                        // other dialects take the reloaded text as it is. All six result strings
                        // follow the same rule.
                        if (workschema.DBType == SupportedDBType.SqlServer)
                        {
                            ONLY_IN_SRC_Data = "<DataSet>" + reloadedRun.ONLY_IN_SRC_Data + "</DataSet>";
                        }
                        else
                        {
                            ONLY_IN_SRC_Data = reloadedRun.ONLY_IN_SRC_Data;
                        }
                        if (workschema.DBType == SupportedDBType.SqlServer)
                        {
                            ONLY_IN_TGT_Data = "<DataSet>" + reloadedRun.ONLY_IN_TGT_Data + "</DataSet>";
                        }
                        else
                        {
                            ONLY_IN_TGT_Data = reloadedRun.ONLY_IN_TGT_Data;
                        }
                        if (workschema.DBType == SupportedDBType.SqlServer)
                        {
                            KEY_DATA_DIFF_Data = "<DataSet>" + reloadedRun.KEY_DATA_DIFF_Data + "</DataSet>";
                        }
                        else
                        {
                            KEY_DATA_DIFF_Data = reloadedRun.KEY_DATA_DIFF_Data;
                        }

                        if (workschema.DBType == SupportedDBType.SqlServer)
                        {
                            MATCHED_VAL_Data = "<DataSet>" + reloadedRun.MATCHED_VAL_Data + "</DataSet>";
                        }
                        else
                        {
                            MATCHED_VAL_Data = reloadedRun.MATCHED_VAL_Data;
                        }
                        if (workschema.DBType == SupportedDBType.SqlServer)
                        {
                            DUPLICATE_SOURCE_DATA = "<DataSet>" + reloadedRun.DUPLICATE_SOURCE_DATA + "</DataSet>";
                        }
                        else
                        {
                            DUPLICATE_SOURCE_DATA = reloadedRun.DUPLICATE_SOURCE_DATA;
                        }
                        if (workschema.DBType == SupportedDBType.SqlServer)
                        {
                            DUPLICATE_TARGET_DATA = "<DataSet>" + reloadedRun.DUPLICATE_TARGET_DATA + "</DataSet>";
                        }
                        else
                        {
                            DUPLICATE_TARGET_DATA = reloadedRun.DUPLICATE_TARGET_DATA;
                        }
                        ONLY_IN_SRC_Count = reloadedRun.ONLY_IN_SRC_Count;
                        ONLY_IN_TGT_Count = reloadedRun.ONLY_IN_TGT_Count;
                        KEY_DATA_DIFF_Count = reloadedRun.KEY_DATA_DIFF_Count;
                        MATCHED_VAL_Count = reloadedRun.MATCHED_VAL_Count;
                        DUPLICATE_SOURCE_CNT = reloadedRun.DUPLICATE_SOURCE_CNT;
                        DUPLICATE_TARGET_CNT = reloadedRun.DUPLICATE_TARGET_CNT;
                    }
                    // Any row only in the source, only in the target, or differing on a key fails
                    // the run. Example: counts 0, 2 and 0 give Failed with Differences YES.
                    if (ONLY_IN_SRC_Count + ONLY_IN_TGT_Count + KEY_DATA_DIFF_Count > 0)
                    {
                        RunStatus = RunStatus.Failed;
                        Differences = RunStatus.YES;
                    }
                    else
                    {
                        // With no differences, data on either side must produce at least one
                        // matched row to pass. Example: 5 source rows, 0 target rows and
                        // MATCHED_VAL_Count 0 give Failed. Two empty tables pass.
                        if (src_data_Table.Rows.Count > 0 || trg_data_Table.Rows.Count > 0)
                        {
                            if (MATCHED_VAL_Count == 0)
                            {
                                RunStatus = RunStatus.Failed;
                                Differences = RunStatus.YES;

                            }
                            else
                            {
                                RunStatus = RunStatus.Passed;
                                Differences = RunStatus.NO;
                            }
                        }
                        else
                        {
                            RunStatus = RunStatus.Passed;
                            Differences = RunStatus.NO;
                        }
                    }
                    try
                    {
                        bool purgeTablesAfterDiffCalculation = false;
                        // Tables are kept after the comparison unless
                        // PurgeTablesAfterDiffCalculation parses as true. Any exception during the
                        // drop is swallowed, so the status already set is not changed by it.
                        bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["PurgeTablesAfterDiffCalculation"].ToString(), out purgeTablesAfterDiffCalculation);
                        if (purgeTablesAfterDiffCalculation)
                        {
                            DropTable("Drop Table " + Source_Table_Name, workschema, Model.Test_CaseId, Test_Plan.Id);
                            DropTable("Drop Table " + Target_Table_Name, workschema, Model.Test_CaseId, Test_Plan.Id);
                        }
                    }
                    catch
                    {
                    }

                }
                // The PDF path runs after the CSV block. Since a model has only one type, at most
                // one of the two blocks does any work.
                if (Model.ModelType == BIModelType.Pdf)
                {
                    var comparison_Result = string.Empty;

                    bool pdfhasErrorsInBenchmark = false;
                    string PdfText1 = string.Empty;
                    string PdfText2 = string.Empty;
                    // The raw bytes are also decoded as UTF-8 text, to serve as a fallback when
                    // text extraction returns null or empty. Without this, inputs that are not
                    // real PDFs would compare as empty text.
                    using (StreamReader reader = new StreamReader(new System.IO.MemoryStream(Model.BenchmarkData), Encoding.UTF8))
                    {
                        PdfText1 = reader.ReadToEnd();
                    }
                    using (StreamReader reader2 = new StreamReader(new System.IO.MemoryStream(TargetData), Encoding.UTF8))
                    {
                        PdfText2 = reader2.ReadToEnd();
                    }
                    var pdftext1 = PDFText.GetTextFromPDF(Model.BenchmarkData);
                    if (String.IsNullOrEmpty(pdftext1))
                    {
                        pdftext1 = PdfText1;
                    }
                    var pdftext2 = PDFText.GetTextFromPDF(TargetData);
                    if (String.IsNullOrEmpty(pdftext2))
                    {
                        pdftext2 = PdfText2;
                    }

                    // Errors found in either side's text are remembered here and applied after the
                    // comparison, so they override its result.
                    if (CheckHtml.CheckPDFErrors(pdftext1) || CheckHtml.CheckPDFErrors(pdftext2))
                    {
                        pdfhasErrorsInBenchmark = true;
                    }
                    bool useLatestUpgradedPDFComparision = false;
                    // UseLatestCodeUpgradePDF chooses between two routines. ComparePDFData works
                    // on the extracted or fallback text, while ComparePdfDataold receives the
                    // original byte arrays.
                    bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["UseLatestCodeUpgradePDF"].ToString(), out useLatestUpgradedPDFComparision);
                    if (useLatestUpgradedPDFComparision)
                    {
                        comparison_Result = ComparePDFData(pdftext1, pdftext2);
                    }
                    else
                    {
                        comparison_Result = ComparePdfDataold(Model.BenchmarkData, TargetData);
                    }

                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Compare PDF result:" + comparison_Result);
                    bool hasFailedPDFComparison = false;
                    // PDFComparisonFailStrings is a comma-separated list, and any entry found in
                    // the result text, ignoring case, marks a failure. Example: the list
                    // "mismatch,differs" with the result "Page 2 Mismatch" fails. Empty entries
                    // are dropped by the split.
                    var failStrings = ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString();
                    var failureStrings = failStrings.Split(new string[1] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in failureStrings)
                    {
                        if (comparison_Result.ToLower().Contains(item.ToLower()))
                        {
                            hasFailedPDFComparison = true;
                            break;
                        }
                    }
                    // The 0xBIV230 text in the result is checked before the fail strings and gives
                    // Error with Differences None. A fail-string hit gives Failed with YES, and
                    // anything else passes, including an empty result.
                    if (!string.IsNullOrEmpty(comparison_Result) && comparison_Result.Contains(Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString()))
                    {
                        Message += Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                        RunStatus = RunStatus.Error;
                        Differences = RunStatus.None;
                    }
                    else if (!string.IsNullOrEmpty(comparison_Result) && hasFailedPDFComparison == true)
                    {
                        Message += Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                        RunStatus = RunStatus.Failed;
                        Differences = RunStatus.YES;
                    }
                    else
                    {
                        RunStatus = RunStatus.Passed;
                        Differences = RunStatus.NO;
                    }
                    // Errors detected in either PDF's text force Failed with Differences YES, even
                    // over an Error or Passed result from the checks above.
                    if (pdfhasErrorsInBenchmark)
                    {
                        Message = Message + System.Environment.NewLine + Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV374").ToString();
                        RunStatus = RunStatus.Failed;
                        Differences = RunStatus.YES;
                    }

                }
            }
            catch (Exception e)
            {
                // The logging and state change are queued through ApplicationDispatcher rather
                // than done inline. Message, RunStatus and Differences therefore change when the
                // dispatched action runs, which ends the run as Error with Differences None.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    Logger4Net.Write(LogLevel.Fatal, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString());
                    Logger4Net.WriteException(e);
                    this.Message += e.Message.ToString();
                    this.RunStatus = RunStatus.Error;
                    this.Differences = RunStatus.None;
                }));

            }
        }
    }
}
