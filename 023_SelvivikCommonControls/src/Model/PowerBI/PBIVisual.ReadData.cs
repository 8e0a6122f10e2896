/*
 * Reads the browser-side result for one Power BI visual into either the run slot or the benchmark
 * slot, and for benchmark reads also loads that data into database tables. Read_Data parses the
 * payload as JSON when the selected browser is the embedded one, and otherwise indexes it as a
 * dictionary. In both cases it looks up keys built from the URL-decoded page name, the visual id
 * and a suffix such as _Data, _Error or _Filters_Error. The isRun flag picks which set of shared
 * fields is written: RunData, Run_Message and Run_status, or BenchmarkData, Message and
 * final_status. After the bytes are stored, ProcessRunVisualData or ProcessVisualData is called. A
 * benchmark read with Is_Table_Created set then writes a CSV, recreates two tables and bulk
 * uploads the rows.
 */
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ADOBOOL = System.Boolean;
using ADODOUBLE = System.Double;
using ADOINT = System.Int32;
using ADOSHORT = System.Int16;
using ADOSTRING = System.String;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIVisual : PBITestCaseBase
    {
        /// <summary>
        /// Key lookups assume Parent is a PBIPage whose Parent carries the BIModel; for visual 7 on
        /// a page named "Sales%20Overview" the data key would be "Sales Overview_7_Data".
        /// </summary>
        internal void Read_Data(dynamic data,bool isRun)
        {
            try
            {
                JObject jsonResponse=null;
				// Only the embedded case sends a JSON string. For other payloads parsing throws,
				// the exception is ignored and jsonResponse stays null, and only the embedded
				// branches read it.
				try
				{
                    jsonResponse = JObject.Parse(data);
				}
                catch(Exception)
				{

				}
                // Message is reset on every call whatever isRun is, while Run_Message keeps its
                // earlier value until a branch below overwrites it.
                Message = string.Empty;
                // With no payload at all, the current slot contents are processed as they stand
                // and no status is set.
                if (data == null)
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
                // A visual flagged as missing gets a Failed status in the selected mode and its
                // data slot is cleared; no processing call is made before returning.
                if (IsMissing)
                {
                    if (isRun)
                    {
                        RunData = null;
                        Run_status = ArchitectedInterfaces.RunStatus.Failed;
                        Run_Message = "Visual is missing from Page";
                    }
                    else
                    {
                        final_status = ArchitectedInterfaces.RunStatus.Failed;
                        BenchmarkData = null;
                        Message = "Visual is missing from Page";
                    }
                    return;
                }
                // Parent is cast with as, so a parent that is not a PBIPage makes page null and
                // the next line throws into the outer catch.
                PBIPage page = Parent as PBIPage;
                if(page.Parent.BIModel.SelectedBrowser==Common.Browser.Powerbiembeded)
				{
                    // When the _Data key is absent, an _Error key decides the outcome; when
                    // neither key exists the visual is treated as having no data and the method
                    // returns early.
                    if (!jsonResponse.ContainsKey(System.Web.HttpUtility.UrlDecode(page.Name) + "_" + this.VisualId + "_Data"))
                    {
                        if (jsonResponse.ContainsKey(System.Web.HttpUtility.UrlDecode(page.Name) + "_" + this.VisualId + "_Error"))
                        {
                            var errorMessageList = jsonResponse.Property(System.Web.HttpUtility.UrlDecode(page.Name) + "_" + this.VisualId + "_Error").Value;
                            string errormessage = ReadErrorMessage(errorMessageList);
                            // The export-not-supported text is matched by substring and classed as
                            // DatapassedIssueFound rather than Failed; any other error text marks
                            // the visual Failed. Neither error case returns, so execution goes on
                            // to filter reading and the data lookup, which then finds no _Data
                            // key.
                            if (errormessage.Contains("Export data is not supported for this visual"))
                            {
                                if(isRun)
								{
                                    Run_Message = errormessage;
                                    Run_status = ArchitectedInterfaces.RunStatus.DatapassedIssueFound;
                                }
                                else
								{
                                    final_status = ArchitectedInterfaces.RunStatus.DatapassedIssueFound;
                                    Message = errormessage;
                                }
                            }
                            else
                            {
                                if(isRun)
								{
                                    Run_status = ArchitectedInterfaces.RunStatus.Failed;
                                    Run_Message = errormessage;
                                }
								else
								{
                                    this.final_status = ArchitectedInterfaces.RunStatus.Failed;
                                    Message = errormessage;
								}
                            }
                        }
						else
						{
							// Neither _Data nor _Error is present: the slot is cleared and
							// processed empty, and the status is assigned after the processing
							// call so this value replaces any status set during it.
							if (isRun)
							{
                                RunData = null;
                              
                                ProcessRunVisualData();
                                Run_status = ArchitectedInterfaces.RunStatus.DatapassednoIssueFound;
                            }
                            else
							{
                                BenchmarkData = null;
                                
                                ProcessVisualData();
                                this.final_status = ArchitectedInterfaces.RunStatus.DatapassednoIssueFound;
                               
                            }
                            return;
						}	
                    }

                }
				else{ 
                    // Non-embedded payloads must be castable to IDictionary<string, dynamic>; a
                    // failed cast throws into the outer catch.
                    if (!((IDictionary<string, dynamic>)data).ContainsKey(System.Web.HttpUtility.UrlDecode(page.Name) + "_" + this.VisualId + "_Data"))
                    {
                        if (((IDictionary<string, dynamic>)data).ContainsKey(System.Web.HttpUtility.UrlDecode(page.Name) + "_" + this.VisualId + "_Error"))
                        {
                            object errorMessageList = ((IDictionary<string, dynamic>)data)[System.Web.HttpUtility.UrlDecode(page.Name) + "_" + this.VisualId + "_Error"];
                            string errormessage = string.Empty;
                            // Here the error value may be a plain string, copied straight into the
                            // mode's message field, or a nested dictionary passed to the
                            // dictionary overload of ReadErrorMessage.
                            if (errorMessageList is string)
                            {
								if (!isRun)
								{
                                    errormessage = Message = errorMessageList.ToString();
								}
                                else
								{
                                    errormessage = Run_Message = errorMessageList.ToString();
								}
                            }
                            else
                                errormessage = ReadErrorMessage((IDictionary<string, object>)errorMessageList);
                            if (errormessage.Contains("Export data is not supported for this visual"))
                            {
                                if(isRun)
								{
                                    Run_Message = errormessage;
                                    Run_status = ArchitectedInterfaces.RunStatus.DatapassedIssueFound;
                                }
                                else
								{
                                    Message = errormessage;
                                    final_status = ArchitectedInterfaces.RunStatus.DatapassedIssueFound;
                                }
                            }
                            else{
                                if(isRun)
								{
                                    Run_Message = errormessage;
                                    Run_status = ArchitectedInterfaces.RunStatus.Failed;
                                }
                                else
								{
                                    Message = errormessage;
                                    this.final_status = ArchitectedInterfaces.RunStatus.Failed;
                                }
                            }
                            
                        }
						else
						{
							// Same no-data handling as the embedded branch, ending the call before
							// filters are read.
							if (isRun)
							{
                                RunData = null;
                                ProcessRunVisualData();
                                Run_status = ArchitectedInterfaces.RunStatus.DatapassednoIssueFound;
                            }
                            else
							{
                                BenchmarkData = null;
                                ProcessVisualData();
                                this.final_status = ArchitectedInterfaces.RunStatus.DatapassednoIssueFound;
                            }
                            return;
						}
					}
				}
				
                // Filters are read only when the grandparent enables Get_Visual_Filters. A
                // _Filters_Error entry is stored in FiltererrorMessage instead of extracting
                // filters, and a filter error leaves the visual's status unchanged.
                if(Parent.Parent.Get_Visual_Filters)
					{
					if(page.Parent.BIModel.SelectedBrowser==Common.Browser.Powerbiembeded)
					{
						if (jsonResponse.ContainsKey(System.Web.HttpUtility.UrlDecode(page.Name) + "_" + this.VisualId + "_Filters_Error"))
						{
							var filterMessageList = jsonResponse.Property(System.Web.HttpUtility.UrlDecode(page.Name) + "_" + this.VisualId + "_Filters_Error").Value;
							 FiltererrorMessage = ReadErrorMessage(filterMessageList);
						}
						else
						{
							Extract_Filters(data, isRun, false);
						}
					}
					else
					{
						if (((IDictionary<string, dynamic>)data).ContainsKey(System.Web.HttpUtility.UrlDecode(page.Name) + "_" + this.VisualId + "_Filters_Error"))
						{
							object filterMessageList = ((IDictionary<string, dynamic>)data)[System.Web.HttpUtility.UrlDecode(page.Name) + "_" + this.VisualId + "_Filters_Error"];
							// The as-cast yields null when the value is not a Dictionary<string,
							// object>, for example a plain string, so ReadErrorMessage receives
							// null in that case.
							FiltererrorMessage = ReadErrorMessage(filterMessageList as Dictionary<string, object>);
						}
						else
						{
							Extract_Filters(data, isRun, false);
						}
					}

				}
				
					try
					{
					// An exception in this block is logged and recorded in the mode's message, the
					// slot is cleared and processed, and execution then continues to the table
					// step instead of leaving the method.
					if(page.Parent.BIModel.SelectedBrowser==Common.Browser.Powerbiembeded)
					{
						// The embedded branch clears the slot before the lookup, so a missing
						// _Data key leaves it null without any log line.
						if(isRun)
						RunData = null;
                        else
						BenchmarkData = null;
						// Parent is the same object as page above, so this key matches the one
						// checked earlier.
						if (jsonResponse.ContainsKey(System.Web.HttpUtility.UrlDecode(Parent.Name) + "_" + this.VisualId + "_Data"))
						{
							var description = jsonResponse.Property(System.Web.HttpUtility.UrlDecode(Parent.Name) + "_" + this.VisualId + "_Data").Value;
							if(isRun)
							RunData = System.Text.Encoding.UTF8.GetBytes(description.ToString());
                            else
							BenchmarkData = System.Text.Encoding.UTF8.GetBytes(description.ToString());
                            bool PBIDebugData=false;
                            // PBIDebugData must parse as a boolean, otherwise logging stays off.
                            // Only the first 300 characters are logged: a 1,200-character payload
                            // logs characters 0 to 299, while a 50-character one logs in full.
                            bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["PBIDebugData"].ToString(), out PBIDebugData);
                            if (PBIDebugData)
                            {
                                Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Debug, "We got data from visual");
                                Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Debug, ((string)description.ToString()).Substring(0, ((string)description.ToString()).Length < 300 ? ((string)description.ToString()).Length : 300));
                            }
						   
						}
					}
					else
					{
						if (((IDictionary<string, dynamic>)data).ContainsKey(System.Web.HttpUtility.UrlDecode(Parent.Name) + "_" + this.VisualId + "_Data"))
						{
							object description = ((IDictionary<string, dynamic>)data)[System.Web.HttpUtility.UrlDecode(Parent.Name) + "_" + this.VisualId + "_Data"];
							if(isRun)
							RunData = System.Text.Encoding.UTF8.GetBytes(description.ToString());
                            else
							BenchmarkData = System.Text.Encoding.UTF8.GetBytes(description.ToString());
                            bool PBIDebugData = false;
                            bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["PBIDebugData"].ToString(), out PBIDebugData);
                            if (PBIDebugData)
                            {
                                Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Debug, "We got data from visual");
                                Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Debug, ((string)description.ToString()).Substring(0, ((string)description.ToString()).Length < 300 ? ((string)description.ToString()).Length : 300));
                            }
						}
						else
						{
							if(isRun)
							RunData = null;
                            else
							BenchmarkData = null;
                            // Unlike the embedded branch, a missing _Data key here is logged at
                            // debug level.
                            Common.Logging.Logger4Net.Write(Common.Logging.LogLevel.Debug, "We got empty data from visual");
						}
					}  
					// Processing runs after the slot is filled or cleared, so it sees this call's
					// result.
					if (isRun)
					{
						ProcessRunVisualData();
					}
					else
					{
						ProcessVisualData();
					}
                    }
					catch(Exception ex)
					{
                    // On failure the slot is cleared and the exception text recorded before
                    // processing, so processing works on an empty slot; the exception is logged
                    // last.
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
					Common.Logging.Logger4Net.WriteException(ex);
                }
                // Table building runs only for benchmark reads and only when Is_Table_Created is
                // already true. It reads BenchmarkData as CSV bytes, so a null slot throws into
                // the outer catch.
                if (!isRun && Is_Table_Created)
                {
                   
						int maxRows = 0;
                    string workspaceBackupPath = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "Report");
                    // A fresh GUID-named file under AppDirectory\Report receives the raw bytes,
                    // which are read back and parsed with a row cap from MaxRowsCount; if that
                    // setting does not parse, maxRows stays 0.
                    string logPath = Path.Combine(workspaceBackupPath, Guid.NewGuid().ToString() + ".csv");
                    if (!File.Exists(logPath))
                    {
                        if (!Directory.Exists(workspaceBackupPath))
                        {
                            Directory.CreateDirectory(workspaceBackupPath);
                        }

                        using (var machineFile = new FileStream(logPath, FileMode.Create, FileAccess.Write))
                        {
                            machineFile.Write(BenchmarkData, 0, BenchmarkData.Length);
                            machineFile.Close();
                        }
                        BenchmarkData = System.IO.File.ReadAllBytes(logPath);
                        int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRows);
                        this.visualData = ByteDataHelper.ReadToDataTable(BenchmarkData, maxRows, true, false, ".csv");

                    }
                    WorkschemaModel workSchemaModel = TreeModelData.Instance.CurrentWorkschema;
                    var masterMappedColumns_ = new MappingColumnCollection();
                    MappingColumn mappedColumn = null;
                    // Each DataColumn becomes a mapped column whose type name is the first
                    // Column_DataTypeCollection entry matching the CLR type: string to STRING,
                    // double to DOUBLE, int or short to INTEGER or LONG, DateTime to TIMESTAMP,
                    // bool to BOOLEAN. A decimal column, for instance, matches nothing and falls
                    // back to STRING.
                    foreach (DataColumn column in this.visualData.Columns)
                    {
                        mappedColumn = new MappingColumn();
                        mappedColumn.Column_Name = column.ColumnName;
                        var queryDataType = mappedColumn.Column_DataTypeCollection.Where(r => (column.DataType == typeof(ADOSTRING) && r.DATATYPE == "STRING") || column.DataType == typeof(ADODOUBLE) && r.DATATYPE == "DOUBLE" || (column.DataType == typeof(ADOINT) || column.DataType == typeof(ADOSHORT)) && (r.DATATYPE == "INTEGER" || r.DATATYPE == "LONG") || (column.DataType == typeof(DateTime)) && r.DATATYPE == "TIMESTAMP" || (column.DataType == typeof(ADOBOOL)) && r.DATATYPE == "BOOLEAN").FirstOrDefault();

                        if (queryDataType != null)
                        {
                            mappedColumn.DataType = queryDataType.DATATYPE;
                        }
                        else
                        {
                            mappedColumn.DataType = "STRING";
                        }
                        mappedColumn.Column_Format = "NONE";
                        mappedColumn.Is_Mapped = true;
                        masterMappedColumns_.Add(mappedColumn);
                    }
                    // The collection is round-tripped through XML and then filtered to joined or
                    // mapped columns; every column was built with Is_Mapped true, so all of them
                    // are kept.
                    string updatedXml = Common.Helper.XmlHelper.Serialize(masterMappedColumns_);


                    string updatedMappingXML__ = updatedXml;
                    var columnsAndDataTypes = string.Empty;

                    MappingColumnCollection Mping_Columns = new MappingColumnCollection(Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(updatedMappingXML__));
                    MappingColumnCollection visibleColumns = new MappingColumnCollection(from r in Mping_Columns where r.Is_Join || r.Is_Mapped select r);
                    string _columnsAndDataTypes = string.Empty;
                    var dataTypes = string.Empty;
                    Dictionary<string, string> dataTypeForSources = new Dictionary<string, string>();

                    // One SQL type string goes to every column: TEXT for a CSV connection,
                    // VARCHAR2(4000) for Oracle, and an empty string for any other connection.
                    if (workSchemaModel.DBType_Connection == SupportedDBType_Connection.CSV)
                        dataTypes = "TEXT";
                    else if (workSchemaModel.DBType_Connection == SupportedDBType_Connection.Oracle)
                        dataTypes = "VARCHAR2(4000)";
                    Dictionary<string, string> UpdatedCoulumnNames = new Dictionary<string, string>();
                    // Names are rewritten through GetUpdatedColumn, which sees the full name list.
                    // When two columns rewrite to the same name, the later one has its underscores
                    // trimmed and its index appended, so a repeated "Sales_" at index 3 becomes
                    // "Sales_3". The map is keyed by the original name.
                    for (int j = 0; j < visualData.Columns.Count; j++)
                    {
                        DataColumn column = visualData.Columns[j];
                        var columnName_ = GetUpdatedColumn(column.ColumnName, visualData.Columns.Cast<DataColumn>().ToList().Select(r => r.ColumnName).ToList());
                        if (UpdatedCoulumnNames.ContainsValue(columnName_))
                        {
                            columnName_ = columnName_.Trim('_');
                            columnName_ = columnName_ + "_" + j;
                        }
                        UpdatedCoulumnNames.Add(column.ColumnName, columnName_);
                    }
                    foreach (MappingColumn mappingColumn in visibleColumns)
                    {

                        _columnsAndDataTypes += mappingColumn.Column_Name + ",";
                        var columnName = mappingColumn.Column_Name.Trim();
                        try
                        {
                            // FirstOrDefault on the dictionary yields a default pair with a null
                            // Value when no key matches, so columnName can be null; the quoted
                            // form below then uses an empty name.
                            columnName = UpdatedCoulumnNames.Where(r => (r.Key == mappingColumn.Column_Name)).FirstOrDefault().Value;
                        }
                        catch { }
                        // Only ODBC and CSV database types add a column definition. Each name is
                        // double-quoted with embedded quotes doubled, so My"Col with TEXT becomes
                        // "My""Col" TEXT, followed by a comma.
                        if (workSchemaModel.DBType == SupportedDBType.ODBC)
                            columnsAndDataTypes += "\"" + (columnName ?? string.Empty).Replace("\"", "\"\"") + "\" " + dataTypes + ", ";
                        else if (workSchemaModel.DBType == SupportedDBType.CSV)
                            columnsAndDataTypes += "\"" + (columnName ?? string.Empty).Replace("\"", "\"\"") + "\" " + dataTypes + ", ";
                        dataTypeForSources.Add(columnName, dataTypes);
                    }

                    // The loop leaves a trailing comma, which is removed here, e.g. "A" TEXT, "B"
                    // TEXT, becomes "A" TEXT, "B" TEXT.
                    if (columnsAndDataTypes.Trim().EndsWith(","))
                        columnsAndDataTypes = columnsAndDataTypes.Trim().Substring(0, (columnsAndDataTypes.Trim().Length - 1));
                    if (_columnsAndDataTypes.Trim().EndsWith(","))
                        _columnsAndDataTypes = _columnsAndDataTypes.Trim().Substring(0, (_columnsAndDataTypes.Trim().Length - 1));
                    // Two identically shaped tables are built, Table_Name and Table_Name_BM; both
                    // are dropped first and then created, and the same rows go to each.
                    var QUERY = "Create Table " + Table_Name + " ( {0} )";
                    QUERY = string.Format(QUERY, columnsAndDataTypes);

                    var QUERY_BM = "Create Table " + Table_Name + "_BM" + "  ( {0} )";
                    QUERY_BM = string.Format(QUERY_BM, columnsAndDataTypes);
                    DropTable("Drop Table " + this.Table_Name + "_BM", workSchemaModel, Test_CaseId, TestPlan.Id);
                    DropTable("Drop Table " + this.Table_Name, workSchemaModel, Test_CaseId, TestPlan.Id);
                    CreateTable(QUERY, workSchemaModel);
                    CreateTable(QUERY_BM, workSchemaModel);
                    // BenchmarkData is parsed again with the same row cap to get a fresh table,
                    // and a copy is renamed to the rewritten column names before upload.
                    int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRows);
                    this.visualData = ByteDataHelper.ReadToDataTable(BenchmarkData, maxRows, true, false, ".csv");
                    DataTable dt = visualData.Copy();

                    // Renaming and upload happen only when there are rows; with zero rows,
                    // Create_Data_Model receives the copy with its original column names.
                    if (visualData.Rows.Count > 0)
                    {

                        for (int i = 0; i < dt.Columns.Count; i++)
                            dt.Columns[i].ColumnName = UpdatedCoulumnNames.Where(r => (r.Key == dt.Columns[i].ColumnName)).FirstOrDefault().Value;
                        DBManager.BulkUploadData(workSchemaModel, dt, Table_Name, TestCaseId, TestPlan.Id, dataTypeForSources);
                        DBManager.BulkUploadData(workSchemaModel, dt, Table_Name + "_BM", TestCaseId, TestPlan.Id, dataTypeForSources);
                    }
                    Create_Data_Model(workSchemaModel, dt, Table_Name);
                    // The flag is set after the data model is created, so an exception in the DDL,
                    // upload or model step leaves it unchanged.
                    Is_Table_Created = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure outside the inner try, including the table-building step, lands
                // here. The mode's slot is cleared, the message set, the slot processed and the
                // exception logged, while statuses set earlier in this call stay as they were.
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

                Common.Logging.Logger4Net.WriteException(ex);
            }
        }
    }
}
