/*
 * Builds the address used to open or download a report on the connected BI server, choosing its
 * form from the connection's software type and the shared Model settings. GetUrl_connection
 * dispatches per software type to GetUrl, DataCompareLib, Model.GetSAPUrl or GetTableauUrl, and
 * returns an empty string for any other type. GetUrl_connection_download handles only OBIEE
 * connections, producing either a Go&Path link or an xmlpserver link. Every method reads report
 * path, format, ids and parameters from Model, so Model must be set before any call.
 */
using System;
using System.Linq;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : Selvivik.Entities.SelvivikViewModelBase, System.IDisposable
    {
        /// <summary>
        /// Source of report path, format, ids and parameters for every builder here; if it is null,
        /// each branch that reads it throws.
        /// </summary>
        public UpgradeCompareModel Model { get; set; }


        public string GetUrl_connection(Selvivik.Entities.BIModel model)
        {
            var url = string.Empty;
            if (model.BI_Type.softwareType == Selvivik.Entities.BISoftware.OBIEE)
            {
                // Within OBIEE, a Cognos_Dashboard model type takes the published-report URL from
                // DataCompareLib, and every other model type goes through GetUrl.
                if (this.Model.ModelType != BIModelType.Cognos_Dashboard)
                {
                    url = this.GetUrl(model);
                }
                else
                {
                    url = Selvivik.TestPlans.BIDataCompare.DataCompareLib.Instance.GetPublishedReportUrl(model, this.Model.ReportPath, this.Model.SelectedFormat);
                }
            }
            else if (model.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS)
            {
                url = this.Model.GetSAPUrl(model);
            }
            else if (model.BI_Type.softwareType == Selvivik.Entities.BISoftware.TABLEAU)
            {
                url = GetTableauUrl(model);
            }
            else if (model.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                url = Selvivik.TestPlans.BIDataCompare.DataCompareLib.Instance.GetMicroStrategyUrl(model, this.Model.sap_Report_CUID, this.Model.Parameters, this.Model.SelectedFormat, 1);
            }

            return url;
        }


        public string GetUrl_connection_download(Selvivik.Entities.BIModel model)
        {
            var url = string.Empty;
            if (model.BI_Type.softwareType == Selvivik.Entities.BISoftware.OBIEE)
            {
                if (this.Model.ModelType != BIModelType.Cognos_Dashboard)
                {
                    // Selenium connections with custom credentials use Additional_url; the query
                    // string is dropped either way.
                    if (model.IsSeleniumConnection && model.UseCustomCredentials)
                    {
                        url = model.Additional_url.Split('?').FirstOrDefault();
                    }
                    else
                    {
                        url = model.Url.Split('?').FirstOrDefault();
                    }
                    url = url + "?Go&Path=" + Uri.EscapeDataString(this.Model.ReportPath.Trim().TrimEnd('/'));
                }
                else
                {
                    Uri uri = new Uri(model.Url);
                    if (model.IsSeleniumConnection && model.UseCustomCredentials)
                    {
                        uri = new Uri(model.Additional_url);

                    }
                    else
                    {
                        uri = new Uri(model.Url);
                    }

                    var reportpath = string.Empty;
                    if (model.BI_Type.softwareType == Selvivik.Entities.BISoftware.COGNOS)
                    {
                        reportpath = this.Model.ReportPath.Trim().TrimStart('/');
                    }
                    else
                    {
                        // Drops the first path segment: "/shared/Sales/Rep/" becomes
                        // "shared/Sales/Rep/", then "/Sales/Rep/", then "/Sales/Rep". A path with
                        // no inner slash makes IndexOf return -1, and Substring throws.
                        var path = this.Model.ReportPath.Trim().TrimStart('/');
                        var path2 = path.Substring(this.Model.ReportPath.Trim().TrimStart('/').IndexOf('/'));
                        reportpath = path2.TrimEnd('/');
                    }




                    if (model.Obiee_webservice_version == Selvivik.Entities.SupportedOBIEEWebServiceVersion.Version6)
                    {
                        url = uri.GetLeftPart(UriPartial.Authority) + "/xmlpserver/" + reportpath.TrimStart('/') + "?_xpf=2&_xpt=1&_xmode=2&_xdo=" + Uri.EscapeDataString(reportpath);
                    }
                    else
                    {
                        url = uri.GetLeftPart(UriPartial.Authority) + "/xmlpserver/" + reportpath.TrimStart('/') + "?_xpf=&_xpt=1&_xdo=" + Uri.EscapeDataString(reportpath);
                    }
                }
            }

            return url;
        }


        #region GetTableauUrl
        public string GetTableauUrl(Selvivik.Entities.BIModel bIModel)
        {
            var url = string.Empty;
            try
            {
                var useRestApiForTableauPDF = false;
                // If the value cannot be parsed, TryParse leaves the flag false, which selects the
                // view-URL route below.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseRestAPIForTableauPDF"].ToString(), out useRestApiForTableauPDF);
                if (useRestApiForTableauPDF)
                {
                    url = bIModel.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                    url = url + "sites/" + this.Model.SiteId + "/views/" + this.Model.View_id;

                    var format = this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "DATA" ? "data" : "pdf";
                    url = url + "/" + format;
                    url = url + "?" + this.Model.Parameters;

                    return url;
                }
                else
                {

                    if (bIModel.IsSeleniumConnection && bIModel.UseCustomCredentials)
                    {
                        url = bIModel.Additional_url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                    }
                    else
                    {
                        url = bIModel.Url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    }

                    url = url.TrimEnd('/', '\\') + "/";

                    var extension = this.Model.SelectedFormat.ToUpper().Trim().ToUpper() == "DATA" ? ".csv" : ".pdf";

                    // If the id this model type needs is empty, the bare base address is returned
                    // with no embed or refresh query.
                    if (this.Model.ModelType == BIModelType.EmbeddedViews_View || this.Model.ModelType == BIModelType.PublishedViews_View)
                    {
                        if (string.IsNullOrEmpty(this.Model.View_id))
                        {
                            return url;
                        }
                    }
                    else if (this.Model.ModelType == BIModelType.EmbeddedViews_Workbook)
                    {
                        if (string.IsNullOrEmpty(this.Model.Workbook_id))
                        {
                            return url;
                        }
                    }
                    else if (this.Model.ModelType == BIModelType.TableauWorkbook)
                    {
                        if (string.IsNullOrEmpty(this.Model.View_id))
                        {
                            return url;
                        }
                    }

                    if (!string.IsNullOrEmpty(this.Model.tableau_content_url))
                    {

                        var filename = string.Empty;
                        // When the content URL contains "//", the part after it is used.
                        // "x//Book/sheets/View1" gives "Book/View1". For TableauWorkbook, the text
                        // is first cut at its last "/", so "x//Book/sheets/View1/" also yields
                        // "Book/View1". If there is no "/" to cut at, Substring throws and the
                        // catch below returns the base address.
                        var fileurl = this.Model.tableau_content_url.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
                        if (fileurl.Length > 1)
                        {
                            if (this.Model.ModelType == Selvivik.Entities.BIModelType.TableauWorkbook)
                            {
                                var stringfilename = (fileurl[1]).ToString().Substring(0, (fileurl[1]).ToString().LastIndexOf("/")).Replace("sheets/", "").TrimEnd('/');
                                filename = stringfilename.TrimEnd('\\');
                            }
                            else
                            {
                                var stringfilename = (fileurl[1]).ToString().Replace("sheets/", "").TrimEnd('/');
                                filename = stringfilename.TrimEnd('\\');
                            }
                        }
                        else
                        {
                            var stringfilename = fileurl[0].Replace("sheets/", "").TrimEnd('/');
                            filename = stringfilename.TrimEnd('\\');
                        }


                        //use name space url structure if a name space is there
                        if (!string.IsNullOrEmpty(bIModel.Bi_namespace))
                        {
                            var namespacename = bIModel.Bi_namespace_display;

                            if (namespacename.ToUpper().Trim() == "DEFAULT")
                            {
                                namespacename = string.Empty;
                            }

                            if (!string.IsNullOrEmpty(namespacename))
                            {
                                url = url + "t/" + bIModel.Bi_namespace_display + "/views/" + filename + extension;
                            }
                            else
                            {
                                url = url + "views/" + filename + extension;
                            }

                        }
                        //use normal url structure without name space
                        else
                        {
                            url = url + "views/" + filename + extension;
                        }




                    }



                    var refreshdataflag = this.Model.RefreshReportData ? "yes" : "no";

                    url = string.Format("{0}?:embed=y&:refresh={1}&{2}", url, refreshdataflag, this.Model.Parameters);

                    return url;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. The caller gets whatever url had been
                // built so far, which may still be empty or the bare base.
                Logger4Net.WriteException(ex);
            }
            return url;
        }
        #endregion
    }

}
