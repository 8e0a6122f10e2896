using System.Collections.Generic;
using System.ComponentModel;

namespace Selvivik.CommonControls.Model.Security
{
    public partial class SecurityModelCollection
    {
        private IEnumerable<SecurityModel> _itemsViewSource;

        /// <summary>
        /// The accounts the grid shows (a search narrows them); all of them until one is set.
        /// </summary>
        public IEnumerable<SecurityModel> ItemsViewSource
        {
            get { return _itemsViewSource ?? this; }
            set
            {
                _itemsViewSource = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ItemsViewSource)));
            }
        }
    }
}
