/*
 * Builds a report's selector choices from its catalog XML and turns the chosen selections into a
 * client-state XML string by replaying them against the server. ExtractSelectors parses the
 * catalog into a SelectorModel that holds view selectors and a three-level tree: column selector
 * views, then selectors, then options, where each option can carry a reload URL fragment.
 * ExtractAndProcessSelectors decides whether to extract and sets the two benchmark message
 * properties. When selectors exist, it passes the result of ReportClientXML(true) to
 * ProcessClientStateXML. ReportClientXML chains downloads built by GetTempUrl, and the
 * sawst:envState element of each response becomes the ClientStateXML sent with the next request.
 */
namespace Selvivik.CommonControls.Model.Upgrade
{
    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Helper;
    using Selvivik.Common.Logging;
    using Selvivik.Data;
    using Selvivik.Entities;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    public partial class UpgradeCompareModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Entry point for selector handling. The outcome is written to Selectors_benchmarkResult,
        /// Selectors_benchmarkUpdate and Parsed_ClientStateXML rather than returned. Nothing is
        /// extracted or parsed unless Settings.SelectorCombinations is on, and Settings must be
        /// assigned before this is called, because it is read first.
        /// </summary>
        public void ExtractAndProcessSelectors()
        {
            if (this.Settings.SelectorCombinations)
            {
                // A non-empty ClientStateXML means a client state is already held, so selectors
                // are extracted only when none are loaded yet. Otherwise the existing
                // SelectorModel_Collection is kept and only the two messages are set.
                if (!string.IsNullOrEmpty(ClientStateXML))
                {
                    if(SelectorModel_Collection.Count <= 0 )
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
                    // Without a client state, the full benchmark path runs.
                    // CreateSelectorsBenchmark is async void and returns to this method at its
                    // first await, so this catch only sees exceptions raised before that point.
                    try
                    {
                        CreateSelectorsBenchmark();
                    }
                    catch
                    {
                        Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                        Selectors_benchmarkUpdate = string.Empty;
                    }
                    
                }

                // The client state is replayed only when at least one SelectorModel exists. An
                // empty collection clears Parsed_ClientStateXML so that no stale value from an
                // earlier run survives.
                if (this.SelectorModel_Collection.Count > 0)
                {
                    try
                    {
                        // Applies every selected option in turn and hands the resulting
                        // sawst:envState XML to ProcessClientStateXML.
                        string url_xml = ReportClientXML(true);
                        Parsed_ClientStateXML = this.ProcessClientStateXML(url_xml);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        // If replaying the selections or parsing their result throws, the
                        // exception is logged and the parameterless ProcessClientStateXML overload
                        // is used as the fallback.
                        Parsed_ClientStateXML = this.ProcessClientStateXML();
                    }

                }
                else
                {
                    Parsed_ClientStateXML = string.Empty;
                }


                // Both the raw and the parsed client state go to the debug log, so they can be
                // compared when a selection does not apply.
                Logger4Net.Write(LogLevel.Debug, "Client State XML :" + ClientStateXML);
                Logger4Net.Write(LogLevel.Debug, "Parsed Client State XML :" + Parsed_ClientStateXML);
            }
            else
            {
                // With selector combinations switched off, only the messages change. A held client
                // state gives the 0xBIV218/0xBIV217 pair, while no client state gives 0xBIV257 and
                // an empty update text.
                if (!string.IsNullOrEmpty(ClientStateXML))
                {
                    Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                    Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                }
                else
                {
                    Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                    Selectors_benchmarkUpdate = string.Empty;
                }
                
            }

        }

        /// <summary>
        /// Extracts selectors from the catalog, then loads the report's categories and passes the
        /// root category's children and SelectorModel_Collection to GetSelectors. The message is
        /// chosen from the collection count after that call. Because the method is async void,
        /// callers cannot await it, and everything after the await runs later.
        /// </summary>
        public async void CreateSelectorsBenchmark()
        {
            // ExtractSelectors runs before the await, so it completes while the caller is still
            // waiting on this call.
            this.ExtractSelectors();

            // The category list and root are reset before loading. If the load throws, the model
            // is left with an empty list and no root instead of the previous report's categories.
            ConnectionOneModel.Category_Collection = new List<BICategory>();
            ConnectionOneModel.RootCategory = null;
            try
            {
                
                ConnectionOneModel.Category_Collection = await BIServiceContext.Instance.LoadCategiores(ConnectionOneModel, Name);
                ConnectionOneModel.GetRootCategory();

                // GetSelectors is reached only with at least one category and a resolved root.
                // Otherwise the result falls back to 0xBIV217.
                if (ConnectionOneModel.Category_Collection.Count > 0 && ConnectionOneModel.RootCategory != null)
                {
                    // The count is read after this call: 0xBIV218 if any SelectorModel is present,
                    // 0xBIV217 if none.
                    ConnectionOneModel.Category_Collection.GetSelectors(ConnectionOneModel.RootCategory.childItems, SelectorModel_Collection);
                    if (SelectorModel_Collection.Count > 0 )
                    {
                        Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                    }
                    else
                    {
                        Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                    }
                    
                    

                }
                else
                {
                    Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                }
            }
            catch(Exception ex)
            {
                // A failed load or selector walk is only logged, so Selectors_benchmarkResult
                // keeps whatever ExtractSelectors set.
                Logger4Net.WriteException(ex);
            }

            // Runs on success and on the logged-exception path alike, so the update text is always
            // 0xBIV217 when this method finishes.
            Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();

        }
        /// <summary>
        /// Upgrade options read by the selector code, including SelectorCombinations and the
        /// TimeOut passed to downloads. The setter raises property change notification for
        /// bindings.
        /// </summary>
        public UpgradeSettings Settings
        {
            get
            {
                return this._settings;
            }
            set
            {
                this._settings = value;
                this.OnPropertyChanged(() => this.Settings);
            }
        }


