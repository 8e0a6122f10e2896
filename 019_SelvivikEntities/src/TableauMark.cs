using System;
using Telerik.Windows.Controls;

namespace Selvivik.Entities
{
    /// <summary>
    /// object to indicate the mark on tableau, mark with in mark card
    /// </summary>
    public class TableauMark : ViewModelBase
    {
        /// <summary>
        /// order number of the mark
        /// </summary>
        private int _order_number;
        /// <summary>
        /// Order_Number raises no change notification, unlike the other mark properties.
        /// </summary>
        public int Order_Number
        {
            get
            {
                return _order_number;
            }

            set
            {
                _order_number = value;
            }
        }

        /// <summary>
        /// True if the mark is selected 
        /// </summary>
        private bool _selected;
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                OnPropertyChanged(() => Selected);
            }
        }

        /// <summary>
        /// name of the mark card
        /// </summary>
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// value of the mark card at the point of mouse is on it
        /// </summary>
        private string[] _value;
        /// <summary>
        /// Never returns null: when unset, the getter stores and returns a one-element array
        /// holding an empty string.
        /// </summary>
        public string[] Value
        {
            get
            {
                if (_value == null)
                {
                    // The default is cached, so later reads return the same array instance until a
                    // new one is assigned.
                    _value = new string[]{""};
                }
                return _value;
            }
            set
            {
                _value = value;
                // Only assigning a new array raises notification; writing into the existing
                // array's elements does not.
                OnPropertyChanged(()=>Value);
            }
        }

        /// <summary>
        /// Test result status of the mark
        /// </summary>
        private RunStatus _status;
        public RunStatus Status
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
        /// test result status message of the mark
        /// </summary>
        private string _statusMessage;
        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }
            set
            {
                _statusMessage = value;
                OnPropertyChanged(()=>StatusMessage);
            }
        }
    }

        /// <summary>
        /// A plain holder with no change notification, used for a single validation result row; all
        /// four fields are strings.
        /// </summary>
        public class TableauResultObject
        {
            private String _name;
            public String Name
            {
                get { return _name; }
                set { _name = value; }
            }
            private String _type;
            public String Type
            {
                get { return _type; }
                set { _type = value; }
            }
            private String _message;
            public String Message
            {
                get { return _message; }
                set { _message = value; }
            }
            private String _result;
            public String Result
            {
                get { return _result; }
                set { _result = value; }
            }

        }
}
