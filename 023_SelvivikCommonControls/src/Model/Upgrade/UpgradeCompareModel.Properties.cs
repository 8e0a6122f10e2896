/*
 * Keeps the state of an upgrade comparison between two BI connections, and fills in report prompt
 * parameters for the first of them. CreateParameterCollection asks the BI service of the first
 * connection for the report's prompts and deserializes the prompt XML. For a new model it then
 * appends a default entry to Parameters for each prompt not already named there.
 * ExtractRunSettings_XML and CreateRunSettings turn Run_Settings into DataTable XML and back,
 * using the same column names. The ConnectionOneModel and ConnectionTwoModel setters swap the
 * given model for the matching entry of a user collection loaded by mapping. The first one also
 * rebuilds FormatCollection from the current ModelType, so ModelType should be set before it.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Converter;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.Entities.RunStatus;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Serialization;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeCompareModel : SelvivikViewModelBase
    {
        #region methods

        /// <summary>
        /// Reads the report's prompts for the first connection's BI software and extends
        /// Parameters, which is a string of entries separated by "&amp;". The timeout is passed to
        /// every service call. Any exception is logged and swallowed, so callers cannot tell a
        /// failure from a report with no prompts. Parameters is assigned only at the end of each
        /// branch, so a failure midway leaves it unchanged.
        /// </summary>
        public void CreateParameterCollection(int timeout)
        {
            try
            {
                // Holds the prompt XML from the service; while it stays empty, no prompt is looked
                // at.
                string report_param = string.Empty;
                var delim = new string[] { "&" };
                var equalDelim = new string[] { "=" };
                // Collects the new entries, each one ending in "&", so they can be appended to
                // Parameters in one step.
                string param = string.Empty;
                if (ConnectionOneModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    // The existing entries, used only to tell which prompts are already present.
                    var arrActiveParams = Parameters.Split(delim, StringSplitOptions.RemoveEmptyEntries);
                    var reportId = SAPBOServiceContext.Instance.GetReportID(this.ConnectionOneModel, this.sap_Report_CUID);

                    // The report name is the part of ReportPath before the first "--":
                    // "Sales_2--x" gives "Sales_2". When ReportPath is empty or only dashes,
                    // indexing [0] throws, and the outer catch logs the exception.
                    var reportName = this.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    var underScoreReq = new string[] { "_" };
                    var reportNameSplit = reportName.Split(underScoreReq, StringSplitOptions.RemoveEmptyEntries);
                    // When the name has a second underscore-separated part, it is appended to the
                    // id: name "Sales_2" with id "123" gives "123_2". Only the second part is
                    // used, so "A_B_C" adds "_B".
                    if (reportNameSplit.Count() > 1)
                    {
                        reportId = reportId + "_" + reportNameSplit[1];
                    }
                    // WebI and DesignStudio share one prompt call. DesignStudio keeps the full id,
                    // while WebI uses only the part before the first underscore, which drops the
                    // suffix added above again ("123_2" becomes "123").
                    if (this.ModelType == BIModelType.WebI || this.ModelType == BIModelType.DesignStudio)
                    {
                        var webiReportId = reportId;

                        if (this.ModelType == BIModelType.DesignStudio)
                        {
                            webiReportId = reportId;
                        }
                        else
                        {
                            var splitReqs = new string[] { "_" };
                            var reportIdSplit = reportId.Split(splitReqs, StringSplitOptions.RemoveEmptyEntries);
                            // With RemoveEmptyEntries, zero parts come back only for an empty id
                            // or one made only of underscores; the id is then kept as it is.
                            if (reportIdSplit.Count() > 0)
                            {
                                webiReportId = reportIdSplit[0];
                            }
                        }
                        report_param = SAPBOServiceContext.Instance.GetReportPrompts(ConnectionOneModel, webiReportId, ModelType, timeout);
                    }
                    else if (this.ModelType == BIModelType.CrystalReport)
                    {
                        report_param = SAPBOServiceContext.Instance.GetCrystalReportPrompts(ConnectionOneModel, reportId, timeout);
                    }
                    // Model types other than WebI, DesignStudio and CrystalReport leave
                    // report_param empty. The join further down still runs, but it only strips the
                    // "&" it adds.
                    if (!string.IsNullOrEmpty(report_param))
                    {
                        var promptModelCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<SAPPromptModelCollection>(report_param);
                        foreach (var prompt in promptModelCollection)
                        {
                            var isActive = false;
                            // An existing entry counts as this prompt when its decoded,
                            // upper-cased, trimmed name contains the prompt label. Substring
                            // matches count, so a label "DATE" is treated as present when an entry
                            // is named "START DATE".
                            foreach (var activeParam in arrActiveParams)
                            {
                                var param_arr = activeParam.Split(equalDelim, StringSplitOptions.RemoveEmptyEntries);
                                // The check skips entries such as "=" that split into no parts at
                                // all.
                                if (param_arr.Length >= 1)
                                {
                                    if (HttpUtility.UrlDecode(param_arr[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(prompt.Prompt_Label_URL).ToUpper().Trim()))
                                    {
                                        isActive = true;
                                        break;
                                    }
                                }
                            }
                            // Defaults are added only for new models. For an existing model the
                            // prompts are still read, but param stays empty.
                            if ((isActive == false) && (this.Is_New == true))
                            {
                                if (this.ModelType == BIModelType.WebI || this.ModelType == BIModelType.DesignStudio)
                                {
                                    // The DOTNET SDK puts the prompt type in front of the URL
                                    // label and uses the URL default values. REST uses the bare
                                    // URL label with the REST default values. Any other SDK type
                                    // adds nothing.
                                    if (ConnectionOneModel.sap_bi_sdk_type.softwareType == SAPSdkType.DOTNET)
                                    {
                                        string default_value = prompt.Prompt_DefaultValues_URL;
                                        // Entry shape is "<type><label> = <default>&"; the spaces
                                        // around "=" are part of the entry.
                                        param = param + prompt.Prompt_Type + prompt.Prompt_Label_URL + " = " + default_value + "&";
                                    }
                                    else if (ConnectionOneModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
                                    {
                                        var default_value = prompt.Prompt_DefaultValues_REST;
                                        param = param + prompt.Prompt_Label_URL + " = " + default_value + "&";
                                    }
                                }
                                else if (this.ModelType == BIModelType.CrystalReport)
                                {
                                    // Crystal entries take the shape "<prompt type>#_#<label> =
                                    // <value type>#-#<current values>&" and use the plain label,
                                    // not its URL form.
                                    var default_value = prompt.CrystalPrompt_CurrentValues;
                                    default_value = prompt.CrystalPromptValue_Type + "#-#" + default_value;
                                    param = param + prompt.CrystalPrompt_Type + "#_#" + prompt.Prompt_Label + " = " + default_value + "&";
                                }
                            }
                        }
                    }
                    // Joins the old and new entries and then strips one trailing "&". With
                    // Parameters "a=1" and param "b = 2&", the result is "a=1&b = 2&" and then
                    // "a=1&b = 2". With Parameters empty, it becomes "&b = 2". The leading "&"
                    // stays, but later splits with RemoveEmptyEntries ignore it.
                    Parameters = Parameters + "&" + param;
                    if (Parameters.EndsWith("&"))
                    {
                        Parameters = Parameters.Substring(0, Parameters.Length - 1);
                    }
                }
                else if (ConnectionOneModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    var arrActiveParams = Parameters.Split(delim, StringSplitOptions.RemoveEmptyEntries);
                    var reportName = this.ReportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    // Cognos prompts are requested by report name, with "PDF" as the format and
                    // the report's CUID.
                    report_param = CognosServiceContext.Instance.GetReportPrompts(ConnectionOneModel, reportName, "PDF", this.sap_Report_CUID, timeout);
                    if (!string.IsNullOrEmpty(report_param))
                    {
                        var promptModelCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<CognosPromptModelCollection>(report_param);
                        foreach (var prompt in promptModelCollection)
                        {
                            var isActive = false;
                            foreach (var activeParam in arrActiveParams)
                            {
                                var param_arr = activeParam.Split(equalDelim, StringSplitOptions.RemoveEmptyEntries);
                                if (param_arr.Length >= 1)
                                {
                                    if (HttpUtility.UrlDecode(param_arr[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(prompt.Prompt_Label).ToUpper().Trim()))
                                    {
                                        isActive = true;
                                        break;
                                    }
                                }
                            }
                            if ((isActive == false) && (this.Is_New == true))
                            {
                                // The whole Cognos entry text comes from the prompt itself. Empty
                                // strings are skipped, so no bare "&" is added.
                                var reportTypepromptDisplayBox = prompt.GetPromptDisplayBoxString();
                                if (!string.IsNullOrEmpty(reportTypepromptDisplayBox))
                                {
                                    param = param + reportTypepromptDisplayBox + "&";
                                }
                            }
                        }
                    }
                    Parameters = Parameters + "&" + param;
                    if (Parameters.EndsWith("&"))
                    {
                        Parameters = Parameters.Substring(0, Parameters.Length - 1);
                    }
                }
                else if (ConnectionOneModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                    var arrActiveParams = Parameters.Split(delim, StringSplitOptions.RemoveEmptyEntries);
                    // BI Publisher is asked with the full ReportPath, not the name before "--".
                    report_param = BIPublisherServiceContext.Instance.GetReportPrompts(ConnectionOneModel, ReportPath, timeout);
                    if (!string.IsNullOrEmpty(report_param))
                    {
                        var promptModelCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<BIP_PromptModelCollection>(report_param);
                        foreach (var prompt in promptModelCollection)
                        {
                            var isActive = false;
                            foreach (var activeParam in arrActiveParams)
                            {
                                var param_arr = activeParam.Split(equalDelim, StringSplitOptions.RemoveEmptyEntries);
                                if (param_arr.Length >= 1)
                                {
                                    if (HttpUtility.UrlDecode(param_arr[0]).ToUpper().Trim().Contains(HttpUtility.UrlDecode(prompt.Prompt_Label).ToUpper().Trim()))
                                    {
                                        isActive = true;
                                        break;
                                    }
                                }
                            }
                            if ((isActive == false) && (this.Is_New == true))
                            {
                                // BI Publisher entries take the shape "<label> =
                                // <type>#_#<value>&". Where the value comes from depends on the
                                // prompt type.
                                var default_value = prompt.Prompt_DefaultValue;

                                if (prompt.Prompt_Type == BIP_UIType.DateTime)
                                {
                                    param = param + prompt.Prompt_Label + " = " + prompt.Prompt_Type + "#_#" + default_value + "&";
                                }
                                else if (prompt.Prompt_Type == BIP_UIType.List)
                                {
                                    // For List prompts all values are joined with commas, so
                                    // ["A","B"] gives "A,B", and the single default value is
                                    // ignored.
                                    default_value = string.Join(",", prompt.Prompt_Values);
                                    param = param + prompt.Prompt_Label + " = " + prompt.Prompt_Type + "#_#" + default_value + "&";
                                }
                                else if (prompt.Prompt_Type == BIP_UIType.DateRange)
                                {
                                    // For DateRange prompts the start and end dates are joined
                                    // with a comma.
                                    default_value = prompt.Prompt_StartDate + "," + prompt.Prompt_EndDate;
                                    param = param + prompt.Prompt_Label + " = " + prompt.Prompt_Type + "#_#" + default_value + "&";
                                }
                                else
                                {
                                    param = param + prompt.Prompt_Label + " = " + prompt.Prompt_Type + "#_#" + default_value + "&";
                                }
                            }
                        }
                    }
                    Parameters = Parameters + "&" + param;
                    if (Parameters.EndsWith("&"))
                    {
                        Parameters = Parameters.Substring(0, Parameters.Length - 1);
                    }
                }
                else if (ConnectionOneModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    // MicroStrategy fills Parameters only while it is blank, and then replaces it
                    // with XML from the service instead of appending. This branch does not check
                    // Is_New.
                    if (string.IsNullOrEmpty(this.Parameters.Trim()))
                    {
                        var error = string.Empty;
                        this.Parameters = MicroStrategyServiceContext.Instance.GetMicroStrategyParametersXML(ConnectionOneModel,
                            false,this.sap_Report_CUID, ref error);
                        // The error text is logged as a warning after every such call, even when
                        // it is empty.
                        Logger4Net.Write(LogLevel.Warn, error);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Writes Run_Settings as XML of a DataTable named "Run_Settings". CreateRunSettings reads
        /// that XML back by the same column names, so the two must change together. Any failure
        /// returns an empty string, including a null Run_Settings.
        /// </summary>
        public String ExtractRunSettings_XML()
        {
            string lRetVal;
            try
            {
                DataTable dtRunSettings = new DataTable("Run_Settings");
                // The columns are created without a type, so they are string columns. That is why
                // CreateRunSettings has to convert each value back.
                dtRunSettings.Columns.Add(new DataColumn("Id"));
                dtRunSettings.Columns.Add(new DataColumn("Is_Primary"));
                dtRunSettings.Columns.Add(new DataColumn("Is_Mapped"));
                dtRunSettings.Columns.Add(new DataColumn("Is_Integer"));
                dtRunSettings.Columns.Add(new DataColumn("Column_Name"));
                dtRunSettings.Columns.Add(new DataColumn("Var_Percentage"));
                dtRunSettings.Columns.Add(new DataColumn("SpecialisedColumnName"));

                DataRow row = null;
                foreach (var mtoInfo in Run_Settings)
                {
                    row = dtRunSettings.NewRow();
                    row["Id"] = mtoInfo.Id;
                    row["Is_Integer"] = mtoInfo.Is_Integer;
                    row["Column_Name"] = mtoInfo.Column_Name;
                    row["Var_Percentage"] = mtoInfo.Var_Percentage;
                    // These three columns are set in their own try blocks, so if one of them
                    // fails, its cell stays empty and the row is still added.
                    try { row["Is_Primary"] = mtoInfo.Is_Primary; } catch { }
                    try { row["Is_Mapped"] = mtoInfo.Is_Mapped; } catch { }
                    try { row["SpecialisedColumnName"] = mtoInfo.SpecialisedColumnName; } catch { }
                    dtRunSettings.Rows.Add(row);
                }

                MemoryStream stream = new MemoryStream();
                dtRunSettings.WriteXml(stream);
                // The stream has to be rewound after WriteXml; otherwise ReadToEnd starts at the
                // end and returns nothing.
                stream.Seek(0, SeekOrigin.Begin);
                StreamReader sr = new StreamReader(stream);
                lRetVal = sr.ReadToEnd().ToString();
            }
            catch
            {
                lRetVal = string.Empty;
            }
            return lRetVal;
        }

        /// <summary>
        /// Same serialization as the overload above, but for a collection passed in. The column set
        /// and order match that overload.
        /// </summary>
        public String ExtractRunSettings_XML(RunSettingsCollection collection)
        {
            string lRetVal;
            try
            {
                DataTable dtRunSettings = new DataTable("Run_Settings");
                dtRunSettings.Columns.Add(new DataColumn("Id"));
                dtRunSettings.Columns.Add(new DataColumn("Is_Primary"));
                dtRunSettings.Columns.Add(new DataColumn("Is_Mapped"));
                dtRunSettings.Columns.Add(new DataColumn("Is_Integer"));
                dtRunSettings.Columns.Add(new DataColumn("Column_Name"));
                dtRunSettings.Columns.Add(new DataColumn("Var_Percentage"));
                dtRunSettings.Columns.Add(new DataColumn("SpecialisedColumnName"));

                DataRow row = null;
                foreach (var mtoInfo in collection)
                {
                    row = dtRunSettings.NewRow();
                    row["Id"] = mtoInfo.Id;
                    row["Is_Integer"] = mtoInfo.Is_Integer;
                    row["Column_Name"] = mtoInfo.Column_Name;
                    row["Var_Percentage"] = mtoInfo.Var_Percentage;
                    try { row["Is_Primary"] = mtoInfo.Is_Primary; } catch { }
                    try { row["Is_Mapped"] = mtoInfo.Is_Mapped; } catch { }
                    try { row["SpecialisedColumnName"] = mtoInfo.SpecialisedColumnName; } catch { }
                    dtRunSettings.Rows.Add(row);
                }

                MemoryStream stream = new MemoryStream();
                dtRunSettings.WriteXml(stream);
                stream.Seek(0, SeekOrigin.Begin);
                StreamReader sr = new StreamReader(stream);
                lRetVal = sr.ReadToEnd().ToString();
            }
            catch
            {
                lRetVal = string.Empty;
            }
            return lRetVal;
        }

        /// <summary>
        /// Rebuilds Run_Settings from RunSettings_Xml in place, with Clear and Add, so views bound
        /// to the same collection see the change. The collection is cleared first, so blank XML
        /// leaves it empty. A failure on a row keeps the rows added before it, and the outer
        /// handler logs the exception.
        /// </summary>
        public void CreateRunSettings()
        {
            try
            {
                Run_Settings.Clear();
                if (!string.IsNullOrEmpty(RunSettings_Xml.Trim()))
                {
                    StringReader theReader = new StringReader(RunSettings_Xml);
                    DataSet theDataSet = new DataSet();
                    // ReadXml infers the schema, so the values arrive as text. Only the first
                    // table is read.
                    theDataSet.ReadXml(theReader);

                    if (theDataSet.Tables.Count > 0)
                    {
                        RunSettings runSetting;
                        foreach (DataRow row in theDataSet.Tables[0].Rows)
                        {
                            runSetting = new RunSettings();
                            // Id, Is_Integer and Var_Percentage are required. Text such as "5" or
                            // "True" converts, but an empty or missing cell throws and ends the
                            // whole loop.
                            runSetting.Id = Convert.ToInt32(row["Id"].ToString());
                            runSetting.Is_Integer = Convert.ToBoolean(row["Is_Integer"].ToString());
                            runSetting.Column_Name = row["Column_Name"].ToString();
                            runSetting.Var_Percentage = Convert.ToInt32(row["Var_Percentage"].ToString());
                            // When an optional column is missing or empty, the conversion throws
                            // and is ignored, and the field keeps its default value.
                            try { runSetting.Is_Primary = Convert.ToBoolean(row["Is_Primary"].ToString()); } catch { }
                            try { runSetting.Is_Mapped = Convert.ToBoolean(row["Is_Mapped"].ToString()); } catch { }
                            try { runSetting.SpecialisedColumnName = Convert.ToString(row["SpecialisedColumnName"].ToString()); } catch { }

                            Run_Settings.Add(runSetting);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Stores the bytes as given and raises no change notification.
        /// </summary>
        public byte[] MarksData
        {
            get { return _marksData; }
            set
            {
                _marksData = value;


            }
        }
        /// <summary>
        /// The getter creates an empty list when the field is null, so reads never return null,
        /// even after null was assigned.
        /// </summary>
        public List<TableauParameter> ParametersCollection
        {
            get
            {
                if (_parametersCollection == null)
                {
                    _parametersCollection = new List<TableauParameter>();
                }
                return _parametersCollection;
            }
            set
            {
                if (value != null)
                {
                    // The error flag counts only selected parameters with Error status. Two
                    // parameters of which only an unselected one has Error give false. Assigning
                    // null leaves the flag as it was.
                    var erroPara = value.Where(s => s.Status == RunStatus.Error && s.Selected == true).Count();
                    if (erroPara > 0)
                    {
                        HasParameterErrors = true;
                    }
                    else
                    {
                        HasParameterErrors = false;

                    }
                }
                _parametersCollection = value;

            }
        }
        /// <summary>
        /// The bytes are UTF-8 JSON for a list of TableauFilter and are deserialized here only to
        /// set HasFiltersErrors. Null or empty data leaves the flag as it was. The field is set
        /// before deserializing, so bad JSON throws out of the setter with the new bytes already
        /// stored.
        /// </summary>
        public byte[] FiltersData
        {
            get { return _filtersData; }
            set
            {
                _filtersData = value;


                if (value != null && value.Length > 0)
                {
                    var filterItems = JsonConvert.DeserializeObject<List<TableauFilter>>(Encoding.UTF8.GetString(value), new FilterValueConverter());
                    // Filters use the RunStatus of ArchitectedInterfaces, while parameters use the
                    // aliased Entities RunStatus; they are separate enums.
                    var errorFilters = filterItems.Where(s => s.Status == Selvivik.ArchitectedInterfaces.RunStatus.Error && s.Selected == true).Count();
                    if (errorFilters > 0)
                    {
                        HasFiltersErrors = true;
                    }
                    else
                    {
                        HasFiltersErrors = false;
                    }
                }
            }
        }

        /// <summary>
        /// Notifies on every assignment, even when the value is unchanged.
        /// </summary>
        public bool HasFiltersErrors
        {
            get { return this._hasFiltersErrors; }
            set
            {
                this._hasFiltersErrors = value;
                OnPropertyChanged(() => this.HasFiltersErrors);
            }
        }
        /// <summary>
        /// Notifies on every assignment, like HasFiltersErrors.
        /// </summary>
        public bool HasParameterErrors
        {
            get { return this._hasParameterErrors; }
            set
            {
                this._hasParameterErrors = value; OnPropertyChanged(() => this.HasParameterErrors);
            }
        }

        /// <summary>
        /// No lazy creation here: the value is null until it is assigned, and CreateRunSettings
        /// then fails at Clear and logs the exception.
        /// </summary>
        public RunSettingsCollection Run_Settings
        {
            get
            {
                return _Run_Settings;
            }
            set { _Run_Settings = value; OnPropertyChanged(() => this.Run_Settings); }
        }

        /// <summary>
        /// What the test case found on its object, such as its worksheets.
        /// </summary>
        public TestCaseProperties Properties
        {
            // Created on first read, so reads never return null.
            get
            {
                if (_properties == null)
                {
                    _properties = new TestCaseProperties();
                }
                return _properties;
            }
            set { _properties = value; OnPropertyChanged(() => this.Properties); }
        }

        /// <summary>
        /// Model Type (report/universe)
        /// </summary>
        public String Type
        {
            // Null or empty is stored as the empty string on read, so reads never return null even
            // after null is assigned. Error, Dashboard, Page and Parameters follow the same
            // pattern.
            get
            {
                if (string.IsNullOrEmpty(_type)) _type = string.Empty;
                return _type;
            }
            set { _type = value; OnPropertyChanged(() => Type); }
        }

        /// <summary>
        /// Effective Connection Status for Compare or Metadata read
        /// </summary>
        [JsonIgnore]
        public EStatus ConnectionOneStatus
        {
            get { return _connectionOneStatus; }
            set
            {
                _connectionOneStatus = value;
                OnPropertyChanged(() => ConnectionOneStatus);
            }
        }

        /// <summary>
        /// Null is ignored, with no change and no notification. The stored model is the matching
        /// entry of UserCollectionOne, matched on ActualUserName, UserName and Bi_namespace, not
        /// the instance passed in.
        /// </summary>
        public BIModel ConnectionOneModel
        {
            get { return _connectionOneModel; }
            set
            {
                if (value != null)
                {
                    // The field is set first so that, if the user collection has not been loaded
                    // yet, the UserCollectionOne getter loads it using the new value's mapping.
                    _connectionOneModel = value;
                    if (UserCollectionOne != null)
                    {
                        _connectionOneModel = UserCollectionOne.Where(u => u.ActualUserName == value.ActualUserName &&
                            u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                        // IsDirty is set whenever a collection exists, even when the match is the
                        // same model as before.
                        this.IsDirty = true;
                    }

                    // If no match is found, the collection is reloaded from the mapping and
                    // matched more loosely, first on actual user name with the user name as well
                    // and then on actual user name alone. The field can still end up null.
                    if (_connectionOneModel == null && value != null && value.Mapping != null)
                    {
                        // Replacing the collection raises its own change notification. Even after
                        // both looser matches, the field can end up null.
                        UserCollectionOne = TreeModelData.Instance.GetUserCollection(value.Mapping);
                        if (UserCollectionOne != null)
                        {
                            _connectionOneModel = UserCollectionOne.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName).FirstOrDefault();
                            if (_connectionOneModel == null)
                            {
                                _connectionOneModel = UserCollectionOne.Where(u => u.ActualUserName == value.ActualUserName).FirstOrDefault();
                            }
                            IsDirty = true;
                        }

                    }
                    if (_connectionOneModel != null)
                    {
                        // Lists the export formats for this software type and the current
                        // ModelType, leaving out HTML in any letter case, ordered by ID, without
                        // duplicates. When no model was matched, the old FormatCollection is kept,
                        // but a notification is still raised for it.
                        var formats = TreeModelData.Instance.Export_Format_collection;
                        FormatCollection = new ObservableCollection<string>(formats
                            .Where(r => r.Soft_type == _connectionOneModel.BI_Type.softwareType &&
                            r.Format.ToUpper() != "HTML" && r.Model_Type == ModelType)
                            .OrderBy(r => r.ID).Select(r => r.Format).Distinct().ToArray());
                    }
                    OnPropertyChanged(() => FormatCollection);
                    OnPropertyChanged(() => ConnectionOneModel);
                }
            }
        }

        /// <summary>
        /// Uses the same matching as ConnectionOneModel but builds no format list. Unlike
        /// ConnectionOneModel, it raises its notification even when the value is null.
        /// </summary>
        public BIModel ConnectionTwoModel
        {
            get { return _connectionTwoModel; }
            set
            {
                if (value != null)
                {
                    _connectionTwoModel = value;
                    if (UserCollectionTwo != null)
                    {
                        _connectionTwoModel = UserCollectionTwo.Where(u => u.ActualUserName == value.ActualUserName &&
                            u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();

                        this.IsDirty = true;
                    }

                    if (_connectionTwoModel == null && value != null && value.Mapping != null)
                    {
                        UserCollectionTwo = TreeModelData.Instance.GetUserCollection(value.Mapping);
                        if (UserCollectionTwo != null)
                        {
                            _connectionTwoModel = UserCollectionTwo.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName).FirstOrDefault();
                            if (_connectionTwoModel == null)
                            {
                                _connectionTwoModel = UserCollectionTwo.Where(u => u.ActualUserName == value.ActualUserName).FirstOrDefault();
                            }
                            this.IsDirty = true;
                        }
                    }
                }
                OnPropertyChanged(() => ConnectionTwoModel);
            }
        }



        /// <summary>
        /// Loaded from ConnectionOneModel's mapping on first read and left out of XML and JSON.
        /// While there is no model or mapping it stays null, and the load is tried again on later
        /// reads.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public BIModelCollection UserCollectionOne
        {
            get
            {
                if (_UserCollectionOne == null && ConnectionOneModel != null)
                {
                    if (ConnectionOneModel.Mapping != null)
                    {
                        _UserCollectionOne = TreeModelData.Instance.GetUserCollection(ConnectionOneModel.Mapping);
                    }
                }
                return _UserCollectionOne;
            }
            set { _UserCollectionOne = value; OnPropertyChanged(() => UserCollectionOne); }
        }

        /// <summary>
        /// Works like UserCollectionOne, but for the second connection.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public BIModelCollection UserCollectionTwo
        {
            get
            {
                if (_UserCollectionTwo == null && ConnectionTwoModel != null)
                {
                    if (ConnectionTwoModel.Mapping != null)
                    {
                        _UserCollectionTwo = TreeModelData.Instance.GetUserCollection(ConnectionTwoModel.Mapping);
                    }
                }
                return _UserCollectionTwo;
            }
            set { _UserCollectionTwo = value; OnPropertyChanged(() => UserCollectionTwo); }
        }

        /// <summary>
        /// Effective Connection Status for Compare or Metadata read
        /// </summary>
        [JsonIgnore]
        public EStatus ConnectionTwoStatus
        {
            get { return _connectionTwoStatus; }
            set
            {
                _connectionTwoStatus = value;
                OnPropertyChanged(() => ConnectionTwoStatus);
            }
        }

        /// <summary>
        /// Indiate compare status (completed/error)
        /// </summary>
        [JsonIgnore]
        public EStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }

        /// <summary>
        /// Error message if any.
        /// </summary>
        public String Error
        {
            // Normalized to the empty string on read, like Type.
            get
            {
                if (string.IsNullOrEmpty(_error)) _error = string.Empty;
                return _error;
            }
            set { _error = value; OnPropertyChanged(() => Error); }
        }

        /// <summary>
        /// Dashboard (name of the Report/universe)
        /// </summary>
        public string Dashboard
        {
            get
            {
                if (string.IsNullOrEmpty(_dashboard)) _dashboard = string.Empty;
                return _dashboard;
            }
            set { _dashboard = value; OnPropertyChanged(() => Dashboard); }
        }

        /// <summary>
        /// Page/universe (name of the Report Document)
        /// </summary>
        public string Page
        {
            get
            {
                if (string.IsNullOrEmpty(_page)) _page = string.Empty;
                return _page;
            }
            set { _page = value; OnPropertyChanged(() => Page); }
        }

        /// <summary>
        /// Paramters to compare..
        /// </summary>
        public string Parameters
        {
            // The setter marks the model dirty on every assignment. This includes the final
            // assignment in each CreateParameterCollection branch, even when no new entry was
            // added.
            get
            {
                if (String.IsNullOrEmpty(_parameters))
                    _parameters = string.Empty;

                return _parameters;
            }
            set
            {
                _parameters = value;
                OnPropertyChanged(() => Parameters);
                this.IsDirty = true;
            }
        }
        #endregion
    }
}
