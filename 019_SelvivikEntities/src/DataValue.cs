/*
 * DataValue pairs a raw value with its formatted form and notifies on every set, while
 * PropertyEventArgs carries a property name and value as event data.
 */
using Selvivik.Common;
using System;
using System.Xml.Serialization;
using Telerik.Windows.Controls;

namespace Selvivik.Entities
{
    public class DataValue : ViewModelBase
    {
        private object _value;

        public object value
        {
            get { return _value; }
            // The lambda needs this.value because a bare value inside the setter is the setter's
            // own parameter.
            set { _value = value; OnPropertyChanged(() => this.value); }
        }

        private object _formattedValue;

        public object formattedValue
        {
            get { return _formattedValue; }
            set { _formattedValue = value; OnPropertyChanged(() => formattedValue); }
        }
    }

    public class PropertyEventArgs: EventArgs
    {
        public string propertyName { get; set; }
        public object propertyValue { get; set; }
    }
}
