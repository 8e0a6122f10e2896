/*
 * Builds the child compare models for a view's worksheets and rewrites a stored client-state XML
 * document to match the selections the user made. PopulateSheets first asks the service context
 * for the view's worksheets. If that throws, it runs a browser step script that returns JSON lists
 * and reads the worksheet names from those instead. Each name goes through CreateWorksheetObject
 * to get a worksheet BIModel, then through CreateUpgradeModel to get one or two
 * UpgradeCompareModel children, depending on Data_ResultSet. ProcessClientStateXML streams
 * ClientStateXML node by node through WriteShallowNode and injects selector markup into containers
 * whose itemName matches a SelectorModel_Collection entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using System.Xml;
using System.IO;
using System.Timers;
using System.Diagnostics;
using Newtonsoft.Json;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeCompareModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Fills Children from model's worksheets and does so only once; the ordering and count of
        /// the children depend on which retrieval path succeeds.
        /// </summary>
        public void PopulateSheets(BIModel model)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // A non-empty Children means the sheets were already populated, so returning here
            // keeps repeated calls from adding duplicates; this early return also skips the
            // duration log at the end.
            if (Children.Count > 0)
            {
                return;
            }

            List<BIModel> worksheets = new List<BIModel>();

            try
            {
                // The lookup uses a clone that carries this compare model's ModelType and Name,
                // while the caller's model is what later becomes each worksheet's parent in
                // CreateWorksheetObject.
                BIModel viewModel = (BIModel)model.Clone();
                viewModel.ModelType = this.ModelType;
                viewModel.Name = Name;

                List<BIModel> worksheetItems = TableauServiceContext.Instance.RetrieveWorkSheets(viewModel);
                // Sorting by name puts the children in alphabetical order on this path; the
                // fallback path keeps the order the browser result returns.
                worksheetItems = worksheetItems.OrderBy(r => r.Name).ToList();

                // Entries of any type other than WorkSheet are dropped here.
                foreach (BIModel worksheet in worksheetItems.Where(r => r.ModelType == Selvivik.Entities.BIModelType.WorkSheet))
                {
                    BIModel childModel = new BIModel();
                    childModel = CreateWorksheetObject(model, worksheet.Name);
                    worksheets.Add(childModel);
                }
            }
            catch (Exception)
            {

                // Any exception from the retrieval above lands here, and the worksheet names are
                // then gathered by driving a browser through template steps instead.
                TableauDataService dataService = new TableauDataService();

                // The row limit comes from Settings.CompareRowsCount; zero or a negative value
                // falls back to the MaxRowsCount config entry, and a value that cannot be parsed
                // leaves rowscount at 0 because TryParse writes 0 on failure.
                int rowscount = Settings.CompareRowsCount;
                if (rowscount <= 0)
                {
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rowscount);
                }
                // The text after "/sheets/" is isolated; for "Sales/sheets/Overview/Region/x" the
                // value is "Overview/Region/x", which splits into 3 parts, so the last segment is
                // cut off below.
                int index = model.tableau_content_url.IndexOf("/sheets/") + "/sheets/".Length;
                string value = model.tableau_content_url.Substring(index, model.tableau_content_url.Length - index);
                if (value.Split('/').Length == 3)
                {
                    // This changes the caller's model.tableau_content_url in place, so the shorter
                    // url is also the base that CreateWorksheetObject appends worksheet names to
                    // later in this path.
                    model.tableau_content_url = model.tableau_content_url.Substring(0, model.tableau_content_url.LastIndexOf('/'));
                }

                // With an empty Parameters, a url ending in "/Overview", 500 rows and
                // RefreshReportData true, param becomes
                // "&sheetName=Overview&maxrows=500&:refresh=yes"; the TrimStart below removes the
                // leading ampersands before the string is appended to the dashboard url.
                string param = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}", Parameters, model.tableau_content_url.Split('/').Last(), rowscount, RefreshReportData ? "yes" : "no");
                ApiParameters apiParams = dataService.GenerateApiParams(model, param);
                string url = dataService.ConstructDashboardUrl(model) + param.TrimStart('&');

                TableauJSApiManager manager = new TableauJSApiManager();
                List<DataRow> templateStepslist = TableauTemplateService.GetLaunch_StepsTemplate();
                manager.AddApiParameters(new ApiParameters(url, "", 1000), templateStepslist.ToArray(), true);

                // The launch steps are appended first and the worksheet-listing steps after them,
                // so the row order of stepsDataTable puts opening the view ahead of collecting its
                // sheets.
                DataTable stepsDataTable = dataService.SeleniumCommandsSchemaStructure;

                foreach (DataRow templateRow in manager.dataTable.Select())
                {
                    stepsDataTable.Rows.Add(templateRow.ItemArray);
                }

                // The custom-view flag selects which variant of the worksheet-listing step
                // template is loaded.
                bool custom_View = ModelType == Selvivik.Entities.BIModelType.CustomView ? true : false;
                List<DataRow> templateStepsitemslist = TableauTemplateService.GetViz_Worksheets_StepsTemplate(custom_View, 0);
                foreach (DataRow templateRow in templateStepsitemslist)
                {
                    stepsDataTable.Rows.Add(templateRow.ItemArray);
                }

                Dictionary<string, object> resultdict = new Dictionary<string, object>();
                object workspacesJSONString = null;
                // Only CefSharp runs through the headless-browser executor; every other browser
                // choice goes to ExecuteSeleniumSteps.
                if (model.SelectedBrowser == Selvivik.Common.Browser.CefSharp)
                {
                    var cksessionid = ConnectionOneModel.GetCookiesList();
                    string cookieValue = manager.dataTable.Rows[0][1].ToString();

                    string url_New = string.Empty;

                    url_New = ConnectionOneModel.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    if (!url_New.EndsWith("/"))
                    {
                        url_New = url_New + "/";
                    }
                    if (string.IsNullOrEmpty(ConnectionOneModel.Bi_namespace.Trim()))
                    {
                        url_New = url_New + "projects";
                    }
                    else
                    {
                        string Siteid = ConnectionOneModel.Bi_namespace_display;
                        if (Siteid.ToUpper().Trim() == "DEFAULT")
                            Siteid = string.Empty;

                        if (!string.IsNullOrEmpty(Siteid))
                        {
                            url_New = url_New + "site/" + ConnectionOneModel.Bi_namespace_display.Trim() + "/projects";
                        }
                        else
                        {
                            url_New = url_New + "projects";
                        }
                    }
                    // The Guid is joined to the format string before formatting, so for plan id 7,
                    // case id 3 and Name "Sales" the run name is "7_3_Sales" with the Guid text
                    // directly after it.
                    workspacesJSONString = dataService.ExecuteUsing_Cefsharp_HeadlessBrowser(model, stepsDataTable, string.Format("{0}_{1}_{2}" + Guid.NewGuid().ToString(), TestPlan.Id, TestCaseId, Name));

                }
                else
                {
                    workspacesJSONString = dataService.ExecuteSeleniumSteps(model, stepsDataTable, true);
                }
                List<VizObject> wsVizObjcts = new List<VizObject>();
                List<VizObject> cvVizObjcts = new List<VizObject>();
                if (workspacesJSONString != null)
                {
                    // The executor result is read as a dictionary whose "WorkSheetsList" and
                    // "CustomViewsList" entries hold JSON arrays of VizObject.
                    resultdict = workspacesJSONString as Dictionary<string, object>;

                    if (resultdict.ContainsKey("WorkSheetsList"))
                    {
                        // A list that fails to deserialize is skipped and leaves its collection
                        // empty, so a failure in one list does not stop the other from being read.
                        try
                        {
                            var wsObjects = JsonConvert.DeserializeObject<List<VizObject>>(resultdict["WorkSheetsList"].ToString());
                            if (wsObjects != null)
                            {
                                wsVizObjcts.AddRange(wsObjects);
                            }
                        }
                        catch
                        {

                        }
                    }
                    if (resultdict.ContainsKey("CustomViewsList"))
                    {
                        try
                        {
                            List<VizObject> cvObjects = JsonConvert.DeserializeObject<List<VizObject>>(resultdict["CustomViewsList"].ToString());
                            if (cvObjects != null)
                            {
                                cvVizObjcts.AddRange(cvObjects);
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                // Each worksheet entry becomes a child model in the order it was returned.
                foreach (VizObject wsVizObject in wsVizObjcts)
                {
                    BIModel sheetModel1 = new BIModel();
                    sheetModel1 = CreateWorksheetObject(model, wsVizObject.Name);
                    worksheets.Add(sheetModel1);
                }
            }

            // Each worksheet yields a DB_Table child, a Store_In_CSV child, or both when
            // Data_ResultSet is DB_Table_With_Web_Page; three worksheets under that last setting
            // give six children, and any other setting gives none.
            foreach (BIModel worksheet in worksheets)
            {
                if (Data_ResultSet == Selvivik.ArchitectedInterfaces.ResultDataType.DB_Table || Data_ResultSet == Selvivik.ArchitectedInterfaces.ResultDataType.DB_Table_With_Web_Page)
                {
                    UpgradeCompareModel model_1 = CreateUpgradeModel(worksheet);
                    // This replaces the per-user connection that CreateUpgradeModel picked with
                    // this model's own connection models.
                    model_1.ConnectionOneModel = this.ConnectionOneModel;
                    model_1.ConnectionTwoModel = this.ConnectionTwoModel;
                    // Parameters is cleared and the format is forced to "DATA", which overrides
                    // the default format CreateUpgradeModel may have selected.
                    model_1.Parameters = string.Empty;
                    model_1.Data_ResultSet = Selvivik.ArchitectedInterfaces.ResultDataType.DB_Table;
                    model_1.SelectedFormat = "DATA";
                    model_1.Settings = this.Settings;
                    Children.Add(model_1);
                }
                if (Data_ResultSet == Selvivik.ArchitectedInterfaces.ResultDataType.Store_In_CSV || Data_ResultSet == Selvivik.ArchitectedInterfaces.ResultDataType.DB_Table_With_Web_Page)
                {
                    UpgradeCompareModel model_1 = CreateUpgradeModel(worksheet);
                    model_1.Data_ResultSet = Selvivik.ArchitectedInterfaces.ResultDataType.Store_In_CSV;
                    model_1.ConnectionOneModel = this.ConnectionOneModel;
                    model_1.ConnectionTwoModel = this.ConnectionTwoModel;
                    model_1.Parameters = string.Empty;
                    model_1.SelectedFormat = "DATA";
                    model_1.Settings = this.Settings;
                    Children.Add(model_1);
                }

            }
            // The elapsed time covers both retrieval paths and the building of the children, and
            // it is logged in seconds at Debug level.
            sw.Stop();
            Logger4Net.Write(LogLevel.Debug, "Populate sheets Duration : " + sw.Elapsed.TotalSeconds);
            sw.Reset();

        }

        /// <summary>
        /// Copies plan, settings, identifiers and connection context from this compare model and
        /// from a worksheet BIModel into a new child; model.Parent must be set because its Paths
        /// and Name are read, and CreateWorksheetObject sets that parent.
        /// </summary>
        private UpgradeCompareModel CreateUpgradeModel(BIModel model)
        {
            UpgradeCompareModel model_1 = new UpgradeCompareModel
            {
                TestPlan = this.TestPlan,
                ReportPath = model.Paths,
                sap_Report_CUID = model.sap_item_CUID,
                ModelType = model.ModelType,
                Name = model.Name,
                Dashboard = model.Parent.Paths,
                Page = model.Parent.Name,
                Settings = this.Settings
            };
            if (ConnectionOneModel != null)
            {
                // The first child connection whose ActualUserName matches the worksheet's is
                // chosen; when none matches, the session copy below fails, the catch ignores it,
                // and the child's ConnectionOneModel stays null.
                model_1.ConnectionOneModel = ConnectionOneModel.Children.Where(c => c.ActualUserName == model.ActualUserName).FirstOrDefault();
                try
                {
                    model_1.ConnectionOneModel.SessionId = model.SessionId;
                    model_1.ConnectionOneModel.wSession = model.wSession;
                }
                catch (Exception)
                {
                }
            }
            // The second connection takes the first child of ConnectionTwoModel, and stays null
            // when there are no children.
            if (ConnectionTwoModel != null)
            {
                BIModel tableauModel = ConnectionTwoModel.Children.FirstOrDefault();
                if (tableauModel != null)
                {
                    model_1.ConnectionTwoModel = tableauModel;
                }
                else
                {
                    model_1.ConnectionTwoModel = ConnectionTwoModel.Children.FirstOrDefault();
                }
            }
            if (model_1.FormatCollection != null)
            {
                // SelectedFormat becomes Settings.DefaultFormat when FormatCollection contains it,
                // otherwise null.
                model_1.SelectedFormat = model_1.FormatCollection.Where(f => f.Equals(this.Settings.DefaultFormat)).FirstOrDefault();
            }
            // ReportPath starts as model.Paths and is replaced by the content url whenever one is
            // present.
            if (!String.IsNullOrEmpty(model.tableau_content_url))
            {
                model_1.ReportPath = model.tableau_content_url;
            }
            model_1.tableau_content_url = model.tableau_content_url;
            model_1.Workbook_id = model.Workbook_id;
            model_1.Project_Id = model.Project_Id;
            // View_id is taken from sap_item_CUID first and falls back to model.View_id below only
            // when that is null or empty.
            model_1.View_id = model.sap_item_CUID;
            model_1.Worksheet_Id = model.Worksheet_Id;
            model_1.SiteId = model.SiteId;
            model_1.Tab_User_id = model.Tab_UserId;
            if (model_1.ConnectionOneModel != null)
            {
                model_1.ConnectionOneModel.View_id = model.View_id;
            }
            if (string.IsNullOrEmpty(model_1.View_id))
            {
                model_1.View_id = model.View_id;
            }
            // For models built by CreateWorksheetObject, Tag is the string "worksheet", so
            // Dashboard ends up holding that string rather than Parent.Paths.
            if (model.Tag != null)
            {
                model_1.Dashboard = model.Tag.ToString();
            }
            return model_1;
        }


        /// <summary>
        /// Casts a node into its consituent transferrable pieces.
        /// </summary>
        /// <param name="reader">The <see cref="XmlReader"/> to read a node from.</param>
        /// <param name="writer">The <see cref="XmlWriter"/> to write to.</param>
        public void WriteShallowNode(XmlReader reader, XmlWriter writer)
        {
            // Only the current node is written and the reader is not advanced; callers must call
            // Read themselves and pass each following node in turn.
            try
            {
                // These checks are inside the try, so a null argument is logged by the catch below
                // and never reaches the caller as an exception.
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
                        writer.WriteAttributes(reader, true);
                        // An empty element is closed at once; a non-empty one stays open until its
                        // EndElement node arrives and WriteFullEndElement closes it.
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
                    case XmlNodeType.ProcessingInstruction:
                    // An XML declaration is written as a processing instruction named "xml" with
                    // its original attribute text as the value.
                    case XmlNodeType.XmlDeclaration:
                        writer.WriteProcessingInstruction(reader.Name, reader.Value);
                        break;
                    case XmlNodeType.DocumentType:
                        writer.WriteDocType(reader.Name, Convert.ToString(reader.GetAttribute("PUBLIC")), Convert.ToString(reader.GetAttribute("SYSTEM")), reader.Value);
                        break;
                    case XmlNodeType.Comment:
                        writer.WriteComment(reader.Value);
                        break;
                    case XmlNodeType.EndElement:
                        writer.WriteFullEndElement();
                        // Node types not listed here, such as None at end of input, produce no
                        // output.
                        break;
                }

            }
            catch (Exception ex)
            {

                Logger4Net.WriteException(ex);
            }
        }



        /// <summary>
        /// Builds a worksheet BIModel under model by appending name to both the url and the path:
        /// for a url "Sales/sheets/Overview" and name "Region" the result is
        /// "Sales/sheets/Overview/Region", the three-segment form that PopulateSheets trims back.
        /// </summary>
        public BIModel CreateWorksheetObject(BIModel model, string name)
        {
            BIModel sheetModel = new BIModel();

            try
            {
                // The inherited values are copied first so that the worksheet-specific assignments
                // after this line take precedence over them.
                sheetModel.Inherit(model);
                sheetModel.Name = name;
                sheetModel.DisplayName = name;
                sheetModel.Parent = model;
                sheetModel.Tag = "worksheet";
                sheetModel.tableau_content_url = model.tableau_content_url + "/" + name;
                sheetModel.Image = "/Selvivik.Controls;component/Resources/Icons/table.gif";
                sheetModel.Paths = model.Paths + "/" + name;
                sheetModel.ModelType = Selvivik.Entities.BIModelType.WorkSheet;
                // The context menus are built through ApplicationDispatcher, while the other
                // properties are set on the calling thread.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    sheetModel.ContextMenuCollection = model.GetMenuItems(sheetModel, false);
                    sheetModel.ContextMenuCollection_Group = model.GetMenuItemsGroup(sheetModel, false);
                });

            }
            catch (Exception ex)
            {

                // If any step throws, the partly filled sheetModel is still returned after the
                // error is logged.
                Logger4Net.WriteException(ex);
            }

            return sheetModel;
        }


        /// <summary>
        /// Rewrites ClientStateXML and returns the result; the realigned input is stored back into
        /// ClientStateXML first, and that realigned text is what the method returns if the rewrite
        /// fails.
        /// </summary>
        public string ProcessClientStateXML()
        {

            string result_data = string.Empty;
            ClientStateXML = ReAlignxml(ClientStateXML);
            result_data = ClientStateXML;
            Logger4Net.Write(LogLevel.Debug, @"Xml while processing client state xml: " + System.Environment.NewLine);
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(result_data));

            try
            {
                // The output is indented; the reader settings below allow a DTD to be parsed but
                // resolve nothing external and cap entity expansion.
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    Indent = true
                };

                XmlReaderSettings rdsettings = new XmlReaderSettings();
                rdsettings.XmlResolver = null; // disable external DTD and entity resolution
                rdsettings.ProhibitDtd = false;
                rdsettings.DtdProcessing = DtdProcessing.Parse;
                rdsettings.MaxCharactersFromEntities = 1024; // set limit when entity reference is used

                StringBuilder outputBuilder = new StringBuilder(@"");
                using (XmlReader reader = XmlReader.Create(new StringReader(ClientStateXML), rdsettings))
                {
                    using (XmlWriter writer = XmlWriter.Create(outputBuilder, settings))
                    {
                        // Read through the entire document
                        while (!reader.EOF)
                        {

                            // MoveToContent skips comments, processing instructions, whitespace
                            // and the doctype between content nodes, so those nodes are not copied
                            // to the output; at the end of input it lands on None, which
                            // WriteShallowNode ignores.
                            reader.MoveToContent();
                            // Only sawst:container elements that carry attributes get special
                            // handling, and the name is matched trimmed and case-insensitively;
                            // every other node is copied as it stands at the outer else.
                            if (reader.NodeType == XmlNodeType.Element && (reader.Name.Trim().ToLower() == "sawst:container") && reader.HasAttributes)
                            {
                                string report_name = Convert.ToString(reader.GetAttribute("itemName"));
                                string xsi_type = Convert.ToString(reader.GetAttribute("xsi:type"));
                                string cid = Convert.ToString(reader.GetAttribute("cid"));

                                bool write_node = true;
                                if (xsi_type == "sawst:view")
                                {
                                    // ReadOuterXml consumes this whole subtree and moves the main
                                    // reader past it. The copy is scanned, and the subtree is
                                    // written whole unless it holds a viewSelector container, in
                                    // which case it is left out.
                                    if (cid.ToLower().Contains("compoundview") || cid.ToLower().Contains("viewselector"))
                                    {
                                        string outer_xml = reader.ReadOuterXml();
                                        // The scan starts at the outer element itself, so a
                                        // container whose own cid contains "viewselector", such as
                                        // "v:viewSelector!1", is dropped, and so is a
                                        // "v:compoundView!1" container that has a viewSelector
                                        // container anywhere inside it.
                                        XmlReader schild_reader = XmlReader.Create(new StringReader(this.ReAlignxml(outer_xml)), rdsettings);
                                        while (!schild_reader.EOF)
                                        {
                                            schild_reader.MoveToContent();
                                            if (schild_reader.NodeType == XmlNodeType.Element && (schild_reader.Name.Trim().ToLower() == "sawst:container") && schild_reader.HasAttributes)
                                            {
                                                string s_cid = Convert.ToString(schild_reader.GetAttribute("cid"));
                                                if (s_cid.ToLower().Contains("viewselector"))
                                                {
                                                    write_node = false;
                                                }
                                            }
                                            schild_reader.Read();
                                        }
                                        if (write_node)
                                        {
                                            // The untouched outer_xml is written, not the
                                            // realigned copy that was scanned, and default
                                            // attributes are included.
                                            writer.WriteNode(XmlReader.Create(new StringReader(outer_xml), rdsettings), true);
                                        }
                                        // ReadOuterXml has already moved the reader past the
                                        // subtree, so the Read at the bottom of the loop must be
                                        // skipped.
                                        continue;
                                    }
                                }
                                if (!string.IsNullOrEmpty(report_name))
                                {
                                    // The first selector whose Report_Name equals itemName, after
                                    // trimming and ignoring case, supplies the state to inject.
                                    SelectorModel selectormodel = SelectorModel_Collection.Where(r => r.Report_Name.Trim().ToLower() == report_name.Trim().ToLower()).FirstOrDefault();
                                    if (selectormodel != null)
                                    {
                                        // A selector with any column or view selectors gets its
                                        // start tag and attributes rewritten, followed by injected
                                        // markup: column state only, view selection only, or both,
                                        // depending on what is selected; with nothing selected
                                        // only the start tag is written.
                                        if (selectormodel.ColumnViewSelector_Collection.Count > 0 || selectormodel.ViewSelector_Collection.Count > 0)
                                        {
                                            writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                                            writer.WriteAttributes(reader, true);

                                            if (selectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                            {
                                                if (selectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).Count() <= 0)
                                                {
                                                    // The label of the first selected column selector
                                                    // becomes the inner container cid, so a label
                                                    // "colSel!1" yields cid "v:colSel!1".
                                                    string viewselectorname = selectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().Label;

                                                    string sub_string = string.Empty;
                                                    ColumnViewSelector children = selectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();
                                                    ColumnViewSelectorCollection children_collection = new ColumnViewSelectorCollection();
                                                    if (children != null)
                                                    {
                                                        children_collection = new ColumnViewSelectorCollection(children.Child_Collection.Where(r => r.Is_Selected).AsEnumerable());
                                                    }
                                                    // Each selected child adds one choice element made
                                                    // from the Id and position of its first selected
                                                    // entry, so an entry with Id "c1" at position 2
                                                    // yields columnID="c1" choice="2".
                                                    foreach (ColumnViewSelector child in children_collection)
                                                    {
                                                        string columnIDValue = child.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().Id;
                                                        int Position = child.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().position;
                                                        string choiceValue = Position.ToString();
                                                        sub_string = sub_string + "<sawst:columnSelectorStateChoiceElement columnID=\"" + columnIDValue + "\" choice=\"" + choiceValue + "\"/>";
                                                    }
                                                    // With no selected children there is no choice text,
                                                    // and nothing is injected for the column-only case.
                                                    if (!string.IsNullOrEmpty(sub_string))
                                                    {
                                                        writer.WriteString("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:" + viewselectorname + "\" xsi:type=\"sawst:view\"> " + sub_string + " </sawst:container></sawst:container>");
                                                    }
                                                }
                                            }
                                            if (selectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                            {
                                                if (selectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count() <= 0)
                                                {
                                                    // The ViewName of the first selected view selector
                                                    // becomes the selectedView attribute of a
                                                    // viewSelector container nested in a compoundView
                                                    // container.
                                                    string dropdownlist = selectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName;
                                                    writer.WriteString("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:viewSelector!1\" xsi:type=\"sawst:view\" selectedView=\"" + dropdownlist + "\" /></sawst:container>");
                                                }
                                            }
                                            // When both kinds are selected, the column state and
                                            // the view selection go into one compoundView
                                            // container; if no column choices were built, only the
                                            // view selection is written.
                                            if (selectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                            {
                                                if (selectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                {
                                                    string viewselectorname = selectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().Label; ;
                                                    string sub_string = string.Empty;
                                                    ColumnViewSelector children = selectormodel.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();
                                                    ColumnViewSelectorCollection children_collection = new ColumnViewSelectorCollection();
                                                    if (children != null)
                                                    {
                                                        children_collection = new ColumnViewSelectorCollection(children.Child_Collection.Where(r => r.Is_Selected).AsEnumerable());
                                                    }
                                                    foreach (ColumnViewSelector child in children_collection)
                                                    {
                                                        string columnIDValue = child.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().Id;
                                                        int Position = child.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().position;
                                                        string choiceValue = Position.ToString();
                                                        sub_string = sub_string + "<sawst:columnSelectorStateChoiceElement columnID=\"" + columnIDValue + "\" choice=\"" + choiceValue + "\"/>";
                                                    }
                                                    if (!string.IsNullOrEmpty(sub_string))
                                                    {
                                                        string dropdownlist = selectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName;
                                                        writer.WriteString("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:" + viewselectorname + "\" xsi:type=\"sawst:view\">" + sub_string + "</sawst:container><sawst:container cid=\"v:viewSelector!1\" xsi:type=\"sawst:view\" selectedView=\"" + dropdownlist + "\" /></sawst:container>");
                                                    }
                                                    else
                                                    {
                                                        string dropdownlist = selectormodel.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName;
                                                        writer.WriteString("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:viewSelector!1\" xsi:type=\"sawst:view\" selectedView=\"" + dropdownlist + "\" /></sawst:container>");
                                                    }
                                                }
                                            }
                                            // An empty element is closed here; for a non-empty
                                            // one, the Read below moves into its original
                                            // children, which the loop copies after the injected
                                            // markup until its end tag closes it.
                                            if (reader.IsEmptyElement)
                                            {
                                                writer.WriteEndElement();
                                            }
                                        }
                                        else
                                        {
                                            if (write_node)
                                            {
                                                // A matched selector with no column or view
                                                // selectors leaves the container copied unchanged.
                                                this.WriteShallowNode(reader, writer);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (write_node)
                                        {
                                            this.WriteShallowNode(reader, writer);
                                        }
                                    }

                                }
                                else
                                {
                                    // A container without an itemName is copied without changes.
                                    this.WriteShallowNode(reader, writer);
                                }
                                reader.Read();
                            }
                            else
                            {
                                // Every node that is not a matching container is copied as is and
                                // the reader moves on by one node.
                                this.WriteShallowNode(reader, writer);
                                reader.Read();
                            }
                        }

                    }

                    // Turning &lt; and &gt; back into < and > makes the strings injected through
                    // WriteString into markup. This also unescapes any such text that was already
                    // in the document.
                    result_data = ReAlignxml(outputBuilder.ToString().Replace("&lt;", "<").Replace("&gt;", ">"));
                }

            }
            catch (Exception e)
            {
                // On failure, result_data still holds the realigned input from before the rewrite,
                // so the caller receives the original document.
                Logger4Net.WriteException(e);
            }

            // The result is logged before it is returned so that the input and output logs can be
            // compared.
            Logger4Net.Write(LogLevel.Debug, @"Xml after processing client state xml: " + System.Environment.NewLine);
            Logger4Net.Write(LogLevel.Debug, this.ReAlignxml(result_data));
            return result_data;
        }
    }
}
