/*
 * Lists Tableau workbooks through the Tableau REST API and turns each one into a BIModel document
 * that sits under the caller's path. Search_Workbooks first sets process-wide ServicePointManager
 * options and replaces the session if IsSessionAlive reports it dead. It then requests one page at
 * a time, authenticated by the model's session token and cookie container. Each response goes to
 * ParseTableauPagination for the total count and to ParseTableauObjectsSites for the items.
 * ConvertItemInfoToBIModel converts each item, which then copies user, site, project and path data
 * from the parent model. Exceptions are logged and the list gathered so far is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System.Web.Services.Protocols;


namespace Selvivik.Data
{
	public partial class TableauServiceContext
	{
       /// <summary>
       /// Requests are made only when model.Paths is non-empty and ModelType is TableauView; any
       /// other model returns an empty list. A non-empty filterexpression is placed as-is inside
       /// the name:in:[...] filter.
       /// </summary>
       public List<BIModel> Search_Workbooks(BIModel model, string filterexpression = "")
        {
            List<BIModel> lstModel = new List<BIModel>();
            try
            {                
                // These ServicePointManager properties are static, so they apply to every later
                // request in the process, not just this search.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int SPIdleTime = 100;
                // When the setting does not parse, int.TryParse writes 0 into SPIdleTime, so the
                // initial 100 is lost and the idle time becomes 0 ms.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out SPIdleTime);
                ServicePointManager.MaxServicePointIdleTime = SPIdleTime * 1000;
                int sTimeOut = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out sTimeOut);

                // A dead session's token and cookies are cleared before CreateSessionIdwithSite
                // runs, so the requests below carry only the new session's values.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;                    
                    model.SessionId = CreateSessionIdwithSite(model, false);
                }
                // Keeps the text before the first "auth" in the sign-in URL, so
                // "base/api/auth/signin" yields "base/api/", and "sites/..." is appended to it.
                string hostUrl = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                string url = string.Empty;
                if (!string.IsNullOrEmpty(model.Paths) && model.ModelType == BIModelType.TableauView)
                {
                    List<BIModel> lstmodels = new List<BIModel>();
                    int PageSize = 1000;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out PageSize);
                    int PageCount = 0;
                    // A missing or unparsable TableauPageCount leaves PageCount at 0, so the loop
                    // never runs and no workbooks are fetched.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out PageCount);
                    // Starting at 1000 lets the first page pass the check below. After each
                    // response the value is the server's reported total.
                    int Total_Items = 1000;
                    for (int iPageNo = 0; iPageNo < PageCount; iPageNo++)
                    {
                        // With PageSize 1000 and a total of 2500, pages at offsets 0, 1000 and
                        // 2000 are fetched and offset 3000 stops the loop. With a total of exactly
                        // 2000, offset 2000 still passes, and the empty page that comes back ends
                        // the loop at the count check.
                        if (Total_Items < iPageNo * PageSize)
                        {
                            break;
                        }                    
                        if (string.IsNullOrEmpty(filterexpression))
                        {
                            // pageNumber is 1-based, hence iPageNo + 1. Without a filter, the
                            // request lists the workbooks of the given user. With a filter, it
                            // queries the whole site by name.
                            url = hostUrl + "sites/" + model.SiteId + "/users/" + model.Tab_UserId + "/workbooks?pageSize=" + PageSize + "&pageNumber=" + (iPageNo + 1);
                        }
                        else
                        {
                            url = hostUrl + "sites/" + model.SiteId + "/workbooks?filter=name:in:[" + filterexpression + "]" + "&pageSize=" + PageSize + "&pageNumber=" + (iPageNo + 1);
                        }
                        Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);   //.NET Framework 4.5 or higher standard

                        try
                        {
                            string strNetWorkCredentials = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            // An unknown NetworkCredentialsType makes Enum.Parse throw. The catch
                            // below logs it, and the request is sent without explicit credentials.
                            NetWorkConnectionType ntType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), strNetWorkCredentials);
                            if (ntType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                            {
                                request.Credentials = CredentialCache.DefaultCredentials;
                            }
                            if (ntType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                            {
                                request.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }
                            if (ntType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                            {
                                string usr = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string pwd = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string strDomain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                request.Credentials = new NetworkCredential(usr, pwd, strDomain);
                            }
                        }
                        catch (Exception ex) { Logger4Net.WriteException(ex); }

                        request.Method = "GET";
                        request.Accept = "*/*";
                        request.Timeout = sTimeOut * 1000; // This  value is in milliseconds, so 1000 here = 1 second
                        request.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        bool autoRedirect = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out autoRedirect);
                        request.AllowAutoRedirect = autoRedirect;
                        if (autoRedirect)
                        {
                            request.AllowAutoRedirect = autoRedirect;
                            int MaxRedirects = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaxRedirects);
                            request.MaximumAutomaticRedirections = MaxRedirects;
                        }

                        bool enableKeepAlive = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out enableKeepAlive);
                        request.KeepAlive = enableKeepAlive;
                        // Tableau authenticates REST calls by the X-Tableau-auth token, and the
                        // cookie container carries cookies from session creation.
                        request.Headers.Add("X-Tableau-auth", model.SessionId);
                        request.CookieContainer = model.Additional_cookie;                        
                        string result;
                        // A failed status or a timeout throws here. The outer catch then ends all
                        // paging and returns only the pages already converted.
                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))   //.NET Framework 4.5 or higher standard
                        {
                            result = reader.ReadToEnd();
                        }
                        Logger4Net.Write(LogLevel.Debug, result);

                        Total_Items = ParseTableauPagination(result);
                        // An empty page means there is nothing more to read, so paging stops even
                        // if the reported total suggests more.
                        List<BIModel> _lstModel = ParseTableauObjectsSites(result, "");

                        if (_lstModel.Count <= 0)
                        {
                            break;
                        }
                        lstmodels.AddRange(_lstModel);
                    
                        foreach (BIModel _model in _lstModel)
                        {
                            // Items that ConvertItemInfoToBIModel cannot convert come back null
                            // and are skipped.
                            BIModel biModel = ConvertItemInfoToBIModel(url, _model);
                            if (biModel != null)
                            {
                                biModel.Inherit(model);
                                biModel.Tab_UserId = model.Tab_UserId;
                                biModel.SiteId = model.SiteId;
                                biModel.Project_Id = _model.Project_Id;
                                biModel.Project_Name = _model.Project_Name;
                                // The workbook id is taken from the parsed item's sap_item_CUID.
                                biModel.Workbook_id = _model.sap_item_CUID;
                                // The child path is the parent path plus the workbook name, so a
                                // parent "/Reports" and workbook "Sales" give "/Reports/Sales".
                                biModel.Paths = model.Paths + "/" + biModel.Name;
                                // This changes the caller's own model: an empty content URL
                                // becomes "/" and stays that way after the method returns.
                                if (model.tableau_content_url.Equals(string.Empty))
                                {
                                    model.tableau_content_url = "/";
                                }
                                biModel.tableau_content_url = model.tableau_content_url + "/" + _model.tableau_content_url;
                                // Each converted workbook is retyped as a Document, even though
                                // the parent was a TableauView.
                                biModel.ModelType = BIModelType.Document;
                                lstModel.Add(biModel);
                            }
                        }
                    }
                   
                }
               
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so callers cannot tell a failure from an
                // empty result except by the log.
                Logger4Net.WriteException(ex);
            }
            return lstModel;
        }
	}
}
