/*
 * Holds a tree of bindable catalog records that all derive from one base class whose properties
 * raise a change notice on every assignment. Catalog_PBI_Report owns lists of
 * Catalog_PBI_Report_Bookmarks and Catalog_PBIPage. Each page owns Catalog_PBIVisual items, each
 * bookmark owns child bookmarks and Catalog_PBI_BK_Sections, and each section owns
 * Catalog_PBI_BK_Sections_VC containers. Every node inherits the base name, id and JSON-text
 * properties, so a node at any level carries that same set beside its own members. Most string
 * getters return string.Empty instead of null, most list getters create an empty list on first
 * read, and several JSON setters store the exact text "[]" as "[{}]".
 */
using System.Collections.Generic;

using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;

namespace Selvivik.CommonControls.Model.Catalog
{
    /// <summary>
    /// Abstract root of every catalog node, so only the derived classes below are created. Each
    /// setter writes its backing field and then passes a lambda naming the property to
    /// OnPropertyChanged from SelvivikViewModelBase. There is no equality check, so assigning the
    /// value a property already holds still raises the notice.
    /// </summary>
    public abstract class Catalog_PBI : SelvivikViewModelBase
    {
        EStatus _Save_toRun_Status;

        /// <summary>
        /// Newtonsoft skips this property when writing and when reading JSON, so it carries
        /// in-memory state only. An object rebuilt from JSON starts with default(EStatus), the
        /// enum's zero value.
        /// </summary>
        [JsonIgnore]
        public EStatus Save_toRun_Status
        {
            get { return _Save_toRun_Status; }
            set
            {
                _Save_toRun_Status = value;
                OnPropertyChanged(() => Save_toRun_Status);
            }
        }

        string _name;

