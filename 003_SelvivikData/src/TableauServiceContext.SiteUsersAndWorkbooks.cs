/*
 * Talks to the Tableau Server REST API for one site. It fetches the site's users and groups into
 * cached lists. It downloads workbook content, either current or a given revision, and returns the
 * .twb XML text. It also fetches workbook permissions and revision lists as raw XML. Every request
 * builds its base address from the part of the model's REST URL before "auth", sends the model's
 * session token in the X-Tableau-auth header, and reads its timeout and user agent from shared
 * configuration. WorkbookRevisions turns revision XML into a DataTable.
 */
#region Using Directives

#region .Net Core
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Schema;
#endregion .Net Core

#region Selvivik
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Entities;
#endregion Selvivik
#endregion

namespace Selvivik.Data
{
  public partial class TableauServiceContext
  {
    #region Private methods
    /// <summary>
    /// Splits both paths on '/' and compares them level by level, ignoring case. It returns true
    /// when each level of sourcePath matches the same level of targetPath, and an empty sourcePath
    /// also gives true. For example, "A/B" against "a/b/c" compares two levels, both match, and the
    /// result is true. "A/X" against the same target gives false at the second level.
    /// </summary>
    private bool CanLoadChildren(string modelType, string sourcePath, string targetPath)
    {
      List<string> targetLevels = sourcePath.Split('/').ToList();
      List<string> parentLevels = targetPath.Split('/').ToList();
      bool haveSamePath = true;
      if (!string.IsNullOrEmpty(sourcePath) && targetLevels.Count <= parentLevels.Count)
      {
        for (int i = 0; i < targetLevels.Count; i++)
        {
          var sameLevel = targetLevels[i].Equals(parentLevels[i], StringComparison.InvariantCultureIgnoreCase);
          // Once a level differs, the flag stays false. One mismatch anywhere therefore decides
          // the result, even though the loop keeps running.
          if (sameLevel && haveSamePath != false)
          {
            haveSamePath = true;
          }
          else
          {
            haveSamePath = false;
          }
        }
      }
      return haveSamePath;
    }

    /// <summary>
    /// The arrays count as equal when they are the same reference, which includes both being null.
    /// Otherwise they must have the same length and equal elements at each index under T's default
    /// comparer. One null and one non-null array gives false.
    /// </summary>
    private bool ArraysEqual<T>(T[] first, T[] second)
    {
      if (ReferenceEquals(first, second))
        return true;

      if (first == null || second == null)
        return false;

      if (first.Length != second.Length)
        return false;

      EqualityComparer<T> comparer = EqualityComparer<T>.Default;
      for (int i = 0; i < first.Length; i++)
      {
        if (!comparer.Equals(first[i], second[i])) return false;
      }
      return true;
    }
    #endregion Private methods

    #region Public Methods
    /// <summary>
    /// Cached site users. LoadUsersForSite queries the server only while this is null, so setting
    /// it to null forces the next load to fetch again.
    /// </summary>
    public List<OBIEEAccounts> SiteUsersCollection
    {
      get
      {
        return _siteUsersCollection;
      }
      set
      {
        _siteUsersCollection = value;
      }
    }

    /// <summary>
    /// Cached site groups, filled by LoadGroupsForSite under the same rule: only while the list is
    /// null.
    /// </summary>
    public List<OBIEEAccounts> SiteGroupsCollection
    {
      get
      {
        return _siteGroupsCollection;
      }
      set
      {
        _siteGroupsCollection = value;
      }
    }

    /// <summary>
    /// Loads the users only when nothing is cached. If the session is no longer alive, it first
    /// clears the session id, both cookies and wSession, then asks CreateSessionIdwithSite for a
    /// new id, so the request carries a fresh token.
    /// </summary>
    public void LoadUsersForSite(BIModel model, string siteid)
    {
      if (_siteUsersCollection == null)
      {
        // If sessionid not valid then sessionid will be empty 
        if (!IsSessionAlive(model))
        {
          model.SessionId = string.Empty;
          model.Cookie = null;
          model.Additional_cookie = null;
          model.wSession = null;
          model.SessionId = CreateSessionIdwithSite(model, false);
        }
        // Only the first page of up to 1000 users is requested; entries beyond that page are not
        // fetched.
        GetUsers(model, siteid, 1000, 1);
      }
    }

