/*
 * Compares the PDF output of the pre-run and post-run models for one page and derives database
 * column names and a timing warning for the run model. ComparePDFData first rejects HTML data, has
 * both run models write their PDF files, and checks that both file names and both helper
 * executables exist. It then takes one of three configured paths: an external diff tool given
 * opacity, DPI, colour and viewport arguments, the configured compare application for appearance
 * checks, or an in-process comparison of parsed text. Each failed check returns a message from the
 * shared error-code collection. GetUpdatedColumn chains the sanitizing, prefixing and renaming
 * helpers into a column name of at most 23 characters.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        #region public methods

        /// <summary>
        /// Returns a message from the error-code collection when a check fails, the external tool's
        /// output on the tool paths, or, on the text path, an empty string when the two texts
        /// match. resultTextOne and resultTextTwo are read only on the text path. An exception
        /// outside the inner try blocks is logged and the method returns whatever result held,
        /// which is empty unless a branch had already set it.
        /// </summary>
        public string ComparePDFData(string resultTextOne, string resultTextTwo)
        {
            string result = string.Empty;
            try
            {
                // Check if is html download. 
                bool hashtml = PreRunModel.CheckForHtmlData(PreRunModel.ConnectionOneModel);
                // The HTML check runs before any PDF file is written, so an HTML download returns
                // 0xBIV230 without creating files.
                if (hashtml)
                {
                    result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                    Logger4Net.Write(LogLevel.Error, result);
                    return result;
                }
                hashtml = PostRunModel.CheckForHtmlData(PreRunModel.ConnectionTwoModel);
                if (hashtml)
                {
                    result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                    Logger4Net.Write(LogLevel.Error, result);
                    return result;
                }
                // The file-name checks below read FileName after these calls, so both files must
                // be created first.
                PreRunModel.CreatePdfFile(Model.ConnectionOneModel);
                PostRunModel.CreatePdfFile(Model.ConnectionTwoModel);

                if (string.IsNullOrEmpty(PreRunModel.FileName))
                {
                    result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV231").ToString();
                    Logger4Net.Write(LogLevel.Error, result);
                    return result;
                }
                if (string.IsNullOrEmpty(PostRunModel.FileName))
                {
                    result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV232").ToString();
                    Logger4Net.Write(LogLevel.Error, result);
                    return result;
                }

                {
                    string tempDirectory = ConfigurationHelper.ExecutingDirectory;
                    string comparePDFApplicationExe = ConfigSharedData.Instance.ConfigSettings["ComparePDFApplicationExe"].ToString();
                    string comparePDFApplicationExePath = Path.Combine(tempDirectory, comparePDFApplicationExe);
                    // Both executables are checked whichever branch is later chosen, so a missing
                    // one returns 0xBIV233 even on the text path.
                    if (!File.Exists(comparePDFApplicationExePath))
                    {
                        result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                        Logger4Net.Write(LogLevel.Error, result);
                        return result;
                    }

                    string pdfToTextExePath = Path.Combine(tempDirectory, "pdftotext.exe");
                    if (!File.Exists(pdfToTextExePath))
                    {
                        result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                        Logger4Net.Write(LogLevel.Error, result);
                        return result;
                    }

                    string appearanceString = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
                    string textString = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();
                    // compareTypeString is passed as the first argument to the compare
                    // application, and it also decides whether the appearance branch can run.
                    string compareTypeString = Settings.PdfCompare == EPDFCompare.Appearance ? appearanceString : textString;

                    bool skipcall = false;
                    // TryParse sets skipcall to false when the setting is not a valid boolean, so
                    // only a literal true enables the appearance branch.
                    Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFForAppearanceComparison"].ToString(), out skipcall);

                    {
                        bool UseComparePDFCMDForPDFComparison = false;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFCMDForPDFComparison"].ToString(), out UseComparePDFCMDForPDFComparison);
                        // The diff-tool setting takes precedence over the appearance setting, and
                        // in-process text comparison is the fallback when neither applies.
                        if (UseComparePDFCMDForPDFComparison)
                        {
                            string comparePdfCMDfoldername = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                            string comparePdfCMD = Path.Combine(comparePdfCMDfoldername, @"comparepdfcmd.exe");
                            string opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                            double opacityd = Convert.ToDouble(opacity);
                            string dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                            double dpid = Convert.ToDouble(dpi);
                            string appearanceState = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                            string textState = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                            string compareStateString = Settings.PdfCompare == EPDFCompare.Appearance ? appearanceState : textState;
                            string colorn = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                            string viewportSet = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();


                            // For example, state X, opacity 0.5, viewport v, dpi 96, colour red
                            // and files a.pdf and b.pdf give: -c X  -opacity  0.5 -viewport v -dpi
                            // 96 -color red "a.pdf" "b.pdf". Only the two file paths are quoted,
                            // so a path with spaces stays one argument while config values are
                            // inserted as they are.
                            string argumentn = string.Format("{0} \"{1}\" \"{2}\"", "-c " + compareStateString + "  -opacity  " + opacityd + " -viewport " + viewportSet + " -dpi " + dpid + " -color " + colorn, PreRunModel.FileName, PostRunModel.FileName);
                            try
                            {
                                // The result is the tool's output or, if launching fails, the
                                // exception message followed by the 0xBIV227 message.
                                result = ComparePdfCommand(comparePdfCMD, argumentn);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                        }
                        else if (compareTypeString == appearanceString && skipcall != false)
                        {
                            // These strings are only written to the log, at Error level.
                            string arg_one = string.Format("{0} -", PreRunModel.FileName);
                            string arg_two = string.Format("{0} -", PostRunModel.FileName);

                            string log = string.Format("Comparing PDF files as Text for Page({0}) - Argument({1})",
                                this.Model.Page, arg_one);

                            Logger4Net.Write(LogLevel.Error, log);


                            log = string.Format("Comparing PDF files as Text for Page({0}) - Argument({1})",
                              this.Model.Page, arg_two);

                            Logger4Net.Write(LogLevel.Error, log);

                            // Both files go through RemoveStringfrompdf before the compare
                            // application reads them.
                            TreeModelData.Instance.RemoveStringfrompdf(PreRunModel.FileName);
                            TreeModelData.Instance.RemoveStringfrompdf(PostRunModel.FileName);
                            string argument = string.Format("{0} \"{1}\" \"{2}\"", compareTypeString, PreRunModel.FileName, PostRunModel.FileName);
                            try
                            {
                                result = ComparePdfCommand(comparePDFApplicationExePath, argument);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                        else
                        {
                            try
                            {
                                // The caller-supplied text, not the written files, is parsed here.
                                string textone = PDFDateParser.ParsePDFDocumentData(resultTextOne);
                                string texttwo = PDFDateParser.ParsePDFDocumentData(resultTextTwo);
                                // The comparison ignores case and surrounding whitespace: "Page 1
                                // " and "page 1" count as equal and give an empty result. A null
                                // from the parser would throw on ToLower; the inner catch logs it
                                // and result stays empty.
                                if (string.Compare(textone.ToLower().Trim(), texttwo.ToLower().Trim()) == 0)
                                    result = string.Empty;
                                else
                                {
                                    result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                                }
                                Logger4Net.Write(LogLevel.Error, "Compare PDF result:" + result);
                                Logger4Net.Write(LogLevel.Error, string.Format("Completed Compare PDF files for Page({0})", this.Model.Page));
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return result;
        }

        /// <summary>
        /// Works like ComparePDFData but takes its text from the two RunModel objects' Data bytes
        /// and has no outer try. An exception from the checks, the config lookups or the decoding
        /// therefore propagates to the caller. The three-way branch choice is the same. On the text
        /// path, SkipReadingFileAgainUpgrade chooses between the decoded bytes and text read back
        /// from the written PDF files.
        /// </summary>
        private string ComparePdfDataOld(RunModel preRunDataModel, RunModel postRunDataModel)
        {
            byte[] bytearry1 = preRunDataModel.Data;
            byte[] bytearry2 = postRunDataModel.Data;
            string result = string.Empty;
            // Check if is html download. 
            bool hashtml = PreRunModel.CheckForHtmlData(preRunDataModel.ConnectionOneModel);
            if (hashtml)
            {
                result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                Logger4Net.Write(LogLevel.Error, result);
                return result;
            }
            hashtml = PostRunModel.CheckForHtmlData(postRunDataModel.ConnectionTwoModel);
            if (hashtml)
            {
                result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                Logger4Net.Write(LogLevel.Error, result);
                return result;
            }
            PreRunModel.CreatePdfFile(Model.ConnectionOneModel);
            PostRunModel.CreatePdfFile(Model.ConnectionTwoModel);

            if (string.IsNullOrEmpty(PreRunModel.FileName))
            {
                result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV231").ToString();
                Logger4Net.Write(LogLevel.Error, result);
                return result;
            }
            if (string.IsNullOrEmpty(PostRunModel.FileName))
            {
                result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV232").ToString();
                Logger4Net.Write(LogLevel.Error, result);
                return result;
            }

            string tempDirectory = ConfigurationHelper.ExecutingDirectory;
            string comparePDFApplicationExe = ConfigSharedData.Instance.ConfigSettings["ComparePDFApplicationExe"].ToString();
            string comparePDFApplicationExePath = Path.Combine(tempDirectory, comparePDFApplicationExe);
            if (!File.Exists(comparePDFApplicationExePath))
            {
                result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                Logger4Net.Write(LogLevel.Error, result);
                return result;
            }
         
            string pdfToTextExePath = Path.Combine(tempDirectory, "pdftotext.exe");
            if (!File.Exists(pdfToTextExePath))
            {
                result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                Logger4Net.Write(LogLevel.Error, result);
                return result;
            }
            string pdfTextOne = string.Empty;
            string pdfTextTwo = string.Empty;
            // Both byte arrays are decoded as UTF-8 up front, whichever branch runs. A null Data
            // array makes the MemoryStream constructor throw, and the exception propagates.
            using (StreamReader readerone = new StreamReader(new MemoryStream(bytearry1), Encoding.UTF8)) { pdfTextOne = readerone.ReadToEnd(); }
            using (StreamReader readerTwo = new StreamReader(new MemoryStream(bytearry2), Encoding.UTF8)) { pdfTextTwo = readerTwo.ReadToEnd(); }

            string textone = string.Empty;
            string texttwo = string.Empty;
            string appearanceString = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
            string textString = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();
            string compareTypeString = Settings.PdfCompare == EPDFCompare.Appearance ? appearanceString : textString;
            bool skipcall = false;
            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFForAppearanceComparison"].ToString(), out skipcall);

            {
                // Unlike ComparePDFData, both file names are logged before the branch is chosen,
                // so they are logged on every path.
                string commandPrefix = string.Format("{0} -", PreRunModel.FileName);
                string commandSuffix1 = string.Format("{0} -", PostRunModel.FileName);
                string log = string.Format("Comparing PDF files as Text for Page({0}) - Argument({1})",
                this.Model.Page, commandPrefix);
                Logger4Net.Write(LogLevel.Error, log);
                log = string.Format("Comparing PDF files as Text for Page({0}) - Argument({1})",
                  this.Model.Page, commandSuffix1);
                Logger4Net.Write(LogLevel.Error, log);
                bool UseComparePDFCMDForPDFComparison = false;
                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFCMDForPDFComparison"].ToString(), out UseComparePDFCMDForPDFComparison);
                if (UseComparePDFCMDForPDFComparison)
                {
                    string comparePdfCMDfoldername = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                    string comparePdfCMD = Path.Combine(comparePdfCMDfoldername, @"comparepdfcmd.exe");
                    string opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                    double opacityd = Convert.ToDouble(opacity);
                    string dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                    double dpid = Convert.ToDouble(dpi);
                    string appearanceState = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                    string textState = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                    string compareStateString = Settings.PdfCompare == EPDFCompare.Appearance ? appearanceState : textState;
                    string colorn = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                    string viewportSet = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();

                    string argumentn = string.Format("{0} \"{1}\" \"{2}\"", "-c " + compareStateString + "  -opacity  " + opacityd + " -viewport " + viewportSet + " -dpi " + dpid + " -color " + colorn, PreRunModel.FileName, PostRunModel.FileName);
                    try
                    {
                        result = ComparePdfCommand(comparePdfCMD, argumentn);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                }
                else if (compareTypeString == appearanceString && skipcall != false)
                {
                    TreeModelData.Instance.RemoveStringfrompdf(PreRunModel.FileName);
                    TreeModelData.Instance.RemoveStringfrompdf(PostRunModel.FileName);
                    string argument = string.Format("{0} \"{1}\" \"{2}\"", compareTypeString, PreRunModel.FileName, PostRunModel.FileName);
                    try
                    {
                        result = ComparePdfCommand(comparePDFApplicationExePath, argument);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                else
                {
                    try
                    {
                        // When SkipReadingFileAgainUpgrade parses as true, the decoded Data text
                        // is compared. Otherwise the text is extracted again from the PDF files
                        // written above.
                        bool skipreadingagain = false;
                        Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["SkipReadingFileAgainUpgrade"].ToString(), out skipreadingagain);
                        if (skipreadingagain)
                        {
                            textone = PDFDateParser.ParsePDFDocumentData(pdfTextOne);
                            texttwo = PDFDateParser.ParsePDFDocumentData(pdfTextTwo);
                        }
                        else
                        {
                            textone = PDFDateParser.ReadTextFromPdf(PreRunModel.FileName);
                            textone = PDFDateParser.ParsePDFDocumentData(textone);
                            texttwo = PDFDateParser.ReadTextFromPdf(PostRunModel.FileName);
                            texttwo = PDFDateParser.ParsePDFDocumentData(texttwo);
                        }
                        if (string.Compare(textone.ToLower().Trim(), texttwo.ToLower().Trim()) == 0)
                            result = string.Empty;
                        else
                        {
                            result = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                        }
                        Logger4Net.Write(LogLevel.Error, "Compare PDF result:" + result);
                        Logger4Net.Write(LogLevel.Error, string.Format("Completed Compare PDF files for Page({0})", this.Model.Page));
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Starts the quoted command without the shell, with standard error and output redirected.
        /// It reads standard error to the end, then appends standard output, so the result is the
        /// error text followed by the output text.
        /// </summary>
        private string ComparePdfCommandOld(string comamnd, string argument)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(@"""" + comamnd + @"""", argument)
            {
                CreateNoWindow = true,
            };
            string result = string.Empty;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            using (Process proc = Process.Start(startInfo))
            {
                using (StreamReader reader = proc.StandardError)
                {
                    result = reader.ReadToEnd();
                }
                using (StreamReader reader = proc.StandardOutput)
                {
                    result += reader.ReadToEnd();
                }
            }
            return result;
        }
        /// <summary>
        /// Any failure to start or read the tool is logged and reported as the exception message
        /// followed by the 0xBIV227 message, so the comparison counts as failed.
        /// </summary>
        private string ComparePdfCommand(string command, string argument)
        {
            string output = string.Empty;
            try
            {
                // The command path is wrapped in double quotes before the shell launches it. The
                // string returned by RunCommands.GetCommandOutputSimple becomes the result.
                ProcessStartInfo startInfo = new ProcessStartInfo(@"""" + command + @"""", argument);
                startInfo.UseShellExecute = true;
                output = RunCommands.GetCommandOutputSimple(startInfo, true);
            }
            catch (Exception e)
            {
                output = e.Message + " " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                Logger4Net.WriteException(e);
            }
            return output;
        }
        /// <summary>
        /// Starts a process the same way as ComparePdfCommand but leaves UseShellExecute at its
        /// default. On failure it logs the exception and returns an empty string instead of an
        /// error message.
        /// </summary>
        private string CompareTextCommand(string comamnd, string argument)
        {
            string result = string.Empty;
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(@"""" + comamnd + @"""", argument);
                result = RunCommands.GetCommandOutputSimple(startInfo, true);
            }
            catch (Exception e)
            {
                result = string.Empty;
                Logger4Net.WriteException(e);
            }
            return result;
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Warns only when the post run is slower, measured as a percentage of the pre-run
        /// duration. For example, pre 2.0 and post 3.0 give (1.0 / 2.0) * 100 = 50, which exceeds a
        /// PercentageVariation of 20. A NaN on either side skips the check. A pre-run duration of 0
        /// with a positive post run gives positive infinity, which exceeds any finite threshold.
        /// </summary>
        private void calculateVariation()
        {
            if (!double.IsNaN(PostRunModel.Duration) && !double.IsNaN(PreRunModel.Duration))
            {
                if (PostRunModel.Duration > PreRunModel.Duration)
                {
                    double percentage = ((PostRunModel.Duration - PreRunModel.Duration) / PreRunModel.Duration) * 100;
                    if (percentage > (Settings.PercentageVariation))
                    {
                        // Message is appended to, so this text follows any messages already
                        // recorded.
                        Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV234").ToString();
                        // Fail and Error are left unchanged, so a timing warning never replaces a
                        // worse status.
                        if ((Status != EStatus.Fail) && (Status != EStatus.Error))
                        {
                            Status = EStatus.Warning;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Example: "Order Date" is sanitized to "Order_Date" and then prefixed to "C_Order_Date".
        /// If ColumnsList already holds that name, TrimRColumnName gives "CR_Order_Date". If that
        /// name also exists, the next pass gives "CR_CR_Order_Date", because "CR_" does not start
        /// with "C_". Names are renamed again until they are absent from ColumnsList.
        /// </summary>
        public string GetUpdatedColumn(string ColumnName, List<string> ColumnsList)
        {
            // The suffix is used only when the sanitized name equals a keyword. With 3 existing
            // columns, keyword "SELECT" becomes "SELECT_4" and then "C_SELECT_4".
            int count = ColumnsList.Count + 1;

            ColumnName = RemoveSpecialCharectersInColumnName(ColumnName);

            string[] arr = TreeModelData.Instance.Keywords_collection.Select(r => r.Keyword_Value.ToString().Trim()).ToArray();
            // The keyword match uses exact case and runs on the sanitized name, so "select" does
            // not match a keyword stored as "SELECT".
            if (arr.Contains(ColumnName))
                ColumnName += "_" + count;
            ColumnName = TrimColumnName(ColumnName);
            while (ColumnsList.Contains(ColumnName))
            {
                ColumnName = TrimRColumnName(ColumnName);

            }
            return ColumnName;
        }


        /// <summary>
        /// Strips leading and trailing underscores, drops a leading "C_", and prefixes "CR_". For
        /// example, "C_Order" becomes "Order" and then "CR_Order".
        /// </summary>
        public string TrimRColumnName(string ColumnName)
        {
            ColumnName = ColumnName.Trim('_');
            if (ColumnName.Trim().StartsWith("C_"))
            {
                ColumnName = ColumnName.Substring(2, ColumnName.Length - 2);

            }
            ColumnName = "CR_" + ColumnName;
            if (ColumnName.Length > 23)
            {
                // Names are cut to 23 characters, and any underscores left at the ends are
                // trimmed. A cut that ends on an underscore therefore yields fewer than 23
                // characters.
                ColumnName = ColumnName.Substring(0, 23).Trim('_');
            }
            return ColumnName;

        }
        /// <summary>
        /// Example: "Net Sales (USD)" becomes "Net_Sales__USD_", and collapsing the underscores
        /// gives "Net_Sales_USD_". Leading and trailing underscores are left here for
        /// TrimColumnName to remove.
        /// </summary>
        public string RemoveSpecialCharectersInColumnName(string ColumnName)
        {
            ColumnName = ColumnName.Replace("\"", "");
            string[] table1chars = { "!", "~", "@", "`", "#", "$", "%", "^", "&", "*", "(", ")", ":", ";", "|", "'", "<", ">", ".", "/", "?", "-", "+", "=", " ", "\"", "{", "}", "[", "]", "," };
            for (int i = 0; i < table1chars.Length; i++)
            {
                ColumnName = ColumnName.Replace(table1chars[i], "_");
            }
            // \p{Z} also catches Unicode separators, such as the non-breaking space, that the
            // plain space in the table misses.
            ColumnName = System.Text.RegularExpressions.Regex.Replace(ColumnName, @"\p{Z}", "_");
            // Collapsing runs after all the replacements means adjacent specials, such as " (",
            // leave a single underscore.
            ColumnName = System.Text.RegularExpressions.Regex.Replace(ColumnName, @"_+", "_");
            return ColumnName;
        }
        /// <summary>
        /// Example: "Net_Sales_USD_" is trimmed to "Net_Sales_USD" and becomes "C_Net_Sales_USD",
        /// 15 characters, so no cut is needed.
        /// </summary>
        public string TrimColumnName(string ColumnName)
        {
            ColumnName = ColumnName.Trim('_');

            ColumnName = "C_" + ColumnName;
            if (ColumnName.Length > 23)
            {
                ColumnName = ColumnName.Substring(0, 23).Trim('_');
            }

            return ColumnName;

        }

        /// <summary>
        /// Runs the given DDL against the work schema's database. Any exception is logged at Debug
        /// level and swallowed, and the affected-row count is discarded, so the caller cannot tell
        /// whether the drop succeeded.
        /// </summary>
        private static void DropTable(string srctable_ddl, Selvivik.Entities.WorkschemaModel workschema, int tc_id, int tp_id)
        {
            try
            {
                // The schema is registered first because the lookup on the next line indexes
                // DBManager.Databases by its Display_name.
                DBManager.AddDatabase(workschema);
                Database wrkDB = DBManager.Databases[workschema.Display_name];
                int Result = DB.ExecuteNonQuery(wrkDB, srctable_ddl);

            }
            catch (Exception)
            {
                Logger4Net.Write(LogLevel.Debug, "Error while dropping table");
            }
        }


    }
}
