/*
 * View-model for one component of an ETL test case, holding an id, a name, a verification flag, a
 * parent link, a component table name and a component query. Id, Name, ModelType, IsVerified and
 * Parent raise change notifications through ViewModelBase, while ParentId, ComponentTableName and
 * ComponentQuery are stored without any notification.
 */
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Selvivik.Common.Helper;

namespace Selvivik.Entities
{
    public class ETLTestCaseComponentModel : ViewModelBase, IETLTestCaseModel
    {
        private int _id;
        private string _name = string.Empty;
        /// <summary>
        /// A new component reports EtlModelType.TestCaseComponent until ModelType is set to
        /// something else.
        /// </summary>
        private EtlModelType _modelType = EtlModelType.TestCaseComponent;
        private int _parentId;
        private bool _isVerified;
        private IETLTestCaseModel _parent;
        private string _componentTableName;
        private string _componentQuery;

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

        public EtlModelType ModelType
        {
            get { return _modelType; }
            set
            {
                _modelType = value;
                OnPropertyChanged(() => ModelType);
            }
        }

        /// <summary>
        /// ParentId is part of the JSON while Parent is not, and nothing in this class keeps the
        /// two in step. After JSON deserialization only ParentId is filled, and Parent stays null
        /// until it is assigned.
        /// </summary>
        public int ParentId
        {
            get { return _parentId; }
            set
            {
                _parentId = value;
            }
        }

        public bool IsVerified
        {
            get { return _isVerified; }
            set
            {
                _isVerified = value;
                OnPropertyChanged(() => IsVerified);
            }
        }

        /// <summary>
        /// Like ETLTestCaseModel, Parent is marked JsonIgnore here, so serializing a
        /// component does not serialize its parent.
        /// </summary>
        [JsonIgnore]
        public IETLTestCaseModel Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
                OnPropertyChanged(() => Parent);
            }
        }
        /// <summary>
        /// Set without a change notification, like ComponentQuery, so a bound view does not update
        /// when either one changes on its own.
        /// </summary>
        public string ComponentTableName
        {
            get { return _componentTableName; }
            set
            {
                _componentTableName = value;
            }
        }

        public string ComponentQuery
        {
            get {return _componentQuery; }
            set
            {
                _componentQuery = value;
            }
        }
    }
}