        public string Name
        {
            // A null or empty field is replaced by string.Empty and written back without raising a
            // change notice. For example, after Name = null a read returns "" and the field then
            // holds "". JSON output therefore shows "" rather than null.
            get 
            {
                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }
                return _name; 
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        string _display_name;
        public string Display_Name
        {
            get 
            {
                // Same null-to-empty rule as Name; this field is separate from Name and is not
                // derived from it.
                if (string.IsNullOrEmpty(_display_name))
                {
                    _display_name = string.Empty;
                }
                return _display_name; 
            }
            set
            {
                _display_name = value;
                OnPropertyChanged(() => Display_Name);
            }
        }
        

        /// <summary>
        /// Section_Id, Parent_bookmark_Id and bookmark_Id are plain ints stored exactly as given,
        /// with no range or cross-check between them, and each reads 0 until set.
        /// </summary>
        int _section_Id;


        public int Section_Id
        {
            get { return _section_Id; }
            set
            {
                _section_Id = value;
                OnPropertyChanged(() => Section_Id);
            }
        }

        int _parent_bookmark_Id;
      
        public int Parent_bookmark_Id
        {
            get { return _parent_bookmark_Id; }
            set
            {
                _parent_bookmark_Id = value;
                OnPropertyChanged(() => Parent_bookmark_Id);
            }
        }
        int _bookmark_Id;

        public int bookmark_Id
        {
            get { return _bookmark_Id; }
            set
            {
                _bookmark_Id = value;
                OnPropertyChanged(() => bookmark_Id);
            }
        }

        string _config_json;
        public string config_json
        {
            // Reads never return null; an unset or null value comes back as "".
            get 
            {
                if (string.IsNullOrEmpty(_config_json))
                {
                    _config_json = string.Empty;
                }
                return _config_json; 
            }
            set
            {
                // The comparison is exact and ordinal. "[]" is stored as "[{}]", an array holding
                // one empty object. "[ ]", " []", null and every other text are stored unchanged.
                // The getter does not apply this rewrite, so it depends on the value passing
                // through this setter.
                if ("[]".Equals(value))
                {
                    value = "[{}]";
                }
                _config_json = value;
                OnPropertyChanged(() => config_json);
            }
        }

        string _Page_json;

        /// <summary>
        /// Same two rules as config_json: reads turn null into "", and writes turn exactly "[]"
        /// into "[{}]".
        /// </summary>
        public string Page_json
        {
            get 
            {
                if (string.IsNullOrEmpty(_Page_json))
                {
                    _Page_json = string.Empty;
                }
                return _Page_json; 
            }
            set
            {
                if ("[]".Equals(value))
                {
                    value = "[{}]";
                }
                _Page_json = value;
                OnPropertyChanged(() => Page_json);
            }
        }

        string _Sections_Filter_json;
        public string Sections_Filter_json
        {
            get 
            {
                if (string.IsNullOrEmpty(_Sections_Filter_json))
                {
                    _Sections_Filter_json = string.Empty;
                }
                return _Sections_Filter_json; 
            }
            set
            {
                // "[]" becomes "[{}]" here as well, so an empty filter list is never stored in
                // that exact form through this setter.
                if ("[]".Equals(value))
                {
                    value = "[{}]";
                }
                _Sections_Filter_json = value;
                OnPropertyChanged(() => Sections_Filter_json);
            }
        }

        string _Options_Json;

        public string Options_Json
        {
            get 
            {
                if (string.IsNullOrEmpty(_Options_Json))
                {
                    _Options_Json = string.Empty;
                }
                return _Options_Json; 
            }
            set
            {
                // Same exact-match rewrite as config_json; for example "[]" becomes "[{}]", while
                // "[ {} ]" is kept as written.
                if ("[]".Equals(value))
                {
                    value = "[{}]";
                }
                _Options_Json = value;
                OnPropertyChanged(() => Options_Json);
            }
        }

        string _filters_json;
       
        public string filters_json
        {
            get 
            {
                if (string.IsNullOrEmpty(_filters_json))
                {
                    _filters_json = string.Empty;
                }
                return _filters_json; 
            }
            set
            {
                // Same "[]" to "[{}]" rewrite; the stored text is not parsed or checked as JSON.
                if ("[]".Equals(value))
                {
                    value = "[{}]";
                }
                _filters_json = value;
                OnPropertyChanged(() => filters_json);
            }
        }

        string _visualContainers_json;
        public string visualContainers_json
        {
            get 
            {
                if (string.IsNullOrEmpty(_visualContainers_json))
                {
                    _visualContainers_json = string.Empty;
                }
                return _visualContainers_json; 
            }
            set
            {
                // Same exact "[]" rewrite as the other inherited JSON setters.
                if ("[]".Equals(value))
                {
                    value = "[{}]";
                }
                _visualContainers_json = value;
                OnPropertyChanged(() => visualContainers_json);
            }
        }

        /// <summary>
        /// tc_run_id and TestcaseId are stored as given and read 0 until set.
        /// </summary>
        int _tc_run_id;

        public int tc_run_id
        {
            get { return _tc_run_id; }
            set
            {
                _tc_run_id = value;
                OnPropertyChanged(() => tc_run_id);
            }
        }

        int _testcaseId;

        public int TestcaseId
        {
            get { return _testcaseId; }
            set
            {
                _testcaseId = value;
                OnPropertyChanged(() => TestcaseId);
            }
        }
    }

    /// <summary>
    /// Section node under a bookmark. Its only addition to the base members is the Containers list.
    /// </summary>
    public class Catalog_PBI_BK_Sections : Catalog_PBI
    {
        List<Catalog_PBI_BK_Sections_VC> _Containers;

        public List<Catalog_PBI_BK_Sections_VC> Containers
        {
            // The list is created on first read and then kept, so callers can Add to it without a
            // null check. Adding to or removing from the list raises no notice; only assigning a
            // new list through the setter does. Assigning null is accepted, and the next read then
            // creates a fresh empty list.
            get 
            {
                if (_Containers == null)
                {
                    _Containers = new List<Catalog_PBI_BK_Sections_VC>();
                }
                return _Containers; 
            }
            set
            {
                _Containers = value;
                OnPropertyChanged(() => Containers);
            }
        }
    }

    /// <summary>
    /// Container node under a section. Unlike the inherited strings, VC_Name and Visual_Json have
    /// no empty-string fallback and return null until set.
    /// </summary>
    public class Catalog_PBI_BK_Sections_VC : Catalog_PBI
    {
        string _VC_Name;

        public string VC_Name
        {
            get { return _VC_Name; }
            set
            {
                _VC_Name = value;
                OnPropertyChanged(() => VC_Name);
            }
        }

        string _visual_json;

