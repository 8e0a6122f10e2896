/*
 * Compares two report outputs, a benchmark and a target, and returns an empty string when they
 * match or a message from the shared error-message collection otherwise. Spreadsheet outputs are
 * written to disk, converted to xlsx, imported with Telerik's spreadsheet model and exported sheet
 * by sheet to PDF; PDF outputs are written to disk directly. Each path then picks one of three
 * routes from configuration: the comparepdfcmd tool, the configured comparison executable, or
 * extracted text compared without case or outer whitespace. The model's SelectedFormat, Page and
 * Settings.PdfCompare steer these choices, and each early failure logs its message at Info level
 * before returning it.
 */
using System;
using System.IO;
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

namespace Selvivik.CommonControls.Model.Report
{
	public partial class ReportRunModel : SelvivikViewModelBase
	{
        /// <summary>
        /// Returns an empty string for a match or a message text otherwise. Any exception past the
        /// early returns is logged by the outer catch, and the method returns whatever results held
        /// at that moment, which is empty unless a comparison route had already set it.
        /// </summary>
        private string CompareExcelData(byte[] benchmarkData, byte[] target)
        {
            string results = string.Empty;
            try
            {
                    // Both providers are registered with the static
                    // WorkbookFormatProvidersManager, so the registration is process-wide and is
                    // repeated on every call. The xlsx instance is also used directly below to
                    // import the converted files.
                    IWorkbookFormatProvider exportFormatProvider1 = new Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf.PdfFormatProvider();
                    WorkbookFormatProvidersManager.RegisterFormatProvider(exportFormatProvider1);

                    Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx.XlsxFormatProvider xlsxFormatProvider = new XlsxFormatProvider();
                    WorkbookFormatProvidersManager.RegisterFormatProvider(xlsxFormatProvider);


                    // Extension for the temporary spreadsheet files. It is ".xls" unless the
                    // format is EXCEL2007 and UseXLSXfor2007 parses as true; ToUpper makes the
                    // format test case-insensitive. For example, "Excel2007" with the setting
                    // "True" gives ".xlsx", while "EXCEL2003" or any other format stays ".xls".
                    string httpgetExcelFormat = ".xls";
                    if (this.Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                    {
                        bool useXLSX = false;
                        // bool.TryParse leaves useXLSX false when the setting is neither "true"
                        // nor "false" in any casing, so an unexpected value falls back to ".xls".
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out useXLSX);
                        if (useXLSX)
                            httpgetExcelFormat = ".xlsx";
                        else
                            httpgetExcelFormat = ".xls";
                    }



                    string pdfsource = string.Empty;
                    string pdftarget = string.Empty;
                    // The HTML check runs only for formats other than EXCEL2003 and EXCEL2007.
                    // When either input is detected as HTML, the method returns the 0xBIV230 text
                    // directly and bypasses the final mapping, which would otherwise turn that
                    // text into 0xBIV367.
                    if (!this.Model.SelectedFormat.ToUpper().Equals("EXCEL2003") && !this.Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                    {
                        // Ensure not barf due to html string.
                        bool validhtml = CheckForHtmlData(benchmarkData);
                        if (validhtml)
                        {
                            results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                            Logger4Net.Write(LogLevel.Info, results);

                            return results;
                        }

                        validhtml = CheckForHtmlData(target);
                        if (validhtml)
                        {
                            results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                            Logger4Net.Write(LogLevel.Info, results);
                            return results;
                        }
                    }


                    // These empty workbooks are placeholders that the imports below replace.
                    Workbook workbook1 = new Workbook();
                    Workbook workbook2 = new Workbook();

                   
                    // Both inputs are written with the same extension, chosen from the one
                    // selected format, so the benchmark and the target are handled as the same
                    // spreadsheet type.
                    string excelFileOne = CreateExcelFile(benchmarkData, httpgetExcelFormat);

                    string excelFileTwo = CreateExcelFile(target, httpgetExcelFormat);


                    // To ensure create a file is always xlsx format
                    ExcelCompare excelCompare = new ExcelCompare();
                    // The converter's return values are the paths imported as xlsx below. An empty
                    // or null path means conversion failed and returns 0xBIV223 for the benchmark
                    // or 0xBIV224 for the target. The benchmark is tested first, so when both fail
                    // only 0xBIV223 is reported.
                    excelFileOne = excelCompare.ConvertXLStoXLSX(excelFileOne);
                    excelFileTwo = excelCompare.ConvertXLStoXLSX(excelFileTwo);

                    if (String.IsNullOrEmpty(excelFileOne))
                    {
                        results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                        Logger4Net.Write(LogLevel.Info, results);
                        return results;
                    }

                    if (String.IsNullOrEmpty(excelFileTwo))
                    {
                        results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                        Logger4Net.Write(LogLevel.Info, results);
                        return results;
                    }

                    // FileShare.ReadWrite lets the import open a file that another handle still
                    // holds open for writing. Each using block closes its stream as soon as the
                    // workbook is imported.
                    using (FileStream sourceStream = new FileStream(excelFileOne, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        workbook1 = xlsxFormatProvider.Import(sourceStream);

                    using (FileStream sourceStream = new FileStream(excelFileTwo, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        workbook2 = xlsxFormatProvider.Import(sourceStream);


                    // This spreadsheet PdfFormatProvider turns workbooks into fixed documents. The
                    // unqualified PdfFormatProvider used further down is the fixed-document one
                    // from the Telerik.Windows.Documents.Fixed namespace, and it writes the merged
                    // document as PDF bytes.
                    Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf.PdfFormatProvider pdffile = new Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf.PdfFormatProvider();

                    // In-memory buffers for the two PDFs. ToArray later copies their whole
                    // contents regardless of stream position.
                    Stream pdfSourceStream = new MemoryStream();
                    Stream pdfTargetStream = new MemoryStream();


                    // Worked example: a workbook with three worksheets goes through three passes.
                    // Each pass makes that sheet active, exports it and merges its pages onto the
                    // end, giving one document ordered by sheet index. The loop leaves the last
                    // sheet active.
                    try
                    {
                        //Use new method to get entire pages
                        RadFixedDocument finalExportedFixedDocument1 = new RadFixedDocument();
                        for (int i = 0; i < workbook1.Worksheets.Count; i++)
                        {
                            workbook1.ActiveWorksheet = workbook1.Worksheets[i];
                            var exportedFixedDocument = pdffile.ExportToFixedDocument(workbook1);
                            finalExportedFixedDocument1.Merge(exportedFixedDocument);
                        }

                        PdfFormatProvider provider = new PdfFormatProvider();

                        provider.Export(finalExportedFixedDocument1, pdfSourceStream);
                    }
                    catch
                    {
                        // If any step of the per-sheet export throws, the whole workbook is
                        // exported into the same stream through the spreadsheet provider's own
                        // Export instead.
                        pdffile.Export(workbook1, pdfSourceStream);
                    }


                    // CreatePdfFile receives the buffered bytes and returns the path that the
                    // comparison routes work on.
                    string pdfSource = CreatePdfFile(((MemoryStream)pdfSourceStream).ToArray());

                    try
                    {
                        //Use new method to get entire pages
                        RadFixedDocument finalExportedFixedDocument2 = new RadFixedDocument();
                        // The target workbook goes through the same per-sheet export and fallback,
                        // writing into pdfTargetStream.
                        for (int i = 0; i < workbook2.Worksheets.Count; i++)
                        {
                            workbook2.ActiveWorksheet = workbook2.Worksheets[i];
                            var exportedFixedDocument = pdffile.ExportToFixedDocument(workbook2);
                            finalExportedFixedDocument2.Merge(exportedFixedDocument);
                        }

                        PdfFormatProvider provider = new PdfFormatProvider();

                        provider.Export(finalExportedFixedDocument2, pdfTargetStream);
                    }
                    catch
                    {
                        pdffile.Export(workbook2, pdfTargetStream);
                    }

                    string pdfTarget = CreatePdfFile(((MemoryStream)pdfTargetStream).ToArray());

                    // Settings.PdfCompare picks either the appearance or the text argument string
                    // from configuration. The route test further down compares the picked string
                    // with the appearance string, so if both settings hold the same text, text
                    // mode also takes the appearance route.
                    string compareCMDBaseArgument = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
                    string comparePDFBaseArgument = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();
                    string customComparisonArguments = Settings.PdfCompare == EPDFCompare.Appearance ? compareCMDBaseArgument : comparePDFBaseArgument;

                    results = string.Empty;

                    // The configured comparison executable and pdftotext.exe must both exist under
                    // the executing directory. If either is missing, 0xBIV233 is returned before
                    // any comparison runs.
                    string executingDirectory = ConfigurationHelper.ExecutingDirectory;

                    string comparePDFPath = ConfigSharedData.Instance.ConfigSettings["ComparePDFApplicationExe"].ToString();
                    string comparePDFTxtPath = Path.Combine(executingDirectory, comparePDFPath);

                    if (File.Exists(comparePDFTxtPath) == false)
                    {
                        results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                        Logger4Net.Write(LogLevel.Info, results);
                        return results;
                    }

                    string toTxt = Path.Combine(executingDirectory, "pdftotext.exe");

                    if (File.Exists(toTxt) == false)
                    {
                        results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, results);
                        return results;
                    }

                    // Both flags stay false unless their settings parse as true.
                    // UseComparePDFCMDForPDFComparison takes priority over the appearance route
                    // because it is tested first.
                    bool useComparePDFForAppearanceComparison = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFForAppearanceComparison"].ToString(), out useComparePDFForAppearanceComparison);

                    bool useComparePDFCMD = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFCMDForPDFComparison"].ToString(), out useComparePDFCMD);

                    //Direct compare PDF Process
                    if (useComparePDFCMD)
                    {
                        // comparepdfcmd.exe is looked up in a comparepdfcmd subfolder of the
                        // executing directory, not at the configured executable path checked
                        // above.
                        string executingDirectoryOne = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                        string executingDirectoryTwo = Path.Combine(executingDirectoryOne, "comparepdfcmd.exe");

                        string opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                        double opacityData = Convert.ToDouble(opacity);

                        string dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                        double dpidata = Convert.ToDouble(dpi);

                        string DiffPDFApperanceString = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                        string DiffPDFTextString = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                        string customComparisonArgumentsDiff = Settings.PdfCompare == EPDFCompare.Appearance ? DiffPDFApperanceString : DiffPDFTextString;

                        string fontColor = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();

                        string viewPorts = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();

                        // Worked example with diff string X, opacity "0.5", viewport V, dpi "150",
                        // color red and paths a.pdf and b.pdf: the arguments become -c X  -opacity
                        // 0.5 -viewport V -dpi 150 -color red "a.pdf" "b.pdf". The double spaces
                        // around -opacity are kept as written, and the doubles are turned back
                        // into text with the current culture.
                        string comparePDFCMDArgs = string.Format("{0} \"{1}\" \"{2}\"", "-c " + customComparisonArgumentsDiff + "  -opacity  " + opacityData + " -viewport " + viewPorts + " -dpi " + dpidata + " -color " + fontColor, pdfSource, pdfTarget);

                        try
                        {
                            // A failure of the tool gives the 0xBIV227 message, which the final
                            // mapping reports as a difference.
                            results = ComparePdfCommand(executingDirectoryTwo, comparePDFCMDArgs);
                        }
                        catch (Exception ex)
                        {
                            // An exception from the tool is logged and leaves results empty, so
                            // the mapping below returns an empty result for it.
                            Logger4Net.WriteException(ex);
                        }
                    }
                    else if (customComparisonArguments == compareCMDBaseArgument
                            && useComparePDFForAppearanceComparison != false)
                    {
                            // RemoveStringfrompdf is applied to both PDF paths before the
                            // comparison executable is started on them.
                            Selvivik.Data.TreeModelData.Instance.RemoveStringfrompdf(pdfSource);
                            Selvivik.Data.TreeModelData.Instance.RemoveStringfrompdf(pdfTarget);

                            // The arguments are the configured comparison string followed by the
                            // two quoted PDF paths, benchmark first.
                            string pdfSourceDataOne = string.Format("{0} \"{1}\" \"{2}\"", customComparisonArguments, pdfSource, pdfTarget);

                            try
                            {
                                //USE new compare PDF (Convert into text and compare)
                                results = ComparePdfCommand(comparePDFTxtPath, pdfSourceDataOne);

                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Compare excel result:" + results);
                            }
                            catch (Exception ioe)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(ioe);
                            }
                            finally
                            {
                                // This finally removes both xlsx temp files whether the tool
                                // succeeded or threw. The PDF files are not deleted here.
                                File.Delete(excelFileOne);
                                File.Delete(excelFileTwo);
                            }
                    }
                    else
                    {
                        try
                        {
                            // Text route: each PDF is read back to text and passed through
                            // ParsePDFDocumentData before the comparison.
                            pdfsource = Selvivik.Data.PDFDateParser.ReadTextFromPdf(pdfSource);
                            pdfsource = Selvivik.Data.PDFDateParser.ParsePDFDocumentData(pdfsource);

                            pdftarget = Selvivik.Data.PDFDateParser.ReadTextFromPdf(pdfTarget);
                            pdftarget = Selvivik.Data.PDFDateParser.ParsePDFDocumentData(pdftarget);

                            // The comparison ignores case and leading or trailing whitespace, so
                            // "Total 10 " and "total 10" match and leave results empty. Any other
                            // difference sets the 0xBIV227 text.
                            if (string.Compare(pdfsource.ToLower().Trim(), pdftarget.ToLower().Trim()) == 0)
                            {
                                results = string.Empty;
                            }
                            else
                            {
                                results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                            }
                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Compare PDF result:" + results);
                            Logger4Net.Write(LogLevel.Info, string.Format("Completed Compare PDF files for Page({0})", this.Model.Page));
                        }
                        catch (Exception ioe)
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ioe);
                        }
                        finally
                        {
                            File.Delete(excelFileOne);
                            File.Delete(excelFileTwo);
                        }
                    }


                    // Fail strings come from a comma-separated setting. RemoveEmptyEntries drops
                    // blanks, but entries are not trimmed, so "error, differ" yields "error" and "
                    // differ" with its leading space. An empty setting yields no fail strings, so
                    // fail stays false.
                    bool fail = false;

                    string[] splitters = new string[] { "," };
                    string comparePDFFailStrings = ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString();

                    string[] failstrings = comparePDFFailStrings.Split(splitters, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string failstr in failstrings)
                    {
                        // Matching is a case-insensitive substring search. For example, results
                        // "Pages DIFFER" with fail string "differ" sets fail, and the loop stops
                        // at the first hit.
                        if (results.ToLower().Contains(failstr.ToLower()))
                        {
                            fail = true;
                            break;
                        }
                    }



                    // The outcomes are checked in order. A result containing the 0xBIV230 text
                    // becomes 0xBIV367 even if a fail string also matches. A non-empty result with
                    // a fail-string hit becomes 0xBIV227. Everything else becomes empty, including
                    // non-empty text with no hit, so the text route's 0xBIV227 survives only if
                    // that text contains a configured fail string.
                    if (!string.IsNullOrEmpty(results) && results.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString()))
                    {
                        results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV367").ToString();
                    }
                    else if (!string.IsNullOrEmpty(results) && fail != false)
                    {
                        results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                    }
                    else
                        results = String.Empty;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            return results;
        }

		/// <summary>
		/// Compares the model's BenchmarkData with TargetData as PDFs. The two text parameters are
		/// used only by the text route; the tool routes work on PDF files written from the raw
		/// data. Unlike CompareExcelData there is no fail-string mapping, so tool output is
		/// returned as it stands, and no temporary files are deleted.
		/// </summary>
		public string ComparePDFData(string resultTextOne, string resultTextTwo)
		{
            string results = string.Empty;
            try
            {

                // Ensure not barf due to html string.
                bool validhtml = CheckForHtmlData(this.Model.BenchmarkData);
                if (validhtml)
                {
                    results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                    Logger4Net.Write(LogLevel.Info, results);

                    return results;
                }

                validhtml = CheckForHtmlData(TargetData);
                if (validhtml)
                {
                    results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                    Logger4Net.Write(LogLevel.Info, results);
                    return results;
                }



                // An empty path from CreatePdfFile returns 0xBIV231 for the benchmark or 0xBIV232
                // for the target, and the benchmark is checked first.
                string pdfSource = CreatePdfFile(this.Model.BenchmarkData);
                string pdfTarget = CreatePdfFile(TargetData);


                if (String.IsNullOrEmpty(pdfSource))
                {
                    results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV231").ToString();
                    Logger4Net.Write(LogLevel.Info, results);
                    return results;
                }

                if (String.IsNullOrEmpty(pdfTarget))
                {
                    results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV232").ToString();
                    Logger4Net.Write(LogLevel.Info, results);
                    return results;
                }

                string executingDirectory = ConfigurationHelper.ExecutingDirectory;

                string comparePDFPath = ConfigSharedData.Instance.ConfigSettings["ComparePDFApplicationExe"].ToString();
                string comparePDFTxtPath = Path.Combine(executingDirectory, comparePDFPath);

                if (File.Exists(comparePDFTxtPath) == false)
                {
                    results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                    Logger4Net.Write(LogLevel.Info, results);
                    return results;
                }

                string toTxt = Path.Combine(executingDirectory, "pdftotext.exe");

                if (File.Exists(toTxt) == false)
                {
                    results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, results);
                    return results;
                }

                string compareCMDBaseArgument = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
                string comparePDFBaseArgument = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();
                string customComparisonArguments = Settings.PdfCompare == EPDFCompare.Appearance ? compareCMDBaseArgument : comparePDFBaseArgument;

                // Routes are chosen as in CompareExcelData: the command-line tool flag first, then
                // appearance mode with the appearance flag, then text.
                bool useComparePDFForAppearanceComparison = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFForAppearanceComparison"].ToString(), out useComparePDFForAppearanceComparison);

                bool useComparePDFCMD = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFCMDForPDFComparison"].ToString(), out useComparePDFCMD);



                //Direct compare PDF Process
                if (useComparePDFCMD)
                {
                    string executingDirectoryOne = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                    string executingDirectoryTwo = Path.Combine(executingDirectoryOne, "comparepdfcmd.exe");

                    string opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                    // A non-numeric setting throws here, and the outer catch logs it and returns
                    // the still-empty results.
                    double opacityData = Convert.ToDouble(opacity);

                    string dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                    double dpidata = Convert.ToDouble(dpi);

                    string DiffPDFApperanceString = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                    string DiffPDFTextString = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                    string customComparisonArgumentsDiff = Settings.PdfCompare == EPDFCompare.Appearance ? DiffPDFApperanceString : DiffPDFTextString;

                    string fontColor = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();

                    string viewPorts = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();

                    // Same argument layout as the worked example in CompareExcelData, with the
                    // benchmark PDF path before the target path.
                    string comparePDFCMDArgs = string.Format("{0} \"{1}\" \"{2}\"", "-c " + customComparisonArgumentsDiff + "  -opacity  " + opacityData + " -viewport "+ viewPorts + " -dpi "+ dpidata + " -color "+fontColor, pdfSource, pdfTarget);

                    try
                    {
                        results = ComparePdfCommand(executingDirectoryTwo, comparePDFCMDArgs);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                else if (customComparisonArguments == compareCMDBaseArgument && useComparePDFForAppearanceComparison != false)
                {
                    // These "path -" strings appear only in the two log lines; the tool receives
                    // pdfSourceDataOne instead.
                    string pdfSourceData = string.Format("{0} -", pdfSource);
                    string pdfTargetData = string.Format("{0} -", pdfTarget);

                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, string.Format("Comparing PDF files as Text for Page({0}) - Argument({1})", Model.Page, pdfSourceData));
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, string.Format("Comparing PDF files as Text for Page({0}) - Argument({1})", Model.Page, pdfTargetData));

                    Selvivik.Data.TreeModelData.Instance.RemoveStringfrompdf(pdfSource);
                    Selvivik.Data.TreeModelData.Instance.RemoveStringfrompdf(pdfTarget);

                    string pdfSourceDataOne = string.Format("{0} \"{1}\" \"{2}\"", customComparisonArguments, pdfSource, pdfTarget);

                    try
                    {
                        //USE new compare PDF (Convert into text and compare)
                        results = ComparePdfCommand(comparePDFTxtPath, pdfSourceDataOne);
                    }
                    catch (Exception ioe)
                    {
                        Selvivik.Common.Logging.Logger4Net.WriteException(ioe);
                    }
                }
                else
                {
                    try
                    {
                        // The text route uses the caller's texts rather than reading the PDFs
                        // back, then compares them without case or outer whitespace. If an
                        // exception is caught here, results stays empty.
                        resultTextOne = Selvivik.Data.PDFDateParser.ParsePDFDocumentData(resultTextOne);
                        resultTextTwo = Selvivik.Data.PDFDateParser.ParsePDFDocumentData(resultTextTwo);

                        if (string.Compare(resultTextOne.ToLower().Trim(), resultTextTwo.ToLower().Trim()) == 0)
                        {
                            results = string.Empty;
                        }
                        else
                        {
                            results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                        }
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Compare PDF result:" + results);
                        Logger4Net.Write(LogLevel.Info, string.Format("Completed Compare PDF files for Page({0})", Model.Page));
                    }
                    catch (Exception ioe)
                    {
                        Selvivik.Common.Logging.Logger4Net.WriteException(ioe);
                    }
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            return results;
		}

        private string ComparePdfDataold(byte[] benchmarkData, byte[] target)
        {
            string results = string.Empty;

            // Ensure not barf due to html string.
            bool validhtml = CheckForHtmlData(benchmarkData);
            if (validhtml)
            {
                results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                Logger4Net.Write(LogLevel.Info, results);

                return results;
            }

            validhtml = CheckForHtmlData(target);
            if (validhtml)
            {
                results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                Logger4Net.Write(LogLevel.Info, results);
                return results;
            }



            string pdfSource = CreatePdfFile(benchmarkData);
            string pdfTarget = CreatePdfFile(target);

           
            if (String.IsNullOrEmpty(pdfSource))
            {
                results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                Logger4Net.Write(LogLevel.Info, results);
                return results;
            }

            if (String.IsNullOrEmpty(pdfTarget))
            {
                results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                Logger4Net.Write(LogLevel.Info, results);
                return results;
            }

            string executingDirectory = ConfigurationHelper.ExecutingDirectory;

            string comparePDFPath = ConfigSharedData.Instance.ConfigSettings["ComparePDFApplicationExe"].ToString();
            string comparePDFTxtPath = Path.Combine(executingDirectory, comparePDFPath);

            if (File.Exists(comparePDFTxtPath) == false)
            {
                results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                Logger4Net.Write(LogLevel.Info, results);
                return results;
            }

            string toTxt = Path.Combine(executingDirectory, "pdftotext.exe");

            if (File.Exists(toTxt) == false)
            {
                results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, results);
                return results;
            }

            string originalResult = string.Empty;
            string newResult = string.Empty;

            // Both byte arrays are decoded as UTF-8 text up front. These strings are used only
            // when SkipReadingFileAgainUpgrade is true, in place of text read back from the PDF
            // files.
            using (var sr1 = new StreamReader(new MemoryStream(benchmarkData), System.Text.Encoding.UTF8))
            {
                originalResult = sr1.ReadToEnd();
            }

            using (var sr1 = new StreamReader(new MemoryStream(target), System.Text.Encoding.UTF8))
            {
                newResult = sr1.ReadToEnd();
            }

            string resultOne = string.Empty;
            string resultTwo = string.Empty;

            string compareCMDBaseArgument = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
            string comparePDFBaseArgument = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();
            string customComparisonArguments = Settings.PdfCompare == EPDFCompare.Appearance ? compareCMDBaseArgument : comparePDFBaseArgument;

            results = string.Empty;

            bool useComparePDFForAppearanceComparison = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFForAppearanceComparison"].ToString(), out useComparePDFForAppearanceComparison);

            // As in ComparePDFData, these strings serve only the log lines below.
            string pdfSourceData = string.Format("{0} -", pdfSource);
            string pdfTargetData = string.Format("{0} -", pdfTarget);

            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, string.Format("Comparing PDF files as Text for Page({0}) - Argument({1})", Model.Page, pdfSourceData));
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, string.Format("Comparing PDF files as Text for Page({0}) - Argument({1})", Model.Page, pdfTargetData));


