/*
 * Finds report entries by caption inside configured catalog folders and collects them, with their
 * direct children, as BICategory records. LoadCategiores walks the folders on a pool thread.
 * GetCatalogSubItems lists one folder level per call through the 10G or 12C web catalog service,
 * and ReadCategory fills in each entry's catalog XML. Every GetCatalogSubItems call checks the
 * session and resets process-wide ServicePointManager options before contacting the server, so one
 * search makes several round trips.
 */
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Threading.Tasks;

namespace Selvivik.Data
{
    public partial class BIServiceContext
    {
        /// <summary>
        /// Looks in the connection's catalog folders (model.Paths, split on "|") for the entries
        /// whose caption is reportName and lists the items directly under each. Every entry and
        /// item becomes a BICategory carrying its catalog XML as the server returns it. Server
        /// faults are raised to the caller.
        /// </summary>
        public async Task<List<BICategory>> LoadCategiores(BIModel model, string reportName)
        {
            // Task.Run moves the blocking web-service calls off the caller's thread.
            return await Task.Run(() =>
            {
                List<BICategory> categories = new List<BICategory>();
                // A null Paths gives no folders and an empty list; empty segments are dropped, so
                // A||B yields A and B.
                foreach (string folder in (model.Paths ?? string.Empty).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // The caption must equal reportName exactly, by ordinal case-sensitive
                    // comparison; each match becomes its own root, so duplicate captions give
                    // duplicate roots.
                    foreach (Tuple<string, string> entry in GetCatalogSubItems(model, folder).Where(i => i.Item2 == reportName))
                    {
                        BICategory root = ReadCategory(model, entry, folder);
                        categories.Add(root);
                        // Only one level below each root is listed, and children of children are
                        // not searched. Each child is added after its root in the result, and its
                        // path is also recorded in root.childItems.
                        foreach (Tuple<string, string> item in GetCatalogSubItems(model, root.path))
                        {
                            root.childItems.Add(item.Item1);
                            categories.Add(ReadCategory(model, item, root.path));
                        }
                    }
                }
                return categories;
            });
        }

        /// <summary>
        /// Item1 is the catalog path and Item2 the caption, as GetCatalogSubItems builds them.
        /// </summary>
        private BICategory ReadCategory(BIModel model, Tuple<string, string> item, string parentPath)
        {
            BICategory category = new BICategory() { path = item.Item1, name = item.Item2, parentPath = parentPath };
            if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
            {
                Service_10G.CatalogObject catalogObject = GetCatalogObject_10G(model, item.Item1);
                // A missing catalog object leaves an empty string instead of null.
                category.catalogObject = catalogObject != null ? catalogObject.catalogObject : string.Empty;
            }
            else
            {
                Service_12C.CatalogObject catalogObject = GetCatalogObject_11G(model, item.Item1);
                category.catalogObject = catalogObject != null ? catalogObject.catalogObject : string.Empty;
            }
            return category;
        }

        /// <summary>Path and caption of each folder or object directly under path in the web catalog.</summary>
        private List<Tuple<string, string>> GetCatalogSubItems(BIModel model, string path)
        {
            List<Tuple<string, string>> items = new List<Tuple<string, string>>();
            string biurl = model.Url.Split('?').FirstOrDefault();
            // Same session renewal as in LoadAccountDetails: fields are cleared and a new id is
            // created when the current session is not alive.
            if (!IsSessionAlive(model))
            {
                model.SessionId = string.Empty;
                model.Cookie = null;
                model.Additional_cookie = null;
                model.wSession = null;
                model.SessionId = CreateSessionId(model);
            }
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            // These are static settings for the whole process and are reapplied on every listing.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            int MaxServicePointIdleTime = 100;
            // Same idle-time handling as LoadAccountDetails, but read with a literal key; a failed
            // parse leaves 0.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
            ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
            CookieContainer cookie = null;
            // The connection types handled here are SiteMinder, Browser and GuiBased; any other
            // type leaves cookie null, so the proxy keeps its default container.
            if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
            {
                Cookie_Container.CreateSiteMinderCookie(model, true);
                cookie = DuplicateCookieChecker(model);
            }
            else if (model.BI_Conn_Type == BIConnectionType.Browser)
            {
                Cookie_Container.CreateBrowserBasedCookie(model);
                cookie = DuplicateCookieChecker(model);
            }
            else if (model.BI_Conn_Type == BIConnectionType.GuiBased)
            {
                double currentConnTimeOut = 0;
                Cookie_Container.CheckSeleniumConnection(model, ref currentConnTimeOut);
                cookie = DuplicateCookieChecker(model);
            }
            Logger4Net.Write(LogLevel.Debug, "Getting categories for path :" + path);
            if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
            {
                var service = new Service_10G.WebCatalogService(biurl);
                service.AllowAutoRedirect = true;
                if (cookie != null)
                {
                    service.CookieContainer = cookie;
                }
                // A null result is replaced by an empty array, so the loop adds nothing; only
                // Folder and Object items are kept.
                foreach (var item in service.getSubItems(path, "**", true, parameters_10G, model.SessionId) ?? new Service_10G.ItemInfo[0])
                {
                    if (item.type == Service_10G.ItemInfoType.Folder || item.type == Service_10G.ItemInfoType.Object)
                    {
                        items.Add(Tuple.Create(item.path, item.caption));
                    }
                }
            }
            else
            {
                var service = new Service_12C.WebCatalogService(biurl);
                service.AllowAutoRedirect = true;
                if (cookie != null)
                {
                    service.CookieContainer = cookie;
                }
                foreach (var item in service.getSubItems(path, "**", true, parameters_12C, model.SessionId) ?? new Service_12C.ItemInfo[0])
                {
                    if (item.type == Service_12C.ItemInfoType.Folder || item.type == Service_12C.ItemInfoType.Object)
                    {
                        items.Add(Tuple.Create(item.path, item.caption));
                    }
                }
            }
            return items;
        }
    }
}