        public string Visual_Json
        {
            // Visual_Json has no "[]" rewrite, unlike the inherited JSON setters.
            get { return _visual_json; }
            set
            {
                _visual_json = value;
                OnPropertyChanged(() => Visual_Json);
            }
        }

    }
    /// <summary>
    /// Bookmark node. Through Children_Bookmarks a bookmark can hold bookmarks of its own type,
    /// forming a tree of any depth, and through Sections it holds section nodes.
    /// </summary>
    public class Catalog_PBI_Report_Bookmarks : Catalog_PBI
    {
        string _exp_state_version;

        public string Exp_State_Version
        {
            // Null or empty becomes "", following the same pattern as the base strings.
            get 
            {
                if (string.IsNullOrEmpty(_exp_state_version))
                {
                    _exp_state_version = string.Empty;
                }
                return _exp_state_version; 
            }
            set
            {
                _exp_state_version = value;
                OnPropertyChanged(() => Exp_State_Version);
            }
        }

        string _exp_state_active_section;

        public string Exp_State_Active_Section
        {
            get
            {
                if (string.IsNullOrEmpty(_exp_state_active_section))
                {
                    _exp_state_active_section = string.Empty;
                }
                return _exp_state_active_section; 
            }
            set
            {
                _exp_state_active_section = value;
                OnPropertyChanged(() => Exp_State_Active_Section);
            }
        }

        string _objects_json;
        public string Objects_Json
        {
            get 
            {
                if (string.IsNullOrEmpty(_objects_json))
                {
                    _objects_json = string.Empty;
                }
                return _objects_json; 
            }
            // Objects_Json keeps "[]" as "[]" because this setter has no rewrite.
            set
            {
                _objects_json = value;
                OnPropertyChanged(() => Objects_Json);
            }
        }

        List<Catalog_PBI_Report_Bookmarks> _Children_Bookmarks;

        public List<Catalog_PBI_Report_Bookmarks> Children_Bookmarks
        {
            // Created on first read, in the same way as Containers; changes to the list itself
            // raise no notice.
            get
            {
                if (_Children_Bookmarks == null)
                {
                    _Children_Bookmarks = new List<Catalog_PBI_Report_Bookmarks>();
                }
                return _Children_Bookmarks;
            }
            set
            {
                _Children_Bookmarks = value;
                OnPropertyChanged(() => Children_Bookmarks);
            }
        }

        List<Catalog_PBI_BK_Sections> _Sections;

        public List<Catalog_PBI_BK_Sections> Sections
        {
            get 
            {
                if (_Sections == null)
                {
                    _Sections = new List<Catalog_PBI_BK_Sections>();
                }
                return _Sections; 
            }
            set
            {
                _Sections = value;
                OnPropertyChanged(() => Sections);
            }
        }
    }
    /// <summary>
    /// Top node: it owns the bookmark and page lists and adds report-level JSON texts.
    /// </summary>
    public class Catalog_PBI_Report : Catalog_PBI
    {
        /// <summary>
        /// Declared with new, so this Name and its field hide the inherited Name and are separate
        /// from it. A read through a Catalog_PBI reference reaches the base field, and a read
        /// through Catalog_PBI_Report reaches this one. For example, after report.Name = "A",
        /// ((Catalog_PBI)report).Name still returns "". This version also returns null when unset.
        /// </summary>
        string _Name;

        public new string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged(() => Name);
            }
        }

        string _Theme_json;

        /// <summary>
        /// Theme_json, settings_json and objects_json turn null into "" on read but have no "[]"
        /// rewrite.
        /// </summary>
        public string Theme_json
        {
            get 
            {
                if (string.IsNullOrEmpty(_Theme_json))
                {
                    _Theme_json = string.Empty;
                }
                return _Theme_json; 
            }
            set
            {
                _Theme_json = value;
                OnPropertyChanged(() => Theme_json);
            }
        }

        string _settings_json;

        public string settings_json
        {
            get 
            {
                if (string.IsNullOrEmpty(_settings_json))
                {
                    _settings_json = string.Empty;
                }
                return _settings_json; 
            }
            set
            {
                _settings_json = value;
                OnPropertyChanged(() => settings_json);
            }
        }

        string _objects_json;
        public string objects_json
        {
            get 
            {
                if (string.IsNullOrEmpty(_objects_json))
                {
                    _objects_json = string.Empty;
                }
                return _objects_json; 
            }
            set
            {
                _objects_json = value;
                OnPropertyChanged(() => objects_json);
            }
        }
        List<Catalog_PBI_Report_Bookmarks> _Bookmarks;

