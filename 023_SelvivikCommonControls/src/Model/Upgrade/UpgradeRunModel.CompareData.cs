/*
 * Compares a test case's pre-run output with its post-run output and records Status, Differences
 * and Message on this model. CompareData first checks that both runs produced data and did not
 * fail; an Error or Warning found here stops the comparison. Filter comparison can still run if
 * the status is only a Warning. For the DATA format, both CSV payloads are loaded into DataTables
 * and their columns are aligned. Two tables are then created in the current workschema database
 * and filled, and dialect-specific queries are run to count source-only, target-only, differing,
 * matched and duplicate rows. PDF output is compared as text and other formats through the Excel
 * comparison, each checked against configured fail strings; the finally block always finishes the
 * run status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Selvivik.Entities;
using Selvivik.Common.Behaviors;
using System.IO;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.Common;
using System.Resources;

using System.Collections;

using System.Windows;
using Telerik.Windows.Controls;
using System.Data.SQLite;
using Selvivik.Common.Configuration;
using System.Diagnostics;
using Selvivik.Common.Data;
using Selvivik.Data;
using Selvivik.Data.Helper;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// Compares Data
        /// </summary>
        public async void CompareData()
        {
            try
            {
                // The row limit comes from the run settings first. The configured MaxRowsCount is
                // used only when that value is zero or negative, and a value that fails to parse
                // leaves maxRows at 0 because TryParse sets its out argument on failure.
                int maxRows = Settings.CompareRowsCount;
                if (maxRows <= 0)
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRows);
                // Cleared by every check below that finds a problem; the comparison itself runs
                // only if it is still true after the filter comparison.
                bool CanRun = true;
                // Formats other than DATA need both payloads to be non-empty. A missing pre-run
                // payload appends the 0xBIV225 message and a missing post-run payload appends
                // 0xBIV226, so both can be reported together.
                if (!(Model.SelectedFormat.ToUpper().Equals("DATA")))
                {
                    if (PreRunModel.Data == null || PreRunModel.Data.Length <= 0)
                    {
                        Status = EStatus.Error;
                        Message += $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV225")}";
                        CanRun = false;
                    }

                    if (PostRunModel.Data == null || PostRunModel.Data.Length <= 0)
                    {
                        Status = EStatus.Error;
                        Message += $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV226")}";
                        CanRun = false;
                    }


                }
                else if (Model.ModelType == BIModelType.VRT)
                {
                    // A DATA test case whose model type is VRT passes without any comparison. The
                    // finally block still runs Finalize_RunStatus and calculateVariation after
                    // this return.
                    Status = EStatus.Pass;
                    return;

                }
                else
                {
                    // For DATA, an empty pre-run payload is reported as plain empty data unless
                    // Message already holds the 0xBIV229 text, in which case the 0xBIV225 error is
                    // appended instead.
                    if (PreRunModel.Data == null || PreRunModel.Data.Length <= 0)
                    {
                        if (!(Message.Contains($"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229")}")))
                        {
                            bool EmptyDataAsWarning = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out EmptyDataAsWarning);

                            // With EmptyDataAsWarning set to true, empty data becomes a Warning
                            // with No_Differences instead of an Error. Both outcomes stop the
                            // comparison.
                            if (EmptyDataAsWarning)
                            {
                                Status = EStatus.Warning;
                                Message += Environment.NewLine + $"Empty Data returned from PreRunConnection : {Model.Name} ";
                                Differences = EStatus.No_Differences;
                                CanRun = false;
                            }
                            else
                            {
                                Status = EStatus.Error;
                                Message += Environment.NewLine + $"Empty Data returned from PreRunConnection : {Model.Name} ";
                                CanRun = false;
                            }
                        }
                        else
                        {
                            Status = EStatus.Error;
                            Message += $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV225")}";
                            CanRun = false;
                        }
                    }

                    // The post-run payload goes through the same rules as the pre-run payload,
                    // with the PostRunConnection text and the 0xBIV226 code.
                    if (PostRunModel.Data == null || PostRunModel.Data.Length <= 0)
                    {

                        if (!(Message.Contains($"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV229")}")))
                        {
                            bool EmptyDataAsWarning = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out EmptyDataAsWarning);

                            if (EmptyDataAsWarning)
                            {
                                Status = EStatus.Warning;
                                Message += Environment.NewLine + $"Empty Data returned from PostRunConnection : {Model.Name} ";
                                Differences = EStatus.No_Differences;
                                CanRun = false;
                            }
                            else
                            {
                                Status = EStatus.Error;
                                Message += Environment.NewLine + $"Empty Data returned from PostRunConnection : {Model.Name} ";
                                CanRun = false;
                            }
                        }
                        else
                        {
                            Status = EStatus.Error;
                            Message += $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV226")}";
                            CanRun = false;
                        }
                    }

                }




                // A run that ended in Error fails the comparison even if it returned data; the
                // code of each failing side is appended.
                if (PreRunModel.Status == EStatus.Error || PostRunModel.Status == EStatus.Error)
                {
                    Status = EStatus.Error;
                    if (PreRunModel.Status == EStatus.Error)
                    {
                        Message += $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV225")}";
                    }
                    if (PostRunModel.Status == EStatus.Error)
                    {
                        Message += $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV226")}";
                    }

                    CanRun = false;
                }

                // Any Warning or Error reached so far blocks the comparison, including a Status
                // that was already set before this method ran.
                if (Status == EStatus.Error || Status == EStatus.Warning)
                {
                    CanRun = false;
                }

                // When both DATA payloads are empty, a combined Pre Run and Post Run message is
                // appended as well, again as a Warning or an Error depending on
                // EmptyDataAsWarning.
                if (Model.SelectedFormat.ToUpper().Equals("DATA") && (((PreRunModel.Data == null || PreRunModel.Data.Length <= 0)) && (PostRunModel.Data == null || PostRunModel.Data.Length <= 0)))
                {
                    bool EmptyDataAsWarning = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out EmptyDataAsWarning);

                    if (EmptyDataAsWarning)
                    {
                        Status = EStatus.Warning;
                        Message += Environment.NewLine + $"Empty Data returned from Pre Run and Post Run : {Model.Name} ";
                        Differences = EStatus.No_Differences;
                        CanRun = false;
                    }
                    else
                    {
                        Status = EStatus.Error;
                        Message += Environment.NewLine + $"Empty Data returned from Pre Run and Post Run : {Model.Name} ";
                        CanRun = false;
                    }
                }

                // Runs before the CanRun check, so filters are still compared when the run only
                // has a Warning.
                if (Settings.CompareFilters && Status != EStatus.Error)
                {
                    Compare_Filters();
                }

                if (!(CanRun))
                    return;

                if (Model.SelectedFormat.ToUpper().Equals("DATA"))
                {
                    Csv ioHelper = new Csv();

                    if (maxRows <= 0)
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRows);
                    // Both payloads are parsed as CSV with the same row limit, so each table holds
                    // at most maxRows rows when the limit applies.
                    var src_data_Table = ByteDataHelper.ReadToDataTable(PreRunModel.Data, maxRows, true, false, ".csv");
                    var trg_data_Table = ByteDataHelper.ReadToDataTable(PostRunModel.Data, maxRows, true, false, ".csv");
                    // Commas in column names are replaced by underscores, and a clash with an
                    // existing name gets a counter appended. For example, "Sales,Q1" becomes
                    // "Sales_Q1"; if that name already exists it becomes "Sales_Q10", then
                    // "Sales_Q101", until the name is free.
                    foreach (DataColumn col in src_data_Table.Columns)
                    {
                        string updatedColumn = col.ColumnName.Replace(",", "_");
                        if (updatedColumn != col.ColumnName)
                        {
                            int i = 0;
                            while (src_data_Table.Columns.Contains(updatedColumn))
                            {
                                updatedColumn = updatedColumn + i;
                                i = i + 1;
                            }
                            col.ColumnName = updatedColumn;
                        }
                    }

                    // The target columns are renamed the same way, independently of the source
                    // table.
                    foreach (DataColumn col in trg_data_Table.Columns)
                    {
                        string updatedColumn = col.ColumnName.Replace(",", "_");
                        if (updatedColumn != col.ColumnName)
                        {
                            int i = 0;
                            while (trg_data_Table.Columns.Contains(updatedColumn))
                            {
                                updatedColumn = updatedColumn + i;
                                i = i + 1;
                            }
                            col.ColumnName = updatedColumn;
                        }
                    }

                    // If the template SQLite database exists, a per-plan, per-test-case copy is
                    // made once. For plan 7 and test case 12 the copy is SelvivikSQLLite7_12.db,
                    // and an existing copy is never overwritten.
                    string destFile = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite.db").ToString();
                    if (File.Exists(destFile))
                    {
                        string sourceFile = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + Test_Plan.Id + "_" + Model.TestCaseId + ".db").ToString();
                        if (!File.Exists(sourceFile))
                            File.Copy(destFile, sourceFile);
                    }

                    // Table names come from the test case id, so test case 42 uses T_42_SRC and
                    // T_42_TRG. Rerunning the same case reuses these names, which is why they are
                    // dropped before being created.
                    Source_Table_Name = "T_" + Model.TestCaseId + "_SRC";
                    Target_Table_Name = "T_" + Model.TestCaseId + "_TRG";

                    MappingColumnCollection oracleMappingColumnCollection_Src = new MappingColumnCollection();

                    MappingColumnCollection oracleMappingColumnCollection_Trg = new MappingColumnCollection();

                    MappingColumn newMappingColumn = null;

                    // The columns that DataColumnComparer treats as equal are taken in
                    // source-table order. Their names are then used to index both tables.
                    IEnumerable<DataColumn> commonColumns = src_data_Table.Columns.OfType<DataColumn>().Intersect(trg_data_Table.Columns.OfType<DataColumn>(), new DataColumnComparer());
                    string[] columnNames = commonColumns.Select(r => r.ColumnName).ToArray();
                    Dictionary<string, string> oracleColumnDefinitionCollection = new Dictionary<string, string>();
                    Dictionary<string, string> oracleColumnDefinitionCollection1 = new Dictionary<string, string>();
                    int left = 0;
                    // Each common column is moved to the same position in both tables, so the
                    // shared columns come first and in the same order. For example, source [A,B,C]
                    // and target [C,X,A] become [A,C,B] and [A,C,X].
                    foreach (string columnName in columnNames)
                    {
                        src_data_Table.Columns[columnName].SetOrdinal(left);
                        trg_data_Table.Columns[columnName].SetOrdinal(left);
                        left++;
                    }


                    // The source table is padded to the target's column count with empty columns
                    // named after the target's trailing columns. A name that already exists in the
                    // source gets "_" plus the index; for example, source 3 columns and target 5
                    // adds columns named after target columns 3 and 4.
                    if (trg_data_Table.Columns.Count > src_data_Table.Columns.Count)
                    {
                        for (var i = src_data_Table.Columns.Count; i < trg_data_Table.Columns.Count; i++)
                        {
                            if (!src_data_Table.Columns.Contains(trg_data_Table.Columns[i].ColumnName))
                            {
                                src_data_Table.Columns.Add(new System.Data.DataColumn(trg_data_Table.Columns[i].ColumnName));
                            }
                            else
                            {
                                src_data_Table.Columns.Add(new System.Data.DataColumn(trg_data_Table.Columns[i].ColumnName + "_" + i));
                            }
                        }
                    }
                    else if (src_data_Table.Columns.Count > trg_data_Table.Columns.Count)
                    {
                        // Extra source columns past the target's count are collected first and
                        // removed afterwards, because removing them inside the index loop would
                        // shift the remaining indexes.
                        var c = src_data_Table.Columns.Count;
                        List<DataColumn> lstSrc = new List<DataColumn>();
                        for (var i = trg_data_Table.Columns.Count; i < c; i++)
                        {
                            lstSrc.Add(src_data_Table.Columns[i]);
                        }

                        foreach (var i in lstSrc)
                        {
                            src_data_Table.Columns.Remove(i);
                        }
                    }

                    if (src_data_Table == null)
                    {
                        Message += "No Data Returned for PreRunConnection";
                        Status = EStatus.Error;
                        return;
                    }
                    else if (trg_data_Table == null)
                    {
                        Message += "No Data Returned for PostRunConnection";
                        Status = EStatus.Error;
                        return;
                    }


                    // A mapping entry is built for each source column. Its DataType is the mapped
                    // type whose MAPPED_TYPE matches the column's .NET type name ignoring case, or
                    // STRING if none matches.
                    foreach (DataColumn dc in src_data_Table.Columns)
                    {
                        newMappingColumn = new MappingColumn();
                        newMappingColumn.Column_Name = dc.ColumnName;
                        var DataType = newMappingColumn.Column_DataTypeCollection.FirstOrDefault(r => r.MAPPED_TYPE.ToUpper().Equals(dc.DataType.FullName.ToString().ToUpper()));
                        if (DataType != null)
                            newMappingColumn.DataType = DataType.DATATYPE;
                        else
                            newMappingColumn.DataType = "STRING";
                        newMappingColumn.Column_Format = "NONE";

                        // A Run_Settings row matched case-insensitively by column name renames the
                        // DataColumn itself to SpecialisedColumnName and supplies the primary,
                        // integer and mapped flags.
                        var specRow = Model.Run_Settings.Where(r => r.Column_Name.ToUpper().Equals(dc.ColumnName.ToUpper())).FirstOrDefault();
                        bool Isprimary = false;
                        bool IsInteger = false;
                        bool IsMapped = false;
                        if (specRow != null)
                        {
                            dc.ColumnName = specRow.SpecialisedColumnName;
                            newMappingColumn.Column_Name = dc.ColumnName;
                            bool.TryParse(specRow.Is_Primary.ToString(), out Isprimary);
                            bool.TryParse(specRow.Is_Integer.ToString(), out IsInteger);
                            bool.TryParse(specRow.Is_Mapped.ToString(), out IsMapped);
                            if (IsInteger)
                            {
                                // Var_Percentage is taken from the settings only for integer
                                // columns; any parse failure or non-integer column leaves it at 0.
                                int VarPer = 0;
                                int.TryParse(specRow.Var_Percentage.ToString(), out VarPer);
                                try
                                {
                                    if (Convert.ToInt32(VarPer) == 0)
                                    {
                                        newMappingColumn.Var_Percentage = 0;
                                    }
                                    else
                                        newMappingColumn.Var_Percentage = Convert.ToInt32(VarPer);
                                }
                                catch
                                {
                                    newMappingColumn.Var_Percentage = 0;
                                }
                            }
                            else
                                newMappingColumn.Var_Percentage = 0;
                        }

                        // Is_Join carries the Is_Primary setting. A source column without a
                        // settings row keeps Is_Mapped false and is therefore left out of
                        // ColumnMapping_One.
                        newMappingColumn.Is_Mapped = IsMapped;
                        newMappingColumn.Is_Join = Isprimary;
                        oracleMappingColumnCollection_Src.Add(newMappingColumn);
                    }

                    // Target columns go through the same mapping as source columns, except for the
                    // default below.
                    foreach (DataColumn dc in trg_data_Table.Columns)
                    {
                        newMappingColumn = new MappingColumn();
                        newMappingColumn.Column_Name = dc.ColumnName;
                        var DataType = newMappingColumn.Column_DataTypeCollection.FirstOrDefault(r => r.MAPPED_TYPE.ToUpper().Equals(dc.DataType.FullName.ToString().ToUpper()));
                        if (DataType != null)
                            newMappingColumn.DataType = DataType.DATATYPE;
                        else
                            newMappingColumn.DataType = "STRING";
                        newMappingColumn.Column_Format = "NONE";

                        var specRow = Model.Run_Settings.Where(r => r.Column_Name.ToUpper().Equals(dc.ColumnName.ToUpper())).FirstOrDefault();
                        bool Isprimary = false;
                        bool IsInteger = false;
                        // Unlike the source side, a target column without a settings row defaults
                        // to mapped, so it is included in ColumnMapping_Two.
                        bool IsMapped = true;
                        if (specRow != null)
                        {
                            dc.ColumnName = specRow.SpecialisedColumnName;
                            newMappingColumn.Column_Name = dc.ColumnName;
                            bool.TryParse(specRow.Is_Primary.ToString(), out Isprimary);
                            bool.TryParse(specRow.Is_Integer.ToString(), out IsInteger);
                            bool.TryParse(specRow.Is_Mapped.ToString(), out IsMapped);
                            if (IsInteger)
                            {
                                int VarPer = 0;
                                int.TryParse(specRow.Var_Percentage.ToString(), out VarPer);
                                try
                                {
                                    if (Convert.ToInt32(VarPer) == 0)
                                    {
                                        newMappingColumn.Var_Percentage = 0;
                                    }
                                    else
                                        newMappingColumn.Var_Percentage = Convert.ToInt32(VarPer);
                                }
                                catch
                                {
                                    newMappingColumn.Var_Percentage = 0;
                                }
                            }
                            else
                                newMappingColumn.Var_Percentage = 0;
                        }

                        newMappingColumn.Is_Mapped = IsMapped;
                        newMappingColumn.Is_Join = Isprimary;
                        oracleMappingColumnCollection_Trg.Add(newMappingColumn);
                    }


                    // Each collection is rebuilt from its own XML before being filtered, so the
                    // filtered collections below are built from the deserialized entries.
                    var prexml = Selvivik.Common.Helper.XmlHelper.Serialize(oracleMappingColumnCollection_Src);
                    var postxml = Selvivik.Common.Helper.XmlHelper.Serialize(oracleMappingColumnCollection_Trg);

                    MappingColumnCollection pre = new MappingColumnCollection(Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(prexml));
                    // ColumnMapping_One holds only the mapped columns, which define the created
                    // table. MappingColumns also keeps join columns and is used later to generate
                    // the queries.
                    MappingColumnCollection ColumnMapping_One = new MappingColumnCollection(pre.Where(r => r.Is_Mapped == true));
                    new MappingColumnCollection(pre.Where(r => r.Is_Join == true));
                    var MappingColumns = new MappingColumnCollection(pre.Where(r => r.Is_Join == true || r.Is_Mapped == true));

                    MappingColumnCollection post = new MappingColumnCollection(Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(postxml));
                    MappingColumnCollection ColumnMapping_Two = new MappingColumnCollection(post.Where(r => r.Is_Mapped == true));
                    new MappingColumnCollection(post.Where(r => r.Is_Join == true));
                    var MappingColumns2 = new MappingColumnCollection(post.Where(r => r.Is_Join == true || r.Is_Mapped == true));


                    Encoding.UTF8.GetBytes(ConvertDatatableToXML(src_data_Table));
                    Encoding.UTF8.GetBytes(ConvertDatatableToXML(trg_data_Table));

                    // These dictionaries map each column's current name to the name used in the
                    // created table and the generated queries.
                    Dictionary<string, string> src_col_strings = new Dictionary<string, string>();
                    Dictionary<string, string> trg_col_strings = new Dictionary<string, string>();

                    string src_col_collection = string.Empty;
                    string trg_col_collection = string.Empty;

                    // GetUpdatedColumn derives a name from the column and the table's full column
                    // list. If that name was already given to an earlier column, underscores are
                    // trimmed and "_" plus the index is appended; for example, a second "AMT" at
                    // index 3 becomes "AMT_3".
                    for (int i = 0; i < src_data_Table.Columns.Count; i++)
                    {
                        DataColumn column = src_data_Table.Columns[i];
                        string updated_column = GetUpdatedColumn(column.ColumnName, src_data_Table.Columns.Cast<DataColumn>().ToList().Select(r => r.ColumnName).ToList());
                        if (src_col_strings.ContainsValue(updated_column))
                        {
                            updated_column = updated_column.Trim('_');
                            updated_column = updated_column + '_' + i;
                        }
                        src_col_strings.Add(column.ColumnName, updated_column);
                    }

                    // Target names are derived separately from the source names, so the same
                    // column can end up with different names on the two sides.
                    for (int i = 0; i < trg_data_Table.Columns.Count; i++)
                    {
                        DataColumn column = trg_data_Table.Columns[i];
                        string updated_column = GetUpdatedColumn(column.ColumnName, trg_data_Table.Columns.Cast<DataColumn>().ToList().Select(r => r.ColumnName).ToList());
                        if (trg_col_strings.ContainsValue(updated_column))
                        {
                            updated_column = updated_column.Trim('_');
                            updated_column = updated_column + '_' + i;
                        }

                        trg_col_strings.Add(column.ColumnName, updated_column);
                    }



                    // The {0} placeholders are filled with the column definition lists once those
                    // lists are built.
                    string CreateTabeSource = "Create Table " + Source_Table_Name + " ( {0} )";
                    string CreateTableTarget = "Create Table " + Target_Table_Name + " ( {0} )";

                    WorkschemaModel ws = TreeModelData.Instance.CurrentWorkschema;
                    string oracle_column_datatype = string.Empty;
                    string postgres_column_datatype = string.Empty;
                    string sqlserver_column_datatype = string.Empty;
                    // Every column gets the same text type for the workschema dialect: TEXT for
                    // PostgreSQL, VARCHAR2(4000) for Oracle and NVARCHAR(MAX) for SQL Server. Any
                    // other dialect leaves it empty.
                    if (ws.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                    {
                        oracle_column_datatype = "TEXT";
                    }
                    else if (ws.DBType_Connection == SupportedDBType_Connection.Oracle)
                    {
                        oracle_column_datatype = "VARCHAR2(4000)";
                    }
                    else if (ws.DBType_Connection == SupportedDBType_Connection.SqlServer)
                    {
                        oracle_column_datatype = "NVARCHAR(MAX)";
                    }

                    // Builds the source column definitions, one per mapped column, each ending in
                    // ", ".
                    foreach (MappingColumn mappingColumn in ColumnMapping_One)
                    {
                        src_col_collection = src_col_collection + mappingColumn.Column_Name + ",";
                        string name = mappingColumn.Column_Name.Trim();
                        try
                        {
                            // If no key matches, FirstOrDefault returns a default pair and name
                            // becomes null. The Dictionary.Add below then throws, and the outer
                            // catch turns that into an Error status.
                            name = src_col_strings.Where(kvp => kvp.Key.ToString().Equals(mappingColumn.Column_Name)).FirstOrDefault().Value;
                        }
                        catch
                        {

                        }
                        // Oracle and PostgreSQL identifiers are double-quoted with embedded quotes
                        // doubled, so a"b becomes "a""b". SQL Server uses brackets with ] doubled.
                        // For any other dialect nothing is appended.
                        if (ws.DBType_Connection == SupportedDBType_Connection.Oracle)
                        {
                            postgres_column_datatype = postgres_column_datatype + "\"" + name?.Replace("\"", "\"\"") + "\" " + oracle_column_datatype + ", ";
                        }
                        else if (ws.DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            postgres_column_datatype = postgres_column_datatype + "[" + name?.Replace("]", "]]") + "] " + oracle_column_datatype + ", ";
                        }
                        else if (ws.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {
                            postgres_column_datatype = postgres_column_datatype + "\"" + name?.Replace("\"", "\"\"") + "\" " + oracle_column_datatype + ", ";
                        }
                        // Records each column's type for the bulk upload; a duplicate name throws
                        // here.
                        oracleColumnDefinitionCollection.Add(name, oracle_column_datatype);
                    }

                    // Builds the target definitions the same way, from the target name map.
                    foreach (MappingColumn mappingColumn in ColumnMapping_Two)
                    {
                        trg_col_collection = trg_col_collection + mappingColumn.Column_Name + ",";
                        string name = mappingColumn.Column_Name.Trim();
                        try
                        {
                            name = trg_col_strings.Where(kvp => kvp.Key.ToString().Equals(mappingColumn.Column_Name)).FirstOrDefault().Value;
                        }
                        catch
                        {

                        }
                        if (ws.DBType_Connection == SupportedDBType_Connection.Oracle)
                        {
                            sqlserver_column_datatype = sqlserver_column_datatype + "\"" + name?.Replace("\"", "\"\"") + "\" " + oracle_column_datatype + ", ";
                        }
                        else if (ws.DBType_Connection == SupportedDBType_Connection.SqlServer)
                        {
                            sqlserver_column_datatype = sqlserver_column_datatype + "[" + name?.Replace("]", "]]") + "] " + oracle_column_datatype + ", ";
                        }
                        else if (ws.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                        {
                            sqlserver_column_datatype = sqlserver_column_datatype + "\"" + name?.Replace("\"", "\"\"") + "\" " + oracle_column_datatype + ", ";
                        }

                        oracleColumnDefinitionCollection1.Add(name, oracle_column_datatype);
                    }

                    // Drops the trailing comma left by the last entry. For example, "\"A\" TEXT,
                    // \"B\" TEXT, " is trimmed to "\"A\" TEXT, \"B\" TEXT".
                    if (postgres_column_datatype.Trim().EndsWith(","))
                    {
                        postgres_column_datatype = postgres_column_datatype.Trim().Substring(0, postgres_column_datatype.Trim().Length - 1);
                    }

                    if (sqlserver_column_datatype.Trim().EndsWith(","))
                    {
                        sqlserver_column_datatype = sqlserver_column_datatype.Trim().Substring(0, sqlserver_column_datatype.Trim().Length - 1);
                    }

                    if (src_col_collection.Trim().EndsWith(","))
                    {
                        src_col_collection = src_col_collection.Trim().Substring(0, src_col_collection.Trim().Length - 1);
                    }

                    if (trg_col_collection.Trim().EndsWith(","))
                    {
                        trg_col_collection = trg_col_collection.Trim().Substring(0, trg_col_collection.Trim().Length - 1);
                    }

                    // The column lists are inserted into the CREATE TABLE text.
                    CreateTabeSource = String.Format(CreateTabeSource, postgres_column_datatype);
                    CreateTableTarget = String.Format(CreateTableTarget, sqlserver_column_datatype);


                    // An empty source definition list, for example when no source column is mapped
                    // or the dialect is unsupported, stops the comparison with an Error.
                    if (string.IsNullOrEmpty(postgres_column_datatype.Trim()))
                    {
                        Message += "Unable to get source columns";
                        Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Warn, Message);
                        Status = EStatus.Error;
                        return;
                    }

                    if (string.IsNullOrEmpty(sqlserver_column_datatype.Trim()))
                    {
                        Message += "Unable to get target columns";
                        Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Warn, Message);
                        Status = EStatus.Error;
                        return;
                    }

                    string[] src_col_Insert_List = src_col_collection.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    string[] trg_col_Insert_List = trg_col_collection.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    List<string> src_col_names = src_data_Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
                    List<string> trg_col_names = trg_data_Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();


                    try
                    {
                        // Old tables from an earlier run of this case are dropped first. Errors,
                        // such as a table that does not exist yet, are ignored.
                        DropTable("Drop Table " + Source_Table_Name, ws, Model.TestCaseId, Test_Plan.Id);
                        DropTable("Drop Table " + Target_Table_Name, ws, Model.TestCaseId, Test_Plan.Id);
                    }
                    catch
                    { }

                    // Each table is created even when empty, and rows are uploaded only if the
                    // table has any, using that side's column type map.
                    CreateTable(CreateTabeSource, ws, Model.TestCaseId, Test_Plan.Id);
                    if (src_data_Table.Rows.Count > 0)
                    {
                        DBManager.BulkUploadData(ws, src_data_Table, Source_Table_Name, Model.TestCaseId, Test_Plan.Id, oracleColumnDefinitionCollection);
                    }

                    CreateTable(CreateTableTarget, ws, Model.TestCaseId, Test_Plan.Id);
                    if (trg_data_Table.Rows.Count > 0)
                    {
                        DBManager.BulkUploadData(ws, trg_data_Table, Target_Table_Name, Model.TestCaseId, Test_Plan.Id, oracleColumnDefinitionCollection1);
                    }


                    // The query generators take the join and mapped columns renamed to the names
                    // used in the created tables.
                    MappingColumnCollection revisedMappingColumnCollection_Src = new MappingColumnCollection(MappingColumns);
                    MappingColumnCollection revisedMappingColumnCollection_Trg = new MappingColumnCollection(MappingColumns2);
                    // A column without an entry in the name map gets a null name, because the
                    // lookup yields the default pair's Value.
                    foreach (MappingColumn mappingColumn in revisedMappingColumnCollection_Src)
                    {

                        string name = mappingColumn.Column_Name.Trim();
                        try
                        {
                            name = src_col_strings.Where(kvp => kvp.Key.ToString().Equals(mappingColumn.Column_Name)).FirstOrDefault().Value;
                        }
                        catch
                        {

                        }
                        mappingColumn.Column_Name = name;
                    }
                    foreach (MappingColumn mappingColumn in revisedMappingColumnCollection_Trg)
                    {
                        string name = mappingColumn.Column_Name.Trim();
                        try
                        {
                            name = trg_col_strings.Where(kvp => kvp.Key.ToString().Equals(mappingColumn.Column_Name)).FirstOrDefault().Value;
                        }
                        catch
                        {

                        }
                        mappingColumn.Column_Name = name;
                    }

                    var queries = new Queries();
                    // For each supported dialect, duplicate-key queries are built and counted
                    // first. The main query generator is told whether duplicates exist, and only
                    // then are the duplicate queries kept on the result. Any other dialect leaves
                    // queries as a new, unfilled Queries.
                    if (ws.DBType_Connection == SupportedDBType_Connection.SqlServer)
                    {
                        var duplicateQueries = GenerateSqlServerDuplicateQueries(this, revisedMappingColumnCollection_Src, revisedMappingColumnCollection_Trg);
                        var hasDuplicateRecord = GetDuplicateCount(this, duplicateQueries);

                        queries = GenerateSqlServerQueries(this, revisedMappingColumnCollection_Src, revisedMappingColumnCollection_Trg, hasDuplicateRecord);
                        if (hasDuplicateRecord)
                        {
                            queries.DuplicateQuerySource = duplicateQueries.DuplicateQuerySource;
                            queries.DuplicateQueryTarget = duplicateQueries.DuplicateQueryTarget;
                        }
                    }
                    else if (ws.DBType_Connection == SupportedDBType_Connection.Oracle)
                    {
                        var duplicateQueries = GenerateOracleDuplicateQueries
                            (this, revisedMappingColumnCollection_Src, revisedMappingColumnCollection_Trg);
                        var hasDuplicateRecord = GetDuplicateCount(this, duplicateQueries);

                        queries = GenerateOracleQueries(this, revisedMappingColumnCollection_Src, revisedMappingColumnCollection_Trg, hasDuplicateRecord);
                        if (hasDuplicateRecord)
                        {
                            queries.DuplicateQuerySource = duplicateQueries.DuplicateQuerySource;
                            queries.DuplicateQueryTarget = duplicateQueries.DuplicateQueryTarget;
                        }
                    }
                    else if (ws.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                    {
                        var duplicateQueries = GeneratePostgresDuplicateQueries
                            (this, revisedMappingColumnCollection_Src, revisedMappingColumnCollection_Trg);
                        var hasDuplicateRecord = GetDuplicateCount(this, duplicateQueries);

                        queries = GeneratePostgresQueries(this, revisedMappingColumnCollection_Src, revisedMappingColumnCollection_Trg, hasDuplicateRecord);
                        if (hasDuplicateRecord)
                        {
                            queries.DuplicateQuerySource = duplicateQueries.DuplicateQuerySource;
                            queries.DuplicateQueryTarget = duplicateQueries.DuplicateQueryTarget;
                        }
                    }

                    // The generated queries are stored on this model before
                    // ExecuteDifferenceQueries runs them against the workschema.
                    Only_In_Src_Query = queries.OnlyAQuery;
                    Only_In_Target_Query = queries.OnlyBQuery;
                    Data_Diff_Query = queries.DifferenceQuery;
                    Matched_Data_Query = queries.MatchedQuery;
                    DuplicateQuerySource = queries.DuplicateQuerySource;
                    DuplicateQueryTarget = queries.DuplicateQueryTarget;

                    ExecuteDifferenceQueries(ws);

                    // A run with Id 0 is saved as a new run history entry; any other Id updates
                    // the existing run.
                    if (Id == 0)
                    {
                        SaveResultToRunHistory(this, Test_Plan.BIModel, Test_Plan);
                    }
                    else
                    {
                        Selvivik.CommonControls.ViewModel.RunHistoryViewModel.UpgradeUpdateTestCaseRuns(Test_Plan, Test_Plan.BIModel, this);
                    }
                    ComparedResults = new CompareResults();
                    // ComparedRows counts differing, source-only and target-only rows: 2
                    // differing, 3 source-only and 1 target-only give 6.
                    ComparedResults.ComparedRows = (KEY_DATA_DIFF_Count + ONLY_IN_SRC_Count + ONLY_IN_TGT_Count);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Only A: " + Only_In_Src_Query);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Only B: " + Only_In_Target_Query);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Diff: " + Data_Diff_Query);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Matched :" + Matched_Data_Query);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Source Dup :" + DuplicateQuerySource);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Target Dup :" + DuplicateQueryTarget);
                    // Any source-only, target-only or differing row fails the case and keeps the
                    // differing data for display.
                    if ((ONLY_IN_SRC_Count + ONLY_IN_TGT_Count + KEY_DATA_DIFF_Count) > 0)
                    {
                        Status = EStatus.Fail;
                        Differences = EStatus.Differences_Found;
                        DifferencesData = KEY_DATA_DIFF_Data;
                    }
                    else
                    {
                        // With no differences counted, a case where either table has rows but
                        // nothing matched still fails. For example, 10 source rows with 0 matches
                        // gives Fail, while two empty tables pass.
                        if (src_data_Table.Rows.Count > 0 || trg_data_Table.Rows.Count > 0)
                        {
                            if (MATCHED_VAL_Count == 0)
                            {
                                Status = EStatus.Fail;
                                Differences = EStatus.Differences_Found;

                            }
                            else
                            {
                                Status = EStatus.Pass;
                                Differences = EStatus.No_Differences;
                            }
                        }
                        else
                        {
                            Status = EStatus.Pass;
                            Differences = EStatus.No_Differences;
                        }

                    }
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Count A : " + src_data_Table.Rows.Count);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Count B: " + trg_data_Table.Rows.Count);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Count Only A : " + ONLY_IN_SRC_Count);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Count Only B: " + ONLY_IN_TGT_Count);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Count Diff: " + KEY_DATA_DIFF_Count);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Count Matched :" + MATCHED_VAL_Count);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Final Status :" + Status.ToString());

                    try
                    {
                        // With PurgeTablesAfterDiffCalculation set to true, the tables are dropped
                        // after the counts are taken. Errors here are ignored so they cannot
                        // change the status already set.
                        bool PurgeTables = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PurgeTablesAfterDiffCalculation"].ToString(), out PurgeTables);
                        if (PurgeTables)
                        {
                            DropTable("Drop Table " + Source_Table_Name, ws, Model.TestCaseId, Test_Plan.Id);
                            DropTable("Drop Table " + Target_Table_Name, ws, Model.TestCaseId, Test_Plan.Id);
                        }

                    }
                    catch
                    {

                    }
                }
                else if (Model.SelectedFormat.Equals("PDF"))
                {
                    string upgradeCompareData = string.Empty;
                    bool IsConvertedHtml = false;

                    string sourceHtml = string.Empty;
                    string destinationHtml = string.Empty;

                    // Both payloads are also decoded as UTF-8 text, which serves as the fallback
                    // when no PDF text can be extracted.
                    using (StreamReader reader = new StreamReader(new MemoryStream(PreRunModel.Data), Encoding.UTF8))
                    {
                        sourceHtml = reader.ReadToEnd();
                    }

                    using (StreamReader reader = new StreamReader(new MemoryStream(PostRunModel.Data), Encoding.UTF8))
                    {
                        destinationHtml = reader.ReadToEnd();
                    }

                    string sourceContext = PDFText.GetTextFromPDF(PreRunModel.Data);
                    if (string.IsNullOrEmpty(sourceContext))
                    {
                        sourceContext = sourceHtml;
                    }

                    string destinationContext = PDFText.GetTextFromPDF(PostRunModel.Data);
                    if (string.IsNullOrEmpty(destinationContext))
                    {
                        destinationContext = destinationHtml;
                    }


                    // If either side's text triggers CheckPDFErrors, the case is failed at the end
                    // of this branch regardless of the comparison result.
                    if (CheckHtml.CheckPDFErrors(sourceContext) || CheckHtml.CheckPDFErrors(destinationContext))
                    {
                        IsConvertedHtml = true;
                    }

                    bool UseLatestCodeUpgradePDF = false;
                    // The UseLatestCodeUpgradePDF setting chooses between comparing the extracted
                    // text and passing both run models to the older comparison.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseLatestCodeUpgradePDF"].ToString(), out UseLatestCodeUpgradePDF);

                    if (UseLatestCodeUpgradePDF)
                    {
                        upgradeCompareData = ComparePDFData(sourceContext, destinationContext);
                    }
                    else
                    {
                        upgradeCompareData = ComparePdfDataOld(this.PreRunModel, this.PostRunModel);
                    }

                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Compare pdf result:" + upgradeCompareData);
                    Message += upgradeCompareData;
                    bool hasfail = false;
                    // PDFComparisonFailStrings is a comma-separated list matched
                    // case-insensitively as substrings. For example, with "differ,missing", a
                    // result containing "Page 2 Differs" counts as a failure.
                    var failedStrings = ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString();
                    var failArr = failedStrings.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var failStr in failArr)
                    {
                        if (upgradeCompareData.ToLower().Contains(failStr.ToLower()))
                        {
                            hasfail = true;
                            break;
                        }
                    }

                    // The 0xBIV230 text in the result takes precedence and marks an Error with no
                    // Differences value; a fail-string match marks a Fail; anything else passes.
                    if (!string.IsNullOrEmpty(upgradeCompareData) && upgradeCompareData.Contains($"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230")}"))
                    {
                        Message += $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230")}";
                        Status = EStatus.Error;
                        Differences = EStatus.None;
                    }
                    else if (!string.IsNullOrEmpty(upgradeCompareData) && hasfail != false)
                    {
                        Message += $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227")}";
                        Status = EStatus.Fail;
                        Differences = EStatus.Differences_Found;
                    }
                    else
                    {
                        Status = EStatus.Pass;
                        Differences = EStatus.No_Differences;
                    }

                    if (IsConvertedHtml)
                    {
                        // This override comes last, so a CheckPDFErrors hit replaces a Pass or an
                        // Error with Fail.
                        Message += Environment.NewLine + $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV374")}";
                        Status = EStatus.Fail;
                        Differences = EStatus.Differences_Found;
                        return;
                    }

                }

                else
                {
                    string DataCompareResult = string.Empty;

                    // Any other format is compared by CompareExcelData on the two raw payloads.
                    DataCompareResult = CompareExcelData(PreRunModel.Data, PostRunModel.Data);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Trace, "Compare excel result:" + DataCompareResult);


                    Message += DataCompareResult;

                    bool hasfail = false;
                    // Uses the same fail-string list as the PDF branch.
                    var failedStrings = ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString();
                    var failArr = failedStrings.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var failStr in failArr)
                    {
                        if (DataCompareResult.ToLower().Contains(failStr.ToLower()))
                        {
                            hasfail = true;
                            break;
                        }
                    }

                    // Checked in order: the 0xBIV230 text gives Error, the 0xBIV367 text gives
                    // Error, a fail-string match gives Fail, and any other result, including an
                    // empty one, passes.
                    if (!string.IsNullOrEmpty(DataCompareResult) && DataCompareResult.Contains($"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230")}"))
                    {
                        Message += $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230")}";
                        Status = EStatus.Error;
                        Differences = EStatus.None;
                    }
                    else if (!string.IsNullOrEmpty(DataCompareResult) && DataCompareResult.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV367")))
                    {
                        Message += $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV367")}";
                        Status = EStatus.Error;
                        Differences = EStatus.None;
                    }
                    else if (!string.IsNullOrEmpty(DataCompareResult))
                    {
                        if (hasfail)
                        {
                            Message += $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227")}";
                            Status = EStatus.Fail;
                            Differences = EStatus.Differences_Found;
                        }
                        else
                        {
                            Status = EStatus.Pass;
                            Differences = EStatus.No_Differences;
                        }
                    }
                    else
                    {
                        Status = EStatus.Pass;
                        Differences = EStatus.No_Differences;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and recorded through the application dispatcher. The
                // return only ends the dispatched action.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322")}");
                    Selvivik.Common.Logging.Logger4Net.WriteException(e);
                    Message += e.Message.ToString();
                    Status = EStatus.Error;
                    Differences = EStatus.None;
                    return;
                });
            }
            finally
            {
                // Runs after every path through the method, including the early returns and the
                // exception path.
                this.Finalize_RunStatus();
                this.calculateVariation();
            }


        }
    }
}
