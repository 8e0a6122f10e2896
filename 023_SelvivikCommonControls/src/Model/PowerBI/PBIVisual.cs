/*
 * Represents one Power BI report visual as a test case, exposing its identity, title, type, table
 * and data counts as properties that raise OnPropertyChanged. Each of the three constructors fills
 * VisualId, Name, Title and VisualType, either from a parsed JSON object, a dictionary-shaped
 * dynamic, or a BIModel. ProcessVisualData turns the benchmark export into a status (Passed,
 * Unsupported, FailedAsWarning or NoData), runs CreateRunSettings and copies that status to
 * final_status. ProcessRunVisualData then derives Run_status from the run export. The browser
 * control reaches the visual through PostMessage or the browser-changed handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Korzh.EasyQuery.ModelEditor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIVisual : PBITestCaseBase
    {
        private string _Source_Model_Xml;

        public string Source_Model_Xml
        {
            get
            {
                // A null or empty value is replaced with string.Empty, so readers never receive
                // null even before anything is assigned.
                if (string.IsNullOrEmpty(_Source_Model_Xml))
                {
                    _Source_Model_Xml = string.Empty;
                }
                return _Source_Model_Xml;
            }
            set
            {
                _Source_Model_Xml = value;
                OnPropertyChanged(() => Source_Model_Xml);
            }
        }

        private VisualDataRulesCollection _Rule_Collection;

        /// <summary>
        /// The rule collection is left out of JSON serialization, so it is rebuilt empty on first
        /// read after loading.
        /// </summary>
        [JsonIgnore]
        public VisualDataRulesCollection Rule_Collection
        {
            get
            {
                // Created lazily on first read, so the getter never returns null; assigning
                // through the setter replaces this instance and raises the change.
                if (_Rule_Collection == null)
                {
                    _Rule_Collection = new VisualDataRulesCollection();
                }
                return _Rule_Collection;
            }
            set
            {
                _Rule_Collection = value;
                OnPropertyChanged(() => Rule_Collection);
            }
        }

        private string _name;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        private string _title;

        public string Title
        {
            get
            {
                // Normalising to string.Empty also means Visual_Title sees an empty Title, not
                // null, when choosing its fallback.
                if (string.IsNullOrEmpty(_title))
                {
                    _title = string.Empty;
                }
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Counts are kept as text and start as an empty string; the getter restores the empty
        /// string if null was assigned.
        /// </summary>
        private string _Data_Count = "";

        public string Data_Count
        {
            get
            {
                if (_Data_Count == null)
                {
                    _Data_Count = "";
                }
                return _Data_Count;
            }
            set
            {
                _Data_Count = value;
                OnPropertyChanged(() => Data_Count);
            }
        }

        private string _Run_Data_Count = "";

        public string Run_Data_Count
        {
            get
            {
                if (_Run_Data_Count == null)
                {
                    _Run_Data_Count = "";
                }
                return _Run_Data_Count;
            }

            set
            {
                _Run_Data_Count = value;
                OnPropertyChanged(() => Run_Data_Count);
            }
        }

        /// <summary>
        /// Starts empty and the getter turns an assigned null back into an empty string, so string
        /// operations on it do not need null checks.
        /// </summary>
        private string _Table_Name = string.Empty;

        public string Table_Name
        {
            get
            {
                if (_Table_Name == null)
                {
                    _Table_Name = string.Empty;
                }
                return _Table_Name;
            }
            set
            {
                _Table_Name = value;
                OnPropertyChanged(() => Table_Name);
            }
        }

        private bool _Is_Table_Created;

        public bool Is_Table_Created
        {
            get
            {
                return _Is_Table_Created;
            }
            set
            {
                _Is_Table_Created = value;
                OnPropertyChanged(() => Is_Table_Created);
            }
        }

        private string _VisualType_Title;

        public string VisualType_Title
        {
            get
            {
                // The value is rebuilt from Title and VisualType on every read, so a Title of
                // "Sales" and VisualType "barChart" reads as "Sales (barChart)", whatever the
                // setter stored.
                try
                {
                    _VisualType_Title = Title + " (" + VisualType + ")";
                }
                catch { }
                return _VisualType_Title;
            }

            set
            {
                _VisualType_Title = value;
                OnPropertyChanged(() => VisualType_Title);
            }
        }

        private string _Visual_Title;

        public string Visual_Title
        {
            get
            {
                try
                {
                    // Falls back to VisualId when Title is empty, so a visual with no title still
                    // shows its id.
                    if (!string.IsNullOrEmpty(Title))
                    {
                        _Visual_Title = Title;
                    }
                    else
                    {
                        _Visual_Title = VisualId;
                    }

                }
                catch { }
                return _Visual_Title;
            }
            set
            {
                _Visual_Title = value;
                OnPropertyChanged(() => Visual_Title);
            }
        }

        private string _Type;

        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
                OnPropertyChanged(() => Type);
            }
        }

        public string GetUpdatedColumn(string ColumnName, List<string> ColumnsList)
        {
            // Taken before any change, so with three names already in the list a keyword clash
            // gets the suffix "_4".
            int Index = ColumnsList.Count + 1;
            ColumnName = RemoveSpecialCharectersInColumnName(ColumnName);
            // Keywords come from the shared TreeModelData instance and are trimmed; the Contains
            // check is an exact, case-sensitive match.
            string[] keywordsList = TreeModelData.Instance.Keywords_collection.Select(r => r.Keyword_Value.ToString().Trim()).ToArray();
            if (keywordsList.Contains(ColumnName))
            {
                ColumnName = ColumnName + "_" + Index;
            }
            ColumnName = TrimColumnName(ColumnName);
            // TrimRColumnName is applied repeatedly until the result is not in ColumnsList; the
            // method only returns once that holds.
            while (ColumnsList.Contains(ColumnName))
            {
                ColumnName = TrimRColumnName(ColumnName);
            }
            return ColumnName;
        }

        string _Layout;
        Object Visualobj;

        /// <summary>
        /// The callback is excluded from both XML and JSON serialization.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public DelegateFactory.PostMessageDelegate PostCallBack;

        MappingColumn col;

        public ModelEditorForm dataModel;

        /// <summary>
        /// A JObject is read through GetValue; anything else is cast to IDictionary&lt;string,
        /// object&gt;. The "name" and "type" entries must exist, or the call chain throws; only
        /// "title" is optional.
        /// </summary>
        public PBIVisual(dynamic Visualobj)
        {
            if (Visualobj is JObject)
            {
                // Name and VisualId both take the "name" value.
                Name = VisualId = Visualobj.GetValue("name").ToString();

                try
                {
                    // A missing title makes this throw; the empty catch leaves Title unset, which
                    // then reads as an empty string.
                    Title = Visualobj.GetValue("title").ToString();
                }
                catch
                {
                }

                VisualType = Visualobj.GetValue("type").ToString();
            }
            else
            {
                VisualId = ((IDictionary<string, object>)Visualobj)["name"].ToString();
                Name = ((IDictionary<string, object>)Visualobj)["name"].ToString();

                try
                {
                    Title = ((IDictionary<string, object>)Visualobj)["title"].ToString();
                }
                catch { ;}

                VisualType = ((IDictionary<string, object>)Visualobj)["type"].ToString();
            }
            // A new Guid is made on each construction, so two visuals built from the same source
            // still get different Test_CaseId values.
            Test_CaseId = Guid.NewGuid().ToString();
            ModelType = BIModelType.Visual;
            IsExpanded = false;
        }

        /// <summary>
        /// Builds the visual from an already loaded BIModel and also picks an icon path from the
        /// visual type.
        /// </summary>
        public PBIVisual(BIModel Visualobj)
        {
            ModelType = BIModelType.Visual;
            Test_CaseId = Guid.NewGuid().ToString();
            VisualId = Visualobj.Name;
            Name = Visualobj.Name;

            try
            {
                Title = Visualobj.Visual_Title;
            }
            catch { ;}

            VisualType = Visualobj.Visual_Type;
            IsExpanded = false;
            // The type is lower-cased into the icon file name, so "barChart" gives
            // ".../Visuals/barchart.png".
            Image = "/Selvivik.ResourceManager;component/Visuals/" + VisualType.ToLower() + ".png";
            // When File.Exists does not find that path, the generic visual.png icon is used
            // instead.
            if (!File.Exists(Image))
            {
                Image = "/Selvivik.ResourceManager;component/Images/visual.png";
            }
        }

        /// <summary>
        /// Leaves every property at its field default; only the initialised fields such as
        /// Data_Count and Table_Name start as empty strings.
        /// </summary>
        public PBIVisual()
        {
        }

        public string Layout
        {
            get
            {
                return _Layout;
            }
            set
            {
                _Layout = value;
                OnPropertyChanged(() => Layout);
            }
        }

        ObservableCollection<DBModel> Table_Columns_List = new ObservableCollection<DBModel>();
        MappingColumnCollection ColumnCollection = new MappingColumnCollection();

        internal void ProcessVisualData()
        {
            int compareRowsCount = Settings.CompareRowsCount;
            if (compareRowsCount <= 0)
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out compareRowsCount);
            }

            // Any exported benchmark rows mean Passed, with the result and update texts taken from
            // message codes 0xBIV218 and 0xBIV217.
            if (BenchmarkData != null && BenchmarkData.Length > 0)
            {
                BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                Access = RunStatus.Passed;
            }
            else
            {
                if ((BenchmarkData == null || BenchmarkData.Count() <= 0))
                {
                    // An empty export whose Message carries the "Export data is not supported"
                    // text is marked Unsupported and keeps its existing result texts.
                    if (Message.Contains("detailedMessage: Export data is not supported for this visual."))
                    {
                        Access = RunStatus.Unsupported;
                    }
                    else
                    {
                        bool EmptyDataAsWarning = false;
                        // If the setting is missing or not "true"/"false", TryParse leaves the
                        // flag false, so empty data becomes NoData with message 0xBIV257 and no
                        // update text.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out EmptyDataAsWarning);
                        if (EmptyDataAsWarning)
                        {
                            BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            Access = RunStatus.FailedAsWarning;
                        }
                        else
                        {
                            BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                            BenchmarkUpdate = string.Empty;
                            Access = RunStatus.NoData;
                        }
                    }
                }
            }
            // CreateRunSettings runs for every outcome, before the status is copied into
            // final_status.
            CreateRunSettings();

            final_status = Access;
        }

        internal void ProcessRunVisualData()
        {
            // Unsupported or Warning run states are kept as they are and nothing else is
            // recomputed.
            if (Run_status == RunStatus.Unsupported || Run_status == RunStatus.Warning)
            {
                return;
            }
            int compareRowsCount = Settings.CompareRowsCount;
            if (compareRowsCount <= 0)
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out compareRowsCount);
            }

            // An empty run export counts as Passed only when the grandparent does not request
            // visual data; otherwise Access keeps its earlier value, which is then copied to
            // Run_status.
            if (RunData == null || RunData.Length <= 0)
            {
                if (!Parent.Parent.Get_Visual_Data)
                {
                    Access = RunStatus.Passed;
                }
            }

            Run_status = Access;
        }

        /// <summary>
        /// Dispatches on args.Type: Invoke messages are ignored, a FrameworkElement named "browser"
        /// becomes the browser control, and Object messages are looked up by args.Name in a
        /// dictionary payload.
        /// </summary>
        public void PostMessage(CustomDelegateArgs args)
        {
            if (args != null)
            {
                if (args.Type == CustomEventArgType.Invoke)
                {
                    return;
                }
                else if (args.Type == CustomEventArgType.FrameworkElement)
                {
                    // The name is compared ignoring case; the "as" cast yields null when the data
                    // is not an EdgeBrowserControl.
                    if (args.Data != null && args.Name.Equals("browser", StringComparison.InvariantCultureIgnoreCase))
                    {
                        BrowserControl = args.Data as EdgeBrowserControl;
                        return;
                    }
                }
                else if (args.Type == CustomEventArgType.Object)
                {
                    // The type check is exact, so a subclass of Dictionary<string, object> is not
                    // accepted.
                    if (args.Data != null && args.Data.GetType() == typeof(Dictionary<string, object>))
                    {
                        Dictionary<string, object> dict = args.Data as Dictionary<string, object>;
                        if (dict.ContainsKey(args.Name))
                        {
                            dynamic data = dict[args.Name];
                            // The entry must be valid JSON text, or JObject.Parse throws out of
                            // this method.
                            JObject pbivisual = JObject.Parse(data);
                            if (args.Name.Equals(Name + "_Details"))
                            {
                                JsonConvert.DeserializeObject<KeyValuePair<string, object>>(data);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only reacts to events sent by a PBIReport whose data is exactly an EdgeBrowserControl,
        /// and then takes that control as this visual's browser.
        /// </summary>
        private void report_Capture_OnBrowserChanged(object sender, CommonEventArgs e)
        {
            if (sender != null)
            {
                if (sender is PBIReport)
                {
                    PBIReport rep = (PBIReport)sender;
                    if (e.Data != null)
                    {
                        if (e.Data.GetType() == typeof(EdgeBrowserControl))
                        {
                            EdgeBrowserControl control = e.Data as EdgeBrowserControl;
                            BrowserControl = control;
                        }
                    }
                }
            }
        }

    }
}
