/*
 * Describes one object listed in a test suite for binding: its ids, status, reference, active
 * flag, name, object type, audit dates and owners, and a selection flag. It derives from
 * SelvivikViewModelBase, and every setter stores the value and raises a change notification
 * through OnPropertyChanged, even when it is unchanged. Name and the owner strings read as empty
 * rather than null; the other reference values are returned as stored.
 */
using System;


namespace Selvivik.Entities
{
    public class TestSuiteObjects : SelvivikViewModelBase
    {
        private int _ts_obj_id;
        private int _ts_id;
        /// <summary>
        /// No initializer, so a new instance starts at the enum's zero value until Status is set.
        /// </summary>
        private TestSuiteStatus _status;
        private string _obj_ref;
        private bool _active_flag;
        private string _name;
        /// <summary>
        /// Defaults to TableauWorkbook until set.
        /// </summary>
        private BIModelType _object_type = BIModelType.TableauWorkbook;
        private DateTime? _createdDate;
        private DateTime? _modifiedDate;
        private string _owner_Created;
        private string _owner_updated;
        private bool _Is_Selected;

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
        public TestSuiteStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }
        /// <summary>
        /// This getter returns null when unset, unlike Name.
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
        /// The getter stores string.Empty when the field is null or empty, so Name never reads as
        /// null.
        /// </summary>
        public string Name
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
                OnPropertyChanged(() => Name);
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
        /// Nullable dates are returned as stored, so null stays null.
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
        /// Same null-to-empty rule as Name for both owner strings.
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
        /// A plain flag with a change notification like the others; nothing in this class reads it.
        /// </summary>
        public bool Is_Selected
        {
            get { return _Is_Selected; }
            set { _Is_Selected = value; OnPropertyChanged(() => Is_Selected); }

        }
    }
}