    /// <summary>
    /// Follows the same lazy pattern as LoadUsersForSite, including the session renewal, but for
    /// groups.
    /// </summary>
    public void LoadGroupsForSite(BIModel model, string siteid)
    {
      if (_siteGroupsCollection == null)
      {
        if (!IsSessionAlive(model))
        {
          model.SessionId = string.Empty;
          model.Cookie = null;
          model.Additional_cookie = null;
          model.wSession = null;
          model.SessionId = CreateSessionIdwithSite(model, false);
        }
        GetGroups(model, siteid, 1000, 1);
      }
    }

    /// <summary>
    /// Cuts SAP_Rest_Url at "auth" and keeps the first non-empty piece, so a value like
    /// base/auth/signin yields base/. It adds the groups path, sorted by name descending with the
    /// given page size and number. The parsed reply replaces SiteGroupsCollection entirely.
    /// </summary>
    private void GetGroups(BIModel model, string siteid, int pagesize = 1000, int pagenumber = 1)
    {
      int timeOut = 0;
      // If the configured timeout is not an integer, TryParse leaves timeOut at 0.
      int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeOut);
      StringBuilder urlToGetProperties = new StringBuilder(model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
      urlToGetProperties.Append($"sites/{ model.SiteId}/groups?sort=name:desc&pageSize={pagesize}&pageNumber={pagenumber}");
      string webUserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
      WebHeaderCollection objWebHeader = new WebHeaderCollection();
      objWebHeader.Add("X-Tableau-auth", model.SessionId);
      HttpWebUtility.Set_ServicePointManagerParams();
      dynamic httpResponse = HttpWebUtility.RaiseHttpRequest(urlToGetProperties.ToString(), "GET", "*/*", timeOut, webUserAgent, objWebHeader, model.Additional_cookie, "");
      using (var result = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8))
      {
        string xmlResponse = result.ReadToEnd();
        SiteGroupsCollection = ParseTableauUserOrGroup(model, timeOut, xmlResponse, OBIEEAccountType.CatalogGroups, "");
      }
    }

