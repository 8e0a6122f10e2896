/*
 * A bindable tree node for a subject area or one of its children. Each node holds its children in
 * a SubjectAreaItemCollection and keeps a back-reference to its parent, so a selection change can
 * travel both up and down the tree. Several setters raise Is_Dirty, which marks the node as
 * edited. Both the node and the collection offer Clone, which copies them through an XML
 * serialize-and-deserialize round trip. The Export attribute makes the type available to MEF
 * composition as SubjectAreaItem.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.ComponentModel.Composition;
using Telerik.Windows.Data;
using System.Xml.Serialization;

namespace Selvivik.CommonControls.Model.SubjectArea
{
    [Export(typeof(SubjectAreaItem))]
    public partial class SubjectAreaItem : SelvivikViewModelBase
    {
        private int _tc_Id;
        private string _description;
        private int _SubjectArea_Id;
        private string _SubjectArea_Name;
        private string _SubjectArea_DisplayName;
        private string _SubjectArea_Description;        
        private bool _is_SubjectArea;
        /// <summary>
        /// Is_Dirty is set to true by the setters for Is_SubjectArea, Is_FactFolder,
        /// Is_FactFolderCheckEnabled and Selected_Children_Xml, and by the work dispatched from
        /// Is_Selected. Nothing in this class sets it back to false.
        /// </summary>
        private bool _is_Dirty;
        private bool _is_Saved;
        /// <summary>
        /// Starts as empty text. The getter returns the field unchanged, so assigning null makes it
        /// return null, unlike the string properties that normalise null to empty.
        /// </summary>
        private string _Aggr_Rule= string.Empty;        
        /// <summary>
        /// New nodes start selected. This includes the placeholder parent that the Parent getter
        /// creates, which is what stops a root node from trying to reselect a parent it does not
        /// have.
        /// </summary>
        private bool _is_Selected = true;
		private bool _is_FactFolder;
        private bool _is_FactFolderCheckEnabled;
        private SubjectAreaItemCollection _Children;
        private DateTime? _startTime;
        private DateTime? _endTime;
        private SubjectAreaItem _Parent;
        private string _Selected_Children_Xml;

        public int Tc_Id
        {
            get
            {
                return _tc_Id;
            }
            set
            {
                _tc_Id = value;
                OnPropertyChanged(() => Tc_Id);
            }
        }

        public string Description
        {
            get
            {
                // A null or empty field is replaced with string.Empty and cached, so this getter
                // never returns null even after a null is assigned. The same pattern is used for
                // the other names and for Selected_Children_Xml.
                if (string.IsNullOrEmpty(_description))
                {
                    _description = string.Empty;
                }
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged(() => Description);
            }
        }        

        public int SubjectArea_Id
        {
            get
            {
                return _SubjectArea_Id;
            }
            set
            {
                _SubjectArea_Id = value;
                OnPropertyChanged(() => SubjectArea_Id);
            }
        }

        public string SubjectArea_Name
        {
            get
            {
                if (string.IsNullOrEmpty(_SubjectArea_Name))
                {
                    _SubjectArea_Name = string.Empty;
                }
                return _SubjectArea_Name;
            }
            set
            {
                _SubjectArea_Name = value;
                OnPropertyChanged(() => SubjectArea_Name);
            }
        }

        public string SubjectArea_DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(_SubjectArea_DisplayName))
                {
                    _SubjectArea_DisplayName = string.Empty;
                }
                return _SubjectArea_DisplayName;
            }
            set
            {
                _SubjectArea_DisplayName = value;
                OnPropertyChanged(() => SubjectArea_DisplayName);
            }
        }

        public string SubjectArea_Description
        {
            get
            {
                if (string.IsNullOrEmpty(_SubjectArea_Description))
                {
                    _SubjectArea_Description = string.Empty;
                }
                return _SubjectArea_Description;
            }
            set
            {
                _SubjectArea_Description = value;
                OnPropertyChanged(() => SubjectArea_Description);
            }
        }

        public string Aggr_Rule
        {
            get
            {
                return _Aggr_Rule;
            }
            set
            {
                _Aggr_Rule = value;
                OnPropertyChanged(() => Aggr_Rule);
            }
        }
        
        public bool Is_SubjectArea
        {
            get
            {
                return _is_SubjectArea;
            }
            set
            {
                _is_SubjectArea = value;
                OnPropertyChanged(() => Is_SubjectArea);
                Is_Dirty = true;
            }
        }

        public bool Is_Dirty
        {
            get
            {
                return _is_Dirty;
            }
            set
            {
                _is_Dirty = value;
                OnPropertyChanged(() => Is_Dirty);
            }
        }

        public bool Is_Saved
        {
            get
            {
                return _is_Saved;
            }
            set
            {
                _is_Saved = value;
                OnPropertyChanged(() => Is_Saved);
            }
        }

		public bool Is_FactFolder
        {
            get
            {
                return _is_FactFolder;
            }
            set
            {
                _is_FactFolder = value;
                OnPropertyChanged(() => Is_FactFolder);
                Is_Dirty = true;
            }
        }

        /// <summary>
        /// Setting this property cascades the new value down through all descendants. Selecting a
        /// node whose parent is deselected also selects the parent, while keeping the siblings'
        /// earlier states.
        /// </summary>
        public bool Is_Selected
        {
            get { return _is_Selected; }
            set
            {
                try
                {
                    // The field is written before the dispatched work runs. When the work sets
                    // each child to true, the child sees this parent as already selected and does
                    // not try to reselect it.
                    _is_Selected = value;
                    // All of the tree updates run inside ApplicationDispatcher.Instance.Dispatch.
                    // The try block and the final notification surround only that call.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // This branch runs only when a node is being selected under a deselected
                        // parent. Deselecting a node never changes its parent.
                        if (!this.Parent.Is_Selected && value != false)
                        {
                            // A snapshot of the parent is taken before the parent changes. Setting
                            // the parent's Is_Selected pushes true onto every one of its children.
                            SubjectAreaItem tempParentItem = (SubjectAreaItem)this.Parent.Clone();
                            Parent.Is_Selected = true;                          
                            // Restores each sibling's earlier state from the snapshot, matching by
                            // SubjectArea_Name. If two snapshot children share a name, the later
                            // one decides the value for every live child with that name. This node
                            // keeps true, because its field was already true when the snapshot was
                            // taken.
                            foreach (SubjectAreaItem TempChildItem in tempParentItem.Children)
                            {
                                foreach (SubjectAreaItem childSubjectArea in Parent.Children)
                                {
                                    if (childSubjectArea.SubjectArea_Name == TempChildItem.SubjectArea_Name)
                                    {
                                        childSubjectArea.Is_Selected = TempChildItem.Is_Selected;
                                    }
                                }
                            }
                        }
                        else if (this.Is_SubjectArea)
                        {
                            // This branch is taken only when the parent is already selected, or
                            // when the new value is false.
                            foreach (SubjectAreaItem childSubjectArea in Children)
                            {
                                childSubjectArea.Is_Selected = value;
                            }
                        }
                        // Every path ends with each direct child taking the new value. Each
                        // child's own setter then repeats this step, so the value reaches the
                        // whole subtree.
                        foreach (SubjectAreaItem childSubjectArea in Children)
                        {
                            childSubjectArea.Is_Selected = value;
                        }
                        Is_Dirty = true;
                    });
                }
                catch (Exception ex)
                {
                    // Errors thrown while dispatching are logged rather than rethrown, and the
                    // change notification below still fires.
                    Logger4Net.WriteException(ex);
                }
                OnPropertyChanged(() => Is_Selected);
            }
        }

        public bool Is_FactFolderCheckEnabled
        {
            get
            {                 
                return _is_FactFolderCheckEnabled;
            }
            set
            {
                _is_FactFolderCheckEnabled = value;
                OnPropertyChanged(() => Is_FactFolderCheckEnabled);
                Is_Dirty = true;
            }
        }

        /// <summary>
        /// Children is excluded from JSON output. It is created empty on first read, so callers can
        /// iterate or add to it without a null check.
        /// </summary>
        [JsonIgnore]
        public SubjectAreaItemCollection Children
        {
            get
            {
                if (_Children == null)
                {
                    _Children = new SubjectAreaItemCollection();
                }
                return _Children;
            }
            set
            {
                _Children = value;
                OnPropertyChanged(() => Children);
            }
        }

        public DateTime? StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;               
                OnPropertyChanged(() => StartTime);
            }
        }

        public DateTime? EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;                
                OnPropertyChanged(() => EndTime); 
            }
        }

        /// <summary>
        /// Parent is ignored by both XML and JSON serialization, so serializers that honour those
        /// attributes do not follow the back-reference up the tree.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public SubjectAreaItem Parent
        {
            get
            {
                // A node without a parent gets a new, default-constructed, selected item that is
                // stored as its parent. The Is_Selected logic therefore never sees null.
                if (_Parent == null)
                {
                    _Parent = new SubjectAreaItem();
                }
                return _Parent;
            }
            set
            {                
                _Parent = value;                
                OnPropertyChanged(() => Parent);
                
            }
        }

        public string Selected_Children_Xml
        {
            get
            {
                if (string.IsNullOrEmpty(_Selected_Children_Xml))
                {
                    _Selected_Children_Xml = string.Empty;
                }
                return _Selected_Children_Xml;
            }
            set
            {
                _Selected_Children_Xml = value;
                OnPropertyChanged(() => Selected_Children_Xml);
                // Assigning the selected-children text marks the node dirty, just like the flag
                // setters above.
                Is_Dirty = true;
            }
        }

        /// <summary>
        /// Copies the node by serializing it with XmlHelper and deserializing the text into a new
        /// SubjectAreaItem. Only the content that XmlHelper writes survives, and the result is a
        /// separate object graph.
        /// </summary>
        public object Clone()
        {
            string cloneString = Common.Helper.XmlHelper.Serialize(this);
            SubjectAreaItem cloneObj = Common.Helper.XmlHelper.Deserialize<SubjectAreaItem>(cloneString);
            return cloneObj;
        }
    }

    public partial class SubjectAreaItemCollection : System.Collections.ObjectModel.ObservableCollection<SubjectAreaItem>
    {
        public SubjectAreaItemCollection() : base()
        {

        }

        /// <summary>
        /// Adds the given items one at a time, so the new collection holds the same item
        /// references, not copies.
        /// </summary>
        public SubjectAreaItemCollection(System.Collections.Generic.IEnumerable<SubjectAreaItem> iEnumerable)
            : base()
        {
            foreach (SubjectAreaItem item in iEnumerable)
            {
                this.Add(item);
            }
        }

        public SubjectAreaItemCollection(SubjectAreaItemCollection collection) : base()
        {
            foreach (SubjectAreaItem item in collection)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Appends every item from another collection. Each Add raises its own collection-changed
        /// event.
        /// </summary>
        public void Add(SubjectAreaItemCollection collection)
        {
            foreach (SubjectAreaItem item in collection)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Copies the whole collection through the same XML round trip, which gives new item
        /// objects, unlike the copying constructors.
        /// </summary>
        public SubjectAreaItemCollection Clone()
        {
            string cloneString = Common.Helper.XmlHelper.Serialize(this);
            SubjectAreaItemCollection cloneObj = Common.Helper.XmlHelper.Deserialize<SubjectAreaItemCollection>(cloneString);
            return cloneObj;
        }
    }

}