            bool useComparePDFCMD = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFCMDForPDFComparison"].ToString(), out useComparePDFCMD);

            //Direct compare PDF Process
            if(useComparePDFCMD)
            {
                string executingDirectoryOne = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                string executingDirectoryTwo = Path.Combine(executingDirectoryOne, "comparepdfcmd.exe");

                string opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                double opacityData = Convert.ToDouble(opacity);

                string dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                double dpidata = Convert.ToDouble(dpi);

                string DiffPDFApperanceString = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                string DiffPDFTextString = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                string customComparisonArgumentsDiff = Settings.PdfCompare == EPDFCompare.Appearance ? DiffPDFApperanceString : DiffPDFTextString;

                string fontColor = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();

                string viewPorts = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();

                // Same argument layout as in CompareExcelData.
                string comparePDFCMDArgs = string.Format("{0} \"{1}\" \"{2}\"", "-c " + customComparisonArgumentsDiff + "  -opacity  " + opacityData + " -viewport " + viewPorts + " -dpi " + dpidata + " -color " + fontColor, pdfSource, pdfTarget);

                try
                {
                    results = ComparePdfCommand(executingDirectoryTwo, comparePDFCMDArgs);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            else if (customComparisonArguments == compareCMDBaseArgument
                && useComparePDFForAppearanceComparison != false)
            {
                // Appearance route: the tool's output is returned as it stands, and the finally
                // below deletes both PDFs whatever the outcome.
                Selvivik.Data.TreeModelData.Instance.RemoveStringfrompdf(pdfSource);
                Selvivik.Data.TreeModelData.Instance.RemoveStringfrompdf(pdfTarget);

                string pdfSourceDataOne = string.Format("{0} \"{1}\" \"{2}\"", customComparisonArguments, pdfSource, pdfTarget);

                try
                {

                        //USE new compare PDF (Convert into text and compare)
                        results = ComparePdfCommand(comparePDFTxtPath, pdfSourceDataOne);

                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Compare PDF result:" + results);
               
                }
                catch (Exception ioe)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ioe);
                }
                finally
                {
                    File.Delete(pdfSource);
                    File.Delete(pdfTarget);
                }
            }
            else
            {
                try
                {

                    // A false or unparseable setting rereads each PDF through ReadTextFromPdf, as
                    // the text route in CompareExcelData does.
                    bool skiprereading = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["SkipReadingFileAgainUpgrade"].ToString(), out skiprereading);


                    if (skiprereading)
                    {
                        resultOne = Selvivik.Data.PDFDateParser.ParsePDFDocumentData(originalResult);
                        resultTwo = Selvivik.Data.PDFDateParser.ParsePDFDocumentData(newResult);
                    }
                    else
                    {
                        resultOne = Selvivik.Data.PDFDateParser.ReadTextFromPdf(pdfSource);
                        resultOne = Selvivik.Data.PDFDateParser.ParsePDFDocumentData(resultOne);

                        resultTwo = Selvivik.Data.PDFDateParser.ReadTextFromPdf(pdfTarget);
                        resultTwo = Selvivik.Data.PDFDateParser.ParsePDFDocumentData(resultTwo);
                    }
                  

                    // Same trimmed, case-insensitive comparison. A difference returns the 0xBIV227
                    // text directly, since this method has no fail-string mapping.
                    if (string.Compare(resultOne.ToLower().Trim(), resultTwo.ToLower().Trim()) == 0)
                    {
                        results = string.Empty;
                    }
                    else
                    {
                        results = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                    }
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Compare PDF result:" + results);
                    Logger4Net.Write(LogLevel.Info, string.Format("Completed Compare PDF files for Page({0})", Model.Page));

                }
                catch (Exception ioe)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ioe);
                }
                finally
                {
                    // Both PDFs are deleted even after an exception. The comparepdfcmd route above
                    // leaves them on disk.
                    File.Delete(pdfSource);
                    File.Delete(pdfTarget);
                }


            }

            // Returns empty for a match or when a wrapped step threw, the 0xBIV227 text from the
            // text route, or the tool's raw output.
            return results;

        }
    }
}
