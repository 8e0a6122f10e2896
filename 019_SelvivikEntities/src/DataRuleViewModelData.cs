/*
 * Defines a bindable data-rule record and an observable list of them for WPF binding. Each
 * DataRulesModel setter stores its value and raises PropertyChanged through Telerik's
 * ViewModelBase. Bound controls therefore refresh on every assignment, even of an equal value.
 * DataRulesModelCollection adds constructors and an Add overload that copy items in from other
 * sequences one at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    /// <summary>
    /// Holds one data rule's fields. Every property follows the same store-then-notify pattern, and
    /// two setters also rewrite their input.
    /// </summary>
    public class DataRulesModel : Telerik.Windows.Controls.ViewModelBase
    {
        private int _RULE_ID;
        public int RULE_ID
        {
            get { return _RULE_ID; }
            set
            {
                _RULE_ID = value;
                // The lambda overload takes the property name from the expression, so renaming
                // RULE_ID keeps the notification in step.
                OnPropertyChanged(() => RULE_ID);
            }
        }
        private bool _IS_SELECTED;
        public bool IS_SELECTED
        {
            get { return _IS_SELECTED; }
            set
            {
                _IS_SELECTED = value;
                // Setting IS_SELECTED from code raises PropertyChanged too, so two-way bindings
                // see changes made on either side.
                OnPropertyChanged(() => IS_SELECTED);
            }
        }
        private int _COMP_ID;
        public int COMP_ID
        {
            get { return _COMP_ID; }
            set
            {
                _COMP_ID = value;
                OnPropertyChanged(() => COMP_ID);
            }
        }
        private string _exist_Notexist;
        public string exist_Notexist
        {
            get { return _exist_Notexist; }
            set
            {
                _exist_Notexist = value;
                OnPropertyChanged(() => exist_Notexist);
            }
        }
        private int _RULE_NUM;
        public int RULE_NUM
        {
            get { return _RULE_NUM; }
            set
            {
                _RULE_NUM = value;
                OnPropertyChanged(() => RULE_NUM);
            }
        }
        private string _IS_CUSTOM_RULE;
        public string IS_CUSTOM_RULE
        {
            get { return _IS_CUSTOM_RULE; }
            set
            {
                _IS_CUSTOM_RULE = value;
                OnPropertyChanged(() => IS_CUSTOM_RULE);
            }
        }
        private string _RULE_DESC;
        public string RULE_DESC
        {
            get { return _RULE_DESC; }
            set
            {
                // Every '#' becomes an apostrophe before storing, so "Value #N/A#" is stored as
                // "Value 'N/A'". A null value throws NullReferenceException here, before the field
                // or notification changes.
                value = value.Replace("#", "'");
                _RULE_DESC = value;
                OnPropertyChanged(() => RULE_DESC);
            }
        }
        private string _CNT_QUERY;
        public string CNT_QUERY
        {
            get { return _CNT_QUERY; }
            set
            {
                // CNT_QUERY gets the same '#' to apostrophe rewrite and the same null behaviour.
                // TOTAL_QUERY below stores its text unchanged.
                value = value.Replace("#", "'");
                _CNT_QUERY = value;
                OnPropertyChanged(() => CNT_QUERY);
            }
        }
        private string _TOTAL_QUERY;
        public string TOTAL_QUERY
        {
            get { return _TOTAL_QUERY; }
            set
            {
                _TOTAL_QUERY = value;
                OnPropertyChanged(() => TOTAL_QUERY);
            }
        }
        private string _CUSTOM_RULE_XML;
        public string CUSTOM_RULE_XML
        {
            get { return _CUSTOM_RULE_XML; }
            set
            {
                _CUSTOM_RULE_XML = value;
                OnPropertyChanged(() => CUSTOM_RULE_XML);
            }
        }
        private int _CREATED_BY;
        public int CREATED_BY
        {
            get { return _CREATED_BY; }
            set
            {
                _CREATED_BY = value;
                OnPropertyChanged(() => CREATED_BY);
            }
        }
        private int _UPDATED_BY;
        public int UPDATED_BY
        {
            get { return _UPDATED_BY; }
            set
            {
                _UPDATED_BY = value;
                OnPropertyChanged(() => UPDATED_BY);
            }
        }
        private string _RULE_NAME;
        public string RULE_NAME
        {
            get { return _RULE_NAME; }
            set
            {
                _RULE_NAME = value;
                OnPropertyChanged(() => RULE_NAME);
            }
        }
        private string _COLUMN_DATATYPE;
        public string COLUMN_DATATYPE
        {
            get { return _COLUMN_DATATYPE; }
            set
            {
                _COLUMN_DATATYPE = value;
                OnPropertyChanged(() => COLUMN_DATATYPE);
            }
        }
        private string _SELECTED_TABLE_SCHEMA;
        public string SELECTED_TABLE_SCHEMA
        {
            get { return _SELECTED_TABLE_SCHEMA; }
            set
            {
                _SELECTED_TABLE_SCHEMA = value;
                OnPropertyChanged(() => SELECTED_TABLE_SCHEMA);
            }
        }
        private string _COLUMN_NAME;
        public string COLUMN_NAME
        {
            get { return _COLUMN_NAME; }
            set
            {
                _COLUMN_NAME = value;
                OnPropertyChanged(() => COLUMN_NAME);
            }
        }
        private int _COLUMN_ID;
        public int COLUMN_ID
        {
            get { return _COLUMN_ID; }
            set
            {
                _COLUMN_ID = value;
                OnPropertyChanged(() => COLUMN_ID);
            }
        }
        private string _MSG_TYPE;
        public string MSG_TYPE
        {
            get { return _MSG_TYPE; }
            set
            {
                _MSG_TYPE = value;
                OnPropertyChanged(() => MSG_TYPE);
            }
        }
        private string _TABLE_NAME;
        public string TABLE_NAME
        {
            get { return _TABLE_NAME; }
            set
            {
                _TABLE_NAME = value;
                OnPropertyChanged(() => TABLE_NAME);
            }
        }
        private string _TYPE;
        public string TYPE
        {
            get { return _TYPE; }
            set
            {
                _TYPE = value;
                OnPropertyChanged(() => TYPE);
            }
        }
        private string _RULE_XML;
        public string RULE_XML
        {
            get { return _RULE_XML; }
            set
            {
                _RULE_XML = value;
                OnPropertyChanged(() => RULE_XML);
            }
        }
        private int _RULE_XML_LENGTH;
        public int RULE_XML_LENGTH
        {
            get { return _RULE_XML_LENGTH; }
            set
            {
                // RULE_XML_LENGTH is stored as given; nothing here keeps it equal to RULE_XML's
                // length.
                _RULE_XML_LENGTH = value;
                OnPropertyChanged(() => RULE_XML_LENGTH);
            }
        }
        /// <summary>
        /// Leaves every int at 0, IS_SELECTED false and every string null, so reading a string
        /// property before it is set gives null.
        /// </summary>
        public DataRulesModel()
        {

        }
    }
   
    /// <summary>
    /// ObservableCollection raises CollectionChanged for each item added, so the copying
    /// constructors and Add fire one notification per item.
    /// </summary>
    public class DataRulesModelCollection : ObservableCollection<DataRulesModel>
    {
        public DataRulesModelCollection()
            : base()
        {

        }
        /// <summary>
        /// Starts with the single given model; a null model is stored as a null item.
        /// </summary>
        public DataRulesModelCollection(DataRulesModel model)
        {
            this.Add(model);
        }

        /// <summary>
        /// Items are added by reference, so the same DataRulesModel objects are shared with the
        /// source. A null collection throws from the foreach.
        /// </summary>
        public DataRulesModelCollection(IEnumerable<DataRulesModel> collection)
        {
            foreach (DataRulesModel m in collection)
            {
                this.Add(m);
            }
        }
        /// <summary>
        /// For a DataRulesModelCollection argument the compiler picks this overload over the
        /// IEnumerable one; both add every item in order.
        /// </summary>
        public DataRulesModelCollection(DataRulesModelCollection collection)
        {
            foreach (DataRulesModel m in collection)
            {
                this.Add(m);
            }
        }

        /// <summary>
        /// Appends every item of another collection. Passing the collection to its own Add changes
        /// it while it is being enumerated, which throws InvalidOperationException.
        /// </summary>
        public void Add(DataRulesModelCollection collection)
        {
            foreach (DataRulesModel m in collection)
            {
                this.Add(m);
            }
        }
    }
}
