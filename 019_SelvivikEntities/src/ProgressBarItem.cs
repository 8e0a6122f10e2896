/*
 * Holds bindable state for one item: its ids, display text and tag,
 * enabled/selected/busy/dirty/new/saved/initialized flags, Next and Back visibilities, a progress
 * value, a TPType, and the UserControl, command and parameters tied to it. Each setter stores the
 * value and then reports it through OnPropertyChanged, inherited from SelvivikViewModelBase. Most
 * string getters hand back string.Empty instead of null, and Parameters is created on first read.
 * Selecting the item also changes its look, because IsSelected's setter sets Height and
 * HeaderBackground. Clone copies the item by serializing it with XmlHelper and deserializing a new
 * ProgressBarItem, so the copy holds only what that round trip carries.
 */
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    public partial class ProgressBarItem : SelvivikViewModelBase
    {
        private int _id;
        private int _tab_id;
        private string _Job_Id;
        private string _Tc_Type;
        private string _text;
        private string _tag;
        private bool _isEnabled = true;
        /// <summary>
        /// Height 27 and this background are the unselected pair, and IsSelected's setter restores
        /// exactly these values when set to false, so a fresh item looks the same as a deselected
        /// one.
        /// </summary>
        private int _height = 27;
        private string _headerBackground = "#FFF3F3F4";
        private bool _isSelected = false;
        private string _visualStateName;
        private System.Windows.Controls.UserControl _control;
        private Visibility _next;
        private Visibility _back;
        private bool _isBusy;
        private bool _isDirty;
        private bool _isNew;
        private bool _isinitialized;
        private double _progress;
        /// <summary>
        /// New items start as TPType.Dashboard unless a caller or deserialization assigns another
        /// value.
        /// </summary>
        private TPType _tPType = TPType.Dashboard;
        private ParametersCollection _parameters;
        private string _navigateToName;
        private bool _isSaved;
        /// <summary>
        /// Starts true, unlike the other flags, which start false.
        /// </summary>
        private bool _Is_MainControl = true;
        private bool _Is_ReopenTc;

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // Like every setter in this class, it does not compare against the old value, so
                // assigning the same value notifies again.
                OnPropertyChanged(() => Id);
            }
        }
        public int Tab_id
        {
            get { return _tab_id; }
            set
            {
                _tab_id = value;
                OnPropertyChanged(() => Tab_id);
            }
        }
        public string Job_Id
        {
            get { return   _Job_Id; }
            set
            {
                _Job_Id = value;
                OnPropertyChanged(() => Job_Id);
            }
        }
       
        public string Tc_Type
        {
            get { return _Tc_Type; }
            set
            {
                _Tc_Type = value;
                OnPropertyChanged(() => Tc_Type);
            }
        }
        public string Text
        {
            get
            {
                // A null or empty backing value is replaced by string.Empty and stored, so readers
                // never get null; this substitution raises no change notification.
                if (string.IsNullOrEmpty(_text))
                {
                    _text = string.Empty;
                }
                return _text;
            }
            set
            {
                _text = value;
                OnPropertyChanged(() => Text);
            }
        }
        public string Tag
        {
            get
            {
                if (string.IsNullOrEmpty(_tag))
                {
                    _tag = string.Empty;
                }
                return _tag;
            }
            set
            {
                _tag = value;
                OnPropertyChanged(() => Tag);
            }
        }
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }
        public int Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnPropertyChanged(() => Height);
            }
        }
        public string HeaderBackground
        {
            get { return _headerBackground; }
            set
            {
                _headerBackground = value;
                OnPropertyChanged(() => HeaderBackground);
            }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged(() => IsSelected);
                // Selection drives the visual state: true gives Height 35 and background
                // "#D9D9D9", false gives 27 and "#FFF3F3F4". The IsSelected notification is raised
                // before these two setters run, so listeners see the new selection before the
                // height and colour update. Any Height or HeaderBackground set directly is
                // overwritten the next time IsSelected is assigned, even if the value is
                // unchanged.
                if (value)
                {
                    Height = 35;
                    HeaderBackground = "#D9D9D9";
                }
                else
                {
                    Height = 27;
                    HeaderBackground = "#FFF3F3F4";
                }
            }
        }
        /// <summary>
        /// Marked XmlIgnore and JsonIgnore, so XmlSerializer and Json.NET leave it out; a
        /// serialized copy gets no command.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public ICommand Command { get; set; }

        public string VisualStateName
        {
            get
            {
                if (string.IsNullOrEmpty(_visualStateName))
                {
                    _visualStateName = string.Empty;
                }
                return _visualStateName;
            }
            set
            {
                _visualStateName = value;
                OnPropertyChanged(() => VisualStateName);
            }
        }
        /// <summary>
        /// The attached view is excluded from XML and JSON serialization, so a copy made through a
        /// serialization round trip has no control.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Windows.Controls.UserControl Control
        {
            get { return _control; }
            set
            {
                _control = value;
                OnPropertyChanged(() => Control);
            }
        }
        public Visibility Next
        {
            get { return _next; }
            set
            {
                _next = value;
                OnPropertyChanged(() => Next);
            }
        }
        public Visibility Back
        {
            get { return _back; }
            set
            {
                _back = value;
                OnPropertyChanged(() => Back);
            }
        }
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
            }
        }
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                OnPropertyChanged(() => IsDirty);
            }
        }
        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                _isNew = value;
                OnPropertyChanged(() => IsNew);
            }
        }
        public bool Isinitialized
        {
            get { return _isinitialized; }
            set
            {
                _isinitialized = value;
                OnPropertyChanged(() => Isinitialized);
            }
        }
        public double Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                OnPropertyChanged(() => Progress);
            }
        }
        public TPType TPType
        {
            get { return _tPType; }
            set
            {
                _tPType = value;
                OnPropertyChanged(() => TPType);
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public ParametersCollection Parameters
        {
            get
            {
                // Created lazily on first read without a notification; setting null makes the next
                // read return a new empty collection instead of null.
                if (_parameters == null)
                {
                    _parameters = new ParametersCollection();
                }
                return _parameters;
            }
            set
            {
                _parameters = value;
                OnPropertyChanged(() => Parameters);
            }
        }
        /// <summary>
        /// Excluded from serialization like Command and Control, and normalized to string.Empty
        /// when null or empty.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string NavigateToName
        {
            get
            {
                if (string.IsNullOrEmpty(_navigateToName))
                {
                    _navigateToName = string.Empty;
                }
                return _navigateToName;
            }
            set
            {
                _navigateToName = value;
                OnPropertyChanged(() => NavigateToName);
            }
        }
        public bool IsSaved
        {
            get
            {
                return _isSaved;
            }
            set
            {
                _isSaved = value;
                OnPropertyChanged(() => IsSaved);
            }
        }
        public bool Is_MainControl
        {
            get { return _Is_MainControl; }
            set
            {
                _Is_MainControl = value;
                OnPropertyChanged(() => Is_MainControl);
            }
        }
        public bool Is_ReopenTc
        {
            get { return _Is_ReopenTc; }
            set
            {
                _Is_ReopenTc = value;
                OnPropertyChanged(() => Is_ReopenTc);
            }
        }
        /// <summary>
        /// Returns a new instance built by serializing this item to a string and deserializing it,
        /// so the copy shares no references with this one. Members that the serializer skips come
        /// back at their field defaults, and the deserializer's calls to setters such as IsSelected
        /// can again set Height and HeaderBackground on the copy.
        /// </summary>
        public Object Clone()
        {
            var serilizeString = XmlHelper.Serialize(this);
            var newProgressbar = XmlHelper.Deserialize<ProgressBarItem>(serilizeString);
            return newProgressbar;
        }
    }
}
