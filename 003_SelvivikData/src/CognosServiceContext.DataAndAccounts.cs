/*
 * Turns Cognos report-service replies into CSV text and reads roles, groups and accounts from the
 * Cognos content manager. ParseCognosDATA reads a result XML twice: once to gather column names
 * from ITEM elements, then again to fill rows from ROW/VALUE elements, and finally writes the
 * table as quoted CSV. getMetadata runs a metadata specification and, through getMetadataOutput,
 * outputIsReady and hasSecondaryRequest, either takes the answer from the first reply or fetches
 * it with a follow-up getOutput call. LoadAccountsData and getRoles each set process-wide
 * ServicePointManager options, build a content-manager client that carries the session passport
 * (or a header cached in biBusHeaderValue for the model Id), then query by search path. Every
 * remote call logs SOAP and other exceptions and returns whatever was gathered, rather than
 * throwing.
 */
using cognosdotnet_10_2;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;

namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// Returns the parsed result as CSV with one quoted header line and one quoted line per
        /// row; an empty string comes back when no columns were found, and row_count caps how many
        /// ROW elements become rows (zero or less gives a header-only CSV).
        /// </summary>
        public string ParseCognosDATA(string data, int row_count)
        {
            // Columns are added during the ITEM pass and values are assigned by position during
            // the ROW pass, so the column order here fixes where every value lands.
            System.Data.DataTable dTable = new System.Data.DataTable();
            System.Data.DataColumn column = null;

            // The same settings object is reused for every nested reader below, so the resolver,
            // DTD and entity-size options apply to each parse.
            XmlReaderSettings MyXmlReaderSettings = new XmlReaderSettings();
            MyXmlReaderSettings.XmlResolver = null;
            MyXmlReaderSettings.ProhibitDtd = false;
            MyXmlReaderSettings.DtdProcessing = DtdProcessing.Parse;
            MyXmlReaderSettings.MaxCharactersFromEntities = 1024;

            // Every ampersand becomes a character reference before parsing, so a bare & does not
            // break the reader; an existing "&amp;" turns into "&#38;amp;", which the parser reads
            // back as the text "&amp;" that the later Replace calls collapse to "&".
            data = data.Replace("&", "&#38;");
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "xml While Parsing Cognos Data: " + Environment.NewLine);
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, data);
            XmlReader myReader = XmlReader.Create(new StringReader(data), MyXmlReaderSettings);

            // The outer loop walks the whole document; only DATASET elements are processed, and
            // each one is read out as a string and parsed again on its own.
            while (!myReader.EOF)
            {
                myReader.MoveToContent();
                if (myReader.NodeType == XmlNodeType.Element)
                {
                    if (myReader.Name.ToUpper().Trim() == "DATASET")
                    {
                        // ReadOuterXml moves the reader past the whole DATASET, so the Read at the
                        // bottom of the loop continues after it.
                        string dataset = myReader.ReadOuterXml();
                        XmlReader xDataSetreader = XmlReader.Create(new StringReader(ReAlignxml(dataset)), MyXmlReaderSettings);
                        // First pass over the dataset: only ITEM elements are read, to collect
                        // column names.
                        while (!xDataSetreader.EOF)
                        {
                            xDataSetreader.MoveToContent();
                            if (xDataSetreader.NodeType == XmlNodeType.Element)
                            {
                                if (xDataSetreader.Name.ToUpper().Trim() == "ITEM")
                                {
                                    string item = xDataSetreader.ReadOuterXml();
                                    XmlReader xItemreader = XmlReader.Create(new StringReader(ReAlignxml(item)), MyXmlReaderSettings);
                                    // Every node inside the ITEM subtree that has attributes adds
                                    // one column named by its "name" attribute, so nested
                                    // attributed elements would add columns too.
                                    while (!xItemreader.EOF)
                                    {
                                        xItemreader.MoveToContent();
                                        if (xItemreader.HasAttributes)
                                        {
                                            // Convert.ToString turns a missing "name" attribute
                                            // into an empty string rather than null, so such a
                                            // node still adds a column.
                                            string columnName = Convert.ToString(xItemreader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                            // Duplicate names get the current column count as a
                                            // suffix: with columns "A" and "B" present, a second
                                            // "A" becomes "A_2".
                                            if (dTable.Columns.Contains(columnName))
                                            {
                                                column = new System.Data.DataColumn(columnName + "_" + dTable.Columns.Count);
                                            }
                                            else
                                            {
                                                column = new System.Data.DataColumn(columnName);
                                            }

                                            dTable.Columns.Add(column);
                                            // The table name is set again for each column; it does
                                            // not affect the CSV output.
                                            dTable.TableName = "Results";
                                        }
                                        xItemreader.Read();
                                    }
                                }
                            }
                            xDataSetreader.Read();
                        }

                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "xml While Parsing Cognos Data from Reader: " + Environment.NewLine);
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, dataset);
                        // Second pass: the dataset string is parsed again from the start, this
                        // time looking for ROW elements.
                        var reader = XmlReader.Create(new StringReader(ReAlignxml(dataset)), MyXmlReaderSettings);
                        DataRow row = null;
                        int cnt = 0;
                        while (!reader.EOF)
                        {
                            // The cap is checked before each node, so once cnt reaches row_count
                            // no further rows are read, even if more follow.
                            if (cnt >= row_count)
                            {
                                break;
                            }

                            reader.MoveToContent();
                            // k resets for each node, so every ROW starts filling from column 0.
                            var k = 0;
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (reader.Name.ToUpper().Trim() == "ROW")
                                {
                                    row = dTable.NewRow();
                                    string row_xml_str = reader.ReadOuterXml();

                                    // Each ROW is read out as its own fragment, and its VALUE
                                    // children are visited in document order.
                                    XmlReader item_reader = XmlReader.Create(new StringReader(row_xml_str), MyXmlReaderSettings);
                                    while (!item_reader.EOF)
                                    {
                                        item_reader.MoveToContent();
                                        if (item_reader.NodeType == XmlNodeType.Element)
                                        {
                                            if (item_reader.Name.ToUpper().Trim() == "VALUE")
                                            {
                                                // The k-th VALUE goes into the k-th column from the
                                                // ITEM pass. ReadInnerXml returns escaped markup, so
                                                // "&amp;" is unescaped back to "&" here.
                                                row[k] = item_reader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                                k = k + 1;
                                            }
                                        }
                                        item_reader.Read();
                                    }

                                    dTable.Rows.Add(row);
                                    cnt = cnt + 1;
                                }
                            }
                            reader.Read();
                        }
                    }
                }
                myReader.Read();
            }

            StringBuilder sb = new StringBuilder("");
            // Header cells are wrapped in quotes with inner quotes doubled: Sales "Net" becomes
            // "Sales ""Net""".
            var headers = dTable.Columns.Cast<DataColumn>().Select(col => "\"" + col.ColumnName.ToString().Replace("\"", "\"\"") + "\"");
            var replace_bool = true;
            // TryParse sets replace_bool to false when the setting is not a valid boolean, so the
            // true initial value is lost and commas are kept unless the setting parses as true.
            var isParsed = bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out replace_bool);
            if (replace_bool)
            {
                // Only header commas become underscores: "Region, Area" becomes "Region_ Area";
                // data fields keep their commas inside the quotes.
                headers = headers.Select(r => r.Replace(',', '_'));
            }

            // The query is lazy and is evaluated again here and at the Join; with no columns
            // nothing is appended and the result is an empty string.
            if (headers.Count() > 0)
            {
                sb.AppendLine(string.Join(",", headers));
                foreach (System.Data.DataRow row in dTable.Rows)
                {
                    // Each field is quoted the same way as the headers; DBNull values from
                    // unfilled columns print as empty strings.
                    IEnumerable<string> fields = row.ItemArray.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                    sb.AppendLine(string.Join(",", fields));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Scans reply details in order and returns the first text found: the first page of a
        /// report-output detail that has pages, or the value of a report-metadata detail that is
        /// not null. It returns null when neither is present, and getMetadata uses that null to
        /// decide whether to fetch output.
        /// </summary>
        private string getMetadataOutput(asynchReply res)
        {
            asynchDetail[] detailArray = res.details;
            for (int i = 0; i < detailArray.Length; i++)
            {
                if (detailArray[i] is asynchDetailReportOutput)
                {
                    String[] output = ((asynchDetailReportOutput)detailArray[i]).outputPages;
                    // An output detail with no pages is skipped, and the scan moves on to later
                    // details.
                    if (output.Length > 0)
                    {
                        return output[0];
                    }
                }
                else if (detailArray[i] is asynchDetailReportMetadata)
                {
                    xmlEncodedXML metadata = ((asynchDetailReportMetadata)detailArray[i]).metadata;
                    if (metadata != null)
                    {
                        return metadata.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sends metarequest as a metadata specification and returns the answer text, or null when
        /// the run yields nothing, is not ready, or fails with an exception that is logged.
        /// </summary>
        public string getMetadata(string metarequest)
        {
            string strvalue = null;
            // These ServicePointManager settings are static, so they change connection behaviour
            // for the whole process, not just this call.
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            int maxServicePointIdletimeout = 100;
            // The setting is in seconds: "30" gives 30000 ms. A value that does not parse leaves
            // 0, because TryParse writes 0 on failure and overrides the 100 default.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdletimeout);
            System.Net.ServicePointManager.MaxServicePointIdleTime = maxServicePointIdletimeout * 1000;
            CookieContainer cookieContainer = new CookieContainer();
            cognosdotnet_10_2.reportService1 reportService = new cognosdotnet_10_2.reportService1();
            cognosdotnet_10_2.asynchReply reply = null;
            int CommonTimeOut = 0;
            // CommonTimeOut is in seconds and is converted to milliseconds for the client timeout;
            // when it does not parse, the timeout becomes 0.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out CommonTimeOut);
            ((System.Web.Services.Protocols.WebClientProtocol)reportService).Timeout = CommonTimeOut * 1000;
            parameterValue[] parmValues = new parameterValue[0];
            // promptOptions is set to 0 and asynchReplyTarget to false; both are sent as run
            // options with the specification.
            cognosdotnet_10_2.runOptionBoolean trb = new runOptionBoolean();
            cognosdotnet_10_2.runOptionInt ipb = new runOptionInt();
            ipb.name = runOptionEnum.promptOptions;
            ipb.value = 0;
            trb.name = runOptionEnum.asynchReplyTarget;
            trb.value = false;
            option[] parmOptionValues = { trb, ipb };
            reportServiceMetadataSpecification metaspec = new reportServiceMetadataSpecification();
            specification quspec = new specification();
            // The request text is wrapped in an xmlEncodedXML, and its string form becomes the
            // specification value that is assigned to the metadata spec.
            xmlEncodedXML xds = new xmlEncodedXML();
            xds.Value = metarequest;
            quspec.Value = xds.ToString();
            ((asynchSpecification)metaspec).value = quspec;
            try
            {
                // Only replies with status complete or working are examined; any other status
                // leaves strvalue null.
                reply = reportService.runSpecification(metaspec, parmValues, parmOptionValues);
                asynchReplyStatusEnum replystatus = reply.status;
                if (replystatus.Equals(asynchReplyStatusEnum.complete) || replystatus.Equals(asynchReplyStatusEnum.working))
                {
                    strvalue = getMetadataOutput(reply);
                    if (strvalue == null)
                    {
                        // When the first reply carries no answer, the result is fetched only if
                        // the report status is complete and the server offers getOutput; otherwise
                        // null is returned without waiting.
                        if (outputIsReady(reply))
                        {
                            // getOutput is addressed by the reply's primaryRequest and reuses the
                            // empty parameter array; its reply is searched again with
                            // getMetadataOutput.
                            reply = reportService.getOutput(reply.primaryRequest, parmValues, new option[] { });
                            strvalue = getMetadataOutput(reply);
                        }
                    }
                }
            }
            catch (SoapException ex)
            {
                // SOAP faults are logged twice, through the static converter and through the
                // helper instance; each log write has its own empty catch, so a logging failure
                // cannot escape and the method still returns.
                SoapExceptionHelper s = new SoapExceptionHelper(ex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(ex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, s.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return strvalue;
        }

        /// <summary>
        /// Returns the first page of the first report-output detail in the reply, as text.
        /// </summary>
        public string getOutputPage(asynchReply response)
        {
            asynchDetailReportOutput output = null;
            for (int i = 0; i < response.details.Length; ++i)
            {
                if (response.details[i] is asynchDetailReportOutput)
                {
                    output = (asynchDetailReportOutput)response.details[i];
                    break;
                }
            }
            return output.outputPages[0].ToString();
        }

        /// <summary>
        /// True when any report-status detail in the reply says complete and the reply also lists a
        /// "getOutput" secondary request; both must hold.
        /// </summary>
        public bool outputIsReady(asynchReply response)
        {
            for (int i = 0; i < response.details.Length; ++i)
            {
                if (response.details[i] is asynchDetailReportStatus)
                {
                    if (((asynchDetailReportStatus)response.details[i]).status == asynchDetailReportStatusEnum.complete)
                    {
                        if (hasSecondaryRequest(response, "getOutput"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when any secondary request in the reply has exactly the given name,
        /// compared with string.CompareTo.
        /// </summary>
        public static bool hasSecondaryRequest(asynchReply response, String secondaryRequest)
        {
            foreach (cognosdotnet_10_2.asynchSecondaryRequest secondary in response.secondaryRequests)
            {
                if (secondary.name.CompareTo(secondaryRequest) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public OBIEEAccountsCollection LoadAccountsData(BIModel model, int timeout, OBIEEAccountType acc_search_type, string searchstring)
        {
            var accountCollection = new OBIEEAccountsCollection();
            try
            {
                // These are the same process-wide settings as in getMetadata, including the
                // seconds-to-milliseconds idle time and 0 when the setting does not parse.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                int maxServicePointIdletimeout = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdletimeout);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxServicePointIdletimeout * 1000;
                CookieContainer cookieContainer = new CookieContainer();

                // Browser-based connection types skip this step; the two headless types call
                // CheckSeleniumConnection with the model first, and any other type goes straight
                // to the query.
                if (model.BI_Conn_Type != BIConnectionType.CognosBrowser && model.BI_Conn_Type != BIConnectionType.CognosBrowserEdge)
                {
                    if (model.BI_Conn_Type == BIConnectionType.CognosHeadless || model.BI_Conn_Type == BIConnectionType.CognosHeadlessChromium)
                    {
                        double timeElapssed = 0;
                        Cookie_Container.CheckSeleniumConnection(model, true, ref timeElapssed);
                    }
                }

                contentManagerService1 cs_repserv = new contentManagerService1();
                cs_repserv.Url = model.Url;
                var searchPathSingleObject1 = new cognosdotnet_10_2.searchPathSingleObject();
                searchPathSingleObject1.Value = "~";
                // The default header sends the model's SessionId as the cam_passport cookie; it is
                // used only when no header is cached for this model's Id.
                var biBusHeader1 = new cognosdotnet_10_2.biBusHeader();
                var hdrSession1 = new cognosdotnet_10_2.hdrSession();
                var cookieVar1 = new cognosdotnet_10_2.cookieVar[1];
                cookieVar1[0] = new cognosdotnet_10_2.cookieVar();
                cookieVar1[0].name = "cam_passport";
                cookieVar1[0].value = model.SessionId;
                hdrSession1.cookieVars = cookieVar1;
                biBusHeader1.hdrSession = hdrSession1;
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                    cs_repserv.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                    cs_repserv.biBusHeaderValue = biBusHeader1;
                }
                // Unlike getRoles, this client timeout comes from the timeout argument in seconds:
                // 60 gives 60000 ms.
                cs_repserv.Timeout = timeout * 1000;

                if (model.Additional_cookie != null)
                {
                    // The cookies for Additional_url are copied into setCookieVars. When the
                    // header came from the biBusHeaderValue cache, this assignment changes that
                    // cached header object as well.
                    cognosdotnet_10_2.setCookieVar[] cookieVars = new cognosdotnet_10_2.setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    int indx = 0;
                    foreach (Cookie c in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        cookieVars[indx] = new cognosdotnet_10_2.setCookieVar();
                        cookieVars[indx].domain = c.Domain;
                        cookieVars[indx].name = c.Name;
                        cookieVars[indx].path = c.Path;
                        cookieVars[indx].value = c.Value;
                        indx++;
                    }
                    cs_repserv.biBusHeaderValue.hdrSession.setCookieVars = cookieVars;
                }

                // Properties requested for every object returned by the query.
                propEnum[] properties = new propEnum[] { propEnum.searchPath, propEnum.defaultName, propEnum.objectClass, propEnum.type, propEnum.@base,
                                                     propEnum.policies, propEnum.defaultName, propEnum.searchPath, propEnum.name, propEnum.memberOf,
                                                     propEnum.type, propEnum.links, propEnum.personalInfo, propEnum.disabled, propEnum.permissions,
                                                     propEnum.name, propEnum.policies, propEnum.defaultName, propEnum.searchPath,
                                                     propEnum.name,
                                                     propEnum.memberOf,
                                                     propEnum.defaultTips,
                                                     propEnum.description,
                                                     propEnum.hidden,
                                                     propEnum.locale,
                                                     propEnum.owner,
                                                     propEnum.ancestors,
                                                     propEnum.parent,
                                                     propEnum.account,
                                                     propEnum.members,
                                                     propEnum.options,
                                                     propEnum.userName,
                                                     propEnum.businessPhone,
                                                     propEnum.faxPhone,
                                                     propEnum.homePhone,
                                                     propEnum.mobilePhone,
                                                     propEnum.givenName,
                                                     propEnum.surname,
                                                     propEnum.email,
                                                     propEnum.contentLocale,
                                                     propEnum.defaultName,
                                                     propEnum.searchPath,
                                                     propEnum.name,
                                                     propEnum.memberOf,
                                                     propEnum.defaultTips,
                                                     propEnum.description,
                                                     propEnum.hidden,
                                                     propEnum.locale,
                                                     propEnum.owner,
                                                     propEnum.searchPath,
                                                     propEnum.parent,
                                                     propEnum.account,
                                                     propEnum.members};
                // Results are sorted by searchPath with sort order 0.
                sort[] sa = new sort[1];
                sa[0] = new sort();
                sa[0].order = 0;
                sa[0].propName = cognosdotnet_10_2.propEnum.searchPath;
                var searchPathMultipleObject1 = new cognosdotnet_10_2.searchPathMultipleObject();
                searchPathMultipleObject1.Value = "//*";

                if (cs_repserv != null)
                {
                    cognosdotnet_10_2.baseClass[] base_cls = cs_repserv.query(searchPathMultipleObject1, properties, sa, new cognosdotnet_10_2.queryOptions());
                    if ((base_cls != null) && (base_cls.Length > 0))
                    {
                        for (int j = 0; j < base_cls.Length; j++)
                        {
                            if (base_cls[j].objectClass != null)
                            {
                                var item_type = string.Empty;
                                // The class is matched by its upper-cased value, so "group",
                                // "Group" and "GROUP" all match; objects of other classes are left
                                // out.
                                if (base_cls[j].objectClass.value.ToString().ToUpper() == "GROUP")
                                {
                                    item_type = Selvivik.Entities.OBIEEAccountType.CatalogGroups.ToString();
                                    cognosdotnet_10_2.group group = (group)base_cls[j];
                                    // defaultName fills both the first two constructor arguments,
                                    // searchPath the fourth, and the last is empty; the role and
                                    // account branches below build entries the same way.
                                    accountCollection.Add(new OBIEEAccounts(group.defaultName.value.ToString(), group.defaultName.value.ToString(), item_type, group.searchPath.value.ToString(), string.Empty));
                                }
                                else if (base_cls[j].objectClass.value.ToString().ToUpper() == "ROLE")
                                {
                                    item_type = Selvivik.Entities.OBIEEAccountType.Roles.ToString();
                                    cognosdotnet_10_2.role group = (role)base_cls[j];
                                    accountCollection.Add(new OBIEEAccounts(group.defaultName.value.ToString(), group.defaultName.value.ToString(), item_type, group.searchPath.value.ToString(), string.Empty));
                                }
                                else if (base_cls[j].objectClass.value.ToString().ToUpper() == "ACCOUNT")
                                {
                                    item_type = Selvivik.Entities.OBIEEAccountType.Account.ToString();
                                    cognosdotnet_10_2.account group = (account)base_cls[j];
                                    accountCollection.Add(new OBIEEAccounts(group.defaultName.value.ToString(), group.defaultName.value.ToString(), item_type, group.searchPath.value.ToString(), string.Empty));
                                }
                            }
                        }
                    }
                }
            }
            catch (SoapException ex)
            {
                SoapExceptionHelper s = new SoapExceptionHelper(ex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(ex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, s.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // A null, empty or "*" search (after trimming) returns all entries; otherwise the
            // match is case-insensitive substring on Account_Name, so " fin " matches "Finance".
            if (!string.IsNullOrEmpty(searchstring) && searchstring.Trim() != "*")
            {
                return new OBIEEAccountsCollection(accountCollection.Where(r => r.Account_Name.ToLower().Contains(searchstring.Trim().ToLower())).OrderBy(r => r.Account_Name).AsEnumerable());
            }
            else
            {
                return new OBIEEAccountsCollection(accountCollection.OrderBy(r => r.Account_Name).AsEnumerable());
            }
        }

        /// <summary>
        /// Returns the role objects under the given namespace, with only defaultName and searchPath
        /// filled, or an empty array when the query throws, after logging it.
        /// </summary>
        public baseClass[] getRoles(BIModel model, string nameSpaceID)
        {
            baseClass[] roles = new baseClass[] { };
            try
            {
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                int maxServicePointIdletimeout = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdletimeout);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maxServicePointIdletimeout * 1000;
                CookieContainer cookieContainer = new CookieContainer();

                if (model.BI_Conn_Type != BIConnectionType.CognosBrowser && model.BI_Conn_Type != BIConnectionType.CognosBrowserEdge)
                {
                    if (model.BI_Conn_Type == BIConnectionType.CognosHeadless || model.BI_Conn_Type == BIConnectionType.CognosHeadlessChromium)
                    {
                        double timeElapssed = 0;
                        Cookie_Container.CheckSeleniumConnection(model, true, ref timeElapssed);
                    }
                }

                contentManagerService1 cs_repserv = new contentManagerService1();
                cs_repserv.Url = model.Url;
                var commonTimeout = 0;
                // This client's timeout comes from the CommonTimeOut setting in seconds, not from
                // a parameter; when the setting does not parse, it is 0.
                var istimeoutparsed = int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeout);
                cs_repserv.Timeout = commonTimeout * 1000;

                searchPathSingleObject sps = new cognosdotnet_10_2.searchPathSingleObject();
                sps.Value = "~";

                var biBusHeader1 = new cognosdotnet_10_2.biBusHeader();
                var hdrSession1 = new cognosdotnet_10_2.hdrSession();
                var cookieVar1 = new cognosdotnet_10_2.cookieVar[1];
                cookieVar1[0] = new cognosdotnet_10_2.cookieVar();
                cookieVar1[0].name = "cam_passport";
                cookieVar1[0].value = model.SessionId;
                hdrSession1.cookieVars = cookieVar1;
                biBusHeader1.hdrSession = hdrSession1;
                // Uses the same rule as LoadAccountsData: a header cached under the model Id wins
                // over the fresh cam_passport header, and additional cookies are written onto
                // whichever header is used.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                    cs_repserv.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                    cs_repserv.biBusHeaderValue = biBusHeader1;
                }

                if (model.Additional_cookie != null)
                {
                    cognosdotnet_10_2.setCookieVar[] cookieVars = new cognosdotnet_10_2.setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    int indx = 0;
                    foreach (Cookie c in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        cookieVars[indx] = new cognosdotnet_10_2.setCookieVar();
                        cookieVars[indx].domain = c.Domain;
                        cookieVars[indx].name = c.Name;
                        cookieVars[indx].path = c.Path;
                        cookieVars[indx].value = c.Value;
                        indx++;
                    }
                    cs_repserv.biBusHeaderValue.hdrSession.setCookieVars = cookieVars;
                }

                // For nameSpaceID LDAP the path is CAMID("LDAP")//role. The ID is inserted as
                // given, with no escaping of quotes.
                var search_path = "CAMID(\"" + nameSpaceID + "\")//role";

                propEnum[] properties = new propEnum[] { propEnum.defaultName, propEnum.searchPath };

                // An empty sort array means no ordering is requested, so roles come back in the
                // server's order.
                sort[] sa = new sort[0];
                var searchPathMultipleObject1 = new cognosdotnet_10_2.searchPathMultipleObject();
                searchPathMultipleObject1.Value = search_path;

                roles = cs_repserv.query(searchPathMultipleObject1, properties, sa, new cognosdotnet_10_2.queryOptions());
            }
            catch (SoapException ex)
            {
                SoapExceptionHelper s = new SoapExceptionHelper(ex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(ex));
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, s.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return roles;
        }
    }
}
