/*
 * Benchmarks one catalog object in three independent sections: the report JSON fetched through a
 * Power BI client, permissions text and audit text. Each result is stored as UTF-8 bytes with a
 * pass or error status on shared view-model properties, and the timing is recorded. The report
 * JSON is parsed into PreRunModel as report settings, a bookmark tree built recursively by
 * Read_Bookmark, and pages with their visuals. Each section has its own try/catch, so a failure in
 * one still lets the later ones run. AuditData_Benchmark fills the same audit properties
 * separately, for OBIEE or Tableau models, depending on bIModel's software type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selvivik.Entities;

using System.Windows.Media;

using Selvivik.Common.Logging;
using Selvivik.Common;
using System.Windows;
using System.Data;
using System.IO;


using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using System.Windows.Controls;
using System.Net.Http;

using System.Net.Http.Headers;
using Newtonsoft.Json;

using Selvivik.Data;
using System.Collections;

using Selvivik.Common.Data;
namespace Selvivik.CommonControls.Model.Catalog
{
    public partial class EnvRunModel : SelvivikViewModelBase
    {

        /// <summary>
        /// Runs every section enabled in settings, in the order catalog, permissions, audit. The
        /// tableauModel argument is the model handed to the client factory and to the three fetch
        /// helpers. The bIModel field is passed alongside it. Messages is shared by all sections,
        /// so a later failure overwrites the text of an earlier one.
        /// </summary>
        public void BenchMark_PowerBIObject(BIModel tableauModel, CatalogSettings settings)
        {
            // Clears the message and all three payloads first, so data from a previous run is not
            // left behind when a section is skipped or fails.
            Messages = string.Empty;
            Permissions_data = null;
            CatalogXML_data = null;
            Audit_Data = null;
            try
            {
                // The timeout from settings is copied into the shared field before any fetch runs.
                _reportTimeOut = settings.TimeOut;
                BenchmarkStartTime = DateTime.Now;

                // A null Path is replaced by an empty string for the rest of the run, including
                // the final log line.
                Path = Path == null ? string.Empty : Path;


                // The catalog section. Any exception inside it, including a bad cast while
                // parsing, lands in the catch below and marks Access as Error.
                try
                {
                    if (settings.IsCatalogXML)
                    {
                        // Blocks synchronously on the async client factory;
                        // GetAwaiter().GetResult() rethrows the original exception rather than an
                        // AggregateException.
                        Microsoft.PowerBI.Api.PowerBIClient powerBiClient = PowerBIServiceContext.Instance.GetPowerBiClient(tableauModel).GetAwaiter().GetResult();

                        // CatalogJSON is assigned before the error check, so it holds the error
                        // text when the fetch fails.
                        string jsonResult = GetPowerbiCatalogXmlNormal(tableauModel, bIModel, powerBiClient);
                        CatalogJSON = jsonResult;
                        // A result that starts with "ERROR:" is an error text, not JSON. The error
                        // goes to PreRunModel and the method returns before parsing, so no end
                        // time, duration or dirty flag is set and no completion log line is
                        // written. The final_Status reset is done here before returning.
                        if (jsonResult.StartsWith("ERROR:"))
                        {
                            PreRunModel.CatalogXML_status = EStatus.Error;
                            PreRunModel.Error = jsonResult;
                            final_Status = EStatus.None;
                            this.OnPropertyChanged(() => final_Status);
                            return;
                        }
                        // The page list is replaced before parsing starts. If parsing throws
                        // partway, the list keeps only the pages added so far.
                        PreRunModel.Page_List = new List<Catalog_PBIPage>();
                        // Each child of a JObject is a JProperty, which makes the casts below
                        // valid. Names are compared in upper case, so matching ignores case:
                        // "sections" and "SECTIONS" both match.
                        JObject jsonObj = JObject.Parse(jsonResult);
                        var nt = jsonObj.Children();
                        var sections = nt.ToArray();
                        var report = new Catalog_PBI_Report();
                        foreach (var token in sections)
                        {
                            if (((JProperty)token).Name.ToUpper() == "CONFIG")
                            {
                                try
                                {
                                    // The CONFIG value's text is parsed again as its own JSON
                                    // object. A failure here is logged by the catch below,
                                    // Report_details keeps its earlier value, and parsing of the
                                    // other top-level properties goes on.
                                    var objData = JObject.Parse(((JProperty)token).Value.ToString());
                                    var objDataToken = (objData).Children();

                                    foreach (var dataToken in objDataToken)
                                    {

                                        // Theme, settings and objects are kept as raw JSON text
                                        // and are not parsed further here.
                                        if (((JProperty)dataToken).Name.ToUpper() == "THEMECOLLECTION")
                                        {
                                            report.Theme_json = ((JProperty)dataToken).Value.ToString();
                                        }
                                        if (((JProperty)dataToken).Name.ToUpper() == "SETTINGS")
                                        {
                                            report.settings_json = ((JProperty)dataToken).Value.ToString();
                                        }
                                        if (((JProperty)dataToken).Name.ToUpper() == "OBJECTS")
                                        {
                                            report.objects_json = ((JProperty)dataToken).Value.ToString();
                                        }

                                        if (((JProperty)dataToken).Name.ToUpper() == "BOOKMARKS")
                                        {
                                            // Children() of a JProperty yields its single value,
                                            // so this loop runs once and passes the bookmarks
                                            // array to Read_Bookmark, with the report as the
                                            // owner.
                                            IEnumerable<JToken> childrenbkmk = new List<JToken>();
                                            childrenbkmk = dataToken.Children();
                                            foreach (var child in childrenbkmk)
                                            {
                                                Read_Bookmark(report, child, null);
                                            }
                                        }
                                    }

                                    // Reached only when every config property was read without an
                                    // exception.
                                    PreRunModel.Report_details = report;
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                            }


                            if (((JProperty)token).Name.ToUpper() == "SECTIONS")
                            {
                                // The value of "sections" must be a JArray. Each element is cast
                                // to JObject, so a non-object element throws to the section catch.
                                IEnumerable<JToken> children = new List<JToken>();
                                children = token.Children();
                                foreach (var child in children)
                                {

                                    var array = (JArray)child;

                                    foreach (JObject jpages in array)
                                    {
                                        var page = new Catalog_PBIPage();
                                        IEnumerable<JToken> children1 = new List<JToken>();
                                        children1 = jpages.Children();
                                        foreach (var child1 in children1)
                                        {
                                            // Set again on every property of the same page with
                                            // the same text. A page object with no properties
                                            // leaves Page_json unset.
                                            page.Page_json = jpages.ToString(); 
                                            if (((JProperty)child1).Name.ToUpper() == "OBJECTID")
                                            {
                                                page.Page_OBJ_Id = ((JProperty)child1).Value.ToString();
                                            }
                                            if (((JProperty)child1).Name.ToUpper() == "NAME")
                                            {
                                                page.PageName = ((JProperty)child1).Value.ToString();
                                            }
                                            if (((JProperty)child1).Name.ToUpper() == "DISPLAYNAME")
                                            {
                                                page.PageDisplayName = ((JProperty)child1).Value.ToString();
                                            }
                                            if (((JProperty)child1).Name.ToUpper() == "FILTERS")
                                            {
                                                page.filters_json = ((JProperty)child1).Value.ToString();
                                            }
                                            if (((JProperty)child1).Name.ToUpper() == "CONFIG")
                                            {
                                                page.config_json = ((JProperty)child1).Value.ToString();
                                            }
                                            if (((JProperty)child1).Name.ToUpper() == "VISUALCONTAINERS")
                                            {
                                                // As with sections, the property's single child is
                                                // the visual container array, and each entry becomes
                                                // one visual with its raw config, query, filters and
                                                // transforms.
                                                IEnumerable<JToken> children3 = new List<JToken>();
                                                children3 = child1.Children();
                                                foreach (var child3 in children3)
                                                {
                                                    var visarray = (JArray)child3;
                                                    foreach (JObject jvis in visarray)
                                                    {
                                                        var visual = new Catalog_PBIVisual();
                                                        IEnumerable<JToken> children2 = new List<JToken>();
                                                        children2 = jvis.Children();
                                                        foreach (var child2 in children2)
                                                        {
                                                            if (((JProperty)child2).Name.ToUpper() == "CONFIG")
                                                            {
                                                                visual.config_json = ((JProperty)child2).Value.ToString();
                                                            }
                                                            if (((JProperty)child2).Name.ToUpper() == "QUERY")
                                                            {
                                                                visual.query_json = ((JProperty)child2).Value.ToString();
                                                            }
                                                            if (((JProperty)child2).Name.ToUpper() == "FILTERS")
                                                            {
                                                                visual.filters_json = ((JProperty)child2).Value.ToString();
                                                            }
                                                            if (((JProperty)child2).Name.ToUpper() == "DATATRANSFORMS")
                                                            {
                                                                visual.datatransform_json = ((JProperty)child2).Value.ToString();
                                                            }
                                                        }
                                                        // Visuals are added in array order.
                                                        page.VisualCollection.Add(visual);
                                                    }
                                                }
                                            }
                                        }
                                        // Applied after all page properties have been read, so
                                        // each visual gets the page's object id whether OBJECTID
                                        // comes before or after VISUALCONTAINERS in the JSON.
                                        page.VisualCollection.ToList().ForEach(r => r.Page_OBJ_Id = page.Page_OBJ_Id);
                                        PreRunModel.Page_List.Add(page);
                                    }
                                }
                            }
                        }
                        // The stored payload is the whole JSON text. Encoding.UTF8.GetBytes never
                        // returns null, so only an empty string can reach the branches below.
                        CatalogXML_data = Encoding.UTF8.GetBytes(jsonResult);
                        if (CatalogXML_data != null && CatalogXML_data.Length > 0)
                        {
                            Access = EStatus.Pass;
                            CatalogXML_BenchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        }
                        else if(EnvObject.ObjectType != null)
                        {
                            if (EnvObject.ObjectType.Trim().ToUpper() != "FOLDER")
                            {
                                Access = EStatus.Error;
                                CatalogXML_BenchmarkResult = string.Empty;
                                Messages = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            }
                            else
                            {
                                Access = EStatus.Pass;
                                CatalogXML_BenchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                Messages = "Cannot view data of this object type";
                            }
                        }
                        else
                        {
                            Access = EStatus.Pass;
                            CatalogXML_BenchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            Messages = "Cannot view data of this object type";
                        }
                        // The update text is set whenever the catalog section finishes without an
                        // exception, whatever the Access result.
                        CatalogXML_BenchmarkUpdate = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();

                    }
                    else
                    {
                        Access = EStatus.Pass;
                        CatalogXML_BenchmarkResult = string.Empty;
                    }
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                    // The looked-up message is followed by the exception's own message, and the
                    // exception is logged first.
                    Access = EStatus.Error;
                    CatalogXML_BenchmarkResult = string.Empty;
                    Messages = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + e.Message;
                }
                // The permissions section runs whatever the catalog section's outcome was.
                try
                {
                    if (settings.IsPermissions)
                    {
                        // A null result makes GetBytes throw ArgumentNullException, which the
                        // catch below turns into an error status.
                        var result = GetTableauPermissionsXml(tableauModel, bIModel);
                        // Unlike the audit section, the update text is set only after the fetch
                        // has returned.
                        Permissions_BenchmarkUpdate = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        Permissions_data = Encoding.UTF8.GetBytes(result);
                        if (Permissions_data != null && Permissions_data.Length > 0)
                        {
                            Permissions_Status = EStatus.Pass;
                            Permissions_benchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        }
                        else
                        {
                            Permissions_Status = EStatus.Error;
                            Permissions_benchmarkResult = string.Empty;
                            // Empty permissions text counts as an error, and the payload is
                            // cleared so no empty array is kept.
                            Messages = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            Permissions_data = null;

                        }
                    }
                    else
                    {
                        Permissions_Status = EStatus.Pass;
                        Permissions_benchmarkResult = string.Empty;
                    }
                }
                catch (Exception)
                {
                    Permissions_Status = EStatus.Error;
                    Permissions_benchmarkResult = string.Empty;
                    Messages = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                    Permissions_data = null;

                }
                try
                {
                    if (settings.IsAuditdata)
                    {
                        // The update text is set before the fetch, so it is present even when the
                        // fetch throws.
                        Audit_benchmarkUpdate = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        var result = GetTableauAuditsXml(tableauModel, bIModel);
                        Audit_Data = Encoding.UTF8.GetBytes(result);
                        if (Audit_Data != null && Audit_Data.Length > 0)
                        {
                            Audit_Status = EStatus.Pass;
                            Audit_benchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        }
                        else
                        {
                            Audit_Status = EStatus.Error;
                            Audit_benchmarkResult = string.Empty;
                            Messages = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            Audit_Data = null;

                        }
                    }
                    else
                    {
                        Audit_Status = EStatus.Pass;
                        Audit_benchmarkResult = string.Empty;
                        // Skipping audit leaves the payload null, matching the reset at the start.
                        Audit_Data = null;
                    }

                }
                catch (Exception)
                {
                    Audit_Status = EStatus.Error;
                    Audit_benchmarkResult = string.Empty;
                    Messages = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                    Audit_Data = null;

                }

                // Duration is in seconds, rounded to two decimals: a start at 10:00:00.000 and an
                // end at 10:00:03.456 give 3.46.
                BenchmarkEndTime = DateTime.Now;
                if (BenchmarkEndTime != null)
                    if (BenchmarkStartTime != null)
                        BenchmarkRunDuration = Math.Round((BenchmarkEndTime.Value - BenchmarkStartTime.Value).TotalSeconds, 2);
                // Reached only when nothing escaped to the outer catch, for example a null
                // settings object at the first read.
                IsDirty = true;
                Logger4Net.Write(LogLevel.Info, Path + " benchmarked.");
            }
            catch (Exception ex)
            {
                // An exception caught here skips the end time, duration, dirty flag and completion
                // log line.
                Logger4Net.WriteException(ex);
            }
            // Any exception thrown above is caught and logged, so this reset always runs, whether
            // the run passed or failed. The early return does the same reset itself.
            final_Status = EStatus.None; //If we do not reset this. we won't be able to re-do the benchamrk ever.
            this.OnPropertyChanged(() => final_Status);
        }









        /// <summary>
        /// Reads one bookmark array: jtoken must be a JArray of bookmark objects. Each object
        /// becomes a bookmark that is added to report.Bookmarks when report is given, or else to
        /// the parent bookmark's children; one of the two must be non-null. Nested "children"
        /// arrays recurse with the new bookmark as the parent, which builds the tree. Any exception
        /// is swallowed: bookmarks already added stay, while the current one and the rest of that
        /// array are dropped. The parent level continues, because the recursive call catches its
        /// own error.
        /// </summary>
        private void Read_Bookmark(Catalog_PBI_Report report, JToken jtoken, Catalog_PBI_Report_Bookmarks bookmark)
        {
            try
            {
                var bkarray1 = (JArray)jtoken;

                foreach (JObject jbkmark1 in bkarray1)
                {
                    var bkmarks = new Catalog_PBI_Report_Bookmarks();
                    IEnumerable<JToken> children = jbkmark1.Children();
                    foreach (var child in children)
                    {
                        if (((JProperty)child).Name.ToUpper() == "DISPLAYNAME")
                        {
                            bkmarks.Display_Name = ((JProperty)child).Value.ToString();
                        }
                        if (((JProperty)child).Name.ToUpper() == "NAME")
                        {
                            bkmarks.Name = ((JProperty)child).Value.ToString();
                        }
                        if (((JProperty)child).Name.ToUpper() == "OPTIONS")
                        {
                            bkmarks.Options_Json = ((JProperty)child).Value.ToString();
                        }
                        // The single child of the "children" property is the nested array. It
                        // recurses with a null report, so nested bookmarks attach to this bookmark
                        // and not to the report.
                        if (((JProperty)child).Name.ToUpper() == "CHILDREN")
                        {
                            IEnumerable<JToken> childrenbkmk = new List<JToken>();
                            childrenbkmk = child.Children();

                            foreach (var cbmk in childrenbkmk)
                            {
                                Read_Bookmark(null, cbmk, bkmarks);

                            }
                        }
                        if (((JProperty)child).Name.ToUpper() == "EXPLORATIONSTATE")
                        {
                            // The whole explorationState JSON is kept in visualContainers_json as
                            // it stands. The loop then looks only at that object's top-level
                            // properties for the active section and filters.
                            bkmarks.visualContainers_json = ((JProperty)child).Value.ToString();
                            IEnumerable<JToken> childrenexpstate = new List<JToken>();
                            childrenexpstate = child.Children();
                            foreach (var jch in childrenexpstate)
                            {
                                var s1 = jch.Children();
                                foreach (var st in s1)
                                {
                                    if (((JProperty)st).Name.ToUpper() == "ACTIVESECTION")
                                    {
                                        bkmarks.Exp_State_Active_Section = ((JProperty)st).Value.ToString();
                                    }
                                    if (((JProperty)st).Name.ToUpper() == "FILTERS")
                                    {
                                        bkmarks.filters_json = ((JProperty)st).Value.ToString();
                                    }
                                }
                            }
                        }
                    }
                    // The bookmark is attached only after all its properties, including nested
                    // children, have been read.
                    if (report != null)
                    { report.Bookmarks.Add(bkmarks); }
                    else
                    { bookmark.Children_Bookmarks.Add(bkmarks); }
                }
            }

            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Fills only the audit status, result text and payload, for an OBIEE or Tableau bIModel.
        /// Other software types change nothing. A null catalog argument is fetched first for OBIEE,
        /// using Path.
        /// </summary>
        public void AuditData_Benchmark(object catalog)
        {
            string result = string.Empty;
            if (bIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                if (catalog == null)
                {
                    // The fetch picks the service by the first child's web-service version, while
                    // the cast below picks by bIModel's own version. With no children,
                    // FirstOrDefault returns null and the property access throws. No catch
                    // surrounds this part.
                    if (bIModel.Children.FirstOrDefault().Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
                    {
                        catalog = BIServiceContext.Instance.GetCatalogObject_10G(bIModel.Children.FirstOrDefault(), Path);
                    }
                    else
                    {
                        catalog = BIServiceContext.Instance.GetCatalogObject_11G(bIModel.Children.FirstOrDefault(), Path);
                    }
                }
                // Declared dynamic, so CatalogAuditData is bound at run time to the actual catalog
                // type. A null catalog casts to null and takes the error branch; an object of
                // another type throws InvalidCastException, which is not caught here.
                dynamic Catalogobj = null;
                if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
                {
                    Catalogobj = (Selvivik.Data.Service_10G.CatalogObject)catalog;
                }
                else
                {
                    Catalogobj = (Selvivik.Data.Service_12C.CatalogObject)catalog;
                }
                if (Catalogobj == null)
                {
                    Audit_Status = EStatus.Error;
                    Audit_benchmarkResult = string.Empty;
                    Messages = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                    Audit_Data = null;
                }
                else
                {
                    try
                    {
                        result = CatalogAuditData(Catalogobj);
                        Audit_Data = Encoding.UTF8.GetBytes(result);
                        // Only null is checked here, so an empty audit result still passes. A null
                        // result throws in GetBytes and reaches the catch.
                        if (Audit_Data != null)
                        {
                            Audit_Status = EStatus.Pass;
                            Audit_benchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        }
                    }
                    catch
                    {
                        Audit_Status = EStatus.Error;
                        Audit_benchmarkResult = string.Empty;
                        Messages = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                        Audit_Data = null;
                    }
                }
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
              // The first argument here is EnvObject.BiModel. This branch has no try, so a failing
              // fetch propagates to the caller.
              result = GetTableauAuditsXml(EnvObject.BiModel, bIModel);
                Audit_Data = Encoding.UTF8.GetBytes(result);
                if (Audit_Data != null && Audit_Data.Length > 0)
                {
                            Audit_Status = EStatus.Pass;
                            Audit_benchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            // In this branch the update text is set only when the audit data is
                            // non-empty.
                            Audit_benchmarkUpdate = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                }
                else
                {
                            Audit_Status = EStatus.Error;
                            Audit_benchmarkResult = string.Empty;
                            Messages = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString();
                            Audit_Data = null;
                }
            }
        }
    }
}
