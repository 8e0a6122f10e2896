/*
 * Part of the EnvRunModel view model that gathers two benchmark snapshots from a BI environment,
 * permissions and catalog XML, and stores each as UTF-8 bytes with a status and a result message.
 * For OBIEE, each method takes a catalog object from the caller or fetches it through
 * BIServiceContext using the model's first child and this.Path, then casts it by the model's web
 * service version. For Tableau, the XML comes from the GetTableau... helpers. Both methods share
 * the Messages property for error text. The file also has an XML re-indenting routine and a web
 * request check that applies process-wide connection settings from configuration.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.Services.Description;
using System.Xml;
using System.Threading;
using Selvivik.Entities;
using Selvivik.Data;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Selvivik.Common;
using Selvivik.Common.Helper;
using System.IO;
using System.Net;
using Selvivik.Data.Service_12C;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.Model.Catalog
{
	public partial class EnvRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Fills Permissions_data, Permissions_Status and Permissions_benchmarkResult for the
        /// current BI type; for any other software type nothing is changed. The catalog argument
        /// may be null, in which case it is fetched here.
        /// </summary>
        public void Permissions_Benchmark(dynamic catalog)
        {
            string result = string.Empty;
            if (bIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                if (catalog == null)
                {
                    // The fetch picks the 10G or 11G call from the first child's web service
                    // version, while the cast below uses bIModel's own version, so the two
                    // settings decide separate steps.
                    if (bIModel.Children.FirstOrDefault().Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                    {
                        catalog = BIServiceContext.Instance.GetCatalogObject_10G(bIModel.Children.FirstOrDefault(), this.Path);
                    }
                    else
                    {
                        catalog = BIServiceContext.Instance.GetCatalogObject_11G(bIModel.Children.FirstOrDefault(), this.Path);
                    }
                }
                // The dynamic variable lets one CatalogPermissions call accept either the 10G or
                // the 12C CatalogObject type.
                dynamic objCatalog = null;
                if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    objCatalog = (Selvivik.Data.Service_10G.CatalogObject)catalog;
                }
                else
                {
                    objCatalog = (Selvivik.Data.Service_12C.CatalogObject)catalog;
                }
                

                if (objCatalog != null)
                {
                    // Any exception from building or encoding the permissions text is caught here
                    // and turned into the Error state with the shared message code, clearing the
                    // data bytes.
                    try
                    {
                        result = CatalogPermissions(objCatalog);
                        this.Permissions_data = Encoding.UTF8.GetBytes(result);
                        if (Permissions_data != null)
                        {
                            Permissions_Status = EStatus.Pass;
                            Permissions_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        }
                    }
                    catch
                    {
                        Permissions_Status = EStatus.Error;
                        Permissions_benchmarkResult = string.Empty;
                        Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        Permissions_data = null;
                        return;
                    }
                }
                else
                {
                    Permissions_Status = EStatus.Error;
                    Permissions_benchmarkResult = string.Empty;
                    Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                    Permissions_data = null;
                    return;
                }
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                // Tableau passes only when the encoded text is non-empty; an empty string gives a
                // zero-length array and takes the Error branch. Only this branch also sets
                // Permissions_BenchmarkUpdate.
                result = GetTableauPermissionsXml(this.EnvObject.BiModel, bIModel);
                this.Permissions_data = Encoding.UTF8.GetBytes(result);
                if (this.Permissions_data != null && this.Permissions_data.Length > 0)
                {
                    Permissions_Status = EStatus.Pass;
                    Permissions_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                    Permissions_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                }
                else
                {
                    Permissions_Status = EStatus.Error;
                    Permissions_benchmarkResult = string.Empty;
                    Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                    Permissions_data = null;
                    return;
                }
            }
        }
        /// <summary>
        /// Produces CatalogXML (the text) and CatalogXML_data (the bytes) and reports its state
        /// through the Access property. Tableau branches always return early, so the XML wrapping
        /// and re-indenting further down run only for an OBIEE catalog that has no error message.
        /// </summary>
        public void CatalogXML_Benchmark(dynamic catalog)
        {

                string result = string.Empty;
            if (bIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                if (catalog == null)
                {
                    if (bIModel.Children.FirstOrDefault().Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                    {
                        catalog = BIServiceContext.Instance.GetCatalogObject_10G(bIModel.Children.FirstOrDefault(), this.Path);
                    }
                    else
                    {
                        catalog = BIServiceContext.Instance.GetCatalogObject_11G(bIModel.Children.FirstOrDefault(), this.Path);
                    }
                }
                dynamic objCatalog = null;
                if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    objCatalog = (Selvivik.Data.Service_10G.CatalogObject)catalog;
                    
                }
                else
                {
                    objCatalog = (Selvivik.Data.Service_12C.CatalogObject)catalog;
                   
                }

                if (objCatalog != null)
                {
                    // CatalogXML is set to the raw service text before the error check, so it
                    // keeps that text even when the error branch below clears CatalogXML_data.
                    result = objCatalog.catalogObject;
                    CatalogXML = result;
                    if (objCatalog.errorInfo != null)
                    {
                        // An errorInfo object with an empty message is treated as no error, and
                        // processing continues to the wrapping step.
                        string error = objCatalog.errorInfo.message.ToString();
                        if (!string.IsNullOrEmpty(error))
                        {
                            Access = EStatus.Error;
                            CatalogXML_BenchmarkResult = string.Empty;
                            Messages = error;
                            Logger4Net.Write(LogLevel.Error, error);
                            CatalogXML_data = null;
                            return;
                        }
                    }
                }
                else
                {
                    Access = EStatus.Error;
                    CatalogXML_BenchmarkResult = string.Empty;
                    Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                    CatalogXML_data = null;
                    return;
                }

            }
            else if (bIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                // Unlike the OBIEE path, Tableau XML is stored as bytes without the Catalog
                // wrapper or re-indenting.
                result = GetTableauCatalogXml(this.EnvObject.BiModel, bIModel);
                CatalogXML = result;
                this.CatalogXML_data = Encoding.UTF8.GetBytes(result);
                if (this.CatalogXML_data != null && this.CatalogXML_data.Length > 0)
                {
                    Access = EStatus.Pass;
                    CatalogXML_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                    CatalogXML_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                    return;
                }
                else
                {
                    Access = EStatus.Error;
                    CatalogXML_BenchmarkResult = string.Empty;
                    Messages = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                    CatalogXML_data = null;
                    return;
                }
            }

            // Kept so that any exception while splitting and joining restores the unmodified
            // service text.
            var oldXml = result;
            try
            {
                //---------------------------------------------------------------------------  
                // The Catalog XML of the front-end has some starting and closing tags missing
                // so the following code fixes the XML file coming out from the service.
                //---------------------------------------------------------------------------
                var splitValues = new string[] { Environment.NewLine, "\n", "\n\r" };
                // Empty entries are dropped, so blank lines vanish, and the lines are joined with
                // no separator. Example: "A\nB\nC" becomes "A<Catalog>BC</Catalog>". With exactly
                // one line only the first branch runs and just the opening tag is appended; empty
                // input gives no lines and an empty result.
                var xmlLines = result.Split(splitValues, StringSplitOptions.RemoveEmptyEntries);
                var firstLevel = string.Empty;
                result = string.Empty;
                for (var i = 0; i < xmlLines.Length; i++)
                {
                    if (i == 0)
                    {
                        firstLevel = xmlLines[i] + "<Catalog>";
                    }
                    else if (i == xmlLines.Length - 1)
                    {
                        firstLevel = xmlLines[i] + "</Catalog>";
                    }
                    else
                    {
                        firstLevel = xmlLines[i];
                    }
                    result = result + firstLevel;
                }
            }
            catch
            {
                result = oldXml;
            }

            CatalogXML = result;
            // Re-indenting is done by XmlHelper.ReAlignxml, not by the ReAlignxml method in this
            // class; the indented form goes into the bytes while CatalogXML keeps the joined,
            // unindented text.
            result = XmlHelper.ReAlignxml(result);
            CatalogXML_data = Encoding.UTF8.GetBytes(result);
        }

        /// <summary>
        /// Re-indents an XML string with tabs and the platform newline; if reading or writing
        /// throws, for instance on malformed markup, the input string is returned unchanged.
        /// </summary>
        public string ReAlignxml(string xmlstring)
        {
            string oldXML = xmlstring;
            try
            {
                StringBuilder sb = new StringBuilder("");
                XmlWriterSettings wSettings = new XmlWriterSettings();
                wSettings.Indent = true;
                wSettings.IndentChars = "\t";
                wSettings.NewLineChars = Environment.NewLine;
                wSettings.NewLineHandling = NewLineHandling.Replace;
                // Auto lets the writer accept whatever the fragment reader supplies instead of
                // demanding a single-rooted document.
                wSettings.ConformanceLevel = ConformanceLevel.Auto;

                using (XmlWriter writer = XmlWriter.Create(sb, wSettings))
                {
                    XmlReaderSettings rSettings = new XmlReaderSettings();
                    // Fragment mode accepts several top-level elements or leading text, such as
                    // the joined catalog lines, without failing for lacking one root. Example:
                    // "<a><b/></a>" is written as "<a>", a new line, a tab and "<b />", then
                    // "</a>" on its own line.
                    rSettings.ConformanceLevel = ConformanceLevel.Fragment;

                    XmlReader rdr = XmlReader.Create(new StringReader(xmlstring), rSettings);
                    // WriteNode copies the reader to its end; passing true also copies default
                    // attributes supplied by the reader.
                    writer.WriteNode(rdr, true);
                }
                
                // The StringBuilder is read after the using block so the writer has flushed its
                // buffered output into it.
                return sb.ToString();
            }
            catch
            {
                return oldXML;
            }
            }

        /// <summary>
        /// Sends a request to url with settings from ConfigSharedData and returns true once a
        /// response body has been read; connection or HTTP failures from GetResponse are not caught
        /// here and reach the caller as exceptions.
        /// </summary>
        public bool CheckForLogin(string url)
        {
            bool success = false;

            // These ServicePointManager values are static, so they apply to every later request in
            // the process, not only to this one.
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.DefaultConnectionLimit = 48;


            // The callback accepts a server certificate only when the TLS check reported no policy
            // errors.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            int MaxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
            // The setting is read in seconds and converted to milliseconds; for example, 30 gives
            // 30000.
            System.Net.ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;

            Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + url);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            try
            {
                var v = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                // Enum.Parse throws on a value that is not an enum name; the catch below logs it
                // and the request continues with no credentials set. Enum values other than the
                // three compared here also leave credentials unset.
                NetWorkConnectionType _NetworkCredentialsType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), v);
                if (_NetworkCredentialsType.ToString() == "DefaultCredentials")
                {
                    request.Credentials = CredentialCache.DefaultCredentials;
                }
                if (_NetworkCredentialsType.ToString() == "DefaultNetworkCredentials")
                {
                    request.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (_NetworkCredentialsType.ToString() == "CustomNetworkCredentials")
                {
                    string _CustomNetworkCredentialsUserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string _CustomNetworkCredentialsPassword = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string _CustomNetworkCredentialsDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    // Custom mode builds credentials from user name, password and domain values
                    // kept in configuration.
                    request.Credentials = new NetworkCredential(_CustomNetworkCredentialsUserName, _CustomNetworkCredentialsPassword, _CustomNetworkCredentialsDomain);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            bool IncludeRedirect = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out IncludeRedirect);
            request.AllowAutoRedirect = IncludeRedirect;
            int MaxNoOfRedirects = 0;
            // The redirect limit is applied only when redirects are enabled. Otherwise the
            // request does not follow redirects.
            if (IncludeRedirect)
            {
                request.AllowAutoRedirect = IncludeRedirect;
                MaxNoOfRedirects = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaxNoOfRedirects);
                // HttpWebRequest rejects a value of zero or less here with an ArgumentException,
                // so when redirects are enabled the configured count must be a positive number.
                request.MaximumAutomaticRedirections = MaxNoOfRedirects;
            }
            bool IncludeKeepAlive = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out IncludeKeepAlive);
            request.KeepAlive = IncludeKeepAlive;

            int sleepTime = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out sleepTime);
            // A configured delay in seconds before sending; a missing or unparsable value parses
            // to 0 and there is no wait.
            Thread.Sleep(sleepTime * 1000);

            using (WebResponse response = request.GetResponse())
            {
                // The body is decoded with Encoding.Default and read line by line to its end; the
                // text itself is discarded, and only whether a non-empty line appeared is
                // recorded.
                var StreamReaderVar = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.Default);
                string outputLines = string.Empty;
                while ((outputLines = StreamReaderVar.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(outputLines))
                        success = true;
                }
                response.Close();
            }

            // An empty or a non-empty body both return true.
            if (!success)
            {
                success = true;
            }
            else
            {
                success = true;
            }
            return success;
        }
    }
}
