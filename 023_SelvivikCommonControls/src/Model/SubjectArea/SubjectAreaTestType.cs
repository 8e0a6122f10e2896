/*
 * Describes which kinds of subject-area test are available. Each entry pairs a SubjectAreaType
 * with a selection flag and a count. The default collection is pre-filled with all six kinds, each
 * selected and with a count of 0, so a bound list offers every kind until the user changes it.
 */
using Selvivik.Common.Helper;
using System.Collections.ObjectModel;
using Selvivik.Entities;
using System.Collections.Generic;

namespace Selvivik.CommonControls.Model.SubjectArea
{
    public class SubjectAreaTestType : SelvivikViewModelBase
    {
        private SubjectAreaType _SubjectArea_type;
        private string _SubjectAreaType_desc;
        private bool _Is_Selected;
        private int _Count;

        public SubjectAreaType SubjectArea_type
        {
            get
            {
                return _SubjectArea_type;
            }
            set
            {
                _SubjectArea_type = value;
                OnPropertyChanged(() => SubjectArea_type);
            }
        }

        /// <summary>
        /// This is a read-only description recomputed from SubjectArea_type through
        /// EnumHelper.GetEnumDescription on every read. Changing the type does not raise a
        /// notification for this property.
        /// </summary>
        public string SubjectAreaType_desc
        {
            get
            {
                SubjectAreaType test = SubjectArea_type; ;
                _SubjectAreaType_desc = EnumHelper.GetEnumDescription(SubjectArea_type);
                return _SubjectAreaType_desc;
            }
        }
        public bool Is_Selected
        {
            get
            {
                return _Is_Selected;
            }
            set
            {
                _Is_Selected = value;
                OnPropertyChanged(() => Is_Selected);
            }
        }

        public int Count
        {
            get
            {
                return _Count;
            }
            set
            {
                _Count = value;
                OnPropertyChanged(() => Count);
            }
        }

        /// <summary>
        /// Values are assigned through the property setters, so each one raises a change
        /// notification during construction.
        /// </summary>
        public SubjectAreaTestType(SubjectAreaType _Type, bool is_Checked, int type_count)
        {
            SubjectArea_type = _Type;
            Is_Selected = is_Checked;
            Count = type_count;
        }
    }

    public class SubjectAreaTestTypeCollection : ObservableCollection<SubjectAreaTestType>
    {
        /// <summary>
        /// The parameterless constructor always produces the six default entries from CreateList.
        /// </summary>
        public SubjectAreaTestTypeCollection() : base()
        {
            this.Clear();
            CreateList();
        }

        /// <summary>
        /// This constructor starts from an empty list and copies only the given items. It does not
        /// add the defaults from CreateList.
        /// </summary>
        public SubjectAreaTestTypeCollection(IEnumerable<SubjectAreaTestType> iEnumerable)
            : base()
        {
            this.Clear();
            foreach (SubjectAreaTestType item in iEnumerable)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Copies the collection by serializing it with XmlHelper and deserializing the resulting
        /// text.
        /// </summary>
        public SubjectAreaTestTypeCollection Clone()
        {
            string cloneString = Common.Helper.XmlHelper.Serialize(this);
            SubjectAreaTestTypeCollection cloneObj = Common.Helper.XmlHelper.Deserialize<SubjectAreaTestTypeCollection>(cloneString);
            return cloneObj;
        }

        /// <summary>
        /// Adds the six kinds in this fixed order, each selected and with a count of 0. Calling it
        /// again on a filled list adds a second set of entries.
        /// </summary>
        public void CreateList()
        {            
            Add(new SubjectAreaTestType(SubjectAreaType.DimensionAttributesOnly, true, 0));
            Add(new SubjectAreaTestType(SubjectAreaType.FactMeasuresOnly, true, 0));
            Add(new SubjectAreaTestType(SubjectAreaType.SingleDimensiontoSingleFactTable, true, 0));
            Add(new SubjectAreaTestType(SubjectAreaType.SingleDimensiontoMultipleFactTable, true, 0));
            Add(new SubjectAreaTestType(SubjectAreaType.MultipleDimensiontoSingleFactTable, true, 0));
            Add(new SubjectAreaTestType(SubjectAreaType.MultipleDimensiontoMultipleFactTable, true, 0));
        }
    }

}
