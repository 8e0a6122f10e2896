using System.Collections.Specialized;
using System.Windows.Controls;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Selvivik.CommonControls.Model.SubjectArea
{
    public partial class SubjectAreaItem
    {
        private bool _is_UseAsBenchmark;
        private bool _is_UseAsActual;
        private bool _isExpanded;
        private string _path;
        private string _tc_Ref_Url;
        private SubjectAreaItemCollection _benchmark_Collection;

        /// <summary>
        /// The node's id in the tree: the subject area (or folder) id.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public int Id
        {
            get { return SubjectArea_Id; }
            set { SubjectArea_Id = value; }
        }

        /// <summary>
        /// The node's name in the tree: the subject area (or folder) name.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public string Name
        {
            get { return SubjectArea_Name; }
            set { SubjectArea_Name = value; }
        }

        /// <summary>
        /// The schema path the node's table lives under.
        /// </summary>
        public string Path
        {
            get { return _path ?? (_path = string.Empty); }
            set
            {
                _path = value;
                OnPropertyChanged(() => Path);
            }
        }

        /// <summary>
        /// The reference link a test case of this node opens.
        /// </summary>
        public string Tc_Ref_Url
        {
            get { return _tc_Ref_Url ?? (_tc_Ref_Url = string.Empty); }
            set
            {
                _tc_Ref_Url = value;
                OnPropertyChanged(() => Tc_Ref_Url);
            }
        }

        public bool Is_UseAsBenchmark
        {
            get { return _is_UseAsBenchmark; }
            set
            {
                _is_UseAsBenchmark = value;
                OnPropertyChanged(() => Is_UseAsBenchmark);
            }
        }

        public bool Is_UseAsActual
        {
            get { return _is_UseAsActual; }
            set
            {
                _is_UseAsActual = value;
                OnPropertyChanged(() => Is_UseAsActual);
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged(() => IsExpanded);
            }
        }

        /// <summary>
        /// The saved benchmark columns of this node.
        /// </summary>
        public SubjectAreaItemCollection Benchmark_Collection
        {
            get { return _benchmark_Collection; }
            set
            {
                _benchmark_Collection = value;
                OnPropertyChanged(() => Benchmark_Collection);
            }
        }

        /// <summary>
        /// The tree item that shows this node, once the tree has realized it.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public HeaderedItemsControl TreeViewContainer { get; set; }

        /// <summary>
        /// Makes the given nodes this node's children.
        /// </summary>
        public void UpdateChildrenNodeCollection(SubjectAreaItemCollection collection)
        {
            foreach (SubjectAreaItem item in collection)
            {
                item.Parent = this;
            }
            Children = collection;
        }
    }

    public partial class SubjectAreaItemCollection
    {
        /// <summary>
        /// Tells bound views to read the whole collection again.
        /// </summary>
        public void NotifyPropertyChange()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
