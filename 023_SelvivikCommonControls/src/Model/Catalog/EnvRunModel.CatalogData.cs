/*
 * Builds a Catalog_RunModel for one catalog object in a pre or post run and stores it in
 * PreRunModel or PostRunModel. For a "Post" run it branches on the BI software type. OBIEE fetches
 * a catalog object through a web-service version taken from the connection, Tableau looks the item
 * up on the server, and Power BI fetches report JSON and splits it into report settings, pages and
 * visuals. Each of the three parts (catalog XML, permissions, audit data) has a setting: when it
 * is off, the caller's bytes are copied in as Pass; when it is on, the data is fetched or handed
 * to CatalogXMLRun, Permissions_Run or Audit_Run. Audit_Run keeps supplied audit bytes and
 * otherwise reads them from the OBIEE catalog object. Failures end up as Error statuses, an Error
 * text on the run model, and message codes appended to Message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using System.Data;
using System.Runtime.Remoting;

using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

using Newtonsoft.Json.Linq;

namespace Selvivik.CommonControls.Model.Catalog
{
    public partial class EnvRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// prePost decides both where the result goes and whether anything is fetched. "Pre" stores
        /// into PreRunModel, and any other value stores into PostRunModel, but only the exact
        /// string "Post" reaches the fetching branches, so "post" just passes the three byte arrays
        /// through as Pass. A null prePost fails at the Equals call and lands in the catch, so all
        /// enabled statuses become Error and the model goes to PostRunModel.
        /// </summary>
        public void GetCatalogData(BIModel bIModel, string prePost, byte[] CatalogXML_Data, byte[] Permissins_Data, byte[] Audit_Data)
        {
            // Both times start equal, and EndTime only moves forward when the try body finishes
            // normally, so an early return or an exception leaves it at the start time. Only the
            // catalog status starts as Running; the permissions and audit statuses keep whatever
            // Catalog_RunModel gives them until a branch sets them.
            Catalog_RunModel runModel = new Catalog_RunModel { StartTime = DateTime.Now, EndTime = DateTime.Now, CatalogXML_status = EStatus.Running, BIConnection = bIModel };
            // Publishing the model before the try lets the Power BI branch write to it through
            // this.PostRunModel, which is this same instance whenever prePost is not "Pre".
            if (prePost == "Pre")
            {
                this.PreRunModel = runModel;
            }
            else
            {
                this.PostRunModel = runModel;
            }
            try
            {
                if (prePost.Equals("Post"))
                {
                    // If the software type matches none of the three branches, nothing is fetched
                    // or copied, and the catalog status stays Running with only EndTime updated.
                    if (bIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        #region "OBIEE SOFTWARE"
                        // Declared dynamic because the 10G and 11G calls return different catalog
                        // object types; it stays null for any web-service version other than
                        // Version5 or Version6.
                        dynamic CatalogItem;

                        CatalogItem = null;

                        // The connection's web-service version picks the call: Version5 uses the
                        // 10G catalog service and Version6 the 11G one, both looking up this
                        // instance's Path.
                        if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                        {
                            CatalogItem = BIServiceContext.Instance.GetCatalogObject_10G(bIModel, Path);
                        }
                        else if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
                        {
                            CatalogItem = BIServiceContext.Instance.GetCatalogObject_11G(bIModel, Path);
                        }

                        // With the catalog XML setting on, a null catalog object (failed lookup or
                        // unsupported version) marks the part Error without calling CatalogXMLRun.
                        if (Settings.IsCatalogXML)
                        {
                            if (CatalogItem != null)
                            {
                                CatalogXMLRun(CatalogXML_Data, runModel, CatalogItem);
                            }
                            else
                            {
                                runModel.CatalogXML_status = EStatus.Error;
                            }
                        }
                        else
                        {
                            // With the setting off, the caller's bytes are kept as they are and
                            // decoded with the system default code page, and the part counts as
                            // Pass even when the bytes are null.
                            runModel.CatalogXML_data = CatalogXML_Data;
                            if (CatalogXML_Data != null)
                            {
                                runModel.CatalogXML_dataString = System.Text.Encoding.Default.GetString(runModel.CatalogXML_data);
                            }
                            runModel.CatalogXML_status = EStatus.Pass;
                        }

                        if (Settings.IsPermissions)
                        {
                            // Permissions_Run and Audit_Run receive the catalog object even when
                            // it is null, so each handles that case itself; Audit_Run below checks
                            // it only when no audit bytes were supplied.
                            Permissions_Run(Permissins_Data, runModel, CatalogItem);
                        }
                        else
                        {
                            runModel.Permissions_data = Permissins_Data;
                            if (Permissins_Data != null)
                            {
                                runModel.Permissions_datastring = System.Text.Encoding.Default.GetString(runModel.Permissions_data);
                            }
                            runModel.Permissions_Status = EStatus.Pass;
                        }

                        if (Settings.IsAuditdata)
                        {
                            Audit_Run(Audit_Data, runModel, CatalogItem);
                        }
                        else
                        {
                            runModel.Audit_data = Audit_Data;
                            if (Audit_Data != null)
                            {
                                runModel.AuditData_datastring = System.Text.Encoding.Default.GetString(runModel.Audit_data);
                            }
                            runModel.AuditData_Status = EStatus.Pass;
                        }

                        #endregion

                    }
                    else if (bIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // FindItem gets a clone, so whatever it does to the model leaves bIModel
                        // as it was. An empty result makes FirstOrDefault pass null to the Tableau
                        // readers.
                        // A connection without a working session signs in first, as a plan's run checks it.
                        TableauServiceContext.Instance.CheckBISession(new List<BIModel> { bIModel }).GetAwaiter().GetResult();
                        List<BIModel> objItem = TableauServiceContext.Instance.FindItem(bIModel.Clone() as BIModel, Path, EnvObject.ObjectType);
                        if (Settings.IsCatalogXML)
                        {
                            // The Tableau catalog text is kept twice, as UTF-8 bytes in
                            // CatalogXML_data and as text in CatalogJSON; a null or empty result
                            // counts as a failure.
                            string xmlData = GetTableauCatalogXml(objItem.FirstOrDefault(), bIModel);
                            if (!string.IsNullOrEmpty(xmlData))
                            {
                                runModel.CatalogXML_data = System.Text.Encoding.UTF8.GetBytes(xmlData);
                                runModel.CatalogXML_status = EStatus.Pass;
                                runModel.CatalogJSON = xmlData;
                            }
                            else
                            {
                                // Inside this branch IsCatalogXML is true, so the status set here
                                // is always Error, and the text for code 0xBIV216 is appended to
                                // Message.
                                runModel.CatalogXML_status = Settings.IsCatalogXML ? EStatus.Error : EStatus.NotRequired;
                                this.Message = this.Message + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            }
                        }
                        else
                        {
                            runModel.CatalogXML_data = CatalogXML_Data;
                            if (CatalogXML_Data != null)
                            {
                                runModel.CatalogXML_dataString = System.Text.Encoding.Default.GetString(runModel.CatalogXML_data);
                            }
                            runModel.CatalogXML_status = EStatus.Pass;
                        }
                        if (Settings.IsPermissions)
                        {
                            string permissionsData = GetTableauPermissionsXml(objItem.FirstOrDefault(), bIModel);
                            if (!string.IsNullOrEmpty(permissionsData))
                            {
                                // Fetched permissions and audit text are stored only as UTF-8
                                // bytes; unlike the pass-through path, the matching datastring
                                // field is not filled.
                                runModel.Permissions_data = System.Text.Encoding.UTF8.GetBytes(permissionsData);
                                runModel.Permissions_Status = EStatus.Pass;
                            }
                            else
                            {
                                runModel.Permissions_Status = Settings.IsPermissions ? EStatus.Error : EStatus.NotRequired;
                                this.Message = this.Message + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            }
                        }
                        else
                        {
                            runModel.Permissions_data = Permissins_Data;
                            if (Permissins_Data != null)
                            {
                                runModel.Permissions_datastring = System.Text.Encoding.Default.GetString(runModel.Permissions_data);
                            }
                            runModel.Permissions_Status = EStatus.Pass;
                        }

                        if (Settings.IsAuditdata)
                        {
                            string auditData = GetTableauAuditsXml(objItem.FirstOrDefault(), bIModel);
                            if (!string.IsNullOrEmpty(auditData))
                            {
                                runModel.Audit_data = System.Text.Encoding.UTF8.GetBytes(auditData);
                                runModel.AuditData_Status = EStatus.Pass;
                            }
                            else
                            {
                                runModel.AuditData_Status = Settings.IsAuditdata ? EStatus.Error : EStatus.NotRequired;
                                this.Message = this.Message + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            }
                        }
                        else
                        {
                            runModel.Audit_data = Audit_Data;
                            if (Audit_Data != null)
                            {
                                runModel.AuditData_datastring = System.Text.Encoding.Default.GetString(runModel.Audit_data);
                            }
                            runModel.AuditData_Status = EStatus.Pass;
                        }
                    }
                    else if (bIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                    {
                        // Power BI handles only the catalog part. Permissions and audit data are
                        // neither read nor copied in this branch, so their fields and statuses
                        // keep the values the run model started with.
                        if (Settings.IsCatalogXML)
                        {
                            // The connection is cloned from EnvObject.BiModel, not from the
                            // bIModel argument. It then gets the session id, extra cookie and
                            // ModelType of this instance's own bIModel before a token is requested
                            // for it.
                            var newbiModel = EnvObject.BiModel.Clone() as BIModel;
                            newbiModel.SessionId = this.bIModel.SessionId;
                            newbiModel.Additional_cookie = this.bIModel.Additional_cookie;
                            newbiModel.ModelType = this.ModelType;
                            // Token and client are awaited synchronously with
                            // GetAwaiter().GetResult(), so this call blocks until both are ready,
                            // and any failure reaches the catch below as its original exception.
                            newbiModel.AccessToken = PowerBIServiceContext.Instance.Get_Token(newbiModel).GetAwaiter().GetResult();
                            var powerBiClient = PowerBIServiceContext.Instance.GetPowerBiClient(newbiModel).GetAwaiter().GetResult();
                            string CatalogJSON = GetPowerbiCatalogXmlNormal(newbiModel, this.bIModel, powerBiClient);
                            this.CatalogJSON = CatalogJSON;
                            // A result starting with "ERROR:" is failure text, not JSON. It has
                            // already been copied to this.CatalogJSON; it also becomes
                            // runModel.Error, and the method returns. The finally still stores the
                            // model, but EndTime is not updated.
                            if (CatalogJSON.StartsWith("ERROR:"))
                            {
                                runModel.CatalogXML_status = EStatus.Error;
                                runModel.Error = CatalogJSON;
                                return;
                            }
                            // PostRunModel is runModel here because only the "Post" path gets this
                            // far; the page list is replaced so that pages are added to an empty
                            // list.
                            this.PostRunModel.CatalogJSON = CatalogJSON;
                            this.PostRunModel.Page_List = new List<Catalog_PBIPage>();
                            // A top-level value that is not a JSON object makes Parse throw, and
                            // the outer catch turns that into Error statuses. Property names here
                            // and below are matched case-insensitively by upper-casing them.
                            JObject o = JObject.Parse(CatalogJSON);
                            IEnumerable<JToken> jT = o.Children();
                            IEnumerable<JToken> jTPages = null;
                            foreach (JProperty prop in jT)
                            {
                                if (prop.Name.ToUpper() == "CONFIG")
                                {
                                    try
                                    {
                                        // The report's config property holds JSON as a string, so
                                        // its value text is parsed a second time. A failure here
                                        // is only logged: Report_details stays unset and the
                                        // sections are still read.
                                        JObject config = JObject.Parse(prop.Value.ToString());
                                        IEnumerable<JToken> jTConfig = config.Children();
                                        Catalog_PBI_Report r = new Catalog_PBI_Report();
                                        foreach (JProperty configsetting in jTConfig)
                                        {
                                            if (configsetting.Name.ToUpper() == "THEMECOLLECTION")
                                            {
                                                r.Theme_json = configsetting.Value.ToString();
                                            }
                                            if (configsetting.Name.ToUpper() == "SETTINGS")
                                            {
                                                r.settings_json = configsetting.Value.ToString();
                                            }
                                            if (configsetting.Name.ToUpper() == "OBJECTS")
                                            {
                                                r.objects_json = configsetting.Value.ToString();
                                            }
                                            if (configsetting.Name.ToUpper() == "BOOKMARKS")
                                            {
                                                IEnumerable<JToken> jTBookmark = new List<JToken>();
                                                // Children() of a JProperty yields just its value,
                                                // so this loop runs once and Read_Bookmark receives
                                                // the whole bookmarks value, whatever its shape.
                                                jTBookmark = configsetting.Children();
                                                foreach (JToken bookmark in jTBookmark)
                                                {
                                                    Read_Bookmark(r, bookmark, null);
                                                }
                                            }
                                        }
                                        this.PostRunModel.Report_details = r;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                if (prop.Name.ToUpper() == "SECTIONS")
                                {
                                    // The same holds here: the one child is the sections value,
                                    // which must be an array of objects. Any other shape throws
                                    // InvalidCastException at the casts below and fails the whole
                                    // catalog read.
                                    jTPages = prop.Children();
                                    foreach (JToken pgs in jTPages)
                                    {
                                        JArray pg = (JArray)pgs;
                                        foreach (JObject pgcol in pg)
                                        {
                                            // Each page object yields one Catalog_PBIPage;
                                            // properties that match none of the names below are
                                            // ignored.
                                            var page = new Catalog_PBIPage();
                                            var jTPagecollection = pgcol.Children();
                                            foreach (JProperty pgc in jTPagecollection)
                                            {
                                                // Written on every property but always with the same
                                                // whole-page text, so only a page object with no
                                                // properties keeps Page_json unset.
                                                page.Page_json = pgcol.ToString();
                                                if (pgc.Name.ToUpper() == "OBJECTID")
                                                {
                                                    page.Page_OBJ_Id = pgc.Value.ToString();
                                                }
                                                if (pgc.Name.ToUpper() == "NAME")
                                                {
                                                    page.PageName = pgc.Value.ToString();
                                                }
                                                if (pgc.Name.ToUpper() == "DISPLAYNAME")
                                                {
                                                    page.PageDisplayName = pgc.Value.ToString();
                                                }
                                                if (pgc.Name.ToUpper() == "FILTERS")
                                                {
                                                    page.filters_json = pgc.Value.ToString();
                                                }
                                                if (pgc.Name.ToUpper() == "CONFIG")
                                                {
                                                    page.config_json = pgc.Value.ToString();
                                                }
                                                if (pgc.Name.ToUpper() == "VISUALCONTAINERS")
                                                {
                                                    IEnumerable<JToken> jTVisuals = new List<JToken>();
                                                    jTVisuals = pgc.Children();
                                                    foreach (JToken visual in jTVisuals)
                                                    {
                                                        // Visual containers have the same shape as sections:
                                                        // the property's single child is an array of visual
                                                        // objects, and each becomes one Catalog_PBIVisual
                                                        // holding its config, query, filters and
                                                        // data-transform JSON as text.
                                                        JArray vis = (JArray)visual;
                                                        foreach (JObject visualcol in vis)
                                                        {
                                                            var visualvariable = new Catalog_PBIVisual();
                                                            var jTVisualcollection = visualcol.Children();
                                                            foreach (JProperty vc in jTVisualcollection)
                                                            {
                                                                if (vc.Name.ToUpper() == "CONFIG")
                                                                {
                                                                    visualvariable.config_json = vc.Value.ToString();
                                                                }
                                                                if (vc.Name.ToUpper() == "QUERY")
                                                                {
                                                                    visualvariable.query_json = vc.Value.ToString();
                                                                }
                                                                if (vc.Name.ToUpper() == "FILTERS")
                                                                {
                                                                    visualvariable.filters_json = vc.Value.ToString();
                                                                }
                                                                if (vc.Name.ToUpper() == "DATATRANSFORMS")
                                                                {
                                                                    visualvariable.datatransform_json = vc.Value.ToString();
                                                                }
                                                            }
                                                            page.VisualCollection.Add(visualvariable);
                                                        }
                                                    }
                                                }
                                            }
                                            // The page's object id is copied onto its visuals only
                                            // after all properties are read, so this works
                                            // whatever order objectId and visualContainers appear
                                            // in; ToList iterates a copy of the collection.
                                            page.VisualCollection.ToList().ForEach(r =>
                                            {
                                                r.Page_OBJ_Id = page.Page_OBJ_Id;
                                            });
                                            this.PostRunModel.Page_List.Add(page);
                                        }
                                    }
                                }
                            }
                            // The raw report JSON, not the parsed parts, is what becomes the
                            // catalog bytes.
                            if (!string.IsNullOrEmpty(CatalogJSON))
                            {
                                runModel.CatalogXML_data = System.Text.Encoding.UTF8.GetBytes(CatalogJSON);
                                runModel.CatalogXML_status = EStatus.Pass;
                            }
                            else
                            {
                                runModel.CatalogXML_status = Settings.IsCatalogXML ? EStatus.Error : EStatus.NotRequired;
                                this.Message = this.Message + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            }
                        }
                        else
                        {
                            runModel.CatalogXML_data = CatalogXML_Data;
                            if (CatalogXML_Data != null)
                            {
                                runModel.CatalogXML_dataString = System.Text.Encoding.Default.GetString(runModel.CatalogXML_data);
                            }
                            runModel.CatalogXML_status = EStatus.Pass;
                        }
                    }
                }
                else
                {
                    // Pre runs, and any prePost other than "Post", keep all three byte arrays as
                    // given, nulls included, and mark them Pass without decoding them into the
                    // datastring fields.
                    runModel.CatalogXML_data = CatalogXML_Data;
                    runModel.CatalogXML_status = EStatus.Pass;
                    runModel.Permissions_data = Permissins_Data;
                    runModel.Permissions_Status = EStatus.Pass;
                    runModel.Audit_data = Audit_Data;
                    runModel.AuditData_Status = EStatus.Pass;
                }
                // Reached only when the try body completes without returning, so this is the one
                // place the run's end time is recorded.
                runModel.EndTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                // Only parts whose setting is on are marked Error; a disabled part keeps any Pass
                // it was given before the exception. Only the exception message is kept in Error,
                // and the full exception goes to the log.
                if (Settings.IsCatalogXML)
                {
                    runModel.CatalogXML_status = EStatus.Error;
                }
                if (Settings.IsPermissions)
                {
                    runModel.Permissions_Status = EStatus.Error;
                }
                if (Settings.IsAuditdata)
                {
                    runModel.AuditData_Status = EStatus.Error;
                }
                runModel.Error = ex.Message;
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Storing the same instance again means the chosen property holds runModel on
                // every exit: normal completion, the early Power BI return, or a caught exception.
                if (prePost == "Pre")
                {
                    this.PreRunModel = runModel;
                }
                else
                {
                    this.PostRunModel = runModel;
                }
            }

        }
        /// <summary>
        /// Supplied audit bytes are used as they are; only when they are null is the audit text
        /// built from the OBIEE catalog object through CatalogAuditData. The web-service version is
        /// read from this instance's bIModel, not from the connection GetCatalogData received.
        /// </summary>
        private void Audit_Run(byte[] BenchmarkData, Catalog_RunModel runModel, object catalog)
        {
            if (BenchmarkData == null)
            {
                string catalogauditdata = string.Empty;
                // Version5 expects a 10G catalog object, and every other version is treated as a
                // 12C object. The cast sits outside the try, so an object of the other type throws
                // InvalidCastException into GetCatalogData's catch, while a null object casts to
                // null and is handled below.
                if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    Selvivik.Data.Service_10G.CatalogObject Catalog10G = (Selvivik.Data.Service_10G.CatalogObject)catalog;
                    if (Catalog10G != null)
                    {
                        try
                        {
                            // Any failure while building or encoding the audit text sets Error,
                            // appends the 0xBIV216 message and clears Audit_data; the exception
                            // itself is not logged.
                            catalogauditdata = this.CatalogAuditData(Catalog10G);
                            runModel.Audit_data = System.Text.Encoding.UTF8.GetBytes(catalogauditdata);
                            if (runModel.Audit_data != null)
                            {
                                runModel.AuditData_Status = EStatus.Pass;
                            }

                        }
                        catch
                        {
                            runModel.AuditData_Status = EStatus.Error;
                            Message = Message + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            runModel.Audit_data = null;
                        }
                    }
                    else
                    {
                        // No catalog object gives the same outcome as a failed read: Error status,
                        // appended message, and null audit data.
                        runModel.AuditData_Status = EStatus.Error;
                        Message = Message + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        runModel.Audit_data = null;
                        return;
                    }
                }
                else
                {
                    // Same steps as the 10G branch, using the 12C catalog object type.
                    Selvivik.Data.Service_12C.CatalogObject Catalog12C = (Selvivik.Data.Service_12C.CatalogObject)catalog;
                    if (Catalog12C != null)
                    {
                        try
                        {
                            catalogauditdata = this.CatalogAuditData(Catalog12C);
                            runModel.Audit_data = System.Text.Encoding.UTF8.GetBytes(catalogauditdata);
                            if (runModel.Audit_data != null)
                            {
                                runModel.AuditData_Status = EStatus.Pass;
                            }

                        }
                        catch
                        {
                            runModel.AuditData_Status = EStatus.Error;
                            Message = Message + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            runModel.Audit_data = null;
                        }
                    }
                    else
                    {
                        runModel.AuditData_Status = EStatus.Error;
                        Message = Message + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        runModel.Audit_data = null;
                        return;
                    }
                }
            }
            else 
            {
                try
                {
                    // Supplied bytes are kept and decoded with the system default code page. If
                    // anything here throws, the status becomes NotFound rather than Error, and
                    // Audit_data still holds the supplied bytes.
                    runModel.Audit_data = BenchmarkData;
                    runModel.AuditData_datastring = System.Text.Encoding.Default.GetString(runModel.Audit_data);
                    runModel.AuditData_Status = EStatus.Pass;

                }
                catch {
                    runModel.AuditData_Status = EStatus.NotFound;
                }
            }
        }
    }
}
