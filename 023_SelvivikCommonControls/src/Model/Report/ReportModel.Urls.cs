/*
 * Builds a report's per-column run settings and the export URLs for fetching it from the different
 * BI back ends, and makes the HTTP request that checks a login URL. CreateRunSettings reconciles
 * the saved RunSettings_Xml with the columns of the BenchmarkData CSV, rewriting the XML and
 * setting IsDirty when the column list has changed, then rebuilds Run_Settings from that XML.
 * GetUrl, GetSAPUrl and GetTableauUrl each take a base address from the BIModel and append this
 * report's path or id, a format chosen by SelectedFormat, and the raw Parameters string.
 * CheckForLogin and DuplicateCookieChecker take their behaviour from ConfigSharedData settings,
 * and CheckForLogin also changes process-wide ServicePointManager settings.
 */
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Input;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Model;
using Selvivik.Entities.Interfaces;
using Selvivik.Common;
using System.Data;
using System.Net;
using Selvivik.Common.Data;
using Selvivik.Data.Helper;
using Selvivik.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.Common.Security;
using Selvivik.Common.Behaviors;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportModel : SelvivikViewModelBase, ITableauEntity, IDisposable
    {
        /// <summary>
        /// Fills Run_Settings in three passes: it parses the saved XML only to record the old
        /// column order, rebuilds a column list from BenchmarkData and compares it with that order,
        /// then parses the final RunSettings_Xml again. Any exception goes to the outer catch,
        /// which only logs it and can leave Run_Settings partly filled.
        /// </summary>
        public void CreateRunSettings()
        {
            try
            {
                // The collection is cleared first so that a later parse does not add rows to the
                // previous ones; a null RunSettings_Xml makes Trim throw, and the outer catch then
                // logs it.
                Run_Settings.Clear();

                if (!string.IsNullOrEmpty(RunSettings_Xml.Trim()))
                {
                    StringReader stringReader = new StringReader(RunSettings_Xml);
                    DataSet FolderDS = new DataSet();
                    FolderDS.ReadXml(stringReader);
                    if (FolderDS.Tables.Count > 0)
                    {
                        foreach (DataRow item in FolderDS.Tables[0].Rows)
                        {
                            // Id, Is_Integer, Column_Name and Var_Percentage must be present and
                            // convertible, or the whole method stops at the outer catch.
                            RunSettings run_settings = new RunSettings() { Id = Convert.ToInt32(item["Id"].ToString()), Is_Integer = Convert.ToBoolean(item["Is_Integer"].ToString()), Column_Name = item["Column_Name"].ToString(), Var_Percentage = Convert.ToInt32(item["Var_Percentage"].ToString()) };
                            // Each optional field has its own try, so XML without Is_Primary,
                            // Is_Mapped or SpecialisedColumnName still loads and the missing field
                            // keeps the default of RunSettings.
                            try
                            {
                                run_settings.Is_Primary= Convert.ToBoolean(item["Is_Primary"].ToString());
                            }
                            catch { }
                            try {
                                run_settings.Is_Mapped = Convert.ToBoolean(item["Is_Mapped"].ToString());
                            } 
                            catch { }
                            try 
                            {
                                run_settings.SpecialisedColumnName = Convert.ToString(item["SpecialisedColumnName"].ToString());
                            }
                            catch { }

                            Run_Settings.Add(run_settings);
                        }
                    }
                }
                RunSettings runSettings;
                // The column names from the saved XML are kept, in order, for the SequenceEqual
                // check further down, and then the collection is emptied again.
                var IntialSettingColumnsList = Run_Settings.Select(r => r.Column_Name).ToArray();
                Run_Settings.Clear();
                // to load the benchmark file data
                if (BenchmarkData != null && string.IsNullOrEmpty(RunSettings_Xml))
                {
                   
                    int maxRowsToScan = 0;
                   
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsToScan);


                    // Only the start of the CSV is read, with the arguments shown; the header
                    // gives the column names and the first data row gives the sample values.
                    DataTable table = ByteDataHelper.ReadToDataTable(BenchmarkData, 20, true, false, ".csv");
                    if (table.Columns.Count > 0)
                    {
                        // The rows are added through the application dispatcher because
                        // Run_Settings is the collection the view uses. Ids count up from 0 in CSV
                        // column order.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            int Id = 0;

                            // loops through each column name
                            foreach (DataColumn item in table.Columns)
                            {

                                bool isValueInteger = false;
                                // checks if the first row of that column's value is integer or not
                                if (table.Rows.Count > 0)
                                {
                                    // A first-row value of exactly "0" or "0.0" marks the column
                                    // as numeric, since GetDoubleValue of zero would fail the
                                    // check below.
                                    if (table.Rows[0][item.ColumnName].ToString().Trim() == "0" || table.Rows[0][item.ColumnName].ToString().Trim() == "0.0")
                                    {
                                        isValueInteger = true;
                                    }
                                    // Any first-row value that GetDoubleValue turns into a
                                    // non-zero number also sets the flag. A CSV with a header and
                                    // no data rows leaves every column false.
                                    if (GetDoubleValue(table.Rows[0][item.ColumnName]) != 0 && GetDoubleValue(table.Rows[0][item.ColumnName]) != 0)
                                    {
                                        isValueInteger = true;
                                    }
                                }
                                    

                                    // create a run setting objet with Id, column name and boolean variable Is_Integer with above details and add it to the run setting collection
                                    RunSettings dataSettings = new RunSettings() { Id = Id, Is_Integer = isValueInteger, Column_Name = item.ColumnName.ToString(), Var_Percentage = 0 };

                                    Run_Settings.Add(dataSettings);

                                Id++;
                            }
                        });
                        
                    }
                }
                else
                    if(BenchmarkData != null)
                {
                    // When XML already exists, the fresh columns go into a separate collection and
                    // are not shown, so that the saved settings can be compared with them before
                    // anything is replaced.
                    RunSettingsCollection tempCollection = new RunSettingsCollection();
                    string xmlData = RunSettings_Xml;

                    int maxRowsToScan = 0;

                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsToScan);

                    // This is used to log the content of the CSV file. Used for debbuging purpose.
                    try
                    {
                        // With CSVLog set to true, the whole benchmark file is written to the
                        // debug log as UTF-8 text. Failures here are logged and do not stop the
                        // reconciliation.
                        bool isForcedCsvLogging = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CSVLog"].ToString(), out isForcedCsvLogging);
                        if (isForcedCsvLogging)
                        {
                            Logger4Net.Write(LogLevel.Debug, Encoding.UTF8.GetString(BenchmarkData).ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.Write(LogLevel.Error, "Unable to write csv data to log file");
                        Logger4Net.WriteException(ex);
                    }


                    DataTable table = ByteDataHelper.ReadToDataTable(BenchmarkData, 20, true, false, ".csv");

                    if (table.Columns.Count > 0)
                    {
                        // Builds the same column list and numeric flags as the branch above, but
                        // into tempCollection.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            int Id = 0;
                            foreach (DataColumn item in table.Columns)
                            {
                                bool isValueInteger = false;
                                // checks if the first row of that column's value is integer or not
                                if (table.Rows.Count > 0)
                                {
                                    if (table.Rows[0][item.ColumnName].ToString().Trim() == "0" || table.Rows[0][item.ColumnName].ToString().Trim() == "0.0")
                                    {
                                        isValueInteger = true;
                                    }
                                    if (GetDoubleValue(table.Rows[0][item.ColumnName]) != 0 && GetDoubleValue(table.Rows[0][item.ColumnName]) != 0)
                                    {
                                        isValueInteger = true;
                                    }
                                }

                                // create a run setting objet with Id, column name and boolean variable Is_Integer with above details and add it to the run setting collection
                                RunSettings dataSettings = new RunSettings() { Id = Id, Is_Integer = isValueInteger, Column_Name = item.ColumnName.ToString(), Var_Percentage = 0 };
                                tempCollection.Add(dataSettings);
                                Id++;
                            }
                        });

                    }
                    // The fresh list is serialized so that the text can be compared with the saved
                    // XML.
                    string updatedConfigXml = ExtractRunSettings_XML(tempCollection);
                    var UpdatedIntialSettingColumnsList = tempCollection.Select(r => r.Column_Name).ToArray();
                    // The comparison is by order as well as by name: saved columns A,B against CSV
                    // columns B,A count as different.
                    var isColumnNamesSame = IntialSettingColumnsList.SequenceEqual(UpdatedIntialSettingColumnsList);
                    int comparision = string.Compare(updatedConfigXml, xmlData, StringComparison.CurrentCulture);
                    // The XML is replaced only when both its text and its column list differ. For
                    // example, saved columns A,B and a CSV with A,B,C produce new XML, so every
                    // column returns to Var_Percentage 0 and default flags, and IsDirty marks the
                    // model for saving. If only the settings differ and the columns stay the same,
                    // the saved XML is kept.
                    if (comparision != 0 && isColumnNamesSame==false)
                    {
                        RunSettings_Xml = updatedConfigXml;
                        IsDirty = true;
                    }
                }
               
               // to update the run settings dataset with column names or to load column names from either run settings config xml
                if (!string.IsNullOrEmpty(RunSettings_Xml.Trim()))
                {
                    // Whichever XML is current now, saved or just regenerated, is the one source
                    // for Run_Settings. With no XML, Run_Settings stays empty unless the first
                    // branch filled it from the CSV.
                    StringReader stringReader = new StringReader(RunSettings_Xml);
                    DataSet FolderDS = new DataSet();
                    FolderDS.ReadXml(stringReader);
                    if (FolderDS.Tables.Count > 0)
                    {
                        foreach (DataRow item in FolderDS.Tables[0].Rows)
                        {
                            runSettings = new RunSettings() { Id = Convert.ToInt32(item["Id"].ToString()), Is_Integer = Convert.ToBoolean(item["Is_Integer"].ToString()), Column_Name = item["Column_Name"].ToString(), Var_Percentage = Convert.ToInt32(item["Var_Percentage"].ToString()) };
                            // As in the first pass, a missing optional field only leaves that
                            // property at its default.
                            try
                            {
                                runSettings.Is_Primary = Convert.ToBoolean(item["Is_Primary"].ToString());
                            }
                            catch { }
                            try
                            {
                                runSettings.Is_Mapped = Convert.ToBoolean(item["Is_Mapped"].ToString());
                            }
                            catch { }
                            try
                            {
                                runSettings.SpecialisedColumnName = Convert.ToString(item["SpecialisedColumnName"].ToString());
                            }
                            catch { }

                            Run_Settings.Add(runSettings);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so callers cannot tell a partial load from a
                // full one.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Builds an extract URL from the part of the base address before '?', the escaped
        /// ReportPath and a format. For example, base "x?y", ReportPath " /a/b/ " and format "pdf"
        /// give "x?Go&amp;Path=%2Fa%2Fb&amp;Action=Extract&amp;format=Pdf".
        /// </summary>
        internal string GetUrl(BIModel bIModel)
        {
            string url = string.Empty;
            // Additional_url is used only when IsSeleniumConnection and UseCustomCredentials are
            // both true; any other combination uses Url.
            if (!bIModel.IsSeleniumConnection || !bIModel.UseCustomCredentials)
            {
                 url = bIModel.Url.Split('?').FirstOrDefault();
            }
            else
            {
                 url = bIModel.Additional_url.Split('?').FirstOrDefault();
            }

            // The format match ignores case. "DATA" maps to csv, and an unknown format leaves out
            // the Action and format parameters.
            if (SelectedFormat.ToUpper() == "PDF")
                url = url + "?Go&Path=" + Uri.EscapeDataString(ReportPath.Trim().TrimEnd('/')) + "&Action=Extract&format=Pdf";
            else if (SelectedFormat.ToUpper() == "DATA")
                url = url + "?Go&Path=" + Uri.EscapeDataString(ReportPath.Trim().TrimEnd('/')) + "&Action=Extract&format=csv";
            else if (SelectedFormat.ToUpper() == "EXCEL2003")
                url = url + "?Go&Path=" + Uri.EscapeDataString(ReportPath.Trim().TrimEnd('/')) + "&Action=Extract&format=excel2003";
            else if (SelectedFormat.ToUpper() == "EXCEL2007")
                url = url + "?Go&Path=" + Uri.EscapeDataString(ReportPath.Trim().TrimEnd('/')) + "&Action=Extract&format=excel2007";
            else
                url = url + "?Go&Path=" + Uri.EscapeDataString(ReportPath.Trim().TrimEnd('/'));

            // User name and password are added as query parameters only for the MSTR_9 model
            // version. IsImpersonate takes precedence over IsActAs, and each value is trimmed and
            // escaped.
            if (bIModel.ModelVersion == BIModelVersion.MSTR_9)
            {
                if (bIModel.IsImpersonate)
                {
                    url = url + "&NQUser=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(bIModel.Password.Trim()) + "&Impersonate=" + Uri.EscapeDataString(bIModel.ImpersonateUserName.Trim());
                }
                else if (bIModel.IsActAs)
                {
                    url = url + "&NQUser=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(bIModel.Password.Trim()) + "&RUNAS=" + Uri.EscapeDataString(bIModel.ActAsUserName.Trim());
                }
                else
                {
                    url = url + "&NQUser=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(bIModel.Password.Trim());
                }
            }

            // Parameters and Parsed_ClientStateXML are appended as they are, without escaping, so
            // they must already be in query-string form.
            if (!string.IsNullOrEmpty(Parameters))
            {
                url = url + "&" + Parameters;
            }
            if (!string.IsNullOrEmpty(Parsed_ClientStateXML))
            {
                url = url + "&ClientStateXML=" + Parsed_ClientStateXML;
            }
            return url;
        }
        /// <summary>
        /// The base address is the text before the first "BOE" or "InfoViewApp" in the chosen URL.
        /// For example, "x/BOE/y" gives "x/", and the BOE branch then appends
        /// "BOE/OpenDocument/...".
        /// </summary>
        public string GetSAPUrl(BIModel bIModel)
        {
            string url = string.Empty;


            if (!bIModel.IsSeleniumConnection || !bIModel.UseCustomCredentials)
            {
                url = bIModel.Url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
            else
            {
                url = bIModel.Additional_url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }

            // The route is chosen from bIModel.Url, even when the base came from Additional_url,
            // and "INFOVIEWAPP" is checked before "BOE". If neither matches, only the base and
            // Parameters are returned.
            if (bIModel.Url.ToUpper().Contains("INFOVIEWAPP"))
            {
                // sOutputFormat is P for PDF, empty for DATA and E for every other format. The
                // report is addressed by its trimmed, escaped CUID, and the session token comes
                // from BIModel.SessionId.
                if (SelectedFormat.ToUpper() == "PDF")
                    url = url + "OpenDocument/opendoc/openDocument.jsp?sIDType=CUID" + "&iDocID=" + Uri.EscapeDataString(sap_Report_CUID.Trim()) + "&sOutputFormat=P" + "&sRefresh=Y" + "&token=" + BIModel.SessionId;
                else if (SelectedFormat.ToUpper() == "DATA")
                    url = url + "OpenDocument/opendoc/openDocument.jsp?sIDType=CUID" + "&iDocID=" + Uri.EscapeDataString(sap_Report_CUID.Trim()) + "&sOutputFormat=" + "&sRefresh=Y" + "&token=" + BIModel.SessionId;
                else
                    url = url + "OpenDocument/opendoc/openDocument.jsp?sIDType=CUID" + "&iDocID=" + Uri.EscapeDataString(sap_Report_CUID.Trim()) + "&sOutputFormat=E" + "&sRefresh=Y" + "&token=" + BIModel.SessionId;
            }
            else if (bIModel.Url.ToUpper().Contains("BOE") == true)
            {
                if (SelectedFormat.ToUpper() == "PDF")
                    url = url + "BOE/OpenDocument/opendoc/openDocument.jsp?sIDType=CUID" + "&iDocID=" + Uri.EscapeDataString(sap_Report_CUID.Trim()) + "&sOutputFormat=P" + "&sRefresh=Y" + "&token=" + BIModel.SessionId;
                else if (SelectedFormat.ToUpper() == "DATA")
                    url = url + "BOE/OpenDocument/opendoc/openDocument.jsp?sIDType=CUID" + "&iDocID=" + Uri.EscapeDataString(sap_Report_CUID.Trim()) + "&sOutputFormat=" + "&sRefresh=Y" + "&token=" + BIModel.SessionId;
                else
                    url = url + "BOE/OpenDocument/opendoc/openDocument.jsp?sIDType=CUID" + "&iDocID=" + Uri.EscapeDataString(sap_Report_CUID.Trim()) + "&sOutputFormat=E" + "&sRefresh=Y" + "&token=" + BIModel.SessionId;
            }
            if (!string.IsNullOrEmpty(Parameters))
            {
                url = url + "&" + Parameters;
            }

            return url;
        }

        /// <summary>
        /// Returns the view export URL in one of two forms, chosen by the UseRestAPIForTableauPDF
        /// setting. Any exception is logged, and the URL built so far is returned.
        /// </summary>
        public string GetTableauUrl(BIModel bIModel)
        {

            string url = string.Empty;
            try
            {
                bool TPUseRestAPI = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseRestAPIForTableauPDF"].ToString(), out TPUseRestAPI);
                if (TPUseRestAPI)
                {
                    // REST form: the text of SAP_Rest_Url before the first "auth" is the API root,
                    // so "r/auth/signin" gives "r/", followed by
                    // sites/{SiteId}/views/{View_id}/pdf or /data and the Parameters.
                    url = bIModel.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    url = url + "sites/" + SiteId + "/views/" + View_id;
                    string fileExtension = SelectedFormat.ToUpper().Trim().ToUpper() == "DATA" ? "data" : "pdf";
                    url = url + "/" + fileExtension;
                    url = url + "?" + Parameters;
                }
                else
                {
                    if (!bIModel.IsSeleniumConnection || !bIModel.UseCustomCredentials)
                    {
                        url = bIModel.Url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    }
                    else
                    {
                        url = bIModel.Additional_url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    }
                    url = url.TrimEnd(new char[] { '/', '\\' }) + "/";
                    string fileExtension = SelectedFormat.ToUpper().Trim().ToUpper() == "DATA" ? ".csv" : ".pdf";
                    // Without the id that each model type needs (View_id, or Workbook_id for
                    // Tableau), the bare server base is returned with no view or query string.
                    if (ModelType == BIModelType.TableauOnPremise || ModelType == BIModelType.TableauCloud)
                    {
                        if (string.IsNullOrEmpty(View_id))
                        {
                            return url;
                        }
                    }
                    else
                    if (ModelType == BIModelType.Tableau)
                    {
                        if (string.IsNullOrEmpty(Workbook_id))
                        {
                            return url;
                        }
                    }
                    else
                    if (ModelType == BIModelType.TableauDeskTop && string.IsNullOrEmpty(View_id))
                    {
                        return url;
                    }

                    if (!string.IsNullOrEmpty(tableau_content_url))
                    {
                        string contentUrl = string.Empty;

                        // The content URL is split on "//". If a scheme-like prefix is present,
                        // the part after it is used. "sheets/" is removed and trailing slashes are
                        // trimmed, so "wb/sheets/v1/" becomes "wb/v1".
                        var ar = tableau_content_url.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
                        if (ar.Length > 1)
                        {
                            if (ModelType == BIModelType.TableauDeskTop)
                            {
                                // The desktop type also drops the last path segment: "wb/v1/x"
                                // becomes "wb/v1". A value with no '/' makes Substring throw, and
                                // the catch then returns only the base.
                                string tempContentUrl = ar[1].Substring(0, ar[1].LastIndexOf("/")).Replace("sheets/", "").TrimEnd(new char[] { '/' });
                                contentUrl = tempContentUrl.TrimEnd(new char[] { '\\' });
                            }
                            else
                            {
                                string tempContentUrl = ar[1].Replace("sheets/", "").TrimEnd(new char[] { '/' });
                                contentUrl = tempContentUrl.TrimEnd(new char[] { '\\' });
                            }
                        }
                        else
                        {
                            string tempContentUrl = ar[0].Replace("sheets/", "").TrimEnd(new char[] { '/' });
                            contentUrl = tempContentUrl.TrimEnd(new char[] { '\\' });
                        }

                        if (!string.IsNullOrEmpty(BIModel.Bi_namespace))
                        {

                            string strNameSpace = BIModel.Bi_namespace_display;
                            // A display namespace of "default", in any case, counts as no site, so
                            // the path has no "t/" prefix.
                            if (strNameSpace.ToUpper().Trim() == "DEFAULT")
                            {
                                strNameSpace = string.Empty;
                            }

                            if (!string.IsNullOrEmpty(strNameSpace))
                            {
                                url = url + "t/" + BIModel.Bi_namespace_display + "/views/" + contentUrl + fileExtension;
                            }
                            else
                            {
                                url = url + "views/" + contentUrl + fileExtension;
                            }
                        }
                        else
                        {
                            url = url + "views/" + contentUrl + fileExtension;
                        }
                    }
                    string refresh = RefreshReportData ? "yes" : "no";
                    // The query always starts with :embed=y and a :refresh flag from
                    // RefreshReportData, followed by Parameters even when that is empty.
                    url = string.Format("{0}?:embed=y&:refresh={1}&{2}", url, refresh, Parameters);
                }
                return url;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return url;
            }
        }

        #region "Login to BIIQ"

        /// <summary>
        /// Sends a request to the URL and reads the whole response. An exception from GetResponse,
        /// such as a WebException for an error status, goes to the caller and is not returned as
        /// false.
        /// </summary>
        public bool CheckForLogin(string url)
        {
            bool retVal = false;
            // These ServicePointManager values apply to the whole process, not only to this
            // request. int.TryParse sets its output to 0 on failure, so an unparsable
            // MaxServicePointIdleTime gives an idle time of 0 ms, not 100 seconds.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            int maxServicePointIdleTic = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTic);
            ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTic * 1000;
            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            try
            {
                string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                // NetworkCredentialsType must name an enum member, or the parse throws. The catch
                // only logs, and the request is then sent with no explicit credentials.
                var networkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                if (networkConnectionType.ToString() == "DefaultCredentials")
                {
                    request.Credentials = CredentialCache.DefaultCredentials;
                }
                if (networkConnectionType.ToString() == "DefaultNetworkCredentials")
                {
                    request.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (networkConnectionType.ToString() == "CustomNetworkCredentials")
                {
                    //use creadential Key like below
                    string customNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string customNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string customNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    request.Credentials = new NetworkCredential(customNetworkCredentialsUserName, customNetworkCredentialsPassword, customNetworkCredentialsDomain);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            int waitTimeInSec = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out waitTimeInSec);
            // Blocks the calling thread for RequestResponseWaitTime seconds before the request is
            // sent. An unparsable value gives 0, and no wait.
            System.Threading.Thread.Sleep(waitTimeInSec * 1000);
            // Agent for logging onto netwroks
            request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            bool enableAutoRedirect = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out enableAutoRedirect);
            request.AllowAutoRedirect = enableAutoRedirect;
            if (enableAutoRedirect)
            {
                request.AllowAutoRedirect = enableAutoRedirect;
                int noOfRedirects = 0;
                // An unparsable WebRequestMaxNoOfRedirects gives 0, and HttpWebRequest throws
                // ArgumentException for a redirect limit that is not positive.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out noOfRedirects);

                request.MaximumAutomaticRedirections = noOfRedirects;
            }


            bool IncludeKeepAlive = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
            //// For webservices
            request.KeepAlive = IncludeKeepAlive;



            using (WebResponse response = request.GetResponse())
            {
                System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.Default);

                string line = string.Empty;
                // The body is read to the end with the system default encoding, and any non-empty
                // line sets the flag.
                while ((line = reader.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(line))
                    {
                        retVal = true;
                    }
                }

                response.Close();
            }

            //Mark true if response success without content, IE throws error for response success without content, so unable to login but report is there.
            if (!retVal)
            {
                retVal = true;
            }
            else
            {
                retVal = true;
            }

            // Reaching this point means the response was received and read.
            return retVal;
        }

        /// <summary>
        /// With IncludeDuplicateCookieCheckWebService set to true, it copies the cookies into a new
        /// container, reading its private domain table through reflection. A cookie is kept if its
        /// upper-cased, trimmed name is not a substring of SkipDuplicateCookie; otherwise only the
        /// first cookie of that name is kept. With the setting false, the same container is
        /// returned. A null input gives an empty container.
        /// </summary>
        private CookieContainer DuplicateCookieChecker(CookieContainer Addcookie, BIModel userdata)
        {
            bool retVal = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeDuplicateCookieCheckWebService"].ToString(), out retVal);

            string skipCookieConfig = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();
            CookieContainer temp = new CookieContainer();
            if (Addcookie != null)
            {
                if (retVal)
                {
                    Logger4Net.Write(LogLevel.Debug, "Duplicate Cookies may exist while using webserver");
                    Logger4Net.Write(LogLevel.Debug, "Attempting to relogin by removing duplicate Cookies in webserver");
                    
                    bool includeFlag = false;
                    System.Collections.Hashtable table = (System.Collections.Hashtable)Addcookie.GetType().InvokeMember("m_domainTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.Instance, null, Addcookie, new object[] { });
                    List<string> tempList = new List<string>();
                    foreach (var key in table.Keys)
                    {
                        var value = table[key];
                        var values = (System.Collections.ICollection)value.GetType().GetProperty("Values").GetGetMethod().Invoke(value, null);
                        foreach (CookieCollection cook in values)
                        {
                            foreach (Cookie cookie in cook)
                            {
                                // The skip check is a substring test on the upper-cased setting.
                                // With "A,B", the first cookie named "a" is copied and a second
                                // "a" is dropped, while "C" is always copied.
                                if (!skipCookieConfig.ToUpper().Contains(cookie.Name.ToUpper().ToString().Trim()))
                                {
                                    temp.Add(cookie);
                                    tempList.Add(cookie.Name.ToUpper());
                                    includeFlag = true;
                                }
                                else
                                    if (!tempList.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                {
                                    temp.Add(cookie);
                                    tempList.Add(cookie.Name.ToUpper());
                                    includeFlag = true;
                                }
                            }
                        }
                    }
                    // If no cookie was copied, the original container is returned unchanged and
                    // not the empty one.
                    if (!includeFlag)
                    {
                        temp = Addcookie;
                    }


                }
                else
                {
                    temp = Addcookie;
                }
            }
            return temp;
        }



        #endregion
    }
}
