/*
 * Writes report output bytes to uniquely named files under the application's Report folder and
 * compares benchmark and target outputs. CompareExcelDataN picks a file extension from the
 * selected format and a config switch, and for non-Excel formats rejects HTML-like payloads via
 * CheckForHtmlData. It then writes both payloads with CreateExcelFile and hands the two paths to
 * ExcelCompare, returning an empty string on a match or a coded message otherwise.
 * ComparePdfCommand and CompareTextCommand run an external command and return its output.
 * calculateVariation turns an over-slow run into a Warning, and Dispose tears down the browser
 * control on the application dispatcher.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using System;
using System.IO;
using System.Text;
using System.Windows.Controls;
using BusinessObjects.DSWS.Session;
using Selvivik.ArchitectedInterfaces;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf;
using System.Runtime.Remoting.Contexts;
using System.Diagnostics;
using Selvivik.Controls.Browser;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportRunModel : SelvivikViewModelBase
    {
        private EStatus _runStatus = EStatus.Running;
        TimeSpan tableauloginDuration = new TimeSpan();
        private String _targetdataString = String.Empty;

        private ReportModel _model = new ReportModel();
        private string _message = String.Empty;
        private ReportSettings _settings = new ReportSettings();

        /// <summary>
        /// Returns String.Empty when the two payloads match. Otherwise it returns the first failure
        /// in this order: an HTML payload (0xBIV230), a failed write of the benchmark (0xBIV223) or
        /// the target (0xBIV224), then a data or sheet mismatch.
        /// </summary>
        private String CompareExcelDataN(byte[] benchmarkData,byte[] target)
        {
            String msg = String.Empty;
            String file1 = String.Empty;
            String file2 = String.Empty;

            // The .xls default covers EXCEL2003 and also every non-Excel format, so those payloads
            // are compared as .xls files too.
            String @extension = ".xls";
            if (Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
            {
                Boolean useXLSX = false;
                // If the setting text does not parse as a boolean, TryParse leaves useXLSX false
                // and .xls is kept; "True" gives .xlsx.
                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out useXLSX);
                if (useXLSX)
                {
                    extension = ".xlsx";
                }
                else
                {
                    extension = ".xls";
                }



            }

            // Only non-Excel formats are checked for HTML. The benchmark is tested first, so when
            // both payloads are HTML the check returns after the first.
            if (Model.SelectedFormat.ToUpper().Equals("EXCEL2003") == false
                && Model.SelectedFormat.ToUpper().Equals("EXCEL2007") == false)
            {
                Boolean fromHtml = false;
                fromHtml = CheckForHtmlData(benchmarkData);
                if (fromHtml)
                {
                    msg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                    Logger4Net.Write(LogLevel.Error, msg);
                    return msg;
                }
                fromHtml = CheckForHtmlData(target);
                if (fromHtml)
                {
                    msg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                    Logger4Net.Write(LogLevel.Error, msg);
                    return msg;
                }
            }



            // Each call writes a new GUID-named file; an empty path means that write failed and
            // was logged by CreateExcelFile.
            file1 =CreateExcelFile(benchmarkData, extension);
            file2 = CreateExcelFile(target, extension);

            if(String.IsNullOrEmpty(file1))
            {
                msg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                Logger4Net.Write(LogLevel.Error, msg);
                return msg;
            }

            if(String.IsNullOrEmpty(file2))
            {
                msg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                Logger4Net.Write(LogLevel.Error, msg);
                return msg;
            }

            ExcelCompare excelCompare = new ExcelCompare();

            bool issheetMisMatch = false;

            // issheetMisMatch is filled in by reference, separately from the returned
            // data-mismatch flag.
            bool dataMisMatch = excelCompare.CompareExcelSheets(file1, file2, ref issheetMisMatch);
            if (dataMisMatch == false)
            {
                msg = String.Empty;
            }
            else
            {
                msg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
            }

            // Checked last, so a sheet mismatch replaces the 0xBIV227 data-mismatch message with
            // 0xBIV367.
            if(issheetMisMatch == true)
            {
                msg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV367").ToString();
            }

            return msg;
        }
        /// <summary>
        /// Decodes the whole payload as text and trims it. Because &amp;&amp; binds tighter than
        /// ||, the SSRS_SOAP_5_5 software type gates only the CheckHtml.ContainsHTML test, while
        /// the &lt;!DOCTYPE and &lt;taskResponse prefixes count for every BI type.
        /// </summary>
        private bool CheckForHtmlData(byte[] benchmarkData)
        {
            bool fromHtml = false;
            StreamReader sr;
            
            using (sr = new StreamReader(new MemoryStream(benchmarkData)))
            {
                var data = sr.ReadToEnd();
                if (data.Trim().StartsWith("<!DOCTYPE")
                    || data.Trim().StartsWith("<taskResponse")
                    || Model.BIModel.BI_Type.softwareType == BISoftware.SSRS_SOAP_5_5 && CheckHtml.ContainsHTML(data.ToString().Trim()))
                {
                    fromHtml = true;
                }

            }
            return fromHtml;
        }
        /// <summary>
        /// The command's output is returned as is, for the caller to interpret.
        /// </summary>
        private string ComparePdfCommand(string comamnd,string argument)
        {
            string result = String.Empty;
            try
            {
                // The command path is wrapped in quotes so a path containing spaces is passed as a
                // single executable name. Any failure yields the 0xBIV227 message instead of an
                // exception, so the comparison counts as failed.
                ProcessStartInfo startInfo = new ProcessStartInfo("\"" + comamnd + "\"",
                    argument);

                result = RunCommands.GetCommandOutputSimple(startInfo, true);
            }
            catch(Exception ex)
            {
                result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                Logger4Net.WriteException(ex);
            }

            return result;
        }
        /// <summary>
        /// Unlike ComparePdfCommand, a failure here yields an empty string, so by the result alone
        /// a failed launch looks the same as a command that printed nothing.
        /// </summary>
        private string CompareTextCommand(string comamnd, string argument)
        {
            string result = String.Empty;
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo("\"" + comamnd + "\"",
                    argument);

                result = RunCommands.GetCommandOutputSimple(startInfo, true);
            }
            catch (Exception ex)
            {
                result = String.Empty;
                Logger4Net.WriteException(ex);
            }
            return result;
        }

        /// <summary>
        /// Writes the bytes to a new GUID-named .pdf under AppDirectory\Report, creating the folder
        /// on demand, and returns the full path. It returns an empty string if writing throws.
        /// </summary>
        public string CreatePdfFile(byte[] data)
        {
            string Report_Folder = Path.Combine(ConfigurationHelper.AppDirectory, "Report");

            string filename = Path.Combine(Report_Folder, Guid.NewGuid().ToString() + ".pdf");


            if (!File.Exists(filename))
            {
                if (!Directory.Exists(Report_Folder))
                {
                    Directory.CreateDirectory(Report_Folder);
                }

                try
                {
                    using (FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
                    {
                        // A null data array throws inside the try, so it also ends in the logged
                        // exception and the empty-string result.
                        fileStream.Write(data, 0, data.Length);
                        fileStream.Close();

                    }

                    return filename;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }

            return String.Empty;
        }
        /// <summary>
        /// Same flow as CreatePdfFile, but the caller supplies the extension with its leading dot.
        /// For example, ".xlsx" gives Report\&lt;guid&gt;.xlsx.
        /// </summary>
        public string CreateExcelFile(byte[] data, String extension)
        {
            string Report_Folder = Path.Combine(ConfigurationHelper.AppDirectory, "Report");

            string filename = Path.Combine(Report_Folder, Guid.NewGuid().ToString() + extension);


            if (!File.Exists(filename))
            {
                if (!Directory.Exists(Report_Folder))
                {
                    Directory.CreateDirectory(Report_Folder);
                }

                try
                {
                    using (FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
                    {
                        fileStream.Write(data, 0, data.Length);
                        fileStream.Close();

                    }

                    return filename;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// filename comes in as a path without extension and leaves with .xml or .txt appended,
        /// even when the write then fails. The result is false only when the file write itself
        /// throws, because created starts as true.
        /// </summary>
        public bool CreateXmlFile(byte[] Data, ref string filename)
        {
            // Report_Folder is only created here; the file lands wherever the caller's filename
            // points.
            string Report_Folder = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
            bool created = true;

            try
            {
                String fileextension = ".xml";

                // A decoding failure is logged and the default .xml extension is kept.
                try
                {
                    using (StreamReader sr = new StreamReader(new MemoryStream(Data), Encoding.UTF8))
                    {
                        var res_data = sr.ReadToEnd();
                        // The check ignores case after UTF-8 decoding, so "<?XML" also selects
                        // .xml. Data with leading whitespace or a BOM character before the
                        // declaration gets .txt.
                        if (res_data.ToLower().StartsWith("<?xml"))
                        {
                            fileextension = ".xml";
                        }
                        else
                        {
                            fileextension = ".txt";
                        }

                    }
                }
                catch(Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                // For example, base "run1" with data starting "<?xml" becomes "run1.xml".
                filename = filename + fileextension;
                if (File.Exists(filename))
                {
                    // An existing file at the final path is deleted so the new content replaces
                    // it. A failed delete goes to the outer catch.
                    File.Delete(filename);
                }

                if (!File.Exists(filename))
                {
                    if (!Directory.Exists(Report_Folder))
                    {
                        Directory.CreateDirectory(Report_Folder);
                    }

                    try
                    {
                        using (FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
                        {
                            fileStream.Write(Data, 0, Data.Length);
                            fileStream.Close();
                        }

                        created = true;
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        created = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the write step are logged with 0xBIV058 and leave the returned
                // value unchanged.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV058").ToString());
            }

            return created;
        }
        /// <summary>
        /// Acts only when both durations are numbers and this run was slower than the benchmark.
        /// For example, a benchmark of 10 and a run of 13 give 30 percent; with PercentageVariation
        /// at 20, the 0xBIV256 message is added.
        /// </summary>
        private void calculateVariation(ReportSettings settings)
        {
            if (!Double.IsNaN(RunDuration) && !Double.IsNaN(Model.BenchmarkRunDuration) && RunDuration > Model.BenchmarkRunDuration)
            {
                // A benchmark of 0 with any positive run duration gives positive infinity, which
                // exceeds any finite threshold.
                Double percentage = ((RunDuration - Model.BenchmarkRunDuration) / Model.BenchmarkRunDuration) * 100;

                if (percentage > settings.PercentageVariation)
                {
                    // The message is appended, so earlier messages are kept.
                    Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV256").ToString();
                    // Fail and Error outrank Warning, so a slow run never softens a worse status.
                    if (RunStatus != EStatus.Fail && RunStatus != EStatus.Error)
                    {
                        RunStatus = EStatus.Warning;
                    }
                    
                }
            }

        }


        public void Dispose()
        {
            // The cleanup runs through ApplicationDispatcher, which keeps the control teardown off
            // the caller's own thread handling.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                if (BrowserControl != null)
                {
                    ((dynamic)BrowserControl).Dispose();
                    // Clearing the reference makes a second Dispose skip the control. The dynamic
                    // cast resolves Dispose at run time on whatever type the control has.
                    BrowserControl = null;



                }


                base.Dispose();
                // A full collection is forced after the base cleanup, and then finalization of
                // this instance is suppressed.
                GC.Collect();
                GC.SuppressFinalize(this);

            });
        }
    }
}
