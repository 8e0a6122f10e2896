/*
 * Rewrites a report's stored client state XML so that each report container carries the
 * column-selector and view-selector choices picked in SelectorModel_Collection, and fetches that
 * state from the BI server. ExtractAndProcessSelectors is the entry point. It reads the
 * SelectorCombinations setting and the BI type, then either extracts selectors or builds status
 * text. When selectors exist it fetches chained state with ReportClientXML(true) and passes it to
 * ProcessClientStateXML. ProcessClientStateXML streams the XML through an XmlReader/XmlWriter
 * pair, copying nodes with WriteShallowNode and injecting generated sawst markup. The methods
 * share ClientStateXML, Parsed_ClientStateXML, SelectorModel_Collection and the
 * Selectors_benchmark status strings.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;

using Microsoft.PowerBI.Api.Models;

using Telerik.Windows.Controls.GridView;

using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;
using Selvivik.Entities.Interfaces;

namespace Selvivik.CommonControls.Model.Report
{
    /// <summary>
    /// Model container for Report data
    /// </summary>
    public partial class ReportModel : SelvivikViewModelBase, ITableauEntity, IDisposable
    {
        #region ClientXML
        /// <summary>
        /// Returns the client state XML with selector choices merged in. It walks the document one
        /// node at a time and copies it through unchanged except for sawst:container elements.
        /// Containers whose report name matches a SelectorModel are copied with their attributes
        /// and get new compound-view children. Compound-view containers that hold a view selector
        /// are dropped.
        /// </summary>
        public string ProcessClientStateXML()
        {
            string str = string.Empty;

            // The stored ClientStateXML is itself replaced by the realigned text, so calling this
            // method changes the property as well as returning a result.
            ClientStateXML = ReAlignxml(ClientStateXML);
            // str starts as the realigned input. If anything below throws, this unmodified text is
            // what gets returned.
            str = ClientStateXML;


            Logger4Net.Write(LogLevel.Debug, "Xml while processing client state xml: " + Environment.NewLine);
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(str));


            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                XmlReaderSettings rsettings = new XmlReaderSettings();
                // No resolver means external entities and DTDs are not fetched. DTDs are still
                // parsed, and entity expansion is capped at 1024 characters.
                rsettings.XmlResolver = null;
                rsettings.ProhibitDtd = false;
                rsettings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                rsettings.MaxCharactersFromEntities = 1024;

                StringBuilder XMLRusult = new StringBuilder("");

                using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(ClientStateXML), rsettings))
                {
                    using (XmlWriter writer = XmlWriter.Create(XMLRusult, settings))
                    {
                        // Each pass must leave the reader on a new node: most branches call Read,
                        // and the compound-view branch continues after ReadOuterXml, which has
                        // already moved past the whole subtree.
                        while (!reader.EOF)
                        {
                            // MoveToContent skips comments, whitespace, processing instructions
                            // and the doctype, so the loop never hands those to WriteShallowNode
                            // and they do not reach the output.
                            reader.MoveToContent();
                            // The match uses the qualified name, trimmed and lower-cased. An
                            // element whose prefix differs from "sawst" is therefore copied as
                            // ordinary content even if it is bound to the same namespace.
                            if (reader.NodeType == XmlNodeType.Element && reader.Name.Trim().ToLower() == "sawst:container")
                            {
                                if (reader.HasAttributes)
                                {
                                    string report_name = Convert.ToString(reader.GetAttribute("itemName"));
                                    // The attribute is looked up by its literal qualified name
                                    // "xsi:type", so it is only found when the document uses the
                                    // xsi prefix.
                                    string type = Convert.ToString(reader.GetAttribute("xsi:type"));
                                    string cid = Convert.ToString(reader.GetAttribute("cid"));
                                    bool AllowNodeToBextracted = true;
                                    if (type == "sawst:view")
                                    {
                                        // Both checks call ToLower on cid, so a sawst:view
                                        // container without a cid attribute throws here. The outer
                                        // catch then returns the unmodified input.
                                        if (cid.ToLower().Contains("compoundview") || cid.ToLower().Contains("viewselector"))
                                        {
                                            string outerXml = reader.ReadOuterXml();
                                            // The captured subtree is parsed again on its own. The
                                            // first element reader1 sees is the outer container
                                            // itself, so a container whose cid contains
                                            // "viewselector" always drops itself. For example,
                                            // "v:compoundView!1" holding a child
                                            // "v:viewSelector!1" is removed entirely, while a
                                            // compound view with no view selector inside is copied
                                            // back verbatim.
                                            XmlReader reader1 = XmlReader.Create(new System.IO.StringReader(ReAlignxml(outerXml)), rsettings);
                                            while (!reader1.EOF)
                                            {
                                                reader1.MoveToContent();
                                                if (reader1.NodeType == XmlNodeType.Element && reader1.Name.Trim().ToLower() == "sawst:container" && reader1.HasAttributes)
                                                {
                                                    string cid1 = Convert.ToString(reader1.GetAttribute("cid"));
                                                    if (cid1.ToLower().Contains("viewselector"))
                                                    {
                                                        AllowNodeToBextracted = false;

                                                    }
                                                }
                                                reader1.Read();
                                            }
                                            if (AllowNodeToBextracted)
                                                writer.WriteNode(XmlReader.Create(new System.IO.StringReader(outerXml), rsettings), true);
                                            continue;
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(report_name))
                                    {
                                        // Report names are compared trimmed and
                                        // case-insensitively. If several models share a name,
                                        // FirstOrDefault makes the first one win.
                                        SelectorModel smodel = SelectorModel_Collection.Where(r => r.Report_Name.Trim().ToLower() == report_name.Trim().ToLower()).FirstOrDefault();
                                        if (smodel != null)
                                        {

                                            // Only a model with at least one selector gets its
                                            // container rewritten. The start tag and attributes
                                            // are copied, and the generated markup is inserted as
                                            // the first children.
                                            if (smodel.ColumnViewSelector_Collection.Count > 0 || smodel.ViewSelector_Collection.Count > 0)
                                            {
                                                writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                                                writer.WriteAttributes(reader, true);

                                                //For Only Column ViewSelector
                                                if (smodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                {
                                                    if (smodel.ViewSelector_Collection.Where(r => r.Is_Selected).Count() <= 0)
                                                    {
                                                        // Only the first selected column selector is used.
                                                        // Its escaped Label becomes the inner container's
                                                        // cid after the "v:" prefix.
                                                        string mainViewname = System.Security.SecurityElement.Escape(smodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().Label);
                                                        string selectorConnectedText = string.Empty;
                                                        ColumnViewSelector colummModel = smodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();

                                                        ColumnViewSelectorCollection columnmChildCollection = new ColumnViewSelectorCollection();
                                                        if (colummModel != null)
                                                            columnmChildCollection = new ColumnViewSelectorCollection(colummModel.Child_Collection.Where(r => r.Is_Selected).AsEnumerable());

                                                        foreach (ColumnViewSelector child_colummModel in columnmChildCollection)
                                                        {
                                                            // Each selected child must have a selected
                                                            // grandchild: FirstOrDefault returns null otherwise,
                                                            // the Id access throws, and the outer catch returns
                                                            // the unmodified input.
                                                            string columnID = System.Security.SecurityElement.Escape(child_colummModel.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().Id);
                                                            string choice = (child_colummModel.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().position).ToString();
                                                            // With label "Sales" and one child whose selected
                                                            // grandchild has Id "c1" and position 2, the text
                                                            // becomes <sawst:columnSelectorStateChoiceElement
                                                            // columnID="c1" choice="2"/>.
                                                            selectorConnectedText += "<sawst:columnSelectorStateChoiceElement columnID=\"" + columnID + "\" choice=\"" + choice + "\"/>";
                                                        }
                                                        // When no child is selected the column-only case
                                                        // writes nothing, and the container keeps only its
                                                        // copied children.
                                                        if (!string.IsNullOrEmpty(selectorConnectedText))
                                                        {
                                                            // WriteRaw bypasses the writer's checks. The sawst
                                                            // and xsi prefixes in this text must already be
                                                            // declared in scope in the output, and the fixed cid
                                                            // "v:compoundView!1" is emitted as is.
                                                            writer.WriteRaw("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:" + mainViewname + "\" xsi:type=\"sawst:view\"> " + selectorConnectedText + " </sawst:container></sawst:container>");
                                                        }
                                                    }
                                                }
                                                //For Only Local Selector
                                                if (smodel.ViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                {
                                                    // The three selector blocks test opposite
                                                    // combinations of "any column selected" and "any
                                                    // view selected", so at most one compound-view
                                                    // container is written per matched report.
                                                    if (smodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count() <= 0)
                                                    {
                                                        // For a view-selector-only choice, the escaped
                                                        // ViewName of the first selected view becomes the
                                                        // selectedView attribute of a fixed
                                                        // "v:viewSelector!1" container.
                                                        string mainViewname = System.Security.SecurityElement.Escape(smodel.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName);
                                                        writer.WriteRaw("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:viewSelector!1\" xsi:type=\"sawst:view\" selectedView=\"" + mainViewname + "\" /></sawst:container>");
                                                    }
                                                }

                                                //For Local Selector+ Column Selectors

                                                if (smodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                {
                                                    // When both kinds are selected, the column container
                                                    // and the view-selector container are written side
                                                    // by side inside one compound view.
                                                    if (smodel.ViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                    {
                                                        string mainViewname = System.Security.SecurityElement.Escape(smodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().Label);
                                                        string selectorConnectedText = string.Empty;
                                                        ColumnViewSelector colummModel = smodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();

                                                        ColumnViewSelectorCollection columnmChildCollection = new ColumnViewSelectorCollection();
                                                        if (colummModel != null)
                                                            columnmChildCollection = new ColumnViewSelectorCollection(colummModel.Child_Collection.Where(r => r.Is_Selected).AsEnumerable());

                                                        foreach (ColumnViewSelector child_colummModel in columnmChildCollection)
                                                        {
                                                            string columnID = System.Security.SecurityElement.Escape(child_colummModel.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().Id);
                                                            string choice = (child_colummModel.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().position).ToString();
                                                            selectorConnectedText += "<sawst:columnSelectorStateChoiceElement columnID=\"" + columnID + "\" choice=\"" + choice + "\"/>";
                                                        }
                                                        if (!string.IsNullOrEmpty(selectorConnectedText))
                                                        {
                                                            string ViewselectorviewName = System.Security.SecurityElement.Escape(smodel.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName);
                                                            writer.WriteRaw("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:" + mainViewname + "\" xsi:type=\"sawst:view\">" + selectorConnectedText + "</sawst:container><sawst:container cid=\"v:viewSelector!1\" xsi:type=\"sawst:view\" selectedView=\"" + ViewselectorviewName + "\" /></sawst:container>");
                                                        }
                                                        else
                                                        {
                                                            string ViewselectorviewName = System.Security.SecurityElement.Escape(smodel.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName);
                                                            writer.WriteRaw("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:viewSelector!1\" xsi:type=\"sawst:view\" selectedView=\"" + ViewselectorviewName + "\" /></sawst:container>");
                                                        }
                                                    }
                                                }


                                                // An empty source element has no end tag to copy
                                                // later, so it is closed here. A non-empty one stays
                                                // open, and its original end element closes it
                                                // through WriteShallowNode's WriteFullEndElement.
                                                if (reader.IsEmptyElement)
                                                {
                                                    writer.WriteEndElement();
                                                }
                                                // Read moves into the element's original children,
                                                // which the loop then copies or rewrites like any
                                                // other node.
                                                reader.Read();
                                                continue;
                                            }
                                        }
                                        // Reached when no model matches or the matching model has
                                        // no selectors. The container's start tag is copied
                                        // shallowly, and its children follow through the loop.
                                        if (AllowNodeToBextracted)
                                        {
                                            WriteShallowNode(reader, writer);
                                        }
                                    }
                                    else
                                    {
                                        // A container without an itemName attribute is copied
                                        // shallowly.
                                        WriteShallowNode(reader, writer);
                                    }

                                }
                                else
                                {
                                    WriteShallowNode(reader, writer);
                                }
                                reader.Read();
                            }
                            else
                            {
                                WriteShallowNode(reader, writer);
                                reader.Read();
                            }
                        }
                    }
                    // The result is taken only after both using blocks have run to this point. A
                    // failure anywhere above skips this assignment.
                    str = ReAlignxml(XMLRusult.ToString());
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; callers always get a string back, never an
                // exception from the parsing.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }

            Logger4Net.Write(LogLevel.Debug, "Xml after processing client state xml: " + Environment.NewLine);
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(str));

            return str;

        }


        /// <summary>
        /// Copies just the reader's current node to the writer, leaving the reader where it is.
        /// Elements are opened but not closed unless empty, and EndElement writes a full end tag.
        /// Together these keep start and end tags balanced as the caller walks the document. Node
        /// types not listed in the switch write nothing.
        /// </summary>
        public void WriteShallowNode(XmlReader reader, XmlWriter writer)
        {
            // Argument errors and writer errors are logged and not rethrown, so a failed copy
            // leaves the output short of that node while the caller carries on.
            try
            {
                if (reader == null)
                {
                    throw new ArgumentNullException("reader");
                }
                if (writer == null)
                {
                    throw new ArgumentNullException("writer");
                }

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                        // The true argument copies default attributes from the DTD as well as
                        // those written in the source.
                        writer.WriteAttributes(reader, true);
                        if (reader.IsEmptyElement)
                        {
                            writer.WriteEndElement();
                        }
                        break;

                    case XmlNodeType.Text:
                        writer.WriteString(reader.Value);
                        break;

                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        writer.WriteWhitespace(reader.Value);
                        break;

                    case XmlNodeType.CDATA:
                        writer.WriteCData(reader.Value);
                        break;

                    case XmlNodeType.EntityReference:
                        writer.WriteEntityRef(reader.Name);
                        break;

                    // The XML declaration is re-emitted as a processing instruction named by
                    // reader.Name with the reader's value as its text.
                    case XmlNodeType.XmlDeclaration:
                    case XmlNodeType.ProcessingInstruction:
                        writer.WriteProcessingInstruction(reader.Name, reader.Value);
                        break;

                    case XmlNodeType.DocumentType:
                        // PUBLIC and SYSTEM are read as attributes of the doctype node to get its
                        // identifiers, and reader.Value supplies the internal subset.
                        writer.WriteDocType(reader.Name, Convert.ToString(reader.GetAttribute("PUBLIC")), Convert.ToString(reader.GetAttribute("SYSTEM")), reader.Value);
                        break;

                    case XmlNodeType.Comment:
                        writer.WriteComment(reader.Value);
                        break;

                    case XmlNodeType.EndElement:
                        writer.WriteFullEndElement();
                        break;

                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }


        }

        /// <summary>
        /// Fills Parsed_ClientStateXML and the selector status strings for the report. Only the
        /// BISoftware.OBIEE branch does any work when SelectorCombinations is on; the POWER_BI
        /// branch is empty.
        /// </summary>
        public void ExtractAndProcessSelectors()
        {
            if (Settings.SelectorCombinations)
            {
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    if (!string.IsNullOrEmpty(ClientStateXML))
                    {
                        // Selectors are extracted only when the collection is empty. An already
                        // filled collection is kept, and only the status strings are set from
                        // message codes.
                        if (SelectorModel_Collection.Count <= 0)
                        {
                            ExtractSelectors();
                        }
                        else
                        {
                            Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        }
                    }
                    else
                    {
                        try
                        {
                            // CreateSelectorsBenchmark has no await, so its body runs to
                            // completion before the call returns. The collection count below is
                            // therefore read after it has run.
                            CreateSelectorsBenchmark();
                        }
                        catch
                        {
                            this.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                            this.Selectors_benchmarkUpdate = string.Empty;
                        }
                    }
                    if (SelectorModel_Collection.Count > 0)
                    {
                        try
                        {
                            // Fetches a state in which every selected leaf selector has been
                            // applied one after another, then merges the model's choices into it.
                            string tempClientStateXML = ReportClientXML(true);

                            Logger4Net.Write(LogLevel.Debug, "Temp Client State XML :" + tempClientStateXML);

                            Parsed_ClientStateXML = ProcessClientStateXML(tempClientStateXML);
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                            // If fetching or processing the fetched state throws, the stored
                            // ClientStateXML is processed instead.
                            Parsed_ClientStateXML = ProcessClientStateXML();
                        }
                    }
                    else
                    {
                        // With no selectors there is nothing to merge, so the parsed state is
                        // cleared rather than left over from an earlier run.
                        this.Parsed_ClientStateXML = string.Empty;
                    }

                    Logger4Net.Write(LogLevel.Debug, "Client State XML :" + ClientStateXML);
                    Logger4Net.Write(LogLevel.Debug, "Parsed Client State XML :" + Parsed_ClientStateXML);

                }
                else if (BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                {

                }
            }
            else
            {
                // With SelectorCombinations off, no XML is touched; only the status strings are
                // chosen, depending on whether client state already exists.
                if (!string.IsNullOrEmpty(ClientStateXML))
                {
                    Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                    Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                }
                else
                {
                    this.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                    this.Selectors_benchmarkUpdate = string.Empty;
                }
            }

        }

        /// <summary>
        /// Marks selector creation as in progress, fetches the report's client state from the
        /// server if none is stored, extracts selectors from it and flags the model as dirty.
        /// </summary>
        public async void CreateSelectorsBenchmark()
        {

            // The culture settings are applied before any message text is loaded.
            ConfigurationHelper.SetCultureSettings();
            this.Selectors_benchmarkResult = "Creating....";
            Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();

            try
            {
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    // Deal with ClientStateXML now.
                    if (string.IsNullOrEmpty(ClientStateXML))
                    {
                        {
                            try
                            {
                                // A failed fetch is only logged. ClientStateXML then stays empty,
                                // and ExtractSelectors still runs.
                                ClientStateXML = ReportClientXML();
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            finally
                            {
                            }
                        }
                    }

                    ExtractSelectors();
                }
                // IsDirty is set for every BI type once the block above completes, including types
                // that skip the OBIEE branch.
                IsDirty = true;
            }
            catch (Exception ex)
            {
                // The error is appended to Message, not put in its place, so earlier messages are
                // kept.
                this.Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216").ToString() + ex.Message;
                Logger4Net.WriteException(ex);
            }
            finally
            {
            }
        }


        #endregion ClientXML


        /// <summary>
        /// Chains one server round trip per selected leaf selector. Each leaf is three levels deep:
        /// selected selector, selected child, selected grandchild. Each request sends the current
        /// state plus the leaf's url_string, and the sawst:envState cut from the reply becomes the
        /// state for the next request.
        /// </summary>
        public string ReportClientXML(bool reprocess)
        {
            string str = string.Empty;

            // The chain starts from the stored ClientStateXML. If no leaf is selected, that value
            // is returned unchanged.
            string tmp_ClientStateXML = ClientStateXML;

            foreach (SelectorModel model in SelectorModel_Collection)
            {
                foreach (ColumnViewSelector ele in model.ColumnViewSelector_Collection.Where(r => r.Is_Selected).AsEnumerable())
                {
                    foreach (ColumnViewSelector child_ele in ele.Child_Collection.Where(r => r.Is_Selected).AsEnumerable())
                    {
                        foreach (ColumnViewSelector child_model in child_ele.Child_Collection.Where(r => r.Is_Selected).AsEnumerable())
                        {
                            byte[] sara = null;
                            // The URL carries the state produced by the previous iteration, so the
                            // order of the collections sets the order in which the selections are
                            // applied.
                            str = GetTempUrl(this, BIModel, tmp_ClientStateXML, child_model.url_string);

                            string log = str;
                            // Only the copy passed through ReplaceQueryStringParam is logged, not
                            // the raw URL.
                            log = HttpWebUtility.ReplaceQueryStringParam(log);
                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "Temp Url while getting report client xml : " + log);

                            //If We Use Hyperlink Approach
                            if (this.BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.OBIEE)
                            {
                                // A download happens only for BISoftware.OBIEE; for other types
                                // sara stays null and the state is cleared below.
                                sara = Cookie_Container.Download11GFileBytes(str, BIModel.Cookie, Settings.TimeOut, BIModel, BIModelType.Report);

                            }
                                
                            if (sara != null)
                            {
                                try
                                {
                                    using (StreamReader srdr = new StreamReader(new System.IO.MemoryStream(sara), Encoding.UTF8))
                                    {
                                        string strData = srdr.ReadToEnd();
                                        strData = strData.Replace("\\u003c", "<").ToString();
                                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "Temp Url Recieved Data String : " + strData);
                                        string _envState = "sawst:envState";
                                        string _envState_START = "<" + _envState;
                                        // If "<sawst:envState" is missing, IndexOf gives -1 and
                                        // the start becomes 14, the marker length minus one. The
                                        // start points just past the tag name. For <sawst:envState
                                        // a="1">X</sawst:envState>, the substring is ' a="1">X',
                                        // which keeps the attributes.
                                        int _envState_I_START = strData.IndexOf(_envState_START) + _envState_START.Length;
                                        int _envState_I_END = strData.IndexOf("</" + _envState + ">", _envState_I_START);

                                        // Otherwise the previous tmp_ClientStateXML is left as is
                                        // before the wrapping below.
                                        if (_envState_I_END > _envState_I_START)
                                        {
                                            // Escaped quotes \" from the embedded string are
                                            // turned back into plain quotes.
                                            tmp_ClientStateXML = strData.Substring(_envState_I_START, _envState_I_END - _envState_I_START).Replace("\\\"", "\"");
                                        }
                                        // The start-tag name and the end tag are added back around
                                        // the cut text, rebuilding the complete envState element.
                                        tmp_ClientStateXML = _envState_START + tmp_ClientStateXML + "</" + _envState + ">";

                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                            }
                            else
                            {
                                // A failed download clears the state, so the next request in the
                                // chain is sent without a ClientStateXML parameter.
                                tmp_ClientStateXML = string.Empty;
                            }
                        }
                    }
                }
            }
            return tmp_ClientStateXML;
        }


        /// <summary>
        /// Builds the Go URL that opens the report at its path, adding report parameters and, for
        /// the Eleven_G model version, credential parameters.
        /// </summary>
        public string GetTempUrl(ReportModel report, BIModel userData)
        {
            string tmp_url = string.Empty;

            // Selenium connections with custom credentials take their base address from
            // Additional_url instead of Url.
            if (userData.IsSeleniumConnection && userData.UseCustomCredentials)
            {
                // Only the part before the first '?' is kept, so any query string already on the
                // configured address is dropped.
                string boby = userData.Additional_url.Split(new char[] { '?' }).FirstOrDefault();
                // The path is trimmed and stripped of trailing slashes before escaping:
                // "/shared/Sales/ " becomes %2Fshared%2FSales.
                tmp_url = boby + "?" + "Go" + "&Path=" + Uri.EscapeDataString(report.ReportPath.Trim().TrimEnd(new char[] { '/' }));
            }
            else
            {
                string boby = userData.Url.Split(new char[] { '?' }).FirstOrDefault();
                tmp_url = boby + "?" + "Go" + "&Path=" + Uri.EscapeDataString(report.ReportPath.Trim().TrimEnd(new char[] { '/' }));
            }


            // Parameters is appended as its ToString text, without escaping, after an "&".
            if (report.Parameters != null && !string.IsNullOrEmpty(report.Parameters.ToString()))
            {
                tmp_url = tmp_url + "&" + report.Parameters;
            }
            if (userData.ModelVersion == BIModelVersion.Eleven_G)
            {
                // Impersonation is checked before act-as, so when both flags are set the
                // Impersonate parameter is used and RUNAS is not.
                if (userData.IsImpersonate)
                {
                    return (tmp_url + string.Format("&NQUser={0}&NQPassword={1}&Impersonate={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ImpersonateUserName.Trim())));
                }
                if (userData.IsActAs)
                {
                    return (tmp_url + string.Format("&NQUser={0}&NQPassword={1}&RUNAS={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ActAsUserName.Trim())));

                }
                // With neither flag set, only the user name and password are added.
                return (tmp_url + string.Format("&NQUser={0}&NQPassword={1}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim())));
            }
            // Model versions other than Eleven_G get no credential parameters.
            return tmp_url;


        }

        /// <summary>
        /// Builds the same Go URL as the other overload but also carries client state, so the
        /// server reloads the report from a given state with an extra selection applied.
        /// </summary>
        public string GetTempUrl(ReportModel report, BIModel userData, string clientxmldata, string reloadurl)
        {
            string tmp_url = string.Empty;

            if (userData.IsSeleniumConnection && userData.UseCustomCredentials)
            {
                string boby = userData.Additional_url.Split(new char[] { '?' }).FirstOrDefault();
                tmp_url = boby + "?" + "Go" + "&Path=" + Uri.EscapeDataString(report.ReportPath.Trim().TrimEnd(new char[] { '/' }));
            }
            else
            {
                string boby = userData.Url.Split(new char[] { '?' }).FirstOrDefault();
                tmp_url = boby + "?" + "Go" + "&Path=" + Uri.EscapeDataString(report.ReportPath.Trim().TrimEnd(new char[] { '/' }));
            }

            if (report.Parameters != null && !string.IsNullOrEmpty(report.Parameters.ToString()))
            {
                tmp_url = tmp_url + "&" + report.Parameters;
            }

            if (!string.IsNullOrEmpty(clientxmldata))
            {
                // The state text is appended as it is, without escaping.
                tmp_url = tmp_url + "&ClientStateXML=" + clientxmldata;
            }

            // This tests the stored ClientStateXML property, not the clientxmldata argument.
            // reloadurl is concatenated directly, so it must supply its own separator.
            if (!string.IsNullOrEmpty(ClientStateXML))
            {
                tmp_url = tmp_url + reloadurl;
            }

            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "Reloading client xml new selection Url: " + tmp_url);

            if (userData.ModelVersion == BIModelVersion.Eleven_G)
            {
                if (userData.IsImpersonate)
                {
                    return (tmp_url + string.Format("&NQUser={0}&NQPassword={1}&Impersonate={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ImpersonateUserName.Trim())));
                }
                if (userData.IsActAs)
                {
                    return (tmp_url + string.Format("&NQUser={0}&NQPassword={1}&RUNAS={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ActAsUserName.Trim())));

                }
                return (tmp_url + string.Format("&NQUser={0}&NQPassword={1}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim())));
            }
            return tmp_url;


        }
        /// <summary>
        /// Downloads the report page for the plain Go URL and returns the sawst:envState element
        /// cut from it. It returns an empty string when nothing is downloaded or the markers cannot
        /// be cut.
        /// </summary>
        public string ReportClientXML()
        {
            string Client_XML = string.Empty;

            byte[] result = null;

            string tempURl = GetTempUrl(this, BIModel);

            //If We Use Hyperlink Approach
            if (this.BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.OBIEE)
            {
                // Only BISoftware.OBIEE triggers a download; for any other type result stays null.
                result = Cookie_Container.Download11GFileBytes(tempURl, BIModel.Cookie, Settings.TimeOut, this.BIModel, BIModelType.Report);
            }
                

            if (result != null)
            {
                try
                {
                    using (StreamReader srdr = new StreamReader(new System.IO.MemoryStream(result), Encoding.UTF8))
                    {
                        string strData = srdr.ReadToEnd();
                        strData = strData.Replace("\\u003c", "<").ToString();
                        string _envState = "sawst:envState";
                        string _envState_START = "<" + _envState;
                        int _envState_I_START = strData.IndexOf(_envState_START) + _envState_START.Length;
                        // The start and end positions work as in the chained version, with the tag
                        // name and attributes handled the same way.
                        int _envState_I_END = strData.IndexOf("</" + _envState + ">", _envState_I_START);

                        // There is no marker check here. A missing end tag makes the length
                        // negative, Substring throws, the catch logs it and Client_XML stays
                        // empty.
                        Client_XML = strData.Substring(_envState_I_START, _envState_I_END - _envState_I_START).Replace("\\\"", "\"");
                        Client_XML = _envState_START + Client_XML + "</" + _envState + ">";

                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

            }
            else
            {
                Client_XML = string.Empty;
            }
            return Client_XML;
        }


    }
}
