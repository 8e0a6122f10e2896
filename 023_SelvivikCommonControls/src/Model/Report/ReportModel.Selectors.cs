/*
 * Reads a report's catalog XML to build the view selectors and column selectors a user can switch
 * between. It also hands browser controls on to listeners and creates worksheet or custom-view
 * child models. ExtractSelectors drives the selector part: it fetches the catalog object and
 * streams it with nested XmlReaders over copied sub-trees. It calls ExtractViewLabel and GetLabel
 * for captions, and calls the two client-state helpers to build an action URL for each column
 * option. Those helpers reparse the ClientStateXML property and store its realigned form back on
 * every call. Results reach SelectorModel_Collection through the application dispatcher, and
 * status texts come from message codes.
 */
using Selvivik.Common.Behaviors;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Entities.Interfaces;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Selvivik.Controls.Browser.Views;
using Selvivik.Controls.EdgeBrowser.Views;
using Newtonsoft.Json.Linq;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportModel : SelvivikViewModelBase, ITableauEntity, IDisposable
    {
        #region ExtractSelectors

        /// <summary>
        /// Rebuilds SelectorModel_Collection for this report by clearing it and then adding at most
        /// one SelectorModel, and only if at least one view selector or column selector was found.
        /// Any exception inside the try is logged and leaves Selectors_benchmarkResult empty;
        /// Selectors_benchmarkUpdate is set after the try in both cases.
        /// </summary>
        public void ExtractSelectors()
        {
            try
            {
                // Clear the Selector Model Collection
                ApplicationDispatcher.Instance.Dispatch(() => { SelectorModel_Collection.Clear(); });



                // Create a Selector Model
                SelectorModel Selector_Model = new SelectorModel();
                // Id and Report_Name are copied from this report before parsing; the model is only
                // published at the end if it ends up holding selectors.
                Selector_Model.Id = TestCaseId;
                Selector_Model.Report_Name = Name;


                string data = string.Empty;
                // Version5 services supply the catalog object through the 10G call and every other
                // version through the 11G call. A null catalog object leaves data empty, which
                // skips all parsing, so no selector model is published.
                if (BIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    Data.Service_10G.CatalogObject catalogObject = BIServiceContext.Instance.GetCatalogObject_10G(BIModel, ReportPath);
                    if (catalogObject != null)
                        data = catalogObject.catalogObject;
                }
                else
                {

                    Selvivik.Data.Service_12C.CatalogObject catalogObject = BIServiceContext.Instance.GetCatalogObject_11G(BIModel, ReportPath);
                    if (catalogObject != null) { data = catalogObject.catalogObject; }
                }
                // ReAlignxml runs before the ampersand escaping below, so the escaping is applied
                // to its output.
                data = ReAlignxml(data);

                // Create an Xml reader

                XmlReaderSettings set = new XmlReaderSettings();

                // The same settings are repeated for the readers in this region: no external
                // resolver, DTDs are parsed rather than rejected, and characters produced by
                // entity expansion are capped at 1024. Every nested reader below reuses this set
                // object.
                set.XmlResolver = null;
                set.ProhibitDtd = false;
                set.DtdProcessing = DtdProcessing.Parse;
                set.MaxCharactersFromEntities = 1024;

                // Every ampersand is escaped as &#38; before parsing so the reader does not fail
                // on bare ampersands. Attribute and inner text read later are turned back by
                // replacing "&#38" and "&amp;" with "&".
                data = data.Replace("&", "&#38;");


                // View Selector Collection
                ViewSelectorCollection viewSelector_Collection = new ViewSelectorCollection();
                // viewSelector_Collection gets one ViewSelector per recognised viewItem.
                // main_ColumnviewSelector_Collection gets one entry per columnSelectorView,
                // holding a child per saw:selector, and each child holds one grandchild per SQL
                // column option.
                ColumnViewSelectorCollection main_ColumnviewSelector_Collection = new ColumnViewSelectorCollection();

                if (!string.IsNullOrEmpty(data))
                {
                    // The outer reader scans the whole document for saw:view elements. Names are
                    // compared lower-cased and trimmed, so the prefix must literally be saw.
                    XmlReader reader = XmlReader.Create(new StringReader(data), set);

                    while (!reader.EOF)
                    {
                        // MoveToContent skips whitespace and similar nodes so the element test
                        // sees the next content node; each pass ends with Read so the scan keeps
                        // advancing.
                        reader.MoveToContent();
                        if (reader.NodeType == XmlNodeType.Element && reader.Name.Trim().ToLower() == "saw:view")
                        {
                            if (reader.HasAttributes)
                            {
                                string xtype = String.Empty;

                                // The xsi:type chooses between the two selector kinds handled
                                // here; views of any other type are passed over.
                                xtype = Convert.ToString(reader.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");

                                if (xtype != null && xtype.Trim().ToLower() == "saw:viewselector")
                                {
                                    // ReadOuterXml copies this view's markup and moves the outer
                                    // reader past it, so the sub-tree is walked by a second reader
                                    // over the copy.
                                    XmlReader reader1 = XmlReader.Create(new StringReader(reader.ReadOuterXml()), set);
                                    while (!reader1.EOF)
                                    {
                                        reader1.MoveToContent();
                                        if (reader1.NodeType == XmlNodeType.Element && reader1.Name.Trim().ToLower() == "saw:viewitem" && reader1.HasAttributes)
                                        {
                                            ViewSelector vs = new ViewSelector();

                                            // The name attribute serves as both id and view name,
                                            // and its text before the first '!' is looked up as
                                            // the description of a ViewSelectorType value; a name
                                            // of "tableView!1" looks up "tableView". An empty name
                                            // leaves the split with no entries, so the index
                                            // throws and the outer catch ends the whole extraction
                                            // with an empty result.
                                            vs.Id = Convert.ToString(reader1.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                                            vs.ViewName = vs.Id;
                                            var selectorStr = vs.Id.Split(new string[] { "!" }, StringSplitOptions.RemoveEmptyEntries)[0].ToString();
                                            vs.ViewSelector_Type = EnumHelper.GetEnumValueFromDescription<ViewSelectorType>(selectorStr);


                                            // Items whose prefix matches no described type come
                                            // back as NotDefined and are dropped.
                                            if (vs.ViewSelector_Type != ViewSelectorType.NotDefined)
                                            {

                                                // The caption is searched for in the full document
                                                // by view name. With a caption the label is the type
                                                // name, two dashes and the caption; without one it
                                                // is just the type name.
                                                string label = ExtractViewLabel(data, vs.Id);

                                                if (!string.IsNullOrEmpty(label.Trim()))
                                                    vs.Label = vs.ViewSelector_Type.ToString() + "--" + label.ToString();
                                                else
                                                    vs.Label = vs.ViewSelector_Type.ToString();

                                                viewSelector_Collection.Add(vs);
                                            }


                                        }
                                        reader1.Read();
                                    }
                                }

                                else if (xtype != null && xtype.Trim().ToLower() == "saw:columnselectorview")
                                {

                                    // One parent entry per columnSelectorView, named and labelled
                                    // from its name attribute. That label is reused as the
                                    // Parent_Label prefix of its options and inside their action
                                    // URLs.
                                    ColumnViewSelector columnviewSelector = new ColumnViewSelector();

                                    string columnselector_id = string.Empty;
                                    if (reader.HasAttributes)
                                    {
                                        string columnviewname = Convert.ToString(reader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                                        columnviewSelector.ColumnViewName = columnviewname;
                                        columnviewSelector.Label = columnviewname;
                                    }

                                    // col_selector_pos counts the saw:selector elements of this
                                    // view from 0 and only feeds the fallback label.
                                    int col_selector_pos = 0;

                                    XmlReader reader1 = XmlReader.Create(new StringReader(reader.ReadOuterXml()), set);
                                    while (!reader1.EOF)
                                    {
                                        reader1.MoveToContent();
                                        if (reader1.NodeType == XmlNodeType.Element && reader1.Name.Trim().ToLower() == "saw:selector" && reader1.HasAttributes)
                                        {

                                            ColumnViewSelector columnviewSelector1 = new ColumnViewSelector();
                                            ColumnViewSelectorCollection columnviewSelector_Child_Collection = new ColumnViewSelectorCollection();
                                            // columnID ties this selector to the saw:column
                                            // definition that holds its alternative columns, which
                                            // the rescan below looks for.
                                            columnselector_id = Convert.ToString(reader1.GetAttribute("columnID")).Replace("&#38", "&").Replace("&amp;", "&"); ;
                                            string columnselector_name = string.Empty;


                                            // The selector's caption is the inner XML of a
                                            // saw:value or saw:text inside saw:caption; when
                                            // several occur, the last one read wins.
                                            XmlReader reader_col_selector_name = XmlReader.Create(new StringReader(reader1.ReadOuterXml()), set);

                                            while (reader_col_selector_name.Read())
                                            {
                                                if (reader_col_selector_name.NodeType == XmlNodeType.Element && reader_col_selector_name.Name.Trim().ToLower() == "saw:caption")
                                                {
                                                    XmlReader read_caption_name_attributes = XmlReader.Create(new StringReader(reader_col_selector_name.ReadOuterXml()), set);
                                                    while (read_caption_name_attributes.Read())
                                                    {
                                                        if (read_caption_name_attributes.NodeType == XmlNodeType.Element && (read_caption_name_attributes.Name == "saw:value" || read_caption_name_attributes.Name == "saw:text"))
                                                        {
                                                            var _sxml = read_caption_name_attributes.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                            columnselector_name = _sxml;
                                                        }

                                                    }

                                                }
                                            }

                                            // Without a caption the selector is labelled by its
                                            // position, so the second selector of a view that has
                                            // no caption becomes Label_1.
                                            if (string.IsNullOrEmpty(columnselector_name)) columnselector_name = ("Label_" + col_selector_pos);

                                            columnviewSelector1.Id = columnselector_id;
                                            columnviewSelector1.ColumnViewName = columnselector_name;
                                            columnviewSelector1.Parent_Label = columnviewSelector.Label;
                                            columnviewSelector1.Label = columnselector_name;

                                            col_selector_pos++;

                                            // For each selector the whole document is parsed again
                                            // from the start to find every saw:column whose
                                            // columnID equals this selector's id. The work
                                            // therefore grows with the number of selectors times
                                            // the document size.
                                            XmlReader reader2 = XmlReader.Create(new StringReader(data), set);


                                            while (!reader2.EOF)
                                            {
                                                reader2.MoveToContent();
                                                if (reader2.NodeType == XmlNodeType.Element && reader2.Name.Trim().ToLower() == "saw:column")
                                                {
                                                    if (reader2.HasAttributes)
                                                    {
                                                        string selector_id = Convert.ToString(reader2.GetAttribute("columnID")).Replace("&#38", "&").Replace("&amp;", "&");

                                                        if (selector_id == columnselector_id)
                                                        {
                                                            // pos is the zero-based index among the options kept
                                                            // so far for this column. It advances only when an
                                                            // option is kept, so skipped options leave no gap in
                                                            // the numbering.
                                                            int pos = 0;

                                                            // ReadInnerXml copies the matched column's content;
                                                            // each saw:column nested in it is treated as one
                                                            // selectable option.
                                                            XmlReader reader3 = XmlReader.Create(new StringReader(reader2.ReadInnerXml()), set);
                                                            while (!reader3.EOF)
                                                            {
                                                                reader3.MoveToContent();
                                                                if (reader3.NodeType == XmlNodeType.Element && reader3.Name.Trim().ToLower() == "saw:column")
                                                                {
                                                                    var clm_xml = reader3.ReadOuterXml();
                                                                    XmlReader _reader1_clm_opt = XmlReader.Create(new StringReader(clm_xml), set);
                                                                    while (!_reader1_clm_opt.EOF)
                                                                    {
                                                                        _reader1_clm_opt.MoveToContent();
                                                                        // Only options whose sawx:expr has xsi:type
                                                                        // sawx:sqlExpression are kept. The expression text
                                                                        // becomes ColumnViewName, and the parent label is
                                                                        // the view label and the selector name joined by an
                                                                        // underscore.
                                                                        if (_reader1_clm_opt.NodeType == XmlNodeType.Element && _reader1_clm_opt.Name.Trim().ToLower() == "sawx:expr" && _reader1_clm_opt.HasAttributes)
                                                                        {
                                                                            var _colType = Convert.ToString(_reader1_clm_opt.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");

                                                                            if (!string.IsNullOrEmpty(_colType) && _colType.ToLower().Trim() == "sawx:sqlexpression")
                                                                            {


                                                                                ColumnViewSelector _columnviewSelector1 = new ColumnViewSelector();
                                                                                _columnviewSelector1.Id = selector_id;
                                                                                _columnviewSelector1.position = pos;

                                                                                var _sxml = _reader1_clm_opt.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                                                _columnviewSelector1.ColumnViewName = _sxml;
                                                                                _columnviewSelector1.Parent_Label = columnviewSelector.Label + "_" + columnselector_name;

                                                                                //CancelSelector Sequence
                                                                                //- Initial load of view ID
                                                                                //- ExtractClientStateXMLColumnSelectorsurl ()
                                                                                //- ColumnSelector add option to existing action links
                                                                                //&Action=SelectColumnChoice&ViewID=o:go~c1:SW1000~p1:1~v:compoundView!0&P4=@p2
                                                                                var cid = ExtractClientStateXMLColumnSelectorsurl();
                                                                                // An empty prefix, which the helper returns when
                                                                                // reading the client-state XML fails, leaves
                                                                                // url_string empty. Otherwise the report's cid, the
                                                                                // compound and column view names, the selector id as
                                                                                // P4 and the one-based position as P5 are appended.
                                                                                // Example: prefix
                                                                                // "&Action=SelectColumnChoice&ViewID=T~", report cid
                                                                                // "R", view label "sel", id "c1" and pos 0 give
                                                                                // "...ViewID=T~R~v:compoundView!1~v:sel&P4=c1&P5=1".
                                                                                if (!string.IsNullOrEmpty(cid))
                                                                                {
                                                                                    //ExtractReportcidOfColumnSelectors(): Get the Report View Id Match reportname attribute
                                                                                    cid += ExtractReportcidOfColumnSelectors(Name);
                                                                                    cid += "~v:compoundView!1~v:" + columnviewSelector.Label + "&P4=" + _columnviewSelector1.Id + "&P5=" + (_columnviewSelector1.position + 1);
                                                                                }

                                                                                _columnviewSelector1.url_string = cid;

                                                                                // A heading text from the option's saw:columnHeading
                                                                                // is used first. Otherwise the last dot-separated
                                                                                // part of the expression is used with double quotes
                                                                                // trimmed, so "Time"."Year" gives Year. Options
                                                                                // whose label is blank are not added.
                                                                                var _label = GetLabel(clm_xml);
                                                                                if (!string.IsNullOrEmpty(_label)) _columnviewSelector1.Label = _label;
                                                                                else
                                                                                {

                                                                                    string[] _delimiters = { "." };
                                                                                    string[] _parsedStr = _sxml.Split(_delimiters, StringSplitOptions.RemoveEmptyEntries);

                                                                                    if (_parsedStr.Length > 0)
                                                                                        _columnviewSelector1.Label = _parsedStr[_parsedStr.Length - 1].Trim(new char[] { '\"' });

                                                                                }

                                                                                if (!string.IsNullOrEmpty(_columnviewSelector1.Label.Trim()))
                                                                                {
                                                                                    columnviewSelector_Child_Collection.Add(_columnviewSelector1);
                                                                                    pos++;
                                                                                }
                                                                            }
                                                                        }
                                                                        _reader1_clm_opt.Read();
                                                                    }
                                                                }
                                                                reader3.Read();
                                                            }
                                                        }
                                                    }
                                                    reader2.Read();
                                                }
                                                else
                                                {
                                                    reader2.Read();
                                                }
                                            }

                                            // The first kept option of each selector starts out
                                            // selected.
                                            if (columnviewSelector_Child_Collection.Count > 0)
                                                columnviewSelector_Child_Collection.FirstOrDefault().Is_Selected = true;
                                            columnviewSelector1.Child_Collection = columnviewSelector_Child_Collection;
                                            columnviewSelector.Child_Collection.Add(columnviewSelector1);

                                        }
                                        // Runs on every step of the sub-tree walk, so the first
                                        // selector of the view stays flagged as selected; no other
                                        // child is flagged here.
                                        if (columnviewSelector.Child_Collection.Count > 0)
                                            columnviewSelector.Child_Collection.FirstOrDefault().Is_Selected = true;
                                        reader1.Read();
                                    }

                                    // The parent view entry is added even when no selector was
                                    // found inside it.
                                    main_ColumnviewSelector_Collection.Add(columnviewSelector);

                                }
                            }
                            reader.Read();
                        }
                        else
                        {
                            reader.Read();
                        }
                    }
                }
                // Selection flags and collections are set through the dispatcher. The first view
                // selector and first column view are marked selected, and the model is added only
                // if either collection is non-empty.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    if (viewSelector_Collection.Count > 0)
                        viewSelector_Collection.FirstOrDefault().Is_Selected = true;
                    Selector_Model.ViewSelector_Collection = viewSelector_Collection;

                    if (main_ColumnviewSelector_Collection.Count > 0)
                        main_ColumnviewSelector_Collection.FirstOrDefault().Is_Selected = true;
                    Selector_Model.ColumnViewSelector_Collection = main_ColumnviewSelector_Collection;
                    if ((Selector_Model.ViewSelector_Collection.Count > 0 || Selector_Model.ColumnViewSelector_Collection.Count > 0))  //add if there is one ViewSelector or one ColumnViewSelector
                    {
                        SelectorModel_Collection.Add(Selector_Model);
                    }
                });


                // The result text is the 0xBIV218 message when SelectorModel_Collection holds a
                // model after the dispatch call, and empty otherwise.
                if (SelectorModel_Collection.Count > 0)
                {
                    Selectors_benchmarkResult = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                }
                else
                {
                    Selectors_benchmarkResult = String.Empty;
                }
            }
            catch (Exception e)
            {
                Selectors_benchmarkResult = string.Empty;
                Logger4Net.WriteException(e);
            }

            // The update text is set to the 0xBIV217 message whether or not the extraction threw.
            Selectors_benchmarkUpdate = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217")).ToString();
        }

        /// <summary>
        /// Returns the inner XML of the saw:text inside an option's saw:columnHeading, with
        /// ampersand entities turned back, or an empty string when there is none. The inner loop
        /// stops at the first saw:text of a heading, but the outer scan goes on, so a later heading
        /// would replace it. Any exception is swallowed and whatever was found so far is returned.
        /// </summary>
        private static string GetLabel(string columnoption_xml)
        {
            var _str = string.Empty;
            try
            {
                XmlReaderSettings set = new XmlReaderSettings();

                set.XmlResolver = null;
                set.ProhibitDtd = false;
                set.DtdProcessing = DtdProcessing.Parse;
                set.MaxCharactersFromEntities = 1024;

                XmlReader reader = System.Xml.XmlReader.Create(new StringReader(columnoption_xml), set);

                while (!reader.EOF)
                {
                    reader.MoveToContent();
                    if (reader.NodeType == XmlNodeType.Element && reader.Name.Trim().ToLower() == "saw:columnheading")
                    {
                        // This nested reader is created with default settings rather than with
                        // set.
                        XmlReader _reader1_clm_opt = XmlReader.Create(new StringReader(reader.ReadOuterXml()));
                        while (!_reader1_clm_opt.EOF)
                        {
                            _reader1_clm_opt.MoveToContent();
                            if (_reader1_clm_opt.NodeType == XmlNodeType.Element && _reader1_clm_opt.Name.Trim().ToLower() == "saw:text")
                            {
                                var _sxml = _reader1_clm_opt.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                _str = _sxml;
                                break;
                            }
                            _reader1_clm_opt.Read();
                        }
                    }
                    reader.Read();
                }
            }
            catch
            {
            }

            return _str;
        }

        /// <summary>
        /// Finds the caption of the view whose name equals selector_id, compared without case after
        /// trimming, among views of the listed types. The caption is the inner XML of a saw:value
        /// or saw:text inside saw:viewCaption. The last one read wins, so a later matching view or
        /// caption replaces an earlier one. Errors are logged, and the caption found so far, or an
        /// empty string, is returned.
        /// </summary>
        private string ExtractViewLabel(string data, string selector_id)
        {
            var _str = string.Empty;
            try
            {
                XmlReaderSettings set = new XmlReaderSettings();

                set.XmlResolver = null;
                set.ProhibitDtd = false;
                set.DtdProcessing = DtdProcessing.Parse;
                set.MaxCharactersFromEntities = 1024;

                // Every ampersand in the text passed in is escaped before parsing, as
                // ExtractSelectors does; caption text has &#38 and &amp; turned back to & after
                // reading.
                data = data.Replace("&", "&#38;");

                XmlReader reader = XmlReader.Create(new StringReader(data), set);

                while (!reader.EOF)
                {
                    reader.MoveToContent();
                    if (reader.NodeType == XmlNodeType.Element && reader.Name.Trim().ToLower() == "saw:view" && reader.HasAttributes)
                    {
                        string xtype = string.Empty;
                        string name = string.Empty;

                        xtype = Convert.ToString(reader.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");
                        name = Convert.ToString(reader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");

                        // refxtype lists the view types whose captions may label a view selector
                        // item; a name match on a view of any other type is ignored.
                        var refxtype = xtype.Trim().ToLower() == "saw:compoundview" || xtype.Trim().ToLower() == "saw:pivottableview"
                            || xtype.Trim().ToLower() == "saw:htmlview" || xtype.Trim().ToLower() == "saw:trellisview"
                            || xtype.Trim().ToLower() == "saw:mapview" || xtype.Trim().ToLower() == "saw:headlineview"
                            || xtype.Trim().ToLower() == "saw:tableview" || xtype.Trim().ToLower() == "saw:dvtchart" || xtype.Trim().ToLower() == "saw:titleview";


                        if (xtype != null)
                        {
                            if (refxtype)
                            {

                                if (name != null && name.ToLower().Trim() == selector_id.ToLower().Trim())
                                {
                                    XmlReader reader1 = XmlReader.Create(new StringReader(reader.ReadOuterXml()), set);
                                    while (reader1.Read())
                                    {
                                        if (reader1.NodeType == XmlNodeType.Element && reader1.Name.Trim().ToLower() == "saw:viewcaption")
                                        {
                                            XmlReader _reader1_captn_attrs = XmlReader.Create(new StringReader(reader1.ReadOuterXml()), set);
                                            while (_reader1_captn_attrs.Read())
                                            {
                                                if (_reader1_captn_attrs.NodeType == XmlNodeType.Element
                                                    && (_reader1_captn_attrs.Name == "saw:value" || _reader1_captn_attrs.Name == "saw:text"))
                                                {
                                                    var _sxml = _reader1_captn_attrs.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                    _str = _sxml;
                                                }

                                            }
                                        }
                                    }
                                }

                            }
                        }



                    }

                    reader.Read();
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }

            return _str;
        }

        /// <summary>
        /// Builds the leading part of a column-choice action URL from ClientStateXML. It takes the
        /// cid of the top-level state container, or o:go when none is found, then the page
        /// container's cid when present, each followed by a tilde. For example, cids T and P give
        /// "&amp;Action=SelectColumnChoice&amp;ViewID=T~P~". When a container type occurs more than
        /// once, the last one wins. A read error is logged together with the XML, and an empty
        /// string is returned.
        /// </summary>
        public string ExtractClientStateXMLColumnSelectorsurl()
        {
            //<saw:container xsi:type="sawst:topLevelStateContainer">
            //   <saw:container xsi:type="sawst:itemsSet">
            //     <saw:container xsi:type="sawst:offlineStateContainer"> || <saw:container xsi:type="sawst:viewState">
            //     <saw:container xsi:type="sawst:page">
            XmlReaderSettings set = new XmlReaderSettings();

            set.XmlResolver = null;
            set.ProhibitDtd = false;
            set.DtdProcessing = DtdProcessing.Parse;
            set.MaxCharactersFromEntities = 1024;

            var str = string.Empty;
            // ClientStateXML is overwritten with its realigned form, so every call changes the
            // property; the verbose log realigns it again only for output.
            ClientStateXML = ReAlignxml(ClientStateXML);
            Logger4Net.Write(LogLevel.Verbose, "Xml while extracting client state xml from column selector url: " + Environment.NewLine);
            Logger4Net.Write(LogLevel.Verbose, ReAlignxml(ClientStateXML));
            var topLevelStateContainer_cid = string.Empty;
            var pageContainer_cid = string.Empty;

            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(ClientStateXML), set))
                {
                    while (!reader.EOF)
                    {
                        reader.MoveToContent();
                        // Only sawst:container elements are examined. The xsi:type comparison
                        // below is exact and case-sensitive, unlike the element name test.
                        if (reader.NodeType == XmlNodeType.Element && reader.Name.Trim().ToLower() == "sawst:container" && reader.HasAttributes)
                        {
                            string xtype = Convert.ToString(reader.GetAttribute("xsi:type"));
                            if (xtype == "sawst:topLevelStateContainer")
                            {
                                topLevelStateContainer_cid = Convert.ToString(reader.GetAttribute("cid"));
                            }
                            if (xtype == "sawst:page")
                            {
                                pageContainer_cid = Convert.ToString(reader.GetAttribute("cid"));
                            }
                        }
                        reader.Read();
                    }
                }

                // The prefix is built only after the whole document has been read, so an exception
                // while reading skips it and leaves str empty.
                str = "&Action=SelectColumnChoice&ViewID=";
                if (string.IsNullOrEmpty(topLevelStateContainer_cid))
                    str += "o:go~";
                else
                    str += topLevelStateContainer_cid + "~";
                if (!string.IsNullOrEmpty(pageContainer_cid))
                    str += pageContainer_cid + "~";
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                Logger4Net.Write(LogLevel.Error, "Recieved XML is :" + ClientStateXML);
            }
            return str;
        }

        /// <summary>
        /// Returns the cid of the sawst:container whose itemName equals reportName, ignoring case
        /// and surrounding spaces. The last matching container wins, and no match gives an empty
        /// string. A read error is logged and returns whatever had matched before it. Like the URL
        /// helper, it stores the realigned XML back into ClientStateXML.
        /// </summary>
        public string ExtractReportcidOfColumnSelectors(string reportName)
        {
            XmlReaderSettings set = new XmlReaderSettings();

            set.XmlResolver = null;
            set.ProhibitDtd = false;
            set.DtdProcessing = DtdProcessing.Parse;
            set.MaxCharactersFromEntities = 1024;

            var _str = string.Empty;
            ClientStateXML = ReAlignxml(ClientStateXML);
            Logger4Net.Write(LogLevel.Verbose, "Xml while extracting report cuid from column selector: " + Environment.NewLine);
            Logger4Net.Write(LogLevel.Verbose, ReAlignxml(ClientStateXML));
            var reportName_ = string.Empty;
            var cuId_ = string.Empty;

            try
            {
                var _strBldr = new StringBuilder("");
                using (XmlReader _reader = XmlReader.Create(new StringReader(ClientStateXML), set))
                {
                    while (!_reader.EOF)
                    {
                        _reader.MoveToContent();
                        if (_reader.NodeType == XmlNodeType.Element && _reader.Name.Trim().ToLower() == "sawst:container" && _reader.HasAttributes)
                        {
                            var itemName = Convert.ToString(_reader.GetAttribute("itemName"));
                            var cid = Convert.ToString(_reader.GetAttribute("cid"));
                            if (!string.IsNullOrEmpty(itemName) && itemName.ToLower().Trim() == reportName.ToLower().Trim())
                            {
                                _str = cid;
                            }
                        }
                        _reader.Read();
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return _str;
        }

        #endregion
        #region Directory Server Report Connect

        /// <summary>
        /// Kept out of JSON and XML serialisation. Setting it raises property change and then, if a
        /// com handler is attached, passes the control on with this report's test case id and name.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public object BrowserControl
        {
            get
            {
                return _browserControl;
            }
            set
            {
                _browserControl = value;
                OnPropertyChanged(() => BrowserControl);
                if (com != null)
                {
                    com(this, new CommonEventArgs() { Id = TestCaseId, Data = _browserControl, Name = Name });
                }
            }
        }

        /// <summary>
        /// Returns the control typed as dynamic only when it is an EdgeBrowserControl or a
        /// CefBrowserView; any other object, or no control, gives null.
        /// </summary>
        public dynamic getBrowserCtrl()
        {
            if (BrowserControl != null)
            {
                if (BrowserControl is EdgeBrowserControl)
                    return BrowserControl as EdgeBrowserControl;
                if (BrowserControl is CefBrowserView)
                    return BrowserControl as CefBrowserView;
            }
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="args"></param>
        public void PostMessage(CustomDelegateArgs args)
        {
            // A null args or a Start message does nothing. A Request with data whose name is
            // browser, compared without case, stores the data as BrowserControl, which notifies
            // com through the setter. It then reports the control to BrowserPoolDelegate with
            // action Add, this report's UniqueId as the message, and the test case and plan ids.
            // Any other message type is ignored.
            if (args != null)
            {
                Logger4Net.Write(LogLevel.Verbose, ":::::::: CallBackDelegate Fired " + ReportPath);
                if (args.Type == CustomEventArgType.Start)
                {
                    return;
                }
                else if (args.Type == CustomEventArgType.Request)
                {
                    if (args.Data != null && args.Name.Equals("browser", StringComparison.InvariantCultureIgnoreCase))
                    {
                        BrowserControl = args.Data;
                        if (BrowserPoolDelegate != null)
                            BrowserPoolDelegate(new CustomDelegateArgs() { Name = Name, Data = BrowserControl, Message = UniqueId, Action = "Add", Type = CustomEventArgType.Request, Id = TestCaseId, PlanId = TestPlan.Id });
                    }
                }
            }
        }

        #endregion

        #region Worksheets Collection
        /// <summary>
        /// Makes a worksheet child of model. The new model inherits from the parent and takes name
        /// as both name and display name. Its content URL and Paths get "/" and the name appended,
        /// so "wb" and "Sheet1" give "wb/Sheet1". Errors are logged, and the partly filled model is
        /// still returned.
        /// </summary>
        public BIModel CreateWorksheetObject(BIModel model, string name)
        {
            BIModel sheetModel = new BIModel();
            try
            {
                sheetModel.Inherit(model);

                sheetModel.Name = name;
                sheetModel.DisplayName = name;
                sheetModel.Parent = model;
                sheetModel.Tag = "worksheet";
                sheetModel.tableau_content_url = model.tableau_content_url + "/" + name;
                
                sheetModel.Image = "/Selvivik.Controls;component/Resources/Icons/table.gif";
                sheetModel.Paths = model.Paths + "/" + name;
                sheetModel.ModelType = BIModelType.WorkSheet;
                // GetMenuItems and GetMenuItemsGroup receive the new child, so its menus are built
                // for the child rather than the parent; this runs through the dispatcher.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    sheetModel.ContextMenuCollection = model.GetMenuItems(sheetModel);
                    sheetModel.ContextMenuCollection_Group = model.GetMenuItemsGroup(sheetModel);
                });

            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }

            return sheetModel;
        }

        /// <summary>
        /// Makes a custom-view child of model in the same way as a worksheet. Its Tag records the
        /// parent's name after "customview,", giving "customview,Sales" for a parent named Sales.
        /// Content URL and Paths are not extended here. Errors are logged, and the partly filled
        /// model is still returned.
        /// </summary>
        public BIModel CreateCustomViewObject(BIModel model, string name)
        {
            BIModel sheetModel = new BIModel();
            try
            {
                sheetModel.Inherit(model);

                sheetModel.Name = name;
                sheetModel.DisplayName = name;
                sheetModel.Parent = model;
                sheetModel.ModelType = BIModelType.CustomView;
                sheetModel.Tag = "customview," + model.Name;

                sheetModel.Image = "/Selvivik.Controls;component/Resources/Icons/PublishedReport.png";
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    sheetModel.ContextMenuCollection = model.GetMenuItems(sheetModel);
                    sheetModel.ContextMenuCollection_Group = model.GetMenuItemsGroup(sheetModel);
                });
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }

            return sheetModel;
        }
        #endregion
    }
}
