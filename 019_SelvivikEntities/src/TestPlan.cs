/*
 * Holds one node of the test-plan tree as a bindable view model. Most setters store a backing
 * field and raise a change notification through the base class's OnPropertyChanged, and most
 * string getters turn a null or empty field into an empty string. JSON attributes decide which
 * properties are exported and under which keys, and XML attributes leave UI-only members out of
 * the XML round trip that Clone relies on. GetTaskName and GetGroupName translate between TPType
 * names and task names, and BuildContextMenu fills the right-click menu from TestType. The click
 * command and Save hand the node to application-wide events instead of acting themselves.
 */
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik;
using Selvivik.Controls;
using Microsoft.Practices.Prism.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;
using Telerik.Windows.Controls.GridView;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace Selvivik.Entities
{
    [Export(typeof(TestPlan))]
    [XmlInclude(typeof(Repository))]
    public partial class TestPlan : SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// Parameterless so that XmlHelper.Deserialize in Clone and the MEF export can create
        /// instances. All starting state comes from field initializers: IsNew is true, both
        /// description visibilities are "Collapsed", and Children and the context menu start as
        /// empty collections.
        /// </summary>
        public TestPlan()
        { }

        /// <summary>
        /// Runs only when the object is collected without Dispose having been called, because
        /// Dispose() suppresses finalization.
        /// </summary>
        ~TestPlan()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        private bool _isSelected;

        /// <summary>
        /// Selection is transient tree state, so it is kept out of the JSON export.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                this._isSelected = value;
                this.OnPropertyChanged(() => this.IsSelected);
            }
        }

        private int _testPlanId;

        /// <summary>
        /// Not JSON-ignored, so it is exported under its own name, like the other plain integer ids
        /// below.
        /// </summary>
        public int TestPlanId
        {
            get
            {
                return this._testPlanId;
            }
            set
            {
                this._testPlanId = value;
                this.OnPropertyChanged(() => this.TestPlanId);
            }
        }

        private string _alm_Run_Info;

        /// <summary>
        /// Exported under its own name. The value is not normalized on write, so the field keeps
        /// whatever the caller stored, including surrounding spaces.
        /// </summary>
        public string ALM_Run_Info
        {
            get
            {
                // The getter replaces a null field with an empty string and returns a trimmed
                // copy. A stored " run1 " reads back as "run1", while the field keeps the spaces
                // until it is reassigned.
                if (string.IsNullOrEmpty(_alm_Run_Info))
                {
                    _alm_Run_Info = string.Empty;
                }
                return _alm_Run_Info.Trim();
            }
            set
            {
                _alm_Run_Info = value;
                this.OnPropertyChanged(() => this.ALM_Run_Info);
            }
        }
        private int _alm_Conn_Id;
        public int ALM_Con_Id
        {
            get
            {
                return this._alm_Conn_Id;
            }
            set
            {
                this._alm_Conn_Id = value;
                this.OnPropertyChanged(() => this.ALM_Con_Id);
            }
        }

        private string _alm_Test_Plan_Path;

        /// <summary>
        /// Follows the same null-to-empty and trim-on-read pattern as ALM_Run_Info, so a null path
        /// reads as "" and never throws on Trim.
        /// </summary>
        public string ALM_Test_Plan_Path
        {
            get
            {
                if (string.IsNullOrEmpty(_alm_Test_Plan_Path))
                {
                    _alm_Test_Plan_Path = string.Empty;
                }
                return _alm_Test_Plan_Path.Trim();
            }
            set
            {
                _alm_Test_Plan_Path = value;
                this.OnPropertyChanged(() => this.ALM_Test_Plan_Path);
            }
        }
        private int _id;
        public int Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
                this.OnPropertyChanged(() => this.Id);
            }
        }
        private int _biconn1_id;
        public int BIconn1_id
        {
            get
            {
                return this._biconn1_id;
            }
            set
            {
                this._biconn1_id = value;
                this.OnPropertyChanged(() => this.BIconn1_id);
            }
        }
        private int _biconn2_id;
        public int BIconn2_id
        {
            get
            {
                return this._biconn2_id;
            }
            set
            {
                this._biconn2_id = value;
                this.OnPropertyChanged(() => this.BIconn2_id);
            }
        }
        private int _dbconn_id;
        public int dbconn_id
        {
            get
            {
                return this._dbconn_id;
            }
            set
            {
                this._dbconn_id = value;
                this.OnPropertyChanged(() => this.dbconn_id);
            }
        }
        private string _rule_guid;

        /// <summary>
        /// Unlike the ALM strings, this getter does not trim, so surrounding whitespace in a stored
        /// GUID string is returned as it was stored.
        /// </summary>
        public string Rule_GUID
        {
            get
            {
                if (string.IsNullOrEmpty(_rule_guid))
                {
                    _rule_guid = string.Empty;
                }
                return _rule_guid;
            }
            set
            {
                _rule_guid = value;
                this.OnPropertyChanged(() => this.Rule_GUID);
            }
        }

        /// <summary>
        /// Starts at 0 and is JSON-ignored, so it never appears in exported plan files.
        /// </summary>
        private int _idTrans = 0;

        [JsonIgnore]
        public int IdTrans
        {
            get
            {
                return _idTrans;
            }
            set
            {
                _idTrans = value;
                this.OnPropertyChanged(() => this.IdTrans);
            }
        }

        /// <summary>
        /// Maps a TPType name to its task name by ordinal, case-sensitive comparison with each enum
        /// member's ToString(). For example, "Stress" gives "BIStressTesting". The argument is used
        /// instead of this instance's TestType. Any string not listed falls to the final branch and
        /// gives "DataCompare", including null, an empty string or a differently cased name such as
        /// "stress". Adding a TPType therefore needs a branch here and one in GetGroupName for the
        /// pair to round-trip.
        /// </summary>
        public string GetTaskName(string tptype)
        {
            if (tptype == TPType.Dashboard.ToString())
            {
                return "Dashboard";
            }
            else if (tptype == TPType.Upgrade.ToString())
            {
                return "BIUpgrade";
            }
            else if (tptype == TPType.Stress.ToString())
            {
                return "BIStressTesting";
            }
            else if (tptype == TPType.Report.ToString())
            {
                return "BIReport";
            }
            else if (tptype == TPType.Catalog.ToString())
            {
                return "BICrossEnvironment";
            }
            else if (tptype == TPType.PhysicalQuery.ToString())
            {
                return "BIPhysicalQuery";
            }
            else if (tptype == TPType.SubjectArea.ToString())
            {
                return "SubjectArea";
            }
            else if (tptype == TPType.Performance.ToString())
            {
                return "Performance";
            }
            else if (tptype == TPType.Security.ToString())
            {
                return "Security";
            }
            else if (tptype == TPType.PowerBIReport.ToString())
            {
                return "PowerBIReport";
            }
            else if (tptype == TPType.PowerBIStress.ToString())
            {
                return "PowerBIStress";
            }
            else
                return "DataCompare";
        }

        /// <summary>
        /// Reverses GetTaskName, reading this instance's TaskName instead of a parameter. For
        /// example, TaskName "BICrossEnvironment" gives "Catalog". An empty TaskName or any
        /// unlisted name gives "Dashboard"; the getter never returns null. Every name GetTaskName
        /// produces maps back to the TPType it came from, and its fallback "DataCompare" maps to
        /// DataCompare.
        /// </summary>
        public string GetGroupName()
        {
            if (TaskName == "Dashboard")
            {
                return TPType.Dashboard.ToString();
            }
            else if (TaskName == "BIUpgrade")
            {
                return TPType.Upgrade.ToString();
            }
            else if (TaskName == "BIStressTesting")
            {
                return TPType.Stress.ToString();
            }
            else if (TaskName == "BIReport")
            {
                return TPType.Report.ToString();
            }
            else if (TaskName == "BICrossEnvironment")
            {
                return TPType.Catalog.ToString();
            }
            else if (TaskName == "BIPhysicalQuery")
            {
                return TPType.PhysicalQuery.ToString();
            }
            else if (TaskName == "SubjectArea")
            {
                return TPType.SubjectArea.ToString();
            }
            else if (TaskName == "Performance")
            {
                return TPType.Performance.ToString();
            }
            else if (TaskName == "Security")
            {
                return TPType.Security.ToString();
            }
            else if (TaskName == "DataCompare")
            {
                return TPType.DataCompare.ToString();
            }
            else if (TaskName == "Functional")
            {
                return TPType.Functional.ToString();
            }
            else if (TaskName == "PowerBIReport")
            {
                return TPType.PowerBIReport.ToString();
            }
            else if (TaskName == "PowerBIStress")
            {
                return TPType.PowerBIStress.ToString();
            }
            else
                return TPType.Dashboard.ToString();
        }

        private string _text;

        /// <summary>
        /// Trimmed on read like the ALM strings, so bound text never shows leading or trailing
        /// spaces even if they were assigned.
        /// </summary>
        public string Text
        {
            get
            {
                if (string.IsNullOrEmpty(_text))
                {
                    _text = string.Empty;
                }
                return _text.Trim();
            }
            set
            {
                _text = value;
                this.OnPropertyChanged(() => this.Text);
            }
        }
        private List<string> _All_Labels;
        /// <summary>
        /// The getter creates an empty list on first read or after null was assigned, so callers
        /// can add labels without a null check. Adding to or removing from the list raises no
        /// notification; only assigning a new list does.
        /// </summary>
        public List<string> All_Labels
        {
            get
            {
                if (_All_Labels == null)
                {
                    _All_Labels = new List<string>();
                }

                return _All_Labels;
            }
            set
            {
                _All_Labels = value;
                this.OnPropertyChanged(() => this.All_Labels);
            }
        }
        private string _name;
        /// <summary>
        /// Exported as "TestPlan Name". The getter reports a null field as an empty string.
        /// </summary>
        [JsonProperty("TestPlan Name")]
        public string Name
        {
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

                // Copies the raw previous value into Old_Name before overwriting it, so Old_Name
                // always holds the name as it was just before this assignment. Old_Name's own
                // notification fires before Name's.
                Old_Name = _name;
                _name = value;
                // A null value is stored as null and skips normalization; the getter later reports
                // it as empty. Otherwise the chain collapses doubled spaces and underscores. For
                // example, "My__Plan  A" becomes "My_Plan A", and "a____b" becomes "a__b" after
                // the first pass and "a_b" after the last.
                if (value != null)
                    _name = _name.Replace("  ", " ").Replace("__", "_").Replace("___", "_").Replace("__", "_"); ;
                this.OnPropertyChanged(() => this.Name);
            }
        }
        private string _tree_Label;
        /// <summary>
        /// Exported under the key "Label" instead of the property name.
        /// </summary>
        [JsonProperty("Label")]
        public string Tree_Label
        {
            get
            {
                if (string.IsNullOrEmpty(_tree_Label))
                {
                    _tree_Label = string.Empty;
                }
                return _tree_Label;
            }
            set
            {
                _tree_Label = value;
                this.OnPropertyChanged(() => this.Tree_Label);
            }
        }

        /// <summary>
        /// Written by the Name setter and JSON-ignored, so it only lives in memory. Before any Name
        /// assignment it reads as an empty string.
        /// </summary>
        private string _old_name;
        [JsonIgnore]
        public string Old_Name
        {
            get
            {
                if (string.IsNullOrEmpty(_old_name))
                {
                    _old_name = string.Empty;
                }
                return _old_name;
            }
            set
            {
                _old_name = value;
                this.OnPropertyChanged(() => this.Old_Name);
            }
        }

        private DataCompareTypes _Compare_Type;

        /// <summary>
        /// Starts at the enum's zero value until assigned. Its name is what DC_Compare_Type
        /// exports.
        /// </summary>
        public DataCompareTypes Compare_Type
        {
            get
            {
                return _Compare_Type;
            }
            set
            {
                _Compare_Type = value;

                this.OnPropertyChanged(() => this.Compare_Type);
            }
        }
        private string _dc_compare_type;
        [JsonProperty("DataCompare Type")]
        public string DC_Compare_Type
        {
            // Read-only and recomputed from Compare_Type on every read, so the field only caches
            // the last computed text. It is exported as "DataCompare Type", but having no setter
            // it is not written back on JSON deserialization, and changing Compare_Type raises no
            // notification for it.
            get
            {
                _dc_compare_type = this.Compare_Type.ToString();
                return _dc_compare_type;
            }
        }
        private string _taskName;

        /// <summary>
        /// Read by GetGroupName, so its text must match one of the names listed there to map to
        /// anything other than Dashboard.
        /// </summary>
        public string TaskName
        {
            get
            {
                if (string.IsNullOrEmpty(_taskName))
                {
                    _taskName = string.Empty;
                }
                return _taskName;
            }
            set
            {
                _taskName = value;
                this.OnPropertyChanged(() => this.TaskName);
            }
        }

        private string _StyleName;
        [JsonIgnore]
        public string StyleName
        {
            get
            {
                if (string.IsNullOrEmpty(_StyleName))
                {
                    _StyleName = string.Empty;
                }
                return _StyleName;
            }
            set
            {
                _StyleName = value;
                this.OnPropertyChanged(() => this.StyleName);
            }
        }

        private string _description;
        /// <summary>
        /// Trimmed on read, while DescriptionOne and DescriptionTwo are returned exactly as stored.
        /// </summary>
        [JsonIgnore]
        public string Description
        {
            get
            {
                if (string.IsNullOrEmpty(_description))
                {
                    _description = string.Empty;
                }
                return _description.Trim();
            }
            set
            {
                _description = value;
                this.OnPropertyChanged(() => this.Description);
            }
        }

        private string _ButtonText_One;

        [JsonIgnore]
        public string ButtonText_One
        {
            get
            {
                if (string.IsNullOrEmpty(_ButtonText_One))
                {
                    _ButtonText_One = string.Empty;
                }
                return _ButtonText_One;
            }
            set
            {
                _ButtonText_One = value;
                this.OnPropertyChanged(() => this.ButtonText_One);
            }
        }

        private string _ButtonText_Two;
        /// <summary>
        /// Visibility is kept as text with "Collapsed" as the starting value, so the second and
        /// third description areas stay hidden until a caller assigns another value.
        /// </summary>
        private string _DescriptionTwo_Visibility = "Collapsed";
        private string _DescriptionThree_Visibility = "Collapsed";

        [JsonIgnore]
        public string ButtonText_Two
        {
            get
            {
                if (string.IsNullOrEmpty(_ButtonText_Two))
                {
                    _ButtonText_Two = string.Empty;
                }
                return _ButtonText_Two;
            }
            set
            {
                _ButtonText_Two = value;
                this.OnPropertyChanged(() => this.ButtonText_Two);
            }
        }

        [JsonIgnore]
        public string DescriptionTwo_Visibility
        {
            get
            {
                return this._DescriptionTwo_Visibility;
            }
            set
            {
                this._DescriptionTwo_Visibility = value;
                this.OnPropertyChanged(() => this.DescriptionTwo_Visibility);
            }
        }

        private string _ButtonText_Three;

        [JsonIgnore]
        public string ButtonText_Three
        {
            get
            {
                if (string.IsNullOrEmpty(_ButtonText_Three))
                {
                    _ButtonText_Three = string.Empty;
                }
                return _ButtonText_Three;
            }
            set
            {
                _ButtonText_Three = value;
                this.OnPropertyChanged(() => this.ButtonText_Three);
            }
        }

        private string _Site_name_one;

        /// <summary>
        /// Exported under its own name and not trimmed, unlike the connection and user names.
        /// </summary>
        public string Site_Name_One
        {
            get
            {
                if (string.IsNullOrEmpty(_Site_name_one))
                {
                    _Site_name_one = string.Empty;
                }
                return _Site_name_one;
            }
            set
            {
                _Site_name_one = value;
                this.OnPropertyChanged(() => this.Site_Name_One);
            }
        }
        private string _Site_name_two;

        public string Site_Name_Two
        {
            get
            {
                if (string.IsNullOrEmpty(_Site_name_two))
                {
                    _Site_name_two = string.Empty;
                }
                return _Site_name_two;
            }
            set
            {
                _Site_name_two = value;
                this.OnPropertyChanged(() => this.Site_Name_Two);
            }
        }

        [JsonIgnore]
        public string DescriptionThree_Visibility
        {
            get
            {
                return this._DescriptionThree_Visibility;
            }
            set
            {
                this._DescriptionThree_Visibility = value;
                this.OnPropertyChanged(() => this.DescriptionThree_Visibility);
            }
        }

        private string _descriptionOne;

        [JsonIgnore]
        public string DescriptionOne
        {
            get
            {
                if (string.IsNullOrEmpty(_descriptionOne))
                {
                    _descriptionOne = string.Empty;
                }
                return _descriptionOne;
            }
            set
            {
                _descriptionOne = value;
                this.OnPropertyChanged(() => this.DescriptionOne);
            }
        }

        private string _descriptionTwo;

        [JsonIgnore]
        public string DescriptionTwo
        {
            get
            {
                if (string.IsNullOrEmpty(_descriptionTwo))
                {
                    _descriptionTwo = string.Empty;
                }
                return _descriptionTwo;
            }
            set
            {
                _descriptionTwo = value;
                this.OnPropertyChanged(() => this.DescriptionTwo);
            }
        }

        private object _content;

        /// <summary>
        /// Ignored by both XML and JSON, so Clone never copies it and a clone starts with Content
        /// set to null.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public object Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
                this.OnPropertyChanged(() => this.Content);
            }
        }

        private object _tag;

        /// <summary>
        /// Only JSON-ignored, so unlike Content it still takes part in the XML serialization that
        /// Clone uses.
        /// </summary>
        [JsonIgnore]
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
                this.OnPropertyChanged(() => this.Tag);
            }
        }

        private string _regionControlName;

        /// <summary>
        /// Sent as the event Tag by ControlClickAction. An empty value is still sent, as "".
        /// </summary>
        [JsonIgnore]
        public string RegionControlName
        {
            get
            {
                if (string.IsNullOrEmpty(_regionControlName))
                {
                    _regionControlName = string.Empty;
                }

                return _regionControlName;
            }
            set
            {
                _regionControlName = value;
                this.OnPropertyChanged(() => this.RegionControlName);
            }
        }

        private string _image;

        /// <summary>
        /// Holds a relative image path; IconName turns it into an Image element on each read.
        /// </summary>
        [JsonIgnore]
        public string Image
        {
            get
            {
                if (string.IsNullOrEmpty(_image))
                {
                    _image = string.Empty;
                }
                return _image;
            }
            set
            {
                _image = value;
                this.OnPropertyChanged(() => this.Image);
            }
        }

        private Image _iconName;

        [JsonIgnore]
        [XmlIgnore]
        public Image IconName
        {
            get
            {
                // While Image is non-empty, every read builds a new Image with a BitmapImage from
                // that path as a relative Uri and overwrites the field. A value given to the
                // setter is therefore returned only while Image is empty, and with neither set the
                // result is null. An absolute URI string in Image makes the Uri constructor throw
                // on read.
                if (!string.IsNullOrEmpty(this.Image))
                {
                    _iconName = new Image
                    {
                        Source = new BitmapImage(new Uri(this.Image, UriKind.Relative))
                    };
                }
                return _iconName;
            }
            set
            {
                _iconName = value;
                this.OnPropertyChanged(() => this.IconName);
            }
        }
        private bool _isCloud;

        /// <summary>
        /// A plain JSON-ignored flag whose setter notifies bindings.
        /// </summary>
        [JsonIgnore]
        public bool IsCloud
        {
            get
            {
                return _isCloud;
            }
            set
            {
                _isCloud = value;
                this.OnPropertyChanged(() => this.IsCloud);
            }
        }
        private bool _has_UnsavedData;

        /// <summary>
        /// Like IsCloud, a JSON-ignored flag with a notifying setter; nothing in this class sets
        /// it.
        /// </summary>
        [JsonIgnore]
        public bool Has_UnsavedData
        {
            get
            {
                return _has_UnsavedData;
            }
            set
            {
                _has_UnsavedData = value;
                this.OnPropertyChanged(() => this.Has_UnsavedData);
            }
        }

        private string _SoftwareTypes;

        [JsonIgnore]
        public string SoftwareTypes
        {
            get
            {
                if (string.IsNullOrEmpty(_SoftwareTypes))
                {
                    _SoftwareTypes = string.Empty;
                }
                return _SoftwareTypes;
            }
            set
            {
                _SoftwareTypes = value;
                this.OnPropertyChanged(() => this.SoftwareTypes);
            }
        }

        #region TreeViewBind

        private DelegateCommand<object> _controlClickCommand;

        [JsonIgnore]
        public DelegateCommand<object> ControlClickCommand
        {
            // Created on first read and reused afterwards, so every binding shares one command
            // instance, which runs ControlClickAction.
            get
            {
                if (_controlClickCommand == null)
                    _controlClickCommand = new DelegateCommand<object>(ControlClickAction);
                return _controlClickCommand;
            }
        }

        private TestPlan _parent;

        /// <summary>
        /// Setting a parent does not add this node to the parent's Children; callers have to link
        /// both directions themselves. It is JSON-ignored but not XML-ignored.
        /// </summary>
        [JsonIgnore]
        public TestPlan Parent
        {
            get { return this._parent; }
            set
            {
                this._parent = value;
                this.OnPropertyChanged(() => this.Parent);
            }
        }

        /// <summary>
        /// Initialized eagerly, and the getter recreates it if null was assigned, so HasChildren
        /// and callers can always read Count.
        /// </summary>
        private TestPlan_Collection _children = new TestPlan_Collection();

        [XmlIgnore, JsonIgnore]
        public TestPlan_Collection Children
        {
            get
            {
                if (_children == null)
                {
                    _children = new TestPlan_Collection();
                }
                return _children;
            }
            set
            {
                _children = value;
                this.OnPropertyChanged(() => this.Children);
            }
        }

        /// <summary>
        /// Derived from Parent on each read. Assigning Parent raises a notification only for
        /// Parent, not for this property.
        /// </summary>
        [JsonIgnore]
        public bool HasParent
        {
            get
            {

                if (this.Parent != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reads Children, which is never null, so this cannot throw. It has no change notification
        /// of its own when children are added or removed.
        /// </summary>
        [JsonIgnore]
        public bool HasChildren
        {
            get
            {
                if (this.Children.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion TreeViewBind

        #region ListViewBind

        private string _connection_name_one;

        /// <summary>
        /// Exported as "Connection One", null-safe and trimmed on read. The BIModel setter
        /// overwrites it whenever a non-null model is assigned.
        /// </summary>
        [JsonProperty("Connection One")]
        public string Connection_One
        {
            get
            {
                if (string.IsNullOrEmpty(_connection_name_one))
                {
                    _connection_name_one = string.Empty;
                }
                return _connection_name_one.Trim();
            }
            set
            {
                _connection_name_one = value;
                this.OnPropertyChanged(() => this.Connection_One);
            }
        }

        private string _connection_name_two;

        [JsonProperty("Connection Two")]
        public string Connection_Two
        {
            get
            {
                if (string.IsNullOrEmpty(_connection_name_two))
                {
                    _connection_name_two = string.Empty;
                }
                return _connection_name_two.Trim();
            }
            set
            {
                _connection_name_two = value;
                this.OnPropertyChanged(() => this.Connection_Two);
            }
        }

        private string _user_name_one;

        /// <summary>
        /// Exported as "User One". The BIModel setter fills it from the model's ActualUserName.
        /// </summary>
        [JsonProperty("User One")]
        public string User_One
        {
            get
            {
                if (string.IsNullOrEmpty(_user_name_one))
                {
                    _user_name_one = string.Empty;
                }
                return _user_name_one.Trim();
            }
            set
            {
                _user_name_one = value;
                this.OnPropertyChanged(() => this.User_One);
            }
        }

        private string _user_name_two;

        [JsonProperty("User Two")]
        public string User_Two
        {
            get
            {
                if (string.IsNullOrEmpty(_user_name_two))
                {
                    _user_name_two = string.Empty;
                }
                return _user_name_two.Trim();
            }
            set
            {
                _user_name_two = value;
                this.OnPropertyChanged(() => this.User_Two);
            }
        }

        private string _db_connection_name;

        /// <summary>
        /// Exported as "DB Connection". The DBModel setter keeps it in step with the assigned
        /// model's Name.
        /// </summary>
        [JsonProperty("DB Connection")]
        public string DB_Connection
        {
            get
            {
                if (string.IsNullOrEmpty(_db_connection_name))
                {
                    _db_connection_name = string.Empty;
                }
                return _db_connection_name.Trim();
            }
            set
            {
                _db_connection_name = value;
                this.OnPropertyChanged(() => this.DB_Connection);
            }
        }

        private string _db_user_name;

        [JsonProperty("DB User")]
        public string DB_User
        {
            get
            {
                if (string.IsNullOrEmpty(_db_user_name))
                {
                    _db_user_name = string.Empty;
                }
                return _db_user_name.Trim();
            }
            set
            {
                _db_user_name = value;
                this.OnPropertyChanged(() => this.DB_User);
            }
        }
        private BIModel _bIModel;

        /// <summary>
        /// Unlike DBModel and BIModelTwo, this model is not JSON-ignored, so it is exported with
        /// the plan. The getter creates an empty BIModel when none is set, so reading never returns
        /// null.
        /// </summary>
        public BIModel BIModel
        {
            get
            {
                if (_bIModel == null)
                {
                    _bIModel = new BIModel();
                }
                return _bIModel;
            }
            set
            {
                _bIModel = value;
                // A non-null model copies its Name and ActualUserName into Connection_One and
                // User_One, whose notifications fire before BIModel's. A null model leaves those
                // strings unchanged.
                if (value != null)
                {
                    this.Connection_One = value.Name;
                    this.User_One = value.ActualUserName;
                }
                this.OnPropertyChanged(() => this.BIModel);
            }
        }
        private DBModel _dBModel;

        [JsonIgnore]
        public DBModel DBModel
        {
            // Lazily creates an empty DBModel on read, so Clone and serializeDBModel can call
            // GetType and Clone on it without a null check.
            get
            {
                if (_dBModel == null)
                {
                    _dBModel = new DBModel();
                }
                return _dBModel;
            }
            set
            {
                _dBModel = value;
                // A non-null model copies its Name and Display_name into DB_Connection and
                // DB_User. Clone relies on the null path leaving those two strings as they are
                // while the model is detached.
                if (value != null)
                {
                    this.DB_Connection = value.Name;
                    this.DB_User = value.Display_name;
                }
                this.OnPropertyChanged(() => this.DBModel);
            }
        }
        private BIModel _bIModelTwo;

        [JsonIgnore]
        public BIModel BIModelTwo
        {
            // Same lazy creation as BIModel, but this one feeds the second connection and user
            // pair and is kept out of the JSON.
            get
            {
                if (_bIModelTwo == null)
                {
                    _bIModelTwo = new BIModel();
                }
                return _bIModelTwo;
            }
            set
            {
                _bIModelTwo = value;
                if (value != null)
                {
                    this.Connection_Two = value.Name;
                    this.User_Two = value.ActualUserName;
                }
                this.OnPropertyChanged(() => this.BIModelTwo);
            }
        }
        [JsonIgnore]
        private bool _isNew = true;

        /// <summary>
        /// Starts as true for every new instance; nothing in this class sets it back.
        /// </summary>
        [JsonIgnore]
        public bool IsNew
        {
            get
            {
                return this._isNew;
            }
            set
            {
                this._isNew = value;
                this.OnPropertyChanged(() => this.IsNew);
            }
        }

        private DateTime _createdDate;

        /// <summary>
        /// Reads as DateTime.MinValue until assigned, as do Run_Time and ModifiedDate.
        /// </summary>
        [JsonIgnore]
        public DateTime CreatedDate
        {
            get
            {
                return this._createdDate;
            }
            set
            {
                this._createdDate = value;
                this.OnPropertyChanged(() => this.CreatedDate);
            }
        }

        private DateTime _run_time;

        [JsonIgnore]
        public DateTime Run_Time
        {
            get
            {
                return this._run_time;
            }
            set
            {
                this._run_time = value;
                this.OnPropertyChanged(() => this.Run_Time);
            }
        }

        private DateTime _modifiedDate;

        [JsonIgnore]
        public DateTime ModifiedDate
        {
            get
            {
                return this._modifiedDate;
            }
            set
            {
                this._modifiedDate = value;
                this.OnPropertyChanged(() => this.ModifiedDate);
            }
        }

        private string _owner;

        /// <summary>
        /// Owner, Owner_Created and Owner_updated are JSON-ignored strings that read as "" when
        /// unset.
        /// </summary>
        [JsonIgnore]
        public string Owner
        {
            get
            {
                if (string.IsNullOrEmpty(_owner))
                {
                    _owner = string.Empty;
                }
                return _owner;
            }
            set
            {
                _owner = value;
                this.OnPropertyChanged(() => this.Owner);
            }
        }

        private string _owner_Created;

        [JsonIgnore]
        public string Owner_Created
        {
            get
            {
                if (string.IsNullOrEmpty(_owner_Created))
                {
                    _owner_Created = string.Empty;
                }
                return _owner_Created;
            }
            set
            {
                _owner_Created = value;
                this.OnPropertyChanged(() => this.Owner_Created);
            }
        }

        private string _owner_updated;

        [JsonIgnore]
        public string Owner_updated
        {
            get
            {
                if (string.IsNullOrEmpty(_owner_updated))
                {
                    _owner_updated = string.Empty;
                }
                return _owner_updated;
            }
            set
            {
                _owner_updated = value;
                this.OnPropertyChanged(() => this.Owner_updated);
            }
        }

        private string _tooltip;

        [JsonIgnore]
        public string ToolTip
        {
            get
            {
                if (string.IsNullOrEmpty(_tooltip))
                {
                    _tooltip = string.Empty;
                }
                return _tooltip;
            }
            set
            {
                _tooltip = value;
                this.OnPropertyChanged(() => this.ToolTip);
            }
        }

        private string _settings;
        /// <summary>
        /// Exported under its own name and returned untrimmed, so stored settings text keeps its
        /// exact whitespace.
        /// </summary>
        public string Settings
        {
            get
            {
                if (string.IsNullOrEmpty(_settings))
                {
                    _settings = string.Empty;
                }
                return _settings;
            }
            set
            {
                _settings = value;
                this.OnPropertyChanged(() => this.Settings);
            }
        }
        #endregion ListViewBind

        #region ContextMenu

        /// <summary>
        /// Starts as an empty collection. BuildContextMenu replaces it with a new one on each call.
        /// </summary>
        private MenuItemCollection _contextMenuCollection = new MenuItemCollection();

        [XmlIgnore, JsonIgnore]
        public MenuItemCollection ContextMenuCollection
        {
            get
            {
                return _contextMenuCollection;
            }
            // Unlike most setters here, this one raises no change notification.
            set
            {
                _contextMenuCollection = value;
            }
        }

        #endregion ContextMenu

        #region TestPlan_Type

        private string _TestPlan_type;
        [JsonProperty("TestPlan Type")]
        public string TestPlan_type
        {
            // Recomputed from TestType on every read and exported as "TestPlan Type". With no
            // setter it is not read back from JSON, so TestType itself carries the value in.
            get
            {
                _TestPlan_type = this.TestType.ToString();
                return _TestPlan_type;
            }
        }

        private TPType _testType;
        /// <summary>
        /// Drives TestPlan_type and decides which items BuildContextMenu creates.
        /// </summary>
        public TPType TestType
        {
            get
            {
                return this._testType;
            }
            set
            {
                this._testType = value;
                this.OnPropertyChanged(() => this.TestType);
            }
        }

        private string _bIFolderSelection;

        [JsonIgnore]
        public string BIFolderSelection
        {
            get
            {
                if (string.IsNullOrEmpty(_bIFolderSelection))
                {
                    _bIFolderSelection = string.Empty;
                }
                return _bIFolderSelection;
            }
            set
            {
                _bIFolderSelection = value;
                this.OnPropertyChanged(() => this.BIFolderSelection);
            }
        }

        #endregion TestPlan_Type

        /// <summary>
        /// The command parameter is ignored. The handler raises a change event with this node as
        /// sender, RegionControlName as Tag and EventArgType.Control as type, and leaves all
        /// handling to subscribers.
        /// </summary>
        private void ControlClickAction(object item)
        {
            EventsHandler.RaiseOnChange(this, new CommonEventArgs() { Tag = this.RegionControlName, TypeId = EventArgType.Control });
        }

        public string TestCase_Json
        {
            // Null-safe and trimmed on read like the other text fields. Its backing field is
            // declared after the property.
            get
            {
                if (string.IsNullOrEmpty(_testcase_json))
                {
                    _testcase_json = string.Empty;
                }
                return _testcase_json.Trim();
            }
            set
            {
                _testcase_json = value;
                this.OnPropertyChanged(() => this.TestCase_Json);
            }
        }
        private string _testcase_json;

        /// <summary>Hands the plan to the application's save.</summary>
        public void Save()
        {
            // Only raises the save event, with this node as sender and empty arguments. Whatever
            // persistence happens is done by the event's subscribers.
            Selvivik.Common.Events.EventsHandler.RaiseOnSave(this, new Selvivik.Common.Events.CommonEventArgs());
        }

        /// <summary>
        /// Not JSON-ignored, so the flag is exported with the plan.
        /// </summary>
        public bool IsStressRun
        {
            get
            {
                return this._isStressRun;
            }
            set
            {
                this._isStressRun = value;
                this.OnPropertyChanged(() => this.IsStressRun);
            }
        }

        private bool _isStressRun;


        /// <summary>
        /// Copies the node through an XML round trip. The DB model is cloned separately by concrete
        /// type and detached from this instance during serialization. The finally block puts the
        /// original model back on this instance whether or not serialization succeeded.
        /// </summary>
        public TestPlan Clone()
        {
            TestPlan clone = null;
            // Reading DBModel already creates an empty model if none was set, so originalDbModel
            // is never null here.
            DBModel originalDbModel = this.DBModel;
            try
            {
                // If reading the model's Id throws, the catch below skips all remaining steps and
                // the method returns null.
                var _ = this.DBModel.Id;
                // The model copy is made before detaching, because the serialized data will not
                // carry this instance's model.
                var dbModel = this.serializeDBModel();
                // Going through the setter with null leaves DB_Connection and DB_User unchanged,
                // so those names still travel in the XML.
                this.DBModel = null;
                // The round trip copies the XML-serializable properties. XmlIgnore members such as
                // Children, Content, IconName and ContextMenuCollection come back at their
                // defaults in the clone.
                var serializedData = XmlHelper.Serialize(this);
                clone = XmlHelper.Deserialize<TestPlan>(serializedData);
                // Assigning through the setter also refreshes the clone's DB_Connection and
                // DB_User from the copied model's Name and Display_name.
                clone.DBModel = dbModel;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Restores the original model on this instance, whether or not serialization
                // succeeded.
                this.DBModel = originalDbModel;
            }
            // Null if any step in the try block threw, because the catch discards the exception,
            // so callers must check the result.
            return clone;
        }

        /// <summary>
        /// Copies DBModel by exact runtime type. A plain DBModel, an ETLDBModel or a
        /// WorkschemaModel each calls its own Clone, and the casts make the call bind to the
        /// derived type's method. Any other runtime type gives a new empty DBModel. Returning
        /// dynamic lets Clone assign the result to the DBModel property with the conversion checked
        /// at run time.
        /// </summary>
        private dynamic serializeDBModel()
        {
            object cloneObj = new DBModel();

            if (this.DBModel.GetType() == typeof(DBModel))
            {
                cloneObj = this.DBModel.Clone();
            }
            else if (this.DBModel.GetType() == typeof(ETLDBModel))
            {
                ETLDBModel ETLDBModel = (ETLDBModel)this.DBModel;
                cloneObj = ETLDBModel.Clone();
            }
            else if (this.DBModel.GetType() == typeof(WorkschemaModel))
            {
                WorkschemaModel WorkschemaModel = (WorkschemaModel)this.DBModel;
                cloneObj = WorkschemaModel.Clone();
            }
            return cloneObj;
        }
        #region IDisposable Members

        //Implement IDisposable.
        //Do not make this method virtual.
        //A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
            }
            disposed = true;
            // Forwards disposing to SelvivikViewModelBase.Dispose(bool) on both the explicit path
            // and the finalizer path.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set by Dispose(bool) and read there before its empty body.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Builds a new collection on each call from TestType. TestPlan nodes get Add and Refresh;
        /// TestCase nodes get View, Duplicate, a separator and Remove. Every other type gets an
        /// empty collection, which still replaces the previous menu.
        /// </summary>
        public void BuildContextMenu()
        {
            MenuItemCollection _MenuItemCollection = new MenuItemCollection();
            // Every item uses this same relative resource path for its icon.
            string imageUri = "/Selvivik.Controls;component/Resources/Icons/sample.png";
            if (this.TestType == TPType.TestPlan)
            {
                // Each item gets its own Image because a WPF element can have only one parent in
                // the visual tree, so a single Image cannot be shared across menu items.
                Telerik.Windows.Controls.RadMenuItem _MenuItemAdd = new Telerik.Windows.Controls.RadMenuItem()
                {
                    Name = "Add",
                    Header = "Add",
                    Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(imageUri, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15,
                    },
                };
                Telerik.Windows.Controls.RadMenuItem _MenuItemRefresh = new Telerik.Windows.Controls.RadMenuItem()
                {
                    Name = "Refresh",
                    Header = "Refresh",
                    Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(imageUri, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15,
                    },
                };
                _MenuItemCollection.Add(_MenuItemAdd);
                _MenuItemCollection.Add(_MenuItemRefresh);
            }
            else if (this.TestType == TPType.TestCase)
            {
                Telerik.Windows.Controls.RadMenuItem _MenuItemView = new Telerik.Windows.Controls.RadMenuItem()
                {
                    Name = "View",
                    Header = "View",
                    Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(imageUri, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15,
                    },
                };

                _MenuItemCollection.Add(_MenuItemView);
                Telerik.Windows.Controls.RadMenuItem _MenuItemduplicate = new Telerik.Windows.Controls.RadMenuItem()
                {
                    Name = "Duplicate",
                    Header = "Duplicate",
                    Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(imageUri, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15,
                    },
                };
                _MenuItemCollection.Add(_MenuItemduplicate);
                // The separator sets Remove apart from View and Duplicate.
                _MenuItemCollection.Add(new Telerik.Windows.Controls.RadMenuItem() { IsSeparator = true });
                Telerik.Windows.Controls.RadMenuItem _MenuItemremove = new Telerik.Windows.Controls.RadMenuItem()
                {
                    Name = "Remove",
                    Header = "Remove",
                    Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(imageUri, UriKind.Relative)),
                        Margin = new Thickness(0, 0, 6, 0),
                        Height = 15,
                        Width = 15,
                    },
                };
                _MenuItemCollection.Add(_MenuItemremove);
            }
            // Assigned only after all items are built, so the property never exposes a half-filled
            // collection.
            ContextMenuCollection = _MenuItemCollection;
        }

        public MenuItemCollection GetContextMenuItems()
        {
            // Rebuilds before returning, so the items always reflect the current TestType, and the
            // items from any earlier call are no longer in ContextMenuCollection.
            this.BuildContextMenu();
            return ContextMenuCollection;
        }

        #endregion

        private object _testplan_settings;

        /// <summary>
        /// An untyped slot whose setter raises no change notification, so bindings do not see
        /// replacements.
        /// </summary>
        public object TestPlanSettings
        {
            get
            {
                return _testplan_settings;
            }
            set
            {
                _testplan_settings = value;
            }
        }

        private string _Adv_Settings;

        /// <summary>
        /// Reads as "" when unset and is returned untrimmed, like Settings.
        /// </summary>
        public string Adv_Settings
        {
            get
            {
                if (string.IsNullOrEmpty(_Adv_Settings))
                {
                    _Adv_Settings = string.Empty;
                }
                return _Adv_Settings;
            }
            set
            {
                _Adv_Settings = value;
                this.OnPropertyChanged(() => this.Adv_Settings);
            }
        }
    }
}