        /// <summary>
        /// Lazily created list; changing its items raises no notice.
        /// </summary>
        public List<Catalog_PBI_Report_Bookmarks> Bookmarks
        {
            get 
            {
                if (_Bookmarks == null)
                {
                    _Bookmarks = new List<Catalog_PBI_Report_Bookmarks>();
                }
                return _Bookmarks; 
            }
            set
            {
                _Bookmarks = value;
                OnPropertyChanged(() => Bookmarks);
            }
        }

        List<Catalog_PBIPage> _PageCollection;

        /// <summary>
        /// Pages of the report; each page in turn holds its own VisualCollection.
        /// </summary>
        public List<Catalog_PBIPage> PageCollection
        {
            get 
            {
                if (_PageCollection == null)
                {
                    _PageCollection = new List<Catalog_PBIPage>();
                }
                return _PageCollection; 
            }
            set
            {
                _PageCollection = value;
                OnPropertyChanged(() => PageCollection);
            }
        }

    }
    /// <summary>
    /// Page node. PageName and PageDisplayName are separate fields from the inherited Name and
    /// Display_Name, and the three string members declared here return null until set.
    /// </summary>
    public class Catalog_PBIPage : Catalog_PBI
    {
        int _PageId;

        public int PageId
        {
            get { return _PageId; }
            set
            {
                _PageId = value;
                OnPropertyChanged(() => PageId);
            }
        }

        string _Page_OBJ_Id;

        public string Page_OBJ_Id
        {
            get { return _Page_OBJ_Id; }
            set
            {
                _Page_OBJ_Id = value;
                OnPropertyChanged(() => Page_OBJ_Id);
            }
        }

        string _PageName;

        public string PageName
        {
            get { return _PageName; }
            set
            {
                _PageName = value;
                OnPropertyChanged(() => PageName);
            }
        }

        string _PageDisplayName;

        public string PageDisplayName
        {
            get { return _PageDisplayName; }
            set
            {
                _PageDisplayName = value;
                OnPropertyChanged(() => PageDisplayName);
            }
        }

        List<Catalog_PBIVisual> _visualCollection;

        /// <summary>
        /// Created on first read, so a page without visuals still yields an empty list and never
        /// null.
        /// </summary>
        public List<Catalog_PBIVisual> VisualCollection
        {
            get 
            {
                if (_visualCollection == null)
                {
                    _visualCollection = new List<Catalog_PBIVisual>();
                }
                return _visualCollection; 
            }
            set
            {
                _visualCollection = value;
                OnPropertyChanged(() => VisualCollection);
            }
        }
    }

    /// <summary>
    /// Visual node. Its PageId and Page_OBJ_Id are independent fields: nothing here ties them to a
    /// Catalog_PBIPage or checks that they match one.
    /// </summary>
    public class Catalog_PBIVisual : Catalog_PBI
    {
        int _PageId;

        public int PageId
        {
            get { return _PageId; }
            set
            {
                _PageId = value;
                OnPropertyChanged(() => PageId);
            }
        }

        int _visualId;

        public int Visual_Id
        {
            get { return _visualId; }
            set
            {
                _visualId = value;
                OnPropertyChanged(() => Visual_Id);
            }
        }

        string _Page_OBJ_Id;

        public string Page_OBJ_Id
        {
            get { return _Page_OBJ_Id; }
            set
            {
                _Page_OBJ_Id = value;
                OnPropertyChanged(() => Page_OBJ_Id);
            }
        }

        string _query_json;

        public string query_json
        {
            get 
            {
                if (string.IsNullOrEmpty(_query_json))
                {
                    _query_json = string.Empty;
                }
                return _query_json; 
            }
            set
            {
                // Exact "[]" becomes "[{}]"; for example, query_json = "[]" reads back as "[{}]".
                if ("[]".Equals(value))
                {
                    value = "[{}]";
                }
                _query_json = value;
                OnPropertyChanged(() => query_json);
            }
        }

        string _datatransform_json;

        public string datatransform_json
        {
            get 
            {
                if (string.IsNullOrEmpty(_datatransform_json))
                {
                    _datatransform_json = string.Empty;
                }
                return _datatransform_json; 
            }
            // datatransform_json keeps any text as given, including "[]", and reads "" when null.
            set
            {
                _datatransform_json = value;
                OnPropertyChanged(() => datatransform_json);
            }
        }
    }
}
