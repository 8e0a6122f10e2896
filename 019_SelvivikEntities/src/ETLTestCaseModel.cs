/*
 * View-model for a node of the ETL test case tree; by default the node is a test area. It carries
 * an id, a name, a verification flag, a parent link left out of JSON, a lazily created list of
 * child nodes, a repository id, a workschema connection id and a mapping model. Children are typed
 * as IETLTestCaseModel, so any model implementing that interface can be nested under this node.
 * Id, Name, IsVerified, Parent, Children and ModelType raise change notifications.
 */
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Selvivik.Entities
{
    public class ETLTestCaseModel : ViewModelBase, IETLTestCaseModel
    {

        #region private members
        private int _id;
        private string _name = string.Empty;
        private EtlModelType _modelType = EtlModelType.TestArea;
        private bool _isVerified;
        private int _parentId;
        private IETLTestCaseModel _parent;
        private ObservableCollection<IETLTestCaseModel> _children;
        private int _workschemaConnectionId;
        #endregion private members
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

        public bool IsVerified
        {
            get { return _isVerified; }
            set
            {
                _isVerified = value;
                OnPropertyChanged(() => IsVerified);
            }
        }

        public int ParentId
        {
            get { return _parentId; }
            set
            {
                _parentId = value;
            }
        }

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
        /// The getter never returns null: a missing list, including one cleared by setting null, is
        /// replaced by a new empty collection on the next read. That replacement raises no change
        /// notification.
        /// </summary>
        public ObservableCollection<IETLTestCaseModel> Children
        {
            get
            {
                if (_children == null)
                {
                    _children = new ObservableCollection<IETLTestCaseModel>();
                }
                return _children;
            }
            set
            {
                _children = value;
                OnPropertyChanged(() => Children);
            }
        }

        public int RepositoryId { get; set; }

        /// <summary>
        /// Get-only and created together with the instance, so the same ETLMappingModel object
        /// lives as long as this model and cannot be replaced through this property.
        /// </summary>
        public ETLMappingModel MappingModel { get; } = new ETLMappingModel();

        /// <summary>
        /// Stored without a change notification, like ParentId and RepositoryId.
        /// </summary>
        public int WorkschemaConnectionId
        {
            get { return _workschemaConnectionId; }
            set { _workschemaConnectionId = value; }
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

        public async Task Run()
        {
            var success = true;
        }
    }
}
