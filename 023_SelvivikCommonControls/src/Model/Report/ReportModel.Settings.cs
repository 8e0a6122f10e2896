/*
 * Serializes a BI report model's run settings, fills in prompt defaults and rewrites its
 * client-state XML. Run settings are flattened into a DataTable and written out as XML text; any
 * failure gives an empty string. CreateParameterCollection reads ModelType, BIModel, ReportPath,
 * the report CUID, Settings.TimeOut and Is_New. It fetches the prompt list from the matching
 * platform service and appends defaults for unfilled prompts to the &-separated Parameters string,
 * so BIModel and ModelType must be set before it runs. ProcessClientStateXML streams client-state
 * XML node by node, dropping view-selector containers and injecting selections from
 * SelectorModel_Collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Entities.Interfaces;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportModel : SelvivikViewModelBase, ITableauEntity, IDisposable
    {
        /// <summary>
        /// Backing value that starts as true rather than the bool default of false.
        /// </summary>
        private bool _isSelected = true;
        /// <summary>
        /// A public field rather than a property, so assignments to it raise no change
        /// notification; it starts at zero length.
        /// </summary>
        public TimeSpan tableauDurationToExclude = new TimeSpan();
        /// <summary>
        /// Created with the model, so a new model never starts without a ReportSettings instance.
        /// </summary>
        private ReportSettings _settings = new ReportSettings();

        /// <summary>
        /// Starts empty; the constructor fills the offered report types through
        /// ReportTypeCollection.
        /// </summary>
        private ObservableCollection<BIModelType> _ReportTypeCollection = new ObservableCollection<BIModelType>();
        
        private string _RunSettings_Xml = string.Empty;
        /// <summary>
        /// Starts as an empty collection, so the parameterless ExtractRunSettings_XML yields a
        /// table with columns and no rows until the setter replaces it.
        /// </summary>
        private RunSettingsCollection _Run_Settings = new RunSettingsCollection();
        
        
        /// <summary>
        /// Serializes the model's own Run_Settings as one row per entry, with columns in the order
        /// added below; that order fixes the element order inside each row. Any failure, including
        /// a null Run_Settings reached by the foreach, returns an empty string instead of throwing.
        /// </summary>
        private string ExtractRunSettings_XML()
        {
            try
            {
                // The table name becomes the element name of each row in the written XML.
                DataTable dt_run_settings = new DataTable("Run_Settings");
                // The columns are added without a data type, so they hold strings and each
                // assigned value is stored in its text form.
                dt_run_settings.Columns.Add(new DataColumn("Id"));
                dt_run_settings.Columns.Add(new DataColumn("Is_Primary"));
                dt_run_settings.Columns.Add(new DataColumn("Is_Mapped"));
                dt_run_settings.Columns.Add(new DataColumn("Is_Integer"));
                dt_run_settings.Columns.Add(new DataColumn("Column_Name"));
                dt_run_settings.Columns.Add(new DataColumn("SpecialisedColumnName"));
                dt_run_settings.Columns.Add(new DataColumn("Var_Percentage"));

                DataRow dr = null;
                foreach (Entities.RunSettings obj in Run_Settings)
                {
                    dr = dt_run_settings.NewRow();
                    dr["Id"] = obj.Id;
                    dr["Is_Integer"] = obj.Is_Integer;
                    dr["Column_Name"] = obj.Column_Name;
                    dr["Var_Percentage"] = obj.Var_Percentage;
                    // These three members are set in their own try blocks, so a failure on one
                    // leaves only that column DBNull and the row is still added; DBNull columns
                    // are left out of that row's XML.
                    try { dr["Is_Primary"] = obj.Is_Primary; } catch { }
                    try { dr["Is_Mapped"] = obj.Is_Mapped; } catch { }
                    try { dr["SpecialisedColumnName"] = obj.SpecialisedColumnName; } catch { }
                    dt_run_settings.Rows.Add(dr);
                }

                // The table is written into memory and read back as text; without the Seek to the
                // start, the reader would begin at the end of the stream and return an empty
                // string.
                MemoryStream str = new MemoryStream();
                dt_run_settings.WriteXml(str);
                str.Seek(0, SeekOrigin.Begin);
                StreamReader sr = new StreamReader(str);
                string runSettingsXml = sr.ReadToEnd();

                return runSettingsXml;
            }
            catch
            {
                //No operation
            }
            // Reached only when a step above threw; callers get an empty string, not an exception.
            return string.Empty;
        }
        
        /// <summary>
        /// Same serialization as the parameterless overload, but for a caller-supplied collection
        /// and with Var_Percentage placed before SpecialisedColumnName, so the elements in each row
        /// come out in a different order. A null collection ends in the catch and returns an empty
        /// string.
        /// </summary>
        public string ExtractRunSettings_XML(RunSettingsCollection collection)
        {
            try
            {
                DataTable dt_run_settings = new DataTable("Run_Settings");
                dt_run_settings.Columns.Add(new DataColumn("Id"));
                dt_run_settings.Columns.Add(new DataColumn("Is_Primary"));
                dt_run_settings.Columns.Add(new DataColumn("Is_Mapped"));
                dt_run_settings.Columns.Add(new DataColumn("Is_Integer"));
                dt_run_settings.Columns.Add(new DataColumn("Column_Name"));
                dt_run_settings.Columns.Add(new DataColumn("Var_Percentage"));
                dt_run_settings.Columns.Add(new DataColumn("SpecialisedColumnName"));
           
                DataRow dr = null;
                foreach (Entities.RunSettings obj in collection)
                {
                    dr = dt_run_settings.NewRow();
                    dr["Id"] = obj.Id;
                    dr["Is_Integer"] = obj.Is_Integer;
                    dr["Column_Name"] = obj.Column_Name;
                    dr["Var_Percentage"] = obj.Var_Percentage;
                    // Kept in separate try blocks as in the other overload: a failing member
                    // leaves only its own column empty.
                    try { dr["Is_Primary"] = obj.Is_Primary; } catch { }
                    try { dr["Is_Mapped"] = obj.Is_Mapped; } catch { }
                    try { dr["SpecialisedColumnName"] = obj.SpecialisedColumnName; } catch { }

                    dt_run_settings.Rows.Add(dr);
                }

                MemoryStream str = new MemoryStream();
                // WriteXml with only a stream writes data without a schema, so reading this text
                // back needs the column layout defined again.
                dt_run_settings.WriteXml(str);
                str.Seek(0, SeekOrigin.Begin);
                StreamReader sr = new StreamReader(str);
                string runSettingsXml = sr.ReadToEnd();

                return runSettingsXml;
            }
            catch
            {
                //No operation
            }

            // An empty string signals that serialization failed.
            return string.Empty;
        }
        
        /// <summary>
        /// The setter stores the collection as given, null included, and raises change notification
        /// so bound views refresh.
        /// </summary>
        public RunSettingsCollection Run_Settings
        {
            get { return _Run_Settings; }
            set
            {
                _Run_Settings = value;
                OnPropertyChanged(() => Run_Settings);
            }
        }
        /// <summary>
        /// JSON and XML serializers skip this property, so the id is not carried through them; the
        /// getter supplies one lazily.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string UniqueId
        {
            get
            {
                // A null or empty id is replaced by a new GUID on first read and then kept, so
                // repeated reads return the same value; setting null or empty causes a new one on
                // the next read.
                if (string.IsNullOrEmpty(_uniqueId))
                {
                    _uniqueId = Guid.NewGuid().ToString();
                }

                return _uniqueId;
            }
            set { _uniqueId = value; }
        }

        #region Constructor

        /// <summary>
        /// Offers six report types and makes the first, SAP_Webi, the default ModelType, which
        /// CreateParameterCollection uses to choose the prompt lookup.
        /// </summary>
        public ReportModel()
        {
            // Cleared first so the list holds exactly these six types, in this order, whatever it
            // held before.
            ReportTypeCollection.Clear();
            ReportTypeCollection.Add(BIModelType.SAP_Webi);
            ReportTypeCollection.Add(BIModelType.SAP_Analysis);
            ReportTypeCollection.Add(BIModelType.SAP_Crystalreport);
            ReportTypeCollection.Add(BIModelType.SAP_Listofvalues);
            ReportTypeCollection.Add(BIModelType.Cognos_Report);
            ReportTypeCollection.Add(BIModelType.BIP);
            ModelType = ReportTypeCollection.FirstOrDefault();
            // The static event keeps a reference to this model for as long as the handler stays
            // subscribed.
            EventsHandler.OnSeleniumBrowserChanged += PowerBI_CtrlIdle;
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Adds default values for prompts the user has not filled to the &amp;-separated
        /// Parameters string, using the prompt list from the service for the model's BI platform.
        /// Only new reports (Is_New) get defaults, and existing parameters are never overwritten.
        /// For MicroStrategy, the whole string is replaced, and only when it is blank. Exceptions
        /// are logged and swallowed; because Parameters is assigned only at the end of each branch,
        /// a failure midway leaves it unchanged.
        /// </summary>
        public void CreateParameterCollection()
        {
            string promptTemplateXML = string.Empty;
            try
            {
                // This runs before the platform checks, so a null Parameters throws here and is
                // only logged. Empty pieces from doubled or trailing & are dropped.
                string[] paramArray = Parameters.Split(new[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                string[] paramValueArray = new string[] { "=" };

                string parameterStr = string.Empty;
                //In case of BO environment
                if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    // The service resolves the report ID from the model and the report CUID; a
                    // folder suffix may be added to it next.
                    var reportID = Selvivik.Data.SAPBOServiceContext.Instance.GetReportID(BIModel, sap_Report_CUID);
                    // Only the text before the first -- is used. Example: ReportPath
                    // "Sales_Q1--Copy" gives "Sales_Q1", which splits into Sales and Q1, so
                    // reportID gains "_Q1". An empty ReportPath leaves no entry to index, throws,
                    // and is only logged.
                    string reportFullPath = ReportPath.Split (new[] { "--" }, StringSplitOptions.RemoveEmptyEntries) [0];
                    var reportFolders = reportFullPath.Split(new[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    if (reportFolders.Count() > 1)
                        reportID = reportID + "_" + reportFolders[1];
                    if (ModelType == BIModelType.SAP_Webi || ModelType == BIModelType.SAP_Listofvalues)
                    {
                        var docId = reportID;
                        if (ModelType == BIModelType.SAP_Listofvalues)
                            docId = reportID;
                        else
                        {
                            // For Webi, the document id is the text before the first _, which
                            // drops the suffix added above; example: "4521_Q1" gives "4521". A
                            // list of values keeps the full reportID.
                            var documentIds = reportID.Split(new[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                            if (documentIds.Count() > 0)
                                docId = documentIds[0];
                        }

                        promptTemplateXML = Selvivik.Data.SAPBOServiceContext.Instance.GetReportPrompts(BIModel, docId, ModelType, Settings.TimeOut);
                    }
                    else if (ModelType == BIModelType.SAP_Crystalreport)
                    {
                        // Crystal reports are looked up with the full reportID, suffix included.
                        promptTemplateXML = Selvivik.Data.SAPBOServiceContext.Instance.GetCrystalReportPrompts (BIModel, reportID, Settings.TimeOut);
                    }
                
                    // Empty prompt XML skips all defaults; SAP_Analysis has no lookup here, so for
                    // it only the & merge below runs.
                    if (!string.IsNullOrEmpty (promptTemplateXML)) {
                        var sapPromptColl = XmlHelper.Deserialize<SAPPromptModelCollection> (promptTemplateXML);
                        foreach (var model in sapPromptColl) {
                            //Check if inside the parameter any value for parameter exist (User Specified Value)
                            var doesValueExist = false;
                            // A prompt counts as filled when any existing parameter name contains
                            // its label, both URL-decoded, upper-cased and trimmed. This is a
                            // substring test, so a name "REGION CODE" also fills a prompt labelled
                            // "REGION".
                            foreach (string paramval in paramArray) {
                                // With empty entries removed, arrayValues[0] is the text before
                                // the first =; a piece such as "=5" yields only "5", which is then
                                // compared as the name, and a bare = yields nothing and fails the
                                // length check.
                                var arrayValues = paramval.Split (paramValueArray,
                                    StringSplitOptions.RemoveEmptyEntries);
                                if (arrayValues.Length >= 1 &&
                                    HttpUtility.UrlDecode (arrayValues[0]).ToUpper ().Trim ().Contains (
                                        HttpUtility.UrlDecode (model.Prompt_Label_URL).ToUpper ().Trim ())) {
                                    doesValueExist = true;
                                    break;
                                }
                            }

                            //Parameter Value does not exist and the report is new
                            //Get the Prompt Default Value and assign it to the Parameter
                            if (!doesValueExist && Is_New) {
                                // SOAP connections get the prompt type put directly before the URL
                                // label, plus the URL-form default. Example: type T, label Region
                                // and default East add "TRegion = East&". The continue skips the
                                // remaining checks for this prompt.
                                if (ModelType == BIModelType.SAP_Webi || ModelType == BIModelType.SAP_Listofvalues) {
                                    if (BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.SOAP) {
                                        var defaultValue = model.Prompt_DefaultValues_URL;
                                        parameterStr = parameterStr + model.Prompt_Type +
                                                       model.Prompt_Label_URL + " = " + defaultValue +
                                                       "&";
                                        continue;
                                    }
                                }

                                if (ModelType == BIModelType.SAP_Webi || ModelType == BIModelType.SAP_Listofvalues) {
                                    // REST connections use the label without the type prefix and
                                    // the REST-form default. A Webi or list-of-values model with
                                    // any other SDK type gets no default.
                                    if (BIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST) {
                                        var defaultValue = model.Prompt_DefaultValues_REST;
                                        parameterStr = parameterStr + model.Prompt_Label_URL + " = " +
                                                       defaultValue + "&";
                                        continue;
                                    }
                                }

                                // Crystal defaults carry type markers around the label and the
                                // value. Example: prompt type P, label Year, value type V and
                                // current value 10 give "P#_#Year = V #-# 10&".
                                if (ModelType == BIModelType.SAP_Crystalreport) {
                                    var defaultValue = model.CrystalPrompt_CurrentValues;
                                    defaultValue = model.CrystalPromptValue_Type + " #-# " +
                                                   defaultValue;
                                    parameterStr = parameterStr + model.CrystalPrompt_Type + "#_#" +
                                                   model.Prompt_Label + " = " + defaultValue +
                                                   "&";
                                }
                            }
                        }
                    }

                    // This merge runs for BO even when nothing was added, and only one trailing &
                    // is removed. Example: "A=1" plus "B = 2&" gives "A=1&B = 2". An empty
                    // Parameters with defaults added keeps a leading &, which later splits drop as
                    // an empty entry.
                    Parameters = Parameters + "&" + parameterStr;
                    if (Parameters.EndsWith("&"))
                        Parameters = Parameters.Substring(0, Parameters.Length - 1);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    string[] paramArrayCognos = Parameters.Split(new[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                    // Cognos prompts are fetched with the ReportPath text before the first --,
                    // requesting PDF output and passing the report CUID.
                    var reportFolder = ReportPath.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    promptTemplateXML = CognosServiceContext.Instance.GetReportPrompts(BIModel, reportFolder, "PDF", sap_Report_CUID, Settings.TimeOut);

                    if (!string.IsNullOrEmpty (promptTemplateXML)) {
                        var cognosPromptColl = XmlHelper.Deserialize<CognosPromptModelCollection> (promptTemplateXML);
                        foreach (Data.CognosPromptModel cognosModel in cognosPromptColl) {
                            //Check if inside the parameter any value for parameter exist (User Specified Value)
                            var doesValueExist = false;
                            foreach (string paramval in paramArrayCognos) {
                                var arrayValues = paramval.Split (paramValueArray,
                                    StringSplitOptions.RemoveEmptyEntries);
                                // Same substring label test as the BO branch, against the Cognos
                                // prompt label.
                                if (arrayValues.Length >= 1 &&
                                    HttpUtility.UrlDecode (arrayValues[0]).ToUpper ().Trim ().Contains (
                                        HttpUtility.UrlDecode (cognosModel.Prompt_Label).ToUpper ().Trim ())) {
                                    doesValueExist = true;
                                    break;
                                }
                            }

                            //Parameter Value does not exist and the report is new
                            //Get the Prompt Default Value and assign it to the Parameter
                            if (!doesValueExist && Is_New) {
                                // The prompt builds its own name = value text; a prompt with no
                                // default text adds nothing.
                                string defaultPromptValue = cognosModel.GetPromptDisplayBoxString();

                                if (!string.IsNullOrEmpty(defaultPromptValue)) {
                                    parameterStr = parameterStr + defaultPromptValue + "&";
                                }
                            }
                        }
                    }

                    // Same merge and single trailing-& trim as the BO branch.
                    Parameters = Parameters + "&" + parameterStr;
                    if (Parameters.EndsWith("&"))
                        Parameters = Parameters.Substring(0, Parameters.Length - 1);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                    string[] paramArrayBIPublisher = Parameters.Split(new[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                    // BI Publisher looks up prompts by the whole ReportPath, not by the part
                    // before --.
                    promptTemplateXML = BIPublisherServiceContext.Instance.GetReportPrompts(BIModel, ReportPath, Settings.TimeOut);

                    if (!string.IsNullOrEmpty(promptTemplateXML))
                    {
                        var bipPromptColl = XmlHelper.Deserialize<BIP_PromptModelCollection>(promptTemplateXML);
                        foreach (BIP_PromptModel bipModel in bipPromptColl)
                        {
                            //Check if inside the parameter any value for parameter exist (User Specified Value)
                            var doesValueExist = false;
                            foreach (string paramval in paramArrayBIPublisher)
                            {
                                var arrayValues = paramval.Split(paramValueArray,
                                    StringSplitOptions.RemoveEmptyEntries);
                                if (arrayValues.Length >= 1 &&
                                    HttpUtility.UrlDecode(arrayValues[0]).ToUpper().Trim().Contains(
                                        HttpUtility.UrlDecode(bipModel.Prompt_Label).ToUpper().Trim()))
                                {
                                    doesValueExist = true;
                                    break;
                                }
                            }

                            //Parameter Value does not exist and the report is new
                            //Get the Prompt Default Value and assign it to the Parameter
                            if (!doesValueExist && Is_New)
                            {
                                // Each default becomes label = type#_#value. Example: label
                                // Region, type TYPE and select-many values East and West give
                                // "Region = TYPE#_#East,West&".
                                string defaultPromptValue = bipModel.Prompt_DefaultValue;

                                //Data type is string
                                if (bipModel.Prompt_Type == BIP_UIType.string_String)
                                {
                                    parameterStr = parameterStr + bipModel.Prompt_Label + " = " + bipModel.Prompt_Type + "#_#" + defaultPromptValue + "&";
                                }
                                //Data type is Select-Many
                                else if (bipModel.Prompt_Type == BIP_UIType.selectmany_SelectMany)
                                {
                                    defaultPromptValue = string.Join(",", bipModel.Prompt_Values);
                                    parameterStr = parameterStr + bipModel.Prompt_Label + " = " + bipModel.Prompt_Type + "#_#" + defaultPromptValue + "&";
                                }
                                //Data is Date Range
                                else if (bipModel.Prompt_Type == BIP_UIType.dateRange_DateRange)
                                {
                                    // A date range is stored as start and end joined by a comma.
                                    defaultPromptValue = bipModel.Prompt_StartDate + "," + bipModel.Prompt_EndDate;
                                    parameterStr = parameterStr + bipModel.Prompt_Label + " = " + bipModel.Prompt_Type + "#_#" + defaultPromptValue + "&";
                                }
                                //Other types
                                else
                                    parameterStr = parameterStr + bipModel.Prompt_Label + " = " + bipModel.Prompt_Type + "#_#" + defaultPromptValue + "&";
                            }
                        }
                    }

                    // Same merge and trim as the other branches.
                    Parameters = Parameters + "&" + parameterStr;
                    if (Parameters.EndsWith("&"))
                        Parameters = Parameters.Substring(0, Parameters.Length - 1);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    // MicroStrategy fills Parameters only when it is blank or whitespace; the
                    // fetched parameter XML replaces it wholesale, and nothing is merged into an
                    // existing string.
                    if (string.IsNullOrEmpty(Parameters.Trim()))
                    {
                        string errorMessage = string.Empty;
                        Parameters = MicroStrategyServiceContext.Instance.GetMicroStrategyParametersXML(BIModel, false, sap_Report_CUID, ref errorMessage);

                        // The error text from the call is logged at Debug whether or not it is
                        // empty, and Parameters keeps whatever the call returned.
                        Logger4Net.Write(LogLevel.Debug, errorMessage);
                    }
                } 
            }
            catch (Exception ex)
            {
                // Failures, including a null BIModel or a service error, are logged here and not
                // rethrown, so callers cannot tell a failed lookup from a report with no prompts.
                Logger4Net.WriteException(ex);
            }
        }
        
        #endregion

        #region Process XML

        /// <summary>
        /// Rewrites client-state XML for the report. View containers that hold a view selector are
        /// removed. Containers whose itemName matches an entry in SelectorModel_Collection get the
        /// selected column and view choices injected as new first children. Other nodes go through
        /// WriteShallowNode. The input is realigned first; if it is blank, or any step throws, the
        /// realigned input is returned, so a failure never yields partial output.
        /// </summary>
        public string ProcessClientStateXML(string newxml)
        {
            string ClientState = string.Empty;
            newxml = ReAlignxml(newxml);
            ClientState = newxml;
            Logger4Net.Write(LogLevel.Debug, "Xml while processing client state xml: " + Environment.NewLine);
            // The logged text is realigned a second time; the working value is realigned only
            // once.
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(ClientState));
            if (string.IsNullOrEmpty(newxml.Trim()))
                return ClientState;
         
            try
            {
                // The output is indented here and realigned again once the writer is done.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                // DTDs are parsed, no external resource is resolved because the XmlResolver is
                // null, and entity expansion is capped at 1024 characters; input beyond that cap
                // throws and takes the fallback path.
                var o_settings = new XmlReaderSettings
                {
                    XmlResolver = null,
                    ProhibitDtd = false,
                    DtdProcessing = DtdProcessing.Parse,
                    MaxCharactersFromEntities = 1024,
                };
                var sb = new StringBuilder();
                // The writer fills sb only; the result is taken from sb after the writer's using
                // block has flushed and closed it.
                using (XmlReader r1 = XmlReader.Create(new StringReader(newxml), o_settings))
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
                    {
                        // Each pass copies or rewrites the current node and then calls Read,
                        // except in the two branches that have already moved the reader and use
                        // continue.
                        while (!r1.EOF)
                        {
                            // Skips whitespace, comments and processing instructions so that the
                            // checks below see the next content node.
                            r1.MoveToContent();
                            // The qualified name is compared lower-cased, so the prefix must read
                            // sawst in any case; a container under another prefix is copied like
                            // any other node.
                            if (r1.NodeType == XmlNodeType.Element && r1.Name.Trim().ToLower() == "sawst:container")
                            {
                                if (r1.HasAttributes)
                                {
                                    // A missing attribute comes back null. itemName is tested with
                                    // IsNullOrEmpty below, but a sawst:view container without cid
                                    // throws at the lower-casing, which sends the method to its
                                    // fallback.
                                    string report_name = Convert.ToString(r1.GetAttribute("itemName"));
                                    var clientStateType = Convert.ToString(r1.GetAttribute("xsi:type"));
                                    var clientSateCid =  Convert.ToString(r1.GetAttribute("cid"));
                                    // Stays true unless the view-container scan below finds a view
                                    // selector.
                                    var isPreview = true;
                                    //Check for viewselector read child xml 
                                    if (clientStateType == "sawst:view")
                                    {
                                        // Containers whose cid mentions compoundview or
                                        // viewselector are handled here as a whole subtree. One
                                        // whose own cid contains viewselector is always dropped,
                                        // because the scan starts at the container itself.
                                        if (clientSateCid.ToLower().Contains("compoundview") ||
                                            clientSateCid.ToLower().Contains("viewselector"))
                                        {

                                            // ReadOuterXml consumes the whole subtree and leaves
                                            // the outer reader on the node after it. The container
                                            // is therefore written here from its own copy, and the
                                            // loop goes on with that following node.
                                            var containerXml = r1.ReadOuterXml();
                                            // The copy is scanned with a separate reader so the
                                            // outer reader's position stays put; the scan visits
                                            // every node in the subtree.
                                            var childReader = XmlReader.Create(new StringReader(ReAlignxml(containerXml)), o_settings);
                                            while (!childReader.EOF)
                                            {
                                                childReader.MoveToContent();
                                                // Any container in the subtree, the outer one
                                                // included, whose cid contains viewselector marks
                                                // the subtree to be dropped.
                                                if (childReader.NodeType == XmlNodeType.Element && childReader.Name.Trim().ToLower() == "sawst:container" && childReader.HasAttributes)
                                                {
                                                    var cid = Convert.ToString(childReader.GetAttribute("cid"));
                                                    if (cid.ToLower().Contains("viewselector"))
                                                    {
                                                        isPreview = false;
                                                    }
                                                }
                                                childReader.Read();
                                            }
                                            // A kept subtree is written whole from the saved text
                                            // as it was read, not realigned; a dropped one leaves
                                            // nothing in the output.
                                            if (isPreview)
                                                xmlWriter.WriteNode(XmlReader.Create(new StringReader(containerXml), o_settings), true);
                                            continue;
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(report_name))
                                    {
                                        // Report_Name and itemName are matched trimmed and
                                        // lower-cased; the first match wins.
                                        var item = SelectorModel_Collection.Where(r => r.Report_Name.Trim().ToLower() == report_name.Trim().ToLower()).FirstOrDefault();
                                        if (item != null)
                                        {
                                            // A model without any column or view selectors falls
                                            // through, and the container is copied like any other
                                            // node.
                                            if (item.ColumnViewSelector_Collection.Count > 0 || item.ViewSelector_Collection.Count > 0)
                                            {
                                                // The start tag and its attributes are written anew
                                                // so the injected containers become its first
                                                // children.
                                                xmlWriter.WriteStartElement(r1.Prefix, r1.LocalName, r1.NamespaceURI);
                                                xmlWriter.WriteAttributes(r1, true);

                                                // Three exclusive cases follow: only a column
                                                // selection, only a view selection, or both. With
                                                // neither selected, only the start tag is written.
                                                if (item.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                {
                                                    if (item.ViewSelector_Collection.Where(r => r.Is_Selected).Count() <= 0)
                                                    {
                                                        // The first selected column selector's label
                                                        // supplies the cid of the inner container.
                                                        var viewName = System.Security.SecurityElement.Escape(item.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().Label);

                                                        var childConditionValueData = string.Empty;
                                                        var col = item.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();
                                                        var childCol = new ColumnViewSelectorCollection();
                                                        if (col != null)
                                                        {
                                                            // Only the selected children of that column are
                                                            // visited.
                                                            childCol = new ColumnViewSelectorCollection(col.Child_Collection.Where(r => r.Is_Selected).AsEnumerable());
                                                        }
                                                        
                                                        foreach (ColumnViewSelector childCol1 in childCol)
                                                        {
                                                            
                                                            // Each selected child must itself have a selected
                                                            // entry; otherwise FirstOrDefault returns null, the
                                                            // property access throws, and the method returns its
                                                            // realigned input.
                                                            var id = System.Security.SecurityElement.Escape(childCol1.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().Id);
                                                            var position = childCol1.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().position;
                                                            var choice = position.ToString();
                                                            // Example: a selected entry with Id c1 at position 2
                                                            // adds a choice element with columnID c1 and choice
                                                            // 2.
                                                            childConditionValueData = childConditionValueData + "<sawst:columnSelectorStateChoiceElement columnID=\"" + id + "\" choice=\"" + choice + "\"/>";
                                                        }

                                                        // With no selected children, nothing is injected for
                                                        // a column-only selection.
                                                        if (!string.IsNullOrEmpty(childConditionValueData))
                                                        {
                                                            // WriteRaw writes this markup as elements, so the
                                                            // ids and labels in it are escaped first.
                                                            xmlWriter.WriteRaw("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:" + viewName + "\" xsi:type=\"sawst:view\"> " + childConditionValueData + " </sawst:container></sawst:container>");
                                                        }
                                                    }
                                                }

                                                if (item.ViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                {
                                                    if (item.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count() <= 0)
                                                    {
                                                        var viewName = System.Security.SecurityElement.Escape(item.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName);
                                                        // View-only selection: the selected view's name goes
                                                        // into a viewSelector!1 container inside
                                                        // compoundView!1.
                                                        xmlWriter.WriteRaw("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:viewSelector!1\" xsi:type=\"sawst:view\" selectedView=\"" + viewName + "\" /></sawst:container>");
                                                    }
                                                }

                                                // When both are selected, the column choices and the
                                                // view selector share one compoundView!1 wrapper,
                                                // with the column container first.
                                                if (item.ColumnViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                {
                                                    if (item.ViewSelector_Collection.Where(r => r.Is_Selected).Count() > 0)
                                                    {
                                                        var viewName = System.Security.SecurityElement.Escape(item.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().Label);

                                                        var childConditionValueData = string.Empty;
                                                        var col = item.ColumnViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();
                                                        var childCol = new ColumnViewSelectorCollection();
                                                        if (col != null)
                                                        {
                                                            childCol = new ColumnViewSelectorCollection(col.Child_Collection.Where(r => r.Is_Selected).AsEnumerable());
                                                        }
                                                        foreach (ColumnViewSelector childCol1 in childCol)
                                                        {
                                                            var id = System.Security.SecurityElement.Escape(childCol1.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().Id);
                                                            var position = childCol1.Child_Collection.Where(r => r.Is_Selected).FirstOrDefault().position;
                                                            var choice = position.ToString();
                                                            childConditionValueData = childConditionValueData + "<sawst:columnSelectorStateChoiceElement columnID=\"" + id + "\" choice=\"" + choice + "\"/>";
                                                        }

                                                        if (!string.IsNullOrEmpty(childConditionValueData))
                                                        {
                                                            var findBackViewName = System.Security.SecurityElement.Escape(item.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName);
                                                            xmlWriter.WriteRaw("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:" + viewName + "\" xsi:type=\"sawst:view\">" + childConditionValueData + "</sawst:container><sawst:container cid=\"v:viewSelector!1\" xsi:type=\"sawst:view\" selectedView=\"" + findBackViewName + "\" /></sawst:container>");
                                                        }
                                                        else
                                                        {
                                                            // With no column choices, only the view selector is
                                                            // written, as in the view-only case.
                                                            var selectedViewName = System.Security.SecurityElement.Escape(item.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault().ViewName);
                                                            xmlWriter.WriteRaw("<sawst:container cid=\"v:compoundView!1\" xsi:type=\"sawst:view\"><sawst:container cid=\"v:viewSelector!1\" xsi:type=\"sawst:view\" selectedView=\"" + selectedViewName + "\" /></sawst:container>");
                                                        }
                                                    }
                                                }

                                                // An empty source element has no end tag for the
                                                // loop to meet later, so it is closed here;
                                                // otherwise it stays open for the original children
                                                // that the loop visits next.
                                                if (r1.IsEmptyElement)
                                                    xmlWriter.WriteEndElement();

                                                // Moves onto the first child, or past an empty
                                                // element, and continue skips the shared Read below
                                                // so that no node is skipped.
                                                r1.Read();
                                                continue;
                                            }
                                        }

                                        if (isPreview)
                                            WriteShallowNode(r1, xmlWriter);
                                    }
                                    else
                                        WriteShallowNode(r1, xmlWriter);
                                }
                                else
                                    WriteShallowNode(r1, xmlWriter);
                            }
                            else
                                WriteShallowNode(r1, xmlWriter);
                            // Advances one node; for a non-empty element this enters its children,
                            // which the loop then handles one by one.
                            r1.Read();
                        }
                    }

                   // The selector markup was written with WriteRaw, so it is already real markup;
                   // escapes in text or attribute values of the source XML are kept as they are.
                   ClientState = ReAlignxml(sb.ToString());
                }
            }
            catch (Exception ex)
            {
                // An error leaves ClientState as the realigned input, so the caller gets the
                // original state back.
                Logger4Net.WriteException(ex);
            }

            // Logs the state that will be returned, whether or not it was rewritten.
            Logger4Net.Write(LogLevel.Debug, "Xml after processing client state xml: " + Environment.NewLine);
            Logger4Net.Write(LogLevel.Debug, ReAlignxml(ClientState));
            return ClientState;
        }

        #endregion
    }
}
