/*
 * Holds one data rule's editable settings as a bindable model: id, name, description, query text,
 * an enable flag and two record-selection flags. It also gathers such rules in an observable list.
 * Each setter stores the value and then reports the change through the base class's
 * OnPropertyChanged, passing a lambda that names the property. The collection class only adds
 * constructors and a bulk Add, which append the given rule objects one by one, so each append
 * raises its own collection-change notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model
{
    public class Visual_DataRules : PowerBI.PBIVisual
    {
        public Visual_DataRules()
            : base()
        {

        }

        private int _Rule_Id;
        public int Rule_Id
        {
            get { return _Rule_Id; }
            set
            {
                _Rule_Id = value;
                OnPropertyChanged(() => Rule_Id);
            }
        }

        private string _Rule_Name;
        public string Rule_Name
        {
            get { return _Rule_Name; }
            set
            {
                _Rule_Name = value;
                OnPropertyChanged(() => Rule_Name);
            }
        }

        private string _Rule_Description;
        public string Rule_Description
        {
            get { return _Rule_Description; }
            set
            {
                _Rule_Description = value;
                OnPropertyChanged(() => Rule_Description);
            }
        }

        /// <summary>
        /// Query is never read back as null. A null backing value is swapped for an empty string on
        /// first read and kept, with no change notification for that swap. Setting null again
        /// restarts the cycle.
        /// </summary>
        private string _Query;
        public string Query
        {
            get
            {
                if (_Query == null)
                {
                    _Query = string.Empty;
                }
                return _Query;
            }
            set
            {
                _Query = value;
                OnPropertyChanged(() => Query);
            }
        }

        /// <summary>
        /// Nullable, so a third, unset state can be stored alongside true and false. A new rule
        /// starts as true.
        /// </summary>
        private bool? _Is_Enabled = true;
        public bool? Is_Enabled
        {
            get
            {
                return _Is_Enabled;
            }
            set
            {
                _Is_Enabled = value;
                OnPropertyChanged(() => Is_Enabled);
            }
        }

        private bool _bad_records;
        public bool bad_records
        {
            get
            {
                return _bad_records;
            }
            set
            {
                _bad_records = value;
                OnPropertyChanged(() => bad_records);
            }
        }

        /// <summary>
        /// good_records starts true and bad_records starts false, so a new rule selects only good
        /// records until one of them is changed.
        /// </summary>
        private bool _good_records = true;
        public bool good_records
        {
            get { return _good_records; }
            set
            {
                _good_records = value;
                OnPropertyChanged(() => good_records);
            }

        }
    }
    public class VisualDataRulesCollection : ObservableCollection<Visual_DataRules>
    {
        public VisualDataRulesCollection()
            : base()
        {

        }

        public VisualDataRulesCollection(Visual_DataRules model)
        {
            this.Add(model);
        }

        /// <summary>
        /// Items are appended in enumeration order. A null argument throws as soon as the foreach
        /// starts.
        /// </summary>
        public VisualDataRulesCollection(IEnumerable<Visual_DataRules> collection)
        {
            foreach (var obj in collection)
            {
                this.Add(obj);
            }
        }

        public VisualDataRulesCollection(VisualDataRulesCollection collection)
        {
            foreach (var obj in collection)
            {
                this.Add(obj);
            }
        }

        public void Add(VisualDataRulesCollection collection)
        {
            foreach (var obj in collection)
            {
                this.Add(obj);
            }
        }
    }
}
