/*
 * Looks up SAP BusinessObjects repository objects and turns them into BIModel tree nodes. Each
 * public method first sets process-wide ServicePointManager options and calls CreateSAPSession on
 * the model. It then takes one of two routes. When model.sap_bi_sdk_type is SBOP_WebServices it
 * uses the DSWS SDK session in model.wSession. Otherwise it sends GET requests to the biprws REST
 * endpoint, using model.SessionId as the logon token header and model.Additional_cookie as the
 * cookie store. GetChildren and GetDashboardChildren hand each item to the two ProcessItem
 * overloads or build nodes inline, resolving the item's type through BiLookup. Failures are logged
 * and swallowed, so callers get an empty string or a partly filled model rather than an exception.
 */
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.BICatalog;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.BIPlatform.Desktop;
using InfoObjects = BusinessObjects.DSWS.BIPlatform.InfoObjects;
using BusinessObjects.DSWS.Session;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace Selvivik.Data
{
    #region "SAP Connection Context"
    public partial class SAPBOServiceContext
    {
        #region Properties

        /// <summary>
        /// Returns the CUID of the first matching repository object, or an empty string if nothing
        /// is found or any step throws. On the DSWS route, paths is an object name matched against
        /// si_name. On the REST route it is appended to the infostore URL as a path segment.
        /// </summary>
        public string GetCUID(BIModel model, string paths)
        {
            string CUID = string.Empty;
            InfoObjects objects = null;
            // No XmlResolver is set, so external resources are not fetched while DTDs are parsed,
            // and entity expansion is capped at 1024 characters.
            XmlReaderSettings settings = new XmlReaderSettings()
            {
                XmlResolver = null,
                ProhibitDtd = false,
                DtdProcessing = DtdProcessing.Parse,
                MaxCharactersFromEntities = 1024
            };


            try
            {
                // ServicePointManager settings are static, so these values apply to every later
                // HTTP connection in the process, not only to this call. The same block is
                // repeated in each public method.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                int maxServicePointIdleTime = 100;

                // The setting is in seconds and is converted to milliseconds, so "30" gives 30000.
                // If the value does not parse, TryParse sets the variable to 0 rather than leaving
                // 100, and idle time becomes 0 ms.
                _ = int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = (maxServicePointIdleTime * 1000);
                // Chooses the DSWS SDK route only when an SDK type is present and says
                // SBOP_WebServices. A null sap_bi_sdk_type falls through to the REST route.
                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == Selvivik.Entities.SAPSdkType.SBOP_WebServices)
                {
                    #region Process the children
                    // A lookup happens only if model.wSession is set after this call; otherwise
                    // CUID stays empty.
                    CreateSAPSession(model);
                    if (model.wSession != null)
                    {
                        // Only the first BIPlatform service URL is used. An empty array throws
                        // here, and the outer catch turns that into an empty CUID.
                        string[] uris2 = model.wSession.GetAssociatedServicesURL("BIPlatform");
                        BusinessObjects.DSWS.BIPlatform.BIPlatform cp2 = BusinessObjects.DSWS.BIPlatform.BIPlatform.GetInstance(model.wSession, uris2[0]);
                        // Single quotes in the name are doubled for the query text, so O'Neil
                        // becomes si_name='O''Neil'. A null paths yields si_name=''.
                        string journeyquery = "query://{select * from CI_INFOObjects where si_name='" + paths?.Replace("'", "''") + "'}";
                        GetOptions getOptions = new GetOptions();
                        // PageSizeSpecified must be true for the generated SOAP proxy to send
                        // PageSize; without it the 500 would be ignored.
                        getOptions.PageSize = 500;
                        getOptions.PageSizeSpecified = true;
                        ResponseHolder cp = cp2.Get(journeyquery.ToString(), getOptions);
                        objects = cp.InfoObjects;
                        string parentCUID = string.Empty;
                        string parentcuid = string.Empty;
                        // Two response shapes are handled. Raw XML elements in objects.Any are
                        // parsed as text and take precedence; the typed InfoObject array is used
                        // only when Any is empty.
                        if (objects != null && objects.Any != null && objects.Any.Count() > 0)
                        {
                            // Only the first returned element is read. Its inner XML is wrapped in
                            // a single <InfoData> root so the fragment, which may hold several
                            // sibling elements, reads as one document.
                            parentCUID = ReAlignxml("<InfoData>" + objects.Any[0].InnerXml + "</InfoData>");
                            // Ampersands are written as the numeric reference "&#38;" so the
                            // XmlReader below accepts them; they are turned back into "&" after
                            // the value is read.
                            parentCUID = parentCUID.Replace("&", "&#38;");
                            // The full XML is logged at Debug level before parsing, so a failed
                            // parse can be matched against the logged text.
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "XML while Parsing SAP CUID : " + Environment.NewLine);
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, parentCUID);

                            XmlReader reader = XmlReader.Create(new System.IO.StringReader(parentCUID), settings);
                            // MoveToContent skips whitespace, comments and declarations.
                            // ReadInnerXml on a match also moves the reader past the element. If
                            // no io:cuid element exists, the loop runs to EOF and CUID stays
                            // empty.
                            while (!reader.EOF)
                            {
                                reader.MoveToContent();
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    // The name is matched in upper case, so "io:cuid" and
                                    // "IO:CUID" both match. Only the first match is used.
                                    if (reader.Name.ToUpper() == "IO:CUID")
                                    {
                                        // The element's inner XML is taken as written, so "&#38"
                                        // and "&amp;" are turned back into a literal "&" before
                                        // the CUID is returned.
                                        CUID = reader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                        break;
                                    }
                                }
                                // Advances one node per pass; once the last node is passed, EOF
                                // becomes true and the loop ends.
                                reader.Read();
                            }

                            // A second reader starts from the beginning of the same string,
                            // because the first loop has already moved past the point where the
                            // CUID was found.
                            reader = XmlReader.Create(new System.IO.StringReader(parentCUID), settings);
                            while (!reader.EOF)
                            {
                                reader.MoveToContent();
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    if (reader.Name.ToUpper() == "IO:PARENTCUID")
                                    {
                                        parentcuid = reader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                        break;
                                    }
                                }
                                reader.Read();
                            }
                        }
                        else if (objects != null && objects.InfoObject != null && objects.InfoObject.Count() > 0)
                        {
                            // On the typed path, the CUID comes straight from the first InfoObject
                            // with no XML parsing.
                            CUID = objects.InfoObject[0].CUID.ToString();
                            string parent = objects.InfoObject[0].ParentCUID.ToString();
                        }
                    }
                    #endregion
                }
                else
                {
                    #region Process the children
                    // REST route: the session token and cookies set on the model are sent with a
                    // single GET for the object itself.
                    CreateSAPSession(model);
                    int timeout = 0;
                    // CommonTimeOut is in seconds, so "120" gives a 120000 ms timeout. If it does
                    // not parse, the timeout is 0 ms.
                    _ = int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
                    string sapSplitUrl = string.Empty;
                    // Keeps the text before the first "biprws". A URL of the form
                    // <server>/biprws/logon gives <server>/, so the request goes to
                    // <server>/biprws/infostore/<paths>.
                    sapSplitUrl = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    string baseUrl = sapSplitUrl + "biprws/infostore/" + paths;
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, "Requesting Url : " + baseUrl);
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(baseUrl);
                    try
                    {
                        // If the configured name is not a NetWorkConnectionType member, Enum.Parse
                        // throws. The inner catch logs it and the request is sent with no
                        // credentials set.
                        String setNetworkCredentialsValue = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();

                        Selvivik.Common.NetWorkConnectionType connectionType = (Selvivik.Common.NetWorkConnectionType)Enum.Parse(typeof(Selvivik.Common.NetWorkConnectionType),
                            setNetworkCredentialsValue);
                        // The three checks compare enum names one by one. A parsed value matching
                        // none of them also leaves Credentials unset.
                        if (connectionType.ToString() == "DefaultCredentials")
                        {
                            request.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (connectionType.ToString() == "DefaultNetworkCredentials")
                        {
                            request.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                        }
                        if (connectionType.ToString() == "CustomNetworkCredentials")
                        {
                            string userName = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string password = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string domain = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            request.Credentials = new NetworkCredential(userName, password, domain);
                        }
                    }
                    catch (Exception ex)
                    {
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    }
                    // Any content type is accepted; the body is read as UTF-8 text and handed to
                    // ParseSAPObjects regardless of its format.
                    request.Method = "GET";
                    request.Accept = @"*/*";
                    request.Timeout = timeout * 1000;
                    request.UserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    bool allowAutoRedirect = false;
                    _ = bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
                    request.AllowAutoRedirect = allowAutoRedirect;
                    // AllowAutoRedirect is false unless the setting parses
                    // as true. Then the redirect limit comes from config. A value of 0 is not
                    // accepted by HttpWebRequest and throws.
                    if (allowAutoRedirect)
                    {
                        request.AllowAutoRedirect = allowAutoRedirect;
                        int webRequestMaxNoOfRedirects = 0;
                        _ = int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out webRequestMaxNoOfRedirects);
                        request.MaximumAutomaticRedirections = webRequestMaxNoOfRedirects;
                    }
                    bool keepAlive = false;
                    // Keep-alive is off unless IncludeKeepAlive parses as true.
                    _ = bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                    request.KeepAlive = keepAlive;
                    // The X-SAP-LogonToken header and the cookie container carry the logged-on
                    // session; without them the infostore request is not tied to the session
                    // created above.
                    request.Headers.Set("X-SAP-LogonToken", model.SessionId);
                    request.CookieContainer = model.Additional_cookie;

                    // GetResponse throws a WebException for error statuses and timeouts; the outer
                    // catch then returns an empty CUID.
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                    string responseString = reader.ReadToEnd();
                    // Only the first parsed model is used. If none comes back, resourcemodels is
                    // null and the dereference throws, which the outer catch also turns into an
                    // empty CUID.
                    List<BIModel> get_BIModels = ParseSAPObjects(responseString);
                    BIModel resourcemodels = get_BIModels.FirstOrDefault();
                    CUID = resourcemodels.sap_item_CUID.ToString();
                    #endregion
                }


            }
            catch (DSWSException ex)
            {
                // Each DSWS detail is logged in its own try, so a null CauseMessage or
                // InnerException cannot stop the remaining lines from being written.
                CUID = string.Empty;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.CauseMessage); } catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.StackTrace); } catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.Message); } catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.InnerException.ToString()); } catch { }
            }
            catch (Exception ex)
            {
                // Any other failure, including config lookups and XML parsing, also yields an
                // empty CUID.
                CUID = string.Empty;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }


            return CUID;
        }


        /// <summary>
        /// Adds one child node to model.Children for each item directly under the folders named by
        /// model.Paths, and sets model.HasChildren to match. Children is appended to, not cleared,
        /// so calling this twice on the same model adds the items twice. Exceptions are logged, and
        /// children added before a failure stay in place.
        /// </summary>
        public void GetChildren(BIModel model)
        {
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int maxServicePointIdleTime = 100;
                _ = int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = (maxServicePointIdleTime * 1000);
                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == Selvivik.Entities.SAPSdkType.SBOP_WebServices)
                {
                    #region Process the children
                    CreateSAPSession(model);
                    if (model.wSession != null)
                    {
                        // Keeps the DSWS session's cookies on the model so later calls can reuse
                        // them.
                        model.Cookie = (CookieContainer)model.wSession.ConnectionState.CookieContainer;
                        string[] ulist = model.wSession.GetAssociatedServicesURL("BICatalog");
                        BusinessObjects.DSWS.BICatalog.BICatalog cp = BusinessObjects.DSWS.BICatalog.BICatalog.GetInstance(model.wSession, ulist[0]);
                        SortType[] sort = new SortType[1];
                        sort[0] = SortType.NameAsc;
                        Folder[] list = cp.GetFolderList(null, -1, sort, null, null);
                        // Folder names are compared lower-cased and trimmed, so " Finance "
                        // matches "finance". The loop does not break: if several folders match,
                        // the last one's UID wins. If none match, model.Paths keeps whatever value
                        // it already had.
                        foreach (Folder folder in list)
                        {
                            if (folder.Name.ToLower().Trim() == model.Name.ToLower().Trim())
                            {
                                model.Paths = folder.UID;
                            }
                        }
                        if (!string.IsNullOrEmpty(model.Paths))
                        {
                            // Paths may hold several folder ids joined by '|'; "A|B" causes two
                            // GetCatalog calls whose items all go into the same Children list.
                            string[] item = model.Paths.Split(new char[] { '|' });
                            foreach (string paths in item)
                            {
                                // Each path has its own try, so one failing folder is logged and
                                // the next one is still processed.
                                try
                                {
                                    string id = paths;
                                    BICatalogObject[] items = cp.GetCatalog(id, 1, sort, null, null, null, InstanceRetrievalType.Latest);
                                    if (items != null)
                                    {
                                        foreach (BICatalogObject catalog in items)
                                        {
                                            string tag = catalog.ObjectType.ToLower().Trim();
                                            // Every catalog item reaches ProcessItem with the same
                                            // arguments, whether or not its type is in this list;
                                            // the type is resolved against BiLookup inside
                                            // ProcessItem.
                                            if (tag == "folder" || tag == "favorites folder" || tag == "category" || tag == "webi" || tag == "xl.xcelsiusenterprise" || tag == "crystalreport")
                                            {
                                                ProcessItem(model, id, catalog, model.wSession, model.Parent_Paths);
                                                continue;
                                            }

                                            ProcessItem(model, id, catalog, model.wSession, model.Parent_Paths);
                                        }
                                    }

                                    // Children accumulates across paths, so HasChildren becomes
                                    // true once any path has added a child. This overrides any
                                    // false that ProcessItem set for an unmatched item.
                                    if (model.Children.Count > 0)
                                    {
                                        model.HasChildren = true;
                                    }
                                    else
                                    {
                                        model.HasChildren = false;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                }
                            }
                        }
                    }
                    #endregion

                }
                else
                {
                    #region Process the children
                    // REST route: pages through <server>/biprws/infostore/<id>/children for each
                    // '|'-separated id in model.Paths, then feeds each parsed model to the REST
                    // ProcessItem overload.
                    CreateSAPSession(model);
                    int timeout = 0;
                    _ = int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
                    string sapSplitUrl = string.Empty;
                    sapSplitUrl = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    if (!string.IsNullOrEmpty(model.Paths))
                    {
                        string[] items = model.Paths.Split(new char[] { '|' });
                        foreach (string folderpath in items)
                        {
                            // Paging settings are read again for each path. If TableauPageCount is
                            // missing a number it becomes 0 and the loop below never runs, so
                            // nothing is fetched. An unparsable page size also becomes 0.
                            int tableauPageSize = 1000;
                            _ = int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out tableauPageSize);
                            int loopBreakCount = 0;
                            _ = int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out loopBreakCount);
                            string baseUrl = string.Empty;
                            // totalCount is a fixed ceiling, not a count from the server. With a
                            // page size of 1000 and a page count of 10, passes i=0 through 5 run,
                            // because 5000 < 5000 is false. At i=6, 5000 < 6000 breaks, so at most
                            // six pages are requested.
                            int totalCount = 5000;
                            for (int i = 0; i < loopBreakCount; i++)
                            {
                                if (totalCount < i * tableauPageSize)
                                {
                                    break;
                                }

                                // Pages are 1-based, so pass i=0 requests page=1.
                                baseUrl = sapSplitUrl + "biprws/infostore/" + folderpath + "/children?page=" + (i + 1) + "&pageSize=" + tableauPageSize;
                                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, "Requesting Url : " + baseUrl);
                                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(baseUrl);
                                try
                                {
                                    String setNetworkCredentialsValue = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                    Selvivik.Common.NetWorkConnectionType connectionType = (Selvivik.Common.NetWorkConnectionType)Enum.Parse(typeof(Selvivik.Common.NetWorkConnectionType),
                                        setNetworkCredentialsValue);
                                    if (connectionType.ToString() == "DefaultCredentials")
                                    {
                                        request.Credentials = CredentialCache.DefaultCredentials;
                                    }
                                    if (connectionType.ToString() == "DefaultNetworkCredentials")
                                    {
                                        request.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                                    }
                                    if (connectionType.ToString() == "CustomNetworkCredentials")
                                    {
                                        string userName = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                        string password = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                        string domain = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                        request.Credentials = new NetworkCredential(userName, password, domain);

                                    }

                                }
                                catch (Exception ex)
                                {
                                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                }
                                request.Method = "GET";
                                request.Accept = @"*/*";
                                request.Timeout = timeout * 1000;
                                request.UserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                                bool allowAutoRedirect = false;
                                _ = bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
                                request.AllowAutoRedirect = allowAutoRedirect;
                                if (allowAutoRedirect)
                                {
                                    request.AllowAutoRedirect = allowAutoRedirect;
                                    int webRequestMaxNoOfRedirects = 0;
                                    _ = int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out webRequestMaxNoOfRedirects);
                                    request.MaximumAutomaticRedirections = webRequestMaxNoOfRedirects;
                                }
                                bool keepAlive = false;
                                _ = bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                                request.KeepAlive = keepAlive;
                                request.Headers.Set("X-SAP-LogonToken", model.SessionId);
                                request.CookieContainer = model.Additional_cookie;

                                string responseString;
                                // Here the response and reader are disposed as soon as the body
                                // has been read, before the next page is requested.
                                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                                {
                                    responseString = reader.ReadToEnd();
                                }
                                List<BIModel> get_BIModels = ParseSAPObjects(responseString);
                                // An empty page means the folder has no more children, so paging
                                // for this path stops.
                                if (get_BIModels.Count <= 0)
                                {
                                    break;
                                }
                                foreach (BIModel resourcemodels in get_BIModels)
                                {
                                    ProcessItem(model, resourcemodels, model.Parent_Paths);
                                }
                                // HasChildren is recomputed after each page from the cumulative
                                // child count.
                                if (model.Children.Count > 0)
                                {
                                    model.HasChildren = true;
                                }
                                else
                                {
                                    model.HasChildren = false;
                                }

                            }
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // The REST route has no per-path try around the request, so a failed page here
                // also skips every remaining path; children added so far are kept.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// DSWS overload: resolves the catalog item's type to a BILookup entry and, if that entry
        /// has a Type, adds a new child node to model.Children. An unknown ObjectType falls back to
        /// the entry whose Signature is empty. An item whose resolved entry has an empty Type is
        /// skipped. If there is no entry at all, the parent's HasChildren is set false, which
        /// GetChildren later recomputes.
        /// </summary>
        private void ProcessItem(BIModel model, string path, BICatalogObject item, Session wSession, string parentpath)
        {
            BILookup node = null;
            BIModel modelData = null;
            try
            {
                // The type is matched lower-cased and trimmed. If the lookup throws, for example
                // on a null ObjectType, the same lookup runs once more, and a second failure
                // propagates to the caller's catch.
                node = BiLookup.Where(l => l.Signature.Equals(item.ObjectType.ToLower().Trim())).FirstOrDefault();
            }
            catch
            {
                node = BiLookup.Where(l => l.Signature.Equals(item.ObjectType.ToLower().Trim())).FirstOrDefault();
            }
            if (node == null)
            {
                node = BiLookup.Where(l => l.Signature.Equals(string.Empty)).FirstOrDefault();
            }
            if (node != null)
            {
                if (!string.IsNullOrEmpty(node.Type))
                {
                    // Parent_Paths extends the parent's path by this item's name: "/Public
                    // Folders" plus "Sales" gives "/Public Folders/Sales". A null parentpath gives
                    // "/Sales".
                    modelData = new BIModel()
                    {
                        Name = item.Name,
                        Image = node.Image,
                        Type = node.Type,
                        HasChildren = node.HasChild,
                        Paths = item.UID,
                        ModelType = node.ModelType,
                        Parent_Paths = parentpath + "/" + item.Name
                    };
                    // Owner is copied only when Author is non-null; otherwise it keeps the BIModel
                    // default.
                    if ((item.Author != null) && (item.Author != null))
                    {
                        modelData.Owner = item.Author;
                    }
                    modelData.CreatedDate = item.CreationDate;
                    // The tooltip shows two lines, "Owner: …" then "Created Date: …", built from
                    // the values already set on modelData.
                    modelData.ToolTip = "Owner: " + modelData.Owner + "\r\nCreated Date: " + modelData.CreatedDate;
                    // One more service call per item, made through GetInfoObjectCUID with the same
                    // session, fills the CUID.
                    modelData.sap_item_CUID = GetInfoObjectCUID(wSession, item);
                    modelData.Inherit(model);
                    // Menu collections are built inside ApplicationDispatcher.Instance.Dispatch
                    // rather than directly. Whether they are set before the child is added below
                    // depends on how Dispatch runs the delegate.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        modelData.ContextMenuCollection = modelData.GetMenuItems(modelData, false);
                        modelData.ContextMenuCollection_Group = modelData.GetMenuItemsGroup(modelData, false);
                    });
                    model.Children.Add(modelData);
                }
            }
            else
            {
                model.HasChildren = false;
            }
        }

        /// <summary>
        /// REST overload: works like the DSWS overload, but takes the type from item.Tag, Paths
        /// from item.Id and the CUID already parsed from the response, so no extra lookup call is
        /// made per item.
        /// </summary>
        private void ProcessItem(BIModel model, BIModel item, string parentpath)
        {
            BILookup node = null;
            BIModel modelData = null;
            try
            {
                // A null Tag throws here, and the retry throws again. The exception then reaches
                // GetChildren's outer catch, which ends all remaining paging.
                node = BiLookup.Where(l => l.Signature.Equals(item.Tag.ToString().ToLower().Trim())).FirstOrDefault();
            }
            catch
            {
                node = BiLookup.Where(l => l.Signature.Equals(item.Tag.ToString().ToLower().Trim())).FirstOrDefault();
            }
            if (node == null)
            {
                node = BiLookup.Where(l => l.Signature.Equals(string.Empty)).FirstOrDefault();
            }
            if (node != null)
            {
                if (!string.IsNullOrEmpty(node.Type))
                {
                    modelData = new BIModel()
                    {
                        Name = item.Name,
                        Image = node.Image,
                        Type = node.Type,
                        HasChildren = node.HasChild,
                        Paths = item.Id.ToString(),
                        sap_item_CUID = item.sap_item_CUID.ToString(),
                        ModelType = node.ModelType,
                        Parent_Paths = parentpath + "/" + item.Name
                    };
                    // Owner comes from the parsed UserName and is copied only when it is non-null.
                    if ((item.UserName != null) && (item.UserName != null))
                    {
                        modelData.Owner = item.UserName;
                    }
                    modelData.CreatedDate = item.CreatedDate;
                    modelData.ToolTip = "Owner: " + modelData.Owner + "\r\nCreated Date: " + modelData.CreatedDate;
                    modelData.Inherit(model);
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        modelData.ContextMenuCollection = modelData.GetMenuItems(modelData, false);
                        modelData.ContextMenuCollection_Group = modelData.GetMenuItemsGroup(modelData, false);
                    });
                    model.Children.Add(modelData);
                }
            }
            else
            {
                model.HasChildren = false;
            }
        }

        /// <summary>
        /// Returns a new BIModel whose Children are the direct catalog items under catalog.UID,
        /// each built as an SAPCrystalDashboard node with FromDashboard set. The passed model
        /// supplies the session and is inherited from, but gets no children. On a null catalog or a
        /// failure, the returned model is empty or partly filled. HasChildren is true only once at
        /// least one item has been added.
        /// </summary>
        public BIModel GetDashboardChildren(BIModel model, BusinessObjects.DSWS.BICatalog.BICatalogObject catalog)
        {
            BIModel newdata = new BIModel();
            try
            {
                if (catalog != null)
                {
                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.DefaultConnectionLimit = 48;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                    int maxServicePointIdleTime = 100;
                    _ = int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                    ServicePointManager.MaxServicePointIdleTime = (maxServicePointIdleTime * 1000);
                    // Every item uses the first BiLookup entry with ModelType SAPCrystalDashboard.
                    // If there is none, dashboards is null, the first item's initializer throws,
                    // and the catch returns whatever was built.
                    BILookup dashboards = BiLookup.Where(l => l.ModelType == BIModelType.SAPCrystalDashboard).FirstOrDefault();
                    CreateSAPSession(model);
                    if (model.wSession != null)
                    {
                        model.Cookie = (CookieContainer)model.wSession.ConnectionState.CookieContainer;
                        string[] ulist = model.wSession.GetAssociatedServicesURL("BICatalog");
                        BusinessObjects.DSWS.BICatalog.BICatalog cp = BusinessObjects.DSWS.BICatalog.BICatalog.GetInstance(model.wSession, ulist[0]);
                        SortType[] sort = new SortType[1];
                        sort[0] = SortType.NameAsc;
                        // Uses the same name-ascending sort and latest-instance retrieval as
                        // GetChildren, but for a single catalog UID.
                        BusinessObjects.DSWS.BICatalog.BICatalogObject[] items = cp.GetCatalog(catalog.UID, 1, sort, null, null, null, InstanceRetrievalType.Latest);
                        if (items != null)
                        {
                            foreach (BusinessObjects.DSWS.BICatalog.BICatalogObject catalog1 in items)
                            {
                                BIModel modelData = new BIModel
                                {
                                    Name = catalog1.Name,
                                    Image = dashboards.Image,
                                    Type = dashboards.Type,
                                    HasChildren = false,
                                    FromDashboard = true,
                                    Paths = catalog1.UID,
                                    ModelType = BIModelType.SAPCrystalDashboard
                                };
                                // As in the DSWS ProcessItem, each item costs one extra
                                // GetInfoObjectCUID call on the model's session.
                                modelData.sap_item_CUID = GetInfoObjectCUID(model.wSession, catalog1);
                                newdata.HasChildren = true;
                                modelData.Inherit(model);
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    modelData.ContextMenuCollection = modelData.GetMenuItems(modelData, false);
                                    modelData.ContextMenuCollection_Group = modelData.GetMenuItemsGroup(modelData, false);
                                });
                                newdata.Children.Add(modelData);
                            }
                        }
                    }


                }
            }
            catch (DSWSException ex)
            {
                // DSWS details are logged one per try, so a null detail does not stop the rest.
                // Any children added before the failure stay in the returned model.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.CauseMessage); } catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.StackTrace); } catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.Message); } catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.InnerException.ToString()); } catch { }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            return newdata;
        }

        #endregion
    }

    #endregion
}