    /// <summary>
    /// Sends the same kind of request as GetGroups, but to the users endpoint, and stores the
    /// parsed reply in SiteUsersCollection.
    /// </summary>
    private void GetUsers(BIModel model, string siteid, int pagesize = 1000, int pagenumber = 1)
    {
      int timeOut = 0;
      int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeOut);
      StringBuilder urlToGetProperties = new StringBuilder(model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
      urlToGetProperties.Append($"sites/{model.SiteId}/users?sort=name:desc&pageSize={pagesize}&pageNumber={pagenumber}");
      string webUserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
      WebHeaderCollection objWebHeader = new WebHeaderCollection();
      objWebHeader.Add("X-Tableau-auth", model.SessionId);
      HttpWebUtility.Set_ServicePointManagerParams();
      dynamic httpResponse = HttpWebUtility.RaiseHttpRequest(urlToGetProperties.ToString(), "GET", "*/*", timeOut, webUserAgent, objWebHeader, model.Additional_cookie, "");
      using (var result = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8))
      {
        string xmlResponse = result.ReadToEnd();
        SiteUsersCollection = ParseTableauUserOrGroup(model, timeOut, xmlResponse, OBIEEAccountType.CatalogGroups, "");
      }
    }

    /// <summary>
    /// Downloads a workbook's current content without extracts. It saves the download under
    /// TEMP/Workbook in the application directory with a GUID file name, then returns the .twb XML
    /// as text.
    /// </summary>
    public string GetWorkBookXml(BIModel model, string siteid, string workbookid)
    {
      HttpWebUtility.Set_ServicePointManagerParams();
      int timeOut = 0;
      int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeOut);
      StringBuilder urlToGetDownload = new StringBuilder(model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
      // With an empty workbookid nothing is appended, and the request goes to the bare base
      // address.
      if (!string.IsNullOrEmpty(workbookid))
      {
        urlToGetDownload.Append($"sites/{siteid}/workbooks/{workbookid}/content?includeExtract=False");
      }
      string webUserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
      WebHeaderCollection objWebHeader = new WebHeaderCollection();
      objWebHeader.Add("X-Tableau-auth", model.SessionId);
      using var httpResponse = (HttpWebResponse)HttpWebUtility.RaiseHttpRequest(urlToGetDownload.ToString(), "GET", "*/*", timeOut, webUserAgent, objWebHeader, model.Additional_cookie, "application/octet-stream");
      Stream responseStream = httpResponse.GetResponseStream();

      // The Content-Encoding header decides whether the body is wrapped in a gzip or deflate
      // decompressor before saving. Any other encoding is copied as received.
      if (httpResponse.ContentEncoding.ToLower().Contains("gzip"))
      {
        responseStream = new System.IO.Compression.GZipStream(responseStream, System.IO.Compression.CompressionMode.Decompress);
      }
      else if (httpResponse.ContentEncoding.ToLower().Contains("deflate"))
      {
        responseStream = new System.IO.Compression.DeflateStream(responseStream, System.IO.Compression.CompressionMode.Decompress);
      }
      string dirPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP", "Workbook");
      string path = string.Empty;
      // A packaged workbook is recognised when the headers' text contains ".twbx" in any case. It
      // is saved as a zip archive and extracted into a folder named after the same GUID.
      if (httpResponse.Headers.ToString().ToLower().Contains(".twbx"))
      {
        path = Path.Combine(dirPath, System.Guid.NewGuid().ToString() + ".twbx");
        // File.Create needs the folder to exist, so the folder is created when it is missing.
        if (!File.Exists(path) && !Directory.Exists(dirPath))
        {
          Directory.CreateDirectory(dirPath);
        }
        using (var fileStream = File.Create(path))
        {
          responseStream.CopyTo(fileStream);
        }

        string folderName = Path.GetFileNameWithoutExtension(path);
        folderName = Path.Combine(dirPath, folderName);

        System.IO.Compression.ZipFile.ExtractToDirectory(path, folderName);
        // Only the top level of the extracted folder is searched. The first .twb found becomes the
        // file read below.
        string[] subDirectories = Directory.GetFiles(folderName, "*.twb");
        if (subDirectories.Count() > 0)
        {
          path = subDirectories[0].ToString();
        }
      }
      else
      {
        // Any other download is treated as a plain .twb and written straight to disk.
        path = Path.Combine(dirPath, System.Guid.NewGuid().ToString() + ".twb");
        if (!File.Exists(path) && !Directory.Exists(dirPath))
        {
          Directory.CreateDirectory(dirPath);
        }
        using (var fileStream = File.Create(path))
        {
          responseStream.CopyTo(fileStream);
        }
      }
      string responseFromServer = File.ReadAllText(path, Encoding.UTF8);
      // A body containing "<ERROR" in any case is returned to the caller as an empty string
      // instead of the error text.
      if (responseFromServer.ToUpper().Contains("<ERROR"))
      {
        responseFromServer = string.Empty;
      }
      return responseFromServer;
    }
    
    /// <summary>
    /// Works like the three-argument overload, but can fetch a past revision. When is_current,
    /// trimmed, equals "false" in any case, the revisions/{revision}/content endpoint is used;
    /// otherwise the current content is downloaded.
    /// </summary>
    public string GetWorkBookXml(BIModel model, string siteid, string workbookid, string revision, string is_current)
    {
      HttpWebUtility.Set_ServicePointManagerParams();
      int timeOut = 0;
      int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeOut);
      StringBuilder urlToGetDownload = new StringBuilder(model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
      if (!string.IsNullOrEmpty(workbookid))
      {
        if (is_current.ToUpper().Trim() == "FALSE")
        {
          urlToGetDownload.Append($"sites/{siteid}/workbooks/{workbookid}/revisions/{revision}/content?includeExtract=False");
        }
        else
        {
          urlToGetDownload.Append($"sites/{siteid}/workbooks/{workbookid}/content?includeExtract=False");
        }
      }
      string webUserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
      WebHeaderCollection objWebHeader = new WebHeaderCollection();
      objWebHeader.Add("X-Tableau-auth", model.SessionId);
      using var httpResponse = (HttpWebResponse)HttpWebUtility.RaiseHttpRequest(urlToGetDownload.ToString(), "GET", "*/*", timeOut, webUserAgent, objWebHeader, model.Additional_cookie, "application/octet-stream");
      Stream responseStream = httpResponse.GetResponseStream();

      if (httpResponse.ContentEncoding.ToLower().Contains("gzip"))
      {
        responseStream = new System.IO.Compression.GZipStream(responseStream, System.IO.Compression.CompressionMode.Decompress);
      }
      else if (httpResponse.ContentEncoding.ToLower().Contains("deflate"))
      {
        responseStream = new System.IO.Compression.DeflateStream(responseStream, System.IO.Compression.CompressionMode.Decompress);
      }
      string dirPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP", "Workbook");
      // This overload always saves the download as .twbx and extracts it, without checking the
      // headers for a packaged workbook.
      string path = Path.Combine(dirPath, System.Guid.NewGuid().ToString() + ".twbx");
      if (!File.Exists(path) && !Directory.Exists(dirPath))
      {
        Directory.CreateDirectory(dirPath);
      }
      using (var fileStream = File.Create(path))
      {
        responseStream.CopyTo(fileStream);
      }

      string folderName = Path.GetFileNameWithoutExtension(path);
      folderName = Path.Combine(dirPath, folderName);

      System.IO.Compression.ZipFile.ExtractToDirectory(path, folderName);
      string[] subDirectories = Directory.GetFiles(folderName, "*.twb");
      if (subDirectories.Count() > 0)
      {
        path = subDirectories[0].ToString();
      }

      string responseFromServer = File.ReadAllText(path, Encoding.UTF8);
      if (responseFromServer.ToUpper().Contains("<ERROR"))
      {
        responseFromServer = string.Empty;
      }
      return responseFromServer;
    }
   
    /// <summary>
    /// Returns the raw permissions XML for a workbook, or an empty string when the reply contains
    /// an error element. pagesize and pagenumber go straight into the query string.
    /// </summary>
    public string GetWorkBookPermissions(BIModel model, string siteid, string workbookid, int pagesize = 1000, int pagenumber = 1)
    {
      StringBuilder urlToGetPermissions = new StringBuilder(model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
      if (!string.IsNullOrEmpty(workbookid))
      {
        urlToGetPermissions.Append($"sites/{siteid}/workbooks/{workbookid}/permissions?sort=name:desc&pageSize={pagesize}&pageNumber={pagenumber}");
      }
      int timeOut = 0;
      int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeOut);
      string webUserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
      WebHeaderCollection objWebHeader = new WebHeaderCollection();
      objWebHeader.Add("X-Tableau-auth", model.SessionId);
      HttpWebUtility.Set_ServicePointManagerParams();
      dynamic httpResponse = HttpWebUtility.RaiseHttpRequest(urlToGetPermissions.ToString(), "GET", "*/*", timeOut, webUserAgent, objWebHeader, model.Additional_cookie, "");
      string responseFromServer;
      using (var result = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8))
      {
        responseFromServer = result.ReadToEnd();
      }
      if (responseFromServer.ToUpper().Contains("<ERROR"))
      {
        responseFromServer = string.Empty;
      }
      return responseFromServer;
    }

    /// <summary>
    /// Returns the raw revision-list XML for a workbook, paged and error-checked the same way as
    /// GetWorkBookPermissions.
    /// </summary>
    public string GetWorkBookRevisions(BIModel model, string siteid, string workbookid, int pagesize = 1000, int pagenumber = 1)
    {
      StringBuilder urlToGetRevisions = new StringBuilder(model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
      if (!string.IsNullOrEmpty(workbookid))
      {
        urlToGetRevisions.Append($"sites/{siteid}/workbooks/{workbookid}/revisions?sort=name:desc&pageSize={pagesize}&pageNumber={pagenumber}");
      }
      int timeOut = 0;
      int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeOut);
      string webUserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
      WebHeaderCollection objWebHeader = new WebHeaderCollection();
      objWebHeader.Add("X-Tableau-auth", model.SessionId);
      HttpWebUtility.Set_ServicePointManagerParams();
      dynamic httpResponse = HttpWebUtility.RaiseHttpRequest(urlToGetRevisions.ToString(), "GET", "*/*", timeOut, webUserAgent, objWebHeader, model.Additional_cookie, "");
      string responseFromServer;
      using (var result = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8))
      {
        responseFromServer = result.ReadToEnd();
      }
      if (responseFromServer.ToUpper().Contains("<ERROR"))
      {
        responseFromServer = string.Empty;
      }
      return responseFromServer;
    }

    /// <summary>
    /// Reads the XML into a DataSet and returns its "revision" table, with columns inferred by
    /// DataSet.ReadXml. If parsing throws, the empty table created first is returned. If the XML
    /// has no revision element, the table lookup gives null.
    /// </summary>
    public DataTable WorkbookRevisions(string auditXml)
    {
      DataTable table = new DataTable();
      try
      {
        XmlReaderSettings settings = new XmlReaderSettings();
        // With no resolver, external resources are not fetched, and entity expansion is capped at
        // 1024 characters; inline DTDs are still parsed.
        settings.XmlResolver = null;
        settings.DtdProcessing = DtdProcessing.Parse;
        settings.ProhibitDtd = false;
        settings.MaxCharactersFromEntities = 1024;
        DataSet dataSet = new DataSet();
        using (XmlReader reader = XmlReader.Create(new StringReader(auditXml), settings))
        {
          dataSet.ReadXml(reader);
        }
        table = dataSet.Tables["revision"];
      }
      catch
      {
      }
      return table;
    }

    #endregion Public Methods
  }
}
