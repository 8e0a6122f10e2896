/*
 * Builds report request URLs for several BI platforms, checks user sessions and downloads report
 * content as bytes, routing each call by the connection's BISoftware value to a per-platform
 * service-context singleton. The class is itself a lazily created singleton holding no state
 * beyond that instance, so everything it uses comes from the BIModel passed in: URLs, credentials,
 * cookies and flags. The URL builders only assemble strings. GetReportData appends the parameters
 * string to requestUrl for every platform except MicroStrategy before it picks a download branch.
 * Tableau downloads go either through the service context over HTTP or, when the UseTabCMD setting
 * parses as true, through a tabcmd login and export in a cmd shell that writes a temporary file,
 * which is read back as the result.
 */
using System;
using System.Threading.Tasks;
using Selvivik.Entities;
using Selvivik.Common;
using System.Collections.Generic;
using Selvivik.Common.Logging;
using System.IO;
using System.IO.Compression;
using System.Web;
using Selvivik.Common.Configuration;
using System.Linq;
using System.DirectoryServices;
using System.Web.Services.Protocols;
using System.Net.Http;
using System.DirectoryServices.Protocols;
using Selvivik.Common.Data;


namespace Selvivik.Data
{
    public class BIOperationsManager
    {
        /// <summary>
        /// Shared instance, created on the first read of Instance and reused afterwards; the
        /// private constructor keeps other code from making more.
        /// </summary>
        private static BIOperationsManager instance;

        private BIOperationsManager() { }