        /// <summary>
        /// Replays the user's choices one option at a time. For each selected option, nested under
        /// a selected selector and a selected column selector view, a request is sent carrying the
        /// current client state plus that option's url_string. The returned envState becomes the
        /// state sent with the next option, so the last successful response holds all choices. The
        /// reprocess argument is not read.
        /// </summary>
        public string ReportClientXML(bool reprocess)
        {
            string result = string.Empty;
            // The chain starts from the stored ClientStateXML. For example, with two selected
            // options A and B, A is requested with the stored state, and B is requested with the
            // state returned for A.
            string fileXml = this.ClientStateXML;
            foreach(SelectorModel selector in this.SelectorModel_Collection)
            {
                // Only selected entries at each of the three levels are walked. ExtractSelectors
                // marks the first entry at each level as selected, so by default one option per
                // selector is replayed.
                foreach(ColumnViewSelector col_parent in selector.ColumnViewSelector_Collection.Where(r => r.Is_Selected).AsEnumerable())
                {
                    foreach(ColumnViewSelector col_child in col_parent.Child_Collection.Where(r => r.Is_Selected).AsEnumerable())
                    {
                        foreach (ColumnViewSelector col in col_child.Child_Collection.Where(r => r.Is_Selected).AsEnumerable())
                        {
                            byte[] fileBytes = null;
                            // The current fileXml goes into the URL as ClientStateXML. GetTempUrl
                            // appends col.url_string only when the instance ClientStateXML is
                            // non-empty.
                            string requestUrl = this.GetTempUrl(this, this.ConnectionOneModel, fileXml, col.url_string);
                            // Bytes are downloaded only for OBIEE connections. For any other
                            // software type fileBytes stays null, and the chain is reset below.
                            if (this.ConnectionOneModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                fileBytes = Cookie_Container.Download11GFileBytes(requestUrl, this.ConnectionOneModel.Cookie,Settings.TimeOut,ConnectionOneModel,BIModelType.Browser);
                            }

                            if (fileBytes != null)
                            {
                                try
                                {
                                    using (StreamReader reader = new StreamReader(new MemoryStream(fileBytes), Encoding.UTF8))
                                    {
                                        string sResponse = reader.ReadToEnd();
                                        // The escaped form of '<' inside the response is turned
                                        // back into a real '<' so that the envState tags can be
                                        // found by plain text search.
                                        sResponse = sResponse.Replace("\\u003c", "<").ToString();
                                        string[] startTag = { "sawst:envState" };
                                        string senvState = "<" + startTag[0];
                                        // senvState is "<sawst:envState", 15 characters long. If
                                        // it starts at index 100, startIndex is 115, just past the
                                        // tag name. The captured text therefore begins with the
                                        // tag's attributes and its closing '>'.
                                        int startIndex = sResponse.IndexOf(senvState) + senvState.Length;
                                        int endIndex = sResponse.IndexOf("</" + startTag[0] + ">", startIndex);

                                        // The extracted text replaces fileXml only when a closing
                                        // tag is found after the start. Embedded escaped quotes
                                        // are turned back into plain quotes at the same time.
                                        if (endIndex > startIndex)
                                        {
                                            fileXml = sResponse.Substring(startIndex, endIndex - startIndex).Replace("\\\"", "\"");
                                        }
                                        // Putting back the "<sawst:envState" prefix and adding the
                                        // closing tag rebuilds a complete element around the
                                        // captured attributes and body.
                                        fileXml = senvState + fileXml + "</" + startTag[0] + ">";
                                    }
                                    // Skips the reset below, so the next option starts from this
                                    // response's state.
                                    continue;
                                }
                                catch(Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                    // A failed read is logged, and fileXml keeps the value it had
                                    // before this option, so the chain continues from the previous
                                    // state.
                                    continue;
                                }
                            }                           

                            // Reached only when no bytes came back. Clearing fileXml means the
                            // next option is requested without a ClientStateXML parameter, and an
                            // empty string is returned if this was the last option.
                            fileXml = string.Empty;
                        }
                    }
                }
            }
            return fileXml;
        }


