/*
 * Binds one column of a view, by id and name, with each setter raising OnPropertyChanged.
 */
namespace Selvivik.CommonControls.Model.Catalog
{
    using Selvivik.Entities;

    /// <summary>
    /// Plain storage with no lazy defaults, so ColumnName can be null until it is set.
    /// </summary>
    public class Catalog_View_Columns : SelvivikViewModelBase
    {
        private int _ViewId;
        private int _ColumnId;
        private string _ColumnName;

        public int ViewId
        {
            get
            {
                return _ViewId;
            }
            set
            {
                _ViewId = value;
                this.OnPropertyChanged(() => this.ViewId);
            }
        }

        public int ColumnId
        {
            get
            {
                return _ColumnId;
            }
            set
            {
                _ColumnId = value;
                this.OnPropertyChanged(() => this.ColumnId);
            }
        }

        /// <summary>
        /// Setting the same value again still raises a change notification, because there is no
        /// equality check.
        /// </summary>
        public string ColumnName
        {
            get
            {
                return _ColumnName;
            }
            set
            {
                _ColumnName = value;
                this.OnPropertyChanged(() => this.ColumnName);
            }
        }
    }
}
