using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// A node of a Power BI test case tree (workspace, report, page, visual): what it is, where it
    /// sits, its saved benchmark and run data, and the status of its last benchmark or run.
    /// Each kind of node does its own benchmark and filter reading.
    /// </summary>
    public abstract partial class PBITestCaseBase : ViewModelBase
    {
        private string _name;
        private bool _isSelected;
        private bool _isExpanded;
        private RunStatus _final_status;
        private RunStatus _run_status;
        private RunStatus _access;
        private string _message;
        private string _run_Message;
        private PBITestCaseBaseCollection _children;
        private IsBusyModel _busyModel;
        private EdgeBrowserControl _browserControl;
        private string _uniqueId;

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(() => Name); }
        }
        public string Description { get; set; }
        public BIModelType ModelType { get; set; }

        /// <summary>The repository id of the saved test case; 0 until saved.</summary>
        public int TestCaseId { get; set; }
        /// <summary>The node's own key, a GUID given when the node is made.</summary>
        public string Test_CaseId { get; set; }
        public int Parent_Id { get; set; }
        /// <summary>The key of the parent node, saved with the node so the tree can be rebuilt.</summary>
        [JsonIgnore]
        public string Parent_Testcase_Id { get { return Parent != null ? Parent.Test_CaseId : null; } }

        [JsonIgnore]
        public PBITestCaseBase Parent { get; set; }
        public PBITestCaseBaseCollection Children
        {
            get { return _children ?? (_children = new PBITestCaseBaseCollection()); }
            set { _children = value; OnPropertyChanged(() => Children); }
        }

        [JsonIgnore]
        public BIModel BIModel { get; set; }
        [JsonIgnore]
        public TestPlan TestPlan { get; set; }
        public PBISettings Settings { get; set; }
        public string RunSettings_Xml { get; set; }
        public RunSettingsCollection Run_Settings { get; set; }
        public PBIResultDataType Data_ResultSet { get; set; }

        public string GroupId { get; set; }
        public string ReportId { get; set; }
        public string PageId { get; set; }
        public string EmbedUrl { get; set; }
        public string Image { get; set; }
        public string BookmarkData { get; set; }

        public byte[] BenchmarkData { get; set; }
        public byte[] RunData { get; set; }
        /// <summary>What the last load of the node returned: its snapshot, its data, or the load message.</summary>
        public byte[] Data { get; set; }
        public byte[] FiltersData { get; set; }
        /// <summary>The users and roles the report is run as, saved as JSON of UsersRoleList.</summary>
        public byte[] UsersList { get; set; }
        public UserandRoles UsersRoleList { get; set; }

        public bool IsSaved { get; set; }
        /// <summary>Set when the test case's last run did not pass.</summary>
        public bool IsRunFail { get; set; }
        public bool IsMissing { get; set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged(() => IsSelected); }
        }
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; OnPropertyChanged(() => IsExpanded); }
        }

        /// <summary>Outcome of the last benchmark or run of this node.</summary>
        public RunStatus final_status
        {
            get { return _final_status; }
            set { _final_status = value; OnPropertyChanged(() => final_status); }
        }
        public RunStatus Run_status
        {
            get { return _run_status; }
            set { _run_status = value; OnPropertyChanged(() => Run_status); }
        }
        /// <summary>Whether the node could be reached with the connection's rights.</summary>
        public RunStatus Access
        {
            get { return _access; }
            set { _access = value; OnPropertyChanged(() => Access); }
        }
        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged(() => Message); }
        }
        public string Run_Message
        {
            get { return _run_Message; }
            set { _run_Message = value; OnPropertyChanged(() => Run_Message); }
        }
        public string BenchmarkResult { get; set; }
        public string BenchmarkUpdate { get; set; }
        public string FiltererrorMessage { get; set; }
        public bool HasFiltersErrors { get; set; }

        public DateTime? BenchmarkStartTime { get; set; }
        public DateTime? BenchmarkEndTime { get; set; }
        public DateTime RunStartTime { get; set; }
        public DateTime RunEndTime { get; set; }
        public double LoadTime { get; set; }
        public double RunLoadTime { get; set; }
        /// <summary>Seconds of a load that are not the report's own (login, waits), left out of the load times.</summary>
        public double IgnoreTime { get; set; }

        /// <summary>The plan's group id and the node's ids, the key a node is matched by when a plan is loaded.</summary>
        public string IdName { get; set; }
        public int Id { get; set; }
        public string Test_VersionId { get; set; }
        public string Test_Cycle { get; set; }
        public string VisualId { get; set; }
        public string VisualType { get; set; }
        /// <summary>The kind of node a filter or load is for (e.g. "PageLevelFilter"), as the scripts name it.</summary>
        public string Type { get; set; }
        public string DatasetId { get; set; }
        public string WebUrl { get; set; }
        public string Mapping_Page_Name { get; set; }
        public string SelectedFormat { get; set; }
        public int NoOfUsers { get; set; }
        public BIModelCollection UserCollection { get; set; }
        public ObservableCollection<DataSetTables> FilterTableList { get; set; }
        public PBIEStatus DataLoadStatus { get; set; }
        public double BenchmarkRunDuration { get; set; }

        public byte[] Page_List_Json { get; set; }
        public byte[] Visual_List_Json { get; set; }
        public byte[] Run_Page_List_Json { get; set; }
        public byte[] Run_Visual_List_Json { get; set; }
        public byte[] RunFiltersData { get; set; }
        public byte[] SlicersData { get; set; }

        public bool IsNew { get; set; }
        public bool Is_New { get; set; }
        public bool Is_Settings_Changed { get; set; }
        public bool Is_Search_Benchmark { get; set; }
        public bool IsEnabled { get; set; }
        public Visibility Visible { get; set; }
        public bool ExportUsingAPI { get; set; }
        public bool ApplyBookmark { get; set; }
        public bool FilterDataEdited { get; set; }
        public bool Get_Report_Filters { get; set; }
        public bool Get_Visual_Filters { get; set; }
        public bool Get_Report_PDF { get; set; }
        public bool Compare_Report_Filters { get; set; }
        public bool Compare_Page_Filters { get; set; }
        public bool Compare_Visual_Filters { get; set; }
        public bool Comp_Page_List { get; set; }
        public bool Get_Page_Filters { get; set; }
        public bool Get_Page_PDF { get; set; }
        public bool Get_Visual_Data { get; set; }
        public bool Comp_Visual_List { get; set; }

        [JsonIgnore]
        public IsBusyModel BusyModel
        {
            get { return _busyModel ?? (_busyModel = new IsBusyModel()); }
            set { _busyModel = value; }
        }
        /// <summary>Raised with the report's browser (in Data) each time BrowserControl is set.</summary>
        public event EventHandler<CommonEventArgs> OnBrowserChanged;
        [JsonIgnore]
        public EdgeBrowserControl BrowserControl
        {
            get { return _browserControl; }
            set
            {
                _browserControl = value;
                OnBrowserChanged?.Invoke(this, new CommonEventArgs() { Data = value });
            }
        }
        /// <summary>The node's key in the browser pool, made on first read; not saved.</summary>
        [JsonIgnore]
        public string UniqueId
        {
            get { return _uniqueId ?? (_uniqueId = Guid.NewGuid().ToString()); }
            set { _uniqueId = value; }
        }
        [JsonIgnore]
        public DelegateFactory.PostMessageDelegate PostCallBack { get; set; }

        /// <summary>Whether this node, or a node below it, is chosen to run.</summary>
        [JsonIgnore]
        public bool ExecuteTestCase
        {
            get { return IsSelected || Children.Any(c => c.ExecuteTestCase); }
        }

        // The visual's own versions of these steps (PBIVisual.Benchmark.cs, PBIVisual.OtherVersion.cs) come from
        // another version of the program and stay out of the build; a visual does nothing in them here.
        public virtual Task Benchmark(bool IsDragged, bool IsSearch, bool IsPBIStress, EdgeBrowserControl browserControl = null, string pageNames = null) { return Task.CompletedTask; }
        public virtual Task GetTablesandColumns() { return Task.CompletedTask; }
        public virtual Task GetAllFilters() { return Task.CompletedTask; }
        public virtual Task GetFilters() { return Task.CompletedTask; }
        public virtual Task GetFilters_New() { return Task.CompletedTask; }

        /// <summary>
        /// Rebuilds Run_Settings from RunSettings_Xml (the XML of a "Run_Settings" table); a bad
        /// row stops the reading and is logged, the rows read before it stay.
        /// </summary>
        public void CreateRunSettings()
        {
            Run_Settings = new RunSettingsCollection();
            try
            {
                if (string.IsNullOrWhiteSpace(RunSettings_Xml))
                    return;
                DataSet settings = new DataSet();
                settings.ReadXml(new StringReader(RunSettings_Xml));
                if (settings.Tables.Count == 0)
                    return;
                foreach (DataRow row in settings.Tables[0].Rows)
                {
                    RunSettings runSetting = new RunSettings();
                    runSetting.Id = Convert.ToInt32(row["Id"].ToString());
                    runSetting.Is_Integer = Convert.ToBoolean(row["Is_Integer"].ToString());
                    runSetting.Column_Name = row["Column_Name"].ToString();
                    runSetting.Var_Percentage = Convert.ToInt32(row["Var_Percentage"].ToString());
                    bool flag;
                    if (row.Table.Columns.Contains("Is_Primary") && bool.TryParse(row["Is_Primary"].ToString(), out flag))
                        runSetting.Is_Primary = flag;
                    if (row.Table.Columns.Contains("Is_Mapped") && bool.TryParse(row["Is_Mapped"].ToString(), out flag))
                        runSetting.Is_Mapped = flag;
                    if (row.Table.Columns.Contains("SpecialisedColumnName"))
                        runSetting.SpecialisedColumnName = row["SpecialisedColumnName"].ToString();
                    Run_Settings.Add(runSetting);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>Unix milliseconds (as the browser reports times) to local time.</summary>
        public DateTime FromUnixTime(long unixTimeMillis)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(unixTimeMillis).ToLocalTime();
        }

        /// <summary>
        /// The error the browser script returned, one "key: value." line per non-empty entry;
        /// entries that are themselves dictionaries or JSON objects give their own entries.
        /// </summary>
        public string ReadErrorMessage(object error)
        {
            IEnumerable<KeyValuePair<string, object>> entries = error as IDictionary<string, object>;
            if (entries == null && error is JObject)
                entries = ((JObject)error).Properties().Select(p => new KeyValuePair<string, object>(p.Name, p.Value.Type == JTokenType.Object ? (object)p.Value : p.Value.ToString()));
            if (entries == null)
                return error == null ? string.Empty : error.ToString();
            string errorDetails = string.Empty;
            foreach (var item in entries)
            {
                if (item.Value is IDictionary<string, object> || item.Value is JObject)
                    errorDetails += ReadErrorMessage(item.Value);
                else if (item.Value != null && !string.IsNullOrEmpty(item.Value.ToString()))
                    errorDetails += item.Key + ": " + item.Value + ".\n";
            }
            return errorDetails;
        }

        /// <summary>
        /// The node's saved filters that are not excluded, each as the filter request the report
        /// script applies, joined by commas; empty when none are saved or they cannot be read.
        /// </summary>
        public string Apply_Filters_Text()
        {
            if (FiltersData == null || FiltersData.Length == 0)
                return string.Empty;
            try
            {
                var filters = JsonConvert.DeserializeObject<ObservableCollection<PowerBIFilter>>(Encoding.UTF8.GetString(FiltersData), new PowerBIFilterValueConverter());
                if (filters == null)
                    return string.Empty;
                return string.Join(",", filters.Where(f => !f.IsExcluded).Select(f => f.FilterData()));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Keeps the filters the script read for this node (benchmark: FiltersData, run:
        /// RunFiltersData) when filters are asked for; a filter error goes to FiltererrorMessage.
        /// </summary>
        public void Extract_Filters_New(dynamic filters, dynamic filterError, bool isRun, bool getFilters)
        {
            if (filterError != null)
            {
                FiltererrorMessage = ReadErrorMessage((object)filterError);
                HasFiltersErrors = true;
            }
            if (!getFilters || filters == null)
                return;
            string json = filters is string ? (string)filters : JsonConvert.SerializeObject((object)filters);
            if (isRun)
                RunFiltersData = Encoding.UTF8.GetBytes(json);
            else
                FiltersData = Encoding.UTF8.GetBytes(json);
        }

        /// <summary>The filters the script read for another node of the tree, kept on that node.</summary>
        public void Extract_Filters_New(PBITestCaseBase testCase, dynamic filters, dynamic filterError, bool isRun, bool getFilters)
        {
            testCase.Extract_Filters_New((object)filters, (object)filterError, isRun, getFilters);
        }

        /// <summary>
        /// Reads this node's "&lt;name&gt;_Filters" and "&lt;name&gt;_Filter_Error" entries from the
        /// script's details of the node (a dictionary, or JSON text from the Edge browser).
        /// </summary>
        public void Extract_Filters(dynamic details, bool isRun, bool getFilters)
        {
            Extract_Filters((object)details, Name, isRun, getFilters);
        }

        /// <summary>The "&lt;name&gt;_Filters" and "&lt;name&gt;_Filter_Error" entries of the details, kept on this node.</summary>
        protected void Extract_Filters(object details, string name, bool isRun, bool getFilters)
        {
            if (details is string)
                details = JObject.Parse((string)details);
            IDictionary<string, object> entries = details as IDictionary<string, object>;
            if (entries == null && details is JObject)
                entries = ((JObject)details).Properties().ToDictionary(p => p.Name, p => (object)(p.Value.Type == JTokenType.Object ? (object)p.Value : p.Value.ToString()));
            if (entries == null)
                return;
            string key = HttpUtility.UrlDecode(name);
            object filters, filterError;
            entries.TryGetValue(key + "_Filters", out filters);
            entries.TryGetValue(key + "_Filter_Error", out filterError);
            Extract_Filters_New(filters, filterError, isRun, getFilters);
        }

        /// <summary>
        /// True when the script's answer for this node holds an "Error" entry: its text goes to
        /// FiltererrorMessage when filters were read, else to Run_Message.
        /// </summary>
        public bool read_Report_Error(object data, bool get_Filters = false)
        {
            var details = data as IDictionary<string, object>;
            if (details == null || !details.ContainsKey("Error"))
                return false;
            string errorMessage = ReadErrorMessage(details["Error"]);
            if (get_Filters)
            {
                FiltererrorMessage = errorMessage;
                HasFiltersErrors = true;
            }
            else
            {
                Run_Message = errorMessage;
            }
            return true;
        }
    }
}
