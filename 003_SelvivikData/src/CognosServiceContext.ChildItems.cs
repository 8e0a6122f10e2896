using System;
using System.Net;
using System.Net.Security;
using System.Web.Services.Protocols;
using cognosdotnet_10_2;
using System.Linq;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Common.Helper;
using Selvivik.Common.Behaviors;

namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        #region Public Methods

        /// <summary>
        /// Returns true without querying when the CheckForChildren_Cognos setting does not parse as
        /// true. Otherwise it returns true once any path in item.Paths yields at least one child
        /// object. The query runs against the parent model's connection (Url, header, cookies), so
        /// the child only needs Paths set.
        /// </summary>
        public bool CheckIfChildrenExists(BIModel model, BIModel item)
        {
            bool result = false;
            bool isCognosTestModel = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CheckForChildren_Cognos"].ToString(), out isCognosTestModel);
            // A missing or unparsable flag parses to false, so every item is then reported as
            // having children and no query is made.
            if (isCognosTestModel == false)
            {
                return true;
            }
            try
            {
                int comm_timeout = 0;
                // The setting is in seconds; for example, "120" gives a Timeout of 120000 ms.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out comm_timeout);
                // These ServicePointManager values are static, so they apply to every HTTP
                // connection in the process, not just this service call.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // The server certificate is accepted only when the TLS handshake reports no policy
                // errors.
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int rptSerMaxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out rptSerMaxServicePointIdleTime);
                // MaxServicePointIdleTime is configured in seconds; for example, 30 becomes 30000
                // ms.
                ServicePointManager.MaxServicePointIdleTime = rptSerMaxServicePointIdleTime * 1000;
                // Taken together, the two conditions mean that only CRC and Metadata connections
                // run CheckSeleniumConnection before the query. The response time it reports is
                // not used here.
                if (model.BI_Conn_Type != BIConnectionType.WEBI && model.BI_Conn_Type != BIConnectionType.CR)
                {
                    if (model.BI_Conn_Type == BIConnectionType.CRC || model.BI_Conn_Type == BIConnectionType.Metadata)
                    {
                        double responseTime = 0;
                        Cookie_Container.CheckSeleniumConnection(model, true, ref responseTime);
                    }
                }

                contentManagerService1 rptService = new contentManagerService1();
                rptService.Timeout = comm_timeout * 1000;
                rptService.Url = model.Url;
                // A header stored under the model's Id is reused. Otherwise a new header carries
                // the model's SessionId as the cam_passport cookie.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                    rptService.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                else
                    rptService.biBusHeaderValue = SessionHeader(model);

                // Cookies that the cookie container holds for Additional_url are copied onto the
                // header's session. When the header came from biBusHeaderValue, that stored object
                // is changed in place.
                if (model.Additional_cookie != null)
                {
                    // The array is sized from one GetCookies call and filled from a second call
                    // with the same Uri, so both must return the same count for every slot to be
                    // set.
                    setCookieVar[] setCookieVars = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    int i = 0;

                    foreach (System.Net.Cookie item2 in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        setCookieVars[i] = new setCookieVar();
                        setCookieVars[i].domain = item2.Domain;
                        setCookieVars[i].name = item2.Name;
                        setCookieVars[i].path = item2.Path;
                        setCookieVars[i].value = item2.Value;
                        i++;
                    }
                    rptService.biBusHeaderValue.hdrSession.setCookieVars = setCookieVars;
                }
                // ProcessItem reads defaultName, searchPath, objectClass and creationTime from
                // these properties. The rest are requested with each object as well.
                propEnum[] properties = { propEnum.defaultName, propEnum.searchPath, propEnum.objectClass, propEnum.creationTime, propEnum.description, propEnum.modificationTime, propEnum.iconId, propEnum.policies, propEnum.owner, propEnum.id, propEnum.className, propEnum.options, propEnum.portalTabContentType, propEnum.hidden, propEnum.creatorID, propEnum.portalTabType, propEnum.portalTabImage, propEnum.portalTabCreationDate, propEnum.portalTabProperties, propEnum.portalTabModelPath, propEnum.storeID, propEnum.hasChildren, propEnum.disabled };
                if (rptService != null)
                {
                    sort[] sortList = { new sort() };
                    sortList[0].order = orderEnum.ascending;
                    sortList[0].propName = propEnum.searchPath;
                    if (!string.IsNullOrEmpty(item.Paths))
                    {
                        foreach (string item1 in item.Paths.Split('|'))
                        {
                            string path = item1 + "/*";

                            searchPathMultipleObject sPathObj = new searchPathMultipleObject();
                            sPathObj.Value = path;
                            baseClass[] base_ = rptService.query(sPathObj, properties, sortList, new queryOptions());

                            // A hit sets result but does not stop the loop, so the remaining paths
                            // are still queried.
                            if (base_ != null && base_.Count() > 0)
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            catch (SoapException softEx)
            {
                // The fault is logged twice, as the ConvertToString text and as the helper's own
                // ToString. Each write is wrapped separately, so a failing log call cannot escape
                // the catch block.
                Selvivik.Common.Helper.SoapExceptionHelper soap = new SoapExceptionHelper(softEx);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(softEx));
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, soap.ToString());
                }
                catch
                {
                }

            }
            catch (Exception ex)
            {
                // After a logged failure, the method returns whatever result held: true if an
                // earlier path had already matched, false otherwise.
                Logger4Net.WriteException(ex);

            }
            return result;
        }

        /// <summary>
        /// Appends one BIModel per recognised child object to model.Children and updates
        /// model.HasChildren. Existing entries in Children are kept, and failures are logged rather
        /// than thrown.
        /// </summary>
        public void GetChildren(BIModel model)
        {
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int rptSerMaxServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out rptSerMaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = rptSerMaxServicePointIdleTime * 1000;
                if (model.BI_Conn_Type != BIConnectionType.WEBI && model.BI_Conn_Type != BIConnectionType.CR)
                {
                    if (model.BI_Conn_Type == BIConnectionType.CRC || model.BI_Conn_Type == BIConnectionType.Metadata)
                    {
                        double responseTime = 0;
                        Cookie_Container.CheckSeleniumConnection(model, true, ref responseTime);
                    }
                }

                contentManagerService1 rptService = new contentManagerService1();
                rptService.Url = model.Url;
                int comm_timeout = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out comm_timeout);
                // The timeout works as in CheckIfChildrenExists: the setting is in seconds and a
                // value that does not parse gives 0.
                rptService.Timeout = comm_timeout * 1000;
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                    rptService.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                else
                    rptService.biBusHeaderValue = SessionHeader(model);

                if (model.Additional_cookie != null)
                {
                    setCookieVar[] setCookieVars = new setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];
                    int i = 0;

                    foreach (System.Net.Cookie item2 in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        setCookieVars[i] = new setCookieVar();
                        setCookieVars[i].domain = item2.Domain;
                        setCookieVars[i].name = item2.Name;
                        setCookieVars[i].path = item2.Path;
                        setCookieVars[i].value = item2.Value;
                        i++;
                    }
                    rptService.biBusHeaderValue.hdrSession.setCookieVars = setCookieVars;
                }
                propEnum[] properties = { propEnum.defaultName, propEnum.searchPath, propEnum.objectClass, propEnum.creationTime, propEnum.description, propEnum.modificationTime, propEnum.iconId, propEnum.policies, propEnum.owner, propEnum.id, propEnum.className, propEnum.options, propEnum.portalTabContentType, propEnum.hidden, propEnum.creatorID, propEnum.portalTabType, propEnum.portalTabImage, propEnum.portalTabCreationDate, propEnum.portalTabProperties, propEnum.portalTabModelPath, propEnum.storeID, propEnum.hasChildren, propEnum.disabled };
                if (rptService != null)
                {
                    sort[] sortList = { new sort() };
                    sortList[0].order = orderEnum.ascending;
                    sortList[0].propName = propEnum.searchPath;
                    if (!string.IsNullOrEmpty(model.Paths))
                    {
                        foreach (string item in model.Paths.Split('|'))
                        {
                            string path = item + "/*";

                            searchPathMultipleObject sPathObj = new searchPathMultipleObject();
                            sPathObj.Value = path;
                            baseClass[] base_ = rptService.query(sPathObj, properties, sortList, new queryOptions());
                            // A null result adds nothing for this path. HasChildren is still
                            // recomputed below from whatever Children already holds.
                            if (base_ != null)
                            {
                                foreach (var itemMetaData in base_)
                                {
                                    // Each object costs an extra query inside ProcessItem (through
                                    // CheckIfChildrenExists), so one path with 10 children makes
                                    // 11 service calls.
                                    ProcessItem(model, path, itemMetaData);
                                }
                            }
                            // This runs after every path, and Children keeps growing, so the value
                            // after the last path reflects all children gathered. It also
                            // overrides any false that ProcessItem set for an unmatched object.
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
            }
            catch (SoapException softEx)
            {
                Selvivik.Common.Helper.SoapExceptionHelper soap = new SoapExceptionHelper(softEx);
                try
                {
                    Logger4Net.Write(LogLevel.Error, SoapExceptionHelper.ConvertToString(softEx));
                }
                catch
                {
                }
                try
                {
                    Logger4Net.Write(LogLevel.Error, soap.ToString());
                }
                catch
                {
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// A header carrying the model's session id as its cam_passport cookie, sent when no
        /// header is stored for the connection.
        /// </summary>
        private static biBusHeader SessionHeader(BIModel model)
        {
            return new biBusHeader { hdrSession = new hdrSession { cookieVars = new[] { new cookieVar { name = "cam_passport", value = model.SessionId } } } };
        }

        /// <summary>
        /// The object's class value is lower-cased and trimmed, then matched against
        /// BILookup.Signature; for example, an objectClass of "folder" matches Signature "folder".
        /// If nothing matches, the entry whose Signature is empty is used. A lookup with an empty
        /// Type drops the object.
        /// </summary>
        private void ProcessItem(BIModel model, string path, baseClass item)
        {
            BILookup lookup = null;
            try
            {
                lookup = BiLookup.Where(l => l.Signature.Equals(item.objectClass.value.ToString().ToLower().Trim())).FirstOrDefault();
            }
            catch
            {
                // The retry repeats the same query, and any exception it throws propagates to
                // GetChildren's handlers.
                lookup = BiLookup.Where(l => l.Signature.Equals(item.objectClass.value.ToString().ToLower().Trim())).FirstOrDefault();
            }
            if (lookup == null)
            {
                lookup = BiLookup.Where(l => l.Signature.Equals(string.Empty)).FirstOrDefault();
            }
            if (lookup != null)
            {
                if (!string.IsNullOrEmpty(lookup.Type))
                {
                    BIModel modelData = new BIModel
                    {
                        Name = item.defaultName.value.ToString(),
                        Image = lookup.Image,
                        Type = lookup.Type,
                        Paths = item.searchPath.value.ToString(),
                        ModelType = lookup.ModelType,
                       
                    };
                    // The child's Paths is its searchPath, so this query looks one level below the
                    // child and sets the expander state without loading the child's own children.
                    modelData.HasChildren = CheckIfChildrenExists(model, modelData);
                    modelData.CreatedDate = item.creationTime.value;
                    // The tooltip is built before Inherit(model), so it uses the Owner the child
                    // holds at this point, not any value Inherit may copy in.
                    modelData.ToolTip = "Owner: " + modelData.Owner + "\r\nCreated Date: " + modelData.CreatedDate.ToString();
                    modelData.Inherit(model);
                    // Both menu collections are built through ApplicationDispatcher from the fully
                    // populated child, after Inherit has run.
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
                // This happens only when neither the class nor the empty-signature fallback is
                // found. GetChildren then resets HasChildren from the Children count after the
                // path is done.
                model.HasChildren = false;
            }
        }
        #endregion Private Methods
    }
}
