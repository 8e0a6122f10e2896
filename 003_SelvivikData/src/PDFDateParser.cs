/*
 * Strips run dates and times from text extracted from PDF reports. ReadTextFromPdf gets the text
 * either from pdftotext.exe or page by page through iTextSharp. MatchedPDFParserCheckStrings
 * passes that text through the same line scan that ParsePDFDocumentData uses: lines holding one of
 * the configured check strings are split on those strings, and the configured DateFormat and
 * TimeFormat regexes are run over each piece. ParsePDFDocumentData returns the cleaned text with
 * all whitespace removed, while MatchedPDFParserCheckStrings returns the matched values
 * themselves. ParsePDFDocumentDataOld does a similar strip with built-in patterns after "Time
 * run:" and "Date run:" markers, and MyLocationTextExtractionStrategy records the rectangle and
 * text of each rendered chunk.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Common.Configuration;

namespace Selvivik.Data
{
    /// <summary>
    /// Holds no state. Every method is static and reads its settings from ConfigSharedData on each
    /// call rather than caching them.
    /// </summary>
    public class PDFDateParser
    {
        /// <summary>
        /// Acts only when the text holds "Time run:" or "Date run:"; otherwise the input comes back
        /// unchanged. After each marker the segment is split on spaces. Its first token is dropped
        /// if it matches a date pattern and its second if it matches a time pattern, and all other
        /// tokens are appended trimmed with no separator. Example: "Report Date run: 10.02.2009
        /// 12:30:45 Page 1" becomes "Report Page1". A null input throws at the Contains call.
        /// </summary>
        public static string ParsePDFDocumentDataOld(string resultTextOne)
        {
            // Each pattern is anchored with ^ and $, so it must match a whole token, with dash,
            // space, slash or dot as separators. Matching is case-sensitive, so month names must
            // be upper case.
            string[] DateRegexpArray ={
                                        "^([1-9]|0[1-9]|1[012])[- /.]([1-9]|0[1-9]|[12][0-9]|3[01])[- /.][0-9]{4}$", //10.02.2009
                                        "^[0-9]{4}[- /.]([1-9]|0[1-9]|[12][0-9]|3[01])[- /.]([1-9]|0[1-9]|1[012])$", //2009.10.02
                                        "^([1-9]|0[1-9]|[12][0-9]|3[01])[- /.]([1-9]|0[1-9]|1[012])[- /.][0-9]{4}$", //10.02.2009
                                        "^([1-9]|0[1-9]|1[012])[- /.](JAN|FEB|MAR|MAY|APR|JUL|JUN|AUG|OCT|SEP|NOV|DEC)[- /.][0-9]{4}$", //08.MAY.2009
                                        "^[0-9]{2}[- /.]([1-9]|0[1-9]|[12][0-9]|3[01])[- /.]([1-9]|0[1-9]|1[012])$", //09.10.02
                                        "^([1-9]|0[1-9]|1[012])[- /.]([1-9]|0[1-9]|[12][0-9]|3[01])[- /.][0-9]{2}$", //10.02.09
                                        "^([1-9]|0[1-9]|[12][0-9]|3[01])[- /.]([1-9]|0[1-9]|1[012])[- /.][0-9]{2}$", //10.02.09
                                        "^([1-9]|0[1-9]|1[012])[- /.](JAN|FEB|MAR|MAY|APR|JUL|JUN|AUG|OCT|SEP|NOV|DEC)[- /.][0-9]{2}$" //08.MAY.09
                                    };
            // Covers h:mm:ss and hh:mm:ss forms, with or without an AM/PM suffix in either case.
            string[] TimeRegexpArray ={
                                        "^(([0-2][0-9]):[0-5][0-9]:[0-5][0-9](\\s)* [paPA][Mm])$",
                                        "^(([0-9]):[0-5][0-9]:[0-5][0-9](\\s)* [paPA][Mm])$",
                                        "^(([0-9]):[0-5][0-9]:[0-5][0-9])$",
                                        "^(([0-2][0-9]):[0-5][0-9]:[0-5][0-9])$",
                                        "^(([01]?[0-9]|2[0-3]):[0-5][0-9]:[0-5][0-9](\\s)* [paPA][Mm])$",
                                        "^(([01]?[0-9]|2[0-3]):[0-5][0-9]:[0-5][0-9])$"
                                       };
            string[] resultTextTwo;
            string[] Parsegroupdelimiter = { "Time run:", "Date run:" };
            string[] ParseDelimiter = { " " };
            if (resultTextOne.Contains("Time run:") || resultTextOne.Contains("Date run:"))
            {
                // RemoveEmptyEntries drops the empty piece produced when the text starts with a
                // marker. Element 0 is then the text after that first marker, and it is copied
                // below without any date or time stripping.
                resultTextTwo = resultTextOne.Split(Parsegroupdelimiter,
                    StringSplitOptions.RemoveEmptyEntries);
                string newtext = "";
                if (resultTextTwo != null && resultTextTwo.Length > 0)
                {
                    newtext = resultTextTwo[0];
                    for (int i = 1; i < resultTextTwo.Length; i++)
                    {
                        // Splitting only on spaces leaves line breaks inside tokens. A date
                        // followed by a newline and more text therefore fails the anchored
                        // patterns and is kept.
                        string[] text = resultTextTwo[i].Split(ParseDelimiter, StringSplitOptions.RemoveEmptyEntries);
                        bool isMatch = false;
                        for (int DateagainstRegEx = 0; DateagainstRegEx < DateRegexpArray.Length; ++DateagainstRegEx)
                        {
                            if (text.Length > 0 && System.Text.RegularExpressions.Regex.IsMatch(text[0].Trim(),
                                        DateRegexpArray[DateagainstRegEx]))
                            {
                                isMatch = true;
                            }
                        }
                        // Only the first token is tested as a date and only the second as a time;
                        // later tokens are kept even if they look like one.
                        if (!isMatch && text.Length > 0)
                        {
                            newtext += text[0].Trim();
                        }
                        isMatch = false;
                        for (int TimeagainstRegEx = 0; TimeagainstRegEx < TimeRegexpArray.Length; ++TimeagainstRegEx)
                        {
                            if (text.Length > 1 && System.Text.RegularExpressions.Regex.IsMatch(text[1].Trim(),
                                      TimeRegexpArray[TimeagainstRegEx]))
                            {
                                isMatch = true;
                            }
                        }
                        if (!isMatch && text.Length > 1)
                        {
                            newtext += text[1].Trim();
                        }
                        // Tokens are joined without spaces, so word boundaries inside the segment
                        // are lost.
                        for (int index = 2; index < text.Length; index++)
                        {
                            newtext += text[index].Trim();
                        }
                    }
                }
                resultTextOne = newtext;
            }
            return resultTextOne;
        }

        /// <summary>
        /// Splits the upper-cased PDFParserCheckStrings setting on newlines and commas into check
        /// strings, then walks the input line by line. Lines with no check string pass through as
        /// they are, and lines with one are rewritten as traced below. At the end every whitespace
        /// character, line breaks included, is removed, so the result is one continuous string.
        /// </summary>
        public static string ParsePDFDocumentData(string resultTextOne)
        {
            string[] arrText;
            string[] lineseparatorStrings = { Environment.NewLine, "," };
            string checkstrings = ConfigSharedData.Instance.ConfigSettings["PDFParserCheckStrings"].ToString().ToUpper().Trim();
            // Entries are trimmed only in the Contains test of the line scan; IndexOf and Split
            // use them as stored.
            string[] PDF_Parser_Check_Array = checkstrings.Split(lineseparatorStrings, StringSplitOptions.RemoveEmptyEntries);


            StringBuilder finalresult = new StringBuilder("");
            using (StringReader reader = new StringReader(resultTextOne))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    var containsStr = false;
                    var matchedstr = string.Empty;
                    // The first check string in config order that the line contains, ignoring
                    // case, sets the cut point; the others take part only in the Split further
                    // down.
                    foreach (var str in PDF_Parser_Check_Array)
                    {
                        if (line.ToUpper().Trim().Contains(str.ToUpper().Trim()))
                        {
                            containsStr = true;
                            matchedstr = str;
                            break;
                        }
                    }

                    if (containsStr)
                    {
                        var earlierstr = line.Trim();

                        // An exception from the cut is swallowed, leaving earlierstr as the whole
                        // trimmed line.
                        try
                        {
                            var maxindex = 0;
                            if (earlierstr.ToUpper().Contains(matchedstr))
                            {
                                maxindex = earlierstr.ToUpper().IndexOf(matchedstr);
                            }
                            // With the check string past the start, the text before it goes out as
                            // its own line. For example, "Page 1 DATE RUN: X" with check "DATE
                            // RUN:" appends "Page 1 " and continues with "DATE RUN: X". An index
                            // of 0 leaves the line whole.
                            if (maxindex > 0)
                            {
                                finalresult.AppendLine(earlierstr.Substring(0, maxindex));
                                earlierstr = earlierstr.Substring(maxindex, earlierstr.Length - maxindex);
                            }
                        }
                        catch
                        {
                        }

                        // Splitting on every check string works on the upper-cased text, so a
                        // rewritten line is upper case. With the check string at the start, the
                        // empty leading piece is dropped and arrText[0] is the text right after
                        // it.
                        arrText = earlierstr.ToUpper().Split(PDF_Parser_Check_Array, StringSplitOptions.RemoveEmptyEntries);
                        var extractdata = String.Empty;
                        // A line made only of check strings gives an empty arrText, and line keeps
                        // its original trimmed text.
                        if (arrText != null && arrText.Length > 0)
                        {
                            extractdata = arrText[0];

                            var splittedstring = String.Empty;
                            var filteredValue = String.Empty;

                            // The loop starts at 1, so arrText[0] is not written back into line.
                            // Only pieces after a second or later check string reach the output,
                            // and a line holding a single occurrence at its start becomes empty.
                            for (int i = 1; i < arrText.Length; i++)
                            {
                                // Stripping looks only at the first 40 characters of each piece,
                                // and the tail is added back untouched afterwards. For a
                                // 50-character piece, matches are removed from characters 0 to 39
                                // and characters 40 to 49 are appended as they were.
                                if (arrText[i].Length > 40)
                                {
                                    splittedstring = arrText[i].Substring(0, 40);
                                }
                                else
                                {
                                    splittedstring = arrText[i];
                                }
                                var dateFormat = ConfigSharedData.Instance.ConfigSettings["DateFormat"].ToString();
                                // IgnorePatternWhitespace makes unescaped spaces and # comments in
                                // the configured pattern insignificant, so a literal space in
                                // DateFormat or TimeFormat must be escaped or written as \s.
                                MatchCollection dateMatchings = Regex.Matches(splittedstring, dateFormat, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
                                splittedstring = RemoveMatchingsFromString(splittedstring, dateMatchings);

                                var timeformat = ConfigSharedData.Instance.ConfigSettings["TimeFormat"].ToString();
                                // Times are matched after dates are removed, so text already
                                // consumed by a date match cannot also yield a time match.
                                MatchCollection timeMatchings = Regex.Matches(splittedstring, timeformat, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
                                splittedstring = RemoveMatchingsFromString(splittedstring, timeMatchings);

                                if (arrText[i].Length > 40)
                                {
                                    splittedstring = splittedstring + arrText[i].Substring(40, arrText[i].Length - 40);
                                }

                                filteredValue = filteredValue + splittedstring;

                            }

                            line = filteredValue;
                        }
                    }

                    finalresult.AppendLine(line);

                }
            }

            var newresult = finalresult.ToString();
            // \s already covers tab, newline, carriage return and form feed, so every whitespace
            // character in the joined lines is removed.
            newresult = Regex.Replace(newresult, @"\t|\n|\r|\s|\f", "");

            return newresult.Trim();
        }
        /// <summary>
        /// Runs the same line scan as ParsePDFDocumentData on the text of the PDF at pdfpath, but
        /// collects matches instead of removing them. Every piece of a split line, index 0
        /// included, is searched in its first 40 characters. DateFormat matches are added first,
        /// then TimeFormat matches, duplicates included. If the PDF cannot be read, the text is
        /// empty and so is the list.
        /// </summary>
        public static List<string> MatchedPDFParserCheckStrings(string pdfpath)
        {
            string resultTextOne = ReadTextFromPdf(pdfpath);
            List<string> resultMatchingsList = new List<string>();
            string[] arrText;
            string[] lineseparatorStrings = { Environment.NewLine, "," };
            string checkstrings = ConfigSharedData.Instance.ConfigSettings["PDFParserCheckStrings"].ToString().ToUpper().Trim();
            string[] PDF_Parser_Check_Array = checkstrings.Split(lineseparatorStrings, StringSplitOptions.RemoveEmptyEntries);


            StringBuilder finalresult = new StringBuilder("");
            using (StringReader reader = new StringReader(resultTextOne))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    var containsStr = false;
                    var matchedstr = string.Empty;
                    foreach (var str in PDF_Parser_Check_Array)
                    {
                        if (line.ToUpper().Trim().Contains(str.ToUpper().Trim()))
                        {
                            containsStr = true;
                            matchedstr = str;
                            break;
                        }
                    }

                    if (containsStr)
                    {
                        var earlierstr = line.Trim();

                        try
                        {
                            var maxindex = 0;
                            if (earlierstr.ToUpper().Contains(matchedstr))
                            {
                                maxindex = earlierstr.ToUpper().IndexOf(matchedstr);
                            }
                            if (maxindex > 0)
                            {
                                finalresult.AppendLine(earlierstr.Substring(0, maxindex));
                                earlierstr = earlierstr.Substring(maxindex, earlierstr.Length - maxindex);
                            }
                        }
                        catch
                        {
                        }

                        arrText = earlierstr.ToUpper().Split(PDF_Parser_Check_Array, StringSplitOptions.RemoveEmptyEntries);
                        var extractdata = String.Empty;
                        if (arrText != null && arrText.Length > 0)
                        {
                            extractdata = arrText[0];

                            var splittedstring = String.Empty;
                            var filteredValue = String.Empty;

                            for (int i = 0; i < arrText.Length; i++)
                            {
                                if (arrText[i].Length > 40)
                                {
                                    splittedstring = arrText[i].Substring(0, 40);
                                }
                                else
                                {
                                    splittedstring = arrText[i];
                                }

                                var dateFormat = ConfigSharedData.Instance.ConfigSettings["DateFormat"].ToString();
                                MatchCollection dateMatchings = Regex.Matches(splittedstring, dateFormat, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
                                if (dateMatchings != null)
                                {
                                    foreach (var dateMatch in dateMatchings)
                                    {
                                        if (dateMatch != null)
                                        {
                                            resultMatchingsList.Add(dateMatch.ToString());
                                        }
                                    }
                                }

                                var timeformat = ConfigSharedData.Instance.ConfigSettings["TimeFormat"].ToString();
                                // Unlike ParsePDFDocumentData, times are searched in the same
                                // unstripped window, so text matched by both patterns is listed
                                // twice.
                                MatchCollection timeMatchings = Regex.Matches(splittedstring, timeformat, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
                                if (timeMatchings != null)
                                {
                                    foreach (var timeMatch in timeMatchings)
                                    {
                                        if (timeMatch != null)
                                        {
                                            resultMatchingsList.Add(timeMatch.ToString());
                                        }
                                    }
                                }

                            }
                        }
                    }

                }
            }
            return resultMatchingsList;
        }

        /// <summary>
        /// Each match's text is removed with string.Replace, which deletes every occurrence of it,
        /// not just the matched position. For example, "A 12:00 B 12:00" with one match "12:00"
        /// becomes "A  B ". A null or empty collection returns the line unchanged.
        /// </summary>
        private static string RemoveMatchingsFromString(string line, MatchCollection dateMatchings)
        {
            if (dateMatchings != null && dateMatchings.Count > 0)
            {
                foreach (var dateMatch in dateMatchings)
                {
                    if (dateMatch != null)
                    {
                        var formattedValue = dateMatch.ToString();
                        line = line.Replace(formattedValue, string.Empty);
                    }
                }
            }
            return line;
        }
        /// <summary>
        /// Returns the text of all pages. It returns an empty string after any exception, or when
        /// pdftotext.exe is selected but missing; errors are logged, not thrown.
        /// </summary>
        public static string ReadTextFromPdf(string pdfpath)
        {
            string text = string.Empty;
            try
            {
                bool usepdfutltio = false;
                // Any value that TryParse cannot read as true leaves the flag false and selects
                // iTextSharp.
                Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["UsePDFtoText"].ToString(), out usepdfutltio);
                if (usepdfutltio)
                {

                    string executionpath = ConfigurationHelper.ExecutingDirectory;
                    var PDFtoText = Path.Combine(executionpath, "pdftotext.exe");

                    // A missing executable is logged at Info level and returns empty without
                    // falling back to iTextSharp.
                    if (!File.Exists(PDFtoText))
                    {
                        var message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                        Logger4Net.Write(LogLevel.Info, message);
                        return string.Empty;
                    }

                    // The quotes keep paths with spaces in one argument, and the trailing "-" asks
                    // pdftotext to write the text to standard output instead of a file.
                    var arguments = string.Format("\"{0}\" -", pdfpath);
                    var processStartInfo = new ProcessStartInfo('"' + PDFtoText + '"', arguments);
                    text = RunCommands.GetCommandOutputSimple(processStartInfo, true);
                }
                else
                {
                    ITextExtractionStrategy its = new LocationTextExtractionStrategy();
                    text = String.Empty;
                    using (PdfReader reader = new PdfReader(pdfpath))
                    {
                        StringBuilder sb = new StringBuilder();
                        // iTextSharp numbers pages from 1 to NumberOfPages inclusive, and the page
                        // texts are joined with no separator.
                        for (int i = 1; i <= reader.NumberOfPages; i++)
                        {
                            // A location strategy accumulates the chunks it sees, so a fresh one
                            // per page keeps earlier pages' text out of the current page's result.
                            its = new LocationTextExtractionStrategy();
                            sb.Append(PdfTextExtractor.GetTextFromPage(reader, i, its));
                        }
                        text = sb.ToString();
                    }
                }


            }
            catch (Exception exp)
            {
                text = string.Empty;
                Logger4Net.WriteException(exp);
            }
            return text;

        }

    }

    /// <summary>
    /// Extracts text like its base class and also keeps the rectangle and text of every rendered
    /// chunk in myPoints. The list is never cleared here, so reusing one instance across pages
    /// accumulates chunks from all of them.
    /// </summary>
    public class MyLocationTextExtractionStrategy : LocationTextExtractionStrategy
    {

        //Hold each coordinate
        public List<RectAndText> myPoints = new List<RectAndText>();

        //Automatically called for each chunk of text in the PDF
        public override void RenderText(TextRenderInfo renderInfo)
        {
            // Calling the base first keeps the chunk in the base class's location-sorted text
            // result.
            base.RenderText(renderInfo);

            //Get the bounding box for the chunk of text
            var bottomLeft = renderInfo.GetDescentLine().GetStartPoint();
            // Descent line start gives the lower-left corner and ascent line end the upper-right,
            // so the box spans the full glyph height including descenders; I1 and I2 are the x and
            // y components.
            var topRight = renderInfo.GetAscentLine().GetEndPoint();

            //Create a rectangle from it
            var rect = new iTextSharp.text.Rectangle(
                                                    bottomLeft[Vector.I1],
                                                    bottomLeft[Vector.I2],
                                                    topRight[Vector.I1],
                                                    topRight[Vector.I2]
                                                  );

            //Add this to our main collection
            this.myPoints.Add(new RectAndText(rect, renderInfo.GetText()));
        }

    }

}
