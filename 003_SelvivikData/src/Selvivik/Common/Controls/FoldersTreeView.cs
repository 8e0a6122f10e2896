/*
 * Represents one node of a folder tree for a Telerik-based UI, with a Children collection, a
 * Parent link, identifier and path text, and several further string fields. It derives from
 * Telerik's ViewModelBase, and each setter stores its value and raises OnPropertyChanged through a
 * property lambda. String getters turn null or empty into string.Empty, Children turns null into a
 * new ObservableCollection, and Parent turns null into a new blank node; each replacement is
 * stored, so later reads return the same object. Nothing here links nodes: adding a node to
 * Children does not set its Parent or Parent_Id, and Parent and Parent_Id are set independently.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Telerik.Windows.Controls;

namespace Selvivik.Common.Controls
{
    public class FoldersTreeView : ViewModelBase
    {
        private string _image;
        private string _id;
        /// <summary>
        /// Holds the parent's identifier as text, set separately from the Parent object.
        /// </summary>
        private string _parent_Id;
        private string _name;
        private string _fullPath;
        private ObservableCollection<FoldersTreeView> _children;
        /// <summary>
        /// Stays null until Parent is first read or set; only the getter puts a blank node here.
        /// </summary>
        private FoldersTreeView _parent;
        private string _testlabtype;
        private string _cycle_id;
        private string _test_instance;
        private string _test_Id;
        private string _Test_config_id;
        private string _testcycl_id;
        private string _Subtype_id;
        private string _owner;
        public string Image
        {
            get
            {
                if (string.IsNullOrEmpty(_image)) { _image = string.Empty; }
                return _image;
            }
            set
            {
                _image = value;
                // Telerik's expression-based OnPropertyChanged takes the property name from the
                // lambda, so renaming the property keeps the notification in step.
                OnPropertyChanged(() => Image);
            }
        }
        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(_id)) { _id = string.Empty; }
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }
        public string Parent_Id
        {
            get
            {
                if (string.IsNullOrEmpty(_parent_Id)) { _parent_Id = string.Empty; }
                return _parent_Id;
            }
            set
            {
                _parent_Id = value;
                OnPropertyChanged(() => Parent_Id);
            }
        }
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name)) { _name = string.Empty; }
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }
        public string FullPath
        {
            get
            {
                if (string.IsNullOrEmpty(_fullPath)) { _fullPath = string.Empty; }
                return _fullPath;
            }
            set
            {
                _fullPath = value;
                OnPropertyChanged(() => FullPath);
            }
        }
        /// <summary>
        /// Being an ObservableCollection, adding or removing nodes notifies a bound tree through
        /// the collection itself; OnPropertyChanged fires only when the whole collection is
        /// replaced.
        /// </summary>
        public ObservableCollection<FoldersTreeView> Children
        {
            get
            {
                if (_children == null) { _children = new ObservableCollection<FoldersTreeView>(); }
                return _children;
            }
            set
            {
                _children = value;
                OnPropertyChanged(() => Children);
            }
        }
        public FoldersTreeView Parent
        {
            get
            {
                // A node with no parent reports a new blank node rather than null, so a null check
                // never finds the root. Climbing by Parent past the root stores and returns one
                // more blank node per step, each with an empty Id and Name.
                if (_parent == null) { _parent = new FoldersTreeView(); }
                return _parent;
            }
            set
            {
                _parent = value;
                OnPropertyChanged(() => Parent);
            }
        }
        /// <summary>
        /// This and the following string properties up to Owner follow the same rule: null or empty
        /// input reads back as string.Empty, and every assignment notifies.
        /// </summary>
        public string TestlabType 
        {
            get
            {
                if (string.IsNullOrEmpty(_testlabtype)) { _testlabtype = string.Empty; }
                return _testlabtype;
            }
            set
            {
                _testlabtype = value;
                OnPropertyChanged(() => TestlabType);
            }
        }
        public string Cycle_id {
            get
            {
                if (string.IsNullOrEmpty(_cycle_id)) { _cycle_id = string.Empty; }
                return _cycle_id;
            }
            set
            {
                _cycle_id = value;
                OnPropertyChanged(() => Cycle_id);
            }
        }
        public string Test_Instance {
            get
            {
                if (string.IsNullOrEmpty(_test_instance)) { _test_instance = string.Empty; }
                return _test_instance;
            }
            set
            {
                _test_instance = value;
                OnPropertyChanged(() => Test_Instance);
            }
        }
        public string Test_Id {

            get
            {
                if (string.IsNullOrEmpty(_test_Id)) { _test_Id = string.Empty; }
                return _test_Id;
            }
            set
            {
                _test_Id = value;
                OnPropertyChanged(() => Test_Id);
            }
        }
        public string Test_config_id {
            get
            {
                if (string.IsNullOrEmpty(_Test_config_id)) { _Test_config_id = string.Empty; }
                return _Test_config_id;
            }
            set
            {
                _Test_config_id = value;
                OnPropertyChanged(() => Test_config_id);
            }
        }
        public string Testcycl_id {
            get
            {
                if (string.IsNullOrEmpty(_testcycl_id)) { _testcycl_id = string.Empty; }
                return _testcycl_id;
            }
            set
            {
                _testcycl_id = value;
                OnPropertyChanged(() => Testcycl_id);
            }
        }
        public string Subtype_id {
            get
            {
                if (string.IsNullOrEmpty(_Subtype_id)) { _Subtype_id = string.Empty; }
                return _Subtype_id;
            }
            set
            {
                _Subtype_id = value;
                OnPropertyChanged(() => Subtype_id);
            }
        }
        public string Owner {
            get
            {
                if (string.IsNullOrEmpty(_owner)) { _owner = string.Empty; }
                return _owner;
            }
            set
            {
                _owner = value;
                OnPropertyChanged(() => Owner);

            }
        }
    }
}
