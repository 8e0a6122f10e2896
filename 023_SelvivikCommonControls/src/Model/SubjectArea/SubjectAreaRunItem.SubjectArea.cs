using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Selvivik.CommonControls.Model.SubjectArea
{
    public partial class SubjectAreaRunItem
    {
        private bool _is_Executing;
        private bool _flattenView;
        private SubjectAreaItem _dimension_Item;
        private SubjectAreaItem _fact_Item;

        /// <summary>
        /// True while the item's query runs.
        /// </summary>
        public bool Is_Executing
        {
            get { return _is_Executing; }
            set
            {
                _is_Executing = value;
                OnPropertyChanged(() => Is_Executing);
            }
        }

        /// <summary>
        /// The same flag as Is_Executing.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public bool IsRunning
        {
            get { return Is_Executing; }
            set { Is_Executing = value; }
        }

        /// <summary>
        /// True when the query reads the dimension columns alone, without a fact column.
        /// </summary>
        public bool FlattenView
        {
            get { return _flattenView; }
            set
            {
                _flattenView = value;
                OnPropertyChanged(() => FlattenView);
            }
        }

        /// <summary>
        /// The dimension folder the item's query reads.
        /// </summary>
        public SubjectAreaItem DImension_Item
        {
            get { return _dimension_Item; }
            set
            {
                _dimension_Item = value;
                OnPropertyChanged(() => DImension_Item);
            }
        }

        /// <summary>
        /// The fact folder the item's query reads.
        /// </summary>
        public SubjectAreaItem Fact_Item
        {
            get { return _fact_Item; }
            set
            {
                _fact_Item = value;
                OnPropertyChanged(() => Fact_Item);
            }
        }

        /// <summary>
        /// The reference link of the item's subject area.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public string ReferenceLink
        {
            get { return SubjectArea_Item != null ? SubjectArea_Item.Tc_Ref_Url : string.Empty; }
        }
    }
}
