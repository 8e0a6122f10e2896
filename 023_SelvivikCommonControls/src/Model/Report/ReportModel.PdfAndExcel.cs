/*
 * Turns Tableau sheet filter metadata into a stored filter list, uses that list and the selected
 * parameters to build an export URL and download the report bytes, then checks those bytes to set
 * Access, BenchmarkResult and Message. ReadSheet_MetaDataResponse writes FiltersData.
 * GetPDFDataForTableau reads FiltersData and ParametersCollection, then fills BenchmarkData.
 * EvaluatePdfAndExcelData reads BenchmarkData, so it needs that data set first: if BenchmarkData
 * is null, the MemoryStream constructor throws and the catch block marks the item as Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Entities.Interfaces;
using Logging = Selvivik.Common.Logging;


namespace Selvivik.CommonControls.Model.Report
{
   public partial class ReportModel : SelvivikViewModelBase, ITableauEntity, IDisposable
    {

       /// <summary>
       /// Sheet names come as one comma-separated string with empty entries dropped, so "A,,B"
       /// gives "A" and "B". Each sheet is URL-decoded and looked up under the key
       /// "&lt;sheet&gt;_Filters".
       /// </summary>
       public void ReadSheet_MetaDataResponse(Dictionary<string, object> responseData, string sheetnames)
       {
           List<TableauFilter> myFilterSet = new List<TableauFilter>();
           foreach (string sheet in sheetnames.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries))
           {
               if (responseData.ContainsKey(string.Format("{0}_Filters", System.Web.HttpUtility.UrlDecode(sheet))))
               {
                   dynamic valueText = responseData[string.Format("{0}_Filters", System.Web.HttpUtility.UrlDecode(sheet))];
                   if (valueText != null)
                   {
                       try
                       {
                           // For Edge, the value goes through JToken.Parse and comes back as
                           // reformatted JSON text before it is deserialized. For other browsers
                           // the raw value is passed straight on.
                           if (this.BIModel.SelectedBrowser == Common.Browser.EdgeBrowser)
                           {
                               Newtonsoft.Json.Linq.JToken tableau = Newtonsoft.Json.Linq.JToken.Parse(valueText);
                               valueText = tableau.ToString();
                           }
                           List<TableauFilter> filterValues = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TableauFilter>>(valueText, new Converter.FilterValueConverter());

                           foreach (var filter in filterValues)
                           {
                               // Filters are merged by Name and the first one wins, so if sheets A
                               // and B both have "Region", only the filter from A is kept.
                               if (myFilterSet.Where(f => f.Name == filter.Name).Count() == 0)
                               {
                                   myFilterSet.Add(filter);
                               }
                           }
                       }
                       catch (Exception e)
                       {
                           // A sheet whose JSON fails to parse is logged and skipped. Filters
                           // already merged from earlier sheets stay.
                           Selvivik.Common.Logging.Logger4Net.WriteException(e);
                       }

                   }

               }
           }
           string valueback = Newtonsoft.Json.JsonConvert.SerializeObject(myFilterSet);
           // An empty merged list serializes as "[]". It is stored as an empty string so that
           // FiltersData becomes a zero-length array, which GetPDFDataForTableau treats as having
           // no filters.
           if (valueback.Trim() == "[]")
           {
               valueback = string.Empty;
           }
           FiltersData = System.Text.Encoding.UTF8.GetBytes(valueback);
       }

       

        public void EvaluatePdfAndExcelData()        
        {
            try
            {
                using (var strm = new StreamReader(new MemoryStream(BenchmarkData), Encoding.UTF8))
                {

                    string content = strm.ReadToEnd();

                    // Access starts as Pass. A non-Excel format whose content matches none of the
                    // branches below, such as a non-PDF format with plain content, keeps this
                    // Pass.
                    this.Access = EStatus.Pass;
                    // The Excel format check ignores case but does not trim, unlike the PDF check
                    // further down. Both Excel formats skip every content check.
                    if (!this.SelectedFormat.ToUpper().Equals("EXCEL2003") && !this.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                    {
                        // Content is treated as an HTML page if it starts with a DOCTYPE or
                        // taskResponse tag. For Tableau it is also treated as HTML if CheckHtml
                        // finds any HTML in it.
                        if (content.Trim().StartsWith("<!DOCTYPE") || content.Trim().StartsWith("<taskResponse") || (this.BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.TABLEAU && CheckHtml.ContainsHTML(content.ToString().Trim())))
                        {
                            bool enableHtmlWrite = false;
                            // When the EnableHtmlWrite setting parses as true, the whole response
                            // is written to the log at Fatal level. Otherwise TryParse leaves the
                            // flag false.
                            bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out enableHtmlWrite);
                            if (enableHtmlWrite)
                            {
                                Logging.Logger4Net.Write(Logging.LogLevel.Fatal, content.ToString());
                            }
                            Logging.Logger4Net.Write(Logging.LogLevel.Info, string.Format("Html Data Retrieved for {0} ", Name));
                            BenchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            this.Access = EStatus.Error;
                            Message = Message + System.Environment.NewLine + string.Format("Html Data Retrieved for : {0} ", Name);
                        }
                        else if (content.StartsWith("%PDF"))
                        {
                            Logging.Logger4Net.Write(Logging.LogLevel.Info, string.Format("PDF Data Retrieved for {0}", Name));
                            // Text is pulled from the PDF bytes. If that gives nothing, the raw
                            // decoded content is checked instead.
                            string textInPdf = PDFText.GetTextFromPDF(BenchmarkData);

                            if (string.IsNullOrEmpty(textInPdf))
                            {
                                textInPdf = content;
                            }

                            // An error found inside a PDF gives Fail, not Error, and its message
                            // is appended without a newline.
                            if (CheckHtml.CheckPDFErrors(textInPdf))
                            {
                                Access = EStatus.Fail;
                                Message += Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV374").ToString();
                            }
                            else
                            {
                                Access = EStatus.Pass;
                            }
                        }
                        else if (this.SelectedFormat.ToUpper().Trim() == "PDF")
                        {
                            bool enableHtmlWrite = false;
                            bool.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["EnableHtmlWrite"].ToString(), out enableHtmlWrite);
                            if (enableHtmlWrite)
                            {
                                Logging.Logger4Net.Write(Logging.LogLevel.Fatal, content.ToString());
                            }

                            Logging.Logger4Net.Write(Logging.LogLevel.Info, string.Format("Html Data Retrieved for {0} ", Name));
                            BenchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            this.Access = EStatus.Error;
                            Message = Message + System.Environment.NewLine + string.Format("Html Data Retrieved for : {0} ", Name);
                        }
                    }
                    else
                    {
                        Logging.Logger4Net.Write(Logging.LogLevel.Debug, string.Format("Excel Data Retrieved for {0}", Name));
                        Access = EStatus.Pass;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null BenchmarkData, sets Access to Error and sets the
                // same result code used for HTML pages.
                Logging.Logger4Net.WriteException(ex);

                Logging.Logger4Net.Write(Logging.LogLevel.Info, string.Format("Unable to benchmark {0} ", Name));
                BenchmarkResult = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                this.Access = EStatus.Error;
                Message = Message + System.Environment.NewLine + string.Format("Unable to benchmark for : {0} ", Name);
            }
        }

       public string GetPDFDataForTableau(string url)
       {
           // The URL is built and data downloaded only for a PDF Report, any Table, or a CROSSTAB
           // in a format other than DATA. In any other case the URL comes back unchanged and
           // BenchmarkData is not touched.
           if ((this.SelectedFormat.ToUpper().Trim() == "PDF" && this.ModelType == Selvivik.Entities.BIModelType.Report) || (ModelType == Selvivik.Entities.BIModelType.Table || (this.SelectedFormat.ToUpper().Trim() != "DATA" && ModelType == Selvivik.Entities.BIModelType.CROSSTAB)))
           {
               if (FiltersData != null && FiltersData.Length > 0)
               {
                   var value = System.Text.Encoding.UTF8.GetString(FiltersData);

                   var filterValues = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TableauFilter>>(value, new Converter.FilterValueConverter());

                   // Only filters marked Selected are used. Each one adds "&Name=values" with
                   // whatever GetValues returns, and is skipped when that is empty. For example,
                   // "...?:format=pdf" with Region giving "East" becomes
                   // "...?:format=pdf&Region=East".
                   var selFilters = filterValues.Where(f => f.Selected == true).ToList();

                   if (selFilters.Count > 0)
                   {
                       StringBuilder sbfilterurl = new StringBuilder(url);
                       foreach (TableauFilter tableauFilter in selFilters)
                       {
                           string values = tableauFilter.GetValues();
                           if (!string.IsNullOrEmpty(values))
                           {
                               sbfilterurl.Append(string.Format("&{0}={1}", tableauFilter.Name, values));

                           }
                       }
                       url = sbfilterurl.ToString();
                   }

               }

               if (ParametersCollection != null)
               {
                   var paramSelectedCollection = ParametersCollection.Where(p => p.Selected == true).ToList();
                   StringBuilder sbparamurl = new StringBuilder(url);

                   foreach (var param in paramSelectedCollection)
                   {
                       // Parameters without a current value, or with an empty one, are skipped.
                       // Values are escaped, so a value "a b" adds "&Name=a%20b". Parameter names
                       // are not escaped.
                       if (param.CurrentValue != null && !string.IsNullOrEmpty(param.CurrentValue.value.ToString()))
                       {
                           sbparamurl.Append(string.Format("&{0}={1}", param.Name, Uri.EscapeDataString(param.CurrentValue.value.ToString())));
                       }
                   }
                   url = sbparamurl.ToString();
               }

               string exceptionMessage = string.Empty;
               // The download result is stored directly in BenchmarkData. On a null result the
               // request is retried once with a cleared exceptionMessage. If the retry also
               // returns null, BenchmarkData stays null.
               BenchmarkData = Selvivik.Data.TableauServiceContext.Instance.GetHTMLReportDocumentData(this.BIModel, url, Settings.TimeOut, this.BIModel.Additional_cookie, ref exceptionMessage, false);               

               if (BenchmarkData == null)
               {
                   Logging.Logger4Net.Write(Logging.LogLevel.Debug, string.Format("Retrying again to get data"));

                   exceptionMessage = string.Empty;
                   BenchmarkData = Selvivik.Data.TableauServiceContext.Instance.GetHTMLReportDocumentData(this.BIModel, url, Settings.TimeOut, this.BIModel.Additional_cookie, ref exceptionMessage,false);
               }

           }
           // The URL is returned with any filter and parameter query parts appended, so the caller
           // sees the exact address that was requested.
           return url;
       }
    }
}
