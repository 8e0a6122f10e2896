/*
 * Fetches saved report outputs and version lists from a report server over SOAP, pulls
 * drill-through target paths out of report XML, and turns a saved MHT page into PDF with an
 * external tool. The two document methods share one setup sequence before a content manager query
 * under the document's search path: process-wide ServicePointManager settings, a connection check
 * for some connection types, a fresh session when the old one is no longer alive, and a session
 * header carrying the session cookie plus any extra cookies. GetReportDocumentDataVersions picks
 * the stored output whose format matches the request and, for "DATA", rebuilds the CSV through a
 * temp file and a DataTable. SaveMHTFile and MHT_to_PDF build the same file name from the model
 * name, so the save has to run before the conversion. Failures in the methods with try blocks are
 * logged and swallowed, so callers get null or empty results instead of exceptions.
 */
using BusinessObjects.DSWS.BICatalog;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Microsoft.Rest.TransientFaultHandling;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using Selvivik.Data.Helper;
using System.Data.OleDb;
using System.Diagnostics;
using System.Threading;
using cognosdotnet_10_2;
using System.Windows;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using BusinessObjects.DSWS;
using System.Net;
using System.Web;
using BusinessObjects.DSWS.Session;
using Selvivik.Common.Controls;
using System.Net.Sockets;

namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// Returns the bytes of the document's stored output whose format matches the requested
        /// one, or null when nothing matches or an error is caught. The timeout is in seconds and
        /// row_count caps the rows kept when the format is "DATA".
        /// </summary>
        public byte[] GetReportDocumentDataVersions(BIModel model, string docid, string docUID, string format, int row_count,int timeout)
        {
            byte[] data = null;
            
            try
            {
                // The docid arrives with apostrophes doubled, so "a''b" becomes "a'b" before the
                // lookup; the looked-up id replaces the caller's docUID argument.
                docUID = Instance.GetInfoObjectCUID(model,docid.Replace("''","'"));
                #region setting service point  
                // ServicePointManager settings are static, so they apply to every HTTP connection
                // in the process, not only to the two services created below.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                int maxIdleTime = 100;
                // The setting is in seconds: 100 gives 100000 ms. A value that does not parse
                // leaves maxIdleTime at 0, because TryParse always writes its out argument.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxIdleTime * 1000;
                System.Net.CookieContainer cookieContainer = new System.Net.CookieContainer();
                // Only the two connection types in the second branch get a connection check before
                // the service calls; the custom types go straight on.
                if (model.BI_Conn_Type == BIConnectionType.COGNOS_Custom || model.BI_Conn_Type == BIConnectionType.COGNOS_Custom_SSO)
                {
                }
                else if (model.BI_Conn_Type == BIConnectionType.COGNOS_Selenium || model.BI_Conn_Type == BIConnectionType.COGNOS_Selenium_SSO)
                {
                    double TestTimeout = 0;
                    Cookie_Container.CheckSeleniumConnection(model, true, ref TestTimeout, false, false, false);
                }
                #endregion
                cognosdotnet_10_2.reportService1 reportService = new cognosdotnet_10_2.reportService1();
                reportService.Url = model.Url;
                // Seconds to milliseconds for the SOAP proxy: a timeout of 30 becomes 30000.
                reportService.Timeout = timeout * 1000;
                cognosdotnet_10_2.contentManagerService1 contentManagerService = new cognosdotnet_10_2.contentManagerService1();
                contentManagerService.Url = model.Url;
                contentManagerService.Timeout = timeout * 1000;
                searchPathSingleObject searchPath = new searchPathSingleObject();
                searchPath.Value = "~";
                biBusHeader biBusHeaderValue = new biBusHeader();
                cookieVar[] cookieVars = new cookieVar[1];
                cookieVars[0] = new cookieVar();
                cookieVars[0].name = "cam_passport";
                // The model's cached session fields are cleared before a new session id is
                // created, so the new session does not start from the old cookies or session
                // object.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                // The session id is sent to the server as the single cookie var with the name set
                // above.
                cookieVars[0].value = model.SessionId;
                hdrSession hdrSession = new hdrSession();
                hdrSession.cookieVars = cookieVars;
                biBusHeaderValue.hdrSession = hdrSession;
                // A header already cached for this model id takes precedence; both services then
                // share the cached header, and the one just built with the current session id is
                // not sent.
                if (this.biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                    reportService.biBusHeaderValue = this.biBusHeaderValue[model.Id.ToString()];
                    contentManagerService.biBusHeaderValue = this.biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                    reportService.biBusHeaderValue = biBusHeaderValue;
                    contentManagerService.biBusHeaderValue = biBusHeaderValue;
                }
                // Cookies held for Additional_url are copied into setCookieVars. The array is
                // sized from one GetCookies call and filled from a second, and both services point
                // at the same header object, so the two assignments below set one field, including
                // on a cached header.
                if (model.Additional_cookie != null)
                {
                    setCookieVar[] cookieVar = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    var index = 0;
                    foreach (Cookie cookie in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        cookieVar[index] = new setCookieVar();
                        cookieVar[index].domain = cookie.Domain;
                        cookieVar[index].name = cookie.Name;
                        cookieVar[index].path = cookie.Path;
                        cookieVar[index].value = cookie.Value;
                        index++;
                    }

                    reportService.biBusHeaderValue.hdrSession.setCookieVars = cookieVar;
                    contentManagerService.biBusHeaderValue.hdrSession.setCookieVars = cookieVar;
                }
                // Maps the requested format, trimmed and upper-cased, to the server's output
                // format name: PDF to PDF, DATA to CSV, EXCEL2007 to xlsxData, EXCEL2003 to
                // spreadsheetML, HTML to HTML. Any other value keeps PDF.
                var ReportFormat = "PDF";
                if (format.Trim().ToUpper() == "PDF")
                    ReportFormat = "PDF";
                else if (format.Trim().ToUpper() == "DATA")
                    ReportFormat = "CSV";
                else if (format.Trim().ToUpper() == "EXCEL2007")
                    ReportFormat = "xlsxData";
                else if (format.Trim().ToUpper() == "EXCEL2003")
                    ReportFormat = "spreadsheetML";
                else if (format.Trim().ToUpper() == "HTML")
                    ReportFormat = "HTML";
                searchPathMultipleObject search = new searchPathMultipleObject();
                // The query asks for the output children of the document, using the same
                // apostrophe-collapsed path as the lookup above.
                search.Value = $"{docid.Replace("''","'")}/output";
                try
                {
                    baseClass[] resultSet = new baseClass[0];
                    var propEnumVersion = new propEnum[] { propEnum.defaultName, propEnum.searchPath, propEnum.format, propEnum.defaultOutputFormat, propEnum.modelPath, propEnum.status, propEnum.dateCreated, propEnum.modificationTime, propEnum.deliveryTime, propEnum.dataModificationTime, propEnum.outputDate, propEnum.outputLocation, propEnum.previewUri, propEnum.reportOptions, propEnum.reportOutputVersion, propEnum.deliveryDefinitionRunKey, propEnum.signature, propEnum.item, propEnum.packageOrUrl, propEnum.newdmnTime, propEnum.iscognosCreated, propEnum.jobAlertLevels, propEnum.userPrivilege, propEnum.versionEndDate, propEnum.versionID, propEnum.versionMajorMinor, propEnum.versionName };
                    searchPathMultipleObject version_search = new searchPathMultipleObject();
                    var queryOptions = new queryOptions
                    {
                        maxDataBytes = "2147483000"
                    };
                    // Each result is cast to an output and compared by format name without regard
                    // to case. When several outputs match, the last one in the result order wins;
                    // a result that is not an output throws and is caught below, keeping any data
                    // found before it.
                    resultSet = contentManagerService.query(search, propEnumVersion, new sort[0], queryOptions);
                    for (int resultCount = 0; resultCount < resultSet.Length; resultCount++)
                    {
                        if (((cognosdotnet_10_2.output)resultSet[resultCount]).format.value.ToUpper() == ReportFormat.ToUpper())
                        {
                            data = ((cognosdotnet_10_2.output)resultSet[resultCount]).data.value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.Write(LogLevel.Fatal, "Unable to get data");
                    Logger4Net.WriteException(ex);
                }
                // For "DATA", the raw CSV is parsed into a DataTable and written out again with
                // every header and field in double quotes and inner quotes doubled: the field He
                // said "hi" becomes "He said ""hi""".
                if (format.ToUpper().Trim() == "DATA")
                {
                    if (data != null && data.Length > 0)
                    {
                        var directoryPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                        // A new Guid per call keeps concurrent calls from sharing a temp file; if
                        // the path already existed the raw bytes would be returned untouched.
                        var csvPath = Path.Combine(directoryPath, Guid.NewGuid().ToString() + ".csv");
                        if (!File.Exists(csvPath))
                        {
                            if (!Directory.Exists(directoryPath))
                            {
                                Directory.CreateDirectory(directoryPath);
                            }
                            try
                            {
                                using (FileStream fs = new FileStream(csvPath, FileMode.Create, FileAccess.Write))
                                {
                                    fs.Write(data, 0, data.Length);
                                    fs.Close();
                                }
                                data = File.ReadAllBytes(csvPath);
                                // row_count is passed to the parser as well as used as the cap in
                                // the row loop below.
                                var dt = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(data, row_count, true, false, ".csv");
                                StringBuilder sb = new StringBuilder("");
                                var headers = dt.Columns.Cast<DataColumn>().Select(column => "\"" + column.ColumnName.ToString().Replace("\"", "\"\"") + "\"");
                                bool isReplaceCommaInCSV = true;
                                // When the setting is true, commas in column names become
                                // underscores: the header Sales, Q1 is written as "Sales_ Q1". A
                                // value that does not parse sets the flag to false.
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out isReplaceCommaInCSV);
                                if(isReplaceCommaInCSV)
                                    headers = from r in headers select r.Replace(',', '_');
                                // With no columns nothing is appended, so the result below becomes
                                // an empty byte array rather than null.
                                if (headers.Count() > 0)
                                {
                                    sb.AppendLine(string.Join(",", headers));
                                    var rIndex = 0;
                                    foreach (DataRow row in dt.Rows)
                                    {
                                        var values = row.ItemArray.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                                        sb.AppendLine(string.Join(",", values));
                                        rIndex = rIndex + 1;
                                        // The cap is checked after each row is written, so a
                                        // row_count of 0 or less still yields one data row: the
                                        // first row sets rIndex to 1, which is at least 0, and the
                                        // loop stops.
                                        if (rIndex >= row_count)
                                            break;
                                    }
                                }
                                // The rebuilt CSV is returned as UTF-8 bytes without a byte-order
                                // mark.
                                data = Encoding.UTF8.GetBytes(sb.ToString());
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            finally
                            {
                                try
                                {
                                    // The temp file is removed whether or not the rebuild worked;
                                    // a failed delete is ignored so it cannot replace the result.
                                    File.Delete(csvPath);
                                }
                                catch { }
                            }
                        }
                    }
                }

            }
            catch (SoapException sex)
            {
                var soapHelper = new SoapExceptionHelper(sex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(sex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, soapHelper.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return data;
        }
        /// <summary>
        /// Lists the document's report versions as name-to-search-path pairs, plus a "Latest
        /// Version" entry when at least one version exists. The timeout comes from the
        /// CommonTimeOut setting in seconds. The dictionary is returned empty or partly filled when
        /// an error is caught.
        /// </summary>
        public Dictionary<string,string> GetReportDocumentVersions(BIModel model, string docid, string docUID, string format)
        {
            Dictionary<string, string> resultVersion = new Dictionary<string, string>();
            try
            {
                var timeout = 1000;
                // A setting that does not parse leaves timeout at 0, because TryParse overwrites
                // the default of 1000.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
                docUID = Instance.GetInfoObjectCUID(model, docid.Replace("''", "'"));
                #region setting service point  
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                int maxIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxIdleTime * 1000;
                System.Net.CookieContainer cookieContainer = new System.Net.CookieContainer();
                if (model.BI_Conn_Type == BIConnectionType.COGNOS_Custom || model.BI_Conn_Type == BIConnectionType.COGNOS_Custom_SSO)
                {
                }
                else if (model.BI_Conn_Type == BIConnectionType.COGNOS_Selenium || model.BI_Conn_Type == BIConnectionType.COGNOS_Selenium_SSO)
                {
                    double TestTimeout = 0;
                    Cookie_Container.CheckSeleniumConnection(model, true, ref TestTimeout, false, false, false);
                }
                #endregion
                cognosdotnet_10_2.reportService1 reportService = new cognosdotnet_10_2.reportService1();
                reportService.Url = model.Url;
                reportService.Timeout = timeout * 1000;
                cognosdotnet_10_2.contentManagerService1 contentManagerService = new cognosdotnet_10_2.contentManagerService1();
                contentManagerService.Url = model.Url;
                contentManagerService.Timeout = timeout * 1000;
                searchPathSingleObject searchPath = new searchPathSingleObject();
                searchPath.Value = "~";
                biBusHeader biBusHeaderValue = new biBusHeader();
                cookieVar[] cookieVars = new cookieVar[1];
                cookieVars[0] = new cookieVar();
                cookieVars[0].name = "cam_passport";
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                cookieVars[0].value = model.SessionId;
                hdrSession hdrSession = new hdrSession();
                hdrSession.cookieVars = cookieVars;
                biBusHeaderValue.hdrSession = hdrSession;
                if (this.biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                    reportService.biBusHeaderValue = this.biBusHeaderValue[model.Id.ToString()];
                    contentManagerService.biBusHeaderValue = this.biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                    reportService.biBusHeaderValue = biBusHeaderValue;
                    contentManagerService.biBusHeaderValue = biBusHeaderValue;
                }
                if (model.Additional_cookie != null)
                {
                    setCookieVar[] cookieVar = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    var index = 0;
                    foreach (Cookie cookie in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        cookieVar[index] = new setCookieVar();
                        cookieVar[index].domain = cookie.Domain;
                        cookieVar[index].name = cookie.Name;
                        cookieVar[index].path = cookie.Path;
                        cookieVar[index].value = cookie.Value;
                        index++;
                    }

                    reportService.biBusHeaderValue.hdrSession.setCookieVars = cookieVar;
                    contentManagerService.biBusHeaderValue.hdrSession.setCookieVars = cookieVar;
                }
              
              searchPathMultipleObject search = new searchPathMultipleObject();
                // Queries the reportVersion children under the document path.
                search.Value = $"{docid.Replace("''", "'")}/reportVersion";
                try
                {
                    baseClass[] resultSet = new baseClass[0];
                    var propEnumVersion = new propEnum[] { propEnum.defaultName, propEnum.searchPath, propEnum.format, propEnum.defaultOutputFormat, propEnum.modelPath, propEnum.status, propEnum.dateCreated, propEnum.modificationTime, propEnum.deliveryTime, propEnum.dataModificationTime, propEnum.outputDate, propEnum.outputLocation, propEnum.previewUri, propEnum.reportOptions, propEnum.reportOutputVersion, propEnum.deliveryDefinitionRunKey, propEnum.signature, propEnum.item, propEnum.packageOrUrl, propEnum.newdmnTime, propEnum.iscognosCreated, propEnum.jobAlertLevels, propEnum.userPrivilege, propEnum.versionEndDate, propEnum.versionID, propEnum.versionMajorMinor, propEnum.versionName };
                    searchPathMultipleObject version_search = new searchPathMultipleObject();
                    var queryOptions = new queryOptions
                    {
                        maxDataBytes = "2147483000"
                    };
                    resultSet = contentManagerService.query(search, propEnumVersion, new sort[0], queryOptions);
                    for (int resultCount = 0; resultCount < resultSet.Length; resultCount++)
                    {
                        var path = resultSet[resultCount].searchPath.value;
                        // The key is the last piece left after splitting the search path on the
                        // version step, the name predicate and the brackets:
                        // "/content/folder[@name='R']/reportVersion[@name='V1']" splits into
                        // "/content/folder", "'R'" and "'V1'", so the key is 'V1' with its quotes.
                        // Two versions giving the same key throw on Add, which the catch below
                        // turns into a partial result without the latest entry.
                        resultVersion.Add(path.Split(new string[] { "/reportVersion", "@name=", "[", "]" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault(), path);
                    }
                    // The latest entry uses the docid exactly as passed in, with doubled
                    // apostrophes kept, and a last() predicate instead of a name.
                    if (resultSet.Count()>0)
                        resultVersion.Add("Latest Version", $"{docid}/reportVersion[last()]");
                }
                catch (Exception ex)
                {
                    Logger4Net.Write(LogLevel.Fatal, "Unable to get data");
                    Logger4Net.WriteException(ex);
                }
              
               

            }
            catch (SoapException sex)
            {
                var soapHelper = new SoapExceptionHelper(sex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(sex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, soapHelper.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return resultVersion;
        }

        /// <summary>
        /// Writes an XML node and its descendants depth-first as comma-terminated text. An
        /// element's attribute values go on one line, as in "1,2,". A node whose Attributes is
        /// null, such as a text node, writes its InnerText and a comma with no line break. An
        /// element with no attributes has an empty collection and writes nothing itself. For
        /// &lt;row a="1" b="2"&gt;&lt;c&gt;x&lt;/c&gt;&lt;/row&gt; the output is "1,2," then a line
        /// break, then "x,".
        /// </summary>
        private void getsubnode(XmlNode vnode, TextWriter outfilewriter)
        {
            // Both loops return at the end of their first pass, so each one acts as an if: the
            // first handles nodes with children and recurses into each child, the second handles
            // leaves.
            while (vnode.HasChildNodes)
            {
                string line = "";
                if (vnode.Attributes != null)
                {
                    foreach (XmlAttribute vXmlAttribute in vnode.Attributes)
                    {
                        line = line + vXmlAttribute.Value + ",";
                    }

                    if (!string.IsNullOrEmpty(line))
                        outfilewriter.WriteLine(line);
                }
                else
                {
                    line = line + vnode.InnerText + ",";
                    if (!string.IsNullOrEmpty(line))
                        outfilewriter.Write(line);
                }

                foreach (XmlNode child in vnode)
                {
                    this.getsubnode(child, outfilewriter);
                }
                return;
            }

            // A leaf with attribute values ends its line; a leaf without an attribute collection
            // appends its text to the current line.
            while (!vnode.HasChildNodes)
            {
                string line = "";
                if (vnode.Attributes != null)
                {
                    foreach (XmlAttribute vXmlAttribute in vnode.Attributes)
                    {
                        line = line + vXmlAttribute.Value + ",";
                    }

                    if (!string.IsNullOrEmpty(line))
                    {
                        outfilewriter.WriteLine(line);
                        return;
                    }
                }
                else
                {
                    line = line + vnode.InnerText + ",";
                    if (!string.IsNullOrEmpty(line))
                        outfilewriter.Write(line);
                }
                return;
            }
        }

        /// <summary>
        /// Writes the page text to ActivityReport under the application directory, in the .mht file
        /// that MHT_to_PDF reads for the same model.
        /// </summary>
        private static void SaveMHTFile(BIModel model, string data)
        {
            try
            {
                // Bare LF line endings are widened to CRLF before writing.
                data = data.Replace("\n", "\r\n");
                string path = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "ActivityReport");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // Spaces in the model name become underscores: "Sales Report" gives
                // Sales_Report.mht, so two models whose names differ only in spaces or underscores
                // share one file.
                string fileName = Path.Combine(path, model.Name.ToString().Replace(" ", "_") + ".mht");

                // FileMode.Create replaces any earlier file of that name. Closing the writer also
                // closes the file stream it wraps.
                var fs = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter writer = new StreamWriter(fs);

                writer.Write(data);
                writer.Flush();
                writer.Close();
            }
            catch (SoapException sex)
            {
                var soapHelper = new SoapExceptionHelper(sex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(sex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, soapHelper.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Converts the .mht file written by SaveMHTFile for the same model name into PDF with an
        /// external tool and returns the PDF bytes, or null when anything fails.
        /// </summary>
        private byte[] MHT_to_PDF(BIModel model)
        {
            byte[] bytesArray = null;

            try
            {
                string path = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "ActivityReport");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // The tool runs in a working directory taken from the WorkingDirectory setting,
                // relative to the application directory.
                string directory = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, ConfigSharedData.Instance.ConfigSettings["WorkingDirectory"].ToString());

                string fileName_mht = Path.Combine(path, model.Name.ToString().Replace(" ", "_") + ".mht");
                string fileName_PDF = Path.Combine(path, model.Name.ToString().Replace(" ", "_") + ".pdf");
                // The arguments are the quoted source and target paths followed by three numeric
                // options from settings. int.Parse throws on a setting that is not a number, which
                // lands in the catch below and returns null.
                string args = "\"" + fileName_mht + "\" \"" + fileName_PDF + "\" -delaytime " + int.Parse(ConfigSharedData.Instance.ConfigSettings["DelayTime"].ToString()) + " -bheight " + int.Parse(ConfigSharedData.Instance.ConfigSettings["BHeight"].ToString()) + " -bwidth " + int.Parse(ConfigSharedData.Instance.ConfigSettings["BWidth"].ToString());

                // A tool copy in the working directory is preferred; otherwise the bare name is
                // left for process start to resolve.
                string toolPath = Path.Combine(directory, "htmltools.exe");
                if (!File.Exists(toolPath))
                {
                    toolPath = "htmltools.exe";
                }

                // The converter is run to its end before the PDF is read.
                RunCommands.GetCommandOutputSimple(new ProcessStartInfo(toolPath, args) { WorkingDirectory = directory }, true);

                // After the tool has exited, the method waits a further number of milliseconds
                // from the ReportSavingDelayTime setting before reading the PDF.
                Thread.Sleep(int.Parse(ConfigSharedData.Instance.ConfigSettings["ReportSavingDelayTime"].ToString()));


                // Both files are deleted only after a successful read, so when the PDF is missing
                // the exception skips the deletes and the .mht file stays on disk.
                bytesArray = File.ReadAllBytes(fileName_PDF);
                File.Delete(fileName_mht);
                File.Delete(fileName_PDF);
            }
            catch (SoapException sex)
            {
                var soapHelper = new SoapExceptionHelper(sex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(sex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, soapHelper.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return bytesArray;
        }

        /// <summary>
        /// Collects drill-through targets for a report. It fetches the report XML for the catalog
        /// path, walks REPORTDRILLS, then each REPORTDRILL, then each REPORTPATH element that has
        /// attributes, and adds one BIModel per path attribute, in document order. The timeout is
        /// passed on to GetReportXML.
        /// </summary>
        public BIModelCollection GetDrillDownReports(BIModel model, string r_path, string format, int timeout)
        {
            BIModelCollection Reports = new BIModelCollection();
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // External resources are not resolved, DTDs are parsed, and entity expansion is capped
            // at 1024 characters for every reader created below.
            readerSettings.XmlResolver = null;
            readerSettings.ProhibitDtd = false;
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            readerSettings.MaxCharactersFromEntities = 1024;
            try
            {
                #region setting service point  
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                int maxIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxIdleTime * 1000;
                #endregion
                string result = string.Empty;
                // Only the part before the first "--" is the catalog path: "/content/r--x" gives
                // "/content/r". An empty r_path, or one made only of "--", leaves no piece, and
                // the index throws into the catch, returning an empty collection.
                string catalog_path = r_path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                result = Instance.GetReportXML(model, catalog_path, format.ToString(), timeout);
                if (!string.IsNullOrEmpty(result))
                {
                    result = Instance.ReAlignxml(result);
                    // Every ampersand is turned into a character reference so that bare ones
                    // parse. An existing entity such as "a&amp;b" becomes "a&#38;amp;b", reads
                    // back as the text "a&amp;b", and is turned into "a&b" by the replacements
                    // below.
                    result = result.Replace("&", "&#38;");
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, "Catalog xml for Drill Reports: " + r_path + Environment.NewLine);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Verbose, result);
                    XmlReader reader = XmlReader.Create(new StringReader(result), readerSettings);
                    while (!reader.EOF)
                    {
                        reader.MoveToContent();
                        // Element names are matched without regard to case, and each matching
                        // subtree is read out and parsed again in a reader of its own after
                        // ReAlignxml.
                        if (reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper().Trim() == "REPORTDRILLS")
                        {
                            string first_ReportDrill = reader.ReadOuterXml();
                            XmlReader reader1 = XmlReader.Create(new StringReader(Instance.ReAlignxml(first_ReportDrill)), readerSettings);
                            while (!reader1.EOF)
                            {
                                reader1.MoveToContent();
                                if (reader1.NodeType == XmlNodeType.Element && reader1.Name.ToUpper().Trim() == "REPORTDRILL")
                                {
                                    string innerReport = reader1.ReadOuterXml();
                                    XmlReader reader2 = XmlReader.Create(new StringReader(Instance.ReAlignxml(innerReport)), readerSettings);
                                    while (!reader2.EOF)
                                    {
                                        reader2.MoveToContent();

                                        if (reader2.NodeType == XmlNodeType.Element && reader2.Name.ToUpper().Trim() == "REPORTPATH" && reader2.HasAttributes)
                                        {
                                            // Undoes the ampersand escaping from above, so the
                                            // path stored on the model holds plain ampersands.
                                            string inner_report_path = Convert.ToString(reader2.GetAttribute("path")).Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                            BIModel Report = new BIModel { Paths = inner_report_path };
                                            Reports.Add(Report);
                                        }
                                        reader2.Read();
                                    }
                                }
                                reader1.Read();
                            }
                        }
                        reader.Read();
                    }
                }
            }
            catch (SoapException sex)
            {
                var soapHelper = new SoapExceptionHelper(sex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(sex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, soapHelper.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return Reports;
        }
    }
}
