/*
 * Describes one object attached to a test suite for a given run: its ids, whether it is the latest
 * entry, an XML content string, revision, reference, name, path, object type, rule tool and rule
 * type, audit dates and owners, and view, data source and column counts. It derives from
 * SelvivikViewModelBase, and each setter stores the value and raises a change notification through
 * OnPropertyChanged, even when the value is unchanged. Several string getters replace null with an
 * empty string, and a new instance starts flagged as latest with preset enum-based defaults.
 */
using System;

namespace Selvivik.Entities
{
    public class TestSuiteMetadata : SelvivikViewModelBase
    {
        /// <summary>
        /// The int ids default to zero until set; nothing here checks that they refer to existing
        /// records.
        /// </summary>
        private int _ts_obj_id;
        private int _ts_id;
        private int _ts_run_id;
        /// <summary>
        /// A new instance starts with is_latest true and keeps it until set to false.
        /// </summary>
        private bool _is_latest = true;
        /// <summary>
        /// The rule tool and rule type are stored as the text that the enum member's ToString
        /// returns, not as the enum; their setters accept any string, so the value need not match a
        /// member name.
        /// </summary>
        private string _rule_bitool = BISoftware.OBIEE.ToString();
        private string _rule_type = RuleType.StyleCheck.ToString();
        private int _metadata_obj_id;
        private string _Content_XML;
        private string _obj_revision;
        private string _obj_ref;
        private bool _active_flag;
        private string _name;
        private string _path;
        /// <summary>
        /// Defaults to TableauWorkbook until set.
        /// </summary>
        private BIModelType _object_type = BIModelType.TableauWorkbook;
        private DateTime? _createdDate;
        private DateTime? _modifiedDate;
        private string _owner_Created;
        private string _owner_updated;
        private int _viewCount;
        private int _DSCount;
        private int _ColumnCount;

        public int ts_obj_Id
        {
            get
            {
                return _ts_obj_id;
            }
            set
            {
                _ts_obj_id = value;
                OnPropertyChanged(() => ts_obj_Id);
            }
        }


        public int ts_Id
        {
            get
            {
                return _ts_id;
            }
            set
            {
                _ts_id = value;
                OnPropertyChanged(() => ts_Id);
            }
        }
        public int ts_run_id
        {
            get
            {
                return _ts_run_id;
            }
            set
            {
                _ts_run_id = value;
                OnPropertyChanged(() => ts_run_id);
            }
        }
        public bool is_latest
        {
            get
            {
                return _is_latest;
            }
            set
            {
                _is_latest = value;
                OnPropertyChanged(() => is_latest);
            }
        }
        public int metadata_obj_Id
        {
            get
            {
                return _metadata_obj_id;
            }
            set
            {
                _metadata_obj_id = value;
                OnPropertyChanged(() => metadata_obj_Id);
            }
        }
        /// <summary>
        /// The getter turns null into an empty string and stores it, so readers get an empty string
        /// rather than null when no XML was set.
        /// </summary>
        public string Content_XML
        {
            get
            {
                if (string.IsNullOrEmpty(_Content_XML))
                    _Content_XML = string.Empty;
                return _Content_XML;
            }
            set
            {
                _Content_XML = value;
                OnPropertyChanged(() => Content_XML);
            }
        }
        /// <summary>
        /// Same null-to-empty rule as Content_XML; the revision is kept as text, not as a number.
        /// </summary>
        public string OBJ_Revision
        {
            get
            {
                if (string.IsNullOrEmpty(_obj_revision))
                    _obj_revision = string.Empty;
                return _obj_revision;
            }
            set
            {
                _obj_revision = value;
                OnPropertyChanged(() => OBJ_Revision);
            }
        }
        /// <summary>
        /// Unlike obj_Name and obj_Path, this getter returns null when nothing was set.
        /// </summary>
        public string Obj_ref
        {
            get
            {
                return _obj_ref;
            }
            set
            {
                _obj_ref = value;
                OnPropertyChanged(() => Obj_ref);
            }
        }
        /// <summary>
        /// Defaults to false, while is_latest defaults to true.
        /// </summary>
        public bool Active_flag
        {
            get
            {
                return _active_flag;
            }
            set
            {
                _active_flag = value;
                OnPropertyChanged(() => Active_flag);
            }
        }
        /// <summary>
        /// The getter stores string.Empty when the field is null or empty, so obj_Name and obj_Path
        /// never read as null.
        /// </summary>
        public string obj_Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                    _name = string.Empty;
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => obj_Name);
            }
        }
        public string obj_Path
        {
            get
            {
                if (string.IsNullOrEmpty(_path))
                    _path = string.Empty;
                return _path;
            }
            set
            {
                _path = value;
                OnPropertyChanged(() => obj_Path);
            }
        }
        public BIModelType Object_Type
        {
            get
            {
                return _object_type;
            }
            set
            {
                _object_type = value;
                OnPropertyChanged(() => Object_Type);
            }
        }
        /// <summary>
        /// This getter passes a null set through unchanged, unlike the other string getters with a
        /// fallback; only a new instance gets the StyleCheck text.
        /// </summary>
        public string Rule_type
        {
            get
            {
                return _rule_type;
            }
            set
            {
                _rule_type = value;
                OnPropertyChanged(() => Rule_type);
            }
        }
        public string Rule_bitool
        {
            get
            {
                return _rule_bitool;
            }
            set
            {
                _rule_bitool = value;
                OnPropertyChanged(() => Rule_bitool);
            }
        }
        /// <summary>
        /// The dates are nullable and returned as stored, so null stays null.
        /// </summary>
        public DateTime? CreatedDate
        {
            get
            {
                return _createdDate;
            }
            set
            {
                _createdDate = value;
                OnPropertyChanged(() => CreatedDate);
            }
        }
        public DateTime? ModifiedDate
        {
            get
            {
                return _modifiedDate;
            }
            set
            {
                _modifiedDate = value;
                OnPropertyChanged(() => ModifiedDate);
            }
        }
        /// <summary>
        /// Owner strings read as empty when unset or set to null.
        /// </summary>
        public string Owner_Created
        {
            get
            {
                if (string.IsNullOrEmpty(_owner_Created))
                    _owner_Created = string.Empty;
                return _owner_Created;
            }
            set
            {
                _owner_Created = value;
                OnPropertyChanged(() => Owner_Created);
            }
        }
        public string Owner_updated
        {
            get
            {
                if (string.IsNullOrEmpty(_owner_updated))
                    _owner_updated = string.Empty;
                return _owner_updated;
            }
            set
            {
                _owner_updated = value;
                OnPropertyChanged(() => Owner_updated);
            }
        }
        /// <summary>
        /// Only view, data source and column counts are kept here; there is no workbook or rule
        /// count.
        /// </summary>
        public int ViewCount
        {
            get { return _viewCount; }
            set
            {
                _viewCount = value;
                OnPropertyChanged(() => ViewCount);
            }
        }
        public int DSCount
        {
            get { return _DSCount; }
            set
            {
                _DSCount = value;
                OnPropertyChanged(() => DSCount);
            }
        }
        public int ColumnCount
        {
            get { return _ColumnCount; }
            set
            {
                _ColumnCount = value;
                OnPropertyChanged(() => ColumnCount);
            }
        }
    }
}
