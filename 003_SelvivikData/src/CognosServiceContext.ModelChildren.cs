using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;

namespace Selvivik.Data
{
    public partial class CognosServiceContext
    {
        /// <summary>
        /// Returns one BIModel per child item found under each '|'-separated search path in
        /// model.Paths. Items follow the order the paths are listed and, within one path, are
        /// sorted by default name. A null or empty Paths gives an empty list. Any exception stops
        /// the walk and is logged, and the items collected up to that point are still returned.
        /// </summary>
        public List<BIModel> GetBIModelChildren(BIModel model)
        {

            // Created before the try so that, after a caught failure, the method still reaches the
            // return with whatever was added before it.
            List<BIModel> TreeViewModelItems = new List<BIModel>();
            
            try
            {
                // These ServicePointManager settings are static and apply to every HTTP connection
                // the process opens afterwards, not only this service. The same block is repeated
                // in GetReportName and GetInfoObjectCUID.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls |
                                                                  SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                int paramValue1 = 100;

                // The setting is read in seconds and stored in milliseconds, e.g. "30" becomes
                // 30000. int.TryParse writes 0 to its out variable when parsing fails, so the
                // initial 100 is replaced by 0 for an unparseable value.
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out paramValue1);
                paramValue1 = paramValue1 * 1000;
                System.Net.ServicePointManager.MaxServicePointIdleTime = paramValue1;

                // Open Cookie in Selenium to Get Actual Cookie for Cognos
                CookieContainer cookieContainer = new CookieContainer();
                // Only connection types other than the two web-service kinds reach the inner
                // check, and of those only Selenium and OpenWindow refresh the browser session.
                // The timeout passed by ref is not read again in this method.
                if (((model.BI_Conn_Type != BIConnectionType.WebServices) && (model.BI_Conn_Type != BIConnectionType.JavaWebServices)))
                {
                    if (((model.BI_Conn_Type == BIConnectionType.Selenium) || (model.BI_Conn_Type == BIConnectionType.OpenWindow)))
                    {
                        var timeout = 0.00;
                        Cookie_Container.CheckSeleniumConnection(model, true, ref timeout);
                    }
                }

                int timeOut = 0;
                // CommonTimeOut is given in seconds and converted to milliseconds for the proxy,
                // e.g. "120" gives 120000. An unparseable value leaves 0.
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeOut);
                var service = new cognosdotnet_10_2.contentManagerService1();
                service.Url = model.Url;
                service.Timeout = timeOut * 1000;

                cognosdotnet_10_2.searchPathSingleObject path = new cognosdotnet_10_2.searchPathSingleObject();
                path.Value = "~";

                // This header is sent when no header is cached for this connection.
                cognosdotnet_10_2.biBusHeader biBusHeader = new cognosdotnet_10_2.biBusHeader();
                cognosdotnet_10_2.cookieVar[] cookieVars = new cognosdotnet_10_2.cookieVar[1];
                cookieVars[0] = new cognosdotnet_10_2.cookieVar();
                // The model's SessionId is carried as the cam_passport cookie variable in the
                // session part of the header.
                cookieVars[0].name = "cam_passport";
                cookieVars[0].value = model.SessionId;
                cognosdotnet_10_2.hdrSession headerSession = new cognosdotnet_10_2.hdrSession();
                headerSession.cookieVars = cookieVars;
                biBusHeader.hdrSession = headerSession;

                // biBusHeaderValue is a lookup of headers keyed by the model id as a string. A
                // cached entry takes precedence, and in that case the header just built with the
                // current SessionId is not used.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                   service.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                   service.biBusHeaderValue = biBusHeader;
                }

                if (model.Additional_cookie != null)
                {
                    // The array is sized from one GetCookies call and filled by a second call on
                    // the same Uri, so j runs from 0 to Count-1. Additional_url must parse as an
                    // absolute URI. Otherwise the Uri constructor throws, and the general catch
                    // logs it and returns the still-empty list.
                    var cookie = new cognosdotnet_10_2.setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];

