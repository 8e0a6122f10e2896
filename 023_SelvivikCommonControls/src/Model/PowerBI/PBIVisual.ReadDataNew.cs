/*
 * Turns the data or error returned for a report visual into that visual's stored bytes, message
 * and status, for either a benchmark read or a run read chosen by a flag. Each outcome (no input,
 * missing visual, error text, empty data, or data) writes only the run fields or only the
 * benchmark fields, and every outcome except a missing visual then runs the matching processing
 * method. For benchmark reads with the table flag already set, the CSV bytes are also written to a
 * file, parsed into a DataTable, and used to drop, recreate and fill two database tables before a
 * data model is built. A failure in either stage clears the stored data, keeps the exception text
 * as the message and still runs processing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System.Xml.Serialization;
using Selvivik.Data;
using Selvivik.Common.Configuration;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIVisual : PBITestCaseBase 
    {
        #region Internal Methods
        /// <summary>
        /// Reads the data or the error returned for the visual.
        /// If there is any error, the status is set to error or unsupported.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="data_error"></param>
        /// <param name="isRun"></param>
        /// <param name="Visual_Data_count"></param>
        internal void Read_Data_New(dynamic data, dynamic data_error, bool isRun, string Visual_Data_count)
        {
            // isRun chooses the set of fields touched throughout: RunData, Run_Message and
            // Run_status for a run, or BenchmarkData, Message and final_status otherwise; the
            // other set is left unchanged.
            try
            {
                if (isRun)
                {
                    Run_Message = string.Empty;
                }
                else
                {
                    Message = string.Empty;
                }
                // With neither data nor error, the stored data and status are left as they were
                // and only the processing step runs, after the message was cleared above.
                if (data == null && data_error == null)
                {
                    if (isRun)
                    {
                        ProcessRunVisualData();
                    }
                    else
                    {
                        ProcessVisualData();
                    }
                    return;
                }
                // A visual flagged missing is an error whatever data or error was passed in, and
                // this path returns without running the processing step.
                if (IsMissing)
                {
                    if (isRun)
                    {
                        RunData = null;
                        Run_status = Selvivik.ArchitectedInterfaces.RunStatus.Error;
                        Run_Message = "Visual is missing from Page";
                    }
                    else
                    {
                        final_status = Selvivik.ArchitectedInterfaces.RunStatus.Error;
                        BenchmarkData = null;
                        Message = "Visual is missing from Page";
                    }
                    return;
                }
                PBIPage page = (PBIPage)Parent;
                // The error branch does not return: control falls through to the data block below,
                // so data passed alongside an error is still stored and processing still runs.
                if (data_error != null)
                {
                    string strmsg = string.Empty;
                    // A plain string error becomes the message directly; any other error object is
                    // turned into text by ReadErrorMessage.
                    if (data_error is string)
                    {
                        if (!isRun)
                            strmsg = Message = data_error.ToString();
                        else
                            strmsg = Run_Message = data_error.ToString();
                    }
                    else
                    {
                        strmsg = ReadErrorMessage(data_error);
                    }
                    // Only this phrase, found anywhere in the message, gives the Unsupported
                    // status; every other error text gives Error.
                    if (strmsg.Contains("Export data is not supported for this visual"))
                    {
                        if (isRun)
                        {
                            Run_Message = strmsg;
                            Run_status = Selvivik.ArchitectedInterfaces.RunStatus.Unsupported;
                        }
                        else
                        {
                            Message = strmsg;
                            final_status = Selvivik.ArchitectedInterfaces.RunStatus.Unsupported;
                        }
                    }
                    else
                    {
                        if (isRun)
                        {
                            Run_Message = strmsg;
                            Run_status = Selvivik.ArchitectedInterfaces.RunStatus.Error;
                        }
                        else
                        {
                            Message = strmsg;
                            final_status = Selvivik.ArchitectedInterfaces.RunStatus.Error;
                        }
                    }
                }
                else if (data == null)
                {
                    // With no error and no data, the stored data is cleared and processing runs
                    // before the status is set, so NoData is the last status this method writes.
                    if (isRun)
                    {
                        RunData = null;
                        ProcessRunVisualData();
                        Run_status = Selvivik.ArchitectedInterfaces.RunStatus.NoData;
                    }
                    else
                    {
                        BenchmarkData = null;
                        ProcessVisualData();
                        final_status = Selvivik.ArchitectedInterfaces.RunStatus.NoData;
                    }
                    return;
                }
                try
                {
                    if (data != null)
                    {
                        if (isRun)
                        {
                            // The count is wrapped for display, e.g. "42" becomes " (42)".
                            Run_Data_Count = " (" + Visual_Data_count + ")";
                            // The data is kept as the UTF-8 bytes of its string form; the table
                            // stage below writes these same benchmark bytes to a CSV file.
                            RunData = Encoding.UTF8.GetBytes(data.ToString());
                        }
                        else
                        {
                            Data_Count = " (" + Visual_Data_count + ")";
                            BenchmarkData = Encoding.UTF8.GetBytes(data.ToString());
                        }
                        bool bDebugMode = false;
                        // A setting that does not parse as a boolean leaves debug logging off,
                        // since TryParse yields false on failure.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIDebugData"].ToString(), out bDebugMode);
                        if (bDebugMode)
                        {
                            Logger4Net.Write(LogLevel.Info, "We got data from visual");
                            // Logs at most the first 300 characters, e.g. a 1,000-character
                            // payload logs characters 0 to 299, while a 120-character one is
                            // logged whole.
                            Logger4Net.Write(LogLevel.Info, data.ToString().Substring(0, data.ToString().Length < 300 ? data.ToString().Length : 300));
                        }
                    }
                    if (isRun)
                    {
                        ProcessRunVisualData();
                    }
                    else
                    {
                        ProcessVisualData();
                    }
                }
                catch (Exception ex)
                {
                    // A failure while storing data clears that side's bytes, keeps the exception
                    // text as the message and still runs processing; the status is not changed
                    // here, and execution continues on to the table stage.
                    if (isRun)
                    {
                        RunData = null;
                        Run_Message = ex.Message;
                    }
                    else
                    {
                        BenchmarkData = null;
                        Message = ex.Message;
                    }
                    if (isRun)
                    {
                        ProcessRunVisualData();
                    }
                    else
                    {
                        ProcessVisualData();
                    }
                    Logger4Net.WriteException(ex);
                }
                // The table stage runs only for benchmark reads whose table flag is already set,
                // and it ends by setting the flag to true again.
                if (!isRun && Is_Table_Created)
                {
                    int MaxCount = 0;
                    WorkschemaModel workschema = TreeModelData.Instance.CurrentWorkschema;

                    String folderPath1 = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                    // A new GUID name gives a fresh file on each call, so the existence check
                    // normally passes and the bytes are written before they are read.
                    string csvPath = Path.Combine(folderPath1, Guid.NewGuid().ToString() + ".csv");
                    if (!File.Exists(csvPath))
                    {
                        if (!Directory.Exists(folderPath1))
                        {
                            Directory.CreateDirectory(folderPath1);
                        }
                        using (FileStream fileStream = new FileStream(csvPath, FileMode.Create, FileAccess.Write))
                        {
                            fileStream.Write(BenchmarkData, 0, BenchmarkData.Length);
                            fileStream.Close();
                        }

                        // Reads the bytes back from the file and parses them as CSV with the first
                        // row as headers, limited by MaxRowsCount (0 if the setting does not
                        // parse); the reader is told not to keep the file.
                        BenchmarkData = File.ReadAllBytes(csvPath);
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out MaxCount);
                        visualData = ByteDataHelper.ReadToDataTable(BenchmarkData, MaxCount, firstRowIsColumn: true, KeepFileAfterReading: false, ".csv");
                    }

                    MappingColumnCollection ModelMappingColums = new MappingColumnCollection();
                    MappingColumn column = null;

                    // Builds one mapping column per CSV column; its type is the first entry whose
                    // MAPPED_TYPE contains the column's .NET type name, compared in upper case,
                    // and otherwise falls back to STRING.
                    foreach (DataColumn dc in visualData.Columns)  
                    {
                        column = new MappingColumn();
                        column.Column_Name = dc.ColumnName;

                        var column_DataTypeCollection = column.Column_DataTypeCollection.Where(r => r.MAPPED_TYPE.ToUpper().Contains(dc.DataType.Name.ToString().ToUpper())).FirstOrDefault();
                        if (column_DataTypeCollection != null)
                        {
                            column.DataType = column_DataTypeCollection.DATATYPE;
                        }
                        else
                        {
                            column.DataType = "STRING";
                        }
                        column.Column_Format = "NONE";
                        column.Is_Mapped = true;
                        ModelMappingColums.Add(column);
                    }
                    string Modelxml = XmlHelper.Serialize(ModelMappingColums);
                    string fields = string.Empty;
                    string columns = Modelxml;

                    string CreateColumns = string.Empty;
                    string CreateColumns_BM = string.Empty;

                    // The collection goes through an XML round trip and is then filtered to join
                    // or mapped columns; the loop above marks every column mapped, so the filter
                    // keeps each of them.
                    MappingColumnCollection columncollection = new MappingColumnCollection(XmlHelper.Deserialize<MappingColumnCollection>(columns));
                    MappingColumnCollection selectedcolumncollection = new MappingColumnCollection(columncollection.Where(r => r.Is_Join || r.Is_Mapped));

                    string fielda = string.Empty;

                    string ColumnDataType1 = "";

                    Dictionary<string, string> ColumnName_DataType = new Dictionary<string, string>();

                    // The SQL column type depends on the connection type: TEXT for Snowflake,
                    // VARCHAR2(4000) for Oracle, and an empty string for any other connection.
                    if (workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake) { ColumnDataType1 = "TEXT"; }
                    else { if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle) { ColumnDataType1 = "VARCHAR2(4000)"; } }

                    // Maps each original column name to the name from GetUpdatedColumn; when a
                    // later column yields a name already taken, that name has its underscores
                    // trimmed and the column index appended, e.g. a second "Sales" at index 3
                    // becomes "Sales_3".
                    Dictionary<string, string> uniqueCols = new Dictionary<string, string>();
                    for (int i = 0; i < visualData.Columns.Count; i++)
                    {
                        DataColumn col = visualData.Columns[i];
                        string qCol = GetUpdatedColumn(col.ColumnName, visualData.Columns.Cast<DataColumn>().ToList().Select(r => r.ColumnName).ToList());
                        if (uniqueCols.ContainsValue(qCol))
                        {
                            qCol = qCol.Trim('_');
                            qCol = qCol + "_" + i;
                        }
                        uniqueCols.Add(col.ColumnName, qCol);
                    }
                    // For each selected column, the unique name from the map replaces the trimmed
                    // name, and a quoted definition such as "Sales" TEXT is appended; definitions
                    // are built only when DBType is Oracle or Snowflake.
                    foreach (MappingColumn dc in selectedcolumncollection)
                    {
                        fields = fields + dc.Column_Name.ToString() + ",";

                        string col = dc.Column_Name.Trim();

                        try
                        {
                            var uniqueCol = uniqueCols.Where(r => r.Key == dc.Column_Name).FirstOrDefault();
                            col = uniqueCol.Value;
                        }
                        catch { }

                        if (workschema.DBType == SupportedDBType.Oracle)
                        {
                            fielda = fielda + "\"" + col + "\"" + " " + ColumnDataType1 + ", ";
                        }
                        else if (workschema.DBType == SupportedDBType.SnowFlake)
                        {
                            fielda = fielda + "\"" + col + "\"" + " " + ColumnDataType1 + ", ";
                        }
                        // This name-to-type map goes to the bulk upload; Add throws on a repeated
                        // name, which the unique-name step above keeps from happening.
                        ColumnName_DataType.Add(col, ColumnDataType1);
                    }
                    // Strips the final separator, e.g. "A" TEXT, "B" TEXT, becomes "A" TEXT, "B"
                    // TEXT.
                    if (fielda.Trim().EndsWith(","))
                    {
                        fielda = fielda.Trim().Substring(0, fielda.Trim().Length - 1);
                    }
                    if (fields.Trim().EndsWith(","))
                    {
                        fields = fields.Trim().Substring(0, fields.Trim().Length - 1);
                    }
                    // The same column list builds two tables: one with the table name itself and
                    // one with _BM appended.
                    CreateColumns = "Create Table " + Table_Name + " ( {0} )";
                    CreateColumns = string.Format(CreateColumns, fielda);

                    CreateColumns_BM = "Create Table " + Table_Name + "_BM  ( {0} )";
                    CreateColumns_BM = string.Format(CreateColumns_BM, fielda);

                    // Both tables are dropped before they are created, so creation does not meet
                    // an existing table of the same name.
                    DropTable("Drop Table " + Table_Name + "_BM", workschema, Test_CaseId, TestPlan.Id);
                    DropTable("Drop Table " + Table_Name, workschema, Test_CaseId, TestPlan.Id);
                    CreateTable(CreateColumns, workschema);
                    CreateTable(CreateColumns_BM, workschema);

                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out MaxCount);
                    // The benchmark bytes are parsed again after the tables exist; the copy then
                    // has its columns renamed to the unique names so they match the created table
                    // columns.
                    visualData = ByteDataHelper.ReadToDataTable(BenchmarkData, MaxCount, firstRowIsColumn: true, KeepFileAfterReading: false, ".csv");
                    DataTable dtMetaData = visualData.Copy();

                    // Both tables receive identical rows, but only when the CSV has at least one
                    // data row; with none, the tables still exist and the data model is still
                    // built.
                    if (visualData.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtMetaData.Columns.Count; i++)
                        {
                            var uniqueCol = uniqueCols.Where(r => r.Key == dtMetaData.Columns[i].ColumnName).FirstOrDefault();
                            dtMetaData.Columns[i].ColumnName = uniqueCol.Value;
                        }
                        DBManager.BulkUploadData(workschema, dtMetaData, Table_Name, TestCaseId, TestPlan.Id, ColumnName_DataType);
                        DBManager.BulkUploadData(workschema, dtMetaData, Table_Name + "_BM", TestCaseId, TestPlan.Id, ColumnName_DataType);
                    }

                    Create_Data_Model(workschema, dtMetaData, Table_Name);
                    Is_Table_Created = true;
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including one in the table stage, clears that side's stored
                // bytes, keeps the exception text as the message, runs processing and logs the
                // exception without rethrowing; the status is not changed here.
                if (isRun)
                {
                    RunData = null;
                    Run_Message = ex.Message;
                }
                else
                {
                    BenchmarkData = null;
                    Message = ex.Message;
                }
                if (isRun)
                {
                    ProcessRunVisualData();
                }
                else
                {
                    ProcessVisualData();
                }
                Logger4Net.WriteException(ex);
            }
        }
        #endregion Internal Methods
    }
}
