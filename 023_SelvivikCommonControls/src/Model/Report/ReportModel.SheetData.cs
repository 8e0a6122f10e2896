/*
 * Builds per-sheet report objects, assembles report and download URLs for the connected BI
 * software, and reads a sheet's data, errors and filters out of a response dictionary.
 * CreateTableauSheetObject copies a sheet item's paths and ids onto a new ReportModel and attaches
 * a connection model to it. The read methods look up keys made from the URL-decoded Name plus a
 * suffix, re-serialize the found value as JSON and store it as UTF-8 bytes in BenchmarkData or
 * FiltersData. Name, Data_ResultSet and BIModel must be set before those reads and the URL
 * builders run. Parsing failures are logged and swallowed, leaving the earlier stored values in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Converter;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Entities.Interfaces;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ExpressionType = System.Linq.Expressions.ExpressionType;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportModel : SelvivikViewModelBase, ITableauEntity, IDisposable
    {
        /// <summary>
        /// The connection model is chosen in order: the first user in the mapping's user collection
        /// with the same ActualUserName, then the first child of this instance's BIModel with this
        /// BIModel's ActualUserName, then this BIModel itself. An exception anywhere in the outer
        /// try returns whatever has been filled in so far.
        /// </summary>
        private ReportModel CreateTableauSheetObject(BIModel sheetItem)
        {

            // Created before the try so that a failure inside the initializer below still returns
            // a non-null default object.
            ReportModel _obj = new ReportModel();
            try
            {
                _obj = new ReportModel()
                {
                    ReportPath = sheetItem.Paths,
                    sap_Report_CUID = sheetItem.sap_item_CUID,
                    ModelType = sheetItem.ModelType,
                    Name = sheetItem.Name,
                    BenchmarkResult = "Create",
                    BenchmarkUpdate = String.Empty,
                    Dashboard = sheetItem.Parent.Paths,
                    Page = sheetItem.Parent.Name,
                    UserCollection = TreeModelData.Instance.GetUserCollection(sheetItem.Mapping),
                };
                _obj.BIModel = _obj.UserCollection.Where(u => u.ActualUserName == sheetItem.ActualUserName).FirstOrDefault();
                if (_obj.BIModel == null)
                {
                    _obj.BIModel = BIModel.Children.Where(c => c.ActualUserName == BIModel.ActualUserName).FirstOrDefault();

                    if (_obj.BIModel == null)
                        _obj.BIModel = BIModel;
                }

                // SelectedFormat stays null when no entry in FormatCollection equals
                // Settings.DefaultFormat.
                _obj.SelectedFormat = _obj.FormatCollection.Where(f => f.Equals(Settings.DefaultFormat)).FirstOrDefault();
                // A separate try, so a failure while copying the session values does not skip the
                // Tableau fields that follow.
                try
                {
                    _obj.BIModel.SessionId = sheetItem.SessionId;
                    _obj.BIModel.wSession = sheetItem.wSession;
                }
                catch
                {
                }
                //Tableau specific
                if (!string.IsNullOrEmpty(sheetItem.tableau_content_url))
                {
                    // ReportPath, first taken from Paths, is replaced by the content URL only when
                    // that URL is non-empty. tableau_content_url itself is copied either way.
                    _obj.ReportPath = sheetItem.tableau_content_url;
                }
                _obj.tableau_content_url = sheetItem.tableau_content_url;
                _obj.Workbook_id = sheetItem.Workbook_id;
                _obj.Project_Id = sheetItem.Project_Id;
                // View_id prefers the sheet's sap_item_CUID and falls back to sheetItem.View_id
                // when that is null or empty. The connection model's View_id always takes
                // sheetItem.View_id.
                _obj.View_id = sheetItem.sap_item_CUID;
                _obj.SiteId = sheetItem.SiteId;
                _obj.Tab_User_id = sheetItem.Tab_UserId;
                _obj.BIModel.View_id = sheetItem.View_id;
                if (string.IsNullOrEmpty(_obj.View_id))
                    _obj.View_id = sheetItem.View_id;
                _obj.Worksheet_Id = sheetItem.Worksheet_Id;
                // When a Tag is present, its text overrides the Dashboard value set from
                // Parent.Paths.
                if (sheetItem.Tag != null)
                {
                    _obj.Dashboard = sheetItem.Tag.ToString();
                }
            }
            catch
            {
            }
            return _obj;
        }
        async Task ReportBenchmark()
        {
            await Task.Delay(2000);
            var downloadResponse = new Dictionary<string, object>();
            BenchmarkResult = string.Empty;
            if (BenchmarkResult.Equals(string.Empty))
            {
                byte[] BenchmarkData_ = new byte[] { };

                // The key joins the decoded name and the lowercased result-set text. For example,
                // Name "Sales%20Q1" with a result set whose text is "Summary" gives "Sales
                // Q1_summary_Data".
                if (downloadResponse.ContainsKey(string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(Name), Data_ResultSet.ToString().ToLower())))
                {
                    var datatable = downloadResponse[string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(Name), Data_ResultSet.ToString().ToLower())];
                    if (datatable != null)
                    {
                        try
                        {
                            string data_todata = JsonConvert.SerializeObject(datatable);
                            // An empty collection serializes as "[]". It is treated as no data, so
                            // BenchmarkData is set to null rather than to those two bytes.
                            if (data_todata.Trim() == "[]")
                            {
                                data_todata = string.Empty;
                                BenchmarkData = null;
                            }
                            else
                            {
                                BenchmarkData_ = System.Text.Encoding.UTF8.GetBytes(data_todata);
                                BenchmarkData = BenchmarkData_;
                            }
                        }
                        catch (Exception ex1)
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex1);
                        }

                    }
                }

            }
        }
        /// <summary>
        /// Dispatches on BIModel.BI_Type.softwareType to the matching URL builder. OBIEE
        /// HPCCReports models use the published-report builder, and any unlisted software type
        /// returns an empty string.
        /// </summary>
        public string GetReportModelUrl()
        {
            string UrlString = string.Empty;
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                if (!ModelType.Equals(BIModelType.HPCCReports))
                {
                    UrlString = GetUrl(BIModel);
                }
                else
                {
                    UrlString = GetPublishedReportUrl(BIModel);
                }
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                UrlString = GetSAPUrl(BIModel);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                UrlString = GetTableauUrl(BIModel);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                UrlString = GetMicroStrategyUrl(BIModel);
            }
            return UrlString;
        }
        public string GetReportModelUrl_download()
        {
            // Only OBIEE connections produce a download URL; every other software type returns an
            // empty string.
            string UrlString = string.Empty;
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                if (!ModelType.Equals(BIModelType.HPCCReports))
                {
                    // Additional_url is used only when IsSeleniumConnection and
                    // UseCustomCredentials are both true; otherwise Url is used. Splitting on '?'
                    // keeps only the part before any query string.
                    if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                    {
                        UrlString = BIModel.Url.Split('?').FirstOrDefault();
                    }
                    else
                    {
                        UrlString = BIModel.Additional_url.Split('?').FirstOrDefault();
                    }
                    UrlString = UrlString + "?Go&Path=" + Uri.EscapeDataString(ReportPath.Trim().TrimEnd('/'));
                }
                else
                {
                    // Url must parse as an absolute URI here, even when Additional_url is chosen
                    // below; otherwise the constructor throws.
                    Uri UrlObj = new Uri(BIModel.Url);
                    if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                    {
                        UrlObj = new Uri(BIModel.Url);
                    }
                    else
                    {
                        UrlObj = new Uri(BIModel.Additional_url);
                    }
                    string uripart = string.Empty;
                    if (BIModel.BI_Type.softwareType == BISoftware.HPCC)
                    {
                        // For HPCC, the whole path is kept apart from its surrounding whitespace
                        // and leading slashes.
                        uripart = ReportPath.Trim().TrimStart('/');
                    }
                    else
                    {
                        uripart = ReportPath.Trim().TrimStart('/');
                        // Drops the first path segment (through its slash) before the rest is
                        // used; a path with no slash after trimming is kept whole.
                        int slashIndex = uripart.IndexOf('/');
                        if (slashIndex >= 0)
                            uripart = uripart.Substring(slashIndex);
                        uripart = uripart.TrimEnd('/');
                    }
                    if (BIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
                        UrlString = UrlObj.GetLeftPart(UriPartial.Authority) + @"/xmlpserver/" + uripart.TrimStart('/') + "?_xpf=2&_xpt=1&_xmode=2&_xdo=" + Uri.EscapeDataString(uripart);
                    else
                        UrlString = UrlObj.GetLeftPart(UriPartial.Authority) + @"/xmlpserver/" + uripart.TrimStart('/') + "?_xpf=&_xpt=1&_xdo=" + Uri.EscapeDataString(uripart);
                }
            }
            return UrlString;
        }

        /// <summary>
        /// Looks up "{decoded Name}_{lowercased result set}_Data" and then the matching "_Error"
        /// key. A present but null data value leaves BenchmarkData unchanged. A missing data key
        /// only appends a note to Message. A non-empty error marks both Access and final_status as
        /// Error.
        /// </summary>
        public void ReadSheetDataFromResponse(Dictionary<string, object> responseData)
        {
            string IsLCV = Data_ResultSet.ToString().ToLower();
            try
            {
                if (responseData.ContainsKey(string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(Name), IsLCV)))
                {
                    var datatable = responseData[string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(Name), IsLCV)];
                    if (datatable != null)
                    {
                        try
                        {
                            string data_todata = JsonConvert.SerializeObject(datatable);
                            if (data_todata.Trim() == "[]")
                            {
                                data_todata = string.Empty;
                                BenchmarkData = null;
                            }
                            else
                            {
                                BenchmarkData = System.Text.Encoding.UTF8.GetBytes(data_todata);
                            }
                        }
                        catch (Exception ex)
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        }
                    }
                }
                else
                {
                    // Message grows with each call. No separator is inserted between this note and
                    // earlier text, for example "SUMMARY Data not downloaded for Sales%20Q1".
                    Message += IsLCV.ToUpperInvariant() + " Data not downloaded for " + Name;

                }
                if (responseData.ContainsKey(string.Format("{0}_{1}_Error", HttpUtility.UrlDecode(Name), IsLCV)))
                {
                    var exception = responseData[string.Format("{0}_{1}_Error", HttpUtility.UrlDecode(Name), IsLCV)];
                    // A null error value makes ToString throw here. The outer catch logs the
                    // exception, and the status is left unchanged.
                    if (!string.IsNullOrEmpty(exception.ToString()))
                    {
                        Message += exception.ToString();
                        Access = EStatus.Error;
                        this.final_status = EStatus.Error;
                    }
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Filters arrive as a JSON string under "{decoded Name}_Filters". They are deserialized
        /// with FilterValueConverter, reduced to one entry per Name, re-serialized and stored as
        /// UTF-8 bytes in FiltersData. A non-string value fails the cast, and the exception is
        /// logged.
        /// </summary>
        public void ReadSheet_MetaDataResponse(Dictionary<string, object> responseData)
        {

            if (responseData.ContainsKey(string.Format("{0}_Filters", HttpUtility.UrlDecode(Name))))
            {
                var filtersList = responseData[string.Format("{0}_Filters", HttpUtility.UrlDecode(Name))];
                if (filtersList != null)
                {
                    try
                    {
                        if (BIModel.SelectedBrowser == Selvivik.Common.Browser.PypowerBI)
                        {
                            // For the PypowerBI browser, the string is first parsed and re-emitted
                            // through JToken. Invalid JSON throws here and is logged, leaving
                            // FiltersData unchanged.
                            JToken obj = JToken.Parse((string)filtersList);
                            filtersList = obj.ToString();
                        }
                        List<TableauFilter> filters_to_data_ = JsonConvert.DeserializeObject<List<TableauFilter>>((string)filtersList, new FilterValueConverter());
                        List<TableauFilter> uniqueFilters = new List<TableauFilter>();
                        foreach (TableauFilter filter in filters_to_data_)
                        {
                            // Keeps the first filter of each Name in input order. For example,
                            // Region, Year, Region becomes Region, Year, where Region is the first
                            // one read.
                            if (uniqueFilters.Where(f => f.Name == filter.Name).Count() == 0)
                                uniqueFilters.Add(filter);
                        }
                        var filters_to_data = JsonConvert.SerializeObject(uniqueFilters);
                        if (filters_to_data.Trim() == "[]")
                        {
                            filters_to_data = string.Empty;
                        }
                        // An empty filter list is stored as a zero-length byte array rather than
                        // null, unlike BenchmarkData.
                        FiltersData = System.Text.Encoding.UTF8.GetBytes(filters_to_data);
                    }
                    catch (Exception ex)
                    {
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    }
                }
            }

        }
    }
}
