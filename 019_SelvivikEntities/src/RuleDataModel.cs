/*
 * Holds one rule model record (an id, name, tables and XML text, creator and updater, created and
 * modified timestamps, and a tool label) as change-notifying properties. Every setter stores the
 * value and then calls the base class's OnPropertyChanged with a lambda naming the property. No
 * setter compares the old and new values, so assigning the same value still raises a notification.
 * The string getters other than Rule_bitool never return null, because a null field is replaced
 * with string.Empty when it is read. The class is marked serializable, so its private fields are
 * what get persisted.
 */
using System;
using System.Xml.Serialization;
using Telerik.Windows.Controls;

namespace Selvivik.Entities
{
    [Serializable]
    public class RuleDataModel : ViewModelBase
    {
        private int _Id;
        private string _Model_Name;
        private string _Model_Tables;
        private string _Model_XML;
        private string _owner_Created;
        private string _owner_updated;
        private DateTime? _createdDate;
        private DateTime? _modifiedDate;
        /// <summary>
        /// New instances start with the OBIEE member of BISoftware as text instead of null; a
        /// caller can still set any string here, including null, because this getter has no
        /// fallback.
        /// </summary>
        private string _rule_bitool = BISoftware.OBIEE.ToString();

        public int Id
        {
            get => _Id;
            set
            {
                _Id = value;
                OnPropertyChanged(() => Id);
            }
        }

        public string Rule_bitool
        {
            get => _rule_bitool;
            set
            {
                _rule_bitool = value;
                OnPropertyChanged(() => Rule_bitool);
            }
        }

        public string Model_Name
        {
            get
            {
                // IsNullOrEmpty catches both null and an already empty field; a null field is
                // rewritten in place here without raising a notification, so listeners never see
                // that change.
                if (string.IsNullOrEmpty(_Model_Name))
                {
                    _Model_Name = string.Empty;
                }

                return _Model_Name;
            }
            set
            {
                _Model_Name = value;
                OnPropertyChanged(() => Model_Name);
            }
        }

        public string Model_Tables
        {
            get
            {
                if (string.IsNullOrEmpty(_Model_Tables))
                {
                    _Model_Tables = string.Empty;
                }

                return _Model_Tables;
            }
            set
            {
                _Model_Tables = value;
                OnPropertyChanged(() => Model_Tables);
            }
        }

        public string Model_XML
        {
            get
            {
                if (string.IsNullOrEmpty(_Model_XML))
                {
                    _Model_XML = string.Empty;
                }

                return _Model_XML;
            }
            set
            {
                _Model_XML = value;
                OnPropertyChanged(() => Model_XML);
            }
        }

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
                OnPropertyChanged(() => Owner_Created);
            }
        }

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
                OnPropertyChanged(() => Owner_updated);
            }
        }

        /// <summary>
        /// Nullable, so a record can have no created timestamp; nothing in this class fills it in
        /// automatically.
        /// </summary>
        public DateTime? CreatedDate
        {
            get => _createdDate;
            set
            {
                _createdDate = value;
                OnPropertyChanged(() => CreatedDate);
            }
        }

        public DateTime? ModifiedDate
        {
            get => _modifiedDate;
            set
            {
                _modifiedDate = value;
                OnPropertyChanged(() => ModifiedDate);
            }
        }
    }
}
