/*
 * Finds drill-down targets, pulls state XML out of a browser page, tests a connection, and fetches
 * a report's logical query and then its physical query from a BI web service. Each service call
 * uses the Service_10G proxies when Obiee_webservice_version is Version5 and the Service_12C
 * proxies otherwise. GetDrillDownReports reads catalog XML through nested XmlReaders, one per
 * element level, and sends each extracted fragment through ReAlignxml before parsing it again. The
 * service methods first prepare cookies for the model's BI_Conn_Type and create a session id, and
 * the query methods also change process-wide ServicePointManager settings. GetPhysicalQuery tags
 * the logical query with a guid through CheckForParametersAndUpdateLogicalQuery, runs it, waits,
 * and then reads the physical SQL from DBManager with the same guid.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using Selvivik.Common.Logging;
using System.Text;
using Selvivik.Entities;
using System.Web.Services.Protocols;

using Selvivik.Common;
using System.Net;
using System.Windows.Controls;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Windows;
using Selvivik.Common.Data;
using Selvivik.Data.Service_10G;
using Microsoft.AnalysisServices.AdomdClient;
using System.Web.Services;
using System.Runtime.Remoting.Channels;
using System.Data.SqlClient;
using BusinessObjects.DSWS;

namespace Selvivik.Data
{
    public partial class BIServiceContext
    {
        /// <summary>
        /// Reformats an XML string or fragment with tab indentation and CRLF line breaks. If the
        /// input cannot be parsed, it returns the input unchanged. Example:
        /// "&lt;a&gt;&lt;b/&gt;&lt;/a&gt;" comes back as "&lt;a&gt;", a line break, a tab and
        /// "&lt;b /&gt;", another line break, then "&lt;/a&gt;". GetDrillDownReports sends every
        /// fragment it extracts through here before creating the next reader, so those readers see
        /// either writer output or the original text.
        /// </summary>
        public string ReAlignxml(String xmlstring)
        {
            // Copy of the input kept for the catch path, which hands the caller's text back as it
            // arrived.
            string xmlstring1 = xmlstring;
            try
            {
                StringBuilder sb = new StringBuilder("");
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "\t";
                settings.NewLineChars = "\r\n";
                // Replace makes the writer use the NewLineChars value for line breaks inside text
                // too, so the output uses CRLF throughout.
                settings.NewLineHandling = NewLineHandling.Replace;
                // Auto lets the writer accept several top-level nodes, to match the Fragment
                // setting on the reader below.
                settings.ConformanceLevel = System.Xml.ConformanceLevel.Auto;

                using (XmlWriter xw = XmlWriter.Create(sb, settings))
                {
                    XmlReaderSettings readerSetting = new XmlReaderSettings();
                    // Fragment mode accepts input with more than one root element or with leading
                    // text. Such input would make Document mode throw and fall into the catch.
                    readerSetting.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
                    XmlReader reader = XmlReader.Create(new StringReader(xmlstring), readerSetting);
                    // WriteNode with true copies everything from the reader's position to the end,
                    // default attributes included. A parse error lands in the catch. A null
                    // xmlstring makes StringReader throw, so null is returned as null.
                    xw.WriteNode(reader, true);
                }
                // The using block has disposed the writer, which flushes it, before the
                // StringBuilder is read here.
                return sb.ToString();
            }
            catch
            {
                return xmlstring1;
            }
        }

        /// <summary>
        /// Collects the drill-down targets of the catalog object at r_path. It fetches the object's
        /// XML, finds each saw:actionLink and follows either the saw:actionPath it names (by
        /// fetching that action object) or an inline saw:action. It then reads the saw:value of
        /// each saw:assign named __NAVIGATETOBICONTENT__. A value containing _PORTAL adds the
        /// dashboard's children to the result; any other value adds a bare model with only Paths
        /// set. Duplicates are not removed. An exception ends the walk and returns what was
        /// gathered so far.
        /// </summary>
        public BIModelCollection GetDrillDownReports(BIModel model, string r_path, string format)
        {
            BIModelCollection bmc = new BIModelCollection();
            XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
            // With no resolver, external resources referenced by the XML are not fetched.
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            // DTDs are parsed, not rejected; the entity limit below bounds how much text expansion
            // may produce.
            settings.DtdProcessing = DtdProcessing.Parse;
            // If entity expansion goes past 1024 characters, the reader throws an XmlException,
            // which ends the whole walk through the outer catch.
            settings.MaxCharactersFromEntities = 1024;

            try
            {
                // Splits on "--" and drops empty parts; "/shared/R--x" gives "/shared/R". An empty
                // r_path yields no parts, so indexing [0] throws and the method returns an empty
                // collection.
                string[] temp_var = r_path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries);
                string temp_path = temp_var[0];

                string catalog_xml = string.Empty;
                // Both branches leave catalog_xml empty when the service returns null. The full
                // r_path, not temp_path, is sent to the service.
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    Selvivik.Data.Service_10G.CatalogObject sa_ws = null;
                    sa_ws = Selvivik.Data.BIServiceContext.Instance.GetCatalogObject_10G(model, r_path);

                    if (sa_ws != null)
                    {
                        catalog_xml = sa_ws.catalogObject;
                        catalog_xml = ReAlignxml(catalog_xml);

                        Common.Logging.Logger4Net.Write(LogLevel.Info, "Catalog xml for Drill Reports: " + r_path + Environment.NewLine);
                        // The path fetched is logged at Info, and the full XML only at Debug.
                        Common.Logging.Logger4Net.Write(LogLevel.Debug, catalog_xml);

                    }

                }
                else
                {
                    Selvivik.Data.Service_12C.CatalogObject sa_ws = null;
                    sa_ws = Selvivik.Data.BIServiceContext.Instance.GetCatalogObject_11G(model, r_path);
                    if (sa_ws != null)
                    {
                        catalog_xml = sa_ws.catalogObject;
                        catalog_xml = ReAlignxml(catalog_xml);               

                        Common.Logging.Logger4Net.Write(LogLevel.Info, "Catalog xml for Drill Reports: " + r_path + Environment.NewLine);
                        Common.Logging.Logger4Net.Write(LogLevel.Debug, catalog_xml);

                    }

                }

                // An empty string here means no catalog object came back, and the method returns
                // the empty collection.
                if (!string.IsNullOrEmpty(catalog_xml))
                {
                    // A second reformat; because ReAlignxml returns its input when it fails, this
                    // step cannot lose the text.
                    catalog_xml = ReAlignxml(catalog_xml);
                    // Each & becomes the character reference &#38; before parsing. The values read
                    // out later go through Replace calls that turn &#38 and &amp; back into &.
                    catalog_xml = catalog_xml.Replace("&", "&#38;");

                    XmlReader catalog_reader = XmlReader.Create(new StringReader(catalog_xml), settings);

                    // Every reader level follows the same pattern. MoveToContent skips whitespace
                    // and comments. A matching element is taken whole with ReadOuterXml or
                    // ReadInnerXml, which moves the reader past it. Read then advances, and the
                    // loop stops at EOF.
                    while (!catalog_reader.EOF)
                    {
                        catalog_reader.MoveToContent();
                        // The upper-cased qualified name is compared, so the match ignores case
                        // but the prefix must be exactly saw.
                        if (catalog_reader.NodeType == XmlNodeType.Element && catalog_reader.Name.ToString().ToUpper().Trim() == "SAW:ACTIONLINKS")
                        {
                            // The whole actionLinks element is copied out and given its own
                            // reader, so the searches below stay inside this element.
                            string action_links = catalog_reader.ReadOuterXml();

                            XmlReader action_links_reader = XmlReader.Create(new StringReader(ReAlignxml(action_links)), settings);
                            while (!action_links_reader.EOF)
                            {
                                action_links_reader.MoveToContent();
                                // Each actionLink is parsed separately, so its actionPath or
                                // inline action is matched only to that link.
                                if (action_links_reader.NodeType == XmlNodeType.Element && action_links_reader.Name.ToString().ToUpper().Trim() == "SAW:ACTIONLINK")
                                {
                                    string action_link = action_links_reader.ReadOuterXml();
                                    XmlReader action_reader = XmlReader.Create(new StringReader(ReAlignxml(action_link)), settings);
                                    while (!action_reader.EOF)
                                    {
                                        action_reader.MoveToContent();
                                        if (action_reader.NodeType == XmlNodeType.Element && action_reader.Name.ToString().ToUpper().Trim() == "SAW:ACTIONPATH")
                                        {
                                            // ReadInnerXml returns the content as escaped XML, so
                                            // the replacements restore the path text before it is
                                            // sent to the service.
                                            string action_path = action_reader.ReadInnerXml().ToString().Replace("&#38", "&").Replace("&amp;", "&");

                                            // For an actionPath link the action lives in a
                                            // separate catalog object. That object is fetched here
                                            // using the same version rule as for r_path.
                                            string catalog_xml_1 = string.Empty;
                                            if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                                            {
                                                Selvivik.Data.Service_10G.CatalogObject sa_ws_1 = null;
                                                sa_ws_1 = Selvivik.Data.BIServiceContext.Instance.GetCatalogObject_10G(model, action_path);

                                                if (sa_ws_1 != null)
                                                {
                                                    catalog_xml_1 = sa_ws_1.catalogObject;
                                                    catalog_xml_1 = ReAlignxml(catalog_xml_1);

                                                    Common.Logging.Logger4Net.Write(LogLevel.Info, "Catalog xml for Drill Reports: " + action_path + Environment.NewLine);
                                                    Common.Logging.Logger4Net.Write(LogLevel.Debug, catalog_xml_1);

                                                }

                                            }
                                            else
                                            {
                                                Selvivik.Data.Service_12C.CatalogObject sa_ws_1 = null;
                                                sa_ws_1 = Selvivik.Data.BIServiceContext.Instance.GetCatalogObject_11G(model, action_path);

                                                if (sa_ws_1 != null)
                                                {
                                                    catalog_xml_1 = sa_ws_1.catalogObject;
                                                    catalog_xml_1 = ReAlignxml(catalog_xml_1);

                                                    Common.Logging.Logger4Net.Write(LogLevel.Info, "Catalog xml for Drill Reports: " + action_path + Environment.NewLine);
                                                    Common.Logging.Logger4Net.Write(LogLevel.Debug, catalog_xml_1);

                                                }

                                            }

                                            // This logs again after the branch, even when
                                            // catalog_xml_1 stayed empty, so a path that returned
                                            // nothing still shows in the log.
                                            Common.Logging.Logger4Net.Write(LogLevel.Info, "Catalog xml for Drill Reports: " + action_path + Environment.NewLine);
                                            Common.Logging.Logger4Net.Write(LogLevel.Debug, catalog_xml_1);

                                            // Unlike catalog_xml, this text is parsed as returned,
                                            // after ReAlignxml only.
                                            if (!string.IsNullOrEmpty(catalog_xml_1))
                                            {
                                                XmlReader reader_1 = XmlReader.Create(new StringReader(catalog_xml_1), settings);
                                                while (!reader_1.EOF)
                                                {
                                                    reader_1.MoveToContent();
                                                    // Only saw:action elements of the fetched object are
                                                    // searched; the assignments inside them hold the
                                                    // target path.
                                                    if (reader_1.NodeType == XmlNodeType.Element && reader_1.Name.ToString().ToUpper().Trim() == "SAW:ACTION")
                                                    {
                                                        string action = reader_1.ReadOuterXml();
                                                        XmlReader reader_2 = XmlReader.Create(new StringReader(action), settings);
                                                        while (!reader_2.EOF)
                                                        {
                                                            reader_2.MoveToContent();
                                                            // saw:assignments is taken whole and reformatted,
                                                            // and its saw:assign children are then scanned one
                                                            // by one.
                                                            if (reader_2.NodeType == XmlNodeType.Element && reader_2.Name.ToString().ToUpper().Trim() == "SAW:ASSIGNMENTS")
                                                            {
                                                                string assignments = reader_2.ReadOuterXml();
                                                                XmlReader reader_3 = XmlReader.Create(new StringReader(ReAlignxml(assignments)), settings);
                                                                while (!reader_3.EOF)
                                                                {
                                                                    reader_3.MoveToContent();
                                                                    // HasAttributes is checked before GetAttribute reads
                                                                    // the name attribute.
                                                                    if (reader_3.NodeType == XmlNodeType.Element && reader_3.Name.ToString().ToUpper().Trim() == "SAW:ASSIGN" && reader_3.HasAttributes)
                                                                    {
                                                                        var name = Convert.ToString(reader_3.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                                        // Only the assignment with this name holds the
                                                                        // navigation target; the comparison ignores case and
                                                                        // surrounding spaces, and other assignments are
                                                                        // skipped.
                                                                        if (name.ToUpper().Trim() == "__NAVIGATETOBICONTENT__")
                                                                        {
                                                                            string assignment = reader_3.ReadOuterXml();
                                                                            XmlReader reader_4 = XmlReader.Create(new StringReader(ReAlignxml(assignment)), settings);
                                                                            while (!reader_4.EOF)
                                                                            {
                                                                                reader_4.MoveToContent();
                                                                                if (reader_4.NodeType == XmlNodeType.Element && reader_4.Name.ToString().ToUpper().Trim() == "SAW:VALUE")
                                                                                {
                                                                                    // host_path is the navigation target, with escaped
                                                                                    // ampersands turned back into &.
                                                                                    var host_path = reader_4.ReadInnerXml().ToString().Replace("&#38", "&").Replace("&amp;", "&");
                                                                                    // Only the upper-cased text is searched, so a value
                                                                                    // containing "/_portal/Sales" also matches.
                                                                                    if (host_path.ToUpper().Contains("_PORTAL"))
                                                                                    {
                                                                                        // The clone, not model, gets the dashboard path and
                                                                                        // is passed to ExtractDashboardReportList. The
                                                                                        // children it then holds are appended to the result.
                                                                                        BIModel temp_model = (BIModel)model.Clone();
                                                                                        temp_model.Paths = host_path;
                                                                                        BIServiceContext.Instance.ExtractDashboardReportList(temp_model);
                                                                                        if (temp_model.HasChildren == true)
                                                                                        {
                                                                                            foreach (var item in temp_model.Children)
                                                                                                bmc.Add(item);
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // Any other value counts as one report: a new
                                                                                        // BIModel with only Paths set, so no other settings
                                                                                        // of model are carried into it.
                                                                                        BIModel d_model = new BIModel();
                                                                                        d_model.Paths = host_path;
                                                                                        bmc.Add(d_model);
                                                                                    }

                                                                                }
                                                                                // Moves to the next node of this assignment; the
                                                                                // loop ends when the assignment text is used up.
                                                                                reader_4.Read();
                                                                            }
                                                                        }
                                                                    }
                                                                    reader_3.Read();
                                                                }
                                                            }
                                                            reader_2.Read();
                                                        }
                                                    }
                                                    reader_1.Read();
                                                }
                                            }
                                        }
                                        // Checked on whatever node the reader is on after the
                                        // actionPath branch. A link whose saw:action is written
                                        // inline therefore gets the same assignment search as a
                                        // fetched action.
                                        if (action_reader.NodeType == XmlNodeType.Element && action_reader.Name.ToString().ToUpper().Trim() == "SAW:ACTION")
                                        {
                                            string action = action_reader.ReadOuterXml();
                                            XmlReader reader_2 = XmlReader.Create(new StringReader(action), settings);
                                            while (!reader_2.EOF)
                                            {
                                                reader_2.MoveToContent();
                                                if (reader_2.NodeType == XmlNodeType.Element && reader_2.Name.ToString().ToUpper().Trim() == "SAW:ASSIGNMENTS")
                                                {
                                                    string assignments = reader_2.ReadOuterXml();
                                                    XmlReader reader_3 = XmlReader.Create(new StringReader(ReAlignxml(assignments)), settings);
                                                    while (!reader_3.EOF)
                                                    {
                                                        reader_3.MoveToContent();
                                                        if (reader_3.NodeType == XmlNodeType.Element && reader_3.Name.ToString().ToUpper().Trim() == "SAW:ASSIGN" && reader_3.HasAttributes)
                                                        {
                                                            var name = Convert.ToString(reader_3.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                            if (name.ToUpper().Trim() == "__NAVIGATETOBICONTENT__")
                                                            {
                                                                string assignment = reader_3.ReadOuterXml();
                                                                XmlReader reader_4 = XmlReader.Create(new StringReader(ReAlignxml(assignment)), settings);
                                                                while (!reader_4.EOF)
                                                                {
                                                                    reader_4.MoveToContent();
                                                                    if (reader_4.NodeType == XmlNodeType.Element && reader_4.Name.ToString().ToUpper().Trim() == "SAW:VALUE")
                                                                    {
                                                                        var host_path = reader_4.ReadInnerXml().ToString().Replace("&#38", "&").Replace("&amp;", "&");
                                                                        if (host_path.ToUpper().Contains("_PORTAL"))
                                                                        {
                                                                            BIModel temp_model = (BIModel)model.Clone();
                                                                            temp_model.Paths = host_path;
                                                                            BIServiceContext.Instance.ExtractDashboardReportList(temp_model);
                                                                            if (temp_model.HasChildren == true)
                                                                            {
                                                                                foreach (var item in temp_model.Children)
                                                                                    bmc.Add(item);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            BIModel d_model = new BIModel();
                                                                            d_model.Paths = host_path;
                                                                            bmc.Add(d_model);
                                                                        }
                                                                    }
                                                                    reader_4.Read();
                                                                }
                                                            }
                                                        }
                                                        reader_3.Read();
                                                    }
                                                }
                                                reader_2.Read();
                                            }
                                        }
                                        // Steps to the next node inside this actionLink; the loop
                                        // ends at the end of that link's text.
                                        action_reader.Read();
                                    }
                                }
                                action_links_reader.Read();
                            }
                        }
                        catalog_reader.Read();
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure (service call, XML parse, entity limit, empty r_path) is logged, and
                // the collection built so far is returned instead of an exception.
                Logger4Net.WriteException(ex);
            }

            return bmc;
        }

        public string ExtractClientStateXML(WebBrowser webbrowser)
        {
            string pagexml = string.Empty;

            try
            {
                // The WPF WebBrowser exposes its page as a COM object. Casting it to
                // IHTMLDocument2 gives access to body.innerHTML. A null document or body throws
                // and is handled by the catch.
                mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)webbrowser.Document;

                string dataresult = doc.body.innerHTML.ToString();
       

                // Only escaped less-than signs are decoded here, enough for a plain IndexOf to
                // find the start tag.
                dataresult = dataresult.Replace("\\u003c", "<").ToString();
 
                string tags = "sawst:envState";
                string patternStartTag = "<" + tags;

                // The test is > 0, so a tag at position 0 of the body counts as absent. The search
                // is case-sensitive.
                if (dataresult.IndexOf(patternStartTag) > 0)
                {
                    // Example: for the body x<sawst:envState a=\"1\"><b/></sawst:envState>, the
                    // substring is ' a=\"1\"><b/>'. Unescaping the quotes and wrapping the text
                    // gives <sawst:envState a="1"><b/></sawst:envState>.
                    int startTagPos = dataresult.IndexOf(patternStartTag) + patternStartTag.Length;
                    // With no closing tag, IndexOf returns -1 and the length goes negative.
                    // Substring then throws, and the catch leaves the result empty.
                    int endTagPos = dataresult.IndexOf("</" + tags + ">", startTagPos);
                    pagexml = dataresult.Substring(startTagPos, endTagPos - startTagPos);    
                    pagexml = pagexml.Replace("\\\"", "\"");
                    pagexml = patternStartTag + pagexml + "</" + tags + ">" ;
                }
            }
            catch (Exception ex)
            {
                // The error is logged at Fatal, and the method still returns the empty pagexml.
                Logger4Net.Write(LogLevel.Fatal, "Exception while parsing Client State XML of dashboard");
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }

            return pagexml;
        }

        /// <summary>
        /// Prepares cookies for the model's connection type, then asks CreateSessionId_Error for a
        /// session. A non-empty id with no error is stored on model and the method returns true.
        /// Otherwise the result depends on the CheckOBIEESession setting: true gives false, and any
        /// other value, including one that does not parse, gives true.
        /// </summary>
        public bool TestConnection(BIModel model)
        {
            bool connection_status = false;
            try
            {
                string err = string.Empty;

                int common_timeout = 0;
                Int32.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out common_timeout);

                // Connection types are checked one after another; a type that matches none of them
                // sends no cookie setup before the session request.
                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    //this sets the SiteMinder Cookie in the Cookie_container
                    Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                }
                if (model.BI_Conn_Type == BIConnectionType.Browser)
                {
                    //this sets the Browser Based Cookie in the Cookie_container
                    Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                }
                // Both Selenium connection types go through the same check, and logout_time is
                // filled by reference.
                if (model.BI_Conn_Type == BIConnectionType.SeleniumSchemeLogin || model.BI_Conn_Type == BIConnectionType.Selenium)
                {
                    double logout_time = 0.0;
                    Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref logout_time, true);
                }
                                
                // CreateSessionId_Error fills err by reference. Success needs both a non-empty id
                // and an err that is still empty.
                string session_id = CreateSessionId_Error(model, ref err);

                if (!string.IsNullOrEmpty(session_id) && err == string.Empty)
                {
                    // The session id is stored on the model that was passed in, so later calls on
                    // the same model can reuse it.
                    model.SessionId = session_id;
                    connection_status = true;
                }
                else
                {
                    bool checkobieesession = false;
                    // TryParse leaves checkobieesession false when the value is not a boolean, so
                    // that case takes the else branch and reports success.
                    Boolean.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CheckOBIEESession"].ToString(), out checkobieesession);
                    if (checkobieesession)
                    {
                        connection_status = false; // Return false when Session ID is empty or err is not empty which means connection failed.
                    }
                    else
                    {
                        connection_status = true;  // Return true to keep the backward compatibility
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged through the application dispatcher. connection_status is
                // already false when the catch is reached, because it becomes true only as the
                // last step of a successful branch.
                Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate ()
                {
                    Logger4Net.WriteException(ex);
                    connection_status = false;
                });
            }

            return connection_status;
        }

        /// <summary>
        /// Reads the report XML at path from the web catalog and asks the report editing service
        /// for the report's logical SQL. The XML goes back through xml and the SQL is the return
        /// value. On an exception the error is logged and the return value is empty, while xml
        /// keeps whatever was assigned before the failure.
        /// </summary>
        public string GetCatalogAndLogicalQuery(BIModel model, string path, ref string xml)
        {
            string logical_query = string.Empty;
            xml = string.Empty;
            try
            {
                // Everything from the first ? on is dropped; "svc?wsdl" gives "svc".
                string urlpath = model.Url.Split(new Char[] { '?' }).FirstOrDefault();
                // ServicePointManager settings are process-wide and apply to every later HTTP
                // connection, not just this call. With Expect100Continue off, request bodies are
                // sent without first waiting for a 100 Continue reply.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                // This callback accepts a server certificate only when validation reported no
                // errors. It replaces any callback set earlier in the process.
                System.Net.ServicePointManager.ServerCertificateValidationCallback =   delegate (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, 
                                                                                    System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                                                                                    {   
                                                                                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                                                                                    };

                // New connections may negotiate TLS 1.0, 1.1 or 1.2.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls |
                                                                System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                int maxidletime = 100;
                // The setting is in seconds and is multiplied by 1000 for milliseconds; 30 gives
                // 30000. A value that does not parse makes TryParse write 0 over the starting 100.
                Int32.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxidletime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxidletime * 1000;

                // A new session id is created on each call and stored on model. That same id goes
                // with both service calls below.
                model.SessionId = BIServiceContext.Instance.CreateSessionId(model);
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    // AllowAutoRedirect lets both proxies follow HTTP redirects from the service
                    // URL.
                    var editingService = new Selvivik.Data.Service_10G.ReportEditingService(urlpath);
                    editingService.AllowAutoRedirect = true;
                    var webCatalogService = new Selvivik.Data.Service_10G.WebCatalogService(urlpath);
                    webCatalogService.AllowAutoRedirect = true;
                    // Each connection type first prepares its cookies and then takes the container
                    // from DuplicateCookieChecker, so both services share it. A type that matches
                    // no branch leaves the proxies' CookieContainer null.
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model);
                        var cookieContainerCustom = DuplicateCookieChecker(model);
                        editingService.CookieContainer = cookieContainerCustom;
                        webCatalogService.CookieContainer = cookieContainerCustom;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainerCustom = DuplicateCookieChecker(model);
                        editingService.CookieContainer = cookieContainerCustom;
                        webCatalogService.CookieContainer = cookieContainerCustom;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.SeleniumSchemeLogin || model.BI_Conn_Type == BIConnectionType.Selenium)
                    {
                        double logout_time = 0.0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref logout_time, true);
                        var cookieContainerCustom = DuplicateCookieChecker(model);
                        editingService.CookieContainer = cookieContainerCustom;
                        webCatalogService.CookieContainer = cookieContainerCustom;
                    }
                    Selvivik.Data.Service_10G.ReportRef reportRef = new Selvivik.Data.Service_10G.ReportRef();
                    reportRef.reportPath = path;
                    // A null result leaves reportXml unassigned, so xml and the SQL request carry
                    // whatever value it already had.
                    var cat_object=webCatalogService.readObject(path, true, model.SessionId);
                    if (cat_object != null)
                    {
                        reportRef.reportXml = cat_object.catalogObject;
                    }
                    xml = reportRef.reportXml;
                    // The editing service gets a container from a fresh DuplicateCookieChecker
                    // call just before generating SQL. This happens for every connection type and
                    // replaces the container set above.
                    var cookieContainer = DuplicateCookieChecker(model);
                    editingService.CookieContainer = cookieContainer;
                    // The logical SQL is generated from the report XML just read, under the same
                    // session.
                    logical_query = editingService.generateReportSQL(reportRef, null, model.SessionId);

                }
                else
                {
                    // Same steps as the Version5 branch, using the Service_12C proxy types.
                    var editingService = new Selvivik.Data.Service_12C.ReportEditingService(urlpath);
                    editingService.AllowAutoRedirect = true;
                    var webCatalogService = new Selvivik.Data.Service_12C.WebCatalogService(urlpath);
                    webCatalogService.AllowAutoRedirect = true;
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model);
                        var cookieContainerCustom = DuplicateCookieChecker(model);
                        editingService.CookieContainer = cookieContainerCustom;
                        webCatalogService.CookieContainer = cookieContainerCustom;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainerCustom = DuplicateCookieChecker(model);
                        editingService.CookieContainer = cookieContainerCustom;
                        webCatalogService.CookieContainer = cookieContainerCustom;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.SeleniumSchemeLogin || model.BI_Conn_Type == BIConnectionType.Selenium)
                    {
                        double logout_time = 0.0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref logout_time, true);
                        var cookieContainerCustom = DuplicateCookieChecker(model);
                        editingService.CookieContainer = cookieContainerCustom;
                        webCatalogService.CookieContainer = cookieContainerCustom;
                    }
                    Selvivik.Data.Service_12C.ReportRef reportRef = new Selvivik.Data.Service_12C.ReportRef();
                    reportRef.reportPath = path;
                    // The 12C catalog reads objects by an array of paths, with ObjectAsString and
                    // full error details. Only the first object returned is used; a null or empty
                    // array leaves reportXml unassigned.
                    var cat_object = webCatalogService.readObjects(new string[] { path }, true, Selvivik.Data.Service_12C.ErrorDetailsLevel.FullDetails,
                                                                   Selvivik.Data.Service_12C.ReadObjectsReturnOptions.ObjectAsString, model.SessionId);
                    if (cat_object != null)
                    {
                        if (cat_object.Length > 0)
                        {
                            reportRef.reportXml = cat_object[0].catalogObject;
                        }
                    }
                    xml = reportRef.reportXml;
                    var cookieContainer = DuplicateCookieChecker(model);
                    editingService.CookieContainer = cookieContainer;
                    logical_query = editingService.generateReportSQL(reportRef, null, model.SessionId);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return logical_query;
        }

        /// <summary>
        /// Runs logicalquery on the XmlViewService tagged with guid, waits, then reads the physical
        /// SQL from the database with DBManager.GetPhysicalQueryText. That lookup uses the same
        /// guid and also fills subject_area. timeout is in seconds. Unlike the other methods here,
        /// an exception is logged and then rethrown. When logicalquery is empty, no query runs and
        /// the result is empty, though a session id is still created.
        /// </summary>
        public string GetPhysicalQuery(BIModel model, string logicalquery, string guid, int timeout, ref string subject_area)
        {
            string physicalquery = String.Empty;
            int sleep_time = 0;
            // The setting is passed straight to TryParse; a non-numeric value gives 0, which means
            // no wait.
            Int32.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["PhysicalQuerySleepTime"], out sleep_time);

            string parameters = String.Empty;
            try
            {
                // Read inside its own try, so a failure to read this setting means no extra
                // parameters rather than a failed call.
                parameters = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["PhysicalQueryParameters"].ToString();
            }
            catch
            {
                parameters = String.Empty;
            }
            try
            {
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                                                                                    delegate (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                                                                                              System.Security.Cryptography.X509Certificates.X509Chain chain,
                                                                                              System.Net.Security.SslPolicyErrors sslPolicyErrors)
                                                                                    {
                                                                                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                                                                                    };

                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls |
                                                                System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                int maxidletime = 100;
                Int32.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxidletime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxidletime * 1000;

                // Everything from the first ? on is dropped, as in GetCatalogAndLogicalQuery.
                string urlpath = model.Url.Split(new Char[] { '?' }).FirstOrDefault();
                model.SessionId = BIServiceContext.Instance.CreateSessionId(model);
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    var xmlViewService = new Selvivik.Data.Service_10G.XmlViewService(urlpath);
                    xmlViewService.AllowAutoRedirect = true;
                    // timeout is given in seconds; 120 becomes a proxy Timeout of 120000 ms.
                    xmlViewService.Timeout = timeout * 1000;
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model);
                        var cookieContainer = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainer = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.SeleniumSchemeLogin || model.BI_Conn_Type == BIConnectionType.Selenium)
                    {
                        double logout_time = 0.0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref logout_time, true);
                        var cookieContainer = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer;
                    }
                    if (!string.IsNullOrEmpty(logicalquery))
                    {
                        // The query is rewritten to set QUERY_SRC_CD to guid plus any configured
                        // parameters, so its execution can be found later by guid.
                        logicalquery = CheckForParametersAndUpdateLogicalQuery(logicalquery, parameters, guid);
                        int maxrow_count = 0;
                        // maxRowsPerPage comes from SAMaxRowsCount; a value that does not parse
                        // gives 0.
                        Int32.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SAMaxRowsCount"].ToString(), out maxrow_count);
                        Selvivik.Data.Service_10G.XMLQueryExecutionOptions queryOptions = new Selvivik.Data.Service_10G.XMLQueryExecutionOptions();
                        queryOptions.maxRowsPerPage = maxrow_count;
                        // Only the execution matters for the result, since the physical text is
                        // read from the database afterwards and not from this response.
                        var s=xmlViewService.executeSQLQuery(logicalquery, Selvivik.Data.Service_10G.XMLQueryOutputFormat.SAWRowsetData,
                                                         queryOptions, model.SessionId);
                        // Sleeps sleep_time seconds between execution and lookup; a setting of 5
                        // waits 5000 ms.
                        System.Threading.Thread.Sleep(sleep_time * 1000);
                        // The guid set in QUERY_SRC_CD is the key passed here, which links this
                        // lookup to the execution above.
                        physicalquery = Selvivik.Data.DBManager.GetPhysicalQueryText(model, guid, ref subject_area);
                    }
                }
                else
                {
                    // Same steps as the Version5 branch, using the Service_12C proxy types.
                    var xmlViewService = new Selvivik.Data.Service_12C.XmlViewService(urlpath);
                    xmlViewService.AllowAutoRedirect = true;
                    xmlViewService.Timeout = timeout * 1000;
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model);
                        var cookieContainer = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainer = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.SeleniumSchemeLogin || model.BI_Conn_Type == BIConnectionType.Selenium)
                    {
                        double logout_time = 0.0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref logout_time, true);
                        var cookieContainer = DuplicateCookieChecker(model);
                        xmlViewService.CookieContainer = cookieContainer;
                    }
                    if (!string.IsNullOrEmpty(logicalquery))
                    {
                        // The same guid tagging as the Version5 branch, so the database lookup
                        // below finds this execution.
                        logicalquery = CheckForParametersAndUpdateLogicalQuery(logicalquery, parameters, guid);
                        int maxrow_count = 0;
                        Int32.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SAMaxRowsCount"].ToString(), out maxrow_count);
                        Selvivik.Data.Service_12C.XMLQueryExecutionOptions queryOptions = new Selvivik.Data.Service_12C.XMLQueryExecutionOptions();
                        queryOptions.maxRowsPerPage = maxrow_count;
                        xmlViewService.executeSQLQuery(logicalquery, Selvivik.Data.Service_12C.XMLQueryOutputFormat.SAWRowsetData,
                                                         queryOptions, model.SessionId);
                        System.Threading.Thread.Sleep(sleep_time * 1000);
                        // The physical text and subject_area come from the database by guid, after
                        // the same pause as the other branch.
                        physicalquery = Selvivik.Data.DBManager.GetPhysicalQueryText(model, guid, ref subject_area);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // Rethrown after logging, so callers see the failure instead of an empty string.
                throw ex;
            }

            return physicalquery;
        }

        /// <summary>
        /// Puts a SET VARIABLE clause in front of a logical query, setting QUERY_SRC_CD to guid
        /// followed by any extra parameters. Single quotes in guid are doubled and a null guid
        /// becomes empty. Example: guid "g1", parameters "A=1" and query "SELECT x FROM y" give
        /// "SET VARIABLE QUERY_SRC_CD = 'g1',A=1;", a line break, then the query.
        /// </summary>
        public string CheckForParametersAndUpdateLogicalQuery(string logicalquery, string parameters, string guid)
        {
            string additional_parameters = "SET VARIABLE QUERY_SRC_CD = '" + (guid ?? string.Empty).Replace("'", "''") + "'";
            // parameters must not be null because Trim is called on it; blank text adds nothing.
            if (!string.IsNullOrEmpty(parameters.Trim()))
            {
                additional_parameters = additional_parameters + "," + parameters.Trim();
            }
            // A query that already opens with SET VARIABLE gets its variables merged into one
            // clause. Substring(13) drops the 13 characters of "SET VARIABLE " including the
            // trailing space. Example: "SET VARIABLE B=2; SELECT x" with guid "g1" and no
            // parameters becomes "SET VARIABLE QUERY_SRC_CD = 'g1',B=2; SELECT x".
            if (logicalquery.Trim().ToUpper().StartsWith("SET VARIABLE"))
            {
                logicalquery = additional_parameters + "," + logicalquery.Substring(13);
            }
            else
            {
                // Otherwise the clause is its own statement, ending in a semicolon and a line
                // break before the original query.
                logicalquery = additional_parameters + ";" + Environment.NewLine + logicalquery;
            }
            return logicalquery;
        }


    }

}
