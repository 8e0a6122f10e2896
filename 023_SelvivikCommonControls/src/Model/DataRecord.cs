/*
 * Models a row as an ordered, observable list of named Property values, with both types built on
 * Telerik's ViewModelBase. A DataRecord starts Selected and raises change notification only for
 * Selected, while Property.Value and SourceModel change without notifying.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model
{
    public class Property : ViewModelBase
    {
        public Property(String name, Object value)
        {
            Name = name;
            Value = value;
        }

        public String Name { get; private set; }

        public Object Value { get; set; }
    }

    /// <summary>Represents a data row in our data source.</summary>
    public class DataRecord : ViewModelBase
    {
        readonly ObservableCollection<Property> properties = new ObservableCollection<Property>();
        /// <summary>
        /// Defaults to true, so new records count as selected until cleared.
        /// </summary>
        private bool _selected= true;
        private object _sourceModel;

        /// <summary>The class constructor.</summary>
        /// <param name="properties">The row properties.</param>
        public DataRecord(params Property[] properties)
        {
            // Adds the given properties in argument order; with no arguments the record starts
            // empty.
            foreach (Property property in properties)
                Properties.Add(property);
        }


        /// <summary>Gets the properties of the current data row/record.</summary>
        public ObservableCollection<Property> Properties
        {
            get { return properties; }
        }

        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; OnPropertyChanged(() => Selected);}
        }

        /// <summary>
        /// Holds the object the row was built from; setting it raises no notification.
        /// </summary>
        public object SourceModel
        {
            get
            {
                return _sourceModel;
            }
            set
            {
                _sourceModel = value;
            }
        }
    }
}
