/*
 * Turns XML text returned by the BI server into model objects and into CSV text. Each parse method
 * escapes ampersands, logs the XML at Debug level, and then walks it with an XmlReader. When it
 * meets a wanted element, it takes that element's outer XML, mostly passes it through ReAlignxml,
 * and opens a fresh reader on that fragment, nesting readers as deep as the element tree it needs.
 * Values come from ReadInnerXml and are un-escaped by plain string replacement before they are
 * stored. Object, report, account and prompt parsers return lists of models, while ParseSAPDATA
 * fills a DataTable and returns it as CSV; RemoveFirstLines is a separate text helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Splits on CRLF, a lone CR or a lone LF, drops the first linesCount pieces and joins the
        /// rest with Environment.NewLine, so line endings come back normalised. For example,
        /// "a\r\nb\nc" with linesCount 1 gives "b" and "c" on two lines. A count at or above the
        /// number of lines gives an empty string, and a count of zero or below keeps every line.
        /// </summary>
        public String RemoveFirstLines(String text, int linesCount)
        {
            // Any exception is swallowed and the final return hands back the input unchanged.
            // Regex.Split throws ArgumentNullException for a null text, so a null input comes back
            // as null.
            try
            {
                // "\r\n" is listed before "\r" because alternation tries left to right. A Windows
                // line break therefore counts as one separator; if "\r" came first, it would also
                // yield an empty piece between the CR and the LF.
                var lines = Regex.Split(text, "\r\n|\r|\n").Skip(linesCount);
                return string.Join(
                    Environment.NewLine, lines.ToArray());
            }
            catch
            {

            }
            return text;
        }

        /// <summary>
        /// Escapes every ampersand that does not already start an entity or character reference,
        /// so a bare "&" in server text cannot break the reader while escaped text is kept.
        /// </summary>
        private static string EscapeBareAmpersands(string xml)
        {
            // Example: "&copy;" is not in the lookahead list, so it becomes "&#38;copy;" and reads
            // back as literal text. "&#169;", "&#xA9;" and "&lt;" are left alone. The replacement
            // "&#38;" is itself a numeric reference, so running this twice escapes nothing more.
            return Regex.Replace(xml, @"&(?!#[0-9]+;|#x[0-9a-fA-F]+;|(amp|lt|gt|quot|apos);)", "&#38;");
        }

        /// <summary>
        /// Collects a BIModel for each REPORT element it reaches, in any letter case, taking Id
        /// from an ID child and Name from a NAME child. Each REPORT and each child is copied out
        /// with ReadOuterXml and re-read by a new reader, so the inner loops see only that
        /// fragment.
        /// </summary>
        public List<BIModel> ParseSAPObjectsReports(string data)
        {
            List<BIModel> returnObj = new List<BIModel>();

            // XmlResolver null stops the reader from fetching external DTDs or entities, while
            // DTDs in the text are still parsed. MaxCharactersFromEntities caps entity expansion
            // at 1024 characters, and a document that expands further makes the reader throw
            // XmlException. The same settings object is shared by every nested reader in this
            // method.
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.XmlResolver = null;
            readerSettings.ProhibitDtd = false;
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            readerSettings.MaxCharactersFromEntities = 1024;
            // Replaced by a new instance at each REPORT, so the object created here is never added
            // to the result.
            BIModel bImodel = new BIModel();
            // Every ampersand that does not already start an entity or character reference is
            // escaped before parsing, so a bare "&" in server text cannot break the reader. Values
            // read back later are un-escaped by hand. For example, raw "A & B" becomes
            // "A &#38; B" and is read as "A & B". An already-escaped "A &amp; B" is left as it is
            // and is also read as "A & B".
            data = EscapeBareAmpersands(data);
            // The logged text is the escaped form, so it shows "&#38;" where the server sent a
            // bare ampersand.
            Logger4Net.Write(
                global::Selvivik.Common.Logging.LogLevel.Debug,
                @"XML while parsing sap objects : " + Environment.NewLine);
            Logger4Net.Write(
                global::Selvivik.Common.Logging.LogLevel.Debug,
                data);
            // Each loop step calls MoveToContent, which skips whitespace, comments and processing
            // instructions, so the name test sees the next element or text node.
            XmlReader reader =
                    XmlReader.Create(new StringReader(ReAlignxml(data)), readerSettings);
            while (reader.EOF == false)
            {
                reader.MoveToContent();
                // Name is upper-cased before comparing, so <report>, <Report> and <REPORT> all
                // match. Name includes any namespace prefix, so "x:report" would not match.
                if (reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "REPORT")
                {
                    bImodel = new BIModel();
                    // ReadOuterXml returns the whole REPORT element as text and moves the outer
                    // reader past its end tag, so the outer loop does not visit the report's
                    // children itself.
                    String strXmlREPORT = reader.ReadOuterXml();
                    Logger4Net.Write(
                        global::Selvivik.Common.Logging.LogLevel.Debug,
                        @"XML while parsing sap objects -- Reports : " + Environment.NewLine);
                    Logger4Net.Write(
                        global::Selvivik.Common.Logging.LogLevel.Debug,
                        strXmlREPORT);
                    XmlReader reader0 =
                        XmlReader.Create(new StringReader(ReAlignxml(strXmlREPORT)), readerSettings);
                    while (reader0.EOF == false)
                    {
                        reader0.MoveToContent();
                        if (reader0.NodeType == XmlNodeType.Element && reader0.Name.ToUpper() == "ID")
                        {
                            String strXmlID = string.Empty;
                            strXmlID = reader0.ReadOuterXml();
                            // The ID fragment is read again on its own so the inner loop can stop
                            // on the ID element and take its text.
                            XmlReader reader1 =
                                    XmlReader.Create(new StringReader(ReAlignxml(strXmlID)), readerSettings);
                            while (reader1.EOF == false)
                            {
                                reader1.MoveToContent();
                                if (reader1.NodeType == XmlNodeType.Element && reader1.Name.ToUpper() == "ID")
                                {
                                    strXmlID = string.Empty;
                                    // Convert.ToInt32 throws FormatException for text that is not
                                    // an integer and OverflowException past Int32 range. Neither
                                    // is caught here, so one bad ID ends the whole parse. For
                                    // example, "<ID>42</ID>" gives Id 42.
                                    bImodel.Id = Convert.ToInt32(reader1.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString());
                                }
                                reader1.Read();
                            }
                        }
                        if (reader0.NodeType == XmlNodeType.Element && reader0.Name.ToUpper() == "NAME")
                        {
                            String strXmlNAME = string.Empty;
                            strXmlNAME = reader0.ReadOuterXml();
                            XmlReader reader1 =
                                    XmlReader.Create(new StringReader(ReAlignxml(strXmlNAME)), readerSettings);
                            while (reader1.EOF == false)
                            {
                                reader1.MoveToContent();
                                if (reader1.NodeType == XmlNodeType.Element && reader1.Name.ToUpper() == "NAME")
                                {
                                    strXmlNAME = string.Empty;
                                    // ReadInnerXml re-escapes markup characters, so "&lt;", "&gt;"
                                    // and "&amp;" are turned back. For example, a name "A<B" comes
                                    // out of ReadInnerXml as "A&lt;B" and is stored as "A<B".
                                    // "&amp;" is replaced last, so the text "&amp;lt;" becomes
                                    // "&lt;" rather than "<".
                                    bImodel.Name = reader1.ReadInnerXml().Replace("&#38", "&").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");
                                }
                                reader1.Read();
                            }
                        }
                        reader0.Read();
                    }
                    // Every model from this method gets the same Tag, whatever the report XML
                    // holds.
                    bImodel.Tag = "webi-report";
                    returnObj.Add(bImodel);
                }
                reader.Read();
            }
            return returnObj;
        }

        /// <summary>
        /// Builds a BIModel for each ENTRY element it reaches. UserName comes from the NAME inside
        /// AUTHOR and CreatedDate from UPDATED. Id, CUID, Name and Tag come from ATTR elements
        /// chosen by their name attribute, and Paths is then copied from Name.
        /// </summary>
        public List<BIModel> ParseSAPObjects(string data)
        {
            List<BIModel> returnObj = new List<BIModel>();

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.XmlResolver = null;
            readerSettings.ProhibitDtd = false;
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            readerSettings.MaxCharactersFromEntities = 1024;
            BIModel bImodel = new BIModel();
            // Same escaping as the report parser: bare ampersands are escaped, while existing
            // entity and character references are kept.
            data = EscapeBareAmpersands(data);
            Logger4Net.Write(
                global::Selvivik.Common.Logging.LogLevel.Debug,
                @"XML while parsing sap objects : " + Environment.NewLine);
            Logger4Net.Write(
                global::Selvivik.Common.Logging.LogLevel.Debug,
                data);
            XmlReader reader =
                    XmlReader.Create(new StringReader(ReAlignxml(data)), readerSettings);
            while (reader.EOF == false)
            {
                reader.MoveToContent();

                if (reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "ENTRY")
                {
                    bImodel = new BIModel();
                    String strXmlENTRY = reader.ReadOuterXml();
                    Logger4Net.Write(
                        global::Selvivik.Common.Logging.LogLevel.Debug,
                        @"XML while parsing sap objects -- entry : " + Environment.NewLine);
                    Logger4Net.Write(
                        global::Selvivik.Common.Logging.LogLevel.Debug,
                        strXmlENTRY);
                    // The entry fragment gets its own reader, so AUTHOR, UPDATED and ATTR elements
                    // are looked up only inside this ENTRY.
                    XmlReader reader0 =
                        XmlReader.Create(new StringReader(ReAlignxml(strXmlENTRY)), readerSettings);


                    while (reader0.EOF == false)
                    {
                        reader0.MoveToContent();
                        if (reader0.NodeType == XmlNodeType.Element && reader0.Name.ToUpper() == "AUTHOR")
                        {
                            String strXmlAUTHOR = string.Empty;
                            strXmlAUTHOR = reader0.ReadOuterXml();
                            XmlReader reader1 =
                                    XmlReader.Create(new StringReader(ReAlignxml(strXmlAUTHOR)), readerSettings);
                            while (reader1.EOF == false)
                            {
                                reader1.MoveToContent();
                                // Only a NAME element inside AUTHOR is read; any other AUTHOR
                                // child is ignored.
                                if (reader1.NodeType == XmlNodeType.Element && reader1.Name.ToUpper() == "NAME")
                                {
                                    strXmlAUTHOR = string.Empty;
                                    bImodel.UserName = reader1.ReadInnerXml().Replace("&#38", "&").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");
                                }                                
                                reader1.Read();
                            }
                        }

                        if (reader0.NodeType == XmlNodeType.Element && reader0.Name.ToUpper() == "UPDATED")
                        {
                            String strXmlUPDATED = string.Empty;
                            strXmlUPDATED = reader0.ReadOuterXml();
                            XmlReader reader1 =
                                    XmlReader.Create(new StringReader(ReAlignxml(strXmlUPDATED)), readerSettings);
                            // This loop has no element check and tries ReadInnerXml on each
                            // content node of the UPDATED fragment, the first being the UPDATED
                            // element itself.
                            while (reader1.EOF == false)
                            {
                                reader1.MoveToContent();
                                strXmlUPDATED = string.Empty;
                                try
                                {
                                    // Convert.ToDateTime parses with the current thread culture.
                                    // Any failure is swallowed, so CreatedDate keeps whatever
                                    // value it held before.
                                    bImodel.CreatedDate = Convert.ToDateTime(reader1.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString());
                                }
                                catch
                                {

                                }
                                reader1.Read();
                            }
                        }
                        // ATTR names are compared exactly and case-sensitively here ("id", "cuid",
                        // "name", "type"), unlike the account parser, which upper-cases. An ATTR
                        // with any other name is passed over.
                        if (reader0.NodeType == XmlNodeType.Element && reader0.Name.ToUpper() == "ATTR")
                        {
                            string attrName = string.Empty;
                            if (reader0.HasAttributes)
                            {
                                attrName = Convert.ToString(reader0.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                                if(attrName=="id")
                                {
                                    // As in the report parser, a non-integer id throws and ends
                                    // the parse, because there is no catch around it.
                                    bImodel.Id = Convert.ToInt32(reader0.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString());
                                }
                                if (attrName == "cuid")
                                {
                                    bImodel.sap_item_CUID = reader0.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                }
                                if(attrName=="name")
                                {
                                    // Only the name field undoes "&lt;" and "&gt;". cuid and type
                                    // values keep those escapes if they contain "<" or ">".
                                    bImodel.Name = reader0.ReadInnerXml().Replace("&#38", "&").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");
                                }
                                if(attrName=="type")
                                {
                                    bImodel.Tag = reader0.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                }
                            }
                        }
                        reader0.Read();
                    }
                    // Paths is copied once the whole entry has been read, so it matches the last
                    // name ATTR in the entry.
                    bImodel.Paths = bImodel.Name;
                    returnObj.Add(bImodel);
                }
                reader.Read();
            }
            return returnObj;
        }
        /// <summary>
        /// Builds an OBIEEAccounts for each ENTRY element it reaches and stamps it with Get_Type,
        /// so users and groups parsed by separate calls keep their kind. Fields come from ATTR
        /// elements whose name attribute, compared case-insensitively, is CUID, ID, TITLE or
        /// DESCRIPTION.
        /// </summary>
        public List<OBIEEAccounts> ParseSAPUserOrGroup(string data, OBIEEAccountType Get_Type)
        {
            List<OBIEEAccounts> returnObj = new List<OBIEEAccounts>();

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.XmlResolver = null;
            readerSettings.ProhibitDtd = false;
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            readerSettings.MaxCharactersFromEntities = 1024;
            OBIEEAccounts bImodel = new OBIEEAccounts();
            // Unlike the object parsers, every ampersand is replaced, including one that already
            // starts an entity. For example, raw "R&D" becomes "R&#38;D", parses as "R&D", comes
            // back from ReadInnerXml as "R&amp;D", and the Replace calls turn it into "R&D".
            data = data.Replace("&", "&#38;");
            Logger4Net.Write(
                global::Selvivik.Common.Logging.LogLevel.Debug,
                @"XML while parsing sap user or group: " + Environment.NewLine);
            Logger4Net.Write(
                global::Selvivik.Common.Logging.LogLevel.Debug,
                data);
            XmlReader reader =
                    XmlReader.Create(new StringReader(ReAlignxml(data)), readerSettings);
            while (reader.EOF == false)
            {
                reader.MoveToContent();

                if (reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "ENTRY")
                {
                    bImodel = new OBIEEAccounts();
                    // The account kind is set from the argument before reading, so it holds even
                    // for an entry with no ATTR elements.
                    bImodel.Account_Type = Get_Type;
                    String strXmlENTRY = reader.ReadOuterXml();
                    Logger4Net.Write(
                        global::Selvivik.Common.Logging.LogLevel.Debug,
                        @"XML while parsing sap user or group -- entry: " + Environment.NewLine);
                    Logger4Net.Write(
                        global::Selvivik.Common.Logging.LogLevel.Debug,
                        strXmlENTRY);
                    XmlReader reader0 =
                        XmlReader.Create(new StringReader(ReAlignxml(strXmlENTRY)), readerSettings);

                    while (reader0.EOF == false)
                    {
                        reader0.MoveToContent();

                        if (reader0.NodeType == XmlNodeType.Element && reader0.Name.ToUpper() == "ATTR")
                        {
                            string attrName = string.Empty;
                            if (reader0.HasAttributes)
                            {
                                attrName = Convert.ToString(reader0.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");

                                // Upper-casing makes "cuid", "Cuid" and "CUID" fill the same
                                // field.
                                if (attrName.ToUpper() == "CUID")
                                {
                                    bImodel.Account_Cuid = reader0.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                }
                                if (attrName.ToUpper() == "ID")
                                {
                                    // Account_id is kept as text, so unlike the object parsers no
                                    // integer conversion can fail here.
                                    bImodel.Account_id = reader0.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                }
                                if (attrName.ToUpper() == "TITLE")
                                {
                                    // Only ampersand escapes are undone for titles and
                                    // descriptions, so a "<" in a title is stored as "&lt;".
                                    bImodel.Account_Name = reader0.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                }
                                if (attrName.ToUpper() == "DESCRIPTION")
                                {
                                    bImodel.Account_Desc = reader0.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                }
                            }
                        }
                        reader0.Read();
                    }
                    returnObj.Add(bImodel);
                }
                reader.Read();
            }
            return returnObj;
        }
        /// <summary>
        /// Builds a SAPPromptModel for each PARAMETER element it reaches. Id comes from ID, an
        /// encoded label from TECHNICALNAME, and Is_Required from the optional attribute. Inside
        /// ANSWER, INFO/PREVIOUS values form the previous-values string, INFO/LOV/VALUES values
        /// fill Prompt_Data_List, and ANSWER/VALUES values form the default-values string and mark
        /// matching list items as selected.
        /// </summary>
        public SAPPromptModelCollection ParseSAPParameters(string data)
        {
            SAPPromptModelCollection returnObj = new SAPPromptModelCollection();
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.XmlResolver = null;
            readerSettings.ProhibitDtd = false;
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            readerSettings.MaxCharactersFromEntities = 1024;
            SAPPromptModel bImodel = new SAPPromptModel();
            // Every ampersand is escaped, as in the account parser.
            data = data.Replace("&", "&#38;");
            Logger4Net.Write(
                global::Selvivik.Common.Logging.LogLevel.Debug,
                @"XML while parsing sap parameters: " + Environment.NewLine);
            Logger4Net.Write(
                global::Selvivik.Common.Logging.LogLevel.Debug,
                data);
            XmlReader reader =
                    XmlReader.Create(new StringReader(ReAlignxml(data)), readerSettings);
            while (reader.EOF == false)
            {
                reader.MoveToContent();
                if (reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "PARAMETER")
                {
                    bImodel = new SAPPromptModel();
                    // The optional attribute is read before ReadOuterXml, because that call moves
                    // the reader past the element. "true" gives Is_Required false and "false"
                    // gives true, in any letter case. bool.Parse throws for a missing attribute
                    // (null) or text such as "yes"; the catch then leaves Is_Required at its
                    // default.
                    if (reader.HasAttributes)
                    {
                        try
                        {
                            bImodel.Is_Required = !bool.Parse(reader.GetAttribute("optional"));
                        }
                        catch
                        { }
                    }
                    String strXmlPARAMETER = reader.ReadOuterXml();
                    Logger4Net.Write(
                        global::Selvivik.Common.Logging.LogLevel.Debug,
                        @"XML while parsing sap parameters -- parameter: " + Environment.NewLine);
                    Logger4Net.Write(
                        global::Selvivik.Common.Logging.LogLevel.Debug,
                        strXmlPARAMETER);
                    XmlReader reader0 =
                        XmlReader.Create(new StringReader(ReAlignxml(strXmlPARAMETER)), readerSettings);

                    while (reader0.EOF == false)
                    {
                        reader0.MoveToContent();
                        if (reader0.NodeType == XmlNodeType.Element && reader0.Name.ToUpper() == "ID")
                        {
                            String strXmlID = string.Empty;
                            strXmlID = reader0.ReadOuterXml();
                            Logger4Net.Write(
                                global::Selvivik.Common.Logging.LogLevel.Debug,
                                @"XML while parsing sap parameter -- ID: " + Environment.NewLine);
                            Logger4Net.Write(
                                global::Selvivik.Common.Logging.LogLevel.Debug,
                                strXmlID);
                            XmlReader reader1 =
                                    XmlReader.Create(new StringReader(ReAlignxml(strXmlID)), readerSettings);
                            while (reader1.EOF == false)
                            {
                                reader1.MoveToContent();
                                if (reader1.NodeType == XmlNodeType.Element && reader1.Name.ToUpper() == "ID")
                                {
                                    strXmlID = string.Empty;
                                    // The ID goes through Int32 and back to text, which normalises
                                    // it: "007" is stored as "7". Non-numeric text throws, and
                                    // nothing here catches it.
                                    bImodel.Id = Convert.ToInt32(reader1.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString()).ToString();
                                }
                                reader1.Read();
                            }
                        }
                        if (reader0.NodeType == XmlNodeType.Element && reader0.Name.ToUpper() == "TECHNICALNAME")
                        {
                            String strXmlNAME = string.Empty;
                            strXmlNAME = reader0.ReadOuterXml();
                            Logger4Net.Write(
                                global::Selvivik.Common.Logging.LogLevel.Debug,
                                @"XML while parsing sap parameter -- TECHNICALNAME: " + Environment.NewLine);
                            Logger4Net.Write(
                                global::Selvivik.Common.Logging.LogLevel.Debug,
                                strXmlNAME);
                            XmlReader reader1 =
                                    XmlReader.Create(new StringReader(ReAlignxml(strXmlNAME)), readerSettings);
                            while (reader1.EOF == false)
                            {
                                reader1.MoveToContent();
                                if (reader1.NodeType == XmlNodeType.Element && reader1.Name.ToUpper() == "TECHNICALNAME")
                                {
                                    strXmlNAME = string.Empty;
                                    bImodel.Prompt_Label = reader1.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                    // The label is stored URL-encoded by HttpUtility.UrlEncode, so
                                    // spaces become "+" and reserved characters become %XX. For
                                    // example, "Start Date" is stored as "Start+Date".
                                    bImodel.Prompt_Label = System.Web.HttpUtility.UrlEncode(bImodel.Prompt_Label);
                                }
                                reader1.Read();
                            }
                        }
                        if (reader0.NodeType == XmlNodeType.Element && reader0.Name.ToUpper() == "ANSWER")
                        {
                            String strXmlANSWER = reader0.ReadOuterXml();
                            Logger4Net.Write(
                                global::Selvivik.Common.Logging.LogLevel.Debug,
                                @"XML while parsing sap parameter -- ANSWER: " + Environment.NewLine);
                            Logger4Net.Write(
                                global::Selvivik.Common.Logging.LogLevel.Debug,
                                strXmlANSWER);
                            XmlReader reader1 =
                                XmlReader.Create(new StringReader(ReAlignxml(strXmlANSWER)), readerSettings);
                            while (reader1.EOF == false)
                            {
                                reader1.MoveToContent();
                                // INFO is copied out whole, so the PREVIOUS and LOV lists inside
                                // it are read only by the nested readers and never by this ANSWER
                                // loop.
                                if (reader1.NodeType == XmlNodeType.Element && reader1.Name.ToUpper() == "INFO")
                                {
                                    String strXmlINFO = reader1.ReadOuterXml();
                                    Logger4Net.Write(
                                        global::Selvivik.Common.Logging.LogLevel.Debug,
                                        @"XML while parsing sap parameter -- ANSWER INFO: " + Environment.NewLine);
                                    Logger4Net.Write(
                                        global::Selvivik.Common.Logging.LogLevel.Debug,
                                        strXmlINFO);
                                    XmlReader reader2 =
                                        XmlReader.Create(new StringReader(ReAlignxml(strXmlINFO)), readerSettings);

                                    while (reader2.EOF == false)
                                    {
                                        reader2.MoveToContent();
                                        if (reader2.NodeType == XmlNodeType.Element && reader2.Name.ToUpper() == "PREVIOUS")
                                        {
                                            String strXmlPREVIOUS = reader2.ReadOuterXml();
                                            Logger4Net.Write(
                                                global::Selvivik.Common.Logging.LogLevel.Debug,
                                                @"XML while parsing sap parameter -- ANSWER PREVIOUS: " + Environment.NewLine);
                                            Logger4Net.Write(
                                                global::Selvivik.Common.Logging.LogLevel.Debug,
                                                strXmlPREVIOUS);
                                            XmlReader reader3 =
                                                XmlReader.Create(new StringReader(ReAlignxml(strXmlPREVIOUS)), readerSettings);
                                            while (reader3.EOF == false)
                                            {
                                                reader3.MoveToContent();
                                                if (reader3.NodeType == XmlNodeType.Element && reader3.Name.ToUpper() == "VALUE")
                                                {
                                                    string strVAL = reader3.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                                    // Each previous value is appended followed by " #_#
                                                    // ", so two values "a" and "b" give "a #_# b #_# "
                                                    // until the trailing separator is cut after the
                                                    // parameter is read.
                                                    bImodel.Prompt_PreviousValues_REST = bImodel.Prompt_PreviousValues_REST + strVAL + " #_# ";
                                                }
                                                reader3.Read();
                                            }
                                        }
                                        if (reader2.NodeType == XmlNodeType.Element && reader2.Name.ToUpper() == "LOV")
                                        {
                                            String strXmlLOV = reader2.ReadOuterXml();
                                            Logger4Net.Write(
                                                global::Selvivik.Common.Logging.LogLevel.Debug,
                                                @"XML while parsing sap parameter -- ANSWER LOV: " + Environment.NewLine);
                                            Logger4Net.Write(
                                                global::Selvivik.Common.Logging.LogLevel.Debug,
                                                strXmlLOV);
                                            XmlReader reader3 =
                                                XmlReader.Create(new StringReader(ReAlignxml(strXmlLOV)), readerSettings);
                                            while (reader3.EOF == false)
                                            {
                                                reader3.MoveToContent();
                                                // Only VALUES inside LOV feed the list of choices;
                                                // other LOV children are skipped.
                                                if (reader3.NodeType == XmlNodeType.Element && reader3.Name.ToUpper() == "VALUES")
                                                {
                                                    String strXmlVALUES = reader3.ReadOuterXml();
                                                    Logger4Net.Write(
                                                        global::Selvivik.Common.Logging.LogLevel.Debug,
                                                        @"XML while parsing sap parameter -- ANSWER LOV VALUES: " + Environment.NewLine);
                                                    Logger4Net.Write(
                                                        global::Selvivik.Common.Logging.LogLevel.Debug,
                                                        strXmlVALUES);
                                                    XmlReader reader4 =
                                                        XmlReader.Create(new StringReader(ReAlignxml(strXmlVALUES)), readerSettings);
                                                    while (reader4.EOF == false)
                                                    {
                                                        reader4.MoveToContent();
                                                        if (reader4.NodeType == XmlNodeType.Element && reader4.Name.ToUpper() == "VALUE")
                                                        {
                                                            string strVAL = reader4.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                                            // Each LOV value becomes an unselected item whose Id
                                                            // is the value text. Duplicate values are kept as
                                                            // separate items.
                                                            sappromptitem sapparams = new sappromptitem();
                                                            sapparams.Id = strVAL;
                                                            sapparams.Is_selected = false;
                                                            bImodel.Prompt_Data_List.Add(sapparams);
                                                        }
                                                        reader4.Read();
                                                    }
                                                }
                                                reader3.Read();
                                            }
                                        }
                                        reader2.Read();
                                    }
                                }
                                // Because INFO was consumed whole above, the VALUES reached here
                                // lie outside INFO. LOV choices are therefore not mistaken for
                                // defaults.
                                if (reader1.NodeType == XmlNodeType.Element && reader1.Name.ToUpper() == "VALUES")
                                {
                                    String strXmlVALUES = reader1.ReadOuterXml();
                                    Logger4Net.Write(
                                        global::Selvivik.Common.Logging.LogLevel.Debug,
                                        @"XML while parsing sap parameter -- ANSWER VALUES: " + Environment.NewLine);
                                    Logger4Net.Write(
                                        global::Selvivik.Common.Logging.LogLevel.Debug,
                                        strXmlVALUES);
                                    XmlReader reader2 =
                                        XmlReader.Create(new StringReader(ReAlignxml(strXmlVALUES)), readerSettings);
                                    while (reader2.EOF == false)
                                    {
                                        reader2.MoveToContent();
                                        if (reader2.NodeType == XmlNodeType.Element && reader2.Name.ToUpper() == "VALUE")
                                        {
                                            string strVAL = reader2.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                            // Defaults are joined with the same " #_# " separator
                                            // as previous values.
                                            bImodel.Prompt_DefaultValues_REST = bImodel.Prompt_DefaultValues_REST + strVAL + " #_# ";
                                            // Selection only works if the LOV list is already
                                            // filled, that is, if INFO comes before VALUES inside
                                            // ANSWER. If VALUES comes first, the list is empty and
                                            // no item is marked.
                                            if (bImodel.Prompt_Data_List.Count > 0)
                                            {
                                                // Any exception in the lookup is ignored and leaves
                                                // the selection as it was.
                                                try
                                                {
                                                    var def_value = strVAL;
                                                    // Comparison trims and upper-cases both sides, so a
                                                    // default " north" selects the item "North". Only
                                                    // the first matching item is marked.
                                                    var getVal = bImodel.Prompt_Data_List.Where(r =>r.Id.ToUpper().Trim()== def_value.ToUpper().Trim() ).FirstOrDefault();
                                                    if (getVal != null)
                                                    {
                                                        getVal.Is_selected = true;
                                                    }
                                                }
                                                catch
                                                {
                                                    
                                                }
                                            }
                                        }
                                        reader2.Read();
                                    }
                                }

                                reader1.Read();
                            }
                        }
                        reader0.Read();

                    }
                    // Trimming first lets the EndsWith test see the separator. For example, "a #_#
                    // b #_# " trims to "a #_# b #_#", and cutting three characters leaves "a #_# b
                    // " with one trailing space.
                    bImodel.Prompt_PreviousValues_REST = bImodel.Prompt_PreviousValues_REST.Trim();
                    if (bImodel.Prompt_PreviousValues_REST.EndsWith("#_#"))
                    {
                        bImodel.Prompt_PreviousValues_REST = bImodel.Prompt_PreviousValues_REST.Substring(0, bImodel.Prompt_PreviousValues_REST.Length - 3);
                    }
                    bImodel.Prompt_DefaultValues_REST = bImodel.Prompt_DefaultValues_REST.Trim();
                    // Defaults get the same trailing-separator removal as the previous values
                    // above.
                    if (bImodel.Prompt_DefaultValues_REST.EndsWith("#_#"))
                    {
                        bImodel.Prompt_DefaultValues_REST = bImodel.Prompt_DefaultValues_REST.Substring(0, bImodel.Prompt_DefaultValues_REST.Length - 3);
                    }
                    returnObj.Add(bImodel);
                }
                reader.Read();
            }
            return returnObj;
        }

        /// <summary>
        /// Flattens DATA_PROVIDER elements into one DataTable: a Tab_Name column holding a provider
        /// label, plus one column per distinct COLUMN text. It then returns the table as CSV with a
        /// quoted header line. row_count caps the total number of rows over all providers together.
        /// </summary>
        public string ParseSAPDATA(string data, int row_count)
        {
            DataTable destinationTable = new DataTable("SAPDATA");
            // sapObj maps a DSID to its column name and tempObj maps an INDEX to a DSID. Together
            // they route a CELL's INDEX attribute to a table column.
            Dictionary<string, string> sapObj = new Dictionary<string, string>();
            Dictionary<string, string> tempObj = new Dictionary<string, string>();

            DataColumn workCol = null;
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.XmlResolver = null;
            readerSettings.ProhibitDtd = false;
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            readerSettings.MaxCharactersFromEntities = 1024;
            // Same escaping as the object parsers: existing references are kept.
            data = EscapeBareAmpersands(data);
            Logger4Net.Write(
               global::Selvivik.Common.Logging.LogLevel.Debug,
               @"XML while parsing sap data: " + Environment.NewLine);
            Logger4Net.Write(
                global::Selvivik.Common.Logging.LogLevel.Debug,
                data);
            // This top-level reader is built on the escaped text directly, without ReAlignxml.
            // Element names in this method are compared case-sensitively, so "DATA_PROVIDER",
            // "COLUMN", "ROW" and "CELL" must be upper-case.
            XmlReader myreader =
                XmlReader.Create(new StringReader(data), readerSettings);
            while (!myreader.EOF)
            {
                myreader.MoveToContent();
                if (myreader.NodeType == XmlNodeType.Element && myreader.Name == "DATA_PROVIDER")
                {
                    string strObj = string.Empty;
                    tempObj = new Dictionary<string, string>();
                    // Tab_Name is added before any data column, so it is column 0 and comes first
                    // in the CSV.
                    if (!destinationTable.Columns.Contains("Tab_Name"))
                    {
                        workCol = new DataColumn("Tab_Name");
                        destinationTable.Columns.Add(workCol);
                    }
                    if (!sapObj.ContainsKey("Tab_Name"))
                    {
                        sapObj.Add("Tab_Name", "Tab_Name");
                    }
                    if (myreader.HasAttributes)
                    {
                        var dp_name = myreader.GetAttribute("NAME");
                        var dp_cubename = myreader.GetAttribute("CUBE");
                        // The label joins NAME and CUBE. For example, NAME "Query 1" with CUBE
                        // "Sales" gives "Query 1_Sales"; an empty or missing CUBE leaves just the
                        // name.
                        strObj = Convert.ToString(dp_name).Replace("&#38", "&").Replace("&amp;", "&");
                        if (!string.IsNullOrEmpty(dp_cubename))
                        {
                            strObj = strObj + "_" + dp_cubename;
                        }
                    }
                    // ReadOuterXml consumes the whole provider and leaves the reader on the
                    // following node, which is why this branch does not call Read.
                    string strDataProvider = myreader.ReadOuterXml();
                    Logger4Net.Write(
                        global::Selvivik.Common.Logging.LogLevel.Debug,
                        @"XML while parsing sap data -- DATA_PROVIDER: " + Environment.NewLine);
                    Logger4Net.Write(
                        global::Selvivik.Common.Logging.LogLevel.Debug,
                        strDataProvider);
                    int destCount = destinationTable.Columns.Count;
                    tempObj = new Dictionary<string, string>(); ;
                    // Both maps start empty for each provider, so DSID and INDEX values resolve
                    // within one provider. Table columns, however, persist across providers, and
                    // columns with the same header text share one column.
                    sapObj = new Dictionary<string, string>();
                    XmlReader rReader =
                            XmlReader.Create(new StringReader(ReAlignxml(strDataProvider)), readerSettings);
                    while (!rReader.EOF)
                    {
                        rReader.MoveToContent();
                        if (rReader.NodeType == XmlNodeType.Element && rReader.Name == "COLUMN")
                        {
                            string strDSID = string.Empty;
                            string strIndex = string.Empty;
                            if (rReader.HasAttributes)
                            {
                                strDSID = Convert.ToString(rReader.GetAttribute("DSID"));
                                strIndex = Convert.ToString(rReader.GetAttribute("INDEX"));
                            }
                            // The COLUMN text is the column name, un-escaped the same way as cell
                            // values.
                            string strValue = rReader.ReadInnerXml().ToString().Replace("&#38", "&").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&"); ;
                            if (!destinationTable.Columns.Contains(strValue))
                            {
                                workCol = new DataColumn(strValue);
                                destinationTable.Columns.Add(workCol);
                            }
                            if (!sapObj.ContainsKey(strDSID))
                            {
                                // If two COLUMN elements share a DSID, the first name is kept.
                                sapObj.Add(strDSID, strValue);
                            }
                            // Dictionary.Add throws ArgumentException if two COLUMN elements in
                            // one provider share an INDEX.
                            tempObj.Add(strIndex, strDSID);
                        }
                        rReader.Read();
                    }
                    DataRow workRow = null;
                    // A second reader walks the same provider text for rows, so every COLUMN is
                    // already in the maps before any CELL is resolved.
                    XmlReader rowreader =
                            XmlReader.Create(new StringReader(ReAlignxml(strDataProvider)), readerSettings);

                    // rows_count starts at the rows already in the table from earlier providers,
                    // so row_count limits the total. For example, with row_count 100 and 80 rows
                    // from the first provider, the second adds at most 20; with row_count 0 or
                    // less, no rows are read.
                    int rows_count = destinationTable.Rows.Count;
                    while (!rowreader.EOF && rows_count < row_count)
                    {
                        rowreader.MoveToContent();
                                             
                        int cols_count = destCount;
                        if (rowreader.NodeType == XmlNodeType.Element && rowreader.Name == "ROW")
                        {
                            // A new row gets the provider label at once but is added to the table
                            // only when its first CELL is met.
                            if (destinationTable.Rows.Count < rows_count + 1)
                            {
                                workRow = destinationTable.NewRow();
                                workRow["Tab_Name"] = strObj;
                            }
                            bool isrowAdd = false;
                            XmlReader myRow =
                                XmlReader.Create(new StringReader(rowreader.ReadOuterXml()), readerSettings);
                            while (!myRow.EOF)
                            {
                                myRow.MoveToContent();
                                if (myRow.NodeType == XmlNodeType.Element && myRow.Name == "CELL")
                                {
                                    string strIndex = string.Empty;
                                    string colName = string.Empty;
                                    if (myRow.HasAttributes)
                                    {
                                        strIndex = Convert.ToString(myRow.GetAttribute("INDEX"));

                                    }
                                    // Example: COLUMN DSID="D1" INDEX="0" with text "Region" gives
                                    // tempObj["0"]="D1" and sapObj["D1"]="Region", so a CELL
                                    // INDEX="0" holding "North" lands in column Region. An INDEX
                                    // with no matching COLUMN throws KeyNotFoundException.
                                    string strKey = Convert.ToString(tempObj[strIndex]);
                                    colName = sapObj[strKey];


                                    if (isrowAdd == false && workRow != null)
                                    {
                                        destinationTable.Rows.Add(workRow);
                                        isrowAdd = true;
                                    }
                                    // Writes into the row at position rows_count, the row added
                                    // for this ROW element.
                                    if (destinationTable.Rows.Count > rows_count)
                                    {
                                        string strCELL = myRow.ReadInnerXml().Replace("&#38", "&").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");
                                        destinationTable.Rows[rows_count][colName] = strCELL;
                                    }
                                    cols_count = cols_count + 1;
                                }
                                myRow.Read();
                            }
                            rows_count = rows_count + 1;
                        }
                        rowreader.Read();
                    }
                }
                else if (myreader.NodeType == XmlNodeType.EndElement && myreader.Name == "DATA_PROVIDER")
                {
                    // Parsing stops at the first DATA_PROVIDER end tag this reader lands on.
                    break;
                }
                else
                {
                    myreader.Read();
                }
            }
            StringBuilder sb = new StringBuilder("");
            // Header names are wrapped in quotes with inner quotes doubled, so a column a"b is
            // written as "a""b".
            IEnumerable<string> columnNames = destinationTable.Columns.Cast<DataColumn>().
                                              Select(column => "\"" + column.ColumnName.ToString().Replace("\"", "\"\"") + "\"");
            bool _replacecommain = true;
            // TryParse sets the out value to false when the setting is not a boolean, so the true
            // initialiser never survives. Only a setting that parses as true turns the replacement
            // on. It changes header names only: "Sales, Net" is written as "Sales_ Net", while
            // cell values keep their commas inside quotes.
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out _replacecommain);
            if (_replacecommain)
            {
                columnNames = columnNames.Select(r => r.Replace(',', '_'));
            }
            int count = columnNames.Count();
            // With no columns, an empty string is returned. Any DATA_PROVIDER adds Tab_Name, so
            // this happens only when none was found.
            if (count > 0)
            {
                sb.AppendLine(string.Join(",", columnNames));

                foreach (DataRow row in destinationTable.Rows)
                {
                    // Cells never set hold DBNull, whose ToString is empty, so they are written as
                    // "". This is common for columns that came from another provider. AppendLine
                    // ends each line with Environment.NewLine.
                    IEnumerable<string> fields = row.ItemArray.Select(field =>
                      "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                    sb.AppendLine(string.Join(",", fields));
                }

            }
            return sb.ToString();
        }
    }
}