                    // add headers from connection for logging in
                    int j = 0;
                    foreach (Cookie cook in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        cookie[j] = new cognosdotnet_10_2.setCookieVar();
                        cookie[j].domain = cook.Domain;
                        cookie[j].name = cook.Name;
                        cookie[j].path = cook.Path;
                        cookie[j].value = cook.Value;
                        j++;
                    }
                    // biBusHeaderValue was set above, from the per-connection cache or the
                    // header built here.
                    service.biBusHeaderValue.hdrSession.setCookieVars = cookie;
                }

                // specify the properties from schema that you want.
                cognosdotnet_10_2.propEnum[] props = {cognosdotnet_10_2.propEnum.searchPath,
                    cognosdotnet_10_2.propEnum.defaultName,
                    cognosdotnet_10_2.propEnum.className,
                    cognosdotnet_10_2.propEnum.owner,
                    cognosdotnet_10_2.propEnum.OwnerUI,
                    cognosdotnet_10_2.propEnum.modelType,
                    cognosdotnet_10_2.propEnum.specification,
                    cognosdotnet_10_2.propEnum.classifications,
                    cognosdotnet_10_2.propEnum.modelFile,
                    cognosdotnet_10_2.propEnum.modificationTime,
                    cognosdotnet_10_2.propEnum.upgradeMarkers,
                    cognosdotnet_10_2.propEnum.storeID,
                    cognosdotnet_10_2.propEnum.queryNames,
                    cognosdotnet_10_2.propEnum.query,
                    cognosdotnet_10_2.propEnum.creationTime,
                    cognosdotnet_10_2.propEnum.xrefObjectId,
                    cognosdotnet_10_2.propEnum.universeId,
                    cognosdotnet_10_2.propEnum.processId,
                    cognosdotnet_10_2.propEnum.derivedFromObjectIds,
                    cognosdotnet_10_2.propEnum.pluginId,
                    cognosdotnet_10_2.propEnum.pluginDataSrcConnectionString,
                    cognosdotnet_10_2.propEnum.packageType,
                    cognosdotnet_10_2.propEnum.packageURL};

                // ConvertItemInfoToBIModel reads defaultName, searchPath, storeID and creationTime
                // from each item without null checks. All four are in props above and need to stay
                // there.
                if (service != null)
                {
                    // Every query returns its items ordered by defaultName ascending, which fixes
                    // the order of tree items under one parent path.
                    cognosdotnet_10_2.sort[] sort = { new cognosdotnet_10_2.sort() };
                    sort[0].order = cognosdotnet_10_2.orderEnum.ascending;
                    sort[0].propName = cognosdotnet_10_2.propEnum.defaultName;

                    if (!string.IsNullOrEmpty(model.Paths))
                    {
                        foreach (string r_path in model.Paths.Split('|'))
                        {
                            var path1 = r_path + "/*";

                            cognosdotnet_10_2.searchPathMultipleObject QuestaSearchPath = new cognosdotnet_10_2.searchPathMultipleObject();
                            QuestaSearchPath.Value = path1;

                            // A null result adds nothing for this path, and the loop moves on to
                            // the next one.
                            cognosdotnet_10_2.baseClass[] items = service.query(QuestaSearchPath, props, sort, new cognosdotnet_10_2.queryOptions());
                            if (items != null)
                            {
                                foreach (var item in items)
                                {
                                    // ww is declared afresh for each item, so the ?? below always
                                    // creates a new delegate. Each delegate captures only that
                                    // item's biModel.
                                    Action ww = null;
                                    {
                                        // Returns null when the item's class has no usable lookup
                                        // entry. Such items are left out of the tree.
                                        var biModel = ConvertItemInfoToBIModel(model, path1, item);


                                        if (biModel != null)
                                        {
                                            // Children here inherit from the parent model passed
                                            // in. Version children built inside
                                            // ConvertItemInfoToBIModel also inherit from that same
                                            // parent model, not from the report they sit under.
                                            biModel.Inherit(model);

                                            // Menu collections are built through
                                            // ApplicationDispatcher rather than inline. Whether
                                            // they are filled before this method returns depends
                                            // on how that dispatcher runs the delegate.
                                            ApplicationDispatcher.Instance.Dispatch(ww ?? (ww = delegate
                                            {
                                                biModel.ContextMenuCollection = biModel.GetMenuItems(biModel);
                                                biModel.ContextMenuCollection_Group = biModel.GetMenuItemsGroup(biModel);

                                            }));
                                            // The child is added right after its delegate is
                                            // handed off, so the list order follows the query
                                            // order however the delegate is scheduled.
                                            TreeViewModelItems.Add(biModel);

                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // The SOAP fault is logged twice, once through the static ConvertToString and once
                // through the helper instance's ToString. Each write sits in its own try, so a
                // logging failure cannot escape the catch. Nothing is rethrown, and the caller
                // still gets the partial list.
                var soapEx = new Selvivik.Common.Helper.SoapExceptionHelper(ex);

                try
                {
                    Logger4Net.Write(LogLevel.Error, Selvivik.Common.Helper.SoapExceptionHelper.ConvertToString(ex));
                }
                catch (Exception excep)
                { }

                try
                {
                    Logger4Net.Write(LogLevel.Error, soapEx.ToString());
                }
                catch (Exception excep)
                { }
            }
            catch (Exception ex)
            {
                // Any other exception is logged and swallowed here. That includes a second failed
                // BiLookup search or a null item property in ConvertItemInfoToBIModel.
                Logger4Net.WriteException(ex);
            }

            return TreeViewModelItems;
        }

        /// <summary>
        /// Maps one query result to a BIModel. It returns null when BiLookup has no entry for the
        /// item's class and no fallback entry with a non-empty Type. model is the parent connection
        /// model, used for the children check, the version lookup and the inheritance of version
        /// children.
        /// </summary>
        private BIModel ConvertItemInfoToBIModel(BIModel model, string path, cognosdotnet_10_2.baseClass item)
        {
            BIModel bimodel = null;
            BILookup biLookup = null;

            //Lookup type and icon for entry type

            try
            {
                // The item's class value is lowercased and trimmed before being compared with
                // Signature, so signatures must be stored in lower case, e.g. a class of report
                // matches Signature "report". If this throws, the identical search runs again in
                // the catch. A second exception leaves this method and ends GetBIModelChildren's
                // item loop through its general catch.
                biLookup = BiLookup
                    .Where(l => l.Signature.Equals(item.objectClass.value.ToString().ToLower().Trim()))
                    .FirstOrDefault();
            }
            catch
            {
                biLookup = BiLookup
                   .Where(l => l.Signature.Equals(item.objectClass.value.ToString().ToLower().Trim()))
                   .FirstOrDefault();
            }

            // The entry whose Signature is the empty string acts as the default for classes that
            // have no entry of their own.
            if (biLookup == null)
            {
                biLookup = BiLookup
                    .Where(l => l.Signature.Equals(string.Empty))
                    .FirstOrDefault();
            }

            // An entry with a null or empty Type suppresses the item entirely, which is how a
            // class is kept out of the tree.
            if (biLookup != null && !string.IsNullOrEmpty(biLookup.Type))
            {
                // defaultName, searchPath and storeID are dereferenced directly, so an item
                // lacking any of them throws here.
                bimodel = new BIModel
                {
                    Name = item.defaultName.value.ToString(),
                    Image = biLookup.Image,
                    Type = biLookup.Type,
                    Paths = item.searchPath.value.ToString(),
                    ModelType = biLookup.ModelType,
                    sap_item_CUID = item.storeID.value.Value.ToString()
                };
                // CheckIfChildrenExists runs once for every item converted, on top of the query
                // that listed the item.
                bimodel.HasChildren = CheckIfChildrenExists(model, bimodel);
                bool CheckForReportVersions_Cognos = false;
                // Read again for every item. Only a value bool.TryParse accepts, such as "true" or
                // "True", turns the version lookup on; anything else leaves it false.
                bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CheckForReportVersions_Cognos"].ToString(), out CheckForReportVersions_Cognos);
                // The Type comparison ignores case through ToUpper, e.g. a lookup Type of "Report"
                // qualifies.
                if (CheckForReportVersions_Cognos && bimodel.Type.ToUpper() == "REPORT")
                {
                    // Each key of the returned dictionary becomes a child's name and its value the
                    // child's Paths. With two entries, the report gets two children, both sharing
                    // the report's image, type, model type and store id.
                    Dictionary<string, string> Versions = GetReportDocumentVersions(model, bimodel.Paths, bimodel.sap_item_CUID, "HTML");
                    foreach (KeyValuePair<string, string> version in Versions)
                    {
                        var childrenData = new BIModel
                        {
                            Name = version.Key.ToString(),
                            Image = biLookup.Image,
                            Type = biLookup.Type,
                            Paths = version.Value.ToString(),
                            ModelType = biLookup.ModelType,
                            sap_item_CUID = bimodel.sap_item_CUID
                        };
                        // Version children inherit from the parent connection model, not from
                        // bimodel. bimodel itself is inherited by the caller after this method
                        // returns.
                        childrenData.Inherit(model);
                        // Menu building for each version child is handed to ApplicationDispatcher
                        // the same way as for top-level items.
                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            childrenData.ContextMenuCollection = childrenData.GetMenuItems(childrenData);
                            childrenData.ContextMenuCollection_Group = childrenData.GetMenuItemsGroup(childrenData);
                        });
                        bimodel.Children.Add(childrenData);

                    }
                }
                // creationTime is dereferenced directly, so it must remain among the requested
                // properties.
                bimodel.CreatedDate = item.creationTime.value;
                // Joins owner and creation date into a two-line tooltip separated by CR LF.
                bimodel.ToolTip = "Owner: " + bimodel.Owner + "\r\nCreated Date: " + bimodel.CreatedDate;
            }

            return bimodel;

        }

        /// <summary>
        /// Returns the default name of the item whose search path equals one of the '|'-separated
        /// paths in r_path, compared after trimming and without regard to case. It finds that item
        /// by listing the children of each path's parent and scanning for the exact path. An empty
        /// r_path, no match or any exception all give an empty string.
        /// </summary>
        public string GetReportName(BIModel model, string r_path)
        {
            string reportName = string.Empty;
            try
            {
                // Same process-wide settings and configuration reads as in GetBIModelChildren,
                // with the same seconds-to-milliseconds conversion.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls |
                                                                  SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                int paramValue1 = 100;

                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out paramValue1);
                paramValue1 = paramValue1 * 1000;
                System.Net.ServicePointManager.MaxServicePointIdleTime = paramValue1;

                // Open Cookie in Selenium to Get Actual Cookie for Cognos
                CookieContainer cookieContainer = new CookieContainer();
                if (((model.BI_Conn_Type != BIConnectionType.WebServices) && (model.BI_Conn_Type != BIConnectionType.JavaWebServices)))
                {
                    if (((model.BI_Conn_Type == BIConnectionType.Selenium) || (model.BI_Conn_Type == BIConnectionType.OpenWindow)))
                    {
                        var timeout = 0.00;
                        Cookie_Container.CheckSeleniumConnection(model, true, ref timeout);
                    }
                }
                var service = new cognosdotnet_10_2.contentManagerService1();
                // set the URL
                service.Url = model.Url;
                int timeOut = 0;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeOut);
                service.Timeout = timeOut * 1000;
                cognosdotnet_10_2.searchPathSingleObject path = new cognosdotnet_10_2.searchPathSingleObject();
                path.Value = "~";

                cognosdotnet_10_2.biBusHeader biBusHeader = new cognosdotnet_10_2.biBusHeader();
                cognosdotnet_10_2.cookieVar[] cookieVars = new cognosdotnet_10_2.cookieVar[1];
                cookieVars[0] = new cognosdotnet_10_2.cookieVar();
                cookieVars[0].name = "cam_passport";
                cookieVars[0].value = model.SessionId;
                cognosdotnet_10_2.hdrSession headerSession = new cognosdotnet_10_2.hdrSession();
                headerSession.cookieVars = cookieVars;
                biBusHeader.hdrSession = headerSession;

                // The cached header wins here too, so model.SessionId is only sent when no header
                // is cached for model.Id.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                      service.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                      service.biBusHeaderValue = biBusHeader;
                }


                if (model.Additional_cookie != null)
                {
                    // As in GetBIModelChildren, Additional_url must parse as an absolute URI, or
                    // the exception is logged and an empty name is returned.
                    var cookie = new cognosdotnet_10_2.setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];

                    // add headers from connection for logging in
                    int j = 0;
                    foreach (Cookie cook in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        cookie[j] = new cognosdotnet_10_2.setCookieVar();
                        cookie[j].domain = cook.Domain;
                        cookie[j].name = cook.Name;
                        cookie[j].path = cook.Path;
                        cookie[j].value = cook.Value;
                        j++;
                    }
                    service.biBusHeaderValue.hdrSession.setCookieVars = cookie;
                }

                // specify the properties from schema that you want.
                cognosdotnet_10_2.propEnum[] props = {cognosdotnet_10_2.propEnum.searchPath,
                    cognosdotnet_10_2.propEnum.defaultName,
                    cognosdotnet_10_2.propEnum.className,
                    cognosdotnet_10_2.propEnum.owner,
                    cognosdotnet_10_2.propEnum.OwnerUI,
                    cognosdotnet_10_2.propEnum.modelType,
                    cognosdotnet_10_2.propEnum.specification,
                    cognosdotnet_10_2.propEnum.classifications,
                    cognosdotnet_10_2.propEnum.modelFile,
                    cognosdotnet_10_2.propEnum.modificationTime,
                    cognosdotnet_10_2.propEnum.upgradeMarkers,
                    cognosdotnet_10_2.propEnum.storeID,
                    cognosdotnet_10_2.propEnum.queryNames,
                    cognosdotnet_10_2.propEnum.query,
                    cognosdotnet_10_2.propEnum.creationTime,
                    cognosdotnet_10_2.propEnum.xrefObjectId,
                    cognosdotnet_10_2.propEnum.universeId,
                    cognosdotnet_10_2.propEnum.processId,
                    cognosdotnet_10_2.propEnum.derivedFromObjectIds,
                    cognosdotnet_10_2.propEnum.pluginId,
                    cognosdotnet_10_2.propEnum.pluginDataSrcConnectionString,
                    cognosdotnet_10_2.propEnum.packageType,
                    cognosdotnet_10_2.propEnum.packageURL};

                if (service != null)
                {
                    cognosdotnet_10_2.sort[] sort = { new cognosdotnet_10_2.sort() };
                    sort[0].order = cognosdotnet_10_2.orderEnum.ascending;
                    sort[0].propName = cognosdotnet_10_2.propEnum.defaultName;

                    // With several paths, a later path with no match does not clear a name found
                    // for an earlier one. The result is the last match across all paths.
                    if (!string.IsNullOrEmpty(r_path))
                    {
                        foreach (string r_path1 in r_path.Split('|'))
                        {
                            var path1 = Path.GetDirectoryName(r_path1).Replace('\\', '/') + "/*";

                            cognosdotnet_10_2.searchPathMultipleObject QuestaSearchPath = new cognosdotnet_10_2.searchPathMultipleObject();
                            QuestaSearchPath.Value = path1;

                            // Lists all siblings of the target, sorted by name. The target is then
                            // picked out by comparing full search paths rather than names.
                            cognosdotnet_10_2.baseClass[] items = service.query(QuestaSearchPath, props, sort, new cognosdotnet_10_2.queryOptions());
                            if (items != null)
                            {
                                foreach (var item in items)
                                {
                                    // The compare uses the current r_path1, so each
                                    // '|'-separated path is matched on its own; the last
                                    // matching item wins, and no match leaves the result
                                    // empty.
                                    if (r_path1.ToString().Trim().ToUpper() == item.searchPath.value.ToString().Trim().ToUpper())
                                    {
                                        reportName = item.defaultName.value.ToString();
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // Reset so that a name matched on an earlier path before the fault is not
                // returned.
                reportName = string.Empty;
                var soapEx = new Selvivik.Common.Helper.SoapExceptionHelper(ex);

                try
                {
                    Logger4Net.Write(LogLevel.Error, Selvivik.Common.Helper.SoapExceptionHelper.ConvertToString(ex));
                }
                catch (Exception excep)
                { }

                try
                {
                    Logger4Net.Write(LogLevel.Error, soapEx.ToString());
                }
                catch (Exception excep)
                { }
            }
            catch (Exception ex)
            {
                // Same reset for any other failure, such as a null parent path from
                // GetDirectoryName.
                reportName = string.Empty;
                Logger4Net.WriteException(ex);
            }
            return reportName;
        }
        /// <summary>
        /// Same lookup as GetReportName, but returns the matching item's storeID value as a string
        /// instead of its name; the result variable keeps the name reportName. An empty r_path, no
        /// match or any failure gives an empty string.
        /// </summary>
        public string GetInfoObjectCUID(BIModel model, string r_path)
        {
            string reportName = string.Empty;
            try
            {
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls |
                                                                  SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                int paramValue1 = 100;

                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out paramValue1);
                paramValue1 = paramValue1 * 1000;
                System.Net.ServicePointManager.MaxServicePointIdleTime = paramValue1;

                // Open Cookie in Selenium to Get Actual Cookie for Cognos
                CookieContainer cookieContainer = new CookieContainer();
                if (((model.BI_Conn_Type != BIConnectionType.WebServices) && (model.BI_Conn_Type != BIConnectionType.JavaWebServices)))
                {
                    if (((model.BI_Conn_Type == BIConnectionType.Selenium) || (model.BI_Conn_Type == BIConnectionType.OpenWindow)))
                    {
                        var timeout = 0.00;
                        Cookie_Container.CheckSeleniumConnection(model, true, ref timeout);
                    }
                }
                var service = new cognosdotnet_10_2.contentManagerService1();
                // set the URL
                service.Url = model.Url;
                int timeOut = 0;
                // Timeout handling matches the other methods: seconds from configuration,
                // converted to milliseconds, 0 when unparseable.
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeOut);
                service.Timeout = timeOut * 1000;
                cognosdotnet_10_2.searchPathSingleObject path = new cognosdotnet_10_2.searchPathSingleObject();
                path.Value = "~";

                cognosdotnet_10_2.biBusHeader biBusHeader = new cognosdotnet_10_2.biBusHeader();
                cognosdotnet_10_2.cookieVar[] cookieVars = new cognosdotnet_10_2.cookieVar[1];
                cookieVars[0] = new cognosdotnet_10_2.cookieVar();
                cookieVars[0].name = "cam_passport";
                cookieVars[0].value = model.SessionId;
                cognosdotnet_10_2.hdrSession headerSession = new cognosdotnet_10_2.hdrSession();
                headerSession.cookieVars = cookieVars;
                biBusHeader.hdrSession = headerSession;

                // A cached header for model.Id replaces the one built with the current SessionId,
                // as in the other two methods.
                if (biBusHeaderValue.ContainsKey(model.Id.ToString()))
                {
                      service.biBusHeaderValue = biBusHeaderValue[model.Id.ToString()];
                }
                else
                {
                      service.biBusHeaderValue = biBusHeader;
                }

                if (model.Additional_cookie != null)
                {
                    var cookie = new cognosdotnet_10_2.setCookieVar[model.Additional_cookie.GetCookies(new Uri(model.Additional_url)).Count];

                    // add headers from connection for logging in
                    int j = 0;
                    foreach (Cookie cook in model.Additional_cookie.GetCookies(new Uri(model.Additional_url)))
                    {
                        cookie[j] = new cognosdotnet_10_2.setCookieVar();
                        cookie[j].domain = cook.Domain;
                        cookie[j].name = cook.Name;
                        cookie[j].path = cook.Path;
                        cookie[j].value = cook.Value;
                        j++;
                    }
                    service.biBusHeaderValue.hdrSession.setCookieVars = cookie;
                }

                // specify the properties from schema that you want.
                cognosdotnet_10_2.propEnum[] props = {cognosdotnet_10_2.propEnum.searchPath,
                    cognosdotnet_10_2.propEnum.defaultName,
                    cognosdotnet_10_2.propEnum.className,
                    cognosdotnet_10_2.propEnum.owner,
                    cognosdotnet_10_2.propEnum.OwnerUI,
                    cognosdotnet_10_2.propEnum.modelType,
                    cognosdotnet_10_2.propEnum.specification,
                    cognosdotnet_10_2.propEnum.classifications,
                    cognosdotnet_10_2.propEnum.modelFile,
                    cognosdotnet_10_2.propEnum.modificationTime,
                    cognosdotnet_10_2.propEnum.upgradeMarkers,
                    cognosdotnet_10_2.propEnum.storeID,
                    cognosdotnet_10_2.propEnum.queryNames,
                    cognosdotnet_10_2.propEnum.query,
                    cognosdotnet_10_2.propEnum.creationTime,
                    cognosdotnet_10_2.propEnum.xrefObjectId,
                    cognosdotnet_10_2.propEnum.universeId,
                    cognosdotnet_10_2.propEnum.processId,
                    cognosdotnet_10_2.propEnum.derivedFromObjectIds,
                    cognosdotnet_10_2.propEnum.pluginId,
                    cognosdotnet_10_2.propEnum.pluginDataSrcConnectionString,
                    cognosdotnet_10_2.propEnum.packageType,
                    cognosdotnet_10_2.propEnum.packageURL};

                if (service != null)
                {
                    cognosdotnet_10_2.sort[] sort = { new cognosdotnet_10_2.sort() };
                    sort[0].order = cognosdotnet_10_2.orderEnum.ascending;
                    sort[0].propName = cognosdotnet_10_2.propEnum.defaultName;

                    if (!string.IsNullOrEmpty(r_path))
                    {
                        foreach (string r_path1 in r_path.Split('|'))
                        {
                            // The parent path is derived exactly as in GetReportName, with the
                            // same handling of backslashes and root paths.
                            var path1 = Path.GetDirectoryName(r_path1).Replace('\\', '/') + "/*";

                            cognosdotnet_10_2.searchPathMultipleObject QuestaSearchPath = new cognosdotnet_10_2.searchPathMultipleObject();
                            QuestaSearchPath.Value = path1;

                            cognosdotnet_10_2.baseClass[] items = service.query(QuestaSearchPath, props, sort, new cognosdotnet_10_2.queryOptions());
                            if (items != null)
                            {
                                foreach (var item in items)
                                {
                                    // Same per-path match as in GetReportName; the last matching
                                    // item's store id is returned, and no match leaves the result
                                    // empty.
                                    if (r_path1.ToString().Trim().ToUpper() == item.searchPath.value.ToString().Trim().ToUpper())
                                    {
                                        // storeID.value.Value is dereferenced directly. storeID is
                                        // among the requested props, and across several paths the
                                        // last match wins.
                                        reportName = item.storeID.value.Value.ToString();
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // Cleared so that a store id matched on an earlier path is not returned after a
                // fault.
                reportName = string.Empty;
                var soapEx = new Selvivik.Common.Helper.SoapExceptionHelper(ex);

                try
                {
                    Logger4Net.Write(LogLevel.Error, Selvivik.Common.Helper.SoapExceptionHelper.ConvertToString(ex));
                }
                catch (Exception excep)
                { }

                try
                {
                    Logger4Net.Write(LogLevel.Error, soapEx.ToString());
                }
                catch (Exception excep)
                { }
            }
            catch (Exception ex)
            {
                // Same reset for non-SOAP failures before the exception is logged.
                reportName = string.Empty;
                Logger4Net.WriteException(ex);
            }
            return reportName;
        }

    }
}