        /// <summary>
        /// Builds the report URL without any selector state. The two-argument ReportClientXML uses
        /// it.
        /// </summary>
        public string GetTempUrl(UpgradeCompareModel report, BIModel userData)
        {
            string requestUrl = string.Empty;
            
            // Additional_url is used only when the connection is both a Selenium connection and
            // uses custom credentials. In every other case the base comes from Url.
            if (!userData.IsSeleniumConnection || !userData.UseCustomCredentials)
            {
                string baseUrl = userData.Url.Split('?').FirstOrDefault();
                // Anything after '?' in the base is dropped. The path is trimmed and loses
                // trailing slashes before escaping, so " /shared/Sales/ " becomes "/shared/Sales",
                // which is sent as %2Fshared%2FSales.
                requestUrl = baseUrl + "?Go&Path=" + Uri.EscapeDataString(report.ReportPath.Trim().TrimEnd('/'));
            }
            else
            {
                string baseUrl = userData.Additional_url.Split('?').FirstOrDefault();
                requestUrl = baseUrl + "?Go&Path=" + Uri.EscapeDataString(report.ReportPath.Trim().TrimEnd('/'));
            }



            // Parameters are appended unescaped after '&', so they must already be in query-string
            // form.
            if (report.Parameters != null && !string.IsNullOrEmpty(report.Parameters.ToString()))
            {
                requestUrl = requestUrl + "&" + report.Parameters;
            }

            // Credentials go into the query only when ModelVersion is 0. For any other version the
            // URL is returned without them.
            if (userData.ModelVersion == 0)
            {
                // Impersonation is checked before act-as. If both flags are set, only the
                // Impersonate parameter is sent.
                if (userData.IsImpersonate)
                {
                    return requestUrl + string.Format("&NQUser={0}&NQPassword={1}&Impersonate={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ImpersonateUserName.Trim()));
                }
                else if (userData.IsActAs)
                {
                    return requestUrl + string.Format("&NQUser={0}&NQPassword={1}&RUNAS={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ActAsUserName.Trim()));
                }
                else
                {
                    return requestUrl + string.Format("&NQUser={0}&NQPassword={1}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()));
                }
            }
            else
            {
                return requestUrl;
            }
        }

        /// <summary>
        /// Same URL as the two-argument overload, plus the client-state XML and the option's reload
        /// fragment. ReportClientXML(bool) uses it for each selected option.
        /// </summary>
        public string GetTempUrl(UpgradeCompareModel report, BIModel userData, string clientxmldata, string reloadurl)
        {
            string requestUrl = string.Empty;
            
            if (!userData.IsSeleniumConnection || !userData.UseCustomCredentials)
            {
                string baseUrl = userData.Url.Split('?').FirstOrDefault();
                requestUrl = baseUrl + "?Go&Path=" + Uri.EscapeDataString(report.ReportPath.Trim().TrimEnd('/'));
            }
            else
            {
                string baseUrl = userData.Additional_url.Split('?').FirstOrDefault();
                requestUrl = baseUrl + "?Go&Path=" + Uri.EscapeDataString(report.ReportPath.Trim().TrimEnd('/'));
            }

            if (report.Parameters != null && !string.IsNullOrEmpty(report.Parameters.ToString()))
            {
                requestUrl = requestUrl + "&" + report.Parameters;
            }

            // clientxmldata is appended as it is, without escaping. An empty value simply leaves
            // the parameter out.
            if (!string.IsNullOrEmpty(clientxmldata))
            {
                requestUrl = requestUrl + "&ClientStateXML=" + clientxmldata;
            }

            // The reload fragment is added based on this instance's ClientStateXML, not on the
            // report argument or on clientxmldata.
            if(!(string.IsNullOrEmpty(ClientStateXML)))
            {
                requestUrl += reloadurl;
            }

            // Logged before credentials are appended, so the debug line never contains NQUser or
            // NQPassword.
            Logger4Net.Write(LogLevel.Debug, "Reloading client xml new selection Url: " + requestUrl);

            if (userData.ModelVersion == 0)
            {
                if (userData.IsImpersonate)
                {
                    return requestUrl + string.Format("&NQUser={0}&NQPassword={1}&Impersonate={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ImpersonateUserName.Trim()));
                }
                else if (userData.IsActAs)
                {
                    return requestUrl + string.Format("&NQUser={0}&NQPassword={1}&RUNAS={2}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()), Uri.EscapeDataString(userData.ActAsUserName.Trim()));
                }
                else
                {
                    return requestUrl + string.Format("&NQUser={0}&NQPassword={1}", Uri.EscapeDataString(userData.UserName.Trim()), Uri.EscapeDataString(userData.Password.Trim()));
                }
            }
            else
            {
                return requestUrl;
            }
        }


        /// <summary>
        /// Downloads the report once, with no selector state, and returns its sawst:envState
        /// element as text. It returns an empty string for non-OBIEE connections, when no bytes
        /// come back, or when extraction throws.
        /// </summary>
        public string ReportClientXML()
        {
            byte[] fileBytes = null;
            string fileXml = string.Empty;
            string requestUrl = GetTempUrl(this,this.ConnectionOneModel);
            if (this.ConnectionOneModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                fileBytes = Cookie_Container.Download11GFileBytes(requestUrl, this.ConnectionOneModel.Cookie,Settings.TimeOut,ConnectionOneModel,BIModelType.Browser);
            }

            if (fileBytes != null)
            {
                try
                {
                    using (StreamReader reader = new StreamReader(new MemoryStream(fileBytes), Encoding.UTF8))
                    {
                        string sResponse = reader.ReadToEnd();
                        sResponse = sResponse.Replace("\\u003c", "<").ToString();
                        string[] startTag = { "sawst:envState" };
                        string senvState = "<" + startTag[0];
                        // The same offsets as in the chained overload: startIndex lands just past
                        // the 15-character "<sawst:envState" text.
                        int startIndex = sResponse.IndexOf(senvState) + senvState.Length;
                        int endIndex = sResponse.IndexOf("</" + startTag[0] + ">", startIndex);
                        // There is no check on endIndex here. If the closing tag is not found,
                        // IndexOf gives -1, the length is negative and Substring throws; the catch
                        // below logs it, and fileXml stays empty.
                        fileXml = sResponse.Substring(startIndex, endIndex - startIndex).Replace("\\\"", "\"");
                        fileXml = senvState + fileXml + "</" + startTag[0] + ">";
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            else
            {
                fileXml = string.Empty;
            }


            return fileXml;
        }

        /// <summary>
        /// Fills SelectorModel_Collection with at most one SelectorModel, built from the report's
        /// catalog XML. The model holds view selectors from viewSelector views and a tree built
        /// from columnSelectorView views. Each column selector view has one child per saw:selector,
        /// and each selector has one child per SQL expression found in the catalog's matching
        /// saw:column. Results are published through the dispatcher, and the messages are set at
        /// the end.
        /// </summary>
        public void ExtractSelectors()
        {
            try
            {
                // The collection is cleared through the dispatcher before anything is built, so a
                // failed extraction leaves it empty rather than holding the previous report's
                // selectors.
                ApplicationDispatcher.Instance.Dispatch(() => { this.SelectorModel_Collection.Clear(); });

                // A single model per report, keyed by TestCaseId and named after the report. It is
                // added only if it ends up with at least one selector.
                SelectorModel Selector_Model = new SelectorModel();
                Selector_Model.Id = this.TestCaseId;
                Selector_Model.Report_Name = Name;


                string xml = string.Empty;
                // Version5 web services use the 10G catalog call; every other version uses the 11G
                // call. A null catalog object leaves xml empty, and parsing is then skipped.
                if (ConnectionOneModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    Data.Service_10G.CatalogObject catalogObject = BIServiceContext.Instance.GetCatalogObject_10G(ConnectionOneModel, ReportPath);
                    if (catalogObject != null)
                    {
                        xml = catalogObject.catalogObject;
                    }
                }
                else
                {
                    Data.Service_12C.CatalogObject catalogObject = BIServiceContext.Instance.GetCatalogObject_11G(ConnectionOneModel, ReportPath);
                    if (catalogObject != null)
                    {
                        xml = catalogObject.catalogObject;
                    }
                }

                // ReAlignxml is applied once for parsing. The debug log below applies it again to
                // the same text before writing it out.
                xml = ReAlignxml(xml);


                Logger4Net.Write(LogLevel.Debug, "Xml while extracting selectors: " + Environment.NewLine);
                Logger4Net.Write(LogLevel.Debug, ReAlignxml(xml));

                

                // No external resolver is used, DTDs are parsed, and entity expansion is capped at
                // 1024 characters. Every reader over this catalog is created with these settings.
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ProhibitDtd = false;
                settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                settings.MaxCharactersFromEntities = 1024;

                // Every "&" is escaped before parsing so that bare ampersands in the catalog do
                // not stop the reader. As a result, an original "&amp;" reads back as "&amp;".
                // That is why each value read below also replaces "&amp;" with "&".
                xml = xml.Replace("&", "&#38;");

                // Both lists are built locally and handed to the model on the dispatcher only
                // after the whole document has been read.
                ViewSelectorCollection viewSelector_Collection = new ViewSelectorCollection();
                ColumnViewSelectorCollection main_ColumnviewSelector_Collection = new ColumnViewSelectorCollection();

                if (!string.IsNullOrEmpty(xml))
                {
                    System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xml), settings);
                    while (!reader.EOF)
                    {
                        reader.MoveToContent();
                        // Only saw:view elements are examined at this level, matched
                        // case-insensitively after trimming. Their xsi:type decides whether they
                        // are a view selector or a column selector view.
                        if (reader.NodeType == System.Xml.XmlNodeType.Element && reader.Name.Trim().ToLower() == "saw:view")
                        {
                            if (reader.HasAttributes)
                            {
                                string xsi_type = string.Empty;
                                xsi_type = Convert.ToString(reader.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");
                                if (xsi_type != null && xsi_type.Trim().ToLower() == "saw:viewselector")
                                {
                                    // The view's outer XML is read into its own reader, so the
                                    // scan for saw:viewItem stays inside this view.
                                    System.Xml.XmlReader reader_viewselector = System.Xml.XmlReader.Create(new System.IO.StringReader(reader.ReadOuterXml()), settings);
                                    while (!reader_viewselector.EOF)
                                    {
                                        reader_viewselector.MoveToContent();
                                        if (reader_viewselector.NodeType == System.Xml.XmlNodeType.Element && reader_viewselector.Name.Trim().ToLower() == "saw:viewitem" && reader_viewselector.HasAttributes)
                                        {
                                            ViewSelector viewselector = new ViewSelector();
                                            // The item name serves as both Id and ViewName.
                                            // ExtractViewLabel later matches it against view names
                                            // to find a caption.
                                            viewselector.Id = Convert.ToString(reader_viewselector.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                                            viewselector.ViewName = viewselector.Id;
                                            // The type is the text before the first '!'. For
                                            // example, "tableView!1" gives "tableView", which is
                                            // looked up by enum description. Because empty parts
                                            // are removed, a name with no text other than '!'
                                            // leaves no part at all, and [0] throws into the outer
                                            // catch.
                                            string viewselector_type = viewselector.Id.Split(new string[] { "!" }, StringSplitOptions.RemoveEmptyEntries)[0].ToString();
                                            viewselector.ViewSelector_Type = EnumHelper.GetEnumValueFromDescription<ViewSelectorType>(viewselector_type);
                                            // Items whose prefix matches no ViewSelectorType
                                            // description resolve to Undefined and are left out.
                                            if (viewselector.ViewSelector_Type != ViewSelectorType.Undefined)
                                            {                                                
                                                // Labels read "Type--caption" when the matching view
                                                // has a caption, and only the type name otherwise.
                                                string view_label = this.ExtractViewLabel(xml, viewselector.Id);
                                                if (!string.IsNullOrEmpty(view_label.Trim()))
                                                {
                                                    viewselector.Label = viewselector.ViewSelector_Type.ToString() + "--" + view_label.ToString();
                                                }
                                                else
                                                {
                                                    viewselector.Label = viewselector.ViewSelector_Type.ToString();
                                                }
                                                viewSelector_Collection.Add(viewselector);
                                            }

                                        }
                                        reader_viewselector.Read();  

                                    }

                                }
                                else if (xsi_type != null && xsi_type.Trim().ToLower() == "saw:columnselectorview")
                                {
                                    // A column selector view becomes the top node. Its name is
                                    // used both as its own label and as the parent label of its
                                    // selectors.
                                    ColumnViewSelector main_columnviewselector = new ColumnViewSelector();
                                    string column_id = string.Empty;
                                    if (reader.HasAttributes)
                                    {
                                        string name = Convert.ToString(reader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                                        main_columnviewselector.ColumnViewName = name;
                                        main_columnviewselector.Label = name;                                        
                                    }
                                    // position counts every saw:selector in this view, captioned
                                    // or not. It is used only to build the "Label_n" fallback
                                    // names.
                                    int position = 0;
                                    System.Xml.XmlReader column_selector_view_reader = System.Xml.XmlReader.Create(new System.IO.StringReader(reader.ReadOuterXml()), settings);
                                    while (!column_selector_view_reader.EOF)
                                    {
                                        column_selector_view_reader.MoveToContent();
                                        if (column_selector_view_reader.NodeType == System.Xml.XmlNodeType.Element && column_selector_view_reader.Name.Trim().ToLower() == "saw:selector" && column_selector_view_reader.HasAttributes)
                                        {
                                            ColumnViewSelector columnviewselector = new ColumnViewSelector();
                                            ColumnViewSelectorCollection childColumnviewSelectorcollection = new ColumnViewSelectorCollection();
                                            column_id = Convert.ToString(column_selector_view_reader.GetAttribute("columnID")).Replace("&#38", "&").Replace("&amp;", "&");
                                            string label = string.Empty;
                                            // The selector's caption is read from its own outer
                                            // XML. If several saw:value or saw:text elements
                                            // appear, the last one read becomes the label.
                                            System.Xml.XmlReader caption_reader = System.Xml.XmlReader.Create(new System.IO.StringReader(column_selector_view_reader.ReadOuterXml()), settings);
                                            while (caption_reader.Read())
                                            {
                                                if (caption_reader.NodeType == System.Xml.XmlNodeType.Element && caption_reader.Name.Trim().ToLower() == "saw:caption")
                                                {
                                                    System.Xml.XmlReader reader_caption = System.Xml.XmlReader.Create(new System.IO.StringReader(caption_reader.ReadOuterXml()), settings);
                                                    while (reader_caption.Read())
                                                    {
                                                        if (reader_caption.NodeType == System.Xml.XmlNodeType.Element)
                                                        {
                                                            if (reader_caption.Name == "saw:value" || reader_caption.Name == "saw:text")
                                                            {
                                                                string caption_label = reader_caption.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                                label = caption_label;
                                                            }
                                                        }
                                                    }


                                                }
                                            }
                                            // A selector without a caption gets a name from its
                                            // position. For example, an uncaptioned second
                                            // selector becomes "Label_1".
                                            if (string.IsNullOrEmpty(label))
                                            {
                                                label = "Label_" + position;
                                            }

                                            columnviewselector.Id = column_id;
                                            columnviewselector.ColumnViewName = label;
                                            columnviewselector.Parent_Label = main_columnviewselector.Label;
                                            columnviewselector.Label = label;
                                            position++;

                                            #region Label fetching by matching column id
                                            // The whole catalog is scanned again for every
                                            // selector, looking for the saw:column whose columnID
                                            // equals this selector's columnID. The options are the
                                            // columns nested inside it.
                                            System.Xml.XmlReader label_reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xml), settings);
                                            while (!label_reader.EOF)
                                            {
                                                label_reader.MoveToContent();
                                                if (label_reader.NodeType == System.Xml.XmlNodeType.Element && label_reader.Name.Trim().ToLower() == "saw:column")
                                                {
                                                    if (label_reader.HasAttributes)
                                                    {
                                                        string columnID = Convert.ToString(label_reader.GetAttribute("columnID")).Replace("&#38", "&").Replace("&amp;", "&");
                                                        // Only an exact, case-sensitive match of columnID
                                                        // picks up options. A selector with no match is
                                                        // still added below, but with no options.
                                                        if (columnID == column_id)
                                                        {
                                                            int childposition = 0;
                                                            // Reading the inner XML of the matched column lets
                                                            // the nested reader see its saw:column children as
                                                            // top-level options.
                                                            System.Xml.XmlReader child_columnoption_reader = System.Xml.XmlReader.Create(new System.IO.StringReader(label_reader.ReadInnerXml()), settings);
                                                            while (!child_columnoption_reader.EOF)
                                                            {
                                                                child_columnoption_reader.MoveToContent();
                                                                if (child_columnoption_reader.NodeType == System.Xml.XmlNodeType.Element && child_columnoption_reader.Name.Trim().ToLower() == "saw:column")
                                                                {
                                                                    string columnoption_xml = child_columnoption_reader.ReadOuterXml();
                                                                    System.Xml.XmlReader labelreader = System.Xml.XmlReader.Create(new System.IO.StringReader(columnoption_xml), settings);
                                                                    while (!labelreader.EOF)
                                                                    {
                                                                        labelreader.MoveToContent();
                                                                        if (labelreader.NodeType == System.Xml.XmlNodeType.Element && labelreader.Name.Trim().ToLower() == "sawx:expr" && labelreader.HasAttributes)
                                                                        {
                                                                            string sawx_expr_type = Convert.ToString(labelreader.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");
                                                                            // Only sawx:expr elements typed as SQL expressions
                                                                            // become options. The expression text is used as the
                                                                            // option's ColumnViewName.
                                                                            if (!string.IsNullOrEmpty(sawx_expr_type) && sawx_expr_type.ToLower().Trim() == "sawx:sqlexpression")
                                                                            {
                                                                                ColumnViewSelector childcolumnviewselector = new ColumnViewSelector();
                                                                                childcolumnviewselector.Id = column_id;
                                                                                // childposition advances only when an option is
                                                                                // kept. A skipped option therefore does not use up a
                                                                                // position, and positions stay consecutive from 0.
                                                                                childcolumnviewselector.position = childposition;
                                                                                string child_columnviewname = labelreader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                                                childcolumnviewselector.ColumnViewName = child_columnviewname;
                                                                                childcolumnviewselector.Parent_Label = main_columnviewselector.Label + "_" + label;
                                                                                #region Clientid extraction 
                                                                                // This is called once per option. It re-reads
                                                                                // ClientStateXML and also stores the ReAlignxml form
                                                                                // back into it. When it returns empty, the option's
                                                                                // url_string stays empty.
                                                                                string clientstateurl = this.ExtractClientStateXMLColumnSelectorsurl();
                                                                                if (!string.IsNullOrEmpty(clientstateurl))
                                                                                {
                                                                                    clientstateurl = clientstateurl + this.ExtractReportcidOfColumnSelectors(this.Name);


                                                                                    // The column ID and a 1-based position close the
                                                                                    // fragment. For example, the option at position 0 of
                                                                                    // column "c1" in view "V" ends with
                                                                                    // "~v:compoundView!1~v:V&P4=c1&P5=1".
                                                                                    clientstateurl = clientstateurl + "~v:compoundView!1~v:" + main_columnviewselector.Label + "&P4=" + childcolumnviewselector.Id + "&P5=" + (childcolumnviewselector.position + 1);
                                                                                    
                                                                                }
                                                                                childcolumnviewselector.url_string = clientstateurl;
                                                                                #endregion

                                                                                #region Label for column 
                                                                                // A saw:columnHeading caption in the option takes
                                                                                // priority over a label derived from the expression.
                                                                                string label_result = GetLabel(columnoption_xml);

                                                                                if (!string.IsNullOrEmpty(label_result))
                                                                                {
                                                                                    childcolumnviewselector.Label = label_result;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Falls back to the last dotted part of the
                                                                                    // expression with quotes removed. For example,
                                                                                    // "Time"."Year" splits into "Time" and "Year",
                                                                                    // giving Year.
                                                                                    string[] seperator = { "." };
                                                                                    string[] result = child_columnviewname.Split(seperator, StringSplitOptions.RemoveEmptyEntries);
                                                                                    if (result.Length > 0)
                                                                                    {
                                                                                        childcolumnviewselector.Label = result[result.Length - 1].Trim(new char[] { '"' });
                                                                                    }
                                                                                }
                                                                                #endregion
                                                                                // Options whose label is blank are dropped.
                                                                                if (!string.IsNullOrEmpty(childcolumnviewselector.Label.Trim()))
                                                                                {
                                                                                    childColumnviewSelectorcollection.Add(childcolumnviewselector);
                                                                                    childposition++;
                                                                                }

                                                                            }

                                                                        }
                                                                        labelreader.Read();
                                                                    }



                                                                }
                                                                child_columnoption_reader.Read();
                                                            }
                                                        }



                                                    }
                                                    label_reader.Read();
                                                }
                                                else
                                                {
                                                    label_reader.Read();
                                                }
                                            }

                                            // The first option of each selector starts out
                                            // selected. This is what ReportClientXML walks when
                                            // the user has made no choice.
                                            if (childColumnviewSelectorcollection.Count > 0)
                                            {
                                                childColumnviewSelectorcollection.FirstOrDefault().Is_Selected = true;
                                            }
                                            columnviewselector.Child_Collection = childColumnviewSelectorcollection;
                                            main_columnviewselector.Child_Collection.Add(columnviewselector);



                                            #endregion
                                        }
                                        // Checked on each pass of the selector loop, so by the end
                                        // the first selector of the view is marked selected
                                        // whenever one exists.
                                        if (main_columnviewselector.Child_Collection.Count > 0)
                                        {
                                            main_columnviewselector.Child_Collection.FirstOrDefault().Is_Selected = true;
                                        }
                                        column_selector_view_reader.Read();
                                    }
                                    // The view is added even when it has no selectors.
                                    main_ColumnviewSelector_Collection.Add(main_columnviewselector);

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

                // The first view selector and the first column selector view are marked selected,
                // and the model is published on the dispatcher because SelectorModel_Collection is
                // shared with the UI side.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {

                    if (viewSelector_Collection.Count > 0)
                    {
                        viewSelector_Collection.FirstOrDefault().Is_Selected = true;
                    }
                    Selector_Model.ViewSelector_Collection = viewSelector_Collection;
                    if (main_ColumnviewSelector_Collection.Count > 0)
                    {
                        main_ColumnviewSelector_Collection.FirstOrDefault().Is_Selected = true;
                    }
                    Selector_Model.ColumnViewSelector_Collection = main_ColumnviewSelector_Collection;
                    // An empty model is not published, so SelectorModel_Collection.Count reflects
                    // only reports that actually have selectors.
                    if (Selector_Model.ViewSelector_Collection.Count > 0 || Selector_Model.ColumnViewSelector_Collection.Count > 0)
                    {
                        SelectorModel_Collection.Add(Selector_Model);
                    }


                });

                // Message 0xBIV218 is set when the collection holds a model. Otherwise the result
                // is left empty.
                if (this.SelectorModel_Collection.Count > 0)
                {
                    Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                }
                else
                {
                    Selectors_benchmarkResult = string.Empty;
                }
                


            }
            catch (Exception ex)
            {
                // Any parse or service failure clears the result and is logged. No partial model
                // is published, because publishing happens only at the end of the try block.
                Selectors_benchmarkResult = string.Empty;
                Logger4Net.WriteException(ex);
            }
            // The update message is set after both success and failure.
            Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();

        }

        /// <summary>
        /// Returns the text of the first saw:text inside a saw:columnHeading of one option's XML.
        /// The break only leaves the inner loop, so a later columnHeading can still overwrite the
        /// value. Any exception is swallowed, and the value found so far is returned, possibly
        /// empty.
        /// </summary>
        private static string GetLabel(string columnoption_xml)
        {
            string label_result = string.Empty;
            try
            {
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ProhibitDtd = false;
                settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                settings.MaxCharactersFromEntities = 1024;

                System.Xml.XmlReader labelreader = System.Xml.XmlReader.Create(new System.IO.StringReader(columnoption_xml), settings);
                while (!labelreader.EOF)
                {
                    labelreader.MoveToContent();
                    // Each matching heading is read into a reader of its own, so the saw:text
                    // search cannot reach past the heading.
                    if (labelreader.NodeType == System.Xml.XmlNodeType.Element && labelreader.Name.Trim().ToLower() == "saw:columnheading")
                    {
                        System.Xml.XmlReader externalreader = System.Xml.XmlReader.Create(new System.IO.StringReader(labelreader.ReadOuterXml()));
                        while (!externalreader.EOF)
                        {
                            externalreader.MoveToContent();
                            if (externalreader.NodeType == System.Xml.XmlNodeType.Element && externalreader.Name.Trim().ToLower() == "saw:text")
                            {
                                // ReadInnerXml returns markup, so an ampersand inside the text
                                // comes back escaped. The replaces turn it back into a plain '&'.
                                label_result = externalreader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                break;
                            }
                            externalreader.Read();
                        }
                    }
                    labelreader.Read();

                }

            }
            catch
            {

            }
            return label_result;
        }

        /// <summary>
        /// Finds the caption of the view whose name equals selector_id, ignoring case and
        /// surrounding spaces. Only views of one of the types listed below count. If several
        /// saw:value or saw:text elements are read, the last one wins, and an empty string means
        /// none was found.
        /// </summary>
        private string ExtractViewLabel(string data, string selector_id)
        {
            string result = string.Empty;
            try
            {
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ProhibitDtd = false;
                settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                settings.MaxCharactersFromEntities = 1024;


                // Every '&' in the text passed in is escaped again before parsing.
                data = data.Replace("&", "&#38;");
                System.Xml.XmlReader view_reader = System.Xml.XmlReader.Create(new System.IO.StringReader(data), settings);
                while (!view_reader.EOF)
                {
                    view_reader.MoveToContent();
                    if (view_reader.NodeType == System.Xml.XmlNodeType.Element && view_reader.Name.Trim().ToLower() == "saw:view" && view_reader.HasAttributes)
                    {
                        string xsi_type = string.Empty;
                        string name = string.Empty;
                        xsi_type = Convert.ToString(view_reader.GetAttribute("xsi:type")).Replace("&#38", "&").Replace("&amp;", "&");
                        name = Convert.ToString(view_reader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");

                        // Only these nine view types can supply a caption. A view of any other
                        // type is never matched, even if its name is equal.
                        bool flag = xsi_type.Trim().ToLower() == "saw:compoundview" || xsi_type.Trim().ToLower() == "saw:pivottableview" ||
                            xsi_type.Trim().ToLower() == "saw:htmlview" || xsi_type.Trim().ToLower() == "saw:trellisview" ||
                            xsi_type.Trim().ToLower() == "saw:mapview" || xsi_type.Trim().ToLower() == "saw:headlineview" ||
                            xsi_type.Trim().ToLower() == "saw:tableview" || xsi_type.Trim().ToLower() == "saw:dvtchart" || xsi_type.Trim().ToLower() == "saw:titleview";

                        if (xsi_type != null && flag && name != null && name.ToLower().Trim() == selector_id.ToLower().Trim())
                        {
                            System.Xml.XmlReader caption_reader = System.Xml.XmlReader.Create(new System.IO.StringReader(view_reader.ReadOuterXml()), settings);
                            while (caption_reader.Read())
                            {
                                if (caption_reader.NodeType == System.Xml.XmlNodeType.Element && caption_reader.Name.Trim().ToLower() == "saw:viewcaption")
                                {
                                    System.Xml.XmlReader reader_caption = System.Xml.XmlReader.Create(new System.IO.StringReader(caption_reader.ReadOuterXml()), settings);
                                    while (reader_caption.Read())
                                    {
                                        if (reader_caption.NodeType == System.Xml.XmlNodeType.Element)
                                        {
                                            // Only the caption's saw:value and saw:text elements
                                            // are read, compared by exact name.
                                            if (reader_caption.Name == "saw:value" || reader_caption.Name == "saw:text")
                                            {
                                                string caption_label = reader_caption.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&").ToString();
                                                result = caption_label;
                                            }
                                        }
                                    }


                                }
                            }
                        }

                    }
                    view_reader.Read();
                }


            }
            catch (Exception ex)
            {
                // A parse failure is logged, and the caption found before the failure, or an empty
                // string, is returned.
                Logger4Net.WriteException(ex);
            }

            return result;
        }

        /// <summary>
        /// Builds the start of a column-selector reload fragment from the container IDs in
        /// ClientStateXML. The result has the form
        /// "&amp;Action=SelectColumnChoice&amp;ViewID=&lt;top&gt;~&lt;page&gt;~", which
        /// ExtractSelectors then extends with the report's cid and the view and column details.
        /// </summary>
        public string ExtractClientStateXMLColumnSelectorsurl()
        {
            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;

            string result = string.Empty;

            // As a side effect, ClientStateXML itself is replaced by its ReAlignxml form. The same
            // instance state is later sent by GetTempUrl and ReportClientXML.
            this.ClientStateXML = this.ReAlignxml(this.ClientStateXML);

            Logger4Net.Write(LogLevel.Debug, "Xml while extracting client state xml from column selector url: " + Environment.NewLine);
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(this.ClientStateXML));

            string topLevelcid = string.Empty;
            string pagetopLevelcid = string.Empty;

            try
            {
                using (System.Xml.XmlReader labelreader = System.Xml.XmlReader.Create(new System.IO.StringReader(this.ClientStateXML), settings))
                {
                    while (!labelreader.EOF)
                    {
                        labelreader.MoveToContent();
                        // Every sawst:container with attributes is checked. If several containers
                        // of the same type appear, the last cid read wins.
                        if (labelreader.NodeType == System.Xml.XmlNodeType.Element && labelreader.Name.Trim().ToLower() == "sawst:container" && labelreader.HasAttributes)
                        {
                            string xsi_type = Convert.ToString(labelreader.GetAttribute("xsi:type"));

                            // The xsi:type comparison is exact and case-sensitive, unlike the
                            // lowercase checks used for the catalog XML.
                            if (xsi_type == "sawst:topLevelStateContainer")
                            {
                                topLevelcid = Convert.ToString(labelreader.GetAttribute("cid"));
                            }
                            if (xsi_type == "sawst:page")
                            {
                                pagetopLevelcid = Convert.ToString(labelreader.GetAttribute("cid"));
                            }

                        }
                        labelreader.Read();
                    }

                }

                // result is assigned only after the scan finishes, so a parse failure returns an
                // empty string and the caller leaves the option without a URL.
                result = "&Action=SelectColumnChoice&ViewID=";
                if(string.IsNullOrEmpty(topLevelcid))
                {
                    // Without a top-level container, "o:go" is used in its place. For example, no
                    // top cid and page cid "p1" gives "ViewID=o:go~p1~".
                    result += "o:go~";
                }
                else
                {
                    result += topLevelcid + "~";
                }
                // The page part is optional. With top cid "t1" and no page container, the result
                // ends with "ViewID=t1~".
                if(!string.IsNullOrEmpty(pagetopLevelcid))
                {
                    result += pagetopLevelcid + "~";
                }
            }
            catch(Exception ex)
            {
                // The client state that failed to parse is written to the error log with the
                // exception to help diagnose it.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Recieved XML is :" + this.ClientStateXML);

            }

            return result;
        }
    }
}
