/*
 * Holds the setup side of an upgrade-compare item: the report types and export formats it offers,
 * the chosen format with the URL parameters that follow from it, and two XML helpers used when a
 * report is fetched. Setting SelectedFormat rebuilds the format list for the connection's software
 * type and the current ModelType. It then appends any missing Tableau size, toolbar and data
 * options to Parameters and marks the item dirty, so ModelType and ConnectionOneModel need to be
 * set before it. GetSAPUrl turns the connection URL, the chosen format and Parameters into an
 * OpenDocument address. ProcessClientStateXML streams a client state document, drops compound-view
 * containers that hold a view selector, and writes selector state built from
 * SelectorModel_Collection into matching report containers.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Serialization;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeCompareModel : SelvivikViewModelBase
    {
        #region Construnctors
        /// <summary>
        /// Fills the report type list in a fixed order and makes its first entry, TableauWorkbook,
        /// the starting ModelType, which FormatCollection then filters on.
        /// </summary>
        public UpgradeCompareModel()
        {
            ReportTypeCollection.Clear();
            ReportTypeCollection.Add(BIModelType.TableauWorkbook);
            ReportTypeCollection.Add(BIModelType.Story);
            ReportTypeCollection.Add(BIModelType.Page);
            ReportTypeCollection.Add(BIModelType.Report);
            ReportTypeCollection.Add(BIModelType.Dashboard);
            ModelType = ReportTypeCollection.FirstOrDefault();

        }
        #endregion
        #region Private Members
        bool _is_new = true;
        bool _isSelected = true;
        string _RunSettings_Xml = string.Empty;
        RunSettingsCollection _Run_Settings = new RunSettingsCollection();
        EStatus _status = EStatus.Pass;
        /// <summary>
        /// Starts empty so that the first read of FormatCollection fills it from the export format
        /// table.
        /// </summary>
        ObservableCollection<string> _formatCollection = new ObservableCollection<string>();
        ObservableCollection<BIModelType> _ReportTypeCollection = new ObservableCollection<BIModelType>();
        UpgradeSettings _settings = new UpgradeSettings();
        #endregion
        #region Public Properties
        /// <summary>
        /// The list is filled lazily and only while it is empty. The export format rows are
        /// filtered to the connection's software type and to ModelType, with HTML left out in any
        /// case, sorted by ID, and duplicates removed in order of first appearance. Example: rows
        /// PDF (ID 1), Data (2), PDF (3) and html (4) give PDF, Data. If the query finds nothing,
        /// every read runs it again. Once the list holds entries, the getter returns it as stored,
        /// and the SelectedFormat setter is what rebuilds it.
        /// </summary>
        public ObservableCollection<string> FormatCollection
        {
            get
            {
                if (_formatCollection.Count <= 0)
                    _formatCollection = new ObservableCollection<string>(TreeModelData.Instance.Export_Format_collection.Where(r => r.Soft_type == ConnectionOneModel.BI_Type.softwareType && r.Format.ToUpper() != "HTML" && r.Model_Type == ModelType).OrderBy(r => r.ID).Select(r => r.Format).Distinct().ToArray());
                return _formatCollection;
            }
            set
            {
                _formatCollection = value;
                OnPropertyChanged(() => FormatCollection);
            }
        }

        /// <summary>
        /// The SelectedFormat setter sets this to true for a Tableau dashboard exported as DATA,
        /// and never sets it back to false.
        /// </summary>
        public bool ChildGridBinding
        {
            get
            {
                return _ChildGridBinding;
            }
            set
            {
                _ChildGridBinding = value;
                OnPropertyChanged(() => ChildGridBinding);
            }
        }
        /// <summary>
        /// When nothing has been chosen, the first entry of FormatCollection becomes the choice and
        /// is stored, so the default is fixed by the first read.
        /// </summary>
        public string SelectedFormat
        {
            get
            {
                if (string.IsNullOrEmpty(_selectedFormat))
                {
                    _selectedFormat = FormatCollection.FirstOrDefault();
                }
                return _selectedFormat;
            }
            set
            {
                // Matching ignores case but stores the list's own spelling, so setting "pdf"
                // stores "PDF" when the list holds it. Any exception here is swallowed, and the
                // parameter steps below still run.
                try
                {
                    // A null value leaves both the format list and the previous choice as they
                    // were.
                    if (value != null)
                    {
                        FormatCollection = new ObservableCollection<string>(TreeModelData.Instance.Export_Format_collection.Where(r => r.Soft_type == ConnectionOneModel.BI_Type.softwareType && r.Format.ToUpper() != "HTML" && r.Model_Type == ModelType).OrderBy(r => r.ID).Select(r => r.Format).Distinct().ToArray());
                        OnPropertyChanged(() => FormatCollection);
                        _selectedFormat = FormatCollection.Where(r => r.ToUpper() == value.ToUpper()).FirstOrDefault();
                    }
                    // A value not found in the list, or a null value when nothing was chosen yet,
                    // falls back to PDF. If the list has no PDF either, the choice stays null and
                    // the DATA branch below is not taken.
                    if (_selectedFormat == null)
                    {
                        _selectedFormat = FormatCollection.Where(r => r.ToUpper() == "PDF").FirstOrDefault();
                    }
                }
                catch { }

                string ResulutionWidth = ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();                
                if (ConnectionOneModel != null)
                {
                    if (ConnectionOneModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // The checks read the URL-decoded, lower-cased Parameters, so an option
                        // already present in encoded form or in any case is not added again. Once
                        // both options are in, repeated sets leave Parameters unchanged.
                        if (!System.Web.HttpUtility.UrlDecode(Parameters).ToLower().Contains(":size".ToLower()))
                        {
                            Parameters = Parameters + standardParameters_one + ResulutionWidth;
                        }

                        if (!System.Web.HttpUtility.UrlDecode(Parameters).ToLower().Contains("toolbar".ToLower()))
                        {
                            Parameters = Parameters + standardParameters_two;
                        }
                    }
                }
                // DATA is compared without regard to case. Any other format turns run settings
                // off. A non-Tableau dashboard in DATA leaves Is_RunSettings_Enabled as it was,
                // since neither inner branch touches it.
                if (_selectedFormat != null && _selectedFormat.ToUpper().Equals("DATA"))
                {
                    if (ModelType != BIModelType.Dashboard)
                    {
                        Is_RunSettings_Enabled = true;
                        setParameters();
                    }
                    if (ConnectionOneModel.BI_Type.softwareType == BISoftware.TABLEAU && ModelType == BIModelType.Dashboard)
                    {
                        ChildGridBinding = true;
                    }
                }
                else
                {
                    Is_RunSettings_Enabled = false;
                }
                OnPropertyChanged(() => SelectedFormat);
                // Every set, even one that repeats the current format, marks the item dirty.
                IsDirty = true;
            }
        }

        /// <summary>
        /// Acts only for a Tableau workbook with DATA chosen and a connection present. The
        /// connection check comes first in the condition, and _selectedFormat is upper-cased
        /// without a null check, so callers reach this only after a format has been stored. Each
        /// option is appended only when its key is missing from the decoded, lower-cased
        /// Parameters.
        /// </summary>
        private void setParameters()
        {
            if (ConnectionOneModel != null &&
                    _selectedFormat.ToUpper().Equals("DATA") &&
                    ConnectionOneModel.BI_Type.softwareType == BISoftware.TABLEAU && ModelType == BIModelType.TableauWorkbook)
            {
                //Default row-level formatting
                if (!System.Web.HttpUtility.UrlDecode(Parameters).ToLower().Contains("valueformat".ToLower()))
                {
                    Parameters = Parameters + tableauDataParameters_one;
                }
                // For any result set other than Detailed, the all-columns option comes from the
                // _two string and the result-set option from the _three string.
                if (Data_ResultSet != ResultDataType.Detailed)
                {
                    if (!System.Web.HttpUtility.UrlDecode(Parameters).ToLower().Contains("includeallcolumns".ToLower()))
                    {
                        Parameters = Parameters + tableauDataParameters_two;
                    }
                    if (!System.Web.HttpUtility.UrlDecode(Parameters).ToLower().Contains("resultset".ToLower()))
                    {
                        Parameters = Parameters + tableauDataParameters_three;
                    }
                }
                else
                    if (!System.Web.HttpUtility.UrlDecode(Parameters).ToLower().Contains("includeallcolumns".ToLower()))
                    {
                        Parameters = Parameters + tableauDataParameters_two;
                    }
                // This check sits outside the if/else above, so it runs for both kinds of result
                // set. With Detailed it is the step that adds a result-set option, from _five.
                // After the other branch it adds _five only if the decoded text still lacks
                // "resultset". Example: empty Parameters with Detailed ends as _one + _two +
                // _five.
                if (!System.Web.HttpUtility.UrlDecode(Parameters).ToLower().Contains("resultset".ToLower()))
                {
                    Parameters = Parameters + tableauDataParameters_five;
                }
            }
        }
        public bool RefreshReportData
        {
            get
            {
                return _refreshReportData;
            }
            set
            {
                _refreshReportData = value;
                OnPropertyChanged(() => RefreshReportData);
            }
        }
        /// <summary>
        /// Setting this does not rebuild Parameters by itself; setParameters reads it when the
        /// SelectedFormat setter runs.
        /// </summary>
        public ResultDataType Data_ResultSet
        {
            get
            {
                return _data_ResultSet;
            }
            set
            {
                _data_ResultSet = value;
                OnPropertyChanged(() => Data_ResultSet);
            }
        }

        /// <summary>
        /// Unlike the other properties here, setting it raises no change notification.
        /// </summary>
        public int Parent_Id
        {
            get
            {
                return _parent_Id;
            }
            set
            {
                _parent_Id = value;
            }
        }

        public ObservableCollection<BIModelType> ReportTypeCollection
        {
            get
            {
                return _ReportTypeCollection;
            }
            set
            {
                _ReportTypeCollection = value;
                OnPropertyChanged(() => ReportTypeCollection);
            }
        }

        /// <summary>
        /// Created on first read, and created again if null was assigned, so reads never return
        /// null.
        /// </summary>
        public UpgradeCompareModelCollection Children
        {
            get
            {
                if (_children == null)
                {
                    _children = new UpgradeCompareModelCollection();
                }
                return _children;
            }
            set
            {
                _children = value;
                OnPropertyChanged(() => Children);
            }
        }
        /// <summary>
        /// Neither the JSON nor the XML serializer writes it, so it is not carried through a round
        /// trip with them. An empty value is replaced by a new GUID on the first read, and that id
        /// then stays fixed for the object.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string UniqueId
        {
            get
            {
                if (string.IsNullOrEmpty(_uniqueId))
                {
                    _uniqueId = Guid.NewGuid().ToString();
                }
                return _uniqueId;
            }
            set
            {
                _uniqueId = value;
            }
        }
        #endregion
        /// <summary>
        /// Holds the OnBrowserChanged subscribers; the add and remove accessors only combine and
        /// remove handlers on this field.
        /// </summary>
        EventHandler<CommonEventArgs> dia;
        public event EventHandler<CommonEventArgs> OnBrowserChanged
        {
            add
            {
                dia += value;
            }
            remove
            {
                dia -= value;
            }
        }

        /// <summary>
        /// The base is the text before the first "BOE" or "InfoViewApp" in the chosen URL. The
        /// split is case-sensitive, while the later checks upper-case the URL. Example: a Url whose
        /// path starts with /BOE/BI splits into the scheme, server and port up to the slash before
        /// BOE, and "/BI". The first part is kept, and "BOE/OpenDocument/..." is appended to it.
        /// </summary>
        public string GetSAPUrl(BIModel bIModel)
        {
            string SapBoURL = string.Empty;
            // Additional_url is used only for a Selenium connection that also has custom
            // credentials; any other combination splits Url.
            if (!bIModel.IsSeleniumConnection || !bIModel.UseCustomCredentials)
            {
                SapBoURL = bIModel.Url.ToString().Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
            else
            {
                SapBoURL = bIModel.Additional_url.ToString().Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
            // This check always reads Url, even when the base came from Additional_url. Both
            // markers are removed by the split, so the InfoViewApp path is appended straight after
            // the base, while the BOE path adds "BOE/" back in front.
            if (bIModel.Url.ToString().ToUpper().Contains("INFOVIEWAPP"))
            {
                // sOutputFormat is P for PDF, E for any format other than PDF and DATA, and empty
                // for DATA. The CUID is trimmed and percent-escaped, while the session id is
                // appended as it is.
                if (SelectedFormat.ToString().ToUpper() == "PDF")
                {
                    SapBoURL = SapBoURL + "OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + Uri.EscapeDataString(sap_Report_CUID.Trim()) + "&sOutputFormat=P&sRefresh=Y&token=" + bIModel.SessionId;
                }
                else if (SelectedFormat.ToString().ToUpper() == "DATA")
                {
                    SapBoURL = SapBoURL + "OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + Uri.EscapeDataString(sap_Report_CUID.Trim()) + "&sOutputFormat=&sRefresh=Y&token=" + bIModel.SessionId;
                }
                else
                {
                    SapBoURL = SapBoURL + "OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + Uri.EscapeDataString(sap_Report_CUID.Trim()) + "&sOutputFormat=E&sRefresh=Y&token=" + bIModel.SessionId;
                }
            }
            else
            {
                // A URL with neither marker gets no OpenDocument path, so the split base is
                // returned with only Parameters added.
                if (bIModel.Url.ToString().ToUpper().Contains("BOE"))
                {
                    if (SelectedFormat.ToString().ToUpper() == "PDF")
                    {
                        SapBoURL = SapBoURL + "BOE/OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + Uri.EscapeDataString(sap_Report_CUID.Trim()) + "&sOutputFormat=P&sRefresh=Y&token=" + bIModel.SessionId;
                    }
                    else if (SelectedFormat.ToString().ToUpper() == "DATA")
                    {
                        SapBoURL = SapBoURL + "BOE/OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + Uri.EscapeDataString(sap_Report_CUID.Trim()) + "&sOutputFormat=&sRefresh=Y&token=" + bIModel.SessionId;
                    }
                    else
                    {
                        SapBoURL = SapBoURL + "BOE/OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + Uri.EscapeDataString(sap_Report_CUID.Trim()) + "&sOutputFormat=E&sRefresh=Y&token=" + bIModel.SessionId;
                    }
                }
            }
            // Parameters is added after an "&" as given, with no further encoding.
            if (!string.IsNullOrEmpty(Parameters))
            {
                SapBoURL = SapBoURL + "&" + Parameters;
            }




            return SapBoURL;
        }

        /// <summary>
        /// Re-indents XML text with tabs and CRLF line breaks. The input is read as a fragment, so
        /// several top-level elements or bare text are accepted. Any error, including a null input
        /// or a DTD that the default reader settings reject, returns the input unchanged. Callers
        /// therefore get either the indented form or the original text, and never an exception.
        /// </summary>
        public string ReAlignxml(string xmlstring)
        {
            string new_resulat_xml = xmlstring;
            try
            {
                StringBuilder builder = new StringBuilder("");
                XmlWriterSettings settings = new XmlWriterSettings()
                {
                    Indent = true,
                    IndentChars = "\t",
                    NewLineChars = "\r\n",
                    NewLineHandling = NewLineHandling.Replace,
                    ConformanceLevel = ConformanceLevel.Auto
                };

                // The writer is disposed, and so flushed, before builder is read at the return.
                using (XmlWriter xmlwriter = XmlWriter.Create(builder, settings))
                {
                    {
                        XmlReaderSettings xmlsettings1 = new XmlReaderSettings() { ConformanceLevel = ConformanceLevel.Fragment };
                        XmlReader xmlreader = XmlReader.Create(new StringReader(xmlstring), xmlsettings1);
                        // WriteNode copies everything from the reader's position to the end of the
                        // input in one call.
                        xmlwriter.WriteNode(xmlreader, true);
                    }
                }
                return builder.ToString();


            }
            catch
            {

                return new_resulat_xml;
            }


        }

        /// <summary>
        /// Copies the state XML node by node through a reader and a writer. Only sawst:container
        /// elements get special handling: compound-view and view-selector containers are filtered,
        /// and a container whose itemName matches a SelectorModel with selectors gets generated
        /// selector state written inside it. The output is re-indented before it is returned.
        /// </summary>
        public string ProcessClientStateXML(string newxml)
        {
            string new_resulat_xml = string.Empty;

            newxml = ReAlignxml(newxml);
            #region TempCode

            // The result starts as the re-indented input, which is what blank input returns.
            new_resulat_xml = newxml;

            #endregion
            // The input is logged before the blank check, so blank input is logged too.
            Logger4Net.Write(LogLevel.Debug, "Xml while processing client state xml: " + Environment.NewLine);
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(new_resulat_xml));
            if (string.IsNullOrEmpty(newxml.Trim()))
                return new_resulat_xml;

            try
            {


                XmlWriterSettings newsettings = new XmlWriterSettings();
                newsettings.Indent = true;

                #region Secure Ccde
                // External resources are not resolved, and DTDs are parsed with entity expansion
                // capped. A document whose entities expand past 1024 characters therefore raises
                // an XmlException, which the catch below logs.
                XmlReaderSettings xmlsettings =  new XmlReaderSettings();
                xmlsettings.XmlResolver = null;
                xmlsettings.ProhibitDtd = false;
                xmlsettings.DtdProcessing = DtdProcessing.Parse;
                // Set number of characters for entities to be processed and to decide entity nesting to prevent attacks
                xmlsettings.MaxCharactersFromEntities = 1024;
                #endregion


                StringBuilder builder = new StringBuilder("");
                using (XmlReader xmlreader = XmlReader.Create(new StringReader(newxml), xmlsettings))
                {
                    using (XmlWriter xmlwriter = XmlWriter.Create(builder, newsettings))
                    {
                        // MoveToContent skips whitespace, comments, processing instructions and
                        // the declaration, so these are not copied to the output. Each branch that
                        // does not call ReadOuterXml ends with Read to move one node on.
                        while (!xmlreader.EOF)
                        {
                            xmlreader.MoveToContent();
                            // Name includes the prefix, so a container is recognized only when it
                            // is written with the sawst prefix; the comparison trims and ignores
                            // case.
                            if (xmlreader.NodeType == XmlNodeType.Element && xmlreader.Name.Trim().ToLower() == "sawst:container")
                            {
                                if (xmlreader.HasAttributes)
                                {
                                    string report_name = Convert.ToString(xmlreader.GetAttribute("itemName"));
                                    string type = Convert.ToString(xmlreader.GetAttribute("xsi:type"));
                                    string id = Convert.ToString(xmlreader.GetAttribute("cid"));
                                    bool IsValid = true;
                                    if (type == "sawst:view")
                                    {
                                        // A compound view or view-selector container is scanned
                                        // through a copy of its whole markup. If any nested
                                        // container id mentions a view selector, the container is
                                        // left out, since the selector markup written for its report
                                        // replaces it.
                                        // ReadOuterXml moves the main reader past the container,
                                        // so a kept container is written here whole from its copy.
                                        if (id.ToLower().Contains("compoundview") || id.ToLower().Contains("viewselector"))
                                        {
                                            string outerXml = xmlreader.ReadOuterXml();
                                            using (var subReader = XmlReader.Create(new StringReader(ReAlignxml(outerXml)), xmlsettings))
                                            {
                                                // The copy's first element is the container itself,
                                                // so a container whose own cid mentions a view
                                                // selector is always left out, not only one that
                                                // nests such a container.
                                                while (!subReader.EOF)
                                                {
                                                    subReader.MoveToContent();
                                                    if (subReader.NodeType == XmlNodeType.Element && subReader.Name.Trim().ToLower() == "sawst:container")
                                                    {
                                                        if (subReader.HasAttributes)
                                                        {
                                                            string subReport_name = Convert.ToString(subReader.GetAttribute("cid"));
                                                            if (subReport_name.ToLower().Contains("viewselector"))
                                                            {
                                                                IsValid = false;
                                                            }
                                                        }
                                                    }
                                                    subReader.Read();
                                                }
                                            }
                                            if (IsValid)
                                                xmlwriter.WriteNode(XmlReader.Create(new StringReader(outerXml), xmlsettings), true);
                                            continue;
                                        }
                                    }
                                    // Non-view containers, and views whose cid names neither kind,
                                    // reach here. A container without an itemName goes to
                                    // WriteShallowNode like any other node.
                                    if (!string.IsNullOrEmpty(report_name))
                                    {
                                        // The lookup trims and ignores case on both names, and
                                        // takes the first match when several SelectorModel entries
                                        // share a name.
                                        SelectorModel xmldata = SelectorModel_Collection.Where(r => r.Report_Name.Trim().ToLower() == report_name.Trim().ToLower()).FirstOrDefault();
                                        if (xmldata != null)
                                        {

                                            // When the model has selectors, the container's start
                                            // tag is written again with its attributes, and the
                                            // generated state becomes its first content. The
                                            // reader then moves on to the original children and
                                            // end tag, which the loop handles as usual.
                                            if (xmldata.ColumnViewSelector_Collection.Count > 0 || xmldata.ViewSelector_Collection.Count > 0)
                                            {
                                                xmlwriter.WriteStartElement(xmlreader.Prefix, xmlreader.LocalName, xmlreader.NamespaceURI);
                                                xmlwriter.WriteAttributes(xmlreader, true);
                                                // With a column selector chosen and no view chosen,
                                                // only the first selected column selector is used.
                                                // Its label names an inner container, and each of
                                                // its selected children adds one choice element from
                                                // the Id and position of that child's first selected
                                                // entry. Example: label Sales, with one child whose
                                                // first selected entry has Id c1 at position 2,
                                                // gives a v:Sales container holding columnID="c1"
                                                // choice="2".
                                                if (xmldata.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                {

                                                    if (xmldata.ViewSelector_Collection.Where(r => r.Is_Selected).Count() <= 0)
                                                    {
                                                        String IdName = System.Security.SecurityElement.Escape(xmldata.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().Label);
                                                        String containerString = string.Empty;
                                                        var parentColumnViewSelector = xmldata.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();
                                                        ColumnViewSelectorCollection columnViewSelectorCollection = new ColumnViewSelectorCollection();
                                                        if (parentColumnViewSelector != null)
                                                        {
                                                            columnViewSelectorCollection = new ColumnViewSelectorCollection(parentColumnViewSelector.Child_Collection.Where(r => r.Is_Selected).AsEnumerable());
                                                        }
                                                        foreach (var item in columnViewSelectorCollection)
                                                        {
                                                            // Each selected child needs at least one selected
                                                            // entry, because the result of FirstOrDefault is
                                                            // read directly. Without one, an exception is raised
                                                            // and processing ends in the catch below.
                                                            String key = System.Security.SecurityElement.Escape(item.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().Id);
                                                            int pos = item.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().position;
                                                            String values = pos.ToString();
                                                            containerString = containerString + "<sawst:columnSelectorStateChoiceElement columnID=\"" + key + "\" choice=\"" + values + "\"/>";
                                                        }
                                                        if(!string.IsNullOrEmpty(containerString))
                                                        {
                                                            // WriteRaw writes this markup as elements, so
                                                            // the names in it are escaped first. Nothing
                                                            // is written when no child is selected.
                                                            xmlwriter.WriteRaw("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:" + IdName + "\" xsi:type=\"sawst:view\"> " + containerString + " </sawst:container></sawst:container>");

                                                        }   
                                                    }
                                                }
                                                // With a view chosen and no column selector chosen,
                                                // the first selected view name becomes selectedView
                                                // of a viewSelector!1 container inside
                                                // compoundView!1.
                                                if (xmldata.ViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                {
                                                    if (xmldata.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count()<=0)
                                                    {
                                                            String viewName = System.Security.SecurityElement.Escape(xmldata.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName);
                                                        xmlwriter.WriteRaw("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:viewSelector!1\" xsi:type=\"sawst:view\" selectedView=\"" + viewName + "\" /></sawst:container>");

                                                    }
                                                }
                                                // With both chosen, the column state and the view
                                                // selector share one compoundView!1 container. If no
                                                // selected column child produced a choice element,
                                                // only the view selector is written.
                                                if (xmldata.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                {
                                                    if (xmldata.ViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                    {
                                                        String IdName = System.Security.SecurityElement.Escape(xmldata.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().Label);
                                                        String containerString = string.Empty;
                                                        var parentColumnViewSelector = xmldata.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();
                                                        ColumnViewSelectorCollection columnViewSelectorCollection = new ColumnViewSelectorCollection();
                                                        if (parentColumnViewSelector != null)
                                                        {
                                                            columnViewSelectorCollection = new ColumnViewSelectorCollection(parentColumnViewSelector.Child_Collection.Where(r => r.Is_Selected).AsEnumerable());
                                                        }
                                                        foreach (var item in columnViewSelectorCollection)
                                                        {
                                                            String key = System.Security.SecurityElement.Escape(item.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().Id);
                                                            int pos = item.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().position;
                                                            String values = pos.ToString();
                                                            containerString = containerString + "<sawst:columnSelectorStateChoiceElement columnID=\"" + key + "\" choice=\"" + values + "\"/>";
                                                        }
                                                        if (!string.IsNullOrEmpty(containerString))
                                                        {
                                                            String viewName = System.Security.SecurityElement.Escape(xmldata.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName);
                                                            xmlwriter.WriteRaw("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:" + IdName + "\" xsi:type=\"sawst:view\">" + containerString + "</sawst:container><sawst:container cid=\"v:viewSelector!1\" xsi:type=\"sawst:view\" selectedView=\"" + viewName + "\" /></sawst:container>");
                                                        }
                                                        else
                                                        {
                                                            String viewName = System.Security.SecurityElement.Escape(xmldata.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName);
                                                            xmlwriter.WriteRaw("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:viewSelector!1\" xsi:type=\"sawst:view\" selectedView=\"" + viewName + "\" /></sawst:container>");
                                                        }
                                                    }
                                                }
                                                // A self-closing container has no end tag for the
                                                // loop to reach, so the element opened above is
                                                // closed here.
                                                if (xmlreader.IsEmptyElement)
                                                    xmlwriter.WriteEndElement();

                                            }
                                            else
                                            {
                                                // A matched model with no selectors of either kind
                                                // passes the container to WriteShallowNode, just as
                                                // an unmatched name does below.
                                                if (IsValid)
                                                {
                                                    WriteShallowNode(xmlreader, xmlwriter);

                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (IsValid)
                                            {
                                                WriteShallowNode(xmlreader, xmlwriter);
                                            }
                                        }

                                    }
                                    else
                                    {
                                        WriteShallowNode(xmlreader, xmlwriter);

                                    }

                                }
                                else
                                {

                                    WriteShallowNode(xmlreader, xmlwriter);
                                }
                                // Moving past only the start tag means the container's children
                                // are visited by later passes, so nested containers are handled in
                                // the same way.
                                xmlreader.Read();
                            }
                            else
                            {
                                WriteShallowNode(xmlreader, xmlwriter);
                                xmlreader.Read();
                            }

                        }

                    }
                    // The generated markup is already written as elements, so escaped text in the
                    // state is kept as it is.
                    new_resulat_xml = builder.ToString();
                    // The output is re-indented again because markup added with WriteRaw bypasses
                    // the writer's indentation.
                    new_resulat_xml = ReAlignxml(new_resulat_xml);
                }

            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so the result is then the re-indented input
                // set before the try.
                Logger4Net.WriteException(e);
            }
            Logger4Net.Write(LogLevel.Debug, "Xml after processing client state xml: " + Environment.NewLine);
            // Both the input and the result are logged at debug level, each passed through
            // ReAlignxml again first.
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(new_resulat_xml));
            return new_resulat_xml;
        }
    }
}
