/*
 * Holds the outcome of loading one report or page (name, success flag, message, byte payload and
 * load start/end times) and a bindable collection of PBITestCaseBase items. The collection type
 * also nests error-reporting view models: Error_Message owns a TechnicalDetails instance and a
 * TraceType level. Every setter on those nested classes raises a change notification for data
 * binding.
 */
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// Model to extract reportname , status and image for extraction 
    /// </summary>
    public class PBI_Stress_output
    {
        string _RP_PG_NAME;
        string _RP_PG_MESSAGE;
        bool _RP_PG_Success;
        byte[] _RP_PG_Data;
        /// <summary>
        /// Neither constructor sets the load times, so they stay at default(DateTime) until a
        /// caller assigns them.
        /// </summary>
        public DateTime  RP_Load_StartTime { get; set; }
        public DateTime  RP_Load_EndTime { get; set; }
        public string RP_PG_NAME
        {
            get
            {
                return _RP_PG_NAME;
            }
            set
            {
                _RP_PG_NAME = value;
            }
        }

        public string RP_PG_MESSAGE
        {
            get
            {
                return _RP_PG_MESSAGE;
            }
            set
            {
                _RP_PG_MESSAGE = value;
            }
        }

        public bool RP_PG_Success
        {
            get
            {
                return _RP_PG_Success;
            }
            set
            {
                _RP_PG_Success = value;
            }
        }

        public byte [] RP_PG_Data
        {
            get
            {
                return _RP_PG_Data;
            }
            set
            {
                _RP_PG_Data = value;
            }
        }

        public PBI_Stress_output()
        {

        }
        /// <summary>
        /// RP_PG_MESSAGE is left null and both load times stay at their defaults; only name, status
        /// and data are filled.
        /// </summary>
        public PBI_Stress_output(String r_name, bool status, byte[] data)
        {
            RP_PG_NAME = r_name;
            RP_PG_Success = status;
            RP_PG_Data = data;
        }


    }

     /// <summary>
    /// Collection of PBITestCaseBase type
    /// </summary>
    public class PBITestCaseBaseCollection : ObservableCollection<PBITestCaseBase>
    {
        public class TechnicalDetails : ViewModelBase
        {
            /// <summary>
            /// A default KeyValuePair has null key and value, and member access on these dynamic
            /// parts is only resolved at runtime.
            /// </summary>
            private KeyValuePair<dynamic, dynamic> _errorInfo;            
            private string _requestId;

            public TechnicalDetails()
            {

            }
        
            public KeyValuePair<dynamic, dynamic> errorInfo
            {
                get { return _errorInfo; }
                set
                {
                    _errorInfo = value;
                    // The lambda lets ViewModelBase take the property name from the expression, so
                    // a rename keeps the notified name matching the property.
                    OnPropertyChanged( ()=> errorInfo);

                }
            }

            public String requestId
            {
                get { return _requestId; }
                set
                {
                    _requestId = value;
                    OnPropertyChanged(() => requestId);
                }
            }

        }

        public class Error_Message : ViewModelBase
        {
            string _message;
            string _detailedMessage;
            string _errorCode;
            TraceType _level;
           /// <summary>
           /// Replacing technicalDetails notifies here, but edits to its own properties raise
           /// notifications only on that TechnicalDetails object.
           /// </summary>
           TechnicalDetails _technicalDetails;
            public Error_Message()
            {

            }

            public string message
            {
                get { return _message; }
                set
                {
                    _message = value;
                    this.OnPropertyChanged(() => message);

                }
            }

            public string detailedMessage
            {
                get { return _detailedMessage; }
                set
                {
                    _detailedMessage = value;
                    this.OnPropertyChanged(() => detailedMessage);

                }
            }
            public string errorCode
            {
                get { return _errorCode; }
                set
                {
                    _errorCode = value;
                    this.OnPropertyChanged(() => errorCode);

                }
            }

            /// <summary>
            /// Until assigned, level is Information, the first TraceType member with value 0.
            /// </summary>
            public TraceType level
            {
                get { return _level; }
                set
                {
                    _level = value;
                    this.OnPropertyChanged(() => level);

                }
            }

            public TechnicalDetails technicalDetails
            {
                get { return _technicalDetails; }
                set
                {
                    _technicalDetails = value;
                    this.OnPropertyChanged(() => technicalDetails);

                }
            }
              

        }

        /// <summary>
        /// Because this enum is nested, outside code must name it as
        /// PBITestCaseBaseCollection.TraceType.
        /// </summary>
        public enum TraceType
        {
            Information,
            Verbose,
            Warning,
            Error,
            ExpectedError,
            UnexpectedError,
            Fatal
        }
        public PBITestCaseBaseCollection()
            : base()
        {

        }

        public PBITestCaseBaseCollection(PBITestCaseBase model)
            : base()
        {
            // Goes through ObservableCollection.Add, so the new collection starts with one item
            // and raises one Add notification.
            Add(model);
        }

        /// <summary>
        /// Items are appended one at a time, so merging a collection of 3 items raises three
        /// separate CollectionChanged events. Passing this same collection changes it during its
        /// own enumeration, and the enumerator throws InvalidOperationException.
        /// </summary>
        public void Add(PBITestCaseBaseCollection collection)
        {
            foreach (PBITestCaseBase item in collection)
            {
                Add(item);
            }
        }

        /// <summary>
        /// The base constructor runs implicitly and items are added one by one through Add; a null
        /// argument makes the foreach throw NullReferenceException.
        /// </summary>
        public PBITestCaseBaseCollection(IEnumerable<PBITestCaseBase> collection)
        {
            foreach (PBITestCaseBase item in collection)
            {
                Add(item);
            }
        }
    }
}
