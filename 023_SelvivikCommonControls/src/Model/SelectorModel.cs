/*
 * Describes one report's view choices for binding: an id, a report name, a list of view selectors
 * and a list of column-view selectors. Both list getters create an empty list on first read, so
 * callers never see null. The selected view is not stored independently: it is read from the
 * Is_Selected flags of ViewSelector_Collection, and the backing field only caches the latest
 * result.
 */
using FontAwesome.WPF;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Through MEF, SelectorModel can be supplied wherever that type is imported.
    /// </summary>
    [Export(typeof(SelectorModel))]
    public class SelectorModel : Selvivik.Entities.SelvivikViewModelBase
    {
        #region Private Vaiables
        private int _id;
        private string _Report_Name;
        private ViewSelectorCollection _ViewSelector_Collection;
        private ViewSelector _Selected_ViewSelector;
        private ColumnViewSelectorCollection _ColumnViewSelector_Collection;
        #endregion Private Vaiables
        #region Properties

        public int Id
        {
            get { return this._id; }
            set
            {
                this._id = value;
                OnPropertyChanged(() => Id);
            }
        }
        public string Report_Name
        {
            get { if (string.IsNullOrEmpty(this._Report_Name)) { this._Report_Name = string.Empty; } return this._Report_Name; }
            set { this._Report_Name = value; OnPropertyChanged(() => Report_Name); }
        }

        public ViewSelectorCollection ViewSelector_Collection
        {
            get
            {
                if (this._ViewSelector_Collection == null)
                    this._ViewSelector_Collection = new ViewSelectorCollection();
                return this._ViewSelector_Collection;
            }
            set { this._ViewSelector_Collection = value; OnPropertyChanged(() => ViewSelector_Collection); }
        }

        public ViewSelector Selected_ViewSelector
        {
            get
            {
                // The selection is recomputed from the flags on every read. When several entries
                // are flagged, the first flagged entry wins.
                this._Selected_ViewSelector = this.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();
                return this._Selected_ViewSelector;
            }
            // Selection matches by Label, not by reference. With A selected and B clear, assigning
            // any object labelled "B" clears A and flags B. An unknown label clears every flag,
            // and the property then reads null. A null value leaves the flags untouched.
            set
            {
                if (value != null)
                {
                    foreach (var tempViewSelector in this.ViewSelector_Collection)
                    {
                        tempViewSelector.Is_Selected = false;
                    }
                    if (this.ViewSelector_Collection.Where(r => r.Label == value.Label).FirstOrDefault() != null)
                        this.ViewSelector_Collection.Where(r => r.Label == value.Label).FirstOrDefault().Is_Selected = true;
                }
                this._Selected_ViewSelector = this.ViewSelector_Collection.Where(r => r.Is_Selected).FirstOrDefault();
                // Changing Is_Selected directly on an item does not raise this notification. Only
                // this setter does.
                OnPropertyChanged(() => Selected_ViewSelector);
            }
        }

        public ColumnViewSelectorCollection ColumnViewSelector_Collection
        {
            get
            {
                if (this._ColumnViewSelector_Collection == null)
                    this._ColumnViewSelector_Collection = new ColumnViewSelectorCollection();
                return this._ColumnViewSelector_Collection;
            }
            set { this._ColumnViewSelector_Collection = value; OnPropertyChanged(() => ColumnViewSelector_Collection); }
        }

        #endregion Properties
    }
}
