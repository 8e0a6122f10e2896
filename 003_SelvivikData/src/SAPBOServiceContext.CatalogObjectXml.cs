using System;
using System.Collections.Generic;
using Selvivik.Common.Logging;
using System.Text;
using System.IO;
using System.Linq;
using BusinessObjects.DSWS;
using Selvivik.Common;
using BusinessObjects.DSWS.BIPlatform;
using System.Xml;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;


namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        public string GetCatalogObjectXML(Selvivik.Entities.BIModel model, string CUID, string document_id, Selvivik.Entities.BIModelType B_ModelType, int timeout)
        {
            string result = string.Empty;
            BusinessObjects.DSWS.BIPlatform.Desktop.InfoObjects objs = null;
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = delegate(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int servicepointidletime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out servicepointidletime);
                ServicePointManager.MaxServicePointIdleTime = servicepointidletime * 1000;
                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == Selvivik.Entities.SAPSdkType.SDK_Java)
                {
                    CreateSAPSession(model);
                    if (model.wSession != null)
                    {
                        try { if (model.wSession != null) { model.wSession.Connection.TimeOut = timeout; } }
                        catch { }
                        string[] services = model.wSession.GetAssociatedServicesURL("BIPlatform");
                        BusinessObjects.DSWS.BIPlatform.BIPlatform infoStore = BusinessObjects.DSWS.BIPlatform.BIPlatform.GetInstance(model.wSession, services[0]);
                        string query = "query://{select * from CI_INFOObjects where si_cuid='" + (CUID ?? string.Empty).Replace("'", "''") + "'}";
                        GetOptions options = new GetOptions
                        {
                            PageSize = 500,
                            PageSizeSpecified = true
                        };
                        ResponseHolder queryResult = infoStore.Get(query.ToString(), options);
                        objs = queryResult.InfoObjects;

                        if (objs != null && objs.Any != null && objs.Any.Count() > 0)
                        {
                            result = ReAlignxml("<InfoData>" + objs.Any[0].InnerXml + "</InfoData>");
                            Logger4Net.Write(LogLevel.Debug, "SAP Catalog XML : " + Environment.NewLine);
                            Logger4Net.Write(LogLevel.Debug, result);
                        }
                        else if (objs != null && objs.InfoObject != null && objs.InfoObject.Count() > 0)
                        {
                            result = Selvivik.Common.Helper.XmlHelper.Serialize(objs.InfoObject);
                            Logger4Net.Write(LogLevel.Debug, "SAP Catalog XML : " + Environment.NewLine);
                            Logger4Net.Write(LogLevel.Debug, result);
                        }
                    }
                }
                else
                {
                    CreateSAPSession(model);
                    string document_id_ = document_id;
                    string report_id_ = string.Empty;
                    if (B_ModelType == Selvivik.Entities.BIModelType.SapBoAgnosticInstance)
                    {
                        document_id_ = document_id;
                    }
                    else
                    {
                        string[] split = document_id.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                        if (split.Count() > 0)
                        {
                            document_id_ = split[0];
                        }
                        if (split.Count() > 1)
                        {
                            report_id_ = split[1];
                        }
                    }
                    string url = string.Empty;
                    url = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    string id = GetReportID(model, CUID);
                    if (B_ModelType == Selvivik.Entities.BIModelType.Report)
                    {
                        string propertiesurl = url + "biprws/raylight/v1/documents/" + document_id_ + "/reports/" + report_id_ + "/specification/";
                        Logger4Net.Write(LogLevel.Verbose, "Requesting Url : " + propertiesurl);
                        HttpWebRequest propertieswebrequest = (HttpWebRequest)WebRequest.Create(propertiesurl);
                        try
                        {
                            var networkCredentialType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType networkCredentials = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialType);
                            if (networkCredentials.ToString() == "DefaultCredentials")
                            {
                                propertieswebrequest.Credentials = CredentialCache.DefaultCredentials;
                            }
                            if (networkCredentials.ToString() == "DefaultNetworkCredentials")
                            {
                                propertieswebrequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }
                            if (networkCredentials.ToString() == "CustomNetworkCredentials")
                            {
                                var userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                var password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                var domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                propertieswebrequest.Credentials = new NetworkCredential(userName, password, domain);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        propertieswebrequest.Method = "GET";
                        propertieswebrequest.Accept = "*/*";
                        propertieswebrequest.Timeout = timeout * 1000;
                        propertieswebrequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        bool autoredirect = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoredirect);
                        propertieswebrequest.AllowAutoRedirect = autoredirect;
                        if (autoredirect)
                        {
                            propertieswebrequest.AllowAutoRedirect = autoredirect;
                            int count = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out count);
                            propertieswebrequest.MaximumAutomaticRedirections = count;
                        }
                        Boolean keepAlive = false;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                        propertieswebrequest.KeepAlive = keepAlive;
                        propertieswebrequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                        propertieswebrequest.CookieContainer = model.Additional_cookie;
                        HttpWebResponse res_properties = (HttpWebResponse)propertieswebrequest.GetResponse();
                        StreamReader responsereader_properties = new StreamReader(res_properties.GetResponseStream(), Encoding.UTF8);
                        result = responsereader_properties.ReadToEnd();
                    }
                    else
                    {
                        try
                        {
                            string propertiesurl = url + "biprws/raylight/v1/documents/" + document_id_ + "/reports/";
                            Logger4Net.Write(LogLevel.Verbose, "Requesting Url : " + propertiesurl);
                            HttpWebRequest propertieswebrequest = (HttpWebRequest)WebRequest.Create(propertiesurl);
                            try
                            {
                                var networkCredentialType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                NetWorkConnectionType networkCredentials = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialType);
                                if (networkCredentials.ToString() == "DefaultCredentials")
                                {
                                    propertieswebrequest.Credentials = CredentialCache.DefaultCredentials;
                                }
                                if (networkCredentials.ToString() == "DefaultNetworkCredentials")
                                {
                                    propertieswebrequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                                }
                                if (networkCredentials.ToString() == "CustomNetworkCredentials")
                                {
                                    var userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                    var password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                    var domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                    propertieswebrequest.Credentials = new NetworkCredential(userName, password, domain);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            propertieswebrequest.Method = "GET";
                            propertieswebrequest.Accept = "*/*";
                            propertieswebrequest.Timeout = timeout * 1000;
                            propertieswebrequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                            bool autoredirect = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoredirect);
                            propertieswebrequest.AllowAutoRedirect = autoredirect;
                            if (autoredirect)
                            {
                                propertieswebrequest.AllowAutoRedirect = autoredirect;
                                int count = 0;
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out count);
                                propertieswebrequest.MaximumAutomaticRedirections = count;
                            }
                            Boolean keepAlive = false;
                            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                            propertieswebrequest.KeepAlive = keepAlive;
                            propertieswebrequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                            propertieswebrequest.CookieContainer = model.Additional_cookie;
                            HttpWebResponse res_properties = (HttpWebResponse)propertieswebrequest.GetResponse();
                            StreamReader responsereader_properties = new StreamReader(res_properties.GetResponseStream(), Encoding.UTF8);
                            string reportsxml = responsereader_properties.ReadToEnd();
                            List<Selvivik.Entities.BIModel> reports = ParseSAPObjectsReports(reportsxml);
                            foreach (var report in reports)
                            {
                                string propertiesurl1 = url + "biprws/raylight/v1/documents/" + document_id_ + "/reports/" + report.Id + "/specification/";
                                Logger4Net.Write(LogLevel.Verbose, "Requesting Url : " + propertiesurl1);
                                HttpWebRequest propertieswebrequest1 = (HttpWebRequest)WebRequest.Create(propertiesurl1);
                                try
                                {
                                    var networkCredentialType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                    NetWorkConnectionType networkCredentials = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialType);
                                    if (networkCredentials.ToString() == "DefaultCredentials")
                                    {
                                        propertieswebrequest1.Credentials = CredentialCache.DefaultCredentials;
                                    }
                                    if (networkCredentials.ToString() == "DefaultNetworkCredentials")
                                    {
                                        propertieswebrequest1.Credentials = CredentialCache.DefaultNetworkCredentials;
                                    }
                                    if (networkCredentials.ToString() == "CustomNetworkCredentials")
                                    {
                                        var userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                        var password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                        var domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                        propertieswebrequest1.Credentials = new NetworkCredential(userName, password, domain);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }

                                propertieswebrequest1.Method = "GET";
                                propertieswebrequest1.Accept = "*/*";
                                propertieswebrequest1.Timeout = timeout * 1000;
                                propertieswebrequest1.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                propertieswebrequest1.AllowAutoRedirect = autoredirect;
                                if (autoredirect)
                                {
                                    propertieswebrequest1.AllowAutoRedirect = autoredirect;
                                    int count = 0;
                                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out count);
                                    propertieswebrequest1.MaximumAutomaticRedirections = count;
                                }
                                propertieswebrequest1.KeepAlive = keepAlive;
                                propertieswebrequest1.Headers.Set("X-SAP-LogonToken", model.SessionId);
                                propertieswebrequest1.CookieContainer = model.Additional_cookie;
                                HttpWebResponse res_properties1 = (HttpWebResponse)propertieswebrequest1.GetResponse();
                                StreamReader responsereader_properties1 = new StreamReader(res_properties1.GetResponseStream(), Encoding.UTF8);
                                result += responsereader_properties1.ReadToEnd();
                            }
                        }
                        catch
                        {
                            try
                            {
                                string propertiesurl = url + "biprws/raylight/v1/documents/" + document_id_ + "?refresh=true";
                                Logger4Net.Write(LogLevel.Verbose, "Requesting Url : " + propertiesurl);
                                HttpWebRequest propertieswebrequest = (HttpWebRequest)WebRequest.Create(propertiesurl);
                                try
                                {
                                    var networkCredentialType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                    NetWorkConnectionType networkCredentials = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialType);
                                    if (networkCredentials.ToString() == "DefaultCredentials")
                                    {
                                        propertieswebrequest.Credentials = CredentialCache.DefaultCredentials;
                                    }
                                    if (networkCredentials.ToString() == "DefaultNetworkCredentials")
                                    {
                                        propertieswebrequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                                    }
                                    if (networkCredentials.ToString() == "CustomNetworkCredentials")
                                    {
                                        var userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                        var password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                        var domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                        propertieswebrequest.Credentials = new NetworkCredential(userName, password, domain);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                                propertieswebrequest.Method = "GET";
                                propertieswebrequest.Accept = "*/*";
                                propertieswebrequest.Timeout = timeout * 1000;
                                propertieswebrequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                bool autoredirect = false;
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoredirect);
                                propertieswebrequest.AllowAutoRedirect = autoredirect;
                                if (autoredirect)
                                {
                                    propertieswebrequest.AllowAutoRedirect = autoredirect;
                                    int count = 0;
                                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out count);
                                    propertieswebrequest.MaximumAutomaticRedirections = count;
                                }
                                Boolean keepAlive = false;
                                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                                propertieswebrequest.KeepAlive = keepAlive;
                                propertieswebrequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                                propertieswebrequest.CookieContainer = model.Additional_cookie;
                                HttpWebResponse res_properties = (HttpWebResponse)propertieswebrequest.GetResponse();
                                StreamReader responsereader_properties = new StreamReader(res_properties.GetResponseStream(), Encoding.UTF8);
                                result = responsereader_properties.ReadToEnd();
                            }
                            catch
                            {
                                string propertiesurl = url + "biprws/infostore/" + document_id_ + "/";
                                Logger4Net.Write(LogLevel.Verbose, "Requesting Url : " + propertiesurl);
                                HttpWebRequest propertieswebrequest = (HttpWebRequest)WebRequest.Create(propertiesurl);
                                try
                                {
                                    var networkCredentialType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                    NetWorkConnectionType networkCredentials = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialType);
                                    if (networkCredentials.ToString() == "DefaultCredentials")
                                    {
                                        propertieswebrequest.Credentials = CredentialCache.DefaultCredentials;
                                    }
                                    if (networkCredentials.ToString() == "DefaultNetworkCredentials")
                                    {
                                        propertieswebrequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                                    }
                                    if (networkCredentials.ToString() == "CustomNetworkCredentials")
                                    {
                                        var userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                        var password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                        var domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                        propertieswebrequest.Credentials = new NetworkCredential(userName, password, domain);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                                propertieswebrequest.Method = "GET";
                                propertieswebrequest.Accept = "*/*";
                                propertieswebrequest.Timeout = timeout * 1000;
                                propertieswebrequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                bool autoredirect = false;
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoredirect);
                                propertieswebrequest.AllowAutoRedirect = autoredirect;
                                if (autoredirect)
                                {
                                    propertieswebrequest.AllowAutoRedirect = autoredirect;
                                    int count = 0;
                                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out count);
                                    propertieswebrequest.MaximumAutomaticRedirections = count;
                                }
                                Boolean keepAlive = false;
                                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                                propertieswebrequest.KeepAlive = keepAlive;
                                propertieswebrequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                                propertieswebrequest.CookieContainer = model.Additional_cookie;
                                HttpWebResponse res_properties = (HttpWebResponse)propertieswebrequest.GetResponse();
                                StreamReader responsereader_properties = new StreamReader(res_properties.GetResponseStream(), Encoding.UTF8);
                                result = responsereader_properties.ReadToEnd();
                            }
                        }
                        result = "<document>" + result + "</document>";
                    }

                }
            }
            catch (DSWSException wse)
            {
                result = string.Empty;
                Logger4Net.WriteException(wse);
                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, wse.CauseMessage);
                }
                catch
                {
                    // do nothing
                }
                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, wse.StackTrace);
                }
                catch
                {
                    // do nothing
                }
                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, wse.Message);
                }
                catch
                {
                    // do nothing
                }
                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, wse.InnerException.ToString());
                }
                catch
                {
                    // do nothing
                }
            }
            catch (Exception exfailure)
            {
                result = string.Empty;
                Logger4Net.WriteException(exfailure);
            }
            return result;
        }

        public string ReAlignxml(string xmlstring)
        {
            if (string.IsNullOrEmpty(xmlstring)) { xmlstring = "<?xml version=\"1.0\"?></xml>"; }
            string result = xmlstring;
            try
            {

                StringBuilder sb = new StringBuilder("");
                var settings = new System.Xml.XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "\t";
                settings.NewLineChars = "\r\n";
                settings.NewLineHandling = System.Xml.NewLineHandling.Replace;
                settings.ConformanceLevel = System.Xml.ConformanceLevel.Auto;
                using (var writer = XmlWriter.Create(sb, settings))
                {
                    var readersettings = new System.Xml.XmlReaderSettings();
                    readersettings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
                    var r = XmlReader.Create(new StringReader(xmlstring), readersettings);
                    writer.WriteNode(r, true);
                }
                return sb.ToString();
            }
            catch
            {
                return result;
            }
        }


        private Selvivik.Entities.BIModel ConvertItemInfoToBIModel(String path, BusinessObjects.DSWS.BICatalog.BICatalogObject item, string parentpath)
        {
            Selvivik.Entities.BIModel biModel = null;
            Selvivik.Entities.BILookup biLookup = null;
            try
            {
                biLookup = BiLookup.Where(l => l.Signature.Equals(item.ObjectType.ToLower().Trim())).FirstOrDefault();
            }
            catch
            {
                biLookup = BiLookup.Where(l => l.Signature.Equals(item.ObjectType.ToLower().Trim())).FirstOrDefault();

            }
            if (biLookup == null) { biLookup = BiLookup.Where(l => l.Signature.Equals(string.Empty)).FirstOrDefault(); }
            if (biLookup != null && !string.IsNullOrEmpty(biLookup.Type))
            {
                biModel = new Selvivik.Entities.BIModel
                {
                    Name = item.Name,
                    Image = biLookup.Image,
                    Type = biLookup.Type,
                    HasChildren = biLookup.HasChild,
                    Paths = item.UID,
                    ModelType = biLookup.ModelType,
                    Parent_Paths = parentpath + "/" + item.Name,

                };
                if (item.Author != null && item.Author != null)
                {
                    biModel.Owner = item.Author;
                }
                biModel.CreatedDate = item.CreationDate;
                biModel.ToolTip = "Owner: " + biModel.Owner + "\r\n" + "Created Date: " + biModel.CreatedDate.ToString();
            }
            return biModel;
        }

        private Selvivik.Entities.BIModel ConvertItemInfoToBIModel(String path, Selvivik.Entities.BIModel item, string parentpath)
        {
            Selvivik.Entities.BIModel biModel = null;
            Selvivik.Entities.BILookup biLookup = null;

            try
            {
                biLookup = BiLookup.Where(l => l.Signature.Equals(item.Tag.ToString().ToLower().Trim())).FirstOrDefault();
            }
            catch
            {
                biLookup = BiLookup.Where(l => l.Signature.Equals(item.Tag.ToString().ToLower().Trim())).FirstOrDefault();

            }
            if (biLookup == null) { biLookup = BiLookup.Where(l => l.Signature.Equals(string.Empty)).FirstOrDefault(); }
            if (biLookup != null && !string.IsNullOrEmpty(biLookup.Type))
            {
                biModel = new Selvivik.Entities.BIModel
                {
                    Id = item.Id,
                    Name = item.Name,
                    Image = biLookup.Image,
                    Type = biLookup.Type,
                    HasChildren = biLookup.HasChild,
                    Paths = item.Id.ToString(),
                    sap_item_CUID = item.sap_item_CUID.ToString(),
                    ModelType = biLookup.ModelType,
                    Parent_Paths = parentpath + "/" + item.Name,
                };
                if (item.UserName != null && item.UserName != null)
                {
                    biModel.Owner = item.UserName;
                }
                biModel.CreatedDate = item.CreatedDate;
                biModel.ToolTip = "Owner: " + biModel.Owner + "\r\n" + "Created Date: " + biModel.CreatedDate.ToString();
            }
            return biModel;
        }
    }
}
