/*
 * A numeric range filter value: a selected flag, chosen min and max as DataValue objects, domain
 * bounds and a nulls flag, with change notifications on Selected, min, max and HasNulls.
 */
using System.Xml.Serialization;
using Telerik.Windows.Controls;

namespace Selvivik.Entities
{
    public class QuantitativeFilterValue : ViewModelBase, IFilterValue
    {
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

        private DataValue _min;

        /// <summary>
        /// Set independently of max; nothing here compares the two.
        /// </summary>
        public DataValue min
        {
            get { return _min; }
            set { _min = value; OnPropertyChanged(() => min); }
        }

        private DataValue _max;

        public DataValue max
        {
            get { return _max; }
            set { _max = value; OnPropertyChanged(() => max); }
        }

        /// <summary>
        /// DomainMin and DomainMax raise no change notification, so replacing them after binding
        /// does not refresh bound views.
        /// </summary>
        public DataValue DomainMin { get; set; }
        public DataValue DomainMax { get; set; }

        private bool _hasNulls;

        public bool HasNulls
        {
            get { return _hasNulls; }
            set
            {
                _hasNulls = value;
                OnPropertyChanged(() => HasNulls);
            }
        }
    }
}
