/*
 * Tracks one run of an ETL test case model as a tree of run nodes. Each node points at the
 * IETLTestCaseModel it runs and takes its name from that model. It also holds a completion flag, a
 * status, a status message, a workschema connection and a report URL, with child runs in a lazily
 * created collection. ConcreteConverter<T> is a Json.NET converter that reads any value it is
 * attached to as the concrete type T.
 */
using System;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using Newtonsoft.Json;

namespace Selvivik.Entities.EtlEntities
{
    public class ETLTestCaseRunModel : ViewModelBase
    {

        private int _id;
        private IETLTestCaseModel _model;
        private bool _isRunCompleted;
        private string _status;
        private string _statusMessage;
        private ObservableCollection<ETLTestCaseRunModel> _children;
        private DBModel _workschemaConnection;
        private string _runReportUrl;

        private string _name = string.Empty;
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// Assigning a non-null model copies its Name into this run, which raises the Name
        /// notification; the change of Model itself is not announced. Assigning null keeps the
        /// current Name. Later renames of the model are not copied over.
        /// </summary>
        public IETLTestCaseModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                if (value != null)
                {
                    this.Name = value.Name;
                }
            }
        }

        public bool IsRunCompleted
        {
            get { return _isRunCompleted; }
            set
            {
                _isRunCompleted = value;
                OnPropertyChanged(() => IsRunCompleted);
            }
        }

        /// <summary>
        /// Run nodes default to EtlModelType.TestCase.
        /// </summary>
        private EtlModelType _modelType = EtlModelType.TestCase;
        public EtlModelType ModelType
        {
            get { return _modelType; }
            set
            {
                _modelType = value;
                OnPropertyChanged(() => ModelType);
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                _statusMessage = value;
                OnPropertyChanged(() => StatusMessage);
            }
        }

        /// <summary>
        /// Never null on read: a missing list is replaced by an empty one, without a notification.
        /// </summary>
        public ObservableCollection<ETLTestCaseRunModel> Children
        {
            get
            {
                if (_children == null)
                {
                    _children = new ObservableCollection<ETLTestCaseRunModel>();
                }
                return _children;
            }
            set
            {
                _children = value;
                OnPropertyChanged(() => Children);
            }
        }

        /// <summary>
        /// Held by reference and set without a notification. The type is the base DBModel, so any
        /// connection model derived from it can be stored.
        /// </summary>
        public DBModel WorkschemaConnection
        {
            get { return _workschemaConnection; }
            set { _workschemaConnection = value; }
        }

        public string RunReportUrl
        {
            get { return _runReportUrl; }
            set
            {
                _runReportUrl = value;
                OnPropertyChanged(() => RunReportUrl);
            }
        }
    }

    /// <summary>
    /// ReadJson ignores objectType and existingValue and always asks the serializer for a new T, so
    /// a member declared as an interface or base type is read into T. Writing hands the value to
    /// the serializer unchanged. Because CanConvert accepts every type, the converter applies to
    /// whatever it is attached to, and a serializer holding it in its Converters list would offer
    /// it every value.
    /// </summary>
    public class ConcreteConverter<T> : JsonConverter
   {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<T>(reader);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }

        public override bool CanConvert(Type objectType)
        {
            return true;
        }
    }
}
