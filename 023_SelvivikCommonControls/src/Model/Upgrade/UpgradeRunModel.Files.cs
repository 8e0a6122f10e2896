/*
 * Compares a benchmark and a target export of one report. Both are written to temporary files in
 * the application's Report folder, imported as workbooks, turned into PDFs, and the PDFs are
 * compared either with an external tool or by their extracted text. CompareExcelData drives this:
 * it uses CheckForHtmlData to reject exports whose text looks like HTML, and CreateExcelFile and
 * CreatePdfFile to put bytes on disk. GetUrl builds the report extract address from a connection
 * model and the shared Model's format, path, parameters and client state. DuplicateCookieChecker
 * rebuilds a cookie container, keeping only the first cookie for each name found in a configured
 * skip setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// Reads the whole export as text, using StreamReader's default encoding detection. It
        /// returns true when the trimmed text starts with "&lt;!DOCTYPE" or "&lt;taskResponse", or
        /// when the connection's BI software is OBIEE and CheckHtml.ContainsHTML reports markup.
        /// CompareExcelData calls it for each side on non-Excel formats and stops with 0xBIV230
        /// when it returns true.
        /// </summary>
        private bool CheckForHtmlData(byte[] benchmarkData)
        {
            bool isNotHtml = false;
            using (StreamReader sr = new StreamReader(new MemoryStream(benchmarkData)))
            {
                string htmlString = sr.ReadToEnd();
                if (htmlString.Trim().StartsWith("<!DOCTYPE") || htmlString.Trim().StartsWith("<taskResponse") || (Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.OBIEE && CheckHtml.ContainsHTML(htmlString.ToString().Trim())))
                {
                    isNotHtml = true;
                }
            }
            return isNotHtml;
        }

        /// <summary>
        /// Writes the bytes to a new GUID-named .pdf file under the Report folder in the
        /// application directory, creating the folder on first use, and returns the full path. A
        /// write failure is logged and gives an empty string, as does the case where the GUID path
        /// already exists, so callers must test for empty. The file is not removed here.
        /// </summary>
        public string CreatePdfFile(byte[] data)
        {
            string directoryPath = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
            string tempFilePath = Path.Combine(directoryPath, Guid.NewGuid().ToString() + ".pdf");

            if (!File.Exists(tempFilePath))
            {
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                try
                {
                    using (var fileStream = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write))
                    {
                        // A null array throws here, inside the try, so it is logged and the method
                        // returns an empty string.
                        fileStream.Write(data, 0, data.Length);
                        fileStream.Close();
                    }

                    return tempFilePath;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Compares benchmark and target exports of the same report. An empty return means the two
        /// match. Anything else is a message from the error code collection, or the raw text of an
        /// early failure. Every exception is logged. One in text extraction, or one reaching the outer
        /// handler, gives the 0xBIV227 message.
        /// </summary>
        private string CompareExcelData(byte[] benchmarkData, byte[] target)
        {
            string message = string.Empty;
            try
            {
                // Registers the PDF and XLSX providers with the shared
                // WorkbookFormatProvidersManager; this happens again on every call.
                WorkbookFormatProvidersManager.RegisterFormatProvider(new Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf.PdfFormatProvider());
                WorkbookFormatProvidersManager.RegisterFormatProvider(new Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx.XlsxFormatProvider());


                // The temp copies use .xls unless the format is EXCEL2007 and UseXLSXfor2007
                // parses as true; a setting that does not parse leaves the flag false, so .xls is
                // kept.
                string ExcelFileExtension = ".xls";

                if (Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                {
                    bool useExclusxfor2007 = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out useExclusxfor2007);
                    if (useExclusxfor2007)
                    {
                        ExcelFileExtension = ".xlsx";
                    }
                    else
                    {
                        ExcelFileExtension = ".xls";
                    }

                }

                // Only formats other than EXCEL2003 and EXCEL2007 go through the HTML check.
                // Either side that matches CheckForHtmlData's rules ends the run with 0xBIV230
                // before any file is written.
                if (!Model.SelectedFormat.ToUpper().Equals("EXCEL2003") && !Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                {
                    bool result = CheckForHtmlData(benchmarkData);
                    if (result)
                    {
                        message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                        Logger4Net.Write(LogLevel.Info, message);
                        return message;
                    }
                    result = CheckForHtmlData(target);
                    if (result)
                    {
                        message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                        Logger4Net.Write(LogLevel.Info, message);
                        return message;
                    }
                }
                // These empty workbooks are only placeholders; the imports below replace both.
                var wb1 = new Workbook();
                var wb2 = new Workbook();
                var strBenchMarkFilePath = CreateExcelFile(benchmarkData, ExcelFileExtension);
                var strTargetFilePath = CreateExcelFile(target, ExcelFileExtension);


                // Both temp files pass through ConvertXLStoXLSX, and the returned paths are what
                // the XlsxFormatProvider below imports. An empty result ends the run with 0xBIV223
                // for the benchmark or 0xBIV224 for the target.
                ExcelCompare eClass = new ExcelCompare();
                strBenchMarkFilePath = eClass.ConvertXLStoXLSX(strBenchMarkFilePath);
                strTargetFilePath = eClass.ConvertXLStoXLSX(strTargetFilePath);

                if (string.IsNullOrEmpty(strBenchMarkFilePath))
                {
                    message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                    Logger4Net.Write(LogLevel.Info, message);
                    return message;
                }
                if (string.IsNullOrEmpty(strTargetFilePath))
                {
                    message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                    Logger4Net.Write(LogLevel.Info, message);
                    return message;
                }
                XlsxFormatProvider formatProvider = new XlsxFormatProvider();

                // FileShare.ReadWrite lets the import open a file even if another handle still has
                // it open for writing.
                using (FileStream source = new FileStream(strBenchMarkFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    wb1 = formatProvider.Import(source);
                }
                using (FileStream source = new FileStream(strTargetFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    wb2 = formatProvider.Import(source);
                }

                Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf.PdfFormatProvider formatProvider1 = new Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf.PdfFormatProvider();
                Stream stream = new MemoryStream();
                Telerik.Windows.Documents.Fixed.Model.RadFixedDocument exportDocument;


                // Each sheet in turn is made active and exported to a fixed document, and the
                // pieces are merged in sheet order into one document, which is then written as
                // PDF. If anything in that throws, the whole workbook is exported straight to the
                // same stream with the spreadsheet PDF provider instead.
                try
                {
                    exportDocument = new Telerik.Windows.Documents.Fixed.Model.RadFixedDocument();
                    for (int sheet1Index = 0; sheet1Index < wb1.Worksheets.Count; sheet1Index++)
                    {
                        wb1.ActiveWorksheet = wb1.Worksheets[sheet1Index];
                        RadFixedDocument resultDocument = formatProvider1.ExportToFixedDocument(wb1);

                        exportDocument.Merge(resultDocument);
                    }
                    var pdffixeddocformatprovider = new Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider();
                    pdffixeddocformatprovider.Export(exportDocument, stream);
                }
                catch
                {
                    formatProvider1.Export(wb1, stream);
                }



                // The stream is the MemoryStream created above, so the cast holds. Its bytes
                // become the benchmark PDF at pdf1, which is empty if the write failed.
                string pdf1 = CreatePdfFile(((MemoryStream)stream).ToArray());

                Stream stream1 = new MemoryStream();

                Telerik.Windows.Documents.Fixed.Model.RadFixedDocument exportDocument1;

                // Same export for the target workbook, producing pdf2.
                try
                {
                    exportDocument1 = new Telerik.Windows.Documents.Fixed.Model.RadFixedDocument();
                    for (int sheet2Index = 0; sheet2Index < wb2.Worksheets.Count; sheet2Index++)
                    {
                        wb2.ActiveWorksheet = wb2.Worksheets[sheet2Index];
                        RadFixedDocument fdocument = formatProvider1.ExportToFixedDocument(wb2);

                        exportDocument1.Merge(fdocument);

                    }

                    var pdffixeddocformatprovider = new Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider();
                    pdffixeddocformatprovider.Export(exportDocument1, stream1);
                }
                catch
                {
                    formatProvider1.Export(wb2, stream1);
                }

                string pdf2 = CreatePdfFile(((MemoryStream)stream1).ToArray());

                // Settings.PdfCompare picks the command string: Appearance takes
                // ComparePDFApperanceString, and any other value takes ComparePDFTextString. That
                // choice also steers the branches below, because the appearance branch tests the
                // chosen string against the appearance string.
                string strExcelComparisonSettings = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
                string strExcelComparisonText = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();

                string strComparisonCommand = Settings.PdfCompare == EPDFCompare.Appearance ? strExcelComparisonSettings : strExcelComparisonText;
                message = string.Empty;
                string installedFullPath = ConfigurationHelper.ExecutingDirectory;
                string strComparePDFApplicationAppName = ConfigSharedData.Instance.ConfigSettings["ComparePDFApplicationExe"].ToString();
                string comApplicationPath = Path.Combine(installedFullPath, strComparePDFApplicationAppName);

                // Both the configured comparison executable and pdftotext.exe must be in the
                // executing directory. If either is missing, the run ends with 0xBIV233, even when
                // the branch taken later would not use it.
                if (!File.Exists(comApplicationPath))
                {
                    message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                    Logger4Net.Write(LogLevel.Info, message);
                    return message;
                }
                string PDFtoTextApplicationPath = Path.Combine(installedFullPath, "pdftotext.exe");

                if (!File.Exists(PDFtoTextApplicationPath))
                {
                    message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                    Logger4Net.Write(LogLevel.Info, message);
                    return message;
                }



                // Each flag stays false when its setting does not parse. The command-line tool
                // flag is tested first, so it takes precedence over the appearance flag.
                bool UseComparePDFForAppearanceComparison = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFForAppearanceComparison"].ToString(), out UseComparePDFForAppearanceComparison);

                bool UseComparePDFCMDForPDFComparison = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFCMDForPDFComparison"].ToString(), out UseComparePDFCMDForPDFComparison);

                if (UseComparePDFCMDForPDFComparison)
                {
                    string folderPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                    string comPdfCmdApplicationPath = Path.Combine(folderPath, "comparepdfcmd.exe");
                    string strComparePDFCMDOpacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();

                    double doubleValueOpacity = Convert.ToDouble(strComparePDFCMDOpacity);

                    string strComparePDFCMDDPI = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                    double doubleValueDPI = Convert.ToDouble(strComparePDFCMDDPI);


                    string strDifferenceAppearance = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                    string strDifferenceOpenText = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                    string strComparePdfCMDParameter = Settings.PdfCompare == EPDFCompare.Appearance ? strDifferenceAppearance : strDifferenceOpenText;

                    string strComparePdfColor = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();

                    string viewPort = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();

                    //-c text  -opacity 75 -viewport 10:10:600:600 -dpi 90  -color #FF8080

                    string strParameters = string.Format(@"{0} ""{1}"" ""{2}""", "-c " + strComparePdfCMDParameter + "  -opacity  " + doubleValueOpacity + " -viewport " +
                                                    viewPort + " -dpi " + doubleValueDPI + " -color " + strComparePdfColor, PreRunModel.FileName, PostRunModel.FileName);

                    // The arguments are the option block followed by the quoted PreRunModel and
                    // PostRunModel file names. A throw from the tool is logged and leaves the
                    // message empty, which the checks after the branches turn into a match.
                    try
                    {
                        message = ComparePdfCommand(comPdfCmdApplicationPath, strParameters);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }


                }
                else if (strComparisonCommand == strExcelComparisonSettings && UseComparePDFForAppearanceComparison)
                {
                    // This branch passes the tool the command string and both quoted PDF paths.
                    // The tool's output text becomes the message and is judged later against
                    // PDFComparisonFailStrings. The finally deletes the two spreadsheet temp files
                    // whatever happens.
                    TreeModelData.Instance.RemoveStringfrompdf(pdf1);
                    TreeModelData.Instance.RemoveStringfrompdf(pdf2);

                    var strParameter = string.Format(@"{0} ""{1}"" ""{2}""", strComparisonCommand, pdf1, pdf2);
                    try
                    {
                        message = ComparePdfCommand(comApplicationPath, strParameter);
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Compare excel result:" + message);
                    }
                    catch (Exception ex)
                    {
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    }
                    finally
                    {
                        File.Delete(strBenchMarkFilePath);
                        File.Delete(strTargetFilePath);
                    }
                }
                else
                {
                    // Each PDF's text is extracted, passed through
                    // PDFDateParser.ParsePDFDocumentData, then lower-cased and trimmed before
                    // comparing. For example, "Total 10 " and "total 10" match and give an empty
                    // message; any other difference gives 0xBIV227.
                    string strPage1 = "";
                    string strPage2 = "";
                    //Added to parse the data before doing text comparison

                    try
                    {
                        strPage1 = PDFDateParser.ReadTextFromPdf(pdf1);
                        strPage1 = PDFDateParser.ParsePDFDocumentData(strPage1);
                        strPage2 = PDFDateParser.ReadTextFromPdf(pdf2);
                        strPage2 = PDFDateParser.ParsePDFDocumentData(strPage2);
                        if (string.Compare(strPage1.ToLower().Trim(), strPage2.ToLower().Trim()) == 0)
                        {
                            message = string.Empty;
                        }
                        else
                        {
                            message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                        }

                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Compare PDF result:" + message);
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, string.Format(@"Completed Compare PDF files for Page({0})", Model.Page));
                    }
                    catch (Exception ex1)
                    {
                        // Any failure in extraction or parsing is logged and counted as a
                        // mismatch.
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex1);
                        message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                    }
                    finally
                    {
                        // The spreadsheet temp files are deleted whether the text comparison
                        // succeeded or threw.
                        File.Delete(strBenchMarkFilePath);
                        File.Delete(strTargetFilePath);
                    }
                }
                // Whatever the branch produced is reduced to one of three results.
                // PDFComparisonFailStrings is split on commas, dropping empty entries, and the
                // message is flagged when it contains any entry, ignoring case. For example, with
                // "differ,error" and tool output "Pages differ", the flag is set.
                bool textcomparisonfail = false;
                string exemessages = ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString();

                string[] splitmessages = exemessages.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string msg in splitmessages)
                {
                    if (message.ToLower().Contains(msg.ToLower()))
                    {
                        textcomparisonfail = true;
                        break;
                    }
                }

                // A message containing the 0xBIV230 text becomes 0xBIV367. Otherwise a non-empty
                // flagged message becomes 0xBIV227. Every other message is cleared to empty,
                // including a 0xBIV227 text from the text branch that contains none of the fail
                // strings.
                if (!string.IsNullOrEmpty(message) && message.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString()))
                {
                    message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV367").ToString();
                }
                else if (!string.IsNullOrEmpty(message) && textcomparisonfail != false)
                {
                    message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                }
                else
                {
                    message = string.Empty;
                }

            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
            }
            return message;
        }
        /// <summary>
        /// Works the same way as CreatePdfFile but uses the caller's extension, which must include
        /// the leading dot: ".xlsx" gives a GUID-named .xlsx file in the Report folder. Returns an
        /// empty string on failure.
        /// </summary>
        public string CreateExcelFile(byte[] data, string extension)
        {
            string directoryPath = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
            string tempFilePath = Path.Combine(directoryPath, Guid.NewGuid().ToString() + extension);

            if (!File.Exists(tempFilePath))
            {
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                try
                {
                    using (var fileStream = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write))
                    {
                        fileStream.Write(data, 0, data.Length);
                        fileStream.Close();
                    }

                    return tempFilePath;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }

            return string.Empty;
        }
        /// <summary>
        /// Builds the extract request address. The base is the part of Url before the first '?', or
        /// of Additional_url when the connection is a Selenium one with custom credentials. A base
        /// with no '?' is kept whole. Go&amp;Path= then adds the report path, trimmed, stripped of
        /// trailing slashes and escaped.
        /// </summary>
        private string GetUrl(BIModel bIModel)
        {
            string url = string.Empty;
            if (!bIModel.IsSeleniumConnection || !bIModel.UseCustomCredentials)
            {
                url = bIModel.Url.Split('?').FirstOrDefault();
            }
            else
            {
                url = bIModel.Additional_url.Split('?').FirstOrDefault();
            }

            // SelectedFormat is matched case-insensitively. PDF, DATA, EXCEL2007 and EXCEL2003 add
            // Action=Extract with format Pdf, csv, excel2007 or excel2003; any other format adds
            // only the path. For example, base "abc", path " /a/b/ " and format "pdf" give
            // "abc?Go&Path=%2Fa%2Fb&Action=Extract&format=Pdf".
            if (this.Model.SelectedFormat.ToUpper() == "PDF")
            {
                url = url + "?Go&Path=" + Uri.EscapeDataString(this.Model.ReportPath.Trim().TrimEnd('/')) + "&Action=Extract&format=Pdf";
            }
            else if (this.Model.SelectedFormat.ToUpper() == "DATA")
            {
                url = url + "?Go&Path=" + Uri.EscapeDataString(this.Model.ReportPath.Trim().TrimEnd('/')) + "&Action=Extract&format=csv";
            }
            else if (this.Model.SelectedFormat.ToUpper() == "EXCEL2007")
            {
                url = url + "?Go&Path=" + Uri.EscapeDataString(this.Model.ReportPath.Trim().TrimEnd('/')) + "&Action=Extract&format=excel2007";
            }
            else if (this.Model.SelectedFormat.ToUpper() == "EXCEL2003")
            {
                url = url + "?Go&Path=" + Uri.EscapeDataString(this.Model.ReportPath.Trim().TrimEnd('/')) + "&Action=Extract&format=excel2003";
            }
            else
            {
                url = url + "?Go&Path=" + Uri.EscapeDataString(this.Model.ReportPath.Trim().TrimEnd('/'));
            }

            // Credentials are added only when ModelVersion is 0, as escaped, trimmed NQUser and
            // NQPassword. Impersonation is checked before act-as, so with both set only
            // Impersonate is added; act-as alone adds RUNAS.
            if (bIModel.ModelVersion == 0)
            {
                if (bIModel.IsImpersonate)
                {
                    url = url + "&NQUser=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(bIModel.Password.Trim()) + "&Impersonate=" + Uri.EscapeDataString(bIModel.ImpersonateUserName.Trim());
                }
                else if (bIModel.IsActAs)
                {
                    url = url + "&NQUser=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(bIModel.Password.Trim()) + "&RUNAS=" + Uri.EscapeDataString(bIModel.ActAsUserName.Trim());
                }
                else
                {
                    url = url + "&NQUser=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(bIModel.Password.Trim());
                }
            }
            // Parameters and Parsed_ClientStateXML are appended as given, without escaping, so
            // they must already be in query-string form.
            if (!string.IsNullOrEmpty(this.Model.Parameters))

            {
                url = url + "&" + this.Model.Parameters;
            }


            if (!string.IsNullOrEmpty(this.Model.Parsed_ClientStateXML))

            {
                url = url + "&ClientStateXML=" + this.Model.Parsed_ClientStateXML;
            }
            return url;
        }
        /// <summary>
        /// Returns the container to use for later requests. A null input gives a new empty
        /// container. When IncludeDuplicateCookieCheckWebService is false or does not parse, the
        /// input container itself is returned unchanged.
        /// </summary>
        private CookieContainer DuplicateCookieChecker(CookieContainer Addcookie, BIModel userdata)
        {
            bool includeDuplicatecookie = false;
            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["IncludeDuplicateCookieCheckWebService"].ToString(), out includeDuplicatecookie);

            // SkipDuplicateCookie is upper-cased and trimmed once. Cookie names are then tested
            // against the whole string by substring match, not item by item.
            string skipDuplicateCookie = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();

            // USED to remove duplicate Cookies...
            CookieContainer newCookie = new CookieContainer();
            if (Addcookie != null)
            {
                if (includeDuplicatecookie)
                {
                    Logger4Net.Write(LogLevel.Info, "Duplicate Cookies may exist while using webserver");
                    Logger4Net.Write(LogLevel.Info, "Attempting to relogin by removing duplicate Cookies in webserver");
                    bool istrue = false;

                    // The private m_domainTable field of the container is read by reflection. Each
                    // entry's Values property, fetched the same way, yields the CookieCollections
                    // held for that domain.
                    Hashtable domains = (Hashtable)Addcookie.GetType().InvokeMember("m_domainTable",
                BindingFlags.NonPublic | BindingFlags.GetField |
                BindingFlags.Instance, null, Addcookie, new object[] { });

                    List<string> addedCookies = new List<string>();
                    foreach (object key in domains.Keys)
                    {
                        var domain = domains[key];
                        ICollection dom = (ICollection)domain.GetType().GetProperty("Values").GetGetMethod().Invoke(domain, (object[])null);
                        foreach (CookieCollection values in dom)
                        {
                            foreach (Cookie cookie in values)
                            {
                                // A cookie whose name is not found in the skip setting is always
                                // copied, even when that name was seen before. A name that is
                                // found is copied only the first time. Example: with setting "SID"
                                // and cookies SID, X, SID across domains, SID and X are copied
                                // once each.
                                if (!skipDuplicateCookie.ToUpper().Contains(cookie.Name.ToUpper().ToString().Trim()))
                                {
                                    newCookie.Add(cookie);
                                    addedCookies.Add(cookie.Name.ToUpper());
                                    istrue = true;
                                }
                                else if (!addedCookies.Contains(cookie.Name.ToUpper().ToString().Trim()))
                                {
                                    newCookie.Add(cookie);
                                    addedCookies.Add(cookie.Name.ToUpper());
                                    istrue = true;
                                }


                            }

                        }
                    }
                    // If no cookie was copied at all, the original container is returned instead
                    // of the empty one.
                    if (!istrue)
                    {
                        newCookie = Addcookie;
                    }
                }
                else
                {
                    newCookie = Addcookie;
                }
            }


            return newCookie;
        }
    }
}