        public static BIOperationsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BIOperationsManager();
                }
                return instance;
            }
        }
        //For auth session cookie 
        public async Task<bool> CheckConnectionSession(BISoftware biConnectionType, List<BIModel> connectionUsers, int timeOut = 0)
        {
            // Stays false for any BISoftware value the switch does not list, so unknown platforms
            // report no session.
            bool result = false;
            switch (biConnectionType)
            {
                case BISoftware.OBIEE:
                    result = await BIServiceContext.Instance.CheckBISession(connectionUsers);
                    // Only the OBIEE branch does more after the check: a successful check builds
                    // per-user cookies with the given timeOut, and a failed one skips cookie
                    // creation.
                    if (result)
                    {
                        await Cookie_Container.CreateUsersCookie(connectionUsers, timeOut);
                    }
                    break;
                case BISoftware.BUSINESS_OBJECTS:
                    result = await SAPBOServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.COGNOS:
                    result = await CognosServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.TABLEAU:
                    result = await TableauServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.BI_PUBLISHER:
                    result = await BIPublisherServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.MICROSTRATEGY:
                    result = await MicroStrategyServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
            }
            return result;
        }
        //Get Reports Urls For Dashboard
        public string GetOBIEE_Published_ReportUrl(BIModel bIModel, string ReportPath, string SelectedFormat, string parameters)
        {
            // Additional_url is used only when the connection is both a Selenium connection and
            // uses custom credentials, otherwise Url; either must be an absolute URI or the Uri
            // constructor throws.
            Uri myUri = new Uri(bIModel.Url);
            if (!(bIModel.IsSeleniumConnection && bIModel.UseCustomCredentials))
            {
                myUri = new Uri(bIModel.Url);
            }
            else
            {
                myUri = new Uri(bIModel.Additional_url);
            }
            string RequestUrl = string.Empty;
            string Path = string.Empty;
            // BI Publisher paths keep every segment and lose only leading slashes, so a trailing
            // slash survives; other platforms drop the first segment and any trailing slashes.
            if (bIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                Path = ReportPath.Trim().TrimStart('/');
            }
            else
            {
                var workingStr = ReportPath.Trim().TrimStart('/');

                // Example: '/shared/Sales/Report.xdo/' trims to 'shared/Sales/Report.xdo/', the
                // first '/' is at index 6, Substring gives '/Sales/Report.xdo/', and TrimEnd
                // leaves '/Sales/Report.xdo'. The trimmed path must contain a '/', or IndexOf
                // returns -1 and Substring throws.
                var str = workingStr.Substring(ReportPath.Trim().TrimStart('/').IndexOf('/'));
                Path = str.TrimEnd('/');
            }
            // Both versions put the path without its leading slash into the URL path and the whole
            // escaped path into _xdo, so the example yields _xdo=%2FSales%2FReport.xdo. Version6
            // adds _xmode=2 and sets _xpf=2, where other versions send an empty _xpf.
            // GetLeftPart(Authority) keeps only the scheme, host and any non-default port, so a
            // path or query on the base URL is dropped.
            if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
            {
                RequestUrl = myUri.GetLeftPart(UriPartial.Authority) + "/xmlpserver/" + Path.TrimStart('/') + "?_xpf=2&_xpt=1&_xmode=2&_xdo=" + Uri.EscapeDataString(Path);
            }
            else
            {
                RequestUrl = myUri.GetLeftPart(UriPartial.Authority) + "/xmlpserver/" + Path.TrimStart('/') + "?_xpf=&_xpt=1&_xdo=" + Uri.EscapeDataString(Path);
            }
            //Format
            RequestUrl = RequestUrl + "&id=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&passwd=" + Uri.EscapeDataString(bIModel.Password.Trim());
            // UserName and Password are trimmed and escaped just before this, so a null value for
            // either throws. Format matching ignores case, and SelectedFormat must not be null.
            // Anything other than PDF, DATA, EXCEL2003 or EXCEL2007 falls back to html. EXCEL2003
            // maps to xls on Version6 and to excel otherwise.
            if (SelectedFormat.ToUpper() == "PDF")
            {
                RequestUrl = RequestUrl + "&_xf=pdf";
            }
            else if (SelectedFormat.ToUpper() == "DATA")
            {
                RequestUrl = RequestUrl + "&_xf=csv";
            }
            else if (SelectedFormat.ToUpper() == "EXCEL2003")
            {
                if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
                {
                    RequestUrl = RequestUrl + "&_xf=xls";
                }
                else
                {
                    RequestUrl = RequestUrl + "&_xf=excel";
                }
            }
            else if (SelectedFormat.ToUpper() == "EXCEL2007")
            {
                RequestUrl = RequestUrl + "&_xf=xlsx";
            }
            else
            {
                RequestUrl = RequestUrl + "&_xf=html";
            }
            //Adding Parameters To Request

            if (!string.IsNullOrEmpty(parameters))
            {
                // Appended as is after '&', so the string must already be URL-encoded and carry no
                // leading '&'; null or empty adds nothing.
                RequestUrl = RequestUrl + "&" + parameters;
            }
            return RequestUrl;
        }
        /// <summary>
        /// Builds an OBIEE Go URL: the base URL loses its query, then the trimmed, escaped path
        /// (trailing slashes removed) and an Extract action with a format are added. Example: base
        /// 'base/saw.dll?x', path '/shared/R' and PDF give
        /// 'base/saw.dll?Go&amp;Path=%2Fshared%2FR&amp;Action=Extract&amp;format=Pdf'.
        /// </summary>
        private string GetOBIEE_ReportUrl(BIModel bIModel, string ReportPath, string SelectedFormat, string Parsed_ClientStateXML, string parameters)
        {
            string RequestUrl = string.Empty;
            if (!(bIModel.IsSeleniumConnection && bIModel.UseCustomCredentials))
            {
                // Split always yields at least one element, so FirstOrDefault returns the text
                // before the first '?', or the whole URL when there is none.
                RequestUrl = bIModel.Url.Split('?').FirstOrDefault();
            }
            else
            {
                RequestUrl = bIModel.Additional_url.Split('?').FirstOrDefault();
            }
            // An unrecognised format adds only the path, giving a plain Go request with no Extract
            // action.
            if (SelectedFormat.ToUpper() == "PDF")
            {
                RequestUrl = RequestUrl + "?Go&Path=" + Uri.EscapeDataString(ReportPath.Trim().TrimEnd('/')) + "&Action=Extract&format=Pdf";
            }
            else if (SelectedFormat.ToUpper() == "DATA")
            {
                RequestUrl = RequestUrl + "?Go&Path=" + Uri.EscapeDataString(ReportPath.Trim().TrimEnd('/')) + "&Action=Extract&format=csv";
            }
            else if (SelectedFormat.ToUpper() == "EXCEL2003")
            {
                RequestUrl = RequestUrl + "?Go&Path=" + Uri.EscapeDataString(ReportPath.Trim().TrimEnd('/')) + "&Action=Extract&format=excel2003";
            }
            else if (SelectedFormat.ToUpper() == "EXCEL2007")
            {
                RequestUrl = RequestUrl + "?Go&Path=" + Uri.EscapeDataString(ReportPath.Trim().TrimEnd('/')) + "&Action=Extract&format=excel2007";
            }
            else
            {
                RequestUrl = RequestUrl + "?Go&Path=" + Uri.EscapeDataString(ReportPath.Trim().TrimEnd('/'));
            }
            // Credentials are added only for the OBIEE model version. Impersonate wins over ActAs
            // when both flags are set, and each adds NQUser and NQPassword plus its own target
            // user.
            if(bIModel.ModelVersion == BIModelVersion.OBIEE)
            {
                if (bIModel.IsImpersonate)
                {
                    RequestUrl = RequestUrl + "&NQUser=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(bIModel.Password.Trim()) + "&Impersonate=" + Uri.EscapeDataString(bIModel.ImpersonateUserName.Trim());
                }
                else if (bIModel.IsActAs)
                {
                    RequestUrl = RequestUrl + "&NQUser=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(bIModel.Password.Trim()) + "&RUNAS=" + Uri.EscapeDataString(bIModel.ActAsUserName.Trim()) ;
                }
                else
                {
                    RequestUrl = RequestUrl + "&NQUser=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(bIModel.Password.Trim());
                }
            }
            if (!string.IsNullOrEmpty(parameters))
            {
                RequestUrl = RequestUrl + "&" + parameters;
            }
            // Appended last and without escaping, so the caller passes it already encoded.
            if (!string.IsNullOrEmpty(Parsed_ClientStateXML))
            {
                RequestUrl = RequestUrl + "&ClientStateXML=" + Parsed_ClientStateXML;
            }
            return RequestUrl;
        }
        /// <summary>
        /// Returns null when the platform has no branch here, when requestUrl is empty for Business
        /// Objects, Cognos or Tableau, or when a Business Objects report type is not a report,
        /// HyperExplorer report or Crystal report. OBIEE and MicroStrategy both use
        /// Download11GFileBytes, with the main Cookie and the Additional_cookie respectively.
        /// </summary>
        public byte[] GetReportData(BIModel BiConnection,BIModelType reportType, string requestUrl, string parameters, int maxRowsCount, int timeOut, string format,string SAP_REPORT_CUID="",bool isNewReport=false)
        {
            byte[] reportData = null;
            // Holds the caller's CUID. Only the Cognos branch reads it, and it looks the CUID up
            // from requestUrl when this is empty.
            string TableauReportCUID = SAP_REPORT_CUID;
            // Runs before the dispatch, so every branch except MicroStrategy sees requestUrl
            // ending in '&' plus parameters. BI Publisher, Business Objects and Cognos also
            // receive parameters separately.
            if (BiConnection.BI_Type.softwareType != BISoftware.MICROSTRATEGY && !string.IsNullOrEmpty(parameters))
            {
                requestUrl = requestUrl + "&" + parameters;
            }
            if (BiConnection.BI_Type.softwareType == BISoftware.OBIEE)
            {
                reportData = Cookie_Container.Download11GFileBytes(requestUrl, BiConnection.Cookie, timeOut, BiConnection,BiConnection.ModelType);
            }
            else if (BiConnection.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                reportData = Cookie_Container.Download11GFileBytes(requestUrl, BiConnection.Additional_cookie, timeOut, BiConnection,BiConnection.ModelType);
            }
            else if (BiConnection.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                reportData = BIPublisherServiceContext.Instance.GetReportDocumentData(BiConnection, requestUrl, format.ToUpper(), parameters, maxRowsCount, timeOut);
            }

            else if (BiConnection.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, "In Benchmark");
                if (!string.IsNullOrEmpty(requestUrl))
                {
                    var reportId = SAPBOServiceContext.Instance.GetReportID(BiConnection, SAP_REPORT_CUID);
                    //Multiple Report Binding
                    var ReportContentTemp = requestUrl.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    // The text before the first '--' is split on '_', and a second piece, if
                    // present, is appended to the looked-up ID. Example: 'doc_2--rest' gives 'doc'
                    // and '2', so an ID of 42 becomes 42_2; 'doc--rest' leaves the ID unchanged,
                    // and pieces after the second are ignored.
                    var ReportContentTemp1 = ReportContentTemp.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ReportContentTemp1.Count() > 1)
                    {
                        reportId = reportId + "_" + ReportContentTemp1[1];
                    }
                    // Report and HYPEREXPLORERREPORT share one call that also receives reportType,
                    // CrystalReport has its own call, and any other type leaves the result null.
                    if (reportType == BIModelType.Report || reportType == BIModelType.HYPEREXPLORERREPORT)
                    {
                        Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, "In Report Benchmark");
                        reportData = SAPBOServiceContext.Instance.GetReportDocumentData(BiConnection, reportId, format.ToUpper(), parameters, maxRowsCount, reportType,isNewReport, timeOut);
                    }
                    else if (reportType == BIModelType.CrystalReport)
                    {
                        Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, "In Crystal Report Benchmark");
                        reportData = SAPBOServiceContext.Instance.GetCrystalReportData(BiConnection, reportId, format.ToUpper(), parameters, maxRowsCount, isNewReport, timeOut);
                    }
                }
            }
            else if (BiConnection.BI_Type.softwareType == BISoftware.COGNOS)
            {
                if (!string.IsNullOrEmpty(requestUrl))
                {
                    if (string.IsNullOrEmpty(TableauReportCUID))
                    {
                        TableauReportCUID = CognosServiceContext.Instance.GetInfoObjectCUID(BiConnection, requestUrl);
                    }
                    var parameterString = parameters;
                    // Parameters go by ref, and whatever the context leaves in them replaces the
                    // local parameters.
                    reportData = CognosServiceContext.Instance.GetReportDocumentData(BiConnection, requestUrl, TableauReportCUID, format.ToUpper(), ref parameterString, maxRowsCount, timeOut, isNewReport);
                    parameters = parameterString;
                }
            }
            else if (BiConnection.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                if (!string.IsNullOrEmpty(requestUrl))
                {
                    bool useTabCMD = false;
                    // The setting is read as text. A value that does not parse as a boolean leaves
                    // useTabCMD false, which selects the HTTP download further down.
                    bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["UseTabCMD"].ToString(), out useTabCMD);
                    if (useTabCMD)
                    {

                        var seperator = new string[] { "/" };
                        var requestContent = requestUrl.Split(seperator, StringSplitOptions.None);
                        var workbookname = BiConnection.Bi_namespace_display;
                        // A namespace display of DEFAULT, in any letter case and with surrounding
                        // spaces, becomes empty and is then passed quoted as the -t argument.
                        if (workbookname.ToUpper().Trim() == "DEFAULT") { workbookname = string.Empty; }
                        var tableauWorkBook = string.Empty;
                        //WorkBookPath
                        for (int j = 0; j < requestContent.Length; j++)
                        {
                            // Only the segments at index 2 and 4 of the '/'-split requestUrl are
                            // used, joined with '/'. Example: 'x/y/Sales/z/Summary' gives
                            // 'Sales/Summary', followed by '?:refresh=yes'. With fewer than three
                            // segments the path stays empty and gets no refresh flag.
                            if (j == 2)
                            {
                                tableauWorkBook = requestContent[j];
                            }
                            if (j == 4)
                            {
                                tableauWorkBook = tableauWorkBook + "/" + requestContent[j];
                            }
                        }
                        if (!string.IsNullOrEmpty(tableauWorkBook))
                        {
                            tableauWorkBook = tableauWorkBook + "?:refresh=yes";

                        }
                        var parameterString = parameters;
                        if (!string.IsNullOrEmpty(parameterString))
                        {
                            // Parameters are URL-decoded before joining with '&'; with an empty
                            // workbook path, the string starts with '&'.
                            tableauWorkBook = tableauWorkBook + "&" + HttpUtility.UrlDecode(parameterString);
                        }
                        // The file name is a new GUID plus the lower-cased format as its
                        // extension, placed under DataCompare in the application directory, which
                        // is created if missing. The export always requests CSV, so only the
                        // extension follows format.
                        var fileExtension = "." + format.ToLower();
                        var tempPath = string.Empty;
                        var tempdir = Path.Combine(ConfigurationHelper.AppDirectory, "DataCompare");
                        if (!System.IO.Directory.Exists(tempdir))
                        {
                            System.IO.Directory.CreateDirectory(tempdir);
                        }
                        var uniqueId = Guid.NewGuid().ToString() + fileExtension;
                        tempPath = System.IO.Path.Combine(tempdir, uniqueId);

                        Uri myUri = new Uri(BiConnection.Url);
                        if (!(BiConnection.IsSeleniumConnection && BiConnection.UseCustomCredentials))
                        {
                            myUri = new Uri(BiConnection.Url);
                        }
                        else
                        {
                            myUri = new Uri(BiConnection.Additional_url);
                        }
                        // Generate baseurl using input value.
                        string serverUrl = myUri.Scheme + Uri.SchemeDelimiter + myUri.Host + ":" + myUri.Port;
                        // The server URL is rebuilt from the scheme, host and Uri.Port, which
                        // supplies the scheme's default port when none is written, for example 443
                        // for https.
                        var loginCommand = @"tabcmd login -s " + serverUrl + " -u " + QuoteCommandArgument(BiConnection.UserName) + " -p " + QuoteCommandArgument(BiConnection.Password);
                        // The logged copies of both commands put a placeholder in place of the
                        // password and leave the user name and workbook unescaped.
                        Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, @"tabcmd login -s " + serverUrl + " -u " + BiConnection.UserName + " -p <password> ");
                        var downloadCommand = string.Empty;
                        downloadCommand = @"tabcmd export -t " + QuoteCommandArgument(workbookname) + " " + QuoteCommandArgument(tableauWorkBook) + " --csv " + " -f " + "\"" + tempPath + "\"" + " --password " + QuoteCommandArgument(BiConnection.Password) + " --timeout " + timeOut;
                        Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, @"tabcmd export -t " + "\"" + workbookname + "\"" + " " + "\"" + tableauWorkBook + "\"" + " --csv " + " -f " + "\"" + tempPath + "\"" + " --password " + "\"<password>\"" + " --timeout " + timeOut);
                        var log = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "Log.log");
                        Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, @"TabCMD Log :");
                        // Login and export run in one cmd /C line joined by '&', so export runs
                        // whether or not login succeeded. Each command's standard output is
                        // appended to Log.log in the executing directory.
                        TableauServiceContext.Instance.ExecuteCommand("cmd", "/C " + loginCommand + " >> " + "\"" + log + "\"" + " & " + downloadCommand + " >> " + "\"" + log + "\"" + " &  exit ", TreeModelData.Instance.SelectedRepository.TabCmdPath, true);
                        Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, @"TabCMD Log :");
                        // Reads the file the export wrote; if no file exists at that path,
                        // ReadAllBytes throws FileNotFoundException.
                        reportData = File.ReadAllBytes(tempPath);
                        parameters = parameterString;
                    }
                    else
                    {
                        var parameterString = string.Empty;
                        // Without tabcmd, the HTML download uses the Additional_cookie and an
                        // empty parameter string passed by ref. The parameters are not passed
                        // here, though they are already on requestUrl.
                        reportData =  TableauServiceContext.Instance.GetHTMLReportDocumentData(BiConnection, requestUrl, timeOut,BiConnection.Additional_cookie,ref parameterString,false);
                    }
                }
            }
            return reportData;
        }
        /// <summary>
        /// Wraps a value in double quotes for cmd and doubles each embedded quote, so a"b becomes
        /// "a""b", and null becomes an empty quoted string.
        /// </summary>
        private static string QuoteCommandArgument(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
