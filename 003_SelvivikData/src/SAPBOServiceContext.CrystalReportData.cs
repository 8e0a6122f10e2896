/*
 * Exports a Crystal Report document from an SAP BusinessObjects server over its REST interface and
 * returns the exported file as bytes. GetCrystalReportData first sets process-wide
 * ServicePointManager options and prepares connection cookies according to the model's connection
 * type. It then opens a session through CreateSAPSession and sends that session's logon token with
 * the request. The export URL is built from the model's REST address, the document id, a MIME type
 * chosen from the format, and a query string converted from the encoded Parameters string. For the
 * DATA format the CSV response is parsed into a table and rewritten as quoted CSV capped at
 * row_count rows; other formats return the response body unchanged, and failures inside the main
 * try are logged and give a null result.
 */
using Selvivik.Entities;
using System;
using System.Text;
using System.Linq;
using System.IO;
using System.Data;
using Selvivik.Common.Logging;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Selvivik.Common;
using System.Data.Common;
using System.Net.NetworkInformation;
using Selvivik.Data.Helper;
using System.Web;
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.BICatalog;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.ReportEngine;
using BusinessObjects.DSWS.Session;

namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Gets the crystal report data.
        /// </summary>
        /// <returns>The crystal report data.</returns>
        /// <param name="model">Model.</param>
        /// <param name="docid">Docid.</param>
        /// <param name="format">Format.</param>
        /// <param name="Parameters">Parameters.</param>
        /// <param name="row_count">Row count.</param>
        public byte[] GetCrystalReportData(BIModel model, string docid, string format, string Parameters,int row_count,bool Is_New,int timeout)
        {
            // Stays null when the model is not a Crystal Report SDK type or when a step inside the
            // try block throws, so in those cases callers receive null rather than an exception.
            byte[] OutPutData = null;
            string SessionId = string.Empty; 

            // ServicePointManager settings are static, so these lines change behaviour for every
            // later HTTP request the process makes, not only for this export.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;

            // The callback accepts a server certificate only when the TLS handshake reported no
            // policy errors, and it replaces any callback set earlier in the process.
            ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
        
            int maxServicePointIdleTime = 100;
            // The initial 100 is always overwritten: a parsable setting gives its value in
            // seconds, and otherwise TryParse writes 0. The next line multiplies by 1000 because
            // MaxServicePointIdleTime is in milliseconds, so 100 becomes 100000.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
            ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000;

            // Cookie preparation runs outside the try block, so exceptions from these calls reach
            // the caller instead of being logged and turned into null.
            if (model.BI_Conn_Type == BIConnectionType.SAPBOWIDeskTop)
            {

                Cookie_Container.CreateSiteMinderCookie(model, true);
            }
            else if (model.BI_Conn_Type == BIConnectionType.SAPBOBrowserBased)
            {
                Cookie_Container.CreateBrowserBasedCookie(model);
            }
            else if (model.BI_Conn_Type == BIConnectionType.SAPBOT2 || model.BI_Conn_Type == BIConnectionType.SAPBOT1)
            {
                // TotalRowCount is only the ref argument the call requires; its value is not read
                // afterwards.
                double TotalRowCount = 0;
                Cookie_Container.CheckSeleniumConnection(model, true, ref TotalRowCount, false, false, false);
            }

            try
            {
                // A non-positive row_count falls back to the MaxRowsCount setting, and if that
                // setting doesn't parse, TryParse sets row_count to 0.
                if (row_count <= 0)
                {
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
                }

                Logger4Net.Write(LogLevel.Debug, "Object Check");

                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.SAPCrystalReport)
                {
                    // The session must exist before the request is built, because SessionId is
                    // read from the model after this call and sent later as the X-SAP-LogonToken
                    // header.
                    CreateSAPSession(model);
                    SessionId = model.SessionId;
                    var Url = model.SAP_Rest_Url;
                    // Splitting on "biprws" and keeping the first piece leaves the server part in
                    // front of it, so a REST URL of the form <server>/biprws/ yields <server>/, to
                    // which the infostore export path for docid is appended.
                    var fullUrl = Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    fullUrl = fullUrl + @"biprws/infostore/" + docid + "/rpt/export";
                    // Format matching ignores case and surrounding spaces. A format not listed
                    // here adds no mime_type, and the parameter step below then starts the query
                    // with "?".
                    if (format.ToUpper().Trim() == "PDF")
                    {
                        fullUrl = fullUrl + "?mime_type=application/pdf";
                    }
                    else if (format.ToUpper().Trim() == "DATA")
                    {
                        fullUrl = fullUrl + "?mime_type=text/csv";
                    }
                    else if (format.ToUpper().Trim() == "EXCEL2003")
                    {
                        fullUrl = fullUrl + "?mime_type=application/vnd.ms-excel";
                    }
                    else if (format.ToUpper().Trim() == "EXCEL2007")
                    {
                        fullUrl = fullUrl + "?mime_type=application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    }
                    else if (format.ToUpper().Trim() == "HTML")
                    {
                        // HTML adds only "?&", so the parameters appended below follow an empty
                        // query entry instead of a mime_type.
                        fullUrl = fullUrl + "?&";
                    }
                    string url_Paramters = string.Empty;
                    // Parameters is an ampersand-separated list of name=value pairs. The name
                    // carries the report parameter key after a "#_#" marker, and the value has the
                    // form type#-#values, where values may be one item, a comma list, or bracketed
                    // groups such as [A,B][C].
                    if (!string.IsNullOrEmpty(Parameters))
                    {
                        Logger4Net.Write(LogLevel.Debug, "Applying Parameters");
                        string[] criteriaSeparators = { "&" };
                        char[] charSeparators = new char[] { '=' };
                        string[] parameterList = Parameters.Split(criteriaSeparators, StringSplitOptions.RemoveEmptyEntries);

                        string[] prop_seperators = { "#_#" };
                        string[] char_seperators1 = new string[] { "]" };
                        string[] char_seperators2 = new string[] { "[" ,","};
                        foreach (string parameter in parameterList)
                        {
                            string param_key = string.Empty;
                            string param_val = string.Empty;
                            // Splitting on '=' with empty entries removed means that a value which
                            // itself contains '=' keeps only the part before the second '='.
                            string[] keyValuePair = parameter.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);
                            Parameter_Collection_Values model1 = new Parameter_Collection_Values();
                            if (keyValuePair.Length >= 1)
                            {
                                // Both parts are URL-decoded before use, so encoded separators
                                // such as %23 become '#' before the "#_#" and "#-#" splits run.
                                model1.Parameter_Name  = HttpUtility.UrlDecode(keyValuePair[0]).Trim();

                            }
                            if (keyValuePair.Length >= 2)
                            {
                                model1.Parameter_Value = HttpUtility.UrlDecode(keyValuePair[1]);
                            }
                            string[] prop_values = model1.Parameter_Name.Split(prop_seperators, StringSplitOptions.RemoveEmptyEntries);
                            if (prop_values.Length > 1)
                            {
                                // The key is the second "#_#" piece. A name without the marker
                                // leaves param_key empty, which produces a query entry that starts
                                // with "=".
                                param_key = prop_values[1].Trim();
                            }
                            // Any '+' still present after decoding, for example one that arrived
                            // as %2B, becomes a space in the key.
                            param_key = param_key.Replace("+", " ");
                            string param_value_n_type = model1.Parameter_Value.Trim();
                            string[] param_splitter = new string[] { "#-#" };
                            string[] param_Details = param_value_n_type.Split(param_splitter, StringSplitOptions.RemoveEmptyEntries);
                            string attributeType = string.Empty;
                            // Only a value containing "#-#" yields a type. Otherwise attributeType
                            // stays empty, Enum.Parse below throws, and the outer catch logs the
                            // error, so the method returns null.
                            if (param_Details.Length > 1)
                            {
                                attributeType = param_Details[0].ToString();
                                string[] param_details = param_Details[1].Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);

                            }
                            SAPCrystalAttributeType attributeType_now = SAPCrystalAttributeType.String;

                            // The parse ignores case, so "integer" and "INTEGER" both select
                            // SAPCrystalAttributeType.INTEGER.
                            attributeType_now = (SAPCrystalAttributeType)Enum.Parse(typeof(SAPCrystalAttributeType), attributeType, true);
                            string startChar = string.Empty;
                            // startChar is the literal prefix that each value item gets. Strings
                            // are quoted, DateTime and Date values get a datetime' prefix, Time
                            // gets a time' prefix, and Double, INTEGER and Boolean items stay
                            // bare. A type not listed here also leaves the prefix empty.
                            if (attributeType_now.ToString() == SAPCrystalAttributeType.String.ToString())
                            {
                                startChar = "'";
                            }
                            else if (attributeType_now.ToString() == SAPCrystalAttributeType.Double.ToString())
                            {
                                startChar = "";
                            }
                            else if (attributeType_now.ToString() == SAPCrystalAttributeType.INTEGER.ToString())
                            {
                                startChar = "";
                            }
                            else if (attributeType_now.ToString() == SAPCrystalAttributeType.DateTime.ToString())
                            {
                                startChar = "datetime'";
                            }
                            else if (attributeType_now.ToString() == SAPCrystalAttributeType.Time.ToString())
                            {
                                startChar = "time'";
                            }
                            else if (attributeType_now.ToString() == SAPCrystalAttributeType.Date.ToString())
                            {
                                startChar = "datetime'";
                            }
                            else if (attributeType_now.ToString() == SAPCrystalAttributeType.Boolean.ToString())
                            {
                                startChar = "";
                            }
                            // A closing quote is added only when the prefix ends in one, so Date
                            // gives datetime'value' while Double leaves the value bare.
                            string endChar = startChar.EndsWith("'") ? "'" : string.Empty;
                            string param_detail_value_n_type = string.Empty;
                            // Boolean parameters skip value formatting entirely and are always
                            // sent as the literal null, whatever value was supplied.
                            if (!(attributeType_now.ToString() == SAPCrystalAttributeType.Boolean.ToString()))
                            {
                                // Splitting on "]" without removing empties detects bracketed
                                // input. "[A,B][C]" gives "[A,B", "[C" and "", so more than one
                                // piece means grouped values, while a plain list such as "A,B"
                                // gives a single piece.
                                string[] param_details = param_Details[1].Split(char_seperators1, StringSplitOptions.None);

                                if (param_details.Length > 1)
                                {
                                    // Worked example for type String and values [A,B]: the pieces
                                    // are "[A,B" and "". The first splits on '[' and ',' into A
                                    // and B, becomes 'A','B' and is added as ['A','B'],. The empty
                                    // piece adds nothing, and the final trim leaves ['A','B'].
                                    for (int i = 0; i < param_details.Length; i++)
                                    {
                                        string tmp_val = param_details[i].Trim();
                                        string tmp_val1 = string.Empty;
                                        string[] param_details1 = tmp_val.Split(char_seperators2, StringSplitOptions.RemoveEmptyEntries);
                                        for (int j = 0; j < param_details1.Length; j++)
                                        {
                                            if (!string.IsNullOrEmpty(param_details1[j].Trim()))
                                            {
                                                // Each item is trimmed and wrapped in startChar and endChar, and
                                                // a trailing comma is trimmed off after the loop.
                                                tmp_val1 = tmp_val1 + startChar + param_details1[j].Trim() + endChar + ",";
                                            }
                                            else
                                            {
                                                // Entries that are only whitespace survive
                                                // RemoveEmptyEntries but trim to empty, so they keep
                                                // a bare comma to hold their position.
                                                tmp_val1 = tmp_val1 + ",";
                                            }
                                        }
                                        if (tmp_val1.Trim().EndsWith(","))
                                        {
                                            tmp_val1 = tmp_val1.Trim().Substring(0, tmp_val1.Trim().Length - 1);
                                        }

                                        // A piece that formats to nothing, such as the empty tail
                                        // after the last "]", is dropped instead of being emitted
                                        // as [].
                                        if (!string.IsNullOrEmpty(tmp_val1.Trim()))
                                        {
                                            param_detail_value_n_type = param_detail_value_n_type + "[" + tmp_val1 + "],";
                                        }

                                    }
                                }
                                else
                                {
                                    // Without brackets the values become one comma list, so type
                                    // Time with values 10:00,11:00 becomes
                                    // time'10:00',time'11:00'.
                                    string tmp_val1 = string.Empty;
                                    string[] param_details1 = param_Details[1].Split(char_seperators2, StringSplitOptions.RemoveEmptyEntries);
                                    for (int j = 0; j < param_details1.Length; j++)
                                    {
                                        if (!string.IsNullOrEmpty(param_details1[j].Trim()))
                                        {
                                            tmp_val1 = tmp_val1 + startChar + param_details1[j].Trim() + endChar + ",";
                                        }
                                        else
                                        {
                                            tmp_val1 = tmp_val1 + ",";
                                        }
                                    }
                                    if (tmp_val1.Trim().EndsWith(","))
                                    {
                                        tmp_val1 = tmp_val1.Trim().Substring(0, tmp_val1.Trim().Length - 1);
                                    }
                                    param_detail_value_n_type = tmp_val1;
                                }

                                // Removes the comma left after the last bracketed group; in the
                                // unbracketed branch that comma was already trimmed.
                                if (param_detail_value_n_type.Trim().EndsWith(","))
                                {
                                    param_detail_value_n_type = param_detail_value_n_type.Trim().Substring(0, param_detail_value_n_type.Trim().Length - 1);
                                }

                            }
                            else
                            {
                                param_detail_value_n_type = "null";
                            }

                            // The formatted value is percent-escaped with Uri.EscapeDataString, so
                            // quotes, brackets and commas travel encoded, while param_key is
                            // appended as it is.
                            url_Paramters = url_Paramters + param_key + "=" + Uri.EscapeDataString(param_detail_value_n_type) + "&";
                        }

                        // Trims the '&' added after the last parameter.
                        if (url_Paramters.Trim().EndsWith("&"))
                        {
                            url_Paramters = url_Paramters.Trim().Substring(0, url_Paramters.Trim().Length - 1);
                        }

                    }

                    // The URL starts with the server address, never with "&", so the first branch
                    // is the one taken. An empty parameter set leaves a trailing "&" or "?".
                    if (!fullUrl.Trim().StartsWith("&"))
                    {
                        // Contains("?") chooses the joiner: "&" when a mime_type query already
                        // exists, and "?" when the format added none.
                        fullUrl = fullUrl + (fullUrl.Contains("?") ? @"&" : @"?") + url_Paramters;
                    }
                    else
                    {
                        fullUrl = fullUrl + url_Paramters;
                    }
                    Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + fullUrl);

                    System.Net.HttpWebRequest httpWebRequest_sap = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(fullUrl);

                    try
                    {
                        // Credential selection reads NetworkCredentialsType as a
                        // NetWorkConnectionType name. A value that doesn't parse throws inside
                        // this try, is logged, and the request continues with no credentials set.
                        string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        Selvivik.Common.NetWorkConnectionType dbconnectionType = (Selvivik.Common.NetWorkConnectionType)Enum.Parse(typeof(Selvivik.Common.NetWorkConnectionType), networkCredentialsType);
                        if (dbconnectionType.ToString() == "DefaultCredentials")
                        {
                            httpWebRequest_sap.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (dbconnectionType.ToString() == "DefaultNetworkCredentials")
                        {
                            httpWebRequest_sap.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (dbconnectionType.ToString() == "CustomNetworkCredentials")
                        {
                            string username = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            httpWebRequest_sap.Credentials = new NetworkCredential(username, password, domain);
                        }
                    }
                    catch (Exception e1)
                    {
                        Logger4Net.WriteException(e1);
                    }

                    httpWebRequest_sap.Method = "GET";
                    httpWebRequest_sap.Accept = "*/*";
                    // timeout is given in seconds and Timeout takes milliseconds, so 120 becomes
                    // 120000.
                    httpWebRequest_sap.Timeout = timeout*1000;
                    httpWebRequest_sap.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    bool autoRedirect = false;
                    // bool.TryParse writes false when the setting doesn't parse, so redirects are
                    // followed only when the setting reads true.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoRedirect);
                    httpWebRequest_sap.AllowAutoRedirect = autoRedirect;
                    if (autoRedirect)
                    {
                        httpWebRequest_sap.AllowAutoRedirect = autoRedirect;
                        int MaximumAutomaticRedirections_Now = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections_Now);
                        httpWebRequest_sap.MaximumAutomaticRedirections = MaximumAutomaticRedirections_Now;
                    }
                    bool intlcudeAvivities = false;
                    // KeepAlive follows the IncludeKeepAlive setting and stays false unless that
                    // setting parses as true.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out intlcudeAvivities);

                    httpWebRequest_sap.KeepAlive = intlcudeAvivities;
                    // The logon token from the session created earlier authenticates the export
                    // request.
                    httpWebRequest_sap.Headers.Set("X-SAP-LogonToken", SessionId);
                    //Application cookies
                    httpWebRequest_sap.CookieContainer = model.Additional_cookie;

                    // GetResponse throws WebException for non-success status codes and for
                    // timeouts. The outer catch logs it and the result stays null.
                    HttpWebResponse httpWebResponse_sap = (HttpWebResponse)httpWebRequest_sap.GetResponse();
                    if (format.ToUpper().Trim() == "DATA")
                    {
                        StringBuilder lines_built = new StringBuilder("");
                        // The CSV body is decoded with the system default encoding and then
                        // re-encoded as UTF-8 bytes for ReadToDataTable.
                        using (StreamReader tmp_reader = new StreamReader(httpWebResponse_sap.GetResponseStream(), Encoding.Default))
                        {
                            lines_built.Append(tmp_reader.ReadToEnd());
                        }
                        byte[] fileDataBytes_now = Encoding.UTF8.GetBytes(lines_built.ToString());

                        System.Data.DataTable dataTable = ByteDataHelper.ReadToDataTable(fileDataBytes_now, row_count, true, false, ".csv");
                        StringBuilder builder = new StringBuilder("");
                        // Column names are quoted and inner quotes are doubled, so a header He
                        // said "x" becomes "He said ""x""". The projection is lazy and is
                        // evaluated when Count and Join run.
                        var colNames = dataTable.Columns.Cast<System.Data.DataColumn>().Select(column => "\"" + column.ColumnName.ToString().Replace("\"", "\"\"") + "\"");
                        bool ReplaceCommaInCsv = true;
                        // The true initializer is always overwritten by TryParse. A missing or
                        // unparsable value gives false, and commas in header names are then kept
                        // inside their quotes.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out ReplaceCommaInCsv);

                        if (ReplaceCommaInCsv)
                        {
                            colNames = colNames.Select(r => r.Replace(',', '_'));
                        }
                        // A table with no columns writes nothing, so OutPutData becomes an empty
                        // byte array rather than null.
                        if (colNames.Count() > 0)
                        {
                            builder.AppendLine(string.Join(",", colNames));
                            int row_built_now = 0;
                            foreach (DataRow row in dataTable.Rows)
                            {
                                // Each cell goes through ToString, so DBNull values become empty
                                // quoted fields, and embedded quotes are doubled as in the header.
                                var fields = row.ItemArray.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                                builder.AppendLine(string.Join(",", fields));
                                row_built_now = row_built_now + 1;
                                // The row cap is checked after writing, so a table with rows
                                // always yields at least one. With row_count 0, for example from
                                // an unparsable MaxRowsCount, exactly one data row follows the
                                // header.
                                if (row_built_now >= row_count)
                                {
                                    break;
                                }
                            }
                        }

                        OutPutData = Encoding.UTF8.GetBytes(builder.ToString());
                    }
                    else
                    {
                        using (Stream responseStream_per = httpWebResponse_sap.GetResponseStream())
                        {
                            // Non-DATA formats return the response body exactly as received, read
                            // to its end by ReadFully.
                            byte[] tmp_array = Cookie_Container.ReadFully(responseStream_per);
                            OutPutData = tmp_array;
                        }
                    }
                }

            } catch (BusinessObjects.DSWS.DSWSException exp) {
                Logger4Net.Write(LogLevel.Error, "Got Exception");
                Logger4Net.WriteException(exp);
                // Each property is logged in its own try, so a property that throws, such as
                // InnerException being null, doesn't stop the others from being logged.
                try
                {
                    Logger4Net.Write(LogLevel.Error, exp.CauseMessage);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, exp.StackTrace);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, exp.Message);
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, exp.InnerException.ToString());
                }
                catch
                {
                }
            }
            catch (Exception exp1)
            {
                // Any other exception, including those from Enum.Parse, GetResponse or CSV
                // parsing, is logged and leaves OutPutData null.
                Logger4Net.Write(LogLevel.Error, "Got Exception");
                Logger4Net.WriteException(exp1);

            }

            Logger4Net.Write(LogLevel.Debug, "Got Ouput Ended");
            // Returns the export bytes, an empty array for a DATA result with no columns, or null.
            return OutPutData;
            
        }
    }
}
